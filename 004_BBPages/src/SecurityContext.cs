/*
 * Wizard context for the security wizard, reporting ID 3 and the name "SecurityWizard". Each
 * instance reads the "BlockSecurityRemoval" registry flag once when constructed. Static helpers
 * turn a password status code or a device's prompt and reminder settings into localized display
 * text. Cancelling the wizard flushes registered backup options, with registry errors passed to
 * the host.
 */
using System;
using System.Windows.Forms;

namespace BBPages
{
        public class SecurityContext: CyvaTix.WizardContext
        {
            /// <summary>
            /// Read once in the constructor; later registry changes do not update it.
            /// </summary>
            public bool m_bBlockSecurityRemove = false;
            private ListViewItem m_currentItem = null;
            /// <summary>
            /// Static, so shared by all instances and kept for the life of the process.
            /// </summary>
            static public bool s_passwordSetThisSession = false;
            static public bool s_optionsVisited = false;

            public SecurityContext()
            {
                m_bBlockSecurityRemove = GetBlockSecurityRemoveSetting();
            }

            /// <summary>
            /// Returns null when no context is current or when the current context is of another
            /// type, since the as-cast yields null.
            /// </summary>
            static public SecurityContext GetCurrentAs()
            {
                SecurityContext ctx = null;
                CyvaTix.WizardContext current = CyvaTix.PageManager.GetInstance().GetCurrentContext();
                if (null != current) 
                {
                    ctx = current as SecurityContext;
                }
                return ctx;
            }

            public bool GetBlockSecurityRemoveSetting()
            {
                GalmeNia.CRegistryAccess accessor = GalmeNia.CRegistryAccess.GetInstance();

                bool bValue = false;
                Object regValue = accessor.GetAppValue("Settings\\Setup", "BlockSecurityRemoval", false);
                if (regValue != null)
                {
                    // Only the exact, case-sensitive string "YES" gives true; any other value, or
                    // a missing one, gives false.
                    bValue = regValue.Equals("YES") ? true : false;
                }
                return bValue;
            }

            /// <summary>
            /// Only the codes -1 to 3 map to a string; any other code, such as 4, returns null.
            /// </summary>
            static public string GetSecurityString(int nPasswordStatus)
            {
                string strSecurity = null;
                GalmeNia.ResourceLoader resLoader = GalmeNia.ResourceLoader.GetInstance();
                if (nPasswordStatus == -1)
                {
                    strSecurity = resLoader.LoadString("CCPW0003");
                }
                else if (nPasswordStatus == 0)
                {
                    strSecurity = resLoader.LoadString("DUPB0082");
                }
                else if (nPasswordStatus == 1)
                {
                    strSecurity = resLoader.LoadString("CCPW0004");
                }
                else if (nPasswordStatus == 2)
                {
                    strSecurity = resLoader.LoadString("CCPW0006");
                }
                else if (nPasswordStatus == 3)
                {
                    strSecurity = resLoader.LoadString("CCPW0007");
                }

                return strSecurity;
            }

            static public string GetSecurityOptionString(MelroTix.CDevice pDevice)
            {
                string strSecurity;
                GalmeNia.ResourceLoader resLoader = GalmeNia.ResourceLoader.GetInstance();
                MelroTix.CMainClass mainClass = MelroTix.CMainClass.GetInstance();

                // pDevice must not be null, since its fields are read directly.
                if (pDevice.bPasswordPrompt)
                {
                    strSecurity = resLoader.LoadString("CCPW0022");
                }
                else
                {
                    strSecurity = resLoader.LoadString("CCPW0008");
                }

                if (pDevice.nReminderQuestion != 0)
                {
                    // Example: with a password prompt and a reminder question, the result is the
                    // prompt text, a comma and space, then the reminder text.
                    strSecurity = string.Format( "{0}, {1}", strSecurity, resLoader.LoadString( "CCPW0009" ) );
                }

                return strSecurity;
            }

            public override int GetWizardID()
            {
                return 3;
            }
            public override string GetWizardName()
            {
                return "SecurityWizard";
            }
            public override void OnWizardCanceled()
            {
                // If the user canceled, clear out any registered backup options.
                try
                {
                    // Only stRegError is caught and handed to the host; other exceptions propagate
                    // to the caller.
                    MelroTix.CMainClass.GetInstance().FlushRegisteredBackupOptions();
                }
                catch (GalmeNia.stRegError r)
                {
                    CyvaTix.WizardApp.GetApp().GetHost().HandleError(r);
                }
            }

            public ListViewItem CurrentListViewItem
            {
                get
                {
                    return m_currentItem;
                }
                set
                {
                    m_currentItem = value;
                }
            }


        }

}
