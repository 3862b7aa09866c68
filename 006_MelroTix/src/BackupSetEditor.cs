using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Text;

namespace MelroTix
{
	public partial class BackupSetEditor : BBDialog
	{
		private GalmeNia.ResourceLoader m_resLoader;
		private GalmeNia.AsymmetricalBackground m_asymmBkg;
		private static CBackupSet m_backupSet;
		private bool m_bEdit;
		private bool m_bFirstSchedule;
		private int m_nSetIndex;
		private unsafe int* m_nSetToEdit;
		private bool m_bAllowSys;
		private int m_nCreateStep;
		private string strSetName;
		private bool m_bFirstAccess;
		private System.Drawing.Color m_gripColor;
		private System.Drawing.Rectangle m_gripBounds;
		private bool m_mouseInGrip;
		private bool m_mouseDown;
		private bool m_mouseDownInGrip;
		private System.Drawing.Point m_mouseDownPoint;
		private System.Drawing.Point m_mouseLastPoint;
		private bool m_maximized;
		private System.Drawing.Rectangle m_rubberBandBounds;
		private System.Drawing.Color m_bkgColor;
		private System.Drawing.SolidBrush m_tabBkgBrush;
		private System.Drawing.SolidBrush m_disabledText;
		private short m_selectedRadio;
		private bool m_launchControl;
		private BackupItemEditor m_editor;
		private ToolTip m_toolTip;

		// BackupSetEditor - Edits backupSet: an existing set (bEdit; nSetIndex is its place in the
		// list of sets, and picking another set there writes that one's index to *nSetToEdit and
		// ends the dialog with Retry) or a new one. bAllowSys tells whether the set may be a system
		// backup (the caller's answer to "no system set exists yet"); a system set being edited
		// keeps its type.
		public unsafe BackupSetEditor(CBackupSet backupSet, bool bEdit, int nSetIndex, int* nSetToEdit, bool bAllowSys)
		{
			m_resLoader = GalmeNia.ResourceLoader.GetInstance();
			m_backupSet = backupSet;
			m_bEdit = bEdit;
			m_nSetIndex = nSetIndex;
			m_nSetToEdit = nSetToEdit;
			m_bAllowSys = bAllowSys;
			m_bFirstSchedule = true;
			m_bFirstAccess = true;
			m_nCreateStep = 0;
			m_selectedRadio = 2;
			strSetName = "";

			InitializeComponent();

			if (GalmeNia.Fader.WantFading())
				Opacity = 0.0;
			else
				Opacity = 1.0;
		}

		#region Specific Overrides

		// Places the dialog next to the owning window if there is one, or centers it
		// on the screen if there's no owner.
		protected override void OnCreateControl()
		{
			PositionWindow();
			base.OnCreateControl();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs args)
		{
			System.Drawing.Graphics g = args.Graphics;
            g.DrawImage(m_asymmBkg.GetImage(), 0, 0, m_asymmBkg.GetWidth(), m_asymmBkg.GetHeight());
        }
        
        protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified spec)
        {
            if (m_asymmBkg != null)
            {
                // Making sure the window doesn't get smaller than the asymmetrical
                // boundaries (that would cut off controls).  By using the actual
                // width/height and overriding SetBoundsCore() this will happen
                // also when the user resizes the window.
				if (width < this.MinimumSize.Width)
					width = this.MinimumSize.Width;
				if (height < this.MinimumSize.Height)
					height = this.MinimumSize.Height;

                int deltaX = width - this.Width;
                int deltaY = height - this.Height;
                m_gripBounds.Offset(deltaX, deltaY);
            }
            
            base.SetBoundsCore(x, y, width, height, spec);
        }

		// PositionWindow - Offsets the window from the parent window, or centers it on the screen.
		private void PositionWindow()
		{
			if (this.Owner != null)
			{
				StartPosition = System.Windows.Forms.FormStartPosition.Manual;

				System.Drawing.Point parentLocation = this.Owner.Location;
				parentLocation.Offset(50, 50);

				Location = parentLocation;
			}
			else
			{
				StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			}
		}
        
		// Based on whether the Backup Set Editor is valid, enable or disable the OK button.
		private void UpdateOKButton()
		{
			bool enable = true;

			for (int i = 0; i < itemEditor.TabCount - 1; i++)
			{
				TaldarenUtilities.Controls.ClosableTabPage page = (TaldarenUtilities.Controls.ClosableTabPage)itemEditor.TabPages[i];
				BackupItemEditor editor = EditorFromPage(page);
				if (!editor.ContainsValidSelections())
				{
					enable = false;
					break;
				}
			}

			btnOK.Enabled = enable;
		}

		// OnSelectionStateChanged - Called when a selection event occurs on one of the editors.
		// The dialog needs to decide whether to enable or disable the OK button.
		private void OnSelectionStateChanged()
		{
			UpdateOKButton();
		}

		// OnNewFolderCreated - Called when any of the backup item editors performs an
		// operation that creates a folder on the drive.  This functionality allows us
		// to keep the editors "in sync" with the state of the destination drive.  The
		// "pathToRefresh" parameter is the folder that should be refreshed in all of
		// the *other* editors, therefore we have to add an if-statement
		// to determine if this is the same as our own instance.
		private void OnNewFolderCreated(BackupItemEditor sourceEditor, string pathToRefresh)
		{
			for (int i = 0; i < (itemEditor.TabCount - 1); i++)
			{
				TaldarenUtilities.Controls.ClosableTabPage page = (TaldarenUtilities.Controls.ClosableTabPage)itemEditor.TabPages[i];
				BackupItemEditor editor = EditorFromPage(page);
				if (editor != sourceEditor)
				{
					editor.OnUpdateDestinationTree(pathToRefresh);
				}
			}
		}

		// RenumberTabs - Cycle through each open tab in the editor, updating the tab's title text so that
		// the tabs are in order.  This is called after tabs are added or removed.  Fortunately, since each
		// tab only shows its index, we don't have to rebuild anything.
		private void RenumberTabs()
		{
			string baseStr = m_resLoader.LoadString("CCSW0044");		// "^1 of n"
			for (int i = 0; i < (itemEditor.TabCount - 1); i++)
			{
				int index = i + 1;
				itemEditor.TabPages[i].Text = string.Format(baseStr, index);
			}
		}

		// EditorFromPage - Helper function that pulls the editor out of the tag of a tab page.
		private BackupItemEditor EditorFromPage(TaldarenUtilities.Controls.ClosableTabPage page)
		{
			return (BackupItemEditor)page.Tag;
		}

		// EnableAllBrowsers - Enables or disables the browser in every editor tab.
		private void EnableAllBrowsers(bool bEnable)
		{
			for (int i = 0; i < (itemEditor.TabCount - 1); i++)
			{
				TaldarenUtilities.Controls.ClosableTabPage page = (TaldarenUtilities.Controls.ClosableTabPage)itemEditor.TabPages[i];
				EditorFromPage(page).EnableBrowser(bEnable);
			}
		}

