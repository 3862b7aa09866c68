using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;
using System.Text;

namespace MelroTix
{
	/// <summary>
	/// Recursive Enumerator used to enumerate the children
	/// of a given tree node.
	///
	/// NOTE: We use an enumerator interface for 2 reasons:
	///		1. We need to instrument our first-level children
	///			loading routine to find special nodes. Rather
	///			than comingle this code with the core system,
	///			we make the first-level Enumerator a factory.
	///		2. We will want to add filtering capabilities to
	///			our subclassed FSTreeNode list. To propagate
	///			this filtering policy, we must subclass the
	///			Enumerator; by making the Enumerator a factory,
	///			subsequent duplicates inherit this feature.
	/// </summary>
	partial class FSTreeNodeEnumerator : IEnumerator
	{
		public FSTreeNodeEnumerator( string fullPath, bool wantFiles )
		{
			m_current = null;
			m_path = fullPath;

			FileSystemInfo[] info = new FileSystemInfo[0];
			DirectoryInfo di = new DirectoryInfo( fullPath );

            try
            {
				if( wantFiles == true )
				{
					info = di.GetFileSystemInfos();
				}
				else
				{
					info = di.GetDirectories();
				}
            } 
            catch( SystemException )
            {
            }
			m_enum = info.GetEnumerator();
		}

		#region IEnumerator Members

		/// <summary>
		/// The node for the entry MoveNext moved to, made when first asked for: a folder (its
		/// path ends in a backslash and it can branch) or a file.
		/// </summary>
		public virtual object Current
		{
			get
			{
				if( m_current == null )
				{
					FileSystemInfo info = (FileSystemInfo)m_enum.Current;
					bool isFolder = info is DirectoryInfo;
					string path = m_path + info.Name + (isFolder ? "\\" : "");
					int icon = SystemImageListAccess.GetInstance().GetIconIndexEx( path, isFolder );

					FSTreeNode node = new FSTreeNode( info.Name, icon, icon, path );
					node.SetCanBranch( isFolder );
					m_current = node;
				}
				return m_current;
			}
		}

		public virtual bool MoveNext()
		{
			// Always call first, regardless.
			m_current = null;

			// Forward request to inner Enumerator.
			return m_enum.MoveNext();
		}

		public virtual void Reset()
		{
			// Always call first, regardless.
			m_current = null;

			// Forward request to inner Enumerator.
			m_enum.Reset();
		}

		#endregion

		#region Member Variables
		/// <summary>
		/// Inner Enumerator supplies directory info.
		/// </summary>
		private IEnumerator m_enum;
		/// <summary>
		/// Created by MoveNext, described by TreeNode handle.
		/// </summary>
		private object		m_current;
		/// <summary>
		/// The folder enumerated, ending in a backslash; its entries' paths continue it.
		/// </summary>
		private string		m_path;
		#endregion
	} // FSTreeNodeEnumerator

	/// <summary>
	/// A custom TreeNode class that is inheritance based
	/// and supports the notion of a "non-filesystem"-based
	/// node. This provides for a tree that is larger than just
	/// the file system (like network-hood, etc.) Also, we don't
	/// bother to keep track of whether our nodes are in the name
	/// space till a comparision is done. If the comparision indicates
	/// that a node has grown old, then a refresh is done. Since the
	/// comparision is a 1-level event, it is incredibly efficient.
	///
	/// Refreshing a child node is a simple Clear() of the node's
	/// children. The next time you need the children (such as for
	/// an explicit refresh, or a #.TreeNodesSeek(..) call), a
	/// comparision will be done.
	/// </summary>
	public class FSTreeNode : TreeNode
	{

		public enum Err
		{
			NoErr,
			Failure,
			NotANetworkShare
		};

		/// <summary>
		/// This allows non-filesystem-based nodes to enumerator
		/// their children. The Enumerator is capable of creating
		/// new FSTreeNodes to add to their parent's list, and
		/// therefore is recursive.
		/// </summary>
		/// <param name="wantFiles">true if files are to also be enumerated</param>
		public virtual IEnumerator GetEnumerator( bool wantFiles ) 
		{
			IEnumerator result = null;

			try
			{
				result = new FSTreeNodeEnumerator( filePath, wantFiles );		
			}
			catch(UnauthorizedAccessException)
			{
			}
			return result;
		} // #.GetEnumerator(..)

			// Constructors.

