/*
 * Drives a wizard page on which the second custodian picks three different security questions from
 * twenty loaded strings and types an answer to each. Every selection and keystroke is written
 * straight into the shared SetContext, and UpdateNextButton re-checks after each change whether
 * all six inputs are filled. Changing one combo rebuilds the other two so that no question can be
 * chosen twice, and m_suppressEvents mutes the handlers during that rebuild. On Next,
 * AcceptSettings copies the question indices and answer lengths into the main class's encryption
 * custodian, along with one encrypted string of the answers plus the phrase. The page then either
 * finishes post-install and launches a backup or pushes the completion page.
 */
namespace BBPages {
	using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Text;
    using System.Collections.Specialized;
	using CyvaTix;
	using TALDARENControls;
	using MelroTix;

	/// <summary>
	/// Wizard page where the second encryption custodian chooses security questions and answers.
	/// </summary>
	public class CustodianQuestions2 : CyvaTix.WizardPage {
		//--Member-Vars---------------------------------------------------------
		private StringCollection m_szQuestionList;
		/// <summary>
		/// Set true while a handler rebuilds the other combos, so the Clear and reselect inside a
		/// reload do not re-enter the SelectedIndexChanged handlers and overwrite the indices
		/// stored in the context.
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
		private System.Windows.Forms.ComboBox comboQuestion2;
		private System.Windows.Forms.ComboBox comboQuestion1;
		private TALDARENControls.TALDARENButton btnStartOver;
		private TALDARENControls.TALDARENButton btnBack;
		private TALDARENControls.TALDARENButton btnNext;
		//--Methods-------------------------------------------------------------
		public CustodianQuestions2() {
			// Cleared before InitializeComponent wires up the handlers, so the first selections
			// made in InitQuestions are handled normally.
			m_suppressEvents = false;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//
			// Scale the font in the title control.
			//
			ScaleFont(true);
			//
			// This prevents flashing when resizing and validation is performed
			//
			this.DoubleBuffered = true;
		}

		/// <summary>
		/// Loads the label and button strings before InitQuestions, because the question list is
		/// built from loaded strings too and feeds every combo.
		/// </summary>
		public override void OnInitControls() {
			//
			// Load strings and set font on the resource controls
			//
			lblPageTitle.Text = LoadString("ENCR0006");
			lblQuestion1.Text = LoadString("ENCR0016");
			lblQuestion2.Text = LoadString("ENCR0017");
			lblQuestion3.Text = LoadString("ENCR0018");
			btnStartOver.Text = LoadString("BUTN0023");
			btnBack.Text = LoadString("BUTN0003");
			btnNext.Text = LoadString("BUTN0014");

			//
			// Add questions
			//
			InitQuestions();
		}

		public override void OnApplyPageStyles() {
			//
			// Set script image properties
			//
			ApplyFontStyles("Title", this.lblPageTitle);
			ApplyFontStyles("StaticLabel", this.lblQuestion1);
			ApplyFontStyles("StaticLabel", this.lblQuestion3);
			ApplyFontStyles("StaticLabel", this.lblQuestion2);
			ApplyFontStyles("Button", this.btnStartOver);
			ApplyFontStyles("Button", this.btnBack);
			ApplyFontStyles("Button", this.btnNext);
		}

		/// <summary>
		/// Defaults the first combo to its top entry if nothing is selected, which fires its
		/// handler and rebuilds the other two lists. It then restores the three answers from the
		/// context; assigning Text fires TextChanged, which writes the same value back.
		/// </summary>
		public override void OnAboutToShow() {
			if (comboQuestion1.SelectedIndex == -1) {
				comboQuestion1.SelectedIndex = 0;
			}

			SetContext context = SetContext.GetCurrentAs();
			txtAnswer1.Text = context.Cust2Answer1;
			txtAnswer2.Text = context.Cust2Answer2;
			txtAnswer3.Text = context.Cust2Answer3;

			UpdateNextButton();
		}

