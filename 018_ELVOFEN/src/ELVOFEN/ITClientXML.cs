using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Data;
using System.IO;
using System.Xml.XPath;
using ITC_RegistryAccess;
using Util;

namespace ELVOFEN
{
    public class ITClientXML
    {
        #region Data Members

        // Client Constants
        public const string TALDAREN_IT_CLIENT = "taldaren_itclient";
        public const string CLIENT_ID = "taldaren_itclient_id";
        public const string CLIENT_LID = "taldaren_itclient_lid";
        public const string CDATA = "cdata";
        public const string SDATA = "sdata";
        public const string PULL_TIME = "pull_time";

        // Client Info constants
        public const string ITCLIENT_INFO = "itclient_info";
        public const string ITCLIENT_INFO_LID = "itclient_info_lid";
        public const string ITCLIENT_INFO_ID = "itclient_info_id";
        public const string ITCLIENT_INFO_NAME = "itclient_info_name";
        public const string ITCLIENT_INFO_COMP = "itclient_info_comp";
        public const string ITCLIENT_INFO_COMP_MAKE = "itclient_info_comp_make";
        public const string ITCLIENT_INFO_COMP_MODEL = "itclient_info_comp_model";
        public const string ITCLIENT_INFO_USER = "itclient_info_user";
        public const string ITCLIENT_INFO_OS = "itclient_info_os";
        public const string ITCLIENT_INFO_PROCESSORS = "itclient_info_processors";
        public const string ITCLIENT_INFO_RAM = "itclient_info_ram";
        public const string ITCLIENT_INFO_IP = "itclient_info_ip";
        public const string ITCLIENT_INFO_LANGID = "itclient_info_langid";
        public const string ITCLIENT_INFO_USE_DEFAULT_CONFIG = "itclient_info_use_default_config";
        public const string ITCLIENT_INFO_CONFIG_ID = "itclient_info_config_id";

        // Agent Info constants
        public const string ITCLIENT_AGENT = "itclient_agent";
        public const string ITCLIENT_AGENT_LID = "itclient_agent_lid";
        public const string ITCLIENT_AGENT_ID = "itclient_agent_id";
        public const string ITCLIENT_AGENT_NAME = "itclient_agent_name";
        public const string ITCLIENT_AGENT_USE_DEFAULT = "itclient_agent_use_default";
        public const string ITCLIENT_AGENT_CONFIG_ID = "itclient_agent_config_id";

        private Util.CUtil m_Util = new Util.CUtil();
        public const string NS3 = "http://taldarenITClientSchema";
        private const string SCHEMA_FILENAME = "itclient_schema.xsd";
        public ITClient m_ITClientObj;
        public const string DATETIME_FORMAT = "yyyy-MM-dd hh:mm:ss tt";
        public XmlDocument m_doc;
        public XPathNavigator m_nav;
        private string m_schemaFileName;
        private String m_LogFileName = null;
        private EventLog m_eventLog = null;

        #endregion

        #region Constructors/Destructors

        // Constructors:

        //  public - ITClientXML
        //  Default Constructor        
        public ITClientXML()
        {
            CITCRegistryAccess reg = new CITCRegistryAccess();
            String pathAppDir = reg.GetAppInstallFolder();

            // Check here if string is valid.
            if (pathAppDir != null && pathAppDir.Length != 0)
            {
                // append "/" to the end of path.
                this.m_schemaFileName = pathAppDir + "\\";

                // append the schema filename.
                this.m_schemaFileName += SCHEMA_FILENAME;
            }
        }

        //  public - ITClientXML
        //  Overloaded Constructor        
        public ITClientXML(string logFileName, EventLog eventLog)
        {
            this.m_LogFileName = logFileName;
            this.m_eventLog = eventLog;

            this.m_Util = new Util.CUtil(logFileName, eventLog);

            CITCRegistryAccess reg = new CITCRegistryAccess(logFileName, eventLog);
            String pathAppDir = reg.GetAppInstallFolder();

            // Check here if string is valid.
            if (pathAppDir != null && pathAppDir.Length != 0)
            {
                // append "/" to the end of path.
                this.m_schemaFileName = pathAppDir + "\\";

                // append the schema filename.
                this.m_schemaFileName += SCHEMA_FILENAME;
            }
        }

        #endregion

        #region External APIs

        //--------------------------------
        // XML File/Object utilities
        //--------------------------------

        //  public - CreateNewClient
        //  This routine is to be called when a complete new client xml is to be created.
        //  Which means TALDAREN has NO knowledge of the client.
        public bool CreateNewClient(ITClient clientObj)
        {
            bool ret = true;            

            // Save client object.
            this.m_ITClientObj = clientObj;

            // create new client xml from scratch.
            if (!this.CreateFile(clientObj.m_sLogFileName, clientObj))
                ret = false;
            // created sucessfully, create the xml nav object.
            else
            {
                this.CreateNavObj(clientObj.m_sLogFileName);
            }

            return ret;
        }

        //  public - CreateClient
        //  This routine is to be called when an existing client xml is to be read (e.g. Change xml)
        //  Which means TALDAREN has PARTIAL knowledge of the client.
        //  Returns true if xml contains client element
        public bool CreateClient(string sFileName)
        {
            bool ret = true;

            // create client xml from existing file.
            if (!this.CreateNavObj(sFileName))
                ret = false;
            // created sucessfully, read the client object from xml.
            else
            {
                this.m_ITClientObj = new ITClient();
                ret = this.GetITClientData(this.m_ITClientObj);
            }

            return ret;
        }

        //  private - CreateNavObj
        //  this routine creates the navigator object from the file.
        private bool CreateNavObj(string sFileName)
        {
            try
            {
                // create XML document
                this.m_doc = new XmlDocument();
                this.m_doc.PreserveWhitespace = false;
                this.m_doc.Load(sFileName);

                // create navigator from document.
                this.m_nav = this.m_doc.CreateNavigator();

                if (this.m_nav.CanEdit)
                    /***
                     *  Remove the xml hash here.
                     *  WHY?  this call should not be called when .xml is going to be read
                     *  and interpreted (e.g. ChangeClientLocalID)
                     *  Remove the hash from xml to avoid decoding error when 
                     *  deciphering cdata for the decoding purposes - the cdata 
                     *  element is the hash node               
                    */
                    this.RemoveClientHash(this.m_doc);
            }
            catch (System.Exception e)
            {
                this.m_Util.LogMessages("Exception in ITClientXML.CreateNavObj(). Error message is :" + e.Message,
                    EventLogEntryType.Error);
                return false;
            }

            return true;
        }


