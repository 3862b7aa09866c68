using System;
using System.Text;
using System.Windows.Forms;

namespace MelroTix
{
	/// <summary>
	/// Asks for the user's password before a backup of a secured install (CBackupProcess's
	/// BASE_UnlockSecurity) and before the security wizard changes a device's password
	/// (PasswordSelection). OK closes it only when the password is the one kept in the registry
	/// (Settings\Setup UserCode); Cancel gives up.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordPrompt));
			this.lblPassword = new Label();
			this.txtPassword = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();

			resources.ApplyResources(this.lblPassword, "lblPassword");
			this.lblPassword.Name = "lblPassword";

			resources.ApplyResources(this.txtPassword, "txtPassword");
			this.txtPassword.Name = "txtPassword";

			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);

			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordPrompt";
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
