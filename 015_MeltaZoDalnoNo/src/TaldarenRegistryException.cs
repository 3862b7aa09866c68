using System;

namespace MeltaZo.DalnoNo
{
    public class TaldarenRegistryException : Exception
    {
        private string _registryKey;

        public TaldarenRegistryException(string registryKey)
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
