using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using BBControlCenter;
using BBPages;
using CyvaTix;
using GalmeNia;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// The control center as a user starts it: Main's window over the installed state, its regions
    /// clicked and hovered through the region tracker, its command-line switches, and the page
    /// stack that the wizards run on. Each start runs in a process of its own.
    /// </summary>
    public partial class ControlCenterTests : ScratchTest
    {
        const string Skin = "BounceBack.BBControlCenter.";

        // Where the skin draws each region (client coordinates of the 640x480 window).
        static readonly Point Backup = new Point(95, 160), Restore = new Point(95, 214), AddSet = new Point(95, 268),
            EditSet = new Point(95, 322), Options = new Point(95, 376), About = new Point(109, 438),
            Minimize = new Point(594, 18), Close = new Point(620, 18), Nowhere = new Point(300, 20),
            Help = new Point(38, 438), Register = new Point(73, 438), Lock = new Point(144, 438);

        public ControlCenterTests()
        {
            Install();
        }

        /// <summary>Runs a step method in a child whose command line carries the switches, as a user starts the program.</summary>
        void RunChild(string method, string switches)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.exe");
            int exitCode = RunProgram(exe, GetType().FullName + "." + method + " " + switches, out string errors);
            Assert.True(exitCode == 0, errors);
        }

        static void SetProductValue(string name, object value)
        {
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey, true))
                product.SetValue(name, value);
        }

        /// <summary>
        /// Starts the control center as Main does; once its window is up the steps run, then the
        /// window closes (unless a step left that to the window's own Close region). What a step
        /// or an event handler throws fails the child; a child that hangs ends itself.
        /// </summary>
        static Form1 WithControlCenter(Action<Form1> steps, bool close = true)
        {
            ExceptionDispatchInfo failure = null;
            Form1 window = null;
            new Thread(() => { Thread.Sleep(90000); Console.Error.WriteLine("the control center hung"); Environment.Exit(3); }) { IsBackground = true }.Start();
            Application.ThreadException += (sender, e) => failure = failure ?? ExceptionDispatchInfo.Capture(e.Exception);
            System.Windows.Forms.Timer start = new System.Windows.Forms.Timer { Interval = 200 };
            start.Tick += (sender, e) =>
            {
                start.Stop();
                window = (Form1)RuntimeEnvironment.MainForm;
                try
                {
                    steps(window);
                }
                catch (Exception x)
                {
                    failure = failure ?? ExceptionDispatchInfo.Capture(x);
                }
                if (close || failure != null)
                {
                    // (A window that the steps' wizard closed is gone already.)
                    if (!window.IsDisposed)
                    {
                        UntilFadedIn(window);
                        window.Close();
                    }
                    // A dialog shown from a step's nested loop leaves Mono's loop waiting; this ends it.
                    Application.Exit();
                    // So does a backup that the entry point started, whose loop the steps ran in.
                    // (At once: Environment.Exit would abort the loop's thread wherever it is and fail the child.)
                    new Thread(() => { Thread.Sleep(5000); _exit(failure == null ? 0 : 4); }) { IsBackground = true }.Start();
                }
            };
            start.Start();
            typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
            failure?.Throw();
            return window;
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern void _exit(int status);

        static void Pump(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            while (watch.ElapsedMilliseconds < milliseconds);
        }

        /// <summary>
        /// The mouse as the window gets it: the pointer put there (so that the display's own
        /// events agree) and the form's own handlers, which pass it to its region tracker.
        /// </summary>
        static void Mouse(Form1 window, string handler, Point at, MouseButtons button)
        {
            Cursor.Position = window.PointToScreen(at);
            typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(window, new object[] { new MouseEventArgs(button, 1, at.X, at.Y, 0) });
        }

        static void Hover(Form1 window, Point at)
        {
            Mouse(window, "OnMouseMove", at, MouseButtons.None);
            Pump(ColorRegionTracker.kHoverInterval + 300);
        }

        /// <summary>A click on a region; its handler runs as the window's loop gets to it (here, or once the step is done).</summary>
        static void Click(Form1 window, Point at, bool wait = true)
        {
            Mouse(window, "OnMouseMove", at, MouseButtons.None);
            Mouse(window, "OnMouseDown", at, MouseButtons.Left);
            Mouse(window, "OnMouseUp", at, MouseButtons.Left);
            if (wait)
                Pump(200);
        }

        /// <summary>Closes the dialogs that a step opens once they have shown, after reading them.</summary>
        static void WhenDialogShows(Action<Form> read)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 1500 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    timer.Stop();
                    try
                    {
                        read(dialog);
                    }
                    finally
                    {
                        UntilFadedIn(dialog);
                        dialog.Close();
                    }
                }
            };
            timer.Start();
        }

        /// <summary>Waits (up to 3 s) until a form has faded in: a fade-out begun before that never ends.</summary>
        static void UntilFadedIn(Form form)
        {
            for (int waited = 0; waited < 3000 && form.Opacity < 1; waited += 100)
                Pump(100);
        }

        static string TopPage()
        {
            return PageManager.GetInstance().Compat_GetTopPage()?.GetName();
        }

        static Color Pixel(Image image, int x, int y)
        {
            return Color.FromArgb(((Bitmap)image).GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void MainWindowOpensOnTheSkinAndShowsTheTipOfTheButtonUnderTheMouse()
        {
            // Lock, and its tip, show with AppLevel 0x1000.
            SetProductValue("AppLevel", 0x04 | 0x1000);
            RunChild(nameof(OpenAndHover), "");
        }

        public static void OpenAndHover()
        {
            WithControlCenter(window =>
            {
                ResourceLoader loader = ResourceLoader.GetInstance();
                Assert.Equal("BounceBack", window.Text);
                Assert.True(window.Visible);
                Assert.Equal(new Size(640, 480), window.Size);
                Assert.Equal(Pixel(loader.LoadBitmap(Skin + "Form.Main.Background"), 20, 130), Pixel(window.BackgroundImage, 20, 130));
                Assert.Equal(0, WizardApp.GetApp().GetIntProperty("WizardEntryPoint"));
                Assert.Equal("SetsEditor", TopPage());
                Assert.Contains(PageManager.GetInstance().Compat_GetTopPage(), window.Controls.Cast<Control>());

                // Once the window has settled where it shows: the display's own motion events then agree with the hovers.
                Pump(1000);
                Hover(window, Backup);
                Assert.Equal("BackupTip", TopPage());
                Hover(window, Nowhere);
                Assert.Equal("SetsEditor", TopPage());
                foreach (var (region, tip) in new[] { (Restore, "RestoreTip"), (AddSet, "AddSetTip"), (EditSet, "SettingsTip"),
                                                      (Options, "OptionsTip"), (About, "InfoTip"), (Help, "HelpTip"),
                                                      (Register, "RegisterTip"), (Lock, "SecurityTip") })
                {
                    Hover(window, region);
                    Assert.Equal(tip, TopPage());
                    Assert.NotEmpty(PageManager.GetInstance().Compat_GetTopPage().Controls.Find("lblFlyoverText", false).Single().Text);
                }
            });
        }

        [Fact]
        public void AboutShowsTheVersionAndTheOwnerAndOkClosesIt() => RunChild(nameof(OpenAbout), "");

        public static void OpenAbout()
        {
            WithControlCenter(window =>
            {
                string version = null, owner = null;
                WhenDialogShows(dialog =>
                {
                    Assert.IsType<MelroTix.About>(dialog);
                    version = dialog.Controls.Find("lblVersion", true).Single().Text;
                    owner = dialog.Controls.Find("lblLicenseName", true).Single().Text;
                    ((IButtonControl)dialog.Controls.Find("btnOK", true).Single()).PerformClick();
                });
                Click(window, About);
                Assert.Equal("4.0", version);
                Assert.Equal(Environment.UserName, owner);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is MelroTix.About);
            });
        }

        [Fact]
        public void MinimizeAndCloseActOnTheWindow() => RunChild(nameof(MinimizeThenClose), "");

        public static void MinimizeThenClose()
        {
            Form1 closed = WithControlCenter(window =>
            {
                // Under Xvfb no window manager iconifies the window, so the state reads back as
                // Normal: what the window was asked to be is Mono's window_state when it resizes.
                FieldInfo state = typeof(Form).GetField("window_state", BindingFlags.NonPublic | BindingFlags.Instance);
                bool minimized = false;
                window.Resize += (sender, e) => minimized |= (FormWindowState)state.GetValue(window) == FormWindowState.Minimized;
                Click(window, Minimize);
                Assert.True(minimized);
                Click(window, Close, false);
            }, false);
            Assert.True(closed.IsDisposed);
        }

        /// <summary>
        /// Blank buttons (a language other than English) carry their captions in labels over the
        /// .Blank regions; the buttonless editions (AppLevel bits 2, 32, 64) have no main buttons,
        /// and the transfer edition has its own background.
        /// </summary>
        [Theory]
        [InlineData(1031, 0x04, "Form.Main.Background", true, true)]
        [InlineData(1033, 0x24, "Form.Main.Background.Buttonless", false, false)]
        [InlineData(1033, 0x06, "Form.Main.Background.Transfer", false, false)]
        public void LanguageAndEditionChooseTheButtonsAndTheBackground(int langID, int appLevel, string background, bool blank, bool buttons)
        {
            SetProductValue("LangID", langID);
            SetProductValue("AppLevel", appLevel);
            RunChild(nameof(ShowTheEditionsWindow), background + " " + blank + " " + buttons);
        }

        public static void ShowTheEditionsWindow()
        {
            string[] args = Environment.GetCommandLineArgs();
            string background = args[args.Length - 3];
            bool blank = bool.Parse(args[args.Length - 2]), buttons = bool.Parse(args[args.Length - 1]);
            WithControlCenter(window =>
            {
                ResourceLoader loader = ResourceLoader.GetInstance();
                Assert.Equal(Pixel(loader.LoadBitmap(Skin + background), 20, 130), Pixel(window.BackgroundImage, 20, 130));
                Control caption = window.Controls.Find("lblBackup", false).SingleOrDefault();
                Assert.Equal(blank, caption != null);
                if (blank)
                    Assert.Equal(loader.LoadString("MISC0034"), caption.Text);

                Click(window, Restore);
                Assert.Equal(buttons ? 2 : -1, PageManager.GetCurrentWizardID());
            });
        }

        /// <summary>
        /// Each main button launches its wizard: the wizard's context becomes the current one and
        /// its first page shows where BBPages has it.
        /// </summary>
        [Fact]
        public void EachMainButtonLaunchesItsWizard()
        {
            // With the compare list on, the backup wizard shows its first page rather than skipping it.
            using (RegistryKey settings = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Settings", true))
                settings.SetValue("RestoreFiles", "YES");
            RunChild(nameof(ClickTheMainButtons), "");
        }

        public static void ClickTheMainButtons()
        {
            WithControlCenter(window =>
            {
                WhenDialogShows(dialog => { });
                foreach (var (region, id, page) in new[] { (Restore, 2, "RestorePage"), (EditSet, 4, "HomePage"), (Options, 5, "OptionsPage1"),
                                                           (AddSet, 3, "MessagePage"), (Backup, 1, "BackupLaunch") })
                {
                    Click(window, region);
                    Assert.Equal(id, PageManager.GetCurrentWizardID());
                    if (typeof(SetsEditor).Assembly.GetType("BBPages." + page) != null)
                        Assert.Equal(page, TopPage());
                }
            });
        }
    
        /// <summary>
        /// Backup with one set: the launch page is skipped and the set is sized; the first time the
        /// estimate shows, and a backup cancelled there copies nothing and ends as cancelled. The
        /// next Backup goes straight to the copy, on the progress page, and ends on SetsEditor.
        /// </summary>
        [Fact]
        public void TheBackupButtonBacksUpTheSet()
        {
            string profile = Environment.GetEnvironmentVariable("HOME");
            File.WriteAllText(Path.Combine(profile, "Documents", "a.txt"), "hello");
            RunChild(nameof(BackUpFromTheBackupButton), "");
            string copy = Directory.GetFiles(Path.Combine(profile, "BounceBack Backups"), "a.txt", SearchOption.AllDirectories).Single();
            Assert.Equal("hello", File.ReadAllText(copy));
        }

        public static void BackUpFromTheBackupButton()
        {
            string backups = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "BounceBack Backups");
            WithControlCenter(window =>
            {
                Click(window, Backup);
                Assert.Equal("BackupEstimate", TopPage());
                BackupManager.GetInstance().CancelActivity();
                WizardPage estimate = PageManager.GetInstance().Compat_GetTopPage();
                ((Button)estimate.Controls.Find("btnBackupNow", false).Single()).PerformClick();
                Assert.Equal("SetsEditor", TopPage());
                Assert.Equal("Cancel", CRegistryAccess.GetInstance().GetAppValue("", "Status", false));
                Assert.Empty(Directory.GetFiles(backups, "a.txt", SearchOption.AllDirectories));

                Click(window, Backup);
                Assert.Equal("SetsEditor", TopPage());
                Assert.Equal(-1, PageManager.GetCurrentWizardID());
                Assert.Equal("Success", CRegistryAccess.GetInstance().GetAppValue("", "Status", false));
                // The progress page followed the copy to its end (ProgressComplete).
                WizardPage progress = PageManager.GetInstance().GetPageNamed("ProgressDisplay");
                Assert.Equal(1, ((ProgressBar)progress.Controls.Find("pbNonDetailProgress", false).Single()).Maximum);
            });
        }

        /// <summary>
        /// The switches choose the entry point in a fixed order (ParseCommandLine), and the window
        /// starts there (LaunchEntryPoint): the wizard whose context is current and the page shown.
        /// A page that BBPages does not have yet is not shown ("?": nor is its wizard started);
        /// "any" is not looked at.
        /// </summary>
        [Theory]
        [InlineData("", 0, "none", "SetsEditor")]
        [InlineData("/BackupWiz", 1, "BackupContext", "any")]
        [InlineData("/ExcludeFilter /BackupWiz", 8, "any", "any")]
        [InlineData("/SecurityWiz", 4, "SecurityContext", "SecurityDeviceList")]
        [InlineData("/USB-Reinstall", 2, "TransferContext", "DeviceList")]
        [InlineData("/SecurityWiz /USB-Reinstall", 2, "TransferContext", "DeviceList")]
        [InlineData("/SettingsWiz", 3, "InstallationContext?", "RegisterPage")]
        [InlineData("/SettingsWizNoReg", 3, "InstallationContext", "DeviceList")]
        [InlineData("/RestartTransfer", 3, "InstallationContext?", "RegisterPage")]
        [InlineData("/RescueTransfer", 3, "InstallationContext?", "RegisterPage")]
        public void SwitchesChooseWhereTheWindowStarts(string switches, int entryPoint, string context, string page)
        {
            RunChild(nameof(StartWithSwitches), switches + " -- " + entryPoint + " " + context + " " + page);
        }

        public static void StartWithSwitches()
        {
            string[] args = Environment.GetCommandLineArgs();
            int entryPoint = int.Parse(args[args.Length - 3]);
            string context = args[args.Length - 2], page = args[args.Length - 1];
            if (page != "any" && typeof(SetsEditor).Assembly.GetType("BBPages." + page) == null)
            {
                page = "SetsEditor";
                if (context.EndsWith("?"))
                    context = "none";
            }
            context = context.TrimEnd('?');
            WithControlCenter(window =>
            {
                Pump(500);
                Assert.Equal(entryPoint, WizardApp.GetApp().GetIntProperty("WizardEntryPoint"));
                if (context != "any")
                    Assert.Equal(context, PageManager.GetInstance().GetCurrentContext()?.GetType().Name ?? "none");
                if (page != "any")
                    Assert.Equal(page, TopPage());
            });
        }

        /// <summary>/SettingsWiz gives no entry point once the backup time was asked for.</summary>
        [Fact]
        public void SettingsSwitchIsSpentOnceTheBackupTimeWasAsked()
        {
            SetProductValue("BackupTimePrompted", "YES");
            RunChild(nameof(StartWithSwitches), "/SettingsWiz -- 0 none SetsEditor");
        }

        /// <summary>A setup that was cancelled (Status Cancel) has /RestartTransfer start the backup rather than the setup.</summary>
        [Fact]
        public void RestartingACancelledSetupStartsTheBackup()
        {
            SetProductValue("Status", "Cancel");
            RunChild(nameof(StartWithSwitches), "/RestartTransfer -- 5 any any");
        }

        /// <summary>A wizard's context as PageManager calls it.</summary>
        class CountingContext : WizardContext
        {
            public int ID, Canceled, Released;
            public override int GetWizardID() => ID;
            public override void OnWizardCanceled() => Canceled++;
            public override void ReleaseResources() => Released++;
        }

        /// <summary>
        /// The page stack the wizards run on: pushing and popping, a wizard's marked first page
        /// and its context (with the change reported, except for wizard 3), rewinding to a page or
        /// to the mark, cancelling, and transient pages and tips over the stack.
        /// </summary>
        [Fact]
        public void PageManagerKeepsThePagesAndContextsOfTheWizards() => RunChild(nameof(WalkThePageStack), "");

        public static void WalkThePageStack()
        {
            WithControlCenter(window =>
            {
                PageManager pages = PageManager.GetInstance();
                var changes = new System.Collections.Generic.List<(int, int)>();
                pages.ContextChangedEventDelegates += (oldID, newID) => changes.Add((oldID, newID));
                WizardPage home = pages.GetPageNamed("SetsEditor");
                Assert.Same(home, pages.Compat_GetTopPage());
                Assert.Null(pages.GetPageNamed("NoSuchPage"));

                pages.PushPage("SettingsTip");
                Assert.Equal("SettingsTip", TopPage());
                Assert.True(pages.GetPageNamed("SettingsTip").Visible);
                Assert.False(home.Visible);
                pages.PopPage();
                Assert.Same(home, pages.Compat_GetTopPage());
                Assert.True(home.Visible);

                var options = new CountingContext { ID = 5 };
                pages.LaunchWizard("OptionsTip", options);
                pages.PushPage("SecurityTip");
                Assert.Equal(5, PageManager.GetCurrentWizardID());
                Assert.Same(options, pages.GetCurrentContext());
                Assert.Equal(new[] { (-1, 5) }, changes);
                pages.RewindStack("SetsEditor");
                Assert.Same(home, pages.Compat_GetTopPage());
                Assert.Equal(-1, PageManager.GetCurrentWizardID());
                Assert.Equal(1, options.Released);
                Assert.Equal((5, -1), changes.Last());

                var addSet = new CountingContext { ID = 3 };
                pages.LaunchWizard("RegisterTip", addSet);
                Assert.Equal(2, changes.Count);
                pages.PushPage("SettingsTip");
                pages.PopPage();
                Assert.Equal(2, changes.Count);
                pages.PopPage();
                Assert.Equal((3, -1), changes.Last());
                Assert.Same(home, pages.Compat_GetTopPage());

                var cancelled = new CountingContext { ID = 4 };
                pages.LaunchWizard("SettingsTip", cancelled);
                pages.PushPage("OptionsTip");
                pages.PushPage("SecurityTip");
                pages.CancelCurrentWizard(false);
                Assert.Equal(1, cancelled.Canceled);
                Assert.Equal(1, cancelled.Released);
                Assert.Same(home, pages.Compat_GetTopPage());
                Assert.Null(pages.GetCurrentContext());

                pages.ShowTransientPage("MessagePage");
                Assert.Equal("MessagePage", TopPage());
                pages.ShowTip("BackupTip");
                Assert.Equal("MessagePage", TopPage());
                pages.HideTip();
                Assert.Equal("MessagePage", TopPage());
                pages.PushPage("OptionsTip");
                Assert.Equal("OptionsTip", TopPage());
                pages.PopPage();

                pages.ShowTip("BackupTip");
                Assert.Equal("BackupTip", TopPage());
                pages.ShowTip("SettingsTip");
                Assert.Equal("SettingsTip", TopPage());
                pages.HideTip();
                Assert.Same(home, pages.Compat_GetTopPage());
                Assert.True(home.Visible);
                Assert.False(pages.GetPageNamed("SettingsTip").Visible);
            });
        }
    }
}