        //  public - ChangeClientLocalID
        //  Change xml locaID. Used when received new localID after .xml
        //  has been created.
        public bool ChangeClientLocalID(string sFileName, string newLocalID)
        {
            bool ret = false;

            try
            {
                // For Client xml only !!
                if (!this.CreateClient(sFileName))
                    return false;

                XPathNavigator nav = null;

                if (this.LocateClientNode(out nav))
                {
                    // Retrieve client_lid
                    XPathNodeIterator it = nav.SelectChildren(ITClientXML.CLIENT_LID, ITClientXML.NS3);

                    if (it.Count != 0 && it.MoveNext())
                    {
                        XPathNavigator itNav = it.Current;

                        // change id
                        itNav.InnerXml = newLocalID;
                        ret = true;
                    }
                }
                else
                {
                    ret = false;
                }
            }
            catch (System.Exception e)
            {
                this.m_Util.LogMessages("Exception in ITClientXML.ChangeClientLocalID(). Error message is:" + e.Message,
                    EventLogEntryType.Information);
            }

            return ret;
        }

        // GetITClientData
        // Retrieves ITClient data from the xml file
        public bool GetITClientData(ITClient ITClientObj)
        {
            bool ret = true;

            // Move to the client element.
            if (!this.m_nav.MoveToFollowing(ITClientXML.TALDAREN_IT_CLIENT, ITClientXML.NS3))
            {
                ret = false;
            }
            else
            {

                if (this.m_nav.HasAttributes)
                {
                    this.m_nav.MoveToFirstAttribute();

                    do
                    {
                        if (this.m_nav.Name.CompareTo(ITClientXML.CLIENT_ID) == 0)
                        {
                            // Checking in. pick up ClientID.
                            ITClientObj.m_Base.databaseID = this.m_nav.InnerXml;
                            break;
                        }

                    } while (this.m_nav.MoveToNextAttribute());
                }

                // move back to parent node (taldaren_itclient);
                if (!this.m_nav.MoveToParent())
                {
                    ret = false;
                }
                else
                {
                    XPathNodeIterator it = this.m_nav.SelectChildren(XPathNodeType.All);

                    while (it.MoveNext())
                    {
                        switch (it.Current.Name)
                        {
                            case ITClientXML.CLIENT_LID:
                                ITClientObj.m_Base.LocalID = it.Current.InnerXml;
                                break;

                            case ITClientXML.CDATA:
                                ITClientObj.m_Base.CData = it.Current.InnerXml;
                                break;

                            case ITClientXML.SDATA:
                                ITClientObj.m_Base.SData = it.Current.InnerXml;
                                break;

                            case ITClientXML.PULL_TIME:
                                ITClientObj.m_Base.PullTime = it.Current.InnerXml;
                                break;
                        }
                    }


                }
            }

            return ret;
        }

        /**
         * Data Manipulation APIs
         * 
         *         AddNewITClientInfoData
         *         UpdateITClientInfoData
         * 
         *         AddNewITAgentInfoData
         *         UpdateITClientAgentData
         * 
         *         DeleteEntry
         *         DeleteSimpleChildElements
         * 
         *         InsertServerHash
         *         RemoveServerHash
         *         
         *         ApplySchemaToFile
         */

        //  public - AddNewITClientInfoData
        //  Add a new itclient_info element to client xml
        public bool AddNewITClientInfoData(ITClientInfo clientInfoData)
        {
            bool ret = false;

            if (string.IsNullOrEmpty(clientInfoData.LocalID)
                || clientInfoData.LocalID.Trim().Length == 0)
            {
                return false;
            }

            XmlElement createrClientElement = null;
            XmlNode clNode = null;

            // create new element
            if (this.CreateITClientInfoElement(clientInfoData, out createrClientElement))
            {
                if (createrClientElement != null)
                {
                    // retrieve client node

                    // append new client data element as last child to client node
                    if (this.GetClientNode(out clNode))
                    {
                        clNode.AppendChild(createrClientElement);
                        ret = true;
                    }
                }

            }


            return ret;
        }

