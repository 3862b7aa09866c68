/*
 * Lets the user size and format a new partition and writes the choice into m_pPart. The
 * constructor stores the target partition, an optional device partition and the options flag. The
 * Load handler converts the target's 512-byte sector count to whole megabytes and caps the spin
 * box at that figure. For a diagnostic device partition, it copies that partition's length and
 * locks both size and format. On OK, the megabyte value is turned back into sectors only if it
 * changed, and the combo index sets the format name and the partition type byte.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GalmeNia;
using TALDARENControls;

namespace MelroTix
{
	public partial class CCreatePartition : BBDialog
	{
		private const uint kMinPartitionSize = 260u;
		
		CPartitionList.DrivePartition m_pPart;
		CPartitionList.DrivePartition m_pDevPart;
		
		/// <summary>
		/// Size in whole megabytes (10^6 bytes), computed at load. OK compares the spin box against
		/// it to tell whether the user changed the size.
		/// </summary>
		uint n32StartLength;
		
		int m_mouseX;
		int m_mouseY;
		bool m_bOptions;
		
		private IContainer components;
		private TALDARENControls.TALDARENButton btnCancel;
		private TALDARENControls.TALDARENButton btnOK;
		private System.Windows.Forms.ComboBox comboFormat;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Label txtMinSize;
		private System.Windows.Forms.Label lblCapacity;
		private System.Windows.Forms.Label lblFormat;
		private System.Windows.Forms.Label lblMax;
		private System.Windows.Forms.Label lblMin;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label txtMaxSize;
		private System.Windows.Forms.Label txtDiagFormat;
		private System.Windows.Forms.NumericUpDown upDwnCapacity;
		
		
		/// <summary>
		/// A non-null pDevPart disables the format choice even when that partition is not
		/// diagnostic.
		/// </summary>
		public CCreatePartition( CPartitionList.DrivePartition pPart, 
		                         CPartitionList.DrivePartition pDevPart, 
		                         bool bOptions)
		{
			m_pPart = pPart;
			m_pDevPart = pDevPart;
			m_bOptions = bOptions;
			
			InitializeComponent();
			
			if (Fader.WantFading())
			{
				this.Opacity = 0;
			}
			else
			{
				this.Opacity = 1;
			}
			
			if (pDevPart != null)
			{
				comboFormat.Enabled = false;				
			}
		}
		
		
		/// Clean up any resources being used.
		protected override void Dispose(bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			this.components = new Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(CCreatePartition));
			this.btnOK = new global::TALDARENControls.TALDARENButton();
			this.btnCancel = new global::TALDARENControls.TALDARENButton();
			this.lblCapacity = new global::System.Windows.Forms.Label();
			this.lblFormat = new global::System.Windows.Forms.Label();
			this.comboFormat = new global::System.Windows.Forms.ComboBox();
			this.lblMin = new global::System.Windows.Forms.Label();
			this.txtMinSize = new global::System.Windows.Forms.Label();
			this.txtMaxSize = new global::System.Windows.Forms.Label();
			this.lblMax = new global::System.Windows.Forms.Label();
			this.lblTitle = new global::System.Windows.Forms.Label();
			this.upDwnCapacity = new global::System.Windows.Forms.NumericUpDown();
			this.errorProvider = new global::System.Windows.Forms.ErrorProvider(this.components);
			this.txtDiagFormat = new global::System.Windows.Forms.Label();
			((global::System.ComponentModel.ISupportInitialize)(this.upDwnCapacity)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.BackColor = global::System.Drawing.Color.Transparent;
			this.btnOK.BottomMargin = 0F;
			this.btnOK.DesignModeResourceFile = "";
			this.btnOK.LeftMargin = 0F;
			this.btnOK.Name = "btnOK";
			this.btnOK.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnOK.RightMargin = 0F;
			this.btnOK.TopMargin = 0F;
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.WantShadow = false;
			this.btnOK.Click += new global::System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.BackColor = global::System.Drawing.Color.Transparent;
			this.btnCancel.BottomMargin = 0F;
			this.btnCancel.CausesValidation = false;
			this.btnCancel.DesignModeResourceFile = "";
			this.btnCancel.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.LeftMargin = 0F;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnCancel.RightMargin = 0F;
			this.btnCancel.TopMargin = 0F;
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			this.btnCancel.Click += new global::System.EventHandler(this.btnCancel_Click);
			// 
			// lblCapacity
			// 
			resources.ApplyResources(this.lblCapacity, "lblCapacity");
			this.lblCapacity.BackColor = global::System.Drawing.Color.Transparent;
			this.lblCapacity.Name = "lblCapacity";
			// 
			// lblFormat
			// 
			resources.ApplyResources(this.lblFormat, "lblFormat");
			this.lblFormat.BackColor = global::System.Drawing.Color.Transparent;
			this.lblFormat.Name = "lblFormat";
			// 
			// comboFormat
			// 
			resources.ApplyResources(this.comboFormat, "comboFormat");
			this.comboFormat.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboFormat.Items.AddRange(new object[] {
			                                	resources.GetString("comboFormat.Items"),
			                                	resources.GetString("comboFormat.Items1")});
			this.comboFormat.Name = "comboFormat";
			// 
			// lblMin
			// 
			resources.ApplyResources(this.lblMin, "lblMin");
			this.lblMin.BackColor = global::System.Drawing.Color.Transparent;
			this.lblMin.Name = "lblMin";
			// 
			// txtMinSize
			// 
			resources.ApplyResources(this.txtMinSize, "txtMinSize");
			this.txtMinSize.BackColor = global::System.Drawing.Color.Transparent;
			this.txtMinSize.Name = "txtMinSize";
			// 
			// txtMaxSize
			// 
			resources.ApplyResources(this.txtMaxSize, "txtMaxSize");
			this.txtMaxSize.BackColor = global::System.Drawing.Color.Transparent;
			this.txtMaxSize.Name = "txtMaxSize";
			// 
			// lblMax
			// 
			resources.ApplyResources(this.lblMax, "lblMax");
			this.lblMax.BackColor = global::System.Drawing.Color.Transparent;
			this.lblMax.Name = "lblMax";
			// 
			// lblTitle
			// 
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.BackColor = global::System.Drawing.Color.Transparent;
			this.lblTitle.ForeColor = global::System.Drawing.Color.White;
			this.lblTitle.Name = "lblTitle";
			// 
			// upDwnCapacity
			// 
			resources.ApplyResources(this.upDwnCapacity, "upDwnCapacity");
			this.upDwnCapacity.Maximum = new decimal(new int[] {
			                                         	2097152,
			                                         	0,
			                                         	0,
			                                         	0});
			this.upDwnCapacity.Minimum = new decimal(new int[] {
			                                         	8,
			                                         	0,
			                                         	0,
			                                         	0});
			this.upDwnCapacity.Name = "upDwnCapacity";
			this.upDwnCapacity.Value = new decimal(new int[] {
			                                       	260,
			                                       	0,
			                                       	0,
			                                       	0});
			this.upDwnCapacity.Validated += new global::System.EventHandler(this.upDwnCapacity_Validated);
			this.upDwnCapacity.Validating += new global::System.ComponentModel.CancelEventHandler(this.upDwnCapacity_Validating);
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// txtDiagFormat
			// 
			resources.ApplyResources(this.txtDiagFormat, "txtDiagFormat");
			this.txtDiagFormat.BackColor = global::System.Drawing.Color.Transparent;
			this.txtDiagFormat.Name = "txtDiagFormat";
			// 
			// CCreatePartition
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.ControlBox = false;
			this.Controls.Add(this.upDwnCapacity);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.txtMaxSize);
			this.Controls.Add(this.lblMax);
			this.Controls.Add(this.txtMinSize);
			this.Controls.Add(this.lblMin);
			this.Controls.Add(this.comboFormat);
			this.Controls.Add(this.lblFormat);
			this.Controls.Add(this.lblCapacity);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtDiagFormat);
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CCreatePartition";
			this.ShowInTaskbar = false;
			this.Load += new global::System.EventHandler(this.CCreatePartition_Load);
			this.MouseDown += new global::System.Windows.Forms.MouseEventHandler(this.CreatePartition_MouseDown);
			this.FormClosing += new global::System.Windows.Forms.FormClosingEventHandler(this.CCreatePartition_FormClosing);
			this.MouseMove += new global::System.Windows.Forms.MouseEventHandler(this.CreatePartition_MouseMove);
			((global::System.ComponentModel.ISupportInitialize)(this.upDwnCapacity)).EndInit();
			((global::System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
		}
		
		void btnOK_Click(object sender, EventArgs e)
		{	
			int i;
			
			decimal iOrigValue;
			decimal iNewValue;
			decimal iBytesPerSector;
			decimal iMBSize;
			decimal iSectorCount;
			
        	decimal iMaxValue = upDwnCapacity.Value;
        	
        	iOrigValue = new decimal(n32StartLength);
        	
        	// Equal values mean the size was left at its maximum, so the exact sector count is
        	// kept rather than rebuilt from truncated megabytes.
        	if (iOrigValue != iMaxValue)
        	{
        		iBytesPerSector = new decimal(512);
        		iMBSize = new decimal(1000);
        		// iOrigValue is reused here as a second factor of 1000, so the result is MB × 10^6
        		// bytes ÷ 512.
        		iOrigValue = new decimal(1000);
        	
        		// Example: 261 MB gives 261,000,000 / 512 = 509,765.625, and the uint cast
        		// truncates this to 509,765 sectors.
        		iNewValue = upDwnCapacity.Value * iOrigValue * iMBSize / iBytesPerSector;
        		
        		m_pPart.ulLength = (uint)iNewValue;
        	}
        	
			// An index of -1 matches no case and leaves the format unchanged; this happens in the
			// diagnostic case, where the hidden combo is never given a selection.
			i = comboFormat.SelectedIndex;
			switch (i)
			{
				case 0:
				{
					m_pPart.strFormat = "FAT32";
					m_pPart.chType = (byte)DLIB.DLIB_PARTITION_TYPE.PARTITION_FAT32;
				}
				break;
				
				case 1:
				{
					// NTFS is stored with the IFS partition type.
					m_pPart.strFormat = "NTFS";
					m_pPart.chType = (byte)DLIB.DLIB_PARTITION_TYPE.PARTITION_IFS;
				}
				break;
			}
			
			DialogResult = DialogResult.OK;
			
			Close();
		}
		
		void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			// The button also carries DialogResult Cancel and does not cause validation, so the
			// dialog can close while the capacity is invalid.
			Close();
		}

		void CreatePartition_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			BBDialog_MouseDown(sender, e);
		}

		void CreatePartition_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			BBDialog_MouseMove(sender, e);
		}

		void CCreatePartition_Load(object sender, EventArgs e)
		{
			ResourceLoader pInstance = ResourceLoader.GetInstance();	
			
			if (m_bOptions)
			{
				this.BackgroundImage = pInstance.LoadBitmap("BounceBack.BBControlCenter.Dialog.Standard332x228.Options.Background");
			}
			else
			{
				this.BackgroundImage = pInstance.LoadBitmap("BounceBack.BBControlCenter.Dialog.Standard332x228.Add.Background");
			}
			
			// The window shape is cut from the background bitmap's alpha, so the image must be set
			// before the region is built.
			this.Region = ResourceLoader.AlphaBitmapToRegion(this.BackgroundImage, 255, false);
			
			// Under custom scaling the form is scaled by the loader's factor; otherwise it is
			// sized to the bitmap exactly.
			if (RuntimeEnvironment.GetInstance().IsCustomScaling())
			{
				SizeF factor = pInstance.GetScalingFactor();
				this.Scale(factor);
			}
			else
			{
				this.Width = this.BackgroundImage.Width;
				this.Height = this.BackgroundImage.Height;
			}

			// text
			lblCapacity.Text = pInstance.LoadString("CCSW0032");
			lblMax.Text = pInstance.LoadString("CCSW0030");
			lblMin.Text = pInstance.LoadString("CCSW0031");
			lblFormat.Text = pInstance.LoadString("CCSW0033");
			btnOK.Text = pInstance.LoadString("BUTN0016");
			btnCancel.Text = pInstance.LoadString("BUTN0008");
			lblTitle.Text = pInstance.LoadString("CCSW0029");
			txtDiagFormat.Text = pInstance.LoadString("DUPB0080");
			
			// A diagnostic device partition fixes the size to its own length, so the spin box is
			// capped and disabled and the format combo is replaced by a label.
			if (m_pDevPart != null && m_pDevPart.bDiag)
			{
				//our partitions are in 512 byte blocks, windows Disk manager
				//displays partition sizes in MB
				
				m_pPart.ulLength = m_pDevPart.ulLength;
				
				uint nSize;
				
				// Sectors × 512 ÷ 10^6, truncated: for example, 1,000,000 sectors gives 512 MB.
				nSize = (uint)(m_pPart.ulLength * 512d / 1000d / 1000d);
				
				n32StartLength = nSize;
				
				upDwnCapacity.Maximum = new decimal(n32StartLength);

				// A stored size string takes precedence; otherwise the byte count is formatted by
				// CUtil.
				if (m_pPart.strSize != null)
				{
					txtMaxSize.Text = m_pPart.strSize;
				}
				else
				{
					CUtil util = CUtil.GetInstance();
					ulong ulMax = m_pPart.ulLength * 512ul;
					
					txtMaxSize.Text = util.TruncateSizeDisplay(ulMax);
				}
				
				upDwnCapacity.Enabled = false;

				uint NewValue;
				
				NewValue = (uint)(m_pDevPart.ulLength * 512d / 1000d / 1000d);
				
				upDwnCapacity.Text = NewValue.ToString();
				
				txtDiagFormat.Visible = true;

				comboFormat.Hide();

				txtMinSize.Text = pInstance.LoadString("DUPB0328");
			} 
			else
			{
				txtDiagFormat.Visible = false;
				
				// Here ulLength is the available space, so the spin box starts at its maximum.
				n32StartLength = (uint)(m_pPart.ulLength * 512d / 1000d / 1000d);
				
				// Example: 1234567 shows as "1,234,567 MB", and zero shows as "0 MB".
				txtMaxSize.Text = n32StartLength.ToString("###,###,##0 MB");
				
				upDwnCapacity.Maximum = new decimal(n32StartLength);
				upDwnCapacity.Text = n32StartLength.ToString();
				
				upDwnCapacity.Focus();
				
				// Any format other than exactly FAT32, including null, selects NTFS.
				if (String.Compare(m_pPart.strFormat, "FAT32") == 0)
				{
					comboFormat.SelectedIndex = 0;
				}
				else
				{
					comboFormat.SelectedIndex = 1;
				}
			}
			
			BBDialog_Load(sender, e);
		}

		void upDwnCapacity_Validating( object sender, CancelEventArgs e )
		{
			// A new partition takes at least kMinPartitionSize MB (the spin box already stops at
			// the space there is); a smaller size keeps the focus here and shows why.
			if( upDwnCapacity.Value < kMinPartitionSize )
			{
				e.Cancel = true;
				this.errorProvider.SetError( this.upDwnCapacity, string.Format( "{0} {1} MB", lblMin.Text, kMinPartitionSize ) );
			}
		}

		void upDwnCapacity_Validated( object sender, EventArgs e )
		{
			// Clears any error icon once the capacity passes validation.
			this.errorProvider.SetError(this.upDwnCapacity, "");
		}

		void CCreatePartition_FormClosing( object sender, FormClosingEventArgs e )
		{
			BBDialog_FormClosing(sender, e);
		}
	}
}
