using System;
using System.Xml.Serialization;


namespace MeltaZo.DalnoNo.XML
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://meltazo.com/UpdateClient.xsd", TypeName="TargetLocationDir")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://meltazo.com/UpdateClient.xsd", IsNullable=false, ElementName="TargetLocationDir")]
	public enum TargetLocationDir 
	{
		[System.Xml.Serialization.XmlEnumAttribute("Install")]
		Install,
		[System.Xml.Serialization.XmlEnumAttribute("ProgramFiles")]
		ProgramFiles,
		[System.Xml.Serialization.XmlEnumAttribute("Windows")]
		Windows,
		[System.Xml.Serialization.XmlEnumAttribute("WindowsSystem32")]
		WindowsSystem32,
		[System.Xml.Serialization.XmlEnumAttribute("Temp")]
		Temp,
	}
}
