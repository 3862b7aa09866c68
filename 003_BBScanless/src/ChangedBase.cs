/*
 * What the change tracker's two sides share: ChangedData in the watcher service, which records the
 * file changes of the backup sets' items, and ChangedExtract in the programs, which asks the
 * service for them. Both find the install folder through the App Paths key and keep their files
 * there: the data file (all recorded changes), the busy and extract files (the changes handed to a
 * backup), the result file (the service's answer to a command) and the logs. The sets, settings and
 * extension exclusions are read from the product key that RegPath names.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

public abstract class ChangedBase
{
    // Custom commands sent to the service (128-255). The set and item selectors take 130-135,
    // 140-150, 150-199 and 200-249 (ChangedExtract.Extract).
    public const int updateCommand = 128;
    public const int launchCommand = 129;
    public const int extractCommand = 136;
    public const int cancelCommand = 137;
    public const int promptOnCommand = 138;
    public const int promptOffCommand = 139;

    // Errors the service answers through the result file: one digit each, as Command reads it.
    public const int errorChangedDataClose = 1;
    public const int errorChangedDataExtractCreate = 2;
    public const int errorChangedDataExtractWrite = 3;
    public const int errorChangedDataExtractEmpty = 4;
    public const int errorChangedDataExtractUpdate = 5;
    public const int errorChangedDataCancelBusy = 6;
    public const int errorChangedDataCancelDelete = 7;
    public const int errorChangedDataAddFailure = 8;
    public const int errorChangedDataRemove = 9;

    // Errors of the programs' side.
    public const int errorCommandServiceFailed = 15001;
    public const int errorCommandServiceNotRunning = 15002;
    public const int errorCommandServiceResultFailure = 15003;
    public const int errorCommandNoResultFile = 15004;
    public const int errorCommandReadingResultFile = 15005;
    public const int errorServerDisablesScanless = 15006;
    public const int errorSetNumberOutOfRange = 15007;
    public const int errorItemNumberOutOfRange = 15008;
    public const int errorChangedExtractGetItemRead = 15009;
    public const int errorChangedExtractGetItemExtract = 15010;
    public const int errorChangedExtractGetItemEmpty = 15011;
    public const int errorChangedExtractGetItemWrite = 15012;
    public const int errorChangedExtractTestFailure = 15013;
    public const int errorChangedExtractRemoveExtractRead = 15014;
    public const int errorChangdExtractRemoveExtractWrite = 15015;
    public const int errorSetBackupSleepFailure = 15016;
    public const int errorSetCPULimitFailure = 15017;
    public const int errorSetIdleLimitFailure = 15018;
    public const int errorDeleteFailure = 15019;
    public const int errorLaunchFailure = 15020;
    public const int errorRegistryStatusFailure = 15021;
    public const int errorExtensionsEmpty = 15022;

    // Paths that mark the database servers' files, whose copies need a shadow copy.
    public const string microsoftsql = "Microsoft SQL Server";
    public const string mssql = "MSSQL";
    public const string newexchange = "Exchange Server";
    public const string oldexchange = "Exchsrvr";

    const string appPathsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";

    public readonly string servicename = "BBWatcherService";
    public readonly string certsvcname = "CertSvc";
    public readonly string versioncode = "4.0";

    public string datafile, busyfile, extractfile, resultfile, tempfile;
    public string lastlog, extractlog, servicelog, activitylog, devicelog;
    public string supportexe, reminderexe;

    /// <summary>The App Paths key gave an install folder, where the files above are.</summary>
    public bool pathOK;
    /// <summary>Editions (AppLevel of the product key): server 0x08, mobile 0x40.</summary>
    public bool server, mobile;
    public bool extensionsOn;
    /// <summary>Backups are not launched from this process.</summary>
    public bool asleep;
    /// <summary>The system set whose extensions are counted; 0 until FlushExtensions finds it.</summary>
    public int extensionsSetNumber;
    public ExtensionList extensionsList = new ExtensionList();
    public TextWriter logger;

    protected ChangedBase()
    {
        string folder = null;
        RegistryKey pathKey = GetPathKey();
        if (pathKey != null)
        {
            folder = pathKey.GetValue("Path") as string;
            pathKey.Close();
        }
        pathOK = !string.IsNullOrEmpty(folder);
        if (pathOK)
        {
            datafile = Path.Combine(folder, "BBChanges.xml");
            busyfile = Path.Combine(folder, "BBBusy.xml");
            extractfile = Path.Combine(folder, "BBExtract.xml");
            resultfile = Path.Combine(folder, "BBResult.txt");
            tempfile = Path.Combine(folder, "BBResult.tmp");
            lastlog = Path.Combine(folder, "BBLastLog.txt");
            extractlog = Path.Combine(folder, "BBExtractAccess.log");
            servicelog = Path.Combine(folder, "BBWatcherService.log");
            activitylog = Path.Combine(folder, "BBActivity.log");
            devicelog = Path.Combine(folder, "BBDevice.log");
            supportexe = Path.Combine(folder, "BBSupport.exe");
            reminderexe = Path.Combine(folder, "BBReminder.exe");
        }
        int level = Convert.ToInt32(GetVersionValue("AppLevel", 0));
        server = (level & 0x08) != 0;
        mobile = (level & 0x40) != 0;
    }

    #region operations that each side does its own way

    public abstract int Update();
    public abstract int Extract(int set, int item);
    public abstract int Cancel();
    public abstract void LogOpen();
    public abstract void LogVersion();

    public virtual void Create() { }
    public virtual int Close() { return 0; }
    public virtual int Test() { return 0; }
    public virtual int GetItem(int set, int item) { return 0; }
    public virtual void Result(int error) { }
    public virtual int Add(string change, string name, string path, string root, string date, string time, long size, int setNum, string setID, int itemNum, string itemID) { return 0; }
    public virtual int Remove(string path) { return 0; }
    public virtual void LogShare(String text) { }
    public virtual String LogRead() { return ""; }

    #endregion
    #region registry

    public RegistryKey GetPathKey()
    {
        return Registry.LocalMachine.OpenSubKey(appPathsKey);
    }

    /// <summary>The product key (RegPath under the App Paths key), or null.</summary>
    RegistryKey OpenVersionKey(string subkey, bool writable)
    {
        try
        {
            RegistryKey pathKey = GetPathKey();
            string regPath = pathKey.GetValue("RegPath").ToString();
            pathKey.Close();
            regPath = regPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
            if (subkey != null)
                regPath += @"\" + subkey;
            return writable ? Registry.LocalMachine.CreateSubKey(regPath) : Registry.LocalMachine.OpenSubKey(regPath);
        }
        catch
        {
            return null;
        }
    }

    object GetVersionValue(string name, object defaultValue)
    {
        RegistryKey key = GetVersionKey();
        if (key == null)
            return defaultValue;
        object value = key.GetValue(name, defaultValue);
        key.Close();
        return value;
    }

    public RegistryKey GetVersionKey() { return OpenVersionKey(null, false); }
    public RegistryKey GetSettingsKey() { return OpenVersionKey("Settings", false); }
    public RegistryKey GetSettingsKeyForWriting() { return OpenVersionKey("Settings", true); }
    public RegistryKey GetTechRepairKey() { return OpenVersionKey("TechRepair", false); }
    public RegistryKey GetTechRepairKeyForWriting() { return OpenVersionKey("TechRepair", true); }
    public RegistryKey GetSetKey(int set) { return OpenVersionKey("Set " + set, false); }
    public RegistryKey GetSetKeyForWriting(int set) { return OpenVersionKey("Set " + set, true); }

    /// <summary>Keeps a status across a drive image backup (Settings\RegistryStatus).</summary>
    public int SetRegistryStatus(int status)
    {
        RegistryKey key = GetSettingsKeyForWriting();
        if (key == null)
            return errorRegistryStatusFailure;
        key.SetValue("RegistryStatus", status);
        key.Close();
        return 0;
    }

    public int GetRegistryStatus()
    {
        RegistryKey key = GetSettingsKey();
        if (key == null)
            return 0;
        int status = Convert.ToInt32(key.GetValue("RegistryStatus", 0));
        key.Close();
        return status;
    }

    #endregion
    #region sets

    static bool IsYes(RegistryKey key, string name)
    {
        return key != null && "YES".Equals(key.GetValue(name));
    }

    public int GetSetCount()
    {
        return Convert.ToInt32(GetVersionValue("SetCount", 0));
    }

    /// <summary>The last set whose SystemBackup is YES, or 0.</summary>
    public int GetSystemSetNumber()
    {
        for (int set = GetSetCount(); set > 0; set--)
        {
            RegistryKey key = GetSetKey(set);
            bool system = IsYes(key, "SystemBackup");
            if (key != null)
                key.Close();
            if (system)
                return set;
        }
        return 0;
    }

    public bool BackgroundSet(int set)
    {
        RegistryKey key = GetSetKey(set);
        bool background = IsYes(key, "BackgroundBackup");
        if (key != null)
            key.Close();
        return background;
    }

    public int NumSystemSetItems()
    {
        RegistryKey key = GetSetKey(GetSystemSetNumber());
        if (key == null)
            return 0;
        int count = Convert.ToInt32(key.GetValue("ItemCount", 0));
        key.Close();
        return count;
    }

    /// <summary>The drive letter that a value of the system set's item starts with, or null.</summary>
    string GetSystemSetItemLetter(int item, string name)
    {
        RegistryKey key = GetSetKey(GetSystemSetNumber());
        RegistryKey itemKey = key == null ? null : key.OpenSubKey("Item " + item);
        string value = itemKey == null ? null : itemKey.GetValue(name) as string;
        if (itemKey != null)
            itemKey.Close();
        if (key != null)
            key.Close();
        return string.IsNullOrEmpty(value) ? null : value.Substring(0, 1);
    }

    public String GetSystemSetVolume(int item)
    {
        return GetSystemSetItemLetter(item, "PathName");
    }

    public String GetSystemItemVolume(int item)
    {
        return GetSystemSetVolume(item);
    }

    public String GetSystemSetBackupVolume(int item)
    {
        return GetSystemSetItemLetter(item, "BackupPath");
    }

    public String GetSystemBackupDrive()
    {
        return GetSystemSetBackupVolume(1);
    }

    public bool SystemSetVolume(String volume)
    {
        for (int item = NumSystemSetItems(); item > 0; item--)
        {
            if (string.Equals(GetSystemSetVolume(item), volume, StringComparison.OrdinalIgnoreCase))
                return true;
        }
        return false;
    }

    public String SystemDriveLetter()
    {
        string drive = Environment.GetEnvironmentVariable("SystemDrive");
        return string.IsNullOrEmpty(drive) ? "C" : drive.Substring(0, 1);
    }

    #endregion
    #region extensions of the system set

    /// <summary>The extension without its dot, or null.</summary>
    public String GetExtension(String file)
    {
        string extension = Path.GetExtension(file);
        return string.IsNullOrEmpty(extension) ? null : extension.Substring(1);
    }

    /// <summary>A file in a user's profile.</summary>
    public bool UserFile(String path)
    {
        string lower = path.ToLowerInvariant();
        return lower.Contains(@"\documents and settings\") || lower.Contains(@"\users\");
    }

    /// <summary>Counts a file of kilobytes with this extension on the volume.</summary>
    public int AddExtension(String extension, long kilobytes, String volume)
    {
        for (int i = 0; i < extensionsList.GetNumber(); i++)
        {
            Extend entry = extensionsList.GetEntry(i);
            if (entry.Equals(new Extend(extension, 0, 0, false, volume)))
            {
                entry.size += kilobytes;
                entry.num++;
                return 0;
            }
        }
        return extensionsList.AddEntry(new Extend(extension, kilobytes, 1, false, volume));
    }

    public int ControlExtension(String extension, String volume, bool control, bool other)
    {
        return control ? extensionsList.ControlEntry(extension, volume, other) : extensionsList.ReleaseEntry(extension, volume);
    }

    public int ReleaseExtension(String extension, String volume) { return extensionsList.ReleaseEntry(extension, volume); }
    public bool CheckExtension(String extension, String volume) { return extensionsList.CheckEntry(extension, volume); }
    public bool OtherExtension(String extension, String volume) { return extensionsList.OtherEntry(extension, volume); }
    public long SizeExtension(String extension, String volume) { return extensionsList.SizeEntry(extension, volume); }
    public long NumExtension(String extension, String volume) { return extensionsList.NumEntry(extension, volume); }
    public long TotalExtensions(String volume) { return extensionsList.TotalEntries(volume); }
    public int NumOtherExtensions(String volume) { return extensionsList.GetOtherNumber(volume); }
    public String GetOtherExtension(String volume, int index) { return extensionsList.GetOtherExtension(volume, index); }

    /// <summary>Reads the excluded extensions that FlushExtensions wrote (Exclude Extensions\volume\extension = size).</summary>
    public int ReadExtensions()
    {
        extensionsSetNumber = GetSystemSetNumber();
        extensionsList = new ExtensionList();
        RegistryKey setKey = GetSetKey(extensionsSetNumber);
        RegistryKey key = setKey == null ? null : setKey.OpenSubKey("Exclude Extensions");
        if (key != null)
        {
            foreach (string volume in key.GetSubKeyNames())
            {
                RegistryKey volumeKey = key.OpenSubKey(volume);
                foreach (string extension in volumeKey.GetValueNames())
                    extensionsList.AddEntry(new Extend(extension, Convert.ToInt64(volumeKey.GetValue(extension)), 0, true, volume.ToUpperInvariant()));
                volumeKey.Close();
            }
            key.Close();
        }
        if (setKey != null)
            setKey.Close();
        return 0;
    }

    public int DeleteExtensions()
    {
        RegistryKey setKey = GetSetKeyForWriting(GetSystemSetNumber());
        if (setKey != null)
        {
            setKey.DeleteSubKeyTree("Exclude Extensions", false);
            setKey.Close();
        }
        extensionsList = new ExtensionList();
        return 0;
    }

    public int TestExtensions()
    {
        return extensionsList.GetNumber() > 0 ? 0 : errorExtensionsEmpty;
    }

    #endregion
    #region backups

    static bool Running(string program)
    {
        return Process.GetProcessesByName(program).Length > 0;
    }

    public bool BackupRunning() { return Running("BBBackup"); }
    public bool ControlCenterRunning() { return Running("BBControlCenter"); }

    public void StartBackups(int window)
    {
        LogNumber("StartBackups window", window);
        asleep = false;
    }

    public void StopBackups()
    {
        LogText("StopBackups");
        asleep = true;
    }

    /// <summary>
    /// Starts the backup program from the install folder for the sets marked Scheduled, unless
    /// launches are stopped here or a backup runs already.
    /// </summary>
    public int LaunchBackup(bool fromService, bool scheduled)
    {
        LogText("LaunchBackup " + (fromService ? "service" : "program") + (scheduled ? " scheduled" : ""));
        if (asleep || BackupRunning())
            return 0;
        try
        {
            RegistryKey pathKey = GetPathKey();
            string program = Path.Combine(pathKey.GetValue("Path").ToString(), "BBBackup.exe");
            pathKey.Close();
            Process.Start(program);
        }
        catch (Exception e)
        {
            LogText("LaunchBackup failure: " + e.Message);
            return errorLaunchFailure;
        }
        return 0;
    }

    /// <summary>Drops all recorded changes: the data, busy and extract files.</summary>
    public int Delete()
    {
        try
        {
            File.Delete(datafile);
            File.Delete(busyfile);
            File.Delete(extractfile);
        }
        catch
        {
            return errorDeleteFailure;
        }
        return 0;
    }

    #endregion
    #region log

    public static String GetTime()
    {
        return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    public void LogAppend(String file)
    {
        try
        {
            logger = new StreamWriter(file, true);
        }
        catch
        {
            logger = null;
        }
    }

    public void LogText(String text)
    {
        try
        {
            if (logger != null)
            {
                lock (logger)
                {
                    logger.WriteLine(GetTime() + " " + text);
                }
            }
        }
        catch
        {
        }
    }

    public void LogError(String text, int error)
    {
        LogText(text + " error: " + error.ToString());
        LogFlush();
    }

    public void LogNumber(String text, long number)
    {
        LogText(text + ": " + number.ToString());
    }

    public void LogSetItem(int set, int item, String id)
    {
        LogText("Set " + set.ToString() + " Item " + item.ToString() + " " + id);
    }

    public void LogInfo()
    {
        LogText("Machine " + Environment.MachineName + ", user " + Environment.UserName + ", " + Environment.OSVersion
            + (server ? ", server" : "") + (mobile ? ", mobile" : "") + (pathOK ? "" : ", no install folder"));
    }

    public void LogFlush()
    {
        try
        {
            if (logger != null)
                logger.Flush();
        }
        catch
        {
        }
    }

    public void LogClose()
    {
        LogFlush();
        if (logger != null)
            logger.Close();
        logger = null;
    }

    #endregion
}
