using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using BBBackup;
using GalmeNia;
using MelroTix;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// The backup run on the installed state with a set of this test's folders: BBBackup as a user
    /// starts it (its Main, the results window, OK and View Log), and MelroTix's CBBEngine with
    /// CBackupProcess, CBackupList and CLog as BBBackup joins them, over the BackupEngine stand-in.
    /// Each run is a process of its own (RunChild), as the program is.
    /// </summary>
    public class BackupRunTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
        readonly string m_workingFolder;

        public BackupRunTests()
        {
            Install();
            // The backup log goes to the working folder.
            m_workingFolder = NewFolder() + "/";
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey, true))
                appPaths.SetValue("Path", m_workingFolder);
        }

        string Log => File.ReadAllText(m_workingFolder + "BounceBack.log");

        /// <summary>A folder with files: path below it, then content.</summary>
        static string Folder(params object[] pathsAndContents)
        {
            string folder = NewFolder();
            for (int i = 0; i < pathsAndContents.Length; i += 2)
                Write(Path.Combine(folder, (string)pathsAndContents[i]), pathsAndContents[i + 1]);
            return folder;
        }

        static void Write(string file, object content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            if (content is string text)
                File.WriteAllText(file, text);
            else
                File.WriteAllBytes(file, (byte[])content);
        }

        static byte[] Random(int size)
        {
            byte[] data = new byte[size];
            new Random(size).NextBytes(data);
            return data;
        }

        static string Text(int lines)
        {
            return string.Concat(Enumerable.Range(1, lines).Select(n => "Line " + n + " of a file that BounceBack backs up.\n"));
        }

        /// <summary>Makes Set 1 the set of these folders, backed up to dest, with the options given.</summary>
        static void SetUpSet(string[] sources, string dest, params object[] namesAndValues)
        {
            using (RegistryKey set = Registry.LocalMachine.CreateSubKey(ProductKey + @"\Set 1"))
            {
                set.SetValue("SetName", "Work");
                set.SetValue("ItemCount", sources.Length);
                set.SetValue("Scheduled", "YES");
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    set.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
                for (int i = 0; i < sources.Length; i++)
                    using (RegistryKey item = set.CreateSubKey("Item " + (i + 1)))
                    {
                        item.SetValue("PathName", sources[i] + "/*.*");
                        item.SetValue("BackupPath", dest + "/");
                    }
            }
        }

        static object Value(string key, string name)
        {
            using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(ProductKey + key))
                return opened?.GetValue(name);
        }

        /// <summary>Where a source file's copy is: below the destination as below its volume's root.</summary>
        static string CopyOf(string dest, string source, string suffix = "")
        {
            return dest + source + suffix;
        }

        static string ChildFile(string name) => Path.Combine(Scratch, name);

        // ---------------------------------------------------------------- the engine as BBBackup joins it

        static void StartProgram()
        {
            if (RuntimeEnvironment.MainForm == null)
                RuntimeEnvironment.Initialize(new Form(), null, "BounceBack", "TALDAREN", "Skins", "BounceBack", "BBBackup");
        }

        /// <summary>The scheduled sets' backup as BBBackup's load runs it, without the windows.</summary>
        internal static CBackupList RunBackup()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            CBackupProcess process = new CBackupProcess(null, 0);
            CBackupList bsl = new CBackupList();
            Assert.True(process.BASE_GetBackupSetList(bsl, true));
            process.BASE_OptimizeBackupSetList(bsl);
            CBBEngine engine = new CBBEngine(main.nMajor, main.nLangID, main.bUserAdmin, true);
            Assert.Equal(0u, engine.ScanBackup(bsl));
            Assert.Equal(0u, engine.ExecuteBackup(bsl, process.m_log));
            process.m_log.FinalizeLog(bsl, bsl.bpProgress.n64CurrentAmount);
            return bsl;
        }

        // ---------------------------------------------------------------- BBBackup

        static readonly string[] ResultLabels = { "lblFilesUpdated", "lblBytesUpdated", "lblFoldersUpdated", "lblOpenFiles", "lblResultsStatus" };

        [Fact]
        public void ScheduledBackupCopiesTheSetShowsTheResultsAndNextTimeOnlyWhatChanged()
        {
            string src1 = Folder("a.txt", "small", "sub/b.txt", Text(2000));
            string src2 = Folder("c.bin", Random(2000000), "d.txt", Text(10));
            string dest = NewFolder();
            SetUpSet(new[] { src1, src2 }, dest);
            string notepadFolder = NewFolder();
            string notepadRan = WriteProgram(notepadFolder, "notepad.exe");
            Environment.SetEnvironmentVariable("PATH", notepadFolder + ":" + Environment.GetEnvironmentVariable("PATH"));

            RunChild(nameof(RunBBBackupViewTheLogAndPressOK));
            Dictionary<string, string> results = File.ReadAllLines(ChildFile("results.txt")).ToDictionary(l => l.Split('=')[0], l => l.Split('=')[1]);
            Assert.Equal("4", results["lblFilesUpdated"]);
            Assert.Equal("3", results["lblFoldersUpdated"]);
            Assert.Equal("1.99 MB", results["lblBytesUpdated"]);
            Assert.Equal("0", results["lblOpenFiles"]);
            Assert.Equal("The backup finished successfully.", results["lblResultsStatus"]);
            foreach (string file in new[] { src1 + "/a.txt", src1 + "/sub/b.txt", src2 + "/c.bin", src2 + "/d.txt" })
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(CopyOf(dest, file)));
            Assert.Equal(1, Value(@"\Set 1", "ScanComplete"));
            Assert.Equal(1, Value(@"\Set 1", "Backups"));
            Assert.Equal("NO", Value(@"\Set 1", "Scheduled"));
            Assert.Equal("Success", Value("", "Status"));
            Assert.Contains("Files: 4  Bytes: " + (5 + Text(2000).Length + 2000000 + Text(10).Length) + "  Errors: 0", Log);
            // The log's path as Form1 joins it ("<folder>\<name>"; the shell may drop the backslash).
            Assert.Equal(m_workingFolder + "BounceBack.log", WaitForRun(notepadRan).Trim().Replace("/\\", "/"));

            // Only the changed file is copied: the copy of an unchanged one stays as it is.
            File.WriteAllText(src2 + "/d.txt", "changed");
            File.SetLastWriteTime(src2 + "/d.txt", DateTime.Now.AddMinutes(1));
            File.WriteAllText(CopyOf(dest, src1 + "/a.txt"), "left alone");
            RunChild(nameof(RunBBBackupViewTheLogAndPressOK));
            results = File.ReadAllLines(ChildFile("results.txt")).ToDictionary(l => l.Split('=')[0], l => l.Split('=')[1]);
            Assert.Equal("1", results["lblFilesUpdated"]);
            Assert.Equal("7 bytes", results["lblBytesUpdated"]);
            Assert.Equal("changed", File.ReadAllText(CopyOf(dest, src2 + "/d.txt")));
            Assert.Equal("left alone", File.ReadAllText(CopyOf(dest, src1 + "/a.txt")));
            Assert.Equal(2, Value(@"\Set 1", "Backups"));
        }

        /// <summary>
        /// Starts BBBackup as a user does (its Main); once the results show, notes them, clicks
        /// View Log and then OK, which ends the program.
        /// </summary>
        public static void RunBBBackupViewTheLogAndPressOK()
        {
            DateTime giveUp = DateTime.Now.AddSeconds(60);
            Timer timer = new Timer { Interval = 200 };
            bool shown = false;
            timer.Tick += (sender, e) =>
            {
                Form1 window = Form1.GetAddress();
                if (DateTime.Now > giveUp)
                {
                    timer.Stop();
                    Application.Exit();
                    return;
                }
                if (window == null || !window.Visible || Find(window, "lbtnOK").Text != "OK")
                    return;
                timer.Stop();
                shown = true;
                // And which labels cut their text short (the text, wrapped, larger than the label).
                File.WriteAllLines(ChildFile("results.txt"), ResultLabels.Select(name => name + "=" + Find(window, name).Text)
                    .Append("cut=" + string.Join(" ", ResultLabels.Where(name => Cuts(Find(window, name))))));
                Click(window, Find(window, "lbtnViewLog"));
                Click(window, Find(window, "lbtnOK"));
            };
            timer.Start();
            typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
            Assert.True(shown, "the results window did not show");
        }

        static bool Cuts(Label label)
        {
            Size size = label.ClientSize;
            Size text = TextRenderer.MeasureText(label.Text, label.Font, new Size(size.Width, int.MaxValue), TextFormatFlags.WordBreak);
            return text.Width > size.Width || text.Height > size.Height;
        }

        static Label Find(Form window, string name)
        {
            return (Label)window.Controls.Find(name, true).Single();
        }

        /// <summary>Presses and releases the left button on a label button, as a click does.</summary>
        static void Click(Form window, Label button)
        {
            MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            foreach (string handler in new[] { "lbtn_MouseDown", "lbtn_MouseUp" })
                typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { button, press });
        }

        [Fact]
        public void NoScheduledSetOffersTheControlCenterAndEnds()
        {
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey, true))
                product.SetValue("BackupTimePrompted", "YES");
            SetUpSet(new[] { Folder("a.txt", "a") }, NewFolder(), "Scheduled", "NO");

            RunChild(nameof(RunBBBackupAndAnswerNo));
            Assert.Equal("asked", File.ReadAllText(ChildFile("asked.txt")));
            Assert.False(File.Exists(m_workingFolder + "BounceBack.log"));
            Assert.Equal(0, Value(@"\Set 1", "Backups") ?? 0);
        }

        /// <summary>Starts BBBackup; the question it asks is answered No (closed), and the program ends.</summary>
        public static void RunBBBackupAndAnswerNo()
        {
            DateTime giveUp = DateTime.Now.AddSeconds(60);
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name.Contains("MessageBox"));
                if (question != null)
                {
                    File.WriteAllText(ChildFile("asked.txt"), "asked");
                    question.Close();
                }
                if (question != null || DateTime.Now > giveUp)
                {
                    timer.Stop();
                    if (question == null)
                        Application.Exit();
                }
            };
            timer.Start();
            typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
        }

        // ---------------------------------------------------------------- the engine's jobs

        [Fact]
        public void EncryptedSetIsUnreadableAndComesBackThroughUncompress()
        {
            string src = Folder("secret.txt", Text(300), "data.bin", Random(100000));
            string dest = NewFolder();
            SetUpSet(new[] { src }, dest, "Compress", "YES", "Encryption", "YES", "CompressionLevel", 6);
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey, true))
                product.SetValue("AppLevel", 0x8004);

            RunChild(nameof(BackUpEncryptedAndUncompress));
            Assert.Equal(new[] { "data.bin._@BE", "secret.txt._@BE" },
                Directory.GetFiles(dest + src).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            Assert.DoesNotContain("BounceBack backs up", Encoding.ASCII.GetString(File.ReadAllBytes(CopyOf(dest, src + "/secret.txt", "._@BE"))));
        }

        public static unsafe void BackUpEncryptedAndUncompress()
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            CBBEngine engine = new CBBEngine(main.nMajor, main.nLangID, main.bUserAdmin);
            // The user's key, as the encryption settings make and keep it.
            byte[] buffer = new byte[64];
            new RNGCryptoServiceProvider().GetNonZeroBytes(buffer);
            main.pEncryptionUser.Key = engine.EncryptByte(buffer);
            main.FlushEncryptionInfo();

            CBackupList bsl = RunBackup();
            Assert.Equal(2u, bsl.bpProgress.nCurrentFiles);
            string source = bsl[0].szSourcePath.Replace("*.*", "");
            byte[] key = ProtectedData.Unprotect(main.pEncryptionUser.Key, null, DataProtectionScope.CurrentUser);
            byte[] wrongKey = new byte[64];
            foreach (string name in new[] { "secret.txt", "data.bin" })
            {
                byte[] original = File.ReadAllBytes(source + name);
                byte[] packed = File.ReadAllBytes(bsl[0].szBackupPath + source + name + "._@BE");
                byte[] unpacked = new byte[original.Length];
                int size;
                fixed (byte* input = packed, output = unpacked, pKey = key, pWrong = wrongKey)
                {
                    Assert.NotEqual(0, engine.Uncompress(input, packed.Length, output, unpacked.Length, &size, 0, true, pWrong));
                    Assert.Equal(0, engine.Uncompress(input, packed.Length, output, unpacked.Length, &size, 0, true, pKey));
                }
                Assert.Equal(original, unpacked);
            }
        }

        [Fact]
        public void VersionedSetKeepsNoMoreVersionsThanItsLimit()
        {
            string src = Folder("a.txt", "version 1", "b.txt", "only once");
            string dest = NewFolder();
            // A background set is not versioned (CBackupProcess.BASE_GetBackupSetList).
            SetUpSet(new[] { src }, dest, "BackgroundBackup", "NO", "Versions", "YES", "VersionLimit", 2, "VersionNumber", 1);

            RunChild(nameof(BackUpThreeVersions));
            string[] versions = Directory.GetDirectories(dest + "/Versions 1").OrderBy(v => v, StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { "0002", "0003" }, versions.Select(v => Path.GetFileName(v).Substring(0, 4)));
            // The oldest version went into the next: what it alone held was moved, the rest deleted.
            Assert.Equal("version 2", File.ReadAllText(versions[0] + src + "/a.txt"));
            Assert.Equal("only once", File.ReadAllText(versions[0] + src + "/b.txt"));
            Assert.Equal("version 3", File.ReadAllText(versions[1] + src + "/a.txt"));
            Assert.False(File.Exists(versions[1] + src + "/b.txt"));
            Assert.Contains("Version Purge Process", Log);
        }

        public static void BackUpThreeVersions()
        {
            for (int version = 1; version <= 3; version++)
            {
                CBackupList bsl = RunBackup();
                Assert.Equal(version == 1 ? 2u : 1u, bsl.bpProgress.nCurrentFiles);
                string file = bsl[0].szSourcePath.Replace("*.*", "a.txt");
                File.WriteAllText(file, "version " + (version + 1));
                File.SetLastWriteTime(file, DateTime.Now.AddMinutes(version));
            }
        }

        [Fact]
        public void DestinationThatDoesNotExistIsLoggedAndLeftAlone()
        {
            string src = Folder("a.txt", "a");
            string dest = Path.Combine(Scratch, "not-there");
            SetUpSet(new[] { src }, dest);

            string notepadFolder = NewFolder();
            WriteProgram(notepadFolder, "notepad.exe");
            Environment.SetEnvironmentVariable("PATH", notepadFolder + ":" + Environment.GetEnvironmentVariable("PATH"));

            RunChild(nameof(RunBBBackupViewTheLogAndPressOK));
            Dictionary<string, string> results = File.ReadAllLines(ChildFile("results.txt")).ToDictionary(l => l.Split('=')[0], l => l.Split('=')[1]);
            Assert.Equal("0", results["lblFilesUpdated"]);
            Assert.Equal("The backup finished with errors. See the log.", results["lblResultsStatus"]);
            Assert.Equal("", results["cut"]);
            Assert.False(Directory.Exists(dest));
            Assert.Contains("   3  copy   " + dest + "/", Log);
            Assert.Equal("Error", Value("", "Status"));
        }

        // ---------------------------------------------------------------- the rules of scan and purge

        [Fact]
        public void ScanSkipsUnchangedAndExcludedFilesAndKeepsWhatTheSourceLost()
        {
            string src = Folder("keep.txt", "keep", "same.txt", "same", "skip.tmp", "temporary", "raw/x.txt", "raw", "sub/y.txt", "y");
            string dest = NewFolder();
            SetUpSet(new[] { src }, dest);
            using (RegistryKey excludes = Registry.LocalMachine.CreateSubKey(ProductKey + @"\Set 1\Exclude Files"))
            {
                excludes.SetValue("1", src + "/raw/*.*");
                excludes.SetValue("2", src + "/*.tmp");
            }

            RunChild(nameof(BackUpChangeAndBackUpAgain));
            Assert.False(File.Exists(CopyOf(dest, src + "/skip.tmp")));
            Assert.False(Directory.Exists(CopyOf(dest, src + "/raw")));
            // A normal set keeps the copy of a file that the source no longer has.
            Assert.True(File.Exists(CopyOf(dest, src + "/sub/y.txt")));
        }

        public static void BackUpChangeAndBackUpAgain()
        {
            CBackupList bsl = RunBackup();
            string src = bsl[0].szSourcePath.Replace("/*.*", "");
            string dest = bsl[0].szBackupPath.TrimEnd('/');
            Assert.Equal(new uint[] { 3, 3, 0 }, new[] { bsl.bpProgress.nChangedCount, bsl.bpProgress.nCurrentFiles, bsl.bpProgress.nSkipped });

            // Changed, unchanged, and unchanged but its copy gone.
            File.WriteAllText(src + "/keep.txt", "kept again");
            File.SetLastWriteTime(src + "/keep.txt", DateTime.Now.AddMinutes(1));
            File.Delete(CopyOf(dest, src + "/sub/y.txt"));
            bsl = RunBackup();
            Assert.Equal(new uint[] { 2, 2, 1 }, new[] { bsl.bpProgress.nChangedCount, bsl.bpProgress.nCurrentFiles, bsl.bpProgress.nSkipped });

            File.Delete(src + "/sub/y.txt");
            bsl = RunBackup();
            Assert.Equal(new uint[] { 0, 2, 1 }, new[] { bsl.bpProgress.nChangedCount, bsl.bpProgress.nSkipped, bsl.bpProgress.nMissingCount });
        }

        [Fact]
        public void SynchronizedSetDeletesWhatTheSourceLost()
        {
            string src = Folder("a.txt", "a", "sub/gone.txt", "gone");
            string dest = NewFolder();
            SetUpSet(new[] { src }, dest, "Synchro", "YES");

            RunChild(nameof(SynchronizeTwice));
            // A synchronized set's files go straight into the destination.
            Assert.True(File.Exists(dest + "/a.txt"));
            Assert.False(File.Exists(dest + "/sub/gone.txt"));
            Assert.False(Directory.Exists(dest + "/sub"));
            Assert.Contains("Data Purged", Log);
            Assert.Contains(dest + "/sub/gone.txt", Log);
        }

        public static void SynchronizeTwice()
        {
            CBackupList bsl = RunBackup();
            Assert.True(File.Exists(bsl[0].szBackupPath + "sub/gone.txt"));
            File.Delete(bsl[0].szSourcePath.Replace("*.*", "sub/gone.txt"));
            bsl = RunBackup();
            Assert.Equal(1u, bsl.bpProgress.nDeletedFiles);
        }
    }
}
