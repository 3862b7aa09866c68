using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BBControlCenter;
using BBPages;
using CyvaTix;
using GalmeNia;
using MelroTix;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// The security wizard (Lock, /SecurityWiz): the device list, a device's password set, changed
    /// and removed through PasswordSelection as BBSec's stand-in keeps it, and its options.
    /// </summary>
    public partial class ControlCenterTests
    {
        [DllImport("BBSec", CharSet = CharSet.Auto)]
        static extern int CHECK_PASSWORD(string access, int deviceType);

        [DllImport("BBSec", CharSet = CharSet.Auto)]
        static extern int UNLOCK_PASSWORD(string access, int deviceType, string password, short level);

        /// <summary>The security edition (AppLevel 0x1000), with no device password kept by BBSec's stand-in yet.</summary>
        static void SecurityEdition()
        {
            SetProductValue("AppLevel", 0x04 | 0x1000);
            string store = System.IO.Path.Combine(Home, ".config", "BBSec");
            if (System.IO.Directory.Exists(store))
                System.IO.Directory.Delete(store, true);
        }

        static string Text(string key) => ResourceLoader.GetInstance().LoadString(key);

        static T Top<T>() where T : WizardPage
        {
            for (int waited = 0; waited < 5000 && !(PageManager.GetInstance().Compat_GetTopPage() is T); waited += 100)
                Pump(100);
            return Assert.IsType<T>(PageManager.GetInstance().Compat_GetTopPage());
        }

        /// <summary>The text of the message box that an action shows (closed once read), or null when it shows none.</summary>
        static string MessageOf(Action action)
        {
            string text = null;
            using (Timer timer = new Timer { Interval = 300 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                    if (box == null)
                        return;
                    timer.Stop();
                    Pump(1000);
                    text = Field<string>(box, "msgbox_text");
                    box.Close();
                };
                timer.Start();
                action();
            }
            return text;
        }

        /// <summary>Lock, then Next on the first device of the list: its password page; row is the device's row.</summary>
        static PasswordSelection OpenPasswordPage(Form1 window, out ListViewItem row)
        {
            Click(window, Lock);
            SecurityDeviceList list = Top<SecurityDeviceList>();
            row = Field<ListView>(list, "pnlSCW2lvDevice").Items[0];
            Field<Button>(list, "btnNext").PerformClick();
            return Top<PasswordSelection>();
        }

        static void Type(PasswordSelection page, string password, string confirm = null)
        {
            Field<TextBox>(page, "pnlSCW3editPassword").Text = password;
            Field<TextBox>(page, "pnlSCW3editVerify").Text = confirm ?? "";
        }

        static string ClickPassword(PasswordSelection page) => MessageOf(Field<Button>(page, "btnPassword").PerformClick);

        /// <summary>Lock (AppLevel 0x1000) and /SecurityWiz list this machine's disks, the system disk among them, unprotected, and the disk images.</summary>
        [Theory]
        [InlineData("")]
        [InlineData("/SecurityWiz")]
        public void LockAndTheSwitchListThisMachinesDevices(string switches)
        {
            SecurityEdition();
            NewImage();
            RunChild(nameof(ListTheDevices), switches);
        }

        public static void ListTheDevices()
        {
            WithControlCenter(window =>
            {
                if (!Environment.CommandLine.Contains("/SecurityWiz"))
                    Click(window, Lock);
                ListView list = Field<ListView>(Top<SecurityDeviceList>(), "pnlSCW2lvDevice");
                CDeviceList devices = CMainClass.GetInstance().pDevice;
                CDevice system = Enumerable.Range(0, devices.nDeviceCount).Select(i => devices[i]).Single(d => d.szDriveLetters.Contains("C"));
                ListViewItem row = list.Items.Cast<ListViewItem>().Single(item => item.Tag == system);
                Assert.Equal(system.szDeviceModel, row.Text);
                Assert.Equal(Text("DUPB0082"), row.SubItems[2].Text);
                Assert.True(row.Selected);
                Assert.Contains(list.Items.Cast<ListViewItem>(), item => (item.Tag as CDevice)?.pAccessString == Image);
            });
        }

        /// <summary>Set Password refuses a confirmation that differs; then BBSec keeps the password and the product its user code.</summary>
        [Fact]
        public void SetPasswordStoresItOnceConfirmed()
        {
            SecurityEdition();
            RunChild(nameof(SetAPassword), "");
        }

        /// <summary>The user's password that the product keeps (Settings\Setup UserCode).</summary>
        static string UserPassword()
        {
            var user = new System.Text.StringBuilder();
            CUtil.GetInstance().GetUserPassword(user);
            return user.ToString();
        }

        public static void SetAPassword()
        {
            WithControlCenter(window =>
            {
                PasswordSelection page = OpenPasswordPage(window, out ListViewItem row);
                CDevice device = (CDevice)row.Tag;
                Type(page, "Secret1", "Secret2");
                Assert.Equal(Text("DUPB0020"), ClickPassword(page));
                Assert.Equal(0, CHECK_PASSWORD(device.pAccessString, device.nDeviceType));

                Type(page, "Secret1", "Secret1");
                Assert.Null(ClickPassword(page));
                Assert.Equal(1, CHECK_PASSWORD(device.pAccessString, device.nDeviceType));
                Assert.Equal(0, UNLOCK_PASSWORD(device.pAccessString, device.nDeviceType, "Secret1", 0));
                Assert.Equal(Text("CCPW0004"), Field<Label>(page, "pnlSCW3lblStatus").Text);
                Assert.Equal(Text("BUTN0025"), Field<Button>(page, "btnPassword").Text);
                Assert.Equal("Secret1", UserPassword());
            });
        }

        /// <summary>Change Password asks for the current password and refuses a wrong one; then the device takes the new one.</summary>
        [Fact]
        public void ChangePasswordAsksForTheCurrentOne()
        {
            SecurityEdition();
            RunChild(nameof(ChangeAPassword), "");
        }

        public static void ChangeAPassword()
        {
            WithControlCenter(window =>
            {
                PasswordSelection page = OpenPasswordPage(window, out ListViewItem row);
                CDevice device = (CDevice)row.Tag;
                Type(page, "Old1", "Old1");
                Assert.Null(ClickPassword(page));

                string refusal = null;
                WhenShows<PasswordPrompt>(prompt => true, prompt =>
                {
                    Field<TextBox>(prompt, "txtPassword").Text = "wrong";
                    refusal = MessageOf(Field<Button>(prompt, "btnOK").PerformClick);
                    Assert.True(prompt.Visible);
                    Field<TextBox>(prompt, "txtPassword").Text = "Old1";
                    Field<Button>(prompt, "btnOK").PerformClick();
                });
                Type(page, "New2");
                Field<Button>(page, "btnPassword").PerformClick();
                Assert.Equal("The password is not correct.", refusal);
                Assert.Equal(0, UNLOCK_PASSWORD(device.pAccessString, device.nDeviceType, "New2", 0));
                Assert.NotEqual(0, UNLOCK_PASSWORD(device.pAccessString, device.nDeviceType, "Old1", 0));
                Assert.Equal("New2", UserPassword());
            });
        }

        /// <summary>Remove takes the password off only for the current password; then the device is unprotected.</summary>
        [Fact]
        public void RemoveLeavesTheDeviceUnprotected()
        {
            SecurityEdition();
            RunChild(nameof(RemoveAPassword), "");
        }

        public static void RemoveAPassword()
        {
            WithControlCenter(window =>
            {
                PasswordSelection page = OpenPasswordPage(window, out ListViewItem row);
                CDevice device = (CDevice)row.Tag;
                Type(page, "Secret1", "Secret1");
                Assert.Null(ClickPassword(page));
                Field<CheckBox>(page, "chkRemove").Checked = true;
                Type(page, "wrong");
                Assert.Equal(Text("CCPW0010"), ClickPassword(page));
                Assert.Equal(1, CHECK_PASSWORD(device.pAccessString, device.nDeviceType));

                Type(page, "Secret1");
                Assert.Null(ClickPassword(page));
                Assert.Equal(0, CHECK_PASSWORD(device.pAccessString, device.nDeviceType));
                Assert.Equal(Text("DUPB0082"), Field<Label>(page, "pnlSCW3lblStatus").Text);
                Field<Button>(page, "btnBack").PerformClick();
                Assert.Equal(Text("DUPB0082"), Field<ListView>(Top<SecurityDeviceList>(), "pnlSCW2lvDevice").Items[0].SubItems[2].Text);
            });
        }

        /// <summary>The options page's choice is written to the device's key at Done and read back by the next start.</summary>
        [Fact]
        public void PasswordOptionsAreKeptInTheDevicesKey()
        {
            SecurityEdition();
            RunChild(nameof(ChooseThePrompt), "");
            using (RegistryKey devices = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Device"))
            using (RegistryKey device = devices.OpenSubKey(devices.GetSubKeyNames().Single()))
            {
                Assert.Equal("YES", device.GetValue("PasswordPrompt"));
                Assert.Equal(0, device.GetValue("ReminderQuestion"));
            }
            RunChild(nameof(SeeThePrompt), "");
        }

        public static void ChooseThePrompt()
        {
            WithControlCenter(window =>
            {
                Field<Button>(OpenPasswordPage(window, out ListViewItem row), "btnOptions").PerformClick();
                PasswordOptions options = Top<PasswordOptions>();
                Field<CheckBox>(options, "pnlSCW4chkReminder").Checked = true;
                Field<CheckBox>(options, "pnlSCW4chkPrompt").Checked = true;
                Assert.False(Field<CheckBox>(options, "pnlSCW4chkReminder").Checked);
                Field<Button>(options, "btnOk").PerformClick();
                Field<Button>(Top<PasswordSelection>(), "btnDone").PerformClick();
                Assert.Equal("SetsEditor", TopPage());
            });
        }

        public static void SeeThePrompt()
        {
            WithControlCenter(window =>
            {
                PasswordSelection page = OpenPasswordPage(window, out ListViewItem row);
                Assert.Equal(Text("CCPW0022"), row.SubItems[3].Text);
                Field<Button>(page, "btnOptions").PerformClick();
                Assert.True(Field<CheckBox>(Top<PasswordOptions>(), "pnlSCW4chkPrompt").Checked);
            });
        }
    }
}
