using System;
using System.Text;
using System.Windows.Forms;

namespace MelroTix
{
	/// <summary>
	/// Asks for the user's password before a backup of a secured install (CBackupProcess's
	/// BASE_UnlockSecurity). OK closes it only when the password is the one kept in the registry
	/// (Settings\Setup UserCode); Cancel gives up the backup.
	/// </summary>
	public class PasswordPrompt : Form
	{
		private Label lblPassword;
		private TextBox txtPassword;
		private Button btnOK;
		private Button btnCancel;

		public PasswordPrompt()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblPassword = new Label();
			this.txtPassword = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			this.lblPassword.Location = new System.Drawing.Point(12, 12);
			this.lblPassword.Size = new System.Drawing.Size(260, 16);
			this.lblPassword.Text = "Enter your password:";

			this.txtPassword.Location = new System.Drawing.Point(12, 32);
			this.txtPassword.Size = new System.Drawing.Size(260, 20);
			this.txtPassword.PasswordChar = '*';

			this.btnOK.Location = new System.Drawing.Point(116, 64);
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			this.btnCancel.Location = new System.Drawing.Point(197, 64);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(284, 99);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = GalmeNia.ResourceLoader.GetInstance().LoadUntranslatedString("BAPP0001");
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			StringBuilder sbUser = new StringBuilder();

			if (CUtil.GetInstance().GetUserPassword(sbUser) && sbUser.ToString() == txtPassword.Text)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			else
			{
				MessageBox.Show(this, "The password is not correct.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				txtPassword.Clear();
				txtPassword.Focus();
			}
		}
	}
}
