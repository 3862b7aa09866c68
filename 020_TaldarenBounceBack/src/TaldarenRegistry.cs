/*
 * Wraps one Microsoft.Win32 RegistryKey at a time, behind calls that return a bool or null instead
 * of throwing for most failures. Open and CreateSubKey map the enum to a hive root and replace the
 * current key. The getters and setters work on that key, and OpenSubKey hands back a separate
 * wrapper that owns its own child key. Caught exceptions are kept as text in LastError.
 */
using System;
using Microsoft.Win32;

namespace Taldaren.BounceBack
{
    /// <summary>
    /// These values only pick a branch in the switch statements below; their numbers carry no other
    /// meaning.
    /// </summary>
    public enum RegistryBaseKey
    {
        ClassesRoot = 0x00000000,
        HKEY_CLASSES_ROOT = ClassesRoot,
        HKEY_LOCAL_MACHINE = LocalMachine,
        CurrentConfig = 0x00000001,
        CurrentUser = 0x00000002,
        DynData = 0x00000003,
        LocalMachine = 0x00000004,
        PerformanceData = 0x00000005,
        Users = 0x00000006
    }  


    public class TaldarenRegistry
    {
        /// <summary>
        /// The key currently held, or null when nothing is open; Close and every Open or
        /// CreateSubKey reset it.
        /// </summary>
        private RegistryKey _regKey;
        /// <summary>
        /// Holds the text of the most recent failure; a later successful call does not clear it.
        /// </summary>
        private string _lastError = string.Empty;

        // --------------------------------------------------
        // Constructors
        // --------------------------------------------------
        public TaldarenRegistry()
        {
        }

        /// <summary>
        /// Takes ownership of an already opened key, which Close will later release.
        /// </summary>
        public TaldarenRegistry(RegistryKey key)
        {
            _regKey = key;
        }

        // --------------------------------------------------
        // Public methods
        // --------------------------------------------------
        public bool Open(string regPath, bool writable)
        {
            // Tries the local machine hive first and falls back to the current user hive only when
            // that open fails.
            bool success = Open(RegistryBaseKey.LocalMachine, regPath, writable);
            if (!success)
                success = Open(RegistryBaseKey.CurrentUser, regPath, writable);

            return success;
        }

        public bool Open(RegistryBaseKey baseKey, string regPath,
            bool writable)
        {
            // Closing first means that a failed open leaves no key held, rather than the old one.
            this.Close();

            // Attempt to open the registry key.
            try
            {
                switch (baseKey)
                {
                    case RegistryBaseKey.ClassesRoot:
                        _regKey = Registry.ClassesRoot.OpenSubKey(regPath, writable);
                        break;
                    case RegistryBaseKey.CurrentConfig:
                        _regKey = Registry.CurrentConfig.OpenSubKey(regPath, writable);
                        break;
                    case RegistryBaseKey.CurrentUser:
                        _regKey = Registry.CurrentUser.OpenSubKey(regPath, writable);
                        break;
                    case RegistryBaseKey.DynData:
                        _regKey = Registry.DynData.OpenSubKey(regPath, writable);
                        break;
                    case RegistryBaseKey.LocalMachine:
                        _regKey = Registry.LocalMachine.OpenSubKey(regPath, writable);
                        break;
                    case RegistryBaseKey.PerformanceData:
                        _regKey = Registry.PerformanceData.OpenSubKey(regPath, writable);
                        break;
                    case RegistryBaseKey.Users:
                        _regKey = Registry.Users.OpenSubKey(regPath, writable);
                        break;
                    default:
                        _regKey = null;
                        // An enum value cast from an undefined number lands here and yields false.
                        _lastError = "Invalid registry base key";
                        break;
                }
            }
            catch (Exception ex)
            {
                // OpenSubKey throws for a bad path or missing rights; the exception is recorded,
                // and _regKey stays null because of the Close above.
                _lastError = ex.ToString();
            }

            return (_regKey != null);
        }

        public void Close()
        {
            if (_regKey != null)
            {
                _regKey.Close();
                _regKey = null;
            }
        }

        /// <summary>
        /// Returns null when no key is open or the child is missing. The returned wrapper is
        /// independent of this one and must be closed by the caller.
        /// </summary>
        public TaldarenRegistry OpenSubKey(string key, bool writable)
        {
            TaldarenRegistry retRegKey = null;
            if (_regKey != null)
            {
                RegistryKey subkey = _regKey.OpenSubKey(key, writable);
                if (subkey != null)
                    retRegKey = new TaldarenRegistry(subkey);
            }

            return retRegKey;
        }

