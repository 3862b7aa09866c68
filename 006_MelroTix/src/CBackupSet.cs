using System;
using System.Collections.Generic;
using GalmeNia;

namespace MelroTix
{
    /*
     * One backup set: its name and ID, its type flags and options, its schedule, its exclusions
     * and its items (a source path and the path it is backed up to, each with the local and
     * database IDs of the client log). CBackup keeps the sets and reads and writes them under the
     * registry keys "Set N".
     */
    public class CBackupSet
    {
        public CSetSchedule pSchedule;
        public CExclusion pExcludeList;

        public string pszLocalID;
        public string pszDatabaseID;
        public string pszOptsLocalID;
        public string pszOptsDatabaseID;

        private List<buItem> alItemList;

        private string szName;
        private string szBackupSetID;

        private bool bRemoved;
        private bool bSystemBackup;
        private bool bVersioned;
        private bool bSynchronize;
        private bool bBackground;
        private bool bScheduled;

        private int nEnableSet;
        private int nVerify;
        private int nUnattended;
        private int nShutdown;
        private int nCompressed;
        private int nEncryption;
        private int nCompressionLevel;
        private int nCompressionType;
        private int nVersionNumber;
        private int nVersionLimit;
        private int nOptions;
        private int nType;
        private int nScanned;
        private int nBackups;

        private uint nFiles;
        private ulong n64CompressedSize;
        private ulong n64UncompressedSize;

        public CBackupSet()
        {
            pSchedule = new CSetSchedule();
            pExcludeList = new CExclusion();
            alItemList = new List<buItem>();
        }

        // Makes this set a copy of pSet: its values, schedule, exclusions and items. The copies
        // are new objects, so later changes to one set do not reach the other.
        public void CreateDuplicateSet(CBackupSet pSet)
        {
            szName = pSet.szName;
            szBackupSetID = pSet.szBackupSetID;
            pszLocalID = pSet.pszLocalID;
            pszDatabaseID = pSet.pszDatabaseID;
            pszOptsLocalID = pSet.pszOptsLocalID;
            pszOptsDatabaseID = pSet.pszOptsDatabaseID;

            bRemoved = pSet.bRemoved;
            bSystemBackup = pSet.bSystemBackup;
            bVersioned = pSet.bVersioned;
            bSynchronize = pSet.bSynchronize;
            bBackground = pSet.bBackground;
            bScheduled = pSet.bScheduled;

            nEnableSet = pSet.nEnableSet;
            nVerify = pSet.nVerify;
            nUnattended = pSet.nUnattended;
            nShutdown = pSet.nShutdown;
            nCompressed = pSet.nCompressed;
            nEncryption = pSet.nEncryption;
            nCompressionLevel = pSet.nCompressionLevel;
            nCompressionType = pSet.nCompressionType;
            nVersionNumber = pSet.nVersionNumber;
            nVersionLimit = pSet.nVersionLimit;
            nOptions = pSet.nOptions;
            nType = pSet.nType;
            nScanned = pSet.nScanned;
            nBackups = pSet.nBackups;
            nFiles = pSet.nFiles;
            n64CompressedSize = pSet.n64CompressedSize;
            n64UncompressedSize = pSet.n64UncompressedSize;

            CSetSchedule pFrom = pSet.pSchedule;
            pSchedule = new CSetSchedule();
            pSchedule.Type = pFrom.Type;
            pSchedule.Year = pFrom.Year;
            pSchedule.Month = pFrom.Month;
            pSchedule.Day = pFrom.Day;
            pSchedule.Hour = pFrom.Hour;
            pSchedule.Minute = pFrom.Minute;
            pSchedule.DayOfWeek = pFrom.DayOfWeek;
            pSchedule.DayOfMonth = pFrom.DayOfMonth;
            pSchedule.LastBackupYear = pFrom.LastBackupYear;
            pSchedule.LastBackupMonth = pFrom.LastBackupMonth;
            pSchedule.LastBackupDay = pFrom.LastBackupDay;
            pSchedule.LastBackupHour = pFrom.LastBackupHour;
            pSchedule.LastBackupMinute = pFrom.LastBackupMinute;
            pSchedule.LastBackupDayOfWeek = pFrom.LastBackupDayOfWeek;
            pSchedule.LocalID = pFrom.LocalID;
            pSchedule.DatabaseID = pFrom.DatabaseID;
            pSchedule.LastBackupDatabaseID = pFrom.LastBackupDatabaseID;

            CExclusion pExFrom = pSet.pExcludeList;
            pExcludeList = new CExclusion();
            for (int n = 0; n < pExFrom.ExclusionCount; n++)
            {
                pExcludeList.AddExclusion(pExFrom.get_ExcludePath(n));
                pExcludeList.set_ExclusionLocalID(n, pExFrom.get_ExclusionLocalID(n));
                pExcludeList[n] = pExFrom[n];
            }
            System.Collections.IEnumerator keys = pExFrom.GetMappedDestinations();
            while (keys.MoveNext())
            {
                string destination = (string)keys.Current;
                System.Collections.IEnumerator exclusions = pExFrom.GetMappedExclusions(destination);
                while (exclusions.MoveNext())
                    pExcludeList.AddTabMapping(destination, (string)exclusions.Current);
            }

            alItemList = new List<buItem>();
            foreach (buItem from in pSet.alItemList)
            {
                buItem stItem = new buItem();
                stItem.pszSourcePath = from.pszSourcePath;
                stItem.pszBackupPath = from.pszBackupPath;
                stItem.pszLocalID = from.pszLocalID;
                stItem.pszDatabaseID = from.pszDatabaseID;
                alItemList.Add(stItem);
            }
        }

