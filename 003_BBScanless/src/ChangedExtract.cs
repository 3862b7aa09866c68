using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.Security.Cryptography;
using Taldaren.Licensing;


/// <summary>
/// Drives a background Windows service through numbered custom control codes and reads each reply
/// from a result file. It turns the XML busy file into per-set, per-item extract lists. It also
/// reads and writes tuning values in the registry and starts helper processes. Methods return int
/// codes, and 0 means success.
/// </summary>
public class ChangedExtract : ChangedBase
{
	/// <summary>
	/// Holds the list built by the most recent GetItem and is guarded by lock(this). It stays null
	/// until GetItem first runs, so NumExtract reports 0 and GetExtract returns a blank Entry until
	/// then.
	/// </summary>
	ChangedList extractList;
	public bool throttle;

	// constructor
	public ChangedExtract()
	{
		throttle = false;

		// for logging
		LogOpen();
		// LogOpen, overridden below to append to extractlog, runs first so that these header lines
		// have a log to go to.
		LogVersion();
		LogInfo();
		LogFlush();

        extractList = null;
	}
    
#region import from service

    /// <summary>
    /// Sends one custom control code to the service named by servicename, waits up to about 5000 ms
    /// for the service to write resultfile, then turns the first character of that file into the
    /// return code. When the service is not Running or ExecuteCommand throws, the wait is skipped
    /// and the code falls through to the result-file checks. The result file is removed before and
    /// after, so each call sees only its own reply.
    /// </summary>
    public int Command(int code)
    {
        LogCommand(code);
        ServiceController controller = new ServiceController(servicename);
        int error = 0;
        // Defaults to Stopped so that, if reading controller.Status throws, the wait branch below
        // is not taken.
        ServiceControllerStatus status = ServiceControllerStatus.Stopped;

        try
        {
            // Removes any leftover reply first; otherwise the wait loop could find an earlier
            // command's file at once and return its code. Failures here are ignored.
            System.IO.File.Delete(resultfile);
        }
        catch
        {
        }

        // TickCount is in milliseconds, so the window is 5000 ms; for example, a start of 1000
        // gives an end of 6000.
        long windowStart = Environment.TickCount;
        long windowEnd = windowStart + 5000;
        long timeNow = windowStart;

        try
        {
            status = controller.Status;
            if (status == ServiceControllerStatus.Running)
            {
                controller.ExecuteCommand(code);
            }
        }
        catch
        {
            error = errorCommandServiceFailed;
        }
        try
        {
            if (error == 0 && status == ServiceControllerStatus.Running)
            {

                bool fileExists = System.IO.File.Exists(resultfile);
                // Polls every 30 ms. timeNow is sampled before the sleep, so after the window
                // passes there is one more sleep and one more check before the loop ends.
                while (fileExists == false && timeNow < windowEnd)
                {
                    timeNow = Environment.TickCount;
                    Thread.Sleep(30);
                    fileExists = System.IO.File.Exists(resultfile);
                }
            }
            else
            {
                error = errorCommandServiceNotRunning;
            }
        }
        catch
        {
            error = errorCommandServiceResultFailure;
        }
        try
        {
            if (System.IO.File.Exists(resultfile) == false)
            {
                error = errorCommandNoResultFile;
            }
            else
            {
                TextReader reader = null;
                // Opening can fail while the service is still writing, so there is one retry after
                // 30 ms; if the retry also throws, the outer catch reports a read failure.
                try
                {
                    reader = new StreamReader(resultfile);
                }
                catch
                {
                    LogText("open result file failure");
                    Thread.Sleep(30);
                    reader = new StreamReader(resultfile);
                }
                // Read returns one character code, or -1 for an empty file.
                int result = reader.Read();
                // Subtracting 0x30 maps the ASCII digits '0' to '9' onto 0 to 9, so '0' gives
                // success and '3' gives 3; any other character gives some other number, for
                // example 'A' (0x41) gives 17.
                if (result < 0)
                    error = errorCommandReadingResultFile;
                else
                    error = result - 0x30;
                reader.Close();
            }
        }
        catch
        {
            error = errorCommandReadingResultFile;
        }
        try
        {
            // Clears the reply so that the next Command starts without a stale file.
            System.IO.File.Delete(resultfile);
        }
        catch
        {
        }

        LogError("Command", error);
        LogFlush();
        return error;
    }

    #endregion
#region import communications


    /// <summary>
    /// Writes version and info to the log before sending updateCommand, and passes back whatever
    /// code the service returns.
    /// </summary>
    public override int Update()
    {
        LogText("Update");
        LogVersion();
        LogInfo();
        int result = Command(updateCommand);
        return result;
    }
    public int ServiceBackup()
    {
        int result = Command(launchCommand);
        return result;
    }

