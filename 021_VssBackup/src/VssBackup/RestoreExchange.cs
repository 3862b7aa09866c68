/*
 * Restores Exchange databases from a backup folder through a fixed sequence of steps run by
 * ProcessRestore. InitRestore reads writer metadata stored as DataExchMeta.xml in the backup
 * folder, and both CheckDatabaseNames and GetFilesForRestore read that metadata.
 * GetFilesForRestore fills restoreFileList, which MoveCurrentDatabase, CopyBackupFiles and
 * DatabaseMoveBack all walk. Current files are copied aside into a Database folder under the temp
 * path before the backup copies overwrite them. The DataBaseMoved flag tells the failure path
 * whether there is anything to copy back.
 */
using System;
using System.Collections.Generic;
using Alphaleonis.Win32.Vss;
using System.IO;
using System.ServiceProcess;
using System.Collections;
using System.Management.Automation;
using NLog;


namespace VssBackup
{
    public class RestoreExchange
    {
        /// <summary>
        /// Full original paths built from the metadata; null until GetFilesForRestore runs, so
        /// every step that walks it must come after that call.
        /// </summary>
        private IList<string> restoreFileList;

        public string BackupPath;
        public string TmpDirName;
        /// <summary>
        /// Set only after every current file has been copied aside, and cleared by
        /// DatabaseMoveBack. A failure part-way through MoveCurrentDatabase leaves it false, so
        /// nothing is copied back.
        /// </summary>
        private bool DataBaseMoved;

        private IVssBackupComponents VssBackupComp;
        private IVssImplementation VssImpl;
        private IVssExamineWriterMetadata VssExWriteMetaData;
        private IVssAsync VssAsync;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private CommandExecuter commander;

        public RestoreExchange(string backupPath)
        {
            BackupPath = backupPath;

            commander = new CommandExecuter();

            VssImpl = VssUtils.LoadImplementation();         
        }

        private void Trace(string message)
        {
            logger.Trace(message);
        }

        private void TraceException(Exception e)
        {
            VssBackup.Utils.TraceException(logger, e);
        }

        private void TraceMessage(string message)
        {
            VssBackup.Utils.TraceMessage(logger, message);
        }

        /// <summary>
        /// The order matters: the metadata must be loaded before names are checked and files
        /// listed, the list must exist before files are set aside, and databases are dismounted
        /// before any file is overwritten. On any failure the set-aside files are copied back and
        /// the exception is rethrown. The catch does not remount the databases or re-enable
        /// circular logging.
        /// </summary>
        public void ProcessRestore()
        {
            TraceMessage("Starting Restore");

            try
            {                
                TraceMessage("Disabling Circular logging");

                commander.ExecuteCommand(CommandExecuter.Commands.DisableCircularLogging);
                Trace(commander.ResultToString());

                TraceMessage("Dismount Databases");

                commander.ExecuteCommand(CommandExecuter.Commands.DismountDatabases);
                Trace(commander.ResultToString());

                TraceMessage("Configure the databases so that the restore can overwrite them (optional).");

                commander.ExecuteCommand(CommandExecuter.Commands.AllowRestoreOverwrite);
                Trace(commander.ResultToString());

                TraceMessage("Determine the database and log file locations of the files that you are restoring (optional).");

                InitRestore();

                TraceMessage("Make sure that the mailbox and public folder store names in Exchange System Manager match your backup media.");

                CheckDatabaseNames();

                TraceMessage("Make sure that the Microsoft Exchange Information Store service (MSExchangeIS) is running.");

                CheckMSExchangeIS();

                TraceMessage("Select the backup files that you want to restore from your backup media. And copy them.");

                GetFilesForRestore();

                TraceMessage("Move the current database files to another location (optional).");

                MoveCurrentDatabase();

                TraceMessage("Copy backup files");
                CopyBackupFiles();

                TraceMessage("Mount the databases (stores).");

                commander.ExecuteCommand(CommandExecuter.Commands.MountDatabases);
                Trace(commander.ResultToString());

                TraceMessage("Cleaning temp backup files.");

                CleaningTempBackup();

            }
            catch (Exception ex)
            {
                TraceMessage("Moving Database Back");
                DatabaseMoveBack();

                TraceException(ex);

                throw ex;
            }

            TraceMessage("End Restore");
        }


        private void InitRestore()
        {
            VssBackupComp = VssImpl.CreateVssBackupComponents();

            Trace("Reading file: " + BackupPath + @"\DataExchMeta.xml");           

            // The XML is read whole and trimmed before parsing. A missing file throws here, which
            // sends ProcessRestore to its rollback while DataBaseMoved is still false.
            StreamReader reader = new StreamReader(BackupPath + @"\DataExchMeta.xml");
            string xmlDataExMeta = reader.ReadToEnd();
            reader.Close();
            xmlDataExMeta = xmlDataExMeta.Trim();

            VssExWriteMetaData = VssImpl.CreateVssExamineWriterMetadata(xmlDataExMeta);    

            Trace("xmlDataExMeta = " + xmlDataExMeta);
        }

