using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace MelroTix
{
	/// <summary>
	/// Summary description for SystemImageListAccess.
	/// </summary>
	public partial class SystemImageListAccess
	{
		private static SystemImageListAccess s_onlyInstance = null;
		#region	Private Members

		IntPtr					m_handle;
		Dictionary<string,int> m_iconIndexes;

		/// <summary>
		/// Generic folder icon index. Useful when you don't know what to use.
		/// </summary>
		int m_genericFolderIcon;

		#endregion
	
		public static SystemImageListAccess GetInstance()
		{
			if( s_onlyInstance == null )
			{
				s_onlyInstance = new SystemImageListAccess();
			}
			return s_onlyInstance;
		}

		/// <summary>
		/// Pop the system icon image list on the right-hand
		/// side of any TreeView handed to us.
		/// </summary>
		/// <param name="treeView">the tree to prep</param>
		public void SetImageListForTreeView( TreeView treeView )
		{
			if( m_handle != IntPtr.Zero )
			{
				IntPtr treeImageList = new IntPtr( MelroTixConsts.TVSIL_NORMAL );
				IntPtr result = (IntPtr)Module1.SendMessage( treeView.Handle, MelroTixConsts.TVM_SETIMAGELIST, 
					treeImageList, m_handle );
			}
		} // #.SetImageListForTreeView(..)

		public void SetImageListForListView( ListView listView )
		{
			if( m_handle != IntPtr.Zero )
			{
				IntPtr listImageList = new IntPtr( MelroTixConsts.LVSIL_NORMAL );
				IntPtr result = (IntPtr)Module1.SendMessage( listView.Handle, MelroTixConsts.LVM_SETIMAGELIST, 
					listImageList, m_handle );
			}
		} // #.SetImageListForListView(..)

		/// <summary>
		/// Index in the system image list of the icon for a path. With isFolder the icon is the
		/// folder icon; otherwise that of the file's extension. The path need not exist.
		/// </summary>
		public int GetIconIndexEx( string path, bool isFolder )
		{
			if( isFolder )
			{
				return m_genericFolderIcon;
			}

			string key = System.IO.Path.GetExtension( path ).ToLower();
			int index;
			if( !m_iconIndexes.TryGetValue( key, out index ) )
			{
				ShellApi.SHFILEINFOW info = new ShellApi.SHFILEINFOW();
				ShellApi.SHGetFileInfoW( path, ShellApi.FILE_ATTRIBUTE_NORMAL, ref info, (uint)System.Runtime.InteropServices.Marshal.SizeOf( info ),
					ShellApi.SHGFI_SYSICONINDEX | ShellApi.SHGFI_SMALLICON | ShellApi.SHGFI_USEFILEATTRIBUTES );
				index = info.iIcon;
				m_iconIndexes[key] = index;
			}
			return index;
		} // #.GetIconIndexEx(..)

		/// <summary>
		/// Index in the system image list of a special folder's icon (a CSIDL_ value), or -1
		/// if the shell knows no such folder here.
		/// </summary>
		public int GetSpecialFolderIconIndex( int csidl )
		{
			IntPtr pidl;
			int index = -1;

			if( ShellApi.SHGetSpecialFolderLocation( IntPtr.Zero, csidl, out pidl ) == 0 )
			{
				ShellApi.SHFILEINFOW info = new ShellApi.SHFILEINFOW();
				if( ShellApi.SHGetFileInfoW( pidl, 0, ref info, (uint)System.Runtime.InteropServices.Marshal.SizeOf( info ),
					ShellApi.SHGFI_PIDL | ShellApi.SHGFI_SYSICONINDEX | ShellApi.SHGFI_SMALLICON ) != IntPtr.Zero )
				{
					index = info.iIcon;
				}
				ShellApi.FreePidl( pidl );
			}
			return index;
		} // #.GetSpecialFolderIconIndex(..)
		

		#region Private Methods

		private SystemImageListAccess()
		{
			IntPtr handle = GetSystemImageListHandle();
			m_handle = handle;
			m_iconIndexes = new Dictionary<string,int>();

			FindKnownFoldersIconIndex();
		} // SystemImageListAccess(..)

		/// <summary>
		/// The shell's image list of small icons, which every file system node's image index
		/// refers to.
		/// </summary>
		private static IntPtr GetSystemImageListHandle()
		{
			ShellApi.SHFILEINFOW info = new ShellApi.SHFILEINFOW();
			return ShellApi.SHGetFileInfoW( "folder", ShellApi.FILE_ATTRIBUTE_DIRECTORY, ref info, (uint)System.Runtime.InteropServices.Marshal.SizeOf( info ),
				ShellApi.SHGFI_SYSICONINDEX | ShellApi.SHGFI_SMALLICON | ShellApi.SHGFI_USEFILEATTRIBUTES );
		}

		/// <summary>
		/// Looks up the folder icon once; folders are the nodes met most.
		/// </summary>
		private void FindKnownFoldersIconIndex()
		{
			ShellApi.SHFILEINFOW info = new ShellApi.SHFILEINFOW();
			ShellApi.SHGetFileInfoW( "folder", ShellApi.FILE_ATTRIBUTE_DIRECTORY, ref info, (uint)System.Runtime.InteropServices.Marshal.SizeOf( info ),
				ShellApi.SHGFI_SYSICONINDEX | ShellApi.SHGFI_SMALLICON | ShellApi.SHGFI_USEFILEATTRIBUTES );
			m_genericFolderIcon = info.iIcon;
		}

		#endregion


	} // SystemImageListAccess
} // namespace
