/*
 * Runs a borderless dialog, shaped by its background bitmap, that moves one drive letter of the
 * current device to a letter not in use. Loading fills the combo box with the device's letters and
 * the list box with free letters from C to Z. Change Letter passes both picks to the native call
 * and, on success, rewrites the device's letter string, rebuilds both lists and raises
 * LetterChange. Left-button mouse events drag the window, which has no title bar.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using TALDARENControls;
using MelroTix;
using GalmeNia;

namespace BBPages
{
	/// <summary>
	/// Summary description for ChangeDriveLetter.
	/// </summary>
	public partial class ChangeDriveLetter : BBDialog
	{
		public delegate void LetterChangeDelegate();

		/// <summary>
		/// Raised only after a change succeeds and both lists are rebuilt; it carries no arguments,
		/// so listeners read the new state themselves or call GetNewDriveLetter.
		/// </summary>
		public event LetterChangeDelegate LetterChange;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListBox lbLetterList;
		private System.Windows.Forms.ComboBox comboOldLetter;

		/// <summary>
		/// Set from the list box on each Change Letter click before the native call runs, so it
		/// holds the picked letter even when that call fails.
		/// </summary>
		char			m_chNewLetter;
		ToolTip			m_toolTip1;
		/// <summary>
		/// Last screen position of the mouse during a left-button drag; MouseMove shifts the window
		/// by the distance from here and then stores the new point.
		/// </summary>
		int				m_mouseX;
		int				m_mouseY;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private TALDARENControls.TALDARENButton btnOK;
		private TALDARENControls.TALDARENButton taldarenButton1;
		public ChangeDriveLetter()
		{
			/* Initialize delegate */
			LetterChange = null;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			if(Fader.WantFading())
				Opacity = 0.0;
			else
				Opacity = 1.0;
			this.DoubleBuffered = true;
		}

		public char GetNewDriveLetter()
		{
			return m_chNewLetter;
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The tool tip is made in the Load handler, not added to components, so it must be
				// disposed here on its own.
				if(m_toolTip1 != null)
				{
					m_toolTip1.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeDriveLetter));
			this.lbLetterList = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnOK = new TALDARENControls.TALDARENButton();
			this.comboOldLetter = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.taldarenButton1 = new TALDARENControls.TALDARENButton();
			this.SuspendLayout();
			// 
			// lbLetterList
			// 
			resources.ApplyResources(this.lbLetterList, "lbLetterList");
			this.lbLetterList.Name = "lbLetterList";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.ForeColor = System.Drawing.Color.Black;
			this.label1.Name = "label1";
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.BottomMargin = 0F;
			this.btnOK.DesignModeResourceFile = "";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.LeftMargin = 0F;
			this.btnOK.Name = "btnOK";
			this.btnOK.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnOK.RightMargin = 0F;
			this.btnOK.TopMargin = 0F;
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.WantShadow = false;
			// 
			// comboOldLetter
			// 
			this.comboOldLetter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboOldLetter, "comboOldLetter");
			this.comboOldLetter.FormattingEnabled = true;
			this.comboOldLetter.Name = "comboOldLetter";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Name = "label3";
			// 
			// taldarenButton1
			// 
			this.taldarenButton1.BackColor = System.Drawing.Color.Transparent;
			this.taldarenButton1.BottomMargin = 0F;
			this.taldarenButton1.DesignModeResourceFile = "";
			resources.ApplyResources(this.taldarenButton1, "taldarenButton1");
			this.taldarenButton1.LeftMargin = 0F;
			this.taldarenButton1.Name = "taldarenButton1";
			this.taldarenButton1.ResourceName = "BounceBack.BBControlCenter.Button.Standard146x27";
			this.taldarenButton1.RightMargin = 0F;
			this.taldarenButton1.TopMargin = 0F;
			this.taldarenButton1.UseVisualStyleBackColor = false;
			this.taldarenButton1.WantShadow = false;
			this.taldarenButton1.Click += new System.EventHandler(this.taldarenButton1_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ControlBox = false;
			this.Controls.Add(this.taldarenButton1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.comboOldLetter);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbLetterList);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChangeDriveLetter";
			this.Load += new System.EventHandler(this.ChangeDriveLetter_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChangeDriveLetter_MouseDown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChangeDriveLetter_FormClosing);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ChangeDriveLetter_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion

		private void ChangeDriveLetter_Load(object sender, System.EventArgs e)
		{
			ResourceLoader rl = ResourceLoader.GetInstance();
			BackgroundImage = rl.LoadBitmap("BounceBack.BBControlCenter.Dialog.ChangeDriveLetter.Background");
			Region = ResourceLoader.AlphaBitmapToRegion(BackgroundImage, 255, false);
			if(RuntimeEnvironment.GetInstance().IsCustomScaling())
			{
				SizeF zf = rl.GetScalingFactor();
				this.Scale(zf);
			}
			else
			{
				Width = BackgroundImage.Width;
				Height = BackgroundImage.Height;
			}

			UpdateDriveValues();
			btnOK.Text = rl.LoadString("BUTN0016");
			taldarenButton1.Text = rl.LoadString("BUTN0031");
			label1.Text = rl.LoadString("DUPB0425");
			label3.Text = rl.LoadString("DUPB0424");
			m_toolTip1 = new ToolTip();
			m_toolTip1.AutoPopDelay = 5000;
			m_toolTip1.InitialDelay = 1000;
			m_toolTip1.ReshowDelay = 500;
			m_toolTip1.ShowAlways = true;
			
			m_toolTip1.SetToolTip(lbLetterList, rl.LoadString("CCTT0014"));

			base.BBDialog_Load(sender, e);
		}
		private void UpdateDriveValues()
		{
			MelroTix.CMainClass			mc = MelroTix.CMainClass.GetInstance();
			int							i = 0;
			comboOldLetter.Items.Clear();

			if(i<mc.pCurrentDevice.szDriveLetters.Length)
			{
				do 
				{
					// Each character of the device's letter string becomes an entry; a string "EF"
					// gives "E:" and "F:".
					StringBuilder		szLetter = new StringBuilder("@:");
					szLetter.Replace('@',mc.pCurrentDevice.szDriveLetters[i]);
					comboOldLetter.Items.Add(szLetter.ToString());
					++i;
				}
				while(i<mc.pCurrentDevice.szDriveLetters.Length);
			}
			
			if(comboOldLetter.Items.Count > 0)
				comboOldLetter.SelectedIndex = 0;

			// Bit 2 stands for C, and the mask doubles for each letter up to Z at bit 25; a letter
			// is listed only when its bit is clear. Example: a drive value of 0x0C skips C and D,
			// so the list starts at E:.
			int nDrivesMask = 0x04;
			//AddAvailableDrivesToLetterList
			lbLetterList.Items.Clear();

			int nDriveLetters = Module1.GetLogicalDrives();
			for(char ch = 'C'; ch <= 'Z'; ++ch)
			{
				if((nDriveLetters&nDrivesMask)==0)
				{
					string ch2 = ch.ToString()+":";
					lbLetterList.Items.Add(ch2);
				}
				nDrivesMask *=2;
			}
			lbLetterList.SetSelected(0,true);
		}

		// Change Letter: gives the chosen letter of the current device the chosen free one, then
		// shows the letters again and tells the page.
		private unsafe void taldarenButton1_Click(object sender, System.EventArgs e)
		{
			MelroTix.CMainClass			mc = MelroTix.CMainClass.GetInstance();
			ResourceLoader				rl = ResourceLoader.GetInstance();
			char						chOldLetter = comboOldLetter.Text[0];

			m_chNewLetter = lbLetterList.Text[0];
			if(Module1.CHANGE_ABS_DRIVELETTER(Module1.GetBBOptions(), (sbyte)chOldLetter, (sbyte)m_chNewLetter) == 0)
			{
				MessageBox.Show(rl.LoadString("DUPB0426"), rl.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			// Swaps the old letter for the new one in the letter string, so "EF" with E moved to G
			// becomes "GF", before the lists are rebuilt from it.
			mc.pCurrentDevice.szDriveLetters = mc.pCurrentDevice.szDriveLetters.Replace(chOldLetter, m_chNewLetter);
			UpdateDriveValues();
			if(LetterChange != null)
				LetterChange();
		}

		private void ChangeDriveLetter_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point thePoint = new Point(e.X, e.Y);
				Point screenPoint = PointToScreen(thePoint);
				this.m_mouseX = screenPoint.X;
				this.m_mouseY = screenPoint.Y;
			}		
		}

		private void ChangeDriveLetter_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				int dx;
				int dy;
				Point thePoint = new Point(e.X, e.Y);
				Point currScreenPoint = PointToScreen(thePoint);
				if (this.m_mouseX != currScreenPoint.X || this.m_mouseY != currScreenPoint.Y)
				{
					Point currDesktopLoc = DesktopLocation;
					Point oldDesktopLoc = DesktopLocation;
					// The offset from the last mouse point to the window corner stays fixed, so
					// the window follows the mouse. Example: window (100,50), last point (120,70),
					// new point (130,75) gives offset (-20,-20) and location (110,55).
					dy = currDesktopLoc.Y - m_mouseY;
					
					dx = oldDesktopLoc.X - m_mouseX;
					Point newDesktopLoc = new Point(currScreenPoint.X + dx, currScreenPoint.Y + dy);
					DesktopLocation = newDesktopLoc;

					this.m_mouseX = currScreenPoint.X;
					this.m_mouseY = currScreenPoint.Y;
				}

			}		
		}

		private void ChangeDriveLetter_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			(new Fader(this)).FadeOutBlocking();
		}

	}
}
