/*
 * Declares plain data holders for entries, data sets with their options and schedule, and update
 * requests for devices, unique complex elements and data sets. Apart from the bFlag booleans,
 * every field is a string or an ArrayList, so numbers and switches are held as text. Sequential
 * layout keeps each struct's fields in declared order in memory.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace ELVOFEN
{
    [StructLayout(LayoutKind.Sequential)]
    public struct EntryInfo
    {
        /// <summary>
        /// In a default-constructed EntryInfo every string field is null, not empty, so readers
        /// must allow for null.
        /// </summary>
        public string entryName;
        public string databaseID;
        public string localID;
        public string entryValue;
    }

	#region     ===ModifyData===
    [StructLayout(LayoutKind.Sequential)]
    public struct DataSetInfo
    {
        public bool bFlag;                  //是否被修改过

        /// <summary>数据集在库中的ID</summary>
        public string databaseID;
        /// <summary>数据集在数据集列表中的ID</summary>
        public string LocalID;
        /// <summary>如果是删除数据集，该项为真</summary>
        public string deleteFlag;
        /// <summary>数据集名称</summary>
        public string Name;
        /// <summary>
        /// Opts and Schedule are nested structs, so copying a DataSetInfo copies them too, while
        /// the three ArrayList fields stay shared between the copies.
        /// </summary>
        public DataSetOptions Opts;
        public DataSetSchedule Schedule;
        /// <summary>
        /// ArrayList holds untyped objects, so element types are not checked here and readers must
        /// cast each item.
        /// </summary>
        public ArrayList Exclusions;
        public ArrayList Items;
        public ArrayList Historys; 
    }

    /// <summary> 备份数据集下的选项结构 </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DataSetOptions
    {
        public bool	 bFlag;
        

        public string databaseID;
        public string LocalID;
        public string deleteFlag;
        public string Background;
        public string Compress;
        public string CompressLevel;
        public string CompressType;
        public string Enable;
        public string Encryption;
        public string EncryptionLevel;
        public string EncryptionType;
        public string ItemCount;
        public string ShutDown;
        public string Synchro;
        public string System;
        public string Unattended;
        public string Verify;
        public string Version;
    }

    /// <summary> 数据集下的排程结构 </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DataSetSchedule
    {
        public bool	bFlag;
       

        public string databaseID;
        public string LocalID;
        public string deleteFlag;
        public string Type;
        public string Data;
    }
	#endregion
	
	#region     ===ModifyDevice===
    [StructLayout(LayoutKind.Sequential)]
    public struct UpdateDeviceData
    {
        public string DeviceDBID;
        public string DeviceLCID;
        public string ParentType;
        public string ParentDBID;
        public string ParentLCID;
        public string ElementName;
        public string NewValue;
    }

    /// <summary>
    /// Unlike the device and data set variants, this request has no ID pair of its own and is
    /// located only through its parent's type and IDs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct UpdateUniqueComplexElementData
    {
        public string ParentType;
        public string ParentDBID;
        public string ParentLCID;
        public string ElementName;
        public string NewValue;

    }

    [StructLayout(LayoutKind.Sequential)]
    public struct UpdateDataSetData
    {
        public string DataSetDBID;
        public string DataSetLCID;
        public string ParentType;
        public string ParentDBID;
        public string ParentLCID;
        public string ElementName;
        public string NewValue;
    }
	#endregion
}
