/*
 * Shows a wizard page where the user picks a disk from the devices held by the shared MelroTix
 * main instance, then hands that choice to the next wizard page. m_nNoSource runs a two-step flow.
 * When no source device is set, the first Next marks the chosen device as the source and rebuilds
 * the list so the destination can be picked, and Back in that second step undoes it. RefreshList
 * fills the list and can press Next by itself on its first fill. btnNext_Click records the device,
 * checks it against the source using WMI disk sizes and pushes the next page, whose return through
 * OnAboutToShow re-enables the buttons it disabled.
 */
namespace BBPages
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Management;
    using System.Text;
    using System.Windows.Forms;
    using GalmeNia;
    using TALDARENControls;
    using CyvaTix;

    public partial class DeviceList : WizardPage
    {
        private Container components;
        /// <summary>
        /// Holds the result of NotifyLauncher(2) taken in OnAboutToShow; when true, OnAboutToHide
        /// sends NotifyLauncher(1).
        /// </summary>
        private bool m_bAutoLaunch;
        /// <summary>
        /// True from OnInitControls until the end of the first RefreshList, so the automatic Next
        /// in RefreshList can only happen on the first fill.
        /// </summary>
        private bool m_bFirstAccess;
        private bool m_bIcons;
        /// <summary>
        /// Set in RefreshList when app-level bit 0x4000 is on, this is the first fill and the
        /// device has the io.taldaren file; together with a single marker device found by
        /// FindIOTaldaren it triggers btnNext_Click.
        /// </summary>
        private bool m_bSilentInstallOK;
        /// <summary>
        /// Cleared by RefreshList when it ends with only the placeholder line; OnDoneShowingAsync
        /// then offers to rescan, exit or go back.
        /// </summary>
        private bool m_devicesFound;
        private MenuItem menuItem_details;
        private MenuItem menuItem_icons;
        /// <summary>
        /// Step of the source/destination flow: 0 means a source is set, 1 means the list is
        /// offering source candidates, and 2 means a source was picked on this page and the list is
        /// offering destinations.
        /// </summary>
        private int m_nNoSource;
        private ListViewCustomizer m_customizer;
        private Label lblPageTitle;
        private Label pnlBW8Label1;
        private Label lblWarning;
        private Label lblWarningMsg1;
        private Label lblWarningMsg2;
        private ListView pnlBW8lvDevice;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ImageList ImageListSmall;
        private TALDARENButton btnRefresh;
        private TALDARENButton btnBack;
        private ContextMenu rightClickMenu;
        private ImageList imageListLarge;
        private TALDARENButton btnNext;

        /// <summary>
        /// components must be null before InitializeComponent, which creates the container that
        /// owns the two image lists.
        /// </summary>
        public DeviceList()
        {
            this.components = null;
            this.m_bIcons = true;
            this.InitializeComponent();
            base.ScaleFont(true);
            base.DoubleBuffered = true;
        }

        /// <summary>
        /// Counts the devices the list could offer that have io.taldaren at the root of their first
        /// drive letter. Source devices, DVD devices and devices with no letters are skipped.
        /// RefreshList compares the count with 1, so the automatic Next only happens when the
        /// marker is unique.
        /// </summary>
        private int FindIOTaldaren(MelroTix.CDeviceList pDeviceList)
        {
            int nCount = 0;
            for (int i = 0; i < pDeviceList.nDeviceCount; i++)
            {
                MelroTix.CDevice device = pDeviceList[i] as MelroTix.CDevice;
                if (((device.btSourceDevice[0] == 0) && ((device.nDeviceType & (int)MelroTix.DeviceType.DEVTYPE_DVD) == 0)) && (device.szDriveLetters.Length != 0))
                {
                    // The builder yields a path such as "E:\io.taldaren" when the first drive
                    // letter is E.
                    StringBuilder builder = new StringBuilder(0x20);
                    builder.Append(device.szDriveLetters[0]);
                    builder.Append(@":\io.taldaren");
                    if (File.Exists(builder.ToString()))
                    {
                        nCount++;
                    }
                }
            }
            return nCount;
        }

        /// <summary>
        /// Runs the driver utility with "-I" and the device access string in quotes. The result is
        /// true whenever the utility returns a non-zero status, and a status of 2 also brings up
        /// the disconnect prompts.
        /// </summary>
        private unsafe bool ConvertFromRemovableToFixDevice(MelroTix.CDevice pDev)
        {
            int nDeviceStatus;
            bool flag = false;
            Module1.GetBBOptions();
            MelroTix.CUtil instance = MelroTix.CUtil.GetInstance();
            string argument = string.Format("-I \"{0}\"", pDev.pAccessString);
            nDeviceStatus = instance.InvokeDriverUtil(argument);
            if (nDeviceStatus != 0)
            {
                flag = true;
                this.DisplayMessageToDisconnectDeviceIfNeeded(nDeviceStatus);
            }
            return flag;
        }

        /// <summary>
        /// Mirror of ConvertFromRemovableToFixDevice that passes "-R" instead of "-I"; statuses are
        /// handled the same way.
        /// </summary>
        private unsafe bool ConvertFromFixToRemovableDevice(MelroTix.CDevice pDev)
        {
            int nDeviceStatus;
            bool flag = false;
            Module1.GetBBOptions();
            MelroTix.CUtil instance = MelroTix.CUtil.GetInstance();
            string argument = string.Format("-R \"{0}\"", pDev.pAccessString);
            nDeviceStatus = instance.InvokeDriverUtil(argument);
            if (nDeviceStatus != 0)
            {
                flag = true;
                this.DisplayMessageToDisconnectDeviceIfNeeded(nDeviceStatus);
            }
            return flag;
        }

        /// <summary>
        /// Only status 2 does anything. It makes two BASE_CheckDevice calls, first with true and
        /// then with false as the first argument, each with its own message, and then reloads the
        /// device options so the device list matches the new state.
        /// </summary>
        private void DisplayMessageToDisconnectDeviceIfNeeded(int nDeviceStatus)
        {
            if (nDeviceStatus == 2)
            {
                BackupManager.GetInstance().BASE_CheckDevice(true, false, base.LoadString("DUPB0104"));
                BackupManager.GetInstance().BASE_CheckDevice(false, false, base.LoadString("DUPB0037"));
                MelroTix.CMainClass.GetInstance().GetDeviceOptions();
            }
        }

        /// <summary>
        /// Does nothing and returns false unless the current device's password status byte is above
        /// zero. The user's password is fetched into a 300-character buffer, and if that fetch
        /// fails the result is false.
        /// </summary>
        private bool DisableExistingPassword()
        {
            MelroTix.CDevice pCurrentDevice;
            bool bDisabled = false;
            MelroTix.CMainClass instance = MelroTix.CMainClass.GetInstance();
            if (instance.pCurrentDevice.btPasswordStatus[0] > 0)
            {
                StringBuilder passwordBuffer = new StringBuilder(300);
                if (MelroTix.CUtil.GetInstance().GetUserPassword(passwordBuffer))
                {
                    int nResult;
                    // A check result of -1 gives false and any other result at or below zero gives
                    // true without touching the password. A positive result goes on to remove and
                    // set the password.
                    int nPasswordStatus = Module1.CHECK_PASSWORD(instance.pCurrentDevice.pAccessString, instance.pCurrentDevice.nDeviceType);
                    if (nPasswordStatus <= 0)
                    {
                        bDisabled = nPasswordStatus != -1;
                    }
                    else
                    {
                        pCurrentDevice = instance.pCurrentDevice;
                        nResult = Module1.REMOVE_PASSWORD(pCurrentDevice.pAccessString, pCurrentDevice.nDeviceType, passwordBuffer.ToString(), 0);
                        // A failed removal is retried once after pumping pending window messages,
                        // and a second failure returns false before SET_PASSWORD is reached.
                        if (nResult != 0)
                        {
                            Application.DoEvents();
                            pCurrentDevice = instance.pCurrentDevice;
                            nResult = Module1.REMOVE_PASSWORD(pCurrentDevice.pAccessString, pCurrentDevice.nDeviceType, passwordBuffer.ToString(), 0);
                            if (nResult != 0)
                            {
                                return false;
                            }
                        }
                        // The same password is set again after the removal, and the result is true
                        // whatever SET_PASSWORD returns. pCurrentDevice is read from the instance
                        // again before each call.
                        pCurrentDevice = instance.pCurrentDevice;
                        Module1.SET_PASSWORD(pCurrentDevice.pAccessString, pCurrentDevice.nDeviceType, passwordBuffer.ToString(), 0);
                        bDisabled = true;
                    }
                }
                else
                {
                    bDisabled = false;
                }
            }
            return bDisabled;
        }

        /// <summary>
        /// Disposes the container made in InitializeComponent, and through it the image lists,
        /// before the base page disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls from the form's resources. Both image lists use the same key order,
        /// so the ImageIndex values set in RefreshList (0 drv, 1 USB, 2 flsh, 3 CD, 4 the marker
        /// drive, 5 NoDevice, 6 SDCard) show the same icon in the large-icon and details views.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BBPages.DeviceList));
            this.lblPageTitle = new Label();
            this.pnlBW8Label1 = new Label();
            this.pnlBW8lvDevice = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.rightClickMenu = new ContextMenu();
            this.imageListLarge = new ImageList(this.components);
            this.ImageListSmall = new ImageList(this.components);
            this.btnNext = new TALDARENButton();
            this.btnBack = new TALDARENButton();
            this.btnRefresh = new TALDARENButton();
            this.lblWarning = new Label();
            this.lblWarningMsg1 = new Label();
            this.lblWarningMsg2 = new Label();
            base.SuspendLayout();
            resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
            this.lblPageTitle.BackColor = Color.Transparent;
            this.lblPageTitle.ForeColor = Color.White;
            this.lblPageTitle.Name = "lblPageTitle";
            resources.ApplyResources(this.pnlBW8Label1, "pnlBW8Label1");
            this.pnlBW8Label1.BackColor = Color.Transparent;
            this.pnlBW8Label1.ForeColor = Color.Purple;
            this.pnlBW8Label1.Name = "pnlBW8Label1";
            resources.ApplyResources(this.pnlBW8lvDevice, "pnlBW8lvDevice");
            this.pnlBW8lvDevice.BackColor = Color.Gainsboro;
            this.pnlBW8lvDevice.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2, this.columnHeader3, this.columnHeader4 });
            this.pnlBW8lvDevice.ContextMenu = this.rightClickMenu;
            this.pnlBW8lvDevice.FullRowSelect = true;
            this.pnlBW8lvDevice.HideSelection = false;
            this.pnlBW8lvDevice.LargeImageList = this.imageListLarge;
            this.pnlBW8lvDevice.MultiSelect = false;
            this.pnlBW8lvDevice.Name = "pnlBW8lvDevice";
            this.pnlBW8lvDevice.SmallImageList = this.ImageListSmall;
            this.pnlBW8lvDevice.UseCompatibleStateImageBehavior = false;
            this.pnlBW8lvDevice.SelectedIndexChanged += new EventHandler(this.pnlBW8lvDevice_SelectedIndexChanged);
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            resources.ApplyResources(this.rightClickMenu, "rightClickMenu");
            this.imageListLarge.ImageStream = (ImageListStreamer) resources.GetObject("imageListLarge.ImageStream");
            this.imageListLarge.TransparentColor = Color.Transparent;
            this.imageListLarge.Images.SetKeyName(0, "drv.ico");
            this.imageListLarge.Images.SetKeyName(1, "USB.ico");
            this.imageListLarge.Images.SetKeyName(2, "flsh.ico");
            this.imageListLarge.Images.SetKeyName(3, "CD.ico");
            this.imageListLarge.Images.SetKeyName(4, "BBDrive.ico");
            this.imageListLarge.Images.SetKeyName(5, "NoDevice.ico");
            this.imageListLarge.Images.SetKeyName(6, "SDCard.ico");
            this.ImageListSmall.ImageStream = (ImageListStreamer) resources.GetObject("ImageListSmall.ImageStream");
            this.ImageListSmall.TransparentColor = Color.Transparent;
            this.ImageListSmall.Images.SetKeyName(0, "drv.ico");
            this.ImageListSmall.Images.SetKeyName(1, "USB.ico");
            this.ImageListSmall.Images.SetKeyName(2, "flsh.ico");
            this.ImageListSmall.Images.SetKeyName(3, "CD.ico");
            this.ImageListSmall.Images.SetKeyName(4, "BBDrive.ico");
            this.ImageListSmall.Images.SetKeyName(5, "NoDevice.ico");
            this.ImageListSmall.Images.SetKeyName(6, "SDCard.ico");
            resources.ApplyResources(this.btnNext, "btnNext");
            this.btnNext.BackColor = Color.Transparent;
            this.btnNext.BottomMargin = 0f;
            this.btnNext.DesignModeResourceFile = "";
            this.btnNext.LeftMargin = 0f;
            this.btnNext.Name = "btnNext";
            this.btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnNext.RightMargin = 0f;
            this.btnNext.TopMargin = 0f;
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.WantShadow = false;
            this.btnNext.Click += new EventHandler(this.btnNext_Click);
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.BackColor = Color.Transparent;
            this.btnBack.BottomMargin = 0f;
            this.btnBack.DesignModeResourceFile = "";
            this.btnBack.LeftMargin = 0f;
            this.btnBack.Name = "btnBack";
            this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnBack.RightMargin = 0f;
            this.btnBack.TopMargin = 0f;
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.WantShadow = false;
            this.btnBack.Click += new EventHandler(this.btnBack_Click);
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.BackColor = Color.Transparent;
            this.btnRefresh.BottomMargin = 0f;
            this.btnRefresh.DesignModeResourceFile = "";
            this.btnRefresh.LeftMargin = 0f;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnRefresh.RightMargin = 0f;
            this.btnRefresh.TopMargin = 0f;
            this.btnRefresh.UseVisualStyleBackColor = false;
            this.btnRefresh.WantShadow = false;
            this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);
            resources.ApplyResources(this.lblWarning, "lblWarning");
            this.lblWarning.BackColor = Color.Transparent;
            this.lblWarning.ForeColor = Color.Red;
            this.lblWarning.Name = "lblWarning";
            resources.ApplyResources(this.lblWarningMsg1, "lblWarningMsg1");
            this.lblWarningMsg1.BackColor = Color.Transparent;
            this.lblWarningMsg1.ForeColor = Color.Purple;
            this.lblWarningMsg1.Name = "lblWarningMsg1";
            resources.ApplyResources(this.lblWarningMsg2, "lblWarningMsg2");
            this.lblWarningMsg2.BackColor = Color.Transparent;
            this.lblWarningMsg2.ForeColor = Color.Purple;
            this.lblWarningMsg2.Name = "lblWarningMsg2";
            resources.ApplyResources(this, "$this");
            base.Controls.Add(this.lblWarningMsg2);
            base.Controls.Add(this.lblWarningMsg1);
            base.Controls.Add(this.btnNext);
            base.Controls.Add(this.btnBack);
            base.Controls.Add(this.btnRefresh);
            base.Controls.Add(this.pnlBW8Label1);
            base.Controls.Add(this.pnlBW8lvDevice);
            base.Controls.Add(this.lblPageTitle);
            base.Controls.Add(this.lblWarning);
            base.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
            base.DesignModeResourceFile = "Skins";
            base.Name = "DeviceList";
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Queries WMI Win32_LogicalDisk for each drive letter of the current device and adds up
        /// Size and FreeSpace. The drive counts as blank when less than 0x6400000 bytes
        /// (104,857,600, or 100 MiB) is in use.
        /// </summary>
        private bool IsBackupDriveBlank(MelroTix.CMainClass pMain)
        {
            bool bBlank = true;
            try
            {
                // A missing main instance, missing current device or empty letter string leaves
                // the default of true, so no warning is shown.
                if (pMain == null)
                {
                    return bBlank;
                }
                MelroTix.CDevice pCurrentDevice = pMain.pCurrentDevice;
                if ((pCurrentDevice == null) || ((pCurrentDevice.szDriveLetters == null) || (pCurrentDevice.szDriveLetters.Length <= 0)))
                {
                    return bBlank;
                }
                ulong nSize = 0UL;
                ulong nFreeSpace = 0UL;
                string szDriveLetters = pMain.pCurrentDevice.szDriveLetters;
                for (int i = 0; i < szDriveLetters.Length; i++)
                {
                    // Each character of szDriveLetters is one letter, so "EF" queries deviceid
                    // "E:" and then "F:".
                    using (ManagementObject disk = new ManagementObject(string.Format("Win32_LogicalDisk.deviceid=\"{0}:\"", szDriveLetters.Substring(i, 1))))
                    {
                        disk.Get();
                        nSize += Convert.ToUInt64(disk["Size"]);
                        nFreeSpace += Convert.ToUInt64(disk["FreeSpace"]);
                    }
                }
                // Example: a 32 GB drive with 31.95 GB free has about 50 MB in use, which is under
                // the threshold, so it counts as blank. With 1 GB in use it does not, and
                // btnNext_Click asks the user to confirm.
                bBlank = (nSize - nFreeSpace) < 0x6400000UL;
            }
            catch (Exception exception)
            {
                exception.ToString();
            }
            return bBlank;
        }

        /// <summary>
        /// Compares the space in use across all of the source device's letters with the total Size
        /// of all of the current device's letters. Missing data or a WMI exception leaves the
        /// default of true.
        /// </summary>
        private bool IsCapacityCheckOK(MelroTix.CMainClass pMain)
        {
            bool bFits = true;
            try
            {
                if (pMain == null)
                {
                    return bFits;
                }
                MelroTix.CDevice pCurrentDevice = pMain.pCurrentDevice;
                if ((pCurrentDevice == null) || ((pCurrentDevice.szDriveLetters == null) || (pCurrentDevice.szDriveLetters.Length <= 0)))
                {
                    return bFits;
                }
                MelroTix.CDevice pSourceDevice = pMain.pSourceDevice;
                if ((pSourceDevice == null) || (pSourceDevice.szDriveLetters == null))
                {
                    return bFits;
                }
                ulong nSourceFree = 0UL;
                ulong nSourceSize = 0UL;
                string szDriveLetters = pSourceDevice.szDriveLetters;
                for (int i = 0; i < szDriveLetters.Length; i++)
                {
                    using (ManagementObject disk = new ManagementObject(string.Format("Win32_LogicalDisk.deviceid=\"{0}:\"", szDriveLetters.Substring(i, 1))))
                    {
                        disk.Get();
                        nSourceSize += Convert.ToUInt64(disk["Size"]);
                        nSourceFree += Convert.ToUInt64(disk["FreeSpace"]);
                    }
                }
                // Example: source C: with Size 500 GB and FreeSpace 200 GB gives 300 GB in use. A
                // destination E: of 250 GB fails the check, and one of 320 GB passes.
                ulong nSourceUsed = nSourceSize - nSourceFree;
                ulong nDestinationSize = 0UL;
                szDriveLetters = pMain.pCurrentDevice.szDriveLetters;
                for (int j = 0; j < szDriveLetters.Length; j++)
                {
                    using (ManagementObject disk = new ManagementObject(string.Format("Win32_LogicalDisk.deviceid=\"{0}:\"", szDriveLetters.Substring(j, 1))))
                    {
                        disk.Get();
                        nDestinationSize += Convert.ToUInt64(disk["Size"]);
                    }
                }
                // The comparison is strict, so used space exactly equal to the destination size
                // fails.
                bFits = nSourceUsed < nDestinationSize;
            }
            catch (Exception exception)
            {
                exception.ToString();
            }
            return bFits;
        }

        /// <summary>
        /// Pairs with OnAboutToShow: the launcher is told 1 only if the earlier NotifyLauncher(2)
        /// returned true.
        /// </summary>
        public override void OnAboutToHide()
        {
            if (this.m_bAutoLaunch)
            {
                MelroTix.CUtil.GetInstance().NotifyLauncher(1);
            }
        }

        /// <summary>
        /// All three buttons are re-enabled here because btnNext_Click disables them before it
        /// pushes the next page.
        /// </summary>
        public override void OnAboutToShow()
        {
            this.btnBack.Enabled = true;
            this.btnRefresh.Enabled = true;
            this.btnNext.Enabled = true;
            base.Cursor = Cursors.Default;
            this.m_bAutoLaunch = MelroTix.CUtil.GetInstance().NotifyLauncher(2);
            if (!base.IsTransfer())
            {
                SetContext currentAs = PageManager.GetInstance().GetCurrentContext() as SetContext;
                // During an installation with the forced config, Back is disabled because this
                // page is the start of that path; transfers are not affected.
                if ((currentAs != null) && (currentAs.Activity == SetContext.ActivityEnum.kInstalling) && (currentAs.InstallConfig == SetContext.InstallConfigEnum.kForcingDR))
                {
                    this.btnBack.Enabled = false;
                }
            }
            WizardContext context = PageManager.GetInstance().GetCurrentContext();
            // The transfer titles are used only when a source is already set. While the user is
            // still picking a source, the general titles are shown even in a transfer.
            if (base.IsTransfer() && (this.m_nNoSource == 0))
            {
                this.lblPageTitle.Text = base.LoadString("TRNS0000");
                this.pnlBW8Label1.Text = base.LoadString("TRNS0002");
                this.btnBack.Text = base.LoadString("BUTN0008");
            }
            else
            {
                string text;
                this.lblPageTitle.Text = base.LoadString("CCBW0020");
                if (base.IsExpress())
                {
                    text = base.LoadString("CCBW0068");
                }
                else
                {
                    text = base.LoadString("DUPB0306");
                }
                this.pnlBW8Label1.Text = text;
                MelroTix.CMainClass instance = MelroTix.CMainClass.GetInstance();
                int nAppLevel = instance.nAppLevel;
                // With app-level bit 0x20 or 0x40 set, or on wizard 3, or while a source is being
                // picked, Back gets the BUTN0008 label. Otherwise it gets BUTN0003, and
                // btnBack_Click then pops the page.
                if (((nAppLevel & 0x20) != 0) || ((nAppLevel & 0x40) != 0))
                {
                    this.btnBack.Text = base.LoadString("BUTN0008");
                }
                else if ((this.m_nNoSource == 0) && (context.GetWizardID() != 3))
                {
                    this.btnBack.Text = base.LoadString("BUTN0003");
                }
                else
                {
                    this.btnBack.Text = base.LoadString("BUTN0008");
                }
            }
        }

        /// <summary>
        /// Sets smaller fonts for languages whose labels run longer. Only Spanish also shrinks the
        /// title, and German uses 9 pt on Refresh alone.
        /// </summary>
        public override void OnAdjustFonts()
        {
            if (base.IsSpanish())
            {
                this.lblPageTitle.Font = base.GetTitleFontWithPointSize(9f);
                this.btnRefresh.Font = base.GetButtonFontWithPointSize(10f);
                this.btnBack.Font = base.GetButtonFontWithPointSize(10f);
                this.btnNext.Font = base.GetButtonFontWithPointSize(10f);
            }
            else if (base.IsJapanese())
            {
                this.btnRefresh.Font = base.GetButtonFontWithPointSize(10f);
                this.btnBack.Font = base.GetButtonFontWithPointSize(10f);
                this.btnNext.Font = base.GetButtonFontWithPointSize(10f);
            }
            else if (base.IsGerman())
            {
                this.btnRefresh.Font = base.GetButtonFontWithPointSize(9f);
                this.btnBack.Font = base.GetButtonFontWithPointSize(10f);
                this.btnNext.Font = base.GetButtonFontWithPointSize(10f);
            }
            else if (base.IsItalian())
            {
                this.btnRefresh.Font = base.GetButtonFontWithPointSize(10f);
                this.btnBack.Font = base.GetButtonFontWithPointSize(10f);
                this.btnNext.Font = base.GetButtonFontWithPointSize(10f);
            }
            else if (base.IsDutch())
            {
                this.btnRefresh.Font = base.GetButtonFontWithPointSize(10f);
                this.btnBack.Font = base.GetButtonFontWithPointSize(10f);
                this.btnNext.Font = base.GetButtonFontWithPointSize(10f);
            }
            else if (base.IsFrench())
            {
                this.btnRefresh.Font = base.GetButtonFontWithPointSize(10f);
                this.btnBack.Font = base.GetButtonFontWithPointSize(10f);
                this.btnNext.Font = base.GetButtonFontWithPointSize(10f);
            }
        }

        /// <summary>
        /// Uses the skin's named styles; the list view gets only a background color.
        /// </summary>
        public override void OnApplyPageStyles()
        {
            base.ApplyFontStyles("Title", this.lblPageTitle);
            base.ApplyFontStyles("Information", this.pnlBW8Label1);
            base.ApplyFontStyles("Information", this.lblWarningMsg1);
            base.ApplyFontStyles("Information", this.lblWarningMsg2);
            base.ApplyFontStyles("Alert", this.lblWarning);
            base.ApplyFontStyles("Button", this.btnRefresh);
            base.ApplyFontStyles("Button", this.btnBack);
            base.ApplyFontStyles("Button", this.btnNext);
            base.ApplyControlBackColor("ListView", this.pnlBW8lvDevice);
        }

        /// <summary>
        /// RefreshList runs before m_nNoSource is reset, so it still sees the previous step's
        /// value. A step left at 1 or 2 clears the old source and forces a rebuild.
        /// </summary>
        public override void OnDoneShowingAsync()
        {
            MelroTix.CMainClass instance = MelroTix.CMainClass.GetInstance();
            this.RefreshList();
            this.m_nNoSource = 0;
            // With no source device the page switches to picking a source: step 1, label CCSW0049
            // and the warning labels hidden, since they belong to the destination step.
            if (instance.pSourceDevice == null)
            {
                this.m_nNoSource = 1;
                this.pnlBW8Label1.Text = base.LoadString("CCSW0049");
                this.lblWarning.Visible = false;
                this.lblWarningMsg1.Visible = false;
                this.lblWarningMsg2.Visible = false;
            }
            else
            {
                this.lblWarning.Visible = true;
                this.lblWarningMsg1.Visible = true;
                this.lblWarningMsg2.Visible = true;
            }
            this.UpdateNextButton();
            this.pnlBW8lvDevice.Focus();
            // RefreshList left only the placeholder line. WizardEntryPoint 2 shows a message and
            // exits. Otherwise OK rescans in the same way as Refresh, and Cancel pops the page
            // except in transfer, mobile or essential mode.
            if (!this.m_devicesFound)
            {
                if (WizardApp.GetApp().GetIntProperty("WizardEntryPoint") == 2)
                {
                    MessageBox.Show(base.LoadString("CCGG0022"), base.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Application.Exit();
                }
                else if (MessageBox.Show(base.LoadString("CCGG0003"), base.LoadString("BAPP0002"), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
                {
                    this.pnlBW8lvDevice.Items.Clear();
                    MelroTix.CMainClass.GetInstance().pDevice.nBackupDevCount = 0;
                    PageManager.GetInstance().HideTransientPage();
                }
                else if (!base.IsTransfer() && !base.IsMobile() && !base.IsEssential())
                {
                    PageManager.GetInstance().PopPage();
                }
            }
        }

        /// <summary>
        /// m_bFirstAccess is set here, so only the first RefreshList after control setup can take
        /// the automatic Next path.
        /// </summary>
        public override void OnInitControls()
        {
            this.m_bFirstAccess = true;
            this.m_bAutoLaunch = false;
            this.columnHeader1.Text = base.LoadString("DUPB0307");
            this.columnHeader2.Text = base.LoadString("DUPB0308");
            this.columnHeader3.Text = base.LoadString("DUPB0309");
            this.columnHeader4.Text = base.LoadString("DUPB0310");
            this.lblWarning.Text = base.LoadString("DUPB0325");
            this.lblWarningMsg1.Text = base.LoadString("DUPB0337");
            this.lblWarningMsg2.Text = base.LoadString("DUPB0338");
            this.btnRefresh.Text = base.LoadString("BUTN0019");
            this.btnNext.Text = base.LoadString("BUTN0014");
            MelroTix.CUtil.GetInstance();
            this.m_customizer = new ListViewCustomizer(this.pnlBW8lvDevice);
            this.menuItem_icons = new MenuItem(base.LoadString("CCOW0019"));
            this.menuItem_details = new MenuItem(base.LoadString("CCOW0020"));
            this.menuItem_icons.Click += new EventHandler(this.menuItem_icons_Click);
            this.menuItem_details.Click += new EventHandler(this.menuItem_details_Click);
            // Of the two menu items, the one matching the current view is checked and disabled, so
            // only the other view can be chosen; the menu starts on icons.
            this.rightClickMenu.MenuItems.Add(this.menuItem_icons);
            this.rightClickMenu.MenuItems.Add(this.menuItem_details);
            this.menuItem_icons.Enabled = false;
            this.menuItem_icons.Checked = true;
            this.menuItem_details.Enabled = true;
            this.menuItem_details.Checked = false;
        }

        /// <summary>
        /// Scales the designer column widths along with the rest of the page.
        /// </summary>
        public override void OnPageScaled()
        {
            ResourceLoader instance = ResourceLoader.GetInstance();
            this.columnHeader1.Width = instance.ScaleWidth(this.columnHeader1.Width);
            this.columnHeader2.Width = instance.ScaleWidth(this.columnHeader2.Width);
            this.columnHeader3.Width = instance.ScaleWidth(this.columnHeader3.Width);
            this.columnHeader4.Width = instance.ScaleWidth(this.columnHeader4.Width);
        }

        private void pnlBW8lvDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateNextButton();
        }

        /// <summary>
        /// The list is rebuilt only when it is empty or a source is being picked or was just picked
        /// (m_nNoSource above 0). Otherwise the current items stay, which is why btnNext_Click and
        /// btnRefresh_Click clear them first.
        /// </summary>
        private unsafe void RefreshList()
        {
            this.m_devicesFound = true;
            this.m_bSilentInstallOK = false;
            MelroTix.CDevice pSourceDevice = MelroTix.CMainClass.GetInstance().pSourceDevice;
            // In steps 1 and 2 any source device is dropped, so it shows up as a candidate again
            // and the main instance no longer has a source.
            if ((pSourceDevice != null) && (this.m_nNoSource != 0))
            {
                pSourceDevice.btSourceDevice[0] = 0;
                MelroTix.CMainClass.GetInstance().pSourceDevice = null;
            }
            if ((this.pnlBW8lvDevice.Items.Count == 0) || (this.m_nNoSource > 0))
            {
                this.pnlBW8lvDevice.Items.Clear();
                // A backup device count of 0, as set by Refresh or the rescan prompt, makes the
                // devices be enumerated again before the list is read.
                if (MelroTix.CMainClass.GetInstance().pDevice.nBackupDevCount == 0)
                {
                    Module1.gq(Module1.GetBBOptions(), 1, MelroTix.CMainClass.GetInstance().nLangID);
                    MelroTix.CMainClass.GetInstance().GetDeviceOptions();
                }
                MelroTix.CDeviceList pDevice = MelroTix.CMainClass.GetInstance().pDevice;
                if (pDevice.nBackupDevCount != 0)
                {
                    int nIoTaldarenCount = this.FindIOTaldaren(pDevice);
                    // Starting the process with "/USB-Reinstall" on its command line hides USB
                    // devices, and DVD devices are always hidden.
                    bool bUsbReinstall = Environment.CommandLine.IndexOf("/USB-Reinstall") >= 0;
                    for (int i = 0; i < MelroTix.CMainClass.GetInstance().pDevice.nDeviceCount; i++)
                    {
                        bool bIoTaldaren = false;
                        MelroTix.CDevice device = MelroTix.CMainClass.GetInstance().pDevice[i] as MelroTix.CDevice;
                        if (device.btSourceDevice[0] != 0)
                        {
                            continue;
                        }
                        int nDeviceType = device.nDeviceType;
                        if (((nDeviceType & (int)MelroTix.DeviceType.DEVTYPE_DVD) != 0) || (bUsbReinstall && ((nDeviceType & (int)MelroTix.DeviceType.DEVTYPE_USB) != 0)))
                        {
                            continue;
                        }
                        // Every drive letter is checked for io.taldaren here, while FindIOTaldaren
                        // checks only the first letter.
                        if (device.szDriveLetters.Length != 0)
                        {
                            int index = 0;
                            while (index < device.szDriveLetters.Length)
                            {
                                if (File.Exists(string.Format(@"{0}:\io.taldaren", device.szDriveLetters.Substring(index, 1))))
                                {
                                    bIoTaldaren = true;
                                    break;
                                }
                                index++;
                            }
                            if (((MelroTix.CMainClass.GetInstance().nAppLevel & 0x4000) != 0) && (this.m_bFirstAccess && bIoTaldaren))
                            {
                                this.m_bSilentInstallOK = true;
                            }
                        }
                        // Large-icon text such as "USB 16 GB\r\n(E)", built from the interface,
                        // capacity and letters. The sub-items fill the detail columns in the same
                        // order: model, interface, capacity.
                        ListViewItem item = new ListViewItem(string.Format("{0} {1}\r\n({2})", device.GetInterfaceString(), device.szCapacity, device.szDriveLetters), 0);
                        item.SubItems.Add(device.szDeviceModel);
                        item.SubItems.Add(MelroTix.CMainClass.GetInstance().pDevice[i].GetInterfaceString());
                        item.SubItems.Add(device.szCapacity);
                        // The first matching type sets the icon, so an SD card or removable device
                        // gets its own icon even when it has the marker file. Only a device that
                        // reaches the marker branch is preselected.
                        if ((nDeviceType & (int)MelroTix.DeviceType.DEVTYPE_SDCARD) != 0)
                        {
                            item.ImageIndex = 6;
                        }
                        else if ((nDeviceType & (int)MelroTix.DeviceType.DEVTYPE_REMOVABLE) != 0)
                        {
                            item.ImageIndex = 2;
                        }
                        else if (bIoTaldaren)
                        {
                            item.ImageIndex = 4;
                            item.Selected = true;
                        }
                        else if (((nDeviceType & (int)MelroTix.DeviceType.DEVTYPE_ATAATAPI) != 0) || ((nDeviceType & (int)MelroTix.DeviceType.DEVTYPE_SATA) != 0))
                        {
                            item.ImageIndex = 0;
                        }
                        else if ((nDeviceType & (int)MelroTix.DeviceType.DEVTYPE_DVD) != 0)
                        {
                            item.ImageIndex = 3;
                        }
                        else
                        {
                            item.ImageIndex = 1;
                        }
                        item.Tag = device;
                        this.pnlBW8lvDevice.Items.Add(item);
                        // The automatic Next fires as soon as the flag is set while there is a
                        // single marker device. btnNext_Click goes ahead only if this item was
                        // selected in the marker branch above, and the rest of the list is not
                        // built.
                        if (this.m_bSilentInstallOK && (nIoTaldarenCount == 1))
                        {
                            this.btnNext_Click(null, null);
                            Application.DoEvents();
                            return;
                        }
                    }
                    // Runs the current view through SwitchView again, because new items always
                    // carry the large-icon text.
                    bool bIcons = this.pnlBW8lvDevice.View == View.LargeIcon;
                    this.SwitchView(bIcons);
                }
            }
            this.m_bFirstAccess = false;
            // An empty list gets a placeholder line with the NoDevice icon and no Tag.
            // UpdateNextButton and btnNext_Click reject it because they require a CDevice Tag.
            if (this.pnlBW8lvDevice.Items.Count <= 0)
            {
                ListViewItem item2 = new ListViewItem(base.LoadString("DUPB0061"), 0);
                item2.SubItems.Add(base.LoadString("CCOW0001"));
                item2.ImageIndex = 5;
                this.pnlBW8lvDevice.Items.Add(item2);
                this.m_devicesFound = false;
            }
        }

        /// <summary>
        /// Details view shows only the drive letters in the first column, since the other columns
        /// hold model, interface and capacity. Large-icon view restores the two-line label. Items
        /// without a CDevice Tag keep their text.
        /// </summary>
        private void SwitchView(bool bIcons)
        {
            if (!bIcons)
            {
                for (int i = 0; i < this.pnlBW8lvDevice.Items.Count; i++)
                {
                    MelroTix.CDevice device1 = this.pnlBW8lvDevice.Items[i].Tag as MelroTix.CDevice;
                    if (device1 != null)
                    {
                        this.pnlBW8lvDevice.Items[i].Text = device1.szDriveLetters;
                    }
                }
                this.pnlBW8lvDevice.View = View.Details;
            }
            else
            {
                for (int j = 0; j < this.pnlBW8lvDevice.Items.Count; j++)
                {
                    MelroTix.CDevice device2 = this.pnlBW8lvDevice.Items[j].Tag as MelroTix.CDevice;
                    if (device2 != null)
                    {
                        string text1 = string.Format("{0} {1}\r\n({2})", device2.GetInterfaceString(), device2.szCapacity, device2.szDriveLetters);
                        this.pnlBW8lvDevice.Items[j].Text = text1;
                    }
                }
                this.pnlBW8lvDevice.View = View.LargeIcon;
            }
        }

        /// <summary>
        /// Called on each selection change, after each list fill in OnDoneShowingAsync, and by
        /// btnNext_Click when it has nothing to act on.
        /// </summary>
        private void UpdateNextButton()
        {
            // Next goes on only with a device of the list chosen (not the "no devices" line).
            this.btnNext.Enabled = (this.pnlBW8lvDevice.SelectedItems.Count > 0) && (this.pnlBW8lvDevice.SelectedItems[0].Tag is MelroTix.CDevice);
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            MelroTix.CMainClass instance = MelroTix.CMainClass.GetInstance();
            PageManager manager = PageManager.GetInstance();
            // The automatic call from RefreshList can arrive with nothing selected. In that case
            // this only refreshes the button state.
            if ((this.pnlBW8lvDevice.SelectedItems.Count == 0) || !(this.pnlBW8lvDevice.SelectedItems[0].Tag is MelroTix.CDevice))
            {
                this.UpdateNextButton();
                return;
            }
            MelroTix.CDevice device = (MelroTix.CDevice) this.pnlBW8lvDevice.SelectedItems[0].Tag;
            if (this.m_nNoSource == 1)
            {
                // The first choice is the device the system is on (the transfer's source); the
                // list then offers the others as the device to back it up to.
                device.btSourceDevice[0] = 1;
                instance.pSourceDevice = device;
                // m_nNoSource is set to 0 before RefreshList so that it keeps the new source;
                // clearing the items forces the rebuild, which leaves out the now-flagged source.
                // The step is then set to 2 so Back can undo it.
                this.m_nNoSource = 0;
                this.pnlBW8lvDevice.Items.Clear();
                this.RefreshList();
                this.m_nNoSource = 2;
                this.pnlBW8Label1.Text = base.IsTransfer() ? base.LoadString("TRNS0002") : base.LoadString("DUPB0306");
                this.btnBack.Text = base.LoadString("BUTN0003");
                this.lblWarning.Visible = true;
                this.lblWarningMsg1.Visible = true;
                this.lblWarningMsg2.Visible = true;
                this.UpdateNextButton();
                return;
            }
            // Exactly one device has its selected flag set. pCurrentDevice is assigned before both
            // size checks because they read it.
            for (int i = 0; i < instance.pDevice.nDeviceCount; i++)
            {
                instance.pDevice[i].btSelectedDevice[0] = 0;
            }
            device.btSelectedDevice[0] = 1;
            instance.pCurrentDevice = device;

            // The system must fit on the device (WMI's sizes; without WMI the check passes).
            if (!this.IsCapacityCheckOK(instance))
            {
                MessageBox.Show(base.LoadString("TRNS0005"), base.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // A drive that is not blank needs the user's OK; Cancel leaves the page as it was with
            // the buttons still enabled.
            if (!this.IsBackupDriveBlank(instance) && (MessageBox.Show(base.LoadString("DUPB0326"), base.LoadString("BAPP0002"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK))
            {
                return;
            }
            // The buttons stay disabled until OnAboutToShow runs again when the user comes back to
            // this page.
            this.btnNext.Enabled = false;
            this.btnBack.Enabled = false;
            this.btnRefresh.Enabled = false;

            // The expert's installation goes on to what to back up (EncryptionPrompt); every other
            // path (transfer, the novice's installation, the options and a system set) makes the
            // device the system's bootable backup device.
            SetContext context = manager.GetCurrentContext() as SetContext;
            if ((context != null) && (context.Activity == SetContext.ActivityEnum.kInstalling) && (context.SkillLevel == SetContext.SkillLevelEnum.kExpert))
            {
                manager.PushPage("EncryptionPrompt");
            }
            else
            {
                manager.PushPage("SystemBackupDevice");
            }
        }

        /// <summary>
        /// Zeroing the backup device count makes the next RefreshList enumerate devices again, and
        /// the empty list makes it rebuild.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            this.pnlBW8lvDevice.Items.Clear();
            MelroTix.CMainClass.GetInstance().pDevice.nBackupDevCount = 0;
            PageManager.GetInstance().HideTransientPage();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // In step 2, Back returns to picking a source. RefreshList sees step 1, clears the
            // source flag and pSourceDevice, and lists every candidate again.
            if (this.m_nNoSource == 2)
            {
                this.pnlBW8Label1.Text = base.LoadString("CCSW0049");
                this.btnBack.Text = base.LoadString("BUTN0008");
                this.m_nNoSource = 1;
                this.lblWarning.Visible = false;
                this.lblWarningMsg1.Visible = false;
                this.lblWarningMsg2.Visible = false;
                this.RefreshList();
            }
            else
            {
                WizardContext context = PageManager.GetInstance().GetCurrentContext();
                MelroTix.CMainClass instance = MelroTix.CMainClass.GetInstance();
                // On wizard 3, Back removes the last registered backup set, purges it and writes
                // the registered sets back. A registry error goes to the host's handler, and the
                // page is popped either way.
                if (context.GetWizardID() == 3)
                {
                    try
                    {
                        instance.pBackup[instance.pBackup.BackupSetCount - 1].Removed = true;
                        instance.pBackup.PurgeSets();
                        instance.pBackup.FlushRegisteredBackupSets(instance.nAppLevel);
                    }
                    catch (stRegError error)
                    {
                        WizardApp.GetApp().GetHost().HandleError(error);
                    }
                    PageManager.GetInstance().PopPage();
                }
                else if (base.IsTransfer() || (WizardApp.GetApp().GetIntProperty("WizardEntryPoint") == 2))
                {
                    ResourceLoader loader = ResourceLoader.GetInstance();
                    if (MessageBox.Show(loader.LoadString("TRNS0008"), loader.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                    {
                        Application.Exit();
                    }
                }
                else
                {
                    if (((instance.nAppLevel & 0x20) != 0) || ((instance.nAppLevel & 0x40) != 0))
                    {
                        ResourceLoader loader3 = ResourceLoader.GetInstance();
                        if (MessageBox.Show(loader3.LoadString("TRNS0008"), loader3.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                        {
                            Application.Exit();
                        }
                    }
                    else
                    {
                        PageManager.GetInstance().PopPage();
                    }
                }
                // Reached on every branch except step 2, including when the user declined to exit.
                WizardApp.GetApp().GetHost().NotifyBackupComplete();
            }
        }

        /// <summary>
        /// Switches to large icons and makes only the details item clickable.
        /// </summary>
        private void menuItem_icons_Click(object sender, EventArgs e)
        {
            this.menuItem_icons.Enabled = false;
            this.menuItem_icons.Checked = true;
            this.menuItem_details.Enabled = true;
            this.menuItem_details.Checked = false;
            this.SwitchView(true);
        }

        /// <summary>
        /// Switches to details and makes only the icons item clickable.
        /// </summary>
        private void menuItem_details_Click(object sender, EventArgs e)
        {
            this.menuItem_icons.Enabled = true;
            this.menuItem_icons.Checked = false;
            this.menuItem_details.Enabled = false;
            this.menuItem_details.Checked = true;
            this.SwitchView(false);
        }
    }
}
