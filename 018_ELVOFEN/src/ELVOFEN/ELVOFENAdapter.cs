/*
 * Plain data holders for a client record and an IT client record. Each class is a set of public
 * fields, almost all strings, with no logic beyond creating collections and sub-objects. Client
 * and ITClient are the roots and build their sub-objects when they are constructed. ClientBase
 * only declares references to its sub-objects, and those stay null until other code assigns them.
 * Values are kept as text, so any numeric, date or yes/no meaning is left to the code that reads
 * and writes these fields.
 */
using System;
using System.Collections;

using ELVOFEN;
using Util;


namespace ELVOFEN  
{
    #region ClientBase Class
    /// <summary>
    /// Aggregate record. Its sub-object fields (CInfo, CRepair, CSecurity, CDataSet, CDevice) have
    /// no initializer, so each is null until assigned. This differs from Client and ITClient, which
    /// create theirs up front.
    /// </summary>
    public class ClientBase
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        /// <summary>
        /// CData and SData are also declared on ClientConfig and ITClientBase, so the same pair of
        /// text fields travels with each of those records.
        /// </summary>
        public string CData;
        public string SData;

        public ClientInfo CInfo;
        public ClientRepair CRepair;
        public ClientSecurity CSecurity;
        public BBDataSet CDataSet;
        public ClientDevice CDevice;
        public string PullTime;
    }
    #endregion

    #region Client Sub Class

    public class ClientInfo
    {
        public bool bFlag;
        public string Status;
        public string Version;
        public string Build;
        public string DefaultConfig;
        public string ConfigID;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;
    }

    /// <summary>
    /// Counts, minutes, days and dates are all stored as strings here, so callers must parse them
    /// and decide what a null or empty value means.
    /// </summary>
    public class ClientSetting
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;
        public string AlwaysAvail;
        public string AutoLaunch;
        public string BackgroundMinutes;
        public string BackgroundCount;
        public string SetCount;
        public string DetailedProgress;
        public string Password;
        public string PassPrompt;
        public string Reminder;
        public string ReminderBackup;
        public string ReminderDays;
        public string ReminderDate;
        public string RestoreFiles;
    }


    /// <summary>
    /// Like the other sub-records, it carries its own databaseID, LocalID and deleteFlag, separate
    /// from the copies held on ClientBase.
    /// </summary>
    public class ClientSetup
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;

        public string BlockNetwork;
        public string BlockSecurity;
        public string ExpandDisk;
        public string ResizeFat32;
        public string InstallGlobal;
        public string InstallSilent;
        public string LaunchBackup;
        public string NoSettingsAccess;
    }

    public class ClientRepair
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;
        public string detailed_log;
        public string polling;
        public string file_total;
        public string resident;
        public string archive;
        public string expand_disk;
        public string resize_fat32;
    }


    /// <summary>
    /// The numbered fields c01 to c27 are plain string slots with no parsing or validation in this
    /// class.
    /// </summary>
    public class ClientSecurity
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;
        public string c01;
        public string c02;
        public string c03;
        public string c04;
        public string c05;
        public string c06;
        public string c07;
        public string c08;
        public string c09;
        public string c10;
        public string c11;
        public string c12;
        public string c13;
        public string c14;
        public string c15;
        public string c16;
        public string c17;
        public string c18;
        public string c19;
        public string c20;
        public string c21;
        public string c22;
        public string c23;
        public string c24;
        public string c25;
        public string c26;
        public string c27;
    }

    /// <summary>
    /// Device identity, firmware and interface details are all kept as text. The ArrayList below is
    /// the only collection in this file.
    /// </summary>
    public class ClientDevice
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;

        public string device_capacity_str;
        public string device_model;
        public string device_number;
        public string device_str;
        public string device_letter;
        public string device_drive_number;

        public string device_firmware_rev;
        public string device_ide_enable;
        public string device_level;
        public string device_ide_option;
        public string device_ide_setting;

        public string device_installed;
        public string device_interface;
        public string device_autolunch;
        public string device_pass_prompt;
        public string device_pass_protect;

        public string device_selected;
        public string device_serial_number;
        public string device_signature;
        public string device_source;

        /// <summary>
        /// Drives is an untyped ArrayList, so elements come back as object and must be cast by
        /// whoever reads them.
        /// </summary>
        public ArrayList Drives;

        public ClientDevice()
        {
            // Created empty here so callers can add drives without first checking for null.
            Drives = new ArrayList();
        }

    }

    /// <summary>
    /// Holds two separate database IDs: configDatabaseID for the configuration itself, and
    /// clientDatabaseID plus clientLocalID for the client it is tied to. One record can therefore
    /// be looked up from either side.
    /// </summary>
    public class ClientConfig
    {
        public bool bFlag;
        public string configDatabaseID;
        public string clientDatabaseID;
        public string clientLocalID;
        public string InfoUseDefaultConfig;
        public string InfoConfigID;

        public string name;
        public string updated;
        public string checkInt;
        public string pullDefault;
        public string pullMax;
        public string pullBump;

        public string CData;
        public string SData;
    }
    #endregion

    /// <summary>
    /// Unlike ClientBase, the three sub-objects below are created together with the Client
    /// instance. They are non-null unless a caller reassigns them. The three file-name strings
    /// start out null.
    /// </summary>
    public class Client
    {
        public string m_sTemplateFileName;
        public string m_sLogFileName;
        public string m_sTempFileName;

        public ClientBase m_CBase = new ClientBase();

        public ClientInfo m_Info = new ClientInfo();
        public ClientSetting m_Settings = new ClientSetting();
        public ClientSetup m_Setup = new ClientSetup();
    }

    #region ITClientBase
    /// <summary>
    /// Mirrors ClientBase's identity and data fields but holds no sub-object references.
    /// </summary>
    public class ITClientBase
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string CData;
        public string SData;
        public string PullTime;
    }
    #endregion

    #region ITClient Sub Class

    public class ITClientInfo
    {
        public bool bFlag;
        public string deleteFlag;
        public string databaseID;
        public string LocalID;
        public string name;
        public string comp;
        public string compMake;
        public string compModel;
        public string user;
        public string OS;
        public string processors;
        public string RAM;
        public string IP;
        public string langID;
        public string useDefaultConfig;
        public string configID;

        
    }

    public class ITClientAgent
    {
        public bool bFlag;
        public string deleteFlag;
        public string databaseID;
        public string LocalID;
        public string name;
        public string useDefaultConfig;
        public string configID;
    }
    #endregion

  
    /// <summary>
    /// Sub-objects are created eagerly with the instance. m_sLogFileName has no initializer and
    /// stays null until set.
    /// </summary>
    public class ITClient
    {
        public string m_sLogFileName;

        //ITClient Sub Classes members
        public ITClientBase m_Base = new ITClientBase();
        public ITClientInfo m_Info = new ITClientInfo();
        public ITClientAgent m_Agent = new ITClientAgent();

    }

}
