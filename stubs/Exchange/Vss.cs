/*
 * Stand-in for AlphaVSS (Alphaleonis.Win32.Vss), the .NET wrapper of Windows' Volume Shadow Copy
 * Service: only the members BBVssExchange calls. There is one writer, "Microsoft Exchange Writer",
 * whose components are the storage groups of the Exchange stand-in (ExchangeServer.cs), each with
 * its database files, its logs (<prefix>*.log) and its checkpoint (<prefix>.chk). A snapshot of a
 * volume is that volume read in place: its device object is the volume's own name. Writer
 * metadata and backup documents are XML in the shape of VSS's own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ExchangeStandIn;

namespace Alphaleonis.Win32.Vss
{
	public enum VssBackupType { Unknown, Full, Incremental, Differential, Log, Copy, Other }
	public enum VssComponentType { Undefined, Database, File }
	public enum VssWriterState { Unknown, Stable, WaitingForFreeze, WaitingForThaw, WaitingForPostSnapshot, WaitingForBackupComplete }
	public enum VssError { Success }

	public static class VssUtils
	{
		public static IVssImplementation LoadImplementation()
		{
			return new VssImplementation();
		}
	}

	public interface IVssImplementation
	{
		IVssBackupComponents CreateVssBackupComponents();
		IVssExamineWriterMetadata CreateVssExamineWriterMetadata(string writerMetadataXml);
	}

	public interface IVssAsync
	{
		void Wait();
	}

	public interface IVssBackupComponents : IDisposable
	{
		IList<IVssExamineWriterMetadata> WriterMetadata { get; }
		IList<VssWriterStatusInfo> WriterStatus { get; }
		void InitializeForBackup(string bcdXml);
		void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport);
		IVssAsync GatherWriterMetadata();
		IVssAsync GatherWriterStatus();
		void AddComponent(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName);
		Guid StartSnapshotSet();
		Guid AddToSnapshotSet(string volumeName);
		IVssAsync PrepareForBackup();
		IVssAsync DoSnapshotSet();
		VssSnapshotProperties GetSnapshotProperties(Guid snapshotId);
		IVssAsync BackupComplete();
		string SaveAsXml();
		void DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete);
		void FreeWriterMetadata();
		void FreeWriterStatus();
		void AbortBackup();
	}

	public interface IVssExamineWriterMetadata
	{
		string WriterName { get; }
		Guid WriterId { get; }
		Guid InstanceId { get; }
		IList<IVssWMComponent> Components { get; }
		string SaveAsXml();
	}

	public interface IVssWMComponent
	{
		string Caption { get; }
		string ComponentName { get; }
		string LogicalPath { get; }
		bool Selectable { get; }
		bool SelectableForRestore { get; }
		IList<VssWMFileDescription> Files { get; }
	}

	public class VssWMFileDescription
	{
		public string Path { get; internal set; }
		public string FileSpecification { get; internal set; }
	}

	public class VssPartialFileInfo
	{
		public string Path { get; internal set; }
		public string FileName { get; internal set; }
	}

	public class VssWriterStatusInfo
	{
		public string Name { get; internal set; }
		public VssWriterState State { get; internal set; }
		public VssError Failure { get; internal set; }
	}

	public class VssSnapshotProperties
	{
		public string SnapshotDeviceObject { get; internal set; }
	}

	class VssImplementation : IVssImplementation
	{
		public IVssBackupComponents CreateVssBackupComponents()
		{
			return new VssBackupComponents();
		}

		public IVssExamineWriterMetadata CreateVssExamineWriterMetadata(string writerMetadataXml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(writerMetadataXml);
			return new ExchangeWriter(doc.DocumentElement);
		}
	}

	class Done : IVssAsync
	{
		public void Wait() { }
	}

	class Component : IVssWMComponent
	{
		public string Caption { get; set; }
		public string ComponentName { get; set; }
		public string LogicalPath { get; set; }
		public bool Selectable { get { return true; } }
		public bool SelectableForRestore { get { return true; } }
		public IList<VssWMFileDescription> Files { get; } = new List<VssWMFileDescription>();
	}

	/// <summary>The Exchange writer: from the Exchange stand-in, or from saved metadata.</summary>
	class ExchangeWriter : IVssExamineWriterMetadata
	{
		public string WriterName { get { return "Microsoft Exchange Writer"; } }
		public Guid WriterId { get { return new Guid("76fe1ac4-15f7-4bcd-987e-8e1acb462fb7"); } }
		public Guid InstanceId { get; private set; }
		public IList<IVssWMComponent> Components { get; } = new List<IVssWMComponent>();

		public ExchangeWriter(XmlDocument server)
		{
			InstanceId = Guid.NewGuid();
			string serverName = server.DocumentElement.GetAttribute("Name");
			foreach (XmlElement group in server.SelectNodes("/ExchangeServer/StorageGroup"))
			{
				string name = group.GetAttribute("Name");
				Component c = new Component { Caption = name, ComponentName = name, LogicalPath = @"Microsoft Exchange Server\Microsoft Information Store\" + serverName };
				foreach (XmlElement db in group.SelectNodes("MailboxDatabase|PublicFolderDatabase"))
				{
					string edb = db.GetAttribute("EdbFilePath");
					c.Files.Add(new VssWMFileDescription { Path = ExchangeServer.OnVolume(Path.GetDirectoryName(edb)), FileSpecification = Path.GetFileName(edb) });
				}
				string prefix = group.GetAttribute("LogFilePrefix");
				c.Files.Add(new VssWMFileDescription { Path = ExchangeServer.OnVolume(group.GetAttribute("LogFolderPath")), FileSpecification = prefix + "*.log" });
				c.Files.Add(new VssWMFileDescription { Path = ExchangeServer.OnVolume(group.GetAttribute("SystemFolderPath")), FileSpecification = prefix + ".chk" });
				Components.Add(c);
			}
		}

		public ExchangeWriter(XmlElement metadata)
		{
			InstanceId = new Guid(metadata.SelectSingleNode("IDENTIFICATION/@instanceId").Value);
			foreach (XmlElement database in metadata.SelectNodes("BACKUP_LOCATIONS/DATABASE"))
			{
				Component c = new Component { Caption = database.GetAttribute("caption"), ComponentName = database.GetAttribute("componentName"), LogicalPath = database.GetAttribute("logicalPath") };
				foreach (XmlElement file in database.SelectNodes("DATABASE_FILES|DATABASE_LOGFILES"))
					c.Files.Add(new VssWMFileDescription { Path = file.GetAttribute("path"), FileSpecification = file.GetAttribute("filespec") });
				Components.Add(c);
			}
		}

		public string SaveAsXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = Add(doc, doc, "WRITER_METADATA", "version", "1.1");
			Add(doc, root, "IDENTIFICATION", "writerId", WriterId.ToString(), "instanceId", InstanceId.ToString(), "friendlyName", WriterName, "usage", "USER_DATA", "dataSource", "TRANSACTION_DB");
			XmlElement locations = Add(doc, root, "BACKUP_LOCATIONS");
			foreach (IVssWMComponent c in Components)
			{
				XmlElement database = Add(doc, locations, "DATABASE", "logicalPath", c.LogicalPath, "componentName", c.ComponentName, "caption", c.Caption, "selectable", "yes", "selectableForRestore", "yes");
				foreach (VssWMFileDescription f in c.Files)
					Add(doc, database, f.FileSpecification.EndsWith(".edb") ? "DATABASE_FILES" : "DATABASE_LOGFILES", "path", f.Path, "filespec", f.FileSpecification);
			}
			return doc.OuterXml;
		}

		internal static XmlElement Add(XmlDocument doc, XmlNode parent, string name, params string[] attributes)
		{
			XmlElement e = doc.CreateElement(name);
			for (int i = 0; i < attributes.Length; i += 2)
				e.SetAttribute(attributes[i], attributes[i + 1]);
			parent.AppendChild(e);
			return e;
		}
	}

	class VssBackupComponents : IVssBackupComponents
	{
		List<IVssExamineWriterMetadata> writers = new List<IVssExamineWriterMetadata>();
		List<VssWriterStatusInfo> status = new List<VssWriterStatusInfo>();
		List<string[]> components = new List<string[]>();
		Dictionary<Guid, string> snapshots = new Dictionary<Guid, string>();
		VssBackupType backupType;
		Guid snapshotSetId;
		VssWriterState state = VssWriterState.Stable;

		public IList<IVssExamineWriterMetadata> WriterMetadata { get { return writers; } }
		public IList<VssWriterStatusInfo> WriterStatus { get { return status; } }

		public void InitializeForBackup(string bcdXml) { }

		public void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport)
		{
			this.backupType = backupType;
		}

		public IVssAsync GatherWriterMetadata()
		{
			writers.Clear();
			writers.Add(new ExchangeWriter(ExchangeServer.Load()));
			return new Done();
		}

		public IVssAsync GatherWriterStatus()
		{
			status.Clear();
			foreach (IVssExamineWriterMetadata w in writers)
				status.Add(new VssWriterStatusInfo { Name = w.WriterName, State = state, Failure = VssError.Success });
			return new Done();
		}

		public void AddComponent(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName)
		{
			components.Add(new string[] { instanceId.ToString(), writerId.ToString(), componentType.ToString(), logicalPath, componentName });
		}

		public Guid StartSnapshotSet()
		{
			snapshotSetId = Guid.NewGuid();
			return snapshotSetId;
		}

		public Guid AddToSnapshotSet(string volumeName)
		{
			Guid id = Guid.NewGuid();
			snapshots[id] = volumeName;
			return id;
		}

		public IVssAsync PrepareForBackup()
		{
			state = VssWriterState.WaitingForFreeze;
			return new Done();
		}

		public IVssAsync DoSnapshotSet()
		{
			state = VssWriterState.WaitingForBackupComplete;
			return new Done();
		}

		public VssSnapshotProperties GetSnapshotProperties(Guid snapshotId)
		{
			return new VssSnapshotProperties { SnapshotDeviceObject = snapshots[snapshotId] };
		}

		public IVssAsync BackupComplete()
		{
			state = VssWriterState.Stable;
			return new Done();
		}

		public string SaveAsXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = ExchangeWriter.Add(doc, doc, "BACKUP_COMPONENTS", "version", "1.1", "backupType", backupType.ToString().ToLowerInvariant(), "selectComponents", "yes");
			foreach (string[] c in components)
			{
				XmlElement writer = ExchangeWriter.Add(doc, root, "WRITER_COMPONENTS", "instanceId", c[0], "writerId", c[1]);
				ExchangeWriter.Add(doc, writer, "COMPONENT", "componentType", c[2].ToLowerInvariant(), "logicalPath", c[3], "componentName", c[4], "backupSucceeded", "yes");
			}
			XmlElement set = ExchangeWriter.Add(doc, root, "SNAPSHOT_SET_DESCRIPTION", "snapshotSetId", snapshotSetId.ToString());
			foreach (KeyValuePair<Guid, string> s in snapshots)
				ExchangeWriter.Add(doc, set, "SNAPSHOT_DESCRIPTION", "snapshotId", s.Key.ToString(), "originalVolumeName", s.Value, "deviceName", s.Value);
			return doc.OuterXml;
		}

		public void DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete)
		{
			snapshots.Clear();
		}

		public void FreeWriterMetadata() { writers.Clear(); }
		public void FreeWriterStatus() { status.Clear(); }
		public void AbortBackup() { state = VssWriterState.Stable; }
		public void Dispose() { }
	}
}
