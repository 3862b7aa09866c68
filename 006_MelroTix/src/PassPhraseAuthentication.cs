/*
 * Asks the user to type a passphrase again and accepts it only if it matches the one given to the
 * constructor. The OK button stays disabled until the text box holds a character. On OK, a
 * mismatch shows a message, keeps the dialog open and empties the box for another try. A match
 * closes the dialog with OK. Load sets the background image and size and loads all visible text
 * from resources.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TALDARENControls;
using GalmeNia;

namespace MelroTix
{
	/// <summary>
	/// Summary description for PassPhraseAuthentication.
	/// </summary>
	public class PassPhraseAuthentication : BBDialog
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.TextBox txtPassPhrase;
		private TALDARENButton btnOK;
		private TALDARENButton btnCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The passphrase the typed text must equal. It is set once by the constructor.
		/// </summary>
		private String			m_passPhrase;

		public PassPhraseAuthentication( String passPhrase )
		{
			m_passPhrase = passPhrase;
			InitializeComponent();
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PassPhraseAuthentication));
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblDesc = new System.Windows.Forms.Label();
			this.txtPassPhrase = new System.Windows.Forms.TextBox();
			this.btnOK = new TALDARENControls.TALDARENButton();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Name = "lblTitle";
			// 
			// lblDesc
			// 
			resources.ApplyResources(this.lblDesc, "lblDesc");
			this.lblDesc.BackColor = System.Drawing.Color.Transparent;
			this.lblDesc.ForeColor = System.Drawing.Color.Navy;
			this.lblDesc.Name = "lblDesc";
			// 
			// txtPassPhrase
			// 
			resources.ApplyResources(this.txtPassPhrase, "txtPassPhrase");
			this.txtPassPhrase.Name = "txtPassPhrase";
			this.txtPassPhrase.TextChanged += new System.EventHandler(this.txtPassPhrase_TextChanged);
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.DesignModeResourceFile = "";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.WantShadow = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.DesignModeResourceFile = "";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			// 
			// PassPhraseAuthentication
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtPassPhrase);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "PassPhraseAuthentication";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PassPhraseAuthentication_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PassPhraseAuthentication_MouseDown);
			this.Load += new System.EventHandler(this.PassPhraseAuthentication_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void PassPhraseAuthentication_Load(object sender, System.EventArgs e)
		{
			// Setup the windows background
			CMainClass mainClass = CMainClass.GetInstance();
			ResourceLoader rl = ResourceLoader.GetInstance();
			BackgroundImage = rl.LoadBitmap( "BounceBack.BBControlCenter.Dialog.Standard332x228.Add.Background" );

			RuntimeEnvironment RunEnv = RuntimeEnvironment.GetInstance();
			// With custom scaling the whole form is scaled by the loader's factor. Otherwise the
			// form takes the background bitmap's exact size.
			if( RunEnv.IsCustomScaling() )
			{
				SizeF sizeFactor = rl.GetScalingFactor();
				Scale( sizeFactor );
			}
			else
			{	
				Width = BackgroundImage.Width;
				Height = BackgroundImage.Height;
			}

			lblTitle.Text = rl.LoadString( "ENCR0050" );	// "Passphrase Confirmation"
			lblDesc.Text = rl.LoadString( "ENCR0051");	// "Please re-enter your passphrase to confirm.";

			// OK starts disabled. txtPassPhrase_TextChanged enables it only while the box holds at
			// least one character.
			btnOK.Enabled = false;
			btnOK.Text = rl.LoadString( "BUTN0016" );		//	"&OK"
			btnCancel.Text = rl.LoadString( "BUTN0008" );	//	"Cancel"
		}

		private void PassPhraseAuthentication_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Mouse handling is passed on to the base dialog's handlers, together with
			// PassPhraseAuthentication_MouseMove.
			BBDialog_MouseDown( sender, e );
		}

		private void PassPhraseAuthentication_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			BBDialog_MouseMove( sender, e );
		}

		private void txtPassPhrase_TextChanged(object sender, System.EventArgs e)
		{
			if( txtPassPhrase.TextLength > 0 )
			{
				btnOK.Enabled = true;
			}
			else
			{
				btnOK.Enabled = false;
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// The comparison is case-sensitive, so "Abc" and "abc" do not match. On a match
			// nothing is done here, and btnOK's DialogResult of OK closes the dialog.
			if( String.Compare( m_passPhrase, txtPassPhrase.Text, false /*=Ignorecase*/ ) != 0 )
			{
				ResourceLoader rl = ResourceLoader.GetInstance();
				MessageBox.Show( rl.LoadString( "ENCR0052" ),  // "The entered encryption passphrases do not match."
					rl.LoadUntranslatedString( "BAPP0001" ),	// "BounceBack"
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				// Resetting DialogResult to None cancels the close that the OK button's
				// DialogResult would cause. The dialog then stays up with an empty, focused box.
				DialogResult = DialogResult.None;
				txtPassPhrase.Text = String.Empty;
				txtPassPhrase.Focus();
			}
		}
	}
}
