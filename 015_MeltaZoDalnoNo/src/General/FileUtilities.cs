/*
 * Wraps the file and directory operations used around the update process. These include polling
 * for a file to appear or vanish, deleting files and folders while swallowing common IO failures,
 * copying a folder's top-level files, and locating the running assembly and temporary paths. The
 * Safe helpers build on one another: SafeCopyDirectory clears its destination through
 * SafeEmptyDirectory, which deletes each file through SafeDeleteFile.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace MeltaZo.DalnoNo.General
{
    static class FileUtilities
    {
        internal static bool WaitForFileDeletion(string fileName,int maxSecondsToWait)
        {
            return WaitForFile(false, fileName, maxSecondsToWait);
        }

        internal static bool WaitForFileCreation(string fileName, int maxSecondsToWait)
        {
            return WaitForFile(true, fileName, maxSecondsToWait);
        }

        internal static bool WaitForFile(bool create, string fileName, int maxSecondsToWait)
        {
            // Polls once per second until the file's existence matches create. If the condition is
            // already met, it returns true without sleeping. With maxSecondsToWait set to 3 and
            // the condition never met, it sleeps three times and returns false after about three
            // seconds. A limit of zero or less still sleeps once before giving up.
            while (create != File.Exists(fileName))
            {
                Thread.Sleep(1000);
                maxSecondsToWait--;
                if (maxSecondsToWait <= 0)
                {
                    return false;
                }
            }

            return true;
        }

        public static void SafeEmptyDirectory(string directory)
        {
            if (Directory.Exists(directory))
            {
                try
                {
                    // Only files directly in the folder are removed. Subfolders stay, and files
                    // that SafeDeleteFile cannot delete are left in place without any error.
                    string[] files = Directory.GetFiles(directory);
                    foreach (var file in files)
                    {
                        SafeDeleteFile(file);
                    }
                }
                catch (Exception)
                {
                    // eat the exception
                }
            }
        }

        public static void SafeDeleteDirectory(string directory)
        {
            if (Directory.Exists(directory))
            {
                try
                {
                    // Deletes recursively, but only IOException is caught, so other failures such
                    // as access denial reach the caller.
                    Directory.Delete(directory, true);
                }
                catch (IOException)
                {
                    // eat the exception
                }
            }
        }

        public static string SafeCreateDirectory(string directory)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return directory;
        }

        /// <summary>
        /// Returns true when the file is gone afterwards, including when it never existed. Returns
        /// false when deletion failed for an IO or access reason.
        /// </summary>
        public static bool SafeDeleteFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return true;
            }

            try
            {
                File.Delete(fileName);
                return true;
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            return false;
        }

        internal static void SafeCopyDirectory(string sourceDirectory, string destination, bool clearDestination)
        {
            if (!Directory.Exists(destination))
            {
                Directory.CreateDirectory(destination);
            }
            else
            {
                if (clearDestination)
                {
                    SafeEmptyDirectory(destination);
                }
            }

            // Copies only top-level files, overwriting same-named ones; subfolders of the source
            // are not copied.
            string[] fileNames = Directory.GetFiles(sourceDirectory);
            foreach (string fileName in fileNames)
            {
                string destinationFile = Path.Combine(destination, Path.GetFileName(fileName));
                File.Copy(fileName, destinationFile, true);
            }
        }

        internal static string GetTempFilePath()
        {
            // Path.GetTempFileName creates an empty file with a unique name and returns its path.
            return Path.GetTempFileName();
        }

        internal static string GetTempFilePath(string fileName)
        {
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        /// <summary>
        /// Return directory for currently executing app (DalnoNo)
        /// </summary>
        internal static string GetExecutingDirectory()
        {
            return Path.GetDirectoryName(GetExecutingFilePath());
        }

        /// <summary>
        /// Return the version for currently executing app (DalnoNo)
        /// </summary>
        internal static Version GetCurrentVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version;
        }

        /// <summary>
        /// Return the file path for currently executing app (DalnoNo)
        /// </summary>
        internal static string GetExecutingFilePath()
        {
            // CodeBase is a URI-form location, so it is passed through Tools.StripUriLeader before
            // being used as a path.
            return Tools.StripUriLeader(Assembly.GetExecutingAssembly().CodeBase);
        }

        public static bool CompareDirectories(string sourceDirectory, string destinationDirectory)
        {
            if (!Directory.Exists(sourceDirectory) || !Directory.Exists(destinationDirectory))
            {
                return false;
            }

            // Only file counts and names are compared, case-sensitively and in the order GetFiles
            // returns them. Sizes, contents and subfolders are not checked.
            string[] filesSource = Directory.GetFiles(sourceDirectory);
            string[] filesDest = Directory.GetFiles(destinationDirectory);
            if (filesSource.Length != filesDest.Length)
            {
                return false;
            }

            for (int x = 0; x < filesSource.Length; x++)
            {
                if (Path.GetFileName(filesSource[x]) != Path.GetFileName(filesDest[x]))
                {
                    return false;
                }
            }

            return true;
        }

        public static DirectoryInfo CreateRandomTemporaryFolder(string prefix, bool create)
        {
            string tempFolder = Path.GetTempPath();
            string result = tempFolder;
            // The current tick count serves as the folder name; for example, prefix pkg gives
            // pkg.<ticks>. If that folder exists, the loop sleeps 1 ms and tries a new tick value.
            // With create false, only the name is chosen and no folder is made.
            while (true)
            {
                long ticks = DateTime.Now.Ticks;
                string randomFragment = ticks.ToString();
                string sResult = Path.Combine(tempFolder, prefix == null ? randomFragment : prefix + "." + randomFragment);
                if (!Directory.Exists(sResult))
                {
                    result = sResult;
                    break;
                }

                Thread.Sleep(1);
            }

            DirectoryInfo dirInfo = create ? Directory.CreateDirectory(result) : new DirectoryInfo(result);
            return dirInfo;
        }
    }
}
