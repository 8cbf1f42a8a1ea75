/*
 * Drives the timer program through reflection, reading Program's private static fields and
 * invoking its private static methods by name, and simulates button clicks with PerformClick. The
 * static constructor sets argv, runs initialize() with layout suspended, and records the label and
 * timer state before and after the form is shown. The tests share that one form, so each test that
 * clicks resets it first. Waits pump the message loop so the timer's ticks fire on the test
 * thread.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace 焼き弁タイマー {
	// Program as Main joins it: initialize(), the form shown once for the whole run with "0 2" as
	// argv, then clicks on its controls. Its state is static, so each test starts from リセット.
	public class ProgramTests {
		/// <summary>
		/// Static field initializers run before the static constructor body, so these hold whatever
		/// objects Program's fields refer to before initialize() runs.
		/// </summary>
		private static Form form = get<Form>("form");
		private static Label label1 = get<Label>("label1");
		private static Timer timer1 = get<Timer>("timer1");
		private static string initializedText, loadedText;
		private static bool loadedEnabled;

		static ProgramTests() {
			field("argv").SetValue(null, new string[] { "0", "2" });
			form.SuspendLayout();
			call("initialize");
			form.ResumeLayout(false);
			form.PerformLayout();
			initializedText = label1.Text;
			// Show raises the form's Load event, which is why the label and timer are captured
			// both before and after this call.
			form.Show();
			loadedText = label1.Text;
			loadedEnabled = timer1.Enabled;
		}
		private static FieldInfo field(string name) {
			// Returns null when the name is not a non-public static field of Program, so get and
			// field(...).SetValue then throw NullReferenceException.
			return typeof(Program).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
		}
		private static T get<T>(string name) {
			return (T)field(name).GetValue(null);
		}
		private static void call(string name, params object[] args) {
			typeof(Program).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
		}
		private static void click(string name) {
			// Mono plays each beep on a thread of its own, and two at once on one SoundPlayer can
			// crash the process, so clicks come no faster than a user's, after the last beep ends.
			System.Threading.Thread.Sleep(100);
			get<Button>(name).PerformClick();
		}
		/// <summary>
		/// Runs DoEvents so the timer's Tick messages are dispatched. After 5 seconds it gives up
		/// without failing, leaving the next Assert to report the timeout.
		/// </summary>
		private static void waitFor(Func<bool> done) {
			DateTime limit = DateTime.Now.AddSeconds(5);
			while (!done() && DateTime.Now < limit) Application.DoEvents();
		}

		[Fact]
		public void TheWindowOpensShowingZero() {
			Assert.Equal("00:00:00", initializedText);
			Assert.True(form.Visible);
			Assert.Equal("焼き弁タイマー2", form.Text);
		}

		[Fact]
		public void EachButtonAddsItsTime() {
			click("buttonReset");
			foreach (string name in new string[] { "button10m", "button1m", "button10s", "button1s" }) click(name);
			Assert.Equal("00:11:11", label1.Text);
		}

		[Fact]
		public void ResetShowsZeroAndStops() {
			click("buttonReset");
			click("button1m");
			click("buttonStart");
			Assert.True(timer1.Enabled);
			click("buttonReset");
			Assert.False(timer1.Enabled);
			Assert.Equal("00:00:00", label1.Text);
		}

		[Fact]
		public void StartCountsDownAndAddedTimeExtendsIt() {
			click("buttonReset");
			click("button1s");
			click("button1s");
			click("buttonStart");
			// Start shows the full time at once, and the first tick takes one second off, so
			// 00:00:02 becomes 00:00:01. Adding 10 s while running then gives 00:00:11.
			Assert.Equal("00:00:02", label1.Text);
			waitFor(() => label1.Text == "00:00:01");
			Assert.Equal("00:00:01", label1.Text);
			click("button10s");
			Assert.Equal("00:00:11", label1.Text);
			Assert.True(timer1.Enabled);
		}

		[Fact]
		public void TimeUpStopsAndTheNextClickSilencesTheAlarm() {
			click("buttonReset");
			click("button1s");
			click("buttonStart");
			// One second counts down to zero and the timer turns itself off. The next click then
			// adds to zero.
			waitFor(() => !timer1.Enabled);
			Assert.False(timer1.Enabled);
			Assert.Equal("00:00:00", label1.Text);
			click("button1s");
			Assert.Equal("00:00:01", label1.Text);
		}

		[Fact]
		public void TopMostFollowsTheBox() {
			CheckBox checkBox1 = get<CheckBox>("checkBox1");
			checkBox1.Checked = true;
			Assert.True(form.TopMost);
			checkBox1.Checked = false;
			Assert.False(form.TopMost);
		}

		[Fact]
		public void CommandLineSetsTheTimeAndStarts() {
			Assert.Equal("00:00:02", loadedText);
			Assert.True(loadedEnabled);
			click("buttonReset");
			// A single argument "5" leaves the time at zero and the timer stopped, unlike "0 2",
			// which set 2 seconds and started.
			field("argv").SetValue(null, new string[] { "5" });
			call("Form1_Load", null, EventArgs.Empty);
			Assert.False(timer1.Enabled);
			Assert.Equal("00:00:00", label1.Text);
		}
	}
}
