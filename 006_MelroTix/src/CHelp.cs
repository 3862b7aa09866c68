/*
 * Finds the help file for the user's language under the install folder and opens it through
 * WinForms Help, either at its contents or at a numeric topic. ShowHelp builds the base path and
 * passes it to TranslateHelpPath, which adds a language suffix before handing the path to
 * Help.ShowHelp.
 */
using System;
using System.Text;
using System.Windows.Forms;
using GalmeNia;

namespace MelroTix
{
    public class CHelp
    {
        private const int LANG_GERMAN = 0x07;
        private const int LANG_ENGLISH = 0x09;
        private const int LANG_SPANISH = 0x0A;
        private const int LANG_FRENCH = 0x0C;
        private const int LANG_ITALIAN = 0x10;
        private const int LANG_DUTCH = 0x13;

        public CHelp()
        {}

        // Opens the help file of the install (in the user's language) at the topic of a page or
        // dialog; MODULE_HELP_ID opens it at its contents.
        public void ShowHelp( Control parent, HELP_ENUM nHelpID )
        {
            string help_file = TranslateHelpPath( CRegistryAccess.GetInstance().GetAppInstallFolder() + "BBHelp.chm" );

            if ( nHelpID == HELP_ENUM.MODULE_HELP_ID )
            {
                Help.ShowHelp( parent, help_file );
            }
            else
            {
                // The topic is the enum's numeric value as text, so enum values must match the
                // topic IDs in the help file.
                Help.ShowHelp( parent, help_file, HelpNavigator.TopicId, ( (int)nHelpID ).ToString() );
            }
        }

        public string TranslateHelpPath( string current_file_path )
        {
            // Masking keeps the low byte of the language ID, e.g. 0x0407 & 0xFF = 0x07, so German
            // picks "BBHelp-de.chm" in place of "BBHelp.chm".
            int app_lang = CMainClass.GetInstance().nLangID & 0xFF;
            StringBuilder new_file_path = new StringBuilder( current_file_path, 300 );

            switch ( app_lang )
            {
                case LANG_GERMAN:
                    {
                        // The index comes from the original string, which matches the builder's
                        // content before the insert, so the suffix lands just before the final
                        // dot; the path must contain a dot.
                        new_file_path.Insert( current_file_path.LastIndexOf( "." ), "-de" );
                        break;
                    }
                case LANG_ENGLISH:
                    {
                        // English, like any language not listed, keeps the path unchanged.
                        break;
                    }
                case LANG_SPANISH:
                    {
                        new_file_path.Insert( current_file_path.LastIndexOf( "." ), "-es" );
                        break;
                    }
                case LANG_FRENCH:
                    {
                        new_file_path.Insert( current_file_path.LastIndexOf( "." ), "-fr" );
                        break;
                    }
                case LANG_ITALIAN:
                    {
                        new_file_path.Insert( current_file_path.LastIndexOf( "." ), "-it" );
                        break;
                    }
                case LANG_DUTCH:
                    {
                        new_file_path.Insert( current_file_path.LastIndexOf( "." ), "-nl" );
                        break;
                    }
            }

            return new_file_path.ToString();
        }
    }
}
