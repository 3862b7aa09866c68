/*
 * Drives the native backup engine (Module1) for a backup list and copies its counters into the
 * list's progress. ScanBackup or ScanItem first builds each item's compare list in an unmanaged
 * EngineItem, which Item creates once per list item and caches in m_items. ExecuteBackup then
 * scans any item not yet seen, creates destinations, writes, purges and records the compare list.
 * CreateCompareList writes the compare lists to the log instead. The scan and backup methods share
 * one unmanaged ProgressRec from Progress(). SetInfo and AppendMembers write a set's description
 * as Class.Member=value lines, and RecoverTheSet reads them back through SetMember.
 */
using Microsoft.Win32;
using GalmeNia;
using CM = GalmeNia.CErrors;
using System.IO;
using System.Xml.Serialization;
using System;
using System.Windows.Forms;
using System.Text;
using System.Security.Cryptography;

namespace MelroTix
{
    public class CBBEngine
    {
        /// <summary>
        /// Total bytes to copy from the last ScanBackup, in whole megabytes rounded down.
        /// </summary>
        private int m_totalMB;

        // variables for ease of use
        private int m_nWinMaj;
        private int m_nLangID;
        private bool m_bAdmin;
        private bool m_bAsynchronous;
        private GalmeNia.CErrors m_errors = new GalmeNia.CErrors();

        // contains a pointer to an array of progress records (ProgressRec).
        unsafe private static ProgressRec * m_progressInfo = null;

        // the return code from the engine
        private static int m_nEngReturn = 0;

