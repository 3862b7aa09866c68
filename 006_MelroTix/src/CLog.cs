/*
 * Writes the text log of backup runs. Static writers append to the log at m_szLogPath, while the
 * per-run lists go to the .lst file at m_szTempLogPath2. Both paths are static and set by the CLog
 * constructor, so until a CLog exists, LogLine receives null and writes nothing. GetLogAddress
 * keeps one shared instance, but each new CLog resets the same static paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Text;
using GalmeNia;

namespace MelroTix 
{
	public partial class CLog
	{

		/// <summary>
		/// Static, so every CLog built overwrites it with the same working-folder path.
		/// </summary>
		public static String m_szLogPath;
		/// <summary>
		/// An instance field; the lists below are written to the static m_szTempLogPath2 instead.
		/// </summary>
		public String m_szTempLogPath;
		public static string m_szTempLogPath2;
		public static bool bScanError			= false;
		/// <summary>
		/// Numbers logged file errors across all instances; the first error resets the header flag
		/// below.
		/// </summary>
		public static int m_nLoggedErrorCount   = 0;
		private static bool m_bErrorHeaderLogged = false;
		/// <summary>
		/// One entry per error code, set to 1 once that code is seen. Codes outside 0 to 65535
		/// throw IndexOutOfRangeException.
		/// </summary>
		public byte[] btErrors;
		public static CLog m_CLog				= null;

		public int nLoggingLevel;

		// The levels a message is written with.
		public enum eMessages
		{
			LOG_ERROR = 2,
		}

		// The backup log is the working folder's file that BBBackup and BBTechRepair open
		// (BAPP0022); the lists of one run (errors, purged data, open files, version purges)
		// gather in a temporary file beside it until FinalizeLog adds them to the log.
		public CLog()
		{
			CRegistryAccess reg = CRegistryAccess.GetInstance();
			object nValue;

			m_szLogPath = reg.GetAppWorkingFolder() + ResourceLoader.GetInstance().LoadUntranslatedString("BAPP0022");
			m_szTempLogPath = m_szLogPath + ".tmp";
			m_szTempLogPath2 = m_szLogPath + ".lst";
			btErrors = new byte[0x10000];

			// Stays 0 when DetailedLog is absent.
			nValue = reg.GetAppValue("TechRepair", "DetailedLog", false);
			if (nValue != null)
			{
				nLoggingLevel = (Int32)nValue;
			}
		}

		// Description:
		//		Get CLog instance
		public static CLog GetLogAddress()
		{
			if (m_CLog == null)
			{
				m_CLog = new CLog();
			}

			return m_CLog;
		}

		public bool FileError(int nErrorCount , string szFileName , int nError , int nType)
		{
			string szTemp, szOemPath;
			szOemPath = Environment.SystemDirectory + "\\config\\";
			// Files under the system config folder, and NTUSER.DAT files other than the network
			// service profile's, return false. Paths containing one of the fixed fragments below
			// return true without logging. Other files are counted, marked in btErrors and written
			// to the .lst list according to nType.
			if (String.Compare(szFileName.ToUpper() , 0 , szOemPath.ToUpper() , 0 , szOemPath.Length) == 0) {
				return false;
			}
			szTemp = szFileName.ToUpper();

			if (szTemp.IndexOf("NTUSER.DAT") != -1 && szTemp.IndexOf("\\SERVICEPROFILES\\NETWORKSERVICE\\NTUSER.DAT") == -1) {
				return false;
			}
			if (szTemp.IndexOf("\\MICROSOFT\\WINDOWS\\USRCLASS.DAT") != -1) {
				return true;
			}
			if (szTemp.IndexOf("\\INDEX.DAT") != -1) {
				return true;
			}
			if (szTemp.IndexOf("\\SYSTEM32\\WBEM\\REPOSITORY\\") != -1) {
				return true;
			}
			if (szTemp.IndexOf("\\SCHEDLGU.TXT") != -1) {
				return true;
			}
			if (szTemp.IndexOf("\\WINDOWSUPDATE.LOG") != -1) {
				return true;
			}
			if (szTemp.IndexOf("\\PASSWD.LOG") != -1) {
				return true;
			}
			if (szTemp.IndexOf("\\SERVICEPROFILES\\NETWORKSERVICE\\NTUSER.DAT") != -1) {
				return true;
			}

			if (btErrors[nError] == 0) {
				btErrors[nError] = 1;
			}
			szTemp = "";

			m_nLoggedErrorCount++;

			if (m_nLoggedErrorCount == 1) {
				m_bErrorHeaderLogged = false;
			}

			// Error 32 is counted and numbered but writes neither the header nor a line, so the
			// printed numbers can skip.
			if (!m_bErrorHeaderLogged && nError != 32) {
				m_bErrorHeaderLogged = true;
				LogLine("\r\n== #  Error Type   Path =================", m_szTempLogPath2);
			}

			switch (nType) {

				case 0:
					if (nError != 0) {
						szTemp = string.Format("{0,4}) {1,4}  copy   {2}", m_nLoggedErrorCount.ToString(), nError.ToString(), szFileName);
					} else {
						szTemp = string.Format("{0,4}) {1}", m_nLoggedErrorCount.ToString(), szFileName);
					}
					break;

				case 1:
					szTemp = string.Format("{0,4}) {1,4}  verify {2}", m_nLoggedErrorCount.ToString(), nError.ToString(), szFileName);
					break;

				case 2:
					szTemp = string.Format("{0,4}) {1,4}  purge  {2}", m_nLoggedErrorCount.ToString(), nError.ToString(), szFileName);
					break;

				case 3:
					// Turns a path under \BounceBack\ back into its source path, with the letter
					// after that folder as the drive. Example: E:\BounceBack\C\f.txt gives nStart
					// 14, the first character becomes C, and removing 13 characters from index 2
					// leaves C:\f.txt.
					int nStart = szFileName.IndexOf("\\BounceBack\\") + 12;
					StringBuilder szNewPath = new StringBuilder(szFileName);
					szNewPath[0] = szNewPath[nStart];
					szNewPath.Remove(2, nStart - 1);
					szTemp = string.Format("{0,4}) 0000  open   {1}", m_nLoggedErrorCount.ToString(), szNewPath.ToString());
					break;

				case 4:
					szTemp = string.Format("{0,4}) {1,4}  scan   {2}", m_nLoggedErrorCount.ToString(), nError.ToString(), szFileName);
					break;
			}
			// An nType that is not listed leaves szTemp empty, which writes a blank line.
			if (nError != 32)
			{
				LogLine(szTemp, m_szTempLogPath2);
			}

			return true;
		}

		public static void ScanError(String szMessage)
		{
			// The first call writes the section header before the message; later calls put a blank
			// line before each message.
			if (!bScanError) {
				bScanError = true;
				LogLine(String.Format("\r\n============ Scanning Errors ============", szMessage), m_szLogPath);
				LogLine(String.Format("{0}", szMessage), m_szLogPath);
			} else {
				LogLine(String.Format("\r\n{0}", szMessage), m_szLogPath);
			}
		}

		public void PurgeList(int nErrorCount , string szFileName)
		{
			// Callers number purged files from 1, since the section header is written only when
			// nErrorCount is 1.
			if (nErrorCount == 1) {
				LogLine("\r\n============= Data Purged ===============\r\n", m_szTempLogPath2);
			}
			LogLine(String.Format("{0,4}) {1}", nErrorCount.ToString(), szFileName.ToString()), m_szTempLogPath2);
		}

		public void ResidentFileHeader()
		{
			LogLine("\r\n======== Open Files Captured ============", m_szTempLogPath2);
		}

		public static void LogVersionPurgeHeader()
		{
			LogLine("\r\n========= Version Purge Process =========\r\n\r\n------ Set Info ------  ------- Versions -------  -------------------- Data ----------------------\r\nSet#  Set Name          Versions  Limit  Removed  Files Moved  Files Del  New Folders  Folders Del", m_szTempLogPath2);
		}


		// Appends one line to a log file; before a log is opened there is no file to write to.
		public static void LogLine(String szLine, String szPath)
		{
			if (szPath != null)
			{
				// Each call opens the file, appends and closes it, creating the file if needed.
				File.AppendAllText(szPath, szLine + "\r\n");
			}
		}

		public static void Message(String szMessage, uint nLevel)
		{
			// Every line gets a timestamp prefix.
			LogLine(String.Format("{0}  {1}", GetCurrentDateAndTime(), szMessage), m_szLogPath);
		}

		// Closes the log of a backup run: what was backed up, how much, and the lists the run
		// gathered.
		public void FinalizeLog(CBackupList bsl, ulong n64Amount)
		{
			LogLine(String.Format("\r\n================ {0} ================", GetCurrentDateAndTime()), m_szLogPath);
			for (int i = 0; i < bsl.BackupItemCount; i++)
			{
				LogLine(String.Format("{0}: {1} -> {2}", bsl[i].szSetName, bsl[i].szSourcePath, bsl[i].szBackupPath), m_szLogPath);
			}
			LogLine(String.Format("Files: {0}  Bytes: {1}  Errors: {2}", bsl.bpProgress.nCurrentFiles, n64Amount, bsl.bpProgress.nFileErrors), m_szLogPath);

			// Copying the list file and then deleting it makes the next run's lists start empty.
			if (File.Exists(m_szTempLogPath2))
			{
				LogLine(File.ReadAllText(m_szTempLogPath2), m_szLogPath);
				File.Delete(m_szTempLogPath2);
			}
		}

		private static string GetCurrentDateAndTime()
		{
			DateTime dt = DateTime.Now;
			// 12-hour time with an AM/PM designator, for example 02:05:00 PM. The designator
			// follows the current culture.
			return dt.ToString("yyyy-MM-dd hh:mm:ss tt");
		}
	}
}
