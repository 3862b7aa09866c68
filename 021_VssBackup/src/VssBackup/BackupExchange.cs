/*
 * Runs a full VSS backup of the Exchange writer's file-bearing components, then copies their files
 * out of a shadow copy of the system drive into BackupPath. ProcessBackup drives fixed phases
 * (initialize, discover, prepare and snapshot, copy, terminate), each reading state an earlier
 * phase left in the fields: VssBackupComp, ExchangeWriterIndex, SnapshotSetId and SnapshotId.
 * Writer metadata and the backup components document are saved as XML beside the copied files. An
 * exception in any phase aborts the VSS backup, if one was created, and is logged and rethrown.
 */
using Alphaleonis.Win32.Vss;
using System;
using NLog;
using System.IO;
using System.Text;
namespace VssBackup
{
    public class BackupExchange
    {
        private IVssBackupComponents VssBackupComp;
        private IVssImplementation VssImpl;
        private IVssAsync VssAsync;
        private Guid SnapshotSetId;
        private Guid SnapshotId;
        /// <summary>
        /// Position of the Exchange writer in WriterMetadata, set during discovery; a negative
        /// value means no components are added.
        /// </summary>
        private int ExchangeWriterIndex;
        /// <summary>
        /// Destination root; mapped paths starting with a backslash are appended to it by plain
        /// concatenation.
        /// </summary>
        public string BackupPath;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only loads the VSS implementation; no backup session exists until ProcessBackup creates
        /// one.
        /// </summary>
        public BackupExchange(string backupPath)
        {
            BackupPath = backupPath;
            VssImpl = VssUtils.LoadImplementation();
        }

        public void ProcessBackup()
        {
            TraceMessage("Starting Backup");
            try
            {
                // Circular logging is disabled only when Utils reports a server other than
                // Exchange 2003.
                if (!Utils.IsExchangeServer2003())
                {
                    TraceMessage("Disabling Circular logging");
                    CommandExecuter cmdex = new CommandExecuter();
                    cmdex.ExecuteCommand(CommandExecuter.Commands.DisableCircularLogging);
                }

                TraceMessage("BackupInitialization");
                BackupInitialization();

                TraceMessage("BackupDiscoveryPhase");
                BackupDiscoveryPhase();

                TraceMessage("PreBackupTasks");
                PreBackupTasks();

                TraceMessage("ActualBackupOfFiles");
                ActualBackupOfFiles();

                TraceMessage("BackupTermination");
                BackupTermination();
            }
            catch (Exception ex)
            {
                // A failure before BackupInitialization leaves VssBackupComp null, so there is
                // nothing to abort.
                if (VssBackupComp != null)
                    VssBackupComp.AbortBackup();
                TraceException(ex);
                // The exception reaches the caller after logging.
                throw (ex);
            }
            TraceMessage("End Backup");
        }

        private void TraceMessage(string message)
        {
            Utils.TraceMessage(logger, message);
        }

        private void TraceWriterMetadata(string message)
        {
            // Valid only after discovery has set ExchangeWriterIndex to a real writer position.
            Utils.TraceWriterMetadata(logger, VssBackupComp.WriterMetadata[ExchangeWriterIndex], message);
        }

        private void TraceException(Exception e)
        {
            Utils.TraceException(logger, e);
        }

        private void BackupInitialization()
        {
            VssBackupComp = VssImpl.CreateVssBackupComponents();
            VssBackupComp.InitializeForBackup(null);
            // Requests a Full backup type for this session.
            VssBackupComp.SetBackupState(false, false, VssBackupType.Full, false);
            VssAsync = VssBackupComp.GatherWriterMetadata();
            // Metadata must be gathered before WriterMetadata can be read in discovery.
            VssAsync.Wait();
        }

