using System;
using System.Security.Permissions;
using System.Collections;

namespace MelroTix
{
	partial class FSNetHoodNodeEnumerator : IEnumerator
	{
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
