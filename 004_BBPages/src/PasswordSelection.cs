/*
 * Sets, changes or removes the password of the current device, and shows that device's model and
 * password status. OnInitControls loads the texts and notes whether the wizard was entered for a
 * rescue disk. OnAboutToShow fills the labels from CMainClass's current device, clears both fields
 * and calls UpdateButtonStates. btnPassword_Click checks the fields with VerifyPasswords, calls
 * Module1 on the device, writes btPasswordStatus[0] and then refreshes the status label and the
 * buttons. That first status byte is the shared state every method reads to decide between the
 * no-password and has-password layouts.
 */
using MelroTix;
using GalmeNia;
using TALDARENControls;
using CyvaTix;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace BBPages {
    public partial class PasswordSelection : WizardPage {
        private System.ComponentModel.Container components;
        private System.Windows.Forms.Label lblPageTitle;
        private System.Windows.Forms.Label pnlSCW3Label5;
        private System.Windows.Forms.Label pnlSCW3lblStatus;
        private System.Windows.Forms.Label pnlSCW3lblDevice;
        private System.Windows.Forms.TextBox pnlSCW3editVerify;
        private System.Windows.Forms.TextBox pnlSCW3editPassword;
        private System.Windows.Forms.Label pnlSCW3Label1;
        private System.Windows.Forms.Label pnlSCW3Label2;
        private System.Windows.Forms.Label pnlSCW3Label3;
        private System.Windows.Forms.Label pnlSCW3Label4;
        private System.Windows.Forms.CheckBox chkRemove;
        private TALDARENButton btnOptions;
        private TALDARENButton btnForgot;
        private TALDARENButton btnPassword;
        private TALDARENButton btnDone;
        private TALDARENButton btnBack;
        /// <summary>
        /// Set in OnInitControls when the wizard entry point is EXE_PRERESCUE. It makes Done exit
        /// the application and keeps Options disabled in UpdateButtonStates.
        /// </summary>
        private bool m_bRescueDisk;
        /// <summary>
        /// The font currently on the status label. It is owned by this page, replaced by
        /// SetStatusFont and disposed there or in Dispose.
        /// </summary>
        private System.Drawing.Font m_statusFont;
        public PasswordSelection() {
            // Required for Windows Form Designer support
            InitializeComponent();
            this.ScaleFont(true);
            this.DoubleBuffered = true;
        }
        public override void OnInitControls() {
            // Load the strings
            lblPageTitle.Text = LoadString("CCPW0014");
            pnlSCW3Label1.Text = LoadString("DUPB0605");
            pnlSCW3Label2.Text = LoadString("DUPB0606");
            pnlSCW3Label3.Text = LoadString("DUPB0607");
            pnlSCW3Label4.Text = LoadString("DUPB0608");
            pnlSCW3Label5.Text = LoadString("DUPB0609");
            btnDone.Text = LoadString("BUTN0009");
            btnBack.Text = LoadString("BUTN0003");
            btnOptions.Text = LoadString("BUTN0017");
            btnForgot.Text = LoadString("BUTN0011");
            chkRemove.Text = LoadString("CCPW0021");
            // Reset on every initialisation so a rescue flag from an earlier entry does not carry
            // over.
            this.m_bRescueDisk = false;
            // Options is disabled here for rescue, and UpdateButtonStates keeps it off through
            // !m_bRescueDisk.
            if (WizardApp.GetApp().GetIntProperty("WizardEntryPoint") == (int)stEntryPoint.EXE_PRERESCUE) {
                btnOptions.Enabled = false;
                this.m_bRescueDisk = true;
            }
            chkRemove.Checked = false;
            // Block security
            if (SecurityContext.GetCurrentAs().m_bBlockSecurityRemove == true) {
                chkRemove.Hide();
            }
        }
        //---------------------------------------------------------------
        // FUNCTION: OnApplyPageStyles
        // PURPOSE:
        //---------------------------------------------------------------
        public override void OnApplyPageStyles() {
            // Set the page title style
            ApplyFontStyles("Title", this.lblPageTitle);
            // Set the text in the help area label
            ApplyFontStyles("Information", this.pnlSCW3Label5);
            // Set the style for the value labels
            ApplyFontStyles("ValueLabel", this.pnlSCW3lblStatus);
            ApplyFontStyles("ValueLabel", this.pnlSCW3lblDevice);
            // Set the style for the static labels
            ApplyFontStyles("StaticLabel", this.pnlSCW3Label1);
            ApplyFontStyles("StaticLabel", this.pnlSCW3Label2);
            ApplyFontStyles("StaticLabel", this.pnlSCW3Label3);
            ApplyFontStyles("StaticLabel", this.pnlSCW3Label4);
            ApplyFontStyles("StaticLabel", this.chkRemove);
            // Style the buttons
            ApplyFontStyles("Button", this.btnForgot);
            ApplyFontStyles("Button", this.btnPassword);
            ApplyFontStyles("Button", this.btnDone);
            ApplyFontStyles("Button", this.btnBack);
            ApplyFontStyles("Button", this.btnOptions);
        }
        //---------------------------------------------------------------
        // FUNCTION: OnAboutToShow
        // PURPOSE:
        //---------------------------------------------------------------
        public override void OnAboutToShow() {
            // Each refresh reads the singleton's current device again, so the labels follow
            // whichever device is selected when the page is shown.
            CMainClass pApp = CMainClass.GetInstance();
            pnlSCW3lblDevice.Text = pApp.pCurrentDevice.szDeviceModel;
            // Change our color if applicable
            SetStatusFont();
            pnlSCW3lblStatus.Text = SecurityContext.GetSecurityString(pApp.pCurrentDevice.btPasswordStatus[0]);
            // Both fields are re-enabled and emptied on every show so that text from an earlier
            // visit does not remain. UpdateButtonStates may then disable the verify field again.
            pnlSCW3editPassword.Enabled = true;
            pnlSCW3editVerify.Enabled = true;
            pnlSCW3editPassword.Text = "";
            pnlSCW3editVerify.Text = "";
            // Update the Button States
            UpdateButtonStates();
        }
        //---------------------------------------------------------------
        // FUNCTION: OnDoneShowingAsync
        // PURPOSE:
        //---------------------------------------------------------------  
        public override void OnDoneShowingAsync() {
            // Runs after the page is on screen, so the caret starts in the password field.
            this.pnlSCW3editPassword.Focus();
        }
        //---------------------------------------------------------------
        // FUNCTION: OnAdjustFonts
        // PURPOSE:
        //---------------------------------------------------------------
        public override void OnAdjustFonts() {
            // Only the point sizes differ by language. For example, German keeps Password at 10
            // and drops Forgot to 8, while Spanish drops Password to 8. Any other language leaves
            // the fonts as they are.
            if (IsSpanish()) {
                btnPassword.Font = GetButtonFontWithPointSize(8f);
                btnForgot.Font = GetButtonFontWithPointSize(10f);
                btnDone.Font = GetButtonFontWithPointSize(10f);
                btnBack.Font = GetButtonFontWithPointSize(10f);
                btnOptions.Font = GetButtonFontWithPointSize(10f);
            } else if (IsJapanese()) {
                btnPassword.Font = GetButtonFontWithPointSize(8f);
                btnForgot.Font = GetButtonFontWithPointSize(10f);
                btnDone.Font = GetButtonFontWithPointSize(10f);
                btnBack.Font = GetButtonFontWithPointSize(10f);
                btnOptions.Font = GetButtonFontWithPointSize(10f);
            } else if (IsGerman()) {
                btnPassword.Font = GetButtonFontWithPointSize(10f);
                btnForgot.Font = GetButtonFontWithPointSize(8f);
                btnDone.Font = GetButtonFontWithPointSize(10f);
                btnBack.Font = GetButtonFontWithPointSize(10f);
                btnOptions.Font = GetButtonFontWithPointSize(10f);
            } else if (IsItalian()) {
                btnPassword.Font = GetButtonFontWithPointSize(9f);
                btnForgot.Font = GetButtonFontWithPointSize(8f);
                btnDone.Font = GetButtonFontWithPointSize(10f);
                btnBack.Font = GetButtonFontWithPointSize(10f);
                btnOptions.Font = GetButtonFontWithPointSize(10f);
            } else if (IsDutch()) {
                btnPassword.Font = GetButtonFontWithPointSize(8f);
                btnForgot.Font = GetButtonFontWithPointSize(10f);
                btnDone.Font = GetButtonFontWithPointSize(10f);
                btnBack.Font = GetButtonFontWithPointSize(10f);
                btnOptions.Font = GetButtonFontWithPointSize(10f);
            } else if (IsFrench()) {
                btnPassword.Font = GetButtonFontWithPointSize(9f);
                btnForgot.Font = GetButtonFontWithPointSize(10f);
                btnDone.Font = GetButtonFontWithPointSize(10f);
                btnBack.Font = GetButtonFontWithPointSize(10f);
                btnOptions.Font = GetButtonFontWithPointSize(10f);
            }
        }
        //---------------------------------------------------------------
        // FUNCTION: Dispose
        // PURPOSE:
        //---------------------------------------------------------------
        protected override void Dispose([MarshalAs(UnmanagedType.U1)]
		bool disposing) {
            // Managed objects are released only on an explicit dispose, not from a finalizer.
            if (disposing) {
                System.ComponentModel.Container container = this.components;
                if (container != null) {
                    container.Dispose();
                }
                // Nulling the field keeps a second Dispose call from disposing the same font
                // twice.
                if (m_statusFont != null) {
                    m_statusFont.Dispose();
                    m_statusFont = null;
                }
            }
            base.Dispose(disposing);
        }
        //---------------------------------------------------------------
        // FUNCTION: InitializeComponent
        // PURPOSE:
        //---------------------------------------------------------------
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordSelection));
            this.btnOptions = new TALDARENControls.TALDARENButton();
            this.btnBack = new TALDARENControls.TALDARENButton();
            this.btnDone = new TALDARENControls.TALDARENButton();
            this.lblPageTitle = new System.Windows.Forms.Label();
            this.pnlSCW3Label5 = new System.Windows.Forms.Label();
            this.pnlSCW3lblStatus = new System.Windows.Forms.Label();
            this.pnlSCW3lblDevice = new System.Windows.Forms.Label();
            this.pnlSCW3editVerify = new System.Windows.Forms.TextBox();
            this.pnlSCW3editPassword = new System.Windows.Forms.TextBox();
            this.btnForgot = new TALDARENControls.TALDARENButton();
            this.btnPassword = new TALDARENControls.TALDARENButton();
            this.pnlSCW3Label1 = new System.Windows.Forms.Label();
            this.pnlSCW3Label2 = new System.Windows.Forms.Label();
            this.pnlSCW3Label3 = new System.Windows.Forms.Label();
            this.pnlSCW3Label4 = new System.Windows.Forms.Label();
            this.chkRemove = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // btnOptions
            resources.ApplyResources(this.btnOptions, "btnOptions");
            this.btnOptions.BackColor = System.Drawing.Color.Transparent;
            this.btnOptions.BottomMargin = 0f;
            this.btnOptions.DesignModeResourceFile = "";
            this.btnOptions.LeftMargin = 0f;
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnOptions.RightMargin = 0f;
            this.btnOptions.TopMargin = 0f;
            this.btnOptions.UseVisualStyleBackColor = false;
            this.btnOptions.WantShadow = false;
            this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
            // btnBack
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.BackColor = System.Drawing.Color.Transparent;
            this.btnBack.BottomMargin = 0f;
            this.btnBack.DesignModeResourceFile = "";
            this.btnBack.LeftMargin = 0f;
            this.btnBack.Name = "btnBack";
            this.btnBack.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnBack.RightMargin = 0f;
            this.btnBack.TopMargin = 0f;
            this.btnBack.UseVisualStyleBackColor = false;
            this.btnBack.WantShadow = false;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // For Rescue, only.. btnBack is does not do anything, so turn off
            if (CMainClass.GetInstance().pDevice.nRescueTransfer == 1) {
                btnBack.Enabled = false;
            }
            // btnDone
            resources.ApplyResources(this.btnDone, "btnDone");
            this.btnDone.BackColor = System.Drawing.Color.Transparent;
            this.btnDone.BottomMargin = 0f;
            this.btnDone.DesignModeResourceFile = "";
            this.btnDone.LeftMargin = 0f;
            this.btnDone.Name = "btnDone";
            this.btnDone.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnDone.RightMargin = 0f;
            this.btnDone.TopMargin = 0f;
            this.btnDone.UseVisualStyleBackColor = false;
            this.btnDone.WantShadow = false;
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // lblPageTitle
            resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
            this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblPageTitle.ForeColor = System.Drawing.Color.White;
            this.lblPageTitle.Name = "lblPageTitle";
            // pnlSCW3Label5
            resources.ApplyResources(this.pnlSCW3Label5, "pnlSCW3Label5");
            this.pnlSCW3Label5.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW3Label5.ForeColor = System.Drawing.Color.Navy;
            this.pnlSCW3Label5.Name = "pnlSCW3Label5";
            // pnlSCW3lblStatus
            resources.ApplyResources(this.pnlSCW3lblStatus, "pnlSCW3lblStatus");
            this.pnlSCW3lblStatus.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW3lblStatus.Name = "pnlSCW3lblStatus";
            // pnlSCW3lblDevice
            resources.ApplyResources(this.pnlSCW3lblDevice, "pnlSCW3lblDevice");
            this.pnlSCW3lblDevice.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW3lblDevice.Name = "pnlSCW3lblDevice";
            // pnlSCW3editVerify
            resources.ApplyResources(this.pnlSCW3editVerify, "pnlSCW3editVerify");
            this.pnlSCW3editVerify.Name = "pnlSCW3editVerify";
            // pnlSCW3editPassword
            resources.ApplyResources(this.pnlSCW3editPassword, "pnlSCW3editPassword");
            this.pnlSCW3editPassword.Name = "pnlSCW3editPassword";
            // btnForgot
            resources.ApplyResources(this.btnForgot, "btnForgot");
            this.btnForgot.BackColor = System.Drawing.Color.Transparent;
            this.btnForgot.BottomMargin = 0f;
            this.btnForgot.DesignModeResourceFile = "";
            this.btnForgot.LeftMargin = 0f;
            this.btnForgot.Name = "btnForgot";
            this.btnForgot.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnForgot.RightMargin = 0f;
            this.btnForgot.TopMargin = 0f;
            this.btnForgot.UseVisualStyleBackColor = false;
            this.btnForgot.WantShadow = false;
            this.btnForgot.Click += new System.EventHandler(this.btnForgot_Click);
            // btnPassword
            resources.ApplyResources(this.btnPassword, "btnPassword");
            this.btnPassword.BackColor = System.Drawing.Color.Transparent;
            this.btnPassword.BottomMargin = 0f;
            this.btnPassword.DesignModeResourceFile = "";
            this.btnPassword.LeftMargin = 0f;
            this.btnPassword.Name = "btnPassword";
            this.btnPassword.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
            this.btnPassword.RightMargin = 0f;
            this.btnPassword.TopMargin = 0f;
            this.btnPassword.UseVisualStyleBackColor = false;
            this.btnPassword.WantShadow = false;
            this.btnPassword.Click += new System.EventHandler(this.btnPassword_Click);
            // pnlSCW3Label1
            resources.ApplyResources(this.pnlSCW3Label1, "pnlSCW3Label1");
            this.pnlSCW3Label1.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW3Label1.Name = "pnlSCW3Label1";
            // pnlSCW3Label2
            resources.ApplyResources(this.pnlSCW3Label2, "pnlSCW3Label2");
            this.pnlSCW3Label2.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW3Label2.Name = "pnlSCW3Label2";
            // pnlSCW3Label3
            resources.ApplyResources(this.pnlSCW3Label3, "pnlSCW3Label3");
            this.pnlSCW3Label3.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW3Label3.Name = "pnlSCW3Label3";
            // pnlSCW3Label4
            resources.ApplyResources(this.pnlSCW3Label4, "pnlSCW3Label4");
            this.pnlSCW3Label4.BackColor = System.Drawing.Color.Transparent;
            this.pnlSCW3Label4.Name = "pnlSCW3Label4";
            // chkRemove
            resources.ApplyResources(this.chkRemove, "chkRemove");
            this.chkRemove.BackColor = System.Drawing.Color.Transparent;
            this.chkRemove.Name = "chkRemove";
            this.chkRemove.UseVisualStyleBackColor = false;
            // PasswordSelection
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnPassword);
            this.Controls.Add(this.chkRemove);
            this.Controls.Add(this.pnlSCW3Label4);
            this.Controls.Add(this.pnlSCW3Label3);
            this.Controls.Add(this.pnlSCW3Label2);
            this.Controls.Add(this.pnlSCW3Label1);
            this.Controls.Add(this.btnForgot);
            this.Controls.Add(this.pnlSCW3Label5);
            this.Controls.Add(this.pnlSCW3lblStatus);
            this.Controls.Add(this.pnlSCW3lblDevice);
            this.Controls.Add(this.pnlSCW3editVerify);
            this.Controls.Add(this.pnlSCW3editPassword);
            this.Controls.Add(this.btnOptions);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.lblPageTitle);
            this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.PasswordSelection.Background";
            this.DesignModeResourceFile = "";
            this.Name = "PasswordSelection";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        //---------------------------------------------------------------
        // FUNCTION: UpdateButtonStates
        // PURPOSE:
        //---------------------------------------------------------------
        private void UpdateButtonStates() {
            // Forgot is shown when the device has a reminder question or a non-empty reminder
            // text. It is enabled only while a password is set. For example, nReminderQuestion 0
            // with a null or "" reminder hides it.
            CMainClass pApp = CMainClass.GetInstance();
            // Do we do anything with the reminder question this time?
            if (CMainClass.GetInstance().pCurrentDevice.nReminderQuestion == 0 && (pApp.pCurrentDevice.szPasswordReminder == null || pApp.pCurrentDevice.szPasswordReminder.Length == 0)) {
                btnForgot.Visible = false;
            } else {
                btnForgot.Visible = true;
                if (pApp.pCurrentDevice.btPasswordStatus[0] > 0) {
                    btnForgot.Enabled = true;
                } else {
                    btnForgot.Enabled = false;
                }
            }
            // Status 1, 2 or 3 takes the has-password layout: a single password entry, Remove
            // available, verify and Options off. Any other value, 0 included, needs the password
            // typed twice and enables Options unless this is a rescue disk.
            switch (pApp.pCurrentDevice.btPasswordStatus[0]) {
                case (byte)1:
                case (byte)2:
                case (byte)3:
                    btnPassword.Text = LoadString("BUTN0025");
                    chkRemove.Enabled = true;
                    // Set the controls on this page
                    pnlSCW3Label2.Enabled = false;
                    pnlSCW3editVerify.Enabled = false;
                    btnOptions.Enabled = false;
                    break;
                default:
                    btnPassword.Text = LoadString("BUTN0012");
                    chkRemove.Enabled = false;
                    // Set the controls on this page
                    pnlSCW3Label2.Enabled = true;
                    pnlSCW3editVerify.Enabled = true;
                    btnOptions.Enabled = !m_bRescueDisk;
                    break;
            }
            // Re-applied after every update so the rescue-transfer rule set in InitializeComponent
            // is not undone.
            if (pApp.pDevice.nRescueTransfer == 1) {
                btnBack.Enabled = false;
            }
        }
        //---------------------------------------------------------------
        // FUNCTION: VerifyPasswords
        // PURPOSE:
        //---------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        private bool VerifyPasswords() {
            // Only the password field is checked when a password already exists. Otherwise the
            // verify field must be filled and must match exactly.
            CMainClass pApp = CMainClass.GetInstance();
            // Make sure that the password matches the verify for any mode
            // Check password and verify
            if (pnlSCW3editPassword.Text.Length == 0) {
                MessageBox.Show(LoadString("DUPB0019"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                pnlSCW3editPassword.Focus();
                return false;
            }
            switch (pApp.pCurrentDevice.btPasswordStatus[0]) {
                case (byte)1:
                case (byte)2:
                case (byte)3:
                    break;
                default:
                    // An empty verify field only moves focus there and shows no message.
                    if (pnlSCW3editVerify.Text.Length == 0) {
                        pnlSCW3editVerify.Focus();
                        return false;
                    }
                    // Compare
                    if (String.Compare(pnlSCW3editPassword.Text, pnlSCW3editVerify.Text, false) != 0) {
                        MessageBox.Show(LoadString("DUPB0020"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        pnlSCW3editPassword.Text = "";
                        pnlSCW3editVerify.Text = "";
                        pnlSCW3editPassword.Focus();
                        return false;
                    }
                    break;
            }
            return true;
        }
        //---------------------------------------------------------------
        // FUNCTION: btnDone_Click
        // PURPOSE:
        //---------------------------------------------------------------
        private void btnDone_Click(object sender, System.EventArgs e) {
            // The rescue path exits at once without flushing options or rewinding pages.
            if (m_bRescueDisk) {
                Application.Exit();
            } else {
                try {
                    // A registry error is handed to the host's error handler, and the page stack
                    // is still rewound afterwards.
                    CMainClass.GetInstance().FlushRegisteredBackupOptions();
                } catch (stRegError reg) {
                    WizardApp.GetApp().GetHost().HandleError(reg);
                }
                // Pop the pages stack to our starting page
                PageManager.GetInstance().RewindStack("SetsEditor");
            }
        }
        //---------------------------------------------------------------
        // FUNCTION: btnBack_Click
        // PURPOSE:
        //---------------------------------------------------------------
        private void btnBack_Click(object sender, System.EventArgs e) {
            // Ok, nothing to save.. just pop off
            PageManager.GetInstance().PopPage();
        }
        //---------------------------------------------------------------
        // FUNCTION: btnOptions_Click
        // PURPOSE:
        //---------------------------------------------------------------
        private void btnOptions_Click(object sender, System.EventArgs e) {
            CMainClass pApp = CMainClass.GetInstance();
            // Options is refused with a message only while three things hold together: Options has
            // not been visited, no password was set this session, and the device already has one.
            // Once any of them changes, the click goes through.
            if (SecurityContext.s_optionsVisited == false && SecurityContext.s_passwordSetThisSession == false && pApp.pCurrentDevice.btPasswordStatus[0] > 0) {
                MessageBox.Show(LoadString("CCPW0018"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            } else {
                // We can safely SetListViewPasswordStatus here since pApp.pCurrentDevice.btPasswordStatus[0]
                // will be proper for the current setsid we're working on if s_passwordSetThisSession == true
                // as any value we're pushing into that structure is only done right before s_passwordSetThisSession
                // is guarenteed to be set to true.
                if (SecurityContext.GetCurrentAs().CurrentListViewItem != null) {
                    // Subitem index 2 of the selected list item shows the status string for the
                    // current device.
                    SecurityContext.GetCurrentAs().CurrentListViewItem.SubItems[2].Text = SecurityContext.GetSecurityString(pApp.pCurrentDevice.btPasswordStatus[0]);
                }
                PageManager.GetInstance().PushPage("PasswordOptions");
                // The flag is set after the push, so later clicks skip the refusal above.
                SecurityContext.s_optionsVisited = true;
            }
        }
        //---------------------------------------------------------------
        // FUNCTION: btnPassword_Click
        // PURPOSE: Without a password, sets the one typed twice. With one,
        //          changes it to the one typed once the current one (asked
        //          for) is checked, or with Remove checked removes it (the
        //          current one typed).
        //---------------------------------------------------------------
        private void btnPassword_Click(object sender, System.EventArgs e) {
            CMainClass pApp = CMainClass.GetInstance();
            CDevice pDevice = pApp.pCurrentDevice;
            // Every path needs VerifyPasswords to pass first, so an empty or mismatched entry
            // never reaches the device.
            if (!VerifyPasswords()) {
                return;
            }
            // Removal applies only when a password exists and Remove is checked. Otherwise a click
            // sets a new password, or changes the existing one.
            if (pDevice.btPasswordStatus[0] > 0 && chkRemove.Checked) {
                // The device takes its password off only for that password
                if (Module1.REMOVE_PASSWORD(pDevice.pAccessString, pDevice.nDeviceType, pnlSCW3editPassword.Text, 0) != 0) {
                    MessageBox.Show(LoadString("CCPW0010"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    pnlSCW3editPassword.Text = "";
                    pnlSCW3editPassword.Focus();
                    return;
                }
                // The status byte and the checkbox are reset only after the device has accepted
                // the removal.
                pDevice.btPasswordStatus[0] = 0;
                chkRemove.Checked = false;
            } else {
                if (pDevice.btPasswordStatus[0] > 0) {
                    // Changing it: the current password first, as the prompt checks it
                    // (the user's password kept in the registry), which the device must take too
                    PasswordPrompt pp = new PasswordPrompt();
                    // Cancelling the prompt abandons the change before the device is touched.
                    if (pp.ShowDialog(this.FindForm()) == DialogResult.Cancel) {
                        return;
                    }
                    System.Text.StringBuilder sbUser = new System.Text.StringBuilder();
                    CUtil.GetInstance().GetUserPassword(sbUser);
                    // The device is unlocked with the stored user password, not with the text
                    // typed on this page. A non-zero return stops the change.
                    if (Module1.UNLOCK_PASSWORD(pDevice.pAccessString, pDevice.nDeviceType, sbUser.ToString(), 0) != 0) {
                        MessageBox.Show(LoadString("CCPW0010"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                }
                // For a device without a password, this is the only device call. For a change, it
                // runs after the unlock succeeded.
                if (Module1.SET_PASSWORD(pDevice.pAccessString, pDevice.nDeviceType, pnlSCW3editPassword.Text, 0) != 0) {
                    MessageBox.Show(LoadString("CCPW0011"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                // The user's password as the product keeps it (what its password prompt asks for)
                CRegistryAccess.GetInstance().SetAppValue("Settings\\Setup", "UserCode", CUtil.GetInstance().EncryptStr(pnlSCW3editPassword.Text));
                // The status byte is set to 1, which UpdateButtonStates treats as a set password.
                // The session flag lets btnOptions_Click go through.
                pDevice.btPasswordStatus[0] = 1;
                SecurityContext.s_passwordSetThisSession = true;
            }
            // Have the system see the device as it is now
            Module1.RESCAN_BUS(pDevice.pAccessString, pDevice.nDeviceType);
            // The label, the fields and the buttons are refreshed from the new status byte, so the
            // page switches between the one-field and two-field layouts at once.
            SetStatusFont();
            pnlSCW3lblStatus.Text = SecurityContext.GetSecurityString(pDevice.btPasswordStatus[0]);
            pnlSCW3editPassword.Text = "";
            pnlSCW3editVerify.Text = "";
            UpdateButtonStates();
        }
        //---------------------------------------------------------------
        // FUNCTION: btnForgot_Click
        // PURPOSE: Reminds the user of the password, the one kept in the
        //          registry (shown when the device's reminder is on)
        //---------------------------------------------------------------
        private void btnForgot_Click(object sender, System.EventArgs e) {
            System.Text.StringBuilder sbUser = new System.Text.StringBuilder();
            // When GetUserPassword succeeds, the returned text is placed into the CCPW0016 format
            // string as argument {0}. Otherwise the CCPW0017 message is shown.
            if (CUtil.GetInstance().GetUserPassword(sbUser)) {
                MessageBox.Show(String.Format(LoadString("CCPW0016"), sbUser.ToString()), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            } else {
                MessageBox.Show(LoadString("CCPW0017"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
        //---------------------------------------------------------------
        // FUNCTION: SetStatusFont
        // PURPOSE:
        //---------------------------------------------------------------
        private void SetStatusFont() {
            // The old font is kept aside and disposed only after the label holds the new one, so
            // the label never points at a disposed font.
            System.Drawing.Font oldFont = m_statusFont;
            if (CMainClass.GetInstance().pCurrentDevice.btPasswordStatus[0] > 0) {
                Color cColor = Color.Red;
                pnlSCW3lblStatus.ForeColor = cColor;
                this.pnlSCW3lblStatus.Font = m_statusFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            } else {
                Color cColor = SystemColors.ControlText;
                pnlSCW3lblStatus.ForeColor = cColor;
                this.pnlSCW3lblStatus.Font = m_statusFont = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            }
            if (oldFont != null) {
                oldFont.Dispose();
            }
        }
    }
}