        /// <summary>
        /// Returns null rather than an empty array when no key is open.
        /// </summary>
        public string[] GetSubKeyNames()
        {
            string[] subkeys = null;
            if (_regKey != null)
            {
                subkeys = _regKey.GetSubKeyNames();
            }

            return subkeys;
        }

        public string[] GetValueNames()
        {
            string[] valueNames = null;
            if (_regKey != null)
            {
                valueNames = _regKey.GetValueNames();
            }

            return valueNames;
        }

        /// <summary>
        /// Returns true only when the value exists; otherwise value receives defaultValue. A value
        /// of any registry type is turned into text with ToString.
        /// </summary>
        public bool GetValueString(string name, ref string value, string defaultValue)
        {
            bool result = false;

            object nameValue = GetValue(name);
            if (nameValue != null)
            {
                value = nameValue.ToString();
                result = true;
            }
            else
                value = defaultValue;

            return result;
        }

        /// <summary>
        /// On a missing value, value keeps what the caller passed in. The stored data must be a
        /// string array, or the cast throws.
        /// </summary>
        public bool GetValueMultiString(string name, ref string[] value)
        {
            bool result = false;

            object nameValue = GetValue(name);
            if (nameValue != null)
            {
                value = (string[])nameValue;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// A DWORD of 30 gives the text "30" and parses to 30. A present but non-numeric value
        /// makes TryParse set value to 0, not defaultValue, and return false. A missing value gets
        /// defaultValue and also returns false.
        /// </summary>
        public bool GetValueInt(string name, ref int value, int defaultValue)
        {
            bool result = false;

            object nameValue = GetValue(name);
            if (nameValue != null)
            {
                result = Int32.TryParse(nameValue.ToString(), out value);
            }
            else
                value = defaultValue;

            return result;
        }

        public object GetValue(string name)
        {
            object value = null;

            try
            {
                // With no key open, the resulting exception is caught and recorded, so null comes
                // back just as for a missing value.
                value = _regKey.GetValue(name);
            }
            catch (Exception ex)
            {
                _lastError = ex.ToString();
            }
            return value;
        }

        /// <summary>
        /// Opens the key, creating it if needed, with write access. Like Open, it drops the current
        /// key first, so a failure leaves nothing held.
        /// </summary>
        public bool CreateSubKey(RegistryBaseKey baseKey, string regPath)
        {
            Close();

            // Attempt to open the registry sub key key.
            try
            {
                switch (baseKey)
                {
                    case RegistryBaseKey.ClassesRoot:
                        _regKey = Registry.ClassesRoot.CreateSubKey(regPath);
                        break;
                    case RegistryBaseKey.CurrentConfig:
                        _regKey = Registry.CurrentConfig.CreateSubKey(regPath);
                        break;
                    case RegistryBaseKey.CurrentUser:
                        _regKey = Registry.CurrentUser.CreateSubKey(regPath);
                        break;
                    case RegistryBaseKey.DynData:
                        _regKey = Registry.DynData.CreateSubKey(regPath);
                        break;
                    case RegistryBaseKey.LocalMachine:
                        _regKey = Registry.LocalMachine.CreateSubKey(regPath);
                        break;
                    case RegistryBaseKey.PerformanceData:
                        _regKey = Registry.PerformanceData.CreateSubKey(regPath);
                        break;
                    case RegistryBaseKey.Users:
                        _regKey = Registry.Users.CreateSubKey(regPath);
                        break;
                    default:
                        _regKey = null;
                        _lastError = "Invalid registry base key";
                        break;
                }
            }
            catch (Exception ex)
            {
                _lastError = ex.ToString();
            }

            return (_regKey != null);
        }

        /// <summary>
        /// The value is stored as a DWORD. Any failure, including a key opened without write
        /// access, returns false and is recorded in LastError.
        /// </summary>
        public bool SetValue(string name, int value)
        {
            bool result = false;
            try
            {
                _regKey.SetValue(name, value, RegistryValueKind.DWord);
                result = true;
            }
            catch (Exception ex)
            {
                _lastError = ex.ToString();
            }

            return result;
        }

        public bool SetValue(string name, string value)
        {
            bool result = false;
            try
            {
                // The value is stored as a plain string.
                _regKey.SetValue(name, value, RegistryValueKind.String);
                result = true;
            }
            catch (Exception ex)
            {
                _lastError = ex.ToString();
            }

            return result;
        }

        public bool SetValue(string name, object value)
        {
            bool result = false;
            try
            {
                // With no kind given, the registry library infers one from the value's runtime
                // type.
                _regKey.SetValue(name, value);
                result = true;
            }
            catch (Exception ex)
            {
                _lastError = ex.ToString();
            }

            return result;
        }

        public string LastError
        {
            get { return _lastError; }
        }

    }
}
