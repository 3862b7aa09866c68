using System;
using System.Windows.Forms;
using CyvaTix;
using GalmeNia;
using MelroTix;
using TALDARENControls;

namespace BBPages
{
	/// <summary>
	/// The password that protects the device being made bootable, before the FormatterPage (a
	/// device with a password, or the security edition, comes here first). A device without one
	/// gets the password chosen here (BBSec's SET_PASSWORD); a device that has one takes it again,
	/// as DeviceList takes it: removed with the password given and set again. The product keeps it
	/// as the user's password, as PasswordSelection does.
	/// </summary>
	public class BootablePassword : WizardPage
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label pnlBPLabel1;
		private System.Windows.Forms.Label pnlBPLabel2;
		private System.Windows.Forms.Label pnlBPLabel3;
		private System.Windows.Forms.Label pnlBPLabel4;
		private System.Windows.Forms.Label pnlBPlblDevice;
		private System.Windows.Forms.TextBox pnlBPeditPassword;
		private System.Windows.Forms.TextBox pnlBPeditVerify;
		private TALDARENControls.TALDARENButton btnBack;
		private TALDARENControls.TALDARENButton btnNext;

		public BootablePassword()
		{
			InitializeComponent();
			ScaleFont(true);
			this.DoubleBuffered = true;
		}

		public override void OnInitControls()
		{
			lblPageTitle.Text = LoadString("CCPW0040");
			pnlBPLabel1.Text = LoadString("DUPB0308");
			pnlBPLabel2.Text = LoadString("DUPB0605");
			pnlBPLabel3.Text = LoadString("DUPB0606");
			btnBack.Text = LoadString("BUTN0003");
			btnNext.Text = LoadString("BUTN0014");
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", pnlBPLabel4);
			ApplyFontStyles("StaticLabel", pnlBPLabel1);
			ApplyFontStyles("StaticLabel", pnlBPLabel2);
			ApplyFontStyles("StaticLabel", pnlBPLabel3);
			ApplyFontStyles("ValueLabel", pnlBPlblDevice);
			ApplyFontStyles("Button", btnBack);
			ApplyFontStyles("Button", btnNext);
		}

		public override void OnAboutToShow()
		{
			CDevice pDevice = CMainClass.GetInstance().pCurrentDevice;
			bool bProtected = pDevice.btPasswordStatus[0] > 0;

			pnlBPlblDevice.Text = pDevice.szDeviceModel;
			pnlBPLabel4.Text = LoadString(bProtected ? "CCPW0042" : "CCPW0041");
			pnlBPLabel3.Enabled = !bProtected;
			pnlBPeditVerify.Enabled = !bProtected;
			pnlBPeditPassword.Text = "";
			pnlBPeditVerify.Text = "";
		}

