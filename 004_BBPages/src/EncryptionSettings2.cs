/*
 * Runs a wizard page where the user picks three different security questions from one shared list
 * of twenty localized questions and types an answer to each. Each combo box is filled from the
 * master list minus the questions shown in the other two, so a question cannot be picked twice. A
 * change of selection stores a one-based master index in the shared SetContext, and each edit to
 * an answer stores its text there too. The Next button stays disabled until all three combos have
 * a selection and all three answers are non-empty. On Next the page stores the questions, the
 * answer lengths and the encrypted answers and phrase on the encryption user, then picks the next
 * page depending on whether a custodian is registered.
 */
#region

using System;
using System.Text;
using System.Drawing;
using System.Security.Cryptography;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using TALDARENControls;
using MelroTix;
using CyvaTix;

#endregion

namespace BBPages
{
    public class EncryptionSettings2 : WizardPage
    {
        #region Member Variables

        /// <summary>
        /// Master question list in fixed order. A question's position plus one is the index saved
        /// to the context, so changing the order of the Add calls changes what the saved indexes
        /// mean.
        /// </summary>
        private StringCollection m_szQuestionList;

        /// <summary>
        /// True while one selection handler rebuilds the other two combos. Items.Clear and the
        /// reselect both raise SelectedIndexChanged, and without this flag those events would
        /// re-enter the handlers, overwrite context indexes and keep reloading the combos.
        /// </summary>
        private bool m_suppressEvents;
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Label lblPageTitle;

        private System.Windows.Forms.Label lblQuestion1;
        private System.Windows.Forms.Label lblQuestion3;
        private System.Windows.Forms.Label lblQuestion2;
  
        private System.Windows.Forms.TextBox txtAnswer3;
        private System.Windows.Forms.TextBox txtAnswer2;
        private System.Windows.Forms.TextBox txtAnswer1;

        private System.Windows.Forms.ComboBox comboQuestion3;
        private ComboBox comboQuestion2;
        private ComboBox comboQuestion1;
        private TALDARENButton btnStartOver;
        private TALDARENButton btnBack;
        private TALDARENButton btnNext;
        #endregion


        /// <summary>
        /// The flag is cleared before InitializeComponent wires the event handlers. The combos are
        /// empty at this point, and their items are added later by OnInitControls.
        /// </summary>
        public EncryptionSettings2()
        {
            //
            // Required for Windows Form Designer support
            //
            m_suppressEvents = false;
            InitializeComponent();

            ScaleFont(true);
            this.DoubleBuffered = true;
        }


        #region WizardPage Methods

        /// <summary>
        /// Sets the localized texts and then builds the question list and the combo contents.
        /// Calling it again rebuilds the list and resets the three selections.
        /// </summary>
        public override void OnInitControls()
        {
            this.lblPageTitle.Text = LoadString("ENCR0007");
            this.lblQuestion1.Text = LoadString( "ENCR0016" );
            this.lblQuestion2.Text = LoadString( "ENCR0017" );
            this.lblQuestion3.Text = LoadString( "ENCR0018" );
            this.btnStartOver.Text = LoadString("BUTN0023");
            this.btnBack.Text = LoadString("BUTN0003");
            this.btnNext.Text = LoadString("BUTN0014");
    
            // This must run before OnAboutToShow, which sets SelectedIndex 0 on comboQuestion1 and
            // would throw if that combo had no items.
            InitQuestions();       
        }

        public override void OnApplyPageStyles()
        {
            ApplyFontStyles( "Title", this.lblPageTitle );
            ApplyFontStyles( "StaticLabel", this.lblQuestion1 );
            ApplyFontStyles( "StaticLabel", this.lblQuestion3 );
            ApplyFontStyles( "StaticLabel", this.lblQuestion2 );
            ApplyFontStyles("Button", this.btnStartOver);
            ApplyFontStyles("Button", this.btnBack);
            ApplyFontStyles("Button", this.btnNext);
        }

        /// <summary>
        /// Restores the saved answers each time the page is shown. Setting Text raises TextChanged,
        /// which writes the same value back to the context.
        /// </summary>
        public override void OnAboutToShow() 
        {
            // Puts a selection back on the first combo if it has none. This goes through its
            // SelectedIndexChanged handler, which rebuilds the other two combos.
            if ( comboQuestion1.SelectedIndex == -1 )
            {
                comboQuestion1.SelectedIndex = 0;
            }

            SetContext ctx = SetContext.GetCurrentAs();            
            txtAnswer1.Text = ctx.UserAnswer1;
            txtAnswer2.Text = ctx.UserAnswer2;
            txtAnswer3.Text = ctx.UserAnswer3;

            // Called directly as well, because assigning an unchanged Text raises no TextChanged
            // and so would not refresh the button.
            UpdateNextButton();
        }