        /// <summary>
        /// Every database the shell lists must have a matching file in the metadata, or the restore
        /// stops before any database file is copied. The method returns true or throws; it never
        /// returns false.
        /// </summary>
        private bool CheckDatabaseNames()
        {
            commander.ExecuteCommand(CommandExecuter.Commands.DatabaseNames);

            if (commander.results != null && commander.results.Count > 0)
            {
                foreach (PSObject result in commander.results)
                {
                    string sr_dbName = result.Members["Name"].Value.ToString().Trim();
                    string sr_dbStorageGroup = result.Members["StorageGroupName"].Value.ToString().Trim();

                    bool isValidDb = CheckDatabaseName(sr_dbName, sr_dbStorageGroup);

                    Trace("DB: " + sr_dbStorageGroup + @"\" + sr_dbName + " Validation is " + isValidDb);

                    if (!isValidDb)
                    {
                        throw (new Exception("Database " + sr_dbStorageGroup + @"\" + sr_dbName + "is not found in backup folder."));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Matches by substring of the file specification, e.g. database 'mail' matches
        /// 'mail_2.edb'.
        /// </summary>
        private bool CheckDatabaseName(string dbName, string dbStorageGroup)
        {
            foreach (IVssWMComponent component in VssExWriteMetaData.Components)
            {
                Trace("Component Group: " + component.Caption);
                Trace("Component Group: " + component.LogicalPath);

                foreach (VssWMFileDescription file in component.Files)
                {
                    Trace("File: " + file.FileSpecification);
                    Trace("File Path: " + file.Path);

                    if (file.FileSpecification.Contains(dbName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void GetFilesForRestore()
        {
            Trace("Getting files to restore");

            restoreFileList = new List<string>();

            foreach (IVssWMComponent component in VssExWriteMetaData.Components)
            {
                foreach (VssWMFileDescription file in component.Files)
                {
                    // Path.Combine joins the metadata folder and file specification, e.g.
                    // 'C:\Exch\SG1' and 'mail_2.edb' give 'C:\Exch\SG1\mail_2.edb'. A
                    // specification containing '*' stays a pattern for FileOperation to expand.
                    string restoreFile = Path.Combine(file.Path, file.FileSpecification);

                    restoreFileList.Add(restoreFile);

                    Trace("Original File: " + restoreFile);
                }
            }

            Trace("Total " + restoreFileList.Count + " files is selected");
        }

        /// <summary>
        /// Leaves a running service alone. Otherwise it tries to stop the service, then starts it
        /// and blocks until it reports Running, with no timeout on either wait.
        /// </summary>
        private void CheckMSExchangeIS()
        {
            ServiceController sc = new ServiceController("MSExchangeIS");

            if (sc.Status != ServiceControllerStatus.Running)
            {
                try
                {
                    Trace("Stopping service: " + sc.ServiceName);
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                }
                catch (Exception)
                {
                    Trace("Can't stop - closing service: " + sc.ServiceName);
                    sc.Close();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                }

                Trace("Starting service: " + sc.ServiceName);
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running);
            }

            Trace("Service " + sc.ServiceName + " is " + sc.Status);
        }

        private void CopyBackupFiles()
        {
            foreach (string origFilepath in restoreFileList)
            {
                // from C:\Program Files\Microsoft\Exchange Server\Mailbox\First Storage Group\mail_2.edb
                // to C:\BackupDir\Program Files\Microsoft\Exchange Server\Mailbox\First Storage Group\mail_2.edb

                string backupFilepath = Utils.CreateBackupFilePathFromOriginal(BackupPath, origFilepath);

                Trace("Copy backup file from: " + backupFilepath + " to " + origFilepath);

                // CopyFiles returns true when any copy failed, so true here aborts the restore and
                // triggers the rollback.
                if (CopyFiles(backupFilepath, origFilepath))
                {
                    throw (new Exception("Failed to copy backup file " + backupFilepath + " to " + origFilepath));
                }
            }
        }

        private void MoveCurrentDatabase()
        {
            // The fixed 'Database' folder is emptied first so that files left from an earlier run
            // are not mixed in.
            TmpDirName = Path.Combine(Path.GetTempPath(), "Database");


            if (Directory.Exists(TmpDirName))
            {
                Directory.Delete(TmpDirName, true);
            }

            Directory.CreateDirectory(TmpDirName);

            Trace("Database moved " + DataBaseMoved);

            Trace("Moving database files to directory: " + TmpDirName);
            foreach (string origFilepath in restoreFileList)
            {
                // Substring(3) drops the drive root, so 'C:\Exch\SG1\mail_2.edb' becomes
                // '<temp>\Database\Exch\SG1\mail_2.edb', keeping the folder layout under the temp
                // folder.
                string tempFile = Path.Combine(TmpDirName, origFilepath.Substring(3));

                Trace("Moving file");
                Trace("Original file: " + origFilepath);
                Trace("Destenation file: " + tempFile);

                // Files are copied, not moved. A failed copy aborts only for a pattern or for a
                // file that exists, so a missing original file is skipped.
                if (CopyFiles(origFilepath, tempFile) && (origFilepath.Contains("*") || File.Exists(origFilepath)))
                {
                    throw (new Exception("Failed to copy current database file " + origFilepath + " to " + tempFile));
                }
            }

            DataBaseMoved = true;
            Trace("Database moved " + DataBaseMoved);
        }

        private void DatabaseMoveBack()
        {
            Trace("Database moved " + DataBaseMoved);
                        
            if (!DataBaseMoved)
                return;

            // Recomputes the temp folder the same way MoveCurrentDatabase does, and each file maps
            // back through the same Substring(3) rule.
            TmpDirName = Path.Combine(Path.GetTempPath(), "Database");

            if (Directory.Exists(TmpDirName))
            {
                foreach (string origFilepath in restoreFileList)
                {
                    string tempFile = Path.Combine(TmpDirName, origFilepath.Substring(3));

                    Trace("Moving file");
                    Trace("From temp file: " + tempFile);
                    Trace("To original location: " + origFilepath);

                    // The result is not checked, so a failed copy-back does not stop the remaining
                    // files; ProcessRestore rethrows the original failure afterwards.
                    CopyFiles(tempFile, origFilepath);
                }
            }

            DataBaseMoved = false;

            Trace("Database moved " + DataBaseMoved);
        }

        /// <summary>
        /// Deletes the set-aside copies only at the end of a successful restore; the failure path
        /// keeps them.
        /// </summary>
        private void CleaningTempBackup()
        {
            if (TmpDirName != null && TmpDirName != "" && Directory.Exists(TmpDirName))
            {
                Directory.Delete(TmpDirName, true);
            }
        }

        private bool CopyFiles(string FromPath, string ToPath)
        {
            return FileOperation(FromPath, ToPath, false);
        }

        private bool MoveFiles(string FromPath, string ToPath)
        {
            return FileOperation(FromPath, ToPath, true);
        }

        /// <summary>
        /// Returns true if any single copy or move failed, false otherwise. A source containing '*'
        /// is expanded in its own folder, and the target's last segment is dropped. For example,
        /// copying 'D:\Bk\Exch\E00*.log' to 'C:\Exch\E00*.log' places each match in 'C:\Exch'. A
        /// plain source goes to the exact target after its parent folder is created. A pattern with
        /// no matches returns false.
        /// </summary>
        private bool FileOperation(string FromPath, string ToPath, bool Move)
        {
            bool retVal = false;

            if (FromPath.Contains("*"))
            {
                string[] files = Directory.GetFiles(Path.GetDirectoryName(FromPath),
                                                        Path.GetFileName(FromPath));

                ToPath = GetAndCreateDir(ToPath);

                foreach (string fullFile in files)
                {
                    string toFile = Path.Combine(ToPath, Path.GetFileName(fullFile));

                    if (Move)
                        retVal |= MoveFile(fullFile, toFile);
                    else
                        retVal |= CopyFile(fullFile, toFile);
                }
            }
            else
            {
                GetAndCreateDir(ToPath);

                if (Move)
                    retVal |= MoveFile(FromPath, ToPath);
                else
                    retVal |= CopyFile(FromPath, ToPath);
            }

            return retVal;
        }

        /// <summary>
        /// Cuts ToPath at its last separator and makes sure that folder exists, e.g.
        /// 'C:\Exch\mail.edb' gives 'C:\Exch'. A path with no separator is used whole as the
        /// folder.
        /// </summary>
        private string GetAndCreateDir(string ToPath)
        {
            for (int i = ToPath.Length - 1; i >= 0; i--)
            {
                if (ToPath[i] == Path.DirectorySeparatorChar)
                {
                    ToPath = ToPath.Remove(i);
                    break;
                }
            }

            if (!Directory.Exists(ToPath))
            {
                Directory.CreateDirectory(ToPath);
            }

            return ToPath;
        }

        /// <summary>
        /// Overwrites an existing target and returns true on failure; the exception is logged at
        /// trace level and not rethrown.
        /// </summary>
        private bool CopyFile(string From, string To)
        {
            bool retVal = false;
            Trace("Copy file: ");
            Trace("From dir: " + From);
            Trace("To dir: " + To);

            try
            {
                File.Copy(From, To, true);

                Trace("Successful");
            }
            catch (Exception ex)
            {
                Trace("---E---Failed to copy: " + ex.Message);
                retVal = true;
            }

            return retVal;
        }

        private bool MoveFile(string From, string To)
        {
            bool retVal = false;
            Trace("moving file: ");
            Trace("From dir: " + From);
            Trace("To dir: " + To);

            try
            {
                // An existing target is deleted first because File.Move fails when the destination
                // exists. As with CopyFile, true means failure.
                if (File.Exists(To))
                {
                    File.Delete(To);
                }

                File.Move(From, To);

                Trace("Successful");
            }
            catch (Exception ex)
            {
                Trace("---E---Failed to move file: " + ex.Message);
                retVal = true;
            }

            return retVal;
        }
    }
}
