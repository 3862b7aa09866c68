/*
 * Lets the user choose a novice or an expert mode and hands that choice on to the device selection
 * step. Outside Express mode, OnInitControls disables the novice choice and forces expert when the
 * "DROption" registry value is "NO" or the user is not an admin. OnAboutToShow checks the
 * "FAT32System" value on every showing and applies the same restriction. Next stores the skill
 * level in the current SetContext and pushes the DeviceListLauncher page after telling it which
 * page to launch. Cancel exits the whole application only after the user confirms.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace BBPages
{
    /// <summary>
    /// A wizard page which lets the user choose the installation mode.
    /// </summary>
    public partial class InstallationPrompt : CyvaTix.WizardPage
    {

        private System.ComponentModel.Container components;
        private TALDARENControls.TALDARENButton btnNext;
        private TALDARENControls.TALDARENButton btnBack;
        private TALDARENControls.TALDARENButton btnCancel;
        private System.Windows.Forms.Label lblExplanatoryText;
        private System.Windows.Forms.Label lblPageTitle;
        private System.Windows.Forms.RadioButton radioExpert;
        private System.Windows.Forms.RadioButton radioNovice;

        /// <summary>
        /// Constructor
        /// </summary>
        public InstallationPrompt()
        {
            InitializeComponent(); 
            ScaleFont( false );
            DoubleBuffered = true;
        }

        /// <summary>
        /// Called when all controls have been initialized to their default values.
        /// </summary>
        public override void OnInitControls()
        {
            lblPageTitle.Text = LoadString("CCBW0015");
            lblExplanatoryText.Text = LoadString("INST0019");
            radioExpert.Text = LoadString("CCSW0023");
            // In Express mode only the novice label changes; none of the registry or admin
            // restrictions below are applied.
            if (IsExpress())
            {
                radioNovice.Text = LoadString("CCBW0029");
            }
            else
            {
                radioNovice.Text = LoadString("CCSW0022");

                GalmeNia.CRegistryAccess accessor = GalmeNia.CRegistryAccess.GetInstance();
                // A null result leaves the novice choice available.
                Object regValue = accessor.GetAppValue("Settings\\Setup", "DROption", false);
                if (regValue != null)
                {
                    // Matches only when the stored value is the string "NO" exactly; any other
                    // type or casing leaves novice enabled.
                    if (regValue.Equals("NO"))
                    {
                        radioNovice.Enabled = false;
                        // Checking expert also unchecks novice, because radio buttons in the same
                        // container are mutually exclusive.
                        radioExpert.Checked = true;
                    }
                }
                // Applied after the registry check, so a non-admin user is forced to expert even
                // when "DROption" allows novice.
                if (!MelroTix.CMainClass.GetInstance().bUserAdmin)
                {
                    radioNovice.Enabled = false;
                    radioExpert.Checked = true;
                }
            }
            btnCancel.Text = LoadString("BUTN0008");
            btnBack.Text = LoadString("BUTN0003");
            btnNext.Text = LoadString("BUTN0014");
        }

        /// <summary>
        /// Called when page style should be applied. 
        /// </summary>
        public override void OnApplyPageStyles()
        {
            ApplyFontStyles( "Title", lblPageTitle );
            ApplyFontStyles( "Information", lblExplanatoryText );
            ApplyFontStyles( "RadioAndCheckbox", radioExpert );
            ApplyFontStyles( "RadioAndCheckbox", radioNovice );
            ApplyFontStyles( "Button", btnBack );
            ApplyFontStyles( "Button", btnCancel );
            ApplyFontStyles( "Button", btnNext );
        }

        /// <summary>
        /// Called when control fonts should be adjusted
        /// </summary>
        public override void OnAdjustFonts()
        {
            // The first language that matches wins; Spanish shrinks the title as well as the
            // buttons, Japanese keeps the default fonts, and the other listed languages shrink
            // only the three buttons to 10 points.
            if(IsSpanish())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize( 10 );
                btnCancel.Font = GetButtonFontWithPointSize( 10 );
                btnBack.Font = GetButtonFontWithPointSize( 10 );
                btnNext.Font = GetButtonFontWithPointSize( 10 );
            }
            else if(IsJapanese())
            {
            }
            else if(IsGerman())
            {   
                btnCancel.Font = GetButtonFontWithPointSize( 10 );
                btnBack.Font = GetButtonFontWithPointSize( 10 );
                btnNext.Font = GetButtonFontWithPointSize( 10 );
            }
            else if(IsItalian())
            {
                btnCancel.Font = GetButtonFontWithPointSize( 10 );
                btnBack.Font = GetButtonFontWithPointSize( 10 );
                btnNext.Font = GetButtonFontWithPointSize( 10 );
            }
            else if(IsDutch())
            {
                btnCancel.Font = GetButtonFontWithPointSize( 10 );
                btnBack.Font = GetButtonFontWithPointSize( 10 );
                btnNext.Font = GetButtonFontWithPointSize( 10 );
            }
            else if(IsFrench())
            {
                btnCancel.Font = GetButtonFontWithPointSize( 10 );
                btnBack.Font = GetButtonFontWithPointSize( 10 );
                btnNext.Font = GetButtonFontWithPointSize( 10 );
            }

        }

        /// <summary>
        /// Callend just before the page is shown. This allows the page to update its state (e.g. firing dialogs, etc)
        /// </summary>
        public override void OnAboutToShow()
        {
            GalmeNia.CRegistryAccess accessor = GalmeNia.CRegistryAccess.GetInstance();
            Object regValue = accessor.GetAppValue("Settings\\Setup", "FAT32System", false);
            // The value is converted with ToString, so a non-string value is still compared; the
            // comparison is case-sensitive. This runs on every showing, unlike the "DROption"
            // check made once in OnInitControls.
            if ((regValue != null) && (String.Compare(regValue.ToString(), "YES") == 0))
            {
                // Novice is unchecked explicitly as well as disabled, because the designer leaves
                // it checked by default.
                radioNovice.Checked = false;
                radioNovice.Enabled = false;
                radioExpert.Checked = true;
            }
        }

        /// <summary>
        /// Called when the containing form is being closed
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            // Only releases the components container on an explicit Dispose; base disposal always
            // runs.
            if( disposing )
            {
                if (this.components != null)
                {
                    this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallationPrompt));
            this.btnNext = new TALDARENControls.TALDARENButton();
            this.btnBack = new TALDARENControls.TALDARENButton();
            this.btnCancel = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.lblExplanatoryText = new System.Windows.Forms.Label();
            this.radioNovice = new System.Windows.Forms.RadioButton();
            this.radioExpert = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // btnNext
            // 
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.BackColor = System.Drawing.Color.Transparent;
            this.btnNext.BackgroundImage = null;
            this.btnNext.BottomMargin = 0F;
            this.btnNext.DesignModeResourceFile = "";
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
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.BackColor = System.Drawing.Color.Transparent;
            this.btnBack.BackgroundImage = null;
            this.btnBack.BottomMargin = 0F;
            this.btnBack.DesignModeResourceFile = "";
            this.btnBack.LeftMargin = 0F;
            this.btnBack.Name = "btnBack";
            this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnBack.RightMargin = 0F;
            this.btnBack.TopMargin = 0F;
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.WantShadow = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BackgroundImage = null;
            this.btnCancel.BottomMargin = 0F;
            this.btnCancel.DesignModeResourceFile = "";
            this.btnCancel.LeftMargin = 0F;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnCancel.RightMargin = 0F;
            this.btnCancel.TopMargin = 0F;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.WantShadow = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblPageTitle
            // 
            resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
            this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblPageTitle.ForeColor = System.Drawing.Color.White;
            this.lblPageTitle.Name = "lblPageTitle";
            // 
            // lblExplanatoryText
            // 
            resources.ApplyResources(this.lblExplanatoryText, "lblExplanatoryText");
            this.lblExplanatoryText.BackColor = System.Drawing.Color.Transparent;
            this.lblExplanatoryText.ForeColor = System.Drawing.Color.Purple;
            this.lblExplanatoryText.Name = "lblExplanatoryText";
            // 
            // radioNovice
            // 
            resources.ApplyResources(this.radioNovice, "radioNovice");
            this.radioNovice.BackColor = System.Drawing.Color.Transparent;
            this.radioNovice.BackgroundImage = null;
            this.radioNovice.Checked = true;
            this.radioNovice.Name = "radioNovice";
            this.radioNovice.TabStop = true;
            this.radioNovice.UseVisualStyleBackColor = false;
            // 
            // radioExpert
            // 
            resources.ApplyResources(this.radioExpert, "radioExpert");
            this.radioExpert.BackColor = System.Drawing.Color.Transparent;
            this.radioExpert.BackgroundImage = null;
            this.radioExpert.Name = "radioExpert";
            this.radioExpert.UseVisualStyleBackColor = false;
            // 
            // InstallationPrompt
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblPageTitle);
            this.Controls.Add(this.lblExplanatoryText);
            this.Controls.Add(this.radioNovice);
            this.Controls.Add(this.radioExpert);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
            this.DesignModeResourceFile = "skins";
            this.Font = null;
            this.Name = "InstallationPrompt";
            this.ResumeLayout(false);

        }
		#endregion

			#region Event Handlers
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
            GalmeNia.ResourceLoader resLoader = GalmeNia.ResourceLoader.GetInstance();
            // Yes ends the whole application; No leaves the page unchanged.
            if (MessageBox.Show( resLoader.LoadString( "INST0020" ),
				resLoader.LoadUntranslatedString( "BAPP0001" ),
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes)
			{
				Application.Exit();
			}
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// The novice's system backup or the expert's choice; both first choose the device
			// (DeviceList goes on from there).
			SetContext context = SetContext.GetCurrentAs();
			// Novice is checked in the designer, so exactly one button is always checked and an
			// unchecked novice means expert.
			context.SkillLevel = radioNovice.Checked ? SetContext.SkillLevelEnum.kNovice : SetContext.SkillLevelEnum.kExpert;
			CyvaTix.PageManager pm = CyvaTix.PageManager.GetInstance();
			// PageToLaunch is set before PushPage so the launcher already knows its target when it
			// is shown.
			DeviceListLauncher launcher = (DeviceListLauncher)pm.GetPageNamed("DeviceListLauncher");
			launcher.PageToLaunch = "DeviceList";
			pm.PushPage(launcher);
		}

		private void btnBack_Click(object sender, System.EventArgs e)
        {
        }
        #endregion
    }
}