    /// <summary>
    /// Asks the service to extract one set/item pair, then builds the matching extract list
    /// locally. It is refused when server is set. Only set values up to 250 and item values up to
    /// 500 are accepted; if both limits are exceeded, the item error is the one returned.
    /// </summary>
    public override int Extract(int set, int item)
    {
        if (server)
            return errorServerDisablesScanless;

        LogText("Extract set " + set.ToString() + " item " + item.ToString());
        int error = 0;
        if (set > 250)
            error = errorSetNumberOutOfRange;
        if (item > 500)
            error = errorItemNumberOutOfRange;

        if (error == 0)
        {

            // Each number is sent as two codes, its remainder modulo 50 and its quotient by 50.
            // For set 123 the codes are 150+23=173 and 130+2=132; for item 487 they are 200+37=237
            // and 140+9=149. The ranges are 150–199 and 130–135 for sets, and 200–249 and 140–150
            // for items.
            int setCommandBase = 150 + (set - (set / 50) * 50);
            int setCommand = 130 + (set / 50);
            int itemCommandBase = 200 + (item - (item / 50) * 50);
            int itemCommand = 140 + (item / 50);
            // The order matters. Each code is sent only if the previous one returned 0,
            // extractCommand comes after all four parts, and GetItem reads the busy file only
            // after the service has reported success.
            error = Command(setCommandBase);
            if (error == 0)
            {
                error = Command(setCommand);
            }
            if (error == 0)
            {
                error = Command(itemCommandBase);
            }
            if (error == 0)
            {
                error = Command(itemCommand);
            }
            if (error == 0)
            {
                error = Command(extractCommand);
            }
            if (error == 0)
            {
                error = GetItem(set, item);
            }
        }
        return error;
    }
    // extract all files in a specified changed type
    public override int GetItem(int setnum, int itemnum)
    {
        LogText("GetItem set " + setnum.ToString() + " item " + itemnum.ToString());
        int error = 0;


        // test for busy file
        error = Test();
        // Test fails when busyfile is missing, and GetItem stops before touching extractList or
        // extractfile.
        if (error != 0)
            return error;

        // define objects
        ChangedList extractBusyList = null;
        XmlSerializer lastSerializer = new XmlSerializer(typeof(ChangedList));
        XmlSerializer pathSerializer = new XmlSerializer(typeof(ChangedList));

        lock (this)
        {
            try
            {
                // The list is replaced before anything is read, so after a failure callers see an
                // empty list rather than the previous result.
                extractList = new ChangedList();

                // The old extract file is removed first, so a failed run leaves no stale output
                // behind.
                System.IO.File.Delete(extractfile);
                // read busy file into list
                try
                {
                    TextReader reader = new StreamReader(busyfile);
                    try
                    {
                        extractBusyList = (ChangedList)pathSerializer.Deserialize(reader);
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
                catch
                {
                    // Any failure to open or parse the busy file lands here, and extraction is
                    // skipped.
                    error = errorChangedExtractGetItemRead;
                }

                // extract the list
                if (error == 0)
                {
                    int number = extractBusyList.GetNumber();
                    if (number > 0)
                    {
                        for (int i = 0; i < number; i++)
                        {
                            Entry entry = extractBusyList.GetEntry(i);
                            if (entry.setnum == setnum && entry.itemnum == itemnum)
                            {
                                // AddEntry returns 0 or 1, and error holds the status of the
                                // latest match.
                                error = extractList.AddEntry(entry);
                            }
                        }
                    }
                    // Sorting goes through Entry.CompareTo, so entries are ordered by path using
                    // culture-sensitive string comparison.
                    extractList.SortEntries();
                }
            }
            catch
            {
                error = errorChangedExtractGetItemExtract;
            }

            // write extract list to file
            if (error == 0)
            {
                try
                {
                    if (extractList != null && error == 0)
                    {
                        TextWriter writer = new StreamWriter(extractfile);
                        lastSerializer.Serialize(writer, extractList);
                        writer.Close();
                        // The Hidden flag is OR-ed with the file's current attributes, so other
                        // attributes are kept.
                        System.IO.File.SetAttributes(extractfile, FileAttributes.Hidden | System.IO.File.GetAttributes(extractfile));
                    }
                    else if (error == 0)
                    {
                        error = errorChangedExtractGetItemEmpty;
                    }
                }
                catch
                {
                    error = errorChangedExtractGetItemWrite;
                }
            }
        }
        return error;
    }
    // cancel the GetItem operation
    public override int Cancel()
    {
        LogText("End");
        int error = 0;

        error = Command(cancelCommand);

        LogFlush();
        return error;
    }
    public int Empty()
    {
        LogText("Empty Backup");
        // The work is delegated to the inherited Delete, and its code is returned unchanged.
        int error = Delete();
        return error;
    }
    

	#endregion
#region operations

    /// <summary>
    /// Checks only that busyfile exists; its content is not parsed here.
    /// </summary>
    public override int Test()
    {
        LogText("Test");
        int error = 0;
        if (System.IO.File.Exists(busyfile) == false)
        {
            error = errorChangedExtractTestFailure;
        }
        return error;
    }
	// return number of extracted files
	public int NumExtract()
	{
        LogText("NumExtract");
        int result = 0;

        lock (this)
        {
            if (extractList != null)
                result = extractList.GetNumber();
        }
        LogText("extracted " + result.ToString());
		return result;
	}
    /// <summary>
    /// index is 1-based: index 1 reads element 0. An out-of-range index, or a list not yet built,
    /// makes GetEntry throw, and the catch returns a blank Entry, so callers never receive null.
    /// </summary>
    public Entry GetExtract(int index)
    {
        Entry entry = null;

        lock (this)
        {
            try
            {
                entry = extractList.GetEntry(index - 1);
            }
            catch
            {
                entry = new Entry();
            }
        }
        return entry;
    }
    // remove restored extracted file from busy list and file
    public int RemoveExtract(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(ChangedList));
        ChangedList list = null;
        bool found = false;
        int error = 0;

        lock (this)
        {
            if (System.IO.File.Exists(busyfile))
            {
                TextReader reader = new StreamReader(busyfile);
                try
                {
                    list = (ChangedList)serializer.Deserialize(reader);
                    for (int i = 0; i < list.GetNumber() && !found; i++)
                    {
                        Entry entry = list.GetEntry(i);
                        if (entry.path == path)
                        {
                            LogText("RemoveExtract file " + path);
                            // ArrayList.Remove drops the first element that Equals this entry,
                            // which compares itemid and path; found stops the scan after the first
                            // match, so later entries with the same path stay.
                            list.RemoveEntry(entry);
                            found = true;
                        }
                    }
                }
                catch
                {
                    error = errorChangedExtractRemoveExtractRead;
                }
                // The reader is closed before the file is deleted and recreated below.
                reader.Close();
                if (error == 0)
                {
                    try
                    {
                        // Deleting first means the new StreamWriter creates a fresh file, which
                        // does not carry the Hidden flag, so that flag is applied again
                        // afterwards.
                        System.IO.File.Delete(busyfile);
                        TextWriter writer = new StreamWriter(busyfile);
                        serializer.Serialize(writer, list);
                        writer.Close();
                        System.IO.File.SetAttributes(busyfile, FileAttributes.Hidden | System.IO.File.GetAttributes(busyfile));
                    }
                    catch
                    {
                        error = errorChangdExtractRemoveExtractWrite;
                    }
                }
            }
        }
        return error;
    }

#endregion
#region services

	/// <summary>
	/// Returns true when path contains any of the four configured substrings, using case-sensitive
	/// Contains; only path is examined.
	/// </summary>
	public bool Shadow (string path, int set)
	{
		bool result = false;

		if (path.Contains (microsoftsql))
		{
			result = true;
		}
		else if (path.Contains (mssql))
		{
			result = true;
		}
		else if (path.Contains (newexchange))
		{
			result = true;
		}
		else if (path.Contains (oldexchange))
		{
			result = true;
		}

		return result;
	}

    public int SecurityPromptOn()
    {
        int error = Command(promptOnCommand);
        LogError("SecurityPromptOn", error);
        return error;
    }
    public int SecurityPromptOff()
    {
        int error = Command(promptOffCommand);
        LogError("SecurityPromptOff", error);
        return error;
    }

    /// <summary>
    /// True only when the CDPAuto value's text is exactly "YES". A missing value makes ToString
    /// throw on null, and the catch turns that into false.
    /// </summary>
    public bool GetCDPAuto()
    {
        bool result = false;
        RegistryKey key = GetTechRepairKey();
        try
        {

            object o = key.GetValue("CDPAuto");
            string stateString = o.ToString();
            if (stateString == "YES")
            {
                result = true;
            }
        }
        catch
        {
        }

        return result;
    }

    /// <summary>
    /// In auto mode the sleep is fixed at 250. Otherwise the BackupSleep value is parsed as an
    /// integer. A missing or unparsable value yields 0, and 0 is written back so later reads find a
    /// value.
    /// </summary>
    public int GetBackupSleep()
    {
        int sleep = 0;
        RegistryKey key = GetTechRepairKey();
        try
        {

            bool automode = GetCDPAuto();
            if (automode)
            {
                sleep = 250;
            }
            else
            {
                Object o = key.GetValue("BackupSleep");
                String stateString = o.ToString();
                sleep = Convert.ToInt32(stateString);
            }
        }
        catch
        {
            sleep = 0;
            int error = SetBackupSleep(sleep);
            if (error != 0)
            {
                sleep = 0;
            }
        }
        return sleep;
    }
    /// <summary>
    /// In auto mode the limit is fixed at 25; otherwise CPULimit is parsed. On failure, 25 is
    /// written back and returned, or 0 is returned if that write also fails.
    /// </summary>
    public int GetCPULimit()
    {
        int limit = 0;

        RegistryKey key = GetTechRepairKey();
        try
        {
            bool automode = GetCDPAuto();
            if (automode)
            {
                limit = 25;
            }
            else
            {
                Object o = key.GetValue("CPULimit");
                String stateString = o.ToString();
                limit = Convert.ToInt32(stateString);
            }
        }
        catch
        {
            limit = 25;
            int error = SetCPULimit(limit);
            if (error != 0)
            {
                limit = 0;
            }
        }
        return limit;
    }
    /// <summary>
    /// The registry holds seconds but the result is in milliseconds: an IdleLimit of "45" returns
    /// 45000, and auto mode returns 30 × 1000 = 30000. On failure, 30000 is written back, which
    /// SetIdleLimit stores as 30, or 0 is returned if that write fails.
    /// </summary>
    public int GetIdleLimit()
    {
        int limit = 0;

        RegistryKey key = GetTechRepairKey();
        try
        {
            bool automode = GetCDPAuto();
            int seconds = 0;
            if (automode)
            {
                seconds = 30;
            }
            else
            {
                Object o = key.GetValue("IdleLimit");
                String stateString = o.ToString();
                seconds = Convert.ToInt32(stateString);
            }
            limit = seconds * 1000;
        }

        catch
        {
            limit = 30000;

            int error = SetIdleLimit(limit);
            if (error != 0)
            {
                limit = 0;
            }
        }
        return limit;
    }

    /// <summary>
    /// Passing an int to SetValue stores a DWORD value. Any exception, including a failure to get
    /// the key, becomes the error code.
    /// </summary>
    public int SetBackupSleep(int time)
    {
        int error = 0;
        try
        {
            RegistryKey key = GetTechRepairKeyForWriting();
            key.SetValue("BackupSleep", time);
        }
        catch
        {
            error = errorSetBackupSleepFailure;
        }
        return error;
    }
    public int SetCPULimit(int limit)
    {
        int error = 0;
        try
        {
            RegistryKey key = GetTechRepairKeyForWriting();
            key.SetValue("CPULimit", limit);
        }
        catch
        {
            error = errorSetCPULimitFailure;
        }
        return error;
    }
    public int SetIdleLimit(int limit)
    {
        int error = 0;
        try
        {
            RegistryKey key = GetTechRepairKeyForWriting();
            // Converts milliseconds back to seconds with integer division, so 2500 is stored as 2.
            int value = limit / 1000;
            key.SetValue("IdleLimit", value);
        }
        catch
        {
            error = errorSetIdleLimitFailure;
        }
        return error;
    }
    /// <summary>
    /// Stores Throttle as 1 in the settings key; ThrottleOff stores 0, and ThrottleCheck reads the
    /// value back.
    /// </summary>
    public int ThrottleOn()
    {
        int error = 0;
        try
        {
            RegistryKey key = GetSettingsKeyForWriting();
            key.SetValue("Throttle", 1);
        }
        catch
        {
            error = errorSetCPULimitFailure;
        }
        return error;
    }
    public int ThrottleOff()
    {
        int error = 0;
        try
        {
            RegistryKey key = GetSettingsKeyForWriting();
            key.SetValue("Throttle", 0);
        }
        catch
        {
            error = errorSetCPULimitFailure;
        }
        return error;
    }

    /// <summary>
    /// Returns the stored Throttle number as is, or 0 when it is missing or not an integer.
    /// </summary>
    public int ThrottleCheck()
    {
        int result = 0;
        RegistryKey key = GetSettingsKey();
        try
        {

            object o = key.GetValue("Throttle");
            string stateString = o.ToString();
            result = Convert.ToInt32(stateString);
            }
        catch
        {
            result = 0;
        }
        return result;
    }
#endregion

    /// <summary>
    /// Runs openfiles with "/local on" and reports true only when its standard error contains "is
    /// currently enabled". It returns false when the tool is not present or anything throws.
    /// </summary>
    private bool OpenFileTracking()
    {
        bool result = false;
        string output = null;
        Process process = new Process();
        process.StartInfo.FileName = "c:\\windows\\system32\\openfiles.exe";
        // check that openfiles exists and is enabled
        bool exists = System.IO.File.Exists(process.StartInfo.FileName);
        if (!exists)
            return false;

        process.StartInfo.Arguments = "/local on";
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;

        try
        {
            process.Start();
            process.WaitForExit();
            if (process.StandardOutput != null)
            {
                string backup = process.StandardOutput.ReadToEnd();
                output = process.StandardError.ReadToEnd();
                if (output.Contains("is currently enabled"))
                {
                    result = true;
                }
            }
        }
        catch
        {
        }
        return result;
    }
    /// <summary>
    /// Adds files that openfiles reports as open on the system set's item volume to fileList,
    /// skipping paths already in the list, and then sorts the list. Background sets and every set
    /// other than the system set are left alone. The method returns 0 in every case, and process or
    /// parse failures are swallowed.
    /// </summary>
    public int AddOpenFiles(int setnum, int itemnum, ChangedList fileList)
    {
        int error = 0;

        string output = null;

        bool background = BackgroundSet(setnum);
        if (background)
            return 0;

        string system = SystemDriveLetter() + ":\\";
        int systemSet = GetSystemSetNumber();
        if (systemSet != setnum)
            return 0;

        Process process = new Process();
        process.StartInfo.FileName = "c:\\windows\\system32\\openfiles.exe";
        // check that openfiles exists and is enabled
        bool exists = System.IO.File.Exists(process.StartInfo.FileName);
        if (!exists)
            return 0;

        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;

        // Both numbers must be positive; otherwise no query runs and the list is left unchanged.
        if (setnum > 0 && itemnum > 0)
        {

            process.StartInfo.Arguments = "/query /v";

            try
            {
                process.Start();
                // The first output line is read and discarded before the scan begins.
                output = process.StandardOutput.ReadLine();
                string lastFileName = "";

                string driveLetter = GetSystemItemVolume(itemnum);
                string driveSpec = driveLetter + ":\\";

                while ((output = process.StandardOutput.ReadLine()) != null)
                {
                    // Contains is a loose pre-filter; the IndexOf test below does the real match
                    // on the letter followed by ":\".
                    if (output.Contains(driveLetter))
                    {
                        // search for driveletter colon backslash in output
                        int place = output.IndexOf(driveSpec);
                        // if present parse remainder for filename dot extension and add to extend list
                        if (place > 0)
                        {
                            string fileName = output.Substring(place);
                            // A candidate must contain a dot, must not contain "..", and must
                            // differ from the previously accepted name, which skips adjacent
                            // repeats cheaply. Trailing text on the line stays in the name and
                            // makes File.Exists fail.
                            if (fileName.Length > 0 && fileName.Contains(".") && !fileName.Contains("..") && !fileName.Equals(lastFileName))
                            {

                                // run a check for a valid file
                                // openfiles provides some directories as invalid file name
                                bool validFile = System.IO.File.Exists(fileName);

                                if (validFile)
                                {
                                    LogText("Open File: " + fileName);
                                    bool inList = false;
                                    // A linear scan with exact, case-sensitive path comparison
                                    // over the whole list.
                                    for (int i = 0; i < fileList.GetNumber(); i++)
                                    {
                                        Entry entry = fileList.GetEntry(i);
                                        if (entry.path == fileName)
                                        {
                                            LogText("Open file already in list: " + fileName);
                                            inList = true;
                                        }
                                    }
                                    if (!inList)
                                    {
                                        Entry entry = new Entry(fileName,
                                            setnum,
                                            itemnum);
                                        fileList.AddEntry(entry);
                                    }
                                    lastFileName = fileName;
                                }
                            }
                        }
                    }
                    // stop reading if openfiles command line has terminated
                    if (output.Contains("openfiles.exe"))
                    {
                        process.Kill();
                    }
                }
                fileList.SortEntries();
            }
            catch
            {
            }
        }
        return error;
    }
    /// <summary>
    /// Runs certutil -backupDB with -f into the CertLog folder and reports success only when
    /// standard output contains "completed successfully". It returns false when the tool is missing
    /// or anything throws.
    /// </summary>
    public bool CopyCertificates()
    {
        bool result = false;
        string output = null;
        Process process = new Process();
        process.StartInfo.FileName = "c:\\Windows\\System32\\certutil.exe";
        // check that certutil exists
        bool exists = System.IO.File.Exists(process.StartInfo.FileName);
        if (!exists)
            return false;

        process.StartInfo.Arguments = "-backupDB -f C:\\Windows\\System32\\CertLog KeepLog";
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;

        try
        {
            process.Start();
            process.WaitForExit();
            if (process.StandardOutput != null)
            {
                output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                if (output.Contains("completed successfully"))
                {
                    result = true;
                }
            }
        }
        catch
        {
        }
        return result;
    }
    /// <summary>
    /// Has two modes, chosen by extensionsSetNumber. When it is positive, each excluded Extend is
    /// written under "Exclude Extensions\&lt;volume&gt;" as a value named by its extension, with
    /// size as the data. Otherwise the system set's "Exclude Extensions" tree is deleted, the list
    /// starts empty, and the set number is remembered, so the next call can write. It returns 0 in
    /// both modes.
    /// </summary>
    public int FlushExtensions()
    {
        int error = 0;
        if (extensionsSetNumber > 0)
        {
            RegistryKey setKey = GetSetKeyForWriting(extensionsSetNumber);
            if (setKey != null)
            {
                RegistryKey key = setKey.CreateSubKey("Exclude Extensions");
                if (extensionsList != null && key != null)
                {
                    int length = extensionsList.GetNumber();
                    for (int i = 0; i < length; i++)
                    {
                        Extend extend = extensionsList.GetEntry(i);
                        if (extend.excluded == true)
                        {
                            RegistryKey volume = key.CreateSubKey(extend.volume);
                            if (volume != null)
                            {
                                // Entries not marked excluded are skipped, and values already in
                                // the registry are left as they are.
                                volume.SetValue(extend.extension, extend.size);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            extensionsSetNumber = GetSystemSetNumber();
            RegistryKey setKey = GetSetKeyForWriting(extensionsSetNumber);
            if (setKey != null)
            {
                try
                {
                    setKey.DeleteSubKeyTree("Exclude Extensions");
                }
                catch
                {
                }
            }
            extensionsList = new ExtensionList();
        }
        return error;
    }

    /// <summary>
    /// Starts supportexe with /License, hidden, but only when neither a backup nor the control
    /// center is running and the license has trial days left or reports ThirtyDaysLeft. With wait
    /// set, it polls in 200 ms steps and returns the exit code; otherwise it returns 0. Exceptions
    /// are logged.
    /// </summary>
    public int LaunchLicense(Boolean wait)
    {
        int result = 0;
        try
        {
            LogText("Start License Launch");
            if (!BackupRunning() && !ControlCenterRunning())
            {

                Taldaren.Licensing.LicenseUtilities licenser = new Taldaren.Licensing.LicenseUtilities();
                LicenseStatus status = licenser.GetLicenseStatus();
                int trialDays = licenser.TrialDaysRemaining;

                if (trialDays > 0 || status == LicenseStatus.ThirtyDaysLeft)
                {

                    String arguments = "/License";
                    ProcessStartInfo startInfo = new ProcessStartInfo(supportexe, arguments);
                    startInfo.RedirectStandardOutput = true;
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.UseShellExecute = false;

                    Process process = Process.Start(startInfo);

                    if (wait)
                    {
                        while (!process.HasExited)
                        {
                            process.WaitForExit(200);
                        }
                        result = process.ExitCode;
                    }
                    // Close releases the Process handle without ending the launched program.
                    process.Close();

                    LogText("End License Launch");
                    LogFlush();
                }
            }
        }
        catch (Exception e)
        {
            LogText("Reminder Launch Failure");
            LogText(e.ToString());
            LogFlush();
        }
        return result;
    }

    /// <summary>
    /// Starts reminderexe when Reminder is "YES", nothing else is running, and at least
    /// ReminderDays days have passed since the stored last day. The stored last day is not updated
    /// here. Reading Reminder happens before the running checks, so a missing value raises an
    /// exception, which is logged. It returns 0 in every case.
    /// </summary>
    public int LaunchReminder()
    {
        int result = 0;
        try
        {
            LogText("Start Reminder Launch");
            RegistryKey settingsKey = GetSettingsKeyForWriting();
            object oa = settingsKey.GetValue("Reminder");
            String ra = oa.ToString();
            if (!BackupRunning() && !ControlCenterRunning() && ra == "YES")
            {
                object ob = settingsKey.GetValue("ReminderDays");
                String rb = ob.ToString();
                int dayscount = System.Convert.ToInt32(rb);
                DateTime today = DateTime.Now;
                object oc = settingsKey.GetValue("ReminderLastDay");
                String rc = oc.ToString();
                int lastday = System.Convert.ToInt32(rc);
                object od = settingsKey.GetValue("ReminderLastMonth");
                String rd = od.ToString();
                int lastmonth = System.Convert.ToInt32(rd);
                object oe = settingsKey.GetValue("ReminderLastYear");
                String re = oe.ToString();
                int lastyear = System.Convert.ToInt32(re);
                // An impossible stored day, month or year makes the DateTime constructor throw,
                // and that exception is logged in the catch.
                DateTime lastDay = new DateTime(lastyear, lastmonth, lastday);
                // Days counts whole days only. lastDay is at midnight and DateTime.Now includes
                // the time of day, so a stored day of yesterday gives 1 whether it is now morning
                // or late evening.
                int days = today.Subtract(lastDay).Days;
                // For example, with ReminderDays at 7 and a stored day 10 days back, days is 10
                // and the reminder starts.
                if (days >= dayscount)
                {
                    String arguments = "";
                    ProcessStartInfo startInfo = new ProcessStartInfo(reminderexe, arguments);
                    startInfo.RedirectStandardOutput = true;
                    // Prevent display of a small black console window
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.UseShellExecute = false;

                    Process.Start(startInfo);

                    LogText("End Reminder Launch");
                    LogFlush();
                }
            }
        }
        catch (Exception e)
        {
            LogText("Reminder Launch Failure");
            LogText(e.ToString());
            LogFlush();
        }
        return result;
    }
    public void ServiceLaunchesOn()
    {
        // Only sets the inherited asleep flag to true; ServiceLaunchesOff sets it back to false.
        asleep = true;
    }
    public void ServiceLaunchesOff()
    {
        asleep = false;
    }

    public override void LogOpen()
    {
        LogAppend(extractlog);
    }
    /// <summary>
    /// Flushes the main log, then overwrites lastlog with text. LogRead below returns that text
    /// once and deletes the file, so each shared message is read only once.
    /// </summary>
    public override void LogShare(String text)
    {
        try
        {
            LogFlush();
            File.WriteAllText(lastlog, text);
        }
        catch
        {
        }
    }
    /// <summary>
    /// Returns an empty string when lastlog is absent or cannot be read.
    /// </summary>
    public override String LogRead()
    {
        String result = "";

        try
        {
            if (File.Exists(lastlog))
            {
                result = File.ReadAllText(lastlog);
                File.Delete(lastlog);
            }
        }
        catch
        {
        }
        return result;
    }
    /// <summary>
    /// The outer null check keeps lock from receiving a null reference. The block writes a
    /// separator line and a timestamped version line, then flushes.
    /// </summary>
    public override void LogVersion()
    {
        try
        {
            if (logger != null)
            {
                lock (logger)
                {
                    if (logger != null)
                    {
                        logger.WriteLine("-----------------------------------------");
                        logger.WriteLine(GetTime() + " BBExtractAccess " + versioncode);
                    }
                }
            }
        }
        catch
        {
        }
        LogFlush();
    }
    public void LogCommand(int command)
    {
        try
        {
            if (logger != null)
            {
                lock (logger)
                {
                    if (logger != null)
                    {
                        logger.WriteLine(GetTime() + " Command: " + command.ToString());
                    }
                }
            }
        }
        catch
        {
        }
    }
    /// <summary>
    /// Prefixes the text, writes it and flushes at once; it returns 0 in every case.
    /// </summary>
    public int LogMessage(string text)
    {
        int error = 0;
        string prefix = "Message: ";
        LogText(prefix + text);
        LogFlush();
        return error;
    }
    /// <summary>
    /// Appends a timestamped line straight to devicelog, bypassing logger; AppendAllText creates
    /// the file if it is missing. Failures are ignored, and it returns 0 in every case.
    /// </summary>
    public int LogDevice(string text)
    {
        int error = 0;
        try
        {
            string content = GetTime() + " " + text + Environment.NewLine;
            System.IO.File.AppendAllText(devicelog, content);
        }
        catch
        {
        }
        return error;
    }


}
    // class for building lists of bakup changes
    [XmlRootAttribute("changedList")]
    public class ChangedList
    {
        /// <summary>
        /// Stores Entry objects. XmlSerializer reaches them only through Entries, which writes each
        /// one as an "entry" element under the "changedList" root.
        /// </summary>
        ArrayList listChanges;

        public ChangedList()
        {
            listChanges = new ArrayList();
        }

        [XmlElement("entry")]
        public Entry[] Entries
        {

            // Returns a new array, so changing it does not alter the list.
            get
            {
                Entry[] entryArray = new Entry[listChanges.Count];
                listChanges.CopyTo(entryArray);
                return entryArray;
            }
            set
            {
                // A null value is ignored; otherwise the list's contents are replaced by the given
                // entries.
                if (value == null) return;
                Entry[] entryArray = (Entry[])value;
                listChanges.Clear();
                foreach (Entry entry in entryArray)
                    listChanges.Add(entry);
            }
        }

        public int GetNumber()
        {
            return listChanges.Count;
        }
        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException; GetExtract depends on this to
        /// return a blank Entry.
        /// </summary>
        public Entry GetEntry(int index)
        {
            return (Entry)listChanges[index];
        }
        /// <summary>
        /// No duplicate check is made; the same entry can be added more than once.
        /// </summary>
        public int AddEntry(Entry entry)
        {
            int error = 0;
            try
            {
                listChanges.Add(entry);
            }
            catch
            {
                error = 1;
            }
            return error;
        }

        /// <summary>
        /// Removes the first element that Equals entry, matched on itemid and path; removing an
        /// absent entry is not an error.
        /// </summary>
        public int RemoveEntry(Entry entry)
        {
            int error = 0;
            try
            {
                listChanges.Remove(entry);
            }
            catch
            {
                error = 1;
            }
            return error;
        }
        /// <summary>
        /// Returns the changecount of the first equal entry, or 0 when none matches.
        /// </summary>
        public int CountEntry(Entry entry)
        {
            int count = 0;
            try
            {
                for (int index = 0; index < listChanges.Count; index++)
                {
                    Entry readEntry = (Entry)listChanges[index];
                    if (readEntry.Equals(entry))
                    {
                        count = readEntry.changecount;
                        break;
                    }
                }
            }
            catch
            {
                count = 0;
            }
            return count;
        }

        /// <summary>
        /// The index-- after RemoveAt keeps the element that shifts into the freed slot from being
        /// skipped. For [A, B] where both match, A is removed, B moves to 0, and the index goes
        /// back to -1 and then to 0, so B is checked.
        /// </summary>
        public void RemoveSetItem(int setNum, int itemNum)
        {
            for (int index = 0; index < listChanges.Count; index++)
            {
                Entry entry = (Entry)listChanges[index];
                if (entry.setnum == setNum && entry.itemnum == itemNum)
                {
                    listChanges.RemoveAt(index);
                    index--;
                }
            }
        }
        /// <summary>
        /// Same removal pattern as RemoveSetItem, and it returns how many entries were removed.
        /// </summary>
        public int RemoveSet(int setNum)
        {
            int count = 0;
            for (int index = 0; index < listChanges.Count; index++)
            {
                Entry entry = (Entry)listChanges[index];
                if (entry.setnum == setNum)
                {
                    listChanges.RemoveAt(index);
                    index--;
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Every element must be an Entry, because ArrayList.Sort calls CompareTo on them.
        /// </summary>
        public void SortEntries()
        {
            listChanges.Sort();
        }
    }
	/// <summary>
	/// One file record, serialized as XML attributes. Identity is itemid plus path, and sort order
	/// is by path.
	/// </summary>
	public class Entry : IComparable
    {
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("path")]
        public string path;
        [XmlAttribute("root")]
        public string root;
        [XmlAttribute("date")]
        public string date;
        [XmlAttribute("time")]
        public string time;
        [XmlAttribute("size")]
        public long size;
        [XmlAttribute("setnum")]
        public int setnum;
        [XmlAttribute("setid")]
        public string setid;
        [XmlAttribute("itemnum")]
        public int itemnum;
        [XmlAttribute("itemid")]
        public string itemid;
        [XmlAttribute("changecount")]
        public int changecount;

        public Entry()
        {
        }
        public Entry(string Name,
                      string Path,
                      string Root,
                      string Date,
                      string Time,
                      long Size,
                      int SetNum,
                      string SetID,
                      int ItemNum,
                      string ItemID,
                      int ChangeCount)
        {
            name = Name;
            path = Path;
            root = Root;
            date = Date;
            time = Time;
            size = Size;
            setnum = SetNum;
            setid = SetID;
            itemnum = ItemNum;
            itemid = ItemID;
            changecount = ChangeCount;
        }
        /// <summary>
        /// Builds an entry from a file on disk. size is in whole kilobytes, so 1500 bytes becomes
        /// 1. date and time are formatted from the last-write stamp. A missing file leaves name,
        /// date and time empty and size at 0. root and itemid are both set to the path, and setid
        /// is the set number as text.
        /// </summary>
        public Entry(string Path, int SetNum, int ItemNum)
        {
            System.IO.FileInfo fileinfo = new System.IO.FileInfo(Path);
            if (fileinfo.Exists)
            {
                name = fileinfo.Name;
                DateTime stamp = fileinfo.LastWriteTime;
                date = stamp.Date.ToString();
                time = stamp.TimeOfDay.ToString();
                size = fileinfo.Length / 1024;
            }
            else
            {
                name = "";
                date = "";
                time = "";
                size = 0;
            }
            path = Path;
            root = Path;
            setnum = SetNum;
            setid = SetNum.ToString();
            itemnum = ItemNum;
            itemid = Path;
            changecount = 1;
        }
        /// <summary>
        /// Two entries are equal when they are of the same exact type and their itemid and path
        /// strings match; the other fields are not compared.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            Entry anEntry = (Entry)obj;
            return (((this.itemid == anEntry.itemid)
                && (this.path == anEntry.path)));
        }
        /// <summary>
        /// A constant hash is always consistent with Equals, since equal entries then always share
        /// a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        /// <summary>
        /// The argument is cast to Entry, so any other type throws InvalidCastException.
        /// String.Compare is culture-sensitive and puts a null path before any non-null path.
        /// </summary>
        public int CompareTo(object obj)
        {
            Entry entry = (Entry)obj;
            return String.Compare(this.path, entry.path);
        }
    }
