namespace MelroTix
{
	partial class BackupSetEditor
	{
		private System.ComponentModel.IContainer components;
		private TaldarenUtilities.Controls.ClosableTabControl itemEditor;
		private TALDARENControls.TALDARENButton btnOK;
		private TALDARENControls.TALDARENButton btnCancel;
		private TALDARENControls.TALDARENButton btnRefresh;
		private TALDARENControls.TALDARENButton btnClose;
		private System.Windows.Forms.CheckBox chkVer;
		private System.Windows.Forms.CheckBox chkShd;
		private System.Windows.Forms.CheckBox chkExt;
		private System.Windows.Forms.RadioButton radioVer;
		private System.Windows.Forms.RadioButton radioSyn;
		private System.Windows.Forms.RadioButton radioNrm;
		private System.Windows.Forms.RadioButton radioEnc;
		private System.Windows.Forms.RadioButton radioCmp;
		private TALDARENControls.TALDARENButton btnSchedule;
		private System.Windows.Forms.GroupBox gbSetSchedule;
		private System.Windows.Forms.Label lblSchedule;
		private System.Windows.Forms.Label lblBackupSetList;
		private System.Windows.Forms.Label lblSetType;
		private System.Windows.Forms.Label lblSetOptions;
		private System.Windows.Forms.RadioButton radioSys;
		private System.Windows.Forms.CheckBox chkBackgrnd;
		private System.Windows.Forms.ComboBox cmbSetName;
		private System.Windows.Forms.TextBox txtSetName;
		private System.Windows.Forms.Label lblBGText;
		private System.Windows.Forms.Label lblBGMinutes;
		private System.Windows.Forms.ComboBox cmbBackground;
		private System.Windows.Forms.CheckBox chkAutoLaunch;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.Panel pnlHowWhen;
		private System.Windows.Forms.Label lblWhenText;
		private System.Windows.Forms.Label lblHowText;
		private System.Windows.Forms.Label lblHow;
		private System.Windows.Forms.Label lblWhen;
		private System.Windows.Forms.Label lblHelp;
		private System.Windows.Forms.GroupBox gbSetType;

