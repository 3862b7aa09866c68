/*
 * Tracks which folders in a file-system tree view are chosen as sources and which lie under a
 * chosen folder but are left out, keeping the check boxes and two node tables in step. Clicks
 * enter through ItemCheckboxClicked, which adjusts parents, ancestors and expanded children on
 * screen, then folds the change into the selected and excluded tables so each holds the fewest
 * nodes that describe the choice. Programmatic Checked changes are wrapped in m_ignoreChecks or
 * m_recursionLevel so that ItemChecked and ItemUnchecked, if reached again from those changes,
 * skip or limit their work. Network paths are held as strings until the factory's child-loaded
 * event supplies a matching node. InitSelectionTable must run before InitExclusionTable, since an
 * exclusion is kept only under an already selected node.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;

namespace MelroTix
{
public class FSTreeSelectionModel
{
	#region Members
	private FSTreeNodeFactory m_factory;
	/// <summary>
	/// Selected roots, stored with the node as both key and value; a node here stands for itself
	/// and everything below it unless excluded.
	/// </summary>
	private Hashtable m_selectedNodes;
	/// <summary>
	/// Nodes left out under some selected ancestor, keyed the same way as m_selectedNodes.
	/// </summary>
	private Hashtable m_excludedNodes;
	/// <summary>
	/// Network paths (starting with two backslashes) with wildcards removed, waiting for a matching
	/// node to load; HandleChildLoadedEvent moves them into m_selectedNodes.
	/// </summary>
	private StringCollection m_selectedPaths;
	private StringCollection m_excludedPaths;
	/// <summary>
	/// While true, ItemChecked and ItemUnchecked return at once, so Checked can be set from code
	/// without changing parents or the tables.
	/// </summary>
	private bool m_ignoreChecks;
	/// <summary>
	/// Above zero while a handler changes a parent's Checked; the nested call then skips pushing
	/// checks to children, and on uncheck also skips the table update.
	/// </summary>
	private int m_recursionLevel;
	private IDebugBrowser m_debugBrowser;
	/// <summary>
	/// Set during BroadcastClick so the mirrored node's own check does not broadcast back.
	/// </summary>
	private bool m_broadcasting;
	#endregion

	#region Constructors
	public FSTreeSelectionModel(FSTreeNodeFactory factory)
	{
		m_factory = factory;
		m_ignoreChecks = false;
		m_recursionLevel = 0;
		m_debugBrowser = null;
		m_broadcasting = false;
		m_selectedNodes = new Hashtable();
		m_excludedNodes = new Hashtable();
		m_selectedPaths = new StringCollection();
		m_excludedPaths = new StringCollection();
		// Without this subscription, paths queued by the Init methods would never become nodes.
		m_factory.ChildNodeLoaded += new
				FSTreeNodeFactory.ChildNodeLoadedDelegate(
				HandleChildLoadedEvent);
	}
	#endregion

#region Public Methods
	public bool HasSelection()
	{
		// Counts only loaded nodes; pending network paths in m_selectedPaths do not make this
		// true.
		bool hasSelection = false;
		if (m_selectedNodes.Count > 0)
			hasSelection = true;
		return hasSelection;
	}

	/// <summary>
	/// Each selected node appends its own paths to the caller's collection; the result is true only
	/// when m_selectedNodes is non-empty, and m_selectedPaths strings are not added here.
	/// </summary>
	public bool GetSourcePaths(StringCollection paths)
	{
		IDictionaryEnumerator sourceNodes;
		bool hasSelection = false;

		sourceNodes = m_selectedNodes.GetEnumerator();
		if(sourceNodes.MoveNext())
		{
			hasSelection = true;
			do
			{
				((FSTreeNode)sourceNodes.Key).GetSourcePaths(paths);
			} while (sourceNodes.MoveNext());
		}

		return hasSelection;
	}

	public void GetExclusionPaths(StringCollection paths)
	{
		IDictionaryEnumerator excludedNodes;

		excludedNodes = m_excludedNodes.GetEnumerator();
		if(excludedNodes.MoveNext())
		{
			do
			{
				((FSTreeNode)excludedNodes.Key).GetExclusionPaths(paths);
			} while (excludedNodes.MoveNext());
		}
	}

	/// <summary>
	/// node.Checked already holds the new state, so it picks which handler runs. A mirror click is
	/// sent only after a successful change, so a refused check is not copied to the other tree.
	/// </summary>
	public FSTreeNode.Err ItemCheckboxClicked(FSTreeNode node)
	{
		FSTreeNode.Err err;
		if(node.Checked)
		{
			err = ItemChecked(node);
		}
		else
		{
			err = ItemUnchecked(node);
		}

		if(err == FSTreeNode.Err.NoErr && node.CanBeMirrored() == true)
		{
			BroadcastClick(node, node.Checked);
		}

		return err;
	}

	public void ItemBecameVisible(FSTreeNode newlyVisibleNode)
	{
		// Every Checked and mixed value set below is derived from the tables, so the handlers must
		// not treat it as a user change.
		m_ignoreChecks = true;

		bool selectedAncestor = false;
		bool excludedDescendent = false;


		// All tests run inside this loop over selected nodes, so with an empty m_selectedNodes the
		// node ends unchecked and not mixed, whatever m_selectedPaths holds. The loop stops once
		// selectedAncestor becomes true.
		IDictionaryEnumerator selectedNodes = m_selectedNodes.GetEnumerator();
		if(selectedNodes.MoveNext())
		{
			while(selectedAncestor == false)
			{
				FSTreeNode selectedNode = (FSTreeNode)selectedNodes.Key;
				
				// The node is itself a selection root: checked, and mixed if any exclusion, loaded
				// or still a pending network path, lies under it.
				if(newlyVisibleNode.Equals(selectedNode))
				{
					selectedAncestor = true;
					if(ContainsDescendentOfNode(m_excludedNodes, newlyVisibleNode))
					{
						excludedDescendent = true;
					}
					else if(newlyVisibleNode.UsesNetworkPaths() == true)
					{
						string nodePath = newlyVisibleNode.GetFilePath();

						StringEnumerator exclusionPaths = m_excludedPaths.GetEnumerator();
						if(exclusionPaths.MoveNext())
						{
							do
							{
								if(excludedDescendent)
									break;

								if(exclusionPaths.Current.StartsWith(nodePath))
								{
									excludedDescendent = true;
								}
							} while (exclusionPaths.MoveNext());
						}
					}
				}
				else if(newlyVisibleNode.IsDescendentOf(selectedNode))
				{
					// Under a selected root the node is checked unless it or something between it
					// and that root is excluded.
					if(!ContainsNodeOrContainsAncestorOfNode(m_excludedNodes,
							newlyVisibleNode))
					{
						selectedAncestor = true;
					}
				}
				else if(selectedNode.IsDescendentOf(newlyVisibleNode))
				{
					selectedAncestor = true;
					excludedDescendent = true;
				}
				else if(newlyVisibleNode.UsesNetworkPaths() == true)
				{
					string nodesPath = newlyVisibleNode.GetFilePath();
					if(nodesPath.Length > 0)
					{
						StringEnumerator selectedPaths =
								m_selectedPaths.GetEnumerator();
						if(selectedPaths.MoveNext() == true)
						{
							do
							{
								if(selectedAncestor)
									break;

								string selectedPath = selectedPaths.Current;
								// Case-insensitive prefix test that stops at a path separator. For
								// nodesPath \\srv\share and selectedPath \\srv\share\docs the
								// first 11 characters match and index 11 is a backslash, so the
								// node is mixed; \\srv\shareX fails that separator test.
								if(selectedPath.Length >= nodesPath.Length &&
										string.Compare(selectedPath, 0, nodesPath, 0, nodesPath.Length, true) == 0 &&
										(selectedPath.Length == nodesPath.Length || nodesPath.EndsWith(@"\") ||
										selectedPath[nodesPath.Length] == '\\'))
								{
									selectedAncestor = true;
									excludedDescendent = true;
								}
							} while (selectedPaths.MoveNext());
						}
					}
					else if(newlyVisibleNode.Nodes.Count > 0 && m_selectedPaths.Count > 0)
					{
						//Test Mixed
						selectedAncestor = true;
						excludedDescendent = true;
					}
				}

				if(!selectedNodes.MoveNext())
					break;
			}
		}

		newlyVisibleNode.Checked = selectedAncestor;
		newlyVisibleNode.SetMixedState(excludedDescendent);

		m_ignoreChecks = false;
	}
	
	public void ItemExpanded(FSTreeNode node)
	{
		//Correct for fact that adding and then removing children from a node causes
		//it to be checked by the TreeView.
		if(node.Checked == true && NoChildrenChecked(node))
		{
			node.Checked = false;
		}
	}
	
	public IEnumerator GetSelectedItems()
	{
		return m_selectedNodes.Keys.GetEnumerator();
	}
	
	public IEnumerator GetExcludedItems()
	{
		return m_excludedNodes.Keys.GetEnumerator();
	}

	public IDebugBrowser DebugBrowser
	{
		set{ m_debugBrowser = value;}
	}

	/// <summary>
	/// Local paths are loaded as nodes at once and, for mirrored nodes, the matching node in the
	/// other root tree is added too. Network paths are kept as strings so the tree is not populated
	/// over the network now; duplicates are dropped in both forms.
	/// </summary>
	public void InitSelectionTable(StringCollection sources)
	{
		FSTreeNode node;
		string path;

		StringEnumerator pathEnum = sources.GetEnumerator();
		if(pathEnum.MoveNext())
		{
			do
			{
				path = pathEnum.Current;
				if(!path.StartsWith(@"\\"))
				{
					node = m_factory.LoadNodeWithPath(path);
					if(node != null)
					{
						if(!m_selectedNodes.ContainsKey(node))
						m_selectedNodes.Add(node, node);

						if(node.CanBeMirrored())
						{
							InitCollectionWithMirroredTree(m_selectedNodes, node);
						}
					}
				}
				else
				{
					string realPath = m_factory.RemoveWildCards(path);
					if(!m_selectedPaths.Contains(realPath))
					{
						m_selectedPaths.Add(realPath);
					}
				}
			}while(pathEnum.MoveNext());
		}
	}
		
	public void InitExclusionTable(StringCollection exclusions)
	{
		FSTreeNode node;
		string path;

		StringEnumerator pathEnum = exclusions.GetEnumerator();
		if(pathEnum.MoveNext())
		{
			do
			{
				path = pathEnum.Current;
				if(!path.StartsWith(@"\\"))
				{
					node = m_factory.LoadNodeWithPath(path);
					if(node != null)
					{
						// An exclusion is kept only if some selected node lies strictly above it,
						// so one with no selected ancestor, or naming a selected node itself, is
						// dropped.
						if(!m_excludedNodes.ContainsKey(node) && FindAncestor(m_selectedNodes, node) != null)
						{
							m_excludedNodes.Add(node, node);
							if(node.CanBeMirrored())
							InitCollectionWithMirroredTree(m_excludedNodes, node);

						}
					}
				}
				else
				{
					string realPath = m_factory.RemoveWildCards(path);
					if(!m_excludedPaths.Contains(realPath))
					{
						m_excludedPaths.Add(realPath);
					}
				}

			}while(pathEnum.MoveNext());
		}
	}

	/// <summary>
	/// True when a selected node lies strictly above this node; the node being selected itself does
	/// not count.
	/// </summary>
	public bool IsExclusionRelevant(FSTreeNode node)
	{
		bool result = false;

		if(FindAncestor(m_selectedNodes, node) != null)
			result = true;

		return result;
	}
#endregion Public Methods

#region Private Methods
	private FSTreeNode.Err ItemChecked(FSTreeNode node)
	{
		FSTreeNode.Err err = FSTreeNode.Err.NoErr;

		if(m_ignoreChecks == false)
		{
			// A refused check is undone with m_ignoreChecks set, so the undo is not handled as an
			// uncheck.
			err = node.OkToCheck();
			if(err != FSTreeNode.Err.NoErr)
			{
				m_ignoreChecks = true;
				node.Checked = false;
				m_ignoreChecks = false;
			}
			else
			{
				// If this was the last unchecked sibling, the parent is checked instead of adding
				// this node. Example: P has children A and B, B is checked; checking A checks P,
				// whose own handling selects P and drops A and B from the table.
				if(node.Parent != null && HasSiblings(node) &&
						AllOtherSiblingsChecked(node))
				{
					m_recursionLevel++;
					((FSTreeNode)node.Parent).SetMixedState(false);
					node.Parent.Checked = true;
					m_recursionLevel--;
				}
				else
				{
					// The first checked child makes every ancestor show checked and mixed.
					if(node.Parent != null && NoOtherSiblingsChecked(node))
					{
						m_ignoreChecks = true;
						MarkAncestorsMixed(node);
						m_ignoreChecks = false;
					}
					UpdateCollections_ItemChecked(node);
				}

				// Only the click that started the chain pushes checks down, and only into expanded
				// children; the tables need no entries for them because the selected node covers
				// its descendants.
				if(m_recursionLevel == 0 && node.IsExpanded)
				{
					m_ignoreChecks = true;
					CheckChildren(node);
					m_ignoreChecks = false;
				}
			}
		}
		return err;
	}
	
	private FSTreeNode.Err ItemUnchecked(FSTreeNode node)
	{
		if(m_ignoreChecks == false)
		{
			// When this was the only checked child, or the only child, the parent is unchecked as
			// well, raising m_recursionLevel for that nested change.
			if(node.Parent != null && (node.Parent.Nodes.Count <= 1 || NoOtherSiblingsChecked(node)))
			{
					m_recursionLevel++;
					node.Parent.Checked = false;
					m_recursionLevel--;
			}
			else if(node.Parent != null && !node.GetMixedState() &&
					HasSiblings(node) && AllOtherSiblingsChecked(node))
			{
				m_ignoreChecks = true;
				MarkAncestorsMixed(node);
				m_ignoreChecks = false;
			}

			if(m_recursionLevel == 0)
			{
				if(node.IsExpanded)
				{
					m_ignoreChecks = true;
					UncheckChildren(node);
					m_ignoreChecks = false;
				}
				UpdateCollections_ItemUnchecked(node);
			}

			//Need to reset any mixed flag, because we're definitely not in mixed
			//state after node has been unchecked
			if(node.GetMixedState())
			{
				node.SetMixedState(false);
			}
		}
		return FSTreeNode.Err.NoErr;
	}

	/// <summary>
	/// Finds the same folder under another root-level node and sets its Checked to match. The
	/// clicked node's own root is skipped by a case-insensitive path compare. A root whose path
	/// equals the clicked path is used directly; a root whose path is a prefix of it is searched
	/// with LoadNodeWithPathOnTree. The first match ends the search. Example: clicking C:\Docs\a
	/// under root C:\ with another root C:\Docs finds C:\Docs\a on that tree.
	/// </summary>
	private void BroadcastClick(FSTreeNode clickedNode, bool _checked)
	{
		if(m_broadcasting == false)//Prevent infinite recursion
		{
			m_broadcasting = true;
			FSTreeNode node, rootNode, parentNode, topNode;
			string clickPath, actualPath;

			topNode = clickedNode;
			parentNode = (FSTreeNode)clickedNode.Parent;
			if(parentNode != null)
			{
				do
				{
					topNode = parentNode;
					parentNode = (FSTreeNode)parentNode.Parent;
				}while(parentNode != null);
			}

			IEnumerator rootEnum = m_factory.GetRootLevelEnumerator();
			rootNode = null;
			if(rootEnum.MoveNext())
			{

				do
				{
					if(rootNode != null)
						break;//We've found what we're looking for
					node = (FSTreeNode)rootEnum.Current;

					if(string.Compare(node.GetFilePath(), topNode.GetFilePath(), true) != 0)
					{
						clickPath = clickedNode.GetFilePath();
						actualPath = node.GetFilePath();
						//check if root path is descendent of clickedNodes path
						if(string.Compare(actualPath, clickPath, true) == 0)
						{
							rootNode = node;
						}
						else if(actualPath.Length > 0 && clickPath.StartsWith(actualPath))
						{
							rootNode = m_factory.LoadNodeWithPathOnTree(node, clickPath);
						}
					}

				} while(rootEnum.MoveNext());
			}

			if(rootNode != null)
			{
				rootNode.Checked = _checked;//We are populated with nodes now
			}
			m_broadcasting = false;
		}
	}

	private bool HasSiblings(TreeNode node)
	{
		bool result = false;

		if(node.Parent != null && node.Parent.Nodes.Count > 1)
			result = true;
		return result;
	}

	/// <summary>
	/// True when every sibling other than node is checked, and also when node is an only child;
	/// false when node has no parent. Stops at the first unchecked sibling.
	/// </summary>
	private bool AllOtherSiblingsChecked(TreeNode node)
	{
		bool result = true;

		TreeNode parent;
		if((parent = node.Parent) != null)
		{
			IEnumerator siblings = parent.Nodes.GetEnumerator();
			if(siblings.MoveNext())
			{
				do
				{
					if(!result)
						break;

					TreeNode sibling = (TreeNode)siblings.Current;
					if(!sibling.Equals(node))
					{
						result = sibling.Checked;
					}
				}while(siblings.MoveNext());
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// True when no sibling other than node is checked, including when node has no parent or no
	/// siblings.
	/// </summary>
	private bool NoOtherSiblingsChecked(TreeNode node)
	{
		IEnumerator siblings;
		bool result = true;

		TreeNode parent;
		if((parent = node.Parent) != null)
		{
			siblings = parent.Nodes.GetEnumerator();
			if(siblings.MoveNext())
			{
				while(result == true)
				{
					TreeNode sibling = (TreeNode)siblings.Current;
					if(!sibling.Equals(node) && sibling.Checked)
					{
						result = false;
					}
					if(!siblings.MoveNext())
						break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// True for a node with no children.
	/// </summary>
	private bool NoChildrenChecked(TreeNode node)
	{
		IEnumerator children;
		bool result = true;

		children = node.Nodes.GetEnumerator();
		if(children.MoveNext())
		{
			while(result == true)
			{
				if(((TreeNode)children.Current).Checked)
				{
					result = false;
			}
				if(!children.MoveNext())
					break;
		}
		}
		return result;
	}

	/// <summary>
	/// Walks from the parent up to the top of the tree; callers set m_ignoreChecks first so these
	/// Checked changes are not handled as clicks.
	/// </summary>
	private void MarkAncestorsMixed(FSTreeNode node)
	{
		FSTreeNode parent;
		if((parent = (FSTreeNode)node.Parent) != null)
		{
			do
			{
				parent.Checked = true;
				parent.SetMixedState(true);
				parent = (FSTreeNode)parent.Parent;
			}while(parent != null);
		}
	}

	private FSTreeNode GetRootNode(FSTreeNode node)
	{
		FSTreeNode parent = (FSTreeNode)node.Parent;
		FSTreeNode result = node;
		if(parent != null)
		{
			do
			{
				result = parent;
				parent = (FSTreeNode)parent.Parent;
			}while(parent != null);
		}
		return result;
	}

	/// <summary>
	/// Only loaded nodes are reached; expanded children are filled depth-first before the child
	/// itself is checked.
	/// </summary>
	private void CheckChildren(TreeNode node)
	{
		IEnumerator childEnumerator = node.Nodes.GetEnumerator();
		if(childEnumerator.MoveNext())
		{
			do
			{
				TreeNode child = (TreeNode)childEnumerator.Current;
				if(child.IsExpanded)
				{
					CheckChildren(child);
				}
				child.Checked = true;
			} while(childEnumerator.MoveNext());
		}
	}

	/// <summary>
	/// Also clears each child's mixed flag, since an unchecked node cannot be partly selected.
	/// </summary>
	private void UncheckChildren(FSTreeNode node)
	{
		FSTreeNode childNode;
		IEnumerator childEnumerator = node.Nodes.GetEnumerator();
		if(childEnumerator.MoveNext() == true)
		{
			do
			{
				childNode = (FSTreeNode)childEnumerator.Current;
				if(childNode.IsExpanded)
				{
					UncheckChildren(childNode);
				}
				childNode.SetMixedState(false);
				childNode.Checked = false;
			} while(childEnumerator.MoveNext() == true);
		}
	}

	/// <summary>
	/// Keeps the tables minimal after a check. The loop collects selected descendants of nodeToAdd
	/// and stops on finding nodeToAdd or a selected ancestor, leaving ancestorFound false. In that
	/// case nodeToAdd is already covered, so instead of adding it, the excluded node above it is
	/// split by PushExclusionsDown. Removals wait on a stack because a Hashtable may not change
	/// while it is enumerated.
	/// </summary>
	private void UpdateCollections_ItemChecked(FSTreeNode nodeToAdd)
	{
		FSTreeNode node;
		Stack parents = new Stack();

		// remove any child nodes which are already in the collection
		bool ancestorFound = true;

		IDictionaryEnumerator selectedNodes = m_selectedNodes.GetEnumerator();
		if(selectedNodes.MoveNext())
		{
			while(ancestorFound == true)
			{
				node = (FSTreeNode)selectedNodes.Key;
				if(!nodeToAdd.Equals(node) && !nodeToAdd.IsDescendentOf(node))
				{
					if(node.IsDescendentOf(nodeToAdd))
					{
						parents.Push(node);
					}
				}
				else
				{
					ancestorFound = false;
				}
				if(!selectedNodes.MoveNext())
					break;
			}
		}

		if(m_excludedNodes.Contains(nodeToAdd))
		{
			m_excludedNodes.Remove(nodeToAdd);
		}

		// Any exclusion at or below a newly checked node is void, whether or not the node becomes
		// a new root.
		RemoveDescendentsOfNode(m_excludedNodes, nodeToAdd);

		if(ancestorFound)
		{
			m_selectedNodes.Add(nodeToAdd, nodeToAdd);
		}
		else
		{
			FSTreeNode ancestorNode = FindAncestor(m_excludedNodes, nodeToAdd);
			if(ancestorNode != null)
			{
				m_excludedNodes.Remove(ancestorNode);
				PushExclusionsDown(ancestorNode, nodeToAdd);
			}
		}

		if(parents.Count > 0)
		{
			do
			{
				m_selectedNodes.Remove(parents.Pop());
			}while(parents.Count > 0);
		}
		IDebugBrowser debugBrowser = m_debugBrowser;
		if(debugBrowser != null)
		{
			debugBrowser.Refresh();
		}
	}

	/// <summary>
	/// Drops every selection at or below node and every exclusion below it. If a selected node
	/// still lies above, node becomes an exclusion and PromoteExclusion may merge it upward.
	/// </summary>
	private void UpdateCollections_ItemUnchecked(FSTreeNode node)
	{
		RemoveDescendentsOfNode(m_selectedNodes, node);

		if(m_selectedNodes.Contains(node))
			m_selectedNodes.Remove(node);

		//Remove child nodes which are already in the exclusions table
		Stack parents = new Stack();
		IDictionaryEnumerator excludedNodes = m_excludedNodes.GetEnumerator();
		if(excludedNodes.MoveNext())
		{
			do
			{
				FSTreeNode excludedNode = (FSTreeNode)excludedNodes.Key;
				if(excludedNode.IsDescendentOf(node))
				{
					parents.Push(excludedNode);
				}
			}while(excludedNodes.MoveNext());
		}
		if(parents.Count > 0)
		{
			do
			{
				m_excludedNodes.Remove(parents.Pop());
			}while(parents.Count > 0);
		}

		FSTreeNode parent;
		parent = FindAncestor(m_selectedNodes, node);
		if(parent != null)
		{
			m_excludedNodes.Add(node, node);
			PromoteExclusion(parent, node);
		}
		IDebugBrowser debugBrowser = m_debugBrowser;
		if(debugBrowser != null)
		{
			debugBrowser.Refresh();
		}
	}

	/// <summary>
	/// Walks up from excludedNode, replacing a full set of excluded children with their parent.
	/// Example: P is selected with children A and B, and A is excluded; excluding B removes A and B
	/// and adds P, and since P is selectedAncestor the loop ends and P leaves both tables. Stops
	/// early, keeping the selection, at the first level where some child is not excluded.
	/// </summary>
	private void PromoteExclusion(FSTreeNode selectedAncestor,
			FSTreeNode excludedNode)
	{
		if(!selectedAncestor.Equals(excludedNode))
		{
			Stack children;
			FSTreeNode parent;

			do
			{
				parent = (FSTreeNode)excludedNode.Parent;
				children = new Stack();
				//Special Case:  If this node has no siblings, we can promote it now
				if(excludedNode.Parent == null || excludedNode.Parent.Nodes.Count <= 1)
				{
					children.Push(excludedNode);
				}
				else if(!ContainsAllChildrenOfNode(m_excludedNodes, parent, children))
				{
					return;
				}

				if(children.Count > 0)
				{
					do
					{
						m_excludedNodes.Remove(children.Pop());
					}while(children.Count > 0);
				}
				m_excludedNodes.Add(parent, parent);
				excludedNode = parent;
			}while(!selectedAncestor.Equals(parent));
		}
		m_selectedNodes.Remove(selectedAncestor);
		m_excludedNodes.Remove(selectedAncestor);
	}

	private bool ContainsAllSiblingsOfNode(Hashtable collection,
			FSTreeNode node, Stack collectedChildren)
	{
		bool result = true;

		if(node.Parent != null)
		{
			IEnumerator _enum = node.Parent.Nodes.GetEnumerator();
			if(_enum.MoveNext())
			{
				do
				{
					if(result == false)
						break;
					else if(!node.Equals(_enum.Current))
					{
						if(collection.Contains(_enum.Current))
						{
							collectedChildren.Push(_enum.Current);
						}
						else
						{
							result = false;
						}
					}
				}while(_enum.MoveNext());
			}
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// True when node itself, or any node above it, is a key of collection.
	/// </summary>
	private bool ContainsNodeOrContainsAncestorOfNode(Hashtable collection,
			FSTreeNode node)
	{
		bool containsAncestor = false;

		IDictionaryEnumerator nodes = collection.GetEnumerator();
		if(nodes.MoveNext())
		{
			do
			{
				if(containsAncestor)
					break;

				FSTreeNode parent = (FSTreeNode)nodes.Key;
				if(node.Equals(parent) || node.IsDescendentOf(parent))
				{
					containsAncestor = true;
				}
			}while(nodes.MoveNext());
		}
		return containsAncestor;
	}

	private bool ContainsAncestorOfNode(Hashtable collection, FSTreeNode node)
	{
		bool containsAncestor = false;

		IDictionaryEnumerator nodes = collection.GetEnumerator();
		if(nodes.MoveNext())
		{
			do
			{
				if(containsAncestor)
					break;

				FSTreeNode parent = (FSTreeNode)nodes.Key;
				if(node.IsDescendentOf(parent))
				{
					containsAncestor = true;
				}
			}while(nodes.MoveNext());
		}
		return containsAncestor;
	}

	/// <summary>
	/// True when any key of collection lies strictly below node; node itself does not count.
	/// </summary>
	private bool ContainsDescendentOfNode(Hashtable collection, FSTreeNode node)
	{
		bool containsDescendent = false;

		IDictionaryEnumerator nodes = collection.GetEnumerator();
		if(nodes.MoveNext())
		{
			do
			{
				if(containsDescendent)
					break;

				FSTreeNode child = (FSTreeNode)nodes.Key;
				if(child.IsDescendentOf(node))
				{
					containsDescendent = true;
				}
			}while(nodes.MoveNext());
		}
		return containsDescendent;
	}

	/// <summary>
	/// False for a node with no children. Children found are pushed onto collectedChildren up to
	/// the first missing one, so the stack is complete only when the result is true.
	/// </summary>
	private bool ContainsAllChildrenOfNode(Hashtable collection, FSTreeNode node,
			Stack collectedChildren)
	{
		bool result = (node.Nodes.Count > 0 ? true : false);

		IEnumerator _enum = node.Nodes.GetEnumerator();
		if(_enum.MoveNext())
		{
			while(result == true)
			{
				FSTreeNode child =  (FSTreeNode)_enum.Current;
				if(collection.Contains(child))
				{
					collectedChildren.Push(child);
				}
				else
				{
					result = false;
				}

				if(!_enum.MoveNext())
					break;
			}
		}
		return result;
	}

	/// <summary>
	/// Strict descendants only; node itself stays. They are gathered first and removed after
	/// enumeration ends.
	/// </summary>
	private void RemoveDescendentsOfNode(Hashtable collection, FSTreeNode node)
	{
		IDictionaryEnumerator children;
		Stack dependentChildren = new Stack();

		children = collection.GetEnumerator();
		if(children.MoveNext())
		{
			do
			{
				FSTreeNode child = (FSTreeNode)children.Key;
				if(child.IsDescendentOf(node))
				{
					dependentChildren.Push(child);
				}
			}while(children.MoveNext());
		}//end if

		if(dependentChildren.Count > 0)
		{
			do
			{
				collection.Remove(dependentChildren.Pop());
			}while(dependentChildren.Count > 0);
		}
	}

	/// <summary>
	/// Returns the first key in enumeration order that lies strictly above node, or null when there
	/// is none or the table is empty.
	/// </summary>
	private FSTreeNode FindAncestor
	(Hashtable nodes, FSTreeNode node)
	{
		IDictionaryEnumerator parents;
		FSTreeNode ancestor = null;

		parents = nodes.GetEnumerator();
		if(parents.MoveNext())
		{
			while(ancestor == null)
			{
				FSTreeNode parent = (FSTreeNode)parents.Key;
				if(node.IsDescendentOf(parent))
				{
					ancestor = parent;
				}

				if(!parents.MoveNext())
					break;
			}//end while
		}
		return ancestor;
	}

	private void DemoteExclusion(FSTreeNode exclusionToDemote,
			FSTreeNode nodeToAdd)
	{
		m_excludedNodes.Remove(exclusionToDemote);
		PushExclusionsDown(exclusionToDemote, nodeToAdd);
		return;
	}

	/// <summary>
	/// Replaces one exclusion with exclusions of every sibling along the path down to nodeToAdd.
	/// Example: with C:\A excluded, checking C:\A\x whose siblings are y and z excludes y and z and
	/// stops at x. Each level must contain the next node on that path, so nodeToAdd must be a
	/// loaded descendant of parentNode.
	/// </summary>
	private void PushExclusionsDown(FSTreeNode parentNode, FSTreeNode nodeToAdd)
	{
		if(parentNode != nodeToAdd)
		{
			FSTreeNode _node, childNode;
			IEnumerator childEnum;

			do
			{
				childNode = null;

				childEnum = parentNode.Nodes.GetEnumerator();
				if(childEnum.MoveNext())
				{
					do
					{
						_node = (FSTreeNode)childEnum.Current;

						if(!nodeToAdd.Equals(_node) && !nodeToAdd.IsDescendentOf((_node)))
						{
							m_excludedNodes.Add(_node, _node);
						}
						else
						{
							childNode = _node;
						}
					}while(childEnum.MoveNext());
				}
				parentNode = childNode;
			}while(childNode != nodeToAdd);
		}
	}

	/// <summary>
	/// Locates the copy of sourceNode under another root-level node and adds it to collection if it
	/// is not already a key. The source's own root is skipped by reference, roots with an empty
	/// path are ignored, and the matching root's children are loaded before the search.
	/// </summary>
	private void InitCollectionWithMirroredTree(Hashtable collection,
			FSTreeNode sourceNode)
	{
		FSTreeNode node, rootNode, temp, topNode;
		string nodePath, sourcePath;

		topNode = sourceNode;
		temp = (FSTreeNode)sourceNode.Parent;
		if(temp != null)
		{
			do
			{
				topNode = temp;
				temp = (FSTreeNode)temp.Parent;
			}while(temp != null);
		}

		IEnumerator rootEnum = m_factory.GetRootLevelEnumerator();
		rootNode = null;
		if(rootEnum.MoveNext())
		{
			do
			{
				if(rootNode != null)
					break;//We've found what we're looking for
				node = (FSTreeNode)rootEnum.Current;
				if(node != topNode)
				{
					sourcePath = sourceNode.GetFilePath();
					nodePath = node.GetFilePath();
					//check if root path is descendent of sourceNodes path
					if(nodePath.Length > 0)
					{
						if(string.Compare(nodePath, sourcePath, true) == 0)
						{
							rootNode = node;
						}
						else if(sourcePath.StartsWith(nodePath))
						{
							m_factory.LoadChildren(node, true, true);
							rootNode = m_factory.LoadNodeWithPathOnTree(node, sourcePath);
						}
					}
				}

			} while(rootEnum.MoveNext());
		}

		if( rootNode != null)
		{
			if(collection.ContainsKey(rootNode) == false)
			{
				collection.Add(rootNode, rootNode);
			}
		}
	}
		
	private bool IsNetworkPath(string path)
	{
		int result;

		if(path.StartsWith(@"\\"))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	/// <summary>
	/// For a network node that matches a pending path, the string is moved into the node table. A
	/// selected path is checked first, so a path pending in both lists becomes a selection.
	/// </summary>
	private void HandleChildLoadedEvent(FSTreeNode node)
	{
		if(node.UsesNetworkPaths() == true)
		{
			string nodePath = node.GetFilePath();
			if(nodePath.Length > 0)
			{
				if(RemovePathFromCollection(m_selectedPaths, nodePath))
				{
					m_selectedNodes.Add(node, node);
				}
				else if(RemovePathFromCollection(m_excludedPaths, nodePath))
				{
					m_excludedNodes.Add(node, node);
				}
			}
		}
	}
	
	/// <summary>
	/// Removes every case-insensitive match of path and returns whether any was found. Matches are
	/// collected first because changing a StringCollection during enumeration invalidates the
	/// enumerator; the stored spelling is pushed, so Remove finds the exact entry.
	/// </summary>
	private bool RemovePathFromCollection(StringCollection collection,
			string path)
	{
		StringEnumerator _enum = collection.GetEnumerator();
		Stack removeStack = new Stack();

		if(_enum.MoveNext())
		{
			do
			{
				if(string.Compare(path, _enum.Current, true) == 0)
				{
					removeStack.Push(_enum.Current);
				}
			} while(_enum.MoveNext());
		}

		bool result = (removeStack.Count > 0 ? true : false);

		if(removeStack.Count > 0)
		{
			do
			{
				collection.Remove((String)removeStack.Pop());
			}while(removeStack.Count != 0);
		}
		return result;
	}
#endregion Private Methods

#region Finalizer
	public void pg()
	{
		GC.SuppressFinalize(this);
	}
#endregion
}
}
