/*
 * Partitions and formats the current backup device, either straight away behind a progress bar or,
 * in expert mode, through a partition list the user can edit first. OnAboutToShow fills the device
 * labels and calls DisplayPartitionInfo at once for expert users, while other users reach it from
 * OnDoneShowingAsync after the page is shown. DisplayPartitionInfo picks the mode and then either
 * lists a proposed layout through ShowPartitions or runs LaunchPartitioningProcess directly. In
 * expert mode the context menu edits copies of partitions kept in each row's Tag, and m_nPartCount
 * follows the row count. Next rebuilds the device's partition list from those rows before
 * partitioning. After a successful run the system backup set is marked, given a schedule and
 * backed up.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MelroTix;
using GalmeNia;
using TALDARENControls;
using CyvaTix;
using System.Text;

namespace BBPages
{
    public partial class FormatterPage : WizardPage
    {
		/// <summary>
		/// Wizard IDs compared with the context's GetWizardID, both to choose expert mode in
		/// DisplayPartitionInfo and to choose where Start Over rewinds to.
		/// </summary>
		private const int WIZARDID_BACKUPONANYBOMB = 3;
		private const int WIZARDID_SETTINGSWIZARD = 4;
		private const int WIZARDID_BACKUPSET_RUNNOW = 5;
		private const int WIZARDID_USB_REINSTALL = 7;
		/// <summary>
		/// Result of PartitionAndFormatDevice that makes DisplayPartitionInfo check the devices
		/// again or rescan the bus before listing partitions.
		/// </summary>
		private const int AP_RETURNED_NEED_RESCAN_BUS = 2;
		/// <summary>
		/// Bit tested in nMajor: when set, devices are checked again through BackupManager;
		/// otherwise RESCAN_BUS is called with the device's access string.
		/// </summary>
		private const int MAJOR_CH4_LOCAL_DEVICE = 4;
		/// <summary>
		/// Bit tested in nAppLevel: when set, the system set is made unattended (Unattended = 1).
		/// </summary>
		private const int APP_LEVEL_BUGSSTATION5 = 8;

		/// <summary>
		/// Static so that btnStartOver_Click can read it; DisplayPartitionInfo sets it only around
		/// its own call, so Start Over goes to DeviceListLauncher whatever the wizard is.
		/// </summary>
		public static bool redo = false;
		private MenuItem menuItem_addPart;
		private MenuItem menuItem_removePart;
		/// <summary>
		/// Row count of pnlFormatterDstList, free rows included; the context menu uses it to find
		/// the last and second-to-last rows.
		/// </summary>
		private int m_nPartCount;
		/// <summary>
		/// Set by the add and remove menu items and cleared by ShowPartitions; it decides whether
		/// Next rebuilds the device list and which layout LaunchPartitioningProcess asks for.
		/// </summary>
		private bool m_bUserMadeChanges;
		private uint m_n32BlockTotal;
		/// <summary>
		/// Text that marks a free-space row; rows are told apart from partitions by comparing their
		/// first column with this string.
		/// </summary>
		private string m_strFreeSpace;
		private bool m_bEnableExpertUI;
		private bool m_bSelectFirstItem;
		private bool m_bDiags;
		private bool m_bFirstBackup;
		/// <summary>
		/// Taken from bit 14 of the device type; when true, the diagnostics flag passed to
		/// PartitionAndFormatDevice is true whatever chkDiags shows.
		/// </summary>
		private bool m_bAlwaysRemoveDiags;
        /// <summary>
        /// Created on each chkDiags change; its first tick stops it and reruns
        /// DisplayPartitionInfo.
        /// </summary>
        private System.Windows.Forms.Timer m_timer = null;
		private MelroTix.CLog m_log;
		private GalmeNia.ListViewCustomizer m_customizer;

        private IContainer components = null;
		private Label lblPageTitle;
		private Label pnlFormatterCapacity;
		private Label pnlFormatterDevice;
		private Label pnlFormatterInterface;
		private Label pnlFormatterlblAdv;
		private Label pnlFormatterlblFiles;
		private Label pnlFormatterTotal;
		private CheckBox chkDiags;
		private ColumnHeader pnlFormatterDstColumn1;
		private ColumnHeader pnlFormatterDstColumn2;
		private ColumnHeader pnlFormatterDstColumn3;
		private ColumnHeader pnlFormatterDstColumn4;
        private ContextMenu rightClickMenu;
        private ImageList ImageListSmall;
        private ListView pnlFormatterDstList;
        private ProgressBar pnlFormatterProgress;
        private TALDARENButton btnBack;
		private TALDARENButton btnNext;
		private TALDARENButton btnStartOver;

        public FormatterPage()
        {
			m_nPartCount = 0;
			m_bUserMadeChanges = false;
			m_n32BlockTotal = 0;
			m_bEnableExpertUI = false;

			// Creates every control that ScaleFont and the later initialisation calls work on, so
			// it has to run first.
			InitializeComponent();
			ScaleFont( true );
			this.DoubleBuffered = true;

            if (m_log == null)
            {
                m_log = new MelroTix.CLog();
            }
        }

        public override void OnInitControls()
        {
			pnlFormatterDstColumn1.Text = LoadString( "DUPB0416" );
			pnlFormatterDstColumn2.Text = LoadString( "DUPB0412" );
			pnlFormatterDstColumn3.Text = LoadString( "DUPB0413" );
			pnlFormatterDstColumn4.Text = LoadString( "DUPB0415" );
			btnStartOver.Text = LoadString( "BUTN0023" );
			btnBack.Text = LoadString( "BUTN0003" );
			btnNext.Text = LoadString( "BUTN0014" );

			// The free-space marker is the resource text with its last character removed. An empty
			// resource string would make Remove throw, because the start index would be -1.
			StringBuilder sb = new StringBuilder( LoadString( "DUPB0028" ) );
			sb.Remove( sb.Length - 1, 1 );
			m_strFreeSpace = sb.ToString();

			// The menu items are built here rather than in the designer, so their Click handlers
			// are attached once per OnInitControls; rightClickMenu_Popup enables or disables them
			// before each display.
			menuItem_addPart = new MenuItem( LoadString( "CCSW0042" ) );
			menuItem_removePart = new MenuItem( LoadString( "CCSW0043" ) );
			menuItem_addPart.Click += new EventHandler( this.menuItem_addPart_Click );
			menuItem_removePart.Click += new EventHandler( this.menuItem_removePart_Click );
			rightClickMenu.MenuItems.Add( menuItem_addPart );
			rightClickMenu.MenuItems.Add( menuItem_removePart );

			SetToolTip(pnlFormatterDstList, LoadString("CCTT0018"));

			// OnPageScaled uses the customizer, so it needs OnInitControls to have run before it.
			m_customizer = new ListViewCustomizer( pnlFormatterDstList );
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles( "Title", lblPageTitle );
			ApplyFontStyles( "Information", pnlFormatterlblAdv );

			ApplyFontStyles( "ValueLabel", pnlFormatterDevice );
			ApplyFontStyles( "ValueLabel", pnlFormatterInterface );
			ApplyFontStyles( "ValueLabel", pnlFormatterCapacity );
			ApplyFontStyles( "ValueLabel", pnlFormatterlblFiles );
			ApplyFontStyles( "ValueLabel", pnlFormatterTotal );

			ApplyFontStyles( "RadioAndCheckbox", chkDiags );

			ApplyFontStyles( "Button", btnBack );
			ApplyFontStyles( "Button", btnNext );
			ApplyFontStyles( "Button", btnStartOver );

			ApplyControlBackColor( "EditBox", pnlFormatterDevice );
			ApplyControlBackColor( "EditBox", pnlFormatterInterface );
			ApplyControlBackColor( "EditBox", pnlFormatterCapacity );
			ApplyControlBackColor( "EditBox", pnlFormatterTotal );

			ApplyControlBackColor( "EditBox", pnlFormatterProgress );
			ApplyControlForeColor( "Progress", pnlFormatterProgress );

			ApplyControlBackColor( "ListView", pnlFormatterDstList );
		}

		public override void OnAboutToShow()
		{
			// display it
			CMainClass pMainClass = CMainClass.GetInstance();

			pnlFormatterDevice.Text = pMainClass.pCurrentDevice.szDeviceModel;
			pnlFormatterInterface.Text = pMainClass.pCurrentDevice.GetInterfaceString();
			pnlFormatterCapacity.Text = pMainClass.pCurrentDevice.szCapacity;
			// The bar runs 0 to 100 and is reset on each show; LaunchPartitioningProcess moves it
			// to 10 before the native call and to 100 after a success.
			pnlFormatterProgress.Maximum = 100;
			pnlFormatterProgress.Value = 0;
			pnlFormatterProgress.Step = 1;

			chkDiags.Visible = false;
			chkDiags.Checked = false;

			m_bFirstBackup = true;

			// Bit 14 of nDeviceType decides diagnostics removal: for 0x4001, >>14 gives 1 and &1
			// gives 1, so true; for 0x8000, >>14 gives 2 and &1 gives 0, so false.
			byte nRemoveDiags = (byte)( ( pMainClass.pCurrentDevice.nDeviceType >> 14 ) & 1 );
			m_bAlwaysRemoveDiags = nRemoveDiags != 0;

			// Only a SetContext with kExpert skill builds the list before showing. Any other
			// context, including one that is not a SetContext (null compares unequal), gets
			// DisplayPartitionInfo from OnDoneShowingAsync instead.
			if( (PageManager.GetInstance().GetCurrentContext() as SetContext)?.SkillLevel == SetContext.SkillLevelEnum.kExpert )
			{
				DisplayPartitionInfo();
			}

			return;
		}

		public override void OnDoneShowingAsync()
		{
			if( (PageManager.GetInstance().GetCurrentContext() as SetContext)?.SkillLevel != SetContext.SkillLevelEnum.kExpert )
			{
				DisplayPartitionInfo();
			}
		}

		/// <summary>
		/// Each column width is replaced by the resource loader's scaled value of its current
		/// width.
		/// </summary>
		public virtual void OnScaleControls(System.Drawing.Size oldSize, System.Drawing.Size newSize)
		{
			ResourceLoader rl = ResourceLoader.GetInstance();

			pnlFormatterDstColumn1.Width = rl.ScaleWidth( pnlFormatterDstColumn1.Width );
			pnlFormatterDstColumn2.Width = rl.ScaleWidth( pnlFormatterDstColumn2.Width );
			pnlFormatterDstColumn3.Width = rl.ScaleWidth( pnlFormatterDstColumn3.Width );
			pnlFormatterDstColumn4.Width = rl.ScaleWidth( pnlFormatterDstColumn4.Width );
		}

		public override void OnAdjustFonts()
		{
			// Languages are tested in this order and the first match wins; a language not listed
			// keeps the designer fonts. Only Spanish also shrinks the title.
			if( IsSpanish() == true )
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(8.0F);

				btnStartOver.Font = GetButtonFontWithPointSize(8.0F);
				btnBack.Font = GetButtonFontWithPointSize(10.0F);
				btnNext.Font = GetButtonFontWithPointSize(10.0F);
			}
			else if( IsJapanese() == true )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(10.0F);
				btnBack.Font = GetButtonFontWithPointSize(10.0F);
				btnNext.Font = GetButtonFontWithPointSize(10.0F);
			}
			else if( IsGerman() == true )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(9.0F);
				btnBack.Font = GetButtonFontWithPointSize(10.0F);
				btnNext.Font = GetButtonFontWithPointSize(10.0F);
			}
			else if( IsItalian() == true )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(10.0F);
				btnBack.Font = GetButtonFontWithPointSize(10.0F);
				btnNext.Font = GetButtonFontWithPointSize(10.0F);
			}
			else if( IsDutch() == true )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(8.0F);
				btnBack.Font = GetButtonFontWithPointSize(10.0F);
				btnNext.Font = GetButtonFontWithPointSize(10.0F);
			}
			else if( IsFrench() == true )
			{
				btnStartOver.Font = GetButtonFontWithPointSize(8.0F);
				btnBack.Font = GetButtonFontWithPointSize(10.0F);
				btnNext.Font = GetButtonFontWithPointSize(10.0F);
			}
		}

		public override void OnPageScaled()
		{
			m_customizer.AdjustColumnWidths();
		}

		public unsafe void DisplayPartitionInfo()
		{
			// Rebuilds the page from the start: rows are cleared and expert mode is decided again,
			// because chkDiags changes also lead here through TimerTicked.
			WizardContext pContext = PageManager.GetInstance().GetCurrentContext();

			pnlFormatterDstList.Items.Clear();
			m_bEnableExpertUI = false;

			// Expert mode needs "/USB-Reinstall" to be absent from the command line. Given that,
			// the run-now and USB-reinstall wizards are always expert, and the other wizards are
			// expert only for a kExpert SetContext. With the switch present, the progress path is
			// taken.
			if( System.Environment.CommandLine.IndexOf( "/USB-Reinstall" ) < 0 )
			{
				if( pContext.GetWizardID() != WIZARDID_BACKUPSET_RUNNOW && pContext.GetWizardID() != WIZARDID_USB_REINSTALL )
				{
					if( (pContext as SetContext)?.SkillLevel == SetContext.SkillLevelEnum.kExpert )
						m_bEnableExpertUI = true;
				}
				else
				{
					m_bEnableExpertUI = true;
				}
			}

			// The mode's UI is set before the blocking work, so the buttons are disabled while the
			// device is partitioned; SetExpertUI(false) keeps them disabled until ShowPartitions
			// has filled the list.
			if( m_bEnableExpertUI == true )
			{
				m_bSelectFirstItem = true;
				SetExpertUI( false );
			}
			else
			{
				m_bSelectFirstItem = false;
				SetProgressUI();
			}
			int pResult = 0;
			CMainClass pMainClass = CMainClass.GetInstance();

			try
			{
				if( m_bEnableExpertUI == true )
				{
					this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

					if(m_log != null && m_log.nLoggingLevel != 0)
						CLog.Message( "BBPages::FormatterPage::DisplayPartitionInfo: -> Calling to PartitionAndFormatDevice", 1 );

					byte pDiagsEnabled;

					// The native call gets diagnostics enabled when either the box is checked or
					// the device type requires removal.
					if( chkDiags.Checked == true || m_bAlwaysRemoveDiags == true )
					{
						pDiagsEnabled = (byte)1;
					}
					else
					{
						pDiagsEnabled = (byte)0;
					}

                    // This call passes true, true, whereas LaunchPartitioningProcess passes
                    // !bUserLayout, false. The list that follows is built from the device's
                    // pPartition after this call returns.
                    pResult = Module1.PartitionAndFormatDevice(Module1.GetBBOptions(), true, true, BackupManager.IsBootedFromFailSafe(), pDiagsEnabled != 0);

					this.Cursor = System.Windows.Forms.Cursors.Default;

					// On result 32 the error is shown and Start Over runs with redo false, so the
					// rewind target follows the wizard ID; the list is not built.
					if( pResult == 32 )
					{
						MessageBox.Show( LoadString( "CCGG0028" ), LoadUntranslatedString( "BAPP0001" ), MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
						btnStartOver_Click( null, null );
						return;
					}

					// Any other nonzero result that is not the rescan code falls through to
					// ShowPartitions as well.
					if( pResult == AP_RETURNED_NEED_RESCAN_BUS )
					{
						if( ( pMainClass.nMajor & MAJOR_CH4_LOCAL_DEVICE ) != 0 )
						{
							BackupManager.GetInstance().BASE_CheckDevice( true, false, LoadString( "DUPB0104" ) );
							BackupManager.GetInstance().BASE_CheckDevice( false, false, LoadString( "DUPB0037" ) );

							CMainClass.GetInstance().GetDeviceOptions();
						}
						else
						{
							CDevice pDevice = pMainClass.pCurrentDevice;
							Module1.RESCAN_BUS( pDevice.pAccessString, pDevice.nDeviceType );
						}
					}

					// The list is filled first and the buttons are enabled only after it, so Next
					// cannot act on an empty list.
					ShowPartitions();
					SetExpertUI( true );
				}
				else
				{
					// A nonzero result has already been reported by LaunchPartitioningProcess.
					// Setting redo makes btnStartOver_Click rewind to DeviceListLauncher, and it
					// is cleared straight after because it is static and shared.
					if( LaunchPartitioningProcess( false ) != 0 )
					{
						redo = true;
						btnStartOver_Click( null, null );
                        redo = false;
						return;
					}
				}
			}
			catch(System.Exception ex)
			{
				CLog.Message( "BBPages::FormatterPage::OnDoneShowingAsync: Exception Occurred", 1 );
				CLog.Message( ex.ToString(), 1 );
			}
		}

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
		/// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormatterPage));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.btnNext = new TALDARENControls.TALDARENButton();
			this.btnBack = new TALDARENControls.TALDARENButton();
			this.btnStartOver = new TALDARENControls.TALDARENButton();
			this.pnlFormatterTotal = new System.Windows.Forms.Label();
			this.pnlFormatterProgress = new System.Windows.Forms.ProgressBar();
			this.pnlFormatterDevice = new System.Windows.Forms.Label();
			this.pnlFormatterInterface = new System.Windows.Forms.Label();
			this.pnlFormatterCapacity = new System.Windows.Forms.Label();
			this.pnlFormatterDstList = new System.Windows.Forms.ListView();
			this.pnlFormatterDstColumn1 = new System.Windows.Forms.ColumnHeader();
			this.pnlFormatterDstColumn2 = new System.Windows.Forms.ColumnHeader();
			this.pnlFormatterDstColumn3 = new System.Windows.Forms.ColumnHeader();
			this.pnlFormatterDstColumn4 = new System.Windows.Forms.ColumnHeader();
			this.rightClickMenu = new System.Windows.Forms.ContextMenu();
			this.ImageListSmall = new System.Windows.Forms.ImageList(this.components);
			this.pnlFormatterlblFiles = new System.Windows.Forms.Label();
			this.pnlFormatterlblAdv = new System.Windows.Forms.Label();
			this.chkDiags = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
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
			this.btnNext.Click += new System.EventHandler(this.btnAccept_Click);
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
			// btnStartOver
			// 
			this.btnStartOver.BackColor = System.Drawing.Color.Transparent;
			this.btnStartOver.BottomMargin = 0F;
			this.btnStartOver.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnStartOver, "btnStartOver");
			this.btnStartOver.LeftMargin = 0F;
			this.btnStartOver.Name = "btnStartOver";
			this.btnStartOver.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnStartOver.RightMargin = 0F;
			this.btnStartOver.TopMargin = 0F;
			this.btnStartOver.UseVisualStyleBackColor = false;
			this.btnStartOver.WantShadow = false;
			this.btnStartOver.Click += new System.EventHandler(this.btnStartOver_Click);
			// 
			// pnlFormatterTotal
			// 
			this.pnlFormatterTotal.BackColor = System.Drawing.Color.Transparent;
			this.pnlFormatterTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pnlFormatterTotal, "pnlFormatterTotal");
			this.pnlFormatterTotal.Name = "pnlFormatterTotal";
			// 
			// pnlFormatterProgress
			// 
			resources.ApplyResources(this.pnlFormatterProgress, "pnlFormatterProgress");
			this.pnlFormatterProgress.Name = "pnlFormatterProgress";
			// 
			// pnlFormatterDevice
			// 
			resources.ApplyResources(this.pnlFormatterDevice, "pnlFormatterDevice");
			this.pnlFormatterDevice.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pnlFormatterDevice.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlFormatterDevice.Name = "pnlFormatterDevice";
			// 
			// pnlFormatterInterface
			// 
			resources.ApplyResources(this.pnlFormatterInterface, "pnlFormatterInterface");
			this.pnlFormatterInterface.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pnlFormatterInterface.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlFormatterInterface.Name = "pnlFormatterInterface";
			// 
			// pnlFormatterCapacity
			// 
			resources.ApplyResources(this.pnlFormatterCapacity, "pnlFormatterCapacity");
			this.pnlFormatterCapacity.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pnlFormatterCapacity.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlFormatterCapacity.Name = "pnlFormatterCapacity";
			// 
			// pnlFormatterDstList
			// 
			this.pnlFormatterDstList.AutoArrange = false;
			this.pnlFormatterDstList.BackColor = System.Drawing.Color.WhiteSmoke;
			this.pnlFormatterDstList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.pnlFormatterDstColumn1,
            this.pnlFormatterDstColumn2,
            this.pnlFormatterDstColumn3,
            this.pnlFormatterDstColumn4});
			this.pnlFormatterDstList.ContextMenu = this.rightClickMenu;
			this.pnlFormatterDstList.FullRowSelect = true;
			this.pnlFormatterDstList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			resources.ApplyResources(this.pnlFormatterDstList, "pnlFormatterDstList");
			this.pnlFormatterDstList.MultiSelect = false;
			this.pnlFormatterDstList.Name = "pnlFormatterDstList";
			this.pnlFormatterDstList.SmallImageList = this.ImageListSmall;
			this.pnlFormatterDstList.UseCompatibleStateImageBehavior = false;
			this.pnlFormatterDstList.View = System.Windows.Forms.View.Details;
			// 
			// pnlFormatterDstColumn1
			// 
			resources.ApplyResources(this.pnlFormatterDstColumn1, "pnlFormatterDstColumn1");
			// 
			// pnlFormatterDstColumn2
			// 
			resources.ApplyResources(this.pnlFormatterDstColumn2, "pnlFormatterDstColumn2");
			// 
			// pnlFormatterDstColumn3
			// 
			resources.ApplyResources(this.pnlFormatterDstColumn3, "pnlFormatterDstColumn3");
			// 
			// pnlFormatterDstColumn4
			// 
			resources.ApplyResources(this.pnlFormatterDstColumn4, "pnlFormatterDstColumn4");
			// 
			// rightClickMenu
			// 
			this.rightClickMenu.Popup += new System.EventHandler(this.rightClickMenu_Popup);
			// 
			// ImageListSmall
			// 
			this.ImageListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageListSmall.ImageStream")));
			this.ImageListSmall.TransparentColor = System.Drawing.Color.Transparent;
			this.ImageListSmall.Images.SetKeyName(0, "");
			this.ImageListSmall.Images.SetKeyName(1, "");
			this.ImageListSmall.Images.SetKeyName(2, "");
			// 
			// pnlFormatterlblFiles
			// 
			this.pnlFormatterlblFiles.BackColor = System.Drawing.Color.Transparent;
			this.pnlFormatterlblFiles.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.pnlFormatterlblFiles, "pnlFormatterlblFiles");
			this.pnlFormatterlblFiles.Name = "pnlFormatterlblFiles";
			// 
			// pnlFormatterlblAdv
			// 
			this.pnlFormatterlblAdv.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pnlFormatterlblAdv, "pnlFormatterlblAdv");
			this.pnlFormatterlblAdv.ForeColor = System.Drawing.Color.Purple;
			this.pnlFormatterlblAdv.Name = "pnlFormatterlblAdv";
			// 
			// chkDiags
			// 
			this.chkDiags.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.chkDiags, "chkDiags");
			this.chkDiags.Name = "chkDiags";
			this.chkDiags.UseVisualStyleBackColor = false;
			this.chkDiags.CheckedChanged += new System.EventHandler(this.chkDiags_CheckedChanged);
			// 
			// FormatterPage
			// 
			this.Controls.Add(this.chkDiags);
			this.Controls.Add(this.pnlFormatterlblAdv);
			this.Controls.Add(this.pnlFormatterlblFiles);
			this.Controls.Add(this.pnlFormatterTotal);
			this.Controls.Add(this.pnlFormatterProgress);
			this.Controls.Add(this.pnlFormatterDevice);
			this.Controls.Add(this.pnlFormatterInterface);
			this.Controls.Add(this.pnlFormatterCapacity);
			this.Controls.Add(this.pnlFormatterDstList);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnStartOver);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "FormatterPage";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}

		#endregion

		private void MarkSetForBackup()
		{
			CMainClass pMainClass = CMainClass.GetInstance();

			// Clears Scheduled on each set up to the first system set, then resets and schedules
			// that set and stops. For sets [A, B system, C], A becomes unscheduled, B is scheduled
			// and C is left as it was.
			for( int i = 0; i < pMainClass.pBackup.BackupSetCount; i++ )
			{
				CBackupSet pSet = pMainClass.pBackup[ i ];

				pSet.Scheduled = false;

				if( pSet.SystemBackup == false )
					continue;

				pSet.Scanned = 0;
				pSet.Backups = 0;
				pSet.Scheduled = true;
				// Only an empty name gets the default name; a null name stays null.
				if( pSet.Name != null && pSet.Name.Length == 0 )
				{
					pSet.Name = LoadString( "CCBW0006" );
				}

				SystemExcludes pSystemExcludes = new SystemExcludes( pSet );
				pSystemExcludes.GetSystemExclusionList();

				break;
			}

			return;
		}

		private void SetProgressUI()
		{
			lblPageTitle.Text = LoadString( "DUPB1000" );

			// Any selected row is deselected and unfocused so no row stays highlighted during the
			// run, and focus moves to Next if it can take it.
			if( pnlFormatterDstList.SelectedItems.Count != 0 )
			{
				pnlFormatterDstList.SelectedItems[0].Focused = false;
				pnlFormatterDstList.SelectedItems[0].Selected = false;

				if( btnNext.CanFocus == true )
				{
					btnNext.Focus();
				}
			}

			pnlFormatterProgress.Visible = true;
			pnlFormatterTotal.Visible = true;
			pnlFormatterlblAdv.Visible = false;

			btnStartOver.Enabled = false;
			btnBack.Enabled = false;
			btnNext.Enabled = false;

			chkDiags.Visible = false;

			// Update repaints at once because the caller goes on to a blocking native call.
			Update();
		}

		private void SetExpertUI( [MarshalAs( UnmanagedType.U1 )] bool bReady )
		{
			// bReady false is used while the proposed layout is being worked out; true enables all
			// three buttons once the list is filled or a partitioning run has failed.
			lblPageTitle.Text = LoadString( "CCSW0026" );

			pnlFormatterProgress.Visible = false;
			pnlFormatterTotal.Visible = false;
			pnlFormatterlblAdv.Visible = true;
			pnlFormatterlblAdv.Text = LoadString( "CCSW0027" );

			if( bReady == true )
			{
				btnStartOver.Enabled = true;
				btnBack.Enabled = true;
				btnNext.Enabled = true;
			}
			else
			{
				btnStartOver.Enabled = false;
				btnBack.Enabled = false;
				btnNext.Enabled = false;
			}

			Update();
		}

		private unsafe void btnBack_Click(object sender, System.EventArgs e)
		{
			PageManager pPageManager = PageManager.GetInstance();
			// Pops this page, and pops one more when the BootablePassword page is in the path.
			pPageManager.PopPage();
            if (pPageManager.IsPageInPath(pPageManager.GetPageNamed("BootablePassword")))
            {
                pPageManager.PopPage();
            }
		}

		private unsafe void btnStartOver_Click(object sender, System.EventArgs e)
		{
			PageManager pPageManager = PageManager.GetInstance();
			WizardContext pContext = pPageManager.GetCurrentContext();

            // redo is tested first, so it overrides the wizard ID. Wizard IDs not listed here, and
            // a settings wizard whose context is not a SetContext, leave the stack as it is.
            if (redo)
            {
				pPageManager.RewindStack( "DeviceListLauncher" );
			}
            else if (pContext.GetWizardID() == WIZARDID_USB_REINSTALL)
            {
				pPageManager.RewindStack("DeviceListLauncher");
			}
			else if (pContext.GetWizardID() == WIZARDID_BACKUPSET_RUNNOW)
			{
				pPageManager.RewindStack( "OptionsPage1" );
			}
			else if (pContext.GetWizardID() == WIZARDID_SETTINGSWIZARD)
			{
				SetContext pSetContext = pContext as SetContext;

				if (pSetContext != null)
				{
					if( pSetContext.Activity == SetContext.ActivityEnum.kInstalling )
					{
						pPageManager.RewindStack( "InstallationPrompt" );
					}
					else
					{
						pPageManager.RewindStack( "BackupSetPrompt" );
					}
				}
			}
			else if (pContext.GetWizardID() == WIZARDID_BACKUPONANYBOMB)
			{
				pPageManager.RewindStack( "DeviceListLauncher" );
			}
		}

		private void menuItem_removePart_Click(object sender, System.EventArgs e)
		{
			// Works only on a selected row that is not already free space. The row is turned into
			// free space in place, and its Tag keeps the partition's values.
			if( pnlFormatterDstList.SelectedItems.Count != 0 && string.Compare( pnlFormatterDstList.SelectedItems[0].Text, m_strFreeSpace ) != 0 )
			{
				m_bUserMadeChanges = true;

				ListViewItem lvi = pnlFormatterDstList.SelectedItems[0];

				lvi.Text = m_strFreeSpace;
				lvi.SubItems[2].Text = LoadString( "DUPB0328" );
				lvi.SubItems[3].Text = LoadString( "DUPB0328" );

				// For any row but the last, the next row's length is added to this one and the
				// next row is removed. Popup enables Remove only when that next row is free. For
				// 2048 + 4096 blocks the row shows TruncateSizeDisplay(6144 × 512 = 3,145,728
				// bytes).
				if( pnlFormatterDstList.SelectedItems[0].Index != m_nPartCount - 1 )
				{
					CPartitionList.DrivePartition cur = (CPartitionList.DrivePartition)( pnlFormatterDstList.SelectedItems[ 0 ].Tag );
					CPartitionList.DrivePartition next = (CPartitionList.DrivePartition)( pnlFormatterDstList.Items[ pnlFormatterDstList.SelectedItems[0].Index + 1 ].Tag );

					cur.ulLength = next.ulLength + cur.ulLength;

					CUtil pUtil = CUtil.GetInstance();
					lvi.SubItems[1].Text = pUtil.TruncateSizeDisplay( cur.ulLength * 512 );

					pnlFormatterDstList.Items.RemoveAt( pnlFormatterDstList.SelectedItems[0].Index + 1 );
					m_nPartCount--;
				}

				pnlFormatterDstList.Update();
			}
		}

		private void menuItem_addPart_Click(object sender, System.EventArgs e)
		{
			// The selected row's Tag is copied into pNew, so the dialog edits the copy. Cancelling
			// leaves the row and its free-space Tag untouched.
			if( pnlFormatterDstList.SelectedItems.Count == 0 )
				return;

			ListViewItem lvi = pnlFormatterDstList.SelectedItems[0];
			int nIndex = lvi.Index;
			CPartitionList pPartitionList = CMainClass.GetInstance().pCurrentDevice.pPartition;
			CPartitionList.DrivePartition pFree = (CPartitionList.DrivePartition)( lvi.Tag );
			CPartitionList.DrivePartition pNew = new CPartitionList.DrivePartition();
			CPartitionList.DrivePartition pDevPart = null;

			ConvertToManagedPartition( pFree, pNew );

			// the diagnostics partition that stood here keeps its size and format
			if( nIndex < pPartitionList.nPartitionCount && pPartitionList[ nIndex ].bDiag == true )
			{
				pDevPart = pPartitionList[ nIndex ];
			}

			CCreatePartition dlgCreate = new CCreatePartition( pNew, pDevPart, true );
			if( dlgCreate.ShowDialog( this ) != DialogResult.OK )
				return;

			m_bUserMadeChanges = true;

			CUtil pUtil = CUtil.GetInstance();
			// Each added partition is primary, and its size text is worked out from blocks of 512
			// bytes.
			pNew.bPrimary = true;
			pNew.strSize = pUtil.TruncateSizeDisplay( (ulong)pNew.ulLength * 512 );

			lvi.Text = pNew.strDriveLetter;
			lvi.ImageIndex = pNew.bDiag ? 1 : 0;
			lvi.SubItems[1].Text = pNew.strSize;
			lvi.SubItems[2].Text = pNew.strFormat;
			lvi.SubItems[3].Text = pNew.strType;
			lvi.Tag = pNew;

			// the free space that is left follows the new partition
			if( pNew.ulLength < pFree.ulLength )
			{
				CPartitionList.DrivePartition pRest = new CPartitionList.DrivePartition();

				ConvertToManagedPartition( pFree, pRest );
				// The remainder starts just past the new partition. For a free row at block 63
				// with 10000 blocks and a new partition of 4000, it starts at 4063 with 6000
				// blocks.
				pRest.ulStartBlock = pNew.ulStartBlock + pNew.ulLength;
				pRest.ulHidBlocks = pRest.ulStartBlock;
				pRest.ulLength = pFree.ulLength - pNew.ulLength;
				pRest.bDiag = false;
				pRest.bFlushed = false;
				if( pNew.strDriveLetter != null && pNew.strDriveLetter.Length != 0 )
				{
					// The next drive letter follows the new one: "E:" gives 'F' + ":" = "F:". An
					// empty letter leaves the copied value in place.
					pRest.strDriveLetter = (char)( pNew.strDriveLetter[0] + 1 ) + ":";
				}

				ListViewItem lviRest = new ListViewItem( m_strFreeSpace, 2 );
				lviRest.SubItems.Add( pUtil.TruncateSizeDisplay( (ulong)pRest.ulLength * 512 ) );
				lviRest.SubItems.Add( LoadString( "DUPB0328" ) );
				lviRest.SubItems.Add( LoadString( "DUPB0328" ) );
				lviRest.Tag = pRest;
				// The remainder is inserted right after the new row and m_nPartCount grows to
				// match, keeping Popup's last-row tests right.
				pnlFormatterDstList.Items.Insert( nIndex + 1, lviRest );
				m_nPartCount++;
			}

			pnlFormatterDstList.Update();
		}

		/// <summary>
		/// Lists the device's partitions as BBPart would lay them out (pPartition), each with a
		/// copy of its partition that the user's changes go to; the first is selected for the expert.
		/// </summary>
		private void ShowPartitions()
		{
			CPartitionList pPartitionList = CMainClass.GetInstance().pCurrentDevice.pPartition;
			CUtil pUtil = CUtil.GetInstance();

			// The counters are reset because ShowPartitions rebuilds from the device list and
			// drops earlier edits.
			m_nPartCount = 0;
			m_bUserMadeChanges = false;

			// nTotalItems covers free entries as well. chType 0 marks a free row (image 2);
			// otherwise a diagnostics partition gets image 1 and any other gets image 0.
			for( int i = 0; i < pPartitionList.nTotalItems; i++ )
			{
				CPartitionList.DrivePartition pLocal = new CPartitionList.DrivePartition();
				ConvertToManagedPartition( pPartitionList[ i ], pLocal );

				bool bFree = pLocal.chType == 0;
				ListViewItem lvi = new ListViewItem( bFree ? m_strFreeSpace : pLocal.strDriveLetter, bFree ? 2 : pLocal.bDiag ? 1 : 0 );
				// Lengths are in 512-byte blocks: 2048 blocks are passed as 1,048,576 bytes.
				lvi.SubItems.Add( pUtil.TruncateSizeDisplay( (ulong)pLocal.ulLength * 512 ) );
				lvi.SubItems.Add( bFree ? LoadString( "DUPB0328" ) : pLocal.strFormat );
				lvi.SubItems.Add( bFree ? LoadString( "DUPB0328" ) : pLocal.strType );
				lvi.Tag = pLocal;
				pnlFormatterDstList.Items.Add( lvi );
				m_nPartCount++;
			}

			// Only expert mode asks for the first row to be selected, and only when the list has
			// rows.
			if( m_bSelectFirstItem == true && m_nPartCount != 0 )
			{
				pnlFormatterDstList.Items[0].Selected = true;
			}
		}

		/// <summary>
		/// Next on the expert's list: the device is partitioned as the list shows it (as BBPart lays
		/// it out when the user changed nothing). A failure leaves the list to try again.
		/// </summary>
		private void btnAccept_Click(object sender, System.EventArgs e)
		{
			if( m_bUserMadeChanges == true )
			{
				// The device list is emptied and refilled from the non-free rows in list order.
				// Each entry counts as both a partition and a primary, so the three counters end
				// equal.
				CPartitionList pPartitionList = CMainClass.GetInstance().pCurrentDevice.pPartition;

				pPartitionList.RemoveAllPartitions();
				pPartitionList.nTotalItems = 0;
				pPartitionList.nPartitionCount = 0;
				pPartitionList.nPrimaryCount = 0;

				foreach( ListViewItem lvi in pnlFormatterDstList.Items )
				{
					if( string.Compare( lvi.Text, m_strFreeSpace ) == 0 )
						continue;

					pPartitionList.AddPartition( (CPartitionList.DrivePartition)( lvi.Tag ) );
					pPartitionList.nTotalItems++;
					pPartitionList.nPartitionCount++;
					pPartitionList.nPrimaryCount++;
				}
			}

			// On failure the buttons are enabled again so the user can retry or start over, and
			// the rows stay as edited. On success the buttons stay disabled from SetProgressUI.
			if( LaunchPartitioningProcess( m_bUserMadeChanges ) != 0 )
			{
				SetExpertUI( true );
			}
		}

		/// <summary>
		/// Partitions and formats the device (the user's layout, or BBPart's), showing the progress;
		/// then looks at the devices again, so that the device shows its new partitions, and backs up
		/// the system set to it. Returns 0, or the error after telling the user.
		/// </summary>
		private unsafe int LaunchPartitioningProcess( [MarshalAs( UnmanagedType.U1 )] bool bUserLayout )
		{
			CMainClass pMainClass = CMainClass.GetInstance();

			// Progress UI first, so the buttons are disabled for the whole blocking run.
			SetProgressUI();
			pnlFormatterTotal.Text = LoadString( "DUPB1001" );
			pnlFormatterProgress.Value = 10;
			pnlFormatterProgress.Update();

			if( m_log != null && m_log.nLoggingLevel != 0 )
				CLog.Message( "BBPages::FormatterPage::LaunchPartitioningProcess: -> Calling to PartitionAndFormatDevice", 1 );

			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			// !bUserLayout is true when the layout is left to the native module; the diagnostics
			// flag follows the same rule as in DisplayPartitionInfo.
			int nResult = Module1.PartitionAndFormatDevice( Module1.GetBBOptions(), !bUserLayout, false, BackupManager.IsBootedFromFailSafe(), chkDiags.Checked || m_bAlwaysRemoveDiags );
			this.Cursor = System.Windows.Forms.Cursors.Default;

			// On failure the code is logged and a generic error is shown; the caller decides what
			// happens next.
			if( nResult != 0 )
			{
				CLog.Message( "BBPages::FormatterPage::LaunchPartitioningProcess: PartitionAndFormatDevice returned " + nResult, 1 );
				MessageBox.Show( LoadString( "CCGG0028" ), LoadUntranslatedString( "BAPP0001" ), MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				return nResult;
			}

			pnlFormatterProgress.Value = 100;
			Module1.gq( Module1.GetBBOptions(), 1, pMainClass.nLangID );
			// Device options are read again after a success so the device reflects its new state
			// before the backup set is used.
			pMainClass.GetDeviceOptions();

			// The novice's installation backs the whole system up to the device it has just made ready:
			// its set joins the sets as the system set.
			SetContext context = PageManager.GetInstance().GetCurrentContext() as SetContext;
			// Only an installing, system-type SetContext with no system backup yet adds its set.
			if( context != null && context.Activity == SetContext.ActivityEnum.kInstalling && context.BackupType == SetContext.BackupTypeEnum.kSystem && !context.SystemBackupExists() )
			{
				CBackupSet pSystemSet = context.BackupSetData;
				pSystemSet.SystemBackup = true;
				// The source is the root of the system directory plus "*.*", and the target is the
				// device's first drive letter. "C:\Windows\System32" and "EF" give "C:\*.*" and
				// "E:\". szDriveLetters has to be non-empty for Substring.
				pSystemSet.AddBackupItem( System.IO.Path.GetPathRoot( Environment.SystemDirectory.Length != 0 ? Environment.SystemDirectory : "/" ) + "*.*", pMainClass.pCurrentDevice.szDriveLetters.Substring( 0, 1 ) + ":\\" );
				pMainClass.PostInstall( pSystemSet );
			}

			// Marking, scheduling and launching each act on the system set; with no system set,
			// MarkSetForBackup unschedules every set and SetScheduleAsDefaultToSystemSet changes
			// nothing.
			MarkSetForBackup();
			SetScheduleAsDefaultToSystemSet();
			BackupManager.GetInstance().LaunchBackup();
			return 0;
		}

		private void chkDiags_CheckedChanged(object sender, System.EventArgs e)
		{
			// The rerun is put off by 100 ms through a timer so the checkbox event returns before
			// DisplayPartitionInfo's long native call starts.
			m_timer = new Timer();
			m_timer.Tick += new System.EventHandler( TimerTicked );
			m_timer.Interval = 100;
			m_timer.Start();
		}

		private void rightClickMenu_Popup(object sender, System.EventArgs e)
		{
			// With nothing selected both items are disabled and the method ends, so the later
			// tests always have a selected row.
			if( pnlFormatterDstList.SelectedItems.Count == 0 )
			{
				menuItem_addPart.Enabled = false;
				menuItem_removePart.Enabled = false;
				return;
			}

			int nIndex = pnlFormatterDstList.SelectedItems[0].Index;

			// Add is offered only on free rows. Beyond the device's partition count it is always
			// offered; otherwise it is refused when the device has a diagnostics partition at that
			// index longer than the free row.
			if( string.Compare( pnlFormatterDstList.SelectedItems[0].Text, m_strFreeSpace ) == 0 )
			{
				CPartitionList pPartitionList = CMainClass.GetInstance().pCurrentDevice.pPartition;

				if( nIndex >= pPartitionList.nPartitionCount )
				{
					menuItem_addPart.Enabled = true;
				}
				else
				{
					CPartitionList.DrivePartition pCurrentPartition = pPartitionList[ nIndex ];
					CPartitionList.DrivePartition pNewPartition = (CPartitionList.DrivePartition)( pnlFormatterDstList.SelectedItems[0].Tag );

					if( pCurrentPartition.bDiag == true && pCurrentPartition.ulLength > pNewPartition.ulLength )
					{
						menuItem_addPart.Enabled = false;
					}
					else
					{
						menuItem_addPart.Enabled = true;
					}
				}
			}
			else
			{
				menuItem_addPart.Enabled = false;
			}

			if( pnlFormatterDstList.SelectedItems.Count != 0 )
			{
				// Remove is offered for a non-free last row, or a non-free second-to-last row
				// followed by free space. With rows [C:, D:, Free], D: qualifies and C: does not.
				if( ( nIndex == m_nPartCount - 1 && string.Compare( pnlFormatterDstList.SelectedItems[0].Text, m_strFreeSpace ) != 0 ) ||
					( nIndex == m_nPartCount - 2 && string.Compare( pnlFormatterDstList.SelectedItems[0].Text, m_strFreeSpace ) != 0 && string.Compare( pnlFormatterDstList.Items[ nIndex + 1 ].Text, m_strFreeSpace ) == 0 ) )
				{
					menuItem_removePart.Enabled = true;
				}
				else
				{
					menuItem_removePart.Enabled = false;
				}
			}
			else
			{
				menuItem_removePart.Enabled = false;
			}
		}

		unsafe private void ConvertToManagedPartition( CPartitionList.DrivePartition pDll, CPartitionList.DrivePartition pLocal )
		{
			// Copies field by field into a separate object, so edits to list rows leave the
			// device's own partition objects alone until Next rebuilds the list.
			pLocal.bBcdPart = pDll.bBcdPart;
			pLocal.bDiag = pDll.bDiag;
			pLocal.bFlushed = pDll.bFlushed;
			pLocal.bPrimary = pDll.bPrimary;
			pLocal.chBoot = pDll.chBoot;
			pLocal.chPartNum = pDll.chPartNum;
			pLocal.chType = pDll.chType;
			pLocal.ulHidBlocks = pDll.ulHidBlocks;
			pLocal.ulLength = pDll.ulLength;
			pLocal.ulStartBlock = pDll.ulStartBlock;
			pLocal.strDriveLetter = pDll.strDriveLetter;
			pLocal.strFormat = pDll.strFormat;
			pLocal.strSize = pDll.strSize;
			pLocal.strType = pDll.strType;

			return;
		}

		private void TimerTicked(object sender, System.EventArgs args)
		{
			// The timer is stopped before the work so it fires only once for each checkbox change.
			m_timer.Stop();
			DisplayPartitionInfo();
		}

		unsafe private void SetScheduleAsDefaultToSystemSet()
		{
			if (m_log != null && m_log.nLoggingLevel != 0)
				CLog.Message("BBPages::FormatterPage::AddScheduleToRegistry: -> Enter", 1);

			CMainClass pMainClass = CMainClass.GetInstance();
			CBackupSet pSet;

			//check if there is a system set exist in the registry
			int nSetNumber = -1;

			//searching for system set
			CRegistryAccess pRegistryAccess = CRegistryAccess.GetInstance();
			// GetSystemSetIndex is negative when no set is the system set, and then nothing is
			// changed.
			if (pMainClass.pBackup.GetSystemSetIndex() >= 0)
			{
				// set the Backup Set index to point to the correct set, we presume ONLY ONE set is expected to be the system set 
				nSetNumber = pMainClass.pBackup.GetSystemSetIndex();
			}

			if (nSetNumber >= 0)
			{
				if (m_log != null && m_log.nLoggingLevel != 0)
	                CLog.Message("BBPages::FormatterPage::AddScheduleToRegistry: -> (nSetNumber > 0) -> means found system set so Set BackgroundBackup to NO", 1);

				//for execution SILENTLY
				pSet = pMainClass.pBackup[nSetNumber];

				// The system set is set to run without background backup, and it is unattended
				// only when the APP_LEVEL_BUGSSTATION5 bit is set.
				pSet.Background = false;


				//backgroundbackup when in bugs station 5.Get rid of the GUA
				if ((pMainClass.nAppLevel & APP_LEVEL_BUGSSTATION5) != 0)
					pSet.Unattended = 1;
				else
					pSet.Unattended = 0;

				//check if there is an existing schedule information in the registry

				if (ShouldSetTheScheduleToDefault(nSetNumber + 1))
				{
					//use the same logic from the CAdv
					pSet.pSchedule.Day = 6;
					// These fixed defaults go onto the set's schedule object only when the
					// registry check returns true. Set index 0 is looked up under the key "Set
					// 1\Schedule".
					pSet.pSchedule.DayOfMonth = 0;
					pSet.pSchedule.DayOfWeek = 127;
					pSet.pSchedule.Hour = 23;
					pSet.pSchedule.Minute = 30;
					pSet.pSchedule.Month = 7;
					pSet.pSchedule.Year = 2009;
					pSet.pSchedule.Type = 2;
				}
			}

			if (m_log != null && m_log.nLoggingLevel != 0)
                CLog.Message("BBPages::FormatterPage::AddScheduleToRegistry: -> Exit", 1);
		}

		[return: MarshalAs( UnmanagedType.U1 )]
		private bool ShouldSetTheScheduleToDefault( int nSetNumber )
		{
			bool bResult = false;
			CRegistryAccess pRegistryAccess = CRegistryAccess.GetInstance();
			string szSetKey = string.Format( "Set {0}\\Schedule", nSetNumber.ToString() );
			object pResult;

			// A missing ScheduleType means default. A ScheduleType of -1 means keep the current
			// schedule. Any other value means default only when Day, DayOfWeek, Hour, Minute,
			// Month and Year all exist and are 0.
			pResult = pRegistryAccess.GetAppValue( szSetKey, "ScheduleType", false );
			if (pResult == null)
			{
				bResult = true;
			}
			else if ((int)pResult != -1)
			{
				pResult = pRegistryAccess.GetAppValue(szSetKey, "Day", false);
				// Each value is read only while the one before it exists and is 0. With Day 0,
				// DayOfWeek 0 and Hour 5, the chain stops at Hour and the result is false. Values
				// must be stored as ints for the casts to work.
				if (pResult != null && (int)pResult == 0)
				{
					pResult = pRegistryAccess.GetAppValue(szSetKey, "DayOfWeek", false);
				}
				if (pResult != null && (int)pResult == 0)
				{
					pResult = pRegistryAccess.GetAppValue(szSetKey, "Hour", false);
				}
				if (pResult != null && (int)pResult == 0)
				{
					pResult = pRegistryAccess.GetAppValue(szSetKey, "Minute", false);
				}
				if (pResult != null && (int)pResult == 0)
				{
					pResult = pRegistryAccess.GetAppValue(szSetKey, "Month", false);
				}
				if (pResult != null && (int)pResult == 0)
				{
					pResult = pRegistryAccess.GetAppValue(szSetKey, "Year", false);
				}
				if (pResult != null && (int)pResult == 0)
				{
					bResult = true;
				}
			}

			return bResult;
		}
    }
}
