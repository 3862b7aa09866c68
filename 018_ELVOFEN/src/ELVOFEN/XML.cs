/*
 * Keeps one client record XML document in memory (m_doc, with the navigator m_nav), created as a
 * file or loaded from one, and edits it through typed add, update and delete calls. Add calls
 * build a complete complex element from an object and append it under the bb_client root. Update
 * calls split an object into one request per non-empty field and pass each to
 * ChangeOrAppendClientData, ChangeOrAppendDataSetData or ChangeOrAppendDeviceData, which find or
 * create the owning node and then replace or append the child. Saving hashes the schema-normalised
 * document into a cdata element, writes and normalises the file, then removes cdata again. A
 * document must be created or loaded before any other call.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Data;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace ELVOFEN
{

	public class XML
	{
		/// <summary>
		/// Name of the single root element. CreateFile, CreateTamplateClientLogFile and
		/// CreateDeleteClientFile write CLIENT_ID and PULL_TIME as attributes of this root and the
		/// client local id as its first child. CLIENT_ID is also used as a child element name: the
		/// info, setting, setup, repair, security, device and dataset builders write a
		/// taldaren_itclient_id child holding DELETE_FLAG when an object's deleteFlag is exactly the
		/// lower-case text true.
		/// </summary>
		public const String BB_CLIENT = "bb_client";
		public const String CLIENT_ID = "taldaren_itclient_id";
		public const String CLIENT_LID = "taldaren_itclient_lid";
		public const String PULL_TIME = "pull_time";
		/// <summary>
		/// cdata holds the hash this class computes in InsertClientHash. sdata holds server data
		/// added by AddServerAuthenticationToFileWithoutModificationCData or InsertServerHash. Both
		/// sit directly under the root, and RemoveClientHash and RemoveServerHash depend on that
		/// because they remove through DocumentElement.RemoveChild. IsEmptyFile does not count
		/// either of them as content.
		/// </summary>
		public const String CDATA = "cdata";
		public const String SDATA = "sdata";

		/// <summary>
		/// Each client section below has the same layout when its Create...Element method builds
		/// it: the section element, an id attribute (the ..._ID constant) written only when a
		/// database id exists, a ..._LID child with the local id, an optional delete marker, and
		/// then one child per non-empty value. GetNameOfIDAttribute and GetLocalIDName map every
		/// section name to these two constants, so a new section type must be added to both
		/// switches and to IsComplexNode.
		/// </summary>
		public const String CLIENT_INFO = "bb_client_info";
		public const String CLIENT_INFO_STATUS = "client_info_status";
		public const String CLIENT_INFO_VERSION = "client_info_version";
		public const String CLIENT_INFO_BUILD = "client_info_build";
		public const String CLIENT_INFO_USE_DEFAULT_CONFIG = "client_info_use_default_config";
		public const String CLIENT_INFO_CONFIG_ID = "client_info_config_id";
		public const String CLIENT_INFO_ID = "client_info_id";
		public const String CLIENT_INFO_LID = "client_info_lid";

		/// <summary>
		/// Setting values are plain strings. Neither the create path nor the update path parses or
		/// range-checks them, so a value such as a minute count is stored exactly as the trimmed
		/// text the caller supplied.
		/// </summary>
		public const String CLIENT_SETTING = "bb_client_setting";
		public const String CLIENT_SETTING_ID = "csetting_id";
		public const String CLIENT_SETTING_LID = "csetting_lid";
		public const String CLIENT_SETTING_ALWAYS_AVAIL = "csetting_always_avail";
		public const String CLIENT_SETTING_AUTOLAUNCH = "csetting_autolaunch";
		public const String CLIENT_SETTING_BGRD_MINUTES = "csetting_bgrd_minutes";
		public const String CLIENT_SETTING_DETAILED_PROGRESS = "csetting_detailed_progress";
		public const String CLIENT_SETTING_PASSWORD = "csetting_password";
		public const String CLIENT_SETTING_PASS_PROMPT = "csetting_pass_prompt";
		public const String CLIENT_SETTING_REMINDER = "csetting_reminder";
		public const String CLIENT_SETTING_REMINDER_BACKUP = "csetting_reminder_backup";
		public const String CLIENT_SETTING_REMINDER_DAYS = "csetting_reminder_days";
		public const String CLIENT_SETTING_REMINDER_DATE = "csetting_reminder_date";
		public const String CLIENT_SETTING_RESTORE_FILES = "csetting_restore_files";
		public const String CLIENT_SETTING_BACKGROUND_COUNT = "csetting_bgrd_count";
		public const String CLIENT_SETTING_SET_COUNT = "csetting_set_count";

		/// <summary>
		/// Setup section. It is created and updated with the same pattern as the setting section,
		/// and only fields whose trimmed text is non-empty are written.
		/// </summary>
		public const String CLIENT_SETUP = "bb_client_setup";
		public const String CLIENT_SETUP_ID = "csetup_id";
		public const String CLIENT_SETUP_LID = "csetup_lid";
		public const String CLIENT_SETUP_BLOCK_NETWORK = "csetup_block_network";
		public const String CLIENT_SETUP_BLOCK_SECURITY = "csetup_block_security";
		public const String CLIENT_SETUP_EXPAND_DISK = "csetup_expand_disk";
		public const String CLIENT_SETUP_RESIZE_FAT32 = "csetup_resize_fat32";
		public const String CLIENT_SETUP_INSTALL_GLOBAL = "csetup_install_global";
		public const String CLIENT_SETUP_INSTALL_SILENT = "csetup_install_silent";
		public const String CLIENT_SETUP_LAUNCH_BACKUP = "csetup_launch_backup";
		public const String CLIENT_SETUP_NOSETTING_ACCESS = "csetup_nosetting_access";

		public const String CLIENT_REPAIR = "bb_client_repair";
		public const String CLIENT_REPAIR_ID = "client_repair_id";
		public const String CLIENT_REPAIR_LID = "client_repair_lid";
		public const String CLIENT_REPAIR_DETAILED_LOG = "client_repair_detailed_log";
		/// <summary>
		/// The element name written for this constant is client_repair_pulling, so lookups must go
		/// through the constant and not through a name built from its identifier.
		/// </summary>
		public const String CLIENT_REPAIR_POLLING = "client_repair_pulling";
		public const String CLIENT_REPAIR_FILE_TOTAL = "client_repair_file_total";
		public const String CLIENT_REPAIR_RESIDENT = "client_repair_resident";
		public const String CLIENT_REPAIR_ARCHIVE = "client_repair_archive";
		public const String CLIENT_REPAIR_FADING = "client_repair_fading";

		public const String CLIENT_SECURITY = "bb_client_security";
		public const String CLIENT_SECURITY_ID = "client_security_id";
		public const String CLIENT_SECURITY_LID = "client_security_lid";

		/// <summary>
		/// CreateSecurityElement writes c01 to c27 in this numeric order, and UpdateSecurityData
		/// updates them one element at a time. The class gives them no meaning beyond the element
		/// name.
		/// </summary>
		public const String SECURITY_C01 = "c01";
		public const String SECURITY_C02 = "c02";
		public const String SECURITY_C03 = "c03";
		public const String SECURITY_C04 = "c04";
		public const String SECURITY_C05 = "c05";
		public const String SECURITY_C06 = "c06";
		public const String SECURITY_C07 = "c07";
		public const String SECURITY_C08 = "c08";
		public const String SECURITY_C09 = "c09";
		public const String SECURITY_C10 = "c10";
		public const String SECURITY_C11 = "c11";
		public const String SECURITY_C12 = "c12";
		public const String SECURITY_C13 = "c13";
		public const String SECURITY_C14 = "c14";
		public const String SECURITY_C15 = "c15";
		public const String SECURITY_C16 = "c16";
		public const String SECURITY_C17 = "c17";
		public const String SECURITY_C18 = "c18";
		public const String SECURITY_C19 = "c19";
		public const String SECURITY_C20 = "c20";
		public const String SECURITY_C21 = "c21";
		public const String SECURITY_C22 = "c22";
		public const String SECURITY_C23 = "c23";
		public const String SECURITY_C24 = "c24";
		public const String SECURITY_C25 = "c25";
		public const String SECURITY_C26 = "c26";
		public const String SECURITY_C27 = "c27";

		/// <summary>
		/// Device section. Unlike the other client sections it can contain complex bb_dv_drive
		/// children, which CreateDeviceElement appends after the device's simple values.
		/// </summary>
		public const String CLIENT_DEVICE = "bb_device";
		public const String DEVICE_ID = "device_id";
		public const String DEVICE_LID = "device_lid";
		public const String DEVICE_CAPACITY_STR = "device_capacity_str";
		public const String DEVICE_MODEL = "device_model";
		public const String DEVICE_NUMBER = "device_number";
		public const String DEVICE_STR = "device_str";
		public const String DEVICE_LETTER = "device_letter";
		public const String DEVICE_DRIVE_NUMBER = "device_drive_number";
		public const String DEVICE_FIRMWARE_REV = "device_firmware_rev";
		public const String DEVICE_IDE_ENABLE = "device_ide_enable";
		/// <summary>
		/// The element name written for DEVICE_LEVEL is device_ide_level.
		/// </summary>
		public const String DEVICE_LEVEL = "device_ide_level";
		public const String DEVICE_IDE_OPTION = "device_ide_option";
		public const String DEVICE_IDE_SETTING = "device_ide_setting";
		public const String DEVICE_INSTALLED = "device_installed";
		public const String DEVICE_INTERFACE = "device_interface";
		public const String DEVICE_AUTOLUNCH = "device_autolunch";
		public const String DEVICE_PASS_PROMPT = "device_pass_prompt";
		public const String DEVICE_PASS_PROTECT = "device_pass_protect";
		public const String DEVICE_SELECTED = "device_selected";
		public const String DEVICE_SERIAL_NUMBER = "device_serial_number";
		public const String DEVICE_SIGNATURE = "device_signature";
		public const String DEVICE_SOURCE = "device_source";

		/// <summary>
		/// Drive elements sit inside a bb_device element and never directly under the root.
		/// ChangeOrAppendDeviceData and AppendDeviceChildElement find the owning device by its
		/// local id or database id before they add a drive.
		/// </summary>
		public const String DV_DRIVE = "bb_dv_drive";
		public const String DRIVE_ID = "drive_id";
		public const String DRIVE_LID = "drive_lid";
		public const String DRIVE_LETTER = "drive_letter";
		public const String DRIVE_CAPACITY = "drive_capacity";
		public const String DRIVE_FREESPACE = "drive_freespace";

		/// <summary>
		/// Dataset section. It is the only complex element that nests several kinds of complex
		/// elements: options, schedule, exclusions, items and histories. Datasets are direct
		/// children of the root, and LocateDataSetNode depends on that.
		/// </summary>
		public const String BB_DATASET = "bb_dataset";
		public const String DATASET_ID = "dataset_id";
		public const String DATASET_LID = "dataset_lid";
		public const String DATASET_NAME = "dataset_name";

		/// <summary>
		/// Options children. Both CreateDataSetOptionsElement and UpdateDSOptionsData write the
		/// compress level and type, and the encrypt level and type, only when the matching compress
		/// or encrypt value is present.
		/// </summary>
		public const String DS_OPTS = "bb_ds_opts";
		public const String DSO_BACKGROUND = "dso_background";
		public const String DSO_COMPRESS = "dso_compress";
		public const String DSO_COMPRESS_LEVEL = "dso_compress_level";
		public const String DSO_COMPRESS_TYPE = "dso_compress_type";
		public const String DSO_ENABLE = "dso_enable";
		public const String DSO_ENCRYPT = "dso_encrypt";
		public const String DSO_ENCRYPT_LEVEL = "dso_encrypt_level";
		public const String DSO_ENCRYPT_TYPE = "dso_encrypt_type";
		public const String DSO_ITEM_COUNT = "dso_item_count";
		public const String DSO_SHUTDOWN = "dso_shutdown";
		public const String DSO_SYNCHRO = "dso_syncro";
		public const String DSO_SYSTEM = "dso_system";
		public const String DSO_UNATTENDED = "dso_unattended";
		public const String DSO_VERIFY = "dso_verify";
		public const String DSO_VERSIONS = "dso_versions";
		public const String DSO_ID = "dso_id";
		public const String DSO_LID = "dso_lid";

		/// <summary>
		/// Exclusion and item elements can repeat within one dataset, each identified by its own
		/// local id. AddNewDataSet creates options and schedule at most once.
		/// </summary>
		public const String DS_EXCLUSION = "bb_ds_exclusion";
		public const String DS_EXCLUSION_PATHS = "ds_exclusion_path";
		public const String DS_EXCLUSION_ID = "ds_exclusion_id";
		public const String DS_EXCLUSION_LID = "ds_exclusion_lid";

		public const String DS_SCHEDULE = "bb_ds_schedule";
		public const String DS_SCHEDULE_DATA = "ds_schedule_data";
		public const String DS_SCHEDULE_TYPE = "ds_schedule_type";
		public const String DS_SCHEDULE_ID = "ds_schedule_id";
		public const String DS_SCHEDULE_LID = "ds_schedule_lid";

		public const String DS_ITEM = "bb_ds_item";
		public const String DS_ITEM_SOURCE = "ds_item_source";
		public const String DS_ITEM_TARGET = "ds_item_target";
		public const String DS_ITEM_ID = "ds_item_id";
		public const String DS_ITEM_LID = "ds_item_lid";

		/// <summary>
		/// A newly created history element has neither an id attribute nor a local id child. Its
		/// date child plays the role of the local id, because GetLocalIDName maps DS_HISTORY to
		/// DS_HISTORY_DATE, so the lookup methods cannot tell apart two histories with the same
		/// date.
		/// </summary>
		public const String DS_HISTORY = "bb_ds_history";
		public const String DS_HISTORY_ID = "ds_history_id";
		public const String DS_HISTORY_DATE = "ds_history_date";
		public const String DS_HISTORY_STATUS = "ds_history_status";
		public const String DS_HISTORY_TOTAL_FILES = "ds_history_total_files";
		public const String DS_HISTORY_PERFORMANCE = "ds_history_performance";

		/// <summary>
		/// Namespace of every element created or searched here. CreateFile declares it as the
		/// root's default namespace, and lookups pass it to MoveToFollowing, SelectChildren and
		/// SelectDescendants, so an element with the right name in another namespace is not found.
		/// </summary>
		public const String NS3 = "http://taldarenBBSchema";

		const String NS1 = "http://www.ns1.org";
		const String NS2 = "http://www.ns2.org";

		/// <summary>
		/// Bare file name. The constructors prefix it with the application install folder to form
		/// m_schemaFileName.
		/// </summary>
		private const String SCHEMA_FILENAME = "bbclient_schema.xsd";
		/// <summary>
		/// The client the current file describes. CreateNewClient and CreateTemplateFile take it
		/// from the caller before the file is written, because CreateFile and
		/// CreateTamplateClientLogFile read its database id and local id. CreateClient instead
		/// creates a new one and fills it from the loaded root.
		/// </summary>
		public Client m_clientObj;
		/// <summary>
		/// Every CreateNavObj call replaces this with a new document, so node references obtained
		/// earlier still point into the previous document after a reload.
		/// </summary>
		public XmlDocument m_doc;	//This is the XML document
		/// <summary>
		/// A shared cursor. GetClientInfo, GetFirstEntry, GetNextEntry and the deep-first pair all
		/// move it, so interleaving those calls changes where each one continues from.
		/// </summary>
		public XPathNavigator m_nav;	//This is the nav object used for the XML docuemnt

		/// <summary>
		/// Full path of the schema. It stays null when the install folder lookup returns nothing;
		/// ApplySchemaToFile then fails while opening the schema, logs the exception and leaves its
		/// target file as written.
		/// </summary>
		private String m_schemaFileName;

		//Format for dates
		public const String DATETIME_FORMAT = "yyyy-MM-dd hh:mm:ss tt";

		//Special constants
		public const string DELETE_FLAG = "-1";

		//Utility class
		private Util.CUtil m_Util = new Util.CUtil();
		/// <summary>
		/// Set only by the second constructor and null otherwise. The same pair is passed to CUtil
		/// and to the registry helper for their logging.
		/// </summary>
		private String m_LogFileName;
		private System.Diagnostics.EventLog m_eventLog;

		/// <summary>
		/// Constructor for this class
		/// </summary>
		public XML()
		{
			// This constructor uses the parameterless helper constructors, so neither helper
			// receives a log file name or an event log.
			ITC_RegistryAccess.CITCRegistryAccess cra = new ITC_RegistryAccess.CITCRegistryAccess();
			String schemaDirectory = cra.GetAppInstallFolder();
			if ((schemaDirectory != null) && (schemaDirectory.Length > 0))
			{
				// Example: an install folder X gives X\bbclient_schema.xsd. A separator is always
				// added, so a folder value that already ends in a backslash produces a doubled
				// one.
				m_schemaFileName = schemaDirectory + "\\";
				m_schemaFileName += SCHEMA_FILENAME;
			}
		}//end of constructor

		/// <summary>
		/// Stores the log sinks before building the helpers, so messages from this instance, from
		/// CUtil and from the registry lookup all go to the same log file and event log.
		/// </summary>
		public XML(String logFileName, System.Diagnostics.EventLog eventLog)
		{
			m_LogFileName = logFileName;
			m_eventLog = eventLog;
			// Replaces the CUtil created by the field initialiser with one bound to the given log
			// sinks.
			m_Util = new Util.CUtil(logFileName, eventLog);
			ITC_RegistryAccess.CITCRegistryAccess cra = new ITC_RegistryAccess.CITCRegistryAccess(logFileName, eventLog);
			String schemaDirectory = cra.GetAppInstallFolder();
			if ((schemaDirectory != null) && (schemaDirectory.Length > 0))
			{
				m_schemaFileName = schemaDirectory + "\\";
				m_schemaFileName += SCHEMA_FILENAME;
			}
		}//end of constructor
		#region External Methods

		/// <summary>
		/// Creates a new client log file
		/// </summary>
		/// <param name="clientObj">An instance of the Client class with the minimal data about the client </param>
		/// <returns>Returns true if file name created succesfully otherwise false</returns>
		public bool CreateNewClient(Client clientObj)
		{
			bool returnValue = true;
			m_clientObj = clientObj;
			// m_clientObj must be assigned first because CreateFile reads the client's ids from
			// it. If the client has no non-empty local id, CreateFile returns false and no
			// document is loaded into m_doc.
			if (! CreateFile(clientObj.m_sLogFileName))
			{
				returnValue = false;
			}
			else
			{
				// Reloading the newly written file produces m_doc and m_nav for the add and update
				// calls that follow. The result of CreateNavObj is not checked here.
				CreateNavObj(clientObj.m_sLogFileName);
			}
			return returnValue;
		}//end of CreateNewClient

		/// <summary>
		/// Unlike CreateNewClient, the template path loads the file even when the client has no
		/// local id, and the method returns true in every case.
		/// </summary>
		public bool CreateTemplateFile(Client clientObj)
		{
			bool returnValue = true;
			m_clientObj = clientObj;
			CreateTamplateClientLogFile(clientObj.m_sLogFileName);
			CreateNavObj(clientObj.m_sLogFileName);

			return returnValue;
		}

		/// <summary>
		/// Creates a client from a client log file
		/// </summary>
		/// <param name="sFileName">The file name of the client log file</param>
		/// <returns>Returns true if success otherwise false</returns>
		public bool CreateClient(String sFileName)
		{
			bool returnValue = true;
			// Before GetClientInfo reads the root's children, CreateNavObj has already removed the
			// first cdata element from the loaded document.
			if (! CreateNavObj(sFileName))
			{
				returnValue = false;
			}
			else
			{
				// A new Client replaces any earlier m_clientObj. GetClientInfo fills its database
				// id from the root's taldaren_itclient_id attribute, and its local id, cdata and sdata
				// from the root's children.
				m_clientObj = new Client();
				returnValue = GetClientInfo(m_clientObj);
			}
			return returnValue;
		}//end of CreateClient

		/// <summary>
		/// Changes the client local ID of a client log file
		/// </summary>
		/// <param name="sFileName">The filename of the log file</param>
		/// <param name="newLocalID">The new local ID of the client</param>
		/// <returns>Returns true if success otherwise false</returns>
		public bool ChangeClientLocalID(String sFileName, String newLocalID)
		{
			System.Boolean returnValue = false;
			XPathNavigator tempNav = null;
			try
			{
				// CreateClient reloads the file into m_doc, discarding any unsaved edits held in
				// memory. The new local id changes only the in-memory document and reaches disk
				// only through a later SaveToFile or similar call.
				if (! CreateClient(sFileName))
				{
					returnValue = false;
				}
				else if (LocateClientNode(out tempNav))
				{
					//Get To the node that has the localID of the client
					XPathNodeIterator nodeIter = tempNav.SelectChildren(CLIENT_LID, NS3);
					//Ensures there is at least one node in the Iterator then move to first node
					if ((nodeIter.Count != 0) && (nodeIter.MoveNext()))
					{
						//Get the current node (it should have the ID of the client)
						XPathNavigator n = nodeIter.Current;
						//change the ID
						n.InnerXml = newLocalID;
						// The InnerXml assignment above parses newLocalID as markup, so a value
						// containing characters such as < is read as XML and not stored as plain
						// text.
						returnValue = true;
					}// end if there is at lease one node in the iterator
					//Otherwise do nothing return no success (i.e. false)
				}//end if we can move to the client node
				else
				{
					returnValue = false;
				}//end we can't move to client node
			}
			catch (System.Exception ex)
			{
				// Exceptions raised in the try block are logged at Information level instead of
				// being rethrown. The method then returns the value set before the exception,
				// which is false unless the change had already been made.
				m_Util.LogMessages("Exception in XML.ChangeClientLocalID(). Error message is:" + ex.Message, System.Diagnostics.EventLogEntryType.Information);
			}
			return returnValue;
		}//end of ChangeClientLocalID

		/// <summary>
		/// Update the information of the client
		/// </summary>
		/// <param name="dataObj"> A class that contains the data to be updated for the client</param>
		/// <returns>True if successful otherwise false</returns>
		public bool UpdateClientBaseData(ClientBase dataObj)
		{
			bool returnValue = true;
			UpdateUniqueComplexElementData myDataStruct;

			myDataStruct = new UpdateUniqueComplexElementData();
			myDataStruct.ParentType = BB_CLIENT;
			//client has an LID value move it
			if ((dataObj.LocalID != null) && (dataObj.LocalID.Trim().Length > 0))
			{
				myDataStruct.ParentLCID = dataObj.LocalID.Trim();
			}
			//Client has an ID value move it
			if ((dataObj.databaseID != null) && (dataObj.databaseID.Trim().Length > 0))
			{
				myDataStruct.ParentDBID = dataObj.databaseID.Trim();
			}

			return returnValue;
		}//end of UpdateClientBaseData

		/// <summary>
		/// Appends the server authentication data to a client log file without changing the possible Client Data CData element
		/// </summary>
		/// <param name="fileName">The file name of the user</param>
		/// <param name="data">The server authentication data</param>
		/// <returns> True if success otherwise false</returns>
		public bool AddServerAuthenticationToFileWithoutModificationCData(String fileName, String data)
		{
			// Works on its own copy of the file, independent of m_doc. A document held in memory
			// is neither read nor changed, so a later save of m_doc to the same file overwrites
			// this edit.
			bool returnValue = false;
			XmlDocument theDoc = new XmlDocument();
			XmlSchemaSet schemas = new System.Xml.Schema.XmlSchemaSet();
			// The schema set is attached to the document, but XmlDocument.Load does not validate
			// against XmlDocument.Schemas, so no validation happens here.
			schemas.Add(NS3, m_schemaFileName); 
            theDoc.Schemas = schemas;
			theDoc.PreserveWhitespace = false; //Makes it a one liner
			// A null resolver stops the loader from fetching external resources, such as DTDs,
			// that the file refers to.
			theDoc.XmlResolver = null;
			
			//Load the file
			theDoc.Load(fileName);		
			//Creat the anv Obj
			XPathNavigator tmpNav = theDoc.CreateNavigator();
			// If the root is not bb_client in the NS3 namespace, returnValue stays false and the
			// file is not rewritten.
			if ( (tmpNav.CanEdit) && (tmpNav.MoveToFollowing(BB_CLIENT, NS3)) )
			{
				// The sdata element is appended after the root's existing children and nothing is
				// removed first, so calling this twice leaves two sdata elements. The stored cdata
				// hash is not recomputed.
				tmpNav.AppendChildElement(null, SDATA, NS3, data);
				returnValue = true;
			}
			
			//Save the file if the value is true
			if (returnValue == true)
			{
				// Saving with PreserveWhitespace true writes the whitespace-free tree exactly as
				// it was loaded, without added indentation.
				theDoc.PreserveWhitespace = true; //Undoes the one liner
                theDoc.Save(fileName); //in Utf-8
			}
			return returnValue;
		}//end of AddServerAutheticationToFile

		/// <summary>
		/// Saves the document to the file
		/// </summary>
		/// <param name="sFileName">The name of the file</param>
		/// <returns>True if done succesfully, otherwise false</returns>
		public bool SaveToFile(String sFileName)
		{
			//Assumes a valid m_doc and m_nav
			//Before Saving need to do remove existing cdata tag if any.
			//Then need to calculate the has and save that in a CData tag
			//Need to do this every time there is a save on a client update file.
			InsertClientHash();
			// prevFlag is read after InsertClientHash, which sets PreserveWhitespace to true
			// itself. The value restored below is therefore normally true, not the setting the
			// caller had before the save.
			bool prevFlag = m_doc.PreserveWhitespace;
			m_doc.PreserveWhitespace = true; //This is to remove the white spaces that screw up the MD5 Hasing.
			// The order matters. The hash is taken from the document before cdata exists and is
			// then appended. The file is written with cdata in it, and ApplySchemaToFile rewrites
			// that file in normalised form. Only then is cdata removed from memory, so the next
			// save does not hash an old hash. A reader who checks the hash must remove cdata and
			// normalise the same way before comparing.
			m_doc.Save(sFileName);
			//Apply Schema
			ApplySchemaToFile(sFileName, sFileName, m_schemaFileName);
			//Return the preserveWhitespace value to the same value
			m_doc.PreserveWhitespace = prevFlag;
			// Removes the first cdata element in the document. That is the one InsertClientHash
			// just appended, as long as the document held none before.
			RemoveClientHash();
			// Always reports success. Hashing and normalisation failures are logged inside those
			// helpers and do not change this result; an error from Save itself propagates to the
			// caller.
			return true;
		}//end of SaveToFile

		/// <summary>
		/// Runs the same steps as the public SaveToFile on a document other than m_doc. MergeFile
		/// uses it to write the merged destination.
		/// </summary>
		private bool SaveToFile(XmlDocument doc, String sFileName)
		{
			//Assumes a valid m_doc and m_nav
			//Before Saving need to do remove existing cdata tag if any.
			//Then need to calculate the has and save that in a CData tag
			//Need to do this every time there is a save on a client update file.
			InsertClientHash(doc);
			// InsertClientHash(doc) has no exception handler, so a hashing failure propagates to
			// the caller before anything is written to sFileName.
			bool prevFlag = doc.PreserveWhitespace;
			doc.PreserveWhitespace = true; //This is to remove the white spaces that screw up the MD5 Hasing.
			doc.Save(sFileName);
			//Apply Schema
			ApplySchemaToFile(sFileName, sFileName, m_schemaFileName);
			//Return the preserveWhitespace value to the same value
			doc.PreserveWhitespace = prevFlag;
			// Removes the cdata element again, so the caller's document matches what it held
			// before the save.
			RemoveClientHash(doc);
			return true;
		}
		/// <summary>
		/// Saves the document to the file without insert the hash tag
		/// </summary>
		/// <param name="sFileName">The name of the file</param>
		/// <returns>True if done succesfully, otherwise false</returns>
		public bool SaveToFileWithoutInsertHash(String sFileName)
		{
			//Assumes a valid m_doc and m_nav
			bool prevFlag = m_doc.PreserveWhitespace;
			m_doc.PreserveWhitespace = true; //This is to remove the white spaces that screw up the MD5 Hasing.
			// No cdata hash is added and ApplySchemaToFile is not run, so the file keeps the
			// element order and markup of the in-memory tree.
			m_doc.Save(sFileName);
			//Return the preserveWhitespace value to the same value
			m_doc.PreserveWhitespace = prevFlag;
			return true;
		}//end of SaveToFile

		/// <summary>
		/// Adds a new dataset information to the log file
		/// </summary>
		/// <param name="dataSetObj">Contains all the possible information of the new data set</param>
		/// <returns> True if success otherwise false</returns>
		public bool AddNewDataSet(BBDataSet dataSetObj)
		{
			// At least one identifier is required. If both the database id and the local id are
			// empty after trimming, the method returns false and the document is untouched.
			bool returnValue = true;

			//The ParentNode is the Client
			//Create the element of type NewDataSet
			if ( ( (dataSetObj.DSInfo.databaseID == null) || (dataSetObj.DSInfo.databaseID.Trim().Length == 0) )
				&& ( (dataSetObj.DSInfo.LocalID == null) || (dataSetObj.DSInfo.LocalID.Trim().Length == 0) ) )
			{
				return false;
			}

			// The dataset is built as a detached element and attached to the root in one step at
			// the end. Child order follows this method: local id, delete marker, name, options,
			// schedule, exclusions, items, histories.
			XmlElement myElement = m_doc.CreateElement(BB_DATASET, NS3);
			//if there is a database id append it
			if ( (dataSetObj.DSInfo.databaseID != null) && (dataSetObj.DSInfo.databaseID.Trim().Length > 0) )
			{
				//Insert the attribute to the node
				myElement.SetAttribute(DATASET_ID, dataSetObj.DSInfo.databaseID.Trim());
			}
			//if there is local id append it
			if ( (dataSetObj.DSInfo.LocalID != null) && (dataSetObj.DSInfo.LocalID.Trim().Length > 0) )
			{
				// A dataset with only a database id gets no dataset_lid child, so
				// LocateComplexNode, which matches on local ids, cannot find it later.
				XmlElement childElement = m_doc.CreateElement(DATASET_LID, NS3);
				//Insert the text in the node
				childElement.InnerText = dataSetObj.DSInfo.LocalID.Trim();
				myElement.AppendChild(childElement);
			}
			//If there is a delete flag set append one
			if ( (dataSetObj.DSInfo.deleteFlag != null) && (dataSetObj.DSInfo.deleteFlag.CompareTo("true") == 0) )
			{
				// The delete marker is a taldaren_itclient_id child holding -1, the same element name
				// the client sections use for deletion. The flag must be exactly the lower-case
				// text true.
				XmlElement childElement = m_doc.CreateElement(CLIENT_ID, NS3);
				//Insert the text in the node
				childElement.InnerText = DELETE_FLAG;
				myElement.AppendChild(childElement);
			}
			//if there is name append it
			if ( (dataSetObj.DSInfo.Name != null) && (dataSetObj.DSInfo.Name.Trim().Length > 0) )
			{
				XmlElement childElement = m_doc.CreateElement(DATASET_NAME, NS3);
				//Insert the text in the node
				childElement.InnerText = dataSetObj.DSInfo.Name.Trim();
				myElement.AppendChild(childElement);
			}

			//Check if there is DataSeOptionst
			XmlElement optsElement;
			// Each child builder returns false when the child has no local id, so an options or
			// schedule object with bFlag set but no local id is left out without notice. When
			// bFlag is false, the builder is not called at all.
			if ((dataSetObj.DSInfo.Opts.bFlag == true) && (CreateDataSetOptionsElement(dataSetObj.DSInfo.Opts, out optsElement)))
			{
				myElement.AppendChild(optsElement);
			}

			//Check if there is DataSetSchedule
			XmlElement schedElement;
			if ((dataSetObj.DSInfo.Schedule.bFlag == true) && (CreateDataSetScheduleElement(dataSetObj.DSInfo.Schedule, out schedElement)))
			{
				myElement.AppendChild(schedElement);
			}

			//Get the number of Exclusions
			XmlElement excluElement;
			// Exclusions, items and histories are appended in list order. Each is included only
			// when its bFlag is true and its builder accepts it: exclusions and items need a local
			// id, histories need a Date.
			if (dataSetObj.DSInfo.Exclusions != null)
			{
				if (dataSetObj.DSInfo.Exclusions.Count > 0)
				{
					foreach (DataSetExclusion excluInfo in dataSetObj.DSInfo.Exclusions)
					{
						//if Accessable Create DataSetExclusionElement
						if ((excluInfo.bFlag == true) &&(CreateDataSetExclusionElement(excluInfo, out excluElement)))
						{
							myElement.AppendChild(excluElement);
						}
					}
				}
			}

			//Get the number of Items
			XmlElement itemElement;
			if (dataSetObj.DSInfo.Items != null)
			{
				if (dataSetObj.DSInfo.Items.Count > 0)
				{
					foreach (DataSetItem itemsInfo in dataSetObj.DSInfo.Items)
					{
						//if Accessable Items create DataSetItemElement
						if ((itemsInfo.bFlag == true) && (CreateDataSetItemElement(itemsInfo, out itemElement)))
						{
							myElement.AppendChild(itemElement);
						}
					}
				}
			}

			//Get the number of Historys
			XmlElement historyElement;
			// Histories need a non-empty Date instead of a local id; see
			// CreateDataSetHistoryElement.
			if (dataSetObj.DSInfo.Historys != null)
			{
				if (dataSetObj.DSInfo.Historys.Count > 0)
				{
					foreach (DataSetHistory hisInfo in dataSetObj.DSInfo.Historys)
					{
						//if Accessable Create DataSetHostoryElement
						if ((hisInfo.bFlag == true) &&(CreateDataSetHistoryElement(hisInfo, out historyElement)))
						{
							myElement.AppendChild(historyElement);
						}
					}
				}
			}

			//Append the element to the client node
			XmlNodeList clientList = m_doc.GetElementsByTagName(BB_CLIENT);
			System.Collections.IEnumerator myEnumerator = clientList.GetEnumerator();
			XmlNode clientNode;
			while (myEnumerator.MoveNext()) 
			{
				clientNode = (XmlNode)myEnumerator.Current;
				clientNode.AppendChild(myElement);
				break;
			}//end while to find client node

			// A true result means only that an identifier was present; it does not confirm that
			// the dataset was attached.
			return returnValue;
		}//end of AddNewDataSet


		/// <summary>
		/// Updates the client information in a log file
		/// </summary>
		/// <param name="data">The new data to be added and/or modified</param>
		/// <returns>True if success otherwise false</returns>
		public bool UpdateClientData(UpdateUniqueComplexElementData data)
		{
			// Thin wrapper. The caller's struct must already set ParentType, ElementName and
			// NewValue; see ChangeOrAppendClientData for how the section is found or created.
			bool returnValue = true;
			returnValue = ChangeOrAppendClientData(data);
			return returnValue;
		}//end of UpdateClientData

		/// <summary>
		/// Updates the security information in a log file
		/// </summary>
		/// <param name="data">The new data to be added and/or modified</param>
		/// <returns>True if success otherwise false</returns>
		public bool UpdateSecurityData(UpdateUniqueComplexElementData data)
		{
			// Same as UpdateClientData. The section type comes from data.ParentType, not from the
			// method name.
			bool returnValue = true;
			returnValue = ChangeOrAppendClientData(data);
			return returnValue;
		}//end of UpdateClientData

		/// <summary>
		/// Add new client information to the log file
		/// </summary>
		/// <param name="clientInfoData">Contains the new data to be added to the log file</param>
		/// <returns>True success otherwise false</returns>
		public bool AddNewClientInfoData(ClientInfo clientInfoData)
		{
			// Returns false only when the local id is missing. If the element cannot be built or
			// no root exists, returnValue keeps its initial value of true.
			bool returnValue = true;

			//Ensure there is  LocalID
			if ( (clientInfoData.LocalID == null) || (clientInfoData.LocalID.Length == 0) )
			{
				return false;
			}

			//Create the infoElement
			XmlElement infoElement = null;
			// The check above does not trim, so a whitespace-only local id passes it.
			// CreateClientInfoElement trims and then returns false, so nothing is appended, yet
			// the method still returns true.
			if (CreateClientInfoElement(clientInfoData, out infoElement))
			{
				if (infoElement != null)
				{
					XmlNode clientNode;
					//Locate the Client Node
					if (GetClientNode(out clientNode)) //Add the infoElement to the client node
					{
						// A second call appends a second bb_client_info element.
						// ChangeOrAppendClientData and LocateUniqueComplexNode work only with the
						// first one in document order.
						clientNode.AppendChild(infoElement);
						returnValue = true;
					}
				}
			}
			
			return returnValue;
		}//end of AddNewClientInfoData

		/// <summary>
		/// Update the client info
		/// </summary>
		public bool UpdateClientInfoData(ClientInfo dataObj)
		{
			// Each non-empty field becomes one ChangeOrAppendClientData call with the same
			// ParentType and ids, so the last call decides the result. That call returns true only
			// when it replaces an existing child; appending a missing child returns false. When
			// every field is empty, the method returns true.
			bool returnValue = true;
			UpdateUniqueComplexElementData myDataStruct;

			myDataStruct = new UpdateUniqueComplexElementData();
			// The section is found by element name alone, as the first bb_client_info in the
			// document. The local id and database id copied below are used only when the section
			// has to be created.
			myDataStruct.ParentType = CLIENT_INFO;
			//client has an LID value move it
			if ( (dataObj.LocalID != null) && (dataObj.LocalID.Trim().Length > 0) )
			{
				myDataStruct.ParentLCID = dataObj.LocalID.Trim();
			}
			//Client has an ID value move it
			if ( (dataObj.databaseID != null) && (dataObj.databaseID.Trim().Length > 0) )
			{
				myDataStruct.ParentDBID = dataObj.databaseID.Trim();
			}

			if ( (dataObj.Status != null) && (dataObj.Status.Trim().Length > 0) )
			{
                myDataStruct.ElementName = CLIENT_INFO_STATUS;
                myDataStruct.NewValue = dataObj.Status.Trim();
                // Example: Status and Version are set, the other fields are empty, and the section
                // already has client_info_status but no client_info_version. The status call
                // replaces the text and returns true; the version call appends a new element and
                // returns false; so the method returns false.
                returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.Version != null) && (dataObj.Version.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_INFO_VERSION;
				myDataStruct.NewValue = dataObj.Version.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.Build != null) && (dataObj.Build.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_INFO_BUILD;
				myDataStruct.NewValue = dataObj.Build.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.DefaultConfig != null) && (dataObj.DefaultConfig.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_INFO_USE_DEFAULT_CONFIG;
				myDataStruct.NewValue = dataObj.DefaultConfig.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.ConfigID != null) && (dataObj.ConfigID.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_INFO_CONFIG_ID;
				myDataStruct.NewValue = dataObj.ConfigID.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			return returnValue;
		}//end of UpdateClientInfoData

		/// <summary>
		/// Add new client client settings information
		/// </summary>
		/// <param name="clientSettingData">Contains the new client setting data</param>
		/// <returns>Returns true if success otherwise false</returns>
		public bool AddNewClientSettingsData(ClientSetting clientSettingData)
		{
			// Returns false only for a missing or whitespace-only local id. Otherwise it returns
			// true, even when nothing was appended because no root exists.
			bool returnValue = true;

			//Ensure there is  LocalID
			if ( (clientSettingData.LocalID == null) || (clientSettingData.LocalID.Trim().Length == 0) )
			{
				return false;
			}

			//Create the infoElement
			XmlElement infoElement = null;
			if (CreateClientSettingElement(clientSettingData, out infoElement))
			{
				if (infoElement != null)
				{
					XmlNode clientNode;
					//Locate the Client Node
					if (GetClientNode(out clientNode)) //Add the infoElement to the client node
					{
						// Appended after all existing root children. Repeated calls create
						// repeated setting sections, and only the first of them is updated later.
						clientNode.AppendChild(infoElement);
						returnValue = true;
					}
				}
			}
	
			return returnValue;
		}//end of AddNewClientSettingsData

		/// <summary>
		/// Update the client settings
		/// </summary>
		public bool UpdateClientSettingsData(ClientSetting dataObj)
		{
			// Uses the same field-by-field scheme as UpdateClientInfoData. Each non-empty trimmed
			// field is replaced or appended in the first bb_client_setting element, and the last
			// call's result is returned.
			bool returnValue = true;
			UpdateUniqueComplexElementData myDataStruct;

			myDataStruct = new UpdateUniqueComplexElementData();
			myDataStruct.ParentType = CLIENT_SETTING;
			//client has an LID value move it
			if ( (dataObj.LocalID != null) && (dataObj.LocalID.Trim().Length > 0) )
			{
				myDataStruct.ParentLCID = dataObj.LocalID.Trim();
			}
			//Client has an ID value move it
			if ( (dataObj.databaseID != null) && (dataObj.databaseID.Trim().Length > 0) )
			{
				myDataStruct.ParentDBID = dataObj.databaseID.Trim();
			}

			if ( (dataObj.AlwaysAvail != null) && (dataObj.AlwaysAvail.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_ALWAYS_AVAIL;
				myDataStruct.NewValue = dataObj.AlwaysAvail.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.AutoLaunch != null) && (dataObj.AutoLaunch.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_AUTOLAUNCH;
				myDataStruct.NewValue = dataObj.AutoLaunch.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.BackgroundMinutes != null) && (dataObj.BackgroundMinutes.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_BGRD_MINUTES;
				myDataStruct.NewValue = dataObj.BackgroundMinutes.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.DetailedProgress != null) && (dataObj.DetailedProgress.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_DETAILED_PROGRESS;
				myDataStruct.NewValue = dataObj.DetailedProgress.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			// The password is stored as the trimmed text it was given. This class does not
			// transform it.
			if ( (dataObj.Password != null) && (dataObj.Password.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_PASSWORD;
				myDataStruct.NewValue = dataObj.Password.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.PassPrompt != null) && (dataObj.PassPrompt.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_PASS_PROMPT;
				myDataStruct.NewValue = dataObj.PassPrompt.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.Reminder != null) && (dataObj.Reminder.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_REMINDER;
				myDataStruct.NewValue = dataObj.Reminder.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.ReminderBackup != null) && (dataObj.ReminderBackup.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_REMINDER_BACKUP;
				myDataStruct.NewValue = dataObj.ReminderBackup.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.ReminderDays != null) && (dataObj.ReminderDays.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_REMINDER_DAYS;
				myDataStruct.NewValue = dataObj.ReminderDays.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			// The reminder date is stored exactly as passed; DATETIME_FORMAT is not applied here.
			if ( (dataObj.ReminderDate != null) && (dataObj.ReminderDate.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_REMINDER_DATE;
				myDataStruct.NewValue = dataObj.ReminderDate.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.RestoreFiles != null) && (dataObj.RestoreFiles.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETTING_RESTORE_FILES;
				myDataStruct.NewValue = dataObj.RestoreFiles.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			return returnValue;
		}//end of UpdateClientSettingsData

		/// <summary>
		/// Add new client client setup information
		/// </summary>
		/// <param name="clientSetupData">Contains the new client setup data</param>
		/// <returns>Returns true if success otherwise false</returns>
		public bool AddNewClientSetupData(ClientSetup clientSetupData)
		{
			// This version uses an if/else instead of an early return, with the same outcome:
			// false for a missing or blank local id, true otherwise.
			bool returnValue = true;

			//Ensure there is  LocalID
			if ( (clientSetupData.LocalID == null) || (clientSetupData.LocalID.Trim().Length == 0) )
			{
				returnValue = false;
			}
			else
			{
				//Create the infoElement
				XmlElement tempElement = null;
				if (CreateClientSetupElement(clientSetupData, out tempElement))
				{
					if (tempElement != null)
					{
						XmlNode clientNode;
						//Locate the Client Node
						if (GetClientNode(out clientNode)) //Add the infoElement to the client node
						{
							// Appended at the end of the root like the other sections.
							// GetClientNode returns the first bb_client element found by tag name.
							clientNode.AppendChild(tempElement);
							returnValue = true;
						}
					}
				}
			}

			return returnValue;
		}//end of AddNewClientSetupData

		/// <summary>
		/// Update the client setup
		/// </summary>
		public bool UpdateClientSetupData(ClientSetup dataObj)
		{
			// Setup fields follow the same replace-or-append pattern against the first
			// bb_client_setup element. The method returns the last non-empty field's result, or
			// true when every field is empty.
			bool returnValue = true;
			UpdateUniqueComplexElementData myDataStruct;

			myDataStruct = new UpdateUniqueComplexElementData();
			myDataStruct.ParentType = CLIENT_SETUP;
			//client has an LID value move it
			if ( (dataObj.LocalID != null) && (dataObj.LocalID.Trim().Length > 0) )
			{
				myDataStruct.ParentLCID = dataObj.LocalID.Trim();
			}
			//Client has an ID value move it
			if ( (dataObj.databaseID != null) && (dataObj.databaseID.Trim().Length > 0) )
			{
				myDataStruct.ParentDBID = dataObj.databaseID.Trim();
			}

			if ( (dataObj.BlockNetwork != null) && (dataObj.BlockNetwork.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETUP_BLOCK_NETWORK;
				myDataStruct.NewValue = dataObj.BlockNetwork.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.BlockSecurity != null) && (dataObj.BlockSecurity.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETUP_BLOCK_SECURITY;
				myDataStruct.NewValue = dataObj.BlockSecurity.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

				if ( (dataObj.ExpandDisk != null) && (dataObj.ExpandDisk.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETUP_EXPAND_DISK;
				myDataStruct.NewValue = dataObj.ExpandDisk.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.ResizeFat32 != null) && (dataObj.ResizeFat32.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETUP_RESIZE_FAT32;
				myDataStruct.NewValue = dataObj.ResizeFat32.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.InstallGlobal != null) && (dataObj.InstallGlobal.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETUP_INSTALL_GLOBAL;
				myDataStruct.NewValue = dataObj.InstallGlobal.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.InstallSilent != null) && (dataObj.InstallSilent.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETUP_INSTALL_SILENT;
				myDataStruct.NewValue = dataObj.InstallSilent.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.LaunchBackup != null) && (dataObj.LaunchBackup.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETUP_LAUNCH_BACKUP;
				myDataStruct.NewValue = dataObj.LaunchBackup.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.NoSettingsAccess != null) && (dataObj.NoSettingsAccess.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_SETUP_NOSETTING_ACCESS;
				myDataStruct.NewValue = dataObj.NoSettingsAccess.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			return returnValue;
		}//end of UpdateClientSetupData

		/// <summary>
		/// Adds the security data to the client log file
		/// </summary>
		/// <param name="securityData">Contains the security data</param>
		/// <returns>True if success otherwise false</returns>
		public bool AddNewSecurityData(ClientSecurity securityData)
		{
			// Builds the whole bb_client_security element first and then attaches it to the root.
			// Returns false only when the local id is missing or blank.
			bool returnValue = true;

			//Ensure there is  LocalID
			if ( (securityData.LocalID == null) || (securityData.LocalID.Trim().Length == 0) )
			{
				return false;
			}

			//Create the tempElement
			XmlElement element = null;
			if (CreateSecurityElement(securityData, out element))
			{
				if (element != null)
				{
					XmlNode clientNode;
					//Locate the Client Node
					if (GetClientNode(out clientNode)) //Add the element to the client node
					{
						clientNode.AppendChild(element);
						returnValue = true;
					}
				}
			}
			return returnValue;
		}//end of AddNewSecurityData

		/// <summary>
		/// Update the client security
		/// </summary>
		/// <param name="dataObj">Contains the security data to be updated</param>
		/// <returns>True if success otherwise false</returns>
		public bool UpdateSecurityData(ClientSecurity dataObj)
		{
			// Each of c01 to c27 with non-empty trimmed text is replaced or appended on its own
			// under the first bb_client_security element. Empty fields keep whatever the file
			// already holds.
			bool returnValue = true;
			UpdateUniqueComplexElementData myDataStruct;

			myDataStruct = new UpdateUniqueComplexElementData();
			// If no security section exists, AppendClientChildElement creates it from ParentDBID
			// and ParentLCID and trims both. Both must therefore be set whenever the section might
			// not exist yet.
			myDataStruct.ParentType = CLIENT_SECURITY;
			//client has an LID value move it
			if ( (dataObj.LocalID != null) && (dataObj.LocalID.Trim().Length > 0) )
			{
				myDataStruct.ParentLCID = dataObj.LocalID.Trim();
			}
			//Client has an ID value move it
			if ( (dataObj.databaseID != null) && (dataObj.databaseID.Trim().Length > 0) )
			{
				myDataStruct.ParentDBID = dataObj.databaseID.Trim();
			}

			if ( (dataObj.c01 != null) && (dataObj.c01.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C01;
				myDataStruct.NewValue = dataObj.c01.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c02 != null) && (dataObj.c02.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C02;
				myDataStruct.NewValue = dataObj.c02.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c03 != null) && (dataObj.c03.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C03;
				myDataStruct.NewValue = dataObj.c03.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c04 != null) && (dataObj.c04.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C04;
				myDataStruct.NewValue = dataObj.c04.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c05 != null) && (dataObj.c05.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C05;
				myDataStruct.NewValue = dataObj.c05.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c06 != null) && (dataObj.c06.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C06;
				myDataStruct.NewValue = dataObj.c06.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c07 != null) && (dataObj.c07.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C07;
				myDataStruct.NewValue = dataObj.c07.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c08 != null) && (dataObj.c08.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C08;
				myDataStruct.NewValue = dataObj.c08.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c09 != null) && (dataObj.c09.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C09;
				myDataStruct.NewValue = dataObj.c09.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c10 != null) && (dataObj.c10.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C10;
				myDataStruct.NewValue = dataObj.c10.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c11 != null) && (dataObj.c11.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C11;
				myDataStruct.NewValue = dataObj.c11.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c12 != null) && (dataObj.c12.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C12;
				myDataStruct.NewValue = dataObj.c12.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c13 != null) && (dataObj.c13.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C13;
				myDataStruct.NewValue = dataObj.c13.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c14 != null) && (dataObj.c14.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C14;
				myDataStruct.NewValue = dataObj.c14.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c15 != null) && (dataObj.c15.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C15;
				myDataStruct.NewValue = dataObj.c15.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c16 != null) && (dataObj.c16.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C16;
				myDataStruct.NewValue = dataObj.c16.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c17 != null) && (dataObj.c17.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C17;
				myDataStruct.NewValue = dataObj.c17.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c18 != null) && (dataObj.c18.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C18;
				myDataStruct.NewValue = dataObj.c18.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c19 != null) && (dataObj.c19.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C19;
				myDataStruct.NewValue = dataObj.c19.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c20 != null) && (dataObj.c20.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C20;
				myDataStruct.NewValue = dataObj.c20.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c21 != null) && (dataObj.c21.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C21;
				myDataStruct.NewValue = dataObj.c21.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c22 != null) && (dataObj.c22.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C22;
				myDataStruct.NewValue = dataObj.c22.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c23 != null) && (dataObj.c23.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C23;
				myDataStruct.NewValue = dataObj.c23.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c24 != null) && (dataObj.c24.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C24;
				myDataStruct.NewValue = dataObj.c24.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c25 != null) && (dataObj.c25.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C25;
				myDataStruct.NewValue = dataObj.c25.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c26 != null) && (dataObj.c26.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C26;
				myDataStruct.NewValue = dataObj.c26.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.c27 != null) && (dataObj.c27.Trim().Length > 0) )
			{
				myDataStruct.ElementName = SECURITY_C27;
				myDataStruct.NewValue = dataObj.c27.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			return returnValue;
		}//end of UpdateSecurityData

		/// <summary>
		/// Add the client repair information to the file
		/// </summary>
		/// <param name="repairData">Contains te client repair object</param>
		/// <returns>True if success otherwise false</returns>
		public bool AddTechRepairData(ClientRepair repairData)
		{
			// Adds a bb_client_repair section built by CreateRepairElement. Returns false only for
			// a missing or blank local id.
			bool returnValue = true;

			//Ensure there is  LocalID
			if ( (repairData.LocalID == null) || (repairData.LocalID.Trim().Length == 0) )
			{
				return false;
			}

			//Create the repairElement
			XmlElement repairElement = null;
			if (CreateRepairElement(repairData, out repairElement))
			{
				if (repairElement != null)
				{
					XmlNode clientNode;
					//Locate the Client Node
					if (GetClientNode(out clientNode)) //Add the repairElement to the client node
					{
						clientNode.AppendChild(repairElement);
						returnValue = true;
					}
				}
			}
			return returnValue;
		}//end of AddTechRepairData
		/// <summary>
		/// Update the client repair
		/// </summary>
		public bool UpdateTechRepairData(ClientRepair dataObj)
		{
			// Updates detailed log, polling, file total, resident and archive. Each non-empty
			// value is replaced or appended in the first bb_client_repair element.
			bool returnValue = true;
			UpdateUniqueComplexElementData myDataStruct;

			myDataStruct = new UpdateUniqueComplexElementData();
			myDataStruct.ParentType = CLIENT_REPAIR;
			//client has an LID value move it
			if ( (dataObj.LocalID != null) && (dataObj.LocalID.Trim().Length > 0) )
			{
				myDataStruct.ParentLCID = dataObj.LocalID.Trim();
			}
			//Client has an ID value move it
			if ( (dataObj.databaseID != null) && (dataObj.databaseID.Trim().Length > 0) )
			{
				myDataStruct.ParentDBID = dataObj.databaseID.Trim();
			}
			if ( (dataObj.detailed_log != null) && (dataObj.detailed_log.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_REPAIR_DETAILED_LOG;
				myDataStruct.NewValue = dataObj.detailed_log.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.polling != null) && (dataObj.polling.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_REPAIR_POLLING;
				myDataStruct.NewValue = dataObj.polling.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.file_total != null) && (dataObj.file_total.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_REPAIR_FILE_TOTAL;
				myDataStruct.NewValue = dataObj.file_total.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.resident != null) && (dataObj.resident.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_REPAIR_RESIDENT;
				myDataStruct.NewValue = dataObj.resident.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			if ( (dataObj.archive != null) && (dataObj.archive.Trim().Length > 0) )
			{
				myDataStruct.ElementName = CLIENT_REPAIR_ARCHIVE;
				myDataStruct.NewValue = dataObj.archive.Trim();
				returnValue = ChangeOrAppendClientData(myDataStruct);
			}

			return returnValue;
		}
		/// <summary>
		/// Raw form of the repair update for callers that already hold a request struct. It behaves
		/// exactly like UpdateClientData.
		/// </summary>
		public bool UpdateTechRepairData(UpdateUniqueComplexElementData data)
		{
			bool returnValue = true;
			returnValue = ChangeOrAppendClientData(data);
			return returnValue;
		}//end of UpdateTechRepairData

		/// <summary>
		/// Add new client device information
		/// </summary>
		/// <param name="deviceData">Contains the new information of the client device</param>
		/// <returns> True if success otherwise false</returns>
		public bool AddNewDeviceData(ClientDevice deviceData)
		{
			// The element built here already contains its drive children. One call therefore adds
			// a device together with every drive that has bFlag set and a local id.
			bool returnValue = true;

			//Ensure there is  LocalID
			if ( (deviceData.LocalID == null) || (deviceData.LocalID.Trim().Length == 0) )
			{
				return false;
			}

			//Create the tempElement
			XmlElement tempElement = null;
			if (CreateDeviceElement(deviceData, out tempElement))
			{
				if (tempElement != null)
				{
					XmlNode clientNode;
					//Locate the Client Node
					if (GetClientNode(out clientNode)) //Add the tempElement to the client node
					{
						clientNode.AppendChild(tempElement);
						returnValue = true;
					}
				}
			}
	
			return returnValue;
		}//end of AddNewDeviceData

		/// <summary>
		/// Updates a parent node and its child items. This is a generic method. Use the UpdateDataSetData struct
		/// to define the node and the subnod and its data for upate
		/// </summary>
		/// <param name="data">An instance of the UpdateDataSetData class with the necessary data to be updated</param>
		/// <returns> True if success otherwise false</returns>
		public bool UpdateDataSetData(UpdateDataSetData data)
		{
			// Generic dataset update. The struct must carry DataSetLCID, because
			// ChangeOrAppendDataSetData returns false without it.
			bool returnValue = true;
			returnValue = ChangeOrAppendDataSetData(data);
			return returnValue;
		}//end of UpdateDataSetData

		/// <summary>
		/// Update the dataset data based on an actual dataset class
		/// </summary>
		/// <param name="dataSetObj">An actual BackupDataSet object</param>
		/// <returns>True if success otherwise false</returns>
		public bool UpdateDataSetData(BBDataSet dataSetObj)
		{
			// Turns a BBDataSet into a series of single-value requests. DataSetLCID and
			// DataSetDBID identify the dataset. ParentType, ParentDBID and ParentLCID identify the
			// element that owns each value: first the dataset itself, then each child section in
			// turn.
			bool returnValue = true;

			UpdateDataSetData myDataStruct;
			//Initialize the structure
			myDataStruct = new UpdateDataSetData();

			//Valid only if there is a database ID or LocalID
			if ( (dataSetObj.DSInfo.databaseID != null) && (dataSetObj.DSInfo.databaseID.Trim().Length > 0) )
			{
				myDataStruct.DataSetDBID = dataSetObj.DSInfo.databaseID.Trim();
			}
			// If there is no non-empty local id, DataSetLCID stays null and
			// ChangeOrAppendDataSetData rejects every request below.
			if ( (dataSetObj.DSInfo.LocalID != null) && (dataSetObj.DSInfo.LocalID.Trim().Length > 0) )
			{
				myDataStruct.DataSetLCID = dataSetObj.DSInfo.LocalID.Trim();
			}

			myDataStruct.ParentType = BB_DATASET;
			if ( (dataSetObj.DSInfo.databaseID != null) && (dataSetObj.DSInfo.databaseID.Trim().Length > 0) )
			{
				myDataStruct.ParentDBID = dataSetObj.DSInfo.databaseID.Trim();
			}
			if ( (dataSetObj.DSInfo.LocalID != null) && (dataSetObj.DSInfo.LocalID.Trim().Length > 0) )
			{
				myDataStruct.ParentLCID = dataSetObj.DSInfo.LocalID.Trim();
			}

			//If the dataSet has a delete flag set then update that and return.
			if ( (dataSetObj.DSInfo.deleteFlag != null) && (dataSetObj.DSInfo.deleteFlag.CompareTo("true") == 0) )
			{
				// A delete request writes only the marker, a taldaren_itclient_id child with -1 inside
				// the dataset, and returns at once. Name, options and the other children are not
				// updated in that call.
				myDataStruct.ElementName = CLIENT_ID;
				myDataStruct.NewValue = DELETE_FLAG;
				//update the sub element
				return ChangeOrAppendDataSetData(myDataStruct);
			}

			//These are possible sub element
			if ( (dataSetObj.DSInfo.Name != null) && (dataSetObj.DSInfo.Name.Trim().Length > 0) )
			{
				myDataStruct.ElementName = DATASET_NAME;
				myDataStruct.NewValue = dataSetObj.DSInfo.Name.Trim();
				returnValue = ChangeOrAppendDataSetData(myDataStruct);
			}
			//If there is a option element, update that information
			if (dataSetObj.DSInfo.Opts.bFlag == true)
			{
				// Parent ids are cleared before each child section so the dataset's own ids are
				// not reused as the child's ids. Each child updater assigns the child's ids where
				// the child has them.
				myDataStruct.ParentType = null;
				myDataStruct.ParentDBID = null;
				myDataStruct.ParentLCID = null;
				returnValue = UpdateDSOptionsData(dataSetObj, ref myDataStruct);
			}
			//If there is a Schedule element, update that information
			if (dataSetObj.DSInfo.Schedule.bFlag == true)
			{
				myDataStruct.ParentType = null;
				myDataStruct.ParentDBID = null;
				myDataStruct.ParentLCID = null;
				returnValue = UpdateDSScheduleData(dataSetObj, ref myDataStruct);
			}
			//If there is any exclusion element, update them all
			if (dataSetObj.DSInfo.Exclusions.Count > 0)
			{
				myDataStruct.ParentType = null;
				myDataStruct.ParentDBID = null;
				myDataStruct.ParentLCID = null;
				returnValue = UpdateDSExclusionsData(dataSetObj, ref myDataStruct);
			}
			//If there are any Items element, update them all
			if (dataSetObj.DSInfo.Items.Count > 0)
			{
				myDataStruct.ParentType = null;
				myDataStruct.ParentDBID = null;
				myDataStruct.ParentLCID = null;
				returnValue = UpdateDSItemsData(dataSetObj, ref myDataStruct);
			}

			//The new module gets the history every time and we only need to issue the update 
			//based on the node that has been modified or the node that has the matching ID0entifier
			//so go ahead and get the informaation of the history items.
			if ((dataSetObj.DSInfo.Historys != null) && (dataSetObj.DSInfo.Historys.Count > 0))
			{
				// Histories are not matched against existing ones. Every accepted history element
				// is appended to the dataset found by local id, so sending the same history twice
				// leaves two history elements.
				XmlElement historyElement = null;
				foreach(DataSetHistory hisInfo in dataSetObj.DSInfo.Historys)
				{
					//if it is accessable create their elements
					if ((hisInfo.bFlag == true) && (CreateDataSetHistoryElement(hisInfo, out historyElement)))
					{						
						// AppendHistoryElementToDataSet creates the dataset when it is missing.
						// Its return value is not used, so history failures do not change
						// returnValue.
						AppendHistoryElementToDataSet(dataSetObj.DSInfo.LocalID, dataSetObj.DSInfo.databaseID, historyElement);
					}//end if create history element
				}//end foreach history elements
			}//end if there is a dataset history element in the class
			// Returns the result of the last update step that ran. A true from an early step can
			// be overwritten by a later false, and histories never affect the result.
			return returnValue;
		}//end of UpdateDataSetData

		/// <summary>
		/// Updates the options element node of a dataset and its sub items based on the actual DataSet object
		/// </summary>
		/// <param name="dataSetObj">Datset object that contains the data set information</param>
		/// <param name="dataStruct">A populated dataset structure that has the information for updatingthe Node</param>
		/// <returns> True if success otherwise false</returns>
		private bool UpdateDSOptionsData(BBDataSet dataSetObj, ref UpdateDataSetData dataStruct)
		{
			// The caller's struct is passed by reference, so the ParentType and ids set here
			// remain in it after return. The next section's update sees them unless the caller
			// clears them.
			bool returnValue = true;

			//If there is an options element then update it
			if (dataSetObj.DSInfo.Opts.bFlag == true) 
			{
				// From here on every request targets the options element.
				// ChangeOrAppendDataSetData finds it by ParentLCID, then by ParentDBID, and
				// creates it inside the dataset when neither matches.
				dataStruct.ParentType = DS_OPTS;

				//If there is database ID assign it
				if ((dataSetObj.DSInfo.Opts.databaseID != null) && (dataSetObj.DSInfo.Opts.databaseID.Trim().Length > 0))
				{
					dataStruct.ParentDBID = dataSetObj.DSInfo.Opts.databaseID.Trim();
				}

				//If there is a local ID assign it
				if ((dataSetObj.DSInfo.Opts.LocalID != null) && (dataSetObj.DSInfo.Opts.LocalID.Trim().Length > 0))
				{
					dataStruct.ParentLCID = dataSetObj.DSInfo.Opts.LocalID.Trim();
				}

				//If the Options element has a delete flag set the update that and return
				if ((dataSetObj.DSInfo.Opts.deleteFlag != null) && (dataSetObj.DSInfo.Opts.deleteFlag.CompareTo("true") == 0))
				{
					// The options delete marker is a dataset_id child holding -1, which is a
					// different element name from the dataset's own marker.
					dataStruct.ElementName = DATASET_ID;
					dataStruct.NewValue = DELETE_FLAG;
					//update the sub element
					return ChangeOrAppendDataSetData(dataStruct);
				}

				//Otherwise all the is to be done is update the values.
				if ((dataSetObj.DSInfo.Opts.Background != null) && (dataSetObj.DSInfo.Opts.Background.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_BACKGROUND;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.Background.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}

				//If there is a compress element 
				if ((dataSetObj.DSInfo.Opts.Compress != null) && (dataSetObj.DSInfo.Opts.Compress.Trim().Length > 0))
				{
					// Level and type are nested inside the compress check, so they are updated
					// only when the same call also sends a compress value.
					dataStruct.ElementName = DSO_COMPRESS;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.Compress.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);

					//Do the sub elements of compress
					if ((dataSetObj.DSInfo.Opts.CompressLevel != null) && (dataSetObj.DSInfo.Opts.CompressLevel.Trim().Length > 0))
					{
						dataStruct.ElementName = DSO_COMPRESS_LEVEL;
						dataStruct.NewValue = dataSetObj.DSInfo.Opts.CompressLevel.Trim();
						returnValue = ChangeOrAppendDataSetData(dataStruct);
					}
					if ((dataSetObj.DSInfo.Opts.CompressType != null) && (dataSetObj.DSInfo.Opts.CompressType.Trim().Length > 0))
					{
						dataStruct.ElementName = DSO_COMPRESS_TYPE;
						dataStruct.NewValue = dataSetObj.DSInfo.Opts.CompressType.Trim();
						returnValue = ChangeOrAppendDataSetData(dataStruct);
					}
				}
				
				if ((dataSetObj.DSInfo.Opts.Enable != null) && (dataSetObj.DSInfo.Opts.Enable.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_ENABLE;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.Enable.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}

				//If there is a Encryption element 
				if ((dataSetObj.DSInfo.Opts.Encryption != null) && (dataSetObj.DSInfo.Opts.Encryption.Trim().Length > 0))
				{
					// Encryption uses the same nesting: level and type are written only together
					// with a non-empty Encryption value.
					dataStruct.ElementName = DSO_ENCRYPT;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.Encryption.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
					//Do the sub elements of encryption
					if ((dataSetObj.DSInfo.Opts.EncryptionLevel != null) && (dataSetObj.DSInfo.Opts.EncryptionLevel.Trim().Length > 0))
					{
						dataStruct.ElementName = DSO_ENCRYPT_LEVEL;
						dataStruct.NewValue = dataSetObj.DSInfo.Opts.EncryptionLevel.Trim();
						returnValue = ChangeOrAppendDataSetData(dataStruct);
					}
					if ((dataSetObj.DSInfo.Opts.EncryptionType != null) && (dataSetObj.DSInfo.Opts.EncryptionType.Trim().Length > 0))
					{
						dataStruct.ElementName = DSO_ENCRYPT_TYPE;
						dataStruct.NewValue = dataSetObj.DSInfo.Opts.EncryptionType.Trim();
						returnValue = ChangeOrAppendDataSetData(dataStruct);
					}
					
				}

				if ((dataSetObj.DSInfo.Opts.ItemCount != null) && (dataSetObj.DSInfo.Opts.ItemCount.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_ITEM_COUNT;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.ItemCount.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
				if ((dataSetObj.DSInfo.Opts.ShutDown != null) && (dataSetObj.DSInfo.Opts.ShutDown.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_SHUTDOWN;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.ShutDown.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
				if ((dataSetObj.DSInfo.Opts.Synchro != null) && (dataSetObj.DSInfo.Opts.Synchro.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_SYNCHRO;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.Synchro.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
				if ((dataSetObj.DSInfo.Opts.System != null) && (dataSetObj.DSInfo.Opts.System.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_SYSTEM;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.System.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
				if ((dataSetObj.DSInfo.Opts.Unattended != null) && (dataSetObj.DSInfo.Opts.Unattended.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_UNATTENDED;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.Unattended.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
				if ((dataSetObj.DSInfo.Opts.Verify != null) && (dataSetObj.DSInfo.Opts.Verify.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_VERIFY;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.Verify.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
				if ((dataSetObj.DSInfo.Opts.Version != null) && (dataSetObj.DSInfo.Opts.Version.Trim().Length > 0))
				{
					dataStruct.ElementName = DSO_VERSIONS;
					dataStruct.NewValue = dataSetObj.DSInfo.Opts.Version.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
			}//end if DataSetOptions has a bFlag set
			// Returns the result of the last ChangeOrAppendDataSetData call, or true when no
			// option field had text.
			return returnValue;
		}//end of UpdateDSOptionsData

		/// <summary>
		/// Updates the Schedule element node of a dataset and its sub items based on the actual DataSet object
		/// </summary>
		/// <param name="dataSetObj">Datset object that contains the data set information</param>
		/// <param name="dataStruct">A populated dataset structure that has the information for updatingthe Node</param>
		/// <returns> True if success otherwise false</returns>
		private bool UpdateDSScheduleData(BBDataSet dataSetObj, ref UpdateDataSetData dataStruct)
		{
			// Schedule update: type first, then data, each replaced or appended in the schedule
			// element found by local id or database id. A delete request writes only the
			// dataset_id marker and returns.
			bool returnValue = true;
			//If there is an DataSetSchedule element then update it
			if (dataSetObj.DSInfo.Schedule.bFlag == true) 
			{
				// LocateComplexNode searches the whole document under the root, so a schedule
				// local id must be unique across all datasets, not only within this one. The same
				// holds for every other child section.
				dataStruct.ParentType = DS_SCHEDULE;
				//If there is database ID assign it
				if ((dataSetObj.DSInfo.Schedule.databaseID != null) && (dataSetObj.DSInfo.Schedule.databaseID.Trim().Length > 0))
				{
					dataStruct.ParentDBID = dataSetObj.DSInfo.Schedule.databaseID.Trim();
				}

				//If there is a local ID assign it
				if ((dataSetObj.DSInfo.Schedule.LocalID != null) && (dataSetObj.DSInfo.Schedule.LocalID.Trim().Length > 0))
				{
					dataStruct.ParentLCID = dataSetObj.DSInfo.Schedule.LocalID.Trim();
				}

				//If the DataSetSchedule element has a delete flag set the update that and return
				if ((dataSetObj.DSInfo.Schedule.deleteFlag != null) && (dataSetObj.DSInfo.Schedule.deleteFlag.CompareTo("true") == 0))
				{
					dataStruct.ElementName = DATASET_ID;
					dataStruct.NewValue = DELETE_FLAG;
					//update the sub element
					return ChangeOrAppendDataSetData(dataStruct);
				}

				//Otherwise all the is to be done is update the values.
				if ((dataSetObj.DSInfo.Schedule.Type != null) && (dataSetObj.DSInfo.Schedule.Type.Trim().Length > 0))
				{
					dataStruct.ElementName = DS_SCHEDULE_TYPE;
					dataStruct.NewValue = dataSetObj.DSInfo.Schedule.Type.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
				if ((dataSetObj.DSInfo.Schedule.Data != null) && (dataSetObj.DSInfo.Schedule.Data.Trim().Length > 0))
				{
					dataStruct.ElementName = DS_SCHEDULE_DATA;
					dataStruct.NewValue = dataSetObj.DSInfo.Schedule.Data.Trim();
					returnValue = ChangeOrAppendDataSetData(dataStruct);
				}
			}
			return returnValue;
		}//end of UpdateDSScheduleData

		/// <summary>
		/// Updates the Exclusion elements node of a dataset and its sub items based on the actual DataSet object
		/// </summary>
		/// <param name="dataSetObj">Datset object that contains the data set information</param>
		/// <param name="dataStruct">A populated dataset structure that has the information for updatingthe Node</param>
		/// <returns> True if success otherwise false</returns>
		private bool UpdateDSExclusionsData(BBDataSet dataSetObj, ref UpdateDataSetData dataStruct)
		{
			// Walks every exclusion with bFlag set. For each, either a delete marker or the paths
			// value is written, never both.
			bool returnValue = true;
			//If there is an options element then update it
			foreach(DataSetExclusion excluInfo in dataSetObj.DSInfo.Exclusions)
			{
				if (excluInfo.bFlag == true)
				{
					dataStruct.ParentType = DS_EXCLUSION;

					//If there is database ID assign it
					if ((excluInfo.databaseID != null) && (excluInfo.databaseID.Trim().Length > 0))
					{
						// ParentDBID and ParentLCID are assigned only when the exclusion has them.
						// An exclusion that lacks one keeps the value left by the previous
						// exclusion in the loop or by an earlier section.
						dataStruct.ParentDBID = excluInfo.databaseID.Trim();
					}

					//If there is a local ID assign it
					if ((excluInfo.LocalID != null) && (excluInfo.LocalID.Trim().Length > 0))
					{
						dataStruct.ParentLCID = excluInfo.LocalID.Trim();
					}

					//If the DataSetExclusion element has a delete flag set the update that
					if ((excluInfo.deleteFlag != null) && (excluInfo.deleteFlag.CompareTo("true") == 0))
					{
						dataStruct.ElementName = DATASET_ID;
						dataStruct.NewValue = DELETE_FLAG;
						//update the sub element
						returnValue = ChangeOrAppendDataSetData(dataStruct);
					}
					else if ((excluInfo.Paths != null) && (excluInfo.Paths.Trim().Length > 0))
					{
						dataStruct.ElementName = DS_EXCLUSION_PATHS;
						dataStruct.NewValue = excluInfo.Paths.Trim();
						returnValue = ChangeOrAppendDataSetData(dataStruct);

					}
				}//end if 
			}
			// Only the last exclusion's result is returned.
			return returnValue;
		}//end of UpdateDSExclusionsData

		/// <summary>
		/// Updates the Item elements node of a dataset and its sub items based on the actual DataSet object
		/// </summary>
		/// <param name="dataSetObj">Datset object that contains the data set information</param>
		/// <param name="dataStruct">A populated dataset structure that has the information for updatingthe Node</param>
		/// <returns> True if success otherwise false</returns>
		private bool UpdateDSItemsData(BBDataSet dataSetObj, ref UpdateDataSetData dataStruct)
		{
			// Items follow the exclusion scheme. Either a delete marker is written, or source and
			// target are each replaced or appended in the item element found by its ids.
			bool returnValue = true;
			//If there is an options element then update it
			foreach(DataSetItem itemInfo in dataSetObj.DSInfo.Items)
			{
				if (itemInfo.bFlag == true)
				{
					dataStruct.ParentType = DS_ITEM;

					//If there is database ID assign it
					if ((itemInfo.databaseID != null) && (itemInfo.databaseID.Trim().Length > 0))
					{
						dataStruct.ParentDBID = itemInfo.databaseID.Trim();
					}

					//If there is a local ID assign it
					if ((itemInfo.LocalID != null) && (itemInfo.LocalID.Trim().Length > 0))
					{
						// As with exclusions, an item without a local id reuses the ParentLCID
						// left by the previous item.
						dataStruct.ParentLCID = itemInfo.LocalID.Trim();
					}

					//If the DataSetItems element has a delete flag set the update that
					if ((itemInfo.deleteFlag != null) && (itemInfo.deleteFlag.CompareTo("true") == 0))
					{
						dataStruct.ElementName = DATASET_ID;
						dataStruct.NewValue = DELETE_FLAG;
						//update the sub element
						returnValue = ChangeOrAppendDataSetData(dataStruct);
					}
					else
					{
						if ((itemInfo.Source != null) && (itemInfo.Source.Trim().Length > 0))
						{
							dataStruct.ElementName = DS_ITEM_SOURCE;
							dataStruct.NewValue = itemInfo.Source.Trim();
							returnValue = ChangeOrAppendDataSetData(dataStruct);
						}
						if ((itemInfo.Target != null) && (itemInfo.Target.Trim().Length > 0))
						{
							dataStruct.ElementName = DS_ITEM_TARGET;
							dataStruct.NewValue = itemInfo.Target.Trim();
							returnValue = ChangeOrAppendDataSetData(dataStruct);
						}
					}
				}//end if 
			}
			return returnValue;
		}//end of UpdateDSItemsData

		/// <summary>
		/// Updates the Historys elements node of a dataset and its sub items based on the actual DataSet object
		/// </summary>
		/// <param name="dataSetObj">Datset object that contains the data set information</param>
		/// <param name="dataStruct">A populated dataset structure that has the information for updatingthe Node</param>
		/// <returns> True if success otherwise false</returns>
		private bool UpdateDSHistorysData(BBDataSet dataSetObj, ref UpdateDataSetData dataStruct)
		{
			// History version of the loop. The date is used as ParentLCID, because GetLocalIDName
			// maps histories to their date element, and ParentDBID is never set here.
			bool returnValue = true;
			//If there is an options element then update it
			foreach(DataSetHistory hisInfo in dataSetObj.DSInfo.Historys)
			{
				if (hisInfo.bFlag == true)
				{
					dataStruct.ParentType = DS_HISTORY;
					
					//If there is a date use it as the local ID
					if ((hisInfo.Date != null) && (hisInfo.Date.Trim().Length > 0))
					{
						// LocateComplexNode compares this value with the text of the
						// ds_history_date child.
						dataStruct.ParentLCID = hisInfo.Date;
					}


					//If the DataSetHistory element has a delete flag set the update that
					if ((hisInfo.deleteFlag != null) && (hisInfo.deleteFlag.CompareTo("true") == 0))
					{
						dataStruct.ElementName = DATASET_ID;
						dataStruct.NewValue = DELETE_FLAG;
						//update the sub element
						returnValue = ChangeOrAppendDataSetData(dataStruct);
					}
					else
					{
						if ((hisInfo.Date != null) && (hisInfo.Date.Trim().Length > 0))
						{
							dataStruct.ElementName = DS_HISTORY_DATE;
							dataStruct.NewValue = hisInfo.Date.Trim();
							returnValue = ChangeOrAppendDataSetData(dataStruct);
						}
						if ((hisInfo.Status != null) && (hisInfo.Status.Trim().Length > 0))
						{
							dataStruct.ElementName = DS_HISTORY_STATUS;
							dataStruct.NewValue = hisInfo.Status.Trim();
							returnValue = ChangeOrAppendDataSetData(dataStruct);
						}
						if ((hisInfo.TotalFiles != null) && (hisInfo.TotalFiles.Trim().Length > 0))
						{
							dataStruct.ElementName = DS_HISTORY_TOTAL_FILES;
							dataStruct.NewValue = hisInfo.TotalFiles.Trim();
							returnValue = ChangeOrAppendDataSetData(dataStruct);
						}
						if ((hisInfo.Perfomance != null) && (hisInfo.Perfomance.Trim().Length > 0))
						{
							dataStruct.ElementName = DS_HISTORY_PERFORMANCE;
							dataStruct.NewValue = hisInfo.Perfomance.Trim();
							returnValue = ChangeOrAppendDataSetData(dataStruct);
						}
					}
				}//end if 
			}
			return returnValue;
		}//end of UpdateDSHistorysData

		/// <summary>
		/// The following methods are used for transversing the tree
		/// Use the next method to do depth first transveral
		/// Example
		/// EntryInfo myEntryInfo;
		/// GetFirstEntry(out myEntryInfo);
		/// while(GetNextEntryDeepFirst(out myEntryInfo))
		/// {
		///		Util.CUtil myUtil = new Util.CUtil();
		///		String msg = "Node Name: " + myEntryInfo.entryName;
		///		myUtil.LogMessages(msg, EventLogEntryType.Information);
		/// }
		/// </summary>
		/// <param name="entryInfo">A structure with entry information</param>
		/// <returns>True if success</returns>
		public bool GetFirstEntryDeepFirst(out EntryInfo entryInfo)
		{
			// Starts a post-order walk over complex elements. The first entry reported is the
			// deepest node reached by taking the first complex child again and again, starting
			// from the root.
			bool returnValue = true;
			entryInfo = new EntryInfo();

			m_nav = m_doc.CreateNavigator();
			// MoveToRoot goes to the document node. The XML declaration is not a navigator node,
			// so MoveToFirstChild lands on the root bb_client element when no comment or
			// processing instruction comes before it.
			m_nav.MoveToRoot();	//Move to root (bb_client in the log file)
			m_nav.MoveToFirstChild();	//Move to client info (bb_client_info)

			//Go to the leave Complex node 
			GetLeaveComplexNode(m_nav);

			// Example: if the root's first complex child is bb_client_info and it has no complex
			// children, m_nav stops on bb_client_info. If the first complex child were a
			// bb_dataset whose first complex child is bb_ds_opts, m_nav would stop on bb_ds_opts.
			entryInfo.entryName = m_nav.Name;
			//Get and set the databaseID
			GetDataBaseID(m_nav, out entryInfo.databaseID);
			//Get And Set the LocalID
			GetLocalID(m_nav, out entryInfo.localID);
			// Always true. The out values stay empty when the node reached has no id attribute or
			// local id child.
			return returnValue;
		}//end of GetFirstEntryDeepFirst

		/// <summary>
		/// This method will get the next complex element in a deep transverse manner. It will
		/// return false only when the end of the file has been reached. 
		/// </summary>
		/// <param name="entryInfo">A struct with the information of the current element</param>
		/// <returns>True if success otherwise false if end of file reached</returns>
		public bool GetNextEntryDeepFirst(out EntryInfo entryInfo)
		{
			// Continues the walk from m_nav. Simple siblings are skipped. A complex sibling is
			// followed down to its deepest first complex child, which is reported. When no complex
			// sibling remains, the parent is reported, which makes the order post-order.
			bool returnValue = false;
			entryInfo = new EntryInfo();
			
			while (m_nav.MoveToNext())
			{
				if (IsComplexNode(m_nav))
				{
					GetLeaveComplexNode(m_nav);
					entryInfo.entryName = m_nav.Name;
					GetDataBaseID(m_nav, out entryInfo.databaseID);
					GetLocalID(m_nav, out entryInfo.localID);
					returnValue = true;
					break;
				}
			}//End while there are more to the current child

			// Example: at bb_ds_opts inside a dataset that has a later bb_ds_item sibling, the
			// item is reported next. On the following call no complex sibling remains, so
			// bb_dataset itself is reported. After the root is reported, the next call moves to
			// the document node and reports it, and only the call after that returns false.
			if (returnValue == false) //We came out of the while loop but didnt find a complex node
				//Come back to the parent and return those values.
			{
				if (m_nav.MoveToParent())
				{
					entryInfo.entryName = m_nav.Name;
					GetDataBaseID(m_nav, out entryInfo.databaseID);
					GetLocalID(m_nav, out entryInfo.localID);
					returnValue = true;
				}
			}
			return returnValue;
		}//end of GetNextEntryDeepFirst

		/// <summary>
		/// Gets the fist entry in a tree transversal preocess. This method uses language XPATH
		///  Example
		/// EntryInfo myEntryInfo;
		/// GetFirstEntry(out myEntryInfo);
		/// while(GetNextEntry(out myEntryInfo))
		/// {
		///		Util.CUtil myUtil = new Util.CUtil();
		///		String msg = "Node Name: " + myEntryInfo.entryName;
		///		myUtil.LogMessages(msg, EventLogEntryType.Information);
		/// }
		/// </summary>
		/// <param name="entryInfo"> A structure with the information of the current element. See struct definition for the structure data</param>
		/// <returns>True if success</returns>
		public bool GetFirstEntry(out EntryInfo entryInfo)
		{
			// Starts the document-order walk at the root bb_client element and reports the root as
			// the first entry. MoveToFirstChild reaches the root for the same reason as in
			// GetFirstEntryDeepFirst.
			bool returnValue = true;
			entryInfo = new EntryInfo();
			
			m_nav = m_doc.CreateNavigator();
			m_nav.MoveToRoot();	//Move to root (bb_client in the log file)
			m_nav.MoveToFirstChild();	//Move to client info (bb_client_info)

			entryInfo.entryName = m_nav.Name;
			//Get and set the databaseID
			GetDataBaseID(m_nav, out entryInfo.databaseID);
			//Get And Set the LocalID
			GetLocalID(m_nav, out entryInfo.localID);
			return returnValue;
		}//end of GetFirstEntry

		/// <summary>
		/// Get the next entry in a tree transversal preocess. This method uses language XPATH
		/// to do the search. The advantage is that can subsitute text from the command line easily.
		/// </summary>
		/// <param name="entryInfo"> A structure with the information of the current element. See struct definition for the structure data</param>
		/// <returns> True if success</returns>
		public bool GetNextEntry(out EntryInfo entryInfo)
		{
			// Moves m_nav forward and stops at the next complex element, passing over simple ones.
			// Returns false once no complex element follows, leaving m_nav on the last element
			// reached.
			bool returnValue = false;
			entryInfo = new EntryInfo();

			// MoveToFollowing(XPathNodeType.Element) visits a node's descendants before its
			// following siblings, which gives document order across the whole tree.
			while (m_nav.MoveToFollowing(XPathNodeType.Element))
			{
				if (IsComplexNode(m_nav))
				{
					entryInfo.entryName = m_nav.Name;
					GetDataBaseID(m_nav, out entryInfo.databaseID);
					GetLocalID(m_nav, out entryInfo.localID);
					returnValue = true;
					break;
				}
			}//End while there are more to the current child
			return returnValue;
		}//end of GetNextEntry

		/// <summary>
		/// Changes the navigator to the leaveste teminal complex node
		/// </summary>
		public void GetLeaveComplexNode(XPathNavigator nav)
		{
			// Recursive descent. It moves to the first element child, scans it and its siblings
			// for the first complex one and recurses into it. If none is complex it returns to the
			// parent, so nav ends on the node below which no complex child exists. A node without
			// element children leaves nav unchanged.
			if (nav.MoveToChild(XPathNodeType.Element))
			{
				do{
					if (IsComplexNode(nav))
					{
						GetLeaveComplexNode(nav);
						// The return after the recursive call ends the sibling scan, so only the
						// first complex child at each level is followed.
						return;
					}
				}while(nav.MoveToNext());
				//If get here there is not complex node so move back 
				nav.MoveToParent();
			}
		}//end of GetLeaveComplexNode

		/// <summary>
		/// Determines if a log file is empy
		/// </summary>
		public bool IsEmptyFile(String fileName)
		{
			// Loads its own copy of the file. Returns true when the root's children are only the
			// client local id, cdata and sdata, or when there is no bb_client root in NS3.
			// Attributes such as taldaren_itclient_id and pull_time are not children in the XPath
			// model, so they never make the file non-empty.
			bool returnValue = true;
			XPathNavigator navObj = null;
			XmlDocument myDoc = new XmlDocument();
			myDoc.PreserveWhitespace = false;
			myDoc.XmlResolver = null;
			myDoc.Load(fileName);
			navObj = myDoc.CreateNavigator();
			// MoveToFollowing from the document node finds the first bb_client in NS3. A document
			// without one is reported as empty.
			if (navObj.MoveToFollowing(BB_CLIENT, NS3))
			{
				XPathNodeIterator it = navObj.SelectChildren(XPathNodeType.All);
				while (it.MoveNext())
				{
					navObj = it.Current;
					// Names are compared as qualified names. Any child other than the three
					// listed, for example a bb_dataset, ends the scan with false.
					if ((navObj.Name.CompareTo(CLIENT_LID) != 0) && (navObj.Name.CompareTo(CDATA) != 0) && (navObj.Name.CompareTo(SDATA) != 0))
					{
						returnValue = false;
						break;
					}
				}
			}
			return returnValue;
		}//end of isEmptyFile

		/// <summary>
		/// Process a BBclientTempTVL.log file. This file is downloaded from the server. It processes the 
		/// information to decide what has to be done
		/// </summary>
		public bool ProcessServerResponseFile(String serverFile)
		{
			// Loads the server file with whitespace dropped and external resolution disabled, then
			// returns true. A file that is not well-formed XML makes Load throw, and that
			// exception is not caught here.
			bool returnValue = true;
			XmlDocument myDoc = new XmlDocument();
			XPathNavigator myNav;
			myDoc.PreserveWhitespace = false;
			myDoc.XmlResolver = null;
			myDoc.Load(serverFile);
			myNav = myDoc.CreateNavigator();
			return returnValue;
		}//end of ProcessServerReponseFile

		#endregion

		#region Delete methods

		/// <summary>
		/// Add a delete element to a log file
		/// </summary>
		/// <param name="id">The id of the element to be deleted</param>
		/// <returns>True if success otherwise false.</returns>
		private bool AddDeleteElement(String id)
		{
			bool returnValue = false;

			return returnValue;
		}//end of AddDeleteElement

		/// <summary>
		/// Delete a node element from the client log file. Only one usage for this function that is
		/// to delete a data set such as:
		/// <bb_dataset dataset_id="2">
		///		<dataset_LID>2</dataset_LID>
		///		<deleteflag>true</deleteflag >
		/// </bb_dataset>
		/// </summary>
		/// <param name="nav">The navigator object</param>
		/// <param name="nodeName">The name of the node to be deleted. Must be a complex node</param>
		/// <param name="id">The id of hte node to be deleted</param>
		/// <returns>True if success otherwise false</returns>
		private bool DeleteElement(XPathNavigator nav, String nodeName, String id)
		{
			bool returnValue = false;

			return returnValue;
		}//end of DeleteElement

		/// <summary>
		/// Delete a data set with the given id
		/// </summary>
		/// <param name="id">The id of the data set to be deleted</param>
		/// <returns> True if success otherwise false</returns>
		public bool DeleteDataSet(String id)
		{
			// The id is compared only with the text of each dataset's dataset_lid child, because
			// LocateComplexNode matches local ids, so a database id finds nothing. The dataset is
			// removed from m_doc only, and a save is needed to write the change to disk.
			bool returnValue = false;

			XPathNavigator tempNav = null;
			// DeleteSelf removes the dataset together with all its nested sections.
			if ((LocateComplexNode(XML.BB_DATASET, id, out tempNav)) && (tempNav != null))
			{
				tempNav.DeleteSelf();
				returnValue = true;
			}
			return returnValue;
		}//end of DeleteDataSet

		/// <summary>
		/// Delete an item with the given id under the specified data set
		/// </summary>
		/// <param name="dataSetID">The ID of the data set in which the item resides</param>
		/// <param name="itemID">The ID of the item to be deleted</param>
		/// <returns>True if success otherwise false</returns>
		public bool DeleteItem(String dataSetID, String itemID)
		{
			// First finds the dataset among the root's direct children, then the item among that
			// dataset's direct children. Each id is compared either with the local id child or
			// with the id attribute, as IsLocalID decides.
			bool returnValue = false;

			XPathNavigator tempNav = null;
			if ((LocateDataSetChildNode(dataSetID, XML.DS_ITEM, itemID, out tempNav)) && (tempNav != null))
			{
				tempNav.DeleteSelf();
				returnValue = true;
			}

			return returnValue;
		}//end of DeleteItem

		/// <summary>
		/// Deletes an exclusion with the given id under a specific data set
		/// </summary>
		/// <param name="dataSetID">The ID of the data set in which the exclusion resides</param>
		/// <param name="exclusionID">The ID of the exclusion to be deleted</param>
		/// <returns>True if success otherwise false</returns>
		public bool DeleteExclusion(String dataSetID, String exclusionID)
		{
			// Same lookup as DeleteItem, with bb_ds_exclusion as the child type. Only the first
			// matching exclusion is removed.
			bool returnValue = false;

			XPathNavigator tempNav = null;
			if ((LocateDataSetChildNode(dataSetID, XML.DS_EXCLUSION, exclusionID, out tempNav)) && (tempNav != null))
			{
				tempNav.DeleteSelf();
				returnValue = true;
			}

			return returnValue;
		}//end of DeleteExclusion

		/// <summary>
		/// Deletes the complex entry from the log file.
		/// </summary>
		/// <param name="entryInfo">An structure with the information about the node to be deleted</param>
		/// <returns>True if success otherwise false</returns>
		public bool DeleteEntry(EntryInfo entryInfo)
		{
			// Deletes the first element named entryInfo.entryName whose local id text equals
			// entryInfo.localID, searching the root and all its descendants. An EntryInfo from the
			// traversal methods can be passed in directly.
			bool returnValue = false;
			XPathNavigator tempNav = null;
			if (LocateComplexNode(entryInfo.entryName, entryInfo.localID, out tempNav) && (tempNav != null))
			{
				tempNav.DeleteSelf();
				returnValue = true;
			}
			return returnValue;
		}//end of DeleteEntry

		/// <summary>
		/// This function only deletes the simple child elements of a node.
		/// </summary>
		/// <param name="entryInfo">An entryInfo structure that has the node name and local ID</param>
		/// <returns>Retuns true if success otherwise false</returns>
		public bool DeleteSimpleChildElements(EntryInfo entryInfo)
		{
			// Removes every non-complex child except an element named exactly taldaren_itclient_lid
			// and the local id child of the section's own type, such as client_info_lid, so
			// LocateComplexNode can still find that section afterwards.
			bool returnValue = false;
			XPathNavigator tempNav = null;
			String localIDName = null;
			GetLocalIDName(entryInfo.entryName, out localIDName);
			if ((LocateComplexNode(entryInfo.entryName, entryInfo.localID, out tempNav))
				&& (tempNav != null))
			{
				XPathNodeIterator it = tempNav.SelectChildren(XPathNodeType.All);
				while (it.MoveNext())
				{
					XPathNavigator n = it.Current;
					if ((n.Name.CompareTo(CLIENT_LID) != 0) && (n.Name != localIDName) && (IsComplexNode(n) == false))
					{
						// After a deletion the iterator is rebuilt from the first child, because
						// iteration cannot continue from a removed node. The scan then starts
						// again and ends only after a full pass in which every child is kept. With
						// n removable children this takes on the order of n squared steps.
						n.DeleteSelf();
						//reset the iterator
						it = tempNav.SelectChildren(XPathNodeType.All);
					}
				}//end while 
				// true means only that the node was found; it does not report how many children
				// were removed.
				returnValue = true;
			}//end if there is a Node
			return returnValue;
		}//end of DeleteSimpleChildElements

		#endregion

		#region Private Methods
		/// <summary>
		/// Gets the first node of a client
		/// </summary>
		/// <param name="clientObj">Contain the clientInfo</param>
		/// <returns>True if success otherwise false</returns>
		public bool GetClientInfo(Client clientObj)
		{
			// Reads from m_nav at its current position. MoveToFollowing searches forward from
			// there, so on a freshly created navigator it finds the root, but after a traversal
			// has moved m_nav past the root it returns false.
			bool returnValue = true;

			if (m_nav.MoveToFollowing(BB_CLIENT, NS3) == false) 
			{
				returnValue = false;
			}
			else
			{
				//Get the attributes
				if (m_nav.HasAttributes)
				{
					// The attribute loop moves m_nav onto the attributes. The MoveToParent call
					// below brings it back from the last attribute to bb_client before the
					// children are read.
					m_nav.MoveToFirstAttribute();
					do
					{
						switch(m_nav.Name)
						{
							case CLIENT_ID:
								// The taldaren_itclient_id attribute is the client's database id. For
								// an attribute navigator, InnerXml returns the attribute's value.
								clientObj.m_CBase.databaseID = m_nav.InnerXml;
								break;
							default: 
								break;
						}
					}while(m_nav.MoveToNextAttribute());
				}//End get attribut

				//Move back parent
				if (m_nav.MoveToParent() == false)
				{
					returnValue = false;
				}
				else
				{
					//Get all the children
					XPathNodeIterator it = m_nav.SelectChildren(XPathNodeType.All);
					while (it.MoveNext())
					{
						switch(it.Current.Name)
						{
							// A taldaren_itclient_id child element, if present, overrides the attribute
							// value, because children are read after attributes.
							case CLIENT_ID:
								clientObj.m_CBase.databaseID = it.Current.InnerXml;
								break;
							case CLIENT_LID:
								clientObj.m_CBase.LocalID = it.Current.InnerXml;
								break;
							case CDATA:
								// When this method is reached through CreateClient, CreateNavObj
								// has already removed the first cdata element, so this case sees
								// only a cdata element beyond the first.
								clientObj.m_CBase.CData = it.Current.InnerXml;
								break;
							case SDATA:
								clientObj.m_CBase.SData = it.Current.InnerXml;
								break;
							default:
								break;
						}
					}//end while it movenext
				}//end we can move to parent
			}// end we can move To BB_CLIENT
			return returnValue;
		}//end of GetClient

		/// <summary>
		/// Creates a new nav objet to work with 
		/// </summary>
		/// <returns>Returns true if success otherwise false</returns>
		private bool CreateNavObj(String sFileName)
		{
			// Replaces m_doc and m_nav with the contents of sFileName. Exceptions, for example
			// from a missing or malformed file, are logged at Information level and not rethrown.
			// The method then returns false, so its result shows whether the load succeeded.
			try
			{
				m_doc = new XmlDocument();
				// Whitespace-only text is dropped on load, so scans over SelectChildren(All) see
				// elements rather than indentation text.
				m_doc.PreserveWhitespace = false;
				m_doc.XmlResolver = null;
				m_doc.Load(sFileName);
				m_nav = m_doc.CreateNavigator();
				//Remove the Client Hash
				if (m_nav.CanEdit)
				{
					// Removes the first cdata element so the in-memory document does not hold the
					// hash from the previous save. SaveToFile computes and adds a new one.
					RemoveClientHash();
				}
			}
			catch(System.Exception ex)
			{
				// If Load throws, m_doc has already been replaced by a new empty document, while
				// m_nav still points into the previous one.
				m_Util.LogMessages("Exception in XML.CreateNavObj(). Error message is : " + ex.Message, System.Diagnostics.EventLogEntryType.Information);
				return false;
			}
			return true;
		}//end of CreateNavObj

		/// <summary>
		/// The validation event handler method and assign to the validation event by using the ValidationEventHandler delegate. 
		/// This method prints out a message stating whether the schema is valid or not. 
		/// </summary>
		/// <param name="sender">An output parameter</param>
		/// <param name="e">An output parameter</param>
		static void ValidationEventHandler(object sender, ValidationEventArgs e) 
		{
			// Writes schema validation errors and warnings to the console and ignores other
			// severities. Because the method is static, it cannot use m_Util for logging.
			switch (e.Severity) 
			{
				case XmlSeverityType.Error:
					Console.WriteLine("Error: {0}", e.Message);
					break;
				case XmlSeverityType.Warning:
					Console.WriteLine("Warning {0}", e.Message);
					break;
				default:
					break;
			}//end of switch
		}//end of ValidationEvenHandler

		/// <summary>
		/// Creates a new file with the given client parameters
		/// </summary>
		private bool CreateFile(String sFileName)
		{
			//Assumes and requires the following, otherwise crashes:
			//	clientLID
			//	sFileName
			//	Date/Time
			//Set Default returnValue to true
			bool returnValue = true;

			//We need three required fields:
			//	clientLID
			//	sFileName
			//	Date/Time
			//This assumes m_clientObj is not null
            System.Xml.XmlTextWriter myXmlTextWriter = new XmlTextWriter(sFileName, System.Text.Encoding.UTF8);
			// Formatting.None writes the whole document on one line, matching the whitespace-free
			// form in which the rest of the class loads and saves.
			myXmlTextWriter.Formatting = System.Xml.Formatting.None;
			myXmlTextWriter.WriteStartDocument();
			// No namespace argument is given here. The xmlns attribute on the next line declares
			// NS3 as the default namespace, so once the file is loaded, the root and its
			// unprefixed children are in NS3, which the later lookups require.
			myXmlTextWriter.WriteStartElement(BB_CLIENT);
			myXmlTextWriter.WriteAttributeString("xmlns" , NS3);
			// The xsi:type attribute and the tns and xsi prefix declarations form the same root
			// header that ApplySchemaToFile writes back after normalisation.
			myXmlTextWriter.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "bbClientType");
			myXmlTextWriter.WriteAttributeString("xmlns", "tns", null, NS3);
			myXmlTextWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			if ( (m_clientObj.m_CBase.databaseID != null) && (m_clientObj.m_CBase.databaseID.Trim().Length > 0) )
			{
				myXmlTextWriter.WriteAttributeString(CLIENT_ID, m_clientObj.m_CBase.databaseID.Trim());
			}
			// pull_time holds the value of CUtil.GetTimeInNumberOfSeconds at the moment the file
			// is written.
			myXmlTextWriter.WriteAttributeString(PULL_TIME, m_Util.GetTimeInNumberOfSeconds());
			//If clientObj is not null and if the client LID is not empyt then add it to the document
			if ( (m_clientObj.m_CBase.LocalID != null) && (m_clientObj.m_CBase.LocalID.Trim().Length > 0) )
			{
				//Add the client LID
				myXmlTextWriter.WriteElementString(CLIENT_LID, m_clientObj.m_CBase.LocalID.Trim());
				//Flush and close the xml
				myXmlTextWriter.WriteEndElement();
				// The end of the root element and of the document are written explicitly here.
				// Without a local id, closing the writer ends the root element with no local id
				// child, and the method returns false.
				myXmlTextWriter.WriteEndDocument();
				myXmlTextWriter.Flush();
				myXmlTextWriter.Close();
			}
			else
			{
				myXmlTextWriter.Close();
				returnValue = false;
			}

			return returnValue;
		}//end of create file

		/// <summary>
		/// Creates a new file with the given client parameters
		/// </summary>
		private bool CreateTamplateClientLogFile(String sFileName)
		{
			// Template version of CreateFile. It writes the same root header, optional database id
			// and pull_time, but the local id child is optional and the document is always closed.
			bool returnValue = true;

			System.Xml.XmlTextWriter myXmlTextWriter = new XmlTextWriter(sFileName, System.Text.Encoding.UTF8);
			myXmlTextWriter.Formatting = System.Xml.Formatting.None;
			myXmlTextWriter.WriteStartDocument();
			myXmlTextWriter.WriteStartElement(BB_CLIENT);
			myXmlTextWriter.WriteAttributeString("xmlns" , NS3);
			myXmlTextWriter.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "bbClientType");
			myXmlTextWriter.WriteAttributeString("xmlns", "tns", null, NS3);
			myXmlTextWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			if ( (m_clientObj.m_CBase.databaseID != null) && (m_clientObj.m_CBase.databaseID.Trim().Length > 0) )
			{
				myXmlTextWriter.WriteAttributeString(CLIENT_ID, m_clientObj.m_CBase.databaseID.Trim());
			}
			myXmlTextWriter.WriteAttributeString(PULL_TIME, m_Util.GetTimeInNumberOfSeconds());
			//If clientObj is not null and if the client LID is not empyt then add it to the document
			if ( (m_clientObj.m_CBase.LocalID != null) && (m_clientObj.m_CBase.LocalID.Trim().Length > 0) )
			{
				//Add the client LID
				myXmlTextWriter.WriteElementString(CLIENT_LID, m_clientObj.m_CBase.LocalID.Trim());
			}
			//Flush and close the xml
			myXmlTextWriter.WriteEndElement();
			myXmlTextWriter.WriteEndDocument();
			myXmlTextWriter.Flush();
			myXmlTextWriter.Close();
			return returnValue;
		}//end of CreateTamplateClientLogFile

		/// <summary>
		/// Creates a new file that marks the client with the given local ID as deleted
		/// </summary>
		public bool CreateDeleteClientFile(String sFileName, String ClientLID)
		{
			// Writes a minimal file whose root taldaren_itclient_id attribute is DELETE_FLAG (-1),
			// marking the client as deleted, plus the untrimmed ClientLID. When ClientLID is null
			// or empty nothing is written and false is returned.
			bool returnValue = false;
			if ((ClientLID != null) && (ClientLID.Length > 0))
			{
				System.Xml.XmlTextWriter myXmlTextWriter = new XmlTextWriter(sFileName, System.Text.Encoding.UTF8);
				myXmlTextWriter.Formatting = System.Xml.Formatting.None;
				myXmlTextWriter.WriteStartDocument();
				myXmlTextWriter.WriteStartElement(BB_CLIENT);
				myXmlTextWriter.WriteAttributeString("xmlns" , NS3);
				myXmlTextWriter.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "bbClientType");
				myXmlTextWriter.WriteAttributeString("xmlns", "tns", null, NS3);
				myXmlTextWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
				//Assomes the client has a an ID value
				myXmlTextWriter.WriteAttributeString(CLIENT_ID, XML.DELETE_FLAG);
				// pull_time is written after the delete marker, as in the other file writers.
				myXmlTextWriter.WriteAttributeString(PULL_TIME, m_Util.GetTimeInNumberOfSeconds());
				//Add the client LID
				myXmlTextWriter.WriteElementString(CLIENT_LID, ClientLID);
				//Flush and close the xml
				myXmlTextWriter.WriteEndElement();
				myXmlTextWriter.WriteEndDocument();
				myXmlTextWriter.Flush();
				myXmlTextWriter.Close();
				returnValue = true;
			}
			return returnValue;
		}//end of CreateDeleteClientFile

		/// <summary>
		/// Appends a simple data element to the root node
		/// </summary>
		public bool InsertClientBaseSimpleElement(String name, String value)
		{
			// Appends a new element after the root's existing children. An element with the same
			// name is not replaced, so two calls with one name produce two elements. A null or
			// blank value is skipped, and true is returned either way.
			if ( (value != null) && (value.Trim().Length > 0) )
			{
				XmlElement myElement = m_doc.CreateElement(name, NS3);
				myElement.InnerText = value.Trim();
				m_doc.DocumentElement.AppendChild(myElement);
			}//end if to validate element can be created
			return true;
		}//end of InsertClientBaseSimpleElement

		/// <summary>
		/// Useful for debug purposes Right now writes it to a file
		/// </summary>
		public bool WriteDocToFile(String filename)
		{
			// With a null encoding, XmlTextWriter writes UTF-8 and leaves the encoding attribute
			// out of the declaration. The document is written as held, with no cdata and no schema
			// normalisation.
			System.Xml.XmlTextWriter writer = new XmlTextWriter(filename, null);
			m_doc.WriteTo(writer);
			writer.Flush();
			writer.Close();
			return true;
		}//end of WriteDocToFile

		public bool InsertServerHash(String sHash)
		{
			// Replaces the server data. Each RemoveServerHash call removes one sdata element, so
			// the empty-bodied loop runs until none remain, and then one new sdata is appended at
			// the end of the root. Example: with two sdata elements present, three calls run
			// (true, true, false). A null or empty sHash leaves the document unchanged, including
			// any existing sdata.
			if ((sHash != null) && (sHash.Length > 0))
			{
				//Remove any SData or server hash elements
				while (RemoveServerHash() != false);
				//Create element
				XmlElement myElement = m_doc.CreateElement(SDATA, NS3);
				myElement.InnerText = sHash;
				m_doc.DocumentElement.AppendChild(myElement);
			}
			
			return true;
		}//end of InsertServerHash

		/// <summary>
		/// Removes a server hash from a log file and returns true if done else false
		/// </summary>
		/// <returns> returns true if done else false</returns>
		public bool RemoveServerHash()
		{
			// Removes only the first sdata found by tag name and reports whether one existed.
			// Removal goes through DocumentElement.RemoveChild, so the element must be a direct
			// child of the root.
			bool returnValue = false;

			XmlNodeList list = m_doc.GetElementsByTagName(SDATA);
			System.Collections.IEnumerator myEnumerator = list.GetEnumerator();
			while (myEnumerator.MoveNext()) 
			{
				XmlNode eachNode = (XmlNode)myEnumerator.Current;
				m_doc.DocumentElement.RemoveChild(eachNode);
				returnValue = true;
				break;
			}//end while

			return returnValue;
		}//end of RemoveServerHash

		/// <summary>
		/// Overload of RemoveServerHash for a document other than m_doc, with the same rules.
		/// </summary>
		public bool RemoveServerHash(XmlDocument doc)
		{
			bool returnValue = false;

			XmlNodeList list = doc.GetElementsByTagName(SDATA);
			System.Collections.IEnumerator myEnumerator = list.GetEnumerator();
			while (myEnumerator.MoveNext()) 
			{
				XmlNode eachNode = (XmlNode)myEnumerator.Current;
				doc.DocumentElement.RemoveChild(eachNode);
				returnValue = true;
				break;
			}//end while

			return returnValue;
		}//end of RemoveServerHash

		private bool RemoveClientHash()
		{
			// Removes the first cdata element, which must be a direct child of the root, and
			// returns true whether or not one was found.
			bool returnValue = true;

			XmlNodeList list = m_doc.GetElementsByTagName(CDATA);
			System.Collections.IEnumerator myEnumerator = list.GetEnumerator();
			while (myEnumerator.MoveNext()) 
			{
				XmlNode eachNode = (XmlNode)myEnumerator.Current;
				m_doc.DocumentElement.RemoveChild(eachNode);
				break;
			}//end while

			return returnValue;
		}//end of RemoveClientHash

		/// <summary>
		/// Overload for another document, with the same behaviour.
		/// </summary>
		private bool RemoveClientHash(XmlDocument doc)
		{
			bool returnValue = true;

			XmlNodeList list = doc.GetElementsByTagName(CDATA);
			System.Collections.IEnumerator myEnumerator = list.GetEnumerator();
			while (myEnumerator.MoveNext()) 
			{
				XmlNode eachNode = (XmlNode)myEnumerator.Current;
				doc.DocumentElement.RemoveChild(eachNode);
				break;
			}//end while

			return returnValue;
		}//end of RemoveClientHash

		/// <summary>
		/// Computes the hash of m_doc as it would appear on disk and appends it as a cdata element.
		/// The temporary file name is relative, so the file is created in the process's current
		/// directory; it includes a value from CUtil.GetUniqueLocalID.
		/// </summary>
		private bool InsertClientHash()
		{
			try
			{
				//Assume m_doc is populate
				//Save the current doc as a temporary XLM file, to avoid changing the preserveWhitespace property;
				String tempFileName = "XMLInsertClientHashTemp" + m_Util.GetUniqueLocalID() + ".xml";
				// PreserveWhitespace is set to true here and not restored, so the document keeps
				// that setting after the method returns.
				m_doc.PreserveWhitespace = true;
				m_doc.Save(tempFileName);
				// GetHashFromFile first rewrites the temporary file through ApplySchemaToFile, so
				// the hash covers the schema-normalised text, not the raw save.
				String hash = GetHashFromFile(tempFileName);
				if (File.Exists(tempFileName))
				{
					File.Delete(tempFileName);
				}
				//Create the element
				if (hash.Length > 0)
				{
					// An empty hash adds no cdata element. Because the element is appended after
					// hashing, the hash never covers itself.
					XmlElement myElement = m_doc.CreateElement(CDATA, NS3);
					myElement.InnerText = hash;
					m_doc.DocumentElement.AppendChild(myElement);
				}
			}
			catch (System.Exception ex)
			{
				// Any failure, including an exception from GetHashFromFile or a file error, is
				// logged at Error level and leaves the document without cdata. The method returns
				// true regardless.
				m_Util.LogMessages("Exception in XML.InsertClientHash message : " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
			return true;
		}//end of InsertClientHash

		/// <summary>
		/// Version for another document. It has no exception handler, so errors reach MergeFile,
		/// and its temporary file name uses a different prefix.
		/// </summary>
		private bool InsertClientHash(XmlDocument doc)
		{
			//Assume m_doc is populate
			//Save the current doc as a temporary XLM file, to avoid changing the preserveWhitespace property;
			String tempFileName = "XMLInsertClientHashTemp2" + m_Util.GetUniqueLocalID() + ".xml";
			doc.PreserveWhitespace = true;
			doc.Save(tempFileName);
			String hash = GetHashFromFile(tempFileName);
			if (File.Exists(tempFileName))
			{
				File.Delete(tempFileName);
			}
			//Create the element
			if (hash.Length > 0)
			{
				XmlElement myElement = doc.CreateElement(CDATA, NS3);
				myElement.InnerText = hash;
				doc.DocumentElement.AppendChild(myElement);
			}
			return true;
		}//end of InsertClientHash

		/// <summary>
		/// Rewrites sFileName in place through ApplySchemaToFile before reading it, so the file on
		/// disk changes as a side effect. The text then goes through CUtil.AdjustXMLForServer, and
		/// CUtil.EncodeString turns it into the hash string. Whitespace handling and schema
		/// normalisation both affect the result.
		/// </summary>
		public String GetHashFromFile(String sFileName)
		{
			//Assume the file is saved
			//Create and apply the schema
			ApplySchemaToFile(sFileName, sFileName, m_schemaFileName);
			//Read the file
			String fileContents;
			// ReadFile returns the normalised text that ApplySchemaToFile wrote, and that text has
			// already been through AdjustXMLForServer once.
			fileContents = m_Util.ReadFile(sFileName);
			//Change the contents to the correct format for the server
			fileContents = m_Util.AdjustXMLForServer(fileContents);
			//Calculate the hash, after Encoding it in UTF-8
			String hashString = m_Util.EncodeString(fileContents);
			return hashString;
		}//end of GetHash

		/// <summary>
		/// Create a client information element to the the document
		/// </summary>
		/// <param name="infoData">The information to be added to the log file</param>
		/// <param name="infoElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateClientInfoElement(ClientInfo infoData, out XmlElement infoElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			infoElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (infoData.LocalID == null) || (infoData.LocalID.Trim().Length == 0) )
			{
				// Without a non-empty local id no element is built and infoElement stays null.
				// Callers check both the return value and the element.
				return false;
			}

			//Assume we have the neccessary element to create a info element
			infoElement = m_doc.CreateElement(CLIENT_INFO, NS3);
			//Set the ID attribute
			if ( (infoData.databaseID != null) && (infoData.databaseID.Trim().Length > 0) )
			{
				// The database id becomes the client_info_id attribute only when present. An
				// element created before a database id is known therefore has no attribute, and
				// GetDataBaseID reports false for it.
				infoElement.SetAttribute(CLIENT_INFO_ID, infoData.databaseID.Trim());
			}

			//Append the LocalID element to the infoElement
			if ( (infoData.LocalID != null) && (infoData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_INFO_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = infoData.LocalID.Trim();
				// Children are appended in a fixed order: local id, delete marker, status,
				// version, build, default-config flag, config id. Values are trimmed, and empty
				// ones produce no element.
				infoElement.AppendChild(newElement);
			}

			if ((infoData.deleteFlag != null) && (infoData.deleteFlag.CompareTo("true") == 0))
			{
				// Delete marker for the section: a taldaren_itclient_id child with -1, written when
				// deleteFlag is exactly the lower-case text true.
				XmlElement newElement = m_doc.CreateElement(CLIENT_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				infoElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (infoData.Status != null) && (infoData.Status.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_INFO_STATUS, NS3);
				//Insert the text in the node
				newElement.InnerText = infoData.Status.Trim();
				infoElement.AppendChild(newElement);
			}//end if status has something

			if ( (infoData.Version != null) && (infoData.Version.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_INFO_VERSION, NS3);
				//Insert the text in the node
				newElement.InnerText = infoData.Version.Trim();
				infoElement.AppendChild(newElement);
			}//end if version has something

			if ( (infoData.Build != null) && (infoData.Build.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_INFO_BUILD, NS3);
				//Insert the text in the node
				newElement.InnerText = infoData.Build.Trim();
				infoElement.AppendChild(newElement);
			}//end if build has something

			if ( (infoData.DefaultConfig != null) && (infoData.DefaultConfig.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_INFO_USE_DEFAULT_CONFIG, NS3);
				//Insert the text in the node
				newElement.InnerText = infoData.DefaultConfig.Trim();
				infoElement.AppendChild(newElement);
			}//end if default_config has something

			if ( (infoData.ConfigID != null) && (infoData.ConfigID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_INFO_CONFIG_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = infoData.ConfigID.Trim();
				infoElement.AppendChild(newElement);
			}//end if configid has something

			// Always true once the local id check has passed.
			return returnValue;
		}//end of CreateClientInfoElement

		/// <summary>
		/// Creates a client settings information element to the the document
		/// </summary>
		/// <param name="settingData">The information to be added to the log file</param>
		/// <param name="settingElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateClientSettingElement(ClientSetting settingData, out XmlElement settingElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			settingElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (settingData.LocalID == null) || (settingData.LocalID.Trim().Length == 0) )
			{
				// Builds the element the same way as CreateClientInfoElement. It is rejected
				// without a local id; otherwise it gets an id attribute only when a database id
				// exists, then the local id, the delete marker and each non-empty trimmed value.
				return false;
			}

			//Assume we have the neccessary element to create a setting element
			settingElement = m_doc.CreateElement(CLIENT_SETTING, NS3);
			//Set the ID attribute
			if ( (settingData.databaseID != null) && (settingData.databaseID.Trim().Length > 0) )
			{
				settingElement.SetAttribute(CLIENT_SETTING_ID, settingData.databaseID.Trim());
			}
			//Append the LocalID element to the settingElement
			if ( (settingData.LocalID != null) && (settingData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.LocalID.Trim();
				settingElement.AppendChild(newElement);
			}

			if ((settingData.deleteFlag != null) && (settingData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				settingElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (settingData.AlwaysAvail != null) && (settingData.AlwaysAvail.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_ALWAYS_AVAIL, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.AlwaysAvail.Trim();
				settingElement.AppendChild(newElement);
			}//end if AlwaysAvail has something

			if ( (settingData.AutoLaunch != null) && (settingData.AutoLaunch.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_AUTOLAUNCH, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.AutoLaunch.Trim();
				settingElement.AppendChild(newElement);
			}//end if AutoLaunch has something

			if ( (settingData.BackgroundMinutes != null) && (settingData.BackgroundMinutes.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_BGRD_MINUTES, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.BackgroundMinutes.Trim();
				settingElement.AppendChild(newElement);
			}//end if BackgroundMinutes has something

			if ( (settingData.DetailedProgress != null) && (settingData.DetailedProgress.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_DETAILED_PROGRESS, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.DetailedProgress.Trim();
				settingElement.AppendChild(newElement);
			}//end  DetailedProgress has something

			if ( (settingData.Password != null) && (settingData.Password.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_PASSWORD, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.Password.Trim();
				settingElement.AppendChild(newElement);
			}//end if Password has something

			if ( (settingData.PassPrompt != null) && (settingData.PassPrompt.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_PASS_PROMPT, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.PassPrompt.Trim();
				settingElement.AppendChild(newElement);
			}//end if PassPrompt has something

			if ( (settingData.Reminder != null) && (settingData.Reminder.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_REMINDER, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.Reminder.Trim();
				settingElement.AppendChild(newElement);
			}//end if Reminder has something

			if ( (settingData.ReminderBackup != null) && (settingData.ReminderBackup.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_REMINDER_BACKUP, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.ReminderBackup.Trim();
				settingElement.AppendChild(newElement);
			}//end if ReminderBackup has something

			if ( (settingData.ReminderDays != null) && (settingData.ReminderDays.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_REMINDER_DAYS, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.ReminderDays.Trim();
				settingElement.AppendChild(newElement);
			}//end if ReminderDays has something

			if ( (settingData.ReminderDate != null) && (settingData.ReminderDate.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_REMINDER_DATE, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.ReminderDate.Trim();
				settingElement.AppendChild(newElement);
			}//end if ReminderDate has something

			if ( (settingData.RestoreFiles != null) && (settingData.RestoreFiles.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETTING_RESTORE_FILES, NS3);
				//Insert the text in the node
				newElement.InnerText = settingData.RestoreFiles.Trim();
				settingElement.AppendChild(newElement);
			}//end if with data

			// Values appear in the order of the checks above, which is also their order in a newly
			// created section before schema normalisation.
			return returnValue;
		}//end of CreateClientSettingElement

		/// <summary>
		/// Creates a client setup information element to the the document
		/// </summary>
		/// <param name="setupData">The information to be added to the log file</param>
		/// <param name="setupElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateClientSetupElement(ClientSetup setupData, out XmlElement setupElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			setupElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (setupData.LocalID == null) || (setupData.LocalID.Trim().Length == 0) )
			{
				// Builds the setup element the same way as the setting element. A missing local id
				// returns false and leaves setupElement null.
				return false;
			}

			//Assume we have the neccessary element to create a setup element
			setupElement = m_doc.CreateElement(CLIENT_SETUP, NS3);
			//Set the ID attribute
			if ( (setupData.databaseID != null) && (setupData.databaseID.Trim().Length > 0) )
			{
				setupElement.SetAttribute(CLIENT_SETUP_ID, setupData.databaseID.Trim());
			}
			//Append the LocalID element to the setupElement
			if ( (setupData.LocalID != null) && (setupData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.LocalID.Trim();
				setupElement.AppendChild(newElement);
			}

			if ((setupData.deleteFlag != null) && (setupData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				setupElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (setupData.BlockNetwork != null) && (setupData.BlockNetwork.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_BLOCK_NETWORK, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.BlockNetwork.Trim();
				setupElement.AppendChild(newElement);
			}//end if BlockNetwork has something

			if ( (setupData.BlockSecurity != null) && (setupData.BlockSecurity.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_BLOCK_SECURITY, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.BlockSecurity.Trim();
				setupElement.AppendChild(newElement);
			}//end if BlockSecurity has something

			if ( (setupData.ExpandDisk != null) && (setupData.ExpandDisk.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_EXPAND_DISK, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.ExpandDisk.Trim();
				setupElement.AppendChild(newElement);
			}//end if ExpandDisk has something

			if ( (setupData.ResizeFat32 != null) && (setupData.ResizeFat32.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_RESIZE_FAT32, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.ResizeFat32.Trim();
				setupElement.AppendChild(newElement);
			}//end if ResizeFat32 has something

			if ( (setupData.InstallGlobal != null) && (setupData.InstallGlobal.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_INSTALL_GLOBAL, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.InstallGlobal.Trim();
				setupElement.AppendChild(newElement);
			}//end if InstallGlobal has something

			if ( (setupData.InstallSilent != null) && (setupData.InstallSilent.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_INSTALL_SILENT, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.InstallSilent.Trim();
				setupElement.AppendChild(newElement);
			}//end if InstallSilent has something

			if ( (setupData.LaunchBackup != null) && (setupData.LaunchBackup.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_LAUNCH_BACKUP, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.LaunchBackup.Trim();
				setupElement.AppendChild(newElement);
			}//end if LaunchBackup has something

			if ( (setupData.NoSettingsAccess != null) && (setupData.NoSettingsAccess.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SETUP_NOSETTING_ACCESS, NS3);
				//Insert the text in the node
				newElement.InnerText = setupData.NoSettingsAccess.Trim();
				setupElement.AppendChild(newElement);
			}//end if NoSettingsAccess has something

			return returnValue;
		}//end of CreateClientSetupElement
		/// <summary>
		/// Creates a client repair information element to the the document
		/// </summary>
		/// <param name="repairData">The information to be added to the log file</param>
		/// <param name="repairElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateRepairElement(ClientRepair repairData, out XmlElement repairElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			repairElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (repairData.LocalID == null) || (repairData.LocalID.Trim().Length == 0) )
			{
				// Builds the repair element under the same rules. Only detailed log, polling, file
				// total, resident and archive are written.
				return false;
			}

			//Assume we have the neccessary element to create a repairElement element
			repairElement = m_doc.CreateElement(CLIENT_REPAIR, NS3);
			//Set the ID attribute
			if ( (repairData.databaseID != null) && (repairData.databaseID.Trim().Length > 0) )
			{
				repairElement.SetAttribute(CLIENT_REPAIR_ID, repairData.databaseID.Trim());
			}
			//Append the LocalID element to the repairElement
			if ( (repairData.LocalID != null) && (repairData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_REPAIR_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = repairData.LocalID.Trim();
				repairElement.AppendChild(newElement);
			}

			if ((repairData.deleteFlag != null) && (repairData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				repairElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (repairData.detailed_log != null) && (repairData.detailed_log.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_REPAIR_DETAILED_LOG, NS3);
				//Insert the text in the node
				newElement.InnerText = repairData.detailed_log.Trim();
				repairElement.AppendChild(newElement);
			}//end if detailed_log has something

			if ( (repairData.polling != null) && (repairData.polling.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_REPAIR_POLLING, NS3);
				//Insert the text in the node
				newElement.InnerText = repairData.polling.Trim();
				repairElement.AppendChild(newElement);
			}//end if polling has something

			if ( (repairData.file_total != null) && (repairData.file_total.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_REPAIR_FILE_TOTAL, NS3);
				//Insert the text in the node
				newElement.InnerText = repairData.file_total.Trim();
				repairElement.AppendChild(newElement);
			}//end if file_total has something

			if ( (repairData.resident != null) && (repairData.resident.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_REPAIR_RESIDENT, NS3);
				//Insert the text in the node
				newElement.InnerText = repairData.resident.Trim();
				repairElement.AppendChild(newElement);
			}//end if resident has something

			if ( (repairData.archive != null) && (repairData.archive.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_REPAIR_ARCHIVE, NS3);
				//Insert the text in the node
				newElement.InnerText = repairData.archive.Trim();
				repairElement.AppendChild(newElement);
			}//end if archive has something

			return returnValue;
		}//end of CreateRepairElement

		/// <summary>
		/// Creates a client security information element to the the document
		/// </summary>
		/// <param name="securityData">The information to be added to the log file</param>
		/// <param name="securityElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateSecurityElement(ClientSecurity securityData, out XmlElement securityElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			securityElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (securityData.LocalID == null) || (securityData.LocalID.Trim().Length == 0) )
			{
				// Builds the security element under the same rules. c01 to c27 follow the local id
				// and delete marker in numeric order, each only when it has trimmed text.
				return false;
			}

			//Assume we have the neccessary element to create a securityElement element
			securityElement = m_doc.CreateElement(CLIENT_SECURITY, NS3);
			//Set the ID attribute
			if ( (securityData.databaseID != null) && (securityData.databaseID.Trim().Length > 0) )
			{
				securityElement.SetAttribute(CLIENT_SECURITY_ID, securityData.databaseID.Trim());
			}
			//Append the LocalID element to the securityElement
			if ( (securityData.LocalID != null) && (securityData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_SECURITY_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.LocalID.Trim();
				securityElement.AppendChild(newElement);
			}

			if ((securityData.deleteFlag != null) && (securityData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				securityElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (securityData.c01 != null) && (securityData.c01.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C01, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c01.Trim();
				securityElement.AppendChild(newElement);
			}//end if c01 has something

			if ( (securityData.c02 != null) && (securityData.c02.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C02, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c02.Trim();
				securityElement.AppendChild(newElement);
			}//end if c02 has something

			if ( (securityData.c03 != null) && (securityData.c03.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C03, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c03.Trim();
				securityElement.AppendChild(newElement);
			}//end if c03 has something

			if ( (securityData.c04 != null) && (securityData.c04.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C04, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c04.Trim();
				securityElement.AppendChild(newElement);
			}//end if c04 has something

			if ( (securityData.c05 != null) && (securityData.c05.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C05, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c05.Trim();
				securityElement.AppendChild(newElement);
			}//end if c05 has something

			if ( (securityData.c06 != null) && (securityData.c06.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C06, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c06.Trim();
				securityElement.AppendChild(newElement);
			}//end if c06 has something

			if ( (securityData.c07 != null) && (securityData.c07.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C07, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c07.Trim();
				securityElement.AppendChild(newElement);
			}//end if c07 has something

			if ( (securityData.c08 != null) && (securityData.c08.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C08, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c08.Trim();
				securityElement.AppendChild(newElement);
			}//end if c08 has something

			if ( (securityData.c09 != null) && (securityData.c09.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C09, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c09.Trim();
				securityElement.AppendChild(newElement);
			}//end if C09 has something

			if ( (securityData.c10 != null) && (securityData.c10.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C10, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c10.Trim();
				securityElement.AppendChild(newElement);
			}//end if c10 has something

			
			if ( (securityData.c11 != null) && (securityData.c11.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C11, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c11.Trim();
				securityElement.AppendChild(newElement);
			}//end if c11 has something

			if ( (securityData.c12 != null) && (securityData.c12.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C12, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c12.Trim();
				securityElement.AppendChild(newElement);
			}//end if c12 has something

			if ( (securityData.c13 != null) && (securityData.c13.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C13, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c13.Trim();
				securityElement.AppendChild(newElement);
			}//end if c13 has something

			if ( (securityData.c14 != null) && (securityData.c14.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C14, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c14.Trim();
				securityElement.AppendChild(newElement);
			}//end if c14 has something

			if ( (securityData.c15 != null) && (securityData.c15.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C15, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c15.Trim();
				securityElement.AppendChild(newElement);
			}//end if c15 has something

			if ( (securityData.c16 != null) && (securityData.c16.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C16, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c16.Trim();
				securityElement.AppendChild(newElement);
			}//end if c16 has something

			if ( (securityData.c17 != null) && (securityData.c17.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C17, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c17.Trim();
				securityElement.AppendChild(newElement);
			}//end if c17 has something

			if ( (securityData.c18 != null) && (securityData.c18.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C18, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c18.Trim();
				securityElement.AppendChild(newElement);
			}//end if c18 has something

			if ( (securityData.c19 != null) && (securityData.c19.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C19, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c19.Trim();
				securityElement.AppendChild(newElement);
			}//end if c19 has something

			if ( (securityData.c20 != null) && (securityData.c20.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C20, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c20.Trim();
				securityElement.AppendChild(newElement);
			}//end if c20 has something

			if ( (securityData.c21 != null) && (securityData.c21.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C21, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c21.Trim();
				securityElement.AppendChild(newElement);
			}//end if c21 has something

			if ( (securityData.c22 != null) && (securityData.c22.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C22, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c22.Trim();
				securityElement.AppendChild(newElement);
			}//end if c22 has something

			if ( (securityData.c23 != null) && (securityData.c23.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C23, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c23.Trim();
				securityElement.AppendChild(newElement);
			}//end if c23 has something

			if ( (securityData.c24 != null) && (securityData.c24.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C24, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c24.Trim();
				securityElement.AppendChild(newElement);
			}//end if c24 has something

			if ( (securityData.c25 != null) && (securityData.c25.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C25, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c25.Trim();
				securityElement.AppendChild(newElement);
			}//end if c25 has something

			if ( (securityData.c26 != null) && (securityData.c26.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C26, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c26.Trim();
				securityElement.AppendChild(newElement);
			}//end if c26 has something

			if ( (securityData.c27 != null) && (securityData.c27.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(SECURITY_C27, NS3);
				//Insert the text in the node
				newElement.InnerText = securityData.c27.Trim();
				securityElement.AppendChild(newElement);
			}//end if c27 has something

			return returnValue;
		}//end of CreateClientSecurityElement

		/// <summary>
		/// Creates a client Device information element to the the document
		/// </summary>
		/// <param name="deviceData">The information to be added to the log file</param>
		/// <param name="deviceElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateDeviceElement(ClientDevice deviceData, out XmlElement deviceElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			deviceElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (deviceData.LocalID == null) || (deviceData.LocalID.Trim().Length == 0) )
			{
				// Builds the device element: device_id attribute, device_lid child, delete marker,
				// the simple device values, then the drive children.
				return false;
			}

			//Assume we have the neccessary element to create a deviceElement element
			deviceElement = m_doc.CreateElement(CLIENT_DEVICE, NS3);
			//Set the ID attribute
			if ( (deviceData.databaseID != null) && (deviceData.databaseID.Trim().Length > 0) )
			{
				deviceElement.SetAttribute(DEVICE_ID, deviceData.databaseID.Trim());
			}
			//Append the LocalID element to the deviceElement
			if ( (deviceData.LocalID != null) && (deviceData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.LocalID.Trim();
				deviceElement.AppendChild(newElement);
			}

			if ((deviceData.deleteFlag != null) && (deviceData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(CLIENT_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				deviceElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (deviceData.device_capacity_str != null) && (deviceData.device_capacity_str.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_CAPACITY_STR, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_capacity_str.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_capacity_str has something

			if ( (deviceData.device_model != null) && (deviceData.device_model.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_MODEL, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_model.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_model has something

			if ( (deviceData.device_number != null) && (deviceData.device_number.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_NUMBER, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_number.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_number has something

			if ( (deviceData.device_str != null) && (deviceData.device_str.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_STR, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_str.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_str has something

			if ( (deviceData.device_letter != null) && (deviceData.device_letter.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_LETTER, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_letter.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_letter has something

			if ( (deviceData.device_drive_number != null) && (deviceData.device_drive_number.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_DRIVE_NUMBER, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_drive_number.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_drive_number has something

			if ( (deviceData.device_firmware_rev != null) && (deviceData.device_firmware_rev.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_FIRMWARE_REV, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_firmware_rev.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_firmware_rev has something

			if ( (deviceData.device_ide_enable != null) && (deviceData.device_ide_enable.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_IDE_ENABLE, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_ide_enable.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_ide_enable has something

			if ( (deviceData.device_level != null) && (deviceData.device_level.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_LEVEL, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_level.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_level has something

			if ( (deviceData.device_ide_option != null) && (deviceData.device_ide_option.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_IDE_OPTION, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_ide_option.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_ide_option has something

			if ( (deviceData.device_ide_setting != null) && (deviceData.device_ide_setting.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_IDE_SETTING, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_ide_setting.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_ide_setting has something

			if ( (deviceData.device_installed != null) && (deviceData.device_installed.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_INSTALLED, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_installed.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_installed has something

			if ( (deviceData.device_interface != null) && (deviceData.device_interface.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_INTERFACE, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_interface.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_interface has something

			if ( (deviceData.device_autolunch != null) && (deviceData.device_autolunch.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_AUTOLUNCH, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_autolunch.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_autolunch has something

			if ( (deviceData.device_pass_prompt != null) && (deviceData.device_pass_prompt.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_PASS_PROMPT, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_pass_prompt.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_pass_prompt has something

			if ( (deviceData.device_pass_protect != null) && (deviceData.device_pass_protect.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_PASS_PROTECT, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_pass_protect.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_pass_protect has something

			if ( (deviceData.device_selected != null) && (deviceData.device_selected.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_SELECTED, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_selected.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_selected has something

			if ( (deviceData.device_serial_number != null) && (deviceData.device_serial_number.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_SERIAL_NUMBER, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_serial_number.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_serial_number has something

			if ( (deviceData.device_signature != null) && (deviceData.device_signature.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_SIGNATURE, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_signature.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_signature has something

			if ( (deviceData.device_source != null) && (deviceData.device_source.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DEVICE_SOURCE, NS3);
				//Insert the text in the node
				newElement.InnerText = deviceData.device_source.Trim();
				deviceElement.AppendChild(newElement);
			}//end if device_source has something

			//Check for driver as a child of the Device
			XmlElement driveElement;
			// Drives are appended after all simple values. A drive needs bFlag true and a local
			// id; otherwise CreateDriveElement rejects it and it is left out without changing the
			// device's result.
			if ((deviceData.Drives != null) && (deviceData.Drives.Count > 0))
			{
				foreach(Drive drive in deviceData.Drives)
				{
					//if it is accessable create their elements
					if ((drive.bFlag == true) && (CreateDriveElement(drive, out driveElement)))
					{						
						deviceElement.AppendChild(driveElement);
					}//end if create drive element
				}//end foreach drive elements
			}//end if there is a drive element in the class
			
			return returnValue;
		}//end of CreateDeviceElement

		/// <summary>
		/// Creates a device Drive information element to the the document
		/// </summary>
		/// <param name="driveData">The information to be added to the log file</param>
		/// <param name="driveElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateDriveElement(Drive driveData, out XmlElement driveElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			driveElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (driveData.LocalID == null) || (driveData.LocalID.Trim().Length == 0) )
			{
				// Builds a bb_dv_drive element with a drive_id attribute and a drive_lid child.
				// The element is only returned, to the device builder or to
				// AppendDeviceChildElement, which append it.
				return false;
			}

			//Assume we have the neccessary element to create a driveElement element
			driveElement = m_doc.CreateElement(DV_DRIVE, NS3);
			//Set the ID attribute
			if ( (driveData.databaseID != null) && (driveData.databaseID.Trim().Length > 0) )
			{
				driveElement.SetAttribute(DRIVE_ID, driveData.databaseID.Trim());
			}
			//Append the LocalID element to the driveElement
			if ( (driveData.LocalID != null) && (driveData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DRIVE_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = driveData.LocalID.Trim();
				driveElement.AppendChild(newElement);
			}

			if ((driveData.deleteFlag != null) && (driveData.deleteFlag.CompareTo("true") == 0))
			{
				// The drive delete marker written here is a device_id child holding -1.
				XmlElement newElement = m_doc.CreateElement(DEVICE_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				driveElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (driveData.driveLetter != null) && (driveData.driveLetter.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DRIVE_LETTER, NS3);
				//Insert the text in the node
				newElement.InnerText = driveData.driveLetter.Trim();
				driveElement.AppendChild(newElement);
			}//end if driveLetter has something

			if ( (driveData.capacity != null) && (driveData.capacity.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DRIVE_CAPACITY, NS3);
				//Insert the text in the node
				newElement.InnerText = driveData.capacity.Trim();
				driveElement.AppendChild(newElement);
			}//end if capacity has something

			if ( (driveData.freespace != null) && (driveData.freespace.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DRIVE_FREESPACE, NS3);
				//Insert the text in the node
				newElement.InnerText = driveData.freespace.Trim();
				driveElement.AppendChild(newElement);
			}//end if freespace has something

			return returnValue;
		}//end of CreateDriveElement

		/// <summary>
		/// Creates a dataset option element to the the document
		/// </summary>
		/// <param name="optsData">The information to be added to the log file</param>
		/// <param name="optsElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateDataSetOptionsElement(DataSetOptions optsData, out XmlElement optsElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			optsElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (optsData.LocalID == null) || (optsData.LocalID.Trim().Length == 0) )
			{
				// Builds the options element with a dso_id attribute and a dso_lid child. Its
				// delete marker is a dataset_id child holding -1.
				return false;
			}

			//Assume we have the neccessary element to create a optsElement element
			optsElement = m_doc.CreateElement(DS_OPTS, NS3);
			//Set the ID attribute
			if ( (optsData.databaseID != null) && (optsData.databaseID.Trim().Length > 0) )
			{
				optsElement.SetAttribute(DSO_ID, optsData.databaseID.Trim());
			}
			//Append the LocalID element to the optsElement
			if ( (optsData.LocalID != null) && (optsData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.LocalID.Trim();
				optsElement.AppendChild(newElement);
			}

			if ((optsData.deleteFlag != null) && (optsData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(DATASET_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				optsElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (optsData.Background != null) && (optsData.Background.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_BACKGROUND, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.Background.Trim();
				optsElement.AppendChild(newElement);
			}//end if Background has something
			
			if ( (optsData.Compress != null) && (optsData.Compress.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_COMPRESS, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.Compress.Trim();
				optsElement.AppendChild(newElement);
				// Compress level and type are written only inside the compress branch, so they are
				// dropped when Compress is empty even if they have text. The encryption pair below
				// works the same way.
				if ( (optsData.CompressLevel != null) && (optsData.CompressLevel.Trim().Length > 0) )
				{
					newElement = m_doc.CreateElement(DSO_COMPRESS_LEVEL, NS3);
					//Insert the text in the node
					newElement.InnerText = optsData.CompressLevel.Trim();
					optsElement.AppendChild(newElement);
				}//end if CompressLevel has something
				if ( (optsData.CompressType != null) && (optsData.CompressType.Trim().Length > 0) )
				{
					newElement = m_doc.CreateElement(DSO_COMPRESS_TYPE, NS3);
					//Insert the text in the node
					newElement.InnerText = optsData.CompressType.Trim();
					optsElement.AppendChild(newElement);
				}//end if CompressType has something
			}//end if Compress has something

			if ( (optsData.Enable != null) && (optsData.Enable.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_ENABLE, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.Enable.Trim();
				optsElement.AppendChild(newElement);
			}//end if Enable has something

			if ( (optsData.Encryption != null) && (optsData.Encryption.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_ENCRYPT, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.Encryption.Trim();
				optsElement.AppendChild(newElement);
				if ( (optsData.EncryptionLevel != null) && (optsData.EncryptionLevel.Trim().Length > 0) )
				{
					newElement = m_doc.CreateElement(DSO_ENCRYPT_LEVEL, NS3);
					//Insert the text in the node
					newElement.InnerText = optsData.EncryptionLevel.Trim();
					optsElement.AppendChild(newElement);
				}//end if EncryptionLevel has something
				if ( (optsData.EncryptionType != null) && (optsData.EncryptionType.Trim().Length > 0) )
				{
					newElement = m_doc.CreateElement(DSO_ENCRYPT_TYPE, NS3);
					//Insert the text in the node
					newElement.InnerText = optsData.EncryptionType.Trim();
					optsElement.AppendChild(newElement);
				}//end if EncryptionType has something
			}//end if Encryption has something

			if ( (optsData.ItemCount != null) && (optsData.ItemCount.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_ITEM_COUNT, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.ItemCount.Trim();
				optsElement.AppendChild(newElement);
			}//end if ItemCount has something

			if ( (optsData.ShutDown != null) && (optsData.ShutDown.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_SHUTDOWN, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.ShutDown.Trim();
				optsElement.AppendChild(newElement);
			}//end if ShutDown has something

			if ( (optsData.Synchro != null) && (optsData.Synchro.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_SYNCHRO, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.Synchro.Trim();
				optsElement.AppendChild(newElement);
			}//end if Synchro has something

			if ( (optsData.System != null) && (optsData.System.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_SYSTEM, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.System.Trim();
				optsElement.AppendChild(newElement);
			}//end if System has something

			if ( (optsData.Unattended != null) && (optsData.Unattended.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_UNATTENDED, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.Unattended.Trim();
				optsElement.AppendChild(newElement);
			}//end if Unattended has something

			if ( (optsData.Verify != null) && (optsData.Verify.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_VERIFY, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.Verify.Trim();
				optsElement.AppendChild(newElement);
			}//end if Verify has something

			if ( (optsData.Version != null) && (optsData.Version.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DSO_VERSIONS, NS3);
				//Insert the text in the node
				newElement.InnerText = optsData.Version.Trim();
				optsElement.AppendChild(newElement);
			}//end if Version has something

			return returnValue;
		}//end of CreateDataSetOptionsElement

		/// <summary>
		/// Creates a dataset exclusion element to the the document
		/// </summary>
		/// <param name="exclusionData">The information to be added to the log file</param>
		/// <param name="exclusionElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateDataSetExclusionElement(DataSetExclusion exclusionData, out XmlElement exclusionElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			exclusionElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (exclusionData.LocalID == null) || (exclusionData.LocalID.Trim().Length == 0) )
			{
				// Builds the exclusion element: ds_exclusion_id attribute, ds_exclusion_lid child,
				// dataset_id delete marker, then the paths text as a single element.
				return false;
			}

			//Assume we have the neccessary element to create a exclusionElement element
			exclusionElement = m_doc.CreateElement(DS_EXCLUSION, NS3);
			//Set the ID attribute
			if ( (exclusionData.databaseID != null) && (exclusionData.databaseID.Trim().Length > 0) )
			{
				exclusionElement.SetAttribute(DS_EXCLUSION_ID, exclusionData.databaseID.Trim());
			}
			//Append the LocalID element to the exclusionElement
			if ( (exclusionData.LocalID != null) && (exclusionData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_EXCLUSION_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = exclusionData.LocalID.Trim();
				exclusionElement.AppendChild(newElement);
			}

			if ((exclusionData.deleteFlag != null) && (exclusionData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(DATASET_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				exclusionElement.AppendChild(newElement);
			}

			if ( (exclusionData.Paths != null) && (exclusionData.Paths.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_EXCLUSION_PATHS, NS3);
				//Insert the text in the node
				newElement.InnerText = exclusionData.Paths.Trim();
				exclusionElement.AppendChild(newElement);
			}//end if Paths has something

			return returnValue;
		}//end of CreateDataSetExclusionElement

		/// <summary>
		/// Creates a dataset schedule element to the the document
		/// </summary>
		/// <param name="scheduleData">The information to be added to the log file</param>
		/// <param name="scheduleElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateDataSetScheduleElement(DataSetSchedule scheduleData, out XmlElement scheduleElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			scheduleElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (scheduleData.LocalID == null) || (scheduleData.LocalID.Trim().Length == 0) )
			{
				// Builds the schedule element. Data is written before type here.
				return false;
			}

			//Assume we have the neccessary element to create a scheduleElement element
			scheduleElement = m_doc.CreateElement(DS_SCHEDULE, NS3);
			//Set the ID attribute
			if ( (scheduleData.databaseID != null) && (scheduleData.databaseID.Trim().Length > 0) )
			{
				scheduleElement.SetAttribute(DS_SCHEDULE_ID, scheduleData.databaseID.Trim());
			}
			//Append the LocalID element to the scheduleElement
			if ( (scheduleData.LocalID != null) && (scheduleData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_SCHEDULE_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = scheduleData.LocalID.Trim();
				scheduleElement.AppendChild(newElement);
			}

			if ((scheduleData.deleteFlag != null) && (scheduleData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(DATASET_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				scheduleElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (scheduleData.Data != null) && (scheduleData.Data.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_SCHEDULE_DATA, NS3);
				//Insert the text in the node
				newElement.InnerText = scheduleData.Data.Trim();
				scheduleElement.AppendChild(newElement);
			}//end if Data has something

			if ( (scheduleData.Type != null) && (scheduleData.Type.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_SCHEDULE_TYPE, NS3);
				//Insert the text in the node
				newElement.InnerText = scheduleData.Type.Trim();
				scheduleElement.AppendChild(newElement);
			}//end if Type has something

			return returnValue;
		}//end of CreateDataSetScheduleElement

		/// <summary>
		/// Creates a dataset Item element to the the document
		/// </summary>
		/// <param name="itemData">The information to be added to the log file</param>
		/// <param name="itemElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateDataSetItemElement(DataSetItem itemData, out XmlElement itemElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			itemElement = null;

			//If we dont have a LOCAL ID we cannot create one
			if ( (itemData.LocalID == null) || (itemData.LocalID.Trim().Length == 0) )
			{
				// Builds the item element: ds_item_id attribute, ds_item_lid child, dataset_id
				// delete marker, source, target.
				return false;
			}

			//Assume we have the neccessary element to create a itemElement element
			itemElement = m_doc.CreateElement(DS_ITEM, NS3);
			//Set the ID attribute
			if ( (itemData.databaseID != null) && (itemData.databaseID.Trim().Length > 0) )
			{
				itemElement.SetAttribute(DS_ITEM_ID, itemData.databaseID.Trim());
			}
			//Append the LocalID element to the itemElement
			if ( (itemData.LocalID != null) && (itemData.LocalID.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_ITEM_LID, NS3);
				//Insert the text in the node
				newElement.InnerText = itemData.LocalID.Trim();
				itemElement.AppendChild(newElement);
			}

			if ((itemData.deleteFlag != null) && (itemData.deleteFlag.CompareTo("true") == 0))
			{
				XmlElement newElement = m_doc.CreateElement(DATASET_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				itemElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (itemData.Source != null) && (itemData.Source.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_ITEM_SOURCE, NS3);
				//Insert the text in the node
				newElement.InnerText = itemData.Source.Trim();
				itemElement.AppendChild(newElement);
			}//end if Source has something

			if ( (itemData.Target != null) && (itemData.Target.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_ITEM_TARGET, NS3);
				//Insert the text in the node
				newElement.InnerText = itemData.Target.Trim();
				itemElement.AppendChild(newElement);
			}//end if Target has something

			return returnValue;
		}//end of CreateDataSetItemElement

		/// <summary>
		/// Creates a dataset History element to the the document
		/// </summary>
		/// <param name="historyData">The information to be added to the log file</param>
		/// <param name="historyElement">The outgoing info element populated</param>
		/// <returns>True if creted otherwise false</returns>
		private bool CreateDataSetHistoryElement(DataSetHistory historyData, out XmlElement historyElement)
		{
			//Claim the created successfully
			bool returnValue = true;
			//Initialize the out out param
			historyElement = null;

			//If we dont have a H(date) we cannot create one
			if ( (historyData.Date == null) || (historyData.Date.Trim().Length == 0) )
			{
				// A history needs a non-empty Date instead of a local id, because the date is the
				// element GetLocalIDName uses to identify histories. No id attribute is written,
				// even though GetNameOfIDAttribute maps histories to ds_history_id, so
				// GetDataBaseID finds no database id on a history created here.
				return false;
			}

			//Assume we have the neccessary element to create a historyElement element
			historyElement = m_doc.CreateElement(DS_HISTORY, NS3);

			//The history doesnt have a localid or database id so dont check for them
			if ((historyData.deleteFlag != null) && (historyData.deleteFlag.CompareTo("true") == 0))
			{
				// For histories the delete marker comes before the date element.
				XmlElement newElement = m_doc.CreateElement(DATASET_ID, NS3);
				//Insert the text in the node
				newElement.InnerText = DELETE_FLAG;
				historyElement.AppendChild(newElement);
			}

			//Append the History Date element to the historyElement
			if ( (historyData.Date != null) && (historyData.Date.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_HISTORY_DATE, NS3);
				//Insert the text in the node
				newElement.InnerText = historyData.Date.Trim();
				historyElement.AppendChild(newElement);
			}

			//Check all the other possible child elements and create them if necessary
			if ( (historyData.Status != null) && (historyData.Status.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_HISTORY_STATUS, NS3);
				//Insert the text in the node
				newElement.InnerText = historyData.Status.Trim();
				historyElement.AppendChild(newElement);
			}//end if Status has something

			if ( (historyData.TotalFiles != null) && (historyData.TotalFiles.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_HISTORY_TOTAL_FILES, NS3);
				//Insert the text in the node
				newElement.InnerText = historyData.TotalFiles.Trim();
				historyElement.AppendChild(newElement);
			}//end if TotalFiles has something

			if ( (historyData.Perfomance != null) && (historyData.Perfomance.Trim().Length > 0) )
			{
				XmlElement newElement = m_doc.CreateElement(DS_HISTORY_PERFORMANCE, NS3);
				//Insert the text in the node
				newElement.InnerText = historyData.Perfomance.Trim();
				historyElement.AppendChild(newElement);
			}//end if Perfomance has something

			return returnValue;
		}//end of CreateDataSetHistoryElement

		/// <summary>
		/// Get the client node
		/// </summary>
		/// <param name="clientNode">The outgoing client node populated</param>
		/// <returns>True if found otherwise false</returns>
		private bool GetClientNode(out XmlNode clientNode)
		{
			// Finds the first element whose qualified name is bb_client. Returns false with
			// clientNode null when the document has none. The add methods use the node as the
			// parent of new sections.
			bool returnValue = false;
			clientNode = null;

			XmlNodeList clientList = m_doc.GetElementsByTagName(BB_CLIENT);
			System.Collections.IEnumerator myEnumerator = clientList.GetEnumerator();
			while (myEnumerator.MoveNext()) 
			{
				clientNode = (XmlNode)myEnumerator.Current;
				returnValue = true;
				break;
			}//end while to find client node
			return returnValue;
		}//end of GetClientNode

		/// <summary>
		/// Gets the dataset node for either the given local id or database ID
		/// </summary>
		/// <param name="dataSetID">Contains the dataset ID or LocalID</param>
		/// <param name="dataSetNode">The outgoing dataset node</param>
		/// <returns>True if found otherwise false</returns>
		private bool GetDataSetNode(String dataSetID, out XmlNode dataSetNode)
		{
			// Passes the id to the local-id search or the database-id search, as IsLocalID
			// decides. A null or blank id returns false.
			bool returnValue = false;
			dataSetNode = null;

			//Make sure that the dataSetID is not null
			if ((dataSetID == null) || (dataSetID.Trim().Length == 0))
			{
				return false;
			}

			if (IsLocalID(dataSetID))
			{
				returnValue = GetDataSetNodeByLocalID(dataSetID, out dataSetNode);
			}//end if it is a local id
			else
			{
				returnValue = GetDataSetNodeByDatabaseID(dataSetID, out dataSetNode);
			}//end if it is a database id
			return returnValue;
		}//end of GetDataSetNode

		/// <summary>
		/// Gets the dataset node for the given database ID
		/// </summary>
		/// <param name="dataSetID">Contains the dataset database ID</param>
		/// <param name="dataSetNode">The outgoing dataset node</param>
		/// <returns>True if found otherwise false</returns>
		private bool GetDataSetNodeByDatabaseID(String dataSetID, out XmlNode dataSetNode)
		{
			// Scans every bb_dataset in document order and compares its dataset_id attribute with
			// the id. Every dataset must carry that attribute, because the value is read from
			// GetNamedItem without a null check.
			bool returnValue = false;
			dataSetNode = null;

			//Make sure that the dataSetID is not null
			if ((dataSetID == null) || (dataSetID.Trim().Length == 0))
			{
				return false;
			}
            
			// GetElementsByTagName covers the whole document, so datasets at any depth are
			// included.
			XmlNodeList dataSetsList = m_doc.GetElementsByTagName(BB_DATASET);
			System.Collections.IEnumerator myEnumerator = dataSetsList.GetEnumerator();
			dataSetNode = null;
			while (myEnumerator.MoveNext()) 
			{
				dataSetNode = (XmlNode)myEnumerator.Current;
				// When no dataset matches, dataSetNode is left on the last dataset examined, so
				// callers must rely on the return value rather than on the node being null.
				if (dataSetNode.Attributes.GetNamedItem(DATASET_ID).Value.CompareTo(dataSetID) == 0)
				{
					returnValue = true;
					break;
				}
			}//end while to find the node who's ID match

			return returnValue;
		}//end of GetDataSetNodeByDatabaseID

		/// <summary>
		/// Gets the dataset node for the given LocalID
		/// </summary>
		/// <param name="dataSetID">Contains the dataset LocalID</param>
		/// <param name="dataSetNode">The outgoing dataset node</param>
		/// <returns>True if found otherwise false</returns>
		private bool GetDataSetNodeByLocalID(String dataSetID, out XmlNode dataSetNode)
		{
			// Compares the id with each dataset's dataset_lid children until one matches.
			// foundFlag ends the outer loop and break ends the inner one.
			bool returnValue = false;
			dataSetNode = null;

			//Make sure that the dataSetID is not null
			if ((dataSetID == null) || (dataSetID.Trim().Length == 0))
			{
				return false;
			}
            
			XmlNodeList dataSetsList = m_doc.GetElementsByTagName(BB_DATASET);
			System.Collections.IEnumerator myEnumerator = dataSetsList.GetEnumerator();
			dataSetNode = null;
			//Flag to indicate the value has been found
			bool foundFlag = false;
			while ((foundFlag == false) && (myEnumerator.MoveNext()))
			{
				dataSetNode = (XmlNode)myEnumerator.Current;
				//Create the navObj so that we can extract the local ID element from
				//the current node
				XPathNavigator navObj = dataSetNode.CreateNavigator();
				XPathNodeIterator it = navObj.SelectChildren(DATASET_LID, NS3);
				while (it.MoveNext())
				{
					navObj = it.Current;
					if (dataSetID.CompareTo(navObj.InnerXml) == 0)
					{
						foundFlag = true;
						returnValue = true;
						break;
					}
				}
			}//end while to find client node
			// As in the database-id version, a failed search leaves dataSetNode on the last
			// dataset examined.
			return returnValue;
		}//end of GetDataSetNodeByLocalID

		/// <summary>
		/// Merges the content of a source log file into a destination log file and saves the destination file
		/// </summary>
		/// <param name="srcFileName">The file to merge from</param>
		/// <param name="dstFileName">The file to merge into</param>
		/// <returns>True if success otherwise false</returns>
		public bool MergeFile(String srcFileName, String dstFileName)
		{
			// Merges two files without touching m_doc. The destination is loaded, then the source;
			// their bb_client roots are merged by MergeComplexElement; and the destination is
			// saved through the private SaveToFile, which adds a new cdata hash and normalises the
			// file. Nothing is saved when any step returns false, and load errors are not caught
			// here.
			bool returnValue = true;
			XmlDocument srcDoc = null;
			XmlDocument dstDoc = null;
			XPathNavigator srcNav = null;
			XPathNavigator dstNav = null;

			dstDoc = new XmlDocument();
			dstDoc.PreserveWhitespace = false;
			dstDoc.XmlResolver = null;
			dstDoc.Load(dstFileName);
			// CanEdit is true for navigators over an XmlDocument, so the check below normally
			// passes. The root lookup after it fails for files whose root is not bb_client in NS3.
			dstNav = dstDoc.CreateNavigator();
			//if destination File cannot be edited make it returnValue false
			if (dstNav.CanEdit == false)
			{
				returnValue = false;
			}
			//move to root 
			else if (dstNav.MoveToFollowing(BB_CLIENT, NS3) == false)
			{
				returnValue = false;
			}
			else
			{
				//Open the source file
				srcDoc = new XmlDocument();
				srcDoc.PreserveWhitespace = false;
				srcDoc.XmlResolver = null;
				srcDoc.Load(srcFileName);
				//Create an instance of the source Nav
				srcNav = srcDoc.CreateNavigator();
				if (srcNav.MoveToFollowing(BB_CLIENT, NS3) == false)
				{
					returnValue = false;
				}
				else
				{
					//Call the merge complex element method to merge the complex element
					returnValue = MergeComplexElement(srcNav, dstNav);
				}
			}

			if (returnValue == true)
			{
				SaveToFile(dstDoc, dstFileName);
			}
			return returnValue;
		}

		/// <summary>
		/// This method merges a complex element into another based on the node name and local id (if exists)
		/// </summary>
		/// <param name="srcNode">The source node</param>
		/// <param name="dstNode">The destination node</param>
		/// <returns>True if done, otherwise false</returns>
		private bool MergeComplexElement(XPathNavigator srcNode, XPathNavigator dstNode)
		{
			// Walks the source element's element children in order. Complex children are matched
			// by database id first and by local id otherwise; a complex child with neither id is
			// skipped; simple children go to MergeSimpleElement.
			bool returnValue = true;
			XPathNodeIterator it = srcNode.SelectChildren(XPathNodeType.Element);
			// returnValue is checked before each MoveNext, so the first false from a recursive
			// merge or from MergeSimpleElement stops the walk and the remaining source children
			// are not merged.
			while (returnValue && it.MoveNext())
			{
				XPathNavigator itNav = it.Current;
				//If childNode is complex and child element is complex
				if (IsComplexNode(itNav))
				{
					// With a database id, GetNode searches the whole destination subtree, dstNode
					// included, for an element of any complex type whose own id attribute holds
					// the same value. A match is merged recursively, so its children are matched
					// the same way.
					String srcID;
					// IF itNav has a id then just copy and replace 
					if (GetDataBaseID(itNav, out srcID))
					{
						//if there is a node in the target that has the same name and id then recursivly merge that element
						XPathNavigator tempDstNav = null;
						if (GetNode(dstNode, srcID, out tempDstNav))
						{
							returnValue = MergeComplexElement(itNav, tempDstNav);
						}//End if there is a node that contains the id in the target
						else
						{
							//there is no node that contains the id in the target, 
							//see if there is a node that theressomething that needs to be 
							//appended. Get a node with no id
							String noID = null;
							if (GetNode(dstNode, noID, out tempDstNav))
							{
								//If there was a node found without an ID then it means we 
								//need to insert the new element with the id in this node
								//so insert the IDAttribute and then make the recursive call
								//to merge the complex element
								//Get the name of an ID attribute for the destination node
								String idAttName = null;
								GetNameOfIDAttribute(tempDstNav.Name, out idAttName);
								tempDstNav.CreateAttribute("", idAttName, NS3, srcID);
								//Make the recursive call 
								returnValue = MergeComplexElement(itNav, tempDstNav);
							}//end if found a node without an ID
							else
							{
								//there is no node that contains the id in the target
								//so just append the node
								dstNode.AppendChild(itNav);
							}//end there is no node that has an ID to append the element
						}//end there is no node wit the id in Node that has an ID to append the element
					}// if itNav does not have an id attribute then look at the localID
					else
					{
						String srcLocalID;
						// Without a database id, an existing destination node with the same local
						// id is deleted and the source element appended instead. The node is
						// replaced as a whole rather than merged field by field, and it moves to
						// the end of dstNode. AppendChild with a navigator copies the source
						// subtree into the destination document and leaves the source unchanged.
						if (GetLocalID(itNav, out srcLocalID))
						{
							XPathNavigator tempDstNav = null;
							//Remove anything in target that has the LocalID
							if (GetNode(dstNode, srcLocalID,out tempDstNav))
							{
								//Delete the node
								tempDstNav.DeleteSelf();
							}
							//Due to performance issues, Just append it to the dstNav, but it will leave
							//two nodes with the same local ID.
							dstNode.AppendChild(itNav);
						}//end 
					}//end else src not have a ID Attrib -- look for localid
				}//end if it is a complex node only do the merge
				else
				{
					// Simple children, such as values and the cdata and sdata elements, are merged
					// one at a time into dstNode.
					returnValue = MergeSimpleElement(itNav, dstNode);
				}//end we append all src childNodes into the dstNode
			}//end while we have more child elements

			return returnValue;
		}//end of MergeComplexElement

		/// <summary>
		/// Merges a simple element into the dstNode
		/// </summary>
		/// <param name="srcNode">The source node to be merged</param>
		/// <param name="dstNode">The target node</param>
		/// <returns>True if done, otherwise falase</returns>
		private bool MergeSimpleElement(XPathNavigator srcNode, XPathNavigator dstNode)
		{
			// Looks for children of dstNode in NS3 that have the source element's name. If there
			// are none, the source element is copied in; otherwise the first one's content is
			// replaced with the source content. Example: merging <x>5</x> into a node holding
			// <x>3</x> leaves <x>5</x>, and merging it into a node without an x child appends
			// <x>5</x>. Both cases set the result to true.
			bool returnValue = false;
			//If there is no child with the source name , then append the node 
			XPathNodeIterator dstIterator = dstNode.SelectChildren(srcNode.Name, NS3);
			// Count is read before iteration, and zero means the destination has no element of
			// that name in NS3.
			if (dstIterator.Count == 0)
			{
				dstNode.AppendChild(srcNode);
				returnValue = true;
			}
			else
			{
				while (dstIterator.MoveNext())
				{
					XPathNavigator tempNav = dstIterator.Current;
					if (tempNav.Name.CompareTo(srcNode.Name) == 0)
					{
						//Replace the innerXML residing in the tempNav
						tempNav.InnerXml = srcNode.InnerXml;
						returnValue = true;
						break;
					}//End if the name in temNav matches srcNav name
				}//end while there are more element in the iterator.
			}

			return returnValue;
		}//end of MergeSimpleElement

		/// <summary>
		/// Searches for a node in the given node and the ID that has been given. Supports LOCALId and Database ID
		/// </summary>
		/// <param name="dstNode">Node to be searched</param>
		/// <param name="id">ID to be used</param>
		/// <param name="foundNode">OutParem return node</param>
		/// <returns>True if success otherwise false</returns>
		private bool GetNode(XPathNavigator dstNode, String id, out XPathNavigator foundNode)
		{
			// A null or empty id returns false at once. Otherwise IsLocalID chooses between the
			// local-id search and the database-id search within dstNode's subtree.
			bool returnValue = false;
			foundNode = null;

			//If the ID is no null
			if ((id != null) && (id.Length > 0))
			{
				if (IsLocalID(id))
				{
					returnValue = GetNodeByLocalID(dstNode, id, out foundNode);
				}//end if the id is a local id
				else
				{
					returnValue = GetNodeByDatabaseID(dstNode, id, out foundNode);
				}//End the id is a database id (since it is not a local id)
			}//ned if ID  is not null

			return returnValue;
		}//end of GetNode

		/// <summary>
		/// Searches for a node in the given node and the local id that has been give
		/// </summary>
		/// <param name="dstNode">Node to be searched</param>
		/// <param name="localID">Local ID uts being searched for</param>
		/// <param name="foundNode">Out Param with the node found</param>
		/// <returns>True if success otherwise false</returns>
		private bool GetNodeByLocalID(XPathNavigator dstNode, String localID, out XPathNavigator foundNode)
		{
			// Every complex descendant of dstNode, not dstNode itself, is compared through the
			// local id child for its own type, and the first match is returned.
			bool returnValue = false;
			XPathNavigator tempNav = null;
			foundNode = null;

			String dstLocalID = null;
			XPathNodeIterator it = dstNode.SelectDescendants(XPathNodeType.Element, false);
			while (it.MoveNext())
			{
				tempNav = it.Current;
				// The element that owns the matching local id is the one reported.
				if (IsComplexNode(tempNav) && GetLocalID(tempNav, out dstLocalID) && (dstLocalID.CompareTo(localID) == 0))
				{
					foundNode = tempNav.Clone();
					returnValue = true;
					break;
				}//end if the local IDs are equal then assign to the the outparanm
			}//end while there are node to search

			return returnValue;
		}//end of GetNodeByLocalID

		/// <summary>
		/// Searches for a node in the given node and the database id that has been give
		/// </summary>
		/// <param name="dstNode">Node to be searched</param>
		/// <param name="dbID">dbID uts being searched for</param>
		/// <param name="foundNode">Out Param with the node found</param>
		/// <returns>True if success otherwise false</returns>
		private bool GetNodeByDatabaseID(XPathNavigator dstNode, String dbID, out XPathNavigator foundNode)
		{
			// Checks dstNode and every descendant element, reading each one's id attribute
			// according to its own type, and returns the first whose value equals dbID.
			bool returnValue = false;
			XPathNavigator tempNav = null;
			String dstDbId = null;
			foundNode = null;

			XPathNodeIterator it = dstNode.SelectDescendants(XPathNodeType.Element, true);
			while (it.MoveNext())
			{
				tempNav = it.Current;
				if (GetDataBaseID(tempNav, out dstDbId) && (dstDbId.CompareTo(dbID) == 0))
				{
					foundNode = tempNav;
					returnValue = true;
					break;
				}//end if we can get the data base ID and it matches the dbID we are looking for
			}//end while there are node to search

			return returnValue;
		}//end of GetNodeByDatabaseID

		/// <summary>
		/// Gets a node based on the ID of the node. If the id is a localID then locates the 
		/// LocalID element and finds the encapsulating node otherwise looks for attribute Id
		/// </summary>
		/// <param name="id">The ID to search for, can be a LocalId or a database ID</param>
		/// <param name="nodeName">The node name to search for</param>
		/// <param name="node">The navigation object pointing at the encapsulated node if found to the ID</param>
		/// <returns>True if success otherwise false</returns>
		private bool GetNode(String id, String nodeName, out XmlNode node)
		{
			// DOM-based lookup by element name over the whole of m_doc. IsLocalID chooses between
			// matching the local id child and matching the id attribute.
			bool returnValue = false;
			node = null;

			//Make sure that the dataSetID is not null
			if ((id == null) || (id.Trim().Length == 0))
			{
				return false;
			}

			if (IsLocalID(id))
			{
				returnValue = GetNodeByLocalID(id, nodeName, out node);
			}//end if it is a local id
			else
			{
				returnValue = GetNodeByDatabaseID(id, nodeName, out node);
			}//end if it is a database id
			return returnValue;
		}//end GetNode

		/// <summary>
		/// Gets a complex node with the given nodeName and database ID
		/// </summary>
		/// <param name="id">The ID to search for</param>
		/// <param name="nodeName">The node name to search for</param>
		/// <param name="node">The navigation object pointing at the encapsulated node if found to the ID</param>
		/// <returns>True if success otherwise false</returns>
		private bool GetNodeByDatabaseID(String id, String nodeName, out XmlNode node)
		{
			// Reads the id attribute that GetNameOfIDAttribute gives for nodeName. Every element
			// with that name must have the attribute, because GetNamedItem's result is used
			// without a null check. On failure, node stays on the last element examined.
			bool returnValue = false;
			node = null;

			//Make sure that the dataSetID is not null
			if ((id == null) || (id.Trim().Length == 0))
			{
				return false;
			}

			XmlNodeList dataSetsList = m_doc.GetElementsByTagName(nodeName);
			System.Collections.IEnumerator myEnumerator = dataSetsList.GetEnumerator();
			String idAtt = null;
			GetNameOfIDAttribute(nodeName, out idAtt);
			while (myEnumerator.MoveNext()) 
			{
				node = (XmlNode)myEnumerator.Current;
				if (node.Attributes.GetNamedItem(idAtt).Value.CompareTo(id) == 0)
				{
					returnValue = true;
					break;
				}
			}//end while to find the node who's ID match

			return returnValue;
		}//end of GetNodeByDatabaseID

		/// <summary>
		/// Gets a node with the node name and the given local it
		/// </summary>
		/// <param name="id">The ID of the node to looks for</param>
		/// <param name="nodeName">The nodeName to serach for</param>
		/// <param name="node">Contains an XML node</param>
		/// <returns>True if success otherwise false</returns>
		private bool GetNodeByLocalID(String id, String nodeName, out XmlNode node)
		{
			// For each element named nodeName, compares the id with its local id children, using
			// the local id name for that element's type. The first match ends both loops; on
			// failure node stays on the last element examined.
			bool returnValue = false;
			node = null;

			//Make sure that the dataSetID is not null
			if ((id == null) || (id.Trim().Length == 0))
			{
				return false;
			}

			XmlNodeList dataSetsList = m_doc.GetElementsByTagName(nodeName);
			System.Collections.IEnumerator myEnumerator = dataSetsList.GetEnumerator();
			node = null;
			//Flag to indicate the value has been found
			bool foundFlag = false;
			while ((foundFlag == false) && (myEnumerator.MoveNext()))
			{
				node = (XmlNode)myEnumerator.Current;
				//Create the navObj so that we can extract the local ID element from
				//the current node
				XPathNavigator navObj = node.CreateNavigator();
				String localIDTitle = null;
				GetLocalIDName(navObj.Name, out localIDTitle);
				XPathNodeIterator it = navObj.SelectChildren(localIDTitle, NS3);
				while (it.MoveNext())
				{
					navObj = it.Current;
					if (id.CompareTo(navObj.InnerXml) == 0)
					{
						foundFlag = true;
						returnValue = true;
						break;
					}
				}
			}//end while to find client node
			return returnValue;
		}//end of GetNodeByLocalID

		/// <summary>
		/// Gets local ID from a given element
		/// </summary>
		/// <param name="dstNode">The node to look for the localID</param>
		/// <param name="localID">The localID that was found</param>
		/// <returns>True if success. False of local id name cannot be found or the id is not found</returns>
		private bool GetLocalID(XPathNavigator dstNode, out String localID)
		{
			// Reads the first child whose name is the local id element for dstNode's type and
			// returns its content. Returns false when there is no such child. For histories this
			// returns the date text.
			bool returnValue = false;
			localID = null;

			if ( (dstNode.Name != null) && (dstNode.Name.Trim().Length > 0) )
			{
				String localIDName = null;
				GetLocalIDName(dstNode.Name, out localIDName);
				XPathNodeIterator localIDIterator = dstNode.SelectChildren(localIDName, NS3);
				if ((localIDIterator.Count != 0) && (localIDIterator.MoveNext()))
				{
					XPathNavigator tempElement = localIDIterator.Current;
					localID = tempElement.InnerXml;
					returnValue = true;
				}
			}//end if src node has a name

			return returnValue;
		}//end of GetLocalID

		/// <summary>
		/// Gets the databaseID element of a given element
		/// </summary>
		/// <param name="dstNode">The node to look for the DatabaseID</param>
		/// <param name="databaseID">The databaseID that was found</param>
		/// <returns>True if success. False of ID name cannot be found or the id is not found</returns>
		private bool GetDataBaseID(XPathNavigator dstNode, out String databaseID)
		{
			// Reads the id attribute for dstNode's type by moving the same navigator through its
			// attributes and back. The caller's navigator is moved during the call and returned to
			// the element afterwards. Returns false for unknown types, missing attributes and
			// empty values.
			bool returnValue = false;
			String idName = null;
			databaseID = null;

			//If the src element has attributes
			if (dstNode.HasAttributes)
			{
				//Get the ID Attribute name
				if (GetNameOfIDAttribute(dstNode.Name, out idName))
				{
					//Move to the first attribute
					dstNode.MoveToFirstAttribute();
					//Now go throug the attribute to get dbID if any
					do
					{
						//If the current attribute name matches idName 
						//then attempt to get the id and return true
						if (dstNode.Name.CompareTo(idName) == 0)
						{
							//If there is no value, break
							if (dstNode.InnerXml.Length == 0)
							{
								// An empty attribute counts as no id at all.
								break;
							}
							databaseID = dstNode.InnerXml;
							returnValue = true;
							break;
						}//end if there is a match
					}while (dstNode.MoveToNextAttribute());
					//Move back to the parent item
					dstNode.MoveToParent();
				}//end if we can get the Name of the ID attribute
			}//End if src node has attributes

			return returnValue;
		}//end of GetDataBaseID

		/// <summary>
		/// Deletes all the child elements of a node that has a null id attribute
		/// </summary>
		/// <param name="dstNode">The node to search all the descendants</param>
		/// <returns>True if done otherwise false</returns>
		private bool DeleteNullIDDescendants(XPathNavigator dstNode)
		{
			// Removes complex descendants, and dstNode itself if it is complex, that have no
			// attributes or whose id attribute is missing or empty. returnValue is never set to
			// true.
			bool returnValue = false;

			XPathNodeIterator it = dstNode.SelectDescendants(XPathNodeType.Element, true);
			while (it.MoveNext())
			{
				XPathNavigator itNav = it.Current;
				//If childNode is complex and child element is complex
				if (IsComplexNode(itNav))
				{
					//If the child has no attribute then it gets deleted
					if (itNav.HasAttributes == false)
					{
						itNav.DeleteSelf();
					}
					else
					{
						//Get the name of the ID Attribute
						//Assume there is no ID attributes so it has to be deleted
						bool IdIsNull = true;
						String IDAttributeName = null;
						GetNameOfIDAttribute(itNav.Name, out IDAttributeName);
						itNav.MoveToFirstAttribute();
						do
						{
							if (itNav.Name.CompareTo(IDAttributeName) == 0)
							{
								//If the value has something then ID is not null
								if (itNav.InnerXml.Length == 0)
								{
									IdIsNull = true;
									break;
								}
								else
								{
									IdIsNull = false;
									break;
								}
							}
						}while (itNav.MoveToNextAttribute()); 
						//If the ID is null then there is not neeed to keep this node
						if (IdIsNull)
						{
							if (itNav.MoveToParent())
							{
								itNav.DeleteSelf();
							}
						}
					}//end if the node has IDAttribute
				}//end if the child is complex check the ID
			}//end while it movenext
			return returnValue;
		}//end of DeletNullIDDescendants

		/// <summary>
		/// Gets the name of the ID attribute for a given node name, this is only for the tags that
		/// are known to the ITCC client module. If the node name is not matched then the out param 
		/// will not be initialized and the method exits with returning false.
		/// </summary>
		/// <param name="nodeName">The node name of the node whose ID attribute name is needed</param>
		/// <param name="idAttName">The out param that is initialized with the name of the node on success</param>
		/// <returns> Returns true if success(means idAttName has been assigned) otherwise false.</returns>
		private bool GetNameOfIDAttribute(String nodeName, out String idAttName)
		{
			// Maps a complex element name to the name of its id attribute, for example bb_ds_item
			// to ds_item_id. Any other name returns false with a null out value. The match is on
			// the exact qualified name.
			bool returnValue = true;
			idAttName = null;
			switch(nodeName)
			{
				case BB_CLIENT :
                    idAttName = CLIENT_ID;
					break;
				case CLIENT_INFO :
					idAttName = CLIENT_INFO_ID;
					break;
				case CLIENT_SETTING :
					idAttName = CLIENT_SETTING_ID;
					break;
				case CLIENT_SETUP :
					idAttName = CLIENT_SETUP_ID;
					break;
				case CLIENT_REPAIR :
					idAttName = CLIENT_REPAIR_ID;
					break;
				case CLIENT_SECURITY :
					idAttName = CLIENT_SECURITY_ID;
					break;
				case CLIENT_DEVICE :
					idAttName = DEVICE_ID;
					break;
				case BB_DATASET :
					idAttName = DATASET_ID;
					break;
				case DS_OPTS :
					idAttName = DSO_ID;
					break;
				case DS_EXCLUSION :
					idAttName = DS_EXCLUSION_ID;
					break;
				case DS_SCHEDULE :
					idAttName = DS_SCHEDULE_ID;
					break;
				case DS_ITEM :
					idAttName = DS_ITEM_ID;
					break;
				case DS_HISTORY :
					idAttName = DS_HISTORY_ID;
					break;
				case DV_DRIVE :
					idAttName = DRIVE_ID;
					break;
				default:
					returnValue = false;
					break;
			}//end switch
			return returnValue;
		}//end of GetNameOfIDAttribute

		/// <summary>
		/// Gets the local ID for a given node name, this is only for the tags that
		/// are known to the ITCC client module. If the node name is not matched then the out param 
		/// will not be initialized and the method exits with returning false.
		/// </summary>
		/// <param name="nodeName">The node name of the node whose LocalID attribute name is needed</param>
		/// <param name="localIDName">The out param that is initialized with the name of the localID on success</param>
		/// <returns>Returns true if success(means idAttName has been assigned) otherwise false.</returns>
		private bool GetLocalIDName(String nodeName, out String localIDName)
		{
			// Maps a complex element name to the name of its local id child. Histories map to
			// their date element, which is why a history's date acts as its local id throughout
			// this class.
			bool returnValue = true;
			localIDName = null;

			switch(nodeName)
			{
				case BB_CLIENT :
					localIDName = CLIENT_LID;
					break;
				case CLIENT_INFO :
					localIDName = CLIENT_INFO_LID;
					break;
				case CLIENT_SETTING :
					localIDName = CLIENT_SETTING_LID;
					break;
				case CLIENT_SETUP :
					localIDName = CLIENT_SETUP_LID;
					break;
				case CLIENT_REPAIR :
					localIDName = CLIENT_REPAIR_LID;
					break;
				case CLIENT_SECURITY :
					localIDName = CLIENT_SECURITY_LID;
					break;
				case CLIENT_DEVICE :
					localIDName = DEVICE_LID;
					break;
				case BB_DATASET :
					localIDName = DATASET_LID;
					break;
				case DS_OPTS :
					localIDName = DSO_LID;
					break;
				case DS_EXCLUSION :
					localIDName = DS_EXCLUSION_LID;
					break;
				case DS_SCHEDULE :
					localIDName = DS_SCHEDULE_LID;
					break;
				case DS_ITEM :
					localIDName = DS_ITEM_LID;
					break;
				case DS_HISTORY :
					localIDName = DS_HISTORY_DATE;
					break;
				case DV_DRIVE :
					localIDName = DRIVE_LID;
					break;
				default:
					returnValue = false;
					break;
			}//end switch
			return returnValue;
		}//end of GetLocalIDName

		/// <summary>
		/// Determines if the given node is a complex node
		/// </summary>
		/// <param name="node">The XPathNavigator node</param>
		/// <returns>True if it is complex otherwise false</returns>
		private bool IsComplexNode(XPathNavigator node)
		{
			// The set of element names treated as complex. Traversal, merging, deletion and the id
			// helpers all depend on it, so it must stay in step with GetNameOfIDAttribute and
			// GetLocalIDName.
			bool returnValue = false;
			switch (node.Name)
			{
				case BB_CLIENT:
				case CLIENT_INFO:
				case CLIENT_SETTING:
				case CLIENT_SETUP:
				case CLIENT_REPAIR:
				case CLIENT_SECURITY:
				case CLIENT_DEVICE:
				case DV_DRIVE:
				case BB_DATASET:
				case DS_OPTS:
				case DS_EXCLUSION:
				case DS_SCHEDULE:
				case DS_ITEM:
				case DS_HISTORY:
					returnValue = true;
					break;
				default:
					returnValue = false;
					break;
			}
			return returnValue;
		}//end of IsComplexNode

		/// <summary>
		/// Determines if the given id (as string) is a local id or not.
		/// </summary>
		/// <param name="id">The id to be determined if it is a local id</param>
		/// <returns> True if it is a local id otherwise false</returns>
		private bool IsLocalID(String id)
		{
			bool returnValue = false;
			if (id.StartsWith(""))
			{
				returnValue = true;
			}
			return returnValue;
		}//end of IsLocalID

		/// <summary>
		/// Append a new client child element with the attribute ID set and LocalIDs the same as the referred 
		/// client node
		/// </summary>
		/// <param name="nodeName">The node name of the child to be created</param>
		/// <param name="dbID">The ID of the child</param>
		/// <param name="localID">The local ID of the child</param>
		/// <returns>True if success, otherwise false</returns>
		private bool AppendClientChildElement(String nodeName, String dbID, String localID)
		{
			// Creates an empty client section, with only the id attribute and local id child, for
			// nodeName and appends it to the root. cdata and sdata produce empty elements;
			// bb_client and names not listed build nothing and return false.
			bool returnValue = false;
			XmlElement outElement = null;

			//If there is no basic requirements then just exit
			if ((nodeName == null) || (nodeName.Trim().Length == 0))
			{
				return false;
			}

			switch (nodeName)
			{
				case CDATA :
					outElement = m_doc.CreateElement(CDATA, NS3);
					outElement.InnerText = "";
					break;
				case SDATA :
					outElement = m_doc.CreateElement(SDATA, NS3);
					outElement.InnerText = "";
					break;
				case BB_CLIENT :
					break;
				case CLIENT_INFO :
					ClientInfo myClientInfoObj = new ClientInfo();
					// Both ids are trimmed here, so localID, and dbID outside the info case, must
					// be non-null for every section case. An empty local id makes the section
					// builder return false.
					myClientInfoObj.LocalID = localID.Trim();
					myClientInfoObj.databaseID = (dbID != null) ? dbID.Trim() : null;
					if (CreateClientInfoElement(myClientInfoObj, out outElement) == false)
					{
						return false;
					}
					break;
				case CLIENT_SETTING :
					ClientSetting myClientSettingObj = new ClientSetting();
					myClientSettingObj.LocalID = localID.Trim();
					myClientSettingObj.databaseID = dbID.Trim();
					if (CreateClientSettingElement(myClientSettingObj, out outElement) == false)
					{
						return false;
					}
					break;
				case CLIENT_SETUP :
					ClientSetup myClientSetupObj = new ClientSetup();
					myClientSetupObj.LocalID = localID.Trim();
					myClientSetupObj.databaseID = dbID.Trim();
					if (CreateClientSetupElement(myClientSetupObj, out outElement) == false)
					{
						return false;
					}
					break;
				case CLIENT_REPAIR :
					ClientRepair myTechRepairObj = new ClientRepair();
					myTechRepairObj.LocalID = localID.Trim();
					myTechRepairObj.databaseID = dbID.Trim();
					if (CreateRepairElement(myTechRepairObj, out outElement) == false)
					{
						return false;
					}
					break;
				case CLIENT_SECURITY :
					ClientSecurity mySecurityObj = new ClientSecurity();
					mySecurityObj.LocalID = localID.Trim();
					mySecurityObj.databaseID = dbID.Trim();
					if (CreateSecurityElement(mySecurityObj, out outElement) == false)
					{
						return false;
					}
					break;
				case CLIENT_DEVICE :
					ClientDevice myDeviceObj = new ClientDevice();
					myDeviceObj.LocalID = localID.Trim();
					myDeviceObj.databaseID = dbID.Trim();
					if (CreateDeviceElement(myDeviceObj, out outElement) == false)
					{
						return false;
					}
					break;
			}//end switch
			//If the outElement is not null then append it to the client element
			if (outElement != null)
            {
				//locate the client element and the append it
				XmlNode clientNode;
				//Locate the client node
				if (GetClientNode(out clientNode))
				{
					// The new section becomes the last child of the root. ChangeOrAppendClientData
					// then finds it with LocateUniqueComplexNode, as long as no earlier section
					// with the same name exists.
					clientNode.AppendChild(outElement);
					returnValue = true;
				}//end if locate client node
			}

			return returnValue;
		}//end of AppendClientChildElement

		/// <summary>
		/// Appends a new child element to the dataset with the attribute ID set. This appends
		/// option, grade etc but not the dataset.
		/// Use the AddNewDataSet for that.
		/// </summary>
		private bool AppendDataSetChildElement(UpdateDataSetData data)
		{
			// Adds an empty child section (options, exclusion, schedule, item or history) to the
			// dataset named by DataSetLCID or DataSetDBID, creating the dataset first when neither
			// id finds one. ParentLCID and ParentDBID are both trimmed, so both must be non-null,
			// except ParentDBID for options; a history uses ParentLCID as its date.
			bool returnValue = false;
			XmlElement outElement = null;

			//If there is no basic requirements then just exit
			if ((data.DataSetLCID == null) || (data.DataSetLCID.Trim().Length == 0)
				|| (data.ParentType == null) || (data.ParentType.Trim().Length == 0))
			{
				return false;
			}

			switch (data.ParentType)
			{
				case DS_OPTS :
					DataSetOptions optsData = new DataSetOptions();
					optsData.LocalID = data.ParentLCID.Trim();
					optsData.databaseID = (data.ParentDBID != null) ? data.ParentDBID.Trim() : null;
					if (CreateDataSetOptionsElement(optsData, out outElement) == false)
					{
						return false;
					}
					break;
				case DS_EXCLUSION :
					DataSetExclusion exclData = new DataSetExclusion();
					exclData.LocalID = data.ParentLCID.Trim();
					exclData.databaseID = data.ParentDBID.Trim();
					if (CreateDataSetExclusionElement(exclData, out outElement) == false)
					{
						return false;
					}
					break;
				case DS_SCHEDULE :
					DataSetSchedule schedData = new DataSetSchedule();
					schedData.LocalID = data.ParentLCID.Trim();
					schedData.databaseID = data.ParentDBID.Trim();
					if (CreateDataSetScheduleElement(schedData, out outElement) == false)
					{
						return false;
					}
					break;
				case DS_ITEM :
					DataSetItem itemData = new DataSetItem();
					itemData.LocalID = data.ParentLCID.Trim();
					itemData.databaseID = data.ParentDBID.Trim();
					if (CreateDataSetItemElement(itemData, out outElement) == false)
					{
						return false;
					}
					break;
				case DS_HISTORY :
					DataSetHistory hisData = new DataSetHistory();
					hisData.Date = data.ParentLCID.Trim();
					hisData.databaseID = data.ParentDBID.Trim();
					if (CreateDataSetHistoryElement(hisData, out outElement) == false)
					{
						return false;
					}
					break;
			}//end switch
			//If the outElement is not null then append it to the client element
			if (outElement != null)
			{
				XmlNode clientNode;
				bool foundLid;
				//Locate the client node
				foundLid = GetNode(data.DataSetLCID, XML.BB_DATASET, out clientNode);
				// The dataset is looked up by local id first, then by database id. GetNode returns
				// false at once for a null or blank id.
				if (foundLid == false)
				{
					foundLid = GetNode(data.DataSetDBID, XML.BB_DATASET, out clientNode);
				}
				if ((foundLid == true) && (clientNode != null))
				{
					clientNode.AppendChild(outElement);
					returnValue = true;
				}//end if we can find the client node
				else //We need to create the dataset 
				{
					BBDataSet dataSetObj = new BBDataSet();
					dataSetObj.DSInfo.LocalID = data.DataSetLCID.Trim();
					dataSetObj.DSInfo.databaseID = data.DataSetDBID.Trim();
					// The new dataset is looked up again by local id only, so it must have one.
					// Its database id is trimmed above and must be non-null.
					if (AddNewDataSet(dataSetObj))
					{
						if (GetNode(data.DataSetLCID, XML.BB_DATASET, out clientNode))
						{
							clientNode.AppendChild(outElement);
							returnValue = true;
						}
					}//end if we can add a new dataset
				}//end else find client node
			}

			return returnValue;
		}//end of AppendDataSetChildElement

		/// <summary>
		/// Append a new history element to the dataset ID 
		/// </summary>
		/// <param name="dataSetLID">The localID of the dataset</param>
		/// <param name="dataSetID">The database ID of the database</param>
		/// <param name="newElement">the new history element to be added to the dataset</param>
		/// <returns>True if success otherwise false.</returns>
		private bool AppendHistoryElementToDataSet(String dataSetLID, String dataSetID, XmlElement newElement)
		{
			// Appends a ready-made history element to the dataset whose local id is dataSetLID,
			// creating the dataset when none matches. On that path dataSetID is trimmed and must
			// be non-null.
			bool returnValue = false;

			if (newElement != null)
			{
				XmlNode clientNode;
				bool foundLid;
				//Locate the client node
				foundLid = GetNode(dataSetLID, XML.BB_DATASET, out clientNode);
				if ((foundLid == true) && (clientNode != null))
				{
					clientNode.AppendChild(newElement);
					returnValue = true;
				}//end if we can find the datasetnode
				else //We need to create the dataset but there is no guaranteee that we can find it
				{
					BBDataSet dataSetObj = new BBDataSet();
					dataSetObj.DSInfo.LocalID = dataSetLID.Trim();
					dataSetObj.DSInfo.databaseID = dataSetID.Trim();
					if (AddNewDataSet(dataSetObj))
					{
						if (GetNode(dataSetLID, XML.BB_DATASET, out clientNode))
						{
							clientNode.AppendChild(newElement);
							returnValue = true;
						}
					}//end if we can add the dataset
				}//end if we cant find the dataset
			}//end if the new element exists then append it to the dataset

			return returnValue;
		}//end of AppendHistoryElementToDataSet

		/// <summary>
		/// Changes or appends a dataset data to a dataset node. 
		/// </summary>
		/// <param name="data">Contains the new data</param>
		/// <returns>True if success otherwise false.</returns>
		private bool ChangeOrAppendDataSetData(UpdateDataSetData data)
		{
			// Core of every dataset update: find the owning element, create it if it is missing,
			// then replace the first matching child's text or append a new child.
			bool returnValue = false;
			bool foundLidFlag = false;
			XPathNavigator tempNav = null;
			//At least one identifier should be there to work with.

			if ((data.DataSetLCID == null) || (data.DataSetLCID.Trim().Length == 0))
			{
				return false;
			}
			// ParentType must be non-null, because CompareTo is called on it.
			if (data.ParentType.CompareTo(XML.BB_DATASET) ==0)
			{
				// LocateComplexNode compares both ids below only with local id children, so the
				// retry with DataSetDBID succeeds only when some dataset's local id equals that
				// value.
				foundLidFlag = LocateComplexNode(XML.BB_DATASET, data.DataSetLCID, out tempNav);
				if (foundLidFlag == false)
				{
					foundLidFlag = LocateComplexNode(XML.BB_DATASET, data.DataSetDBID, out tempNav);
				}
				//If there is not a node but there is a LID, this means that the file is there
				//but there us no node for it, create one.
				if (foundLidFlag == false)
				{
					BBDataSet dataSetObj = new BBDataSet();
					dataSetObj.DSInfo.LocalID = data.DataSetLCID.Trim();
					dataSetObj.DSInfo.databaseID = (data.DataSetDBID != null) ? data.DataSetDBID.Trim() : null;
					// DataSetDBID is trimmed when the dataset is created, when it is present.
					if (AddNewDataSet(dataSetObj))
					{
						foundLidFlag = LocateComplexNode(XML.BB_DATASET, data.DataSetLCID, out tempNav);
					}//end if we can add the dataset to the file
				}//end if there is a LID but we havent found one
			}//end if the parent Type if the dataset
				//if it is not the dataset node
			else
			{
				// Child sections are searched across the whole document under the root, not only
				// inside the target dataset, so their local ids must be unique across the file.
				foundLidFlag = LocateComplexNode(data.ParentType, data.ParentLCID, out tempNav);
				if (foundLidFlag == false)
				{
					foundLidFlag = LocateComplexNode(data.ParentType, data.ParentDBID, out tempNav);
				}
				//If the parentType is not datasets then if the node is not found it may be 
				//that what has to be changed is the option element.
				if ((foundLidFlag == false) && (AppendDataSetChildElement(data) == true))
				{
					foundLidFlag = LocateComplexNode(data.ParentType, data.ParentLCID, out tempNav);
				}				
			}//end if it is not the dataset node

			//This section basically updates any values in the node passed into the struct.
			//If we found a lid of LocateComplex Node located a node for us to work and
			//now we need to either Append to that node or change the value
			if (foundLidFlag == true)
			{
				//Get all the childNodes of type with element name so that it can be updated
				XPathNodeIterator it = tempNav.SelectDescendants(data.ElementName, NS3, false);
				// SelectDescendants excludes the owner itself but includes deeper levels, so the
				// first element with that name anywhere inside the owner is the one updated.
				if ((it.Count == 0))
				{
					//Append a new child
					tempNav.AppendChildElement(null, data.ElementName, NS3, data.NewValue);
				}//end if there is no child node
				else
				{
					// Appending writes NewValue untrimmed, while replacing trims it. returnValue
					// becomes true only in the replace branch, so a value written for the first
					// time reports false.
					while (it.MoveNext())
					{
						tempNav = it.Current;
						if (tempNav.Name.CompareTo(data.ElementName) == 0)
						{
							tempNav.SetValue(data.NewValue.Trim());
							returnValue = true;
							break;
						}//end if the tempNav Name matches the data.Name to be updated
					}//end while there are more child elements
				}//end if it has one child or more.
			}//End if a lid was found
			else
			{
				//There was not LID and no node in file for the dataset so
				//it is not possible to update it. so leave it.
				returnValue = false;
			}
			// Example: ParentType bb_ds_opts, ParentLCID 7, ParentDBID 12, DataSetLCID 3,
			// ElementName dso_verify, NewValue 1. No element has dso_lid 7, so
			// AppendDataSetChildElement adds an empty bb_ds_opts (dso_id 12, dso_lid 7) to the
			// dataset found for 3, and it is located again. It has no dso_verify, so one is
			// appended with text 1 and the call returns false.
			return returnValue;
		}//end of ChangeOrAppendDataSetData

		/// <summary>
		/// Changes or appends a client's unique complex element data to a XML log file. It is suggested 
		/// using UpdateClientData instead of calling this one directly
		/// </summary>
		/// <param name="data">Contains the new data</param>
		/// <returns>True if success otherwise false.</returns>
		private bool ChangeOrAppendClientData(UpdateUniqueComplexElementData data)
		{
			// Client sections are unique. The owner is the first element named ParentType anywhere
			// in the document, whatever ids the request carries. If there is none,
			// AppendClientChildElement creates it from ParentDBID and ParentLCID and it is located
			// again. The value is then replaced or appended exactly as for datasets.
			bool returnValue = false;
			bool foundLidFlag = false;
			XPathNavigator tempNav = null;
			//At least one identifier should be there to work with.

			//Locate the Client Info element
			foundLidFlag = LocateUniqueComplexNode(data.ParentType, out tempNav);
			//If there is a LID but no node, then create one. This is different from the dataset behavior
			//when the element is not there there is no place to create one
			if ((foundLidFlag == false) && (AppendClientChildElement(data.ParentType, data.ParentDBID, data.ParentLCID) == true))
			{
				foundLidFlag = LocateUniqueComplexNode(data.ParentType, out tempNav);
			}//if there is not node but the LIDFlag is true

			if (foundLidFlag == true)
			{
				//Get all the childNodes of type with element name so that it can be updated
				XPathNodeIterator it = tempNav.SelectDescendants(data.ElementName, NS3, false);
				if ((it.Count == 0))
				{
					//Append a new child
					tempNav.AppendChildElement(null, data.ElementName, NS3, data.NewValue);
				}//end if there is no child node
				else
				{
					while (it.MoveNext())
					{
						tempNav = it.Current;
						if (tempNav.Name.CompareTo(data.ElementName) == 0)
						{
							tempNav.InnerXml = data.NewValue.Trim();
							returnValue = true;
							break;
						}//end if the tempNav Name matches the data.Name to be updated
					}//end while there are more child elements
				}//end if it has one child or more.
			}//end if we found the LID in the file
			else
			{
				returnValue = false;
			}
			// true only when an existing child was replaced.
			return returnValue;
		}//end of ChangeOrAppendClientData

		/// <summary>
		/// Locates the node without an ID but which has LocalID attribute. There
		/// can be only one such node for there shouldnt be two entries for two client 
		/// infomations per log file.
		/// </summary>
		private bool LocateUniqueComplexNode(String nodeName, out XPathNavigator nav)
		{
			// A new navigator starts at the document node, so MoveToFollowing returns the first
			// element with that name in NS3 in document order.
			bool returnValue = false;

			//Create the nav Object
			nav = m_doc.CreateNavigator();
			if (nav.MoveToFollowing(nodeName, NS3))
			{
				returnValue = true;
			}
			return returnValue;
		}//end of LocateUniqueComplexNode

		/// <summary>
		/// Locates a complex node in the client log file based on the id given. It matches the attribute ID of 
		/// the element first then the LocalID. This causes no conflict for the LocalId and Database Ids cannot 
		/// be the same. Normally all the clients will have a LocalID but all dataset may not have the database 
		/// ID if it is added at the client side first.
		/// </summary>
		/// <param name="nodeName">The node name being searched for</param>
		/// <param name="nodeID">The Local id of the node</param>
		/// <param name="OutNode">The outgoing node if found</param>
		/// <returns>True if found otherwise false</returns>
		private bool LocateComplexNode(String nodeName, String nodeID, out XPathNavigator OutNode)
		{
			// Searches the root and all its descendants for elements named nodeName and returns
			// the first whose local id child text equals nodeID. Although it accepts any id, it
			// compares local ids only. A null or blank name or id returns false.
			bool returnValue = false;
			XPathNavigator nav = null;
			OutNode = null;

			//Ensure thatall the fields are filled
			if ((nodeName == null) || (nodeName.Trim().Length == 0)
				|| (nodeID == null) || (nodeID.Trim().Length == 0))
			{
				return false;
			}
			// A new navigator is created on each call, so this method never moves m_nav.
			nav = m_doc.CreateNavigator();
			if (nav.MoveToFollowing(XML.BB_CLIENT, NS3) == false) 
			{
				returnValue = false;
				nav = null;
			}
			else
			{
				//Get the Node iterator for the given node informaiton
				XPathNodeIterator it = nav.SelectDescendants(nodeName, NS3, true);
				// matchSelf is true, so the root itself is also tested, and a call with nodeName
				// bb_client can match the root by its client local id.
				String idValue = null;
				while (it.MoveNext())
				{
					nav = it.Current;
					// GetLocalID resets idValue to null for each element, so a node without a
					// local id cannot match on a value left from the previous node.
					GetLocalID(nav, out idValue);
					if ((idValue != null) && (idValue.CompareTo(nodeID) == 0))
					{
						OutNode = nav;
						returnValue = true;
						break;
					}//end if the node has a localID that matches
				}//end while there are more

			}//end if we can move to the root node
			return returnValue;
		}//end of LocateComplexNode

		/// <summary>
		/// Locates the client node in the log file. This will available on all log file formats.
		/// </summary>
		/// <param name="nav">An XPathNavigator object pointing to the first node in the document.
		/// It is the clinet node. </param>
		/// <returns>True if success, otherwise false.</returns>
		public bool LocateClientNode(out XPathNavigator nav)
		{
			// Positions a new navigator on the first bb_client element in NS3. On failure the
			// navigator is still returned, left at the document node.
			bool returnValue = false;
			nav = m_doc.CreateNavigator();
			if (nav.MoveToFollowing(XML.BB_CLIENT, NS3))
			{
				returnValue = true;
			}
			return returnValue;
		}//end of LocateClientNode

		/// <summary>
		/// Locates the client info node in the log file
		/// </summary>
		/// <param name="nav">An XPathNavigator object pointing to the client info node</param>
		/// <returns>True if success, otherwise false.</returns>
		private bool LocateClientInfoNode(out XPathNavigator nav)
		{
			// Finds the first bb_client_info element in document order; this is
			// LocateUniqueComplexNode with the name fixed.
			bool returnValue = false;
			nav = null;
			nav = m_doc.CreateNavigator();
			if (nav.MoveToFollowing(XML.CLIENT_INFO, NS3))
			{
				returnValue = true;
			}
			return returnValue;
		}//end of LocateClientInfoNode

		/// <summary>
		/// Locates the Client Repair node in the log file.
		/// </summary>
		/// <param name="nav">An XPathNavigator object pointing to the client repair node</param>
		/// <returns>True if success, otherwise false.</returns>
		private bool LocateRepairNode(out XPathNavigator nav)
		{
			// Finds the first bb_client_repair element in document order.
			bool returnValue = false;
			nav = m_doc.CreateNavigator();
			if (nav.MoveToFollowing(XML.CLIENT_REPAIR, NS3))
			{
				returnValue = true;
			}
			return returnValue;
		}//end of LocateClientRepairNode

		/// <summary>
		/// Locates the Client Security node in the log file.
		/// </summary>
		/// <param name="nav">An XPathNavigator object pointing to the client sec node</param>
		/// <returns>True if success, otherwise false.</returns>
		private bool LocateSecurityNode(out XPathNavigator nav)
		{
			// Finds the first bb_client_security element in document order.
			bool returnValue = false;
			nav = m_doc.CreateNavigator();
			if (nav.MoveToFollowing(XML.CLIENT_SECURITY, NS3))
			{
				returnValue = true;
			}
			return returnValue;
		}//end of LocateClientSecurityNode

		/// <summary>
		/// Locates a device node with the given ID. Can be a LocalID or a database id
		/// </summary>
		/// <param name="ID">Adabase ID or LocalId</param>
		/// <param name="nav">An XPathNavigator object</param>
		/// <returns>True if found otherwise false</returns>
		private bool LocateDeviceNode(String ID, out XPathNavigator nav)
		{
			// Only direct children of the root are examined, so a device must sit directly under
			// bb_client. Each device's local id or database id, as IsLocalID decides, is compared;
			// on failure nav is left on the last device examined.
			bool returnValue = false;
			if (LocateClientNode(out nav))
			{
				XPathNodeIterator it = nav.SelectChildren(XML.CLIENT_DEVICE, NS3);
				String outID = null;
				while (it.MoveNext())
				{
					nav = it.Current;
					if (IsLocalID(ID))
					{
						GetLocalID(nav, out outID);
					}//end if local ID
					else
					{
						GetDataBaseID(nav, out outID);
					}//end else not a local id;
					if ((outID != null) && (outID.CompareTo(ID) == 0))
					{
						returnValue = true;
						break;
					}//end compare outID with the Device ID
				}//end while there are nodes
			}//end if we can locate the client node
			return returnValue;
		}//end of LocateDeviceNode

		/// <summary>
		/// Locate the dataset node based on the dataSetID given
		/// </summary>
		/// <param name="dataSetID">The dataset ID to search for</param>
		/// <param name="outNav">The dataset node if found</param>
		/// <returns>True if success otherwise false</returns>
		private bool LocateDataSetNode(String dataSetID, out XPathNavigator outNav)
		{
			// Unlike LocateComplexNode, this checks only the root's direct bb_dataset children,
			// and it can compare either kind of id.
			bool returnValue = false;
			XPathNavigator nav = null;
			outNav = null;

			//Ensure that we dont have any null search criteria
			if ((dataSetID == null) || (dataSetID.Trim().Length == 0))
			{
				return false;
			}
			//Create the NavObject and move to client node.
			//Create the nav Object
			nav = m_doc.CreateNavigator();
			//Ensure the file can be edited
			if (nav.CanEdit == false)
			{
				returnValue = false;
			}
			else if (nav.MoveToFollowing(XML.BB_CLIENT, NS3) == false) 
			{
				returnValue = false;
			}
			else
			{
				//Get the Node iterator for the dataset
				XPathNodeIterator it = nav.SelectChildren(XML.BB_DATASET, NS3);
				String dsID = null;
				while (it.MoveNext())
				{
					nav = it.Current; 
					if (IsLocalID(dataSetID))
					{
						GetLocalID(nav, out dsID);
					}//ens if local ID
					else
					{
						GetDataBaseID(nav, out dsID);
					}//end else not a local id;
					if ((dsID != null) && (dsID.CompareTo(dataSetID) == 0))
					{
						outNav = nav;
						returnValue = true;
						break;
					}//end if the dataset has matches the required ID
				}//end while there are more dataset node

			}//end if we can move to the root node
			return returnValue;
		}//end of LocateDataSetNode

		//Locates the Options element under a given dataset id
		//The element will match either the local id or db id
		/// <summary>
		/// Locates a dataset options node based on the given ID
		/// </summary>
		/// <param name="dataSetID">The ID of the dataset in which the option resides. It is a unique ID</param>
		/// <param name="optsID">The ID of the data set options node. Can be a local ID or a database ID</param>
		/// <param name="outNav">An xpath navigator if the element is found</param>
		/// <returns>True if the options is found otherwise false</returns>
		private bool LocateOptionsNode(String dataSetID, String optsID, out XPathNavigator outNav)
		{
			// Two-level lookup: first the dataset by dataSetID, then its direct bb_ds_opts
			// children by optsID.
			bool returnValue = false;
			XPathNavigator nav = null;
			outNav = null;

			//Ensure that we dont have any null search criteria
			if ((dataSetID == null) || (dataSetID.Trim().Length == 0)
				|| (optsID == null) || (optsID.Trim().Length == 0) )
			{
				return false;
			}

			//Locate the dataset node
			if (LocateDataSetNode(dataSetID, out nav))
			{
				//Get the Node iterator for the Options inside the dataset node
				XPathNodeIterator it = nav.SelectChildren(XML.DS_OPTS, NS3);
				String tempID = null;
				while (it.MoveNext())
				{
					nav = it.Current;
					if (IsLocalID(optsID))
					{
						GetLocalID(nav, out tempID);
					}//ens if local ID
					else
					{
						GetDataBaseID(nav, out tempID);
					}//end else not a local id;
					if ((tempID != null) && (tempID.CompareTo(optsID) == 0))
					{
						outNav = nav;
						returnValue = true;
						break;
					}//end if the dataset has matches the required ID
				}//end while there are more options node
			}//end if we could find a dataset with the given id
			return returnValue;
		}//end of LocateOptionsNode

		/// <summary>
		/// Locates a exlcusion node in a dataset node
		/// </summary>
		/// <param name="dataSetID">The ID of the data set to search in, it is unique for the datset</param>
		/// <param name="exclusionID">The ID of the exclusion to be searched for</param>
		/// <param name="outNav">An xpath navigator if the element is found</param>
		/// <returns>True if success otherwise false</returns>
		private bool LocateExclusionNode(String dataSetID, String exclusionID, out XPathNavigator outNav)
		{
			// Two-level lookup: first the dataset by dataSetID, then its direct bb_ds_exclusion
			// children by exclusionID.
			bool returnValue = false;
			XPathNavigator nav = null;
			outNav = null;

			//Ensure that we dont have any null search criteria
			if ((dataSetID == null) || (dataSetID.Trim().Length == 0)
				|| (exclusionID == null) || (exclusionID.Trim().Length == 0) )
			{
				return false;
			}

			//Locate the dataset node
			if (LocateDataSetNode(dataSetID, out nav))
			{
				//Get the Node iterator for the Options inside the dataset node
				XPathNodeIterator it = nav.SelectChildren(XML.DS_EXCLUSION, NS3);
				String tempID = null;
				while (it.MoveNext())
				{
					nav = it.Current;
					if (IsLocalID(exclusionID))
					{
						GetLocalID(nav, out tempID);
					}//ens if local ID
					else
					{
						GetDataBaseID(nav, out tempID);
					}//end else not a local id;
					if ((tempID != null) && (tempID.CompareTo(exclusionID) == 0))
					{
						outNav = nav;
						returnValue = true;
						break;
					}//end if the dataset has matches the required ID
				}//end while there are more options node
			}//end if we could find a dataset with the given id
			return returnValue;
		}//end of LocateExclusionNode

		/// <summary>
		/// Locates a non complex node residing in a datrset node. It takes the node name and the ID of the 
		/// dataset and the Id of the non complex node to locate it.
		/// </summary>
		/// <param name="dataSetID">The dataset ID to locate the dataset node</param>
		/// <param name="nodeName">The node name of the child</param>
		/// <param name="ID">The LocalID or DatabaseID of the child node</param>
		/// <param name="outNav">An out param of the XPathNavigator if the node is found</param>
		/// <returns>True if success otherwise false.</returns>
		private bool LocateDataSetChildNode(String dataSetID, String nodeName, String ID, out XPathNavigator outNav)
		{
			// General form of the options and exclusion lookups. It accepts any child element name
			// under the dataset and checks direct children only.
			bool returnValue = false;
			XPathNavigator nav = null;
			outNav = null;

			//Ensure that we dont have any null search criteria
			if ((dataSetID == null) || (dataSetID.Trim().Length == 0)
				|| (nodeName == null) || (nodeName.Trim().Length == 0)
				|| (ID == null) || (ID.Trim().Length == 0) )
			{
				return false;
			}

			//Locate the dataset node
			if (LocateDataSetNode(dataSetID, out nav))
			{
				//Get the Node iterator for the requested nodename node inside the dataset node
				XPathNodeIterator it = nav.SelectChildren(nodeName, NS3);
				String tempID = null;
				while (it.MoveNext())
				{
					nav = it.Current;
					if (IsLocalID(ID))
					{
						GetLocalID(nav, out tempID);
					}//ens if local ID
					else
					{
						GetDataBaseID(nav, out tempID);
					}//end else not a local id;
					if ((tempID != null) && (tempID.CompareTo(ID) == 0))
					{
						outNav = nav;
						returnValue = true;
						break;
					}//end if the dataset has matches the required ID
				}//end while there are more option children nodes
			}//end if we could find a dataset with the given id
			return returnValue;
		}//end of LocateDataSetChildNode

		/// <summary>
		/// Applies the schema to the given file and writes the cleaned output. The "NewDataSet" wrapper
		/// that the DataSet object inserts is removed and the root element header is restored.
		/// </summary>
		/// <param name="sFileName">The source filename name to apply the schemas to</param>
		/// <param name="OutputFilename">The source filename name to apply the schemas to and write to this file</param>
		/// <param name="schemaFilename">The schema file</param>
		public void ApplySchemaToFile(String sFileName, String OutputFilename, String schemaFilename)
		{
			// Normalises an XML file through a DataSet. The schema defines the tables, ReadXml
			// loads the file into them, and WriteXml writes the rows back out. Because the schema
			// is loaded first, data the schema does not describe is not carried into the DataSet.
			// Every caller passes the same name for input and output; this works because the input
			// stream is closed before the output file is created again.
			System.IO.FileStream schemaStream = null;
			System.IO.FileStream xmlStream = null;
			System.IO.FileStream outputStream = null;
			try
			{
				//Create the dataset object for the output
				DataSet outputDataSet = new DataSet();
				//Create the stream object for the schema
				schemaStream = new System.IO.FileStream(schemaFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
				outputDataSet.ReadXmlSchema(schemaStream);
				schemaStream.Close();
				//Create the schema stream and open the input xml 
				xmlStream = new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
				outputDataSet.ReadXml(xmlStream);
				xmlStream.Close();
				//Create the output stream and write out the output
				outputStream = new System.IO.FileStream(OutputFilename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
				// WriteXml wraps the output in an element named after the DataSet, which for a new
				// DataSet is NewDataSet, and declares the schema's namespace on it. The string
				// edits below remove that wrapper.
				outputDataSet.WriteXml(outputStream);
				outputStream.Close();
				//Now edit the section at the beginning that has the NewDataSet label.
				//All the labels that wer erequired were injected at the begining just to create the elements
				//But some of them are not necessary.
			
				String tempString = m_Util.ReadFile(OutputFilename);
				// These are plain text replacements, so they depend on the exact form WriteXml
				// produces, including the namespace declaration on the wrapper.
				tempString = tempString.Replace("<NewDataSet xmlns=\"http://taldarenBBSchema\">", "");
				// The replacement after this one restores the header: the XML declaration and the
				// same namespace and xsi:type attributes that CreateFile writes. Its search text
				// includes the space after bb_client, so it applies only when the written root has
				// at least one attribute.
				tempString = tempString.Replace("</NewDataSet>", "");
				//This is done to ensure the encoding is set correctly
				tempString = tempString.Replace("<bb_client ", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><bb_client xmlns=\"http://taldarenBBSchema\" xsi:type=\"bbClientType\" xmlns:tns=\"http://taldarenBBSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ");

				//replace &amp;apos; for &apos; becuase the xml hash is calculated on the 
				//file before the &apos; replacment is made by the xmlReader
				tempString = m_Util.AdjustXMLForServer(tempString);
				// The result overwrites OutputFilename through CUtil.WriteFile. AdjustXMLForServer
				// has already been applied to this text, and GetHashFromFile applies it once more
				// when hashing.
				m_Util.WriteFile(OutputFilename, tempString, System.IO.FileMode.Create);
			}
			catch (System.Exception ex)
			{
				// On failure, each stream that was opened is closed, and the exception is logged
				// and printed but not rethrown. The output file may then be missing, partly
				// written, or still the unchanged input.
				if (schemaStream != null)
				{
					schemaStream.Close();
				}
				if (xmlStream != null)
				{
					xmlStream.Close();
				}
				if (outputStream != null)
				{
					outputStream.Close();
				}
				Console.WriteLine("Exception in XML.ApplySchemaToFile Error message is : " + ex.Message);
				m_Util.LogMessages("Exception in XML.ApplySchemaToFile Error message is : " + ex.Message, System.Diagnostics.EventLogEntryType.Error);
			}
		}//end of ApplySchemaToFile

		/// <summary>
		/// Update the client device
		/// </summary>
		public bool UpdateDeviceData(ClientDevice dataObj)
		{
			// Device update. DeviceLCID and DeviceDBID name the device, and the Parent fields name
			// the element that owns each value: first the device, then each drive.
			bool returnValue = true;
			UpdateDeviceData myDeviceStruct;

			myDeviceStruct = new UpdateDeviceData();
			myDeviceStruct.DeviceDBID = null;
			myDeviceStruct.DeviceLCID = null;
			if ( (dataObj.LocalID != null) && (dataObj.LocalID.Trim().Length > 0) )
			{
				myDeviceStruct.DeviceLCID = dataObj.LocalID.Trim();
			}//end if there is a localID
			if ( (dataObj.databaseID != null) && (dataObj.databaseID.Trim().Length > 0) )
			{
				myDeviceStruct.DeviceDBID = dataObj.databaseID.Trim();
			}//end if there is a database ID

			myDeviceStruct.ParentType = CLIENT_DEVICE;
			if ( (dataObj.databaseID != null) && (dataObj.databaseID.Trim().Length > 0) )
			{
				myDeviceStruct.ParentDBID = dataObj.databaseID.Trim();
			}//end if there is a database ID
			if ( (dataObj.LocalID != null) && (dataObj.LocalID.Trim().Length > 0) )
			{
				myDeviceStruct.ParentLCID = dataObj.LocalID.Trim();
			}//end if there is a local ID
			
			//If the Device client has a delete flag, work on that element and exit
			if ( (dataObj.deleteFlag != null) && (dataObj.deleteFlag.CompareTo("true") == 0) )
			{
				// A delete request writes only the taldaren_itclient_id marker with -1 inside the
				// device and returns, so drive updates are skipped.
				myDeviceStruct.ElementName = CLIENT_ID;
				myDeviceStruct.NewValue = DELETE_FLAG;
				//update the sub element
				return ChangeOrAppendDeviceData(myDeviceStruct);
			}

			if ( (dataObj.device_capacity_str != null) && (dataObj.device_capacity_str.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_CAPACITY_STR;
				myDeviceStruct.NewValue = dataObj.device_capacity_str.Trim();
				// Each non-empty device value is one ChangeOrAppendDeviceData call. The last
				// call's result is what the method returns, unless drives are updated afterwards.
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_model != null) && (dataObj.device_model.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_MODEL;
				myDeviceStruct.NewValue = dataObj.device_model.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_number != null) && (dataObj.device_number.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_NUMBER;
				myDeviceStruct.NewValue = dataObj.device_number.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_str != null) && (dataObj.device_str.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_STR;
				myDeviceStruct.NewValue = dataObj.device_str.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_letter != null) && (dataObj.device_letter.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_LETTER;
				myDeviceStruct.NewValue = dataObj.device_letter.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_drive_number != null) && (dataObj.device_drive_number.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_DRIVE_NUMBER;
				myDeviceStruct.NewValue = dataObj.device_drive_number.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_firmware_rev != null) && (dataObj.device_firmware_rev.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_FIRMWARE_REV;
				myDeviceStruct.NewValue = dataObj.device_firmware_rev.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_ide_enable != null) && (dataObj.device_ide_enable.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_IDE_ENABLE;
				myDeviceStruct.NewValue = dataObj.device_ide_enable.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_level != null) && (dataObj.device_level.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_LEVEL;
				myDeviceStruct.NewValue = dataObj.device_level.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_ide_option != null) && (dataObj.device_ide_option.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_IDE_OPTION;
				myDeviceStruct.NewValue = dataObj.device_ide_option.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_ide_setting != null) && (dataObj.device_ide_setting.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_IDE_SETTING;
				myDeviceStruct.NewValue = dataObj.device_ide_setting.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_installed != null) && (dataObj.device_installed.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_INSTALLED;
				myDeviceStruct.NewValue = dataObj.device_installed.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_interface != null) && (dataObj.device_interface.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_INTERFACE;
				myDeviceStruct.NewValue = dataObj.device_interface.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_autolunch != null) && (dataObj.device_autolunch.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_AUTOLUNCH;
				myDeviceStruct.NewValue = dataObj.device_autolunch.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_pass_prompt != null) && (dataObj.device_pass_prompt.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_PASS_PROMPT;
				myDeviceStruct.NewValue = dataObj.device_pass_prompt.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_pass_protect != null) && (dataObj.device_pass_protect.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_PASS_PROTECT;
				myDeviceStruct.NewValue = dataObj.device_pass_protect.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_selected != null) && (dataObj.device_selected.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_SELECTED;
				myDeviceStruct.NewValue = dataObj.device_selected.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_serial_number != null) && (dataObj.device_serial_number.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_SERIAL_NUMBER;
				myDeviceStruct.NewValue = dataObj.device_serial_number.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_signature != null) && (dataObj.device_signature.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_SIGNATURE;
				myDeviceStruct.NewValue = dataObj.device_signature.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}
			if ( (dataObj.device_source != null) && (dataObj.device_source.Trim().Length > 0) )
			{
				myDeviceStruct.ElementName = DEVICE_SOURCE;
				myDeviceStruct.NewValue = dataObj.device_source.Trim();
				returnValue = ChangeOrAppendDeviceData(myDeviceStruct);
			}

			//Update the drives
			if ((dataObj.Drives != null) && (dataObj.Drives.Count > 0))
			{
				//initialize the struct 
				myDeviceStruct.ParentType = null;
				myDeviceStruct.ParentDBID = null;
				myDeviceStruct.ParentLCID = null;
				// Parent fields are cleared so drive requests do not carry the device's ids.
				// UpdateDrivesData sets each drive's ids where present.
				returnValue = UpdateDrivesData(dataObj, ref myDeviceStruct);
			}//end if there is drive element in the object
			return returnValue;
		}//end of UpdateDeviceData

		/// <summary>
		/// Updates the Drive elements of a device based on the actual device object
		/// </summary>
		/// <param name="dataObj">Device object that contains the drive information</param>
		/// <param name="dataStruct">A populated device structure that has the information for updating the Node</param>
		/// <returns> True if success otherwise false</returns>
		private bool UpdateDrivesData(ClientDevice dataObj, ref UpdateDeviceData dataStruct)
		{
			// For each drive with bFlag set, writes either a delete marker (a drive_id child with
			// -1) or the letter, capacity and free space values, each replaced or appended in the
			// drive element found by its ids.
			bool returnValue = true;
			//If there is a drive element then update it
			foreach(Drive driveInfo in dataObj.Drives)
			{
				if (driveInfo.bFlag == true)
				{
					dataStruct.ParentType = DV_DRIVE;

					//If there is database ID assign it
					if ((driveInfo.databaseID != null) && (driveInfo.databaseID.Trim().Length > 0))
					{
						dataStruct.ParentDBID = driveInfo.databaseID.Trim();
					}

					//If there is a local ID assign it
					if ((driveInfo.LocalID != null) && (driveInfo.LocalID.Trim().Length > 0))
					{
						// A drive without a local id keeps the ParentLCID of the previous drive in
						// the loop, as with exclusions and items.
						dataStruct.ParentLCID = driveInfo.LocalID.Trim();
					}

					//A deleteFlag of "true" has to be a lower case "true"
					//If the Drive element has a delete flag set the update that
					if ((driveInfo.deleteFlag != null) && (driveInfo.deleteFlag.CompareTo("true") == 0))
					{
						dataStruct.ElementName = DRIVE_ID;
						dataStruct.NewValue = DELETE_FLAG;
						//update the sub element
						returnValue = ChangeOrAppendDeviceData(dataStruct);
					}
					else
					{
						if ((driveInfo.driveLetter != null) && (driveInfo.driveLetter.Trim().Length > 0))
						{
							dataStruct.ElementName = DRIVE_LETTER;
							dataStruct.NewValue = driveInfo.driveLetter.Trim();
							returnValue = ChangeOrAppendDeviceData(dataStruct);
						}
						if ((driveInfo.capacity != null) && (driveInfo.capacity.Trim().Length > 0))
						{
							dataStruct.ElementName = DRIVE_CAPACITY;
							dataStruct.NewValue = driveInfo.capacity.Trim();
							returnValue = ChangeOrAppendDeviceData(dataStruct);
						}
						if ((driveInfo.freespace != null) && (driveInfo.freespace.Trim().Length > 0))
						{
							dataStruct.ElementName = DRIVE_FREESPACE;
							dataStruct.NewValue = driveInfo.freespace.Trim();
							returnValue = ChangeOrAppendDeviceData(dataStruct);
						}
					}
				}//end if 
			}
			return returnValue;
		}//end of UpdateDrivesData

		/// <summary>
		/// Changes or appends a device data to a device node. 
		/// </summary>
		/// <param name="data">Contains the new data</param>
		/// <returns>True if success otherwise false.</returns>
		private bool ChangeOrAppendDeviceData(UpdateDeviceData data)
		{
			// Device counterpart of ChangeOrAppendDataSetData. DeviceLCID is required, and the
			// device is found by local id, since both lookups compare local id text. A missing
			// device is created through AddNewDeviceData with both ids, which must then be
			// non-null.
			bool returnValue = false;
			bool foundLidFlag = false;
			XPathNavigator tempNav = null;
			//At least one identifier should be there to work with.

			if ((data.DeviceLCID == null) || (data.DeviceLCID.Trim().Length == 0))
			{
				return false;
			}
			if (data.ParentType.CompareTo(XML.CLIENT_DEVICE) ==0)
			{
				foundLidFlag = LocateComplexNode(XML.CLIENT_DEVICE, data.DeviceLCID, out tempNav);
				if (foundLidFlag == false)
				{
					foundLidFlag = LocateComplexNode(XML.CLIENT_DEVICE, data.DeviceDBID, out tempNav);
				}
				//If there is not a node but there is a LID, this means that the file is there
				//but there us no node for it, create one.
				if (foundLidFlag == false)
				{
					ClientDevice dataObj = new ClientDevice();
					dataObj.LocalID = data.DeviceLCID.Trim();
					dataObj.databaseID = data.DeviceDBID.Trim();
					if (AddNewDeviceData(dataObj))
					{
						foundLidFlag = LocateComplexNode(XML.CLIENT_DEVICE, data.DeviceLCID, out tempNav);
					}//end if we can add the device to the file
				}//end if there is a LID but we havent found one
			}//end if the parent Type is the device
				//if it is not the device node
			else
			{
				// Drives are searched across the whole document under the root, so drive local ids
				// must be unique across all devices.
				foundLidFlag = LocateComplexNode(data.ParentType, data.ParentLCID, out tempNav);
				if (foundLidFlag == false)
				{
					foundLidFlag = LocateComplexNode(data.ParentType, data.ParentDBID, out tempNav);
				}
				//If the parentType is not the device then if the node is not found it may be 
				//that what has to be changed is the drive element.
				if ((foundLidFlag == false) && (AppendDeviceChildElement(data) == true))
				{
					foundLidFlag = LocateComplexNode(data.ParentType, data.ParentLCID, out tempNav);
				}				
			}//end if it is not the device node

			//This section basically updates any values in the node passed into the struct.
			//If we found a lid of LocateComplex Node located a node for us to work and
			//now we need to either Append to that node or change the value
			if (foundLidFlag == true)
			{
				//Get all the childNodes of type with element name so that it can be updated
				XPathNodeIterator it = tempNav.SelectDescendants(data.ElementName, NS3, false);
				// As for datasets, a missing value element is appended untrimmed and reports
				// false, while an existing one is replaced with trimmed text and reports true.
				if ((it.Count == 0))
				{
					//Append a new child
					tempNav.AppendChildElement(null, data.ElementName, NS3, data.NewValue);
				}//end if there is no child node
				else
				{
					while (it.MoveNext())
					{
						tempNav = it.Current;
						if (tempNav.Name.CompareTo(data.ElementName) == 0)
						{
							tempNav.InnerXml = data.NewValue.Trim();
							returnValue = true;
							break;
						}//end if the tempNav Name matches the data.Name to be updated
					}//end while there are more child elements
				}//end if it has one child or more.
			}//End if a lid was found
			else
			{
				//There was not LID and no node in file for the device so
				//it is not possible to update it. so leave it.
				returnValue = false;
			}
			return returnValue;
		}//end of ChangeOrAppendDeviceData

		/// <summary>
		/// Appends a new child element to the device with the attribute ID set. 
		/// </summary>
		/// <returns>True if success otherwise false</returns>
		private bool AppendDeviceChildElement(UpdateDeviceData data)
		{
			// Adds an empty drive, with only an id attribute and local id, to the device named by
			// DeviceLCID or DeviceDBID, creating the device when neither id finds one. Only
			// DV_DRIVE is handled; other ParentType values build nothing and return false.
			// ParentLCID and ParentDBID are trimmed, so both must be non-null.
			bool returnValue = false;
			XmlElement outElement = null;

			//If there is no basic requirements then just exit
			if ((data.DeviceLCID == null) || (data.DeviceLCID.Trim().Length == 0)
				|| (data.ParentType == null) || (data.ParentType.Trim().Length == 0))
			{
				return false;
			}

			switch (data.ParentType)
			{
				case DV_DRIVE :
					Drive driveInfo = new Drive();
					driveInfo.LocalID = data.ParentLCID.Trim();
					driveInfo.databaseID = data.ParentDBID.Trim();
					if (CreateDriveElement(driveInfo, out outElement) == false)
					{
						return false;
					}
					break;
			}//end switch
			//If the outElement is not null then append it to the device element
			if (outElement != null)
			{
				XmlNode clientNode;
				bool foundLid;
				//Locate the device node
				foundLid = GetNode(data.DeviceLCID, XML.CLIENT_DEVICE, out clientNode);
				// When the database-id lookup is used, GetNode reads the device_id attribute of
				// every bb_device without a null check, so every device must carry that attribute.
				if (foundLid == false)
				{
					foundLid = GetNode(data.DeviceDBID, XML.CLIENT_DEVICE, out clientNode);
				}
				if ((foundLid == true) && (clientNode != null))
				{
					clientNode.AppendChild(outElement);
					returnValue = true;
				}//end if we can find the device node
				else //We need to create the device 
				{
					ClientDevice dataObj = new ClientDevice();
					dataObj.LocalID = data.DeviceLCID.Trim();
					dataObj.databaseID = data.DeviceDBID.Trim();
					if (AddNewDeviceData(dataObj))
					{
						if (GetNode(data.DeviceLCID, XML.CLIENT_DEVICE, out clientNode))
						{
							clientNode.AppendChild(outElement);
							returnValue = true;
						}
					}//end if we can add a new device
				}//end else find device node
			}

			return returnValue;
		}//end of AppendDeviceChildElement
		#endregion
	}//end of class 
}//end of namespace