		/// <summary>
		/// Overrides the title and button font sizes per language. The Japanese branch, and any
		/// language not listed, keep the designer fonts.
		/// </summary>
		public override void OnAdjustFonts() {
			if (IsSpanish()) {
				lblPageTitle.Font = GetTitleFontWithPointSize(10);
				btnStartOver.Font = GetButtonFontWithPointSize(8);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
			else if (IsJapanese()) {
			} else if (IsGerman()) {
				lblPageTitle.Font = GetTitleFontWithPointSize(10);
				btnStartOver.Font = GetButtonFontWithPointSize(9);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
			else if (IsItalian()) {
				lblPageTitle.Font = GetTitleFontWithPointSize(9);
			}
			else if (IsDutch()) { //--Keep-the-sizes-in-sync-with-CustodianQuestions.cs------
				lblPageTitle.Font = GetTitleFontWithPointSize(10);
				btnStartOver.Font = GetButtonFontWithPointSize(8);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
			else if (IsFrench()) { //--Keep-the-sizes-in-sync-with-CustodianQuestions.cs------
				lblPageTitle.Font = GetTitleFontWithPointSize(9);
				btnStartOver.Font = GetButtonFontWithPointSize(8);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustodianQuestions2));
            this.txtAnswer3 = new System.Windows.Forms.TextBox();
            this.txtAnswer2 = new System.Windows.Forms.TextBox();
            this.txtAnswer1 = new System.Windows.Forms.TextBox();
            this.comboQuestion3 = new System.Windows.Forms.ComboBox();
            this.comboQuestion2 = new System.Windows.Forms.ComboBox();
            this.comboQuestion1 = new System.Windows.Forms.ComboBox();
            this.lblQuestion2 = new System.Windows.Forms.Label();
            this.lblQuestion3 = new System.Windows.Forms.Label();
            this.lblQuestion1 = new System.Windows.Forms.Label();
            this.btnNext = new TALDARENControls.TALDARENButton();
            this.btnBack = new TALDARENControls.TALDARENButton();
            this.btnStartOver = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            // lblQuestion2
            // 
            this.lblQuestion2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblQuestion2, "lblQuestion2");
            this.lblQuestion2.ForeColor = System.Drawing.Color.Purple;
            this.lblQuestion2.Name = "lblQuestion2";
            // 
            // lblQuestion3
            // 
            this.lblQuestion3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblQuestion3, "lblQuestion3");
            this.lblQuestion3.ForeColor = System.Drawing.Color.Purple;
            this.lblQuestion3.Name = "lblQuestion3";
            // 
            // lblQuestion1
            // 
            this.lblQuestion1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblQuestion1, "lblQuestion1");
            this.lblQuestion1.ForeColor = System.Drawing.Color.Purple;
            this.lblQuestion1.Name = "lblQuestion1";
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
            // CustodianQuestions2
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
            this.Name = "CustodianQuestions2";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		//--Questions------------------

		private void InitQuestions() {
			// The list is rebuilt on every call, and its order defines the master positions that
			// GetMasterIndex returns and that the handlers store as 1-based indices.
			m_szQuestionList = new StringCollection();
			m_szQuestionList.Add(LoadString("ENCR0022"));
			m_szQuestionList.Add(LoadString("ENCR0023"));
			m_szQuestionList.Add(LoadString("ENCR0024"));
			m_szQuestionList.Add(LoadString("ENCR0025"));
			m_szQuestionList.Add(LoadString("ENCR0026"));
			m_szQuestionList.Add(LoadString("ENCR0027"));
			m_szQuestionList.Add(LoadString("ENCR0028"));
			m_szQuestionList.Add(LoadString("ENCR0029"));
			m_szQuestionList.Add(LoadString("ENCR0030"));
			m_szQuestionList.Add(LoadString("ENCR0031"));
			m_szQuestionList.Add(LoadString("ENCR0032"));
			m_szQuestionList.Add(LoadString("ENCR0033"));
			m_szQuestionList.Add(LoadString("ENCR0034"));
			m_szQuestionList.Add(LoadString("ENCR0035"));
			m_szQuestionList.Add(LoadString("ENCR0036"));
			m_szQuestionList.Add(LoadString("ENCR0037"));
			m_szQuestionList.Add(LoadString("ENCR0038"));
			m_szQuestionList.Add(LoadString("ENCR0039"));
			m_szQuestionList.Add(LoadString("ENCR0040"));
			m_szQuestionList.Add(LoadString("ENCR0041"));

			// Combo 1 is filled first while the other two hold no items. Combo 2 then excludes
			// whatever combo 1 now shows, and combo 3 excludes both.
			LoadComboQuestion1();
			LoadComboQuestion2();
			LoadComboQuestion3();

			// m_suppressEvents is false here, so each assignment fires that combo's
			// SelectedIndexChanged handler, which stores its index in the context and reloads the
			// other two lists.
			comboQuestion1.SelectedItem = comboQuestion1.Items[0];
			comboQuestion2.SelectedItem = comboQuestion1.Items[1];
			comboQuestion3.SelectedItem = comboQuestion1.Items[1];

			m_suppressEvents = false;
		}

