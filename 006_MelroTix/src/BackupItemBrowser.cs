using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using MelroTix;
using GalmeNia;
using TALDARENControls;

namespace MelroTix
{
	/// <summary>
	/// Dialog for browsing and selecting backup items.
	/// </summary>
	public partial class BackupItemBrowser : BBDialog
	{
		// resource strings
		private string txtBack;
		private string txtCancel;
		private string txtNext;
		private string txtOK;

		// General variables

		private AsymmetricalBackground	m_asymmBkg;						// Custom background
		private Color					m_gripColor;					// Size Grip color
		private Rectangle				m_gripBounds;					// Size Grip bounds
		private bool					m_mouseInGrip;					// True if cursor over Grip
		private bool					m_mouseDown;					// True if LBUTTON down
		private bool					m_mouseDownInGrip;				// True if LBUTTON was DOWN in Grip Button
		private System.Drawing.Point	m_mouseDownPoint;				// Point for LBUTTON down
		private System.Drawing.Point	m_mouseLastPoint;				// Last mouse point
		private bool					m_maximized;					// True if currently maximized
		private Rectangle				m_rubberBandBounds;				// Bounds of Grip Button rubber band

		private StringBuilder	m_szCurrentPath;							// Current path
		private StringBuilder	m_szPreviousPath;							// Previous path

		private int	m_nDriveAndDirCnt;
		private int	m_nDriveCnt;
		private System.Windows.Forms.ImageList m_imageList;
		private Hashtable m_imageHashTable;
		private StringCollection m_selectedItems;
		private string m_szTitle;

		private string m_szTextBox1;

		// network variables
		private bool m_bNetwork;			// currently in network view
		private int m_nNetworkLevels;		// current depth in network view

		// my doc folder variables
		private bool m_bInMyDocsTree;		// currently in My Docs view
		private int m_nMyDocsLevels;		// current depth in My Docs view

		// user selctable options
		private bool m_bFolderBrowser;
		private bool m_bInitialDisplay;
		private bool m_bDefaultToTALDARENDrive;
		private bool m_bMoveable;
		private bool m_bDontDisplayVersionsFolder;
		private bool m_bDontDisplayNetworkLocations;
		private bool m_bNoEditText;
		private bool m_bSingleSelect;

		private int m_nBrowserFlags;
		
		private System.Windows.Forms.Form m_Parent;
		private ShBrowse m_shb;
		private System.Windows.Forms.ToolTip m_toolTip1;
		private System.Windows.Forms.Button bUp;
		private System.Windows.Forms.Label lblFileType;
		private System.Windows.Forms.Label lblNewFolder;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblWaitMessage;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.TextBox textBox1;
		private TALDARENControls.TALDARENButton btnLeft;
		private TALDARENButton btnClose;
		private TALDARENButton btnMax;
		private TALDARENButton btnRight;
		private int m_mouseX;
		private int m_mouseY;
		private System.ComponentModel.IContainer components;

		public BackupItemBrowser( StringCollection selectedItems, string szTitle, 
			System.Windows.Forms.Form Parent, int nBrowserFlags, string szOnlyFileType )
		{
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
			InitializeComponent();
			InitializeLocal( selectedItems, szTitle, Parent, nBrowserFlags );
			m_szTextBox1 = szOnlyFileType;

			if( Fader.WantFading() )
				Opacity = 0.0;
			else
				Opacity = 1.00;
		}

		public BackupItemBrowser( StringCollection selectedItems, string szTitle, 
			System.Windows.Forms.Form Parent, int nBrowserFlags )
		{
			InitializeComponent();
			InitializeLocal( selectedItems, szTitle, Parent, nBrowserFlags );
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);

			if( Fader.WantFading() )
				Opacity = 0.0;
			else
				Opacity = 1.00;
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
				if( m_toolTip1 != null )
					m_toolTip1.Dispose();
				if( m_imageList != null )
					m_imageList.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnPaint( System.Windows.Forms.PaintEventArgs args ) 
		{
			Graphics canvas = args.Graphics;

		// Draw background image and grip
			canvas.DrawImage( (Image)m_asymmBkg.GetImage(), 0, 0, m_asymmBkg.GetWidth(), m_asymmBkg.GetHeight() );
			if( !m_maximized )
				ControlPaint.DrawSizeGrip(canvas, m_gripColor, m_gripBounds );
		}

		protected override void SetBoundsCore( int x, int y, int width, int height, BoundsSpecified spec )
		{
			if( m_asymmBkg != null )
			{
				if( width < this.MinimumSize.Width )
					width = this.MinimumSize.Width;

				if( height < this.MinimumSize.Height )
					height = this.MinimumSize.Height;

				int deltaW = width - this.Width;
				int deltaH = height - this.Height;

				m_gripBounds.Offset( deltaW, deltaH );
			}
	
			base.SetBoundsCore( x, y, width, height, spec );
		}
#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupItemBrowser));
            this.listView = new System.Windows.Forms.ListView();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.lblFileType = new System.Windows.Forms.Label();
            this.bUp = new System.Windows.Forms.Button();
            this.lblNewFolder = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblWaitMessage = new System.Windows.Forms.Label();
            this.btnLeft = new TALDARENControls.TALDARENButton();
            this.btnRight = new TALDARENControls.TALDARENButton();
            this.btnClose = new TALDARENControls.TALDARENButton();
            this.btnMax = new TALDARENControls.TALDARENButton();
            this.SuspendLayout();
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");

