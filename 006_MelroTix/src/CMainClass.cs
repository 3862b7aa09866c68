using System;
using System.IO;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using GalmeNia;
using ELVOFEN;

namespace MelroTix
{
	public partial class CMainClass
    {
		//Registered Backup Options

		// whether or not to show detailed progress during backup operations
		private bool bDetailedProgress;		

		// whether to use the restore file list or not
        // true means use restore list
        // false means do not use restore list, just work with the backup sets
		private bool bCompareList;

		// whether backup should be an incremental or full backup
        // false means incremental
		private bool bRedundantBackups;

		// whether or not use the file exclusion list
        // false means do not use the exclusion list
		private bool bUseCompareList;		

        private int nResidentFileTotal;

        // number of reminder days to prompt the user
        private int nReminderDays;

        // minutes to allow for background execution
        private int nBackgroundMinutes;

        // default viewing size of the display windows, actual resolution
        private int nScreenResolution;

		private bool bDeviceAlwaysAvail;
        private int nRegistryBackupTime;

        // this is what backup to do
        public CAppStartup pAppStart;
        public CBackup pBackup;
        public CDeviceList pDevice;

        // source device is the device the user put in to restore from when invoking a restore
        public CDevice pSourceDevice;

        // this is the device we are tracking, working with currently
        public CDevice pCurrentDevice;

        // this is the install device (chosen device when the user hit the install button, keep track 
        // of it so when adding backup sets we know how to set the scheduled flag, used to default it 
        // to what the user choose
        public CDevice pInstallDevice;

        // indicates what type of install we are dealing with (new or update, and what we are dealing with)
        public int nSetupStatus;

        // has the current user logged in as an admin
        public bool bUserAdmin;

        // storage for this application's access level
        public int nAppLevel;

        // these are things that need to be in global space
        public string strVersion;
        public string strBuild;
        public int nMajor;
        public int nMinor;
        public int nLangID;

        public CEncryption pEncryption;
        public CEncryptionUser pEncryptionUser;
        public CEncryptionCustodian pEncryptionCustodian;

        public bool m_bITEnable;
        public ELVOFEN.Client pITClientData;

        // the translated and untranslated string sets and the culture of the program's language
        public BBResources m_Res;

        // bits of nMajor beside the Windows version bits (0x08 XP, 0x10 Vista, 0x20 Windows 7),
        // and the unattended-message type that asks for a start at the next logon
        public enum eConstants
        {
            MAJOR_EXTERNAL_RESTORE_XP = 0x100,
            MAJOR_EXTERNAL_RESTORE_VISTA = 0x200,
            MAJOR_RESCUE_XP = 0x400,
            MAJOR_EXTERNAL_RESTORE_HIBERNATEBOOT = 0x800,
            BACKUP_TYPE_AUTOLAUNCH_INVOKE_BUT_NO_SCHEDULE = 0x1000
        }

        // the editions in nAppLevel, as AppType (Shared.cs) has them; Ultimate takes 0x80, the
        // edition bit that AppType leaves free
        public enum eAppFeatures
        {
            e_AppLevel_Standard = (int) AppType.APP_EXPRESS,
            e_AppLevel_Extract = (int) AppType.APP_TRANSFER,
            e_AppLevel_Advanced = (int) AppType.APP_PROFESSIONAL,
            e_AppLevel_Essential = (int) AppType.APP_ESSENTIAL,
            e_AppLevel_Mobile = (int) AppType.APP_MOBILE,
            e_AppLevel_Ultimate = 0x80
        }

        // Settings\BBShadowStatus of a shadow copy that did not report (the program is missing,
        // or ended without writing its status); 0 is success
        public enum BBSHADOW_ERROFFSET
        {
            BBSHADOW_PROCESS_FAILURE = 0x10001,
            ALERTED_ERROR_STATUS = 0x10002
        }

        // modes a program adds to nAppLevel above the edition and feature bits of AppType
        public const int SCHEDULING_ON = 0x10000;
        public const int FAST_TRANSFERING = 0x20000;

        private static CMainClass s_pOnlyInstance = null;

        public static CMainClass GetInstance()
        {
            if(s_pOnlyInstance == null)
            {
                s_pOnlyInstance = new CMainClass();
            }
            return s_pOnlyInstance;
        }

        /*-------------------------------------------------------------------------------
		 * builds the global state once, after RuntimeEnvironment.Initialize: the edition
		 * (AppLevel) and language (LangID) of the product key, the start-up and Windows
		 * values that CAppStartup keeps, the string sets, empty encryption and device
		 * objects, then the registered backup options and backup sets
		 *-------------------------------------------------------------------------------*/
        private CMainClass()
        {
            CRegistryAccess reg = CRegistryAccess.GetInstance();

            nAppLevel = (int) reg.GetAppValue("", "AppLevel", true);
            nLangID = (int) reg.GetAppValue("", "LangID", true);

            pAppStart = CAppStartup.GetInstance();
            pAppStart.m_nAppLevel = nAppLevel;
            pAppStart.m_nLangID = nLangID;
            nMajor = pAppStart.m_nMajor;
            nMinor = pAppStart.m_nMinor;
            strVersion = pAppStart.GetSoftwareVersion();
            strBuild = pAppStart.GetSoftwareBuild();
            bUserAdmin = CUtil.IsUserAdmin();

            m_Res = new BBResources();
            m_Res.rmRes = ResourceManager.CreateFileBasedResourceManager(GalmeNia.RuntimeEnvironment.StringsFileBaseName, Application.StartupPath, null);
            m_Res.rmNon = ResourceManager.CreateFileBasedResourceManager(GalmeNia.RuntimeEnvironment.UntranslatedFileBaseName, Application.StartupPath, null);
            m_Res.ciRes = ResourceLoader.GetInstance().GetCulture();

            pEncryption = new CEncryption();
            pEncryptionUser = new CEncryptionUser();
            pEncryptionCustodian = new CEncryptionCustodian();
            pDevice = new CDeviceList();
            pBackup = new CBackup();

            ReadRegisteredBackupOptions();
            pBackup.ReadRegisteredBackupSets(nAppLevel);
        }

