/*
 * Builds the list of items a backup run works on, and checks the device and medium it writes to.
 * BASE_GetBackupSetList asks BASE_IsBackupSetScheduled which sets of the shared CMainClass
 * instance take part. It copies their items into a CBackupList, coding each item's kind in
 * nSetType and run-wide flags in nBackupProcess. BASE_OptimizeBackupSetList then uses those
 * nSetType bits to drop items that another item already covers. Device and media checks go through
 * Module1 and reach the user only through the VIRTUAL_ methods, which here show nothing, report 0
 * and never cancel.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using System.Diagnostics;
using GalmeNia;

namespace MelroTix
{
	public partial class CBackupProcess
	{
		public Form			m_Form;
		public CUtil		m_util;
		public CLog			m_log;
		private int			m_nWizard;

		public CErrors		m_errors;

		/// <summary>
		/// m_log is always null at this point, so a new CLog is built, which also sets CLog's
		/// static log paths.
		/// </summary>
		public CBackupProcess(Form Parent, int wizard)
		{
			ResourceLoader rl = ResourceLoader.GetInstance();

			if (m_log == null)
				m_log = new CLog();

			m_Form = Parent;

			m_util = CUtil.GetInstance();
			m_nWizard = wizard;
			m_errors = new CErrors();
		}

		/// <summary>
		/// Hook for the status message; within this class nDelay is 5 after a device check and 0
		/// elsewhere.
		/// </summary>
		public virtual void VIRTUAL_ShowMessageWindow(string szMessage ,  bool bCancel , uint nDelay)
		{
		}

		public virtual int VIRTUAL_UpdateSizingDisplay(UInt64 n64Total, bool bLast)
		{
			return 0;
		}

		/// <summary>
		/// BASE_CheckCDMedia polls this once a second, and a true result ends its wait with false.
		/// </summary>
		public virtual bool VIRTUAL_CheckMessageCancel()
		{
			return false;
		}

		public unsafe void BASE_GetDeviceList(int nBuildList, int nDVD)
		{
			Module1.GET_DEVICE_LIST(Module1.GetBBOptions(), 1, CMainClass.GetInstance().nLangID);
		}

		public unsafe bool BASE_CheckDeviceConnection(bool bDisconnect)
		{
			return Module1.CHECK_DEVICE_CONNECTION(Module1.GetBBOptions(), bDisconnect);
		}

		/// <summary>
		/// Shows szMessage, checks the connection and, on success, reloads the device options. When
		/// connecting, a follow-up message is chosen by the device's nNewDevice value; any value
		/// not listed shows none.
		/// </summary>
		public unsafe bool BASE_CheckDevice(bool bDisconnect , bool bCancelButton , string szMessage)
		{
			ResourceLoader rl = ResourceLoader.GetInstance();
      
			VIRTUAL_ShowMessageWindow(szMessage ,  bCancelButton , 0);

			bool retVal = Module1.CHECK_DEVICE_CONNECTION(Module1.GetBBOptions(), bDisconnect);

			if (retVal) {

				CMainClass.GetInstance().GetDeviceOptions();

				if (!bDisconnect) {
					switch (CMainClass.GetInstance().pDevice.nNewDevice) {
						case 8388608 :
							VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0042"), false , 5);
							break;
						case 1048576 :
						case 4194304 :
							VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0040"), false , 5);
							break;
						case 2097152 :
							VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0041"), false , 5);
							break;
						case 16777216 :
							VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0043"), false , 5);
							break;
						case 67108864 :
							VIRTUAL_ShowMessageWindow(rl.LoadString("CCBB0021"), false , 5);
							break;
					}
				}
			}
			return retVal;
		}

		public bool BASE_UnlockSecurity(CBackupList bsl)
		{

			// With bit 4096 of nAppLevel clear, no password is asked and the result is true. With
			// it set, the result is true only when bsl is given and the prompt is not cancelled.
			// An exception from the prompt goes to HandleBackupError with code 3 and gives false.
			if ((CMainClass.GetInstance().nAppLevel & 4096) != 0)
			{
				if (bsl != null)
				{
					try 
					{
						PasswordPrompt pp = new PasswordPrompt();
						if (pp.ShowDialog(m_Form) != DialogResult.Cancel)
						{
							return true;
						}
					} 
					catch(Exception)
					{
						m_errors.HandleBackupError(3, null);
					}
					
				}

				return false;
			}
			return true;
		}

		/// <summary>
		/// For items whose backup drive has type 5 or 2, waits until the medium there is usable;
		/// items on other drive types are passed over. The result is false only when the user
		/// cancels a wait.
		/// </summary>
		public bool BASE_CheckCDMedia(CBackupList bsl)
		{
			CMainClass pMain = CMainClass.GetInstance();
			bool bCancel = false;
			bool MEDIA_NOT_BLANK_CD, MEDIA_NOT_BLANK_DVD, MEDIA_NOT_PRESENT, MEDIA_CD_IN_ONSITE_DRIVE, MEDIA_BLANK;

			ResourceLoader rl = ResourceLoader.GetInstance();

			for (int i=0;i<bsl.BackupItemCount;i++) 
			{
				char cDriveLetter = bsl[i].szBackupPath[0];
				uint nDriveType = Module1.GetDriveType(cDriveLetter + ":\\");
				if (nDriveType == 5 || nDriveType == 2)
				{
					
					// The current device must own the item's drive letter. Otherwise the first
					// listed device with that letter becomes current, and if none has it, bCancel
					// is set and this item's wait is skipped.
					if (pMain.pCurrentDevice.szDriveLetters.IndexOf(cDriveLetter) == -1)
					{
						for (int j=0;j<pMain.pDevice.nDeviceCount;j++)
						{
							CDevice pOtherDevice = pMain.pDevice[j];
							if (pOtherDevice.szDriveLetters.IndexOf(cDriveLetter) != -1)
							{
								pMain.pCurrentDevice = pOtherDevice;
								break;
							}
						}
						bCancel = pMain.pCurrentDevice.szDriveLetters.IndexOf(cDriveLetter) == -1;
					}

					// These flags record which prompt is showing, so each prompt appears once per
					// state instead of every second.
					MEDIA_NOT_BLANK_CD = MEDIA_NOT_BLANK_DVD =  MEDIA_NOT_PRESENT =  MEDIA_CD_IN_ONSITE_DRIVE=  MEDIA_BLANK  = false;

					if (!bCancel)
					{
						while (true)
						{

							string MDeviceName = cDriveLetter + ":\\";
							StringBuilder Mbuffer = new StringBuilder(64);
							IntPtr unused1 = new IntPtr(0);
							IntPtr unused2 = new IntPtr(0);
							IntPtr unused3 = new IntPtr(0);
							// A zero result means the drive has no readable volume, so the device
							// is asked for its media status instead.
							if (Module1.GetVolumeInformation(MDeviceName , null , 0, unused1, unused2, unused3, Mbuffer, 32) == 0)
							{
								BASE_GetMediaInfo(pMain.pCurrentDevice);
								MEDIA_NOT_PRESENT = false;
								MEDIA_CD_IN_ONSITE_DRIVE = false;

								// Status 0 shows DUPB0030, status 1 shows DUPB0031 and any other
								// status shows DUPB0032. A repeated status skips all three
								// branches because its flag is already set.
								if (!MEDIA_NOT_BLANK_CD && pMain.pCurrentDevice.pMediaInfo.MediaStatus == 0)
								{
									VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0030"), true, 0);
									MEDIA_NOT_BLANK_CD = true;
									MEDIA_NOT_BLANK_DVD = false;
									MEDIA_BLANK = false;
								}
								else if (!MEDIA_NOT_BLANK_DVD && pMain.pCurrentDevice.pMediaInfo.MediaStatus == 1)
								{
									VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0031"), true, 0);
									MEDIA_NOT_BLANK_DVD = true;
									MEDIA_NOT_BLANK_CD = false;
									MEDIA_BLANK = false;
								}
								else if (!MEDIA_BLANK && !MEDIA_NOT_BLANK_CD && !MEDIA_NOT_BLANK_DVD)
								{
									VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0032"), true, 0);
									MEDIA_BLANK = true;
									MEDIA_NOT_BLANK_CD = false;
									MEDIA_NOT_BLANK_DVD = false;
								}
							}
							else
							{
								MEDIA_NOT_BLANK_CD = false;
								MEDIA_NOT_BLANK_DVD = false;
								MEDIA_BLANK = false;
								// The readable volume's name is compared with CDFS (first four
								// characters) and with BLANK. On the first readable pass, any
								// other name ends the wait. After a CDFS or BLANK prompt, another
								// name keeps waiting until an unreadable pass clears those flags:
								// CDFS then another name loops on, while CDFS, then an unreadable
								// pass, then another name breaks.
								string deviceType = Mbuffer.ToString();
								if (!MEDIA_NOT_PRESENT && String.Compare(deviceType, 0, "CDFS", 0, 4) == 0)
								{
									VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0033"), true, 0);
									MEDIA_NOT_PRESENT = true;
								}
								else if (!MEDIA_CD_IN_ONSITE_DRIVE && String.Compare(deviceType, "BLANK") == 0)
								{
									VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0034"), true, 0);
									MEDIA_CD_IN_ONSITE_DRIVE = true;
								}
								else if (!MEDIA_NOT_PRESENT && !MEDIA_CD_IN_ONSITE_DRIVE)
								{
									break;
								}
							}

							// Pumps pending window messages so the message window stays responsive
							// and a cancel can register, then waits a second before the next pass.
							Application.DoEvents();
							
							bCancel = VIRTUAL_CheckMessageCancel();

							Thread.Sleep(1000);

							if (bCancel)
								return false;
						}					

						// This is reached only through the break above. bCancel stays true
						// afterwards, so later items on such drives skip their wait unless the
						// device switch above assigns it again.
						VIRTUAL_ShowMessageWindow(rl.LoadString("DUPB0035"), false, 0);
						bCancel = true;

						// Keeps the UI responsive for about five seconds (50 passes of 100 ms)
						// while DUPB0035 shows.
						for (uint n=50 ; n>0 ; n--) {
							Application.DoEvents();
							Thread.Sleep(100);
						}
					}
				}
			}

			return true;
		}

		public bool BASE_GetBackupSetList(CBackupList bsl, bool considerSchedule)
		{
			CBackupSet	pBackup;
			int			nSetType;
			DateTime	dt;
			Process		Proc;

			CMainClass pMain = CMainClass.GetInstance();
            CRegistryAccess reg = CRegistryAccess.GetInstance();
            ResourceLoader rl = ResourceLoader.GetInstance();

			if (bsl == null) {
				return false;
			}

			dt = DateTime.Now;

			for (int i=0 ; i<pMain.pBackup.BackupSetCount ; i++) {

				// A set joins when bit 2 of nAppLevel is set or when BASE_IsBackupSetScheduled
				// says so. With bit 2 set, the short-circuit skips that call, so its bit 128 for
				// versioned sets is not added.
				if ((pMain.nAppLevel & 2) != 0 || BASE_IsBackupSetScheduled(i , bsl, considerSchedule)) {
					pBackup = pMain.pBackup[i];

					if (pBackup.Verify != 0) {
						bsl.nBackupProcess = bsl.nBackupProcess | 4;
					}
					if (pBackup.Unattended != 0) {
						bsl.nBackupProcess = bsl.nBackupProcess | 8;
					}
					if (pBackup.Shutdown != 0) {
						bsl.nBackupProcess = bsl.nBackupProcess | 16;
					}

					// The last-backup time is stamped when the list is built, before any data is
					// copied, on the schedule object that each item below also references.
					pBackup.pSchedule.LastBackupMinute	= dt.Minute;
					pBackup.pSchedule.LastBackupHour	= dt.Hour;
					pBackup.pSchedule.LastBackupDay		= dt.Day;
					pBackup.pSchedule.LastBackupMonth	= dt.Month;
					pBackup.pSchedule.LastBackupYear	= dt.Year;

					bool bSystemBackupInSet = false;

					for (int j = 0; j < pBackup.BackupItemCount; j++) {

						bsl.AddBackupListItem(pBackup.get_SourcePath(j), pBackup.get_BackupPath(j), pBackup.Name);
						// Items share the set's exclusion list object.
						bsl[bsl.BackupItemCount - 1].pExclusions = pBackup.pExcludeList;

						// The base type is 8194 for sync, 4097 for background, otherwise 4 if
						// versioned or 1. A system backup overrides it with 9 and marks bit 1 of
						// nBackupProcess. The bits ORed below add to it: a versioned, compressed,
						// encrypted single file gives 4|64|128|32768 = 32964.
						if (pBackup.Synchronize) {
							nSetType = 8194;
						} else if (pBackup.Background) {
							nSetType = 4097;
						} else {
							nSetType = pBackup.Versioned ? 4 : 1;
						}

						if (pBackup.SystemBackup || bSystemBackupInSet) {

							nSetType = 9;
							bsl.nBackupProcess = bsl.nBackupProcess | 1;
							bSystemBackupInSet = true;
						}
						if (pBackup.Compressed != 0) {
							nSetType |= 64;
							bsl[bsl.BackupItemCount - 1].nCompressionLevel = (uint)pBackup.CompressionLevel;
							bsl[bsl.BackupItemCount - 1].nCompressionType = (uint)pBackup.CompressionType;

							// Encryption is looked at only inside the compressed branch, so an
							// uncompressed set gets no encryption bit or settings.
							if (pBackup.Encryption != 0) {
								nSetType |= 128;
								bsl[bsl.BackupItemCount - 1].nEncryptionLevel = (uint)pMain.pEncryption.Level;
								bsl[bsl.BackupItemCount - 1].nEncryptionType = (uint)pMain.pEncryption.Type;
							}
						}
						if (m_util.IsAFile(bsl[bsl.BackupItemCount - 1].szSourcePath)) {
							nSetType |= 32768;
						}

						bsl[bsl.BackupItemCount - 1].nSetType       = (uint)nSetType;

						if (pBackup.Versioned) {
							bsl[bsl.BackupItemCount - 1].nVersNum   = (uint)pBackup.VersionNumber;
							bsl[bsl.BackupItemCount - 1].nVersLimit = (uint)pBackup.VersionLimit;
						}
						// Item and set numbers are stored 1-based.
						bsl[bsl.BackupItemCount - 1].nItemNumber	= (uint)(j + 1);
						bsl[bsl.BackupItemCount - 1].nSetNumber		= (uint)(i + 1);
						bsl[bsl.BackupItemCount - 1].pSetSchedule	= pBackup.pSchedule;
						bsl[bsl.BackupItemCount - 1].nSetOptions	= (uint)pBackup.Options;
						bsl[bsl.BackupItemCount - 1].szSetID		= pBackup.BackupSetID;
					
					} 

					// Once its items are listed, the set's Scheduled flag is cleared in the
					// registry and in memory, so the next check treats the set as unscheduled.
					String szSetName = String.Format("Set {0}", (i + 1).ToString());
					reg.SetAppOption(szSetName, "Scheduled", 0);
					pBackup.Scheduled = false;
				}
			}

			// An empty list returns false. With bit 1073741824 of nBackupProcess set, only a log
			// line is written. Otherwise the user may start the program named by BAPP0012 with the
			// /LoadControlCenter /SetsWiz arguments, and this call waits until that process exits.
			if (bsl.BackupItemCount == 0) {
				if ((bsl.nBackupProcess & 1073741824) != 0) {

					CLog.Message("No Backup Sets Scheduled", 1);

				} else {

					string szMessage = rl.LoadString("DUPB0002");

					if (MessageBox.Show(szMessage, rl.LoadUntranslatedString("BAPP0001"),
										MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
					{
						szMessage = reg.GetAppInstallFolder() + rl.LoadUntranslatedString("BAPP0012");
						Proc = new Process();
						Proc.StartInfo.FileName = szMessage;
						Proc.StartInfo.Arguments = " /LoadControlCenter /SetsWiz";
						Proc.StartInfo.UseShellExecute = false;

						bool bStarted;
						try {
							bStarted = Proc.Start();
						} catch (System.ComponentModel.Win32Exception) {
							bStarted = false;
						}

						if (	bStarted == false	) {
							MessageBox.Show(rl.LoadString("DUPB0047"),
											rl.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Error);
						} else {
							Proc.WaitForExit();
							Proc.Close();
						}
					}
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// A Scheduled set always runs, and so does an unscheduled set when BackupTimePrompted is
		/// not YES. Only an unscheduled set with BackupTimePrompted YES is checked against its
		/// schedule. It is skipped when considerSchedule is false, the launch came from the
		/// launcher, the schedule Type is 0, or the device is always available. A nonzero set Type
		/// also skips it when it is not due today or has already run today.
		/// </summary>
		public bool BASE_IsBackupSetScheduled(int nSetNum , CBackupList bsl, bool considerSchedule)
		{
			CMainClass		pMain;
			CRegistryAccess	reg;
			CBackupSet		pBackup;
			CSetSchedule	pSchedule;
			bool			bTimePromptResult;
			bool			bRun	= false;

			object	valwin;
			object  valBackupLaunch;
			bool	launcherLaunch = false;

			pMain	= CMainClass.GetInstance();
			reg		= CRegistryAccess.GetInstance();
			pBackup	= pMain.pBackup[nSetNum];

			bTimePromptResult	= true;
			bRun				= false;

			valwin = reg.GetAppValue("" , "BackupTimePrompted" , false);
			if (valwin != null) {
				if (String.Compare((string)valwin , "YES") == 0) {
					bTimePromptResult = false;
				}
			}
   
			valBackupLaunch = reg.GetAppValue("" , "BackupLaunch" , false);
			if (valBackupLaunch != null) {
				if (String.Compare((string)valBackupLaunch , "Launcher") == 0) {
					launcherLaunch = true;
				}
			}

			if (pBackup.Background && pBackup.Scheduled) {
				bRun = true;
			} else if (!pBackup.Scheduled && !bTimePromptResult) {
				if (!considerSchedule || launcherLaunch) {
					return false;
				}
				pSchedule = pBackup.pSchedule;
				if (pSchedule.Type == 0)
					return false;
				if (pMain.DeviceAlwaysAvail || (pBackup.Type != 0 &&
						(!pSchedule.IsScheduledForToday() || pBackup.pSchedule.HasBeenBackedUpToday()) 
						)) {
					return false;
				}
				bRun = true;
			} else {
				bRun = true;
			}

			// Only sets that will run reach this point, and a versioned one sets bit 128 of
			// nBackupProcess.
			if (pBackup.Versioned) {
				bsl.nBackupProcess = bsl.nBackupProcess | 128;
			}

			return bRun;
		}

		public void BASE_OptimizeBackupSetList(CBackupList bsl)
		{
			// Walks backwards so a removal never shifts an index still to be visited. Of two
			// identical plain (type 1) items at 0 and 1, item 1 is removed first, and item 0 then
			// has no match left and stays.
			for (int i = bsl.BackupItemCount - 1 ; i >= 0 ; i--) {
				if (IsDuplicatedItem(i , bsl)) {
					bsl.RemoveBackupListItem(i);
				}
			}
		}

		public void BASE_UpdateReminder()
		{
			CRegistryAccess reg;
			DateTime	dt;
			string		dtString;
			int			nDay;
			int			nMonth;
			int			nYear;
			ResourceLoader rl;

			reg	= CRegistryAccess.GetInstance();
			dt	= DateTime.Now;
      
			rl = ResourceLoader.GetInstance();
			// Stores the current time as a culture-formatted string and as separate day, month and
			// year values under Settings.
			dtString = dt.ToString("G", rl.GetCulture());
 
			reg.SetAppValue("Settings", "ReminderBackup", dtString);
			nDay	= dt.Day;
			nMonth	= dt.Month;
			nYear	= dt.Year;
			reg.SetAppValue("Settings", "ReminderLastDay", nDay);
			reg.SetAppValue("Settings", "ReminderLastMonth", nMonth);
			reg.SetAppValue("Settings", "ReminderLastYear", nYear);
		}

		public void BASE_FinalizeBackup() {
		}

		// Reads what medium is in the device's drive (blank, written, none).
		public unsafe void BASE_GetMediaInfo(CDevice pDevice)
		{
			MEDIA_INFO info;

			// Created on first use so callers such as BASE_CheckCDMedia can read pMediaInfo after
			// this call. The Module1 result fills the stack struct and is copied into this object.
			if (pDevice.pMediaInfo == null)
				pDevice.pMediaInfo = new CDevice.MEDIA_INFO();

			Module1.GET_MEDIA_INFO(pDevice.pAccessString, &info);
			Module1.CopyMediaInfo(Module1.GetBBOptions(), pDevice.pMediaInfo, &info);
		}

		////////////////////////////////////////////////////////////
		///////////////// Backup Helper Functions //////////////////
		////////////////////////////////////////////////////////////

		private bool IsDuplicatedItem(int nCurrentItem , CBackupList bsl)
		{
			// Items with bit 64 or 4 in nSetType are matched only against items of their own set;
			// all others are matched against every item in the list.
			if ((bsl[nCurrentItem].nSetType & (64u | 4u)) == 0) {
				return IsDuplicatedItemCrossSet(nCurrentItem , bsl);
			} else {
				return IsDuplicatedItemInTheSameSet(nCurrentItem , bsl);
			}
		}

		private bool IsDuplicatedItemInTheSameSet(int nCurrentItem , CBackupList bsl)
		{
			for (int i = 0 ; i < bsl.BackupItemCount ; i++) {
				if (i != nCurrentItem && bsl[i].nSetNumber == bsl[nCurrentItem].nSetNumber) {
					// Any match within the same set counts, whatever the other item's type.
					if (IsTheSameSourceAndDest(nCurrentItem , i , bsl) || IsSubset(nCurrentItem , i , bsl)) {
						return true;
					}
				}
			}
			return false;
		}

		private bool IsDuplicatedItemCrossSet(int nCurrentItem , CBackupList bsl)
		{
			for (int i = 0 ; i < bsl.BackupItemCount ; i++) {
				if (i != nCurrentItem) {
					if (IsTheSameSourceAndDest(nCurrentItem , i , bsl) || IsSubset(nCurrentItem , i , bsl)) {

						// A match removes the current item when it has bit 1 without bit 2 (types
						// 1, 9, 4097), or when both items have bit 2 (type 8194). A bit-2 item
						// whose only match lacks bit 2 is kept.
						if ((bsl[nCurrentItem].nSetType & 1u) != 0 &&
									(bsl[nCurrentItem].nSetType & 2u) == 0) {
							return true;
						}
						if ((bsl[nCurrentItem].nSetType & 2u) != 0 &&
								(bsl[i].nSetType & 2u) != 0) {
							return true;
						}
					} 
				}
			}
			return false;
		}

		private bool IsTheSameSourceAndDest(int nCurrentItem , int nItemIndex , CBackupList bsl)
		{
			// Destination and source paths are compared without regard to case through ToUpper.
			if (String.Compare(bsl[nCurrentItem].szBackupPath.ToUpper() , bsl[nItemIndex].szBackupPath.ToUpper()) == 0 && 
						String.Compare(bsl[nCurrentItem].szSourcePath.ToUpper() , bsl[nItemIndex].szSourcePath.ToUpper()) == 0) {
				return true;
			}
			return false;

		}

		/// <summary>
		/// True when both items have the same destination, the other item's source is a folder, and
		/// the current item's path name starts with that folder's path name. Two items backing up
		/// the same folder therefore match each other.
		/// </summary>
		private bool IsSubset(int nCurrentItem , int nItemIndex , CBackupList bsl)
		{
			if (String.Compare(bsl[nCurrentItem].szBackupPath.ToUpper() , bsl[nItemIndex].szBackupPath.ToUpper()) != 0) {
				return false;
			}
			if (!m_util.IsAFolder(bsl[nItemIndex].szSourcePath)) {
				return false;
			}
			String szCurrentPath = m_util.GetPathName(bsl[nCurrentItem].szSourcePath);
			String szItemPath =  m_util.GetPathName(bsl[nItemIndex].szSourcePath);

			if (szCurrentPath.StartsWith(szItemPath))
			{
				return true;
			}

			return false;
		}
	}
}
