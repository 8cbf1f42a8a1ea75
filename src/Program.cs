/*
 * Runs a small countdown timer window whose controls are built in code as static fields. The four
 * add buttons increase a duration, Start records the wall-clock start time, and each timer tick
 * recomputes the remaining time from that time rather than counting ticks. When the time is used
 * up, the timer stops, resets to zero and loops an alarm sound. A click on any button or the check
 * box plays a short beep and stops the alarm. Two command-line numbers, minutes then seconds, set
 * the duration and start at once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Media;
using System.IO;

namespace 焼き弁タイマー {
	static class Program {
		private static Form form = new Form();
		private static Label label1 = new Label();
		private static Button button10m = new Button();
		private static Button button1m = new Button();
		private static Button button10s = new Button();
		private static Button button1s = new Button();
		private static Button buttonReset = new Button();
		private static Button buttonStart = new Button();
		private static CheckBox checkBox1 = new CheckBox();
		private static Timer timer1 = new Timer();
		private static SoundPlayer pi = null;
		private static SoundPlayer alarm1 = null;

		private static TimeSpan timeSpan = TimeSpan.Zero;
		private static DateTime dateTime = DateTime.Now;
		private static string[] argv;

		/// <summary>
		/// While running, the label is recomputed through the tick, so time added mid-countdown
		/// shows at once; otherwise it shows the set duration.
		/// </summary>
		private static void update() {
			if (timer1.Enabled) timer1_Tick(null, null);
			else label1.Text = timeSpan.ToString();
		}
		/// <summary>
		/// Loads both sounds from the program's folder on first use.
		/// </summary>
		private static void soundInit() {
			if (pi == null || alarm1 == null) {
				pi = new SoundPlayer(Path.Combine(Application.StartupPath, "bin061229141052001.wav"));
				alarm1 = new SoundPlayer(Path.Combine(Application.StartupPath, "bin091106034622001.wav"));
			}
		}
		private static void end() {
			soundInit();
			timer1.Stop();
			// Runs after Stop, so the reset's update shows the zeroed duration instead of
			// computing a tick.
			buttonReset_Click(null, null);
			// Lets the label repaint "00:00:00" before the alarm starts looping.
			Application.DoEvents();
			alarm1.PlayLooping();
		}
		private static void beepPi(Object sender, EventArgs e) {
			soundInit();
			alarm1.Stop();
			pi.Play();
		}
		private static void button_Click(Object sender, EventArgs e) {
			// Each add button carries its seconds in Tag, set in initialize.
			timeSpan += new TimeSpan(0, 0, (Int32)((Button)sender).Tag);
			update();
		}
		private static void buttonReset_Click(Object sender, EventArgs e) {
			timeSpan = TimeSpan.Zero;
			timer1.Stop();
			update();
		}
		private static void buttonStart_Click(Object sender, EventArgs e) {
			dateTime = DateTime.Now;
			// A duration of 10 seconds or less ticks every 100 ms from the start.
			if (timeSpan <= new TimeSpan(0, 0, 10)) timer1.Interval = 100;
			else timer1.Interval = 1000;
			timer1.Start();
			// Shows the starting value at once instead of after the first interval.
			timer1_Tick(null, null);
		}
		private static void checkBox1_CheckedChanged(object sender, EventArgs e) {
			form.TopMost = ((CheckBox)sender).Checked;
		}
		private static void timer1_Tick(Object sender, EventArgs e) {
			TimeSpan remaining = timeSpan - (DateTime.Now - dateTime);
			// Rounds up to whole seconds: 4.3 s left shows as 00:00:05, and 0.05 s still shows
			// 00:00:01 until time is used up.
			if (remaining.Milliseconds > 0) remaining += new TimeSpan(0, 0, 1);
			// Switches to 100 ms ticks in the last 10 seconds; nothing switches back until the
			// next start.
			if (remaining <= new TimeSpan(0, 0, 10)) timer1.Interval = 100;
			// Keeps only the hours, minutes and seconds part.
			label1.Text = remaining.ToString().Substring(0, 8);
			if (remaining <= TimeSpan.Zero) end();
		}
		private static void Form1_Load(object sender, EventArgs e) {
			if (argv.Length >= 2) {
				// Int32.Parse throws on non-numeric arguments; with fewer than two, the timer
				// waits for input.
				timeSpan = new TimeSpan(0, Int32.Parse(argv[0]), Int32.Parse(argv[1]));
				buttonStart_Click(null, null);
			}
			update();
		}

		private static void initialize() {
			label1.Bounds = new Rectangle(0, 0, 184, 48);
			label1.Text = "00:00:00";
			label1.Font = new Font("MS UI Gothic", 35F, FontStyle.Regular, GraphicsUnit.Point, 128);
			button10m.Bounds = new Rectangle(0, 48, 40, 23);
			button10m.Text = "10分";
			button10m.Tag = 600;
			button1m.Bounds = new Rectangle(40, 48, 40, 23);
			button1m.Text = "1分";
			button1m.Tag = 60;
			button10s.Bounds = new Rectangle(80, 48, 40, 23);
			button10s.Text = "10秒";
			button10s.Tag = 10;
			button1s.Bounds = new Rectangle(120, 48, 40, 23);
			button1s.Text = "1秒";
			button1s.Tag = 1;
			buttonReset.Bounds = new Rectangle(160, 48, 48, 23);
			buttonReset.Text = "リセット";
			buttonStart.Bounds = new Rectangle(212, 48, 53, 23);
			buttonStart.Text = "スタート";
			checkBox1.Bounds = new Rectangle(186, 25, 84, 16);
			checkBox1.Text = "TopMost";
			form.Size = new Size(272, 93);
			form.Text = "焼き弁タイマー2";
			form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			form.Controls.Add(checkBox1);
			form.Controls.Add(label1);
			form.Controls.Add(button10m);
			form.Controls.Add(button1m);
			form.Controls.Add(button10s);
			form.Controls.Add(button1s);
			form.Controls.Add(buttonReset);
			form.Controls.Add(buttonStart);

			// These are added before the beep handlers below, so each button's action runs before
			// its beep.
			button10m.Click += new EventHandler(button_Click);
			button1m.Click += new EventHandler(button_Click);
			button10s.Click += new EventHandler(button_Click);
			button1s.Click += new EventHandler(button_Click);
			buttonReset.Click += new EventHandler(buttonReset_Click);
			buttonStart.Click += new EventHandler(buttonStart_Click);
			form.Load += new EventHandler(Form1_Load);
			timer1.Tick += new EventHandler(timer1_Tick);
			checkBox1.CheckedChanged += new EventHandler(checkBox1_CheckedChanged);

			foreach (Control control in form.Controls) {
				// Leaves out the time label, so clicking the display does not beep.
				if (control != form && control != label1) control.Click += new EventHandler(beepPi);
			}
		}
		
		[STAThread]
		static void Main(string[] argv) {
			Program.argv = argv;
			form.SuspendLayout();
			initialize();
			form.ResumeLayout(false);
			form.PerformLayout();
			Application.Run(form);
		}
	}
}
