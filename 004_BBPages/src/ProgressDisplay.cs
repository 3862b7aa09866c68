/*
 * Shows the progress of a running backup or transfer as a wizard page, in either a detailed view
 * or a simple view. OnInitControls registers the page with BackupManager as its progress handler;
 * the manager then passes a pointer to a progress record to UpdateTransferProgress, which copies
 * counts into labels and capped percentages into progress bars. The view-details checkbox saves
 * its state to DetailedProgress, and UpdateVisibleStates switches controls between the two views
 * and carries the current percentages across. Percent and count text is held in ProgressLabel
 * objects rather than controls, so the page draws them itself in OnPaint and through a cached
 * Graphics that OnAboutToHide releases and the next update recreates.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

namespace BBPages
{
  /// <summary>
  /// Implements ITransferProgress so BackupManager can push progress and set names into the page,
  /// and ProgressComplete to show the final 100% state.
  /// </summary>
  public class ProgressDisplay : CyvaTix.WizardPage, ITransferProgress
  {
    public ProgressDisplay()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      ScaleFont(true);

      // Centered both ways; used for every ProgressLabel except the file name.
      basicFormat = new StringFormat();
      basicFormat.Alignment = StringAlignment.Center;
      basicFormat.LineAlignment = StringAlignment.Center;

      // The file name is left-aligned on one line, and a long path is shortened with an ellipsis
      // in its middle rather than wrapped.
      fileNameFormat = new StringFormat();
      fileNameFormat.Alignment = StringAlignment.Near;
      fileNameFormat.LineAlignment = StringAlignment.Center;
      fileNameFormat.Trimming = StringTrimming.EllipsisPath;
      fileNameFormat.FormatFlags |= StringFormatFlags.NoWrap;
      
      // The page repaints its drawn labels on every progress update, so double buffering keeps
      // those frequent repaints from flickering.
      DoubleBuffered = true;
    }

    public override void OnInitControls()
    {
      m_Host = CyvaTix.WizardApp.GetApp().GetHost();
      BackupManager.GetInstance().SetTransferProgressHandler(this);

      szTaskBar = LoadString("DUPB0228");

      // The switch is found by a substring search anywhere in the full command line, so it matches
      // wherever it appears; it only changes which title string is shown.
      if(Environment.CommandLine.IndexOf("/USB-Reinstall") >= 0)
      {
        m_bUsbReinstall = true;

        lblPageTitle.Text = LoadUntranslatedString("DUPB0054");
      }
      else
      {
        m_bUsbReinstall = false;

        lblPageTitle.Text = LoadUntranslatedString("DUPB0052");
      }

      pnlProgressLabel1.Text = LoadString("DUPB0209");
      pnlProgressLabel2.Text = LoadString("DUPB0210") + ":";
      pnlProgressLabel3.Text = LoadString("DUPB0211");
      pnlProgressLabel6.Text = LoadString("DUPB0214");
      pnlProgressLabel7.Text = LoadString("DUPB0215");
      chkViewDetails.Text = LoadString("DUPB0906");
      lblVerifyText.Text = LoadString("DUPB0908");
      btnCancel.Text = LoadString("BUTN0008");

      // Bit value 2 of nAppLevel selects transfer mode, which has no verify phase; for example
      // nAppLevel 3 gives 3 & 2 = 2, so the verify bar and its caption are hidden.
      m_bTransfer = ((int)MelroTix.CMainClass.GetInstance().nAppLevel & 2) != 0;
      lblVerifyText.Visible = !m_bTransfer;
      pbVerifyProgress.Visible = !m_bTransfer;

      // Both calls read m_bTransfer, so it must be set first; the label offsets in
      // CreateDynamicLabels match the control shifts in AdjustLayout.
      CreateDynamicLabels();
      AdjustLayout();
    }

    public override void OnApplyPageStyles()
    {
      ApplyFontStyles("Title", lblPageTitle);
      ApplyFontStyles("Information", lblNonDetailMsg);

      ApplyFontStyles("ValueLabel", lblFileTotal);
      ApplyFontStyles("ValueLabel", lblByteTotal);
      ApplyFontStyles("StaticLabel", pnlProgressLabel1);
      ApplyFontStyles("StaticLabel", lblVerifyText);
      ApplyFontStyles("StaticLabel", pnlProgressLabel2);
      ApplyFontStyles("StaticLabel", pnlProgressLabel3);
      ApplyFontStyles("StaticLabel", pnlProgressLabel6);
      ApplyFontStyles("StaticLabel", pnlProgressLabel7);
      ApplyFontStyles("RadioAndCheckbox", chkViewDetails);

      ApplyFontStyles("Button", btnPause);
      ApplyFontStyles("Button", btnCancel);

      ApplyControlBackColor("EditBox", lblFileTotal);
      ApplyControlBackColor("EditBox", lblByteTotal);
      ApplyControlBackColor("EditBox", pbNonDetailProgress);
      ApplyControlForeColor("Progress", pbNonDetailProgress);
      ApplyControlBackColor("EditBox", pbBackupProgress);
      ApplyControlForeColor("Progress", pbBackupProgress);
      ApplyControlBackColor("EditBox", pbFileProgress);
      ApplyControlForeColor("Progress", pbFileProgress);
      ApplyControlBackColor("EditBox", pbVerifyProgress);
      ApplyControlForeColor("Progress", pbVerifyProgress);

      // The background for drawn labels falls back from the wizard-specific color to the default
      // color and then to gray, so after this method prglblBkgColor is never Color.Empty.
      prglblBkgColor = GalmeNia.ResourceLoader.GetInstance().LoadColor("BounceBack.BBControlCenter.Control.BackupWizard.EditBox.BackColor");
      if (prglblBkgColor == Color.Empty)
        prglblBkgColor = GalmeNia.ResourceLoader.GetInstance().LoadColor("BounceBack.BBControlCenter.Control.Default.EditBox.BackColor");
      if (prglblBkgColor == Color.Empty)
        prglblBkgColor = Color.Gray;

      // TextBrush and TextFont are set through the type name, so they are shared by every
      // ProgressLabel on the page.
      ProgressLabel.TextBrush = new SolidBrush(GetFontGroupColor("ValueLabel"));
      ProgressLabel.TextFont = lblFileTotal.Font;
    }

    public override void OnAboutToHide()
    {
      // Setting the field to null makes the next UpdateTransferProgress call rerun its first-call
      // setup, which creates a new Graphics and reloads the checkbox state.
      if (progressGraphics != null)
      {
        progressGraphics.Dispose();
        progressGraphics = null;
      }
    }

    public override void OnAdjustFonts()
    {
      // Only these languages get explicit title and button sizes; Dutch keeps the default title
      // font, and any other language keeps the fonts as set.
      if (IsJapanese())
      {
        lblPageTitle.Font = GetTitleFontWithPointSize(9F);
        btnPause.Font = GetButtonFontWithPointSize(10.0f);
        btnCancel.Font = GetButtonFontWithPointSize(10.0f);
      }
      else if (IsGerman())
      {
        lblPageTitle.Font = GetTitleFontWithPointSize(9F);
        btnPause.Font = GetButtonFontWithPointSize(10.0f);
        btnCancel.Font = GetButtonFontWithPointSize(10.0f);
      }
      else if (IsItalian())
      {
        lblPageTitle.Font = GetTitleFontWithPointSize(9F);
        btnPause.Font = GetButtonFontWithPointSize(10.0f);
        btnCancel.Font = GetButtonFontWithPointSize(10.0f);
      }
      else if (IsDutch())
      {
        btnPause.Font = GetButtonFontWithPointSize(10.0f);
        btnCancel.Font = GetButtonFontWithPointSize(10.0f);
      }
      else if (IsFrench())
      {
        lblPageTitle.Font = GetTitleFontWithPointSize(9F);
        btnPause.Font = GetButtonFontWithPointSize(10.0f);
        btnCancel.Font = GetButtonFontWithPointSize(10.0f);
      }
    }

    protected override void OnPaint(PaintEventArgs args)
    {
      // The base paints the background first, then each ProgressLabel is drawn on top, since they
      // are not child controls and would otherwise vanish on repaint.
      base.OnPaint(args);

      lblFilePercent.Draw(false, args.Graphics);
      lblFileName.Draw(false, args.Graphics);
      lblFileSize.Draw(false, args.Graphics);
      lblCurrentFileTotal.Draw(false, args.Graphics);
      lblCurrentByteTotal.Draw(false, args.Graphics);
      lblBackupPercent.Draw(false, args.Graphics);
      lblVerifyPercent.Draw(false, args.Graphics);
      lblNonDetailPercent.Draw(false, args.Graphics);
    }

    // The engine's progress, as BackupManager polls it: files and bytes copied of those to copy,
    // and the percent of the copy and of its verification.
    public unsafe void UpdateTransferProgress(void* pStruc)
    {
      MelroTix.ProgressRec* pProg = (MelroTix.ProgressRec*)pStruc;
      MelroTix.CUtil util = MelroTix.CUtil.GetInstance();
      // Both percentages are capped at 100 before they reach the bars and labels; a reported 105
      // shows as 100%.
      int totalPercent = Math.Min((int)pProg->Transfer.wPercent, 100);
      int verifyPercent = Math.Min((int)pProg->Verify.wPercent, 100);

      // Runs on the first update after init or after the page was hidden. m_ignoreEvents stops the
      // checkbox handler from writing the preference back while it is restored, and the view is
      // then applied once explicitly.
      if (m_pProg == null || progressGraphics == null)
      {
        if (progressGraphics == null)
          progressGraphics = CreateGraphics();
        m_pProg = pProg;
        m_ignoreEvents = true;
        chkViewDetails.Checked = MelroTix.CMainClass.GetInstance().DetailedProgress;
        m_ignoreEvents = false;
        UpdateVisibleStates(chkViewDetails.Checked);
      }
      // A verify percent above zero marks the verify phase, and from then on the simple view
      // follows verify; with transfer 100 and verify 40, the simple bar shows 40 and the taskbar
      // title starts with "40%".
      m_bVerify = verifyPercent > 0;
      // Counts are refreshed on every call. N0 adds group separators, so 12345 shows as "12,345"
      // under a culture that uses commas.
      lblFileTotal.Text = pProg->nTotalFiles.ToString("N0");
      lblByteTotal.Text = util.TruncateSize(pProg->n64TotalSize);
      lblCurrentFileTotal.Text = pProg->nCurrentFiles.ToString("N0");
      lblCurrentByteTotal.Text = util.TruncateSize(pProg->n64CurrentSize);
      lblCurrentFileTotal.Invalidate(this, true);
      lblCurrentByteTotal.Invalidate(this, true);
      // Bars, percent labels and the taskbar title are only touched when a percentage changes.
      // Because both last values start at 0, an update reporting 0% for both leaves the initial
      // "0%" text as it is.
      if (totalPercent != lastTotalPercent || verifyPercent != lastVerifyPercent)
      {
        lastTotalPercent = totalPercent;
        lastVerifyPercent = verifyPercent;
        strTotalPercent = totalPercent + "%";
        strTotalVerify = verifyPercent + "%";
        pbBackupProgress.Value = totalPercent;
        pbVerifyProgress.Value = verifyPercent;
        pbNonDetailProgress.Value = m_bVerify ? verifyPercent : totalPercent;
        lblBackupPercent.Text = strTotalPercent;
        lblVerifyPercent.Text = strTotalVerify;
        lblNonDetailPercent.Text = m_bVerify ? strTotalVerify : strTotalPercent;
        lblBackupPercent.Invalidate(this, true);
        lblVerifyPercent.Invalidate(this, true);
        lblNonDetailPercent.Invalidate(this, true);
        m_Host.SetTaskBarTitle(lblNonDetailPercent.Text + " " + szTaskBar);
      }
    }

    // The set being backed up.
    public unsafe void UpdateSetDisplay(int nSetType, char* lpSetName)
    {
      m_nSetType = nSetType;
      // The string is read from the pointer up to its terminating null character.
      lblNonDetailMsg.Text = new string(lpSetName);
    }

    public override void ProgressComplete()
    {
      // Lowering Maximum to 1 pulls each bar's Value down to 1, so the bars show full without
      // setting their values.
      pbNonDetailProgress.Maximum = 1;
      pbBackupProgress.Maximum = 1;
      pbFileProgress.Maximum = 1;

      lblBackupPercent.Text = "100%";
      lblFilePercent.Text = "100%";
      lblNonDetailPercent.Text = "100%";

      // Bit value 4 of nBackupProcess decides whether the verify bar and label are also shown as
      // complete.
      if ((BackupManager.GetInstance().CurrentBackupSetList.nBackupProcess & 4) != 0)
      {
        pbVerifyProgress.Maximum = 1;
        lblVerifyPercent.Text = "100%";
        lblVerifyPercent.Draw(false, progressGraphics);
      }

      lblBackupPercent.Draw(false, progressGraphics);
      lblBackupPercent.Invalidate(this, false);

      lblFilePercent.Draw(false, progressGraphics);
      lblFilePercent.Invalidate(this, false);

      lblNonDetailPercent.Draw(false, progressGraphics);
      lblNonDetailPercent.Invalidate(this, false);

      m_Host.SetTaskBarTitle("100% " + szTaskBar);

      // Update paints the page at once, so the 100% state is on screen during the one-second sleep
      // that follows on this thread.
      Update();

      Thread.Sleep(1000);
    }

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDisplay));
			this.chkViewDetails = new System.Windows.Forms.CheckBox();
			this.lblNonDetailMsg = new System.Windows.Forms.Label();
			this.pbNonDetailProgress = new System.Windows.Forms.ProgressBar();
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.pnlProgressLabel1 = new System.Windows.Forms.Label();
			this.pnlProgressLabel2 = new System.Windows.Forms.Label();
			this.pnlProgressLabel3 = new System.Windows.Forms.Label();
			this.pnlProgressLabel6 = new System.Windows.Forms.Label();
			this.pnlProgressLabel7 = new System.Windows.Forms.Label();
			this.pbBackupProgress = new System.Windows.Forms.ProgressBar();
			this.pbFileProgress = new System.Windows.Forms.ProgressBar();
			this.lblFileTotal = new System.Windows.Forms.Label();
			this.lblByteTotal = new System.Windows.Forms.Label();
			this.pbVerifyProgress = new System.Windows.Forms.ProgressBar();
			this.lblVerifyText = new System.Windows.Forms.Label();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.btnPause = new TALDARENControls.TALDARENButton();
			this.SuspendLayout();
			// 
			// chkViewDetails
			// 
			this.chkViewDetails.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.chkViewDetails, "chkViewDetails");
			this.chkViewDetails.Name = "chkViewDetails";
			this.chkViewDetails.UseVisualStyleBackColor = false;
			this.chkViewDetails.CheckedChanged += new System.EventHandler(this.chkViewDetails_CheckedChanged);
			// 
			// lblNonDetailMsg
			// 
			this.lblNonDetailMsg.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblNonDetailMsg, "lblNonDetailMsg");
			this.lblNonDetailMsg.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblNonDetailMsg.Name = "lblNonDetailMsg";
			// 
			// pbNonDetailProgress
			// 
			this.pbNonDetailProgress.ForeColor = System.Drawing.Color.Blue;
			resources.ApplyResources(this.pbNonDetailProgress, "pbNonDetailProgress");
			this.pbNonDetailProgress.Name = "pbNonDetailProgress";
			// 
			// lblPageTitle
			// 
			resources.ApplyResources(this.lblPageTitle, "lblPageTitle");
			this.lblPageTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblPageTitle.ForeColor = System.Drawing.Color.White;
			this.lblPageTitle.Name = "lblPageTitle";
			// 
			// pnlProgressLabel1
			// 
			this.pnlProgressLabel1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pnlProgressLabel1, "pnlProgressLabel1");
			this.pnlProgressLabel1.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlProgressLabel1.Name = "pnlProgressLabel1";
			// 
			// pnlProgressLabel2
			// 
			this.pnlProgressLabel2.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pnlProgressLabel2, "pnlProgressLabel2");
			this.pnlProgressLabel2.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlProgressLabel2.Name = "pnlProgressLabel2";
			// 
			// pnlProgressLabel3
			// 
			this.pnlProgressLabel3.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pnlProgressLabel3, "pnlProgressLabel3");
			this.pnlProgressLabel3.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlProgressLabel3.Name = "pnlProgressLabel3";
			// 
			// pnlProgressLabel6
			// 
			this.pnlProgressLabel6.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pnlProgressLabel6, "pnlProgressLabel6");
			this.pnlProgressLabel6.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlProgressLabel6.Name = "pnlProgressLabel6";
			// 
			// pnlProgressLabel7
			// 
			this.pnlProgressLabel7.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pnlProgressLabel7, "pnlProgressLabel7");
			this.pnlProgressLabel7.ForeColor = System.Drawing.Color.SaddleBrown;
			this.pnlProgressLabel7.Name = "pnlProgressLabel7";
			// 
			// pbBackupProgress
			// 
			this.pbBackupProgress.ForeColor = System.Drawing.Color.Blue;
			resources.ApplyResources(this.pbBackupProgress, "pbBackupProgress");
			this.pbBackupProgress.Name = "pbBackupProgress";
			// 
			// pbFileProgress
			// 
			this.pbFileProgress.ForeColor = System.Drawing.Color.Blue;
			resources.ApplyResources(this.pbFileProgress, "pbFileProgress");
			this.pbFileProgress.Name = "pbFileProgress";
			// 
			// lblFileTotal
			// 
			this.lblFileTotal.BackColor = System.Drawing.Color.Transparent;
			this.lblFileTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.lblFileTotal, "lblFileTotal");
			this.lblFileTotal.Name = "lblFileTotal";
			// 
			// lblByteTotal
			// 
			this.lblByteTotal.BackColor = System.Drawing.Color.Transparent;
			this.lblByteTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.lblByteTotal, "lblByteTotal");
			this.lblByteTotal.Name = "lblByteTotal";
			// 
			// pbVerifyProgress
			// 
			resources.ApplyResources(this.pbVerifyProgress, "pbVerifyProgress");
			this.pbVerifyProgress.ForeColor = System.Drawing.Color.Blue;
			this.pbVerifyProgress.Name = "pbVerifyProgress";
			// 
			// lblVerifyText
			// 
			this.lblVerifyText.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblVerifyText, "lblVerifyText");
			this.lblVerifyText.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblVerifyText.Name = "lblVerifyText";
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
			// btnPause
			// 
			this.btnPause.BackColor = System.Drawing.Color.Transparent;
			this.btnPause.BottomMargin = 0F;
			this.btnPause.DesignModeResourceFile = "";
			resources.ApplyResources(this.btnPause, "btnPause");
			this.btnPause.LeftMargin = 0F;
			this.btnPause.Name = "btnPause";
			this.btnPause.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnPause.RightMargin = 0F;
			this.btnPause.TopMargin = 0F;
			this.btnPause.UseVisualStyleBackColor = false;
			this.btnPause.WantShadow = false;
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// ProgressDisplay
			// 
			this.Controls.Add(this.lblVerifyText);
			this.Controls.Add(this.pbVerifyProgress);
			this.Controls.Add(this.chkViewDetails);
			this.Controls.Add(this.pbFileProgress);
			this.Controls.Add(this.pbBackupProgress);
			this.Controls.Add(this.lblFileTotal);
			this.Controls.Add(this.lblByteTotal);
			this.Controls.Add(this.lblPageTitle);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.pnlProgressLabel3);
			this.Controls.Add(this.pnlProgressLabel1);
			this.Controls.Add(this.pnlProgressLabel2);
			this.Controls.Add(this.pnlProgressLabel6);
			this.Controls.Add(this.pnlProgressLabel7);
			this.Controls.Add(this.lblNonDetailMsg);
			this.Controls.Add(this.pbNonDetailProgress);
			this.DesignModeBackgroundKey = "BounceBack.BBControlCenter.WizardPage.BackupWizard.Background";
			this.DesignModeResourceFile = "skins";
			this.Name = "ProgressDisplay";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

    #region Event Handing
    /// <summary>
    /// m_paused records which action the button performs next; its text switches between two
    /// resource strings with each click.
    /// </summary>
    private void btnPause_Click(object sender, EventArgs e)
    {
      if(m_paused)
      {
        btnPause.Text = LoadString("BUTN0018");
        BackupManager.GetInstance().ResumeBackup();
        m_paused = false;
      }
      else
      {
        btnPause.Text = LoadString("BUTN0021");
        BackupManager.GetInstance().PauseBackup();
        m_paused = true;
      }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      BackupManager.GetInstance().CancelBackup();
    }

    private void chkViewDetails_CheckedChanged(object sender, System.EventArgs e)
    {
      // Ignores the change while UpdateTransferProgress sets Checked from the saved preference.
      if(!m_ignoreEvents)
      {
        MelroTix.CMainClass.GetInstance().DetailedProgress = chkViewDetails.Checked;
        UpdateVisibleStates(chkViewDetails.Checked);
      }
    }
    #endregion

    /// <summary>
    /// In both branches the view being shown takes its percentages from the one being hidden. While
    /// not verifying, the simple bar holds the transfer percent; once verifying, it holds the
    /// verify percent, and m_pProg supplies the other phase.
    /// </summary>
    private unsafe void UpdateVisibleStates(bool viewDetails)
    {
      if(viewDetails)
      {
        // Detailed view: the file, backup and verify bars and their captions appear, with the
        // verify items only outside transfer mode.
        SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.BackupWizard.Background");

        pbNonDetailProgress.Visible = false;
        lblNonDetailMsg.Visible = false;
        pbFileProgress.Visible = true;
        pbBackupProgress.Visible = true;
        pbVerifyProgress.Visible = !m_bTransfer;
        pnlProgressLabel1.Visible = true;
        pnlProgressLabel2.Visible = true;
        pnlProgressLabel3.Visible = true;
        pnlProgressLabel6.Visible = true;
        pnlProgressLabel7.Visible = true;
        lblVerifyText.Visible =!m_bTransfer;
        lblFileTotal.Visible = true;
        lblByteTotal.Visible = true;

        // These turn out to be the more efficient ways to do this...

        lblFilePercent.SetVisible(this, true);
        lblFileName.SetVisible(this, true);
        lblFileSize.SetVisible(this, true);
        lblCurrentFileTotal.SetVisible(this, true);
        lblCurrentByteTotal.SetVisible(this, true);
        lblBackupPercent.SetVisible(this, true);
        lblVerifyPercent.SetVisible(this, !m_bTransfer);
        lblNonDetailPercent.SetVisible(this, false);

        lblBackupPercent.Text = strTotalPercent;
        lblVerifyPercent.Text = strTotalVerify;

        // Draws the percent labels at once with the cached Graphics, without waiting for the next
        // paint.
        lblBackupPercent.Draw(true, progressGraphics);

        lblVerifyPercent.Draw(true, progressGraphics);

        if(!m_bVerify)
        {
          pbBackupProgress.Value = (pbNonDetailProgress.Value > 100) ? 100 : pbNonDetailProgress.Value;
          MelroTix.ProgressRec* pProg = m_pProg;
          // m_pProg stays null until the first progress update, so before then only the copied
          // value is set.
          if (pProg != (MelroTix.ProgressRec*)0)
          {
            ushort wPercent = pProg->Verify.wPercent;
            pbVerifyProgress.Value = (wPercent >= 100) ? 100 : wPercent;
          }
        }
        else
        {
          pbVerifyProgress.Value = (pbNonDetailProgress.Value > 100) ? 100 : pbNonDetailProgress.Value;
          MelroTix.ProgressRec *pProg = m_pProg;
          if (pProg != (MelroTix.ProgressRec*)0)
          {
            ushort wPercent = pProg->Transfer.wPercent;
            pbBackupProgress.Value = (wPercent >= 100) ? 100 : wPercent;
          }
        }
      }
      else
      {
        // Simple view: only the set name, the simple bar and its percent label stay visible, on a
        // different page background.
        SetBackgroundImage("BounceBack.BBControlCenter.WizardPage.SizingPage.Background");

        pbNonDetailProgress.Visible = true;
        lblNonDetailMsg.Visible = true;
        pbFileProgress.Visible = false;
        pbBackupProgress.Visible = false;
        pbVerifyProgress.Visible = false;
        pnlProgressLabel1.Visible = false;
        pnlProgressLabel2.Visible = false;
        pnlProgressLabel3.Visible = false;
        pnlProgressLabel6.Visible = false;
        pnlProgressLabel7.Visible = false;
        lblVerifyText.Visible = false;
        lblFileTotal.Visible = false;
        lblByteTotal.Visible = false;
        
        // This turns out to be the most efficient way to do it...

        lblFilePercent.SetVisible(this, false);
        lblFileName.SetVisible(this, false);
        lblFileSize.SetVisible(this, false);
        lblCurrentFileTotal.SetVisible(this, false);
        lblCurrentByteTotal.SetVisible(this, false);
        lblBackupPercent.SetVisible(this, false);
        lblVerifyPercent.SetVisible(this, false);
        lblNonDetailPercent.SetVisible(this, true);

        // The simple view shows the verify percent once verification has started and the transfer
        // percent before that, with values above 100 capped.
        if(!m_bVerify)
        {
          lblNonDetailPercent.Text = strTotalPercent;
          pbNonDetailProgress.Value = (pbBackupProgress.Value > 100) ? 100 : pbBackupProgress.Value;
        }
        else
        {
          lblNonDetailPercent.Text = strTotalVerify;
          pbNonDetailProgress.Value = (pbVerifyProgress.Value > 100) ? 100 : pbVerifyProgress.Value;
        }

        lblNonDetailPercent.Draw(true, progressGraphics);
      }

      // Repaints the page and its children, and OnPaint redraws the ProgressLabels that are still
      // visible.
      Invalidate(true);
    }

    private void CreateDynamicLabels()
    {
      // Coordinates are in unscaled layout units and pass through ScaleWidth and ScaleHeight. In
      // transfer mode the file percent moves up 6 (97 to 91) and the backup percent moves down 6
      // (56 to 62), matching AdjustLayout.
      int verticalOffset = m_bTransfer ? 6 : 0;
      GalmeNia.ResourceLoader resLoader = GalmeNia.ResourceLoader.GetInstance();

      // If we are using a solid colour, we don't need the bitmap
      Bitmap prglblBg = (prglblBkgColor == Color.Empty) ? m_backgroundImage : null;

      // Create the drawing surface.
      if(progressGraphics == null)
      {
        progressGraphics = CreateGraphics();
      }

      // Initialize the controls
      if(lblFilePercent == null)
      {
        lblFilePercent = new ProgressLabel("0%",
          resLoader.ScaleWidth(407), resLoader.ScaleHeight(97 - verticalOffset),
          resLoader.ScaleWidth(54), resLoader.ScaleHeight(18),
          prglblBg, prglblBkgColor,
          basicFormat);
      }

      if(lblFileName == null)
      {
        lblFileName = new ProgressLabel("",
          resLoader.ScaleWidth(110), resLoader.ScaleHeight(122),
          resLoader.ScaleWidth(288), resLoader.ScaleHeight(17),
          prglblBg, prglblBkgColor,
          fileNameFormat);
      }

      if(lblFileSize == null)
      {
        lblFileSize = new ProgressLabel("0 B",
          resLoader.ScaleWidth(407), resLoader.ScaleHeight(121),
          resLoader.ScaleWidth(54), resLoader.ScaleHeight(18),
          prglblBg, prglblBkgColor,
          basicFormat);
      }

      if(lblCurrentFileTotal == null)
      {
        lblCurrentFileTotal = new ProgressLabel("0",
          resLoader.ScaleWidth(190), resLoader.ScaleHeight(145),
          resLoader.ScaleWidth(95), resLoader.ScaleHeight(18),
          prglblBg, prglblBkgColor,
          basicFormat);
      }

      if(lblCurrentByteTotal == null)
      {
        lblCurrentByteTotal = new ProgressLabel("0",
          resLoader.ScaleWidth(190), resLoader.ScaleHeight(169),
          resLoader.ScaleWidth(95), resLoader.ScaleHeight(18),
          prglblBg, prglblBkgColor,
          basicFormat);
      }

      if(lblBackupPercent == null)
      {
        lblBackupPercent = new ProgressLabel("0%",
          resLoader.ScaleWidth(407), resLoader.ScaleHeight(verticalOffset + 56),
          resLoader.ScaleWidth(54), resLoader.ScaleHeight(18),
          prglblBg, prglblBkgColor,
          basicFormat);
      }

      if(lblVerifyPercent == null)
      {
        lblVerifyPercent = new ProgressLabel("0%",
          resLoader.ScaleWidth(407), resLoader.ScaleHeight(76),
          resLoader.ScaleWidth(54), resLoader.ScaleHeight(18),
          prglblBg, prglblBkgColor,
          basicFormat);
      }

      if(lblNonDetailPercent == null)
      {
        lblNonDetailPercent = new ProgressLabel("0%",
          resLoader.ScaleWidth(380), resLoader.ScaleHeight(150),
          resLoader.ScaleWidth(54), resLoader.ScaleHeight(22),
          prglblBg, prglblBkgColor,
          basicFormat);
      }
    }

    private void AdjustLayout()
    {
      // Moves the first caption and the backup bar down, and the second caption and the file bar
      // up, by the same scaled 6 units used for the drawn percent labels.
      if(m_bTransfer)
      {
        int delta = GalmeNia.ResourceLoader.GetInstance().ScaleHeight(6);

        pnlProgressLabel1.Top += delta;
        pbBackupProgress.Top += delta;
        pnlProgressLabel2.Top -= delta;
        pbFileProgress.Top -= delta;
      }
    }

    private System.Windows.Forms.Label lblPageTitle;
    private System.Windows.Forms.Label lblNonDetailMsg;
    private System.Windows.Forms.Label pnlProgressLabel1;
    private System.Windows.Forms.Label pnlProgressLabel2;
    private System.Windows.Forms.Label pnlProgressLabel3;
    private System.Windows.Forms.Label pnlProgressLabel6;
    private System.Windows.Forms.Label pnlProgressLabel7;
    private System.Windows.Forms.Label lblFileTotal;
    private System.Windows.Forms.Label lblByteTotal;
    private System.Windows.Forms.CheckBox chkViewDetails;
    private System.Windows.Forms.ProgressBar pbNonDetailProgress;
    private System.Windows.Forms.ProgressBar pbBackupProgress;
    private System.Windows.Forms.ProgressBar pbFileProgress;
    private TALDARENControls.TALDARENButton btnPause;
    private System.Windows.Forms.ProgressBar pbVerifyProgress;
    private System.Windows.Forms.Label lblVerifyText;
    private TALDARENControls.TALDARENButton btnCancel;

    private bool m_paused;
    /// <summary>
    /// Set only while code changes chkViewDetails.Checked, so the handler can tell that change
    /// apart from a user's click.
    /// </summary>
    private bool m_ignoreEvents;
    /// <summary>
    /// True once the verify percent is above zero; it selects which percentage the simple view
    /// shows.
    /// </summary>
    private bool m_bVerify;
    /// <summary>
    /// True in transfer mode, where every verify control and label stays hidden.
    /// </summary>
    private bool m_bTransfer;
    private bool m_bUsbReinstall;
    private int m_nSetType;
    private CyvaTix.IWizardHost m_Host;
    private string szTaskBar;
    private int lastFilePercent = 0;
    /// <summary>
    /// The last capped percentages, compared on each update to skip work when nothing changed.
    /// </summary>
    private int lastTotalPercent = 0;
    private int lastVerifyPercent = 0;
    /// <summary>
    /// Percent text kept so UpdateVisibleStates can restore the detailed labels without a new
    /// progress record.
    /// </summary>
    private string strTotalPercent = "0%";
    private string strTotalVerify = "0%";
    /// <summary>
    /// The record pointer from the first update after setup, read again in UpdateVisibleStates for
    /// the phase not held by the visible bar.
    /// </summary>
    unsafe private MelroTix.ProgressRec* m_pProg;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Created by CreateDynamicLabels or on the first update, used for immediate label drawing, and
    /// disposed in OnAboutToHide.
    /// </summary>
    private Graphics progressGraphics = null;
    private StringFormat basicFormat;
    private StringFormat fileNameFormat;
    /// <summary>
    /// Filled in by OnApplyPageStyles; CreateDynamicLabels compares it to Color.Empty to choose
    /// between the bitmap and the solid color.
    /// </summary>
    private Color prglblBkgColor;

    /// <summary>
    /// Drawn labels positioned in CreateDynamicLabels and painted in OnPaint; their visibility is
    /// set through SetVisible rather than a Visible property.
    /// </summary>
    private ProgressLabel lblFilePercent;
    private ProgressLabel lblFileName;
    private ProgressLabel lblFileSize;
    private ProgressLabel lblCurrentFileTotal;
    private ProgressLabel lblCurrentByteTotal;
    private ProgressLabel lblBackupPercent;
    private ProgressLabel lblVerifyPercent;
    private ProgressLabel lblNonDetailPercent;
  }
}
