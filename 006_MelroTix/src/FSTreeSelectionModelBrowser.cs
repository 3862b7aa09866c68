using System;
using System.Collections;
using System.Windows.Forms;

namespace MelroTix
{
	/// <summary>
	/// A window for following a selection model while its tree is clicked: it lists the paths
	/// of the selected nodes (+) and of the excluded ones (-), and the model has it refresh on
	/// each change.
	/// </summary>
	public class FSTreeSelectionModelBrowser : Form, IDebugBrowser
	{
		private FSTreeSelectionModel m_model;
		private ListBox m_list;

		public FSTreeSelectionModelBrowser( FSTreeSelectionModel model )
		{
			m_model = model;
			m_list = new ListBox();
			m_list.Dock = DockStyle.Fill;
			Controls.Add( m_list );
			Text = "FSTreeSelectionModel";
			ShowInTaskbar = false;
			m_model.DebugBrowser = this;
			Refresh();
		}

		public override void Refresh()
		{
			m_list.BeginUpdate();
			m_list.Items.Clear();
			IEnumerator nodes = m_model.GetSelectedItems();
			while( nodes.MoveNext() )
			{
				m_list.Items.Add( "+ " + ((FSTreeNode)nodes.Current).GetFilePath() );
			}
			nodes = m_model.GetExcludedItems();
			while( nodes.MoveNext() )
			{
				m_list.Items.Add( "- " + ((FSTreeNode)nodes.Current).GetFilePath() );
			}
			m_list.EndUpdate();
			base.Refresh();
		}
	}
}
