/*
 * Keeps one pre-existing file's content restorable by copying it into an archive folder and later
 * copying it back over the original. Each instance moves one way through NotProcessed, Archived
 * and RolledBack. Each method checks the state first, so Archive must come before Rollback and
 * each succeeds at most once per instance. A failed check or missing file throws before any state
 * change.
 */
using System.IO;
using MeltaZo.DalnoNo.General;

namespace MeltaZo.DalnoNo
{
    class ExistingRollbackFileSpec
    {
        public enum RollbackState : short
        {
            NotProcessed,
            Archived,
            RolledBack
        };

        // === MEMBER VARIABLES ===========================================
        private string _originalFile;
        private string _archiveFile;
        private RollbackState _state;


        // === PROPERTIES =================================================
        public string OriginalFile
        {
            get { return _originalFile; }
        }

        public string ArchiveFile
        {
            get { return _archiveFile; }
        }

        public RollbackState State
        {
            get { return _state; }
        }

        // === CONSTRUCTORS ================================================
        public ExistingRollbackFileSpec(string originalFile, string archivePath, bool archive)
        {
            _originalFile = originalFile;
            // The archive path keeps only the original's file name; for example, original
            // C:\app\a.dll with archive path T gives T\a.dll.archive.
            string archiveName = Path.GetFileName(_originalFile) + ".archive";
            _archiveFile = Path.Combine(archivePath, archiveName);
            _state = RollbackState.NotProcessed;

            // With archive set, the copy is made at once, so any exception from Archive leaves the
            // constructor and no instance is returned.
            if (archive)
            {
                Archive();
            }
        }

        // === METHODS =====================================================
        public void Archive()
        {
            if (_state == RollbackState.Archived)
            {
                throw new DalnoNoException("File " + _originalFile + " has already been archived.");
            }
            else if (_state == RollbackState.RolledBack)
            {
                throw new DalnoNoException("File " + _originalFile + " has already been archived and rolled back.");
            }

            if (!File.Exists(_originalFile))
            {
                throw new FileNotFoundException("Cannot find original file to archive", _originalFile);
            }

            // File.Copy without an overwrite flag throws when the destination exists, so any
            // earlier archive at this path is cleared first.
            FileUtilities.SafeDeleteFile(_archiveFile);
            File.Copy(_originalFile, _archiveFile);

            // The state is set only after the copy succeeds, so a failed copy leaves the previous
            // state in place.
            _state = RollbackState.Archived;
        }

        public void Rollback()
        {
            if (_state == RollbackState.NotProcessed)
            {
                throw new DalnoNoException("File " + _originalFile + " has not been archived yet.");
            }
            else if (_state == RollbackState.RolledBack)
            {
                throw new DalnoNoException("File " + _originalFile + " has already been archived and rolled back.");
            }

            if (!File.Exists(_archiveFile))
            {
                throw new FileNotFoundException("Cannot find archive file for rollback", _archiveFile);
            }

            // Cleared first for the same reason as in Archive, since this File.Copy call also does
            // not overwrite.
            FileUtilities.SafeDeleteFile(_originalFile);
            File.Copy(_archiveFile, _originalFile);

            _state = RollbackState.RolledBack;
        }
    }
}
