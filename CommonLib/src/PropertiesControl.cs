using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// A tree of categories and pages beside the page chosen in it: each page is a control shown
	/// under its category's node by its Text, and choosing its node (or the first page of a
	/// category) shows it on the right. A page is first shown when it is chosen.
	/// </summary>
	public class PropertiesControl : UserControl
	{
		private TreeView m_Tree = new TreeView();
		private Panel m_Panel = new Panel();
		private Control m_SelectedPage;
		private bool m_DockFillPages = true;

		public PropertiesControl()
		{
			m_Tree.Dock = DockStyle.Left;
			m_Tree.Width = 150;
			m_Tree.HideSelection = false;
			m_Tree.AfterSelect += new TreeViewEventHandler(m_Tree_AfterSelect);
			m_Panel.Dock = DockStyle.Fill;
			m_Panel.AutoScroll = true;
			Controls.Add(m_Panel);
			Controls.Add(m_Tree);
		}

		public int TreeWidth
		{
			get { return m_Tree.Width; }
			set { m_Tree.Width = value; }
		}

		/// <summary>Pages fill the area beside the tree; else they keep their own size.</summary>
		public bool DockFillPages
		{
			get { return m_DockFillPages; }
			set { m_DockFillPages = value; }
		}

		public TreeNode AddCategory(string name)
		{
			return AddCategory(name, null);
		}

		/// <summary>A category node under parent (at the top without one).</summary>
		public TreeNode AddCategory(string name, TreeNode parent)
		{
			TreeNode node = new TreeNode(name);
			if (parent == null)
				m_Tree.Nodes.Add(node);
			else
				parent.Nodes.Add(node);
			node.EnsureVisible();
			return node;
		}

		public void RemoveCategory(TreeNode category)
		{
			foreach (TreeNode node in category.Nodes)
			{
				if (node.Tag is Control)
					m_Panel.Controls.Remove((Control)node.Tag);
			}
			category.Remove();
		}

		public void AddPage(TreeNode category, Control page)
		{
			TreeNode node = new TreeNode(page.Text);
			node.Tag = page;
			category.Nodes.Add(node);
			category.Expand();
			page.Visible = false;
			if (m_DockFillPages)
				page.Dock = DockStyle.Fill;
			else
				page.Location = new Point(0, 0);
			m_Panel.Controls.Add(page);
		}

		public void RemovePage(Control page)
		{
			TreeNode node = FindNode(m_Tree.Nodes, delegate(TreeNode n) { return n.Tag == page; });
			if (node != null)
				node.Remove();
			m_Panel.Controls.Remove(page);
			if (m_SelectedPage == page)
				m_SelectedPage = null;
		}

		/// <summary>The category node of that name, at any depth; null if there is none.</summary>
		public TreeNode GetCategoryNode(string name)
		{
			return FindNode(m_Tree.Nodes, delegate(TreeNode n) { return n.Tag == null && n.Text == name; });
		}

		/// <summary>The page whose node has that text; null if there is none.</summary>
		public Control GetPageNode(string text)
		{
			TreeNode node = FindNode(m_Tree.Nodes, delegate(TreeNode n) { return n.Tag is Control && n.Text == text; });
			return node == null ? null : (Control)node.Tag;
		}

		/// <summary>The page shown; setting it shows that page and selects its node.</summary>
		public Control SelectedPage
		{
			get { return m_SelectedPage; }
			set
			{
				if (m_SelectedPage != null && m_SelectedPage != value)
					m_SelectedPage.Visible = false;
				m_SelectedPage = value;
				if (value == null)
					return;
				value.Visible = true;
				value.BringToFront();
				TreeNode node = FindNode(m_Tree.Nodes, delegate(TreeNode n) { return n.Tag == value; });
				if (node != null && m_Tree.SelectedNode != node)
					m_Tree.SelectedNode = node;
			}
		}

		private void m_Tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode node = e.Node;
			while (node != null && !(node.Tag is Control))
				node = node.Nodes.Count > 0 ? node.Nodes[0] : null;
			if (node != null)
				SelectedPage = (Control)node.Tag;
		}

		private delegate bool NodeMatch(TreeNode node);

		private static TreeNode FindNode(TreeNodeCollection nodes, NodeMatch match)
		{
			foreach (TreeNode node in nodes)
			{
				if (match(node))
					return node;
				TreeNode found = FindNode(node.Nodes, match);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