        private void BackupDiscoveryPhase()
        {

            ExchangeWriterIndex = Utils.GetExchangeWriterMetadataIndex(VssBackupComp);

            //we dont need full writer. We only need those components which have file to backup
            if (ExchangeWriterIndex >= 0)
            {
                TraceWriterMetadata("Exchange Writer Components: Before Adding");
                // This first pass only traces every component; nothing is added yet.
                foreach (IVssWMComponent c in VssBackupComp.WriterMetadata[ExchangeWriterIndex].Components)
                    Utils.TraceComponent(logger, c, "");

                TraceWriterMetadata("Exchange Writer Components: Adding Components");
                foreach (IVssWMComponent c in VssBackupComp.WriterMetadata[ExchangeWriterIndex].Components)
                {
                    // Components listing no files are skipped; ActualBackupOfFiles applies the
                    // same filter, so it copies exactly what was added here.
                    if (c.Files.Count > 0)
                    {
                        VssBackupComp.AddComponent(VssBackupComp.WriterMetadata[ExchangeWriterIndex].InstanceId, VssBackupComp.WriterMetadata[ExchangeWriterIndex].WriterId, VssComponentType.File, c.LogicalPath, c.ComponentName);
                        Utils.TraceComponent(logger, c, "");
                    }
                }
            }
            SnapshotSetId = new Guid();
            SnapshotId = new Guid();
            // The set must be started before any volume is added to it.
            SnapshotSetId = VssBackupComp.StartSnapshotSet();
            // Mono has no system folder (""): the system drive is then the root.
            string system = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // For example, a system folder of C:\Windows\system32 yields the root C:\, so only
            // that volume is shadow-copied.
            string drive = Path.GetPathRoot(system != "" ? system : "/");
            logger.Trace("System Drive letter is " + drive);
            // This id is later used to find the snapshot's device path for reading files.
            SnapshotId = VssBackupComp.AddToSnapshotSet(drive);

        }

        private void PreBackupTasks()
        {

            VssAsync = VssBackupComp.PrepareForBackup();
            VssAsync.Wait();

            VssAsync = VssBackupComp.GatherWriterStatus();
            VssAsync.Wait();

            logger.Trace("-------------- GatherWriterStatus ---------------");
            foreach (VssWriterStatusInfo WriterStatus in VssBackupComp.WriterStatus)
            {
                logger.Trace(WriterStatus.Name + " - " + WriterStatus.State + " - " + WriterStatus.Failure);
            }

            // Writer metadata is saved before the snapshot is taken, as DataExchMeta.xml.
            string exportMetadata = VssBackupComp.WriterMetadata[ExchangeWriterIndex].SaveAsXml();
            FileStream fs = System.IO.File.Create(BackupPath + "\\DataExchMeta.xml");
            // GetBytes does not emit the preamble, so no byte-order mark is written even though
            // the encoding is built with true.
            fs.Write(new UTF8Encoding(true).GetBytes(exportMetadata), 0, new UTF8Encoding(true).GetByteCount(exportMetadata));
            fs.Close();

            logger.Trace("-------------- DoSnapshotSet ---------------");
            // Creates the shadow copy that ActualBackupOfFiles later reads from.
            VssAsync = VssBackupComp.DoSnapshotSet();
            VssAsync.Wait();

            VssAsync = VssBackupComp.GatherWriterStatus();
            VssAsync.Wait();
            logger.Trace("-------------- GatherWriterStatus ---------------");
            foreach (VssWriterStatusInfo wsi in VssBackupComp.WriterStatus)
            {
                logger.Trace(wsi.Name + " - " + wsi.State + " - " + wsi.Failure);
            }


        }

        private void ActualBackupOfFiles()
        {
            // SnapshotDeviceObject is the device path prefix onto which live file paths are
            // remapped.
            VssSnapshotProperties p = VssBackupComp.GetSnapshotProperties(SnapshotId);

            bool success = true;
            foreach (IVssWMComponent c in VssBackupComp.WriterMetadata[ExchangeWriterIndex].Components)
            {
                if (c.Files.Count > 0)
                {
                    foreach (VssWMFileDescription f in c.Files)
                    {
                        // Using &= keeps copying after a failure, so every file is attempted while
                        // any single false still makes the whole result false.
                        success &= CopyFileToBackupFolder(f.Path, f.FileSpecification, p.SnapshotDeviceObject);
                    }
                }
            }
            // Throwing here skips BackupComplete, and ProcessBackup then aborts the backup.
            if (!success)
                throw new IOException("Not every Exchange file was copied to " + BackupPath);

            // Signals the writers that the backup finished; it is reached only after every copy
            // succeeded.
            VssAsync = VssBackupComp.BackupComplete();
            VssAsync.Wait();

            VssAsync = VssBackupComp.GatherWriterStatus();
            VssAsync.Wait();

            logger.Trace("-------------- GatherWriterStatus ---------------");
            foreach (VssWriterStatusInfo wsi in VssBackupComp.WriterStatus)
            {
                logger.Trace(wsi.Name + " - " + wsi.State + " - " + wsi.Failure);
            }

            // The backup components document is saved after completion, as Data.xml.
            string backupDocumentXml = VssBackupComp.SaveAsXml();
            FileStream fs = System.IO.File.Create(BackupPath + "\\Data.xml");
            fs.Write(new UTF8Encoding(true).GetBytes(backupDocumentXml), 0, new UTF8Encoding(true).GetByteCount(backupDocumentXml));
            fs.Close();
        }

