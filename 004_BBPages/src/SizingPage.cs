/*
 * Wizard page that shows the running size total while backup data is being sized, with
 * pause/resume and cancel buttons. It registers itself with the BackupManager singleton as the
 * sizing progress handler. The manager then pushes totals into UpdateSizingProgress. OnAboutToShow
 * picks the title and resets the pause state each time the page appears. The buttons only forward
 * pause, resume and cancel requests to the same manager.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using CyvaTix;
using TALDARENControls;
using MelroTix;
using GalmeNia;

namespace BBPages
{
	public class SizingPage : WizardPage, ISizingProgress
	{
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label lblSizingName;
		private System.Windows.Forms.Label lblSizingText;
		private TALDARENControls.TALDARENButton btnCancel;
		private TALDARENControls.TALDARENButton btnPause;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// True after the pause button last paused the backup. It is flipped only by btnPause_Click
		/// and cleared in OnAboutToShow.
		/// </summary>
		private bool			m_paused;

		public SizingPage()
		{
			m_paused = false;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			DoubleBuffered = true;
			ScaleFont(true);
		}

		public override void OnInitControls()
		{
			// Without this registration no totals reach UpdateSizingProgress.
			BackupManager.GetInstance().SetSizingProgressHandler( this );
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles( "Title", lblPageTitle );
			ApplyFontStyles( "Information", lblSizingText );
			ApplyFontStyles( "ValueLabel", lblSizingName );
			ApplyFontStyles( "Button", btnCancel );
			ApplyFontStyles( "Button", btnPause );
		}

		// The size of what the scan has found so far.
		public void UpdateSizingProgress( ulong n64Total )
		{
			lblSizingName.Text = CUtil.GetInstance().TruncateSize( n64Total );
			// Repaints the label at once rather than waiting for the message loop, so each new
			// total appears as it arrives.
			lblSizingName.Update();
		}

		public override void OnAboutToHide()
		{
			Update();
			// Blocks the UI thread for one second after repainting, so the last total stays
			// visible before the page goes away.
			System.Threading.Thread.Sleep( 1000 );			
		}

		public override void OnAboutToShow()
		{
			// Bit 512 of nBackupProcess selects between the two title strings.
			if( ( BackupManager.GetInstance().CurrentBackupSetList.nBackupProcess & 512 ) != 0 )
			{
				lblPageTitle.Text = LoadString( "BAPP0021" );
			}
			else
			{
				lblPageTitle.Text = LoadString( "CCBB0004" );
			}

			btnCancel.Text = LoadString( "BUTN0008" );
			btnPause.Text = LoadString( "BUTN0018" );
			// Reset together with the pause caption above, so the text and the flag agree whenever
			// the page is shown again.
			m_paused = false;

			Application.DoEvents();
			Update();
		}//OnAboutToShow
		
		public override void OnAdjustFonts()
		{	
			// Only these languages override fonts here; any other language leaves them unchanged.
			if( IsSpanish() )
			{
				btnCancel.Font = GetButtonFontWithPointSize( 10f );
				btnPause.Font = GetButtonFontWithPointSize( 8f );
			}
			else if( IsJapanese() )
			{
				btnCancel.Font = GetButtonFontWithPointSize( 10f );
				btnPause.Font = GetButtonFontWithPointSize( 10f );
			}
			else if( IsGerman() )
			{
				btnCancel.Font = GetButtonFontWithPointSize( 10f );
				btnPause.Font = GetButtonFontWithPointSize( 10f );
			}
			else if( IsItalian() )
			{
				lblPageTitle.Font = GetTitleFontWithPointSize( 10f );
				btnCancel.Font = GetButtonFontWithPointSize( 10f );
				btnPause.Font = GetButtonFontWithPointSize( 10f );
			}
			else if( IsDutch() )
			{
				btnCancel.Font = GetButtonFontWithPointSize( 10f );
				btnPause.Font = GetButtonFontWithPointSize( 10f );
			}
			else if( IsFrench() )
			{
				lblPageTitle.Font = GetTitleFontWithPointSize( 11f );
				btnCancel.Font = GetButtonFontWithPointSize( 10f );
				btnPause.Font = GetButtonFontWithPointSize( 10f );
			}
		}//OnAdjustFonts

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SizingPage));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.btnPause = new TALDARENControls.TALDARENButton();
			this.lblSizingName = new System.Windows.Forms.Label();
			this.lblSizingText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.BottomMargin = 0F;
			this.btnCancel.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.LeftMargin = 0F;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnCancel.RightMargin = 0F;
			this.btnCancel.TopMargin = 0F;
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnPause
			// 
			this.btnPause.BackColor = System.Drawing.Color.Transparent;
			this.btnPause.BottomMargin = 0F;
			this.btnPause.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnPause, "btnPause");
			this.btnPause.LeftMargin = 0F;
			this.btnPause.Name = "btnPause";
			this.btnPause.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnPause.RightMargin = 0F;
			this.btnPause.TopMargin = 0F;
			this.btnPause.UseVisualStyleBackColor = false;
			this.btnPause.WantShadow = false;
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// lblSizingName
			// 
			this.lblSizingName.BackColor = System.Drawing.Color.Transparent;
			this.lblSizingName.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.lblSizingName, "lblSizingName");
			this.lblSizingName.Name = "lblSizingName";
			this.lblSizingName.UseMnemonic = false;
			// 
			// lblSizingText
			// 
			this.lblSizingText.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblSizingText, "lblSizingText");
			this.lblSizingText.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblSizingText.Name = "lblSizingText";
			// 
			// SizingPage
			// 
			this.Controls.Add(this.lblSizingName);
			this.Controls.Add(this.lblSizingText);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SizingPage.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "SizingPage";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

		private void btnPause_Click(object sender, System.EventArgs e)
		{			
			// The caption shows the next action: "BUTN0018" while running, "BUTN0021" while
			// paused.
			if( m_paused )
			{
				btnPause.Text = LoadString( "BUTN0018" );
				BackupManager.GetInstance().ResumeBackup();
				m_paused = false;
			}
			else
			{
				btnPause.Text = LoadString( "BUTN0021" );
				BackupManager.GetInstance().PauseBackup();
				m_paused = true;
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{			
			// Only forwards the request; the page changes none of its own state here.
			BackupManager.GetInstance().CancelBackup();
		}
	}
}
