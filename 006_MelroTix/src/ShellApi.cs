using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace MelroTix
{
	/// <summary>
	/// The shell calls behind the file system tree and the item browser: item ID lists (PIDLs)
	/// of special folders and of the network, their folders' children, display names, paths and
	/// icons of the system image list.
	/// </summary>
	internal static class ShellApi
	{
		public const uint SHGFI_ICON				= 0x000000100;
		public const uint SHGFI_DISPLAYNAME			= 0x000000200;
		public const uint SHGFI_SYSICONINDEX		= 0x000004000;
		public const uint SHGFI_SMALLICON			= 0x000000001;
		public const uint SHGFI_PIDL				= 0x000000008;
		public const uint SHGFI_USEFILEATTRIBUTES	= 0x000000010;

		public const uint FILE_ATTRIBUTE_DIRECTORY	= 0x00000010;
		public const uint FILE_ATTRIBUTE_NORMAL		= 0x00000080;

		public const int CSIDL_NETWORK				= 0x0012;

		// IShellFolder::EnumObjects flags and GetAttributesOf/GetDisplayNameOf values.
		public const int SHCONTF_FOLDERS			= 0x0020;
		public const int SHCONTF_NONFOLDERS			= 0x0040;
		public const uint SFGAO_FOLDER				= 0x20000000;
		public const uint SHGDN_NORMAL				= 0;

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SHFILEINFOW
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214E6-0000-0000-C000-000000000046")]
		public interface IShellFolder
		{
			[PreserveSig] int ParseDisplayName(IntPtr hwnd, IntPtr pbc, [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName, ref uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);
			[PreserveSig] int EnumObjects(IntPtr hwnd, int grfFlags, out IEnumIDList ppenumIDList);
			[PreserveSig] int BindToObject(IntPtr pidl, IntPtr pbc, [In] ref Guid riid, out IShellFolder ppv);
			[PreserveSig] int BindToStorage(IntPtr pidl, IntPtr pbc, [In] ref Guid riid, out IntPtr ppv);
			[PreserveSig] int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);
			[PreserveSig] int CreateViewObject(IntPtr hwndOwner, [In] ref Guid riid, out IntPtr ppv);
			[PreserveSig] int GetAttributesOf(uint cidl, [In] ref IntPtr apidl, ref uint rgfInOut);
			[PreserveSig] int GetUIObjectOf(IntPtr hwndOwner, uint cidl, [In] ref IntPtr apidl, [In] ref Guid riid, IntPtr rgfReserved, out IntPtr ppv);
			[PreserveSig] int GetDisplayNameOf(IntPtr pidl, uint uFlags, IntPtr pName);
			[PreserveSig] int SetNameOf(IntPtr hwnd, IntPtr pidl, [MarshalAs(UnmanagedType.LPWStr)] string pszName, uint uFlags, out IntPtr ppidlOut);
		}

		[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F2-0000-0000-C000-000000000046")]
		public interface IEnumIDList
		{
			[PreserveSig] int Next(uint celt, out IntPtr rgelt, out uint pceltFetched);
			[PreserveSig] int Skip(uint celt);
			[PreserveSig] int Reset();
			[PreserveSig] int Clone(out IEnumIDList ppenum);
		}

		public static Guid IID_IShellFolder = new Guid("000214E6-0000-0000-C000-000000000046");

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SHGetFileInfoW(string pszPath, uint dwFileAttributes, ref SHFILEINFOW psfi, uint cbFileInfo, uint uFlags);

		[DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "SHGetFileInfoW")]
		public static extern IntPtr SHGetFileInfoW(IntPtr pidl, uint dwFileAttributes, ref SHFILEINFOW psfi, uint cbFileInfo, uint uFlags);

		[DllImport("shell32.dll")]
		public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);

		[DllImport("shell32.dll")]
		public static extern int SHGetDesktopFolder(out IShellFolder ppshf);

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern bool SHGetPathFromIDListW(IntPtr pidl, StringBuilder pszPath);

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		public static extern bool SHGetSpecialFolderPathW(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, bool fCreate);

		[DllImport("shell32.dll")]
		public static extern IntPtr ILCombine(IntPtr pidl1, IntPtr pidl2);

		[DllImport("shell32.dll")]
		public static extern IntPtr ILClone(IntPtr pidl);

		[DllImport("shell32.dll")]
		public static extern bool ILRemoveLastID(IntPtr pidl);

		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern int StrRetToBufW(IntPtr pstr, IntPtr pidl, StringBuilder pszBuf, uint cchBuf);

		[DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
		public static extern bool PathMatchSpecW(string pszFile, string pszSpec);

		[DllImport("user32.dll")]
		public static extern bool DestroyIcon(IntPtr hIcon);

		/// <summary>
		/// Frees an item ID list the shell handed out (the shell allocates them with the task
		/// allocator).
		/// </summary>
		public static void FreePidl(IntPtr pidl)
		{
			if (pidl != IntPtr.Zero)
				Marshal.FreeCoTaskMem(pidl);
		}

		/// <summary>
		/// The file system path of an item, or "" for an item that is none (a computer, a
		/// workgroup, the network itself).
		/// </summary>
		public static string GetPath(IntPtr pidl)
		{
			StringBuilder path = new StringBuilder(260);
			if (pidl == IntPtr.Zero || !SHGetPathFromIDListW(pidl, path))
				return "";
			return path.ToString();
		}

		/// <summary>
		/// The display name of a child of a folder, as the shell shows it.
		/// </summary>
		public static string GetDisplayName(IShellFolder folder, IntPtr childPidl)
		{
			// STRRET: a type and a 260-character union.
			IntPtr strret = Marshal.AllocCoTaskMem(4 + 520 + 4);
			try
			{
				StringBuilder name = new StringBuilder(260);
				if (folder.GetDisplayNameOf(childPidl, SHGDN_NORMAL, strret) == 0 &&
					StrRetToBufW(strret, childPidl, name, (uint)name.Capacity) == 0)
				{
					return name.ToString();
				}
				return "";
			}
			finally
			{
				Marshal.FreeCoTaskMem(strret);
			}
		}

		/// <summary>
		/// Whether a child of a folder is itself a folder (drives, computers, shares and
		/// directories are).
		/// </summary>
		public static bool IsFolder(IShellFolder folder, IntPtr childPidl)
		{
			uint attributes = SFGAO_FOLDER;
			IntPtr pidl = childPidl;
			return folder.GetAttributesOf(1, ref pidl, ref attributes) == 0 && (attributes & SFGAO_FOLDER) != 0;
		}

		/// <summary>
		/// The small icon of an item as an Icon of its own (the shell's handle is released).
		/// </summary>
		public static Icon GetSmallIcon(IntPtr pidl)
		{
			SHFILEINFOW info = new SHFILEINFOW();
			SHGetFileInfoW(pidl, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_PIDL | SHGFI_ICON | SHGFI_SMALLICON);
			return TakeIcon(info.hIcon);
		}

		/// <summary>
		/// The small icon of a path; with useAttributes the path need not exist and the icon is
		/// that of its kind (a folder, or a file of its extension).
		/// </summary>
		public static Icon GetSmallIcon(string path, bool isFolder, bool useAttributes)
		{
			SHFILEINFOW info = new SHFILEINFOW();
			uint flags = SHGFI_ICON | SHGFI_SMALLICON;
			if (useAttributes)
				flags |= SHGFI_USEFILEATTRIBUTES;
			SHGetFileInfoW(path, isFolder ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags);
			return TakeIcon(info.hIcon);
		}

		private static Icon TakeIcon(IntPtr hIcon)
		{
			if (hIcon == IntPtr.Zero)
				return null;
			Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
			DestroyIcon(hIcon);
			return icon;
		}
	}
}
