/*
 * Shows the registration step of the installation wizard. Every button calls a method on the
 * CRegistration object held by the current InstallationContext. Each call returns a result code,
 * which NextRegistrationState turns into a change to this page or a push of the device-list
 * launcher. OnAboutToShow resets the button labels and states every time the page appears. Because
 * of this, a return to the page undoes what an earlier register result changed. Button font sizes
 * are adjusted for several interface languages.
 */
using System;
using System.Windows.Forms;
using CyvaTix;
using System.Drawing;
using GalmeNia;
using TALDARENControls;

namespace BBPages
{
	/// <summary>
	/// Summary description for RegisterPage.
	/// </summary>
	public partial class RegisterPage : WizardPage
	{
		#region Constructors/Destructors
		public RegisterPage()
		{
			InitializeComponent();
			this.ScaleFont(false);

			this.DoubleBuffered = true;
		}
		#endregion

        public override void OnApplyPageStyles()
        {
            base.ApplyFontStyles("Title", lblPageTitle);
            base.ApplyFontStyles("Button", btnUpdateInfo);
            base.ApplyFontStyles("Button", btnRegisterLater);
            base.ApplyFontStyles("Button", btnRegisterNow);
        }

		public override void OnAdjustFonts()
		{
			// The first matching language wins; a language not listed here keeps the fonts already
			// on the buttons. Italian is the only case that also shrinks the title, to 9 points.
			if (this.IsSpanish())
			{
				btnUpdateInfo.Font = GetButtonFontWithPointSize(8.0f);
				btnRegisterLater.Font = GetButtonFontWithPointSize(8.0f);
				btnRegisterNow.Font = GetButtonFontWithPointSize(8.0f);
			}
			else if (this.IsJapanese())
			{
                btnUpdateInfo.Font = GetButtonFontWithPointSize(8.0f);
				btnRegisterLater.Font = GetButtonFontWithPointSize(7.0f);
				btnRegisterNow.Font = GetButtonFontWithPointSize(8.0f);

			}
			else if (this.IsGerman())
			{
				btnUpdateInfo.Font = GetButtonFontWithPointSize(8.0f);
				btnRegisterLater.Font = GetButtonFontWithPointSize(9.0f);
				btnRegisterNow.Font = GetButtonFontWithPointSize(10.0f);
			}
			else if (this.IsItalian())
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(9.0f);
				btnUpdateInfo.Font = GetButtonFontWithPointSize(8.0f);
				btnRegisterLater.Font = GetButtonFontWithPointSize(10.0f);
				btnRegisterNow.Font = GetButtonFontWithPointSize(10.0f);
			}
			else if (this.IsDutch())
			{
				btnUpdateInfo.Font = GetButtonFontWithPointSize(10.0f);
				btnRegisterLater.Font = GetButtonFontWithPointSize(10.0f);
				btnRegisterNow.Font = GetButtonFontWithPointSize(10.0f);
			}
			else if (this.IsFrench())
			{
				btnUpdateInfo.Font = GetButtonFontWithPointSize(8.0f);
				btnRegisterLater.Font = GetButtonFontWithPointSize(8.0f);
				btnRegisterNow.Font = GetButtonFontWithPointSize(8.0f);
			}
		}

		#region Page Event Handlers
		public override void OnInitControls()
		{
            lblPageTitle.Text = LoadString("INST0015");
            btnRegisterLater.Text = LoadString("BUTN0032");
            btnRegisterNow.Text = LoadString("BUTN0033");
            lblText.Text = LoadString("MISC0052");

            ResourceLoader r = ResourceLoader.GetInstance();
            // Replaces the DarkBlue that InitializeComponent sets, so the skin's colour decides
            // the text colour.
            Color color = r.LoadColor("BounceBack.BBControlCenter.Font.BoldText.Color");
            lblText.ForeColor = color;
		}

		public override void OnAboutToShow()
		{
			// The update button's label depends on the registration's answer: REGISTRATION_UPGRADE
			// gives BUTN0034 and any other value gives BUTN0035.
			if (InstallationContext.GetCurrentAs().Registration.GetUpgradeOrUpdateButton() == MelroTix.REGISTRATION_ENUM.REGISTRATION_UPGRADE)
				btnUpdateInfo.Text = this.LoadString("BUTN0034");
			else
				btnUpdateInfo.Text = this.LoadString("BUTN0035");

			// Undoes the REGISTRATION_REGISTER case, which disables Register later and relabels
			// Register now.
			btnRegisterLater.Enabled = true;
			btnRegisterNow.Text = this.LoadString("BUTN0033");
		}
		#endregion

