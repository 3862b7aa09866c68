using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using CyvaTix;

namespace BBPages
{
	/// <summary>
	/// The tip the main window shows while the mouse rests on the Add set button, built as RegisterTip.
	/// </summary>
	public class AddSetTip : CyvaTix.WizardPage
    {
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label lblFlyoverText;
        private System.Windows.Forms.Label lblProgramTitle;
        private System.Windows.Forms.Label lblPageTitle;
        public AddSetTip()
        {
            InitializeComponent();

            ScaleFont(false); //turn off auto-scaling

            lblPageTitle.Text = LoadUntranslatedString("BAPP0001");
            lblProgramTitle.Text = LoadString("MISC0057");
            lblFlyoverText.Text = LoadString("CCSW0065");

            this.DoubleBuffered = true;
        }

        public override void OnInitControls ()
        {
        }

        public override void OnApplyPageStyles()
        {
            ApplyFontStyles("Title", lblPageTitle);
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddSetTip));
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.lblFlyoverText = new System.Windows.Forms.Label();
            this.lblProgramTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblPageTitle
            // 
            resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
            this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblPageTitle.ForeColor = System.Drawing.Color.White;
            this.lblPageTitle.Name = "lblPageTitle";
            // 
            // lblFlyoverText
            // 
            this.lblFlyoverText.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblFlyoverText, "lblFlyoverText");
            this.lblFlyoverText.ForeColor = System.Drawing.Color.SaddleBrown;
            this.lblFlyoverText.Name = "lblFlyoverText";
            // 
            // lblProgramTitle
            // 
            this.lblProgramTitle.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblProgramTitle, "lblProgramTitle");
            this.lblProgramTitle.ForeColor = System.Drawing.Color.SaddleBrown;
            this.lblProgramTitle.Name = "lblProgramTitle";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblFlyoverText);
            this.Controls.Add(this.lblProgramTitle);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeBackgroundKey = "";
            this.DesignModeResourceFile = "";
            this.Name = "AddSetTip";
            this.ResumeLayout(false);
        }
		#endregion

    }
}
