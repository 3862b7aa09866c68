/*
 * Collects one passphrase for the current set and keeps it in
 * SetContext.GetCurrentAs().Cust1Phrase, so the value survives leaving and returning to the page.
 * Every edit in the text box is written straight into that context and then re-checks the Next
 * button. Next is enabled only once the phrase reaches 16 characters. Back pops one page and Next
 * pushes "CustodianQuestions1". Start Over rewinds the page stack to a prompt page chosen from the
 * context's activity and install configuration. OnAdjustFonts swaps in smaller title and button
 * fonts for some UI languages.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using CyvaTix;
using TALDARENControls;

namespace BBPages
{
    /// <summary>
    /// Summary description for CustodianPhrase1.
    /// </summary>
    public class CustodianPhrase1 : CyvaTix.WizardPage
    {
        /// <summary>
        /// Only Dispose reads this container; InitializeComponent leaves it null, so nothing is
        /// disposed through it.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label lblPageTitle;
        private System.Windows.Forms.Label lblPhraseEnter;
        private System.Windows.Forms.Label lblPhraseDesc;
        /// <summary>
        /// Its text is the only editor of Cust1Phrase on this page; txtPhraseEnter_TextChanged
        /// copies each change into the context.
        /// </summary>
        private System.Windows.Forms.TextBox txtPhraseEnter;
        private TALDARENControls.TALDARENButton btnStartOver;
        private TALDARENControls.TALDARENButton btnBack;
        private TALDARENControls.TALDARENButton btnNext;

        public CustodianPhrase1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Reduce Flickering
            DoubleBuffered = true;
        }


        public override void OnInitControls()
        {
            lblPageTitle.Text = LoadString("ENCR0002");
            lblPhraseEnter.Text = LoadString("ENCR0014");
            lblPhraseDesc.Text = LoadString("ENCR0015");

            btnStartOver.Text = LoadString("BUTN0023");
            btnBack.Text = LoadString("BUTN0003");
            btnNext.Text = LoadString("BUTN0014");
        }


        public override void OnApplyPageStyles()
        {
            ApplyFontStyles("Title", lblPageTitle);
            ApplyFontStyles("StaticLabel", lblPhraseEnter);
            ApplyFontStyles("Information", lblPhraseDesc);
            ApplyFontStyles("Button", btnStartOver);
            ApplyFontStyles("Button", btnBack);
            ApplyFontStyles("Button", btnNext);
        }


        public override void OnAboutToShow()
        {
            // Setting Text raises TextChanged only when the value actually differs. The explicit
            // UpdateNextButton call below keeps the button right when the box already holds the
            // stored phrase.
            SetContext sc = SetContext.GetCurrentAs();
            txtPhraseEnter.Text = sc.Cust1Phrase;
            UpdateNextButton();
        }


        public override void OnAdjustFonts()
        {
            // Only the branch for the first matching language runs. Japanese, and any language not
            // tested here, keep the designer fonts. Italian shrinks only the title.
            if (IsSpanish())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize(10);
                btnStartOver.Font = GetButtonFontWithPointSize(8);
                btnBack.Font = GetButtonFontWithPointSize(10);
                btnNext.Font = GetButtonFontWithPointSize(10);
            }
            else if (IsJapanese())
            {
                // Nothing yet.
            }
            else if (IsGerman())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize(10);
                btnStartOver.Font = GetButtonFontWithPointSize(9);
                btnBack.Font = GetButtonFontWithPointSize(10);
                btnNext.Font = GetButtonFontWithPointSize(10);
            }
            else if (IsItalian())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize(10);
            }
            else if (IsDutch())
            {
                lblPageTitle.Font = GetTitleFontWithPointSize(10);
                btnStartOver.Font = GetButtonFontWithPointSize(8);
                btnBack.Font = GetButtonFontWithPointSize(10);
                btnNext.Font = GetButtonFontWithPointSize(10);
            }
            else if (IsFrench())
            {
                // French gets the smallest title, at 9 points against 10 in the other branches.
                lblPageTitle.Font = GetTitleFontWithPointSize(9);
                btnStartOver.Font = GetButtonFontWithPointSize(8);
                btnBack.Font = GetButtonFontWithPointSize(10);
                btnNext.Font = GetButtonFontWithPointSize(10);
            }
        }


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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustodianPhrase1));
            this.lblPhraseEnter = new System.Windows.Forms.Label();
            this.txtPhraseEnter = new System.Windows.Forms.TextBox();
            this.lblPhraseDesc = new System.Windows.Forms.Label();
            this.btnNext = new TALDARENControls.TALDARENButton();
            this.btnBack = new TALDARENControls.TALDARENButton();
            this.btnStartOver = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            // CustodianPhrase1
            // 
            this.Controls.Add(this.lblPhraseEnter);
            this.Controls.Add(this.txtPhraseEnter);
            this.Controls.Add(this.lblPhraseDesc);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnStartOver);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
            this.DesignModeResourceFile = "Skins";
            this.Name = "CustodianPhrase1";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Utility methods
        private void UpdateNextButton()
        {
            // TextLength counts every character, spaces included. A 15-character phrase leaves
            // Next disabled and a 16-character phrase enables it.
            if (txtPhraseEnter.TextLength >= 16)
            {
                btnNext.Enabled = true;
            }
            else
            {
                btnNext.Enabled = false;
            }
        }
        #endregion

        #region Events
        private void btnStartOver_Click(object sender, System.EventArgs e)
        {
            PageManager pm = PageManager.GetInstance();
            SetContext sc = SetContext.GetCurrentAs();

            // Three targets are possible. Installing with kAddingEncrypted goes to
            // "EncryptionPrompt". Any other install configuration goes to "InstallationPrompt".
            // Any activity other than installing goes to "BackupSetPrompt".
            if (sc.Activity == SetContext.ActivityEnum.kInstalling)
            {
                if (sc.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted)
                {
                    pm.RewindStack("EncryptionPrompt");
                }
                else
                {
                    pm.RewindStack("InstallationPrompt");
                }
            }
            else
            {
                pm.RewindStack("BackupSetPrompt");
            }
        }


        private void btnBack_Click(object sender, System.EventArgs e)
        {
            // The phrase already typed stays in the context after PopPage, so it reappears if this
            // page is shown again.
            PageManager.GetInstance().PopPage();
        }


        private void btnNext_Click(object sender, System.EventArgs e)
        {
            // Next needs no save step here, because the phrase was already stored by the
            // TextChanged handler.
            PageManager.GetInstance().PushPage("CustodianQuestions1");
        }


        private void txtPhraseEnter_TextChanged(object sender, System.EventArgs e)
        {
            SetContext sc = SetContext.GetCurrentAs();
            // The context is updated on every keystroke, even below 16 characters, so a short
            // partial phrase is also kept.
            sc.Cust1Phrase = txtPhraseEnter.Text;
            UpdateNextButton();
        }
        #endregion
    }
}
