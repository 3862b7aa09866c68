using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MeltaZo.DalnoNo.XML
{
    [XmlType(Namespace = "http://meltazo.com/UpdateClient.xsd", TypeName = "TaldarenCatalog")]
    [XmlRoot(Namespace="http://meltazo.com/UpdateClient.xsd", IsNullable=true, ElementName="TaldarenCatalog")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TaldarenCatalog {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ProductUpdateList")]
        public System.Collections.Generic.List<TaldarenProductUpdate> ProductUpdateList;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int UpdaterMajorVersion;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="date")]
        public System.DateTime UpdateDate;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int UpdaterMinorVersion;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Sha1Hash;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int UpdaterRevision;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int UpdaterBuild;

        public TaldarenCatalog() {
        }

        public TaldarenCatalog(List<TaldarenProductUpdate> productUpdateList, Int32 updaterMajorVersion, DateTime updateDate, Int32 updaterMinorVersion, String sha1Hash, Int32 updaterRevision, Int32 updaterBuild)
        {
            this.ProductUpdateList = productUpdateList;
            this.UpdaterMajorVersion = updaterMajorVersion;
            this.UpdateDate = updateDate;
            this.UpdaterMinorVersion = updaterMinorVersion;
            this.Sha1Hash = sha1Hash;
            this.UpdaterRevision = updaterRevision;
            this.UpdaterBuild = updaterBuild;
        }

        public TaldarenProductUpdate FindProductUpdate(String appName, int majorVersion)
        {
            foreach (TaldarenProductUpdate productUpdate in ProductUpdateList)
            {
                if (productUpdate.Name.Equals(appName, StringComparison.CurrentCultureIgnoreCase) &&
                    productUpdate.MajorVersion == majorVersion)
                {
                    return productUpdate;
                }
            }
            return null;
        }

    }

    /// <remarks/>
    [XmlType(Namespace = "http://meltazo.com/UpdateClient.xsd", TypeName = "TaldarenProductUpdate")]
    [XmlRoot(Namespace="http://meltazo.com/UpdateClient.xsd", IsNullable=true, ElementName="TaldarenProductUpdate")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class TaldarenProductUpdate {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int MajorVersion;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PackageLocation;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int MinorVersion;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Build;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Sha1Hash;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int Revision;

        public TaldarenProductUpdate() {
        }

        public TaldarenProductUpdate(String name, Int32 majorVersion, String packageLocation, Int32 minorVersion, Int32 build, String sha1Hash, Int32 revision)
        {
            this.Name = name;
            this.MajorVersion = majorVersion;
            this.PackageLocation = packageLocation;
            this.MinorVersion = minorVersion;
            this.Build = build;
            this.Sha1Hash = sha1Hash;
            this.Revision = revision;
        }

    }
}
