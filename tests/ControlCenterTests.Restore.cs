using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BBControlCenter;
using BBPages;
using CyvaTix;
using MelroTix;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// Restore: RestorePage's data restore (the product's restore program, not in this repo,
    /// here a stand-in in the install folder) and disaster recovery (the guide, through Mono's
    /// help viewer). Backup-set recovery, which BBTechRepair opens, is in TechRepairTests.
    /// </summary>
    public partial class ControlCenterTests
    {
        const string AppPaths = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";

        /// <summary>The install folder (App Paths Path), with stand-ins of the programs named.</summary>
        static string InstallFolderWith(params string[] programs)
        {
            string folder = NewFolder();
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPaths, true))
                appPaths.SetValue("Path", folder + "/");
            foreach (string program in programs)
                WriteProgram(folder, program);
            return folder;
        }

        static void NextOnRestorePage(Form1 window, string choice)
        {
            Click(window, Restore);
            WizardPage page = PageManager.GetInstance().Compat_GetTopPage();
            Assert.Equal("RestorePage", page.GetName());
            Field<RadioButton>(page, choice).Checked = true;
            Field<Button>(page, "btnNext").PerformClick();
            Assert.Equal("SetsEditor", TopPage());
        }

        [Fact]
        public void DataRestoreStartsTheRestoreProgramOfTheInstallFolder()
        {
            string folder = InstallFolderWith("BBRestore.exe", "BBVersionRestore.exe");
            RunChild(nameof(RestoreData), "");
            Assert.NotNull(WaitForRun(folder + "/BBRestore.exe.ran"));
            // Every set versioned: the versions' restore program.
            Assert.NotNull(WaitForRun(folder + "/BBVersionRestore.exe.ran"));
        }

        public static void RestoreData()
        {
            WithControlCenter(window =>
            {
                NextOnRestorePage(window, "rbtnDataRestore");
                CMainClass.GetInstance().pBackup[0].Versioned = true;
                NextOnRestorePage(window, "rbtnDataRestore");
            });
        }

        [Fact]
        public void DisasterRecoveryOpensTheGuideInTheUsersLanguage()
        {
            string folder = InstallFolderWith();
            string viewer = WriteProgram(NewFolder(), "viewer");
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer.Replace(".ran", ""));
            SetProductValue("LangID", 1031);
            try
            {
                RunChild(nameof(RecoverFromDisaster), "");
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
            }
            Assert.Equal(folder + "/BBDisasterRecovery-de.chm", WaitForRun(viewer).Trim());
        }

        public static void RecoverFromDisaster()
        {
            WithControlCenter(window => NextOnRestorePage(window, "rbtnDisasterRecovery"));
        }
    }
}
