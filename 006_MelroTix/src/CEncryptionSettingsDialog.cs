using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Resources;
using GalmeNia;

namespace MelroTix
{
	#region AutoRestoreMachinesDialog

	public partial class EncryptionSettingsDialog : BBDialog
	{
		/// <summary>
		/// Created in Load and sized to the form. OnPaint draws its image, and SetBoundsCore treats
		/// null as not loaded yet, so it skips clamping and grip movement until then.
		/// </summary>
		private AsymmetricalBackground m_asymmBkg;

		private Color m_gripColor;
		/// <summary>
		/// SetBoundsCore shifts this by each size change, so it keeps its distance from the
		/// bottom-right corner.
		/// </summary>
		private Rectangle m_gripBounds;

		private bool m_mouseInGrip;
		private bool m_mouseDown;
		private bool m_mouseDownInGrip;
		private bool m_mouseClick;
		/// <summary>
		/// Client-area point of the last mouse press. MouseMove measures the drag from it, and
		/// MouseUp resets it to (0,0).
		/// </summary>
		private Point m_mouseDownPoint;
		private Point m_mouseLastPoint;
		private bool m_maximized;
		private Rectangle m_rubberBandBounds;

		private System.Windows.Forms.ToolTip m_toolTip1;
		/// <summary>
		/// The twenty questions in load order. Position i is stored in the user settings as number
		/// i+1, and 0 means no match was found.
		/// </summary>
		private System.Collections.Specialized.StringCollection m_szQuestionList;
		
		/// <summary>
		/// Set while the code itself changes combo selections, so the SelectedIndexChanged handlers
		/// neither write question numbers nor reload the other combos.
		/// </summary>
		private bool m_suppressEvents;
		/// <summary>
		/// True when a passphrase set up earlier is checked rather than a new one set up. It picks
		/// the path taken in Load, UpdateOkButton and btnOK_Click.
		/// </summary>
		private bool m_bAutoRestore;
		private bool m_bForgotMode;
		private string[] m_szHints;				// the answers and the passphrase, while "I forgot" asks for the answers
		private CEncryptionUser m_savedUser;	// the user's settings as they were before "I forgot"
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Panel pnlPhrases;
		private Label lblPhraseEnter;
		private Label lblPhraseDesc;
		private TextBox txtPhraseEnter;
		private Label lblQuestion1;
		private ComboBox comboQuestion1;
		private TextBox txtAnswer1;
		private Label lblQuestion2;
		private ComboBox comboQuestion2;
		private TextBox txtAnswer2;
		private Label lblQuestion3;
		private ComboBox comboQuestion3;
		private TextBox txtAnswer3;
		private Label lblEncryptionSettings;
		private TALDARENControls.TALDARENButton btnOK;
		private TALDARENControls.TALDARENButton btnHelp;
		private TALDARENControls.TALDARENButton btnCancel;
		private TextBox txtPhraseConfirm;
		private Label lblPhrase;
		private TALDARENControls.TALDARENButton btnIForgot;
		private Label lblPhraseConfirm;

		public EncryptionSettingsDialog( bool bAutoRestore )
		{
		
			InitializeComponent();

			// Set styles to double buffer.
			this.SetStyle(ControlStyles.UserPaint, true); 
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
			this.SetStyle(ControlStyles.DoubleBuffer, true); 
			this.SetStyle(ControlStyles.ResizeRedraw, true); 
			
			m_bAutoRestore = bAutoRestore;

			btnIForgot.Enabled = this.HasPasswordHints();
			btnIForgot.Visible = true;

			// Starts fully transparent when Fader.WantFading returns true, otherwise fully opaque.
			if( Fader.WantFading() )
				this.Opacity = 0;
			else
				this.Opacity = 1;
		}

