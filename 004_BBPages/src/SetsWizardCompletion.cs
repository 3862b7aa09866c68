using System;
using System.ComponentModel;
using System.Windows.Forms;
using CyvaTix;
using MelroTix;
using TALDARENControls;

namespace BBPages
{
	/// <summary>
	/// SetsWizardCompletion - the last page of the set's wizard: what the set will be (its name,
	/// options and schedule).  Done saves the set as the backup set editor's OK does
	/// (SetContext.EditBackupItems) and goes back to SetsEditor.
	/// </summary>
	public class SetsWizardCompletion : WizardPage
	{
		private Container components = null;
		private Label lblPageTitle;
		private Label lblSummary;
		private TALDARENButton btnBack;
		private TALDARENButton btnDone;

		public SetsWizardCompletion()
		{
			InitializeComponent();
			ScaleFont(true);
			DoubleBuffered = true;
		}

		public override void OnInitControls()
		{
			lblPageTitle.Text = LoadString("SWIZ0008");
			btnBack.Text = LoadString("BUTN0003");
			btnDone.Text = LoadString("BUTN0009");
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", lblSummary);
			ApplyFontStyles("Button", btnBack);
			ApplyFontStyles("Button", btnDone);
		}

		public override void OnAboutToShow()
		{
			CBackupSet set = SetContext.GetCurrentAs().BackupSetData;
			lblSummary.Text = String.Format(LoadString("SWIZ0009"), set.Name, set.GetOptionsString(true),
				set.Background ? LoadString("SWIZ0003") : set.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID));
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SetsWizardCompletion));
			this.lblPageTitle = new Label();
			this.lblSummary = new Label();
			this.btnBack = new TALDARENButton();
			this.btnDone = new TALDARENButton();
			this.SuspendLayout();
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			resources.ApplyResources(this.lblSummary, "lblSummary");
			this.lblSummary.BackColor = System.Drawing.Color.Transparent;
			this.lblSummary.Name = "lblSummary";
			SchedulingPrompt.InitButton(resources, this.btnBack, "btnBack", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnBack_Click);
			SchedulingPrompt.InitButton(resources, this.btnDone, "btnDone", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnDone_Click);
			this.Controls.Add(this.lblPageTitle);
			this.Controls.Add(this.lblSummary);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnDone);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "SetsWizardCompletion";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		#endregion

		private void btnBack_Click(object sender, EventArgs e)
		{
			PageManager.GetInstance().PopPage();
		}

		private void btnDone_Click(object sender, EventArgs e)
		{
			PageManager pageManager = PageManager.GetInstance();
			SetContext context = SetContext.GetCurrentAs();
			CBackupSet backupSet = context.BackupSetData;

			context.SaveBackupSet();

			pageManager.HideTransientPage();
			pageManager.RewindStack("SetsEditor");

			if (backupSet.Background)
				CUtil.GetInstance().NotifyLauncher(32768);
			else if (backupSet.Versioned)
				CUtil.GetInstance().NotifyLauncher(16384);
		}
	}
}
