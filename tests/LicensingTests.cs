using System;
using System.Reflection;
using Microsoft.Win32;
using Taldaren.Licensing;
using Xunit;

namespace Taldaren.Tests
{
    public class LicensingTests : ScratchTest
    {
        const string TrialPath = @"CLSID\{A4431D98-59D4-4c44-9090-27A2EB9E5B60}";

        public LicensingTests()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(TrialPath, false);
        }

        static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("ddyyyyMM");

        /// <summary>A record as the product's own encoding writes it, with the dates a test needs.</summary>
        static void WriteRecord(string installed, string lastRun, int days)
        {
            MethodInfo encrypt = typeof(LicenseUtilities).GetMethod("EncryptTrialInforamtion", BindingFlags.NonPublic | BindingFlags.Instance);
            WriteRecord((byte[])encrypt.Invoke(new LicenseUtilities(), new object[] { installed, lastRun, days }));
        }

        static void WriteRecord(byte[] record)
        {
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(TrialPath))
                key.SetValue("ProgID", record);
        }

        static byte[] ReadRecord()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(TrialPath))
                return (byte[])key.GetValue("ProgID");
        }

        [Fact]
        public void NoRecordIsNone()
        {
            var licence = new LicenseUtilities();
            Assert.Equal(LicenseStatus.None, licence.GetLicenseStatus());
            Assert.Equal(0, licence.TrialDaysRemaining);
        }

        [Fact]
        public void CreatedTrialIsValidAndNotReplacedUnlessOverridden()
        {
            Assert.True(new LicenseUtilities().CreateTrialInformation(15, false));
            var licence = new LicenseUtilities();
            Assert.Equal(LicenseStatus.TrialValid, licence.GetLicenseStatus());
            Assert.Equal(15, licence.TrialDaysRemaining);

            Assert.False(new LicenseUtilities().CreateTrialInformation(20, false));
            Assert.Equal(15, new LicenseUtilities().TrialDaysRemaining);
            Assert.True(new LicenseUtilities().CreateTrialInformation(20, true));
            Assert.Equal(20, new LicenseUtilities().TrialDaysRemaining);
        }

        [Fact]
        public void OutOfRangeTrialLengthBecomesThirtyDays()
        {
            Assert.True(new LicenseUtilities().CreateTrialInformation(0, false));
            Assert.Equal(30, new LicenseUtilities().TrialDaysRemaining);
        }

        [Fact]
        public void ValidTrialCountsFromInstallDateAndRecordsTodayAsLastRun()
        {
            WriteRecord(Day(-10), Day(-5), 30);
            var licence = new LicenseUtilities();
            Assert.Equal(LicenseStatus.TrialValid, licence.GetLicenseStatus());
            Assert.Equal(20, licence.TrialDaysRemaining);

            byte[] rewritten = ReadRecord();
            WriteRecord(Day(-10), Day(0), 30);
            Assert.Equal(ReadRecord(), rewritten);
        }

        [Fact]
        public void TamperedRecordIsHacked()
        {
            WriteRecord(Day(-1), Day(-1), 30);
            byte[] record = ReadRecord();
            record[0] ^= 0xFF;
            WriteRecord(record);
            Assert.Equal(LicenseStatus.TrialHacked, new LicenseUtilities().GetLicenseStatus());

            WriteRecord(new byte[10]);
            Assert.Equal(LicenseStatus.TrialHacked, new LicenseUtilities().GetLicenseStatus());
        }

        [Fact]
        public void LastRunAfterTodayIsRewoundAndKeepsTheRecord()
        {
            WriteRecord(Day(-3), Day(2), 30);
            byte[] before = ReadRecord();
            var licence = new LicenseUtilities();
            Assert.Equal(LicenseStatus.TrialDateRewinded, licence.GetLicenseStatus());
            Assert.Equal(0, licence.TrialDaysRemaining);
            Assert.Equal(before, ReadRecord());
        }

        [Fact]
        public void TrialPastItsLengthIsExpired()
        {
            WriteRecord(Day(-31), Day(-1), 30);
            var licence = new LicenseUtilities();
            Assert.Equal(LicenseStatus.TrialExpired, licence.GetLicenseStatus());
            Assert.Equal(0, licence.TrialDaysRemaining);
        }
    }
}