        /*-------------------------------------------------------------------------------
		 * this function populates our global variables that have to do with the
		 * user's backup options
		 *
		 * Input(s):
		 *		in:		none
		 * Returns:
		 *		none
		 *-------------------------------------------------------------------------------*/
		public void ReadRegisteredBackupOptions()
		{
			CRegistryAccess reg;
            string strStatus;

			reg = CRegistryAccess.GetInstance();

            nSetupStatus = 0;

			strStatus = (string) reg.GetAppValue("", "Status", true);


			if(String.Compare(strStatus, "Express") == 0 ||
				String.Compare(strStatus, "Install") == 0)
			{
				nSetupStatus = 1;
			}
			else if(String.Compare(strStatus, "Custom") == 0)
			{
                nSetupStatus = 2;
			}
			else if(String.Compare(strStatus, "DRreboot") == 0)
			{
				nSetupStatus = 4;
				reg.DeleteMiscValue(0, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", "BounceBack Incremental");
				reg.SetAppValue("", "Status", "Success");
			}
			else if(String.Compare(strStatus, "Cancel") == 0)
			{
			    nSetupStatus = 5;
			}

			// this is for redundant backups, default to false unless it is set to YES in the registry
			// user cannot set this so no need to have a GUI for it
			bRedundantBackups = false;
			object o = reg.GetAppValue("Settings", "RedundantBackups", true);
			if(((string) o).Equals("YES") && (nAppLevel & 1) == 0)
			{
				bRedundantBackups = true;
			}

			// on is the file list comparison is turned on
			// defaults to false if set to 0 in the registry
			bCompareList = false;
			// change the default back to false, if no comparison was specified
			o = reg.GetAppValue("Settings", "RestoreFiles", true);
			if(((string) o).Equals("YES"))
			{
                bCompareList = true;
			}

			bDeviceAlwaysAvail = true;

			// nDays is the number of days before the reminder
			// comes on
			nReminderDays = 0;
			o = reg.GetAppValue("Settings", "Reminder", true);
			if(((string) o).Equals("YES"))
			{
				o = reg.GetAppValue("Settings", "ReminderDays", true);
				nReminderDays = (int) o;
			}

			o = reg.GetAppValue("Settings", "BackgroundMinutes", true);
			nBackgroundMinutes = (int) o;

			o = reg.GetAppValue("Settings", "ScreenResolution", true);
			nScreenResolution = (int) o;

			o = reg.GetAppValue("Settings", "RegistryScheduledHour", false);
			if(o != null)
			{
				nRegistryBackupTime = (int) o;
			}
			else
			{
				nRegistryBackupTime = 12;
			}

			if(nRegistryBackupTime < 0 || nRegistryBackupTime > 23)
			{
				nRegistryBackupTime = 12;
			}

            // read in the encryption info on the client
            if ((nAppLevel & 32768) != 0)
            {
                this.ReadRegisteredEncryptionInfo();
            }
		}

        // have to tie up some client variables after the install completes
        public void PostInstall(CBackupSet newSet)
        {
            int i;
            object rtnObj;

            // did we have a valid device before the install, look for removeable media only
            if (pCurrentDevice != null)
            {
                // this is the device they installed, need to pass this to the finish page handlers
                pInstallDevice = pCurrentDevice;

                // pinstalldevice plays the role of pSelectedDev in the device code, 
                // we do not care about its auto launch value, so if we are not in a restore
                // then go ahead and set its value if, we are not in restore mode
                if((nAppLevel & 1) == 0)
                {
                    CRegistryAccess reg = CRegistryAccess.GetInstance();
                    string szDeviceKey = "Settings\\Setup";

                    rtnObj = reg.GetAppValue(szDeviceKey, "AutoLaunchOnConnection", false);
                    if(rtnObj != null && rtnObj.Equals("YES"))
                    {
                        pCurrentDevice.bAutoLaunch = true;
                    }
                    else
                    {
                        pCurrentDevice.bAutoLaunch = false;
                    }
                }
            }

            if(newSet != null)
            {
                // send the backupset object to the CBackup structure
                // backup will take care of flushing the backup set section of
                // the registry, we just need to insert
                pBackup.AddSet(newSet);
            }

            i = 0;
			while(i < pBackup.BackupSetCount)
			{
				pBackup[i].Scheduled = true;

				++i;
			}

            // need to update the exclusion list in the system set, so that any folders
            // they removed from the protection list is added to the system set
            pBackup.UpdateExclusionListInSystemSet();

            try
            {
                pBackup.FlushRegisteredBackupSets(nAppLevel);
                FlushRegisteredBackupOptions();
            }
            catch(stRegError reg)
            {
                CErrors err = new CErrors();
                err.HandleRegistryError(reg);
            }
        }

        /*-------------------------------------------------------------------------------
		 * writes back what ReadRegisteredBackupOptions reads (a reminder of 0 days is
		 * written as Reminder NO, keeping ReminderDays), the encryption info when the
		 * edition has encryption, and the current device's password options
		 *-------------------------------------------------------------------------------*/
        public void FlushRegisteredBackupOptions()
        {
            CRegistryAccess reg = CRegistryAccess.GetInstance();

            reg.SetAppOption("Settings", "RedundantBackups", bRedundantBackups ? 1 : 0);
            reg.SetAppOption("Settings", "RestoreFiles", bCompareList ? 1 : 0);
            reg.SetAppOption("Settings", "Reminder", nReminderDays);
            if(nReminderDays != 0)
            {
                reg.SetAppValue("Settings", "ReminderDays", nReminderDays);
            }
            reg.SetAppValue("Settings", "BackgroundMinutes", nBackgroundMinutes);
            reg.SetAppValue("Settings", "ScreenResolution", nScreenResolution);
            reg.SetAppValue("Settings", "RegistryScheduledHour", nRegistryBackupTime);

            if ((nAppLevel & 32768) != 0)
            {
                this.FlushEncryptionInfo();
            }
            if (pCurrentDevice != null)
            {
                FlushDeviceOptions(pCurrentDevice);
            }
        }

        /*-------------------------------------------------------------------------------
		 * writes a device's password options (PasswordPrompt YES or NO, ReminderQuestion)
		 * to its "Device\*" key, found by DeviceString; a device without one gets the
		 * first free "Device\<n>", with its DeviceString, SelectedDevice and SourceDrive
		 *-------------------------------------------------------------------------------*/
        private void FlushDeviceOptions(CDevice dev)
        {
            CRegistryAccess reg = CRegistryAccess.GetInstance();
            string[] szKeys = reg.EnumerateAllRegKeys("Device", true);
            string szDevKey = null;

            for(int k = 0; szKeys != null && k < szKeys.Length && szDevKey == null; k++)
            {
                if(dev.pAccessString.Equals(reg.GetAppValue("Device\\" + szKeys[k], "DeviceString", false)))
                {
                    szDevKey = "Device\\" + szKeys[k];
                }
            }
            if(szDevKey == null)
            {
                int n = 1;
                while(szKeys != null && Array.IndexOf(szKeys, n.ToString()) >= 0)
                {
                    n++;
                }
                szDevKey = "Device\\" + n;
                reg.SetAppValue(szDevKey, "DeviceString", dev.pAccessString);
                reg.SetAppValue(szDevKey, "SelectedDevice", dev.btSelectedDevice);
                reg.SetAppValue(szDevKey, "SourceDrive", dev.btSourceDevice);
            }
            reg.SetAppOption(szDevKey, "PasswordPrompt", dev.bPasswordPrompt ? 1 : 0);
            reg.SetAppValue(szDevKey, "ReminderQuestion", dev.nReminderQuestion);
        }

        /*-------------------------------------------------------------------------------
		 * the encryption info is kept under "Security" with the names and scribbled form
		 * that the client log gives it (ITAddNewSecurityData): c26 level, c27 type, c22 the
		 * user's key; the user's questions c01-c03, answer lengths c04-c06, phrase length
		 * c19 and data c23; custodian 1's c07-c12, c20, c24 and custodian 2's c13-c18, c21,
		 * c25. Numbers are stored as the code of their scribbled character, key and data as
		 * binary. A user or custodian is written only when it has a phrase, and is then
		 * InRegistry.
		 *-------------------------------------------------------------------------------*/
        public void FlushEncryptionInfo()
        {
            CRegistryAccess reg = CRegistryAccess.GetInstance();

            SetSecurityNumber("c26", pEncryption.Level);
            SetSecurityNumber("c27", pEncryption.Type);
            if(pEncryption.pszLocalID != null && pEncryption.pszLocalID.Length != 0)
            {
                reg.SetAppValue("Security", "Local ID", pEncryption.pszLocalID);
            }
            pEncryption.InRegistry = true;

            if(pEncryptionUser.Key.Length != 0)
            {
                reg.SetAppValue("Security", "c22", pEncryptionUser.Key);
            }
            if(pEncryptionUser.PhraseLength != 0)
            {
                SetSecurityNumber("c01", pEncryptionUser.Question1);
                SetSecurityNumber("c02", pEncryptionUser.Question2);
                SetSecurityNumber("c03", pEncryptionUser.Question3);
                SetSecurityNumber("c04", pEncryptionUser.Answer1Length);
                SetSecurityNumber("c05", pEncryptionUser.Answer2Length);
                SetSecurityNumber("c06", pEncryptionUser.Answer3Length);
                SetSecurityNumber("c19", pEncryptionUser.PhraseLength);
                reg.SetAppValue("Security", "c23", pEncryptionUser.EncryptedData);
                pEncryptionUser.InRegistry = true;
            }

            if(pEncryptionCustodian.C1PhraseLength != 0)
            {
                SetSecurityNumber("c07", pEncryptionCustodian.C1Question1);
                SetSecurityNumber("c08", pEncryptionCustodian.C1Question2);
                SetSecurityNumber("c09", pEncryptionCustodian.C1Question3);
                SetSecurityNumber("c10", pEncryptionCustodian.C1Answer1Length);
                SetSecurityNumber("c11", pEncryptionCustodian.C1Answer2Length);
                SetSecurityNumber("c12", pEncryptionCustodian.C1Answer3Length);
                SetSecurityNumber("c20", pEncryptionCustodian.C1PhraseLength);
                reg.SetAppValue("Security", "c24", pEncryptionCustodian.C1EncryptedData);
                pEncryptionCustodian.InRegistry = true;
            }
            if(pEncryptionCustodian.C2PhraseLength != 0)
            {
                SetSecurityNumber("c13", pEncryptionCustodian.C2Question1);
                SetSecurityNumber("c14", pEncryptionCustodian.C2Question2);
                SetSecurityNumber("c15", pEncryptionCustodian.C2Question3);
                SetSecurityNumber("c16", pEncryptionCustodian.C2Answer1Length);
                SetSecurityNumber("c17", pEncryptionCustodian.C2Answer2Length);
                SetSecurityNumber("c18", pEncryptionCustodian.C2Answer3Length);
                SetSecurityNumber("c21", pEncryptionCustodian.C2PhraseLength);
                reg.SetAppValue("Security", "c25", pEncryptionCustodian.C2EncryptedData);
                pEncryptionCustodian.InRegistry = true;
            }
        }

        // reads what FlushEncryptionInfo writes; values that are not there leave the objects as they are
        public void ReadRegisteredEncryptionInfo()
        {
            CRegistryAccess reg = CRegistryAccess.GetInstance();
            int n;

            if(GetSecurityNumber("c26", out n))
            {
                pEncryption.Level = n;
                pEncryption.InRegistry = true;
            }
            if(GetSecurityNumber("c27", out n))
            {
                pEncryption.Type = n;
            }
            pEncryption.pszLocalID = reg.GetAppValue("Security", "Local ID", false) as string;
            pEncryption.pszDatabaseID = reg.GetAppValue("Security", "Database ID", false) as string;

            byte[] btKey = reg.GetAppValue("Security", "c22", false) as byte[];
            if(btKey != null)
            {
                pEncryptionUser.Key = btKey;
            }
            if(GetSecurityNumber("c19", out n))
            {
                pEncryptionUser.PhraseLength = n;
                GetSecurityNumber("c01", out n); pEncryptionUser.Question1 = n;
                GetSecurityNumber("c02", out n); pEncryptionUser.Question2 = n;
                GetSecurityNumber("c03", out n); pEncryptionUser.Question3 = n;
                GetSecurityNumber("c04", out n); pEncryptionUser.Answer1Length = n;
                GetSecurityNumber("c05", out n); pEncryptionUser.Answer2Length = n;
                GetSecurityNumber("c06", out n); pEncryptionUser.Answer3Length = n;
                pEncryptionUser.EncryptedData = GetSecurityData("c23");
                pEncryptionUser.InRegistry = true;
            }

            if(GetSecurityNumber("c20", out n))
            {
                pEncryptionCustodian.C1PhraseLength = n;
                GetSecurityNumber("c07", out n); pEncryptionCustodian.C1Question1 = n;
                GetSecurityNumber("c08", out n); pEncryptionCustodian.C1Question2 = n;
                GetSecurityNumber("c09", out n); pEncryptionCustodian.C1Question3 = n;
                GetSecurityNumber("c10", out n); pEncryptionCustodian.C1Answer1Length = n;
                GetSecurityNumber("c11", out n); pEncryptionCustodian.C1Answer2Length = n;
                GetSecurityNumber("c12", out n); pEncryptionCustodian.C1Answer3Length = n;
                pEncryptionCustodian.C1EncryptedData = GetSecurityData("c24");
                pEncryptionCustodian.InRegistry = true;
            }
            if(GetSecurityNumber("c21", out n))
            {
                pEncryptionCustodian.C2PhraseLength = n;
                GetSecurityNumber("c13", out n); pEncryptionCustodian.C2Question1 = n;
                GetSecurityNumber("c14", out n); pEncryptionCustodian.C2Question2 = n;
                GetSecurityNumber("c15", out n); pEncryptionCustodian.C2Question3 = n;
                GetSecurityNumber("c16", out n); pEncryptionCustodian.C2Answer1Length = n;
                GetSecurityNumber("c17", out n); pEncryptionCustodian.C2Answer2Length = n;
                GetSecurityNumber("c18", out n); pEncryptionCustodian.C2Answer3Length = n;
                pEncryptionCustodian.C2EncryptedData = GetSecurityData("c25");
                pEncryptionCustodian.InRegistry = true;
            }
        }

        /*-------------------------------------------------------------------------------
		 * takes the device list that the native options block holds (after GET_DEVICE_LIST)
		 * into pDevice, marks each device selected or restore source, and gives it its
		 * password options, as its "Device\*" key (found by DeviceString) says, and points
		 * pCurrentDevice and pSourceDevice at the new objects: the device chosen before
		 * (same access string), else the marked one
		 *-------------------------------------------------------------------------------*/
        public unsafe void GetDeviceOptions()
        {
            CRegistryAccess reg = CRegistryAccess.GetInstance();
            string szCurrent = (pCurrentDevice != null) ? pCurrentDevice.pAccessString : null;
            string szSource = (pSourceDevice != null) ? pSourceDevice.pAccessString : null;
            string[] szKeys = reg.EnumerateAllRegKeys("Device", true);

            Module1.CopyDeviceList(Module1.GetBBOptions(), pDevice);
            pCurrentDevice = null;
            pSourceDevice = null;

            for(int i = 0; i < pDevice.nDeviceCount; i++)
            {
                CDevice dev = pDevice[i];
                for(int k = 0; szKeys != null && k < szKeys.Length; k++)
                {
                    string szDevKey = "Device\\" + szKeys[k];
                    if(dev.pAccessString.Equals(reg.GetAppValue(szDevKey, "DeviceString", false)))
                    {
                        byte[] btFlag = reg.GetAppValue(szDevKey, "SelectedDevice", false) as byte[];
                        if(btFlag != null && btFlag.Length != 0)
                        {
                            dev.btSelectedDevice = btFlag;
                        }
                        btFlag = reg.GetAppValue(szDevKey, "SourceDrive", false) as byte[];
                        if(btFlag != null && btFlag.Length != 0)
                        {
                            dev.btSourceDevice = btFlag;
                        }
                        // the password options (FlushDeviceOptions)
                        dev.bPasswordPrompt = "YES".Equals(reg.GetAppValue(szDevKey, "PasswordPrompt", false));
                        object oQuestion = reg.GetAppValue(szDevKey, "ReminderQuestion", false);
                        dev.nReminderQuestion = (oQuestion != null) ? (int) oQuestion : 0;
                    }
                }

                if(szCurrent != null ? dev.pAccessString == szCurrent : dev.btSelectedDevice[0] != 0)
                {
                    pCurrentDevice = dev;
                }
                if(szSource != null ? dev.pAccessString == szSource : dev.btSourceDevice[0] != 0)
                {
                    pSourceDevice = dev;
                }
            }
        }

        private void SetSecurityNumber(string szName, int nValue)
        {
            CRegistryAccess.GetInstance().SetAppValue("Security", szName, (int) CUtil.GetInstance().ScribbleChar((char) nValue));
        }

        private bool GetSecurityNumber(string szName, out int nValue)
        {
            object o = CRegistryAccess.GetInstance().GetAppValue("Security", szName, false);
            nValue = (o != null) ? (int) CUtil.GetInstance().UnScribbleChar((char) (int) o) : 0;
            return o != null;
        }

        private byte[] GetSecurityData(string szName)
        {
            byte[] btData = CRegistryAccess.GetInstance().GetAppValue("Security", szName, false) as byte[];
            return (btData != null) ? btData : new byte[0];
        }

        #region "Settings Fields"

        /**********************************************************************************
         *	Property for whether or not to make redundant (full) backups
         * 
         *	In  
         *		no parameters
         *	Out
         *		bRedundantBackups		boolean - true derived from user, registered choice, false otherwise
         *********************************************************************************/
        public bool RedundantBackups
        {
            get
            {
                return bRedundantBackups;
            }
            set
            {
                bRedundantBackups = value;
            }
        }
        
        /**********************************************************************************
         *	Property for whether or not to use the restore file list or not
         * 
         *	In  
         *		no parameters
         *	Out
         *		bCompareList		boolean - true derived from user, registered choice, false otherwise
         *********************************************************************************/
        public bool CompareList
        {
            get
            {
                return bCompareList;
            }
            set
            {
                bCompareList = value;
            }
        }
        
        /**********************************************************************************
         *	Property for whether or not use the file exclusion list
         * 
         *	In  
         *		no parameters
         *	Out
         *		bUseCompareList		boolean - true derived from user, registered choice, false otherwise
         *********************************************************************************/
        public bool UseCompareList
        {
            get
            {
                return bUseCompareList;
            }
            set
            {
                bUseCompareList = value;
            }
        }

        /**********************************************************************************
         *	Property for whether or not to show detailed progess during backup operations
         * 
         *	In  
         *		no parameters
         *	Out
         *		bDetailedProgress		boolean - true derived from user, registered choice, false otherwise
         *********************************************************************************/
        public bool DetailedProgress
        {
            get
            {
                return bDetailedProgress;
            }
            set
            {
                bDetailedProgress = value;
            }
        }

        /**********************************************************************************
         *	Property for whether or not the device is always available
         * 
         *	In  
         *		no parameters
         *	Out
         *		bDeviceAlwaysAvail		boolean
         *********************************************************************************/
        public bool DeviceAlwaysAvail
        {
            get
            {
                return bDeviceAlwaysAvail;
            }
            set
            {
                bDeviceAlwaysAvail = value;
            }
        }
        /**********************************************************************************
         *	Property for the number of reminder days
         * 
         *	In  
         *		no parameters
         *	Out
         *		nReminderDays		integer - 0 if the reminder is turned off
         *********************************************************************************/
        public int ReminderDays
        {
            get
            {
                return nReminderDays;
            }
            set
            {
                nReminderDays = value;
            }
        }

        public int BackgroundMinutes
        {
            get
            {
                return nBackgroundMinutes;
            }
            set
            {
                nBackgroundMinutes = value;
            }
        }

        public int ScreenResolution
        {
            get
            {
                return nScreenResolution;
            }
            set
            {
                nScreenResolution = value;
            }
        }

        public int RegistryBackupTime
        {
            get
            {
                return nRegistryBackupTime;
            }
            set
            {
                nRegistryBackupTime = value;
            }
        }

        public int TrialDaysRemaining
        {
            get
            {
                return pAppStart.m_nTrialDays;
            }
            set
            {
                pAppStart.m_nTrialDays = value;
            }
        }

        #endregion

        #region Helpers
        // create the client log file
        private void ITCreateClientLogFile()
        {       
            string szPath;
            XML pLog;
            CUtil pUtil = CUtil.GetInstance();

            szPath= pUtil.ITGetClientLogFileName();

            if(szPath != null)
            {
                FileInfo fInfo = new FileInfo(szPath);

                // create new one if file doesnt exists
                if(fInfo.Exists == false)
                {
                    pLog = new XML();

                    // If we do not have any Client BaseID then generate it
                    if(pITClientData.m_CBase.LocalID == null || pITClientData.m_CBase.LocalID.Length == 0)
                    {
                         // this is the first log entry in the file
                        // generate local ids for the client and base
                        pITClientData.m_CBase.LocalID = pUtil.GetUniqueLocalID();

                        // write local id's to the registry, useful for future uploads
                        ITWriteClientBaseIDToRegistry(pITClientData);
                        
                        pITClientData.m_sLogFileName = szPath;
                        
                        // Read in the client data from the registry
                        ITReadClientDataFromRegistry(pITClientData);

                        // create client log file
                        pLog.CreateNewClient(pITClientData);
                        pLog.SaveToFile(szPath);
                        pUtil.ITSetFlag("Send Flags - Dirty", 1);                        
                    }
                    else
                    {
                        // this is a template file to be used by ELVOFEN which contains client id
                        // this file will be deleted before sending ELVOFEN logs
                        pITClientData.m_sLogFileName = szPath;
                        pLog.CreateTemplateFile(pITClientData);
                        pLog.SaveToFile(szPath);
                    }  
                }
            }
        }

        // this function adds new client info
        // called (or function that calls this function) should be smart enough to call this function 
        // only when client info is updating for the first time
        private bool ITAddNewClientInfo()
        {            
            string szPath;
            CUtil pUtil;
            XML pLog;
            string pszLocalID;
            ELVOFEN.Client pClient;
            EntryInfo pEntry;
            string szAppPath;
            object rtnObj;

            szAppPath = ""; 
            CRegistryAccess reg = CRegistryAccess.GetInstance();
            
            pUtil = CUtil.GetInstance();
            szPath = pUtil.ITGetClientLogFileName();
            if(szPath == null)
                return false;

            pLog = new XML();
            if(!pUtil.ITOpenClientLogFile(szPath,pLog))
                return false;
            
            pClient = new ELVOFEN.Client();

            rtnObj = reg.GetAppValue(szAppPath, "Client Info Local ID", false);
            pszLocalID = rtnObj as string;
            if(pszLocalID != null && pszLocalID.Length != 0)
            {
                pClient.m_Info.LocalID = pszLocalID;

                pEntry = new EntryInfo();
                pEntry.localID = pszLocalID;
                pEntry.entryName = "bb_client_info";
                pLog.DeleteEntry(pEntry);
            }
            else
            {
                pClient.m_Info.LocalID = pUtil.GetUniqueLocalID();
                ITWriteClientInfoIDToRegistry(pClient);
            }
            
            ITReadClientDataFromRegistry(pClient);

            pLog.AddNewClientInfoData(pClient.m_Info);
            pLog.SaveToFile(szPath);
            
            return true;
        }

        // this function updates client info data
        // updates only those fields in client info which have changed after last client info update
        // called (or function which calls this function) should be smart enough to call this function
        // only when client info is updating for the 2nd time onwards
        private unsafe void ITUpdateClientInfo(bool* pbNewData)
        {
            XML pLog;
            string szPath;
            ELVOFEN.Client pNewClient;
            ELVOFEN.Client pChangedClient;
            CUtil pUtil;
            bool bChanged;

            pNewClient = new ELVOFEN.Client();
            ITReadClientDataFromRegistry(pNewClient);
            pChangedClient = new ELVOFEN.Client();          
          
            ITGetClientDataChanged(pITClientData, pNewClient, pChangedClient); 

            bChanged = pChangedClient.m_Info.bFlag;
            *pbNewData = bChanged;

            if(bChanged == true)
            {
                pUtil = CUtil.GetInstance();
                szPath = pUtil.ITGetClientLogFileName();
                if(szPath != null)
                {
                    pLog = new XML();
                    if(pUtil.ITOpenClientLogFile(szPath, pLog))
                    {
                        pLog.UpdateClientInfoData(pChangedClient.m_Info);
                        pLog.SaveToFile(szPath);
                    }
                }
            }
        }

        // this function adds new client setting
        // called (or function which calls this function) should be smart enough to call this function 
        // only when client info is updating for the first time
        private bool ITAddNewSettings()
        {
            string szPath;
            CUtil pUtil;
            XML pLog;
            string pszLocalID;
            ELVOFEN.Client pClient;
            EntryInfo pEntry;
            string szAppPath;
            object rtnObj;

            szAppPath = "Settings";
            CRegistryAccess reg = CRegistryAccess.GetInstance();

            pUtil = CUtil.GetInstance();
            szPath = pUtil.ITGetClientLogFileName();
            if(szPath == null)
                return false;

            pLog = new XML();
            if(!pUtil.ITOpenClientLogFile(szPath,pLog))
                return false;

            pClient = new ELVOFEN.Client();
            
            rtnObj = reg.GetAppValue(szAppPath, "Local ID", false);
            pszLocalID = rtnObj as string;
            if(pszLocalID != null && pszLocalID.Length != 0)
            {
                pClient.m_Settings.LocalID = pszLocalID;

                pEntry = new EntryInfo();
                pEntry.localID = pszLocalID;
                pEntry.entryName = "bb_client_setting";
                pLog.DeleteEntry(pEntry);
            }
            else
            {
                pClient.m_Settings.LocalID = pUtil.GetUniqueLocalID();
                ITWriteSettingsIDToRegistry(pClient);
            }
            
            ITReadSettingsDataFromRegistry(pClient);

            pLog.AddNewClientSettingsData(pClient.m_Settings);
            pLog.SaveToFile(szPath);
           
            return true;
        }

        // this function updates setting data
        // updates only those fields in settings which have changed after last settings data update
        // Will set *pbNewData = true if Settings Data change is detected
        // called (or function which calls this function) should be smart enough to call this function
        // only when Settings data is updating for the 2nd time onwards
        private unsafe void ITUpdateSettings(bool* pbNewData)
        {
            XML pLog;
            string szPath;
            ELVOFEN.Client pNewClient;
            ELVOFEN.Client pChangedClient;
            CUtil pUtil;
            bool bChanged;

            pNewClient = new ELVOFEN.Client();
            pChangedClient = new ELVOFEN.Client();

            ITReadSettingsDataFromRegistry(pNewClient);
            ITGetSettingsDataChanged(pITClientData, pNewClient, pChangedClient);

            bChanged = pChangedClient.m_Settings.bFlag;
            *pbNewData = bChanged;

            if(bChanged == true)
            {
                pUtil = CUtil.GetInstance();
                szPath = pUtil.ITGetClientLogFileName();
                if(szPath != null)
                {
                    pLog = new XML();
                    if(pUtil.ITOpenClientLogFile(szPath, pLog))
                    {
                        pLog.UpdateClientSettingsData(pChangedClient.m_Settings);
                        pLog.SaveToFile(szPath);
                    }
                }
            }
        }

        /******************************************
         * Begin Device
         */

        // this function adds all new device data (called when this data is added for 
        // the very first time
        private void ITAddNewDeviceData(int nIndex)
        {           
            string szPath;
            CUtil pUtil;
            XML pLog;
            int i;
            ClientDevice pClientDevice;

            pUtil = CUtil.GetInstance();

            szPath = pUtil.ITGetClientLogFileName();
            if(szPath != null)
            {
                //always read the entire log file
                pLog = new XML();
                if(pUtil.ITOpenClientLogFile(szPath,pLog))
                {
                    pClientDevice = new ClientDevice();
                    // if there is already a log entry for this device then delete the old entry
                    // this case will occur when the device data was previously assumed to be new

                    // the device might be new because it was never selected before (e.g default device)
                    // hence its never uploaded to server ever (new local id will be generated for the device)
                    // or the device was already present but the user has deleted the database / registry
                    // from the client machine reinstalled old version and he is running BB again
                    // in which case we would have lost all the device information from the database / registry
                    // but the local id and device info (device id, partition information, bus information ids) still
                    // remains intact on server database

                    // so in any case if we find a local id in log file, that means the local id just needs to be updated
                    // with latest data for this device
                    if(pDevice[nIndex].pszLocalID != null && pDevice[nIndex].pszLocalID.Length != 0)
                    {
                        EntryInfo pEntry = new EntryInfo();
                        pEntry.localID = pDevice[nIndex].pszLocalID;
                        pEntry.entryName = "bb_device";
                        pLog.DeleteEntry(pEntry);
                    }
                    else
                    {
                        // generate unique local id for the device                      
                        pDevice[nIndex].pszLocalID = pUtil.GetUniqueLocalID();
                    }

                    // add local id for the device
                    pClientDevice.LocalID = pDevice[nIndex].pszLocalID;

                    // adding entries to the device   
                    if(pDevice[nIndex].szCapacity != null && pDevice[nIndex].szCapacity.Length != 0)
                    {
                        pClientDevice.device_capacity_str = pDevice[nIndex].szCapacity;
                    }
                    if(pDevice[nIndex].szDeviceModel != null && pDevice[nIndex].szDeviceModel.Length != 0)
                    {
                        pClientDevice.device_model = pDevice[nIndex].szDeviceModel;
                    }

                    pClientDevice.device_number = pDevice[nIndex].nDeviceType.ToString();
                    
                    if(pDevice[nIndex].szDriveLetters != null && pDevice[nIndex].szDriveLetters.Length != 0)
                    {
                        pClientDevice.device_letter = pDevice[nIndex].szDriveLetters;
                    }
                    pClientDevice.device_drive_number = pDevice[nIndex].nDriveNumber.ToString();
                    
                    if(pDevice[nIndex].szFirmwareRevision != null && pDevice[nIndex].szFirmwareRevision.Length != 0)
                    {
                        pClientDevice.device_firmware_rev = pDevice[nIndex].szFirmwareRevision;
                    }

                    if(pDevice[nIndex].btPasswordStatus.Length != 0)
                    {
                        if(pDevice[nIndex].btPasswordStatus[0] != 0)
                        {
                            pClientDevice.device_ide_enable = "true";
                        }
                        else
                        {
                            pClientDevice.device_ide_enable = "false";
                        }
                    }
                    pClientDevice.device_level = pDevice[nIndex].nPasswordLevel.ToString();
                    
                    if(pDevice[nIndex].szPasswordReminder != null && pDevice[nIndex].szPasswordReminder.Length != 0)
                    {
                        pClientDevice.device_ide_option = pDevice[nIndex].szPasswordReminder;
                    }
                    if(pDevice[nIndex].szPassword != null && pDevice[nIndex].szPassword.Length != 0)
                    {
                        pClientDevice.device_ide_setting = pDevice[nIndex].szPassword;
                    }

                    if(pDevice[nIndex].btInstalledDevice.Length != 0)
                    {
                        if(pDevice[nIndex].btInstalledDevice[0] != 0)
                        {
                            pClientDevice.device_installed = "true";
                        }
                        else
                        {
                            pClientDevice.device_installed = "false";
                        }
                    }
                    if(pDevice[nIndex].GetInterfaceString() != null && pDevice[nIndex].GetInterfaceString().Length != 0)
                    {
                        pClientDevice.device_interface = pDevice[nIndex].GetInterfaceString();
                    }

                    if(pDevice[nIndex].bAutoLaunch == true)
                    {
                        pClientDevice.device_autolunch = "true";
                    }
                    else
                    {
                        pClientDevice.device_autolunch = "false";
                    }
                    if(pDevice[nIndex].bPasswordPrompt == true)
                    {
                        pClientDevice.device_pass_prompt = "true";
                    }
                    else
                    {
                        pClientDevice.device_pass_prompt = "false";
                    }

                    if(pDevice[nIndex].btSelectedDevice != null && pDevice[nIndex].btSelectedDevice.Length != 0)
                    {
                        if(pDevice[nIndex].btSelectedDevice[0] != 0)
                        {
                            pClientDevice.device_selected = "true";
                        }
                        else
                        {
                            pClientDevice.device_selected = "false";
                        }
                    }
                   
                    pClientDevice.device_serial_number = pDevice[nIndex].nDriveSerialNumber.ToString();
                    
                    pClientDevice.device_signature = pDevice[nIndex].nDeviceSigniture.ToString();
                   
                    if(pDevice[nIndex].btSourceDevice != null && pDevice[nIndex].btSourceDevice.Length != 0)
                    {
                        if(pDevice[nIndex].btSourceDevice[0] != 0)
                        {
                            pClientDevice.device_source = "true";
                        }
                        else
                        {
                            pClientDevice.device_source = "false";
                        }
                    }
                    
                    // If we don't have drive name that means its not device drive. 
                    // thus the device drive count will be zero & we can skip the loop
                    if(pDevice[nIndex].szDriveLetters != null && pDevice[nIndex].szDriveLetters.Length != 0)
                    {
                        for(i = 0; i < pDevice[nIndex].szDriveLetters.Length; i++)
                        {
                            ELVOFEN.Drive pDrives;

                            if(pDevice[nIndex].pszDriveLocalID[i] == null)
                            {
                                pDevice[nIndex].pszDriveLocalID[i] = pUtil.GetUniqueLocalID();
                            }

                            pDrives = new ELVOFEN.Drive();
                            pDrives.bFlag = true;                           
                            pDrives.LocalID = pDevice[nIndex].pszDriveLocalID[i];
                            pDrives.driveLetter = pDevice[nIndex].szDriveLetters.Substring(i,1);

                            // drive related data saving

                            ulong ulDriveCapacity = pDevice[nIndex].n64DriveCapacity[i];
                            pDrives.capacity = ulDriveCapacity.ToString();

                            ulong ulDriveFreeSpace = pDevice[nIndex].n64DriveFreeSpace[i];
                            pDrives.freespace = ulDriveFreeSpace.ToString();
                            
                            pClientDevice.Drives.Add(pDrives);
                        }
                    }

                    // call function in bbdmo
                    pLog.AddNewDeviceData(pClientDevice);
                    pLog.SaveToFile(szPath);
                }
            }
        }

        private void ITAddNewDrive(CDevice dev, int nDrvIndex, ClientDevice deviceData)
        {
            ELVOFEN.Drive pDrives;
            pDrives = new ELVOFEN.Drive();
            pDrives.bFlag = true; 

            if(dev.pszDriveLocalID[nDrvIndex] == null || dev.pszDriveLocalID[nDrvIndex].Length == 0)
            {
                CUtil pUtil = CUtil.GetInstance();
                dev.pszDriveLocalID[nDrvIndex] = pUtil.GetUniqueLocalID();
            }
            pDrives.LocalID = dev.pszDriveLocalID[nDrvIndex];

            pDrives.driveLetter = dev.szDriveLetters.Substring(nDrvIndex, 1);

            // drive related data saving

            ulong ulDriveCapacity = dev.n64DriveCapacity[nDrvIndex];
            pDrives.capacity = ulDriveCapacity.ToString();

            ulong ulDriveFreeSpace = dev.n64DriveFreeSpace[nDrvIndex];
            pDrives.freespace = ulDriveFreeSpace.ToString();

            deviceData.Drives.Add(pDrives);
        }

        private bool IsThisDriveDeleted(CDevice dev, string pszDriveLocalID)
        {
            int i;
            bool bDeleted = true;
                             
            for(i = 0; i < dev.szDriveLetters.Length; i++)
            {
                // Same drive (ie passes old version of the same drive in new version of the device)
                if(String.Compare(pszDriveLocalID, dev.pszDriveLocalID[i]) == 0)
                {
                    bDeleted = false;
                    break;
                }
            }

            return bDeleted;
        }

        private void ITDeleteDrive(string pszLocalID)
        {
            XML pLog;
            string szPath;
            CUtil pUtil = CUtil.GetInstance();
 
            szPath = pUtil.ITGetClientLogFileName();
            if(szPath != null)
            {
                //always read the entire log file
                pLog = new XML();
                if(pUtil.ITOpenClientLogFile(szPath,pLog))
                {
                    EntryInfo pEntry = new EntryInfo();
                    pEntry.entryName = "bb_dv_drive";
                    pEntry.localID = pszLocalID;
                    pLog.DeleteEntry(pEntry);

                    // save document in any case
                    pLog.SaveToFile(szPath);
                }
            }           
        }

        private void ITAddDeleteDrive(string pszLocalID, ClientDevice deviceData)
        {
            int i;
            ELVOFEN.Drive pDrives = new ELVOFEN.Drive();
            pDrives.bFlag = true; 
            pDrives.deleteFlag = "true";
            pDrives.LocalID = pszLocalID;

            // If exist any Drive object with localid similar to pszLocalID in .Drives collection then replace it
            // Otherwise add one more object in .Drives collection                      
            for(i = 0; i < deviceData.Drives.Count; ++i)
            {
                if((deviceData.Drives[i] as ELVOFEN.Drive).LocalID == pDrives.LocalID)
                {
                    deviceData.Drives.RemoveAt(i);
                }
            }
            deviceData.Drives.Add(pDrives);
        }

        private bool ITIsDeviceChanged(ClientDevice deviceData)
        {
            if(deviceData.bFlag == true)
            {
                return true;
            }

            int nFlag;

            if(deviceData.Drives.Count == 0)
            {
                nFlag = 0;
            }
            else
            {
                nFlag = 1;
            }

            return nFlag != 0;
        }

        /*********************************************************
         * End Device
         */

        /*********************************************************
         * Begin Security
         */

        // this function adds security info
        // called (or function that calls this function) should be smart enough to 
        // call this function only when client info is updating for the first time
        private bool ITAddNewSecurityData()
        {
            ClientSecurity pClient;
            CUtil pUtil = CUtil.GetInstance();
            CEncryption pClientEnc;
            CEncryptionCustodian pClientCustodian;

            XML pLog;
            string szPath;

            szPath = pUtil.ITGetClientLogFileName();
            if(szPath == null)
                return false;

            pLog = new XML();
            if(!pUtil.ITOpenClientLogFile(szPath,pLog))
                return false;

            pClient = new ClientSecurity();
            pClientEnc = pEncryption;
            if(pClientEnc == null)
                return false;

            if(pClientEnc.pszLocalID != null && pClientEnc.pszLocalID.Length != 0)
            {
                EntryInfo pEntry = new EntryInfo();
                pEntry.localID = pEncryption.pszLocalID;
                pEntry.entryName = "bb_client_security";
                pLog.DeleteEntry(pEntry);
            }
            else
            {
                pEncryption.pszLocalID = pUtil.GetUniqueLocalID();
            }

            pClient.LocalID = pEncryption.pszLocalID;
            pClientEnc = pEncryption;
            if(pClientEnc != null)
            {
                pClient.c26 = pUtil.ScribbleChar((char) pClientEnc.Level).ToString();
                pClient.c27 = pUtil.ScribbleChar((char) pEncryption.Type).ToString();
            }

            byte[] pPassword = pEncryptionUser.Key;
            if(pPassword.Length != 0)
            {
                pClient.c22 = Convert.ToBase64String(pPassword);
            }

            CEncryptionUser pClientUser;
            pClientUser = pEncryptionUser;
            if(pClientUser.PhraseLength != 0)
            {
                // User level
                pClient.c01 = pUtil.ScribbleChar((char) pClientUser.Question1).ToString();
                pClient.c02 = pUtil.ScribbleChar((char) pEncryptionUser.Question2).ToString();
                pClient.c03 = pUtil.ScribbleChar((char) pEncryptionUser.Question3).ToString();

                pClient.c04 = pUtil.ScribbleChar((char) pEncryptionUser.Answer1Length).ToString();
                pClient.c05 = pUtil.ScribbleChar((char) pEncryptionUser.Answer2Length).ToString();
                pClient.c06 = pUtil.ScribbleChar((char) pEncryptionUser.Answer3Length).ToString();

                pClient.c19 = pUtil.ScribbleChar((char) pEncryptionUser.PhraseLength).ToString();
                pClient.c23 = Convert.ToBase64String(pEncryptionUser.EncryptedData);
            }

            pClientCustodian = pEncryptionCustodian;
            if(pClientCustodian.C1PhraseLength != 0)
            {
                // Custodial Level 1
                pClient.c07 = pUtil.ScribbleChar((char) pClientCustodian.C1Question1).ToString();
                pClient.c08 = pUtil.ScribbleChar((char) pEncryptionCustodian.C1Question2).ToString();
                pClient.c09 = pUtil.ScribbleChar((char) pEncryptionCustodian.C1Question3).ToString();
                pClient.c10 = pUtil.ScribbleChar((char) pEncryptionCustodian.C1Answer1Length).ToString();
                pClient.c11 = pUtil.ScribbleChar((char) pEncryptionCustodian.C1Answer2Length).ToString();
                pClient.c12 = pUtil.ScribbleChar((char) pEncryptionCustodian.C1Answer3Length).ToString();

                pClient.c20 = pUtil.ScribbleChar((char) pEncryptionCustodian.C1PhraseLength).ToString();
                pClient.c24 = Convert.ToBase64String(pEncryptionCustodian.C1EncryptedData);
            }

            pClientCustodian = pEncryptionCustodian;
            if(pClientCustodian.C2PhraseLength != 0)
            {
                // Custodial Level 2
                pClient.c13 = pUtil.ScribbleChar((char) pClientCustodian.C2Question1).ToString();
                pClient.c14 = pUtil.ScribbleChar((char) pEncryptionCustodian.C2Question2).ToString();
                pClient.c15 = pUtil.ScribbleChar((char) pEncryptionCustodian.C2Question3).ToString();
                pClient.c16 = pUtil.ScribbleChar((char) pEncryptionCustodian.C2Answer1Length).ToString();
                pClient.c17 = pUtil.ScribbleChar((char) pEncryptionCustodian.C2Answer2Length).ToString();
                pClient.c18 = pUtil.ScribbleChar((char) pEncryptionCustodian.C2Answer3Length).ToString();
                pClient.c21 = pUtil.ScribbleChar((char) pEncryptionCustodian.C2PhraseLength).ToString();
                pClient.c25 = Convert.ToBase64String(pEncryptionCustodian.C2EncryptedData);
            }
        
            pLog.AddNewSecurityData(pClient);
            pLog.SaveToFile(szPath);
    
            return true;            
        }

        private bool IsChanged(byte[] b1,byte[] b2)
        {
	        bool bChanged = false;

	        // compare the array lengths if no length then we must reset all fields
	        if (b1.Length != b2.Length)
		        bChanged = true;
	        // at this point they are the same length, compare the actual bytes, if no difference then
	        // we must reset all fields 
	        else
	        {
		        for(int i = 0; i < b1.Length; i++)
		        {
			        if(b1[i] != b2[i])
			        {
				        bChanged = true;
				        break;
			        }
		        }
	        }

	        return bChanged;
        }

        private bool IsChanged(string str1,string str2)
        {
	        bool bChanged = false;

	        // compare the array lengths if no length then we must reset all fields
	        if ((str1 == null && str2 != null) || (str1 != null && str2 == null))
		        bChanged = true;
	        // at this point they are the same length, compare the actual bytes, if no difference then
	        // we must reset all fields 
	        else if(String.Compare(str1, str2) != 0)
		        bChanged = true;

	        return bChanged;
        }

        /******************************************
         * BEGIN: Helper functions for reading and writing
         * client data to and from database / register
         * */

        private void ITWriteClientBaseIDToRegistry(ELVOFEN.Client pClient)
        {
            CUtil pUtil;

            pUtil = CUtil.GetInstance();

            if(pClient.m_CBase.LocalID != null && pClient.m_CBase.LocalID.Length != 0)
            {     
                pUtil.ITSetClientLocalID(pClient.m_CBase.LocalID);

            }

            if(pClient.m_CBase.databaseID != null && pClient.m_CBase.databaseID.Length != 0)
            {            
                pUtil.ITSetClientDataBaseID(pClient.m_CBase.databaseID);
            }
        }

        private void ITWriteClientInfoIDToRegistry(ELVOFEN.Client pClient)
        {
            CRegistryAccess reg;
            string szAppPath;

            reg = CRegistryAccess.GetInstance();
            szAppPath = "";
                        
            if(pClient.m_Info.LocalID != null && pClient.m_Info.LocalID.Length != 0)
            {     
                reg.SetAppValue(szAppPath, "Client Info Local ID", pClient.m_Info.LocalID);
            }

            if(pClient.m_Info.databaseID != null && pClient.m_Info.databaseID.Length != 0)
            {           
                reg.SetAppValue(szAppPath, "Client Info Database ID", pClient.m_Info.databaseID);
            }           
        }

        private void ITWriteSettingsIDToRegistry(ELVOFEN.Client pClient)
        {
            CRegistryAccess reg;
            string szPath;

            reg = CRegistryAccess.GetInstance();
            szPath = "Settings";
          
            if(pClient.m_Settings.LocalID != null && pClient.m_Settings.LocalID.Length != 0)
            {     
                reg.SetAppValue(szPath, "Local ID", pClient.m_Settings.LocalID);
            }

            if(pClient.m_Settings.databaseID != null && pClient.m_Settings.databaseID.Length != 0)
            {            
                reg.SetAppValue(szPath, "Database ID", pClient.m_Settings.databaseID);
            }
        }

        // Method to create a new Client ELVOFEN object from Client data stored in Client database
        // or already present registry entries
        private void ITReadClientDataFromRegistry(ELVOFEN.Client pClient)
        {
            CUtil pUtil;
            string szClientInfoLocalID;
            string szClientDatabaseID;
            string szVersion;
            string szBuild;
            string szDefaultConfig;
            string szConfigID;           
            string szAppPath;           
            object rtnObj;
            
            CRegistryAccess reg;
            reg = CRegistryAccess.GetInstance();

            pUtil = CUtil.GetInstance();
        
            szAppPath =  "";
       
            pClient.m_CBase.LocalID = pUtil.ITGetClientLocalID();
            pClient.m_CBase.databaseID = pUtil.ITGetClientDataBaseID();

            rtnObj = reg.GetAppValue(szAppPath, "Client Info Local ID", false);
            szClientInfoLocalID = rtnObj as string;
            if(szClientInfoLocalID != null && !szClientInfoLocalID.Equals(""))
            {
                pClient.m_Info.LocalID = szClientInfoLocalID;
            }

            rtnObj = reg.GetAppValue(szAppPath, "Client Info Database ID", false);
            szClientDatabaseID = rtnObj as string;
            if(szClientDatabaseID != null && !szClientDatabaseID.Equals(""))
            {
                pClient.m_Info.databaseID = szClientDatabaseID;
            }

            rtnObj = reg.GetAppValue(szAppPath, "Status", false);
            if(rtnObj != null && !rtnObj.Equals(""))            
                pClient.m_Info.Status = rtnObj as string;
            
            szVersion = pUtil.GetVersionNumberOnly();
            if(szVersion != null && szVersion.Length != 0)
            {
                pClient.m_Info.Version = szVersion;
            }

            szBuild = pUtil.GetBuildNumberOnly();
            if(szBuild != null && szBuild.Length != 0)
            {
                pClient.m_Info.Build = szBuild;
            }

            szDefaultConfig = pUtil.ITGetClientDefaultConfig();
            if(szDefaultConfig != null && szDefaultConfig.Length != 0)
            {
                pClient.m_Info.DefaultConfig = szDefaultConfig;
            }

            szConfigID = pUtil.ITGetClientConfigID();
            if(szConfigID != null && szConfigID.Length != 0)
            {
                pClient.m_Info.ConfigID = szConfigID;
            }
        }

        // This method generates a Client ELVOFEN object which contains 
        // fields which have been updated (from the original client data, supplied as the first parameter)
        private void ITGetClientDataChanged(ELVOFEN.Client pOld, ELVOFEN.Client pNew, ELVOFEN.Client pChanged)
        {
            if(pOld.m_CBase.LocalID != null)
            {
                pChanged.m_CBase.LocalID = pOld.m_CBase.LocalID;
            }
            
            if(pOld.m_CBase.databaseID != null)
            {
                pChanged.m_CBase.databaseID = pOld.m_CBase.databaseID;
            }

            if(pOld.m_Info.LocalID != null)
            {
                pChanged.m_Info.LocalID = pOld.m_Info.LocalID;
            }

            if(pOld.m_Info.databaseID != null)
            {
                pChanged.m_Info.databaseID = pOld.m_Info.databaseID;
            }

            if(pNew.m_Info.Status != null && pNew.m_Info.Status.Length != 0)
            {
                if(String.Compare(pOld.m_Info.Status, pNew.m_Info.Status) != 0 ||
                    pOld.m_Info.Status == null || pOld.m_Info.Status.Length == 0)
                {
                    pChanged.m_Info.bFlag = true;
                    pChanged.m_Info.Status = pNew.m_Info.Status;
                }
            }


            if(pNew.m_Info.Version != null && pNew.m_Info.Version.Length != 0)
            {
                if(String.Compare(pOld.m_Info.Version, pNew.m_Info.Version) != 0 ||
                    pOld.m_Info.Version == null || pOld.m_Info.Version.Length == 0)
                {
                    pChanged.m_Info.bFlag = true;
                    pChanged.m_Info.Version = pNew.m_Info.Version;
                }
            }

            if(pNew.m_Info.Build != null && pNew.m_Info.Build.Length != 0)
            {
                if(String.Compare(pOld.m_Info.Build, pNew.m_Info.Build) != 0 ||
                    pOld.m_Info.Build == null || pOld.m_Info.Build.Length == 0)
                {
                    pChanged.m_Info.bFlag = true;
                    pChanged.m_Info.Build = pNew.m_Info.Build;
                }
            }

            if(pNew.m_Info.DefaultConfig != null && pNew.m_Info.DefaultConfig.Length != 0)
            {
                if(String.Compare(pOld.m_Info.DefaultConfig, pNew.m_Info.DefaultConfig) != 0 ||
                    pOld.m_Info.DefaultConfig == null || pOld.m_Info.DefaultConfig.Length == 0)
                {
                    pChanged.m_Info.bFlag = true;
                    pChanged.m_Info.DefaultConfig = pNew.m_Info.DefaultConfig;
                }
            }

            if(pNew.m_Info.ConfigID != null && pNew.m_Info.ConfigID.Length != 0)
            {
                if(String.Compare(pOld.m_Info.ConfigID, pNew.m_Info.ConfigID) != 0 ||
                    pOld.m_Info.ConfigID == null || pOld.m_Info.ConfigID.Length == 0)
                {
                    pChanged.m_Info.bFlag = true;
                    pChanged.m_Info.ConfigID = pNew.m_Info.ConfigID;
                }
            }
        }
      
        private void ITReadSettingsDataFromRegistry(ELVOFEN.Client pClient)
        {
            CRegistryAccess reg;
            reg = CRegistryAccess.GetInstance();

            // Settings
            string szPath = "Settings";
            object rtnObj;
            string szSettingsLocalID;
            string szSettingsDatabaseID;
            rtnObj = reg.GetAppValue(szPath, "Local ID", false);
            szSettingsLocalID = rtnObj as string;
            if(szSettingsLocalID != null && !szSettingsLocalID.Equals(""))
            {
                pClient.m_Settings.LocalID = szSettingsLocalID;
            }

            rtnObj = reg.GetAppValue(szPath, "Database ID", false);
            szSettingsDatabaseID = rtnObj as string;
            if(szSettingsDatabaseID != null && !szSettingsDatabaseID.Equals(""))
            {
                pClient.m_Settings.databaseID = szSettingsDatabaseID;
            }

            object rtnObj1;
            string szsetCount;
            // AlwaysAvail
            rtnObj = reg.GetAppValue(szPath, "ABSAlwaysAvail", false);
            if(rtnObj != null && rtnObj.Equals("YES"))
            {
                pClient.m_Settings.AlwaysAvail = "true";
            }
            else
            {
                pClient.m_Settings.AlwaysAvail = "false";
            }

            // BackgroundMinutes
            rtnObj = reg.GetAppValue(szPath, "BackgroundMinutes", false);
            if(rtnObj != null)
            {
                int nBackgroundMinutes;
                nBackgroundMinutes = (int) rtnObj;
                pClient.m_Settings.BackgroundMinutes = nBackgroundMinutes.ToString();
            }

            szsetCount = "";
            // BackgroundCount
            rtnObj1 = reg.GetAppValue(szsetCount, "BackgroundCount", false);
            if(rtnObj1 != null)
            {
                int nBackgroundCount;
                nBackgroundCount = (int) rtnObj1;
                pClient.m_Settings.BackgroundCount = nBackgroundCount.ToString();
            }

            // SetCount
            rtnObj = reg.GetAppValue(szsetCount, "SetCount", false);
            if(rtnObj != null)
            {
                int nSetCount;
                nSetCount = (int) rtnObj;
                pClient.m_Settings.SetCount = nSetCount.ToString();
            }

        }

        private void ITGetSettingsDataChanged(ELVOFEN.Client pOld, ELVOFEN.Client pNew, ELVOFEN.Client pChanged)
        {
            ClientSetting pCSettingOld;
            ClientSetting pCSettingNew;

            pCSettingOld = pOld.m_Settings;
            if(pCSettingOld.LocalID != null)
            {
                pChanged.m_Settings.LocalID =  pCSettingOld.LocalID;      
            }

            pCSettingOld = pOld.m_Settings;
            if(pCSettingOld.databaseID != null)
            {
                pChanged.m_Settings.databaseID =  pCSettingOld.databaseID;         
            }

            pCSettingNew = pNew.m_Settings;
            pCSettingOld = pOld.m_Settings;
            if(pCSettingNew.AlwaysAvail != null && pCSettingNew.AlwaysAvail.Length != 0)
            {
                if(String.Compare(pOld.m_Settings.AlwaysAvail, pNew.m_Settings.AlwaysAvail) != 0 ||
                    pCSettingOld.AlwaysAvail == null || pCSettingOld.AlwaysAvail.Length == 0)
                {
                    pChanged.m_Settings.bFlag = true;
                    pChanged.m_Settings.AlwaysAvail = pNew.m_Settings.AlwaysAvail;
                }
            }

            pCSettingNew = pNew.m_Settings;
            pCSettingOld = pOld.m_Settings;
            if(pCSettingNew.BackgroundMinutes != null && pCSettingNew.BackgroundMinutes.Length != 0)
            {
                if(String.Compare(pOld.m_Settings.BackgroundMinutes, pNew.m_Settings.BackgroundMinutes) != 0 ||
                    pCSettingOld.BackgroundMinutes == null || pCSettingOld.BackgroundMinutes.Length == 0)
                {
                    pChanged.m_Settings.bFlag = true;
                    pChanged.m_Settings.BackgroundMinutes = pNew.m_Settings.BackgroundMinutes;
                }
            }

            pCSettingNew = pNew.m_Settings;
            pCSettingOld = pOld.m_Settings;
            if(pCSettingNew.BackgroundCount != null && pCSettingNew.BackgroundCount.Length != 0)
            {
                if(String.Compare(pOld.m_Settings.BackgroundCount, pNew.m_Settings.BackgroundCount) != 0 ||
                    pCSettingOld.BackgroundCount == null || pCSettingOld.BackgroundCount.Length == 0)
                {
                    pChanged.m_Settings.bFlag = true;
                    pChanged.m_Settings.BackgroundCount = pNew.m_Settings.BackgroundCount;
                }
            }

            pCSettingNew = pNew.m_Settings;
            pCSettingOld = pOld.m_Settings;
            if(pCSettingNew.SetCount != null && pCSettingNew.SetCount.Length != 0)
            {
                if(String.Compare(pOld.m_Settings.SetCount, pNew.m_Settings.SetCount) != 0 ||
                    pCSettingOld.SetCount == null || pCSettingOld.SetCount.Length == 0)
                {
                    pChanged.m_Settings.bFlag = true;
                    pChanged.m_Settings.SetCount = pNew.m_Settings.SetCount;
                }
            }
        }

        /*
         * END: Helper functions for reading and writing 
         * client data to and from database / register
         ***********************************************/

        #endregion

        #region "Finalizer"

        private void Dispose()
		{
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
