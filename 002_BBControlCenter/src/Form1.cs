/*
 * Runs the main skinned window. When the control is created, it reads the command-line switches
 * into a start entry point and uses that, with nLangID and nAppLevel, to decide between blank or
 * plain button regions and between button or buttonless mode. It then lays out a background and
 * builds a ColorRegionTracker whose named regions carry the click, hover and tooltip handlers.
 * Each click launches a wizard through the shared PageManager with a fresh context, and
 * m_currentWizardID records which main button belongs to the open wizard. The wizard-host Notify
 * callbacks and OnContextChanged enable, disable and check region groups so the window mirrors
 * wizard state. The integer WizardEntryPoint property on WizardApp is shared state that
 * ParseCommandLine sets and later methods read and rewrite.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MelroTix;
using BBPages;
using GalmeNia;
using CyvaTix;
using System.Collections;

namespace BBControlCenter
{
	public partial class Form1 : Form, IWizardHost
	{
		/// <summary>
		/// Assigned only by InitializeColorRegionTracker, which DoLayout calls from
		/// OnCreateControl; the mouse, paint and Notify methods use it without a null check, so
		/// they expect that layout to have run.
		/// </summary>
		private ColorRegionTracker m_regionTracker = null;
		private PageManager m_pageManager = null;
		/// <summary>
		/// Last pointer position in screen coordinates. It is set on a left press outside any
		/// region and advanced after every drag step in OnMouseMove.
		/// </summary>
		private int m_mouseX;
		private int m_mouseY;
		/// <summary>
		/// Values 1 to 5 map to the backup, restore, add-set, edit-set and options regions in
		/// GetRegionNameFromWizardID; 0 and other values map to no region.
		/// </summary>
		private int m_currentWizardID;
		/// <summary>
		/// Entry point from the command line, where 0 means none; LaunchEntryPoint dispatches 1 to
		/// 8, and some handlers rewrite it, for example 7 becomes 3 and a non-backup launch resets
		/// it to 0.
		/// </summary>
		private int m_startupEntryPoint = 0;
		/// <summary>
		/// Set only by the /RescueTransfer switch; when true, the Help region is not added.
		/// </summary>
		private bool m_bRescueTransfer = false;
		/// <summary>
		/// True only from NotifyBackupRunning until NotifyBackupStarted or NotifyBackupComplete
		/// sets it back to false.
		/// </summary>
		private bool m_backupRunning = false;
		/// <summary>
		/// True when the low byte of nLangID is not 0x09; the blank region variants are then used
		/// and the captions come from translated strings shown in the labels.
		/// </summary>
		private bool m_blankButtons = false;
		/// <summary>
		/// True when nAppLevel has bit 2, 32 or 64 set, or when entry point 2, 3, 4 or 7 forces it.
		/// It selects the transfer region map and the buttonless background, and it leaves the
		/// MainButtons group unregistered, so MainButtons calls elsewhere check it first.
		/// </summary>
		private bool m_bButtonless = false;
		/// <summary>
		/// Resource names of the five main-button regions. The same strings are the keys for
		/// AddRegion, the handlers, SetRegionChecked and IsRegionEnabled, so they must be set
		/// before the tracker is built.
		/// </summary>
		private string m_backupRegionName;
		private string m_restoreRegionName;
		private string m_addBackupRegionName;
		private string m_editBackupRegionName;
		private string m_optionsRegionName;
		/// <summary>
		/// Caption labels placed over the blank buttons. Their mouse events forward to the tracker
		/// so that each one acts like the region beneath it.
		/// </summary>
		private Label lblBackup;
		private Label lblRestore;
		private Label lblAddBackup;
		private Label lblEditBackup;
		private Label lblOptions;
		/// <summary>
		/// Added to the form by DoLayout only while trial days remain.
		/// </summary>
		private Label lblTrialText;
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// The PageManager singleton is fetched before InitializeComponent. UserPaint,
		/// AllPaintingInWmPaint and OptimizedDoubleBuffer together make the form paint itself in
		/// one buffered WM_PAINT pass, so the background and the region states are drawn without a
		/// separate erase.
		/// </summary>
		public Form1()
		{
			m_pageManager = PageManager.GetInstance();
			InitializeComponent();
			
			SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);		
		}
		
		/// <summary>
		/// Turns registry error codes 2, 3 and 4 into localized messages that include the registry
		/// path, plus the value name for code 4. It shows the message with the CCER0001 caption,
		/// then calls Module1.exit(1).
		/// </summary>
		public virtual void  HandleError(stRegError reError)
		{
			ResourceLoader resLoader = ResourceLoader.GetInstance();
			string ermsg = null;
			
			switch (reError.nError)
			{
				
				case 2:  
					ermsg = System.String.Format(resLoader.LoadString("CCER0002"), reError.szRegPath);
					break;
				
				case 3: 
					ermsg = System.String.Format(resLoader.LoadString("CCER0003"), reError.szRegPath);
					break;
				
				case 4: 
					ermsg = System.String.Format(resLoader.LoadString("CCER0004"), reError.szRegPath, reError.szRegValue);
					break;
				}
			
			System.Windows.Forms.MessageBox.Show(ermsg, resLoader.LoadString("CCER0001"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
			Module1.exit(1);
		}
		
		/// <summary>
		/// The four ShowMessage overloads forward their arguments unchanged to the static
		/// MessagePage.ShowMessage of the same shape. The U1 attribute only affects marshaling when
		/// a caller comes through interop.
		/// </summary>
		public virtual void ShowMessage(string message, [MarshalAs(UnmanagedType.U1)] bool cancel, uint delay, int whichWizard)
		{
			BBPages.MessagePage.ShowMessage(message, cancel, delay, whichWizard);
		}
		
		public virtual void ShowMessage(string message, [MarshalAs(UnmanagedType.U1)] bool cancel, uint delay)
		{
			BBPages.MessagePage.ShowMessage(message, cancel, delay);
		}
		
		public virtual void ShowMessage(string message, int whichWizard)
		{
			BBPages.MessagePage.ShowMessage(message, whichWizard);
		}
		
		public virtual void ShowMessage(string message)
		{
			BBPages.MessagePage.ShowMessage(message);
		}
		
		public virtual void  SetTaskBarTitle(string sz)
		{
			// The form has no border, so this text appears only as the taskbar caption.
			Text = sz;
		}
		
		/// <summary>
		/// Disables the main buttons (when they exist), the window controls and the info buttons
		/// while a backup starts. NotifyBackupRunning re-enables the window controls, and
		/// NotifyBackupComplete re-enables the rest.
		/// </summary>
		public virtual void  NotifyBackupStarted()
		{
			if (!m_bButtonless)
				m_regionTracker.DisableGroup("MainButtons");
			m_regionTracker.DisableGroup("WindowControls");
			m_regionTracker.DisableGroup("InfoButtons");
			m_backupRunning = false;
		}
		
		public virtual void  NotifyBackupRunning()
		{
			// Runs only when buttons exist and wizard 1 is not already current. It unchecks
			// options and add-set, checks restore when started in mode 2 and backup otherwise,
			// then sets wizard 1 as current so a repeat call skips this block.
			if ((!m_bButtonless) && m_currentWizardID != 1)
			{
				m_regionTracker.SetRegionChecked(m_optionsRegionName, false);
				m_regionTracker.SetRegionChecked(m_addBackupRegionName, false);
				if (m_startupEntryPoint == 2)
				{
					m_regionTracker.SetRegionChecked(m_restoreRegionName, true);
				}
				else
				{
					m_regionTracker.SetRegionChecked(m_backupRegionName, true);
				}
				m_currentWizardID = 1;
			}
			
			// Window controls come back so the window can be minimized or closed while the backup
			// runs.
			m_regionTracker.EnableGroup("WindowControls");
			m_backupRunning = true;
		}
		
		public virtual void  NotifyBackupComplete()
		{
			// Re-enables the groups that NotifyBackupStarted disabled, except that the window
			// controls stay disabled when nAppLevel has bit 2 set.
			WizardApp wApp = WizardApp.GetApp();
			int entry = wApp.GetIntProperty("WizardEntryPoint");
			
			if (!m_bButtonless)
				m_regionTracker.EnableGroup("MainButtons");
			if ((CMainClass.GetInstance().nAppLevel & 2) != 0)
				m_regionTracker.DisableGroup("WindowControls");
			else
				m_regionTracker.EnableGroup("WindowControls");
			m_regionTracker.EnableGroup("InfoButtons");
			
			// Puts WizardEntryPoint back to the startup value when started in mode 3 or when a
			// wizard changed it during the run. It also unchecks the tracked button if the page
			// manager's current wizard no longer matches m_currentWizardID. Example: started with
			// /BackupWiz (1) and the property later set to 0; since 1 differs from 0, the property
			// is written back to 1.
			if ((m_startupEntryPoint == 3) || (m_startupEntryPoint != entry))
			{
				wApp.SetIntProperty("WizardEntryPoint", m_startupEntryPoint);				
				if (PageManager.GetCurrentWizardID() != m_currentWizardID)
				{
					UpdateRegionOnWizardEnd(m_currentWizardID);
				}
			}
			
			m_backupRunning = false;
		}
		
		public virtual void SimulateRegionRollover(string regionName, [MarshalAs(UnmanagedType.U1)] bool highlight)
		{
			// Also used by UpdateRegionOnWizardStart to clear a hover highlight before the button
			// is checked.
			m_regionTracker.SimulateRegionRollover(regionName, highlight);
		}
		
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Designer components are released only on an explicit Dispose; the finalizer path,
            // where disposing is false, touches no managed objects.
            if (disposing && (components != null)) 
            {
                components.Dispose();
            }
            base.Dispose(disposing);            
        }
        
		/// <summary>
		/// Performs all window setup, and the order matters. ParseCommandLine fixes the entry
		/// point; that, with nLangID and nAppLevel, fixes m_blankButtons and m_bButtonless; those
		/// choose the region names; and DoLayout then builds the tracker from those names.
		/// </summary>
		protected override void  OnCreateControl()
		{
			ResourceLoader resLoader = ResourceLoader.GetInstance();
			Text = resLoader.LoadString("BAPP0002");		
			// Passing false means /SettingsWiz yields 3 rather than 7, unless BackupTimePrompted
			// is already YES.
			int entryPoint = ParseCommandLine(false);
			CMainClass pMain = CMainClass.GetInstance();
			
			// Only the low byte of the language ID is compared. For example, 0x0409 has low byte
			// 0x09 and keeps the plain regions, while 0x0411 gets the blank regions with label
			// captions.
			if ((pMain.nLangID & 0x00ff) != 0x09)
				m_blankButtons = true;
			else
				m_blankButtons = false;
			
			// Any one of bits 2, 32 or 64 in nAppLevel is enough; for example, nAppLevel 0x40
			// alone makes the window buttonless.
			if (((pMain.nAppLevel & (32 | 2 | 64)) != 0))
				m_bButtonless = true;
			else
				m_bButtonless = false;				
			
			// Entry points 2, 3, 4 and 7 force buttonless mode whatever nAppLevel says; entry
			// points 0, 1, 5, 6 and 8 leave the result above unchanged.
			switch (entryPoint)
			{
				
				case 2: 
					m_bButtonless = true;
					break;
				
				case 3: 
					m_bButtonless = true;
					break;
				
				case 4: 
					m_bButtonless = true;
					break;
				
				case 7: 
					m_bButtonless = true;
					break;
			}
			
			if (m_blankButtons)
			{
				m_backupRegionName = "BounceBack.BBControlCenter.Region.Backup.Blank";
				m_restoreRegionName = "BounceBack.BBControlCenter.Region.Restore.Blank";
				m_addBackupRegionName = "BounceBack.BBControlCenter.Region.AddBackup.Blank";
				m_editBackupRegionName = "BounceBack.BBControlCenter.Region.EditBackup.Blank";
				m_optionsRegionName = "BounceBack.BBControlCenter.Region.Options.Blank";
				
				lblBackup.Text = resLoader.LoadString("MISC0034");
				lblRestore.Text = resLoader.LoadString("MISC0035");
				lblAddBackup.Text = resLoader.LoadString("MISC0057");
				lblEditBackup.Text = resLoader.LoadString("BUTN0042");
				lblOptions.Text = resLoader.LoadString("MISC0038");
			}
			else
			{
				m_backupRegionName = "BounceBack.BBControlCenter.Region.Backup";
				m_restoreRegionName = "BounceBack.BBControlCenter.Region.Restore";
				m_addBackupRegionName = "BounceBack.BBControlCenter.Region.AddBackup";
				m_editBackupRegionName = "BounceBack.BBControlCenter.Region.EditBackup";
				m_optionsRegionName = "BounceBack.BBControlCenter.Region.Options";
			}
			
			// Passing false skips AddControls, and DoLayout clears Controls first, so after
			// startup the trial label is the only child control that can be present.
			DoLayout(false);
			
			base.OnCreateControl();
		}
				
		protected override void  OnMouseDown(MouseEventArgs e)
		{
			//If a color region was not clicked, then maybe we are beginning
			//to drag the window
			bool wasRegionClicked = m_regionTracker.MouseDown(e.X, e.Y);
	
			// The tracker gets the press first; only a left press outside every region records the
			// screen anchor used for dragging.
			if ((!wasRegionClicked) && e.Button == MouseButtons.Left)
			{
				Point localPoint = new Point(e.X, e.Y);
				Point coordinates = PointToScreen(localPoint);
				
				m_mouseX = coordinates.X;
				m_mouseY = coordinates.Y;
			}
		}
		
		protected override void  OnMouseUp(MouseEventArgs e)
		{
			// Handle highlighting
			bool didRegionSelectionChange = m_regionTracker.MouseUp(e.X, e.Y);
		}
		
		/// <summary>
		/// When the tracker reports no highlight change and the left button is held, the window
		/// moves by the screen delta since the last anchor. Example: anchor (500,300), cursor now
		/// at (510,295), window at (100,100); the window moves to (110,95) and the anchor becomes
		/// (510,295).
		/// </summary>
		protected override void  OnMouseMove(MouseEventArgs e)
		{
			//Check for tips
			bool highlightChanged = m_regionTracker.MouseMove(e.X, e.Y);
			
			if (!highlightChanged)
			{
				if (e.Button == MouseButtons.Left)
				{
					Point local = new Point(e.X, e.Y);
					Point screen = PointToScreen(local);
					
					// Screen coordinates are compared because the client origin moves with the
					// window, so the same client point would not show the drag.
					if (m_mouseX != screen.X || m_mouseY != screen.Y)
					{
						Point pt = DesktopLocation;
						Point p = DesktopLocation;
						
						Point newLocation =	new Point(p.X + screen.X - m_mouseX, pt.Y + screen.Y - m_mouseY);
						DesktopLocation = newLocation;
						
						m_mouseX = screen.X;
						m_mouseY = screen.Y;
					}
					else
					{
						// An unchanged position returns early, without hiding the tip.
						return;
					}
				}
				
				// Reached on a plain hover that did not change a highlight, or after a drag step;
				// either way, any page tip is hidden.
				m_pageManager.HideTip();
			}
		}
		
		protected override void  OnMouseLeave(System.EventArgs e)
		{
			// Leaving the form ends tracking, so no region stays highlighted.
			m_regionTracker.StopTracking();
		}
		
		protected override void  OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// The base paints the background image first, and the tracker then draws the region
			// states over it.
			base.OnPaint(e);
			m_regionTracker.Paint(e );
		}
		
		/// <summary>
		/// Designer-generated setup: it wires each caption label's MouseEnter, MouseLeave and Click
		/// to the forwarders at the end of the class, and hooks FormClosing. The Controls.Add calls
		/// here last only until DoLayout clears Controls during creation.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.lblBackup = new System.Windows.Forms.Label();
			this.lblRestore = new System.Windows.Forms.Label();
			this.lblAddBackup = new System.Windows.Forms.Label();
			this.lblEditBackup = new System.Windows.Forms.Label();
			this.lblOptions = new System.Windows.Forms.Label();
			this.lblTrialText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblBackup
			// 
			resources.ApplyResources(this.lblBackup, "lblBackup");
			this.lblBackup.BackColor = System.Drawing.Color.Transparent;
			this.lblBackup.ForeColor = System.Drawing.Color.White;
			this.lblBackup.Name = "lblBackup";
			this.lblBackup.MouseLeave += new System.EventHandler(this.lblBackup_MouseLeave);
			this.lblBackup.Click += new System.EventHandler(this.lblBackup_Click);
			this.lblBackup.MouseEnter += new System.EventHandler(this.lblBackup_MouseEnter);
			// 
			// lblRestore
			// 
			resources.ApplyResources(this.lblRestore, "lblRestore");
			this.lblRestore.BackColor = System.Drawing.Color.Transparent;
			this.lblRestore.ForeColor = System.Drawing.Color.White;
			this.lblRestore.Name = "lblRestore";
			this.lblRestore.MouseLeave += new System.EventHandler(this.lblRestore_MouseLeave);
			this.lblRestore.Click += new System.EventHandler(this.lblRestore_Click);
			this.lblRestore.MouseEnter += new System.EventHandler(this.lblRestore_MouseEnter);
			// 
			// lblAddBackup
			// 
			resources.ApplyResources(this.lblAddBackup, "lblAddBackup");
			this.lblAddBackup.BackColor = System.Drawing.Color.Transparent;
			this.lblAddBackup.ForeColor = System.Drawing.Color.White;
			this.lblAddBackup.Name = "lblAddBackup";
			this.lblAddBackup.MouseLeave += new System.EventHandler(this.lblAddBackup_MouseLeave);
			this.lblAddBackup.Click += new System.EventHandler(this.lblAddBackup_Click);
			this.lblAddBackup.MouseEnter += new System.EventHandler(this.lblAddBackup_MouseEnter);
			// 
			// lblEditBackup
			// 
			resources.ApplyResources(this.lblEditBackup, "lblEditBackup");
			this.lblEditBackup.BackColor = System.Drawing.Color.Transparent;
			this.lblEditBackup.ForeColor = System.Drawing.Color.White;
			this.lblEditBackup.Name = "lblEditBackup";
			this.lblEditBackup.MouseLeave += new System.EventHandler(this.lblEditBackup_MouseLeave);
			this.lblEditBackup.Click += new System.EventHandler(this.lblEditBackup_Click);
			this.lblEditBackup.MouseEnter += new System.EventHandler(this.lblEditBackup_MouseEnter);
			// 
			// lblOptions
			// 
			resources.ApplyResources(this.lblOptions, "lblOptions");
			this.lblOptions.BackColor = System.Drawing.Color.Transparent;
			this.lblOptions.ForeColor = System.Drawing.Color.White;
			this.lblOptions.Name = "lblOptions";
			this.lblOptions.MouseLeave += new System.EventHandler(this.lblOptions_MouseLeave);
			this.lblOptions.Click += new System.EventHandler(this.lblOptions_Click);
			this.lblOptions.MouseEnter += new System.EventHandler(this.lblOptions_MouseEnter);
			// 
			// lblTrialText
			// 
			resources.ApplyResources(this.lblTrialText, "lblTrialText");
			this.lblTrialText.BackColor = System.Drawing.Color.Transparent;
			this.lblTrialText.ForeColor = System.Drawing.Color.White;
			this.lblTrialText.Name = "lblTrialText";
			// 
			// Form1
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.lblTrialText);
			this.Controls.Add(this.lblOptions);
			this.Controls.Add(this.lblEditBackup);
			this.Controls.Add(this.lblAddBackup);
			this.Controls.Add(this.lblRestore);
			this.Controls.Add(this.lblBackup);
			this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.ResumeLayout(false);
			
		}
		
		
		/// <summary>
		/// Takes the first switch that matches in this fixed order and stores the result in both
		/// m_startupEntryPoint and WizardApp's WizardEntryPoint. Matching is a plain substring
		/// search, so the order settles overlaps: /SettingsWizNoReg also matches /SettingsWiz, and
		/// a line with both /ExcludeFilter and /BackupWiz yields 8.
		/// </summary>
		private int ParseCommandLine([MarshalAs(UnmanagedType.U1)] bool silentInstall)
		{
			string clstr = WizardApp.GetApp().GetCommandLine();
				
			// Both values are reset first, so a line with no known switch gives 0 and a clear
			// rescue flag.
			m_startupEntryPoint = 0;
			m_bRescueTransfer = false;
			
			if (clstr.IndexOf("/ExcludeFilter") != -1) 
			{
                m_startupEntryPoint = 8;
	        }
	        else if (clstr.IndexOf("/BackupWiz") != -1) 
			{
				m_startupEntryPoint = 1;
			}
			else if (clstr.IndexOf("/USB-Reinstall") != -1)
			{
				m_startupEntryPoint = 2;
			}
			else if (clstr.IndexOf("/SettingsWiz") != -1)
			{
				CRegistryAccess ra = CRegistryAccess.GetInstance();
				
				// When BackupTimePrompted equals YES, the settings switch yields no entry point at
				// all; otherwise silent callers get 7 and interactive callers get 3.
				object val = ra.GetAppValue("", "BackupTimePrompted", false);
				if (val != null && val.Equals("YES"))
				{
					m_startupEntryPoint = 0;
				}
				else if (silentInstall)
				{
					m_startupEntryPoint = 7;
				}
				else
				{
					m_startupEntryPoint = 3;				
				}
			}
			else if (clstr.IndexOf("/SecurityWiz") != -1)
			{
				m_startupEntryPoint = 4;
			}
			else if (clstr.IndexOf("/RestartTransfer") != -1)
			{
				// Both transfer switches give 5; only the rescue switch also sets
				// m_bRescueTransfer.
				m_startupEntryPoint = 5;
			}
			else if (clstr.IndexOf("/RescueTransfer") != -1)
			{
				m_startupEntryPoint = 5;
				m_bRescueTransfer = true;
			}
			
			// FromOptionsPage is cleared on every parse, whatever switch was found.
			WizardApp.GetApp().SetIntProperty("FromOptionsPage", 0);
			WizardApp.GetApp().SetIntProperty("WizardEntryPoint", m_startupEntryPoint);
			
			return m_startupEntryPoint;
		}
		
		/// <summary>
		/// Sends an entry point to its wizard; 0 and unknown values do nothing. Modes 2 and 3 both
		/// go through MainRegister, which branches again on WizardEntryPoint.
		/// </summary>
		private void LaunchEntryPoint(int entryPoint)
		{
			switch (entryPoint)
			{			
				case 1:
				
					OnBackupButtonClicked();
					break;
				
				case 2:
					
					MainRegister();
					break;
					
				case 3:
				
					MainRegister();
					break;
					
				case 4:
				
					OnGlobalOptionsButtonClicked();
					break;
				
				case 5:
					
					// Mode 5 runs the backup directly only when nSetupStatus is 5. Otherwise it
					// falls back to mode 3 and writes 3 to WizardEntryPoint before MainRegister
					// reads it.
					if (CMainClass.GetInstance().nSetupStatus == 5)
					{
						BackupManager bm = BackupManager.GetInstance();
						bm.LaunchBackup();
					}
					else
					{
						entryPoint = 3;
						WizardApp.GetApp().SetIntProperty("WizardEntryPoint", entryPoint);
						MainRegister();
					}
					break;
					
				case 6:
					
					BackupManager.GetInstance().LaunchBackup();
					break;
				
				case 7:
					
					// Mode 7 becomes 3 in both the field and the property before the installation
					// setup launches, so later checks such as NotifyBackupComplete and
					// OnContextChanged see mode 3.
					m_startupEntryPoint = 3;
					WizardApp.GetApp().SetIntProperty("WizardEntryPoint", m_startupEntryPoint);
					InstallationContext pIContext = InstallationContext.GetCurrentAs();
					pIContext.LaunchInstallationSetup();
					break;
				
				case 8:
					
					// LaunchBackup is called again for as long as it returns true; the loop ends
					// at the first false.
					while (BackupManager.GetInstance().LaunchBackup())
						;
					break;
				
				default: 
					 break;
				}
		}
		
		/// <summary>
		/// Builds a new tracker over the chosen region map and registers regions by group, followed
		/// by click handlers, tooltips and hover handlers. The group names matter: EnableGroup and
		/// DisableGroup elsewhere act on MainButtons, WindowControls and InfoButtons.
		/// </summary>
		private void InitializeColorRegionTracker()
		{
			ColorRegionTracker.RegionEventHandler handler;
			
			CMainClass pMain = CMainClass.GetInstance();
			
			ResourceLoader resLoader = ResourceLoader.GetInstance();

			bool skipRegister = false;
			CRegistryAccess ra = CRegistryAccess.GetInstance();
			string key = "Settings\\Setup";				
			// When ShowRegisterPage equals NO, the Register region is left out; any other value,
			// or a missing one, keeps it.
			object val = ra.GetAppValue(key, "ShowRegisterPage", false);
			if (val != null && val.Equals("NO"))
			{
				skipRegister = true;
			}
			else
			{
				skipRegister = false;
			}
			
			string regionMapName;
			
			if (m_bButtonless)
			{
				regionMapName = "BounceBack.BBControlCenter.Form.Main.RegionMap.Transfer";
			}
			else
			{
				regionMapName = "BounceBack.BBControlCenter.Form.Main.RegionMap";
			}
				
			// Each call makes a fresh tracker, so the regions and handlers from any earlier layout
			// are not carried over.
			m_regionTracker = new ColorRegionTracker(this, regionMapName);
			
			ColorRegionTracker.RegionStyle toggleButton = ColorRegionTracker.RegionStyle.PushButton;
			
			// Window Controls
			m_regionTracker.AddRegion("WindowControls", "BounceBack.BBControlCenter.Region.Minimize", toggleButton);
			m_regionTracker.AddRegion("WindowControls", "BounceBack.BBControlCenter.Region.Close", toggleButton);
			
			handler =  new ColorRegionTracker.RegionEventHandler(OnMinimizeButtonClicked);
			m_regionTracker.AddClickHandler("BounceBack.BBControlCenter.Region.Minimize", handler);
			handler =  new ColorRegionTracker.RegionEventHandler(OnCloseButtonClicked);
			m_regionTracker.AddClickHandler("BounceBack.BBControlCenter.Region.Close", handler);
			
			// Info Buttons
			if (m_startupEntryPoint != 4 && !m_bRescueTransfer)
				m_regionTracker.AddRegion("Info", "BounceBack.BBControlCenter.Region.Help", toggleButton, m_bButtonless);
			// Register appears only with buttons shown, with ShowRegisterPage not set to NO, and
			// with nLangID other than 1031.
			if (!m_bButtonless && !skipRegister && pMain.nLangID != 1031)
				m_regionTracker.AddRegion("InfoButtons", "BounceBack.BBControlCenter.Region.Register", toggleButton, m_bButtonless);
			m_regionTracker.AddRegion("InfoButtons", "BounceBack.BBControlCenter.Region.About", toggleButton, m_bButtonless);
			// Lock appears only when nAppLevel has bit 4096 set and the entry point is not 4. Its
			// click opens the same wizard as OnGlobalOptionsButtonClicked.
			if ((pMain.nAppLevel & 4096) != 0 && m_startupEntryPoint != 4)
			{				
				m_regionTracker.AddRegion("InfoButtons", "BounceBack.BBControlCenter.Region.Lock", toggleButton, m_bButtonless);
			}
			
			handler =  new ColorRegionTracker.RegionEventHandler(OnHelpButtonClicked);
			m_regionTracker.AddClickHandler("BounceBack.BBControlCenter.Region.Help", handler);
			if (!m_bButtonless)
			{
				handler =  new ColorRegionTracker.RegionEventHandler(OnRegisterButtonClicked);
				m_regionTracker.AddClickHandler("BounceBack.BBControlCenter.Region.Register", handler);
			}
			handler =  new ColorRegionTracker.RegionEventHandler(OnAboutButtonClicked);
			m_regionTracker.AddClickHandler("BounceBack.BBControlCenter.Region.About", handler);
            if ((pMain.nAppLevel & 4096) != 0)
			{
				handler =  new ColorRegionTracker.RegionEventHandler(OnGlobalOptionsButtonClicked);
				m_regionTracker.AddClickHandler("BounceBack.BBControlCenter.Region.Lock", handler);
			}
			
			m_regionTracker.SetRegionToolTip("BounceBack.BBControlCenter.Region.Help", resLoader.LoadString("CCTT0015"));
			if (!m_bButtonless)
			{
				m_regionTracker.SetRegionToolTip("BounceBack.BBControlCenter.Region.Register", resLoader.LoadString("CCTT0016"));
			}
			m_regionTracker.SetRegionToolTip("BounceBack.BBControlCenter.Region.About", resLoader.LoadString("CCTT0017"));
			if ((pMain.nAppLevel & 4096) != 0)
			{
				m_regionTracker.SetRegionToolTip("BounceBack.BBControlCenter.Region.Lock", resLoader.LoadString("DUPB0003"));
			}

			// Misc
			m_regionTracker.AddRegion("Misc", "BounceBack.BBControlCenter.Region.URL", toggleButton, m_bButtonless);
			handler =  new ColorRegionTracker.RegionEventHandler(OnURLRegionClicked);
			m_regionTracker.AddClickHandler("BounceBack.BBControlCenter.Region.URL", handler);
			
			// The five main regions are registered only when buttons are shown, which matches the
			// m_bButtonless guards on MainButtons calls elsewhere.
			if (!m_bButtonless)
			{
				// Main Buttons
				ColorRegionTracker.RegionStyle radioButton = ColorRegionTracker.RegionStyle.CheckBox;
				m_regionTracker.AddRegion("MainButtons", m_backupRegionName, radioButton);
				m_regionTracker.AddRegion("MainButtons", m_restoreRegionName, radioButton);
				m_regionTracker.AddRegion("MainButtons", m_addBackupRegionName, radioButton);
				m_regionTracker.AddRegion("MainButtons", m_editBackupRegionName, radioButton);
				m_regionTracker.AddRegion("MainButtons", m_optionsRegionName, radioButton);
				m_regionTracker.SetGroupStyle("MainButtons", ColorRegionTracker.GroupStyle.Radio, true);
				
				handler =  new ColorRegionTracker.RegionEventHandler(OnBackupButtonClicked);
				m_regionTracker.AddClickHandler(m_backupRegionName, handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnRestoreButtonClicked);
				m_regionTracker.AddClickHandler(m_restoreRegionName, handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnSecurityButtonClicked);
				// The add-set region's click goes to OnSecurityButtonClicked, which starts the
				// add-set wizard with ID 3.
				m_regionTracker.AddClickHandler(m_addBackupRegionName, handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnSettingsButtonClicked);
				m_regionTracker.AddClickHandler(m_editBackupRegionName, handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnOptionsButtonClicked);
				m_regionTracker.AddClickHandler(m_optionsRegionName, handler);
				
				handler =  new ColorRegionTracker.RegionEventHandler(OnBackupButtonHover);
				m_regionTracker.AddHoverHandler(m_backupRegionName, handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnRestoreButtonHover);
				m_regionTracker.AddHoverHandler(m_restoreRegionName, handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnAddBackupSetHover);
				m_regionTracker.AddHoverHandler(m_addBackupRegionName, handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnSettingsButtonHover);
				m_regionTracker.AddHoverHandler(m_editBackupRegionName, handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnOptionsButtonHover);
				m_regionTracker.AddHoverHandler(m_optionsRegionName, handler);
				// The About, Help and Register hover handlers are also added only in button mode,
				// so a buttonless window shows no tips for them.
				handler =  new ColorRegionTracker.RegionEventHandler(OnInfoHover);
				m_regionTracker.AddHoverHandler("BounceBack.BBControlCenter.Region.About", handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnHelpHover);
				m_regionTracker.AddHoverHandler("BounceBack.BBControlCenter.Region.Help", handler);
				handler =  new ColorRegionTracker.RegionEventHandler(OnRegisterHover);
				m_regionTracker.AddHoverHandler("BounceBack.BBControlCenter.Region.Register", handler);
				if ((pMain.nAppLevel & 4096) != 0)
				{
					handler =  new ColorRegionTracker.RegionEventHandler(OnSecurityButtonHover);
					m_regionTracker.AddHoverHandler("BounceBack.BBControlCenter.Region.Lock", handler);
				}
			}
		}
		
		/// <summary>
		/// Launches the backup wizard as ID 1 and resets the entry point to 0 unless the window
		/// started in backup mode. Cursor.Current shows the wait cursor only until the message loop
		/// next sets the cursor.
		/// </summary>
		private void OnBackupButtonClicked()
		{
		    System.Windows.Forms.Cursor oldCursor = this.Cursor;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			
			if (m_startupEntryPoint != 1)
			{
				m_startupEntryPoint = 0;
				WizardApp.GetApp().SetIntProperty("WizardEntryPoint", m_startupEntryPoint);
			}
			
			m_currentWizardID = 1;
			
		    m_pageManager.RewindStack("SetsEditor");
		    
			WizardPage launchPage = m_pageManager.GetPageNamed("BackupLaunch");
			
			WizardContext context = new BackupContext();
			m_pageManager.LaunchWizard(launchPage, context);
			
			// The launch page is skipped when exactly one backup set exists and CompareList is
			// false, or when the window started with /BackupWiz. For example, two sets and no
			// switch leave the page showing.
			if ((CMainClass.GetInstance().pBackup.BackupSetCount == 1 && !CMainClass.GetInstance().CompareList) 
					|| (m_startupEntryPoint == 1))
			{
				BackupLaunch backupPage = (BackupLaunch) m_pageManager.GetPageNamed("BackupLaunch");
				backupPage.SkipPage();
			}
		}
		
		/// <summary>
		/// Launches the restore wizard as ID 2, starting at RestorePage with a new RestoreContext.
		/// </summary>
		private void OnRestoreButtonClicked()
		{
		    System.Windows.Forms.Cursor oldCursor = this.Cursor;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			
			m_currentWizardID = 2;

			m_pageManager.RewindStack("SetsEditor");
		    
			WizardPage launchPage = m_pageManager.GetPageNamed("RestorePage");
			
			WizardContext context = new RestoreContext();
			m_pageManager.LaunchWizard(launchPage, context);
		}

		/// <summary>
		/// Starts the add-set wizard as ID 3. A new SetContext set to ADD with skill level NEW
		/// opens at MessagePage, and CreateBackupSet runs after LaunchWizard returns.
		/// </summary>
		private void OnSecurityButtonClicked()
		{
		    System.Windows.Forms.Cursor oldCursor = this.Cursor;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			
			m_currentWizardID = 3;

			m_pageManager.RewindStack("SetsEditor");
		    
			WizardPage messagePage = m_pageManager.GetPageNamed("MessagePage");

		    SetContext setContext = new SetContext();
		    setContext.ConfigureContext(SetContext.ActivityEnum.kCreating, SetContext.SkillLevelEnum.kNovice);
			m_pageManager.LaunchWizard(messagePage, setContext);
			setContext.CreateBackupSet();
		}
		
		/// <summary>
		/// Starts the edit-set wizard as ID 4, with a SetContext set to CHANGE opening at HomePage.
		/// </summary>
		private void OnSettingsButtonClicked()
		{
		    System.Windows.Forms.Cursor oldCursor = this.Cursor;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			
			m_currentWizardID = 4;

			m_pageManager.RewindStack("SetsEditor");
			
			WizardPage homePage = m_pageManager.GetPageNamed("HomePage");
			
		    SetContext setContext = new SetContext();
		    setContext.ConfigureContext(SetContext.ActivityEnum.kEditing);
			m_pageManager.LaunchWizard(homePage, setContext);
		}
		
		/// <summary>
		/// Starts the options wizard as ID 5; OnScaleChanged also calls it to reopen options after
		/// a relayout.
		/// </summary>
		private void OnOptionsButtonClicked()
		{
		    System.Windows.Forms.Cursor oldCursor = this.Cursor;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			
			m_currentWizardID = 5;

			m_pageManager.RewindStack("SetsEditor");
			
			WizardPage options1Page = m_pageManager.GetPageNamed("OptionsPage1");
			
			WizardContext context = new OptionsContext();
			m_pageManager.LaunchWizard(options1Page, context);
		}
		
		private void OnMinimizeButtonClicked()
		{
			MainMinimize();
		}
		
		private void OnCloseButtonClicked()
		{
			// FormClosing fades the window out.
			Close();
		}
		
		private void OnHelpButtonClicked()
		{
			MainHelp();
		}
		
		private void OnRegisterButtonClicked()
		{
			// Unchecks the open wizard's main button before Register starts its own setup;
			// m_currentWizardID keeps its value.
			string wizardRegion = GetRegionNameFromWizardID(m_currentWizardID);
			if (wizardRegion != null)
			{
				m_regionTracker.SetRegionChecked(wizardRegion, false);
			}
	
			MainRegister();
		}
			
		private void OnAboutButtonClicked()
		{
			MainAbout();
		}			
			
		/// <summary>
		/// Without nAppLevel bit 4096, the entry point becomes 4. m_currentWizardID is not changed
		/// here, and the launcher page is told to open SecurityDeviceList under a new
		/// SecurityContext.
		/// </summary>
		private void OnGlobalOptionsButtonClicked()
		{
			if ((CMainClass.GetInstance().nAppLevel & 4096) == 0)
			{
				m_startupEntryPoint = 4;
			}
			
			m_pageManager.RewindStack("SetsEditor");
			
			WizardPage launchPage = m_pageManager.GetPageNamed("DeviceListLauncher");
		
			((DeviceListLauncher)launchPage).PageToLaunch = "SecurityDeviceList";
			
			WizardContext context = new SecurityContext();
			m_pageManager.LaunchWizard(launchPage, context);
		}
		
		private void OnURLRegionClicked()
		{
			MainWebSite();
		}		
		
		private void ShowToolTip(String toolTip)
		{
			// Tips show only when no wizard is active (current ID -1) and the entry point is not
			// 6. The argument is a key such as BackupTip, passed on to PageManager.ShowTip.
			if (PageManager.GetCurrentWizardID() == -1 && m_startupEntryPoint != 6)
			{
				m_pageManager.ShowTip(toolTip);
			}
		}
		
		private void OnBackupButtonHover()
		{
			ShowToolTip("BackupTip");
		}
		
		private void OnRestoreButtonHover()
		{
			ShowToolTip("RestoreTip");
		}
		
		private void OnSecurityButtonHover()
		{
			ShowToolTip("SecurityTip");
		}
		
		private void OnSettingsButtonHover()
		{
			ShowToolTip("SettingsTip");
		}
		
		private void OnOptionsButtonHover()
		{
			ShowToolTip("OptionsTip");
		}
		
		private void OnAddBackupSetHover()
		{
			ShowToolTip("AddSetTip");
		}

		private void OnInfoHover()
		{
			ShowToolTip("InfoTip");
		}
		
		private void OnHelpHover()
		{
			ShowToolTip("HelpTip");
		}		
		
		private void OnRegisterHover()
		{
			ShowToolTip("RegisterTip");
		}
		
		/// <summary>
		/// Routes a wizard change to the start, end or switch update, where -1 means no wizard: old
		/// -1 is a start and new -1 is an end. Nothing changes while WizardEntryPoint is 3.
		/// Example: (-1, 2) checks and disables the restore region.
		/// </summary>
		private void OnContextChanged(int oldID, int newID)
		{
			int entryPoint = WizardApp.GetApp().GetIntProperty("WizardEntryPoint");
			
			if (entryPoint != 3)
			{
				if (newID == -1)
				{
					UpdateRegionOnWizardEnd(oldID);
				}
				else if (oldID == -1)
				{
					UpdateRegionOnWizardStart(newID);
				}
				else
				{
					UpdateRegionOnWizardChange(oldID, newID);
				}
			}		   
		}
		
		/// <summary>
		/// Clears any hover highlight, checks the wizard's button and disables it while the wizard
		/// is open. IDs with no region, such as 0 or anything above 5, change nothing.
		/// </summary>
		private void UpdateRegionOnWizardStart(int wizardID)
		{
			string wizardRegion = GetRegionNameFromWizardID(wizardID);
			if (wizardRegion != null)
			{
				SimulateRegionRollover(wizardRegion, false);
				m_regionTracker.SetRegionChecked(wizardRegion, true);
				m_regionTracker.DisableRegion(wizardRegion);	
			}
		}
		
		/// <summary>
		/// Unchecks the ended wizard's button and re-enables the whole MainButtons group, which
		/// undoes the disable done at start.
		/// </summary>
		private void UpdateRegionOnWizardEnd(int wizardID)
		{
			string wizardRegion = GetRegionNameFromWizardID(wizardID);
			if (wizardRegion != null)
			{
				m_regionTracker.SetRegionChecked(wizardRegion, false);
	
				m_regionTracker.EnableGroup("MainButtons");
			}
		}
		
		/// <summary>
		/// Re-enables the old wizard's button and disables the new one; either step is skipped when
		/// its ID has no region.
		/// </summary>
		private void UpdateRegionOnWizardChange(int oldID, int newID)
		{
			string wizardRegion = GetRegionNameFromWizardID(oldID);
			if (wizardRegion != null)
			{
				m_regionTracker.EnableRegion(wizardRegion);
			}
			
			wizardRegion = GetRegionNameFromWizardID(newID);
			if (wizardRegion != null)
			{
				m_regionTracker.DisableRegion(wizardRegion);
			}
		}

		/// <summary>
		/// Only IDs 1 to 5 map to regions; any other ID returns null, which every caller treats as
		/// no button.
		/// </summary>
		private string GetRegionNameFromWizardID(int wizardID)
		{
			string regionName = null;
			
			switch(wizardID)
			{
				case 1:
					regionName = m_backupRegionName;
					break;
				case 2:
					regionName = m_restoreRegionName;
					break;
				case 3:
					regionName = m_addBackupRegionName;
					break;
				case 4:
					regionName = m_editBackupRegionName;
					break;
				case 5:
					regionName = m_optionsRegionName;
					break;
			}
			
			return regionName;
		}
		
		/// <summary>
		/// Clips the window to a rounded rectangle covering its full width and height, with the
		/// given corner radius, using the path from GetRoundedRect.
		/// </summary>
		private void RoundMainWindowCorners(float radius)
		{
			GraphicsPath path = new GraphicsPath();
			RectangleF r = new RectangleF(
											new Point(0, 0),		
											new Size(Width, Height));
			path = CUtil.GetInstance().GetRoundedRect(r, radius);
			Region = new Region(path);
		}
		
		private void MainAbout()
		{
			// Shown modally, so the main window waits until the dialog closes.
			About about = new MelroTix.About();
			about.ShowDialog();
		}
		
		private void MainMinimize()
		{
			WindowState = FormWindowState.Minimized;
		}
		
		private void MainHelp()
		{
			// The help file at its contents.
			CHelp help = new CHelp();
			help.ShowHelp(this, HELP_ENUM.MODULE_HELP_ID);
		}
		
		/// <summary>
		/// Picks one of three setup paths from nAppLevel, the language ID and the WizardEntryPoint
		/// read at call time. A trial, or a language low byte of 0x11 without the transfer bit,
		/// runs the installation setup directly. The transfer bit or mode 2 opens the device list
		/// in a TransferContext. Every other case starts the installation wizard, at RegisterPage
		/// or at the device list when registration is skipped.
		/// </summary>
		private void MainRegister()
		{
			CMainClass pMain = CMainClass.GetInstance();
			bool transfer = ((pMain.nAppLevel & 2) != 0);
			bool isTrial = ((pMain.nAppLevel & 16384) != 0);
			bool isJapanese = ((pMain.nLangID & 0x00ff) == 0x11);
			int entryPoint = WizardApp.GetApp().GetIntProperty("WizardEntryPoint");
									
			WizardPage launchPage = null;
			InstallationContext context = null;
		
			bool skipRegister = false;
			CRegistryAccess ra = CRegistryAccess.GetInstance();
			string key = "Settings\\Setup";				
			object val = ra.GetAppValue(key, "ShowRegisterPage", false);
			if (val != null && val.Equals("NO"))
			{
				skipRegister = true;
			}
			else
			{
				skipRegister = false;
			}
			
			// In mode 2 the groups are locked only when main buttons exist.
			if (entryPoint == 2 && !m_bButtonless)
			{
				m_regionTracker.DisableGroup("MainButtons");
				m_regionTracker.DisableGroup("WindowControls");
				m_regionTracker.DisableGroup("InfoButtons");
			}
			
			if (isTrial || (isJapanese && !transfer))
			{
				// This will be a JAPANESE INSTALL on the retail side
				// And it will be ENGLISH INSTALL with Trial.

				Invalidate(true);
				Application.DoEvents();

				InstallationContext pContext = new InstallationContext();
				pContext.LaunchInstallationSetup();											
			}
			else if (transfer || entryPoint == 2)
			{
				// Which device?

			    launchPage = m_pageManager.GetPageNamed("DeviceListLauncher");
	
				((DeviceListLauncher)launchPage).PageToLaunch = "DeviceList";
				
				WizardContext transferContext = new TransferContext();
				m_pageManager.LaunchWizard(launchPage, transferContext);
			}
			else
			{
				if (entryPoint == 3)
				{
					// Mode 3 locks the groups; NotifyBackupComplete re-enables them later.
					if (!m_bButtonless)
						m_regionTracker.DisableGroup("MainButtons");
					m_regionTracker.DisableGroup("WindowControls");
					m_regionTracker.DisableGroup("InfoButtons");
				}
				
				context = new InstallationContext();
				// The raw Environment.CommandLine is searched here, not WizardApp's copy. IndexOf
				// greater than 0 requires the switch not to sit at position 0, which is where the
				// program path begins.
				if (Environment.CommandLine.IndexOf("/SettingsWizNoReg") > 0 || skipRegister)
				{
					launchPage = m_pageManager.GetPageNamed("DeviceListLauncher");	// Straight to device list
					((DeviceListLauncher)launchPage).PageToLaunch = "DeviceList";
					m_pageManager.LaunchWizard(launchPage, context);
				}
				else
				{
					m_pageManager.LaunchWizard("RegisterPage", context);
				}
			}
		}
		
		/// <summary>
		/// Reads the address from an untranslated string resource and first tries to open it with a
		/// named browser executable. If that Start throws, it opens the address through the shell's
		/// default handler. When Start returns true it blocks the UI thread until that process
		/// exits; when the shell reuses an existing process, Start returns false and nothing is
		/// waited on.
		/// </summary>
		private void MainWebSite()
		{
			Process process = null;
			
			ResourceLoader rl = ResourceLoader.GetInstance();
			string site = rl.LoadUntranslatedString("BAPP0009");
			try
			{	
				System.Diagnostics.Process.Start("IExplore.exe", site);
			}
			catch (System.Exception)
			{
				//If IE was not found, use the default browser.
				process = new System.Diagnostics.Process();
				process.StartInfo.UseShellExecute = true;
				process.StartInfo.FileName = site;
				if (process.Start())
				{
					process.WaitForExit();
					process.Close();
				}
			}
		}		

		/// <summary>
		/// Runs once the window is laid out (OnCreateControl): the captions of blank buttons, the
		/// wizard-change updates, SetsEditor as the page shown when no wizard runs, then (once the window
		/// shows) the entry point that the command line chose.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			if (m_blankButtons)
				AddControls();
			m_pageManager.ContextChangedEventDelegates += new PageManager.ContextChangedEventDelegate(OnContextChanged);
			m_pageManager.SetDefaultPage("SetsEditor");
			m_pageManager.PushPage("SetsEditor");
			// once the window shows, so that a wizard that the entry point starts runs in it
			BeginInvoke(new MethodInvoker(delegate { LaunchEntryPoint(m_startupEntryPoint); }));
		}

		private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			WizardPage pPage = null;
			IEnumerator enumerator = null;
			
			// Before the window fades out, the controls on the top wizard page are hidden, so only
			// the window background fades.
			if ((pPage = m_pageManager.Compat_GetTopPage()) != null)
			{
				enumerator = pPage.Controls.GetEnumerator();
				while (enumerator.MoveNext())
				{
					Control ctl = (Control) enumerator.Current;
					ctl.Hide();
				}
			}
			
			Fader fader = new Fader(this);
			fader.FadeOutBlocking();
			
			// In mode 2, message 0x8002 with wParam 1 goes to another window found by its
			// localized title. Only a positive handle value is used.
			if (m_startupEntryPoint == 2)
			{
				ResourceLoader resLoader = ResourceLoader.GetInstance();
				string s = resLoader.LoadString("BDTR0001");
				
				int hWndOther = Module1.FindWindow(null, s);
				if (hWndOther > 0)
				{
					IntPtr hWnd = new IntPtr(hWndOther);
					IntPtr wParam = new IntPtr(1);
					IntPtr lParam = new IntPtr(0);
					
					Module1.SendMessage(hWnd, 0x8002, wParam, lParam);
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the whole window. It clears all child controls and picks the background bitmap:
		/// the transfer bit first, then buttonless, then normal. It then takes the window shape and
		/// size from that bitmap, builds a new tracker, adds labels if asked, shows the trial
		/// label, and centers the window on the primary screen.
		/// </summary>
		private void DoLayout([MarshalAs(UnmanagedType.U1)] bool addLabels)
		{
			this.Controls.Clear();
			
			ResourceLoader resMan = ResourceLoader.GetInstance();
			CMainClass pMain = CMainClass.GetInstance();
			
			string trialStr;
			
			if ((pMain.nAppLevel & 2) != 0)
			{
				BackgroundImage = resMan.LoadBitmap("BounceBack.BBControlCenter.Form.Main.Background.Transfer");
			}
			else if (m_bButtonless)
			{
				BackgroundImage = resMan.LoadBitmap("BounceBack.BBControlCenter.Form.Main.Background.Buttonless");
			}
			else
			{
				BackgroundImage = resMan.LoadBitmap("BounceBack.BBControlCenter.Form.Main.Background");
			}				
			
			// A missing background is fatal here, because both the window shape and its size come
			// from it.
			if (BackgroundImage == null)
				throw new ResourceMissingException("Couldn't find the control center main background image");
							
			Region = ResourceLoader.AlphaBitmapToRegion(BackgroundImage, (byte)200, false);
			// The size comes from the bitmap, so region-map coordinates line up with the image
			// drawn as the background.
			this.Width = BackgroundImage.Width;
			this.Height = BackgroundImage.Height;

			InitializeColorRegionTracker();

			if (addLabels)
				AddControls();
			
			// The trial label is added only while days remain. Its text comes from Activation, its
			// position depends on whether mode 3 is active, and its size is the scaled value from
			// "364, 20".
			if (pMain.TrialDaysRemaining > 0)
			{
				Activation pAct = new Activation();
				trialStr = pAct.SetApplicationLicenseWindow(-1, pMain.TrialDaysRemaining);
				lblTrialText.Text = trialStr;
				
				int entryPoint = WizardApp.GetApp().GetIntProperty("WizardEntryPoint");
				if (entryPoint == 3)
				{
					lblTrialText.Location = resMan.ScalePoint(resMan.LoadPoint("BounceBack.BBControlCenter.Region.Trial.Install"));
				}
				else
				{
					lblTrialText.Location = resMan.ScalePoint(resMan.LoadPoint("BounceBack.BBControlCenter.Region.Trial"));
				}
				lblTrialText.Size = resMan.ScaleSize(resMan.SizeFromInfo("364, 20"));
				this.Controls.Add(lblTrialText);
			}

			// Centering uses the working-area size but not its origin. For example, a 1920×1040
			// area and a 600×400 window give (660, 320).
			Screen screen = Screen.PrimaryScreen;
			Point p = new Point();
			p.X = screen.WorkingArea.Size.Width / 2 - Size.Width / 2;
			p.Y = screen.WorkingArea.Size.Height / 2 - Size.Height / 2;
			
			this.Location = p;
		}

		/// <summary>
		/// Fades out and drops the cached pages, then relays out, adding labels when in
		/// blank-button mode. It makes SetsEditor the default page, reopens the options wizard and
		/// fades back in.
		/// </summary>
		public void OnScaleChanged()
		{
			Fader fader = new Fader(this);
			fader.FadeOutBlocking();

			m_pageManager.ClearCachedPages();
			DoLayout(m_blankButtons);

			m_pageManager.SetDefaultPage("SetsEditor");
			OnOptionsButtonClicked();
			
			fader.FadeIn();			
		}
		
		/// <summary>
		/// Styles and places each caption label from resources: font size, text alignment, a shared
		/// fore color, and a scaled location and size. It then adds the labels to the form and
		/// repaints.
		/// </summary>
		private void AddControls()
		{			
			ResourceLoader rl = ResourceLoader.GetInstance();
			
			ResourceManager rm = new ResourceManager(this.GetType());

			lblBackup.Font = rl.GetButtonFontWithPointSize(lblBackup, rl.LoadFloat("BounceBack.BBControlCenter.Region.Backup.Blank.Font.Size"));
			lblBackup.TextAlign = rl.LoadTextAlign("BounceBack.BBControlCenter.Region.Backup.Blank.TextAlign");
			Color newColor = rl.LoadColor("BounceBack.BBBackup.Form.Main.Buttons.Blank.ForeColor");
			lblBackup.ForeColor = newColor;
			lblBackup.Location = rl.ScalePoint(rl.LoadPoint("BounceBack.BBControlCenter.Region.Backup.Blank.Text"));
			// The size is scaled by turning it into a Point, passing it through ScalePoint, and
			// building a Size back from the result.
			lblBackup.Size = new Size(rl.ScalePoint(new Point(rl.LoadSize("BounceBack.BBControlCenter.Region.Backup.Blank.Text"))));
			
			lblRestore.Font = rl.GetButtonFontWithPointSize(lblRestore, rl.LoadFloat("BounceBack.BBControlCenter.Region.Restore.Blank.Font.Size"));
			lblRestore.TextAlign = rl.LoadTextAlign("BounceBack.BBControlCenter.Region.Restore.Blank.TextAlign");
			newColor = rl.LoadColor("BounceBack.BBBackup.Form.Main.Buttons.Blank.ForeColor");
			lblRestore.ForeColor = newColor;
			lblRestore.Location = rl.ScalePoint(rl.LoadPoint("BounceBack.BBControlCenter.Region.Restore.Blank.Text"));
			lblRestore.Size = new Size(rl.ScalePoint(new Point(rl.LoadSize("BounceBack.BBControlCenter.Region.Restore.Blank.Text"))));
			
			lblAddBackup.Font = rl.GetButtonFontWithPointSize(lblAddBackup, rl.LoadFloat("BounceBack.BBControlCenter.Region.AddBackup.Blank.Font.Size"));
			lblAddBackup.TextAlign = rl.LoadTextAlign("BounceBack.BBControlCenter.Region.AddBackup.Blank.TextAlign");
			newColor = rl.LoadColor("BounceBack.BBBackup.Form.Main.Buttons.Blank.ForeColor");
			lblAddBackup.ForeColor = newColor;
			lblAddBackup.Location = rl.ScalePoint(rl.LoadPoint("BounceBack.BBControlCenter.Region.AddBackup.Blank.Text"));
			lblAddBackup.Size = new Size(rl.ScalePoint(new Point(rl.LoadSize("BounceBack.BBControlCenter.Region.AddBackup.Blank.Text"))));
			
			lblEditBackup.Font = rl.GetButtonFontWithPointSize(lblEditBackup, rl.LoadFloat("BounceBack.BBControlCenter.Region.EditBackup.Blank.Font.Size"));
			lblEditBackup.TextAlign = rl.LoadTextAlign("BounceBack.BBControlCenter.Region.EditBackup.Blank.TextAlign");
			newColor = rl.LoadColor("BounceBack.BBBackup.Form.Main.Buttons.Blank.ForeColor");
			lblEditBackup.ForeColor = newColor;
			lblEditBackup.Location = rl.ScalePoint(rl.LoadPoint("BounceBack.BBControlCenter.Region.EditBackup.Blank.Text"));
			lblEditBackup.Size = new Size(rl.ScalePoint(new Point(rl.LoadSize("BounceBack.BBControlCenter.Region.EditBackup.Blank.Text"))));

			lblOptions.Font = rl.GetButtonFontWithPointSize(lblOptions, rl.LoadFloat("BounceBack.BBControlCenter.Region.Options.Blank.Font.Size"));
			lblOptions.TextAlign = rl.LoadTextAlign("BounceBack.BBControlCenter.Region.Options.Blank.TextAlign");
			newColor = rl.LoadColor("BounceBack.BBBackup.Form.Main.Buttons.Blank.ForeColor");
			lblOptions.ForeColor = newColor;
			lblOptions.Location = rl.ScalePoint(rl.LoadPoint("BounceBack.BBControlCenter.Region.Options.Blank.Text"));
			lblOptions.Size = new Size(rl.ScalePoint(new Point(rl.LoadSize("BounceBack.BBControlCenter.Region.Options.Blank.Text"))));
			
			Controls.Add(lblBackup);			
			Controls.Add(lblRestore);
			Controls.Add(lblAddBackup);			
			Controls.Add(lblEditBackup);
			Controls.Add(lblOptions);
						
			Invalidate();
		}

		private void lblBackup_MouseEnter(object sender, System.EventArgs e)
		{
			// The label sits over its region, so entering or leaving it simulates the rollover the
			// region would show under the pointer.
			m_regionTracker.SimulateRegionRollover(m_backupRegionName, true);
		}

		private void lblBackup_MouseLeave(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_backupRegionName, false);
		}

		private void lblBackup_Click(object sender, System.EventArgs e)
		{
			// A label click launches only when the region beneath is enabled, so it follows the
			// same disabling the tracker applies while a wizard or backup runs.
			if (m_regionTracker.IsRegionEnabled(m_backupRegionName))
				OnBackupButtonClicked();
		}

		private void lblRestore_MouseEnter(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_restoreRegionName, true);
		}

		private void lblRestore_MouseLeave(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_restoreRegionName, false);
		}

		private void lblRestore_Click(object sender, System.EventArgs e)
		{
			if (m_regionTracker.IsRegionEnabled(m_restoreRegionName))
				OnRestoreButtonClicked();
		}

		private void lblAddBackup_MouseEnter(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_addBackupRegionName, true);
		}

		private void lblAddBackup_MouseLeave(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_addBackupRegionName, false);
		}

		private void lblAddBackup_Click(object sender, System.EventArgs e)
		{
			// The add-set label calls OnSecurityButtonClicked, the same handler as its region.
			if (m_regionTracker.IsRegionEnabled(m_addBackupRegionName))
				OnSecurityButtonClicked();
		}

		private void lblEditBackup_MouseEnter(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_editBackupRegionName, true);
		}

		private void lblEditBackup_MouseLeave(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_editBackupRegionName, false);
		}

		private void lblEditBackup_Click(object sender, System.EventArgs e)
		{
			if (m_regionTracker.IsRegionEnabled(m_editBackupRegionName))
				OnSettingsButtonClicked();
		}

		private void lblOptions_MouseEnter(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_optionsRegionName, true);
		}

		private void lblOptions_MouseLeave(object sender, System.EventArgs e)
		{
			m_regionTracker.SimulateRegionRollover(m_optionsRegionName, false);
		}

		private void lblOptions_Click(object sender, System.EventArgs e)
		{
			// The options label follows the same enabled check as its region before opening the
			// options wizard.
			if (m_regionTracker.IsRegionEnabled(m_optionsRegionName))
				OnOptionsButtonClicked();
		}
	}
}
