using System.Drawing;

namespace AutoStandby.Properties
{
	// The logo embedded from Properties/Logo.png, a blank placeholder image.
	internal static class Resources
	{
		internal static Bitmap Logo
		{
			get { return new Bitmap(typeof(Resources), "Logo.png"); }
		}
	}
}