		// CreateDummyPage - Each tab control needs a dummy page for the ADD (+) tab.
		private void CreateDummyPage()
		{
			// Create dummy page
			TaldarenUtilities.Controls.ClosableTabPage pi;
			string tabName = m_resLoader.LoadString("CCSW0045");
			string toolTip = m_resLoader.LoadString("CCSW0090");
			string message = m_resLoader.LoadString("CCSW0091");
			pi = new TaldarenUtilities.Controls.ClosableTabPage(tabName, toolTip, message);

			// This page doesn't close
			pi.Closable = false;
			// Add this item to the tab control's internal data structures.
			itemEditor.Add(pi);
		}

		// CreateEditorsFromBackupItems - For each backup item, this function brings up
		// one BackupItemEditor and initializes it's selections to match the backup data.
		// Several tabs may have a BackupItemEditor sharing an item, therefore we need to
		// collate all the items first.

		// Step 1: Add all the items to a multidictionary organized by output directory.
		// Step 2: For each Backup Path in that multidictionary, create a new tab in the
		// possible destinations with it.
		// Step 3: For each source path in the Backup Path's list of source directories,
		// add that to that tab's source directories list.
		private void CreateEditorsFromBackupItems()
		{
			int i;
			GalmeNia.MultiDictionary dict = new GalmeNia.MultiDictionary();

			for (i = 0; i < m_backupSet.BackupItemCount; i++)
			{
				string dest = m_backupSet.get_BackupPath(i);
				string source = m_backupSet.get_SourcePath(i);
				dict.Add(dest, source);
			}			// Enumerate through each destination
			System.Collections.IEnumerator ei1 = dict.GetKeys();
			ushort count = 0;
			while (ei1.MoveNext())
			{
				string destination = (string)ei1.Current;

				// Enumerate through each file source associated with that destination
				System.Collections.Specialized.StringCollection sources = new System.Collections.Specialized.StringCollection();
				System.Collections.IEnumerator ei2 = dict.GetValues(destination);
				while (ei2.MoveNext())
				{
					string source = (string)ei2.Current;
					sources.Add(source);
				}
				System.Collections.IEnumerator ei3 = m_backupSet.pExcludeList.GetMappedExclusions(destination);
				System.Collections.Specialized.StringCollection exclusions = new System.Collections.Specialized.StringCollection();
				while (ei3.MoveNext())
				{
					string exclusion = (string)ei3.Current;
					exclusions.Add(exclusion);
				}
				// Now create a new editor for each destination/source[i] pair.
				m_editor = new BackupItemEditor(sources, exclusions, destination, m_backupSet.Versioned);
				if (count > 0)
				{
                    System.Drawing.SizeF scale = m_resLoader.GetScalingFactor();
                    ScaleFont(m_editor,(scale.Height));
				}
                
				count++;
				// And add the new editor to our internal list of editors
				AddNewEditor(m_editor);

				// And by default don't support editing of the system backup
				if (m_backupSet.SystemBackup)
					m_editor.EnableBrowser(false);
			}
		}

		private void itemEditor_CurrentPageChanged(object sender, TaldarenUtilities.Controls.ClosableTabControlPageChangedEventArgs e)
		{
            if(this.itemEditor.Count > 1)
            {
                BackupItemEditor editor;

                TaldarenUtilities.Controls.ClosableTabPage pi = e.NextPage;
                if (pi != null && pi.Tag == null)
                {
                    editor = new BackupItemEditor();
                    System.Drawing.SizeF scale = m_resLoader.GetScalingFactor();
                    ScaleFont(editor,(scale.Height));
                    AddNewEditor(editor);
                }
            }
		}

		private void itemEditor_PageClosing(object sender, TaldarenUtilities.Controls.ClosableTabControlPageClosingEventArgs e)
		{
			if (this.itemEditor.TabCount <= 2)
			{
				// "Cancel" the deletion so that the tab doesn't actually get removed.
				// This ensures that there's always at least 1 tab in the control.
				e.Cancel = true;
			}
		}

		private void itemEditor_PageRemoved(object sender, TaldarenUtilities.Controls.ClosableTabControlPageEventArgs e)
		{
			OnDeleteItem();
		}

        // AddNewEditor - Adds an editor to the tab control in a new tab placed before the "Add" tab.
        private void AddNewEditor(BackupItemEditor editor)
        {
            TaldarenUtilities.Controls.ClosableTabPage pi;

            string toolTip = m_resLoader.LoadString("CCSW0090");
            string message = m_resLoader.LoadString("CCSW0091");
            pi = new TaldarenUtilities.Controls.ClosableTabPage("", toolTip, message);

            // Add New Editor after (to the left of) the "Add" tab which is the last tab
            int index = itemEditor.TabCount - 1;
            itemEditor.TabPages.Insert(index, pi);

            // Attach all events needed by the BackupItemEditor.
            editor.DoneLoading += new BackupItemEditor.DoneLoadingDelegate(OnDoneLoading);
            editor.SelectionStateChanged +=
                new BackupItemEditor.SelectionStateChangedDelegate(OnSelectionStateChanged);
            editor.NewFolderCreated +=
                new BackupItemEditor.NewFolderCreatedDelegate(OnNewFolderCreated);
            editor.AutoLaunchChanged += new BackupItemEditor.AutoLaunchChangedDelegate(UpdateAutoLaunchSelection);
            editor.TreeResized += new BackupItemEditor.TreeResizedDelegate(ResizeTree);
            // Make the new editor size to fill the tab
            editor.Dock = DockStyle.Fill;

            // Create new tab pages indicating that the first tab is now closable
            if (itemEditor.TabCount >= 3)
                ((TaldarenUtilities.Controls.ClosableTabPage)itemEditor.TabPages[0]).Closable = true;
            else
                pi.Closable = false;
            
            // Save the window associated with this tab
            pi.Control = editor;

            // Add this new editor to our internal list of editors
            pi.Tag = editor;
            // Switch to this new tab (which will create the editor).
            itemEditor.SelectedIndex = index;

            // Make sure our tab titles are correct.
            RenumberTabs();

            // Get the editor window for the new tab and associate it with the control
            TaldarenUtilities.Controls.ClosableTabPage page = itemEditor.SelectedTab;
            BackupItemEditor newEditor = EditorFromPage(page);
            System.Diagnostics.Debug.Assert(newEditor == editor);
        }

		private void OnDeleteItem()
		{
			RenumberTabs();

			TaldarenUtilities.Controls.ClosableTabPage page = (TaldarenUtilities.Controls.ClosableTabPage)itemEditor.TabPages[0];
			page.Closable = (itemEditor.Count >= 3) ? true : false;

			UpdateOKButton();
		}

		private void OnDoneLoading(BackupItemEditor editor)
		{
			editor.Update();
			editor.CompleteQueuedItems();
			UpdateOKButton();
		}

