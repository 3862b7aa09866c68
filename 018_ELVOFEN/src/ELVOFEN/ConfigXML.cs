/*
 * Loads, edits and writes a client configuration XML document. CreateConfigDom loads a file into
 * m_doc and m_nav and copies the root element's id attribute and its known child elements into a
 * new ClientConfig. ChangeClientLocalID and RemoveServerHash then change m_doc only in memory, and
 * SaveToFileWithoutInsertHash writes it back. CreateFile writes a new file from a ClientConfig.
 * CreateFileWithCData reloads that file, appends a cdata element holding an encoded form of the
 * schema-normalized file, saves it and normalizes the saved file again through the schema. The
 * constructor builds the schema path once from the install folder read from the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Data;
using System.IO;
using System.Diagnostics;

namespace ELVOFEN
{
    public class ConfigXML
    {
        /// <summary>
        /// Element and attribute names matched against each child's Name in GetConfigInfo and
        /// written by CreateFile.
        /// </summary>
        public const string IT_CLIENT_CONFIG = "itclient_config";
        public const string CLIENT_ID = "taldaren_itclient_id";
        public const string CLIENT_LID = "taldaren_itclient_lid";
        public const string IT_CLIENT_INFO_USE_DEFAULT_CONFIG = "itclient_info_use_default_config";
        public const string IT_CLIENT_INFO_CONFIG_ID = "itclient_info_config_lid";

        public const string IT_CLIENT_CONFIG_NAME = "itclient_config_name";
        public const string IT_CLIENT_CONFIG_UPDATED = "itclient_config_updated";
        public const string IT_CLIENT_CONFIG_CHECK_INT = "itclient_config_check_int";
        public const string IT_CLIENT_CONFIG_PULL_DEFAULT = "itclient_config_pull_default";
        public const string IT_CLIENT_CONFIG_PULL_MAX = "itclient_config_pull_max";
        public const string IT_CLIENT_CONFIG_PULL_BUMP = "itclient_config_pull_bump";
        /// <summary>
        /// cdata is appended by InsertClientHash and removed by RemoveClientHash, and sdata is
        /// removed by RemoveServerHash. GetConfigInfo reads both, but CreateFile writes neither.
        /// </summary>
        public const string CDATA = "cdata";
        public const string SDATA = "sdata";
        public const string IT_CLIENT_CONFIG_ID = "itclient_config_id";
        /// <summary>
        /// Root attribute that CreateFile fills with CUtil's current time in seconds; GetConfigInfo
        /// does not read it back.
        /// </summary>
        public const string PULL_TIME = "pull_time";

        /// <summary>
        /// Namespace of the root element, of the child lookups in ChangeClientLocalID and of the
        /// cdata element that InsertClientHash creates.
        /// </summary>
        public const string NS3 = "http://taldarenITClientConfigSchema";
        private Util.CUtil m_Util = new Util.CUtil();

        /// <summary>
        /// m_doc and m_nav are replaced by every CreateNavObj call. RemoveServerHash,
        /// SaveToFileWithoutInsertHash and LocateClientNode use m_doc, so CreateConfigDom must have
        /// succeeded first or m_doc is null.
        /// </summary>
        public ClientConfig m_configObj;
        public XmlDocument m_doc;
        public XPathNavigator m_nav;

        private const string SCHEMA_FILENAME = "itclient_config_schema.xsd";
        /// <summary>
        /// Install folder plus a backslash plus SCHEMA_FILENAME. It stays null when the registry
        /// returns null or an empty folder, and ApplySchemaToFile then fails inside its try and
        /// only logs.
        /// </summary>
        private string m_schemaFileName;

        private string m_LogFileName;
        private EventLog m_eventLog;

        /// <summary>
        /// Uses CUtil and the registry helper without a log file or event log.
        /// </summary>
        public ConfigXML()
        {
            ITC_RegistryAccess.CITCRegistryAccess objRegistry = new ITC_RegistryAccess.CITCRegistryAccess();
            string appInstallPath = objRegistry.GetAppInstallFolder();
            if (appInstallPath != null && appInstallPath.Length != 0)
            {
                m_schemaFileName = appInstallPath + "\\";
                m_schemaFileName += SCHEMA_FILENAME;
            }
        }

        /// <summary>
        /// Passes the log file name and event log on to CUtil and the registry helper, so their
        /// messages go to the same places.
        /// </summary>
        public ConfigXML(string logFileName, EventLog eventLog)
        {
            m_LogFileName = logFileName;
            m_eventLog = eventLog;

            m_Util = new Util.CUtil(logFileName, eventLog);

            ITC_RegistryAccess.CITCRegistryAccess objRegistry = new ITC_RegistryAccess.CITCRegistryAccess(logFileName, eventLog);
            string appInstallPath = objRegistry.GetAppInstallFolder();
            if (appInstallPath != null && appInstallPath.Length != 0)
            {
                m_schemaFileName = appInstallPath + "\\";
                m_schemaFileName += SCHEMA_FILENAME;
            }
        }

        /// <summary>
        /// Returns false if the file cannot be loaded or has no root element with that name and
        /// namespace. On success m_configObj is replaced by a new ClientConfig, so values from an
        /// earlier load are not kept.
        /// </summary>
        public bool CreateConfigDom(string sFileName)
        {
            bool lbRet = true;
            if (!CreateNavObj(sFileName))
            {
                lbRet = false;
            }
            else
            {
                m_configObj = new ClientConfig();
                lbRet = GetConfigInfo(m_configObj);
            }
            return lbRet;
        }

        /// <summary>
        /// With XmlResolver set to null, external resources referenced by the file are not fetched.
        /// With PreserveWhitespace set to false, insignificant whitespace is dropped. Any load
        /// exception is logged at Information level and gives false, and m_doc then holds the empty
        /// document created by this call.
        /// </summary>
        private bool CreateNavObj(string sFileName)
        {
            try
            {
                m_doc = new XmlDocument();
                m_doc.XmlResolver = null;
                m_doc.PreserveWhitespace = false;
                m_doc.Load(sFileName);
                m_nav = m_doc.CreateNavigator();

            }
            catch (Exception e)
            {
                m_Util.LogMessages("Exception in ConfigXML.CreateNavObj(). Error message is:" + e.Message, EventLogEntryType.Information);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reloads the file, then replaces the content of the first client local id child of the
        /// root. The change stays in m_doc and is not written to disk here. The result is false if
        /// the file fails to load or the child is missing.
        /// </summary>
        public bool ChangeClientLocalID(string sFileName, string newLocalID)
        {
            bool lbRet = false;

            try
            {
                if (!CreateConfigDom(sFileName))
                {
                    return false;
                }

                XPathNavigator nav = null;
                if (LocateClientNode(out nav))
                {
                    XPathNodeIterator itr2 = nav.SelectChildren(CLIENT_LID, NS3);
                    if (itr2.Count != 0)
                    {
                        if (itr2.MoveNext())
                        {
                            XPathNavigator temp = itr2.Current;
                            // InnerXml parses the new value as markup. "abc" becomes plain text,
                            // while a value such as "a&b" throws, is logged by the catch and
                            // leaves the result false.
                            temp.InnerXml = newLocalID;
                            lbRet = true;
                        }
                    }
                }
                else
                {
                    lbRet = false;
                }
            }
            catch (Exception e)
            {
                m_Util.LogMessages("Exception in ConfigXML.ChangeClientLocalID(). Error message is:" + e.Message, EventLogEntryType.Error);
            }

            return lbRet;
        }

        /// <summary>
        /// Searches forward from m_nav's current position, so it relies on CreateNavObj having just
        /// placed a new navigator at the document start.
        /// </summary>
        public bool GetConfigInfo(ClientConfig configObj)
        {
            bool lbRet = true;

            // change the current position to the node whose name equals the IT_CLIENT_NODE
            if (!m_nav.MoveToFollowing(IT_CLIENT_CONFIG, NS3))
            {
                lbRet = false;

            }
            else
            {
                // get attributes of itclient_node
                if (m_nav.HasAttributes)
                {
                    // Stops on the first attribute named itclient_config_id. If there is no such
                    // attribute, the loop ends on the last attribute, because a failed
                    // MoveToNextAttribute leaves the position unchanged; either way MoveToParent
                    // returns to the element.
                    m_nav.MoveToFirstAttribute();

                    do
                    {
                        if (m_nav.Name.CompareTo(IT_CLIENT_CONFIG_ID) == 0)
                        {
                            configObj.configDatabaseID = m_nav.InnerXml;
                            break;
                        }
                    } while (m_nav.MoveToNextAttribute());

                }   // end if m_nav.HasAttributes

                // change the current position back to the node whose name equals the IT_CLIENT_NODE
                if (!m_nav.MoveToParent())
                {
                    lbRet = false;
                }
                else
                {
                    // select children from taldaren_itclient node
                    XPathNodeIterator itr2 = m_nav.SelectChildren(System.Xml.XPath.XPathNodeType.All);
                    // Visits every child node, including text and comments. Names not listed are
                    // ignored, and when a name repeats the last one wins. InnerXml keeps escaping,
                    // so the text a&b is stored as "a&amp;b".
                    while (itr2.MoveNext())
                    {
                        switch (itr2.Current.Name)
                        {
                            case CLIENT_ID:
                                configObj.clientDatabaseID = itr2.Current.InnerXml;
                                break;

                            case CLIENT_LID:
                                configObj.clientLocalID = itr2.Current.InnerXml;
                                break;

                            case IT_CLIENT_INFO_USE_DEFAULT_CONFIG:
                                configObj.InfoUseDefaultConfig = itr2.Current.InnerXml;
                                break;

                            case IT_CLIENT_INFO_CONFIG_ID:
                                configObj.InfoConfigID = itr2.Current.InnerXml;
                                break;

                            case IT_CLIENT_CONFIG_NAME:
                                configObj.name = itr2.Current.InnerXml;
                                break;

                            case IT_CLIENT_CONFIG_UPDATED:
                                configObj.updated = itr2.Current.InnerXml;
                                break;

                            case IT_CLIENT_CONFIG_CHECK_INT:
                                configObj.checkInt = itr2.Current.InnerXml;
                                break;

                            case IT_CLIENT_CONFIG_PULL_DEFAULT:
                                configObj.pullDefault = itr2.Current.InnerXml;
                                break;

                            case IT_CLIENT_CONFIG_PULL_MAX:
                                configObj.pullMax = itr2.Current.InnerXml;
                                break;

                            case IT_CLIENT_CONFIG_PULL_BUMP:
                                configObj.pullBump = itr2.Current.InnerXml;
                                break;

                            case CDATA:
                                configObj.CData = itr2.Current.InnerXml;
                                break;

                            case SDATA:
                                configObj.SData = itr2.Current.InnerXml;
                                break;

                            default:
                                break;
                        }   // switch

                    }   // end while

                }
            }

            return lbRet;
        }

        /// <summary>
        /// GetElementsByTagName matches "sdata" by qualified name anywhere in the document. Only
        /// the first match is removed, and it must be a direct child of the root element, otherwise
        /// RemoveChild throws. The result is true only when something was removed.
        /// </summary>
        public bool RemoveServerHash()
        {
            bool lbRet = false;
            System.Xml.XmlNodeList nl = m_doc.GetElementsByTagName(SDATA);

            IEnumerator ienum = nl.GetEnumerator();
            while (ienum.MoveNext())
            {
                XmlNode node = (XmlNode)ienum.Current;

                m_doc.DocumentElement.RemoveChild(node);
                lbRet = true;
                break;
            }

            return lbRet;
        }

        public bool SaveToFileWithoutInsertHash(string sFileName)
        {
            // Save indents the output when PreserveWhitespace is false. Setting it to true for the
            // save keeps the layout as loaded, and the old setting is restored afterwards. Save
            // exceptions propagate, so true is the only value returned.
            bool isOld = m_doc.PreserveWhitespace;
            m_doc.PreserveWhitespace = true;

            m_doc.Save(sFileName);
            m_doc.PreserveWhitespace = isOld;

            return true;
        }

        /// <summary>
        /// Creates a new navigator at the document start, so the result does not depend on where
        /// GetConfigInfo left m_nav. It returns false when no root element with that name and
        /// namespace exists.
        /// </summary>
        public bool LocateClientNode(out XPathNavigator nav)
        {
            bool lbRet = false;

            // change the current position to the node whose name equals the IT_CLIENT_NODE
            nav = m_doc.CreateNavigator();
            if (nav.MoveToFollowing(IT_CLIENT_CONFIG, NS3))
            {
                lbRet = true;

            }   // end if

            return lbRet;
        }

        public bool CreateFile(string sFileName, ClientConfig configObj)
        {
            bool lbRet = false;

            // The writer creates the file at once. Formatting None puts the whole document on one
            // line.
            XmlTextWriter writer = new XmlTextWriter(sFileName, System.Text.Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.None; // saves one big, long string
            writer.WriteStartDocument();

            // write the starting node
            writer.WriteStartElement(IT_CLIENT_CONFIG);
            writer.WriteAttributeString("xmlns", NS3);
            // The root carries a default namespace, an xsi:type, and tns and xsi prefixes.
            // ApplySchemaToFile writes these same attributes back after its DataSet pass.
            writer.WriteAttributeString("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance", "itclientConfigType");
            writer.WriteAttributeString("xmlns", "tns", null, NS3);
            writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");

            // Attributes must be written before the first child element, which is why the config
            // id and pull_time come first. Every value is trimmed, and a field that is null, empty
            // or only whitespace is skipped.
            if (!string.IsNullOrEmpty(configObj.configDatabaseID) && configObj.configDatabaseID.Trim().Length != 0)
            {
                writer.WriteAttributeString(IT_CLIENT_CONFIG_ID, configObj.configDatabaseID.Trim());
            }//taldaren_itclient_config_id

            writer.WriteAttributeString(PULL_TIME, m_Util.GetTimeInNumberOfSeconds()); //PullTime

            if (!string.IsNullOrEmpty(configObj.clientDatabaseID) && configObj.clientDatabaseID.Trim().Length != 0)
            {
                writer.WriteElementString(CLIENT_ID, configObj.clientDatabaseID.Trim());//taldaren_itclient_id
            }

            // The client local id is the only required field. Without it the writer is closed and
            // false is returned, which leaves the already created file holding only the unfinished
            // start of the document.
            if (!string.IsNullOrEmpty(configObj.clientLocalID) && configObj.clientLocalID.Trim().Length != 0)
            {
                writer.WriteElementString(CLIENT_LID, configObj.clientLocalID.Trim());//taldaren_itclient_lid
            }
            else
            {
                writer.Close();
                lbRet = false;
                return lbRet;
            }

            if (!string.IsNullOrEmpty(configObj.InfoUseDefaultConfig) && configObj.InfoUseDefaultConfig.Trim().Length != 0)
            {
                writer.WriteElementString(IT_CLIENT_INFO_USE_DEFAULT_CONFIG, configObj.InfoUseDefaultConfig.Trim());//itclient_info_use_default_config
            }

            if (!string.IsNullOrEmpty(configObj.InfoConfigID) && configObj.InfoConfigID.Trim().Length != 0)
            {
                writer.WriteElementString(IT_CLIENT_INFO_CONFIG_ID, configObj.InfoConfigID.Trim());//itclient_info_config_lid
            }

            if (!string.IsNullOrEmpty(configObj.name) && configObj.name.Trim().Length != 0)
            {
                writer.WriteElementString(IT_CLIENT_CONFIG_NAME, configObj.name.Trim());//itclient_config_name
            }

            if (!string.IsNullOrEmpty(configObj.updated) && configObj.updated.Trim().Length != 0)
            {
                writer.WriteElementString(IT_CLIENT_CONFIG_UPDATED, configObj.updated.Trim());//itclient_config_updated
            }

            if (!string.IsNullOrEmpty(configObj.checkInt) && configObj.checkInt.Trim().Length != 0)
            {
                writer.WriteElementString(IT_CLIENT_CONFIG_CHECK_INT, configObj.checkInt.Trim());//itclient_config_check_int
            }

            if (!string.IsNullOrEmpty(configObj.pullDefault) && configObj.pullDefault.Trim().Length != 0)
            {
                writer.WriteElementString(IT_CLIENT_CONFIG_PULL_DEFAULT, configObj.pullDefault.Trim());//itclient_config_pull_default
            }

            if (!string.IsNullOrEmpty(configObj.pullMax) && configObj.pullMax.Trim().Length != 0)
            {
                writer.WriteElementString(IT_CLIENT_CONFIG_PULL_MAX, configObj.pullMax.Trim());//itclient_config_pull_max
            }

            if (!string.IsNullOrEmpty(configObj.pullBump) && configObj.pullBump.Trim().Length != 0)
            {
                writer.WriteElementString(IT_CLIENT_CONFIG_PULL_BUMP, configObj.pullBump.Trim());//itclient_config_pull_bump
            }

            // write the ending node
            writer.WriteEndElement();

            // end the document
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();

            lbRet = true;

            return lbRet;
        }

        /// <summary>
        /// After CreateFile succeeds, the written file is loaded into a separate document so that
        /// SaveToFile can add the cdata element and rewrite the file. Load exceptions are not
        /// caught here.
        /// </summary>
        public bool CreateFileWithCData(string sFileName, ClientConfig configObj)
        {
            bool lbRet = true;

            if (!CreateFile(sFileName, configObj))
            {
                lbRet = false;
            }
            else
            {
                XmlDocument doc;
                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.PreserveWhitespace = false;
                doc.Load(sFileName);

                SaveToFile(doc, sFileName);
            }

            return lbRet;
        }

        /// <summary>
        /// Order matters here. The encoded string is computed and appended before the save,
        /// ApplySchemaToFile then rewrites the saved file in place, and finally the cdata element
        /// is removed so that doc matches what was loaded. It always returns true.
        /// </summary>
        private bool SaveToFile(XmlDocument doc, string sFileName)
        {
            bool lbRet = true;

            // compute the hash of the document and append it as a cdata element
            InsertClientHash(doc);

            bool isOld = doc.PreserveWhitespace;
            doc.PreserveWhitespace = true;

            doc.Save(sFileName);

            ApplySchemaToFile(sFileName, sFileName, m_schemaFileName);

            doc.PreserveWhitespace = isOld;

            // now remove CData elements from the doc
            RemoveClientHash(doc);

            return lbRet;
        }

        /// <summary>
        /// Removes at most one cdata element, which must be a direct child of the root element. It
        /// returns true whether or not one was found.
        /// </summary>
        private bool RemoveClientHash(XmlDocument doc)
        {
            bool lbRet = true;

            System.Xml.XmlNodeList nl = doc.GetElementsByTagName(CDATA);

            IEnumerator ienum = nl.GetEnumerator();
            while (ienum.MoveNext())
            {
                XmlNode node = (XmlNode)ienum.Current;

                doc.DocumentElement.RemoveChild(node);
                break;
            }

            return lbRet;
        }

        /// <summary>
        /// Reads the schema into a DataSet, reads the XML as shaped by that schema, and writes the
        /// DataSet back out. Each read stream is closed before the output is opened with
        /// FileMode.Create, which is why callers can pass the same path for input and output. Any
        /// exception is only printed and logged.
        /// </summary>
        public void ApplySchemaToFile(string sFileName, string OutputFilename, string schemaFilename)
        {
            try
            {
                DataSet ds = new DataSet();
                using (FileStream fsReadXmlSchema = new System.IO.FileStream(schemaFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    ds.ReadXmlSchema(fsReadXmlSchema);
                }

                using (FileStream fsReadXml = new System.IO.FileStream(sFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    ds.ReadXml(fsReadXml);
                }

                using (FileStream fsOutput = new System.IO.FileStream(OutputFilename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite))
                {
                    ds.WriteXml(fsOutput);
                }

                string content = m_Util.ReadFile(OutputFilename);
                // DataSet output wraps the data in a NewDataSet element. These replacements remove
                // that wrapper and match only its exact opening tag text.
                content = content.Replace("<NewDataSet xmlns=\"http://taldarenITClientConfigSchema\">", "");
                content = content.Replace("</NewDataSet>", "");
                // Turns "<itclient_config pull_time=..." into an XML declaration followed by the
                // root tag carrying the namespace and xsi attributes that CreateFile wrote. This
                // happens only where the root tag name is followed by a space.
                content = content.Replace("<itclient_config ", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><itclient_config xmlns=\"http://taldarenITClientConfigSchema\" xsi:type=\"itclientConfigType\" xmlns:tns=\"http://taldarenITClientConfigSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ");
                content = m_Util.AdjustXMLForServer(content);
                m_Util.WriteFile(OutputFilename, content, System.IO.FileMode.Create);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error message is:" + e.Message);
                m_Util.LogMessages("Exception in ConfigXML.ApplySchemaToFile(). Error message is :" + e.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// The temporary file name is relative, so it lands in the current working directory.
        /// GetUniqueLocalID keeps concurrent names apart.
        /// </summary>
        private bool InsertClientHash(XmlDocument doc)
        {
            string tempfilename = "ConfigInsertClientHashTemp" + m_Util.GetUniqueLocalID() + ".xml";
            // save the doc 
            doc.PreserveWhitespace = true;
            doc.Save(tempfilename);

            // The encoded string is taken before the cdata element is added, so it covers the
            // document without that element. GetHashFromFile also rewrites the temporary file
            // through the schema.
            string hash = GetHashFromFile(tempfilename);

            // remove the file
            if (File.Exists(tempfilename))
            {
                File.Delete(tempfilename);
            }

            // create CData element and append it below to the dom
            if (hash.Length > 0)
            {
                System.Xml.XmlElement elem = doc.CreateElement(CDATA, NS3);
                elem.InnerText = hash;

                doc.DocumentElement.AppendChild(elem);
            }

            return true;
        }

        /// <summary>
        /// Rewrites the file at sFileName in place through the schema before reading it. The
        /// caller's file is therefore changed, and the text passes through AdjustXMLForServer again
        /// before CUtil encodes it.
        /// </summary>
        public string GetHashFromFile(string sFileName)
        {
            ApplySchemaToFile(sFileName, sFileName, m_schemaFileName);
            string config = m_Util.ReadFile(sFileName);
            config = m_Util.AdjustXMLForServer(config);

            // encode the config
            string hash = m_Util.EncodeString(config);

            return hash;
        }
    }
}
