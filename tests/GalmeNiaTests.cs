using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GalmeNia;
using Microsoft.Win32;
using TALDARENControls;
using Taldaren.WinUI;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// The UI libraries as a program uses them: RuntimeEnvironment set up first, then resources,
    /// registry, skinned regions and buttons, and the progress window. Each runs in a process of its
    /// own (RunChild) on the installed state.
    /// </summary>
    public class GalmeNiaTests : ScratchTest
    {
        const string Skin = "BounceBack.BBControlCenter.";

        public GalmeNiaTests()
        {
            Install();
        }

        static void StartProgram()
        {
            RuntimeEnvironment.Initialize(new Form(), null, "BounceBack", "TALDAREN", "Skins", "BounceBack", "BBControlCenter");
        }

        [Fact]
        public void ResourceLoaderLoadsEachKindOfResource() => RunChild(nameof(LoadEachKind));

        public static void LoadEachKind()
        {
            StartProgram();
            ResourceLoader loader = ResourceLoader.GetInstance();
            Assert.Equal("Do you want to cancel this operation?", loader.LoadString("MISC0058"));
            Assert.Equal("BounceBack", loader.LoadUntranslatedString("BAPP0001"));
            Assert.Equal(new Size(89, 27), loader.LoadStateImage(Skin + "Button.Standard89x27", "Normal").Size);
            Assert.Null(loader.LoadBitmap(Skin + "No.Such.Image"));
            Assert.Equal(Color.FromArgb(200, 210, 230), loader.LoadColor(Skin + "Control.Default.Header.BackColor"));
            Assert.Equal(Color.FromArgb(0, 255, 0), loader.LoadRegionColor(Skin + "Region.Close"));
            Assert.Equal(new Point(610, 8), loader.LoadPoint(Skin + "Region.Close"));
            Assert.Equal(new Size(110, 20), loader.LoadSize(Skin + "Region.Backup.Blank.Text"));
            Assert.False(RuntimeEnvironment.GetInstance().IsHighDPI());

            Region region = ResourceLoader.AlphaBitmapToRegion(loader.LoadBitmap(Skin + "Form.Main.RegionMap"), 255, false);
            Assert.True(region.IsVisible(612, 10));
            Assert.False(region.IsVisible(300, 300));
        }

        [Fact]
        public void LanguageAndScaleFollowTheProductSettings()
        {
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey, true))
            using (RegistryKey settings = product.CreateSubKey("Settings"))
            {
                product.SetValue("LangID", 1031);
                settings.SetValue("ScreenResolution", 2);
            }
            RunChild(nameof(GermanAtOneHundredTwentyFivePercent));
        }

        public static void GermanAtOneHundredTwentyFivePercent()
        {
            StartProgram();
            ResourceLoader loader = ResourceLoader.GetInstance();
            Assert.Equal("Möchten Sie diesen Vorgang abbrechen?", loader.LoadString("MISC0058"));
            Assert.Equal(".de", loader.GetLangResourceTag());
            Assert.True(RuntimeEnvironment.GetInstance().IsCustomScaling());
            Assert.Equal(new Point(762, 10), loader.LoadPointScaled(Skin + "Region.Close"));
            Assert.Equal(new Size(111, 33), loader.LoadStateImage(Skin + "Button.Standard89x27", "Normal").Size);

            int changes = 0;
            RuntimeEnvironment.GetInstance().ScaleChanged += () => changes++;
            CRegistryAccess.GetInstance().SetAppValue("Settings", "ScreenResolution", 1);
            RuntimeEnvironment.GetInstance().ChangeScale();
            Assert.Equal(1, changes);
            Assert.False(RuntimeEnvironment.GetInstance().IsHighDPI());
        }

        [Fact]
        public void RegistryAccessReadsAndWritesUnderTheProductKey() => RunChild(nameof(ReadAndWriteAppValues));

        public static void ReadAndWriteAppValues()
        {
            StartProgram();
            CRegistryAccess registry = CRegistryAccess.GetInstance();
            registry.SetAppValue("Settings", "BackgroundMinutes", 15);
            Assert.Equal(15, registry.GetAppValue("Settings", "BackgroundMinutes", true));
            using (RegistryKey settings = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Settings"))
                Assert.Equal(15, settings.GetValue("BackgroundMinutes"));
            registry.SetAppOption("Settings", "Reminder", 1);
            Assert.Equal("YES", registry.GetAppValue("Settings", "Reminder", true));
            registry.SetAppOption("Settings", "Reminder", 0);
            Assert.Equal("NO", registry.GetAppValue("Settings", "Reminder", true));
            registry.DeleteAppValue("Settings", "Reminder");
            Assert.Null(registry.GetAppValue("Settings", "Reminder", false));

            Assert.Equal(4, Assert.Throws<stRegError>(() => registry.GetAppValue("Settings", "Reminder", true)).nError);
            Assert.Equal(3, Assert.Throws<stRegError>(() => registry.GetAppValue("No Such Key", "Reminder", true)).nError);
            Assert.Null(registry.GetAppValue("No Such Key", "Reminder", false));
            Assert.Equal(Bin + "/", registry.GetAppInstallFolder());
        }

        [Fact]
        public void RegionTrackerClicksTheEnabledRegionUnderThePoint() => RunChild(nameof(ClickRegions));

        public static void ClickRegions()
        {
            StartProgram();
            Form window = new Form();
            window.Show();
            ColorRegionTracker tracker = new ColorRegionTracker(window, Skin + "Form.Main.RegionMap");
            tracker.AddRegion("WindowControls", Skin + "Region.Minimize", ColorRegionTracker.RegionStyle.PushButton);
            tracker.AddRegion("WindowControls", Skin + "Region.Close", ColorRegionTracker.RegionStyle.PushButton);
            string clicked = null;
            tracker.AddClickHandler(Skin + "Region.Minimize", () => clicked = "Minimize");
            tracker.AddClickHandler(Skin + "Region.Close", () => clicked = "Close");

            Assert.False(tracker.MouseDown(300, 300));
            Assert.True(tracker.MouseMove(615, 12));
            Assert.True(tracker.MouseDown(615, 12));
            Assert.True(tracker.MouseUp(615, 12));
            Application.DoEvents();
            Assert.Equal("Close", clicked);

            tracker.DisableRegion(Skin + "Region.Minimize");
            tracker.MouseMove(590, 12);
            tracker.MouseDown(590, 12);
            tracker.MouseUp(590, 12);
            Application.DoEvents();
            Assert.Equal("Close", clicked);
        }

        [Fact]
        public void SkinnedButtonDrawsItsStateImages() => RunChild(nameof(DrawButtonStates));

        public static void DrawButtonStates()
        {
            StartProgram();
            Form window = new Form();
            TALDARENButton button = new TALDARENButton { ResourceName = Skin + "Button.Standard89x27", Size = new Size(89, 27) };
            window.Controls.Add(button);
            window.Show();
            Application.DoEvents();
            Assert.Equal(Color.FromArgb(198, 214, 240), CenterColor(button));
            Raise(button, "OnMouseEnter", EventArgs.Empty);
            Assert.Equal(Color.FromArgb(216, 230, 252), CenterColor(button));
            Raise(button, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 40, 10, 0));
            Assert.Equal(Color.FromArgb(172, 192, 226), CenterColor(button));
            button.Enabled = false;
            Assert.Equal(Color.FromArgb(150, 150, 150), CenterColor(button));
        }

        static void Raise(Control control, string handler, EventArgs args)
        {
            control.GetType().GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { args });
        }

        static Color CenterColor(Control control)
        {
            using (Bitmap drawn = new Bitmap(control.Width, control.Height))
            {
                control.DrawToBitmap(drawn, new Rectangle(Point.Empty, control.Size));
                return Color.FromArgb(drawn.GetPixel(control.Width / 2, control.Height / 2).ToArgb());
            }
        }

        [Fact]
        public void ProgressDialogRunsItsWorkerToTheEnd() => RunChild(nameof(RunWorkerToTheEnd));

        public static void RunWorkerToTheEnd()
        {
            StartProgram();
            ProgressBarDialog dialog = new ProgressBarDialog();
            Thread worker = new Thread(() =>
            {
                dialog.Start(0, 4);
                dialog.SetTitle("Copying");
                dialog.SetStep(1);
                for (int i = 0; i < 4; i++)
                    dialog.PerformStep();
                dialog.End();
            });
            worker.Start();
            dialog.ShowDialog();
            Assert.True(worker.Join(10000));
            Assert.Equal("Copying - 100%", dialog.Text);
            Assert.True(dialog.IsAborting);
        }

        /// <summary>A step on an empty range (nothing to do) goes through; a range from 10 to 20 at 15 shows 50%.</summary>
        [Fact]
        public void ProgressDialogShowsThePercentOfItsRange() => RunChild(nameof(RunEmptyThenOffsetRange));

        public static void RunEmptyThenOffsetRange()
        {
            StartProgram();
            ProgressBarDialog dialog = new ProgressBarDialog();
            Thread worker = new Thread(() =>
            {
                dialog.Start(0, 0);
                dialog.SetTitle("Copying");
                dialog.PerformStep();
                dialog.SetRange(10, 20);
                dialog.SetValue(15);
                dialog.End();
            });
            worker.Start();
            dialog.ShowDialog();
            Assert.True(worker.Join(10000));
            Assert.Equal("Copying - 50%", dialog.Text);
        }

        [Fact]
        public void ProgressDialogCancelAsksBeforeStopping() => RunChild(nameof(CancelAfterAsking));

        public static void CancelAfterAsking()
        {
            StartProgram();
            ProgressBarDialog dialog = new ProgressBarDialog();
            bool cancelRaised = false;
            dialog.CancelEvent += (sender, e) => cancelRaised = true;
            Thread worker = new Thread(() =>
            {
                dialog.Start(0, 100);
                while (!dialog.IsAborting)
                    Thread.Sleep(20);
            });
            worker.Start();

            Button cancel = (Button)typeof(ProgressBarDialog).GetField("btnCancel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
            int questions = 0;
            bool clicked = false, stillRunningAfterNo = false;
            DialogResult answer = DialogResult.No;
            System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 100 };
            user.Tick += (sender, e) =>
            {
                Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form != dialog && form.Visible);
                if (question != null)
                {
                    questions++;
                    question.DialogResult = answer;
                }
                else if (!clicked)
                {
                    clicked = true;
                    dialog.BeginInvoke((MethodInvoker)(() =>
                    {
                        cancel.PerformClick();
                        stillRunningAfterNo = dialog.Visible && !dialog.IsAborting;
                        answer = DialogResult.Yes;
                        cancel.PerformClick();
                    }));
                }
            };
            user.Start();
            dialog.ShowDialog();
            user.Stop();

            Assert.Equal(2, questions);
            Assert.True(stillRunningAfterNo);
            Assert.True(cancelRaised);
            Assert.True(worker.Join(10000));
        }
    }
}