        /// <summary>
        /// Both constructors set the static progress pointer to null, so the next Progress() call
        /// allocates a new record.
        /// </summary>
        unsafe public CBBEngine(int nWinMaj, int nLangID, bool bAdmin, bool bAsynchronous)
        {
            m_bAsynchronous = bAsynchronous;
            m_nWinMaj = nWinMaj;
            m_nLangID = nLangID;
            m_bAdmin = bAdmin;
            m_progressInfo = null;
            m_totalMB = 0;
        }
        /// <summary>
        /// Same as the four-argument constructor with bAsynchronous false.
        /// </summary>
        unsafe public CBBEngine(int nWinMaj, int nLangID, bool bAdmin)
        {
            m_bAsynchronous = false;
            m_nWinMaj = nWinMaj;
            m_nLangID = nLangID;
            m_bAdmin = bAdmin;
            m_progressInfo = null;
            m_totalMB = 0;
        }
        /// <summary>
        /// Copies at most nMaxLength characters and then writes one zero character after them, so
        /// the buffer must hold nMaxLength + 1 characters. For example, "ABCDE" with nMaxLength 3
        /// becomes "ABC" and a terminator. The callers pass 1023 for 1024-character buffers.
        /// </summary>
        unsafe public void StringToUnmanagedString(char* pBuffer, int nMaxLength, string szString)
        {
            int nLength;
            int n;

            if (szString.Length > nMaxLength)
                nLength = nMaxLength;
            else
                nLength = szString.Length;
            for (n = 0; n < nLength; ++n)
            {
                *(pBuffer + n) = szString[n];
            }
            *(short*)(pBuffer + n) = 0;
        }
        /// <summary>
        /// Passes straight through to the native compressor; if the call throws, the value returned
        /// is Marshal.GetExceptionCode instead of the engine's result.
        /// </summary>
        unsafe public int Compress(void* pInputBuffer, int nInputDataSize, void* pOutputBuffer, int nOutputBufferSize, int* pnOutputDataSize,
                            int nCompressionType, int nCompressionLevel, bool bEncryption, int nEncryptionLevel, void* pEncryptKey)
        {
            GalmeNia.stRegError what;
            int hr;
            int i;

            try
            {
                i = Module1.COMPRESS(pInputBuffer, nInputDataSize, pOutputBuffer, nOutputBufferSize,
                            pnOutputDataSize, nCompressionType, nCompressionLevel, bEncryption, nEncryptionLevel, pEncryptKey);
            }
            catch (System.Exception)
            {
                what = new GalmeNia.stRegError();
                hr = System.Runtime.InteropServices.Marshal.GetExceptionCode();
                what.nError = hr;
                i = hr;
            }
            return i;
        }
        /// <summary>
        /// Same pattern as Compress: the engine's result, or the exception code if the native call
        /// throws.
        /// </summary>
        unsafe public int Uncompress(void* pInputBuffer, int nInputDataSize, void* pOutputBuffer, int nOutputBufferSize, int* pnOutputDataSize,
                                    int nCompressionType, bool bEncryption, void* pEncryptKey)
        {
            GalmeNia.stRegError what;
            int hr;
            int i;

            try
            {
                i = Module1.UNCOMPRESS(pInputBuffer, nInputDataSize, pOutputBuffer, nOutputBufferSize,
                            pnOutputDataSize, nCompressionType, bEncryption, pEncryptKey);
            }
            catch (System.Exception)
            {
                what = new GalmeNia.stRegError();
                hr = System.Runtime.InteropServices.Marshal.GetExceptionCode();
                what.nError = hr;
                i = hr;
            }
            return i;
        }
        /// <summary>
        /// Later tests overwrite earlier ones, so the result follows the priority 0x0010→5,
        /// 0x1000→4, 0x0002→3, 0x0004→2, 0x0008→1, and no bits give 0. For example, 0x000C has bits
        /// 0x8 and 0x4 and returns 2.
        /// </summary>
        public int ConvertLowLevelSetTypeToHighLevelSetType(uint nSetType)
        {
            int setType = 0;
            if ((nSetType & 0x0008) != 0)
                setType = 1;
            if ((nSetType & 0x0004) != 0)
                setType = 0x02;
            if ((nSetType & 0x0002) != 0)
                setType = 0x03;
            if ((nSetType & 0x1000) != 0)
                setType = 0x04;
            if ((nSetType & 0x0010) != 0)
                setType = 0x05;
            return setType;
        }
        /// <summary>
        /// Reads the zero-terminated path, replaces every occurrence of the prefix that CUtil
        /// returns for it with newDL, and writes the result back with a terminator. The buffer must
        /// have room for the new length plus one. For example, "C:\Data" with prefix "C:" and newDL
        /// "E:" becomes "E:\Data".
        /// </summary>
        unsafe public void ReplaceDriveLetter(char* path, string newDL)
        {
            CUtil util = CUtil.GetInstance();
            string str;
            string oldDL;
            int i;

            str = new string(path);
            oldDL = util.GetDriveLetterOrServerAndVolumeName(str);
            str = str.Replace(oldDL, newDL);

            for (i = 0; i < str.Length; ++i)
            {
                *(path + i) = str[i];
            }
            *(short*)(path + i) = 0;
        }
        /// <summary>
        /// Writes the folder part, including the trailing backslash: "D:\Sets\a.txt" gives
        /// "D:\Sets\". With no backslash, LastIndexOf gives -1, the length becomes 0 and only the
        /// terminator is written.
        /// </summary>
        unsafe public void GetNewPath(char* path, string pathAndFilename)
        {
            string folder;
            int i;

            folder = pathAndFilename.Substring(0, pathAndFilename.LastIndexOf('\\') + 1);
            for (i = 0; i < folder.Length; ++i)
            {
                *(path + i) = folder[i];
            }
            *(short*)(path + i) = 0;
        }
        /// <summary>
        /// Reads the single character after the last "_Item" as the number: "X_Item2\f" gives 2,
        /// and "X_Item12" also gives 1. Without "_Item" the result is 1. A non-digit there makes
        /// Convert.ToInt32 throw FormatException, and "_Item" at the very end makes Substring
        /// throw.
        /// </summary>
        public int GetItemDestinationNumber(string pathAndFilename)
        {
            int destNumber = 1;
            string search = "_Item";
            int index;

            index = pathAndFilename.LastIndexOf(search);
            if (index != -1)
            {
                index += search.Length;
                destNumber = Convert.ToInt32(pathAndFilename.Substring(index, 1));
            }
            return destNumber;
        }
        /// <summary>
        /// Null until Progress() has allocated the shared record.
        /// </summary>
        unsafe public void* GetProgressInfo()
        {
            return (void *)m_progressInfo;
        }
        public int GetEngineReturnCode()
        {
            return m_nEngReturn;
        }
        public int GetTotalMB()
        {
            return m_totalMB;
        }
        // logic for checking if the r-drive is the system drive
        public int verifyItIsTheSystemDrive(int nIndex)
        {
            StringBuilder buffer;
            int nSystemDriveIndex = nIndex;
            int i;
            string filename, windir;
            DateTime systemCreation;
            bool bFirst = true;
            CMainClass cma = CMainClass.GetInstance();

            buffer = new StringBuilder(300);
            // The Windows directory path has its drive letter swapped for the source device's
            // letter at nIndex, so windir points at the hive on the source device.
            Module1.GetSystemWindowsDirectory(buffer, 300);
            buffer[0] = cma.pSourceDevice.szDriveLetters[nIndex];
            windir = buffer.ToString(0, buffer.Length);

            windir = string.Format("{0}\\system32\\config\\systemprofile\\ntuser.dat", windir);

            for (i = 0; i < cma.pCurrentDevice.szDriveLetters.Length; ++i)
            {
                // Only the first character of the buffer changes on each pass, so the rest of the
                // Windows directory path is reused for every drive letter.
                buffer[0] = cma.pCurrentDevice.szDriveLetters[i];
                filename = buffer.ToString(0, buffer.Length);
                filename = string.Format("{0}\\system32\\config\\systemprofile\\ntuser.dat", filename);
                if (File.Exists(filename) == true)
                {
                    if (bFirst == true)
                    {
                        nSystemDriveIndex = i;
                        bFirst = false;
                    }
                    systemCreation = File.GetCreationTime(filename);
                    // The hive whose creation time matches the source's hive wins and ends the
                    // search.
                    if (File.GetCreationTime(windir) == systemCreation)
                    {
                        nSystemDriveIndex = i;
                        break;
                    }
                }
            }
            return nSystemDriveIndex;
        }
        /// <summary>
        /// Only suppresses finalization of this object.
        /// </summary>
        public void pa()
        {
            GC.SuppressFinalize(this);
        }
        // The encryption user's key and answers are kept protected for this user (DPAPI, which
        // the System.Security.Cryptography of this file gives); strings as UTF-16.
        public byte[] Encrypt(string szData)
        {
            return EncryptByte(Encoding.Unicode.GetBytes(szData));
        }
        public byte[] EncryptByte(byte[] data)
        {
            return ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
        }
        // Nothing kept (an empty array) reads as an empty string.
        public string Decrypt(byte[] data)
        {
            // A null array gives an empty string too. Any other data must come from Encrypt or
            // EncryptByte under the same Windows user, or Unprotect throws.
            if (data == null || data.Length == 0)
                return "";
            return Encoding.Unicode.GetString(ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser));
        }
        // Sets a device password through the BBSec library (004 BackupManager).
        public static int SET_PASSWORD(string pAccess, int nDeviceType, string pPassword, short nLevel)
        {
            return Module1.SET_PASSWORD(pAccess, nDeviceType, pPassword, nLevel);
        }

