/*
 * Lets the user pick which file extensions of one category to exclude on the current drive, and
 * shows how many files and bytes the picked ones cover. The constructor binds three parallel
 * ArrayLists (byte sizes, selection flags and file counts) to the category's lists in the shared
 * Globals instance. Because these are the same list objects, every checkbox change and every added
 * extension goes straight into shared state. The row-check handler and the select-all handler
 * guard each other with two flags so they do not re-enter. Next only has to store the tri-state of
 * the select-all box before the dialog fades out.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using GalmeNia;
using ExtTracking;

namespace Taldaren.WinUI
{
	/// <summary>
	/// Dialog for choosing the file type exclusions of one category.
	/// </summary>
	public class ExcludeFilterExpert : Form
	{
		/// <summary>
		/// Supplies the fixed background image, the form's minimum size and the clipping region
		/// that gives the borderless form its outline.
		/// </summary>
		private GalmeNia.AsymmetricalBackground m_asymmBkg;
		private GalmeNia.ResourceLoader m_resLoader;
		/// <summary>
		/// Screen position of the last drag step; each MouseMove moves the window by the difference
		/// from it and then replaces it.
		/// </summary>
		private int m_mouseX;
		private int m_mouseY;

		/// <summary>
		/// These three lists are indexed like the rows of lvExclude and are the Globals lists
		/// themselves. Sizes and counts are read back as boxed long, and flags as boxed bool.
		/// </summary>
		private System.Collections.ArrayList m_item_size;
		private System.Collections.ArrayList m_item_sel;
		private System.Collections.ArrayList m_item_num;

		/// <summary>
		/// Row count used by every loop in place of lvExclude.Items.Count, so it must grow together
		/// with the lists.
		/// </summary>
		private long m_item_count;
		private long m_total_selected;
		private long m_num_selected;
		/// <summary>
		/// m_bSelectAll is set while chkSelectAll checks every row, so the per-row handler leaves
		/// the box alone. m_bItemCheck is set while the row handler runs, so the box state it
		/// writes does not restart select-all.
		/// </summary>
		private bool m_bSelectAll;
		private bool m_bItemCheck;

		private Globals.EXT_TYPE m_type;
		/// <summary>
		/// Static, so every instance of the dialog shares one reference, and it is reassigned in
		/// each constructor.
		/// </summary>
		private static ExtTracking.Globals m_gbl;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.Label lblTotalSize;
		private System.Windows.Forms.Label lblTotalFiles;
		private System.Windows.Forms.Label lblSizeSelected;
		private System.Windows.Forms.Label lblFilesSelected;
		private System.Windows.Forms.ListView lvExclude;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.ColumnHeader colFilesSelected;
		private System.Windows.Forms.ColumnHeader colSizeSelected;
		private System.Windows.Forms.Label lblCategory;
		private System.Windows.Forms.PictureBox pb1;
		private System.Windows.Forms.TextBox txtNewExt;
		private System.Windows.Forms.Button btnAddExt;
		private System.Windows.Forms.CheckBox chkSelectAll;
		private System.Windows.Forms.Label lblExtDesc;
		private System.Windows.Forms.Label LblTotalText;

		//-----------------------------------------------------------------------
		public ExcludeFilterExpert( Globals.EXT_TYPE type )
		{
			// Must run first, because every later line writes to controls it creates.
			InitializeComponent();
			
			m_gbl		= Globals.GetInstance();
			m_type		= type;
			m_bSelectAll = false;
			m_bItemCheck = false;

			m_resLoader = ResourceLoader.GetInstance();
			m_asymmBkg = new AsymmetricalBackground("BounceBack.BBControlCenter.Dialog.ExclusionsDialogExpert.Background");
			// The minimum size is taken from the unscaled background, then the form is scaled by
			// the loader's factor.
			MinimumSize = m_asymmBkg.GetSize();
			Scale( m_resLoader.GetScalingFactor() );

			// Each case reads the category's stored count, adds that many rows from its name list,
			// then binds the three fields to the matching lists. For example, a count of 3 gives
			// three rows showing "0" and "0 B" until check handling fills in real values.
			switch( m_type )
			{
				case Globals.EXT_TYPE.PIC:
					m_item_count = m_gbl.drvPicCnt;
					lblDesc.Text = m_resLoader.LoadString("EXCL0055");
					lblExtDesc.Text = "";
					pb1.Image = m_resLoader.LoadBitmap("BounceBack.BBControlCenter.Image.ExclusionDialog.Camera");
					for ( int ii = 0; ii < m_item_count; ii++ )
						AddListItem( (string)m_gbl.drvPic_x[ii] );
					m_item_size = m_gbl.drvPic_z;
					m_item_sel = m_gbl.drvPic_s;
					m_item_num = m_gbl.drvPic_n;
					break;
				case Globals.EXT_TYPE.VID:
					m_item_count = m_gbl.drvVidCnt;
					lblDesc.Text = m_resLoader.LoadString("EXCL0056");
					lblExtDesc.Text = "";
					pb1.Image = m_resLoader.LoadBitmap("BounceBack.BBControlCenter.Image.ExclusionDialog.Reel");
					for ( int ii = 0; ii < m_item_count; ii++ )
						AddListItem( (string)m_gbl.drvVid_x[ii] );
					m_item_size = m_gbl.drvVid_z;
					m_item_sel = m_gbl.drvVid_s;
					m_item_num = m_gbl.drvVid_n;
					break;
				case Globals.EXT_TYPE.MUS:
					m_item_count = m_gbl.drvMusCnt;
					lblDesc.Text = m_resLoader.LoadString("EXCL0057");
					lblExtDesc.Text = "";
					pb1.Image = m_resLoader.LoadBitmap("BounceBack.BBControlCenter.Image.ExclusionDialog.Gclef");
					for ( int ii = 0; ii < m_item_count; ii++ )
						AddListItem( (string)m_gbl.drvMus_x[ii] );
					m_item_size = m_gbl.drvMus_z;
					m_item_sel = m_gbl.drvMus_s;
					m_item_num = m_gbl.drvMus_n;
					break;
				case Globals.EXT_TYPE.OFF:
					m_item_count = m_gbl.drvOffCnt;
					lblDesc.Text = m_resLoader.LoadString("EXCL0058");
					lblExtDesc.Text = "";
					pb1.Image = m_resLoader.LoadBitmap("BounceBack.BBControlCenter.Image.ExclusionDialog.Filecabinet");
					for ( int ii = 0; ii < m_item_count; ii++ )
						AddListItem( (string)m_gbl.drvOff_x[ii] );
					m_item_size = m_gbl.drvOff_z;
					m_item_sel = m_gbl.drvOff_s;
					m_item_num = m_gbl.drvOff_n;
					break;
				case Globals.EXT_TYPE.OTH:
					m_item_count = m_gbl.drvOthCnt;
					lblDesc.Text = m_resLoader.LoadString("EXCL0059");
					lblExtDesc.Text = "";
					pb1.Image = m_resLoader.LoadBitmap("BounceBack.BBControlCenter.Image.ExclusionDialog.Folder");
					for ( int ii = 0; ii < m_item_count; ii++ )
						AddListItem( (string)m_gbl.drvOth_x[ii] );
					m_item_size = m_gbl.drvOth_z;
					m_item_sel = m_gbl.drvOth_s;
					m_item_num = m_gbl.drvOth_n;
					break;
			} // end switch

			lblCategory.Text		= m_resLoader.LoadString("EXCL0046");
			lblFilesSelected.Text	= m_resLoader.LoadString("EXCL0047");
			lblSizeSelected.Text	= m_resLoader.LoadString("EXCL0048");
			btnAddExt.Text			= m_resLoader.LoadString("EXCL0049");
			btnNext.Text			= m_resLoader.LoadString("BUTN0016");
			btnBack.Text			= m_resLoader.LoadString("BUTN0008");

			// Comes after the switch so that the lists read by LoadSelections and by the check
			// handler are already bound.
			LoadSelections();	// Load saved file selections.
		}

		//-----------------------------------------------------------------------
		private void ExcludeFilterExpert_Shown(object sender, System.EventArgs e)
		{		
			// Fade from black into the window
			if (Fader.WantFading())
			{
				// The handler does not return until the fader has raised Opacity to 1.0. It pumps
				// messages every 50 ms so the fade can progress and the form can repaint.
				this.Opacity = 0.0;
				Fader f = new Fader(this);
				f.FadeIn();
				while (this.Opacity < 1.0)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
			}								
		}

		//-----------------------------------------------------------------------
		private void AddListItem( string ext )
		{

			// Adds one subitem per column (type, files, size) with zero placeholders, using image
			// index 0.
			ListViewItem lvi = new ListViewItem( ext, 0 );
			lvi.SubItems.Add( "0" );
			lvi.SubItems.Add( "0 B" );
			lvExclude.Items.Add( lvi );
		}

		//-----------------------------------------------------------------------
		private void ExcludeFilterNovice_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics      graphics;

			graphics = e.Graphics;
			// Paints the background image at the origin at its own size, not at the form's current
			// size.
			graphics.DrawImage((Image)m_asymmBkg.GetImage(),0,0,m_asymmBkg.GetWidth(),m_asymmBkg.GetHeight());			
		}

		//-----------------------------------------------------------------------
		public void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified spec)
		{
			// Raises any requested width or height to MinimumSize before passing the bounds on.
			if ( ! m_asymmBkg.Equals(0) )
			{
				if ( width < MinimumSize.Width ) 
					width = MinimumSize.Width;
				if ( height < MinimumSize.Height )
					height = MinimumSize.Height;
			}

			base.SetBoundsCore (x,y,width,height,spec);
		}
		
		//-----------------------------------------------------------------------
		private void ExcludeFilterNovice_SizeChanged(object sender, System.EventArgs e)
		{
			if ( m_asymmBkg != null )
			{			
				// Keeps the background the same size as the form and swaps in its region, so the
				// visible outline follows the form on every resize.
				m_asymmBkg.SetSize(Size);
				Region = m_asymmBkg.GetRegion();
			}
		}

		//-----------------------------------------------------------------------
		private void ExcludeFilterNovice_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The form has no border, so it is dragged by hand. A left press records where the
			// drag starts, in screen coordinates.
			if ( e.Button == MouseButtons.Left )
			{
				Point p = this.PointToScreen(new Point(e.X,e.Y));
				m_mouseX = p.X;
				m_mouseY = p.Y;	
			}
		}

		//-----------------------------------------------------------------------
		private void ExcludeFilterNovice_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Left )
			{
				Point p = this.PointToScreen(new Point(e.X,e.Y));
				if ( m_mouseX != p.X || m_mouseY != p.Y )
				{			
					// Example: pressed at (100,200) and now at (110,195), the window moves by
					// (+10,-5) and the stored point becomes (110,195).
					this.DesktopLocation = new Point( this.DesktopLocation.X + p.X - m_mouseX, this.DesktopLocation.Y + p.Y - m_mouseY );
					this.m_mouseX = p.X;			
					this.m_mouseY = p.Y;	
				}
			}
		}

		//-----------------------------------------------------------------------
		private void btnAddExt_Click(object sender, System.EventArgs e)
		{
			try 
			{
				// Is extension defined?
				string ext = txtNewExt.Text.ToUpper();
				// The box is cleared and refocused before any check, so every outcome leaves it
				// empty and ready for the next entry.
				txtNewExt.Text = "";
				txtNewExt.Focus();
				
				// A name already used in any of the five categories on this drive is refused.
				if ( DefinedExtension( ext ) )
				{
					MessageBox.Show( m_resLoader.LoadString("EXCL0060"), m_resLoader.LoadUntranslatedString("BAPP0001") );
					return;
				}

				// Is there any files on drive? 
				long cnt_size = Globals.extract.ExclusionsSizeExtension( ext, m_gbl.drvCurrent.drive );
				// An extension with no bytes on the current drive is refused. Its file count is
				// only queried after this check passes.
				if ( cnt_size == 0 )
				{
					MessageBox.Show( m_resLoader.LoadString("EXCL0061"), m_resLoader.LoadUntranslatedString("BAPP0001") );
					return;
				}
			
				long cnt_num = Globals.extract.ExclusionsNumExtension( ext, m_gbl.drvCurrent.drive );

				// start adding values to lists
				m_item_size.Add( cnt_size );
				m_item_num.Add( cnt_num );
				m_item_sel.Add( true );
				m_item_count++;

				// Adds the name to the current drive's extension list for this category and bumps
				// the category's count. A later dialog for the same category then includes this
				// row.
				switch( m_type )
				{
					case Globals.EXT_TYPE.PIC:
						m_gbl.Drv[m_gbl.drv_index].lstPic_ext.objArray.Add( ext );
						m_gbl.drvPicCnt++;
						break;
					case Globals.EXT_TYPE.VID:
						m_gbl.Drv[m_gbl.drv_index].lstVid_ext.objArray.Add( ext );
						m_gbl.drvVidCnt++;
						break;
					case Globals.EXT_TYPE.MUS:
						m_gbl.Drv[m_gbl.drv_index].lstMus_ext.objArray.Add( ext );
						m_gbl.drvMusCnt++;
						break;
					case Globals.EXT_TYPE.OFF:
						m_gbl.Drv[m_gbl.drv_index].lstOff_ext.objArray.Add( ext );
						m_gbl.drvOffCnt++;
						break;
					case Globals.EXT_TYPE.OTH:
						m_gbl.Drv[m_gbl.drv_index].lstOth_ext.objArray.Add( ext );
						m_gbl.drvOthCnt++;
						break;
				}

				// update list
				ListViewItem lvi = new ListViewItem( ext, 0 );
				lvi.SubItems.Add( "0" );
				lvi.SubItems.Add( "0.0 KB" );
				lvi.Checked = true;
				lvExclude.Items.Add( lvi );
				lvExclude.EnsureVisible( lvExclude.Items.Count - 1 );
			}
			catch( Exception ex )
			{
				string s = ex.ToString();
			}
		}

		//-----------------------------------------------------------------------
		private bool DefinedExtension( string ext )
		{
			// Verify that ext isn't already defined to this drive
			foreach( string s in m_gbl.drvPic_x )
				if ( ext == s )	return true;
			// Plain case-sensitive equality against all five categories' name lists.
			foreach( string s in m_gbl.drvVid_x )
				if ( ext == s )	return true;
			foreach( string s in m_gbl.drvMus_x )
				if ( ext == s )	return true;
			foreach( string s in m_gbl.drvOff_x )
				if ( ext == s )	return true;
			foreach( string s in m_gbl.drvOth_x )
				if ( ext == s )	return true;
			return false;
		}

		//-----------------------------------------------------------------------
		private void txtNewExt_TextChanged(object sender, System.EventArgs e)
		{
			// Any non-empty text, including spaces only, enables Add.
			if ( txtNewExt.Text.Length > 0 )
				btnAddExt.Enabled = true;
			else
				btnAddExt.Enabled = false;
		}

		//-----------------------------------------------------------------------
		private void LoadSelections()
		{
			// Copies the stored flags onto the checkboxes row by row. Each list must hold at least
			// m_item_count entries.
			for ( int ii = 0; ii < m_item_count; ii++ )
			{
				if ( (bool) m_item_sel[ii] )
					lvExclude.Items[ii].Checked = true;
				else
					lvExclude.Items[ii].Checked = false;
			}
		}

		//-----------------------------------------------------------------------
		private void GetSelectedSize()
		{
			// Sums size and count over the selected rows only. Example: sizes 1000 and 2500,
			// counts 3 and 7, with only the second selected, give 2500 bytes and 7 files.
			m_total_selected = 0;
			m_num_selected = 0;
			for ( int ii = 0; ii < m_item_count; ii++ )
			{
				if ( (bool) m_item_sel[ii] )
				{
					m_total_selected += (long) m_item_size[ii];
					m_num_selected += (long) m_item_num[ii];
				}
			}

			lblTotalSize.Text = m_gbl.GetSizeDisplay( m_total_selected );
			lblTotalFiles.Text = m_num_selected.ToString();
		}

		//-----------------------------------------------------------------------
		private void lvExclude_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			// Stores the new flag in the shared list, shows real or zero values in the row, then
			// sets chkSelectAll. With 5 rows, checking the fifth makes it Checked, unchecking one
			// of five makes it Indeterminate, and unchecking the last makes it Unchecked.
			m_bItemCheck = true;
			int ii = e.Item.Index;
			if ( lvExclude.Items[ii].Checked )
			{
				// true = item is checked
				m_item_sel[ii] = true;
				// Sizes are converted to float here before formatting.
				lvExclude.Items[ii].SubItems[2].Text = m_gbl.GetSizeDisplay( Convert.ToSingle( m_item_size[ii] ) );
				lvExclude.Items[ii].SubItems[1].Text = m_item_num[ii].ToString();
				if ( !m_bSelectAll )
				{
					if ( lvExclude.CheckedItems.Count == m_item_count )
						this.chkSelectAll.CheckState = CheckState.Checked;
					else
						this.chkSelectAll.CheckState = CheckState.Indeterminate; 
				}
			}
			else
			{
				// false = item is not checked
				m_item_sel[ii] = false;
				lvExclude.Items[ii].SubItems[2].Text = m_gbl.GetSizeDisplay( 0f ); 
				lvExclude.Items[ii].SubItems[1].Text = "0"; 
				if ( !m_bSelectAll )
				{
					if ( lvExclude.CheckedItems.Count == 0 )
						this.chkSelectAll.CheckState = CheckState.Unchecked;
					else
						this.chkSelectAll.CheckState = CheckState.Indeterminate;
				}
			}
			// Totals are recomputed after each single change, so a select-all over n rows
			// recomputes them n times.
			GetSelectedSize();
			m_bItemCheck = false;
		}

		//-----------------------------------------------------------------------
		private void chkSelectAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// Ignores box changes made by the row handler. Unchecked clears every row, while
			// Checked or Indeterminate checks every row.
			if ( m_bItemCheck ) return;

			m_bSelectAll = true;
			if ( chkSelectAll.CheckState == CheckState.Unchecked )
			{
				for ( int ii = 0; ii < m_item_count; ii++ )
					lvExclude.Items[ii].Checked = false;
			}
			else
			{
				for ( int ii = 0; ii < m_item_count; ii++ )
					lvExclude.Items[ii].Checked = true;
			}
			m_bSelectAll =  false;
		}

		//-----------------------------------------------------------------------
		private void lblCategory_Click(object sender, System.EventArgs e)
		{
			// Clicking the label cycles the box. Checked becomes unchecked (rows cleared),
			// Indeterminate becomes Unchecked, and Unchecked becomes Checked (rows checked).
			if ( chkSelectAll.CheckState == CheckState.Checked )
			{
				chkSelectAll.Checked = false;
				return;
			}
			if ( chkSelectAll.CheckState == CheckState.Indeterminate )
			{
				chkSelectAll.Checked = false;
				chkSelectAll.CheckState = CheckState.Unchecked;
				// emulate checked state,  Visible Property wasn't working, User must know state
				chkSelectAll_CheckedChanged(null, null);
				return;
			}
			chkSelectAll.Checked = true;
		}

		//-----------------------------------------------------------------------
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Save Check State
			switch( m_type )
			{
				// Only the box's tri-state is saved here. The per-row flags were already written
				// into the shared lists as they changed.
				case Globals.EXT_TYPE.PIC:
					m_gbl.drvPicChk = chkSelectAll.CheckState;
					break;
				case Globals.EXT_TYPE.VID:
					m_gbl.drvVidChk = chkSelectAll.CheckState;
					break;
				case Globals.EXT_TYPE.MUS:
					m_gbl.drvMusChk = chkSelectAll.CheckState;
					break;
				case Globals.EXT_TYPE.OFF:
					m_gbl.drvOffChk = chkSelectAll.CheckState;
					break;
				case Globals.EXT_TYPE.OTH:
					m_gbl.drvOthChk = chkSelectAll.CheckState;
					break;
			}

			// Fade form out of view
			Fader f = new Fader(this);
			// The designer sets btnNext's DialogResult to OK, which closes the modal dialog after
			// the blocking fade.
			f.FadeOutBlocking();
		}

		//-----------------------------------------------------------------------
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			// Fade form out of view (users want fade even when wizard is cancelled)
			Fader f = new Fader(this);
			// Back (DialogResult Cancel) only fades. Flag changes and added extensions remain in
			// the shared lists, and only the select-all state goes unsaved.
			f.FadeOutBlocking();	
		}

		/// <summary>
		/// Disposes the designer's component container, which owns toolTip1.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExcludeFilterExpert));
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblDesc = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.btnNext = new System.Windows.Forms.Button();
			this.btnBack = new System.Windows.Forms.Button();
			this.lblTotalSize = new System.Windows.Forms.Label();
			this.lblTotalFiles = new System.Windows.Forms.Label();
			this.lblSizeSelected = new System.Windows.Forms.Label();
			this.lblFilesSelected = new System.Windows.Forms.Label();
			this.lvExclude = new System.Windows.Forms.ListView();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colFilesSelected = new System.Windows.Forms.ColumnHeader();
			this.colSizeSelected = new System.Windows.Forms.ColumnHeader();
			this.lblExtDesc = new System.Windows.Forms.Label();
			this.lblCategory = new System.Windows.Forms.Label();
			this.pb1 = new System.Windows.Forms.PictureBox();
			this.txtNewExt = new System.Windows.Forms.TextBox();
			this.btnAddExt = new System.Windows.Forms.Button();
			this.chkSelectAll = new System.Windows.Forms.CheckBox();
			this.LblTotalText = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pb1)).BeginInit();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.AccessibleDescription = null;
			this.lblTitle.AccessibleName = null;
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Name = "lblTitle";
			this.toolTip1.SetToolTip(this.lblTitle, resources.GetString("lblTitle.ToolTip"));
			// 
			// lblDesc
			// 
			this.lblDesc.AccessibleDescription = null;
			this.lblDesc.AccessibleName = null;
			resources.ApplyResources(this.lblDesc, "lblDesc");
			this.lblDesc.BackColor = System.Drawing.Color.Transparent;
			this.lblDesc.ForeColor = System.Drawing.Color.White;
			this.lblDesc.Name = "lblDesc";
			this.toolTip1.SetToolTip(this.lblDesc, resources.GetString("lblDesc.ToolTip"));
			// 
			// btnNext
			// 
			this.btnNext.AccessibleDescription = null;
			this.btnNext.AccessibleName = null;
			resources.ApplyResources(this.btnNext, "btnNext");
			this.btnNext.BackgroundImage = null;
			this.btnNext.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnNext.ForeColor = System.Drawing.Color.Black;
			this.btnNext.Name = "btnNext";
			this.toolTip1.SetToolTip(this.btnNext, resources.GetString("btnNext.ToolTip"));
			this.btnNext.UseVisualStyleBackColor = true;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnBack
			// 
			this.btnBack.AccessibleDescription = null;
			this.btnBack.AccessibleName = null;
			resources.ApplyResources(this.btnBack, "btnBack");
			this.btnBack.BackgroundImage = null;
			this.btnBack.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnBack.ForeColor = System.Drawing.Color.Black;
			this.btnBack.Name = "btnBack";
			this.toolTip1.SetToolTip(this.btnBack, resources.GetString("btnBack.ToolTip"));
			this.btnBack.UseVisualStyleBackColor = true;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// lblTotalSize
			// 
			this.lblTotalSize.AccessibleDescription = null;
			this.lblTotalSize.AccessibleName = null;
			resources.ApplyResources(this.lblTotalSize, "lblTotalSize");
			this.lblTotalSize.BackColor = System.Drawing.Color.Transparent;
			this.lblTotalSize.ForeColor = System.Drawing.Color.Black;
			this.lblTotalSize.Name = "lblTotalSize";
			this.toolTip1.SetToolTip(this.lblTotalSize, resources.GetString("lblTotalSize.ToolTip"));
			// 
			// lblTotalFiles
			// 
			this.lblTotalFiles.AccessibleDescription = null;
			this.lblTotalFiles.AccessibleName = null;
			resources.ApplyResources(this.lblTotalFiles, "lblTotalFiles");
			this.lblTotalFiles.BackColor = System.Drawing.Color.Transparent;
			this.lblTotalFiles.ForeColor = System.Drawing.Color.Black;
			this.lblTotalFiles.Name = "lblTotalFiles";
			this.toolTip1.SetToolTip(this.lblTotalFiles, resources.GetString("lblTotalFiles.ToolTip"));
			// 
			// lblSizeSelected
			// 
			this.lblSizeSelected.AccessibleDescription = null;
			this.lblSizeSelected.AccessibleName = null;
			resources.ApplyResources(this.lblSizeSelected, "lblSizeSelected");
			this.lblSizeSelected.BackColor = System.Drawing.Color.Transparent;
			this.lblSizeSelected.ForeColor = System.Drawing.Color.Black;
			this.lblSizeSelected.Name = "lblSizeSelected";
			this.toolTip1.SetToolTip(this.lblSizeSelected, resources.GetString("lblSizeSelected.ToolTip"));
			// 
			// lblFilesSelected
			// 
			this.lblFilesSelected.AccessibleDescription = null;
			this.lblFilesSelected.AccessibleName = null;
			resources.ApplyResources(this.lblFilesSelected, "lblFilesSelected");
			this.lblFilesSelected.BackColor = System.Drawing.Color.Transparent;
			this.lblFilesSelected.ForeColor = System.Drawing.Color.Black;
			this.lblFilesSelected.Name = "lblFilesSelected";
			this.toolTip1.SetToolTip(this.lblFilesSelected, resources.GetString("lblFilesSelected.ToolTip"));
			// 
			// lvExclude
			// 
			this.lvExclude.AccessibleDescription = null;
			this.lvExclude.AccessibleName = null;
			this.lvExclude.Activation = System.Windows.Forms.ItemActivation.OneClick;
			resources.ApplyResources(this.lvExclude, "lvExclude");
			this.lvExclude.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(236)), ((System.Byte)(242)), ((System.Byte)(255)));
			this.lvExclude.BackgroundImage = null;
			this.lvExclude.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lvExclude.CheckBoxes = true;
			this.lvExclude.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																																							 this.colType,
																																							 this.colFilesSelected,
																																							 this.colSizeSelected});
			this.lvExclude.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.lvExclude.MultiSelect = false;
			this.lvExclude.Name = "lvExclude";
			this.lvExclude.ShowGroups = false;
			this.toolTip1.SetToolTip(this.lvExclude, resources.GetString("lvExclude.ToolTip"));
			this.lvExclude.UseCompatibleStateImageBehavior = false;
			this.lvExclude.View = System.Windows.Forms.View.Details;
			this.lvExclude.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvExclude_ItemChecked);
			// 
			// colType
			// 
			resources.ApplyResources(this.colType, "colType");
			// 
			// colFilesSelected
			// 
			resources.ApplyResources(this.colFilesSelected, "colFilesSelected");
			// 
			// colSizeSelected
			// 
			resources.ApplyResources(this.colSizeSelected, "colSizeSelected");
			// 
			// lblExtDesc
			// 
			this.lblExtDesc.AccessibleDescription = null;
			this.lblExtDesc.AccessibleName = null;
			resources.ApplyResources(this.lblExtDesc, "lblExtDesc");
			this.lblExtDesc.BackColor = System.Drawing.Color.Transparent;
			this.lblExtDesc.ForeColor = System.Drawing.Color.White;
			this.lblExtDesc.Name = "lblExtDesc";
			this.toolTip1.SetToolTip(this.lblExtDesc, resources.GetString("lblExtDesc.ToolTip"));
			// 
			// lblCategory
			// 
			this.lblCategory.AccessibleDescription = null;
			this.lblCategory.AccessibleName = null;
			resources.ApplyResources(this.lblCategory, "lblCategory");
			this.lblCategory.BackColor = System.Drawing.Color.Transparent;
			this.lblCategory.ForeColor = System.Drawing.Color.Black;
			this.lblCategory.Name = "lblCategory";
			this.toolTip1.SetToolTip(this.lblCategory, resources.GetString("lblCategory.ToolTip"));
			this.lblCategory.Click += new System.EventHandler(this.lblCategory_Click);
			// 
			// pb1
			// 
			this.pb1.AccessibleDescription = null;
			this.pb1.AccessibleName = null;
			resources.ApplyResources(this.pb1, "pb1");
			this.pb1.BackColor = System.Drawing.Color.Transparent;
			this.pb1.BackgroundImage = null;
			this.pb1.Font = null;
			this.pb1.ImageLocation = null;
			this.pb1.Name = "pb1";
			this.pb1.TabStop = false;
			this.toolTip1.SetToolTip(this.pb1, resources.GetString("pb1.ToolTip"));
			// 
			// txtNewExt
			// 
			this.txtNewExt.AccessibleDescription = null;
			this.txtNewExt.AccessibleName = null;
			resources.ApplyResources(this.txtNewExt, "txtNewExt");
			this.txtNewExt.BackgroundImage = null;
			this.txtNewExt.Font = null;
			this.txtNewExt.Name = "txtNewExt";
			this.toolTip1.SetToolTip(this.txtNewExt, resources.GetString("txtNewExt.ToolTip"));
			this.txtNewExt.TextChanged += new System.EventHandler(this.txtNewExt_TextChanged);
			// 
			// btnAddExt
			// 
			this.btnAddExt.AccessibleDescription = null;
			this.btnAddExt.AccessibleName = null;
			resources.ApplyResources(this.btnAddExt, "btnAddExt");
			this.btnAddExt.BackgroundImage = null;
			this.btnAddExt.Font = null;
			this.btnAddExt.Name = "btnAddExt";
			this.toolTip1.SetToolTip(this.btnAddExt, resources.GetString("btnAddExt.ToolTip"));
			this.btnAddExt.UseVisualStyleBackColor = true;
			this.btnAddExt.Click += new System.EventHandler(this.btnAddExt_Click);
			// 
			// chkSelectAll
			// 
			this.chkSelectAll.AccessibleDescription = null;
			this.chkSelectAll.AccessibleName = null;
			resources.ApplyResources(this.chkSelectAll, "chkSelectAll");
			this.chkSelectAll.BackgroundImage = null;
			this.chkSelectAll.Font = null;
			this.chkSelectAll.Name = "chkSelectAll";
			this.toolTip1.SetToolTip(this.chkSelectAll, resources.GetString("chkSelectAll.ToolTip"));
			this.chkSelectAll.UseVisualStyleBackColor = true;
			this.chkSelectAll.CheckedChanged += new System.EventHandler(this.chkSelectAll_CheckedChanged);
			// 
			// LblTotalText
			// 
			this.LblTotalText.AccessibleDescription = null;
			this.LblTotalText.AccessibleName = null;
			resources.ApplyResources(this.LblTotalText, "LblTotalText");
			this.LblTotalText.BackColor = System.Drawing.Color.Transparent;
			this.LblTotalText.ForeColor = System.Drawing.Color.Black;
			this.LblTotalText.Name = "LblTotalText";
			this.toolTip1.SetToolTip(this.LblTotalText, resources.GetString("LblTotalText.ToolTip"));
			// 
			// ExcludeFilterExpert
			// 
			this.AcceptButton = this.btnNext;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(245)), ((System.Byte)(244)), ((System.Byte)(235)));
			this.BackgroundImage = null;
			this.CancelButton = this.btnBack;
			this.ControlBox = false;
			this.Controls.Add(this.lblSizeSelected);
			this.Controls.Add(this.LblTotalText);
			this.Controls.Add(this.lblExtDesc);
			this.Controls.Add(this.lblFilesSelected);
			this.Controls.Add(this.chkSelectAll);
			this.Controls.Add(this.pb1);
			this.Controls.Add(this.btnAddExt);
			this.Controls.Add(this.txtNewExt);
			this.Controls.Add(this.lblCategory);
			this.Controls.Add(this.lblTotalSize);
			this.Controls.Add(this.lblTotalFiles);
			this.Controls.Add(this.lvExclude);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExcludeFilterExpert";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ExcludeFilterNovice_Paint);
			this.SizeChanged += new System.EventHandler(this.ExcludeFilterNovice_SizeChanged);
			this.Shown += new System.EventHandler(this.ExcludeFilterExpert_Shown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ExcludeFilterNovice_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ExcludeFilterNovice_MouseMove);
			((System.ComponentModel.ISupportInitialize)(this.pb1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
