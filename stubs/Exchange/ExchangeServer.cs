/*
 * Stand-in for the Exchange server that BBVssExchange backs up: its storage groups and databases
 * are elements of a small XML file, whose database and log files are real files on this machine.
 * The file is named by the setting "ExchangeServer" (appSettings of the program's .config), a path
 * relative to the current folder; without the setting it is ExchangeServer.xml there.
 *
 *   <ExchangeServer Name="MAIL">
 *     <StorageGroup Name="First Storage Group" LogFolderPath="/srv/sg1" SystemFolderPath="/srv/sg1"
 *                   LogFilePrefix="E00" CircularLoggingEnabled="True">
 *       <MailboxDatabase Name="Mailbox Database" EdbFilePath="/srv/sg1/Mailbox Database.edb" Mounted="True" />
 *       <PublicFolderDatabase Name="Public Folder Database" EdbFilePath="/srv/sg1/Public.edb" Mounted="True" />
 *     </StorageGroup>
 *   </ExchangeServer>
 *
 * Windows names a file by its volume, "C:", and the path on it; the code strips those two
 * characters. On this machine the volume of every path is "/.", so "/srv/sg1" is "/./srv/sg1".
 */
using System.Configuration;
using System.IO;
using System.Xml;

namespace ExchangeStandIn
{
	public static class ExchangeServer
	{
		public const string Volume = "/.";

		public static string FileName
		{
			get { return Path.GetFullPath(ConfigurationManager.AppSettings["ExchangeServer"] ?? "ExchangeServer.xml"); }
		}

		public static XmlDocument Load()
		{
			XmlDocument server = new XmlDocument();
			server.Load(FileName);
			return server;
		}

		public static void Save(XmlDocument server)
		{
			server.Save(FileName);
		}

		/// <summary>A path of the file, as the volume and the path on it.</summary>
		public static string OnVolume(string path)
		{
			return Volume + Path.GetFullPath(path);
		}
	}
}