		public override void OnDoneShowingAsync()
		{
			pnlBPeditPassword.Focus();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BootablePassword));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.pnlBPLabel4 = new System.Windows.Forms.Label();
			this.pnlBPLabel1 = new System.Windows.Forms.Label();
			this.pnlBPlblDevice = new System.Windows.Forms.Label();
			this.pnlBPLabel2 = new System.Windows.Forms.Label();
			this.pnlBPeditPassword = new System.Windows.Forms.TextBox();
			this.pnlBPLabel3 = new System.Windows.Forms.Label();
			this.pnlBPeditVerify = new System.Windows.Forms.TextBox();
			this.btnBack = new TALDARENControls.TALDARENButton();
			this.btnNext = new TALDARENControls.TALDARENButton();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// pnlBPLabel4
			// 
			resources.ApplyResources(this.pnlBPLabel4, "pnlBPLabel4");
			this.pnlBPLabel4.BackColor = System.Drawing.Color.Transparent;
			this.pnlBPLabel4.ForeColor = System.Drawing.Color.Navy;
			this.pnlBPLabel4.Name = "pnlBPLabel4";
			// 
			// pnlBPLabel1
			// 
			resources.ApplyResources(this.pnlBPLabel1, "pnlBPLabel1");
			this.pnlBPLabel1.BackColor = System.Drawing.Color.Transparent;
			this.pnlBPLabel1.Name = "pnlBPLabel1";
			// 
			// pnlBPlblDevice
			// 
			resources.ApplyResources(this.pnlBPlblDevice, "pnlBPlblDevice");
			this.pnlBPlblDevice.BackColor = System.Drawing.Color.Transparent;
			this.pnlBPlblDevice.Name = "pnlBPlblDevice";
			// 
			// pnlBPLabel2
			// 
			resources.ApplyResources(this.pnlBPLabel2, "pnlBPLabel2");
			this.pnlBPLabel2.BackColor = System.Drawing.Color.Transparent;
			this.pnlBPLabel2.Name = "pnlBPLabel2";
			// 
			// pnlBPeditPassword
			// 
			resources.ApplyResources(this.pnlBPeditPassword, "pnlBPeditPassword");
			this.pnlBPeditPassword.Name = "pnlBPeditPassword";
			this.pnlBPeditPassword.UseSystemPasswordChar = true;
			// 
			// pnlBPLabel3
			// 
			resources.ApplyResources(this.pnlBPLabel3, "pnlBPLabel3");
			this.pnlBPLabel3.BackColor = System.Drawing.Color.Transparent;
			this.pnlBPLabel3.Name = "pnlBPLabel3";
			// 
			// pnlBPeditVerify
			// 
			resources.ApplyResources(this.pnlBPeditVerify, "pnlBPeditVerify");
			this.pnlBPeditVerify.Name = "pnlBPeditVerify";
			this.pnlBPeditVerify.UseSystemPasswordChar = true;
			// 
			// btnBack
			// 
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.BackColor = System.Drawing.Color.Transparent;
			this.btnBack.DesignModeResourceFile = "";
			this.btnBack.Name = "btnBack";
			this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnBack.UseVisualStyleBackColor = false;
			this.btnBack.WantShadow = false;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnNext
			// 
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.BackColor = System.Drawing.Color.Transparent;
			this.btnNext.DesignModeResourceFile = "";
			this.btnNext.Name = "btnNext";
			this.btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnNext.UseVisualStyleBackColor = false;
			this.btnNext.WantShadow = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.pnlBPeditVerify);
			this.Controls.Add(this.pnlBPLabel3);
			this.Controls.Add(this.pnlBPeditPassword);
			this.Controls.Add(this.pnlBPLabel2);
			this.Controls.Add(this.pnlBPlblDevice);
			this.Controls.Add(this.pnlBPLabel1);
			this.Controls.Add(this.pnlBPLabel4);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "BootablePassword";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			PageManager.GetInstance().PopPage();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			CDevice pDevice = CMainClass.GetInstance().pCurrentDevice;
			string szPassword = pnlBPeditPassword.Text;

			if (szPassword.Length == 0)
			{
				MessageBox.Show(LoadString("DUPB0019"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				pnlBPeditPassword.Focus();
				return;
			}

			if (pDevice.btPasswordStatus[0] > 0)
			{
				if (Module1.REMOVE_PASSWORD(pDevice.pAccessString, pDevice.nDeviceType, szPassword, 0) != 0)
				{
					MessageBox.Show(LoadString("CCPW0043"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					pnlBPeditPassword.Text = "";
					pnlBPeditPassword.Focus();
					return;
				}
			}
			else if (String.Compare(szPassword, pnlBPeditVerify.Text, false) != 0)
			{
				MessageBox.Show(LoadString("DUPB0020"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				pnlBPeditPassword.Text = "";
				pnlBPeditVerify.Text = "";
				pnlBPeditPassword.Focus();
				return;
			}

			Module1.SET_PASSWORD(pDevice.pAccessString, pDevice.nDeviceType, szPassword, 0);
			pDevice.btPasswordStatus[0] = (byte)Math.Max(Module1.CHECK_PASSWORD(pDevice.pAccessString, pDevice.nDeviceType), 0);
			if (pDevice.btPasswordStatus[0] <= 0)
			{
				MessageBox.Show(LoadString("CCPW0044"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return;
			}
			CRegistryAccess.GetInstance().SetAppValue("Settings\\Setup", "UserCode", CUtil.GetInstance().EncryptStr(szPassword));
			PageManager.GetInstance().PushPage("FormatterPage");
		}
	}
}
