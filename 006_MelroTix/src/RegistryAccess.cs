/*
 * Reads, writes and deletes Windows registry values and keys, choosing the hive by path prefix: a
 * path starting with HKEY_LOCAL_MACHINE goes to the local machine hive, and anything else goes to
 * the current user hive once any HKEY_CURRENT_USER\ prefix is removed. The App methods first turn
 * an application-relative path into a full path through GetAppRegistryPath, while the Misc methods
 * take a full path from the caller. Failures go through ThrowRegError, which throws stRegError
 * with a numeric code: 2 where a key could not be created, 3 where a key could not be opened, and
 * 4 where a read failed.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Microsoft.Win32;
using MelroTix;   

   namespace MelroTix
{
   /// <summary>
   /// Thrown by ThrowRegError; it carries the numeric code, the path as the throwing method held it
   /// at that point, and the value name when one was given.
   /// </summary>
   public class stRegError : Exception
   {
      public int nError;
      public string szRegPath;
      public string szRegValue;
   }

   public class CErrors
   {
      public CErrors() { }
   }


   public partial class CRegistryAccess
   {  

      public BBResources m_Res;
      public CRegistryAccess(BBResources res)
      {
         m_Res = res;
      }

      /// <summary>
      /// Returns the raw registry value, or null when it is absent; RegistryKey.GetValue returns
      /// null for a missing name. With bRequire set, a key that cannot be opened throws code 3
      /// instead of returning null. When no registry path is found, GetIniAppValue answers instead.
      /// </summary>
      public Object GetAppValue(string szAppPath, string szAppValue, bool bRequire)
      {
         string szRegPath = GetAppRegistryPath(szAppPath);

         if (szRegPath == null)
         {
            return GetIniAppValue(szAppPath, szAppValue, bRequire);
         }

         // Only the prefix followed by a backslash is removed: HKEY_LOCAL_MACHINE\Software\X opens
         // Software\X under LocalMachine, and a path with no recognized prefix is opened unchanged
         // under CurrentUser.
         RegistryKey rootKey;
         if (szRegPath.StartsWith(@"HKEY_LOCAL_MACHINE"))
         {
            szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
            rootKey =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath);
         } 
         else
         {
            szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
            rootKey =  Microsoft.Win32.Registry.CurrentUser.OpenSubKey(szRegPath);
         }
         Object value = null;
         if (rootKey != null)
         {
            try
            {
               value = rootKey.GetValue(szAppValue);
               rootKey.Close();
            }
            catch (NullReferenceException)
            {
               if (bRequire)
                  ThrowRegError(4, szRegPath, szAppValue);
            }
         }
         else if (bRequire)
         {
            ThrowRegError(3, szRegPath, null);
         }
         return value;
      }

      /// <summary>
      /// Does the same lookup as GetAppValue on a full path from the caller, but raises no error: a
      /// missing key or value yields null.
      /// </summary>
      public Object GetMiscValue(string szRegPath, string szRegValue)
      {
         RegistryKey rootKey;
         if (szRegPath.StartsWith(@"HKEY_LOCAL_MACHINE"))
         {
            szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
            rootKey =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath);
         } 
         else
         {
            szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
            rootKey =  Microsoft.Win32.Registry.CurrentUser.OpenSubKey(szRegPath);
         }
         Object value = null;
         if (rootKey != null)
         {
            try
            {
               value = rootKey.GetValue(szRegValue);
               rootKey.Close();
            }
            catch (NullReferenceException)
            {
               // does not exist - return null
            }
         }
         return value;
      }

      /// <summary>
      /// Always returns null, whatever the arguments, so the GetAppValue fallback also yields null.
      /// </summary>
      public Object GetIniAppValue(string szAppPath, string szAppValue, bool bRequire)
      {
        return null;
      }

      /// <summary>
      /// CreateSubKey opens the key or creates it along with any missing parents, so a write also
      /// works when the key does not exist yet. SetValue picks the registry type from the runtime
      /// type of objNew.
      /// </summary>
      public void SetAppValue (string szAppPath, string szAppValue, object objNew)
      {
         string szRegPath = GetAppRegistryPath(szAppPath);
         RegistryKey rootKey;
         if (szRegPath.StartsWith(@"HKEY_LOCAL_MACHINE"))
         {
            szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", ""); 
            rootKey =  Microsoft.Win32.Registry.LocalMachine.CreateSubKey(szRegPath);
         } 
         else
         {
            szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
            rootKey =  Microsoft.Win32.Registry.CurrentUser.CreateSubKey(szRegPath);
         }
         // A key that cannot be created raises code 2.
         if (rootKey == null)
         {
            ThrowRegError(2, szRegPath, null);
            return;
         }
         rootKey.SetValue(szAppValue, objNew);
         rootKey.Close();
      }

      /// <summary>
      /// Stores a flag as the string YES or NO. Any nonzero nYes writes YES, so 5 and -1 both give
      /// YES, and only 0 gives NO.
      /// </summary>
      public void SetAppOption (string szAppPath, string szAppValue, int nYes)
      {
         string szRegPath = GetAppRegistryPath(szAppPath);
         RegistryKey rootKey;
         if (szRegPath.StartsWith(@"HKEY_LOCAL_MACHINE"))
         {
            szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", ""); 
            rootKey =  Microsoft.Win32.Registry.LocalMachine.CreateSubKey(szRegPath);
         } 
         else
         {
            szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
            rootKey =  Microsoft.Win32.Registry.CurrentUser.CreateSubKey(szRegPath);
         }
         if (rootKey == null)
         {
            ThrowRegError(2, szRegPath, null);
            return;
         }
         if (nYes != 0)
            rootKey.SetValue(szAppValue, "YES");
         else
            rootKey.SetValue(szAppValue, "NO");
         rootKey.Close();
      }

      /// <summary>
      /// Works like SetAppValue, but takes a full path from the caller instead of an
      /// application-relative one.
      /// </summary>
      public void SetMiscValue (string szRegPath, string szAppValue, object objNew)
      {
         RegistryKey rootKey;
         if (szRegPath.StartsWith(@"HKEY_LOCAL_MACHINE"))
         {
            szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", ""); 
            rootKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(szRegPath);
         } 
         else
         {
            szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
            rootKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(szRegPath);
         }
         if (rootKey == null)
         {
            ThrowRegError(2, szRegPath, null);
            return;
         }
         rootKey.SetValue(szAppValue, objNew);
         rootKey.Close();
      }

      /// <summary>
      /// Opens the key for writing and removes one value. Passing false to DeleteValue makes a
      /// missing value no error. A missing key throws code 3, which the catch below swallows, so in
      /// that case the call does nothing.
      /// </summary>
      public void DeleteAppValue(string szAppPath, string szAppValue)
      {
         string szRegPath;
         RegistryKey rootKey = null;
         szRegPath = GetAppRegistryPath(szAppPath);

         try
         {
            if (szRegPath.StartsWith(@"HKEY_LOCAL_MACHINE"))
            {
               szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
               rootKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath, true);
            } 
            else
            {
               szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
               rootKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(szRegPath, true);
            }
            if (rootKey == null)
            {
               ThrowRegError(3, szRegPath, null);
            }
            rootKey.DeleteValue(szAppValue, false);
         }
         catch (stRegError)
         {
         }
         if (rootKey != null)
            rootKey.Close();
      }

      /// <summary>
      /// Selects the hive by number instead of by prefix: 0 is the local machine, 1 is the current
      /// user, and the path is used as given. Any other number or a missing key raises code 3,
      /// which is caught below, so the method returns without deleting anything.
      /// </summary>
      public void DeleteMiscValue(int nRegRoot, string szRegPath, string szRegValue)
      {
         RegistryKey rootKey = null;
         try
         {
            if (nRegRoot == 0)
            {
               rootKey =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath, true);
            } 
            else if (nRegRoot == 1)
            {
               rootKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(szRegPath, true);
            } 
            else
            {
               ThrowRegError(3, szRegPath, null);
               return;
            }
            if (rootKey == null)
            {
               ThrowRegError(3, szRegPath, null);
               return;
            }
            rootKey.DeleteValue(szRegValue, false);
         }
         catch (stRegError)
         {
         }
         if (rootKey != null)
            rootKey.Close();
      }

      /// <summary>
      /// Deletes the last path segment with everything beneath it by opening its parent for
      /// writing. Unlike the value deletes, a missing parent key raises code 3 out of this method.
      /// </summary>
      public void DeleteAppKey(string szAppPath)
      {
         string szRegPath;
         string szRegSubKey;
         RegistryKey rootKey;
         szRegPath = GetAppRegistryPath(szAppPath);

         if (szRegPath.StartsWith(@"HKEY_LOCAL_MACHINE"))
         {
            szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
            // For Software\A\B, LastIndexOf returns 10, so Remove(0, 11) leaves the subkey B and
            // the next line's Remove(10, 2) leaves the parent Software\A. The path must hold at
            // least one backslash after the hive prefix; with none, LastIndexOf returns -1 and the
            // second Remove throws ArgumentOutOfRangeException.
            szRegSubKey = szRegPath.Remove(0, szRegPath.LastIndexOf('\\') + 1);
            szRegPath = szRegPath.Remove(szRegPath.LastIndexOf('\\'), szRegPath.Length - szRegPath.LastIndexOf('\\'));
            rootKey =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath, true);
         } 
         else
         {
            szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
            szRegSubKey = szRegPath.Remove(0, szRegPath.LastIndexOf('\\') + 1);
            szRegPath = szRegPath.Remove(szRegPath.LastIndexOf('\\'), szRegPath.Length - szRegPath.LastIndexOf('\\'));
            rootKey =  Microsoft.Win32.Registry.CurrentUser.OpenSubKey(szRegPath, true);
         }
         if (rootKey == null)
         {
            ThrowRegError(3, szRegPath, null);
         }

         // Any failure of the tree delete, such as a subkey that does not exist, is swallowed.
         try
         {
            rootKey.DeleteSubKeyTree(szRegSubKey);
         }
         catch (Exception)
         {
         }
         rootKey.Close();
      }

      /// <summary>
      /// Returns the subkey name at nIndex, or null when the key is missing or nIndex is past the
      /// end. Every call enumerates all subkeys again, so walking indexes 0 to n repeats the
      /// enumeration n + 1 times. A negative nIndex passes the length check, and the array access
      /// then throws.
      /// </summary>
      public string EnumerateRegKey (string szAppPath, int nIndex, bool bAppRel)
      {
         string szRetVal = null;

         string[] szRegKeys = EnumerateAllRegKeys(szAppPath, bAppRel);

         if (szRegKeys != null && szRegKeys.Length > nIndex)
         {
            szRetVal = szRegKeys[nIndex];
         }
         return szRetVal;
      }
   
      /// <summary>
      /// bAppRel chooses whether szAppPath goes through GetAppRegistryPath or is already a full
      /// path. Returns null for a missing key; otherwise returns the subkey names, which form an
      /// empty array when there are none.
      /// </summary>
      private string[] EnumerateAllRegKeys(string szAppPath, bool bAppRel)
      {
         string szRegPath;
         if (bAppRel)
         {
            szRegPath = GetAppRegistryPath(szAppPath);
         } 
         else
         {
            szRegPath = szAppPath;
         }

         RegistryKey subkey;
         if (szRegPath.StartsWith(@"HKEY_LOCAL_MACHINE"))
         {
            szRegPath = szRegPath.Replace(@"HKEY_LOCAL_MACHINE\", "");
             subkey =  Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath);
         } 
         else
         {
            szRegPath = szRegPath.Replace(@"HKEY_CURRENT_USER\", "");
             subkey =  Microsoft.Win32.Registry.CurrentUser.OpenSubKey(szRegPath);
         }
         if (subkey == null)
         {
            return null;
         }
         string[] szRegKeys = subkey.GetSubKeyNames();
         subkey.Close();
         return szRegKeys;
      }

      /// <summary>
      /// Always throws, so a return placed after a call to it is never reached. szRegValue stays
      /// null when no value name was passed.
      /// </summary>
      public void ThrowRegError(int nError, string szRegPath, string szRegValue)
      {
         stRegError RegError = new stRegError();
         RegError.nError = nError;
         RegError.szRegPath = szRegPath;
         if (szRegValue != null)
            RegError.szRegValue = szRegValue;
         throw RegError;
      }
   }
}
