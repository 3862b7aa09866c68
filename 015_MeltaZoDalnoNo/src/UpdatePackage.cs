/*
 * Declares an update package type built from a package file path and a destination path. A nested
 * FileDesc pairs a file name with its folder in private fields.
 */
using Microsoft.Win32;

namespace MeltaZo.DalnoNo
{
    public class UpdatePackage
    {
        public UpdatePackage(string packageFile, string destinationPath)
        {
        }

        public class FileDesc
        {
            private string _filename;
            private string _folder;

            public FileDesc(string filename, string folder)
            {
                _filename = filename;
                _folder = folder;
            }
        }
    }

}