		private void BackupSetEditor_Load(object sender, System.EventArgs e)
		{
			
			System.Drawing.SizeF scale = m_resLoader.GetScalingFactor();
            this.Scale(scale);
			
			// Create the asymmetrical background
			m_asymmBkg = new GalmeNia.AsymmetricalBackground("BounceBack.BBControlCenter.Dialog.ResizableDialogs.Background");
            m_asymmBkg.SetSize(this.Size);
			Region = m_asymmBkg.GetRegion();

			// Create the size grip
			m_gripBounds = new Rectangle(649, 506, 16, 18);

			m_gripColor = m_resLoader.LoadColor("BounceBack.BBControlCenter.Control.Default.SizeGrip.BaseColor");
			if (m_gripColor == Color.Empty)
			{
				m_gripColor = SystemColors.Control;
			}

			// Load window text
			this.Text = m_resLoader.LoadUntranslatedString("BAPP0001");

			// Load button text
			lblSetOptions.Text = m_resLoader.LoadString("DUPB0088");
			this.btnCancel.Text = m_resLoader.LoadString("BUTN0008");
			this.btnOK.Text = m_resLoader.LoadString("BUTN0016");
			this.btnRefresh.Text = m_resLoader.LoadString("BUTN0019");

			m_bkgColor = m_resLoader.LoadColor("BounceBack.BBControlCenter.Control.Default.TabControl.BackColor");
			if (m_bkgColor == Color.Empty)
			{
				m_bkgColor = SystemColors.Control;
			}
			m_tabBkgBrush = new SolidBrush(m_bkgColor);

			// Determine what color we should use for disabled text.
			Color disabled = System.Drawing.SystemColors.GrayText;
			m_disabledText = new SolidBrush(disabled);

			// Then (3) create each of the editors to be displayed and resize them
			// Don't resize them here, or we'll get that annoying flicker that you get
			// the first time you see a tabbed control being created.

			// (1) Create the dummy page (ADD)
			CreateDummyPage();

			// (2) Create the editor for each backup item and enable it
			// No items, must be new set, create one blank editor SCR 1-CHNRX
			if (m_backupSet.BackupItemCount == 0)
			{
				BackupItemEditor editor;
				editor = new BackupItemEditor();
				m_editor = editor;
				AddNewEditor(editor);
			}
			else
			{
				CreateEditorsFromBackupItems();
				itemEditor.SelectedIndex = 0;
			}
			InitializeLayout();
			// Create Tool Tips
			SetToolTips();
			BBDialog_Load(sender, e);
		}

		private void UpdateAutoLaunchSelection(int nAdd)
		{
			// No partition is set or partition is not removable. Disable the AutoLaunch feature
			// if it's not already disabled.
			if (nAdd == -1)
			{
				chkAutoLaunch.Enabled = false;
				chkAutoLaunch.Checked = false;
				m_launchControl = false;
			}
			else
			{
				// Set the checked state based on whether the disk is set to automatically launch
				// or not.
				if (nAdd == 1)
					chkAutoLaunch.Checked = true;
				else
					chkAutoLaunch.Checked = false;
				chkAutoLaunch.Enabled = true;
				m_launchControl = true;
			}
		}

		// InitializeLayout - Fills the controls from the backup set: its name (an existing set is
		// shown in the list of all sets, a new one is typed), its type and options, its schedule or
		// continuous backup with the interval in minutes. A new set's first step shows the backup
		// items only; OK (then reading "Next") shows the rest.
		private void InitializeLayout()
		{
			CMainClass cMain = CMainClass.GetInstance();

			lblCaption.Text = this.Text;

			// Backup set name
			if (m_bEdit)
			{
				for (int i = 0; i < cMain.pBackup.BackupSetCount; i++)
					cmbSetName.Items.Add(cMain.pBackup[i].Name);
				strSetName = m_backupSet.Name;
				if (m_nSetIndex >= 0 && m_nSetIndex < cmbSetName.Items.Count)
					cmbSetName.SelectedIndex = m_nSetIndex;
				m_bFirstAccess = false;
				cmbSetName.Visible = true;
				txtSetName.Visible = false;
			}
			else
			{
				if (m_backupSet.Name != null && m_backupSet.Name.Length != 0)
				{
					txtSetName.ForeColor = Color.Black;
					txtSetName.Text = m_backupSet.Name;
				}
				else
				{
					txtSetName.ForeColor = Color.Gray;
					txtSetName.Text = m_resLoader.LoadString("CCSW0063");
				}
				strSetName = txtSetName.Text;
				txtSetName.Visible = true;
				cmbSetName.Visible = false;
			}

			// Type of backup; only a set allowed to be a system backup offers it.
			radioSys.Enabled = m_bAllowSys || m_backupSet.SystemBackup;
			if (m_backupSet.SystemBackup)
			{
				radioSys.Checked = true;
				m_selectedRadio = 1;
			}
			else if (m_backupSet.Synchronize)
			{
				radioSyn.Checked = true;
				m_selectedRadio = 3;
			}
			else if (m_backupSet.Versioned)
			{
				radioVer.Checked = true;
				m_selectedRadio = 4;
			}
			else if (m_backupSet.Encryption != 0)
			{
				radioEnc.Checked = true;
				m_selectedRadio = 6;
			}
			else if (m_backupSet.Compressed != 0)
			{
				radioCmp.Checked = true;
				m_selectedRadio = 5;
			}
			else
			{
				radioNrm.Checked = true;
				m_selectedRadio = 2;
			}

			// Options
			chkVer.Checked = (m_backupSet.Verify != 0);
			chkExt.Checked = (m_backupSet.Unattended != 0);
			chkShd.Checked = (m_backupSet.Shutdown != 0);

			// Continuous backup, which synchronized and versioned sets do not offer, and its
			// interval (1 to 60 minutes, as the settings window offers it).
			UpdateCdpControls(!(m_backupSet.Synchronize || m_backupSet.Versioned));
			chkBackgrnd.Checked = m_backupSet.Background && chkBackgrnd.Enabled;
			chkBackgrnd_CheckedChanged(chkBackgrnd, EventArgs.Empty);

			System.Collections.ArrayList minutes = new System.Collections.ArrayList();
			for (int i = 1; i <= 60; i++)
				minutes.Add(new timeSchedule(i.ToString(), i));
			cmbBackground.DisplayMember = "DisplayText";
			cmbBackground.ValueMember = "Value";
			cmbBackground.DataSource = minutes;
			int nMinutes = cMain.BackgroundMinutes;
			cmbBackground.SelectedValue = (nMinutes >= 1 && nMinutes <= 60) ? nMinutes : 60;

			// Schedule
			lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);

