/*
 * A wizard page that lists the storage devices held in the shared CMainClass device table and lets
 * the user act on one of them: change its drive letter, install or remove a driver utility on it,
 * or start the convert-to-backup-storage flow. OnAboutToShow zeroes the backup device count and
 * empties the list, and OnDoneShowingAsync then refills it through UpdateDeviceList. Each row's
 * Tag holds its CDevice, or null for the "No devices" placeholder. Opening the context menu
 * (rightClickMenu_Popup) or pressing Change Letter copies the selected device into
 * pClass.pCurrentDevice. The menu handlers and the ChangeDriveLetter dialog act on that singleton
 * field, not on the list selection.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyvaTix;
using GalmeNia;
using MelroTix;
using Microsoft.Win32;

namespace BBPages
{
	public class DriveLetterList : WizardPage
	{
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.ListView lvDriveLetters;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ContextMenu rightClickMenu;
		private System.Windows.Forms.ImageList imageListLarge;
		private System.Windows.Forms.ImageList ImageListSmall;
		private System.ComponentModel.IContainer components;
		private TALDARENControls.TALDARENButton btnDone;
		private TALDARENControls.TALDARENButton btnBack;
		private TALDARENControls.TALDARENButton btnRefresh;
		private TALDARENControls.TALDARENButton btnDriveChange;
		/// <summary>
		/// Wraps lvDriveLetters for column sizing. It is created in OnInitControls, so OnPageScaled
		/// only works once that has run.
		/// </summary>
		private GalmeNia.ListViewCustomizer m_customizer;
		/// <summary>
		/// Stays null when bit 0x0001 of nAppLevel is set, because the item is then never created;
		/// every later use checks for null first.
		/// </summary>
		private System.Windows.Forms.MenuItem menuItem_MakeBootable;
		private System.Windows.Forms.MenuItem menuItem_ChangeLetter;
		private System.Windows.Forms.MenuItem menuItem_InstallDriver;
		private System.Windows.Forms.MenuItem menuItem_View;
		private System.Windows.Forms.Label lblRightClickTxt;

		public DriveLetterList()
		{
			InitializeComponent();
			
			ScaleFont(true);
			
			lblPageTitle.Text = LoadString("DUPB0088"); //"Select backup destination:"
			
			// Double buffering reduces flicker while the list is cleared and refilled.
			this.DoubleBuffered = true;
		}
		
		public override void OnInitControls()
		{
			btnBack.Text = LoadString("BUTN0003"); //"Back"
			btnRefresh.Text = LoadString("BUTN0019"); //"Refresh"
			btnDone.Text = LoadString("BUTN0009"); //"Done"
			btnDriveChange.Text = LoadString("BUTN0031"); //"Change Letter"
			
			lblDescription.Text = LoadString("CCOW0008"); //"Available storage devices:"
			
			columnHeader1.Text = LoadString("DUPB0307"); //"Drive Letter"
			columnHeader2.Text = LoadString("DUPB0308"); //"Model"
			columnHeader3.Text = LoadString("DUPB0309"); //"Location"
			columnHeader4.Text = LoadString("DUPB0310"); //"Capacity"
			
			lblRightClickTxt.Text = LoadString("CCOW0006"); //"Use the right mouse button to perform tasks on the selected device."
			
			m_customizer = new ListViewCustomizer(lvDriveLetters);
			
			SetToolTips();
			
				//add context menu items
			menuItem_ChangeLetter = new MenuItem(LoadString("BUTN0031")); //"Change Letter"
			menuItem_InstallDriver = new MenuItem(LoadString("DUPB0420")); //"Install BounceBack Utility"
			menuItem_View = new MenuItem(LoadString("DUPB0422")); //small icons
			
			menuItem_ChangeLetter.Click += new EventHandler(menuItem_ChangeLetter_Click);
			menuItem_InstallDriver.Click += new EventHandler(menuItem_InstallDriver_Click);
			menuItem_View.Click += new EventHandler(menuItem_View_Click);
			
			// The convert item is added only when bit 0x0001 of nAppLevel is clear. When it is
			// added it comes first, ahead of the three items that are always present.
			if ((CMainClass.GetInstance().nAppLevel & 0x0001) == 0)
			{
				menuItem_MakeBootable = new MenuItem(LoadString("DUPB0301")); //"Convert for use as backup storage..."
				menuItem_MakeBootable.Click += new EventHandler(menuItem_MakeBootable_Click);
				
				rightClickMenu.MenuItems.Add(menuItem_MakeBootable);
			}
			rightClickMenu.MenuItems.Add(menuItem_ChangeLetter);
			rightClickMenu.MenuItems.Add(menuItem_InstallDriver);
			rightClickMenu.MenuItems.Add(menuItem_View);
		}
		
		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", lblDescription);
			ApplyFontStyles("Information", lblRightClickTxt);
			
			ApplyControlBackColor("ListView", lvDriveLetters);
		}
		
		public override void OnAboutToShow()
		{
			// UpdateDeviceList lists devices only if this count is non-zero after GetDeviceOptions
			// runs. Zeroing it here keeps a count left over from an earlier visit from being used.
			CMainClass.GetInstance().pDevice.nBackupDevCount = 0;
			 
			// UpdateDeviceList rebuilds only an empty list, so clearing here forces a fresh scan
			// when the page is next shown.
			lvDriveLetters.Items.Clear();
		}
		
		public override void OnDoneShowingAsync()
		{
			UpdateDeviceList();
			
			// The buttons are re-enabled only after the list is filled. The other button handlers
			// disable them while they work.
			btnRefresh.Enabled = true;
			btnBack.Enabled = true;
			btnDone.Enabled = true;
		}
		
		public override void OnPageScaled()
		{
			m_customizer.AdjustColumnWidths();
		}
		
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DriveLetterList));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.btnDone = new TALDARENControls.TALDARENButton();
			this.btnBack = new TALDARENControls.TALDARENButton();
			this.btnRefresh = new TALDARENControls.TALDARENButton();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lvDriveLetters = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.rightClickMenu = new System.Windows.Forms.ContextMenu();
			this.imageListLarge = new System.Windows.Forms.ImageList(this.components);
			this.ImageListSmall = new System.Windows.Forms.ImageList(this.components);
			this.btnDriveChange = new TALDARENControls.TALDARENButton();
			this.lblRightClickTxt = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// btnDone
			// 
			resources.ApplyResources(this.btnDone, "btnDone");
			this.btnDone.BackColor = System.Drawing.Color.Transparent;
			this.btnDone.BottomMargin = 0F;
			this.btnDone.DesignModeResourceFile = "";
			this.btnDone.LeftMargin = 0F;
			this.btnDone.Name = "btnDone";
			this.btnDone.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnDone.RightMargin = 0F;
			this.btnDone.TopMargin = 0F;
			this.btnDone.UseVisualStyleBackColor = false;
			this.btnDone.WantShadow = false;
			this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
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
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnRefresh
			// 
			resources.ApplyResources(this.btnRefresh, "btnRefresh");
			this.btnRefresh.BackColor = System.Drawing.Color.Transparent;
			this.btnRefresh.BottomMargin = 0F;
			this.btnRefresh.DesignModeResourceFile = "";
			this.btnRefresh.LeftMargin = 0F;
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnRefresh.RightMargin = 0F;
			this.btnRefresh.TopMargin = 0F;
			this.btnRefresh.UseVisualStyleBackColor = false;
			this.btnRefresh.WantShadow = false;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.BackColor = System.Drawing.Color.Transparent;
			this.lblDescription.ForeColor = System.Drawing.SystemColors.Desktop;
			this.lblDescription.Name = "lblDescription";
			// 
			// lvDriveLetters
			// 
			resources.ApplyResources(this.lvDriveLetters, "lvDriveLetters");
			this.lvDriveLetters.BackColor = System.Drawing.Color.Gainsboro;
			this.lvDriveLetters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
			this.lvDriveLetters.ContextMenu = this.rightClickMenu;
			this.lvDriveLetters.FullRowSelect = true;
			this.lvDriveLetters.HideSelection = false;
			this.lvDriveLetters.LargeImageList = this.imageListLarge;
			this.lvDriveLetters.MultiSelect = false;
			this.lvDriveLetters.Name = "lvDriveLetters";
			this.lvDriveLetters.SmallImageList = this.ImageListSmall;
			this.lvDriveLetters.UseCompatibleStateImageBehavior = false;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// rightClickMenu
			// 
			this.rightClickMenu.Popup += new System.EventHandler(this.rightClickMenu_Popup);
			// 
			// imageListLarge
			// 
			this.imageListLarge.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListLarge.ImageStream")));
			this.imageListLarge.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListLarge.Images.SetKeyName(0, "drv.ico");
			this.imageListLarge.Images.SetKeyName(1, "USB.ico");
			this.imageListLarge.Images.SetKeyName(2, "flsh.ico");
			this.imageListLarge.Images.SetKeyName(3, "CD.ico");
			this.imageListLarge.Images.SetKeyName(4, "BBDrive.ico");
			this.imageListLarge.Images.SetKeyName(5, "NoDevice.ico");
			this.imageListLarge.Images.SetKeyName(6, "SDCard.ico");
			// 
			// ImageListSmall
			// 
			this.ImageListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageListSmall.ImageStream")));
			this.ImageListSmall.TransparentColor = System.Drawing.Color.Transparent;
			this.ImageListSmall.Images.SetKeyName(0, "drv.ico");
			this.ImageListSmall.Images.SetKeyName(1, "USB.ico");
			this.ImageListSmall.Images.SetKeyName(2, "flsh.ico");
			this.ImageListSmall.Images.SetKeyName(3, "CD.ico");
			this.ImageListSmall.Images.SetKeyName(4, "BBDrive.ico");
			this.ImageListSmall.Images.SetKeyName(5, "NoDevice.ico");
			this.ImageListSmall.Images.SetKeyName(6, "SDCard.ico");
			// 
			// btnDriveChange
			// 
			resources.ApplyResources(this.btnDriveChange, "btnDriveChange");
			this.btnDriveChange.BackColor = System.Drawing.Color.Transparent;
			this.btnDriveChange.BottomMargin = 0F;
			this.btnDriveChange.DesignModeResourceFile = "";
			this.btnDriveChange.ForeColor = System.Drawing.SystemColors.ControlText;
			this.btnDriveChange.LeftMargin = 0F;
			this.btnDriveChange.Name = "btnDriveChange";
			this.btnDriveChange.ResourceName = "BounceBack.BBControlCenter.Button.Standard146x27";
			this.btnDriveChange.RightMargin = 0F;
			this.btnDriveChange.TopMargin = 0F;
			this.btnDriveChange.UseVisualStyleBackColor = false;
			this.btnDriveChange.WantShadow = false;
			this.btnDriveChange.Click += new System.EventHandler(this.btnDriveChange_Click);
			// 
			// lblRightClickTxt
			// 
			resources.ApplyResources(this.lblRightClickTxt, "lblRightClickTxt");
			this.lblRightClickTxt.BackColor = System.Drawing.Color.Transparent;
			this.lblRightClickTxt.ForeColor = System.Drawing.SystemColors.Desktop;
			this.lblRightClickTxt.Name = "lblRightClickTxt";
			// 
			// DriveLetterList
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblRightClickTxt);
			this.Controls.Add(this.btnDriveChange);
			this.Controls.Add(this.btnDone);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnRefresh);
			this.Controls.Add(this.lblDescription);
			this.Controls.Add(this.lvDriveLetters);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "DriveLetterList";
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Fills lvDriveLetters from pClass.pDevice, but only when the list is empty; otherwise it
		/// leaves the existing rows. If no row results, it adds a single "No devices" row with a
		/// null Tag and the NoDevice icon (index 5).
		/// </summary>
		private void UpdateDeviceList()
		{
			unsafe
			{
				this.Cursor = Cursors.WaitCursor;
				
				CBBOptions* pBackupOptions;
				int i;
				int nDeviceType;
				
				CDevice pDevice;
				ListViewItem lvItem;
				
				CMainClass pClass = CMainClass.GetInstance();
				
				if (lvDriveLetters.Items.Count == 0)
				{
					lvDriveLetters.Items.Clear();
				
					pBackupOptions = BBPages.Module1.GetBBOptions();
					// Loads the options structure and calls gq with it before GetDeviceOptions
					// refreshes the device table.
					BBPages.Module1.gq(pBackupOptions, 1, pClass.nLangID);
				
					pClass.GetDeviceOptions();
					
					if (pClass.pDevice.nBackupDevCount != 0)
					{
						for (i = 0; i < pClass.pDevice.nDeviceCount; i++)
						{
							pDevice = pClass.pDevice[i];
							// Devices with a non-zero first btSourceDevice byte, or with bit
							// 0x02000000 of nDeviceType set, are left out of the list.
							if ((pDevice.btSourceDevice[0] != 0) || ((pDevice.nDeviceType & 0x02000000) != 0))
							{
								continue;
							}
							if (pDevice.szDriveLetters.Length != 0)
							{
								// The large-icon label puts the drive letters on a second line. If
								// GetInterfaceString gives "USB", szCapacity is "16 GB" and
								// szDriveLetters is "E", the text is "USB 16 GB" then "(E)".
								lvItem = new ListViewItem(pDevice.GetInterfaceString() + " " + pDevice.szCapacity + "\r\n(" + pDevice.szDriveLetters + ")", 0);
							}
							else
							{
								lvItem = new ListViewItem(pDevice.GetInterfaceString() + " " + pDevice.szCapacity, 0);
							}
							// Sub-items fill the Model, Location and Capacity columns in the order
							// the headers were added.
							lvItem.SubItems.Add(pDevice.szDeviceModel);
							lvItem.SubItems.Add(pClass.pDevice[i].GetInterfaceString());
							lvItem.SubItems.Add(pDevice.szCapacity);

							nDeviceType = pDevice.nDeviceType;

							// The first test that matches picks the icon. Bit 0x04000000 gives
							// SDCard.ico (6), then bit 0x00004000 gives flsh.ico (2). With neither
							// 0x00400000 nor 0x01000000 set, the icon is CD.ico (3) or USB.ico (1)
							// depending on 0x02000000. Any other device gets drv.ico (0).
							if ((nDeviceType & 0x04000000) != 0)
							{
								lvItem.ImageIndex = 6;
							}
							else if ((nDeviceType & 0x00004000) != 0)
							{
								lvItem.ImageIndex = 2;
							}
							else if (((nDeviceType & 0x00400000) == 0) && ((nDeviceType & 0x01000000) == 0))
							{
								if ((nDeviceType & 0x02000000) != 0)
								{
									lvItem.ImageIndex = 3;
								}
								else
								{
									lvItem.ImageIndex = 1;
								}
							}
							else
							{
								lvItem.ImageIndex = 0;
							}
							// The Tag links the row back to its device; the popup and view
							// handlers read it to find the selected CDevice.
							lvItem.Tag = pDevice;
							lvDriveLetters.Items.Add(lvItem);
						}
					}
				}
				
				// Also runs when the list was already filled, but then the count is non-zero and
				// nothing is added.
				if (lvDriveLetters.Items.Count <= 0)
				{
					lvItem = new ListViewItem(LoadString("CCOW0001"), 0); //"No devices"
					lvItem.SubItems.Add(LoadString("CCOW0001")); //"No devices"
					lvItem.ImageIndex = 5;
					lvItem.Tag = null;
					
					lvDriveLetters.Items.Add(lvItem);
				}
				
				this.Cursor = Cursors.Default;
			}
		}
		
		private void btnDone_Click(object sender, EventArgs e)
		{
			btnRefresh.Enabled = false;
			btnBack.Enabled = false;
			btnDone.Enabled = false;
			
				//save settings from previous page
			OptionsPage1.SaveSettings();
			PageManager.GetInstance().RewindStack("SetsEditor");
		}
		
		private void btnRefresh_Click(object sender, EventArgs e)
		{
			btnRefresh.Enabled = false;
			btnBack.Enabled = false;
			btnDone.Enabled = false;
			
			// Same reset as OnAboutToShow. Both the count reset and the clear are needed, or
			// UpdateDeviceList would keep the old rows.
			CMainClass.GetInstance().pDevice.nBackupDevCount = 0;
			 
			lvDriveLetters.Items.Clear();
			
			UpdateDeviceList();
			
			btnRefresh.Enabled = true;
			btnBack.Enabled = true;
			btnDone.Enabled = true;
		}
		
		/// <summary>
		/// Returns to OptionsPage1 without saving. The buttons stay disabled because this page is
		/// being left.
		/// </summary>
		private void btnBack_Click(object sender, EventArgs e)
		{
			btnRefresh.Enabled = false;
			btnBack.Enabled = false;
			btnDone.Enabled = false;
			
				//go back to OptionsPage1
			PageManager.GetInstance().RewindStack("OptionsPage1");
		}
		
		/// <summary>
		/// Acts on the first selected row; nothing happens with no selection or on the placeholder
		/// row. The test looks at the first character of the row's shown text. In Details view that
		/// text is the drive letters; in large-icon view it starts with the interface string.
		/// </summary>
		private void btnDriveChange_Click(object sender, EventArgs e)
		{
			if (lvDriveLetters.SelectedItems.Count >= 1)
			{
				if (lvDriveLetters.SelectedItems[0].Tag != null)
				{
					CMainClass pClass = CMainClass.GetInstance();
					
					pClass.pCurrentDevice = (lvDriveLetters.SelectedItems[0].Tag as CDevice);
					
					string itemText = lvDriveLetters.SelectedItems[0].Text;
					if (itemText.Length == 0)
					{
						return;
					}
					char driveLetter = itemText[0];
					if ((driveLetter >= 'A') && (driveLetter <= 'Z'))
					{
						ChangeDriveLetter dlgChange = new ChangeDriveLetter();
						// The dialog raises LetterChange after a letter change, and
						// UpdateDisplayAfterLetterChange then relabels the selected row.
						dlgChange.LetterChange += new ChangeDriveLetter.LetterChangeDelegate(UpdateDisplayAfterLetterChange);
						dlgChange.ShowDialog(this);
					}
				}
			}
		}
		
		/// <summary>
		/// Relabels the selected row from pCurrentDevice, matching the text each view uses. It
		/// needs the row selected when the dialog opened to still be selected.
		/// </summary>
		private void UpdateDisplayAfterLetterChange()
		{
			CDevice pDev = CMainClass.GetInstance().pCurrentDevice;
			
			if (lvDriveLetters.View == View.Details)
			{
				lvDriveLetters.SelectedItems[0].Text = pDev.szDriveLetters;
			}
			else
			{
				if (pDev.szDriveLetters.Length != 0)
				{
					lvDriveLetters.SelectedItems[0].Text = pDev.GetInterfaceString() + " " + pDev.szCapacity + "\r\n(" + pDev.szDriveLetters + ")";
				}
				else
				{
					lvDriveLetters.SelectedItems[0].Text = pDev.GetInterfaceString() + " " + pDev.szCapacity;
				}
			}
		}

		/// <summary>
		/// Runs each time the context menu opens. It stores the selected device in pCurrentDevice,
		/// then enables or disables the menu items and the Change Letter button for that device.
		/// With no selection or a null Tag, every action is disabled.
		/// </summary>
		private void rightClickMenu_Popup(object sender, EventArgs e)
		{
			if (lvDriveLetters.SelectedItems.Count >= 1)
			{
				object objDevice = lvDriveLetters.SelectedItems[0].Tag;
				
				if (objDevice != null)
				{
					CMainClass pClass = CMainClass.GetInstance();

					pClass.pCurrentDevice = (objDevice as CDevice);
					
					if (menuItem_MakeBootable != null)
						menuItem_MakeBootable.Enabled = true;
					
						//check if this device is compatible with boot file creation
					if ((pClass.pCurrentDevice.nDeviceType & 0x00004000) != 0)
					{
						menuItem_InstallDriver.Enabled = true;
						
							//display install or remove text depending on state of device
						if (pClass.pCurrentDevice.nFixedDiskDriver > 0)
						{
							menuItem_InstallDriver.Text = LoadString("DUPB0421"); //"Remove BounceBack Utility"
						}
						else
						{
							menuItem_InstallDriver.Text = LoadString("DUPB0420"); //"Install BounceBack Utility"
						}
					}
					else
					{
						menuItem_InstallDriver.Enabled = false;
					}
					
					// Letter changes are allowed only when the first password status byte is below
					// 1 and szDriveLetters begins with a letter from A to Z.
					if (pClass.pCurrentDevice.btPasswordStatus[0] < 1)
					{
						if (pClass.pCurrentDevice.szDriveLetters.Length != 0)
						{
							char driveLetter = pClass.pCurrentDevice.szDriveLetters[0];
							
							if ((driveLetter >= 'A') && (driveLetter <= 'Z'))
							{
								menuItem_ChangeLetter.Enabled = true;
								btnDriveChange.Enabled = true;
							}
							else
							{
								menuItem_ChangeLetter.Enabled = false;
								btnDriveChange.Enabled = false;
							}
						}
						else
						{
							menuItem_ChangeLetter.Enabled = false;
							btnDriveChange.Enabled = false;
						}
					}
					else
					{
						menuItem_ChangeLetter.Enabled = false;
						btnDriveChange.Enabled = false;
					}
				}
				else
				{
						//device cell does not contain valid item
					if (menuItem_MakeBootable != null)
						menuItem_MakeBootable.Enabled = false;
					menuItem_ChangeLetter.Enabled = false;
					btnDriveChange.Enabled = false;
					menuItem_InstallDriver.Enabled = false;
				}
			}
			else
			{
					//nothing selected
				if (menuItem_MakeBootable != null)
					menuItem_MakeBootable.Enabled = false;
				menuItem_ChangeLetter.Enabled = false;
				btnDriveChange.Enabled = false;
				menuItem_InstallDriver.Enabled = false;
			}
		}

		/// <summary>
		/// Starts the convert flow for pCurrentDevice. It tells the host a backup has started and
		/// records Security as the wizard entry point and FromOptionsPage = 1, so Back returns
		/// here. It then pushes the next page and marks that page's SetContext, if there is one, as
		/// expert skill level.
		/// </summary>
		private void menuItem_MakeBootable_Click(object sender, EventArgs e)
		{
			unsafe
			{
				PageManager pPageManager;
				
				CMainClass pClass = CMainClass.GetInstance();
				pPageManager = PageManager.GetInstance();
				
				//Alert backup main that we started a backup, so it can reset this flag
				//This smooths the processing in the wizard host module
				WizardApp.GetApp().GetHost().NotifyBackupStarted();
				
				//set this so that back will return to proper place
				WizardApp.GetApp().SetIntProperty("WizardEntryPoint", (int) WizardID.Security);
				WizardApp.GetApp().SetIntProperty("FromOptionsPage", 1); //indicates from drive letter page
				
				this.Cursor = Cursors.WaitCursor;
				
				btnBack.Enabled = false;
				btnRefresh.Enabled = false;
				btnDone.Enabled = false;
	
					//if requires formatting, push format page
				if (((pClass.nAppLevel & 0x1000) == 0) && (pClass.pCurrentDevice.btPasswordStatus[0] <= 0))
				{
					pPageManager.PushPage("FormatterPage");
				}
				else
				{
					pPageManager.PushPage("BootablePassword");
				}
				
				(pPageManager.GetCurrentContext() as SetContext)?.SkillLevel = SetContext.SkillLevelEnum.kExpert;
			}
		}

		private void menuItem_ChangeLetter_Click(object sender, EventArgs e)
		{
			// Uses the same checks as the button, so the menu and the button behave the same way.
			btnDriveChange_Click(null, null);
		}

		/// <summary>
		/// Toggles the driver utility on pCurrentDevice. Removal runs with "-R" and install with
		/// "-I", each followed by the quoted access string: for an access string X the command line
		/// is -I "X". A non-zero result is taken as success and sets nFixedDiskDriver to 0 or 1. A
		/// zero result shows message DUPB1102 and leaves the state as it was.
		/// </summary>
		private void menuItem_InstallDriver_Click(object sender, EventArgs e)
		{
			unsafe
			{
				this.Cursor = Cursors.WaitCursor;
				
				CBBOptions* uBackupOptions;
				string csCmdLine;
				
				CMainClass pClass = CMainClass.GetInstance();
				CDevice pDevice = pClass.pCurrentDevice;
				
				
				if (pDevice.nFixedDiskDriver > 0)
				{
					//device already has driver, so remove it
					CDevice pOurDevice = pDevice;
					uBackupOptions = Module1.GetBBOptions();
					CUtil util = CUtil.GetInstance();
					csCmdLine = String.Format("-R \"{0}\"", pOurDevice.pAccessString);
					if (util.InvokeDriverUtil(csCmdLine) != 0)
					{
						pClass.pCurrentDevice.nFixedDiskDriver = 0;
					}
					else
					{
						MessageBox.Show(LoadString("DUPB1102"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
				{
					//device doesn't have driver, so install it
					CDevice pOurDevice = pDevice;
					uBackupOptions = Module1.GetBBOptions();
					CUtil util = CUtil.GetInstance();
					csCmdLine = String.Format("-I \"{0}\"", pOurDevice.pAccessString);
					if (util.InvokeDriverUtil(csCmdLine) != 0)
					{
						pClass.pCurrentDevice.nFixedDiskDriver = 1;
					}
					else
					{
						MessageBox.Show(LoadString("DUPB1102"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Switches between LargeIcon and Details and rewrites each row's first-column text to suit
		/// the new view. Details shows only the drive letters, with "N/A" for the placeholder row.
		/// Large icons show the composite label, with "No devices" for the placeholder row.
		/// </summary>
		private void menuItem_View_Click(object sender, EventArgs e)
		{
			CDevice pDevice;
			int i;
			string csView;
			
			if (lvDriveLetters.View == View.LargeIcon)
			{
					//switch to Details view
				for (i = 0; i < lvDriveLetters.Items.Count; i++)
				{
					pDevice = lvDriveLetters.Items[i].Tag as CDevice;
					
					if (pDevice != null)
					{
						lvDriveLetters.Items[i].Text = pDevice.szDriveLetters;
					}
					else
					{
						lvDriveLetters.Items[i].Text = LoadString("DUPB0061"); //"N/A"
					}
				}
				
				// The menu text is swapped each time so it offers the view that is not currently
				// shown.
				menuItem_View.Text = LoadString("DUPB0423");
				lvDriveLetters.View = View.Details;
			}
			else
			{
					//switch to LargeIcon view
				for (i = 0; i < lvDriveLetters.Items.Count; i++)
				{
					pDevice = lvDriveLetters.Items[i].Tag as CDevice;
					
					if (pDevice != null)
					{
						if (pDevice.szDriveLetters.Length != 0)
						{
							csView = pDevice.GetInterfaceString() + " " + pDevice.szCapacity + "\r\n(" + pDevice.szDriveLetters + ")";
						}
						else
						{
							csView = pDevice.GetInterfaceString() + " " + pDevice.szCapacity;
						}
					}
					else
					{
						csView = LoadString("CCOW0001"); //"No devices"
					}
					lvDriveLetters.Items[i].Text = csView;
				}
				
				menuItem_View.Text = LoadString("DUPB0422");
				lvDriveLetters.View = View.LargeIcon;
			}
		}
		
		private void SetToolTips()
		{
			CreateToolTip(btnDriveChange, "CCOW0015"); //"Select a new drive letter to use the selected device."
		}
		
		private void CreateToolTip(Control control, string resID)
		{
			ToolTip toolTip = new ToolTip();
			toolTip.ShowAlways = true;
			// AutoPopDelay is in milliseconds, so the tip stays up for 10 seconds. ShowAlways
			// shows it even when the page's form is not active.
			toolTip.AutoPopDelay = 10000;
			
			toolTip.SetToolTip(control, LoadString(resID));
		}
	}
}
