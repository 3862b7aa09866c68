using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TaldarenUtilities.Controls
{
	public delegate void ClosableTabControlPageEventHandler(object sender, ClosableTabControlPageEventArgs e);
	public delegate void ClosableTabControlPageClosingEventHandler(object sender, ClosableTabControlPageClosingEventArgs e);
	public delegate void ClosableTabControlPageChangedEventHandler(object sender, ClosableTabControlPageChangedEventArgs e);

	/// <summary>
	/// Names the page an event is about.
	/// </summary>
	public class ClosableTabControlPageEventArgs : EventArgs
	{
		private ClosableTabPage m_page;

		public ClosableTabControlPageEventArgs(ClosableTabPage page)
		{
			m_page = page;
		}

		public ClosableTabPage Page
		{
			get { return m_page; }
		}
	}

	/// <summary>
	/// A page is about to close; setting Cancel keeps it.
	/// </summary>
	public class ClosableTabControlPageClosingEventArgs : ClosableTabControlPageEventArgs
	{
		private bool m_cancel;

		public ClosableTabControlPageClosingEventArgs(ClosableTabPage page) : base(page)
		{
			m_cancel = false;
		}

		public bool Cancel
		{
			get { return m_cancel; }
			set { m_cancel = value; }
		}
	}

	/// <summary>
	/// The current page has changed; NextPage is the page now shown.
	/// </summary>
	public class ClosableTabControlPageChangedEventArgs : EventArgs
	{
		private ClosableTabPage m_nextPage;

		public ClosableTabControlPageChangedEventArgs(ClosableTabPage nextPage)
		{
			m_nextPage = nextPage;
		}

		public ClosableTabPage NextPage
		{
			get { return m_nextPage; }
		}
	}

	/// <summary>
	/// A tab page that may carry a close mark on its tab. Its tab shows toolTip; message, if
	/// any, is the question asked before the page closes. Control is the control that fills
	/// the page.
	/// </summary>
	public class ClosableTabPage : TabPage
	{
		private bool m_closable;
		private string m_message;
		private Control m_control;

		public ClosableTabPage(string text, string toolTip, string message) : base(text)
		{
			m_closable = true;
			m_message = message;
			ToolTipText = toolTip;
		}

		public bool Closable
		{
			get { return m_closable; }
			set
			{
				m_closable = value;
				if (Parent != null)
					Parent.Invalidate();
			}
		}

		public string Message
		{
			get { return m_message; }
		}

		public Control Control
		{
			get { return m_control; }
			set
			{
				if (m_control != null)
					Controls.Remove(m_control);
				m_control = value;
				if (m_control != null)
					Controls.Add(m_control);
			}
		}
	}

	/// <summary>
	/// A tab control whose closable pages have a close mark (x) on their tab. Clicking it asks
	/// the page's question, if it has one, raises PageClosing, and unless that is cancelled
	/// removes the page and raises PageRemoved. CurrentPageChanged follows every change of the
	/// shown page.
	/// </summary>
	public class ClosableTabControl : TabControl
	{
		private const int CloseMarkSize = 8;

		public event ClosableTabControlPageChangedEventHandler CurrentPageChanged;
		public event ClosableTabControlPageClosingEventHandler PageClosing;
		public event ClosableTabControlPageEventHandler PageRemoved;

		public ClosableTabControl()
		{
			DrawMode = TabDrawMode.OwnerDrawFixed;
			ShowToolTips = true;
			Padding = new Point(Padding.X + CloseMarkSize, Padding.Y);
		}

		/// <summary>
		/// The number of pages.
		/// </summary>
		public int Count
		{
			get { return TabCount; }
		}

		private bool m_adding;

		public void Add(ClosableTabPage page)
		{
			m_adding = true;
			TabPages.Add(page);
			m_adding = false;
		}

		// The first page added shows without being selected by the user, as on Windows.
		protected override void OnSelecting(TabControlCancelEventArgs e)
		{
			if (!m_adding)
				base.OnSelecting(e);
		}

		public new ClosableTabPage SelectedTab
		{
			get { return base.SelectedTab as ClosableTabPage; }
			set { base.SelectedTab = value; }
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);

			ClosableTabControlPageChangedEventHandler handler = CurrentPageChanged;
			if (handler != null)
				handler(this, new ClosableTabControlPageChangedEventArgs(SelectedTab));
		}

		// A page inserted before the shown one takes its index: show the page at that index.
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			foreach (Control page in TabPages)
				page.Visible = page == base.SelectedTab;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);

			TabPage page = TabPages[e.Index];
			Rectangle bounds = GetTabRect(e.Index);
			if (IsClosable(e.Index))
				bounds.Width -= CloseMarkSize + 4;
			TextRenderer.DrawText(e.Graphics, page.Text, Font, bounds, ForeColor,
				TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine);

			if (IsClosable(e.Index))
			{
				Rectangle mark = GetCloseMarkBounds(e.Index);
				using (Pen pen = new Pen(ForeColor, 1.5f))
				{
					e.Graphics.DrawLine(pen, mark.Left, mark.Top, mark.Right, mark.Bottom);
					e.Graphics.DrawLine(pen, mark.Left, mark.Bottom, mark.Right, mark.Top);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if (e.Button != MouseButtons.Left)
				return;

			for (int i = 0; i < TabCount; i++)
			{
				if (IsClosable(i) && GetCloseMarkBounds(i).Contains(e.Location))
				{
					ClosePage((ClosableTabPage)TabPages[i]);
					break;
				}
			}
		}

		private void ClosePage(ClosableTabPage page)
		{
			if (page.Message != null && page.Message.Length != 0 &&
				MessageBox.Show(page.Message, FindForm() != null ? FindForm().Text : "", MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}

			ClosableTabControlPageClosingEventArgs closing = new ClosableTabControlPageClosingEventArgs(page);
			ClosableTabControlPageClosingEventHandler closingHandler = PageClosing;
			if (closingHandler != null)
				closingHandler(this, closing);
			if (closing.Cancel)
				return;

			// Show the page before it, so that the selection does not fall on another page by chance.
			int index = TabPages.IndexOf(page);
			if (index == SelectedIndex && index > 0)
				SelectedIndex = index - 1;
			TabPages.Remove(page);

			ClosableTabControlPageEventHandler removedHandler = PageRemoved;
			if (removedHandler != null)
				removedHandler(this, new ClosableTabControlPageEventArgs(page));
		}

		private bool IsClosable(int index)
		{
			ClosableTabPage page = TabPages[index] as ClosableTabPage;
			return page != null && page.Closable;
		}

		private Rectangle GetCloseMarkBounds(int index)
		{
			Rectangle tab = GetTabRect(index);
			return new Rectangle(tab.Right - CloseMarkSize - 4, tab.Top + (tab.Height - CloseMarkSize) / 2,
				CloseMarkSize, CloseMarkSize);
		}
	}
}
