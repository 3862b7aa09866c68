/*
 * Asks whether custodians are wanted and keeps SetContext.CustodianLevel in step with the Yes/No
 * radio buttons as they change. OnAboutToShow shows the stored level in the radios while
 * m_ignoreEvents keeps the change handler from writing back during that sync. Next branches on the
 * stored level. With no custodians, it either finishes the setup directly or pushes the completion
 * page, depending on the wizard entry point. Either custodian level continues to the first
 * custodian's phrase page. Back and Start Over move through PageManager as on the other custodian
 * pages.
 */
using System;
using TALDARENControls;
using CyvaTix;

namespace BBPages
{
	/// <summary>
	/// Wizard page asking whether custodians should be used.
	/// </summary>
	public class CustodianPrompt : WizardPage
	{
		/// <summary>
		/// True only while OnAboutToShow changes the radios in code, so those changes are not
		/// treated as user choices.
		/// </summary>
		bool m_ignoreEvents = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblPageTitle;
		private TALDARENButton btnBack;
		private TALDARENButton btnNext;
		private TALDARENButton btnStartOver;
		private System.Windows.Forms.Label lblCustodianInfo;
		private System.Windows.Forms.RadioButton radioNo;
		private System.Windows.Forms.RadioButton radioYes;

		public CustodianPrompt()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// This reduces flicker a little bit on slower systems
			this.DoubleBuffered = true;
		}	// CustodianPrompt

