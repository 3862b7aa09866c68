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
    /// Making a device bootable from the options wizard, as DriveLetterList starts it: the device
    /// chosen, then BootablePassword (a protected device) and the FormatterPage, on a disk image
    /// that the DevClass and BBPart stand-ins take for a USB device.
    /// </summary>
    public partial class ControlCenterTests
    {
        const string Image = @"\\?\usb.img";

        /// <summary>A 1 GB disk image in a folder of its own, named to the stand-ins; its path.</summary>
        static string NewImage()
        {
            string images = NewFolder();
            using (FileStream image = File.Create(Path.Combine(images, "usb.img")))
                image.SetLength(1L << 30);
            Environment.SetEnvironmentVariable("BB_DISK_IMAGES", images);
            return Path.Combine(images, "usb.img");
        }

        /// <summary>The options wizard started and the image chosen as DriveLetterList chooses a device; then the page.</summary>
        static WizardPage PushForImage(Form1 window, string page)
        {
            Click(window, Options);
            ChooseImage();
            PageManager.GetInstance().PushPage(page);
            Pump(500);
            return PageManager.GetInstance().Compat_GetTopPage();
        }

        /// <summary>The devices listed again and the image chosen, as DriveLetterList chooses a device.</summary>
        static CDevice ChooseImage()
        {
            CMainClass main = CMainClass.GetInstance();
            new CBackupProcess(null, 0).BASE_GetDeviceList(1, 0);
            main.GetDeviceOptions();
            return main.pCurrentDevice = Enumerable.Range(0, main.pDevice.nDeviceCount).Select(i => main.pDevice[i]).Single(d => d.pAccessString == Image);
        }

        [Fact]
        public void FormatterPartitionsAndFormatsTheDeviceAsTheUserLaysItOut()
        {
            string image = NewImage();
            RunChild(nameof(LayOutAndFormat), "");

            byte[] disk = new byte[512 * 2049];
            using (FileStream file = File.OpenRead(image))
                file.Read(disk, 0, disk.Length);
            Assert.Equal(new byte[] { 0x55, 0xAA }, disk.Skip(510).Take(2));
            Assert.Equal(0x0B, disk[446 + 4]);
            Assert.Equal(2048, BitConverter.ToInt32(disk, 446 + 8));
            Assert.Equal(300000000 / 512, BitConverter.ToInt32(disk, 446 + 12));
            Assert.Equal(0, disk[462 + 4]);
            Assert.Equal("FAT32   ", System.Text.Encoding.ASCII.GetString(disk, 2048 * 512 + 82, 8));
        }

        public static void LayOutAndFormat()
        {
            WithControlCenter(window =>
            {
                WizardPage page = PushForImage(window, "FormatterPage");
                Assert.Equal("", CMainClass.GetInstance().pCurrentDevice.szDriveLetters);
                // The options wizard gives the expert's list: BBPart's layout, one FAT32 partition.
                ListView list = Field<ListView>(page, "pnlFormatterDstList");
                Assert.Equal(new[] { "FAT32" }, list.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));

                // Removed, then a 300 MB partition added in the free space, the rest left free.
                list.Items[0].Selected = true;
                Field<MenuItem>(page, "menuItem_removePart").PerformClick();
                WhenShows<CCreatePartition>(dialog => true, dialog =>
                {
                    Field<NumericUpDown>(dialog, "upDwnCapacity").Value = 300;
                    Field<Button>(dialog, "btnOK").PerformClick();
                });
                Field<MenuItem>(page, "menuItem_addPart").PerformClick();
                Assert.Equal(2, list.Items.Count);
                Assert.Equal(list.Items[0].Text.Substring(0, 1) + "FAT32", list.Items[0].Text.Substring(0, 1) + list.Items[0].SubItems[2].Text);

                // Next formats it, and the backup to it follows (here its first estimate).
                Field<Button>(page, "btnNext").PerformClick();
                Assert.Equal("BackupEstimate", TopPage());
                // The device list shows the image's new partition.
                CDevice device = CMainClass.GetInstance().pCurrentDevice;
                Assert.Equal(Image, device.pAccessString);
                Assert.Equal(list.Items[0].Text.Substring(0, 1), device.szDriveLetters);
                Assert.Equal(300000000UL / 512 * 512, device.n64DriveCapacity[0]);
                Assert.True(device.n64DriveFreeSpace[0] > 290000000UL);
            });
        }

        /// <summary>
        /// The novice's installation setup (whole system) with no set: the system's device, then the
        /// image; SystemBackupDevice and FormatterPage go on by themselves (the installation is silent)
        /// and partition it; the system set is saved, the system's root to the image's drive, and its
        /// first backup starts (cancelled at once, which the installation reports).
        /// </summary>
        [Fact]
        public void WholeSystemInstallationSavesTheSystemSetOnTheImageAndStartsItsBackup()
        {
            NewImage();
            NoSetYet(0x4000);
            RunChild(nameof(InstallTheWholeSystem), "");
            Assert.Equal(1, Registry.LocalMachine.OpenSubKey(ProductKey).GetValue("SetCount"));
            Assert.Equal("YES", SetValue("Set 1", "SystemBackup"));
            Assert.Equal("/*.*", SetValue(@"Set 1\Item 1", "PathName"));
            Assert.Equal(File.ReadAllText(Path.Combine(Scratch, "image-drive")), SetValue(@"Set 1\Item 1", "BackupPath"));
            Assert.Equal("Cancel", Registry.LocalMachine.OpenSubKey(ProductKey).GetValue("Status"));
        }

        public static void InstallTheWholeSystem()
        {
            WithControlCenter(window =>
            {
                WizardApp.GetApp().SetIntProperty("WizardEntryPoint", 3);
                typeof(Form1).GetMethod("MainRegister", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(window, null);
                Pump(500);
                Field<Button>(Page("InstallationPrompt"), "btnNext").PerformClick();
                Pump(1500);
                ListView devices = Field<ListView>(Page("DeviceList"), "pnlBW8lvDevice");
                foreach (Func<CDevice, bool> device in new Func<CDevice, bool>[] { d => d.szDriveLetters.Contains("C"), d => d.pAccessString == Image })
                {
                    devices.Items.Cast<ListViewItem>().Single(i => i.Tag is CDevice d && device(d)).Selected = true;
                    Field<Button>(Page("DeviceList"), "btnNext").PerformClick();
                }
                // The installation goes on by itself: SystemBackupDevice, the formatter, the first backup's estimate.
                for (int waited = 0; waited < 20000 && TopPage() != "BackupEstimate"; waited += 500)
                    Pump(500);
                CDevice image = CMainClass.GetInstance().pCurrentDevice;
                Assert.Equal(1, image.szDriveLetters.Length);
                File.WriteAllText(Path.Combine(Scratch, "image-drive"), image.szDriveLetters + ":\\");
                string message = null;
                WhenDialogShows(dialog => message = Field<string>(dialog, "msgbox_text"));
                StopAtTheEstimate();
                Assert.Equal(GalmeNia.ResourceLoader.GetInstance().LoadString("CCGG0018"), message);
            });
        }

        [Fact]
        public void BootablePasswordProtectsTheDeviceAndAsksForItTheNextTime()
        {
            NewImage();
            RunChild(nameof(ProtectTheDevice), "");
            // BBSec's stand-in keeps the device's password for this user.
            Assert.StartsWith("0 $6$", File.ReadAllText(Path.Combine(Home, ".config", "BBSec", "____usb_img")));
        }

        public static void ProtectTheDevice()
        {
            WithControlCenter(window =>
            {
                WizardPage page = PushForImage(window, "BootablePassword");
                CDevice device = CMainClass.GetInstance().pCurrentDevice;
                Field<TextBox>(page, "pnlBPeditPassword").Text = "secret";
                Field<TextBox>(page, "pnlBPeditVerify").Text = "secret";
                Field<Button>(page, "btnNext").PerformClick();
                Assert.Equal("FormatterPage", TopPage());
                Assert.Equal(1, device.btPasswordStatus[0]);
                Assert.Equal("secret", UserPassword());

                // Back from the formatter passes this page; the next time (the devices listed again) the password is asked for.
                Field<Button>(PageManager.GetInstance().Compat_GetTopPage(), "btnBack").PerformClick();
                Assert.Equal("OptionsPage1", TopPage());
                Assert.Equal(1, ChooseImage().btPasswordStatus[0]);
                PageManager.GetInstance().PushPage("BootablePassword");
                Pump(500);
                Assert.False(Field<TextBox>(page, "pnlBPeditVerify").Enabled);
                string message = null;
                WhenDialogShows(dialog => message = Field<string>(dialog, "msgbox_text"));
                Field<TextBox>(page, "pnlBPeditPassword").Text = "wrong";
                Field<Button>(page, "btnNext").PerformClick();
                Assert.Equal(GalmeNia.ResourceLoader.GetInstance().LoadString("CCPW0043"), message);
                Assert.Equal("BootablePassword", TopPage());
                Field<TextBox>(page, "pnlBPeditPassword").Text = "secret";
                Field<Button>(page, "btnNext").PerformClick();
                Assert.Equal("FormatterPage", TopPage());
            });
        }
    }
}
