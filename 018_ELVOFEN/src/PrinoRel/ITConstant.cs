/*
 * Holds shared constants so that client and server code agree on ID labels, update-log and config
 * file names, client-detail keys, XML markers, registry locations and error-code pieces. Every
 * member is const, so each value is copied into the code that uses it when that code is built, and
 * changing one means rebuilding those users as well. The banner comments split the list into
 * values for all code, values for client and server only, and values for the server only.
 */
using System;

namespace PrinoRel
{
	public class ITConstant
	{
        /// <summary>
        /// Flags and booleans are kept as text, not as bool, so anything compared against TRUE or
        /// FALSE must use the same lowercase spelling to match with an ordinal comparison.
        /// </summary>
        public const string DELETE_FLAG = "-1";
        public const string TRUE = "true";
        public const string FALSE = "false";

        /// <summary>
        /// ID labels come in local and database pairs, one pair for each kind of record: option,
        /// client info, client and ITClient info.
        /// </summary>
        public const string LOCAL_ID = "Local ID";
        public const string DATABASE_ID = "Database ID";	
		public const string OPTION_LOCAL_ID = "Option Local ID";
		public const string OPTION_DATABASE_ID = "Option Database ID";
		public const string CLIENT_INFO_LOCAL_ID = "Client Info Local ID";
		public const string CLIENT_INFO_DATABASE_ID = "Client Info Database ID";
		public const string CLIENT_DATABASE_ID = "Client Database ID";
		public const string CLIENT_LOCAL_ID = "Client local ID";
        public const string ITC_INFO_LOCAL_ID = "ITClient Info Local ID";
		public const string ITC_INFO_DATABASE_ID = "ITClient Info Database ID";
		public const string PREFIX_LOCAL_ID = "";

        /// <summary>
        /// Update logs come as primary and secondary file names, with one pair for the BB client
        /// and a matching pair for the ITClient further down.
        /// </summary>
        public const string PRIMARY_CLIENT_UPDATE_LOG = "PrimaryBBLog.xml";
        public const string SECONDARY_CLIENT_UPDATE_LOG = "SecondaryBBLog.xml";
		public const string SERVER_LOG = "ServerLog.log";
		public const string CLIENT_TEMPLATE_FILE = "NoChange.xml";	
		/// <summary>
		/// Client-side flags use Send wording and server-side flags use Receive wording, and each
		/// side has a Dirty state and a Pending state.
		/// </summary>
		public const string CLIENT_LOG_DIRTY_FLAG = "Send Flags - Dirty";
		public const string CLIENT_LOG_PENDING_FLAG = "Send Flags - Pending";
		public const string SERVER_LOG_DIRTY_FLAG = "Receive Flags - Dirty";
		public const string SERVER_LOG_PENDING_FLAG = "Receive Flags - Pending";

        public const string PRIMARY_ITC_UPDATE_LOG = "PrimaryITCLog.xml";
        public const string SECONDARY_ITC_UPDATE_LOG = "SecondaryITCLog.xml";

        public const string kClientConfigFileKey = "ConfigLog.xml";
        public const string kServerConfigFileKey = "ServerConfig.xml";
        public const string kConfigLastUpdatedDateKey = "ConfigUpdatedDate";

        /// <summary>
        /// Key names for the settings kept in the client and server config files named just above,
        /// next to the last-updated date key.
        /// </summary>
        public const string kConfigNameKey = "ConfigName";
        public const string kConfigCheckIntKey = "ConfigCheckInt";
        public const string kConfigPullDefaultKey = "ConfigPullDefault";
        public const string kConfigPullMaxKey = "ConfigPullMax";
        public const string kConfigPullBumpKey = "ConfigPullBump";        
        // Database ID used in the ConfigLog.xml / ServerConfig.xml
        public const string kConfigDatabaseIDKey = "Config database ID";	

