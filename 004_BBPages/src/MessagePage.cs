/*
 * Shows one shared message page as a transient wizard page. The static ShowMessage calls set its
 * label and decide whether a Cancel button is offered, and they can pump the message loop for a
 * delay. Two static fields carry state from ShowMessage to the page's show and hide hooks:
 * OnAboutToShow reapplies the cancel choice and picks a background and text color by wizard ID,
 * and OnAboutToHide clears both fields. DeviceListLauncher reuses the page as a loading screen,
 * loads device options if none are recorded, and then switches to another named page.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GalmeNia;
using TALDARENControls;
using MelroTix;
using CyvaTix;

namespace BBPages
{
    /// <summary>
    /// Summary description for MessagePage.
    /// </summary>
    public class MessagePage : CyvaTix.WizardPage
    {
        public MessagePage()
        {
            this.m_delay = 0;

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            this.ScaleFont(true);
            this.DoubleBuffered = true;

        }

        /// <summary>
        /// Read by OnAboutToShow to set button visibility and the cursor, and cleared by
        /// OnAboutToHide, so each ShowMessage call must set it again.
        /// </summary>
        public static bool s_showCancel = false;
        /// <summary>
        /// A value of -1 means no wizard was named; OnAboutToShow replaces it with the current
        /// context's wizard ID whenever a context exists.
        /// </summary>
        static int s_whichWizard = -1;

        static System.Drawing.Color kNormalColor = System.Drawing.Color.FromArgb(64, 64, 64);
        static System.Drawing.Color kSettingsColor = System.Drawing.Color.Purple;
        static System.Drawing.Color kBackupColor = System.Drawing.Color.FromArgb(128, 64, 0);
        static System.Drawing.Color kOptionsColor = System.Drawing.Color.Maroon;
        static System.Drawing.Color kSecurityColor = System.Drawing.Color.FromArgb(0, 64, 128);

        /// <summary>
        /// The page is looked up by its registered name. If it is missing or is not a MessagePage,
        /// nothing is shown and there is no delay, but s_whichWizard is still updated.
        /// </summary>
        public static void ShowMessage(string message, bool cancel, uint delay, int whichWizard)
        {
			s_whichWizard = whichWizard;

            CyvaTix.PageManager pm = PageManager.GetInstance();
            MessagePage page = pm.GetPageNamed("MessagePage") as MessagePage;
			if (null != page)
			{
				page.lblMessage.Text = message;

				BBPages.MessagePage.s_showCancel = cancel;
				if (BBPages.MessagePage.s_showCancel)
				{
					page.btnCancel.Visible = true;
					// A normal cursor goes with a usable Cancel button, and a wait cursor goes
					// with a message that cannot be dismissed.
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
				else
				{
					page.btnCancel.Visible = false;
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				}

				pm.ShowTransientPage(page);

				if (0 != delay)
				{
					// Each pass sleeps for 100 ms, so delay counts seconds. For delay 3, i starts
					// at 31 and the loop waits about 3.1 s. DoEvents keeps the page painted and
					// lets Cancel clicks run while the loop waits.
					uint i = delay * 10 + 1;     // one extra tick to make sure we don't return too early
					do
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(100);
						--i;
					}
					while (0 < i);
				}
			}
        }

        /// <summary>
        /// Passing -1 leaves the theme to the current wizard context, or to the default background
        /// when there is no context.
        /// </summary>
        public static void ShowMessage(string message, bool cancel, uint delay)
        {
			ShowMessage(message, cancel, delay, -1);
        }

        /// <summary>
        /// This overload shows no Cancel button and does not wait, so it returns at once after
        /// showing the page.
        /// </summary>
        public static void ShowMessage(string message, int whichWizard)
        {
			ShowMessage(message, false, 0, whichWizard);
        }

        public static void ShowMessage(string message)
        {
            ShowMessage(message, false, 0);
        }

        public override void OnInitControls()
        {
            // The button caption comes from the localized string table, not from the designer
            // text.
            this.btnCancel.Text = base.LoadString("BUTN0008");
        }

        public override void OnApplyPageStyles()
        {
            ApplyFontStyles("Button", this.btnCancel);
            ApplyFontStyles("Information", this.lblMessage);
        }


        public override void OnAboutToShow()
        {
			if (BBPages.MessagePage.s_showCancel)
			{
				btnCancel.Visible = true;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
			else
			{
				btnCancel.Visible = false;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			}

			System.Drawing.Color textcolor = System.Drawing.Color.Empty;

			// A live context's wizard ID wins over the value passed to ShowMessage.
			CyvaTix.WizardContext context = CyvaTix.PageManager.GetInstance().GetCurrentContext();
			if (null != context)
			{
				BBPages.MessagePage.s_whichWizard = context.GetWizardID();
			}

			GalmeNia.ResourceLoader rl = GalmeNia.ResourceLoader.GetInstance();
			// The switch tests the ID minus one. ID 3 or 7 picks the security theme, 4 picks
			// settings and 5 picks options. Every other ID takes the default background; -1, for
			// example, becomes -2 and falls to the default branch.
			switch (BBPages.MessagePage.s_whichWizard - 1)
			{
				case 2:
				case 6:
					base.SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.MessagePage.SecurityBackground");
					textcolor = rl.LoadColor("BounceBack.BBControlCenter.Font.SecurityWizard.Information.Color");
					break;
				case 3:
					base.SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.MessagePage.SettingsBackground");
					textcolor = rl.LoadColor("BounceBack.BBControlCenter.Font.SettingsWizard.Information.Color");
					break;
				case 4:
					base.SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.MessagePage.OptionsBackground");
					textcolor = rl.LoadColor("BounceBack.BBControlCenter.Font.OptionsWizard.Information.Color");
					break;
				case 0:
				case 5:
				default:
					base.SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.MessagePage.Background");
					textcolor = rl.LoadColor("BounceBack.BBControlCenter.Font.BackupWizard.Information.Color");
					break;
			}
			// Color.Empty marks a color that did not load, so the code falls back to the generic
			// message color and then to black.
			if (System.Drawing.Color.Empty == textcolor) textcolor = rl.LoadColor("BounceBack.BBControlCenter.Font.MessagePage.Information.Color");
			if (System.Drawing.Color.Empty == textcolor) textcolor = System.Drawing.Color.Black;
			lblMessage.ForeColor = textcolor;

		}

		public override void OnAboutToHide()
		{
			// Clearing these fields makes a later show that skips ShowMessage default to no Cancel
			// button and to the context or default theme.
			s_whichWizard = -1;
			s_showCancel = false;
			btnCancel.Visible = false;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		public override void OnAdjustFonts()
		{
			// These languages get a 10-point button font; every other language keeps the font set
			// by the designer.
			if (base.IsSpanish())
			{
				// slightly tweak the size of the button
				this.btnCancel.Font = base.GetButtonFontWithPointSize(10.0f);
			}
			else if (base.IsJapanese())
			{
				// slightly tweak the size of the button
				this.btnCancel.Font = base.GetButtonFontWithPointSize(10.0f);
			}
			else if (base.IsGerman())
			{
				// slightly tweak the size of the button
				this.btnCancel.Font = base.GetButtonFontWithPointSize(10.0f);
			}
			else if (base.IsItalian())
			{
				// slightly tweak the size of the button
				this.btnCancel.Font = base.GetButtonFontWithPointSize(10f);
			}
			else if (base.IsDutch())
			{
				// slightly tweak the size of the button
				this.btnCancel.Font = base.GetButtonFontWithPointSize(10.0f);
			}
			else if (base.IsFrench())
			{
				// slightly tweak the size of the button
				this.btnCancel.Font = base.GetButtonFontWithPointSize(10.0f);
			}
		}

		/// <summary>
		/// Only message1 is used, and a null message leaves the label unchanged. Update repaints at
		/// once, so the new text shows even while the caller keeps the UI thread busy.
		/// </summary>
		public override void UpdateText(string pageTitle, string message1, string message2)
		{
			if (null != message1)
			{
	            this.lblMessage.Text = message1;

				this.Update();
			}
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                if ( components != null )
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessagePage));
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblMessage, "lblMessage");
			this.lblMessage.ForeColor = System.Drawing.Color.Purple;
			this.lblMessage.Name = "lblMessage";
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
			// MessagePage
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblMessage);
			this.DesignModeBackgroundKey = "";
			this.DesignModeResourceFile = "";
			this.Name = "MessagePage";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// This handler can run during ShowMessage's delay loop, because DoEvents dispatches the
		/// click there.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Handle Cancel button
			BackupManager manager = BackupManager.GetInstance();
			manager.CancelActivity();
		}


		private TALDARENControls.TALDARENButton btnCancel;

		public System.Windows.Forms.Label lblMessage;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		private uint m_delay;
	}

    /// <summary>
    /// Summary description for DeviceListLauncher.
    /// </summary>
	public class DeviceListLauncher : MessagePage
	{
		public DeviceListLauncher()
		{
			m_refresh = true;
			// "DeviceList" is the page opened by default; callers can change it through
			// PageToLaunch before the page is shown.
			m_pageToLaunch = "DeviceList";

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.ScaleFont(true);
			this.DoubleBuffered = true;
		}
		#region overrides


		/// <summary>
		/// The property is write-only; set it before the page is shown, since OnDoneShowingAsync
		/// reads it.
		/// </summary>
		public string PageToLaunch
		{
			set 
			{
				m_pageToLaunch = value;
			}
		}
		
		/// <summary>
		/// The cancel flag is cleared before the base hook runs, so the base hook hides the button
		/// and sets the wait cursor. The label is then replaced with a transfer or backup message.
		/// </summary>
		public override void OnAboutToShow()
		{
			MessagePage.s_showCancel = false;

			base.OnAboutToShow();
			
            if (base.IsTransfer())
            {
			    lblMessage.Text = base.LoadString("TRNS0001");
            }
            else
            {
                lblMessage.Text = base.LoadString("DUPB0017");
            }
		}
		
		/// <summary>
		/// This empty override skips the base reset, so the static fields, button state and cursor
		/// are left as they are when this page hides.
		/// </summary>
		public override void OnAboutToHide()
		{
		}


		/// <summary>
		/// The message page stays visible while device options load, and the switch to
		/// m_pageToLaunch happens only after any reload has finished.
		/// </summary>
		public unsafe override void OnDoneShowingAsync()
		{
			CMainClass main = CMainClass.GetInstance();

			if (0 == main.pDevice.nBackupDevCount)
			{
				// If no backup devices were recorded in the options file then the program
				// default settings were used. These must be committed to the registry prior to being queried again.
				Module1.gq(Module1.GetBBOptions(), 1, main.nLangID);
				main.GetDeviceOptions();
			}

			PageManager pm = PageManager.GetInstance();
			pm.ShowTransientPage(m_pageToLaunch);
		}

        #endregion

        private System.ComponentModel.Container components = null;
        private bool m_refresh;
        private string m_pageToLaunch;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DeviceListLauncher
            // 
            this.Name = "DeviceListLauncher";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
