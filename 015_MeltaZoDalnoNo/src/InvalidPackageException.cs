using System;

namespace MeltaZo.DalnoNo
{
    /// <summary>
    /// A package file that cannot be read or built: a missing source file, a bad length, count,
    /// name or SHA-1 in the package stream.
    /// </summary>
    public class InvalidPackageException : Exception
    {
        private string _packagePath;

        public InvalidPackageException()
            : base("Invalid package")
        {
        }

        public InvalidPackageException(string packagePath)
            : base(string.Format("Invalid package '{0}'", packagePath))
        {
            _packagePath = packagePath;
        }

        public InvalidPackageException(string packagePath, string message)
            : base(string.Format("Invalid package '{0}': {1}", packagePath, message))
        {
            _packagePath = packagePath;
        }

        public string PackagePath
        {
            get { return _packagePath; }
        }
    }
}
