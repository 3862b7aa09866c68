/*
 * Wizard page that lists every backup set of the main backup object and lets the user pick which
 * sets to run. Rows are added in the same order as the sets, so row i stands for set i, and
 * selection changes are written straight back as each set's Scheduled flag. OnAboutToShow reloads
 * the list and resets the choice to the first set only. Every later selection change recomputes
 * the flags and whether Next and the compare checkbox are enabled. Next stores the checkbox state
 * on the main object, refreshes the flags once more and asks the backup manager to launch.
 */
namespace BBPages
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using GalmeNia;
	using TALDARENControls;
	using MelroTix;
	using CyvaTix;
	
	public class BackupLaunch : WizardPage
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.ListView pnlBackupList;
		private System.Windows.Forms.ColumnHeader BackupSet;
		private System.Windows.Forms.ColumnHeader Options;
		private TALDARENButton btnCancel;
		private TALDARENButton btnNext;
		private ListViewCustomizer		m_customizer;
		private ImageList				ImageListSmall;
		/// <summary>
		/// Position of the backup set icon in ImageListSmall, set in OnInitControls and given to
		/// every row that LoadSetsList builds.
		/// </summary>
		private int				nBackupSetIconIndex;
		private ContextMenu rightClickMenu;
		private System.Windows.Forms.CheckBox chkCompare;
		private TALDARENControls.TALDARENButton btnBack;

		public BackupLaunch()
		{
			InitializeComponent();

			ScaleFont(true);
			this.DoubleBuffered = true;
		}

		public override void OnInitControls()
		{
			this.lblPageTitle.Text		= LoadString("CCBB0006");
			BackupSet.Text				= LoadString("DUPB0201");
			Options.Text				= LoadString("DUPB0202");
			this.chkCompare.Text		= LoadString("CCBW0032");

			CUtil	util	= CUtil.GetInstance();
			nBackupSetIconIndex = util.ExtractIconManaged(ImageListSmall, (int)CResources.BackupSet);

			// The customizer wraps the list view, and OnPageScaled calls it to refit the column
			// widths, so it must exist before the page is scaled.
			m_customizer = new ListViewCustomizer(pnlBackupList);
			this.btnNext.Text = LoadString("BUTN0014");
			this.btnCancel.Text = LoadString("BUTN0008");
			this.btnBack.Text = LoadString("BUTN0003");
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title",				this.lblPageTitle);
			ApplyFontStyles("RadioAndCheckbox",		this.chkCompare);
			ApplyFontStyles("Button",				this.btnCancel);
			ApplyFontStyles("Button",				this.btnNext);
			ApplyFontStyles("Button",				this.btnBack);

			ApplyControlBackColor("ListView", this.pnlBackupList);
		}

		public override void OnAboutToShow()
		{
			ResourceLoader	resourceLoader = ResourceLoader.GetInstance();
			LoadSetsList();

			ResetSelectionStatus();

			// The compare checkbox is shown, and the wizard background used, only when the main
			// object's CompareList flag is set; otherwise the checkbox is hidden and the launch
			// background is used.
			if( CMainClass.GetInstance().CompareList )
			{
				chkCompare.Visible = true;
				SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.BackupWizard.Background");
			}
			else
			{
				chkCompare.Visible = false;
				SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.BackupLaunch.Background");
			}

			pnlBackupList.Focus();
		}

		public virtual void SkipPage()
		{
				// Passes a null sender and null arguments, which btnNext_Click never reads, so
				// skipping the page runs the same launch as pressing Next.
				btnNext_Click(null, null);
		}

		public override void OnPageScaled()
		{
			m_customizer.AdjustColumnWidths();
		}

		public override void OnAdjustFonts()
		{
			// Only these six languages get custom point sizes. Spanish also shrinks the title, and
			// Spanish and French use 9 points for Next but 10 for Cancel and Back. Any other
			// language keeps the fonts already set.
			if (IsSpanish())
			{
				this.lblPageTitle.Font			= GetTitleFontWithPointSize(9);
				this.btnNext.Font				= GetButtonFontWithPointSize(9);
				this.btnCancel.Font				= GetButtonFontWithPointSize(10);
				this.btnBack.Font				= GetButtonFontWithPointSize(10);
			}
			else if (IsJapanese())
			{
				this.btnNext.Font				= GetButtonFontWithPointSize(10);
				this.btnCancel.Font				= GetButtonFontWithPointSize(10);
				this.btnBack.Font				= GetButtonFontWithPointSize(10);
			}
			else if (IsGerman())
			{
				this.btnNext.Font				= GetButtonFontWithPointSize(10);
				this.btnCancel.Font				= GetButtonFontWithPointSize(10);
				this.btnBack.Font				= GetButtonFontWithPointSize(10);
			}
			else if (IsItalian())
			{
				this.btnNext.Font				= GetButtonFontWithPointSize(10);
				this.btnCancel.Font				= GetButtonFontWithPointSize(10);
				this.btnBack.Font				= GetButtonFontWithPointSize(10);
			}
			else if (IsDutch())
			{
				this.btnNext.Font				= GetButtonFontWithPointSize(10);
				this.btnCancel.Font				= GetButtonFontWithPointSize(10);
				this.btnBack.Font				= GetButtonFontWithPointSize(10);
			}
			else if (IsFrench())
			{
				this.btnNext.Font				= GetButtonFontWithPointSize(9);
				this.btnCancel.Font				= GetButtonFontWithPointSize(10);
				this.btnBack.Font				= GetButtonFontWithPointSize(10);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// ImageListSmall was created with this container, so disposing it also frees the
				// icon list.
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupLaunch));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.btnBack = new TALDARENControls.TALDARENButton();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.btnNext = new TALDARENControls.TALDARENButton();
			this.pnlBackupList = new System.Windows.Forms.ListView();
			this.BackupSet = new System.Windows.Forms.ColumnHeader();
			this.Options = new System.Windows.Forms.ColumnHeader();
			this.ImageListSmall = new System.Windows.Forms.ImageList(this.components);
			this.rightClickMenu = new System.Windows.Forms.ContextMenu();
			this.chkCompare = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// btnBack
			// 
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.BackColor = System.Drawing.Color.Transparent;
			this.btnBack.DesignModeResourceFile = "";
			this.btnBack.Name = "btnBack";
			this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnBack.UseVisualStyleBackColor = false;
			this.btnBack.WantShadow = false;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.DesignModeResourceFile = "";
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnNext
			// 
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.BackColor = System.Drawing.Color.Transparent;
			this.btnNext.DesignModeResourceFile = "";
			this.btnNext.Name = "btnNext";
			this.btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnNext.UseVisualStyleBackColor = false;
			this.btnNext.WantShadow = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// pnlBackupList
			// 
			resources.ApplyResources(this.pnlBackupList, "pnlBackupList");
			this.pnlBackupList.BackColor = System.Drawing.Color.GhostWhite;
			this.pnlBackupList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.BackupSet,
            this.Options});
			this.pnlBackupList.FullRowSelect = true;
			this.pnlBackupList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.pnlBackupList.HideSelection = false;
			this.pnlBackupList.Name = "pnlBackupList";
			this.pnlBackupList.SmallImageList = this.ImageListSmall;
			this.pnlBackupList.UseCompatibleStateImageBehavior = false;
			this.pnlBackupList.View = System.Windows.Forms.View.Details;
			this.pnlBackupList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.pnlBackupList_ItemSelectionChanged);
			// 
			// BackupSet
			// 
			resources.ApplyResources(this.BackupSet, "BackupSet");
			// 
			// Options
			// 
			resources.ApplyResources(this.Options, "Options");
			// 
			// ImageListSmall
			// 
			this.ImageListSmall.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.ImageListSmall, "ImageListSmall");
			this.ImageListSmall.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// rightClickMenu
			// 
			resources.ApplyResources(this.rightClickMenu, "rightClickMenu");
			// 
			// chkCompare
			// 
			resources.ApplyResources(this.chkCompare, "chkCompare");
			this.chkCompare.BackColor = System.Drawing.Color.Transparent;
			this.chkCompare.Name = "chkCompare";
			this.chkCompare.UseVisualStyleBackColor = false;
			// 
			// BackupLaunch
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.chkCompare);
			this.Controls.Add(this.pnlBackupList);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.BackupWizard.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "BackupLaunch";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			CMainClass			main			= CMainClass.GetInstance();
			CRegistryAccess		registryAccess	= CRegistryAccess.GetInstance();

			// Copied onto the main object just before the launch call, together with the refreshed
			// Scheduled flags below.
			main.UseCompareList		= chkCompare.Checked;

			// Re-derives every set's Scheduled flag from the current selection, so the flags match
			// the rows the user left selected.
			UpdateSelectionStatus();

			BackupManager.GetInstance().LaunchBackup();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Cancel unwinds the page stack back to the page named SetsEditor rather than stepping
			// back a single page.
			PageManager.GetInstance().RewindStack("SetsEditor");
		}

		private void btnBack_Click(object sender, System.EventArgs e)
		{
		}

		private void LoadSetsList()
		{
			CBackup				pBackup			= CMainClass.GetInstance().pBackup;
			ListViewItem		item;

			pnlBackupList.Items.Clear();

			for(int i = 0; i < pBackup.BackupSetCount; i++ )
			{
				// Rows are added in set order, which keeps row index equal to set index;
				// UpdateSelectionStatus and ResetSelectionStatus depend on that match.
				item = new ListViewItem(pBackup[i].Name, 0);
				// Only the first set starts selected; with zero sets the loop adds nothing.
				item.Selected	= (i != 0) ? false : true;
				item.SubItems.Add(pBackup[i].GetOptionsString(true));

				item.ImageIndex = nBackupSetIconIndex;
				if(i == 0)
					item.Selected = true;

				pnlBackupList.Items.Add(item);
			}

			pnlBackupList.Focus();
		}

		private void ResetSelectionStatus()
		{
			CMainClass		main					= CMainClass.GetInstance();
			bool			bVersioningEnabled		= false;

			btnNext.Enabled			= false;
			chkCompare.Checked		= false;
			// With an empty list Next stays disabled and the compare checkbox keeps its previous
			// Enabled state.
			if( 0 == pnlBackupList.Items.Count )
				return;
		
			for( int index = 0; index < pnlBackupList.Items.Count; index++ )
			{
				if( 0 == index )
				{
					// The first set is scheduled, and every other set is unscheduled and
					// deselected, matching the selection that LoadSetsList made.
					main.pBackup[0].Scheduled = true;
					
					// Comparing is offered only for a set that is uncompressed (Compressed equals
					// 0), not versioned, and only when IsExpress is false.
					if( (0 == main.pBackup[0].Compressed) && (!main.pBackup[0].Versioned) && !IsExpress() )
					{
						bVersioningEnabled = true;
					}
				}
				else
				{
					main.pBackup[index].Scheduled = false;
					pnlBackupList.Items[index].Selected = false;
				}
			}

			btnNext.Enabled = true;
			if( bVersioningEnabled )
			{
				chkCompare.Enabled = true;
			}
			else
			{
				chkCompare.Enabled = false;
			}
		}

		private void UpdateSelectionStatus()
		{
			CMainClass		main						= CMainClass.GetInstance();
			bool			bNextButtonEnabled			= false;
			bool			bVersioningEnabled			= false;

			// Example: with three sets and rows 0 and 2 selected, sets 0 and 2 become scheduled
			// and set 1 does not. Next is enabled, and the checkbox is enabled if either selected
			// set passes the compression, versioning and edition test.
			for( int index = 0; index < pnlBackupList.Items.Count; index++ )
			{
				if( pnlBackupList.Items[index].Selected )
				{
					main.pBackup[index].Scheduled	= true;
					bNextButtonEnabled		= true;

					if( (0 == main.pBackup[index].Compressed) 
						&& (!main.pBackup[index].Versioned) 
						&& !IsExpress() )
					{
						bVersioningEnabled = true;
					}
				}
				else
				{
					main.pBackup[index].Scheduled	= false;
				}
			}

			// If no row is selected, Next stays disabled.
			btnNext.Enabled			= bNextButtonEnabled;

			if( bVersioningEnabled )
			{
				chkCompare.Enabled		= true;
			}
			else
			{
				// The tick is cleared only when comparing is not allowed, so a user's tick
				// survives selection changes that keep at least one eligible set selected.
				chkCompare.Checked		= false;
				chkCompare.Enabled		= false;
			}


		}

		private void pnlBackupList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			UpdateSelectionStatus();
		}
	}
}
