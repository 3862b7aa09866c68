/*
 * Picks and opens registration, upgrade or trial web pages, using addresses and flags read from
 * the "Web URLs" section of an INI file in the install folder. GetRegPromptString reads one key
 * from that file. OpenWebURL maps its argument to a key and falls back to a built-in address when
 * the value is empty. It then checks for an internet connection and opens the page in a browser.
 * The m_bOKclicked flag ties OK, OpenWebURL and Reset together, so the register page opens only
 * once until Reset clears it.
 */
namespace MelroTix
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security.Permissions;
    using System.Text;
    using System.Windows.Forms;
    using GalmeNia;

    public class CRegistration
    {
        /// <summary>
        /// Set by the first register-path call to OpenWebURL, and cleared only by the constructor
        /// and Reset.
        /// </summary>
        private bool m_bOKclicked;

        public CRegistration()
        {
            this.m_bOKclicked = false;
        }

        public REGISTRATION_ENUM Cancel()
        {
            return REGISTRATION_ENUM.REGISTRATION_CANCEL;
        }

        private void GetRegPromptString(string szAppName, string szKeyName, StringBuilder sbReturnedString)
        {
            // The install folder and the resource string are joined directly, with no separator
            // inserted between them.
            string path = string.Format(CultureInfo.InvariantCulture, "{0}{1}", new object[] { CRegistryAccess.GetInstance().GetAppInstallFolder(), ResourceLoader.GetInstance().LoadUntranslatedString("BAPP0030") });
            if (File.Exists(path))
            {
                StringBuilder builder = new StringBuilder(500);
                builder.Append(path);
                // Reads at most 500 characters into the caller's buffer, with no default value.
                MelroTix.NativeMethods.GetPrivateProfileString(szAppName, szKeyName, null, sbReturnedString, 500, builder);
            }
            else
            {
                // Appending an empty string leaves the buffer empty, so OpenWebURL falls back to
                // its default address when the file is missing.
                sbReturnedString.Append("");
            }
        }

        public REGISTRATION_ENUM GetUpgradeOrUpdateButton()
        {
            StringBuilder sbReturnedString = new StringBuilder(500);
            this.GetRegPromptString("Web URLs", "update", sbReturnedString);
            // Only an exact, case-sensitive "YES" selects update; a missing file or key gives
            // upgrade.
            if (string.Compare(sbReturnedString.ToString(), "YES") == 0)
            {
                return REGISTRATION_ENUM.REGISTRATION_UPDATE;
            }
            return REGISTRATION_ENUM.REGISTRATION_UPGRADE;
        }

        private void LaunchExplorer(string szUrl)
        {
            try
            {
                Process.Start("IExplore.exe", szUrl);
            }
            catch (Exception)
            {
                // If starting IExplore.exe throws, the URL goes to the shell so its registered
                // handler opens it.
                Process process2 = new Process();
                process2.StartInfo.UseShellExecute = true;
                process2.StartInfo.FileName = szUrl;
                if (process2.Start())
                {
                    process2.Close();
                }
            }
        }

        public REGISTRATION_ENUM OK()
        {
            // The flag is set inside OpenWebURL before the connection check, so later calls return
            // OK even after a no-internet result.
            if (!this.m_bOKclicked)
            {
                return this.OpenWebURL(1);
            }
            return REGISTRATION_ENUM.REGISTRATION_OK;
        }

        public REGISTRATION_ENUM OpenWebURL(int nReg)
        {
            StringBuilder sbReturnedString;
            REGISTRATION_ENUM registration_enum = REGISTRATION_ENUM.REGISTRATION_DO_NOTHING;
            sbReturnedString = new StringBuilder(500);
            // An nReg of 1 reads "register", 0 reads "upgrade", and any other value reads "trial".
            if (nReg == 1)
            {
                this.GetRegPromptString("Web URLs", "register", sbReturnedString);
            }
            else if (nReg == 0)
            {
                this.GetRegPromptString("Web URLs", "upgrade", sbReturnedString);
            }
            else
            {
                this.GetRegPromptString("Web URLs", "trial", sbReturnedString);
            }
            string str = (sbReturnedString.Length != 0) ? sbReturnedString.ToString() : "http://www.vendor-products.example";
            if (nReg == 1)
            {
                // On a repeat register call the INI is still read, but no page opens.
                if (this.m_bOKclicked)
                {
                    return REGISTRATION_ENUM.REGISTRATION_OK;
                }
                this.m_bOKclicked = true;
            }
            IntPtr pfdwConnections = IntPtr.Zero;
            // A zero result means no connection is reported, and the user sees an error box.
            if (MelroTix.NativeMethods.InternetGetConnectedState(pfdwConnections, 0) == 0)
            {
                ResourceLoader instance = ResourceLoader.GetInstance();
                MessageBox.Show(instance.LoadString("DUPB0099"), instance.LoadUntranslatedString("BAPP0001"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return REGISTRATION_ENUM.REGISTRATION_NO_INTERNET;
            }
            // Upgrade and trial calls still open the page but return REGISTRATION_DO_NOTHING.
            if (nReg == 1)
            {
                registration_enum = REGISTRATION_ENUM.REGISTRATION_REGISTER;
            }

            this.LaunchExplorer(str);
            return registration_enum;
        }

        public void Reset()
        {
            this.m_bOKclicked = false;
        }

        public REGISTRATION_ENUM RegInfo()
        {
            return this.OpenWebURL(0);
        }
    }
}
