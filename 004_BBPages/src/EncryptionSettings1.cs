/*
 * Collects the pass phrase and the level for an encrypted backup before moving on to the second
 * settings page. The phrase lives in the current SetContext and is written back on every text
 * change. The level is stored on the main object's encryption object through the two radio
 * buttons. OnAboutToShow loads both values into the controls while m_ignoreEvents suppresses the
 * radio handlers, so loading does not write back. Next stays disabled until the phrase has at
 * least 16 characters.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TALDARENControls;

namespace BBPages
{
    public class EncryptionSettings1 : CyvaTix.WizardPage
    {
        /// <summary>
        /// True while OnAboutToShow sets the level radios in code, so their CheckedChanged handlers
        /// skip UpdateLevel; it must be cleared afterwards or user clicks would stop storing the
        /// level.
        /// </summary>
        private bool m_ignoreEvents = false;
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Label lblPageTitle;
        private System.Windows.Forms.Label lblPhraseEnter;
        private System.Windows.Forms.Label lblPhraseDesc;
        private System.Windows.Forms.Label lblLevel;
        private System.Windows.Forms.TextBox txtPhraseEnter;
        private System.Windows.Forms.RadioButton levelRadio256;
        private System.Windows.Forms.RadioButton levelRadio128;
        private TALDARENButton btnStartOver;
        private TALDARENButton btnBack;
        private TALDARENButton btnNext;

        public EncryptionSettings1()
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
            lblPageTitle.Text = LoadString("ENCR0004");
            lblPhraseEnter.Text = LoadString("ENCR0014");
            lblPhraseDesc.Text = LoadString("ENCR0015");
            btnStartOver.Text = LoadString("BUTN0023");
            btnBack.Text = LoadString("BUTN0003");
            btnNext.Text = LoadString("BUTN0014");

            // Shows the level label and radios, together with the matching background and their
            // texts.
            SetupUIWithLevel();
        }

        public override void OnApplyPageStyles()
        {
            // Apply page styles using the information in Font.xml
            // This will assign font sizes, colors, bold, italic and 
            // other text attributes based on the window and localization

            ApplyFontStyles("Title", lblPageTitle);
            ApplyFontStyles("StaticLabel", lblLevel);
            ApplyFontStyles("StaticLabel", lblPhraseEnter);
            ApplyFontStyles("Information", lblPhraseDesc);
            ApplyFontStyles("RadioAndCheckbox", levelRadio256);
            ApplyFontStyles("RadioAndCheckbox", levelRadio128);
            ApplyFontStyles("Button", btnStartOver);
            ApplyFontStyles("Button", btnBack);
            ApplyFontStyles("Button", btnNext);
        }

        public override void OnAboutToShow()
        {
            MelroTix.CMainClass main = MelroTix.CMainClass.GetInstance();
            SetContext theContext = SetContext.GetCurrentAs();
            MelroTix.CEncryption encryption;

            // Assigning the stored phrase raises TextChanged when the text differs, which writes
            // the same value back to the context and refreshes Next.
            txtPhraseEnter.Text = theContext.UserPhrase;

            // Events are suppressed before the radios are cleared: otherwise unchecking a checked
            // 128 radio would run UpdateLevel and store 3, and the switch below would then read 3
            // instead of a saved 1.
            m_ignoreEvents = true;

            levelRadio128.Checked = false;
            levelRadio256.Checked = false;

            encryption = main.pEncryption;
            if (encryption != null)
            {
                // Level 1 checks the 128 radio and 3 checks the 256 radio; any other stored level
                // leaves both cleared. Without an encryption object the 256 radio is the default,
                // and UpdateLevel ignores that case anyway.
                switch (encryption.Level)
                {
                    case 1:
                        levelRadio128.Checked = true;
                        break;
                    case 3:
                        levelRadio256.Checked = true;
                        break;
                }
            }
            else
            {
                levelRadio256.Checked = true;
            }

            m_ignoreEvents = false;

            // Called here as well because TextChanged does not fire when the stored phrase equals
            // the text already in the box.
            UpdateNextButton();
        }

        /// <summary>
        /// Fixed point sizes replace the styled fonts for Spanish, German, Dutch and French, while
        /// Japanese, Italian and other languages keep them; only Spanish and German change the
        /// title, to 10 points.
        /// </summary>
        public override void OnAdjustFonts()
        {
            // Some localized text are longer than English. We need to
            // adjust some button fonts to fit the text.

            if (IsSpanish())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize(10F);
                btnStartOver.Font = GetButtonFontWithPointSize(8F);
                btnBack.Font = GetButtonFontWithPointSize(10F);
                btnNext.Font = GetButtonFontWithPointSize(10F);
            }
            else if (IsJapanese())
            {
            }
            else if (IsGerman())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize(10F);
                btnStartOver.Font = GetButtonFontWithPointSize(9F);
                btnBack.Font = GetButtonFontWithPointSize(10F);
                btnNext.Font = GetButtonFontWithPointSize(10F);
            }
            else if (IsItalian())
            {
            }
            else if (IsDutch())
            {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptionSettings1));
            this.btnNext = new TALDARENControls.TALDARENButton();
            this.btnBack = new TALDARENControls.TALDARENButton();
            this.btnStartOver = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.lblPhraseEnter = new System.Windows.Forms.Label();
            this.txtPhraseEnter = new System.Windows.Forms.TextBox();
            this.lblPhraseDesc = new System.Windows.Forms.Label();
            this.levelRadio256 = new System.Windows.Forms.RadioButton();
            this.levelRadio128 = new System.Windows.Forms.RadioButton();
            this.lblLevel = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            // lblPhraseEnter
            // 
            this.lblPhraseEnter.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblPhraseEnter, "lblPhraseEnter");
            this.lblPhraseEnter.ForeColor = System.Drawing.Color.Purple;
            this.lblPhraseEnter.Name = "lblPhraseEnter";
            // 
            // txtPhraseEnter
            // 
            resources.ApplyResources(this.txtPhraseEnter, "txtPhraseEnter");
            this.txtPhraseEnter.Name = "txtPhraseEnter";
            this.txtPhraseEnter.TextChanged += new System.EventHandler(this.txtPhraseEnter_TextChanged);
            // 
            // lblPhraseDesc
            // 
            this.lblPhraseDesc.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblPhraseDesc, "lblPhraseDesc");
            this.lblPhraseDesc.ForeColor = System.Drawing.Color.Purple;
            this.lblPhraseDesc.Name = "lblPhraseDesc";
            // 
            // levelRadio256
            // 
            this.levelRadio256.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.levelRadio256, "levelRadio256");
            this.levelRadio256.Name = "levelRadio256";
            this.levelRadio256.UseVisualStyleBackColor = false;
            this.levelRadio256.CheckedChanged += new System.EventHandler(this.levelRadio256_CheckedChanged);
            // 
            // levelRadio128
            // 
            this.levelRadio128.BackColor = System.Drawing.Color.Transparent;
            this.levelRadio128.Checked = true;
            resources.ApplyResources(this.levelRadio128, "levelRadio128");
            this.levelRadio128.Name = "levelRadio128";
            this.levelRadio128.TabStop = true;
            this.levelRadio128.UseVisualStyleBackColor = false;
            this.levelRadio128.CheckedChanged += new System.EventHandler(this.levelRadio128_CheckedChanged);
            // 
            // lblLevel
            // 
            this.lblLevel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblLevel, "lblLevel");
            this.lblLevel.ForeColor = System.Drawing.Color.Purple;
            this.lblLevel.Name = "lblLevel";
            // 
            // EncryptionSettings1
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblLevel);
            this.Controls.Add(this.levelRadio256);
            this.Controls.Add(this.levelRadio128);
            this.Controls.Add(this.lblPhraseEnter);
            this.Controls.Add(this.txtPhraseEnter);
            this.Controls.Add(this.lblPhraseDesc);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnStartOver);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.EncryptionSettings1.LevelBackground";
            this.DesignModeResourceFile = "";
            this.Name = "EncryptionSettings1";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void SetupUIWithLevel()
        {
            SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.EncryptionSettings1.LevelBackground");

            lblLevel.Text = LoadString("ENCR0019");
            levelRadio128.Text = LoadString("ENCR0020");
            levelRadio256.Text = LoadString("ENCR0021");

            lblLevel.Visible = true;
            levelRadio128.Visible = true;
            levelRadio256.Visible = true;
        }

        private void SetupUIWithoutLevel()
        {
            SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.EncryptionSettings1.NoLevelBackground");

            lblLevel.Visible = false;
            levelRadio128.Visible = false;
            levelRadio256.Visible = false;
        }

        private void UpdateNextButton()
        {
            // The length is the only test: 15 characters leave Next disabled and 16 enable it, and
            // spaces count.
            if (txtPhraseEnter.TextLength >= 16)
                btnNext.Enabled = true;
            else
                btnNext.Enabled = false;
        }

        /// <summary>
        /// Stores level 1 when the 128 radio is checked and 3 in any other state, and stores
        /// nothing without an encryption object. Both radios call this when the selection moves, so
        /// one click runs it twice with the same result.
        /// </summary>
        private void UpdateLevel()
        {
            MelroTix.CMainClass main = MelroTix.CMainClass.GetInstance();
            if (main.pEncryption == null)
                return;

            if (levelRadio128.Checked)
            {
                main.pEncryption.Level = 1;
            }
            else
            {
                main.pEncryption.Level = 3;
            }
        }

        private void btnStartOver_Click(object sender, EventArgs e)
        {
            CyvaTix.PageManager manager = CyvaTix.PageManager.GetInstance();
            SetContext theContext = SetContext.GetCurrentAs();

            // Installing with the adding-encrypted config returns to "EncryptionPrompt", whose
            // Next creates that context. Other installing configs go to "InstallationPrompt", and
            // any other activity goes to "BackupSetPrompt".
            if (theContext.Activity == SetContext.ActivityEnum.kInstalling)
            {
                if (theContext.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted)
                {
                    manager.RewindStack("EncryptionPrompt");
                }
                else
                {
                    manager.RewindStack("InstallationPrompt");
                }
            }
            else
            {
                manager.RewindStack("BackupSetPrompt");
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            CyvaTix.PageManager manager = CyvaTix.PageManager.GetInstance();
            manager.PopPage();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            CyvaTix.PageManager manager = CyvaTix.PageManager.GetInstance();

            // The change handlers have already stored the phrase and the level, so Next only
            // pushes "EncryptionSettings2".
            manager.PushPage("EncryptionSettings2");
        }

        private void txtPhraseEnter_TextChanged(object sender, EventArgs e)
        {
            SetContext theContext = SetContext.GetCurrentAs();
            // Each keystroke copies the whole text into the context, so the phrase there follows
            // the box.
            theContext.UserPhrase = txtPhraseEnter.Text;

            UpdateNextButton();
        }

        private void levelRadio128_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_ignoreEvents)
                UpdateLevel();
        }

        /// <summary>
        /// Handled the same way as the 128 radio.
        /// </summary>
        private void levelRadio256_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_ignoreEvents)
                UpdateLevel();
        }
    }
}
