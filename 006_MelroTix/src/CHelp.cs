using BCDLib;
using System;
using System.Text;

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

        public string TranslateHelpPath( string current_file_path )
        {
            int app_lang = CMainClass.GetInstance().nLangID & 0xFF;
            StringBuilder new_file_path = new StringBuilder( current_file_path, 300 );

            switch ( app_lang )
            {
                case LANG_GERMAN:
                    {
                        new_file_path.Insert( (int)current_file_path.LastIndexOf( "." ), "-de" );
                        break;
                    }
                case LANG_ENGLISH:
                    {
                        break;
                    }
                case LANG_SPANISH:
                    {
                        new_file_path.Insert( (int)current_file_path.LastIndexOf( "." ), "-es" );
                        break;
                    }
                case LANG_FRENCH:
                    {
                        new_file_path.Insert( (int)current_file_path.LastIndexOf( "." ), "-fr" );
                        break;
                    }
                case LANG_ITALIAN:
                    {
                        new_file_path.Insert( (int)current_file_path.LastIndexOf( "." ), "-it" );
                        break;
                    }
                case LANG_DUTCH:
                    {
                        new_file_path.Insert( (int)current_file_path.LastIndexOf( "." ), "-nl" );
                        break;
                    }
            }

            return new_file_path.ToString();
        }
    }
}
