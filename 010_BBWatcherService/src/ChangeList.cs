using System;
using System.Xml.Serialization;
using System.Collections;
using System.IO;

/// <summary>
/// Represents the list of changes recorded.
/// </summary>
[XmlRoot("changedList")]
public class ChangedList
{
    // array list to manage the changes recorded
    private ArrayList listChanges;

    /// <summary>
    /// Constructor.
    /// </summary>
    public ChangedList() 
    {
        listChanges = new ArrayList();
    }

    /// <summary>
    /// Returns all the changes in the list.
    /// </summary>
    [XmlElement("entry")]
    public Entry[] Entries
    {
        get
        {
            Entry[] cArray = new Entry[listChanges.Count];
            listChanges.CopyTo(cArray);
            return cArray;
        }

        //Not used, but needed to serialise/deserialise to xml
        set
        {
            if (value == null)
                return;
            Entry[] cArray = (Entry[])value;
            listChanges.Clear();
            foreach (Entry entry in cArray)
                listChanges.Add(entry);
        }
    }

    /// <summary>
    /// Returns the number of changes in the list.
    /// </summary>
    public int GetNumber()
    {
        return listChanges.Count;
    }

    /// <summary>
    /// Retrieves the entry at the given index.
    /// </summary>
    /// <param name="index"></param>
    public Entry GetEntry(int index)
    {
        return (Entry)listChanges[index];
    }

    /// <summary>
    /// Adds a new change entry into the list.
    /// </summary>
    /// <param name="entry"></param>
    public int AddEntry(Entry entry)
    {
        int ret = 0;
        try
        {
            listChanges.Add(entry);
        }
        catch (Exception)
        {
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Deletes an entry
    /// </summary>
    /// <param name="entry"></param>
    public int RemoveEntry(Entry entry)
    {
        int ret = 0;
        try
        {
            listChanges.Remove(entry);
        }
        catch (Exception)
        {
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Returns the changecount for a given entry
    /// </summary>
    /// <param name="entry"></param>
    public int CountEntry(Entry entry)
    {
        int ret = 0;
        try
        {
            for (int index = 0; index < listChanges.Count; index++)
            {
                Entry en = (Entry)listChanges[index];
                if (en.Equals(entry))
                {
                    ret = en.changecount;
                    break;
                }

            }
        }
        catch(Exception)
        {
            ret = 0;
        }
        return ret;
    }

    /// <summary>
    /// Removes an item from a set in the refresh set
    /// </summary>
    /// <param name="setNum"></param>
    /// <param name="itemNum"></param>
    public void RemoveSetItem(int setNum, int itemNum)
    {
        for (int index = 0; index < listChanges.Count; index++)
        {
            Entry en = (Entry)listChanges[index];
            if (en.setnum == setNum && en.itemnum == itemNum)
            {
                listChanges.RemoveAt(index);
                index = index - 1;
            }
        }
    }

    /// <summary>
    /// Removes a set from the refresh set
    /// </summary>
    /// <param name="setNum"></param>
    public int RemoveSet(int setNum)
    {
        int num = 0;
        for (int index = 0; index < listChanges.Count; index++)
        {
            Entry en = (Entry)listChanges[index];
            if (en.setnum == setNum)
            {
                listChanges.RemoveAt(index);
                num = num + 1;
                index = index - 1;
            }
        }
        return num;
    }

    /// <summary>
    /// Sorts the entries alphabetically.
    /// </summary>
    public void SortEntries()
    {
        listChanges.Sort();
    }

}

/// <summary>
/// Represents a changed entity.
/// </summary>
public class Entry: IComparable
{
    // name
    [XmlAttribute("name")]
    public string name;
    // path to node
    [XmlAttribute("path")]
    public string path;
    // root folder
    [XmlAttribute("root")]
    public string root;
    // last changed date
    [XmlAttribute("date")]
    public string date;
    // last changed time
    [XmlAttribute("time")]
    public string time;
    // size
    [XmlAttribute("size")]
    public long size;
    // set number where it is included
    [XmlAttribute("setnum")]
    public int setnum;
    // set id where it is included
    [XmlAttribute("setid")]
    public string setid;
    // item reference in set
    [XmlAttribute("itemnum")]
    public int itemnum;
    // id of item within the set
    [XmlAttribute("itemid")]
    public string itemid;
    // number of times the file has changed since it was last output to a set.
    [XmlAttribute("changecount")]
    public int changecount;
    /// <summary>
    /// Constructor.
    /// </summary>
    public Entry()
    {
    }

    /// <summary>
    /// Constructor to create an Entry from standard fields.
    /// </summary>
    public Entry(string Name, string Path, string Root, string Date, string Time, long Size, int SetNum, string SetID, int ItemNum, string ItemID, int ChangeCount)
    {
        name = Name;
        path = Path;
        root = Root;
        date = Date;
        time = Time;
        size = Size;
        setnum = SetNum;
        setid = SetID;
        itemnum = ItemNum;
        itemid = ItemID;
        changecount = ChangeCount;
    }

    /// <summary>
    /// Constructor that creates an entry from a filepath
    /// </summary>
    /// <param name="Path"></param>
    /// <param name="SetNum"></param>
    /// <param name="ItemNum"></param>
    public Entry(string Path, int SetNum, int ItemNum)
    {
        FileInfo file = new FileInfo(Path);
        if (file.Exists)
        {
            name = file.Name;
            DateTime dt = file.LastWriteTime;
            date = dt.Date.ToString();
            time = dt.TimeOfDay.ToString();
            size = file.Length / 1024;
        }
        else
        {
            name = "";
            date = "";
            time = "";
            size = 0;
        }
        path = Path;
        root = Path;
        setnum = SetNum;
        setid = SetNum.ToString();
        itemnum = ItemNum;
        itemid = Path;
        changecount = 1;
    }


    /// <summary>
    /// Compare an object with the current object.
    /// </summary>
    /// <param name="obj"></param>
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType()) return false;
        Entry that = (Entry)obj;

        return (this.itemid == that.itemid 
            && this.path == that.path);
    }

    /// <summary>
    /// Gets hash code.
    /// </summary>
    public override int GetHashCode()
    {
        return 0;
    }

    /// <summary>
    /// Compares two entities by path.
    /// </summary>
    /// <param name="obj"></param>
    public int CompareTo(object obj)
    {
        Entry that = (Entry)obj;
        return string.Compare(this.path, that.path);
    }
}
