/*
 * Ends a backup run and drives a borderless results window whose buttons are labels. CloseBackup
 * marks finished sets as scanned, counts each run, flushes registered set data, finalizes the
 * shared static log, clears the registry launch marker and notifies a launcher when auto-launched.
 * Label buttons keep their state in ForeColor and Image, so lbtnSetState and lbtnGetState must
 * agree on those values; MouseDown shows the pressed image and MouseUp dispatches by the label's
 * text. The static fields bsl, m_pEngine, m_log and prg are shared with the thread entry points
 * and with CBackupProcessBB, which forwards engine callbacks to prg.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TALDARENWinApp;
using GalmeNia;

namespace BBBackup
{
	/// <summary>
	/// Progress form, includes OneButton form callback.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		// Control state values
		private const int eNull = 0;
		/// <summary>
		/// State values are never stored; lbtnGetState recovers them from a label's ForeColor and
		/// Image, and eNull (0) means neither matched.
		/// </summary>
		private const int eNormal = 1;
		private const int eDisabled = 2;
		private const int eClicked = 3;

		// Button types
		private const int eOK = 1;
		/// <summary>
		/// Button types are the key for lbtnGetText, lbtnGetType and lbtnClick; passing eNull as a
		/// type to lbtnShow leaves the label's text unchanged.
		/// </summary>
		private const int eViewLog = 2;

		private static bool noUI;

		/// <summary>
		/// ExitApplication passes this to Module1.im only when the current device reports
		/// bOneButtonDevice nonzero.
		/// </summary>
		public unsafe MelroTix.CBBOptions* umnDevList;

		/// <summary>
		/// Static so the thread entry points and CloseBackup share one list; it must be assigned
		/// before either thread starts or CloseBackup runs.
		/// </summary>
		public static MelroTix.CBackupList bsl;
		private static MelroTix.CBBEngine m_pEngine;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Shared with RunBackupThread and closed by CloseBackup through FinalizeLog.
		/// </summary>
		static MelroTix.CLog m_log;

		/// <summary>
		/// Progress control class
		/// </summary>
		public static ProgressDisplay prg;

		private GalmeNia.CErrors err;

		public MelroTix.CUtil util;
		/// <summary>
		/// When true, CloseBackup reports completion to the launching program through
		/// util.NotifyLauncher(1).
		/// </summary>
		public bool m_bAutoLaunch;



		/// <summary>
		/// Get instance pointer for this class.  Can't use GetInstance() method, it's already taken.
		/// </summary>
		public static Form1 GetAddress()
		{
			// Returns whichever instance ran the constructor last, or null before any Form1 is
			// constructed.
			return m_CProg;
		}



		/// <summary>
		/// Instance pointer.
		/// </summary>
		public static Form1 m_CProg = null;

		/// <summary>
		/// The base button positions are unscaled here; AdjustControlsLayout overwrites these
		/// static fields with scaled values.
		/// </summary>
		static Form1()
		{
			pntLowerLeft = new Point(120, 268);
			pntLowerCenter = new Point(197, 268);
			pntLowerRight = new Point(273, 268);

			// These two colors also serve as state markers, so a button's ForeColor must stay one
			// of them for lbtnGetState to read its state back.
			colorNormal = Color.Black;
			colorDisabled = Color.Gray;

			noUI = false;
		}


		/// <summary>
		/// Stores itself in m_CProg before InitializeComponent, so GetAddress returns this form
		/// from construction on.
		/// </summary>
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			m_CProg = this;					// init static self

			InitializeComponent();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.lblResultsStatus = new System.Windows.Forms.Label();
            this.lblBackupRate = new System.Windows.Forms.Label();
            this.lblElapsedTime = new System.Windows.Forms.Label();
            this.lblFoldersUpdated = new System.Windows.Forms.Label();
            this.lblBytesUpdated = new System.Windows.Forms.Label();
            this.lblFilesUpdated = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lbtnNormal = new System.Windows.Forms.Label();
            this.lbtnOK = new System.Windows.Forms.Label();
            this.lbtnViewLog = new System.Windows.Forms.Label();
            this.lbtnClck = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblOpenFiles = new System.Windows.Forms.Label();
            this.lblProgressTitle = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblResultsStatus
            // 
            this.lblResultsStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblResultsStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblResultsStatus, "lblResultsStatus");
            this.lblResultsStatus.ForeColor = System.Drawing.Color.Black;
            this.lblResultsStatus.Name = "lblResultsStatus";
            // 
            // lblBackupRate
            // 
            this.lblBackupRate.BackColor = System.Drawing.Color.Transparent;
            this.lblBackupRate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblBackupRate, "lblBackupRate");
            this.lblBackupRate.ForeColor = System.Drawing.Color.Black;
            this.lblBackupRate.Name = "lblBackupRate";
            // 
            // lblElapsedTime
            // 
            this.lblElapsedTime.BackColor = System.Drawing.Color.Transparent;
            this.lblElapsedTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblElapsedTime, "lblElapsedTime");
            this.lblElapsedTime.ForeColor = System.Drawing.Color.Black;
            this.lblElapsedTime.Name = "lblElapsedTime";
            // 
            // lblFoldersUpdated
            // 
            this.lblFoldersUpdated.BackColor = System.Drawing.Color.Transparent;
            this.lblFoldersUpdated.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblFoldersUpdated, "lblFoldersUpdated");
            this.lblFoldersUpdated.ForeColor = System.Drawing.Color.Black;
            this.lblFoldersUpdated.Name = "lblFoldersUpdated";
            // 
            // lblBytesUpdated
            // 
            this.lblBytesUpdated.BackColor = System.Drawing.Color.Transparent;
            this.lblBytesUpdated.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblBytesUpdated, "lblBytesUpdated");
            this.lblBytesUpdated.ForeColor = System.Drawing.Color.Black;
            this.lblBytesUpdated.Name = "lblBytesUpdated";
            // 
            // lblFilesUpdated
            // 
            this.lblFilesUpdated.BackColor = System.Drawing.Color.Transparent;
            this.lblFilesUpdated.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblFilesUpdated, "lblFilesUpdated");
            this.lblFilesUpdated.ForeColor = System.Drawing.Color.Black;
            this.lblFilesUpdated.Name = "lblFilesUpdated";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.Navy;
            this.label2.Name = "label2";
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label3, "label3");
            this.label3.ForeColor = System.Drawing.Color.Navy;
            this.label3.Name = "label3";
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.Navy;
            this.label4.Name = "label4";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label5, "label5");
            this.label5.ForeColor = System.Drawing.Color.Navy;
            this.label5.Name = "label5";
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label6, "label6");
            this.label6.ForeColor = System.Drawing.Color.Navy;
            this.label6.Name = "label6";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.Navy;
            this.label1.Name = "label1";
            // 
            // lbtnNormal
            // 
            this.lbtnNormal.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lbtnNormal, "lbtnNormal");
            this.lbtnNormal.Name = "lbtnNormal";
            // 
            // lbtnOK
            // 
            this.lbtnOK.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lbtnOK, "lbtnOK");
            this.lbtnOK.Name = "lbtnOK";
            this.lbtnOK.Click += new System.EventHandler(this.lbtnOK_Click);
            this.lbtnOK.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseDown);
            this.lbtnOK.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseUp);
            // 
            // lbtnViewLog
            // 
            this.lbtnViewLog.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lbtnViewLog, "lbtnViewLog");
            this.lbtnViewLog.Name = "lbtnViewLog";
            this.lbtnViewLog.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseDown);
            this.lbtnViewLog.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbtn_MouseUp);
            // 
            // lbtnClck
            // 
            this.lbtnClck.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lbtnClck, "lbtnClck");
            this.lbtnClck.Name = "lbtnClck";
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label7, "label7");
            this.label7.ForeColor = System.Drawing.Color.Navy;
            this.label7.Name = "label7";
            // 
            // lblOpenFiles
            // 
            this.lblOpenFiles.BackColor = System.Drawing.Color.Transparent;
            this.lblOpenFiles.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.lblOpenFiles, "lblOpenFiles");
            this.lblOpenFiles.ForeColor = System.Drawing.Color.Black;
            this.lblOpenFiles.Name = "lblOpenFiles";
            // 
            // lblProgressTitle
            // 
            this.lblProgressTitle.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblProgressTitle, "lblProgressTitle");
            this.lblProgressTitle.ForeColor = System.Drawing.Color.White;
            this.lblProgressTitle.Name = "lblProgressTitle";
            // 
            // lblCaption
            // 
            this.lblCaption.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblCaption, "lblCaption");
            this.lblCaption.ForeColor = System.Drawing.Color.Navy;
            this.lblCaption.Name = "lblCaption";
            // 
            // Form1
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.lblProgressTitle);
            this.Controls.Add(this.lblOpenFiles);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.lblResultsStatus);
            this.Controls.Add(this.lblBackupRate);
            this.Controls.Add(this.lblElapsedTime);
            this.Controls.Add(this.lblFoldersUpdated);
            this.Controls.Add(this.lblBytesUpdated);
            this.Controls.Add(this.lblFilesUpdated);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lbtnNormal);
            this.Controls.Add(this.lbtnClck);
            this.Controls.Add(this.lbtnViewLog);
            this.Controls.Add(this.lbtnOK);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseMove);
            this.ResumeLayout(false);

		}
		#endregion



		/// <summary>
		/// CloseBackup - close the backup down
		/// </summary>
		private void CloseBackup(ProgressDisplay prg, bool bScannedBackupComplete)
		{
			int nCount;
			MelroTix.CMainClass pMain;
			MelroTix.CBackupSet pBS;

			GalmeNia.CRegistryAccess pReg;
			GalmeNia.stRegError errFlush = null;
			int nValue;
			object oValue = null;
			string sValue = null;
			GalmeNia.stRegError errClose = null;

			// Steps run in a fixed order: count and mark sets, call Module1.ju, flush registered
			// sets, finalize the log, remove the launch marker, notify the launcher, then close
			// the progress dialog; a registry error outside the flush goes to the outer catch and
			// skips every later step.
			try
			{
				// If we were scanning, mark set as being scanned
				pMain = MelroTix.CMainClass.GetInstance();
				pReg = GalmeNia.CRegistryAccess.GetInstance();
				// Only a completed scan updates sets. nSetNumber is one-based, so set 3 in the
				// list reads get_BackupSet(2), and a set is marked scanned only if it is a system
				// backup or the run had no file errors.
				if (bScannedBackupComplete)
				{
					for (nCount = 0;
						nCount < bsl.BackupItemCount; nCount++)
					{
						// Don't update the scan state of the set if any files aren't registered.
						if (pMain.pBackup[(int)bsl[nCount].nSetNumber - 1].SystemBackup
							|| bsl.bpProgress.nFileErrors == 0
							)
							pMain.pBackup[(int)bsl[nCount].nSetNumber - 1].Scanned = 1; //SET_SCANNED_YES

						// The run counter grows for every listed set even when the scanned flag
						// was withheld, e.g. Backups 4 becomes 5.
						pBS = pMain.pBackup[(int)bsl[nCount].nSetNumber - 1];
						nValue = pBS.Backups;
						pBS.Backups = nValue + (nCount == 0 || bsl[nCount - 1].nSetNumber != bsl[nCount].nSetNumber ? 1 : 0);
					}
				}

				Module1.ju();

				// Now, flush the locally cached registered information about backups that we've finished
				try
				{
					// Its own try means a registry failure here is reported through err, yet the
					// log is still finalized and the launch marker still removed.
					pMain.pBackup.FlushRegisteredBackupSets(pMain.nAppLevel);
				}

				catch (GalmeNia.stRegError x)
				{
					errFlush = x;
					err.HandleRegistryError(errFlush);
				}

				// Close the backup log
				m_log.FinalizeLog(bsl, bsl.bpProgress.n64CurrentAmount);

				// Let's make sure our backup launch isn't required anymore.  This is so that
				// we can chain off of the Backup application in a fail-safe manner.
				pReg.DeleteAppValue("", "BackupLaunch");

				// Support wanting to send a parent process back the OK message
				if (m_bAutoLaunch)
				{
					util.NotifyLauncher(1);
				}

				oValue = pReg.GetAppValue("", "Status", true);
				sValue = oValue as string;

				// Close our self down
				if (prg != null
					&& bsl.nBackupProcess < 0x40000000) // GEN_PROCESS_DONE
				{
					// Exit_Dialog runs only with a progress display present and nBackupProcess
					// below 0x40000000.
					prg.Exit_Dialog();
				}
			}

			catch (GalmeNia.stRegError x)
			{
				errClose = x;
				err.HandleRegistryError(errClose);
			}
		}



		/// <summary>
		/// Exit application program.
		/// </summary>
		private unsafe void ExitApplication()
		{
			// The device list goes through Module1.im only for devices flagged as one-button.
			if (MelroTix.CMainClass.GetInstance().pDevice.bOneButtonDevice != 0)
			{
				Module1.im(umnDevList, false);
			}

			var scanless = new BBScanless.ExtractAccess();
			scanless.ScanlessDisableThrottle();

			System.Windows.Forms.Application.Exit();

		}

		// Manage controls
		private void btnOK_Click(Object sender, System.EventArgs e)
		{
			// Close raises FormClosing, which hides the controls and fades the window out.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}


		/// <summary>
		/// Show results log.
		/// </summary>
		private void btnViewLog_Click(Object sender, System.EventArgs e)
		{
			const string szExecFile = "notepad.exe";
			string szArgs;
			GalmeNia.ResourceLoader pLoader;

			var pReg = GalmeNia.CRegistryAccess.GetInstance();
			pLoader = ResourceLoader.GetInstance();
			// The log path is the application working folder joined with the untranslated resource
			// BAPP0022, passed to Notepad as its only argument.
			szArgs = string.Format("{0}\\{1}", pReg.GetAppWorkingFolder(), pLoader.LoadUntranslatedString("BAPP0022"));
			System.Diagnostics.Process.Start(szExecFile, szArgs);
		}


		private void btnClose_Click(Object sender, System.EventArgs e)
		{
			// Shares the OK path, so closing and OK end the same way.
			btnOK_Click(null, null);
		}


		private void btnMinimize_Click(Object sender, System.EventArgs e)
		{
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
		}


		private void Form1_MouseDown(Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button starts a drag; the press point is kept in screen coordinates
			// because the form moves under the cursor.
			if (e.Button == MouseButtons.Left)
			{
				Point clickPoint = new Point(e.X, e.Y);
				Point screenPoint = this.PointToScreen(clickPoint);
				m_mouseX = screenPoint.X;
				m_mouseY = screenPoint.Y;
			}
		}

		private void Form1_MouseMove(Object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point cursorNow = new Point(e.X, e.Y);
				Point cursorScreenNow = this.PointToScreen(cursorNow);

				// Moves the form by the cursor's screen offset: form at (100,50), press at
				// (130,60), move to (140,65) gives deltas (-30,-10) and a new location of
				// (110,55); the stored point then advances, so each move is relative to the last
				// one.
				if (m_mouseX != cursorScreenNow.X || m_mouseY != cursorScreenNow.Y)
				{
					Point formLocation = this.DesktopLocation;
					Point parentLocation = this.DesktopLocation; // Used to be parent form.
					int deltaY = formLocation.Y - m_mouseY;
					int deltaX = parentLocation.X - m_mouseX;
					Point formNewLocation = new Point(cursorScreenNow.X + deltaX, cursorScreenNow.Y + deltaY);
					this.DesktopLocation = formNewLocation;
					m_mouseX = cursorScreenNow.X;
					m_mouseY = cursorScreenNow.Y;
				}
			}
		}



		// Custom dialog box controls

		/// <summary>
		/// Set the control buttons.
		/// </summary>
		private void pnlResultsSetButtons(int nButtons)
		{
			// Two buttons go lower left and lower right; any other count shows only OK, centered.
			if (nButtons == 2)
			{
				lbtnShow(lbtnOK, eOK, eNormal, pntLowerLeft);
				lbtnShow(lbtnViewLog, eViewLog, eNormal, pntLowerRight);
			}

			else
			{
				lbtnShow(lbtnOK, eOK, eNormal, pntLowerCenter);
			}
		}

		private void lbtnClick(int nWhich)
		{
			// Unknown types, including the 0 that lbtnGetType returns for unmatched text, do
			// nothing.
			switch (nWhich)
			{
				case eOK:
					btnOK_Click(null, null);
					break;

				case eViewLog:
					btnViewLog_Click(null, null);
					break;

				default:
					break;
			}
		}


		/// <summary>
		/// Shows a label button (replacement for a Win32 pushbutton).
		/// </summary>
		/// <param name="iType"></param>
		/// <param name="iState"></param>
		private void lbtnShow(System.Windows.Forms.Label lbtn, int iType, int iState, Point pntLocation)
		{
			// Point(0) is (0,0) and means keep the current location; the text is rewritten only
			// when the type is not eNull and the localized text differs.
			Point pnt0 = new Point(0);

			if (pntLocation != pnt0 && lbtn.Location != pntLocation)
			{
				lbtn.Location = pntLocation;
			}

			if (iType != eNull
				&& string.Compare(lbtn.Text, lbtnGetText(iType)) != 0)
			{
				lbtn.Text = lbtnGetText(iType);
			}

			lbtnSetState(lbtn, iState);
			lbtn.Show();
		}


		/// <summary>
		/// Set state of the button.
		/// </summary>
		/// <param name="iState"></param>
		private void lbtnSetState(System.Windows.Forms.Label lbtn, int iState)
		{
			// Nothing changes when the label already reads back as the requested state; a disabled
			// button keeps the normal image, and only the gray ForeColor marks it.
			if (lbtnGetState(lbtn) != iState)
			{
				if (iState == eDisabled)
				{
					lbtn.ForeColor = colorDisabled;
					lbtn.Image = lbtnNormal.Image;
				}

				else
				{
					lbtn.ForeColor = colorNormal;

					if (iState == eClicked)
					{
						lbtn.Image = lbtnClck.Image;
					}

					else
					{
						lbtn.Image = lbtnNormal.Image;
					}
				}
			} //fi
		}


		/// <summary>
		/// Get the button state.
		/// </summary>
		private int lbtnGetState(System.Windows.Forms.Label lbtn)
		{
			// Gray means disabled whatever the image; a label whose ForeColor is neither color,
			// such as one still inheriting the form's dark gray, yields eNull.
			if (lbtn.ForeColor == colorDisabled)
			{
				return eDisabled;
			}

			else if (lbtn.ForeColor == colorNormal)
			{
				// Images are compared by reference against the template labels lbtnClck and
				// lbtnNormal, so an equal copy of an image would not be recognized.
				if (object.ReferenceEquals(lbtn.Image, lbtnClck.Image))
				{
					return eClicked;
				}

				else if (object.ReferenceEquals(lbtn.Image, lbtnNormal.Image))
				{
					return eNormal;
				}
			}

			return eNull;
		}



		/// <summary>
		/// Get the button text.
		/// </summary>
		private string lbtnGetText(int iType)
		{
			GalmeNia.ResourceLoader pLoader = GalmeNia.ResourceLoader.GetInstance();
			if (iType == 1)
				return pLoader.LoadString("BUTN0016");
			if (iType == eViewLog)
				return pLoader.LoadString("BUTN0026");
			return "";
		}

		/// <summary>
		/// Get the button type.
		/// </summary>
		private int lbtnGetType(string szText)
		{
			GalmeNia.ResourceLoader pLoader = GalmeNia.ResourceLoader.GetInstance();
			// Reverses lbtnGetText by comparing the label text with the loaded strings, returning
			// 1 for OK, 2 for view log and 0 for no match.
			if (string.Compare(szText, pLoader.LoadString("BUTN0016")) == 0)
			{
				return 1;
			}
			return (string.Compare(szText, pLoader.LoadString("BUTN0026")) == 0 ? 2 : 0);
		}


		/// <summary>
		/// MouseDown event handler.  Sets what has been clicked on.
		/// </summary>
		private void lbtn_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.Label lbtn = (System.Windows.Forms.Label)sender;

			// Disabled buttons ignore presses.
			if (lbtnGetState(lbtn) != eDisabled)
			{
				lbtnSetState(lbtn, eClicked);
			}
		}


		/// <summary>
		/// MouseUp event handler.  Calls important method if clicked on and released on button.
		/// </summary>
		private void lbtn_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Windows.Forms.Label lbtn = (System.Windows.Forms.Label)sender;
			if (lbtnGetState(lbtn) != eDisabled)
			{
				lbtnSetState(lbtn, eNormal);

				{
					int x = e.X;
					int y = e.Y;
					int xMax = lbtn.Size.Width;
					int yMax = lbtn.Size.Height;

					// e.X and e.Y are relative to the label, so a release inside its bounds, edges
					// included, triggers the action; sliding off before release only restores the
					// normal look.
					if (x >= 0
						&& x <= xMax
						&& y >= 0
						&& y <= yMax)
					{
						lbtnClick(lbtnGetType(lbtn.Text));
					}
				}
			}
		}


		private void lbtnOK_Click(object sender, EventArgs e)
		{
			ExitApplication();
		}


		/// <summary>
		/// Fade out this window when closing.
		/// </summary>
		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Every child control is hidden before FadeOutBlocking, so only the form itself fades.
			GalmeNia.Fader pFader = new GalmeNia.Fader(this);

			IEnumerator enumControls = this.Controls.GetEnumerator();
			while (enumControls.MoveNext())
				((Control)enumControls.Current).Hide();
			pFader.FadeOutBlocking();
		}



		/// <summary>
		/// Sets and position controls.
		/// </summary>
		private void AdjustControlsLayout()
		{
			ResourceLoader pLoader = ResourceLoader.GetInstance();
			// The points are scaled in place in the static fields, so later lbtnShow calls use the
			// scaled positions.
			lblCaption.Text = pLoader.LoadString("CCBW0026");
			pntLowerLeft = pLoader.ScalePoint(pntLowerLeft);
			pntLowerCenter = pLoader.ScalePoint(pntLowerCenter);
			pntLowerRight = pLoader.ScalePoint(pntLowerRight);
		}

		/// <summary>
		/// Scale fonts of controls appropriately.
		/// </summary>
		private void ScaleFont(Control ctrl, float scaleFactor)
		{
			// Recurses into children but never rescales ctrl itself; each size is multiplied, so
			// an 8-point font with factor 1.25 becomes 10 points.
			int i = 0;
			if (i < ctrl.Controls.Count)
			{
				do
				{
					ctrl.Controls[i].Font = new Font(ctrl.Controls[i].Font.FontFamily, ctrl.Controls[i].Font.Size * scaleFactor, ctrl.Controls[i].Font.Style);
					ScaleFont(ctrl.Controls[i], scaleFactor);
					i = i + 1;
				} while (i < ctrl.Controls.Count);
			}
		}


		/// <summary>
		/// Thread entry point for backup scanning.
		/// </summary>
		private static void RunScanningThread()
		{
			// A static thread entry that uses the shared bsl and m_pEngine, so both must be set
			// before the thread starts.
			m_pEngine.ScanBackup(Form1.bsl);
		}



		/// <summary>
		/// Thread entry point for backup execution.
		/// </summary>
		private static void RunBackupThread()
		{
			// Also needs m_log, the same log that CloseBackup later finalizes.
			m_pEngine.ExecuteBackup(Form1.bsl, Form1.m_log);
		}


		/// <summary>
		/// Suppress finalization and release unmanaged resources now.
		/// </summary>
		public void SuppressFinalization()
		{
			// SuppressFinalize comes first, then Dispose(false) runs the base cleanup without
			// disposing components.
			System.GC.SuppressFinalize(this);
			Dispose(false);
		}


		public enum ScanComplete
		{
			kReadyForScanless = 1,
			kScanBackupsStill = 0,
		}


		private static Color colorNormal;
		private static Color colorDisabled;
		private static Point pntLowerLeft;
		private static Point pntLowerCenter;
		private static Point pntLowerRight;

		private System.Windows.Forms.Label lblResultsStatus;
		private System.Windows.Forms.Label lblBackupRate;
		private System.Windows.Forms.Label lblElapsedTime;
		private System.Windows.Forms.Label lblFoldersUpdated;
		private System.Windows.Forms.Label lblBytesUpdated;
		private System.Windows.Forms.Label lblFilesUpdated;
		private System.Windows.Forms.Label lbtnOK;
		private System.Windows.Forms.Label lbtnViewLog;
		private System.Windows.Forms.Label lbtnNormal;
		private System.Windows.Forms.Label lbtnClck;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label lblProgressTitle;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.Label lblOpenFiles;
		private int m_mouseX;
		private int m_mouseY;
	}


	/// <summary>
	/// Progress backup process class creation and real-time progress display.
	/// 
	/// Used by interface forms to process backups.
	/// </summary>
	public class CBackupProcessBB : MelroTix.CBackupProcess
	{
		private Form1 m_Form1;

		/// <summary>
		/// A new backup process - have one set up.
		/// </summary>
		/// <param name="Parent">BBBackup main progress and controller interface form.</param>
		public CBackupProcessBB(Form1 Parent)
			: base(Parent, 0)
		{
			m_Form1 = Parent;
		}


		/// <summary>
		/// Each override goes through the static Form1.prg rather than m_Form1, so prg must be set
		/// before the engine calls back.
		/// </summary>
		public override void VIRTUAL_ShowMessageWindow(string szMessage, [MarshalAs(UnmanagedType.U1)] bool bCancel, uint nDelay)
		{
			Form1.prg.ShowMessageWindow(szMessage, bCancel, (int)nDelay);
		}


		public override int VIRTUAL_UpdateSizingDisplay(ulong n64Total, [MarshalAs(UnmanagedType.U1)] bool bAlwaysUpdate)
		{
			return Form1.prg.UpdateSizingDisplay((long)n64Total, bAlwaysUpdate);
		}


		[return : MarshalAs(UnmanagedType.U1)]
		public override bool VIRTUAL_CheckMessageCancel()
		{
			return Form1.prg.CheckMessageCancel();
		}
	}
}