		#region Windows Form Designer generated code
		/// <summary>
		/// The set's name at the top, the backup items (one tab per destination, and a last
		/// tab that adds one) below it, then how the set backs up (type and options) and when
		/// (schedule or continuous backup), and the buttons along the bottom edge, which follow
		/// it when a new set's first step shows the backup items only.
		/// </summary>
		private void InitializeComponent()
		{
			this.itemEditor = new TaldarenUtilities.Controls.ClosableTabControl();
			this.btnOK = new TALDARENControls.TALDARENButton();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.btnRefresh = new TALDARENControls.TALDARENButton();
			this.btnClose = new TALDARENControls.TALDARENButton();
			this.btnSchedule = new TALDARENControls.TALDARENButton();
			this.chkVer = new System.Windows.Forms.CheckBox();
			this.chkShd = new System.Windows.Forms.CheckBox();
			this.chkExt = new System.Windows.Forms.CheckBox();
			this.chkBackgrnd = new System.Windows.Forms.CheckBox();
			this.chkAutoLaunch = new System.Windows.Forms.CheckBox();
			this.radioSys = new System.Windows.Forms.RadioButton();
			this.radioNrm = new System.Windows.Forms.RadioButton();
			this.radioCmp = new System.Windows.Forms.RadioButton();
			this.radioEnc = new System.Windows.Forms.RadioButton();
			this.radioSyn = new System.Windows.Forms.RadioButton();
			this.radioVer = new System.Windows.Forms.RadioButton();
			this.gbSetType = new System.Windows.Forms.GroupBox();
			this.gbSetSchedule = new System.Windows.Forms.GroupBox();
			this.lblSchedule = new System.Windows.Forms.Label();
			this.lblBackupSetList = new System.Windows.Forms.Label();
			this.lblSetType = new System.Windows.Forms.Label();
			this.lblSetOptions = new System.Windows.Forms.Label();
			this.cmbSetName = new System.Windows.Forms.ComboBox();
			this.txtSetName = new System.Windows.Forms.TextBox();
			this.lblBGText = new System.Windows.Forms.Label();
			this.lblBGMinutes = new System.Windows.Forms.Label();
			this.cmbBackground = new System.Windows.Forms.ComboBox();
			this.lblCaption = new System.Windows.Forms.Label();
			this.pnlHowWhen = new System.Windows.Forms.Panel();
			this.lblHow = new System.Windows.Forms.Label();
			this.lblHowText = new System.Windows.Forms.Label();
			this.lblWhen = new System.Windows.Forms.Label();
			this.lblWhenText = new System.Windows.Forms.Label();
			this.lblHelp = new System.Windows.Forms.Label();
			this.gbSetType.SuspendLayout();
			this.gbSetSchedule.SuspendLayout();
			this.pnlHowWhen.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblCaption
			// 
			this.lblCaption.BackColor = System.Drawing.Color.Transparent;
			this.lblCaption.Location = new System.Drawing.Point(20, 10);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(500, 20);
			this.lblCaption.TabIndex = 0;
			this.lblCaption.Text = "";
			this.lblCaption.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Bold);
			this.lblCaption.ForeColor = System.Drawing.Color.White;
			this.lblCaption.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BackupSetEditor_MouseDown);
			this.lblCaption.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BackupSetEditor_MouseMove);
			this.lblCaption.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BackupSetEditor_MouseUp);
			// 
			// lblHelp
			// 
			this.lblHelp.BackColor = System.Drawing.Color.Transparent;
			this.lblHelp.Location = new System.Drawing.Point(526, 10);
			this.lblHelp.Name = "lblHelp";
			this.lblHelp.Size = new System.Drawing.Size(96, 20);
			this.lblHelp.TabIndex = 1;
			this.lblHelp.Text = "Help";
			this.lblHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblHelp.ForeColor = System.Drawing.Color.White;
			this.lblHelp.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.BackColor = System.Drawing.Color.Transparent;
			this.btnClose.BottomMargin = 0F;
			this.btnClose.DesignModeResourceFile = "";
			this.btnClose.LeftMargin = 0F;
			this.btnClose.Location = new System.Drawing.Point(626, 8);
			this.btnClose.Name = "btnClose";
			this.btnClose.ResourceName = "BounceBack.BBControlCenter.Region.Help";
			this.btnClose.RightMargin = 0F;
			this.btnClose.Size = new System.Drawing.Size(24, 24);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "";
			this.btnClose.TopMargin = 0F;
			this.btnClose.UseVisualStyleBackColor = false;
			this.btnClose.WantShadow = false;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// lblBackupSetList
			// 
			this.lblBackupSetList.BackColor = System.Drawing.Color.Transparent;
			this.lblBackupSetList.Location = new System.Drawing.Point(20, 42);
			this.lblBackupSetList.Name = "lblBackupSetList";
			this.lblBackupSetList.Size = new System.Drawing.Size(110, 20);
			this.lblBackupSetList.TabIndex = 3;
			this.lblBackupSetList.Text = "Backup set:";
			this.lblBackupSetList.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbSetName
			// 
			this.cmbSetName.Location = new System.Drawing.Point(135, 41);
			this.cmbSetName.Name = "cmbSetName";
			this.cmbSetName.Size = new System.Drawing.Size(300, 21);
			this.cmbSetName.TabIndex = 4;
			this.cmbSetName.SelectedIndexChanged += new System.EventHandler(this.cmbSetName_SelectedIndexChanged);
			this.cmbSetName.TextChanged += new System.EventHandler(this.cmbSetName_TextChanged);
			// 
			// txtSetName
			// 
			this.txtSetName.Location = new System.Drawing.Point(135, 41);
			this.txtSetName.Name = "txtSetName";
			this.txtSetName.Size = new System.Drawing.Size(300, 20);
			this.txtSetName.TabIndex = 5;
			this.txtSetName.TextChanged += new System.EventHandler(this.txtSetName_TextChanged);
			this.txtSetName.Enter += new System.EventHandler(this.txtSetName_Enter);
			// 
			// itemEditor
			// 
			this.itemEditor.Location = new System.Drawing.Point(20, 70);
			this.itemEditor.Name = "itemEditor";
			this.itemEditor.SelectedIndex = 0;
			this.itemEditor.Size = new System.Drawing.Size(628, 226);
			this.itemEditor.TabIndex = 6;
			this.itemEditor.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.itemEditor_Selecting);
			this.itemEditor.CurrentPageChanged += new TaldarenUtilities.Controls.ClosableTabControlPageChangedEventHandler(this.itemEditor_CurrentPageChanged);
			this.itemEditor.PageClosing += new TaldarenUtilities.Controls.ClosableTabControlPageClosingEventHandler(this.itemEditor_PageClosing);
			this.itemEditor.PageRemoved += new TaldarenUtilities.Controls.ClosableTabControlPageEventHandler(this.itemEditor_PageRemoved);
			// 
			// pnlHowWhen
			// 
			this.pnlHowWhen.BackColor = System.Drawing.Color.Transparent;
			this.pnlHowWhen.Controls.Add(this.lblHow);
			this.pnlHowWhen.Controls.Add(this.lblHowText);
			this.pnlHowWhen.Controls.Add(this.lblWhen);
			this.pnlHowWhen.Controls.Add(this.lblWhenText);
			this.pnlHowWhen.Location = new System.Drawing.Point(20, 300);
			this.pnlHowWhen.Name = "pnlHowWhen";
			this.pnlHowWhen.Size = new System.Drawing.Size(628, 40);
			this.pnlHowWhen.TabIndex = 7;
			// 
			// lblHow
			// 
			this.lblHow.BackColor = System.Drawing.Color.Transparent;
			this.lblHow.Location = new System.Drawing.Point(0, 0);
			this.lblHow.Name = "lblHow";
			this.lblHow.Size = new System.Drawing.Size(300, 20);
			this.lblHow.TabIndex = 0;
			this.lblHow.Text = "How";
			this.lblHow.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
			// 
			// lblHowText
			// 
			this.lblHowText.BackColor = System.Drawing.Color.Transparent;
			this.lblHowText.Location = new System.Drawing.Point(0, 20);
			this.lblHowText.Name = "lblHowText";
			this.lblHowText.Size = new System.Drawing.Size(300, 20);
			this.lblHowText.TabIndex = 1;
			this.lblHowText.Text = "Choose the type of backup and its options.";
			// 
			// lblWhen
			// 
			this.lblWhen.BackColor = System.Drawing.Color.Transparent;
			this.lblWhen.Location = new System.Drawing.Point(310, 0);
			this.lblWhen.Name = "lblWhen";
			this.lblWhen.Size = new System.Drawing.Size(318, 20);
			this.lblWhen.TabIndex = 2;
			this.lblWhen.Text = "When";
			this.lblWhen.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
			// 
			// lblWhenText
			// 
			this.lblWhenText.BackColor = System.Drawing.Color.Transparent;
			this.lblWhenText.Location = new System.Drawing.Point(310, 20);
			this.lblWhenText.Name = "lblWhenText";
			this.lblWhenText.Size = new System.Drawing.Size(318, 20);
			this.lblWhenText.TabIndex = 3;
			this.lblWhenText.Text = "Choose when the set is backed up.";
			// 
			// gbSetType
			// 
			this.gbSetType.BackColor = System.Drawing.Color.Transparent;
			this.gbSetType.Controls.Add(this.lblSetType);
			this.gbSetType.Controls.Add(this.radioNrm);
			this.gbSetType.Controls.Add(this.radioCmp);
			this.gbSetType.Controls.Add(this.radioEnc);
			this.gbSetType.Controls.Add(this.radioSys);
			this.gbSetType.Controls.Add(this.radioSyn);
			this.gbSetType.Controls.Add(this.radioVer);
			this.gbSetType.Controls.Add(this.lblSetOptions);
			this.gbSetType.Controls.Add(this.chkVer);
			this.gbSetType.Controls.Add(this.chkExt);
			this.gbSetType.Controls.Add(this.chkShd);
			this.gbSetType.Location = new System.Drawing.Point(20, 342);
			this.gbSetType.Name = "gbSetType";
			this.gbSetType.Size = new System.Drawing.Size(300, 160);
			this.gbSetType.TabIndex = 8;
			this.gbSetType.TabStop = false;
			// 
			// lblSetType
			// 
			this.lblSetType.BackColor = System.Drawing.Color.Transparent;
			this.lblSetType.Location = new System.Drawing.Point(10, 14);
			this.lblSetType.Name = "lblSetType";
			this.lblSetType.Size = new System.Drawing.Size(135, 16);
			this.lblSetType.TabIndex = 0;
			this.lblSetType.Text = "Type:";
			// 
			// radioNrm
			// 
			this.radioNrm.BackColor = System.Drawing.Color.Transparent;
			this.radioNrm.Location = new System.Drawing.Point(10, 32);
			this.radioNrm.Name = "radioNrm";
			this.radioNrm.Size = new System.Drawing.Size(140, 20);
			this.radioNrm.TabIndex = 1;
			this.radioNrm.Text = "Normal";
			this.radioNrm.UseVisualStyleBackColor = false;
			this.radioNrm.Click += new System.EventHandler(this.radioNrm_Click);
			// 
			// radioCmp
			// 
			this.radioCmp.BackColor = System.Drawing.Color.Transparent;
			this.radioCmp.Location = new System.Drawing.Point(10, 52);
			this.radioCmp.Name = "radioCmp";
			this.radioCmp.Size = new System.Drawing.Size(140, 20);
			this.radioCmp.TabIndex = 2;
			this.radioCmp.Text = "Compressed";
			this.radioCmp.UseVisualStyleBackColor = false;
			this.radioCmp.Click += new System.EventHandler(this.radioCmp_Click);
			// 
			// radioEnc
			// 
			this.radioEnc.BackColor = System.Drawing.Color.Transparent;
			this.radioEnc.Location = new System.Drawing.Point(10, 72);
			this.radioEnc.Name = "radioEnc";
			this.radioEnc.Size = new System.Drawing.Size(140, 20);
			this.radioEnc.TabIndex = 3;
			this.radioEnc.Text = "Encrypted";
			this.radioEnc.UseVisualStyleBackColor = false;
			this.radioEnc.Click += new System.EventHandler(this.radioEnc_Click);
			// 
			// radioSys
			// 
			this.radioSys.BackColor = System.Drawing.Color.Transparent;
			this.radioSys.Location = new System.Drawing.Point(10, 92);
			this.radioSys.Name = "radioSys";
			this.radioSys.Size = new System.Drawing.Size(140, 20);
			this.radioSys.TabIndex = 4;
			this.radioSys.Text = "System";
			this.radioSys.UseVisualStyleBackColor = false;
			this.radioSys.Click += new System.EventHandler(this.radioSys_Click);
			this.radioSys.CheckedChanged += new System.EventHandler(this.radioSys_CheckedChanged);
			// 
			// radioSyn
			// 
			this.radioSyn.BackColor = System.Drawing.Color.Transparent;
			this.radioSyn.Location = new System.Drawing.Point(10, 112);
			this.radioSyn.Name = "radioSyn";
			this.radioSyn.Size = new System.Drawing.Size(140, 20);
			this.radioSyn.TabIndex = 5;
			this.radioSyn.Text = "Synchronized";
			this.radioSyn.UseVisualStyleBackColor = false;
			this.radioSyn.Click += new System.EventHandler(this.radioSyn_Click);
			// 
			// radioVer
			// 
			this.radioVer.BackColor = System.Drawing.Color.Transparent;
			this.radioVer.Location = new System.Drawing.Point(10, 132);
			this.radioVer.Name = "radioVer";
			this.radioVer.Size = new System.Drawing.Size(140, 20);
			this.radioVer.TabIndex = 6;
			this.radioVer.Text = "Versioned";
			this.radioVer.UseVisualStyleBackColor = false;
			this.radioVer.Click += new System.EventHandler(this.radioVer_Click);
			// 
			// lblSetOptions
			// 
			this.lblSetOptions.BackColor = System.Drawing.Color.Transparent;
			this.lblSetOptions.Location = new System.Drawing.Point(155, 14);
			this.lblSetOptions.Name = "lblSetOptions";
			this.lblSetOptions.Size = new System.Drawing.Size(135, 16);
			this.lblSetOptions.TabIndex = 7;
			this.lblSetOptions.Text = "Options:";
			// 
			// chkVer
			// 
			this.chkVer.BackColor = System.Drawing.Color.Transparent;
			this.chkVer.Location = new System.Drawing.Point(155, 32);
			this.chkVer.Name = "chkVer";
			this.chkVer.Size = new System.Drawing.Size(140, 20);
			this.chkVer.TabIndex = 8;
			this.chkVer.Text = "Verify";
			this.chkVer.UseVisualStyleBackColor = false;
			// 
			// chkExt
			// 
			this.chkExt.BackColor = System.Drawing.Color.Transparent;
			this.chkExt.Location = new System.Drawing.Point(155, 52);
			this.chkExt.Name = "chkExt";
			this.chkExt.Size = new System.Drawing.Size(140, 20);
			this.chkExt.TabIndex = 9;
			this.chkExt.Text = "Unattended";
			this.chkExt.UseVisualStyleBackColor = false;
			this.chkExt.CheckedChanged += new System.EventHandler(this.chkExt_CheckedChanged);
			// 
			// chkShd
			// 
			this.chkShd.BackColor = System.Drawing.Color.Transparent;
			this.chkShd.Location = new System.Drawing.Point(155, 72);
			this.chkShd.Name = "chkShd";
			this.chkShd.Size = new System.Drawing.Size(140, 20);
			this.chkShd.TabIndex = 10;
			this.chkShd.Text = "Shut down";
			this.chkShd.UseVisualStyleBackColor = false;
			this.chkShd.CheckedChanged += new System.EventHandler(this.chkShd_CheckedChanged);
			// 
			// gbSetSchedule
			// 
			this.gbSetSchedule.BackColor = System.Drawing.Color.Transparent;
			this.gbSetSchedule.Controls.Add(this.lblSchedule);
			this.gbSetSchedule.Controls.Add(this.btnSchedule);
			this.gbSetSchedule.Controls.Add(this.chkBackgrnd);
			this.gbSetSchedule.Controls.Add(this.lblBGText);
			this.gbSetSchedule.Controls.Add(this.cmbBackground);
			this.gbSetSchedule.Controls.Add(this.lblBGMinutes);
			this.gbSetSchedule.Controls.Add(this.chkAutoLaunch);
			this.gbSetSchedule.Location = new System.Drawing.Point(330, 342);
			this.gbSetSchedule.Name = "gbSetSchedule";
			this.gbSetSchedule.Size = new System.Drawing.Size(318, 160);
			this.gbSetSchedule.TabIndex = 9;
			this.gbSetSchedule.TabStop = false;
			// 
			// lblSchedule
			// 
			this.lblSchedule.BackColor = System.Drawing.Color.Transparent;
			this.lblSchedule.Location = new System.Drawing.Point(10, 16);
			this.lblSchedule.Name = "lblSchedule";
			this.lblSchedule.Size = new System.Drawing.Size(298, 36);
			this.lblSchedule.TabIndex = 0;
			this.lblSchedule.Text = "";
			this.lblSchedule.TextChanged += new System.EventHandler(this.lblSchedule_TextChanged);
			// 
			// btnSchedule
			// 
			this.btnSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			this.btnSchedule.BackColor = System.Drawing.Color.Transparent;
			this.btnSchedule.BottomMargin = 0F;
			this.btnSchedule.DesignModeResourceFile = "";
			this.btnSchedule.LeftMargin = 0F;
			this.btnSchedule.Location = new System.Drawing.Point(10, 54);
			this.btnSchedule.Name = "btnSchedule";
			this.btnSchedule.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnSchedule.RightMargin = 0F;
			this.btnSchedule.Size = new System.Drawing.Size(123, 27);
			this.btnSchedule.TabIndex = 1;
			this.btnSchedule.Text = "Schedule...";
			this.btnSchedule.TopMargin = 0F;
			this.btnSchedule.UseVisualStyleBackColor = false;
			this.btnSchedule.WantShadow = false;
			this.btnSchedule.Click += new System.EventHandler(this.btnSchedule_Click);
			// 
			// chkBackgrnd
			// 
			this.chkBackgrnd.BackColor = System.Drawing.Color.Transparent;
			this.chkBackgrnd.Location = new System.Drawing.Point(10, 88);
			this.chkBackgrnd.Name = "chkBackgrnd";
			this.chkBackgrnd.Size = new System.Drawing.Size(298, 20);
			this.chkBackgrnd.TabIndex = 2;
			this.chkBackgrnd.Text = "Continuous backup";
			this.chkBackgrnd.UseVisualStyleBackColor = false;
			this.chkBackgrnd.CheckedChanged += new System.EventHandler(this.chkBackgrnd_CheckedChanged);
			// 
			// lblBGText
			// 
			this.lblBGText.BackColor = System.Drawing.Color.Transparent;
			this.lblBGText.Location = new System.Drawing.Point(28, 112);
			this.lblBGText.Name = "lblBGText";
			this.lblBGText.Size = new System.Drawing.Size(60, 20);
			this.lblBGText.TabIndex = 3;
			this.lblBGText.Text = "every";
			this.lblBGText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbBackground
			// 
			this.cmbBackground.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbBackground.Location = new System.Drawing.Point(90, 112);
			this.cmbBackground.Name = "cmbBackground";
			this.cmbBackground.Size = new System.Drawing.Size(60, 21);
			this.cmbBackground.TabIndex = 4;
			// 
			// lblBGMinutes
			// 
			this.lblBGMinutes.BackColor = System.Drawing.Color.Transparent;
			this.lblBGMinutes.Location = new System.Drawing.Point(155, 112);
			this.lblBGMinutes.Name = "lblBGMinutes";
			this.lblBGMinutes.Size = new System.Drawing.Size(80, 20);
			this.lblBGMinutes.TabIndex = 5;
			this.lblBGMinutes.Text = "minutes";
			this.lblBGMinutes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkAutoLaunch
			// 
			this.chkAutoLaunch.BackColor = System.Drawing.Color.Transparent;
			this.chkAutoLaunch.Location = new System.Drawing.Point(10, 136);
			this.chkAutoLaunch.Name = "chkAutoLaunch";
			this.chkAutoLaunch.Size = new System.Drawing.Size(298, 20);
			this.chkAutoLaunch.TabIndex = 6;
			this.chkAutoLaunch.Text = "Start when the drive is connected";
			this.chkAutoLaunch.UseVisualStyleBackColor = false;
			this.chkAutoLaunch.Click += new System.EventHandler(this.chkAutoLaunch_Click);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnRefresh.BackColor = System.Drawing.Color.Transparent;
			this.btnRefresh.BottomMargin = 0F;
			this.btnRefresh.DesignModeResourceFile = "";
			this.btnRefresh.LeftMargin = 0F;
			this.btnRefresh.Location = new System.Drawing.Point(20, 510);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnRefresh.RightMargin = 0F;
			this.btnRefresh.Size = new System.Drawing.Size(123, 27);
			this.btnRefresh.TabIndex = 10;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.TopMargin = 0F;
			this.btnRefresh.UseVisualStyleBackColor = false;
			this.btnRefresh.WantShadow = false;
			this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.BottomMargin = 0F;
			this.btnOK.DesignModeResourceFile = "";
			this.btnOK.LeftMargin = 0F;
			this.btnOK.Location = new System.Drawing.Point(455, 510);
			this.btnOK.Name = "btnOK";
			this.btnOK.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnOK.RightMargin = 0F;
			this.btnOK.Size = new System.Drawing.Size(89, 27);
			this.btnOK.TabIndex = 11;
			this.btnOK.Text = "OK";
			this.btnOK.TopMargin = 0F;
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.WantShadow = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.BottomMargin = 0F;
			this.btnCancel.DesignModeResourceFile = "";
			this.btnCancel.LeftMargin = 0F;
			this.btnCancel.Location = new System.Drawing.Point(552, 510);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
			this.btnCancel.RightMargin = 0F;
			this.btnCancel.Size = new System.Drawing.Size(89, 27);
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.TopMargin = 0F;
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			this.btnCancel.CausesValidation = false;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			// 
			// BackupSetEditor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(668, 551);
			this.ControlBox = false;
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.lblHelp);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lblBackupSetList);
			this.Controls.Add(this.cmbSetName);
			this.Controls.Add(this.txtSetName);
			this.Controls.Add(this.itemEditor);
			this.Controls.Add(this.pnlHowWhen);
			this.Controls.Add(this.gbSetType);
			this.Controls.Add(this.gbSetSchedule);
			this.Controls.Add(this.btnRefresh);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BackupSetEditor";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.BackupSetEditor_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BackupSetEditor_FormClosing);
			this.SizeChanged += new System.EventHandler(this.BackupSetEditor_SizeChanged);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BackupSetEditor_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BackupSetEditor_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BackupSetEditor_MouseUp);
			this.gbSetType.ResumeLayout(false);
			this.gbSetSchedule.ResumeLayout(false);
			this.pnlHowWhen.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		// Dispose - Disposes of all resources used while the dialog is alive.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if ((components != null))
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
	}
}
