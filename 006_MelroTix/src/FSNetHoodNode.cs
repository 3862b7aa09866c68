using System;
using System.Security.Permissions;
using System.Collections;
using System.Runtime.InteropServices;

namespace MelroTix
{
	partial class FSNetHoodNodeEnumerator : IEnumerator
	{
		/// <summary>
		/// Opens the shell folder of pidl (the network, a computer, a share, a directory on a
		/// share) for enumeration of its folders, and with wantFiles also its files. A folder the
		/// shell cannot open enumerates nothing.
		/// </summary>
		public FSNetHoodNodeEnumerator( IntPtr pidl, bool wantFiles )
		{
			m_okToUse = false;
			m_parentPidl = pidl;
			m_childPidl = IntPtr.Zero;
			m_current = null;

			ShellApi.IShellFolder desktop = null;
			ShellApi.IShellFolder parent = null;
			ShellApi.IEnumIDList items = null;
			try
			{
				if( ShellApi.SHGetDesktopFolder( out desktop ) == 0 )
				{
					m_desktopFolder = Marshal.GetComInterfaceForObject( desktop, typeof(ShellApi.IShellFolder) );

					if( desktop.BindToObject( pidl, IntPtr.Zero, ref ShellApi.IID_IShellFolder, out parent ) == 0 )
					{
						m_parentFolder = Marshal.GetComInterfaceForObject( parent, typeof(ShellApi.IShellFolder) );

						int flags = ShellApi.SHCONTF_FOLDERS | (wantFiles ? ShellApi.SHCONTF_NONFOLDERS : 0);
						if( parent.EnumObjects( IntPtr.Zero, flags, out items ) == 0 && items != null )
						{
							m_enum = Marshal.GetComInterfaceForObject( items, typeof(ShellApi.IEnumIDList) );
							m_okToUse = true;
						}
					}
				}
			}
			finally
			{
				if( items != null ) Marshal.ReleaseComObject( items );
				if( parent != null ) Marshal.ReleaseComObject( parent );
				if( desktop != null ) Marshal.ReleaseComObject( desktop );
			}
		} // FSNetHoodNodeEnumerator c'tor

		~FSNetHoodNodeEnumerator()
		{
			ReleaseResources();
		}

		#region IEnumerator Members

		/// <summary>
		/// The node for the item MoveNext moved to, made when first asked for. Shares and their
		/// directories carry their UNC path (folders end in a backslash); the network, workgroups
		/// and computers have none.
		/// </summary>
		public object Current
		{
			get
			{
				if( m_current == null && m_okToUse && m_childPidl != IntPtr.Zero )
				{
					ShellApi.IShellFolder parent = (ShellApi.IShellFolder)Marshal.GetTypedObjectForIUnknown( m_parentFolder, typeof(ShellApi.IShellFolder) );
					string name = ShellApi.GetDisplayName( parent, m_childPidl );
					bool isFolder = ShellApi.IsFolder( parent, m_childPidl );

					IntPtr pidl = ShellApi.ILCombine( m_parentPidl, m_childPidl );
					string path = ShellApi.GetPath( pidl );
					if( isFolder && path.Length != 0 && !path.EndsWith( "\\" ) )
					{
						path = path + "\\";
					}

					ShellApi.SHFILEINFOW info = new ShellApi.SHFILEINFOW();
					ShellApi.SHGetFileInfoW( pidl, 0, ref info, (uint)Marshal.SizeOf( info ),
						ShellApi.SHGFI_PIDL | ShellApi.SHGFI_SYSICONINDEX | ShellApi.SHGFI_SMALLICON );

					FSNetHoodNode node = new FSNetHoodNode( name, info.iIcon, info.iIcon, pidl, path );
					node.SetCanBranch( isFolder );
					m_current = node;
				}
				return m_current;
			}
		}

		public bool MoveNext()
		{
			m_current = null;
			ShellApi.FreePidl( m_childPidl );
			m_childPidl = IntPtr.Zero;

			if( !m_okToUse )
			{
				return false;
			}

			ShellApi.IEnumIDList items = (ShellApi.IEnumIDList)Marshal.GetTypedObjectForIUnknown( m_enum, typeof(ShellApi.IEnumIDList) );
			IntPtr child;
			uint fetched;
			if( items.Next( 1, out child, out fetched ) == 0 && fetched == 1 )
			{
				m_childPidl = child;
				return true;
			}
			return false;
		}

		public void Reset()
		{
			m_current = null;
			ShellApi.FreePidl( m_childPidl );
			m_childPidl = IntPtr.Zero;

			if( m_okToUse )
			{
				((ShellApi.IEnumIDList)Marshal.GetTypedObjectForIUnknown( m_enum, typeof(ShellApi.IEnumIDList) )).Reset();
			}
		}

		#endregion

		/// <summary>
		/// Releases the shell objects and the current child's ID list; the parent's ID list
		/// belongs to its node.
		/// </summary>
		private void ReleaseResources()
		{
			ShellApi.FreePidl( m_childPidl );
			m_childPidl = IntPtr.Zero;

			foreach( IntPtr unknown in new IntPtr[] { m_enum, m_parentFolder, m_desktopFolder } )
			{
				if( unknown != IntPtr.Zero )
				{
					Marshal.Release( unknown );
				}
			}
			m_enum = m_parentFolder = m_desktopFolder = IntPtr.Zero;
			m_okToUse = false;
		}