		/// <summary>
		/// Linear search of the master list by exact text. It returns the 0-based position, or -1
		/// when the combo's text matches no question, for example when nothing is selected. The
		/// third loaded question yields 2.
		/// </summary>
		private int GetMasterIndex(ComboBox comboQuestion) {
			int index;

			int nRet = -1;	//not found
			for (index = 0; index < m_szQuestionList.Count; index++) {
				string szQuestion = m_szQuestionList[index];
				if (String.Compare(comboQuestion.Text, szQuestion) == 0) {
					nRet = index;
					break;
				}
			}	//endfor

			return nRet;
		}

		/// <summary>
		/// Lists every master question except those currently shown in combos 2 and 3, keeping
		/// master order; with two different questions taken elsewhere it holds 18 of the 20. Clear
		/// drops the current selection, so callers use ReloadComboQuestion1 to restore it.
		/// </summary>
		private void LoadComboQuestion1() {
			comboQuestion1.Items.Clear();

			int i;

			for (i = 0; i < m_szQuestionList.Count; i++) {
				string szQuestion = m_szQuestionList[i];
				if ((String.Compare(comboQuestion2.Text, szQuestion) != 0) && (String.Compare(comboQuestion3.Text, szQuestion) != 0)) {
					comboQuestion1.Items.Add(szQuestion);
				}
			}	//endfor
		}

		/// <summary>
		/// Same filter as LoadComboQuestion1, excluding the texts of combos 1 and 3.
		/// </summary>
		private void LoadComboQuestion2() {
			comboQuestion2.Items.Clear();

			int i;
			for (i = 0; i < m_szQuestionList.Count; i++) {
				string szQuestion = m_szQuestionList[i];
				if ((String.Compare(comboQuestion1.Text, szQuestion) != 0) && (String.Compare(comboQuestion3.Text, szQuestion) != 0)) {
					comboQuestion2.Items.Add(szQuestion);
				}
			}	//endfor
		}

		/// <summary>
		/// Same filter, excluding the texts of combos 1 and 2.
		/// </summary>
		private void LoadComboQuestion3() {
			comboQuestion3.Items.Clear();

			int i;
			for (i = 0; i < m_szQuestionList.Count; i++) {
				string szQuestion = m_szQuestionList[i];
				if ((String.Compare(comboQuestion1.Text, szQuestion) != 0) && (String.Compare(comboQuestion2.Text, szQuestion) != 0)) {
					comboQuestion3.Items.Add(szQuestion);
				}
			}	//endfor
		}

		/// <summary>
		/// Captures the text before LoadComboQuestion1 clears it, then reselects that text. If the
		/// question is no longer listed, the combo stays unselected and UpdateNextButton will
		/// disable Next.
		/// </summary>
		private void ReloadComboQuestion1() {
			string szQuestion = comboQuestion1.Text;
			LoadComboQuestion1();
			SetComboQuestion1Selection(szQuestion);
		}

		private void ReloadComboQuestion2() {
			string szQuestion = comboQuestion2.Text;
			LoadComboQuestion2();
			SetComboQuestion2Selection(szQuestion);
		}

		private void ReloadComboQuestion3() {
			string szQuestion = comboQuestion3.Text;
			LoadComboQuestion3();
			SetComboQuestion3Selection(szQuestion);
		}

		/// <summary>
		/// Selects the first item whose string equals szQuestion; with no match the selection is
		/// left unchanged.
		/// </summary>
		private void SetComboQuestion1Selection(string szQuestion) {
			for (int index = 0; index < comboQuestion1.Items.Count; index++) {
				if (String.Compare(szQuestion, comboQuestion1.Items[index].ToString()) == 0) {
					comboQuestion1.SelectedItem = comboQuestion1.Items[index];
					break;
				}
			}	//endfor
		}