        // ITEMS

        public void AddBackupItem(string pszSourcePath, string pszBackupPath)
        {
            buItem stItem = new buItem();

            stItem.pszSourcePath = pszSourcePath;
            stItem.pszBackupPath = pszBackupPath;

            alItemList.Add(stItem);
        }

        public void RemoveBackupItem(int nItemIndex)
        {
            alItemList.RemoveAt(nItemIndex);
        }

        public void ClearBackupItems()
        {
            alItemList.Clear();
        }

        public int BackupItemCount
        {
            get
            {
                return alItemList.Count;
            }
        }

        public string get_SourcePath(int nItem)
        {
            string szPath = null;

            if (nItem < alItemList.Count)
            {
                szPath = alItemList[nItem].pszSourcePath;
            }

            return szPath;
        }

        public string get_BackupPath(int nItem)
        {
            string szPath = null;

            if (nItem < alItemList.Count)
            {
                szPath = alItemList[nItem].pszBackupPath;
            }

            return szPath;
        }

        public void set_BackupPath(int nItem, string sz)
        {
            if (nItem < alItemList.Count)
            {
                alItemList[nItem].pszBackupPath = sz;
            }
        }

        public string get_ItemLocalID(int nItem)
        {
            string szILID = null;

            if (nItem < alItemList.Count)
            {
                szILID = alItemList[nItem].pszLocalID;
            }

            return szILID;
        }

