using System;
using System.ComponentModel;
using System.Windows.Forms;
using CyvaTix;
using MelroTix;
using TALDARENControls;

namespace BBPages
{
	/// <summary>
	/// BackupSetOptions - the options of the wizard's set that the backup set editor offers beside
	/// its type: verify, unattended and shut down when done (not for a background set).  Next goes
	/// on to the passphrase for an encrypted set, else to the completion.
	/// </summary>
	public class BackupSetOptions : WizardPage
	{
		private Container components = null;
		private Label lblPageTitle;
		private Label lblPrompt;
		private CheckBox chkVerify;
		private CheckBox chkUnattended;
		private CheckBox chkShutdown;
		private TALDARENButton btnStartOver;
		private TALDARENButton btnBack;
		private TALDARENButton btnNext;

		public BackupSetOptions()
		{
			InitializeComponent();
			ScaleFont(true);
			DoubleBuffered = true;
		}

		public override void OnInitControls()
		{
			lblPageTitle.Text = LoadString("SWIZ0006");
			lblPrompt.Text = LoadString("SWIZ0007");
			chkVerify.Text = LoadString("MISC0022");
			chkUnattended.Text = LoadString("MISC0023");
			chkShutdown.Text = LoadString("MISC0024");
			btnStartOver.Text = LoadString("BUTN0023");
			btnBack.Text = LoadString("BUTN0003");
			btnNext.Text = LoadString("BUTN0014");
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", lblPrompt);
			ApplyFontStyles("RadioAndCheckbox", chkVerify);
			ApplyFontStyles("RadioAndCheckbox", chkUnattended);
			ApplyFontStyles("RadioAndCheckbox", chkShutdown);
			ApplyFontStyles("Button", btnStartOver);
			ApplyFontStyles("Button", btnBack);
			ApplyFontStyles("Button", btnNext);
		}

		public override void OnAboutToShow()
		{
			CBackupSet set = SetContext.GetCurrentAs().BackupSetData;
			chkVerify.Checked = set.Verify != 0;
			chkUnattended.Checked = set.Unattended != 0;
			chkShutdown.Checked = set.Shutdown != 0 && !set.Background;
			chkShutdown.Enabled = !set.Background;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupSetOptions));
			this.lblPageTitle = new Label();
			this.lblPrompt = new Label();
			this.chkVerify = new CheckBox();
			this.chkUnattended = new CheckBox();
			this.chkShutdown = new CheckBox();
			this.btnStartOver = new TALDARENButton();
			this.btnBack = new TALDARENButton();
			this.btnNext = new TALDARENButton();
			this.SuspendLayout();
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			resources.ApplyResources(this.lblPrompt, "lblPrompt");
			this.lblPrompt.BackColor = System.Drawing.Color.Transparent;
			this.lblPrompt.Name = "lblPrompt";
			foreach (CheckBox check in new CheckBox[] { this.chkVerify, this.chkUnattended, this.chkShutdown })
				check.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.chkVerify, "chkVerify");
			this.chkVerify.Name = "chkVerify";
			resources.ApplyResources(this.chkUnattended, "chkUnattended");
			this.chkUnattended.Name = "chkUnattended";
			resources.ApplyResources(this.chkShutdown, "chkShutdown");
			this.chkShutdown.Name = "chkShutdown";
			SchedulingPrompt.InitButton(resources, this.btnStartOver, "btnStartOver", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnStartOver_Click);
			SchedulingPrompt.InitButton(resources, this.btnBack, "btnBack", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnBack_Click);
			SchedulingPrompt.InitButton(resources, this.btnNext, "btnNext", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnNext_Click);
			this.Controls.Add(this.lblPageTitle);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.chkVerify);
			this.Controls.Add(this.chkUnattended);
			this.Controls.Add(this.chkShutdown);
			this.Controls.Add(this.btnStartOver);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "BackupSetOptions";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		#endregion

		private void btnStartOver_Click(object sender, EventArgs e)
		{
			SchedulingPrompt.StartOver();
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			PageManager.GetInstance().PopPage();
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			CBackupSet set = SetContext.GetCurrentAs().BackupSetData;
			set.Verify = chkVerify.Checked ? (byte)1 : (byte)0;
			set.Unattended = chkUnattended.Checked ? (byte)1 : (byte)0;
			set.Shutdown = chkShutdown.Checked ? (byte)1 : (byte)0;
			PageManager.GetInstance().PushPage((set.Encryption != 0) ? "EncryptionSettings1" : "SetsWizardCompletion");
		}
	}
}
