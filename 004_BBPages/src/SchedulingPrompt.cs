using System;
using System.ComponentModel;
using System.Windows.Forms;
using CyvaTix;
using MelroTix;
using TALDARENControls;

namespace BBPages
{
	/// <summary>
	/// SchedulingPrompt - when the wizard's set is backed up: continuously in the background, or
	/// on a schedule that the schedule dialog (NewFolderName) writes into the set's CSetSchedule,
	/// as the backup set editor's Schedule does.  Next goes on to the set's options.
	/// </summary>
	public class SchedulingPrompt : WizardPage
	{
		private Container components = null;
		private Label lblPageTitle;
		private Label lblPrompt;
		private RadioButton radioBackground;
		private RadioButton radioScheduled;
		private Label lblSchedule;
		private TALDARENButton btnSchedule;
		private TALDARENButton btnStartOver;
		private TALDARENButton btnBack;
		private TALDARENButton btnNext;
		private bool m_ignoreEvents;

		public SchedulingPrompt()
		{
			InitializeComponent();
			ScaleFont(true);
			DoubleBuffered = true;
		}

		public override void OnInitControls()
		{
			lblPageTitle.Text = LoadString("SWIZ0001");
			lblPrompt.Text = LoadString("SWIZ0002");
			radioBackground.Text = LoadString("SWIZ0003");
			radioScheduled.Text = LoadString("SWIZ0004");
			btnSchedule.Text = LoadString("SWIZ0005");
			btnStartOver.Text = LoadString("BUTN0023");
			btnBack.Text = LoadString("BUTN0003");
			btnNext.Text = LoadString("BUTN0014");
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", lblPrompt);
			ApplyFontStyles("RadioAndCheckbox", radioBackground);
			ApplyFontStyles("RadioAndCheckbox", radioScheduled);
			ApplyFontStyles("StaticLabel", lblSchedule);
			ApplyFontStyles("Button", btnSchedule);
			ApplyFontStyles("Button", btnStartOver);
			ApplyFontStyles("Button", btnBack);
			ApplyFontStyles("Button", btnNext);
		}

		public override void OnAboutToShow()
		{
			CBackupSet set = SetContext.GetCurrentAs().BackupSetData;
			m_ignoreEvents = true;
			radioBackground.Checked = set.Background;
			radioScheduled.Checked = !set.Background;
			m_ignoreEvents = false;
			UpdateSchedule();
		}

		// The schedule as the set editor shows it; a background set has none.
		private void UpdateSchedule()
		{
			CBackupSet set = SetContext.GetCurrentAs().BackupSetData;
			btnSchedule.Enabled = !set.Background;
			lblSchedule.Text = set.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SchedulingPrompt));
			this.lblPageTitle = new Label();
			this.lblPrompt = new Label();
			this.radioBackground = new RadioButton();
			this.radioScheduled = new RadioButton();
			this.lblSchedule = new Label();
			this.btnSchedule = new TALDARENButton();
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
			resources.ApplyResources(this.radioBackground, "radioBackground");
			this.radioBackground.BackColor = System.Drawing.Color.Transparent;
			this.radioBackground.Name = "radioBackground";
			this.radioBackground.CheckedChanged += new EventHandler(this.radio_CheckedChanged);
			resources.ApplyResources(this.radioScheduled, "radioScheduled");
			this.radioScheduled.BackColor = System.Drawing.Color.Transparent;
			this.radioScheduled.Name = "radioScheduled";
			this.radioScheduled.CheckedChanged += new EventHandler(this.radio_CheckedChanged);
			resources.ApplyResources(this.lblSchedule, "lblSchedule");
			this.lblSchedule.BackColor = System.Drawing.Color.Transparent;
			this.lblSchedule.Name = "lblSchedule";
			InitButton(resources, this.btnSchedule, "btnSchedule", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnSchedule_Click);
			InitButton(resources, this.btnStartOver, "btnStartOver", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnStartOver_Click);
			InitButton(resources, this.btnBack, "btnBack", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnBack_Click);
			InitButton(resources, this.btnNext, "btnNext", "BounceBack.BBControlCenter.Button.Standard89x27", this.btnNext_Click);
			this.Controls.Add(this.lblPageTitle);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.radioBackground);
			this.Controls.Add(this.radioScheduled);
			this.Controls.Add(this.lblSchedule);
			this.Controls.Add(this.btnSchedule);
			this.Controls.Add(this.btnStartOver);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "SchedulingPrompt";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		#endregion

		// A skinned button as the designer sets the pages' buttons up.
		internal static void InitButton(ComponentResourceManager resources, TALDARENButton button, string name, string skin, EventHandler click)
		{
			resources.ApplyResources(button, name);
			button.BackColor = System.Drawing.Color.Transparent;
			button.DesignModeResourceFile = "";
			button.Name = name;
			button.ResourceName = skin;
			button.UseVisualStyleBackColor = false;
			button.WantShadow = false;
			button.Click += click;
		}

		private void radio_CheckedChanged(object sender, EventArgs e)
		{
			if (m_ignoreEvents || !((RadioButton)sender).Checked)
				return;
			CBackupSet set = SetContext.GetCurrentAs().BackupSetData;
			set.Background = radioBackground.Checked;
			// Only a set that is not backed up in the background has a schedule.
			if (set.Background)
				set.pSchedule.Type = 0;
			UpdateSchedule();
		}

		private void btnSchedule_Click(object sender, EventArgs e)
		{
			CBackupSet set = SetContext.GetCurrentAs().BackupSetData;
			// A set with no schedule yet starts from a weekly one; Cancel leaves it as it was.
			int type = set.pSchedule.Type;
			if (type == 0)
				set.pSchedule.Type = 2;
			if (new NewFolderName(set.pSchedule, false).ShowDialog() != DialogResult.OK)
				set.pSchedule.Type = type;
			UpdateSchedule();
		}

		internal static void StartOver()
		{
			PageManager manager = PageManager.GetInstance();
			SetContext context = SetContext.GetCurrentAs();
			if (context.Activity != SetContext.ActivityEnum.kInstalling)
				manager.RewindStack("BackupSetPrompt");
			else if (context.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted)
				manager.RewindStack("EncryptionPrompt");
			else
				manager.RewindStack("InstallationPrompt");
		}

		private void btnStartOver_Click(object sender, EventArgs e)
		{
			StartOver();
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			PageManager.GetInstance().PopPage();
		}

		private void btnNext_Click(object sender, EventArgs e)
		{
			SetContext context = SetContext.GetCurrentAs();
			context.LaunchMethod = (context.BackupSetData.pSchedule.Type == 0) ? SetContext.LaunchMethodEnum.kManual : SetContext.LaunchMethodEnum.kScheduled;
			PageManager.GetInstance().PushPage("BackupSetOptions");
		}
	}
}
