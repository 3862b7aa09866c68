/*
 * Reads and writes values under HKEY_LOCAL_MACHINE for the console application. The fixed key in
 * ITConstant.kITRegPath holds a Path value, which is the install folder, and a RegPath value,
 * which names the application's own key; the App methods resolve their relative paths against
 * RegPath before opening anything. Paths that do not start with HKEY_LOCAL_MACHINE are never
 * opened. Every failure path logs through the shared CUtil instance first and then calls
 * ThrowRegError, which always throws a RegistryException carrying the error text, the path, the
 * value name and, when available, the caller's file and line.
 */
using System;
using Util;
using PrinoRel;



namespace ITC_RegistryAccess
{
    public class CITCRegistryAccess
    {
        /// <summary>
        /// Numbering starts at 1, so the values run 1 to 4. Only the last three have text in
        /// GetErrorTextString.
        /// </summary>
        public enum RegErrors
        {
            REGERR_RESOURCES = 1,
            REGERR_CREATEKEY,
            REGERR_OPENKEY,
            REGERR_GETVALUE,
        }
        private const string kError_Reg_CreateKey = "Error Create Registry Key";
        private const string kError_Reg_OpenKey = "Error Open Registry Key";
        private const string kError_Reg_GetValue = "Error Get Registry Value";

        /// <summary>
        /// Receives every error message before an exception is raised, so the log shows the failure
        /// even if a caller catches the exception.
        /// </summary>
        Util.CUtil m_Util;
        string m_LogFileName;
        System.Diagnostics.EventLog m_eventLog;

        /// <summary>
        /// Copied onto every RegistryException as its Source, and the next field becomes its
        /// HelpLink.
        /// </summary>
        string m_ExceptionSource = "CITCRegistryAccess: RegistryAccess.cs";
        string m_ExceptionHelpLink = "Call Contoso Support, Number (555) 555-0100";

        public CITCRegistryAccess()
        {
            m_LogFileName = null;
            m_eventLog = null;
            m_Util = new Util.CUtil();
        }

        public CITCRegistryAccess(string logFileName, System.Diagnostics.EventLog eventLog)
        {
            m_LogFileName = logFileName;
            m_eventLog = eventLog;
            m_Util = new Util.CUtil(logFileName, eventLog);
        }


        /// <summary>
        /// Returns a value from the application key plus szAppPath, or null if the value name is
        /// absent. A missing key throws only when bRequire is set. GetAppRegistryPath still throws
        /// on its own failures, whatever bRequire says. For example, with RegPath
        /// "HKEY_LOCAL_MACHINE\SOFTWARE\App" and szAppPath "Agent", the key "SOFTWARE\App\Agent" is
        /// opened under LocalMachine.
        /// </summary>
        public Object GetAppValue(string szAppPath, string szAppValue, bool bRequire)
        {
            string logMsg;
            string szRegPath = GetAppRegistryPath(szAppPath);
            Microsoft.Win32.RegistryKey rk = null;

            // The hive prefix and its backslash are stripped because OpenSubKey takes a path
            // relative to LocalMachine. A path from any other hive leaves rk null and falls
            // through to the bRequire check.
            if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace("HKEY_LOCAL_MACHINE\\", "");
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath);
            }                


