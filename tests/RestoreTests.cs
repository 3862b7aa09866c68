using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using GalmeNia;
using MelroTix;
using Microsoft.Win32;
using Taldaren.BounceBack.AutoRestore;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// The restore direction of MelroTix's CBBEngine over the BackupEngine stand-in: a set backed
    /// up as BBBackup backs it up, its files deleted, then the set's list run with direction -1; and
    /// 012's RestoreManager (AutoRestore) on an encrypted set. Each run is a process of its own.
    /// </summary>
    public class RestoreTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";

        public RestoreTests()
        {
            Install();
            // The log goes to a folder of this test.
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey, true))
                appPaths.SetValue("Path", NewFolder() + "/");
        }

        /// <summary>Set 1: the folder src (as the set editor writes it) backed up to dest, with these options.</summary>
        static string SetUp(params object[] namesAndValues)
        {
            string src = NewFolder(), dest = NewFolder();
            File.WriteAllText(src + "/a.txt", "version 1");
            Directory.CreateDirectory(src + "/sub");
            byte[] data = new byte[300000];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(src + "/sub/b.bin", data);
            using (RegistryKey set = Registry.LocalMachine.CreateSubKey(ProductKey + @"\Set 1"))
            {
                set.SetValue("SetName", "Work");
                set.SetValue("SetID", "RESTORE1");
                set.SetValue("SystemBackup", "NO");
                set.SetValue("BackgroundBackup", "NO");
                set.SetValue("ItemCount", 1);
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    set.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
                using (RegistryKey item = set.CreateSubKey("Item 1"))
                {
                    item.SetValue("PathName", "/" + src.Substring(1).Replace('/', '\\') + "\\*.*");
                    item.SetValue("BackupPath", dest + "/");
                }
            }
            return src;
        }

        /// <summary>Set 1's list as BBBackup makes it, run forwards (1) or backwards (-1).</summary>
        static CBackupList Run(int direction, Action<CBackupList> change = null)
        {
            CMainClass main = CMainClass.GetInstance();
            CBackupProcess process = new CBackupProcess(null, 0);
            CBackupList bsl = new CBackupList { nDirectionFlag = direction };
            Assert.True(process.BASE_GetBackupSetList(bsl, true));
            change?.Invoke(bsl);
            CBBEngine engine = new CBBEngine(main.nMajor, main.nLangID, main.bUserAdmin);
            Assert.Equal(0u, engine.ScanBackup(bsl));
            Assert.Equal(0u, engine.ExecuteBackup(bsl, process.m_log));
            return bsl;
        }

        static string Source(CBackupList bsl) => bsl[0].szSourcePath.Replace('\\', '/').Replace("*.*", "");

        static void StartProgram()
        {
            if (RuntimeEnvironment.MainForm == null)
                RuntimeEnvironment.Initialize(new Form(), null, "BounceBack", "TALDAREN", "Skins", "BounceBack", "BBBackup");
        }

        static void UseKey(byte seed)
        {
            StartProgram();
            CMainClass main = CMainClass.GetInstance();
            byte[] key = Enumerable.Range(seed, 64).Select(n => (byte)n).ToArray();
            main.pEncryptionUser.Key = new CBBEngine(5, 1033, true).EncryptByte(key);
            main.FlushEncryptionInfo();
        }

        static void Encrypted()
        {
            using (RegistryKey product = Registry.LocalMachine.OpenSubKey(ProductKey, true))
                product.SetValue("AppLevel", 0x8004);
        }

        [Fact]
        public void CompressedSetComesBackToItsSourceOrAChosenFolder()
        {
            SetUp("Compress", "YES", "CompressionLevel", 6);
            RunChild(nameof(BackUpAndRestoreCompressed));
        }

        public static void BackUpAndRestoreCompressed()
        {
            StartProgram();
            CBackupList bsl = Run(1);
            string src = Source(bsl);
            byte[] b = File.ReadAllBytes(src + "sub/b.bin");
            Assert.True(File.Exists(bsl[0].szBackupPath + src + "sub/b.bin._@BC"));
            Directory.Delete(src, true);

            bsl = Run(-1);
            Assert.Equal("version 1", File.ReadAllText(src + "a.txt"));
            Assert.Equal(b, File.ReadAllBytes(src + "sub/b.bin"));
            Assert.Equal(2u, bsl.bpProgress.nCurrentFiles);
            Assert.Equal(9ul + 300000, bsl.bpProgress.n64CurrentAmount);
            // The backup stays as it was. Another folder: the item names its folder in the backup.
            Assert.True(File.Exists(bsl[0].szBackupPath + src + "sub/b.bin._@BC"));
            string chosen = NewFolder();
            Run(-1, list =>
            {
                list[0].szBackupPath += src;
                list[0].szSourcePath = chosen + "/*.*";
                list[0].nSetType |= (uint)BackupProgress.PROGRESS_RESTORE;
            });
            Assert.Equal(b, File.ReadAllBytes(chosen + "/sub/b.bin"));
        }

        [Fact]
        public void EncipheredSetComesBackOnlyWithItsKey()
        {
            SetUp("Compress", "YES", "Encryption", "YES");
            Encrypted();
            RunChild(nameof(BackUpAndRestoreEnciphered));
        }

        public static void BackUpAndRestoreEnciphered()
        {
            UseKey(1);
            string src = Source(Run(1));
            Directory.Delete(src, true);

            UseKey(2);
            CBackupList bsl = Run(-1);
            Assert.Equal(2u, bsl.bpProgress.nFileErrors);
            Assert.False(File.Exists(src + "a.txt"));
            Assert.Equal("Error", CRegistryAccess.GetInstance().GetAppValue("", "Status", false));

            UseKey(1);
            Run(-1);
            Assert.Equal("version 1", File.ReadAllText(src + "a.txt"));
        }

        [Fact]
        public void VersionedSetComesBackAsOfItsLatestOrAChosenVersion()
        {
            SetUp("Versions", "YES", "VersionNumber", 1);
            RunChild(nameof(BackUpThreeVersionsAndRestore));
        }

        public static void BackUpThreeVersionsAndRestore()
        {
            StartProgram();
            string src = null, dest = null;
            for (int version = 1; version <= 3; version++)
            {
                CBackupList bsl = Run(1);
                src = Source(bsl);
                dest = bsl[0].szBackupPath;
                File.WriteAllText(src + "a.txt", "version " + (version + 1));
                File.SetLastWriteTime(src + "a.txt", DateTime.Now.AddMinutes(version));
            }
            Directory.Delete(src, true);

            // Each file's newest copy: a.txt from the third version, b.bin from the first.
            Assert.Equal(2u, Run(-1).bpProgress.nCurrentFiles);
            Assert.Equal("version 3", File.ReadAllText(src + "a.txt"));
            Assert.True(File.Exists(src + "sub/b.bin"));

            string first = Path.GetFileName(Directory.GetDirectories(dest + "Versions 1").OrderBy(v => v, StringComparer.Ordinal).First());
            Run(-1, list => list[0].szVersionFolder = first);
            Assert.Equal("version 1", File.ReadAllText(src + "a.txt"));
        }

        // ---------------------------------------------------------------- AutoRestore

        [Fact]
        public void AutoRestoreListsTheEncryptedSetsItemsAndWritesTheFilesBack()
        {
            SetUp("Compress", "YES", "Encryption", "YES");
            Encrypted();
            RunChild(nameof(BackUpEncryptedAndAutoRestore));
        }

        public static void BackUpEncryptedAndAutoRestore()
        {
            UseKey(1);
            string src = Source(Run(1));
            byte[] b = File.ReadAllBytes(src + "sub/b.bin");
            File.Delete(src + "a.txt");
            File.Delete(src + "sub/b.bin");

            RestoreManager manager = new RestoreManager();
            manager.CreateEncryptedItemList();
            Assert.True(manager.PasswordNeeded);
            CBackupList.BackupItem item = manager.BackupList[0];
            Assert.Equal(1, manager.BackupList.BackupItemCount);
            Assert.EndsWith(src.Substring(1).Replace('/', '\\'), item.szBackupPath);
            manager.Restore();

            Assert.Equal("version 1", File.ReadAllText(src + "a.txt"));
            Assert.Equal(b, File.ReadAllBytes(src + "sub/b.bin"));
            // The encrypted copies are deleted once restored.
            Assert.False(File.Exists(item.szBackupPath.Replace('\\', '/') + "a.txt._@BE"));
        }
    }
}