        //  UpdateITClientInfoData
        //  Used when itcuaserv is updating client xml 
        //  with data from agent.
        public bool UpdateITClientInfoData(ITClientInfo dataObj)
        {
            bool ret = true;

            // Data Elements Parent Type & IDs
            UpdateUniqueComplexElementData updateData;
            updateData = new UpdateUniqueComplexElementData();

            updateData.ParentType = ITClientXML.ITCLIENT_INFO;

            // Filtering not enough data !!
            if (!string.IsNullOrEmpty(dataObj.LocalID)
                && dataObj.LocalID.Trim().Length != 0)
            {
                updateData.ParentLCID = dataObj.LocalID.Trim();
            }

            if (!String.IsNullOrEmpty(dataObj.databaseID)
                && dataObj.databaseID.Trim().Length != 0)
            {
                updateData.ParentDBID = dataObj.databaseID.Trim();
            }

            // name
            if (!string.IsNullOrEmpty(dataObj.name)
                && dataObj.name.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_NAME;
                updateData.NewValue = dataObj.name.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // comp
            if (!string.IsNullOrEmpty(dataObj.comp)
                && dataObj.comp.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_COMP;
                updateData.NewValue = dataObj.comp.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // comp make
            if (!string.IsNullOrEmpty(dataObj.compMake)
                && dataObj.compMake.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_COMP_MAKE;
                updateData.NewValue = dataObj.compMake.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // comp model
            if (!string.IsNullOrEmpty(dataObj.compModel)
                && dataObj.compModel.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_COMP_MODEL;
                updateData.NewValue = dataObj.compModel.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // user
            if (!string.IsNullOrEmpty(dataObj.user)
                && dataObj.user.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_USER;
                updateData.NewValue = dataObj.user.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // os
            if (!string.IsNullOrEmpty(dataObj.OS)
                && dataObj.OS.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_OS;
                updateData.NewValue = dataObj.OS.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // processors
            if (!string.IsNullOrEmpty(dataObj.processors)
                && dataObj.processors.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_PROCESSORS;
                updateData.NewValue = dataObj.processors.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // ram
            if (!string.IsNullOrEmpty(dataObj.RAM)
                && dataObj.RAM.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_RAM;
                updateData.NewValue = dataObj.RAM.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // ip
            if (!string.IsNullOrEmpty(dataObj.IP)
                && dataObj.IP.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_IP;
                updateData.NewValue = dataObj.IP.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // langId
            if (!string.IsNullOrEmpty(dataObj.langID)
                && dataObj.langID.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_LANGID;
                updateData.NewValue = dataObj.langID.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // useDefaultConfig
            if (!string.IsNullOrEmpty(dataObj.useDefaultConfig)
                && dataObj.useDefaultConfig.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_USE_DEFAULT_CONFIG;
                updateData.NewValue = dataObj.useDefaultConfig.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // configId
            if (!string.IsNullOrEmpty(dataObj.configID)
                && dataObj.configID.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_INFO_CONFIG_ID;
                updateData.NewValue = dataObj.configID.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }


            return ret;
        }

        //  AddNewITClientAgentData :
        //  Add a new itclient_agent element to client xml
        public bool AddNewITClientAgentData(ITClientAgent clientAgentData)
        {
            bool ret = false;

            if (string.IsNullOrEmpty(clientAgentData.LocalID)
                || clientAgentData.LocalID.Trim().Length == 0)
            {
                return false;
            }

            // Create new agent element
            XmlElement createdAgentElement = null;
            XmlNode clNode = null;

            if (this.CreateITClientAgentElement(clientAgentData, out createdAgentElement))
            {
                if (createdAgentElement != null)
                {
                    // retrieve client node

                    // append new agent data element as last child to client node
                    if (this.GetClientNode(out clNode))
                    {
                        clNode.AppendChild(createdAgentElement);
                        ret = true;
                    }
                }
            }


            return ret;
        }

        //  public - UpdateITClientAgentData
        //  used when itcuaserv is updating client xml 
        //  with data from agent.
        public bool UpdateITClientAgentData(ITClientAgent dataObj)
        {
            bool ret = true;

            // Data Elements Parent Type & IDs
            UpdateUniqueComplexElementData updateData;
            updateData = new UpdateUniqueComplexElementData();

            updateData.ParentType = ITClientXML.ITCLIENT_AGENT;

            if (!string.IsNullOrEmpty(dataObj.LocalID)
                && dataObj.LocalID.Trim().Length != 0)
            {
                updateData.ParentLCID = dataObj.LocalID.Trim();
            }

            if (!String.IsNullOrEmpty(dataObj.databaseID)
                && dataObj.databaseID.Trim().Length != 0)
            {
                updateData.ParentDBID = dataObj.databaseID.Trim();
            }

            // name
            if (!string.IsNullOrEmpty(dataObj.name)
                && dataObj.name.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_AGENT_NAME;
                updateData.NewValue = dataObj.name.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // useDefaultConfig
            if (!string.IsNullOrEmpty(dataObj.useDefaultConfig)
                && dataObj.useDefaultConfig.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_AGENT_USE_DEFAULT;
                updateData.NewValue = dataObj.useDefaultConfig.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            // configId
            if (!string.IsNullOrEmpty(dataObj.configID)
                && dataObj.configID.Trim().Length != 0)
            {
                updateData.ElementName = ITClientXML.ITCLIENT_AGENT_CONFIG_ID;
                updateData.NewValue = dataObj.configID.Trim();
                ret = this.ChangeOrAppendITClientData(updateData);
            }

            return ret;
        }

        //  public - DeleteEntry
        //  Delete an entry from flat XML file.
        //  Either local_id or db_id are to be specify to aim the element to remove
        public bool DeleteEntry(EntryInfo entryInfo)
        {
            bool ret = false;
            XPathNavigator entryNoteToDelete = null;

            if (this.LocateComplexNode(entryInfo.entryName, entryInfo.localID, out entryNoteToDelete))
            {
                if (entryNoteToDelete != null)
                {
                    // Delete that node
                    entryNoteToDelete.DeleteSelf();
                    ret = true;
                }

            }

            return ret;
        }

        //  public - DeleteSimpleChildElements
        //  Deletes all simple child elements
        public bool DeleteSimpleChildElements(EntryInfo entryInfo)
        {
            bool ret = false;
            XPathNavigator entryNoteToDelete = null;

            if (this.LocateComplexNode(entryInfo.entryName, entryInfo.localID, out entryNoteToDelete))
            {
                if (entryNoteToDelete != null)
                {
                    // Delete its simple child element(s)

                    //  Get all child nodes: 
                    XPathNodeIterator itAllCh =
                        entryNoteToDelete.SelectChildren(XPathNodeType.All);

                    // loop through children
                    while (itAllCh.MoveNext())
                    {
                        XPathNavigator child = itAllCh.Current;

                        if (child.Name.CompareTo(ITClientXML.CLIENT_LID) != 0
                            && child.Name.CompareTo(ITClientXML.ITCLIENT_INFO_LID) != 0
                            && child.Name.CompareTo(ITClientXML.ITCLIENT_AGENT_LID) != 0)
                        {
                            // Check if it is a simple node, because COMPLEX nodes have the 
                            // same name of this kind e.g. taldaren_itclient_info (db type column)
                            // and taldaren_itclient_info_lid (n:1 relation with taldaren_itclient_info) 
                            if (!this.IsComplexNode(child))
                            { 
                                //  Delete this child:
                                child.DeleteSelf();

                                // Need to refresh the iteration object.
                                itAllCh = entryNoteToDelete.SelectChildren(XPathNodeType.All);
                            }
                         }
                    }

                    ret = true;

                }

            }

            return ret;
        }

        //  public - InsertServerHash
        //  uses sHash param to pass the decipher code for the server
        public bool InsertServerHash(string sHash)
        {

            if (sHash != null && sHash.Length != 0)
            {

                // remove all prev sdata elements - To avoid null element.
                while (this.RemoveServerHash())
                {
                }

                XmlElement element = this.m_doc.CreateElement(ITClientXML.SDATA, ITClientXML.NS3);
                element.InnerText = sHash;

                // append element as child of root
                this.m_doc.DocumentElement.AppendChild(element);
            }

            return true;
        }

        //  RemoveServerHash
        //  removes sdata, used when operation is complete and have 
        //  received the encoded data of the server hash.
        public bool RemoveServerHash()
        {
            bool ret = false;
            XmlNodeList list = this.m_doc.GetElementsByTagName(ITClientXML.SDATA);

            IEnumerator iNode = list.GetEnumerator();

            while (iNode.MoveNext())
            {
                XmlNode node = (XmlNode)iNode.Current;
                this.m_doc.DocumentElement.RemoveChild(node);
                ret = true;
                break;
            }


            return ret;
        }

        //  This overloaded routine is used to store updated c.xml, 
        //  for agents before applying schema
        public bool SaveToFileWithoutInsertHash(string sFileName)
        {
            bool ret = this.m_doc.PreserveWhitespace;

            this.m_doc.PreserveWhitespace = true;
            this.m_doc.Save(sFileName);
            
            this.m_doc.PreserveWhitespace = ret;

            return true;
        }

        #endregion

        #region Internal APIs

        /**
         * Client's Data Manipulation Routines
         * 
         *         CreateITClientInfoElement
         *         CreateITClientAgentElement
         * 
         *         AppendITClientChildElement
         *         ChangeOrAppendITClientData
         */


        //  CreateITClientInfoElement
        //  creates a new clientinfo element (using data param) and append it to the client element.
        private bool CreateITClientInfoElement(ITClientInfo data, out XmlElement infoElement)
        {
            bool ret = true;
            infoElement = null;

            // Check for local id.
            if (string.IsNullOrEmpty(data.LocalID) || data.LocalID.Trim().Length == 0)
            {
                ret = false;
                return ret;
            }


            // Create client info element
            infoElement = this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO, ITClientXML.NS3);

            // id
            if (!string.IsNullOrEmpty(data.databaseID)
                && data.databaseID.Trim().Length != 0)
            {
                infoElement.SetAttribute(ITClientXML.ITCLIENT_INFO_ID, data.databaseID.Trim());
            }

            // local id            
            if (!string.IsNullOrEmpty(data.LocalID)
                && data.LocalID.Trim().Length != 0)
            {
                XmlElement localChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_LID, ITClientXML.NS3);
                localChildElement.InnerText = data.LocalID.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(localChildElement);
            }

            // name
            if (!string.IsNullOrEmpty(data.name)
                && data.name.Trim().Length != 0)
            {
                XmlElement nameChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_NAME, ITClientXML.NS3);
                nameChildElement.InnerText = data.name.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(nameChildElement);
            }

            // comp
            if (!string.IsNullOrEmpty(data.comp)
                && data.comp.Trim().Length != 0)
            {
                XmlElement compChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_COMP, ITClientXML.NS3);
                compChildElement.InnerText = data.comp.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(compChildElement);
            }

            // comp make
            if (!string.IsNullOrEmpty(data.compMake)
                && data.compMake.Trim().Length != 0)
            {
                XmlElement compMakeChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_COMP_MAKE, ITClientXML.NS3);
                compMakeChildElement.InnerText = data.compMake.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(compMakeChildElement);
            }

            // comp model
            if (!string.IsNullOrEmpty(data.compModel)
                && data.compModel.Trim().Length != 0)
            {
                XmlElement compModelChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_COMP_MODEL, ITClientXML.NS3);
                compModelChildElement.InnerText = data.compModel.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(compModelChildElement);
            }

            // user
            if (!string.IsNullOrEmpty(data.user)
                && data.user.Trim().Length != 0)
            {
                XmlElement userChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_USER, ITClientXML.NS3);
                userChildElement.InnerText = data.user.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(userChildElement);
            }

            // os
            if (!string.IsNullOrEmpty(data.OS)
                && data.OS.Trim().Length != 0)
            {
                XmlElement osChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_OS, ITClientXML.NS3);
                osChildElement.InnerText = data.OS.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(osChildElement);
            }

            // processors
            if (!string.IsNullOrEmpty(data.processors)
                && data.processors.Trim().Length != 0)
            {
                XmlElement procChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_PROCESSORS, ITClientXML.NS3);
                procChildElement.InnerText = data.processors.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(procChildElement);
            }

            // ram
            if (!string.IsNullOrEmpty(data.RAM)
                && data.RAM.Trim().Length != 0)
            {
                XmlElement ramChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_RAM, ITClientXML.NS3);
                ramChildElement.InnerText = data.RAM.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(ramChildElement);
            }

            // ip
            if (!string.IsNullOrEmpty(data.IP)
                && data.IP.Trim().Length != 0)
            {
                XmlElement ipChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_IP, ITClientXML.NS3);
                ipChildElement.InnerText = data.IP.Trim();

                // append localChildElement element as child of infoElement
                infoElement.AppendChild(ipChildElement);
            }

            // langId
            if (!string.IsNullOrEmpty(data.langID)
                && data.langID.Trim().Length != 0)
            {
                XmlElement langChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_LANGID, ITClientXML.NS3);
                langChildElement.InnerText = data.langID.Trim();

                // append langChildElement element as child of infoElement
                infoElement.AppendChild(langChildElement);
            }

            // useDefaultConfig
            if (!string.IsNullOrEmpty(data.useDefaultConfig)
                && data.useDefaultConfig.Trim().Length != 0)
            {
                XmlElement udcChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_USE_DEFAULT_CONFIG, ITClientXML.NS3);
                udcChildElement.InnerText = data.useDefaultConfig.Trim();

                // append udcChildElement element as child of infoElement
                infoElement.AppendChild(udcChildElement);
            }

            // configId
            if (!string.IsNullOrEmpty(data.configID)
                && data.configID.Trim().Length != 0)
            {
                XmlElement ccIdChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_INFO_CONFIG_ID, ITClientXML.NS3);
                ccIdChildElement.InnerText = data.configID.Trim();

                // append ccIdChildElement element as child of infoElement
                infoElement.AppendChild(ccIdChildElement);
            }


