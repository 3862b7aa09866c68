using System.IO;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// Drives ELVOFEN's client change log the way MelroTix does (CUtil.ITOpenClientLogFile,
    /// CBackup.ITAddNewDataSet), with the schema found through the ITConsole App Paths key in bin/.
    /// </summary>
    public class ElvofenTests : ScratchTest
    {
        const string ITConsoleKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
        readonly string log = Path.Combine(NewFolder(), "PrimaryBBLog.xml");

        public ElvofenTests()
        {
            using (RegistryKey itConsole = Registry.LocalMachine.CreateSubKey(ITConsoleKey))
                itConsole.SetValue("Path", Bin);
        }

        static ELVOFEN.BBDataSet DataSet(string localID, string name)
        {
            ELVOFEN.BBDataSet dataSet = new ELVOFEN.BBDataSet();
            dataSet.DSInfo.LocalID = localID;
            dataSet.DSInfo.Name = name;
            dataSet.DSInfo.Opts.bFlag = true;
            dataSet.DSInfo.Opts.LocalID = localID + "-opts";
            dataSet.DSInfo.Opts.Enable = "true";
            dataSet.DSInfo.Exclusions.Add(new ELVOFEN.DataSetExclusion { bFlag = true, LocalID = localID + "-ex", Paths = @"C:\Docs\*.tmp" });
            dataSet.DSInfo.Items.Add(new ELVOFEN.DataSetItem { bFlag = true, LocalID = localID + "-item", Source = @"C:\Docs", Target = @"D:\Backup" });
            return dataSet;
        }

        void CreateLogWithDataSet()
        {
            ELVOFEN.Client client = new ELVOFEN.Client();
            client.m_sLogFileName = log;
            client.m_CBase.LocalID = "C1";
            ELVOFEN.XML xml = new ELVOFEN.XML();
            Assert.True(xml.CreateNewClient(client));
            Assert.True(xml.AddNewDataSet(DataSet("42", "My Documents")));
            Assert.True(xml.SaveToFile(log));
        }

        XmlNodeList Hashes()
        {
            XmlDocument saved = new XmlDocument();
            saved.Load(log);
            XmlNamespaceManager ns = new XmlNamespaceManager(saved.NameTable);
            ns.AddNamespace("bb", ELVOFEN.XML.NS3);
            return saved.SelectNodes("/bb:bb_client/bb:cdata", ns);
        }

        [Fact]
        public void DataSetIsSavedWithHashAndReadBack()
        {
            CreateLogWithDataSet();

            Assert.Equal(1, Hashes().Count);
            Assert.Matches("^[0-9a-f]{40}$", Hashes()[0].InnerText);

            ELVOFEN.XML read = new ELVOFEN.XML();
            Assert.True(read.CreateClient(log));
            Assert.Equal("C1", read.m_clientObj.m_CBase.LocalID);
            Assert.True(read.GetFirstEntry(out ELVOFEN.EntryInfo entry));
            Assert.Equal("bb_client", entry.entryName);
            string entries = "";
            while (read.GetNextEntry(out entry))
                entries += entry.entryName + ":" + entry.localID + " ";
            Assert.Equal("bb_dataset:42 bb_ds_opts:42-opts bb_ds_exclusion:42-ex bb_ds_item:42-item ", entries);

            // Written through the schema's DataSet: the header restored, the root's values before its tables.
            string text = File.ReadAllText(log);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<bb_client xmlns=\"http://taldarenBBSchema\" xsi:type=\"bbClientType\"", text);
            Assert.Contains("<taldaren_itclient_lid>C1</taldaren_itclient_lid><cdata>", text);
            Assert.Contains("<dataset_name>My Documents</dataset_name>", text);
            Assert.Contains(@"<ds_exclusion_path>C:\Docs\*.tmp</ds_exclusion_path>", text);
            Assert.Contains(@"<ds_item_source>C:\Docs</ds_item_source><ds_item_target>D:\Backup</ds_item_target>", text);
        }

        [Fact]
        public void SavingAgainReplacesTheHash()
        {
            CreateLogWithDataSet();
            string first = Hashes()[0].InnerText;

            ELVOFEN.XML xml = new ELVOFEN.XML();
            Assert.True(xml.CreateClient(log));
            Assert.True(xml.AddNewDataSet(DataSet("43", "Pictures")));
            xml.SaveToFile(log);

            Assert.Equal(1, Hashes().Count);
            Assert.NotEqual(first, Hashes()[0].InnerText);
        }

        [Fact]
        public void AnItemSourceWithAnAmpersandIsUpdated()
        {
            CreateLogWithDataSet();

            ELVOFEN.XML xml = new ELVOFEN.XML();
            Assert.True(xml.CreateClient(log));
            ELVOFEN.BBDataSet dataSet = DataSet("42", "My Documents");
            ((ELVOFEN.DataSetItem)dataSet.DSInfo.Items[0]).Source = @"C:\R&D";
            xml.UpdateDataSetData(dataSet);
            xml.SaveToFile(log);

            Assert.Contains(@"<ds_item_source>C:\R&amp;D</ds_item_source>", File.ReadAllText(log));
        }
    }
}
