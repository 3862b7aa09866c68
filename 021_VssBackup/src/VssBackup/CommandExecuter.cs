/*
 * Turns each Commands value into a fixed Exchange shell script and runs it on the shared
 * ExchangeShellWrapper runspace. ExecuteCommand stores the output in the public results field,
 * replacing whatever the previous command left there. ResultToString and GetPropertiesValues read
 * that field, so they describe only the latest command. The mount and restore-flag scripts are
 * limited to the local server through $env:computername, while the circular logging scripts apply
 * to every storage group that Get-StorageGroup returns.
 */
using System.Collections.Generic;
using System.Text;
using System.Management.Automation;
using NLog;
using System.Collections;

namespace VssBackup
{
    class CommandExecuter
    {
        #region Commands
        public enum Commands
        {
            DismountDatabases
            ,MountDatabases
            ,EnableCirularLogging
            ,DisableCircularLogging
            ,AllowRestoreOverwrite
            ,DisableRestoreOverwrite
            ,DatabaseNames
        }

        struct CommandStrings
        {
            /// <summary>
            /// Each script handles mailbox databases and then public folder databases as two
            /// statements separated by ';'. Only databases whose mounted state differs from the
            /// target are touched, and -confirm:$false keeps the cmdlets from prompting.
            /// </summary>
            public const string DismountDatabases = @"get-mailboxdatabase -server $env:computername -status | where {$_.mounted -eq $true} | foreach { Dismount-database $_.identity -confirm:$false};get-publicfolderdatabase -server $env:computername -status | where {$_.mounted -eq $true} | foreach { Dismount-database $_.identity -confirm:$false}";
            public const string MountDatabases = @"get-mailboxdatabase -server $env:computername -status | where {$_.mounted -eq $false} | foreach { mount-database $_.identity -confirm:$false};get-publicfolderdatabase -server $env:computername -status | where {$_.mounted -eq $false} | foreach { mount-database $_.identity -confirm:$false}";
            public const string EnableCirularLogging = "Get-StorageGroup | Set-StorageGroup -CircularLoggingEnabled:$true";
            public const string DisableCircularLogging = "Get-StorageGroup | Set-StorageGroup -CircularLoggingEnabled:$false";
            public const string AllowRestoreOverwrite = @"get-mailboxdatabase -server $env:computername -status | foreach { Set-MailboxDatabase $_.identity -AllowFileRestore:$true };get-publicfolderdatabase -server $env:computername -status | foreach { Set-PublicFolderDatabase $_.identity -AllowFileRestore:$true }";
            public const string DisableRestoreOverwrite = @"get-mailboxdatabase -server $env:computername -status | foreach { Set-MailboxDatabase $_.identity -AllowFileRestore:$false };get-publicfolderdatabase -server $env:computername -status | foreach { Set-PublicFolderDatabase $_.identity -AllowFileRestore:$false }";
            /// <summary>
            /// Lists databases on every server, not only the local one; callers read Name and
            /// StorageGroupName from each result.
            /// </summary>
            public const string DatabaseNames = "get-mailboxdatabase;get-publicfolderdatabase";
            
            public static string GetCommand(Commands cmd)
            {
                switch (cmd)
                {
                    case Commands.MountDatabases:
                        return CommandExecuter.CommandStrings.MountDatabases;
                    case Commands.DismountDatabases:
                        return CommandExecuter.CommandStrings.DismountDatabases;
                    case Commands.AllowRestoreOverwrite:
                        return CommandExecuter.CommandStrings.AllowRestoreOverwrite;
                    case Commands.DisableRestoreOverwrite:
                        return CommandExecuter.CommandStrings.DisableRestoreOverwrite;
                    case Commands.EnableCirularLogging:
                        return CommandExecuter.CommandStrings.EnableCirularLogging;
                    case Commands.DisableCircularLogging:
                        return CommandExecuter.CommandStrings.DisableCircularLogging;
                    case Commands.DatabaseNames:
                        return CommandExecuter.CommandStrings.DatabaseNames;
                }

                // Reached only for a value with no case above; the empty script is then passed on
                // to RunspaceInvoke.
                return "";
            }
        }
        #endregion

        private static Logger logger = LogManager.GetCurrentClassLogger(); 
        private ExchangeCommands.ExchangeShellWrapper ems;

        public ICollection<PSObject> results;
        
        public CommandExecuter()
        {
            ems = ExchangeCommands.ExchangeShellWrapper.Instance;
        }

        public void ExecuteCommand(CommandExecuter.Commands cmd)
        {
            string sCmd = CommandExecuter.CommandStrings.GetCommand(cmd);
            logger.Trace(sCmd);

            results = ems.RunspaceInvoke(sCmd);
        }

        /// <summary>
        /// Joins the ToString of each result with no separator, e.g. results 'DB1' and 'DB2' give
        /// 'DB1DB2'; null or empty results give an empty string.
        /// </summary>
        public string ResultToString()
        {
            StringBuilder strBlr = new StringBuilder();

            if (results != null && results.Count > 0)
            {
                foreach (PSObject result in results)
                {
                    strBlr.Append(result.ToString());
                }
            }

            return strBlr.ToString();
        }

        /// <summary>
        /// Returns a flat list with two entries per result, e.g. [DB1, SG1, DB2, SG2]. Every result
        /// must carry both Name and StorageGroupName, or the lookup fails.
        /// </summary>
        public ArrayList GetPropertiesValues()
        {
            ArrayList retValue = new ArrayList();

            if (results != null && results.Count > 0)
            {
                foreach (PSObject result in results)
                {
                    retValue.Add(result.Properties["Name"].Value.ToString());
                    retValue.Add(result.Properties["StorageGroupName"].Value.ToString());
                }
            }

            return retValue;
        }
    }
}
