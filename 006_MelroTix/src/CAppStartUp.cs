/*
 * Startup checks for the application, held in one shared instance from GetInstance. The
 * constructor records the command line and the Windows version. Later calls read setup choices
 * from the registry and hold a named mutex so only one copy runs per instance number. When a
 * non-admin user runs a registered copy, CheckForAdminLaunch starts another executable and waits
 * for it. Other calls tidy registry values and files left by setup, and the Internet Technician
 * methods build a client log from the setup values and IDs kept under Settings\Setup, writing new
 * IDs back there.
 */
namespace MelroTix
{
	using System;
	using System.ComponentModel;
	using System.Text;
	using System.Data;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.IO;
	using System.Threading;
	using Microsoft.Win32;
	using GalmeNia;

	public partial class CAppStartup
	{
		/// <summary>
		/// Stays referenced once CheckThreadSynchronization succeeds, so this process keeps
		/// ownership and a later copy checking the same instance number has to wait on it.
		/// </summary>
		public System.Threading.Mutex m_pMutex;

		/// <summary>
		/// Arguments after the program path, rejoined with single spaces and quoted where they
		/// contain a space; CheckForAdminLaunch forwards it to the relaunched process.
		/// </summary>
		public string m_szCommandLine;
		/// <summary>
		/// Bit flags; ActivateLauncher starts the launcher only while the bit with value 2 is
		/// clear.
		/// </summary>
		public int m_nAppLevel;
		public int m_nLangID; // Our language
		/// <summary>
		/// Set by CheckForAdminLaunch from CUtil.IsUserAdmin; false until that runs.
		/// </summary>
		public Boolean m_bUserAdmin;

		public string strVersion;
		public string strBuild;
		public int m_nMajor;
		public int m_nMinor;
		public string m_szOS;
		public UInt64 m_n64Ram;
		public int m_nHelpCookie;
		public int m_nTrialDays;

		/// <summary>
		/// These four hold YES/NO values read by GetINISettings and stay false until it runs.
		/// </summary>
		public bool m_bNoSettingsAccess;
		public bool m_NoFirstBackup;
		public bool m_bAutoLaunchOnConnection;
		public bool m_bShowRegisterPage;	// if for whatever reason app has no key, and needs to register

		private bool m_bITEnable; //whether Internet Technician should store data on this machine
		private ELVOFEN.Client pITClientData;

		/// <summary>
		/// Created on the first GetInstance call and reused afterwards; the constructor is private,
		/// so GetInstance is the way to get one.
		/// </summary>
		private static CAppStartup s_pOnlyInstance = null;
		public static CAppStartup GetInstance()
		{
			if(s_pOnlyInstance == null)
			{
				s_pOnlyInstance = new CAppStartup();
			}
			return s_pOnlyInstance;
		}

		// What the program was started with and on which Windows: m_nMajor has the Windows bit
		// (0x08 XP, 0x10 Vista, 0x20 Windows 7 and later), m_nMinor the digit of its service
		// pack ('0' without one).
		private CAppStartup()
		{
			OperatingSystem os = Environment.OSVersion;
			string[] szArgs = Environment.GetCommandLineArgs();
			string szServicePack = os.ServicePack;

			m_szCommandLine = "";
			// Index 0 is the program path, so it is skipped; for the arguments {app.exe, /a, my
			// file} the result is /a "my file".
			for(int i=1; i<szArgs.Length; i++)
			{
				m_szCommandLine += (szArgs[i].IndexOf(' ') != -1) ? string.Format(" \"{0}\"", szArgs[i]) : " " + szArgs[i];
			}
			// Removes the leading space added before the first argument; with no arguments the
			// text stays empty.
			m_szCommandLine = m_szCommandLine.Trim();

			if(os.Platform == PlatformID.Win32NT)
			{
				if(os.Version.Major == 5)
					m_nMajor = 0x08;
				else if(os.Version.Major == 6 && os.Version.Minor == 0)
					m_nMajor = 0x10;
				else if(os.Version.Major >= 6)
					m_nMajor = 0x20;
			}
			// Stores the character code of the last character of the service pack string, so
			// "Service Pack 2" gives '2' (50) and a null or empty string gives '0' (48);
			// FixupInstallShieldProblem compares against these codes.
			m_nMinor = (szServicePack != null && szServicePack.Length > 0) ? szServicePack[szServicePack.Length-1] : '0';
		}

