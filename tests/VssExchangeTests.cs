using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Taldaren.Tests
{
    /// <summary>
    /// BBVssExchange.exe on the Exchange stand-in (stubs/Exchange): a storage group whose database,
    /// logs and checkpoint are files in a folder the test makes, named by ExchangeServer.xml there.
    /// </summary>
    public class VssExchangeTests : ScratchTest
    {
        readonly string exchange = NewFolder();
        readonly string group;
        readonly string database;

        public VssExchangeTests()
        {
            group = Path.Combine(exchange, "First Storage Group");
            database = Path.Combine(group, "Mailbox Database.edb");
            Directory.CreateDirectory(group);
            File.WriteAllText(database, "mailboxes");
            File.WriteAllText(Path.Combine(group, "E00.log"), "log 2");
            File.WriteAllText(Path.Combine(group, "E0000000001.log"), "log 1");
            File.WriteAllText(Path.Combine(group, "E00.chk"), "checkpoint");
            File.WriteAllText(Path.Combine(exchange, "ExchangeServer.xml"),
                "<ExchangeServer Name=\"MAIL\"><StorageGroup Name=\"First Storage Group\" LogFolderPath=\"" + group + "\" SystemFolderPath=\"" + group +
                "\" LogFilePrefix=\"E00\" CircularLoggingEnabled=\"True\"><MailboxDatabase Name=\"Mailbox Database\" EdbFilePath=\"" + database +
                "\" Mounted=\"True\" AllowFileRestore=\"False\" /></StorageGroup></ExchangeServer>");
        }

        /// <summary>Starts the program from the Exchange stand-in's folder, as CUtil.ExecuteVssExchange passes the backup folder.</summary>
        int Run(string backup, out string log, string switches = "")
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "BBVssExchange.exe") + "\" /" + backup + " " + switches)
                { UseShellExecute = false, RedirectStandardError = true, WorkingDirectory = exchange };
            using (Process process = Process.Start(start))
            {
                log = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return process.ExitCode;
            }
        }

        string Server { get { return File.ReadAllText(Path.Combine(exchange, "ExchangeServer.xml")); } }

        [Fact]
        public void BackupCopiesTheStorageGroupAndChecksIt()
        {
            string backup = NewFolder();
            Assert.Equal(0, Run(backup, out string log));

            string copied = backup + group;
            Assert.Equal("mailboxes", File.ReadAllText(Path.Combine(copied, "Mailbox Database.edb")));
            Assert.Equal("log 1", File.ReadAllText(Path.Combine(copied, "E0000000001.log")));
            Assert.True(File.Exists(Path.Combine(copied, "E00.log")) && File.Exists(Path.Combine(copied, "E00.chk")));
            Assert.Contains("<DATABASE_FILES path=\"/." + group + "\" filespec=\"Mailbox Database.edb\"", File.ReadAllText(Path.Combine(backup, "DataExchMeta.xml")));
            Assert.Contains("componentName=\"First Storage Group\"", File.ReadAllText(Path.Combine(backup, "Data.xml")));
            Assert.Contains("-CircularLoggingEnabled:$false", log);
            Assert.Contains("eseutil /k /i '" + copied + "/Mailbox Database.edb'", log);
            Assert.Contains("Operation completed successfully", log);
            Assert.Contains("CircularLoggingEnabled=\"True\"", Server);
        }

        [Fact]
        public void BackupIntoAMissingFolderFailsAndLeavesCircularLoggingOn()
        {
            string backup = Path.Combine(NewFolder(), "missing");
            Assert.Equal(1, Run(backup, out string log));

            Assert.Contains("Backup failed", log);
            Assert.DoesNotContain("eseutil", log);
            Assert.False(Directory.Exists(backup));
            Assert.Contains("CircularLoggingEnabled=\"True\"", Server);
        }

        [Fact]
        public void BackupWithALogThatCannotBeCopiedFails()
        {
            string backup = NewFolder();
            Directory.CreateDirectory(Path.Combine(backup + group, "E0000000001.log"));
            Assert.Equal(1, Run(backup, out string log));

            Assert.Contains("Backup failed", log);
            Assert.False(File.Exists(Path.Combine(backup, "Data.xml")));
        }

        /// <summary>The restore of a backup the program made, with the information store stopped as it may be.</summary>
        [Fact]
        public void RestoreWritesTheBackupBackToTheDatabasePaths()
        {
            string backup = NewFolder();
            Assert.Equal(0, Run(backup, out string log));
            File.WriteAllText(database, "damaged");
            File.Delete(Path.Combine(group, "E0000000001.log"));
            File.WriteAllText(Path.Combine(exchange, "ExchangeServer.xml"), Server.Replace("</ExchangeServer>", "<Service Name=\"MSExchangeIS\" Status=\"Stopped\" /></ExchangeServer>"));

            Assert.Equal(0, Run(backup, out log, "/restore"));

            Assert.Contains("Service MSExchangeIS is Running", log);
            Assert.Equal("mailboxes", File.ReadAllText(database));
            Assert.Equal("log 1", File.ReadAllText(Path.Combine(group, "E0000000001.log")));
            Assert.Contains("Mounted=\"True\" AllowFileRestore=\"True\"", Server);
        }

        [Fact]
        public void RestoreFromABackupWithoutTheDatabaseFailsAndKeepsTheCurrentOne()
        {
            string backup = NewFolder();
            Assert.Equal(0, Run(backup, out string log));
            File.Delete(Path.Combine(backup + group, "Mailbox Database.edb"));
            File.WriteAllText(database, "current");

            Assert.Equal(1, Run(backup, out log, "/restore"));

            Assert.Contains("Restore failed", log);
            Assert.Equal("current", File.ReadAllText(database));
        }

        [Fact]
        public void RestoreWritesBackADeletedDatabase()
        {
            string backup = NewFolder();
            Assert.Equal(0, Run(backup, out string log));
            File.Delete(database);

            Assert.Equal(0, Run(backup, out log, "/restore"));

            Assert.Equal("mailboxes", File.ReadAllText(database));
        }
    }
}
