using System;
using System.IO;
using System.Linq;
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
    /// Registration and the installation setup as MainRegister starts them: RegisterPage (Register
    /// later, Register now through the browser), the trial's InstallationPrompt, and the device
    /// list that both lead to; the licence's Activation dialog.
    /// </summary>
    public partial class ControlCenterTests
    {
        static WizardPage Page(string name) => PageManager.GetInstance().GetPageNamed(name);

        [Fact]
        public void RegisterLaterAndRegisterNowGoOnToTheDeviceList()
        {
            // The browser that Register now starts by name, on the PATH.
            string browser = NewFolder();
            string ran = WriteProgram(browser, "IExplore.exe");
            Environment.SetEnvironmentVariable("PATH", browser + ":" + Environment.GetEnvironmentVariable("PATH"));
            RunChild(nameof(RegisterLaterThenNow), "/SettingsWiz");
            Assert.Equal("http://www.vendor-products.example", WaitForRun(ran).Trim());
        }

        public static void RegisterLaterThenNow()
        {
            WithControlCenter(window =>
            {
                Pump(500);
                Assert.Equal("RegisterPage", TopPage());
                WizardPage page = Page("RegisterPage");
                // No RegPrompt.ini says "update": the upgrade button.
                Assert.Equal(ResourceLoader.GetInstance().LoadString("BUTN0034"), Field<Button>(page, "btnUpdateInfo").Text);
                Field<Button>(page, "btnRegisterLater").PerformClick();
                Pump(1000);
                Assert.Equal("DeviceList", TopPage());
                Assert.True(Page("DeviceList").Visible);

                PageManager.GetInstance().LaunchWizard("RegisterPage", new InstallationContext());
                Pump(500);
                Button now = Field<Button>(page, "btnRegisterNow");
                now.PerformClick();
                // The register page is open: Register now has become Next, Later is gone.
                Assert.Equal("RegisterPage", TopPage());
                Assert.Equal(ResourceLoader.GetInstance().LoadString("BUTN0014"), now.Text);
                Assert.False(Field<Button>(page, "btnRegisterLater").Enabled);
                now.PerformClick();
                Pump(1000);
                Assert.Equal("DeviceList", TopPage());
            });
        }

        /// <summary>
        /// A trial with no set yet: InstallationPrompt, then the device list of this machine and a
        /// disk image; the system's device first, then the one to back it up to, which becomes the
        /// current device; with nothing chosen Next stays disabled.
        /// </summary>
        [Fact]
        public void InstallationSetupChoosesTheDeviceToBackUpTo()
        {
            NewImage();
            SetProductValue("AppLevel", 0x4000 | 0x04);
            SetProductValue("SetCount", 0);
            Registry.LocalMachine.DeleteSubKeyTree(ProductKey + @"\Set 1");
            RunChild(nameof(ChooseTheDevices), "");
        }

        public static void ChooseTheDevices()
        {
            WithControlCenter(window =>
            {
                // As /SettingsWiz starts it (its trial branch pumps the window's loop, where the steps would run too early).
                WizardApp.GetApp().SetIntProperty("WizardEntryPoint", 3);
                typeof(Form1).GetMethod("MainRegister", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(window, null);
                Pump(500);
                Assert.Equal("InstallationPrompt", TopPage());
                Field<Button>(Page("InstallationPrompt"), "btnNext").PerformClick();
                Pump(1500);
                Assert.Equal("DeviceList", TopPage());
                WizardPage devices = Page("DeviceList");
                ListView list = Field<ListView>(devices, "pnlBW8lvDevice");
                Button next = Field<Button>(devices, "btnNext");
                Assert.False(next.Enabled);
                Assert.Contains(list.Items.Cast<ListViewItem>(), i => ((CDevice)i.Tag).pAccessString == Image);

                list.Items.Cast<ListViewItem>().First(i => ((CDevice)i.Tag).pAccessString != Image).Selected = true;
                Assert.True(next.Enabled);
                next.PerformClick();
                CMainClass main = CMainClass.GetInstance();
                Assert.NotNull(main.pSourceDevice);
                Assert.Equal(new[] { Image }, list.Items.Cast<ListViewItem>().Select(i => ((CDevice)i.Tag).pAccessString));
                Assert.False(next.Enabled);

                list.Items[0].Selected = true;
                next.PerformClick();
                Pump(500);
                Assert.Equal(Image, main.pCurrentDevice.pAccessString);
                Assert.NotEqual("DeviceList", TopPage());
            });
        }

        /// <summary>The Activation dialog refuses a code that is not a product key: OK stays disabled and no key is written.</summary>
        [Fact]
        public void ActivationRefusesAWrongCode() => RunChild(nameof(TypeAWrongCode), "");

        public static void TypeAWrongCode()
        {
            WithControlCenter(window =>
            {
                Activation activation = new Activation();
                activation.Show();
                Pump(1500);
                foreach (string box in new[] { "textBox1", "textBox2", "textBox3", "textBox4" })
                    Field<TextBox>(activation, box).Text = "ABCDE";
                Assert.False(Field<Button>(activation, "btnOK").Enabled);
                Field<Button>(activation, "btnCancel").PerformClick();
                Pump(500);
                Assert.Null(CRegistryAccess.GetInstance().GetAppValue("", "ProductKey", false));
            });
        }
    }
}
