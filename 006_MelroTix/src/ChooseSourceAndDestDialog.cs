/*
 * Lets the user tick backup sources in a checkbox tree and pick one destination folder in a second
 * tree, then hands back the chosen paths through the accessors. Both constructors only build the
 * two node factories and the selection model. Load queues a chain of startup steps: open the root
 * enumerators, seed the selection model, add source roots one per step, then destination roots,
 * then finish. It runs that queue through BeginInvoke and DoEvents until two seconds have passed
 * since construction, then drains what is left. Each tree step queues the step after it, so the chain must be drained in
 * order. The OK and New Folder buttons stay disabled until CompleteInitialization sets
 * m_doneInitializing.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TALDARENControls;

namespace MelroTix
{
	/// <summary>
	/// ChooseSourceAndDestDialog allows the user to identify source and destination
	/// paths for specifying a BounceBack backup set.
	/// </summary>
	public partial class ChooseSourceAndDestDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ToolTip toolTipManager;
		private System.Windows.Forms.Label backupDestField;
		private System.Windows.Forms.Label backupOptionsField;
		private System.Windows.Forms.Label backupTypeField;
		private System.Windows.Forms.Label lblBackupDest;
		private System.Windows.Forms.Label lblBackupOptions;
		private System.Windows.Forms.Label lblBackupType;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label lblDestInfo;
		private System.Windows.Forms.Label lblSourceInfo;
		/// <summary>
		/// Backing delegate for the DoneLoading event; the add and remove accessors combine into it
		/// and raise_DoneLoading invokes it.
		/// </summary>
		private MelroTix.ChooseSourceAndDestDialog.DoneLoadingDelegate ui;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TreeView sourceTreeView;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.TreeView destTreeView;
		private CBackupSet m_setData;
		private Label label1;
		private TALDARENButton btnNewFolder;
		private FSTreeNodeFactory m_sourceFactory;
		private FSTreeNodeFactory m_destFactory;
		private FSTreeSelectionModel m_selectionModel;
		private FSTreeSelectionModelBrowser m_debugBrowser;

		private DateTime m_start;  // Time when ChooseSourceAndDestDialog is created and shown
		/// <summary>
		/// FIFO of InitializationDelegate steps. Load seeds it, and InitSourceTree and InitDestTree
		/// each enqueue their successor, so it is empty only once CompleteInitialization has been
		/// dequeued.
		/// </summary>
		private Queue m_iniQueue;
		/// <summary>
		/// The initial collections are what the caller passed in. The chosen ones stay null until
		/// OK is clicked, and Cancel sets them back to null.
		/// </summary>
		private StringCollection m_initialSources;
		private StringCollection m_chosenSources;
		private StringCollection m_initialExclusions;
		private StringCollection m_chosenExclusions;
		private string m_destination;
		/// <summary>
		/// Text shown in the destination field whenever no destination is selected.
		/// </summary>
		private string m_defaultDestText;
		private string m_backupDestDisplayText; // Path to display in field showing current destination
		/// <summary>
		/// Stays false while the trees load, so UpdateOKButton and UpdateNewFoldersButton leave the
		/// buttons in their designer-disabled state.
		/// </summary>
		private bool m_doneInitializing;

		/// <summary>
		/// Created by StartAsyncInitialization and advanced one root node per queued step.
		/// </summary>
		private IEnumerator m_sourceEnum;
		private IEnumerator m_destEnum;
		private Label label2;

		private delegate void InitializationDelegate();
		private delegate void NotifierDelegate();
		public delegate void DoneLoadingDelegate();
		private TALDARENButton btnCancel;
		private TALDARENButton btnOK;
		private TALDARENButton btnHelp;

		/// <summary>
		/// Native import used only by the Closing handler.
		/// </summary>
		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern uint _controlfp(uint newControl, uint mask);

		
		// Constructor:
		// 'sources', 'exclusions' is the initial selected sources
		// 'destination' is the initial selected destination
		public ChooseSourceAndDestDialog(StringCollection sources,
                                         StringCollection exclusions,
                                         string destination,
										 CBackupSet setData)
		{
			// Initialize data members
			m_setData                = setData;
			m_debugBrowser           = null; 
			m_initialSources         = sources;
			m_chosenSources          = null; 
			m_initialExclusions      = exclusions;
			m_chosenExclusions       = null; 
			m_destination            = destination;
			m_doneInitializing       = false;
			m_sourceEnum             = null;
			m_destEnum               = null;
			ui                       = null;

			// Setup the UI
			DateTime t = DateTime.Now;
			this.m_start = t;
			// The wait cursor stays until CompleteInitialization sets it back to the default.
			Cursor = Cursors.WaitCursor;
			// Must run before the backup type and option labels are filled in, because it creates
			// them.
			InitializeComponent();
			TALDARENStringLoader loader = TALDARENStringLoader.GetInstance();
			m_defaultDestText = loader.GetString("CCBW0004");

			// Create the FSTreeNode factories
			m_sourceFactory    = new FSTreeNodeFactory(true /* source */, 
				true /* files */, 
				true /* subdirectories */, 
				true /* include other user profiles */);
			// Same as the source factory except for the first three flags. Only the source tree
			// lists files, and only source nodes pass true to LoadChildren.
			m_destFactory       = new FSTreeNodeFactory(false /* source */, 
				false /* files */, 
				false /* subdirectories */, 
				true /* include other user profiles */);
            // The selection model is bound to the source factory, so it tracks checks only in the
            // source tree.
            m_selectionModel   = new FSTreeSelectionModel(m_sourceFactory);
            

			// Setup the backup options fields
			backupTypeField.Text = setData.GetBackupSetTypeString();
			backupOptionsField.Text = setData.GetOptionsString(false);


			// Created empty. Load fills it, so nothing runs until the form loads.
			m_iniQueue = new Queue();
		}

		// No source or destination constructor
        public ChooseSourceAndDestDialog(CBackupSet setData)
        {
            // Initialize data members
            m_setData = setData;
            // m_defaultDestText is not set here. InitializeUI loads it during Load, before Load
            // reads it.
            m_debugBrowser = null;
            m_initialSources = null;
            m_chosenSources = null;
            m_initialExclusions = null;
            m_chosenExclusions = null;
            m_destination = null;
            m_doneInitializing = false;
            m_sourceEnum = null;
            m_destEnum = null;
            ui = null;

            // Setup the UI
            DateTime t = DateTime.Now;
            this.m_start = t;
            this.Cursor = Cursors.WaitCursor;
            InitializeComponent();
            
			// Create the FSTreeNode factories
            m_sourceFactory = new FSTreeNodeFactory(true /* source */,
                true /* files */,
                true /* subdirectories */,
                true /* include other user profiles */);
            m_destFactory = new FSTreeNodeFactory(false /* source */,
                false /* files */,
                false /* subdirectories */,
                true /* include other user profiles */);

            m_selectionModel = new FSTreeSelectionModel(m_sourceFactory);

            // Setup the backup options fields
            backupTypeField.Text = setData.GetBackupSetTypeString();
            backupOptionsField.Text = setData.GetOptionsString(false);

            m_iniQueue = new Queue();
        }

		// Accessor for sources
		public StringCollection GetSourcePaths()
		{
			// Null until OK is clicked, and null again after Cancel.
			return m_chosenSources;
		}

		// Accessor for exclusions
		public StringCollection GetExclusionPaths()
		{
			return m_chosenExclusions;
		}

		// Accessor for destination
		public string GetDestinationPath()
		{
			// Holds the constructor's destination until the user selects in the destination tree.
			// It is null if the selected node has no path.
			return m_destination;
		}

        // Complete the quick, but more laborous initialization steps
        // This is only useful for use by a test application.  ChooseSourceAndDestDialog
        // handles this automatically
        public void CompleteQueuedItems()
        {
            // Each posted step runs during DoEvents and may enqueue its successor, so the loop
            // keeps going until CompleteInitialization runs and enqueues nothing more.
            while (m_iniQueue.Count > 0)
            {
                InitializationDelegate initStep = 
                    (InitializationDelegate) m_iniQueue.Dequeue();
                BeginInvoke(initStep);
                Application.DoEvents ();
            }
        }

		// Free the resources provided by this object
		protected override void Dispose( bool disposing )
		{
			// Container-owned components are released only on an explicit dispose.
			if( disposing )
			{
				if (components != null) 
				{
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The source tree has checkboxes. The destination tree keeps its selection visible without
		/// focus (HideSelection false). OK and New Folder start disabled. OK and Cancel carry
		/// DialogResult values, so a modal dialog closes after their Click handlers run.
		/// </summary>
		private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager (typeof (MelroTix.ChooseSourceAndDestDialog));
            this.components = new System.ComponentModel.Container ();
            this.groupBox1 = new System.Windows.Forms.GroupBox ();
            this.label1 = new System.Windows.Forms.Label ();
            this.btnNewFolder = new TALDARENControls.TALDARENButton ();
            this.panel1 = new System.Windows.Forms.Panel ();
            this.sourceTreeView = new System.Windows.Forms.TreeView ();
            this.splitter1 = new System.Windows.Forms.Splitter ();
            this.destTreeView = new System.Windows.Forms.TreeView ();
            this.btnCancel = new TALDARENControls.TALDARENButton ();
            this.btnOK = new TALDARENControls.TALDARENButton ();
            this.btnHelp = new TALDARENControls.TALDARENButton ();
            this.backupDestField = new System.Windows.Forms.Label ();
            this.lblBackupDest = new System.Windows.Forms.Label ();
            this.backupOptionsField = new System.Windows.Forms.Label ();
            this.lblBackupOptions = new System.Windows.Forms.Label ();
            this.backupTypeField = new System.Windows.Forms.Label ();
            this.lblBackupType = new System.Windows.Forms.Label ();
            this.groupBox2 = new System.Windows.Forms.GroupBox ();
            this.lblDestInfo = new System.Windows.Forms.Label ();
            this.lblSourceInfo = new System.Windows.Forms.Label ();
            this.label2 = new System.Windows.Forms.Label ();
            this.toolTipManager = new System.Windows.Forms.ToolTip (this.components);
            this.groupBox1.SuspendLayout ();
            this.panel1.SuspendLayout ();
            base.SuspendLayout ();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right) 
            | System.Windows.Forms.AnchorStyles.Bottom)));
            this.groupBox1.Controls.AddRange (new System.Windows.Forms.Control[] {
                                                                                     this.label1,
                                                                                     this.btnNewFolder,
                                                                                     this.panel1,
                                                                                     this.btnCancel,
                                                                                     this.btnOK,
                                                                                     this.btnHelp,
                                                                                     this.backupDestField,
                                                                                     this.lblBackupDest,
                                                                                     this.backupOptionsField,
                                                                                     this.lblBackupOptions,
                                                                                     this.backupTypeField,
                                                                                     this.lblBackupType,
                                                                                     this.groupBox2,
                                                                                     this.lblDestInfo,
                                                                                     this.lblSourceInfo,
                                                                                     this.label2});
            this.groupBox1.Location = new System.Drawing.Point (8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size (609, 409);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.label1.Font = new System.Drawing.Font ("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
            this.label1.Location = new System.Drawing.Point (81, 269);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size (149, 16);
            this.label1.TabIndex = 147;
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnNewFolder
            // 
            this.btnNewFolder.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnNewFolder.BackColor = System.Drawing.Color.Transparent;
            this.btnNewFolder.BottomMargin = 0F;
            this.btnNewFolder.DisabledImage = null;
            this.btnNewFolder.DisabledImageName = "";
            this.btnNewFolder.DrawingMethod = TALDARENControls.TALDARENButton.DrawMethod.Resource;
            this.btnNewFolder.Enabled = false;
            this.btnNewFolder.Font = new System.Drawing.Font ("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
            this.btnNewFolder.LeftMargin = 0F;
            this.btnNewFolder.Location = new System.Drawing.Point (471, 306);
            this.btnNewFolder.Name = "btnNewFolder";
            this.btnNewFolder.NormalImage = ((System.Drawing.Bitmap) (resources.GetObject ("btnNewFolder.NormalImage")));
            this.btnNewFolder.NormalImageName = "";
            this.btnNewFolder.PressedImage = ((System.Drawing.Bitmap) (resources.GetObject ("btnNewFolder.PressedImage")));
            this.btnNewFolder.PressedImageName = "";
            this.btnNewFolder.ResFileBaseName = "";
            this.btnNewFolder.RightMargin = 0F;
            this.btnNewFolder.RolloverImage = null;
            this.btnNewFolder.RolloverImageName = "";
            this.btnNewFolder.Size = new System.Drawing.Size (122, 23);
            this.btnNewFolder.TabIndex = 146;
            this.btnNewFolder.Text = "New Folder";
            this.btnNewFolder.TopMargin = 0F;
            this.btnNewFolder.WantShadow = false;
            this.btnNewFolder.Click += new System.EventHandler (this.btnNewFolder_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right) 
            | System.Windows.Forms.AnchorStyles.Bottom)));
            this.panel1.Controls.AddRange (new System.Windows.Forms.Control[] {
                                                                                  this.sourceTreeView,
                                                                                  this.splitter1,
                                                                                  this.destTreeView});
            this.panel1.Location = new System.Drawing.Point (16, 56);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size (577, 208);
            this.panel1.TabIndex = 145;
            // 
            // sourceTreeView
            // 
            this.sourceTreeView.CheckBoxes = true;
            this.sourceTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sourceTreeView.ImageIndex = -1;
            this.sourceTreeView.Location = new System.Drawing.Point (0, 0);
            this.sourceTreeView.Name = "sourceTreeView";
            this.sourceTreeView.SelectedImageIndex = -1;
            this.sourceTreeView.Size = new System.Drawing.Size (286, 208);
            this.sourceTreeView.TabIndex = 0;
            this.sourceTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler (this.sourceTreeView_AfterExpand);
            this.sourceTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler (this.sourceTreeView_AfterCheck);
            this.sourceTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler (this.sourceTreeView_BeforeExpand);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point (286, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size (6, 208);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // destTreeView
            // 
            this.destTreeView.Dock = System.Windows.Forms.DockStyle.Right;
            this.destTreeView.HideSelection = false;
            this.destTreeView.ImageIndex = -1;
            this.destTreeView.Location = new System.Drawing.Point (292, 0);
            this.destTreeView.Name = "destTreeView";
            this.destTreeView.SelectedImageIndex = -1;
            this.destTreeView.Size = new System.Drawing.Size (285, 208);
            this.destTreeView.TabIndex = 1;
            this.destTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler (this.destTreeView_AfterExpand);
            this.destTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler (this.destTreeView_AfterSelect);
            this.destTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler (this.destTreeView_BeforeExpand);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BottomMargin = 0F;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.DisabledImage = null;
            this.btnCancel.DisabledImageName = "";
            this.btnCancel.DrawingMethod = TALDARENControls.TALDARENButton.DrawMethod.Resource;
            this.btnCancel.Font = new System.Drawing.Font ("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCancel.LeftMargin = 0F;
            this.btnCancel.Location = new System.Drawing.Point (260, 371);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.NormalImage = ((System.Drawing.Bitmap) (resources.GetObject ("btnCancel.NormalImage")));
            this.btnCancel.NormalImageName = "";
            this.btnCancel.PressedImage = ((System.Drawing.Bitmap) (resources.GetObject ("btnCancel.PressedImage")));
            this.btnCancel.PressedImageName = "";
            this.btnCancel.ResFileBaseName = "";
            this.btnCancel.RightMargin = 0F;
            this.btnCancel.RolloverImage = null;
            this.btnCancel.RolloverImageName = "";
            this.btnCancel.Size = new System.Drawing.Size (89, 27);
            this.btnCancel.TabIndex = 144;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TopMargin = 0F;
            this.btnCancel.WantShadow = false;
            this.btnCancel.Click += new System.EventHandler (this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnOK.BackColor = System.Drawing.Color.Transparent;
            this.btnOK.BottomMargin = 0F;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.DisabledImage = null;
            this.btnOK.DisabledImageName = "";
            this.btnOK.DrawingMethod = TALDARENControls.TALDARENButton.DrawMethod.Resource;
            this.btnOK.Enabled = false;
            this.btnOK.Font = new System.Drawing.Font ("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
            this.btnOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOK.LeftMargin = 0F;
            this.btnOK.Location = new System.Drawing.Point (387, 371);
            this.btnOK.Name = "btnOK";
            this.btnOK.NormalImage = ((System.Drawing.Bitmap) (resources.GetObject ("btnOK.NormalImage")));
            this.btnOK.NormalImageName = "";
            this.btnOK.PressedImage = ((System.Drawing.Bitmap) (resources.GetObject ("btnOK.PressedImage")));
            this.btnOK.PressedImageName = "";
            this.btnOK.ResFileBaseName = "";
            this.btnOK.RightMargin = 0F;
            this.btnOK.RolloverImage = null;
            this.btnOK.RolloverImageName = "";
            this.btnOK.Size = new System.Drawing.Size (89, 27);
            this.btnOK.TabIndex = 143;
            this.btnOK.Text = "OK";
            this.btnOK.TopMargin = 0F;
            this.btnOK.WantShadow = false;
            this.btnOK.Click += new System.EventHandler (this.btnOK_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnHelp.BackColor = System.Drawing.Color.Transparent;
            this.btnHelp.BottomMargin = 0F;
            this.btnHelp.DisabledImage = null;
            this.btnHelp.DisabledImageName = "";
            this.btnHelp.DrawingMethod = TALDARENControls.TALDARENButton.DrawMethod.Resource;
            this.btnHelp.Font = new System.Drawing.Font ("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
            this.btnHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnHelp.LeftMargin = 0F;
            this.btnHelp.Location = new System.Drawing.Point (133, 371);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.NormalImage = ((System.Drawing.Bitmap) (resources.GetObject ("btnHelp.NormalImage")));
            this.btnHelp.NormalImageName = "";
            this.btnHelp.PressedImage = ((System.Drawing.Bitmap) (resources.GetObject ("btnHelp.PressedImage")));
            this.btnHelp.PressedImageName = "";
            this.btnHelp.ResFileBaseName = "";
            this.btnHelp.RightMargin = 0F;
            this.btnHelp.RolloverImage = null;
            this.btnHelp.RolloverImageName = "";
            this.btnHelp.Size = new System.Drawing.Size (89, 27);
            this.btnHelp.TabIndex = 142;
            this.btnHelp.Text = "Help";
            this.btnHelp.TopMargin = 0F;
            this.btnHelp.WantShadow = false;
            this.btnHelp.Click += new System.EventHandler (this.btnHelp_Click);
            // 
            // backupDestField
            // 
            this.backupDestField.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.backupDestField.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.backupDestField.Location = new System.Drawing.Point (311, 336);
            this.backupDestField.Name = "backupDestField";
            this.backupDestField.Size = new System.Drawing.Size (282, 22);
            this.backupDestField.TabIndex = 13;
            this.backupDestField.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblBackupDest
            // 
            this.lblBackupDest.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.lblBackupDest.Location = new System.Drawing.Point (311, 315);
            this.lblBackupDest.Name = "lblBackupDest";
            this.lblBackupDest.Size = new System.Drawing.Size (155, 16);
            this.lblBackupDest.TabIndex = 12;
            this.lblBackupDest.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // backupOptionsField
            // 
            this.backupOptionsField.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.backupOptionsField.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.backupOptionsField.Location = new System.Drawing.Point (114, 336);
            this.backupOptionsField.Name = "backupOptionsField";
            this.backupOptionsField.Size = new System.Drawing.Size (184, 22);
            this.backupOptionsField.TabIndex = 11;
            this.backupOptionsField.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblBackupOptions
            // 
            this.lblBackupOptions.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblBackupOptions.Location = new System.Drawing.Point (4, 336);
            this.lblBackupOptions.Name = "lblBackupOptions";
            this.lblBackupOptions.Size = new System.Drawing.Size (105, 21);
            this.lblBackupOptions.TabIndex = 10;
            this.lblBackupOptions.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // backupTypeField
            // 
            this.backupTypeField.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.backupTypeField.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.backupTypeField.Location = new System.Drawing.Point (114, 306);
            this.backupTypeField.Name = "backupTypeField";
            this.backupTypeField.Size = new System.Drawing.Size (184, 22);
            this.backupTypeField.TabIndex = 9;
            this.backupTypeField.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblBackupType
            // 
            this.lblBackupType.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblBackupType.Location = new System.Drawing.Point (22, 305);
            this.lblBackupType.Name = "lblBackupType";
            this.lblBackupType.Size = new System.Drawing.Size (87, 21);
            this.lblBackupType.TabIndex = 8;
            this.lblBackupType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Location = new System.Drawing.Point (16, 285);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size (577, 8);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            // 
            // lblDestInfo
            // 
            this.lblDestInfo.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDestInfo.Location = new System.Drawing.Point (309, 12);
            this.lblDestInfo.Name = "lblDestInfo";
            this.lblDestInfo.Size = new System.Drawing.Size (284, 38);
            this.lblDestInfo.TabIndex = 6;
            this.lblDestInfo.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblSourceInfo
            // 
            this.lblSourceInfo.Location = new System.Drawing.Point (16, 12);
            this.lblSourceInfo.Name = "lblSourceInfo";
            this.lblSourceInfo.Size = new System.Drawing.Size (288, 38);
            this.lblSourceInfo.TabIndex = 5;
            this.lblSourceInfo.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.Font = new System.Drawing.Font ("Arial", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
            this.label2.Location = new System.Drawing.Point (376, 269);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size (149, 16);
            this.label2.TabIndex = 148;
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ChooseSourceAndDestDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
            this.ClientSize = new System.Drawing.Size (625, 429);
            this.Controls.AddRange (new System.Windows.Forms.Control[] {
                                                                           this.groupBox1});
            this.Icon = ((System.Drawing.Icon) (resources.GetObject ("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "ChooseSourceAndDestDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "BounceBack ControlCenter";
            this.Closing += new System.ComponentModel.CancelEventHandler (this.ChooseSourceAndDestDialog_Closing);
            this.Load += new System.EventHandler (this.ChooseSourceAndDestDialog_Load);
            this.groupBox1.ResumeLayout (false);
            this.panel1.ResumeLayout (false);
            base.ResumeLayout (false);

        }

		// Maintains the state of the OK button when something is selected
		private void UpdateOKButton()
		{
			// Before initialization ends this leaves the button untouched, so OK stays disabled.
			if (m_doneInitializing)
			{
				bool okButtonEnabled = false;
				// For example, one ticked source plus a selected folder enables OK. Clearing
				// either one disables it again.
				if (m_selectionModel.HasSelection()
					&& m_destination != null)
				{
					okButtonEnabled = true;
				}
				btnOK.Enabled = okButtonEnabled;
			}
		}

		// Maintains the state of the New Folder button when a destination is selected
		private void UpdateNewFoldersButton()
		{
			if (m_doneInitializing)
			{
				bool isEnabled = false;
				// A selected destination enables New Folder only when the set is not versioned.
				if (m_destination != null &&
					!m_setData.Versioned)
				{
					isEnabled = true;
				}
				btnNewFolder.Enabled = isEnabled;
			}
		}

		// Indicates that the dialog has loaded
		private void DoneLoadingNotifier()
		{
			raise_DoneLoading ();
		}

		// Center the window over it's owner
		private void PositionWindow()
		{
			// The window is offset from the owner's corner rather than truly centred. An owner at
			// (100, 200) places this window at (150, 250).
			if (this.Owner != null)
			{
				this.StartPosition = FormStartPosition.Manual;
				Point ownerLocation = this.Owner.Location;
				Point myLocation = ownerLocation;
				myLocation.Offset(50, 50);
				this.Location = myLocation;
			}
			else
			{
				this.StartPosition = FormStartPosition.CenterScreen;
			}
		}

		// Load localized strings
		private void InitializeUI()
		{
			// Fills the labels and buttons from resource keys. It also reloads m_defaultDestText,
			// which the second constructor never sets.
			TALDARENStringLoader loader = TALDARENStringLoader.GetInstance();
			m_defaultDestText = loader.GetString("CCBW0004");
			lblSourceInfo.Text =  loader.GetString("CCSW0038");
			lblDestInfo.Text = loader.GetString("CCSW0039");
			lblBackupType.Text = loader.GetString("CCSW0036");
			lblBackupDest.Text = loader.GetString("CCSW0037");
			lblBackupOptions.Text = loader.GetString("DUPB0088");
			label1.Text = loader.GetString ("DUPB0312");
			label2.Text = loader.GetString ("DUPB0313");

			btnCancel.Text = loader.GetString("BUTN0008");
			btnOK.Text = loader.GetString("BUTN0016");
			btnHelp.Text = loader.GetString("DUPB0101");
			btnNewFolder.Text = loader.GetString("BUTN0044");


			// Set the tree viewers to use the shared system image list
			SystemImageListAccess imageListAccess = SystemImageListAccess.GetInstance();
			// Both trees share the system image list, so node image indexes refer to system icons.
			imageListAccess.SetImageListForTreeView(sourceTreeView);
			imageListAccess.SetImageListForTreeView(destTreeView);
		}

		private void ChooseSourceAndDestDialog_Load(object sender, System.EventArgs e) {
			// Load localized strings
			InitializeUI();

			// Center the window over it's owner
			PositionWindow();

			// Setup custom paint method for backup destination
			backupDestField.Paint += 
				new PaintEventHandler(this.DrawBackupDestField);

			// Setup the type, options, destination fields
			if(m_destination != null)
			{
				// The field's custom painter reads m_backupDestDisplayText, so it must be set
				// before the first paint.
				m_backupDestDisplayText = m_destination;
				toolTipManager.SetToolTip(backupDestField, m_destination);
			}
			else
			{
				m_backupDestDisplayText = m_defaultDestText;
				toolTipManager.RemoveAll();
			}

			// Show the FSTree debug browser if needed
			if (m_debugBrowser != null)
			{
				m_debugBrowser.Show();
			}

			// Complete UI initialization in the background.  These commands are queued
			// for concurrent invocation.

			// Begin async enumeration
			m_iniQueue.Enqueue(new InitializationDelegate(this.StartAsyncInitialization));

			// Initialize  the selected source graph
			m_iniQueue.Enqueue(new InitializationDelegate(this.InitializeSelectionModel));

			// Load the source tree
			m_iniQueue.Enqueue(new InitializationDelegate(this.InitSourceTree));


			// The queued steps run in FIFO order. StartAsyncInitialization has to come first
			// because InitSourceTree reads m_sourceEnum. The budget counts from construction: if
			// Load starts 0.5 s after the constructor, steps are pumped for about 1.5 s. If two
			// seconds have already passed, none are pumped here; what is left is drained after.
			TimeSpan initTimeout = new TimeSpan(0, 0, 2);
			DateTime t = DateTime.Now;
			TimeSpan loadTime = t - this.m_start;
			if (loadTime < initTimeout)
			{
        // Each pass posts at most one step and lets DoEvents run it, so steps never overlap. Once
        // the queue is empty the loop just pumps messages until the deadline.
        do
        {	
	        if (m_iniQueue.Count > 0)
	        {
		        InitializationDelegate initStep = 
			        (InitializationDelegate) m_iniQueue.Dequeue();
		        BeginInvoke(initStep);
	        }
          Application.DoEvents ();
	        DateTime n = DateTime.Now;
	        loadTime = n - this.m_start;
        } while (loadTime < initTimeout);
			}

			// Run any steps still queued so the chain reaches CompleteInitialization
			CompleteQueuedItems();

			// Notifier to update UI for completion
			NotifierDelegate notifier = new NotifierDelegate(this.DoneLoadingNotifier);
			// Posted after the steps already sent. It does not wait for steps still left in
			// m_iniQueue.
			BeginInvoke(notifier);
		}

		private void StartAsyncInitialization()
		{
			// The enumerators come from the factories. The trees consume them one node per queued
			// step.
			m_sourceEnum = m_sourceFactory.GetRootLevelEnumerator();
			m_destEnum = m_destFactory.GetRootLevelEnumerator();
		}

		private void InitializeSelectionModel()
		{
			// Exclusions are applied only when initial sources were given.
			if (m_initialSources != null)
			{
				m_selectionModel.InitSelectionTable(m_initialSources);
				if (m_initialExclusions != null)
				{
					m_selectionModel.InitExclusionTable(m_initialExclusions);
				}
			}
		}

		private void InitSourceTree()
		{
			// One root is added per call, and the call requeues itself. This spreads the load
			// across separate messages. When the roots run out it hands over to InitDestTree.
			if (m_sourceEnum.MoveNext())
			{
				FSTreeNode child = (FSTreeNode) m_sourceEnum.Current;
				if (child != null)
				{
					this.sourceTreeView.Nodes.Add(child);
					// The root's children are loaded at once, and the root is reported to the
					// selection model as visible.
					m_sourceFactory.LoadChildren(child, true);
					m_selectionModel.ItemBecameVisible(child);
				}
				InitializationDelegate loadDelegate = 
					new InitializationDelegate(this.InitSourceTree);
				m_iniQueue.Enqueue(loadDelegate);
			}
			else
			{
				InitializationDelegate loadDelegate =
					new InitializationDelegate(this.InitDestTree);
				m_iniQueue.Enqueue(loadDelegate);
			}
		}

		private void InitDestTree()
		{
			// Same one-root-per-step pattern as the source tree. When this one runs out it queues
			// CompleteInitialization.
			if (m_destEnum.MoveNext())
			{
				FSTreeNode child = (FSTreeNode) m_destEnum.Current;
				if (child != null)
				{
					this.destTreeView.Nodes.Add(child);
					m_destFactory.LoadChildren(child, false);
				}
				InitializationDelegate loadDelegate = 
					new InitializationDelegate(this.InitDestTree);
				m_iniQueue.Enqueue(loadDelegate);
			}
			else
			{
				InitializationDelegate loadDelegate =
					new InitializationDelegate(this.CompleteInitialization);
				m_iniQueue.Enqueue(loadDelegate);
			}
		}

		private void CompleteInitialization()
		{
			// Complete initialization
			if (m_destination != null)
			{
				// Selecting the node raises AfterSelect, which updates m_destination and the
				// display text. The button updates there do nothing because m_doneInitializing is
				// still false, so they are repeated below.
				FSTreeNode destNode = m_destFactory.LoadNodeWithPath(m_destination);
				if (destNode != null)
				{
					this.destTreeView.SelectedNode = destNode;
					destNode.EnsureVisible();
				}
			}
			// Set before the two updates so they actually change the buttons.
			m_doneInitializing = true;
			UpdateOKButton();
			UpdateNewFoldersButton();
			Cursor = Cursors.Default;
		}

		// Custom paint method for the backup destination field
		// The text is printed elsewhere so path strings are handled
		// specially when they don't fit
		private void DrawBackupDestField(object sender,
			PaintEventArgs e)
		{
			// Get the paint canvas
			Graphics graphics = e.Graphics;

			// Get the bounding rectangle of the field
			System.Drawing.Size clientSize = backupDestField.ClientSize;
			// The text is drawn over the whole client area of the label.
			System.Drawing.Size windowSize = clientSize;
			System.Drawing.Font labelFont = backupDestField.Font;
			Brush defaultTextColor = SystemBrushes.ControlText;

			// Setup the rectangle used to draw the label
			RectangleF textArea = new RectangleF(0, 0,
				windowSize.Width, windowSize.Height);

			// Setup the formatter
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center;
			// EllipsisPath shortens the middle of a long path and keeps its end visible. NoWrap
			// keeps it on one line.
			format.Trimming = StringTrimming.EllipsisPath;
			format.FormatFlags |= StringFormatFlags.NoWrap;

			// Draw the label text
			graphics.DrawString(this.m_backupDestDisplayText, labelFont,
				defaultTextColor, textArea, format);
			format.Dispose();
		}

		// Initializes subordinate treenodes when expanding.  
		// This is probably _not_ necessary for WinNT/2000, but
		// is done as a belt+suspenders approach.
		private void sourceTreeView_BeforeExpand(object sender,
			System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// The wait cursor set here is reset to the default at the end of the AfterExpand
			// handler.
			Cursor = Cursors.WaitCursor;
			FSTreeNode treeNode = e.Node as FSTreeNode;
			if (treeNode != null)
			{
				// A node still holding its placeholder child gets its real children loaded on the
				// first expand.
				if (treeNode.HasDummy())
				{
					treeNode.ClearDummy();
					m_sourceFactory.LoadChildren(treeNode, true);
				}
			}
		}

		// Finishes work that <i>must</i> be done after expanding is complete.
		// This method signals the selection model that an expansion has 
		// finished.
		private void sourceTreeView_AfterExpand(object sender,
			System.Windows.Forms.TreeViewEventArgs e)
		{
			// Loads the next level under every newly shown child and reports each child to the
			// selection model. If a pass over 20 children takes 2.5 s, DoEvents runs about twice
			// along the way.
			Application.DoEvents ();
			IEnumerator childEnum = e.Node.Nodes.GetEnumerator();
			DateTime startTime = DateTime.Now;
			TimeSpan timeOut = new TimeSpan(0, 0, 1);  // 1 second

			if (childEnum.MoveNext())
			{
				do
				{
					FSTreeNode child = childEnum.Current as FSTreeNode;
					if (child != null)
					{
						DateTime m = DateTime.Now;
						TimeSpan l = m - startTime;
						if (l > timeOut)
						{
							Application.DoEvents();
							DateTime n = DateTime.Now;
							startTime = n;
						}
						m_sourceFactory.LoadChildren(child, true);
						m_selectionModel.ItemBecameVisible(child);
					}
				} while (childEnum.MoveNext());
			}

			Application.DoEvents ();
			// Called only after all children are loaded and reported visible.
			m_selectionModel.ItemExpanded((FSTreeNode)e.Node);
			Cursor = Cursors.Default;
		}

		// Initializes subordinate treenodes when expanding.  
		// This is probably _not_ necessary for WinNT/2000, but
		// is done as a belt+suspenders approach.
		private void destTreeView_BeforeExpand(object sender,
			System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			Cursor = Cursors.WaitCursor;
			FSTreeNode treeNode = e.Node as FSTreeNode;
			if (treeNode != null)
			{
				if (treeNode.HasDummy())
				{
					treeNode.ClearDummy();
					m_destFactory.LoadChildren(treeNode, false);
				}
			}
		}

		// Finishes work that <i>must</i> be done after expanding is complete.
		private void destTreeView_AfterExpand(object sender,
			System.Windows.Forms.TreeViewEventArgs e)
		{
			// Loads the next level under each visible child, as the source tree does, but without
			// the timed message pumping.
			IEnumerator childEnum = e.Node.Nodes.GetEnumerator();
			if (childEnum.MoveNext())
			{
				do
				{
					FSTreeNode child = childEnum.Current as FSTreeNode;
					if (child != null)
					{
						m_destFactory.LoadChildren(child, false);
					}
				} while (childEnum.MoveNext());
			}
			Cursor = Cursors.Default;
		}

		// The method that we use to know what the user chose for his/her
		// destination node
		private void destTreeView_AfterSelect(object sender,
			System.Windows.Forms.TreeViewEventArgs e)
		{
			// A node without a usable path clears the destination, which disables OK and New
			// Folder.
			FSTreeNode node = e.Node as FSTreeNode;
			if (node != null
				&& node.GetFilePath() != null
				&& node.GetFilePath().Length > 0)
			{
				m_destination = node.GetFilePath();
				m_backupDestDisplayText = m_destination;
				toolTipManager.SetToolTip(backupDestField, m_destination);
			}
			else
			{
				m_destination = null;
				m_backupDestDisplayText = m_defaultDestText;
				toolTipManager.RemoveAll();
			}

			// Forces DrawBackupDestField to repaint with the new text.
			backupDestField.Invalidate();
			UpdateOKButton();
			UpdateNewFoldersButton();
		}

		// Called when the user chooses the OK button.  This records the
		// user's choices
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// A fresh collection is filled from the selection model. If the destination is listed
			// exactly as a source, it is removed. For example, sources {C:\Data, D:\Backup} with
			// destination D:\Backup give {C:\Data}.
			m_chosenSources = new StringCollection();
			m_selectionModel.GetSourcePaths(m_chosenSources);
			// The destination itself is removed from the sources
			if (m_chosenSources.Contains(m_destination)) {
				m_chosenSources.Remove(m_destination);
			}
			m_chosenExclusions = new StringCollection();
			m_selectionModel.GetExclusionPaths(m_chosenExclusions);
		}

		// Called when the user chooses the Cancel button
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// After Cancel both accessors return null, even if OK was clicked earlier in the same
			// dialog's lifetime.
			m_chosenSources = null;
			m_chosenExclusions = null;
		}

		// Make sure the debug CheckBoxTree closes when this dialog closes
		private void ChooseSourceAndDestDialog_Closing(object sender,
			System.ComponentModel.CancelEventArgs e) {
			_controlfp(0x9001F, 0xFFFFF);
			
			// Only closes the browser if one was created.
			if (m_debugBrowser != null)
			{
				m_debugBrowser.Close();
			}
		}

		// A click on a source checkbox goes to the selection model, which checks or unchecks the
		// node's relatives to match and keeps the selected and excluded paths. A node that cannot
		// be backed up (the network, a computer: no share) stays unchecked, and the user is told
		// when it was his click. The OK button follows whether anything is selected.
		private void sourceTreeView_AfterCheck(object sender,
			System.Windows.Forms.TreeViewEventArgs e)
		{
			FSTreeNode node = e.Node as FSTreeNode;
			if (node != null)
			{
				FSTreeNode.Err err = m_selectionModel.ItemCheckboxClicked(node);
				if (err == FSTreeNode.Err.NotANetworkShare && e.Action != TreeViewAction.Unknown)
				{
					TALDARENStringLoader loader = TALDARENStringLoader.GetInstance();
					MessageBox.Show(loader.GetString("CCBW0011"), loader.GetString("BAPP0002"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			UpdateOKButton();
		}

		// Makes a new folder in the selected destination folder ("New Folder", or "New Folder (2)"
		// and so on if that name is taken), shows it in the destination tree and selects it as the
		// destination.
		private void btnNewFolder_Click(object sender, System.EventArgs e)
		{
			FSTreeNode parent = destTreeView.SelectedNode as FSTreeNode;
			if (parent == null || m_destination == null)
			{
				return;
			}

			string baseName = TALDARENStringLoader.GetInstance().GetString("CCSW0066");
			string parentPath = m_destination.EndsWith("\\") ? m_destination : m_destination + "\\";
			string newPath = parentPath + baseName;
			for (int n = 2; System.IO.Directory.Exists(newPath); n++)
			{
				newPath = string.Format("{0}{1} ({2})", parentPath, baseName, n);
			}

			try
			{
				System.IO.Directory.CreateDirectory(newPath);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, TALDARENStringLoader.GetInstance().GetString("CCSW0068"),
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			m_destFactory.RefreshNode(parent, false, false);
			parent.Expand();
			FSTreeNode newNode = m_destFactory.LoadNodeWithPathOnTree(parent, newPath + "\\");
			if (newNode != null)
			{
				destTreeView.SelectedNode = newNode;
				newNode.EnsureVisible();
			}
		}

		// Help button click event handler
		private void btnHelp_Click(object sender, System.EventArgs e)
		{

		}

		//
		// Event:
		// DoneLoading
		//
		public event DoneLoadingDelegate DoneLoading 
		{
			// Synchronized accessors lock on this instance while combining or removing handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				ui += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				ui -= value;
			}
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_DoneLoading()
		{
			// Takes the same lock as the accessors, so handlers cannot change mid-raise. Nothing
			// is raised if no handler is attached.
			if (ui != null) ui();
		}
	}
}