		/// <summary>
		/// Constructor : FSTreeNode
		/// Summary	: Takes a string for the name in the tree for this node
		///							
		///	Args	: 	text			text to be shown to the end user
		///						imageIndex		non-selected index of the icon to the left of text
		///						selectedIndex	selected index of the icon to the left of text
		///												
		/// </summary>
		public FSTreeNode( string text, int imageIndex, int selectedImageIndex ) : 
			base( text, imageIndex, selectedImageIndex ) 
		{
			canBranch = false;
			filePath = "";
			childrenLoaded = false;
			isMixed = false;
			m_hasDummy = false;

				// Save off the node's default forecolor and font for the mixed
				// state, in case we toggle back to mixed state later on.
			prevForeColor = this.ForeColor;
			savedFont	= this.NodeFont;
		} // FSTreeNode c'tor


		public FSTreeNode( string text, int imageIndex, int selectedImageIndex, string fullPath ) :
			base( text, imageIndex, selectedImageIndex )
		{
			canBranch = false;
			filePath = fullPath;
			childrenLoaded = false;
			isMixed = false;
			m_hasDummy = false;

				// Save off the node's default forecolor and font for the mixed
				// state, in case we toggle back to mixed state later on.
			prevForeColor = this.ForeColor;
			savedFont	= this.NodeFont;
		} // FSTreeNode c'tor


		/// <summary>
		/// Determines if this tree node is a clild of some other
		/// tree node.
		/// </summary>
		/// <param name="node">target for child test</param>
		/// <returns>true if object is down-line from node</returns>
		public bool IsDescendentOf( TreeNode node )
		{
			TreeNode parent;
			bool downStream = false;

			if( (parent = this.Parent) != null )
			{
				while( downStream == false )
				{
					if( parent.Equals( node ) )
					{
						downStream = true;
					}

					// Get ready for next loop.
					parent = parent.Parent;

					if( parent == null )
						break;
				}
			}
			return downStream;
		} // #.IsDescendentOf(..)

		/// <summary>
		/// Test if we've already added our children.
		/// </summary>
		public bool GetChildrenLoaded()
		{
			return childrenLoaded;
		}
		/// <summary>
		/// Specify that this node has already loaded 
		/// its children.
		/// </summary>
		public void SetChildrenLoaded( bool loaded )
		{
			childrenLoaded = loaded;
		}

		/// <summary>
		/// Retrieves the local member canBranch variable. Accessor/Mutator method.
		/// </summary>
		public bool GetCanBranch()
		{				
			return canBranch; 
		} // GetCanBranch()

		/// <summary>
		/// Sets the local member canBranch variable. Accessor/Mutator method.
		/// </summary>
		/// <param name="canBranch"> 
		///		tells whether the node wants to be expanded or not
		///	</param>
		public void SetCanBranch( bool canBranch )
		{
			this.canBranch = canBranch;

		} // SetCanBranch(..)

		public bool GetMixedState()
		{
			return isMixed;
		}

		public void SetMixedState( bool mixed )
		{
			isMixed = mixed;

			if( mixed == true )
			{
				this.ForeColor = Color.Gray;
				this.NodeFont = GetMixedStateFont();
			}
			else
			{
				this.ForeColor = prevForeColor;
				this.NodeFont = savedFont;
			}
		}

		/// <summary>
		/// Gets the file path of the node. This is an abstraction
		/// layer and may not be a filesystem based node.
		/// </summary>
		/// <returns>path name as a string</returns>
		public string GetFilePath()
		{
			return filePath;
		}
		/// <summary>
		/// Sets the file path of the node. This is an abstraction
		/// layer and may not be a filesystem based node.
		/// </summary>
		/// <param name="path">path name</param>
		public void SetFilePath( string path )
		{
			filePath = String.Copy( path );
		}

		/// <summary>
		/// Adds this node's path to the collection. A folder path (ending
		/// in a backslash) gets "*.*" appended. Duplicates are ignored.
		/// </summary>
		/// <param name="paths">Initialized collection</param>
		public virtual void GetSourcePaths( StringCollection paths )
		{
			string lucyTheGreatAndPowerfulOz;
			StringBuilder onion = new StringBuilder( this.filePath );
						
			if( this.filePath.EndsWith( "\\" ) == true )
			{
				//	assume that we selected the "All Files" option.	
				onion.Append( "*.*" );
			}

			lucyTheGreatAndPowerfulOz = onion.ToString();

			// Simply ignore duplicate returns if they get through to this point.
			if( paths.Contains( lucyTheGreatAndPowerfulOz ) == false )
			{
				paths.Add( lucyTheGreatAndPowerfulOz );
			}
		}

		/// <summary>
		/// Adds this node's path to the exclusion collection. A folder path
		/// (ending in a backslash) gets "*.*" appended. Duplicates are ignored.
		/// </summary>
		/// <param name="paths">Initialized collection</param>
		public virtual void GetExclusionPaths( StringCollection paths )
		{
			string lucyTheGreatAndPowerfulOz;

			StringBuilder onion = new StringBuilder( this.filePath );			

			if( this.filePath.EndsWith( "\\" ) == true )
			{
					//	assume that we selected the "All Files" option.					
					onion.Append( "*.*" );
			}

			lucyTheGreatAndPowerfulOz = onion.ToString();

			// Simply ignore duplicate returns if they get through to this point.
			if( paths.Contains( lucyTheGreatAndPowerfulOz ) == false )
			{
				paths.Add( lucyTheGreatAndPowerfulOz );
			}
		} 

