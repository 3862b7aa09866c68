using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using System.Globalization;

namespace MelroTix
{
    public class ShBrowse
    {
        private nint m_pMalloc = 0;
        private nint m_pidlCurrent = 0;	// current idlist
        private ArrayList m_pidlList;	// current network level idls
        private CultureInfo m_ciCult;

        public static int GetNetworkItems(string currentLevelFullPath, ArrayList displayNames, ArrayList fullPaths, ArrayList icons)
        {
            return 0;
        }
    }
}