		// One copy of a program at a time: the first takes the mutex of its instance number; a
		// later one waits up to nTimeout milliseconds for it and is refused if it is still held.
		public bool CheckThreadSynchronization(int nInstance, int nTimeout)
		{
			bool bCreated;

			// Asks for initial ownership; bCreated is true only when this call made the mutex, and
			// then this thread already owns it.
			m_pMutex = new Mutex(true, string.Format("TALDAREN-{0}", nInstance), out bCreated);
			if(!bCreated)
			{
				// The mutex already existed, so wait up to nTimeout milliseconds (0 checks once)
				// and report whether ownership was gained.
				bCreated = m_pMutex.WaitOne(nTimeout, false);
			}
			return bCreated;
		}

		// The settings that setup kept from its INI file under Settings\Setup (YES or NO).
		public void GetINISettings(bool bRequire)
		{
			CRegistryAccess cReg = CRegistryAccess.GetInstance();

			// A missing value comes back as null, which never equals YES, so absent settings read
			// as false.
			m_bNoSettingsAccess = "YES".Equals(cReg.GetAppValue("Settings\\Setup", "NoSettingsAccess", bRequire));
			m_NoFirstBackup = "YES".Equals(cReg.GetAppValue("Settings\\Setup", "NoFirstBackup", bRequire));
			m_bAutoLaunchOnConnection = "YES".Equals(cReg.GetAppValue("Settings\\Setup", "AutoLaunchOnConnection", bRequire));
			// Inverted test: only an explicit NO hides the register page, so a missing value
			// leaves it shown.
			m_bShowRegisterPage = !"NO".Equals(cReg.GetAppValue("Settings\\Setup", "ShowRegisterPage", bRequire));
		}

		//---------------------------------------------------------------------
		//---------------------------------------------------------------------
		// This function tests to see if the user is an administrator.  If not
		// it relaunches the admin version and terminates the current process.
		//---------------------------------------------------------------------

