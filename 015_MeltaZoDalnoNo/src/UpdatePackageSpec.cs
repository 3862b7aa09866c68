/*
 * Builds, saves and installs update packages. A spec lists source files, each with a target
 * folder, an action and arguments, and can be saved as XML or written as a gzip-compressed
 * package. The uncompressed package is an 8-byte header holding the body size and the item count,
 * followed by length-prefixed records: first manifest.xml, built from the spec, then each file
 * with its SHA-1 hash. OpenPackage and ProcessPackage decompress to a temporary file, check the
 * header, extract and hash-check every record, and rebuild a spec from the manifest.
 * ProcessPackage then installs through InstallPackage, which can roll back on failure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.IO.Compression;
using System.Security.Cryptography;
using MeltaZo.DalnoNo.General;

namespace MeltaZo.DalnoNo
{
    public class UpdatePackageSpec
    {
        /// <summary>
        /// Maps a key to its spec for duplicate checks and lookups. AddFileToPackage keys by source
        /// path, while OpenPackage and CreateUpdatePackageFromManifest key by the in-package file
        /// name. It is private, so XmlSerializer never writes it and it must be rebuilt after
        /// loading.
        /// </summary>
        private Dictionary<string, PackageFileSpec> _sourceToPackageFile;
        /// <summary>
        /// Holds the same specs in insertion order and is the collection the XML serializer writes.
        /// CreateManifest and SavePackage read the dictionary instead, so an entry that exists only
        /// here is not packaged.
        /// </summary>
        private List<PackageFileSpec> _packageFileList;

        /// <summary>
        /// The name and the four version parts are written as XML attributes and copied into the
        /// manifest. The name and major version later select the registered application during
        /// install.
        /// </summary>
        private string _packageName;
        private int _majorVersion;
        private int _minorVersion;
        private int _buildNumber;
        private int _revision;

    /// <summary>
    /// Each serializer is created once and reused: the first for spec files, the second for the
    /// manifest inside a package.
    /// </summary>
    private static XmlSerializer _packageSpecSerializer = new XmlSerializer(typeof(UpdatePackageSpec));
    private static XmlSerializer _packageSerializer = new XmlSerializer(typeof(MeltaZo.DalnoNo.XML.Manifest));

        /// <summary>
        /// Starts an empty spec with the given name and version; files are added afterwards through
        /// AddFileToPackage or AddPackageFileSpec.
        /// </summary>
        public UpdatePackageSpec(string packageName, int majorVersion, int minorVersion, int buildNumber, int revision)
        {
            _sourceToPackageFile = new Dictionary<string, PackageFileSpec>();
            _packageFileList = new List<PackageFileSpec>();
            _packageName = packageName;
            _majorVersion = majorVersion;
            _minorVersion = minorVersion;
            _buildNumber = buildNumber;
            _revision = revision;

        }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It only creates the empty
        /// collections, leaving the name null and the versions zero until the serializer sets them.
        /// </summary>
        public UpdatePackageSpec()
        {
            _sourceToPackageFile = new Dictionary<string, PackageFileSpec>();
            _packageFileList = new List<PackageFileSpec>();
        }

        [XmlAttribute(AttributeName="packageName")]
        public string PackageName
        {
            get {return _packageName;}
            set { _packageName = value;}
        }

        [XmlAttribute(AttributeName = "majorVersion")]
        public int MajorVersion
        {
            get { return _majorVersion; }
            set { _majorVersion = value; }
        }

        [XmlAttribute(AttributeName = "minorVersion")]
        public int MinorVersion
        {
            get { return _minorVersion; }
            set { _minorVersion = value; }
        }

        [XmlAttribute(AttributeName = "buildNumber")]
        public int BuildNumber
        {
            get { return _buildNumber; }
            set { _buildNumber = value; }
        }

        [XmlAttribute(AttributeName = "revision")]
        public int Revision
        {
            get { return _revision; }
            set { _revision = value; }
        }

        /// <summary>
        /// Serialized as repeated ProductUpdateList elements. Replacing the list through the setter
        /// does not touch the dictionary, so SynchronizeSourceToPackageMap must follow.
        /// </summary>
        [XmlElement("ProductUpdateList")]
        public List<PackageFileSpec> PackageFileList
        {
            get { return _packageFileList; }
            set { _packageFileList = value; }
        }

        /// <summary>
        /// Rebuilds the dictionary from the list, keyed by each SourcePath. Dictionary.Add throws
        /// on a repeated or null SourcePath, and a second call on the same instance throws because
        /// the keys are already present.
        /// </summary>
        public void SynchronizeSourceToPackageMap()
        {
            foreach (PackageFileSpec spec in _packageFileList)
            {
                _sourceToPackageFile.Add(spec.SourcePath, spec);
            }
        }

        /// <summary>
        /// Adds under the given key only if that key is new. A duplicate key leaves both
        /// collections unchanged, yet the passed spec is still returned rather than the stored one.
        /// </summary>
        public PackageFileSpec AddPackageFileSpec(string sourcePath, PackageFileSpec spec)
        {
            if (!_sourceToPackageFile.ContainsKey(sourcePath))
            {
                _sourceToPackageFile.Add(sourcePath, spec);
                _packageFileList.Add(spec);
            }
            return spec;

        }

        /// <summary>
        /// Returns the spec stored under the key, or null when the key is absent.
        /// </summary>
        public PackageFileSpec GetPackageFileSpec(string sourcePath)
        {
            if (! _sourceToPackageFile.ContainsKey(sourcePath))
            {
                return null;
            }
            PackageFileSpec spec = _sourceToPackageFile[sourcePath];
            return spec;
        }

        /// <summary>
        /// Writes this spec as XML, replacing any existing file; only the attributes and the list
        /// are written, not the dictionary.
        /// </summary>
        public void SavePackageSpec(string filename)
        {
            FileStream file = new FileStream(filename, FileMode.Create);
            _packageSpecSerializer.Serialize(file, this);

            file.Close();
        }

        /// <summary>
        /// Reads a spec written by SavePackageSpec and throws a plain Exception if the file is
        /// absent. It then rebuilds the dictionary from the deserialized list, so that lookups and
        /// packaging see the loaded files.
        /// </summary>
        public static UpdatePackageSpec LoadPackageSpec(string filename)
        {
            if (! File.Exists(filename))
            {
                throw new Exception("File '" + filename + "' not found.");
            }

            FileStream file = new FileStream(filename, FileMode.Open);
            UpdatePackageSpec spec;
            try
            {
                spec = (UpdatePackageSpec)_packageSpecSerializer.Deserialize(file);
            }
            finally
            {
                file.Close();
            }
            spec.SynchronizeSourceToPackageMap();
            return spec;
        }

        /// <summary>
        /// Builds the manifest from the name, the version parts and one PackageFile per dictionary
        /// entry. Each BuildPackageFile call fingerprints its source file and throws if that file
        /// is missing.
        /// </summary>
        public XML.Manifest CreateManifest()
        {
            XML.Manifest manifest = new MeltaZo.DalnoNo.XML.Manifest();
            manifest.name = _packageName;
            manifest.majorVersion = _majorVersion;
            manifest.minorVersion = _minorVersion;
            manifest.build = _buildNumber;
            manifest.revision = _revision;
            manifest.updateFiles = new List<MeltaZo.DalnoNo.XML.PackageFile>();

            foreach (PackageFileSpec spec in _sourceToPackageFile.Values)
            {

                manifest.updateFiles.Add(spec.BuildPackageFile());
            }

            return manifest;
        }

        /// <summary>
        /// Adds a file, or updates it if its source path is already a key. For an existing key only
        /// Action, TargetType, RelativeTarget and CommandLineParam change; Primary and the stored
        /// in-package file name keep their old values.
        /// </summary>
        public PackageFileSpec AddFileToPackage(string sourceFilePath, XML.TargetLocationDir target, string relativeDest, XML.Operation action, string commandArgs, bool primary)
        {
            PackageFileSpec spec;
            if (_sourceToPackageFile.ContainsKey(sourceFilePath))
            {
                spec = _sourceToPackageFile[sourceFilePath];
                spec.Action = action;
                spec.TargetType = target;
                spec.RelativeTarget = relativeDest;
                spec.CommandLineParam = commandArgs;
                return spec;
            }

            // search to see if the filename isn't already found in the package
            Dictionary<string, bool> existingFileNameMap = new Dictionary<string,bool>();
            // Collects the file-name part of every source path already added; the new name is
            // checked against these.
            foreach (string s in _sourceToPackageFile.Keys)
            {
                string filename = Path.GetFileName(s);
                existingFileNameMap[filename] = true;
            }

            string fileNameCheckEmUp = Path.GetFileName(sourceFilePath);
            string fileNameBeginning = Path.GetFileName(sourceFilePath);
            int extraNum = 1;

            // Appends 1, 2 and so on after the whole name, extension included, until there is no
            // clash. For example, with app.exe already present, a new source file named app.exe is
            // stored in the package as app.exe1.
            while (existingFileNameMap.ContainsKey(fileNameCheckEmUp))
            {
                fileNameCheckEmUp = fileNameBeginning + extraNum.ToString(System.Globalization.CultureInfo.InvariantCulture);
                extraNum++;
            }

            // The possibly renamed name becomes the in-package file name used by the record and
            // the manifest, while the source path stays the dictionary key.
            spec = new PackageFileSpec(sourceFilePath, fileNameCheckEmUp, target, relativeDest, action, commandArgs, primary);
            _sourceToPackageFile.Add(sourceFilePath, spec);
            _packageFileList.Add(spec);
            return spec;
        }

        /// <summary>
        /// Writes the manifest record: name length, the ASCII name manifest.xml, the 20-byte SHA-1
        /// of the manifest bytes, the data length, then the data. This is the layout
        /// ReadAndSaveFileFromStream parses. It returns the summed write counts, which go into the
        /// package size.
        /// </summary>
        private int SaveManifestToFileStream(FileStream outputStream)
        {
            XML.Manifest manifest = CreateManifest();
            // The manifest is serialized into memory first, so its length and hash are known
            // before any byte reaches the package.
            MemoryStream memStream = new MemoryStream();
            _packageSerializer.Serialize(memStream, manifest);
            byte[] manifestData = memStream.ToArray();
            // BitConverter produces the 4 length bytes in the machine's byte order, and the reader
            // decodes them the same way.
            byte[] manifestSizeBytes = BitConverter.GetBytes(manifestData.Length);

            memStream.Close();

            // compute the manifest checksum
            SHA1 sha1 = SHA1.Create();
            byte[] hashBytes = sha1.ComputeHash(manifestData);

            // write the manifest.xml
            string filename = "manifest.xml";
            byte[] filenameBytes = System.Text.Encoding.ASCII.GetBytes(filename);
            byte[] filenameSizeBytes = BitConverter.GetBytes(filenameBytes.Length);


            // If each write counts its array length, a 500-byte manifest gives 4 + 12 + 20 + 4 +
            // 500 = 540 bytes.
            int size = 0;
            size += StreamUtilities.WriteToStream(filenameSizeBytes, outputStream);
            size += StreamUtilities.WriteToStream(filenameBytes, outputStream);
            size += StreamUtilities.WriteToStream(hashBytes, outputStream);
            size += StreamUtilities.WriteToStream(manifestSizeBytes, outputStream);
            size += StreamUtilities.WriteToStream(manifestData, outputStream);
            return size;
        }

        /// <summary>
        /// Writes one file record in the same layout as the manifest record. It hashes the source
        /// file on disk and throws InvalidPackageException if that file no longer exists.
        /// </summary>
        private static int SavePackageSpecFileToStream(PackageFileSpec spec, FileStream outputStream)
        {
            FileInfo info = new FileInfo(spec.SourcePath);
            if (! info.Exists)
            {
                throw new InvalidPackageException(spec.SourcePath);
            }

            // The length field holds a 4-byte int, so the record stores info.Length cast to int.
            int fileSize = (int)info.Length;
            // The in-package name, not the source path, is stored as ASCII; the reader rejects
            // names of 0 bytes or over 256 bytes.
            byte[] filename = System.Text.Encoding.ASCII.GetBytes(spec.Filename);
            byte[] filenameSize = BitConverter.GetBytes(filename.Length);
            byte[] sha1 = GenerateSha1Hash(spec.SourcePath);
            byte[] fileSizeBytes = BitConverter.GetBytes(fileSize);

            int size = 0;
            size += StreamUtilities.WriteToStream(filenameSize, outputStream);
            size += StreamUtilities.WriteToStream(filename, outputStream);
            size += StreamUtilities.WriteToStream(sha1, outputStream);
            size += StreamUtilities.WriteToStream(fileSizeBytes, outputStream);
            // For a 1000-byte a.dll the record totals 4 + 5 + 20 + 4 + 1000 = 1033 bytes, with the
            // data count coming from AppendFileToStream.
            size += StreamUtilities.AppendFileToStream(spec.SourcePath, outputStream);
            return size;
        }

        /// <summary>
        /// Returns the 20-byte SHA-1 of a file's contents, opening the file read-only while
        /// allowing other readers. It is used both when records are written and when extracted
        /// files are checked.
        /// </summary>
        private static byte[] GenerateSha1Hash(string file)
        {
            FileStream localFileStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read);
            HashAlgorithm hashAlg = SHA1.Create();

            byte[] sha1Bytes = hashAlg.ComputeHash(localFileStream);
            localFileStream.Close();
            return sha1Bytes;
        }


        /// <summary>
        /// Saves under the default name from CreatePackageFileName.
        /// </summary>
        public string SavePackage(string destinationFolder, out string fingerPrint)
        {
            return SavePackage(destinationFolder, null, out fingerPrint);
        }

        /// <summary>
        /// Builds the uncompressed package in a temporary file, then gzip-compresses it into
        /// destinationFolder. The output takes the given name, or CreatePackageFileName when that
        /// name is null or empty. It returns the output path and, through fingerPrint,
        /// Tools.CalculateFileFingerprint of the compressed file. The finally block deletes the
        /// temporary file.
        /// </summary>
        public string SavePackage(string destinationFolder, string filename, out string fingerPrint)
        {
            string tempFile = Path.GetTempFileName();
            FileStream file = null;
            GZipStream gzStream = null;
            try
            {
                file = new FileStream(tempFile, FileMode.Create);
            
                // write out the package size (to be determined)
                int packageSize = 0;
                // A zero placeholder fills the first 4 bytes until the real size is known; it is
                // overwritten once all records are written.
                byte[] packageSizeBytes = BitConverter.GetBytes(packageSize);
                StreamUtilities.WriteToStream(packageSizeBytes, file);
            
                // Write the number of items in the package ( +1 for the manifest file)
                int items = 1 + _sourceToPackageFile.Values.Count;
                byte[] itemCount = BitConverter.GetBytes(items);
                StreamUtilities.WriteToStream(itemCount, file);

                // Next write the manifest to the package
                packageSize += SaveManifestToFileStream(file);

                // Records follow in dictionary order, the same order CreateManifest used for the
                // manifest's file list.
                foreach (PackageFileSpec spec in _sourceToPackageFile.Values)
                {
                    packageSize += SavePackageSpecFileToStream(spec, file);
                }

                // The stored size counts only the bytes after the 8-byte header, so OpenPackage
                // compares it with the uncompressed length minus 8. With the 540-byte manifest and
                // the 1033-byte a.dll above, it stores 1573 and the uncompressed file is 1581
                // bytes.
                file.Seek(0, SeekOrigin.Begin);
                packageSizeBytes = BitConverter.GetBytes(packageSize);
                StreamUtilities.WriteToStream(packageSizeBytes, file);
                // Closed before being reopened for reading, so the copy below sees every written
                // byte.
                file.Close();

                string destFilename = Path.Combine(destinationFolder, string.IsNullOrEmpty(filename) ? CreatePackageFileName() : filename);
                FileStream gzFile = new FileStream(destFilename, FileMode.Create);
                // Closing gzStream also closes gzFile, which has no separate close call.
                gzStream = new GZipStream(gzFile, CompressionMode.Compress);

                byte[] buffer = new byte[1024];
                int bytesRead = 0;
                file = new FileStream(tempFile, FileMode.Open, FileAccess.Read);

                // Copies in 1024-byte blocks until Read returns 0 at the end of the file.
                while ( (bytesRead=file.Read(buffer,0,1024)) > 0)
                {
                    gzStream.Write(buffer, 0, bytesRead);
                }

                file.Close();
                // The gzip stream must be closed before fingerprinting, so the compressed data is
                // fully written to the output file.
                gzStream.Close();

                fingerPrint = Tools.CalculateFileFingerprint(destFilename);
                return destFilename;
            }
            finally
            {
                // This also runs on success, where closing already-closed streams again has no
                // effect; the temporary file is removed here in every path.
                if (file != null)
                {
                    file.Close();
                }
                File.Delete(tempFile);
                if (gzStream != null)
                {
                    gzStream.Close();
                }
            }
        }

        /// <summary>
        /// Passes the name and a three-part Version of major, minor and build to
        /// Tools.GetUpdatePackageFileName. The revision is not part of the name, so specs that
        /// differ only in revision get the same default file name.
        /// </summary>
        public string CreatePackageFileName()
        {
            StringBuilder sb = new StringBuilder();

            System.Version updateVersion = new System.Version(_majorVersion, _minorVersion, _buildNumber);
            sb.Append(Tools.GetUpdatePackageFileName(_packageName, (System.Version) updateVersion));

            string destFilename = sb.ToString();
            return destFilename;
        }

        /// <summary>
        /// Decompresses a package into a temporary file and checks its header. It extracts the
        /// manifest and every file record into contentDestinationFolder with hash checks, then
        /// returns a new spec built from the manifest whose source paths point at the extracted
        /// files. The extracted files stay in the folder; only the temporary file is deleted.
        /// </summary>
        public static UpdatePackageSpec OpenPackage(string packageFile, string contentDestinationFolder)
        {
            if (!File.Exists(packageFile))
            {
                throw new FileNotFoundException("Package file not found", packageFile);
            }

            string gzipExtractedFilename = Path.GetTempFileName();
            // This temporary file stays open through parsing and is closed and deleted in the
            // finally block.
            FileStream gZipOutputFile = new FileStream(gzipExtractedFilename, FileMode.Create);
            try
            {
                FileStream gzipInputFile = new FileStream(packageFile, FileMode.Open, FileAccess.Read);
                GZipStream gzipStrm = new GZipStream(gzipInputFile, CompressionMode.Decompress);
                byte[] buffer = new byte[1024];
                int bytesuncompressed = 0;
                int fileSizeUncompressed = 0;
                // fileSizeUncompressed counts every decompressed byte for the size check below.
                while ((bytesuncompressed = gzipStrm.Read(buffer, 0, buffer.Length)) > 0)
                {
                    gZipOutputFile.Write(buffer, 0, bytesuncompressed);
                    fileSizeUncompressed += bytesuncompressed;
                }

                gzipStrm.Close();
                gzipInputFile.Close();
                gZipOutputFile.Flush();
                // Flushes, then rewinds so the reads below start at the header in the same stream.
                gZipOutputFile.Seek(0, SeekOrigin.Begin);

                int packageFileSize = 0;
                if (!ReadIntValueFromStream(gZipOutputFile, out packageFileSize))
                {
                    throw new InvalidPackageException(packageFile, "Failure reading size from stream");
                }

                // The header size excludes its own 4 bytes and the 4-byte item count, hence the
                // minus 8; a truncated or padded package fails here.
                if (fileSizeUncompressed - 8 != packageFileSize)
                {
                    throw new InvalidPackageException(packageFile, "Bytes read not valid size");
                }

                int itemCount = 0;
                if (!ReadIntValueFromStream(gZipOutputFile, out itemCount))
                {
                    throw new InvalidPackageException(packageFile, "Failure reading count of items from stream");
                }

                // The count includes the manifest, so a valid package reports at least 1.
                if (itemCount == 0)
                {
                    throw new InvalidPackageException(packageFile, "Package reported zero items");
                }

                string manifestFilename = "";
                // The manifest must be the first record. A false return covers any malformed or
                // hash-mismatched first record, and the name is then checked separately.
                if (! ReadAndSaveFileFromStream(gZipOutputFile, contentDestinationFolder, out manifestFilename))
                {
                    throw new InvalidPackageException(packageFile, "Manifest not first item in package");
                }

                if (!manifestFilename.Equals("manifest.xml"))
                {
                    throw new InvalidPackageException(packageFile, "Manifest name not valid");
                }

                string manifestFilePath = Path.Combine(contentDestinationFolder, manifestFilename);
                XML.Manifest manifest = CreateManifestFromManifestFile(manifestFilePath);
            
                // Now we have the manifest in place
                List<string> extractedFilesList = new List<string>();
                // The index starts at 1 because the manifest was item 0. Each remaining record is
                // written into the folder and must pass its hash check, or the whole open fails.
                for (int index = 1; index < itemCount; index++)
                {
                    string packageFilename;
                    if (!ReadAndSaveFileFromStream(gZipOutputFile, contentDestinationFolder, out packageFilename))
                    {
                        throw new InvalidPackageException(packageFile, "Error reading and saving file from stream");
                    }
                    else
                    {
                        extractedFilesList.Add(packageFilename);
                    }
                }

                // Keys are the in-package file names, not source paths, and each source path is
                // the extracted file inside contentDestinationFolder. If the manifest repeats a
                // file name, only the first entry is kept.
                UpdatePackageSpec spec = new UpdatePackageSpec(manifest.name, manifest.majorVersion, manifest.minorVersion, manifest.build, manifest.revision);
                foreach (XML.PackageFile file in manifest.updateFiles)
                {
                    string sourceFilePath = Path.Combine(contentDestinationFolder, file.filename);
                    PackageFileSpec fileSpec = new PackageFileSpec(sourceFilePath, file.filename, file.targetType, file.relativeTarget, file.action, file.commandLineParam, file.primary);
                    spec.AddPackageFileSpec(file.filename, fileSpec);
                }
            
                return spec;
            }
            finally
            {
                gZipOutputFile.Close();
                File.Delete(gzipExtractedFilename);
            }
        }

        /// <summary>
        /// Performs the same decompression, header checks and extraction as OpenPackage into
        /// workingFolder, but returns the parsed manifest so that the caller can install from it.
        /// </summary>
        private static XML.Manifest ExtractPackageAndManifest(string packageFile, string workingFolder)
        {

            string gzipExtractedFilename = Path.GetTempFileName();
            FileStream gZipOutputFile = new FileStream(gzipExtractedFilename, FileMode.Create);
            try
            {
                FileStream gzipInputFile = new FileStream(packageFile, FileMode.Open, FileAccess.Read);
                GZipStream gzipStrm = new GZipStream(gzipInputFile, CompressionMode.Decompress);
                byte[] buffer = new byte[1024];
                int bytesuncompressed = 0;
                int fileSizeUncompressed = 0;
                while ((bytesuncompressed = gzipStrm.Read(buffer, 0, buffer.Length)) > 0)
                {
                    gZipOutputFile.Write(buffer, 0, bytesuncompressed);
                    fileSizeUncompressed += bytesuncompressed;
                }

                gzipStrm.Close();
                gzipInputFile.Close();
                gZipOutputFile.Flush();
                gZipOutputFile.Seek(0, SeekOrigin.Begin);

                int packageFileSize = 0;
                if (!ReadIntValueFromStream(gZipOutputFile, out packageFileSize))
                {
                    throw new InvalidPackageException(packageFile, "Failure reading size from stream");
                }

                if (fileSizeUncompressed - 8 != packageFileSize)
                {
                    throw new InvalidPackageException(packageFile, "Bytes read not valid size");
                }

                int itemCount = 0;
                if (!ReadIntValueFromStream(gZipOutputFile, out itemCount))
                {
                    throw new InvalidPackageException(packageFile, "Failure reading count of items from stream");
                }

                if (itemCount == 0)
                {
                    throw new InvalidPackageException(packageFile, "Package reported zero items");
                }
                string manifestFilename = "";
                if (!ReadAndSaveFileFromStream(gZipOutputFile, workingFolder, out manifestFilename))
                {
                    throw new InvalidPackageException(packageFile, "Manifest not first item in package");
                }

                if (!manifestFilename.Equals("manifest.xml"))
                {
                    throw new InvalidPackageException(packageFile, "Manifest name not valid");
                }

                string manifestFilePath = Path.Combine(workingFolder, manifestFilename);
                XML.Manifest manifest = CreateManifestFromManifestFile(manifestFilePath);

                // Now we have the manifest in place
                List<string> extractedFilesList = new List<string>();
                // Every record is written into workingFolder, where InstallPackage later finds
                // each file by its in-package name.
                for (int index = 1; index < itemCount; index++)
                {
                    string packageFilename;
                    if (!ReadAndSaveFileFromStream(gZipOutputFile, workingFolder, out packageFilename))
                    {
                        throw new InvalidPackageException(packageFile, "Error reading and saving file from stream");
                    }
                    else
                    {
                        extractedFilesList.Add(packageFilename);
                    }
                }


                return manifest;
            }
            finally
            {
                gZipOutputFile.Close();
                File.Delete(gzipExtractedFilename);
            }
        }

        /// <summary>
        /// Builds a spec from a manifest with source paths inside workingFolder, keyed by
        /// in-package file name, in the same way as OpenPackage.
        /// </summary>
        private static UpdatePackageSpec CreateUpdatePackageFromManifest(XML.Manifest manifest, string workingFolder)
        {
            UpdatePackageSpec spec = new UpdatePackageSpec(manifest.name, manifest.majorVersion, manifest.minorVersion, manifest.build, manifest.revision);
            foreach (XML.PackageFile file in manifest.updateFiles)
            {
                string sourceFilePath = Path.Combine(workingFolder, file.filename);
                PackageFileSpec fileSpec = new PackageFileSpec(sourceFilePath, file.filename, file.targetType, file.relativeTarget, file.action, file.commandLineParam, file.primary);
                spec.AddPackageFileSpec(file.filename, fileSpec);
            }

            return spec;
        }

        /// <summary>
        /// Applies the manifest entries to the registered application's install path in action
        /// order. Any exception is logged and turned into a false result, so the caller decides
        /// whether to roll back; this includes the exceptions thrown for failed executables or
        /// undeletable targets. Files copied before a failure stay in place unless rollback runs.
        /// </summary>
        private static bool InstallPackage(TaldarenRegisteredApplication registeredApp, XML.Manifest manifest, string workingFolder, RollbackProcessor rollbackProcessor)
        {
            bool retVal = false;
            try
            {
                string installRootPath = registeredApp.InstallPath;
                // The sort reorders the manifest's own list. Pre-copy executables run first, then
                // copies, copy-and-run entries, post-copy executables and after-reboot copies,
                // with Execute and any other action last.
                manifest.updateFiles.Sort(new PackageInstallationActionSorter());

                foreach (XML.PackageFile file in manifest.updateFiles)
                {
                    // RollbackExecute entries are never run during install.
                    if (file.action == XML.Operation.RollbackExecute)
                    {
                        continue;
                    }

                    string filePath = Path.Combine(workingFolder, file.filename);
                    // A null parameter becomes empty, and each [InstallPath] token becomes the
                    // install path in double quotes; for example, /dir [InstallPath] with install
                    // path C:\App gives /dir "C:\App".
                    string commandArgs = (file.commandLineParam == null) ? "" : file.commandLineParam;
                    commandArgs = commandArgs.Replace("[InstallPath]", "\"" + registeredApp.InstallPath + "\"");


                    switch (file.action)
                    {
                        // These run from the extracted copy in workingFolder, not from the install
                        // folder. A non-zero exit code or a run longer than five minutes aborts
                        // the install.
                        case XML.Operation.Execute:
                        case XML.Operation.PreCopyExecute:
                        case XML.Operation.PostCopyExecute:
                            Logger.Info("Executing '" + file.filename + " " + commandArgs);
                            if (!ExecuteSerialProcess(filePath, commandArgs))
                            {
                                throw new DalnoNoException("Error processing executable " + filePath);
                            }

                            break;
                        case XML.Operation.Copy:
                            {
                                // relativeTarget is joined to the file name by plain string
                                // concatenation, so it needs a trailing separator to name a
                                // subfolder. For example, bin\ plus a.dll gives bin\a.dll under
                                // the install root, while bin gives bina.dll.
                                string destination = Path.Combine(installRootPath, file.relativeTarget + file.filename);
                                Logger.Info("Install File {0} to {1}", filePath, destination);
                                // The destination is handed to the rollback processor before the
                                // old file is deleted, and only when rollback was requested.
                                if (rollbackProcessor != null)
                                {
                                    rollbackProcessor.AddFile(destination);
                                }
                                // The old file must be gone because File.Copy without an overwrite
                                // flag throws when the destination exists; a false result from
                                // SafeDeleteFile aborts the install.
                                if (!FileUtilities.SafeDeleteFile(destination))
                                {
                                    throw new DalnoNoException("Unable to update file " + destination + ".  Permission denied");
                                }
                                System.IO.File.Copy(filePath, destination);
                            }

                            break;
                        case XML.Operation.CopyAndExecute:
                            {
                                // Uses the same copy steps as Copy, then runs the copied file from
                                // the install folder.
                                string destination = Path.Combine(installRootPath, file.relativeTarget + file.filename);
                                Logger.Info("Install File {0} to {1}", filePath, destination);
                                if (rollbackProcessor != null)
                                {
                                    rollbackProcessor.AddFile(destination);
                                }
                                if (!FileUtilities.SafeDeleteFile(destination))
                                {
                                    throw new DalnoNoException("Unable to update file " + destination + ".  Permission denied");
                                }
                                System.IO.File.Copy(filePath, destination);

                                commandArgs = commandArgs.Replace("[InstallPath]", "'" + registeredApp.InstallPath + "'");
                                Logger.Info("Executing '" + destination + " " + commandArgs);
                                // Runs the installed copy; a non-zero exit code or a timeout
                                // aborts the install.
                                if (!ExecuteSerialProcess(destination, commandArgs))
                                {
                                    throw new DalnoNoException("Error processing executable " + destination);
                                }

                            }

                            break;

                        case XML.Operation.CopyAndExecuteAfterReboot:
                            {
                                // This action is only copied here; nothing in this method runs the
                                // file.
                                string destination = Path.Combine(installRootPath, file.relativeTarget + file.filename);
                                Logger.Info("Install File {0} to {1}", filePath, destination);
                                if (rollbackProcessor != null)
                                {
                                    rollbackProcessor.AddFile(destination);
                                }
                                if (!FileUtilities.SafeDeleteFile(destination))
                                {
                                    throw new DalnoNoException("Unable to update file " + destination + ".  Permission denied");
                                }
                                System.IO.File.Copy(filePath, destination);
                            }
                            break;
                        // Any action not listed above is skipped without error.
                        default:

                            break;
                    }
                }
                // Reached only if every entry was applied without an exception.
                retVal = true;
            }
            catch (Exception ex)
            {
                Logger.Info("Error occured during package processing");
                Logger.Error(ex);
                retVal = false;
            }
            return retVal;
        }


        /// <summary>
        /// Processes an update package file by extracting the update files to a temporary
        /// folder.  
        /// </summary>
        public static UpdatePackageSpec ProcessPackage(string packageFile, bool rollbackOnFailure)
        {
            // After extraction it installs into the registered application, rolls back on failure
            // when asked, and throws DalnoNoException if the install fails. The finally block
            // deletes the extraction folder whatever the outcome.
            if (!File.Exists(packageFile))
            {
                throw new FileNotFoundException("Package file not found", packageFile);
            }

            string contentDestinationFolder = null;
            try
            {
                // The random folder is named after the package file name without its extension. It
                // is assigned before extraction, so the finally block can delete it even if
                // extraction throws.
                contentDestinationFolder = FileUtilities.CreateRandomTemporaryFolder(Path.GetFileNameWithoutExtension(packageFile), true).FullName;
                // At the end of this call, TALDAREN has been extracted AND the files listed in manifest.xml have been extracted
                XML.Manifest manifest = ExtractPackageAndManifest(packageFile, contentDestinationFolder);

                UpdatePackageSpec updatePackageSpec = CreateUpdatePackageFromManifest(manifest, contentDestinationFolder);

                // Now the files have been extracted, and hashes validated
                RollbackProcessor rollbackProcessor = null;

                if (rollbackOnFailure)
                {
                    // Created only when rollback was requested; InstallPackage then registers each
                    // copy destination with it.
                    rollbackProcessor = new RollbackProcessor();
                }
                // The lookup uses the manifest name and major version. If that pair is not
                // registered, the package throws before any file is installed.
                TaldarenRegisteredApplication registeredApp = TaldarenApplicationRegistry.Instance.GetApplication(manifest.name, manifest.majorVersion);
                if (registeredApp == null)
                {
                    throw new DalnoNoException("Unable to process package.  '" + manifest.name + "' not registered with the TALDAREN Application");
                }

                bool success = InstallPackage(registeredApp, manifest, contentDestinationFolder, rollbackProcessor);
                // Rollback runs only on failure, but the processor's working path is cleaned up
                // either way, before the exception below is thrown.
                if (rollbackProcessor != null)
                {
                    if (!success)
                    {
                        rollbackProcessor.ExecuteRollbackProcedure();
                    }
                    rollbackProcessor.CleanupWorkingPath();
                }
                if (!success)
                {
                    throw new DalnoNoException("Unable to install package " + packageFile);
                }
                
                return updatePackageSpec;
            }
            finally
            {
                if (contentDestinationFolder != null)
                {
                    FileUtilities.SafeDeleteDirectory(contentDestinationFolder);
                }
            }
        }


        /// <summary>
        /// Starts the executable hidden, with no error dialog, and waits up to 5 * 60 * 1000 =
        /// 300000 ms (five minutes). It returns false on timeout and true only for exit code 0.
        /// </summary>
        public static bool ExecuteSerialProcess(string path, string arguments)
        {
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(path);

            psi.ErrorDialog = false;
            psi.Arguments = arguments;
            psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(psi))
            {
                if (!process.WaitForExit(5 * 60 * 1000))
                {
                    return false;
                }
                int exitCode = process.ExitCode;

                return exitCode == 0;
            }
        }

        /// <summary>
        /// Deserializes a manifest.xml extracted from a package; for a malformed file, Deserialize
        /// throws an InvalidOperationException.
        /// </summary>
        private static XML.Manifest CreateManifestFromManifestFile(string manifestFilePath)
        {

            // Deserialize Manifest
            XmlSerializer oXmlSerializer = new XmlSerializer(typeof(XML.Manifest));
            FileStream fs = new FileStream(manifestFilePath, FileMode.Open, FileAccess.Read);
            XML.Manifest manifest = (XML.Manifest)oXmlSerializer.Deserialize(fs);
            fs.Close();

            return manifest;
            

        }

        /// <summary>
        /// Reads exactly 4 bytes, a buffer sized by BitConverter.GetBytes on an int, and decodes
        /// them in the machine's byte order. A short read returns false and leaves readValue at 0.
        /// </summary>
        private static bool ReadIntValueFromStream(FileStream inputStream, out int readValue)
        {

            readValue = 0;
            byte[] buffer = BitConverter.GetBytes(readValue);
            if (inputStream.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                return false;
            }

            readValue = BitConverter.ToInt32(buffer, 0);
            return true;
        }

        /// <summary>
        /// Parses one record at the stream's position: int name length, ASCII name, 20-byte SHA-1,
        /// int data length, then the data. It writes the data to targetDirectory under that name.
        /// It returns true with the name only if every read succeeds, the path stays inside the
        /// folder and the hash matches; any false return leaves the stream mid-record.
        /// </summary>
        private static bool ReadAndSaveFileFromStream(FileStream inputStream, string targetDirectory, out string packageFilename)
        {
            packageFilename = "";

            int fileNameBytes = 0;
            if (!ReadIntValueFromStream(inputStream, out fileNameBytes))
            {
                return false;

            }

            // A name length of 0 or over 256 bytes is treated as a corrupt record.
            if (fileNameBytes == 0 || fileNameBytes > 256)
            {
                return false;
            }

            byte[] filenameData = new byte[fileNameBytes];
            if (inputStream.Read(filenameData, 0, filenameData.Length) != filenameData.Length)
            {
                return false;
            }
            string filename = System.Text.Encoding.ASCII.GetString(filenameData);

            // SHA1 file hash is always 20 bytes
            SHA1 sha1 = SHA1.Create();
            // HashSize is in bits, so 160 / 8 = 20 bytes.
            byte[] filehashData = new byte[sha1.HashSize / 8];
            if (inputStream.Read(filehashData, 0, filehashData.Length) != filehashData.Length)
            {
                return false;
            }

            int packageFileSize = 0;
            if (!ReadIntValueFromStream(inputStream, out packageFileSize))
            {
                return false;
            }

            // A data length larger than the whole decompressed file cannot be valid, so it is
            // rejected before any output file is created.
            if (packageFileSize > inputStream.Length )
            {
                return false;
            }

            // Read the file name
            // Read the file hash
            // Read the package size
            // Read the file

            FileUtilities.SafeCreateDirectory(targetDirectory);
            // Path.Combine returns a rooted name unchanged, and .. segments can climb out of the
            // folder. The check below rejects both; for example, ..\x.dll resolves outside
            // targetDirectory.
            string destFilename = Path.Combine(targetDirectory, filename);
            if (!IsPathInsideFolder(targetDirectory, destFilename))
            {
                return false;
            }

            FileStream outputFile = new FileStream(destFilename, FileMode.Create);

            byte[] buffer = new byte[1024];
            int bytesRead = 0;
            int bytesLeftToRead = packageFileSize;

            // Reads at most 1024 bytes, or the remaining count, at a time; 2500 bytes are copied
            // as 1024, 1024 and 452. A zero-byte read means the stream ended early, which leaves
            // bytesLeftToRead above 0 and fails the check below.
            while (bytesLeftToRead > 0)
            {
                if (bytesLeftToRead >= buffer.Length)
                {
                    bytesRead = inputStream.Read(buffer, 0, buffer.Length);
                    outputFile.Write(buffer, 0, bytesRead);
                    bytesLeftToRead = bytesLeftToRead - bytesRead;
                }
                else if (bytesLeftToRead < buffer.Length)
                {
                    bytesRead = inputStream.Read(buffer, 0, bytesLeftToRead);
                    outputFile.Write(buffer, 0, bytesRead);
                    bytesLeftToRead = bytesLeftToRead - bytesRead;
                }
                else
                {
                    bytesLeftToRead = 0;
                }
                if (bytesRead == 0)
                {
                    break;
                }
                
            }

            outputFile.Close();
            if (bytesLeftToRead > 0)
            {
                return false;
            }

            // The extracted file is hashed from disk and compared byte by byte with the 20 stored
            // bytes.
            byte[] calculatedHash = GenerateSha1Hash(destFilename);
            bool hashesMatch = true;
            for (int index = 0; index < filehashData.Length; index++)
            {
                if (filehashData[index] != calculatedHash[index])
                {
                    hashesMatch = false;
                    break;
                }
            }

            if (!hashesMatch)
            {
                return false;
            }

            packageFilename = filename;
            return true;

        }

        /// <summary>
        /// Resolves both paths to full form and tests a case-insensitive prefix. The trailing
        /// separator is added so that C:\pkg does not count C:\pkg2\a.dll as inside it. An empty
        /// folder means the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string folderFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!folderFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                folderFull += Path.DirectorySeparatorChar;
            }
            string pathFull = Path.GetFullPath(path);
            return pathFull.StartsWith(folderFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Orders entries by action rank so that lower ranks install first. List.Sort is not
        /// stable, so entries with equal rank may not keep their manifest order.
        /// </summary>
        private class PackageInstallationActionSorter : IComparer<XML.PackageFile>
        {
            public int Compare(XML.PackageFile x, XML.PackageFile y)
            {
                int rankX = GetRank(x.action);
                int rankY = GetRank(y.action);
                if (rankX > rankY)
                {
                    return 1;
                }
                if (rankX == rankY)
                {
                    return 0;
                }
                return -1;
            }

            /// <summary>
            /// Any action not named here, such as Execute, falls to rank 5 and sorts after all the
            /// named ones.
            /// </summary>
            private int GetRank(XML.Operation operation)
            {
                switch (operation)
                {
                    case XML.Operation.PreCopyExecute:
                        return 0;
                    case XML.Operation.Copy:
                        return 1;
                    case XML.Operation.CopyAndExecute:
                        return 2;
                    case XML.Operation.PostCopyExecute:
                        return 3;
                    case XML.Operation.CopyAndExecuteAfterReboot:
                        return 4;
                    default:
                        return 5;
                }
            }
        }

    }

    /// <summary>
    /// Describes one file in a spec: its source, its name inside the package, where and how it is
    /// installed, and its command-line parameter. It is serialized inside the spec XML and turned
    /// into a manifest entry by BuildPackageFile.
    /// </summary>
    public class PackageFileSpec
    {
        private string _sourcePath;
        private string _filename;
        private XML.TargetLocationDir _targetType;
        private string _relativeTarget;
        private XML.Operation _action;
        private string _commandLineParam;
        private bool _primary;
        /// <summary>
        /// XmlSerializer needs this constructor; it leaves every field unset.
        /// </summary>
        public PackageFileSpec()
        {
        }

        /// <summary>
        /// A null fileName falls back to the file-name part of the source path; for example,
        /// C:\build\a.dll gives a.dll.
        /// </summary>
        public PackageFileSpec(string sourcePath, string fileName, XML.TargetLocationDir targetType, string relativeTarget, XML.Operation action, string commandLineParam, bool primary)
        {
            _sourcePath = sourcePath;
            _filename = fileName == null ? Path.GetFileName(sourcePath) : fileName;
            _targetType = targetType;
            _relativeTarget = relativeTarget;
            _action = action;
            _commandLineParam = commandLineParam;
            _primary = primary;

        }

        [XmlElement(ElementName="sourcePath")]
        public string SourcePath
        {
            get { return _sourcePath; }
            set { _sourcePath = value; }
        }

        [XmlElement(ElementName="filename")]
        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        [XmlElement(ElementName="targetType")]
        public XML.TargetLocationDir TargetType
        {
            get { return _targetType; }
            set { _targetType = value; }
        }

        [XmlElement(ElementName="relativeTarget")]
        public string RelativeTarget
        {
            get { return _relativeTarget; }
            set { _relativeTarget = value; }
        }

        [XmlElement(ElementName="action")]
        public XML.Operation Action
        {
            get { return _action; }
            set { _action = value; }
        }

        [XmlElement(ElementName="commandLineParam")]
        public string CommandLineParam
        {
            get { return _commandLineParam; }
            set { _commandLineParam = value; }
        }

        /// <summary>
        /// Written as an attribute, while the other members are child elements.
        /// </summary>
        [XmlAttribute(AttributeName="primary")]
        public bool Primary
        {
            get { return _primary; }
            set { _primary = value; }
        }

        /// <summary>
        /// Creates the manifest entry for this file, fingerprinting the source file through
        /// Tools.CalculateFileFingerprint. It throws InvalidPackageException when SourcePath is
        /// null or the file does not exist.
        /// </summary>
        public XML.PackageFile BuildPackageFile()
        {
            if (_sourcePath == null)
            {
                throw new InvalidPackageException();
            }

            if (!File.Exists(_sourcePath))
            {
                throw new InvalidPackageException(_sourcePath);
            }
            string fingerPrint = Tools.CalculateFileFingerprint(_sourcePath);
            XML.PackageFile file = new MeltaZo.DalnoNo.XML.PackageFile(_filename, fingerPrint, _targetType, _relativeTarget, _action, _commandLineParam, _primary, true); 
            return file;

        }



    }

}