        // ---------------------------------------------------------------- the backup run

        // The engine's record of each list item, made when the item is first scanned.
        private System.Collections.Generic.Dictionary<CBackupList.BackupItem, IntPtr> m_items =
            new System.Collections.Generic.Dictionary<CBackupList.BackupItem, IntPtr>();
        // The items that could not be scanned, which are not backed up.
        private System.Collections.Generic.HashSet<CBackupList.BackupItem> m_unscanned =
            new System.Collections.Generic.HashSet<CBackupList.BackupItem>();

        // Scans the list's items: each item's source tree against what its last backup recorded
        // (CREATE_COMPARE_LIST). The counts go into the list's progress (what is to be copied, what
        // is unchanged, what the destination holds that the source lacks); an item that cannot be
        // scanned is logged and counted as an error. Returns 0, or 1067 when cancelled.
        unsafe public uint ScanBackup(CBackupList bsl)
        {
            // The whole record is zeroed, including the control word, so a cancel left over from
            // an earlier run does not stop this scan.
            ProgressRec* pr = Progress();
            CBackupList.BackupProgress bp = bsl.bpProgress;
            uint nRet = 0;

            *pr = default(ProgressRec);
            pr->nSetLine = -1;
            // ScanItem returns nonzero only on cancel, so a failed item does not end the loop.
            for (int i = 0; i < bsl.BackupItemCount && nRet == 0; i++)
            {
                nRet = ScanItem(bsl, bsl[i], pr);
            }
            bp.n64SizingTotal = pr->n64ScanSize;
            bp.nSizingFiles = pr->nScanFiles;
            bp.nSizingFolders = pr->nScanFolders;
            // The total count is every scanned file, and the changed count is the files the engine
            // marked to copy.
            bp.nTotalCount = pr->nScanFiles;
            bp.nChangedCount = pr->nTotalFiles;
            bp.nSkipped = pr->nSkipped;
            bp.nMissingCount = pr->nMissing;
            bp.n64PurgeSize = pr->n64PurgeSize;
            bp.n64TotalAmount = pr->n64TotalSize;
            bp.nTotalFiles = pr->nTotalFiles;
            // The record's error count is added to the list's running total and then reset, so the
            // record starts from zero again.
            bp.nFileErrors += pr->nFileErrors;
            pr->nFileErrors = 0;
            // Shifting by 20 gives whole megabytes: 5,767,168 bytes give 5, and anything under
            // 1,048,576 bytes gives 0.
            m_totalMB = (int)(pr->n64TotalSize >> 20);
            return nRet;
        }

        unsafe private uint ScanItem(CBackupList bsl, CBackupList.BackupItem item, ProgressRec* pr)
        {
            EngineItem* e = Item(bsl, item);
            string szExclusions = "";
            int r;

            // Builds a list of paths, each followed by a zero character: exclusions "a" and "b"
            // give "a\0b\0".
            for (int n = 0; item.pExclusions != null && n < item.pExclusions.ExclusionCount; n++)
            {
                szExclusions += item.pExclusions.get_ExcludePath(n) + "\0";
            }
            // The extra "\0" ends the list with an empty entry, so "a\0b\0" is passed as
            // "a\0b\0\0", and no exclusions give a lone "\0".
            fixed (char* pExclusions = szExclusions + "\0")
            {
                r = Module1.CREATE_COMPARE_LIST(e, pr, pExclusions, null, bsl.nDirectionFlag, item.nSetType, bsl.nLoggingLevel);
            }
            // Size and folder count are copied back even when the scan failed or was cancelled.
            item.n64ItemSize = e->n64ItemSize;
            item.nItemFolders = e->nItemFolders;
            // A cancel returns before the scanned/unscanned bookkeeping, so the item's state from
            // any earlier scan is left as it was.
            if (r == 1067)
            {
                return 1067;
            }
            if (r != 0)
            {
                m_unscanned.Add(item);
                bsl.bpProgress.nFileErrors++;
                CLog.ScanError(String.Format("{0,4}  {1}", r, item.szSourcePath));
            }
            else
            {
                // A successful rescan removes an earlier failure, so the item is backed up again.
                m_unscanned.Remove(item);
            }
            return 0;
        }