        /// <summary>
        /// Sets language-specific point sizes for the title and buttons. Japanese, and any language
        /// not listed here, keeps the designer fonts.
        /// </summary>
        public override void OnAdjustFonts() 
        {
            if ( this.IsSpanish() )
            {
                lblPageTitle.Font = this.GetTitleFontWithPointSize(9);

                btnStartOver.Font = this.GetButtonFontWithPointSize(8);
                btnBack.Font = this.GetButtonFontWithPointSize(10);
                btnNext.Font = this.GetButtonFontWithPointSize(10);
            }
            else if (this.IsJapanese() )
            {
            }
            else if (this.IsGerman() )
            {
                lblPageTitle.Font = this.GetTitleFontWithPointSize(9);
                btnStartOver.Font = this.GetButtonFontWithPointSize(9);
                btnBack.Font = this.GetButtonFontWithPointSize(10);
                btnNext.Font = this.GetButtonFontWithPointSize(10);
            }
            else if (this.IsItalian() )
            {
                lblPageTitle.Font = this.GetTitleFontWithPointSize(9);
            }
            else if (this.IsDutch() )
            {
                lblPageTitle.Font = this.GetTitleFontWithPointSize(9);
                btnStartOver.Font = this.GetButtonFontWithPointSize(8);
                btnBack.Font = this.GetButtonFontWithPointSize(10);
                btnNext.Font = this.GetButtonFontWithPointSize(10);
            }
            else if (this.IsFrench() )
            {
                lblPageTitle.Font = this.GetTitleFontWithPointSize(10);
                btnStartOver.Font = this.GetButtonFontWithPointSize(8);
                btnBack.Font = this.GetButtonFontWithPointSize(10);
                btnNext.Font = this.GetButtonFontWithPointSize(10);
            }
        }

        #endregion


        // /////////////////////////////////////////////////////////////////////////
        // Overrides