		// Client information
		public const string kClientName = "Client Name";
		/// <summary>
		/// Keys for the machine details a client reports. Their spellings differ in style, some
		/// with spaces and some without, so each must be used exactly as written.
		/// </summary>
		public const string kClientComputerName = "Computer Name";
		public const string kClientComputerMake = "MachineMake";
		public const string kClientComputerModel = "MachineModel";
		public const string kClientLogOnName = "Logon";
		public const string kClientOS = "OS";
		public const string kClientProcessors = "Processors";
		public const string kClientRAM = "RAM";
		public const string kClientIP = "IP";
		public const string kClientLangID = "LangID";

        // BB specific values
        public const string kUseDefaultConfig = "UseDefaultConfig";
        public const string kConfigID = "ConfigID";
		public const string kAgentName = "Agent Name";
		public const string kInfoSubRegKey = "";
		public const string kAgentSubRegKey = "Agent";

        // ITClient staus
        public const string kITStatus = "IT Status";
        public const string kLogStatus = "Log Status";

        /// <summary>
        /// The start string matches the opening of an XML declaration, and each end string is the
        /// closing root tag of one document kind. They line up with the three prefixes below: BB,
        /// ITC and config.
        /// </summary>
        public const string kStartXmlString = "<?xml version=";
        public const string kEndBBXmlString = "</bb_client>";
        public const string kEndITCXmlString = "</taldaren_itclient>";
        public const string kEndConfigXmlString = "</itclient_config>";


        public const string kBBPrefix = "bb=";
        public const string kITCPrefix = "itc=";
        public const string kConfigPrefix = "itc_config=";

        // Errors
        public const string kErrorNoIP = "Cannot find IP Address";
        /// <summary>
        /// This is only the first octet as text, not a full address or network mask.
        /// </summary>
        public const string kPrefixLAN_IPAddress = "192";

        public const string kAppName = "BounceBack";

        // Date-time string format
        public const string DATETIME_FORMAT = "yyyy-MM-dd hh:mm:ss tt";


        /********************************************/
        /***  Client & Server use only constants  ***/
        /*** belown this line                     ***/
        /********************************************/

        // BounceBack
        public const string kITRegPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\ITConsole";
        public const string kITServerAddress = "ITServer Address";
        /// <summary>
        /// Same text as kAppName, but the two are separate constants, so changing one leaves the
        /// other as it is.
        /// </summary>
        public const string kBounceBack = "BounceBack";
        public const string kCopyTogo = "CopyTogo";
       
        /********************************************/
        /***    Server only constants below       ***/
        /***      this line                       ***/
        /********************************************/
        //Error code strings
        public const string kErrHeader_BB = "Error_TALDAREN_BB ";
        /// <summary>
        /// Each header ends in a space, so text appended directly after it stays separated from the
        /// header.
        /// </summary>
        public const string kErrHeader_ITC = "Error_TALDAREN_ITC ";
        public const string kErrHeader_CONFIG = "Error_TALDAREN_ITCCONFIG ";
        public const string kErrorSeparator = "_";
        public const int kErrorLen = 5;

        /// <summary>
        /// Groups are one digit and codes three digits. HTTP and XMLDATA codes both start at "001",
        /// so a code is only unique together with its group.
        /// </summary>
        public const string kErrorGroup_HTTP = "1";
        public const string kErrorGroup_XMLDATA = "2";

        public const string kErrorHTTP_UnknowAgent = "001";
        
        public const string kErrorXMLDATA_InvalidParentID = "001";
        public const string kErrorXMLDATA_CreateNoInfo = "002";
        public const string kErrorXMLDATA_CreateSameLIDDiffComp = "003";
        
        /// <summary>
        /// Plain result messages, kept apart from the numbered error codes above.
        /// </summary>
        public const string kSuccess = "Success";
        public const string kUndefineError = "Undefine Error";
        public const string kNoFileToUpload = "No file to upload";
        public const string kReturnNullString = "Return null string";
        public const string kException = "Exception";
        public const string kCannotGetFileName = "Cannot get file name";
        public const string kServerHashNotMatch = "Server hash not match";
	}
}