        // Backs up the scanned items: makes each item's folder in its destination, copies what
        // changed (compressed and encrypted as the set says), deletes what a synchronized set's
        // source lost, keeps a versioned set within its version limit and records what the
        // destination now holds for the next scan. File errors and purged files go to the log;
        // the counts go into the list's progress; the product's Status value tells how the backup
        // ended (Success, Error or Cancel). Returns 0, or 1067 when cancelled.
        unsafe public uint ExecuteBackup(CBackupList bsl, CLog log)
        {
            ProgressRec* pr = Progress();
            CBackupList.BackupProgress bp = bsl.bpProgress;
            DateTime dtStart = DateTime.Now;
            // GetTempFileName creates the file empty. The engine appends its events to it, and
            // LogEvents reads and deletes it.
            string szEvents = Path.GetTempFileName();
            // Maps a set number to the version folder made by that set's first item in this run,
            // so later items of the same versioned set write into the same folder.
            var versions = new System.Collections.Generic.Dictionary<uint, string>();
            bool bVerify = (bsl.nBackupProcess & 4) != 0;
            uint nRet = 0;
            uint nErrors = 0;
            bool bVersionHeader = false;

            // Only the transfer counters are cleared; the scan totals stay, and the verify total
            // below relies on them.
            ClearTransfer(pr);
            for (int i = 0; i < bsl.BackupItemCount && nRet == 0; i++)
            {
                CBackupList.BackupItem item = bsl[i];
                bool bVersioned = (item.nSetType & 4) != 0;
                int r = 0;

                // Items never scanned are scanned here first; a cancel during that scan ends the
                // run with nRet 1067.
                if (!m_items.ContainsKey(item) && (nRet = ScanItem(bsl, item, pr)) != 0)
                {
                    break;
                }
                // Items whose scan failed are skipped; their error was already counted by
                // ScanItem.
                if (m_unscanned.Contains(item))
                {
                    continue;
                }
                EngineItem* e = Item(bsl, item);
                string szVersion;
                if (bVersioned && versions.TryGetValue(item.nSetNumber, out szVersion))
                {
                    StringToUnmanagedString(e->szVersionFolder, 63, szVersion);
                }

                // An encrypted set (bit 128) without a usable key gets error 5 and no destination
                // folder, and the error is logged against its backup path.
                if ((item.nSetType & 128) != 0 && Key(item) == null)
                {
                    r = 5;
                }
                else
                {
                    fixed (char* pSetInfo = SetInfo(item) + "\0")
                    {
                        // Bit 64 and bit 128 of the set type are passed as the compression and
                        // encryption flags, together with the set description that RecoverTheSet
                        // can later read back.
                        r = Module1.CREATE_BACKUP_DIRECTORY(e, pr, pSetInfo, (item.nSetType & 64) != 0, (item.nSetType & 128) != 0);
                    }
                }
                if (r != 0)
                {
                    nErrors++;
                    if (log != null)
                        log.FileError(0, item.szBackupPath, r, 0);
                    continue;
                }
                if (bVersioned)
                {
                    // Keeps the folder the engine chose, both on the item and for the other items
                    // of the same set.
                    item.szVersionFolder = versions[item.nSetNumber] = new string(e->szVersionFolder);
                }

                Module1.BUILD_PURGE_LIST(e, pr, null, (item.nSetType & 2) != 0, bVersioned, bsl.nDirectionFlag < 0);
                fixed (char* pEvents = szEvents + "\0")
                {
                    // A cancel sets nRet, which ends the loop after this item. Because r is then
                    // nonzero, no compare list is recorded for this item.
                    r = Module1.WRITE_BACKUP(e, pr, pEvents, bVerify, bsl.bDeleteAfterRestore);
                    if (r == 1067)
                    {
                        nRet = 1067;
                    }
                    else if (r != 0)
                    {
                        nErrors++;
                        if (log != null)
                            log.FileError(0, item.szSourcePath, r, 0);
                    }
                    else if (bVersioned && item.nVersLimit > 0)
                    {
                        // The counters are cumulative across items, so this item's share is taken
                        // as the difference from a copy made before the purge. For example,
                        // removed versions going from 3 to 5 log 2.
                        ProgressRec before = *pr;
                        Module1.CREATE_VERSIONED_PURGE_LIST(e, pr, null, true);
                        Module1.VERSION_PURGE(e, pr, pEvents, null, true);
                        if (pr->nVersionsRemoved != before.nVersionsRemoved)
                        {
                            // The purge table header is written at most once per run, and only if
                            // some set actually had versions removed.
                            if (!bVersionHeader)
                                CLog.LogVersionPurgeHeader();
                            bVersionHeader = true;
                            CLog.LogLine(String.Format("{0,-4}  {1,-16}  {2,8}  {3,5}  {4,7}  {5,11}  {6,9}  {7,11}  {8,11}",
                                item.nSetNumber, item.szSetName, pr->nVersions, item.nVersLimit,
                                pr->nVersionsRemoved - before.nVersionsRemoved, pr->nFilesMoved - before.nFilesMoved,
                                pr->nVersionFilesDeleted - before.nVersionFilesDeleted, pr->nNewFolders - before.nNewFolders,
                                pr->nFoldersRemoved - before.nFoldersRemoved), CLog.m_szTempLogPath2);
                        }
                    }
                }
                // Only a fully successful write records the destination's state and marks the item
                // processed.
                if (r == 0)
                {
                    Module1.WRITE_COMPARE_LIST(e, null, 0);
                    item.bProcessed = true;
                }
            }

            // The engine's own file errors and purges go to the log before the counters are
            // copied.
            LogEvents(szEvents, log);
            bp.n64CurrentAmount = pr->n64CurrentSize;
            bp.n64VerifyAmount = pr->n64VerifySize;
            // The verify total is the whole transfer size when verifying, and 0 otherwise.
            bp.n64VerifyTotal = bVerify ? pr->n64TotalSize : 0;
            bp.nCurrentFiles = pr->nCurrentFiles;
            bp.nTotalFolders = pr->nUpdatedFolders;
            bp.nDeletedFiles = pr->nDeletedFiles;
            bp.nDeletedFolders = pr->nDeletedFolders;
            bp.nPurgedCount = pr->nDeletedFiles;
            // Adds the engine's file errors and this method's own item errors (folder creation,
            // missing key, write failure) to the errors already counted during scanning.
            bp.nFileErrors += pr->nFileErrors + nErrors;
            bp.n64ByteErrors = pr->n64ByteErrors;
            bp.tsProcessTime = DateTime.Now - dtStart;
            bp.bLast = true;

            // Cancel takes precedence over errors, and any file error counted for the list,
            // including scan errors, gives "Error".
            CRegistryAccess.GetInstance().SetAppValue("", "Status", nRet == 1067 ? "Cancel" : bp.nFileErrors != 0 ? "Error" : "Success");
            return nRet;
        }