		/// <summary>
		/// Made by Current, for the item MoveNext moved to.
		/// </summary>
		private object m_current;

		#region Member Variables

			/// <summary>
			/// A simple toggle for error state.
			/// </summary>
		private bool  m_okToUse;
			/// <summary>
			/// Provides a way for us to access the Shell.
			/// </summary>
		private IntPtr m_desktopFolder;
			/// <summary>
			/// Needed for de-allocating memory on the Shell side of matters.
			/// </summary>
		private IntPtr m_parentFolder;
			/// <summary>
			/// We recursively collapse unterminated PIDLs to the end, and this
			/// handle provides a way to us for accessing the main PIDL.
			/// </summary>
		private IntPtr m_parentPidl;
			/// <summary>
			/// The actual PIDL we're running over.
			/// </summary>
		private IntPtr m_childPidl;
			/// <summary>
			/// Handle on the Enumerator object on the Shell side.
			/// </summary>
		private IntPtr m_enum;
		#endregion
		/// <summary>
		/// Explicit dispose to release for client side class.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize( this );
			ReleaseResources();
		} // #.Dispose(..)
	} // FSNetHoodNodeEnumerator

	/// <summary>
	/// Summary description for FSNetHoodNode.
	/// </summary>
	public partial class FSNetHoodNode : FSTreeNode
	{
		public FSNetHoodNode( string displayName, int imageIndex, int selectedImageIndex, IntPtr pidl, string fullPath ) :
			base( displayName, imageIndex, selectedImageIndex, fullPath )
		{
			m_pidl     = pidl;

				// Default setting.
			m_needDummy = true;
			m_hasDummy  = false;
		} // FSNetHoodNode c'tor

		/// <summary>
		/// This method is overridden because network neighborhood cannot directly be
		/// backed up, mirrored, etc. 
		/// </summary>
		/// <returns>False, always</returns>
		public override bool CanBeMirrored()
		{// CanBeMirrored
			return false;
		}// CanBeMirrored

		/// <summary>
		/// Indicates whether it is "safe" to include this path/node in the list of backup
		/// paths. For example, you cannot back up the root of the network neighborhood.
		/// </summary>
		public override FSTreeNode.Err OkToCheck()
		{			
			FSTreeNode.Err fileStatus;

			if( this.filePath.Length == 0 )
			{
				fileStatus = Err.NotANetworkShare;
			}
			else
			{
				fileStatus = Err.NoErr;
			}
			return fileStatus;
		}

		/// <summary>
		/// [2010-09-07] Backup of CIFS mount points and NFS exports is
		/// disallowed.  Therefore, our implementation of this function will always
		/// return true.  (Its original purpose was to implement a policy to
		/// disallow mirroring of CIFS and NFS.)
		/// </summary>
		public override bool UsesNetworkPaths()
		{
			return true;
		}

		/// <summary>
		/// Returns true until the dummy node has been added once.
		/// </summary>
		public override bool WantDummy()
		{
			return m_needDummy;
		}

		public override bool HasDummy()
		{
			return m_hasDummy;
		}

		/// <summary>
		/// Only takes action if the + node is not already
		/// present.
		/// </summary>
		public override void AddDummy()
		{
			if( m_hasDummy == false )
			{
				this.Nodes.Add( "TALDAREN" );
				m_hasDummy     = true;
				m_needDummy    = false;
			}
		} // #.AddDummy(..)



		/// <summary>
		/// Only takes action if the + is currently beneath
		/// the node already.
		/// </summary>
		public override void ClearDummy()
		{			
			if( m_hasDummy == true )
			{
				Nodes.Clear();
				m_hasDummy  = false;
			}
		} // #.ClearDummy(..)

		/// <summary>
		/// This allows non-filesystem-based nodes to enumerator
		/// their children. The Enumerator is capable of creating
		/// new FSTreeNodes to add to their parent's list, and
		/// therefore is recursive.
		/// </summary>
		/// <param name="wantFiles">true if files are to also be enumerated</param>
		public override IEnumerator GetEnumerator( bool wantFiles ) 
		{
			IEnumerator result = null;

			try
			{
				result = new FSNetHoodNodeEnumerator( m_pidl, wantFiles );		
			}
			catch(UnauthorizedAccessException)
			{
			}
			return result;
		} // #.GetEnumerator(..)

		/// <summary>
		/// Explicit dispose to release for client side class.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize( this );
			ReleaseResources();
		} // #.Dispose(..)

		~FSNetHoodNode()
		{
			ReleaseResources();
		}

		/// <summary>
		/// Frees the node's item ID list.
		/// </summary>
		private void ReleaseResources()
		{
			ShellApi.FreePidl( m_pidl );
			m_pidl = IntPtr.Zero;
		}

		#region Member Variables
			/// <summary>
			/// Since we don't have a real filepath, we must use the
			/// pidl to keep track of whether a user has actually checked
			/// anything.
			/// </summary>
		private IntPtr m_pidl;

			/// <summary>
			/// We only return true for exactly 1 call to WantDummy().
			/// </summary>
		private bool m_needDummy;

			/// <summary>
			/// Controls whether the node has the dummy child node
			/// beneath it. User interface mechanics.
			/// </summary>
		private bool m_hasDummy;

		#endregion

	} // FSNetHoodNode
} // MelroTix
