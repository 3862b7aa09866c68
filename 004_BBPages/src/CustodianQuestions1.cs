/*
 * Collects three security questions and their answers for the first custodian on a wizard page,
 * then encrypts the answers on Next. The three question combo boxes share one master list, and
 * each one leaves out whatever the other two currently show, so no question can be picked twice.
 * Choices and answers are written straight into the shared SetContext as they change, and the Next
 * button is enabled only once every field is filled. m_suppressEvents stops the combo handlers
 * from firing again while one handler rebuilds the other lists.
 */
using MelroTix;
using Taldaren.WinUI;
using CyvaTix;
using TALDARENControls;
using System;
using System.Collections.Specialized;
using System.Text;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace BBPages
{
	public class CustodianQuestions1 : WizardPage
	{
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
		private TALDARENButton btnStartOver;
		private TALDARENButton btnBack;
		private TALDARENButton btnNext;
		/// <summary>
		/// Master list of question strings, built in master order; a question's position here plus
		/// one is the number stored in the context.
		/// </summary>
		private System.Collections.Specialized.StringCollection m_szQuestionList;
		/// <summary>
		/// True only while a selection handler is rebuilding the other combo lists, so the index
		/// changes those rebuilds cause are ignored.
		/// </summary>
		private bool m_suppressEvents;

		#region VARIABLES
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region CONSTRUCTOR
		/// <summary>
		/// Constructor.
		/// </summary>
		public CustodianQuestions1()
		{
			// Preload values in case OnAboutToShow is not called
			m_suppressEvents = false;

			// Required designer variable.
			InitializeComponent();

			// Adjust Font as early as possible
			ScaleFont(true);

			// Paints the page off-screen before showing it, which cuts flicker when the combo
			// lists are rebuilt.
			DoubleBuffered = true;
		}
		#endregion

		#region OVERRIDES
		/// <summary>
		/// Called to init localization text on controls.
		/// </summary>
		public override void OnInitControls()
		{
			this.lblPageTitle.Text = LoadString("ENCR0005");
			this.lblQuestion1.Text = LoadString("ENCR0016");
			this.lblQuestion2.Text = LoadString("ENCR0017");
			this.lblQuestion3.Text = LoadString("ENCR0018");
			this.btnStartOver.Text = LoadString("BUTN0023");
			this.btnBack.Text = LoadString("BUTN0003");
			this.btnNext.Text = LoadString("BUTN0014");

			// Runs after the labels are loaded, because the question strings come from the same
			// LoadString lookup.
			InitQuestions();
		}

		/// <summary>
		/// Called to apply the current login style for controls.
		/// </summary>
		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title",lblPageTitle);
			ApplyFontStyles("StaticLabel",lblQuestion1);
			ApplyFontStyles("StaticLabel",lblQuestion3);
			ApplyFontStyles("StaticLabel",lblQuestion2);
			ApplyFontStyles("Button",btnStartOver);
			ApplyFontStyles("Button",btnBack);
			ApplyFontStyles("Button",btnNext);
		}


		/// <summary>
		/// Called when the page is about to be displayed.
		/// </summary>
		public override void OnAboutToShow()
		{
			// Makes sure the first combo has a selection when the page is shown again and its
			// choice was lost.
			if(comboQuestion1.SelectedIndex==-1)
				comboQuestion1.SelectedIndex = 0;

			SetContext ctx = SetContext.GetCurrentAs();
			// Setting these boxes fires their TextChanged handlers, which write the same values
			// back to the context and refresh the Next button.
			txtAnswer1.Text = ctx.Cust1Answer1;
			txtAnswer2.Text = ctx.Cust1Answer2;
			txtAnswer3.Text = ctx.Cust1Answer3;

			// Run last so the button state reflects both the restored answers and the combo
			// selections.
			UpdateNextButton();
		}


		/// <summary>
		/// Called when the page is about to be displayed.
		/// Override this to call AdjustFonts() after any visual
		/// changes to localized resources.
		/// </summary>
		public override void OnAdjustFonts()
		{
			// TITLES
			if(IsSpanish())
			{
				this.lblPageTitle.Font = this.GetTitleFontWithPointSize(10f);
				this.btnStartOver.Font = this.GetButtonFontWithPointSize(8f);
				this.btnBack.Font = this.GetButtonFontWithPointSize(10f);
				this.btnNext.Font = this.GetButtonFontWithPointSize(10f);
			}
			else if(IsJapanese())
			{
			}
			else if(IsGerman())
			{
				this.lblPageTitle.Font = this.GetTitleFontWithPointSize(10f);
				this.btnStartOver.Font = this.GetButtonFontWithPointSize(9f);
				this.btnBack.Font = this.GetButtonFontWithPointSize(10f);
				this.btnNext.Font = this.GetButtonFontWithPointSize(10f);
			}
			else if(IsItalian())
			{
				this.lblPageTitle.Font = this.GetTitleFontWithPointSize(9f);
			}
			else if(IsDutch())
			{
				this.lblPageTitle.Font = this.GetTitleFontWithPointSize(10f);
				// some other local tweaks
				this.btnStartOver.Font = this.GetButtonFontWithPointSize(8f);
				this.btnBack.Font = this.GetButtonFontWithPointSize(10f);
				this.btnNext.Font = this.GetButtonFontWithPointSize(10f);
			}
			else if(IsFrench())
			{
				this.lblPageTitle.Font = this.GetTitleFontWithPointSize(9f);
				// some other local tweaks
				this.btnStartOver.Font = this.GetButtonFontWithPointSize(8f);
				this.btnBack.Font = this.GetButtonFontWithPointSize(10f);
				this.btnNext.Font = this.GetButtonFontWithPointSize(10f);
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
		#endregion

		#region METHODS
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustodianQuestions1));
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
			// CustodianQuestions1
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
			this.Name = "CustodianQuestions1";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();

	
		}

		private void InitQuestions()
		{
			// Replaced on each call, so calling this again rebuilds the lists from freshly loaded
			// strings.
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

			// At this point no combo has a selection and each Text is empty, so every combo gets
			// all twenty questions, unless a loaded string is itself empty.
			LoadComboQuestion1();
			LoadComboQuestion2();
			LoadComboQuestion3();
			// m_suppressEvents is false here, so each assignment runs that combo's
			// SelectedIndexChanged handler, which stores the index and rebuilds the other two
			// lists.
			comboQuestion1.SelectedItem = comboQuestion1.Items[0];
			comboQuestion2.SelectedItem = comboQuestion1.Items[1];
			comboQuestion3.SelectedItem = comboQuestion1.Items[1];
			// Left false so the user's later choices are handled normally.
			m_suppressEvents = false;
		}

		/// <summary>
		/// Returns the master position of the combo's current text, or -1 when it is in no entry.
		/// If the same string appears twice, the first position wins. Example: text equal to the
		/// third master string gives 2, which callers store as 3.
		/// </summary>
		private int GetMasterIndex(ComboBox comboQuestion)
		{
			int nIndex;
			int nRet=-1;
			for (nIndex = 0; nIndex < m_szQuestionList.Count; nIndex++)
			{
				string szMaster=m_szQuestionList[nIndex];

				// The nRet check keeps the first match, even though the loop runs through the
				// whole list.
				if(0==String.Compare(comboQuestion.Text, szMaster) && nRet==-1)
				{
					nRet = nIndex;
				}
			}
			return nRet;
		}


		private void LoadComboQuestion1()
		{
			// Rebuilt from scratch. Clearing drops the current selection, so callers that must
			// keep it go through ReloadComboQuestion1.
			comboQuestion1.Items.Clear();
			
			for (int nIndex = 0; nIndex < m_szQuestionList.Count; nIndex++)
			{
				string szMaster=m_szQuestionList[nIndex];
				// Text comparison is case-sensitive and culture-aware. Example: if combo 2 shows
				// master item 0 and combo 3 shows item 4, this list gets the other eighteen
				// entries.
				if(	(String.Compare(comboQuestion2.Text, szMaster))!=0 &&
					(String.Compare(comboQuestion3.Text, szMaster))!=0)
					comboQuestion1.Items.Add(szMaster); 
			}
		}

		private void LoadComboQuestion2()
		{
			comboQuestion2.Items.Clear();
			for (int nIndex = 0; nIndex < m_szQuestionList.Count; nIndex++)
			{
				string szMaster=m_szQuestionList[nIndex];
			
				if(	(String.Compare(comboQuestion1.Text, szMaster))!=0 &&
					(String.Compare(comboQuestion3.Text, szMaster))!=0)
					comboQuestion2.Items.Add(szMaster); 
			}
		}

		private void LoadComboQuestion3()
		{
			comboQuestion3.Items.Clear();
			for (int nIndex = 0; nIndex < m_szQuestionList.Count; nIndex++)
			{
				string szMaster=m_szQuestionList[nIndex];
			
				if(	(String.Compare(comboQuestion1.Text, szMaster))!=0 &&
					(String.Compare(comboQuestion2.Text, szMaster))!=0)
					comboQuestion3.Items.Add(szMaster); 
			}
		}

		private void ReloadComboQuestion1()
		{
			// The text is saved before the list is cleared and then chosen again. If it is no
			// longer in the new list, the combo is left with no selection.
			string szText=comboQuestion1.Text;
			LoadComboQuestion1();
			SetComboQuestion1Selection( szText );
		}

		private void ReloadComboQuestion2()
		{
			string szText=comboQuestion2.Text;
			LoadComboQuestion2();
			SetComboQuestion2Selection( szText );
		}

		private void ReloadComboQuestion3()
		{
			string szText=comboQuestion3.Text;
			LoadComboQuestion3();
			SetComboQuestion3Selection( szText );
		}



		private void SetComboQuestion1Selection(string szQuestion)
		{
			for (int nIndex = 0; nIndex < comboQuestion1.Items.Count; nIndex++)
			{
				// Compares by text rather than by reference, so a string loaded on another call
				// still matches.
				if(0==String.Compare(szQuestion, comboQuestion1.Items[nIndex].ToString()))
				{
					comboQuestion1.SelectedItem=comboQuestion1.Items[nIndex];
					break;
				}
			}

		}

		private void SetComboQuestion2Selection(string szQuestion)
		{								   
			for (int nIndex = 0; nIndex < comboQuestion2.Items.Count; nIndex++)
			{
				if(0==String.Compare(szQuestion, comboQuestion2.Items[nIndex].ToString()))
				{
					comboQuestion2.SelectedItem=comboQuestion2.Items[nIndex];
					break;
				}
			}
			
		}

		private void SetComboQuestion3Selection(string szQuestion)
		{								   
			for (int nIndex = 0; nIndex < comboQuestion3.Items.Count; nIndex++)
			{
				if(0==String.Compare(szQuestion, comboQuestion3.Items[nIndex].ToString()))
				{
					comboQuestion3.SelectedItem=comboQuestion3.Items[nIndex];
					break;
				}
			}
		}


		private void UpdateNextButton()
		{
			// Next needs a question chosen in every combo and a non-empty answer in every box.
			// Whitespace counts as an answer.
			if( comboQuestion1.SelectedIndex>-1 && 
				comboQuestion2.SelectedIndex>-1 && 
				comboQuestion3.SelectedIndex>-1 && 
				txtAnswer1.TextLength>0 && 
				txtAnswer2.TextLength>0 && 
				txtAnswer3.TextLength>0 
				)
				this.btnNext.Enabled=true;
			else
				this.btnNext.Enabled=false;
		}

		private void AcceptSettings()
		{
			CEncryptionCustodian ecust;
			// Reads what the handlers stored in SetContext, not the controls, so the values are
			// whatever the page last wrote there.
			CMainClass main=CMainClass.GetInstance();
			ecust = main.pEncryptionCustodian;
			CBBEngine engine = new CBBEngine(main.nMajor,main.nLangID,main.bUserAdmin);
			SetContext ctx = SetContext.GetCurrentAs();
			// These are the one-based master indexes; 0 means the combo text matched no master
			// question.
			ecust.C1Question1 = ctx.Cust1Question1Index;
			ecust.C1Question2 = ctx.Cust1Question2Index;
			ecust.C1Question3 = ctx.Cust1Question3Index;
			// The lengths are saved with the data because the four strings are joined with no
			// separator. Example: answers "ab", "cde", "f" and phrase "xyz" become "abcdefxyz",
			// with lengths 2, 3, 1 and 3.
			ecust.C1Answer1Length = ctx.Cust1Answer1.Length;
			ecust.C1Answer2Length = ctx.Cust1Answer2.Length;
			ecust.C1Answer3Length = ctx.Cust1Answer3.Length;

			// Cust1Phrase must already be set by an earlier page, because its Length is read here.
			ecust.C1PhraseLength = ctx.Cust1Phrase.Length;

			StringBuilder sb = new StringBuilder("");
			sb.Append(ctx.Cust1Answer1);
			sb.Append(ctx.Cust1Answer2);
			sb.Append(ctx.Cust1Answer3);
			sb.Append(ctx.Cust1Phrase);

			// Only the combined string is encrypted; question indexes and lengths stay as plain
			// fields on the custodian object.
			ecust.C1EncryptedData = engine.Encrypt(sb.ToString());
		}

		#region EVENTS
		private void btnStartOver_Click(object sender, System.EventArgs e)
		{
			PageManager mgr = PageManager.GetInstance();
			SetContext ctx = SetContext.GetCurrentAs();

			// The page to rewind to depends on the current flow: the encryption prompt when adding
			// encryption during install, the install prompt for other installs, and the backup set
			// prompt otherwise.
			if(ctx.Activity==SetContext.ActivityEnum.kInstalling)
			{
				if(ctx.InstallConfig==SetContext.InstallConfigEnum.kAddingEncrypted)
				{
					mgr.RewindStack("EncryptionPrompt");
				}
				else
				{
					mgr.RewindStack("InstallationPrompt");
				}
			}
			else
			{
				mgr.RewindStack("BackupSetPrompt");
			}
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			PageManager mgr = PageManager.GetInstance();
			mgr.PopPage();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Runs before any navigation, so the custodian object is filled whichever branch is
			// taken.
			AcceptSettings();
			SetContext ctx = SetContext.GetCurrentAs();
			int iWizardEntryPoint = WizardApp.GetApp().GetIntProperty("WizardEntryPoint");
			switch(ctx.CustodianLevel)
			{
				case SetContext.CustodianLevelEnum.kCustodian1:
					// Entry point 3 finishes the install and starts a backup right away instead of
					// showing the completion page.
					if(iWizardEntryPoint==3)
					{
						CMainClass.GetInstance().PostInstall(ctx.BackupSetData);
						BackupManager mgrBackup = BackupManager.GetInstance();
						mgrBackup.LaunchBackup();
					}
					else
					{
						PageManager mgrPage = PageManager.GetInstance();
						mgrPage.PushPage("SetsWizardCompletion");
					}
						break;
				// With two custodians the wizard goes on to the second custodian's phrase page.
				// For any other level, nothing happens after AcceptSettings.
				case SetContext.CustodianLevelEnum.kCustodian1And2:
					PageManager.GetInstance().PushPage("CustodianPhrase2");
											   
					break;
			}
		}

		private void comboQuestion1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!m_suppressEvents)
			{
				// Stored one-based, so a combo text that is in no master entry is stored as 0.
				SetContext.GetCurrentAs().Cust1Question1Index=GetMasterIndex(this.comboQuestion1)+1;
				// The flag is set around the reloads because each reload changes the other combos'
				// selections, which would run their handlers again and rebuild lists partway
				// through.
				m_suppressEvents = true;
				ReloadComboQuestion2();
				ReloadComboQuestion3();
				m_suppressEvents = false;
				// Called after the flag is cleared, because the reloads may have left a combo with
				// no selection.
				UpdateNextButton();
			}
		}

		private void comboQuestion2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!m_suppressEvents)
			{
				SetContext.GetCurrentAs().Cust1Question2Index=GetMasterIndex(this.comboQuestion2)+1;
				m_suppressEvents = true;
				ReloadComboQuestion1();
				ReloadComboQuestion3();
				m_suppressEvents = false;
				UpdateNextButton();
			}
		}

		private void comboQuestion3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!m_suppressEvents)
			{
				SetContext.GetCurrentAs().Cust1Question3Index=GetMasterIndex(this.comboQuestion3)+1;
				m_suppressEvents = true;
				ReloadComboQuestion1();
				ReloadComboQuestion2();
				m_suppressEvents = false;
				UpdateNextButton();
			}
		}

		private void txtAnswer1_TextChanged(object sender, System.EventArgs e)
		{
			// Each keystroke updates the context at once, so Back and later returns to the page
			// keep the typed text.
			SetContext.GetCurrentAs().Cust1Answer1=this.txtAnswer1.Text;
			UpdateNextButton();
		}

		private void txtAnswer2_TextChanged(object sender, System.EventArgs e)
		{
			SetContext.GetCurrentAs().Cust1Answer2=this.txtAnswer2.Text;
			UpdateNextButton();
		}

		private void txtAnswer3_TextChanged(object sender, System.EventArgs e)
		{
			SetContext.GetCurrentAs().Cust1Answer3=this.txtAnswer3.Text;
			UpdateNextButton();
		}
		#endregion

		private void comboQuestion1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Any key opens the list, which shows all allowed questions instead of stepping
			// through them one key at a time.
			if(!comboQuestion1.DroppedDown)
				comboQuestion1.DroppedDown = true;
		}

		private void comboQuestion2_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(!comboQuestion2.DroppedDown)
				comboQuestion2.DroppedDown = true;
		}

		private void comboQuestion3_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(!comboQuestion3.DroppedDown)
				comboQuestion3.DroppedDown = true;
		}
		#endregion
	}
}