        public void set_ItemLocalID(int nItem, string sz)
        {
            if (nItem < alItemList.Count)
            {
                alItemList[nItem].pszLocalID = sz;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("ItemDatabaseID")]
        public string this[int nItem] // Database ID
        {
            get
            {
                string szIDID = null;

                if (nItem < alItemList.Count)
                {
                    szIDID = alItemList[nItem].pszDatabaseID;
                }

                return szIDID;
            }
            set
            {
                if (nItem < alItemList.Count)
                {
                    alItemList[nItem].pszDatabaseID = value;
                }
            }
        }

        // The index of the exclusion whose path is pszPath (case is ignored, as Windows paths
        // ignore it), or -1 when the set does not exclude it.
        public int HasExcludeItem(string pszPath)
        {
            for (int n = 0; n < pExcludeList.ExclusionCount; n++)
            {
                if (String.Compare(pExcludeList.get_ExcludePath(n), pszPath, true) == 0)
                {
                    return n;
                }
            }

            return -1;
        }

        // TEXT

        // The kind of set, in the order the backup list gives it precedence: system,
        // synchronized, background, versioned, else standard.
        public string GetBackupSetTypeString()
        {
            ResourceLoader loader = ResourceLoader.GetInstance();

            if (bSystemBackup)
                return loader.LoadString("MISC0019");
            if (bSynchronize)
                return loader.LoadString("MISC0017");
            if (bBackground)
                return loader.LoadString("MISC0018");
            if (bVersioned)
                return loader.LoadString("MISC0016");
            return loader.LoadString("MISC0015");
        }

        // The options of the set joined by ", " (encrypted or compressed, verify, unattended,
        // shut down), led by the kind of set when bWithType is true; "None" when there is
        // nothing to show.
        public string GetOptionsString(bool bWithType)
        {
            ResourceLoader loader = ResourceLoader.GetInstance();
            List<string> options = new List<string>();

            if (bWithType)
                options.Add(GetBackupSetTypeString());
            if (nEncryption != 0)
                options.Add(loader.LoadString("MISC0021"));
            else if (nCompressed != 0)
                options.Add(loader.LoadString("MISC0020"));
            if (nVerify != 0)
                options.Add(loader.LoadString("MISC0022"));
            if (nUnattended != 0)
                options.Add(loader.LoadString("MISC0023"));
            if (nShutdown != 0)
                options.Add(loader.LoadString("MISC0024"));

            if (options.Count == 0)
                return loader.LoadString("MISC0025");
            return String.Join(", ", options.ToArray());
        }

        // PROPERTIES

        public string Name
        {
            get { return szName; }
            set { szName = value; }
        }
        public string BackupSetID
        {
            get { return szBackupSetID; }
            set { szBackupSetID = value; }
        }
        public bool Removed
        {
            get { return bRemoved; }
            set { bRemoved = value; }
        }
        public bool SystemBackup
        {
            get { return bSystemBackup; }
            set { bSystemBackup = value; }
        }
        public bool Versioned
        {
            get { return bVersioned; }
            set { bVersioned = value; }
        }
        public bool Synchronize
        {
            get { return bSynchronize; }
            set { bSynchronize = value; }
        }
        public bool Background
        {
            get { return bBackground; }
            set { bBackground = value; }
        }
        public bool Scheduled
        {
            get { return bScheduled; }
            set { bScheduled = value; }
        }
        public int EnableSet
        {
            get { return nEnableSet; }
            set { nEnableSet = value; }
        }
        public int Verify
        {
            get { return nVerify; }
            set { nVerify = value; }
        }
        public int Unattended
        {
            get { return nUnattended; }
            set { nUnattended = value; }
        }
        public int Shutdown
        {
            get { return nShutdown; }
            set { nShutdown = value; }
        }
        public int Compressed
        {
            get { return nCompressed; }
            set { nCompressed = value; }
        }
        public int Encryption
        {
            get { return nEncryption; }
            set { nEncryption = value; }
        }
        public int CompressionLevel
        {
            get { return nCompressionLevel; }
            set { nCompressionLevel = value; }
        }
        public int CompressionType
        {
            get { return nCompressionType; }
            set { nCompressionType = value; }
        }
        public int VersionNumber
        {
            get { return nVersionNumber; }
            set { nVersionNumber = value; }
        }
        public int VersionLimit
        {
            get { return nVersionLimit; }
            set { nVersionLimit = value; }
        }
        public int Options
        {
            get { return nOptions; }
            set { nOptions = value; }
        }
        public int Type
        {
            get { return nType; }
            set { nType = value; }
        }
        public int Scanned
        {
            get { return nScanned; }
            set { nScanned = value; }
        }
        public int Backups
        {
            get { return nBackups; }
            set { nBackups = value; }
        }
        public uint Files
        {
            get { return nFiles; }
            set { nFiles = value; }
        }
        public ulong CompressedSize
        {
            get { return n64CompressedSize; }
            set { n64CompressedSize = value; }
        }
        public ulong UncompressedSize
        {
            get { return n64UncompressedSize; }
            set { n64UncompressedSize = value; }
        }

        public class buItem
        {
            public String pszSourcePath;
            public String pszBackupPath;
            public String pszLocalID;
            public String pszDatabaseID;
        }
    }
}
