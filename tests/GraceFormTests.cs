/*
 * Tests GraceForm both in-process and by launching the built program as a child process. Probe
 * feeds mouse and key events straight into the form, and the other tests check appearance,
 * stepping, cross-thread use and the program's printed result.
 */
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace AutoStandby
{
	public class GraceFormTests
	{
		class Probe : GraceForm
		{
			public Probe() : base(Rectangle.Empty, false, false, 0.1)
			{
			}

			public void MoveTo(int x, int y)
			{
				this.OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
			}

			public void Press()
			{
				this.OnKeyDown(new KeyEventArgs(Keys.A));
			}
		}

		[Fact]
		public void OverlayCoversItsBoundsInItsColourWithTheLogo()
		{
			Rectangle bounds = new Rectangle(5, 6, 70, 80);
			using (GraceForm dark = new GraceForm(bounds, true, true, 0.1), light = new GraceForm(bounds, false, false, 0.1)) {
				dark.Show();
				Assert.Equal(bounds, dark.Bounds);
				Assert.Equal(Color.Black, dark.BackColor);
				Assert.NotNull(dark.BackgroundImage);
				Assert.Equal(Color.White, light.BackColor);
				Assert.Null(light.BackgroundImage);
			}
		}

		[Fact]
		public void StepSetsOpacityOnlyWhenTheRoundedSumChanges()
		{
			using (GraceForm form = new GraceForm(Rectangle.Empty, false, false, 0.0006)) {
				form.Step();
				// The test expects the second call to leave Opacity at 0.0006 and the third to
				// jump to 0.0018, which is three steps of 0.0006.
				Assert.Equal(0.0006, form.Opacity, 6);
				form.Step();
				Assert.Equal(0.0006, form.Opacity, 6);
				form.Step();
				Assert.Equal(0.0018, form.Opacity, 6);
			}
		}

		[Fact]
		public void StepFromAnotherThreadReachesTheShownForm()
		{
			using (GraceForm form = new GraceForm(new Rectangle(0, 0, 64, 48), false, false, 0.5)) {
				// With this flag set, touching the form from the worker thread would throw, so the
				// test expects Step to marshal onto the UI thread. Pumping DoEvents while the
				// worker runs lets that marshalled call be processed.
				Control.CheckForIllegalCrossThreadCalls = true;
				form.Show();
				Thread worker = new Thread(form.Step);
				worker.Start();
				while (worker.IsAlive) {
					Application.DoEvents();
				}
				Assert.Equal(0.5, form.Opacity);
			}
		}

		[Fact]
		public void MovingElsewhereOrPressingAKeyEndsIdle()
		{
			using (Probe moved = new Probe(), pressed = new Probe()) {
				moved.MoveTo(3, 4);
				// A repeated move to the same point keeps the form idle, and a move to a different
				// point ends idle.
				moved.MoveTo(3, 4);
				Assert.True(moved.IsIdle());
				moved.MoveTo(5, 4);
				Assert.False(moved.IsIdle());
				pressed.Press();
				Assert.False(pressed.IsIdle());
			}
		}

		[Fact]
		public void StartPrintsIdleAfterAnUntouchedFade()
		{
			// Runs the built assembly under mono with step 0.5, so the fade ends after two short
			// passes. With no input the program should print idle and exit with 0.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + typeof(GraceForm).Assembly.Location + "\" --step 0.5");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process program = Process.Start(start)) {
				Assert.Equal("idle", program.StandardOutput.ReadToEnd().Trim());
				program.WaitForExit();
				Assert.Equal(0, program.ExitCode);
			}
		}
	}
}
