using System;
using System.Xml.Serialization;



namespace MeltaZo.DalnoNo.XML
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://meltazo.com/UpdateClient.xsd", TypeName="Operation")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://meltazo.com/UpdateClient.xsd", IsNullable=false, ElementName="Operation")]
	public enum Operation 
	{
		[System.Xml.Serialization.XmlEnumAttribute("Copy")]
		Copy,
		[System.Xml.Serialization.XmlEnumAttribute("Execute")]
		Execute,
		[System.Xml.Serialization.XmlEnumAttribute("CopyAndExecute")]
		CopyAndExecute,
		[System.Xml.Serialization.XmlEnumAttribute("CopyAndExecuteAfterReboot")]
		CopyAndExecuteAfterReboot,
		[System.Xml.Serialization.XmlEnumAttribute("PreCopyExecute")]
		PreCopyExecute,
		[System.Xml.Serialization.XmlEnumAttribute("PostCopyExecute")]
		PostCopyExecute,
		[System.Xml.Serialization.XmlEnumAttribute("RollbackExecute")]
		RollbackExecute,
	}
}
