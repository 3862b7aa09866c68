using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Xml;
using MeltaZo.DalnoNo.General;
using Microsoft.Win32;

namespace MeltaZo.DalnoNo
{
    /// <summary>
    /// Tools class, to encapsulate variety of helper functions.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Size of 1 kilobytes in bytes.
        /// </summary>
        public const int KB = 1024;
        /// <summary>
        /// Size of 1 megabytes in bytes.
        /// </summary>
        public const int MB = KB * KB;
        /// <summary>
        /// Size of 1 gigabytes in bytes.
        /// </summary>
        public const int GB = MB * KB;

        /// <summary>
        /// Returns true if the first <paramref name="fieldCount"/> fields
        /// of both versions are equal, otherwise false.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="fieldCount"></param>
        /// <returns></returns>
        public static bool CompareVersions(Version source, Version target, int fieldCount)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            if (fieldCount < 1 || fieldCount > 4)
            {
                throw new ArgumentOutOfRangeException("fieldCount");
            }
            if (source.Major != target.Major)
            {
                return false;
            }
            if ((fieldCount > 1) &&
                (source.Minor != target.Minor))
            {
                return false;
            }
            if ((fieldCount > 2) &&
                (source.Build != target.Build))
            {
                return false;
            }
            if ((fieldCount > 3) &&
                (source.Revision != target.Revision))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method checks to see if a package Uri is valid.
        /// </summary>
        /// <param name="uri">A <see cref="Uri"/> that specifies the resource to check.</param>
        /// <returns>true if the resource specified by the Uri can be contacted, otherwise
        /// false.</returns>
        public static bool CheckPackage(Uri uri)
        {
            try
            {
                WebRequest request = WebRequest.Create(uri);
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (NotSupportedException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a properly formattted taldaren application package spec filename
        /// based on the input arguments. The package name is assumed to be the
        /// first part of the package spec as described by the guidlines:
        /// [PackageName].[MajorVersionNumber].[MinorVersionNumber].pkg
        /// 
        /// For example:
        ///   IndividualAuthor.1.1.pkg
        /// </summary>
        /// <param name="packageName">The application package name, which equals
        /// to the name of the taldaren application. For example: IndividualAuthor.</param>
        /// <param name="version">A <see cref="System.Version"/> object containing
        /// major, minor components of the given version.</param>
        /// <returns>A formatted package version as described above.</returns>
        public static string GetUpdatePackageFileName(string packageName, Version version)
        {
            if (string.IsNullOrEmpty(packageName))
            {
                throw new ArgumentNullException("packageName");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.pkg",
                packageName.Replace(' ', '_'), version.ToString(2));
        }

        public static bool GetAppInfoFromPackageName(string packageName,
            out string appName, out int majorVersion, out int minorVersion)
        {
            appName = string.Empty;
            majorVersion = 0;
            minorVersion = 0;
            if (string.IsNullOrEmpty(packageName))
            {
                Logger.Error("GetAppInfoFromPackageName: Empty or null package name passed");
                return false;
            }

            string[] parts = packageName.Split(new char[] { '.' },
                StringSplitOptions.RemoveEmptyEntries);
            // at least 4 is required to indicate a valid pkg file name on disk.
            if (parts.Length < 4)
            {
                Logger.Error("GetAppInfoFromPackageName: Invalid package name ({0})", packageName);
                return false;
            }
            int indexCount = parts.Length - 1;
            if (string.Compare(parts[indexCount], "pkg", true, CultureInfo.InvariantCulture) != 0)
            {
                Logger.Error("GetAppInfoFromPackageName: Invalid package extension ({0})", packageName);
                return false;
            }
            if (!Int32.TryParse(parts[indexCount - 1], out minorVersion))
            {
                Logger.Error("GetAppInfoFromPackageName: Invalid minor version ({0})", packageName);
                return false;
            }
            if (!Int32.TryParse(parts[indexCount - 2], out majorVersion))
            {
                Logger.Error("GetAppInfoFromPackageName: Invalid major version ({0})", packageName);
                return false;
            }
            for (int x = 0; x < indexCount - 2; x++)
            {
                if (x > 0)
                {
                    appName = appName + "." + parts[x];
                }
                else
                {
                    appName = parts[x];
                }
            }
            return true;
        }
        /// <summary>
        /// Generates a Uri to where application updater packages are stored.
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static Uri GenerateUpdaterPackageUri(Version version)
        {
            string filePath = Path.Combine(Configuration.CatalogSource.ToString(),
                GetUpdatePackageFileName(TaldarenUpdateEngine.ApplicationName, version));

            return new Uri(filePath);
        }
        /// <summary>
        /// Downloads the Taldaren catalog file form a <para>uri</para> which 
        /// provides the location of the update catalog into a string,
        /// and then retrieves the relevant information to self-update the 
        /// application updater.
        /// </summary>
        /// <param name="uri">A Uri that specifies where the catalog is retrieved.
        /// It can be any scheme that the <see cref="StreamUtilities"/> methods will 
        /// support.</param>
        /// <param name="xml">A read string containing the catalog XML doement. It is a 
        /// copy of the data retrieved from the Uri.</param>
        /// <param name="appUpdateVersion">An out Version instance representing the most
        /// recent version of the application updater. If the method returned false, then
        /// this value is non-deterministic.</param>
        /// <param name="revisionDate">Returns the DateTime instance reflecting the revision
        /// date of the catalog. This value can be used to determine which of two given catalog files
        /// is more recent. Note, if method returned false, this value is non-deterministic.</param>
        /// <returns></returns>
        public static bool ReadCatalogString(Uri uri, out string xml, out Version appUpdateVersion,
            out DateTime revisionDate)
        {
            xml = string.Empty;
            revisionDate = DateTime.Now;
            appUpdateVersion = new Version();
            if (uri == null)
            {
                return false;
            }
            // Memory Stream
            MemoryStream stream = new MemoryStream();
            // Download Stream

            if (!StreamUtilities.DownloadStream(stream, uri))
            {
                return false;
            }
            stream.Flush();
            stream.Seek(0, SeekOrigin.Begin);
            xml = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            stream.Seek(0, SeekOrigin.Begin);
            XmlReader reader = XmlReader.Create(stream);

            string sMajor = string.Empty;
            string sDate = string.Empty;
            string sMinor = string.Empty;
            string sBuild = string.Empty;
            string sRevision = string.Empty;
            appUpdateVersion = null;
            revisionDate = DateTime.MinValue;

            try
            {
                // Locate the root node 'TaldarenCatalog'
                while (reader.Read())
                {
                    string name = reader.Name;
                    // test for valid start element
                    if (string.Compare("TaldarenCatalog", name, true, CultureInfo.InvariantCulture) == 0)
                    {
                        sMajor = reader.GetAttribute("UpdaterMajorVersion");
                        sDate = reader.GetAttribute("UpdateDate");
                        sMinor = reader.GetAttribute("UpdaterMinorVersion");
                        sBuild = reader.GetAttribute("UpdaterBuild");
                        sRevision = reader.GetAttribute("UpdaterRevision");
                        break;
                    }
                }
            }
            catch (XmlException)
            {
                return false;
            }
            int iMajor;
            if (!Int32.TryParse(sMajor, out iMajor))
            {
                return false;
            }
            int iMinor;
            if (!Int32.TryParse(sMinor, out iMinor))
            {
                return false;
            }
            int iBuild;
            if (!Int32.TryParse(sBuild, out iBuild))
            {
                iBuild = 0;
            }
            int iRevision;
            if (!Int32.TryParse(sRevision, out iRevision))
            {
                iRevision = 0;
            }
            DateTime date;
            if (!DateTime.TryParse(sDate, out date))
            {
                return false;
            }
            appUpdateVersion = new Version(iMajor, iMinor, iBuild, iRevision);
            revisionDate = date;
            return true;
        }

        /// <summary>
        /// Removes a leader such as "file:" from the incoming path
        /// string.
        /// </summary>
        /// <param name="path">A string containing the path to check</param>
        /// <exception cref="ArgumentNullException">Thrown if the path argument is null.</exception>
        /// <returns>The same string, minus a leading 'file:' if it exists.</returns>
        internal static string StripUriLeader(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            if (path.StartsWith("file:"))
            {
                path = path.Substring("file:".Length).Trim(new char[] { '\\', '/' });
                // a rooted Unix path keeps its leading '/'
                if (Path.DirectorySeparatorChar == '/') path = "/" + path;
            }
            return path;
        }

        /// <summary>
        /// There is purposefully no SizeToString(Int32), all types
        /// will be up-casted to an Int64 type, but recasting every integer
        /// type seemed like too much redundant code at the time.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if bytes 
        /// is less than zero.</exception>
        public static string SizeToString(Int64 bytes)
        {
            if (bytes < 0)
            {
                throw new ArgumentOutOfRangeException("bytes");
            }
            double value;
            string extraText;
            if (bytes < MB)
            {
                value = (double)bytes / KB;
                extraText = " KB";
            }
            else if (bytes < GB)
            {
                value = (double)bytes / MB;
                extraText = " MB";
            }
            else
            {
                value = (double)bytes / GB;
                extraText = " GB";
            }
            return value.ToString("F2", CultureInfo.CurrentUICulture) + extraText;
        }

        /// <summary>
        /// Calculates and returns a SHA1 hashed value of the file provided.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string CalculateFileFingerprint(string file)
        {
            byte[] hash = GenerateSha1Hash(file);
            string fingerprint = Convert.ToBase64String(hash);
            return fingerprint;
        }

        /// <summary>
        /// Generates a SHA1 hash of the file passed in.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static byte[] GenerateSha1Hash(string file)
        {
            FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
            HashAlgorithm algorithm = HashAlgorithm.Create("SHA1");
            byte[] hash = algorithm.ComputeHash(stream);
            stream.Close();

            return hash;
        }

        /// <summary>
        /// If a string starts and ends with double quotes "
        /// then return the string minus these characters.
        /// </summary>
        /// <param name="input">A value to check against.</param>
        /// <exception cref="ArgumentNullException">Thrown if input is null.</exception>
        /// <returns></returns>
        internal static string StripQuotes(string input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (input.Length < 2)
            {
                return input;
            }
            if (input[0] != '"' ||
                input[input.Length - 1] != '"')
            {
                return input;
            }
            return input.Substring(1, input.Length - 2);
        }
    }
}
