/*
 * Reads updater settings from the application's appSettings and caches the collection on first
 * use. Each property falls back to a built-in default when its key is missing.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.IO;

namespace MeltaZo.DalnoNo
{
    public static class Configuration
    {
        private static NameValueCollection _configData;

        public static System.Uri CatalogSource
        {
            get
            {
                // An invalid configured value makes the Uri constructor throw here, whereas
                // CatalogPath returns null in that case.
                string source = GetStringValue("CatalogSource", "http://updates.example/update/");
                return new System.Uri(source);
            }
        }

        public static bool LaunchTraceMonitor
        {
            get { return ParseBool("LaunchTraceMonitor", false); }
        }

        public static System.Uri CatalogPath
        {
            get
            {
                string source = GetStringValue("CatalogSource", "http://updates.example/update/");
                // Path.Combine adds no separator when the source already ends in a slash, as the
                // default does, so catalog.xml is appended directly to the URL path.
                source = Path.Combine(source, "catalog.xml");
                try
                {
                    return new System.Uri(source);
                }
                catch (System.UriFormatException)
                {
                    return null;
                }
            }
        }

        private static NameValueCollection ConfigData
        {
            get
            {
                if (_configData == null)
                {
                    _configData = ConfigurationManager.AppSettings;
                }
                return _configData;
            }
        }

        private static string GetStringValue(string configKey, string defaultValue)
        {
            string keyValue = ConfigData[configKey];
            if (keyValue == null)
            {
                return defaultValue;
            }

            return keyValue;
        }

        private static string GetStringValue(string configKey)
        {
            return GetStringValue(configKey, null);
        }

        private static bool ParseBool(string configKey, bool defaultValue)
        {
            bool result;
            // A missing key yields null, which TryParse rejects, so absent and unparsable values
            // both give the default. TryParse ignores the letter case of true or false.
            if (!bool.TryParse(GetStringValue(configKey), out result))
            {
                return defaultValue;
            }

            return result;
        }
    }
}
