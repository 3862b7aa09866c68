/*
 * Shows, on one wizard page, how many files and bytes the current backup list's progress has
 * recorded, and offers Back, Compare List and Next actions. All three actions and the totals work
 * on the same shared list, BackupManager.GetInstance().CurrentBackupSetList. OnInitControls loads
 * localized texts and OnApplyPageStyles applies named skin styles. OnAboutToShow re-enables the
 * buttons and recomputes the totals. Both Compare List and Next end by handing control back to
 * BackupManager.ContinueBackup, unless the compare returns its cancel code.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CyvaTix;
using TALDARENControls;
using MelroTix;

namespace BBPages
{
	/// <summary>
	/// Summary description for CompareListPage.
	/// </summary>
	public class CompareListPage : CyvaTix.WizardPage
	{
		/// <summary>
		/// Only Dispose reads this container; InitializeComponent never assigns it, so it stays
		/// null and the null check there skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label pnlCompareListlblTitle4;
		private System.Windows.Forms.Label pnlCompareListlblTitle3;
		private System.Windows.Forms.Label pnlCompareListlblTitle2;
		private System.Windows.Forms.Label pnlCompareListlblBytes;
		private System.Windows.Forms.Label pnlCompareListlblFiles;
		private System.Windows.Forms.Label pnlCompareListlblTitle;
        private TALDARENControls.TALDARENButton btnNext;
		private TALDARENControls.TALDARENButton btnCompareList;
		private TALDARENControls.TALDARENButton btnBack;




		public CompareListPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			ScaleFont(true);
			// Reduce Flickering
			DoubleBuffered = true;
		}

		public override void OnInitControls()
		{
			lblPageTitle.Text = LoadString("CCBW0034");

			pnlCompareListlblTitle.Text = LoadString("CCBW0035");
			pnlCompareListlblTitle2.Text = LoadString("CCBW0036");
			pnlCompareListlblTitle3.Text = LoadString("CCBW0037");
			pnlCompareListlblTitle4.Text = LoadString("CCBW0038");

			btnBack.Text = LoadString("BUTN0003");
			btnCompareList.Text = LoadString("BUTN0039");
			btnNext.Text = LoadString("BUTN0014");
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title",lblPageTitle);
			ApplyFontStyles("Information",pnlCompareListlblTitle);
			ApplyFontStyles("Information",pnlCompareListlblTitle4);
			ApplyFontStyles("StaticLabel",pnlCompareListlblTitle3);
			ApplyFontStyles("StaticLabel",pnlCompareListlblTitle2);
			ApplyFontStyles("ValueLabel",pnlCompareListlblBytes);
			ApplyFontStyles("ValueLabel",pnlCompareListlblFiles);
			ApplyFontStyles("Button",btnNext);
			ApplyFontStyles("Button",btnCompareList);
			ApplyFontStyles("Button",btnBack);

			ApplyControlBackColor("EditBox", pnlCompareListlblBytes);
			ApplyControlBackColor("EditBox", pnlCompareListlblFiles);
		}

		public override void OnAboutToShow()
		{
			// Activate all, in case we came back from comparing wizard
			btnBack.Enabled = true;
			btnCompareList.Enabled = true;
			btnNext.Enabled = true;

			// display the sizes to be purged
			BackupManager bm = BackupManager.GetInstance();
			CBackupList cbl = bm.CurrentBackupSetList;
			CBackupList.BackupProgress bp = cbl.bpProgress;
			
			// Calculate the total purge file
			ulong n64TotalPurgedAmount = bp.n64PurgeSize + bp.n64TotalAmount;
			// The count adds the purged files to the total files, just as the byte sum above adds
			// purge size to total amount. For example, 500 purged plus 1500 total shows 2000.
			uint nTotalPurgedCount = bp.nPurgedCount + bp.nTotalFiles;

			// The trailing 0 placeholder makes zero print as "0" rather than an empty string;
			// 1234567 prints as 1,234,567 where the culture's group separator is a comma.
			pnlCompareListlblFiles.Text = nTotalPurgedCount.ToString("###,###,##0");
			// CUtil.TruncateSize turns the raw byte total into the display text, so the formatting
			// differs from the file count above.
			pnlCompareListlblBytes.Text = CUtil.GetInstance().TruncateSize(n64TotalPurgedAmount);
		}

		protected override void Dispose(bool disposing )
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareListPage));
			this.pnlCompareListlblTitle4 = new System.Windows.Forms.Label();
			this.pnlCompareListlblTitle3 = new System.Windows.Forms.Label();
			this.pnlCompareListlblTitle2 = new System.Windows.Forms.Label();
			this.pnlCompareListlblBytes = new System.Windows.Forms.Label();
			this.pnlCompareListlblFiles = new System.Windows.Forms.Label();
			this.pnlCompareListlblTitle = new System.Windows.Forms.Label();
			this.btnNext = new TALDARENControls.TALDARENButton();
			this.btnCompareList = new TALDARENControls.TALDARENButton();
			this.btnBack = new TALDARENControls.TALDARENButton();
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pnlCompareListlblTitle4
			// 
			resources.ApplyResources(this.pnlCompareListlblTitle4, "pnlCompareListlblTitle4");
			this.pnlCompareListlblTitle4.BackColor = System.Drawing.Color.Transparent;
			this.pnlCompareListlblTitle4.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlCompareListlblTitle4.Name = "pnlCompareListlblTitle4";
			// 
			// pnlCompareListlblTitle3
			// 
			resources.ApplyResources(this.pnlCompareListlblTitle3, "pnlCompareListlblTitle3");
			this.pnlCompareListlblTitle3.BackColor = System.Drawing.Color.Transparent;
			this.pnlCompareListlblTitle3.Name = "pnlCompareListlblTitle3";
			// 
			// pnlCompareListlblTitle2
			// 
			resources.ApplyResources(this.pnlCompareListlblTitle2, "pnlCompareListlblTitle2");
			this.pnlCompareListlblTitle2.BackColor = System.Drawing.Color.Transparent;
			this.pnlCompareListlblTitle2.Name = "pnlCompareListlblTitle2";
			// 
			// pnlCompareListlblBytes
			// 
			this.pnlCompareListlblBytes.BackColor = System.Drawing.Color.Transparent;
			this.pnlCompareListlblBytes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pnlCompareListlblBytes, "pnlCompareListlblBytes");
			this.pnlCompareListlblBytes.Name = "pnlCompareListlblBytes";
			this.pnlCompareListlblBytes.UseMnemonic = false;
			// 
			// pnlCompareListlblFiles
			// 
			this.pnlCompareListlblFiles.BackColor = System.Drawing.Color.Transparent;
			this.pnlCompareListlblFiles.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pnlCompareListlblFiles, "pnlCompareListlblFiles");
			this.pnlCompareListlblFiles.Name = "pnlCompareListlblFiles";
			this.pnlCompareListlblFiles.UseMnemonic = false;
			// 
			// pnlCompareListlblTitle
			// 
			resources.ApplyResources(this.pnlCompareListlblTitle, "pnlCompareListlblTitle");
			this.pnlCompareListlblTitle.BackColor = System.Drawing.Color.Transparent;
			this.pnlCompareListlblTitle.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlCompareListlblTitle.Name = "pnlCompareListlblTitle";
			// 
			// btnNext
			// 
			this.btnNext.BackColor = System.Drawing.Color.Transparent;
            this.btnNext.BottomMargin = 0F;
            this.btnNext.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.LeftMargin = 0F;
			this.btnNext.Name = "btnNext";
            this.btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnNext.RightMargin = 0F;
            this.btnNext.TopMargin = 0F;
			this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.WantShadow = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnCompareList
			// 
			this.btnCompareList.BackColor = System.Drawing.Color.Transparent;
            this.btnCompareList.BottomMargin = 0F;
            this.btnCompareList.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnCompareList, "btnCompareList");
            this.btnCompareList.LeftMargin = 0F;
			this.btnCompareList.Name = "btnCompareList";
            this.btnCompareList.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnCompareList.RightMargin = 0F;
            this.btnCompareList.TopMargin = 0F;
			this.btnCompareList.UseVisualStyleBackColor = false;
            this.btnCompareList.WantShadow = false;
			this.btnCompareList.Click += new System.EventHandler(this.btnCompareList_Click);
			// 
			// btnBack
			// 
			this.btnBack.BackColor = System.Drawing.Color.Transparent;
            this.btnBack.BottomMargin = 0F;
            this.btnBack.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.LeftMargin = 0F;
			this.btnBack.Name = "btnBack";
            this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnBack.RightMargin = 0F;
            this.btnBack.TopMargin = 0F;
			this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.WantShadow = false;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// CompareListPage
			// 
			this.Controls.Add(this.lblPageTitle);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnCompareList);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.pnlCompareListlblTitle4);
			this.Controls.Add(this.pnlCompareListlblTitle3);
			this.Controls.Add(this.pnlCompareListlblTitle2);
			this.Controls.Add(this.pnlCompareListlblBytes);
			this.Controls.Add(this.pnlCompareListlblFiles);
			this.Controls.Add(this.pnlCompareListlblTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.BackupWizard.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "CompareListPage";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			// Back leaves this page through HideTransientPage rather than PopPage, unlike the
			// ordinary wizard pages.
			PageManager.GetInstance().HideTransientPage();
		}

		private void btnCompareList_Click(object sender, System.EventArgs e)
		{
			BackupManager bmEngine = BackupManager.GetInstance();
			CBackupList cbl = bmEngine.CurrentBackupSetList;

			// A new engine is built on every click from the startup singleton's version, language
			// and admin flag.
			CBBEngine engine =	new CBBEngine(CAppStartup.GetInstance().m_nMajor, 
				CAppStartup.GetInstance().m_nLangID, 
				CAppStartup.GetInstance().m_bUserAdmin);

			// Deactivate here, in case it takes time
			btnBack.Enabled = false;
			btnCompareList.Enabled = false;
			btnNext.Enabled = false;

			// show the hourglass, could take time
			Cursor.Current = Cursors.WaitCursor;

			// Neither branch below re-enables the buttons disabled above. OnAboutToShow turns them
			// back on if this page is shown again.
			uint nRet = engine.CreateCompareList(cbl); 

			// 1067 means the compare was cancelled
			if(nRet == 1067)
			{
				// Go directly to end of wizard for cancellation
				PageManager pmPageManager = PageManager.GetInstance();
				// On cancel, the page stack is rewound to "SetsEditor" and ContinueBackup is not
				// called.
				pmPageManager.RewindStack("SetsEditor");

				// Notify the host that backup has completed
				WizardApp.GetApp().GetHost().NotifyBackupComplete();
			}
			else
			{
				bmEngine.ContinueBackup();
			}
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			BackupManager bmEngine = BackupManager.GetInstance();

			CBackupList cbl = bmEngine.CurrentBackupSetList;

			// Next skips the compare, lowers the shared list's nBackupProcess by two and then
			// calls ContinueBackup, which therefore reads the lowered value. The compare path
			// calls ContinueBackup with nBackupProcess unchanged.
			cbl.nBackupProcess -= 2;

			bmEngine.ContinueBackup();
		}
	}
}
