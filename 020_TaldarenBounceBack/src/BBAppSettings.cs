/*
 * Finds the install folder and the settings key by reading Path and RegPath from an App Paths
 * entry, trying the local machine hive first and then the current user hive. It then reopens the
 * same registry wrapper on the key that RegPath names. In a 64-bit process, RegPath first gets a
 * Wow6432Node segment. The wrapper stays open, and callers read and write through BBRegistry.
 */
using System;
using System.Collections.Generic;

namespace Taldaren.BounceBack
{
    public class BBAppSettings
    {
        /// <summary>
        /// Shared wrapper that points at the App Paths key first and then at the key named by
        /// RegPath; it becomes null if that second open fails.
        /// </summary>
        private TaldarenRegistry m_appReg;
        private string m_appPath = string.Empty;
        private string m_appRegPath = string.Empty;

        //-----------------------------------------------------------------------
        // Constructor
        //-----------------------------------------------------------------------
        public BBAppSettings()
        {
            string key;
            // The Wow6432Node form of the App Paths key is chosen when pointers are 8 bytes wide.
            if (Is64bitOS())
                key = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
            else
                key = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";

            m_appReg = new TaldarenRegistry();
            // If neither hive has the key, both paths stay empty and the wrapper has no key open,
            // because each Open closes the previous key first.
            if (m_appReg.Open(RegistryBaseKey.LocalMachine, key, false))
            {
                m_appReg.GetValueString("Path", ref m_appPath, string.Empty);
                m_appReg.GetValueString("RegPath", ref m_appRegPath, string.Empty);
            }
            else if (m_appReg.Open(RegistryBaseKey.CurrentUser, key, false))
            {
                m_appReg.GetValueString("Path", ref m_appPath, string.Empty);
                m_appReg.GetValueString("RegPath", ref m_appRegPath, string.Empty);
            }

            // Do 64-bit formatting where appropriate
            int index;
            if (Is64bitOS())
            {
                // Wow6432Node is inserted just before the matched segment, for example right after
                // HKEY_LOCAL_MACHINE\Software; a match at index 0 or no match leaves the path as
                // it is.
                index = m_appRegPath.IndexOf(@"\TALDAREN Products");
                if (index > 0)
                    m_appRegPath = m_appRegPath.Insert(index, @"\Wow6432Node");
            }

            // Open Bounce Back registry for access
            string subkey = string.Empty;
            if (m_appRegPath.StartsWith(@"HKEY_LOCAL_MACHINE\"))
            {
                // 19 is the length of HKEY_LOCAL_MACHINE\, so only the path relative to the hive
                // is left.
                subkey = m_appRegPath.Remove(0, 19);
                if (!m_appReg.Open(RegistryBaseKey.LocalMachine, subkey, false))
                    m_appReg = null;
            }
            else if (m_appRegPath.StartsWith(@"HKEY_CURRENT_USER\"))
            {
                // 18 is the length of HKEY_CURRENT_USER\. A RegPath with neither prefix skips both
                // branches and leaves the wrapper on the App Paths key.
                subkey = m_appRegPath.Remove(0, 18);
                if (!m_appReg.Open(RegistryBaseKey.CurrentUser, subkey, false))
                {
                    m_appReg = null;
                }
            }
        }

        //-----------------------------------------------------------------------
        // Public properties
        //-----------------------------------------------------------------------
        public TaldarenRegistry BBRegistry
        {
            get { return m_appReg; }
        }

        public string AppRegPath
        {
            get { return m_appRegPath; }
        }

        public string AppPath
        {
            get { return m_appPath; }
        }

        //-----------------------------------------------------------------------
        // Internal methods
        //-----------------------------------------------------------------------
        private bool Is64bitOS()
        {
            // Checks the pointer size of the running process, so true means the code runs as a
            // 64-bit process, on a registry that has the 32-bit view (Mono's has none).
            bool X64 = (IntPtr.Size == 8) && Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node") != null;
            return X64;
        }
    }

}
