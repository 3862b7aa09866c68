/*
 * Message page driven from outside through UpdateText, which sets the title and message labels and
 * makes them visible. OnAboutToHide hides both labels again, so each new showing needs a fresh
 * UpdateText call to bring them back.
 */
using CyvaTix;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace BBPages
{
	/// <summary>
	/// Summary description for SpecialBackup.
	/// </summary>
	public class SpecialBackup : WizardPage 
	{
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label lblSpecialText;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		public SpecialBackup()
		{
			// This call is required by the Windows.Form Designer.
			InitializeComponent();
			ScaleFont(true);
			this.DoubleBuffered = true;
		}

		public override void OnAboutToHide()
		{
			lblPageTitle.Hide();
			lblSpecialText.Hide();
		}

		public override void UpdateText(string pageTitle, string message1, string message2)
		{
			// A null title or message keeps that label's previous text, but both labels are shown
			// either way.
			if (null != pageTitle)
				lblPageTitle.Text = pageTitle;
			if (null != message1)
				lblSpecialText.Text = message1;
			lblPageTitle.Show();
			lblSpecialText.Show();
		}

		/// <summary>
		/// Implement this method to apply custom styles to your page.
		/// </summary>
		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title", lblPageTitle);
			ApplyFontStyles("Information", lblSpecialText);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpecialBackup));
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.lblSpecialText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// lblSpecialText
			// 
			this.lblSpecialText.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblSpecialText, "lblSpecialText");
			this.lblSpecialText.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblSpecialText.Name = "lblSpecialText";
			// 
			// SpecialBackup
			// 
			this.Controls.Add(this.lblSpecialText);
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SpecialBackup.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "SpecialBackup";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
		#endregion
	}
}
