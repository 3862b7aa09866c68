using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BBControlCenter;
using BBPages;
using CyvaTix;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// The options from the control center's Options region: OptionsPage1 shows the options of the
    /// registry, Accept (SaveSettings) writes them back and, for a new screen size, has the window
    /// lay itself out at the new scale.
    /// </summary>
    public partial class ControlCenterTests
    {
        static readonly string[] OptionNames = { "Reminder", "ReminderDays", "RestoreFiles", "RedundantBackups", "ScreenResolution", "RegistryScheduledHour" };

        static object[] OptionValues()
        {
            using (RegistryKey settings = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Settings"))
                return OptionNames.Select(name => settings.GetValue(name)).ToArray();
        }

        static OptionsPage1 OpenOptions(Form1 window, Point region)
        {
            Click(window, region);
            Assert.Equal("OptionsPage1", TopPage());
            return (OptionsPage1)PageManager.GetInstance().Compat_GetTopPage();
        }

        [Fact]
        public void OptionsAcceptWritesEachOptionAndTheWindowTakesTheNewScale()
        {
            // AppLevel 0x100: the edition with the fail-safe boot menu.
            SetProductValue("AppLevel", 0x04 | 0x100);
            RunChild(nameof(SetEachOption), "");
            Assert.Equal(new object[] { "YES", 10, "YES", "YES", 2, 9 }, OptionValues());
        }

        public static void SetEachOption()
        {
            WithControlCenter(window =>
            {
                OptionsPage1 page = OpenOptions(window, Options);
                Field<CheckBox>(page, "pnlOW1chkRemind").Checked = true;
                Field<ComboBox>(page, "pnlOW1comboReminder").Text = "10";
                Field<CheckBox>(page, "chkCompareList").Checked = true;
                Field<CheckBox>(page, "chkRedundant").Checked = true;
                Field<ComboBox>(page, "cmbScreenRes").Text = "125%";
                Field<ComboBox>(page, "cbBgHour").Text = "9";
                Field<ComboBox>(page, "cbBgAMPM").Text = "AM";

                // Yes runs the fail-safe update (BackupManager.RemoveFailSafeMenu) and the button is done.
                Button remove = Field<Button>(page, "btnRemoveFSMenu");
                Assert.True(remove.Visible);
                WhenShows<Form>(box => box.Modal, box => box.Controls.OfType<Button>().Single(b => b.Text == "Yes").PerformClick());
                remove.PerformClick();
                Assert.False(remove.Enabled);

                Field<Button>(page, "btnAccept").PerformClick();
                Assert.Equal(new Size(800, 600), window.Size);
                Assert.Equal("SetsEditor", TopPage());

                // Reopened (its region now at 125%), the page shows what was written.
                page = OpenOptions(window, new Point(Options.X * 5 / 4, Options.Y * 5 / 4));
                Assert.True(Field<CheckBox>(page, "pnlOW1chkRemind").Checked);
                Assert.True(Field<CheckBox>(page, "chkCompareList").Checked && Field<CheckBox>(page, "chkRedundant").Checked);
                Assert.Equal(new[] { "10", "125%", "9", "AM" }, new[] { "pnlOW1comboReminder", "cmbScreenRes", "cbBgHour", "cbBgAMPM" }.Select(c => Field<ComboBox>(page, c).Text));
            });
        }

        /// <summary>A scale saved on a taller screen (200%) shows as the largest this screen offers.</summary>
        [Fact]
        public void OptionsShowAScaleSavedOnATallerScreen() => RunChild(nameof(ShowTwoHundredPercent), "");

        public static void ShowTwoHundredPercent()
        {
            WithControlCenter(window =>
            {
                MelroTix.CMainClass.GetInstance().ScreenResolution = 4;
                ComboBox scale = Field<ComboBox>(OpenOptions(window, Options), "cmbScreenRes");
                Assert.Equal(scale.Items.Count - 1, scale.SelectedIndex);
            });
        }

        /// <summary>
        /// SaveSettings with the screen size as it was: the window keeps its scale. The hour comes
        /// from a 12-hour clock in English and a 24-hour one otherwise; the Express edition
        /// (AppLevel bit 1) keeps compare list and redundant backups off; no reminder is Reminder NO.
        /// </summary>
        [Theory]
        [InlineData(1033, 0x04, "YES")]
        [InlineData(1031, 0x05, "NO")]
        public void OptionsAcceptAtTheSameScaleKeepsTheWindow(int langID, int appLevel, string extras)
        {
            SetProductValue("LangID", langID);
            SetProductValue("AppLevel", appLevel);
            using (RegistryKey settings = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Settings", true))
                settings.SetValue("Reminder", "YES");
            RunChild(nameof(SetOptionsAtTheSameScale), "");
            Assert.Equal(new object[] { "NO", 7, extras, extras, 1, 21 }, OptionValues());
        }

        public static void SetOptionsAtTheSameScale()
        {
            WithControlCenter(window =>
            {
                OptionsPage1 page = OpenOptions(window, Options);
                Field<CheckBox>(page, "pnlOW1chkRemind").Checked = false;
                Field<CheckBox>(page, "chkCompareList").Checked = true;
                Field<CheckBox>(page, "chkRedundant").Checked = true;
                ComboBox amPm = Field<ComboBox>(page, "cbBgAMPM");
                Field<ComboBox>(page, "cbBgHour").Text = amPm.Visible ? "9" : "21";
                amPm.Text = "PM";
                Field<Button>(page, "btnAccept").PerformClick();
                Assert.Equal(new Size(640, 480), window.Size);
                Assert.Equal("SetsEditor", TopPage());
            });
        }
    }
}
