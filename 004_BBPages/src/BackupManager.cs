/*
 * BackupManager is the singleton that connects the wizard pages to the native backup engine held
 * in pEngine. It keeps the current backup list, the log and the engine in static fields, so these
 * must be set before any progress, cancel or thread method runs. The engine calls back through
 * UpdateProgress, the sizing override and CheckMessageCancel, which hand updates to the optional
 * progress handlers, limit how often they fire and block while paused. Pause and cancel live in
 * m_nCancel and also as flag bits written into the engine's progress record. It also edits the
 * boot menu through boot.ini or the BCD update tool, and on console launches rewrites "BB" drive
 * paths and applies device passwords read from the registry.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.IO.Compression;
using System.Text;
using Microsoft.Win32;
using GalmeNia;
using TALDARENControls;
using CyvaTix;
using MelroTix;
using System.Collections.Generic;

namespace BBPages
{
	public partial class BackupManager : CBackupProcess
	{
		/// <summary>
		/// Compared against each set's "ScanComplete" registry value in IsRebootNeeded; a stored 0
		/// means the set must be scanned again.
		/// </summary>
		public enum ScanComplete
		{
			kScanBackupsAgain = 0,
			kReadyForScanless = 1
		};

		/// <summary>
		/// In the code shown, m_launchStage is only set, to kLaunchStageNotInProgress, by
		/// OnUserCancel.
		/// </summary>
		private enum LaunchStageEnum
		{
			kLaunchStageStart = 1,
			kLaunchStagePostEstimate = 2,
			kLaunchStagePostCompareList = 3,
			kLaunchStageNotInProgress = 4
		};

		// Singleton instance
		public static BackupManager s_onlyInstance = null; 

 
		// Data
		public static CBackupList bsl = null; // Current backup set
		/// <summary>
		/// Checked for null before pause, resume and cancel failures are logged; the logging call
		/// itself is static.
		/// </summary>
		public static CLog m_log = null;
		/// <summary>
		/// Dereferenced directly by the pause, cancel, progress and thread methods, so it must be
		/// assigned before any of them is called.
		/// </summary>
		public static CBBEngine pEngine = null;

		///		 
		/// Our private data
		/// 

		LaunchStageEnum m_launchStage;

		/// <summary>
		/// Cleared by OnUserCancel and exposed through Success.
		/// </summary>
		private bool m_success;
		/// <summary>
		/// When set, OnUserCancel tells the launcher, through NotifyLauncher(1), that the run was
		/// cancelled.
		/// </summary>
		private bool m_bAutoLaunch;

		/// <summary>
		/// Each handler is optional; every callback copies the field to a local and skips the
		/// update when it is null.
		/// </summary>
		ISizingProgress m_sizingProgressHandler;
		IScanningProgress m_scanningProgressHandler;
		ITransferProgress m_transferProgressHandler;

		/// <summary>
		/// 0 means running, 1 paused and 2 cancelled. UpdateProgress and UpdateSizingDisplay wait
		/// while it is 1 and return 0 to the engine once it is 2.
		/// </summary>
		public int m_nCancel = 0;
		public int m_nBBShadowStatus = 0;
		public bool m_bScanProgress = false;
		public bool m_shuttingDown = false;
		public bool m_bIncrementalBackupForServer = false;

		/// <summary>
		/// Filled by RunScanningThread from the engine after a scan finishes.
		/// </summary>
		public static int m_totalMB = 0;
		/// <summary>
		/// Shared throttle timestamp for both sizing and scanning updates; its default value is far
		/// in the past, so the first update always goes through.
		/// </summary>
		public DateTime m_lastTime;
		/// <summary>
		/// Minimum gap between two throttled display updates.
		/// </summary>
		public TimeSpan m_delay = TimeSpan.FromMilliseconds(100);

		/// <summary>
		/// Creates the instance on the first call and returns that same object on every later call.
		/// </summary>
		public static BackupManager GetInstance()
		{
			if( s_onlyInstance == null )
			{
				s_onlyInstance = new BackupManager();
			}

			return s_onlyInstance;
		}
		/// <summary>
		/// Returns the engine's progress record; the pause and cancel methods write their flag bits
		/// into this same block.
		/// </summary>
		public unsafe ProgressRec* GetProgressInfo()
		{
			return (ProgressRec*)pEngine.GetProgressInfo();
		}
		/// <summary>
		/// Asks the user to confirm with a Yes/No box whose text depends on IsTransfer. Only on Yes
		/// does it set m_nCancel to 2 and raise cancel bit 2 in the engine's flag word at byte
		/// offset 166. On No nothing changes.
		/// </summary>
		public unsafe void CancelBackup()
		{
			ResourceLoader resLoader;
			Exception e = null;
			CMainClass pMain = CMainClass.GetInstance();
			resLoader = ResourceLoader.GetInstance();
			string msg;

			if (IsTransfer())
				msg = resLoader.LoadString("TRNS0008");
			else
				msg = resLoader.LoadString("DUPB0021");

			DialogResult result = MessageBox.Show(msg, resLoader.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (result == DialogResult.Yes) 
			{
				m_nCancel = 2;
				
				// OR keeps any other bits in the word, such as the pause bit 1, so a paused run
				// can be cancelled and still be released.
				try
				{
					*((int*)((byte*)pEngine.GetProgressInfo() + 166)) |= 2;
				}
				catch(Exception ex)
				{
					e = ex;
					if (m_log != null)
						CLog.Message(String.Format("ERROR: Unable to cancel backup engine - {0}.", e.Message), (uint)GLOBALDEFS.MSG_LEVEL.MISC);
				}							

				// In the one-touch restore app level the application closes as soon as the cancel
				// is confirmed.
				if ((pMain.nAppLevel & (int)(DEFINES.APPLEVEL.APPLEVEL_ONETOUCH_RESTORE)) != 0)
					Application.Exit();
			}
		}
		/// <summary>
		/// Setting m_nCancel to 1 holds the managed callbacks in their wait loops, and bit 1 in the
		/// flag word at offset 166 tells the engine to pause.
		/// </summary>
		public unsafe void PauseBackup()
		{
			Exception e = null;
			
			m_nCancel = 1;

			try
			{
				*((int*)((byte*)pEngine.GetProgressInfo()+166)) |= 1;
			}
			catch(Exception ex)
			{
				e = ex;
				if (m_log != null)
					CLog.Message(String.Format("ERROR: Unable to pause backup engine - {0}.", e.Message), (uint)GLOBALDEFS.MSG_LEVEL.MISC);
			}							
		}
		/// <summary>
		/// Setting m_nCancel to 0 releases the wait loops in UpdateProgress and
		/// UpdateSizingDisplay; the XOR flips back the pause bit that PauseBackup set.
		/// </summary>
		public unsafe void ResumeBackup()
		{
			Exception e = null;
			
			m_nCancel = 0;

			try
			{
				*((int*)((byte*)pEngine.GetProgressInfo()+166)) ^= 1;
			}
			catch(Exception ex)
			{
				e = ex;
				if (m_log != null)
					CLog.Message(String.Format("ERROR: Unable to pause backup engine - {0}.", e.Message), (uint)GLOBALDEFS.MSG_LEVEL.MISC);
			}							
		}
		/// <summary>
		/// Same effect as a confirmed CancelBackup, but with no prompt and no application exit.
		/// </summary>
		public unsafe void CancelActivity()
		{
			Exception e = null;

			m_nCancel = 2;
			
			try
			{
				*(int*)((byte*)pEngine.GetProgressInfo()+166) |= 2;
			}
			catch(Exception ex)
			{
				e = ex;
				if (m_log != null)
					CLog.Message(String.Format("ERROR: Unable to cancel backup engine - {0}.", e.Message), (uint)GLOBALDEFS.MSG_LEVEL.MISC);
			}							
		}
		/// <summary>
		/// Passing null turns off this kind of update, because every callback checks for a null
		/// handler.
		/// </summary>
		public void SetSizingProgressHandler(ISizingProgress handler)
		{
			m_sizingProgressHandler = handler;
		}

		public void SetScanningProgressHandler(IScanningProgress handler)
		{
			m_scanningProgressHandler = handler;
		}
		public void SetTransferProgressHandler(ITransferProgress handler)
		{
			m_transferProgressHandler = handler;
		}

		///		 
		///		 Overrides for CBackupProcess
		/// 		
		public override void VIRTUAL_ShowMessageWindow(String szMessage, 
													   [MarshalAs(UnmanagedType.U1)] bool bCancel, 
													   UInt32 nDelay)
		{

			// Forwards engine messages to the wizard host with the NonStop page option, passing
			// the cancel flag and delay through unchanged.
			WizardApp.GetApp().GetHost().ShowMessage(szMessage, bCancel, nDelay, (int)CWizardHost.PageOption.NonStop);
		}

		/// <summary>
		/// Throttles sizing updates: if the last one was at t, a call at t+40 ms with bLast false
		/// returns 1 without updating, while a call at t+120 ms forwards and resets m_lastTime.
		/// bLast always forwards, so the final total is shown. Skipped calls return 1 so the engine
		/// keeps going; only a cancel inside UpdateSizingDisplay yields 0.
		/// </summary>
		public override int VIRTUAL_UpdateSizingDisplay(ulong n64Total, [MarshalAs(UnmanagedType.U1)] bool bLast)
		{
			int ret = 1;
			DateTime now = DateTime.Now;
			TimeSpan x = now - m_lastTime;

			if( bLast || x >= m_delay )
			{
				ret = UpdateSizingDisplay(n64Total);
				m_lastTime = now;
			}
			return ret;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool VIRTUAL_CheckMessageCancel()
		{
			return CheckMessageCancel();
		}

		/// <summary>
		/// Engine progress callback: a return of 0 stops the engine and 1 lets it continue. While
		/// paused it sleeps 125 ms at a time and pumps window messages, so the UI's resume or
		/// cancel clicks can change m_nCancel. m_bScanProgress, set by ShowScanningWindow or
		/// ShowBackupWindow, picks the handler.
		/// </summary>
		public unsafe int UpdateProgress(UInt32 nTotalAdd, 
			[MarshalAs(UnmanagedType.U1)] bool bVerify, 
			void* pStruc)
		{
			if (m_nCancel >= 1) 
			{
				do 
				{
					Thread.Sleep(125);
					Application.DoEvents();
				} while (m_nCancel == 1);
				
				// Reached after the pause loop ends: 2 stops the engine, while 0, a resume, falls
				// through to the normal update.
				if (m_nCancel == 2) 
					return 0;
			}

			if (m_bScanProgress)
			{
				DateTime now = DateTime.Now;
				TimeSpan x = now - m_lastTime;

				// Only scanning updates are throttled; throttled calls still return 1 so the scan
				// continues.
				if( x < m_delay )
					return 1;

				m_lastTime = now;

				IScanningProgress h = m_scanningProgressHandler;
				if (h != null) {
					h.UpdateScanningProgress(nTotalAdd, bVerify, pStruc);
				}
			}
			else
			{
				// Transfer updates are not throttled and go to the handler on every call.
				ITransferProgress h = m_transferProgressHandler;
				if (h != null) {
					h.UpdateTransferProgress(pStruc);
				}
			}

			return 1;
		}

		/// <summary>
		/// Reads a pending set line from offset 170 of the progress record. When it is
		/// non-negative, it reads the set name pointer stored at offset 174 and hands both to the
		/// transfer handler. Offset 170 is set to -1 first, so the same set line is not reported
		/// again on the next call.
		/// </summary>
		public unsafe void UpdateSetDisplay(int nSetType, char *lpSetName)
		{
			if (m_transferProgressHandler != null)
			{
				ProgressRec *p = (ProgressRec*)pEngine.GetProgressInfo();
				if (p != null)
				{
					Exception e = null;
					try
					{
						int nSetLine = *((int*)((byte*) p + 170));
			
						if (nSetLine >= 0)
						{
							char *pSetName = (char*) *((int*)((byte*) p + 174));
				
							*((int*)((byte*) p+170)) = -1;
							if (pSetName != null) 
							{
								m_transferProgressHandler.UpdateSetDisplay(nSetLine, pSetName);
							}
						}
					}
					catch(Exception ex)
					{
						e = ex;
						if (m_log != null)
							CLog.Message(String.Format("ERROR: Unable to update set display - {0}.", e.Message), (uint)GLOBALDEFS.MSG_LEVEL.MISC);
					}							

				}
			}
		}

		public unsafe void UpdateBackupPath(char *pBackupPath, int nSetType)
		{
		}



		/// <summary>
		/// Pumps window messages so a pending cancel click is processed first. A pause (1) returns
		/// false here; only 2 returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool CheckMessageCancel()
		{	
			Application.DoEvents();
			return (m_nCancel == 2);
		}

		/// ///////////////////////////////////////////////////////////////////////
		///			Wrappers and helpers
		/// ///////////////////////////////////////////////////////////////////////

		public CLog Log
		{
			get
			{
				return m_log;
			}
		}
		public bool Success
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return m_success; }
		}
		/// <summary>
		/// True only for a full cancel (2), not for a pause.
		/// </summary>
		public bool Canceled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (m_nCancel == 2); }
		}

		public CBackupList CurrentBackupSetList
		{
			get { return bsl; }
		}

		/// <summary>
		/// Does its work only on a USB-boot app level. With neither the Vista nor the Win7 flag
		/// set, it edits boot.ini, using drive 'C' except for wizard entry point 2, where it takes
		/// the first letter of the destination boot drive. Otherwise it works through BCD update
		/// tool commands chosen by entry point.
		/// </summary>
		private void UpdateFailSafeMenu()
		{
			// If a USB boot operation, place the Fail Safe Menu entry back in 
			// the boot files on the C drive

			if (IsUSBBoot())
			{
				CMainClass pMain = CMainClass.GetInstance();
				CUtil pUtil = CUtil.GetInstance();
				CRegistryAccess pRegistry = CRegistryAccess.GetInstance();

				// Sussess Image Transfer BCD Processing
				int rType = CyvaTix.WizardApp.GetApp().GetIntProperty("WizardEntryPoint");

				if (((pMain.nMajor & DEFINES.MAJVER_VISTA_OR_GREATER) == 0) &&
					((pMain.nMajor & DEFINES.MAJVER_WIN7_OR_GREATER) == 0))
				{
					if (rType != 2)
					{
						// Apply Images for Legacy OS - Normal Bakcup from C Drive to External USB Device
						pUtil.UpdateFailSafeToBootINI('C', pMain.pCurrentDevice.nDriveNumber);
					}
					else
					{
						// Apply Images for Legacy OS from External USB Device - Successive Backup
						pUtil.UpdateFailSafeToBootINI(pUtil.GetBootDriveLetter(true)[0], pMain.pCurrentDevice.nDriveNumber);
					}
				}
				else
				{
					// Both branches only log; the BCD work after them is the same for Vista and
					// Win7.
					if ((pMain.nMajor & DEFINES.MAJVER_VISTA_OR_GREATER) != 0)
					{
						if (bsl.nLoggingLevel != 0) 
							MelroTix.CLog.Message("BBPages::BackupManager::UpdateFailSafeMenu: Condition ==> MAJVER_VISTA", 
								(uint)GLOBALDEFS.MSG_LEVEL.MISC);
					}
					else
					{
						if (bsl.nLoggingLevel != 0) 
							MelroTix.CLog.Message("BBPages::BackupManager::UpdateFailSafeMenu: Condition ==> MAJVER_WIN7", 
								(uint)GLOBALDEFS.MSG_LEVEL.MISC);
					}

					string dstDrive = pUtil.GetBootDriveLetter(true);
					string osDrive = pUtil.GetBootDriveLetter(false);
					string sourceDriveLetter = pUtil.GetSourceBCDDriveLetter();

					// The compare is case-sensitive. For example, dstDrive "E" and osDrive "C"
					// give true, so the entry point 3 command also passes /osDrive.
					bool isHigherSeriveOperation = (String.Compare(dstDrive, osDrive) != 0);

					// Entry point 2 first asks the tool with /IsBootedFromBIOS; a positive result
					// and other results run the same /CreateDualBootMenu command on drive C with
					// OrgDefault, and only the log text differs.
					if( rType == 2 )		// Image Transfer from External USB
					{
						if (bsl.nLoggingLevel != 0)
							MelroTix.CLog.Message("BBPages::BackupManager::UpdateFailSafeMenu: Condition ==> ( nWizardEntryPoint == 2 ) -- if restore from external USB", 
							(uint)GLOBALDEFS.MSG_LEVEL.MISC); // Apply Images Mode

						String args =  String.Format("/IsBootedFromBIOS /storeDrive {0}", dstDrive);
						int bootedFromBios = pUtil.InvokeBcdUpdate(args);
						if( bootedFromBios > 0 )
						{
							if (bsl.nLoggingLevel != 0)
								MelroTix.CLog.Message("BBPages::BackupManager::UpdateFailSafeMenu: SHADOWCOPY : Condition ==> Backup/Restore Boot from Bios", 
													  (uint)GLOBALDEFS.MSG_LEVEL.MISC);
							
							// add dual boot menu for source device
							String cmd1 = String.Format("/CreateDualBootMenu /dstDrive C /storeDrive {0} /bootdefault OrgDefault /timeout 10", dstDrive);
							pUtil.InvokeBcdUpdate(cmd1);
						}
						else
						{
							if (bsl.nLoggingLevel != 0) 
								MelroTix.CLog.Message("BBPages::BackupManager::UpdateFailSafeMenu: SHADOWCOPY : Condition ==> Backup/Restore Boot from Failsafe Menu", 
								(uint)GLOBALDEFS.MSG_LEVEL.MISC);
							// add dual boot menu for source and destination devices
							String cmd2 = String.Format("/CreateDualBootMenu /dstDrive C /storeDrive {0} /bootdefault OrgDefault /timeout 10", dstDrive);                
							pUtil.InvokeBcdUpdate(cmd2);
						}
					}
					else if( rType == 3 )		// Normal from Internal Bootable
					{

						if (bsl.nLoggingLevel != 0)
							MelroTix.CLog.Message("BBPages::BackupManager::UpdateFailSafeMenu: SHADOWCOPY : Condition ==>  NORMAL BACKUP (FROM INTERNAL DRIVE TO EXTERNAL USB)", 
												  (uint)GLOBALDEFS.MSG_LEVEL.MISC);
						string cmd;
						if (isHigherSeriveOperation)
						{
							cmd = String.Format("/CreateDualBootMenu /dstDrive {0} /osDrive {1} /bootdefault current /timeout 10", dstDrive, osDrive);
						}
						else
						{
							cmd = String.Format("/CreateDualBootMenu /dstDrive {0} /bootdefault current /timeout 10", dstDrive);
						}

						pUtil.InvokeBcdUpdate(cmd);

						string cmd1 = String.Format("/EraseDualBootMenu /D {0}", dstDrive);
						pUtil.InvokeBcdUpdate(cmd1);
					}
					else
					{
						if (bsl.nLoggingLevel != 0) 
							MelroTix.CLog.Message("BBPages::BackupManager::UpdateFailSafeMenu: Condition ==> Incremental Backup (FROM INTERNAL DRIVE TO EXTERNAL USB)", 
												  (uint)GLOBALDEFS.MSG_LEVEL.MISC);
					}

				}
			}
		}
		/// <summary>
		/// Runs when forced, or on USB boot when KeepFailSafeMenu is false. Legacy OS removes the
		/// entry from boot.ini; newer OS runs the BCD update tool with /EraseDualBootMenu
		/// /SystemBCD. Any exception is logged and swallowed, so callers never see a failure.
		/// </summary>
		public unsafe void RemoveFailSafeMenu([MarshalAs(UnmanagedType.U1)] bool forceRemove)
		{
			try
			{
				if (forceRemove || (IsUSBBoot() && !KeepFailSafeMenu()))
				{
					// remove the failsafe menu when dual boot menu is not needed
					int wizEntry = CyvaTix.WizardApp.GetApp().GetIntProperty("WizardEntryPoint");
					int major = CMainClass.GetInstance().nMajor;

					if ( (major & DEFINES.MAJVER_VISTA_OR_GREATER) == 0 && 
						 (major & DEFINES.MAJVER_WIN7_OR_GREATER) == 0 )
					{
						// Only the first character is passed on, so this default just supplies
						// drive C. When not forced and on entry point 2, a non-empty destination
						// boot drive letter replaces it.
						string diskDrive = "C:\\boot.ini";
						if (!forceRemove) 
						{
							string dstDrive = CUtil.GetInstance().GetBootDriveLetter(true);
							if( wizEntry == 2 && dstDrive != null && dstDrive.Length > 0 )
								diskDrive = dstDrive;
						}
						
						// Treated as booted from BIOS when IsBootedFromFailSafe returns 3 or the
						// wizard entry point is 2.
						bool bootFromBios = (IsBootedFromFailSafe() == 3 || wizEntry == 2);

						CUtil.GetInstance().RemoveFailSafeFromBootINI(diskDrive[0], bootFromBios);
					}
					else
					{
						CRegistryAccess pRegistry = CRegistryAccess.GetInstance();
						string szPath = pRegistry.GetAppInstallFolder();

						// Adds a trailing backslash so appending the relative tool path gives a
						// valid path; the 64-bit folder is tried first, then the install root.
						if (!szPath.EndsWith("\\")) 
							szPath += "\\";
						szPath += "amd64\\BcdUpdate.exe";

						//Use alternative path to find the BcdUpdate.exe (QS Script)
						if (!File.Exists(szPath))
						{
							szPath = pRegistry.GetAppInstallFolder();
							if (!szPath.EndsWith("\\")) 
								szPath += "\\";
							szPath += "BcdUpdate.exe";
						}

						if (File.Exists(szPath))
						{
							Process pr = new Process();
							// Quotes the path so install folders with spaces still start.
							pr.StartInfo.FileName = "\"" + szPath + "\"";
							pr.StartInfo.Arguments = " /EraseDualBootMenu /SystemBCD";
							if (pr.Start())
							{       
								// Polls every 100 ms and pumps messages, so the UI stays
								// responsive while the tool runs; the process handle is closed
								// only after it exits.
								while (!pr.HasExited) 
								{
									pr.WaitForExit(100);
									System.Windows.Forms.Application.DoEvents();
								}
							    pr.Close();
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				MelroTix.CLog.Message("BBPages::BackupManager::RemoveFailSafeMenu: Error removing FailSafe menu", (uint)GLOBALDEFS.MSG_LEVEL.MISC);
				MelroTix.CLog.Message(ex.Message, (uint)GLOBALDEFS.MSG_LEVEL.MISC);
			}
		}


		/// <summary>
		/// Does nothing past logging when the restore-boot process bit is set. Otherwise it blocks
		/// the calling thread for 1 s, signals ProgressComplete to the transfer handler and blocks
		/// another 1.5 s.
		/// </summary>
		public void CloseBackupWindow(MelroTix.CBackupList bsl)
		{
			if (bsl.nLoggingLevel != 0) 
				MelroTix.CLog.Message("BBPages::BackupManager::CloseBackupWindow: Entry -> OK", (uint)GLOBALDEFS.MSG_LEVEL.MISC);

			if ((bsl.nBackupProcess & GLOBALDEFS.BK_PROC_RESTORE_BOOT) == 0) 
			{
				Thread.Sleep(1000);

				ITransferProgress cp = m_transferProgressHandler;
				if (cp != null)
					cp.ProgressComplete();

				Thread.Sleep(1500);

			}
		}


		/// <summary>
		/// Clears m_bScanProgress so UpdateProgress sends later engine updates to the transfer
		/// handler.
		/// </summary>
		public void ShowBackupWindow(MelroTix.CBackupList bsl)
		{
			m_bScanProgress = false;
			PageManager.GetInstance().ShowTransientPage("ProgressDisplay");
		}

		/// <summary>
		/// Sets m_bScanProgress so UpdateProgress sends updates to the scanning handler, throttled
		/// by m_delay.
		/// </summary>
		public void ShowScanningWindow(MelroTix.CBackupList bsl)
		{ 
			m_bScanProgress = true;
			PageManager.GetInstance().ShowTransientPage("ScanningProgress");
		}

		/// <summary>
		/// Returns false for transfers, when "BackupTimePrompted" is already "YES", or for a silent
		/// command-line launch. The prompted flag is written before the silent check, so a silent
		/// launch also uses up the one-time prompt. It returns true in one-touch restore even
		/// though no page is shown there.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DisplayBackupEstimate()
		{
			if (IsTransfer())
				return false; // this is now for image transfer

			CRegistryAccess pRegistry = CRegistryAccess.GetInstance();

			// See if the estimated time window has been shown already
			object obj;
			obj = pRegistry.GetAppValue("", "BackupTimePrompted", false);
			if (obj != null && obj.Equals("YES"))
				return false;
			else
				pRegistry.SetAppOption("", "BackupTimePrompted", 1);

			// See if this launch of Backup and Recovery was from silent command line
			obj = pRegistry.GetAppValue("Settings\\Setup", "LaunchBackup", false);
			if (obj != null && obj.Equals("YES"))
				return false;

			CMainClass pMain = CMainClass.GetInstance();
			if ((pMain.nAppLevel & (int) (DEFINES.APPLEVEL.APPLEVEL_ONETOUCH_RESTORE)) == 0)
			{	
				// Display the window
				PageManager.GetInstance().ShowTransientPage("BackupEstimate");
			}

			return true;
		}

		/// <summary>
		/// Acts only for wizard entry point 3. Backup paths starting with "BB" take their third
		/// character as a one-based drive index into the current device's letters. For example,
		/// "BB2\Data" on a device with letters "EF" gives index 1 and drive 'F'; removing "BB"
		/// leaves "2\Data", and overwriting its first character gives "F\Data".
		/// </summary>
		public void SetupConsoleDeviceOptions()
		{
			CMainClass		pMain = CMainClass.GetInstance();

			int wizardEntryPoint = WizardApp.GetApp().GetIntProperty("WizardEntryPoint");

			if( wizardEntryPoint != 3 )			
				return;

			ResourceLoader resLoader = ResourceLoader.GetInstance();

			for (int i = 0; i < pMain.pBackup.BackupSetCount; i++)
			{
				CBackupSet cbs =  pMain.pBackup[i];

				for (int j = 0; j < cbs.BackupItemCount; j++)
				{
					if (cbs.get_BackupPath(j)[0] == 'B' && cbs.get_BackupPath(j)[1] == 'B')
					{
						int nDrive = (int) cbs.get_BackupPath(j)[2] - '1';
						// Runs the device check whenever there is no target device yet or the
						// target is still the source device.
						if( pMain.pCurrentDevice == null || pMain.pCurrentDevice == pMain.pSourceDevice )
						{
							// Must have a target device
							GetInstance().BASE_CheckDevice( false, 
								false, 
								resLoader.LoadString("DUPB0037"));
						}

						if( pMain.pCurrentDevice != null  && pMain.pCurrentDevice.szDriveLetters.Length > 0 )
						{
							// Clamps to the last letter: if the console asks for drive 3 (index 2)
							// on a device with two letters, index 1 is used.
							if( pMain.pCurrentDevice.szDriveLetters.Length <= nDrive )
							{
								// This device doesn't have as many drives as the console setting
								nDrive = pMain.pCurrentDevice.szDriveLetters.Length - 1;
							}
							char drive = pMain.pCurrentDevice.szDriveLetters[nDrive];

							StringBuilder szTemp = new StringBuilder(cbs.get_BackupPath(j));
							szTemp.Remove(0,2); // Replace BB1 with a valid drive letter
							szTemp[0] = drive;

							cbs.set_BackupPath(j,szTemp.ToString());
						}
					} 
				} 
			}

			CRegistryAccess pRegistry = CRegistryAccess.GetInstance();

			bool bMasterPassword = false;
			StringBuilder szMasterPasswd = new StringBuilder(300);
			StringBuilder szUserPasswd = new StringBuilder(300);

			// MasterCode and UserCode are stored as space-separated hex byte tokens. They are
			// parsed into a byte array and passed to pUtil.Decrypt; for example "0A FF" becomes
			// bytes 0x0A and 0xFF.
			object obj = pRegistry.GetAppValue("Settings\\Setup", "MasterCode", false);

			if(obj != null)
			{
				// Pull out the master code
				string chars = (string) obj;
				CUtil pUtil = CUtil.GetInstance();

				byte[] cTemp = new byte[2000];// We already know we can store at least this much so this is OK
				int nEnd = 0;
				// The inner loop collects one token up to a space, and the following increment
				// skips that space. Convert.ToByte with base 16 throws on an empty token, such as
				// one from two spaces in a row, or on a non-hex token.
				for( int nLoop = 0; nLoop < chars.Length; )
				{
					StringBuilder szTemp = new StringBuilder(8);

					for(; nLoop < chars.Length && chars[nLoop] != ' '; nLoop++)
						szTemp.Append(chars[nLoop]);

					nLoop++;
					cTemp[nEnd] = Convert.ToByte(szTemp.ToString(),16);
					nEnd++;
				}   
				// Copies only the nEnd parsed bytes, so Decrypt sees an array of the exact length
				// instead of the 2000-byte scratch buffer.
				byte[] sx = new byte[nEnd];
				for( int nLoop = 0; nLoop < nEnd; nLoop++ )
				{
					sx[nLoop] = cTemp[nLoop];
				}
				String decResult = pUtil.Decrypt(sx);
				szMasterPasswd.Append(decResult);
				bMasterPassword = true;
			}

			obj = pRegistry.GetAppValue("Settings\\Setup","UserCode", false);

			// With neither code present the method returns here and skips the device check; with
			// only MasterCode present it goes on.
			if(obj != null)
			{
				// Pull out the user code
				string chars = (string) obj;

				CUtil pUtil = CUtil.GetInstance();

				byte[] cTemp = new byte[2000];// We already know we can store at least this much so this is OK
				int nEnd = 0;
				for( int nLoop = 0; nLoop < chars.Length; )
				{
					StringBuilder szTemp = new StringBuilder(8);

					for(; nLoop < chars.Length && chars[nLoop] != ' '; nLoop++)
						szTemp.Append(chars[nLoop]);

					nLoop++;
					cTemp[nEnd] = Convert.ToByte(szTemp.ToString(),16);
					nEnd++;
				}    
				byte[] sx = new byte[nEnd];
				for( int nLoop = 0; nLoop < nEnd; nLoop++ )
				{
					sx[nLoop] = cTemp[nLoop];
				}
				String decResult = pUtil.Decrypt(sx);
				szUserPasswd.Append(decResult);
			}
			else if(!bMasterPassword)
				return;

			// Passwords are applied to pCurrentDevice after this check: the master code with final
			// argument 1 and the user code with 0. Each is skipped when its decrypted text is
			// empty.
			if( pMain.pCurrentDevice == null  || pMain.pCurrentDevice == pMain.pSourceDevice )
			{
				// Must have a target device
				GetInstance().BASE_CheckDevice( false, 
					false, 
					resLoader.LoadString("DUPB0037"));
			}

			if( szMasterPasswd.Length > 0 )
			{
				// Set the master password of the device
				CBBEngine.SET_PASSWORD(pMain.pCurrentDevice.pAccessString, pMain.pCurrentDevice.nDeviceType, szMasterPasswd.ToString(), 1);
			}
			if( szUserPasswd.Length > 0 )
			{
				// Set the user password of the current device
				CBBEngine.SET_PASSWORD(pMain.pCurrentDevice.pAccessString, pMain.pCurrentDevice.nDeviceType, szUserPasswd.ToString(), 0);
			}
		}

		/// <summary>
		/// Every item whose backup path equals strBackupPath (case-sensitive) is given strNewLetter
		/// as its path; no match leaves the list unchanged.
		/// </summary>
		public void SetupConsole_UpdateSetList(string strBackupPath, string strNewLetter)
		{
			for (int i = 0; i < bsl.BackupItemCount; i++)
			{
				CBackupList.BackupItem pItem = bsl[i];
				if( String.Compare(pItem.szBackupPath,
					strBackupPath) == 0 )
					pItem.szBackupPath = strNewLetter;
			}
		}
 

		/// <summary>
		/// Pumps messages before the cancel check, so a click made since the last call is seen. It
		/// waits the same way as UpdateProgress while paused, returns 0 on cancel and otherwise
		/// forwards the total to the sizing handler and returns 1.
		/// </summary>
		public int UpdateSizingDisplay(UInt64 n64Total)
		{
			Application.DoEvents();
			if (m_nCancel >= 1) 
			{
				do 
				{
					Thread.Sleep(125);
					Application.DoEvents();
				} while (m_nCancel == 1);

				if (m_nCancel == 2) 
					return 0;
			}
  
			ISizingProgress h = m_sizingProgressHandler;
			if (h != null) {
				h.UpdateSizingProgress(n64Total);
			}

			return 1;
		}

		/// <summary>
		/// The app-level tests read single bits of nAppLevel: bit 0 Express, bit 1 Transfer, bit 4
		/// Enterprise and bit 8 USB boot. For example 0x102 makes IsTransfer and IsUSBBoot true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsTransfer() { return ((((CMainClass.GetInstance().nAppLevel) >> 1) & 1) != 0); }

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsExpress() { return ((CMainClass.GetInstance().nAppLevel & 1) != 0); }

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsEnterprise() { return ((((CMainClass.GetInstance().nAppLevel) >> 4) & 1) != 0); }

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsUSBBoot() { return ((((CMainClass.GetInstance().nAppLevel) >> 8) & 1) != 0); }

		/// <summary>
		/// Returns false only when the "RemoveFailSafeMenu" setting is "YES"; a missing or
		/// different value keeps the menu.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool KeepFailSafeMenu()
		{
			CRegistryAccess pRegistry = CRegistryAccess.GetInstance();
			object obj;
			bool retVal = true;

			// See if this launch of Backup and Recovery was done to remove fail safe menu
			obj = pRegistry.GetAppValue("Settings\\Setup", "RemoveFailSafeMenu", false);
			if (obj != null && obj.Equals("YES"))
				retVal = false;

			return retVal;
		}

		/// <summary>
		/// szDrive must be a bare letter: "c" matches a source path "C:\..." because the compare
		/// ignores case, but "C:" never matches a one-character substring. Each item's source path
		/// must be non-empty, or Substring throws.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDriveLetterInSourceDevice(string szDrive)
		{
			int nLoop;
			bool bReturn = false;

			for( nLoop = 0; nLoop < bsl.BackupItemCount; nLoop++ )
			{
				String szTemp = bsl[nLoop].szSourcePath.Substring(0, 1);
                // ignore case...
				if(String.Compare(szDrive, szTemp, true) == 0)
				{
					bReturn = true;
					break;
				}
			}

			return bReturn;
		}

		// Cancel from background event - close with application
		public void OnUserCancel([MarshalAs(UnmanagedType.U1)] bool closeApp)
		{
			if (!m_shuttingDown)
			{
				m_shuttingDown = closeApp;

				if (m_bAutoLaunch)
					CUtil.GetInstance().NotifyLauncher(1);
			
				m_nCancel = 2;
				m_success = false;
                // remove previous "after Scan" states
                m_launchStage = LaunchStageEnum.kLaunchStageNotInProgress;

				CRegistryAccess pRegistry = CRegistryAccess.GetInstance();
				pRegistry.SetAppValue("", "Status", "Cancel");
 
				int nBackupProcess = bsl.nBackupProcess;
				if ((nBackupProcess & GLOBALDEFS.BK_PROC_BUMPED_QMENU) != 0) 
					bsl.nBackupProcess = (nBackupProcess - 16);
 		
				CloseBackup(false);
				int wizEntry = CyvaTix.WizardApp.GetApp().GetIntProperty("WizardEntryPoint");
 
				if (wizEntry == 3 &&
					m_nCancel == 2 &&
					(bsl.nBackupProcess & 1) != 0)
				{
					ResourceLoader resLoader = ResourceLoader.GetInstance();
					MessageBox.Show(resLoader.LoadString("CCGG0018"), resLoader.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				// Returns to the set editor only for a non-transfer run that is not closing the
				// app and did not start from entry point 2 or 3; every other case exits the
				// application.
				if (!IsTransfer() && !closeApp && wizEntry != 2 && wizEntry != 3)
				{
					// go back to the set selection page
					PageManager.GetInstance().RewindStack("SetsEditor");
				}
				else
				{
					Application.Exit();
				}
			}
		}

		/// <summary>
		/// Win32 volume query used by CheckEncryption to read the file system name.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int GetVolumeInformation(string lpRootPathName, StringBuilder lpVolumeNameBuffer, uint nVolumeNameSize,
			IntPtr lpVolumeSerialNumber, IntPtr lpMaximumComponentLength, IntPtr lpFileSystemFlags,
			StringBuilder lpFileSystemNameBuffer, uint nFileSystemNameSize);

		/// <summary>
		/// Builds a root such as "D:\" from the first character of the file name and reuses the
		/// same builder to receive the file system name. If the query succeeds and the name
		/// contains "FAT", it shows a Yes/No warning. It returns 1 for any answer but No, 2 for No,
		/// and 0 when the query fails or the volume is not FAT.
		/// </summary>
		public unsafe int CheckEncryption(char *szFileName)
		{
			StringBuilder szDriveLetter = new StringBuilder(32);
            IntPtr dwFlags = new IntPtr(0);
            IntPtr vsnSerialNumPtr = new IntPtr(0);
            IntPtr lenFileNamePtr = new IntPtr(0);

            szDriveLetter.Append(*szFileName);
			szDriveLetter.Append(":\\");
			String sDriveLetter = szDriveLetter.ToString();
 
			if(GetVolumeInformation(sDriveLetter, null, 0, vsnSerialNumPtr, lenFileNamePtr, dwFlags, szDriveLetter, 32) != 0 && (szDriveLetter.ToString().IndexOf("FAT") != -1))
			{
				ResourceLoader resLoader = ResourceLoader.GetInstance();

				DialogResult result = MessageBox.Show(resLoader.LoadString("CCBB0018"), resLoader.LoadString("BAPP0002"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

				if (result != DialogResult.No)
					return 1;
				else
					return 2;
			}

			return 0;
		}

		/// <summary>
		/// Thread body: the engine scans the shared list in place, and the total size is read only
		/// after the scan returns.
		/// </summary>
		private static void RunScanningThread()
		{
			pEngine.ScanBackup(bsl); // Updates bsl 
			m_totalMB = pEngine.GetTotalMB(); 
		}

		/// <summary>
		/// Thread body: runs the backup of the shared list with the shared log, so both must be set
		/// before the thread starts.
		/// </summary>
		private static void RunBackupThread()
		{
			pEngine.ExecuteBackup(bsl, m_log);
		}

		/// <summary>
		/// Applies only when the backup process bit is set. It finds the first item whose set is a
		/// system backup; nSetNumber is one-based, hence the -1. If that set's "ScanComplete" value
		/// is 0, it returns true and raises any wizard entry point below 2 to 3. The cast expects
		/// the registry value to be a boxed int.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsRebootNeeded()
		{	// for Auto Launch
			int index;
			object obj;
			bool bRet = false;

			// verify scan is for backup, not transfer
			if ((bsl.nBackupProcess & DEFINES.BK_PROC_BACKUP) > 0)
			{
				CMainClass pMain = CMainClass.GetInstance();
				CRegistryAccess pRegistry = CRegistryAccess.GetInstance();

				// check for system backup
				for (index = 0; index < bsl.BackupItemCount; index++)
				{
					if (pMain.pBackup[(int)bsl[index].nSetNumber - 1].SystemBackup)
					{
						break;
					}
				}
				if (index < bsl.BackupItemCount)
				{
					String szValue = String.Format("Set {0}", bsl[index].nSetNumber.ToString());

					obj = pRegistry.GetAppValue(szValue, "ScanComplete", false);
					if (obj != null && (int) obj == (int) ScanComplete.kScanBackupsAgain)
					{
						bRet = true;

						int currWizEntry = CyvaTix.WizardApp.GetApp().GetIntProperty("WizardEntryPoint");
						if (currWizEntry < 2)
							CyvaTix.WizardApp.GetApp().SetIntProperty("WizardEntryPoint", 3);
					}
				}
			}
			return bRet;
		}

		/// <summary>
		/// Clears attributes before each delete, since File.Delete fails on read-only files.
		/// autorun.inf is removed only when the icon file existed.
		/// </summary>
		void RemoveTagFiles(string drive)
		{
			// Remove the BBDrive.ico and the io.taldaren tag file
			if (drive != null)
			{
				string iocms = String.Format("{0}:\\io.taldaren", drive);
				if (File.Exists(iocms))
				{
					File.SetAttributes(iocms, FileAttributes.Normal);
					File.Delete(iocms);
				}
 
				string icoFile = String.Format("{0}:\\BBDrive.ico", drive);
				if (File.Exists(icoFile))
				{
					File.SetAttributes(icoFile, FileAttributes.Normal);
					File.Delete(icoFile);

                    string autoRun = String.Format("{0}:\\autorun.inf", drive);
                    if (File.Exists(autoRun))
                    {
                        File.SetAttributes(autoRun, FileAttributes.Normal);
                        File.Delete(autoRun);
                    }
				}
			}
 
			// Remove the Rescue Disk CRC Marker file
			CRegistryAccess pRegistry = CRegistryAccess.GetInstance();
			String szAppInstallPath = pRegistry.GetAppInstallFolder();
			// Rebuilds the install folder path on the given drive by dropping its own drive
			// letter: drive "E" with install folder "C:\App\" gives "E:\App\rr.bin".
			String szFileName = String.Format("{0}{1}rr.bin", drive, szAppInstallPath.Remove(0,1)); // remove drive letter

			if (File.Exists(szFileName))
			{
				File.SetAttributes(szFileName, FileAttributes.Normal);
				File.Delete(szFileName);
			}
		}

		/// <summary>
		/// Returns true only when the BCD update tool was found and run. It is skipped when the
		/// destination boot drive is one of the source items' drives. The tool gets the store
		/// drive, the OS drive, and the source and current device signatures as old and new, for
		/// example "/RescueDiskUpdateBCD /storeDrive E /osDrive C /OldSignature 123 /NewSignature
		/// 456".
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool UpdateBCDForRescueDisk()
		{
			// Vista or later operating system
			// Run the BcdUpdate.exe only when syncronizing the SYSTEM device dataset
			// Do not run when this is a successive backup - source and current device are same
			bool bReturn = false;

			MelroTix.CLog.Message("*** Enter UpdateBCDForRescueDisk ", (uint)GLOBALDEFS.MSG_LEVEL.MISC);

			CMainClass pMain = MelroTix.CMainClass.GetInstance();
			CUtil pUtil = MelroTix.CUtil.GetInstance();
			CRegistryAccess pRegistry = CRegistryAccess.GetInstance();

			String szPath = pRegistry.GetAppInstallFolder(); 
			if (!szPath.EndsWith("\\")) 
				szPath += "\\";
			szPath += "amd64\\BcdUpdate.exe ";
			
			//Use alternative path when not found in 64bit folder (QS Script)
			if (!File.Exists(szPath))
			{
				szPath = pRegistry.GetAppInstallFolder(); 
				if (!szPath.EndsWith("\\")) 
					szPath += "\\";
				szPath += "BcdUpdate.exe ";
			}
			MelroTix.CLog.Message(String.Format("Check 64-bit or 32-bit OS from szPath = {0}", szPath), (uint)GLOBALDEFS.MSG_LEVEL.MISC);

			string dstDrive = MelroTix.CUtil.GetInstance().GetBootDriveLetter(true);
			string osDrive = MelroTix.CUtil.GetInstance().GetBootDriveLetter(false);

			if (bsl.nLoggingLevel != 0)
				MelroTix.CLog.Message(String.Format("DstDrive = {0}, OSDrive = {1}", dstDrive, osDrive), (uint)GLOBALDEFS.MSG_LEVEL.MISC);

			if ((new FileInfo(szPath)).Exists)
			{
				// it's not a successive backup, it's restore back to 
                // original source, but internal to internal
				if (!IsDriveLetterInSourceDevice(dstDrive))
				{
					// Normal restoration not to the source BackupRecovery data drive
					// please make sure the source and dest has two different driver letter
					// Vista or later operating system
					// Use Vista OS Dual Boot Logic
					String szArgs = "/RescueDiskUpdateBCD ";
					szArgs += " /storeDrive ";
					szArgs += dstDrive;
					szArgs += " /osDrive ";
					szArgs += osDrive;
					szArgs += " /OldSignature ";

					int nDeviceSigniture = pMain.pSourceDevice.nDeviceSigniture;
					szArgs += nDeviceSigniture.ToString();
					szArgs += " /NewSignature ";
					nDeviceSigniture = pMain.pCurrentDevice.nDeviceSigniture;
					szArgs += nDeviceSigniture.ToString();

					pUtil.InvokeBcdUpdate(szArgs);
					bReturn = true;
 
					if (bsl.nLoggingLevel != 0)
						MelroTix.CLog.Message(String.Format("Call to Bcdupdate.exe with argument {0}", szArgs), (uint)GLOBALDEFS.MSG_LEVEL.MISC);
				}
			}
			else
			{
				MelroTix.CLog.Message(String.Format("*** ERROR **** File {0} doesn't exist", szPath), (uint)GLOBALDEFS.MSG_LEVEL.MISC);
			}
			MelroTix.CLog.Message("*** Exit UpdateBCDForRescueDisk ", (uint)GLOBALDEFS.MSG_LEVEL.MISC);
			return bReturn;
		}

		/// <summary>
		/// True only when the stored machine make contains the one listed maker and the stored
		/// model contains one of three listed model words; both are upper-cased first, so case does
		/// not matter, and a missing value gives false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool IsMachineOnBlackList()
		{
            // machine on black list.  it is DELL optiplex, Dimension, DXP, etc.
            bool ret = false;
            CRegistryAccess pRegistry = CRegistryAccess.GetInstance();
			object obj = pRegistry.GetAppValue("", "MachineMake", false);
			if (obj != null && obj.ToString().ToUpper().Contains("DELL"))
			{
                obj = pRegistry.GetAppValue("", "MachineModel", false);
                if (obj != null)
                {
                    string szModel = obj.ToString().ToUpper();
                    if (szModel.Contains("OPTIPLEX") || szModel.Contains("DIMENSION") || szModel.Contains("DXP"))
                        ret = true;
                }
			}
            return ret;
		}
	}
}