            this.listView.BackColor = Color.FromArgb(233, 238, 247);

            this.listView.AutoArrange = false;
            this.listView.HideSelection = false;
            this.listView.Name = "listView";
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.List;
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            this.textBox1.Enter += new System.EventHandler(this.textBox1_Enter);
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            // 
            // lblFileType
            //

            resources.ApplyResources(this.lblFileType, "lblFileType");
            this.lblFileType.BackColor = Color.Transparent;

            this.lblFileType.Name = "lblFileType";
            // 
            // bUp
            // 
            resources.ApplyResources(this.bUp, "bUp");

            this.bUp.BackColor = Color.Transparent;

            this.bUp.Name = "bUp";
            this.bUp.UseVisualStyleBackColor = false;
            this.bUp.Click += new System.EventHandler(this.bUp_Click);

            // 
            // lblNewFolder
            //

            resources.ApplyResources(this.lblNewFolder, "lblNewFolder");
            this.lblNewFolder.BackColor = Color.Transparent;

            this.lblNewFolder.Name = "lblNewFolder";
            // 
            // lblTitle
            //

            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.BackColor = Color.Transparent;
            this.lblTitle.ForeColor = Color.White;

            this.lblTitle.Name = "lblTitle";
            // 
            // lblWaitMessage
            //

            resources.ApplyResources(this.lblWaitMessage, "lblWaitMessage");
            this.lblWaitMessage.BackColor = Color.FromArgb(233, 238, 247);
            this.lblWaitMessage.ForeColor = Color.Purple;

            this.lblWaitMessage.Name = "lblWaitMessage";

            this.btnLeft.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            resources.ApplyResources(this.btnLeft, "btnLeft");

            this.btnLeft.BackColor = System.Drawing.Color.Transparent;

            this.btnLeft.DesignModeResourceFile = "";
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.UseVisualStyleBackColor = false;
            this.btnLeft.WantShadow = false;
            this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);

