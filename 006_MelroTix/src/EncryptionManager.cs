/*
 * Runs a multi-page setup dialog that gathers a passphrase and three question-and-answer pairs for
 * a user record, for two custodian records, or for both, plus an encryption level. Four panels
 * share one spot and ShowPanel swaps them; eSetupType records which record's phrase and question
 * pages are being edited. Next, Back and Start Over move between panels, saving the fields of the
 * panel being left and loading the stored values into the panel being shown. Three label buttons
 * track their state through their colour and image. Their action is looked up from their caption
 * text. Accept writes the gathered values into the passed-in objects, encrypting the joined
 * answers and phrase, and closes with OK.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using TALDARENControls;
using GalmeNia;
using System.Security.Cryptography;

namespace MelroTix
{
	public partial class EncryptionManager : BBDialog
	{
		private Form m_Parent;
		/// <summary>
		/// Shared helper instance; used in Load to build the form's region from its background
		/// image.
		/// </summary>
		private CUtil util = CUtil.GetInstance();

		/// <summary>
		/// The caller's objects. Accept writes its results straight into them, so the caller reads
		/// them after the dialog returns OK.
		/// </summary>
		private CEncryption				m_Encryption;
		private CEncryptionUser			m_User;
		private CEncryptionCustodian	m_Custodian;
		/// <summary>
		/// Bit 2 asks for user setup and bit 1 for custodian setup. Load only offers the setup
		/// choice panel when both bits are set.
		/// </summary>
		private int						m_nFlags;
		/// <summary>
		/// True only when both flag bits were given. It decides whether Back and Start Over can
		/// return to the setup choice panel, and which buttons the first phrase page shows.
		/// </summary>
		private bool					m_bShowSetupScreen;
		private const	int				eNone			= 1;
		private const	int				eUser			= 1;
		private const	int				eCustodian1		= 2;
		private const	int				eCustodian2		= 3;
		/// <summary>
		/// Selects which record the phrase and question panels read and write: eUser, eCustodian1
		/// or eCustodian2. Every Get and Save helper switches on it, so it must be updated before
		/// ShowPanel is called for a new record.
		/// </summary>
		private			int				eSetupType;
		/// <summary>
		/// The localized question texts, filled in Load. Question numbers stored in the fields
		/// below are 1-based positions in this list, and 0 means none chosen.
		/// </summary>
		private		StringCollection	m_szQuestionList;
				/// <summary>
				/// When one of these is false, that combo's SelectedValueChanged handler skips one
				/// event that has a selection and sets the flag back to true. This keeps a
				/// reselection made during a reload from starting another round of reloads.
				/// </summary>
				bool	m_bHandleComboQuestion1SelectionChangeEvent;
				bool	m_bHandleComboQuestion2SelectionChangeEvent;
				bool	m_bHandleComboQuestion3SelectionChangeEvent;
		/// <summary>
		/// Phrases and answers stay here as plain text until Accept joins and encrypts them.
		/// </summary>
		private		string	m_szUserPhrase;
		/// <summary>
		/// Question numbers come from GetQuestionIndex, so 1 is the first list entry and 0 is an
		/// unmatched or empty selection.
		/// </summary>
		private		int		m_nUserQuestion1;
		private		int		m_nUserQuestion2;
		private		int		m_nUserQuestion3;
		private		string	m_szUserAnswer1;
		private		string	m_szUserAnswer2;
		private		string	m_szUserAnswer3;
		private		string	m_szCustodian1Phrase;
		private		string	m_szCustodian2Phrase;
		private		int		m_nCustodian1Question1;
		private		int		m_nCustodian1Question2;
		private		int		m_nCustodian1Question3;
		private		string	m_szCustodian1Answer1;
		private		string	m_szCustodian1Answer2;
		private		string	m_szCustodian1Answer3;
		private		int		m_nCustodian2Question1;
		private		int		m_nCustodian2Question2;
		private		int		m_nCustodian2Question3;
		private		string	m_szCustodian2Answer1;
		private		string	m_szCustodian2Answer2;
		private		string	m_szCustodian2Answer3;
		/// <summary>
		/// The panel now on screen. It is null until the first ShowPanel, and Back, Next and Start
		/// Over all branch on it.
		/// </summary>
		private System.Windows.Forms.Panel			pnlNow;
		/// <summary>
		/// The title font captured in Load; SetPanelTitleFont rebuilds from it or restores it.
		/// </summary>
		private System.Drawing.Font					fontTitleOriginal;
		private int					m_mouseX;
		private int					m_mouseY;
		/// <summary>
		/// Button states for lbtnShow and lbtnSetState; lbtnGetState returns eNull when neither the
		/// colour nor the image matches a known state.
		/// </summary>
		private	const		int		eNull			= 0;
		private	const		int		eNormal			= 1;
		private	const		int		eDisabled		= 2;
		private	const		int		eClicked		= 3;
		/// <summary>
		/// Button actions. lbtnGetText turns each one into a caption, and lbtnGetType maps a
		/// caption back to the action when a button is released.
		/// </summary>
		private const		int		eAccept			= 1;
		private const		int		eBack			= 2;
		private const		int		eCancel			= 3;
		private const		int		eNext			= 4;
		private const		int		eStartOver		= 5;
		/// <summary>
		/// Button state is stored in the label itself: grey means disabled, and black with the
		/// pressed or normal template image means clicked or normal.
		/// </summary>
		private static		Color	colorNormal		= Color.Black;
		private static		Color	colorDisabled	= Color.Gray;
		private System.Windows.Forms.Panel pnlSetup;
		private System.Windows.Forms.CheckBox chkSetupCustodian;
		private System.Windows.Forms.CheckBox chkSetupUser;
		private System.Windows.Forms.Panel pnlPhrase;
		private System.Windows.Forms.Label lblSetupDesc;
		private System.Windows.Forms.Label lblSetupHeader;
		private System.Windows.Forms.Label lblPhraseDesc;
		private System.Windows.Forms.Label lblPhraseHeader;
		private System.Windows.Forms.TextBox txtPhraseEnter;
		private System.Windows.Forms.Label lblPhraseEnter;
		private System.Windows.Forms.Panel pnlQuestions;
		private System.Windows.Forms.ComboBox comboQuestion1;
		private System.Windows.Forms.ComboBox comboQuestion2;
		private System.Windows.Forms.ComboBox comboQuestion3;
		private System.Windows.Forms.TextBox txtAnswer1;
		private System.Windows.Forms.TextBox txtAnswer2;
		private System.Windows.Forms.TextBox txtAnswer3;
		private System.Windows.Forms.Label lblQuestion1;
		private System.Windows.Forms.Label lblQuestion2;
		private System.Windows.Forms.Label lblQuestion3;
		private System.Windows.Forms.Label lbtnNormal;
		private System.Windows.Forms.Label lbtn3;
		private System.Windows.Forms.Label lbtn2;
		private System.Windows.Forms.Label lbtn1;
		private System.Windows.Forms.Label lbtnClck;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Panel pnlLevel;
		private System.Windows.Forms.Label lblLevel;
		private System.Windows.Forms.RadioButton radioLevelAES128;
		private System.Windows.Forms.RadioButton radioLevelAES256;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only stores its arguments; all checks and setup wait until Load, where a missing object
		/// cancels the dialog.
		/// </summary>
		public EncryptionManager(Form Parent, int nFlags, CEncryption Encryption, CEncryptionUser User, CEncryptionCustodian Custodian)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ResourceLoader  resources = ResourceLoader.GetInstance();

			m_Parent		= Parent;

			m_Encryption	= Encryption;
			m_User			= User;
			m_Custodian		= Custodian;
			m_nFlags		= nFlags;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Four panels in one place, one shown at a time (the setup choice, a passphrase, the
		/// questions and their answers, the encryption level), the title above them and three
		/// label buttons below, which copy their normal and pressed images from the two hidden
		/// template labels.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EncryptionManager));
			this.lblTitle = new System.Windows.Forms.Label();
			this.pnlSetup = new System.Windows.Forms.Panel();
			this.lblSetupHeader = new System.Windows.Forms.Label();
			this.chkSetupCustodian = new System.Windows.Forms.CheckBox();
			this.chkSetupUser = new System.Windows.Forms.CheckBox();
			this.lblSetupDesc = new System.Windows.Forms.Label();
			this.pnlPhrase = new System.Windows.Forms.Panel();
			this.lblPhraseHeader = new System.Windows.Forms.Label();
			this.lblPhraseEnter = new System.Windows.Forms.Label();
			this.txtPhraseEnter = new System.Windows.Forms.TextBox();
			this.lblPhraseDesc = new System.Windows.Forms.Label();
			this.pnlQuestions = new System.Windows.Forms.Panel();
			this.lblQuestion1 = new System.Windows.Forms.Label();
			this.comboQuestion1 = new System.Windows.Forms.ComboBox();
			this.txtAnswer1 = new System.Windows.Forms.TextBox();
			this.lblQuestion2 = new System.Windows.Forms.Label();
			this.comboQuestion2 = new System.Windows.Forms.ComboBox();
			this.txtAnswer2 = new System.Windows.Forms.TextBox();
			this.lblQuestion3 = new System.Windows.Forms.Label();
			this.comboQuestion3 = new System.Windows.Forms.ComboBox();
			this.txtAnswer3 = new System.Windows.Forms.TextBox();
			this.pnlLevel = new System.Windows.Forms.Panel();
			this.lblLevel = new System.Windows.Forms.Label();
			this.radioLevelAES128 = new System.Windows.Forms.RadioButton();
			this.radioLevelAES256 = new System.Windows.Forms.RadioButton();
			this.lbtnNormal = new System.Windows.Forms.Label();
			this.lbtnClck = new System.Windows.Forms.Label();
			this.lbtn1 = new System.Windows.Forms.Label();
			this.lbtn2 = new System.Windows.Forms.Label();
			this.lbtn3 = new System.Windows.Forms.Label();
			this.pnlSetup.SuspendLayout();
			this.pnlPhrase.SuspendLayout();
			this.pnlQuestions.SuspendLayout();
			this.pnlLevel.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblTitle.Location = new System.Drawing.Point(16, 10);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(443, 26);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EncryptionManager_MouseDown);
			this.lblTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.EncryptionManager_MouseMove);
			// 
			// pnlSetup
			// 
			this.pnlSetup.BackColor = System.Drawing.Color.Transparent;
			this.pnlSetup.Controls.Add(this.lblSetupHeader);
			this.pnlSetup.Controls.Add(this.chkSetupCustodian);
			this.pnlSetup.Controls.Add(this.chkSetupUser);
			this.pnlSetup.Controls.Add(this.lblSetupDesc);
			this.pnlSetup.Location = new System.Drawing.Point(16, 44);
			this.pnlSetup.Name = "pnlSetup";
			this.pnlSetup.Size = new System.Drawing.Size(443, 236);
			this.pnlSetup.TabIndex = 1;
			this.pnlSetup.Visible = false;
			// 
			// lblSetupHeader
			// 
			this.lblSetupHeader.BackColor = System.Drawing.Color.Transparent;
			this.lblSetupHeader.Location = new System.Drawing.Point(0, 0);
			this.lblSetupHeader.Name = "lblSetupHeader";
			this.lblSetupHeader.Size = new System.Drawing.Size(443, 40);
			this.lblSetupHeader.TabIndex = 0;
			this.lblSetupHeader.ForeColor = System.Drawing.Color.Navy;
			// 
			// chkSetupCustodian
			// 
			this.chkSetupCustodian.BackColor = System.Drawing.Color.Transparent;
			this.chkSetupCustodian.Location = new System.Drawing.Point(10, 48);
			this.chkSetupCustodian.Name = "chkSetupCustodian";
			this.chkSetupCustodian.Size = new System.Drawing.Size(423, 20);
			this.chkSetupCustodian.TabIndex = 1;
			this.chkSetupCustodian.CheckStateChanged += new System.EventHandler(this.chkSetupCustodian_CheckStateChanged);
			// 
			// chkSetupUser
			// 
			this.chkSetupUser.BackColor = System.Drawing.Color.Transparent;
			this.chkSetupUser.Location = new System.Drawing.Point(10, 74);
			this.chkSetupUser.Name = "chkSetupUser";
			this.chkSetupUser.Size = new System.Drawing.Size(423, 20);
			this.chkSetupUser.TabIndex = 2;
			this.chkSetupUser.CheckStateChanged += new System.EventHandler(this.chkSetupUser_CheckStateChanged);
			// 
			// lblSetupDesc
			// 
			this.lblSetupDesc.BackColor = System.Drawing.Color.Transparent;
			this.lblSetupDesc.Location = new System.Drawing.Point(0, 104);
			this.lblSetupDesc.Name = "lblSetupDesc";
			this.lblSetupDesc.Size = new System.Drawing.Size(443, 132);
			this.lblSetupDesc.TabIndex = 3;
			this.lblSetupDesc.ForeColor = System.Drawing.Color.Navy;
			// 
			// pnlPhrase
			// 
			this.pnlPhrase.BackColor = System.Drawing.Color.Transparent;
			this.pnlPhrase.Controls.Add(this.lblPhraseHeader);
			this.pnlPhrase.Controls.Add(this.lblPhraseEnter);
			this.pnlPhrase.Controls.Add(this.txtPhraseEnter);
			this.pnlPhrase.Controls.Add(this.lblPhraseDesc);
			this.pnlPhrase.Location = new System.Drawing.Point(16, 44);
			this.pnlPhrase.Name = "pnlPhrase";
			this.pnlPhrase.Size = new System.Drawing.Size(443, 236);
			this.pnlPhrase.TabIndex = 2;
			this.pnlPhrase.Visible = false;
			// 
			// lblPhraseHeader
			// 
			this.lblPhraseHeader.BackColor = System.Drawing.Color.Transparent;
			this.lblPhraseHeader.Location = new System.Drawing.Point(0, 0);
			this.lblPhraseHeader.Name = "lblPhraseHeader";
			this.lblPhraseHeader.Size = new System.Drawing.Size(443, 40);
			this.lblPhraseHeader.TabIndex = 0;
			this.lblPhraseHeader.ForeColor = System.Drawing.Color.Navy;
			// 
			// lblPhraseEnter
			// 
			this.lblPhraseEnter.BackColor = System.Drawing.Color.Transparent;
			this.lblPhraseEnter.Location = new System.Drawing.Point(0, 48);
			this.lblPhraseEnter.Name = "lblPhraseEnter";
			this.lblPhraseEnter.Size = new System.Drawing.Size(443, 18);
			this.lblPhraseEnter.TabIndex = 1;
			this.lblPhraseEnter.ForeColor = System.Drawing.Color.Navy;
			// 
			// txtPhraseEnter
			// 
			this.txtPhraseEnter.Location = new System.Drawing.Point(0, 68);
			this.txtPhraseEnter.Name = "txtPhraseEnter";
			this.txtPhraseEnter.Size = new System.Drawing.Size(443, 20);
			this.txtPhraseEnter.TabIndex = 2;
			this.txtPhraseEnter.TextChanged += new System.EventHandler(this.txtPhraseEnter_TextChanged);
			// 
			// lblPhraseDesc
			// 
			this.lblPhraseDesc.BackColor = System.Drawing.Color.Transparent;
			this.lblPhraseDesc.Location = new System.Drawing.Point(0, 100);
			this.lblPhraseDesc.Name = "lblPhraseDesc";
			this.lblPhraseDesc.Size = new System.Drawing.Size(443, 136);
			this.lblPhraseDesc.TabIndex = 3;
			this.lblPhraseDesc.ForeColor = System.Drawing.Color.Navy;
			// 
			// pnlQuestions
			// 
			this.pnlQuestions.BackColor = System.Drawing.Color.Transparent;
			this.pnlQuestions.Controls.Add(this.lblQuestion1);
			this.pnlQuestions.Controls.Add(this.comboQuestion1);
			this.pnlQuestions.Controls.Add(this.txtAnswer1);
			this.pnlQuestions.Controls.Add(this.lblQuestion2);
			this.pnlQuestions.Controls.Add(this.comboQuestion2);
			this.pnlQuestions.Controls.Add(this.txtAnswer2);
			this.pnlQuestions.Controls.Add(this.lblQuestion3);
			this.pnlQuestions.Controls.Add(this.comboQuestion3);
			this.pnlQuestions.Controls.Add(this.txtAnswer3);
			this.pnlQuestions.Location = new System.Drawing.Point(16, 44);
			this.pnlQuestions.Name = "pnlQuestions";
			this.pnlQuestions.Size = new System.Drawing.Size(443, 236);
			this.pnlQuestions.TabIndex = 3;
			this.pnlQuestions.Visible = false;
			// 
			// lblQuestion1
			// 
			this.lblQuestion1.BackColor = System.Drawing.Color.Transparent;
			this.lblQuestion1.Location = new System.Drawing.Point(0, 0);
			this.lblQuestion1.Name = "lblQuestion1";
			this.lblQuestion1.Size = new System.Drawing.Size(443, 18);
			this.lblQuestion1.TabIndex = 0;
			this.lblQuestion1.ForeColor = System.Drawing.Color.Navy;
			// 
			// comboQuestion1
			// 
			this.comboQuestion1.Location = new System.Drawing.Point(0, 20);
			this.comboQuestion1.Name = "comboQuestion1";
			this.comboQuestion1.Size = new System.Drawing.Size(443, 21);
			this.comboQuestion1.TabIndex = 1;
			this.comboQuestion1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboQuestion1.SelectedValueChanged += new System.EventHandler(this.comboQuestion1_SelectedValueChanged);
			// 
			// txtAnswer1
			// 
			this.txtAnswer1.Location = new System.Drawing.Point(0, 45);
			this.txtAnswer1.Name = "txtAnswer1";
			this.txtAnswer1.Size = new System.Drawing.Size(443, 20);
			this.txtAnswer1.TabIndex = 2;
			this.txtAnswer1.TextChanged += new System.EventHandler(this.txtAnswer1_TextChanged);
			// 
			// lblQuestion2
			// 
			this.lblQuestion2.BackColor = System.Drawing.Color.Transparent;
			this.lblQuestion2.Location = new System.Drawing.Point(0, 78);
			this.lblQuestion2.Name = "lblQuestion2";
			this.lblQuestion2.Size = new System.Drawing.Size(443, 18);
			this.lblQuestion2.TabIndex = 3;
			this.lblQuestion2.ForeColor = System.Drawing.Color.Navy;
			// 
			// comboQuestion2
			// 
			this.comboQuestion2.Location = new System.Drawing.Point(0, 98);
			this.comboQuestion2.Name = "comboQuestion2";
			this.comboQuestion2.Size = new System.Drawing.Size(443, 21);
			this.comboQuestion2.TabIndex = 4;
			this.comboQuestion2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboQuestion2.SelectedValueChanged += new System.EventHandler(this.comboQuestion2_SelectedValueChanged);
			// 
			// txtAnswer2
			// 
			this.txtAnswer2.Location = new System.Drawing.Point(0, 123);
			this.txtAnswer2.Name = "txtAnswer2";
			this.txtAnswer2.Size = new System.Drawing.Size(443, 20);
			this.txtAnswer2.TabIndex = 5;
			this.txtAnswer2.TextChanged += new System.EventHandler(this.txtAnswer2_TextChanged);
			// 
			// lblQuestion3
			// 
			this.lblQuestion3.BackColor = System.Drawing.Color.Transparent;
			this.lblQuestion3.Location = new System.Drawing.Point(0, 156);
			this.lblQuestion3.Name = "lblQuestion3";
			this.lblQuestion3.Size = new System.Drawing.Size(443, 18);
			this.lblQuestion3.TabIndex = 6;
			this.lblQuestion3.ForeColor = System.Drawing.Color.Navy;
			// 
			// comboQuestion3
			// 
			this.comboQuestion3.Location = new System.Drawing.Point(0, 176);
			this.comboQuestion3.Name = "comboQuestion3";
			this.comboQuestion3.Size = new System.Drawing.Size(443, 21);
			this.comboQuestion3.TabIndex = 7;
			this.comboQuestion3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboQuestion3.SelectedValueChanged += new System.EventHandler(this.comboQuestion3_SelectedValueChanged);
			// 
			// txtAnswer3
			// 
			this.txtAnswer3.Location = new System.Drawing.Point(0, 201);
			this.txtAnswer3.Name = "txtAnswer3";
			this.txtAnswer3.Size = new System.Drawing.Size(443, 20);
			this.txtAnswer3.TabIndex = 8;
			this.txtAnswer3.TextChanged += new System.EventHandler(this.txtAnswer3_TextChanged);
			// 
			// pnlLevel
			// 
			this.pnlLevel.BackColor = System.Drawing.Color.Transparent;
			this.pnlLevel.Controls.Add(this.lblLevel);
			this.pnlLevel.Controls.Add(this.radioLevelAES128);
			this.pnlLevel.Controls.Add(this.radioLevelAES256);
			this.pnlLevel.Location = new System.Drawing.Point(16, 44);
			this.pnlLevel.Name = "pnlLevel";
			this.pnlLevel.Size = new System.Drawing.Size(443, 236);
			this.pnlLevel.TabIndex = 4;
			this.pnlLevel.Visible = false;
			// 
			// lblLevel
			// 
			this.lblLevel.BackColor = System.Drawing.Color.Transparent;
			this.lblLevel.Location = new System.Drawing.Point(0, 0);
			this.lblLevel.Name = "lblLevel";
			this.lblLevel.Size = new System.Drawing.Size(443, 40);
			this.lblLevel.TabIndex = 0;
			this.lblLevel.ForeColor = System.Drawing.Color.Navy;
			// 
			// radioLevelAES128
			// 
			this.radioLevelAES128.BackColor = System.Drawing.Color.Transparent;
			this.radioLevelAES128.Location = new System.Drawing.Point(10, 48);
			this.radioLevelAES128.Name = "radioLevelAES128";
			this.radioLevelAES128.Size = new System.Drawing.Size(423, 20);
			this.radioLevelAES128.TabIndex = 1;
			this.radioLevelAES128.CheckedChanged += new System.EventHandler(this.radioEncryption128_CheckedChanged);
			// 
			// radioLevelAES256
			// 
			this.radioLevelAES256.BackColor = System.Drawing.Color.Transparent;
			this.radioLevelAES256.Location = new System.Drawing.Point(10, 74);
			this.radioLevelAES256.Name = "radioLevelAES256";
			this.radioLevelAES256.Size = new System.Drawing.Size(423, 20);
			this.radioLevelAES256.TabIndex = 2;
			this.radioLevelAES256.CheckedChanged += new System.EventHandler(this.radioEncryptionAES256_CheckedChanged);
			// 
			// lbtnNormal
			// 
			this.lbtnNormal.BackColor = System.Drawing.Color.Transparent;
			this.lbtnNormal.Location = new System.Drawing.Point(8, 292);
			this.lbtnNormal.Name = "lbtnNormal";
			this.lbtnNormal.Size = new System.Drawing.Size(89, 27);
			this.lbtnNormal.TabIndex = 5;
			this.lbtnNormal.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtnNormal.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbtnNormal.Visible = false;
			this.lbtnNormal.Image = ((System.Drawing.Image)(resources.GetObject("lbtnNormal.Image")));
			// 
			// lbtnClck
			// 
			this.lbtnClck.BackColor = System.Drawing.Color.Transparent;
			this.lbtnClck.Location = new System.Drawing.Point(8, 292);
			this.lbtnClck.Name = "lbtnClck";
			this.lbtnClck.Size = new System.Drawing.Size(89, 27);
			this.lbtnClck.TabIndex = 6;
			this.lbtnClck.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtnClck.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbtnClck.Visible = false;
			this.lbtnClck.Image = ((System.Drawing.Image)(resources.GetObject("lbtnClck.Image")));
			// 
			// lbtn1
			// 
			this.lbtn1.BackColor = System.Drawing.Color.Transparent;
			this.lbtn1.Location = new System.Drawing.Point(62, 292);
			this.lbtn1.Name = "lbtn1";
			this.lbtn1.Size = new System.Drawing.Size(89, 27);
			this.lbtn1.TabIndex = 7;
			this.lbtn1.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtn1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbtn1.Visible = false;
			this.lbtn1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseDown);
			this.lbtn1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseUp);
			// 
			// lbtn2
			// 
			this.lbtn2.BackColor = System.Drawing.Color.Transparent;
			this.lbtn2.Location = new System.Drawing.Point(192, 292);
			this.lbtn2.Name = "lbtn2";
			this.lbtn2.Size = new System.Drawing.Size(89, 27);
			this.lbtn2.TabIndex = 8;
			this.lbtn2.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtn2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbtn2.Visible = false;
			this.lbtn2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseDown);
			this.lbtn2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseUp);
			// 
			// lbtn3
			// 
			this.lbtn3.BackColor = System.Drawing.Color.Transparent;
			this.lbtn3.Location = new System.Drawing.Point(322, 292);
			this.lbtn3.Name = "lbtn3";
			this.lbtn3.Size = new System.Drawing.Size(89, 27);
			this.lbtn3.TabIndex = 9;
			this.lbtn3.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lbtn3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbtn3.Visible = false;
			this.lbtn3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseDown);
			this.lbtn3.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseUp);
			// 
			// EncryptionManager
			// 
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(475, 330);
			this.ControlBox = false;
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.pnlSetup);
			this.Controls.Add(this.pnlPhrase);
			this.Controls.Add(this.pnlQuestions);
			this.Controls.Add(this.pnlLevel);
			this.Controls.Add(this.lbtnNormal);
			this.Controls.Add(this.lbtnClck);
			this.Controls.Add(this.lbtn1);
			this.Controls.Add(this.lbtn2);
			this.Controls.Add(this.lbtn3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EncryptionManager";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.EncryptionManager_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EncryptionManager_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.EncryptionManager_MouseMove);
			this.pnlSetup.ResumeLayout(false);
			this.pnlPhrase.ResumeLayout(false);
			this.pnlPhrase.PerformLayout();
			this.pnlQuestions.ResumeLayout(false);
			this.pnlQuestions.PerformLayout();
			this.pnlLevel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Validates the inputs, scales and shapes the form, fills every caption and the question
		/// list, and then opens on the setup panel or directly on the first phrase page, depending
		/// on the flag bits.
		/// </summary>
		private void EncryptionManager_Load(object sender, System.EventArgs e)
		{
			ResourceLoader  resources = ResourceLoader.GetInstance();

			//	Adding a user.
			if( (m_nFlags & 2) != 0 )
			{
				// User setup needs both the user record and the encryption settings; otherwise the
				// dialog cancels before any panel is shown.
				if( m_User == null || m_Encryption == null )
				{
					DialogResult = DialogResult.Cancel;
					return;
				}
			}
			//	Adding a custodian.
			if( (m_nFlags & 1) != 0 )
			{
				// Custodian setup only needs the custodian record here.
				if( m_Custodian == null )
				{
					DialogResult = DialogResult.Cancel;
					return;
				}
			}

			// Scaling comes first so that the layout and the region built next match the scaled
			// form.
			SizeF scale = resources.GetScalingFactor();
			this.Scale(scale);

			// The helper works on a copy of the background image, taken with a threshold of 200.
			// The copy is disposed right after the region is built, since only the region is kept.
			Bitmap	bitmap = new Bitmap(this.BackgroundImage);
			this.Region = util.GetNonTransparentRegionByAlpha(bitmap, 200);
			bitmap.Dispose();

			//	Save the original title font so we can use it later.
			fontTitleOriginal				= lblTitle.Font;

			// All visible texts come from resource keys, so the layout holds no fixed strings.
			lblSetupHeader.Text				= resources.LoadString("ENCR0009");
			chkSetupCustodian.Text			= resources.LoadString("ENCR0010");
			chkSetupUser.Text				= resources.LoadString("ENCR0011");
			lblSetupDesc.Text				= resources.LoadString("ENCR0012");

			lblPhraseHeader.Text			= resources.LoadString("ENCR0013");
			lblPhraseEnter.Text				= resources.LoadString("ENCR0014");
			lblPhraseDesc.Text				= resources.LoadString("ENCR0015");
			
			lblQuestion1.Text				= resources.LoadString("ENCR0016");
			lblQuestion2.Text				= resources.LoadString("ENCR0017");
			lblQuestion3.Text				= resources.LoadString("ENCR0018");

			lblLevel.Text					= resources.LoadString("ENCR0019");
			radioLevelAES128.Text			= resources.LoadString("ENCR0020");
			radioLevelAES256.Text			= resources.LoadString("ENCR0021");

			// Twenty entries are added in key order. A question's stored number is its position
			// here plus one, so the key order must not change once numbers have been saved.
			m_szQuestionList				= new StringCollection();
			m_szQuestionList.Add( resources.LoadString("ENCR0022") );
			m_szQuestionList.Add( resources.LoadString("ENCR0023") );
			m_szQuestionList.Add( resources.LoadString("ENCR0024") );
			m_szQuestionList.Add( resources.LoadString("ENCR0025") );
			m_szQuestionList.Add( resources.LoadString("ENCR0026") );
			m_szQuestionList.Add( resources.LoadString("ENCR0027") );
			m_szQuestionList.Add( resources.LoadString("ENCR0028") );
			m_szQuestionList.Add( resources.LoadString("ENCR0029") );
			m_szQuestionList.Add( resources.LoadString("ENCR0030") );
			m_szQuestionList.Add( resources.LoadString("ENCR0031") );
			m_szQuestionList.Add( resources.LoadString("ENCR0032") );
			m_szQuestionList.Add( resources.LoadString("ENCR0033") );
			m_szQuestionList.Add( resources.LoadString("ENCR0034") );
			m_szQuestionList.Add( resources.LoadString("ENCR0035") );
			m_szQuestionList.Add( resources.LoadString("ENCR0036") );
			m_szQuestionList.Add( resources.LoadString("ENCR0037") );
			m_szQuestionList.Add( resources.LoadString("ENCR0038") );
			m_szQuestionList.Add( resources.LoadString("ENCR0039") );
			m_szQuestionList.Add( resources.LoadString("ENCR0040") );
			m_szQuestionList.Add( resources.LoadString("ENCR0041") );

			// All three flags start true so the first selection in each combo is handled normally.
			// Each combo then gets the full list, since no other combo has a selection yet.
			m_bHandleComboQuestion1SelectionChangeEvent = true;
			m_bHandleComboQuestion2SelectionChangeEvent = true;
			m_bHandleComboQuestion3SelectionChangeEvent = true;
			LoadComboQuestion1();
			LoadComboQuestion2();
			LoadComboQuestion3();

			// Both radios are cleared first, so a Level other than 1 or 3 leaves neither checked
			// and keeps Accept disabled on the level panel.
			radioLevelAES128.Checked		= false;
			radioLevelAES256.Checked		= false;
			// Level 1 maps to the 128 radio and level 3 to the 256 radio; Accept writes back the
			// same two values.
			switch( m_Encryption.Level )
			{
				case 1:
					radioLevelAES128.Checked	= true;
					break;
				case 3:
					radioLevelAES256.Checked	= true;
					break;
			}

			CBBEngine BBEngine = new CBBEngine(CMainClass.GetInstance().nMajor, CMainClass.GetInstance().nLangID, CMainClass.GetInstance().bUserAdmin);		

			// Reset before a branch picks the record to edit; in the both-flags case the setup
			// panel's Next sets it.
			eSetupType = eNone;

			int nFlags = m_nFlags;
			// With both bits set, the user picks the records on the setup panel. Each box is
			// pre-checked only when that record already has a first question number.
			if( ((nFlags & 2) != 0) && ((nFlags & 1) != 0) )
			{
				if( m_nCustodian1Question1 > 0 )
				{
					chkSetupCustodian.Checked	= true;
				}
				if( m_nUserQuestion1 > 0 )
				{
					chkSetupUser.Checked		= true;
				}

				ShowPanel( pnlSetup );

				m_bShowSetupScreen				= true;
			}
			else if( (nFlags & 2) != 0 )
			{
				// With one bit set there is no choice to make: the matching box is checked so the
				// later Next, Back and Accept logic sees it, and the dialog opens on that record's
				// phrase page.
				chkSetupUser.Checked		= true;

				eSetupType					= eUser;

				ShowPanel( pnlPhrase );

				m_bShowSetupScreen			= false;
			}
			else if( (nFlags & 1) != 0 )
			{
				chkSetupCustodian.Checked	= true;

				eSetupType					= eCustodian1;

				ShowPanel( pnlPhrase );

				m_bShowSetupScreen			= false;
			}
		}

		//
		//	pnlLevel
		//
		private void Accept()
		{
			//	Clean up info.
			SaveQuestionsAndAnswers();

			// Accept first saves the current question panel. It can be pressed on the custodian 2
			// questions page or on the level panel, where the combos still hold the user's
			// choices.
			if( radioLevelAES128.Checked == true )
			{
				m_Encryption.Level			= 1;
			}
			else if( radioLevelAES256.Checked == true )
			{
				m_Encryption.Level			= 3;
			}

			// Instantiate a BBEngine to use for encryption
			CBBEngine BBEngine = new CBBEngine(CMainClass.GetInstance().nMajor, CMainClass.GetInstance().nLangID, CMainClass.GetInstance().bUserAdmin);		

			//	Set the user's info into the user structure if the user was selected.
			if( chkSetupUser.Checked )
			{
				// A new key is made only when the user record has none, so an existing key is
				// kept. It is 64 non-zero random bytes from the platform's cryptographic
				// generator, stored through the engine's byte encryption.
				if( m_User.Key.Length <= 0 )
				{
					byte[] buffer = new byte[64];
					new RNGCryptoServiceProvider().GetNonZeroBytes(buffer);
					m_User.Key = BBEngine.EncryptByte(buffer);
				}
				// The lengths are stored beside the single encrypted string so the parts can be
				// cut apart again by length. For example, answers of 2, 3 and 1 characters and a
				// 16-character phrase give a 22-character string split at 2, 5 and 6.
				m_User.Question1		= m_nUserQuestion1;
				m_User.Question2		= m_nUserQuestion2;
				m_User.Question3		= m_nUserQuestion3;
				m_User.Answer1Length	= m_szUserAnswer1.Length;
				m_User.Answer2Length	= m_szUserAnswer2.Length;
				m_User.Answer3Length	= m_szUserAnswer3.Length;
				m_User.PhraseLength		= m_szUserPhrase.Length;

				// The order is answer 1, answer 2, answer 3, then the phrase; the length fields
				// above follow the same order.
				StringBuilder	b		= new StringBuilder("");
				b.Append(m_szUserAnswer1);
				b.Append(m_szUserAnswer2);
				b.Append(m_szUserAnswer3);
				b.Append(m_szUserPhrase);
					
				m_User.EncryptedData	= BBEngine.Encrypt( b.ToString() );
			}
			//	Set the custodian 1 info into the custodian structure if the custodian
			//		was selected.
			if( chkSetupCustodian.Checked )
			{
				// Both custodians are always written together, since choosing custodian setup
				// walks through both custodian pages before any Accept.
				m_Custodian.C1Question1			= m_nCustodian1Question1;
				m_Custodian.C1Question2			= m_nCustodian1Question2;
				m_Custodian.C1Question3			= m_nCustodian1Question3;
				m_Custodian.C1Answer1Length		= m_szCustodian1Answer1.Length;
				m_Custodian.C1Answer2Length		= m_szCustodian1Answer2.Length;
				m_Custodian.C1Answer3Length		= m_szCustodian1Answer3.Length;
				m_Custodian.C1PhraseLength		= m_szCustodian1Phrase.Length;

				// Same layout as the user's: three answers followed by the phrase, with each
				// part's length stored in its own field.
				StringBuilder	b				= new StringBuilder("");
				b.Append(m_szCustodian1Answer1);
				b.Append(m_szCustodian1Answer2);
				b.Append(m_szCustodian1Answer3);
				b.Append(m_szCustodian1Phrase);

				m_Custodian.C1EncryptedData		= BBEngine.Encrypt( b.ToString() );

				//	Set up custodian 2 info.
				m_Custodian.C2Question1			= m_nCustodian2Question1;
				// Custodian 2 gets its own questions, lengths and encrypted string, built the same
				// way.
				m_Custodian.C2Question2			= m_nCustodian2Question2;
				m_Custodian.C2Question3			= m_nCustodian2Question3;
				m_Custodian.C2Answer1Length		= m_szCustodian2Answer1.Length;
				m_Custodian.C2Answer2Length		= m_szCustodian2Answer2.Length;
				m_Custodian.C2Answer3Length		= m_szCustodian2Answer3.Length;
				m_Custodian.C2PhraseLength		= m_szCustodian2Phrase.Length;

				// A separate builder holds custodian 2's answers and phrase so nothing from
				// custodian 1's string carries over.
				StringBuilder	buffer			= new StringBuilder("");
				buffer.Append(m_szCustodian2Answer1);
				buffer.Append(m_szCustodian2Answer2);
				buffer.Append(m_szCustodian2Answer3);
				buffer.Append(m_szCustodian2Phrase);

				m_Custodian.C2EncryptedData		= BBEngine.Encrypt( buffer.ToString() );
			}

			//	Indicate we are okay to continue.
			DialogResult	= DialogResult.OK;
		}

		/// <summary>
		/// Steps back through the fixed page order: custodian 1 phrase and questions, custodian 2
		/// phrase and questions, user phrase and questions, then level. The current page's inputs
		/// are saved before it is left, so they reappear when the user comes forward again.
		/// </summary>
		private void Back()
		{
			//	What do we need to do to go back one panel.
			if( pnlNow == pnlLevel )
			{
				ShowPanel( pnlQuestions );
			}
			else if( pnlNow == pnlQuestions )
			{
				SaveQuestionsAndAnswers();

				ShowPanel( pnlPhrase );
			}
			else if( pnlNow == pnlPhrase )
			{
				SavePhrase();

				// Going back from the user phrase page returns to custodian 2's questions when
				// custodians were also chosen. Otherwise it returns to the setup panel when that
				// exists; with no setup panel, nothing happens, and ShowPanel shows Back disabled
				// there.
				if( eSetupType == eUser )
				{
					if( chkSetupCustodian.Checked == true )
					{
						eSetupType			= eCustodian2;

						ShowPanel( pnlQuestions );
					}
					else if( m_bShowSetupScreen != false )
					{
						ShowPanel( pnlSetup );
					}
				}
				else if( eSetupType == eCustodian2 )
				{
					// Going back from custodian 2's phrase switches the record first, so the
					// question panel loads custodian 1's saved values.
					eSetupType				= eCustodian1;

					ShowPanel( pnlQuestions );
				}
				else if( eSetupType == eCustodian1 )
				{
					if( m_bShowSetupScreen != false )
					{
						ShowPanel( pnlSetup );
					}
				}
			}
		}

		private void Cancel()
		{
			//	Indicate we are cancelling.
			DialogResult	= DialogResult.Cancel;
		}

		/// <summary>
		/// Moves forward one page. From the setup panel, custodian setup takes priority when both
		/// boxes are checked, so the custodian pages always come before the user pages.
		/// </summary>
		private void Next()
		{
			//	What do we need to do to advance one panel.
			if( pnlNow == pnlSetup )
			{
				// If neither box is checked, eSetupType stays unchanged; Next is shown disabled in
				// that state.
				if( chkSetupCustodian.Checked == true )
				{
					eSetupType					= eCustodian1;
				}
				else if( chkSetupUser.Checked == true )
				{
					eSetupType					= eUser;
				}

				ShowPanel(pnlPhrase);
			}
			else if( pnlNow == pnlPhrase )
			{
				SavePhrase();

				ShowPanel(pnlQuestions);
			}
			else if( pnlNow == pnlQuestions )
			{
				// Saving must happen before eSetupType changes, because SaveQuestionsAndAnswers
				// writes into the record named by eSetupType.
				if( eSetupType == eCustodian1 )
				{
					SaveQuestionsAndAnswers();

					eSetupType					= eCustodian2;

					ShowPanel(pnlPhrase);
				}
				else if( eSetupType == eCustodian2 )
				{
					// With the user box unchecked nothing happens here; in that case lbtn3 is
					// captioned Accept, so the click goes to Accept instead.
					if( chkSetupUser.Checked == true )
					{
						SaveQuestionsAndAnswers();

						eSetupType				= eUser;

						ShowPanel(pnlPhrase);
					}
				}
				else if( eSetupType == eUser )
				{
					// The user's questions are the last record page, so the level panel follows.
					SaveQuestionsAndAnswers();

					ShowPanel(pnlLevel);
				}
			}
		}

		/// <summary>
		/// Returns to the first page without clearing anything: the current page's inputs are saved
		/// first, so earlier entries show up again.
		/// </summary>
		private void StartOver()
		{
			//	Start over from scratch.
			//	Save anything we need to.
			if( pnlNow == pnlPhrase )
			{
				// Only the phrase and question panels hold typed inputs worth saving.
				SavePhrase();
			}
			else if( pnlNow == pnlQuestions )
			{
				SaveQuestionsAndAnswers();
			}

			//	Show the appropriate panel.
			if( m_bShowSetupScreen != false )
			{
				// With a setup panel, the user can change which records to set up before starting
				// again.
				ShowPanel(pnlSetup);
			}
			else
			{
				// Without a setup panel, exactly one box was checked in Load, so this picks that
				// record's first phrase page.
				if( chkSetupCustodian.Checked == true )
				{
					eSetupType				= eCustodian1;
				}
				else if( chkSetupUser.Checked == true )
				{
					eSetupType				= eUser;
				}

				ShowPanel(pnlPhrase);
			}
		}

		//
		//	pnlPhrase
		//
		private void GetPhrase()
		{
			// Loads the stored phrase for the current record into the text box; a record with no
			// phrase yet leaves whatever the field holds.
			switch( eSetupType )
			{
				case	eCustodian1:
					txtPhraseEnter.Text		= m_szCustodian1Phrase;
					break;
				case	eCustodian2:
					txtPhraseEnter.Text		= m_szCustodian2Phrase;
					break;
				case	eUser:
					txtPhraseEnter.Text		= m_szUserPhrase;
					break;
			}
		}

		/// <summary>
		/// Mirror of GetPhrase: copies the text box into the current record's phrase field.
		/// </summary>
		private void SavePhrase()
		{
			switch( eSetupType )
			{
				case	eCustodian1:
					m_szCustodian1Phrase	= txtPhraseEnter.Text;
					break;
				case	eCustodian2:
					m_szCustodian2Phrase	= txtPhraseEnter.Text;
					break;
				case	eUser:
					m_szUserPhrase			= txtPhraseEnter.Text;
					break;
			}
		}

		//
		//	pnlQuestions
		//
		private void GetQuestionsAndAnswers()
		{
			// Dispatches to the loader for the current record; each loader rebuilds all three
			// combos and then reselects the stored questions.
			switch( eSetupType )
			{
				case	eCustodian1:
					GetCustodian1QuestionsAndAnswers();
					break;
				case	eCustodian2:
					GetCustodian2QuestionsAndAnswers();
					break;
				case	eUser:
					GetUserQuestionsAndAnswers();
					break;
			}
		}

		/// <summary>
		/// Answers are set first; the combos are then cleared so that every Load call filters
		/// against empty selections before the stored questions are selected.
		/// </summary>
		private void GetCustodian1QuestionsAndAnswers()
		{
			txtAnswer1.Text					= m_szCustodian1Answer1;
			txtAnswer2.Text					= m_szCustodian1Answer2;
			txtAnswer3.Text					= m_szCustodian1Answer3;

			// Clearing all three before any reload means no leftover selection from another record
			// hides a question from these lists.
			comboQuestion1.Items.Clear();
			comboQuestion2.Items.Clear();
			comboQuestion3.Items.Clear();
			LoadComboQuestion1();
			LoadComboQuestion2();
			LoadComboQuestion3();

			// Stored numbers are turned back into texts because the combos are matched by text. A
			// number of 0 gives no match, and the combo stays unselected.
			SetComboQuestion1Selection(	GetQuestionText(m_nCustodian1Question1));
			SetComboQuestion2Selection(	GetQuestionText(m_nCustodian1Question2));
			SetComboQuestion3Selection(	GetQuestionText(m_nCustodian1Question3));
		}

		private void GetCustodian2QuestionsAndAnswers()
		{
			txtAnswer1.Text					= m_szCustodian2Answer1;
			txtAnswer2.Text					= m_szCustodian2Answer2;
			txtAnswer3.Text					= m_szCustodian2Answer3;

			comboQuestion1.Items.Clear();
			comboQuestion2.Items.Clear();
			comboQuestion3.Items.Clear();
			LoadComboQuestion1();
			LoadComboQuestion2();
			LoadComboQuestion3();

			SetComboQuestion1Selection(	GetQuestionText(m_nCustodian2Question1));
			SetComboQuestion2Selection(	GetQuestionText(m_nCustodian2Question2));
			SetComboQuestion3Selection(	GetQuestionText(m_nCustodian2Question3));
		}

		private void GetUserQuestionsAndAnswers()
		{
			txtAnswer1.Text					= m_szUserAnswer1;
			txtAnswer2.Text					= m_szUserAnswer2;
			txtAnswer3.Text					= m_szUserAnswer3;

			comboQuestion1.Items.Clear();
			comboQuestion2.Items.Clear();
			comboQuestion3.Items.Clear();
			LoadComboQuestion1();
			LoadComboQuestion2();
			LoadComboQuestion3();
			
			SetComboQuestion1Selection(	GetQuestionText(m_nUserQuestion1));
			SetComboQuestion2Selection(	GetQuestionText(m_nUserQuestion2));
			SetComboQuestion3Selection(	GetQuestionText(m_nUserQuestion3));
		}

		/// <summary>
		/// Writes the question panel into the record named by eSetupType, so callers must save
		/// before changing eSetupType.
		/// </summary>
		private void SaveQuestionsAndAnswers()
		{
			switch( eSetupType )
			{
				case	eCustodian1:
					SaveCustodian1QuestionsAndAnswers();
					break;
				case	eCustodian2:
					SaveCustodian2QuestionsAndAnswers();
					break;
				case	eUser:
					SaveUserQuestionsAndAnswers();
					break;
			}
		}

		/// <summary>
		/// Each question is stored as its 1-based list position, found from the combo's displayed
		/// text; an unmatched text is stored as 0.
		/// </summary>
		private void SaveCustodian1QuestionsAndAnswers()
		{
			m_nCustodian1Question1			= GetQuestionIndex(comboQuestion1.Text);
			m_szCustodian1Answer1			= txtAnswer1.Text;
			m_nCustodian1Question2			= GetQuestionIndex(comboQuestion2.Text);
			m_szCustodian1Answer2			= txtAnswer2.Text;
			m_nCustodian1Question3			= GetQuestionIndex(comboQuestion3.Text);
			m_szCustodian1Answer3			= txtAnswer3.Text;
		}

		private void SaveCustodian2QuestionsAndAnswers()
		{
			m_nCustodian2Question1			= GetQuestionIndex(comboQuestion1.Text);
			m_szCustodian2Answer1			= txtAnswer1.Text;
			m_nCustodian2Question2			= GetQuestionIndex(comboQuestion2.Text);
			m_szCustodian2Answer2			= txtAnswer2.Text;
			m_nCustodian2Question3			= GetQuestionIndex(comboQuestion3.Text);
			m_szCustodian2Answer3			= txtAnswer3.Text;
		}

		private void SaveUserQuestionsAndAnswers()
		{
			m_nUserQuestion1				= GetQuestionIndex(comboQuestion1.Text);
			m_szUserAnswer1					= txtAnswer1.Text;
			m_nUserQuestion2				= GetQuestionIndex(comboQuestion2.Text);
			m_szUserAnswer2					= txtAnswer2.Text;
			m_nUserQuestion3				= GetQuestionIndex(comboQuestion3.Text);
			m_szUserAnswer3					= txtAnswer3.Text;
		}

		/// <summary>
		/// Converts a 1-based question number to its text, for example 1 gives the first list
		/// entry. 0 or a negative number gives an empty string.
		/// </summary>
		private string GetQuestionText(int nQuestion)
		{
			// The guard rejects 0 and negatives, and the index subtracts one to turn the number
			// into a zero-based position.
			if( nQuestion > 0 && nQuestion <= (m_szQuestionList.Count + 1) )
			{
				return m_szQuestionList[nQuestion - 1];
			}

			return "";
		}

		/// <summary>
		/// Linear search by exact ordinal text match, returning position plus one so that 0 stays
		/// free for "not found".
		/// </summary>
		private int GetQuestionIndex(string szQuestion)
		{
			for( int i=0 ; i<m_szQuestionList.Count; i++ )
			{
				// String.Compare with no options is culture-sensitive and case-sensitive; the
				// texts compared here come from the same resource list.
				if( String.Compare( szQuestion, m_szQuestionList[i] ) == 0 )
				{
					return ( i + 1 );
				}
			}

			return 0;
		}

		/// <summary>
		/// Rebuilds combo 1 from the full list minus the questions now shown in combos 2 and 3, so
		/// one question cannot be picked twice. For example, with 20 questions and two already
		/// taken elsewhere, combo 1 gets 18 entries.
		/// </summary>
		private void LoadComboQuestion1()
		{
			comboQuestion1.Items.Clear();
			for( int i=0; i<m_szQuestionList.Count; i++ )
			{
				string	szQuestion		= m_szQuestionList[i];

				// Filtering uses the other combos' Text, so it reflects their current selections
				// at the moment of the call.
				if( String.Compare( comboQuestion2.Text, szQuestion ) != 0 && 
					String.Compare( comboQuestion3.Text, szQuestion ) != 0 )
				{
					comboQuestion1.Items.Add( szQuestion );
				}
			}
		}

		private void LoadComboQuestion2()
		{
			comboQuestion2.Items.Clear();
			for( int i=0; i<m_szQuestionList.Count; i++ )
			{
				string	szQuestion		= m_szQuestionList[i];

				if( String.Compare( comboQuestion1.Text, szQuestion ) != 0 && 
					String.Compare( comboQuestion3.Text, szQuestion ) != 0 )
				{
					comboQuestion2.Items.Add( szQuestion );
				}
			}
		}

		private void LoadComboQuestion3()
		{
			comboQuestion3.Items.Clear();
			for( int i=0; i<m_szQuestionList.Count; i++ )
			{
				string	szQuestion		= m_szQuestionList[i];

				if( String.Compare( comboQuestion1.Text, szQuestion ) != 0 && 
					String.Compare( comboQuestion2.Text, szQuestion ) != 0 )
				{
					comboQuestion3.Items.Add( szQuestion );
				}
			}
		}

		/// <summary>
		/// Clearing the items loses the selection, so the text is captured first and reselected
		/// afterwards. If that text is no longer offered, the combo stays unselected.
		/// </summary>
		private void ReloadComboQuestion1()
		{
			string	szQuestion1			= comboQuestion1.Text;

			LoadComboQuestion1();

			SetComboQuestion1Selection( szQuestion1 );
		}

		private void ReloadComboQuestion2()
		{
			string	szQuestion2			= comboQuestion2.Text;

			LoadComboQuestion2();

			SetComboQuestion2Selection( szQuestion2 );
		}

		private void ReloadComboQuestion3()
		{
			string	szQuestion3			= comboQuestion3.Text;

			LoadComboQuestion3();

			SetComboQuestion3Selection( szQuestion3 );
		}

		/// <summary>
		/// Selects by matching item text. It does nothing when no item matches, so an empty or
		/// excluded question leaves the selection as it was after the reload.
		/// </summary>
		private void SetComboQuestion1Selection(string szQuestion)
		{
			for( int i=0 ; i<comboQuestion1.Items.Count; i++ )
			{
				if( String.Compare( szQuestion, comboQuestion1.Items[i].ToString() ) == 0 )
				{
					comboQuestion1.SelectedItem	= comboQuestion1.Items[i];

					break;
				}
			}
		}

		private void SetComboQuestion2Selection(string szQuestion)
		{
			for( int i=0 ; i<comboQuestion2.Items.Count; i++ )
			{
				if( String.Compare( szQuestion, comboQuestion2.Items[i].ToString() ) == 0 )
				{
					comboQuestion2.SelectedItem	= comboQuestion2.Items[i];

					break;
				}
			}
		}

		private void SetComboQuestion3Selection(string szQuestion)
		{
			for( int i=0 ; i<comboQuestion3.Items.Count; i++ )
			{
				if( String.Compare( szQuestion, comboQuestion3.Items[i].ToString() ) == 0 )
				{
					comboQuestion3.SelectedItem	= comboQuestion3.Items[i];

					break;
				}
			}
		}

		/// <summary>
		/// Any change in combo 1 rebuilds combos 2 and 3 so they exclude the newly chosen question.
		/// It then rechecks the Next or Accept button and moves focus to the matching answer box.
		/// </summary>
		private void comboQuestion1_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// An event with no selection is always handled, so clearing a combo still refreshes
			// the others even when its skip flag is set.
			if( m_bHandleComboQuestion1SelectionChangeEvent == true || 
				comboQuestion1.SelectedIndex == -1 )
			{
				//	Things that need to happen when comboQuestion1's selection changes.

				//	Reload the other question combos.
				if( comboQuestion2.SelectedIndex > -1 )
				{
					// Only combos that have a selection get a skip flag. Their reload will
					// reselect an item, which fires an event that must not trigger a further
					// reload.
					m_bHandleComboQuestion2SelectionChangeEvent	= false;
				}
				if( comboQuestion3.SelectedIndex > -1 )
				{
					m_bHandleComboQuestion3SelectionChangeEvent	= false;
				}
				// The two reloads run in turn; each filters against the other combos' Text at the
				// time of its call.
				ReloadComboQuestion2();
				ReloadComboQuestion3();
				//	The continue button needs to watch out for these questions changing.
				pnlQuestionsSetDisablingButtons();
				//	Set focus to the associated answer1 text box.
				txtAnswer1.Focus();
			}
			else
			{
				// The skipped event re-arms the handler so the user's next real change is handled.
				m_bHandleComboQuestion1SelectionChangeEvent = true;
			}
		}

		/// <summary>
		/// Same scheme as combo 1, with combo 2's choice excluded from combos 1 and 3.
		/// </summary>
		private void comboQuestion2_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if( m_bHandleComboQuestion2SelectionChangeEvent == true || 
				comboQuestion2.SelectedIndex == -1 )
			{
				//	Things that need to happen when comboQuestion2's selection changes.

				//	Reload the other question combos.
				if( comboQuestion1.SelectedIndex > -1 )
				{
					m_bHandleComboQuestion1SelectionChangeEvent	= false;
				}
				if( comboQuestion3.SelectedIndex > -1 )
				{
					m_bHandleComboQuestion3SelectionChangeEvent	= false;
				}
				ReloadComboQuestion1();
				ReloadComboQuestion3();
				//	The continue button needs to watch out for these questions changing.
				pnlQuestionsSetDisablingButtons();
				//	Set focus to the associated answer2 text box.
				txtAnswer2.Focus();
			}
			else
			{
				m_bHandleComboQuestion2SelectionChangeEvent		= true;
			}
		}

		/// <summary>
		/// Same scheme as combo 1, with combo 3's choice excluded from combos 1 and 2.
		/// </summary>
		private void comboQuestion3_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if( m_bHandleComboQuestion3SelectionChangeEvent == true || 
				comboQuestion3.SelectedIndex == -1 )
			{
				//	Things that need to happen when comboQuestion3's selection changes.

				//	Reload the other question combos.
				if( comboQuestion1.SelectedIndex > -1 )
				{
					m_bHandleComboQuestion1SelectionChangeEvent	= false;
				}
				if( comboQuestion2.SelectedIndex > -1 )
				{
					m_bHandleComboQuestion2SelectionChangeEvent	= false;
				}
				ReloadComboQuestion1();
				ReloadComboQuestion2();
				//	The continue button needs to watch out for these questions changing.
				pnlQuestionsSetDisablingButtons();
				//	Set focus to the associated answer3 text box.
				txtAnswer3.Focus();
			}
			else
			{
				m_bHandleComboQuestion3SelectionChangeEvent		= true;
			}
		}

		//
		//	pnlLevel
		//
		private void radioEncryption128_CheckedChanged(object sender, System.EventArgs e)
		{
			// Either radio changing rechecks whether Accept can be enabled.
			pnlEncryptionSetDisablingButtons();
		}

		private void radioEncryptionAES256_CheckedChanged(object sender, System.EventArgs e)
		{
			pnlEncryptionSetDisablingButtons();
		}

		/// <summary>
		/// Accept on the level panel is enabled once either level radio is checked; both unchecked
		/// happens when the stored level was neither 1 nor 3.
		/// </summary>
		private void pnlEncryptionSetDisablingButtons()
		{
			if( radioLevelAES128.Checked == false && radioLevelAES256.Checked == false )
			{
				lbtnShow(lbtn3, eAccept, eDisabled, new System.Drawing.Point(0));
			}
			else
			{
				lbtnShow(lbtn3, eAccept, eNormal, new System.Drawing.Point(0));
			}
		}

		//
		//	pnlPhrase
		//
		private void txtPhraseEnter_TextChanged(object sender, System.EventArgs e)
		{
			pnlPhraseSetDisablingButtons();
		}

		/// <summary>
		/// The phrase page's button is always Next. It is enabled at 16 or more characters, so 15
		/// characters leave it disabled and 16 enable it.
		/// </summary>
		private void pnlPhraseSetDisablingButtons()
		{
			//	Set the continue button enabled only if the phrase has at least
			//		16 characters.
			if( txtPhraseEnter.TextLength >= 16 )
			{
				// Passing Point(0) keeps the button where it is; only its caption, state and font
				// are updated.
				lbtnShow(lbtn3, eNext, eNormal, new System.Drawing.Point(0));
			}
			else
			{
				lbtnShow(lbtn3, eNext, eDisabled, new System.Drawing.Point(0));
			}
		}

		//
		//	pnlQuestions
		//
		private void txtAnswer1_TextChanged(object sender, System.EventArgs e)
		{
			pnlQuestionsSetDisablingButtons();
		}

		private void txtAnswer2_TextChanged(object sender, System.EventArgs e)
		{
			pnlQuestionsSetDisablingButtons();
		}

		private void txtAnswer3_TextChanged(object sender, System.EventArgs e)
		{
			pnlQuestionsSetDisablingButtons();
		}

		private void pnlQuestionsSetDisablingButtons()
		{
			//	Set the continue, or accept based on the setup type, button disabled if, 
			//		one or more of the required edit boxes is empty.
			//	Set the continue, or accept based on the setup type, button enabled if 
			//		all of the required edit boxes are not empty.
			if( comboQuestion1.SelectedIndex > -1 && 
				comboQuestion2.SelectedIndex > -1 && 
				comboQuestion3.SelectedIndex > -1 && 
				txtAnswer1.TextLength != 0 && 
				txtAnswer2.TextLength != 0 && 
				txtAnswer3.TextLength != 0 )
			{
				// The custodian 2 questions page ends the flow when no user setup follows, so the
				// button becomes Accept there; every other question page shows Next.
				if( eSetupType == eCustodian2 && chkSetupUser.Checked == false )
				{
					lbtnShow(lbtn3, eAccept, eNormal, new System.Drawing.Point(0));
				}
				else
				{
					lbtnShow(lbtn3, eNext, eNormal, new System.Drawing.Point(0));
				}
			}
			else
			{
				if( eSetupType == eCustodian2 && chkSetupUser.Checked == false )
				{
					lbtnShow(lbtn3, eAccept, eDisabled, new System.Drawing.Point(0));
				}
				else
				{
					lbtnShow(lbtn3, eNext, eDisabled, new System.Drawing.Point(0));
				}
			}
		}

		//
		//	pnlSetup
		//
		private void chkSetupCustodian_CheckStateChanged(object sender, System.EventArgs e)
		{
			pnlSetupSetDisablingButtons();
		}

		private void chkSetupUser_CheckStateChanged(object sender, System.EventArgs e)
		{
			pnlSetupSetDisablingButtons();
		}

		/// <summary>
		/// The setup page can continue once at least one record type is chosen.
		/// </summary>
		private void pnlSetupSetDisablingButtons()
		{
			//	Set the continue button disabled if both the user and custodian checkboxes
			//		are not checked.
			//	Set the continue button enabled if one or more of the user and custodian
			//		checkboxes are checked.
			if( chkSetupCustodian.Checked == false && chkSetupUser.Checked == false )
			{
				// Caption stays Next in both cases; only the grey or black state changes.
				lbtnShow(lbtn3, eNext, eDisabled, new System.Drawing.Point(0));
			}
			else
			{
				lbtnShow(lbtn3, eNext, eNormal, new System.Drawing.Point(0));
			}
		}

		//
		//	Panel management functions.
		//
		private void HideAllPanels()
		{
			pnlLevel.Hide();
			pnlPhrase.Hide();
			pnlQuestions.Hide();
			pnlSetup.Hide();
		}

		/// <summary>
		/// Swaps the visible panel and rebuilds the title, the title font, and the three buttons
		/// for the new panel. It then loads stored values, so eSetupType must be set before calling
		/// it.
		/// </summary>
		private void ShowPanel(Panel pnlShow)
		{
			ResourceLoader  resources = ResourceLoader.GetInstance();

			// A null panel is ignored and leaves the current panel on screen.
			if( pnlShow != null )
			{
				//	Hide the panel at the current location if there is one.
				if( pnlNow != null )
				{
					// Only the previous panel is hidden, which is enough because only one panel is
					// ever shown at a time.
					pnlNow.Hide();
				}
				//	Set the current panel.
				pnlNow							= pnlShow;
				//	Hide all buttons.
				lbtnHideAll();

				// The font is picked by panel and record, so it must be set after pnlNow changes
				// and before the title text is set.
				SetPanelTitleFont(pnlShow);

				//	Show the panel and it's buttons.
				if( pnlShow == pnlLevel )
				{
					// The level panel always offers Start Over and Back; Accept depends on the
					// radios.
					lblTitle.Text				= resources.LoadString("ENCR0008");

					lbtnShow(lbtn1, eStartOver, eNormal, new System.Drawing.Point(0));
					lbtnShow(lbtn2, eBack, eNormal, new System.Drawing.Point(0));
					pnlEncryptionSetDisablingButtons();

					pnlShow.Show();
					//	Leave focus as it is.

				}
				else if( pnlShow == pnlPhrase )
				{
					// The title names the record whose phrase is being entered.
					switch( eSetupType )
					{
						case eCustodian1:
							lblTitle.Text		= resources.LoadString("ENCR0002");
							break;
						case eCustodian2:
							lblTitle.Text		= resources.LoadString("ENCR0003");
							break;
						case eUser:
							lblTitle.Text		= resources.LoadString("ENCR0004");
							break;
					}
					// With a setup panel, every phrase page can go back or start over.
					if( m_bShowSetupScreen != false )
					{
						lbtnShow(lbtn1, eStartOver, eNormal, new System.Drawing.Point(0));
						lbtnShow(lbtn2, eBack, eNormal, new System.Drawing.Point(0));
						pnlPhraseSetDisablingButtons();
					}
					else
					{
						// Without a setup panel, the first phrase page has nothing before it: it
						// shows Cancel and a disabled Back. Custodian 2's phrase page can still go
						// back to custodian 1.
						if( eSetupType == eCustodian2 )
						{
							lbtnShow(lbtn1, eStartOver, eNormal, new System.Drawing.Point(0));
						}
						else
						{
							lbtnShow(lbtn1, eCancel, eNormal, new System.Drawing.Point(0));
						}
						// The first half of this test is always true in this branch; the result
						// depends only on whether this is custodian 2's page.
						if( m_bShowSetupScreen == false && eSetupType != eCustodian2 )
						{
							lbtnShow(lbtn2, eBack, eDisabled, new System.Drawing.Point(0));
						}
						else
						{
							lbtnShow(lbtn2, eBack, eNormal, new System.Drawing.Point(0));
						}
						pnlPhraseSetDisablingButtons();
					}

					// Loading the stored phrase fires TextChanged when the text differs, which
					// re-evaluates lbtn3 against the loaded text.
					GetPhrase();

					// Focus is set after Show, since a hidden control cannot take focus.
					pnlShow.Show();
					//	We have default or loaded values.
					//	See what is provided and set the focus properly.
					txtPhraseEnter.Focus();

				}
				else if( pnlShow == pnlQuestions )
				{
					// The title names the record whose questions are being entered.
					switch( eSetupType )
					{
						case eCustodian1:
							lblTitle.Text		= resources.LoadString("ENCR0005");
							break;
						case eCustodian2:
							lblTitle.Text		= resources.LoadString("ENCR0006");
							break;
						case eUser:
							lblTitle.Text		= resources.LoadString("ENCR0007");
							break;
					}
					
					// The button check runs again from the combo and answer change events raised
					// while the stored values load.
					lbtnShow(lbtn1, eStartOver, eNormal, new System.Drawing.Point(0));
					lbtnShow(lbtn2, eBack, eNormal, new System.Drawing.Point(0));
					pnlQuestionsSetDisablingButtons();

					// Loading happens before Show so the panel appears already filled.
					GetQuestionsAndAnswers();

					pnlShow.Show();
					//	We have default or loaded values.
					//	See what is provided and set the focus properly.
					if( comboQuestion1.SelectedIndex == -1 )
					{
						// With no stored first question, combo 1 defaults to the first list entry.
						// If that entry is taken by another combo, nothing is selected.
						SetComboQuestion1Selection( m_szQuestionList[0] );
					}
					comboQuestion1.Focus();

				}
				else if( pnlShow == pnlSetup )
				{
					// Back is disabled because the setup panel is always the first page.
					lblTitle.Text				= resources.LoadString("ENCR0001");
					
					// Cancel is offered here; it closes the dialog without writing anything to the
					// caller's objects.
					lbtnShow(lbtn1, eCancel, eNormal, new System.Drawing.Point(0));
					lbtnShow(lbtn2, eBack, eDisabled, new System.Drawing.Point(0));
					pnlSetupSetDisablingButtons();

					pnlShow.Show();
					//	Leave focus on the continue button, lbtn3.

				}
			}
		}

		/// <summary>
		/// Picks a smaller title size for some language, panel and record combinations. nPoint
		/// stays 0 when no change applies, and then the original title font is restored.
		/// </summary>
		private void SetPanelTitleFont(Panel panel)
		{
		    int		nPoint		= 0;
		    
		    // The low byte of a language ID is its primary language, so 0x0409 and 0x0809 both
		    // give 0x09 and follow the English branch.
		    int		nLangID		= CMainClass.GetInstance().nLangID & 0xFF;
		    
		    switch( nLangID )
		    {
				// For Japanese the method returns before the restore step, so the title keeps
				// whatever font it had.
				case	0x0011://	Japanese.
						//	No changes
						return;
				case	0x0009://	English.
						if( panel == pnlQuestions )
						{
							switch( eSetupType )
							{
								case eCustodian1:
								case eCustodian2:
									//	7.5pt
				                	nPoint		= 10;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						break;
				case	0x0013://	Dutch.
						if( panel == pnlPhrase )
						{
							switch( eSetupType )
							{
								case eCustodian1:
								case eCustodian2:
									//	7.5pt
				                	nPoint		= 10;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						else if( panel == pnlQuestions )
						{
							switch( eSetupType )
							{
								case eUser:
									//	6.75pt
				                	nPoint		= 9;
									break;
								case eCustodian1:
								case eCustodian2:
									//	6pt
				                	nPoint		= 8;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						break;
				case	0x000C://	French.
						if( panel == pnlPhrase )
						{
							switch( eSetupType )
							{
								case eUser:
									//	8.25pt
				                	nPoint		= 11;
									break;
								case eCustodian1:
								case eCustodian2:
									//	6.75pt
				                	nPoint		= 9;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						else if( panel == pnlQuestions )
						{
							switch( eSetupType )
							{
								case eUser:
									//	7.5pt
				                	nPoint		= 10;
									break;
								case eCustodian1:
								case eCustodian2:
									//	6.75pt
				                	nPoint		= 9;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						break;
				case	0x0007://	German.
						if( panel == pnlPhrase )
						{
							switch( eSetupType )
							{
								case eCustodian1:
								case eCustodian2:
									//	7.5pt
				                	nPoint		= 10;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						else if( panel == pnlQuestions )
						{
							switch( eSetupType )
							{
								case eUser:
									//	6.75pt
				                	nPoint		= 9;
									break;
								case eCustodian1:
								case eCustodian2:
									//	6.75pt
				                	nPoint		= 9;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						else if( panel == pnlLevel )
						{
							//	8.25
		                	nPoint		= 11;
						}
						break;
				case	0x0010://	Italian.
						if( panel == pnlPhrase )
						{
							switch( eSetupType )
							{
								case eCustodian1:
								case eCustodian2:
									//	7.5pt
				                	nPoint		= 10;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						else if( panel == pnlQuestions )
						{
							switch( eSetupType )
							{
								case eUser:
									//	6.75pt
				                	nPoint		= 9;
									break;
								case eCustodian1:
								case eCustodian2:
									//	6pt
				                	nPoint		= 8;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						break;
				case	0x000A://	Spanish.
						if( panel == pnlPhrase )
						{
							switch( eSetupType )
							{
								case eUser:
									//	7.5pt
				                	nPoint		= 10;
									break;
								case eCustodian1:
								case eCustodian2:
									//	6.75pt
				                	nPoint		= 9;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						else if( panel == pnlQuestions )
						{
							switch( eSetupType )
							{
								case eUser:
									//	8.25pt
				                	nPoint		= 11;
									break;
								case eCustodian1:
								case eCustodian2:
									//	7.5pt
				                	nPoint		= 10;
									break;
								default:
									//	Just leave it where it is.
									break;
							}
						}
						break;
			    default:
					//	Just leave it where it is.
					break;
		    }

		    // A positive size builds a new font with the original's name, style, unit and charset,
		    // and only the size changed; for example, 10 gives a size-10 copy of the saved font.
		    if( nPoint > 0 )
		    {
				Single	fPointSize				= (Single)nPoint;
				// The font is only replaced when the size differs, which avoids a needless font
				// swap and relayout on every panel change.
				if( (double)lblTitle.Font.Size != (double)fPointSize )
				{
					Font newFont			= new System.Drawing.Font(
												fontTitleOriginal.Name, 
												fPointSize,
												fontTitleOriginal.Style, 
												fontTitleOriginal.Unit,
												fontTitleOriginal.GdiCharSet,
												fontTitleOriginal.GdiVerticalFont);
					if( (double)lblTitle.Font.Size != (double)newFont.Size )
					{
						lblTitle.Font		= newFont;
					}
				}
		    }
		    else
		    {
				// No language rule applied, so the title goes back to the font saved in Load.
				if( (double)lblTitle.Font.Size != (double)fontTitleOriginal.Size )
				{
					lblTitle.Font			= fontTitleOriginal;
				}
		    }
		}

		/// <summary>
		/// Routes a button's action type to its handler; eNull or an unknown type does nothing.
		/// </summary>
		private void lbtnClick(int nWhich)
		{
			switch( nWhich )
			{
				case	eAccept:
						Accept();
						break;
				case	eBack:
						Back();
						break;
				case	eCancel:
						Cancel();
						break;
				case	eNext:
						Next();
						break;
				case	eStartOver:
						StartOver();
						break;
			}
		}

		private void lbtnHideAll()
		{
			lbtn1.Hide();
			lbtn2.Hide();
			lbtn3.Hide();
		}

		/// <summary>
		/// Sets up a button in one call: optional location, caption for the action, state, and
		/// language-specific font. It shows the button last, after all properties are set.
		/// </summary>
		private void lbtnShow(Label lbtn, int iType, int iState, System.Drawing.Point pntLocation)
		{
			//	Set only the location, text, state, and language if they are provided.
			//	Indication of wanting it not used is basically that.
			if( pntLocation != new System.Drawing.Point(0) )
			{
				if( lbtn.Location != pntLocation )
				{
					lbtn.Location				= pntLocation;
				}
			}
			// eNull leaves the caption unchanged; the text is only written when it differs, which
			// avoids needless redraws.
			if( iType != eNull )
			{
				if( String.Compare( lbtn.Text, lbtnGetText(iType) ) != 0 )
				{
					lbtn.Text					= lbtnGetText(iType);
				}
			}

			// The state is set before the font, and the font size depends on the action type
			// passed in, not on the caption already present.
			lbtnSetState(lbtn, iState);
			lbtnSetOtherLanguageFonts(lbtn, iType);

			lbtn.Show();
		}

		/// <summary>
		/// Sets the button font size by language and action: 10 by default, 11 for Japanese, and
		/// smaller sizes for Start Over and for German Accept, whose captions are wider.
		/// </summary>
		private void lbtnSetOtherLanguageFonts(Label lbtn, int iType)
		{
		    // This default applies to every language that reaches the end of the switch, including
		    // languages not listed.
		    int		nPoint		= 10;
		    
		    int		nLangID		= CMainClass.GetInstance().nLangID & 0xFF;
		    
		    switch( nLangID )
		    {
				// English returns early, so English buttons keep the size they already have, which
				// is the designer size unless it was changed before.
				case	0x0009://	English.
						//	No changes
						return;
				case	0x0011://	Japanese.
				        nPoint		= 11;
						break;
				// Dutch, French and Spanish share one rule: Start Over drops to 8 and every other
				// button uses 10.
				case	0x0013://	Dutch.
				case	0x000C://	French.
				case	0x000A://	Spanish.
						if( iType == eStartOver )
						{
				        	nPoint		= 8;
						}
						break;
				// German uses 9 for Accept and 8 for Start Over; other German buttons use 10.
				case	0x0007://	German.
						if( iType == eAccept )
						{
				        	nPoint		= 9;
						}
						else if( iType == eStartOver )
						{
				        	nPoint		= 8;
						}
						break;
			    default:
			    	//	Just leave default alone.
					break;
		    }

			Single	fPointSize				= (Single)nPoint;
		    
			lbtnSetFontPointSize(lbtn, fPointSize);
		}

		/// <summary>
		/// The new font copies the hidden lbtnNormal template's face and style with the new size,
		/// so each button keeps the template's look.
		/// </summary>
		private void lbtnSetFontPointSize(Label lbtn, Single fPointSize)
		{
			if( (double)lbtn.Font.Size != (double)fPointSize )
			{
				// The template is read here but never changed, so it stays the source for every
				// button font.
				Font	fontTemp			= lbtnNormal.Font;
				Font	newFont				= new System.Drawing.Font(
											fontTemp.Name, 
											fPointSize,
											fontTemp.Style, 
											fontTemp.Unit,
											fontTemp.GdiCharSet,
											fontTemp.GdiVerticalFont);
				if( (double)lbtn.Font.Size != (double)newFont.Size )
				{
					lbtn.Font			= newFont;
				}
			}
		}

		/// <summary>
		/// Writes a state as colour plus image. Disabled is grey with the normal image, clicked is
		/// black with the pressed image, and normal is black with the normal image. Nothing is
		/// written when the state already matches.
		/// </summary>
		private void lbtnSetState(Label lbtn, int iState)
		{
			if( lbtnGetState(lbtn) != iState )
			{
				// Disabled keeps the normal image and only greys the caption.
				if( iState == eDisabled )
				{
					lbtn.ForeColor		= colorDisabled;
				}
				else
				{
					lbtn.ForeColor		= colorNormal;

					// The early return keeps the pressed image from being replaced by the normal
					// image below.
					if( iState == eClicked )
					{
						lbtn.Image		= lbtnClck.Image;

						return;
					}
				}
				lbtn.Image				= lbtnNormal.Image;
			}
		}

		/// <summary>
		/// Reads the state back from colour and image. Images are compared by reference, so this
		/// works because lbtnSetState always assigns the template labels' own image objects.
		/// </summary>
		private int lbtnGetState(Label lbtn)
		{
			if( lbtn.ForeColor == colorDisabled )
			{
				return( eDisabled );
			}
			else if( lbtn.ForeColor == colorNormal )
			{
				// Any other colour or image gives eNull, which makes lbtnSetState write the
				// requested state in full.
				if( lbtn.Image == lbtnClck.Image )
				{
					return( eClicked );
				}
				else if( lbtn.Image == lbtnNormal.Image )
				{
					return( eNormal );
				}
			}

			return( eNull );
		}

		/// <summary>
		/// Maps an action to its localized caption; unknown actions give an empty caption.
		/// </summary>
		private string lbtnGetText(int iType)
		{
			ResourceLoader  resources = ResourceLoader.GetInstance();

			switch( iType )
			{
				case eAccept:
						return( resources.LoadString("BUTN0001") );
				case eBack:
						return( resources.LoadString("BUTN0003") );
				case eCancel:
						return( resources.LoadString("BUTN0008") );
				case eNext:
						return( resources.LoadString("BUTN0014") );
				case eStartOver:
						return( resources.LoadString("BUTN0023") );
				default:
						return( "" );
			}
		}

		/// <summary>
		/// Reverse of lbtnGetText. A released button's action is found from its current caption,
		/// checked in a fixed order, with eNull when nothing matches.
		/// </summary>
		private int lbtnGetType(string szText)
		{
			ResourceLoader  resources = ResourceLoader.GetInstance();

			if( String.Compare( szText, resources.LoadString("BUTN0001")) == 0 )
			{
				return( eAccept );
			}
			else if( String.Compare( szText, resources.LoadString("BUTN0003")) == 0 )
			{
				return( eBack );
			}
			else if( String.Compare( szText, resources.LoadString("BUTN0008")) == 0 )
			{
				return( eCancel );
			}
			else if( String.Compare( szText, resources.LoadString("BUTN0014")) == 0 )
			{
				return( eNext );
			}
			else if( String.Compare( szText, resources.LoadString("BUTN0023")) == 0 )
			{
				return( eStartOver );
			}
			else
			{
				return( eNull );
			}

		}

		/// <summary>
		/// Pressing an enabled button shows the pressed image; disabled buttons ignore presses.
		/// </summary>
		private void lbtn_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Label	label		= (Label)sender;

			// The disabled check is what keeps a greyed button from acting, since these are plain
			// labels with no Enabled handling.
			if( lbtnGetState(label) != eDisabled )
			{
				lbtnSetState(label, eClicked);
			}
		}

		/// <summary>
		/// The action runs on release, not on press, and only if the pointer is still over the
		/// button.
		/// </summary>
		private void lbtn_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Label		label	= (Label)sender;

			if( lbtnGetState(label) != eDisabled )
			{
				// The normal image comes back on any release, even one outside the button.
				lbtnSetState(label, eNormal);

				int		x, y;

				x				= e.X;
				y				= e.Y;

				// Mouse coordinates are relative to the label, so the test is its own bounds,
				// edges included. Releasing after dragging off the button cancels the click.
				if( (x >= 0 && x <= label.Size.Width) && 
					(y >= 0 && y <= label.Size.Height) )
				{
					// Works through the caption, so changing a caption text in resources changes
					// the action found only if both directions use the same key.
					lbtnClick( lbtnGetType( label.Text ) );
				}
			}
		}

		/// <summary>
		/// Form and title presses and moves are handed to the base dialog's handlers; the title
		/// uses the same handlers, so it behaves like the form background.
		/// </summary>
		private void EncryptionManager_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.BBDialog_MouseDown(sender, e);
		}

		private void EncryptionManager_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			base.BBDialog_MouseMove(sender, e);
		}
	}
}
