/*
 * A form base that fades in when loaded, enlarges its controls' fonts when custom scaling is on,
 * lets the window be dragged with the left mouse button, and fades out when closing. The drag
 * keeps the cursor's last screen position in ow and ox: MouseDown records it, and each MouseMove
 * moves the window by the cursor's travel since then and records the new position.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GalmeNia;

namespace MelroTix
{
	public class BBDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Last cursor X in screen coordinates during a left-button drag; ox below holds the Y.
		/// </summary>
		protected int ow;
		protected int ox;

		public BBDialog()
		{
		}
		protected void BBDialog_Load(object sender, System.EventArgs e)
		{
			Fader fader = new Fader(this);
			fader.FadeIn();
            ScaleFont();
		}

		protected void BBDialog_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				Point pCursor;
				Point pCurrentAbsolute;
				pCursor = new Point(e.X, e.Y);
				pCurrentAbsolute = PointToScreen(pCursor);
				ow = pCurrentAbsolute.X;
				ox = pCurrentAbsolute.Y;
			}
		}

		protected void BBDialog_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				Point pCursor;
				Point pWindow;
				Point pCurrentAbsolute;
				Point pWindowAbsolute;
				int nXDelta;
				int nYDelta;
				pCursor = new Point(e.X, e.Y);
				pCurrentAbsolute = PointToScreen(pCursor);
				// The window keeps its offset from the cursor. Example: window at (100,100), last
				// cursor (150,120), cursor now (160,125) gives deltas -50 and -20, so the window
				// goes to (110,105), a move of (10,5).
				if (ow != pCurrentAbsolute.X || ox != pCurrentAbsolute.Y) {
					pWindowAbsolute	= DesktopLocation;
					pWindow			= DesktopLocation;
					nYDelta			= pWindowAbsolute.Y - ox;
					nXDelta			= pWindow.X - ow;
					pWindow			= new Point(pCurrentAbsolute.X + nXDelta, pCurrentAbsolute.Y + nYDelta);
					DesktopLocation	= pWindow;
					ow				= pCurrentAbsolute.X;
					ox				= pCurrentAbsolute.Y;
				}
			}
		}

		protected void BBDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Hide all the child controls first because overlapping windows doesn't fade too well.
			IEnumerator enumerator = Controls.GetEnumerator();
			while (enumerator.MoveNext()) {
				((Control)enumerator.Current).Hide();
			}

			Fader fader = new Fader(this);
			fader.FadeOutBlocking();
		}

		/// <summary>
		/// Scales every descendant's font by scaleFactor, depth first. A child whose Font is the
		/// same object as its parent's is skipped, because in Windows Forms it inherits that font
		/// and would otherwise be scaled twice. Its own children are still visited.
		/// </summary>
		protected void ScaleFont(Control control, float scaleFactor)
		{
			for (int i=0; i<control.Controls.Count; i++) {
				if (!object.ReferenceEquals(control.Controls[i].Font, control.Font))
					control.Controls[i].Font = new Font(control.Controls[i].Font.FontFamily,
						(float)((double)control.Controls[i].Font.Size * scaleFactor), control.Controls[i].Font.Style);
				ScaleFont(control.Controls[i], scaleFactor);
			}
		}

		private void ScaleFont()
		{
			RuntimeEnvironment re = RuntimeEnvironment.GetInstance();

			if (re.IsCustomScaling()) {
				// The form's direct children are rescaled without the shared-font check, and their
				// subtrees are then rescaled by the overload above.
				float scaleFactor = RuntimeEnvironment.ScaleY;
				for (int i=0; i<Controls.Count; i++) {
					Controls[i].Font = new Font(Controls[i].Font.FontFamily,
						(float)((double)Controls[i].Font.Size * scaleFactor), Controls[i].Font.Style);
					ScaleFont(Controls[i], scaleFactor);
				}
			}
		}
	}
}
