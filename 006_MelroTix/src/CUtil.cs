using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

using Microsoft.Win32;

namespace MelroTix
{
    public partial class CUtil
    {
        public const int kIconNoDevices = 0;
        public const int kIconHardDrive = 1;
        public const int kIconHardDriveChecked = 2;

        /// <summary>
        /// Reads the TPD value from the App Paths key whose name is the untranslated resource
        /// string BAPP0003. A missing value gives 0. A value that is present must be a DWORD,
        /// because the unboxing cast on the result accepts only a boxed int.
        /// </summary>
        public static int GetTrialDays()
        {
            int n = 0;
            GalmeNia.CRegistryAccess app = GalmeNia.CRegistryAccess.GetInstance();
            object pObj;
            string strActualRegistry;
            GalmeNia.ResourceLoader rl = GalmeNia.ResourceLoader.GetInstance();

            strActualRegistry = string.Format(("{0}\\{1}"), "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths", rl.LoadUntranslatedString("BAPP0003"));
            pObj = app.GetMiscValue(strActualRegistry, "TPD");

            if (pObj != null)
            {
                n = (int)pObj;
            }

            return n;
        }

        /// <summary>
        /// Decides by process name alone: any process on this machine named BootDirector counts,
        /// and none gives false.
        /// </summary>
        public static bool IsFailSafeMode()
        {
            bool failsafemode = false;
            Process[] processes;
            // fail safe mode if BootDirector is running.
            processes = Process.GetProcessesByName("BootDirector");
            if (processes.Length > 0)
            {
                failsafemode = true;
            }

            return failsafemode;
        }

        /// <summary>
        /// Forwards to the CMainClass singleton, so it acts on that object's state and keeps
        /// nothing here; FlushEncryptionInfo below works the same way.
        /// </summary>
        public void FlushRegisteredBackupOptions()
        {
            CMainClass supr = CMainClass.GetInstance();

            supr.FlushRegisteredBackupOptions();
        }

        public void FlushEncryptionInfo()
        {
            CMainClass supr = CMainClass.GetInstance();

            supr.FlushEncryptionInfo();
        }