		public override void OnInitControls()
		{
			lblPageTitle.Text		= LoadString("ENCR0010");
			lblCustodianInfo.Text	= LoadString("CCSW0014");
			radioYes.Text			= LoadString("CCSW0015");
			radioNo.Text			= LoadString("CCSW0017");
			btnStartOver.Text		= LoadString("BUTN0023");
			btnBack.Text			= LoadString("BUTN0003");
			btnNext.Text			= LoadString("BUTN0014");
		}	// OnInitControls

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", lblCustodianInfo);
			ApplyFontStyles("RadioAndCheckbox", radioNo);
			ApplyFontStyles("RadioAndCheckbox", radioYes);
			ApplyFontStyles("Button", btnBack);
			ApplyFontStyles("Button", btnNext);
			ApplyFontStyles("Button", btnStartOver);
		}	// OnApplyPageStyles()

		/// <summary>
		/// This is called when the wizard wants to display this page.  It
		/// gives us a chance to initialize controls to their current values.
		/// </summary>
		public override void OnAboutToShow()
		{
			// Get at the application context object
			SetContext set = 	SetContext.GetCurrentAs();

			// Clearing and setting the radios below raises CheckedChanged. The flag makes that
			// handler skip, so the context is only read while the page is being synced.
			m_ignoreEvents			= true;

			// Initialize controls w/current settings
			radioYes.Checked = false;
			// Both radios are cleared first, so a level matched by neither case, such as
			// kCustodian1, shows no selection.
			radioNo.Checked = false;

			switch (set.CustodianLevel)
			{
			case SetContext.CustodianLevelEnum.kNone:
				radioNo.Checked = true;
				break;
			case SetContext.CustodianLevelEnum.kCustodian1And2:
				radioYes.Checked = true;
				break;
			}

			// Cleared again so that later user clicks update the context.
			m_ignoreEvents = false;
		}	// OnAboutToShow

		public override void OnAdjustFonts()
		{
			// Only one branch runs. Japanese, Italian and unlisted languages keep the designer
			// fonts.
			if (IsSpanish())
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(9f);
				btnStartOver.Font = GetButtonFontWithPointSize(8f);
				btnBack.Font = GetButtonFontWithPointSize(10f);
				btnNext.Font = GetButtonFontWithPointSize(10f);
			}
			else if (IsJapanese())
			{
			}
			else if (IsGerman())
			{
				lblPageTitle.Font = GetTitleFontWithPointSize (9f);
				btnStartOver.Font = GetButtonFontWithPointSize (9f);
				btnBack.Font = GetButtonFontWithPointSize(10f);
				btnNext.Font = GetButtonFontWithPointSize(10f);
			}
			else if (IsItalian())
			{
			}
			else if (IsDutch())
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(11f);
				btnStartOver.Font = GetButtonFontWithPointSize(8f);
				btnBack.Font = GetButtonFontWithPointSize(10f);
				btnNext.Font = GetButtonFontWithPointSize(10f);
			}
			else if (IsFrench())
			{
				lblPageTitle.Font		= GetTitleFontWithPointSize(10f);
				btnStartOver.Font		= GetButtonFontWithPointSize(8f);
				btnBack.Font			= GetButtonFontWithPointSize(10f);
				btnNext.Font			= GetButtonFontWithPointSize(10f);
			}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (CustodianPrompt));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.btnNext = new TALDARENControls.TALDARENButton();
			this.btnBack = new TALDARENControls.TALDARENButton();
			this.btnStartOver = new TALDARENControls.TALDARENButton();
			this.lblCustodianInfo = new System.Windows.Forms.Label();
			this.radioYes = new System.Windows.Forms.RadioButton();
			this.radioNo = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// btnNext
			// 
			this.btnNext.BackColor = System.Drawing.Color.Transparent;
			this.btnNext.BottomMargin = 0F;
			this.btnNext.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.LeftMargin = 0F;
			this.btnNext.Name = "btnNext";
			this.btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnNext.RightMargin = 0F;
			this.btnNext.TopMargin = 0F;
			this.btnNext.UseVisualStyleBackColor = false;
			this.btnNext.WantShadow = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnBack
			// 
			this.btnBack.BackColor = System.Drawing.Color.Transparent;
			this.btnBack.BottomMargin = 0F;
			this.btnBack.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.LeftMargin = 0F;
			this.btnBack.Name = "btnBack";
			this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnBack.RightMargin = 0F;
			this.btnBack.TopMargin = 0F;
			this.btnBack.UseVisualStyleBackColor = false;
			this.btnBack.WantShadow = false;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnStartOver
			// 
			this.btnStartOver.BackColor = System.Drawing.Color.Transparent;
			this.btnStartOver.BottomMargin = 0F;
			this.btnStartOver.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnStartOver, "btnStartOver");
			this.btnStartOver.LeftMargin = 0F;
			this.btnStartOver.Name = "btnStartOver";
			this.btnStartOver.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnStartOver.RightMargin = 0F;
			this.btnStartOver.TopMargin = 0F;
			this.btnStartOver.UseVisualStyleBackColor = false;
			this.btnStartOver.WantShadow = false;
			this.btnStartOver.Click += new System.EventHandler(this.btnStartOver_Click);
			// 
			// lblCustodianInfo
			// 
			this.lblCustodianInfo.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblCustodianInfo, "lblCustodianInfo");
			this.lblCustodianInfo.ForeColor = System.Drawing.Color.Purple;
			this.lblCustodianInfo.Name = "lblCustodianInfo";
			// 
			// radioYes
			// 
			this.radioYes.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.radioYes, "radioYes");
			this.radioYes.Name = "radioYes";
			this.radioYes.UseVisualStyleBackColor = false;
			this.radioYes.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioNo
			// 
			this.radioNo.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.radioNo, "radioNo");
			this.radioNo.Name = "radioNo";
			this.radioNo.UseVisualStyleBackColor = false;
			this.radioNo.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// CustodianPrompt
			// 
			this.Controls.Add(this.radioNo);
			this.Controls.Add(this.radioYes);
			this.Controls.Add(this.lblCustodianInfo);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnStartOver);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "CustodianPrompt";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// If neither radio is checked, the stored level is left as it was.
		/// </summary>
		void UpdateCustodianLevel()
		{
			SetContext set = 	SetContext.GetCurrentAs();

			// If we are not encrypting then no need for any custodians
			if (radioNo.Checked == true)
			{
				set.CustodianLevel = SetContext.CustodianLevelEnum.kNone;
			}
			else if (radioYes.Checked == true)
			{
				set.CustodianLevel = SetContext.CustodianLevelEnum.kCustodian1And2;
			}
		}	// UpdateCustodianLevel

		private void btnStartOver_Click(object sender, System.EventArgs e)
		{
			PageManager app = PageManager.GetInstance();

			SetContext set = 	SetContext.GetCurrentAs();
			// This uses the same three-way rewind rule as the phrase pages: EncryptionPrompt,
			// InstallationPrompt or BackupSetPrompt.
			if (set.Activity == SetContext.ActivityEnum.kInstalling)
			{
				if (set.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted)
				{
					app.RewindStack("EncryptionPrompt");
				}
				else
				{
					app.RewindStack("InstallationPrompt");
				}
			}
			else
			{
				app.RewindStack("BackupSetPrompt");
			}
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			PageManager app = PageManager.GetInstance();
			app.PopPage();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			SetContext set = 	SetContext.GetCurrentAs();
			// The value comes from an application property. Only an entry point of 3 takes the
			// direct finish path below.
			int entry = WizardApp.GetApp().GetIntProperty("WizardEntryPoint");

			switch (set.CustodianLevel)
			{
			case SetContext.CustodianLevelEnum.kNone:
				{
					if (entry == 3)
					{
						// With no custodians and entry point 3, PostInstall runs on the set's data
						// and a backup starts at once, with no page pushed.
						MelroTix.CMainClass bbMain = MelroTix.CMainClass.GetInstance();
						bbMain.PostInstall(set.BackupSetData);
						BackupManager.GetInstance().LaunchBackup();
					}
					else
					{
						PageManager app = PageManager.GetInstance();
						app.PushPage("SetsWizardCompletion");
					}
				}
				break;
			// kCustodian1 is never set by this page but still routes to the phrase page. Any other
			// level makes Next do nothing.
			case SetContext.CustodianLevelEnum.kCustodian1And2:
			case SetContext.CustodianLevelEnum.kCustodian1:
				PageManager.GetInstance().PushPage("CustodianPhrase1");
				break;
			}
		}

		/// <summary>
		/// Both radios share this handler. It re-reads both controls rather than using sender, so
		/// it doesn't matter which radio raised the event.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Are we in the middle of initializing page?
			if (m_ignoreEvents == false)
			{
				UpdateCustodianLevel();
			}
		}
	}
}
