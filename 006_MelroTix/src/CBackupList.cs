/*
 * Holds an ordered list of backup items together with shared progress counters, open-file totals
 * and run flags, so one object can carry a job's settings and results. The constructor creates the
 * list and the three nested holders, reads a logging level from application settings, and sets
 * default flags. Items are added whole or built from a source path, backup path and set name. They
 * are then read back by position through the BackupListItem indexer or removed by index. The
 * nested classes only hold fields and have no logic of their own.
 */
using System;
using System.Collections.Generic;
using GalmeNia;

namespace MelroTix
{
    public class CBackupList
    {
        /// <summary>
        /// Kept in insertion order, so removing an item shifts every later index down by one.
        /// </summary>
        public List<BackupItem> alBackupItems;
        public BackupProgress bpProgress;
        public OpenFileResults ofrResults;
        /// <summary>
        /// The constructor does not set this field, so it starts at 0, and bOkayToDecrypt likewise
        /// starts false.
        /// </summary>
        public int nBackupProcess;
        public int nDirectionFlag;
        public int nLoggingLevel;
        public bool bPromptForDevice;
        public bool bOkayToDecrypt;
        public bool bDeleteAfterRestore;

        public CBackupList()
        {
            alBackupItems = new List<BackupItem>();
            bpProgress = new BackupProgress();
            ofrResults = new OpenFileResults();
            nLoggingLevel = 0;

            // A null result means no DetailedLog value is stored, and the level stays at 0.
            object nValue = CRegistryAccess.GetInstance().GetAppValue("TechRepair", "DetailedLog", false);
            if (nValue != null)
            {
                // The cast unboxes, so the stored value must be a boxed Int32, and any other type
                // throws InvalidCastException.
                nLoggingLevel = (Int32)nValue;
            }

            this.bPromptForDevice = false;
            this.nDirectionFlag = 1;
            this.bDeleteAfterRestore = false;
        }

        public void AddBackupListItem(BackupItem biItem)
        {
            alBackupItems.Add(biItem);
        }

        /// <summary>
        /// Only these three fields are filled, so the exclusions, schedule and all numbers keep
        /// their null, zero or false defaults.
        /// </summary>
        public void AddBackupListItem(String pszSource, String pszBackup, String pszSetName)
        {
            BackupItem biNextElement = new BackupItem();

            biNextElement.szSourcePath = pszSource;
            biNextElement.szBackupPath = pszBackup;
            biNextElement.szSetName = pszSetName;
            alBackupItems.Add(biNextElement);
        }

        public void RemoveBackupListItem(int nItemIndex)
        {
            alBackupItems.RemoveAt(nItemIndex);
        }

        public void RemoveAllBackupListItems()
        {
            alBackupItems.Clear();
        }

        public int BackupItemCount
        {
            get
            {
                return alBackupItems.Count;
            }
        }

        [System.Runtime.CompilerServices.IndexerName("BackupListItem")]
        public BackupItem this[int nItemIndex]
        {
            get
            {
                // Only the upper bound is checked: an index at or past Count throws a plain
                // Exception, while a negative index reaches the list and throws
                // ArgumentOutOfRangeException.
                if (nItemIndex < alBackupItems.Count)
                {
                    return alBackupItems[nItemIndex];
                }
                throw new Exception("Invalid Index");
            }
        }

        public class BackupItem
        {
            public uint nSetNumber;
            public uint nItemNumber;
            public string szSetID;
            public string szSetName;
            public string szSourcePath;
            public string szBackupPath;
            public uint nCompressionLevel;
            public uint nCompressionType;
            public uint nEncryptionLevel;
            public uint nEncryptionType;
            public string pszEncryptionKey;
            public byte[] EncryptionKey;
            public uint nSetType;
            public uint nSetOptions;
            public uint nVersNum;
            public uint nVersLimit;
            public ulong n64ItemSize;
            public uint nItemFolders;
            public bool bProcessed;
            public string szVersionFolder;
            public CExclusion pExclusions;
            public CSetSchedule pSetSchedule;
        }

        public class BackupProgress
        {
            public bool bDetailed;
            public ulong n64CurrentAmount;
            public ulong n64VerifyAmount;
            public ulong n64TotalAmount;
            public ulong n64VerifyTotal;
            public uint nCurrentFiles;
            public uint nTotalFiles;
            public uint nTotalFolders;
            public uint nSkipped;
            public uint nDeletedFiles;
            public uint nDeletedFolders;
            public uint nFileErrors;
            public ulong n64ByteErrors;
            public uint nFilesLogged;
            public string szFileName;
            public ulong n64FileAmount;
            public ulong n64FileTotal;
            public bool bLast;

            public ulong n64SizingTotal;
            public uint nSizingFiles;
            public uint nSizingFolders;
            public ulong n64TotalSize;
            public ulong n64PurgeSize;
            public uint nTotalCount;
            public uint nPurgedCount;
            public uint nMissingCount;
            public uint nChangedCount;
            public TimeSpan tsProcessTime;
        }

        public class OpenFileResults
        {
            public ulong n64OpenTotal;
            public uint nOpenFiles;
            public uint nOpenFolders;
            public uint nOpenSeconds;
        }

    }
}
