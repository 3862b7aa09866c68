using System;
using System.Xml.Serialization;
using System.Collections;

/// <summary>
/// Represents the list of extensions acrosss all volumes.
/// </summary>
[XmlRoot("extensionList")]
public class ExtensionList
{
    // array list to manage the extensions
    private ArrayList listExtensions;

    /// <summary>
    /// Constructor.
    /// </summary>
    public ExtensionList()
    {
        listExtensions = new ArrayList();
    }

    /// <summary>
    /// Returns all the extensions in the list.
    /// </summary>
    [XmlElement("entry")]
    public Extend[] Entries
    {
        get
        {
            Extend[] cArray = new Extend[listExtensions.Count];
            listExtensions.CopyTo(cArray);
            return cArray;
        }

        //Not used, but needed to serialise/deserialise to xml
        set
        {
            if (value == null)
                return;
            Extend[] cArray = (Extend[])value;
            listExtensions.Clear();
            foreach (Extend extension in cArray)
                listExtensions.Add(extension);
        }
    }

    /// <summary>
    /// Returns the number in the list.
    /// </summary>
    public int GetNumber()
    {
        return listExtensions.Count;
    }

    /// <summary>
    /// Gets the number tracked in the Other sections
    /// </summary>
    /// <param name="volume"></param>
    public int GetOtherNumber(string volume)
    {
        int number = 0;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.other == true)
                        number = number + 1;
                }
                else
                { // specific volume
                    if (extended.other == true && extended.volume == volume)
                        number = number + 1;
                }
            }
        }
        catch (Exception) { ;}
        return number;
    }

    public string GetOtherExtension(string volume, int pointer)
    {
        string extension = null;
        int counter = 0;

        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.other == true)
                    {
                        counter = counter + 1;
                        if (counter == pointer)
                        {
                            extension = extended.extension;
                            break;
                        }
                    }
                }
                else
                { // specific volume
                    if (extended.other == true && extended.volume == volume)
                    {
                        counter = counter + 1;
                        if (counter == pointer)
                        {
                            extension = extended.extension;
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception) { ;}
        return extension;
    }
    /// <summary>
    /// Retrieves the entry at the given index.
    /// </summary>
    /// <param name="index"></param>
    public Extend GetEntry(int index)
    {        
        return (Extend)listExtensions[index];
    }

    /// <summary>
    /// Adds a new extension entry into the list.
    /// </summary>
    /// <param name="entry"></param>
    public int AddEntry(Extend entry)
    {
        int ret = 0;
        try
        {
            entry.other = false;
            listExtensions.Add(entry);
        }
        catch (Exception)
        {
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Deletes an entry for the list.
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="volume"></param>
    public int RemoveEntry(string extension, string volume)
    {
        int ret = 0;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                { 
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase))
                    {
                        listExtensions.Remove(extended);
                        index = index - 1;
                    }
                }
                else
                { // specific volume
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase) 
                        && extended.volume.Equals(volume, StringComparison.CurrentCultureIgnoreCase))
                    {
                        listExtensions.Remove(extended);
                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
            ret = 1;
        }
        return ret;
        
    }

    /// <summary>
    /// Gets the total size of a given extension, either by all volumes of just the one specified.
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="volume"></param>
    public long SizeEntry(string extension, string volume)
    {
        long size = 0;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase))
                        size = size + extended.size;
                }
                else
                { // specific volume
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase) && extended.volume.Equals(volume, StringComparison.CurrentCultureIgnoreCase))
                    {
                        size = extended.size;
                        break;
                    }
                }
            }
        }
        catch(Exception)
        {
            size = 0;
        }
        return size;
    }

    /// <summary>
    /// Gets the total number of occurrences of a given extension, either by all volumes of just the one specified.
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="volume"></param>
    public long NumEntry(string extension, string volume)
    {
        long num = 0;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase))
                        num = num + extended.num;
                }
                else
                { // specific volume
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase) && extended.volume.Equals(volume, StringComparison.CurrentCultureIgnoreCase))
                    {
                        num = extended.num;
                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Total size of the excluded extensions.
    /// </summary>
    /// <param name="volume"></param>
    public long TotalEntries(string volume)
    {
        long total = 0;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.excluded)
                        total = total + extended.size;
                }
                else
                { // specific volume
                    if (extended.excluded && extended.volume == volume)
                        total = total + extended.size;
                }
            }
        }
        catch (Exception) {;}
        return total;
    }

    /// <summary>
    /// Checks the extension for exclusion between folders and unallocated.
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="volume"></param>
    public bool CheckEntry(string extension, string volume)
    {
        bool ret = false;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ret = extended.excluded;
                        break;
                    }
                }
                else
                { // specific volume
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase) && extended.volume.Equals(volume, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ret = extended.excluded;
                        break;
                    }
                }
            }
        }
        catch (Exception) {;}
        return ret;
    }

    /// <summary>
    /// Checks whether the extension qualifies as 'Other'.
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="volume"></param>
    public bool OtherEntry(string extension, string volume)
    {
        bool ret = false;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ret = extended.other;
                        break;
                    }
                }
                else
                { // specific volume
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase) && extended.volume.Equals(volume, StringComparison.CurrentCultureIgnoreCase))
                    {
                        ret = extended.other;
                        break;
                    }
                }
            }
        }
        catch (Exception) {;}
        return ret;
    }

    /// <summary>
    /// Places an entry in exclusion and sets the other flag to 'other'
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="volume"></param>
    /// <param name="other"></param>
    public int ControlEntry(string extension, string volume, bool other)
    {
        int ret = 0;
        bool found = false;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase))
                    {
                        extended.excluded = true;
                        extended.other = other;
                        found = true;
                    }
                }
                else
                { // specific volume
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase) && extended.volume.Equals(volume, StringComparison.CurrentCultureIgnoreCase))
                    {
                        extended.excluded = true;
                        extended.other = other;
                        found = true;
                        break;
                    }
                }
            }
            if (!found)
                ret = 1;            
        }
        catch (Exception)
        {
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Releases an entry from exclusion.
    /// </summary>
    /// <param name="extension"></param>
    /// <param name="volume"></param>
    public int ReleaseEntry(string extension, string volume)
    {
        int ret = 0;
        try
        {
            for (int index = 0; index < listExtensions.Count; index++)
            {
                Extend extended = (Extend)listExtensions[index];
                if (volume == null)
                {
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase))
                        extended.excluded = false;
                }
                else
                { // specific volume
                    if (extended.extension.Equals(extension, StringComparison.CurrentCultureIgnoreCase) && extended.volume.Equals(volume, StringComparison.CurrentCultureIgnoreCase))
                    {
                        extended.excluded = false;
                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
            ret = 1;
        }
        return ret;
    }

    /// <summary>
    /// Sorts the entries alphabetically.
    /// </summary>
    public void SortEntries() 
    {
        listExtensions.Sort();
    }
    
}

/// <summary>
/// Represents an extension.
/// </summary>
public class Extend: IComparable
{
    // the extension
    [XmlAttribute("extension")]
    public string extension;
    // the total size of the files found with it
    [XmlAttribute("size")]
    public long size;
    // number of ocurrences
    [XmlAttribute("num")]
    public long num;
    // excluded
    [XmlAttribute("excluded")]
    public bool excluded;
    // volume in which it has been found
    [XmlAttribute("volume")]
    public string volume;
    // determines if the extension qualifies as 'Other'
    [XmlAttribute("other")]
    public bool other;

 
    /// <summary>
    /// Constructor.
    /// </summary>
    public Extend() { }

    /// <summary>
    /// Constructor to create an Entry from standard fields.
    /// </summary>
    /// <param name="Extension"></param>
    /// <param name="Size"></param>
    /// <param name="Num"></param>
    /// <param name="Excluded"></param>
    /// <param name="Volume"></param>
    public Extend(string Extension, long Size, long Num, bool Excluded, string Volume)
    {
        extension = Extension;
        size = Size;
        num = Num;
        excluded = Excluded;
        volume = Volume;
        other = false;
    }

    /// <summary>
    /// Compare an object with the current object.
    /// </summary>
    /// <param name="obj"></param>
    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType()) return false;
        Extend temp = (Extend)obj;

        return (temp.extension.Equals(this.extension, StringComparison.CurrentCultureIgnoreCase) && temp.volume.Equals(this.volume, StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Gets hash code.
    /// </summary>
    public override int GetHashCode()
    {
        return 0;
    }

    /// <summary>
    /// Compares two entities by extension.
    /// </summary>
    /// <param name="obj"></param>
    public int CompareTo(object obj)
    {
        Extend temp = (Extend)obj;
        return string.Compare(this.extension, temp.extension, StringComparison.CurrentCultureIgnoreCase);
    }
}