        #region Disposal

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if ( components != null ) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
       
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptionSettings2));
            this.btnNext = new TALDARENControls.TALDARENButton();
            this.btnBack = new TALDARENControls.TALDARENButton();
            this.btnStartOver = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.lblQuestion1 = new System.Windows.Forms.Label();
            this.lblQuestion3 = new System.Windows.Forms.Label();
            this.lblQuestion2 = new System.Windows.Forms.Label();
            this.txtAnswer3 = new System.Windows.Forms.TextBox();
            this.txtAnswer2 = new System.Windows.Forms.TextBox();
            this.txtAnswer1 = new System.Windows.Forms.TextBox();
            this.comboQuestion3 = new System.Windows.Forms.ComboBox();
            this.comboQuestion2 = new System.Windows.Forms.ComboBox();
            this.comboQuestion1 = new System.Windows.Forms.ComboBox();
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
            // lblQuestion1
            // 
            this.lblQuestion1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblQuestion1, "lblQuestion1");
            this.lblQuestion1.ForeColor = System.Drawing.Color.Purple;
            this.lblQuestion1.Name = "lblQuestion1";
            // 
            // lblQuestion3
            // 
            this.lblQuestion3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblQuestion3, "lblQuestion3");
            this.lblQuestion3.ForeColor = System.Drawing.Color.Purple;
            this.lblQuestion3.Name = "lblQuestion3";
            // 
            // lblQuestion2
            // 
            this.lblQuestion2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblQuestion2, "lblQuestion2");
            this.lblQuestion2.ForeColor = System.Drawing.Color.Purple;
            this.lblQuestion2.Name = "lblQuestion2";
            // 
            // txtAnswer3
            // 
            resources.ApplyResources(this.txtAnswer3, "txtAnswer3");
            this.txtAnswer3.Name = "txtAnswer3";
            this.txtAnswer3.TextChanged += new System.EventHandler(this.txtAnswer3_TextChanged);
            // 
            // txtAnswer2
            // 
            resources.ApplyResources(this.txtAnswer2, "txtAnswer2");
            this.txtAnswer2.Name = "txtAnswer2";
            this.txtAnswer2.TextChanged += new System.EventHandler(this.txtAnswer2_TextChanged);
            // 
            // txtAnswer1
            // 
            resources.ApplyResources(this.txtAnswer1, "txtAnswer1");
            this.txtAnswer1.Name = "txtAnswer1";
            this.txtAnswer1.TextChanged += new System.EventHandler(this.txtAnswer1_TextChanged);
            // 
            // comboQuestion3
            // 
            this.comboQuestion3.CausesValidation = false;
            this.comboQuestion3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboQuestion3, "comboQuestion3");
            this.comboQuestion3.Name = "comboQuestion3";
            this.comboQuestion3.SelectedIndexChanged += new System.EventHandler(this.comboQuestion3_SelectedIndexChanged);
            this.comboQuestion3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboQuestion3_KeyDown);
            // 
            // comboQuestion2
            // 
            this.comboQuestion2.CausesValidation = false;
            this.comboQuestion2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboQuestion2, "comboQuestion2");
            this.comboQuestion2.Name = "comboQuestion2";
            this.comboQuestion2.SelectedIndexChanged += new System.EventHandler(this.comboQuestion2_SelectedIndexChanged);
            this.comboQuestion2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboQuestion2_KeyDown);
            // 
            // comboQuestion1
            // 
            this.comboQuestion1.CausesValidation = false;
            this.comboQuestion1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboQuestion1, "comboQuestion1");
            this.comboQuestion1.Name = "comboQuestion1";
            this.comboQuestion1.SelectedIndexChanged += new System.EventHandler(this.comboQuestion1_SelectedIndexChanged);
            this.comboQuestion1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboQuestion1_KeyDown);
            // 
            // EncryptionSettings2
            // 
            this.Controls.Add(this.txtAnswer3);
            this.Controls.Add(this.txtAnswer2);
            this.Controls.Add(this.txtAnswer1);
            this.Controls.Add(this.comboQuestion3);
            this.Controls.Add(this.comboQuestion2);
            this.Controls.Add(this.comboQuestion1);
            this.Controls.Add(this.lblQuestion2);
            this.Controls.Add(this.lblQuestion3);
            this.Controls.Add(this.lblQuestion1);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnStartOver);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
            this.DesignModeResourceFile = "Skins";
            this.Name = "EncryptionSettings2";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion



        /// <summary>
        /// Fills the master list, fills all three combos, then selects three distinct defaults. The
        /// combos are still empty while they are filled, so each one gets all twenty questions.
        /// </summary>
        private void InitQuestions() 
        {
            m_szQuestionList = new StringCollection();
            m_szQuestionList.Add( LoadString( "ENCR0022" ) );
            m_szQuestionList.Add( LoadString( "ENCR0023" ) );
            m_szQuestionList.Add( LoadString( "ENCR0024" ) );
            m_szQuestionList.Add( LoadString( "ENCR0025" ) );
            m_szQuestionList.Add( LoadString( "ENCR0026" ) );
            m_szQuestionList.Add( LoadString( "ENCR0027" ) );
            m_szQuestionList.Add( LoadString( "ENCR0028" ) );
            m_szQuestionList.Add( LoadString( "ENCR0029" ) );
            m_szQuestionList.Add( LoadString( "ENCR0030" ) );
            m_szQuestionList.Add( LoadString( "ENCR0031" ) );
            m_szQuestionList.Add( LoadString( "ENCR0032" ) );
            m_szQuestionList.Add( LoadString( "ENCR0033" ) );
            m_szQuestionList.Add( LoadString( "ENCR0034" ) );
            m_szQuestionList.Add( LoadString( "ENCR0035" ) );
            m_szQuestionList.Add( LoadString( "ENCR0036" ) );
            m_szQuestionList.Add( LoadString( "ENCR0037" ) );
            m_szQuestionList.Add( LoadString( "ENCR0038" ) );
            m_szQuestionList.Add( LoadString( "ENCR0039" ) );
            m_szQuestionList.Add( LoadString( "ENCR0040" ) );
            m_szQuestionList.Add( LoadString( "ENCR0041" ) );

            LoadComboQuestion1();
            LoadComboQuestion2();
            LoadComboQuestion3();            

            // Worked trace: selecting Q0 here fires the handler, which stores index 1 and rebuilds
            // combos 2 and 3 as Q1..Q19. comboQuestion1.Items[1] is then Q1, and selecting it in
            // combo 2 stores index 2 and rebuilds combo 1 as Q0,Q2..Q19. comboQuestion1.Items[1]
            // is now Q2, so combo 3 gets Q2 and index 3. The result is Q0, Q1 and Q2 with indexes
            // 1, 2 and 3.
            comboQuestion1.SelectedItem = comboQuestion1.Items[0];
            comboQuestion2.SelectedItem = comboQuestion1.Items[1];
            comboQuestion3.SelectedItem = comboQuestion1.Items[1];
        }

        /// <summary>
        /// Finds the combo's visible text in the master list with a case-sensitive string.Compare
        /// and returns the first matching position. It returns -1 when nothing matches, so the
        /// callers then store 0 as the question index.
        /// </summary>
        private int GetMasterIndex( ComboBox comboQuestion ) 
        {
            int nMasterIndex;

            int nIndex = -1;
            for ( nMasterIndex = 0; nMasterIndex < m_szQuestionList.Count; ++nMasterIndex )
            {
                string szMasterQuestion = m_szQuestionList[nMasterIndex];
                if( string.Compare( comboQuestion.Text, szMasterQuestion ) == 0 )
                {
                    nIndex = nMasterIndex;
                    break;
                }
            }

            return nIndex;
        }


        #region Combo Box Questions

        /// <summary>
        /// Rebuilds the items in master order, leaving out the questions shown in the other two
        /// combos. With twenty questions and two other distinct selections this gives eighteen
        /// items. Items.Clear removes the current selection, so callers that need to keep it go
        /// through ReloadComboQuestion1.
        /// </summary>
        private void LoadComboQuestion1()
        {
            comboQuestion1.Items.Clear();

            for( int i=0; i<m_szQuestionList.Count; ++i )
            {
                string szQuestion = m_szQuestionList[i];

                // An empty Text on another combo, as when it has no selection yet, matches no
                // question, so nothing is left out for it.
                if ( string.Compare( comboQuestion2.Text, szQuestion ) != 0 &&
                    string.Compare( comboQuestion3.Text, szQuestion ) != 0 )
                {
                    comboQuestion1.Items.Add( szQuestion );
                }
            }
        }

        /// <summary>
        /// Same rule as LoadComboQuestion1, leaving out the questions shown by combos 1 and 3.
        /// </summary>
        private void LoadComboQuestion2()
        {
            comboQuestion2.Items.Clear();

            for( int i=0; i<m_szQuestionList.Count; ++i )
            {
                string szQuestion = m_szQuestionList[i];

                if ( string.Compare( comboQuestion1.Text, szQuestion ) != 0 &&
                    string.Compare( comboQuestion3.Text, szQuestion ) != 0 )
                {
                    comboQuestion2.Items.Add( szQuestion );
                }
            }
        }

        /// <summary>
        /// Same rule, leaving out the questions shown by combos 1 and 2.
        /// </summary>
        private void LoadComboQuestion3()
        {
            comboQuestion3.Items.Clear();

            for( int i=0; i<m_szQuestionList.Count; ++i )
            {
                string szQuestion = m_szQuestionList[i];

                if ( string.Compare( comboQuestion1.Text, szQuestion ) != 0 &&
                    string.Compare( comboQuestion2.Text, szQuestion ) != 0 )
                {
                    comboQuestion3.Items.Add( szQuestion );
                }
            }
        }

        /// <summary>
        /// The text is read before the reload because Items.Clear empties it. If the old question
        /// is no longer among the items, the combo is left with no selection.
        /// </summary>
        private void ReloadComboQuestion1()
        {
            string szOriginalSelection = comboQuestion1.Text;
            LoadComboQuestion1();
            SetComboQuestion1Selection( szOriginalSelection );
        }
        private void ReloadComboQuestion2()
        {
            string szOriginalSelection = comboQuestion2.Text;
            LoadComboQuestion2();
            SetComboQuestion2Selection( szOriginalSelection );
        }

        private void ReloadComboQuestion3()
        {
            string szOriginalSelection = comboQuestion3.Text;
            LoadComboQuestion3();
            SetComboQuestion3Selection( szOriginalSelection );
        }

        /// <summary>
        /// Selects the first item whose text exactly equals the given question. If none matches,
        /// the selection stays as Items.Clear left it, which is none.
        /// </summary>
        private void SetComboQuestion1Selection( string szQuestion )
        {
            for( int i=0; i<comboQuestion1.Items.Count; ++i )
            {
                string szTestQuestion = comboQuestion1.Items[i].ToString();

                if ( string.Compare( szQuestion, szTestQuestion ) == 0 )
                {
                    comboQuestion1.SelectedItem = comboQuestion1.Items[i];                   
                    break;
                }
            }
        }

        private void SetComboQuestion2Selection( string szQuestion )
        {
            for( int i=0; i<comboQuestion2.Items.Count; ++i )
            {
                string szTestQuestion = comboQuestion2.Items[i].ToString();

                if ( string.Compare( szQuestion, szTestQuestion ) == 0 )
                {
                    comboQuestion2.SelectedItem = comboQuestion2.Items[i];                   
                    break;
                }
            }
        }

        private void SetComboQuestion3Selection( string szQuestion )
        {
            for( int i=0; i<comboQuestion3.Items.Count; ++i )
            {
                string szTestQuestion = comboQuestion3.Items[i].ToString();

                if ( string.Compare( szQuestion, szTestQuestion ) == 0 )
                {
                    comboQuestion3.SelectedItem = comboQuestion3.Items[i];                   
                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Next is enabled only when every combo has a selection and every answer has at least one
        /// character. An answer made only of spaces counts as filled.
        /// </summary>
        private void UpdateNextButton()
        {
            if ( comboQuestion1.SelectedIndex > -1 && 
                 comboQuestion2.SelectedIndex > -1 && 
                 comboQuestion3.SelectedIndex > -1 )
            {
                if ( txtAnswer1.TextLength > 0 &&
                    txtAnswer2.TextLength > 0 &&
                    txtAnswer3.TextLength > 0 )
                {
                    btnNext.Enabled = true;
                    return;
                }
            }

            btnNext.Enabled = false;
        }


        /// <summary>
        /// Saves the wizard's choices on the shared encryption user object. A key is generated only
        /// when the user has none, so running this again keeps the existing key.
        /// </summary>
        private void AcceptSettings()
        {
            SetContext ctx = SetContext.GetCurrentAs();

            MelroTix.CMainClass Inst = MelroTix.CMainClass.GetInstance();
            CEncryptionUser EncrUser = Inst.pEncryptionUser;

            CBBEngine Engine = new CBBEngine(Inst.nMajor, Inst.nLangID, Inst.bUserAdmin);
            if ( 0 >= EncrUser.Key.Length )
            {
                // Generate Key
                byte[] arKey = new byte[64];
                // Fills 64 random bytes, none of them zero, and stores them only after the engine
                // encrypts them.
                using ( RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider() )
                {
                    Rng.GetNonZeroBytes( arKey );
                }

                EncrUser.Key = Engine.EncryptByte( arKey );
            }

            // These are the one-based master indexes written by the combo handlers.
            EncrUser.Question1 = ctx.UserQuestion1Index;
            EncrUser.Question2 = ctx.UserQuestion2Index;
            EncrUser.Question3 = ctx.UserQuestion3Index;

            // No separator is added when the answers and phrase are joined below, so these lengths
            // are the only record of where each part ends. For example, "red", "Rex", "Paris" and
            // phrase "abc" give "redRexParisabc" with lengths 3, 3, 5 and 3.
            EncrUser.Answer1Length = ctx.UserAnswer1.Length;
            EncrUser.Answer2Length = ctx.UserAnswer2.Length;
            EncrUser.Answer3Length = ctx.UserAnswer3.Length;

            // UserPhrase is read from the context and is not edited on this page.
            EncrUser.PhraseLength = ctx.UserPhrase.Length;

            StringBuilder szBuilder = new StringBuilder("");
            szBuilder.Append( ctx.UserAnswer1 );
            szBuilder.Append( ctx.UserAnswer2 );
            szBuilder.Append( ctx.UserAnswer3 );
            szBuilder.Append( ctx.UserPhrase );
            EncrUser.EncryptedData = Engine.Encrypt( szBuilder.ToString() );
        }

        #region Event Handlers

        /// <summary>
        /// Rewinds the page stack to the page where the current activity began. When installing,
        /// the target depends on whether encryption is being added; otherwise it is the backup set
        /// prompt.
        /// </summary>
        private void btnStartOver_Click(object sender, EventArgs e)
        {
            PageManager pm = PageManager.GetInstance();

            SetContext ctx = SetContext.GetCurrentAs();
            if ( ctx.Activity == SetContext.ActivityEnum.kInstalling )
            {
                if ( ctx.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted )
                {
                    pm.RewindStack( "EncryptionPrompt" );
                }
                else
                {
                    pm.RewindStack( "InstallationPrompt" );
                }
            }
            else
            {
                pm.RewindStack( "BackupSetPrompt" );
            }
        }

        /// <summary>
        /// Only pops this page. The answers and indexes stay in the context, so they are restored
        /// if the user comes back.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            PageManager.GetInstance().PopPage();
        }

        /// <summary>
        /// Settings are saved first, so every path below works with the updated encryption user.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            AcceptSettings();

            CMainClass Inst = CMainClass.GetInstance();

            // With a custodian registered, entry point 3 finishes the install and starts a backup
            // directly instead of showing the completion page.
            if ( Inst.pEncryptionCustodian.InRegistry == true )
            {
                // Custodian has been set up.
                if(WizardApp.GetApp().GetIntProperty("WizardEntryPoint")==3)
                {    
                    SetContext ctx = SetContext.GetCurrentAs();
                    Inst.PostInstall(ctx.BackupSetData);   
                    BackupManager BackupMgr = BackupManager.GetInstance();
                    BackupMgr.LaunchBackup();
                    return;
                }
                PageManager.GetInstance().PushPage( "SetsWizardCompletion" );
            }
            else
            {
                // Custodian has not been set up.  Run wizard before continuing.
                PageManager.GetInstance().PushPage( "CustodianPrompt" );
            }
        }

        /// <summary>
        /// Stores the chosen question's one-based index, then rebuilds the other two combos with
        /// events suppressed so the old selections are kept. Turning suppression back off before
        /// UpdateNextButton lets later user changes be handled again.
        /// </summary>
        private void comboQuestion1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ( ! m_suppressEvents )
            {
                int nIndex = GetMasterIndex( comboQuestion1 );

                SetContext ctx = SetContext.GetCurrentAs();
                ctx.UserQuestion1Index = nIndex + 1;

                m_suppressEvents = true;

                ReloadComboQuestion2();
                ReloadComboQuestion3();

                m_suppressEvents = false;

                UpdateNextButton();
            }
        }

        /// <summary>
        /// Same steps as the first combo's handler, for question 2, rebuilding combos 1 and 3.
        /// </summary>
        private void comboQuestion2_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ( ! m_suppressEvents )
            {
                int nIndex = GetMasterIndex( comboQuestion2 );

                SetContext ctx = SetContext.GetCurrentAs();
                ctx.UserQuestion2Index = nIndex + 1;

                m_suppressEvents = true;

                ReloadComboQuestion1();
                ReloadComboQuestion3();

                m_suppressEvents = false;

                UpdateNextButton();
            }

        }

        /// <summary>
        /// Same steps for question 3, rebuilding combos 1 and 2.
        /// </summary>
        private void comboQuestion3_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ( ! m_suppressEvents )
            {
                int nIndex = GetMasterIndex( comboQuestion3 );

                SetContext ctx = SetContext.GetCurrentAs();
                ctx.UserQuestion3Index = nIndex + 1;

                m_suppressEvents = true;

                ReloadComboQuestion1();
                ReloadComboQuestion2();

                m_suppressEvents = false;
    
                UpdateNextButton();
            }
        }

        /// <summary>
        /// Copies the answer to the context on every keystroke, so the context always holds what
        /// the box shows.
        /// </summary>
        private void txtAnswer1_TextChanged(object sender, EventArgs e)
        {
            
            SetContext ctx = SetContext.GetCurrentAs();
            ctx.UserAnswer1 = txtAnswer1.Text;

            UpdateNextButton();
        }
        

        private void txtAnswer2_TextChanged(object sender, EventArgs e)
        {
            SetContext ctx = SetContext.GetCurrentAs();
            ctx.UserAnswer2 = txtAnswer2.Text;

            UpdateNextButton();
        }

        private void txtAnswer3_TextChanged(object sender, EventArgs e)
        {
            SetContext ctx = SetContext.GetCurrentAs();
            ctx.UserAnswer3 = txtAnswer3.Text;

            UpdateNextButton();            
        }

        /// <summary>
        /// Any key pressed while the list is closed opens it. Typing therefore shows the choices
        /// rather than silently changing the selection first.
        /// </summary>
        private void comboQuestion1_KeyDown(object sender, KeyEventArgs e)
        {
            if ( ! comboQuestion1.DroppedDown )
            {
                comboQuestion1.DroppedDown = true;
            }
        }

        private void comboQuestion2_KeyDown(object sender, KeyEventArgs e)
        {
            if ( ! comboQuestion2.DroppedDown )
            {
                comboQuestion2.DroppedDown = true;
            }
        }

        private void comboQuestion3_KeyDown(object sender, KeyEventArgs e)
        {
            if ( ! comboQuestion3.DroppedDown )
            {
                comboQuestion3.DroppedDown = true;
            }
        }

        #endregion


    }

}
