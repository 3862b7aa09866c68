/*
 * Records which files an install will write so they can be undone later. AddFile must be called
 * for each destination before it is written, because whether the file exists at that moment
 * decides how it is tracked. Files already present are copied at once into this processor's
 * temporary archive folder, and absent ones are listed as new. ExecuteRollbackProcedure restores
 * the archived files, then deletes the new ones, logging counts for each step. CleanupWorkingPath
 * removes the archive folder, so it belongs after any rollback, which would otherwise find no
 * archive copies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MeltaZo.DalnoNo.General;
using IO_FileSystem = System.IO.File;
using Path = System.IO.Path;

namespace MeltaZo.DalnoNo
{
    class RollbackProcessor
    {
        // === MEMBER VARIABLES ===========================================
        private List<ExistingRollbackFileSpec> _existingRollbackFiles;
        private List<FileInfo> _newInstalledFiles;

        private DirectoryInfo _workingArchivePath;

        // === CONSTRUCTORS ================================================
        public RollbackProcessor()
        {
            _existingRollbackFiles = new List<ExistingRollbackFileSpec>();
            _newInstalledFiles = new List<FileInfo>();

            _workingArchivePath = FileUtilities.CreateRandomTemporaryFolder("archive", true);
        }

        // === METHODS =====================================================
        public void AddFile(string destFile)
        {
            // Adding the same existing path twice makes a second spec that recopies the file's
            // current content over the same archive file.
            if (IO_FileSystem.Exists(destFile))
            {
                _existingRollbackFiles.Add(new ExistingRollbackFileSpec(destFile, _workingArchivePath.FullName, true));
            }
            else
            {
                _newInstalledFiles.Add(new FileInfo(destFile));
            }
        }

        public void ExecuteRollbackProcedure()
        {
            int rolledBackCount = 0;
            int notRolledBackCount = 0;

            foreach (ExistingRollbackFileSpec spec in _existingRollbackFiles)
            {
                // Each restore is caught on its own, so one failing file is logged and counted
                // without stopping the rest or the deletion of new files.
                try
                {
                    Logger.Info("Rolling back file {0} to {1}", spec.ArchiveFile, spec.OriginalFile);
                    spec.Rollback();
                    rolledBackCount++;
                }
                catch (Exception e)
                {
                    Logger.Info("Unable to rollback file " + spec.OriginalFile);
                    Logger.Error(e);
                    notRolledBackCount++;
                }
            }

            Logger.Info(rolledBackCount + " files successfully rolled back");
            Logger.Info(notRolledBackCount + " files unsuccessfully rolled back");


            int deletedCount = 0;
            int notDeletedCount = 0;
            foreach (FileInfo info in _newInstalledFiles)
            {
                // SafeDeleteFile's boolean result alone decides which count a file goes into.
                if (FileUtilities.SafeDeleteFile(info.FullName))
                {
                    Logger.Info("Removing File {0}", info.FullName);
                    deletedCount++;
                }
                else
                {
                    Logger.Info("Unable to delete new file {0}", info.FullName);
                    notDeletedCount++;
                }
            }

            Logger.Info(deletedCount + " files successfully deleted");
            Logger.Info(notDeletedCount + " files unsuccessfully deleted");
        }

        public void CleanupWorkingPath()
        {
            FileUtilities.SafeDeleteDirectory(_workingArchivePath.FullName);
        }
    }
}
