/*
 * Asks whether a backup should be encrypted and, on Next, either starts a plaintext backup or
 * hands a new encryption context to another wizard. The base wizard page calls the override hooks
 * to fill in localized text, apply named font styles and shrink fonts for some languages. The
 * button handlers drive the singleton page manager. Next reads the documents path from the current
 * SetContext and the first drive letter of the main object's current device. In express mode both
 * become items of the backup set before that set is posted or passed on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TALDARENControls;

namespace BBPages
{
    public class EncryptionPrompt : CyvaTix.WizardPage
    {
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Label lblPageTitle;
        private System.Windows.Forms.Label lblPrompt;
        private System.Windows.Forms.RadioButton radioYesEncryption;
        private System.Windows.Forms.RadioButton radioNoEncryption;
        private TALDARENButton btnNext;
        private TALDARENButton btnBack;
        private TALDARENButton btnStartOver;

        public EncryptionPrompt()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // Needed for auto-scaling for different DPI support
            //
            this.ScaleFont(true);

            // Reduce flicker
            this.DoubleBuffered = true;
        }

        public override void OnInitControls()
        {
            lblPageTitle.Text = LoadString("CCSW0012");
            lblPrompt.Text = LoadString("CCSW0013");
            radioYesEncryption.Text = LoadString("CCSW0018");
            radioNoEncryption.Text = LoadString("CCSW0019");
            btnStartOver.Text = LoadString("BUTN0023");
            btnBack.Text = LoadString("BUTN0003");
            btnNext.Text = LoadString("BUTN0014");

            // Express mode explicitly enables Start Over and Back; in other modes they keep
            // whatever state InitializeComponent and the applied resources gave them.
            if (IsExpress())
            {
                btnStartOver.Enabled = true;
                btnBack.Enabled = true;
            }
        }

        public override void OnApplyPageStyles()
        {
            // Apply page styles using the information in Font.xml
            // This will assign font sizes, colors, bold, italic and 
            // other text attributes based on the window and localization

            ApplyFontStyles("Title", lblPageTitle);
            ApplyFontStyles("Information", lblPrompt);
            ApplyFontStyles("RadioAndCheckbox", radioYesEncryption);
            ApplyFontStyles("RadioAndCheckbox", radioNoEncryption);
            ApplyFontStyles("Button", btnNext);
            ApplyFontStyles("Button", btnBack);
            ApplyFontStyles("Button", btnStartOver);
        }

        /// <summary>
        /// Fixed point sizes replace the styled fonts only for Spanish, German, Dutch and French;
        /// Japanese, Italian and any other language keep the fonts from OnApplyPageStyles. German
        /// and Dutch also set the title to 9 points, and Start Over gets a smaller size (8 or 9
        /// points) than Back and Next (10 points).
        /// </summary>
        public override void OnAdjustFonts()
        {
            // Some localized text are longer than English. We need to
            // adjust some button fonts to fit the text.

            if (IsSpanish())
            {
                btnStartOver.Font = GetButtonFontWithPointSize(8F);
                btnBack.Font = GetButtonFontWithPointSize(10F);
                btnNext.Font = GetButtonFontWithPointSize(10F);
            }
            else if (IsJapanese())
            {
            }
            else if (IsGerman())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize(9F);
                btnStartOver.Font = GetButtonFontWithPointSize(9F);
                btnBack.Font = GetButtonFontWithPointSize(10F);
                btnNext.Font = GetButtonFontWithPointSize(10F);
            }
            else if (IsItalian())
            {
            }
            else if (IsDutch())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize(9F);
                btnStartOver.Font = GetButtonFontWithPointSize(8F);
                btnBack.Font = GetButtonFontWithPointSize(10F);
                btnNext.Font = GetButtonFontWithPointSize(10F);
            }
            else if (IsFrench())
            {
                btnStartOver.Font = GetButtonFontWithPointSize(8F);
                btnBack.Font = GetButtonFontWithPointSize(10F);
                btnNext.Font = GetButtonFontWithPointSize(10F);
            }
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptionPrompt));
            this.lblPrompt = new System.Windows.Forms.Label();
            this.radioYesEncryption = new System.Windows.Forms.RadioButton();
            this.radioNoEncryption = new System.Windows.Forms.RadioButton();
            this.btnNext = new TALDARENControls.TALDARENButton();
            this.btnBack = new TALDARENControls.TALDARENButton();
            this.btnStartOver = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblPrompt
            // 
            this.lblPrompt.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblPrompt, "lblPrompt");
            this.lblPrompt.ForeColor = System.Drawing.Color.Purple;
            this.lblPrompt.Name = "lblPrompt";
            // 
            // radioYesEncryption
            // 
            this.radioYesEncryption.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.radioYesEncryption, "radioYesEncryption");
            this.radioYesEncryption.Name = "radioYesEncryption";
            this.radioYesEncryption.UseVisualStyleBackColor = false;
            // 
            // radioNoEncryption
            // 
            this.radioNoEncryption.BackColor = System.Drawing.Color.Transparent;
            this.radioNoEncryption.Checked = true;
            resources.ApplyResources(this.radioNoEncryption, "radioNoEncryption");
            this.radioNoEncryption.Name = "radioNoEncryption";
            this.radioNoEncryption.TabStop = true;
            this.radioNoEncryption.UseVisualStyleBackColor = false;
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
            // lblPageTitle
            // 
            resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
            this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblPageTitle.ForeColor = System.Drawing.Color.White;
            this.lblPageTitle.Name = "lblPageTitle";
            // 
            // EncryptionPrompt
            // 
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.radioYesEncryption);
            this.Controls.Add(this.radioNoEncryption);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnStartOver);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
            this.DesignModeResourceFile = "Skins";
            this.Name = "EncryptionPrompt";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Rewinds the manager's page stack to "InstallationPrompt" whatever the mode.
        /// </summary>
        private void btnStartOver_Click(object sender, EventArgs e)
        {
            CyvaTix.PageManager manager = CyvaTix.PageManager.GetInstance();
            manager.RewindStack("InstallationPrompt");
        }

        /// <summary>
        /// The radio choice is read only by Next, so leaving through Back stores nothing.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            CyvaTix.PageManager manager = CyvaTix.PageManager.GetInstance();
            manager.PopPage();
        }

        /// <summary>
        /// Branches on the No radio, which the designer checks by default, so pressing Next without
        /// a change takes the plaintext path.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            String szDocument;
            String szDrive;
            CyvaTix.PageManager manager = CyvaTix.PageManager.GetInstance();
            MelroTix.CMainClass main = MelroTix.CMainClass.GetInstance();
            SetContext theContext = SetContext.GetCurrentAs();
            MelroTix.CBackupSet backupSet;

            // We'll create two items to backup. These are
            // the My Documents folder and the boot driver
            szDocument = theContext.GetMyDocumentsPath();
            // Only the first character of the device's drive letters is kept and formatted as a
            // root path; for example "CD" gives "C:\". The string must hold at least one
            // character, because an empty one makes Substring throw.
            szDrive = main.pCurrentDevice.szDriveLetters;
            szDrive = String.Format(@"{0}:\", szDrive.Substring(0, 1));

            if (radioNoEncryption.Checked)
            {
                // Use plaintext backup
                if (IsExpress())
                {
                    // In express mode the documents folder and drive are added to the current
                    // context's backup set, which is marked to run in the background and posted to
                    // the main object; outside express mode nothing is added before the backup is
                    // launched.
                    backupSet = theContext.BackupSetData;
                    backupSet.AddBackupItem(szDocument, szDrive);
                    backupSet.Background = true;

                    main.PostInstall(backupSet);
                }

                // Both modes notify the launcher with the value 16384 and then start the backup
                // through the backup manager singleton, in that order.
                MelroTix.CUtil.GetInstance().NotifyLauncher(16384);
                BBPages.BackupManager.GetInstance().LaunchBackup();
            }
            else
            {
                // Use encrypted backup
                theContext = new SetContext(SetContext.ActivityEnum.kInstalling, SetContext.InstallConfigEnum.kAddingEncrypted);
                // The replacement context carries the installing activity and the adding-encrypted
                // config, which EncryptionSettings1 checks to make Start Over come back to this
                // page; its backup set is filled in below.
                backupSet = theContext.BackupSetData;

                // If Express mode then we'll set the backupset up
                // as we're going along. Otherwise we just capture the
                // name and go on
                if (IsExpress())
                {
	                backupSet.AddBackupItem(szDocument, szDrive);
	                backupSet.Name = LoadString("CCBW0029");
                }
                else
                {
                    // Outside express mode only the name is set and no items are added here.
                    backupSet.Name = LoadString("CCBW0006");
                }

                // The new context, not the one current when Next was pressed, is handed to the
                // wizard started as "EncryptionItemEditor".
                manager.LaunchWizard("EncryptionItemEditor",theContext);
            }
        }
    }
}
