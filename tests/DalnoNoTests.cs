using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using MeltaZo.DalnoNo;
using MeltaZo.DalnoNo.Commands;
using MeltaZo.DalnoNo.XML;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// Runs DalnoNo.exe from a folder of its own whose .config points CatalogSource (file://) at a
    /// catalog folder that the tests fill with catalog.xml and packages built by UpdatePackageSpec.
    /// </summary>
    public class DalnoNoTests : ScratchTest
    {
        const string UpdaterKey = @"SOFTWARE\MeltaZo\Application Updater";
        const string Updater = "TALDAREN Application Updater";
        readonly string updater = NewFolder(), catalog = NewFolder(), app = NewFolder();

        public DalnoNoTests()
        {
            Registry.LocalMachine.DeleteSubKeyTree(UpdaterKey, false);
            string tasks = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".local/share/Tasks");
            if (Directory.Exists(tasks))
                Directory.Delete(tasks, true);
            foreach (string file in Directory.GetFiles(Bin, "System.*.dll"))
                File.Copy(file, Path.Combine(updater, Path.GetFileName(file)));
            foreach (string name in new[] { "DalnoNo.exe", "MeltaZo.TaskScheduler.dll" })
                File.Copy(Path.Combine(Bin, name), Path.Combine(updater, name));
            File.WriteAllText(Path.Combine(updater, "DalnoNo.exe.config"), File.ReadAllText(Path.Combine(Bin, "DalnoNo.exe.config"))
                .Replace(new Uri(Path.Combine(Bin, "catalog") + "/").AbsoluteUri, new Uri(catalog + "/").AbsoluteUri));
            File.WriteAllText(Path.Combine(app, "demo.txt"), "v1");
        }

        /// <summary>
        /// DalnoNo's exit code. Mono at times aborts the process (SIGABRT, 134) after the run ended, while it
        /// stops the single-instance listener thread of its WindowsFormsApplicationBase; then the result
        /// is the one the run printed in its ShutdownHook line.
        /// </summary>
        int Run(string arguments, string folder = null)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder ?? updater, "DalnoNo.exe") + "\" " + arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                Match shutdown = Regex.Match(process.StandardOutput.ReadToEnd(), "<ShutdownHook Result=\"(\\w+)\"");
                Assert.True(process.WaitForExit(120000), "DalnoNo did not end");
                return process.ExitCode == 134 && shutdown.Success ? (int)Enum.Parse(typeof(CommandResult), shutdown.Groups[1].Value) : process.ExitCode;
            }
        }

        static object Value(string app, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UpdaterKey + @"\" + app))
                return key == null ? null : key.GetValue(name);
        }

        /// <summary>catalog.xml with the updater's version and one product, as the update server has it.</summary>
        void WriteCatalog(int updaterMajor, int updaterMinor, string product = "")
        {
            File.WriteAllText(Path.Combine(catalog, "catalog.xml"),
                "<TaldarenCatalog xmlns=\"http://meltazo.com/UpdateClient.xsd\" UpdaterMajorVersion=\"" + updaterMajor +
                "\" UpdaterMinorVersion=\"" + updaterMinor + "\" UpdateDate=\"2024-05-01\">" + product + "</TaldarenCatalog>");
        }

        /// <summary>A package of Demo App 1.1 in the catalog folder, listed in the catalog; its files go to the install folder.</summary>
        string PackageDemo(params (string name, string text, string target, Operation action)[] files)
        {
            string source = NewFolder();
            UpdatePackageSpec spec = new UpdatePackageSpec("Demo App", 1, 1, 0, 0);
            foreach (var file in files)
            {
                File.WriteAllText(Path.Combine(source, file.name), file.text);
                spec.AddFileToPackage(Path.Combine(source, file.name), TargetLocationDir.Install, file.target, file.action, null, false);
            }
            string package = spec.SavePackage(catalog, out string fingerPrint);
            WriteCatalog(1, 0, "<ProductUpdateList Name=\"Demo App\" MajorVersion=\"1\" MinorVersion=\"1\" Build=\"0\" Revision=\"0\" PackageLocation=\"" + new Uri(package).AbsoluteUri + "\" />");
            Assert.Equal(0, Run("register \"Demo App\" 1.0.0.0 \"" + app + "\""));
            return package;
        }

        /// <summary>The package's uncompressed bytes, changed by edit, compressed again.</summary>
        static void Rewrite(string package, Action<byte[]> edit)
        {
            var plain = new MemoryStream();
            using (var gzip = new GZipStream(File.OpenRead(package), CompressionMode.Decompress))
                gzip.CopyTo(plain);
            byte[] bytes = plain.ToArray();
            edit(bytes);
            using (var gzip = new GZipStream(File.Create(package), CompressionMode.Compress))
                gzip.Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public void RegisterUnregisterAndTheDefaultRunRegistersItselfAndItsTaskOnce()
        {
            Assert.Equal(0, Run("register \"Demo App\" 1.2.3.4 \"" + app + "\""));
            Assert.Equal(app, Value("Demo App.1", "path"));
            Assert.Equal(2, Value("Demo App.1", "minor"));

            WriteCatalog(1, 0);
            Assert.Equal(0, Run(""));
            Assert.Equal(updater, Value(Updater + ".1", "path"));
            string task = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".local/share/Tasks", Updater + ".job");
            Assert.Contains("ApplicationName=" + Path.Combine(updater, "DalnoNo.exe"), File.ReadAllText(task));
            Assert.Contains("WorkingDirectory=" + updater + "\n", File.ReadAllText(task));
            File.AppendAllText(task, "Kept=yes\n");
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UpdaterKey + @"\" + Updater + ".1", true))
                key.SetValue("path", "/moved");
            Assert.Equal(0, Run(""));
            Assert.Equal(updater, Value(Updater + ".1", "path"));
            Assert.EndsWith("Kept=yes\n", File.ReadAllText(task));

            Assert.Equal(0, Run("unregister \"Demo App\" 1"));
            Assert.Null(Value("Demo App.1", "name"));
            Assert.NotNull(Value(Updater + ".1", "name"));
        }

        [Fact]
        public void DefaultRunInstallsTheNewerVersionAndRecordsIt()
        {
            PackageDemo(("demo.txt", "v2", "", Operation.Copy), ("new.txt", "added", "", Operation.Copy));
            Assert.Equal(0, Run(""));
            Assert.Equal("v2", File.ReadAllText(Path.Combine(app, "demo.txt")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(app, "new.txt")));
            Assert.Equal(1, Value("Demo App.1", "minor"));
        }

        [Fact]
        public void PackageWithAWrongFingerprintIsRefused()
        {
            string package = PackageDemo(("demo.txt", "v2", "", Operation.Copy));
            Rewrite(package, bytes => bytes[bytes.Length - 1] ^= 1);
            Assert.Equal(0, Run(""));
            Assert.Equal("v1", File.ReadAllText(Path.Combine(app, "demo.txt")));
            Assert.Equal(0, Value("Demo App.1", "minor"));
        }

        [Fact]
        public void FailedInstallRollsBackFilesAndVersion()
        {
            // The second file's folder does not exist: its copy fails after demo.txt was replaced.
            PackageDemo(("demo.txt", "v2", "", Operation.Copy), ("late.txt", "x", "missing/", Operation.CopyAndExecuteAfterReboot));
            Assert.Equal(0, Run(""));
            Assert.Equal("v1", File.ReadAllText(Path.Combine(app, "demo.txt")));
            Assert.Equal(0, Value("Demo App.1", "minor"));
        }

        [Fact]
        public void PackageWithABadLengthOrSha1IsInvalid()
        {
            string package = PackageDemo(("demo.txt", "v2", "", Operation.Copy));
            string copy = package + ".copy";
            File.Copy(package, copy);
            Rewrite(package, bytes => bytes[0]++);
            Assert.Contains("Bytes read not valid size", Assert.Throws<InvalidPackageException>(() => UpdatePackageSpec.OpenPackage(package, NewFolder())).Message);
            Rewrite(copy, bytes => bytes[bytes.Length - 1] ^= 1);
            Assert.Contains("Error reading", Assert.Throws<InvalidPackageException>(() => UpdatePackageSpec.OpenPackage(copy, NewFolder())).Message);
        }

        [Fact]
        public void SavedSpecKeepsItsFilesAndThePackageItsRevision()
        {
            string source = NewFolder(), file = Path.Combine(source, "demo.txt"), specFile = Path.Combine(source, "spec.xml");
            File.WriteAllText(file, "v2");
            UpdatePackageSpec spec = new UpdatePackageSpec("Demo App", 1, 1, 0, 7);
            spec.AddFileToPackage(file, TargetLocationDir.Install, "", Operation.Copy, null, false);
            spec.SavePackageSpec(specFile);
            Assert.Equal(file, Assert.Single(UpdatePackageSpec.LoadPackageSpec(specFile).PackageFileList).SourcePath);
            Assert.Equal(7, UpdatePackageSpec.OpenPackage(spec.SavePackage(NewFolder(), out string fingerPrint), NewFolder()).Revision);
        }

        [Fact]
        public void AnApplicationWithoutABuildValueStaysRegistered()
        {
            Assert.Equal(0, Run("register \"Demo App\" 1.2.3.4 \"" + app + "\""));
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UpdaterKey + @"\Demo App.1", true))
                key.DeleteValue("build");
            WriteCatalog(1, 0);
            Assert.Equal(0, Run(""));
            Assert.Equal(app, Value("Demo App.1", "path"));
        }

        [Fact]
        public void CatalogOfAnotherUpdaterMajorOrWithoutTheNewerUpdatersPackageInstallsNothing()
        {
            PackageDemo(("demo.txt", "v2", "", Operation.Copy));
            string listed = File.ReadAllText(Path.Combine(catalog, "catalog.xml"));
            File.WriteAllText(Path.Combine(catalog, "catalog.xml"), listed.Replace("UpdaterMajorVersion=\"1\"", "UpdaterMajorVersion=\"2\""));
            Assert.Equal(0, Run(""));
            File.WriteAllText(Path.Combine(catalog, "catalog.xml"), listed.Replace("UpdaterMinorVersion=\"0\"", "UpdaterMinorVersion=\"5\""));
            Assert.Equal(1, Run(""));
            Assert.Equal("v1", File.ReadAllText(Path.Combine(app, "demo.txt")));
        }

        [Fact]
        public void CheckShowsTheUpdatesAndEndsWithZero()
        {
            WriteCatalog(1, 0);
            Assert.Equal(0, Run("check"));

            PackageDemo(("demo.txt", "v2", "", Operation.Copy));
            using (Process check = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(updater, "DalnoNo.exe") + "\" check") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                check.OutputDataReceived += (s, e) => { };
                check.BeginOutputReadLine();
                string window = Xdotool("search --sync --onlyvisible --name \"^" + Updater + "$\"");
                System.Threading.Thread.Sleep(1000);
                Xdotool("windowfocus --sync " + window + " key Escape");
                Assert.True(check.WaitForExit(30000));
                Assert.Equal(0, check.ExitCode);
            }
            Assert.Equal("v1", File.ReadAllText(Path.Combine(app, "demo.txt")));
        }

        static string Xdotool(string arguments)
        {
            using (Process xdotool = Process.Start(new ProcessStartInfo("timeout", "30 xdotool " + arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = xdotool.StandardOutput.ReadToEnd().Trim();
                xdotool.WaitForExit();
                Assert.True(xdotool.ExitCode == 0, "xdotool " + arguments);
                return output.Split('\n')[0];
            }
        }

        [Fact]
        public void SelfUpdateUnpacksIntoTheUpdatersFolderAndCleansUpTheTransitionCopy()
        {
            WriteCatalog(1, 0);
            Assert.Equal(0, Run(""));
            string transition = NewFolder();
            foreach (string file in Directory.GetFiles(updater))
                File.Copy(file, Path.Combine(transition, Path.GetFileName(file)));
            string source = NewFolder();
            File.WriteAllText(Path.Combine(source, "updated.txt"), "1.1");
            UpdatePackageSpec spec = new UpdatePackageSpec("TALDAREN Application Updater", 1, 1, 0, 0);
            spec.AddFileToPackage(Path.Combine(source, "updated.txt"), TargetLocationDir.Install, "", Operation.Copy, null, true);
            string package = spec.SavePackage(NewFolder(), out string fingerPrint);

            Assert.Equal(0, Run("selfupdate \"" + package + "\"", transition));
            Assert.Equal("1.1", File.ReadAllText(Path.Combine(updater, "updated.txt")));
            for (int waited = 0; waited < 20000 && Directory.Exists(transition); waited += 200)
                System.Threading.Thread.Sleep(200);
            Assert.False(Directory.Exists(transition));
            Assert.False(File.Exists(package));
        }
    }
}
