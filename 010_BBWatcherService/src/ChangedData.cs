/*
 * Keeps a saved list of changed-path entries, grouped by set and item numbers, and hands them out
 * one set and item at a time through hidden XML files. Create loads the list from datafile and
 * Close writes it back. Add, Remove and FindItem change the list, and each method that reads or
 * changes theList does so under lock(this). ReadSets must run before Update: it fills a 1-based
 * SetArray from the registry, and Update renumbers or drops entries by matching their set and item
 * ids against it. Extract moves one set and item's entries into extractfile and records those
 * still present in busyfile; Cancel reads busyfile back, may restore entries, and deletes both
 * files.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Linq;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Security.Principal;
using System.Threading;
using System.IO;
using Microsoft.Win32;


// ============================================================================================

public class ChangedData : ChangedBase
   {
   /// <summary>
   /// The in-memory change list; Create loads it, Close saves it, and every read or change happens
   /// inside lock(this).
   /// </summary>
   private ChangedList theList;

   /// <summary>
   /// One backup item read from the registry; ReadSets fills a slot only when the item's path is an
   /// existing directory, so other slots keep null ids.
   /// </summary>
   private struct ItemData
      {
      public int    setindex;
      public string setid;
      public int    itemindex;
      public string itemid;
      public string itempath;
      };

   /// <summary>
   /// numitems comes from the registry's ItemCount, and ItemArray gets numitems + 1 slots so items
   /// are indexed from 1.
   /// </summary>
   private struct SetData
      {
      public int numitems;
      public ChangedData.ItemData[] ItemArray;
      };

   /// <summary>
   /// Indexed from 1 to numberSets, and slot 0 is never filled; sets whose ItemCount is 0 take no
   /// slot, so later sets move down.
   /// </summary>
   private ChangedData.SetData[] SetArray;
   /// <summary>
   /// Stays 0 until ReadSets runs; with 0, Update finds no match for any entry and removes them
   /// all.
   /// </summary>
   private int numberSets;
   private Thread backupThread;

   /// <summary>
   /// Cancel resets lastPath, lastSet and lastItem but leaves lastChange as it is.
   /// </summary>
   public string lastPath;
   public int    lastSet;
   public int    lastItem;
   public string lastChange;


   // ==========================================
   // Constructor

   public ChangedData()
      {
      // The log is opened first because LogVersion and LogInfo write to it.
      LogOpen ();

      LogVersion ();
      LogInfo ();
      LogFlush ();
      }


   // ------------------------------------------
   // ------------------------------------------

   public override void Create()
      {
      LogText ("Create");

      XmlSerializer ser;

      lock (this)
         {
         ser = new XmlSerializer (typeof(ChangedList));

         // Any failure to read or parse datafile, including its absence on a first run, leaves an
         // empty list instead of an exception.
         try
            {
            using (TextReader reader = new StreamReader (datafile))
               {
               theList = (ChangedList)ser.Deserialize (reader);
               reader.Close();
               }
            }
         catch
            {
            theList = new ChangedList();
            }
         }
      }

   // ------------------------------------------
   // ------------------------------------------

   public override int Close()
      {
      int error = 0;

      LogText ("Close");

      // When pathOK is false nothing is saved and 0 is returned.
      if (pathOK)
         {
         XmlSerializer ser;

         lock (this)
            {
            ser = new XmlSerializer (typeof(ChangedList));

            try
               {
               // The file is deleted first because the last save left it hidden, and on Windows
               // opening a hidden file for create-and-overwrite throws
               // UnauthorizedAccessException.
               File.Delete (datafile);

               using (TextWriter writer = new StreamWriter (datafile))
                  {
                  ser.Serialize (writer, theList);
                  writer.Close();
                  }

               File.SetAttributes (datafile, File.GetAttributes (datafile) | FileAttributes.Hidden);
               }
            catch
               {
               // Any failure in deleting, writing or setting attributes gives this code.
               error = errorChangedDataClose;
               }
            }
         }

      LogFlush ();
      return (error);
      }

   // ------------------------------------------
   // ------------------------------------------

   public override int Extract (int setnum,int itemnum)
      {
      LogText ("Extract set "+setnum.ToString() + " item " + itemnum.ToString());

      int error = 0;

      ChangedList extractList = null;
      ChangedList busyList = null;

      XmlSerializer extractSerializer = new XmlSerializer (typeof(ChangedList));
      XmlSerializer busySerializer = new XmlSerializer (typeof(ChangedList));

      lock (this)
         {
         try
            {
            extractList = new ChangedList();

            // Removed up front so a failed extraction never leaves an earlier extract file behind.
            File.Delete (extractfile);

            // A missing or unreadable busy file starts an empty busy list; otherwise earlier busy
            // entries are merged with this extraction's.
            try
               {
               using (TextReader reader = new StreamReader (busyfile))
                  {
                  busyList = (ChangedList)busySerializer.Deserialize (reader);
                  reader.Close();
                  }
               }
            catch
               {
               busyList = new ChangedList();
               }

            // n is the count before any removal and is used by the first two passes.
            int n = theList.GetNumber();


            //----------------------------------------------------
            // Find and remove file entries for folders in set
            //----------------------------------------------------

            LogText ("Begin Folder Check");

            for (int i = 0; i < n; i++)
               {
               Entry folderEntry = theList.GetEntry (i);

               // A path ending in "*.*" marks a whole-folder entry. Other entries of the same set
               // and item whose path contains its root are collapsed onto that root with size 0:
               // with root "C:\Docs\", an entry "C:\Docs\a.txt" gets path "C:\Docs\".
               if (folderEntry.setnum == setnum && folderEntry.itemnum == itemnum && folderEntry.path.EndsWith ("*.*"))
                  {
                  for (int j = 0; j < n; j++)
                     {
                     Entry innerEntry = theList.GetEntry (j);

                     if (innerEntry.setnum == setnum && innerEntry.itemnum == itemnum && innerEntry.path != folderEntry.path && innerEntry.path.Contains (folderEntry.root))
                        {
                        LogText ("Duplicate Entry Found: " + innerEntry.path);

                        innerEntry.path = folderEntry.root;
                        innerEntry.size = 0;
                        }
                     }
                  }
               }

            LogText ("End Folder Check");
            LogText ("Begin Extraction");


            //----------------------------------------------------
            // Build extract list for selected set
            //----------------------------------------------------

            for (int i = 0; i < n; i++)
               {
               Entry p = theList.GetEntry (i);

               // Every entry of the chosen set and item goes into the extract list; error is
               // reassigned on each match, so it holds the last matched entry's result when the
               // loop ends.
               if (p.setnum == setnum && p.itemnum == itemnum)
                  {
                  error = extractList.AddEntry (p);

                  if (error == 0)
                     {
                     // An entry is kept busy while its root exists as a file, or as a directory
                     // with a nonzero recorded size; otherwise it is taken out of the busy list.
                     if (File.Exists(p.root) || (Directory.Exists(p.root) && p.size > 0))
                        {
                        error = busyList.AddEntry (p);
                        }
                     else
                        {
                        error = busyList.RemoveEntry (p);
                        }
                     }
                  }
               }

            LogText ("End Extraction");
            LogText ("Begin Database Removal");


            //----------------------------------------------------
            // Remove selected entries
            //----------------------------------------------------

            if (error == 0)
               {
               for (int i = 0; i < n; i++)
                  {
                  Entry p = theList.GetEntry (i);

                  if (p.setnum == setnum && p.itemnum == itemnum)
                     {
                     if (error == 0)
                        {
                        error = theList.RemoveEntry (p);
                        }

                     if (error == 0)
                        {
                        n = theList.GetNumber();
                        // After each removal the count is refreshed and i is set to -1, so the
                        // loop's i++ restarts the scan at 0 over the shifted list; the scan ends
                        // once no matching entry remains or RemoveEntry fails.
                        i = -1;
                        }
                     }
                  }
               }

            LogText ("End Database Removal");
            LogText ("Begin Sort");

            // Only the extract copy is sorted; theList keeps its order.
            extractList.SortEntries();

            LogText ("End Sort");
            }
         catch
            {
            // Any exception while reading, checking or removing gives this code, and the write
            // steps below then write nothing because error is nonzero.
            error = errorChangedDataExtractCreate;
            }



         //----------------------------------------------------
         // Write entries extract file
         //----------------------------------------------------

         try
            {
            LogText ("Begin Write Extraction");

            // With an earlier error nothing is written and that error is kept;
            // errorChangedDataExtractWrite is used only when no list exists and no error was set.
            if (extractList != null && error == 0)
               {
               TextWriter writer = new StreamWriter (extractfile);
               extractSerializer.Serialize (writer, extractList);
               writer.Close();

               File.SetAttributes (extractfile, File.GetAttributes (extractfile) | FileAttributes.Hidden);

               try
                  {
                  // Grants the Everyone account full control, so any account can read, change or
                  // delete the file; AddFileSecurity already swallows its own failures.
                  AddFileSecurity (extractfile, "Everyone", FileSystemRights.FullControl, AccessControlType.Allow);
                  }
               catch
                  {
                  }
               }
            else
               {
               if (error == 0)
                  {
                  error = errorChangedDataExtractWrite;
                  }
               }

            LogText ("End Write Extraction");


            //----------------------------------------------------
            // Write entries in busy file
            //----------------------------------------------------

            LogText ("Begin Write Busy List");

            if (busyList != null && error == 0)
               {
               // Deleted first for the same hidden-file reason as datafile in Close.
               File.Delete (busyfile);

               TextWriter writer = new StreamWriter (busyfile);
               busySerializer.Serialize (writer, busyList);
               writer.Close();

               File.SetAttributes (busyfile, File.GetAttributes (busyfile) | FileAttributes.Hidden);

               try
                  {
                  AddFileSecurity (busyfile, "Everyone", FileSystemRights.FullControl, AccessControlType.Allow);
                  }
               catch
                  {
                  }
               }
            else
               {
               if (error == 0)
                  {
                  error = errorChangedDataExtractEmpty;
                  }
               }

            LogText ("End Write Busy List");
            }
         catch
            {
            // A failure while writing either file gives this code; an extract file written before
            // the busy file failed stays on disk.
            error = errorChangedDataExtractUpdate;
            }
         }

      return (error);
      }


   // ------------------------------------------
   // ------------------------------------------

   public override int Cancel()
      {
      LogText ("Cancel");
      LogFlush ();

      int error = 0;

      lastPath   = null;
      lastSet    = 0;
      lastItem   = 0;

      XmlSerializer ser = new XmlSerializer (typeof(ChangedList));

      lock (this)
         {
         try
            {
            // With no busy file nothing is pending, and only the deletes below run.
            if (File.Exists (busyfile))
               {
               ChangedList busyList;
               using (TextReader reader = new StreamReader (busyfile))
                  {
                  busyList = (ChangedList)ser.Deserialize (reader);
                  reader.Close();
                  }

               int n = busyList.GetNumber();

               bool extracting = false;

               for (int i = 0; i < n; i++)
                  {
                  Entry p = busyList.GetEntry (i);

                  // One busy entry whose path still exists as a file is enough to treat the
                  // extraction as unfinished.
                  if (File.Exists (p.path))
                     {
                     extracting = true;
                     LogText ("file left: ");
                     LogText (p.path);
                     break;
                     }
                  }

               if (extracting)
                  {
                  for (int i = 0; i < n; i++)
                     {
                     Entry p = busyList.GetEntry (i);

                     // Entries whose root still exists go back into theList, removing any matching
                     // entry before adding, the same pattern Add uses.
                     if (File.Exists (p.root) || Directory.Exists (p.root))
                        {
                        theList.RemoveEntry (p);
                        theList.AddEntry (p);
                        }
                     }
                  }
               }

            error = 0;
            }
         catch
            {
            error = errorChangedDataCancelBusy;
            }



         //---------------------
         // Delete busy file
         //---------------------

         try
            {
            // Both files are deleted even after a read failure, so the pending extraction is
            // cleared.
            File.Delete (busyfile);
            File.Delete (extractfile);
            }
         catch
            {
            // A delete failure is reported only when the read step succeeded, so the earlier error
            // wins.
            if (error == 0)
               {
               error = errorChangedDataCancelDelete;
               }
            }
         }

      return (error);
      }

   // ------------------------------------------
   // ------------------------------------------

   public int FindItem (string path, int setnum, int itemnum, string setid, string itemid, bool recurse)
      {
      int error = 0;
      bool found = false;

      // With no sets loaded nothing is searched or added and 0 is returned.
      if (numberSets > 0)
         {
         // Sets and items are indexed from 1, as ReadSets fills them, and only itemid is compared;
         // when ReadSets calls this, the current item's slot is filled after the call, so only
         // earlier items can match.
         for (int s = 1; s <= numberSets && !(found); s++)
            {
            int numitems = SetArray[s].numitems;

            if (numitems > 0)
               {
               for (int i = 1; i <= numitems && !(found); i++)
                  {
                  if (SetArray[s].ItemArray[i].itemid == itemid)
                     {
                     found = true;
                     }
                  }
               }
            }


         // Only an unknown item whose path is an existing directory is added, as a "new" entry of
         // size 0 stamped with the folder's last access time.
         if (!(found) && Directory.Exists(path))
            {
            DirectoryInfo dInfo       = new DirectoryInfo (path);
            DateTime fileDateTime     = dInfo.LastAccessTime;
            string fileShortDate      = fileDateTime.ToShortDateString();
            string fileShortTime      = fileDateTime.ToShortTimeString();
            string operation          = "new";
            string name               = dInfo.Name;
            long size                 = 0;
            string root               = path;
            string file               = "*.*";


            // The length test keeps a drive root such as "C:\" (3 characters) without the
            // wildcard, while "D:\Work\" becomes "D:\Work\*.*", the folder form Extract looks for;
            // no separator is inserted.
            if (recurse && path.Length > 3)
               {
               path += file;
               }

            error = Add (operation, name, path, root, fileShortDate, fileShortTime, size, setnum, setid, itemnum, itemid);
            }
         }

      return (error);
      }

   // ------------------------------------------
   // ------------------------------------------

   public void ReadSets()
      {
      int nextSet  = 0;
      int nextItem = 0;
      string setId;
      string itemId;

      RegistryKey key = GetVersionKey();
      // SetCount must exist: a missing value leaves value null, and calling ToString on it throws.
      object value = key.GetValue("SetCount");
      string words = value.ToString();
      numberSets = Convert.ToInt32 (words);

      if (numberSets > 0)
         {
         SetArray = new ChangedData.SetData [numberSets + 1];

         nextSet = 1;

         RegistryKey k;
         object o;
         string w;
         int n;
         int current;

         foreach (string setName in key.GetSubKeyNames())
            {
            // A subkey counts as a set when its name contains "Set " anywhere, ignoring case, and
            // does not contain "Open -".
            if (setName.IndexOf ("Set ", StringComparison.OrdinalIgnoreCase) >= 0 && setName.IndexOf ("Open -", StringComparison.OrdinalIgnoreCase) < 0)
               {
               k = key.OpenSubKey (setName);
               o = k.GetValue ("ItemCount");
               w = o.ToString();
               n = Convert.ToInt32 (w);

               // Sets with ItemCount 0 are skipped without using a slot.
               if (n > 0)
                  {
                  SetArray[nextSet].ItemArray = new ChangedData.ItemData [n+1];
                  nextItem = 1;

                  current = nextSet;
                  nextSet++;
                  SetArray[current].numitems = n;

                  o = k.GetValue ("SetID");
                  setId = o.ToString();

                  foreach (string itemName in k.GetSubKeyNames())
                     {
                     if (itemName.IndexOf ("Item ", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                        RegistryKey itemKey = k.OpenSubKey (itemName);

                        o = itemKey.GetValue ("PathName");
                        w = o.ToString();
                        // Cuts the path at the first "*.*", so "C:\Docs\*.*" becomes "C:\Docs\"; a
                        // path without it is kept whole.
                        int cut = w.IndexOf("*.*");
                        string itemPath = cut < 0 ? w : w.Remove(cut);

                        // Item numbers follow the order of matching subkeys, starting at 1, and
                        // advance even when the directory is missing.
                        int currentItem = nextItem;
                        nextItem++;

                        o = itemKey.GetValue ("BackupPath");
                        // The id joins the item path and its BackupPath value with "->"; Update
                        // and FindItem match items by this string.
                        itemId = itemPath + "->" + o.ToString();

                        LogSetItem (current, currentItem, itemId);

                        if (Directory.Exists (itemPath))
                           {
                           // recurse is false, so the folder entry is added with the bare path and
                           // no "*.*".
                           FindItem (itemPath,current,currentItem,setId,itemId,false);

                           SetArray[current].ItemArray[currentItem].setindex = current;
                           SetArray[current].ItemArray[currentItem].itemindex = currentItem;
                           SetArray[current].ItemArray[currentItem].setid = setId;
                           SetArray[current].ItemArray[currentItem].itemid = itemId;
                           SetArray[current].ItemArray[currentItem].itempath = itemPath;
                           }

                        itemKey.Close();
                        }
                     }
                  }

               k.Close();
               }
            }
         }

      key.Close();
      }


   // ------------------------------------------
   // ------------------------------------------

   public void DoBackup()
      {
      LaunchBackup (true,false);
      }

   /// <summary>
   /// Runs DoBackup on a new thread and returns at once; backupThread holds only the most recently
   /// started thread.
   /// </summary>
   public void ThreadBackup()
      {
      backupThread = new Thread (new ThreadStart (this.DoBackup));
      backupThread.Start ();	
      }


   // ------------------------------------------
   // ------------------------------------------

   public override int Update()
      {
      int error = 0;

      LogText ("Update");
      LogVersion ();
      LogInfo ();


      //----------------------
      // Reset Pending Items
      //----------------------

      Cancel ();


      // Cancel runs first, outside this lock and under its own, so pending busy entries are back
      // in theList before renumbering.
      lock (this)
         {
         int n = theList.GetNumber();

         for (int i = 0; i < n; i++)
            {
            Entry p = theList.GetEntry (i);
            bool ok = false;

            // Each entry is matched by setid and itemid against every loaded slot; a match at
            // another position rewrites the entry's set and item numbers to that slot.
            for (int s = 1; s <= numberSets; s++)
               {
               int itemCount = SetArray[s].numitems;

               for (int j = 1; j <= itemCount; j++)
                  {
                  if (SetArray[s].ItemArray[j].setid == p.setid && SetArray[s].ItemArray[j].itemid == p.itemid)
                     {
                     ok = true;

                     if (p.setnum != s || p.itemnum != j)
                        {
                        theList.RemoveEntry (p);

                        p.setnum  = s;
                        p.itemnum = j;

                        theList.AddEntry (p);
                        // i-- makes the loop visit index i again, because removing and re-adding
                        // the entry shifts the ones after it.
                        i--;
                        }
                     }
                  }
               }

            // Entries whose ids match no loaded item are dropped; n-- and i-- keep the loop on the
            // entry that shifted into that index.
            if (!(ok))
               {
               theList.RemoveEntry (p);
               n--;
               i--;
               }
            }
         }

      return (error);
      }


   // ------------------------------------------
   // ------------------------------------------

   public static void AddFileSecurity (string FileName, string Account, FileSystemRights Rights, AccessControlType ControlType )
      {
      // Exceptions are swallowed, so a failed rule change leaves the file's rights as they were
      // and the caller is not told.
      try
         {
         FileInfo fileInfo = new FileInfo (FileName);
         FileSecurity fileSecurity = fileInfo.GetAccessControl();
         fileSecurity.AddAccessRule (new FileSystemAccessRule(Account, Rights, ControlType));
         fileInfo.SetAccessControl(fileSecurity);
         }
      catch
         {
         }
      }

   // ------------------------------------------
   // ------------------------------------------

   public override void Result (int error)
      {
      LogError ("Result",error);

      // Both deletes ignore failure; resultfile must be gone because FileInfo.MoveTo throws when
      // the destination exists, and tempfile may be a hidden leftover.
      try
         {
         File.Delete (tempfile);
         }
      catch
         {
         }

      try
         {
         File.Delete (resultfile);
         }
      catch
         {
         }


      // The code is written to the temporary file and then moved, so resultfile appears only after
      // its content is complete and closed.
      TextWriter tw = new StreamWriter (tempfile);
      tw.WriteLine (error);
      tw.Close();

      File.SetAttributes (tempfile, File.GetAttributes (tempfile) | FileAttributes.Hidden);

      try
         {
         AddFileSecurity (tempfile, "Everyone", FileSystemRights.FullControl, AccessControlType.Allow);
         }
      catch
         {
         }

      FileInfo fileInfo = new FileInfo (tempfile);
      fileInfo.MoveTo (resultfile);
      }


   // ------------------------------------------
   // ------------------------------------------

   public override int Add (string change, string name, string path, string root, string date, string time, long size, int setNum, string setID, int itemNum, string itemID)
      {
      int error = 0;

      lock (this)
         {
         // This entry, with count 0, is used only to look up how many matching entries are already
         // recorded.
         Entry p = new Entry (name, path, root, date, time, size, setNum, setID, itemNum, itemID, 0);
         int n = theList.CountEntry (p);
         // The stored entry carries that count plus one: if CountEntry returns 2, the new entry
         // gets 3, and the old one is removed first so only the newest stays.
         n++;

         theList.RemoveEntry (p);

         p = new Entry (name, path, root, date, time, size, setNum, setID, itemNum, itemID, n);
         error = theList.AddEntry (p);
         }

      // Only positive list errors become errorChangedDataAddFailure; zero and negative values are
      // returned as they are.
      if (error > 0)
         {
         error = errorChangedDataAddFailure;
         }

      return (error);
      }

   // ------------------------------------------
   // ------------------------------------------

   public override int Remove (string path)
      {
      int error = 0;

      try
         {
         int n;

         lock (this)
            {
            n = theList.GetNumber();

            // Every entry whose path equals path exactly is removed; after each removal n is
            // refreshed and i-- revisits the index the next entry moved into.
            for (int i = 0; i < n; i++)
               {
               Entry p = theList.GetEntry (i);

               if (p.path == path)
                  {
                  theList.RemoveEntry (p);
                  n = theList.GetNumber();
                  i--;
                  }
               }
            }
         }
      catch
         {
         error = errorChangedDataRemove;
         }
      
      return (error);
      }

   // ------------------------------------------
   // ------------------------------------------

   public bool SkipExtension (int set, string file)
      {
      bool skip = false;
      // file must be at least one character long or Substring throws; its first character is taken
      // as the drive letter.
      string drive = file.Substring (0, 1);

      // Only the set numbered extensionsSetNumber is filtered; any other set returns false.
      if (set == extensionsSetNumber)
         {
         string extension = GetExtension (file);

         // Files with no extension are never skipped.
         if (extension == null)
            {
            return (false);
            }

         string systemDrive = SystemDriveLetter();

         // On the system drive only files that UserFile accepts can be skipped; others return
         // false before CheckExtension runs.
         if (drive == systemDrive)
            {
            bool user = UserFile (file);

            if (!user)
               {
               return (false);
               }
            }

         skip = CheckExtension (extension, drive);
         }

      return (skip);
      }


   // ------------------------------------------
   // ------------------------------------------

   public override void LogOpen()
      {
      try
         {
         // A failure to open the service log is ignored, so the constructor does not throw from
         // here.
         LogAppend (servicelog);
         }
      catch
         {
         }
      }

   // ------------------------------------------
   // ------------------------------------------

   public override void LogVersion()
      {
      try
         {
         // If logger is null, lock itself throws ArgumentNullException, which the catch absorbs,
         // so nothing is written.
         lock (logger)
            {
            if (logger != null)
               {
               logger.WriteLine (GetTime() + " BBWatcherService " + versioncode);
               }
            }
         }
      catch
         {
         }

      LogFlush ();
      }

   // ------------------------------------------
   // ------------------------------------------

   public void LogCommand (string text,int command)
      {
      try
         {
         // Same null handling as LogVersion, but there is no flush here, so the line may stay
         // buffered until a later LogFlush.
         lock (logger)
            {
            if (logger != null)
               {
               logger.WriteLine (GetTime() + " " + text + " command: " + command.ToString());
               }
            }
         }
      catch
         {
         }
      }

   // ------------------------------------------
   // ------------------------------------------

   public int LogActivity (string text)
      {
      int error = 0;

      try
         {
         string data = GetTime() + " " + text + Environment.NewLine;
         // Appends straight to activitylog, opening and closing the file on each call without
         // going through logger; write failures are ignored and 0 is always returned.
         File.AppendAllText (activitylog, data);
         }
      catch
         {
         }

      return (error);
      }
   }