        private void BackupTermination()
        {

            // Removes the shadow copy, then releases gathered metadata and status before disposing
            // the components object.
            VssBackupComp.DeleteSnapshotSet(SnapshotSetId, true);
            VssBackupComp.FreeWriterMetadata();
            VssBackupComp.FreeWriterStatus();
            VssBackupComp.Dispose();

        }
        /// <summary>
        /// Copies one file, or every match of a wildcard specification, from the shadow device into
        /// BackupPath, keeping the directory path minus its drive prefix; returns false on the
        /// first copy that fails, otherwise true.
        /// </summary>
        private bool CopyFileToBackupFolder(string LocalPath, string filename, string ShadowCopyPath)
        {
            //completing paths with \ as last char
            if (LocalPath.Substring(LocalPath.Length - 1) != @"\")
                LocalPath = LocalPath + @"\";

            // Both paths get a trailing backslash so file names can be appended directly.
            if (ShadowCopyPath.Substring(ShadowCopyPath.Length - 1) != @"\")
                ShadowCopyPath = ShadowCopyPath + @"\";

            //flattening path. Any path provided will be appended to this path.
            string targetPath = BackupPath;

            //If filename does not have * then extract filename, copy the file to destination folder
            //If filename has * then this is a directory. Copy all files to destination folder
            if (!filename.Contains("*"))
            {
                //shadow path will be ShadowCopyPath\<localpath-c:\>\filename
                logger.Trace("-----");
                logger.Trace("----- Copy FILE: " + filename);
                logger.Trace("-----");
                // Substring(2) drops the drive letter and colon, so the path under the drive is
                // rebuilt beneath the shadow device path.
                String source = ShadowCopyPath + LocalPath.Substring(2) + filename;

                //Creatre directory if does not exist
                System.IO.Directory.CreateDirectory(targetPath + LocalPath.Substring(2));
                // Example: BackupPath D:\bk, LocalPath C:\Exch\DB\ and filename priv1.edb give
                // destination D:\bk\Exch\DB\priv1.edb.
                string dest = System.IO.Path.Combine(targetPath + LocalPath.Substring(2), filename);

                try
                {
                    logger.Trace("----- File " + source + " copy to " + dest);
                    // A false return becomes an IOException, so both failure routes are logged and
                    // return false.
                    if (!Win32.CopyFile(source, dest, false))
                        throw new IOException("Cannot copy " + source + " to " + dest);
                    logger.Trace("----- Sucess");
                }
                catch (Exception ex)
                {
                    logger.Debug("--E-- " + ex.Message);
                    return false;
                }
            }
            else
            {
                logger.Trace("-----");
                logger.Trace("----- Copy DIR: " + LocalPath);
                logger.Trace("----- FILENAME: " + filename);
                logger.Trace("----- With ShadowCopyPath: " + ShadowCopyPath);
                logger.Trace("-----");

                // Matches are listed on the live volume, not the snapshot; each result is then
                // remapped to the shadow device for the actual read.
                string[] files = System.IO.Directory.GetFiles(LocalPath, filename);

                foreach (string fetch in files)
                {
                    // fetch is a full path such as C:\Exch\DB\E00.log, so removing its first two
                    // characters yields the path under the drive.
                    String source = ShadowCopyPath + fetch.Substring(2);
                    string fileName = Utils.GetFileName(fetch);
                    //Creatre directory if does not exist
                    System.IO.Directory.CreateDirectory(targetPath + LocalPath.Substring(2));
                    string dest = System.IO.Path.Combine(targetPath + LocalPath.Substring(2), fileName);

                    try
                    {
                        logger.Trace("--*-- File " + source + " copy to " + dest);
                        if (!Win32.CopyFile(source, dest, false))
                            throw new IOException("Cannot copy " + source + " to " + dest);
                        logger.Trace("--*-- Sucess");
                    }
                    catch (Exception ex)
                    {
                        logger.Debug("--E-- " + ex.Message);
                        // The first failed copy stops the remaining matches in this directory from
                        // being copied.
                        return false;
                    }
                }
            }

            // Reached when the single file copied, or every wildcard match copied, including when
            // no file matched.
            return true;
        }
    }
}
