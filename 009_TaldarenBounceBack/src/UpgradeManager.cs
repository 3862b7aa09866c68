/*
 * Moves BounceBack settings between registry keys during an upgrade by driving regedit.exe.
 * ParseCommands fills the private fields from command-line switches, and Execute then runs either
 * the export or the import. Export searches two hives for the first installed edition and dumps
 * that key to a .reg file. It also records the edition name in an INI file. Import rewrites the
 * key name inside a previously exported .reg file to a new registry path and loads the result back
 * into the registry.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security;
using System.IO;

namespace Taldaren.BounceBack
{
    public class UpgradeManager
    {
        // Private variables
        private bool _bExport = false;
        /// <summary>
        /// Both flags can be set at once, but Execute only runs the export in that case.
        /// </summary>
        private bool _bImport = false;
        private string _iniFile = string.Empty;
        private string _logFile = string.Empty;
        /// <summary>
        /// Used as the export target and, for /imp, as the source file; after a successful import
        /// it holds the rewritten contents.
        /// </summary>
        private string _regFile = string.Empty;
        private string _regPath = string.Empty;
        /// <summary>
        /// Edition name set by FindBounceBackRegPath and written to the INI as the upgrade's source
        /// version.
        /// </summary>
        private string _upgFrom = string.Empty;

        // Constructor
        public UpgradeManager()
        {
        }

        // Public properties
        public string LogFile
        {
            get {
                // Stays empty unless /log: was given; in that case it defaults to BBUpgrade.log in
                // the temp folder.
                if (_logFile == string.Empty)
                {
                    _logFile = Path.Combine(Path.GetTempPath(), "BBUpgrade.log");
                }
                return _logFile;
            }
        }

        // Public methods
        // Parse command line arguments
        public bool ParseCommands(string[] args)
        {
            bool bResult = true;

            // Switch prefixes are matched case-insensitively, but Substring(5) keeps the value as
            // typed; if a switch repeats, its last value wins.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].ToLower().StartsWith("/exp:"))
                {
                    _bExport = true;
                    _regFile = args[i].Substring(5);
                }
                else if (args[i].ToLower().StartsWith("/imp:"))
                {
                    _bImport = true;
                    _regFile = args[i].Substring(5);
                }
                else if (args[i].ToLower().StartsWith("/reg:"))
                {
                    _regPath = args[i].Substring(5);
                }
                // This is a separate chain from the /exp, /imp and /reg checks, but no argument
                // can match both because the prefixes differ.
                if (args[i].ToLower().StartsWith("/ini:"))
                {
                    _iniFile = args[i].Substring(5);
                }
                else if (args[i].ToLower().StartsWith("/log:"))
                {
                    _logFile = args[i].Substring(5);
                }
            }

            // At least one mode switch is required.
            if (!_bExport && !_bImport)
            {
                bResult = false;
            }
            if (_bImport)
            {
                // Export may omit /exp's file because Export supplies a temp default, but an
                // import needs both the source file and the target key.
                if (_regFile == string.Empty || _regPath == string.Empty)
                {
                    bResult = false;
                }
            }

            return bResult;
        }

        // Execute command(export or import) 
        public bool Execute()
        {
            bool bResult = false;

            // Export is checked first, so it takes priority when both modes were requested.
            if (_bExport)
            {
                BBUpgradeLog.WriteLine("Start exporting process...");
                bResult = Export();
                if (bResult)
                {
                    BBUpgradeLog.WriteLine("Exporting process SUCCEEDED.");
                }
                else
                {
                    BBUpgradeLog.WriteLine("Exporting process FAILED.");
                }
            }
            else if (_bImport)
            {
                BBUpgradeLog.WriteLine("Start importing process...");
                bResult = Import();
                if (bResult)
                {
                    BBUpgradeLog.WriteLine("Importing process SUCCEEDED.");
                }
                else
                {
                    BBUpgradeLog.WriteLine("Importing process FAILED.");
                }
            }
            
            return bResult;
        }

        // Exporting current registry with regedit
        private bool Export()
        {
            // Create export reg path
            if (_regFile == string.Empty)
            {
                _regFile = Path.Combine(Path.GetTempPath(), "BBUpgrade.reg");
            }
            // The old file is removed first so the File.Exists check after regedit proves a new
            // export was written.
            if (File.Exists(_regFile))
            {
                File.Delete(_regFile);
            }

            // Export current BounceBack settings
            string result = FindBounceBackRegPath();
            bool bResult = false;

            if (result != null && result.Length > 0)
            {
                BBUpgradeLog.WriteLine("Found BounceBack: " + result);
                BBUpgradeLog.WriteLine("Exporting to: " + _regFile);
                Process proc = new Process();
                proc.StartInfo.FileName = "regedit.exe";
                proc.StartInfo.Arguments = string.Format("/s /e \"{0}\" \"{1}\"", _regFile, result);
                bResult = proc.Start();
                // If regedit has not exited within 3 seconds the result is false, and
                // short-circuiting skips reading ExitCode from a running process.
                bResult = bResult && proc.WaitForExit(3000) && proc.ExitCode == 0 && File.Exists(_regFile);
                proc.Dispose();

                // The INI is written whenever a key was found, even if the regedit export failed.
                if (_iniFile == string.Empty)
                {
                    _iniFile = Path.Combine(Path.GetTempPath(), "BBUpgrade.ini");
                }
                BBUpgradeLog.WriteLine("Exporting to: " + _iniFile);
                Taldaren.BounceBack.BBUpgrade.WriteToIni("Upgrade", "Version", _upgFrom, _iniFile);
            }
            else
            {
                BBUpgradeLog.WriteLine("Could not find BounceBack in the registry.");
            }

            return bResult;
        }

        // Import BounceBack settings into the given registry key
        private bool Import()
        {
            bool bResult = false;

            try
            {
                BBUpgradeLog.WriteLine("Importing from: " + _regFile);
                BBUpgradeLog.WriteLine("To registry key :" + _regPath);

                // Read Registry file
                StreamReader sr = new StreamReader(_regFile);
                string contents = sr.ReadToEnd();
                sr.Close();

                // Find out the existing BounceBack path
                int openIndex = contents.IndexOf('[');
                int closeIndex = contents.IndexOf(']');
                string regPath = contents.Substring(openIndex + 1, closeIndex - openIndex - 1);
                BBUpgradeLog.WriteLine("Old key: " + regPath);

                // Replace it with new path
                string newContents = contents.Replace(regPath, _regPath);

                // Write to new reg file
                string tmpFile = _regFile + ".reg";
                // For a source of "x.reg" the rewritten copy is "x.reg.reg".
                StreamWriter sw = new StreamWriter(tmpFile);
                sw.Write(newContents);
                sw.Flush();
                sw.Close();

                // Import old settings under the new key
                Process proc = new Process();
                proc.StartInfo.FileName = "regedit.exe";
                proc.StartInfo.Arguments = string.Format("/s \"{0}\"", tmpFile);
                bResult = proc.Start();
                bResult = bResult && proc.WaitForExit(3000) && proc.ExitCode == 0;
                proc.Dispose();

                // Only on success does the rewritten file replace the original; on failure the
                // original stays and the temp copy is left behind.
                if (bResult)
                {
                    File.Delete(_regFile);
                    File.Move(tmpFile, _regFile);
                }
            }
            catch
            {
                // Any failure while reading, rewriting or running regedit is reported as false.
                bResult = false;
                BBUpgradeLog.WriteLine("Exception occured while importing...");
            }

            return bResult;
        }

        // Search in registry
        private string FindBounceBackRegPath()
        {
            string path = string.Empty;

            TaldarenRegistry reg = new TaldarenRegistry();
            // Each row pairs a product key with the edition name recorded in _upgFrom.
            string[,] regPaths = new string[,] {
                { @"Software\TALDAREN Peripherals\BounceBack Express", "Express" },
                { @"Software\TALDAREN Peripherals\BounceBack Professional", "Professional" },
                { @"Software\TALDAREN Peripherals\BounceBack Enterprise", "Enterprise" },
                { @"Software\TALDAREN Peripherals\BounceBack Server", "Server" },
                { @"Software\TALDAREN Products\BounceBack Express", "Express" },
                { @"Software\TALDAREN Products\BounceBack Professional", "Professional" },
                { @"Software\TALDAREN Products\BounceBack Enterprise", "Enterprise" },
                { @"Software\TALDAREN Products\BounceBack Server", "Server" },
                { @"Software\TALDAREN Products\BounceBack Ultimate", "Ultimate" },
                { @"Software\TALDAREN Products\BounceBack Essential", "Essential" },
                { @"Software\TALDAREN Products\BounceBack Mobile", "Mobile" }
            };
            // Length of a two-dimensional array counts every element, so 22 strings divided by 2
            // gives the 11 rows.
            int nCount = regPaths.Length / 2;

            RegistryBaseKey reg_LH = RegistryBaseKey.LocalMachine;
            // The first pass searches HKEY_LOCAL_MACHINE and the second searches
            // HKEY_CURRENT_USER, so a machine-wide install wins over a per-user one.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < nCount; j++)
                {
                    if (reg.Open(reg_LH, regPaths[j, 0], false))
                    {
                        string [] keyList = reg.GetSubKeyNames();
                        if (keyList != null)
                        {
                            for (ushort z = 0; z < keyList.Length; z++)
                            {
                                // The first subkey that opens is chosen, and the search stops
                                // there without checking later rows or the other hive.
                                if (reg.Open(reg_LH, Path.Combine(regPaths[j, 0], keyList[z]), false))
                                {
                                    _upgFrom = regPaths[j, 1];
                                    if (reg_LH == RegistryBaseKey.LocalMachine)
                                    {
                                        // The hive is spelled out in full because regedit's export
                                        // argument and the import's bracketed key names use this
                                        // form.
                                        path = string.Format("HKEY_LOCAL_MACHINE\\{0}\\{1}", regPaths[j, 0], keyList[z]);
                                    }
                                    else
                                    {
                                        path = string.Format("HKEY_CURRENT_USER\\{0}\\{1}", regPaths[j, 0], keyList[z]);
                                    }
                                    return path;
                                }
                            }
                        }
                    }
                }
                reg_LH = RegistryBaseKey.CurrentUser;
            }

            // Null tells Export that no edition was found; Export also checks for an empty result.
            return null;
        }
    }
}
