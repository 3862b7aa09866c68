/*
 * Shows a modal message dialog whose buttons are plain labels painted with images, and defines two
 * exception types for cancelled or failed procedures. A Display overload fills in the defaults and
 * calls DisplayNew. DisplayNew sets the title and message, adjusts the message font, places up to
 * three label buttons for the chosen button set, positions the form relative to the parent, and
 * blocks in ShowDialog. Each label button keeps its state in its ForeColor and Image. MouseDown
 * and MouseUp switch between the pressed and normal images, and a release inside the label sets
 * DialogResult and closes the form.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;

namespace MelroTix
{
	public partial class BBMessageBox : System.Windows.Forms.Form
	{
		/// <summary>
		/// Resource manager and culture are copied from the shared CMainClass instance at
		/// construction.
		/// </summary>
		ResourceManager m_rsRes;
		CultureInfo m_ciCult;


		#region MODALRESULT Fields
		/// <summary>
		/// lbtnNormal and lbtnClck stay hidden and serve only as image templates; the visible
		/// buttons copy their Image references.
		/// </summary>
		private System.Windows.Forms.Label lbtnNormal;
		private System.Windows.Forms.Label lbtnClck;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblMsg;
		private System.Windows.Forms.Label lbtn1;
		private System.Windows.Forms.Label lbtn2;
		private System.Windows.Forms.Label lbtn3;
		#endregion
		/// <summary>
		/// Parent form whose Location anchors the dialog; it must be non-null before DisplayNew
		/// runs.
		/// </summary>
		private System.Windows.Forms.Form m_Parent;

		#region Constants

		static readonly float m_DefaultFontSize = 10.0f;
		private const FontStyle m_DefaultFontStyle = FontStyle.Bold;

		#region Positions of the messagebox layout
		/// <summary>
		/// Button slots along the bottom edge: two buttons use the center-left and center-right
		/// slots, and three buttons use the left, center and right slots.
		/// </summary>
		static readonly System.Drawing.Point pntLowerLeft = new System.Drawing.Point(62, 194);
		static readonly System.Drawing.Point pntLowerCenterLeft = new System.Drawing.Point(126, 194);
		static readonly System.Drawing.Point pntLowerCenter = new System.Drawing.Point(192, 194);
		static readonly System.Drawing.Point pntLowerCenterRight = new System.Drawing.Point(256, 194);
		static readonly System.Drawing.Point pntLowerRight = new System.Drawing.Point(322, 194);
		#endregion

		#region Colors for messagebox buttons
		static readonly Color colorNormal = Color.Black;
		static readonly Color colorDisabled = Color.Gray;
		#endregion
		#endregion

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Parent is only stored here; it is first dereferenced when a Display overload is called.
		/// </summary>
		public BBMessageBox(System.Windows.Forms.Form Parent)
		{
			InitializeComponent();

			m_rsRes = CMainClass.GetInstance().m_Res.rmRes;
			m_ciCult = CMainClass.GetInstance().m_Res.ciRes;
			m_Parent = Parent;

		}

		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null) components.Dispose();
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		#region Component Designer generated code

		/// <summary>
		/// Button states; lbtnGetState reads them back from a label's ForeColor and Image.
		/// </summary>
		const int eNull = 0;
		const int eNormal = 1;
		const int eDisabled = 2;
		const int eClicked = 3;

		/// <summary>
		/// Button types; lbtnClick relies on them running 1 to 4 in this order.
		/// </summary>
		const int eOK = 1;
		const int eCancel = 2;
		const int eYes = 3;
		const int eNo = 4;

		/// <summary>
		/// This method is required for the Windows Form designer support.
		/// do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BBMessageBox));
			this.lbtnNormal = new System.Windows.Forms.Label();
			this.lbtnClck = new System.Windows.Forms.Label();
			this.lbtn1 = new System.Windows.Forms.Label();
			this.lblMsg = new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lbtn2 = new System.Windows.Forms.Label();
			this.lbtn3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lbtnNormal
			// 
			this.lbtnNormal.BackColor = Color.Transparent;
			this.lbtnNormal.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtnNormal.Image = ((System.Drawing.Image)(resources.GetObject("lbtnNormal.Image")));
			this.lbtnNormal.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbtnNormal.Location = new System.Drawing.Point(8, 192);
			this.lbtnNormal.Name = "lbtnNormal";
			this.lbtnNormal.Size = new System.Drawing.Size(89, 27);
			this.lbtnNormal.TabIndex = 149;
			this.lbtnNormal.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lbtnNormal.Visible = false;
			//
			// lbtnClck
			//
			this.lbtnClck.BackColor = Color.Transparent;
			this.lbtnClck.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtnClck.Image = ((System.Drawing.Image)(resources.GetObject("lbtnClck.Image")));
			this.lbtnClck.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbtnClck.Location = new System.Drawing.Point(8, 192);
			this.lbtnClck.Name = "lbtnClck";
			this.lbtnClck.Size = new System.Drawing.Size(89, 27);
			this.lbtnClck.TabIndex = 150;
			this.lbtnClck.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lbtnClck.Visible = false;
			//
			// lbtn1
			//
			this.lbtn1.BackColor = Color.Transparent;
			this.lbtn1.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtn1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbtn1.Location = new System.Drawing.Point(8, 192);
			this.lbtn1.Name = "lbtn1";
			this.lbtn1.Size = new System.Drawing.Size(89, 27);
			this.lbtn1.TabIndex = 151;
			this.lbtn1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lbtn1.Visible = false;
			this.lbtn1.MouseUp += new System.Windows.Forms.MouseEventHandler(lbtn_MouseUp);
			this.lbtn1.MouseDown += new System.Windows.Forms.MouseEventHandler(lbtn_MouseDown);
			//
			// lblMsg
			//
			this.lblMsg.BackColor = Color.Transparent;
			this.lblMsg.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMsg.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblMsg.Location = new System.Drawing.Point(32, 40);
			this.lblMsg.Name = "lblMsg";
			this.lblMsg.Size = new System.Drawing.Size(414, 136);
			this.lblMsg.TabIndex = 152;
			this.lblMsg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			//
			// lblTitle
			//
			this.lblTitle.BackColor = Color.Transparent;
			this.lblTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblTitle.Location = new System.Drawing.Point(112, 4);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(248, 23);
			this.lblTitle.TabIndex = 154;
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			//
			// lbtn2
			//
			this.lbtn2.BackColor = Color.Transparent;
			this.lbtn2.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtn2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbtn2.Location = new System.Drawing.Point(8, 192);
			this.lbtn2.Name = "lbtn2";
			this.lbtn2.Size = new System.Drawing.Size(89, 27);
			this.lbtn2.TabIndex = 155;
			this.lbtn2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lbtn2.Visible = false;
			this.lbtn2.MouseUp += new System.Windows.Forms.MouseEventHandler(lbtn_MouseUp);
			this.lbtn2.MouseDown += new System.Windows.Forms.MouseEventHandler(lbtn_MouseDown);
			//
			// lbtn3
			//
			this.lbtn3.BackColor = Color.Transparent;
			this.lbtn3.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtn3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lbtn3.Location = new System.Drawing.Point(8, 192);
			this.lbtn3.Name = "lbtn3";
			this.lbtn3.Size = new System.Drawing.Size(89, 27);
			this.lbtn3.TabIndex = 156;
			this.lbtn3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lbtn3.Visible = false;
			this.lbtn3.MouseUp += new System.Windows.Forms.MouseEventHandler(lbtn_MouseUp);
			this.lbtn3.MouseDown += new System.Windows.Forms.MouseEventHandler(lbtn_MouseDown);
			//
			// BBMessageBox
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Lavender;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(475, 228);
			this.ControlBox = false;
			this.Controls.Add(lblTitle);
			this.Controls.Add(lblMsg);
			this.Controls.Add(this.lbtnNormal);
			this.Controls.Add(this.lbtn3);
			this.Controls.Add(this.lbtn2);
			this.Controls.Add(this.lbtn1);
			this.Controls.Add(this.lbtnClck);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "BBMessageBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(BBMessageBox_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(BBMessageBox_MouseMove);
			this.ResumeLayout(false);
		}
		#endregion

		#endregion

		#region MODALRESULT Code

		#region Displaying the MessageBox

			/// <summary>
			/// Every overload ends in DisplayNew; an omitted size becomes m_DefaultFontSize (10)
			/// and an omitted style becomes Bold.
			/// </summary>
			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons, MessageBoxIcon mbIcon, float fPointSize, FontStyle fontStyle)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, mbIcon, fPointSize, fontStyle);
			}

			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons, float fPointSize, FontStyle fontStyle)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, MessageBoxIcon.None, fPointSize, fontStyle);
			}

			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons, MessageBoxIcon mbIcon, FontStyle fontStyle)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, mbIcon, m_DefaultFontSize, fontStyle);
			}

			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons, MessageBoxIcon mbIcon, float fPointSize)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, mbIcon, fPointSize, FontStyle.Bold);
			}

			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons, FontStyle fontStyle)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, MessageBoxIcon.None, m_DefaultFontSize, fontStyle);
			}

			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons, float fPointSize)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, MessageBoxIcon.None, fPointSize, FontStyle.Bold);
			}

			/// <summary>
			/// mbDefaultButton is accepted here but not passed on.
			/// </summary>
			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons, MessageBoxIcon mbIcon, MessageBoxDefaultButton mbDefaultButton)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, mbIcon, m_DefaultFontSize, FontStyle.Bold);
			}

			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons, MessageBoxIcon mbIcon)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, mbIcon, m_DefaultFontSize, FontStyle.Bold);
			}

			public DialogResult Display(string szMessage, string szTitle, MessageBoxButtons mbButtons)
			{
				return DisplayNew(szMessage, szTitle, mbButtons, MessageBoxIcon.None, m_DefaultFontSize, FontStyle.Bold);
			}

			/// <summary>
			/// Returns the DialogResult set by OK, Cancel, Yes or No, or whatever ShowDialog
			/// reports if the form closes some other way.
			/// </summary>
			private DialogResult DisplayNew(string szMessage, string szTitle, MessageBoxButtons mbButtons, MessageBoxIcon mbIcon, float fPointSize, FontStyle fontStyle)
			{
				Font newFont;
				lblMsg.Text = szMessage;
				lblTitle.Text = szTitle;
				//if new font different from current then create new font
				if(fPointSize != lblMsg.Font.Size || fontStyle != lblMsg.Font.Style)
				{
					//create the new font
					newFont = new Font(lblMsg.Font.Name, fPointSize, fontStyle, lblMsg.Font.Unit, lblMsg.Font.GdiCharSet, lblMsg.Font.GdiVerticalFont);
					//if new font is really different then set it.(font size is different)
					if(newFont.Size != lblMsg.Font.Size || newFont.Style != lblMsg.Font.Style)
						lblMsg.Font = newFont;
				}

				// Hiding all buttons first clears any button left over from an earlier call on the
				// same instance.
				lbtnHideAll();
				switch(mbButtons)
				{
					case MessageBoxButtons.OK:
						lbtnShow(lbtn1, eOK, eNormal, pntLowerCenter);
						break;
					case MessageBoxButtons.OKCancel:
						lbtnShow(lbtn1, eOK, eNormal, pntLowerCenterLeft);
						lbtnShow(lbtn2, eCancel, eNormal, pntLowerCenterRight);
						break;
					case MessageBoxButtons.RetryCancel:
					case MessageBoxButtons.AbortRetryIgnore:
						lbtnShow(lbtn1, eCancel, eNormal, pntLowerCenter);
						break;
					case MessageBoxButtons.YesNo:
						lbtnShow(lbtn1, eYes, eNormal, pntLowerCenterLeft);
						lbtnShow(lbtn2, eNo, eNormal, pntLowerCenterRight);
						break;
					case MessageBoxButtons.YesNoCancel:
						lbtnShow(lbtn1, eYes, eNormal, pntLowerLeft);
						lbtnShow(lbtn2, eNo, eNormal, pntLowerCenter);
						lbtnShow(lbtn3, eCancel, eNormal, pntLowerRight);
						break;
				}
				// Places the dialog at the parent's top-left plus (82, 168); a parent at (100, 50)
				// puts the dialog at (182, 218).
				System.Drawing.Point pntMBLoc = new System.Drawing.Point();
				pntMBLoc.X = m_Parent.Location.X + 82;
				pntMBLoc.Y = m_Parent.Location.Y + 168;
				// The designer sets CenterParent, which would override Location, so the position
				// only takes effect under Manual.
				this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
				this.Location = pntMBLoc;

			
				return base.ShowDialog();

			}


		#endregion

		#region Event Handlers

		private void Cancel()
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void No()
		{
			this.DialogResult = DialogResult.No;
			this.Close();
		}

		private void OK()
		{
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void Yes()
		{
			this.DialogResult = DialogResult.Yes;
			this.Close();
		}

		private void BBMessageBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
	
		}

		private void BBMessageBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
	
		}

		/// <summary>
		/// Turns a button type into a result by offset: eYes (3) becomes case 2 and calls Yes;
		/// values outside 1 to 4 do nothing.
		/// </summary>
		private void lbtnClick(int nWhich)
		{
			switch(nWhich - 1)
			{
				case 0:
					OK();
					break;
				case 1:
					Cancel();
					break;
				case 2:
					Yes();
					break;
				case 3:
					No();
					break;
			}
		}

		#endregion

		#region Label Buttons

		/// <summary>
		/// The text of a button type, as EncryptionManager's label buttons get theirs: OK and
		/// Cancel as every dialog labels them, Yes and No.
		/// </summary>
		private string lbtnGetText(int iType)
		{
			GalmeNia.ResourceLoader resources = GalmeNia.ResourceLoader.GetInstance();

			switch(iType)
			{
				case eOK:
					return resources.LoadString("BUTN0016");
				case eCancel:
					return resources.LoadString("BUTN0008");
				case eYes:
					return resources.LoadString("BUTN0027");
				case eNo:
					return resources.LoadString("BUTN0015");
				default:
					return "";
			}
		}

		/// <summary>
		/// The button type whose text a label shows, or eNull.
		/// </summary>
		private int lbtnGetType(string szText)
		{
			for(int iType = eOK; iType <= eNo; iType++)
			{
				if(String.Compare(szText, lbtnGetText(iType)) == 0)
					return iType;
			}
			return eNull;
		}

		private void lbtnHideAll()
		{
			lbtn1.Hide();
			lbtn2.Hide();
			lbtn3.Hide();
		}

		/// <summary>
		/// A location of (0,0) keeps the current position and a type of 0 keeps the current text;
		/// the state is always applied and the label always shown.
		/// </summary>
		private void lbtnShow(System.Windows.Forms.Label lbtn, int iType , int iState, System.Drawing.Point pntLocation)
		{

			if(pntLocation != new System.Drawing.Point(0))
			{
				if(lbtn.Location != pntLocation)
					lbtn.Location = pntLocation;
			}
			
			if(iType != 0 && lbtn.Text.CompareTo(lbtnGetText(iType)) != 0)
				lbtn.Text = lbtnGetText(iType);
			
			lbtnSetState(lbtn, iState);
			lbtn.Show();
		}

		/// <summary>
		/// Disabled changes only the colour and keeps the current image; any other state sets black
		/// text and copies the pressed or normal template image.
		/// </summary>
		private void lbtnSetState(System.Windows.Forms.Label lbtn, int iState)
		{
			if(lbtnGetState(lbtn) != iState)
			{
				if(iState == eDisabled) lbtn.ForeColor = colorDisabled;
				else
				{
					lbtn.ForeColor = colorNormal;
					if(iState == eClicked) lbtn.Image = lbtnClck.Image;
					else lbtn.Image = lbtnNormal.Image;
				}
			}
		}

		/// <summary>
		/// The image tests compare references to the template images. A label that has never had
		/// one assigned, such as a button before its first lbtnShow, reports eNull, so the first
		/// lbtnSetState always applies its state.
		/// </summary>
		private int lbtnGetState(System.Windows.Forms.Label lbtn)
		{
			if(lbtn.ForeColor == colorDisabled) return eDisabled;
			if(lbtn.ForeColor == colorNormal)
			{
				if(lbtn.Image == lbtnClck.Image) return eClicked;
				else if(lbtn.Image == lbtnNormal.Image) return eNormal;
			}
			return eNull;
		}

		/// <summary>
		/// Shows the pressed image while the mouse is held down; disabled labels stay unchanged.
		/// </summary>
		private void lbtn_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.Label tmpLbl = (Label)sender;
			if(lbtnGetState(tmpLbl) != eDisabled)
				lbtnSetState(tmpLbl, eClicked);
		}

		/// <summary>
		/// MouseUp comes to the label that received MouseDown, and e.X and e.Y are relative to that
		/// label. The bounds test lets the user drag off and release to cancel: on an 89x27 label a
		/// release at (90, 10) restores the image but does not click. The button is identified
		/// again from its current text.
		/// </summary>
		private void lbtn_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.Label tmpLbl = (Label)sender;
			if(lbtnGetState(tmpLbl) != eDisabled)
			{
				lbtnSetState(tmpLbl, eNormal);
				int tmpX, tmpY;
				tmpX = e.X;
				tmpY = e.Y;
				int tmpW, tmpH;
				tmpW = tmpLbl.Size.Width;
				tmpH = tmpLbl.Size.Height;
				if(tmpX >= 0 && tmpX <= tmpW && tmpY >= 0 && tmpY <= tmpH) lbtnClick(lbtnGetType(tmpLbl.Text));
			}
		}

		#endregion

		/// <summary>
		/// Clips the form to a rounded rectangle with a 7.75 radius, the size of the whole form.
		/// </summary>
		private void RoundMainWindowCorners()
		{
			System.Drawing.Drawing2D.GraphicsPath roundPath = new System.Drawing.Drawing2D.GraphicsPath();
			System.Drawing.Drawing2D.GraphicsPath path;
			System.Drawing.RectangleF baseRect = new RectangleF(new PointF(0, 0), new SizeF(this.Width, this.Height));
			path = GetRoundedRect(baseRect, 7.75F);
			this.Region = new Region(path);

		}


		/// <summary>
		/// Builds the outline clockwise from the top-left corner, reusing one arc rectangle of side
		/// 2*radius. For the 475x228 form and radius 7.75, the top-right arc starts at X = 459.5
		/// and the bottom arcs at Y = 212.5. A radius of zero or less gives a plain rectangle, and
		/// one at least half the shorter side is passed to GetCapsule.
		/// </summary>
		private System.Drawing.Drawing2D.GraphicsPath GetRoundedRect(RectangleF baseRect, float radius)
		{

			// if corner radius is less than or equal to zero, 
			// return the original rectangle 
			if(radius <= 0.0F)
			{
				System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
				path.AddRectangle(baseRect);
				path.CloseFigure();
				return path;
			}

			// if the corner radius is greater than or equal to 
			// half the width, or height (whichever is shorter) 
			// then return a capsule instead of a lozenge 
			if(radius >= (Math.Min(baseRect.Width, baseRect.Height) / 2.0))
				return GetCapsule(baseRect);

			// create the arc for the rectangle sides and declare 
			// a graphics path object for the drawing 
			float diameter = radius * 2.0F;
			System.Drawing.Drawing2D.GraphicsPath arc = new System.Drawing.Drawing2D.GraphicsPath();
			RectangleF arcRect = new RectangleF(baseRect.Location, new SizeF(diameter, diameter));
			arc.AddArc(arcRect, 180, 90);

			// top right arc 
			arcRect.X = baseRect.Right - diameter; 
			arc.AddArc(arcRect, 270, 90);

			// bottom right arc 
			arcRect.Y = baseRect.Bottom - diameter; 
			arc.AddArc(arcRect, 0, 90);

			// bottom left arc
			arcRect.X = baseRect.Left; arc.AddArc(arcRect, 90, 90);

			// close the path
			arc.CloseFigure();
			return arc;

		}

		/// <summary>
		/// The button shape that EncryptionManager's label buttons use too.
		/// </summary>
		private System.Drawing.Drawing2D.GraphicsPath GetCapsule(RectangleF baseRect)
		{
			return CUtil.GetInstance().GetCapsule(baseRect);
		}

		#endregion

	}

#if MELROTIX_OWN_PROCEDURE_EXCEPTIONS	// GalmeNia builds these two (README).
	/// <summary>
	/// Marks a procedure that stopped because it was cancelled; the constructors pass straight
	/// through to ApplicationException.
	/// </summary>
	public class ProcedureCanceledException : System.ApplicationException
	{
		public ProcedureCanceledException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public ProcedureCanceledException(string message) : base(message)
		{
		}

		public ProcedureCanceledException() : base()
		{
		}
	}

	/// <summary>
	/// Same constructor pattern as ProcedureCanceledException, for a procedure that failed.
	/// </summary>
	public class ProcedureFailedException : System.ApplicationException
	{
		public ProcedureFailedException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public ProcedureFailedException(string message) : base(message)
		{
		}

		public ProcedureFailedException() : base()
		{
		}
	}
#endif
}
