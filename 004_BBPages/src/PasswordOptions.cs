/*
 * A wizard page for setting password prompting and a reminder question on the current device held
 * by MelroTix.CMainClass. OnInitControls loads the localised texts, and OnAboutToShow copies
 * bPasswordPrompt and nReminderQuestion into the two check boxes. The CheckedChanged handlers keep
 * at most one box checked. The OK button writes both boxes back to the device, refreshes the
 * selected list item's security text and pops this page.
 */
using System;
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
    public class PasswordOptions : WizardPage
    {
        // --------------------------------------------------------------
        // UI Delcarations
        // --------------------------------------------------------------
        private System.Windows.Forms.Label lblPageTitle;
        private System.Windows.Forms.Label pnlSCW4Label2;
        private System.Windows.Forms.Label pnlSCW4Label4;
        private System.Windows.Forms.CheckBox pnlSCW4chkPrompt;
        private System.Windows.Forms.CheckBox pnlSCW4chkReminder;
        private TALDARENControls.TALDARENButton btnOk;
        private System.ComponentModel.Container components = null;

        // ********************     Constructor     **********************
        public PasswordOptions()
        {
            InitializeComponent();
            ScaleFont(true);

            this.DoubleBuffered = true;
        }

        public override void OnInitControls()
        {
            this.lblPageTitle.Text = LoadString( "CCPW0015" );
            this.pnlSCW4Label2.Text = LoadString( "DUPB0612" );
            this.pnlSCW4Label4.Text = LoadString( "DUPB0613" );
            this.pnlSCW4chkPrompt.Text = LoadString( "DUPB0614" );
            this.pnlSCW4chkReminder.Text = LoadString( "DUPB0615" );
            this.btnOk.Text = LoadString( "BUTN0016" );
        }

        public override void OnApplyPageStyles()
        {
            ApplyFontStyles("Title", lblPageTitle);
            ApplyFontStyles("Information", pnlSCW4Label2);
            ApplyFontStyles("Information", pnlSCW4Label4);
            ApplyFontStyles("RadioAndCheckbox", pnlSCW4chkPrompt);
            ApplyFontStyles("RadioAndCheckbox", pnlSCW4chkReminder);
            ApplyFontStyles("Button", btnOk);
        }

        public override void OnAboutToShow()
        {
            MelroTix.CMainClass mainClass = MelroTix.CMainClass.GetInstance();
            // The stored device flag is only the starting point, because the registry check below
            // can override it.
            if ( mainClass.pCurrentDevice.bPasswordPrompt == true )
            {
                pnlSCW4chkPrompt.Checked = true;
            }
            else
            {
                pnlSCW4chkPrompt.Checked = false;
            }

            //if we have the ForcePasswordPrompting registry key set, disable the prompt check box and its label
            object nForcePasswordPrompt = GalmeNia.CRegistryAccess.GetInstance().GetAppValue( @"Settings\Setup",
                                                                                                   "ForcePasswordPrompting",
                                                                                                   false );
            // Prompting is forced only when the value equals the string "YES". A null or any other
            // value leaves the boxes as loaded and enabled.
            if (nForcePasswordPrompt != null && nForcePasswordPrompt.Equals("YES"))
            {
                // Checking the prompt box here fires pnlSCW4chkPrompt_CheckedChanged, which clears
                // the reminder box. Disabling the reminder box keeps it from being re-checked,
                // because re-checking it would uncheck the forced prompt.
                pnlSCW4chkPrompt.Checked = true;
                pnlSCW4chkPrompt.Enabled = false;
                pnlSCW4chkReminder.Enabled = false;
                pnlSCW4Label2.Enabled = false;
            }

            // Prompting wins over the reminder. For example, with bPasswordPrompt true and
            // nReminderQuestion 3, the prompt box ends up checked and the reminder box unchecked.
            if ( pnlSCW4chkPrompt.Checked == true )
            {
                pnlSCW4chkReminder.Checked = false;
            }
            else
            {
                // Any nonzero value counts as a reminder being set, including the -1 written by
                // btnOk_Click.
                if ( mainClass.pCurrentDevice.nReminderQuestion != 0 )
                {
                    pnlSCW4chkReminder.Checked = true;
                }
                else
                {
                    pnlSCW4chkReminder.Checked = false;
                }
            }
        }

        /// <summary>
        /// All six languages get the same 10-point button font, and any other language keeps the
        /// font from the designer resources.
        /// </summary>
        public override void OnAdjustFonts()
        {
            // Japanese, German, Dutch, Italian, French and Spanish
            if ( IsSpanish() )
            {
                btnOk.Font = GetButtonFontWithPointSize( 10f );
            }
            else if ( IsJapanese() )
            {
                btnOk.Font = GetButtonFontWithPointSize( 10f );
            }
            else if ( IsGerman() )
            {
                btnOk.Font = GetButtonFontWithPointSize( 10f );
            }
            else if ( IsItalian() )
            {
                btnOk.Font = GetButtonFontWithPointSize( 10f );
            }
            else if ( IsDutch() )
            {
                btnOk.Font = GetButtonFontWithPointSize( 10f );
            }
            else if ( IsFrench() )
            {
                btnOk.Font = GetButtonFontWithPointSize( 10f );
            }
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
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordOptions));
            this.btnOk = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.pnlSCW4chkPrompt = new System.Windows.Forms.CheckBox();
            this.pnlSCW4Label2 = new System.Windows.Forms.Label();
            this.pnlSCW4chkReminder = new System.Windows.Forms.CheckBox();
            this.pnlSCW4Label4 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.BackColor = System.Drawing.Color.Transparent;
            this.btnOk.BottomMargin = 0F;
            this.btnOk.DesignModeResourceFile = "";
            this.btnOk.LeftMargin = 0F;
            this.btnOk.Name = "btnOk";
            this.btnOk.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnOk.RightMargin = 0F;
            this.btnOk.TopMargin = 0F;
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.WantShadow = false;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lblPageTitle
            // 
            resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
            this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblPageTitle.ForeColor = System.Drawing.Color.White;
            this.lblPageTitle.Name = "lblPageTitle";
            // 
            // pnlSCW4chkPrompt
            // 
            resources.ApplyResources(this.pnlSCW4chkPrompt, "pnlSCW4chkPrompt");
            this.pnlSCW4chkPrompt.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW4chkPrompt.Name = "pnlSCW4chkPrompt";
            this.pnlSCW4chkPrompt.UseVisualStyleBackColor = false;
            this.pnlSCW4chkPrompt.CheckedChanged += new System.EventHandler(this.pnlSCW4chkPrompt_CheckedChanged);
            // 
            // pnlSCW4Label2
            // 
            resources.ApplyResources(this.pnlSCW4Label2, "pnlSCW4Label2");
            this.pnlSCW4Label2.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW4Label2.ForeColor = System.Drawing.Color.Navy;
            this.pnlSCW4Label2.Name = "pnlSCW4Label2";
            // 
            // pnlSCW4chkReminder
            // 
            resources.ApplyResources(this.pnlSCW4chkReminder, "pnlSCW4chkReminder");
            this.pnlSCW4chkReminder.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW4chkReminder.Name = "pnlSCW4chkReminder";
            this.pnlSCW4chkReminder.UseVisualStyleBackColor = false;
            this.pnlSCW4chkReminder.CheckedChanged += new System.EventHandler(this.pnlSCW4chkReminder_CheckedChanged);
            // 
            // pnlSCW4Label4
            // 
            resources.ApplyResources(this.pnlSCW4Label4, "pnlSCW4Label4");
            this.pnlSCW4Label4.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW4Label4.ForeColor = System.Drawing.Color.Navy;
            this.pnlSCW4Label4.Name = "pnlSCW4Label4";
            // 
            // PasswordOptions
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlSCW4chkPrompt);
            this.Controls.Add(this.pnlSCW4Label2);
            this.Controls.Add(this.pnlSCW4chkReminder);
            this.Controls.Add(this.pnlSCW4Label4);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.SecurityWizard.Background";
            this.DesignModeResourceFile = "Skins";
            this.Name = "PasswordOptions";
            this.ResumeLayout(false);

        }
        #endregion

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            MelroTix.CMainClass mainClass = MelroTix.CMainClass.GetInstance();
            // The flag is reset first and set again only when the box is checked, so it always
            // mirrors the box.
            mainClass.pCurrentDevice.bPasswordPrompt = false;
            if ( this.pnlSCW4chkPrompt.Checked == true )
            {
                mainClass.pCurrentDevice.bPasswordPrompt = true;
            }

            if ( this.pnlSCW4chkReminder.Checked == true )
            {
                MelroTix.CDevice curDevice = mainClass.pCurrentDevice;
                // An existing question is kept, and only zero is replaced by -1, which
                // OnAboutToShow reads back as a checked reminder. For example, 0 becomes -1 and 5
                // stays 5.
                if (curDevice.nReminderQuestion == 0)
                {
                    curDevice.nReminderQuestion = -1;
                }
            }
            else
            {
                // Clearing the question to zero makes the next OnAboutToShow show the reminder box
                // unchecked.
                mainClass.pCurrentDevice.nReminderQuestion = 0;
            }

            // Update information for previously selected ListViewItem.
            SecurityContext context = SecurityContext.GetCurrentAs();
            // Column 3 is rebuilt from the already updated device, so this step must follow the
            // writes above. With no selected item, nothing is refreshed.
            if ( context.CurrentListViewItem != null )
            {
                context.CurrentListViewItem.SubItems[3].Text = SecurityContext.GetSecurityOptionString( mainClass.pCurrentDevice );
            }

            PageManager.GetInstance().PopPage();
        }

        private void pnlSCW4chkReminder_CheckedChanged(object sender, System.EventArgs e)
        {
            MelroTix.CMainClass mainClass = MelroTix.CMainClass.GetInstance();
            // Only checking, not unchecking, clears the other box. The prompt handler then sees
            // false and does nothing, so the two handlers do not loop.
            if ( pnlSCW4chkReminder.Checked == true )
            {
                pnlSCW4chkPrompt.Checked = false;
            }
        }

        private void pnlSCW4chkPrompt_CheckedChanged(object sender, System.EventArgs e)
        {
            // This mirrors the reminder handler: checking the prompt box clears the reminder box,
            // whose handler then stops on false.
            if ( pnlSCW4chkPrompt.Checked == true )
            {
                pnlSCW4chkReminder.Checked = false;
            }
        }
    }
}
