using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using GalmeNia;
using MelroTix;
using Microsoft.Win32;
using Xunit;
using TechRepairForm = BBTechRepair.Form1;
using Timer = System.Windows.Forms.Timer;

namespace Taldaren.Tests
{
    /// <summary>
    /// BBTechRepair as a technician starts it (its Main, each run a process of its own), on the
    /// installed state with its working folder in a scratch folder.
    /// </summary>
    public class TechRepairTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
        readonly string m_folder = NewFolder() + "/";

        public TechRepairTests()
        {
            Install();
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey, true))
                appPaths.SetValue("Path", m_folder);
        }

        static object Value(string key, string name)
        {
            using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(ProductKey + key))
                return opened?.GetValue(name);
        }

        static void SetValue(string key, string name, object value)
        {
            using (RegistryKey opened = Registry.LocalMachine.CreateSubKey(ProductKey + key))
                opened.SetValue(name, value);
        }

        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Starts the program as Main does; once its form shows, the steps run in its loop. What a
        /// step or a handler throws fails the child; the steps end the program (OK, Exit).
        /// </summary>
        static void WithTechRepair(Action<TechRepairForm> steps)
        {
            ExceptionDispatchInfo failure = null;
            new Thread(() => { Thread.Sleep(90000); Console.Error.WriteLine("BBTechRepair hung"); Environment.Exit(3); }) { IsBackground = true }.Start();
            Application.ThreadException += (sender, e) => failure = failure ?? ExceptionDispatchInfo.Capture(e.Exception);
            Timer start = new Timer { Interval = 300 };
            start.Tick += (sender, e) =>
            {
                TechRepairForm window = (TechRepairForm)RuntimeEnvironment.MainForm;
                if (!window.Visible)
                    return;
                start.Stop();
                try
                {
                    steps(window);
                }
                catch (Exception x)
                {
                    failure = failure ?? ExceptionDispatchInfo.Capture(x);
                    Application.Exit();
                }
            };
            start.Start();
            typeof(TechRepairForm).Assembly.EntryPoint.Invoke(null, null);
            failure?.Throw();
        }

        /// <summary>
        /// Clicks a menu item; each modal form it opens in turn is read once it has shown, then
        /// closed with the next answer given (Cancel when none is left). What was read, in order.
        /// </summary>
        static string[] Dialogs(TechRepairForm window, string item, Func<Form, string> read, params DialogResult[] answers)
        {
            var seen = new System.Collections.Generic.List<string>();
            Form last = null;
            Timer timer = new Timer { Interval = 1500 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && f.Visible && f != last);
                if (dialog == null)
                    return;
                last = dialog;
                seen.Add(read(dialog));
                dialog.DialogResult = seen.Count <= answers.Length ? answers[seen.Count - 1] : DialogResult.Cancel;
            };
            timer.Start();
            Field<MenuItem>(window, item).PerformClick();
            timer.Stop();
            return seen.ToArray();
        }

        static string Message(Form box) => Field<string>(box, "msgbox_text");

        // ---------------------------------------------------------------- settings and OK

        [Fact]
        public void OkWritesTheSettingsWhereTheWatcherReadsThemAndTheFormShowsThemAgain()
        {
            // With the IT console on, OK first records this machine's repair entry in the client log.
            string itFolder = NewFolder() + "/";
            foreach (string schema in Directory.GetFiles(Bin, "*.xsd"))
                File.Copy(schema, itFolder + Path.GetFileName(schema));
            using (RegistryKey it = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole", true))
            {
                it.SetValue("Path", itFolder);
                // As the installed state has it (this process may hold the key as an earlier test left it).
                it.SetValue("RegPath", @"HKEY_LOCAL_MACHINE\SOFTWARE\TALDAREN Products\v4.0");
                // The IT client is there (the console gave it its ID).
                it.SetValue("Client local ID", "L-9");
            }
            using (RegistryKey products = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TALDAREN Products\v4.0", true))
                products.SetValue("IT Status", 1);

            RunChild(nameof(ChangeEverySetting));
            ChangedExtract watcher = new ChangedExtract();
            Assert.False(watcher.GetCDPAuto());
            Assert.Equal(500, watcher.GetBackupSleep());
            Assert.Equal(40, watcher.GetCPULimit());
            Assert.Equal(45000, watcher.GetIdleLimit());
            Assert.Equal(new object[] { 1, "YES", "NO", "NO", 7 }, new[] { Value(@"\TechRepair", "DetailedLog"), Value(@"\TechRepair", "UseArchiveBit"),
                Value(@"\TechRepair", "AppFading"), Value(@"\TechRepair", "OutlookPrompt"), Value(@"\Settings", "RegistryBackupInterval") });
            string localID = (string)Value(@"\TechRepair", "Local ID");
            Assert.False(string.IsNullOrEmpty(localID));
            Assert.Contains("<bb_client_repair><client_repair_lid>" + localID + "</client_repair_lid><client_repair_detailed_log>true</client_repair_detailed_log>"
                + "<client_repair_archive>true</client_repair_archive></bb_client_repair>", File.ReadAllText(itFolder + "PrimaryBBLog.xml"));

            // An express edition (AppLevel bit 0) keeps the interval; auto-adjustment writes CDPAuto only.
            SetValue("", "AppLevel", 0x05);
            RunChild(nameof(ReadTheSettingsBackAndAdjustAutomatically));
            Assert.True(watcher.GetCDPAuto());
            Assert.Equal(250, watcher.GetBackupSleep());
            Assert.Equal(500, Value(@"\TechRepair", "BackupSleep"));
            Assert.Equal(7, Value(@"\Settings", "RegistryBackupInterval"));
            // The entry is updated (the archive bit went off), not added again.
            Assert.Equal(localID, Value(@"\TechRepair", "Local ID"));
            string log = File.ReadAllText(itFolder + "PrimaryBBLog.xml");
            Assert.Single(log.Split(new[] { "<bb_client_repair>" }, StringSplitOptions.None).Skip(1));
            Assert.Contains("<client_repair_archive>false</client_repair_archive>", log);
        }

        public static void ChangeEverySetting()
        {
            WithTechRepair(window =>
            {
                // The installed state: adjusted automatically, so the three values cannot be typed.
                Assert.True(Field<CheckBox>(window, "chkAutoAdjustment").Checked);
                Assert.False(Field<TextBox>(window, "txtBackupSleep").Enabled);
                Assert.Equal(new[] { "0", "25", "30" }, new[] { "txtBackupSleep", "cpuLimit", "txtIdleLimit" }.Select(name => Field<Control>(window, name).Text));
                Field<CheckBox>(window, "chkAutoAdjustment").Checked = false;
                Assert.True(Field<TextBox>(window, "txtBackupSleep").Enabled);
                Field<TextBox>(window, "txtBackupSleep").Text = "500";
                Field<NumericUpDown>(window, "cpuLimit").Text = "40";
                Field<TextBox>(window, "txtIdleLimit").Text = "45";
                foreach (string box in new[] { "m_DetailedLogCheck", "m_UseArchiveBitCheck", "m_TurnOffApplicationFading", "m_DisplayOutlookWarning" })
                    Field<CheckBox>(window, box).Checked ^= true;
                Field<ComboBox>(window, "m_RegistryBackupCombo").SelectedItem = "7";
                Field<Button>(window, "m_OKButton").PerformClick();
            });
        }

        public static void ReadTheSettingsBackAndAdjustAutomatically()
        {
            WithTechRepair(window =>
            {
                Assert.False(Field<CheckBox>(window, "chkAutoAdjustment").Checked);
                Assert.Equal(new[] { "500", "40", "45" }, new[] { "txtBackupSleep", "cpuLimit", "txtIdleLimit" }.Select(name => Field<Control>(window, name).Text));
                Assert.Equal(new[] { true, true, true, false }, new[] { "m_DetailedLogCheck", "m_UseArchiveBitCheck", "m_TurnOffApplicationFading", "m_DisplayOutlookWarning" }
                    .Select(box => Field<CheckBox>(window, box).Checked));
                Assert.Equal("7", Field<ComboBox>(window, "m_RegistryBackupCombo").SelectedItem);
                Field<ComboBox>(window, "m_RegistryBackupCombo").SelectedItem = "3";
                Field<CheckBox>(window, "m_UseArchiveBitCheck").Checked = false;
                Field<CheckBox>(window, "chkAutoAdjustment").Checked = true;
                Field<Button>(window, "m_OKButton").PerformClick();
            });
        }

        [Fact]
        public void OkWithAnEmptyBoxKeepsItsValueAndSavesTheRest()
        {
            RunChild(nameof(EmptyTheSleepBox));
            Assert.Equal(new object[] { 0, 45, 1 }, new[] { "BackupSleep", "IdleLimit", "DetailedLog" }.Select(name => Value(@"\TechRepair", name)));
        }

        public static void EmptyTheSleepBox()
        {
            WithTechRepair(window =>
            {
                Field<CheckBox>(window, "chkAutoAdjustment").Checked = false;
                Field<TextBox>(window, "txtBackupSleep").Text = "";
                Field<TextBox>(window, "txtIdleLimit").Text = "45";
                Field<CheckBox>(window, "m_DetailedLogCheck").Checked = true;
                Field<Button>(window, "m_OKButton").PerformClick();
            });
        }

        [Fact]
        public void KeyFiltersTakeDigitsOnlyAndBackupSleepNoMoreThan1000()
        {
            TechRepairForm form = new TechRepairForm();
            TextBox sleep = Field<TextBox>(form, "txtBackupSleep");
            bool Refused(string handler, TextBox box, string text, char key)
            {
                box.Text = text;
                box.Select(text.Length, 0);
                KeyPressEventArgs press = new KeyPressEventArgs(key);
                typeof(TechRepairForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { box, press });
                return press.Handled;
            }
            Assert.True(Refused("txtBackupSleep_KeyPress", sleep, "10", 'a'));
            Assert.True(Refused("txtBackupSleep_KeyPress", sleep, "100", '1'));
            Assert.False(Refused("txtBackupSleep_KeyPress", sleep, "100", '0'));
            Assert.False(Refused("txtBackupSleep_KeyPress", sleep, "100", '\b'));
            // A selection is replaced by the digit: "250" with "50" selected and '9' gives "29".
            sleep.Text = "250";
            sleep.Select(1, 2);
            KeyPressEventArgs nine = new KeyPressEventArgs('9');
            typeof(TechRepairForm).GetMethod("txtBackupSleep_KeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { sleep, nine });
            Assert.False(nine.Handled);
            TextBox idle = Field<TextBox>(form, "txtIdleLimit");
            Assert.True(Refused("txtIdleLimit_KeyPress", idle, "5", '-'));
            Assert.False(Refused("txtIdleLimit_KeyPress", idle, "99999", '9'));
            form.Dispose();
        }

        // ---------------------------------------------------------------- the log and the registry

        [Fact]
        public void ViewOpensTheLogInNotepadPurgeEmptiesItAndSaveRegistryWritesARegFile()
        {
            File.WriteAllText(m_folder + "BounceBack.log", "Backup started\n");
            File.WriteAllText(m_folder + "BounceBack.old.log", "older\n");
            // Notepad is looked for in the Windows folder.
            string windows = NewFolder();
            string notepadRan = WriteProgram(windows, "notepad.exe");
            Environment.SetEnvironmentVariable("windir", windows);

            RunChild(nameof(ViewPurgeAndSave));
            Assert.Equal(m_folder + "BounceBack.log", WaitForRun(notepadRan).Trim());
            Assert.Equal("", File.ReadAllText(m_folder + "BounceBack.log"));
            Assert.False(File.Exists(m_folder + "BounceBack.old.log"));
            string reg = File.ReadAllText(m_folder + "BounceBack.reg", Encoding.Unicode);
            Assert.StartsWith("Windows Registry Editor Version 5.00", reg);
            Assert.Contains("[HKEY_LOCAL_MACHINE\\SOFTWARE\\TALDAREN Products\\v4.0\\BounceBack\\techrepair]", reg);
            Assert.Contains("\"CDPAuto\"=\"YES\"", reg);
        }

        public static void ViewPurgeAndSave()
        {
            WithTechRepair(window =>
            {
                Assert.Equal("15 bytes", Field<Label>(window, "m_LogSizeText").Text);
                Field<Button>(window, "m_LogViewButton").PerformClick();
                Field<Button>(window, "m_LogPurgeButton").PerformClick();
                Assert.Equal("0 bytes", Field<Label>(window, "m_LogSizeText").Text);
                Assert.False(Field<Button>(window, "m_LogViewButton").Enabled);
                Field<MenuItem>(window, "menuItemSaveRegistry").PerformClick();
                Field<MenuItem>(window, "menuItemExit").PerformClick();
            });
        }

        // ---------------------------------------------------------------- the other menu items

        [Fact]
        public void MenuItemsOpenTheirDialogsAndSayWhatTheyFound() => RunChild(nameof(UseTheMenu));

        public static void UseTheMenu()
        {
            WithTechRepair(window =>
            {
                ResourceLoader strings = ResourceLoader.GetInstance();
                Assert.Equal(new[] { "Activation" }, Dialogs(window, "menuItemRegister", dialog => dialog.GetType().Name));
                Assert.Equal(new[] { Environment.UserName }, Dialogs(window, "menuItemAbout", dialog => dialog.Controls.Find("lblLicenseName", true).Single().Text));
                // Mono has no system directory: the replacement fails, as the code reports it.
                Assert.Equal(new[] { strings.LoadString("BBTR0012"), strings.LoadString("BBTR0014") }, Dialogs(window, "fixBSOD", Message, DialogResult.Yes));

                // No disk is marked yet; then the system's disk is marked as both.
                Assert.Equal(new[] { strings.LoadString("BBTR0016") }, Dialogs(window, "menuItemChangeDisk", Message));
                Assert.Equal(new[] { strings.LoadString("BBTR0019") }, Dialogs(window, "menuItemCheckSourceDisk", Message));
                CMainClass main = CMainClass.GetInstance();
                CDevice system = Enumerable.Range(0, main.pDevice.nDeviceCount).Select(i => main.pDevice[i]).First(device => device.szDriveLetters.Contains("C"));
                CRegistryAccess.GetInstance().SetAppValue(@"Device\Disk 1", "DeviceString", system.pAccessString);
                CRegistryAccess.GetInstance().SetAppValue(@"Device\Disk 1", "SelectedDevice", new byte[] { 1 });
                CRegistryAccess.GetInstance().SetAppValue(@"Device\Disk 1", "SourceDrive", new byte[] { 1 });
                string named = strings.LoadString("BBTR0017").Replace("^1", system.szDeviceModel.Trim()).Replace("^2", system.szDriveLetters);
                Assert.Equal(new[] { named }, Dialogs(window, "menuItemCheckSourceDisk", Message));
                Assert.Contains(system.szDriveLetters, Dialogs(window, "menuItemChangeDisk", Message).Single());
                Field<MenuItem>(window, "menuItemExit").PerformClick();
            });
        }

        /// <summary>
        /// Backup-set recovery: the set backed up by BBBackup (compressed) and then gone from the
        /// registry comes back from its description on the destination, picked in the browser, with
        /// the files and bytes that the backup holds; Accept takes it back.
        /// </summary>
        [Fact]
        public void BackupSetRecoveryTakesTheSetBackFromItsDescription()
        {
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "a.txt"), new string('a', 1000));
            SetValue(@"\Set 1", "Compress", "YES");
            Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(WriteProgram(NewFolder(), "notepad.exe")) + ":" + Environment.GetEnvironmentVariable("PATH"));
            RunChild(nameof(BackUpWithBBBackup));
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey, true))
            {
                product.DeleteSubKeyTree("Set 1");
                product.SetValue("SetCount", 0);
            }

            RunChild(nameof(RecoverTheSet));
            Assert.Equal("My Documents", Value(@"\Set 1", "SetName"));
            Assert.Equal("1", Value(@"\Set 1", "SetID"));
            Assert.Equal(1, Value("", "SetCount"));
            // The next tests back up into an empty destination.
            Directory.Delete(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "BounceBack Backups"), true);
        }

        public static void BackUpWithBBBackup() => BackupRunTests.RunBBBackupViewTheLogAndPressOK();

        public static void RecoverTheSet()
        {
            string backups = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "BounceBack Backups");
            string[] sources = Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents"), "*", SearchOption.AllDirectories);
            string[] copies = Directory.GetFiles(backups, "*._@BC", SearchOption.AllDirectories);
            Assert.Equal(sources.Length, copies.Length);
            string held = string.Join(" ", sources.Length, copies.Sum(f => new FileInfo(f).Length).ToString("###,###,##0"),
                sources.Sum(f => new FileInfo(f).Length).ToString("###,###,##0"));
            WithTechRepair(window =>
            {
                string[] seen = Dialogs(window, "menuItemBackupSetRecovery", dialog =>
                {
                    if (dialog is BackupItemBrowser browser)
                    {
                        // The user goes down from this machine's root to the destination and picks the set's description.
                        ControlCenterTests.BrowseTo(browser, backups);
                        ListView list = Field<ListView>(browser, "listView");
                        list.Items.Cast<ListViewItem>().Single(i => i.Text.EndsWith(".BB")).Selected = true;
                        Field<Button>(browser, "btnRight").PerformClick();
                        return "browser";
                    }
                    Control page = dialog.Controls[0];
                    string shown = string.Join(" ", new[] { "labelBackupSetNameValue", "lblBoxnFilesInBackup", "lblBoxCompressedSize", "lblBoxUncompressedSize" }
                        .Select(label => Field<Label>(page, label).Text));
                    Field<Button>(page, "btnAccept").PerformClick();
                    return shown;
                }, DialogResult.OK, DialogResult.OK);
                Assert.Equal(new[] { "browser", "My Documents " + held }, seen);
                Assert.Equal("My Documents", CMainClass.GetInstance().pBackup[0].Name);
                Field<MenuItem>(window, "menuItemExit").PerformClick();
            });
        }
    }
}
