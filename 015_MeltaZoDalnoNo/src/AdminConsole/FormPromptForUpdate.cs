using System;
using System.Globalization;
using System.Windows.Forms;

namespace MeltaZo.DalnoNo.AdminConsole
{
    /// <summary>
    /// Asks whether to install the update of one application; OK installs it.
    /// </summary>
    public class FormPromptForUpdate : Form
    {
        private Label lblPrompt;
        private Button btnOK;
        private Button btnCancel;

        public FormPromptForUpdate(string applicationName)
        {
            InitializeComponent();
            lblPrompt.Text = string.Format(CultureInfo.CurrentCulture, lblPrompt.Text, applicationName);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPromptForUpdate));
            this.lblPrompt = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblPrompt
            // 
            resources.ApplyResources(this.lblPrompt, "lblPrompt");
            this.lblPrompt.Name = "lblPrompt";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            // 
            // FormPromptForUpdate
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPromptForUpdate";
            this.ResumeLayout(false);
        }
    }
}