            return ret;
        }

        //  CreateITClientAgentElement
        //  creates a new agent element (using data param) and append it to the client element.
        private bool CreateITClientAgentElement(ITClientAgent agentData, out XmlElement agentElement)
        {
            bool ret = true;

            agentElement = null;

            // Check for local id.
            if (string.IsNullOrEmpty(agentData.LocalID) || agentData.LocalID.Trim().Length == 0)
            {
                ret = false;
                return ret;
            }

            // Create client agent element
            agentElement = this.m_doc.CreateElement(ITClientXML.ITCLIENT_AGENT, ITClientXML.NS3);

            // id
            if (!string.IsNullOrEmpty(agentData.databaseID)
                && agentData.databaseID.Trim().Length != 0)
            {
                agentElement.SetAttribute(ITClientXML.ITCLIENT_AGENT_ID, agentData.databaseID.Trim());
            }

            // local id            
            if (!string.IsNullOrEmpty(agentData.LocalID)
                && agentData.LocalID.Trim().Length != 0)
            {
                XmlElement localChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_AGENT_LID, ITClientXML.NS3);
                localChildElement.InnerText = agentData.LocalID.Trim();

                // append localChildElement element as child of agentElement
                agentElement.AppendChild(localChildElement);
            }

            // name
            if (!string.IsNullOrEmpty(agentData.name)
                && agentData.name.Trim().Length != 0)
            {
                XmlElement nameChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_AGENT_NAME, ITClientXML.NS3);
                nameChildElement.InnerText = agentData.name.Trim();

