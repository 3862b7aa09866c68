/*
 * Shows a borderless About dialog whose text is filled in when it loads, from string resources,
 * the version utility, the trial state and the registry. InitializeComponent builds the labels,
 * logo and OK button from the form's resources and hooks the load, mouse and closing events.
 * About_Load then sets the background bitmap and window region, scales or sizes the form, fills
 * every label and only then calls BBDialog_Load. The mouse and closing events go straight to the
 * matching BBDialog handlers, and the OK button gives DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;

namespace MelroTix
{
	public class About : MelroTix.BBDialog
	{
		// used for setting window location on mouse move
		private System.Int32 m_mouseX;
		private System.Int32 m_mouseY;
		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblCopyright2;
		private System.Windows.Forms.Label lblLicenseTo;
		private System.Windows.Forms.Label lblLicenseName;
		private System.Windows.Forms.Label lblLicenseCo;
		private System.Windows.Forms.PictureBox pbLogo;
		private TALDARENControls.TALDARENButton btnOK;
		/// <summary>
		/// When fading is wanted the dialog starts fully transparent (Opacity 0), so it stays
		/// invisible until its opacity is raised; otherwise it is opaque from the start.
		/// </summary>
		public About() : base()
		{
			//This call is required by the Win Form Designer.
			InitializeComponent();
			// only fade if our resources say we should.
			if (GalmeNia.Fader.WantFading() == true)
				Opacity = 0.00;
			else
				Opacity = 1.00;
		}
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
			this.lblProduct = new System.Windows.Forms.Label();
			this.lblWarning = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.lblLicenseTo = new System.Windows.Forms.Label();
			this.lblLicenseName = new System.Windows.Forms.Label();
			this.lblLicenseCo = new System.Windows.Forms.Label();
			this.lblCopyright2 = new System.Windows.Forms.Label();
			this.btnOK = new TALDARENControls.TALDARENButton();
			System.Windows.Forms.PictureBox temp0;
			this.pbLogo = temp0 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(temp0)).BeginInit();
			this.SuspendLayout();
			// 
			// lblProduct
			// 
			this.lblProduct.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblProduct, "lblProduct");
			this.lblProduct.Name = "lblProduct";
			// 
			// lblWarning
			// 
			this.lblWarning.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblWarning, "lblWarning");
            this.lblWarning.Name = "lblWarning";
			// 
			// lblVersion
			// 
			this.lblVersion.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblVersion, "lblVersion");
			this.lblVersion.Name = "lblVersion";
			// 
			// lblCopyright
			// 
			this.lblCopyright.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblCopyright, "lblCopyright");
            this.lblCopyright.Name = "lblCopyright";
			// 
			// lblLicenseTo
			// 
			this.lblLicenseTo.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblLicenseTo, "lblLicenseTo");
            this.lblLicenseTo.Name = "lblLicenseTo";
			// 
			// lblLicenseName
			// 
			this.lblLicenseName.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblLicenseName, "lblLicenseName");
            this.lblLicenseName.Name = "lblLicenseName";
			// 
			// lblLicenseCo
			// 
			this.lblLicenseCo.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblLicenseCo, "lblLicenseCo");
            this.lblLicenseCo.Name = "lblLicenseCo";
			// 
			// lblCopyright2
			// 
			this.lblCopyright2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblCopyright2, "lblCopyright2");
            this.lblCopyright2.Name = "lblCopyright2";
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.BottomMargin = 0F;
			this.btnOK.DesignModeResourceFile = "";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.LeftMargin = 0F;
            this.btnOK.Name = "btnOK";
			this.btnOK.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnOK.RightMargin = 0F;
			this.btnOK.TopMargin = 0F;
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.WantShadow = false;
			// 
			// pbLogo
			// 
			this.pbLogo.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogo, "pbLogo");
			this.pbLogo.Name = "pbLogo";
			this.pbLogo.TabStop = false;
			// 
			// About
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.pbLogo);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblCopyright2);
			this.Controls.Add(this.lblLicenseCo);
			this.Controls.Add(this.lblLicenseName);
			this.Controls.Add(this.lblLicenseTo);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.lblProduct);
            this.ForeColor = Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "About";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.About_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.About_MouseDown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.About_FormClosing);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.About_MouseMove);
			((System.ComponentModel.ISupportInitialize)(temp0)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		private void About_Load(System.Object sender, System.EventArgs e)
		{
			string aString;
			int temp1;
			MelroTix.CUtil cUtil = CUtil.GetInstance();

			// This is set before the trial check because a trial appends to this text rather than
			// replacing it.
			lblVersion.Text = cUtil.GetVersionNumber();

			CMainClass AppMain = CMainClass.GetInstance();
			GalmeNia.ResourceLoader rl;
			rl = GalmeNia.ResourceLoader.GetInstance();
			// make the form region display properly
			this.BackgroundImage = rl.LoadBitmap("BounceBack.BBControlCenter.Dialog.About.Background");
			// Clips the window to a region built from the background bitmap, so the borderless
			// form takes that bitmap's shape.
			this.Region = GalmeNia.ResourceLoader.AlphaBitmapToRegion(this.BackgroundImage, 255, false);
			// With custom scaling, every control is scaled by the resource loader's factor;
			// otherwise the form is sized exactly to the background bitmap and no scaling is
			// applied.
			if (GalmeNia.RuntimeEnvironment.GetInstance().IsCustomScaling())
			{
				SizeF sizfScale;
				sizfScale = rl.GetScalingFactor();
				this.Scale(sizfScale);
			}
			else
			{
				this.Width = this.BackgroundImage.Width;
				this.Height = this.BackgroundImage.Height;
			}

			pbLogo.Image = rl.LoadBitmap("BounceBack.BBControlCenter.Image.AboutLogo");

			btnOK.Text = rl.LoadString("BUTN0016");

			//  We build several strings to properly display the license rights.
			Activation activate = new Activation();
			activate.GetLicense(0, false);

			temp1 = AppMain.pAppStart.m_nTrialDays;
			// Any nonzero trial-day count marks an evaluation copy: with 12 days, the label
			// becomes the version, a comma and the license text for 12 days, drawn in red.
			if (temp1 != 0)
			{
				int nDaysLeft = temp1;
				aString = activate.SetApplicationLicenseWindow(-1, nDaysLeft);
				lblVersion.Text = string.Format("{0}, {1}", lblVersion.Text, aString);
				Color ColorEvalMessage = Color.Red;
				lblVersion.ForeColor = ColorEvalMessage;
			}


			lblProduct.Text = rl.LoadUntranslatedString("BAPP0001");
			lblCopyright.Text = string.Format("{0}, {1}", rl.LoadString("BAPP0016"), rl.LoadUntranslatedString("BAPP0023"));
			lblCopyright2.Text = rl.LoadString("BAPP0017");
			lblLicenseTo.Text = rl.LoadString("BAPP0018");
			lblWarning.Text = rl.LoadString("BAPP0019");

			//  Gets the name and company from the registry location. If none is found, we test an 
			//  alternate location.
			GalmeNia.CRegistryAccess rcs;
            object oName;
			rcs = GalmeNia.CRegistryAccess.GetInstance();
            // The company is read only after a registered owner name is found, so a company is
            // never shown without a name.
            oName = rcs.GetMiscValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion", "RegisteredOwner");
			if (oName != null)
			{
				lblLicenseName.Text = (string)oName;
				oName = rcs.GetMiscValue("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows NT\\CurrentVersion", "RegisteredOrganization");
				if (oName != null)
					lblLicenseCo.Text = (string)oName;
			}
			else
			{
				// alternate registry location for the user name and company
				oName = rcs.GetMiscValue("HKEY_CURRENT_USER\\Software\\Microsoft\\MS Setup (ACME)\\User Info", "DefName");
				// Used only when the first location has no owner name; its company value is
				// likewise read only when a name is found here.
				if (oName != null)
				{
					lblLicenseName.Text = (string)oName;
					oName = rcs.GetMiscValue("HKEY_CURRENT_USER\\Software\\Microsoft\\MS Setup (ACME)\\User Info", "DefCompany");
					if (oName != null)
						lblLicenseCo.Text = (string)oName;
				}
			}

			// The base dialog's load runs after every label has its text.
			BBDialog_Load(sender, e);
		}

		private void About_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.BBDialog_MouseDown(sender, e);
		}

		private void About_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.BBDialog_MouseMove(sender, e);
		}

		private void About_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			this.BBDialog_FormClosing(sender, e);
		}
	}
}
