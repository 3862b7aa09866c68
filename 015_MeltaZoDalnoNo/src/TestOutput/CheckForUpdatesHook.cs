/*
 * Records the result of an update check, the offered version and the application list as a test
 * hook, and lets a test compare an expected code and version against it. Output builds and
 * serialises one in a single call.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MeltaZo.DalnoNo.TestOutput
{
    [XmlInclude(typeof(Version))]
    public class CheckForUpdatesHook : TestHook
    {
        private CatalogCheckCode _checkCode;
        private List<TaldarenApplication> _appList;
        private Version _updateVersion;
        public static void Output(CatalogCheckCode checkCode, Version updateVersion, List<TaldarenApplication> applications)
        {
            CheckForUpdatesHook hook = new CheckForUpdatesHook(checkCode, updateVersion, applications);
            hook.Serialize();
        }

        [XmlAttribute]
        public CatalogCheckCode CheckCode
        {
            get { return _checkCode; }
            set { _checkCode = value; }
        }

        public Version UpdateVersion
        {
            get { return _updateVersion; }
            set { _updateVersion = value; }
        }

        /// <summary>
        /// Text form of the same field as UpdateVersion; a null string clears the version, and a
        /// string Version cannot parse throws.
        /// </summary>
        public string UpdateVersionString
        {
            get { return _updateVersion == null ? null : _updateVersion.ToString(); }
            set { _updateVersion = value == null ? null : new Version(value); }
        }

        public List<TaldarenApplication> Applications
        {
            get { return _appList; }
            set { _appList = value; }
        }

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer; the class name is passed to the base.
        /// </summary>
        public CheckForUpdatesHook()
            : base(typeof(CheckForUpdatesHook).Name)
        { }
        public CheckForUpdatesHook(CatalogCheckCode checkCode, Version updateVersion, List<TaldarenApplication> applications)
            : this()
        {
            _checkCode = checkCode;
            _updateVersion = updateVersion;
            _appList = applications;
        }

        public bool Validate(CatalogCheckCode checkCode, Version updateVersion)
        {
            // object.Equals treats two null versions as equal, so a hook without a version matches
            // a null expectation; the application list is not compared.
            bool result = _checkCode == checkCode && Equals(_updateVersion, updateVersion);
            return result;
        }
    }
}
