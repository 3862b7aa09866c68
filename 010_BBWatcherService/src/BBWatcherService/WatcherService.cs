using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;

namespace BBWatcherService
{
    /// <summary>
    /// The scanless backup service: watches the items of the backup sets, records their file
    /// changes in ChangedData and answers the programs' commands (ChangedExtract).
    /// </summary>
    public class WatcherService : ServiceBase
    {
        ChangedData data;
        List<TALDARENWatcher> watchers = new List<TALDARENWatcher>();

        // set and item selectors sent before extractCommand (ChangedExtract.Extract)
        int setLow, setHigh, itemLow, itemHigh;
        bool itemNext;

        public WatcherService()
        {
            ServiceName = "BBWatcherService";
        }

        static void Main()
        {
            ServiceBase.Run(new WatcherService());
        }

        protected override void OnStart(string[] args)
        {
            data = new ChangedData();
            data.Create();
            data.ReadExtensions();
            data.ReadSets();
            Watch();
        }

        protected override void OnStop()
        {
            Unwatch();
            data.Close();
        }

        protected override void OnCustomCommand(int command)
        {
            data.LogCommand("Custom", command);
            int error = 0;

            // item/50 takes 140-150 and set%50 150-199: a 150 right after the item's base is item/50
            if (command >= 200 && command < 250)
            {
                itemLow = command - 200;
                itemNext = true;
            }
            else if (itemNext && command >= 140 && command <= 150)
            {
                itemHigh = command - 140;
                itemNext = false;
            }
            else if (command >= 150 && command < 200)
                setLow = command - 150;
            else if (command >= 130 && command < 136)
                setHigh = command - 130;
            else if (command == ChangedBase.updateCommand)
            {
                data.ReadExtensions();
                data.ReadSets();
                Unwatch();
                Watch();
                error = data.Update();
            }
            else if (command == ChangedBase.extractCommand)
                error = data.Extract(setHigh * 50 + setLow, itemHigh * 50 + itemLow);
            else if (command == ChangedBase.cancelCommand)
                error = data.Cancel();
            else if (command == ChangedBase.launchCommand)
                data.ThreadBackup();
            else if (command == ChangedBase.promptOnCommand || command == ChangedBase.promptOffCommand)
                data.LogText(command == ChangedBase.promptOnCommand ? "Security prompts on" : "Security prompts off");

            data.Result(error);
            data.LogFlush();
        }

        /// <summary>Watches each item folder, numbering sets and items as ChangedData.ReadSets does.</summary>
        void Watch()
        {
            RegistryKey key = data.GetVersionKey();
            int nextSet = 1;
            foreach (string setName in key.GetSubKeyNames())
            {
                if (setName.IndexOf("Set ", StringComparison.OrdinalIgnoreCase) < 0 || setName.IndexOf("Open -", StringComparison.OrdinalIgnoreCase) >= 0)
                    continue;
                RegistryKey setKey = key.OpenSubKey(setName);
                if (Convert.ToInt32(setKey.GetValue("ItemCount")) > 0)
                {
                    int set = nextSet++;
                    int nextItem = 1;
                    foreach (string itemName in setKey.GetSubKeyNames())
                    {
                        if (itemName.IndexOf("Item ", StringComparison.OrdinalIgnoreCase) < 0)
                            continue;
                        RegistryKey itemKey = setKey.OpenSubKey(itemName);
                        string path = itemKey.GetValue("PathName").ToString();
                        int cut = path.IndexOf("*.*");
                        if (cut >= 0)
                            path = path.Remove(cut);
                        TALDARENWatcher watcher = new TALDARENWatcher();
                        watcher.set = set;
                        watcher.idset = setKey.GetValue("SetID").ToString();
                        watcher.item = nextItem++;
                        watcher.iditem = path + "->" + itemKey.GetValue("BackupPath");
                        itemKey.Close();

                        // ReadSets keeps folder items only
                        if (Directory.Exists(path))
                        {
                            watcher.Path = path;
                            watcher.IncludeSubdirectories = true;
                            watcher.Created += Changed;
                            watcher.Changed += Changed;
                            watcher.Deleted += Changed;
                            watcher.Renamed += Renamed;
                            watcher.EnableRaisingEvents = true;
                            watchers.Add(watcher);
                        }
                    }
                }
                setKey.Close();
            }
            key.Close();
        }

        void Unwatch()
        {
            foreach (TALDARENWatcher watcher in watchers)
                watcher.Dispose();
            watchers.Clear();
        }

        void Changed(object sender, FileSystemEventArgs e)
        {
            Record((TALDARENWatcher)sender, e.FullPath, e.ChangeType.ToString());
        }

        void Renamed(object sender, RenamedEventArgs e)
        {
            Record((TALDARENWatcher)sender, e.OldFullPath, WatcherChangeTypes.Deleted.ToString());
            Record((TALDARENWatcher)sender, e.FullPath, WatcherChangeTypes.Created.ToString());
        }

        /// <summary>Records a change once: a deleted path goes out, a file or a new folder (as FindItem adds one) goes in.</summary>
        void Record(TALDARENWatcher watcher, string path, string change)
        {
            lock (data)
            {
                if (data.SkipExtension(watcher.set, path) || (path == data.lastPath && watcher.set == data.lastSet && watcher.item == data.lastItem && change == data.lastChange))
                    return;
                data.lastPath = path;
                data.lastSet = watcher.set;
                data.lastItem = watcher.item;
                data.lastChange = change;

                if (change == WatcherChangeTypes.Deleted.ToString())
                    data.Remove(path);
                else if (File.Exists(path))
                {
                    FileInfo file = new FileInfo(path);
                    data.Add(change, file.Name, path, path, file.LastWriteTime.ToShortDateString(), file.LastWriteTime.ToShortTimeString(), file.Length / 1024, watcher.set, watcher.idset, watcher.item, watcher.iditem);
                }
                else if (change == WatcherChangeTypes.Created.ToString() && Directory.Exists(path))
                {
                    DirectoryInfo folder = new DirectoryInfo(path);
                    string root = path + Path.DirectorySeparatorChar;
                    data.Add("new", folder.Name, root + "*.*", root, folder.LastAccessTime.ToShortDateString(), folder.LastAccessTime.ToShortTimeString(), 0, watcher.set, watcher.idset, watcher.item, watcher.iditem);
                }
            }
        }
    }
}
