/*
 * Wraps several XML document helpers and registry writers behind one object whose XmlType field
 * decides, in every public method, which helper class (XML, ITClientXML or ConfigXML) parses or
 * rewrites a file. Handling a server response runs two passes over the same response file. The
 * first writes each entry's database ID into the registry, at a path found by scanning numbered or
 * enumerated registry keys for a matching local ID. The second removes the listed entries from the
 * client log file and saves it back. Other methods read, insert or strip server authentication
 * data and hashes, and each call builds fresh helpers, so only the constructor-given type, log
 * settings and CUtil persist.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using ITC_RegistryAccess;
using Util;
using GalmeNia;

namespace ELVOFEN {
    /// <summary>
    ///  Exception used internally by the data model API component to get out back to
    ///  the caller in a difficult/complex parsing situation.
    /// </summary>
    
    class ELVOFENException : System.ApplicationException {
        /// <summary>
        /// Only a parameterless constructor is declared, so instances carry the base class's
        /// default message and no inner exception.
        /// </summary>
        public	ELVOFENException() : base() {}
    }

    //
    //  Main class for the TALDAREN data model api that allows access to the TALDAREN data model
    //	for parsing and updating in C# programs.
    //

    public class DMOAPI {
        /// <summary>
        /// Values start at 1, so a zero or default XmlType matches no case in any switch below and
        /// every branch-selected step is skipped.
        /// </summary>
        public enum XmlType {
            kBounceBack = 1,
            kConfig,
            kITClient
        }

        /// <summary>
        /// Also starts at 1; in this class only kBounceBack is passed on, to GetAgentRegPath.
        /// </summary>
        public enum AgentType {
            kBounceBack = 1,
            kCopyTogo
        }

        /// <summary>
        /// Log file name and event log are handed to every helper created below; both stay null
        /// when a constructor without them is used.
        /// </summary>
        string m_LogFileName;
        EventLog m_eventLog;
        /// <summary>
        /// Selects the branch in every switch in this class; being public it can be changed between
        /// calls, and each call reads it afresh.
        /// </summary>
        public DMOAPI.XmlType m_XmlType;

        /// <summary>
        /// Built with no arguments here; the constructors that take a log file name replace it with
        /// one built from that name and event log.
        /// </summary>
        public CUtil m_Util = new CUtil();

        public DMOAPI.AgentType m_AgentType;


        /// <summary>
        /// Defaults to the bounce-back document and agent type; the logging fields stay null and
        /// m_Util keeps its field-initialised instance.
        /// </summary>
        public DMOAPI() {
            m_XmlType = DMOAPI.XmlType.kBounceBack;
            m_AgentType = DMOAPI.AgentType.kBounceBack;
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, but logging is wired into a new CUtil
        /// and into every helper created later.
        /// </summary>
        public DMOAPI(string logFileName, EventLog eventLog) {
            m_LogFileName = logFileName;
            m_eventLog = eventLog;
            m_Util = new CUtil(logFileName, eventLog);
            m_XmlType = DMOAPI.XmlType.kBounceBack;
            m_AgentType = DMOAPI.AgentType.kBounceBack;
        }

        /// <summary>
        /// Uses the given document type with no logging and the field-initialised CUtil.
        /// </summary>
        public DMOAPI(DMOAPI.XmlType type) {
            m_XmlType = type;
            m_AgentType = DMOAPI.AgentType.kBounceBack;
        }

        public DMOAPI(DMOAPI.XmlType type, string logFileName, EventLog eventLog) {
            m_LogFileName = logFileName;
            m_eventLog = eventLog;
            m_Util = new CUtil(logFileName, eventLog);
            m_XmlType = type;
            m_AgentType = DMOAPI.AgentType.kBounceBack;
        }

		/// <summary>
        /// Applies a server response file to the registry and to the client log file
        /// </summary>
        public bool processServerResponseFile(string serverFile, string clientFile) {
            // ret is not changed by either pass, so the result is always true; the registry pass
            // runs first, and each pass parses serverFile on its own.
            bool ret = true;

            UpdateRegistryWithResponseFile(serverFile);
            UpdateClientLogWithResponseFile(serverFile, clientFile);

            return ret;
        }

        public bool IsFileEmpty(string clientFile) {
            bool ret = false;

            // A kConfig type matches no case here, so false is returned without opening the file.
            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    XML clientXml = new XML(m_LogFileName, m_eventLog);

                    ret = clientXml.IsEmptyFile(clientFile);

                    break;
                case DMOAPI.XmlType.kITClient:
                    ITClientXML clientITCXml = new ITClientXML(m_LogFileName, m_eventLog);

                    ret = clientITCXml.IsEmptyFile(clientFile);

                    break;
            }

            return ret;
        }

        /// <summary>
        /// Create delete client message file
        /// </summary>
        public bool CreateDeleteClientFile(string fileName, string clientLID) {
            bool ret = false;

            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    XML clientXml = new XML(m_LogFileName, m_eventLog);

                    // The return value comes only from writing the delete message; the file is
                    // then loaded again with CreateClient and written back through SaveToFile, and
                    // neither result is checked.
                    ret = clientXml.CreateDeleteClientFile(fileName, clientLID);
                    clientXml.CreateClient(fileName);
                    clientXml.SaveToFile(fileName);

                    break;
				// Config and ITClient types create nothing and return false.
				case DMOAPI.XmlType.kConfig:
					break;
                case DMOAPI.XmlType.kITClient:
                    break;
            }

            return ret;
        }

        public bool GetServerAuthenticationFromFile(string serverFile, out string SData) {
            bool ret = false;
            // An out parameter must be assigned on every path, so SData starts null and stays null
            // unless a branch finds data.
            SData = null;

            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    XML clientXml = new XML(m_LogFileName, m_eventLog);
                    clientXml.CreateClient(serverFile);

                    // Success means only that the parsed document holds non-null SData; an empty
                    // string still counts as found.
                    if (clientXml.m_clientObj.m_CBase.SData != null) {
                        SData = clientXml.m_clientObj.m_CBase.SData;
                        ret = true;
                    }

                    break;
                case DMOAPI.XmlType.kITClient:
                    ITClientXML clientITCXml = new ITClientXML(m_LogFileName, m_eventLog);

                    clientITCXml.CreateClient(serverFile);

                    if (clientITCXml.m_ITClientObj.m_Base.SData != null) {
                        SData = clientITCXml.m_ITClientObj.m_Base.SData;
                        ret = true;
                    }

                    break;
				case DMOAPI.XmlType.kConfig:
					ConfigXML configXml = new ConfigXML(m_LogFileName, m_eventLog);

					// Config files are parsed with CreateConfigDom rather than CreateClient, and
					// SData sits directly on the config object rather than on a base member.
					configXml.CreateConfigDom(serverFile);

					if (configXml.m_configObj.SData != null) {
						SData = configXml.m_configObj.SData;
						ret = true;
					}

					break;
            }

            return ret;
        }

        public bool AddServerAuthenticationToFile(string fileName, string SData) {
            bool ret = false;

            // kConfig has no case here, so the method returns false for config files.
            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    XML clientXml = new XML(m_LogFileName, m_eventLog);

                    clientXml.CreateClient(fileName);
                    // The file is saved only when InsertServerHash reports success; when it fails,
                    // this method calls no save.
                    if (clientXml.InsertServerHash(SData)) {
                        ret = true;
                        clientXml.SaveToFile(fileName);
                    }

                    break;
                case DMOAPI.XmlType.kITClient:
                    ITClientXML clientITCXml = new ITClientXML(m_LogFileName, m_eventLog);

                    clientITCXml.CreateClient(fileName);
                    if (clientITCXml.InsertServerHash(SData)) {
                        ret = true;
                        clientITCXml.SaveToFile(fileName);
                    }

                    break;
            }

            return ret;
        }

        public bool AddServerAuthenticationToFileWithoutModificationCData(string fileName, string SData) {
            bool ret = false;

            // Always uses the bounce-back XML helper whatever m_XmlType holds, and leaves the
            // whole load-and-save work to it.
            XML clientXml = new XML(m_LogFileName, m_eventLog);

            ret = clientXml.AddServerAuthenticationToFileWithoutModificationCData(fileName, SData);

            return ret;
        }

        public bool DeleteServerAuthenticationFromFile(string filename) {
            bool ret = false;

            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    XML clientXml = new XML(m_LogFileName, m_eventLog);

                    // Three gates in order: parse, strip the hash, save without inserting one
                    // again; a failure at any step leaves ret false and skips the later steps.
                    if (clientXml.CreateClient(filename)) {
                        if (clientXml.RemoveServerHash()) {
                            ret = clientXml.SaveToFileWithoutInsertHash(filename);
                        }
                    }

                    break;
                case DMOAPI.XmlType.kITClient:
                    ITClientXML clientITCXml = new ITClientXML(m_LogFileName, m_eventLog);

                    if (clientITCXml.CreateClient(filename)) {
                        if (clientITCXml.RemoveServerHash()) {
                            ret = clientITCXml.SaveToFileWithoutInsertHash(filename);
                        }
                    }

                    break;
                case DMOAPI.XmlType.kConfig:
                    ConfigXML configXml = new ConfigXML(m_LogFileName, m_eventLog);

                    // Same chain for config files, parsed with CreateConfigDom.
                    if (configXml.CreateConfigDom(filename)) {
                        if (configXml.RemoveServerHash()) {
                            ret = configXml.SaveToFileWithoutInsertHash(filename);
                        }
                    }

                    break;
            }

            return ret;
        }

        public string GetHashFromFile(string filename) {
            string ret = null;

            // All three named types are handled; null comes back only from the helper itself or
            // for an XmlType value outside the named members.
            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    XML clientXml = new XML(m_LogFileName, m_eventLog);

                    ret = clientXml.GetHashFromFile(filename);

                    break;
                case DMOAPI.XmlType.kITClient:
                    ITClientXML clientITCXml = new ITClientXML(m_LogFileName, m_eventLog);

                    ret = clientITCXml.GetHashFromFile(filename);

                    break;
                case DMOAPI.XmlType.kConfig:
                    ConfigXML configXml = new ConfigXML(m_LogFileName, m_eventLog);

                    ret = configXml.GetHashFromFile(filename);

                    break;
            }

            return ret;
        }

        /// <summary>
        /// Parses the response file and visits its entries in the order GetFirstEntry and
        /// GetNextEntry yield them, writing each one's database ID into the registry; a kConfig
        /// type writes nothing.
        /// </summary>
        void UpdateRegistryWithResponseFile(string serverFile) {
            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    {
                        XML serverXml = new XML(m_LogFileName, m_eventLog);
                        EntryInfo eInfo;

                        serverXml.CreateClient(serverFile);

                        // Replaced by the out argument of GetFirstEntry before it is ever read.
                        eInfo = new EntryInfo();

                        // do-while handles the first entry before GetNextEntry is asked; a
                        // response with no entries skips the loop.
                        if (serverXml.GetFirstEntry(out eInfo)) {
                            do {
                                UpdateRegistryDatabaseID(eInfo);
                            } while (serverXml.GetNextEntry(out eInfo));
                        }
                    }


                    break;
                case DMOAPI.XmlType.kITClient:
                    {
                        ITClientXML serverITCXml = new ITClientXML(m_LogFileName, m_eventLog);
                        EntryInfo eInfo;

                        serverITCXml.CreateClient(serverFile);

                        eInfo = new EntryInfo();

                        // Same walk for ITClient documents, with each entry routed to the ITClient
                        // registry mapping.
                        if (serverITCXml.GetFirstEntry(out eInfo)) {
                            do {
                                Update_ITC_RegistryDatabaseID(eInfo);
                            } while (serverITCXml.GetNextEntry(out eInfo));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Walks the response file depth first and turns each listed entry into a deletion in the
        /// client document, which is loaded once before the walk and saved once after it.
        /// </summary>
        void UpdateClientLogWithResponseFile(string serverFile, string clientFile) {
            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    {
                        XML serverXml = new XML(m_LogFileName, m_eventLog);
                        EntryInfo eInfo;
                        XML clientXml = new XML(m_LogFileName, m_eventLog);

                        serverXml.CreateClient(serverFile);

                        eInfo = new EntryInfo();

                        clientXml.CreateClient(clientFile);
                        if (serverXml.GetFirstEntryDeepFirst(out eInfo)) {
                            do {
                                // For the root entry name only DeleteSimpleChildElements is
                                // called, instead of DeleteEntry; every other entry name is passed
                                // to DeleteEntry.
                                if (eInfo.entryName.CompareTo("bb_client") == 0) {
                                    clientXml.DeleteSimpleChildElements(eInfo);
                                } else {
                                    clientXml.DeleteEntry(eInfo);
                                }
                            } while (serverXml.GetNextEntryDeepFirst(out eInfo));
                        }

                        // Saved even when the response had no entries, so the client file is
                        // rewritten on every call.
                        clientXml.SaveToFile(clientFile);
                    }

                    break;
                case DMOAPI.XmlType.kITClient:
                    {
                        ITClientXML serverXml = new ITClientXML(m_LogFileName, m_eventLog);
                        EntryInfo eInfo;
                        ITClientXML clientXml = new ITClientXML(m_LogFileName, m_eventLog);

                        serverXml.CreateClient(serverFile);

                        eInfo = new EntryInfo();

                        clientXml.CreateClient(clientFile);
                        if (serverXml.GetFirstEntryDeepFirst(out eInfo)) {
                            do {
                                // The ITClient root entry name gets the same child-only deletion
                                // as the bounce-back root.
                                if (eInfo.entryName.CompareTo("taldaren_itclient") == 0) {
                                    clientXml.DeleteSimpleChildElements(eInfo);
                                } else {
                                    clientXml.DeleteEntry(eInfo);
                                }
                            } while (serverXml.GetNextEntryDeepFirst(out eInfo));
                        }

                        clientXml.SaveToFile(clientFile);
                    }

                    break;
            }
        }

        /// <summary>
        /// Maps a bounce-back entry name to a registry path and value name, then writes the
        /// database ID there. Repeating kinds (devices, drives, sets, options, items, schedules,
        /// histories, exclusions) find their path by scanning the registry for the entry's local
        /// ID; an unknown name leaves path null, so nothing is written.
        /// </summary>
        void UpdateRegistryDatabaseID(EntryInfo entryInfo) {
            string path = null;
            string databaseSubKey = null;

            switch(entryInfo.entryName) {
                case "bb_client":
                    // An empty path keeps the guarded write at the end from firing; the ID goes
                    // only through ITSetClientDatabaseID.
                    path = "";
                    databaseSubKey = "Client Database ID";
                    m_Util.ITSetClientDatabaseID(entryInfo.databaseID);
                    break;
                case "bb_client_info":
                    path = "";
                    databaseSubKey = "Client Info Database ID";
                    // Written here unconditionally, even for a null or empty ID, because the empty
                    // path makes the guarded write at the end skip this entry.
                    SetRegVal(path, databaseSubKey, entryInfo.databaseID);
                    break;
                case "bb_client_setting":
                    path = "Settings";
                    databaseSubKey = "Database ID";
                    // This path is non-empty, so when the ID is non-empty the guarded write below
                    // repeats this same write; the setup case behaves the same way.
                    SetRegVal(path, databaseSubKey, entryInfo.databaseID);
                    break;
                case "bb_client_setup":
                    path = "Settings\\Setup";
                    databaseSubKey = "Database ID";
                    SetRegVal(path, databaseSubKey, entryInfo.databaseID);
                    break;
                case "bb_device":
                    path = GetDeviceRegPath(entryInfo);
                    databaseSubKey = "Database ID";
                    break;
                case "bb_client_repair":
                    path = "TechRepair";
                    databaseSubKey = "Database ID";
                    break;
                case "bb_client_security":
                    path = "Security";
                    databaseSubKey = "Database ID";
                    break;
                case "bb_dataset":
                    path = GetDataSetRegPath(entryInfo);
                    databaseSubKey = "Database ID";
                    break;
                case "bb_ds_opts":
                    path = GetDataSetOptionRegPath(entryInfo);
                    databaseSubKey = "Option Database ID";
                    break;
                case "bb_ds_exclusion":
                    {
                        int nExclusionIndex = 0;
                        // Returns both the key and the number of the matching Local ID value; for
                        // example, a match on Local ID2 under Set 3\Exclude Files gives value name
                        // Database ID2 under that key.
                        path = GetExclusionRegPath(entryInfo, out nExclusionIndex);
                        // A null or empty path leaves databaseSubKey null, which the guard below
                        // also rejects.
                        if (path != null && path.Length > 0) {
                            databaseSubKey = "Database ID" + nExclusionIndex.ToString();
                        }
                    }
                    break;
                case "bb_ds_history":
                    path = GetHistoryRegPath(entryInfo);
                    databaseSubKey = "Database ID";
                    break;
                case "bb_ds_item":
                    path = GetItemRegPath(entryInfo);
                    databaseSubKey = "Database ID";
                    break;
                case "bb_ds_schedule":
                    path = GetScheduleRegPath(entryInfo);
                    databaseSubKey = "Database ID";
                    break;
                case "bb_dv_drive":
                    path = GetDriveRegPath(entryInfo);
                    databaseSubKey = "Database ID";
                    break;
            }


            // The final write needs a non-empty path, value name and ID; a lookup that found no
            // match returns null and so writes nothing.
            if (path != null && path.Length > 0 && databaseSubKey != null && databaseSubKey.Length > 0 && entryInfo.databaseID != null && entryInfo.databaseID.Length > 0) {
                SetRegVal(path, databaseSubKey, entryInfo.databaseID);
            }

        }

        /// <summary>
        /// Same mapping scheme for ITClient entries, with the agent key path supplied by CUtil
        /// instead of a registry scan.
        /// </summary>
        void Update_ITC_RegistryDatabaseID(EntryInfo entryInfo) {
            string path = null;
            string databaseSubKey = null;

            switch(entryInfo.entryName) {
                case "taldaren_itclient":
                    path = "";
                    databaseSubKey = "Client Database ID";
                    // An ID of "-1" is not passed to ITSetClientDatabaseID; databaseID must be
                    // non-null here because CompareTo is called on it directly.
                    if (entryInfo.databaseID.CompareTo("-1") != 0) {
                        m_Util.ITSetClientDatabaseID(entryInfo.databaseID);
                    }
                    break;
                case "itclient_info":
                    path = "";
                    databaseSubKey = "ITClient Info Database ID";
                    SetRegVal(path, databaseSubKey, entryInfo.databaseID);
                    break;
                case "itclient_agent":
                    // The agent path is always looked up for the bounce-back agent type, whatever
                    // m_AgentType holds.
                    path = m_Util.GetAgentRegPath(AgentType.kBounceBack);
                    databaseSubKey = "Database ID";
                    break;
            }


            if (path != null && path.Length > 0 && databaseSubKey != null && databaseSubKey.Length > 0 && entryInfo.databaseID != null && entryInfo.databaseID.Length > 0) {
                SetRegVal(path, databaseSubKey, entryInfo.databaseID);
            }

        }

        /// <summary>
        /// Bounce-back writes go through the shared instance from CRegistryAccess.GetInstance,
        /// ITClient writes through a new CITCRegistryAccess per call, and kConfig writes nothing.
        /// </summary>
        void SetRegVal(string path, string key, string Val) {
            CRegistryAccess regAccess;
            CITCRegistryAccess regITCAccess;

            switch(m_XmlType) {
                case DMOAPI.XmlType.kBounceBack:
                    regAccess = CRegistryAccess.GetInstance();
                    regAccess.SetAppValue(path, key, Val);
                    break;
                case DMOAPI.XmlType.kITClient:
                    regITCAccess = new CITCRegistryAccess();
                    regITCAccess.SetAppValue(path, key, Val);
                    break;
            }
        }

        /// <summary>
        /// Scans Set 1, Set 2 and so on, returning the first set key whose Local ID equals the
        /// entry's local ID, or null. The scan stops at the first set with no Local ID, so
        /// numbering must be unbroken: with Set 1 and Set 3 but no Set 2, Set 3 is never examined.
        /// </summary>
        string GetDataSetRegPath(EntryInfo entryInfo) {
            bool bFound = false;
            string retPath = null;
            int tryCount = 0;

            CRegistryAccess regAccess = CRegistryAccess.GetInstance();

            do {
                // Pre-increment makes the first key Set 1, not Set 0.
                retPath = "Set " + (++tryCount).ToString();

                Object result = regAccess.GetAppValue(retPath, "Local ID", false);

                if (result == null) {
                    break;
                } else {
                    // String.CompareTo compares by current culture, not ordinally, and a zero
                    // result counts as a match; localID must be non-null.
                    if (entryInfo.localID.CompareTo(result.ToString()) == 0) {
                        bFound = true;
                        break;
                    }
                }

            } while (!bFound);


            if (!bFound) {
                retPath = null;
            }

            return retPath;
        }


        /// <summary>
        /// Same scan as GetDataSetRegPath, but it matches on the Option Local ID value and returns
        /// the set key itself.
        /// </summary>
        string GetDataSetOptionRegPath(EntryInfo entryInfo) {
            bool bFound = false;
            string retPath = null;
            int tryCount = 0;

            CRegistryAccess regAccess = CRegistryAccess.GetInstance();

            do {
                retPath = "Set " + (++tryCount).ToString();

                Object result = regAccess.GetAppValue(retPath, "Option Local ID", false);

                if (result == null) {
                    break;
                } else {
                    if (entryInfo.localID.CompareTo(result.ToString()) == 0) {
                        bFound = true;
                        break;
                    }
                }

            } while (!bFound);


            if (!bFound) {
                retPath = null;
            }

            return retPath;
        }


        /// <summary>
        /// Walks Set N\Exclude Files keys in order. Each key must hold a value named by its own set
        /// number (1 under Set 1, 2 under Set 2), and its absence ends the whole scan. Within a
        /// key, Local ID1, Local ID2 and so on are read until one is missing or matches, and a
        /// match returns the key plus that number in nExclusionIndex.
        /// </summary>
        string GetExclusionRegPath(EntryInfo entryInfo, out int nExclusionIndex) {
            bool bFound = false;
            string retPath = null;
            int tryCount = 0;

            CRegistryAccess regAccess = CRegistryAccess.GetInstance();
            nExclusionIndex = 0;
            do {
                retPath = "Set " + (++tryCount).ToString();
                retPath += "\\Exclude Files";
                Object result = regAccess.GetAppValue(retPath, tryCount.ToString(), false);
                if (result == null) {
                    break;
                } else {
                    // Reset for each set, so the index reported belongs to the set that matched.
                    nExclusionIndex = 0;
                    do {
                        result = regAccess.GetAppValue(retPath, "Local ID" + (++nExclusionIndex).ToString(), false);
                        if (result == null) {
                            break;
                        }
                        if (entryInfo.localID.CompareTo(result.ToString()) == 0) {
                            bFound = true;
                            break;
                        }
                    } while (!bFound);
                }
            } while (!bFound);



            // With no match the path becomes null but nExclusionIndex keeps the last number tried;
            // the caller uses it only when the path is non-empty.
            if (!bFound) {
                retPath = null;
            }

            return retPath;
        }

        /// <summary>
        /// Two-level scan: for each Set N that has a Local ID, the keys Set N\Item 1, Item 2 and so
        /// on are checked until one has no Local ID, and the first item whose Local ID matches is
        /// returned, for example Set 2\Item 3. The set's own Local ID is only a presence check and
        /// is never compared.
        /// </summary>
        string GetItemRegPath(EntryInfo entryInfo) {
            bool bFound = false;
            string retPath = null;
            string curPath = null;
            int trySetCount = 0;
            int tryItemCount = 0;
            CRegistryAccess regAccess = CRegistryAccess.GetInstance();

            do {
                curPath = "Set " + (++trySetCount).ToString();

                Object result = regAccess.GetAppValue(curPath, "Local ID", false);

                if (result == null) {
                    break;
                }

                // Item numbering restarts at 1 for each set.
                tryItemCount = 0;

                do {
                    retPath = curPath + (@"\Item " + (++tryItemCount).ToString());
                    result = regAccess.GetAppValue(retPath, "Local ID", false);
                    if (result == null) {
                        break;
                    }
                    if (entryInfo.localID.CompareTo(result.ToString()) == 0) {
                        bFound = true;
                        break;
                    }

                } while (!bFound);

            } while (!bFound);


            if (!bFound) {
                retPath = null;
            }

            return retPath;
        }

        /// <summary>
        /// Each set has one schedule key, Set N\Schedule; the scan ends at the first set whose
        /// schedule has no Local ID, even if later sets have one.
        /// </summary>
        string GetScheduleRegPath(EntryInfo entryInfo) {
            bool bFound = false;
            string retPath = null;
            string curPath = null;
            int trySetCount = 0;
            CRegistryAccess regAccess = CRegistryAccess.GetInstance();

            do {
                curPath = "Set " + (++trySetCount).ToString();
                retPath = curPath + @"\Schedule";


                Object result = regAccess.GetAppValue(retPath, "Local ID", false);

                if (result == null) {
                    break;
                } else {
                    if (entryInfo.localID.CompareTo(result.ToString()) == 0) {
                        bFound = true;
                        break;
                    }
                }


            } while (!bFound);


            if (!bFound) {
                retPath = null;
            }

            return retPath;
        }

        /// <summary>
        /// Compares the entry's local ID with the string GetHistoryDateFormat returns for Set
        /// N\LastBackup, returning that LastBackup path on a match. Each set is compared before its
        /// existence is checked: only after a mismatch is SetName read on Set N, and a missing
        /// SetName ends the scan.
        /// </summary>
        string GetHistoryRegPath(EntryInfo entryInfo) {
            bool bFound = false;
            string retPath = null;
            string curPath = null;
            string firstBackup;
            int trySetCount = 0;
            CRegistryAccess regAccess = CRegistryAccess.GetInstance();

            do {
                curPath = "Set " + (++trySetCount).ToString();
                retPath = curPath + @"\LastBackup";
                firstBackup = m_Util.GetHistoryDateFormat(retPath);


                // String.CompareTo(null) returns a positive value, so a null from
                // GetHistoryDateFormat counts as a mismatch rather than throwing.
                if (entryInfo.localID.CompareTo(firstBackup) == 0) {
                    bFound = true;
                    break;
                } else {
                    Object result = regAccess.GetAppValue(curPath, "SetName", false);

                    if (result == null) {
                        break;
                    }
                }

            } while (!bFound);


            if (!bFound) {
                retPath = null;
            }

            return retPath;
        }

        /// <summary>
        /// Enumerates the subkeys of Device by zero-based index rather than by numbered names,
        /// returning Device\ plus the first subkey whose Local ID matches.
        /// </summary>
        string GetDeviceRegPath(EntryInfo entryInfo) {
            bool bFound = false;
            string retPath = null;
            CRegistryAccess regAccess = CRegistryAccess.GetInstance();
            int tryCount = 0;

            do {
                // Post-increment makes the first index 0; a null name is taken as the end of the
                // enumeration.
                retPath = regAccess.EnumerateRegKey("Device", tryCount++, true);
                if (retPath == null) {
                    break;
                }
                retPath = "Device" + "\\" + retPath;

                Object returnObj = regAccess.GetAppValue(retPath, "Local ID", true);

                // A device key without a Local ID is skipped rather than ending the scan, unlike
                // the numbered Set scans.
                if (returnObj != null) {
                    if (entryInfo.localID.CompareTo(returnObj.ToString()) == 0) {
                        bFound = true;
                        break;
                    }
                }
            } while (!bFound);



            if (!bFound) {
                retPath = null;
            }

            return retPath;
        }

        /// <summary>
        /// Two-level enumeration: every subkey of every Device subkey is checked, giving paths such
        /// as Device\A\B, and the first whose Local ID matches is returned.
        /// </summary>
        string GetDriveRegPath(EntryInfo entryInfo) {
            bool bFound = false;
            string retPath = null;
            CRegistryAccess regAccess = CRegistryAccess.GetInstance();
            int deviceCount = 0;
            int driveCount = 0;

            string devicePath;
            do {
                devicePath = regAccess.EnumerateRegKey("Device", deviceCount++, true);
                if (devicePath == null) {
                    break;
                }
                devicePath = "Device" + "\\" + devicePath;

                // Drive index restarts at 0 for each device.
                driveCount = 0;

                do {
                    retPath = regAccess.EnumerateRegKey(devicePath, driveCount++, true);

                    // Ends only the drive scan for this device; the outer loop moves on to the
                    // next device.
                    if (retPath == null) {
                        break;
                    }

                    retPath = devicePath + "\\" + retPath;

                    Object returnObj = regAccess.GetAppValue(retPath, "Local ID", true);

                    if (returnObj != null) {
                        if (entryInfo.localID.CompareTo(returnObj.ToString()) == 0) {
                            bFound = true;
                            break;
                        }
                    }
                } while (!bFound);

            } while (!bFound);



            if (!bFound) {
                retPath = null;
            }

            return retPath;
        }
    }
}
