/*
 * Shows a draggable settings window that reads the current continuous-backup and registry-backup
 * choices from OemSettings on Load, lets the user change them, and on FormClosed writes them back
 * and sends commands to the launcher window. The constructor checks a process count and a license
 * before it initializes the resource runtime, which Load then uses for every caption. Registry
 * backup hours are stored in OemSettings as 0–23 and are mapped to and from combo box indexes, in
 * 12-hour or 24-hour form depending on MilitaryTime.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

using GalmeNia;
using BBScanless;
using RuntimeEnvironment = GalmeNia.RuntimeEnvironment;

//-------------------------------------------------------------------------------
namespace Taldaren.BounceBack
{
public class OemUtil : Form
{
	/// <summary>
	/// Command IDs go in the wParam of a WM_COMMAND message sent to the launcher window when the
	/// form closes.
	/// </summary>
	private const int	WM_COMMAND = 0x0111;
	private const int	ID_OEM_ENABLECDP = 0x8017;
	private const int	ID_OEM_SUSPENDCDP = 0x8018;
	private const int	IDM_BACKGROUNDBU = 0x9fa2;

	/// <summary>
	/// Screen position of the last left-button mouse event, used to work out how far a drag has
	/// moved.
	/// </summary>
	private int			m_mouseX;
	private int			m_mouseY;
	private OemSettings	m_oemSettings;
	private ResourceLoader m_resLoader;

	/// <summary>
	/// Required designer variable.
	/// </summary>
	private IContainer components = null;
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.Label lblCdpMinute;
	private System.Windows.Forms.ComboBox cboCdpInterval;
	private System.Windows.Forms.Label lblCdp;
	private System.Windows.Forms.RadioButton radSuspendCDP;
	private System.Windows.Forms.RadioButton radEnableCDP;
	private System.Windows.Forms.Label lblDivider;
	private System.Windows.Forms.ComboBox cboAMPM;
	private System.Windows.Forms.ComboBox cboRegHour;
	private System.Windows.Forms.Label lblRegHour;
	private System.Windows.Forms.Label lblCaption;

	/// <summary>
	/// Used to find the running launcher by its window class name; a zero handle means it was not
	/// found.
	/// </summary>
	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
	
	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	static extern IntPtr SendMessage(IntPtr handle, int message, int wparam, int lparam); 

	/// <summary>
	/// The exit checks come before RuntimeEnvironment.Initialize, and that call must come before
	/// ResourceLoader.GetInstance, whose loader Load uses for every string.
	/// </summary>
	public OemUtil()
	{
		Process[] procs;
		procs = Process.GetProcessesByName("BootDirector");
		// Exits at once if more than one BootDirector process is running.
		if (procs.Length > 1) Environment.Exit(0);

		ExtractAccess eAccess = new ExtractAccess();
		if (eAccess.ScanlessLicense(true) == -1) Environment.Exit(0);
		
		//initialize GalmeNia
		RuntimeEnvironment.Initialize(this, null, "BounceBack", "TALDAREN", 
		                              "Skins", "BounceBack", "BootDirector");
		//get instance of ResourceLoader
		m_resLoader = ResourceLoader.GetInstance();

		//initialize controls
		InitializeComponent();
	}

	private void OemUtil_Load(object sender, EventArgs e)
	{
		// Settings are created here rather than in the constructor, and SetRegistryBackupUI and
		// the close handler both rely on this instance.
		m_oemSettings = new OemSettings();
		//position this form on desktop
		System.Drawing.Rectangle workArea = Screen.GetWorkingArea(this.DesktopBounds);
		// Places the form in the bottom-right corner of the working area, one pixel in from the
		// margins.
		Point desktopLoc = new Point(workArea.Width - this.Width - this.Margin.Left - 1,
		                             workArea.Height - this.Height - this.Margin.Top - 1);
		this.Location = desktopLoc;

		//set string resources
		this.Text = m_resLoader.LoadString("BDTR0001");
		lblCaption.Text = m_resLoader.LoadString("DUPB0107");
		lblRegHour.Text = m_resLoader.LoadString("CCOW0016"); //[CCOW0016]Registry Backup Time:
		lblCdp.Text = m_resLoader.LoadString("DUPB0403");
		lblCdpMinute.Text = m_resLoader.LoadString("DUPB0404");
		radEnableCDP.Text = m_resLoader.LoadString("DUPB0105");
		radSuspendCDP.Text = m_resLoader.LoadString("DUPB0106");

		//for this language, change font for window caption
		if((m_resLoader.GetLangID() & 0x000f) == 0x000a) 
			lblCaption.Font = new Font("Tahoma", 7, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Point);

		//populate combobox with interval values in minutes
		int i;
		// Values 1..60 are added in order, so index i holds value i+1; the close handler relies on
		// this when it saves SelectedIndex + 1.
		for(i=1; i <= 60; i++)
		{
			cboCdpInterval.Items.Add(i);
		}

		//default to selected interval value
		cboCdpInterval.Text = m_oemSettings.CdpInterval.ToString();
		
		//check cdp status
		if (m_oemSettings.CdpEnabled)
			radEnableCDP.Checked = true;
		else
			radSuspendCDP.Checked = true;

		SetRegistryBackupUI();
	}

	/// <summary>
	/// Stores the press point in screen coordinates so that MouseMove can move the form by the
	/// difference.
	/// </summary>
	private void OemUtil_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			Point thispoint = this.PointToScreen(new Point(e.X, e.Y));
			m_mouseX = thispoint.X;
			m_mouseY = thispoint.Y;
		}
	}
	
	private void OemUtil_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			Point thispoint = this.PointToScreen(new Point(e.X, e.Y));
			if (m_mouseX!=thispoint.X || m_mouseY!=thispoint.Y)
			{
				// Moves the form by the cursor's offset; for example, a press at (100,200)
				// followed by a move to (110,195) shifts the form 10 right and 5 up.
				this.DesktopLocation = new Point(
					this.DesktopLocation.X + (thispoint.X - m_mouseX), 
					this.DesktopLocation.Y + (thispoint.Y - m_mouseY));
				
				m_mouseX = thispoint.X;
				m_mouseY = thispoint.Y;
			}
		}
	}

	private void radEnableCDP_CheckedChanged(object sender, EventArgs e)
	{
		// The checked button is disabled so it cannot be clicked again, and the other one stays
		// enabled for switching.
		radEnableCDP.Enabled = !radEnableCDP.Checked;
		radSuspendCDP.Enabled = radEnableCDP.Checked;
	}

	private void radSuspendCDP_CheckedChanged(object sender, EventArgs e)
	{
		radSuspendCDP.Enabled = !radSuspendCDP.Checked;
		radEnableCDP.Enabled = radSuspendCDP.Checked;
	}


	/// <summary>
	/// Maps the stored 0–23 hour to a combo index: in 12-hour mode index 0 shows "1" and index 11
	/// shows "12", so 15 becomes PM index 2 ("3"), 12 becomes PM index 11, and 0 becomes AM index
	/// 11.
	/// </summary>
	private void SetRegistryBackupUI()
	{
		int regHour = 0;
		int startMilHour;
		int endMilHour;

		cboRegHour.Items.Clear();
		cboAMPM.Items.Clear();

		// prep combo boxes for either military or standard time
		if (!m_oemSettings.MilitaryTime)
		{
			startMilHour = 1;
			endMilHour = 12;
			cboAMPM.Visible = true;
			cboAMPM.Items.Add("AM");
		    cboAMPM.Items.Add("PM");

			if (m_oemSettings.RegistryBackupTime > 11)
			{
				cboAMPM.SelectedIndex = 1;
				regHour = (m_oemSettings.RegistryBackupTime == 12 ? 11 : m_oemSettings.RegistryBackupTime - 13);
			}
			else
			{
				cboAMPM.SelectedIndex = 0;
				regHour = (m_oemSettings.RegistryBackupTime == 0 ? 11 : m_oemSettings.RegistryBackupTime - 1);
			}
		}
		else
		{
			// In 24-hour mode the item list is 0..23, so the index equals the hour.
			startMilHour = 0;
			endMilHour = 23;
			regHour = m_oemSettings.RegistryBackupTime;
			cboAMPM.Visible = false;
		}

		// render combobox items
		for (int i = startMilHour; i <= endMilHour; i++)
			cboRegHour.Items.Add(i.ToString());

		// set cbo selection
		cboRegHour.SelectedIndex = regHour;
	}

	/// <summary>
	/// Reverses SetRegistryBackupUI: PM index 2 gives 15, PM index 11 gives 12, and AM index 11
	/// gives 0. An index of -1 is returned unchanged.
	/// </summary>
	private int GetRegistryBackupTimeFromUI()
	{
		int hour = cboRegHour.SelectedIndex;
		
		if (hour >= 0 && !m_oemSettings.MilitaryTime)
		{
			if (cboAMPM.SelectedIndex == 0) //AM hour
			{
				hour = (hour == 11 ? 0 : hour + 1);
			}
			else //PM hour
			{
				hour = (hour == 11 ? 12 : hour + 13);
			}
		}

		return hour;
	}

	private void OemUtil_Close(object sender, FormClosedEventArgs e)
	{
		// Settings are assigned before any message is sent, so the launcher is only told after the
		// new values are in place.
		m_oemSettings.CdpInterval = (cboCdpInterval.SelectedIndex + 1);
		if (cboRegHour.SelectedIndex >= 0) m_oemSettings.RegistryBackupTime = GetRegistryBackupTimeFromUI();

		IntPtr hwnd = FindWindow("LauncherClass", null);

		//go through this block if there is a change in enable/suspend CDP
		if(((m_oemSettings.CdpEnabled) && (!radEnableCDP.Checked))
			|| ((!m_oemSettings.CdpEnabled) && (radEnableCDP.Checked)))
		{
			// The enable/suspend command is sent only when the checked state differs from the
			// stored one.
			m_oemSettings.CdpEnabled = radEnableCDP.Checked;
			//send a command to Launcher if running
			if (hwnd != IntPtr.Zero)
			{
				if(radEnableCDP.Checked)
					SendMessage(hwnd, WM_COMMAND, ID_OEM_ENABLECDP, 0);
				else
					SendMessage(hwnd, WM_COMMAND, ID_OEM_SUSPENDCDP, 0);
			}
		}
		//BackgroundBackup now comprises both (CDP and RegistryBackup)
		if (hwnd != IntPtr.Zero)
			SendMessage(hwnd, WM_COMMAND, IDM_BACKGROUNDBU, 0);
	}


	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OemUtil));
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblDivider = new System.Windows.Forms.Label();
			this.cboAMPM = new System.Windows.Forms.ComboBox();
			this.cboRegHour = new System.Windows.Forms.ComboBox();
			this.lblRegHour = new System.Windows.Forms.Label();
			this.radSuspendCDP = new System.Windows.Forms.RadioButton();
			this.radEnableCDP = new System.Windows.Forms.RadioButton();
			this.lblCdpMinute = new System.Windows.Forms.Label();
			this.cboCdpInterval = new System.Windows.Forms.ComboBox();
			this.lblCdp = new System.Windows.Forms.Label();
			this.lblCaption = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.AccessibleDescription = null;
			this.panel1.AccessibleName = null;
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.BackgroundImage = null;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.lblDivider);
			this.panel1.Controls.Add(this.cboAMPM);
			this.panel1.Controls.Add(this.cboRegHour);
			this.panel1.Controls.Add(this.lblRegHour);
			this.panel1.Controls.Add(this.radSuspendCDP);
			this.panel1.Controls.Add(this.radEnableCDP);
			this.panel1.Controls.Add(this.lblCdpMinute);
			this.panel1.Controls.Add(this.cboCdpInterval);
			this.panel1.Controls.Add(this.lblCdp);
			this.panel1.Font = null;
			this.panel1.Name = "panel1";
			// 
			// lblDivider
			// 
			this.lblDivider.AccessibleDescription = null;
			this.lblDivider.AccessibleName = null;
			resources.ApplyResources(this.lblDivider, "lblDivider");
			this.lblDivider.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblDivider.Font = null;
			this.lblDivider.Name = "lblDivider";
			// 
			// cboAMPM
			// 
			this.cboAMPM.AccessibleDescription = null;
			this.cboAMPM.AccessibleName = null;
			resources.ApplyResources(this.cboAMPM, "cboAMPM");
			this.cboAMPM.BackgroundImage = null;
			this.cboAMPM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboAMPM.Font = null;
			this.cboAMPM.FormattingEnabled = true;
			this.cboAMPM.Name = "cboAMPM";
			// 
			// cboRegHour
			// 
			this.cboRegHour.AccessibleDescription = null;
			this.cboRegHour.AccessibleName = null;
			resources.ApplyResources(this.cboRegHour, "cboRegHour");
			this.cboRegHour.BackgroundImage = null;
			this.cboRegHour.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboRegHour.Font = null;
			this.cboRegHour.FormattingEnabled = true;
			this.cboRegHour.Name = "cboRegHour";
			// 
			// lblRegHour
			// 
			this.lblRegHour.AccessibleDescription = null;
			this.lblRegHour.AccessibleName = null;
			resources.ApplyResources(this.lblRegHour, "lblRegHour");
			this.lblRegHour.Font = null;
			this.lblRegHour.Name = "lblRegHour";
			// 
			// radSuspendCDP
			// 
			this.radSuspendCDP.AccessibleDescription = null;
			this.radSuspendCDP.AccessibleName = null;
			resources.ApplyResources(this.radSuspendCDP, "radSuspendCDP");
			this.radSuspendCDP.BackgroundImage = null;
			this.radSuspendCDP.Font = null;
			this.radSuspendCDP.Name = "radSuspendCDP";
			this.radSuspendCDP.TabStop = true;
			this.radSuspendCDP.UseVisualStyleBackColor = true;
			this.radSuspendCDP.CheckedChanged += new System.EventHandler(this.radSuspendCDP_CheckedChanged);
			// 
			// radEnableCDP
			// 
			this.radEnableCDP.AccessibleDescription = null;
			this.radEnableCDP.AccessibleName = null;
			resources.ApplyResources(this.radEnableCDP, "radEnableCDP");
			this.radEnableCDP.BackgroundImage = null;
			this.radEnableCDP.Font = null;
			this.radEnableCDP.Name = "radEnableCDP";
			this.radEnableCDP.TabStop = true;
			this.radEnableCDP.UseVisualStyleBackColor = true;
			this.radEnableCDP.CheckedChanged += new System.EventHandler(this.radEnableCDP_CheckedChanged);
			// 
			// lblCdpMinute
			// 
			this.lblCdpMinute.AccessibleDescription = null;
			this.lblCdpMinute.AccessibleName = null;
			resources.ApplyResources(this.lblCdpMinute, "lblCdpMinute");
			this.lblCdpMinute.Font = null;
			this.lblCdpMinute.Name = "lblCdpMinute";
			// 
			// cboCdpInterval
			// 
			this.cboCdpInterval.AccessibleDescription = null;
			this.cboCdpInterval.AccessibleName = null;
			resources.ApplyResources(this.cboCdpInterval, "cboCdpInterval");
			this.cboCdpInterval.BackgroundImage = null;
			this.cboCdpInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboCdpInterval.Font = null;
			this.cboCdpInterval.FormattingEnabled = true;
			this.cboCdpInterval.Name = "cboCdpInterval";
			// 
			// lblCdp
			// 
			this.lblCdp.AccessibleDescription = null;
			this.lblCdp.AccessibleName = null;
			resources.ApplyResources(this.lblCdp, "lblCdp");
			this.lblCdp.Font = null;
			this.lblCdp.Name = "lblCdp";
			// 
			// lblCaption
			// 
			this.lblCaption.AccessibleDescription = null;
			this.lblCaption.AccessibleName = null;
			resources.ApplyResources(this.lblCaption, "lblCaption");
			this.lblCaption.Name = "lblCaption";
			// 
			// OemUtil
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.BackgroundImage = null;
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.panel1);
			this.DoubleBuffered = true;
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OemUtil";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TransparencyKey = System.Drawing.Color.DarkSlateGray;
			this.Load += new System.EventHandler(this.OemUtil_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OemUtil_Close);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OemUtil_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OemUtil_MouseMove);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

	}
}
}
