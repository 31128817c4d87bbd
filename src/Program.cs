/*
 * Shows an overlay on every screen and fades them in from a background thread, stopping early once
 * any overlay reports input, then prints idle or active and exits with 0 or 1 to match.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace AutoStandby
{
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			int at = Array.IndexOf(args, "--step");
			double step = at < 0 ? 0.01 : double.Parse(args[at + 1], CultureInfo.InvariantCulture);
			GraceForm[] forms = Screen.AllScreens.Select(screen => new GraceForm(screen.Bounds, args.Contains("--fade"), args.Contains("--logo"), step)).ToArray();
			bool idle = true;
			Array.ForEach(forms, form => form.Show());
			new Thread(() => {
				// The counter rises by step every 50 ms, so --step 0.5 runs two passes (0 and 0.5)
				// before reaching 1.
				for (double opacity = 0; opacity < 1 && idle; opacity += step) {
					Thread.Sleep(50);
					foreach (GraceForm form in forms) {
						form.Step();
						idle &= form.IsIdle();
					}
				}
				// The forms must be closed on the UI thread, so the close is marshalled with
				// Invoke, and closing forms[0] lets Application.Run return.
				forms[0].Invoke(new Action(() => Array.ForEach(forms, form => form.Close())));
			}).Start();
			Application.Run(forms[0]);
			Console.WriteLine(idle ? "idle" : "active");
			return idle ? 0 : 1;
		}
	}
}
