/*
 * The errors that the registry, backup and other steps report, and the messages that tell the user
 * of them. stRegError.nError is one of RegErrors; HandleBackupError takes one of BackupErrors.
 */
using System;
using System.Windows.Forms;

namespace GalmeNia
{
    public class stRegError : Exception
    {
        public int nError;
        public string szRegPath;
        public string szRegValue;
    }

    public class CErrors
    {
        public void HandleRegistryError(stRegError error)
        {
            Show(string.Format("Registry error {0} ({1}) at {2} {3}", error.nError, (RegErrors)error.nError, error.szRegPath, error.szRegValue));
        }

        public void HandleBackupError(int nError, string detail)
        {
            Show(string.Format("Backup error {0} ({1}) {2}", nError, (BackupErrors)nError, detail));
        }

        public void HandleMiscError(string message)
        {
            Show(message);
        }

        private static void Show(string message)
        {
            string title = null;
            try
            {
                title = ResourceLoader.GetInstance().LoadUntranslatedString("BAPP0001");
            }
            catch (Exception)
            {
            }
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