            this.btnRight.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            resources.ApplyResources(this.btnRight, "btnRight");
            this.btnRight.BackColor = System.Drawing.Color.Transparent;
            this.btnRight.DesignModeResourceFile = "";
            this.btnRight.Name = "btnRight";
            this.btnRight.UseVisualStyleBackColor = false;
            this.btnRight.WantShadow = false;
            this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
            // 
            // btnClose
            // 
            this.btnClose.ResourceName = "BounceBack.BBControlCenter.Button.CompareListClose";
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DesignModeResourceFile = "";
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.WantShadow = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnMax
            // 
            this.btnMax.ResourceName = "BounceBack.BBControlCenter.Button.CompareListMax";
            resources.ApplyResources(this.btnMax, "btnMax");
            this.btnMax.DesignModeResourceFile = "";
            this.btnMax.Name = "btnMax";
            this.btnMax.UseVisualStyleBackColor = true;
            this.btnMax.WantShadow = false;
            this.btnMax.Click += new System.EventHandler(this.btnMax_Click);
            // 
            // BackupItemBrowser
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnMax);
            this.Controls.Add(this.btnRight);
            this.Controls.Add(this.btnLeft);
            this.Controls.Add(this.lblWaitMessage);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.bUp);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.lblNewFolder);
            this.Controls.Add(this.lblFileType);
            this.Cursor = System.Windows.Forms.Cursors.Default;

            this.ForeColor = Color.Black;

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupItemBrowser";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeChanged += new System.EventHandler(this.BackupItemBrowser_SizeChanged);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BackupItemBrowser_MouseUp);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BackupItemBrowser_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BackupItemBrowser_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BackupItemBrowser_MouseDown);
            this.Load += new System.EventHandler(this.BackupItemBrowser_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
#endregion

		private void BackupItemBrowser_Load(object sender, System.EventArgs e)
		{
			m_bInitialDisplay = true;

			lblTitle.Text = m_szTitle;

			ResourceLoader loader = ResourceLoader.GetInstance();

		// Load background image
            m_asymmBkg = new AsymmetricalBackground("BounceBack.BBControlCenter.Dialog.ResizableDialogs.Background");
			Size thisSize = this.Size;
			m_asymmBkg.SetSize( thisSize );
			this.MinimumSize = m_asymmBkg.GetSize();
			SizeF scale = loader.GetScalingFactor();
			this.Scale (scale);
			this.Region = m_asymmBkg.GetRegion();

			m_gripBounds = new Rectangle( 515, 365, 16, 18 );
			
			m_gripColor = loader.LoadColor( "BounceBack.BBControlCenter.Control.Default.SizeGrip.BaseColor" );
			if( m_gripColor == Color.Empty )
				m_gripColor = SystemColors.Control;

			Color bkColor = loader.LoadColor("BounceBack.BBControlCenter.Control.Default.ListView.BackColor");
			if ( bkColor == Color.Empty )
				bkColor = SystemColors.Window;
			listView.BackColor = bkColor;

			lblFileType.Text		= loader.LoadString( "DUPB0800" );
			lblNewFolder.Text		= loader.LoadString( "DUPB0801" );
			txtBack					= loader.LoadString( "BUTN0003" );
			txtCancel				= loader.LoadString( "BUTN0008" );
			txtNext					= loader.LoadString( "BUTN0014" );
			txtOK					= loader.LoadString( "BUTN0016" );

		// Folder browser or item browser?
			listView.MultiSelect = false;
			if( m_bFolderBrowser )
			{
				if( 0 == (m_nBrowserFlags & 4 ) )
				{
					lblNewFolder.Visible = true;
					textBox1.Visible = true;
					lblFileType.Visible = false;
				}
			}
			else
			{
				// item browser
				if( false == m_bSingleSelect )
					listView.MultiSelect = true;

				if( m_bNoEditText && m_szTextBox1.Length != 0 )
					textBox1.Text = m_szTextBox1;
				else				
				{
					textBox1.Text = "*.*";
					m_szTextBox1 = textBox1.Text;
				}

				if( 0 == (m_nBrowserFlags & 4 ) )
				{
					lblFileType.Visible = true;
					textBox1.Visible = true;
					lblNewFolder.Visible = false;
				}
			}

			int browserFlags = m_nBrowserFlags;
			// Choose dialog position
			if( 0 != (browserFlags & 1) )
			{
				if( 0 != (browserFlags & 32) )
				{
					Point mypoint = new Point();
				
					Point defaultPoint = new Point( 48+34, 168 );
					mypoint.X = m_Parent.Location.X + defaultPoint.X;
					mypoint.Y = m_Parent.Location.Y + defaultPoint.Y;
					this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
					this.Location = mypoint;
				}
				else if( 0 != (browserFlags & 2) )
				{
					Point mypoint = new Point();

					mypoint.X = m_Parent.Location.X + ((m_Parent.Size.Width - this.Size.Width) * 3 / 4);
					mypoint.Y = m_Parent.Location.Y + ((m_Parent.Size.Height - this.Size.Height) * 3 / 4);
					this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
					this.Location = mypoint;
				}
				else
				{
					Point mypoint = new Point();
				
					mypoint.X = m_Parent.Location.X + ((m_Parent.Size.Width - this.Size.Width) * 3 / 4);
					mypoint.Y = m_Parent.Location.Y + ((m_Parent.Size.Height - this.Size.Height) / 2);
					this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
					this.Location = mypoint;
				}
			}

			m_imageList				= new ImageList();
			m_imageList.ColorDepth	= ColorDepth.Depth32Bit;
			m_imageList.ImageSize	= new Size( 16, 16 );

			listView.SmallImageList		= m_imageList;
			m_imageHashTable		= new Hashtable();
			m_szCurrentPath			= new StringBuilder("");
			m_szPreviousPath		= new StringBuilder("");

			m_toolTip1 = new ToolTip();
			m_toolTip1.AutoPopDelay = 5000;
			m_toolTip1.InitialDelay = 1000;
			m_toolTip1.ReshowDelay = 500;
			m_toolTip1.ShowAlways = true;

			if( 0 != ( m_nBrowserFlags & 2 ) )
				m_toolTip1.SetToolTip(listView, loader.LoadString( "CCTT0005" ) );
			else
				m_toolTip1.SetToolTip(listView, loader.LoadString( "CCTT0006" ) );

			m_shb = new ShBrowse(loader.GetCulture());
			if( 0 != ( m_nBrowserFlags & 8 ) )
			{
				btnLeft.Text			= txtBack;
				btnLeft.Tag				= btnMode.btnMode_back;
				btnRight.Text			= txtNext;
				btnRight.Tag			= btnMode.btnMode_next;
			}
			else
			{
				btnLeft.Text			= txtOK;
				btnLeft.Tag				= btnMode.btnMode_ok;
				btnRight.Text			= txtCancel;
				btnRight.Tag			= btnMode.btnMode_cancel;
			}

		// Display Wait Message
			lblWaitMessage.Text = loader.LoadString("DUPB0017");

		// Get the drives and start view
			GetDriveListDelegate thisDelegate = new GetDriveListDelegate ( GetDriveList );
			this.BeginInvoke ( thisDelegate );	// We invoke it because some window thinks our instance is deadlock thus throwing exception.

		// Handle many things including display buttons
			BBDialog_Load(sender, e);
		}

		private void InitializeLocal( StringCollection selectedItems, string szTitle, 
			System.Windows.Forms.Form Parent, int nBrowserFlags ) 
		{
			m_selectedItems = selectedItems;
			m_szTitle = szTitle;
			m_Parent = Parent;
			m_nBrowserFlags = nBrowserFlags;
			m_szTextBox1 = "*.*";

			if( 0 != ( nBrowserFlags & 1024 ) )
				m_bSingleSelect = true;
			else
				m_bSingleSelect = false;

			if( 0 != ( nBrowserFlags & 2 ) )
				m_bFolderBrowser = true;
			else
				m_bFolderBrowser = false;

			if( 0 != ( nBrowserFlags & 16 ) )
				m_bMoveable = false;
			else
				m_bMoveable = true;

			if( 0 != ( nBrowserFlags & 64 ) )
				m_bDefaultToTALDARENDrive = true;
			else
				m_bDefaultToTALDARENDrive = false;

			if( 0 != ( nBrowserFlags & 128 ) )
				m_bDontDisplayVersionsFolder = true;
			else
				m_bDontDisplayVersionsFolder = false;

			if( 0 != ( nBrowserFlags & 256 ) )
				m_bDontDisplayNetworkLocations = true;
			else
				m_bDontDisplayNetworkLocations = false;

			if( 0 != ( nBrowserFlags & 512 ) )
				m_bNoEditText = true;
			else
				m_bNoEditText = false;
		}

		/// =================================================================
		/// function: Up
		///
		/// description: moves selection up one level toward parent
		///
		/// Parameters: n/a

		private void Up()
		{
			if( m_bNetwork )
			{
				if( --m_nNetworkLevels > 0 )
					GetNetworkList( 3, -1 );	// Get parent of current path
				else
					GetDriveList();
			}
			else
			{
				if( m_szCurrentPath.Length != 0 )
				{
					DirectoryInfo parent = new DirectoryInfo( m_szCurrentPath.ToString() ).Parent;
					if( parent != null && ( !m_bInMyDocsTree || m_nMyDocsLevels > 1 ) )
					{
						if( m_bInMyDocsTree )
							m_nMyDocsLevels--;

						m_szPreviousPath.Remove( 0, m_szPreviousPath.Length );
						m_szPreviousPath.Append( m_szCurrentPath.ToString() );
						m_szCurrentPath.Remove( 0, m_szCurrentPath.Length );
						m_szCurrentPath.Append( parent.FullName );
						GetDirAndFileList();
					}
					else
						GetDriveList();
				}
			}
		}

		/// =================================================================
		/// function: Down
		///
		/// description: selects the directory under the current selection
		//				 and displays its files and directories
		///
		/// Parameters: none

		private void Down()
		{
			if( listView.SelectedIndices.Count == 0 || listView.SelectedIndices.Count > 1 )
			{
				return;
			}

			if( m_nDriveAndDirCnt <= listView.SelectedIndices[0] )
			{
				return;
			}

			if( m_nDriveCnt != 0 && listView.SelectedIndices[0] == m_nDriveCnt )
				m_bNetwork = true;

			if( m_bNetwork )
			{
				if( m_bNoEditText )
					textBox1.Enabled = false;
				else
					textBox1.Enabled = true;

				if( m_nNetworkLevels == 0 ) // Initial host call
				{
					m_nNetworkLevels = 1;					// set to one to show host items		
					GetNetworkList( 4, 0 );
				}
				else if( listView.SelectedIndices[0] < m_nDriveAndDirCnt )					// ignore double click on file
				{
					m_nNetworkLevels++;

					GetNetworkList( 4, listView.SelectedIndices[0] );
				}
			}
			else
			{
				m_szPreviousPath.Remove( 0, m_szPreviousPath.Length );
				m_szPreviousPath.Append(m_szCurrentPath.ToString());
				
				if( m_szCurrentPath.Length == 0 && listView.SelectedIndices[0] < m_nDriveCnt ) // if the zeroeth item is a drive letter
				{
					m_szCurrentPath.Append( listView.SelectedItems[0].Text );
					int startIndex = m_szCurrentPath.ToString().LastIndexOf("(") + 1;
					m_szCurrentPath.Remove( 0, startIndex );		// should be a drive letter in parentheses
					m_szCurrentPath.Replace( ")", "\\" );				// remove ending paren
				}
				else
				{
					if( !m_szCurrentPath.ToString().EndsWith( "\\" ) )
						m_szCurrentPath.Append( "\\" ); // add terminating slash before dir name

					m_szCurrentPath.Append( listView.SelectedItems[0].Text );

					if( m_bInMyDocsTree )
						m_nMyDocsLevels++;

				}
				m_szCurrentPath.Replace( "/\\", "/" );	// a drive that is a root folder ("/") takes no backslash after it

				GetDirAndFileList();
			}
		}

		private void BackupItemBrowser_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_mouseDownPoint.X = e.X;
			m_mouseDownPoint.Y = e.Y;
			m_mouseLastPoint.X = e.X;
			m_mouseLastPoint.Y = e.Y;
	
		// Are we resizing?
			if( m_mouseInGrip )
			{
			// Do rubber band frame resizing
				m_mouseDownInGrip = true;

				// We need to position the frame in screen coordinates because we 
				// don't yet know which ccontrol, if any, we might be over.
				this.Capture = true;

				Point screenPoint = PointToScreen( m_mouseDownPoint );

				m_rubberBandBounds.X = DesktopLocation.X;
				m_rubberBandBounds.Y = DesktopLocation.Y;
				int deltaW = DesktopBounds.Right - screenPoint.X;
				int deltaH = DesktopBounds.Bottom - screenPoint.Y;
				m_rubberBandBounds.Width = DesktopBounds.Width - deltaW;
				m_rubberBandBounds.Height = DesktopBounds.Height - deltaH;
				
				Color backColor = Color.Gray;
				ControlPaint.DrawReversibleFrame( m_rubberBandBounds, backColor, FrameStyle.Thick );
			}
			else if( m_bMoveable ) // start moving
				m_mouseDown = true;
		}

		private void BackupItemBrowser_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		// Are we resizing?
			if( m_mouseInGrip )
			{
			// Finish rubber band frame resizing
				m_mouseDownInGrip = false;
				this.Capture = false;

				Color backColor = Color.Gray;
				ControlPaint.DrawReversibleFrame( m_rubberBandBounds, backColor, FrameStyle.Thick );

				int deltaW = e.X - m_mouseDownPoint.X;
				int deltaH = e.Y - m_mouseDownPoint.Y;
				Size newSize = new Size( this.Width + deltaW, this.Height + deltaH );
				Size = newSize;
			}
			else // Finish moving
				m_mouseDown = false;

			m_mouseDownPoint.X = 0;
			m_mouseDownPoint.Y = 0;
			m_mouseLastPoint.X = 0;
			m_mouseLastPoint.Y = 0;
		}

		private void BackupItemBrowser_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		// Are we moving the window?
			if( m_mouseDown )
			{
				int deltaW = e.X - m_mouseDownPoint.X;
				int deltaH = e.Y - m_mouseDownPoint.Y;

				SetDesktopLocation( DesktopLocation.X + deltaW, DesktopLocation.Y + deltaH );
			}
		// Are we resizing?
			else if( m_mouseDownInGrip )
			{
			// Remove old resizing frame
				Color backColor = Color.Gray;
				ControlPaint.DrawReversibleFrame( m_rubberBandBounds, backColor, FrameStyle.Thick );

				int deltaW = e.X - m_mouseLastPoint.X;
				int deltaH = e.Y - m_mouseLastPoint.Y;

			// Draw new resizing frame
				m_rubberBandBounds.Width += deltaW;
				m_rubberBandBounds.Height += deltaH;
				backColor = Color.Gray;
				ControlPaint.DrawReversibleFrame( m_rubberBandBounds, backColor, FrameStyle.Thick );
				m_mouseLastPoint.X = e.X;
				m_mouseLastPoint.Y = e.Y;
			}
		// Are we in resize grip?
			else if( m_gripBounds.Contains( e.X, e.Y ) && !m_maximized )
			{
				m_mouseInGrip = true;
				Cursor = Cursors.SizeNWSE;
			}
			else
			{
				m_mouseInGrip = false;
				Cursor = Cursors.Default;
			}
		}

		private void bUp_Click(object sender, System.EventArgs e)
		{
			Up();
		}

		private void listView_DoubleClick(object sender, System.EventArgs e)
		{
			Down();
		}

		private void textBox1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if( e.KeyChar == 13 )
				Accept();
		}

		private void textBox1_Enter(object sender, System.EventArgs e)
		{
			listView.SelectedItems.Clear();
		}

		// change font size for languages other than English
		private void SetOtherLanguageFonts( System.Windows.Forms.Button lbtn, int iType)
		{
			int		iLang;
			float	fPts;

			if( (iLang = ((CMainClass.GetInstance().nLangID) & 0x00FF)) != 0x0009)		// not english
			{
				fPts = (float)(10);

				if( iLang == 0x0011)		// japanese is larger than other languages.
				{
					fPts = 11;
				}
				SetFontPointSize( lbtn, fPts );
			}
		}

		// change font size of a button
		private Font reference = null;	// GDI requires both font name and charset. We only needs to change the size,..
		private void SetFontPointSize( System.Windows.Forms.Button lbtn, float fPointSize)
		{
			System.Drawing.Font font;
			double sizeOrg;

			if( lbtn.Font.Size != fPointSize)		// different size
			{
				// Alloc a global instance as a reference
				if ( reference == null )
				{
					reference = btnLeft.Font; // This reference can be anyone since we need only name and charset.
				}

				font = new Font( reference.Name, fPointSize, reference.Style, reference.Unit, reference.GdiCharSet, reference.GdiVerticalFont );
				sizeOrg = lbtn.Font.Size;

				if ( sizeOrg != font.Size )
				{
					lbtn.Font = font;
				}
			}
		}

		/// =================================================================
		/// function: Accept
		///
		/// description: if the file type text was changed, refreshes the
		/// current list; otherwise adds the selected items (or the current
		/// folder) to the selection and closes the dialog with OK.
		///
		/// Parameters: n/a
		private void Accept() 
		{ 
			ResourceLoader loader = ResourceLoader.GetInstance();

		// Did user enter a filename overide?
			if( !m_bFolderBrowser && String.Compare( m_szTextBox1, textBox1.Text ) != 0 )
			{
				m_szTextBox1 = textBox1.Text;

				if( m_bNetwork )
				{
					if( m_nNetworkLevels > 0 )
					{
						GetNetworkList( 2, 0 );
					}
					else
						GetDriveList();
				}
				else
				{
					if( m_szCurrentPath.Length != 0 )
					{
						GetDirAndFileList();
					}
					else
						GetDriveList();
				}
			}
		// Otherwise item was selected
			else
			{
				if( m_bNetwork )
				{
				// Did user enter a new folder name?
					if( listView.SelectedItems.Count == 0 )
					{
						StringBuilder fullName = new StringBuilder();
						m_shb.GetCurrentFolderPath( fullName );
						
					// Check for non-UNC network path selected
						if( fullName.Length == 0 )
						{
							MessageBox.Show(loader.LoadString("CCBW0011"), loader.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else if( !fullName.ToString().ToUpper().StartsWith( "\\\\" ) )
						{
							MessageBox.Show(loader.LoadString("CCBW0011"), loader.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						else
						{
						// path back to listing object and get ready to close

						// Network file browsers just need server folder
							if( !fullName.ToString().EndsWith( "\\" ) )
								fullName.Append( "\\" );

							if( !m_bFolderBrowser )
								fullName.Append( textBox1.Text );
							else if( textBox1.Text.Length != 0 )
							{
								fullName.Append( textBox1.Text );
								fullName.Append( "\\" );
							}

							m_selectedItems.Add( fullName.ToString() );

							m_shb.Cleanup(); // clean up memory for next use
							DialogResult = DialogResult.OK;
							Close();
						}
					}
					else
					{
						for( int i=0; i < listView.SelectedItems.Count; i++ )
						{
							StringBuilder path2 = new StringBuilder();
							m_shb.GetNetworkItemPath( listView.SelectedIndices[i], path2 );
							if( path2.Length == 0 )
							{
								MessageBox.Show(loader.LoadString("CCBW0011"), loader.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Error);
								m_selectedItems.Clear();
								return;
							}
							// Check for non-UNC network path selected
							else if( !path2.ToString().ToUpper().StartsWith( "\\\\" ) )
							{
								MessageBox.Show(loader.LoadString("CCBW0011"), loader.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Error);
								m_selectedItems.Clear();
								return;
							}
							else
							{
								// path back to listing object and get ready to close
								if( listView.SelectedIndices[i] < m_nDriveAndDirCnt ) // if a directory get filenames
								{
									path2.Append( "\\" );
									if( !m_bFolderBrowser )
										path2.Append( textBox1.Text );
									else if( textBox1.Text.Length != 0 )
									{
										path2.Append( textBox1.Text );
										path2.Append( "\\" );
									}
								}
								m_selectedItems.Add( path2.ToString() );
							}
						}
						m_shb.Cleanup(); // clean up memory for next use
						DialogResult = DialogResult.OK;
						Close();
					}
				}
				else
				{
				// Did user enter a new folder name?
					if( listView.SelectedItems.Count == 0 )
					{
						if( m_szCurrentPath.Length != 0 )
						{
						// path back to listing object and get ready to close

						// local file browsers need folder selected ignoring .. and nothing	
							StringBuilder fullName = new StringBuilder();
							fullName.Append( m_szCurrentPath.ToString() );
							if( !fullName.ToString().EndsWith( "\\" ) )
								fullName.Append( "\\" );

							if( !m_bFolderBrowser )
								fullName.Append( textBox1.Text );
							else if( textBox1.Text.Length != 0 )
							{
								fullName.Append( textBox1.Text );
								fullName.Append( "\\" );
							}
							
							m_selectedItems.Add( fullName.ToString() );

							m_shb.Cleanup(); // clean up memory for next use
							DialogResult = DialogResult.OK;
							Close();
						}
					}
					else
					{
					// path back to listing object and get ready to close
						string szDriveDisplayPostfix = ")"; 
						for( int i=0; i < listView.SelectedItems.Count; i++ )
						{
							if( m_nDriveCnt > 0 && listView.SelectedIndices[i] == m_nDriveCnt )
							{
								MessageBox.Show(loader.LoadString("CCBW0011"), loader.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Error);
								m_selectedItems.Clear();
								return;
							}
							else
							{
							// local file browsers need folder selected ignoring .. and nothing	
								StringBuilder fullName = new StringBuilder();
								if( m_szCurrentPath.Length != 0 )
								{
									fullName.Append( m_szCurrentPath.ToString() );
									if( !fullName.ToString().EndsWith( "\\" ) )
										fullName.Append( "\\" );
									fullName.Append( listView.SelectedItems[i].Text );
								}
								else
								{
									fullName.Append( listView.SelectedItems[i].Text );
									int startIndex = fullName.ToString().LastIndexOf("(") + 1;
									fullName.Remove( 0, startIndex );										// should be a drive letter in parentheses
									fullName.Remove( fullName.Length - szDriveDisplayPostfix.Length, szDriveDisplayPostfix.Length ); // remove ending paren
								}
	
								if( listView.SelectedIndices[i] < m_nDriveAndDirCnt ) // if a directory get filenames
								{
									fullName.Append( "\\" );

									if( !m_bFolderBrowser )
										fullName.Append( textBox1.Text );
									else if( textBox1.Text.Length != 0 )
									{
										fullName.Append( textBox1.Text );
										fullName.Append( "\\" );
									}
								}

								m_selectedItems.Add( fullName.ToString() );
							}
						}

						DialogResult = DialogResult.OK;
						Close();
					}
				}
			}
		}

		private void Cancel()
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// =================================================================
		/// function: GetDriveList
		///
		/// description: shows the top level: My Documents and the drives, each
		/// as "name (path)" so that Down and Accept find the path between the
		/// parentheses, then the network unless it is not wanted. The first
		/// display of a browser that defaults to the TALDAREN drive opens
		/// that drive instead.
		///
		/// Parameters: n/a
		private void GetDriveList()
		{
			m_bNetwork = false;
			m_nNetworkLevels = 0;
			m_bInMyDocsTree = false;
			m_nMyDocsLevels = 0;
			m_szPreviousPath.Remove( 0, m_szPreviousPath.Length );
			m_szCurrentPath.Remove( 0, m_szCurrentPath.Length );

			if( m_bInitialDisplay )
			{
				m_bInitialDisplay = false;
				if( m_bDefaultToTALDARENDrive )
				{
					string szDrive = GetTALDARENDrive();
					if( szDrive != null )
					{
						m_szCurrentPath.Append( szDrive );
						GetDirAndFileList();
						return;
					}
				}
			}

			lblWaitMessage.Visible = true;
			lblWaitMessage.Update();
			listView.BeginUpdate();
			listView.Items.Clear();
			m_nDriveCnt = 0;

			string szMyDocs = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
			string szMyDocsName = ShBrowse.GetSpecialFolderDisplayName( MelroTixConsts.CSIDL_PERSONAL );
			if( szMyDocs.Length != 0 && szMyDocsName != null )
			{
				AddListItem( string.Format( "{0} ({1})", szMyDocsName, szMyDocs ), "mydocs", szMyDocs, true );
				m_nDriveCnt++;
			}

			foreach( string szDrive in Environment.GetLogicalDrives() )
			{
				ShellApi.SHFILEINFOW info = new ShellApi.SHFILEINFOW();
				ShellApi.SHGetFileInfoW( szDrive, 0, ref info, (uint)System.Runtime.InteropServices.Marshal.SizeOf( info ), ShellApi.SHGFI_DISPLAYNAME );
				string szName = info.szDisplayName;
				if( szName == null || szName.IndexOf( '(' ) == -1 )
					szName = string.Format( "{0} ({1})", szName, szDrive.TrimEnd( '\\' ) );
				AddListItem( szName, szDrive, szDrive, true );
				m_nDriveCnt++;
			}
			m_nDriveAndDirCnt = m_nDriveCnt;

			if( !m_bDontDisplayNetworkLocations )
			{
				string szNetwork = ShBrowse.GetSpecialFolderDisplayName( ShellApi.CSIDL_NETWORK );
				if( szNetwork != null )
				{
					IntPtr pidl;
					Icon icon = null;
					if( ShellApi.SHGetSpecialFolderLocation( IntPtr.Zero, ShellApi.CSIDL_NETWORK, out pidl ) == 0 )
					{
						icon = ShellApi.GetSmallIcon( pidl );
						ShellApi.FreePidl( pidl );
					}
					listView.Items.Add( szNetwork, GetImageIndex( "network", icon ) );
					m_nDriveAndDirCnt++;
				}
			}

			listView.EndUpdate();
			lblWaitMessage.Visible = false;
		}

		/// =================================================================
		/// function: GetDirAndFileList
		///
		/// description: shows the folders of the current path, then (in an
		/// item browser) its files that match the file type text. Entering
		/// My Documents from the top level makes it the top of its own tree.
		///
		/// Parameters: n/a
		private void GetDirAndFileList()
		{
			string szPath = m_szCurrentPath.ToString();
			if( !szPath.EndsWith( "\\" ) )
				szPath += "\\";

			if( m_szPreviousPath.Length == 0 )
			{
				string szMyDocs = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
				m_bInMyDocsTree = ( szMyDocs.Length != 0 && String.Compare( szPath.TrimEnd( '\\' ), szMyDocs.TrimEnd( '\\' ), true ) == 0 );
				m_nMyDocsLevels = m_bInMyDocsTree ? 1 : 0;
			}

			lblWaitMessage.Visible = true;
			lblWaitMessage.Update();
			listView.BeginUpdate();
			listView.Items.Clear();
			m_nDriveCnt = 0;
			m_nDriveAndDirCnt = 0;

			try
			{
				DirectoryInfo dir = new DirectoryInfo( szPath.Replace( "/\\", "/" ) );
				foreach( DirectoryInfo subDir in dir.GetDirectories() )
				{
					AddListItem( subDir.Name, "\\", subDir.FullName, true );
					m_nDriveAndDirCnt++;
				}
				if( !m_bFolderBrowser )
				{
					foreach( FileInfo file in dir.GetFiles( m_szTextBox1 ) )
					{
						AddListItem( file.Name, file.Extension.ToLower(), file.FullName, false );
					}
				}
			}
			catch( IOException )
			{
			}
			catch( UnauthorizedAccessException )
			{
			}
			catch( ArgumentException )
			{
			}

			listView.EndUpdate();
			lblWaitMessage.Visible = false;
		}

		/// =================================================================
		/// function: GetNetworkList
		///
		/// description: moves through the network (nAction is a
		/// BROWSER_NETWORK_ENUM; nIndex the item to go down into) and shows
		/// the level's computers, shares and folders, then (in an item browser)
		/// its files that match the file type text.
		///
		/// Parameters: nAction, nIndex
		private void GetNetworkList( int nAction, int nIndex )
		{
			ArrayList names = new ArrayList();
			ArrayList icons = new ArrayList();
			int nFolders;

			lblWaitMessage.Visible = true;
			lblWaitMessage.Update();
			listView.BeginUpdate();
			listView.Items.Clear();
			m_nDriveCnt = 0;

			m_shb.GetNetworkLevel( nAction, nIndex, m_szTextBox1, !m_bFolderBrowser, names, icons, out nFolders );
			for( int i = 0; i < names.Count; i++ )
			{
				listView.Items.Add( (string)names[i], GetImageIndex( "network:" + names[i], (Icon)icons[i] ) );
			}
			m_nDriveAndDirCnt = nFolders;

			listView.EndUpdate();
			lblWaitMessage.Visible = false;
		}

		/// <summary>
		/// The root of the first drive of a backup device (a TALDAREN drive), or null.
		/// </summary>
		private string GetTALDARENDrive()
		{
			CDeviceList devices = CMainClass.GetInstance().pDevice;
			if( devices != null )
			{
				for( int i = 0; i < devices.nDeviceCount; i++ )
				{
					CDevice device = devices[i];
					if( device != null && device.szDriveLetters != null && device.szDriveLetters.Length != 0 &&
						(device.btSourceDevice == null || device.btSourceDevice.Length == 0 || device.btSourceDevice[0] == 0) )
					{
						return device.szDriveLetters.Substring( 0, 1 ) + ":\\";
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Adds an item to the list with the small icon of its kind: iconKey names the kind, a
		/// backslash for any folder or a file's extension, whose icon is the shell's for that kind,
		/// or else one item (a drive's root, My Documents), whose icon is its own.
		/// </summary>
		private void AddListItem( string text, string iconKey, string path, bool isFolder )
		{
			int index;
			if( m_imageHashTable.Contains( iconKey ) )
				index = (int)m_imageHashTable[iconKey];
			else
			{
				bool byKind = !isFolder || iconKey == "\\";
				index = GetImageIndex( iconKey, ShellApi.GetSmallIcon( path, isFolder, byKind ) );
			}
			listView.Items.Add( text, index );
		}

		/// <summary>
		/// The index of an icon in the list's image list, added under key the first time.
		/// </summary>
		private int GetImageIndex( string key, Icon icon )
		{
			if( m_imageHashTable.Contains( key ) )
				return (int)m_imageHashTable[key];
			if( icon == null )
				return -1;

			m_imageList.Images.Add( icon );
			int index = m_imageList.Images.Count - 1;
			m_imageHashTable[key] = index;
			return index;
		}

		private void btnLeft_Click(object sender, System.EventArgs e)
		{
			// OK takes the selection; Back leaves the browser without one.
			if( (btnMode)btnLeft.Tag == btnMode.btnMode_ok )
				Accept();
			else
				Cancel();
		}

		private void btnRight_Click(object sender, System.EventArgs e)
		{
			// Next takes the selection; Cancel leaves the browser without one.
			if( (btnMode)btnRight.Tag == btnMode.btnMode_next )
				Accept();
			else
				Cancel();
		}

		private void BackupItemBrowser_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			m_shb.Cleanup();
			BBDialog_FormClosing( sender, e );
		}

		private void BackupItemBrowser_SizeChanged(object sender, System.EventArgs e) {
			if( m_asymmBkg != null ) {
			// Resize background
				Size thisSize = this.Size;
				m_asymmBkg.SetSize( thisSize );
				this.Region = null;
				this.Region = m_asymmBkg.GetRegion();
			}
		}
		
		private void btnMax_Click(object sender, System.EventArgs e)
		{
			if( m_maximized )
			{
				WindowState = FormWindowState.Normal;
				m_maximized = false;
			}
			else
			{
				WindowState = FormWindowState.Maximized;
				m_maximized = true;
			}

		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Cancel();
		}

		private delegate void GetDriveListDelegate ();

		private enum btnMode
		{
			btnMode_back	= 1,
			btnMode_next	= 2,
			btnMode_ok		= 3,
			btnMode_cancel	= 4,
		}
	}
}
