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
				IntPtr result = Module1.SendMessage( treeView.Handle, MelroTixConsts.TVM_SETIMAGELIST, 
					treeImageList, m_handle );
			}
		} // #.SetImageListForTreeView(..)

		public void SetImageListForListView( ListView listView )
		{
			if( m_handle != IntPtr.Zero )
			{
				IntPtr listImageList = new IntPtr( MelroTixConsts.LVSIL_NORMAL );
				IntPtr result = Module1.SendMessage( listView.Handle, MelroTixConsts.LVM_SETIMAGELIST, 
					listImageList, m_handle );
			}
		} // #.SetImageListForListView(..)
		

		#region Private Methods

		private SystemImageListAccess()
		{
			IntPtr handle = GetSystemImageListHandle();
			m_handle = handle;
			m_iconIndexes = new Dictionary<string,int>();

			FindKnownFoldersIconIndex();
		} // SystemImageListAccess(..)

		#endregion


	} // SystemImageListAccess
} // namespace
