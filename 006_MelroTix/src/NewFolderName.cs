/*
 * A borderless, skinned dialog that edits the CSetSchedule passed to its constructor as a
 * one-time, weekly or monthly schedule, or no schedule. Load sizes and shapes the window from its
 * background and fills the combo boxes with localized strings, hours, years and days. It then
 * calls ResetUI to preset everything to the current date and time, and SetUIFromSchedule to apply
 * the stored schedule over that. The radio buttons pick which panel is visible. OK runs
 * GetScheduleFromUI, which writes the widgets back into the same schedule object, and closes with
 * DialogResult.OK only when that returns true. Several methods test the low byte of nLangID
 * against 0x09 to choose a 12-hour clock, and they must all agree.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using MelroTix;

using GalmeNia;
using RuntimeEnvironment = GalmeNia.RuntimeEnvironment;
using TALDARENControls;

using System.Runtime.InteropServices;

namespace MelroTix
{
    public class NewFolderName : BBDialog
    {
        #region Member variables

        private string      newName;
        /// <summary>
        /// Skin that supplies the painted image, the size and the window region; it is created in
        /// Load, and SetBoundsCore skips its grip adjustment while this is still null.
        /// </summary>
        private AsymmetricalBackground      m_asymmBkg;

        Color       m_gripColor;
        /// <summary>
        /// Area of the resize grip; SetBoundsCore shifts it by each change in form size so it stays
        /// at the same distance from the bottom-right corner.
        /// </summary>
        Rectangle   m_gripBounds;
        bool        m_mouseInGrip;
        bool        m_mouseDown;
        bool        m_mouseDownInGrip;
        Point       m_mouseDownPoint;
        Point       m_mouseLastPoint;
        bool        m_maximized;

        /// <summary>
        /// Frame that MouseUp erases with DrawReversibleFrame when a grip resize ends.
        /// </summary>
        Rectangle   m_rubberBandBounds;

        ToolTip     m_toolTip1;

        bool        m_bEdit;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.RadioButton radMonthly;
        private System.Windows.Forms.RadioButton radDaily;
        private System.Windows.Forms.RadioButton radOnce;
        private System.Windows.Forms.RadioButton radNoSchedule;
        private System.Windows.Forms.ComboBox cmbOnceAMPM;
        private System.Windows.Forms.ComboBox cmbOnceMin;
        private System.Windows.Forms.ComboBox cmbOnceHour;
        private System.Windows.Forms.Label lblOnceAt;
        private System.Windows.Forms.ComboBox cmbOnceMonth;
        private System.Windows.Forms.ComboBox cmbOnceYear;
        private System.Windows.Forms.ComboBox cmbOnceDay;

        private System.Windows.Forms.CheckBox chkWeeklySat;
        private System.Windows.Forms.CheckBox chkWeeklyWed;
        private System.Windows.Forms.CheckBox chkWeeklyFri;
        private System.Windows.Forms.CheckBox chkWeeklyTue;
        private System.Windows.Forms.CheckBox chkWeeklyThu;
        private System.Windows.Forms.CheckBox chkWeeklyMon;
        private System.Windows.Forms.Label lblNoSch;
        private System.Windows.Forms.Label lblOnceOn;
        private System.Windows.Forms.CheckBox chkWeeklySun;

        private System.Windows.Forms.Label lblOnceColon;
        private System.Windows.Forms.Label lblWeeklyColon;
        private System.Windows.Forms.Label lblWeeklyAt;
        private System.Windows.Forms.ComboBox cmbWeeklyAMPM;
        private System.Windows.Forms.ComboBox cmbWeeklyMin;
        private System.Windows.Forms.ComboBox cmbWeeklyHour;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblMonthlyOnDay;
        private System.Windows.Forms.ComboBox cmbMonthlyDay;
        private System.Windows.Forms.Label lblMonthlyAt;
        private System.Windows.Forms.ComboBox cmbMonthlyAMPM;
        private System.Windows.Forms.ComboBox cmbMonthlyMin;
        private System.Windows.Forms.ComboBox cmbMonthlyHour;
        private System.Windows.Forms.Label lblMonthlyOfEveryMonth;

        private System.Windows.Forms.Panel pnlManual;
        private System.Windows.Forms.Panel pnlOnce;
        private System.Windows.Forms.Panel pnlMonthly;
        private System.Windows.Forms.Panel pnlWeekly;
        private System.Windows.Forms.Label lblPrompt;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private TALDARENButton btnCancel;
        private TALDARENButton btnOK;
        /// <summary>
        /// The caller's schedule object; Load reads it to fill the widgets and GetScheduleFromUI
        /// overwrites its fields in place.
        /// </summary>
        private CSetSchedule    m_bckSchedule;
        /// <summary>
        /// Zero-based day, zero-based month and year index (year minus 2007) of a one-time
        /// schedule, as set by SetUIFromSchedule.
        /// </summary>
        private int nDay;
        private int nMonth;
        /// <summary>
        /// Last screen position of the mouse during a left-button drag, set in MouseDown and
        /// advanced in MouseMove so each move shifts the window by the delta since the previous
        /// event.
        /// </summary>
        private int m_mouseX;
        private int m_mouseY;
        private int nYear;
        /// <summary>
        /// Zero-based day and month and the year index of the current date, stored by ResetUI.
        /// </summary>
        private int nBW6Day;
        private int nBW6Month;
        private TALDARENButton btnClose;
        private int nBW6Year;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the schedule and the edit flag before InitializeComponent builds the controls. It
        /// turns on user painting and double buffering, and starts at zero opacity when
        /// Fader.WantFading is true, otherwise fully opaque.
        /// </summary>
        public NewFolderName( CSetSchedule bckSchedule, bool bEdit )
        {
            m_bEdit                     = bEdit;

            m_bckSchedule               = bckSchedule;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // UserPaint lets OnPaint draw the skin image; ResizeRedraw repaints the whole form
            // after every size change.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, false);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            if (Fader.WantFading())
            {
                Opacity = 0.0d;
            }
            else
            {
                Opacity = 1.0d;
            }
        }

        #endregion

        public string GetNewFolderName()
        {
            return newName;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
        {
            // The tooltip is created in Load rather than by the designer, so it is released here
            // by hand, alongside the designer components.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
                if (m_toolTip1 != null)
                {
                    m_toolTip1.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Member functions

        protected override void OnPaint( PaintEventArgs args ) 
        {
            // Draws only the skin image at the origin with the skin's own width and height; the
            // child controls paint themselves on top.
            args.Graphics.DrawImage( m_asymmBkg.GetImage(), 0, 0, m_asymmBkg.GetWidth(), m_asymmBkg.GetHeight() );
        }

        /// <summary>
        /// Every size change passes through here, including the designer's and the one Load applies
        /// from the skin.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified spec) 
        {
            int xOffset;
            int yOffset;

            // Before Load creates the skin, bounds are passed through unchanged.
            if( m_asymmBkg != null )
            {

                // Clamps the requested size to MinimumSize before computing the change, so the
                // grip offset matches the size actually applied.
                if( width < MinimumSize.Width ) width = MinimumSize.Width;
                if( height < MinimumSize.Height ) height = MinimumSize.Height;

                // Change from the current size. Example: a width going from 400 to 420 gives
                // xOffset 20, moving the grip 20 pixels right.
                xOffset = width - this.Width;
                yOffset = height - this.Height;

                m_gripBounds.Offset( xOffset, yOffset );
            }

            base.SetBoundsCore( x, y, width, height, spec );
        }

        #endregion

        #region Evenj handling code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewFolderName));
            this.cmbOnceMin = new System.Windows.Forms.ComboBox();
            this.lblOnceColon = new System.Windows.Forms.Label();
            this.lblOnceOn = new System.Windows.Forms.Label();
            this.cmbOnceMonth = new System.Windows.Forms.ComboBox();
            this.cmbOnceYear = new System.Windows.Forms.ComboBox();
            this.cmbOnceDay = new System.Windows.Forms.ComboBox();
            this.lblOnceAt = new System.Windows.Forms.Label();
            this.cmbOnceAMPM = new System.Windows.Forms.ComboBox();
            this.cmbOnceHour = new System.Windows.Forms.ComboBox();
            this.chkWeeklySun = new System.Windows.Forms.CheckBox();
            this.chkWeeklySat = new System.Windows.Forms.CheckBox();
            this.chkWeeklyWed = new System.Windows.Forms.CheckBox();
            this.chkWeeklyFri = new System.Windows.Forms.CheckBox();
            this.chkWeeklyTue = new System.Windows.Forms.CheckBox();
            this.chkWeeklyThu = new System.Windows.Forms.CheckBox();
            this.chkWeeklyMon = new System.Windows.Forms.CheckBox();
            this.lblNoSch = new System.Windows.Forms.Label();
            this.radMonthly = new System.Windows.Forms.RadioButton();
            this.radDaily = new System.Windows.Forms.RadioButton();
            this.radOnce = new System.Windows.Forms.RadioButton();
            this.radNoSchedule = new System.Windows.Forms.RadioButton();
            this.btnCancel = new TALDARENControls.TALDARENButton();
            this.btnOK = new TALDARENControls.TALDARENButton();
            this.lblWeeklyColon = new System.Windows.Forms.Label();
            this.lblWeeklyAt = new System.Windows.Forms.Label();
            this.cmbWeeklyAMPM = new System.Windows.Forms.ComboBox();
            this.cmbWeeklyMin = new System.Windows.Forms.ComboBox();
            this.cmbWeeklyHour = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblMonthlyOnDay = new System.Windows.Forms.Label();
            this.cmbMonthlyDay = new System.Windows.Forms.ComboBox();
            this.lblMonthlyAt = new System.Windows.Forms.Label();
            this.cmbMonthlyAMPM = new System.Windows.Forms.ComboBox();
            this.cmbMonthlyMin = new System.Windows.Forms.ComboBox();
            this.cmbMonthlyHour = new System.Windows.Forms.ComboBox();
            this.lblMonthlyOfEveryMonth = new System.Windows.Forms.Label();
            this.pnlManual = new System.Windows.Forms.Panel();
            this.pnlMonthly = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.pnlWeekly = new System.Windows.Forms.Panel();
            this.pnlOnce = new System.Windows.Forms.Panel();
            this.lblPrompt = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnClose = new TALDARENControls.TALDARENButton();
            this.pnlManual.SuspendLayout();
            this.pnlMonthly.SuspendLayout();
            this.pnlWeekly.SuspendLayout();
            this.pnlOnce.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmbOnceMin
            // 
            resources.ApplyResources(this.cmbOnceMin, "cmbOnceMin");
            this.cmbOnceMin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOnceMin.FormattingEnabled = true;
            this.cmbOnceMin.Items.AddRange(new object[] {
            resources.GetString("cmbOnceMin.Items"),
            resources.GetString("cmbOnceMin.Items1"),
            resources.GetString("cmbOnceMin.Items2"),
            resources.GetString("cmbOnceMin.Items3"),
            resources.GetString("cmbOnceMin.Items4"),
            resources.GetString("cmbOnceMin.Items5"),
            resources.GetString("cmbOnceMin.Items6"),
            resources.GetString("cmbOnceMin.Items7"),
            resources.GetString("cmbOnceMin.Items8"),
            resources.GetString("cmbOnceMin.Items9"),
            resources.GetString("cmbOnceMin.Items10"),
            resources.GetString("cmbOnceMin.Items11"),
            resources.GetString("cmbOnceMin.Items12"),
            resources.GetString("cmbOnceMin.Items13"),
            resources.GetString("cmbOnceMin.Items14"),
            resources.GetString("cmbOnceMin.Items15"),
            resources.GetString("cmbOnceMin.Items16"),
            resources.GetString("cmbOnceMin.Items17"),
            resources.GetString("cmbOnceMin.Items18"),
            resources.GetString("cmbOnceMin.Items19"),
            resources.GetString("cmbOnceMin.Items20"),
            resources.GetString("cmbOnceMin.Items21"),
            resources.GetString("cmbOnceMin.Items22"),
            resources.GetString("cmbOnceMin.Items23"),
            resources.GetString("cmbOnceMin.Items24"),
            resources.GetString("cmbOnceMin.Items25"),
            resources.GetString("cmbOnceMin.Items26"),
            resources.GetString("cmbOnceMin.Items27"),
            resources.GetString("cmbOnceMin.Items28"),
            resources.GetString("cmbOnceMin.Items29"),
            resources.GetString("cmbOnceMin.Items30"),
            resources.GetString("cmbOnceMin.Items31"),
            resources.GetString("cmbOnceMin.Items32"),
            resources.GetString("cmbOnceMin.Items33"),
            resources.GetString("cmbOnceMin.Items34"),
            resources.GetString("cmbOnceMin.Items35"),
            resources.GetString("cmbOnceMin.Items36"),
            resources.GetString("cmbOnceMin.Items37"),
            resources.GetString("cmbOnceMin.Items38"),
            resources.GetString("cmbOnceMin.Items39"),
            resources.GetString("cmbOnceMin.Items40"),
            resources.GetString("cmbOnceMin.Items41"),
            resources.GetString("cmbOnceMin.Items42"),
            resources.GetString("cmbOnceMin.Items43"),
            resources.GetString("cmbOnceMin.Items44"),
            resources.GetString("cmbOnceMin.Items45"),
            resources.GetString("cmbOnceMin.Items46"),
            resources.GetString("cmbOnceMin.Items47"),
            resources.GetString("cmbOnceMin.Items48"),
            resources.GetString("cmbOnceMin.Items49"),
            resources.GetString("cmbOnceMin.Items50"),
            resources.GetString("cmbOnceMin.Items51"),
            resources.GetString("cmbOnceMin.Items52"),
            resources.GetString("cmbOnceMin.Items53"),
            resources.GetString("cmbOnceMin.Items54"),
            resources.GetString("cmbOnceMin.Items55"),
            resources.GetString("cmbOnceMin.Items56"),
            resources.GetString("cmbOnceMin.Items57"),
            resources.GetString("cmbOnceMin.Items58"),
            resources.GetString("cmbOnceMin.Items59")});
            this.cmbOnceMin.Name = "cmbOnceMin";
            // 
            // lblOnceColon
            // 
            resources.ApplyResources(this.lblOnceColon, "lblOnceColon");
            this.lblOnceColon.BackColor = System.Drawing.Color.Transparent;
            this.lblOnceColon.ForeColor = System.Drawing.Color.Navy;
            this.lblOnceColon.Name = "lblOnceColon";
            // 
            // lblOnceOn
            // 
            resources.ApplyResources(this.lblOnceOn, "lblOnceOn");
            this.lblOnceOn.BackColor = System.Drawing.Color.Transparent;
            this.lblOnceOn.ForeColor = System.Drawing.Color.Navy;
            this.lblOnceOn.Name = "lblOnceOn";
            // 
            // cmbOnceMonth
            // 
            resources.ApplyResources(this.cmbOnceMonth, "cmbOnceMonth");
            this.cmbOnceMonth.FormattingEnabled = true;
            this.cmbOnceMonth.Name = "cmbOnceMonth";
            // 
            // cmbOnceYear
            // 
            resources.ApplyResources(this.cmbOnceYear, "cmbOnceYear");
            this.cmbOnceYear.FormattingEnabled = true;
            this.cmbOnceYear.Name = "cmbOnceYear";
            // 
            // cmbOnceDay
            // 
            resources.ApplyResources(this.cmbOnceDay, "cmbOnceDay");
            this.cmbOnceDay.FormattingEnabled = true;
            this.cmbOnceDay.Name = "cmbOnceDay";
            // 
            // lblOnceAt
            // 
            resources.ApplyResources(this.lblOnceAt, "lblOnceAt");
            this.lblOnceAt.BackColor = System.Drawing.Color.Transparent;
            this.lblOnceAt.ForeColor = System.Drawing.Color.Navy;
            this.lblOnceAt.Name = "lblOnceAt";
            // 
            // cmbOnceAMPM
            // 
            resources.ApplyResources(this.cmbOnceAMPM, "cmbOnceAMPM");
            this.cmbOnceAMPM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOnceAMPM.FormattingEnabled = true;
            this.cmbOnceAMPM.Items.AddRange(new object[] {
            resources.GetString("cmbOnceAMPM.Items"),
            resources.GetString("cmbOnceAMPM.Items1")});
            this.cmbOnceAMPM.Name = "cmbOnceAMPM";
            // 
            // cmbOnceHour
            // 
            resources.ApplyResources(this.cmbOnceHour, "cmbOnceHour");
            this.cmbOnceHour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOnceHour.FormattingEnabled = true;
            this.cmbOnceHour.Name = "cmbOnceHour";
            // 
            // chkWeeklySun
            // 
            resources.ApplyResources(this.chkWeeklySun, "chkWeeklySun");
            this.chkWeeklySun.ForeColor = System.Drawing.Color.Black;
            this.chkWeeklySun.Name = "chkWeeklySun";
            this.chkWeeklySun.UseVisualStyleBackColor = true;
            // 
            // chkWeeklySat
            // 
            resources.ApplyResources(this.chkWeeklySat, "chkWeeklySat");
            this.chkWeeklySat.ForeColor = System.Drawing.Color.Black;
            this.chkWeeklySat.Name = "chkWeeklySat";
            this.chkWeeklySat.UseVisualStyleBackColor = true;
            // 
            // chkWeeklyWed
            // 
            resources.ApplyResources(this.chkWeeklyWed, "chkWeeklyWed");
            this.chkWeeklyWed.ForeColor = System.Drawing.Color.Black;
            this.chkWeeklyWed.Name = "chkWeeklyWed";
            this.chkWeeklyWed.UseVisualStyleBackColor = true;
            // 
            // chkWeeklyFri
            // 
            resources.ApplyResources(this.chkWeeklyFri, "chkWeeklyFri");
            this.chkWeeklyFri.ForeColor = System.Drawing.Color.Black;
            this.chkWeeklyFri.Name = "chkWeeklyFri";
            this.chkWeeklyFri.UseVisualStyleBackColor = true;
            // 
            // chkWeeklyTue
            // 
            resources.ApplyResources(this.chkWeeklyTue, "chkWeeklyTue");
            this.chkWeeklyTue.ForeColor = System.Drawing.Color.Black;
            this.chkWeeklyTue.Name = "chkWeeklyTue";
            this.chkWeeklyTue.UseVisualStyleBackColor = true;
            // 
            // chkWeeklyThu
            // 
            resources.ApplyResources(this.chkWeeklyThu, "chkWeeklyThu");
            this.chkWeeklyThu.ForeColor = System.Drawing.Color.Black;
            this.chkWeeklyThu.Name = "chkWeeklyThu";
            this.chkWeeklyThu.UseVisualStyleBackColor = true;
            // 
            // chkWeeklyMon
            // 
            resources.ApplyResources(this.chkWeeklyMon, "chkWeeklyMon");
            this.chkWeeklyMon.ForeColor = System.Drawing.Color.Black;
            this.chkWeeklyMon.Name = "chkWeeklyMon";
            this.chkWeeklyMon.UseVisualStyleBackColor = true;
            // 
            // lblNoSch
            // 
            resources.ApplyResources(this.lblNoSch, "lblNoSch");
            this.lblNoSch.BackColor = System.Drawing.Color.Transparent;
            this.lblNoSch.ForeColor = System.Drawing.Color.Red;
            this.lblNoSch.Name = "lblNoSch";
            // 
            // radMonthly
            // 
            resources.ApplyResources(this.radMonthly, "radMonthly");
            this.radMonthly.BackColor = System.Drawing.Color.Transparent;
            this.radMonthly.Name = "radMonthly";
            this.radMonthly.TabStop = true;
            this.radMonthly.UseVisualStyleBackColor = false;
            this.radMonthly.CheckedChanged += new System.EventHandler(this.radMonthly_CheckedChanged);
            // 
            // radDaily
            // 
            resources.ApplyResources(this.radDaily, "radDaily");
            this.radDaily.BackColor = System.Drawing.Color.Transparent;
            this.radDaily.Name = "radDaily";
            this.radDaily.TabStop = true;
            this.radDaily.UseVisualStyleBackColor = false;
            this.radDaily.CheckedChanged += new System.EventHandler(this.radDaily_CheckedChanged);
            // 
            // radOnce
            // 
            resources.ApplyResources(this.radOnce, "radOnce");
            this.radOnce.BackColor = System.Drawing.Color.Transparent;
            this.radOnce.Name = "radOnce";
            this.radOnce.TabStop = true;
            this.radOnce.UseVisualStyleBackColor = false;
            this.radOnce.CheckedChanged += new System.EventHandler(this.radOnce_CheckedChanged);
            // 
            // radNoSchedule
            // 
            resources.ApplyResources(this.radNoSchedule, "radNoSchedule");
            this.radNoSchedule.BackColor = System.Drawing.Color.Transparent;
            this.radNoSchedule.Name = "radNoSchedule";
            this.radNoSchedule.TabStop = true;
            this.radNoSchedule.UseVisualStyleBackColor = false;
            this.radNoSchedule.CheckedChanged += new System.EventHandler(this.radNoSchedule_CheckedChanged);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BottomMargin = 0F;
            this.btnCancel.DesignModeResourceFile = "";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.LeftMargin = 0F;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnCancel.RightMargin = 0F;
            this.btnCancel.TopMargin = 0F;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.WantShadow = false;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackColor = System.Drawing.Color.Transparent;
            this.btnOK.BottomMargin = 0F;
            this.btnOK.DesignModeResourceFile = "";
            this.btnOK.LeftMargin = 0F;
            this.btnOK.Name = "btnOK";
            this.btnOK.ResourceName = "BounceBack.BBControlCenter.Button.Standard89x27";
            this.btnOK.RightMargin = 0F;
            this.btnOK.TopMargin = 0F;
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.WantShadow = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblWeeklyColon
            // 
            resources.ApplyResources(this.lblWeeklyColon, "lblWeeklyColon");
            this.lblWeeklyColon.BackColor = System.Drawing.Color.Transparent;
            this.lblWeeklyColon.ForeColor = System.Drawing.Color.Navy;
            this.lblWeeklyColon.Name = "lblWeeklyColon";
            // 
            // lblWeeklyAt
            // 
            resources.ApplyResources(this.lblWeeklyAt, "lblWeeklyAt");
            this.lblWeeklyAt.BackColor = System.Drawing.Color.Transparent;
            this.lblWeeklyAt.ForeColor = System.Drawing.Color.Navy;
            this.lblWeeklyAt.Name = "lblWeeklyAt";
            // 
            // cmbWeeklyAMPM
            // 
            resources.ApplyResources(this.cmbWeeklyAMPM, "cmbWeeklyAMPM");
            this.cmbWeeklyAMPM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWeeklyAMPM.FormattingEnabled = true;
            this.cmbWeeklyAMPM.Items.AddRange(new object[] {
            resources.GetString("cmbWeeklyAMPM.Items"),
            resources.GetString("cmbWeeklyAMPM.Items1")});
            this.cmbWeeklyAMPM.Name = "cmbWeeklyAMPM";
            // 
            // cmbWeeklyMin
            // 
            resources.ApplyResources(this.cmbWeeklyMin, "cmbWeeklyMin");
            this.cmbWeeklyMin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWeeklyMin.FormattingEnabled = true;
            this.cmbWeeklyMin.Items.AddRange(new object[] {
            resources.GetString("cmbWeeklyMin.Items"),
            resources.GetString("cmbWeeklyMin.Items1"),
            resources.GetString("cmbWeeklyMin.Items2"),
            resources.GetString("cmbWeeklyMin.Items3"),
            resources.GetString("cmbWeeklyMin.Items4"),
            resources.GetString("cmbWeeklyMin.Items5"),
            resources.GetString("cmbWeeklyMin.Items6"),
            resources.GetString("cmbWeeklyMin.Items7"),
            resources.GetString("cmbWeeklyMin.Items8"),
            resources.GetString("cmbWeeklyMin.Items9"),
            resources.GetString("cmbWeeklyMin.Items10"),
            resources.GetString("cmbWeeklyMin.Items11"),
            resources.GetString("cmbWeeklyMin.Items12"),
            resources.GetString("cmbWeeklyMin.Items13"),
            resources.GetString("cmbWeeklyMin.Items14"),
            resources.GetString("cmbWeeklyMin.Items15"),
            resources.GetString("cmbWeeklyMin.Items16"),
            resources.GetString("cmbWeeklyMin.Items17"),
            resources.GetString("cmbWeeklyMin.Items18"),
            resources.GetString("cmbWeeklyMin.Items19"),
            resources.GetString("cmbWeeklyMin.Items20"),
            resources.GetString("cmbWeeklyMin.Items21"),
            resources.GetString("cmbWeeklyMin.Items22"),
            resources.GetString("cmbWeeklyMin.Items23"),
            resources.GetString("cmbWeeklyMin.Items24"),
            resources.GetString("cmbWeeklyMin.Items25"),
            resources.GetString("cmbWeeklyMin.Items26"),
            resources.GetString("cmbWeeklyMin.Items27"),
            resources.GetString("cmbWeeklyMin.Items28"),
            resources.GetString("cmbWeeklyMin.Items29"),
            resources.GetString("cmbWeeklyMin.Items30"),
            resources.GetString("cmbWeeklyMin.Items31"),
            resources.GetString("cmbWeeklyMin.Items32"),
            resources.GetString("cmbWeeklyMin.Items33"),
            resources.GetString("cmbWeeklyMin.Items34"),
            resources.GetString("cmbWeeklyMin.Items35"),
            resources.GetString("cmbWeeklyMin.Items36"),
            resources.GetString("cmbWeeklyMin.Items37"),
            resources.GetString("cmbWeeklyMin.Items38"),
            resources.GetString("cmbWeeklyMin.Items39"),
            resources.GetString("cmbWeeklyMin.Items40"),
            resources.GetString("cmbWeeklyMin.Items41"),
            resources.GetString("cmbWeeklyMin.Items42"),
            resources.GetString("cmbWeeklyMin.Items43"),
            resources.GetString("cmbWeeklyMin.Items44"),
            resources.GetString("cmbWeeklyMin.Items45"),
            resources.GetString("cmbWeeklyMin.Items46"),
            resources.GetString("cmbWeeklyMin.Items47"),
            resources.GetString("cmbWeeklyMin.Items48"),
            resources.GetString("cmbWeeklyMin.Items49"),
            resources.GetString("cmbWeeklyMin.Items50"),
            resources.GetString("cmbWeeklyMin.Items51"),
            resources.GetString("cmbWeeklyMin.Items52"),
            resources.GetString("cmbWeeklyMin.Items53"),
            resources.GetString("cmbWeeklyMin.Items54"),
            resources.GetString("cmbWeeklyMin.Items55"),
            resources.GetString("cmbWeeklyMin.Items56"),
            resources.GetString("cmbWeeklyMin.Items57"),
            resources.GetString("cmbWeeklyMin.Items58"),
            resources.GetString("cmbWeeklyMin.Items59")});
            this.cmbWeeklyMin.Name = "cmbWeeklyMin";
            // 
            // cmbWeeklyHour
            // 
            resources.ApplyResources(this.cmbWeeklyHour, "cmbWeeklyHour");
            this.cmbWeeklyHour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWeeklyHour.FormattingEnabled = true;
            this.cmbWeeklyHour.Name = "cmbWeeklyHour";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.Navy;
            this.label1.Name = "label1";
            // 
            // lblMonthlyOnDay
            // 
            resources.ApplyResources(this.lblMonthlyOnDay, "lblMonthlyOnDay");
            this.lblMonthlyOnDay.BackColor = System.Drawing.Color.Transparent;
            this.lblMonthlyOnDay.ForeColor = System.Drawing.Color.Navy;
            this.lblMonthlyOnDay.Name = "lblMonthlyOnDay";
            // 
            // cmbMonthlyDay
            // 
            resources.ApplyResources(this.cmbMonthlyDay, "cmbMonthlyDay");
            this.cmbMonthlyDay.FormattingEnabled = true;
            this.cmbMonthlyDay.Name = "cmbMonthlyDay";
            // 
            // lblMonthlyAt
            // 
            resources.ApplyResources(this.lblMonthlyAt, "lblMonthlyAt");
            this.lblMonthlyAt.BackColor = System.Drawing.Color.Transparent;
            this.lblMonthlyAt.ForeColor = System.Drawing.Color.Navy;
            this.lblMonthlyAt.Name = "lblMonthlyAt";
            // 
            // cmbMonthlyAMPM
            // 
            resources.ApplyResources(this.cmbMonthlyAMPM, "cmbMonthlyAMPM");
            this.cmbMonthlyAMPM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMonthlyAMPM.FormattingEnabled = true;
            this.cmbMonthlyAMPM.Items.AddRange(new object[] {
            resources.GetString("cmbMonthlyAMPM.Items"),
            resources.GetString("cmbMonthlyAMPM.Items1")});
            this.cmbMonthlyAMPM.Name = "cmbMonthlyAMPM";
            // 
            // cmbMonthlyMin
            // 
            resources.ApplyResources(this.cmbMonthlyMin, "cmbMonthlyMin");
            this.cmbMonthlyMin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMonthlyMin.FormattingEnabled = true;
            this.cmbMonthlyMin.Items.AddRange(new object[] {
            resources.GetString("cmbMonthlyMin.Items"),
            resources.GetString("cmbMonthlyMin.Items1"),
            resources.GetString("cmbMonthlyMin.Items2"),
            resources.GetString("cmbMonthlyMin.Items3"),
            resources.GetString("cmbMonthlyMin.Items4"),
            resources.GetString("cmbMonthlyMin.Items5"),
            resources.GetString("cmbMonthlyMin.Items6"),
            resources.GetString("cmbMonthlyMin.Items7"),
            resources.GetString("cmbMonthlyMin.Items8"),
            resources.GetString("cmbMonthlyMin.Items9"),
            resources.GetString("cmbMonthlyMin.Items10"),
            resources.GetString("cmbMonthlyMin.Items11"),
            resources.GetString("cmbMonthlyMin.Items12"),
            resources.GetString("cmbMonthlyMin.Items13"),
            resources.GetString("cmbMonthlyMin.Items14"),
            resources.GetString("cmbMonthlyMin.Items15"),
            resources.GetString("cmbMonthlyMin.Items16"),
            resources.GetString("cmbMonthlyMin.Items17"),
            resources.GetString("cmbMonthlyMin.Items18"),
            resources.GetString("cmbMonthlyMin.Items19"),
            resources.GetString("cmbMonthlyMin.Items20"),
            resources.GetString("cmbMonthlyMin.Items21"),
            resources.GetString("cmbMonthlyMin.Items22"),
            resources.GetString("cmbMonthlyMin.Items23"),
            resources.GetString("cmbMonthlyMin.Items24"),
            resources.GetString("cmbMonthlyMin.Items25"),
            resources.GetString("cmbMonthlyMin.Items26"),
            resources.GetString("cmbMonthlyMin.Items27"),
            resources.GetString("cmbMonthlyMin.Items28"),
            resources.GetString("cmbMonthlyMin.Items29"),
            resources.GetString("cmbMonthlyMin.Items30"),
            resources.GetString("cmbMonthlyMin.Items31"),
            resources.GetString("cmbMonthlyMin.Items32"),
            resources.GetString("cmbMonthlyMin.Items33"),
            resources.GetString("cmbMonthlyMin.Items34"),
            resources.GetString("cmbMonthlyMin.Items35"),
            resources.GetString("cmbMonthlyMin.Items36"),
            resources.GetString("cmbMonthlyMin.Items37"),
            resources.GetString("cmbMonthlyMin.Items38"),
            resources.GetString("cmbMonthlyMin.Items39"),
            resources.GetString("cmbMonthlyMin.Items40"),
            resources.GetString("cmbMonthlyMin.Items41"),
            resources.GetString("cmbMonthlyMin.Items42"),
            resources.GetString("cmbMonthlyMin.Items43"),
            resources.GetString("cmbMonthlyMin.Items44"),
            resources.GetString("cmbMonthlyMin.Items45"),
            resources.GetString("cmbMonthlyMin.Items46"),
            resources.GetString("cmbMonthlyMin.Items47"),
            resources.GetString("cmbMonthlyMin.Items48"),
            resources.GetString("cmbMonthlyMin.Items49"),
            resources.GetString("cmbMonthlyMin.Items50"),
            resources.GetString("cmbMonthlyMin.Items51"),
            resources.GetString("cmbMonthlyMin.Items52"),
            resources.GetString("cmbMonthlyMin.Items53"),
            resources.GetString("cmbMonthlyMin.Items54"),
            resources.GetString("cmbMonthlyMin.Items55"),
            resources.GetString("cmbMonthlyMin.Items56"),
            resources.GetString("cmbMonthlyMin.Items57"),
            resources.GetString("cmbMonthlyMin.Items58"),
            resources.GetString("cmbMonthlyMin.Items59")});
            this.cmbMonthlyMin.Name = "cmbMonthlyMin";
            // 
            // cmbMonthlyHour
            // 
            resources.ApplyResources(this.cmbMonthlyHour, "cmbMonthlyHour");
            this.cmbMonthlyHour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMonthlyHour.FormattingEnabled = true;
            this.cmbMonthlyHour.Name = "cmbMonthlyHour";
            // 
            // lblMonthlyOfEveryMonth
            // 
            resources.ApplyResources(this.lblMonthlyOfEveryMonth, "lblMonthlyOfEveryMonth");
            this.lblMonthlyOfEveryMonth.BackColor = System.Drawing.Color.Transparent;
            this.lblMonthlyOfEveryMonth.ForeColor = System.Drawing.Color.Navy;
            this.lblMonthlyOfEveryMonth.Name = "lblMonthlyOfEveryMonth";
            // 
            // pnlManual
            // 
            resources.ApplyResources(this.pnlManual, "pnlManual");
            this.pnlManual.BackColor = System.Drawing.Color.Transparent;
            this.pnlManual.Controls.Add(this.lblNoSch);
            this.pnlManual.Name = "pnlManual";
            // 
            // pnlMonthly
            // 
            resources.ApplyResources(this.pnlMonthly, "pnlMonthly");
            this.pnlMonthly.BackColor = System.Drawing.Color.Transparent;
            this.pnlMonthly.Controls.Add(this.cmbMonthlyAMPM);
            this.pnlMonthly.Controls.Add(this.label3);
            this.pnlMonthly.Controls.Add(this.lblMonthlyAt);
            this.pnlMonthly.Controls.Add(this.lblMonthlyOfEveryMonth);
            this.pnlMonthly.Controls.Add(this.cmbMonthlyDay);
            this.pnlMonthly.Controls.Add(this.cmbMonthlyMin);
            this.pnlMonthly.Controls.Add(this.cmbMonthlyHour);
            this.pnlMonthly.Controls.Add(this.lblMonthlyOnDay);
            this.pnlMonthly.Controls.Add(this.label1);
            this.pnlMonthly.Name = "pnlMonthly";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.ForeColor = System.Drawing.Color.Navy;
            this.label3.Name = "label3";
            // 
            // pnlWeekly
            // 
            resources.ApplyResources(this.pnlWeekly, "pnlWeekly");
            this.pnlWeekly.BackColor = System.Drawing.Color.Transparent;
            this.pnlWeekly.Controls.Add(this.cmbWeeklyHour);
            this.pnlWeekly.Controls.Add(this.cmbWeeklyMin);
            this.pnlWeekly.Controls.Add(this.chkWeeklyWed);
            this.pnlWeekly.Controls.Add(this.chkWeeklySat);
            this.pnlWeekly.Controls.Add(this.chkWeeklySun);
            this.pnlWeekly.Controls.Add(this.chkWeeklyFri);
            this.pnlWeekly.Controls.Add(this.lblWeeklyAt);
            this.pnlWeekly.Controls.Add(this.chkWeeklyMon);
            this.pnlWeekly.Controls.Add(this.cmbWeeklyAMPM);
            this.pnlWeekly.Controls.Add(this.chkWeeklyThu);
            this.pnlWeekly.Controls.Add(this.chkWeeklyTue);
            this.pnlWeekly.Controls.Add(this.lblWeeklyColon);
            this.pnlWeekly.Name = "pnlWeekly";
            // 
            // pnlOnce
            // 
            resources.ApplyResources(this.pnlOnce, "pnlOnce");
            this.pnlOnce.BackColor = System.Drawing.Color.Transparent;
            this.pnlOnce.Controls.Add(this.cmbOnceAMPM);
            this.pnlOnce.Controls.Add(this.cmbOnceHour);
            this.pnlOnce.Controls.Add(this.cmbOnceMin);
            this.pnlOnce.Controls.Add(this.lblOnceAt);
            this.pnlOnce.Controls.Add(this.cmbOnceDay);
            this.pnlOnce.Controls.Add(this.cmbOnceYear);
            this.pnlOnce.Controls.Add(this.cmbOnceMonth);
            this.pnlOnce.Controls.Add(this.lblOnceOn);
            this.pnlOnce.Controls.Add(this.lblOnceColon);
            this.pnlOnce.Name = "pnlOnce";
            // 
            // lblPrompt
            // 
            resources.ApplyResources(this.lblPrompt, "lblPrompt");
            this.lblPrompt.BackColor = System.Drawing.Color.Transparent;
            this.lblPrompt.ForeColor = System.Drawing.Color.Navy;
            this.lblPrompt.Name = "lblPrompt";
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.BackColor = System.Drawing.Color.Transparent;
            this.lblDescription.ForeColor = System.Drawing.Color.Navy;
            this.lblDescription.Name = "lblDescription";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Name = "label2";
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.BottomMargin = 0F;
            this.btnClose.DesignModeResourceFile = "";
            this.btnClose.LeftMargin = 0F;
            this.btnClose.Name = "btnClose";
            this.btnClose.ResourceName = "BounceBack.BBControlCenter.Region.Help";
            this.btnClose.RightMargin = 0F;
            this.btnClose.TopMargin = 0F;
            this.btnClose.UseVisualStyleBackColor = false;
            this.btnClose.WantShadow = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // NewFolderName
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.pnlMonthly);
            this.Controls.Add(this.pnlManual);
            this.Controls.Add(this.pnlWeekly);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.pnlOnce);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.radNoSchedule);
            this.Controls.Add(this.radOnce);
            this.Controls.Add(this.radDaily);
            this.Controls.Add(this.radMonthly);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewFolderName";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.NewFolderName_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.NewFolderName_MouseUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.NewFolderName_MouseDown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewFolderName_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.NewFolderName_MouseMove);
            this.pnlManual.ResumeLayout(false);
            this.pnlMonthly.ResumeLayout(false);
            this.pnlWeekly.ResumeLayout(false);
            this.pnlWeekly.PerformLayout();
            this.pnlOnce.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Scheduler-specific evenj handlers

        /// <summary>
        /// Builds the dialog's runtime state in an order that matters. The skin comes first because
        /// sizing and the region depend on it. The combo items must be filled before ResetUI and
        /// SetUIFromSchedule set SelectedIndex values. The date handlers are attached last so those
        /// presets do not rebuild the day lists.
        /// </summary>
        private void NewFolderName_Load(object sender, System.EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            ResourceLoader      resLoader;

            resLoader = ResourceLoader.GetInstance();

            m_asymmBkg      = new AsymmetricalBackground( "BounceBack.BBControlCenter.Dialog.Scheduler.Background" );

            RuntimeEnvironment  env = RuntimeEnvironment.GetInstance();

            // On high DPI the form is either scaled by the loader's factor or resized to the
            // skin's size; otherwise the skin is stretched to the form's designed size.
            if( env.IsHighDPI() )
            {
                if(env.IsCustomScaling())
                {
                    SizeF factor = resLoader.GetScalingFactor();
                    this.Scale(factor);
                }
                else
                {
                    Size size = m_asymmBkg.GetSize();
                    Size = size;
                }

            }
            else
            {
                Size size = Size;
                m_asymmBkg.SetSize(size);
            }

            // The skin's region gives the borderless window its non-rectangular outline.
            this.Region     = m_asymmBkg.GetRegion();

            label2.Text         = resLoader.LoadString("CCBW0067");

            m_toolTip1       = new ToolTip();
            m_toolTip1.AutoPopDelay = 5000;
            m_toolTip1.InitialDelay = 1000;
            m_toolTip1.ReshowDelay  = 500;
            m_toolTip1.ShowAlways   = true;

            // Set up the ToolTip text for the dialog
            m_toolTip1.SetToolTip(this,  resLoader.LoadString("DUPB0707") ); 

            btnOK.Text                  = resLoader.LoadString("BUTN0016");
            btnCancel.Text              = resLoader.LoadString("BUTN0008");
            lblPrompt.Text              = resLoader.LoadString("DUPB0707");
            radNoSchedule.Text          = resLoader.LoadString("DUPB0708");
            radOnce.Text                = resLoader.LoadString("DUPB0709");
            radDaily.Text               = resLoader.LoadString("CCSW0054");
            radMonthly.Text             = resLoader.LoadString("DUPB0711");

            // Set up everybody's labels.

            lblOnceAt.Text              = resLoader.LoadString("DUPB0712");
            lblWeeklyAt.Text            = resLoader.LoadString("DUPB0712");

            lblNoSch.Text               = resLoader.LoadString("DUPB0713");

            lblOnceOn.Text              = resLoader.LoadString("DUPB0714");
            lblMonthlyOnDay.Text        = resLoader.LoadString("DUPB0715");
            lblMonthlyOfEveryMonth.Text = resLoader.LoadString("DUPB0716");

            chkWeeklyMon.Text           = resLoader.LoadString("DUPB0717");
            chkWeeklyTue.Text           = resLoader.LoadString("DUPB0718");
            chkWeeklyWed.Text           = resLoader.LoadString("DUPB0719");
            chkWeeklyThu.Text           = resLoader.LoadString("DUPB0720");
            chkWeeklyFri.Text           = resLoader.LoadString("DUPB0721");
            chkWeeklySat.Text           = resLoader.LoadString("DUPB0722");
            chkWeeklySun.Text           = resLoader.LoadString("DUPB0723");

            // Twelve month names, so a month's SelectedIndex is the month number minus one.
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0040") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0041") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0042") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0043") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0044") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0045") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0046") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0047") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0048") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0049") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0050") );
            cmbOnceMonth.Items.Add( resLoader.LoadString("MISC0051") );

            int min;
            int max;
            int i;

            min = 0;
            max = 23;

            // With a low language byte of 0x09 the hour lists run 1 to 12 with an AM/PM choice, so
            // index = hour - 1. Otherwise they run 0 to 23, so index = hour.
            if((CMainClass.GetInstance().nLangID & 0x00ff) == 0x09)
            {
                min = 1;
                max = 12;
            }

            for (i = min; i <= max; i++)
            {
                cmbOnceHour.Items.Add(i.ToString());
                cmbWeeklyHour.Items.Add(i.ToString());
                cmbMonthlyHour.Items.Add(i.ToString());
            }
            

            // The year list starts at 2007, which is why year indices elsewhere are year minus
            // 0x7d7 (2007); for example, 2010 is index 3. It ends five years after the current
            // year. This local variable hides the nYear field.
            int nYear;
            for( nYear = 2007; nYear <= DateTime.Now.Year + 5; nYear++ ) cmbOnceYear.Items.Add( nYear.ToString() );

            // ResetUI presets every panel to the current date and time, so panels the stored
            // schedule does not use still show sensible values.
            ResetUI();

            CSetSchedule schedule = m_bckSchedule;

            SetUIFromSchedule(schedule.Type, schedule.DayOfWeek, schedule.Hour, schedule.Minute, schedule.Day, schedule.Month, schedule.Year, schedule.DayOfMonth);

            // Attached only after the presets so the SelectedIndex changes made by ResetUI and
            // SetUIFromSchedule do not trigger a refill.
            cmbOnceMonth.SelectedIndexChanged += new System.EventHandler(this.cmbOnceDate_SelectedIndexChanged);
            cmbOnceYear.SelectedIndexChanged  += new System.EventHandler(this.cmbOnceDate_SelectedIndexChanged);

            this.BBDialog_Load(sender,e);
        }

        #region Methods to set and read the user interface widgets of the scheduler

        /// <summary>
        /// Clears all four radio buttons and the weekday boxes, and selects the current time in the
        /// hour, AM/PM and minute lists of all three panels. It refills the day lists for today's
        /// month and selects today's month and year in the one-time panel. It expects Load to have
        /// filled the lists already.
        /// </summary>
        private void ResetUI()
        {
            radNoSchedule.Checked       = false;
            radOnce.Checked             = false;
            radDaily.Checked            = false;
            radMonthly.Checked          = false;

            int nCurrentYear;

            DateTime time = DateTime.Now;

            if((CMainClass.GetInstance().nLangID & 0x00ff) == 0x09 )
            {
                // In 12-hour mode hour 0 becomes 12, at index 11, with AM at index 0; hour 15
                // becomes 3, at index 2, with PM at index 1.
                cmbOnceHour.SelectedIndex    = Get12HourClock( time.Hour ) - 1;
                cmbOnceAMPM.SelectedIndex    = GetAmPm( time.Hour );
                cmbWeeklyHour.SelectedIndex  = cmbOnceHour.SelectedIndex;
                cmbWeeklyAMPM.SelectedIndex  = cmbOnceAMPM.SelectedIndex;
                cmbMonthlyHour.SelectedIndex = cmbOnceHour.SelectedIndex;
                cmbMonthlyAMPM.SelectedIndex = cmbOnceAMPM.SelectedIndex;
            }
            else
            {
                cmbOnceHour.SelectedIndex    = time.Hour;
                cmbWeeklyHour.SelectedIndex  = cmbOnceHour.SelectedIndex;
                cmbMonthlyHour.SelectedIndex = cmbOnceHour.SelectedIndex;
            }

            // The minute lists hold 60 entries, so the minute value is also its index.
            cmbOnceMin.SelectedIndex     = time.Minute;
            cmbWeeklyMin.SelectedIndex   = cmbOnceMin.SelectedIndex;
            cmbMonthlyMin.SelectedIndex  = cmbOnceMin.SelectedIndex;

            nBW6Day   = time.Day - 1;
            nBW6Month = time.Month - 1;
            // Index into the year list, which starts at 2007; a current year before 2007 would
            // give a negative index.
            nCurrentYear = time.Year - 0x7d7;
            nBW6Year  = nCurrentYear;

            // Called before the month and year are selected so the day lists match today's month;
            // the date handlers are not yet attached.
            FillAndSelectDay( nBW6Day, nBW6Month, nCurrentYear );

            cmbOnceMonth.SelectedIndex  = nBW6Month;
            cmbOnceYear.SelectedIndex   = nBW6Year;

            chkWeeklySun.Checked        = false;
            chkWeeklyMon.Checked        = false;
            chkWeeklyTue.Checked        = false;
            chkWeeklyWed.Checked        = false;
            chkWeeklyThu.Checked        = false;
            chkWeeklyFri.Checked        = false;
            chkWeeklySat.Checked        = false;

        }

        /// <summary>
        /// Rewrites every field of m_bckSchedule from the widgets of the panel whose radio button
        /// is checked. Type is 0 for none, 1 for once, 2 for weekly and 3 for monthly. It returns
        /// false without closing only when weekly is chosen with no weekday checked, after showing
        /// an error box. The fields written before that check keep their new values.
        /// </summary>
        private bool GetScheduleFromUI()
        {
            double              dDaysToIncrement;
            bool                firstDay;

            string              strHour;

            ResourceLoader      resLoader;
            DateTime            now;

            resLoader = ResourceLoader.GetInstance();

            now = DateTime.Now;

            // All fields are zeroed first, so fields a type does not use are left at zero.
            m_bckSchedule.Minute        = 0;
            m_bckSchedule.Hour          = 0;
            m_bckSchedule.Day           = 0;
            m_bckSchedule.Month         = 0;
            m_bckSchedule.Year          = 0;
            m_bckSchedule.DayOfWeek     = 0;
            m_bckSchedule.DayOfMonth    = 0;

            m_bckSchedule.Type          = 0;

            // The year always comes from the one-time panel's year list; the weekly branch later
            // replaces it with the year of the computed start date.
            strHour = cmbOnceYear.SelectedItem.ToString();
            m_bckSchedule.Year = Convert.ToUInt16( strHour );

            // The minute comes from the panel matching the checked radio button; each panel keeps
            // its own time widgets.
            if( radOnce.Checked ) strHour = cmbOnceMin.SelectedItem.ToString();
            else if( radDaily.Checked ) strHour = cmbWeeklyMin.SelectedItem.ToString();
            else if( radMonthly.Checked ) strHour = cmbMonthlyMin.SelectedItem.ToString();

            m_bckSchedule.Minute = Convert.ToUInt16(strHour);

            if((CMainClass.GetInstance().nLangID & 0x00ff) == 0x09)
            {
                // Converts the 1-based 12-hour value and the AM/PM index back to 0 to 23; for
                // example, index 2 (3) with PM gives 15.
                if(radOnce.Checked)
                    m_bckSchedule.Hour = (ushort)Get24HourClock(cmbOnceHour.SelectedIndex + 1, cmbOnceAMPM.SelectedIndex);
                else if(radDaily.Checked)
                    m_bckSchedule.Hour = (ushort)Get24HourClock(cmbWeeklyHour.SelectedIndex + 1, cmbWeeklyAMPM.SelectedIndex);
                else if(radMonthly.Checked)
                    m_bckSchedule.Hour = (ushort)Get24HourClock(cmbMonthlyHour.SelectedIndex + 1, cmbMonthlyAMPM.SelectedIndex);
            }
            else
            {
                if( radOnce.Checked ) strHour = cmbOnceHour.SelectedItem.ToString();
                else if( radDaily.Checked ) strHour = cmbWeeklyHour.SelectedItem.ToString();
                else if( radMonthly.Checked ) strHour = cmbMonthlyHour.SelectedItem.ToString();

                m_bckSchedule.Hour = Convert.ToUInt16(strHour);
            }

            // Fill in the values of the structure according to the "when"
            // type that is selected.

            if( radNoSchedule.Checked )
            {
                m_bckSchedule.Type  = 0;
            }
            else if( radOnce.Checked )
            {
                m_bckSchedule.Type  = 1;

                strHour = cmbOnceDay.SelectedItem.ToString();

                m_bckSchedule.Day   = Convert.ToUInt16( strHour );
                // The month list is zero-based, so index 0 is stored as month 1.
                m_bckSchedule.Month = cmbOnceMonth.SelectedIndex + 1;
            }
            else if( radDaily.Checked )
            {
                // A weekly schedule needs at least one weekday; returning false keeps the dialog
                // open.
                if(!chkWeeklySun.Checked && !chkWeeklyMon.Checked && !chkWeeklyTue.Checked && !chkWeeklyWed.Checked && !chkWeeklyThu.Checked && !chkWeeklyFri.Checked && !chkWeeklySat.Checked)
                {
                    MessageBox.Show(resLoader.LoadString("CCBW0031"), resLoader.LoadString("BAPP0002"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }


                m_bckSchedule.Type  = 2;

                // The start date is found by scanning Monday to Sunday. The first checked day sets
                // dDaysToIncrement to its offset from today within the Monday-based week, and
                // later days only add their bits. Example: today is Wednesday, and Tuesday and
                // Friday are checked. Tuesday gives -1, so the stored date is yesterday and
                // DayOfWeek is 4|32 = 36.
                dDaysToIncrement = 0;
                firstDay = false;

                if(chkWeeklyMon.Checked)
                {
                    switch(now.DayOfWeek)
                    {
                        // Sunday counts as the last day of the week, so on a Sunday, Monday lies
                        // six days back.
                        case DayOfWeek.Sunday    : dDaysToIncrement = -6; break;
                        case DayOfWeek.Monday    : dDaysToIncrement =  0; break;
                        case DayOfWeek.Tuesday   : dDaysToIncrement = -1; break;
                        case DayOfWeek.Wednesday : dDaysToIncrement = -2; break;
                        case DayOfWeek.Thursday  : dDaysToIncrement = -3; break;
                        case DayOfWeek.Friday    : dDaysToIncrement = -4; break;
                        case DayOfWeek.Saturday  : dDaysToIncrement = -5; break;
                    }

                    firstDay = true;
                    // Weekday bits: Sunday 1, Monday 2, Tuesday 4, Wednesday 8, Thursday 16,
                    // Friday 32, Saturday 64; SetUIFromSchedule reads the same bits.
                    m_bckSchedule.DayOfWeek |= 2;
                }

                if(chkWeeklyTue.Checked)
                {
                    // Only the earliest checked day in the Monday-first order sets the offset.
                    if(!firstDay)
                    {
                        switch(now.DayOfWeek)
                        {
                            case DayOfWeek.Sunday    : dDaysToIncrement = -5; break;
                            case DayOfWeek.Monday    : dDaysToIncrement =  1; break;
                            case DayOfWeek.Tuesday   : dDaysToIncrement =  0; break;
                            case DayOfWeek.Wednesday : dDaysToIncrement = -1; break;
                            case DayOfWeek.Thursday  : dDaysToIncrement = -2; break;
                            case DayOfWeek.Friday    : dDaysToIncrement = -3; break;
                            case DayOfWeek.Saturday  : dDaysToIncrement = -4; break;
                        }
                    }

                    firstDay = true;
                    m_bckSchedule.DayOfWeek |= 4;
                }

                if(chkWeeklyWed.Checked)
                {
                    if(!firstDay)
                    {
                        switch(now.DayOfWeek)
                        {
                            case DayOfWeek.Sunday    : dDaysToIncrement = -4; break;
                            case DayOfWeek.Monday    : dDaysToIncrement =  2; break;
                            case DayOfWeek.Tuesday   : dDaysToIncrement =  1; break;
                            case DayOfWeek.Wednesday : dDaysToIncrement =  0; break;
                            case DayOfWeek.Thursday  : dDaysToIncrement = -1; break;
                            case DayOfWeek.Friday    : dDaysToIncrement = -2; break;
                            case DayOfWeek.Saturday  : dDaysToIncrement = -3; break;
                        }
                    }

                    firstDay = true;
                    m_bckSchedule.DayOfWeek |= 8;
                }

                if(chkWeeklyThu.Checked)
                {
                    if(!firstDay)
                    {
                        switch(now.DayOfWeek)
                        {
                            case DayOfWeek.Sunday    : dDaysToIncrement = -3; break;
                            case DayOfWeek.Monday    : dDaysToIncrement =  3; break;
                            case DayOfWeek.Tuesday   : dDaysToIncrement =  2; break;
                            case DayOfWeek.Wednesday : dDaysToIncrement =  1; break;
                            case DayOfWeek.Thursday  : dDaysToIncrement =  0; break;
                            case DayOfWeek.Friday    : dDaysToIncrement = -1; break;
                            case DayOfWeek.Saturday  : dDaysToIncrement = -2; break;
                        }
                    }

                    firstDay = true;
                    m_bckSchedule.DayOfWeek |= 16;
                }

                if(chkWeeklyFri.Checked)
                {
                    if(!firstDay)
                    {
                        switch(now.DayOfWeek)
                        {
                            case DayOfWeek.Sunday    : dDaysToIncrement = -2; break;
                            case DayOfWeek.Monday    : dDaysToIncrement =  4; break;
                            case DayOfWeek.Tuesday   : dDaysToIncrement =  3; break;
                            case DayOfWeek.Wednesday : dDaysToIncrement =  2; break;
                            case DayOfWeek.Thursday  : dDaysToIncrement =  1; break;
                            case DayOfWeek.Friday    : dDaysToIncrement =  0; break;
                            case DayOfWeek.Saturday  : dDaysToIncrement = -1; break;
                        }
                    }

                    firstDay = true;
                    m_bckSchedule.DayOfWeek |= 32;
                }

                if(chkWeeklySat.Checked)
                {
                    if(!firstDay)
                    {
                        switch(now.DayOfWeek)
                        {
                            case DayOfWeek.Sunday    : dDaysToIncrement = -1; break;
                            case DayOfWeek.Monday    : dDaysToIncrement =  5; break;
                            case DayOfWeek.Tuesday   : dDaysToIncrement =  4; break;
                            case DayOfWeek.Wednesday : dDaysToIncrement =  3; break;
                            case DayOfWeek.Thursday  : dDaysToIncrement =  2; break;
                            case DayOfWeek.Friday    : dDaysToIncrement =  1; break;
                            case DayOfWeek.Saturday  : dDaysToIncrement =  0; break;
                        }
                    }

                    firstDay = true;
                    m_bckSchedule.DayOfWeek |= 64;
                }

                // Sunday is scanned last and does not set firstDay, since no later day follows it.
                if(chkWeeklySun.Checked)
                {
                    if(!firstDay)
                    {
                        switch(now.DayOfWeek)
                        {
                            case DayOfWeek.Sunday    : dDaysToIncrement =  0; break;
                            case DayOfWeek.Monday    : dDaysToIncrement =  6; break;
                            case DayOfWeek.Tuesday   : dDaysToIncrement =  5; break;
                            case DayOfWeek.Wednesday : dDaysToIncrement =  4; break;
                            case DayOfWeek.Thursday  : dDaysToIncrement =  3; break;
                            case DayOfWeek.Friday    : dDaysToIncrement =  2; break;
                            case DayOfWeek.Saturday  : dDaysToIncrement =  1; break;
                        }
                    }

                    m_bckSchedule.DayOfWeek |= 1;
                }

                // AddDays crosses month and year boundaries, so Day, Month and Year always form a
                // valid date, possibly earlier than today.
                now = now.AddDays( dDaysToIncrement );

                m_bckSchedule.Day   = now.Day;
                m_bckSchedule.Month = now.Month;
                m_bckSchedule.Year  = now.Year;
            }
            else if( radMonthly.Checked )
            {
                // A monthly schedule stores the chosen day number in both DayOfMonth and Day;
                // month and year stay as set above.
                m_bckSchedule.Type  = 3;

                strHour = cmbMonthlyDay.SelectedItem.ToString();

                m_bckSchedule.DayOfMonth = Convert.ToUInt16( strHour );
                m_bckSchedule.Day        = m_bckSchedule.DayOfMonth;
            }

            return(true);
        }

        /// <summary>
        /// Sets the widgets from stored schedule fields, on top of the presets from ResetUI. Type 0
        /// only checks the no-schedule button. Other types copy hour and minute into all three
        /// panels, then apply their own fields. The radio button is checked last, and its
        /// CheckedChanged handler then shows the matching panel.
        /// </summary>
        private void SetUIFromSchedule(int scheduleType, int scheduleDays, int hour, int minute, int day, int month, int year, int dayOfMonth)
        {
            if( scheduleType == 0 )
            {
                radNoSchedule.Checked = true;
            }
            else
            {
                if((CMainClass.GetInstance().nLangID & 0x00ff) == 0x09)
                {
                    cmbOnceHour.SelectedIndex    = Get12HourClock( hour ) - 1;
                    cmbOnceAMPM.SelectedIndex    = GetAmPm( hour );
                    cmbWeeklyHour.SelectedIndex  = cmbOnceHour.SelectedIndex;
                    cmbWeeklyAMPM.SelectedIndex  = cmbOnceAMPM.SelectedIndex;
                    cmbMonthlyHour.SelectedIndex = cmbOnceHour.SelectedIndex;
                    cmbMonthlyAMPM.SelectedIndex = cmbOnceAMPM.SelectedIndex;

                }
                else
                {
                    // The 24-hour lists start at 0, so the hour is used directly as the index.
                    cmbOnceHour.SelectedIndex   = hour;
                    cmbWeeklyHour.SelectedIndex = hour;
                    cmbMonthlyHour.SelectedIndex = hour;
                }

                cmbOnceMin.SelectedIndex    = minute;
                cmbWeeklyMin.SelectedIndex  = minute;
                cmbMonthlyMin.SelectedIndex = minute;

                if( scheduleType == 1 )
                {

                    nDay    = day - 1;
                    nMonth  = month - 1;
                    nYear   = year - 0x7d7;

                    // Zero-based day and month and the year index, as FillAndSelectDay expects; a
                    // day past the month's end is clamped to its last day.
                    FillAndSelectDay( day - 1, month - 1, year - 0x7d7 );

                    cmbOnceMonth.SelectedIndex = nMonth;
                    cmbOnceYear.SelectedIndex  = nYear;

                    radOnce.Checked     = true;
                }
                else if( scheduleType == 2 )
                {
                    // Each set bit checks one weekday box; boxes whose bits are clear keep the
                    // unchecked state from ResetUI.
                    if( ( scheduleDays & 1  ) != 0 ) chkWeeklySun.Checked  = true;
                    if( ( scheduleDays & 2  ) != 0 ) chkWeeklyMon.Checked  = true;
                    if( ( scheduleDays & 4  ) != 0 ) chkWeeklyTue.Checked  = true;
                    if( ( scheduleDays & 8  ) != 0 ) chkWeeklyWed.Checked  = true;
                    if( ( scheduleDays & 16 ) != 0 ) chkWeeklyThu.Checked  = true;
                    if( ( scheduleDays & 32 ) != 0 ) chkWeeklyFri.Checked  = true;
                    if( ( scheduleDays & 64 ) != 0 ) chkWeeklySat.Checked  = true;

                    radDaily.Checked    = true;
                }
                else if( scheduleType == 3 )
                {
                    // The monthly day list always holds 31 entries, so day N is index N - 1.
                    cmbMonthlyDay.SelectedIndex = dayOfMonth - 1;
                    radMonthly.Checked = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds both day lists for a zero-based month and a year index (year minus 2007). The
        /// one-time list gets only the days in that month, while the monthly list always gets 1 to
        /// 31. Both lists then select the given day, clamped to the month's last day. Example: day
        /// index 30 in April (month 3) selects index 29, the 30th.
        /// </summary>
        private void FillAndSelectDay( int nDay, int nMonth, int nYear )
        {
            int nDaysInMonth;
            int nIter;
            int lastDayIndex;
            int nFullYear = nYear + 0x7d7;

            nDaysInMonth = 31;

            // February uses the Gregorian leap rule: 2008 gives 29 days, 2100 gives 28 and 2000
            // gives 29. Indices 3, 5, 8 and 10 are April, June, September and November.
            if(      nMonth == 1 ) nDaysInMonth = ( nFullYear % 4 == 0 && ( nFullYear % 100 != 0 || nFullYear % 400 == 0 ) ) ? 29 : 28;
            else if( nMonth == 3 ) nDaysInMonth = 30;
            else if( nMonth == 5 ) nDaysInMonth = 30;
            else if( nMonth == 8 ) nDaysInMonth = 30;
            else if( nMonth ==10 ) nDaysInMonth = 30;

            // Clearing first means repeated calls never append duplicate days.
            cmbOnceDay.Items.Clear();
            cmbMonthlyDay.Items.Clear();

            for( nIter = 1; nIter <= 31; nIter++ )
            {
                if( nIter <= nDaysInMonth ) cmbOnceDay.Items.Add(nIter.ToString());
                cmbMonthlyDay.Items.Add(nIter.ToString());
            }

            lastDayIndex = nDaysInMonth - 1;

            if( nDay <= lastDayIndex )
            {
                cmbOnceDay.SelectedIndex    = nDay;
                cmbMonthlyDay.SelectedIndex = nDay;
            }
            else
            {
                cmbOnceDay.SelectedIndex    = lastDayIndex;
                cmbMonthlyDay.SelectedIndex = lastDayIndex;
            }
        }

        /// <summary>
        /// Runs when the one-time month or year changes, so the day list matches the new month's
        /// length. FillAndSelectDay also resets the monthly day selection, so that selection is
        /// saved first and restored afterwards.
        /// </summary>
        private void cmbOnceDate_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            int nMonthlyDay = cmbMonthlyDay.SelectedIndex;

            FillAndSelectDay( cmbOnceDay.SelectedIndex, cmbOnceMonth.SelectedIndex, cmbOnceYear.SelectedIndex );

            cmbMonthlyDay.SelectedIndex = nMonthlyDay;
        }

        /// <summary>
        /// Converts a 12-hour value and an AM/PM index (0 for AM, 1 for PM) to 0 to 23. 12 AM gives
        /// 0, 12 PM gives 12, and 7 PM gives 19.
        /// </summary>
        private int Get24HourClock(int nHour, int nAmPm)
        {
            if( nHour == 12 )
            {
                return( ( nAmPm == 0 ) ? 0 : 12 );
            }
            else if( nAmPm == 0 )
            {
                return( nHour );
            }
            else
            {
                return( nHour + 12 );
            }
        }

        /// <summary>
        /// Hour 0 gives 12, hours 1 to 12 are unchanged, and 13 to 23 lose 12; for example, 13
        /// gives 1.
        /// </summary>
        private int Get12HourClock(int nHour)
        {
            if(      nHour == 0 )                   return( 12 );
            else if( nHour >= 1 && nHour <= 12 )    return( nHour );
            else                                    return( nHour - 12 );

        }

        /// <summary>
        /// Hours 0 to 11 give 0 (AM) and 12 to 23 give 1 (PM), matching the AM/PM list order
        /// Get24HourClock expects.
        /// </summary>
        private int GetAmPm(int nHour)
        {
            return( ( nHour <= 11 ) ? 0 : 1 );
        }

        #endregion

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            // The dialog closes only when the widgets produce a schedule; otherwise it stays open
            // with the error already shown.
            if( GetScheduleFromUI() ) 
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void radNoSchedule_CheckedChanged(object sender, System.EventArgs e)
        {
            // CheckedChanged fires both when a button is checked and when it is unchecked, so each
            // handler acts only on the checked state.
            if( radNoSchedule.Checked )
            {
                lblDescription.Text = "";

                pnlOnce.Visible         = false;
                pnlWeekly.Visible       = false;
                pnlMonthly.Visible      = false;
                pnlManual.Visible       = true;


            }
        }

        private void radOnce_CheckedChanged(object sender, System.EventArgs e)
        {
            if( radOnce.Checked )
            {
                // The AM/PM list is hidden when the hour list runs 0 to 23.
                if((CMainClass.GetInstance().nLangID & 0x00ff) != 0x09)
                {
                    cmbOnceAMPM.Hide();
                }

                lblDescription.Text = ResourceLoader.GetInstance().LoadString("CCSW0050");

                pnlManual.Visible       = false;
                pnlWeekly.Visible       = false;
                pnlMonthly.Visible      = false;
                
                // Keeps the description label above the panels in z-order once the selected panel
                // becomes visible.
                lblDescription.BringToFront();
                pnlOnce.Visible         = true;
            }
        }

        private void radDaily_CheckedChanged(object sender, System.EventArgs e)
        {
            if( radDaily.Checked )
            {
                if((CMainClass.GetInstance().nLangID & 0x00ff) != 0x09)
                {
                    cmbWeeklyAMPM.Hide();
                }

                lblDescription.Text = ResourceLoader.GetInstance().LoadString("CCSW0051");

                pnlOnce.Visible         = false;
                pnlManual.Visible       = false;
                pnlMonthly.Visible      = false;

                lblDescription.BringToFront();
                pnlWeekly.Visible       = true;
            }
        }

        private void radMonthly_CheckedChanged(object sender, System.EventArgs e)
        {
            if( radMonthly.Checked )
            {
                if((CMainClass.GetInstance().nLangID & 0x00ff) != 0x09)
                {
                        cmbMonthlyAMPM.Hide();
                }

                lblDescription.Text = ResourceLoader.GetInstance().LoadString("CCSW0052");

                pnlManual.Visible       = false;
                pnlOnce.Visible         = false;
                pnlWeekly.Visible       = false;

                lblDescription.BringToFront();
                pnlMonthly.Visible      = true;
            }
        }
     
        #endregion

        /// <summary>
        /// Drags the window while the left button is held. The window moves by the change in screen
        /// position since the last recorded point. Example: window at (100,100), last point
        /// (150,120), new point (160,125). The offsets are -50 and -20, so the window moves to
        /// (110,105).
        /// </summary>
        private void NewFolderName_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point point;
                Point screenPoint;
                Point curLoc;
                Point mouseDownLoc;

                int yOffset;
                int xOffset;

                point = new Point(e.X, e.Y);
                screenPoint = this.PointToScreen(point);
                // Skipping unchanged positions avoids moving the window again for events caused by
                // the move itself.
                if (m_mouseX != screenPoint.X || m_mouseY != screenPoint.Y)
                {
                    mouseDownLoc = this.DesktopLocation;
                    curLoc = this.DesktopLocation;

                    yOffset = mouseDownLoc.Y - m_mouseY;
                    xOffset = curLoc.X - m_mouseX;

                    Point loc = new Point(screenPoint.X + xOffset, screenPoint.Y + yOffset);
                    this.DesktopLocation = loc;

                    m_mouseX = screenPoint.X;
                    m_mouseY = screenPoint.Y;
                }

            }
        }

        /// <summary>
        /// Records where the drag starts, in screen coordinates, because the form moves under
        /// client coordinates during the drag.
        /// </summary>
        private void NewFolderName_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Point point;
                Point screenPoint;

                point = new Point(e.X, e.Y);
                screenPoint = this.PointToScreen(point);
                m_mouseX = screenPoint.X;
                m_mouseY = screenPoint.Y;
            }
        }

        /// <summary>
        /// When the grip flag is set, the resize ends by erasing the rubber-band frame and growing
        /// the form by the mouse's travel since m_mouseDownPoint. Otherwise only the drag state is
        /// cleared. The recorded points are zeroed in both cases.
        /// </summary>
        private void NewFolderName_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_mouseInGrip)
            {
                m_mouseDownInGrip = false;
                this.Capture = false;

                Size size;

                int hOffset;
                int wOffset;

                ControlPaint.DrawReversibleFrame(m_rubberBandBounds, Color.Gray, FrameStyle.Thick);

                wOffset = e.X - m_mouseDownPoint.X;
                hOffset = e.Y - m_mouseDownPoint.Y;

                size = new Size(this.Width + wOffset, this.Height + hOffset);

                this.Size = size;

                m_mouseDownPoint.X = 0;
                m_mouseDownPoint.Y = 0;
                m_mouseLastPoint.X = 0;
                m_mouseLastPoint.Y = 0;

            }
            else
            {
                m_mouseDown = false;

                m_mouseDownPoint.X = 0;
                m_mouseDownPoint.Y = 0;
                m_mouseLastPoint.X = 0;
                m_mouseLastPoint.Y = 0;
            }
        }

        private void NewFolderName_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Passes closing on to the base dialog's handler.
            this.BBDialog_FormClosing(sender, e);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Opens the scheduler help topic, with this dialog as its owner.
            CHelp help = new CHelp();
            help.ShowHelp(this, HELP_ENUM.HELP_SETTINGSSCH_WIZARD);
        }

    }
}
