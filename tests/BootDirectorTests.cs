using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Taldaren.BounceBack;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// BootDirector's settings window (OemUtil) as a user opens, changes and closes it on the
    /// installed state; each opening runs in a process of its own (RunChild), as the program does.
    /// </summary>
    public class BootDirectorTests : ScratchTest
    {
        public BootDirectorTests()
        {
            Install();
        }

        /// <summary>Creates the window as Program.Main does and shows it, so that Load fills it.</summary>
        static OemUtil Open()
        {
            OemUtil window = new OemUtil();
            window.Show();
            Application.DoEvents();
            Assert.True(window.Visible);
            return window;
        }

        /// <summary>Closes the window as the user does; what the close handler throws fails the step.</summary>
        static void Close(Form window)
        {
            System.Exception error = null;
            Application.ThreadException += (sender, e) => error = e.Exception;
            window.Close();
            Application.DoEvents();
            Assert.Null(error);
        }

        static T Find<T>(Form window, string name) where T : Control
        {
            return (T)window.Controls.Find(name, true).Single();
        }

        static object SettingsValue(string name)
        {
            using (RegistryKey settings = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Settings"))
                return settings.GetValue(name);
        }

        static void SetProductValue(string subkey, string name, int value)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKey + subkey, true))
                key.SetValue(name, value);
        }

        [Fact]
        public void WindowShowsTheStoredSettingsAndStoresTheUsersChoices()
        {
            SetProductValue(@"\Settings", "RegistryScheduledHour", 15);
            RunChild(nameof(ShowAndChangeSettings));
            Assert.Equal(30, SettingsValue("BackgroundMinutes"));
            Assert.Equal(9, SettingsValue("RegistryScheduledHour"));
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey))
                Assert.Equal(0, product.GetValue("CDP"));

            RunChild(nameof(ShowTheChangedSettingsAndChangeThemBack));
            Assert.Equal(0, SettingsValue("RegistryScheduledHour"));
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey))
                Assert.Equal(1, product.GetValue("CDP"));
        }

        public static void ShowAndChangeSettings()
        {
            OemUtil window = Open();
            Assert.Equal("BounceBack Settings", window.Text);
            Assert.Equal("Background Backup", Find<Label>(window, "lblCaption").Text);
            Assert.Equal("Continuous backup every", Find<Label>(window, "lblCdp").Text);
            Assert.Equal("minutes", Find<Label>(window, "lblCdpMinute").Text);
            Assert.Equal("Registry Backup Time:", Find<Label>(window, "lblRegHour").Text);
            RadioButton enable = Find<RadioButton>(window, "radEnableCDP");
            RadioButton suspend = Find<RadioButton>(window, "radSuspendCDP");
            Assert.Equal("Enable", enable.Text);
            Assert.Equal("Suspend", suspend.Text);

            ComboBox interval = Find<ComboBox>(window, "cboCdpInterval");
            Assert.Equal(Enumerable.Range(1, 60), interval.Items.Cast<int>());
            Assert.Equal("15", interval.Text);
            Assert.True(enable.Checked);
            Assert.False(suspend.Checked);

            // LangID 1033: 12-hour list with AM/PM; 15 is 3 PM.
            ComboBox hour = Find<ComboBox>(window, "cboRegHour");
            ComboBox ampm = Find<ComboBox>(window, "cboAMPM");
            Assert.Equal(Enumerable.Range(1, 12).Select(h => h.ToString()), hour.Items.Cast<string>());
            Assert.True(ampm.Visible);
            Assert.Equal(new[] { "AM", "PM" }, ampm.Items.Cast<string>());
            Assert.Equal("3", hour.Text);
            Assert.Equal("PM", ampm.Text);

            interval.SelectedIndex = 29;
            suspend.Checked = true;
            hour.SelectedIndex = 8;
            ampm.SelectedIndex = 0;
            Close(window);
        }

        public static void ShowTheChangedSettingsAndChangeThemBack()
        {
            OemUtil window = Open();
            Assert.Equal("30", Find<ComboBox>(window, "cboCdpInterval").Text);
            Assert.True(Find<RadioButton>(window, "radSuspendCDP").Checked);
            Assert.False(Find<RadioButton>(window, "radEnableCDP").Checked);
            ComboBox hour = Find<ComboBox>(window, "cboRegHour");
            ComboBox ampm = Find<ComboBox>(window, "cboAMPM");
            Assert.Equal("9", hour.Text);
            Assert.Equal("AM", ampm.Text);

            // 12 AM is midnight.
            hour.SelectedIndex = 11;
            Find<RadioButton>(window, "radEnableCDP").Checked = true;
            Close(window);
        }

        [Fact]
        public void HourListHas24HoursForAnotherLanguage()
        {
            SetProductValue("", "LangID", 1031);
            SetProductValue(@"\Settings", "RegistryScheduledHour", 15);
            RunChild(nameof(ChooseAnHourOf24));
            Assert.Equal(22, SettingsValue("RegistryScheduledHour"));
        }

        public static void ChooseAnHourOf24()
        {
            OemUtil window = Open();
            ComboBox hour = Find<ComboBox>(window, "cboRegHour");
            Assert.Equal(Enumerable.Range(0, 24).Select(h => h.ToString()), hour.Items.Cast<string>());
            Assert.Equal("15", hour.Text);
            Assert.False(Find<ComboBox>(window, "cboAMPM").Visible);

            hour.SelectedIndex = 22;
            Close(window);
        }

        [Fact]
        public void WindowShowsTheDefaultsWhenTheProductKeyIsMissing()
        {
            using (RegistryKey paths = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack", true))
                paths.SetValue("RegPath", @"HKEY_LOCAL_MACHINE\SOFTWARE\TALDAREN Products\v4.0\Missing");
            RunChild(nameof(ShowTheDefaults));
        }

        public static void ShowTheDefaults()
        {
            OemUtil window = Open();
            Assert.Equal("60", Find<ComboBox>(window, "cboCdpInterval").Text);
            Assert.True(Find<RadioButton>(window, "radEnableCDP").Checked);
            Assert.Equal("12", Find<ComboBox>(window, "cboRegHour").Text);
            Find<RadioButton>(window, "radSuspendCDP").Checked = true;
            Close(window);
        }

        [Fact]
        public void NoHourChosenKeepsTheStoredHourAndTheWindowOpensAgain()
        {
            RunChild(nameof(CloseWithNoHourChosen));
            Assert.Equal(12, SettingsValue("RegistryScheduledHour"));
            RunChild(nameof(OpenAgain));
        }

        public static void CloseWithNoHourChosen()
        {
            OemUtil window = Open();
            Find<ComboBox>(window, "cboRegHour").SelectedIndex = -1;
            Close(window);
        }

        public static void OpenAgain()
        {
            OemUtil window = Open();
            Assert.Equal("12", Find<ComboBox>(window, "cboRegHour").Text);
            Assert.Equal("PM", Find<ComboBox>(window, "cboAMPM").Text);
            Close(window);
        }
    }
}
