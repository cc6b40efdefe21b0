using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Pages filed under categories: a tree of the categories and their pages at the left, the
	/// page chosen at the right (choosing a category shows its first page). A category may hold
	/// sub categories. The control widens to fit its widest page; with DockFillPages the pages
	/// fill the space it has instead.
	/// </summary>
	public class PropertiesControl : UserControl
	{
		private TreeView m_Tree = new TreeView();
		private Panel m_PagePanel = new Panel();
		private ArrayList m_Pages = new ArrayList();
		private Control m_SelectedPage;
		private bool m_DockFillPages;

		public PropertiesControl()
		{
			m_Tree.Dock = DockStyle.Left;
			m_Tree.HideSelection = false;
			m_Tree.AfterSelect += new TreeViewEventHandler(Tree_AfterSelect);
			m_PagePanel.Dock = DockStyle.Fill;
			m_PagePanel.AutoScroll = true;
			Controls.Add(m_PagePanel);
			Controls.Add(m_Tree);
		}

		/// <summary>Every page, in the order added.</summary>
		public ArrayList Pages { get { return m_Pages; } }

		public int TreeWidth { get { return m_Tree.Width; } set { m_Tree.Width = value; } }

		public bool DockFillPages
		{
			get { return m_DockFillPages; }
			set
			{
				m_DockFillPages = value;
				foreach (Control page in m_Pages)
					page.Dock = value ? DockStyle.Fill : DockStyle.None;
			}
		}

		/// <summary>The page shown; setting it shows that page and selects it in the tree.</summary>
		public Control SelectedPage
		{
			get { return m_SelectedPage; }
			set
			{
				m_SelectedPage = value;
				foreach (Control page in m_Pages)
					page.Visible = page == value;
				TreeNode node = value == null ? null : FindPageNode(m_Tree.Nodes, value);
				if (node != null && m_Tree.SelectedNode != node)
					m_Tree.SelectedNode = node;
			}
		}

		public TreeNode AddCategory(string name)
		{
			return AddCategory(name, null);
		}

		/// <summary>Adds a category under the parent category (at the top without one).</summary>
		public TreeNode AddCategory(string name, TreeNode parent)
		{
			TreeNode node = new TreeNode(name);
			node.Tag = new ArrayList();
			(parent == null ? m_Tree.Nodes : parent.Nodes).Add(node);
			return node;
		}

		/// <summary>Adds a page (shown in the tree by its Text) to the category; the first page added is shown.</summary>
		public void AddPage(TreeNode category, Control page)
		{
			((ArrayList)category.Tag).Add(page);
			TreeNode node = new TreeNode(page.Text);
			node.Tag = page;
			category.Nodes.Add(node);
			category.Expand();
			m_Pages.Add(page);
			page.Dock = m_DockFillPages ? DockStyle.Fill : DockStyle.None;
			page.Visible = false;
			m_PagePanel.Controls.Add(page);
			Width = Math.Max(Width, TreeWidth + page.Width + 4);
			if (m_SelectedPage == null)
				SelectedPage = page;
		}

		/// <summary>The names of the top categories, in order.</summary>
		public ArrayList GetCategories()
		{
			ArrayList names = new ArrayList();
			foreach (TreeNode node in m_Tree.Nodes)
			{
				if (node.Tag is ArrayList)
					names.Add(node.Text);
			}
			return names;
		}

		public TreeNode GetCategoryNode(string name)
		{
			return GetCategoryNode(name, null);
		}

		/// <summary>The category of the name under the parent category (at the top without one); null when there is none.</summary>
		public TreeNode GetCategoryNode(string name, TreeNode parent)
		{
			foreach (TreeNode node in parent == null ? m_Tree.Nodes : parent.Nodes)
			{
				if (node.Tag is ArrayList && node.Text == name)
					return node;
			}
			return null;
		}

		public ArrayList GetCategoryPages(string name)
		{
			return GetCategoryPages(name, null);
		}

		/// <summary>
		/// A new list of the pages of the category of the name under the parent (at the top
		/// without one); where the parent has no category of that name, of the parent itself.
		/// </summary>
		public ArrayList GetCategoryPages(string name, TreeNode parent)
		{
			TreeNode node = GetCategoryNode(name, parent) ?? parent;
			return node == null ? new ArrayList() : new ArrayList((ArrayList)node.Tag);
		}

		/// <summary>Removes the category with its pages.</summary>
		public void RemoveCategory(TreeNode category)
		{
			foreach (Control page in (ArrayList)category.Tag)
			{
				m_Pages.Remove(page);
				m_PagePanel.Controls.Remove(page);
			}
			category.Remove();
		}

		/// <summary>Removes the page from its category and the control.</summary>
		public void RemovePage(Control page)
		{
			TreeNode node = FindPageNode(m_Tree.Nodes, page);
			if (node != null)
			{
				((ArrayList)node.Parent.Tag).Remove(page);
				node.Remove();
			}
			m_Pages.Remove(page);
			m_PagePanel.Controls.Remove(page);
			if (m_SelectedPage == page)
				m_SelectedPage = null;
		}

		/// <summary>Makes every page at least as large as the page area (a larger page scrolls).</summary>
		public void FitPages()
		{
			foreach (Control page in m_Pages)
				page.Size = new Size(Math.Max(page.Width, m_PagePanel.ClientSize.Width), Math.Max(page.Height, m_PagePanel.ClientSize.Height));
		}

		/// <summary>The page whose Text is the given one; null when there is none.</summary>
		public Control GetPageNode(string text)
		{
			foreach (Control page in m_Pages)
			{
				if (page.Text == text)
					return page;
			}
			return null;
		}

		private static TreeNode FindPageNode(TreeNodeCollection nodes, Control page)
		{
			foreach (TreeNode node in nodes)
			{
				TreeNode found = node.Tag == page ? node : FindPageNode(node.Nodes, page);
				if (found != null)
					return found;
			}
			return null;
		}

		private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			ArrayList pages = e.Node.Tag as ArrayList;
			Control page = pages != null ? (pages.Count > 0 ? (Control)pages[0] : null) : (Control)e.Node.Tag;
			if (page != null && page != m_SelectedPage)
				SelectedPage = page;
		}
	}
}