		/// <summary>
		/// Indicates whether nodes of this type are capable of being
		/// mirrored on a backup set selection. (Files on the file 
		/// system are OK, while other things like Network-Neighborhood
		/// are not).
		/// </summary>
		public virtual bool CanBeMirrored()
		{
			return true;
		}

		/// <summary>
		/// Indicates whether it is "safe" to include this path/node in the list of backup
		/// paths. File system nodes are always safe.
		/// </summary>
		public virtual FSTreeNode.Err OkToCheck()
		{
			return Err.NoErr;
		}

		/// <summary>
		/// [2010-09-07] Backup of CIFS mount points and NFS exports is
		/// disallowed.  Therefore, our implementation of this function will always
		/// return false.  (Its original purpose was to implement a policy to
		/// disallow mirroring of CIFS and NFS.)
		/// </summary>
		public virtual bool UsesNetworkPaths()
		{
			return false;
		}

		/// <summary>
		/// Tells the caller whether this node type wants the ability to have a
		/// dummy node (+) appear beneath it. Some nodes are intelligent and are
		/// able to instantly know whether they have children nodes, others need
		/// the user to actually click the + because retrieval is expensive.
		/// Use this method to test your node type, and take care of any
		/// dummy/no dummy cases.
		/// 
		///		Dummies		=	The node manages the dummy (+) and knows when
		///							it needs one or not.
		///		No Dummies	=	The node doesn't want the (+), and assumes
		///							that either it knows ahead of time whether it
		///							has children, or that the + shouldn't be displayed.
		/// </summary>
		public virtual bool WantDummy()
		{
			return false;
		}

		public virtual bool HasDummy()
		{
			return m_hasDummy;
		}

		/// <summary>
		/// Only takes action if the + node is not already
		/// present.
		/// </summary>
		public virtual void AddDummy()
		{
			if( m_hasDummy == false )
			{
				this.Nodes.Add( "TALDAREN" );
				m_hasDummy = true;
			}
		} // #.AddDummy(..)

		/// <summary>
		/// Only takes action if the + is currently beneath
		/// the node already.
		/// </summary>
		public virtual void ClearDummy()
		{			
			if( m_hasDummy == true )
			{
				this.Nodes.Clear();
				m_hasDummy = false;
			}
		} // #.ClearDummy(..)

		#region Static Member Variables
			/// <summary>
			/// We need all nodes to be able to access this font
			/// that represents that the node's check state is
			/// partially determined and partially determined by
			/// their parents. Rule: Don't make a Font object for
			/// each node that is mixed; instead, share this font.
			/// </summary>
		private static Font mixedFont = null;

		#endregion

		#region Protected Methods

		protected static Font GetMixedStateFont()
		{
			if( mixedFont == null )
			{
				mixedFont = new Font( "Microsoft Sans Serif", 8.25f, FontStyle.Italic );
			}
			return mixedFont;
		}

		#endregion

		#region Member Variables
			/// <summary>
			/// Describes whether a tree node has been visited to populate its
			/// children nodes, yet. This is important in reacting to the events
			/// triggered because the user has clicked on a + sign. Since we could
			/// have achieved a child status, this member may be set erroneously.
			/// This state is also used later to go recursive on child nodes and
			/// so we don't incur reading the file-system more than once.
			/// </summary>
		private bool childrenLoaded;
			/// <summary>
			/// Stores path which is used to populate node with files and
			/// directories.
			/// </summary>
		protected string filePath;
			/// <summary>
			/// Whether this node, with the expanded "+" sign next to it, can have
			/// file system subnodes.  Because network neighborhood has machines which
			/// can't drill deeper with file sys nodes, this comes into play.
			/// </summary>
		protected bool canBranch;		
			/// <summary>
			/// Indicates whether this node's check state is determined by its
			/// own policy or the policy of its ancestors.
			/// </summary>
		private bool isMixed;
			/// <summary>
			/// Controls whether the node has the dummy child node
			/// beneath it. User interface mechanics.
			/// </summary>
		private bool m_hasDummy;
			/// <summary>
			/// We temporarily hold our forecolor for later.
			/// </summary>
		private Color prevForeColor;
			/// <summary>
			/// We temporarily hold our font for later.
			/// </summary>
		private Font savedFont;
		#endregion
	} // FSTreeNode
} // namespace