            Object objRegValue = null;
            if (rk != null)
            {
                try
                {
                    objRegValue = rk.GetValue(szAppValue);                    
                    rk.Close();
                }
                catch (System.NullReferenceException e)
                {
                    if (bRequire)
                    {
                        logMsg = string.Format("ThrowRegError in CITCRegistryAccess.GetAppValue : GetValue(), szRegPath = {0} : szAppValue = {1}", szRegPath, szAppValue);
                        m_Util.LogMessages(logMsg, System.Diagnostics.EventLogEntryType.Error);
                        ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_GETVALUE, szRegPath, szAppValue);
                    }
                }
            }
            else if (bRequire)
            {
                logMsg = string.Format("ThrowRegError in CITCRegistryAccess.GetAppValue : OpenSubKey(), szRegPath = {0}", szRegPath);
                m_Util.LogMessages(logMsg, System.Diagnostics.EventLogEntryType.Error);
                ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_OPENKEY, szRegPath, null);
            }            

            return objRegValue;
        }


        /// <summary>
        /// Writes a value under the application key plus szAppPath. CreateSubKey opens the key for
        /// writing, or creates it and any missing parents if absent. A path outside
        /// HKEY_LOCAL_MACHINE leaves rk null and ends in a REGERR_CREATEKEY error.
        /// </summary>
        public void SetAppValue(string szAppPath, string szAppValue, Object objNew)
        {
            string szRegPath = GetAppRegistryPath(szAppPath);
            if (szRegPath.Length > 0)
            {
                Microsoft.Win32.RegistryKey rk = null;

                if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
                {
                    szRegPath = szRegPath.Replace("HKEY_LOCAL_MACHINE\\", "");
                    rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(szRegPath);
                }

                if (rk == null)
                {
                    m_Util.LogMessages("ThrowRegError In CITCRegistryAccess.SetAppValue : Error create key : " + szRegPath, System.Diagnostics.EventLogEntryType.Error);
                    ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_CREATEKEY, szRegPath, null);
                }

                // Reached only with a non-null key, because ThrowRegError never returns.
                try
                {
                    rk.SetValue(szAppValue, objNew);
                }
                finally
                {
                    rk.Close();
                }
            }
        }


        /// <summary>
        /// Returns the name of the subkey at nIndex, or null when the key is missing or the index
        /// is past the end. For example, subkeys [A, B] give B for index 1 and null for index 2.
        /// Each call reads the full list again, so a loop over increasing indexes opens the key
        /// once per step.
        /// </summary>
        public string EnumerateRegKey(string szAppPath, int nIndex, bool bAppRel)
        {
            string[] szNames = EnumerateAllRegKeys(szAppPath, bAppRel);
            string szRet = null;
            if (szNames != null && szNames.Length > nIndex)
            {
                szRet = szNames[nIndex];
            }
            return szRet;
        }


        /// <summary>
        /// With bAppRel set, szAppPath is resolved against RegPath; otherwise it must already be a
        /// full path starting with HKEY_LOCAL_MACHINE. A key that cannot be opened gives null
        /// rather than an exception.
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

            Microsoft.Win32.RegistryKey rk = null;

            if (szRegPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                szRegPath = szRegPath.Replace("HKEY_LOCAL_MACHINE\\", "");
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath);
            }

            if (rk == null)
                return null;

            string[] szNames = rk.GetSubKeyNames();
            rk.Close();

            return szNames;
        }

        /* Return install folder */
        public string GetAppInstallFolder()
        {
            // Reads the Path value straight from the fixed key, with no RegPath lookup. A missing
            // key or value always throws, so the method never returns null.
            string szRegPath    = ITConstant.kITRegPath;
            string szRegValue   = "Path";
            
            Microsoft.Win32.RegistryKey rk;
            rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath);
            if (rk == null)
            {
                m_Util.LogMessages("ThrowRegError In CITCRegistryAccess.GetAppInstallFolder : Error OpenSubKey : szRegPath = " + szRegPath,System.Diagnostics.EventLogEntryType.Error);
                ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_OPENKEY, szRegPath, null);
            }

            Object objValue = rk.GetValue(szRegValue);
            rk.Close();
            if (objValue == null)
            {
                m_Util.LogMessages("ThrowRegError In CITCRegistryAccess.GetAppInstallFolder : rk.GetValue == null : szRegPath = " + szRegPath,System.Diagnostics.EventLogEntryType.Error);
                ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_GETVALUE, szRegPath, szRegValue);
            }
        
            return objValue.ToString();
        }


        /* Return registry path */
        public string GetAppRegistryPath(string szAppPath)
        {
            // Reads RegPath from the fixed key. Both the key and the value are required here, and
            // either one missing throws.
            string szRegPath    = ITConstant.kITRegPath;
            string szRegValue   = "RegPath";


            Microsoft.Win32.RegistryKey rk = null;
            rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath);
            if (rk == null)
            {
                string logMsg = string.Format("Error in CITCRegistryAccess.GetAppRegistryPath : when try to OpenRegistrySubKey(), szRegPath : {0}", szRegPath);
                m_Util.LogMessages(logMsg, System.Diagnostics.EventLogEntryType.Error);
                ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_OPENKEY, szRegPath, null);
            }

            Object objValue = rk.GetValue(szRegValue);
            rk.Close();
            if (objValue == null)
            {
                string logMsg = string.Format("Error in CITCRegistryAccess.GetAppRegistryPath : when try to GetValue(), szRegPath : {0}, szRegValue : {1}", szRegPath, szRegValue);
                m_Util.LogMessages(logMsg, System.Diagnostics.EventLogEntryType.Error);
                ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_GETVALUE, szRegPath, szRegValue);
            }
            
            string szRet = objValue.ToString();
            // A null szAppPath returns the stored path unchanged. Otherwise the result is the
            // stored path, one backslash and szAppPath, so szAppPath should not begin with a
            // backslash.
            if (szAppPath != null)
                szRet = szRet + "\\" + szAppPath;        

            return szRet;
        }


        /* Get ITConsole registry value */
        public Object GetITAppValue(string szRegKey, bool bRequire)
        {
            // Reads straight from the fixed key, with no RegPath lookup. A missing value gives
            // null whether or not bRequire is set, and only a missing key throws, and only when
            // bRequire is set.
            string szRegPath = ITConstant.kITRegPath;
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(szRegPath);

            Object objRegValue = null;            
            if (rk != null)
            {
                try
                {
                    objRegValue = rk.GetValue(szRegKey);
                    rk.Close();
                }
                catch (System.NullReferenceException e)
                {
                    if (bRequire)
                    {
                        m_Util.LogMessages("Exception in CITCRegistryAccess.GetITAppValue : GetValue : szRegPath = " + szRegPath + " : szRegKey = " + szRegKey, System.Diagnostics.EventLogEntryType.Error);
                        ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_GETVALUE, szRegPath, szRegKey);
                    }
                }
            }
            else if (bRequire)
            {
                m_Util.LogMessages("ThrowRegError in CITCRegistryAccess.GetITAppValue : OpenSubKey : szRegPath = " + szRegPath, System.Diagnostics.EventLogEntryType.Error);
                ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_OPENKEY, szRegPath, null);
            }
                                    
            return objRegValue;
        }


        /// <summary>
        /// Writes a value under the fixed key, creating the key if needed. Writing under
        /// LocalMachine needs write access to that hive; without it, CreateSubKey raises its own
        /// exception before any of this method's logging runs.
        /// </summary>
        public void SetITAppValue(string szRegKey, Object objNew)
        {
            string szRegPath = ITConstant.kITRegPath;
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(szRegPath);

            if (rk == null)
            {
                // This one failure is logged as Information, while the other failures in this
                // class are logged as Error.
                m_Util.LogMessages("ThrowRegError in CITCRegistryAccess.SetITAppValue : CreateSubKey() : szRegPath = " + szRegPath, System.Diagnostics.EventLogEntryType.Information);
                ThrowRegError(CITCRegistryAccess.RegErrors.REGERR_CREATEKEY, szRegPath, null);
            }

            rk.SetValue(szRegKey, objNew);
            rk.Close();
        }


        /// <summary>
        /// Always throws, and callers rely on that: the code after each call assumes the failed key
        /// or value was not null.
        /// </summary>
        private void ThrowRegError(CITCRegistryAccess.RegErrors nError, string szRegPath, string szRegValue)
        {

            string szErrorOut;
            szErrorOut = string.Format(" *** Registry Exception *** \n\t\t Error Text: {0} \n\t\t Registry Path: {1} \n\t\t Registry Value: {2}",
                                        GetErrorTextString(nError),
                                        szRegPath,
                                        szRegValue);

            // Frame 1 is the method in this class that called ThrowRegError. Its file name and
            // line come from debugging symbols; without them they are null and 0, and the location
            // lines are left out.
            System.Diagnostics.StackFrame theStack = new System.Diagnostics.StackFrame(1, true);
            string szFileName = theStack.GetFileName();

            int nLineNum = theStack.GetFileLineNumber();

            if ( !String.IsNullOrEmpty(szFileName) || nLineNum != 0 )
            {
                szErrorOut = string.Format(" {0} \n\t\t File Name : {1} \n\t\t Line number: {2} \n",
                                            szErrorOut,
                                            szFileName,
                                            nLineNum.ToString());
            }

            // Source and HelpLink are set here rather than through a constructor, so every
            // registry error carries the same two values.
            System.Exception e = new RegistryException(szErrorOut);

            e.Source = m_ExceptionSource;
            e.HelpLink = m_ExceptionHelpLink;

            throw e;
        }


        /// <summary>
        /// Maps an error code to its message. REGERR_RESOURCES, or any value outside the enum,
        /// gives an empty string.
        /// </summary>
        public string GetErrorTextString(CITCRegistryAccess.RegErrors nError)
        {
            string szError = "";
            switch (nError)
            {
                case CITCRegistryAccess.RegErrors.REGERR_CREATEKEY:
                    szError = kError_Reg_CreateKey;
                    break;
                case CITCRegistryAccess.RegErrors.REGERR_OPENKEY:
                    szError = kError_Reg_OpenKey;
                    break;
                case CITCRegistryAccess.RegErrors.REGERR_GETVALUE:
                    szError = kError_Reg_GetValue;
                    break;
            }

            return szError;
        }
    }

    
    /// <summary>
    /// Raised by ThrowRegError with a message already formatted with the error text, path, value
    /// name and caller location. The constructors with a message pass it on to
    /// ApplicationException.
    /// </summary>
    public class RegistryException : ApplicationException
    {
        public RegistryException(int reError)
        {
            switch (reError)
            {
                case (int)CITCRegistryAccess.RegErrors.REGERR_CREATEKEY:
                    break;
                case (int)CITCRegistryAccess.RegErrors.REGERR_OPENKEY:
                    break;
                case (int)CITCRegistryAccess.RegErrors.REGERR_GETVALUE:
                    break;
                default:
                    break;
            }
        }


        public RegistryException(string msg) : base(msg)
        {
        }


        public RegistryException(string msg, Exception innerException) : base(msg, innerException)
        {
        }
    }

    /// <summary>
    /// Holds an error code together with the registry path and value name, the same three items
    /// that ThrowRegError formats.
    /// </summary>
    public class stRegError
    {
        public int nError;
        public string szRegPath, szRegValue;	
    }
}
