using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// Starts BiosAnalyzer.exe from a copy of bin/ that holds a BiosUpdate.ini and the program the
    /// INI names, on the installed state that the product key and App Paths key hold.
    /// </summary>
    public class BiosAnalyzerTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
        const string ProductKey = @"SOFTWARE\TALDAREN Products\v4.0\BounceBack";
        readonly string app = NewFolder();

        public BiosAnalyzerTests()
        {
            Registry.LocalMachine.DeleteSubKeyTree(AppPathsKey, false);
            Registry.LocalMachine.DeleteSubKeyTree(ProductKey, false);
            using (RegistryKey appPaths = Registry.LocalMachine.CreateSubKey(AppPathsKey))
                appPaths.SetValue("RegPath", @"HKEY_LOCAL_MACHINE\" + ProductKey);
            using (RegistryKey product = Registry.LocalMachine.CreateSubKey(ProductKey))
            {
                product.SetValue("MachineMake", "Acme Computers");
                product.SetValue("MachineModel", "X100 Pro");
                product.CreateSubKey(@"Settings\Setup").Close();
            }
            foreach (string name in new[] { "BiosAnalyzer.exe", "BiosAnalyzer.exe.config", "libwinstub.so" })
                File.Copy(Path.Combine(Bin, name), Path.Combine(app, name));
            Flashed = WriteProgram(app, "flash.sh");
        }

        readonly string Flashed;

        static object Value(string key, string name)
        {
            using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(key))
                return opened.GetValue(name);
        }

        [Fact]
        public void MatchingSectionRunsItsProgramOnceAndIsRecorded()
        {
            File.WriteAllText(Path.Combine(app, "BiosUpdate.ini"),
                "[Other@X100]\nExecute=other.sh\n[acme@x1]\nExecute = flash.sh\nParameters = /quiet \"/bios x.rom\"\n[Acme]\nExecute=late.sh\n");

            Assert.Equal(0, RunProgram(Path.Combine(app, "BiosAnalyzer.exe")));
            Assert.Equal("/quiet /bios x.rom\n", WaitForRun(Flashed));
            Assert.Equal("flash.sh", Value(ProductKey + @"\Settings\Setup", "BiosExecute"));
            Assert.Equal("/quiet \"/bios x.rom\"", Value(ProductKey + @"\Settings\Setup", "BiosParameters"));
            Assert.Equal("flash.sh", Value(AppPathsKey, "BiosExecute"));

            Assert.Equal(0, RunProgram(Path.Combine(app, "BiosAnalyzer.exe")));
            Assert.Equal("/quiet /bios x.rom\n", File.ReadAllText(Flashed));
        }

        [Fact]
        public void NoMatchingSectionChangesNothing()
        {
            File.WriteAllText(Path.Combine(app, "BiosUpdate.ini"), "[Acme@Y2]\nExecute=flash.sh\n[Other]\nExecute=flash.sh\n");

            Assert.Equal(0, RunProgram(Path.Combine(app, "BiosAnalyzer.exe")));
            Assert.False(File.Exists(Flashed));
            Assert.Null(Value(ProductKey + @"\Settings\Setup", "BiosExecute"));
            Assert.Null(Value(AppPathsKey, "BiosExecute"));
        }
    }
}
