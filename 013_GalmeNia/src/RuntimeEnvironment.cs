/*
 * The running program's environment: its main window, the suite and program names that skin keys
 * are built from, the names of its resource files, and the scale of its windows. The scale follows
 * the user's Settings\ScreenResolution option (1 = 100%, 2 = 125%, 3 = 150%, 4 = 200%); ChangeScale
 * reads it again and tells the main window through ScaleChanged.
 */
using System;
using System.Windows.Forms;

namespace GalmeNia
{
    public class RuntimeEnvironment
    {
        public delegate void ScaleChangedHandler();

        /// <summary>Raised by ChangeScale, so that the main window lays itself out again.</summary>
        public event ScaleChangedHandler ScaleChanged;

        private static RuntimeEnvironment s_instance;
        private static readonly float[] s_resolutionScales = { 1.0f, 1.25f, 1.5f, 2.0f };

        public static Form MainForm;
        public static string SuiteName;
        public static string AppName;
        public static float ScaleX = 1.0f;
        public static float ScaleY = 1.0f;

        /// <summary>Folder under the program's folder that holds the skin's resource file.</summary>
        public static string SkinFolder;
        /// <summary>Base name of the resource files: skin, Strings (translated), Untranslated.</summary>
        public static string ResourceBaseName;

        public static string StringsFileBaseName
        {
            get { return ResourceBaseName + ".Strings"; }
        }

        public static string UntranslatedFileBaseName
        {
            get { return ResourceBaseName + ".Untranslated"; }
        }

        public static RuntimeEnvironment GetInstance()
        {
            if (s_instance == null)
                s_instance = new RuntimeEnvironment();
            return s_instance;
        }

        /// <summary>
        /// Sets up the environment before any resource is loaded.
        /// </summary>
        /// <param name="mainForm">The program's main window.</param>
        /// <param name="uiVariant">Variant tag of the skin's images, or null.</param>
        /// <param name="suiteName">First part of every skin key, e.g. BounceBack.</param>
        /// <param name="companyName">The maker's name.</param>
        /// <param name="skinFolder">Folder of the skin's resource file, under the program's folder.</param>
        /// <param name="resourceBaseName">Base name of the resource files.</param>
        /// <param name="appName">Second part of the program's own skin keys, e.g. BBControlCenter.</param>
        public static void Initialize(Form mainForm, string uiVariant, string suiteName, string companyName,
                                      string skinFolder, string resourceBaseName, string appName)
        {
            MainForm = mainForm;
            SuiteName = suiteName;
            AppName = appName;
            SkinFolder = skinFolder;
            ResourceBaseName = resourceBaseName;
            GetInstance().ReadScale();
            if (uiVariant != null)
                ResourceLoader.GetInstance().SetUIVariant(uiVariant);
        }

        public bool IsHighDPI()
        {
            return ScaleX != 1.0f || ScaleY != 1.0f;
        }

        public bool IsCustomScaling()
        {
            return IsHighDPI();
        }

        /// <summary>
        /// Takes the scale from the screen resolution option again and has the main window follow.
        /// </summary>
        public void ChangeScale()
        {
            ReadScale();
            if (ScaleChanged != null)
                ScaleChanged();
        }

        private void ReadScale()
        {
            int resolution = 1;
            try
            {
                object value = CRegistryAccess.GetInstance().GetAppValue("Settings", "ScreenResolution", false);
                if (value != null)
                    resolution = Convert.ToInt32(value);
            }
            catch (stRegError)
            {
            }
            if (resolution < 1 || resolution > s_resolutionScales.Length)
                resolution = 1;
            ScaleX = ScaleY = s_resolutionScales[resolution - 1];
        }
    }
}
