/*
 * A wizard page that only shows text. The constructor builds three labels from the designer
 * resources and fills them: the page title comes from LoadUntranslatedString, and the program
 * title and flyover text come from LoadString. Because the texts are set in the constructor,
 * OnInitControls has nothing left to do. OnApplyPageStyles applies the Title style only to the
 * page title, so the other two labels keep the font and maroon colour set in InitializeComponent.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TALDARENControls;
using CyvaTix;

namespace BBPages
{
    /// <summary>
    /// Summary description for Options.
    /// </summary>
    public class OptionsTip : WizardPage
    {
        // --------------------------------------------------------------
        // UI Delcarations
        // --------------------------------------------------------------
        private Label lblFlyoverText;
        private System.Windows.Forms.Label lblProgramTitle;
        private System.Windows.Forms.Label lblPageTitle;
        private System.ComponentModel.Container components = null;

        // ********************     Constructor     **********************
        public OptionsTip()
        {
            InitializeComponent();
            ScaleFont(false);

            this.lblPageTitle.Text = LoadUntranslatedString( "BAPP0001" );
            this.lblProgramTitle.Text = LoadString( "CCOW0002" );
            this.lblFlyoverText.Text = LoadString( "CCOW0009" );

            this.DoubleBuffered = true;
        }

        public override void OnInitControls()
        {
        }

        public override void OnApplyPageStyles()
        {
            ApplyFontStyles("Title", lblPageTitle);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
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
        /// Layout is suspended while the three labels are configured and added, and it is resumed
        /// only once the page's own resources have been applied.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsTip));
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
            this.lblFlyoverText.ForeColor = System.Drawing.Color.Maroon;
            this.lblFlyoverText.Name = "lblFlyoverText";
            // 
            // lblProgramTitle
            // 
            this.lblProgramTitle.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblProgramTitle, "lblProgramTitle");
            this.lblProgramTitle.ForeColor = System.Drawing.Color.Maroon;
            this.lblProgramTitle.Name = "lblProgramTitle";
            // 
            // OptionsTip
            // 
            this.Controls.Add(this.lblFlyoverText);
            this.Controls.Add(this.lblProgramTitle);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeResourceFile = "";
            this.Name = "OptionsTip";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }
        #endregion
    }
}
