using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BBScanless;
using GalmeNia;
using MelroTix;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// MelroTix's backup log, utilities and backup-process helpers as the programs use them, on the
    /// installed state with the install folder in a scratch folder. What reads the resource files
    /// (CLog, CRegistryAccess) runs in a process of its own (RunChild).
    /// </summary>
    public class MelroTixUtilTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
        const string ITConsoleKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
        readonly string folder = NewFolder();

        public MelroTixUtilTests()
        {
            Install();
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey, true))
                appPaths.SetValue("Path", folder + "/");
        }

        static void StartProgram()
        {
            RuntimeEnvironment.Initialize(new Form(), null, "BounceBack", "TALDAREN", "Skins", "BounceBack", "BBControlCenter");
        }

        static void SetValues(string key, params object[] namesAndValues)
        {
            using (RegistryKey opened = Registry.LocalMachine.CreateSubKey(ProductKey + key))
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    opened.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
        }

        static object Value(string key, string name)
        {
            using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(ProductKey + key))
                return opened == null ? null : opened.GetValue(name);
        }

        [Fact]
        public void BackupLogGathersARunsMessagesAndListsInTheWorkingFolder()
        {
            SetValues(@"\TechRepair", "DetailedLog", 1);
            RunChild(nameof(LogARun));
            Assert.Empty(Directory.GetFiles(folder, "*.lst"));
        }

        public static void LogARun()
        {
            StartProgram();
            CLog log = new CLog();
            string path = CRegistryAccess.GetInstance().GetAppWorkingFolder() + "BounceBack.log";
            Assert.Equal(path, CLog.m_szLogPath);
            Assert.Equal(1, log.nLoggingLevel);

            CLog.Message("No Backup Sets Scheduled", 1);
            log.FileError(1, @"C:\Docs\a.doc", 5, 0);
            log.FileError(2, @"C:\Docs\b.doc", 32, 0);          // a file in use is counted, not listed
            log.FileError(3, @"C:\Docs\index.dat", 5, 0);       // Windows' own locked files are skipped
            log.PurgeList(1, @"E:\Backup\old.doc");
            Assert.DoesNotContain("a.doc", File.ReadAllText(path));

            CBackupList bsl = new CBackupList();
            bsl.AddBackupListItem(@"C:\Docs\*.*", @"E:\Backup\", "My Documents");
            bsl.bpProgress.nCurrentFiles = 3;
            bsl.bpProgress.nFileErrors = 1;
            log.FinalizeLog(bsl, 4096);

            string text = File.ReadAllText(path);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d.*  No Backup Sets Scheduled\r\n", text);
            Assert.Contains("My Documents: C:\\Docs\\*.* -> E:\\Backup\\\r\nFiles: 3  Bytes: 4096  Errors: 1\r\n", text);
            Assert.Contains("== #  Error Type   Path =================\r\n   1)    5  copy   C:\\Docs\\a.doc\r\n", text);
            Assert.Contains("============= Data Purged ===============\r\n\r\n   1) E:\\Backup\\old.doc", text);
            Assert.DoesNotContain("b.doc", text);
            Assert.DoesNotContain("index.dat", text);
            Assert.Equal(1, log.btErrors[5]);
            Assert.True(text.IndexOf("Scheduled") < text.IndexOf("My Documents"));
        }

        [Fact]
        public void ErrorListHasItsHeaderWhenAFileInUseComesFirst() => RunChild(nameof(LogInUseFirst));

        public static void LogInUseFirst()
        {
            StartProgram();
            CLog log = new CLog();
            log.FileError(1, @"C:\Docs\b.doc", 32, 0);
            log.FileError(2, @"C:\Docs\a.doc", 5, 0);
            log.FinalizeLog(new CBackupList(), 0);
            Assert.Contains("== #  Error Type   Path =================\r\n   2)    5  copy   C:\\Docs\\a.doc", File.ReadAllText(CLog.m_szLogPath));
        }

        [Fact]
        public void SizesAreCutToTwoDecimalsOfTheirUnit()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                CUtil util = CUtil.GetInstance();
                // Data sizes count in 1024s.
                Assert.Equal("0 bytes", util.TruncateSize(0));
                Assert.Equal("1023 bytes", util.TruncateSize(1023));
                Assert.Equal("1.50 KB", util.TruncateSize(1536));
                Assert.Equal("1,023.99 MB", util.TruncateSize(1073741823));
                Assert.Equal("1.50 GB", util.TruncateSize(1610612736));
                Assert.Equal("2,048.00 TB", util.TruncateSize(1UL << 51));
                // Disk and partition sizes count in 1000s, as the partition code does.
                Assert.Equal("999 bytes", util.TruncateSizeDisplay(999));
                Assert.Equal("512.00 MB", util.TruncateSizeDisplay(1000000UL * 512));
                Assert.Equal("7.99 GB", util.TruncateSizeDisplay(7999999999));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PathHelpersTellDrivesSharesFilesAndFoldersApart()
        {
            CUtil util = CUtil.GetInstance();
            Assert.Equal(@"C:\Docs\", util.GetPathName(@"C:\Docs\a.doc"));
            Assert.Equal(@"C:\", util.GetPathName(@"C:\a.doc"));
            Assert.Equal(@"\\srv\share\", util.GetPathName(@"\\srv\share\a.doc"));
            Assert.Equal(@"\\srv\share", util.GetDriveLetterOrServerAndVolumeName(@"\\srv\share\dir\a.doc"));
            Assert.Equal(@"\\?\C:", util.GetDriveLetter(@"\\?\C:\Docs"));

            Assert.True(util.IsAFile(@"C:\Docs\a.doc"));
            Assert.False(util.IsAFile(@"C:\Docs\"));
            Assert.False(util.IsAFile(@"C:\Docs\*.doc"));
            Assert.True(util.IsAFolder(@"C:\Docs\*.*"));
            Assert.False(util.IsAFolder(@"C:\Docs\a.doc"));
            Assert.True(util.IsAGroupOfFiles(@"C:\Docs\*.doc"));
            Assert.True(util.IsAGroupOfFiles(@"C:\Docs\a?.doc"));
            Assert.False(util.IsAGroupOfFiles(@"C:\Docs\*.*"));
            Assert.False(util.IsAGroupOfFiles(@"C:\Docs\a.doc"));

            Assert.Equal("C:\\Documents...", util.TruncatePath(@"C:\Documents and Settings\a.doc", 15));
            Assert.Equal(@"C:\a.doc", util.TruncatePath(@"C:\a.doc", 15));
        }

        [Fact]
        public void ITConsoleHelpersFollowTheClientsKeys()
        {
            string itFolder;
            using (RegistryKey it = Registry.LocalMachine.OpenSubKey(ITConsoleKey, true))
            {
                itFolder = (string)it.GetValue("Path");
                it.SetValue("RegPath", @"HKEY_LOCAL_MACHINE\SOFTWARE\TALDAREN Products\v4.0");
                it.DeleteValue("Client Database ID", false);
                it.DeleteValue("Client local ID", false);
            }
            // RegPath is the product key's parent; the client's flags sit under its BounceBack key.
            using (RegistryKey products = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TALDAREN Products\v4.0", true))
                products.DeleteValue("IT Status", false);

            CUtil util = CUtil.GetInstance();
            Assert.False(util.ISITEnable());
            using (RegistryKey products = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TALDAREN Products\v4.0", true))
                products.SetValue("IT Status", 1);
            Assert.True(util.ISITEnable());

            Assert.Equal(itFolder + "PrimaryBBLog.xml", util.ITGetClientLogFileName());
            util.ITSetFlag("Send Flags - Pending", 1);
            Assert.Equal(1, Value("", "Send Flags - Pending"));
            Assert.Equal(1, util.ITGetFlag("Send Flags - Pending"));
            Assert.Equal(itFolder + "SecondaryBBLog.xml", util.ITGetClientLogFileName());

            Assert.Null(util.ITGetClientConfigID());
            SetValues("", "ConfigID", "CFG-2");
            Assert.Equal("CFG-2", util.ITGetClientConfigID());

            Assert.False(util.ISITClientCreated());
            using (RegistryKey it = Registry.LocalMachine.OpenSubKey(ITConsoleKey, true))
            {
                it.SetValue("Client Database ID", "DB-7");
                it.SetValue("Client local ID", "L-9");
            }
            Assert.True(util.ISITClientCreated());
            Assert.Equal("DB-7", util.ITGetClientDataBaseID());
            Assert.Equal("L-9", util.ITGetClientLocalID());
        }

        [Fact]
        public void ITClientIDsAreStoredForTheConsole()
        {
            CUtil util = CUtil.GetInstance();
            util.ITSetClientDataBaseID("DB-8");
            util.ITSetClientLocalID("L-10");
            Assert.Equal("DB-8", util.ITGetClientDataBaseID());
            Assert.Equal("L-10", util.ITGetClientLocalID());
        }

        [Fact]
        public void PasswordsAreKeptScribbledInTheRegistry() => RunChild(nameof(KeepAPassword));

        public static void KeepAPassword()
        {
            StartProgram();
            CUtil util = CUtil.GetInstance();
            string stored = util.EncryptStr("Secret12");
            Assert.NotEqual("Secret12", Encoding.ASCII.GetString(util.Encrypt("Secret12")));
            Assert.Equal("Secret12", util.Decrypt(stored));

            StringBuilder user = new StringBuilder();
            Assert.False(util.GetUserPassword(user));
            CRegistryAccess.GetInstance().SetAppValue(@"Settings\Setup", "UserCode", stored);
            Assert.True(util.GetUserPassword(user));
            Assert.Equal("Secret12", user.ToString());
        }

        [Fact]
        public void ReminderCountsItsDaysFromTheLastBackup()
        {
            string reminder = WriteProgram(folder, "BBReminder.exe");
            DateTime last = DateTime.Today.AddDays(-2);
            SetValues(@"\Settings", "Reminder", "YES", "ReminderDays", 1,
                "ReminderLastDay", last.Day, "ReminderLastMonth", last.Month, "ReminderLastYear", last.Year);
            RunChild(nameof(Remind));
            Assert.NotNull(WaitForRun(reminder));
            File.Delete(reminder);

            RunChild(nameof(UpdateReminder));
            DateTime today = DateTime.Today;
            Assert.Equal(today.Day, Value(@"\Settings", "ReminderLastDay"));
            Assert.Equal(today.Month, Value(@"\Settings", "ReminderLastMonth"));
            Assert.Equal(today.Year, Value(@"\Settings", "ReminderLastYear"));
            RunChild(nameof(Remind));
            Assert.Null(WaitForRun(reminder, 500));
        }

        public static void UpdateReminder()
        {
            StartProgram();
            new CBackupProcess(null, 0).BASE_UpdateReminder();
        }

        public static void Remind() => Assert.Equal(0, new ExtractAccess().ScanlessReminder());

        [Fact]
        public void SecuredBackupGoesOnOnlyWithTheUsersPassword()
        {
            SetValues("", "AppLevel", 0x1000 | 0x04);
            RunChild(nameof(UnlockSecurity));
        }

        public static void UnlockSecurity()
        {
            StartProgram();
            CUtil util = CUtil.GetInstance();
            CRegistryAccess.GetInstance().SetAppValue(@"Settings\Setup", "UserCode", util.EncryptStr("Secret12"));
            CBackupProcess process = new CBackupProcess(null, 0);

            // What the user does in each prompt: a wrong password (refused with a message), the
            // right one; then, asked again, Cancel.
            string[] typed = { "wrong", "Secret12", null };
            // A prompt that no longer closes fails the step instead of holding up the run.
            new Thread(() => { Thread.Sleep(60000); Environment.Exit(2); }) { IsBackground = true }.Start();
            int tries = 0, refusals = 0;
            System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 100 };
            user.Tick += (sender, e) =>
            {
                Form message = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && !(form is PasswordPrompt));
                PasswordPrompt prompt = Application.OpenForms.OfType<PasswordPrompt>().FirstOrDefault(form => form.Visible);
                if (message != null)
                {
                    refusals++;
                    message.DialogResult = DialogResult.OK;
                }
                else if (prompt != null && tries < typed.Length)
                {
                    string password = typed[tries++];
                    Button button = prompt.Controls.OfType<Button>().Single(b => (b.DialogResult == DialogResult.Cancel) == (password == null));
                    if (password != null)
                        prompt.Controls.OfType<TextBox>().Single().Text = password;
                    // Clicked after this tick, so that the ticks go on while the refusal shows.
                    prompt.BeginInvoke((MethodInvoker)button.PerformClick);
                }
            };
            user.Start();
            Assert.True(process.BASE_UnlockSecurity(new CBackupList()));
            Assert.Equal(2, tries);
            Assert.Equal(1, refusals);
            Assert.False(process.BASE_UnlockSecurity(new CBackupList()));
            Assert.Equal(3, tries);
            user.Stop();
        }

        [Fact]
        public void NotifyLauncherFindsNoLauncherAndReturns() => RunChild(nameof(NotifyLauncher));

        public static void NotifyLauncher()
        {
            CUtil util = CUtil.GetInstance();
            Assert.True(util.NotifyLauncher(1));
            Assert.True(util.NotifyLauncher(0x04));
        }
    }
}
