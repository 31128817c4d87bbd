/*
 * A borderless, topmost, initially transparent form covers the given bounds, hiding the cursor
 * while shown and restoring it on close. A caller calls Step repeatedly to add a fixed increment
 * to a tracked opacity. That value is applied to the window on the UI thread only when it differs
 * from the current opacity at the chosen rounding precision. Any key press or real mouse movement
 * clears the idle flag that IsIdle reports.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AutoStandby
{
	public class GraceForm : Form
	{
		#region Win API
		[DllImport("dwmapi.dll", PreserveSig = false)]		
		static extern bool DwmIsCompositionEnabled();		
		#endregion
		
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Decimal places used when comparing opacities: 5 with desktop composition, 3 without.
		/// </summary>
		private int precision;
		private double step;
		private double currentOpacity;
		private bool idle;
		private Point lastLocation;			

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose( );
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent( )
		{
			this.SuspendLayout();
			//
			// GraceForm
			//
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GraceForm";
			this.Opacity = 0D;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.GraceForm_FormClosed);
			this.Shown += new System.EventHandler(this.GraceForm_Shown);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GraceForm_KeyDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GraceForm_MouseMove);
			this.ResumeLayout(false);		
		}
		
		public GraceForm(Rectangle bounds, bool fadeScreen, bool showLogo, double step)
		{
			this.step = step;
			if (IsDwmEnabled()) {
				this.precision = 5;
			}
			else {
				this.precision = 3;
			}			
			InitializeComponent();
			if (showLogo) {
				BackgroundImage = Properties.Resources.Logo;
			}
			if (fadeScreen) {
				this.BackColor = System.Drawing.Color.Black;
			}			
			this.currentOpacity = this.Opacity;
			this.idle = true;
			this.lastLocation = new Point();
			this.Bounds = bounds;			
		}
		
		public bool IsIdle()
		{
			return this.idle;
		}
		
		public static bool IsDwmEnabled()
		{
			try {
				// The composition call is attempted only from major version 6; any exception, such
				// as a missing DLL, counts as disabled.
				return Environment.OSVersion.Version.Major >= 6 && DwmIsCompositionEnabled();
			}
			catch (Exception) {
				return false;
			}
		}
		
		public void Step()
		{
			this.currentOpacity += this.step;
			// This skips redundant updates; with precision 3, a tracked 0.1004 against an Opacity
			// of 0.1 rounds equal and is not applied.
			if (Math.Round(this.currentOpacity, this.precision) != Math.Round(this.Opacity, this.precision)) {
				this.SetOpacity();
			}
		}

		private void SetOpacity()
		{
			// Invoke reruns this method on the form's thread when Step is called from another
			// thread.
			if (this.InvokeRequired) {
				this.Invoke(new Action(this.SetOpacity));
				return;
			}
			this.Opacity = this.currentOpacity;
			this.TopMost = true;			
		}

		private void GraceForm_Shown(object sender, EventArgs e)
		{
			Cursor.Hide();
		}
		
		private void GraceForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			Cursor.Show();
		}
		
		private void GraceForm_MouseMove(object sender, MouseEventArgs e)
		{
			// The first event only records a position, since the empty default point means none
			// was seen yet.
			if (!this.lastLocation.IsEmpty) {
				if (this.lastLocation.X != e.Location.X || this.lastLocation.Y != e.Location.Y) {
					this.idle = false;
				}
			}
			this.lastLocation = e.Location;
		}
		
		private void GraceForm_KeyDown(object sender, KeyEventArgs e)
		{
			this.idle = false;
		}	
	}
}
