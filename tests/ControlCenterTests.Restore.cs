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
    /// help viewer); backup-set recovery from a set's description on its destination.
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

        /// <summary>
        /// The set backed up by BBBackup and then gone from the registry comes back from its
        /// description on the destination, and the set list shows it again.
        /// </summary>
        [Fact]
        public void BackupSetRecoveryTakesTheSetBackFromItsDescription()
        {
            File.WriteAllText(Path.Combine(Home, "Documents", "a.txt"), "a");
            Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(WriteProgram(NewFolder(), "notepad.exe")) + ":" + Environment.GetEnvironmentVariable("PATH"));
            RunChild(nameof(BackUpWithBBBackup), "");
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey, true))
            {
                product.DeleteSubKeyTree("Set 1");
                product.SetValue("SetCount", 0);
            }

            RunChild(nameof(RecoverTheSet), "");
            Assert.Equal("My Documents", SetValue("Set 1", "SetName"));
            Assert.Equal("1", SetValue("Set 1", "SetID"));
            Assert.Equal(1, SetValue("", "SetCount"));
        }

        public static void BackUpWithBBBackup() => BackupRunTests.RunBBBackupViewTheLogAndPressOK();

        public static void RecoverTheSet()
        {
            string backups = Path.Combine(Home, "BounceBack Backups");
            WithControlCenter(window =>
            {
                Click(window, Restore);
                // The browser: the user goes to the destination and picks the set's description.
                WhenShows<BackupItemBrowser>(browser => Field<ListView>(browser, "listView").Items.Count > 0, browser =>
                {
                    Field<System.Text.StringBuilder>(browser, "m_szCurrentPath").Append(backups);
                    typeof(BackupItemBrowser).GetMethod("GetDirAndFileList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(browser, null);
                    ListView list = Field<ListView>(browser, "listView");
                    Assert.Equal(new[] { "My Documents - 1.BB" }, list.Items.Cast<ListViewItem>().Where(i => i.Text.EndsWith(".BB")).Select(i => i.Text));
                    list.Items.Cast<ListViewItem>().Single(i => i.Text.EndsWith(".BB")).Selected = true;
                    Field<Button>(browser, "btnRight").PerformClick();
                });
                Assert.True(RestoreContext.GetCurrentAs().BackupSetRecoveryBrowser());
                // Nothing in the control center pushes the page; it shows on the restore wizard as its Cancel implies.
                PageManager.GetInstance().PushPage("BackupSetRecovery");
                WizardPage page = PageManager.GetInstance().Compat_GetTopPage();
                Assert.Equal("My Documents", Field<Label>(page, "labelBackupSetNameValue").Text);
                Assert.Single(Field<ListView>(page, "listView1").Items);
                Field<Button>(page, "btnAccept").PerformClick();
                Assert.Equal("SetsEditor", TopPage());

                Click(window, EditSet);
                WizardPage home = PageManager.GetInstance().Compat_GetTopPage();
                Assert.Equal(new[] { "My Documents" }, Field<ListView>(home, "pnlHomeList").Items.Cast<ListViewItem>().Select(i => i.Text));
            });
        }
    }
}
