using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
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
    /// The installation setup's choice of a plain or an encrypted backup (EncryptionPrompt,
    /// EncryptionItemEditor and the encryption settings dialog), the set's wizard pages from the
    /// schedule to the custodians and the completion, and the encryption dialog of the set editor.
    /// </summary>
    public partial class ControlCenterTests
    {
        /// <summary>A trial with no set, as the installation setup finds it.</summary>
        static void NoSetYet(int appLevel)
        {
            SetProductValue("AppLevel", appLevel);
            SetProductValue("SetCount", 0);
            Registry.LocalMachine.DeleteSubKeyTree(ProductKey + @"\Set 1");
        }

        /// <summary>
        /// The installation setup as /SettingsWiz starts it, to the device list; the expert's devices
        /// (this machine's first, and the one to back up to, the same unless named) chosen as DeviceList's
        /// Next takes them, which then shows EncryptionPrompt.
        /// </summary>
        static WizardPage ToEncryptionPrompt(Form1 window, string backupDevice = null)
        {
            WizardApp.GetApp().SetIntProperty("WizardEntryPoint", 3);
            typeof(Form1).GetMethod("MainRegister", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(window, null);
            Pump(500);
            Field<RadioButton>(Page("InstallationPrompt"), "radioExpert").Checked = true;
            Field<Button>(Page("InstallationPrompt"), "btnNext").PerformClick();
            Pump(1500);
            Assert.Equal("DeviceList", TopPage());
            CMainClass main = CMainClass.GetInstance();
            main.pSourceDevice = main.pCurrentDevice = main.pDevice[0];
            if (backupDevice != null)
                main.pCurrentDevice = Enumerable.Range(0, main.pDevice.nDeviceCount).Select(i => main.pDevice[i]).Single(d => d.pAccessString == @"\\?\" + backupDevice);
            PageManager.GetInstance().PushPage("EncryptionPrompt");
            Pump(500);
            return Page("EncryptionPrompt");
        }

        /// <summary>Stops the first backup at its estimate, before anything is copied (as the backup button's test does).</summary>
        static void StopAtTheEstimate()
        {
            Assert.Equal("BackupEstimate", TopPage());
            BackupManager.GetInstance().CancelActivity();
            ((Button)PageManager.GetInstance().Compat_GetTopPage().Controls.Find("btnBackupNow", false).Single()).PerformClick();
        }

        [Fact]
        public void ExpressPlainBackupAddsMyDocumentsAndStartsTheFirstBackup()
        {
            NoSetYet(0x4000 | 0x01);
            RunChild(nameof(ChoosePlainInExpress), "");
            Assert.Equal(1, Registry.LocalMachine.OpenSubKey(ProductKey).GetValue("SetCount"));
            Assert.Equal(Home + "/*.*", ((string)SetValue(@"Set 1\Item 1", "PathName")).Replace('\\', '/'));
            Assert.Equal("C:/", ((string)SetValue(@"Set 1\Item 1", "BackupPath")).Replace('\\', '/'));
            Assert.Equal("YES", SetValue("Set 1", "BackgroundBackup"));
        }

        public static void ChoosePlainInExpress()
        {
            WithControlCenter(window =>
            {
                Field<Button>(ToEncryptionPrompt(window), "btnNext").PerformClick();
                StopAtTheEstimate();
            });
        }

        /// <summary>
        /// Encryption chosen: in express the set already holds My Documents under the express name, else it
        /// is empty under the system set's name; either way the item editor follows in the encrypted set's context.
        /// </summary>
        [Theory]
        [InlineData(0x4001, 1, "CCBW0029")]
        [InlineData(0x4000, 0, "CCBW0006")]
        public void EncryptedChoiceLeadsToTheItemEditor(int appLevel, int items, string name)
        {
            NoSetYet(appLevel);
            RunChild(nameof(ChooseEncrypted), items + " " + name);
        }

        public static void ChooseEncrypted()
        {
            string[] args = Environment.GetCommandLineArgs();
            WithControlCenter(window =>
            {
                WizardPage prompt = ToEncryptionPrompt(window);
                Field<RadioButton>(prompt, "radioYesEncryption").Checked = true;
                Field<Button>(prompt, "btnNext").PerformClick();
                Pump(500);
                Assert.Equal("EncryptionItemEditor", TopPage());
                SetContext context = SetContext.GetCurrentAs();
                Assert.Equal(SetContext.InstallConfigEnum.kAddingEncrypted, context.InstallConfig);
                Assert.Equal(1, context.BackupSetData.Encryption);
                Assert.Equal(int.Parse(args[args.Length - 2]), context.BackupSetData.BackupItemCount);
                Assert.Equal(ResourceLoader.GetInstance().LoadString(args[args.Length - 1]), context.BackupSetData.Name);
            });
        }

        /// <summary>
        /// The encrypted installation, backing up to a device of its own: two folders added through Add
        /// get the device's drive, the passphrase twice (a mismatch is refused) and three answers; the set
        /// and the user's key are saved, and the set's backup then writes enciphered copies onto the device
        /// that the engine deciphers with that key.
        /// </summary>
        [Fact]
        public void EncryptedInstallationSavesTheSetAndKeyAndBBBackupEnciphers()
        {
            NoSetYet(0x4000 | 0x8000 | 0x04);
            foreach (string folder in new[] { "Letters", "Accounts" })
            {
                Directory.CreateDirectory(Path.Combine(Home, folder));
                File.WriteAllText(Path.Combine(Home, folder, folder + ".txt"), "The " + folder + " in plain words");
            }
            string mount = MountDevice(out string loop);
            try
            {
                RunChild(nameof(SetUpTheEncryptedBackup), loop);

                Assert.Equal("YES", SetValue("Set 1", "Encryption"));
                Assert.Equal(2, SetValue("Set 1", "ItemCount"));
                Assert.NotNull(SetValue("Security", "c22"));
                Assert.NotNull(SetValue("Security", "c23"));

                // When its time comes the launcher marks the set due (the first backup was stopped).
                using (RegistryKey set = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Set 1", true))
                    set.SetValue("Scheduled", "YES");
                RunChild(nameof(DecipherTheCopies), mount);
            }
            finally
            {
                Run("umount", mount);
            }
        }

        /// <summary>Goes down in the item browser from this machine's root to a folder.</summary>
        internal static void BrowseTo(BackupItemBrowser browser, string folder)
        {
            ListView list = Field<ListView>(browser, "listView");
            foreach (string name in new[] { "(/)" }.Concat(folder.Split('/').Skip(1)))
            {
                list.Items.Cast<ListViewItem>().Single(i => i.Text.Trim() == name).Selected = true;
                typeof(BackupItemBrowser).GetMethod("listView_DoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(browser, new object[] { list, EventArgs.Empty });
            }
        }

        public static void SetUpTheEncryptedBackup()
        {
            string[] args = Environment.GetCommandLineArgs();
            WithControlCenter(window =>
            {
                WizardPage prompt = ToEncryptionPrompt(window, args[args.Length - 1]);
                Field<RadioButton>(prompt, "radioYesEncryption").Checked = true;
                Field<Button>(prompt, "btnNext").PerformClick();
                Pump(500);
                WizardPage editor = Page("EncryptionItemEditor");
                // Add: both folders chosen in the item browser; each gets the backup device's drive.
                WhenShows<BackupItemBrowser>(browser => true, browser =>
                {
                    BrowseTo(browser, Home);
                    foreach (ListViewItem item in Field<ListView>(browser, "listView").Items)
                        item.Selected = item.Text.Trim() == "Letters" || item.Text.Trim() == "Accounts";
                    Field<Button>(browser, "btnLeft").PerformClick();
                });
                Field<Button>(editor, "btnAdd").PerformClick();
                CBackupSet set = SetContext.GetCurrentAs().BackupSetData;
                string drive = CMainClass.GetInstance().pCurrentDevice.szDriveLetters + ":\\";
                Assert.Equal(new[] { drive, drive }, Enumerable.Range(0, set.BackupItemCount).Select(set.get_BackupPath));
                Assert.Equal(2, Field<ListView>(editor, "lvEncryptItems").Items.Count);

                string refusal = null;
                WhenShows<EncryptionSettingsDialog>(dialog => true, dialog =>
                {
                    Field<TextBox>(dialog, "txtPhraseEnter").Text = "a passphrase of mine";
                    Field<TextBox>(dialog, "txtPhraseConfirm").Text = "a passphrase of yours";
                    WhenShows<Form>(box => box.Modal && !(box is EncryptionSettingsDialog), box =>
                    {
                        refusal = Field<string>(box, "msgbox_text");
                        // Mono leaves the box undisposed and owned by the dialog: its finalizer would lay out the disposed dialog.
                        box.Owner = null;
                        box.Close();
                    });
                    Field<Button>(dialog, "btnOK").PerformClick();
                    Assert.True(dialog.Visible);
                    Assert.Equal("", Field<TextBox>(dialog, "txtPhraseConfirm").Text);
                    Field<TextBox>(dialog, "txtPhraseConfirm").Text = "a passphrase of mine";
                    for (int i = 1; i <= 3; i++)
                    {
                        Field<ComboBox>(dialog, "comboQuestion" + i).SelectedIndex = 0;
                        Field<TextBox>(dialog, "txtAnswer" + i).Text = "answer " + i;
                    }
                    Field<Button>(dialog, "btnOK").PerformClick();
                });
                Field<Button>(editor, "btnNext").PerformClick();
                Assert.Equal(ResourceLoader.GetInstance().LoadString("ENCR0052"), refusal);
                StopAtTheEstimate();
            });
        }

        /// <summary>
        /// The set's backup as BBBackup runs it writes enciphered copies; the engine's UNCOMPRESS with the
        /// saved key gives the originals back.
        /// </summary>
        public static unsafe void DecipherTheCopies()
        {
            string[] args = Environment.GetCommandLineArgs();
            Assert.Equal(2u, BackupRunTests.RunBackup().bpProgress.nCurrentFiles);
            CMainClass main = CMainClass.GetInstance();
            CBBEngine engine = new CBBEngine(main.nMajor, main.nLangID, main.bUserAdmin);
            byte[] key = ProtectedData.Unprotect(main.pEncryptionUser.Key, null, DataProtectionScope.CurrentUser);
            foreach (string folder in new[] { "Letters", "Accounts" })
            {
                string original = Path.Combine(Home, folder, folder + ".txt");
                byte[] packed = File.ReadAllBytes(args[args.Length - 1] + original + "._@BE");
                Assert.DoesNotContain("plain words", System.Text.Encoding.ASCII.GetString(packed));
                byte[] unpacked = new byte[4096];
                int size;
                fixed (byte* input = packed, output = unpacked, pKey = key)
                    Assert.Equal(0, engine.Uncompress(input, packed.Length, output, unpacked.Length, &size, 0, true, pKey));
                Assert.Equal(File.ReadAllBytes(original), unpacked.Take(size).ToArray());
            }
        }
        /// <summary>
        /// The set's wizard from the item editor for an encrypted background set outside the installation:
        /// when, options, the passphrase (too short: Next stays disabled), its questions, both custodians
        /// (an answer missing: Next stays disabled), then the completion saves the set and the keys.
        /// </summary>
        [Fact]
        public void SetsWizardTakesScheduleOptionsPassphraseAndCustodiansThenSaves()
        {
            SetProductValue("AppLevel", 0x8004);
            RunChild(nameof(WalkTheEncryptedSetsWizard), "");
            Assert.Equal(2, Registry.LocalMachine.OpenSubKey(ProductKey).GetValue("SetCount"));
            Assert.Equal("YES", SetValue("Set 2", "Encryption"));
            Assert.Equal("YES", SetValue("Set 2", "Verify"));
            Assert.Equal("YES", SetValue("Set 2", "BackgroundBackup"));
            foreach (string value in new[] { "c22", "c23", "c24", "c25" })
                Assert.NotNull(SetValue("Security", value));
        }

        /// <summary>The item editor lists the items sorted; Remove takes out the row selected, not the set's item at its place.</summary>
        [Fact]
        public void ItemEditorRemovesTheSelectedItem() => RunChild(nameof(RemoveTheFirstRow), "");

        public static void RemoveTheFirstRow()
        {
            WithControlCenter(window =>
            {
                SetContext context = new SetContext(SetContext.ActivityEnum.kCreating, SetContext.SkillLevelEnum.kExpert);
                CBackupSet set = context.BackupSetData;
                set.AddBackupItem(Home + "\\Letters\\*.*", "D:\\");
                set.AddBackupItem(Home + "\\Accounts\\*.*", "D:\\");
                PageManager.GetInstance().LaunchWizard("EncryptionItemEditor", context);
                Pump(500);
                Assert.EndsWith("Accounts\\*.*", Field<ListView>(Page("EncryptionItemEditor"), "lvEncryptItems").SelectedItems[0].Text);
                Field<Button>(Page("EncryptionItemEditor"), "btnRemove").PerformClick();
                Assert.Equal(new[] { Home + "\\Letters\\*.*" }, Enumerable.Range(0, set.BackupItemCount).Select(set.get_SourcePath));
            });
        }

        /// <summary>The set editor's encrypted choice opens the encryption settings dialog, whose OK makes and saves the user's key.</summary>
        [Fact]
        public void SetEditorsEncryptionChoiceSavesTheKey()
        {
            SetProductValue("AppLevel", 0x8004);
            HomeFile("Documents/a.txt", "a");
            Directory.CreateDirectory(Path.Combine(Home, "Backups"));
            RunChild(nameof(AddAnEncryptedSet), "");
            Assert.Equal("YES", SetValue("Set 2", "Encryption"));
            Assert.NotNull(SetValue("Security", "c22"));
            Assert.NotNull(SetValue("Security", "c23"));
        }

        public static void AddAnEncryptedSet()
        {
            WithControlCenter(window =>
            {
                WhenEditorReady((editor, source, dest) =>
                {
                    source.Nodes[0].Checked = false;
                    Node(source, Home + "/Documents").Checked = true;
                    Node(dest, Home + "/Backups").Checked = true;
                    Field<Button>(editor, "btnOK").PerformClick();
                    Pump(1000);
                    Field<RadioButton>(editor, "radioEnc").Checked = true;
                    WhenShows<EncryptionSettingsDialog>(dialog => true, dialog =>
                    {
                        Field<TextBox>(dialog, "txtPhraseEnter").Text = "a passphrase of mine";
                        Field<TextBox>(dialog, "txtPhraseConfirm").Text = "a passphrase of mine";
                        for (int i = 1; i <= 3; i++)
                            Field<TextBox>(dialog, "txtAnswer" + i).Text = "answer " + i;
                        Field<Button>(dialog, "btnOK").PerformClick();
                    });
                    Field<Button>(editor, "btnOK").PerformClick();
                });
                Click(window, AddSet);
                Assert.Equal("SetsEditor", TopPage());
            });
        }

        static void Next(string page)
        {
            Assert.Equal(page, TopPage());
            Button next = Field<Button>(Page(page), "btnNext");
            Assert.True(next.Enabled, page);
            next.PerformClick();
            Pump(300);
        }

        static void Answer(string page, int filled)
        {
            for (int i = 1; i <= 3; i++)
            {
                Field<ComboBox>(Page(page), "comboQuestion" + i).SelectedIndex = i - 1;
                Field<TextBox>(Page(page), "txtAnswer" + i).Text = i <= filled ? "answer " + i : "";
            }
        }

        public static void WalkTheEncryptedSetsWizard()
        {
            WithControlCenter(window =>
            {
                SetContext context = new SetContext(SetContext.ActivityEnum.kCreating, SetContext.SkillLevelEnum.kExpert);
                CBackupSet set = context.BackupSetData;
                set.Compressed = set.Encryption = 1;
                set.Background = true;
                set.AddBackupItem(Home + "\\*.*", Path.Combine(Scratch, "Vault") + "\\");
                PageManager.GetInstance().LaunchWizard("EncryptionItemEditor", context);
                Pump(500);
                Next("EncryptionItemEditor");
                Next("SchedulingPrompt");
                Field<CheckBox>(Page("BackupSetOptions"), "chkVerify").Checked = true;
                Next("BackupSetOptions");
                TextBox phrase = Field<TextBox>(Page("EncryptionSettings1"), "txtPhraseEnter");
                phrase.Text = "too short";
                Assert.False(Field<Button>(Page("EncryptionSettings1"), "btnNext").Enabled);
                phrase.Text = "a passphrase of sixteen or more";
                Next("EncryptionSettings1");
                Answer("EncryptionSettings2", 3);
                Next("EncryptionSettings2");
                Field<RadioButton>(Page("CustodianPrompt"), "radioYes").Checked = true;
                Next("CustodianPrompt");
                Field<TextBox>(Page("CustodianPhrase1"), "txtPhraseEnter").Text = "the first custodian's phrase";
                Next("CustodianPhrase1");
                Answer("CustodianQuestions1", 2);
                Assert.False(Field<Button>(Page("CustodianQuestions1"), "btnNext").Enabled);
                Answer("CustodianQuestions1", 3);
                Next("CustodianQuestions1");
                Field<TextBox>(Page("CustodianPhrase2"), "txtPhraseEnter").Text = "the second custodian's phrase";
                Next("CustodianPhrase2");
                Answer("CustodianQuestions2", 3);
                Next("CustodianQuestions2");
                Assert.Equal("SetsWizardCompletion", TopPage());
                Field<Button>(Page("SetsWizardCompletion"), "btnDone").PerformClick();
                Pump(300);
                Assert.Equal("SetsEditor", TopPage());
            });
        }
    }
}
