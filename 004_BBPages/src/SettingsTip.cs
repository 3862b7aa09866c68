/*
 * Static tip page built like SecurityTip: the constructor fills the title, program title and
 * flyover labels from string resources, and only the title label is styled by OnApplyPageStyles.
 */
using CyvaTix;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace BBPages
{
	/// <summary>
	/// Summary description for SettingsTip.
	/// </summary>
	public class SettingsTip : WizardPage
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label lblFlyoverText;
		private System.Windows.Forms.Label lblProgramTitle;
		private System.Windows.Forms.Label lblPageTitle;

		public SettingsTip()
		{
			// This call is required by the Windows.Form Designer.
			InitializeComponent();
			ScaleFont(false);

			// The texts are set after InitializeComponent has created the labels and are never
			// reloaded, because OnInitControls is empty.
			lblPageTitle.Text = LoadUntranslatedString("BAPP0001");
			lblProgramTitle.Text = LoadString("CCSW0004");
			lblFlyoverText.Text = LoadString("CCSW0064");
			this.DoubleBuffered = true;
		}

		public override void OnInitControls()
		{
		}

		/// <summary>
		/// Implement this method to apply custom styles to your page.
		/// </summary>
		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsTip));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.lblFlyoverText = new System.Windows.Forms.Label();
			this.lblProgramTitle = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			this.lblPageTitle.AccessibleDescription = null;
			this.lblPageTitle.AccessibleName = null;
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// lblFlyoverText
			// 
			this.lblFlyoverText.AccessibleDescription = null;
			this.lblFlyoverText.AccessibleName = null;
			resources.ApplyResources(this.lblFlyoverText, "lblFlyoverText");
			this.lblFlyoverText.BackColor = System.Drawing.Color.Transparent;
			this.lblFlyoverText.ForeColor = System.Drawing.Color.Purple;
			this.lblFlyoverText.Name = "lblFlyoverText";
			// 
			// lblProgramTitle
			// 
			this.lblProgramTitle.AccessibleDescription = null;
			this.lblProgramTitle.AccessibleName = null;
			resources.ApplyResources(this.lblProgramTitle, "lblProgramTitle");
			this.lblProgramTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblProgramTitle.ForeColor = System.Drawing.Color.Purple;
			this.lblProgramTitle.Name = "lblProgramTitle";
			// 
			// SettingsTip
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblFlyoverText);
			this.Controls.Add(this.lblProgramTitle);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "";
			this.DesignModeResourceFile = "";
			this.Name = "SettingsTip";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
