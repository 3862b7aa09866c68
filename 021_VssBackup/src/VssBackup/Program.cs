/*
 * Parses the command line, then runs either a restore, or a backup followed by a consistency check
 * of the backup folder. It returns 0 on success and 1 on bad arguments or any exception. Before
 * either run it records whether circular logging was on, and the finally block turns it back on in
 * that case, whether or not the run failed.
 */
using Alphaleonis.Win32.Vss;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Management.Automation;
using ExchangeCommands;
using System;
using NLog;

namespace VssBackup
{
    public class Win32
    {
        [DllImport("Kernel32.dll", EntryPoint = "CopyFile")]
        public static extern bool CopyFile(string lpExistingFileName,
                                            string lpNewFileName,
                                            bool bFailIfExists);
    }    

    class Program
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        // Started by MelroTix's CUtil.ExecuteVssExchange as BBVssExchange.exe " /<backupPath> ":
        // backs Exchange up into that folder and checks the copy; with /restore as well, restores
        // Exchange from it. Circular logging, which both turn off, is left as it was.
        static int Main(string[] args)
        {
            string backupPath = null;
            bool restore = false;

            // '/restore' is matched case-insensitively. Any other argument starting with '/' sets
            // the path, and the last one wins, e.g. '/D:\Bk /restore' gives D:\Bk with restore on.
            foreach (string arg in args)
            {
                if (arg.Equals("/restore", StringComparison.OrdinalIgnoreCase))
                    restore = true;
                else if (arg.StartsWith("/"))
                    backupPath = arg.Substring(1);
            }

            if (backupPath == null || backupPath == "")
            {
                Console.Error.WriteLine("Usage: BBVssExchange /<backup folder> [/restore]");
                return 1;
            }

            // Skipped when IsExchangeServer2003 returns true. When any one storage group has
            // circular logging enabled, the finally block enables it on every storage group.
            bool circularLogging = !Utils.IsExchangeServer2003() && CircularLoggingEnabled();

            try
            {
                if (restore)
                {
                    new RestoreExchange(backupPath).ProcessRestore();
                }
                else
                {
                    new BackupExchange(backupPath).ProcessBackup();

                    Utils.TraceMessage(logger, "Checking snapshot consistency");
                    new CheckSnapshotConsistency(backupPath).RunConsistensy();
                }
                return 0;
            }
            catch (Exception ex)
            {
                logger.Error((restore ? "Restore" : "Backup") + " failed: " + ex.Message);
                return 1;
            }
            finally
            {
                if (circularLogging)
                {
                    Utils.TraceMessage(logger, "Enabling Circular logging");
                    new CommandExecuter().ExecuteCommand(CommandExecuter.Commands.EnableCirularLogging);
                }
            }
        }

        private static bool CircularLoggingEnabled()
        {
            try
            {
                // Compares the property's text with 'True', the form Boolean.ToString produces;
                // any exception is traced and counted as disabled.
                foreach (PSObject group in ExchangeShellWrapper.Instance.RunspaceInvoke("Get-StorageGroup"))
                    if (group.Properties["CircularLoggingEnabled"].Value.ToString() == "True")
                        return true;
            }
            catch (Exception ex)
            {
                Utils.TraceException(logger, ex);
            }
            return false;
        }
    }
}
