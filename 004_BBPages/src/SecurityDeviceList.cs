/*
 * Wizard page that lists qualifying internal drives from the shared MelroTix.CMainClass device
 * table and lets the user pick one for password setup. OnInitControls loads the texts, column
 * widths and device icon. OnAboutToShow notifies the launcher, fills the list through RefreshList,
 * then updates SecurityContext and the Next button through UpdateSelectionState. Next, or the
 * automatic skip in OnDoneShowingAsync, stores the chosen CDevice in main.pCurrentDevice through
 * UpdateSecurityInfo before pushing the PasswordSelection page. Back either exits the application
 * in the pre-rescue entry or flushes backup options and rewinds to SetsEditor.
 */
using CyvaTix;
using TALDARENControls;
using GalmeNia;
using System.Resources;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace BBPages
{
	/// <summary>
	/// Summary description for SecurityDeviceList.
	/// </summary>
	public class SecurityDeviceList : WizardPage
	{
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label pnlSCW2Label1;
		private System.Windows.Forms.ListView pnlSCW2lvDevice;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private System.Windows.Forms.ColumnHeader columnHeader11;
		private System.Windows.Forms.ColumnHeader columnHeader12;
		private System.Windows.Forms.ColumnHeader columnHeader13;
		private System.Windows.Forms.ImageList ImageListSmall;
		private TALDARENButton btnRefresh;
		private TALDARENButton btnBack;
		private TALDARENButton btnNext;
		/// <summary>
		/// RefreshList sets this flag and OnDoneShowingAsync reads it. When it is true, the page
		/// saves the single device and moves on to PasswordSelection with no user input.
		/// </summary>
		private bool m_skipToNextPage;
		/// <summary>
		/// Image index returned when the device icon is extracted into ImageListSmall. Every real
		/// device row uses it, while the placeholder row uses index 0.
		/// </summary>
		private int nDeviceIconIndex;
		private ListViewCustomizer m_customizer;
		private System.ComponentModel.IContainer components;
		private bool m_bAutoLaunch;		// true if Security interface is launched from Scheduler
		/// <summary>
		/// True when WizardEntryPoint was EXE_PRERESCUE at OnInitControls time. It makes Back exit
		/// the application and stops UpdateSecurityInfo from resetting the entry point.
		/// </summary>
		private bool m_bRescueDisk;

		public SecurityDeviceList()
		{
			// This call is required by the Windows.Form Designer.
			InitializeComponent();

			ScaleFont(true);
			this.DoubleBuffered = true;
			m_bAutoLaunch = false;	// TRUE only if Launch command line argument is present
		}

		public override void OnInitControls()
		{
			lblPageTitle.Text = LoadString("CCPW0013");
			pnlSCW2Label1.Text = LoadString("DUPB0600");
			columnHeader10.Text = LoadString("DUPB0601");
			columnHeader11.Text = LoadString("DUPB0602");
			columnHeader12.Text = LoadString("DUPB0603");
			columnHeader13.Text = LoadString("DUPB0604");

			//default Width
			columnHeader10.Width = 147;
			columnHeader11.Width = 80;
			columnHeader12.Width = 70;
			columnHeader13.Width = 118;

			btnBack.Text = LoadString("BUTN0003");
			btnRefresh.Text = LoadString("BUTN0019");
			btnNext.Text = LoadString("BUTN0014");

			m_bRescueDisk = false;
			// The flag is captured once here, so a later change to WizardEntryPoint made by
			// UpdateSecurityInfo does not change it.
			if (WizardApp.GetApp().GetIntProperty("WizardEntryPoint") == (int)stEntryPoint.EXE_PRERESCUE)
			{
				m_bRescueDisk = true;
			}

			//ImageList 설정
			MelroTix.CUtil	util = MelroTix.CUtil.GetInstance();
			nDeviceIconIndex = util.ExtractIconManaged(ImageListSmall, 0);

			m_customizer = new ListViewCustomizer(pnlSCW2lvDevice);
		}

		/// <summary>
		/// Implement this method to apply custom styles to your page.
		/// </summary>
		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", pnlSCW2Label1);
			ApplyFontStyles("Button", btnRefresh);
			ApplyFontStyles("Button", btnBack);
			ApplyFontStyles("Button", btnNext);
			ApplyControlBackColor("ListView", pnlSCW2lvDevice);
		}	

		/// <summary>
		/// This method is called before the page is about to be shown.
		/// </summary>
		/// <remarks>
		/// You may override this method so you can perform work just before
		/// the page is displayed.  For example, you can perform tasks such as:
		/// disable/enable buttons, cache startup state variables, reset variables
		/// when the page is being visited for the second time, etc.</remarks>
		public override void OnAboutToShow()
		{
			Cursor oldCursor = this.Cursor;

			Cursor.Current = Cursors.WaitCursor;
			// The return value decides whether OnAboutToHide later sends NotifyLauncher(1), so the
			// closing notice is sent only for visits where this call returned true.
			m_bAutoLaunch = MelroTix.CUtil.GetInstance().NotifyLauncher(2);
			// RefreshList must run first because UpdateSelectionState reads the selection that
			// RefreshList sets on the newly built rows.
			RefreshList();
			UpdateSelectionState();
		}

		/// <summary>
		/// This method is called before the page is hidden. When the page was launched
		/// automatically, the launcher is notified that the security page is closing.
		/// </summary>
		public override void OnAboutToHide()
		{
            if (m_bAutoLaunch)
            {
                Cursor oldCursor = this.Cursor;
                Cursor.Current = Cursors.WaitCursor;
                MelroTix.CUtil.GetInstance().NotifyLauncher(1);
            }
		}

		/// <summary>
		/// This method is called after the page is shown and the following conditions are met:
		/// <list type="bullet">
		/// <item><description>older wizard engines:<br/>
		/// You must call PageManager.WaitAsync() using the 'returnToMethod' parameter.<br/>
		/// OR</description></item>
		/// <item><description>newer wizard engines:<br />
		/// You must have overriden Reason="MyStuff" to WizardPage.WaitReasons.Async.</description></item>
		/// </list>
		/// This method allows you to continue processing synchronously
		/// in your wizard page.  In other words, you can wait for a timer,
		/// call a Windows delegate, call into another dll, etc.
		/// </summary>
		public override void OnDoneShowingAsync()
		{
			pnlSCW2lvDevice.Focus();
			// RefreshList computed this flag in OnAboutToShow during this same visit, so the skip
			// happens only when the pre-rescue conditions held then.
			if (m_skipToNextPage)
			{
				// UpdateSecurityInfo runs before PushPage so that PasswordSelection finds
				// main.pCurrentDevice already set.
				UpdateSecurityInfo();
				CyvaTix.PageManager.GetInstance().PushPage("PasswordSelection");
			}
		}

		/// <summary>
		/// Occurs after OnInitControls methods have been called.
		/// Resize the columns by the scale factor.
		/// </summary>
		public override void OnPageScaled()
		{
			ResourceLoader resLoader = ResourceLoader.GetInstance();
			// Each width is scaled from its current value, so these lines expect the defaults from
			// OnInitControls to have just been set; scaling a second time would compound.
			columnHeader10.Width = resLoader.ScaleWidth(columnHeader10.Width);
			columnHeader11.Width = resLoader.ScaleWidth(columnHeader11.Width);
			columnHeader12.Width = resLoader.ScaleWidth(columnHeader12.Width);
			columnHeader13.Width = resLoader.ScaleWidth(columnHeader13.Width);
		}

		public override void OnAdjustFonts()
		{
			// Only the listed languages change font sizes. Spanish also enlarges the title. German
			// gives Refresh 9 points while Back and Next get 10. Other languages keep their
			// current fonts.
			if (IsSpanish()) 
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(10.0f);
				btnBack.Font = GetButtonFontWithPointSize(10.0f);	
				btnRefresh.Font = GetButtonFontWithPointSize(10.0f);	
				btnNext.Font = GetButtonFontWithPointSize(10.0f);	
			} 
			else if (IsJapanese()) 
			{
				btnBack.Font = GetButtonFontWithPointSize(10.0f);	
				btnRefresh.Font = GetButtonFontWithPointSize(10.0f);	
				btnNext.Font = GetButtonFontWithPointSize(10.0f);	
			} 
			else if (IsGerman()) 
			{
				btnBack.Font = GetButtonFontWithPointSize(10.0f);	
				btnRefresh.Font = GetButtonFontWithPointSize(9.0f);	
				btnNext.Font = GetButtonFontWithPointSize(10.0f);	
			} 
			else if (IsItalian())
			{
				btnBack.Font = GetButtonFontWithPointSize(10.0f);	
				btnRefresh.Font = GetButtonFontWithPointSize(10.0f);	
				btnNext.Font = GetButtonFontWithPointSize(10.0f);	
			} 
			else if (IsDutch()) 
			{
				btnBack.Font = GetButtonFontWithPointSize(10.0f);	
				btnRefresh.Font = GetButtonFontWithPointSize(10.0f);	
				btnNext.Font = GetButtonFontWithPointSize(10.0f);	
			} 
			else if (IsFrench())
			{
				btnBack.Font = GetButtonFontWithPointSize(10.0f);	
				btnRefresh.Font = GetButtonFontWithPointSize(10.0f);	
				btnNext.Font = GetButtonFontWithPointSize(10.0f);	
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
					// The container also owns ImageListSmall, which InitializeComponent created
					// inside it.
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecurityDeviceList));
            this.btnNext = new TALDARENControls.TALDARENButton();
            this.btnRefresh = new TALDARENControls.TALDARENButton();
            this.btnBack = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.pnlSCW2Label1 = new System.Windows.Forms.Label();
            this.pnlSCW2lvDevice = new System.Windows.Forms.ListView();
            this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
            this.ImageListSmall = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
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
            // btnRefresh
            // 
            this.btnRefresh.BackColor = System.Drawing.Color.Transparent;
            this.btnRefresh.BottomMargin = 0F;
            this.btnRefresh.DesignModeResourceFile = "";
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.LeftMargin = 0F;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnRefresh.RightMargin = 0F;
            this.btnRefresh.TopMargin = 0F;
            this.btnRefresh.UseVisualStyleBackColor = false;
            this.btnRefresh.WantShadow = false;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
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
            // pnlSCW2Label1
            // 
            this.pnlSCW2Label1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.pnlSCW2Label1, "pnlSCW2Label1");
            this.pnlSCW2Label1.ForeColor = System.Drawing.Color.Navy;
            this.pnlSCW2Label1.Name = "pnlSCW2Label1";
            // 
            // pnlSCW2lvDevice
            // 
            this.pnlSCW2lvDevice.BackColor = System.Drawing.Color.Gainsboro;
            this.pnlSCW2lvDevice.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader10,
            this.columnHeader11,
            this.columnHeader12,
            this.columnHeader13});
            this.pnlSCW2lvDevice.FullRowSelect = true;
            this.pnlSCW2lvDevice.HideSelection = false;
            resources.ApplyResources(this.pnlSCW2lvDevice, "pnlSCW2lvDevice");
            this.pnlSCW2lvDevice.MultiSelect = false;
            this.pnlSCW2lvDevice.Name = "pnlSCW2lvDevice";
            this.pnlSCW2lvDevice.SmallImageList = this.ImageListSmall;
            this.pnlSCW2lvDevice.UseCompatibleStateImageBehavior = false;
            this.pnlSCW2lvDevice.View = System.Windows.Forms.View.Details;
            this.pnlSCW2lvDevice.SelectedIndexChanged += new System.EventHandler(this.pnlSCW2lvDevice_SelectedIndexChanged);
            // 
            // columnHeader10
            // 
            resources.ApplyResources(this.columnHeader10, "columnHeader10");
            // 
            // columnHeader11
            // 
            resources.ApplyResources(this.columnHeader11, "columnHeader11");
            // 
            // columnHeader12
            // 
            resources.ApplyResources(this.columnHeader12, "columnHeader12");
            // 
            // columnHeader13
            // 
            resources.ApplyResources(this.columnHeader13, "columnHeader13");
            // 
            // ImageListSmall
            // 
            this.ImageListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageListSmall.ImageStream")));
            this.ImageListSmall.TransparentColor = System.Drawing.Color.Transparent;
            this.ImageListSmall.Images.SetKeyName(0, "");
            // 
            // SecurityDeviceList
            // 
            this.Controls.Add(this.pnlSCW2lvDevice);
            this.Controls.Add(this.pnlSCW2Label1);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SecurityWizard.Background";
            this.DesignModeResourceFile = "Skins";
            this.Name = "SecurityDeviceList";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Refresh list view from Options.INI
		/// </summary>
		private void RefreshList()
		{
			m_skipToNextPage = false;	// only true if command line contains /wizent:4

			MelroTix.CMainClass main = MelroTix.CMainClass.GetInstance();
			// Rows are always rebuilt from scratch, so repeated visits never duplicate devices.
			pnlSCW2lvDevice.Items.Clear();
			
			// 저장장치리스트를 아직 한번도 만들지 않았으면 만들기
			if (main.pDevice.nBackupDevCount == 0)
			{
				// A backup-device count of zero forces the options list to be rebuilt and the
				// device options to be reloaded into main.pDevice. The count is zero either on
				// first use or after btnRefresh_Click has zeroed it.
				MelroTix.OptionsControl optionsControl = Program.GetBBOptions();
				int nRet = optionsControl.RefreshBackupDevicesList(true, main.nLangID);
				main.GetDeviceOptions();
			}

			bool bDeviceAdded = false;
			// The loop walks all nDeviceCount entries, but only when the backup count is positive;
			// each entry is filtered below.
			if (main.pDevice.nBackupDevCount > 0)
			{
				for (int i = 0;i < main.pDevice.nDeviceCount;i++)
				{
					MelroTix.CDevice device = main.pDevice[i] as MelroTix.CDevice;

					// A device is listed only when its first btSourceDevice byte is zero and its
					// nDeviceType has bit 8192 set. Other devices are skipped and get no row.
					if ((device.btSourceDevice[0] == 0)
						&& ((device.nDeviceType & 8192) != 0))
					{
						// The columns are model, interface, password status and security option.
						// The Tag keeps the CDevice so UpdateSecurityInfo can read it back from
						// the row.
						ListViewItem item = new ListViewItem(device.szDeviceModel, 0);
						item.SubItems.Add(main.pDevice[i].GetInterfaceString());
						item.SubItems.Add(SecurityContext.GetSecurityString((int)device.btPasswordStatus[0]));
						item.SubItems.Add(SecurityContext.GetSecurityOptionString(device));
						item.ImageIndex = nDeviceIconIndex;
						// Only the device at index 0 is preselected. If that device is filtered
						// out, no row starts selected and Next stays disabled.
						if (i == 0)
							item.Selected = true;
						item.Tag = device;
						pnlSCW2lvDevice.Items.Add(item);
						bDeviceAdded = true;
					}
				}
			}

			// When no device qualifies, a single CCOW0001 text row is shown instead. It has no
			// Tag, and UpdateSelectionState recognises it by its text.
			if (!bDeviceAdded)
			{
				ListViewItem item = new ListViewItem(LoadString("CCOW0001"), 0);
				item.ImageIndex = 0;
				pnlSCW2lvDevice.Items.Add(item);
			}

			// enable skip when /wizent:4 runs and there is only one device to display and it is already password protected
			if (WizardApp.GetApp().GetIntProperty("WizardEntryPoint") == (int)CyvaTix.stEntryPoint.EXE_PRERESCUE 
				&& bDeviceAdded && pnlSCW2lvDevice.Items.Count == 1 && main.pDevice.bSecurityEnabled != 0)
			{
				m_skipToNextPage = true;
			}

		}	// RefreshList()

		/// <summary>
		///  Set CurentListViewItem to selected item in device list.
		/// </summary>
		private void UpdateSelectionState()
		{
			if (pnlSCW2lvDevice.SelectedIndices.Count > 0) 
			{
				// MultiSelect is false, so at most one index is ever selected.
				int index = pnlSCW2lvDevice.SelectedIndices[0];
				SecurityContext ctx = SecurityContext.GetCurrentAs();
				// The shared SecurityContext carries this row to other pages; the else branch sets
				// it to null when nothing is selected.
				ctx.CurrentListViewItem = pnlSCW2lvDevice.Items[index];

				// The placeholder row is identified by comparing its text with the same loaded
				// string, and Next is disabled for it.
				if (String.Compare(pnlSCW2lvDevice.SelectedItems[0].Text, LoadString("CCOW0001")) == 0) 
				{
					btnNext.Enabled = false;
				} 
				else 
				{
					btnNext.Enabled = true;
				}
			} 
			else 
			{
				SecurityContext ctx = SecurityContext.GetCurrentAs();
				ctx.CurrentListViewItem = null;
				btnNext.Enabled = false;
			}	// if (pnlSCW2lvDevice.SelectedIndices.Count > 0)
		}

		/// <summary>
		/// Save off data so it can be used by the next page (PasswordSelection).
		/// </summary>
		private void UpdateSecurityInfo()
		{
			MelroTix.CMainClass main = MelroTix.CMainClass.GetInstance();
			int nWizardEntryPoint = CyvaTix.WizardApp.GetApp().GetIntProperty("WizardEntryPoint");

			// In the pre-rescue entry the first row is taken whatever the selection is. Otherwise
			// the selected row is used. With no selection, nothing is saved and the entry point
			// stays unchanged.
			if (nWizardEntryPoint == (int)stEntryPoint.EXE_PRERESCUE)
			{
				// save this off so subsequent pages can use it
				main.pCurrentDevice = pnlSCW2lvDevice.Items[0].Tag as MelroTix.CDevice;
			}
			else if (pnlSCW2lvDevice.SelectedIndices.Count != 0)
			{
				// save off selected device (overwrite CurrentDevice)
				main.pCurrentDevice = pnlSCW2lvDevice.SelectedItems[0].Tag as MelroTix.CDevice;
			}
			else
			{
				return;
			}

			// Outside the rescue-disk flow, the entry point is set back to EXE_NORMAL once a
			// device is chosen, so later RefreshList calls no longer meet the skip condition.
			if (!m_bRescueDisk)
			{
				CyvaTix.WizardApp.GetApp().SetIntProperty("WizardEntryPoint", (int)stEntryPoint.EXE_NORMAL);
			}
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
			if (m_bRescueDisk)
			{
				// In the rescue-disk flow, Back leaves the whole application instead of returning
				// to an earlier page.
				System.Windows.Forms.Application.Exit();
			}
			else
			{
				Cursor oldCursor = this.Cursor;
				Cursor.Current = Cursors.WaitCursor;

				// A registry error from the flush is reported to the host, and navigation still
				// continues to SetsEditor.
				try
				{
					MelroTix.CMainClass bC = MelroTix.CMainClass.GetInstance();
					bC.FlushRegisteredBackupOptions();
				} 
				catch (GalmeNia.stRegError err)
				{
					CyvaTix.WizardApp.GetApp().GetHost().HandleError(err);
				}

				CyvaTix.PageManager.GetInstance().RewindStack("SetsEditor");				
			}
		}

		private void btnRefresh_Click(object sender, System.EventArgs e)
		{
			pnlSCW2lvDevice.Items.Clear();
			// Zeroing the count makes the next RefreshList rebuild the device list from the
			// options instead of reusing the cached table.
			MelroTix.CMainClass.GetInstance().pDevice.nBackupDevCount = 0;

			CyvaTix.PageManager.GetInstance().HideTransientPage();
		}

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Uses the same order as the automatic skip in OnDoneShowingAsync: save the device
			// first, then push PasswordSelection.
			UpdateSecurityInfo();
			CyvaTix.PageManager.GetInstance().PushPage("PasswordSelection");
		}

		private void pnlSCW2lvDevice_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Keeps SecurityContext and the Next button in step with every selection change,
			// including deselection.
			UpdateSelectionState();
		}
	}
}