        // Adds the list of what this backup will copy and delete (WRITE_COMPARE_LIST) to the lists
        // that the backup log gathers (CLog.FinalizeLog), scanning the items not yet scanned.
        // Returns 0, or 1067 when cancelled.
        unsafe public uint CreateCompareList(CBackupList bsl)
        {
            ProgressRec* pr = Progress();

            // The header goes to the same temporary log file that WRITE_COMPARE_LIST appends to
            // below.
            CLog.LogLine("\r\n============= Compare List ==============\r\n", CLog.m_szTempLogPath2);
            for (int i = 0; i < bsl.BackupItemCount; i++)
            {
                // A scan error other than cancel does not stop the loop; the compare list is still
                // written for that item.
                if (!m_items.ContainsKey(bsl[i]) && ScanItem(bsl, bsl[i], pr) == 1067)
                {
                    return 1067;
                }
                // The cancel bit (value 2) of the shared control word is checked before each
                // item's list is written.
                if ((pr->nControl & 2) != 0)
                {
                    return 1067;
                }
                fixed (char* pList = CLog.m_szTempLogPath2 + "\0")
                {
                    // Mode 1 with a file path writes the list to the log, whereas ExecuteBackup
                    // calls with no path and mode 0.
                    Module1.WRITE_COMPARE_LIST(Item(bsl, bsl[i]), pList, 1);
                }
            }
            return 0;
        }

