/*
 * Exception for a registry key judged invalid, keeping the key both in the formatted message and
 * in RegistryKey for callers.
 */
using System;

namespace MeltaZo.DalnoNo
{
    public class TaldarenRegistryError : Exception
    {
        private string _registryKey;

        public TaldarenRegistryError(string registryKey)
            : base(string.Format("Invalid Taldaren Registry Key '{0}'", registryKey))
        {
            _registryKey = registryKey;
        }

        public string RegistryKey
        {
            get { return _registryKey; }
        }
    }
}
