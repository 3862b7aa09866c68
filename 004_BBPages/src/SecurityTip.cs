/*
 * Static tip page whose three labels get their text once in the constructor, so the empty
 * OnInitControls leaves them as set. Only the page title receives a themed font style.
 */
using CyvaTix;
using System.Resources;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace BBPages
{
	/// <summary>
	/// Summary description for SecurityTip.
	/// </summary>
	public class SecurityTip : WizardPage
	{
		private System.Windows.Forms.Label lblProgramTitle;
		private System.Windows.Forms.Label lblFlyoverText;
		private System.Windows.Forms.Label lblPageTitle;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public SecurityTip()
		{
			// This call is required by the Windows.Form Designer.
			InitializeComponent();
			ScaleFont(false);

			// The title and the first part of the program title come from untranslated strings,
			// while the flyover text and the title suffix are localized.
			lblPageTitle.Text = LoadUntranslatedString("BAPP0001");
			// Joins the untranslated name and the localized suffix with a single space between
			// them.
			lblProgramTitle.Text = String.Format("{0} {1}"
				, LoadUntranslatedString("BAPP0003")
				, LoadString("MISC0036"));
			lblFlyoverText.Text = LoadString("MISC0027");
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecurityTip));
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
			this.lblProgramTitle.ForeColor = System.Drawing.Color.Navy;
			this.lblProgramTitle.Name = "lblProgramTitle";
			// 
			// lblFlyoverText
			// 
			resources.ApplyResources(this.lblFlyoverText, "lblFlyoverText");
			this.lblFlyoverText.BackColor = System.Drawing.Color.Transparent;
			this.lblFlyoverText.ForeColor = System.Drawing.Color.Navy;
			this.lblFlyoverText.Name = "lblFlyoverText";
			// 
			// SecurityTip
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblFlyoverText);
			this.Controls.Add(this.lblProgramTitle);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeResourceFile = "";
			this.Name = "SecurityTip";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
