/*
 * Keeps an ordered list of exclusion paths, each with a local ID and a database ID, plus a
 * separate multi-valued map from destinations to exclusion strings. Entries are addressed by
 * position: getters return null and setters do nothing for an index at or past the count.
 * UpdateProfileExclusion rewrites an ntuser*.* pattern so that its parent folder becomes the logon
 * name read from application settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalmeNia;

namespace MelroTix
{
    public class CExclusion
    {
        public List<buExclude> alExcludeList;
        /// <summary>
        /// This map is independent of alExcludeList, and ClearTabMap empties only the map.
        /// </summary>
        public MultiDictionary mdictTabs;

        public CExclusion()
        {
            alExcludeList = new List<buExclude>();
            mdictTabs = new MultiDictionary();
        }

        public void AddExclusion(String pszExclude)
        {
            buExclude stExclude = new buExclude();

            stExclude.pszExcludePath = pszExclude;

            alExcludeList.Add(stExclude);
        }

        public void RemoveExclusion(int nExcludeIndex)
        {
            alExcludeList.RemoveAt(nExcludeIndex);
        }

        public void RemoveAllExclusion()
        {
            alExcludeList.Clear();
        }

        public int ExclusionCount
        {
            get
            {
                return alExcludeList.Count;
            }
        }

        public string get_ExcludePath( int nItem )
        {
            string szEPath = null;

            // A negative nItem passes this check and makes the list throw
            // ArgumentOutOfRangeException.
            if (nItem < alExcludeList.Count)
            {
                szEPath = alExcludeList[nItem].pszExcludePath;
            }

            return szEPath;
        }

        public string get_ExclusionLocalID(int nItem)
        {
            string szELID = null;

            if ((alExcludeList.Count != 0) && (nItem < alExcludeList.Count))
            {
                szELID = alExcludeList[nItem].pszLocalID;
            }

            return szELID;
        }

        [System.Runtime.CompilerServices.IndexerName("ExclusionDatabaseID")]
        public string this[int nItem] // Database ID
        {
            get
            {
                string szEDID = null;

                if ((alExcludeList.Count != 0) && (nItem < alExcludeList.Count))
                {
                    szEDID = alExcludeList[nItem].pszDatabaseID;
                }

                return szEDID;
            }
            set
            {
                // An index at or past Count is dropped without any error.
                if ((alExcludeList.Count != 0) && (nItem < alExcludeList.Count))
                {
                    alExcludeList[nItem].pszDatabaseID = value;
                }
            }
        }

        public void set_ExclusionLocalID(int nItem, string sz)
        {
            if ((alExcludeList.Count != 0) && (nItem < alExcludeList.Count))
            {
                alExcludeList[nItem].pszLocalID = sz;
            }
        }

        public void ClearTabMap()
        {
            mdictTabs.Clear();
        }

        public void AddTabMapping(string destination, string exclusion)
        {
            mdictTabs.Add(destination, exclusion);
        }

        public IEnumerator GetMappedDestinations()
        {
            return mdictTabs.GetKeys();
        }

        public IEnumerator GetMappedExclusions(string destination)
        {
            return mdictTabs.GetValues(destination);
        }

        /// <summary>
        /// For example, C:\Users\old\ntuser*.* with a Logon value of name is cut at its last
        /// separator and then at the one before it, which keeps C:\Users\ and gives
        /// C:\Users\name\ntuser*.*.
        /// </summary>
        public string UpdateProfileExclusion(String szExclusion)
        {
            if (szExclusion.IndexOf("ntuser*.*") == -1)
            {
                return szExclusion;
            }

            int offset = szExclusion.LastIndexOf("\\");

            if (offset == -1)
            {
                return szExclusion;
            }

            char[] szArray = szExclusion.ToCharArray();
            
            string szTemp = new String(szArray, 0, offset);

            // If no separator remains, offset becomes 0 and the prefix is empty, so the result
            // starts with the logon name.
            offset = szTemp.LastIndexOf("\\") + 1;

            szArray = szTemp.ToCharArray();

            String szExc = new String(szArray, 0, offset);

            object oName = CRegistryAccess.GetInstance().GetAppValue("", "Logon", false);

            // A missing or non-string value gives null, which String.Format writes as an empty
            // string, leaving an empty folder segment.
            string szName = oName as string;

            return String.Format("{0}{1}\\ntuser*.*", szExc, szName);
        }

        public class buExclude
        {
            public String pszExcludePath;
            public String pszLocalID;
            public String pszDatabaseID;
        }

    }
}