		private void SetComboQuestion2Selection(string szQuestion) {
			for (int index = 0; index < comboQuestion2.Items.Count; index++) {
				if (String.Compare(szQuestion, comboQuestion2.Items[index].ToString()) == 0) {
					comboQuestion2.SelectedItem = comboQuestion2.Items[index];
					break;
				}
			}	//endfor
		}

		private void SetComboQuestion3Selection(string szQuestion) {
			for (int index = 0; index < comboQuestion3.Items.Count; index++) {
				if (String.Compare(szQuestion, comboQuestion3.Items[index].ToString()) == 0) {
					comboQuestion3.SelectedItem = comboQuestion3.Items[index];
					break;
				}
			}	//endfor
		}

		//--Next-Button-------------

		private void UpdateNextButton() {
			// Next needs a selection in all three combos and a non-empty answer in all three
			// boxes. It is re-evaluated after every combo or text change and when the page is
			// shown.
			if (comboQuestion1.SelectedIndex > -1 && comboQuestion2.SelectedIndex > -1 && comboQuestion3.SelectedIndex > -1 &&
				txtAnswer1.TextLength > 0 && txtAnswer2.TextLength > 0 && txtAnswer3.TextLength > 0) {
				btnNext.Enabled = true;
			}
			else {
				btnNext.Enabled = false;
			}
		}

		//--Settings-----------
		private void AcceptSettings() {
			//
			// Finish the encryption sequence by updating the CEncryptCustodian section
			//
			CMainClass pMainClass = CMainClass.GetInstance();

			//
			// Get a reference to the encryption custodian
			//
			CEncryptionCustodian pEncryptCustodian = pMainClass.pEncryptionCustodian;

			//
			// Create an engine
			//
			CBBEngine engine = new CBBEngine(pMainClass.nMajor, pMainClass.nLangID, pMainClass.bUserAdmin);

			//
			// Update with the encryption key
			//
			SetContext context = SetContext.GetCurrentAs();
			// These are the 1-based values set by the combo handlers, where 0 means the combo text
			// matched no master question.
			pEncryptCustodian.C2Question1 = context.Cust2Question1Index;
			pEncryptCustodian.C2Question2 = context.Cust2Question2Index;
			pEncryptCustodian.C2Question3 = context.Cust2Question3Index;
			// The lengths are recorded beside the single encrypted string built below. For
			// example, answers of 2, 3 and 1 characters and a 4-character phrase give lengths 2,
			// 3, 1 and 4 and a 10-character plain string.
			pEncryptCustodian.C2Answer1Length = context.Cust2Answer1.Length;
			pEncryptCustodian.C2Answer2Length = context.Cust2Answer2.Length;
			pEncryptCustodian.C2Answer3Length = context.Cust2Answer3.Length;
			pEncryptCustodian.C2PhraseLength = context.Cust2Phrase.Length;

			// The order is answer 1, answer 2, answer 3, then the phrase, the same order as the
			// lengths above.
			StringBuilder szData = new StringBuilder("");
			szData.Append(context.Cust2Answer1);
			szData.Append(context.Cust2Answer2);
			szData.Append(context.Cust2Answer3);
			szData.Append(context.Cust2Phrase);

			pEncryptCustodian.C2EncryptedData = engine.Encrypt(szData.ToString());
		}

		//--Event-handling---------------------------------------------------------

		private void btnStartOver_Click(object sender, System.EventArgs e) {
			// Rewinds the stack to a named page chosen by the current activity and install
			// configuration, rather than popping just one page.
			PageManager pageManager = PageManager.GetInstance();
			SetContext context = SetContext.GetCurrentAs();
			//
			// We should back all the way up to the Action page
			//
			if (context.Activity == SetContext.ActivityEnum.kInstalling) {
				if (context.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted) {
					//
					// To get back to the Action page for add with new encryption we have to
					// pop back to the encryption prompt since that is a pre-stage to actions
					//
					pageManager.RewindStack("EncryptionPrompt");
				}
				else {
					pageManager.RewindStack("InstallationPrompt");
				}
			}
			else {
				pageManager.RewindStack("BackupSetPrompt");
			}
		}

		/// <summary>
		/// Pops only this page. The answers and indices already written to the context stay there,
		/// so OnAboutToShow restores the answers if the page is shown again.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e) {
			PageManager.GetInstance().PopPage();
		}