        // Rebuilds a set from the description that its backups keep in their destination
        // ("<set name> - <set ID>.BB", GET_SETINFO_*, GET_ITEMINFO_*): its options, exclusions
        // and items, the files and bytes (compressed, uncompressed) that the backup holds of its
        // items and, for an encrypted set, the encryption settings and keys that were in
        // force. Returns 0, or the engine's error.
        unsafe public int RecoverTheSet(string szSetFile, CBackupSet pSet, CEncryption pEncryption,
                                        CEncryptionUser pUser, CEncryptionCustodian pCustodian)
        {
            int nSize = 0;
            int r;

            fixed (char* pFile = szSetFile + "\0")
            {
                if ((r = Module1.GET_SETINFO_DATASIZE(pFile, &nSize)) != 0)
                    return r;
                // Two extra bytes leave room for a zero character; only the first nSize bytes are
                // decoded.
                byte[] data = new byte[nSize + 2];
                fixed (byte* pData = data)
                {
                    if ((r = Module1.GET_SETINFO_DATA(pFile, pData)) != 0)
                        return r;
                }
                // A line is applied to the object whose runtime class name matches its prefix;
                // null entries never match, so a caller may pass null for the encryption objects.
                object[] objects = { pSet, pEncryption, pUser, pCustodian };
                foreach (string szLine in Encoding.Unicode.GetString(data, 0, nSize).Split('\n'))
                {
                    int nEqual = szLine.IndexOf('=');
                    // Only the first dot counts, and it must come before the first '='. So
                    // "CBackupSet.Name=a.b" sets Name to "a.b", while "Name=x" is ignored.
                    int nDot = szLine.IndexOf('.');
                    if (nEqual < 0)
                        continue;
                    // Exclusion lines are handled before the class match because they have no
                    // "Class." prefix.
                    if (szLine.StartsWith("Exclude="))
                    {
                        pSet.pExcludeList.AddExclusion(szLine.Substring(nEqual + 1));
                        continue;
                    }
                    foreach (object obj in objects)
                    {
                        if (nDot > 0 && nDot < nEqual && obj != null && obj.GetType().Name == szLine.Substring(0, nDot))
                            SetMember(obj, szLine.Substring(nDot + 1, nEqual - nDot - 1), szLine.Substring(nEqual + 1));
                    }
                }

                // The totals are reset and then summed over the items that the description file
                // holds.
                pSet.Files = 0;
                pSet.CompressedSize = pSet.UncompressedSize = 0;
                // Items are read from index 0 upward until the engine reports an error for an
                // index.
                for (int i = 0; Module1.GET_ITEMINFO_DATASIZE(pFile, i, &nSize) == 0; i++)
                {
                    byte[] item = new byte[nSize + 2];
                    fixed (byte* pItem = item)
                    {
                        Module1.GET_ITEMINFO_DATA(pFile, i, pItem);
                    }
                    // Each item's record holds zero-separated fields: source, backup, files,
                    // compressed bytes, uncompressed bytes. For example, "C:\A\0E:\B\0 3\0 100\0
                    // 250" without the spaces adds one item, 3 files, 100 and 250 bytes.
                    string[] paths = Encoding.Unicode.GetString(item, 0, nSize).Split('\0');
                    // An item is added only if it has at least two fields and a non-empty source;
                    // its counts are summed only if all five fields are present.
                    if (paths.Length > 1 && paths[0].Length > 0)
                        pSet.AddBackupItem(paths[0], paths[1]);
                    if (paths.Length > 4)
                    {
                        // Parse throws on a field that is not a plain non-negative number.
                        pSet.Files += uint.Parse(paths[2]);
                        pSet.CompressedSize += ulong.Parse(paths[3]);
                        pSet.UncompressedSize += ulong.Parse(paths[4]);
                    }
                }
            }
            return 0;
        }

        // The progress record that the engine and the callers share.
        unsafe private static ProgressRec* Progress()
        {
            // Allocated once and kept in a static field, so every instance created after the same
            // constructor call shares the same record.
            if (m_progressInfo == null)
            {
                m_progressInfo = (ProgressRec*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(ProgressRec));
                *m_progressInfo = default(ProgressRec);
                m_progressInfo->nSetLine = -1;
            }
            return m_progressInfo;
        }

        // Clears the counters of the transfer, keeping those of the scan and the control word.
        unsafe private static void ClearTransfer(ProgressRec* pr)
        {
            pr->Transfer.wPercent = pr->Verify.wPercent = 0;
            pr->n64CurrentSize = pr->n64VerifySize = pr->n64ByteErrors = 0;
            pr->nCurrentFiles = pr->nPurgeFiles = pr->nDeletedFiles = pr->nDeletedFolders = pr->nFileErrors = 0;
            pr->nUpdatedFolders = pr->nVersions = pr->nVersionsRemoved = pr->nFilesMoved = 0;
            pr->nVersionFilesDeleted = pr->nNewFolders = pr->nFoldersRemoved = 0;
        }

