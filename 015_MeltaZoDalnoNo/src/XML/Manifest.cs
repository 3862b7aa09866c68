using System.Xml.Serialization;

namespace MeltaZo.DalnoNo.XML
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://meltazo.example/UpdateClient.xsd", TypeName = "Manifest")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://meltazo.example/UpdateClient.xsd", ElementName = "Manifest", IsNullable = true)]
    public class Manifest
    {
        [System.Xml.Serialization.XmlElementAttribute("updateFiles")]
        public System.Collections.Generic.List<PackageFile> updateFiles;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "name")]
        public string name;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "majorVersion")]
        public int majorVersion;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "minorVersion")]
        public int minorVersion;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "build")]
        public int build;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "revision")]
        public int revision;

        public Manifest()
        {
        }

        public Manifest(
                    System.Collections.Generic.List<PackageFile> updateFiles,
                    string name,
                    int majorVersion,
                    int minorVersion,
                    int build,
                    int revision)
        {
            this.updateFiles = updateFiles;
            this.name = name;
            this.majorVersion = majorVersion;
            this.minorVersion = minorVersion;
            this.build = build;
            this.revision = revision;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://meltazo.example/UpdateClient.xsd", TypeName = "PackageFile")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://meltazo.example/UpdateClient.xsd", ElementName = "PackageFile", IsNullable = true)]
    public class PackageFile
    {
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "filename")]
        public string filename;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "fingerPrint")]
        public string fingerPrint;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "targetType")]
        public TargetLocationDir targetType;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "relativeTarget")]
        public string relativeTarget;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "action")]
        public Operation action;

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "commandLineParam")]
        public string commandLineParam;

        [XmlAttribute(AttributeName = "primary")]
        public bool primary;
        
        [XmlIgnore()]
        public bool primarySpecified;

        public PackageFile()
        {
        }
        public PackageFile(
                    string filename,
                    string fingerPrint,
                    TargetLocationDir targetType,
                    string relativeTarget,
                    Operation action,
                    string commandLineParam,
                    bool primary,
                    bool primarySpecified)
        {
            this.filename = filename;
            this.fingerPrint = fingerPrint;
            this.targetType = targetType;
            this.relativeTarget = relativeTarget;
            this.action = action;
            this.commandLineParam = commandLineParam;
            this.primary = primary;
            this.primarySpecified = primarySpecified;
        }
    }
}
