/*
 * Builds exclusions for the backup set held in m_bsl and adds each one to that set's exclusion
 * list, skipping paths already listed there. GetSystemExclusionList adds the registry-listed paths
 * first and then calls CreateBCDExclusion. CreateBCDExclusion adds the boot configuration store
 * only under certain conditions. Both use IsDuplicateExclusion, which checks for duplicates with a
 * case-sensitive string comparison.
 */
using System;
using System.Runtime.InteropServices;
using MelroTix;
using System.IO;
using Microsoft.Win32;

namespace BBPages
{
    public  class SystemExcludes
    {
        public CBackupSet m_bsl;
        public int m_nIndex;

        public SystemExcludes(CBackupSet e)
        {

            m_bsl = e;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateBCDExclusion()
        {
            String szCompletePath;
            String szRootDir;
            CMainClass pTemp;
            CUtil pUtil;
            int i;
            
            pTemp = MelroTix.CMainClass.GetInstance();
            pUtil = CUtil.GetInstance();

            szCompletePath = new string('\0', 300);

            i = pTemp.nMajor;
            // Continues only if bit 0x10 or bit 0x20 of nMajor is set and nRescueTransfer is zero;
            // otherwise the method returns false.
            if ((i & 0x10) != 0 || (i & 0x20) != 0)
            {
                if (0 == pTemp.pDevice.nRescueTransfer)
                {
                    szRootDir = Path.GetPathRoot(Environment.SystemDirectory);
                    // If the two boot drive letters differ, the path is built from a bare drive
                    // letter, which is why ":\" is added. Otherwise the system directory's root is
                    // used, so "C:\" gives "C:\Boot\BCD".
                    if (string.Compare(pUtil.GetBootDriveLetter(false), pUtil.GetBootDriveLetter(true)) != 0)
                    {
                        szRootDir = pUtil.GetSourceBCDDriveLetter();
                        szCompletePath = szRootDir + @":\Boot\BCD";
                    }
                    else
                    {
                        szCompletePath = szRootDir + @"Boot\BCD";
                    }
                    // Returns true only when the file exists and has just been added.
                    if (File.Exists(szCompletePath) && !IsDuplicateExclusion(szCompletePath))
                    {
                        m_bsl.pExcludeList.AddExclusion(szCompletePath);
                        return true;
                    }
                }
            }
            return false;
        }

        // Adds to the system set's exclusions what Windows keeps out of every backup (the paths of
        // HKLM\SYSTEM\CurrentControlSet\Control\BackupRestore\FilesNotToBackup, which may name
        // environment variables and end in " /s" for what lies below) and the boot configuration
        // (CreateBCDExclusion).
        public void GetSystemExclusionList()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\BackupRestore\FilesNotToBackup"))
            {
                // If the key is missing, the loop runs over an empty array and no paths are added.
                foreach (string szName in key != null ? key.GetValueNames() : new string[0])
                {
                    // Skips values that are not multi-string values.
                    foreach (string szEntry in key.GetValue(szName) as string[] ?? new string[0])
                    {
                        // Removes " /s" wherever it appears, then expands variables.
                        // "%SystemRoot%\Temp\* /s" becomes "C:\Windows\Temp\*" when SystemRoot is
                        // C:\Windows.
                        String szPath = Environment.ExpandEnvironmentVariables(szEntry.Replace(" /s", "")).Trim();
                        if (szPath.Length != 0 && !IsDuplicateExclusion(szPath))
                            m_bsl.pExcludeList.AddExclusion(szPath);
                    }
                }
            }
            // The result is ignored, so a missing BCD file leaves only the registry entries.
            CreateBCDExclusion();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsDuplicateExclusion(String szPath)
        {
            int i, j;
            bool bReturn = false;
            j = m_bsl.pExcludeList.ExclusionCount;
            for(i = 0; i < j; i++)
            {
                if (string.Compare(m_bsl.pExcludeList.get_ExcludePath(i), szPath) == 0)
                {
                    bReturn = true;
                    break;
                }
            }
            return bReturn;
        }
    }
}
