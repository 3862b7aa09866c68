using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Globalization;

namespace MeltaZo.DalnoNo.General
{
    public static class XmlSerialize
    {

        /// <summary>
        /// Serialises an object to file
        /// </summary>
        /// <param name="filename">Path to save serialised object</param>
        /// <param name="dataGraph">Object to serialise</param>
        public static void Serialize(string filename, Object dataGraph)
        {
            Serialize(filename, dataGraph, null);
        }

        /// <summary>
        /// Serialises an object to file
        /// </summary>
        /// <param name="filename">Path to save serialised object</param>
        /// <param name="dataGraph">Object to serialise</param>
        /// <param name="types">An array of other possible types serialised as part of the object</param>
        [FileIOPermissionAttribute(SecurityAction.Demand)]
        public static void Serialize(string filename, Object dataGraph, Type[] types)
        {
            if (dataGraph == null) 
                throw new ArgumentNullException("dataGraph");

            FileStream fileStream = null;
            StreamWriter writer = null;

            try
            {
                XmlSerializer serializer = null;

                if (types == null)
                {
                    serializer = new XmlSerializer(dataGraph.GetType());
                }
                else
                {
                    serializer = new XmlSerializer(dataGraph.GetType(), types);
                }
                fileStream = System.IO.File.Open(filename, FileMode.Create, FileAccess.Write);
                writer = new StreamWriter(fileStream);
                serializer.Serialize(writer, dataGraph);
            }
            catch (Exception)
            {
                Console.WriteLine("Unable to serialize data");
                throw;
            }
            finally
            {
                if(writer != null)
                    writer.Close();

                if(fileStream != null)
                    fileStream.Close();
            }
        }
    
        /// <summary>
        /// Deserialises an object from a file
        /// </summary>
        /// <param name="filename">File to deserialise</param>
        /// <param name="type">Object type to deserialise</param>
        /// <returns>A complex object resulting from the deserialise procedure</returns>
        public static object Deserialize(string filename, System.Type type)
        {
            return Deserialize(filename, type, null);
        }
        /// <summary>
        /// Deserialises an object from a file
        /// </summary>
        /// <param name="filename">File to deserialise</param>
        /// <param name="type">Object type to deserialise</param>
        /// <param name="types">An array of other possible types serialised as part of the object</param>
        /// <returns>A complex object resulting from the deserialise procedure</returns>
        [FileIOPermissionAttribute(SecurityAction.Demand)]
        public static object Deserialize(string filename, System.Type type, Type[] types)
        {
            object graph = null;
            FileStream fileStream = null;
            StreamReader reader = null;
           
            try
            {
                fileStream = System.IO.File.Open(filename, FileMode.Open, FileAccess.Read);
                reader = new StreamReader(fileStream);
                XmlSerializer serializer = null;

                if (types == null)
                {
                    serializer = new XmlSerializer(type);
                }
                else
                {
                    serializer = new XmlSerializer(type, types);
                }
                graph = serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
            finally
            {
                if (reader != null)
                    reader.Close();

                if (fileStream != null)
                    fileStream.Close();
            }

            return graph;
        }
        
        /// <summary>
        /// Serialises an object to a string
        /// </summary>
        /// <param name="dataGraph">Object to Serialise</param>
        /// <returns>Object serialised to a string representation</returns>
        public static string Serialize(Object dataGraph)
        {
            return Serialize(dataGraph, null);
        }
        /// <summary>
        /// Serialises an object to a string
        /// </summary>
        /// <param name="dataGraph">Object to Serialise</param>
        /// <param name="types">An array of other possible types serialised as part of the object</param>
        /// <returns>Object serialised to a string representation</returns>
        public static string Serialize(Object dataGraph, Type[] types)
        {
            return Serialize(dataGraph, types, false);
        }
        /// <summary>
        /// Serialises an object to a string
        /// </summary>
        /// <param name="dataGraph">Object to Serialise</param>
        /// <param name="types">An array of other possible types serialised as part of the object</param>
        /// <param name="suppressDefaultNamespaces">Surpress the default namespaces on serialisation</param>
        /// <returns>Object serialised to a string representation</returns>
        public static string Serialize(Object dataGraph, Type[] types, bool suppressDefaultNamespaces)
        {
            if (dataGraph == null)
                throw new ArgumentNullException("dataGraph");

            StringWriter writer = null;
            StringBuilder builder = new StringBuilder();

            try
            {
                XmlSerializer serializer = null;

                if (types == null)
                {
                    serializer = new XmlSerializer(dataGraph.GetType());
                }
                else
                {
                    serializer = new XmlSerializer(dataGraph.GetType(), types);
                }

                writer = new StringWriter(builder, CultureInfo.CurrentUICulture);

                if (suppressDefaultNamespaces)
                {
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    ns.Add(string.Empty, string.Empty);

                    serializer.Serialize(writer, dataGraph, ns);
                }
                else
                {
                    serializer.Serialize(writer, dataGraph);
                }
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
            return builder.ToString();
        }
        /// <summary>
        /// Deserialises an object from a string
        /// </summary>
        /// <param name="message">The string to deserialise</param>
        /// <param name="type">Object type to deserialise</param>
        /// <returns>A complex object resulting from the deserialise procedure</returns>
        public static object DeserializeString(string message, System.Type type)
        {
            return DeserializeString(message, type, null);
        }
        /// <summary>
        /// Deserialises an object from a string
        /// </summary>
        /// <param name="message">The string to deserialise</param>
        /// <param name="type">Object type to deserialise</param>
        /// <param name="types">An array of other possible types serialised as part of the object</param>
        /// <returns>A complex object resulting from the deserialise procedure</returns>
        public static object DeserializeString(string message, System.Type type, Type[] types)
        {
            object graph = null;
            StringReader reader = null;

            try
            {
                reader = new StringReader(message);
                XmlSerializer serializer = null;

                if (types == null)
                {
                    serializer = new XmlSerializer(type);
                }
                else
                {
                    serializer = new XmlSerializer(type, types);
                }
                graph = serializer.Deserialize(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return graph;
        }
    }
}