		/// <summary>
		/// Set-up form of the dialog. btnIForgot keeps the state the designer gave it.
		/// </summary>
		public EncryptionSettingsDialog()
		{
			InitializeComponent();

			// Set styles to double buffer.
			this.SetStyle(ControlStyles.UserPaint, true); 
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
			this.SetStyle(ControlStyles.DoubleBuffer, true); 
			this.SetStyle(ControlStyles.ResizeRedraw, true); 
			
			m_bAutoRestore = false;

			if( Fader.WantFading() )
				this.Opacity = 0;
			else
				this.Opacity = 1;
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
		/// <summary>
		/// Draws only the background image, at the background's own size, and the controls paint
		/// themselves. This needs m_asymmBkg, which Load creates.
		/// </summary>
		protected override void OnPaint(PaintEventArgs args)
		{
			args.Graphics.DrawImage( m_asymmBkg.GetImage(), 0, 0, m_asymmBkg.GetWidth(), m_asymmBkg.GetHeight() );
		}
		/// <summary>
		/// Keeps the form at or above MinimumSize once loaded and moves the grip by the size
		/// change. For example, widening from 400 to 420 moves the grip 20 pixels right.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified spec)
		{
			if( m_asymmBkg != null )
			{
				if( width < this.MinimumSize.Width )
					width = this.MinimumSize.Width;
			
				if( height < this.MinimumSize.Height )
					height = this.MinimumSize.Height;

				// Computed before the base call, while Width and Height still hold the old size.
				int iOffsetX = width - this.Width;
				int iOffsetY = height - this.Height;

				m_gripBounds.Offset(iOffsetX, iOffsetY);
			}

			base.SetBoundsCore(x, y, width, height, spec);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptionSettingsDialog));
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.btnOK = new TALDARENControls.TALDARENButton();
			this.lblPhraseEnter = new System.Windows.Forms.Label();
			this.lblPhraseDesc = new System.Windows.Forms.Label();
			this.txtPhraseEnter = new System.Windows.Forms.TextBox();
			this.lblQuestion1 = new System.Windows.Forms.Label();
			this.comboQuestion1 = new System.Windows.Forms.ComboBox();
			this.txtAnswer1 = new System.Windows.Forms.TextBox();
			this.lblQuestion2 = new System.Windows.Forms.Label();
			this.comboQuestion2 = new System.Windows.Forms.ComboBox();
			this.txtAnswer2 = new System.Windows.Forms.TextBox();
			this.lblQuestion3 = new System.Windows.Forms.Label();
			this.comboQuestion3 = new System.Windows.Forms.ComboBox();
			this.txtAnswer3 = new System.Windows.Forms.TextBox();
			this.pnlPhrases = new System.Windows.Forms.Panel();
			this.lblEncryptionSettings = new System.Windows.Forms.Label();
			this.btnHelp = new TALDARENControls.TALDARENButton();
			this.txtPhraseConfirm = new System.Windows.Forms.TextBox();
			this.lblPhrase = new System.Windows.Forms.Label();
			this.lblPhraseConfirm = new System.Windows.Forms.Label();
			this.btnIForgot = new TALDARENControls.TALDARENButton();
			this.pnlPhrases.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.BottomMargin = 0F;
			this.btnCancel.DesignModeResourceFile = "";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.LeftMargin = 0F;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnCancel.RightMargin = 0F;
			this.btnCancel.TopMargin = 0F;
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.BottomMargin = 0F;
			this.btnOK.DesignModeResourceFile = "";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.LeftMargin = 0F;
			this.btnOK.Name = "btnOK";
			this.btnOK.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnOK.RightMargin = 0F;
			this.btnOK.TopMargin = 0F;
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.WantShadow = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblPhraseEnter
			// 
			this.lblPhraseEnter.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblPhraseEnter, "lblPhraseEnter");
			this.lblPhraseEnter.ForeColor = System.Drawing.Color.Navy;
			this.lblPhraseEnter.Name = "lblPhraseEnter";
			// 
			// lblPhraseDesc
			// 
			this.lblPhraseDesc.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblPhraseDesc, "lblPhraseDesc");
			this.lblPhraseDesc.ForeColor = System.Drawing.Color.Navy;
			this.lblPhraseDesc.Name = "lblPhraseDesc";
			// 
			// txtPhraseEnter
			// 
			resources.ApplyResources(this.txtPhraseEnter, "txtPhraseEnter");
			this.txtPhraseEnter.HideSelection = false;
			this.txtPhraseEnter.Name = "txtPhraseEnter";
			this.txtPhraseEnter.TextChanged += new System.EventHandler(this.txtPhraseEnter_TextChanged);
			this.txtPhraseEnter.Click += new System.EventHandler(this.txtPhraseEnter_Click);
			// 
			// lblQuestion1
			// 
			this.lblQuestion1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblQuestion1, "lblQuestion1");
			this.lblQuestion1.ForeColor = System.Drawing.Color.Navy;
			this.lblQuestion1.Name = "lblQuestion1";
			// 
			// comboQuestion1
			// 
			this.comboQuestion1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboQuestion1, "comboQuestion1");
			this.comboQuestion1.FormattingEnabled = true;
			this.comboQuestion1.Name = "comboQuestion1";
			this.comboQuestion1.SelectedIndexChanged += new System.EventHandler(this.comboQuestion1_SelectedIndexChanged);
			this.comboQuestion1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboQuestion1_KeyDown);
			// 
			// txtAnswer1
			// 
			resources.ApplyResources(this.txtAnswer1, "txtAnswer1");
			this.txtAnswer1.Name = "txtAnswer1";
			this.txtAnswer1.TextChanged += new System.EventHandler(this.txtAnswer1_TextChanged);
			// 
			// lblQuestion2
			// 
			this.lblQuestion2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblQuestion2, "lblQuestion2");
			this.lblQuestion2.ForeColor = System.Drawing.Color.Navy;
			this.lblQuestion2.Name = "lblQuestion2";
			// 
			// comboQuestion2
			// 
			this.comboQuestion2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboQuestion2, "comboQuestion2");
			this.comboQuestion2.FormattingEnabled = true;
			this.comboQuestion2.Name = "comboQuestion2";
			this.comboQuestion2.SelectedIndexChanged += new System.EventHandler(this.comboQuestion2_SelectedIndexChanged);
			this.comboQuestion2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboQuestion2_KeyDown);
			// 
			// txtAnswer2
			// 
			resources.ApplyResources(this.txtAnswer2, "txtAnswer2");
			this.txtAnswer2.Name = "txtAnswer2";
			this.txtAnswer2.TextChanged += new System.EventHandler(this.txtAnswer2_TextChanged);
			// 
			// lblQuestion3
			// 
			this.lblQuestion3.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblQuestion3, "lblQuestion3");
			this.lblQuestion3.ForeColor = System.Drawing.Color.Navy;
			this.lblQuestion3.Name = "lblQuestion3";
			// 
			// comboQuestion3
			// 
			this.comboQuestion3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboQuestion3, "comboQuestion3");
			this.comboQuestion3.FormattingEnabled = true;
			this.comboQuestion3.Name = "comboQuestion3";
			this.comboQuestion3.SelectedIndexChanged += new System.EventHandler(this.comboQuestion3_SelectedIndexChanged);
			this.comboQuestion3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboQuestion3_KeyDown);
			// 
			// txtAnswer3
			// 
			resources.ApplyResources(this.txtAnswer3, "txtAnswer3");
			this.txtAnswer3.Name = "txtAnswer3";
			this.txtAnswer3.TextChanged += new System.EventHandler(this.txtAnswer3_TextChanged);
			// 
			// pnlPhrases
			// 
			this.pnlPhrases.BackColor = System.Drawing.Color.Transparent;
			this.pnlPhrases.Controls.Add(this.lblQuestion1);
			this.pnlPhrases.Controls.Add(this.comboQuestion1);
			this.pnlPhrases.Controls.Add(this.txtAnswer1);
			this.pnlPhrases.Controls.Add(this.lblQuestion2);
			this.pnlPhrases.Controls.Add(this.comboQuestion2);
			this.pnlPhrases.Controls.Add(this.txtAnswer2);
			this.pnlPhrases.Controls.Add(this.lblQuestion3);
			this.pnlPhrases.Controls.Add(this.comboQuestion3);
			this.pnlPhrases.Controls.Add(this.txtAnswer3);
			resources.ApplyResources(this.pnlPhrases, "pnlPhrases");
			this.pnlPhrases.Name = "pnlPhrases";
			// 
			// lblEncryptionSettings
			// 
			this.lblEncryptionSettings.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblEncryptionSettings, "lblEncryptionSettings");
			this.lblEncryptionSettings.ForeColor = System.Drawing.Color.White;
			this.lblEncryptionSettings.Name = "lblEncryptionSettings";
			// 
			// btnHelp
			// 
			this.btnHelp.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.btnHelp, "btnHelp");
			this.btnHelp.BottomMargin = 0F;
			this.btnHelp.DesignModeResourceFile = "";
			this.btnHelp.LeftMargin = 0F;
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.ResourceName = "BounceBack.BBControlCenter.Region.Help";
			this.btnHelp.RightMargin = 0F;
			this.btnHelp.TopMargin = 0F;
			this.btnHelp.UseVisualStyleBackColor = false;
			this.btnHelp.WantShadow = false;
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// txtPhraseConfirm
			// 
			resources.ApplyResources(this.txtPhraseConfirm, "txtPhraseConfirm");
			this.txtPhraseConfirm.HideSelection = false;
			this.txtPhraseConfirm.Name = "txtPhraseConfirm";
			this.txtPhraseConfirm.TextChanged += new System.EventHandler(this.txtPhraseConfirm_TextChanged);
			// 
			// lblPhrase
			// 
			this.lblPhrase.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblPhrase, "lblPhrase");
			this.lblPhrase.ForeColor = System.Drawing.Color.Navy;
			this.lblPhrase.Name = "lblPhrase";
			// 
			// lblPhraseConfirm
			// 
			this.lblPhraseConfirm.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblPhraseConfirm, "lblPhraseConfirm");
			this.lblPhraseConfirm.ForeColor = System.Drawing.Color.Navy;
			this.lblPhraseConfirm.Name = "lblPhraseConfirm";
			// 
			// btnIForgot
			// 
			this.btnIForgot.BackColor = System.Drawing.Color.Transparent;
			this.btnIForgot.BottomMargin = 0F;
			this.btnIForgot.DesignModeResourceFile = "0";
			resources.ApplyResources(this.btnIForgot, "btnIForgot");
			this.btnIForgot.LeftMargin = 0F;
			this.btnIForgot.Name = "btnIForgot";
			this.btnIForgot.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnIForgot.RightMargin = 0F;
			this.btnIForgot.TopMargin = 0F;
			this.btnIForgot.UseVisualStyleBackColor = false;
			this.btnIForgot.WantShadow = false;
			this.btnIForgot.Click += new System.EventHandler(this.btnIForgot_Click);
			// 
			// $this
			// 
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.btnIForgot);
			this.Controls.Add(this.lblPhraseConfirm);
			this.Controls.Add(this.lblPhrase);
			this.Controls.Add(this.txtPhraseConfirm);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.lblEncryptionSettings);
			this.Controls.Add(this.txtPhraseEnter);
			this.Controls.Add(this.lblPhraseDesc);
			this.Controls.Add(this.lblPhraseEnter);
			this.Controls.Add(this.pnlPhrases);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = false;
			this.Name = "EncryptionSettingsDialog";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.EncryptionSettingsDialog_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.EncryptionSettingsDialog_MouseUp);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.EncryptionSettingsDialog_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.EncryptionSettingsDialog_MouseMove);
			this.pnlPhrases.ResumeLayout(false);
			this.pnlPhrases.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		
		/// <summary>
		/// Loads twenty question strings by key, then fills the combos; with nothing selected yet,
		/// each combo gets the whole list. Setting the selections fires SelectedIndexChanged.
		/// Unless m_suppressEvents is set, that writes question numbers to the user and narrows the
		/// other combos.
		/// </summary>
		private void InitQuestions()
		{
			ResourceLoader pLoader;

			pLoader = ResourceLoader.GetInstance();
			m_szQuestionList = new StringCollection();

			m_szQuestionList.Add(pLoader.LoadString("ENCR0022"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0023"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0024"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0025"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0026"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0027"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0028"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0029"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0030"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0031"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0032"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0033"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0034"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0035"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0036"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0037"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0038"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0039"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0040"));
			m_szQuestionList.Add(pLoader.LoadString("ENCR0041"));

			LoadComboQuestion1();
			LoadComboQuestion2();
			LoadComboQuestion3();

			comboQuestion1.SelectedItem = comboQuestion1.Items[0];			
			comboQuestion2.SelectedItem = comboQuestion1.Items[1];
			comboQuestion3.SelectedItem = comboQuestion1.Items[1];
		}

		/// <summary>
		/// In restore mode OK is always enabled. Otherwise the panel is shown, but its questions,
		/// its answers and OK are enabled only while both passphrase boxes hold text.
		/// </summary>
		private void UpdateOkButton()
		{
			if( m_bAutoRestore )
			{
				btnOK.Enabled = true;
			}
			else if( txtPhraseEnter.TextLength > 0 && txtPhraseConfirm.TextLength > 0 )
			{
				pnlPhrases.Show();

				comboQuestion1.Enabled = true;
				txtAnswer1.Enabled = true;
				comboQuestion2.Enabled = true;
				txtAnswer2.Enabled = true;
				comboQuestion3.Enabled = true;
				txtAnswer3.Enabled = true;
				btnOK.Enabled = true;
			}
			else
			{
				pnlPhrases.Show();

				comboQuestion1.Enabled = false;
				txtAnswer1.Enabled = false;
				comboQuestion2.Enabled = false;
				txtAnswer2.Enabled = false;
				comboQuestion3.Enabled = false;
				txtAnswer3.Enabled = false;
				btnOK.Enabled = false;
			}
		}
		/// <summary>
		/// Linear search with String.Compare, which is case-sensitive and culture-sensitive. Text
		/// equal to the third list entry gives 2, and empty or unmatched text gives -1, which
		/// callers store as 1-based numbers 3 and 0.
		/// </summary>
		private int GetMasterIndex( ComboBox comboQuestion )
		{
			int Count = m_szQuestionList.Count;
			int nMasterIndex;
			string szString;
			int i;

			nMasterIndex = -1;

			for( i = 0; i < Count; i++ )
			{
				szString = m_szQuestionList[i];
				if( String.Compare( comboQuestion.Text, szString ) == 0 )
				{
					nMasterIndex = i;
					break;
				}
			}

			return nMasterIndex;
		}

		/// <summary>
		/// Rebuilds the list from the master list minus whatever combos 2 and 3 show, so no
		/// question can be picked twice. Clearing the items drops the current selection, and
		/// ReloadComboQuestion1 restores it.
		/// </summary>
		private void LoadComboQuestion1()
		{
			int Count = m_szQuestionList.Count;
			string szString;
			int i;

			comboQuestion1.Items.Clear();

			for( i = 0; i < Count; i++ )
			{
				szString = m_szQuestionList[i];
				if( String.Compare( comboQuestion2.Text, szString ) != 0 &&
					String.Compare( comboQuestion3.Text, szString ) != 0 )
				{
					comboQuestion1.Items.Add( szString );
				}
			}
			
		}
		private void LoadComboQuestion2()
		{
			int Count = m_szQuestionList.Count;
			string szString;
			int i;

			comboQuestion2.Items.Clear();

			for( i = 0; i < Count; i++ )
			{
				szString = m_szQuestionList[i];
				if( String.Compare( comboQuestion1.Text, szString ) != 0 &&
					String.Compare( comboQuestion3.Text, szString ) != 0 )
				{
					comboQuestion2.Items.Add( szString );
				}
			}
			
		}
		private void LoadComboQuestion3()
		{
			int Count = m_szQuestionList.Count;
			string szString;
			int i;

			comboQuestion3.Items.Clear();

			for( i = 0; i < Count; i++ )
			{
				szString = m_szQuestionList[i];
				if( String.Compare( comboQuestion1.Text, szString ) != 0 &&
					String.Compare( comboQuestion2.Text, szString ) != 0 )
				{
					comboQuestion3.Items.Add( szString );
				}
			}
		}
		/// <summary>
		/// Keeps the current text across the rebuild and selects it again. If that text is no
		/// longer listed, the combo is left with no selection.
		/// </summary>
		private void ReloadComboQuestion1()
		{
			string szTemp;

			szTemp = comboQuestion1.Text;
			LoadComboQuestion1();
			SetComboQuestion1Selection( szTemp );
		}
		private void ReloadComboQuestion2()
		{
			string szTemp;

			szTemp = comboQuestion2.Text;
			LoadComboQuestion2();
			SetComboQuestion2Selection( szTemp );
		}
		private void ReloadComboQuestion3()
		{
			string szTemp;

			szTemp = comboQuestion3.Text;
			LoadComboQuestion3();
			SetComboQuestion3Selection( szTemp );
		}
		/// <summary>
		/// Selects the first item whose text equals szQuestion. If nothing matches, the selection
		/// is left as it is.
		/// </summary>
		private void SetComboQuestion1Selection( string szQuestion )
		{
			int Count = comboQuestion1.Items.Count;
			String szString;
			int i;

			for( i = 0; i < Count; i++ )
			{
				szString = comboQuestion1.Items[i].ToString();
				if( String.Compare( szQuestion, szString ) == 0 )
				{
					comboQuestion1.SelectedItem = comboQuestion1.Items[i];
					break;
				}
			}
		}
		private void SetComboQuestion2Selection( string szQuestion )
		{
			int Count = comboQuestion2.Items.Count;
			String szString;
			int i;

			for( i = 0; i < Count; i++ )
			{
				szString = comboQuestion2.Items[i].ToString();
				if( String.Compare( szQuestion, szString ) == 0 )
				{
					comboQuestion2.SelectedItem = comboQuestion2.Items[i];
					break;
				}
			}
		}
		private void SetComboQuestion3Selection( string szQuestion )
		{
			int Count = comboQuestion3.Items.Count;
			String szString;
			int i;

			for( i = 0; i < Count; i++ )
			{
				szString = comboQuestion3.Items[i].ToString();
				if( String.Compare( szQuestion, szString ) == 0 )
				{
					comboQuestion3.SelectedItem = comboQuestion3.Items[i];
					break;
				}
			}
		}

		/// <summary>
		/// Stores the picked question's 1-based number, then rebuilds the other two combos. Without
		/// m_suppressEvents, their rebuild would fire their own handlers, which would reload this
		/// combo in turn.
		/// </summary>
		private void comboQuestion1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( !m_suppressEvents )
			{
				CEncryptionUser pUser = CMainClass.GetInstance().pEncryptionUser;

				pUser.Question1 = GetMasterIndex(comboQuestion1) + 1;

				m_suppressEvents = true;
				ReloadComboQuestion2();
				ReloadComboQuestion3();
				m_suppressEvents = false;

				UpdateOkButton();
			}
		}

		private void comboQuestion2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( !m_suppressEvents )
			{
				CEncryptionUser pUser = CMainClass.GetInstance().pEncryptionUser;

				pUser.Question2 = GetMasterIndex(comboQuestion2) + 1;

				m_suppressEvents = true;
				ReloadComboQuestion1();
				ReloadComboQuestion3();
				m_suppressEvents = false;

				UpdateOkButton();
			}		
		}

		private void comboQuestion3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if( !m_suppressEvents )
			{
				CEncryptionUser pUser = CMainClass.GetInstance().pEncryptionUser;

				pUser.Question3 = GetMasterIndex(comboQuestion3) + 1;

				m_suppressEvents = true;
				ReloadComboQuestion1();
				ReloadComboQuestion2();
				m_suppressEvents = false;

				UpdateOkButton();
			}		
		}

		/// <summary>
		/// Opens the list on a key press when it is closed.
		/// </summary>
		private void comboQuestion1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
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

		/// <summary>
		/// The length goes at once into the shared user. GetStoredHints depends on these lengths,
		/// so btnIForgot_Click copies the user before any answers are typed.
		/// </summary>
		private void txtAnswer1_TextChanged(object sender, System.EventArgs e)
		{
			CEncryptionUser pUser = CMainClass.GetInstance().pEncryptionUser;
			pUser.Answer1Length = txtAnswer1.TextLength;
			UpdateOkButton();
		}

		private void txtAnswer2_TextChanged(object sender, System.EventArgs e)
		{
			CEncryptionUser pUser = CMainClass.GetInstance().pEncryptionUser;
			pUser.Answer2Length = txtAnswer2.TextLength;
			UpdateOkButton();
		}

		private void txtAnswer3_TextChanged(object sender, System.EventArgs e)
		{
			CEncryptionUser pUser = CMainClass.GetInstance().pEncryptionUser;
			pUser.Answer3Length = txtAnswer3.TextLength;
			UpdateOkButton();
		}

		private void txtPhraseEnter_TextChanged(object sender, EventArgs e)
		{
			CEncryptionUser pUser = CMainClass.GetInstance().pEncryptionUser;
			pUser.PhraseLength = txtPhraseEnter.TextLength;
			UpdateOkButton();
		}

		/// <summary>
		/// The confirmation's length is not stored. It only decides whether OK is enabled.
		/// </summary>
		private void txtPhraseConfirm_TextChanged(object sender, EventArgs e)
		{
			UpdateOkButton();
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			CHelp dlgHelp;

			dlgHelp = new CHelp();
			dlgHelp.ShowHelp( this, HELP_ENUM.HELP_SETTINGS_WIZARD );
		}

		/// <summary>
		/// Moves the form by the pointer's offset from the press point. For example, pressing at
		/// (10,10) and moving to (15,12) shifts the window 5 right and 2 down.
		/// </summary>
		private void EncryptionSettingsDialog_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( m_mouseDown )
			{
				Point NewLocation = new Point( 0, 0 );
				int iDelta_X = e.X - m_mouseDownPoint.X;
				int iDelta_Y = e.Y - m_mouseDownPoint.Y;
				NewLocation.Offset( DesktopLocation.X + iDelta_X, DesktopLocation.Y + iDelta_Y );
				this.SetDesktopLocation( NewLocation.X, NewLocation.Y );
			}
		}

		private void EncryptionSettingsDialog_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_mouseDownPoint.X = e.X;
			m_mouseDownPoint.Y = e.Y;
			m_mouseLastPoint.X = e.X;
			m_mouseLastPoint.Y = e.Y;
			m_mouseDown = true;
		}

		private void EncryptionSettingsDialog_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_mouseDown = false;

			m_mouseDownPoint.X = 0;
			m_mouseDownPoint.Y = 0;
			m_mouseLastPoint.X = 0;
			m_mouseLastPoint.Y = 0;
		}

		private void txtPhraseEnter_Click(object sender, EventArgs e)
		{

		}

		private void EncryptionSettingsDialog_Load(object sender, System.EventArgs e)
		{
			ResourceLoader pLoader = ResourceLoader.GetInstance();

			// Scale, then shape the window to the background the resizable dialogs share.
			this.Scale( pLoader.GetScalingFactor() );
			// The background is sized to the already scaled form. The region it returns clips the
			// borderless window to the background's shape.
			m_asymmBkg = new AsymmetricalBackground( "BounceBack.BBControlCenter.Dialog.ResizableDialogs.Background" );
			m_asymmBkg.SetSize( this.Size );
			this.Region = m_asymmBkg.GetRegion();

			this.Text						= pLoader.LoadUntranslatedString("BAPP0001");
			lblEncryptionSettings.Text		= pLoader.LoadString("ENCR0004");
			lblPhrase.Text					= pLoader.LoadString("ENCR0013");
			lblPhraseEnter.Text				= pLoader.LoadString("ENCR0014");
			lblPhraseDesc.Text				= pLoader.LoadString("ENCR0015");
			lblPhraseConfirm.Text			= pLoader.LoadString("ENCR0050");
			lblQuestion1.Text				= pLoader.LoadString("ENCR0016");
			lblQuestion2.Text				= pLoader.LoadString("ENCR0017");
			lblQuestion3.Text				= pLoader.LoadString("ENCR0018");
			btnOK.Text						= pLoader.LoadString("BUTN0016");
			btnCancel.Text					= pLoader.LoadString("BUTN0008");
			btnIForgot.Text					= pLoader.LoadString("BUTN0011");

			m_toolTip1 = new ToolTip();
			m_toolTip1.ShowAlways = true;
			m_toolTip1.SetToolTip( txtPhraseConfirm, pLoader.LoadString("ENCR0051") );

			if( m_bAutoRestore )
			{
				// Restoring: the passphrase set up before is asked for, once; "I forgot" asks the
				// questions chosen then. The user's settings stay as they are.
				m_suppressEvents = true;
				// Suppressed so the initial selections do not overwrite the question numbers
				// stored for this user.
				InitQuestions();
				m_suppressEvents = false;

				lblPhraseConfirm.Visible = false;
				txtPhraseConfirm.Visible = false;
				pnlPhrases.Hide();
			}
			else
			{
				// Setting up: the passphrase twice, and three questions with their answers.
				InitQuestions();
			}

			// In restore mode this enables OK at once. In set-up mode, OK and the panel's controls
			// wait for both passphrase boxes.
			UpdateOkButton();
			txtPhraseEnter.Focus();

			BBDialog_Load(sender, e);
		}

		/// <summary>
		/// btnOK carries DialogResult.OK, so each path that must keep the dialog open sets
		/// DialogResult.None. Returning without doing so closes the dialog with OK.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ResourceLoader pLoader = ResourceLoader.GetInstance();
			CMainClass pMainClass = CMainClass.GetInstance();
			CEncryptionUser pUser = pMainClass.pEncryptionUser;

			if( m_bForgotMode )
			{
				// The answers given at set-up bring the passphrase back into its box; OK then
				// goes on with it.
				if( String.Compare( txtAnswer1.Text, m_szHints[0] ) == 0 &&
					String.Compare( txtAnswer2.Text, m_szHints[1] ) == 0 &&
					String.Compare( txtAnswer3.Text, m_szHints[2] ) == 0 )
				{
					// Restores the snapshot, undoing the answer lengths that typing wrote into the
					// shared user.
					pUser.Copy( m_savedUser );
					m_bForgotMode = false;
					pnlPhrases.Hide();
					txtPhraseEnter.Enabled = true;
					txtPhraseEnter.Text = m_szHints[3];
					txtPhraseEnter.Focus();
				}
				else
				{
					txtAnswer1.Text = String.Empty;
					txtAnswer2.Text = String.Empty;
					txtAnswer3.Text = String.Empty;
					txtAnswer1.Focus();
				}
				// The dialog stays open in both cases. After a match, the next OK goes through the
				// restore check with the recovered passphrase.
				DialogResult = DialogResult.None;
				return;
			}

			if( m_bAutoRestore )
			{
				// The passphrase must be the one set up before.
				if( String.Compare( txtPhraseEnter.Text, GetStoredHints()[3] ) != 0 )
				{
					MessageBox.Show( pLoader.LoadString("ENCR0052"), pLoader.LoadUntranslatedString("BAPP0001"),
						MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
					DialogResult = DialogResult.None;
					txtPhraseEnter.Text = String.Empty;
					txtPhraseEnter.Focus();
				}
				return;
			}

			// Setting up: both entries of the passphrase must agree.
			if( String.Compare( txtPhraseEnter.Text, txtPhraseConfirm.Text ) != 0 )
			{
				MessageBox.Show( pLoader.LoadString("ENCR0052"), pLoader.LoadUntranslatedString("BAPP0001"),
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				DialogResult = DialogResult.None;
				txtPhraseConfirm.Text = String.Empty;
				txtPhraseConfirm.Focus();
				return;
			}

			// The user's key is made once. The answers and the passphrase are kept encrypted in
			// one string, which their lengths divide again; the questions are kept by number.
			CBBEngine cbb = new CBBEngine( pMainClass.nMajor, pMainClass.nLangID, pMainClass.bUserAdmin );
			// A key is made only when none exists: 64 random non-zero bytes passed through
			// EncryptByte. An existing key is kept, so setting up again does not replace it.
			if( pUser.Key.Length <= 0 )
			{
				byte[] buffer = new byte[64];
				new System.Security.Cryptography.RNGCryptoServiceProvider().GetNonZeroBytes( buffer );
				pUser.Key = cbb.EncryptByte( buffer );
			}
			pUser.Question1		= GetMasterIndex( comboQuestion1 ) + 1;
			pUser.Question2		= GetMasterIndex( comboQuestion2 ) + 1;
			pUser.Question3		= GetMasterIndex( comboQuestion3 ) + 1;
			pUser.Answer1Length	= txtAnswer1.TextLength;
			pUser.Answer2Length	= txtAnswer2.TextLength;
			pUser.Answer3Length	= txtAnswer3.TextLength;
			pUser.PhraseLength	= txtPhraseEnter.TextLength;
			// For example, answers "red", "Rome" and "Spot" with phrase "secret" give
			// "redRomeSpotsecret", with lengths 3, 4, 4 and 6 stored so it can be cut apart again.
			pUser.EncryptedData	= cbb.Encrypt( txtAnswer1.Text + txtAnswer2.Text + txtAnswer3.Text + txtPhraseEnter.Text );

			try
			{
				// A registry error is handed to CErrors. The dialog still closes with OK, since
				// DialogResult is left unchanged.
				pMainClass.FlushEncryptionInfo();
			}
			catch( stRegError ex )
			{
				new CErrors().HandleRegistryError( ex );
			}
		}

		private void btnIForgot_Click(object sender, System.EventArgs e)
		{
			CEncryptionUser pUser = CMainClass.GetInstance().pEncryptionUser;

			// Keep what was set up: the answers and passphrase to compare with, and the settings,
			// which typing the answers changes.
			m_szHints = GetStoredHints();
			m_savedUser = new CEncryptionUser();
			m_savedUser.Copy( pUser );
			m_bForgotMode = true;

			// The questions are the ones chosen at set-up; only the answers are typed.
			m_suppressEvents = true;
			// Stored numbers are 1-based. A number outside 1..Count leaves its combo unchanged,
			// and selecting under suppression keeps the numbers from being rewritten.
			int[] questions = new int[] { pUser.Question1, pUser.Question2, pUser.Question3 };
			if( questions[0] > 0 && questions[0] <= m_szQuestionList.Count ) SetComboQuestion1Selection( m_szQuestionList[questions[0] - 1] );
			if( questions[1] > 0 && questions[1] <= m_szQuestionList.Count ) SetComboQuestion2Selection( m_szQuestionList[questions[1] - 1] );
			if( questions[2] > 0 && questions[2] <= m_szQuestionList.Count ) SetComboQuestion3Selection( m_szQuestionList[questions[2] - 1] );
			m_suppressEvents = false;

			comboQuestion1.Enabled = false;
			comboQuestion2.Enabled = false;
			comboQuestion3.Enabled = false;
			txtAnswer1.Text = String.Empty;
			txtAnswer2.Text = String.Empty;
			txtAnswer3.Text = String.Empty;
			txtAnswer1.Enabled = true;
			txtAnswer2.Enabled = true;
			txtAnswer3.Enabled = true;
			// The passphrase box is emptied and locked. btnOK_Click fills it back in once the
			// answers match.
			txtPhraseEnter.Text = String.Empty;
			txtPhraseEnter.Enabled = false;
			pnlPhrases.Show();
			// Disabled so the snapshot is taken only once per dialog.
			btnIForgot.Enabled = false;
			txtAnswer1.Focus();
		}

		// GetStoredHints - The user's three answers and passphrase, decrypted and divided by
		// their lengths.
		private string[] GetStoredHints()
		{
			CMainClass pMainClass = CMainClass.GetInstance();
			CEncryptionUser pUser = pMainClass.pEncryptionUser;
			CBBEngine cbb = new CBBEngine( pMainClass.nMajor, pMainClass.nLangID, pMainClass.bUserAdmin );
			string szQAString = cbb.Decrypt( pUser.EncryptedData );

			// Cuts the decrypted string by the stored lengths. With lengths 3, 4 and 4, the
			// answers are characters 0-2, 3-6 and 7-10, and the passphrase is everything from 11
			// onward.
			int nAnswers = pUser.Answer1Length + pUser.Answer2Length + pUser.Answer3Length;
			return new string[] {
				szQAString.Substring( 0, pUser.Answer1Length ),
				szQAString.Substring( pUser.Answer1Length, pUser.Answer2Length ),
				szQAString.Substring( pUser.Answer1Length + pUser.Answer2Length, pUser.Answer3Length ),
				szQAString.Substring( nAnswers ) };
		}
		/// <summary>
		/// Decrypts the stored string and cuts it the same way GetStoredHints does. It returns true
		/// only when all three answers are non-empty; the passphrase part does not count.
		/// </summary>
		private bool HasPasswordHints()
		{
			CEncryptionUser pUser;
			CMainClass pMainClass;
			string szQAString;
			bool bHasHints = false;
			string szAnswer1;
			string szAnswer2;
			string szAnswer3;

			pMainClass = CMainClass.GetInstance();
			// Read first, so the lengths and encrypted data describe what is stored rather than
			// any edits still in memory.
			pMainClass.ReadRegisteredEncryptionInfo();
			pUser = pMainClass.pEncryptionUser;
			CBBEngine cbb = new CBBEngine( pMainClass.nMajor, pMainClass.nLangID, pMainClass.bUserAdmin ); 
			szQAString = cbb.Decrypt(pUser.EncryptedData);

			// Loads the password hints
			string szPhrase = szQAString.Substring( (pUser.Answer1Length + pUser.Answer2Length + pUser.Answer3Length));
			szAnswer1 = szQAString.Substring( 0, pUser.Answer1Length);			
			szAnswer2 = szQAString.Substring( (pUser.Answer1Length), (pUser.Answer2Length));
			szAnswer3 = szQAString.Substring( (pUser.Answer1Length + pUser.Answer2Length), (pUser.Answer3Length));
			if( szAnswer1 != null && szAnswer1.Length > 0 &&
				szAnswer2 != null && szAnswer2.Length > 0 &&
				szAnswer3 != null && szAnswer3.Length > 0 )
			{
				bHasHints = true;
			}

			return (bHasHints);
		}
	}

	#endregion AutoRestoreMachinesDialog

	#region EditValue Class

	/// <summary>
	/// Read-only pair of display text and integer value, both set once by the constructor.
	/// </summary>
	public class timeSchedule
	{
		private string _DisplayText;
		private int _Value;

		public timeSchedule(string DisplayText, int Value)
		{
			_DisplayText = DisplayText;
			_Value = Value;
		}

		public string DisplayText
		{
			get {return _DisplayText;}
		}

		public int Value
		{
			get {return _Value;}
		}
	}

	#endregion EditValue Class
}