        /// <summary>
        /// Sends at most one WM_COMMAND to the launcher window, with the command chosen from the
        /// bits of nEnable. If bit 0 or bit 1 is set, bit 0 picks uninstall and otherwise install.
        /// If both are clear, the lowest set bit among 0x04 to 0x8000 picks the command and its
        /// lParam. For example, 0x24 sends WM_BB_ENABLE_BACKUP with 1 and ignores 0x20, 0x03 sends
        /// uninstall, and 0 sends nothing. The method returns true whether or not the window was
        /// found.
        /// </summary>
        public bool NotifyLauncher(int nEnable)
        {
            const int WM_COMMAND = 0x0111;
            IntPtr pWnd;
            int i;
            int nTries = 8;

            // The post-decrement makes this loop look for the window nine times in a row (nTries
            // runs 8 down to 0), with no pause between tries.
            do
            {
                pWnd = (IntPtr)Module1.FindWindow("LauncherClass", null);
                if (pWnd != IntPtr.Zero)
                {
                    break;
                }
            }
            while (nTries-- > 0);

            if (pWnd != IntPtr.Zero)
            {
                // i keeps only bit 0. Later, a nonzero i inside the else branch means uninstall
                // rather than install.
                i = nEnable & 0x01;
                // Bits 0 and 1 take priority over every feature bit below: once either is set, the
                // install or uninstall message is sent and the feature bits are not looked at.
                if ((i == 0) && ((nEnable & 0x02) == 0))
                {
                    // The else-if chain sends only the first match, so callers that set several
                    // feature bits get only the lowest one handled. Some commands share an id and
                    // differ only in lParam, such as WM_BB_SHOW_AUTOLAUNCH with 1 for 0x10 and 4
                    // for 0x20.
                    if ((nEnable & 0x04) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_BACKUP,
                                                                                                 (IntPtr)1);
                    }
                    else if ((nEnable & 0x08) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_BOOT,
                                                                                               IntPtr.Zero);
                    }
                    else if ((nEnable & 0x10) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_SHOW_AUTOLAUNCH,
                                                                                                   (IntPtr)1);
                    }
                    else if ((nEnable & 0x20) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_SHOW_AUTOLAUNCH,
                                                                                                   (IntPtr)4);
                    }
                    else if ((nEnable & 0x40) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_RESTORE,
                                                                                                  IntPtr.Zero);
                    }
                    else if ((nEnable & 0x100) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_RESCUE,
                                                                                                 (IntPtr)1);
                    }
                    else if ((nEnable & 0x200) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_RESCUE,
                                                                                                 IntPtr.Zero);
                    }
                    else if ((nEnable & 0x400) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_SYSRESTORE,
                                                                                                     IntPtr.Zero);
                    }
                    else if ((nEnable & 0x4000) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_VSR,
                                                                                              (IntPtr)1);
                    }
                    else if ((nEnable & 0x8000) > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_REGEDIT,
                                                                                                  (IntPtr)1);
                    }

                }
                else
                {
                    // Reached when bit 0 or bit 1 is set. Bit 0 wins, so 0x03 still sends
                    // uninstall.
                    if (i > 0)
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_UNINSTALL,
                                                                                                    IntPtr.Zero);
                    }
                    else
                    {
                        Module1.SendMessage(pWnd, WM_COMMAND, (IntPtr)(int)LauncherMessages.WM_BB_ENABLE_INSTALL,
                                                                                                  IntPtr.Zero);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the drive letter, on the currently attached device, that matches a boot or system
        /// drive letter on the source device. Drive letters are matched by position: the index of
        /// the letter in pSourceDevice.szDriveLetters selects the same index in
        /// pCurrentDevice.szDriveLetters. One path serves machines without the external-restore
        /// flags. For external restore there is one path for bBootIni and one for the system
        /// folder. An empty string comes back when no letter can be chosen.
        /// </summary>
        public string GetBootDriveLetter(bool bBootIni)
        {
            CMainClass supr;
            CDevice pDevice;
            CDevice pSourceDevice;
            StringBuilder szDrive;
            String szBootPath;
            int i, k;
            string sDriveLetter;
            int nMax;

            supr = CMainClass.GetInstance();

            // Without either external-restore flag the boot drive is a drive of this machine, so
            // only the first character of a local path is looked up.
            if (((supr.nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_VISTA) == 0) &&
                ((supr.nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_XP) == 0))
            {
                supr = CMainClass.GetInstance();
                szDrive = new StringBuilder(64);
                szBootPath = "";

                // Only szBootPath[0] is used, as the letter to find. The boot.ini case always
                // looks for C, while the other case takes the letter of the system folder, e.g. C
                // from C:\Windows\system32.
                if (bBootIni)
                {
                    szBootPath = "C:\\boot.ini";
                }
                else
                {
                    szBootPath = System.Environment.SystemDirectory;
                }

                pSourceDevice = supr.pSourceDevice;
                if ((pSourceDevice != null) && (pSourceDevice.szDriveLetters != null))
                {
                    // Finds the index of the boot letter among the source letters. For example,
                    // with source "CD" and current "EF", a boot drive C gives i = 0, so the result
                    // is "E".
                    for (i = 0; i < pSourceDevice.szDriveLetters.Length; i++)
                    {
                        if (supr.pSourceDevice.szDriveLetters[i] == szBootPath[0])
                        {
                            break;
                        }
                    }
                    // A letter that is not found leaves i equal to the source count. It is checked
                    // against the current device's count, and any index the current device lacks
                    // falls back to its first letter.
                    if (i >= supr.pCurrentDevice.szDriveLetters.Length)
                    {
                        i = 0;
                    }
                    szDrive.Append(supr.pCurrentDevice.szDriveLetters[i]);
                }

                return szDrive.ToString();
            }


            // For external restore with bBootIni, the hidden boot partition is tried first. Only
            // when it yields no letter is a drive with the \Boot marker file searched for.
            if (bBootIni)
            {
                sDriveLetter = null;
                // The callee clears the stored BCD source letter and sets sDriveLetter only when
                // the current device's first partition is recorded as the hidden hibernate-boot
                // type.
                AccessHiddenBCDPartition(ref sDriveLetter);
                if (sDriveLetter == null)
                {
                    // Scans the source device's letters in order for the first one whose drive has
                    // Boot\memtest.exe. If none does, k ends equal to the letter count.
                    for (k = 0; k < supr.pSourceDevice.szDriveLetters.Length; k++)
                    {
                        szBootPath = supr.pSourceDevice.szDriveLetters.Substring(k, 1);
                        szBootPath += ":\\Boot\\memtest.exe";
                        if (new FileInfo(szBootPath).Exists)
                        {
                            break;
                        }
                    }
                    // When the found index exists on the current device it is used directly.
                    // Otherwise it is moved back by the difference in counts: source "CDEF",
                    // current "GHI" and a match on F (k = 3) give nMax = 1 and index 3 - 1 = 2,
                    // that is "I".
                    if (k < supr.pSourceDevice.szDriveLetters.Length)
                    {
                        if (k < supr.pCurrentDevice.szDriveLetters.Length)
                        {
                            sDriveLetter = supr.pCurrentDevice.szDriveLetters.Substring(k, 1);
                        }
                        else if (supr.pCurrentDevice.szDriveLetters.Length > 0)
                        {
                            nMax = supr.pSourceDevice.szDriveLetters.Length - supr.pCurrentDevice.szDriveLetters.Length;
                            sDriveLetter = supr.pCurrentDevice.szDriveLetters.Substring(supr.pCurrentDevice.szDriveLetters.Length - nMax, 1);
                        }
                    }
                    // No marker file, or a current device too short to map to, falls back to the
                    // current device's first letter.
                    if (sDriveLetter == null)
                    {
                        sDriveLetter = supr.pCurrentDevice.szDriveLetters.Substring(0, 1);
                    }
                }

                return sDriveLetter;
            }

            // External restore without bBootIni: the system folder's drive is mapped. Every device
            // and letter string is checked for null and emptiness first, and a failed check leaves
            // the result empty.
            supr = CMainClass.GetInstance();
            szDrive = new StringBuilder(64);
            szBootPath = System.Environment.SystemDirectory;

            pSourceDevice = supr.pSourceDevice;
            if ((pSourceDevice != null) && (pSourceDevice.szDriveLetters != null) &&
                                           (pSourceDevice.szDriveLetters.Length != 0))
            {
                pDevice = supr.pCurrentDevice;
                if ((pDevice != null) && (pDevice.szDriveLetters != null) && (pDevice.szDriveLetters.Length != 0) &&
                     (szBootPath != null))
                {
                    // A nonzero nRescueTransfer makes the method pick the current device's drive
                    // that already holds a Windows\System32\config folder, instead of mapping by
                    // index.
                    if (supr.pDevice.nRescueTransfer != 0)
                    {
                        for (i = 0; i < supr.pCurrentDevice.szDriveLetters.Length; i++)
                        {
                            // The "?" placeholder is overwritten with each candidate letter in
                            // turn, so "G" tests G:\Windows\System32\config. When no drive has the
                            // folder, index 0 is used.
                            StringBuilder repairdir = new StringBuilder("?:\\Windows\\System32\\config");
                            repairdir[0] = supr.pCurrentDevice.szDriveLetters[i];
                            if (System.IO.Directory.Exists(repairdir.ToString()))
                            {
                                break;
                            }
                        }
                        if (i >= supr.pCurrentDevice.szDriveLetters.Length)
                        {
                            i = 0;
                        }
                    }
                    else
                    {
                        // Looks for the system folder's letter among the source letters. A letter
                        // that is not found maps to index 0.
                        for (i = 0; i < supr.pSourceDevice.szDriveLetters.Length; i++)
                        {
                            if (supr.pSourceDevice.szDriveLetters[i] == szBootPath[0])
                            {
                                break;
                            }
                        }
                        if (i >= supr.pSourceDevice.szDriveLetters.Length)
                        {
                            i = 0;
                        }
                        else if (i >= supr.pCurrentDevice.szDriveLetters.Length)
                        {
                            if (supr.pSourceDevice.szDriveLetters.Length > supr.pCurrentDevice.szDriveLetters.Length)
                            {
                                k = supr.pSourceDevice.szDriveLetters.Length - supr.pCurrentDevice.szDriveLetters.Length;
                                i = supr.pCurrentDevice.szDriveLetters.Length - k;
                            }
                            else
                            {
                                i = (supr.pCurrentDevice.szDriveLetters.Length - 1);
                            }
                        }
                    }

                    // The two range checks cover the negative index the shift above can produce,
                    // as in the -1 case there. Such an index leaves the result an empty string.
                    if (i >= 0)
                    {
                        if (i < supr.pCurrentDevice.szDriveLetters.Length)
                        {
                            szDrive.Append(supr.pCurrentDevice.szDriveLetters[i]);
                        }
                    }
                }
            }

            return szDrive.ToString();
        }

        /// <summary>
        /// Looks in the registry for the formatter's record of the current device's first
        /// partition. Only if that partition is marked boot, diag and of the hibernate-boot type
        /// does it put the first character of Module1.mm's result into the ref argument. Otherwise
        /// the argument is left as the caller passed it. Callers test that argument, not the return
        /// value.
        /// </summary>
        public unsafe bool AccessHiddenBCDPartition(ref string b)
        {
            object objData;
            GalmeNia.CRegistryAccess reg;
            string pSubkey;
            StringBuilder strBackupDeviceAccessString;
            CMainClass supr;
            Byte[] bActive = null, bDiag = null, bType = null;
            bool rc = false;

            try
            {
                reg = GalmeNia.CRegistryAccess.GetInstance();
                supr = CMainClass.GetInstance();

                // The stored BCDSourceDriveLetter setting is removed at the start of every call,
                // before any check, so GetBCDSrcDriveLetterFromReg reads nothing after this runs
                // until something writes it again.
                reg.DeleteAppValue("Settings", "BCDSourceDriveLetter");

                // The key path is built from the current device's pAccessString inside the Device
                // subtree, aimed at the Formatter\Partition 1 subkey.
                strBackupDeviceAccessString = new StringBuilder(string.Format(@"Device\{0}\Formatter\Partition 1", supr.pCurrentDevice.pAccessString));

                // "Device\" is seven characters, so this drops the first four characters of the
                // access string itself. For example, "ABCDxyz" gives
                // Device\xyz\Formatter\Partition 1.
                strBackupDeviceAccessString.Remove(7, 4);

                pSubkey = strBackupDeviceAccessString.ToString();

                objData = reg.GetAppValue(pSubkey, "Boot", false);
                if (objData != null)
                {
                    bActive = (Byte[])objData;
                }

                objData = reg.GetAppValue(pSubkey, "Diag", false);
                if (objData != null)
                {
                    bDiag = (Byte[])objData;
                }

                objData = reg.GetAppValue(pSubkey, "Type", false);
                if (objData != null)
                {
                    bType = (Byte[])objData;
                }

                // Only the first byte of each binary value is tested. A value that is missing
                // leaves its array null, and indexing it throws into the catch below, which leaves
                // the argument untouched.
                if ((bActive[0] == 1) && (bDiag[0] == 1) && (bType[0] == (int)MBRPartitionTableEntry.MAKE_IA64_HIBERNATEBOOT))
                {
                    string szActualBootDrive = Module1.mm(Module1.GetBBOptions(), false);
                    // The first character of the returned string is taken only when that string is
                    // longer than the current device's letter string.
                    if (szActualBootDrive.Length > supr.pCurrentDevice.szDriveLetters.Length)
                    {
                        b = szActualBootDrive.Substring(0, 1);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the lookup here. The message is read into a local and not
                // reported, and the method goes on to return normally.
                string sError = e.Message;
            }

            return rc;
        }

        /// <summary>
        /// Lowers by one the first run of decimal digits in the string and keeps everything around
        /// it. For example, "Disk 12 Part" gives "Disk 11 Part", while "Disk 0" and "Disk 00" come
        /// back unchanged because the number is not above zero. A null string, a string with no
        /// digits (the parse then gets an empty string) or a number too large for a long ends in
        /// the catch, and the result is null.
        /// </summary>
        public string DecrementString(string strDriveString)
        {
            int nBegin = 0;
            int nEnd = 0;
            long nNumber;
            StringBuilder sbDriveString;
            StringBuilder sbRetBuffer;
            int nTemp;

            try
            {
                sbDriveString = new StringBuilder(strDriveString);

                // nBegin becomes the index of the first digit, or the string length when there is
                // no digit.
                while ((nBegin < strDriveString.Length) && (strDriveString[nBegin] < '0' || strDriveString[nBegin] > '9'))
                    ++nBegin;

                // nEnd counts the digits that follow in a row. It is a length, not an index:
                // "ab123c" gives nBegin = 2 and nEnd = 3.
                while ((nTemp = nBegin + nEnd) < strDriveString.Length && strDriveString[nTemp] >= '0' && strDriveString[nTemp] <= '9')
                    ++nEnd;

                sbRetBuffer = new StringBuilder(sbDriveString.ToString());
                // Cutting the prefix and then everything after nEnd characters leaves just the
                // digit run, e.g. "123".
                sbRetBuffer.Remove(0, nBegin);
                sbRetBuffer.Remove(nEnd, sbRetBuffer.Length - nEnd);
                nNumber = System.Convert.ToInt64(sbRetBuffer.ToString(), 10);

                if (nNumber > 0)
                {
                    --nNumber;
                    sbDriveString.Remove(nBegin, nEnd);
                    // The digits are replaced by the shorter or equal decimal form of the new
                    // number, so "x10y" becomes "x9y" and "x010y" becomes "x9y", since leading
                    // zeros are not kept.
                    sbDriveString.Insert(nBegin, Convert.ToString(nNumber));
                }

                return sbDriveString.ToString();

            }
            catch (Exception)
            {
                // something awful happened, don't do anything
            }

            return null;
        }

        /// <summary>
        /// Walks the GetLogicalDrives bit mask, where bit 0 is A, starting at bit 2 (C) so A and B
        /// are never offered. With drives A, C and D present the mask is 0x0D: bits 2 and 3 are
        /// set, bit 4 is clear, and the result is 'E'. If every letter from C to Z is in use the
        /// result is '\0'.
        /// </summary>
        public char GetFirstAvailableDriveLetter()
        {
            int nCurLetter = 0x04;
            char chLetter = 'C';
            int nDrives = Module1.GetLogicalDrives();

            do
            {
                if ((nDrives & nCurLetter) == 0)
                {
                    return chLetter;
                }
                nCurLetter *= 2;
                chLetter++;
            }
            while (chLetter <= 'Z');

            return '\0';
        }

        /// <summary>
        /// Only for external restore: returns the first source-device letter whose drive holds
        /// Boot\memtest.exe, or else the source device's first letter. Outside external restore, or
        /// without a source device, the result is null.
        /// </summary>
        public string GetSourceBCDDriveLetter()
        {
            CMainClass supr = CMainClass.GetInstance();
            int i;
            string sDriveLetter = null;
            string sBootPath;
            CDevice pSourceDevice;

            if (((supr.nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_VISTA) != 0) ||
                 (supr.nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_XP) != 0)
            {
                // supr has already been dereferenced in the flag test above, so a null singleton
                // never reaches this check.
                if (supr != null)
                {
                    pSourceDevice = supr.pSourceDevice;
                    if (pSourceDevice != null)
                    {
                        for (i = 0; i < pSourceDevice.szDriveLetters.Length; i++)
                        {
                            sBootPath = supr.pSourceDevice.szDriveLetters.Substring(i, 1);
                            sBootPath += ":\\Boot\\memtest.exe";
                            if (new FileInfo(sBootPath).Exists)
                            {
                                break;
                            }
                        }
                        if (i < supr.pSourceDevice.szDriveLetters.Length)
                        {
                            sDriveLetter = supr.pSourceDevice.szDriveLetters.Substring(i, 1);
                        }

                        if (sDriveLetter == null)
                        {
                            sDriveLetter = supr.pSourceDevice.szDriveLetters.Substring(0, 1);
                        }
                    }
                }
            }

            return sDriveLetter;
        }

        /// <summary>
        /// Reads the BCD source letter stored in Settings, only under the external-restore flags.
        /// In every other case, including a missing value, the result is an empty string rather
        /// than null.
        /// </summary>
        public string GetBCDSrcDriveLetterFromReg()
        {
            CMainClass supr = CMainClass.GetInstance();
            object objData;
            int nMajor;
            string sBCDDrive = "";

            nMajor = supr.nMajor;
            if ((nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_VISTA) != 0 ||
                 (nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_XP) != 0)
            {
                objData = GalmeNia.CRegistryAccess.GetInstance().GetAppValue("Settings", "BCDSourceDriveLetter", false);
                if (objData != null)
                {
                    sBCDDrive = objData.ToString();
                }
            }

            return sBCDDrive;
        }

        /// <summary>
        /// Sets the current user's ScreenSaveActive value to "0" (bDisable) or "1", and returns
        /// true only when it actually changed the value. For example, disabling while the value is
        /// "1" writes "0" and gives true, while disabling when it is already "0" or absent gives
        /// false. Enabling treats an absent value as inactive, so it writes "1" and returns true.
        /// </summary>
        public bool DisableScreenSaver(bool bDisable)
        {
            GalmeNia.CRegistryAccess reg;
            bool bScreenSaverActive = false;

            reg = GalmeNia.CRegistryAccess.GetInstance();

            object pMiscReturn = reg.GetMiscValue("HKEY_CURRENT_USER\\Control Panel\\Desktop", "ScreenSaveActive");

            if (pMiscReturn != null && string.Compare((string)pMiscReturn, "1") == 0)
            {
                bScreenSaverActive = true;
            }

            if (bDisable)
            {
                if (bScreenSaverActive)
                {
                    reg.SetMiscValue("HKEY_CURRENT_USER\\Control Panel\\Desktop", "ScreenSaveActive", "0");
                    return true;
                }
            }
            else
            {
                if (!bScreenSaverActive)
                {
                    reg.SetMiscValue("HKEY_CURRENT_USER\\Control Panel\\Desktop", "ScreenSaveActive", "1");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the boot.ini default entry and the menu timeout on the given drive, taking the
        /// entry text from boot.ini's own section that holds UserMode and FailSafe. Nothing is
        /// written unless the UserMode entry looks like an ARC path (contains "multi("). The method
        /// returns true once that check passes, even when the FailSafe entry is then missing and
        /// nothing is written.
        /// </summary>
        public bool UpdateFailSafeBootTimeout(char driveID, int timeout, bool bDefaultSafe)
        {
            string path;
            StringBuilder loader;
            StringBuilder tmp;
            bool ret = false;
            FileAttributes attributes;
            int n;

            path = string.Format("{0}:\\boot.ini", driveID);

            if (File.Exists(path))
            {
                loader = new StringBuilder(300);
                tmp = new StringBuilder(300);
                loader = loader.Append(path);

                // The file name is passed as the StringBuilder loader here, while the writes below
                // take the plain path string. Both name the same file.
                Module1.GetPrivateProfileString("BounceBack", "UserMode", null, tmp, (uint)tmp.Capacity, loader);

                if (tmp.ToString().IndexOf("multi(") != -1)
                {
                    // The attributes are saved and cleared so the profile writes can change the
                    // file. The same attributes are put back at the end of this branch, so
                    // boot.ini keeps them.
                    attributes = File.GetAttributes(path);
                    File.SetAttributes(path, FileAttributes.Normal);

                    // With bDefaultSafe the UserMode entry becomes the default. Otherwise the
                    // FailSafe entry does, but only if it too contains "multi(". In both cases the
                    // timeout is written as the plain decimal text of the timeout argument.
                    if (bDefaultSafe)
                    {
                        Module1.WritePrivateProfileString("boot loader", "default", tmp.ToString(), path);
                        n = timeout;
                        Module1.WritePrivateProfileString("boot loader", "timeout", n.ToString(), path);
                    }
                    else
                    {
                        // tmp is reused. The FailSafe text read into it replaces the UserMode text
                        // before the check below.
                        Module1.GetPrivateProfileString("BounceBack", "FailSafe", null, tmp, (uint)tmp.Capacity, loader);

                        if (tmp.ToString().IndexOf("multi(") != -1)
                        {
                            Module1.WritePrivateProfileString("boot loader", "default", tmp.ToString(), path);
                            n = timeout;
                            Module1.WritePrivateProfileString("boot loader", "timeout", n.ToString(), path);
                        }
                    }

                    File.SetAttributes(path, attributes);
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Runs the BcdUpdate helper with the given arguments and waits for it to end, returning
        /// its exit code. The build under the amd64 subfolder of the install folder is preferred,
        /// with the install folder itself as the fallback. A missing helper, or one that fails to
        /// start, gives 0, the same value as an exit code of 0.
        /// </summary>
        public int InvokeBcdUpdate(string szArguments)
        {
            Process proc;
            string sExePath;
            GalmeNia.CRegistryAccess reg;
            int ret = 0;

            reg = GalmeNia.CRegistryAccess.GetInstance();
            sExePath = reg.GetAppInstallFolder();

            // The install folder path is used as returned, so it has to end in a backslash for the
            // file name to join onto it.
            sExePath = sExePath + @"amd64\BcdUpdate.exe ";

            if (!File.Exists(sExePath))
            {
                sExePath = reg.GetAppInstallFolder();
                sExePath = sExePath + "BcdUpdate.exe ";
            }

            if (new FileInfo(sExePath).Exists)
            {
                // The path is wrapped in double quotes for FileName, so an install folder
                // containing spaces still names one file.
                string sFileName = string.Format("\"{0}\"", sExePath);
                proc = new Process();

                proc.StartInfo.FileName = sFileName.ToString();
                proc.StartInfo.Arguments = szArguments.ToString();

                // HasExited is tested before waiting so a helper that has already finished skips
                // the loop. Inside the loop, each 200 ms wait is followed by DoEvents, which keeps
                // this thread's window messages flowing until the helper ends.
                if (proc.Start())
                {
                    if (!proc.HasExited)
                    {
                        do
                        {
                            proc.WaitForExit(200);
                            Application.DoEvents();
                        }
                        while (!proc.HasExited);
                    }

                    ret = proc.ExitCode;
                    proc.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Works like InvokeBcdUpdate for the DriverUtil helper (amd64 build first, then the
        /// install folder, 0 when missing) but starts it without a console window.
        /// </summary>
        public int InvokeDriverUtil(string szArguments)
        {
            Process proc;
            string sExePath;
            GalmeNia.CRegistryAccess reg;
            int ret = 0;

            reg = GalmeNia.CRegistryAccess.GetInstance();
            sExePath = reg.GetAppInstallFolder();

            sExePath = sExePath + @"amd64\DriverUtil.exe ";

            if (!File.Exists(sExePath))
            {
                sExePath = reg.GetAppInstallFolder();
                sExePath = sExePath + "DriverUtil.exe ";
            }

            if (new FileInfo(sExePath).Exists)
            {
                string sFileName = string.Format("\"{0}\"", sExePath);
                proc = new Process();

                proc.StartInfo.FileName = sFileName.ToString();
                proc.StartInfo.Arguments = szArguments.ToString();
                // CreateNoWindow only takes effect together with UseShellExecute = false, which is
                // why both are set.
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.UseShellExecute = false;

                if (proc.Start())
                {
                    if (!proc.HasExited)
                    {
                        do
                        {
                            proc.WaitForExit(200);
                            Application.DoEvents();
                        }
                        while (!proc.HasExited);
                    }

                    ret = proc.ExitCode;
                    proc.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Runs GetSourceSize.exe from the install folder only, with no amd64 lookup, and returns
        /// its exit code, or 0 when the program is missing or did not start. Null or empty
        /// arguments leave the command line empty.
        /// </summary>
        public int InvokeGetSize(string szArguments)
        {
            Process proc;
            string sExePath;
            int ret = 0;

            sExePath = GalmeNia.CRegistryAccess.GetInstance().GetAppInstallFolder();
            sExePath = sExePath + "GetSourceSize.exe ";

            if (new FileInfo(sExePath).Exists)
            {
                string sFileName = string.Format("\"{0}\"", sExePath);
                proc = new Process();

                proc.StartInfo.FileName = sFileName.ToString();

                if (!String.IsNullOrEmpty(szArguments))
                {
                    proc.StartInfo.Arguments = szArguments.ToString();
                }

                if (proc.Start())
                {
                    if (!proc.HasExited)
                    {
                        do
                        {
                            proc.WaitForExit(200);
                            Application.DoEvents();
                        }
                        while (!proc.HasExited);
                    }

                    ret = proc.ExitCode;
                    proc.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// The size is exactly the helper's process exit code, so it is limited to what an int exit
        /// code can carry, and 0 also stands for a helper that did not run.
        /// </summary>
        public int GetBackupDataSize(string szPath)
        {
            int backupDataSize;

            backupDataSize = InvokeGetSize(szPath);

            return backupDataSize;
        }

        /// <summary>
        /// Shortens a string to exactly nMaxLength characters whose last three are dots; shorter or
        /// equal strings and null come back unchanged. For example, "abcdefghij" with 8 gives
        /// "abcde...". The '\0' written at index nMaxLength lies past the characters copied into
        /// the result, so it never appears in it.
        /// </summary>
        public string TruncatePath(string sz, int nMaxLength)
        {
            if (sz == null)
            {
                return null;
            }

            if (sz.Length > nMaxLength)
            {
                char[] p = sz.ToCharArray(0, sz.Length);
                p[nMaxLength - 3] = '.';
                p[nMaxLength - 2] = '.';
                p[nMaxLength - 1] = '.';
                p[nMaxLength] = '\0';
                return new string(p, 0, nMaxLength);
            }

            return sz;
        }

        /// <summary>
        /// Unscribbles at most the first 32 characters and checks each one by scribbling it back.
        /// Any character that does not come back as itself makes the method throw
        /// OverflowException. ScribbleChar only returns values up to 0xFF, so any character above
        /// 0xFF fails the check. A null string gives an empty result.
        /// </summary>
        public string ScrambleString(string pszString)
        {
            int i;
            char ch, ch1;
            StringBuilder psz = new StringBuilder(32);

            if (pszString != null)
            {
                for (i = 0; (i < pszString.Length) && (i < 32); i++)
                {
                    ch = UnScribbleChar(pszString[i]);
                    // Inserting at index i, which always equals the current length, appends the
                    // character.
                    psz.Insert(i, ch);

                    ch1 = ScribbleChar(ch);
                    if (ch1 != pszString[i])
                    {
                        throw new OverflowException();
                    }
                }
            }

            return psz.ToString();
        }

        /// <summary>
        /// Inverse of ScribbleChar: it rearranges the bit fields of the low byte of c, and the
        /// result fits in one byte. Traced through the masks, 0x90 gives 0x12 and 0x41 gives 0x41.
        /// </summary>
        public char UnScribbleChar(char c)
        {
            ushort ushB1, ushB2, ushB3, ushBSeven, ushBEight, ushBSix, ushBSix1;
            ushort ushVal;

            // Only the low 8 bits of c take part: every term below is masked with 0x0F or 0xC0, or
            // shifted and masked into the low byte.
            ushVal = (ushort)(c & 0x0F);
            ushBSix = (ushort)(((ushort)(ushVal << 2)) & 0x30);
            ushBSeven = (ushort)((ushBSix) + (c & 0xC0));

            ushB1 = (ushort)(((((c >> 2) & 0x0C) + (ushVal & 0x03)) << 0x04) & 0xF0);
            ushB1 = (ushort)((ushB1) | (((ushort)(ushBSeven & 0xF0)) >> (0x04)));

            ushBEight = (ushort)(ushB1 & 0XF0);
            ushBEight = (ushort)((((ushort)(ushBEight & 0xC0)) >> (2)) | (ushort)((ushBEight) << (2)) & 0xC0);

            ushB3 = (ushort)(((ushort)(ushB1)) & 0x0F);
            ushBSix1 = (ushort)(((ushort)(ushB3 & 0x0C)) >> (2));
            ushB2 = (ushort)(ushBSix1 | (((ushort)(ushB3 << 2)) & 0x0C) | ((ushort)(ushBEight)));

            return (char)ushB2;
        }

        /// <summary>
        /// Rearranges the bit fields of the low byte of c, ignoring higher bits, and returns a
        /// value from 0 to 0xFF, so Encrypt's byte cast loses nothing. For example, 0x12 gives 0x40
        /// after the high-nibble step, then ushB1 = 0x84, ushBSeven = 0x90 and ushBEight = 0, so
        /// the result is 0x90.
        /// </summary>
        public char ScribbleChar(char c)
        {
            ushort ushB1, ushB2, ushB3, ushBSeven, ushBEight;
            uint uiVal, uiValue;

            ushB2 = (ushort)((ushort)((c) & (0xF0)));
            // Because & binds tighter than |, this is ((hi & 0xC0) >> 2) | ((hi << 2) & 0xC0): the
            // two 2-bit fields of the high nibble change places. For example, 0x10 becomes 0x40.
            ushB2 = (ushort)(((ushort)(ushB2 & 0xC0)) >> (2) | (ushort)((ushB2) << (2)) & 0xC0);
            uiValue = (uint)((c) & 0x0F);
            uiVal = (uint)(uiValue * (uint)0x04);
            ushB1 = (ushort)((ushort)(((ushort)((ushort)(uiVal) << (0x04)) & 0xC0) | ((uiVal) & 0x30)) | (ushort)(ushB2 >> 4));
            ushB3 = (ushort)((ushB1) & (0x0F));
            ushBSeven = (ushort)(((ushort)(ushB3 << 2)) & (0x30) | (ushB1 & 0xC0));
            ushBEight = (ushort)((((ushB1 >> 2) & (0xFC)) + (ushB3 & 0x03)) & 0x0F);

            return (char)((ushBEight) | (ushBSeven & 0xF0));
        }

        /// <summary>
        /// Starts the program named by resource string BAPP0012 from the install folder with a "
        /// /DisplayIt!" switch, plus " /N" when a configuration page is given. For example, page 3
        /// gives " /DisplayIt! /3". With the autolaunch-without-schedule flag it is queued to run
        /// once at the current user's next logon instead of now.
        /// </summary>
        public void DisplayUnattendedMessage(int uiType, int uiConfigPage)
        {
            string sCommand;
            string sArgs;
            GalmeNia.CRegistryAccess reg;
            GalmeNia.ResourceLoader rl;


            reg = GalmeNia.CRegistryAccess.GetInstance();
            rl = GalmeNia.ResourceLoader.GetInstance();

            sCommand = reg.GetAppInstallFolder();
            sCommand = sCommand + rl.LoadUntranslatedString("BAPP0012");

            sArgs = " /DisplayIt!";

            if (uiConfigPage != 0)
            {
                sArgs = string.Format("{0} /{1}", sArgs, uiConfigPage);
            }

            if ((uiType & (int)CMainClass.eConstants.BACKUP_TYPE_AUTOLAUNCH_INVOKE_BUT_NO_SCHEDULE) != 0)
            {
                // RunOnce entries hold one command line, so the program path is quoted and the
                // arguments follow it. Windows runs such an entry at the next logon and removes
                // it.
                sCommand = string.Format("\"{0}\" {1}", sCommand, sArgs);
                reg.SetMiscValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", "BounceBack", sCommand);

            }
            else
            {
                Process.Start(sCommand, sArgs);
            }
        }

        /// <summary>
        /// Keeps the path up to and including its last backslash, but never cuts into the drive or
        /// UNC root. For example, "C:\dir\file.txt" gives "C:\dir\" and "\\srv\vol\a.txt" gives
        /// "\\srv\vol\".
        /// </summary>
        public string GetPathName(string pszPath)
        {
            int nLength = pszPath.Length, nPosition, nTemp;
            string sDestination;

            nPosition = pszPath.LastIndexOf('\\');

            if (pszPath.StartsWith(@"\\"))
            {
                sDestination = GetServerAndVolumeName(pszPath);
            }
            else
            {
                sDestination = GetDriveLetter(pszPath);
            }

            // When the last backslash sits inside the root, the cut moves to just after the root's
            // length, so the root is kept whole.
            nTemp = sDestination.Length;
            if (nPosition < nTemp)
            {
                nPosition = nTemp;
            }

            return pszPath.Remove(nPosition + 1, nLength - nPosition - 1);
        }

        /// <summary>
        /// Returns the root of a path: the server and volume for a UNC path starting with "\\",
        /// otherwise the drive letter and colon.
        /// </summary>
        public string GetDriveLetterOrServerAndVolumeName(string strPath)
        {
            string sVolume;

            if (strPath.StartsWith(@"\\"))
            {
                sVolume = GetServerAndVolumeName(strPath);
            }
            else
            {
                sVolume = GetDriveLetter(strPath);
            }

            return sVolume;
        }

        /// <summary>
        /// Keeps the first two characters, the letter and the colon, or the first six when the path
        /// has the "\\?\" prefix. For example, "C:\x" gives "C:" and "\\?\D:\x" gives "\\?\D:".
        /// </summary>
        public string GetDriveLetter(string strPath)
        {
            int p;

            if (strPath.StartsWith(@"\\?\"))
            {
                p = @"\\?\".Length + 2;  // length + 1 for drive letter + 1 for :
            }
            else
            {
                p = 2;  // 1 for drive letter + 1 for :
            }

            return strPath.Remove(p, strPath.Length - p);
        }

        /// <summary>
        /// Returns the part of a UNC path before the second backslash after the leading "\\". For
        /// example, "\\srv\vol\dir" gives "\\srv\vol". A path with only one backslash after the
        /// prefix, like "\\srv\vol", comes back whole, and one with none, like "\\srv", gives null.
        /// </summary>
        public string GetServerAndVolumeName(string strPath)
        {
            int n, nLength;
            bool bFoundOneSlash;
            string sPath = null;
            bool bFoundBothSlashes = false;

            bFoundOneSlash = false;
            nLength = strPath.Length;
            // Scanning starts after the two leading backslashes, which are assumed present and not
            // checked.
            n = @"\\".Length;
            if (n < nLength) do
                {
                    if (strPath[n] == '\\')
                    {
                        if (bFoundOneSlash)
                        {
                            sPath = strPath.Remove(n, nLength - n);
                            bFoundBothSlashes = true;
                            break;
                        }
                        bFoundOneSlash = true;
                    }
                    n++;
                }
                while (n < nLength);

            // Reaching the end after exactly one separator means the string is already just server
            // and volume.
            if (bFoundOneSlash && !bFoundBothSlashes)
            {
                if (n == nLength)
                {
                    sPath = strPath;
                }
            }

            return sPath;
        }

        /// <summary>
        /// Length of the root that GetDriveLetterOrServerAndVolumeName would return: 2 for "C:\x"
        /// and 9 for "\\srv\vol\x".
        /// </summary>
        public int GetLengthOfDriveLetterOrServerAndVolume(string strPath)
        {
            string pszResult;

            if (strPath.StartsWith(@"\\"))
            {
                pszResult = GetServerAndVolumeName(strPath);
            }
            else
            {
                pszResult = GetDriveLetter(strPath);
            }

            return pszResult.Length;
        }

        /// <summary>
        /// A path counts as a single file when it does not end in a backslash and has no * or ?
        /// anywhere. "C:\a\b.txt" is a file, "C:\a\*.txt" is not, and by these rules an empty
        /// string counts as a file.
        /// </summary>
        public bool IsAFile(string strPath)
        {
            if (strPath.EndsWith(@"\"))
            {
                return false;
            }

            return (strPath.LastIndexOfAny(@"*?".ToCharArray()) > -1) ? false : true; 
        }

        /// <summary>
        /// A folder is written either with a trailing backslash or as "\*.*". A bare "\*" or a
        /// folder name without a trailing backslash is not recognised.
        /// </summary>
        public bool IsAFolder(string strPath)
        {
            if (strPath.EndsWith(@"\"))
            {
                return true;
            }

            return (strPath.EndsWith(@"\*.*")) ? true : false;
        }

        /// <summary>
        /// True for a wildcard file pattern whose folder part is given. Once whole-folder forms and
        /// empty strings are excluded, the name after the last backslash (or the colon) must
        /// contain a ? or a * next to at least one letter, digit or listed symbol. For example,
        /// "C:\docs\*.txt" and "C:\docs\a?.doc" are true, while "C:\docs\*" and "report*" (no
        /// separator) are false.
        /// </summary>
        public bool IsAGroupOfFiles(string strPath)
        {
            string pszFirst;
            int p;

            if (strPath.EndsWith(@"\"))
            {
                return false;
            }

            if (strPath.EndsWith(@"\*.*"))
            {
                return false;
            }

            if (strPath.EndsWith(@"\*"))
            {
                return false;
            }

            if (strPath.Length == 0)
            {
                return false;
            }

            // A backslash wins over a colon, so "C:\x\*.log" takes its name after the backslash
            // and "C:*.log" takes it after the colon.
            if (strPath.LastIndexOf(@"\") > -1)
            {
                p = strPath.LastIndexOf(@"\") + 1;
            }
            else if (strPath.LastIndexOf(":") > -1)
            {
                p = strPath.LastIndexOf(":") + 1;
            }
            else
            {
                return false;
            }

            if (p == 0)
            {
                return false;
            }

            pszFirst = strPath.Substring(p);

            if (pszFirst.LastIndexOfAny("?".ToCharArray()) > -1)
            {
                return true;
            }

            // A lone "*" name was already rejected above, so here a * counts only alongside some
            // other character from these sets.
            if ((pszFirst.ToLower().LastIndexOfAny("abcdefghijklmnopqrstuvwxyz".ToCharArray()) > -1) ||
                (pszFirst.LastIndexOfAny("1234567890".ToCharArray()) > -1) ||
                (pszFirst.LastIndexOfAny("!@#$%^&-_.".ToCharArray()) > -1))
            {
                if (pszFirst.LastIndexOfAny("*".ToCharArray()) > -1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shuts down or restarts Windows with ExitWindowsEx flags. When the shutdown bit is set,
        /// the power-off bit is added so the machine also turns off.
        /// </summary>
        public void ShutDownSystem(int nFlags)
        {
            CUtil pUtil = this;
            
            if ((nFlags & 0x01) > 0)        // EWX_SHUTDOWN
            {
                nFlags |= 0x08;             // EWX_POWEROFF
            }

            // AdjustUserPrivileges' second argument is "disable", so false enables the shutdown
            // privilege for the call and true drops it again straight after.
            pUtil.AdjustUserPrivileges("SeShutdownPrivilege", false);
            Module1.ExitWindowsEx(nFlags, 0);
            pUtil.AdjustUserPrivileges("SeShutdownPrivilege", true);
        }
        
        /// <summary>
        /// Reads VersionNumber from the App Paths key named by BAPP0003 and returns null when it is
        /// absent. GetBuildNumberOnly below does the same for BuildNumber.
        /// </summary>
        public string GetVersionNumberOnly()
        {
            object pObj = null;
            GalmeNia.CRegistryAccess app = GalmeNia.CRegistryAccess.GetInstance();
            object myObj;
            string strActualRegistry;
            GalmeNia.ResourceLoader rl = GalmeNia.ResourceLoader.GetInstance();

            strActualRegistry = string.Format(("{0}\\{1}"), "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths", rl.LoadUntranslatedString("BAPP0003"));
            myObj = app.GetMiscValue(strActualRegistry, "VersionNumber");

            if (myObj != null)
            {
                pObj = myObj;
            }

            return (string)pObj;
        }

        public string GetBuildNumberOnly()
        {
            object pObj = null;
            GalmeNia.CRegistryAccess app = GalmeNia.CRegistryAccess.GetInstance();
            object myObj;
            string strActualRegistry;
            GalmeNia.ResourceLoader rl = GalmeNia.ResourceLoader.GetInstance();

            strActualRegistry = string.Format(("{0}\\{1}"), "HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Windows\\CurrentVersion\\App Paths", rl.LoadUntranslatedString("BAPP0003"));
            myObj = app.GetMiscValue(strActualRegistry, "BuildNumber");

            if (myObj != null)
            {
                pObj = myObj;
            }

            return (string)pObj;
        }

        /// <summary>
        /// Builds a closed rectangle with four quarter-circle corners. For example, a 100 x 50
        /// rectangle at the origin with radius 10 gives arcs in 20 x 20 boxes at (0,0), (80,0),
        /// (80,30) and (0,30). Radius 25 or more on that rectangle returns GetCapsule's shape, and
        /// radius 0 or less returns the plain rectangle.
        /// </summary>
        public GraphicsPath GetRoundedRect(RectangleF baseRect, float radius)
        {
            // if corner radius is less than or equal to zero, 
            // return the original rectangle 
            if (radius <= 0.0F)

            {

                GraphicsPath mPath = new GraphicsPath();
                mPath.AddRectangle(baseRect);
                mPath.CloseFigure();
                return mPath;
            }
            // if the corner radius is greater than or equal to 
            // half the width, or height (whichever is shorter) 
            // then return a capsule instead of a lozenge 
            if (radius >= (Math.Min(baseRect.Width, baseRect.Height)) * 0.5)
                return GetCapsule(baseRect);
            // create the arc for the rectangle sides and declare 
            // a graphics path object for the drawing 
            float diameter = radius * 2.0F;
            SizeF sizeF = new SizeF(diameter, diameter);
            RectangleF arc = new RectangleF(baseRect.Location, sizeF);
            GraphicsPath path = new GraphicsPath();
            // top left arc 
            path.AddArc(arc, 180, 90);
            // top right arc 
            arc.X = baseRect.Right - diameter;
            path.AddArc(arc, 270, 90);
            // bottom right arc 
            arc.Y = baseRect.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            // bottom left arc
            arc.X = baseRect.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Names the client log file inside the folder held in the ITConsole key's Path value. A
        /// nonzero "Send Flags - Pending" flag picks SecondaryBBLog.xml, otherwise
        /// PrimaryBBLog.xml. The names are appended directly, so Path has to end in a backslash,
        /// and without the key the result is null.
        /// </summary>
        public string ITGetClientLogFileName()
        {
            RegistryKey regKey;
            string installPath;
            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath);

            if (regKey == null)
            {
                return null;
            }

            installPath = regKey.GetValue("Path") as string;

            string logFileName;
            if (ITGetFlag("Send Flags - Pending") != 0)
            {
                logFileName = installPath + "SecondaryBBLog.xml";
            }
            else
            {
                logFileName = installPath + "PrimaryBBLog.xml";
            }

            regKey.Close();
            return logFileName;
        }
        
        /// <summary>
        /// Builds an id from the low 32 bits of the current time in ticks, as uppercase hex of at
        /// most 8 digits. The 50 ms pause means two calls in a row read clock values at least 50 ms
        /// apart, so their ids differ.
        /// </summary>
        public string GetUniqueLocalID()
        {
            Thread.Sleep(50);
            string uniqueLocalId = "";
            string tempId;
            uint curTime;
            DateTime dt = DateTime.Now;
            curTime = (uint)dt.Ticks;
            tempId = curTime.ToString("X");

            uniqueLocalId = uniqueLocalId + tempId;
            if (uniqueLocalId.Length > 16)
            {
                uniqueLocalId = uniqueLocalId.Substring(uniqueLocalId.Length - 16);
            }
            return uniqueLocalId;
        }

        /// <summary>
        /// True when the IT Status value under the registry path named by the ITConsole key's
        /// RegPath is nonzero. Any RegPath not starting with HKEY_LOCAL_MACHINE is treated as a
        /// current-user path. A missing ITConsole key, or no key at RegPath, gives false.
        /// </summary>
        public bool ISITEnable()
        {
            string regKeyPath;
            RegistryKey regKey;
            bool retVal = false;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath);

            if (regKey == null)
            {
                return false;
            }

            regKeyPath = regKey.GetValue("RegPath") as string;
            regKey.Close();

            if (regKeyPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                // The subkey should be of the form "SOFTWARE" and not "HKEY_LOCAL_MACHINE\\SOFTWARE",
                // which the registry would interpret as an invalid subkey.
                regKeyPath = regKeyPath.Replace("HKEY_LOCAL_MACHINE\\", "");
                regKey = Registry.LocalMachine.OpenSubKey(regKeyPath);
            }
            else
            {
                // The subkey should be of the form "SOFTWARE" and not "HKEY_CURRENT_USER\\SOFTWARE",
                // which the registry would interpret as an invalid subkey.
                regKeyPath = regKeyPath.Replace("HKEY_CURRENT_USER\\", "");
                regKey = Registry.CurrentUser.OpenSubKey(regKeyPath);
            }

            if (regKey == null)
            {
                return false;
            }

            // The default value 0 is the IT Status value 
            if ((int)regKey.GetValue("IT Status", 0) != 0)
            {
                retVal = true;
            }
            
            regKey.Close();
            return retVal;
        }

        /// <summary>
        /// A client counts as created once the ITConsole key holds a non-empty Client Database ID
        /// string.
        /// </summary>
        public bool ISITClientCreated()
        {
            RegistryKey regKey;
            string regKeyVal;
            bool retVal = false;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath);

            

            if (regKey != null)
            {
                regKeyVal = regKey.GetValue("Client Database ID") as string;
                if ((regKeyVal != null) &&
                    (regKeyVal.Length != 0))
                {
                    retVal = true;
                }
                regKey.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Writes an integer flag into the subkey that the code appends to RegPath, creating that
        /// subkey when it is missing. Without the ITConsole key nothing is written.
        /// </summary>
        public void ITSetFlag(string flagName, int nValue)
        {
            string regKeyPath;
            RegistryKey regKey;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath);

            if (regKey != null)
            {
                regKeyPath = regKey.GetValue("RegPath") as string;
                regKey.Close();

                if (regKeyPath.StartsWith("HKEY_LOCAL_MACHINE"))
                {
                    // The subkey should be of the form "SOFTWARE" and not "HKEY_LOCAL_MACHINE\\SOFTWARE",
                    // which the registry would interpret as an invalid subkey.
                    regKeyPath = regKeyPath.Replace("HKEY_LOCAL_MACHINE\\", "");
                    regKeyPath = regKeyPath + "\\";
                    regKeyPath = regKeyPath + "BounceBack";
                    regKey = Registry.LocalMachine.CreateSubKey(regKeyPath);
                }
                else
                {
                    // The subkey should be of the form "SOFTWARE" and not "HKEY_CURRENT_USER\\SOFTWARE",
                    // which the registry would interpret as an invalid subkey.
                    regKeyPath = regKeyPath.Replace("HKEY_CURRENT_USER\\", "");
                    regKeyPath = regKeyPath + "\\";
                    regKeyPath = regKeyPath + "BounceBack";
                    regKey = Registry.CurrentUser.CreateSubKey(regKeyPath);
                }

                if (regKey != null)
                {
                    regKey.SetValue(flagName, nValue);
                    regKey.Close();
                }
            }
        }

        /// <summary>
        /// Reads the integer flag that ITSetFlag writes, with 0 when the ITConsole key or the flag
        /// is missing. The subkey is opened with CreateSubKey, so a read also creates it when
        /// absent, and this needs write access to that hive.
        /// </summary>
        public int ITGetFlag(string flagName)
        {
            RegistryKey regKey;
            object regKeyVal;
            int retVal = 0;
            string regKeyPath;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath);

            if (regKey == null)
            {
                return 0;
            }

            regKeyPath = regKey.GetValue("RegPath") as string;
            regKey.Close();

            if (regKeyPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                // The subkey should be of the form "SOFTWARE" and not "HKEY_LOCAL_MACHINE\\SOFTWARE",
                // which the registry would interpret as an invalid subkey.
                regKeyPath = regKeyPath.Replace("HKEY_LOCAL_MACHINE\\", "");
                regKeyPath = regKeyPath + "\\";
                regKeyPath = regKeyPath + "BounceBack";
                regKey = Registry.LocalMachine.CreateSubKey(regKeyPath);
            }
            else
            {
                // The subkey should be of the form "SOFTWARE" and not "HKEY_CURRENT_USER\\SOFTWARE",
                // which the registry would interpret as an invalid subkey.
                regKeyPath = regKeyPath.Replace("HKEY_CURRENT_USER\\", "");
                regKeyPath = regKeyPath + "\\";
                regKeyPath = regKeyPath + "BounceBack";
                regKey = Registry.CurrentUser.CreateSubKey(regKeyPath);
            }
            
            if (regKey == null)
            {
                return 0;
            }
            
            regKeyVal = regKey.GetValue(flagName);

            if (regKeyVal != null)
            {
                // The stored value must be a DWORD, because the unboxing cast accepts only an int.
                retVal = (int)regKeyVal;
            }
            regKey.Close();

            return retVal;
        }

        /// <summary>
        /// Returns the Client Database ID string from the ITConsole key, or null when the key or
        /// the value is missing or not a string. ITGetClientLocalID below does the same for Client
        /// local ID.
        /// </summary>
        public string ITGetClientDataBaseID()
        {
            string retVal = null;            
            RegistryKey regKey;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath);

            if (regKey != null)
            {
                retVal = regKey.GetValue("Client Database ID") as string;
                regKey.Close();
            }

            return retVal;
        }

        public string ITGetClientLocalID()
        {
            string retVal = null;
            RegistryKey regKey;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath);

            if (regKey != null)
            {
                retVal = regKey.GetValue("Client local ID") as string;
                regKey.Close();
            }

            return retVal;
        }

        /// <summary>
        /// Opens the ITConsole key writable. When it does not exist nothing is stored and no error
        /// is raised; ITSetClientLocalID below behaves the same.
        /// </summary>
        public void ITSetClientDataBaseID(string ID)
        {
            RegistryKey regKey;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath, true);

            if (regKey != null)
            {
                regKey.SetValue("Client Database ID", ID);
                regKey.Close();
            }
        }
        
        public void ITSetClientLocalID(string ID)
        {
            RegistryKey regKey;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath, true);

            if (regKey != null)
            {
                regKey.SetValue("Client local ID", ID);
                regKey.Close();
            }
        }

        /// <summary>
        /// The default client configuration is the fixed text "true".
        /// </summary>
        public string ITGetClientDefaultConfig()
        {
            return "true";
        }

        /// <summary>
        /// Prepares the client log in XmlObj. For an existing file it hands the file name to
        /// XmlObj.CreateClient. For a new one it builds a Client record from the stored ids and
        /// hands it to XmlObj.CreateNewClient. The database id is optional, but without a local id
        /// no client is created and the result is false. Null arguments also give false.
        /// </summary>
        public bool ITOpenClientLogFile(string logFileName, ELVOFEN.XML XmlObj)
        {
            ELVOFEN.Client client;

            string clientLocalID, clientDatabaseID;
            
            bool result = false;

            if ((logFileName != null) && (XmlObj != null))
            {
                if (!System.IO.File.Exists(logFileName))
                {
                    client = new ELVOFEN.Client();

                    clientDatabaseID = this.ITGetClientDataBaseID();
                    if ((clientDatabaseID != null) && (clientDatabaseID.Length != 0))
                    {
                        client.m_CBase.databaseID = clientDatabaseID;
                    }

                    clientLocalID = this.ITGetClientLocalID();
                    if ((clientLocalID != null) && (clientLocalID.Length != 0))
                    {
                        client.m_CBase.LocalID = clientLocalID;

                        client.m_sLogFileName = logFileName;

                        result = XmlObj.CreateNewClient(client);
                    }
                }
                else
                {
                    result = XmlObj.CreateClient(logFileName);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the single instance on first call and returns the same one after. The private
        /// constructor leaves this, and the lazy checks in the decrypt and encrypt methods, as the
        /// only ways to get one.
        /// </summary>
        public static CUtil GetInstance()
        {
            if (s_pOnlyInstance == null)
            {
                s_pOnlyInstance = new CUtil();
            }

            return s_pOnlyInstance;
        }

        /// <summary>
        /// Copies szDir up to its first '\0' and joins it to the file name with one backslash. For
        /// example, "C:\dir" plus "a.txt" gives "C:\dir\a.txt". An empty folder gives "\a.txt", and
        /// a folder already ending in a backslash gets a second one.
        /// </summary>
        public string GetFilePath(string szDir, string szFileName)
        {
            int nCount;
            StringBuilder sb = new StringBuilder(300);
            nCount = 0;

            if ((szDir.Length > 0) && (szDir[0] != '\0'))
            {
                do
                {
                    ushort c = szDir[nCount];
                    sb.Insert(nCount, (char)c);
                    nCount++;
                }
                while ((nCount < szDir.Length) && (szDir[nCount] != '\0'));
            }

            return string.Format("{0}\\{1}", sb.ToString(), szFileName);
        }

        /// <summary>
        /// Parses the space-separated hex bytes that EncryptStr writes and unscribbles them into
        /// text. For example, "90 5 " gives bytes 0x90 and 0x05. A null string gives an empty
        /// result.
        /// </summary>
        public string Decrypt(string encryptedStr)
        {
            int nCount;
            int nCountX;
            int nReqSize;
            byte[] pszEncrypted;
            StringBuilder pszTemp;
            // The staging array holds at most 2000 bytes, and a longer input makes the store below
            // throw.
            byte[] pszEncryptedBak = new byte [2000];
            string strRet = "";

            if (encryptedStr != null)
            {
                if (s_pOnlyInstance == null)
                {
                    s_pOnlyInstance = new CUtil();
                }

                CUtil pUtil = s_pOnlyInstance;
                nCount = 0;
                nCountX = 0;

                if (nCount < encryptedStr.Length)
                {
                    do
                    {
                        pszTemp = new StringBuilder(8);

                        if (nCount < encryptedStr.Length)
                        {
                            // Collects one token up to the next space or the end of the string;
                            // the bounds check inside ends a final token that has no trailing
                            // space.
                            while (encryptedStr[nCount] != ' ')
                            {
                                ushort c = encryptedStr[nCount];
                                pszTemp.Append((char)c);
                                nCount++;

                                if (nCount >= encryptedStr.Length)
                                {
                                    break;
                                }
                            }
                        }

                        // Steps over the separating space. With a trailing space, as EncryptStr
                        // writes it, the outer loop ends right after the last token.
                        nCount++;
                        // Each token must be one or two hex digits. An empty token, such as two
                        // spaces in a row, or a value above ff makes Convert.ToByte throw.
                        pszEncryptedBak[nCountX] = Convert.ToByte(pszTemp.ToString(), 16);
                        nCountX++;
                    }
                    while (nCount < encryptedStr.Length);
                }

                // Copies the parsed bytes into an array of exactly the right length before
                // decoding.
                pszEncrypted = new byte[nCountX];

                nReqSize = 0;

                if (nReqSize < nCountX)
                {
                    do
                    {
                        pszEncrypted[nReqSize] = pszEncryptedBak[nReqSize];
                        nReqSize++;
                    }
                    while (nReqSize < nCountX);

                }

                strRet = pUtil.Decrypt(pszEncrypted);
            }

            return strRet;
        }

        /// <summary>
        /// Runs the shadow-copy helper for a backup and returns the status that the helper leaves
        /// in Settings\BBShadowStatus, not its exit code. For example, type "full", level "2" and
        /// state file C:\s.dat give the switches /full /verbosity=2 /statefile="C:\s.dat". Whatever
        /// the result, it is written back to the same value before returning.
        /// </summary>
        public int ExecuteShadowCopy(string szStateFile, string szBackupType, string szLogLevel)
        {
            Process proc;
            string szShadowCopyPath;
            int nMajor;
            int err = (int)CMainClass.BBSHADOW_ERROFFSET.ALERTED_ERROR_STATUS;
            string szSwitch;
            object objData;
            CMainClass supr = CMainClass.GetInstance();
            GalmeNia.CRegistryAccess reg;

            // The status is preset to ALERTED_ERROR_STATUS, so a helper that ends without writing
            // its own status is read back as that error.
            GalmeNia.CRegistryAccess.GetInstance().SetAppValue("Settings", "BBShadowStatus", (int)CMainClass.BBSHADOW_ERROFFSET.ALERTED_ERROR_STATUS);

            reg = GalmeNia.CRegistryAccess.GetInstance();
            szShadowCopyPath = "";

            nMajor = supr.nMajor;

            // Under an external-restore flag, including hibernate boot, the amd64 build is tried
            // first. Otherwise the path stays empty, which never exists, so the checks below pick
            // the build.
            if (((nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_XP) != 0) ||
                 (nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_VISTA) != 0 ||
                 (nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_HIBERNATEBOOT) != 0)
            {
                szShadowCopyPath = reg.GetAppInstallFolder() + @"amd64\BBShadow.exe ";
            }

            // With neither the XP nor the Vista restore flag set, the XP build is preferred over
            // the plain one. With either flag set, only the plain build in the install folder is
            // tried.
            if (!File.Exists(szShadowCopyPath))
            {
                nMajor = supr.nMajor;
                if ((nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_XP) == 0 &&
                     (nMajor & (int)CMainClass.eConstants.MAJOR_EXTERNAL_RESTORE_VISTA) == 0)
                {
                    szShadowCopyPath = reg.GetAppInstallFolder() + "BBShadowXP.exe ";

                    if (!File.Exists(szShadowCopyPath))
                    {
                        szShadowCopyPath = reg.GetAppInstallFolder() + "BBShadow.exe ";
                    }
                }
                else
                {
                    szShadowCopyPath = reg.GetAppInstallFolder() + "BBShadow.exe ";
                }
            }

            if (File.Exists(szShadowCopyPath))
            {
                string szFileName = string.Format("\"{0}\" ", szShadowCopyPath);

                szSwitch = string.Format(" /{0} /verbosity={1} /statefile=\"{2}\"", szBackupType, szLogLevel, szStateFile);
                proc = new Process();

                proc.StartInfo.FileName = szFileName.ToString();
                proc.StartInfo.Arguments = szSwitch.ToString();
                proc.StartInfo.UseShellExecute = false;

                if (proc.Start())
                {
                    if (!proc.HasExited)
                    {
                        do
                        {
                            proc.WaitForExit(200);
                            Application.DoEvents();
                        }
                        while (!proc.HasExited);
                    }

                    proc.Close();
                    // A helper that starts but never writes the value leaves the preset error in
                    // place. A start that fails also keeps it.
                    objData = GalmeNia.CRegistryAccess.GetInstance().GetAppValue("Settings", "BBShadowStatus", false);
                    if (objData != null)
                    {
                        err = Convert.ToInt32(objData);
                    }
                }
            }
            else
            {
                // No helper build was found, which is reported as a process failure.
                err = (int)CMainClass.BBSHADOW_ERROFFSET.BBSHADOW_PROCESS_FAILURE;
            }

            GalmeNia.CRegistryAccess.GetInstance().SetAppValue("Settings", "BBShadowStatus", err);

            return err;
        }

        /// <summary>
        /// Runs the exchange helper with the backup path as a switch and returns its exit code. A
        /// missing helper gives BBSHADOW_PROCESS_FAILURE, and a start that fails gives
        /// ALERTED_ERROR_STATUS.
        /// </summary>
        public int ExecuteVssExchange(string szBackupPath)
        {
            Process proc;
            string szVssExchangePath;
            int err = (int)CMainClass.BBSHADOW_ERROFFSET.ALERTED_ERROR_STATUS;
            CMainClass supr = CMainClass.GetInstance();
            GalmeNia.CRegistryAccess reg;

            reg = GalmeNia.CRegistryAccess.GetInstance();
            szVssExchangePath = reg.GetAppInstallFolder();
            szVssExchangePath = szVssExchangePath + "BBVssExchange.exe";

            if (File.Exists(szVssExchangePath))
            {
                string szArguments;
                string szFileName = string.Format("\"{0}\" ", szVssExchangePath);

                // The path follows a slash as one switch, e.g. " /D:\Backups ", so a path
                // containing spaces is split by the receiving program.
                szArguments = string.Format(" /{0} ", szBackupPath);
                proc = new Process();

                proc.StartInfo.FileName = szFileName.ToString();
                proc.StartInfo.Arguments = szArguments.ToString();
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;

                if (proc.Start())
                {
                    if (!proc.HasExited)
                    {
                        do
                        {
                            proc.WaitForExit(200);
                            Application.DoEvents();
                        }
                        while (!proc.HasExited);
                    }

                    err = proc.ExitCode;
                    proc.Close();
                }
            }
            else
            {
                err = (int)CMainClass.BBSHADOW_ERROFFSET.BBSHADOW_PROCESS_FAILURE;
            }

            return err;
        }

        /// <summary>
        /// Maps the install folder's drive letter to the matching letter on the current device by
        /// position among the source device's letters. For example, source "CDE", current "FG" and
        /// an install on E give i = 2, past current's end, so it moves back by 3 - 2 = 1 to index
        /// 1, "G". A letter not on the source device comes back unchanged.
        /// </summary>
        public string GetAppInstallDriveLetterInBackupDevice()
        {
            CMainClass supr = CMainClass.GetInstance();
            int i;
            string szAppDrive;
            int m;
            CDevice pSourceDevice;

            szAppDrive = GalmeNia.CRegistryAccess.GetInstance().GetAppInstallFolder().Substring(0, 1);

            pSourceDevice = supr.pSourceDevice;
            if ((pSourceDevice != null) && (pSourceDevice.szDriveLetters.Length != 0))
            {
                m = supr.pSourceDevice.szDriveLetters.Length;
            }
            else
            {
                m = 0;
            }

            for (i = 0; i < m; i++)
            {
                if (szAppDrive[0] == supr.pSourceDevice.szDriveLetters[i])
                {
                    break;
                }
            }

            if (i < m)
            {
                if (i < supr.pCurrentDevice.szDriveLetters.Length)
                {
                    szAppDrive = supr.pCurrentDevice.szDriveLetters.Substring(i, 1);
                }
                else if (supr.pCurrentDevice.szDriveLetters.Length > 0)
                {
                    int advanceDrives = supr.pSourceDevice.szDriveLetters.Length - supr.pCurrentDevice.szDriveLetters.Length;
                    szAppDrive = supr.pCurrentDevice.szDriveLetters.Substring(supr.pCurrentDevice.szDriveLetters.Length - advanceDrives, 1);
                }
            }

            return szAppDrive;
        }

        /// <summary>
        /// Finds the first listed backup whose set is a system backup and reports whether that
        /// set's ScanComplete value is "1". nSetNumber counts from 1, so set 3 is pBackup[2] and
        /// the key "Set 3". A null list, or one with no system backup, gives false.
        /// </summary>
        public bool IsIncrementalSystemBackup(CBackupList bsl)
        {
            int nPosition;
            CMainClass supr;
            string szSetString;
            uint nSetNumber;
            object objData;
            bool ret = false;

            if (bsl != null)
            {
                supr = CMainClass.GetInstance();

                for (nPosition = 0; nPosition < bsl.BackupItemCount; nPosition++)
                {
                    if (supr.pBackup[(int)bsl[nPosition].nSetNumber - 1].SystemBackup)
                    {
                        break;
                    }
                }

                if (nPosition < bsl.BackupItemCount)
                {
                    nSetNumber = bsl[nPosition].nSetNumber;
                    szSetString = string.Format("Set {0}", nSetNumber.ToString());

                    objData = GalmeNia.CRegistryAccess.GetInstance().GetAppValue(szSetString, "ScanComplete", false);
                    if ((objData != null) && (string.Compare(objData.ToString(), "1") == 0))
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Only under the XP rescue flag: puts the program's ntdetect.bb in place of NTDETECT.COM
        /// on the given drive. Any failure is logged when a log is open, and then the result is
        /// false.
        /// </summary>
        public bool ReplaceNtDetect(string drive)
        {
            string bbNtDetect;
            string taldarenNtDetect;
            CMainClass supr;
            bool ret = false;

            try
            {
                supr = CMainClass.GetInstance();

                if (supr != null)
                {
                    if ((supr.nMajor & (int)CMainClass.eConstants.MAJOR_RESCUE_XP) != 0)
                    {
                        string sAppInstallPath = System.IO.Path.Combine(GalmeNia.CRegistryAccess.GetInstance().GetAppInstallFolder(), "ntdetect.bb");

                        taldarenNtDetect = string.Format("{0}:\\ntdetect.taldaren", drive);
                        bbNtDetect = string.Format("{0}:\\ntdetect.com", drive);

                        // if ntdetect.taldaren doesn't already exist...
                        if (!System.IO.File.Exists(taldarenNtDetect))
                        {
                            // save the original NTDETECT.COM as NTDETECT.TALDAREN
                            System.IO.File.Move(bbNtDetect, taldarenNtDetect);
                        }

                        // copy BB's ntdetect to the external drive's ntdetect.com
                        System.IO.File.Copy(sAppInstallPath, bbNtDetect, true);

                        // make BB's ntdetect.com read-only, hidden and system
                        System.IO.File.SetAttributes(bbNtDetect, FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System);

                        ret = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Logging is skipped when no log is open, and the exception is swallowed either
                // way.
                if (CLog.GetLogAddress() != null)
                {
                    CLog.Message(string.Format("Unable to replace NTDETECT.COM: {0}", e.Message), (int)CLog.eMessages.LOG_ERROR);
                }
            }

            return ret;
        }

        /// <summary>
        /// Walks the Device subkeys by index until one has a nonzero first byte in SelectedDevice
        /// (bSelectedDevice) or SourceDrive. It then reads that key's DeviceString into the ref
        /// argument. The result is true whenever a key matched, even when DeviceString is missing
        /// and the argument is left unchanged.
        /// </summary>
        public bool GetDeviceStringFromRegistry(bool bSelectedDevice, ref string szDeviceString)
        {
            string strDrive;
            object objData;
            GalmeNia.CRegistryAccess registry;
            Byte[] serverdrive = null;
            int i;

            registry = GalmeNia.CRegistryAccess.GetInstance();

            object pObj;
            bool res = false;

            strDrive = registry.EnumerateRegKey("Device", 0, true);
            i = 1;

            while (strDrive != null)
            {
                strDrive = "Device\\" + strDrive;
                serverdrive = null;

                if (bSelectedDevice)
                {
                    objData = registry.GetAppValue(strDrive, "SelectedDevice", true);
                    if (objData != null)
                    {
                        serverdrive = (Byte[])objData;
                    }
                }
                else
                {
                    objData = registry.GetAppValue(strDrive, "SourceDrive", true);
                    if (objData != null)
                    {
                        serverdrive = (Byte[])objData;
                    }
                }

                if ((serverdrive != null) && (serverdrive[0] != 0))
                {
                    break;
                }

                // Enumeration ends when EnumerateRegKey returns null for the next index, which
                // leaves strDrive null and the result false.
                strDrive = registry.EnumerateRegKey("Device", i, true);
                i++;
            }

            if (strDrive != null)
            {
                pObj = registry.GetAppValue(strDrive, "DeviceString", true);
                if (pObj != null)
                {
                    szDeviceString = pObj as string;
                }
                res = true;
            }
            return res;
        }

        /// <summary>
        /// Reads Settings\Setup UserCode, parses it as Decrypt(string) does, and appends the
        /// unscribbled text to sbUser, so any existing content of sbUser is kept in front. It
        /// returns false when no UserCode is stored.
        /// </summary>
        public bool GetUserPassword(System.Text.StringBuilder sbUser)
        {
            int nCount;
            int nCountX;
            int nReqSize;
            string strUserCode;
            byte[] pszEncrypted;
            StringBuilder pszTemp;
            byte[] pszEncryptedBak = new byte[2000];

            object objData = GalmeNia.CRegistryAccess.GetInstance().GetAppValue(("Settings\\Setup"), "UserCode", false);
            if (objData != null)
            {
                // A stored value that is not a string becomes null here, and the Length test below
                // then throws.
                strUserCode = objData as string;

                if (s_pOnlyInstance == null)
                {
                    s_pOnlyInstance = new CUtil();
                }

                CUtil pUtil = s_pOnlyInstance;
                nCount = 0;
                nCountX = 0;

                if (nCount < strUserCode.Length)
                {
                    do
                    {
                        pszTemp = new StringBuilder(8);

                        if (nCount < strUserCode.Length)
                        {
                            while (strUserCode[nCount] != ' ')
                            {
                                ushort c = strUserCode[nCount];
                                pszTemp.Append((char)c);
                                nCount++;

                                if (nCount >= strUserCode.Length)
                                {
                                    break;
                                }
                            }
                        }

                        nCount++;
                        pszEncryptedBak[nCountX] = Convert.ToByte(pszTemp.ToString(), 16);
                        nCountX++;
                    }
                    while (nCount < strUserCode.Length);
                }

                pszEncrypted = new byte[nCountX];

                nReqSize = 0;

                if (nReqSize < nCountX)
                {
                    do
                    {
                        pszEncrypted[nReqSize] = pszEncryptedBak[nReqSize];
                        nReqSize++;
                    }
                    while (nReqSize < nCountX);

                }

                sbUser.Append(pUtil.Decrypt(pszEncrypted));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the stored UserCode, still scribbled, into the IDE Setting value of the Device
        /// subkey whose DeviceString equals the current device's access string, and marks
        /// SecurityUtilized as YES at the top of the program's key. The hex parsing is the same as
        /// in Decrypt(string), but the bytes are stored without being unscribbled. With no UserCode
        /// or no matching device the result is false.
        /// </summary>
        public bool SetPasswordToRegistryForAutoLaunch()
        {
            int nCount;
            int nCountX;
            string[] strMyKey;
            string strUserCode;
            string strKey;
            byte[] pszEncrypted;
            byte[] pszEncryptedBak = new byte[2000];
            StringBuilder pszTemp;
            GalmeNia.CRegistryAccess registry;
            int nReqSize;
            object objData;
            object objCode;
            bool bResult = false;

            CMainClass supr = CMainClass.GetInstance();

            registry = GalmeNia.CRegistryAccess.GetInstance();
            objCode = registry.GetAppValue(("Settings\\Setup"), "UserCode", false);

            if (objCode != null)
            {
                strMyKey = registry.EnumerateAllRegKeys("Device", true);
                if (s_pOnlyInstance == null)
                {
                    s_pOnlyInstance = new CUtil();
                }

                strUserCode = objCode as string;

                nCount = 0;
                nCountX = 0;

                if (nCount < strUserCode.Length)
                {
                    do
                    {
                        pszTemp = new StringBuilder(8);

                        if (nCount < strUserCode.Length)
                        {
                            while (strUserCode[nCount] != ' ')
                            {
                                ushort c = strUserCode[nCount];
                                pszTemp.Append((char)c);

                                nCount++;

                                if (nCount >= strUserCode.Length)
                                {
                                    break;
                                }
                            }
                        }

                        nCount++;
                        pszEncryptedBak[nCountX] = Convert.ToByte(pszTemp.ToString(), 16);
                        nCountX++;
                    }
                    while (nCount < strUserCode.Length);
                }

                pszEncrypted = new byte[nCountX];
                nReqSize = 0;
                if (nReqSize < nCountX)
                {
                    do
                    {
                        pszEncrypted[nReqSize] = pszEncryptedBak[nReqSize];
                        nReqSize++;
                    }
                    while (nReqSize < nCountX);
                }

                if (strMyKey != null)
                {
                    int i = 0;
                    strKey = null;

                    while (i < strMyKey.Length)
                    {
                        strKey = "Device\\" + strMyKey[i];

                        objData = registry.GetAppValue(strKey, "DeviceString", false);

                        // Equals on the boxed registry value compares against pAccessString, so
                        // the match holds only when both are strings with the same text.
                        if ((objData != null) && (objData.Equals(supr.pCurrentDevice.pAccessString)))
                        {
                            break;
                        }

                        i++;
                    }

                    if (i < strMyKey.Length)
                    {
                        registry.SetAppValue((strKey), "IDE Setting", (pszEncrypted));
                        bResult = true;
                        registry.SetAppValue("", "SecurityUtilized", "YES");
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// Scribbles the text and writes each byte as lowercase hex followed by a space, leaving
        /// out a zero high nibble. For example, bytes 0x90 and 0x05 give "90 5 ". Decrypt(string)
        /// reads this form back, and null gives an empty string.
        /// </summary>
        public string EncryptStr(string decryptedStr)
        {
            int nCount;
            byte[] pszEncrypted;
            string encryptedStr = "";
            byte nFirst = 0, nSecond = 0;

            if (decryptedStr != null)
            {
                if (s_pOnlyInstance == null)
                {
                    s_pOnlyInstance = new CUtil();
                }

                pszEncrypted = s_pOnlyInstance.Encrypt(decryptedStr);
                nCount = 0;

                if (nCount < pszEncrypted.Length)
                {
                    do
                    {
                        nFirst = (byte)((pszEncrypted[nCount] & 0XF0) >> 4);
                        nSecond = (byte)((pszEncrypted[nCount] & 0X0F));

                        if (nFirst != 0)
                        {
                            encryptedStr += Convert.ToString(nFirst, 16);
                        }

                        encryptedStr += Convert.ToString(nSecond, 16);
                        encryptedStr += " ";
                        nCount++;
                    }
                    while (nCount < pszEncrypted.Length);
                }
            }

            return encryptedStr;
        }

        /// <summary>
        /// Compares only the day of the year with the stored RegistryLastDay, so a stored 45 also
        /// matches day 45 of a later year. A missing value reads as 0, which no DayOfYear (1 to
        /// 366) equals.
        /// </summary>
        public bool IsTodayBackupRegistryYet()
        {
            object objData;
            bool ret = false;
            GalmeNia.CRegistryAccess reg = GalmeNia.CRegistryAccess.GetInstance();
            int nDay;
            int nRegistryLastDay;
            DateTime now = DateTime.Now;

            nDay = now.DayOfYear;
            objData = reg.GetAppValue("Settings", "RegistryLastDay", false);
            nRegistryLastDay = (objData != null) ? (int)objData : 0;

            if (nRegistryLastDay == nDay)
            {
                ret = true;
            }

            return ret;
        }

        // Windows' own check: is the user of this process a member of the Administrators group?
        public static unsafe bool IsUserAdmin()
        {
            // Authority 5 with the two RIDs 0x20 (32) and 0x220 (544) form the well-known
            // Administrators group SID, S-1-5-32-544.
            byte[] ntAuthority = { 0, 0, 0, 0, 0, 5 };      // SECURITY_NT_AUTHORITY
            void* pAdministrators = null;
            int bIsMember = 0;
            bool bAdmin = false;

            fixed (byte* pAuthority = ntAuthority)
            {
                // SECURITY_BUILTIN_DOMAIN_RID, DOMAIN_ALIAS_RID_ADMINS
                if (Module1.AllocateAndInitializeSid(pAuthority, 2, 0x20, 0x220, 0, 0, 0, 0, 0, 0, &pAdministrators) != 0)
                {
                    if (Module1.CheckTokenMembership(0, pAdministrators, &bIsMember))
                    {
                        bAdmin = (bIsMember != 0);
                    }
                    Module1.FreeSid(pAdministrators);
                }
            }

            return bAdmin;
        }

        // Turns a privilege of this process on, or off again with bDisable.
        public unsafe bool AdjustUserPrivileges(string szPrivilege, bool bDisable)
        {
            TokenPrivileges.TOKENP tp;
            IntPtr hToken;
            IntPtr oldState = IntPtr.Zero;

            // The token is opened with AdjustPrivileges and Query access, the rights the
            // adjustment needs.
            hToken = System.Security.Principal.WindowsIdentity.GetCurrent(
                System.Security.Principal.TokenAccessLevels.AdjustPrivileges | System.Security.Principal.TokenAccessLevels.Query).Token;

            tp.PrivilegeCount = 1;
            // Only one privilege is changed; 0x02 enables it and 0 turns it off.
            tp.Attributes = bDisable ? 0 : 0x02;           // SE_PRIVILEGE_ENABLED
            if (!Module1.LookupPrivilegeValue(null, szPrivilege, &tp.Luid))
            {
                return false;
            }

            return Module1.AdjustTokenPrivileges(hToken, false, &tp, 0, ref oldState, IntPtr.Zero);
        }

        // The passwords kept in the registry (Settings\Setup UserCode, a device's IDE Setting)
        // are scribbled a character to a byte.
        public byte[] Encrypt(string decryptedStr)
        {
            // One byte per character: only each character's low byte takes part, so text beyond
            // 0xFF does not survive a round trip.
            byte[] pszEncrypted = new byte[decryptedStr.Length];

            for (int i = 0; i < decryptedStr.Length; i++)
            {
                pszEncrypted[i] = (byte)ScribbleChar(decryptedStr[i]);
            }

            return pszEncrypted;
        }

        /// <summary>
        /// Unscribbles each byte into one character, the reverse of Encrypt for characters up to
        /// 0xFF.
        /// </summary>
        public string Decrypt(byte[] pszEncrypted)
        {
            StringBuilder sb = new StringBuilder(pszEncrypted.Length);

            for (int i = 0; i < pszEncrypted.Length; i++)
            {
                sb.Append(UnScribbleChar((char)pszEncrypted[i]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same as the four-argument form, with the working folder left at its default.
        /// </summary>
        public bool LaunchNewProcess(string szPath, string szArguments, bool bWait)
        {
            return LaunchNewProcess(szPath, szArguments, bWait, null);
        }

        // Starts a program of the install, if it is there; bWait waits until it has ended.
        public bool LaunchNewProcess(string szPath, string szArguments, bool bWait, string szWorkingFolder)
        {
            Process proc;

            // Returns false without starting anything when the file is missing or the start fails.
            // Otherwise it returns true, and the program's exit code is not reported.
            if (!new FileInfo(szPath).Exists)
            {
                return false;
            }

            proc = new Process();
            proc.StartInfo.FileName = szPath;
            if (!String.IsNullOrEmpty(szArguments))
            {
                proc.StartInfo.Arguments = szArguments;
            }
            if (szWorkingFolder != null)
            {
                proc.StartInfo.WorkingDirectory = szWorkingFolder;
            }
            proc.StartInfo.UseShellExecute = false;

            if (!proc.Start())
            {
                return false;
            }

            // Without bWait the method returns as soon as the program has started; Close only
            // releases this Process object and leaves the program running.
            if (bWait)
            {
                while (!proc.HasExited)
                {
                    proc.WaitForExit(200);
                    Application.DoEvents();
                }
            }
            proc.Close();

            return true;
        }

        // A rectangle with round ends: two half circles joined along its longer side.
        public GraphicsPath GetCapsule(RectangleF baseRect)
        {
            // For example, a 100 x 40 rectangle gives diameter 40, with a left half circle in the
            // box at x = 0 and a right one at x = 60. A square gives a full circle.
            GraphicsPath path = new GraphicsPath();
            float diameter;
            RectangleF arc;

            if (baseRect.Width > baseRect.Height)
            {
                diameter = baseRect.Height;
                arc = new RectangleF(baseRect.Location, new SizeF(diameter, diameter));
                path.AddArc(arc, 90, 180);
                arc.X = baseRect.Right - diameter;
                path.AddArc(arc, 270, 180);
            }
            else if (baseRect.Width < baseRect.Height)
            {
                diameter = baseRect.Width;
                arc = new RectangleF(baseRect.Location, new SizeF(diameter, diameter));
                path.AddArc(arc, 180, 180);
                arc.Y = baseRect.Bottom - diameter;
                path.AddArc(arc, 0, 180);
            }
            else
            {
                path.AddEllipse(baseRect);
            }
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Same as GetVersionNumberOnly.
        /// </summary>
        public string GetVersionNumber()
        {
            return GetVersionNumberOnly();
        }

        // The configuration the IT console gave this client, kept with its flags.
        public string ITGetClientConfigID()
        {
            RegistryKey regKey;
            string regKeyPath;
            string retVal = null;

            string configFilePath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
            regKey = Registry.LocalMachine.OpenSubKey(configFilePath);

            if (regKey == null)
            {
                return null;
            }

            regKeyPath = regKey.GetValue("RegPath") as string;
            regKey.Close();

            if (regKeyPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                // Opened read-only, unlike ITGetFlag, so a missing subkey just gives null and is
                // not created.
                regKey = Registry.LocalMachine.OpenSubKey(regKeyPath.Replace("HKEY_LOCAL_MACHINE\\", "") + "\\BounceBack");
            }
            else
            {
                regKey = Registry.CurrentUser.OpenSubKey(regKeyPath.Replace("HKEY_CURRENT_USER\\", "") + "\\BounceBack");
            }

            if (regKey != null)
            {
                retVal = regKey.GetValue("ConfigID") as string;
                regKey.Close();
            }

            return retVal;
        }

        // Sizes of backed up data, in units of 1024 bytes, cut (not rounded) to two decimals:
        // 1610612736 gives "1.50 GB".
        public string TruncateSize(ulong n64Size)
        {
            return TruncateSize(n64Size, 1024);
        }

        // Sizes of disks and partitions, in units of 1000 bytes as the disk tools count them.
        public string TruncateSizeDisplay(ulong n64Size)
        {
            return TruncateSize(n64Size, 1000);
        }

        /// <summary>
        /// Divides down by nUnit until the value drops below one unit or the scale reaches TB, then
        /// cuts the exact quotient to two decimals. With unit 1000, 1500000 gives divisor 1000000
        /// and floor(150000000 / 1000000) / 100 = 1.50, so "1.50 MB". Values under one unit keep
        /// the exact count, e.g. "999 bytes".
        /// </summary>
        private string TruncateSize(ulong n64Size, ulong nUnit)
        {
            string[] szUnits = { "bytes", "KB", "MB", "GB", "TB" };
            ulong n64Whole = n64Size;
            ulong n64Divisor = 1;
            int i = 0;

            // The index stops at TB, so larger sizes show more TB rather than a higher unit.
            while ((n64Whole >= nUnit) && (i < szUnits.Length - 1))
            {
                n64Whole /= nUnit;
                n64Divisor *= nUnit;
                i++;
            }

            if (i == 0)
            {
                return string.Format("{0} {1}", n64Size, szUnits[0]);
            }

            // Decimal arithmetic keeps the multiply by 100 exact for any ulong, and Floor cuts
            // rather than rounds, so 1.999 GB shows as 1.99 GB.
            decimal dValue = Math.Floor((decimal)n64Size * 100 / n64Divisor) / 100;
            return string.Format("{0:#,##0.00} {1}", dValue, szUnits[i]);
        }

        public Region GetNonTransparentRegionByAlpha(Bitmap bitmap, int nAlpha)
        {
            // The cast keeps only the low byte of nAlpha, so 300 becomes 44.
            return GalmeNia.ResourceLoader.AlphaBitmapToRegion(bitmap, (byte)nAlpha, false);
        }

        // The images of a form were drawn for the size of its background image; a form shown
        // larger or smaller gets them stretched to its size.
        public void ScaleFormImages(Form form)
        {
            if (form.BackgroundImage == null)
            {
                return;
            }

            // The scale is client size over background image size per axis. For example, an 800 x
            // 600 client over a 400 x 300 image gives 2 x 2. A second call finds the background
            // already at about the client size, so it changes little.
            SizeF scale = new SizeF((float)form.ClientSize.Width / form.BackgroundImage.Width,
                                    (float)form.ClientSize.Height / form.BackgroundImage.Height);

            form.BackgroundImage = ScaleImage(form.BackgroundImage, scale);
            ScaleControlImages(form.Controls, scale);
        }

        /// <summary>
        /// Walks nested controls depth first, so images inside panels and group boxes are scaled
        /// with the same factor.
        /// </summary>
        private void ScaleControlImages(Control.ControlCollection controls, SizeF scale)
        {
            foreach (Control control in controls)
            {
                if (control.BackgroundImage != null)
                {
                    control.BackgroundImage = ScaleImage(control.BackgroundImage, scale);
                }
                PictureBox picture = control as PictureBox;
                if (picture != null && picture.Image != null)
                {
                    picture.Image = ScaleImage(picture.Image, scale);
                }
                ScaleControlImages(control.Controls, scale);
            }
        }

        private Image ScaleImage(Image image, SizeF scale)
        {
            // New sizes are cut to whole pixels: a 33-pixel side at scale 1.5 becomes 49.
            return new Bitmap(image, (int)(image.Width * scale.Width), (int)(image.Height * scale.Height));
        }

        // The icons of the list views (IconType) are this library's own icons.
        public int ExtractIconManaged(ImageList imageList, int nIconType)
        {
            IntPtr hIcon;
            int nIndex = -1;

            // Takes the icon at index nIconType from this assembly's own file and module. Zero and
            // 1 are both treated as no icon, and the result is -1.
            hIcon = (IntPtr)Module1.ExtractIcon(Marshal.GetHINSTANCE(typeof(CUtil).Module), typeof(CUtil).Assembly.Location, nIconType);
            if (hIcon != IntPtr.Zero && hIcon != (IntPtr)1)
            {
                // ToBitmap makes a separate copy, so the icon handle can be destroyed straight
                // after. The result is the new image's index in the list.
                imageList.Images.Add(Icon.FromHandle(hIcon).ToBitmap());
                nIndex = imageList.Images.Count - 1;
                Module1.DestroyIcon(hIcon);
            }

            return nIndex;
        }

        // The small icon the shell shows for a file or folder.
        public int GetSystemIcon(string szPath, ImageList imageList)
        {
            const uint SHGFI_ICON = 0x100;
            const uint SHGFI_SMALLICON = 0x1;
            SHFILEINFO shfi = new SHFILEINFO();
            int nIndex = -1;

            // Asks the shell for the small icon of the path; a zero handle means none was given
            // and the result is -1.
            Module1.SHGetFileInfo(szPath, 0, ref shfi, (uint)Marshal.SizeOf(shfi), SHGFI_ICON | SHGFI_SMALLICON);
            if (shfi.hIcon != IntPtr.Zero)
            {
                imageList.Images.Add(Icon.FromHandle(shfi.hIcon).ToBitmap());
                nIndex = imageList.Images.Count - 1;
                Module1.DestroyIcon(shfi.hIcon);
            }

            return nIndex;
        }

        // boot.ini's [BounceBack] section keeps the fail-safe entry (an ARC path, FailSafe) and the
        // user's own (UserMode). Adding the fail-safe entry to the boot menu points it at the
        // backup device, BIOS disk nDriveNumber.
        public bool UpdateFailSafeToBootINI(char driveID, int nDriveNumber)
        {
            string path;
            string entry;
            StringBuilder loader;
            StringBuilder tmp;
            FileAttributes attributes;
            int nStart, nEnd;

            path = string.Format("{0}:\\boot.ini", driveID);
            if (!File.Exists(path))
            {
                return false;
            }

            loader = new StringBuilder(300);
            tmp = new StringBuilder(300);
            loader.Append(path);

            // Both ARC markers must be present, since "rdisk(" locates the disk number to replace.
            Module1.GetPrivateProfileString("BounceBack", "FailSafe", null, tmp, (uint)tmp.Capacity, loader);
            entry = tmp.ToString();
            nStart = entry.IndexOf("rdisk(");
            if (entry.IndexOf("multi(") == -1 || nStart == -1)
            {
                return false;
            }
            nStart += "rdisk(".Length;
            nEnd = entry.IndexOf(')', nStart);
            // Replaces the number between "rdisk(" and the next ')'. For example,
            // "multi(0)disk(0)rdisk(0)partition(1)\WINDOWS" with drive number 1 becomes
            // "...rdisk(1)partition(1)\WINDOWS".
            entry = entry.Substring(0, nStart) + nDriveNumber.ToString() + entry.Substring(nEnd);

            attributes = File.GetAttributes(path);
            File.SetAttributes(path, FileAttributes.Normal);
            // The updated entry is saved back in place of the FailSafe entry, then added under
            // [operating systems] with a quoted menu caption, its key being the ARC path itself.
            Module1.WritePrivateProfileString("BounceBack", "FailSafe", entry, path);
            Module1.WritePrivateProfileString("operating systems", entry, "\"BounceBack Fail-Safe\"", path);
            File.SetAttributes(path, attributes);

            return true;
        }

        // Takes the fail-safe entry off the boot menu again. Booted from the BIOS the menu's
        // default is left as it is; otherwise it is the user's own entry again.
        public bool RemoveFailSafeFromBootINI(char driveID, bool bBootFromBios)
        {
            string path;
            StringBuilder loader;
            StringBuilder tmp;
            FileAttributes attributes;

            path = string.Format("{0}:\\boot.ini", driveID);
            if (!File.Exists(path))
            {
                return false;
            }

            loader = new StringBuilder(300);
            tmp = new StringBuilder(300);
            loader.Append(path);

            Module1.GetPrivateProfileString("BounceBack", "FailSafe", null, tmp, (uint)tmp.Capacity, loader);
            if (tmp.ToString().IndexOf("multi(") == -1)
            {
                return false;
            }

            attributes = File.GetAttributes(path);
            File.SetAttributes(path, FileAttributes.Normal);
            // A null value makes the profile write remove the key for that ARC path under
            // [operating systems].
            Module1.WritePrivateProfileString("operating systems", tmp.ToString(), null, path);
            if (!bBootFromBios)
            {
                // The buffer is cleared before the UserMode read so no FailSafe text is left in
                // it.
                tmp.Length = 0;
                Module1.GetPrivateProfileString("BounceBack", "UserMode", null, tmp, (uint)tmp.Capacity, loader);
                if (tmp.ToString().IndexOf("multi(") != -1)
                {
                    Module1.WritePrivateProfileString("boot loader", "default", tmp.ToString(), path);
                }
            }
            File.SetAttributes(path, attributes);

            return true;
        }

        // Saves the product's registry key, with all its subkeys, as a registry file in the
        // working folder, for support.
        public void WriteRegToFile()
        {
            GalmeNia.CRegistryAccess reg = GalmeNia.CRegistryAccess.GetInstance();
            GalmeNia.ResourceLoader rl = GalmeNia.ResourceLoader.GetInstance();
            // Only the first part of the path picks the hive; any path not starting with
            // HKEY_LOCAL_MACHINE is read from the current user.
            string szRegPath = reg.GetAppRegistryPath(null);
            string szFile = reg.GetAppWorkingFolder() + rl.LoadUntranslatedString("BAPP0003") + ".reg";
            RegistryKey regKey;

            if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                regKey = Registry.LocalMachine.OpenSubKey(szRegPath.Replace("HKEY_LOCAL_MACHINE\\", ""));
            }
            else
            {
                regKey = Registry.CurrentUser.OpenSubKey(szRegPath.Replace("HKEY_CURRENT_USER\\", ""));
            }

            // Encoding.Unicode writes UTF-16 with a byte order mark, the encoding that a "Version
            // 5.00" registry file is read in. If the key is missing the file holds only the header
            // line.
            using (StreamWriter writer = new StreamWriter(szFile, false, Encoding.Unicode))
            {
                writer.WriteLine("Windows Registry Editor Version 5.00");
                if (regKey != null)
                {
                    WriteRegKey(writer, regKey, szRegPath);
                    regKey.Close();
                }
            }
        }

        /// <summary>
        /// Writes one key header, its values, then each subkey recursively, so a parent's values
        /// always come before its children's sections, as registry files list them.
        /// </summary>
        private void WriteRegKey(StreamWriter writer, RegistryKey regKey, string szKeyPath)
        {
            writer.WriteLine();
            writer.WriteLine("[{0}]", szKeyPath);

            foreach (string szName in regKey.GetValueNames())
            {
                object value = regKey.GetValue(szName);
                string szData;

                switch (regKey.GetValueKind(szName))
                {
                    case RegistryValueKind.DWord:
                        // For example, DWORD 10 is written as dword:0000000a.
                        szData = string.Format("dword:{0:x8}", (int)value);
                        break;
                    case RegistryValueKind.Binary:
                        // For example, bytes 01 and AB are written as hex:01,ab.
                        szData = "hex:" + BitConverter.ToString((byte[])value).Replace('-', ',').ToLower();
                        break;
                    default:
                        // Any other kind goes through ToString as a quoted string, with
                        // backslashes and quotes escaped. For example, C:\x becomes "C:\\x".
                        szData = string.Format("\"{0}\"", value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\""));
                        break;
                }
                // The unnamed default value is written as @, every other name in quotes.
                writer.WriteLine("{0}={1}", (szName.Length == 0) ? "@" : string.Format("\"{0}\"", szName), szData);
            }

            foreach (string szSubKey in regKey.GetSubKeyNames())
            {
                using (RegistryKey subKey = regKey.OpenSubKey(szSubKey))
                {
                    WriteRegKey(writer, subKey, szKeyPath + "\\" + szSubKey);
                }
            }
        }

        /// <summary>
        /// Private so the only instance is the one that GetInstance or the lazy checks in the
        /// encrypt and decrypt methods create.
        /// </summary>
        private CUtil()
        {

        }

        // The commands that the launcher (window class "LauncherClass", the native BBLauncher)
        // takes in WM_COMMAND's wParam.
        public enum LauncherMessages : int
        {
            WM_BB_ENABLE_INSTALL = 0x8001,
            WM_BB_ENABLE_UNINSTALL = 0x8002,
            WM_BB_ENABLE_BACKUP = 0x8003,
            WM_BB_ENABLE_BOOT = 0x8004,
            WM_BB_SHOW_AUTOLAUNCH = 0x8005,
            WM_BB_ENABLE_RESTORE = 0x8006,
            WM_BB_ENABLE_RESCUE = 0x8007,
            WM_BB_ENABLE_SYSRESTORE = 0x8008,
            WM_BB_ENABLE_VSR = 0x8009,
            WM_BB_ENABLE_REGEDIT = 0x800A,
        };

        // Partition types of an MBR entry, as the formatter records them (Formatter\Partition N,
        // Type): the hidden partition that boots a hibernated system.
        public enum MBRPartitionTableEntry : int
        {
            MAKE_IA64_HIBERNATEBOOT = 0xEF,
        };

        public enum IconType : int
        {
            eDeviceIcon = 0,
            eNoAutoLaunchIcon = 1,
            eBackupSetIcon = 2,
        };
        
        /// <summary>
        /// The one shared instance, created on first use by whichever method needs it first.
        /// </summary>
        static private CUtil s_pOnlyInstance = null;
    }
}
