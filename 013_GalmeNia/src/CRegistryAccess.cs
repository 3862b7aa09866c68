using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace GalmeNia
{
    /// <summary>
    /// This class provides methods for both arguments read and
    /// Value read from the Registry Hive
    /// </summary>
    public class CRegistryAccess
    {
        public static bool s_bUseHive = false;

        /// <summary>
        /// Creates a new singleton class instance to access the registry
        /// </summary>
        /// <returns>instance of singleton object</returns>
        public static CRegistryAccess GetInstance()
        {
            if (s_instance == null)
                s_instance = new CRegistryAccess();

            return s_instance;
        }

        /// <summary>
        /// Private constructor - called only by GetInstance.
        /// </summary>
        private CRegistryAccess()
        {
            ResourceManager resources = ResourceManager.CreateFileBasedResourceManager(RuntimeEnvironment.UntranslatedFileBaseName,
                                         Application.StartupPath, null);
            s_BBKey = resources.GetString("BAPP0003");
            s_appKey = resources.GetString("BAPP0001");
        }

        /// <summary>
        /// Gets a value from a PridetiaOne registry path.
        /// </summary>
        /// <param name="szAppPath">path pointing to a value under PridetiaOne key</param>
        /// <param name="szAppValue">name of value where data is stored</param>
        /// <param name="bRequire">if true throw exception if value does not exist</param>
        /// <returns>object containing the data found under the specified path</returns> 
        public object GetAppValue(string szAppPath, string szAppValue, bool bRequire)
        {
            string szRegPath = GetAppRegistryPath(szAppPath);
            RegistryKey hklmValues;
            if (szRegPath != null)
            {
                if (szRegPath.ToString().StartsWith("HKEY_LOCAL_MACHINE"))
                {
                    szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                    hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath);
                }
                else
                {
                    szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                    hklmValues = Registry.CurrentUser.OpenSubKey(szRegPath);
                }
                Object objRtnVal = null;
                if (hklmValues != null)
                {
                    try
                    {
                        objRtnVal = hklmValues.GetValue(szAppValue);
                        hklmValues.Close();
                    }
                    catch (System.NullReferenceException)
                    {
                        if (bRequire)
                            ThrowRegError(4, szRegPath, szAppValue);
                    }
                    if (objRtnVal == null && bRequire)
                        ThrowRegError(4, szRegPath, szAppValue);
                }
                else
                    if (bRequire)
                    {
                        stRegError stError = new stRegError();
                        stError.nError = 3;
                        stError.szRegPath = szRegPath;
                        throw stError;
                    }
                return objRtnVal;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a value from a registry path located under HKLM or HKCU.
        /// </summary>
        /// <param name="szRegPath">path pointing to a value</param>
        /// <param name="szRegValue">name of value where data is stored</param>
        /// <returns>object containing the data found under the specified path</returns>
        public object GetMiscValue(string szRegPath, string szRegValue)
        {
            RegistryKey hklmValues;
            object objRtnVal = null;

            if (szRegPath.ToString().StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath);
            }
            else if (szRegPath.ToString().StartsWith("HKEY_CURRENT_USER"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                hklmValues = Registry.CurrentUser.OpenSubKey(szRegPath);
            }
            else if (szRegPath.ToString().StartsWith("HKEY_USERS"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_USERS\", "");
                hklmValues = Registry.Users.OpenSubKey(szRegPath);
            }
            else
                return null;

            objRtnVal = null;
            if (hklmValues != null)
            {
                try
                {
                    objRtnVal = hklmValues.GetValue(szRegValue);
                    hklmValues.Close();
                }
                catch (System.NullReferenceException)
                {
                }
            }

            return objRtnVal;

        } // end method


        public object GetIniAppValue(string szAppPath, string szAppValue, bool bRequire)
        {
            return null;
        }
        
        /// <summary>
        /// Sets a value from a PridetiaOne registry path to the passed new value
        /// </summary>
        /// <param name="szAppPath">path pointing to a value under PridetiaOne key</param>
        /// <param name="szAppValue">name of value where data is stored</param>
        /// <param name="objNew">object containing the data found under the specified path</param>
        public void SetAppValue(string szAppPath, string szAppValue, object objNew)
        {
            string szRegPath = GetAppRegistryPath(szAppPath);
            RegistryKey hklmValues;

            if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                hklmValues = Registry.LocalMachine.CreateSubKey(szRegPath);
            }
            else
            {
                szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                hklmValues = Registry.CurrentUser.CreateSubKey(szRegPath);
            }

            if (hklmValues == null)
            {
                stRegError stError = new stRegError();
                stError.nError = 2;
                stError.szRegPath = szRegPath;
                throw stError;
            }
            hklmValues.SetValue(szAppValue, objNew);
            hklmValues.Close();
        }

        /// <summary>
        /// Sets a value from a PridetiaOne registry path to the passed new value
        /// </summary>
        /// <param name="szAppPath">path pointing to a value under PridetiaOne key</param>
        /// <param name="szAppValue">name of value where data is stored</param>
        /// <param name="nYes">if non-zero, sets the registry value to Yes, if zero, No</param>
        public void SetAppOption(string szAppPath, string szAppValue, int nYes)
        {
            string szRegPath = GetAppRegistryPath(szAppPath);
            RegistryKey hklmValues;

            if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                hklmValues = Registry.LocalMachine.CreateSubKey(szRegPath);
            }
            else
            {
                szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                hklmValues = Registry.CurrentUser.CreateSubKey(szRegPath);
            }

            if (hklmValues == null)
            {
                stRegError stError = new stRegError();
                stError.nError = 2;
                stError.szRegPath = szRegPath;
                throw stError;
            }

            if (nYes != 0)
                hklmValues.SetValue(szAppValue, "YES");
            else
                hklmValues.SetValue(szAppValue, "NO");

            hklmValues.Close();
        }

        /// <summary>
        /// Sets a value from a registry path located directly under HKLM or HKCU.
        /// </summary>
        /// <param name="szRegPath">path pointing to a value</param>
        /// <param name="szAppValue">name of value where data is stored</param>
        /// <param name="objNew">object containing the data found under the specified path</param>
        public void SetMiscValue(string szRegPath, string szAppValue, object objNew)
        {
            RegistryKey hklmValues;

            if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                hklmValues = Registry.LocalMachine.CreateSubKey(szRegPath);
            }
            else
            {
                szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                hklmValues = Registry.CurrentUser.CreateSubKey(szRegPath);
            }

            if (hklmValues == null)
            {
                stRegError stError = new stRegError();
                stError.nError = 2;
                stError.szRegPath = szRegPath;
                throw stError;
            }

            hklmValues.SetValue(szAppValue, objNew);
            hklmValues.Close();
        }

        /// <summary>
        /// Delete a value from a PridetiaOne registry path
        /// NOTE: this method does nothing if value or registry path does not exist.
        /// </summary>
        /// <param name="szAppPath">path pointing to a value under PridetiaOne key</param>
        /// <param name="szAppValue">name of value to delete</param>
        public void DeleteAppValue(string szAppPath, string szAppValue)
        {
            string szRegPath = GetAppRegistryPath(szAppPath);
            RegistryKey hklmValues = null;
            try
            {
                if (szRegPath.ToString().StartsWith("HKEY_LOCAL_MACHINE"))
                {
                    szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                    hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath, true);
                }
                else
                {
                    szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                    hklmValues = Registry.CurrentUser.OpenSubKey(szRegPath, true);
                }

                if (hklmValues == null)
                {
                    ThrowRegError(3, szRegPath, null);
                }

                hklmValues.DeleteValue(szAppValue, false);
            }
            catch (stRegError)
            {
            }
            if (hklmValues != null)
                hklmValues.Close();
        }

        /// <summary>
        /// Deletes a value from a registry path located directly under HKLM or HKCU.
        /// </summary>
        /// <param name="nRegRoot">0 - HKLM, 1 - HKCU, 2 - HKEY_USERS</param>
        /// <param name="szRegPath">path pointing to a value</param>
        /// <param name="szRegValue">name of value where data is stored</param>
        public void DeleteMiscValue(int nRegRoot, string szRegPath, string szRegValue)
        {
            RegistryKey hklmValues = null;

            try
            {
                switch (nRegRoot)
                {
                    case 0:
                        if (szRegPath.ToString().StartsWith("HKEY_LOCAL_MACHINE"))
                        {
                            szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                        }
                        hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath, true);
                        break;

                    case 1:
                        if (szRegPath.ToString().StartsWith("HKEY_CURRENT_USER"))
                        {
                            szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                        }
                        hklmValues = Registry.CurrentUser.OpenSubKey(szRegPath, true);
                        break;

                    case 2:
                        if (szRegPath.ToString().StartsWith("HKEY_USERS"))
                        {
                            szRegPath = szRegPath.Replace(@"HKEY_USERS\", "");
                        }
                        hklmValues = Registry.Users.OpenSubKey(szRegPath, true);
                        break;
                }

                if (hklmValues == null)
                {
                    ThrowRegError(3, szRegPath, null);
                }

                hklmValues.DeleteValue(szRegValue, false);
            }
            catch (stRegError)
            {
            }
            if (hklmValues != null)
                hklmValues.Close();
        }

        /// <summary>
        /// Deletes a registry key and any child subkeys
        /// </summary>
        /// <param name="szAppPath">path pointing to a registry key</param>
        public void DeleteAppKey(string szAppPath)
        {
            string szRegPath = GetAppRegistryPath(szAppPath);
            RegistryKey hklmValues;
            stRegError stError;
            string strKeyName;

            if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                strKeyName = szRegPath.Remove(0, szRegPath.LastIndexOf('\\') + 1);
                szRegPath = szRegPath.Remove(szRegPath.LastIndexOf('\\'),
                                            szRegPath.Length - szRegPath.LastIndexOf('\\'));
                hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath, true);
            }
            else
            {
                szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                strKeyName = szRegPath.Remove(0, szRegPath.LastIndexOf('\\') + 1);
                szRegPath = szRegPath.Remove(szRegPath.LastIndexOf('\\'),
                                            szRegPath.Length - szRegPath.LastIndexOf('\\'));
                hklmValues = Registry.CurrentUser.OpenSubKey(szRegPath, true);
            }

            if (hklmValues == null)
            {
                stError = new stRegError();
                stError.nError = 3;
                stError.szRegPath = szRegPath;
                throw stError;
            }

            try
            {
                hklmValues.DeleteSubKeyTree(strKeyName);
            }
            catch (Exception)
            {
            }
            hklmValues.Close();
        }

        // these methods were added to allow the access to registry keys no matter how 
        // many new keys are added during upgrades.

        /// <summary>
        /// Enumerates all registry keys under a registry path
        /// </summary>
        /// <param name="szAppPath">reg path pointing to a key</param>
        /// <param name="nIndex">index of key to return</param>
        /// <param name="bAppRel">if true the reg path is relative to PridetiaOne key</param>
        /// <returns>the name of the reg key at the specified index</returns>
        public string EnumerateRegKey(string szAppPath, int nIndex, bool bAppRel)
        {
            string[] szRegKeys = EnumerateAllRegKeys(szAppPath, bAppRel);
            string strKey = null;

            if (szRegKeys != null)
            {
                if (szRegKeys.Length > nIndex)
                    strKey = szRegKeys[nIndex];
            }

            return strKey;
        }

        /// <summary>
        /// Enumerates all registry values under a registry path
        /// </summary>
        /// <param name="szAppPath">reg path pointing to a key</param>
        /// <param name="nIndex">index of value key to return</param>
        /// <param name="bAppRel">if true the reg path is relative to PridetiaOne key</param>
        /// <returns>the name of the reg value at the specified index</returns>
        public string EnumerateRegValue(string szAppPath, int nIndex, bool bAppRel)
        {
            string[] szRegValues = EnumerateAllRegValues(szAppPath, bAppRel);
            string strKey = null;

            if (szRegValues != null)
            {
                if (szRegValues.Length > nIndex)
                    strKey = szRegValues[nIndex];
            }

            return strKey;
        }

        public string GetAppInstallFolder()
        {
            stRegError stError;
            RegistryKey hklmValues;
            string szRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + s_BBKey;
            Object objRtnVal;
            string szRegInstDir = @"Path";

            hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath);
            if (hklmValues == null)
            {
                stError = new stRegError();
                stError.nError = 3;
                stError.szRegPath = szRegPath;
                throw stError;
            }

            objRtnVal = hklmValues.GetValue(szRegInstDir);
            hklmValues.Close();
            if (objRtnVal == null)
            {
                ThrowRegError(4, szRegPath, szRegInstDir);
            }

            return objRtnVal.ToString();
        }

        public string GetAppWorkingFolder()
        {
            return this.GetAppInstallFolder();
        }

        /// <summary>
        /// Builds the registry relative path from the path passed.
        /// </summary>
        /// <param name="szAppPath">Base path to build registry path.</param>
        /// <returns>The fully qualifyed path to the registry.</returns>
        public string GetAppRegistryPath(string szAppPath)
        {
            RegistryKey hklmValues;
            string szRegPath;

            if (!s_bUseHive)
            {
                szRegPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\" + s_BBKey; 
            }
            else
            {
                // under x64 this should be mapped to HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion
                szRegPath = @"BACKUP_HIVE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\" + s_BBKey; 
            }

            hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath);
            if (hklmValues == null)
            {
                if (!s_bUseHive)
                {
                    szRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + s_BBKey;
                }
                else
                {
                    // under x64 this should be mapped to HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion
                    szRegPath = @"BACKUP_HIVE\Microsoft\Windows\CurrentVersion\App Paths\" + s_BBKey;
                }
                hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath);
                if (hklmValues == null)
                {
                    stRegError stError;
                    stError = new stRegError();
                    stError.nError = 3;
                    stError.szRegPath = szRegPath;
                    throw stError;
                }
            }
            string szreginstdir = @"RegPath";
            Object objRtnVal = hklmValues.GetValue(szreginstdir);
            if (objRtnVal == null)
            {
                ThrowRegError(4, szRegPath, szreginstdir);
            }

            hklmValues.Close();

            string szRegPath2;
            if (s_bUseHive)
            {
                StringBuilder stringRegPath = new StringBuilder(objRtnVal.ToString());
                string checkPath = @"SOFTWARE\Wow6432Node\";
                hklmValues = Registry.LocalMachine.OpenSubKey(checkPath);
                if (hklmValues != null)
                {
                    // this is the 64 bit version of the registry
                    stringRegPath.Replace(@"SOFTWARE", @"BACKUP_HIVE\Wow6432Node");
                    hklmValues.Close();
                }
                else
                {
                    stringRegPath.Replace(@"SOFTWARE", @"BACKUP_HIVE");
                }
                szRegPath2 = stringRegPath.ToString();
            }
            else
            {
                szRegPath2 = objRtnVal.ToString();
            }
            if (szAppPath != null)
                szRegPath2 = szRegPath2 + @"\" + szAppPath;

            return szRegPath2;
        }

        /// <summary>
        /// Use this method to enumerate all of the registry keys
        /// located under a PridetiaOne registry path.  This method will be
        /// used where new reg keys are added between inprementations.
        /// </summary>
        /// <param name="szAppPath">path relative to register point</param>
        /// <returns>returns an array of all registry key names</returns>
        public string[] EnumerateAllRegKeys(string szAppPath, bool bAppRel)
        {
            string szRegPath;

            if (bAppRel)
                szRegPath = GetAppRegistryPath(szAppPath);
            else
                szRegPath = szAppPath;

            RegistryKey hklmValues;

            if (szRegPath.ToString().StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath);
            }
            else if (szRegPath.ToString().StartsWith("HKEY_CURRENT_USER"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                hklmValues = Registry.CurrentUser.OpenSubKey(szRegPath);
            }
            else if (szRegPath.ToString().StartsWith("HKEY_USERS"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_USERS\", "");
                hklmValues = Registry.Users.OpenSubKey(szRegPath);
            }
            else
                return null;

            if (hklmValues == null)
            {
                return null;
            }

            string[] szRtnValues = hklmValues.GetSubKeyNames();
            hklmValues.Close();
            return szRtnValues;
        } // end method

        /// <summary>
        /// Use this method to enumerate all of the registry values
        /// located under a PridetiaOne registry path.  This method will be
        /// used where new reg values are added between inprementations.
        /// </summary>
        /// <param name="szAppPath">path relative to register point</param>
        /// <returns>returns an array of all registry value names</returns>
        public string[] EnumerateAllRegValues(string szAppPath, bool bAppRel)
        {
            string szRegPath;

            if (bAppRel)
                szRegPath = GetAppRegistryPath(szAppPath);
            else
                szRegPath = szAppPath;

            RegistryKey hklmValues;

            if (szRegPath.ToString().StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath);
            }
            else
            {
                szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                hklmValues = Registry.CurrentUser.OpenSubKey(szRegPath);
            }

            if (hklmValues == null)
            {
                return null;
            }

            string[] szRtnValues = hklmValues.GetValueNames();
            hklmValues.Close();
            return szRtnValues;
        } // end method

        public RegistryValueKind GetAppValueKind(
        string szAppPath,
        string szAppValue,
        bool bRequire)
        {
            RegistryValueKind rtnValueKind = new RegistryValueKind();
            string szRegPath = GetAppRegistryPath(szAppPath);
            RegistryKey hklmValues;
            if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
                hklmValues = Registry.LocalMachine.OpenSubKey(szRegPath);
            }
            else
            {
                szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
                hklmValues = Registry.CurrentUser.OpenSubKey(szRegPath);
            }

            if (hklmValues != null)
            {
                try
                {
                    rtnValueKind = hklmValues.GetValueKind(szAppValue);
                    hklmValues.Close();
                }
                catch (System.IO.IOException)
                {
                    hklmValues.Close();
                    if (bRequire)
                        ThrowRegError(4, szRegPath, szAppValue);
                }
                catch (System.NullReferenceException)
                {
                    if (bRequire)
                        ThrowRegError(4, szRegPath, szAppValue);
                }
            }
            else
                if (bRequire)
                {
                    stRegError stError = new stRegError();
                    stError.nError = 3;
                    stError.szRegPath = szRegPath;
                    throw stError;
                }
            return rtnValueKind;
        }
        
        /// <summary>
        /// This method constructs a stRegError exception and throws it.
        /// </summary>
        /// <param name="nError">Error code.</param>
        /// <param name="szRegPath">Registry path.</param>
        /// <param name="szRegValue">Registry value.</param>
        private void ThrowRegError(int nError, string szRegPath, string szRegValue)
        {
            stRegError stError = new stRegError();
            stError.nError = nError;
            stError.szRegPath = szRegPath;
            if (szRegValue != null)
                stError.szRegValue = szRegValue;
            throw stError;
        }

        private static string s_BBKey;
        private static string s_appKey;
        private static CRegistryAccess s_instance = null;

    } // end class
}
