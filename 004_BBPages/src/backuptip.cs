using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyvaTix;

namespace BBPages
{
	public class BackupTip : WizardPage
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		private System.Windows.Forms.Label lblProgramTitle;
		private System.Windows.Forms.Label lblFlyoverText;
		private System.Windows.Forms.Label lblPageTitle;

		public BackupTip()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Scale fonts based on the Titles, Buttons, the default font "6", and the screen object
			ScaleFont(false);

			lblPageTitle.Text = LoadUntranslatedString("BAPP0001");
			lblProgramTitle.Text = LoadString("CCBB0005");
			lblFlyoverText.Text = LoadString("CCBW0064");

			this.DoubleBuffered = true; // To eliminate flicker
		}

		public override void OnAdjustFonts()
		{
			if(IsSpanish())
			{
				lblPageTitle.Font = GetTitleFontWithPointSize(12);
			}
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", this.lblPageTitle);
		}

		public override void OnInitControls()
		{

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BBPages.BackupTip));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.lblProgramTitle = new System.Windows.Forms.Label();
			this.lblFlyoverText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// lblProgramTitle
			// 
			resources.ApplyResources(this.lblProgramTitle, "lblProgramTitle");
			this.lblProgramTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblProgramTitle.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblProgramTitle.Name = "lblProgramTitle";
			// 
			// lblFlyoverText
			// 
			resources.ApplyResources(this.lblFlyoverText, "lblFlyoverText");
			this.lblFlyoverText.BackColor = System.Drawing.Color.Transparent;
			this.lblFlyoverText.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblFlyoverText.Name = "lblFlyoverText";
			// 
			// BackupTip
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblFlyoverText);
			this.Controls.Add(this.lblProgramTitle);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "";
			this.DesignModeResourceFile = "";
			this.Name = "BackupTip";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
