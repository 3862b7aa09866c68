/*
 * Minimal page whose only job is to tell the host, each time it is about to be shown, that a
 * backup has completed; its other wizard hooks are empty. SecurityDeviceList's Back button rewinds
 * the page stack to this page by its name, so renaming it would break that navigation. Apart from
 * the styled title label, the page offers no interaction.
 */
using CyvaTix;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace BBPages
{
	/// <summary>
	/// Required temporary page
	/// </summary>
	/// <remarks>
	/// AllInOne image requires that MainLauncher have a wizard page named
	/// "SetsEditor".
	/// </remarks>
	public class SetsEditor : WizardPage
	{
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.ImageList ImageListSmall;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public SetsEditor()
		{
			// This call is required by the Windows.Form Designer.
			InitializeComponent();
			ScaleFont(false);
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
		/// This method is called before the page is about to be shown.
		/// </summary>
		/// <remarks>
		/// You may override this method so you can perform work just before
		/// the page is displayed.  For example, you can perform tasks such as:
		/// disable/enable buttons, cache startup state variables, reset variables
		/// when the page is being visited for the second time, etc.</remarks>
		public override void OnAboutToShow()
		{
			// This runs on every showing, including when another page rewinds the stack back here,
			// so the host gets one notification per visit.
			WizardApp.GetApp().GetHost().NotifyBackupComplete();
		}

		/// <summary>
		/// This method is called before the page is about to be hidden.
		/// </summary>
		public override void OnAboutToHide()
		{
		}

		/// <summary>
		/// This method is called after the page is shown and the following conditions are met:
		/// <list type="bullet">
		/// <item><description>older wizard engines:<br/>
		/// You must call PageManager.WaitAsync() using the 'returnToMethod' parameter.<br/>
		/// OR</description></item>
		/// <item><description>newer wizard engines:<br />
		/// You must have overriden Reason="MyStuff" to WizardPage.WaitReasons.Async.</description></item>
		/// </list>
		/// This method allows you to continue processing synchronously
		/// in your wizard page.  In other words, you can wait for a timer,
		/// call a Windows delegate, call into another dll, etc.
		/// </summary>
		public override void OnDoneShowingAsync()
		{
		}
	
		/// <summary>
		/// Occurs after OnInitControls methods have been called.
		/// </summary>
		public override void OnPageScaled()
		{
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
					// Disposing the container also disposes ImageListSmall, which was created
					// inside it.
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetsEditor));
			this.ImageListSmall = new System.Windows.Forms.ImageList(this.components);
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// ImageListSmall
			// 
			this.ImageListSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageListSmall.ImageStream")));
			this.ImageListSmall.TransparentColor = System.Drawing.Color.Transparent;
			this.ImageListSmall.Images.SetKeyName(0, "");
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// SetsEditor
			// 
			this.Controls.Add(this.lblPageTitle);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SetsEditor.Background";
			this.DesignModeResourceFile = "Skins";
			this.Name = "SetsEditor";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion
	}
}
