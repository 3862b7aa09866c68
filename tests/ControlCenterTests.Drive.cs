using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BBPages;
using CyvaTix;
using GalmeNia;
using MelroTix;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// Options' drive letters (DriveLetterList under the options wizard's context, as OptionsPage1's
    /// Next pushes it) and the ChangeDriveLetter dialog, over the DevClass stand-in's devices.
    /// </summary>
    public partial class ControlCenterTests
    {
        static void Run(string command, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(command, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, command + " " + arguments);
            }
        }

        /// <summary>A device of its own: a filesystem image mounted through a loop device; its mount point and the loop device's name.</summary>
        static string MountDevice(out string loop)
        {
            string folder = NewFolder(), image = Path.Combine(folder, "device.img"), mount = Path.Combine(folder, "mnt");
            using (FileStream file = File.Create(image))
                file.SetLength(16 << 20);
            Directory.CreateDirectory(mount);
            Run("mkfs.ext4", "-q -F " + image);
            Run("mount", "-o loop " + image + " " + mount);
            loop = File.ReadAllLines("/proc/mounts").Select(l => l.Split(' ')).Single(f => f[1] == mount)[0].Substring("/dev/".Length);
            return mount;
        }

        /// <summary>
        /// A device of its own gets another free letter through Change Letter (not one of a disk
        /// image's partition); the list, the device list read again and the free letters then show
        /// it. Done goes back to SetsEditor.
        /// </summary>
        [Fact]
        public void ChangeLetterGivesTheDeviceAFreeLetterThatTheListShows()
        {
            byte[] mbr = new byte[512];
            mbr[446 + 4] = 0x0B;
            BitConverter.GetBytes(2048).CopyTo(mbr, 446 + 8);
            BitConverter.GetBytes(4096).CopyTo(mbr, 446 + 12);
            mbr[510] = 0x55;
            mbr[511] = 0xAA;
            using (FileStream usb = File.OpenWrite(NewImage()))
                usb.Write(mbr, 0, mbr.Length);
            string mount = MountDevice(out string loop);
            try
            {
                RunChild(nameof(ChangeTheLetter), loop);
            }
            finally
            {
                Run("umount", mount);
                File.Delete(Path.Combine(Home, ".config/DevClass/letters"));
            }
        }

        static ListViewItem ItemOf(ListView list, string access)
        {
            return list.Items.Cast<ListViewItem>().Single(i => (i.Tag as CDevice)?.pAccessString == access);
        }

        public static void ChangeTheLetter()
        {
            string[] args = Environment.GetCommandLineArgs();
            string access = @"\\?\" + args[args.Length - 1];
            WithControlCenter(window =>
            {
                PageManager pages = PageManager.GetInstance();
                pages.LaunchWizard("DriveLetterList", new OptionsContext());
                Pump(500);
                WizardPage page = pages.Compat_GetTopPage();
                ListView list = Field<ListView>(page, "lvDriveLetters");
                ListViewItem item = ItemOf(list, access);
                string before = ((CDevice)item.Tag).szDriveLetters, after = null, partition = ((CDevice)ItemOf(list, Image).Tag).szDriveLetters;
                Assert.Equal(1, before.Length);
                Assert.Equal(1, partition.Length);
                Assert.EndsWith("(" + before + ")", item.Text);

                item.Selected = true;
                WhenShows<ChangeDriveLetter>(dialog => true, dialog =>
                {
                    ComboBox current = Field<ComboBox>(dialog, "comboOldLetter");
                    ListBox free = Field<ListBox>(dialog, "lbLetterList");
                    Assert.Equal(before + ":", current.Text);
                    // Letters in use are not offered.
                    Assert.DoesNotContain("C:", free.Items.Cast<string>());
                    Assert.DoesNotContain(before + ":", free.Items.Cast<string>());
                    Assert.DoesNotContain(partition + ":", free.Items.Cast<string>());
                    free.SelectedIndex = free.Items.Count - 1;
                    after = free.Text.Substring(0, 1);
                    Field<Button>(dialog, "taldarenButton1").PerformClick();
                    Assert.Equal(after + ":", current.Text);
                    Assert.Contains(before + ":", free.Items.Cast<string>());
                    Assert.DoesNotContain(after + ":", free.Items.Cast<string>());
                    Field<Button>(dialog, "btnOK").PerformClick();
                });
                Field<Button>(page, "btnDriveChange").PerformClick();
                Assert.EndsWith("(" + after + ")", item.Text);

                Field<Button>(page, "btnRefresh").PerformClick();
                Assert.Equal(after, ((CDevice)ItemOf(list, access).Tag).szDriveLetters);
                Field<Button>(page, "btnDone").PerformClick();
                Assert.Equal("SetsEditor", TopPage());
            });
        }

        /// <summary>
        /// Change Letter opens the dialog only for a selected device (none selected, the "No devices"
        /// entry, an empty entry or one that starts with no letter open nothing); the system volume
        /// C keeps its letter, with a message. The menu offers to remove the utility from a device that has it.
        /// </summary>
        [Fact]
        public void ChangeLetterWantsADeviceWhoseEntryStartsWithALetter() => RunChild(nameof(CheckTheLetter), "");

        public static void CheckTheLetter()
        {
            WithControlCenter(window =>
            {
                PageManager.GetInstance().LaunchWizard("DriveLetterList", new OptionsContext());
                Pump(500);
                WizardPage page = PageManager.GetInstance().Compat_GetTopPage();
                ListView list = Field<ListView>(page, "lvDriveLetters");
                CDevice system = list.Items.Cast<ListViewItem>().Select(i => i.Tag as CDevice).First(d => d?.szDriveLetters.Contains("C") == true);
                int shown = 0;
                string message = null;
                WhenShows<ChangeDriveLetter>(dialog => true, dialog =>
                {
                    shown++;
                    WhenShows<Form>(box => box.Modal && !(box is ChangeDriveLetter), box =>
                    {
                        message = Field<string>(box, "msgbox_text");
                        box.Close();
                        Assert.Equal("C:", Field<ComboBox>(dialog, "comboOldLetter").Text);
                        Field<Button>(dialog, "btnOK").PerformClick();
                    });
                    Field<Button>(dialog, "taldarenButton1").PerformClick();
                });
                Field<Button>(page, "btnDriveChange").PerformClick();
                foreach (var (text, device, opens) in new[] { ("C", null, false), ("", system, false), (" 8 GB\r\n(C)", system, false), ("C", system, true) })
                {
                    list.Items.Clear();
                    list.Items.Add(new ListViewItem(text) { Tag = device }).Selected = true;
                    Field<Button>(page, "btnDriveChange").PerformClick();
                    Assert.Equal(opens ? 1 : 0, shown);
                }
                Assert.Equal(ResourceLoader.GetInstance().LoadString("DUPB0426"), message);
                Assert.Equal("C", system.szDriveLetters);

                // A device that has the utility offers to remove it, as the item's click does.
                system.nDeviceType |= 0x4000;
                system.nFixedDiskDriver = 1;
                page.GetType().GetMethod("rightClickMenu_Popup", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { null, EventArgs.Empty });
                Assert.Equal(ResourceLoader.GetInstance().LoadString("DUPB0421"), Field<MenuItem>(page, "menuItem_InstallDriver").Text);
            });
        }
    }
}
