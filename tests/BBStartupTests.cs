using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// Starts BBStartup.exe on the installed state, with the install folder in a scratch folder that
    /// holds a launcher. The service that it starts and asks has no service manager under Mono.
    /// </summary>
    public class BBStartupTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";

        [Fact]
        public void StartupLogsEachStepAndStartsTheLauncher()
        {
            Install();
            string folder = NewFolder();
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey, true))
                appPaths.SetValue("Path", folder + "/");
            string launched = WriteProgram(folder, "BBLauncher.exe");

            Assert.Equal(0, RunProgram(Path.Combine(Bin, "BBStartup.exe")));
            Assert.Equal("\n", WaitForRun(launched));
            string log = File.ReadAllText(Path.Combine(folder, "BBExtractAccess.log"));
            Assert.Contains("Service start error: 15024", log);
            Assert.Contains("ScanlessStart result:  error: 15024", log);
            Assert.Contains("Command: " + ChangedBase.promptOffCommand, log);
            Assert.Contains("Command error: " + ChangedBase.errorCommandNoResultFile, log);
        }
    }
}
