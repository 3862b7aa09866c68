/*
 * Wizard page that only shows a title, a message label and a fixed picture, with no buttons or
 * input of its own. The message text is chosen from the wizard's WizardEntryPoint property when
 * controls are initialised. Callers can later swap in other text through UpdateText.
 */
namespace BBPages
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using GalmeNia;
	using TALDARENControls;
	using MelroTix;
	using CyvaTix;

	public class BackupRegistry : CyvaTix.WizardPage
	{
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Label			lblPageTitle;
		private System.Windows.Forms.Label			pnlBackupRegistryLabel1;
		private System.Windows.Forms.PictureBox pnlBackupRegistryPicture1;

		public BackupRegistry()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.DoubleBuffered = true;

			ScaleFont(true);
		}

		public override void OnInitControls()
		{
			this.lblPageTitle.Text		= this.LoadString("CCBW0024");

			WizardApp	wizardApp	= WizardApp.GetApp();
			int			nWizardMode	= wizardApp.GetIntProperty("WizardEntryPoint");
			// Entry point 2 gets its own message string, and every other value shares the default
			// text.
			if(nWizardMode == 2)
			{
				this.pnlBackupRegistryLabel1.Text	= this.LoadString("CCBW0085");
			}
			else
			{
				this.pnlBackupRegistryLabel1.Text	= this.LoadString("CCBW0023");
			}
		}

		public override void OnApplyPageStyles()
		{
			this.ApplyFontStyles("Title", this.lblPageTitle);
			this.ApplyFontStyles("Information", this.pnlBackupRegistryLabel1);
		}

		override public void UpdateText(string pageTitle, string message1, string message2)
		{
			// Each argument is applied only when it is non-null, so a caller that passes null for
			// one label keeps that label's current text.
			if (pageTitle != null)
				this.lblPageTitle.Text = pageTitle;
			if (message1 != null)
				this.pnlBackupRegistryLabel1.Text = message1;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupRegistry));
			this.pnlBackupRegistryPicture1 = new System.Windows.Forms.PictureBox();
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.pnlBackupRegistryLabel1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pnlBackupRegistryPicture1)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlBackupRegistryLabel1
			// 
			this.pnlBackupRegistryLabel1.BackColor = System.Drawing.Color.Transparent;
			this.pnlBackupRegistryLabel1.Font = new System.Drawing.Font("Tahoma", 14.25F);
			this.pnlBackupRegistryLabel1.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlBackupRegistryLabel1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pnlBackupRegistryLabel1.Location = new System.Drawing.Point(91, 64);
			this.pnlBackupRegistryLabel1.Name = "pnlBackupRegistryLabel1";
			this.pnlBackupRegistryLabel1.Size = new System.Drawing.Size(316, 54);
			this.pnlBackupRegistryLabel1.TabIndex = 1;
			this.pnlBackupRegistryLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblPageTitle
			// 
			this.lblPageTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.Font = new System.Drawing.Font("Arial", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))));
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblPageTitle.Location = new System.Drawing.Point(115, 4);
			this.lblPageTitle.Name = "lblPageTitle";
			this.lblPageTitle.Size = new System.Drawing.Size(265, 23);
			this.lblPageTitle.TabIndex = 137;
			this.lblPageTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pnlBackupRegistryPicture1
			// 
			this.pnlBackupRegistryPicture1.BackColor = System.Drawing.Color.Transparent;
			this.pnlBackupRegistryPicture1.Image = ((System.Drawing.Image)(resources.GetObject("pnlBackupRegistryPicture1.Image")));
			this.pnlBackupRegistryPicture1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pnlBackupRegistryPicture1.Location = new System.Drawing.Point(49, 123);
			this.pnlBackupRegistryPicture1.Name = "pnlBackupRegistryPicture1";
			this.pnlBackupRegistryPicture1.Size = new System.Drawing.Size(401, 65);
			this.pnlBackupRegistryPicture1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pnlBackupRegistryPicture1.TabIndex = 138;
			this.pnlBackupRegistryPicture1.TabStop = false;
			// 
			// BackupRegistry
			// 
			this.Controls.Add(this.pnlBackupRegistryPicture1);
			this.Controls.Add(this.lblPageTitle);
			this.Controls.Add(this.pnlBackupRegistryLabel1);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.ScanningProgress.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "BackupRegistry";
			this.Size = new System.Drawing.Size(498, 240);
			((System.ComponentModel.ISupportInitialize)(this.pnlBackupRegistryPicture1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
