/*
 * Shows a wizard page with the current device's drive letters, model, interface and capacity, and
 * moves the wizard on from there. Page hooks fill the texts, chosen by whether the wizard is a
 * transfer, apply font styles and per-language font sizes, and refresh the device values each time
 * the page is about to show. Next saves the registered backup options and sets and then pushes the
 * formatter or password page, or the scheduling page in scheduling mode. Start Over unwinds the
 * page stack to a start page chosen by the wizard, and in silent mode the page moves on by itself
 * once shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CyvaTix;
using TALDARENControls;
using GalmeNia;

namespace BBPages
{
	/// <summary>
	/// Summary description for SystemBackupDevice.
	/// </summary>
	public class SystemBackupDevice : WizardPage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label pnlBW14Label1;
		private System.Windows.Forms.Label pnlBW14Label2;
		private System.Windows.Forms.Label pnlBW14Label3;
		private System.Windows.Forms.Label pnlBW14Label4;
		private System.Windows.Forms.Label pnlBW14Label5;
		private System.Windows.Forms.Label pnlBW14Label6;
		private System.Windows.Forms.Label pnlBW14Label7;
		/// <summary>
		/// Read-only value boxes for the device details, filled in OnAboutToShow.
		/// </summary>
		private System.Windows.Forms.Label pnlBW14txtCapacity;
		private System.Windows.Forms.Label pnlBW14txtInterface;
		private System.Windows.Forms.Label pnlBW14txtDevice;
		private System.Windows.Forms.Label pnlBW14txtDrive;
		private TALDARENControls.TALDARENButton btnStartOver;
		private TALDARENControls.TALDARENButton btnBack;
		private TALDARENControls.TALDARENButton btnNext;
		public SystemBackupDevice()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			ScaleFont(true);
			this.DoubleBuffered = true;
		}

		public override void OnInitControls()
		{
			// Transfer mode swaps only the title and the information line; the other texts are
			// shared by both modes.
			if (IsTransfer())
			{
				lblPageTitle.Text = LoadString("TRNS0003");
				pnlBW14Label6.Text = LoadString("TRNS0004");
			}
			else
			{
				lblPageTitle.Text = LoadString("CCBW0022");
				pnlBW14Label6.Text = LoadString("DUPB0324");
			}
			pnlBW14Label1.Text = LoadString("DUPB0307");
			pnlBW14Label2.Text = LoadString("DUPB0308");
			pnlBW14Label3.Text = LoadString("DUPB0309");
			pnlBW14Label4.Text = LoadString("DUPB0310");
			pnlBW14Label5.Text = LoadString("DUPB0323");
			pnlBW14Label7.Text = LoadString("DUPB0325");
			btnStartOver.Text = LoadString("BUTN0023");
			btnBack.Text = LoadString("BUTN0003");
			btnNext.Text = LoadString("BUTN0014");
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", pnlBW14Label5);
			ApplyFontStyles("Information", pnlBW14Label6);
			ApplyFontStyles("Alert", pnlBW14Label7);
			ApplyFontStyles("ValueLabel", pnlBW14Label1);
			ApplyFontStyles("ValueLabel", pnlBW14Label2);
			ApplyFontStyles("ValueLabel", pnlBW14Label3);
			ApplyFontStyles("ValueLabel", pnlBW14Label4);
			ApplyFontStyles("ValueLabel",pnlBW14txtCapacity);
			ApplyFontStyles("ValueLabel",pnlBW14txtInterface);
			ApplyFontStyles("ValueLabel",pnlBW14txtDevice);
			ApplyFontStyles("ValueLabel",pnlBW14txtDrive);
			ApplyFontStyles("Button", btnStartOver);
			ApplyFontStyles("Button", btnBack);
			ApplyFontStyles("Button", btnNext);
			// Only the four value boxes get the edit box background, so they read as fields even
			// though they are labels.
			ApplyControlBackColor("EditBox", pnlBW14txtDrive);
			ApplyControlBackColor("EditBox", pnlBW14txtDevice);
			ApplyControlBackColor("EditBox", pnlBW14txtInterface);
			ApplyControlBackColor("EditBox", pnlBW14txtCapacity);
		}

		public override void OnAboutToShow()
		{
			MelroTix.CMainClass mc = MelroTix.CMainClass.GetInstance();
			// Read from the shared current device each time the page is about to show, so a letter
			// changed elsewhere shows up on return.
			pnlBW14txtDrive.Text = mc.pCurrentDevice.szDriveLetters;
			pnlBW14txtDevice.Text = mc.pCurrentDevice.szDeviceModel;
			pnlBW14txtInterface.Text = mc.pCurrentDevice.GetInterfaceString();
			pnlBW14txtCapacity.Text = mc.pCurrentDevice.szCapacity;
			btnStartOver.Enabled = true;
		}

		public override void OnDoneShowingAsync()
		{
			// When running silently, skip this wizard page altogether
			// and just go forward to the next (once this page has shown, so
			// that its own showing does not cover the pages that follow).
			if((MelroTix.CMainClass.GetInstance().nAppLevel & SubWizardMessage.AL_SILENT)!=0)
			{
				// The handler ignores its sender and arguments, so nulls are passed; in silent
				// mode it also skips the confirmation box.
				btnNext_Click(null,null);
				Application.DoEvents();
			}
		}

		public override void OnAdjustFonts()
		{
			// Languages not listed keep the font sizes set by the designer and ScaleFont; only
			// Spanish also shrinks the title.
			if( IsSpanish() )
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(8);
				btnStartOver.Font = GetButtonFontWithPointSize(8);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
			else if( IsJapanese() )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(10);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
			else if( IsGerman() )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(9);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
			else if( IsItalian() )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(10);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
			else if( IsDutch() )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(8);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
			}
			else if( IsFrench() )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(8);
				btnBack.Font = GetButtonFontWithPointSize(10);
				btnNext.Font = GetButtonFontWithPointSize(10);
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
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemBackupDevice));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.pnlBW14Label5 = new System.Windows.Forms.Label();
			this.pnlBW14Label4 = new System.Windows.Forms.Label();
			this.pnlBW14Label3 = new System.Windows.Forms.Label();
			this.pnlBW14Label2 = new System.Windows.Forms.Label();
			this.pnlBW14Label1 = new System.Windows.Forms.Label();
			this.pnlBW14txtCapacity = new System.Windows.Forms.Label();
			this.pnlBW14txtInterface = new System.Windows.Forms.Label();
			this.pnlBW14txtDevice = new System.Windows.Forms.Label();
			this.pnlBW14txtDrive = new System.Windows.Forms.Label();
			this.pnlBW14Label7 = new System.Windows.Forms.Label();
			this.pnlBW14Label6 = new System.Windows.Forms.Label();
			this.btnNext = new TALDARENControls.TALDARENButton();
			this.btnBack = new TALDARENControls.TALDARENButton();
			this.btnStartOver = new TALDARENControls.TALDARENButton();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// pnlBW14Label5
			// 
			resources.ApplyResources(this.pnlBW14Label5, "pnlBW14Label5");
			this.pnlBW14Label5.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14Label5.ForeColor = System.Drawing.Color.Purple;
			this.pnlBW14Label5.Name = "pnlBW14Label5";
			// 
			// pnlBW14Label4
			// 
			resources.ApplyResources(this.pnlBW14Label4, "pnlBW14Label4");
			this.pnlBW14Label4.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14Label4.Name = "pnlBW14Label4";
			// 
			// pnlBW14Label3
			// 
			resources.ApplyResources(this.pnlBW14Label3, "pnlBW14Label3");
			this.pnlBW14Label3.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14Label3.Name = "pnlBW14Label3";
			// 
			// pnlBW14Label2
			// 
			resources.ApplyResources(this.pnlBW14Label2, "pnlBW14Label2");
			this.pnlBW14Label2.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14Label2.Name = "pnlBW14Label2";
			// 
			// pnlBW14Label1
			// 
			resources.ApplyResources(this.pnlBW14Label1, "pnlBW14Label1");
			this.pnlBW14Label1.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14Label1.Name = "pnlBW14Label1";
			// 
			// pnlBW14txtCapacity
			// 
			resources.ApplyResources(this.pnlBW14txtCapacity, "pnlBW14txtCapacity");
			this.pnlBW14txtCapacity.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14txtCapacity.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlBW14txtCapacity.Name = "pnlBW14txtCapacity";
			// 
			// pnlBW14txtInterface
			// 
			resources.ApplyResources(this.pnlBW14txtInterface, "pnlBW14txtInterface");
			this.pnlBW14txtInterface.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14txtInterface.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlBW14txtInterface.Name = "pnlBW14txtInterface";
			// 
			// pnlBW14txtDevice
			// 
			resources.ApplyResources(this.pnlBW14txtDevice, "pnlBW14txtDevice");
			this.pnlBW14txtDevice.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14txtDevice.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlBW14txtDevice.Name = "pnlBW14txtDevice";
			// 
			// pnlBW14txtDrive
			// 
			resources.ApplyResources(this.pnlBW14txtDrive, "pnlBW14txtDrive");
			this.pnlBW14txtDrive.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pnlBW14txtDrive.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlBW14txtDrive.Name = "pnlBW14txtDrive";
			// 
			// pnlBW14Label7
			// 
			resources.ApplyResources(this.pnlBW14Label7, "pnlBW14Label7");
			this.pnlBW14Label7.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14Label7.ForeColor = System.Drawing.Color.Red;
			this.pnlBW14Label7.Name = "pnlBW14Label7";
			// 
			// pnlBW14Label6
			// 
			resources.ApplyResources(this.pnlBW14Label6, "pnlBW14Label6");
			this.pnlBW14Label6.BackColor = System.Drawing.Color.Transparent;
			this.pnlBW14Label6.ForeColor = System.Drawing.Color.Purple;
			this.pnlBW14Label6.Name = "pnlBW14Label6";
			// 
			// btnNext
			// 
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.BackColor = System.Drawing.Color.Transparent;
			this.btnNext.DesignModeResourceFile = "";
			this.btnNext.Name = "btnNext";
			this.btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnNext.UseVisualStyleBackColor = false;
			this.btnNext.WantShadow = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnBack
			// 
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.BackColor = System.Drawing.Color.Transparent;
			this.btnBack.DesignModeResourceFile = "";
			this.btnBack.Name = "btnBack";
			this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnBack.UseVisualStyleBackColor = false;
			this.btnBack.WantShadow = false;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnStartOver
			// 
			resources.ApplyResources(this.btnStartOver, "btnStartOver");
			this.btnStartOver.BackColor = System.Drawing.Color.Transparent;
			this.btnStartOver.DesignModeResourceFile = "";
			this.btnStartOver.Name = "btnStartOver";
			this.btnStartOver.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnStartOver.UseVisualStyleBackColor = false;
			this.btnStartOver.WantShadow = false;
			this.btnStartOver.Click += new System.EventHandler(this.btnStartOver_Click);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnStartOver);
			this.Controls.Add(this.pnlBW14Label5);
			this.Controls.Add(this.pnlBW14Label4);
			this.Controls.Add(this.pnlBW14Label3);
			this.Controls.Add(this.pnlBW14Label2);
			this.Controls.Add(this.pnlBW14Label1);
			this.Controls.Add(this.pnlBW14txtCapacity);
			this.Controls.Add(this.pnlBW14txtInterface);
			this.Controls.Add(this.pnlBW14txtDevice);
			this.Controls.Add(this.pnlBW14txtDrive);
			this.Controls.Add(this.pnlBW14Label7);
			this.Controls.Add(this.pnlBW14Label6);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "SystemBackupDevice";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnStartOver_Click(object sender, System.EventArgs e)
		{
			PageManager pm = PageManager.GetInstance();
			// When the wizard was opened from the device list, Start Over only goes back one page;
			// otherwise the stack is rewound to the first page of the current wizard, and for any
			// other wizard ID nothing happens.
			if ((MelroTix.CMainClass.GetInstance().nAppLevel&SubWizardMessage.AL_FROM_DEVLIST)!=0)
			{
				pm.PopPage();
			}
			else
			{
				WizardContext wc = pm.GetCurrentContext();
				if(wc.GetWizardID() == (int)WizardID.Options)
					pm.RewindStack("OptionsPage1");
				else if(wc.GetWizardID() == (int)WizardID.Settings)
				{
					SetContext sc = wc as SetContext;
					// A settings wizard returns to the installation prompt while installing and to
					// the backup set prompt for every other activity.
					if(sc.Activity == SetContext.ActivityEnum.kInstalling)
						pm.RewindStack("InstallationPrompt");
					else
						pm.RewindStack("BackupSetPrompt");
				}
				else if(wc.GetWizardID() == (int)WizardID.Installation)
					pm.RewindStack("DeviceListLauncher");
			}
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			PageManager.GetInstance().PopPage();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			MelroTix.CMainClass mc = MelroTix.CMainClass.GetInstance();
			PageManager pm = PageManager.GetInstance();
			//
			// If this wizard was launched in scheduling mode,
			// we want to go to the scheduling dialog as the next dialog.
			if ((mc.nAppLevel & MelroTix.CMainClass.SCHEDULING_ON)!=0 )
			{
				// In scheduling mode the scheduling page comes next and nothing is flushed here.
				pm.PushPage("SchedulingPrompt");
			}
			else if (IsTransfer() || ((mc.nAppLevel & SubWizardMessage.AL_SILENT) != 0) || 
				(MessageBox.Show(LoadString("CCGG0004"), LoadString("BAPP0002"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK))
			{
				// The confirmation box above appears only for a wizard that is neither a transfer
				// nor silent, because the || stops at the first true part; Cancel leaves the page
				// as it is.
				try
				{
					mc.FlushRegisteredBackupOptions();
					mc.pBackup.FlushRegisteredBackupSets(mc.nAppLevel);
				}
				catch (GalmeNia.stRegError e1)
				{
					// A registry error is handed to the host, and the flow still goes on to push
					// the next page.
					WizardApp.GetApp().GetHost().HandleError(e1);
				}
				// The formatter page comes next only when no fast transfer is running and the
				// first password status byte is zero or less; otherwise the bootable password page
				// is pushed.
				if(((mc.nAppLevel&MelroTix.CMainClass.FAST_TRANSFERING)==0)
					&& (mc.pCurrentDevice.btPasswordStatus[0]<=0))
				{
					pm.PushPage("FormatterPage");
				}
				else
				{
					PageManager.GetInstance().PushPage("BootablePassword");
				}
			}
		}
	}
}
