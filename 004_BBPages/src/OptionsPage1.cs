/*
 * Shows an options wizard page for reminder days, backup choices, screen scale, a registry backup
 * hour and a fail-safe menu button. On show it copies an OptionsContext into the controls, and the
 * change handlers write each edit straight back into that context. The bits of
 * CMainClass.nAppLevel decide which controls are enabled, hidden or filled. The Accept button
 * calls the static SaveSettings, which copies the context into CMainClass, flushes it and can
 * rescale the UI. Next moves on with the edits left in the context, and Cancel drops every wizard.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MelroTix;

namespace BBPages
{
	public class OptionsPage1 : CyvaTix.WizardPage
	{
		/// <summary>
		/// Hour lists start at 1 in 12-hour mode and at 0 in 24-hour mode, so a combo index of 0
		/// shows "1" or "0".
		/// </summary>
		private const int FIRST_12HOUR_DIGIT = 1;
		private const int FIRST_24HOUR_DIGIT = 0;

		/// <summary>
		/// Bit flags tested with a bitwise AND against CMainClass.nAppLevel; each check reads one
		/// bit, so levels can be combined.
		/// </summary>
		private const int APP_LEVEL_EXPRESS = 1;
		private const int APP_LEVEL_CDP = 8;
		private const int APP_LEVEL_RECOVERY = 256;
		
        private System.ComponentModel.Container components;
		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.CheckBox pnlOW1chkRemind;
		private System.Windows.Forms.ComboBox pnlOW1comboReminder;
		private System.Windows.Forms.Label pnlOW1Label1;
		private TALDARENControls.TALDARENButton btnAccept;
		private TALDARENControls.TALDARENButton btnNext;
		private TALDARENControls.TALDARENButton btnCancel;
		private System.Windows.Forms.Label lblSysBackup;
		private System.Windows.Forms.CheckBox chkRedundant;
		private System.Windows.Forms.CheckBox chkCompareList;
		private TALDARENControls.TALDARENButton btnBootable;
		private System.Windows.Forms.ComboBox cmbScreenRes;
		private System.Windows.Forms.Label lblScreenResolution;
		private TALDARENControls.TALDARENButton btnRemoveFSMenu;
		private System.Windows.Forms.Label lblRegistryCDP;
		private System.Windows.Forms.ComboBox cbBgHour;
		private System.Windows.Forms.Label lblRecoveryText;
		private System.Windows.Forms.ComboBox cbBgAMPM;

		#region ***** Initialization/Creation/Setup *****
		
		public OptionsPage1()
		{
			InitializeComponent();
			ScaleFont(true);
			this.DoubleBuffered = true;
		}

		#endregion

		#region ***** WizardPage methods *****
		
		/// <summary>
		/// Labels come from the string table; the scale list depends on the primary screen height.
		/// </summary>
		public override void OnInitControls()
		{
			lblPageTitle.Text				= LoadString("DUPB0088");
			pnlOW1chkRemind.Text			= LoadString("DUPB0401" );
			pnlOW1Label1.Text				= LoadString("DUPB0402" );
			chkRedundant.Text				= LoadString("DUPB0417");
			chkCompareList.Text				= LoadString("DUPB0418");
			lblScreenResolution.Text		= LoadString("DUPB0419");
			lblRegistryCDP.Text				= LoadString("CCOW0016");
			btnCancel.Text  				= LoadString("BUTN0008");
			btnNext.Text    				= LoadString("BUTN0014");
			btnAccept.Text  				= LoadString("BUTN0001");
			btnBootable.Text				= LoadString("DUPB0301");
			lblSysBackup.Text				= LoadString("CCOW0007");
			btnRemoveFSMenu.Text			= LoadString("CCOW0017");
			lblRecoveryText.Text			= LoadString("CCOW0018");

			// The primary screen's bounds start at the origin, so Bottom is its pixel height; e.g.
			// 1080 passes only the first test and offers 100% and 125%.
			int iHeight = Screen.PrimaryScreen.Bounds.Bottom;

			// always available
			cmbScreenRes.Items.Add("100%");

			// available only if the screen is taller than 600 pixels
			if (iHeight > 600)
			{
				cmbScreenRes.Items.Add("125%");

				// available only if the screen is taller than 1280 pixels
				if (iHeight > 1280)
				{
					cmbScreenRes.Items.Add("150%");

					// available only if the screen is taller than 1440 pixels
					if (iHeight > 1440)
					{
						cmbScreenRes.Items.Add("200%");
					}
				}
			}

			// Tooltips are created after the string setup and also read the Express bit.
			SetToolTips();
		}

		public override void OnApplyPageStyles()
		{
			ApplyFontStyles("Title",			lblPageTitle);
			ApplyFontStyles("RadioAndCheckbox",	pnlOW1Label1);
			ApplyFontStyles("RadioAndCheckbox", pnlOW1chkRemind);
			ApplyFontStyles("RadioAndCheckbox", chkCompareList);
			ApplyFontStyles("RadioAndCheckbox", chkRedundant);
			ApplyFontStyles("RadioAndCheckbox", lblScreenResolution);
			ApplyFontStyles("RadioAndCheckbox", lblRegistryCDP);
			ApplyFontStyles("Information",		lblSysBackup);
			ApplyFontStyles("Information",		lblRecoveryText);
			ApplyFontStyles("Button",			btnAccept);
			ApplyFontStyles("Button",			btnNext);
			ApplyFontStyles("Button",			btnCancel);
		}

		/// <summary>
		/// Setting Checked and Text here raises the change handlers, which write the same values
		/// back into the context.
		/// </summary>
		public override void OnAboutToShow()
		{
			OptionsContext ctxt = OptionsContext.GetCurrentAs();
			CMainClass mainClass = CMainClass.GetInstance();
			
			// A ReminderDays of zero means no reminder, so the day combo stays disabled.
			if (ctxt.ReminderDays != 0)
			{
				pnlOW1chkRemind.Checked = true;
				pnlOW1comboReminder.Text = "" + ctxt.ReminderDays;
				pnlOW1comboReminder.Enabled = true;
			}
			else
			{
				pnlOW1chkRemind.Checked = false;
				pnlOW1comboReminder.Enabled = false;
			}

			// The Express bit is clear: compare-list becomes usable and both backup checkboxes
			// mirror the context.
			if ((mainClass.nAppLevel & APP_LEVEL_EXPRESS) == 0)
			{
				chkCompareList.Enabled			= true;
				if (ctxt.WantCompareList)
				{
					chkCompareList.Checked		= true;
				}
				else
				{
					chkCompareList.Checked		= false;
				}
				chkRedundant.Checked			= ctxt.WantRedundantBackups;
				
			}
			else
			{
				// In Express the compare-list box is not set here; its CheckedChanged handler
				// forces it off whenever it changes.
				lblSysBackup.Enabled			= false;
				chkRedundant.Checked			= false;
			}

			// Fail Safe Recovery Menu
			if ((mainClass.nAppLevel & APP_LEVEL_RECOVERY) == 0)
			{
				// Without the recovery bit, the removal button and its explanation are both hidden
				// and disabled.
				btnRemoveFSMenu.Visible			= false;
                btnRemoveFSMenu.Enabled			= false;
				lblRecoveryText.Visible			= false;
                lblRecoveryText.Enabled			= false;
			}

			// With the CDP bit set, the time controls are disabled and their lists are never
			// filled.
			if ((mainClass.nAppLevel & APP_LEVEL_CDP) != 0)
			{
				lblRegistryCDP.Enabled			= false;
				cbBgAMPM.Enabled				= false;
				cbBgHour.Enabled				= false;
						
			}
			else
			{
				// A low byte of nLangID equal to 9 selects the 12-hour layout; the two time
				// handlers repeat the same test.
				byte is_12_hour_country = (byte)(((CMainClass.GetInstance().nLangID & 0xFF) == 9) ? 1 : 0);	
				SetRegistryBackupUI(ctxt.RegistryBackupTime, is_12_hour_country == 1);
			}

			// ScreenResolution is one-based and is clamped to the last item; e.g. a stored 4 with
			// two items selects index 1 (125%).
			cmbScreenRes.SelectedIndex = Math.Min(ctxt.ScreenResolution - 1, cmbScreenRes.Items.Count - 1);
		}		
			
		// Handle known localization problems. Ignore the rest. This should be the exception not the rule.
		public override void OnAdjustFonts()
		{   
			if (IsSpanish())
			{
				btnCancel.Font								= GetButtonFontWithPointSize(10f);
				btnNext.Font								= GetButtonFontWithPointSize(10f);
				btnAccept.Font								= GetButtonFontWithPointSize(10f);
			}
			else if (IsJapanese())
			{
				btnCancel.Font								= GetButtonFontWithPointSize(10f);
				btnNext.Font								= GetButtonFontWithPointSize(10f);
				btnAccept.Font								= GetButtonFontWithPointSize(10f);
			}
			else if (IsGerman())
			{
				// German also shrinks the bootable button and uses 9 points for Next.
				btnBootable.Font							= GetButtonFontWithPointSize(8.75f);
				btnCancel.Font								= GetButtonFontWithPointSize(10f);
				btnNext.Font								= GetButtonFontWithPointSize(9f);
				btnAccept.Font								= GetButtonFontWithPointSize(10f);
			}
			else if (IsItalian())
			{
				btnCancel.Font								= GetButtonFontWithPointSize(10f);
				btnNext.Font								= GetButtonFontWithPointSize(10f);
				btnAccept.Font								= GetButtonFontWithPointSize(10f);
			}
			else if (IsDutch())
			{
				btnCancel.Font								= GetButtonFontWithPointSize(10f);
				btnNext.Font								= GetButtonFontWithPointSize(10f);
				btnAccept.Font								= GetButtonFontWithPointSize(10f);
			}
			else if (IsFrench())
			{
				btnCancel.Font								= GetButtonFontWithPointSize(10f);
				btnNext.Font								= GetButtonFontWithPointSize(10f);
				btnAccept.Font								= GetButtonFontWithPointSize(10f);
			}
		}
		
		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			// components stays null until the first tooltip is created; disposing it frees every
			// ToolTip added to it.
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		
		#endregion
        
		#region ***** Component Designer generated code *****
		
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{ 
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPage1));
		    lblPageTitle = new System.Windows.Forms.Label();
		    btnAccept = new TALDARENControls.TALDARENButton();
		    btnNext = new TALDARENControls.TALDARENButton();
		    btnCancel = new TALDARENControls.TALDARENButton();
		    pnlOW1comboReminder = new System.Windows.Forms.ComboBox();
		    pnlOW1chkRemind = new System.Windows.Forms.CheckBox();
		    pnlOW1Label1 = new System.Windows.Forms.Label();
		    btnBootable = new TALDARENControls.TALDARENButton();
		    lblSysBackup = new System.Windows.Forms.Label();
		    chkCompareList = new System.Windows.Forms.CheckBox();
		    chkRedundant = new System.Windows.Forms.CheckBox();
		    cmbScreenRes = new System.Windows.Forms.ComboBox();
		    lblScreenResolution = new System.Windows.Forms.Label();
		    lblRegistryCDP = new System.Windows.Forms.Label();
		    cbBgHour = new System.Windows.Forms.ComboBox();
		    cbBgAMPM = new System.Windows.Forms.ComboBox();
		    btnRemoveFSMenu = new TALDARENControls.TALDARENButton();
		    lblRecoveryText = new System.Windows.Forms.Label();
		    SuspendLayout();
		    // 
		    // lblPageTitle
		    // 
		    resources.ApplyResources(lblPageTitle, "lblPageTitle");
		    lblPageTitle.BackColor = System.Drawing.Color.Transparent;
		    lblPageTitle.ForeColor = System.Drawing.Color.White;
		    lblPageTitle.Name = "lblPageTitle";
		    // 
		    // btnAccept
		    // 
		    resources.ApplyResources(btnAccept, "btnAccept");
		    btnAccept.BackColor = System.Drawing.Color.Transparent;
		    btnAccept.BottomMargin = 0F;
		    btnAccept.DesignModeResourceFile = "";
		    btnAccept.LeftMargin = 0F;
		    btnAccept.Name = "btnAccept";
		    btnAccept.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
		    btnAccept.RightMargin = 0F;
		    btnAccept.TopMargin = 0F;
		    btnAccept.UseVisualStyleBackColor = false;
		    btnAccept.WantShadow = false;
		    btnAccept.Click += new System.EventHandler(btnAccept_Click);
		    // 
		    // btnNext
		    // 
		    resources.ApplyResources(btnNext, "btnNext");
		    btnNext.BackColor = System.Drawing.Color.Transparent;
		    btnNext.BottomMargin = 0F;
		    btnNext.DesignModeResourceFile = "";
		    btnNext.LeftMargin = 0F;
		    btnNext.Name = "btnNext";
		    btnNext.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
		    btnNext.RightMargin = 0F;
		    btnNext.TopMargin = 0F;
		    btnNext.UseVisualStyleBackColor = false;
		    btnNext.WantShadow = false;
		    btnNext.Click += new System.EventHandler(btnNext_Click);
		    // 
		    // btnCancel
		    // 
		    resources.ApplyResources(btnCancel, "btnCancel");
		    btnCancel.BackColor = System.Drawing.Color.Transparent;
		    btnCancel.BottomMargin = 0F;
		    btnCancel.DesignModeResourceFile = "";
		    btnCancel.LeftMargin = 0F;
		    btnCancel.Name = "btnCancel";
		    btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
		    btnCancel.RightMargin = 0F;
		    btnCancel.TopMargin = 0F;
		    btnCancel.UseVisualStyleBackColor = false;
		    btnCancel.WantShadow = false;
		    btnCancel.Click += new System.EventHandler(btnCancel_Click);
		    // 
		    // pnlOW1comboReminder
		    // 
		    resources.ApplyResources(pnlOW1comboReminder, "pnlOW1comboReminder");
		    pnlOW1comboReminder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    pnlOW1comboReminder.Items.AddRange(new object[] {
		                                                        resources.GetString("pnlOW1comboReminder.Items"),
		                                                        resources.GetString("pnlOW1comboReminder.Items1"),
		                                                        resources.GetString("pnlOW1comboReminder.Items2"),
		                                                        resources.GetString("pnlOW1comboReminder.Items3"),
		                                                        resources.GetString("pnlOW1comboReminder.Items4"),
		                                                        resources.GetString("pnlOW1comboReminder.Items5"),
		                                                        resources.GetString("pnlOW1comboReminder.Items6"),
		                                                        resources.GetString("pnlOW1comboReminder.Items7"),
		                                                        resources.GetString("pnlOW1comboReminder.Items8"),
		                                                        resources.GetString("pnlOW1comboReminder.Items9"),
		                                                        resources.GetString("pnlOW1comboReminder.Items10"),
		                                                        resources.GetString("pnlOW1comboReminder.Items11"),
		                                                        resources.GetString("pnlOW1comboReminder.Items12"),
		                                                        resources.GetString("pnlOW1comboReminder.Items13"),
		                                                        resources.GetString("pnlOW1comboReminder.Items14"),
		                                                        resources.GetString("pnlOW1comboReminder.Items15"),
		                                                        resources.GetString("pnlOW1comboReminder.Items16"),
		                                                        resources.GetString("pnlOW1comboReminder.Items17"),
		                                                        resources.GetString("pnlOW1comboReminder.Items18"),
		                                                        resources.GetString("pnlOW1comboReminder.Items19"),
		                                                        resources.GetString("pnlOW1comboReminder.Items20"),
		                                                        resources.GetString("pnlOW1comboReminder.Items21"),
		                                                        resources.GetString("pnlOW1comboReminder.Items22"),
		                                                        resources.GetString("pnlOW1comboReminder.Items23"),
		                                                        resources.GetString("pnlOW1comboReminder.Items24"),
		                                                        resources.GetString("pnlOW1comboReminder.Items25"),
		                                                        resources.GetString("pnlOW1comboReminder.Items26"),
		                                                        resources.GetString("pnlOW1comboReminder.Items27"),
		                                                        resources.GetString("pnlOW1comboReminder.Items28"),
		                                                        resources.GetString("pnlOW1comboReminder.Items29")});
		    pnlOW1comboReminder.Name = "pnlOW1comboReminder";
		    pnlOW1comboReminder.SelectedIndexChanged += new System.EventHandler(pnlOW1comboReminder_SelectedIndexChanged);
		    pnlOW1comboReminder.TextChanged += new System.EventHandler(pnlOW1comboReminder_TextChanged);
		    // 
		    // pnlOW1chkRemind
		    // 
		    resources.ApplyResources(pnlOW1chkRemind, "pnlOW1chkRemind");
		    pnlOW1chkRemind.BackColor = System.Drawing.Color.Transparent;
		    pnlOW1chkRemind.Name = "pnlOW1chkRemind";
		    pnlOW1chkRemind.UseVisualStyleBackColor = false;
		    pnlOW1chkRemind.CheckedChanged += new System.EventHandler(pnlOW1chkRemind_CheckedChanged);
		    // 
		    // pnlOW1Label1
		    // 
		    resources.ApplyResources(pnlOW1Label1, "pnlOW1Label1");
		    pnlOW1Label1.BackColor = System.Drawing.Color.Transparent;
		    pnlOW1Label1.Name = "pnlOW1Label1";
		    // 
		    // btnBootable
		    // 
		    resources.ApplyResources(btnBootable, "btnBootable");
		    btnBootable.BackColor = System.Drawing.Color.Transparent;
		    btnBootable.BottomMargin = 0F;
		    btnBootable.DesignModeResourceFile = "";
		    btnBootable.ForeColor = System.Drawing.SystemColors.WindowText;
		    btnBootable.LeftMargin = 0F;
		    btnBootable.Name = "btnBootable";
		    btnBootable.ResourceName = "BounceBack.BBControlCenter.Button.Standard152x32";
		    btnBootable.RightMargin = 0F;
		    btnBootable.TopMargin = 0F;
		    btnBootable.UseVisualStyleBackColor = false;
		    btnBootable.WantShadow = false;
		    btnBootable.Click += new System.EventHandler(btnBootable_Click);
		    // 
		    // lblSysBackup
		    // 
		    resources.ApplyResources(lblSysBackup, "lblSysBackup");
		    lblSysBackup.BackColor = System.Drawing.Color.Transparent;
		    lblSysBackup.ForeColor = System.Drawing.Color.Maroon;
		    lblSysBackup.Name = "lblSysBackup";
		    // 
		    // chkCompareList
		    // 
		    resources.ApplyResources(chkCompareList, "chkCompareList");
		    chkCompareList.BackColor = System.Drawing.Color.Transparent;
		    chkCompareList.Name = "chkCompareList";
		    chkCompareList.UseVisualStyleBackColor = false;
		    chkCompareList.MouseClick += new System.Windows.Forms.MouseEventHandler(chkCompareList_MouseClick);
		    chkCompareList.CheckedChanged += new System.EventHandler(chkCompareList_CheckedChanged);
		    // 
		    // chkRedundant
		    // 
		    resources.ApplyResources(chkRedundant, "chkRedundant");
		    chkRedundant.BackColor = System.Drawing.Color.Transparent;
		    chkRedundant.Name = "chkRedundant";
		    chkRedundant.UseVisualStyleBackColor = false;
		    chkRedundant.MouseClick += new System.Windows.Forms.MouseEventHandler(chkRedundant_MouseClick);
		    chkRedundant.CheckedChanged += new System.EventHandler(chkRedundant_CheckedChanged);
		    // 
		    // cmbScreenRes
		    // 
		    resources.ApplyResources(cmbScreenRes, "cmbScreenRes");
		    cmbScreenRes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    cmbScreenRes.Name = "cmbScreenRes";
		    cmbScreenRes.SelectedIndexChanged += new System.EventHandler(cmbScreenRes_SelectedIndexChanged);
		    // 
		    // lblScreenResolution
		    // 
		    resources.ApplyResources(lblScreenResolution, "lblScreenResolution");
		    lblScreenResolution.BackColor = System.Drawing.Color.Transparent;
		    lblScreenResolution.Name = "lblScreenResolution";
		    // 
		    // lblRegistryCDP
		    // 
		    resources.ApplyResources(lblRegistryCDP, "lblRegistryCDP");
		    lblRegistryCDP.BackColor = System.Drawing.Color.Transparent;
		    lblRegistryCDP.Name = "lblRegistryCDP";
		    // 
		    // cbBgHour
		    // 
		    resources.ApplyResources(cbBgHour, "cbBgHour");
		    cbBgHour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    cbBgHour.FormattingEnabled = true;
		    cbBgHour.Name = "cbBgHour";
		    cbBgHour.SelectedIndexChanged += new System.EventHandler(cbBgHour_SelectedIndexChanged);
		    // 
		    // cbBgAMPM
		    // 
		    resources.ApplyResources(cbBgAMPM, "cbBgAMPM");
		    cbBgAMPM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    cbBgAMPM.FormattingEnabled = true;
		    cbBgAMPM.Name = "cbBgAMPM";
		    cbBgAMPM.SelectedIndexChanged += new System.EventHandler(cbBgAMPM_SelectedIndexChanged);
		    // 
		    // btnRemoveFSMenu
		    // 
		    resources.ApplyResources(btnRemoveFSMenu, "btnRemoveFSMenu");
		    btnRemoveFSMenu.BackColor = System.Drawing.Color.Transparent;
		    btnRemoveFSMenu.BottomMargin = 0F;
		    btnRemoveFSMenu.DesignModeResourceFile = "";
		    btnRemoveFSMenu.ForeColor = System.Drawing.SystemColors.WindowText;
		    btnRemoveFSMenu.LeftMargin = 0F;
		    btnRemoveFSMenu.Name = "btnRemoveFSMenu";
		    btnRemoveFSMenu.ResourceName = "BounceBack.BBControlCenter.Button.Standard146x27";
		    btnRemoveFSMenu.RightMargin = 0F;
		    btnRemoveFSMenu.TopMargin = 0F;
		    btnRemoveFSMenu.UseVisualStyleBackColor = false;
		    btnRemoveFSMenu.WantShadow = false;
		    btnRemoveFSMenu.Click += new System.EventHandler(btnRemoveFSMenu_Click);
		    // 
		    // lblRecoveryText
		    // 
		    resources.ApplyResources(lblRecoveryText, "lblRecoveryText");
		    lblRecoveryText.BackColor = System.Drawing.Color.Transparent;
		    lblRecoveryText.ForeColor = System.Drawing.Color.Maroon;
		    lblRecoveryText.Name = "lblRecoveryText";
		    // 
		    // $this
		    // 
		    resources.ApplyResources(this, "$this");
		    Controls.Add(pnlOW1comboReminder);
		    Controls.Add(btnBootable);
		    Controls.Add(btnRemoveFSMenu);
		    Controls.Add(lblRecoveryText);
		    Controls.Add(cbBgAMPM);
		    Controls.Add(cbBgHour);
		    Controls.Add(lblRegistryCDP);
		    Controls.Add(cmbScreenRes);
		    Controls.Add(lblScreenResolution);
		    Controls.Add(chkRedundant);
		    Controls.Add(chkCompareList);
		    Controls.Add(lblSysBackup);
		    Controls.Add(pnlOW1Label1);
		    Controls.Add(btnAccept);
		    Controls.Add(btnNext);
		    Controls.Add(pnlOW1chkRemind);
		    Controls.Add(btnCancel);
		    Controls.Add(lblPageTitle);
		    DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.OptionsPage1.Background";
		    DesignModeResourceFile = "skins";
		    Name = "OptionsPage1";
		    ResumeLayout(false);
		}
		#endregion	

		#region ***** Local methods *****

		/// <summary>
		/// Shared by several handlers: writes the scale choice and reminder days into the current
		/// context.
		/// </summary>
		private void UpdateContext()
		{
			OptionsContext ctxt = OptionsContext.GetCurrentAs();
			
			// Empty text means no scale is selected, so the stored value is kept.
			if (cmbScreenRes.Text != null && cmbScreenRes.Text.Length > 0)
			{
				ctxt.ScreenResolution = cmbScreenRes.SelectedIndex + 1;
			}

			// Empty reminder text means no reminder; the checkbox is kept in step, and setting
			// Checked to its current value raises no event.
			if (pnlOW1comboReminder.Text.Length == 0)
			{
				ctxt.ReminderDays = 0;
				pnlOW1chkRemind.Checked = false;
			}
			else
			{
				// The combo is a drop-down list of resource items, so its text is one of them;
				// e.g. "14" stores 14.
				ctxt.ReminderDays = Convert.ToInt32(pnlOW1comboReminder.Text);
				pnlOW1chkRemind.Checked = true;
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			CyvaTix.PageManager.GetInstance().CancelAllWizards(true);
		}
        
		private void btnNext_Click(object sender, System.EventArgs e)
		{
			// Moves forward without saving; the edits stay only in the context.
			CyvaTix.PageManager.GetInstance().PushPage("DriveLetterList");
		}

        private void btnAccept_Click(object sender, System.EventArgs e)
		{
			// Saves first, because SaveSettings reads the context holding this page's edits, then
			// returns to the SetsEditor page.
			SaveSettings();
			
            CyvaTix.PageManager.GetInstance().RewindStack("SetsEditor");
		}

		private void pnlOW1chkRemind_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checking restores the saved CMainClass value, not the context value, and defaults to
			// 7 days when that is zero.
			if (pnlOW1chkRemind.Checked)
			{
				pnlOW1comboReminder.Enabled = true;
				if (CMainClass.GetInstance().ReminderDays == 0)
				{
					pnlOW1comboReminder.Text = "7";
				}
				else
				{
					pnlOW1comboReminder.Text = "" + CMainClass.GetInstance().ReminderDays;
				}
			}
			else
			{
				pnlOW1comboReminder.Enabled = false;
				// Clearing the text makes UpdateContext read an empty string and store 0 days.
				pnlOW1comboReminder.Text = null;
			}

			UpdateContext();
		}

		private void pnlOW1comboReminder_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateContext();
		}

		private void pnlOW1comboReminder_TextChanged(object sender, System.EventArgs e)
		{
			UpdateContext();
		}

		private void pnlOW1comboBackgrnd_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateContext();
		}

		private void btnBootable_Click(object sender, System.EventArgs e)
		{
			// possible user error
			if((CMainClass.GetInstance().nAppLevel & APP_LEVEL_EXPRESS) == 0)
			{
                DeviceListLauncher dll = (DeviceListLauncher)CyvaTix.PageManager.GetInstance().GetPageNamed("DeviceListLauncher");
                if (dll != null )
				{
					// The host is notified and both properties are set before the page is pushed.
					CyvaTix.WizardApp.GetApp().GetHost().NotifyBackupStarted();
					CyvaTix.WizardApp.GetApp().SetIntProperty("WizardEntryPoint", 3);
                    CyvaTix.WizardApp.GetApp().SetIntProperty("FromOptionsPage", 1);
					dll.PageToLaunch = "DeviceList";
                    CyvaTix.PageManager.GetInstance().PushPage(dll);

					// Only if the context current after the push is a SetContext is its skill
					// level set to expert.
					SetContext sctxt = CyvaTix.PageManager.GetInstance().GetCurrentContext() as SetContext;
					sctxt?.SkillLevel = SetContext.SkillLevelEnum.kExpert;
				}		
			}
			else
			{
				DisplayExpressWarning();
			}
		}

		private void chkCompareList_CheckedChanged(object sender, System.EventArgs e)
		{
			// possible user error
			if ((CMainClass.GetInstance().nAppLevel & APP_LEVEL_EXPRESS) != 0)
			{
				// Forcing the box off raises this handler again, and that nested call stores
				// false.
				chkCompareList.Checked = false;
			}

			OptionsContext ctxt = OptionsContext.GetCurrentAs();
			ctxt.WantCompareList = chkCompareList.Checked;
		}
		
		private void chkRedundant_CheckedChanged(object sender, System.EventArgs e)
		{
			// possible user error
			if ((CMainClass.GetInstance().nAppLevel & APP_LEVEL_EXPRESS) != 0)
			{
				chkRedundant.Checked = false;
			}

			OptionsContext ctxt = OptionsContext.GetCurrentAs();
			ctxt.WantRedundantBackups = chkRedundant.Checked;
		}
		
		private void cmbScreenRes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateContext();
		}

		/// <summary>
		/// Static, so it can run without this page being shown. It copies five values from the
		/// context into CMainClass. A registry error from the flush goes to the host and does not
		/// stop the remaining steps.
		/// </summary>
		static public void SaveSettings()
		{
			CMainClass mainClass = CMainClass.GetInstance();
			OptionsContext ctxt = OptionsContext.GetCurrentAs();
			bool bChangeScale = false;
			
			// Compared before copying, because after the copy the two values are always equal.
			if (ctxt.ScreenResolution != mainClass.ScreenResolution)
			{
				bChangeScale = true;
			}
			
			mainClass.RedundantBackups	= ctxt.WantRedundantBackups;
			mainClass.CompareList		= ctxt.WantCompareList;
			mainClass.ReminderDays		= ctxt.ReminderDays;
			mainClass.ScreenResolution	= ctxt.ScreenResolution;
			mainClass.RegistryBackupTime = ctxt.RegistryBackupTime;
			
			try
			{
				mainClass.FlushRegisteredBackupOptions();
			}catch(GalmeNia.stRegError ex)
			{
				CyvaTix.WizardApp.GetApp().GetHost().HandleError(ex);
			}
			
			// The launcher is notified even when the flush raised an error.
			CUtil.GetInstance().NotifyLauncher(32768);

			if (bChangeScale)
			{
				// Rescaling runs last, once the new resolution is stored in CMainClass.
				GalmeNia.RuntimeEnvironment.GetInstance().ChangeScale();
			}
		}

		private void SetToolTips()
		{
			CreateToolTip(pnlOW1chkRemind, "CCOW0010");
			CreateToolTip(pnlOW1comboReminder, "CCOW0010");
			CreateToolTip(pnlOW1Label1, "CCOW0010");
            CreateToolTip(lblScreenResolution, "CCOW0013");
            CreateToolTip(cmbScreenRes, "CCOW0013");

            // In Express, all three backup controls get one shared tooltip text.
            if ((CMainClass.GetInstance().nAppLevel & APP_LEVEL_EXPRESS) == 0)
			{
				CreateToolTip(chkRedundant, "CCOW0011");
				CreateToolTip(chkCompareList, "CCOW0012");
				CreateToolTip(btnBootable, "CCOW0014");
			}
			else
			{
				CreateToolTip(chkRedundant, "BAPP0013");
				CreateToolTip(chkCompareList, "BAPP0013");
				CreateToolTip(btnBootable, "BAPP0013");
			}
		}

		private void CreateToolTip(Control control, string resID)
		{
			// Created on demand so that Dispose frees the tooltips; each call adds a new ToolTip
			// to the container.
			if (components == null)
				components = new System.ComponentModel.Container();
			ToolTip toolTip1	= new ToolTip(components);
			toolTip1.ShowAlways = true;
			// Tooltips stay up for 10000 ms, that is 10 seconds.
			toolTip1.AutoPopDelay = 10000;
			toolTip1.SetToolTip(control, LoadString(resID));
		}
		
		private void chkRedundant_MouseClick(object sender, MouseEventArgs e)
		{
			// Fires on every click, but the warning appears only in Express.
			DisplayExpressWarning();
		}
		private void chkCompareList_MouseClick(object sender, MouseEventArgs e)
		{
			DisplayExpressWarning();
		}

		private void DisplayExpressWarning()
		{
			// possible user error
			if ((CMainClass.GetInstance().nAppLevel & APP_LEVEL_EXPRESS) != 0)
			{
				MessageBox.Show( LoadString("CCGG0019"), LoadUntranslatedString( "BAPP0001" ), MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
		}

		private void cbBgHour_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Each change of hour or AM/PM recomputes the 24-hour value and stores it in the
			// context.
			byte is_12_hour_country = (byte)(((CMainClass.GetInstance().nLangID & 0xFF) == 9) ? 1 : 0);	
			GetRegistryBackupTimeFromUI(is_12_hour_country == 1);
		}

		private void cbBgAMPM_SelectedIndexChanged(object ender, EventArgs e)
		{
			byte is_12_hour_country = (byte)(((CMainClass.GetInstance().nLangID & 0xFF) == 9) ? 1 : 0);	
			GetRegistryBackupTimeFromUI(is_12_hour_country == 1);
		}

		/// <summary>
		/// Fills both lists and selects the hour. In 12-hour mode 15 becomes PM and index 2 ("3"),
		/// and 0 becomes AM and index 11 ("12"). In 24-hour mode the index equals the hour.
		/// </summary>
		private void SetRegistryBackupUI(int n24HourTime, bool b12HourClock)
		{
			// Clearing resets both selections to -1, so the lists can be rebuilt each time the
			// page is shown.
			cbBgHour.Items.Clear();
			cbBgAMPM.Items.Clear();

			int iFirstDigit;
			int iLastDigit;
			int iCorresHour;

			if (b12HourClock)
			{
				iFirstDigit = FIRST_12HOUR_DIGIT;
				iLastDigit  = 12;
				cbBgAMPM.Visible = true;
				cbBgAMPM.Items.Add("AM");
				cbBgAMPM.Items.Add("PM");

				if (n24HourTime > 11)
				{
					// Set before the hours exist, so its handler finds no hour selection and
					// writes nothing; selecting the hour below then writes the same hour back.
					cbBgAMPM.SelectedIndex = 1;
					if (n24HourTime == 12)
						iCorresHour = 11;
					else
						iCorresHour = n24HourTime - 13;
				}
				else
				{
					cbBgAMPM.SelectedIndex = 0;
					if (n24HourTime == 0)
						iCorresHour = 11;
					else
						iCorresHour = n24HourTime - 1;
				}
			}
			else
			{
				iFirstDigit = FIRST_24HOUR_DIGIT;
				iLastDigit  = 23;
				iCorresHour = n24HourTime;
				cbBgAMPM.Visible = false;
			}

			for (int i = iFirstDigit; i <= iLastDigit; i++)
			{
				cbBgHour.Items.Add(i.ToString());   
			}
			cbBgHour.SelectedIndex = iCorresHour;
		}
		/// <summary>
		/// Reverses SetRegistryBackupUI: index 2 with PM gives 15, index 11 with AM gives 0, and
		/// index 11 with PM gives 12. With no hour selected it returns -1 and leaves the context
		/// unchanged.
		/// </summary>
		private int GetRegistryBackupTimeFromUI(bool b12HourClock)
		{
			int iHour = cbBgHour.SelectedIndex;
			if (iHour >= 0)
			{
				if (b12HourClock)
				{
					if (cbBgAMPM.SelectedIndex == 0)
					{
						if (iHour == 11)
						{
							iHour = 0;
						}
						else
						{
							iHour = iHour + 1;
						}
					}
					else
					{
						if (iHour == 11)
						{
							iHour = 12;
						}
						else
						{
							iHour = iHour + 13;
						}
					}
				}
				OptionsContext ctxt = OptionsContext.GetCurrentAs();
				ctxt.RegistryBackupTime = iHour;
			}
			return iHour;
		}

		private void btnRemoveFSMenu_Click(object sender, EventArgs e)
		{
			// Runs only after the user confirms; the button is then disabled so the removal cannot
			// be repeated on this visit.
			if (MessageBox.Show(LoadString("CCGG0024"), LoadUntranslatedString("BAPP0001"), MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				BackupManager.GetInstance().RemoveFailSafeMenu(true);
                btnRemoveFSMenu.Enabled = false;
			}
		}

		#endregion
	}
}