		#region Protected Member Overrides
		protected override void Dispose( bool disposing )
		{
			if( disposing ) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );

		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegisterPage));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.btnUpdateInfo = new TALDARENControls.TALDARENButton();
			this.btnRegisterLater = new TALDARENControls.TALDARENButton();
			this.btnRegisterNow = new TALDARENControls.TALDARENButton();
			this.lblText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// btnUpdateInfo
			// 
			this.btnUpdateInfo.BackColor = System.Drawing.Color.Transparent;
			this.btnUpdateInfo.BottomMargin = 0F;
			this.btnUpdateInfo.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnUpdateInfo, "btnUpdateInfo");
			this.btnUpdateInfo.LeftMargin = 0F;
			this.btnUpdateInfo.Name = "btnUpdateInfo";
			this.btnUpdateInfo.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnUpdateInfo.RightMargin = 0F;
			this.btnUpdateInfo.TopMargin = 0F;
			this.btnUpdateInfo.UseVisualStyleBackColor = false;
			this.btnUpdateInfo.WantShadow = false;
			this.btnUpdateInfo.Click += new System.EventHandler(this.btnUpdateInfo_Click);
			// 
			// btnRegisterLater
			// 
			this.btnRegisterLater.BackColor = System.Drawing.Color.Transparent;
			this.btnRegisterLater.BottomMargin = 0F;
			this.btnRegisterLater.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnRegisterLater, "btnRegisterLater");
			this.btnRegisterLater.LeftMargin = 0F;
			this.btnRegisterLater.Name = "btnRegisterLater";
			this.btnRegisterLater.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnRegisterLater.RightMargin = 0F;
			this.btnRegisterLater.TopMargin = 0F;
			this.btnRegisterLater.UseVisualStyleBackColor = false;
			this.btnRegisterLater.WantShadow = false;
			this.btnRegisterLater.Click += new System.EventHandler(this.btnRegisterLater_Click);
			// 
			// btnRegisterNow
			// 
			this.btnRegisterNow.BackColor = System.Drawing.Color.Transparent;
			this.btnRegisterNow.BottomMargin = 0F;
			this.btnRegisterNow.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnRegisterNow, "btnRegisterNow");
			this.btnRegisterNow.LeftMargin = 0F;
			this.btnRegisterNow.Name = "btnRegisterNow";
			this.btnRegisterNow.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnRegisterNow.RightMargin = 0F;
			this.btnRegisterNow.TopMargin = 0F;
			this.btnRegisterNow.UseVisualStyleBackColor = false;
			this.btnRegisterNow.WantShadow = false;
			this.btnRegisterNow.Click += new System.EventHandler(this.btnRegisterNow_Click);
			// 
			// lblText
			// 
			this.lblText.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblText, "lblText");
			this.lblText.ForeColor = System.Drawing.Color.DarkBlue;
			this.lblText.Name = "lblText";
			// 
			// RegisterPage
			// 
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.btnRegisterNow);
			this.Controls.Add(this.btnRegisterLater);
			this.Controls.Add(this.btnUpdateInfo);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.RegisterPage.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "RegisterPage";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

		#region Private Member Variables
		/// <summary>
		/// May be null; Dispose disposes it only when it is set.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label lblPageTitle;
		private TALDARENControls.TALDARENButton btnUpdateInfo;
		private TALDARENControls.TALDARENButton btnRegisterLater;
        private System.Windows.Forms.Label lblText;
        private TALDARENControls.TALDARENButton btnRegisterNow;
		#endregion

		#region Private Member Event Handlers

		/// <summary>
		/// Where a registration button leads: with the register page opened, Register now becomes
		/// Next (and Register later goes), to go on once the user has registered; registered or
		/// later, the installation goes on to the device list; the update page, or no Internet,
		/// leaves the page as it is.
		/// </summary>
		private void NextRegistrationState(int nResult)
		{
			// The handlers pass the registration result as an int; here it is cast back to the
			// enum to choose a case.
			switch ((MelroTix.REGISTRATION_ENUM)nResult)
			{
				case MelroTix.REGISTRATION_ENUM.REGISTRATION_REGISTER:
					btnRegisterLater.Enabled = false;
					btnRegisterNow.Text = this.LoadString("BUTN0014");
					break;

				case MelroTix.REGISTRATION_ENUM.REGISTRATION_OK:
				case MelroTix.REGISTRATION_ENUM.REGISTRATION_CANCEL:
					// The shared registration is reset before the wizard leaves this page, so a
					// later visit starts from a fresh state.
					InstallationContext.GetCurrentAs().Registration.Reset();
					PageManager pm = PageManager.GetInstance();
					DeviceListLauncher launcher = (DeviceListLauncher)pm.GetPageNamed("DeviceListLauncher");
					launcher.PageToLaunch = "DeviceList";
					// Pushed onto the current wizard's stack instead of starting a new wizard, so
					// the installation context stays current.
					pm.PushPage(launcher);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Each click handler only picks the registration call; the page change happens in
		/// NextRegistrationState.
		/// </summary>
		private void btnUpdateInfo_Click(object sender, System.EventArgs e)
		{
            int nResult = (int)InstallationContext.GetCurrentAs().Registration.RegInfo();
            NextRegistrationState(nResult);
        }

		private void btnRegisterLater_Click(object sender, System.EventArgs e)
		{
            int nResult = (int)InstallationContext.GetCurrentAs().Registration.Cancel();
            NextRegistrationState(nResult);
		}
		private void btnRegisterNow_Click(object sender, System.EventArgs e)
		{
            int nResult = (int)InstallationContext.GetCurrentAs().Registration.OK();
            NextRegistrationState(nResult);
		}
		#endregion

	}
}
