/*
 * A user control for choosing what to back up and where to put it. Source folders are picked with
 * checkboxes in one tree, and an FSTreeSelectionModel keeps the chosen and excluded paths. A
 * single destination folder is picked in a second tree. Setup runs as a FIFO queue of
 * InitializationDelegate steps: Load queues the enumerator, selection-model and source-tree steps.
 * Each tree step adds one root node and queues the next step, so the work goes source roots, then
 * destination roots, then CompleteInitialization. The queue only runs when CompleteQueuedItems
 * drains it, and the control reports changes to its owning dialog through the events.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using GalmeNia;
using TALDARENControls;

namespace MelroTix
{
	public partial class BackupItemEditor : System.Windows.Forms.UserControl
	{
		public delegate void DoneLoadingDelegate(BackupItemEditor editor);
		public delegate void DeleteItemDelegate();
		public delegate void SelectionStateChangedDelegate();
		public delegate void NewFolderCreatedDelegate(BackupItemEditor editor,string pathToRefresh);
		/// <summary>
		/// nUpdate is 1 or 0 from the destination device's auto-launch flag. It is also 0 when no
		/// destination is checked, and -1 when the drive matches no device or the device does not
		/// qualify (see UpdateAutoLaunchStatus).
		/// </summary>
		public delegate void AutoLaunchChangedDelegate(int nUpdate);
		public delegate void TreeResizedDelegate(bool bExpand);

		/// <summary>
		/// The events are raised only through the null-checked On... helpers at the end of the
		/// class.
		/// </summary>
		public event DoneLoadingDelegate			DoneLoading;
		public event DeleteItemDelegate				DeleteItem;
		public event SelectionStateChangedDelegate	SelectionStateChanged;
		public event NewFolderCreatedDelegate		NewFolderCreated;
		public event AutoLaunchChangedDelegate		AutoLaunchChanged;
		public event TreeResizedDelegate			TreeResized;

		private delegate void NotifierDelegate();
		private delegate void InitializationDelegate();

		/// <summary>
		/// This is the first character of the destination path cast to sbyte, or 0 while no
		/// destination is checked.
		/// </summary>
		private sbyte m_chDestDrive;
		private System.Windows.Forms.ToolTip m_ttWhat;
		private System.Windows.Forms.ToolTip m_ttWhere;

		/// <summary>
		/// This is set only at the end of CompleteInitialization, and ContainsValidSelections
		/// reports nothing valid before then.
		/// </summary>
		private bool m_doneInitializing = false;
		private bool m_versioned = false;
		private bool m_wantNetwork = false;
		/// <summary>
		/// This is set by EnableBrowser(false). While it is set, user clicks on either tree's
		/// checkboxes are refused and the context menu items are disabled.
		/// </summary>
		private bool m_bBlockTrees = false;
		/// <summary>
		/// This is a re-entrancy guard. destTreeView_AfterCheck changes Checked on other nodes,
		/// which raises BeforeCheck and AfterCheck again; while the flag is set, those nested calls
		/// do nothing.
		/// </summary>
		private bool m_checkEventHandled = false;
		/// <summary>
		/// This is true when the editor started with no destination. RefreshSourceAndDestNodes then
		/// clears the destination again, so the default checks are reapplied.
		/// </summary>
		private bool m_adding = false;
		private bool m_bTreeExpanded = false;

		/// <summary>
		/// This is the node whose check set the current destination. It and all of its ancestors
		/// are shown checked.
		/// </summary>
		private System.Windows.Forms.TreeNode m_destSelectedNode = null;

		private FSTreeNodeFactory m_destFactory;
		private FSTreeNodeFactory m_sourceFactory;
		private FSTreeSelectionModel m_selectionModel;

		/// <summary>
		/// Both enumerators are created by StartAsyncInitialization and consumed one root node per
		/// InitSourceTree or InitDestTree step.
		/// </summary>
		private IEnumerator m_destEnum = null;
		private IEnumerator m_sourceEnum = null;

		private Queue m_iniQueue;

		private string m_destination;
		private System.Collections.Specialized.StringCollection m_initialExclusions;
		private System.Collections.Specialized.StringCollection m_initialSources;
		/// <summary>
		/// Each InitEditor call adds one to this count, which is shared by all editors, and
		/// OnDialogClosed resets it to zero.
		/// </summary>
		private static int s_editorsInUse = 0;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Label lblWhereText;
		private System.Windows.Forms.Label lblWhatText;
		private System.Windows.Forms.TreeView destTreeView;
		private System.Windows.Forms.TreeView sourceTreeView;
		private System.Windows.Forms.ContextMenuStrip contextMenu;
		private System.Windows.Forms.ToolStripMenuItem menuNewFolder;
		private System.Windows.Forms.Label lblWhat;
		private System.Windows.Forms.Label lblWhere;
		private System.Windows.Forms.Label lblExpand;
		private System.Windows.Forms.ToolStripMenuItem menuRenameFolder;

		public BackupItemEditor(StringCollection sourcesToEdit,StringCollection exclusionsToEdit,string destinationToEdit,bool versioned)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			InitEditor(sourcesToEdit,exclusionsToEdit,destinationToEdit,versioned);
		}

		public BackupItemEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			InitEditor(null,null,null,false);
            m_bTreeExpanded = false;
        }

		/// <summary>
		/// Resets all editing state, the queue, both factories and the selection model. It does not
		/// touch the tree views; they are filled later by the queued steps.
		/// </summary>
		public void InitEditor(StringCollection sourcesToEdit,
			StringCollection exclusionsToEdit,string destinationToEdit,
			bool versioned)
		{
			s_editorsInUse += 1;
			this.Cursor		= Cursors.WaitCursor;
			m_initialSources = sourcesToEdit;
			m_initialExclusions = exclusionsToEdit;
			m_destination = destinationToEdit;
			m_versioned = versioned;
			m_doneInitializing = false;
			m_iniQueue = new Queue();
			m_sourceEnum = null;
			m_destEnum = null;

			m_wantNetwork = false;
			// When bit 8192 of nAppLevel is set, network locations are offered in both trees.
			if ((CMainClass.GetInstance().nAppLevel & 8192) != 0)
				m_wantNetwork = true;

			m_sourceFactory = new FSTreeNodeFactory(true,true,true,m_wantNetwork);
			//Don't show the files (or version subdirectories) on the destination drive.
			m_destFactory   = new FSTreeNodeFactory(false,false,true,m_wantNetwork);
			// The selection model is built over the source factory only. Destination checks are
			// handled by destTreeView_AfterCheck instead.
			m_selectionModel = new FSTreeSelectionModel(m_sourceFactory);

			m_adding = (m_destination == null) ? true : false;
		}

		/// <summary>
		/// Returns null and leaves both collections untouched unless ContainsValidSelections holds.
		/// Otherwise it appends to the caller's non-null collections and drops a source that equals
		/// the destination string exactly. For example, if the destination "D:\Bak\" was also
		/// checked as a source it is removed, but "D:\Bak\Sub\" stays.
		/// </summary>
		public string GetSelections(StringCollection sources,StringCollection exclusions)
		{
			string destination = null;

			if (ContainsValidSelections())
			{
				destination = m_destination;
				m_selectionModel.GetSourcePaths(sources);
				if (sources.Contains(destination))
					sources.Remove(destination);

				m_selectionModel.GetExclusionPaths(exclusions);
			}

			return destination;
		}

		public void OnUpdateDestinationTree(string pathToRefresh)
		{
			// If the path cannot be found in the destination tree, nothing is refreshed.
			FSTreeNode node = m_destFactory.LoadNodeWithPath(pathToRefresh);
			if (node != null)
			{
				m_destFactory.RefreshNode(node,false,false);
			}
		}

		/// <summary>
		/// All queued work must be finished before selecting an item in the destination tree.
		/// This method is public so that owning dialogues can call it.
		/// </summary>
		public void CompleteQueuedItems()
		{
			// BeginInvoke posts the step, and DoEvents lets it run. The tree steps queue their own
			// successor, so Count stays above zero until CompleteInitialization, which queues
			// nothing. For example, with 3 source roots and 2 destination roots the loop runs 10
			// steps: 2 setup steps, 4 InitSourceTree calls, 3 InitDestTree calls and
			// CompleteInitialization.
			while (m_iniQueue.Count != 0)
			{
				InitializationDelegate idel = (InitializationDelegate)m_iniQueue.Dequeue();
				this.BeginInvoke(idel);
				Application.DoEvents();
			}
		}

		public bool ContainsValidSelections()
		{
			bool result = false;

			// A valid selection needs three things: setup must be finished, at least one source
			// must be selected, and the destination must be non-empty.
			if (m_doneInitializing && m_selectionModel.HasSelection())
			{
				string destination = m_destination;
				if (destination != null && (destination.Length > 0))
					result = true;
			}

			return result;
		}

        public static void OnDialogClosed()
        {
            // Resets the shared count for every editor at once, not just one.
            s_editorsInUse = 0;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupItemEditor));
            this.panel1 = new System.Windows.Forms.Panel();
            this.sourceTreeView = new System.Windows.Forms.TreeView();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.destTreeView = new System.Windows.Forms.TreeView();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuNewFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.menuRenameFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.lblWhatText = new System.Windows.Forms.Label();
            this.lblWhereText = new System.Windows.Forms.Label();
            this.lblWhat = new System.Windows.Forms.Label();
            this.lblWhere = new System.Windows.Forms.Label();
            this.lblExpand = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.sourceTreeView);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.destTreeView);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // sourceTreeView
            // 
            this.sourceTreeView.CheckBoxes = true;
            resources.ApplyResources(this.sourceTreeView, "sourceTreeView");
            this.sourceTreeView.Name = "sourceTreeView";
            this.sourceTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.sourceTreeView_AfterCheck);
            this.sourceTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.sourceTreeView_BeforeExpand);
            this.sourceTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.sourceTreeView_BeforeCheck);
            this.sourceTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.sourceTreeView_AfterExpand);
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // destTreeView
            // 
            this.destTreeView.BackColor = System.Drawing.SystemColors.Window;
            this.destTreeView.CheckBoxes = true;
            this.destTreeView.ContextMenuStrip = this.contextMenu;
            resources.ApplyResources(this.destTreeView, "destTreeView");
            this.destTreeView.FullRowSelect = true;
            this.destTreeView.HideSelection = false;
            this.destTreeView.Name = "destTreeView";
            this.destTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.destTreeView_AfterCheck);
            this.destTreeView.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.destTreeView_AfterLabelEdit);
            this.destTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.destTreeView_BeforeExpand);
            this.destTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.destTreeView_NodeMouseClick);
            this.destTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.destTreeView_BeforeCheck);
            this.destTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.destTreeView_AfterExpand);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuNewFolder,
            this.menuRenameFolder});
            this.contextMenu.Name = "contextMenu";
            resources.ApplyResources(this.contextMenu, "contextMenu");
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpen);
            // 
            // menuNewFolder
            // 
            this.menuNewFolder.Name = "menuNewFolder";
            resources.ApplyResources(this.menuNewFolder, "menuNewFolder");
            this.menuNewFolder.Click += new System.EventHandler(this.OnNewFolder);
            // 
            // menuRenameFolder
            // 
            this.menuRenameFolder.Name = "menuRenameFolder";
            resources.ApplyResources(this.menuRenameFolder, "menuRenameFolder");
            this.menuRenameFolder.Click += new System.EventHandler(this.OnRenameFolder);
            // 
            // lblWhatText
            // 
            this.lblWhatText.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblWhatText, "lblWhatText");
            this.lblWhatText.ForeColor = System.Drawing.Color.Navy;
            this.lblWhatText.Name = "lblWhatText";
            // 
            // lblWhereText
            // 
            this.lblWhereText.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblWhereText, "lblWhereText");
            this.lblWhereText.ForeColor = System.Drawing.Color.Navy;
            this.lblWhereText.Name = "lblWhereText";
            // 
            // lblWhat
            // 
            this.lblWhat.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblWhat, "lblWhat");
            this.lblWhat.ForeColor = System.Drawing.Color.White;
            this.lblWhat.Name = "lblWhat";
            // 
            // lblWhere
            // 
            this.lblWhere.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblWhere, "lblWhere");
            this.lblWhere.ForeColor = System.Drawing.Color.White;
            this.lblWhere.Name = "lblWhere";
            // 
            // lblExpand
            // 
            resources.ApplyResources(this.lblExpand, "lblExpand");
            this.lblExpand.ForeColor = System.Drawing.Color.White;
            this.lblExpand.Name = "lblExpand";
            this.lblExpand.Click += new System.EventHandler(this.lblExpand_Click);
            // 
            // BackupItemEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(242)))), ((int)(((byte)(255)))));
            this.Controls.Add(this.lblExpand);
            this.Controls.Add(this.lblWhere);
            this.Controls.Add(this.lblWhat);
            this.Controls.Add(this.lblWhereText);
            this.Controls.Add(this.lblWhatText);
            this.Controls.Add(this.panel1);
            this.ForeColor = System.Drawing.Color.Transparent;
            this.Name = "BackupItemEditor";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.BackupItemEditor_Load);
            this.panel1.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Posted from Load, so it runs after Load returns. It does not wait for the initialization
		/// queue.
		/// </summary>
		private void DoneLoadingNotifier()
		{
			OnDoneLoading(this);
			SetFocusDestinationDrive();
		}

		private void BackupItemEditor_Load(object sender, System.EventArgs e)
		{
			ResourceLoader resManager = ResourceLoader.GetInstance();

			this.Scale(resManager.GetScalingFactor());

			lblExpand.Image = resManager.LoadBitmap("BounceBack.BBControlCenter.Dialog.Expand");
			lblWhat.Image = resManager.LoadBitmap("BounceBack.BBControlCenter.BlankOval1");
			lblWhat.Text = "  " + resManager.LoadString("CCSW0059");
			lblWhatText.Text = resManager.LoadString("CCSW0060");
			lblWhere.Image = resManager.LoadBitmap("BounceBack.BBControlCenter.BlankOval2");
			lblWhere.Text = "   " + resManager.LoadString("CCSW0061");
			lblWhereText.Text = resManager.LoadString("CCSW0062");

			menuNewFolder.Text = resManager.LoadString("CCSW0066");
			menuRenameFolder.Text = resManager.LoadString("CCSW0067");

			m_ttWhat = new ToolTip();
			m_ttWhat.ShowAlways = true;
			m_ttWhat.SetToolTip(lblWhat,resManager.LoadString("CCSW0084"));

			m_ttWhere = new ToolTip();
			m_ttWhere.ShowAlways = true;
			m_ttWhere.SetToolTip(lblWhere,resManager.LoadString("CCSW0085"));

			SystemImageListAccess imageManager = SystemImageListAccess.GetInstance();
			// Both trees use the system image list, so icon indexes such as the one in OnNewFolder
			// resolve in either tree.
			imageManager.SetImageListForTreeView(this.sourceTreeView);
			imageManager.SetImageListForTreeView(this.destTreeView);

			// These steps are only queued here; nothing runs until CompleteQueuedItems. The order
			// matters: the enumerators must exist before InitSourceTree, and the selection tables
			// are filled before ItemBecameVisible is first called for a source node.
			InitializationDelegate sourcesDelegate = new InitializationDelegate(StartAsyncInitialization);
			m_iniQueue.Enqueue(sourcesDelegate);
		
			InitializationDelegate selectionModelDelegate = new InitializationDelegate(InitializeSelectionModel);
			m_iniQueue.Enqueue(selectionModelDelegate);

			InitializationDelegate sourcesLoadDelegate = new InitializationDelegate(InitSourceTree);
			m_iniQueue.Enqueue(sourcesLoadDelegate);

			NotifierDelegate nextStepEvent = new NotifierDelegate(DoneLoadingNotifier);
			this.BeginInvoke(nextStepEvent);
		}

		private void StartAsyncInitialization()
		{
			// Only the enumerators are obtained here. The nodes are added later, one per queued
			// step.
			m_sourceEnum = m_sourceFactory.GetRootLevelEnumerator();
			m_destEnum = m_destFactory.GetRootLevelEnumerator();
		}

		private void InitializeSelectionModel()
		{
			// Exclusions are applied only when initial sources were also given.
			StringCollection sources = m_initialSources;
			if (sources != null)
			{
				m_selectionModel.InitSelectionTable(sources);
				StringCollection exclusions = m_initialExclusions;
				if (exclusions != null)
					m_selectionModel.InitExclusionTable(exclusions);
			}
		}

		/// <summary>
		/// Adds one source root per call. A root with a path has its children loaded now. A root
		/// without a path gets a dummy child, so it shows an expand glyph and
		/// sourceTreeView_BeforeExpand loads it later. A null node still queues the next step.
		/// </summary>
		private void InitSourceTree()
		{
			if (m_sourceEnum.MoveNext())
			{
				FSTreeNode node = (FSTreeNode)m_sourceEnum.Current;
				if (node != null)
				{
					sourceTreeView.Nodes.Add(node);
					if (node.GetFilePath().Length > 0)
						m_sourceFactory.LoadChildren(node,true,true);
					else
						node.AddDummy();
					m_selectionModel.ItemBecameVisible(node);
				}
				InitializationDelegate loadAfter = new InitializationDelegate(InitSourceTree);
				m_iniQueue.Enqueue(loadAfter);
			}
			else
			{
				InitializationDelegate after2 = new InitializationDelegate(InitDestTree);
				m_iniQueue.Enqueue(after2);
			}
		}

		/// <summary>
		/// Works the same way for the destination tree, but without ItemBecameVisible, because
		/// destination nodes are not part of the selection model.
		/// </summary>
		private void InitDestTree()
		{
			if (m_destEnum.MoveNext())
			{
				FSTreeNode node = (FSTreeNode)m_destEnum.Current;
				if (node != null)
				{
					destTreeView.Nodes.Add(node);
					if (node.GetFilePath().Length > 0)
						m_destFactory.LoadChildren(node,false,false);
					else
						node.AddDummy();
				}
				InitializationDelegate loadAfter = new InitializationDelegate(InitDestTree);
				m_iniQueue.Enqueue(loadAfter);
			}
			else
			{
				InitializationDelegate after2 = new InitializationDelegate(CompleteInitialization);
				m_iniQueue.Enqueue(after2);
			}
		}

		/// <summary>
		/// The flag makes the setup part run once per initialization, but the cursor is reset on
		/// every call.
		/// </summary>
		private void CompleteInitialization()
		{
			if (!m_doneInitializing)
			{
				// In adding mode the first source root starts checked. When bit 16 or 32 of nMajor
				// is set, roots 1 to 3 are checked too. These checks arrive with
				// TreeViewAction.Unknown, so no message box appears.
				if (m_destination == null && sourceTreeView.Nodes.Count > 0)
				{
					//When adding start with the first source folder checked.
					sourceTreeView.Nodes[0].Checked = true;

					//Check these starting folders if not a BB2010 folder.
					if ( ((CMainClass.GetInstance().nMajor & 16) != 0) || 
						     ((CMainClass.GetInstance().nMajor & 32) != 0)
						 )
					{
						sourceTreeView.Nodes[1].Checked = true;
						sourceTreeView.Nodes[2].Checked = true;
						sourceTreeView.Nodes[3].Checked = true;
					}
				}

				string destination = m_destination;
				if (destination != null)
				{
					//Search within enough nodes to get to the selected destination.
					FSTreeNode node = m_destFactory.LoadNodeWithPath(destination);
					if (node == null)
					{
						//This can happen if the drive becomes un-selectable after a configuration is loaded
						//or if a dialog was canceled leaving an existing item in a different state.
						//Add the object here so the user has a chance to select another destination.
						node = m_destFactory.CreateVirtualNodeFromPath(m_destination);
						if (node != null)
						{
							destTreeView.Nodes.Add(node);
							while (node.LastNode != null)
							{
								node = (FSTreeNode) node.LastNode;
							}
						}
					}
					if (node != null)
					{
						// Checking the node raises destTreeView_AfterCheck. That handler checks
						// the node's ancestors and recomputes m_destination and the drive letter.
						node.Checked = true;
						destTreeView.SelectedNode = node;
						node.EnsureVisible();
					}
				}
				m_doneInitializing = true;
			}

			this.Cursor	= Cursors.Default;
		}

		/// <summary>
		/// Children are loaded only on the first expansion, while the dummy child is still present.
		/// When the node turns out empty there is nothing to expand, so the cursor is reset here.
		/// </summary>
		private void sourceTreeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			this.Cursor	= Cursors.WaitCursor;
			FSTreeNode node = e.Node as FSTreeNode;
			if (node != null)
			{
				if (node.HasDummy())
					m_sourceFactory.LoadChildren(node,true,true);

				if (node.Nodes.Count == 0)
					this.Cursor	= Cursors.Default;
			}
		}

		private void sourceTreeView_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// DoEvents keeps the window responsive. Inside the loop it runs at most once per
			// second while the children are passed to the selection model.
			Application.DoEvents();
			IEnumerator childEnum;
			FSTreeNode child;
			DateTime lastDoEventsTime = DateTime.Now;
			TimeSpan doEventsTimeout = new TimeSpan(0,0,1);

			childEnum = e.Node.Nodes.GetEnumerator();
			if (childEnum.MoveNext())
			{
				do
				{
					child = childEnum.Current as FSTreeNode;
					if (child != null)
					{
						//For performance reasons -- from the check time.
						if (DateTime.Now - lastDoEventsTime > doEventsTimeout)
						{
							Application.DoEvents();
							lastDoEventsTime = DateTime.Now;
						}
						//Part of an ugly hack to handle the checking of folders that are partially checked
						m_selectionModel.ItemBecameVisible(child);
					}
				} while (childEnum.MoveNext());
			}
			Application.DoEvents();

			m_selectionModel.ItemExpanded((FSTreeNode)e.Node);	//Another ugly hack

			this.Cursor	= Cursors.Default;
		}

		/// <summary>
		/// Destination children load lazily in the same way as source children, with the factory's
		/// false flags.
		/// </summary>
		private void destTreeView_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			this.Cursor	= Cursors.WaitCursor;
			FSTreeNode node = e.Node as FSTreeNode;
			if (node != null)
			{
				if (node.HasDummy())
					m_destFactory.LoadChildren(node,false,false);

				if (node.Nodes.Count == 0)
					this.Cursor	= Cursors.Default;
			}
		}

		private void destTreeView_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			this.Cursor	= Cursors.Default;
		}

		/// <summary>
		/// Nested changes made by AfterCheck skip this handler. While the trees are blocked, only
		/// user clicks are refused; code-driven checks still pass. A node with an empty path can
		/// never be checked.
		/// </summary>
		private void destTreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			if (!m_checkEventHandled)
			{
				if ((m_bBlockTrees)&& (e.Action != TreeViewAction.Unknown))
				{
					e.Cancel=true;
					ResourceLoader resManager = ResourceLoader.GetInstance();
					MessageBox.Show(resManager.LoadString("CCSW0089"),resManager.LoadUntranslatedString("BAPP0001"),MessageBoxButtons.OK,MessageBoxIcon.Hand);		
					destTreeView.Focus();
				}
				else
				{
					FSTreeNode node = e.Node as FSTreeNode;
					if (node != null)
					{
						if (node.GetFilePath().Length == 0)
						{
							e.Cancel = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// The destination is a single choice. The old node and its whole ancestor chain are
		/// unchecked first, then the new node and its ancestors are checked. For example, after
		/// D:\A\B, checking E:\X clears B, A and D: and checks X and E:. Unchecking the current
		/// node leaves the destination null and the drive at 0.
		/// </summary>
		private void destTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			if (!m_checkEventHandled)
			{
				m_checkEventHandled = true;

				string destination = null;

				FSTreeNode node = e.Node as FSTreeNode;
				if (node != null)
				{
					//Remove the check mark if it's on anywhere else in the tree.
					if (m_destSelectedNode != null)
					{
						do
						{
							m_destSelectedNode.Checked = false;
							m_destSelectedNode = m_destSelectedNode.Parent;
						}
						while(m_destSelectedNode != null);
					}
					
					if (node.Checked)
					{
						destination = node.GetFilePath();
						m_destSelectedNode = e.Node;

						TreeNode parent = e.Node.Parent;
						while (parent != null)
						{
							parent.Checked = node.Checked;
							parent = parent.Parent;
						}
					}
				}

				m_destination = destination;
				OnSelectionStateChanged();

				// Only the first character of the path is kept. A path starting with 'E' gives 'E'
				// cast to sbyte.
				m_chDestDrive = 0;
				if (destination != null && destination.Length != 0)
				{
					m_chDestDrive = (sbyte)destination[0];
				}
				UpdateAutoLaunchStatus(m_chDestDrive);

				m_checkEventHandled=false;
			}
		}

		private void destTreeView_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			// The clicked node is selected for any mouse button, so the context menu acts on the
			// node under the right click.
			destTreeView.SelectedNode = e.Node;
		}

		/// <summary>
		/// Scans the devices in order, and the first one whose szDriveLetters contains the letter
		/// decides the result. It gives 1 or 0 from bAutoLaunch when btSourceDevice[0] is 0 and bit
		/// 33554432 of nDeviceType is clear; otherwise it gives -1. When no device matches, the
		/// result is also -1.
		/// </summary>
		private void UpdateAutoLaunchStatus(sbyte chFilePath)
		{
			if (chFilePath == 0)
			{
				OnAutoLaunchChanged(0);
				return;
			}

			CDevice			dev;
			CDeviceList		devList;

			int index  = 0;
			int result = -1;

			CMainClass main = CMainClass.GetInstance();
			devList	= main.pDevice;

			for (index  = 0, devList = main.pDevice; index < devList.nDeviceCount;++index)
			{
				dev = devList[index];
				int nDestLength = dev.szDriveLetters.IndexOf((char)chFilePath);
				if (nDestLength != -1)
				{
					if (dev.btSourceDevice[0] == 0 && ((dev.nDeviceType & 33554432) == 0))
					{
						result = (dev.bAutoLaunch) ? 1 : 0;
					}
					else
					{
						result = -1;
					}
					break;
				}
			}

			OnAutoLaunchChanged(result);
		}

		public sbyte GetDestinationDrive()
		{
			return m_chDestDrive;
		}

		public void SetFocusDestinationDrive()
		{
			destTreeView.Focus();
		}

		/// <summary>
		/// Rebuilds both trees with new factories and a new selection model. Source checks are set
		/// again from the initial sources, not from the user's current checks. The whole queue is
		/// drained before this method returns. An edited destination is kept unless in adding mode.
		/// </summary>
		public void RefreshSourceAndDestNodes()
		{
			sourceTreeView.Nodes.Clear();
			destTreeView.Nodes.Clear();

			m_doneInitializing = false;

			if (m_adding)
				m_destination = null;

			m_sourceFactory = new FSTreeNodeFactory(true,true,true,m_wantNetwork);
			m_destFactory   = new FSTreeNodeFactory(false,false,true,m_wantNetwork);
			m_selectionModel = new FSTreeSelectionModel(m_sourceFactory);
			
			InitializationDelegate sourcesDelegate = new InitializationDelegate(StartAsyncInitialization);
			m_iniQueue.Enqueue(sourcesDelegate);

			InitializationDelegate selectionModelDelegate = new InitializationDelegate(InitializeSelectionModel);
			m_iniQueue.Enqueue(selectionModelDelegate);

			InitializationDelegate sourceRefresh = new InitializationDelegate(InitSourceTree);
			m_iniQueue.Enqueue(sourceRefresh);

			CompleteQueuedItems();

			destTreeView.Focus();
			destTreeView.Update();
		}

		/// <summary>
		/// Turns the trees grey and blocks user checks and the context menu, or turns them white
		/// and unblocks them.
		/// </summary>
		public void EnableBrowser(bool bEnable)
		{
			if (bEnable)
			{
				sourceTreeView.BackColor = System.Drawing.Color.White;
				destTreeView.BackColor = System.Drawing.Color.White;
				m_bBlockTrees=false;
			}
			else
			{
				sourceTreeView.BackColor = System.Drawing.Color.LightGray;
				destTreeView.BackColor = System.Drawing.Color.LightGray;
				m_bBlockTrees=true;
			}
		}

		/// <summary>
		/// Walks a fresh root enumerator and selects, without checking, the first root whose path
		/// starts with exactly this character. The comparison is case-sensitive.
		/// </summary>
		public void SelectBackupDrive(char chDrive)
		{
			IEnumerator nodeEnum = m_destFactory.GetRootLevelEnumerator();
			FSTreeNode node;
			if (nodeEnum.MoveNext())
			{
				 do
				 {
					if (nodeEnum.Current!=null)
					{
						node = (FSTreeNode)nodeEnum.Current;
						if (node != null)
						{
							string sPath = node.GetFilePath();
							if ((sPath.Length != 0) && (sPath[0] == chDrive))
							{
								destTreeView.SelectedNode = node;
								break;
							}
						}
					}
				 }while(nodeEnum.MoveNext());
			}
			destTreeView.Focus();
		}

		/// <summary>
		/// When nothing is selected and the trees are not blocked, both items keep whatever enabled
		/// state they had before.
		/// </summary>
		private void OnContextMenuOpen(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_bBlockTrees)
			{
				menuNewFolder.Enabled	= false;
				menuRenameFolder.Enabled = false;
			}
			else
			{
				FSTreeNode node = (FSTreeNode)destTreeView.SelectedNode;
				if (node != null)
				{
					string sPath = node.GetFilePath();
					if (Path.IsPathRooted(sPath) && Directory.Exists(sPath))
					{
						menuNewFolder.Enabled = true;
						// Root nodes, at level 0, cannot be renamed.
						bool canRename = (node.Level > 0) ? true : false;
						menuRenameFolder.Enabled = canRename;
					}
					else
					{
						menuNewFolder.Enabled		= false;
						menuRenameFolder.Enabled	= false;
					}
				}
			}
		}

		/// <summary>
		/// Only a tree node is added here, named with the menu text, with the parent path plus that
		/// text plus '\' as its path. The directory is created when the label edit is committed in
		/// destTreeView_AfterLabelEdit.
		/// </summary>
		private void OnNewFolder(object sender, System.EventArgs e)
		{
			FSTreeNode node = (FSTreeNode)destTreeView.SelectedNode;
			if (node != null)
			{
				string szNewPath = Path.Combine(node.GetFilePath(),menuNewFolder.Text) + '\\';
				int iconIndex = SystemImageListAccess.GetInstance().GetIconIndexEx("c:\\temp",true);
				FSTreeNode newNode = new FSTreeNode(menuNewFolder.Text,iconIndex,iconIndex,szNewPath);
				node.Nodes.Add(newNode);
				destTreeView.SelectedNode = newNode;
				OnRenameFolder(null,null);
			}
		}

		private void OnRenameFolder(object sender, System.EventArgs e)
		{
			FSTreeNode node = (FSTreeNode)destTreeView.SelectedNode;
			if (node != null)
			{
				// Label editing is switched on just for this edit, and AfterLabelEdit switches it
				// off again after a successful rename.
				destTreeView.LabelEdit = true;
				if (!node.IsEditing)
					node.BeginEdit();
			}
		}

		private void destTreeView_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// A null label means the edit was cancelled or left unchanged, so nothing on disk or
			// in the tree changes.
			if (e.Label != null)
			{
				FSTreeNode node = (FSTreeNode)e.Node;
				FSTreeNode parent = (FSTreeNode)node.Parent;
				// For example, parent "D:\Data\" with label "Jobs" gives "D:\Data\Jobs\".
				string szNewPath = Path.Combine(parent.GetFilePath(),e.Label+'\\');
				string oldpath = node.GetFilePath();
				try
				{
					// An existing folder is moved to the new name. A node from OnNewFolder has no
					// folder yet, so one is created.
					if (Directory.Exists(oldpath))
						Directory.Move(oldpath,szNewPath);
					else
						Directory.CreateDirectory(szNewPath);

					if (node == m_destSelectedNode)
						m_destination = szNewPath;
					destTreeView.BeginUpdate();
					node.SetFilePath(szNewPath);
					node.Nodes.Clear();
					m_destFactory.RefreshNode(node,false,false);
					destTreeView.EndUpdate();

					// Collapsing and expanding again redisplays the children that were just
					// reloaded.
					if (node.IsExpanded)
					{
						node.Collapse();
						node.Expand();
					}

					e.Node.EndEdit(false);
					destTreeView.LabelEdit = false;
				}
				catch (Exception ex)
				{
					// On any failure the label change is cancelled, the exception text is shown,
					// and editing restarts so the user can try another name.
					e.CancelEdit=true;
					ResourceLoader resManager = ResourceLoader.GetInstance();
					MessageBox.Show(ex.Message,resManager.LoadString("CCSW0068"),
						MessageBoxButtons.OK,MessageBoxIcon.Hand);
					e.Node.BeginEdit();
				}
			}
		}

		/// <summary>
		/// A check in the source tree goes to the selection model, which checks or unchecks the
		/// node's relatives to match and keeps the selected and excluded paths. A node that cannot
		/// be backed up (the network, a computer: no share) stays unchecked, and the user is told
		/// when it was his click. The owning dialog hears that the selection changed.
		/// </summary>
		private void sourceTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			FSTreeNode node = e.Node as FSTreeNode;
			if (node != null)
			{
				FSTreeNode.Err err = m_selectionModel.ItemCheckboxClicked(node);
				if (err == FSTreeNode.Err.NotANetworkShare && e.Action != TreeViewAction.Unknown)
				{
					ResourceLoader resManager = ResourceLoader.GetInstance();
					MessageBox.Show(resManager.LoadString("CCBW0011"),resManager.LoadString("BAPP0002"),MessageBoxButtons.OK,MessageBoxIcon.Error);
				}
				OnSelectionStateChanged();
			}
		}

		private void sourceTreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			// Only user clicks are refused while the trees are blocked. Unlike the destination
			// tree, nodes with an empty path are not refused.
			if ((m_bBlockTrees)&& (e.Action != TreeViewAction.Unknown))
			{
				e.Cancel=true;
				ResourceLoader resManager = ResourceLoader.GetInstance();
				MessageBox.Show(resManager.LoadString("CCSW0089"),resManager.LoadUntranslatedString("BAPP0001"),MessageBoxButtons.OK,MessageBoxIcon.Hand);
				destTreeView.Focus();
			}
		}

		/// <summary>
		/// Toggles the tree panel and source tree between heights of 162 and 352, swaps the button
		/// image, and tells the dialog the new state.
		/// </summary>
		private void lblExpand_Click(object sender, System.EventArgs e)
		{
			ResourceLoader resManager = ResourceLoader.GetInstance();

			if (m_bTreeExpanded)
			{
				lblExpand.Image = resManager.LoadBitmap("BounceBack.BBControlCenter.Dialog.Expand");
				panel1.Size=new Size(panel1.Width,162);
				sourceTreeView.Size = new Size(sourceTreeView.Width,162);
				
				//notify the dialog it is resized.
				OnTreeResized(false);
				m_bTreeExpanded=false;	
			}
			else
			{
				lblExpand.Image = resManager.LoadBitmap("BounceBack.BBControlCenter.Dialog.Contract");
				panel1.Size=new Size(panel1.Width,352);
				sourceTreeView.Size = new Size(sourceTreeView.Width,352);
			
				//notify the dialog it is resized.
				OnTreeResized(true);
				m_bTreeExpanded=true;
			}
		}

		#region Private notification helper routines

		/// <summary>
		/// Each helper raises its event only when there is at least one subscriber.
		/// </summary>
		protected void OnDoneLoading(BackupItemEditor editor)
		{
			if (DoneLoading!=null)
				DoneLoading(editor);
		}

		protected void OnDeleteItem()
		{
			if (DeleteItem!=null)
				DeleteItem();
		}

		protected void OnSelectionStateChanged()
		{
			if (SelectionStateChanged!=null)
				SelectionStateChanged();
		}

		protected void OnNewFolderCreated(BackupItemEditor editor,string pathToRefresh)
		{
			if (NewFolderCreated!=null)
				NewFolderCreated(editor, pathToRefresh);
		}

		protected void OnAutoLaunchChanged(int nUpdate)
		{
			if (AutoLaunchChanged!=null)
				AutoLaunchChanged(nUpdate);
		}

		protected void OnTreeResized(bool bExpand)
		{
			if (TreeResized!=null)
				TreeResized(bExpand);
		}

		#endregion
	}
}
