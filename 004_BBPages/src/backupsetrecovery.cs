/*
 * Shows one recovered backup set on a restore wizard page: its name, schedule, options, file
 * count, compressed and uncompressed sizes, and a list of source and destination paths. Each time
 * the page is about to show, the panel is cleared and refilled from the set held by the current
 * RestoreContext, which is kept in m_context. Browse lets the user pick another set through that
 * context and refills on success, and Cancel unwinds the page stack to the restore page. Helpers
 * compare the recovered set's ID and encryption data with those held by CMainClass, and can copy
 * the context's encryption objects into it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MelroTix;
using CyvaTix;
using TALDARENControls;
using GalmeNia;

namespace BBPages
{
	public partial class BackupSetRecovery : WizardPage
	{

		/* 
		 * members
		 */
		public RestoreContext m_context;

		/// <summary>
		/// Set to true each time OnInitControls runs; no other method in this class assigns it.
		/// </summary>
		private bool m_bBrowseFromRestorePage;
		/// <summary>
		/// Created over listView1 in OnInitControls, so OnInitControls must run before
		/// OnPageScaled, which dereferences it.
		/// </summary>
		private ListViewCustomizer m_customizer;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		private System.Windows.Forms.Label lblPageTitle;
		private TALDARENButton btnAccept;
		private TALDARENButton btnCancel;
		private System.Windows.Forms.Label labelnFilesInBackup;
		private System.Windows.Forms.Label labelCompressedSize;
		private System.Windows.Forms.Label labelUncompressedSize;
		private System.Windows.Forms.Label lblBoxnFilesInBackup;
		private System.Windows.Forms.Label lblBoxCompressedSize;
		private System.Windows.Forms.Label lblBoxUncompressedSize;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnSource;
		private System.Windows.Forms.ColumnHeader columnBackupTo;
		private System.Windows.Forms.Label labelBAckupSetName;
		private System.Windows.Forms.Label labelScheduledFor;
		private System.Windows.Forms.Label labelOptions;
		private System.Windows.Forms.Label labelBackupSetNameValue;
		private System.Windows.Forms.Label labelScheduledForValue;
		private System.Windows.Forms.Label labelOptionsValue;
		private TALDARENButton btnBrowse;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;

		/// <summary>
		/// These Win32 process-heap calls let IsDifferent pass native copies of managed byte arrays
		/// to CompareEncryptionData.
		/// </summary>
		[DllImport("kernel32.dll")]
		private static extern IntPtr GetProcessHeap();

		[DllImport("kernel32.dll")]
		private static unsafe extern byte* HeapAlloc(IntPtr hHeap, uint dwFlags, UIntPtr dwBytes);

		[DllImport("kernel32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static unsafe extern bool HeapFree(IntPtr hHeap, uint dwFlags, byte* lpMem);

		public BackupSetRecovery()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Scale fonts based on the Titles, Buttons, the default font "6", and the screen object
			ScaleFont(true);

			// To eliminate flicker:
			this.DoubleBuffered = true;
        }

		public override void OnInitControls()
		{
			m_bBrowseFromRestorePage = true;

			lblPageTitle.Text = LoadString("BSR00001");
			btnBrowse.Text = LoadString("BUTN0040");

			btnCancel.Text = LoadString("BUTN0008");
			btnAccept.Text = LoadString("BUTN0001");

			columnSource.Text = LoadString("DUPB0312");
			columnBackupTo.Text = LoadString("DUPB0313");

			this.labelBAckupSetName.Text = LoadString("DUPB0704");
			this.labelScheduledFor.Text = LoadString("DUPB0705");
			this.labelOptions.Text = LoadString("DUPB0088");

			this.labelnFilesInBackup.Text = LoadString("BSR00002");
			this.labelCompressedSize.Text = LoadString("BSR00003");
			this.labelUncompressedSize.Text = LoadString("BSR00004");

			m_customizer = new ListViewCustomizer(listView1);
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", this.lblPageTitle);	

			ApplyFontStyles("Button", this.btnAccept);
			ApplyFontStyles("Button", this.btnCancel);	
		}

		public override void OnAboutToShow()
		{
			// Clearing first means a set that fails to load leaves blank names and zero counts
			// rather than values from an earlier showing.
			ClearPanel();
			RestoreContext context;

			context = RestoreContext.GetCurrentAs();
			// IsDuplicatedSetID and IsEncryptionInfoChanged read the recovery set, user and
			// custodian from this field, so they depend on this method having run.
			m_context = context;		// Local

			FillPanel (context.m_RecoveryBackupSet);
		}

		public override void OnAdjustFonts()
		{
			// Only the first matching language branch applies; any other language keeps the sizes
			// set by ScaleFont.
			if(IsSpanish())
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(9);
			}
			else if(IsGerman())
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(9);
				btnBrowse.Font = GetButtonFontWithPointSize(9);
				btnCancel.Font = GetButtonFontWithPointSize(9);
				btnAccept.Font = GetButtonFontWithPointSize(9);
			}
			else if(IsDutch())
			{
				btnAccept.Font = GetButtonFontWithPointSize(11);	
			}
			else if( IsFrench())
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(11);	
			}
		}	

		public override void OnPageScaled()
		{
			m_customizer.AdjustColumnWidths();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BBPages.BackupSetRecovery));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.btnAccept = new TALDARENControls.TALDARENButton();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.btnBrowse = new TALDARENControls.TALDARENButton();
			this.labelnFilesInBackup = new System.Windows.Forms.Label();
			this.labelCompressedSize = new System.Windows.Forms.Label();
			this.labelUncompressedSize = new System.Windows.Forms.Label();
			this.lblBoxnFilesInBackup = new System.Windows.Forms.Label();
			this.lblBoxCompressedSize = new System.Windows.Forms.Label();
			this.lblBoxUncompressedSize = new System.Windows.Forms.Label();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnSource = new System.Windows.Forms.ColumnHeader();
			this.columnBackupTo = new System.Windows.Forms.ColumnHeader();
			this.labelBAckupSetName = new System.Windows.Forms.Label();
			this.labelScheduledFor = new System.Windows.Forms.Label();
			this.labelOptions = new System.Windows.Forms.Label();
			this.labelBackupSetNameValue = new System.Windows.Forms.Label();
			this.labelScheduledForValue = new System.Windows.Forms.Label();
			this.labelOptionsValue = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// btnAccept
			// 
			this.btnAccept.BackColor = System.Drawing.Color.Transparent;
			this.btnAccept.BottomMargin = 0F;
			this.btnAccept.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnAccept, "btnAccept");
			this.btnAccept.LeftMargin = 0F;
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnAccept.RightMargin = 0F;
			this.btnAccept.TopMargin = 0F;
			this.btnAccept.UseVisualStyleBackColor = false;
			this.btnAccept.WantShadow = false;
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.BottomMargin = 0F;
			this.btnCancel.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.LeftMargin = 0F;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnCancel.RightMargin = 0F;
			this.btnCancel.TopMargin = 0F;
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnBrowse
			// 
			this.btnBrowse.BackColor = System.Drawing.Color.Transparent;
			this.btnBrowse.BottomMargin = 0F;
			this.btnBrowse.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnBrowse, "btnBrowse");
			this.btnBrowse.LeftMargin = 0F;
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnBrowse.RightMargin = 0F;
			this.btnBrowse.TopMargin = 0F;
			this.btnBrowse.UseVisualStyleBackColor = false;
			this.btnBrowse.WantShadow = false;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// labelnFilesInBackup
			// 
			this.labelnFilesInBackup.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelnFilesInBackup, "labelnFilesInBackup");
			this.labelnFilesInBackup.ForeColor = System.Drawing.Color.Green;
			this.labelnFilesInBackup.Name = "labelnFilesInBackup";
			// 
			// labelCompressedSize
			// 
			this.labelCompressedSize.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelCompressedSize, "labelCompressedSize");
			this.labelCompressedSize.ForeColor = System.Drawing.Color.Green;
			this.labelCompressedSize.Name = "labelCompressedSize";
			// 
			// labelUncompressedSize
			// 
			this.labelUncompressedSize.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelUncompressedSize, "labelUncompressedSize");
			this.labelUncompressedSize.ForeColor = System.Drawing.Color.Green;
			this.labelUncompressedSize.Name = "labelUncompressedSize";
			// 
			// lblBoxnFilesInBackup
			// 
			this.lblBoxnFilesInBackup.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblBoxnFilesInBackup, "lblBoxnFilesInBackup");
			this.lblBoxnFilesInBackup.Name = "lblBoxnFilesInBackup";
			// 
			// lblBoxCompressedSize
			// 
			this.lblBoxCompressedSize.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblBoxCompressedSize, "lblBoxCompressedSize");
			this.lblBoxCompressedSize.Name = "lblBoxCompressedSize";
			// 
			// lblBoxUncompressedSize
			// 
			this.lblBoxUncompressedSize.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblBoxUncompressedSize, "lblBoxUncompressedSize");
			this.lblBoxUncompressedSize.Name = "lblBoxUncompressedSize";
			// 
			// listView1
			// 
            this.listView1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.columnSource,
																						this.columnBackupTo});
			this.listView1.FullRowSelect = true;
			this.listView1.HideSelection = false;
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.Name = "listView1";
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnSource
			// 
			resources.ApplyResources(this.columnSource, "columnSource");
			// 
			// columnBackupTo
			// 
			resources.ApplyResources(this.columnBackupTo, "columnBackupTo");
			// 
			// labelBAckupSetName
			// 
			this.labelBAckupSetName.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelBAckupSetName, "labelBAckupSetName");
			this.labelBAckupSetName.ForeColor = System.Drawing.Color.Green;
			this.labelBAckupSetName.Name = "labelBAckupSetName";
			// 
			// labelScheduledFor
			// 
			this.labelScheduledFor.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelScheduledFor, "labelScheduledFor");
			this.labelScheduledFor.ForeColor = System.Drawing.Color.Green;
			this.labelScheduledFor.Name = "labelScheduledFor";
			// 
			// labelOptions
			// 
			this.labelOptions.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelOptions, "labelOptions");
			this.labelOptions.ForeColor = System.Drawing.Color.Green;
			this.labelOptions.Name = "labelOptions";
			// 
			// labelBackupSetNameValue
			// 
			this.labelBackupSetNameValue.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelBackupSetNameValue, "labelBackupSetNameValue");
			this.labelBackupSetNameValue.Name = "labelBackupSetNameValue";
			// 
			// labelScheduledForValue
			// 
			this.labelScheduledForValue.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelScheduledForValue, "labelScheduledForValue");
			this.labelScheduledForValue.Name = "labelScheduledForValue";
			// 
			// labelOptionsValue
			// 
			this.labelOptionsValue.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.labelOptionsValue, "labelOptionsValue");
			this.labelOptionsValue.Name = "labelOptionsValue";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label1, "label1");
			this.label1.ForeColor = System.Drawing.Color.Green;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.label2, "label2");
			this.label2.ForeColor = System.Drawing.Color.Green;
			this.label2.Name = "label2";
			// 
			// BackupSetRecovery
			// 
			this.Controls.Add(this.labelOptionsValue);
			this.Controls.Add(this.labelScheduledForValue);
			this.Controls.Add(this.labelBackupSetNameValue);
			this.Controls.Add(this.labelOptions);
			this.Controls.Add(this.labelScheduledFor);
			this.Controls.Add(this.labelBAckupSetName);
			this.Controls.Add(this.listView1);
			this.Controls.Add(this.lblBoxUncompressedSize);
			this.Controls.Add(this.lblBoxCompressedSize);
			this.Controls.Add(this.lblBoxnFilesInBackup);
			this.Controls.Add(this.labelUncompressedSize);
			this.Controls.Add(this.labelCompressedSize);
			this.Controls.Add(this.labelnFilesInBackup);
			this.Controls.Add(this.btnAccept);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblPageTitle);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.RestoreWizard.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "BackupSetRecovery";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			ClearPanel();
			RestoreContext context;
			context = RestoreContext.GetCurrentAs();

			// The panel was already cleared, so if the browser returns false it stays empty, with
			// the counts showing "0".
			if( context.BackupSetRecoveryBrowser())
			{
				FillPanel(context.m_RecoveryBackupSet );
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Unwinds the wizard stack back to the page registered as "RestorePage".
			PageManager.GetInstance().RewindStack("RestorePage");
		}

		/// <summary>
		/// RecoveryBackupSet and its pSchedule are dereferenced without checks, so both must be
		/// non-null.
		/// </summary>
		private void FillPanel(CBackupSet RecoveryBackupSet)
		{
			listView1.Items.Clear(); // Start fresh

			this.labelBackupSetNameValue.Text = RecoveryBackupSet.Name;
			this.labelScheduledForValue.Text = 
				RecoveryBackupSet.pSchedule.GetScheduleString(true, 
				MelroTix.CAppStartup.GetInstance().m_nLangID).ToString();
			this.labelOptionsValue.Text = RecoveryBackupSet.GetOptionsString(true).ToString();

			ulong n;
			n  = RecoveryBackupSet.Files;
			// The trailing 0 makes zero show as "0" rather than an empty string; 1234567 becomes
			// "1,234,567", with the group separator taken from the current culture.
			this.lblBoxnFilesInBackup.Text = n.ToString("###,###,##0");
			n  = RecoveryBackupSet.CompressedSize;
			this.lblBoxCompressedSize.Text = n.ToString("###,###,##0");
			n  = RecoveryBackupSet.UncompressedSize;
			this.lblBoxUncompressedSize.Text = n.ToString("###,###,##0");

			// Add backup items: Step 1: Add the Item to the list
			ListViewItem li;
			CUtil util = MelroTix.CUtil.GetInstance();

			for (int i=0;i<RecoveryBackupSet.BackupItemCount;i++)
			{
				string backupTo;									// BackupTo must be shortened
				// Source paths are truncated to 50 characters and destinations to 20, and every
				// row uses image index 0.
				li = new ListViewItem(util.TruncatePath(RecoveryBackupSet.get_SourcePath(i).ToString(),50), 0);
				backupTo = util.TruncatePath(RecoveryBackupSet.get_BackupPath(i).ToString(), 20);
				li.SubItems.Add(backupTo);						// Update only the string BackupTo
				this.listView1.Items.Add(li);
			}
			this.listView1.BringToFront();
			this.listView1.Focus();
		}
		
		private void ClearPanel()
		{
			this.labelBackupSetNameValue.Text = "";
			this.labelScheduledForValue.Text = "";
			this.labelOptionsValue.Text = "";

			// These match what FillPanel would show for an empty set, so a cleared panel reads as
			// zero files and sizes.
			this.lblBoxnFilesInBackup.Text="0";
			this.lblBoxCompressedSize.Text= "0";
			this.lblBoxUncompressedSize.Text="0";
			this.listView1.Items.Clear();
			return;

		}

		/// <summary>
		/// A linear scan that breaks at the first set whose BackupSetID matches the recovery set's
		/// ID, compared case-sensitively. If there is no match, i ends equal to the count and
		/// nDupSetIndex is left unchanged; with three sets and a match at index 1, it returns true
		/// and sets nDupSetIndex to 1.
		/// </summary>
		private unsafe bool IsDuplicatedSetID(ref int nDupSetIndex)
		{
			int i;
			CMainClass main = CMainClass.GetInstance();

			// SetID duplication check
			for(i=0; i<main.pBackup.BackupSetCount; i++)
			{
				if(string.Compare(main.pBackup[i].BackupSetID, m_context.m_RecoveryBackupSet.BackupSetID) == 0)
					break;
			}
			if(i < main.pBackup.BackupSetCount)
			{
				nDupSetIndex = i;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks in a fixed order: the user key and encrypted data, the three user questions, then
		/// custodian 1's data and questions, then custodian 2's. It returns true at the first
		/// difference. The wait cursor is set here and is not restored in this method.
		/// </summary>
		private bool IsEncryptionInfoChanged()
		{
			Cursor.Current = Cursors.WaitCursor;

			CMainClass main = CMainClass.GetInstance();

			if(IsDifferent( main.pEncryptionUser.Key, m_context.m_User.Key))
				return true;

			if(IsDifferent(main.pEncryptionUser.EncryptedData, m_context.m_User.EncryptedData))
				return true;

			if(main.pEncryptionUser.Question1 != m_context.m_User.Question1
				|| main.pEncryptionUser.Question2 != m_context.m_User.Question2
				|| main.pEncryptionUser.Question3 != m_context.m_User.Question3 )
				return true;

			if( IsDifferent( main.pEncryptionCustodian.C1EncryptedData, m_context.m_Custodian.C1EncryptedData))
				return true;

			if(main.pEncryptionCustodian.C1Question1 != m_context.m_Custodian.C1Question1
				|| main.pEncryptionCustodian.C1Question2 != m_context.m_Custodian.C1Question2
				|| main.pEncryptionCustodian.C1Question3 != m_context.m_Custodian.C1Question3 )
				return true;
			if( IsDifferent( main.pEncryptionCustodian.C2EncryptedData, m_context.m_Custodian.C2EncryptedData))
				return true;

			if(main.pEncryptionCustodian.C2Question1 != m_context.m_Custodian.C2Question1
				|| main.pEncryptionCustodian.C2Question2 != m_context.m_Custodian.C2Question2
				|| main.pEncryptionCustodian.C2Question3 != m_context.m_Custodian.C2Question3 )
				return true;

			return false;
		}

		/// <summary>
		/// Copies each array into its own zero-filled process-heap block, then passes both blocks,
		/// their lengths and zero offsets to CompareEncryptionData; any nonzero result counts as
		/// different. A null array throws at its Length read before anything is allocated.
		/// </summary>
		private unsafe bool IsDifferent(byte[] Src, byte[] Dst)
		{

			Cursor.Current = Cursors.WaitCursor;

			int i, jj;
			byte* pByte, pByte2;
			int nLen, nLen2;

			bool bFlag = false;

			// 메모리를 할당한다.
			nLen = Src.Length;
			pByte = HeapAlloc(GetProcessHeap(), 0x00000008, (UIntPtr)(uint)nLen);	// HEAP_ZERO_MEMORY

			nLen2 = Dst.Length;
			pByte2 = HeapAlloc(GetProcessHeap(), 0x00000008, (UIntPtr)(uint)nLen2);	// HEAP_ZERO_MEMORY

			if(pByte != null && pByte2 != null)
			{
				for(i=0; i<nLen; i++)
				{
					pByte[i] = Src[i];
				}
				for(i=0; i<nLen2; i++)
				{
					pByte2[i] = Dst[i];
				}
				if(CompareEncryptionData(pByte, nLen, 0, pByte2, nLen2, 0) != 0)
				{
					bFlag = true;
				}
				else
				{
					bFlag = false;
				}
			}
			else
			{
				// If either allocation fails, the data is reported as different without being
				// compared.
				bFlag = true;
			}
			// Each block is freed only if its allocation succeeded, so a single failed allocation
			// still releases the other.
			if(pByte != null)
				HeapFree(GetProcessHeap(), 0, pByte);
			if(pByte2 != null)
				HeapFree(GetProcessHeap(), 0, pByte2);
			
			return bFlag;
		}

		/// <summary>
		/// Replaces both encryption objects in CMainClass with the ones held by the restore
		/// context.
		/// </summary>
		private void ReplaceEncryptionDataInMain()
		{
			CMainClass main = CMainClass.GetInstance();

			main.pEncryptionUser = m_context.m_User;
			main.pEncryptionCustodian = m_context.m_Custodian;
		}
	}
}
