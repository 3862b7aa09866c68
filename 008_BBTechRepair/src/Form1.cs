/*
 * Implements the settings dialog, which writes its choices to the application's registry area when
 * OK is pressed, tells the scanning service to refresh and then closes. Service, log, recovery and
 * repair actions run at once from their buttons and menu items and do not wait for OK. The IT
 * helper methods fill a ELVOFEN.ClientRepair from the check boxes and from registry values, and record
 * the result in an XML client log. ITOpenClientLogFile must succeed before any entry in that log
 * is added, deleted or updated. The view and purge handlers build the same log path: the working
 * folder plus resource string "BAPP0022".
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GalmeNia;
using System.Text;
using System.IO;

namespace BBTechRepair
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox m_DisplayOutlookWarning;
		private System.Windows.Forms.CheckBox m_TurnOffApplicationFading;
		private System.Windows.Forms.MenuItem menuItemBackupSetRecovery;
		private System.Windows.Forms.GroupBox m_BackupFrame;
		/// <summary>
		/// Saved as "UseArchiveBit" YES/NO, and the same value feeds the archive field of the
		/// client log data.
		/// </summary>
		private System.Windows.Forms.CheckBox m_UseArchiveBitCheck;
		/// <summary>
		/// Any state other than Unchecked counts as on. It is saved as DetailedLog 1/0 and reported
		/// as "true"/"false" in the client log data.
		/// </summary>
		private System.Windows.Forms.CheckBox m_DetailedLogCheck;
		private System.Windows.Forms.GroupBox m_LogFrame;
		private System.Windows.Forms.Label m_LastBackupText;
		private System.Windows.Forms.Label m_LastBackupLabel;
		private System.Windows.Forms.Label m_LogSizeText;
		private System.Windows.Forms.Label m_LogSizeLabel;
		private System.Windows.Forms.Button m_LogPurgeButton;
		private System.Windows.Forms.Button m_LogViewButton;
		private System.Windows.Forms.Button m_OKButton;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemSaveRegistry;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemContents;
		private System.Windows.Forms.MenuItem menuItemRegister;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.GroupBox m_ScanlessServiceGroup;
		private System.Windows.Forms.Button m_UpdateServiceButton;
		private System.Windows.Forms.Button m_StartServiceButton;
		private System.Windows.Forms.Button m_StopServiceButton;
		private System.Windows.Forms.MenuItem menuItemChangeDisk;
		private System.Windows.Forms.MenuItem menuItemCheckSourceDisk;
		private System.Windows.Forms.GroupBox grbCDP;
		/// <summary>
		/// Read through its Text and parsed as an integer on OK. It is only written when
		/// automatic adjustment is off.
		/// </summary>
		private System.Windows.Forms.NumericUpDown cpuLimit;
		private System.Windows.Forms.Label lblBackupSleepPostfix;
		private System.Windows.Forms.Label lblBackupSleepPrefix;
		private System.Windows.Forms.TextBox txtBackupSleep;
		private System.Windows.Forms.Label lblPercent;
		private System.Windows.Forms.Label lblSystemBusy;
		private System.Windows.Forms.Label lblSeconds;
		private System.Windows.Forms.TextBox txtIdleLimit;
		private System.Windows.Forms.Label lblSystemIdle;
		/// <summary>
		/// When checked, the three throttling inputs are disabled and only CDPAuto=YES is stored on
		/// OK.
		/// </summary>
		private System.Windows.Forms.CheckBox chkAutoAdjustment;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.MenuItem fixBSOD;
		private System.Windows.Forms.Label m_RegistryBackupLabel2;
		private System.Windows.Forms.ComboBox m_RegistryBackupCombo;
		private System.Windows.Forms.Label m_RegistryBackupLabel1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit Dispose, not from the finalizer
			// path.
			if( disposing )
			{
				if(components != null)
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
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.m_BackupFrame = new System.Windows.Forms.GroupBox();
			this.m_RegistryBackupLabel2 = new System.Windows.Forms.Label();
			this.m_DisplayOutlookWarning = new System.Windows.Forms.CheckBox();
			this.m_RegistryBackupCombo = new System.Windows.Forms.ComboBox();
			this.m_TurnOffApplicationFading = new System.Windows.Forms.CheckBox();
			this.m_UseArchiveBitCheck = new System.Windows.Forms.CheckBox();
			this.m_DetailedLogCheck = new System.Windows.Forms.CheckBox();
			this.m_RegistryBackupLabel1 = new System.Windows.Forms.Label();
			this.m_OKButton = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemBackupSetRecovery = new System.Windows.Forms.MenuItem();
			this.menuItemSaveRegistry = new System.Windows.Forms.MenuItem();
			this.menuItemChangeDisk = new System.Windows.Forms.MenuItem();
			this.menuItemCheckSourceDisk = new System.Windows.Forms.MenuItem();
			this.fixBSOD = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemContents = new System.Windows.Forms.MenuItem();
			this.menuItemRegister = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.m_LogFrame = new System.Windows.Forms.GroupBox();
			this.m_LastBackupText = new System.Windows.Forms.Label();
			this.m_LastBackupLabel = new System.Windows.Forms.Label();
			this.m_LogSizeText = new System.Windows.Forms.Label();
			this.m_LogSizeLabel = new System.Windows.Forms.Label();
			this.m_LogPurgeButton = new System.Windows.Forms.Button();
			this.m_LogViewButton = new System.Windows.Forms.Button();
			this.m_ScanlessServiceGroup = new System.Windows.Forms.GroupBox();
			this.m_StopServiceButton = new System.Windows.Forms.Button();
			this.m_UpdateServiceButton = new System.Windows.Forms.Button();
			this.m_StartServiceButton = new System.Windows.Forms.Button();
			this.grbCDP = new System.Windows.Forms.GroupBox();
			this.chkAutoAdjustment = new System.Windows.Forms.CheckBox();
			this.lblSeconds = new System.Windows.Forms.Label();
			this.txtIdleLimit = new System.Windows.Forms.TextBox();
			this.lblSystemIdle = new System.Windows.Forms.Label();
			this.lblPercent = new System.Windows.Forms.Label();
			this.lblSystemBusy = new System.Windows.Forms.Label();
			this.lblBackupSleepPostfix = new System.Windows.Forms.Label();
			this.lblBackupSleepPrefix = new System.Windows.Forms.Label();
			this.txtBackupSleep = new System.Windows.Forms.TextBox();
			this.cpuLimit = new System.Windows.Forms.NumericUpDown();
			this.btnCancel = new System.Windows.Forms.Button();
			this.m_BackupFrame.SuspendLayout();
			this.m_LogFrame.SuspendLayout();
			this.m_ScanlessServiceGroup.SuspendLayout();
			this.grbCDP.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cpuLimit)).BeginInit();
			this.SuspendLayout();
			// 
			// m_BackupFrame
			// 
			resources.ApplyResources(this.m_BackupFrame, "m_BackupFrame");
			this.m_BackupFrame.Controls.Add(this.m_RegistryBackupLabel2);
			this.m_BackupFrame.Controls.Add(this.m_DisplayOutlookWarning);
			this.m_BackupFrame.Controls.Add(this.m_RegistryBackupCombo);
			this.m_BackupFrame.Controls.Add(this.m_TurnOffApplicationFading);
			this.m_BackupFrame.Controls.Add(this.m_UseArchiveBitCheck);
			this.m_BackupFrame.Controls.Add(this.m_DetailedLogCheck);
			this.m_BackupFrame.Controls.Add(this.m_RegistryBackupLabel1);
			this.m_BackupFrame.Name = "m_BackupFrame";
			this.m_BackupFrame.TabStop = false;
			// 
			// m_RegistryBackupLabel2
			// 
			resources.ApplyResources(this.m_RegistryBackupLabel2, "m_RegistryBackupLabel2");
			this.m_RegistryBackupLabel2.Name = "m_RegistryBackupLabel2";
			// 
			// m_DisplayOutlookWarning
			// 
			resources.ApplyResources(this.m_DisplayOutlookWarning, "m_DisplayOutlookWarning");
			this.m_DisplayOutlookWarning.Name = "m_DisplayOutlookWarning";
			this.m_DisplayOutlookWarning.UseVisualStyleBackColor = true;
			// 
			// m_RegistryBackupCombo
			// 
			resources.ApplyResources(this.m_RegistryBackupCombo, "m_RegistryBackupCombo");
			this.m_RegistryBackupCombo.FormattingEnabled = true;
			this.m_RegistryBackupCombo.Items.AddRange(new object[] {
            resources.GetString("m_RegistryBackupCombo.Items"),
            resources.GetString("m_RegistryBackupCombo.Items1"),
            resources.GetString("m_RegistryBackupCombo.Items2"),
            resources.GetString("m_RegistryBackupCombo.Items3"),
            resources.GetString("m_RegistryBackupCombo.Items4"),
            resources.GetString("m_RegistryBackupCombo.Items5"),
            resources.GetString("m_RegistryBackupCombo.Items6"),
            resources.GetString("m_RegistryBackupCombo.Items7"),
            resources.GetString("m_RegistryBackupCombo.Items8"),
            resources.GetString("m_RegistryBackupCombo.Items9"),
            resources.GetString("m_RegistryBackupCombo.Items10"),
            resources.GetString("m_RegistryBackupCombo.Items11"),
            resources.GetString("m_RegistryBackupCombo.Items12"),
            resources.GetString("m_RegistryBackupCombo.Items13"),
            resources.GetString("m_RegistryBackupCombo.Items14"),
            resources.GetString("m_RegistryBackupCombo.Items15"),
            resources.GetString("m_RegistryBackupCombo.Items16"),
            resources.GetString("m_RegistryBackupCombo.Items17"),
            resources.GetString("m_RegistryBackupCombo.Items18"),
            resources.GetString("m_RegistryBackupCombo.Items19")});
			this.m_RegistryBackupCombo.Name = "m_RegistryBackupCombo";
			this.m_RegistryBackupCombo.SelectedIndexChanged += new System.EventHandler(this.m_RegistryBackupCombo_SelectedIndexChanged);
			// 
			// m_TurnOffApplicationFading
			// 
			resources.ApplyResources(this.m_TurnOffApplicationFading, "m_TurnOffApplicationFading");
			this.m_TurnOffApplicationFading.BackColor = System.Drawing.Color.Transparent;
			this.m_TurnOffApplicationFading.Name = "m_TurnOffApplicationFading";
			this.m_TurnOffApplicationFading.UseVisualStyleBackColor = false;
			// 
			// m_UseArchiveBitCheck
			// 
			resources.ApplyResources(this.m_UseArchiveBitCheck, "m_UseArchiveBitCheck");
			this.m_UseArchiveBitCheck.BackColor = System.Drawing.Color.Transparent;
			this.m_UseArchiveBitCheck.Name = "m_UseArchiveBitCheck";
			this.m_UseArchiveBitCheck.UseVisualStyleBackColor = false;
			// 
			// m_DetailedLogCheck
			// 
			resources.ApplyResources(this.m_DetailedLogCheck, "m_DetailedLogCheck");
			this.m_DetailedLogCheck.BackColor = System.Drawing.Color.Transparent;
			this.m_DetailedLogCheck.Name = "m_DetailedLogCheck";
			this.m_DetailedLogCheck.UseVisualStyleBackColor = false;
			// 
			// m_RegistryBackupLabel1
			// 
			resources.ApplyResources(this.m_RegistryBackupLabel1, "m_RegistryBackupLabel1");
			this.m_RegistryBackupLabel1.Name = "m_RegistryBackupLabel1";
			// 
			// m_OKButton
			// 
			resources.ApplyResources(this.m_OKButton, "m_OKButton");
			this.m_OKButton.Name = "m_OKButton";
			this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemHelp});
			resources.ApplyResources(this.mainMenu1, "mainMenu1");
			// 
			// menuItemFile
			// 
			resources.ApplyResources(this.menuItemFile, "menuItemFile");
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemExit,
            this.menuItemBackupSetRecovery,
            this.menuItemSaveRegistry,
            this.menuItemChangeDisk,
            this.menuItemCheckSourceDisk,
            this.fixBSOD});
			// 
			// menuItemExit
			// 
			resources.ApplyResources(this.menuItemExit, "menuItemExit");
			this.menuItemExit.Index = 0;
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemBackupSetRecovery
			// 
			resources.ApplyResources(this.menuItemBackupSetRecovery, "menuItemBackupSetRecovery");
			this.menuItemBackupSetRecovery.Index = 1;
			this.menuItemBackupSetRecovery.Click += new System.EventHandler(this.menuItemBackupSetRecovery_Click);
			// 
			// menuItemSaveRegistry
			// 
			resources.ApplyResources(this.menuItemSaveRegistry, "menuItemSaveRegistry");
			this.menuItemSaveRegistry.Index = 2;
			this.menuItemSaveRegistry.Click += new System.EventHandler(this.menuItemSaveRegistry_Click);
			// 
			// menuItemChangeDisk
			// 
			resources.ApplyResources(this.menuItemChangeDisk, "menuItemChangeDisk");
			this.menuItemChangeDisk.Index = 3;
			this.menuItemChangeDisk.Click += new System.EventHandler(this.m_UpdateTranslationButton_Click);
			// 
			// menuItemCheckSourceDisk
			// 
			resources.ApplyResources(this.menuItemCheckSourceDisk, "menuItemCheckSourceDisk");
			this.menuItemCheckSourceDisk.Index = 4;
			this.menuItemCheckSourceDisk.Click += new System.EventHandler(this.m_CheckSourceDiskButton_Click);
			// 
			// fixBSOD
			// 
			resources.ApplyResources(this.fixBSOD, "fixBSOD");
			this.fixBSOD.Index = 5;
			this.fixBSOD.Click += new System.EventHandler(this.FixBSOD_Click);
			// 
			// menuItemHelp
			// 
			resources.ApplyResources(this.menuItemHelp, "menuItemHelp");
			this.menuItemHelp.Index = 1;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemContents,
            this.menuItemRegister,
            this.menuItemAbout});
			// 
			// menuItemContents
			// 
			resources.ApplyResources(this.menuItemContents, "menuItemContents");
			this.menuItemContents.Index = 0;
			this.menuItemContents.Click += new System.EventHandler(this.menuItemContents_Click);
			// 
			// menuItemRegister
			// 
			resources.ApplyResources(this.menuItemRegister, "menuItemRegister");
			this.menuItemRegister.Index = 1;
			this.menuItemRegister.Click += new System.EventHandler(this.menuItemRegister_Click);
			// 
			// menuItemAbout
			// 
			resources.ApplyResources(this.menuItemAbout, "menuItemAbout");
			this.menuItemAbout.Index = 2;
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// m_LogFrame
			// 
			resources.ApplyResources(this.m_LogFrame, "m_LogFrame");
			this.m_LogFrame.Controls.Add(this.m_LastBackupText);
			this.m_LogFrame.Controls.Add(this.m_LastBackupLabel);
			this.m_LogFrame.Controls.Add(this.m_LogSizeText);
			this.m_LogFrame.Controls.Add(this.m_LogSizeLabel);
			this.m_LogFrame.Controls.Add(this.m_LogPurgeButton);
			this.m_LogFrame.Controls.Add(this.m_LogViewButton);
			this.m_LogFrame.Name = "m_LogFrame";
			this.m_LogFrame.TabStop = false;
			this.m_LogFrame.Enter += new System.EventHandler(this.m_LogFrame_Enter);
			// 
			// m_LastBackupText
			// 
			resources.ApplyResources(this.m_LastBackupText, "m_LastBackupText");
			this.m_LastBackupText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_LastBackupText.Name = "m_LastBackupText";
			// 
			// m_LastBackupLabel
			// 
			resources.ApplyResources(this.m_LastBackupLabel, "m_LastBackupLabel");
			this.m_LastBackupLabel.Name = "m_LastBackupLabel";
			// 
			// m_LogSizeText
			// 
			resources.ApplyResources(this.m_LogSizeText, "m_LogSizeText");
			this.m_LogSizeText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_LogSizeText.Name = "m_LogSizeText";
			// 
			// m_LogSizeLabel
			// 
			resources.ApplyResources(this.m_LogSizeLabel, "m_LogSizeLabel");
			this.m_LogSizeLabel.Name = "m_LogSizeLabel";
			// 
			// m_LogPurgeButton
			// 
			resources.ApplyResources(this.m_LogPurgeButton, "m_LogPurgeButton");
			this.m_LogPurgeButton.Name = "m_LogPurgeButton";
			this.m_LogPurgeButton.Click += new System.EventHandler(this.m_LogPurgeButton_Click);
			// 
			// m_LogViewButton
			// 
			resources.ApplyResources(this.m_LogViewButton, "m_LogViewButton");
			this.m_LogViewButton.Name = "m_LogViewButton";
			this.m_LogViewButton.Click += new System.EventHandler(this.m_LogViewButton_Click);
			// 
			// m_ScanlessServiceGroup
			// 
			resources.ApplyResources(this.m_ScanlessServiceGroup, "m_ScanlessServiceGroup");
			this.m_ScanlessServiceGroup.Controls.Add(this.m_StopServiceButton);
			this.m_ScanlessServiceGroup.Controls.Add(this.m_UpdateServiceButton);
			this.m_ScanlessServiceGroup.Controls.Add(this.m_StartServiceButton);
			this.m_ScanlessServiceGroup.Name = "m_ScanlessServiceGroup";
			this.m_ScanlessServiceGroup.TabStop = false;
			// 
			// m_StopServiceButton
			// 
			resources.ApplyResources(this.m_StopServiceButton, "m_StopServiceButton");
			this.m_StopServiceButton.Name = "m_StopServiceButton";
			this.m_StopServiceButton.Click += new System.EventHandler(this.m_StopServiceButton_Click);
			// 
			// m_UpdateServiceButton
			// 
			resources.ApplyResources(this.m_UpdateServiceButton, "m_UpdateServiceButton");
			this.m_UpdateServiceButton.Name = "m_UpdateServiceButton";
			this.m_UpdateServiceButton.Click += new System.EventHandler(this.m_UpdateServiceButton_Click);
			// 
			// m_StartServiceButton
			// 
			resources.ApplyResources(this.m_StartServiceButton, "m_StartServiceButton");
			this.m_StartServiceButton.Name = "m_StartServiceButton";
			this.m_StartServiceButton.Click += new System.EventHandler(this.m_StartServiceButton_Click);
			// 
			// grbCDP
			// 
			resources.ApplyResources(this.grbCDP, "grbCDP");
			this.grbCDP.Controls.Add(this.chkAutoAdjustment);
			this.grbCDP.Controls.Add(this.lblSeconds);
			this.grbCDP.Controls.Add(this.txtIdleLimit);
			this.grbCDP.Controls.Add(this.lblSystemIdle);
			this.grbCDP.Controls.Add(this.lblPercent);
			this.grbCDP.Controls.Add(this.lblSystemBusy);
			this.grbCDP.Controls.Add(this.lblBackupSleepPostfix);
			this.grbCDP.Controls.Add(this.lblBackupSleepPrefix);
			this.grbCDP.Controls.Add(this.txtBackupSleep);
			this.grbCDP.Controls.Add(this.cpuLimit);
			this.grbCDP.Name = "grbCDP";
			this.grbCDP.TabStop = false;
			// 
			// chkAutoAdjustment
			// 
			resources.ApplyResources(this.chkAutoAdjustment, "chkAutoAdjustment");
			this.chkAutoAdjustment.Name = "chkAutoAdjustment";
			this.chkAutoAdjustment.UseVisualStyleBackColor = true;
			this.chkAutoAdjustment.CheckedChanged += new System.EventHandler(this.chkAutoAdjustment_CheckedChanged);
			// 
			// lblSeconds
			// 
			resources.ApplyResources(this.lblSeconds, "lblSeconds");
			this.lblSeconds.Name = "lblSeconds";
			// 
			// txtIdleLimit
			// 
			resources.ApplyResources(this.txtIdleLimit, "txtIdleLimit");
			this.txtIdleLimit.Name = "txtIdleLimit";
			this.txtIdleLimit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIdleLimit_KeyPress);
			// 
			// lblSystemIdle
			// 
			resources.ApplyResources(this.lblSystemIdle, "lblSystemIdle");
			this.lblSystemIdle.Name = "lblSystemIdle";
			// 
			// lblPercent
			// 
			resources.ApplyResources(this.lblPercent, "lblPercent");
			this.lblPercent.Name = "lblPercent";
			// 
			// lblSystemBusy
			// 
			resources.ApplyResources(this.lblSystemBusy, "lblSystemBusy");
			this.lblSystemBusy.Name = "lblSystemBusy";
			// 
			// lblBackupSleepPostfix
			// 
			resources.ApplyResources(this.lblBackupSleepPostfix, "lblBackupSleepPostfix");
			this.lblBackupSleepPostfix.Name = "lblBackupSleepPostfix";
			// 
			// lblBackupSleepPrefix
			// 
			resources.ApplyResources(this.lblBackupSleepPrefix, "lblBackupSleepPrefix");
			this.lblBackupSleepPrefix.Name = "lblBackupSleepPrefix";
			// 
			// txtBackupSleep
			// 
			resources.ApplyResources(this.txtBackupSleep, "txtBackupSleep");
			this.txtBackupSleep.Name = "txtBackupSleep";
			this.txtBackupSleep.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtBackupSleep_KeyPress);
			// 
			// cpuLimit
			// 
			resources.ApplyResources(this.cpuLimit, "cpuLimit");
			this.cpuLimit.Name = "cpuLimit";
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// Form1
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.grbCDP);
			this.Controls.Add(this.m_LogFrame);
			this.Controls.Add(this.m_OKButton);
			this.Controls.Add(this.m_BackupFrame);
			this.Controls.Add(this.m_ScanlessServiceGroup);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.m_BackupFrame.ResumeLayout(false);
			this.m_BackupFrame.PerformLayout();
			this.m_LogFrame.ResumeLayout(false);
			this.m_ScanlessServiceGroup.ResumeLayout(false);
			this.grbCDP.ResumeLayout(false);
			this.grbCDP.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cpuLimit)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Saves every dialog setting under the "TechRepair" subkey, refreshes the throttling
		/// fields and check box from the same subkey, tells the scanning service to update,
		/// then closes.
		/// </summary>
		private void m_OKButton_Click(object sender, System.EventArgs e)
		{
			MelroTix.CUtil pCui;
			pCui = MelroTix.CUtil.GetInstance();	 

			CRegistryAccess AppRegistry = CRegistryAccess.GetInstance();
			String subKeyPath = "TechRepair";
			String subRegKey = "Settings";

			// The client log entry is written before any registry value changes.
			if(pCui.ISITEnable())
			{
				ITAddTechRepairDataToClientLog();
			}

			if ((chkAutoAdjustment.Checked))
			{
				AppRegistry.SetAppValue(subKeyPath ,"CDPAuto","YES");
			}
			else
			{
				// CDPAuto=NO is written before the numbers are parsed. A box whose text is not a
				// number, such as an empty one, is skipped and its stored value is kept.
				AppRegistry.SetAppValue(subKeyPath ,"CDPAuto","NO");
				int nValue;
				if (Int32.TryParse(txtBackupSleep.Text, out nValue))
					AppRegistry.SetAppValue(subKeyPath ,"BackupSleep", nValue );  
				if (Int32.TryParse(cpuLimit.Text, out nValue))
					AppRegistry.SetAppValue(subKeyPath ,"CPULimit",nValue);
				if (Int32.TryParse(txtIdleLimit.Text, out nValue))
					AppRegistry.SetAppValue(subKeyPath ,"IdleLimit",nValue);  
			}

			// Reloading falls back to 250, 30 and 180 for any value that is missing under
			// "TechRepair".
			object objvalue = AppRegistry.GetAppValue(subKeyPath, "BackupSleep", false);
			if (objvalue != null) 
			{
				txtBackupSleep.Text = objvalue.ToString();
			}
			else
			{
				txtBackupSleep.Text = "250";
			}

			objvalue = AppRegistry.GetAppValue(subKeyPath, "CPULimit", false);
			if (objvalue != null) 
			{
				cpuLimit.Text = objvalue.ToString();
			}
			else
			{
				cpuLimit.Text = "30";
			}

			objvalue = AppRegistry.GetAppValue(subKeyPath, "IdleLimit", false);
			if (objvalue != null) 
			{
				txtIdleLimit.Text = objvalue.ToString();
			}
			else
			{
				txtIdleLimit.Text = "180";
			}

			object o;
			o = AppRegistry.GetAppValue(subKeyPath,"CDPAuto",false);
			string cdpAutoValue;
			if(o != null)
			{
				cdpAutoValue = o.ToString() ;
			}
			else
			{
				cdpAutoValue = "YES";
			}

			// The comparison is case-sensitive, so only exactly "YES" checks the box; a missing
			// value is treated as "YES". Setting Checked raises chkAutoAdjustment_CheckedChanged,
			// which re-enables or disables the inputs.
			if(String.Compare(cdpAutoValue, "YES") == 0)
				chkAutoAdjustment.Checked = true;
			else
				chkAutoAdjustment.Checked = false;

			// The interval is saved only when bit 0 of nAppLevel is clear. For example, level 2
			// saves it and level 3 skips it. The selected item string is parsed as an integer, and
			// nothing is written if no item is selected.
			if((MelroTix.CMainClass.GetInstance().nAppLevel & 1) == 0)
			{
				o = m_RegistryBackupCombo.SelectedItem;
				if(o != null) {
					int textValue;
					textValue = Convert.ToInt32(o as String);
					AppRegistry.SetAppValue(subRegKey, "RegistryBackupInterval", textValue);
				}
			}
			if(m_DetailedLogCheck.CheckState != CheckState.Unchecked)
			{
				AppRegistry.SetAppValue(subKeyPath, "DetailedLog", 1);
			}
			else
			{
				AppRegistry.SetAppValue(subKeyPath, "DetailedLog", 0);
			}

			if(m_UseArchiveBitCheck.CheckState != CheckState.Unchecked)
			{
				AppRegistry.SetAppValue(subKeyPath, "UseArchiveBit", "YES");
			}
			else
			{
				AppRegistry.SetAppValue(subKeyPath, "UseArchiveBit", "NO");
			}

			// The check box states the opposite of the stored value: checked means AppFading="NO".
			if(m_TurnOffApplicationFading.CheckState != CheckState.Unchecked)
			{
				AppRegistry.SetAppValue(subKeyPath, "AppFading", "NO");
			}
			else
			{
				AppRegistry.SetAppValue(subKeyPath, "AppFading", "YES");
			}

			if(m_DisplayOutlookWarning.CheckState != CheckState.Unchecked)
			{
				AppRegistry.SetAppValue(subKeyPath, "OutlookPrompt", "YES");
			}
			else
			{
				AppRegistry.SetAppValue(subKeyPath, "OutlookPrompt", "NO");
			}

			// The service update runs after all registry writes, so it sees the new values.
			BBScanless.ExtractAccess bbScanless = new BBScanless.ExtractAccess();
			bbScanless.ScanlessUpdate();
			Close();
		}


		/*------------------------------------------*
		 * btnCancel_Click                          *
		 *------------------------------------------*
		 * Closes the form without saving           *
		 *------------------------------------------*/
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/*--------------------------------------------------------*
		 * chkAutoAdjustment_CheckedChanged                       *
		 *--------------------------------------------------------*
		 * Disables the text boxes if AutoAdjustment is checked   *
		 *--------------------------------------------------------*/
		private void chkAutoAdjustment_CheckedChanged(object sender, System.EventArgs e)
		{
			// All three inputs follow the inverse of the check box, so they can only be edited
			// when automatic adjustment is off.
			txtBackupSleep.Enabled = !chkAutoAdjustment.Checked;
			cpuLimit.Enabled = !chkAutoAdjustment.Checked;
			txtIdleLimit.Enabled = !chkAutoAdjustment.Checked;
		}

		private void m_StartServiceButton_Click(object sender, System.EventArgs e)
		{
			BBScanless.ExtractAccess bbScanless = new BBScanless.ExtractAccess();

			// A return of 0 flips the buttons so that only Update and Stop are usable. Any other
			// return leaves all three unchanged.
			if (bbScanless.ScanlessStart() == 0) // SUCCESS
			{
				m_StartServiceButton.Enabled = false;
				m_UpdateServiceButton.Enabled = true;
				m_StopServiceButton.Enabled = true;
			}
		}

		private void m_UpdateServiceButton_Click(object sender, System.EventArgs e)
		{
			BBScanless.ExtractAccess bbScanless = new BBScanless.ExtractAccess();

			bbScanless.ScanlessUpdate();
		}

		private void m_StopServiceButton_Click(object sender, System.EventArgs e)
		{
			BBScanless.ExtractAccess bbScanless = new BBScanless.ExtractAccess();

			// This mirrors the start handler: on 0 only Start stays enabled.
			if (bbScanless.ScanlessStop() == 0) // SUCCESS
			{
				m_StartServiceButton.Enabled = true;
				m_UpdateServiceButton.Enabled = false;
				m_StopServiceButton.Enabled = false;
			}
		}

		private void m_RegistryBackupCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			object o = m_RegistryBackupCombo.SelectedItem;
		}

		private void m_HelpButton_Click(object sender, System.EventArgs e)
		{
			MelroTix.CHelp Showhelp = new MelroTix.CHelp();
			Showhelp.ShowHelp(this, MelroTix.HELP_ENUM.MODULE_HELP_ID);
		}

		private void m_LogViewButton_Click(object sender, System.EventArgs e)
		{
			CRegistryAccess AppRegistry = CRegistryAccess.GetInstance();
			ResourceLoader CMSRM = ResourceLoader.GetInstance();
			string LogPath, UserAppPath, WindowsSystemPath, NotePad;
			System.IO.FileInfo FileExist;

			// Notepad is looked for first directly under %windir% and then under System32.
			WindowsSystemPath = Environment.GetEnvironmentVariable("windir");    

			NotePad = WindowsSystemPath + "\\notepad.exe"; 

			FileExist = new System.IO.FileInfo(NotePad);
			if(FileExist.Exists == false)
			{
				NotePad = WindowsSystemPath + @"\System32\notepad.exe"; 
				FileExist = new System.IO.FileInfo(NotePad);
			}

			// Nothing opens, and no message is shown, unless both Notepad and the log file exist.
			if(FileExist.Exists == true)
			{
				UserAppPath = AppRegistry.GetAppWorkingFolder();
				LogPath = UserAppPath + CMSRM.LoadUntranslatedString("BAPP0022");

				FileExist = new System.IO.FileInfo(LogPath);
				if(FileExist.Exists == true)
				{
					System.Diagnostics.Process pLog = System.Diagnostics.Process.Start( NotePad, LogPath);
					if (pLog != null)
						pLog.Dispose();
				}
			}
		}

		/// <summary>
		/// Truncates the log by deleting it and recreating an empty file, then removes the rotated
		/// copy.
		/// </summary>
		private void m_LogPurgeButton_Click(object sender, System.EventArgs e)
		{
			string LogPath;
			System.IO.FileInfo FileExist;
			ResourceLoader CMSRM = ResourceLoader.GetInstance();
			CRegistryAccess AppRegistry = CRegistryAccess.GetInstance();

			LogPath = AppRegistry.GetAppWorkingFolder();
			LogPath = LogPath + CMSRM.LoadUntranslatedString("BAPP0022");

			FileExist = new System.IO.FileInfo(LogPath);
			if(FileExist.Exists == true)
			{
				FileExist.Delete();
				// The stream returned by Create is closed at once so the new empty file is not
				// held open.
				FileExist.Create().Close();
				m_LogSizeText.Text = "0 bytes";
				// The log controls are disabled only when a log existed. With no log present they
				// keep their state, but the rotated copy is still deleted.
				m_LogViewButton.Enabled = false;
				m_LogPurgeButton.Enabled = false;
				m_LogSizeLabel.Enabled = false;
			}

			// The rotated copy's name comes from the log path. For example, "app.log" becomes
			// "app.old.log".
			string LogPath_bakup = LogPath.Replace(".log", ".old.log");
			if (System.IO.File.Exists(LogPath_bakup))
			{
				System.IO.File.Delete(LogPath_bakup);
			}
		}

		/// <summary>
		/// Returns false when there is no client log file name or the log cannot be opened or
		/// created. Otherwise it replaces this machine's repair entry and saves the file.
		/// </summary>
		private bool ITAddNewTechRepairData()
		{
			ELVOFEN.ClientRepair pTechRepair;
			ELVOFEN.XML pXmlObj;
			String pLogFileName;
			MelroTix.CUtil pCui;
			CRegistryAccess AppRegistry = CRegistryAccess.GetInstance();
			pCui = MelroTix.CUtil.GetInstance();
			ELVOFEN.EntryInfo EntryData;

			string bbsubKeyPath;
			string bbregValue;

			pLogFileName = pCui.ITGetClientLogFileName();

			if(pLogFileName == null)
				return false;

			pXmlObj = new ELVOFEN.XML();

			// Will call 'CreateClient' to load log or call 'CreateNewClient'
			// to create a new client content if log file does not exist
			if(ITOpenClientLogFile(pLogFileName, pXmlObj) == false)
				return false;

			bbsubKeyPath = "TechRepair";
			bbregValue = "Local ID";
			pTechRepair = new ELVOFEN.ClientRepair();
			string sLocalID = AppRegistry.GetAppValue(bbsubKeyPath, bbregValue, false) as string;

			// Delete the current bb_client_repair entry before
			// the new one is added
			if (sLocalID != null && sLocalID.Length > 0)
			{
				pTechRepair.LocalID = sLocalID;
				EntryData = new ELVOFEN.EntryInfo();
				EntryData.localID = sLocalID;
				EntryData.entryName = "bb_client_repair";

				pXmlObj.DeleteEntry(EntryData);
			}
			else
			{
				pTechRepair.LocalID = pCui.GetUniqueLocalID();
				ITWriteTechRepairIDToRegistry(pTechRepair);
			}

			ITGetNewTechRepairDataFromDialog(pTechRepair);

			pXmlObj.AddTechRepairData(pTechRepair);
			pXmlObj.SaveToFile(pLogFileName);

			return true;
		}

		/// <summary>
		/// Reports through pbNewData whether any tracked field differs from what the registry
		/// holds. The log file is only opened and saved when that flag is true.
		/// </summary>
		private unsafe void ITUpdateTechRepairData(bool *pbNewData)
		{
			ELVOFEN.ClientRepair pNewData = new ELVOFEN.ClientRepair();
			ELVOFEN.ClientRepair pOldData;
			ELVOFEN.ClientRepair pChangedData;
			string pLogFileName;
			ELVOFEN.XML pXmlObj;
			pOldData = new ELVOFEN.ClientRepair();
			pChangedData = new ELVOFEN.ClientRepair();

			ITGetNewTechRepairDataFromDialog(pNewData);
			ITReadTechRepairDataFromRegistry(pOldData);
			ITGetTechRepairDataChanged(pOldData, pNewData, pChangedData);

			*pbNewData = pChangedData.bFlag;

			// Only write the log when something changed
			if(pChangedData.bFlag == true)
			{
				pLogFileName = MelroTix.CUtil.GetInstance().ITGetClientLogFileName();
				if(pLogFileName != null)
				{
					pXmlObj = new ELVOFEN.XML();
					if(ITOpenClientLogFile(pLogFileName, pXmlObj))
					{
						pXmlObj.UpdateTechRepairData(pChangedData);
						pXmlObj.SaveToFile(pLogFileName);
					}
				}
			}
		}

		/// <summary>
		/// Each ID is written only when it is non-empty, so an empty value never overwrites a
		/// stored ID.
		/// </summary>
		private void ITWriteTechRepairIDToRegistry(ELVOFEN.ClientRepair pTechRepair)
		{
			String subregKey;
			string pszValue;
			CRegistryAccess AppRegistry = CRegistryAccess.GetInstance();
			subregKey = "TechRepair";

			pszValue = pTechRepair.LocalID;
			if (pszValue != null && pszValue.Length >0)
			{
				AppRegistry.SetAppValue(subregKey, "Local ID", pTechRepair.LocalID);
			}

			pszValue = pTechRepair.databaseID;
			if (pszValue != null && pszValue.Length >0)
			{
				AppRegistry.SetAppValue(subregKey, "Database ID", pTechRepair.databaseID);
			}
		}

		private void ITGetNewTechRepairDataFromDialog(ELVOFEN.ClientRepair pTechRepair)
		{
			// bFlag on this object marks it as new data. The change flag that is returned comes
			// from ITGetTechRepairDataChanged.
			pTechRepair.bFlag = true;

			if (m_DetailedLogCheck.CheckState != CheckState.Unchecked)
			{
				pTechRepair.detailed_log = "true";
			}
			else
			{
				pTechRepair.detailed_log = "false";
			}

			if (m_UseArchiveBitCheck.CheckState != CheckState.Unchecked)
			{
				pTechRepair.archive = "true";
			}
			else
			{
				pTechRepair.archive = "false";
			}

		}

		private void ITReadTechRepairDataFromRegistry(ELVOFEN.ClientRepair pTechRepair)
		{
			String subregKey;
			CRegistryAccess AppRegistry = CRegistryAccess.GetInstance();
			subregKey = "TechRepair";
			object o;

			o = AppRegistry.GetAppValue(subregKey, "Local ID", false);
			if(o != null)
				pTechRepair.LocalID = o as String;


			o = AppRegistry.GetAppValue(subregKey, "Database ID", false);
			if(o != null)
				pTechRepair.databaseID = o as String;


			o = AppRegistry.GetAppValue(subregKey, "Polling", false);
			if(o != null)
				pTechRepair.polling = o.ToString();

			o = AppRegistry.GetAppValue(subregKey, "ResFileTotal", false);
			if(o != null)
				pTechRepair.file_total = o.ToString();

			// Only exactly "YES" maps to "true". A missing or other value maps to "false",
			// matching the strings the dialog produces.
			o = AppRegistry.GetAppValue(subregKey, "UseArchiveBit", false);
			if(o != null && o.Equals("YES") == true)
			{
				pTechRepair.archive = "true";
			}
			else
			{
				pTechRepair.archive = "false";
			}
		}

		/// <summary>
		/// IDs are copied from the new data when it is non-empty, otherwise from the old data, and
		/// they never set bFlag. Any other field is copied, and bFlag set, when its new value is
		/// non-empty and differs from the old one or the old one is empty. For example, old archive
		/// "false" and new "true" copies "true" and sets the flag.
		/// </summary>
		private void ITGetTechRepairDataChanged(ELVOFEN.ClientRepair pOld, ELVOFEN.ClientRepair pNew, ELVOFEN.ClientRepair pChanged)
		{

			if (pNew.LocalID != null && pNew.LocalID.Length > 0)
			{
				pChanged.LocalID = pNew.LocalID;
			}
			else if (pOld.LocalID != null && pOld.LocalID.Length > 0)
			{
				pChanged.LocalID = pOld.LocalID;
			}

			if (pNew.databaseID != null && pNew.databaseID.Length > 0)
			{
				pChanged.databaseID = pNew.databaseID;
			} 
			else if (pOld.databaseID != null && pOld.databaseID.Length > 0)
			{
				pChanged.databaseID = pOld.databaseID;
			}

			if (pNew.detailed_log != null && pNew.detailed_log.Length > 0
				&& (String.Compare(pOld.detailed_log, pNew.detailed_log) != 0
				|| pOld.detailed_log == null || pOld.detailed_log.Length == 0))
			{
				pChanged.bFlag = true;
				pChanged.detailed_log = pNew.detailed_log;
			}

			if (pNew.polling != null && pNew.polling.Length > 0 
				&& (String.Compare(pOld.polling, pNew.polling) != 0 
				|| pOld.polling == null || pOld.polling.Length == 0))
			{
				pChanged.bFlag = true;
				pChanged.polling = pNew.polling;
			}

			if (pNew.file_total != null && pNew.file_total.Length > 0 
				&& (String.Compare(pOld.file_total, pNew.file_total) != 0
				|| pOld.file_total == null || pOld.file_total.Length == 0))
			{
				pChanged.bFlag = true;
				pChanged.file_total = pNew.file_total;
			}
	
			if (pNew.resident != null && pNew.resident.Length > 0 
				&& (String.Compare(pOld.resident, pNew.resident) != 0
				|| pOld.resident == null || pOld.resident.Length == 0))
			{
				pChanged.bFlag = true;
				pChanged.resident = pNew.resident;
			}

			if (pNew.archive != null && pNew.archive.Length > 0 
				&& (String.Compare(pOld.archive, pNew.archive) != 0
				|| pOld.archive == null || pOld.archive.Length == 0))
			{
				pChanged.bFlag = true;
				pChanged.archive = pNew.archive;
			}
		}

		/// <summary>
		/// Returns false for a null name or object. A missing file makes a new client seeded with
		/// any non-empty database and local IDs; an existing file is loaded instead.
		/// </summary>
		private bool ITOpenClientLogFile(string logFileName, ELVOFEN.XML XmlObj)
		{
			ELVOFEN.Client pClient;
			MelroTix.CUtil pCui;
			string pszID;
			string pszLocalID;
			bool bResult = false;

			if(logFileName != null && XmlObj != null)
			{
				pCui = MelroTix.CUtil.GetInstance();
				if(File.Exists(logFileName) == false)
				{
					pClient = new ELVOFEN.Client();

					pszID = pCui.ITGetClientDataBaseID();
					if(pszID != null && pszID.Length > 0)
					{
						pClient.m_CBase.databaseID = pszID;
					}

					pszLocalID = pCui.ITGetClientLocalID();
					if(pszLocalID != null && pszLocalID.Length > 0)
					{
						pClient.m_CBase.LocalID = pszLocalID;
					}

					pClient.m_sLogFileName = logFileName;
					bResult = XmlObj.CreateNewClient(pClient);
				}
				else
				{
					bResult = XmlObj.CreateClient(logFileName);
				}
			}

			return bResult;
		}

		private void m_LogFrame_Enter(object sender, System.EventArgs e)
		{
	
		}
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void menuItemSaveRegistry_Click(object sender, System.EventArgs e)
		{
			MelroTix.CUtil pCui;
			pCui = MelroTix.CUtil.GetInstance();

			pCui.WriteRegToFile();
		}

		private void menuItemContents_Click(object sender, System.EventArgs e)
		{
			MelroTix.CHelp Showhelp = new MelroTix.CHelp();
			Showhelp.ShowHelp(this, MelroTix.HELP_ENUM.MODULE_HELP_ID);
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			MelroTix.About AboutBox;

			AboutBox = new MelroTix.About();
			AboutBox.ShowDialog();
		}

		private void menuItemBackupSetRecovery_Click(object sender, System.EventArgs e)
		{
			ResourceLoader CMSRM = ResourceLoader.GetInstance();

			try
			{
				// The recovery dialog is shown only when the backup-set browser reports success.
				// It receives the chosen set through m_RecoveryBackupSet.
				BackupSetRecoveryDlg pBackupSetRecoveryDlg;
				BBTechRepair.CTRBackup pTRBackup = new CTRBackup();

				// If we did not succeed, get out this function........
				if (!pTRBackup.BackupSetRecoveryBrowser())
					return;

				pBackupSetRecoveryDlg	= new BackupSetRecoveryDlg();
				pBackupSetRecoveryDlg.pTRBackup = pTRBackup;
				pBackupSetRecoveryDlg.OnInitControls();
				pBackupSetRecoveryDlg.OnAboutToShow(pTRBackup.m_RecoveryBackupSet);
				pBackupSetRecoveryDlg.ShowDialog();
				pBackupSetRecoveryDlg.Dispose();
			}
			catch ( System.Exception) 
			{
			}
		}

		/// <summary>
		/// Only backspace (8) and the digits '0' to '9' (48 to 57) get through. A digit is also
		/// rejected if the resulting number would exceed 1000.
		/// </summary>
		private void txtBackupSleep_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			int value = Convert.ToInt16(e.KeyChar);
			switch(value)
			{
				case 8: // Backspace
					break;

				case 48: case 49: case 50: case 51: case 52: case 53: case 54: case 55: case 56: case 57:
					string newText;
					if (txtBackupSleep.SelectionLength > 0)
					{
						// With a selection, the typed digit takes the place of the selected text.
						// For example, "250" with "50" selected plus '9' gives "29". Without a
						// selection the digit is appended, so "100" plus '1' gives "1001", which
						// is rejected.
						newText = txtBackupSleep.Text.Remove(txtBackupSleep.SelectionStart, txtBackupSleep.SelectionLength).Insert(txtBackupSleep.SelectionStart, String.Format("{0}", e.KeyChar));
					}
					else
					{
						newText = String.Format("{0}{1}", txtBackupSleep.Text, e.KeyChar);
					}

					if(Convert.ToInt32(newText) > 1000)
					{
						e.Handled = true;
					}
					break;
			
				default:
					e.Handled = true;
					break;

			}
		}

		private void txtIdleLimit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// This accepts the same keys as the backup sleep filter but sets no upper limit.
			int value = Convert.ToInt16(e.KeyChar);
			switch(value)
			{
				case 8: // Backspace
					break;

				case 48: case 49: case 50: case 51: case 52: case 53: case 54: case 55: case 56: case 57:
					break;

				default:
					e.Handled = true;
					break;
			}
		}

		private void FixBSOD_Click(object sender, System.EventArgs e)
		{
			ResourceLoader CMSRM = ResourceLoader.GetInstance();
			DialogResult result;

			result = System.Windows.Forms.MessageBox.Show(CMSRM.LoadString("BBTR0012"), CMSRM.LoadUntranslatedString("BAPP0001"),MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result == DialogResult.Yes)
			{
				// Only the drive letter of the system directory is passed. For example,
				// "C:\Windows\system32" gives "C". The return value chooses between the success
				// and failure messages. Mono has no system directory (""): a blank letter, which
				// ReplaceNtDetect fails on.
				if (MelroTix.CUtil.GetInstance().ReplaceNtDetect(Environment.SystemDirectory.PadRight(1).Substring(0, 1)))
				{
					System.Windows.Forms.MessageBox.Show(CMSRM.LoadString("BBTR0013"), CMSRM.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(CMSRM.LoadString("BBTR0014"), CMSRM.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}        
		}
	}
}
