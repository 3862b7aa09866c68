/*
 * Checks the files in a backup folder. GetFileList collects every file beneath the folder, and
 * Check passes each .edb and .log file to eseutil through the shared Exchange shell runspace. Each
 * check is followed by 'echo $?' as a separate invocation in the same runspace. Both outputs only
 * go to the trace log, and nothing here inspects them to decide success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Management.Automation;
using NLog;

namespace VssBackup
{
    public class CheckSnapshotConsistency
    {
        private static Logger logger = LogManager.GetCurrentClassLogger(); 
        private string BackupDir;

        private ExchangeCommands.ExchangeShellWrapper ems = ExchangeCommands.ExchangeShellWrapper.Instance;

        public CheckSnapshotConsistency(string Dir)
        {
            BackupDir = Dir;
        }

        public void RunConsistensy()
        {
            Check(GetFileList());
        }

        private void Check(IList<string> files)
        {
            foreach (string file in files)
            {
                // EndsWith is case-sensitive here, so a file such as 'Mail.EDB' is neither checked
                // nor logged.
                if(file.EndsWith(".edb"))
                {
                    logger.Trace(RunProcess("eseutil /k /i", file));
                    logger.Trace(RunProcess("echo $?"));
                }
                else if (file.EndsWith(".log"))
                {
                    logger.Trace(RunProcess("eseutil /k", file));
                    logger.Trace(RunProcess("echo $?"));
                }
            }
        }

        private string RunProcess(string cmd)
        {
            logger.Trace("Running: " + cmd);

            ICollection<PSObject> pshell_results = ems.RunspaceInvoke(cmd);
            StringBuilder stbuilder = new StringBuilder();

            foreach (PSObject result in pshell_results)
            {
                stbuilder.AppendLine(result.ToString());
            }

            return stbuilder.ToString();
        }

        private string RunProcess(string cmd, string file)
        {
            string quotedFile = QuoteLiteral(file);

            logger.Trace("Running: " + cmd + " " + quotedFile);

            ICollection<PSObject> pshell_results = ems.RunspaceInvoke(cmd + " " + quotedFile);
            StringBuilder stbuilder = new StringBuilder();

            foreach (PSObject result in pshell_results)
            {
                stbuilder.AppendLine(result.ToString());
            }

            return stbuilder.ToString();
        }

        /// <summary>
        /// Builds a single-quoted PowerShell literal so that spaces and '$' in a path are neither
        /// split nor expanded. Every single-quote character is doubled, including the curly
        /// variants PowerShell also accepts as quotes, e.g. C:\B\it's.edb becomes 'C:\B\it''s.edb'.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            StringBuilder quoted = new StringBuilder("'");

            foreach (char ch in value)
            {
                if (ch == '\'' || ch == '\u2018' || ch == '\u2019' || ch == '\u201A' || ch == '\u201B')
                    quoted.Append(ch);

                quoted.Append(ch);
            }

            return quoted.Append('\'').ToString();
        }
        

        /// <summary>
        /// Returns an empty list when the folder does not exist. Otherwise it walks the folder one
        /// level at a time: Bk holding a.edb and Sub\b.log gives a.edb on the first pass and b.log
        /// on the second, then stops when a pass finds no subfolders.
        /// </summary>
        private IList<string> GetFileList()
        {
            IList<string> files = new List<string>();

            if (!Directory.Exists(BackupDir))
                return files;

            IList<string> dirList = new List<string>();
            dirList.Add(BackupDir);

            IList<string> inDirs = ProcessDirs(dirList, ref files);
            while (inDirs.Count > 0)
                inDirs = ProcessDirs(inDirs, ref files);

            return files;
        }

        /// <summary>
        /// Adds the files of every given folder to files and returns their direct subfolders as the
        /// next level to scan.
        /// </summary>
        private IList<string> ProcessDirs(IList<string> dirNames, ref IList<string> files)
        {
            IList<string> inDirs = new List<string>();

            foreach (string dir in dirNames)
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    files.Add(file);
                }

                foreach (string inDayDir in Directory.GetDirectories(dir))
                {
                    inDirs.Add(inDayDir);
                }
            }

            return inDirs;
        }
    }
}
