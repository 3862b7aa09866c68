using System;
using System.Diagnostics;
using System.IO;
using BBScanless;
using Microsoft.Win32;
using Taldaren.Licensing;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// ExtractAccess as its callers use it, each in a process of its own (its data base is static),
    /// on the installed state with the install folder in a scratch folder.
    /// </summary>
    public class ExtractAccessTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
        const string TrialPath = @"CLSID\{A4431D98-59D4-4c44-9090-27A2EB9E5B60}";
        readonly string folder = NewFolder();

        public ExtractAccessTests()
        {
            Install();
            Registry.ClassesRoot.DeleteSubKeyTree(TrialPath, false);
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey, true))
                appPaths.SetValue("Path", folder + "/");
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

        static string Folder()
        {
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey))
                return (string)appPaths.GetValue("Path");
        }

        [Fact]
        public void LicenceGateFollowsTheTrialState()
        {
            string support = WriteProgram(folder, "BBSupport.exe", 7);
            RunChild(nameof(GateWithoutTrial));
            Assert.Null(WaitForRun(support, 500));

            Assert.True(new LicenseUtilities().CreateTrialInformation(30, false));
            RunChild(nameof(GateDuringTrial));
            Assert.Equal("/License\n", WaitForRun(support));
        }

        public static void GateWithoutTrial() => Assert.Equal(0, new ExtractAccess().ScanlessLicense(true));

        public static void GateDuringTrial() => Assert.Equal(7, new ExtractAccess().ScanlessLicense(true));

        [Fact]
        public void ReminderStartsOnlyWhenItsDaysHavePassed()
        {
            string reminder = WriteProgram(folder, "BBReminder.exe");
            DateTime last = DateTime.Today.AddDays(-3);
            SetValues(@"\Settings", "Reminder", "YES", "ReminderDays", 7,
                "ReminderLastDay", last.Day, "ReminderLastMonth", last.Month, "ReminderLastYear", last.Year);
            RunChild(nameof(Remind));
            Assert.Null(WaitForRun(reminder, 500));

            last = DateTime.Today.AddDays(-8);
            SetValues(@"\Settings", "Reminder", "NO", "ReminderLastDay", last.Day, "ReminderLastMonth", last.Month, "ReminderLastYear", last.Year);
            RunChild(nameof(Remind));
            Assert.Null(WaitForRun(reminder, 500));

            SetValues(@"\Settings", "Reminder", "YES");
            RunChild(nameof(Remind));
            Assert.NotNull(WaitForRun(reminder));
        }

        public static void Remind() => Assert.Equal(0, new ExtractAccess().ScanlessReminder());

        [Fact]
        public void LaunchesMarkTheirSetsScheduledAndStartTheBackup()
        {
            string backup = WriteProgram(folder, "BBBackup.exe");
            SetValues("", "SetCount", 2);
            SetValues(@"\Set 2", "SetName", "Photos");
            RunChild(nameof(LaunchSetTwo));
            Assert.Null(Value(@"\Set 1", "Scheduled"));
            Assert.Equal("YES", Value(@"\Set 2", "Scheduled"));
            Assert.NotNull(WaitForRun(backup));

            RunChild(nameof(LaunchAll));
            Assert.Equal("YES", Value(@"\Set 1", "Scheduled"));
        }

        public static void LaunchSetTwo() => Assert.Equal(0, new ExtractAccess().ScanlessSetLaunch(2));

        public static void LaunchAll()
        {
            ExtractAccess access = new ExtractAccess();
            Assert.Equal(0, access.ScanlessManualLaunch());
            Assert.Equal(0, access.ScanlessAutoLaunch());
        }

        [Fact]
        public void ExclusionsRecordAndFlushTheSystemSetsExtensions()
        {
            SetValues("", "AppLevel", 0x40);
            SetValues(@"\Set 1", "SystemBackup", "YES");
            SetValues(@"\Set 1\Item 1", "PathName", @"C:\*.*", "BackupPath", @"E:\");
            RunChild(nameof(RecordExtensions));
            Assert.Equal(150L, Convert.ToInt64(Value(@"\Set 1\Exclude Extensions\C", "jpg")));
            Assert.Null(Value(@"\Set 1\Exclude Extensions\C", "dll"));
        }

        public static void RecordExtensions()
        {
            ExtractAccess access = new ExtractAccess();
            access.ExclusionsEnable();
            Assert.Equal(0, access.ExclusionsFlushExtensions());
            Assert.False(access.ExclusionsFindExtensionString(1, 1, @"C:\Users\me\Pictures\a.jpg", "a.jpg", 100));
            Assert.False(access.ExclusionsFindExtensionString(1, 1, @"C:\Users\me\Pictures\b.JPG", "b.JPG", 50));
            Assert.False(access.ExclusionsFindExtensionString(1, 1, @"C:\Windows\system.dll", "system.dll", 500));
            Assert.False(access.ExclusionsFindExtensionString(2, 1, @"C:\Users\me\c.jpg", "c.jpg", 10));
            Assert.Equal(150, access.ExclusionsSizeExtension("jpg", "C"));
            Assert.Equal(2, access.ExclusionsNumExtension("jpg", "C"));
            Assert.Equal(0, access.ExclusionsSizeExtension("dll", "C"));

            Assert.Equal(0, access.ExclusionsControlExtension("jpg", "C", true));
            Assert.True(access.ExclusionsFindExtensionString(1, 1, @"C:\Users\me\d.jpg", "d.jpg", 20));
            Assert.Equal(150, access.ExclusionsTotalExtensions("C"));
            Assert.Equal(0, access.ExclusionsFlushExtensions());
        }

        [Fact]
        public void ThrottleSleepsByItsLimitsWhileTheUserIsActive()
        {
            SetValues(@"\Settings", "Throttle", 1);
            SetValues(@"\TechRepair", "CDPAuto", "NO", "BackupSleep", 400, "IdleLimit", 5, "CPULimit", 100, "ChangingLimit", 5000);
            RunChild(nameof(Throttle));
            SetValues(@"\Settings", "Throttle", 0);
            RunChild(nameof(NoThrottle));
        }

        static long Elapsed(Action action)
        {
            Stopwatch watch = Stopwatch.StartNew();
            action();
            return watch.ElapsedMilliseconds;
        }

        public static void Throttle()
        {
            ExtractAccess access = new ExtractAccess();
            Assert.Equal(1, access.ScanlessCheckThrottle());
            try
            {
                Assert.Equal(5000, access.ScanlessGetLimit());
                Assert.True(Elapsed(() => access.ScanlessThrottle(1000)) >= 400);
                Assert.True(Elapsed(() => access.ScanlessThrottle(60000)) < 400);
            }
            finally
            {
                access.ScanlessDisableThrottle();
            }
        }

        public static void NoThrottle()
        {
            ExtractAccess access = new ExtractAccess();
            Assert.Equal(0, access.ScanlessCheckThrottle());
            Assert.True(Elapsed(() => access.ScanlessThrottle(1000)) < 400);
        }
    }
}
