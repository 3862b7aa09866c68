using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BBPages;
using CyvaTix;
using GalmeNia;
using MelroTix;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// BBPages as the control center shows them: each page built by PageManager from its name, in the
    /// main form that RuntimeEnvironment holds, with its skinned background and texts; and the rules
    /// of the wizard contexts that the main window's buttons start. Each runs in a process of its own
    /// (RunChild) on the installed state, under Xvfb.
    /// </summary>
    public class BBPagesTests : ScratchTest
    {
        public BBPagesTests()
        {
            Install();
        }

        /// <summary>The main window's part as a wizard host: it counts the notices and shows messages as Form1 does.</summary>
        class Host : Form, IWizardHost
        {
            public int backupCompleteNotices;
            public void HandleError(stRegError reError) => throw new Exception(reError.ToString());
            public void SetTaskBarTitle(string sz) { }
            public void NotifyBackupStarted() { }
            public void NotifyBackupRunning() { }
            public void NotifyBackupComplete() => backupCompleteNotices++;
            public void SimulateRegionRollover(string regionName, bool highlight) { }
            public void ShowMessage(string message, bool cancel, uint delay, int whichWizard) => MessagePage.ShowMessage(message, cancel, delay, whichWizard);
            public void ShowMessage(string message, bool cancel, uint delay) => MessagePage.ShowMessage(message, cancel, delay);
            public void ShowMessage(string message, int whichWizard) => MessagePage.ShowMessage(message, whichWizard);
            public void ShowMessage(string message) => MessagePage.ShowMessage(message);
        }

        /// <summary>Starts as BBControlCenter's Main does: the wizard application over BBPages, the main form, the host.</summary>
        static Host StartControlCenter()
        {
            // An error in an event handler ends the child at once (no error dialog to wait on).
            Application.ThreadException += (sender, e) => { Console.Error.WriteLine(e.Exception); Environment.Exit(1); };
            WizardApp app = new WizardApp("BBPages", null, null, "");
            Host host = new Host { Size = new Size(640, 480) };
            RuntimeEnvironment.Initialize(host, null, "BounceBack", "TALDAREN", "Skins", "BounceBack", "BBControlCenter");
            app.SetHost(host);
            app.SetPanelOrigin(new Point(176, 44));
            host.Show();
            return host;
        }

        static Color BackgroundAt(WizardPage page, int x, int y)
        {
            FieldInfo field = typeof(WizardPage).GetField("m_backgroundImage", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((Bitmap)field.GetValue(page)).GetPixel(x, y);
        }

        static Control Child(Control page, string name) => page.Controls.Cast<Control>().Single(c => c.Name == name);

        static void AssertShown(Host host, WizardPage page, Color body)
        {
            Application.DoEvents();
            Assert.Same(page, PageManager.GetInstance().Compat_GetTopPage());
            Assert.Same(host, page.Parent);
            Assert.True(page.Visible);
            Assert.Equal(new Point(176, 44), page.Location);
            Assert.Equal(new Size(448, 392), page.Size);
            Assert.Equal(body, BackgroundAt(page, 10, 100));
        }

        [Fact]
        public void DefaultPageAndTipsOpenWithTheirBackgroundsAndTexts() => RunChild(nameof(OpenDefaultPageAndTips));

        public static void OpenDefaultPageAndTips()
        {
            Host host = StartControlCenter();
            PageManager pages = PageManager.GetInstance();
            pages.SetDefaultPage("SetsEditor");
            pages.PushPage("SetsEditor");
            WizardPage setsEditor = pages.GetPageNamed("SetsEditor");
            AssertShown(host, setsEditor, Color.FromArgb(222, 230, 244));
            Assert.Equal("Choose a task", Child(setsEditor, "lblPageTitle").Text);
            Assert.Equal(Color.FromArgb(255, 255, 255), Child(setsEditor, "lblPageTitle").ForeColor);
            Assert.Equal(1, host.backupCompleteNotices);

            var tips = new[]
            {
                new { Name = "BackupTip", Program = "Backup", Text = "Back up your backup sets now.", Body = Color.FromArgb(246, 238, 226) },
                new { Name = "SettingsTip", Program = "Edit set", Text = "Change the items, schedule and options of a backup set.", Body = Color.FromArgb(244, 234, 244) },
                new { Name = "OptionsTip", Program = "Options", Text = "Reminders, compare lists, redundant backups, screen size and the registry backup time.", Body = Color.FromArgb(246, 232, 232) },
                new { Name = "SecurityTip", Program = "BounceBack Security", Text = "Lock a backup device with a password.", Body = Color.FromArgb(230, 238, 248) },
                new { Name = "RegisterTip", Program = "Register", Text = "Register your copy to keep using it after the trial.", Body = Color.FromArgb(246, 238, 226) },
            };
            foreach (var tip in tips)
            {
                pages.ShowTip(tip.Name);
                WizardPage page = pages.GetPageNamed(tip.Name);
                AssertShown(host, page, tip.Body);
                Assert.False(setsEditor.Visible);
                Assert.Equal("BounceBack", Child(page, "lblPageTitle").Text);
                Assert.Equal(Color.FromArgb(255, 255, 255), Child(page, "lblPageTitle").ForeColor);
                Assert.Equal(tip.Program, Child(page, "lblProgramTitle").Text);
                Assert.Equal(tip.Text, Child(page, "lblFlyoverText").Text);

                pages.HideTip();
                Assert.Same(setsEditor, pages.Compat_GetTopPage());
                Assert.True(setsEditor.Visible);
                Assert.False(page.Visible);
            }
            Assert.Equal(1 + tips.Length, host.backupCompleteNotices);
        }

        [Fact]
        public void MessagePageTakesTheColoursOfTheWizardItSpeaksFor() => RunChild(nameof(ShowMessages));

        public static void ShowMessages()
        {
            Host host = StartControlCenter();
            PageManager pages = PageManager.GetInstance();
            pages.SetDefaultPage("SetsEditor");
            pages.PushPage("SetsEditor");
            MessagePage page = (MessagePage)pages.GetPageNamed("MessagePage");
            Color pale = Color.FromArgb(236, 239, 246);

            // No wizard: the backup colours; a cancellable message for the settings wizard (ID 4).
            host.ShowMessage("Reading the sets");
            AssertShown(host, page, pale);
            Assert.Equal("Reading the sets", page.lblMessage.Text);
            Assert.Equal(Color.FromArgb(128, 64, 0), page.lblMessage.ForeColor);
            Assert.Equal(Color.FromArgb(128, 64, 0), BackgroundAt(page, 10, 10));
            Assert.False(Child(page, "btnCancel").Visible);
            pages.HideTransientPage();

            host.ShowMessage("Scanning", true, 0, 4);
            Assert.Equal(Color.FromArgb(128, 0, 128), page.lblMessage.ForeColor);
            Assert.Equal(Color.FromArgb(128, 0, 128), BackgroundAt(page, 10, 10));
            Assert.True(Child(page, "btnCancel").Visible);
            Assert.Equal("Cancel", Child(page, "btnCancel").Text);
            pages.HideTransientPage();

            // The add-set wizard (ID 3) opens at the message page: the security colours.
            pages.LaunchWizard(page, new SetContext(SetContext.ActivityEnum.kCreating, SetContext.SkillLevelEnum.kNovice));
            AssertShown(host, page, pale);
            Assert.Equal(Color.FromArgb(0, 64, 128), page.lblMessage.ForeColor);
            Assert.Equal(Color.FromArgb(0, 64, 128), BackgroundAt(page, 10, 10));
            pages.PopPage();
            Assert.Same(pages.GetPageNamed("SetsEditor"), pages.Compat_GetTopPage());

            // The Lock button's device search: the launcher says what it looks for while it lists
            // the devices, "/" as drive C among them, then shows the security wizard's device list.
            DeviceListLauncher launcher = (DeviceListLauncher)pages.GetPageNamed("DeviceListLauncher");
            launcher.PageToLaunch = "SecurityDeviceList";
            pages.LaunchWizard(launcher, new SecurityContext());
            AssertShown(host, pages.GetPageNamed("SecurityDeviceList"), pale);
            Assert.Equal("Looking for backup devices...", launcher.lblMessage.Text);
            Assert.Equal(Color.FromArgb(0, 64, 128), launcher.lblMessage.ForeColor);
            CDeviceList devices = CMainClass.GetInstance().pDevice;
            Assert.Contains(Enumerable.Range(0, devices.nDeviceCount), i => devices[i].szDriveLetters.Contains("C"));
        }

        [Fact]
        public void SetContextChoosesTheSetAndTheWizardFromTheActivity() => RunChild(nameof(ConfigureSetContexts));

        public static void ConfigureSetContexts()
        {
            StartControlCenter();

            // Add set: a new enabled set, My Documents for a novice, a system set for an expert.
            SetContext add = new SetContext(SetContext.ActivityEnum.kCreating, SetContext.SkillLevelEnum.kNovice);
            Assert.Equal(SetContext.BackupTypeEnum.kMyDocuments, add.BackupType);
            Assert.Equal(1, add.BackupSetData.EnableSet);
            Assert.Equal(0, add.BackupSetData.BackupItemCount);
            Assert.Equal(3, add.GetWizardID());
            Assert.Equal("SecurityWizard", add.GetWizardName());
            Assert.Equal(SetContext.BackupTypeEnum.kSystem, new SetContext(SetContext.ActivityEnum.kCreating, SetContext.SkillLevelEnum.kExpert).BackupType);

            // Edit set: the first registered set, with its launch method, exclusions and type.
            SetContext edit = new SetContext();
            edit.ConfigureContext(SetContext.ActivityEnum.kEditing);
            Assert.Same(CMainClass.GetInstance().pBackup[0], edit.BackupSetData);
            Assert.Equal("My Documents", edit.BackupSetData.Name);
            Assert.Equal(SetContext.LaunchMethodEnum.kManual, edit.LaunchMethod);
            Assert.False(edit.WantExclusions);
            Assert.Equal(SetContext.BackupTypeEnum.kLetMeChoose, edit.BackupType);
            Assert.Equal(4, edit.GetWizardID());
            Assert.Equal("SettingsWizard", edit.GetWizardName());

            // Installation: the set named and typed by the configuration and the edition.
            SetContext install = new SetContext(SetContext.ActivityEnum.kInstalling, SetContext.InstallConfigEnum.kNoConfig);
            Assert.Equal("System Backup", install.BackupSetData.Name);
            Assert.Equal(SetContext.BackupTypeEnum.kSystem, install.BackupType);
            install.ConfigureContext(SetContext.ActivityEnum.kInstalling, SetContext.InstallConfigEnum.kDisableDR);
            Assert.Equal("My Documents", install.BackupSetData.Name);
            Assert.Equal(SetContext.BackupTypeEnum.kMyDocuments, install.BackupType);
            install.ConfigureContext(SetContext.ActivityEnum.kInstalling, SetContext.InstallConfigEnum.kAddingEncrypted);
            Assert.Equal(1, install.BackupSetData.Compressed);
            Assert.Equal(1, install.BackupSetData.Encryption);
            Assert.Equal(SetContext.BackupTypeEnum.kLetMeChoose, install.BackupType);
            CMainClass.GetInstance().nAppLevel |= 1;
            install.ConfigureContext(SetContext.ActivityEnum.kInstalling, SetContext.InstallConfigEnum.kNoConfig);
            Assert.Equal("Express Backup", install.BackupSetData.Name);

            // No sets registered: nothing to edit.
            CMainClass.GetInstance().pBackup.Reset();
            edit.ConfigureContext(SetContext.ActivityEnum.kEditing);
            Assert.Null(edit.BackupSetData);
        }

        [Fact]
        public void InstallationAndSecurityContextsReadTheSetupChoices()
        {
            RunChild(nameof(ReadDefaultSetupChoices));
            using (RegistryKey setup = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Settings\Setup", true))
            {
                setup.SetValue("DROption", "YES");
                setup.SetValue("NoSettingsAccess", "YES");
                setup.SetValue("BlockSecurityRemoval", "YES");
            }
            RunChild(nameof(ReadChangedSetupChoices));
            using (RegistryKey setup = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Settings\Setup", true))
                setup.SetValue("DROption", "NO");
            RunChild(nameof(ReadDisabledDisasterRecovery));
        }

        public static void ReadDefaultSetupChoices()
        {
            StartControlCenter();
            InstallationContext install = new InstallationContext();
            Assert.Equal(InstallationContext.ForceDRSettingEnum.kStandardDR, install.GetForceDRSetting());
            Assert.True(install.GetControlCenterAccessAllowed());
            Assert.False(new SecurityContext().m_bBlockSecurityRemove);
        }

        public static void ReadChangedSetupChoices()
        {
            StartControlCenter();
            InstallationContext install = new InstallationContext();
            Assert.Equal(InstallationContext.ForceDRSettingEnum.kForceDR, install.GetForceDRSetting());
            Assert.False(install.GetControlCenterAccessAllowed());
            Assert.True(new SecurityContext().m_bBlockSecurityRemove);
        }

        public static void ReadDisabledDisasterRecovery()
        {
            StartControlCenter();
            Assert.Equal(InstallationContext.ForceDRSettingEnum.kDisableDR, new InstallationContext().GetForceDRSetting());
        }
    }
}
