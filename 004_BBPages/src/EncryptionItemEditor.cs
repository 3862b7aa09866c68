/*
 * Implements a wizard page where the user builds the list of source and destination pairs held in
 * the current SetContext's backup set. Each time the page is shown it may first add the documents
 * folder, paired with the destination found in a system backup set, and then rebuilds the list
 * view from the set. Add, Remove and Next all work on that backup set, and the list is reloaded
 * from it after changes. Add runs a source browser and then maps each source to a destination by
 * drive letter. Next validates the items through the context and then either finishes the
 * encrypted install or pushes the next wizard page.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Management;
using CyvaTix;
using GalmeNia;
using MelroTix;

namespace BBPages
{
	public class EncryptionItemEditor : WizardPage
	{
		private TALDARENControls.TALDARENButton btnAdd;
		private TALDARENControls.TALDARENButton btnRemove;
		private TALDARENControls.TALDARENButton btnStartOver;
		private TALDARENControls.TALDARENButton btnBack;
		private TALDARENControls.TALDARENButton btnNext;
		private Label lblPageTitle;
		private ListView lvEncryptItems;
		private ColumnHeader colSource;
		private ColumnHeader colDest;
		private Label lblTip;
		/// <summary>
		/// Created in OnInitControls rather than by the designer, and cleared and refilled with one
		/// icon per item on every LoadFromSetData call.
		/// </summary>
		private ImageList imgListEncryptItems;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		/// <summary>
		/// InitializeComponent must run first so the controls exist before font scaling and double
		/// buffering are applied to the page.
		/// </summary>
		public EncryptionItemEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			ScaleFont(true);

			DoubleBuffered = true;
      }

		/// <summary>
		/// Captions come from string-table keys. The image list is created and attached here, so
		/// this must run before LoadFromSetData, which clears and fills it.
		/// </summary>
		public override void OnInitControls() 
		{
			lblPageTitle.Text = LoadString("ENCR0044");
			lblTip.Text = LoadString("ENCR0045");

			colSource.Text = LoadString("DUPB0312");
			colDest.Text = LoadString("DUPB0313");

			btnStartOver.Text = LoadString("BUTN0023");
			btnBack.Text = LoadString("BUTN0003");
			btnNext.Text = LoadString("BUTN0014");
			btnAdd.Text = LoadString("BUTN0002");
			btnRemove.Text = LoadString("BUTN0020");

			imgListEncryptItems = new ImageList();
			imgListEncryptItems.ColorDepth = ColorDepth.Depth32Bit;
			imgListEncryptItems.ImageSize = new Size(16, 16);
			lvEncryptItems.SmallImageList = imgListEncryptItems;
		}

		/// <summary>
		/// In the install flow that adds an encrypted set, the documents folder is added with the
		/// system set's destination. Nothing is added when no such destination exists. The
		/// case-insensitive scan over every source path keeps repeated showings of the page from
		/// adding the folder twice.
		/// </summary>
		public override void OnAboutToShow()
		{
			SetContext context = SetContext.GetCurrentAs();

			if ( context.Activity == SetContext.ActivityEnum.kInstalling 
				&& context.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted ) 
			{
				string pos = GetSystemSetDest();
				if (pos != null)
				{
					string docs = context.GetMyDocumentsPath();
					bool present = false;
					for ( int i = 0; i < context.BackupSetData.BackupItemCount; i++ )
					{
						if ( string.Compare(context.BackupSetData.get_SourcePath(i), docs, true) == 0 )
							present = true;
					}
					if ( !present )
						context.BackupSetData.AddBackupItem(docs, pos);
				}
			}

			// Reload before updating buttons, because UpdateButtonStates reads the list view's
			// item and selection counts.
			LoadFromSetData();
			UpdateButtonStates();
		}

		public override void OnDoneShowingAsync()
		{
			// Runs after the page is displayed, so keyboard focus lands on the list rather than on
			// a button.
			lvEncryptItems.Focus();
		}

      public override void OnApplyPageStyles()
      {
         this.ApplyFontStyles("Title", lblPageTitle);
         this.ApplyFontStyles("Button", btnNext);
         this.ApplyFontStyles("Button", btnBack);
         this.ApplyFontStyles("Button", btnStartOver);
      }

		/// <summary>
		/// Shrinks titles and buttons for longer translations. The Japanese and Italian branches,
		/// and any language not tested here, keep the fonts set by OnApplyPageStyles.
		/// </summary>
		public override void OnAdjustFonts()
		{
         if (IsSpanish())
         {
            btnStartOver.Font = GetButtonFontWithPointSize(8.0f);
            btnBack.Font = this.GetButtonFontWithPointSize(10.0f);
            btnNext.Font = this.GetButtonFontWithPointSize(10.0f);
         }
         else if (IsJapanese())
         {
            ;
         }
         else if (IsGerman()) 
         {
            btnStartOver.Font = GetButtonFontWithPointSize(9.0f);
            btnBack.Font = GetButtonFontWithPointSize(10.0f);
            btnNext.Font = this.GetButtonFontWithPointSize(10.0f);
         }
         else if (IsItalian())
         {
            ;
         }
         else if (IsDutch())
         {
            lblPageTitle.Font = GetTitleFontWithPointSize(9.0f);
            btnStartOver.Font = GetButtonFontWithPointSize(8.0f);
            btnBack.Font = this.GetButtonFontWithPointSize(10.0f);
            btnNext.Font = this.GetButtonFontWithPointSize(10.0f);
         }
         else if (IsFrench())
         {
            btnStartOver.Font = GetButtonFontWithPointSize(8.0f);
            btnBack.Font = this.GetButtonFontWithPointSize(10.0f);
            btnNext.Font = this.GetButtonFontWithPointSize(10.0f);
         }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed disposal releases the designer container; the base class always gets
			// its call.
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptionItemEditor));
         this.btnAdd = new TALDARENControls.TALDARENButton();
         this.btnRemove = new TALDARENControls.TALDARENButton();
         this.btnBack = new TALDARENControls.TALDARENButton();
         this.btnNext = new TALDARENControls.TALDARENButton();
         this.lblPageTitle = new System.Windows.Forms.Label();
         this.btnStartOver = new TALDARENControls.TALDARENButton();
         this.lvEncryptItems = new System.Windows.Forms.ListView();
         this.colSource = new System.Windows.Forms.ColumnHeader();
         this.colDest = new System.Windows.Forms.ColumnHeader();
         this.lblTip = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // btnAdd
         // 
         resources.ApplyResources(this.btnAdd, "btnAdd");
         this.btnAdd.BackColor = System.Drawing.Color.Transparent;
         this.btnAdd.DesignModeResourceFile = "0";
         this.btnAdd.Name = "btnAdd";
         this.btnAdd.ResourceName = "BounceBack.BBControlCenter.Button.Standard75x23";
         this.btnAdd.UseVisualStyleBackColor = false;
         this.btnAdd.WantShadow = false;
         this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
         // 
         // btnRemove
         // 
         resources.ApplyResources(this.btnRemove, "btnRemove");
         this.btnRemove.BackColor = System.Drawing.Color.Transparent;
         this.btnRemove.DesignModeResourceFile = "0";
         this.btnRemove.Name = "btnRemove";
         this.btnRemove.ResourceName = "BounceBack.BBControlCenter.Button.Standard75x23";
         this.btnRemove.UseVisualStyleBackColor = false;
         this.btnRemove.WantShadow = false;
         this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
         // 
         // btnBack
         // 
         resources.ApplyResources(this.btnBack, "btnBack");
         this.btnBack.BackColor = System.Drawing.Color.Transparent;
         this.btnBack.DesignModeResourceFile = "0";
         this.btnBack.Name = "btnBack";
         this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
         this.btnBack.UseVisualStyleBackColor = false;
         this.btnBack.WantShadow = false;
         this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
         // 
         // btnNext
         // 
         resources.ApplyResources(this.btnNext, "btnNext");
         this.btnNext.BackColor = System.Drawing.Color.Transparent;
         this.btnNext.DesignModeResourceFile = "0";
         this.btnNext.Name = "btnNext";
         this.btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
         this.btnNext.UseVisualStyleBackColor = false;
         this.btnNext.WantShadow = false;
         this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
         // 
         // lblPageTitle
         // 
         resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
         this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
         this.lblPageTitle.ForeColor = System.Drawing.Color.White;
         this.lblPageTitle.Name = "lblPageTitle";
         // 
         // btnStartOver
         // 
         resources.ApplyResources(this.btnStartOver, "btnStartOver");
         this.btnStartOver.BackColor = System.Drawing.Color.Transparent;
         this.btnStartOver.DesignModeResourceFile = "0";
         this.btnStartOver.Name = "btnStartOver";
         this.btnStartOver.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
         this.btnStartOver.UseVisualStyleBackColor = false;
         this.btnStartOver.WantShadow = false;
         this.btnStartOver.Click += new System.EventHandler(this.btnStartOver_Click);
         // 
         // lvEncryptItems
         // 
         resources.ApplyResources(this.lvEncryptItems, "lvEncryptItems");
         this.lvEncryptItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSource,
            this.colDest});
         this.lvEncryptItems.HideSelection = false;
         this.lvEncryptItems.MultiSelect = false;
         this.lvEncryptItems.Name = "lvEncryptItems";
         this.lvEncryptItems.Sorting = System.Windows.Forms.SortOrder.Ascending;
         this.lvEncryptItems.UseCompatibleStateImageBehavior = false;
         this.lvEncryptItems.View = System.Windows.Forms.View.Details;
         this.lvEncryptItems.SelectedIndexChanged += new System.EventHandler(this.lvEncryptItems_SelectedIndexChanged);
         // 
         // colSource
         // 
         resources.ApplyResources(this.colSource, "colSource");
         // 
         // colDest
         // 
         resources.ApplyResources(this.colDest, "colDest");
         // 
         // lblTip
         // 
         resources.ApplyResources(this.lblTip, "lblTip");
         this.lblTip.BackColor = System.Drawing.Color.Transparent;
         this.lblTip.ForeColor = System.Drawing.Color.Purple;
         this.lblTip.Name = "lblTip";
         // 
         // $this
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
         this.Controls.Add(this.lblTip);
         this.Controls.Add(this.lvEncryptItems);
         this.Controls.Add(this.btnStartOver);
         this.Controls.Add(this.lblPageTitle);
         this.Controls.Add(this.btnNext);
         this.Controls.Add(this.btnBack);
         this.Controls.Add(this.btnRemove);
         this.Controls.Add(this.btnAdd);
         this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SettingsWizard.Background";
         this.DesignModeResourceFile = "Skins";
         this.Name = "EncryptionItemEditor";
         this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Keeps Remove enabled only while a row is selected.
		/// </summary>
		private void lvEncryptItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtonStates();
		}

		/// <summary>
		/// In the encrypted-add install flow a non-null forced destination is passed on, and
		/// ChooseItems uses it only to choose the prompt text. The list is reloaded even when the
		/// user cancels, which just redraws the unchanged set.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
      {
         string szForceDest = null;

         SetContext context = SetContext.GetCurrentAs();
         if (context.Activity == SetContext.ActivityEnum.kInstalling
            && context.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted)
            szForceDest = GetSystemSetDest();

         ChooseItems(szForceDest);
			LoadFromSetData();
		}

		/// <summary>
		/// The list view is sorted ascending, so a row index can differ from the set index. The
		/// loop finds the set item whose source and destination both match the row,
		/// case-insensitively. A null backup path is compared as empty, and when nothing matches,
		/// the row index is used. Example: set [D:\b, C:\a] shows as [C:\a, D:\b]; removing row 0
		/// matches k=1.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			if ( lvEncryptItems.SelectedIndices.Count > 0 )
			{
				int selected = lvEncryptItems.SelectedIndices[0];
				PageManager manager = PageManager.GetInstance();
				SetContext context = (SetContext)manager.GetCurrentContext();
				CBackupSet set = context.BackupSetData;
				ListViewItem selItem = lvEncryptItems.Items[selected];
				int setIndex = selected;
				for ( int k = 0; k < set.BackupItemCount; k++ )
				{
					if ( string.Compare(set.get_SourcePath(k), selItem.Text, true) == 0
						&& string.Compare(set.get_BackupPath(k) ?? "", selItem.SubItems[1].Text, true) == 0 )
					{
						setIndex = k;
						break;
					}
				}
				lvEncryptItems.Items.RemoveAt(selected);
				set.RemoveBackupItem(setIndex);

 				lvEncryptItems.Focus();

				// select new item
				if ( lvEncryptItems.Items.Count > 0 )
				{
					// Selection stays on the same row number, or moves up when the removed row was
					// last. Example: three rows, row 2 removed, count becomes 2, so row 1 is
					// selected.
					if ( selected == lvEncryptItems.Items.Count )
						selected--;
					lvEncryptItems.Items[selected].Selected = true;
				}
			}
			UpdateButtonStates();
		}

		/// <summary>
		/// Rewinds the page stack to a named page. Express installs are checked first, so they
		/// return to InstallationPrompt even in the encrypted-add flow. Other encrypted-add
		/// installs go to EncryptionPrompt, other installs to InstallationPrompt, and non-install
		/// activities to BackupSetPrompt.
		/// </summary>
		private void btnStartOver_Click(object sender, EventArgs e)
		{
			PageManager manager = PageManager.GetInstance();
			SetContext context = SetContext.GetCurrentAs();
			if ( context.Activity == SetContext.ActivityEnum.kInstalling )
			{
				if ( IsExpress() )
				{
					manager.RewindStack("InstallationPrompt");
				}				
				else if ( context.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted)
				{
					manager.RewindStack("EncryptionPrompt");
				}
				else
				{
					manager.RewindStack("InstallationPrompt");
				}
			}
			else
			{
				manager.RewindStack("BackupSetPrompt");
			}
		}

		private void btnBack_Click(object sender, EventArgs e)
		{
			PageManager manager = PageManager.GetInstance();
			// Goes back exactly one page; the backup set keeps any items added or removed here.
			manager.PopPage();
		}

		/// <summary>
		/// An empty list only shows a message and stays on the page. Validation runs through the
		/// context, and on failure the list is reloaded because validation may have removed or
		/// rewritten items. A set without a name gets a default one from the string table.
		/// </summary>
		private void btnNext_Click(object sender, EventArgs e)
		{
			PageManager manager = PageManager.GetInstance();
			if ( lvEncryptItems.Items.Count == 0 )
			{
				MessageBox.Show(LoadString("CCBW0008"), LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			SetContext context = SetContext.GetCurrentAs();
			if ( context.ValidateBackupItems() )
			{
				CBackupSet set = context.BackupSetData;
				if ( set.Name == null )
				set.Name = LoadString("ENCR0046");

				if ( context.Activity == SetContext.ActivityEnum.kInstalling )
				{
					if ( context.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted )
					{
						CMainClass main = CMainClass.GetInstance();

						CEncryptionUser user = main.pEncryptionUser;
						// When the encryption user is already registered, the install finishes at
						// once: the set runs in the background, the launcher is notified and a
						// backup starts. Otherwise the settings dialog must return OK before the
						// same finishing steps, without the launcher notification.
						if ( user != null && user.InRegistry )
						{
							set.Background = true;
							main.PostInstall(set);
							CUtil.GetInstance().NotifyLauncher(16384);

							BackupManager manager2 = BackupManager.GetInstance();
							manager2.LaunchBackup();
						}
						else
						{
							// Ensures main.pEncryptionUser is non-null before the settings dialog
							// is shown.
							if ( main.pEncryptionUser == null ) main.pEncryptionUser = new CEncryptionUser();

							EncryptionSettingsDialog dlg = new EncryptionSettingsDialog();
							DialogResult dlgResult = dlg.ShowDialog();
							dlg.Dispose();
							if ( dlgResult == DialogResult.OK )
							{							
								set.Background = true;

								main.PostInstall(set);

								BackupManager manager2 = BackupManager.GetInstance();
								manager2.LaunchBackup();
							}
						}
					}
					else
					{
						// Background sets go to scheduling next; others go to the set options
						// page. Non-install activities below branch the same way.
						if (set.Background)
							manager.PushPage("SchedulingPrompt");					
						else
							manager.PushPage("BackupSetOptions");								
					}
				}
				else if (set.Background)
				{
					manager.PushPage("SchedulingPrompt");					
				}
				else
				{
					manager.PushPage("BackupSetOptions");				
				}
			}
			else
			{
				LoadFromSetData();
			}
		}

		/// <summary>
		/// Rebuilds the list entirely from the set. Images are cleared with the items so the
		/// indices returned by GetSystemIcon stay aligned with the current image list. Selecting
		/// the first sorted row raises SelectedIndexChanged, which updates the buttons. The wait
		/// cursor covers icon lookups.
		/// </summary>
		private void LoadFromSetData()
		{
			PageManager manager = PageManager.GetInstance();
			SetContext context = (SetContext)manager.GetCurrentContext();
			CBackupSet set = context.BackupSetData;
			this.Cursor = Cursors.WaitCursor;

			lvEncryptItems.Items.Clear();

			imgListEncryptItems.Images.Clear();
			for ( int i = 0; i < set.BackupItemCount; i++ )
			{
				ListViewItem name = new ListViewItem(set.get_SourcePath(i), 0);
				name.SubItems.Add(set.get_BackupPath(i));
				name.ImageIndex = CUtil.GetInstance().GetSystemIcon(set.get_SourcePath(i), imgListEncryptItems);
				lvEncryptItems.Items.Add(name);
			}

			if ( lvEncryptItems.Items.Count > 0 )
				lvEncryptItems.Items[0].Selected = true;

			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Remove needs a selected row and Next needs at least one row; both are derived only from
		/// the list view.
		/// </summary>
		private void UpdateButtonStates()
		{
			bool selected = lvEncryptItems.SelectedItems.Count > 0;
			btnRemove.Enabled = selected;

			bool items = lvEncryptItems.Items.Count > 0;
			btnNext.Enabled = items;
		}

		/// <summary>
		/// Repeats the source prompt while destination mapping returns null. It returns without
		/// changing the set when the browser yields no usable sources.
		/// </summary>
		private void ChooseItems(string forceDest)
		{
         string szMsg;
         StringCollection sources;
         StringCollection destinations;

			for(;;)
			{
				if ( forceDest != null )
					szMsg = this.LoadString("CCSW0025");
				else
					szMsg = this.LoadString("CCBW0003");

				sources = ChooseSource(szMsg);

				if ( sources == null )
					return;
            
            destinations = this.FindDestinationPartitions(sources);
            
            if ( destinations != null )
               break;
			}

         AddItems(sources, destinations);
		}

		/// <summary>
		/// The browser fills the paths collection directly, and its attribute flags depend on one
		/// bit of nAppLevel. Paths that cannot be encrypted are then removed, listed in one
		/// warning, and null is returned when none remain.
		/// </summary>
		private StringCollection ChooseSource(string title)
		{
			StringCollection paths = new StringCollection();
			int attrs = 0;
			if ( (CMainClass.GetInstance().nAppLevel & 8192) == 0 )
				attrs = 256;

			BackupItemBrowser dlg = new BackupItemBrowser(paths, title, RuntimeEnvironment.MainForm, attrs);

			dlg.ShowDialog();
			dlg.Dispose();

			if ( paths.Count == 0 )
				return null;

			// Example: system directory C:\Windows\System32 gives systemRootPath C:\Windows\ and
			// systemRootAll C:\*.*. These prefix checks are case-sensitive.
			string systemRootPath = System.IO.Path.GetDirectoryName(Environment.SystemDirectory.Length != 0 ? Environment.SystemDirectory : "/") + "\\";
			string systemRootAll = System.IO.Path.GetPathRoot(systemRootPath) + "*.*";
			string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\";
			string programFilesx86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\";
			programFilesx86Path = programFilesx86Path.Replace("Program Files (x86)", "Program Files");
			// REMOVE items we cannot encrypt
			StringBuilder removed = new StringBuilder();
			// Walks backwards so RemoveAt does not shift the indices still to be checked.
			for (int i=paths.Count-1;i>=0;i--)
			{
				if ( string.Compare(paths[i], systemRootAll) == 0
					|| string.Compare(paths[i], 0, systemRootPath, 0, systemRootPath.Length) == 0
					|| string.Compare(paths[i], 0, programFilesPath, 0, programFilesPath.Length) == 0
					|| string.Compare(paths[i], 0, programFilesx86Path, 0, programFilesx86Path.Length) == 0 )
				{
					removed.Append("\r\n");
					removed.Append(paths[i]);
					paths.RemoveAt(i);
				}
			}

			if ( removed.Length > 0 )
				MessageBox.Show( string.Format(LoadString("CCBW0079"), programFilesPath, systemRootPath, removed.ToString()), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Warning );

			if ( paths.Count > 0 )
				return paths;
			else
				return null;
		}

		/// <summary>
		/// Returns the first path picked in the browser, or null if none; the flags again depend on
		/// the same nAppLevel bit.
		/// </summary>
		private string ChooseDest()
		{
			string path = null;

			string title = LoadString("CCBW0004");
			StringCollection paths = new StringCollection();
			int attrs = 194;
			if ( (CMainClass.GetInstance().nAppLevel & 8192) == 0 )
				attrs = 450;
			BackupItemBrowser dlg = new BackupItemBrowser(paths, title, RuntimeEnvironment.MainForm, attrs);

			dlg.ShowDialog();
			dlg.Dispose();

			if ( paths.Count > 0 )
			{
				path = paths[0];
			}

			return path;
		}

		/// <summary>
		/// Pairs sources[i] with destinations[i], so destinations must hold an entry for every
		/// source index.
		/// </summary>
		private void AddItems(StringCollection sources, StringCollection destinations)
		{
			SetContext context = SetContext.GetCurrentAs();
			CBackupSet set = context.BackupSetData;

			for (int i=0;i<sources.Count;i++)
			{
				set.AddBackupItem(sources[i], destinations[i]);
			}
		}

		private string GetMyDocumentsPath()
		{
			// Appends the *.* wildcard, the same whole-folder form that CheckForWindowsRoot and
			// GetSystemItem test for.
			string docs = Environment.GetFolderPath(Environment.SpecialFolder.Personal).ToString() + "\\*.*"; // documents
			return docs;
		}

		/// <summary>
		/// Finds the first backup set marked SystemBackup, and in it the first item whose source
		/// directory is the system drive root. For example, a source of C:\*.* has directory C:\,
		/// which equals the root of C:\Windows\System32. Returns that item's backup path, or null.
		/// The dest checks end both loops after the first match.
		/// </summary>
		private string GetSystemSetDest()
		{
			CMainClass main = CMainClass.GetInstance();

			string dest = null;
			for (int i=0;i<main.pBackup.BackupSetCount;i++)
			{
				if ( dest != null )
					break;

				if ( main.pBackup[i].SystemBackup )
				{
					string system = System.IO.Path.GetPathRoot(Environment.SystemDirectory.Length != 0 ? Environment.SystemDirectory : "/");

					for (int j=0;j<main.pBackup[i].BackupItemCount; j++)
					{
						if ( dest != null )
							break;

						if ( string.Compare(System.IO.Path.GetDirectoryName(main.pBackup[i].get_SourcePath(j)), system, true) == 0 )
						{
							dest = main.pBackup[i].get_BackupPath(j);
						}
					}
				}
			}
			return dest;
		}

		/// <summary>
		/// Checks run in order, and a No answer returns false with earlier edits kept in the set.
		/// An encrypted-add install rejects a whole-system-drive item by removing it. Synchronized,
		/// background, versioned or compressed sets need confirmation for such an item. Versioned
		/// sets force destinations to drive roots and then to the first item's root. Compressed
		/// sets force every destination to the first item's. Duplicates are removed last.
		/// </summary>
		private bool ValidateBackupItems()
		{
			CBackupSet set;
			int i, j;
			bool validated = true;
			bool cancel;
			SetContext context;

			context = (SetContext)PageManager.GetInstance().GetCurrentContext();

			set = context.BackupSetData;
			if ( set.BackupItemCount == 0 )
				return true;

			string fixed_drive = null;

			if (context.Activity == SetContext.ActivityEnum.kInstalling
					&& context.InstallConfig == SetContext.InstallConfigEnum.kAddingEncrypted)
			{
				int systemIndex = GetSystemItem();
				if ( systemIndex >= 0 )
				{
					set.RemoveBackupItem(systemIndex);
					MessageBox.Show(LoadString("CCSW0020"), LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}
			}

			if (set.Synchronize || set.Background || set.Versioned || set.Compressed != 0)
			{
				if ( CheckForWindowsRoot() )
				{
					if ( MessageBox.Show(LoadString("DUPB0044"), LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No )
						return false;
				}
			}

			if (set.Versioned)
			{
				bool noDrive = false;
				bool noDest = false;

				string path;
				string drive; // like c:
				for (i=0;i<set.BackupItemCount;i++)
				{
					path = set.get_BackupPath(i);
					drive = System.IO.Path.GetPathRoot(path);

					// Remember the fixed drive
					if ( i == 0 )
						fixed_drive = System.IO.Path.GetPathRoot(set.get_BackupPath(i));

					// Example: destination E:\Backups has root E:\, so the two differ and the
					// destination becomes E:\. The question is asked only once, then every such
					// item is rewritten.
					if ( string.Compare(path, drive, true) != 0 )
					{
						if (noDrive == false )
						{
							noDrive = true;
							if ( MessageBox.Show(LoadString("DUPB0045"), LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No )
							{
								validated = false;
								break;
							}
						}
						set.set_BackupPath(i, drive);
					}

					// fixed_drive comes from item 0, so a later destination of F:\ is rewritten to
					// item 0's root.
					if ( string.Compare(set.get_BackupPath(i), fixed_drive, true) != 0 )
					{
						if ( noDest == false )
						{
							noDest = true;
							if ( MessageBox.Show(LoadString("DUPB0046"), LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No )
							{
								validated = false;
								break;
							}
						}
						set.set_BackupPath(i, fixed_drive);
					}
				}
			}
			else if (set.Compressed != 0)
			{				
				// Force set partition and destination drive
				bool noDest = false;
				string path;
				for (i=0;i<set.BackupItemCount; i++)
				{
               path = set.get_BackupPath(i);

					if (i == 0)
						fixed_drive = path;

					// Compressed sets compare the whole destination path with item 0's, not just
					// the drive root.
					if( string.Compare(path, fixed_drive, true) != 0 )
					{
						if (noDest == false )
						{
							noDest = true;
							if (MessageBox.Show(LoadString("CCBW0009"), LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No )
							{
								validated = false;
								break;
							}
						}

						set.set_BackupPath(i, fixed_drive);
					}
				}
			}

			// Remove duplicate source and destination pairs
			bool removed = false;
			// Each item is compared with every later item, case-insensitively on both paths.
			// Example: [A→X, B→Y, A→X] removes index 2 when i is 0. The question is asked at the
			// first duplicate only; answering No ends with false.
			for (i=0;i<set.BackupItemCount; i++)
			{
				if ( validated == false )
					break;

				cancel = false;
				string sourcePath = set.get_SourcePath(i);
				string destPath = set.get_BackupPath(i);

				// Scans from the end so RemoveBackupItem(j) does not shift the indices still to
				// visit.
				for (j=set.BackupItemCount-1;j>i;j--)
				{
					if ( cancel )
						break;

					string sourcePath2 = set.get_SourcePath(j);
					string destPath2 = set.get_BackupPath(j);

					if ( string.Compare(sourcePath, sourcePath2, true) == 0 && string.Compare(destPath, destPath2, true) == 0 )
					{
						if (removed == false)
						{
							removed = true;
							if ( MessageBox.Show( LoadString("CCBW0010"), LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.No )
							{
								cancel = true;
								break;
							}
						}

						set.RemoveBackupItem(j);
					}
				}

				if ( cancel )
				{
					cancel = false;
					validated = false;
					break;
				}
			}

			return validated;
		}

		/// <summary>
		/// Returns true if any source is a whole-drive wildcard on the system drive, such as
		/// C:\*.*. An empty set gives false.
		/// </summary>
		private bool CheckForWindowsRoot()
		{
			PageManager manager = PageManager.GetInstance();
			SetContext context = (SetContext)manager.GetCurrentContext();
			CBackupSet set = context.BackupSetData;
			if ( set.BackupItemCount == 0 )
				return false;

			string system = System.IO.Path.GetPathRoot(Environment.SystemDirectory.Length != 0 ? Environment.SystemDirectory : "/");
			for (int i=0;i<set.BackupItemCount; i++)
			{
				string path = set.get_SourcePath(i);
				string root = System.IO.Path.GetDirectoryName(path);
				string filename = System.IO.Path.GetFileName(path);
				if( string.Compare(root, system, true) == 0 && string.Compare(filename, "*.*", true) == 0 )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Uses the same test as CheckForWindowsRoot but returns the last matching index, because
		/// the loop does not stop at a match, or -1 when none matches.
		/// </summary>
		private int GetSystemItem()
		{
			PageManager manager = PageManager.GetInstance();
			SetContext context = SetContext.GetCurrentAs();
			CBackupSet set = context.BackupSetData;

			int systemIndex = -1;
			if ( set.BackupItemCount == 0 )
				return systemIndex;

			string systemRoot = System.IO.Path.GetPathRoot(Environment.SystemDirectory.Length != 0 ? Environment.SystemDirectory : "/");
			for (int i=0;i<set.BackupItemCount; i++)
			{
				string path = set.get_SourcePath(i);
				string root = System.IO.Path.GetDirectoryName(path);
				string filename = System.IO.Path.GetFileName(path);
				if( string.Compare(root, systemRoot, true) == 0 && string.Compare(filename, "*.*", true) == 0 )
					systemIndex = i;
			}

			return systemIndex;
		}

		/// <summary>
		/// Maps each source to a destination by the position of its first character in the source
		/// device's drive letters. Example: source letters CD and destination letters EF map
		/// D:\data to index 1, giving F:\. A path starting with / matches C. With no match, or a
		/// shorter destination string, GetSystemSetDest is used, which can add null. The result is
		/// empty if either letter string is null.
		/// </summary>
		private StringCollection FindDestinationPartitions(StringCollection sourcePaths)
		{
			StringCollection destinations = new StringCollection();

         int i;
			if ( sourcePaths != null )
			{
				CMainClass main = CMainClass.GetInstance();
				string sourceVolume = main.pSourceDevice.szDriveLetters;

				if ( sourceVolume != null )
				{
					string destVolume = main.pCurrentDevice.szDriveLetters;
				
					if ( destVolume != null )
					{
						for (int j=0;j<sourcePaths.Count;j++)
						{
							for (i=0;i<sourceVolume.Length;i++)
							{
								// (A path under / is on volume C, as the stand-ins count this machine's volumes.)
								if ( sourcePaths[j].StartsWith(sourceVolume.Substring(i,1)) || (sourcePaths[j].StartsWith("/") && sourceVolume[i] == 'C') )
									break;
							}
							if ( i < sourceVolume.Length )
							{
								if ( i < destVolume.Length )
									destinations.Add(destVolume.Substring(i,1) + ":\\");
								else
									destinations.Add(GetSystemSetDest());
							}
							else
								destinations.Add(GetSystemSetDest());
						}
					}
				}
			}

			return destinations;
		}
	}

}
