/*
 * Shows how long the current backup is expected to take, its total size and the source and
 * destination paths of the first one or two backup items, then offers three ways on: back up now,
 * back up later, or start over. The constructor builds the designer controls, and the WizardPage
 * overrides fill in localized text, apply font styles and set per-language button fonts.
 * OnAboutToShow works out the estimate from the backup manager's current set list and a rate
 * picked from the current device's type flags. The button handlers either hand off to the backup
 * manager or open another wizard page by name through the page manager.
 */
#pragma warning disable 1591

namespace BBPages
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using CyvaTix;
	using GalmeNia;
	using System.Management;
	using MelroTix;
	using System.Security;

	public class BackupEstimate : WizardPage
	{
		private System.ComponentModel.Container components;
		
		private System.Windows.Forms.Label pnlEstimateBackup;
		private System.Windows.Forms.Label pnlEstimateBackup2;
		private System.Windows.Forms.Label pnlEstimateHours;
		private System.Windows.Forms.Label pnlEstimateLabel1;
		private System.Windows.Forms.Label pnlEstimateLabel2;
		private System.Windows.Forms.Label pnlEstimateLabel3;
		private System.Windows.Forms.Label pnlEstimateLabel4;
		private System.Windows.Forms.Label pnlEstimateLabel5;
		private System.Windows.Forms.Label pnlEstimateLabel6;
		private System.Windows.Forms.Label pnlEstimateMin;
		private System.Windows.Forms.Label pnlEstimateSize;
		private System.Windows.Forms.Label pnlEstimateSource;
		private System.Windows.Forms.Label pnlEstimateSource2;
		private TALDARENControls.TALDARENButton btnStartOver;
		private TALDARENControls.TALDARENButton btnBackupNow;
		private Label lblEstimateText;
		private TALDARENControls.TALDARENButton btnBackupLater;

		public BackupEstimate()
		{
			// This call is required by the Win Form Designer.
			InitializeComponent();
			
			// Make sure our font information gets scaled correctly
			ScaleFont(true);

			// Turn on double buffering to prevent image flicker.
			this.DoubleBuffered = true;
		}
		
		public override void OnInitControls()
		{
			pnlEstimateLabel1.Text = LoadString( "DUPB0203" );
			pnlEstimateLabel2.Text = LoadString( "DUPB0204" );
			pnlEstimateLabel3.Text = LoadString( "DUPB0205" );
			pnlEstimateLabel4.Text = LoadString( "DUPB0206" );
			pnlEstimateLabel5.Text = LoadString( "DUPB0207" );
			pnlEstimateLabel6.Text = LoadString( "DUPB0208" );

			btnStartOver.Text = LoadString( "BUTN0023" );

			// IndexOf is a case-sensitive substring match, so any command line containing
			// "/USB-Reinstall" swaps both action buttons to a second pair of strings.
			if(Environment.CommandLine.IndexOf("/USB-Reinstall") < 0)
			{
				btnBackupNow.Text = LoadString( "BUTN0006" );
				btnBackupLater.Text = LoadString( "BUTN0005" );
			}
			else
			{
				btnBackupNow.Text = LoadString( "BUTN0050" );
				btnBackupLater.Text = LoadString( "BUTN0051" );
			}

			Color fontColor = ResourceLoader.GetInstance().LoadColor( "BounceBack.BBControlCenter.Font.BoldText.Transfer.Color" );
			this.lblEstimateText.ForeColor = fontColor;

			this.lblEstimateText.Text = LoadString("CCBW0025");
		}
		
		public override void OnApplyPageStyles()
		{
			ApplyFontStyles( "StaticLabel", pnlEstimateLabel1 );
			ApplyFontStyles( "StaticLabel", pnlEstimateLabel2 );
			ApplyFontStyles( "StaticLabel", pnlEstimateLabel3 );
			ApplyFontStyles( "StaticLabel", pnlEstimateLabel4 );
			ApplyFontStyles( "StaticLabel", pnlEstimateLabel5 );
			ApplyFontStyles( "StaticLabel", pnlEstimateLabel6 );

			ApplyFontStyles( "ValueLabel",  pnlEstimateBackup );
			ApplyFontStyles( "ValueLabel",  pnlEstimateBackup2 );
			ApplyFontStyles( "ValueLabel",  pnlEstimateHours );
			ApplyFontStyles( "ValueLabel",  pnlEstimateMin );
			ApplyFontStyles( "ValueLabel",  pnlEstimateSize );
			ApplyFontStyles( "ValueLabel",  pnlEstimateSource );
			ApplyFontStyles( "ValueLabel",  pnlEstimateSource2 );

			ApplyFontStyles( "Button",  btnStartOver );
			ApplyFontStyles( "Button",  btnBackupNow );
			ApplyFontStyles( "Button",  btnBackupLater );
		}

		public override void OnAboutToShow()
		{
			CMainClass cm=CMainClass.GetInstance();
			int hz;
			CBackupList cbl=BackupManager.GetInstance().CurrentBackupSetList;
			// The rate is in MiB per minute and stays 400 when there is no current device.
			hz=400;
			if(cm.pCurrentDevice!=null) {
				int nDeviceType = cm.pCurrentDevice.nDeviceType;
				// The flag tests run in order and the first set bit wins, so a device with several
				// of these bits gets the rate of the earliest one.
				if((nDeviceType & 0x00100000) != 0) {
					hz=70;
				} else if((nDeviceType & 0x00200000) != 0) {
					hz=380;
				} else if((nDeviceType & 0x00800000) != 0) {
					hz=350;
				} else if((nDeviceType & 0x01000000) != 0)
				{
					hz = 1000;
				}
				else if((nDeviceType & 0x00400000) != 0)
				{
					hz=400;
				}
				else if((nDeviceType & 0x02000000) != 0)
				{
					hz=150;
				} else {
					// Reached only when none of the earlier bits is set: bit 0x04000000 gives 100
					// and no bit at all gives 400.
					hz=(nDeviceType & 0x04000000) == 0 ? 400 : 100;
				}
			}
			
			int hours, minutes;
			// Shifting right by 20 turns bytes into MiB, and integer division by the rate gives
			// whole minutes. The variable named hours holds that total, which is then split.
			// Example: 40,000 MiB at 400 gives 100, shown as 1 hour and 40 minutes.
			hours = (int)((cbl.bpProgress.n64TotalAmount >> 20) / (ulong)hz);
			// A non-zero floor makes a very small backup show 0 hours 1 minute instead of 0 and 0.
			if(hours==0)hours=1;
			minutes=hours/60;
			pnlEstimateHours.Text=minutes.ToString();
			minutes=hours-minutes*60;

			pnlEstimateMin.Text=minutes.ToString();
			pnlEstimateSize.Text=CUtil.GetInstance().TruncateSize(cbl.bpProgress.n64TotalAmount);
			// Item 0 is read without a count check, so the list must hold at least one item. Each
			// path is cut to 33 characters to fit its label.
			pnlEstimateSource.Text = CUtil.GetInstance().TruncatePath(cbl[0].szSourcePath,33);
			pnlEstimateBackup.Text = CUtil.GetInstance().TruncatePath(cbl[0].szBackupPath,33);
			// The second row is cleared when there is only one item, so text from an earlier
			// showing of the page does not stay visible.
			if(cbl.BackupItemCount>1) {
				pnlEstimateSource2.Text = CUtil.GetInstance().TruncatePath(cbl[1].szSourcePath,33);
				pnlEstimateBackup2.Text = CUtil.GetInstance().TruncatePath(cbl[1].szBackupPath,33);
			} else {
				pnlEstimateSource2.Text="";
				pnlEstimateBackup2.Text="";
			}
		}

		/// <summary>
		/// Adjust the fonts of all Buttons on this page.
		/// </summary>
		public override void OnAdjustFonts()
		{
			// Only these languages change the button fonts, and other languages keep the designer
			// fonts. Dutch uses 9 points for the first two buttons but 10 for the Later button.
			if (this.IsSpanish())
			{
				this.btnStartOver.Font = GetButtonFontWithPointSize(8);
				this.btnBackupNow.Font = GetButtonFontWithPointSize(8);
				this.btnBackupLater.Font = GetButtonFontWithPointSize(8);
				
			}
			else if (this.IsJapanese())
			{
				this.btnStartOver.Font = GetButtonFontWithPointSize(10);
				this.btnBackupNow.Font = GetButtonFontWithPointSize(10);
				this.btnBackupLater.Font = GetButtonFontWithPointSize(10);
			}
			else if (this.IsGerman())
			{
				this.btnStartOver.Font = GetButtonFontWithPointSize(10);
				this.btnBackupNow.Font = GetButtonFontWithPointSize(10);
				this.btnBackupLater.Font = GetButtonFontWithPointSize(10);
				
			}
			else if (this.IsItalian())
			{
				this.btnStartOver.Font = GetButtonFontWithPointSize(10);
				this.btnBackupNow.Font = GetButtonFontWithPointSize(10);
				this.btnBackupLater.Font = GetButtonFontWithPointSize(10);
				
			}
			else if (this.IsDutch())
			{
				this.btnStartOver.Font = GetButtonFontWithPointSize(9);
				this.btnBackupNow.Font = GetButtonFontWithPointSize(9);
				this.btnBackupLater.Font = GetButtonFontWithPointSize(10);
				
			}
			else if (this.IsFrench())
			{
				this.btnStartOver.Font = GetButtonFontWithPointSize(8);
				this.btnBackupNow.Font = GetButtonFontWithPointSize(8);
				this.btnBackupLater.Font = GetButtonFontWithPointSize(8);
			}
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

		#region Component Designer generated code
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupEstimate));
			this.pnlEstimateLabel6 = new System.Windows.Forms.Label();
			this.pnlEstimateLabel5 = new System.Windows.Forms.Label();
			this.pnlEstimateBackup2 = new System.Windows.Forms.Label();
			this.pnlEstimateSource = new System.Windows.Forms.Label();
			this.pnlEstimateLabel4 = new System.Windows.Forms.Label();
			this.pnlEstimateLabel3 = new System.Windows.Forms.Label();
			this.pnlEstimateLabel2 = new System.Windows.Forms.Label();
			this.pnlEstimateSize = new System.Windows.Forms.Label();
			this.pnlEstimateMin = new System.Windows.Forms.Label();
			this.pnlEstimateHours = new System.Windows.Forms.Label();
			this.pnlEstimateLabel1 = new System.Windows.Forms.Label();
			this.pnlEstimateSource2 = new System.Windows.Forms.Label();
			this.btnStartOver = new TALDARENControls.TALDARENButton();
			this.btnBackupNow = new TALDARENControls.TALDARENButton();
			this.btnBackupLater = new TALDARENControls.TALDARENButton();
			this.pnlEstimateBackup = new System.Windows.Forms.Label();
			this.lblEstimateText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			resources.ApplyResources(this.pnlEstimateLabel6, "pnlEstimateLabel6");
			this.pnlEstimateLabel6.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateLabel6.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlEstimateLabel6.Name = "pnlEstimateLabel6";
			resources.ApplyResources(this.pnlEstimateLabel5, "pnlEstimateLabel5");
			this.pnlEstimateLabel5.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateLabel5.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlEstimateLabel5.Name = "pnlEstimateLabel5";
			resources.ApplyResources(this.pnlEstimateBackup2, "pnlEstimateBackup2");
			this.pnlEstimateBackup2.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateBackup2.ForeColor = System.Drawing.Color.Black;
			this.pnlEstimateBackup2.Name = "pnlEstimateBackup2";
			resources.ApplyResources(this.pnlEstimateSource, "pnlEstimateSource");
			this.pnlEstimateSource.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateSource.ForeColor = System.Drawing.Color.Black;
			this.pnlEstimateSource.Name = "pnlEstimateSource";
			resources.ApplyResources(this.pnlEstimateLabel4, "pnlEstimateLabel4");
			this.pnlEstimateLabel4.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateLabel4.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlEstimateLabel4.Name = "pnlEstimateLabel4";
			resources.ApplyResources(this.pnlEstimateLabel3, "pnlEstimateLabel3");
			this.pnlEstimateLabel3.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateLabel3.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlEstimateLabel3.Name = "pnlEstimateLabel3";
			resources.ApplyResources(this.pnlEstimateLabel2, "pnlEstimateLabel2");
			this.pnlEstimateLabel2.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateLabel2.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlEstimateLabel2.Name = "pnlEstimateLabel2";
			resources.ApplyResources(this.pnlEstimateSize, "pnlEstimateSize");
			this.pnlEstimateSize.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateSize.ForeColor = System.Drawing.Color.Black;
			this.pnlEstimateSize.Name = "pnlEstimateSize";
			resources.ApplyResources(this.pnlEstimateMin, "pnlEstimateMin");
			this.pnlEstimateMin.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateMin.ForeColor = System.Drawing.Color.Black;
			this.pnlEstimateMin.Name = "pnlEstimateMin";
			resources.ApplyResources(this.pnlEstimateHours, "pnlEstimateHours");
			this.pnlEstimateHours.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateHours.ForeColor = System.Drawing.Color.Black;
			this.pnlEstimateHours.Name = "pnlEstimateHours";
			resources.ApplyResources(this.pnlEstimateLabel1, "pnlEstimateLabel1");
			this.pnlEstimateLabel1.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateLabel1.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlEstimateLabel1.Name = "pnlEstimateLabel1";
			resources.ApplyResources(this.pnlEstimateSource2, "pnlEstimateSource2");
			this.pnlEstimateSource2.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateSource2.ForeColor = System.Drawing.Color.Black;
			this.pnlEstimateSource2.Name = "pnlEstimateSource2";
			resources.ApplyResources(this.btnStartOver, "btnStartOver");
			this.btnStartOver.BackColor = System.Drawing.Color.Transparent;
			this.btnStartOver.BottomMargin = 0F;
			this.btnStartOver.DesignModeResourceFile = "";
			this.btnStartOver.LeftMargin = 0F;
			this.btnStartOver.Name = "btnStartOver";
			this.btnStartOver.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnStartOver.RightMargin = 0F;
			this.btnStartOver.TopMargin = 0F;
			this.btnStartOver.UseVisualStyleBackColor = false;
			this.btnStartOver.WantShadow = false;
			this.btnStartOver.Click += new System.EventHandler(this.btnStartOver_Click);
			resources.ApplyResources(this.btnBackupNow, "btnBackupNow");
			this.btnBackupNow.BackColor = System.Drawing.Color.Transparent;
			this.btnBackupNow.BottomMargin = 0F;
			this.btnBackupNow.DesignModeResourceFile = "";
			this.btnBackupNow.LeftMargin = 0F;
			this.btnBackupNow.Name = "btnBackupNow";
			this.btnBackupNow.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnBackupNow.RightMargin = 0F;
			this.btnBackupNow.TopMargin = 0F;
			this.btnBackupNow.UseVisualStyleBackColor = false;
			this.btnBackupNow.WantShadow = false;
			this.btnBackupNow.Click += new System.EventHandler(this.btnBackupNow_Click);
			resources.ApplyResources(this.btnBackupLater, "btnBackupLater");
			this.btnBackupLater.BackColor = System.Drawing.Color.Transparent;
			this.btnBackupLater.BottomMargin = 0F;
			this.btnBackupLater.DesignModeResourceFile = "";
			this.btnBackupLater.LeftMargin = 0F;
			this.btnBackupLater.Name = "btnBackupLater";
			this.btnBackupLater.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnBackupLater.RightMargin = 0F;
			this.btnBackupLater.TopMargin = 0F;
			this.btnBackupLater.UseVisualStyleBackColor = false;
			this.btnBackupLater.WantShadow = false;
			this.btnBackupLater.Click += new System.EventHandler(this.btnBackupLater_Click);
			resources.ApplyResources(this.pnlEstimateBackup, "pnlEstimateBackup");
			this.pnlEstimateBackup.BackColor = System.Drawing.Color.Transparent;
			this.pnlEstimateBackup.ForeColor = System.Drawing.Color.Black;
			this.pnlEstimateBackup.Name = "pnlEstimateBackup";
			this.lblEstimateText.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblEstimateText, "lblEstimateText");
			this.lblEstimateText.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblEstimateText.Name = "lblEstimateText";
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblEstimateText);
			this.Controls.Add(this.pnlEstimateBackup);
			this.Controls.Add(this.btnBackupLater);
			this.Controls.Add(this.btnBackupNow);
			this.Controls.Add(this.btnStartOver);
			this.Controls.Add(this.pnlEstimateLabel6);
			this.Controls.Add(this.pnlEstimateLabel5);
			this.Controls.Add(this.pnlEstimateBackup2);
			this.Controls.Add(this.pnlEstimateSource);
			this.Controls.Add(this.pnlEstimateLabel4);
			this.Controls.Add(this.pnlEstimateLabel3);
			this.Controls.Add(this.pnlEstimateLabel2);
			this.Controls.Add(this.pnlEstimateSize);
			this.Controls.Add(this.pnlEstimateMin);
			this.Controls.Add(this.pnlEstimateHours);
			this.Controls.Add(this.pnlEstimateLabel1);
			this.Controls.Add(this.pnlEstimateSource2);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.BackupEstimate.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "BackupEstimate";
			this.ResumeLayout(false);
		}

		#endregion

		#region Control Event Handlers
		private void btnStartOver_Click(object sender, System.EventArgs e)
		{
			// Start over clears the prompted flag and resets the backup before reloading the
			// registered sets. Because the reload sits in the try block, a registry error goes to
			// the host and the wizard still relaunches at InstallationPrompt.
			CRegistryAccess.GetInstance().DeleteAppValue("","BackupTimePrompted");
			MelroTix.CMainClass cm=CMainClass.GetInstance();
			cm.pBackup.Reset();
			try
			{
				cm.pBackup.FlushRegisteredBackupSets(cm.nAppLevel);
				cm.pAppStart.GetINISettings(false); // unwipe the backup sets wiped by SetsEditor
				cm.pBackup.ReadRegisteredBackupSets(cm.nAppLevel);
			}
			catch(GalmeNia.stRegError sre)
			{
				WizardApp.GetApp().GetHost().HandleError(sre);
			}
			PageManager pm=PageManager.GetInstance();
			WizardPage wp=pm.GetPageNamed("InstallationPrompt");
			// The installation wizard restarts in the installing activity with no configuration.
			SetContext sc=new SetContext(SetContext.ActivityEnum.kInstalling, SetContext.InstallConfigEnum.kNoConfig);
			pm.LaunchWizard(wp,sc);
		}

		private void btnBackupNow_Click(object sender, System.EventArgs e)
		{
			// Starting the backup is left entirely to the backup manager, and this page does
			// nothing further.
			BackupManager.GetInstance().ContinueBackup();
		}

		private unsafe void btnBackupLater_Click(object sender, System.EventArgs e)
		{
			// The one-touch button timer is reconfigured only for devices that report a one-button
			// flag.
			if(CMainClass.GetInstance().pDevice.bOneButtonDevice != 0) {
				BBGlobals.OneTouchButtonTimerCheckAndConfigure(BBGlobals.GetBBOptions(),false);
			}
			// The entry point is reset to 0 and the host is told the backup is complete before the
			// sets editor opens in editing mode.
			WizardApp.GetApp().SetIntProperty("WizardEntryPoint", 0);
			WizardApp.GetApp().GetHost().NotifyBackupComplete();
			PageManager pm=PageManager.GetInstance();
			WizardPage wp=pm.GetPageNamed("SetsEditor");
			SetContext sc=new SetContext();
			sc.ConfigureContext(SetContext.ActivityEnum.kEditing);
			pm.LaunchWizard(wp,sc);
		}
		#endregion
	}
}
