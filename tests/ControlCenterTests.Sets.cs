using System;
using System.IO;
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
    /// The backup sets from the control center: HomePage's Edit (in the set editor), Cancel and
    /// Remove, on the registry as CBackup writes it.
    /// </summary>
    public partial class ControlCenterTests
    {
        static string Home => Environment.GetEnvironmentVariable("HOME");

        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        static object SetValue(string set, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ProductKey + @"\" + set))
                return key?.GetValue(name);
        }

        /// <summary>
        /// Once a dialog of the type shows, is ready and has faded in (a fade-out begun before that
        /// never ends), runs the steps on it from inside its own loop; a step that fails closes it.
        /// </summary>
        static void WhenShows<T>(Func<T, bool> ready, Action<T> steps) where T : Form
        {
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += (sender, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && ready(f));
                if (dialog == null)
                    return;
                timer.Stop();
                Pump(1000);
                try
                {
                    steps(dialog);
                }
                catch (Exception x)
                {
                    Console.Error.WriteLine(x);
                    dialog.Close();
                    throw;
                }
            };
            timer.Start();
        }

        /// <summary>Runs the steps on the set editor once it has read its folders, with its source and destination trees.</summary>
        static void WhenEditorReady(Action<BackupSetEditor, TreeView, TreeView> steps)
        {
            WhenShows<BackupSetEditor>(editor => Field<BackupItemEditor>(editor, "m_editor") is BackupItemEditor items && Field<bool>(items, "m_doneInitializing"), editor =>
            {
                BackupItemEditor items = Field<BackupItemEditor>(editor, "m_editor");
                steps(editor, Field<TreeView>(items, "sourceTreeView"), Field<TreeView>(items, "destTreeView"));
            });
        }

        /// <summary>The node of a folder or file in an editor's tree, its parents opened on the way.</summary>
        static TreeNode Node(TreeView tree, string path)
        {
            string[] names = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            TreeNode node = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "/" + names[0]);
            foreach (string name in names.Skip(1))
            {
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().Single(n => n.Text == name);
            }
            return node;
        }

        /// <summary>A file below the scratch home, with its folders.</summary>
        static void HomeFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Home, path)));
            File.WriteAllText(Path.Combine(Home, path), text);
        }

        [Fact]
        public void AddSetSavesTheNewSetAndBBBackupBacksItUpOnItsDay()
        {
            HomeFile("Documents/a.txt", "a");
            HomeFile("Photos/p.jpg", "p");
            HomeFile("Photos/skip.tmp", "t");
            Directory.CreateDirectory(Path.Combine(Home, "Backups"));
            RunChild(nameof(AddTheSet), "");

            Assert.Equal(2, Registry.LocalMachine.OpenSubKey(ProductKey).GetValue("SetCount"));
            Assert.Equal("Mine", SetValue("Set 2", "SetName"));
            Assert.Equal("YES", SetValue("Set 2", "Compress"));
            string[] items = { (string)SetValue(@"Set 2\Item 1", "PathName"), (string)SetValue(@"Set 2\Item 2", "PathName") };
            Assert.Equal(new[] { Home + "/Documents/*.*", Home + "/Photos/*.*" }, items.Select(i => i.Replace('\\', '/')).OrderBy(i => i));
            Assert.Equal(Home + "/Backups/", ((string)SetValue(@"Set 2\Item 1", "BackupPath")).Replace('\\', '/'));
            Assert.Equal(Home + "/Photos/skip.tmp", ((string)SetValue(@"Set 2\Exclude Files", "1")).Replace('\\', '/'));
            Assert.Equal(2, SetValue(@"Set 2\Schedule", "ScheduleType"));
            Assert.Equal(1 << (int)DateTime.Today.DayOfWeek, SetValue(@"Set 2\Schedule", "DayOfWeek"));

            // On its day the launcher marks the set due and starts BBBackup.
            Registry.LocalMachine.OpenSubKey(ProductKey + @"\Set 2", true).SetValue("Scheduled", "YES");
            string notepadFolder = NewFolder();
            WriteProgram(notepadFolder, "notepad.exe");
            Environment.SetEnvironmentVariable("PATH", notepadFolder + ":" + Environment.GetEnvironmentVariable("PATH"));
            Assert.Equal(0, RunProgram(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.exe"), typeof(BackupRunTests).FullName + "." + nameof(BackupRunTests.RunBBBackupViewTheLogAndPressOK)));
            string copies = Path.Combine(Home, "Backups") + Home;
            Assert.True(File.Exists(copies + "/Documents/a.txt._@BC"));
            Assert.True(File.Exists(copies + "/Photos/p.jpg._@BC"));
            Assert.False(File.Exists(copies + "/Photos/skip.tmp._@BC"));
        }

        public static void AddTheSet()
        {
            WithControlCenter(window =>
            {
                WhenEditorReady((editor, source, dest) =>
                {
                    Field<TextBox>(editor, "txtSetName").Text = "Mine";
                    // A new set starts with My Documents (the home folder, as Mono has it) checked.
                    Assert.IsType<FSMyDocumentsNode>(source.Nodes[0]);
                    Assert.Equal(Path.GetFileName(Home), source.Nodes[0].Text);
                    Assert.True(source.Nodes[0].Checked);
                    source.Nodes[0].Checked = false;
                    Node(source, Home + "/Documents").Checked = true;
                    Node(source, Home + "/Photos").Checked = true;
                    Node(source, Home + "/Photos/skip.tmp").Checked = false;
                    Node(dest, Home + "/Backups").Checked = true;
                    Field<Button>(editor, "btnOK").PerformClick();
                    Pump(1000);
                    Field<RadioButton>(editor, "radioCmp").Checked = true;

                    // A weekly schedule, today.
                    WhenShows<NewFolderName>(schedule => true, schedule =>
                    {
                        Field<RadioButton>(schedule, "radDaily").Checked = true;
                        Field<CheckBox>(schedule, "chkWeekly" + DateTime.Today.DayOfWeek.ToString().Substring(0, 3)).Checked = true;
                        Field<Button>(schedule, "btnOK").PerformClick();
                    });
                    Field<Button>(editor, "btnSchedule").PerformClick();
                    Field<Button>(editor, "btnOK").PerformClick();
                });
                Click(window, AddSet);
                Assert.Equal("SetsEditor", TopPage());
            });
        }

        [Fact]
        public void EditorRefusesADestinationInsideItsSource()
        {
            HomeFile("Documents/a.txt", "a");
            RunChild(nameof(AddIntoTheSource), "");
            Assert.Null(SetValue("Set 2", "SetName"));
        }

        public static void AddIntoTheSource()
        {
            WithControlCenter(window =>
            {
                string message = null;
                WhenEditorReady((editor, source, dest) =>
                {
                    source.Nodes[0].Checked = false;
                    Node(source, Home + "/Documents").Checked = true;
                    Node(dest, Home).Checked = true;
                    Field<Button>(editor, "btnOK").PerformClick();
                    Pump(1000);
                    WhenShows<Form>(box => box.Modal && !(box is BackupSetEditor), box =>
                    {
                        message = Field<string>(box, "msgbox_text");
                        box.Close();
                        Assert.True(editor.Visible);
                        Field<Button>(editor, "btnCancel").PerformClick();
                    });
                    Field<Button>(editor, "btnOK").PerformClick();
                });
                Click(window, AddSet);
                Assert.Contains(ResourceLoader.GetInstance().LoadString("CCSW0092"), message);
            });
        }

        [Fact]
        public void RefreshKeepsTheEditedSetsFolders() => RunChild(nameof(RefreshTheEditor), "");

        public static void RefreshTheEditor()
        {
            WithControlCenter(window =>
            {
                Click(window, EditSet);
                HomePage home = (HomePage)PageManager.GetInstance().Compat_GetTopPage();
                Field<ListView>(home, "pnlHomeList").Items[0].Selected = true;
                WhenEditorReady((editor, source, dest) =>
                {
                    Field<Button>(editor, "btnRefresh").PerformClick();
                    Assert.True(Node(source, Home + "/Documents").Checked);
                    Field<Button>(editor, "btnCancel").PerformClick();
                });
                Field<Button>(home, "btnEdit").PerformClick();
                Pump(3000);
            });
        }

        [Fact]
        public void EditSetChangesOneSetCancelKeepsItAndRemoveRenumbersTheRest()
        {
            Directory.CreateDirectory(Path.Combine(Home, "Elsewhere"));
            Directory.CreateDirectory(Path.Combine(Home, "Other"));
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey, true))
            {
                foreach (var (set, name) in new[] { ("Set 2", "Second"), ("Set 3", "Third") })
                    using (RegistryKey from = product.OpenSubKey("Set 1"), to = product.CreateSubKey(set))
                    {
                        CopyKey(from, to);
                        to.SetValue("SetName", name);
                        to.SetValue("SetID", set);
                    }
                product.SetValue("SetCount", 3);
            }
            RunChild(nameof(EditCancelAndRemove), "");

            Assert.Equal("Second", SetValue("Set 1", "SetName"));
            Assert.Equal(Home + "/Elsewhere", ((string)SetValue(@"Set 1\Item 1", "BackupPath")).Replace('\\', '/').TrimEnd('/'));
            Assert.Equal("NO", SetValue("Set 1", "BackgroundBackup"));
            Assert.Equal(2, SetValue(@"Set 1\Schedule", "DayOfWeek"));
            Assert.Equal("Third", SetValue("Set 2", "SetName"));
            Assert.Equal(Home + "/BounceBack Backups", ((string)SetValue(@"Set 2\Item 1", "BackupPath")).Replace('\\', '/').TrimEnd('/'));
            Assert.Null(SetValue("Set 3", "SetName"));
        }

        static void CopyKey(RegistryKey from, RegistryKey to)
        {
            foreach (string name in from.GetValueNames())
                to.SetValue(name, from.GetValue(name));
            foreach (string name in from.GetSubKeyNames())
                using (RegistryKey fromSub = from.OpenSubKey(name), toSub = to.CreateSubKey(name))
                    CopyKey(fromSub, toSub);
        }

        public static void EditCancelAndRemove()
        {
            WithControlCenter(window =>
            {
                Click(window, EditSet);
                HomePage home = (HomePage)PageManager.GetInstance().Compat_GetTopPage();
                ListView list = Field<ListView>(home, "pnlHomeList");
                Func<string[]> names = () => list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                Assert.Equal(new[] { "My Documents", "Second", "Third" }, names());
                CBackup backup = CMainClass.GetInstance().pBackup;

                // Edit: the second set gets another destination and continuous backup off.
                list.Items[1].Selected = true;
                WhenEditorReady((editor, source, dest) =>
                {
                    Node(dest, Home + "/Elsewhere").Checked = true;
                    Field<CheckBox>(editor, "chkBackgrnd").Checked = false;
                    WhenShows<NewFolderName>(schedule => true, schedule =>
                    {
                        Field<RadioButton>(schedule, "radDaily").Checked = true;
                        Field<CheckBox>(schedule, "chkWeeklyMon").Checked = true;
                        Field<Button>(schedule, "btnOK").PerformClick();
                    });
                    Field<Button>(editor, "btnSchedule").PerformClick();
                    Field<Button>(editor, "btnOK").PerformClick();
                });
                Field<Button>(home, "btnEdit").PerformClick();
                Assert.False(backup[1].Background);

                // Cancel: the third set's change is dropped, in the registry and in the set.
                list.Items[2].Selected = true;
                string before = backup[2].get_BackupPath(0);
                WhenEditorReady((editor, source, dest) =>
                {
                    Node(dest, Home + "/Other").Checked = true;
                    Field<Button>(editor, "btnCancel").PerformClick();
                });
                Field<Button>(home, "btnEdit").PerformClick();
                Assert.Equal(before, backup[2].get_BackupPath(0));

                // Remove the first: the list and the registry keep the other two.
                list.Items[0].Selected = true;
                Field<Button>(home, "btnRemove").PerformClick();
                Assert.Equal(new[] { "Second", "Third" }, names());
                Field<Button>(home, "btnDone").PerformClick();
                Assert.Equal("SetsEditor", TopPage());
                // The editors' folder loaders end before the program does (Mono's shutdown reports an aborted one as fatal).
                Pump(3000);
            });
        }
    }
}
