using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Serialization;
using BBWatcherService;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// The watcher service and its change data (ChangedData), run directly in the test's process on
    /// the installed state, with the install folder, where the service keeps its files, in a scratch
    /// folder and the set's item in another.
    /// </summary>
    public class WatcherServiceTests : ScratchTest
    {
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
        readonly string folder = NewFolder();
        readonly string items = NewFolder();
        readonly string itemId;

        public WatcherServiceTests()
        {
            Install();
            using (RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(AppPathsKey, true))
                appPaths.SetValue("Path", folder + "/");
            SetValues(@"\Set 1\Item 1", "PathName", Path.Combine(items, "*.*"), "BackupPath", "/backups/");
            itemId = items + "/->/backups/";
        }

        static void SetValues(string key, params object[] namesAndValues)
        {
            using (RegistryKey opened = Registry.LocalMachine.CreateSubKey(ProductKey + key))
                for (int i = 0; i < namesAndValues.Length; i += 2)
                    opened.SetValue((string)namesAndValues[i], namesAndValues[i + 1]);
        }

        Entry[] Read(string file)
        {
            using (TextReader reader = new StreamReader(Path.Combine(folder, file)))
                return ((ChangedList)new XmlSerializer(typeof(ChangedList)).Deserialize(reader)).Entries;
        }

        void Write(string file, params Entry[] entries)
        {
            using (TextWriter writer = new StreamWriter(Path.Combine(folder, file)))
                new XmlSerializer(typeof(ChangedList)).Serialize(writer, new ChangedList { Entries = entries });
        }

        static string[] Paths(Entry[] entries) => entries.Select(entry => entry.path).ToArray();

        Entry NewEntry(string path, int set, int item, string setId = "1") => new Entry(Path.GetFileName(path), path, path, "", "", 1, set, setId, item, itemId, 1);

        static void Call(ServiceBase service, string method, params object[] arguments)
        {
            typeof(ServiceBase).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, arguments);
        }

        /// <summary>Sends a custom command and reads its result as ChangedExtract.Command does.</summary>
        int Command(ServiceBase service, int code)
        {
            Call(service, "OnCustomCommand", code);
            string result = Path.Combine(folder, "BBResult.txt");
            int error = File.ReadAllText(result)[0] - 0x30;
            File.Delete(result);
            return error;
        }

        /// <summary>The selectors and the extract command that ChangedExtract.Extract sends.</summary>
        int Extract(ServiceBase service, int set, int item)
        {
            foreach (int code in new[] { 150 + set % 50, 130 + set / 50, 200 + item % 50, 140 + item / 50, ChangedBase.extractCommand })
            {
                int error = Command(service, code);
                if (error != 0)
                    return error;
            }
            return 0;
        }

        [Fact]
        public void ServiceRecordsTheItemsChangesAndHandsThemToABackup()
        {
            string kept = Path.Combine(items, "kept.txt"), gone = Path.Combine(items, "gone.txt"), sub = Path.Combine(items, "sub");
            WatcherService service = new WatcherService();
            Call(service, "OnStart", (object)new string[0]);
            // Mono raises a path's events in any order: the change of kept.txt follows other paths' events
            File.WriteAllText(kept, "one");
            Thread.Sleep(1500);
            File.WriteAllText(gone, "two");
            Directory.CreateDirectory(sub);
            Thread.Sleep(1500);
            File.AppendAllText(kept, new string('x', 4096));
            File.Delete(gone);
            Thread.Sleep(1500);

            Assert.Equal(0, Extract(service, 1, 1));
            Entry[] extracted = Read("BBExtract.xml");
            Assert.Equal(new[] { items + "/", kept, sub + "/*.*" }, Paths(extracted));
            Assert.Equal(4, extracted[1].size);
            Assert.Equal(sub + "/", extracted[2].root);
            Assert.Equal(new[] { kept }, Paths(Read("BBBusy.xml")));

            Assert.Equal(0, Command(service, ChangedBase.cancelCommand));
            Assert.False(File.Exists(Path.Combine(folder, "BBBusy.xml")));
            Assert.False(File.Exists(Path.Combine(folder, "BBExtract.xml")));

            // set 51, item 500: the item's 150 follows its base
            Assert.Equal(0, Extract(service, 51, 500));
            Assert.Empty(Read("BBExtract.xml"));
            using (var log = new StreamReader(new FileStream(Path.Combine(folder, "BBWatcherService.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("Extract set 51 item 500", log.ReadToEnd());
            Assert.Equal(0, Command(service, ChangedBase.promptOffCommand));

            // the update re-reads the sets and watches their items again
            Assert.Equal(0, Command(service, ChangedBase.updateCommand));
            string later = Path.Combine(items, "later.txt");
            File.WriteAllText(later, "three");
            Thread.Sleep(1500);

            Call(service, "OnStop");
            Entry[] data = Read("BBChanges.xml");
            Assert.Equal(new[] { items + "/", kept, later }, Paths(data).OrderBy(path => path, StringComparer.Ordinal));
            Assert.All(data, entry => Assert.True(entry.setnum == 1 && entry.itemnum == 1 && entry.setid == "1" && entry.itemid == itemId));
        }

        [Fact]
        public void UpdateRenumbersTheEntriesOfTheSetsAsTheyAreNowAndDropsTheRest()
        {
            // The set's second item is a single file; the entries were recorded when the set was set 2.
            SetValues(@"\Set 1", "ItemCount", 2);
            SetValues(@"\Set 1\Item 2", "PathName", Path.Combine(NewFolder(), "notes.txt"), "BackupPath", "/backups/");
            int item;
            using (RegistryKey set = Registry.LocalMachine.OpenSubKey(ProductKey + @"\Set 1"))
                item = Array.IndexOf(set.GetSubKeyNames(), "item 1") + 1;
            string a = Path.Combine(items, "a"), b = Path.Combine(items, "b"), c = Path.Combine(items, "c");
            Write("BBChanges.xml", NewEntry(a, 2, 3), NewEntry(b, 2, 3), NewEntry("/old/x", 1, 1, "2"), NewEntry("/old/y", 1, 1, "2"), NewEntry(c, 1, item));

            ChangedData data = new ChangedData();
            data.Create();
            data.ReadSets();
            Assert.Equal(0, data.Update());
            Assert.Equal(0, data.Close());

            Entry[] entries = Read("BBChanges.xml");
            Assert.Equal(new[] { items + "/", a, b, c }, Paths(entries).OrderBy(path => path, StringComparer.Ordinal));
            Assert.All(entries, entry => Assert.True(entry.setnum == 1 && entry.itemnum == item));
        }

        [Fact]
        public void ExtractKeepsOnlyExistingFilesBusyAndResultGivesTheErrorDigit()
        {
            string here = Path.Combine(items, "here.txt"), deleted = Path.Combine(items, "deleted.txt"), other = Path.Combine(items, "other.txt");
            File.WriteAllText(here, "");
            File.WriteAllText(other, "");
            Write("BBBusy.xml", NewEntry(deleted, 1, 1), NewEntry(other, 2, 1));
            Write("BBChanges.xml", NewEntry(here, 1, 1), NewEntry(deleted, 1, 1), NewEntry(other, 2, 1));

            ChangedData data = new ChangedData();
            data.Create();
            Assert.Equal(0, data.Extract(1, 1));
            Assert.Equal(new[] { deleted, here }, Paths(Read("BBExtract.xml")));
            Assert.Equal(new[] { other, here }, Paths(Read("BBBusy.xml")));
            Assert.Equal(0, data.Close());
            Assert.Equal(new[] { other }, Paths(Read("BBChanges.xml")));

            data.Result(ChangedBase.errorChangedDataExtractEmpty);
            using (TextReader reader = new StreamReader(Path.Combine(folder, "BBResult.txt")))
                Assert.Equal(4, reader.Read() - 0x30);
            Assert.False(File.Exists(Path.Combine(folder, "BBResult.tmp")));
        }

        [Fact]
        public void RemoveDropsThePathFromEverySet()
        {
            string a = Path.Combine(items, "a"), b = Path.Combine(items, "b");
            Write("BBChanges.xml", NewEntry(a, 1, 1), NewEntry(a, 2, 1, "2"), NewEntry(b, 1, 1));

            ChangedData data = new ChangedData();
            data.Create();
            Assert.Equal(0, data.Remove(a));
            Assert.Equal(0, data.Close());
            Assert.Equal(new[] { b }, Paths(Read("BBChanges.xml")));
        }

        [Fact]
        public void ChangedListRemovesEveryEntryOfTheSetOrItem()
        {
            ChangedList list = new ChangedList();
            foreach (Entry entry in new[] { NewEntry("/a", 1, 1), NewEntry("/b", 1, 1), NewEntry("/c", 1, 2), NewEntry("/d", 1, 1), NewEntry("/e", 2, 1), NewEntry("/f", 2, 1) })
                list.AddEntry(entry);

            list.RemoveSetItem(1, 1);
            Assert.Equal(new[] { "/c", "/e", "/f" }, Paths(list.Entries));
            Assert.Equal(2, list.RemoveSet(2));
            Assert.Equal(new[] { "/c" }, Paths(list.Entries));
        }

        [Fact]
        public void ChangedListRemovesTheSetsOwnEntryOfAFileInTwoSets()
        {
            ChangedList list = new ChangedList();
            list.AddEntry(NewEntry("/a", 1, 1));
            list.AddEntry(NewEntry("/a", 2, 1));
            Assert.Equal(1, list.RemoveSet(2));
            Assert.Equal(1, list.GetEntry(0).setnum);
        }
    }
}