        // The engine's record of a list item, filled from the item the first time.
        unsafe private EngineItem* Item(CBackupList bsl, CBackupList.BackupItem item)
        {
            IntPtr p;
            // The record is built once per list item, so later changes to the item reach the
            // engine only where this class writes them directly, such as the version folder.
            if (m_items.TryGetValue(item, out p))
                return (EngineItem*)p;

            // The record is zeroed first, so fields that are not set below, and the key of an
            // unencrypted set, are zero.
            EngineItem* e = (EngineItem*)System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeof(EngineItem));
            *e = default(EngineItem);
            // Each limit is one less than its buffer size, which leaves room for the terminator.
            StringToUnmanagedString(e->szSource, 1023, item.szSourcePath ?? "");
            StringToUnmanagedString(e->szBackup, 1023, item.szBackupPath ?? "");
            StringToUnmanagedString(e->szSetName, 255, item.szSetName ?? "");
            StringToUnmanagedString(e->szSetID, 63, item.szSetID ?? "");
            StringToUnmanagedString(e->szVersionFolder, 63, item.szVersionFolder ?? "");
            e->nSetNumber = item.nSetNumber;
            e->nItemNumber = item.nItemNumber;
            e->nSetType = item.nSetType;
            e->nSetOptions = item.nSetOptions;
            e->nCompressionLevel = item.nCompressionLevel;
            e->nCompressionType = item.nCompressionType;
            e->nEncryptionLevel = item.nEncryptionLevel;
            e->nEncryptionType = item.nEncryptionType;
            e->nVersNum = item.nVersNum;
            e->nVersLimit = item.nVersLimit;
            e->nDirection = bsl.nDirectionFlag;
            e->nLoggingLevel = bsl.nLoggingLevel;
            // The key is repeated to fill all 64 bytes: a 16-byte key gives four copies, and a key
            // over 64 bytes is cut at 64.
            byte[] key = (item.nSetType & 128) != 0 ? Key(item) : null;
            for (int n = 0; key != null && n < 64; n++)
                e->key[n] = key[n % key.Length];
            m_items[item] = (IntPtr)e;
            return e;
        }

        // The set's encryption key: the item's, else the encryption user's, as EncryptByte keeps it.
        private byte[] Key(CBackupList.BackupItem item)
        {
            byte[] key = item.EncryptionKey;
            if (key == null || key.Length == 0)
                key = CMainClass.GetInstance().pEncryptionUser.Key;
            if (key == null || key.Length == 0)
                return null;
            try
            {
                key = ProtectedData.Unprotect(key, null, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException)
            {
                return null;
            }
            return key.Length > 0 ? key : null;
        }

        // What RecoverTheSet reads back: "Class.Member=value" lines of the item's set (as CMainClass
        // holds it) and, for an encrypted set, of the encryption objects; "Exclude=path" lines.
        private string SetInfo(CBackupList.BackupItem item)
        {
            CMainClass pMain = CMainClass.GetInstance();
            StringBuilder sb = new StringBuilder();
            CBackupSet pSet = null;

            // Set numbers are 1-based indexes into the main backup's sets: set 3 when only 2 sets
            // exist gives no set.
            if (item.nSetNumber >= 1 && item.nSetNumber <= pMain.pBackup.BackupSetCount)
                pSet = pMain.pBackup[(int)item.nSetNumber - 1];
            // A missing set, or one whose ID no longer matches the item's, is described by name
            // and ID alone.
            if (pSet == null || pSet.BackupSetID != item.szSetID)
            {
                sb.AppendFormat("CBackupSet.Name={0}\nCBackupSet.BackupSetID={1}\n", item.szSetName, item.szSetID);
                return sb.ToString();
            }
            AppendMembers(sb, pSet);
            for (int n = 0; n < pSet.pExcludeList.ExclusionCount; n++)
                sb.AppendFormat("Exclude={0}\n", pSet.pExcludeList.get_ExcludePath(n));
            // The encryption objects are written only for encrypted sets, matching what
            // RecoverTheSet can fill.
            if ((item.nSetType & 128) != 0)
            {
                AppendMembers(sb, pMain.pEncryption);
                AppendMembers(sb, pMain.pEncryptionUser);
                AppendMembers(sb, pMain.pEncryptionCustodian);
            }
            return sb.ToString();
        }

        // An object's settable numbers, flags and strings, and its byte arrays (base 64).
        private static void AppendMembers(StringBuilder sb, object obj)
        {
            foreach (System.Reflection.PropertyInfo prop in obj.GetType().GetProperties())
            {
                // Only readable, writable, non-indexed properties of primitive or string type are
                // written. The invariant culture keeps numbers readable by SetMember, so 1.5 is
                // written as "1.5" and a bool as "True"; a null string gives an empty value.
                if (prop.CanRead && prop.CanWrite && prop.GetIndexParameters().Length == 0
                    && (prop.PropertyType.IsPrimitive || prop.PropertyType == typeof(string)))
                    sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}={2}\n", obj.GetType().Name, prop.Name, prop.GetValue(obj, null));
            }
            foreach (System.Reflection.FieldInfo field in obj.GetType().GetFields())
            {
                // Only byte-array fields that are not null are written, as base 64.
                if (field.FieldType == typeof(byte[]) && field.GetValue(obj) != null)
                    sb.AppendFormat("{0}.{1}={2}\n", obj.GetType().Name, field.Name, Convert.ToBase64String((byte[])field.GetValue(obj)));
            }
        }

        /// <summary>
        /// A writable property is tried first, with its value converted by the invariant culture;
        /// otherwise a byte-array field takes base 64. Names matching neither are ignored.
        /// </summary>
        private static void SetMember(object obj, string szName, string szValue)
        {
            System.Reflection.PropertyInfo prop = obj.GetType().GetProperty(szName);
            System.Reflection.FieldInfo field = obj.GetType().GetField(szName);
            if (prop != null && prop.CanWrite)
                prop.SetValue(obj, Convert.ChangeType(szValue, prop.PropertyType, System.Globalization.CultureInfo.InvariantCulture), null);
            else if (field != null && field.FieldType == typeof(byte[]))
                field.SetValue(obj, Convert.FromBase64String(szValue));
        }

        // Passes the engine's file errors and purged files (its event file) on to the log.
        private static void LogEvents(string szEvents, CLog log)
        {
            int nPurged = 0;
            if (File.Exists(szEvents))
            {
                foreach (string szLine in File.ReadAllLines(szEvents))
                {
                    // The limit of 4 parts keeps any tabs inside the path in the last part. For
                    // example, "1\t5\t0\tC:\a.txt" logs a file error 5, 0 for C:\a.txt.
                    string[] parts = szLine.Split(new char[] { '\t' }, 4);
                    // With no log, every line is skipped but the file is still deleted.
                    if (log == null || parts.Length < 4)
                        continue;
                    if (parts[0] == "1")
                        log.FileError(0, parts[3], Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]));
                    else if (parts[0] == "2")
                        log.PurgeList(++nPurged, parts[3]);
                }
                File.Delete(szEvents);
            }
        }
    }

    // The engine's progress record (GetProgressInfo; stubs/BackupEngine/engine.h): the counters the
    // engine adds to; 004 reads Transfer and Verify, writes the control word at 166 (bit 1 pause,
    // bit 2 cancel) and reads the set line and name at 170 and 174.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Size = 178)]
    public struct ProgressRec
    {
        public struct Progress
        {
            /// <summary>
            /// Two bytes each, so Transfer sits at offset 0 and Verify at offset 2.
            /// </summary>
            public ushort wPercent;
        }
        [System.Runtime.InteropServices.FieldOffset(0)] public Progress Transfer;
        [System.Runtime.InteropServices.FieldOffset(2)] public Progress Verify;
        /// <summary>
        /// The 8-byte counters start at offset 8; bytes 4 to 7 have no field.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(8)] public ulong n64TotalSize;
        [System.Runtime.InteropServices.FieldOffset(16)] public ulong n64CurrentSize;
        [System.Runtime.InteropServices.FieldOffset(24)] public ulong n64ScanSize;
        [System.Runtime.InteropServices.FieldOffset(32)] public ulong n64PurgeSize;
        [System.Runtime.InteropServices.FieldOffset(40)] public ulong n64VerifySize;
        [System.Runtime.InteropServices.FieldOffset(48)] public uint nScanFiles;
        [System.Runtime.InteropServices.FieldOffset(52)] public uint nScanFolders;
        [System.Runtime.InteropServices.FieldOffset(56)] public uint nTotalFiles;
        [System.Runtime.InteropServices.FieldOffset(60)] public uint nCurrentFiles;
        [System.Runtime.InteropServices.FieldOffset(64)] public uint nSkipped;
        [System.Runtime.InteropServices.FieldOffset(68)] public uint nExcluded;
        [System.Runtime.InteropServices.FieldOffset(72)] public uint nMissing;
        [System.Runtime.InteropServices.FieldOffset(76)] public uint nPurgeFiles;
        [System.Runtime.InteropServices.FieldOffset(80)] public uint nDeletedFiles;
        [System.Runtime.InteropServices.FieldOffset(84)] public uint nDeletedFolders;
        [System.Runtime.InteropServices.FieldOffset(88)] public uint nFileErrors;
        [System.Runtime.InteropServices.FieldOffset(92)] public uint nUpdatedFolders;
        [System.Runtime.InteropServices.FieldOffset(96)] public uint nVersions;
        [System.Runtime.InteropServices.FieldOffset(100)] public uint nVersionsRemoved;
        [System.Runtime.InteropServices.FieldOffset(104)] public uint nFilesMoved;
        [System.Runtime.InteropServices.FieldOffset(108)] public uint nVersionFilesDeleted;
        [System.Runtime.InteropServices.FieldOffset(112)] public uint nNewFolders;
        [System.Runtime.InteropServices.FieldOffset(116)] public uint nFoldersRemoved;
        [System.Runtime.InteropServices.FieldOffset(120)] public ulong n64ByteErrors;
        /// <summary>
        /// Bytes 128 to 165 have no field here and stay as default(ProgressRec) or the engine
        /// leaves them. The last field, at 174, ends at the declared size of 178.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(166)] public int nControl;
        [System.Runtime.InteropServices.FieldOffset(170)] public int nSetLine;
        [System.Runtime.InteropServices.FieldOffset(174)] public int pSetName;
    }

    // The engine's record of one item of the backup list (stubs/BackupEngine/engine.h, ENGINE_ITEM).
    internal unsafe struct EngineItem
    {
        /// <summary>
        /// These buffer sizes are what Item's length limits of 1023, 255 and 63 characters are
        /// based on.
        /// </summary>
        public fixed char szSource[1024];
        public fixed char szBackup[1024];
        public fixed char szSetName[256];
        public fixed char szSetID[64];
        public fixed char szVersionFolder[64];
        public uint nSetNumber, nItemNumber, nSetType, nSetOptions;
        public uint nCompressionLevel, nCompressionType, nEncryptionLevel, nEncryptionType;
        public uint nVersNum, nVersLimit;
        public int nDirection;
        public int nLoggingLevel;
        /// <summary>
        /// Filled by Item with the set's key repeated; all zero for a set that is not encrypted.
        /// </summary>
        public fixed byte key[64];
        public ulong n64ItemSize;
        public uint nItemFolders;
        public uint reserved;
        public IntPtr pWork;
    }
}
