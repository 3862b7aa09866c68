/*
 * Holds shared helpers for the VSS code: joining VSS file lists into one string, finding the
 * Exchange writer in a session's writer metadata, splitting and remapping file paths, writing
 * framed trace output through a caller's NLog logger, and testing a setup build value in the
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NLog;
using Alphaleonis.Win32.Vss;

namespace VssBackup
{
    static class Utils
    {
        /// <summary>
        /// Joins the file specifications with the delimiter between them and none after the last,
        /// e.g. 'mail.edb' and 'E00.log' with ' , ' give 'mail.edb , E00.log'; an empty list gives
        /// an empty string.
        /// </summary>
        public static string Implode(IList<VssWMFileDescription> input, string delimiter)
        {
            if (input.Count == 0)
                return String.Empty;
            else if (input.Count == 1)
                return input[0].FileSpecification.ToString();
            else
            {
                StringBuilder strBuild = new StringBuilder();

                for (int i = 0; i < input.Count - 1; i++)
                    strBuild.AppendFormat("{0}{1}", input[i].FileSpecification, delimiter);

                strBuild.Append(input[input.Count - 1].FileSpecification);

                return strBuild.ToString();
            }
        }

        /// <summary>
        /// Path and FileName are concatenated with no separator added, so each Path must already
        /// end in one for the result to read as a full path.
        /// </summary>
        internal static string Implode(IList<VssPartialFileInfo> input, string delimiter)
        {
            if (input.Count == 0)
                return String.Empty;
            else if (input.Count == 1)
                return input[0].Path.ToString() + input[0].FileName.ToString();
            else
            {
                StringBuilder strBuild = new StringBuilder();

                for (int i = 0; i < input.Count - 1; i++)
                    strBuild.AppendFormat("{0}{1}", input[i].Path.ToString() + input[i].FileName, delimiter);

                strBuild.Append(input[input.Count - 1].Path.ToString() + input[input.Count - 1].FileName);

                return strBuild.ToString();
            }
        }

        /// <summary>
        /// Returns the index of the first writer whose name equals the Exchange writer name
        /// exactly, or -1 when none does, so callers must check before indexing.
        /// </summary>
        public static int GetExchangeWriterMetadataIndex(IVssBackupComponents VssBackupComp)
        {
            for (int i = 0; i < VssBackupComp.WriterMetadata.Count; i++)
            {
                if (VssBackupComp.WriterMetadata[i].WriterName == "Microsoft Exchange Writer")
                {
                    return i;
                }
            }

            return -1;
        }

        public static string GetFileName(string fullFileName)
        {
            // Mono lists a folder's files with '/' after the folder's name.
            int lastPos = fullFileName.LastIndexOfAny(new char[] { '\\', '/' });

            // When no separator is found, LastIndexOfAny gives -1 and the whole string is
            // returned; 'C:\a\b.edb' gives 'b.edb'.
            return fullFileName.Substring(lastPos + 1);
        }

        public static void TraceComponent(Logger logger, IVssWMComponent component, string message)
        {
            if (message != "")
            {
                logger.Trace(message);                
            }
            
            logger.Trace("");
            logger.Trace("Component Caption = " + component.Caption);
            logger.Trace(" - Component Component name = " + component.ComponentName);
            logger.Trace(" - " + Utils.Implode(component.Files, " , "));
            logger.Trace(" - Component Logical Path = " + component.LogicalPath);
            logger.Trace(" - Component Selectable for Backup = " + component.Selectable.ToString());
            logger.Trace(" - Component Selectable for Restore = " + component.SelectableForRestore.ToString());
            logger.Trace("");            
        }

        public static void TraceMessage(Logger logger, string message)
        {
            // An empty message logs nothing; a null message is not equal to "" and logs a line of
            // dashes only.
            if (message != "")
            {
                logger.Trace("");
                logger.Trace("----------" + message + "----------");
                logger.Trace("");
            }
        }

        public static void TraceException(Logger logger, Exception e)
        {
            logger.Trace("");
            logger.Trace("---------- Exception ----------");
            logger.Trace("");
            logger.Trace(e.Message);
            // Only the outer exception's message and stack trace are written.
            logger.Trace("\r\n" + e.StackTrace);
        }

        public static void TraceWriterMetadata(Logger logger, IVssExamineWriterMetadata WriterMetadata, string message)
        {
            logger.Trace("");
            logger.Trace("------- " + message + " ------");
            logger.Trace("---M--- WriterName = " + WriterMetadata.WriterName.ToString());
            logger.Trace("---M--- WriterId = " + WriterMetadata.WriterId.ToString());
        }

        public static string CreateBackupFilePathFromOriginal(string backupFolder, string originalFilePath)
        {
            // Drops the drive letter and colon and appends the rest, e.g. 'D:\Bk' and
            // 'E:\Db\a.edb' give 'D:\Bk\Db\a.edb'. The folder is concatenated directly, so it
            // should carry no trailing separator.
            return backupFolder + originalFilePath.Substring(2);
        }

        public static bool IsExchangeServer2003()
        {
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine;

            try
            {
                // A missing key makes OpenSubKey return null and the next call throw, which the
                // catch turns into false; a value that is not a number ends the same way.
                rk = rk.OpenSubKey(@"SOFTWARE\Microsoft\Exchange\Setup\");
                object o = rk.GetValue("NewestBuild", "");

                // The three listed strings are tested first; after that, any NewestBuild value
                // that parses below 10000 also returns true.
                if (o.ToString() == "6944" || o.ToString() == "7226" || o.ToString() == "7638" || int.Parse(o.ToString()) < 10000)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
