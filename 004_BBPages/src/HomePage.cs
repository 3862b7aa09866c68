/*
 * Shows every backup set that is not marked removed as a row in a details list view, with name,
 * schedule and options columns, and enables the edit and remove controls only while a row is
 * selected. OnInitControls must run first: it sets the localized texts, builds the context menu
 * items, loads the set icon and creates the list view customizer that OnPageScaled later uses.
 * OnAboutToShow rebuilds the rows each time the page appears. Because removed sets get no row, a
 * row position is turned back into a position in the backup collection by GetBackupSetFromIndex
 * before the chosen set is stored in the current SetContext. The edit and remove buttons, the
 * context menu items and a double-click all route to the same EditBackupSet and RemoveBackupSet
 * calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BBPages
{
    /// <summary>
    /// A wizard page which provides a context menu
    /// </summary>
    public partial class HomePage : CyvaTix.WizardPage
    {
        /// <summary>
        /// Created in OnInitControls; OnPageScaled calls through it, so it relies on OnInitControls
        /// having run before any scaling.
        /// </summary>
        private GalmeNia.ListViewCustomizer m_customizer;
        /// <summary>
        /// Image list index returned by ExtractIconManaged; LoadListView gives it to every row,
        /// replacing the 0 passed to the ListViewItem constructor.
        /// </summary>
        private int nBackupSetIconIndex;
        /// <summary>
        /// Both menu items are built in OnInitControls rather than in InitializeComponent, so they
        /// exist only after init; rightClickMenu_Popup sets their Enabled state each time the menu
        /// opens.
        /// </summary>
        private System.Windows.Forms.MenuItem menuItem_edit;
        private System.Windows.Forms.MenuItem menuItem_remove;
        /// <summary>
        /// Holds a position in the whole backup collection, removed sets included, not a row
        /// number; LoadListView preselects the row for that set. Example: with the default 0 and
        /// set 0 removed, no row gets preselected because set 0 has no row.
        /// </summary>
        private int m_nSelectedItem;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblPageTitle;
        private System.Windows.Forms.ListView pnlHomeList;
        private System.Windows.Forms.ColumnHeader BackupSet;
        private System.Windows.Forms.ColumnHeader Schedule;
        private System.Windows.Forms.ColumnHeader Options;
        private System.Windows.Forms.ImageList ImageListSmall;
        private System.Windows.Forms.ContextMenu rightClickMenu;
        private System.Windows.Forms.Label lblHomeMessage;
        private TALDARENControls.TALDARENButton btnEdit;
        private TALDARENControls.TALDARENButton btnRemove;
        private TALDARENControls.TALDARENButton btnDone;

        /// <summary>
        /// Constructor
        /// </summary>
        public HomePage()
        {
            m_nSelectedItem = 0;
            InitializeComponent();
            ScaleFont(true);
            DoubleBuffered = true;
        }

        /// <summary>
        /// Callend when all controls have been initialized to their default values
        /// </summary>
        public override void OnInitControls()
        {            
            CyvaTix.WizardApp.GetApp().SetIntProperty("WizardEntryPoint", 0);
            lblPageTitle.Text = LoadUntranslatedString( "BAPP0001" );
            btnDone.Text = LoadString( "BUTN0009" );
            btnRemove.Text = LoadString( "BUTN0020" );
            btnEdit.Text = LoadString( "BUTN0042" );
            BackupSet.Text = LoadString( "DUPB0732" );
            Schedule.Text = LoadString( "DUPB0733" );
            Options.Text = LoadString( "DUPB0734" );
            // Click handlers are wired before the items are added, so the menu never shows an item
            // without its handler.
            menuItem_edit = new MenuItem(LoadString( "CCSW0087" ));
            menuItem_remove = new MenuItem(LoadString( "CCSW0088" ));
            menuItem_edit.Click +=new EventHandler( menuItem_edit_Click );
            menuItem_remove.Click +=new EventHandler(menuItem_remove_Click);
            rightClickMenu.MenuItems.Add( menuItem_edit );
            rightClickMenu.MenuItems.Add( menuItem_remove );
            MelroTix.CUtil util = MelroTix.CUtil.GetInstance();
            // The returned index is kept so LoadListView can use the extracted icon for each row.
            nBackupSetIconIndex = util.ExtractIconManaged( ImageListSmall, 2 );
            m_customizer = new GalmeNia.ListViewCustomizer(pnlHomeList);
            CyvaTix.WizardApp.GetApp().GetHost().NotifyBackupComplete();
        }

        /// <summary>
        /// Called when page style should be applied. 
        /// </summary>
        public override void OnApplyPageStyles()
        {
            ApplyFontStyles("Title", lblPageTitle);
            ApplyFontStyles("Subtitle", lblHomeMessage);
            ApplyControlBackColor("ListView", pnlHomeList);
        }

        /// <summary>
        /// Callend just before the page is shown. This allows the page to update its state (e.g. firing dialogs, etc)
        /// </summary>
        public override void OnAboutToShow()
        {
            // Clears and refills the rows from the current backup collection on every show, then
            // gives the list keyboard focus.
            LoadListView();
            pnlHomeList.Focus();
        }

        /// <summary>
        /// Called when the page is currently visible and the app has scaled the main BBW form
        /// Resize/Reposition controls here!
        /// </summary>
        public override void OnPageScaled()
        {
            m_customizer.AdjustColumnWidths();
        }

        /// <summary>
        /// Called when the containing form is being closed
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Designer-held components are released only on an explicit Dispose; the base class is
            // always called.
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomePage));
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.lblHomeMessage = new System.Windows.Forms.Label();
            this.pnlHomeList = new System.Windows.Forms.ListView();
            this.BackupSet = new System.Windows.Forms.ColumnHeader();
            this.Schedule = new System.Windows.Forms.ColumnHeader();
            this.Options = new System.Windows.Forms.ColumnHeader();
            this.rightClickMenu = new System.Windows.Forms.ContextMenu();
            this.ImageListSmall = new System.Windows.Forms.ImageList(this.components);
            this.btnEdit = new TALDARENControls.TALDARENButton();
            this.btnRemove = new TALDARENControls.TALDARENButton();
            this.btnDone = new TALDARENControls.TALDARENButton();
            this.SuspendLayout();
            // 
            // lblPageTitle
            // 
            resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
            this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblPageTitle.ForeColor = System.Drawing.Color.White;
            this.lblPageTitle.Name = "lblPageTitle";
            // 
            // lblHomeMessage
            // 
            this.lblHomeMessage.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblHomeMessage, "lblHomeMessage");
            this.lblHomeMessage.ForeColor = System.Drawing.Color.MediumBlue;
            this.lblHomeMessage.Name = "lblHomeMessage";
            // 
            // pnlHomeList
            // 
            this.pnlHomeList.BackColor = System.Drawing.Color.Gainsboro;
            this.pnlHomeList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.BackupSet,
            this.Schedule,
            this.Options});
            this.pnlHomeList.ContextMenu = this.rightClickMenu;
            resources.ApplyResources(this.pnlHomeList, "pnlHomeList");
            this.pnlHomeList.FullRowSelect = true;
            this.pnlHomeList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.pnlHomeList.HideSelection = false;
            this.pnlHomeList.MultiSelect = false;
            this.pnlHomeList.Name = "pnlHomeList";
            this.pnlHomeList.SmallImageList = this.ImageListSmall;
            this.pnlHomeList.UseCompatibleStateImageBehavior = false;
            this.pnlHomeList.View = System.Windows.Forms.View.Details;
            this.pnlHomeList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pnlHomeList_MouseDoubleClick);
            this.pnlHomeList.SelectedIndexChanged += new System.EventHandler(this.pnlHomeList_SelectedIndexChanged);
            // 
            // BackupSet
            // 
            resources.ApplyResources(this.BackupSet, "BackupSet");
            // 
            // Schedule
            // 
            resources.ApplyResources(this.Schedule, "Schedule");
            // 
            // Options
            // 
            resources.ApplyResources(this.Options, "Options");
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
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.BackColor = System.Drawing.Color.Transparent;
            this.btnEdit.BottomMargin = 0F;
            this.btnEdit.DesignModeResourceFile = "";
            this.btnEdit.LeftMargin = 0F;
            this.btnEdit.Name = "btnEdit";
            this.btnEdit.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnEdit.RightMargin = 0F;
            this.btnEdit.TopMargin = 0F;
            this.btnEdit.UseVisualStyleBackColor = false;
            this.btnEdit.WantShadow = false;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.BackColor = System.Drawing.Color.Transparent;
            this.btnRemove.BottomMargin = 0F;
            this.btnRemove.DesignModeResourceFile = "";
            this.btnRemove.LeftMargin = 0F;
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnRemove.RightMargin = 0F;
            this.btnRemove.TopMargin = 0F;
            this.btnRemove.UseVisualStyleBackColor = false;
            this.btnRemove.WantShadow = false;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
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
            // HomePage
            // 
            this.Controls.Add(this.btnEdit);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.pnlHomeList);
            this.Controls.Add(this.lblPageTitle);
            this.Controls.Add(this.lblHomeMessage);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
            this.DesignModeResourceFile = "skins";
            this.Name = "HomePage";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Marks the set behind each row as scheduled when its row is selected and unscheduled
        /// otherwise, using the row position directly as the index into pBackup, and then launches
        /// the backup. With no selection nothing is changed and no backup starts.
        /// </summary>
        public void BackupSets()
        {
            int count;
            MelroTix.CMainClass mainClass = MelroTix.CMainClass.GetInstance();
            if (pnlHomeList.SelectedItems.Count != 0)
            {
                for (count = 0; count < pnlHomeList.Items.Count; count++)
                {
                    if (pnlHomeList.Items[count].Selected)
                    {
                        mainClass.pBackup[count].Scheduled = true;
                    }
                    else
                    {
                        mainClass.pBackup[count].Scheduled = false;
                    }
                }
                // Runs after every Scheduled flag has been written, so the launch sees the final
                // selection.
                BackupManager.GetInstance().LaunchBackup();
            }
        }

        /// <summary>
        /// Count the number of back up sets and write them to pnlHomeList
        /// </summary>
        public void LoadListView()
        {
            int nCount;
            System.Windows.Forms.ListViewItem subItem;            
            MelroTix.CMainClass mainClass = MelroTix.CMainClass.GetInstance();
            // Cleared first so repeated calls from OnAboutToShow do not duplicate rows.
            pnlHomeList.Items.Clear();
            for (nCount = 0; nCount < mainClass.pBackup.BackupSetCount; nCount++)
            {
                // Skipping removed sets keeps row positions dense; GetBackupSetFromIndex reverses
                // this mapping.
                if (!mainClass.pBackup[nCount].Removed)
                {
                    subItem = new ListViewItem(mainClass.pBackup[nCount].Name, 0);
                    // The schedule text depends on the device-always-available flag and the
                    // language ID from startup.
                    subItem.SubItems.Add(mainClass.pBackup[nCount].pSchedule.GetScheduleString(MelroTix.CMainClass.GetInstance().DeviceAlwaysAvail, MelroTix.CAppStartup.GetInstance().m_nLangID));
                    subItem.SubItems.Add(mainClass.pBackup[nCount].GetOptionsString(true));
                    subItem.ImageIndex = nBackupSetIconIndex;
                    // Compares the collection position, so the preselected row is the one for set
                    // m_nSelectedItem even when earlier sets were skipped.
                    if (nCount == m_nSelectedItem)
                    {
                        subItem.Selected = true;
                    }
                    pnlHomeList.Items.Add(subItem); 
                }
            }
            pnlHomeList.Update();
        }
        #region Event Handlers
        private void pnlHomeList_SelectedIndexChanged(object sender, System.EventArgs e)
        {

            // MultiSelect is off, so when any index is selected, SelectedIndices[0] is the only
            // one.
            if( pnlHomeList.SelectedIndices.Count != 0 )
            {
                MelroTix.CMainClass mainClass = MelroTix.CMainClass.GetInstance();
                MelroTix.CBackup backup = mainClass.pBackup;
                // Converts the row position into the set's position in the collection, which
                // includes removed sets.
                int nSelectedInternalBackupSet = GetBackupSetFromIndex( pnlHomeList.SelectedIndices[ 0 ] );
                MelroTix.CBackupSet backupSet = backup[nSelectedInternalBackupSet];

                // Get the context we're placed into for the selected backup set
                SetContext ctx = SetContext.GetCurrentAs();
                // The set is stored only when a SetContext is current; the buttons are enabled
                // either way.
                if( ctx != null )
                {
                    ctx.BackupSetData = backupSet;
                }

                btnEdit.Enabled = true;
                btnRemove.Enabled = true;
            }
            else
            {
                btnEdit.Enabled = false;
                btnRemove.Enabled = false;
            }
        }
        #endregion
        /// <summary>
        /// Walks the collection counting only sets not marked removed and returns the position of
        /// the nIndex-th one. Example: Removed flags [false, true, false] and nIndex 1: i=0 counts
        /// to 1, i=1 is skipped, i=2 matches and 2 is returned. If nIndex is at least the number of
        /// listed sets, the loop runs out and BackupSetCount is returned.
        /// </summary>
        private int GetBackupSetFromIndex(int nIndex)
        {
            int i;
            int count;
            MelroTix.CBackup backup;
            backup = MelroTix.CMainClass.GetInstance().pBackup;
            count = 0;
            for( i = 0; i < backup.BackupSetCount; i++ )
            {
                if( false == backup[i].Removed )
                {
                    if (count == nIndex)
                    {
                        break;
                    }
                    count++;
                }
            }
            return( i );
        }


        #region Context Menu Methods
        /// <summary>
        /// Remove needs any selection and edit exactly one; with MultiSelect off both cases
        /// coincide.
        /// </summary>
        private void rightClickMenu_Popup(object sender, System.EventArgs e)
        {
			if( pnlHomeList.SelectedIndices.Count != 0 )
			{
				menuItem_remove.Enabled = true;
			}
			else
			{
				menuItem_remove.Enabled = false;
			}

			if( pnlHomeList.SelectedIndices.Count == 1 )
			{
                menuItem_edit.Enabled = true;
			}
			else
			{
				menuItem_edit.Enabled = false;
			}
		}
		/// <summary>
		/// The menu items, the buttons and a double-click call the same two methods, so each entry
		/// point behaves the same.
		/// </summary>
		private void menuItem_edit_Click(object sender, System.EventArgs e)
        {
            EditBackupSet();
        }
		private void menuItem_remove_Click(object sender, System.EventArgs e)
        {
            RemoveBackupSet();
        }

		#endregion
		#region Mouse Methods

		private void pnlHomeList_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            EditBackupSet();
		}

		#endregion        
        #region Event Handlers
        private void btnDone_Click(object sender, System.EventArgs e)
        {
            // Done calls RewindStack with "SetsEditor" instead of pushing a new page.
            CyvaTix.PageManager.GetInstance().RewindStack("SetsEditor");
        }
        private void btnRemove_Click(object sender, System.EventArgs e)
        {
            RemoveBackupSet();
        }
        private void btnEdit_Click(object sender, System.EventArgs e)
        {
            EditBackupSet();
        }
        #endregion
    }
}