		private void btnNext_Click(object sender, System.EventArgs e) {
			// Runs first, so the custodian holds the encrypted data before either post-install or
			// the completion page proceeds.
			AcceptSettings();
			SetContext context = SetContext.GetCurrentAs();
			//
			// Everything except encryption will be completed at this point.  How the
			// completion page and the backup are initiated depends on if we are in the
			// wizard or post wizard.
			//
			if (WizardApp.GetApp().GetIntProperty("WizardEntryPoint") == (int)WizardEntryPointEnum.kEntryPointBackupManager) {
				//
				// We need to complete postinstall and if automatic is flagged, we need to
				// launch the backup.  In both cases, we short-circuit the stack.  We finish
				// this here since we need a consolidated code path to the backup
				//
				CMainClass.GetInstance().PostInstall(context.BackupSetData);
				// This branch pushes no page; post-install and the backup launch both happen right
				// here.
				BackupManager.GetInstance().LaunchBackup();
			}
			else {
				// Inside the wizard, the completion page is pushed instead.
				PageManager.GetInstance().PushPage("SetsWizardCompletion");
			}
		}

		private void comboQuestion1_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (!m_suppressEvents) {
				// Adding 1 turns the not-found value of -1 into 0; the first master question is
				// stored as 1.
				int index = GetMasterIndex(comboQuestion1) + 1;		//convert 0 based to 1 based index
				SetContext context = SetContext.GetCurrentAs();
				context.Cust2Question1Index = index;

				// Muting events stops the reloads of combos 2 and 3 from firing their own
				// handlers, which would otherwise rewrite their context indices and reload this
				// combo in turn.
				m_suppressEvents = true;
				ReloadComboQuestion2();
				ReloadComboQuestion3();
				m_suppressEvents = false;

				UpdateNextButton();
			}
		}

		private void comboQuestion2_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (!m_suppressEvents) {
				// Same 1-based conversion as combo 1, stored as the second question index.
				int index = GetMasterIndex(comboQuestion2) + 1;		//convert 0 based to 1 based index
				SetContext context = SetContext.GetCurrentAs();
				context.Cust2Question2Index = index;

				// Muted for the same reason as in the combo 1 handler, here while combos 1 and 3
				// are rebuilt.
				m_suppressEvents = true;
				ReloadComboQuestion1();
				ReloadComboQuestion3();
				m_suppressEvents = false;

				UpdateNextButton();
			}
		}

		private void comboQuestion3_SelectedIndexChanged(object sender, System.EventArgs e) {
			if (!m_suppressEvents) {
				// Same 1-based conversion, stored as the third question index.
				int index = GetMasterIndex(comboQuestion3) + 1;		//convert 0 based to 1 based index
				SetContext context = SetContext.GetCurrentAs();
				context.Cust2Question3Index = index;

				// Muted while combos 1 and 2 are rebuilt around the new third choice.
				m_suppressEvents = true;
				ReloadComboQuestion1();
				ReloadComboQuestion2();
				m_suppressEvents = false;

				UpdateNextButton();
			}
		}

		private void txtAnswer1_TextChanged(object sender, System.EventArgs e) {
			SetContext context = SetContext.GetCurrentAs();
			// Each keystroke stores the full text in the context, so the answer is what
			// AcceptSettings later measures and encrypts.
			context.Cust2Answer1 = txtAnswer1.Text;
			UpdateNextButton();
		}

		private void txtAnswer2_TextChanged(object sender, System.EventArgs e) {
			SetContext context = SetContext.GetCurrentAs();
			context.Cust2Answer2 = txtAnswer2.Text;
			UpdateNextButton();
		}

		private void txtAnswer3_TextChanged(object sender, System.EventArgs e) {
			SetContext context = SetContext.GetCurrentAs();
			context.Cust2Answer3 = txtAnswer3.Text;
			UpdateNextButton();
		}

		private void comboQuestion1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			// Any key opens the drop-down list if it is closed, so keyboard users see the choices;
			// the DropDownList style does not allow free typing.
			if(!comboQuestion1.DroppedDown)	{
				comboQuestion1.DroppedDown = true;
			}
		}

		private void comboQuestion2_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if(!comboQuestion2.DroppedDown)	{
				comboQuestion2.DroppedDown = true;
			}
		}

		private void comboQuestion3_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if(!comboQuestion3.DroppedDown)	{
				comboQuestion3.DroppedDown = true;
			}
		}
	}
}