		public void CheckForAdminLaunch()
		{
			string szAdminPath = null;
			ResourceLoader rl;
			string szRegBlock;
			CRegistryAccess cReg;
			object oSetupVal;
			object oCodeVal;
			CErrors cErrors = new CErrors();

			CUtil util=CUtil.GetInstance();
			// Set before any branch so m_bUserAdmin is filled on every path, including the early
			// return.
			m_bUserAdmin=CUtil.IsUserAdmin();

			cReg=CRegistryAccess.GetInstance();

			// Need to pop the admin TALDAREN window if we are not an admin
			// and if this is NOT the admin version.
			//
			oSetupVal=cReg.GetAppValue("Settings\\Setup","MachineZone",false);
			oCodeVal =cReg.GetAppValue("Settings\\Setup","MachineCode",false);

			if(oSetupVal!=null && oCodeVal!=null) // Key Found is defined as existance of these two values.
			{
				// An administrator on a registered machine needs no relaunch and carries on in
				// this process.
				if(m_bUserAdmin)
				{
					return;
				}

				szRegBlock=ResourceLoader.GetInstance().LoadUntranslatedString("BAPP0005");
				// A match of the first resource string in the executable path picks instance 1;
				// the zero timeout means a held mutex leads straight to Module1.exit(1) rather
				// than a wait.
				if(-1!=Application.ExecutablePath.IndexOf(szRegBlock))
				{
					if(CheckThreadSynchronization(1,0))
					{
						szAdminPath="TALDAREN-1";
					}
					else
					{
						Module1.exit(1);
					}
				}
				
				szRegBlock=ResourceLoader.GetInstance().LoadUntranslatedString("BAPP0004");
				// Checked only when the first match did not set szAdminPath, so this method takes
				// at most one mutex.
				if(szAdminPath==null && -1!=Application.ExecutablePath.IndexOf(szRegBlock))
				{
					if(CheckThreadSynchronization(2,0))
					{
						szAdminPath="TALDAREN-2";
					}
					else
					{
						Module1.exit(1);
					}
				}
                        
				// relaunch the admin version.
				if(szAdminPath!=null)
				{
					rl=ResourceLoader.GetInstance();
					try
					{
						// We want to make the information needed on the
						// launcher logon page as this process is just
						// closed and started again.

						SaveLoggedOnProfileName();

						string szExePath;
						szExePath=cReg.GetAppInstallFolder();
						// The executable path is the install folder joined directly to the
						// resource name, so the folder text has to end with a path separator, as
						// InitializeTrial also assumes.
						szExePath=string.Format("{0}{1}",szExePath, rl.LoadUntranslatedString("BAPP0010"));

						Process p=new Process();
						p.StartInfo.FileName=szExePath;
						// The relaunched copy gets the TALDAREN-n name first, then this process's
						// own arguments; with none, the argument string ends in a space.
						p.StartInfo.Arguments=String.Format("{0} {1}",szAdminPath, m_szCommandLine);
						p.StartInfo.UseShellExecute=false;

						if(p.Start())
						{
							// This process blocks until the relaunched one ends, then calls
							// Module1.exit(1) instead of carrying on.
							p.WaitForExit();
							p.Close();
							Module1.exit(1);
						}
						else
						{
							MessageBox.Show( rl.LoadString("DUPB0047"), rl.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
					}
					catch (System.Exception eX)
					{
						// A failure while starting is reported and the method returns, so startup
						// continues in this process as the non-admin copy.
						cErrors.HandleMiscError(rl.LoadString("DUPB0047"));
						return;
					}                        
				}
			} // key found
			else
			{
				// Without both key values nothing is relaunched; only the current user name is
				// stored, as SaveLoggedOnProfileName does.
				cReg.SetAppValue("","Logon",Environment.UserName);
			}
		}

		public void SaveLoggedOnProfileName()
		{
			CRegistryAccess cReg = CRegistryAccess.GetInstance();

			cReg.SetAppValue("","Logon",Environment.UserName);
		}


		//===========================================================================
		// function:	GetSoftwareVersion()
		//
		// returns:	version string, or null if not found
		//
		// Purpose:		Returns typical software version string#.#.#
		//
		//===========================================================================

		public string GetSoftwareVersion()
		{
			ResourceLoader app = ResourceLoader.GetInstance();
			string szVal;
            string szKey;

			// App Paths entry for the application under HKEY_LOCAL_MACHINE; null is returned when
			// the key or its VersionNumber value is missing, and an opened key is closed by the
			// using block.
			szKey="SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + app.LoadUntranslatedString("BAPP0003");

			RegistryKey oKey = Registry.LocalMachine.OpenSubKey(szKey);
			if (oKey == null)
				return null;
			object o;
			using (oKey)
				o = oKey.GetValue("VersionNumber");
			if (o == null)
				return null;
			szVal = o.ToString();

			return o.ToString();
		}

        public string GetSoftwareBuild()
        {
            ResourceLoader app = ResourceLoader.GetInstance();
            string szVal;
            string szKey;

            // Same key as GetSoftwareVersion, reading BuildNumber instead.
            szKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\"+app.LoadUntranslatedString("BAPP0003");

            RegistryKey oKey = Registry.LocalMachine.OpenSubKey(szKey);
            if (oKey == null)
                return null;
            object o;
            using (oKey)
                o = oKey.GetValue("BuildNumber");
            if (o == null)
                return null;
            szVal = o.ToString();

            return o.ToString();
        }	


		public void InitializeTrial()
		{
			CRegistryAccess cReg;
			FileInfo pFile;
			ResourceLoader app;
			StreamReader pFileReader;
			string szInstallFolder;
            string szVal;
            int nVal;

			cReg=CRegistryAccess.GetInstance();
			szInstallFolder=cReg.GetAppInstallFolder();

			szInstallFolder +="BBLicense.dat";
			pFile=new FileInfo(szInstallFolder);

			// Without the license file the trial values in the registry are left as they are.
			if(pFile.Exists)
			{
				pFileReader=File.OpenText(szInstallFolder);
				szVal=pFileReader.ReadLine();
				pFileReader.Close();
				app=ResourceLoader.GetInstance();
				// The whole first line is stored as Progress before it is trimmed.
				cReg.SetMiscValue(string.Format("{0}\\{1}", "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths", app.LoadUntranslatedString("BAPP0003")), "Progress", szVal);
				// The first 16 characters are dropped and the rest must be a decimal integer,
				// stored as TPD: 16 characters followed by 30 store 30, while a line shorter than
				// 16 characters makes Remove throw.
				szVal=szVal.Remove(0,16);
				nVal=System.Convert.ToInt32(szVal);
				cReg.SetMiscValue(string.Format("{0}\\{1}", "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths", app.LoadUntranslatedString("BAPP0003")), "TPD", nVal);
			}
		}

		public void FixupUninstall()
		{
			CRegistryAccess cReg;
			string szKeyName;
			int nIndex;
			ResourceLoader app;
			string szSysDir;
			string szDisplayName;
			object oVal;
			string szFullUninstallPath;

			cReg=CRegistryAccess.GetInstance();
			// Subkeys are fetched one index at a time from 0 until EnumerateRegKey returns null.
			szKeyName=cReg.EnumerateRegKey("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall",0,false);
			nIndex=1;
			app=ResourceLoader.GetInstance();

			while(szKeyName!=null)
			{
				szFullUninstallPath=string.Format("{0}\\{1}", "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall", szKeyName);
				oVal=cReg.GetMiscValue(szFullUninstallPath, "DisplayName");
				if(oVal!= null)
				{
					// Only the first entry whose DisplayName equals the application name, compared
					// case-sensitively, gets its UninstallString pointed at a program in the
					// system directory; the loop then stops.
					if(0==string.Compare((string)oVal,app.LoadUntranslatedString("BAPP0001")))
					{
						szSysDir=string.Format("{0}\\{1}",Environment.SystemDirectory,app.LoadUntranslatedString("BAPP0028"));
						cReg.SetMiscValue(szFullUninstallPath, "UninstallString", szSysDir);
						break;
					}
				}
				szKeyName=cReg.EnumerateRegKey("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall",nIndex,false);
				nIndex++;
			}
		}

		public void ConvertIdeSetting()
		{
			CRegistryAccess cReg;
			string[] szKeys;
			int nIndex;
			string szDevKey;
			object oVal;
			byte[] szOutput;
			CUtil util;

			cReg=CRegistryAccess.GetInstance();
            szKeys = cReg.EnumerateAllRegKeys("Device", true);

            if(szKeys!= null)
            {
                for(nIndex=0; nIndex<szKeys.Length; ++nIndex)
                {
                    szDevKey=string.Format("Device\\{0}", szKeys[nIndex]);

                    oVal=cReg.GetAppValue(szDevKey, "IDE Setting", false);

                    if(oVal!= null)
                    {
                        // Only values still stored as strings are converted; a value already
                        // rewritten as bytes is skipped, so running this again does not encrypt
                        // twice.
                        if(cReg.GetAppValueKind(szDevKey, "IDE Setting", false)== Microsoft.Win32.RegistryValueKind.String)
                        {
                            util= CUtil.GetInstance();
                            szOutput=util.Encrypt((string)oVal);
                            cReg.DeleteAppValue(szDevKey, "IDE Setting");
                            cReg.SetAppValue(szDevKey, "IDE Setting", szOutput);
                        }
                    }
                }
            }
		}

		public void DisableProgramAccess()
		{
			// Does nothing unless GetINISettings read NoSettingsAccess as YES.
			if(m_bNoSettingsAccess == true)
			{
				CRegistryAccess cReg = CRegistryAccess.GetInstance();
				string szPath;
				ResourceLoader app;

				app = ResourceLoader.GetInstance();

				szPath = new string('\0', 300);
				System.Text.StringBuilder cTemp = new StringBuilder(300);

				// 23 is CSIDL_COMMON_PROGRAMS, the all-users Start menu Programs folder.
				Module1.SHGetSpecialFolderPath(0, szPath, 23, false);
				// Cuts the text at the first NUL so only the path remains; if no path was written,
				// the result is an empty string.
				szPath = szPath.Remove(szPath.IndexOf("\0"), 300 - szPath.IndexOf("\0"));

				szPath = string.Format("{0}\\{1}\\{2}", szPath, app.LoadUntranslatedString("BAPP0001"), app.LoadUntranslatedString("BAPP0032"));

				if(System.IO.File.Exists(szPath))
				{
					// Attributes are reset first so a read-only file can still be deleted.
					System.IO.File.SetAttributes(szPath, System.IO.FileAttributes.Normal);
					System.IO.File.Delete(szPath);
				}
				// The launcher is notified whether or not the file existed.
				CUtil.GetInstance().NotifyLauncher(8);
			}
		}

		public void ActivateLauncher()
		{
			ResourceLoader app;
			CRegistryAccess cReg;
			string szCommandLine;
			CUtil util = CUtil.GetInstance();

			// For an m_nAppLevel of 1 the launcher starts; for 2 or 3 it does not.
			if(0 == (m_nAppLevel & 2))
			{
				cReg = CRegistryAccess.GetInstance();
				app = ResourceLoader.GetInstance();
				szCommandLine = string.Format("{0}{1}", cReg.GetAppInstallFolder(), app.LoadUntranslatedString("BAPP0025"));
                util.LaunchNewProcess(szCommandLine, "", false);
			}
		}

		/// <summary>
		/// Parses hex bytes separated by single spaces and stores them as the binary value szValue
		/// under Security. A first pass counts tokens to size the array, a second converts each in
		/// base 16: "0A FF 10" gives the three bytes 0x0A, 0xFF and 0x10. A single trailing space
		/// adds no token, and empty input stores an empty array.
		/// </summary>
		public void GetBinaryData(StringBuilder cString, string szValue)
		{
			int nIndex;
			int nCtr;

			nCtr=0;
			nIndex=0;
			if(cString.Length > 0)
			{
				do
				{
					while((nIndex < cString.Length) && (32!=cString[nIndex]))
					{
						++nIndex;
					}
					// Steps over the space that ends the token; the loop stops once past the last
					// character.
					++nIndex;
					++nCtr;
				} while(nIndex < cString.Length);
			}
			byte[] pByteData = new byte[nCtr];

			int nByteIndex;
			nByteIndex =0;			
			nIndex=0;

			System.Text.StringBuilder cEntry;

			if(cString.Length > 0)
			{
				do
				{
					cEntry = new System.Text.StringBuilder (8);
					while((nIndex < cString.Length) && (32!=cString[nIndex]))
					{
						cEntry.Append(cString[nIndex]);
						++nIndex;
					}
					++nIndex;
					pByteData[nByteIndex]= Convert.ToByte(cEntry.ToString(), 16);
					++nByteIndex;
				} while(nIndex < cString.Length);
			}
			CRegistryAccess cReg;

			cReg=CRegistryAccess.GetInstance();
			cReg.SetAppValue("Security",szValue,pByteData);

		}

		public void FixupInstallShieldProblem()
		{
			CRegistryAccess cReg;
			string szInstallPath;
			int nMinor;
			int nMajor;
			FileInfo pFile;

			cReg=CRegistryAccess.GetInstance();
			szInstallPath=cReg.GetAppInstallFolder();

			// Acts only on the XP bit of m_nMajor; m_nMinor holds the character code of the
			// service pack digit, so 48-50 mean '0'-'2' and 51-53 mean '3'-'5'.
			nMajor = m_nMajor & 8;
			if(nMajor!= 0)
			{
				nMinor = m_nMinor;
				switch(nMinor)
				{
					case 48:
					case 49:
					case 50:
					{
						szInstallPath+="BBShadow.exe";
						break;
					}
				}
			}

			if(nMajor!= 0)
			{
				nMinor = m_nMinor;
				switch(nMinor)
				{
					case 51:
					case 52:
					case 53:
					{
						szInstallPath+="BBShadowXP.exe";
						break;
					}
				}
			}

			// If neither case matched, the path is still the install folder, and FileInfo.Exists
			// is false for a folder, so nothing is deleted.
			pFile=new FileInfo(szInstallPath);
			if(pFile.Exists)
			{
				pFile.Delete();
			}
		}


		public int TrialDaysRemaining 
		{
			get
			{
				return m_nTrialDays;
			}
			set
			{
				m_nTrialDays = value;
			}
		}


		//---------------------------------------------------------------------
		//---------------------------------------------------------------------

		private void ITAddNewSetupDataToClientLog()
		{
			// Makes sure the Internet Technician client log exists and holds setup data. A missing
			// log is first created from a template stamped with the local client ID. Then, when
			// the loaded setup has no database ID, its setup entry is rebuilt from the registry
			// and saved, and the send-dirty flag is raised.
			string szLogFile;
			string szLocalID;

			ELVOFEN.XML pXML = new ELVOFEN.XML();
			CUtil util = CUtil.GetInstance();

			szLogFile = util.ITGetClientLogFileName();

			if (szLogFile != null)
			{
				if (!new System.IO.FileInfo(szLogFile).Exists)
				{
					szLocalID = util.ITGetClientLocalID();

					// One retry after 50 ms; if the ID is still empty, no log is created and the
					// method ends.
					if (szLocalID == null || szLocalID.Length == 0)
					{
						Thread.Sleep(50);
						szLocalID = util.ITGetClientLocalID();
					}

					if(szLocalID == null || szLocalID.Length == 0)
					{
						return;
					}

					pITClientData.m_sLogFileName = szLogFile;
					pITClientData.m_CBase.LocalID = szLocalID;
					pXML.CreateTemplateFile(pITClientData);
					pXML.SaveToFile(szLogFile);
				}

				if (pXML.CreateClient(szLogFile))
				{
					if (pITClientData.m_Setup.databaseID == null || pITClientData.m_Setup.databaseID.Length == 0)
					{
						// An existing local ID means a setup entry may already be in the log; it
						// is deleted so the entry added below replaces it.
						if (pITClientData.m_Setup.LocalID != null && pITClientData.m_Setup.LocalID.Length != 0)
						{
							ELVOFEN.EntryInfo info = new ELVOFEN.EntryInfo();
							info.localID = pITClientData.m_Setup.LocalID;
							info.entryName = "bb_client_setup";
							pXML.DeleteEntry(info);
						}
						else
						{
							// That local ID is unique may end up needing to check against
							// the database to be sure the number is never duplicated.
							pITClientData.m_Setup.LocalID = util.GetUniqueLocalID();
							// The new ID goes to the registry before the read below, so
							// ITReadSetupDataFromRegistry reads it back instead of replacing it.
							ITWriteSetupIDToRegistry(pITClientData);
						}

						ITReadSetupDataFromRegistry(pITClientData);
						pXML.AddNewClientSetupData(pITClientData.m_Setup);
						pXML.SaveToFile(szLogFile);
						util.ITSetFlag("Send Flags - Dirty", 1);
					}
				}
			}
		}

		//---------------------------------------------------------------------
		//
		// Read data that the application has setup for us.
		//

		private void ITReadSetupDataFromRegistry(ELVOFEN.Client pClient)
		{
			// IDs are replaced only by non-empty registry values, so an ID already set on pClient
			// survives a missing value. Each flag becomes "true" only for an exact YES and "false"
			// otherwise, including when the value is missing.
			string szKey;

			CRegistryAccess cReg;

			cReg = CRegistryAccess.GetInstance();
			szKey="Settings\\Setup";

				object oVal = cReg.GetAppValue(szKey, "Local ID", false);
				if ( (oVal != null) && !oVal.Equals(""))
				{
					pClient.m_Setup.LocalID = oVal as string;
				}

				oVal = cReg.GetAppValue(szKey, "Database ID", false);
				if ( (oVal != null) && !oVal.Equals(""))
				{
					pClient.m_Setup.databaseID = oVal as string;
				}

				oVal = cReg.GetAppValue(szKey, "BlockNetworkAccess", false);
				if ( (oVal != null) && oVal.Equals("YES"))
					pClient.m_Setup.BlockNetwork = "true";
				else
					pClient.m_Setup.BlockNetwork = "false";

				oVal = cReg.GetAppValue(szKey, "BlockSecurityAccess", false);
				if ( (oVal != null) && oVal.Equals("YES"))
					pClient.m_Setup.BlockSecurity = "true";
				else
					pClient.m_Setup.BlockSecurity = "false";

				oVal = cReg.GetAppValue(szKey, "FormatterExpandDisk", false);
				if ( (oVal != null) && oVal.Equals("YES"))
					pClient.m_Setup.ExpandDisk = "true";
				else
					pClient.m_Setup.ExpandDisk = "false";

				oVal = cReg.GetAppValue(szKey, "FormatterResizeFAT32", false);
				if ( (oVal != null) && oVal.Equals("YES"))
					pClient.m_Setup.ResizeFat32 = "true";
				else
					pClient.m_Setup.ResizeFat32 = "false";


				oVal = cReg.GetAppValue(szKey, "InstallGlobal", false);
				if ( (oVal != null) && oVal.Equals("YES"))
					pClient.m_Setup.InstallGlobal = "true";
				else
					pClient.m_Setup.InstallGlobal = "false";

				oVal = cReg.GetAppValue(szKey, "InstallSilent", false);
				if ( (oVal != null) && oVal.Equals("YES"))
					pClient.m_Setup.InstallSilent = "true";
				else
					pClient.m_Setup.InstallSilent = "false";

				oVal = cReg.GetAppValue(szKey, "LaunchBackup", false);
				if ( (oVal != null) && oVal.Equals("YES"))
					pClient.m_Setup.LaunchBackup = "true";
				else
					pClient.m_Setup.LaunchBackup = "false";

				oVal = cReg.GetAppValue(szKey, "NoSettingsAccess", false);
				if ( (oVal != null) && oVal.Equals("YES"))
					pClient.m_Setup.NoSettingsAccess = "true";
				else
					pClient.m_Setup.NoSettingsAccess = "false";
		}
		

		private void ITWriteSetupIDToRegistry(ELVOFEN.Client pClient)
		{
			ELVOFEN.ClientSetup setup;
			string szKey;

			CRegistryAccess cReg = CRegistryAccess.GetInstance();
			szKey = "Settings\\Setup";

			// Empty IDs are not written, so this method never clears an ID already stored.
			setup = pClient.m_Setup;
			if (setup.LocalID != null && setup.LocalID.Length  != 0)
				cReg.SetAppValue(szKey, "Local ID", pClient.m_Setup.LocalID);

			setup = pClient.m_Setup;
			if (setup.databaseID != null && setup.databaseID.Length  != 0)
				cReg.SetAppValue(szKey, "Database ID", pClient.m_Setup.databaseID);
		}

		public void ou()
		{
			// Tells the runtime not to run this object's finalizer.
			GC.SuppressFinalize(this);
		}
	}
}
