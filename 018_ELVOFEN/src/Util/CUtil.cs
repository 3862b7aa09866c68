/*
 * Shared helpers for a client agent. They cover registry-backed flags, IDs and file locations;
 * file reading, writing and logging; local IP lookup; parsing of server replies; hash-based
 * signing and pull-interval derivation; and exception formatting. Registry access goes through a
 * new CITCRegistryAccess per call, or through CRegistryAccess.GetInstance. File names are resolved
 * by prefixing the install folder read from the registry. The instance holds the log file name and
 * a re-entry flag. LogMessages funnels errors from the other methods into AddToLogFile, which
 * writes only while the registry "Log Status" value is 1. EncodeString feeds GetRandomInterval,
 * and ITGetFileName is shared by the log writer and the log-rename step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using ITC_RegistryAccess;
using System.Net;
using System.Security.Cryptography;
using System.Globalization;
using System.Management;
using GalmeNia;
using ELVOFEN;

namespace Util
{
    #region CUtil
    public class CUtil
    {
        public string m_LogFileName;
        EventLog m_eventLog;
        /// <summary>
        /// Set while AddToLogFile runs, so nested log calls on the same instance return at once
        /// instead of writing again.
        /// </summary>
        bool m_Log_ReEntry;
        /// <summary>
        /// Records the last "Log Status" result that AddToLogFile read.
        /// </summary>
        bool m_Log_Enable;

        #region Util_Constructor
        /// <summary>
        /// Leaves both flags at their default false, so logging is gated only by the registry
        /// value.
        /// </summary>
        public CUtil()
        {
            m_LogFileName = null;
            m_eventLog = null;
        }
        public CUtil(string logFileName, EventLog eventLog)
        {
            m_LogFileName = logFileName;
        }
        #endregion

        #region Util_Registry
        //*****************************************************************************
        //
        //	DESCRIPTION : This method sets the application Status Flags in the registry.
        //              	  
        //
        //	ARGUMENTS   : appName - Application name as in the P5 client.
        //			      flagName  - Flag name as used in the P5 client.
        //			      nValue    - Value to be set.
        //
        //	RETURN    : None
        //
        //*****************************************************************************

        public void ITSetFlag(string appName, string flagName, int nValue)
        {

            // The int is boxed as object before it is handed to the registry helper. appName is
            // used as the registry path as is.
            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
            string szRegPath = appName;
            objRegAccess.SetAppValue(szRegPath, flagName, (object)nValue);
        }

        //*****************************************************************************
        //
        //	DESCRIPTION : This method retrieves the application Status Flags from the
        //             	      registry.
        //             
        //
        //	ARGUMENTS   : appName  - Application name as in the P5 client.
        //			      flagName   - Flag name as used in the P5 client.
        //
        //	RETURN    : flag value
        //
        //*****************************************************************************
        public int ITGetFlag(string appName, string flagName)
        {

            // A missing value yields 0. A stored value is unboxed straight to int, so it must have
            // been stored as a 32-bit integer, such as one written by ITSetFlag.
            int nValue = 0;
            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();

            string szRegPath = appName;
            object szValue = objRegAccess.GetAppValue(szRegPath, flagName, false);

            if (szValue != null)
            {
                nValue = (int)szValue;
            }

            return nValue;
        }

        //*****************************************************************************
        //
        //	DESCRIPTION : This method returns the client log file name.
        //             
        //
        //	ARGUMENTS   : appName - Application name as in the P5 client.
        //
        //	RETURN    : client log file name.
        //
        //*****************************************************************************
        public string ITGetClientLogFileName(string appName)
        {

            // When "Send Flags - Pending" reads 1, the secondary log name is chosen. Any other
            // value, including a missing one (read as 0), gives the primary name.
            // RenameTheSecondaryLogFileToPrimaryLogFile later moves secondary files back to
            // primary names.
            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();

            string szClientLogFileName = null;

            //This function is used to return the current log file name as it was before. 
            //Try to speculate the original log file name. Check the flags.
            if (ITGetFlag(appName, "Send Flags - Pending") == 1)
                szClientLogFileName = "SecondaryBBLog.xml";
            else
                szClientLogFileName = "PrimaryBBLog.xml";


            // The install folder is concatenated with no separator added, so the stored folder
            // must already end in a path separator. Otherwise the file name is glued onto the
            // folder name.
            string szAppLocation = objRegAccess.GetAppInstallFolder();
            if ((szAppLocation != null) && (szAppLocation.Length > 0))
                szClientLogFileName = szAppLocation + szClientLogFileName;

            return szClientLogFileName;
        }

        /// <summary>
        /// Same pending-flag rule as ITGetClientLogFileName, applied to the ITC log pair.
        /// </summary>
        public string ITGetITCLogFileName(string appName)
        {

            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();

            string szITCLogFileName = null;

            //This function is used to return the current log file name as it was before. 
            //Try to speculate the original log file name. Check the flags.
            if (ITGetFlag(appName, "Send Flags - Pending") == 1)
                szITCLogFileName = "SecondaryITCLog.xml";
            else
                szITCLogFileName = "PrimaryITCLog.xml";


            string szAppLocation = objRegAccess.GetAppInstallFolder();
            if ((szAppLocation != null) && (szAppLocation.Length > 0))
                szITCLogFileName = szAppLocation + szITCLogFileName;

            return szITCLogFileName;
        }

        public string ITGetFileName(string appName, string fileName)
        {

            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
            string szFileName = null;

            // With no install folder recorded, the bare file name is returned, which then resolves
            // against the process's current directory.
            string szAppLocation = objRegAccess.GetAppInstallFolder();
            if ((szAppLocation != null) && (szAppLocation.Length > 0))
                szFileName = szAppLocation + fileName;
            else
                szFileName = fileName;

            return szFileName;
        }


        public string ITGetClientLocalID()
        {
            string szETechDataValue = null;
            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
            // Returns null when the value is absent. Any stored type is turned into text with
            // ToString.
            object szValue = objRegAccess.GetITAppValue("Client local ID", false);

            if (szValue != null)
            {
                szETechDataValue = szValue.ToString();
            }
            return szETechDataValue;
        }

        public void ITSetClientLocalID(string localID)
        {

            // A null ID is ignored and the registry keeps its previous value.
            if (localID != null)
            {
                CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
                objRegAccess.SetITAppValue("Client local ID", localID);
            }
        }

        public string ITGetClientDataBaseID()
        {
            string szETechDataValue = null;

            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
            object szValue = objRegAccess.GetITAppValue("Client Database ID", false);

            if (szValue != null)
            {
                szETechDataValue = szValue.ToString();
            }
            return szETechDataValue;
        }

        public void ITSetClientDatabaseID(string databaseID)
        {
            // Same null rule as ITSetClientLocalID. ISITClientCreated treats a non-empty value
            // here as proof that the client exists.
            if (databaseID != null)
            {
                CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
                objRegAccess.SetITAppValue("Client Database ID", databaseID);
            }
        }

        public string ITGetClientName()
        {
            string szClientName = null;
            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
            string szBasePath = "";
            object szValue = objRegAccess.GetAppValue(szBasePath, "Client Name", false);

            if (szValue != null)
            {
                szClientName = szValue.ToString();
            }
            return szClientName;
        }

        public string GetConfigUpdatedDate()
        {
            string szConfigUpdated = null;
            CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
            string szBasePath = "";
            object szValue = objRegAccess.GetAppValue(szBasePath, "ConfigUpdatedDate", false);

            if (szValue != null)
            {
                szConfigUpdated = szValue.ToString();
            }
            return szConfigUpdated;
        }

        #endregion

        #region Util_Generic
        public string GetUniqueLocalID()
        {

            // A tick is 100 ns, and the 50 ms pause makes back-to-back calls read clearly
            // different clock values, so consecutive IDs differ.
            System.Threading.Thread.Sleep(50);
            string uniqueLocalKeyString = "";
            ulong ul = (ulong)DateTime.Now.Ticks;
            // The tick count is written as uppercase hex without leading zeros.
            string s = ul.ToString("X");
            uniqueLocalKeyString += s;
            int nMaxLength = 16;
            if (uniqueLocalKeyString.Length > nMaxLength)
                uniqueLocalKeyString = uniqueLocalKeyString.Substring(uniqueLocalKeyString.Length - nMaxLength);
            return uniqueLocalKeyString;
        }

        /// <summary>
        /// Cuts the XML payload for one reply type out of a larger response. The payload runs from
        /// just after the last begin marker to one character past the last closing tag. For
        /// example, with "bb=&lt;x&gt;&lt;/bb_client&gt;Z", the begin index is 3. The end is 6 + 12
        /// + 1 = 19, clamped to the length 19. The result is "&lt;x&gt;&lt;/bb_client&gt;Z", so one
        /// trailing character is included when present.
        /// </summary>
        public bool GetXMLStringFromString(string inputString, out string XmlString, ELVOFEN.DMOAPI.XmlType xmlType)
        {
            bool bRetVal = false;
            XmlString = null;

            string szFindBegin = null;
            string szFindEnd = null;

            // An xmlType with no case leaves both markers null, so the method returns false with
            // XmlString null.
            switch (xmlType)
            {
                case ELVOFEN.DMOAPI.XmlType.kBounceBack:
                    szFindBegin = "bb=";
                    szFindEnd = "</bb_client>";
                    break;
                case ELVOFEN.DMOAPI.XmlType.kITClient:
                    szFindBegin = "itc=";
                    szFindEnd = "</taldaren_itclient>";
                    break;
                case ELVOFEN.DMOAPI.XmlType.kConfig:
                    szFindBegin = "itc_config=";
                    szFindEnd = "</itclient_config>";
                    break;
                default:
                    break;
            }

            if ((szFindBegin != null) && (szFindBegin.Length > 0) &&
                (szFindEnd != null) && (szFindEnd.Length > 0))
            {

                int nXmlBegin = -1;
                int nXmlEnd = -1;

                // LastIndexOf is used for both markers, so when a marker repeats, only the final
                // occurrence counts.
                if (inputString.LastIndexOf(szFindBegin) >= 0)
                {
                    nXmlBegin = inputString.LastIndexOf(szFindBegin) + szFindBegin.Length;
                }

                if (inputString.LastIndexOf(szFindEnd) >= 0)
                {
                    // Math.Min stops the extra character from running past the end when the
                    // closing tag ends the input.
                    nXmlEnd = Math.Min(inputString.LastIndexOf(szFindEnd) + szFindEnd.Length + 1, inputString.Length);
                }

                // A closing tag found before the begin marker gives an end at or below the begin
                // index and is rejected.
                if ((nXmlBegin != -1) && (nXmlEnd != -1) && (nXmlEnd > nXmlBegin))
                {
                    int nXmlLength = nXmlEnd - nXmlBegin;

                    XmlString = inputString.Substring(nXmlBegin, nXmlLength);
                    bRetVal = true;
                }


            }

            return bRetVal;
        }

        public string ReadFile(string FileName)
        {
            // FileMode.Open throws when the file does not exist. StreamReader picks the encoding
            // from a byte-order mark and otherwise reads UTF-8.
            using (FileStream Fs = new FileStream(FileName, FileMode.Open, FileAccess.Read))
            using (StreamReader Sr = new StreamReader(Fs))
            {
                string RetStr = Sr.ReadToEnd();
                Sr.Close();
                Fs.Close();
                return RetStr;
            }
        }


        /// <summary>
        /// The caller's FileMode decides the outcome: Create truncates, Append adds to the end, and
        /// CreateNew fails if the file exists.
        /// </summary>
        public void WriteFile(string FileName, string dataString, FileMode mode)
        {
            using (FileStream Fs = new FileStream(FileName, mode, FileAccess.Write))
            using (StreamWriter Sw = new StreamWriter(Fs))
            {
                Sw.Write(dataString);
                Sw.Close();
                Fs.Close();
            }

        }

        /// <summary>
        /// Reads MachineMake and MachineModel through CRegistryAccess.GetInstance. It returns true
        /// if either value exists, so one out value may still be null on success. Exceptions are
        /// logged and give false.
        /// </summary>
        public bool GetComputerMakeAndModel(ref string szManufacturer, ref string szModel)
        {
            bool bRetVal = false;
            try
            {
                szManufacturer = null;
                szModel = null;
                CRegistryAccess objRegAccess = CRegistryAccess.GetInstance();
                string szBasePath = "";
                object szValue = objRegAccess.GetAppValue(szBasePath, "MachineMake", false);

                if (szValue != null)
                {
                    szManufacturer = szValue.ToString();
                    bRetVal = true;
                }
                szValue = objRegAccess.GetAppValue(szBasePath, "MachineModel", false);

                if (szValue != null)
                {
                    szModel = szValue.ToString();
                    bRetVal = true;
                }

            }
            catch (Exception ex)
            {

                string szErrMessage = string.Format("Exception In CUtil.GetComputerMakeAndModel() :  ex.Message : {0}, ex.StackTrace : {1}", ex.Message, ex.StackTrace);
                LogMessages(szErrMessage, EventLogEntryType.Error);

            }

            return bRetVal;
        }

        //GetCurrentIPAddress() function gets the current IP address.
        //It tries to search the IP address base on the default gateway networks
        //If that number fails, its tries to search for an IP that has '192' in its address
        public bool GetCurrentIPAddress(out string IPAddress)
        {
            bool bRetVal = false;
            IPAddress = null;

            try
            {
                // Queries WMI for every network adapter configuration. Adapters without addresses
                // report null arrays, which the null checks skip.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                 "SELECT * FROM Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection networkAdapters = searcher.Get();
                if ((networkAdapters != null) && (networkAdapters.Count > 0))
                {
                    foreach (ManagementObject adapter in networkAdapters)
                    {
                        string[] szIPAddresses = (string[])adapter["IPAddress"];
                        string[] szSubnetMasks = (string[])adapter["IPSubnet"];
                        string[] szDefaultGateways = (string[])adapter["DefaultIPGateway"];

                        if ((szDefaultGateways != null) && (szDefaultGateways.Length > 0))
                        {

                            if ((szIPAddresses != null) && (szIPAddresses.Length > 0))
                            {
                                foreach (string szDefaultGateway in szDefaultGateways)
                                {
                                    // Only gateways whose text begins with "192" are considered.
                                    if (String.Compare(szDefaultGateway, 0, "192", 0, "192".Length) == 0)
                                    {
                                        foreach (string szIPAddress in szIPAddresses)
                                        {
                                            if (String.Compare(szDefaultGateway, 0, szIPAddress, 0, 8) == 0)
                                            {
                                                IPAddress = szIPAddress;
                                                bRetVal = true;
                                                break;
                                            }
                                        }
                                    }
                                    if (bRetVal)
                                        break;
                                }

                            }

                        }

                        if (bRetVal)
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                string msg = string.Format("Exception GetCurrentIPAddress : Source : {0}, Message : {1}", ex.Source, ex.Message);
                LogMessages(msg, EventLogEntryType.Error);
            }

            // Runs when WMI found no match or threw, so the DNS lookup is the second source.
            if (!bRetVal)
                bRetVal = ReTryToGetCurrentIPAddress(out IPAddress);

            return bRetVal;

        }

        //ReTryToGetCurrentIPAddress() function find the IP address by look for an IP address that has 192 in its numbering signature
        // '192' go through all the host address and find any IP address that has 192 in its values
        public bool ReTryToGetCurrentIPAddress(out string IPAddress)
        {
            // Walks the host's DNS address list and takes the first entry whose text starts with
            // "192".
            bool bRetVal = false;
            IPAddress = null;
            string strHostName = Dns.GetHostName();
            IPHostEntry address = Dns.GetHostEntry(strHostName);

            foreach (IPAddress actualAddress in address.AddressList)
            {
                string strTemp = (string)actualAddress.ToString();
                if (String.Compare(strTemp, 0, "192", 0, "192".Length) == 0)
                {
                    bRetVal = true;
                    IPAddress = actualAddress.ToString();
                    break;
                }

            }

            // When nothing matches, the out value becomes a readable message and the result is
            // still true. Both this method and GetCurrentIPAddress return true unless the DNS
            // calls throw.
            if (!bRetVal)
            {
                IPAddress = "Cannot find IP Address";
                bRetVal = true;
            }

            return bRetVal;

        }

        /// <summary>
        /// Returns the five characters that follow the last marker for the reply type, and puts
        /// everything after the marker into errorString. For example, "x Error_TALDAREN_BB 12345
        /// more" returns "12345", and errorString becomes "12345 more".
        /// </summary>
        public string GetServerErrorCode(string inputString, out string errorString, ELVOFEN.DMOAPI.XmlType xmlType)
        {
            string errorString2 = null;
            errorString = "";
            string szFindBegin = null;

            // An unmatched xmlType, or input without the marker, returns null and leaves
            // errorString as "".
            switch (xmlType)
            {
                case ELVOFEN.DMOAPI.XmlType.kBounceBack:
                    szFindBegin = "Error_TALDAREN_BB ";
                    break;
                case ELVOFEN.DMOAPI.XmlType.kITClient:
                    szFindBegin = "Error_TALDAREN_ITC ";
                    break;
                case ELVOFEN.DMOAPI.XmlType.kConfig:
                    szFindBegin = "Error_TALDAREN_ITCCONFIG ";
                    break;
                default:
                    break;
            }

            int nIndexBegin = -1;

            if ((szFindBegin != null) && (szFindBegin.Length > 0))
            {



                if (inputString.LastIndexOf(szFindBegin) >= 0)
                {
                    nIndexBegin = inputString.LastIndexOf(szFindBegin) + szFindBegin.Length;
                }


                if (nIndexBegin != -1)
                {
                    // errorString should have 5 character long.  
                    //Ex. ServerError_TALDAREN_BB_RegistError ( There are 5 _ 
                    errorString2 = inputString.Substring(nIndexBegin, 5);
                    errorString = inputString.Substring(nIndexBegin);
                }
            }

            return errorString2;

        }

        /// <summary>
        /// Splits at the last underscore: "10_03" gives group "10" and num "03", and "A_B_C" gives
        /// "A_B" and "C". Without an underscore it returns false and both outs stay null. Substring
        /// never yields null, so finding an underscore always means success.
        /// </summary>
        public bool GetErrorGroupAndNumber(string errorCode, out string group, out string num)
        {
            bool bRetVal = false;
            group = null;
            num = null;

            if (errorCode.LastIndexOf("_") >= 0)
            {
                int nIndexBegin = errorCode.LastIndexOf("_") + "_".Length;

                int nIndexBegin2 = errorCode.LastIndexOf("_");

                group = errorCode.Substring(0, nIndexBegin2);
                num = errorCode.Substring(nIndexBegin);

                if ((group != null) && (num != null))
                {
                    bRetVal = true;

                }

            }
            return bRetVal;


        }

        public string GetCurrentDateAndTime()
        {
            // "hh" is the 12-hour clock, and "tt" adds the current culture's AM/PM designator.
            // Without "tt", two times twelve hours apart would print the same.
            string szCurrentDate = DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss tt");
            return szCurrentDate;
        }


        //This function will return date and time in number of seconds.
        //Jan. 1, 1970 is used as base. The difference between Jan. 1, 1970 and current date and time are calculated.
        //In c#, the current date and time are the local time.  Local time have to convert to UTC time.
        public string GetTimeInNumberOfSeconds()
        {
            // Built with an unspecified kind. Subtracting it from UtcNow compares raw ticks, so
            // the span is the number of seconds since the Unix epoch in UTC.
            DateTime today = new DateTime(1970, 1, 1, 0, 0, 0, new System.Globalization.GregorianCalendar());

            DateTime dt = DateTime.UtcNow;
            TimeSpan ts = dt - today;
            double d = ts.TotalSeconds;
            // Convert.ToInt64 rounds to the nearest whole second, with ties going to the even
            // number, rather than truncating.
            return Convert.ToInt64(d).ToString();
        }



        /// <summary>
        /// Produces a hex signature of dataString. It MD5-hashes the decimal text of the length and
        /// the data itself, cuts fixed slices from both hex strings, then SHA1-hashes a key plus
        /// those slices. The parity of the length picks the slices and the key. The output is 40
        /// lowercase hex characters, 20 SHA1 bytes at two characters each. Encoding.Default depends
        /// on the machine's code page, so non-ASCII input can hash differently on different
        /// machines.
        /// </summary>
        public string EncodeString(string dataString)
        {
            string clientPartKey = "<client-part-key>";
            string serverPartKey = "<server-part-key>";

            int MD5_84GUID_POS = 21;
            int MD5_84GUID_LEN = 9;
            int MD5_120GUID_POS = 18;
            int MD5_120GUID_LEN = 12;

            int MD5_60DATA_POS = 3;
            int MD5_60DATA_LEN = 8;
            int MD5_120DATA_POS = 6;
            int MD5_120DATA_LEN = 11;

            int iLen = dataString.Length;
            string MD5_60Str = "";
            string MD5_120Str = "";
            string SHA1_200Str = "";

            // create an instance of the MD5 and SHA1 cryptography service provider classes
            MD5 md5Hash = new MD5CryptoServiceProvider();
            SHA1 sha1Hash = new SHA1CryptoServiceProvider();


            byte[] data;
            // Even lengths take slices 21–29 and 18–29 with the client key. Odd lengths take
            // slices 3–10 and 6–16 with the server key. For example, "abc" has length 3, so it is
            // odd and "3" is the hashed length.
            if ((iLen % 2) == 0)
            {
                // compute the MD5 hash of the data length of the config XML 
                //  this becomes the first half of the 60 character MD5 hash
                data = md5Hash.ComputeHash(Encoding.Default.GetBytes(iLen.ToString()));
                // add each byte of the data to a string as a hexadecimal value
                for (int i = 0; i < data.Length; i++)
                {
                    // padString turns "A" into "0A", so every byte gives exactly two characters
                    // and the fixed slice offsets stay aligned on the 32-character MD5 string.
                    MD5_60Str += padString(string.Format("{0}", data[i].ToString("X")));
                }

                // Takes nine characters starting at offset 21. That lies within the 32 characters
                // produced above.
                MD5_60Str = MD5_60Str.Substring(MD5_84GUID_POS, MD5_84GUID_LEN);
                MD5_60Str = MD5_60Str.ToLower();

                // Get the second half of the 60 character MD5 hash from the XML data
                data = md5Hash.ComputeHash(Encoding.Default.GetBytes(dataString));
                // add each byte of the data to a string as a hexadecimal value
                for (int i = 0; i < data.Length; i++)
                {
                    MD5_120Str += padString(string.Format("{0}", data[i].ToString("X")));
                }
                MD5_120Str = MD5_120Str.Substring(MD5_120GUID_POS, MD5_120GUID_LEN);
                MD5_120Str = MD5_120Str.ToLower();
                // merge the two half's and the client part of the key and compute the sha1 hash
                data = sha1Hash.ComputeHash(Encoding.Default.GetBytes(clientPartKey + MD5_60Str + MD5_120Str));
                // add each byte of the data to a string as a hexadecimal value
                for (int i = 0; i < data.Length; i++)
                {
                    // The SHA1 digest is 20 bytes, so this loop builds the 40-character result.
                    SHA1_200Str += padString(string.Format("{0}", data[i].ToString("X")));
                }

                SHA1_200Str = SHA1_200Str.ToLower();

            }
            else
            {
                // compute the MD5 hash of the data length of the config XML 
                //  this becomes the first half of the 60 character MD5 hash
                data = md5Hash.ComputeHash(Encoding.Default.GetBytes(iLen.ToString()));
                // add each byte of the data to a string as a hexadecimal value
                for (int i = 0; i < data.Length; i++)
                {
                    MD5_60Str += padString(string.Format("{0}", data[i].ToString("X")));
                }
                // Odd-length branch: eight characters from offset 3 here, and eleven from offset 6
                // below.
                MD5_60Str = MD5_60Str.Substring(MD5_60DATA_POS, MD5_60DATA_LEN);
                MD5_60Str = MD5_60Str.ToLower();
                // Get the second half of the 60 character MD5 hash from the XML data
                data = md5Hash.ComputeHash(Encoding.Default.GetBytes(dataString));
                // add each byte of the data to a string as a hexadecimal value
                for (int i=0; i<data.Length; i++)
                {   
                    MD5_120Str += padString(string.Format("{0}",data[i].ToString("X")));
                }
                MD5_120Str = MD5_120Str.Substring(MD5_120DATA_POS,MD5_120DATA_LEN);
                MD5_120Str = MD5_120Str.ToLower();
                // merge the two half's and the server part of the key and compute the sha1 hash
                data = sha1Hash.ComputeHash(Encoding.Default.GetBytes(serverPartKey + MD5_60Str + MD5_120Str));
                // add each byte of the data to a string as a hexadecimal value
                for (int i = 0; i < data.Length; i++)
                {
                    SHA1_200Str += padString(string.Format("{0}", data[i].ToString("X")));
                }

                SHA1_200Str = SHA1_200Str.ToLower();
            }


            // return the 200 character SHA1 encoded hash
            return SHA1_200Str;

        }

        /// <summary>
        /// Whitespace is removed first and the newlines are added second. In the reverse order, the
        /// newline after the declaration would be stripped again.
        /// </summary>
        public string AdjustXMLForServer(string s)
        {
            // This String was generated by the XMLWriter for a .Net 2.0 .SO file.
            //  There are two cases that need to be corrected.
            //  1. <node_name/>
            //     White space exists between the '/' and '>'
            //  2. <node_name>
            //        <node>Value</node>
            //     </ node_name>
            //     White spaces exists between nodes.

            // first correct white space before the end of node
            string sTemp = DeleteWhiteSpaceBetweenElement(s);

            // then add the required white space after a node if present.

            return AddWhiteSpacesAsServerRequire(sTemp);
        }

        #endregion

        #region Util_LogAndExceptions
        /// <summary>
        /// Scans once, tracking whether it is inside a tag. Whitespace right after any '&gt;' is
        /// removed. Text after an opening tag keeps its spaces, while text after a closing tag
        /// loses them. For example, "&lt;a&gt;\n  &lt;b&gt;x y&lt;/b&gt;\n&lt;/a&gt;" becomes
        /// "&lt;a&gt;&lt;b&gt;x y&lt;/b&gt;&lt;/a&gt;", and "&lt;/b&gt;x y" becomes "&lt;/b&gt;xy".
        /// Whitespace inside a tag, such as between attributes, is never touched.
        /// </summary>
        public string DeleteWhiteSpaceBetweenElement(string s)
        {
            string temp_s = s;

            bool bInsideAngleBracket = false;

            string szStatus = "Outside_Angle";

            for (int i = 0; i < temp_s.Length; i++)
            {

                switch (szStatus)
                {
                    // Do Nothing.  Just go find '>'
                    case "Inside Angle":
                        {
                            if (temp_s[i] == '>')
                            {
                                // stop the search when i found '>'
                                szStatus = "Outside_Angle";

                                // Remove the white spaces right after '>'
                                while ((i + 1 < temp_s.Length) && (Char.IsWhiteSpace(temp_s[i + 1])))
                                    temp_s = temp_s.Remove(i + 1, 1);
                            }

                        }
                        break;

                    case "Outside_Angle":
                        {

                            // if i find '<', try to search for '/'
                            if (temp_s[i] == '<')
                            {
                                szStatus = "Inside Angle";
                                // A '/' right after '<' marks a closing tag. A self-closing "<n/>"
                                // starts with a name character and so counts as opening.
                                if (temp_s[i + 1] == '/')
                                    bInsideAngleBracket = false;
                                else
                                    bInsideAngleBracket = true;


                            }
                            else if ((char.IsWhiteSpace(temp_s[i])) && (bInsideAngleBracket == false))
                            {
                                // After a removal the next character shifts into position i, so i
                                // is stepped back to examine it on the next pass.
                                temp_s = temp_s.Remove(i--, 1);

                            }
                        }
                        break;

                }
            }


            return temp_s;
        }

        //To match the server data format
        public string AddWhiteSpacesAsServerRequire(string s)
        {
            // The server needs to find \n after <?xml ... .
            // At this point, we will put \n after <?xml ... .

            if (s.IndexOf("utf-8\"?>") > 0)
                s = s.Replace("utf-8\"?>", "UTF-8\"?>\n");
            else
                s = s.Replace("UTF-8\"?>", "UTF-8\"?>\n");

            // End of this string. Add \n to prevent server error.
            s += "\n";

            // The result has a newline after the XML declaration, with its encoding name in
            // uppercase, and always one more newline at the very end.
            return s;
        }
        /// <summary>
        /// Left-pads with zeros to at least two characters. Longer strings come back unchanged.
        /// </summary>
        private string padString(string s)
        {
            while (s.Length < 2)
            {
                s = "0" + s;
            }
            return s;
        }


        /// <summary>
        /// Derives a repeatable delay in milliseconds from a string, capped at hourRange hours.
        /// Digits are taken in order from the EncodeString output, up to the number of digits in
        /// the cap, and the number is then shortened until it fits. For hourRange 2, the cap is
        /// 7,200,000, which has seven digits. If the hash yields the digits 9381024, that is above
        /// the cap, so it trims to 938102 ms. The same input string always gives the same interval.
        /// </summary>
        public ulong GetRandomInterval(string randomString, int hourRange)
        {
            ulong pullTime = 1000;      //  **  1 second.
            ulong ulRange = (ulong)(3600000 * hourRange); // One Hour in ms * Hour Range

            int nIntervalMaxLen = ulRange.ToString().Length;
            int nPullTimeLen = 0;
            string szEncData = EncodeString(randomString);
            string szInterVal = "";
            int nIndex = 0;
            // Hex letters are skipped. If the hash holds fewer digits than the cap has, the
            // shorter number is used as is.
            while ((nPullTimeLen < nIntervalMaxLen) && (nIndex < szEncData.Length))
            {
                char C = szEncData[nIndex++];
                if ((Char.IsDigit(C)))
                {
                    szInterVal += C;
                    nPullTimeLen++;
                }


            }

            pullTime = Convert.ToUInt64(szInterVal);

            // Each pass drops the last digit, dividing the value roughly by ten, until it is no
            // larger than the cap.
            while ((pullTime > ulRange) && (nPullTimeLen > 0))
            {
                szInterVal = szInterVal.Substring(0, --nPullTimeLen);
                pullTime = Convert.ToUInt64(szInterVal);
            }

            return pullTime;
        }

        /// <summary>
        /// Undoes the secondary naming for both the BB and ITC log pairs. The result is always true
        /// when no exception escapes.
        /// </summary>
        public bool RenameTheSecondaryLogFileToPrimaryLogFile()
        {
            bool bRetVal = true;
            string szPrimaryBBLog = ITGetFileName("BounceBack", "PrimaryBBLog.xml");
            string szSecondaryBBLog = ITGetFileName("BounceBack", "SecondaryBBLog.xml");
            if ((szPrimaryBBLog != null) && (szPrimaryBBLog.Length > 0) &&
                (szSecondaryBBLog != null) && (szSecondaryBBLog.Length > 0))
            {
                // The move happens only when a secondary file exists and no primary does, so an
                // existing primary log is never overwritten.
                if ((File.Exists(szSecondaryBBLog)) && (File.Exists(szPrimaryBBLog) == false))
                    File.Move(szSecondaryBBLog, szPrimaryBBLog);
            }

            szPrimaryBBLog = ITGetFileName("BounceBack", "PrimaryITCLog.xml");
            szSecondaryBBLog = ITGetFileName("BounceBack", "SecondaryITCLog.xml");
            if ((szPrimaryBBLog != null) && (szPrimaryBBLog.Length > 0) &&
                (szSecondaryBBLog != null) && (szSecondaryBBLog.Length > 0))
            {
                if ((File.Exists(szSecondaryBBLog)) && (File.Exists(szPrimaryBBLog) == false))
                    File.Move(szSecondaryBBLog, szPrimaryBBLog);
            }

            return bRetVal;


        }

        /// <summary>
        /// msgType does not affect the output. Every message goes to the text log named by
        /// m_LogFileName.
        /// </summary>
        public void LogMessages(string msg, EventLogEntryType msgType)
        {
            AddToLogFile(m_LogFileName, msg);
        }

        public void AddToLogFile(string logFileName, string text)
        {
            // Re-entry guard. A call made while another is in progress on this instance is dropped
            // rather than queued.
            if (m_Log_ReEntry)
                return;
            else
                m_Log_ReEntry = true;



            if (!string.IsNullOrEmpty(logFileName))
            {

                string szBasePath = "";
                CITCRegistryAccess objRegAccess = new CITCRegistryAccess();

                int nLogStatus = 0;
                object szLog = objRegAccess.GetAppValue(szBasePath, "Log Status", false);

                //Determine if the logging function is enable or disable
                //If the status is not set, we simply disable the logging feature.  
                //Therefore, The status has to be " Log Status " = 1
                if ((szLog != null) && (szLog.Equals(1)))
                {
                    nLogStatus = 1;
                    m_Log_Enable = true;
                }
                else
                    m_Log_Enable = false;

                if (nLogStatus == 1)
                {
                    //Construct full log filename
                    string szLogFilePath = ITGetFileName("BounceBack", logFileName);

                    try
                    {
                        // OpenOrCreate plus the seek to the end appends to an existing file. A
                        // plain write would overwrite its start.
                        using (FileStream Fs = new FileStream(szLogFilePath, FileMode.OpenOrCreate, FileAccess.Write))
                        using (StreamWriter Sw = new StreamWriter(Fs))
                        {
                            Sw.BaseStream.Seek(0, SeekOrigin.End);
                            Sw.WriteLine(GetCurrentDateAndTime() + " : " + text);
                            Sw.Flush();
                            Sw.Close();
                        }
                    }
                    finally
                    {
                        // Clears the guard even when opening or writing throws. The exception
                        // itself still propagates to the caller.
                        m_Log_ReEntry = false;
                    }

                }

            }
            // Also clears the guard on the paths that write nothing, so later calls are not
            // blocked.
            m_Log_ReEntry = false;

        }
        #endregion

        #region Util_Client_IT
        //GetHistoryDateFormat() function gets the history date based on the format
        public string GetHistoryDateFormat(string szRegPath)
        {
            // Reads Day, Hour, Minute, Month and Year under szRegPath. Convert.ToUInt16 on a null
            // string gives 0, so a missing part prints as zeros. Non-numeric text, or a value
            // above 65535, makes Convert throw.
            CRegistryAccess objRegAccess = CRegistryAccess.GetInstance();
            string szDay = null;
            string szHour = null;
            string szMinute = null;
            string szMonth = null;
            string szYear = null;

            object szValue = objRegAccess.GetAppValue(szRegPath, "Day", false);
            if (szValue != null)
                szDay = szValue.ToString();

            szValue = objRegAccess.GetAppValue(szRegPath, "Hour", false);
            if (szValue != null)
                szHour = szValue.ToString();

            szValue = objRegAccess.GetAppValue(szRegPath, "Minute", false);
            if (szValue != null)
                szMinute = szValue.ToString();

            szValue = objRegAccess.GetAppValue(szRegPath, "Month", false);
            if (szValue != null)
                szMonth = szValue.ToString();

            szValue = objRegAccess.GetAppValue(szRegPath, "Year", false);
            if (szValue != null)
                szYear = szValue.ToString();

            // Zero-pads each part, so Month "3" becomes "03" and Year uses four digits. The
            // seconds are always ":00".
            string szDate = string.Format("{0}-{1}-{2} ", Convert.ToUInt16(szYear).ToString("0000"), Convert.ToUInt16(szMonth).ToString("00"), Convert.ToUInt16(szDay).ToString("00"));
            string szTime = string.Format("{0}:{1}:00", Convert.ToUInt16(szHour).ToString("00"), Convert.ToUInt16(szMinute).ToString("00"));

            string szDateTogether = szDate + szTime;

            return szDateTogether;

        }

        public bool SetITEnable(bool bForwardException)
        {

            
            bool bRetVal = false;
            string szBasePath = "";

            try
            {
                // Unlike most calls here, this one passes the log name and event log to the
                // registry helper.
                CITCRegistryAccess objRegAccess = new CITCRegistryAccess(m_LogFileName, m_eventLog);

                objRegAccess.SetAppValue(szBasePath, "IT Status", 1);
                bRetVal = true;
            }
            catch (Exception excep)
            {
                LogMessages("Exception In CUtil.SetITEnable() : " + excep.Message + excep.StackTrace, EventLogEntryType.Error);
                bRetVal = false;


                // With bForwardException, the failure is logged and then rethrown, wrapped by
                // ThrowUtilException. bRetVal is set to false first, so the message shows False.
                if (bForwardException == true)
                {
                    string info = string.Format("Forward Exception \n\t\t Routine name : SetITEnable() \n\t\t Local Variables \n\t\t\t szRegPath : {0} \n\t\t\t bRetVal : {1}", szBasePath, bRetVal.ToString());
                    ThrowUtilException(info, excep);
                }
            }


            return bRetVal;
        }

        public bool ISITEnable(bool bForwardException)
        {
            bool bRetVal = false;
            string szBasePath = "";

            try
            {
                CITCRegistryAccess objRegAccess = new CITCRegistryAccess(m_LogFileName, m_eventLog);

                int nITStatus = 0;
                object szITStatus = objRegAccess.GetAppValue(szBasePath, "IT Status", true);

                if (szITStatus != null)
                {
                    // The stored value is unboxed as Int32. Any other stored type throws, is
                    // logged, and gives false.
                    nITStatus = (Int32)szITStatus;
                }


                if (nITStatus == 1)
                {
                    bRetVal = true;
                }
            }
            catch (Exception excep)
            {
                LogMessages("Exception In CUtil.ISITEnable() : " + excep.Message + excep.StackTrace, EventLogEntryType.Error);
                bRetVal = false;


                if (bForwardException == true)
                {
                    string info = string.Format("Forward Exception \n\t\t Routine name : ISITEnable() \n\t\t Local Variables \n\t\t\t szRegPath : {0} \n\t\t\t bRetVal : {1}", szBasePath, bRetVal.ToString());
                    ThrowUtilException(info, excep);
                }
            }

            return bRetVal;
        }

        public bool ISITClientCreated()
        {
            bool bretVal = false;
            try
            {
                // A non-empty client database ID in the registry counts as a created client. A
                // missing or empty one gives false.
                string szClientDataBaseID = ITGetClientDataBaseID();
                if ((szClientDataBaseID != null) && (szClientDataBaseID.Length > 0))
                {
                    bretVal = true;
                }
            }
            catch (Exception excep)
            {
                LogMessages("Exception In CUtil.ISITClientCreated: " + excep.Message, EventLogEntryType.Error);
                bretVal = false;
            }
            return bretVal;
        }

        //This function return the current ITServer Address
        public string GetITServerAddress()
        {
            string szServerAddress = null;

            try
            {
                CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
                // A missing value returns null, and so does any exception, which is logged first.
                object szValue = objRegAccess.GetITAppValue("ITServer Address", false);

                if (szValue != null)
                {
                    szServerAddress = szValue.ToString();
                }

            }
            catch (Exception ex)
            {
                LogMessages("Exception In CUtil.GetITServerAddress() : " + ex.Message, EventLogEntryType.Error);
                szServerAddress = null;
            }
            return szServerAddress;

        }


        //This function is used to set the ITServerAddress in memory when ITClient is created
        public bool SetITServerAddress(string ITServerAddress)
        {
            bool bRetVal = false;

            try
            {
                CITCRegistryAccess objRegAccess = new CITCRegistryAccess();
                // The address is written as given, and a registry failure is logged and reported
                // as false.
                objRegAccess.SetITAppValue("ITServer Address", ITServerAddress);
                bRetVal = true;
            }
            catch (Exception ex)
            {
                LogMessages("Exception In CUtil.GetITServerAddress() : " + ex.Message, EventLogEntryType.Error);
                bRetVal = false;
            }
            return bRetVal;


        }

        /// <summary>
        /// Builds a registry sub-path for an agent type. For example, kBounceBack gives
        /// "Agent\BounceBack".
        /// </summary>
        public string GetAgentRegPath(ELVOFEN.DMOAPI.AgentType agentType)
        {

            string szRegPath = "Agent";
            switch (agentType)
            {
                case ELVOFEN.DMOAPI.AgentType.kBounceBack:
                    szRegPath += "\\";
                    szRegPath += "BounceBack";
                    break;
                case ELVOFEN.DMOAPI.AgentType.kCopyTogo:
                    szRegPath += "\\";
                    szRegPath += "CopyTogo";
                    break;
                default:
                    // An unknown type returns the literal "Error" instead of a path, so callers
                    // must check for it.
                    szRegPath = "Error";
                    break;
            }

            return szRegPath;

        }



        #endregion

        #region Util_Exception In Client
        /// <summary>
        /// Formats an exception as a block framed by dash lines, holding source, message, stack
        /// trace and help link, with placeholder text for empty parts. It then recurses into
        /// InnerException, so a three-level chain produces three framed blocks, outermost first. A
        /// null exception returns null.
        /// </summary>
        public string GetInfoFromException(Exception ex)
        {
            String strInfo = null;

            if (ex != null)
            {
                string szDashLine = "______________________________________________________________________________________________________________________________ \n";
                string szSource = string.Format("\t Source: {0} \n", string.IsNullOrEmpty(ex.Source) ? "No Source" : ex.Source);
                string szMessage = string.Format("\t Message: {0} \n", string.IsNullOrEmpty(ex.Message) ? "No Message" : ex.Message);
                // Replacing each newline with newline plus two tabs keeps every stack-frame line
                // indented under its heading.
                string szStackTrace = string.Format("\t StackTrace: \n\t\t{0} \n", string.IsNullOrEmpty(ex.StackTrace) ? "No StackTrace" : ex.StackTrace.Replace("\n", "\n\t\t"));
                string szHelpLink = string.Format("\t Help Link: {0} \n", string.IsNullOrEmpty(ex.HelpLink) ? "No Help Link" : ex.HelpLink);

                strInfo = string.Format("{0}{1}{2}", szDashLine, szSource, szMessage);

                strInfo = string.Format("{0}{1}{2}", strInfo, szStackTrace, szHelpLink);

                string szInfoFromData = GetInfoFromData(ex);
                if (!string.IsNullOrEmpty(szInfoFromData))
                {
                    strInfo += szInfoFromData;
                }

                string szInfoFromSite = GetInfoFromTagerSite(ex);
                if (!string.IsNullOrEmpty(szInfoFromSite))
                {
                    strInfo += szInfoFromSite;
                }

                strInfo += szDashLine;

                if (ex.InnerException != null)
                {
                    String strInnderEx = GetInfoFromException(ex.InnerException);
                    if (!string.IsNullOrEmpty(strInnderEx))
                    {
                        strInfo += strInnderEx;
                    }
                }

            }


            return strInfo;
        }

        public string GetInfoFromTagerSite(Exception ex)
        {
            return null;
        }

        public string GetInfoFromData(Exception ex)
        {
            return null;
        }

        /// <summary>
        /// Always throws, and never returns. Callers reach it from inside a catch block, so it
        /// replaces the caught exception while keeping it as the inner exception when one is given.
        /// </summary>
        private void ThrowUtilException(string info, Exception innerEx)
        {
            string strMessage = string.Format(" *** Util Exception *** \n\t\t Detail Information: {0} \n ", info);

            Exception exTemp = null;
            if (innerEx != null)
            {
                exTemp = new UtilException(strMessage, innerEx);
            }
            else
            {
                exTemp = new UtilException(strMessage);
            }
            // Source is overwritten after construction, so the thrown exception reports "Util.cs"
            // as its source.
            exTemp.Source = "Util.cs";

            throw exTemp;
        }
        #endregion

    }
    #endregion
}