                // append localChildElement element as child of agentElement
                agentElement.AppendChild(nameChildElement);
            }

            // useDefaultConfig
            if (!string.IsNullOrEmpty(agentData.useDefaultConfig)
                && agentData.useDefaultConfig.Trim().Length != 0)
            {
                XmlElement udcChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_AGENT_USE_DEFAULT, ITClientXML.NS3);
                udcChildElement.InnerText = agentData.useDefaultConfig.Trim();

                // append udcChildElement element as child of agentElement
                agentElement.AppendChild(udcChildElement);
            }

            // configId
            if (!string.IsNullOrEmpty(agentData.configID)
                && agentData.configID.Trim().Length != 0)
            {
                XmlElement ccIdChildElement =
                    this.m_doc.CreateElement(ITClientXML.ITCLIENT_AGENT_CONFIG_ID, ITClientXML.NS3);
                ccIdChildElement.InnerText = agentData.configID.Trim();

                // append ccIdChildElement element as child of agentElement
                agentElement.AppendChild(ccIdChildElement);
            }
            

            return ret;
        }

        // AppendITClientChildElement
        private bool AppendITClientChildElement(String nodeName, String dbID, String localID)
        {
            bool ret = false;
            XmlElement element = null;

            if (string.IsNullOrEmpty(nodeName)
                || nodeName.Trim().Length == 0)
            {
                ret = false;
                return ret;
            }

            switch (nodeName)
            {
                case ITClientXML.CDATA:                    
                    element = this.m_doc.CreateElement(ITClientXML.CDATA, ITClientXML.NS3);
                    element.InnerText = "";
                    break;

                case ITClientXML.SDATA:
                    element = this.m_doc.CreateElement(ITClientXML.SDATA, ITClientXML.NS3);
                    element.InnerText = "";
                    break;


                case ITClientXML.ITCLIENT_INFO:
                    ITClientInfo cData = new ITClientInfo();

                    cData.LocalID = localID != null ? localID.Trim() : null;
                    cData.databaseID = dbID != null ? dbID.Trim() : null;

                    if (!this.CreateITClientInfoElement(cData, out element))
                        return false;

                    break;


                case ITClientXML.ITCLIENT_AGENT:
                    ITClientAgent aData = new ITClientAgent();

                    aData.LocalID = localID != null ? localID.Trim() : null;
                    aData.databaseID = dbID != null ? dbID.Trim() : null;

                    if (!this.CreateITClientAgentElement(aData, out element))
                        return false;

                    break;

            }

            if (element != null)
            {
                // retrieve client node
                XmlNode clNode = null;

                // append localChildElement element as child to client node
                if (this.GetClientNode(out clNode))
                {
                    clNode.AppendChild(element);
                    ret = true;
                }
            }

            return ret;
        }


        //  ChangeOrAppendITClientData
        //  First locate parent and retrieve navigator pointer to it. 
        //  Search for its child with child with elementName. Change its 
        //  value or create a new one if does not exist by appending a new 
        //  element with the specified elementName and xmlData.
        private bool ChangeOrAppendITClientData(UpdateUniqueComplexElementData data)
        {
            // Assume element not found till otherwise.
            bool ret = false;
            // Assume element locator is invalid till otherwise.
            bool validLocator = false;

            // Parent Node Navigator object
            XPathNavigator parentNav = null;

            // Search for parent element
            validLocator = this.LocateUniqueComplexNode(data.ParentType, out parentNav);

            if (!validLocator)
            {
                // Attempt to insert element in the event one does not
                // currently exist.
                if (this.AppendITClientChildElement
                    (data.ParentType, data.ParentDBID, data.ParentLCID))
                {
                    validLocator =
                        this.LocateUniqueComplexNode(data.ParentType, out parentNav);
                }
            }


            // Parent Node found. Check if data to be changed is non null.
            if (validLocator)
            {

                // Use ElemntName for searching
                XPathNodeIterator it = parentNav.SelectDescendants(data.ElementName,
                    ITClientXML.NS3, false);

                if (it.Count == 0)
                {
                    // Element does not exist. Insert element and give value
                    parentNav.AppendChildElement(null,
                        data.ElementName, ITClientXML.NS3, data.NewValue);
                    ret = true;
                }
                else
                {

                    while (it.MoveNext())
                    {
                        parentNav = it.Current;

                        // Pick up data from ITCUASERV
                        if (parentNav.Name.CompareTo(data.ElementName) == 0)
                        {
                            parentNav.InnerXml = data.NewValue;
                            ret = true;
                            break;
                        }
                    }
                }

            }
            else
            {
                // Could not locate parent node. Can't proceed further in inserting 
                // data
                ret = false;
            }


            return ret;
        }


        /**
         * Internal APIs     
         * 
         *         LocateUniqueComplexNode
         *         LocateComplexNode
         *         LocateClientNode        
         * 
         *         GetClientNode
         *         GetLocalID        
         *         GetDataBaseID
         *         GetNameOfIDAttribute
         *         GetLocalIDName
         *         
         *         GetFirstEntryDeepFirst
         *         GetNextEntryDeepFirst
         *         GetFirstEntry
         *         GetNextEntry
         *         GetLeaveComplexNode
         *         
         *         IsEmptyFile
         *         IsComplexNode
         * 
         *         CreateFile
         *         CreateFileWithCData
         *         
         *         SaveToFile
         *         RemoveClientHash
         *         
         *         ApplySchemaToFile
         *         InsertClientHash
         *         GetHashFromFile
         *         
         */


        //  LocateUniqueComplexNode:
        //  Use the name of the complex node found to search in same doc for its child nav 
        //  object.
        private bool LocateUniqueComplexNode(String nodeName, out XPathNavigator nav)
        {
            bool ret = false;

            nav = this.m_doc.CreateNavigator();

            // Locate complex node
            if (nav.MoveToFollowing(nodeName,
                ITClientXML.NS3))
            {
                // Found Complex Node                    
                ret = true;
            }

            return ret;
        }

        //  Locate Complex Node by local_id
        private bool LocateComplexNode(String nodeName, String nodeID,
            out XPathNavigator OutNode)
        {
            bool ret = false;
            XPathNavigator nav = null;
            OutNode = null;

            if (!String.IsNullOrEmpty(nodeName)
                && nodeName.Trim().Length != 0
                && !String.IsNullOrEmpty(nodeID)
                && nodeID.Trim().Length != 0)
            {
                nav = m_doc.CreateNavigator();

                // Locate client node
                if (!nav.MoveToFollowing(ITClientXML.TALDAREN_IT_CLIENT, ITClientXML.NS3))
                {
                    ret = false;
                    nav = null;

                    // Can't find client node in this .xml ...
                }
                else
                {

                    // get it children that match nodeName
                    XPathNodeIterator it =
                        nav.SelectDescendants(nodeName, ITClientXML.NS3, true);

                    string lid = null;

                    //    loop
                    while (it.MoveNext())
                    {
                        nav = it.Current;

                        this.GetLocalID(nav, out lid);

                        if (lid != null && lid.CompareTo(nodeID) == 0)
                        {
                            OutNode = nav;
                            ret = true;
                            break;
                        }
                    }

                }

            }

            return ret;
        }


        //  LocateClientNode:
        //  Used to retrieve client node. Use the navigator obj.
        public bool LocateClientNode(out XPathNavigator nav)
        {
            bool ret = false;
            nav = this.m_doc.CreateNavigator();

            // Locate complex node
            if (nav.MoveToFollowing(ITClientXML.TALDAREN_IT_CLIENT,
                ITClientXML.NS3))
            {
                // Found Complex Node, Client Node:
                ret = true;
            }

            return ret;
        }

        //  GetClientNode:
        //  Used to retrieve client node. Use the XML document.
        private bool GetClientNode(out XmlNode clientNode)
        {
            bool ret = false;

            // initialise
            clientNode = null;

            // search xml doc
            XmlNodeList list =
                this.m_doc.GetElementsByTagName(ITClientXML.TALDAREN_IT_CLIENT);

            IEnumerator iNode = list.GetEnumerator();

            // Locate complex node, returns object with client node.
            while (iNode.MoveNext())
            {
                clientNode = (XmlNode)iNode.Current;
                ret = true;
                break;
            }


            return ret;
        }

        //  GetLocalID:
        //  Given a client node, retrieves local_id associated with it
        private bool GetLocalID(XPathNavigator dstNode, out string localID)
        {
            bool ret = false;
            localID = null;

            if (!String.IsNullOrEmpty(dstNode.Name)
                && dstNode.Name.Trim().Length != 0)
            {
                // Assume client node
                String localIDName = null;

                //determine the 'local id' name accoridngly to each node name:
                this.GetLocalIDName(dstNode.Name, out localIDName);

                // Get local_id of client
                XPathNodeIterator iterator =
                    dstNode.SelectChildren(localIDName,
                    ITClientXML.NS3);

                if (iterator.Count != 0 && iterator.MoveNext())
                {
                    XPathNavigator localIDNav = iterator.Current;

                    localID = localIDNav.InnerXml;
                    ret = true;
                }
            }

            return ret;
        }

        //  GetDataBaseID:
        //  Given a complex node, retrieves the database id asociated with it        
        private bool GetDataBaseID(XPathNavigator dstNode, out string databaseID)
        {
            bool ret = false;
            String idAttName = null;
            databaseID = null;

            // Check for attributes
            if (dstNode.HasAttributes &&
                this.GetNameOfIDAttribute(dstNode.Name, out idAttName))
            {
                dstNode.MoveToFirstAttribute();

                do
                {
                    if (dstNode.Name.CompareTo(idAttName) == 0)
                    {
                        // Found client id.
                        if (dstNode.InnerXml.Length != 0)
                        {
                            databaseID = dstNode.InnerXml;
                            ret = true;
                        }

                        break;
                    }
                } while (dstNode.MoveToNextAttribute());

                // Move back to node
                dstNode.MoveToParent();
            }

            return ret;
        }

        //  GetNameOfIDAttribute:
        //  Given a nodename, returns the name of the attribute that
        //  contains the database id of that node (on success)
        private bool GetNameOfIDAttribute(String nodeName, out string idAttName)
        {
            bool ret = true;

            idAttName = null;

            switch (nodeName)
            {
                case ITClientXML.TALDAREN_IT_CLIENT:
                    idAttName = ITClientXML.CLIENT_ID;
                    break;

                case ITClientXML.ITCLIENT_INFO:
                    idAttName = ITClientXML.ITCLIENT_INFO_ID;
                    break;

                case ITClientXML.ITCLIENT_AGENT:
                    idAttName = ITClientXML.ITCLIENT_AGENT_ID;
                    break;

                default:
                    ret = false;
                    break;
            }

            return ret;
        }

        //  GetLocalIDName:
        //  Given a nodename, returns the name of the element that
        //  contains the local id of that node (on success)
        private bool GetLocalIDName(String nodeName, out string localIDName)
        {
            bool ret = true;

            localIDName = null;

            switch (nodeName)
            {
                case ITClientXML.TALDAREN_IT_CLIENT:
                    localIDName = ITClientXML.CLIENT_LID;
                    break;

                case ITClientXML.ITCLIENT_INFO:
                    localIDName = ITClientXML.ITCLIENT_INFO_LID;
                    break;

                case ITClientXML.ITCLIENT_AGENT:
                    localIDName = ITClientXML.ITCLIENT_AGENT_LID;
                    break;

                default:
                    ret = false;
                    break;
            }

            return ret;
        }

        //  GetFirstEntryDeepFirst : 
        //  Returns the first entry of an .xml file retrieved with "deep first" approach
        public bool GetFirstEntryDeepFirst(out EntryInfo entryInfo)
        {
            bool ret = true;

            entryInfo = new EntryInfo();

            // Create document and in the root node
            this.m_nav = this.m_doc.CreateNavigator();

            // Position nav in the root node
            this.m_nav.MoveToRoot();

            // .xml page's root code starts from xml node element
            this.m_nav.MoveToFirstChild();

            // retrieve the leave complex node from this node
            this.GetLeaveComplexNode(this.m_nav);

            entryInfo.entryName = this.m_nav.Name;
            this.GetDataBaseID(this.m_nav, out entryInfo.databaseID);
            this.GetLocalID(this.m_nav, out entryInfo.localID);


            return ret;
        }

        //  GetNextEntryDeepFirst : 
        //  Returns the next entry of an .xml file retrieved with "deep first" approach
        public bool GetNextEntryDeepFirst(out EntryInfo entryInfo)
        {
            bool ret = false;

            entryInfo = new EntryInfo();

            // get all following nodes
            while (this.m_nav.MoveToNext())
            {
                // checking if complex
                if (this.IsComplexNode(this.m_nav))
                {
                    // get leave complex node
                    this.GetLeaveComplexNode(this.m_nav);
                    // Found a complex node in following branch, so
                    // enough to return it
                    entryInfo.entryName = this.m_nav.Name;
                    this.GetDataBaseID(this.m_nav, out entryInfo.databaseID);
                    this.GetLocalID(this.m_nav, out entryInfo.localID);
                    ret = true;
                    break;
                }
            }

            // If no next node found, move back to parent and return it
            if (!ret && this.m_nav.MoveToParent())
            {
                entryInfo.entryName = this.m_nav.Name;
                this.GetDataBaseID(this.m_nav, out entryInfo.databaseID);
                this.GetLocalID(this.m_nav, out entryInfo.localID);
                ret = true;
            }

            return ret;
        }

        public bool GetFirstEntry(out EntryInfo entryInfo)
        {
            bool ret = true;

            entryInfo = new EntryInfo();

            // Create document and in the root node
            this.m_nav = this.m_doc.CreateNavigator();

            // Position nav in the root node
            this.m_nav.MoveToRoot();

            // .xml page's root code starts from xml node element
            this.m_nav.MoveToFirstChild();


            entryInfo.entryName = this.m_nav.Name;
            this.GetDataBaseID(this.m_nav, out entryInfo.databaseID);
            this.GetLocalID(this.m_nav, out entryInfo.localID);


            return ret;
        }

        public bool GetNextEntry(out EntryInfo entryInfo)
        {
            bool ret = false;
            entryInfo = new EntryInfo();

            // get all following nodes
            while (this.m_nav.MoveToFollowing(XPathNodeType.Element))
            {
                // checking if complex
                if (this.IsComplexNode(this.m_nav))
                {
                    // Found a complex node in following branch, so
                    // enough to return it
                    entryInfo.entryName = this.m_nav.Name;
                    this.GetDataBaseID(this.m_nav, out entryInfo.databaseID);
                    this.GetLocalID(this.m_nav, out entryInfo.localID);
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        // public GetLeaveComplexNode
        //  Used to retrieve a leave/last complex node, when parsing in "deep first" 
        //  order.
        public void GetLeaveComplexNode(XPathNavigator nav)
        {
            // Try first child
            if (nav.MoveToChild(XPathNodeType.Element))
            {
                do
                {
                    if (this.IsComplexNode(nav))
                    {
                        // First child is a complex
                        this.GetLeaveComplexNode(nav);
                        return;
                    }
                } while (nav.MoveToNext());

                // If no complex node has been found
                // go up one level
                nav.MoveToParent();
            }
        }

        //  public - IsEmptyFile
        //  Checks if ITClient xml has at least one .xml node
        public bool IsEmptyFile(string fileName)
        {
            bool ret = true;            

            XPathNavigator nav = null;

            // create XML document
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = false;
            doc.Load(fileName);

            // create navigator from xml document
            nav = doc.CreateNavigator();

            // Position nav in the root node
            if (nav.MoveToFollowing(ITClientXML.TALDAREN_IT_CLIENT,
                ITClientXML.NS3))
            {

                // .xml page's root code starts from xml node element, move to children                
                XPathNodeIterator it = nav.SelectChildren(XPathNodeType.All);

                while(it.MoveNext())
                {
                    nav = it.Current;

                    if ((nav.Name.CompareTo(ITClientXML.CLIENT_LID) == 0)
                        || (nav.Name.CompareTo(ITClientXML.CDATA) == 0)
                        || (nav.Name.CompareTo(ITClientXML.SDATA) == 0)
                        )
                        continue;
                    else
                    {
                        ret = false;
                        break;
                    }
                    
                }
            }            

            return ret;
        }

        //  private - IsComplexNode
        //  Checks if node given as param is a complex .xml node
        private bool IsComplexNode(XPathNavigator node)
        {
            bool ret = false;

            switch(node.Name)
            {
                case ITClientXML.TALDAREN_IT_CLIENT:
                    ret = true;
                    break;

                case ITClientXML.ITCLIENT_INFO:
                    ret = true;
                    break;

                case ITClientXML.ITCLIENT_AGENT:
                    ret = true;
                    break;

                default:
                    ret = false;
                    break;

            }


            return ret;
        }

        //  CreateFile
        //  Creates a new client xml FROM SCRATCH, using Agent info
        public bool CreateFile(string sFileName, ITClient ITClientObj)
        {
            // create xml schema using xml docctype and write to file
            XmlTextWriter w =
                new XmlTextWriter(sFileName, System.Text.Encoding.UTF8);

            w.Formatting = Formatting.None;
            w.WriteStartDocument();

            // Create client element
            w.WriteStartElement(ITClientXML.TALDAREN_IT_CLIENT);

            // Add global schema attribute
            w.WriteAttributeString("xmlns", ITClientXML.NS3);
            w.WriteAttributeString("xsi", "type",
                "http://www.w3.org/2001/XMLSchema-instance", "taldarenItclientType");

            w.WriteAttributeString("xmlns", "tns",
                null, ITClientXML.NS3);
            w.WriteAttributeString("xmlns", "xsi",
                null, "http://www.w3.org/2001/XMLSchema-instance");

            // Add database id if defined
            if (!string.IsNullOrEmpty(ITClientObj.m_Base.databaseID)
                && ITClientObj.m_Base.databaseID.Trim().Length != 0)
            {
                w.WriteAttributeString(ITClientXML.CLIENT_ID,
                    ITClientObj.m_Base.databaseID.Trim());
            }

            // time stamp
            w.WriteAttributeString(ITClientXML.PULL_TIME,
                this.m_Util.GetTimeInNumberOfSeconds());

            // Local ID must exist!
            if (!string.IsNullOrEmpty(ITClientObj.m_Base.LocalID)
                && ITClientObj.m_Base.LocalID.Trim().Length != 0)
            {                
                w.WriteElementString(ITClientXML.CLIENT_LID,
                        ITClientObj.m_Base.LocalID.Trim());
            }
            else
            {
                w.Close();
                return false;
            }

            w.WriteEndElement();
            w.WriteEndDocument();
            w.Flush();
            w.Close();


            return true;
        }

        //  CreateFileWithCData        
        //  Creates a new live update xml, with hash in cdata element
        public bool CreateFileWithCData(string sFileName, ITClient ITClientObj)
        {
            bool ret = true;

            if (!this.CreateFile(sFileName, ITClientObj))
                return false;

            // Add authentication data:
            // Create XML document
            XmlDocument doc = new XmlDocument();
            doc.PreserveWhitespace = false;
            doc.Load(sFileName);
            
            this.SaveToFile(doc, sFileName);


            return ret;
        }

        //  public - SaveToFile
        //  Saves current data to file
        public bool SaveToFile(string sFileName)
        {
            bool ret = true;

            // Compute hash value and insert as CDATA in <taldaren_itclient>
            this.InsertClientHash();
                        
            // Dump data to file
            ret = this.m_doc.PreserveWhitespace;

            this.m_doc.PreserveWhitespace = true;
            this.m_doc.Save(sFileName);
            

            // Overwrite this file with the onew that the schema instantiates
            // URL does not contain localhost (relative) or does not exist
            this.ApplySchemaToFile(sFileName, sFileName, this.m_schemaFileName);
                        
            this.m_doc.PreserveWhitespace = ret;

            
            // Remove Hash /Important!!
            this.RemoveClientHash();
            
            return true;
        }

        //  private - SaveToFile        
        //  This overloaded routine is to be used when adding Client
        //  cdata as this Document have to abide schema. 
        //  This can not be done using SaveToFile(String sFileName) because it uses 
        //  this.m_doc.
        private bool SaveToFile(XmlDocument doc, string sFileName)
        {
            bool ret = true;

            // Compute hash value and insert as CDATA in <taldaren_itclient>
            this.InsertClientHash(doc);

            // Dump data to file
            ret = doc.PreserveWhitespace;

            doc.PreserveWhitespace = true;
            doc.Save(sFileName);
            

            // Overwrite this file with the onew that the schema instantiates
            // URL does not contain localhost (relative) or does not exist
            this.ApplySchemaToFile(sFileName, sFileName, this.m_schemaFileName);
                        
            doc.PreserveWhitespace = ret;

            // Remove Hash /Important!!
            this.RemoveClientHash(doc);
            
            return true;
        }


        //  private - RemoveClientHash        
        private bool RemoveClientHash()
        {
            bool ret = true;
            XmlNodeList list = this.m_doc.GetElementsByTagName(ITClientXML.CDATA);

            IEnumerator iNode = list.GetEnumerator();

            while (iNode.MoveNext())
            {
                XmlNode node = (XmlNode)iNode.Current;
                this.m_doc.DocumentElement.RemoveChild(node);
                break;
            }


            return ret;
        }

        //  private - RemoveClientHash        
        //  This overloaded routine is to be used when adding Client
        //  cdata as this Document have to abide schema.         
        private bool RemoveClientHash(XmlDocument doc)
        {
            bool ret = true;
            XmlNodeList list = doc.GetElementsByTagName(ITClientXML.CDATA);

            IEnumerator iNode = list.GetEnumerator();

            while (iNode.MoveNext())
            {
                XmlNode node = (XmlNode)iNode.Current;
                doc.DocumentElement.RemoveChild(node);
                break;
            }

            return ret;
        }

        // public routine 
        // This routine is used when the itc client is checking in out ITClient XML file.
        public void ApplySchemaToFile(string sFileName, string OutputFilename, string schemaFilename)
        {
            try
            {
                DataSet cds = new DataSet();

                FileStream fs = new FileStream(schemaFilename, System.IO.FileMode.Open,
                    System.IO.FileAccess.Read, System.IO.FileShare.Read);

                // Loads component Dataset.                
                cds.ReadXmlSchema(fs);

                fs.Close();



                FileStream fs4 = new FileStream(sFileName, System.IO.FileMode.Open,
                           System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);

                // Attempt to fill up dataset with Client data.
                try
                {
                    cds.ReadXml(fs4);
                }
                finally
                {
                    fs4.Close();
                }



                FileStream fs3 = new FileStream(OutputFilename, System.IO.FileMode.Create,
                    System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);


                // output dataset to stream.
                cds.WriteXml(fs3);
                fs3.Close();


                // Polish client xml
                string sClientXML = this.m_Util.ReadFile(OutputFilename);

                // Remove - <NewDataSet xmlns="http://taldarenITClientSchema">
                sClientXML = sClientXML.Replace(@"<NewDataSet xmlns=""http://taldarenITClientSchema"">",
                    "");

                // remove <NewDataSet>
                sClientXML = sClientXML.Replace(@"</NewDataSet>",
                    "");

                sClientXML = sClientXML.Replace("<taldaren_itclient ",
                    "<?xml version=\"1.0\" encoding=\"UTF-8\"?><taldaren_itclient xmlns=\"http://taldarenITClientSchema\" xsi:type=\"taldarenItclientType\" xmlns:tns=\"http://taldarenITClientSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ");

                sClientXML = this.m_Util.AdjustXMLForServer(sClientXML);


                // overwrite the file:
                this.m_Util.WriteFile(OutputFilename,
                    sClientXML, System.IO.FileMode.Create);
            }
            catch (System.Exception e)
            {
                this.m_Util.LogMessages("Exception in ITClientXML.ApplySchemaToFile(). Error message is:" + e.Message,
                    EventLogEntryType.Error);
            }

        }

        //  private - InsertClientHash
        //  Inserts a CDATA element with the hash value
        private bool InsertClientHash()
        {
            // Calculate Encoding of file
            string TempFilename =
                "ITCInsertClientHashTemp" + this.m_Util.GetUniqueLocalID() + ".xml";

            // Save current date first
            this.m_doc.PreserveWhitespace = true;
            this.m_doc.Save(TempFilename);

            string cHash = this.GetHashFromFile(TempFilename);

            // Delete temp file
            if (File.Exists(TempFilename))
                File.Delete(TempFilename);

            // check param
            if (cHash.Length != 0)
            {
                XmlElement element = this.m_doc.CreateElement(ITClientXML.CDATA, ITClientXML.NS3);
                element.InnerText = cHash;


                // append element as child of root
                this.m_doc.DocumentElement.AppendChild(element);
            }

            return true;
        }        

        //  private - InsertClientHash
        //  This overloaded routine is to be used when adding Client
        //  cdata as this Document have to abide schema. 
        private bool InsertClientHash(XmlDocument doc)
        {                    
            string TempFilename =
                "ITCInsertClientHashTemp2" + this.m_Util.GetUniqueLocalID() + ".xml";

            // Save current date first
            doc.PreserveWhitespace = true;
            doc.Save(TempFilename);

            string cHash = this.GetHashFromFile(TempFilename);

            // Delete temp file
            if (File.Exists(TempFilename))
                File.Delete(TempFilename);

            // check param
            if (cHash.Length != 0)
            {
                XmlElement element = doc.CreateElement(ITClientXML.CDATA, ITClientXML.NS3);
                element.InnerText = cHash;

                // append element as child of root
                doc.DocumentElement.AppendChild(element);
            }

            return true;
        }
                               
        /*
         * - Takes a filename with path, applies server's xml file output schema, to it
         * - opens this file containing the modified data
         */
        public string GetHashFromFile(string sFileName)
        {
            this.ApplySchemaToFile(sFileName, sFileName, this.m_schemaFileName);

            // Read the file using CUtils
            string dataToEncrypt = this.m_Util.ReadFile(sFileName);
            
            // Remove extra line breaks for server to be able to decode data obj hash correctly
            dataToEncrypt = this.m_Util.AdjustXMLForServer(dataToEncrypt);

            // Compute hash
            string hashValue = this.m_Util.EncodeString(dataToEncrypt);

            return hashValue;
        }

        #endregion

    }    // class
}
