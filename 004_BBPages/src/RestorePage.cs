/*
 * Lets the user choose between restoring data and disaster recovery, then leaves all wizards. The
 * Load handler selects data restore before the user can act. Next starts one of two programs from
 * the install folder, and which one depends on whether any backup set is not versioned; otherwise
 * it opens the disaster-recovery help file. Both paths then cancel every wizard through the same
 * handler as the Cancel button.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CyvaTix;
using TALDARENControls;

using BBPages;
using MelroTix;
using GalmeNia;

namespace BBPages
{
	/// <summary>
	/// Summary description for RestorePage.
	/// </summary>
	public class RestorePage : CyvaTix.WizardPage
	{
		#region Constructors/Destructors
		public RestorePage()
		{
			InitializeComponent();
			this.ScaleFont(true);

			this.DoubleBuffered = true;
		}
		#endregion

		#region Page Event Handlers
		public override void OnInitControls()
		{
			this.lblPageTitle.Text = this.LoadString("CCRW0005");
			this.lblCaption.Text = this.LoadString("CCRW0006");
			this.rbtnDataRestore.Text = this.LoadString("CCRW0007");
			this.rbtnDisasterRecovery.Text = this.LoadString("CCRW0008");

            this.btnCancel.Text = this.LoadString("BUTN0008");
            this.btnBack.Text = this.LoadString("BUTN0003");
            this.btnNext.Text = this.LoadString("BUTN0014");
		}

        public override void OnApplyPageStyles()
        {
            base.ApplyFontStyles("Title", lblPageTitle);
            base.ApplyFontStyles("RadioAndCheckbox", rbtnDataRestore);
            base.ApplyFontStyles("RadioAndCheckbox", rbtnDisasterRecovery);
            base.ApplyFontStyles("Information", lblCaption);
            base.ApplyFontStyles("Button", btnCancel);
            base.ApplyFontStyles("Button", btnBack);
            base.ApplyFontStyles("Button", btnNext);
        }

		public override void OnAdjustFonts()
		{

		}
		#endregion


		#region Protected Member Overrides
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
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestorePage));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.rbtnDataRestore = new System.Windows.Forms.RadioButton();
			this.rbtnDisasterRecovery = new System.Windows.Forms.RadioButton();
			this.btnBack = new TALDARENControls.TALDARENButton();
			this.btnNext = new TALDARENControls.TALDARENButton();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.lblCaption = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// rbtnDataRestore
			// 
			resources.ApplyResources(this.rbtnDataRestore, "rbtnDataRestore");
			this.rbtnDataRestore.BackColor = System.Drawing.Color.Transparent;
			this.rbtnDataRestore.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbtnDataRestore.Name = "rbtnDataRestore";
			this.rbtnDataRestore.TabStop = true;
			this.rbtnDataRestore.UseVisualStyleBackColor = false;
			// 
			// rbtnDisasterRecovery
			// 
			resources.ApplyResources(this.rbtnDisasterRecovery, "rbtnDisasterRecovery");
			this.rbtnDisasterRecovery.BackColor = System.Drawing.Color.Transparent;
			this.rbtnDisasterRecovery.ForeColor = System.Drawing.SystemColors.ControlText;
			this.rbtnDisasterRecovery.Name = "rbtnDisasterRecovery";
			this.rbtnDisasterRecovery.TabStop = true;
			this.rbtnDisasterRecovery.UseVisualStyleBackColor = false;
			// 
			// btnBack
			// 
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.BackColor = System.Drawing.Color.Transparent;
			this.btnBack.BottomMargin = 0F;
			this.btnBack.DesignModeResourceFile = "";
			this.btnBack.LeftMargin = 0F;
			this.btnBack.Name = "btnBack";
			this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnBack.RightMargin = 0F;
			this.btnBack.TopMargin = 0F;
			this.btnBack.UseVisualStyleBackColor = false;
			this.btnBack.WantShadow = false;
			// 
			// btnNext
			// 
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.BackColor = System.Drawing.Color.Transparent;
			this.btnNext.BottomMargin = 0F;
			this.btnNext.DesignModeResourceFile = "";
			this.btnNext.LeftMargin = 0F;
			this.btnNext.Name = "btnNext";
			this.btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnNext.RightMargin = 0F;
			this.btnNext.TopMargin = 0F;
			this.btnNext.UseVisualStyleBackColor = false;
			this.btnNext.WantShadow = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.BottomMargin = 0F;
			this.btnCancel.DesignModeResourceFile = "";
			this.btnCancel.LeftMargin = 0F;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnCancel.RightMargin = 0F;
			this.btnCancel.TopMargin = 0F;
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblCaption
			// 
			resources.ApplyResources(this.lblCaption, "lblCaption");
			this.lblCaption.BackColor = System.Drawing.Color.Transparent;
			this.lblCaption.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblCaption.Name = "lblCaption";
			// 
			// RestorePage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.rbtnDisasterRecovery);
			this.Controls.Add(this.rbtnDataRestore);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.RestorePage.Background";
			this.DesignModeResourceFile = "";
			this.Name = "RestorePage";
			this.Load += new System.EventHandler(this.RestorePage_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Private Member Variables
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.RadioButton rbtnDataRestore;
		private System.Windows.Forms.RadioButton rbtnDisasterRecovery;
		private TALDARENControls.TALDARENButton btnBack;
		private TALDARENControls.TALDARENButton btnNext;
        private TALDARENControls.TALDARENButton btnCancel;
		#endregion

		#region Private Member Event Handlers
		private void RestorePage_Load(object sender, System.EventArgs e)
		{
			// Ensures one option is always selected, so Next never runs without a choice.
			this.rbtnDataRestore.Checked = true;
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// With only two radio buttons, anything other than data restore is treated as disaster
			// recovery.
			if (this.rbtnDataRestore.Checked)
				this.OnDataRestore(sender, e);
			else
				this.OnDisasterRecovery(sender, e);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
            PageManager.GetInstance().CancelAllWizards(true);
		}

		private void OnDataRestore(object sender, System.EventArgs e)
		{
			int nCounter;

			CMainClass oMainClass = CMainClass.GetInstance();
            bool bNonVersionedSetFound = false;

            // Look for any backup set that is not versioned
            for (nCounter = 0; nCounter < oMainClass.pBackup.BackupSetCount; nCounter++)
            {
                if (!oMainClass.pBackup[nCounter].Versioned)
                {
                    bNonVersionedSetFound = true;
                    break;
                }
            }

            CRegistryAccess oRegistryAccess = CRegistryAccess.GetInstance();
            ResourceLoader oResLoader = ResourceLoader.GetInstance();

            string sLaunchPath = oRegistryAccess.GetAppInstallFolder();

            string sProgName;
            if (bNonVersionedSetFound)
                sProgName = oResLoader.LoadUntranslatedString("BAPP0006");
            else
                sProgName = oResLoader.LoadUntranslatedString("BAPP0011");

            // Plain concatenation with no separator added, so this relies on the install folder
            // string ending in a path separator.
            sLaunchPath = String.Format("{0}{1}", sLaunchPath, sProgName);

            // The shell starts the program; disposing the Process object releases only its handle
            // and leaves the started program running.
            using (Process proc = new Process())
            {
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.FileName = sLaunchPath;
                proc.Start();
            }

            // Closes every wizard after the launch, exactly as if Cancel had been pressed.
            this.btnCancel_Click(null, null);
        }

		private void OnDisasterRecovery(object sender, System.EventArgs e)
		{
			// Built the same way as the launch path, so it also depends on the folder ending in a
			// separator.
			string sBBDRChmFile = CRegistryAccess.GetInstance().GetAppInstallFolder() + "BBDisasterRecovery.chm";

            // Add language id to the help file name
            CHelp oHelp = new CHelp();
            sBBDRChmFile = oHelp.TranslateHelpPath(sBBDRChmFile);

			// Opens the translated help file with this page as the parent control.
			Help.ShowHelp(this, sBBDRChmFile);

            this.btnCancel_Click(null, null);
		}
		#endregion
	}
}
