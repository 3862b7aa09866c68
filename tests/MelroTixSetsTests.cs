using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GalmeNia;
using MelroTix;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// MelroTix's backup sets and global state as the programs join them: CMainClass started on the
    /// installed state, CBackup's sets written to and read from the registry, the backup options and
    /// the encryption info, and CSetSchedule. Steps that go through CRegistryAccess run in a process
    /// of their own (RunChild); each CMainClass there is a program's first.
    /// </summary>
    public class MelroTixSetsTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";

        public MelroTixSetsTests()
        {
            Install();
            // The watcher service's change data logs into the install folder.
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey, true))
                appPaths.SetValue("Path", NewFolder() + "/");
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

        static string[] SubKeys(string key)
        {
            using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(ProductKey + key))
                return opened.GetSubKeyNames().Select(name => name.ToLowerInvariant()).OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        static CBackupSet NewSet(string name, params string[] sources)
        {
            CBackupSet set = new CBackupSet();
            set.Name = name;
            set.EnableSet = 1;
            foreach (string source in sources)
                set.AddBackupItem(source, "/backups/" + name + "/");
            return set;
        }

        // ---------------------------------------------------------------- the sets in the registry

        [Fact]
        public void SetFlushedToTheRegistryReadsBackEqual()
        {
            RunChild(nameof(FlushAndReadBackASet));

            // The layout that the change tracker and the auto-restore read.
            Assert.Equal(2, Value("", "SetCount"));
            Assert.Equal(1, Value("", "BackgroundCount"));
            Assert.Equal("Photos", Value(@"\Set 2", "SetName"));
            Assert.False(string.IsNullOrEmpty((string)Value(@"\Set 2", "SetID")));
            Assert.Equal(2, Value(@"\Set 2", "ItemCount"));
            Assert.Equal("NO", Value(@"\Set 2", "SystemBackup"));
            Assert.Equal("YES", Value(@"\Set 2", "Compress"));
            Assert.Equal(6, Value(@"\Set 2", "CompressionLevel"));
            Assert.Equal("/home/me/Pictures/*.*", Value(@"\Set 2\Item 1", "PathName"));
            Assert.Equal("/backups/Photos/", Value(@"\Set 2\Item 2", "BackupPath"));
            Assert.Equal("/home/me/Pictures/raw/*.*", Value(@"\Set 2\Exclude Files", "1"));
            Assert.Equal(2, Value(@"\Set 2\Schedule", "ScheduleType"));
        }

        public static void FlushAndReadBackASet()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();

            CBackupSet set = NewSet("Photos", "/home/me/Pictures/*.*", "/home/me/notes.txt");
            set.Verify = 1;
            set.Shutdown = 1;
            set.Versioned = true;
            set.Compressed = 1;
            set.Encryption = 1;
            set.CompressionLevel = 6;
            set.CompressionType = 2;
            set.VersionLimit = 5;
            set.Options = 3;
            set.Type = 1;
            set.Scanned = 1;
            set.Backups = 4;
            set.Scheduled = true;
            set.pSchedule.Type = 2;
            set.pSchedule.DayOfWeek = 34;
            set.pSchedule.Hour = 23;
            set.pSchedule.Minute = 30;
            set.pSchedule.LastBackupYear = 2024;
            set.pSchedule.LastBackupMonth = 5;
            set.pSchedule.LastBackupDay = 6;
            set.pSchedule.LastBackupDayOfWeek = 1;
            set.pSchedule.LastBackupHour = 7;
            set.pSchedule.LastBackupMinute = 8;
            set.pExcludeList.AddExclusion("/home/me/Pictures/raw/*.*");
            set.pExcludeList.AddExclusion("/home/me/Pictures/*.tmp");
            main.pBackup.AddSet(set);
            main.pBackup.FlushRegisteredBackupSets(main.nAppLevel);

            CBackup read = new CBackup();
            read.ReadRegisteredBackupSets(main.nAppLevel);
            Assert.Equal(2, read.BackupSetCount);
            Assert.Equal(1, read.BackgroundCount);

            CBackupSet installed = read[0];
            Assert.Equal("My Documents", installed.Name);
            Assert.Equal("1", installed.BackupSetID);
            Assert.True(installed.Background);
            Assert.False(installed.SystemBackup);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Documents", "*.*"), installed.get_SourcePath(0).Replace('\\', '/'));

            CBackupSet back = read[1];
            Assert.Equal(set.BackupSetID, back.BackupSetID);
            Assert.Equal(new object[] { "Photos", 1, 1, 0, 1, true, 1, 1, 6, 2, 1, 5, 3, 1, 1, 4, true, false, false, false },
                new object[] { back.Name, back.EnableSet, back.Verify, back.Unattended, back.Shutdown, back.Versioned, back.Compressed,
                    back.Encryption, back.CompressionLevel, back.CompressionType, back.VersionNumber, back.VersionLimit, back.Options,
                    back.Type, back.Scanned, back.Backups, back.Scheduled, back.Synchronize, back.Background, back.SystemBackup });
            Assert.Equal(new[] { 2, 0, 0, 34, 23, 30, 0, 0, 2024, 5, 6, 1, 7, 8 },
                new[] { back.pSchedule.Type, back.pSchedule.Day, back.pSchedule.DayOfMonth, back.pSchedule.DayOfWeek, back.pSchedule.Hour,
                    back.pSchedule.Minute, back.pSchedule.Month, back.pSchedule.Year, back.pSchedule.LastBackupYear,
                    back.pSchedule.LastBackupMonth, back.pSchedule.LastBackupDay, back.pSchedule.LastBackupDayOfWeek,
                    back.pSchedule.LastBackupHour, back.pSchedule.LastBackupMinute });
            Assert.Equal(2, back.pExcludeList.ExclusionCount);
            Assert.Equal("/home/me/Pictures/*.tmp", back.pExcludeList.get_ExcludePath(1));
            Assert.Equal(1, back.HasExcludeItem("/HOME/me/Pictures/*.tmp"));
            Assert.Equal(2, back.BackupItemCount);
            Assert.Equal("/home/me/notes.txt", back.get_SourcePath(1));
            Assert.Equal("/backups/Photos/", back.get_BackupPath(1));
        }

        [Fact]
        public void RemovedSetsGoAndTheRestAreRenumbered()
        {
            RunChild(nameof(FlushThreeSets));
            Assert.Equal(new[] { "item 1", "item 2", "item 3", "lastbackup", "schedule" }, SubKeys(@"\Set 2"));

            RunChild(nameof(RemoveTheFirst));
            Assert.Equal(2, Value("", "SetCount"));
            Assert.Equal(new[] { "Photos", "Mail" }, new[] { 1, 2 }.Select(n => Value(@"\Set " + n, "SetName")));
            Assert.Null(Value(@"\Set 3", "SetName"));
            Assert.Equal(3, Value(@"\Set 1", "ItemCount"));
            Assert.Equal("/home/me/Pictures/c/*.*", Value(@"\Set 1\Item 3", "PathName"));
            Assert.Equal(new[] { "item 1", "lastbackup", "schedule" }, SubKeys(@"\Set 2"));
            Assert.Equal("/home/me/Mail/*.*", Value(@"\Set 2\Item 1", "PathName"));

            // The watcher service reads every "Set" key into an array of SetCount sets.
            ChangedData data = new ChangedData();
            data.Create();
            data.ReadSets();
        }

        public static void FlushThreeSets()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            main.pBackup.AddSet(NewSet("Photos", "/home/me/Pictures/a/*.*", "/home/me/Pictures/b/*.*", "/home/me/Pictures/c/*.*"));
            main.pBackup.AddSet(NewSet("Mail", "/home/me/Mail/*.*"));
            main.pBackup.FlushRegisteredBackupSets(main.nAppLevel);
        }

        public static void RemoveTheFirst()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            Assert.Equal(3, main.pBackup.BackupSetCount);
            main.pBackup[0].Removed = true;
            main.pBackup.FlushRegisteredBackupSets(main.nAppLevel);
            Assert.Equal(new[] { "Photos", "Mail" }, new[] { main.pBackup[0].Name, main.pBackup[1].Name });
        }

        [Fact]
        public void ClearingFlushDropsWhatTheSetsNumberHeldButKeepsOtherParts()
        {
            SetValues(@"\Set 1", "Local ID", "L1", "Option Local ID", "O1");
            SetValues(@"\Set 1\Item 1", "Local ID", "I1");
            SetValues(@"\Set 1\Exclude Extensions\C", "jpg", 150L);
            RunChild(nameof(FlushANewSetInPlaceOfTheFirst));

            Assert.Equal("Music", Value(@"\Set 1", "SetName"));
            Assert.Null(Value(@"\Set 1", "Local ID"));
            Assert.Null(Value(@"\Set 1", "Option Local ID"));
            Assert.Null(Value(@"\Set 1\Item 1", "Local ID"));
            Assert.Equal("/home/me/Music/*.*", Value(@"\Set 1\Item 1", "PathName"));
            Assert.Equal(150L, Convert.ToInt64(Value(@"\Set 1\Exclude Extensions\C", "jpg")));
        }

        public static void FlushANewSetInPlaceOfTheFirst()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            Assert.Equal("L1", main.pBackup[0].pszLocalID);
            main.pBackup.Reset();
            main.pBackup.AddSet(NewSet("Music", "/home/me/Music/*.*"));
            main.pBackup.FlushRegisteredBackupSets(main.nAppLevel, true);
        }

        // ---------------------------------------------------------------- the global state

        [Fact]
        public void MainClassStartsFromTheInstalledStateAndFlushesItsOptions()
        {
            SetValues("", "AppLevel", 0x44);
            SetValues(@"\Settings", "Reminder", "YES", "ReminderDays", 9, "RedundantBackups", "YES");
            RunChild(nameof(StartAndChangeTheOptions));

            Assert.Equal(new object[] { "NO", "YES", "NO", 9, 30, 2, 22 },
                new[] { "RedundantBackups", "RestoreFiles", "Reminder", "ReminderDays", "BackgroundMinutes", "ScreenResolution", "RegistryScheduledHour" }
                    .Select(name => Value(@"\Settings", name)));
            Assert.Null(Value(@"\Security", "c26"));

            RunChild(nameof(StartWithTheChangedOptions));
        }

        public static void StartAndChangeTheOptions()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            Assert.Equal(0x44, main.nAppLevel);
            Assert.Equal(1033, main.nLangID);
            Assert.Equal(0x44, main.pAppStart.m_nAppLevel);
            Assert.Equal(1033, main.pAppStart.m_nLangID);
            Assert.Equal(CAppStartup.GetInstance().m_nMajor, main.nMajor);
            Assert.Equal("Do you want to cancel this operation?", main.m_Res.rmRes.GetString("MISC0058", main.m_Res.ciRes));
            Assert.Equal("BounceBack", main.m_Res.rmNon.GetString("BAPP0001"));
            Assert.Equal(1, main.pBackup.BackupSetCount);
            Assert.Equal("My Documents", main.pBackup[0].Name);

            Assert.Equal(0, main.nSetupStatus);
            Assert.True(main.RedundantBackups);
            Assert.False(main.CompareList);
            Assert.Equal(9, main.ReminderDays);
            Assert.Equal(15, main.BackgroundMinutes);
            Assert.Equal(1, main.ScreenResolution);
            Assert.Equal(12, main.RegistryBackupTime);

            main.RedundantBackups = false;
            main.CompareList = true;
            main.ReminderDays = 0;
            main.BackgroundMinutes = 30;
            main.ScreenResolution = 2;
            main.RegistryBackupTime = 22;
            main.FlushRegisteredBackupOptions();
        }

        public static void StartWithTheChangedOptions()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            Assert.False(main.RedundantBackups);
            Assert.True(main.CompareList);
            Assert.Equal(0, main.ReminderDays);
            Assert.Equal(30, main.BackgroundMinutes);
            Assert.Equal(2, main.ScreenResolution);
            Assert.Equal(22, main.RegistryBackupTime);
        }

        [Fact]
        public void EncryptionInfoIsFlushedWithTheOptionsAndReadAtStart()
        {
            SetValues("", "AppLevel", 0x8004);
            RunChild(nameof(SetUpEncryption));
            Assert.Equal(RegistryValueKind.Binary, Kind(@"\Security", "c23"));
            Assert.Null(Value(@"\Security", "c21"));

            RunChild(nameof(StartWithTheEncryption));
        }

        static RegistryValueKind Kind(string key, string name)
        {
            using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(ProductKey + key))
                return opened.GetValueKind(name);
        }

        public static void SetUpEncryption()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            Assert.False(main.pEncryption.InRegistry);
            main.pEncryption.Level = 1;
            main.pEncryption.Type = 2;
            main.pEncryptionUser.Key = new byte[] { 9, 8, 7 };
            main.pEncryptionUser.Question1 = 3;
            main.pEncryptionUser.Question2 = 5;
            main.pEncryptionUser.Question3 = 7;
            main.pEncryptionUser.Answer1Length = 4;
            main.pEncryptionUser.Answer2Length = 6;
            main.pEncryptionUser.Answer3Length = 8;
            main.pEncryptionUser.PhraseLength = 12;
            main.pEncryptionUser.EncryptedData = new byte[] { 1, 2, 3, 4 };
            main.pEncryptionCustodian.C1Question1 = 10;
            main.pEncryptionCustodian.C1Question2 = 11;
            main.pEncryptionCustodian.C1Question3 = 12;
            main.pEncryptionCustodian.C1Answer1Length = 13;
            main.pEncryptionCustodian.C1Answer2Length = 14;
            main.pEncryptionCustodian.C1Answer3Length = 15;
            main.pEncryptionCustodian.C1PhraseLength = 200;
            main.pEncryptionCustodian.C1EncryptedData = new byte[] { 5, 6 };
            main.FlushRegisteredBackupOptions();
            Assert.True(main.pEncryption.InRegistry && main.pEncryptionUser.InRegistry && main.pEncryptionCustodian.InRegistry);
        }

        public static void StartWithTheEncryption()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            Assert.True(main.pEncryption.InRegistry);
            Assert.Equal(new[] { 1, 2 }, new[] { main.pEncryption.Level, main.pEncryption.Type });
            CEncryptionUser user = main.pEncryptionUser;
            Assert.True(user.InRegistry);
            Assert.Equal(new byte[] { 9, 8, 7 }, user.Key);
            Assert.Equal(new[] { 3, 5, 7, 4, 6, 8, 12 },
                new[] { user.Question1, user.Question2, user.Question3, user.Answer1Length, user.Answer2Length, user.Answer3Length, user.PhraseLength });
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, user.EncryptedData);
            CEncryptionCustodian custodian = main.pEncryptionCustodian;
            Assert.True(custodian.InRegistry);
            Assert.Equal(new[] { 10, 11, 12, 13, 14, 15, 200 },
                new[] { custodian.C1Question1, custodian.C1Question2, custodian.C1Question3, custodian.C1Answer1Length,
                    custodian.C1Answer2Length, custodian.C1Answer3Length, custodian.C1PhraseLength });
            Assert.Equal(new byte[] { 5, 6 }, custodian.C1EncryptedData);
            Assert.Equal(0, custodian.C2PhraseLength);
        }

        [Fact]
        public void DeviceOptionsFindTheSelectedDeviceInTheNewList() => RunChild(nameof(SelectADevice));

        public static void SelectADevice()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            new CBackupProcess(null, 0).BASE_GetDeviceList(1, 0);
            main.GetDeviceOptions();
            // The device stand-in lists this machine's disks; "/" is on one of them.
            int count = main.pDevice.nDeviceCount;
            Assert.NotEqual(0, count);
            Assert.Null(main.pCurrentDevice);

            CDevice listed = main.pDevice[count - 1];
            CRegistryAccess.GetInstance().SetAppValue(@"Device\Backup", "DeviceString", listed.pAccessString);
            CRegistryAccess.GetInstance().SetAppValue(@"Device\Backup", "SelectedDevice", new byte[] { 1 });
            main.GetDeviceOptions();
            Assert.Same(main.pDevice[count - 1], main.pCurrentDevice);
            Assert.Equal(1, main.pCurrentDevice.btSelectedDevice[0]);
            Assert.Null(main.pSourceDevice);

            // A device chosen in the program stays the current one over the registry's mark.
            main.pCurrentDevice = main.pDevice[0];
            main.GetDeviceOptions();
            Assert.Same(main.pDevice[0], main.pCurrentDevice);
        }

        // ---------------------------------------------------------------- the schedule

        static CSetSchedule Schedule(int type, DateTime day)
        {
            CSetSchedule schedule = new CSetSchedule();
            schedule.Type = type;
            schedule.Year = day.Year;
            schedule.Month = day.Month;
            schedule.Day = day.Day;
            schedule.DayOfWeek = 1 << (int)day.DayOfWeek;
            schedule.Hour = 23;
            schedule.Minute = 30;
            return schedule;
        }

        [Fact]
        public void ScheduleIsDueOnItsDayUnlessItRanToday()
        {
            DateTime today = DateTime.Today, tomorrow = today.AddDays(1);
            foreach (int type in new[] { 1, 2, 3 })
            {
                Assert.True(Schedule(type, today).IsScheduledForToday(), "type " + type);
                Assert.False(Schedule(type, tomorrow).IsScheduledForToday(), "type " + type);

                CSetSchedule ran = Schedule(type, today);
                ran.LastBackupYear = today.Year;
                ran.LastBackupMonth = today.Month;
                ran.LastBackupDay = today.Day;
                Assert.True(ran.HasBeenBackedUpToday());
                Assert.False(ran.IsScheduledForToday(), "type " + type);
            }

            CSetSchedule everyDay = Schedule(2, tomorrow);
            everyDay.DayOfWeek = 127;
            Assert.True(everyDay.IsScheduledForToday());
        }

        [Fact]
        public void ScheduleTextGivesTheDateAndTimeOfAOnceSchedule() => RunChild(nameof(OnceText));

        public static void OnceText()
        {
            StartProgram();
            Assert.Equal("3/9/2031 11:30 PM", Schedule(1, new DateTime(2031, 3, 9)).GetScheduleString(true, 1033));
        }

        [Fact]
        public void ScheduleDialogKeepsAOnceDateInsideTheMonthPicked() => RunChild(nameof(PickFebruaryAfterThe31st));

        public static void PickFebruaryAfterThe31st()
        {
            StartProgram();
            CSetSchedule schedule = Schedule(1, new DateTime(2031, 3, 31));
            NewFolderName dialog = new NewFolderName(schedule, true);
            dialog.Show();
            ((ComboBox)dialog.Controls.Find("cmbOnceMonth", true)[0]).SelectedIndex = 1;
            ((Button)dialog.Controls.Find("btnOK", true)[0]).PerformClick();
            Assert.Equal(new[] { 2031, 2, 28 }, new[] { schedule.Year, schedule.Month, schedule.Day });
        }
    }
}