			// A new set first asks for its backup items only.
			if (!m_bEdit)
			{
				m_nCreateStep = 1;
				pnlHowWhen.Visible = false;
				gbSetType.Visible = false;
				gbSetSchedule.Visible = false;
				btnOK.Text = m_resLoader.LoadString("BUTN0014");
				this.Size = new System.Drawing.Size(this.Size.Width, 345);
			}
		}

		private bool SaveEverything()
		{
			CMainClass.GetInstance().BackgroundMinutes = System.Convert.ToInt32(this.cmbBackground.SelectedValue.ToString());

			// First, save changes to backup name, schedule, and type of backup
			string origName = m_backupSet.Name;
			bool bNewSet = (m_backupSet.Encryption == 0);

			// Assign the backup's name
			if(String.Compare(strSetName, m_resLoader.LoadString("CCSW0063")) != 0)
				m_backupSet.Name = strSetName;
			else if (radioSys.Checked)
				m_backupSet.Name = m_resLoader.LoadString("CCBW0006");
			else
				m_backupSet.Name = m_resLoader.LoadString("CCBW0005");

			// Save the backup's compression/encryption status
			if (radioSys.Checked)
			{
				m_backupSet.SystemBackup = true;
				m_backupSet.Synchronize = false;
				m_backupSet.Versioned = false;
				m_backupSet.Compressed = 0;
				m_backupSet.Encryption = 0;
			}
			else
			{
				m_backupSet.SystemBackup = false;
				m_backupSet.Synchronize = radioSyn.Checked;
				m_backupSet.Versioned = radioVer.Checked;
				if (radioEnc.Checked)
				{
					m_backupSet.Compressed = 1;
					m_backupSet.Encryption = 1;
				}
				else if (radioCmp.Checked)
				{
					m_backupSet.Compressed = 1;
					m_backupSet.Encryption = 0;
				}
				else
				{
					m_backupSet.Compressed = 0;
					m_backupSet.Encryption = 0;
				}
			}

			// Save background, verify, and unattended settings
			m_backupSet.Background = (chkBackgrnd.Checked == true);
			m_backupSet.Verify = chkVer.Checked ? (byte)1 : (byte)0;
			m_backupSet.Unattended = chkExt.Checked ? (byte)1 : (byte)0;
			m_backupSet.Shutdown = chkShd.Checked ? (byte)1 : (byte)0;

			// Only allow a schedule for a non-background set.
			if (m_backupSet.Background)
			{
				m_backupSet.pSchedule.Day = m_backupSet.pSchedule.DayOfWeek = m_backupSet.pSchedule.DayOfMonth = 0;
				m_backupSet.pSchedule.Hour = m_backupSet.pSchedule.Minute = 0;
				m_backupSet.pSchedule.Month = m_backupSet.pSchedule.Year = 0;
				m_backupSet.pSchedule.Type = 0;
			}

			// Update the to/from backup list in the CBackupSet object
			if (!m_backupSet.SystemBackup)
			{
				// First, clear out anything that might have been there before
				m_backupSet.ClearBackupItems();

				// Clear Exclusion lists
				m_backupSet.pExcludeList.RemoveAllExclusion();
				m_backupSet.pExcludeList.ClearTabMap();

				// Next create a list for each destination, starting with the first
				for (int i = 0; i < itemEditor.TabCount - 1; i++)
				{
					TaldarenUtilities.Controls.ClosableTabPage page = (TaldarenUtilities.Controls.ClosableTabPage)itemEditor.TabPages[i];
					BackupItemEditor editor = EditorFromPage(page);

					// Get the list of source/dest pairs
					System.Collections.Specialized.StringCollection sourceList =
						new System.Collections.Specialized.StringCollection();
					System.Collections.Specialized.StringCollection exclusionList =
						new System.Collections.Specialized.StringCollection();
					string backupPath = editor.GetSelections(sourceList, exclusionList);
					for (int j = 0; j < sourceList.Count; j++)
						m_backupSet.AddBackupItem(sourceList[j], backupPath);
					for (int k = 0; k < exclusionList.Count; k++)
						m_backupSet.pExcludeList.AddTabMapping(backupPath, exclusionList[k]);
				}

				System.Collections.Specialized.StringCollection combinedList =
					new System.Collections.Specialized.StringCollection();

				System.Collections.IEnumerator keys =
					m_backupSet.pExcludeList.GetMappedDestinations();

				while (keys.MoveNext())
				{
					string key = (string)keys.Current;
					System.Collections.IEnumerator exclusions =
						m_backupSet.pExcludeList.GetMappedExclusions(key);
					while (exclusions.MoveNext())
					{
						string exclusion = (string)exclusions.Current;
						if (!combinedList.Contains(exclusion))
							combinedList.Add(exclusion);
					}
				}

				for (int k = 0; k < combinedList.Count; k++)
					m_backupSet.pExcludeList.AddExclusion(combinedList[k]);

			}

			// Don't allow compressing or encrypting system folders
			if ((radioCmp.Checked || radioEnc.Checked) && HasBannedItems())
			{
				return false;
			}


			// Check for previous backup for encryption
			if (bNewSet && m_backupSet.Encryption != 0 && HasBeenBackedUp(origName))
			{
				// Ask the user if they wish to delete previously encrypted data.
				if (!m_encCheckingAborted)
				{
					DialogResult result = MessageBox.Show(
						m_resLoader.LoadString("CCBW0069"),
						m_resLoader.LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if (result == DialogResult.Yes)
						DoDeleteBlackList();
				}

				if (m_blackList != null)
					m_blackList.Clear();
			}

			// All OK, let the user know that we're good to go.
			return true;
		}


        private void SetAutoLaunch()
        {
            // First, find the current drive letter.
            sbyte curDrive = m_editor.GetDestinationDrive();
            if (curDrive != 0)
            {
                // Iterate through the list of destination devices to update the AutoLaunch
                // property of the proper device.
                CMainClass cm = CMainClass.GetInstance();
                for (int i = 0; i < cm.pDevice.nDeviceCount; i++)
                {
                    CDevice device = cm.pDevice[i];
                    if (device.szDriveLetters.IndexOf((char)curDrive) != -1)
                    {
                        if (chkAutoLaunch.Checked)
                            device.bAutoLaunch = true;
                        else
                            device.bAutoLaunch = false;
                        break;
                    }
                }

            }
        }

		private bool CheckForWindowsRoot()
		{
			// Special case: if no backup items, don't need to check the
			// list.
			if (m_backupSet.BackupItemCount == 0)
				return false;

			// Find out if any of the source items are the root of the Windows partition.
			// Mono has no system folder; this machine's root stands for it.
			string windowsDir = System.IO.Path.GetPathRoot(System.Environment.SystemDirectory.Length != 0 ? System.Environment.SystemDirectory : "/");
			for (int i = 0; i < m_backupSet.BackupItemCount; i++)
			{
				string source = m_backupSet.get_SourcePath(i);
				string dir = System.IO.Path.GetDirectoryName(source);
				string file = System.IO.Path.GetFileName(source);

				if ((string.Compare(dir, windowsDir, true) == 0) &&
					(string.Compare(file, "*.*", true) == 0))
				{
					return true;				// Found a match
				}
			}

			return false;	// Have checked all files, none use the root
		}

		// CheckVersionedDestination - Under pretty rare circumstances, back to back backups using the "Versioned"
		// option can cause a problem.  The root cause is that we allow setting the destination folder "d:\Backup"
		// instead of just "d:\" for versioned backups, which doesn't make sense for normal backups.  This is a
		// UI problem, but we need to be sure that we can support legacy backups anyway.  Therefore, we'll just
		// catch this case somewhat gracefully by modifying the destination to "d:\" (instead of "d:\Backup").
		private bool CheckVersionedDestination()
		{
			// Initialize to the point that we can back up any folder that we want.
			// If this is a versioned backup, then we need to override some settings.
			bool okToBackup = true;

			string destination = null;

			bool allowDefaultDest = false;
			bool warningMessage = false;

			// Do the default destination switch for versioned or synchronized backups.
			if (m_backupSet.Versioned || m_backupSet.Synchronize)
			{
				for (int i = 0; i < m_backupSet.BackupItemCount; i++)
				{
					string backupPath = m_backupSet.get_BackupPath(i);
					string driveRootDir = System.IO.Path.GetPathRoot(backupPath);
					if (String.Compare(backupPath, driveRootDir, true) != 0 && !warningMessage)
					{
						warningMessage = true;
						DialogResult result = MessageBox.Show(
							m_resLoader.LoadString("DUPB0045"),
							m_resLoader.LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Error);
						if (result != DialogResult.Yes)
						{
							okToBackup = false;
							continue;
						}
					}

					// If we get here, then we'll force the folder to be set to the drive root
					if (okToBackup)
					{
						// First item is changed here, everything else is changed after this
						if (i == 0)
							destination = System.IO.Path.GetPathRoot(m_backupSet.get_BackupPath(0));

						m_backupSet.set_BackupPath(i, driveRootDir);

						for (int j = i + 1; j < m_backupSet.BackupItemCount; j++)
						{
							// Ensure that the item is the modified destination before making any changes (this is needed
							// because we allow for 2 destinations now... )
							if (String.Compare(m_backupSet.get_BackupPath(j), destination, true) != 0)
							{
								if (!allowDefaultDest)
								{
									allowDefaultDest = true;
									DialogResult result = MessageBox.Show(
										m_resLoader.LoadString("DUPB0046"),
										m_resLoader.LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Error);

									if (result == DialogResult.No)
									{
										okToBackup = false;
										break;
									}
								}

								m_backupSet.set_BackupPath(j, destination);
							}
						}
					}
				}
			}
			return okToBackup;
		}

		// CheckOKToBackupFromRoot - Synchronized, continuous, versioned and compressed sets must
		// not take the whole Windows drive without the user's consent.
		private bool CheckOKToBackupFromRoot()
		{
			bool result = true;

			if (m_backupSet.Synchronize || m_backupSet.Background || m_backupSet.Versioned ||
				m_backupSet.Compressed != 0)
			{
				if (CheckForWindowsRoot() &&
					MessageBox.Show(m_resLoader.LoadString("DUPB0044"),
						m_resLoader.LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No)
				{
					result = false;
				}
			}
			return result;
		}

		private bool ValidateBackupItems()
		{
			// First, make sure it's OK to backup from root directories if that's what we're doing.
			if (!CheckOKToBackupFromRoot())
				return false;

			// Next, check the destination of versioned and synchronized sets
			if (!CheckVersionedDestination())
				return false;

			// Also, check to see if the source/destination aren't the same
			if (IsDestSameAsSource())
			{
				MessageBox.Show(
					m_resLoader.LoadString("CCSW0092"),
					m_resLoader.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}


			return true;
		}

		private bool IsDestSameAsSource()
		{
			string source;
			bool result = false;
			for (int i = 0; i < m_backupSet.BackupItemCount; i++)
			{
				string dest = m_backupSet.get_BackupPath(i);
				source = System.IO.Path.GetDirectoryName(m_backupSet.get_SourcePath(i));
				// Mono gives the folder in slashes; the set's paths go on in backslashes.
				if (source.StartsWith("/"))
					source = "/" + source.Substring(1).Replace('/', '\\');
				if (!source.EndsWith("\\"))
					source += "\\";
				// Special case for backing up drive root
				if (source.Length == 3)
				{
					if (dest.StartsWith(source))
					{
						result = true;
						break;
					}
				}
				else if (source.StartsWith(dest))
				{
					result = true;
					break;
				}

			}

			return result;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{

			if (m_nCreateStep == 1)
			{
                GalmeNia.Fader fader = new GalmeNia.Fader(this);
                fader.FadeOutBlocking();
				m_nCreateStep = 0;
				this.Size = new System.Drawing.Size(new System.Drawing.Point(this.Size) { Y = 551 });
				
				pnlHowWhen.Visible = true;
				gbSetType.Visible = true;
				gbSetSchedule.Visible = true;
				btnOK.Text = m_resLoader.LoadString("BUTN0016");

				m_editor.SetFocusDestinationDrive();
                fader.FadeIn();
			}
			else
			{
				// Save everything into the CBackupSet structure.
				CMainClass cMain = CMainClass.GetInstance();
				if (SaveEverything() == false)
				{
					this.DialogResult = DialogResult.None;
				}
				else
				{
					if (radioEnc.Checked && (!cMain.pEncryption.InRegistry))
					{
						EncryptionSettingsDialog dlg = new EncryptionSettingsDialog();
						dlg.ShowDialog();
						if (dlg.DialogResult == DialogResult.Cancel)
						{
							this.DialogResult = DialogResult.None;
							return;
						}
					}

					if (ValidateBackupItems())
					{
						this.DialogResult = DialogResult.OK;
					}
				}
			}
		}

		private void itemEditor_Selecting(object sender, TabControlCancelEventArgs e)
		{
			// Perform creation of another tab, but only if it's the Add command
			// and if this backup set supports multiple editors
			int lastIndex = itemEditor.TabCount - 1;
			if (itemEditor.SelectedIndex == lastIndex)
			{
				// Not allowed for this backup set, don't let them add
				if (m_backupSet.Versioned)
				{
					e.Cancel = true;
				}
				else
				{
					BackupItemEditor editor = new BackupItemEditor();
					System.Drawing.SizeF scale = m_resLoader.GetScalingFactor();
					ScaleFont(editor, (scale.Height));
					// Add the Editor to our tab control, and make this tab page the foreground
					AddNewEditor(editor);
				}
			}
		}

		private unsafe void btnRefresh_Click(object sender, System.EventArgs e)
		{
			// Get drive information
			btnRefresh.Enabled = false;
			Module1.kj(Module1.GetBBOptions(), 1, CMainClass.GetInstance().nLangID);
			CMainClass.GetInstance().GetDeviceOptions();

			// Intialize each item in the tab control
			for (int i = 0; i < (itemEditor.TabCount - 1); i++)
			{
				TaldarenUtilities.Controls.ClosableTabPage page = (TaldarenUtilities.Controls.ClosableTabPage)itemEditor.TabPages[i];
				BackupItemEditor editor = EditorFromPage(page);
				editor.RefreshSourceAndDestNodes();
			}
			chkAutoLaunch.Enabled = true;
			btnRefresh.Enabled = true;
		}


		private void BackupSetEditor_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			BackupItemEditor.OnDialogClosed();
			BBDialog_FormClosing(sender, e);
		}

		private void BackupSetEditor_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (m_mouseDown)
			{
				int deltaX = e.X - m_mouseDownPoint.X;
				int deltaY = e.Y - m_mouseDownPoint.Y;

                var dLoc = DesktopLocation;
                SetDesktopLocation(dLoc.X + deltaX,dLoc.Y + deltaY);
            }

		}

		private void BackupSetEditor_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_mouseDownPoint.X = e.X;
			m_mouseDownPoint.Y = e.Y;

			m_mouseLastPoint.X = e.X;
			m_mouseLastPoint.Y = e.Y;

			m_mouseDown = true;
		}

		private void BackupSetEditor_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_mouseDown = false;
			m_mouseDownPoint.X = 0;
			m_mouseDownPoint.Y = 0;
			m_mouseLastPoint.X = 0;
			m_mouseLastPoint.Y = 0;
		}

		private void btnMax_Click(object sender, System.EventArgs e)
		{
			if (m_maximized)
			{
				this.WindowState = FormWindowState.Normal;
				m_maximized = false;
			}
			else
			{
				this.WindowState = FormWindowState.Maximized;
				m_maximized = true;
			}
		}

		private void BackupSetEditor_SizeChanged(object sender, System.EventArgs e)
		{
			if (m_asymmBkg != null)
			{
				Size wSize = this.Size;
				m_asymmBkg.SetSize(wSize);
				this.Region = null;
				this.Region = m_asymmBkg.GetRegion();
			}
		}

		private void chkExt_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!chkExt.Checked)
			{
				chkShd.Checked = false;
			}
		}

		private void chkShd_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkShd.Checked)
			{
				chkExt.Checked = true;
			}
		}

		private void btnSchedule_Click(object sender, System.EventArgs e)
		{
			// SCR 1-DSGZH
			if (!m_bEdit)
			{
				if (m_bFirstSchedule)
					m_backupSet.pSchedule.Type = 2;
			}

			NewFolderName newfldrname = new NewFolderName(m_backupSet.pSchedule, m_bEdit);

			newfldrname.ShowDialog();

			if (newfldrname.DialogResult == DialogResult.OK)
			{
				m_bFirstSchedule = false;
				lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
			}
			else
			{
				if (!m_bEdit)
				{
					if (m_bFirstSchedule)
						m_backupSet.pSchedule.Type = -1;
				}
			}
		}

		private void chkAutoLaunch_Click(object sender, System.EventArgs e)
		{
			SetAutoLaunch();
		}

		private void chkBackgrnd_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkBackgrnd.Checked)
			{
				btnSchedule.Enabled = false;
				m_backupSet.pSchedule.Type = 0;
				lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
				
				chkShd.Enabled = false;
				chkShd.Checked = false;
				cmbBackground.Enabled = true;
				lblBGText.Enabled = true;
			}
			else
			{
				btnSchedule.Enabled = true;
				chkShd.Enabled = true;
				cmbBackground.Enabled = false;
				lblBGText.Enabled = false;
			}
		}

		private void radioSys_CheckedChanged(object sender, System.EventArgs e)
		{
			CMainClass cMainClass = CMainClass.GetInstance();

			if ((cMainClass.nAppLevel & 1) == 0)
			{
				if (radioSys.Checked)
				{
					if (!m_bAllowSys)
					{
						radioNrm.Enabled = false;
						radioSyn.Enabled = false;
						radioVer.Enabled = false;
						radioCmp.Enabled = false;
						radioEnc.Enabled = false;
					}
					if (!m_bEdit)
					{
						if ((cMainClass.nAppLevel & 32) != 0)
						{
							chkBackgrnd.Checked = true;
						}
						else
						{
							chkBackgrnd.Checked = false;
							m_backupSet.pSchedule.Type = 2;
							m_backupSet.pSchedule.DayOfWeek = 62;
							m_backupSet.pSchedule.Hour = 23;
							m_backupSet.pSchedule.Minute = 30;

							lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
						}
					}
					EnableAllBrowsers(false);
                    btnOK.Enabled = true;
				}
				else
				{
					EnableAllBrowsers(true);
					UpdateOKButton();
				}
			}
			else
			{
				radioSys.Checked = false;
			}
		}

		private unsafe void cmbSetName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!m_bFirstAccess)
			{
				(*m_nSetToEdit) = cmbSetName.SelectedIndex;

				btnOK_Click(null,null);
				if (DialogResult != DialogResult.None)
					DialogResult = DialogResult.Retry;


			}
			else
			{
				m_bFirstAccess = false;
			}
		}

		private void cmbSetName_TextChanged(object sender, System.EventArgs e)
		{

			if (!m_bFirstAccess)
			{
				strSetName = cmbSetName.Text;

				if (cmbSetName.SelectedIndex == -1)
				{
					cmbSetName.Items[m_nSetIndex] = strSetName;
				}
			}
		}

		private void txtSetName_TextChanged(object sender, System.EventArgs e)
		{
			strSetName = txtSetName.Text;
		}

		private void lblSchedule_TextChanged(object sender, System.EventArgs e)
		{
			if (m_backupSet.pSchedule.Type == 0)
			{
				Color color = Color.Red;
				lblSchedule.ForeColor = color;
			}
			else
			{
				Color color = Color.Black;
				lblSchedule.ForeColor = color;
			}
		}

		// Backwards compatibility functions
		private void PageRemovedOld(object sender, TaldarenUtilities.Controls.ClosableTabControlPageEventArgs e)
		{
			itemEditor_PageRemoved(sender, e);
		}

		private void itemEditor_PageClosingOld(object sender, TaldarenUtilities.Controls.ClosableTabControlPageClosingEventArgs e)
		{
			itemEditor_PageClosing(sender, e);
		}

		private void itemEditor_CurrentPageChangedOld(object sender, TaldarenUtilities.Controls.ClosableTabControlPageChangedEventArgs e)
		{
			itemEditor_CurrentPageChanged(sender, e);

		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			MelroTix.CHelp help = new MelroTix.CHelp();
			help.ShowHelp(this, HELP_ENUM.HELP_SETTINGS_WIZARD);
		}

		#endregion

		#region Utility Functions

		// SetToolTips - Fills the mapping between controls and tool tips.The easiest way to 
		// do this is: (1) Create the tool tip, (2) set the delay, and finally (3) map it 
		// to the appropriate control.
		private void SetToolTips()
		{
			CreateToolTip(lblBackupSetList, "CCSW0070");

			CreateToolTip(radioNrm, "CCSW0072");
			CreateToolTip(radioCmp, "CCSW0075");
			CreateToolTip(radioEnc, "CCSW0076");

			CreateToolTip(chkVer, "CCSW0077");
			CreateToolTip(chkExt, "CCSW0078");
			CreateToolTip(chkShd, "CCSW0079");
			CreateToolTip(btnSchedule, "CCSW0080");
			CreateToolTip(chkAutoLaunch, "CCSW0081");
			CreateToolTip(chkBackgrnd, "CCSW0082");

			var nAppLevel = CMainClass.GetInstance().nAppLevel;
			if ((nAppLevel & 32768) != 0)
			{
				CreateToolTip(radioCmp, "CCSW0075");
				CreateToolTip(radioEnc, "CCSW0076");
			}
			else
			{
				CreateToolTip(radioCmp, "BAPP0013");
				CreateToolTip(radioEnc, "BAPP0013");
			}

			if ((nAppLevel & 1) == 0)
			{
				CreateToolTip(radioSys, "CCSW0071");
				CreateToolTip(radioSyn, "CCSW0073");
				CreateToolTip(radioVer, "CCSW0074");
				CreateToolTip(chkBackgrnd, "CCSW0082");
			}
			else
			{
				CreateToolTip(radioSys, "BAPP0013");
				CreateToolTip(radioSyn, "BAPP0013");
				CreateToolTip(radioVer, "BAPP0013");
				CreateToolTip(chkBackgrnd, "BAPP0013");
			}

			CreateToolTip(lblBGText, "CCSW0083");
			CreateToolTip(btnClose, "INST0014");
		}

		private void CreateToolTip(Control control, string resID)
		{
			if (m_toolTip == null)
			{
				m_toolTip = new ToolTip();
				m_toolTip.ShowAlways = true;
				m_toolTip.AutoPopDelay = 10000;
				this.Disposed += (s, args) => m_toolTip.Dispose();
			}
			// We can map it to the control
			m_toolTip.SetToolTip(control, m_resLoader.LoadString(resID));
		}

		// Handlers for radio buttons to display the warning when a backup type is disallowed.
		private void radioSys_Click(object sender, System.EventArgs e)
		{
			if ((CMainClass.GetInstance().nAppLevel & 1) != 0)
			{
				UndoBackupTypeChange();
				DisplayExpressWarning();
			}
			else
			{
				UpdateCdpControls(true);
				m_selectedRadio = 1;
			}
		}

		private void radioNrm_Click(object sender, System.EventArgs e)
		{
			UpdateCdpControls(true);
			m_selectedRadio = 2;
			m_backupSet.pSchedule.Type = 0;
			m_backupSet.pSchedule.DayOfWeek = 0;
			m_backupSet.pSchedule.Hour = 0;
			m_backupSet.pSchedule.Minute = 0;
			lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
		}

		private void radioSyn_Click(object sender, System.EventArgs e)
		{
			if ((CMainClass.GetInstance().nAppLevel & 1) != 0)
			{
				UndoBackupTypeChange();
				DisplayExpressWarning();
				return;
			}
			else
			{
				UpdateCdpControls(false);
				m_selectedRadio = 3;
			}

			m_backupSet.pSchedule.Type = 0;
			m_backupSet.pSchedule.DayOfWeek = 0;
			m_backupSet.pSchedule.Hour = 0;
			m_backupSet.pSchedule.Minute = 0;
			lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
		}

		private void radioVer_Click(object sender, System.EventArgs e)
		{
			if ((CMainClass.GetInstance().nAppLevel & 1) != 0)
			{
				UndoBackupTypeChange();
				DisplayExpressWarning();
				return;
			}
			else
			{
				UpdateCdpControls(false);
				m_selectedRadio = 4;
			}
			m_backupSet.pSchedule.Type = 0;
			m_backupSet.pSchedule.DayOfWeek = 0;
			m_backupSet.pSchedule.Hour = 0;
			m_backupSet.pSchedule.Minute = 0;
			lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
		}

		private void radioCmp_Click(object sender, System.EventArgs e)
		{
			if ((CMainClass.GetInstance().nAppLevel & 32768) == 0)
			{
				UndoBackupTypeChange();
				DisplayExpressWarning();
				return;
			}
			else
			{
				UpdateCdpControls(true);
				m_selectedRadio = 5;
			}
			m_backupSet.pSchedule.Type = 0;
			m_backupSet.pSchedule.DayOfWeek = 0;
			m_backupSet.pSchedule.Hour = 0;
			m_backupSet.pSchedule.Minute = 0;
			lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
		}

		private void radioEnc_Click(object sender, System.EventArgs e)
		{
			// Check to see if Encryption should be allowed. This is a global
			// limitation as opposed to a backup set limitation.
			if ((CMainClass.GetInstance().nAppLevel & 32768) == 0)
			{
				UndoBackupTypeChange();
				DisplayExpressWarning();
				return;
			}
			else
			{
				UpdateCdpControls(true);
				m_selectedRadio = 6;
			}

			m_backupSet.pSchedule.Type = 0;
			m_backupSet.pSchedule.DayOfWeek = 0;
			m_backupSet.pSchedule.Hour = 0;
			m_backupSet.pSchedule.Minute = 0;
			lblSchedule.Text = m_backupSet.pSchedule.GetScheduleString(true, CAppStartup.GetInstance().m_nLangID);
		}

		private void DisplayExpressWarning()
		{
			MessageBox.Show(m_resLoader.LoadString("CCGG0019"),
				m_resLoader.LoadUntranslatedString("BAPP0001"),
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		// UndoBackupTypeChange - Revert to the last backup type that solidified.
		private void UndoBackupTypeChange()
		{
			switch (m_selectedRadio - 1)
			{
				case 0:
					radioSys.Checked = true;
					break;
				case 1:
					radioNrm.Checked = true;
					break;
				case 2:
					radioSyn.Checked = true;
					break;
				case 3:
					radioVer.Checked = true;
					break;
				case 4:
					radioCmp.Checked = true;
					break;
				case 5:
					radioEnc.Checked = true;
					break;
				default:
					radioNrm.Checked = true;
					break;
			}
		}

		private void txtSetName_Enter(object sender, System.EventArgs e)
		{
			if (strSetName.Equals(m_resLoader.LoadString("CCSW0063")))
			{
				txtSetName.Text = "";
				Color color = System.Drawing.Color.Black;
				txtSetName.ForeColor = color;
			}

		}

		private bool HasBeenBackedUp(string setName)
		{
			m_encCheckingAborted = false;

			m_blackListTotalCount = 0;
			for (int i = 0; i < m_backupSet.BackupItemCount; i++)
			{
				string sourcePath = m_backupSet.get_SourcePath(i);
				string sourceDir = System.IO.Path.GetDirectoryName(sourcePath);
				string srcRoot = System.IO.Path.GetPathRoot(sourcePath);
				if ((string.Compare(srcRoot, sourceDir) == 0) &&
					(sourcePath.Contains("*.*")))
				{
					continue;
				}
				string backupPath = sourceDir.Replace(srcRoot, m_backupSet.get_BackupPath(i));
				if (System.IO.Directory.Exists(backupPath))
				{
					string pattern = System.IO.Path.GetFileName(sourcePath);
					if (string.Compare(srcRoot, sourceDir) == 0)
					{
						// Backing up only a specific file
						var backupFile = System.IO.Path.Combine(backupPath, pattern);
						if (System.IO.File.Exists(backupFile))
						{
							m_blackListTotalCount++;
						}
					}
					else
					{
						string[] blackListFiles = System.IO.Directory.GetFiles(backupPath, pattern ,System.IO.SearchOption.AllDirectories);
						if (blackListFiles != null && blackListFiles.Length > 0)
							m_blackListTotalCount += blackListFiles.Length;
					}
				}
			}
			if (m_blackListTotalCount > 0)
			{
				DoBuildBlackList();
			}
			return ((m_blackList != null) && (m_blackList.Count > 0));
		}

		private void DoBuildBlackList()
		{
			if (m_blackList == null)
				m_blackList = new System.Collections.Generic.List<string>();

			Taldaren.WinUI.ProgressBarDialog progDlg = new Taldaren.WinUI.ProgressBarDialog();
			progDlg.CancelEvent += new CancelEventHandler(CheckingEncryptedSet_Cancel);
			System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(BuildBlackList), progDlg);
			progDlg.ShowDialog();
			progDlg.Dispose();
		}

		private static void CheckingEncryptedSet_Cancel(object sender, System.ComponentModel.CancelEventArgs e)
		{
			m_encCheckingAborted = true;
		}

		private static void BuildBlackList(object progress)
		{
			Taldaren.WinUI.IProgressContext progDlg = progress as Taldaren.WinUI.IProgressContext;
			GalmeNia.ResourceLoader resLoader = GalmeNia.ResourceLoader.GetInstance();
			progDlg.Start(0, m_blackListTotalCount);
			progDlg.SetTitle(resLoader.LoadUntranslatedString("BAPP0001"));
			progDlg.SetMessage(resLoader.LoadString("CCBW0076"));
			progDlg.SetStep(1);

			for (int i = 0; i < m_backupSet.BackupItemCount; i++)
			{
				if (m_encCheckingAborted)
					break;
				string sourcePath = m_backupSet.get_SourcePath(i);
				string sourceDir = System.IO.Path.GetDirectoryName(sourcePath);
				string srcRoot = System.IO.Path.GetPathRoot(sourcePath);
				if ((string.Compare(srcRoot, sourceDir) == 0) &&
					(sourcePath.Contains("*.*")))
				{
					continue;
				}
				string backupPath = sourceDir.Replace(srcRoot, m_backupSet.get_BackupPath(i));
				if (System.IO.Directory.Exists(backupPath))
				{
					string pattern = System.IO.Path.GetFileName(sourcePath);
					if (string.Compare(srcRoot, sourceDir) == 0)
					{
						// Backing up only a specific file
						var backupFile = System.IO.Path.Combine(backupPath, pattern);
						if (System.IO.File.Exists(backupFile))
						{
							m_blackList.Add(backupFile);
						}
						continue;
					}
					BuildBlackListOnCurrentDir(backupPath, pattern, srcRoot, progDlg, i);
				}
			}
			if (!m_encCheckingAborted)
				progDlg.SetValue(m_blackListTotalCount);
			System.Threading.Thread.Sleep(1000);
			progDlg.End();
		}

		private static void BuildBlackListOnCurrentDir(string curDir, string pattern, string sourceRoot, Taldaren.WinUI.IProgressContext progDlg, int i)
		{
			if (m_encCheckingAborted)
				return;
			// List the file under the current directory that matches the search pattern
			var fileList = System.IO.Directory.GetFiles(curDir, pattern, System.IO.SearchOption.TopDirectoryOnly);
			if (fileList != null)
			{
				int nFile = fileList.Length;
				if (nFile > 0)
				{
					for (int n = 0; n < fileList.Length; ++n)
					{
						if (System.IO.File.Exists(fileList[n].Replace(m_backupSet.get_BackupPath(i), sourceRoot)))
						{
							if ((new System.IO.FileInfo(fileList[n]).Attributes & System.IO.FileAttributes.ReparsePoint) != 0 || fileList[n].EndsWith(".lnk"))
								continue;
							m_blackList.Add(fileList[n]);
						}

						if (!progDlg.IsAborting)
						{
							progDlg.SetActionText(fileList[n]);
							progDlg.PerformStep();
						}
					}
				}
			}

			// For each sub directory under the current directory, recursively call the builder function.
			var subDirs = System.IO.Directory.GetDirectories(curDir);
			for (int n = 0; n < subDirs.Length; n++)
			{
				if ((new System.IO.DirectoryInfo(subDirs[n]).Attributes & System.IO.FileAttributes.ReparsePoint) != 0)
					continue;
				BuildBlackListOnCurrentDir(subDirs[n], pattern, sourceRoot, progDlg, i);
			}
		}

		private void DoDeleteBlackList()
		{
			if (m_blackList == null)
				DoBuildBlackList();
			if (m_blackList != null)
			{
				Taldaren.WinUI.ProgressBarDialog progDlg = new Taldaren.WinUI.ProgressBarDialog();
				m_deleteError = null;
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(DeleteBlackList), progDlg);
				progDlg.ShowDialog();
				progDlg.Dispose();
				if (m_deleteError != null)
					MessageBox.Show(m_deleteError.Message,
						m_resLoader.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private static void DeleteBlackList(object progress)
		{
			Taldaren.WinUI.IProgressContext progDlg = progress as Taldaren.WinUI.IProgressContext;
			GalmeNia.ResourceLoader resLoader = GalmeNia.ResourceLoader.GetInstance();
			System.Exception oRetEx = null;
			progDlg.Start(0, m_blackList.Count);
			progDlg.SetStep(1);
			progDlg.SetTitle(resLoader.LoadUntranslatedString("BAPP0001"));
			progDlg.SetMessage(resLoader.LoadString("CCBW0077"));
			for (int i = 0; i < m_blackList.Count; ++i)
			{
				string fileToRemove = m_blackList[i];
				if (System.IO.File.Exists(fileToRemove))
				{
					try
					{
						System.IO.File.Delete(fileToRemove);
						if (!progDlg.IsAborting)
						{
							progDlg.SetActionText(fileToRemove);
							progDlg.PerformStep();
						}
					}
					catch (System.Exception e)
					{
						oRetEx = e;
						oRetEx.ToString();
					}
				}
			}
			m_deleteError = oRetEx;
			System.Threading.Thread.Sleep(1000);
			progDlg.End();
		}
		private static System.Exception m_deleteError = null;
		private static System.Collections.Generic.List<string> m_blackList = null;
		private static int m_blackListTotalCount = 0;
		private static bool m_encCheckingAborted = false;

		// HasBannedItems - don't allow encryption on the root directory, windows dir or program files directory.
		// This is because encrypting these folders will break Windows and whatever program is installed.
		private bool HasBannedItems()
		{
			int nBanned = 0;
			System.Text.StringBuilder msgStr = new System.Text.StringBuilder();

			// Don't encrypt windows
			string winDir = string.Format("{0}\\", System.IO.Path.GetDirectoryName(System.Environment.SystemDirectory.Length != 0 ? System.Environment.SystemDirectory : "/"));
			string rootDir = string.Format("{0}*.*", System.IO.Path.GetPathRoot(winDir));

			// Don't encrypt program files.
			string programFilesDir = string.Format("{0}\\", System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles));

			// Don't encrypt the native program files folder either.
			string usersDir = string.Format("{0}\\", System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles));
			usersDir = usersDir.Replace("Program Files (x86)", "Program Files"); // Non-English Win7-64 bit where ProgramFiles have (x86)


			for (int i = 0; i < m_backupSet.BackupItemCount; i++)
			{
				string src = m_backupSet.get_SourcePath(i);
				if (string.Compare(src, rootDir) == 0 ||				// whole drive root
					string.Compare(src, 0, winDir, 0, winDir.Length) == 0 ||	// starts with Windows folder
					string.Compare(src, 0, programFilesDir, 0, programFilesDir.Length) == 0 ||			// starts with Program Files
					string.Compare(src, 0, usersDir, 0, usersDir.Length) == 0)			// starts with native Program Files
				{
					msgStr.Append("\r\n");
					msgStr.Append(src);
				}
			}


			if (msgStr.Length > 0)
			{
				MessageBox.Show(
					String.Format(m_resLoader.LoadString("CCBW0079"), programFilesDir, winDir, msgStr.ToString()),
					m_resLoader.LoadUntranslatedString("BAPP0001"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				nBanned = 1;
			}

			return (nBanned == 1);
		}

		private void UpdateCdpControls(bool bEnabled)
		{
			if ((CMainClass.GetInstance().nAppLevel & 8) != 0)
			{
				chkBackgrnd.Enabled = false;
				chkBackgrnd.Checked = false;
				lblBGText.Enabled = false;
			}
			else
			{
				chkBackgrnd.Enabled = bEnabled;
				if (!bEnabled)
				{
					chkBackgrnd.Checked = false;
				}

			}
		}

		private void ResizeTree(bool bExpand)
		{
			if (bExpand)
			{
				this.itemEditor.Size = new Size(this.itemEditor.Size.Width, 419);
			}
			else
			{
				this.itemEditor.Size = new Size(this.itemEditor.Size.Width, 226);
			}
		}
        #endregion

    }
}
