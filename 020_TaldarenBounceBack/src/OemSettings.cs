/*
 * Gives the settings screen typed access to four product settings kept in the registry. The
 * constructor builds BBAppSettings and reads the interval and the backup hour from its Settings
 * subkey, using defaults when they are missing. Setters write back only when the value changes,
 * opening Settings for writing each time and closing it again. The enabled flag and the language
 * are read from the main key itself. Two methods launch the help file and the uninstaller.
 */
using System;

namespace Taldaren.BounceBack
{
    public class OemSettings
    {
        // Constants
        public const int CDP_MIN = 1;
        /// <summary>
        /// The allowed range is 1 to 60 inclusive; 60 also serves as the fallback for any
        /// out-of-range value.
        /// </summary>
        public const int CDP_MAX = 60;

        // Member variables
        private bool m_24HourClock;
        private BBAppSettings m_bbSettings;
        /// <summary>
        /// These defaults stand whenever the registry lacks a value or the Settings subkey cannot
        /// be opened.
        /// </summary>
        private int m_regBackupTime = 12;
        private int m_cdpInterval = CDP_MAX;
        private int m_cdpStatus = 1;

        //-----------------------------------------------------------------------
        // Constructor
        //-----------------------------------------------------------------------
        public OemSettings()
        {
            m_bbSettings = new BBAppSettings();

            // Setup the BB app registry details
            TaldarenRegistry bbReg = (m_bbSettings.BBRegistry != null) ? m_bbSettings.BBRegistry.OpenSubKey("Settings", false) : null;
            if (bbReg != null)
            {
                // A stored value of "abc" parses to 0, which the range check below turns into 60.
                bbReg.GetValueInt("BackgroundMinutes", ref m_cdpInterval, OemSettings.CDP_MAX);
                bbReg.GetValueInt("RegistryScheduledHour", ref m_regBackupTime, 12);
                bbReg.Close();
            }

            // Sanity 
            if (m_cdpInterval < OemSettings.CDP_MIN || m_cdpInterval > OemSettings.CDP_MAX)
                m_cdpInterval = OemSettings.CDP_MAX;

            // Setup the default clock format
            int language = 1033;
            // LangID comes from the main key, not Settings. A missing value or key defaults to
            // 1033, and a non-numeric one becomes 0, which selects the 24-hour clock.
            if (m_bbSettings.BBRegistry != null)
                m_bbSettings.BBRegistry.GetValueInt("LangID", ref language, 1033);
            m_24HourClock = (language != 1033); // US English
        }

        //-----------------------------------------------------------------------
        // Public properties
        //-----------------------------------------------------------------------
        public int CdpInterval
        {
            get { return m_cdpInterval; }
            set 
            {
                // The comparison runs before the range check, so setting 75 when the current value
                // is 60 still saves 60.
                if (value != m_cdpInterval)
                {
                    // Out-of-range input is replaced with 60, not moved to the nearer bound: both
                    // 0 and 75 become 60.
                    if (value < OemSettings.CDP_MIN || value > OemSettings.CDP_MAX)
                        m_cdpInterval = OemSettings.CDP_MAX;
                    else
                        m_cdpInterval = value;

                    // Save setting to the registry
                    TaldarenRegistry bbReg = (m_bbSettings.BBRegistry != null) ? m_bbSettings.BBRegistry.OpenSubKey("Settings", true) : null;
                    if (bbReg != null)
                    {
                        bbReg.SetValue("BackgroundMinutes", m_cdpInterval);
                        bbReg.Close();
                    }
                }
            }
        }

        public bool CdpEnabled
        {
            get 
            {
                // Each read refreshes the cached status, so the setter compares against the last
                // value seen. Any non-zero value, such as 2, counts as enabled.
                if (m_bbSettings.BBRegistry != null)
                    m_bbSettings.BBRegistry.GetValueInt("CDP", ref m_cdpStatus, 1);
                return (m_cdpStatus != 0);
            }
            set 
            {
                int intValue
                    = value == true ? 1 : 0;

                // After reading 2, setting true gives 1, which differs from 2, so 1 is written.
                if (intValue != m_cdpStatus)
                {
                    m_cdpStatus = intValue;
                    // Unlike the other settings, this one is written to the main key rather than
                    // to Settings.
                    TaldarenRegistry bbReg = (m_bbSettings.BBRegistry != null) ? m_bbSettings.BBRegistry.OpenSubKey(string.Empty, true) : null;
                    if (bbReg != null)
                    {
                        bbReg.SetValue("CDP", m_cdpStatus);
                        bbReg.Close();
                    }
                }
            }
        }

        public bool MilitaryTime
        {
            get { return m_24HourClock; }
        }

        public int RegistryBackupTime
        {
            get { return m_regBackupTime; }
            set
            {
                // The hour is stored as given, with no range check.
                if (value != m_regBackupTime)
                {
                    m_regBackupTime = value;

                    // Save setting to the registry
                    TaldarenRegistry bbReg = (m_bbSettings.BBRegistry != null) ? m_bbSettings.BBRegistry.OpenSubKey("Settings", true) : null;
                    if (bbReg != null)
                    {
                        bbReg.SetValue("RegistryScheduledHour", m_regBackupTime);
                        bbReg.Close();
                    }
                }
            }
        }

        //-----------------------------------------------------------------------
        // Public methods
        //-----------------------------------------------------------------------
        public bool OpenHelp()
        {
            bool status
                = false;

            // An empty AppPath makes Combine return just the file name, which is then looked up
            // relative to the current directory.
            string helpFile
                = System.IO.Path.Combine(m_bbSettings.AppPath, "BBHelp.chm");

            if (System.IO.File.Exists(helpFile) == true)
            {
                System.Diagnostics.Process process
                    = new System.Diagnostics.Process();

                process.StartInfo.FileName = helpFile;
                // The file is started directly, so the shell opens it with the viewer that handles
                // its type. Exceptions from Start are not caught.
                status = process.Start();
            }
            return status;
        }

        public bool UninstallBounceBack()
        {
            bool status
                = false;

            // The uninstaller is expected in the Windows system directory, not in the install
            // folder.
            string uninstaller
                = System.IO.Path.Combine(
                System.Environment.SystemDirectory, "BBUninstall.exe");

            if (System.IO.File.Exists(uninstaller) == true)
            {
                System.Diagnostics.Process process
                    = new System.Diagnostics.Process();

                process.StartInfo.FileName = uninstaller;
                status = process.Start();
            }
            return status;
        }
    }
}
