using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace MelroTix
{
    public class ShBrowse
    {
        private nint m_pMalloc = 0;
        private nint m_pidlCurrent = 0;	// current idlist
        private ArrayList m_pidlList;	// current network level idls
        private CultureInfo m_ciCult;

        public ShBrowse(CultureInfo ciCult)
        {
            m_ciCult = ciCult;
            m_pidlList = new ArrayList();
        }

        /// <summary>
        /// Moves the current network level as nAction says (BROWSER_NETWORK_ENUM: the network
        /// itself for NETWORK_PLACES, or for NETWORK_DOWN before any level is open; the same level
        /// again; up to the parent; down into item nIndex) and lists its items: folders (computers,
        /// shares, directories) first, then, with bWantFiles, the files that match szFilter, each
        /// group in name order. Their names and small icons go to displayNames and icons; the
        /// number of folders comes back in nFolders. Returns the number of items, or -1 if the
        /// level cannot be opened.
        /// </summary>
        public int GetNetworkLevel(int nAction, int nIndex, string szFilter, bool bWantFiles,
            ArrayList displayNames, ArrayList icons, out int nFolders)
        {
            nFolders = 0;
            nint pidlNext = 0;

            if (nAction == (int)BROWSER_NETWORK_ENUM.NETWORK_PLACES ||
                (nAction == (int)BROWSER_NETWORK_ENUM.NETWORK_DOWN && m_pidlCurrent == 0))
            {
                if (ShellApi.SHGetSpecialFolderLocation(IntPtr.Zero, ShellApi.CSIDL_NETWORK, out pidlNext) != 0)
                    return -1;
            }
            else if (nAction == (int)BROWSER_NETWORK_ENUM.NETWORK_DOWN)
            {
                if (nIndex < 0 || nIndex >= m_pidlList.Count)
                    return -1;
                pidlNext = ShellApi.ILClone((nint)m_pidlList[nIndex]);
            }
            else if (nAction == (int)BROWSER_NETWORK_ENUM.NETWORK_UP)
            {
                pidlNext = ShellApi.ILClone(m_pidlCurrent);
                ShellApi.ILRemoveLastID(pidlNext);
            }
            else
            {
                pidlNext = ShellApi.ILClone(m_pidlCurrent);
            }

            Cleanup();
            m_pidlCurrent = pidlNext;

            ShellApi.IShellFolder desktop = null;
            ShellApi.IShellFolder folder = null;
            ShellApi.IEnumIDList items = null;
            try
            {
                if (ShellApi.SHGetDesktopFolder(out desktop) != 0 ||
                    desktop.BindToObject(m_pidlCurrent, IntPtr.Zero, ref ShellApi.IID_IShellFolder, out folder) != 0 ||
                    folder.EnumObjects(IntPtr.Zero, ShellApi.SHCONTF_FOLDERS | (bWantFiles ? ShellApi.SHCONTF_NONFOLDERS : 0), out items) != 0 ||
                    items == null)
                {
                    return -1;
                }

                SortedList folders = new SortedList(new NameComparer(m_ciCult));
                SortedList files = new SortedList(new NameComparer(m_ciCult));
                nint child;
                uint fetched;
                while (items.Next(1, out child, out fetched) == 0 && fetched == 1)
                {
                    string name = ShellApi.GetDisplayName(folder, child);
                    bool isFolder = ShellApi.IsFolder(folder, child);
                    if (!folders.ContainsKey(name) && !files.ContainsKey(name) &&
                        (isFolder || szFilter == null || ShellApi.PathMatchSpecW(name, szFilter)))
                    {
                        (isFolder ? folders : files).Add(name, ShellApi.ILCombine(m_pidlCurrent, child));
                    }
                    ShellApi.FreePidl(child);
                }

                nFolders = folders.Count;
                foreach (SortedList group in new SortedList[] { folders, files })
                {
                    for (int i = 0; i < group.Count; i++)
                    {
                        nint pidl = (nint)group.GetByIndex(i);
                        m_pidlList.Add(pidl);
                        displayNames.Add(group.GetKey(i));
                        icons.Add(ShellApi.GetSmallIcon(pidl));
                    }
                }
                return m_pidlList.Count;
            }
            finally
            {
                if (items != null) Marshal.ReleaseComObject(items);
                if (folder != null) Marshal.ReleaseComObject(folder);
                if (desktop != null) Marshal.ReleaseComObject(desktop);
            }
        }

        /// <summary>
        /// The file system path of the current network level ("\\server\share\folder"), or
        /// nothing when the level is none (the network, a workgroup, a computer).
        /// </summary>
        public void GetCurrentFolderPath(StringBuilder path)
        {
            path.Append(ShellApi.GetPath(m_pidlCurrent));
        }

        /// <summary>
        /// The file system path of item nIndex of the current level, or nothing when it has none.
        /// </summary>
        public void GetNetworkItemPath(int nIndex, StringBuilder path)
        {
            if (nIndex >= 0 && nIndex < m_pidlList.Count)
                path.Append(ShellApi.GetPath((nint)m_pidlList[nIndex]));
        }

        /// <summary>
        /// Frees the item ID lists of the current level and its items.
        /// </summary>
        public void Cleanup()
        {
            foreach (nint pidl in m_pidlList)
                ShellApi.FreePidl(pidl);
            m_pidlList.Clear();
            ShellApi.FreePidl(m_pidlCurrent);
            m_pidlCurrent = 0;
        }

        /// <summary>
        /// The name the shell shows for a special folder (a CSIDL_ value), or null if there is
        /// no such folder here.
        /// </summary>
        public static string GetSpecialFolderDisplayName(int csidl)
        {
            nint pidl;
            string name = null;

            if (ShellApi.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out pidl) == 0)
            {
                ShellApi.SHFILEINFOW info = new ShellApi.SHFILEINFOW();
                if (ShellApi.SHGetFileInfoW(pidl, 0, ref info, (uint)Marshal.SizeOf(info), ShellApi.SHGFI_PIDL | ShellApi.SHGFI_DISPLAYNAME) != IntPtr.Zero)
                    name = info.szDisplayName;
                ShellApi.FreePidl(pidl);
            }
            return name;
        }

        private class NameComparer : IComparer
        {
            private CultureInfo m_ci;
            public NameComparer(CultureInfo ci) { m_ci = ci; }
            public int Compare(object x, object y)
            {
                return String.Compare((string)x, (string)y, true, m_ci);
            }
        }

        public static int GetNetworkItems(string currentLevelFullPath, ArrayList displayNames, ArrayList fullPaths, ArrayList icons)
        {
            return 0;
        }
    }
}
