using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace MelroTix
{
	public class CRootNodes
	{
		public CRootNodes( string szFileFilter, bool bBrowseFoldersOnly )
		{
			m_szFileFilter = szFileFilter;			
			m_bBrowseFoldersOnly = bBrowseFoldersOnly;
		}
		
		string	m_szFileFilter;
		bool	m_bDontDisplayVersionsFolder;
		bool	m_bBrowseFoldersOnly;		
	}; // CRootNodes

	/// <summary>
	/// Controls the instantiation of file system tree nodes.
	/// This class is a factory of TreeNodes for FSTreeNodes.
	/// 
	/// Defaults:
	///		1. Provide access to the root and first-level nodes
	///		in the tree.
	///		2. Leave all access to deeper, non-terminal nodes,
	///		to the parent nodes.
	///		3. Provide methods for refresh.
	///
	/// Call ConstructRootLevel(..) only once. 
	/// 
	/// </summary>
	public partial class FSTreeNodeFactory
	{
			// Delegates/Callbacks.

			/// <summary>
			/// A simple delegate to alert the service manager when a node has loaded.
			/// </summary>
		public delegate void ChildNodeLoadedDelegate( FSTreeNode node );

			// Events.

			/// <summary>
			/// Wake up a caller and let him know that the input node has been loaded.
			/// Service managers specifically take advantage of this event.
			/// </summary>
		public event ChildNodeLoadedDelegate ChildNodeLoaded;

			// Operations.
		/// <summary>
		/// Chooses the right FSTreeNode to instantiate. Accounts for special
		/// cases like network hood and opened TreeViews.
		/// </summary>
		/// <param name="wantMyDocs">node is required</param>
		/// <param name="wantCDRom">false if no CD, otherwise a file system node is used</param>
		/// <param name="wantRemovable">false if no floppy, otherwise a file system node is used</param>
		/// <param name="wantNetwork">backing up network neighborhood not allowed, otherwise - a file system node is used</param>
		public FSTreeNodeFactory( bool wantMyDocs, bool wantCDRom, 
			bool wantRemovable, bool wantNetwork )
		{
			m_rootLevelConstructed = false;
			m_myDocsNode = null;
			m_netHoodNode = null;

			m_wantMyDocs = wantMyDocs;
			m_wantCDRom = wantCDRom;
			m_wantRemovable = wantRemovable;
			m_wantNetHood = wantNetwork;
			ChildNodeLoaded = null;
			m_rootLevelNodes = new ArrayList( );		
		} // FSTreeNodeFactory(..)

		/// <summary>
		/// Returns an Enumerator which can be used to provide
		/// the root level nodes. It is expected that the caller
		/// will use this information to populate a TreeView.
		/// Call this only once or you'll sell our nodes many
		/// times.
		/// </summary>
		public IEnumerator GetRootLevelEnumerator()
		{
			if( m_rootLevelConstructed == false )
			{
				ConstructRootLevel( m_wantMyDocs, m_wantCDRom, m_wantRemovable, m_wantNetHood );
				m_rootLevelConstructed = true;
			}
			return m_rootLevelNodes.GetEnumerator( );
		}

		/// <summary>
		/// After generating the root-level nodes, it's accessible
		/// if the caller needs it.
		/// </summary>
		/// <returns>null if not created</returns>
		public FSTreeNode GetMyDocumentsNode()
		{
			return m_myDocsNode;
		}

		/// <summary>
		/// After generating the root-level nodes, it's accessible
		/// if the caller needs it.
		/// </summary>
		/// <returns>null if not created</returns>
		public FSTreeNode GetNetworkPlacesNode()
		{
			return m_netHoodNode;
		}


		/// <summary>
		/// Can be used to load a child node's children on the
		/// fly. Provides a clean interface to non-filesystem
		/// nodes (such as network hood), and therefore provides
		/// an expansion path.
		/// 
		/// To show files on demand for a particular node, use
		/// this method to post-load the contents.
		/// </summary>
		/// <param name="forNode">node to grb children from</param>
		/// <param name="wantFiles">true => return both dirs/files, false => just dirs</param>
		/// <param name="checkChildren">triggers a post-check pass on children if true</param>
		public void LoadChildren( FSTreeNode forNode, bool wantFiles, bool checkChildren = true )
		{
			FSTreeNode child;
			IEnumerator iter;

			if( forNode != null && forNode.GetCanBranch() && !forNode.GetChildrenLoaded() )
			{
				if( forNode.WantDummy() == true )				
				{
					forNode.AddDummy();
				}
				else
				{
					forNode.ClearDummy();

					iter = forNode.GetEnumerator( wantFiles );

					if( iter != null && iter.MoveNext() )
					{
						do
						{
							// Get the info out.
							child = (FSTreeNode)iter.Current;

							if( child != null )
							{
									//
								// First notify anyone who might want to try to
								// figure out which nodes are being loaded.
									//
								ChildNodeLoadedDelegate localEvent
									 = ChildNodeLoaded;

								if( localEvent != null )
								{
									localEvent( child );
								}
									//
									// Now do the rest of our logic.
									//
								if( forNode.Checked && checkChildren )
								{
									child.Checked = true;
								}

								if( child.GetCanBranch() )
								{
									child.AddDummy();
								}

								forNode.Nodes.Add( child ); 
							}
						}
						while( iter.MoveNext() == true );
					}
					forNode.SetChildrenLoaded( true );
				}
			}
		}

		/// <summary>
		/// Erases the node's children and refreshes (checks existence) of nodes below it.
		/// Applies to non-terminal nodes (having children). Folder/Share, etc...
		/// 
		/// If the node passed in is a file, as opposed to a directory, we do nothing.
		/// </summary>
		public void RefreshNode( FSTreeNode node, bool wantFiles, bool checkChildren )
		{
			if( node != null )
			{
				node.Nodes.Clear();
				node.SetChildrenLoaded( false );
				LoadChildren( node, wantFiles, checkChildren );
			}
		} // RefreshNode

		/// <summary>
		/// Builds up the filesystem tree over time, recursively. Requires that the first-level nodes
		/// have been added already (see ConstructRootLevel(..) for details). This is perfect for a 
		/// TreeView representation of the filesystem. This avoids any need to have a specialized
		/// TreeView for a filesystem domain.
		/// 
		/// Documentation:
		///		- Does not fill the tree with an entire path; instead, it incrementally looks
		///		at each node in the path. If something is not there, this call will return null.
		///		Callers should use this information to stop iterating over whatever path they
		///		are iterating over. 
		/// </summary>
		/// <param name="fullPath">path that you want to load</param>
		/// <returns>the node for the path if the entire path is available, otherwise null</returns>
		public FSTreeNode LoadNodeWithPath( string fullPath )
		{
			int delimiterIndex, startIndex;
			string myPath;
			FSTreeNode result = null;
			IEnumerator iter;

				// First, clean up the path. Remove any potential *'s.
			myPath = RemoveWildCards( fullPath );

				// Lop off 2 slashes if we're UNC.
			startIndex = 0;
			if( myPath.StartsWith( "\\\\" ) == true )
			{
				startIndex = myPath.IndexOf( '\\', 2 ); // [2010-08-31] Handle multiple types of shares, e.g. DFS.
				if( startIndex != -1 ) startIndex = startIndex + 1;

				if( startIndex < 0 ) return result;
			}

				// Find the 2nd thru Nth slash so we can figure out how
				// many terminal nodes we want to bother checking.
			if( (delimiterIndex = myPath.IndexOf( '\\', startIndex )) > 0 )
			{
					// Start with the first-level children the factory created
					// for us. Since these would be a set of roots which we don't
					// want to check, the method takes the extra-lead path 
					// logic to handle it cleanly.
				iter = m_rootLevelNodes.GetEnumerator();
				result = TraverseLevelWithPartialPath( iter, myPath, delimiterIndex + 1 );
			}
			return result;
		} // #.LoadNodeWithPath(..)

		/// <summary>
		/// Specifies a root tree and an entire path to put in it. This method is similar
		/// to the unary version, but is used to seed non-filesystem-root tree from a 
		/// filesystem path. One examplary use would be to deal with mapping to the 
		/// documents and directories node in backup sets.
		/// </summary>
		/// <param name="treeRoot">root to populate from</param>
		/// <param name="fullPath">entire path to populate from</param>
		/// <returns>filesystem target node upon success, null upon failure</returns>
		public FSTreeNode LoadNodeWithPathOnTree( FSTreeNode treeRoot, string fullPath )
		{				
			int delimiterIndex, searchStartIndex;
			IEnumerator iter;
			string basePath = treeRoot.GetFilePath();

				// Skip our root node, which is not included in the fullPath.
			if( (delimiterIndex = fullPath.IndexOf( '\\', basePath.Length )) == -1 )
			{
				searchStartIndex = fullPath.Length;
			}
			else
			{
				searchStartIndex = delimiterIndex + 1;
			}

				// Start with the root node's child nodes.
			iter = treeRoot.Nodes.GetEnumerator();
			return TraverseLevelWithPartialPath( iter, fullPath, searchStartIndex );
		} // #.LoadNodeWithPathOnTree(..)

		/// <summary>
		/// Removes wild cards from the path itself.
		/// </summary>
		/// <param name="fullPath">begin path with wc</param>
		public string RemoveWildCards( string fullPath )
		{	
			string result = fullPath;

				// Folder didn't end with a backslash so we might 
				// have * 's in there that need to be trimmed.
			if( fullPath.EndsWith( "\\" ) == false )
			{
					// Handling the check for no wildcards
					// allows us to save a file open
					// and reduces the fudge factor
					// here.
				if( fullPath.IndexOf( '*' ) != -1 )
				{
					result = Path.GetDirectoryName( fullPath );
						// Mono gives the folder in slashes; the tree's paths go on in backslashes.
					if( result.StartsWith( "/" ) )
						result = "/" + result.Substring( 1 ).Replace( '/', '\\' );

						// We really want it to remain a folder, so ensure that it 
						// now ends here.
					if( result.EndsWith( "\\" ) == false )
					{
						result = result + "\\";
					}
				}
			}
			return result;
		} // #.RemoveWildCards(..)

		/// <summary>
		/// Makes a stand-alone chain of nodes for a path that the tree cannot reach (a drive
		/// that is gone, a folder not made yet): the root (D:\ or \\server\share\)
		/// with one folder node below the other down to the path's last folder. Returns the root,
		/// or null for a path without one.
		/// </summary>
		public FSTreeNode CreateVirtualNodeFromPath( string fullPath )
		{
			string myPath = RemoveWildCards( fullPath );
			string root = Path.GetPathRoot( myPath );
			FSTreeNode result = null;

			if( root != null && root.Length != 0 )
			{
				int folderIcon = SystemImageListAccess.GetInstance().GetIconIndexEx( myPath, true );
				string path = root.EndsWith( "\\" ) ? root : root + "\\";

				result = new FSTreeNode( path, folderIcon, folderIcon, path );
				FSTreeNode parent = result;
				string[] folders = myPath.Substring( root.Length ).Split( new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries );
				foreach( string folder in folders )
				{
					path = path + folder + "\\";
					FSTreeNode child = new FSTreeNode( folder, folderIcon, folderIcon, path );
					parent.Nodes.Add( child );
					parent = child;
				}
			}
			return result;
		} // #.CreateVirtualNodeFromPath(..)

		#region Private Methods

		/// <summary>
		/// Builds the first level of the tree, once: the documents folders (My Documents; from
		/// Vista on also Music, Pictures and Videos), then this machine's drives of the kinds the
		/// caller wants (fixed disks always), then the network.
		/// </summary>
		private void ConstructRootLevel( bool wantMyDocs, bool wantCDRom, bool wantRemovable, bool wantNetHood )
		{
			FSTreeNode node;

			if( wantMyDocs )
			{
				int nMajor = CMainClass.GetInstance().nMajor;
				int count = ((nMajor & 16) != 0 || (nMajor & 32) != 0) ? 4 : 1;

				for( int nType = 1; nType <= count; nType++ )
				{
					node = ConstructMyDocumentsNode( nType );
					if( node != null )
					{
						if( m_myDocsNode == null )
						{
							m_myDocsNode = node;
						}
						m_rootLevelNodes.Add( node );
					}
				}
			}

			foreach( DriveInfo drive in DriveInfo.GetDrives() )
			{
				DriveType type = drive.DriveType;
				if( type == DriveType.Fixed ||
					(type == DriveType.CDRom && wantCDRom) ||
					(type == DriveType.Removable && wantRemovable) ||
					(type == DriveType.Network && wantNetHood) )
				{
					// Windows paths start with their volume's root and go on in backslashes ("C:\a\").
					// Below this machine's "/" the top folders stand as those roots ("/home\a\"),
					// each named as its path.
					string[] roots = drive.Name == "/" ? Directory.GetDirectories( "/" ) : new string[] { drive.Name.TrimEnd( '\\' ) };
					Array.Sort( roots );
					foreach( string root in roots )
					{
						int icon = SystemImageListAccess.GetInstance().GetIconIndexEx( root + "\\", true );
						node = new FSTreeNode( root, icon, icon, root + "\\" );
						node.SetCanBranch( true );
						m_rootLevelNodes.Add( node );
					}
				}
			}

			if( wantNetHood )
			{
				IntPtr pidl;
				if( ShellApi.SHGetSpecialFolderLocation( IntPtr.Zero, ShellApi.CSIDL_NETWORK, out pidl ) == 0 )
				{
					int iImage = SystemImageListAccess.GetInstance().GetSpecialFolderIconIndex( ShellApi.CSIDL_NETWORK );
					string displayName = ShBrowse.GetSpecialFolderDisplayName( ShellApi.CSIDL_NETWORK );

					m_netHoodNode = new FSNetHoodNode( displayName, iImage, iImage, pidl, "" );
					m_netHoodNode.SetCanBranch( true );
					m_rootLevelNodes.Add( m_netHoodNode );
				}
			}
		} // #.ConstructRootLevel(..)

		private FSTreeNode ConstructMyDocumentsNode( int nType )
		{	
			int nodeType;
			string displayName;
			int iImage;
			FSTreeNode newNode = null;
			nodeType = MelroTixConsts.CSIDL_PERSONAL;

			//Workaround for bug 15282: Administrator picture and Video folder is not getting backedup
			//when doing a backupset if Windows version is Vista, Win7 or win8.
			if( ((CMainClass.GetInstance().nMajor & 16) != 0) ||
						((CMainClass.GetInstance().nMajor & 32) != 0))
			{
				if( nType == 1 )
				{
					nodeType = MelroTixConsts.CSIDL_PERSONAL;
				}
				else if( nType == 2 )
				{
					nodeType = MelroTixConsts.CSIDL_MYMUSIC;
				}
				else if( nType == 3 )
				{
					nodeType = MelroTixConsts.CSIDL_MYPICTURES;
				}
				else if( nType == 4 )
				{
					nodeType = 14; // CSIDL_MYVIDEO
				}
			}

			// Ask the image list, adding the my docs icon if needed.
			iImage = SystemImageListAccess.GetInstance().GetSpecialFolderIconIndex( nodeType );

			// Get the label for the right object.
			if( iImage != -1 )
			{
				displayName = ShBrowse.GetSpecialFolderDisplayName( nodeType );

				if( displayName != null )
				{
					newNode = new FSMyDocumentsNode( displayName.ToString(),
						iImage, iImage, nodeType );
				}
			}
			return newNode;
		} // #.ConstructMyDocumentsNode(..)


		/// <summary>
		/// Traverses the tree in a depth-first context, loading and checking
		/// the nodes as it goes.
		/// </summary>
		/// <param name="levelEnum">an enumerator handle for the controlling level</param>
		/// <param name="fullPath">path to load nodes to</param>
		/// <param name="lengthToConsider">the length of the portion of the path
		///	you want to consider</param>
		/// <returns>node which exists (if not successful, this is null)</returns>
		private FSTreeNode TraverseLevelWithPartialPath( IEnumerator levelEnum, string fullPath, int lengthToConsider )
		{
			FSTreeNode parent, result = null;
			int delimiterIndex, searchStartIndex;
			string relevantPath = fullPath.Substring( 0, lengthToConsider );

			parent = FindNodeWithPath( levelEnum, relevantPath );

			if( parent != null )
			{
				// If we've achieved the target node, then we're done.
				if( String.Compare( relevantPath, fullPath, true ) == 0 )
				{
					result = parent;
				}
				// If not, then populate this node and continue into it.
				else
				{
					LoadChildren( parent, true /*=wantFiles*/, true /*=checkChildren*/ );

					IEnumerator iter = parent.Nodes.GetEnumerator();

					// 
					// Find our next search criteria
					//
					if( (delimiterIndex = fullPath.IndexOf( '\\', lengthToConsider + 1 )) == -1 )
					{
						searchStartIndex = fullPath.Length;
					}
					else
					{
						searchStartIndex = delimiterIndex + 1;
					}

					result = TraverseLevelWithPartialPath( iter, fullPath, 
						searchStartIndex );

				} // tree loading and expanding.

			} // found on current level, so load and descend for next level

			return result;
		} // TraverseLevelWithPartialPath

		/// <summary>
		/// Iterates over child nodes to find a path match. This method can
		/// be useful to use to help determine whether or not a file or
		/// some other item exists on-disk in a fairly generic manner.
		/// </summary>
		/// <param name="levelEnum">a level enumerator to search for the path an</param>
		/// <param name="path">path to compare against</param>
		/// <returns>non-null indicates success</returns>
		private FSTreeNode FindNodeWithPath( IEnumerator levelEnum, string path )
		{
			FSTreeNode child, result = null;

			if( levelEnum.MoveNext() == true )
			{
				while( result == null )
				{
					child = (FSTreeNode)levelEnum.Current;

					if( child != null && String.Compare( child.GetFilePath(), path, true ) == 0 )
					{
						result = child;
					}

					if( levelEnum.MoveNext() == false )
					{
						break;
					}
				}
			}
			return result;
		} // #.FindNodeWithPath(..)

		private IEnumerator GetNetworkRootEnumerator()
		{
			ArrayList arr = new ArrayList();
			FindNetworkRootLevels( m_netHoodNode, arr );
			return arr.GetEnumerator();
		} // GetNetworkRootEnumerator

		/// <summary>
		/// Populates 1-level of children at a time and tries to predict
		/// whether or not it's found a path which is the true UNC storage
		/// path. 
		/// 
		/// This method is faulty for the data selections window because
		/// it assumes your machine has one level, not many levels.
		/// </summary>
		private void FindNetworkRootLevels( FSTreeNode parentNode, ArrayList collection )
		{
			IEnumerator encapsulatedEnum = null;
		
			if( parentNode != null )
			{
				// Load the children so the enumerator class has something to
				// enumerate against.
				LoadChildren( parentNode, true /*wantFiles*/, true /*checkChildren*/ );

				IEnumerator topLevelIterEnum = parentNode.Nodes.GetEnumerator();

				if( topLevelIterEnum.MoveNext() == true )
				{
					// Each child is a candidate 
					do
					{
						// If we've stored the path, exit the recursion.
						if( encapsulatedEnum != null )
							break;
					
						// Grab the node so we can use it - it will be used to populate
						// a level.
						FSTreeNode child = (FSTreeNode)topLevelIterEnum.Current;

						// First string has no length - no directory. We stop here
						// because there's no reason to render past this point.
						if( child.GetFilePath().Length != 0 )
						{	
							encapsulatedEnum = topLevelIterEnum;
						}
						else
						{
							// If not, increment our level pointer and try again.
							this.FindNetworkRootLevels( child, collection );
						}
					
					} while( topLevelIterEnum.MoveNext() == true );
				} // MoveNext
				
				// If we've found it, hand back the level's enumerator, rewound.
				if( encapsulatedEnum != null )
				{
					encapsulatedEnum.Reset();
					collection.Add( encapsulatedEnum );
				}
				
			} // populated LAN node
			
		} // FindNetworkRootLevels


		#endregion

		#region Member Variables

			/// <summary>
			/// Ties a host of nodes to the caller.
			/// </summary>
		private ArrayList m_rootLevelNodes;
			/// <summary>
			/// Specifies whether the root level node array has been
			/// populated yet.
			/// 
			/// Avoids performance penalty and memory allocations from
			/// redundancy.
			/// </summary>
		private bool m_rootLevelConstructed;
			/// <summary>
			/// We keep a handle on the my docs node if it is requested,
			/// so the caller can utilize us rather than going through
			/// the filesystem.
			/// </summary>
		private FSTreeNode m_myDocsNode;
		private FSTreeNode m_netHoodNode;
			/// <summary>
			/// Indicates that the client wants this node.
			/// </summary>
		private bool m_wantMyDocs;
			/// <summary>
			/// Indicates that the client wants this node.
			/// </summary>
		private bool m_wantCDRom;
			/// <summary>
			/// Indicates that the client wants this node.
			/// </summary>
		private bool m_wantRemovable;
			/// <summary>
			/// Indicates that the client wants this node.
			/// </summary>
		private bool m_wantNetHood;

		#endregion

	} // FSTreeNodeFactory
} // namespace
