using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.CommonData;

namespace DalleRex.BrowseControl
{
	/// <summary>
	/// The Bulk Move dialog: the groups, sub groups and sites ticked on the left move under the
	/// group, sub group or database chosen on the right, where the database allows it
	/// (CanMoveObject). A ticked node moves with everything below it.
	/// </summary>
	public class BulkMoveFrm : System.Windows.Forms.Form
	{
		private DalleRex.DataBaseLibrary.DataBase m_DB;

		private System.Windows.Forms.Label m_lblItems;
		private System.Windows.Forms.TreeView m_tvItems;
		private System.Windows.Forms.Label m_lblDestination;
		private System.Windows.Forms.TreeView m_tvDestination;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;

		public BulkMoveFrm(DalleRex.DataBaseLibrary.DataBase db)
		{
			InitializeComponent();
			m_DB = db;
		}

		/// <summary>Offers the node and the groups and sub groups below it as destinations.</summary>
		public void AddDestinationRoot(TreeNode nodeSrc)
		{
			m_tvDestination.ImageList = nodeSrc.TreeView != null ? nodeSrc.TreeView.ImageList : null;
			m_tvItems.ImageList = m_tvDestination.ImageList;
			Copy(m_tvDestination.Nodes, nodeSrc, ObjectType.Database | ObjectType.Group | ObjectType.SubGroup);
			m_tvDestination.ExpandAll();
		}

		/// <summary>Offers the node and the groups, sub groups and sites below it for moving.</summary>
		public void AddRoot(TreeNode nodeSrc)
		{
			Copy(m_tvItems.Nodes, nodeSrc, ObjectType.Group | ObjectType.SubGroup | ObjectType.Site);
		}

		/// <summary>Copies the node and those below it whose object is of the kinds; shadow nodes are not copied.</summary>
		private void Copy(TreeNodeCollection nodes, TreeNode nodeSrc, ObjectType types)
		{
			PWObject pw = nodeSrc.Tag as PWObject;
			if (pw == null || (pw.DataObjectType & types) == 0 || (nodeSrc.ImageIndex >= 10 && nodeSrc.ImageIndex <= 12))
			{
				return;
			}
			TreeNode node = nodes.Add(nodeSrc.Text);
			node.Tag = pw;
			node.ImageIndex = node.SelectedImageIndex = nodeSrc.ImageIndex;
			foreach (TreeNode child in nodeSrc.Nodes)
			{
				Copy(node.Nodes, child, types);
			}
		}

		/// <summary>The objects of the ticked nodes, leaving out those below a ticked node.</summary>
		private void GetSelected(ArrayList arList, TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Checked)
				{
					arList.Add(node.Tag);
				}
				else
				{
					GetSelected(arList, node.Nodes);
				}
			}
		}

		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			if (m_tvDestination.SelectedNode == null)
			{
				MessageBox.Show(this, Language.srDestinationNotSelected, Language.srBulkMove);
				return;
			}
			ArrayList selected = new ArrayList();
			GetSelected(selected, m_tvItems.Nodes);
			if (selected.Count == 0 || DialogResult.Yes != MessageBox.Show(this, Language.srBulkMoveMsg, Language.srBulkMove,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{
				return;
			}
			PWObject destination = (PWObject)m_tvDestination.SelectedNode.Tag;
			string errors = "";
			foreach (PWObject pw in selected)
			{
				if (pw == destination)
				{
					errors += pw.Name + ": " + Language.srSelectedSameToDestination + "\n";
				}
				else if (!m_DB.CanMoveObject(pw, destination))
				{
					errors += pw.Name + ": " + Language.srMoveError + "\n";
				}
				else
				{
					m_DB.MovePWObject(pw, destination, false);
				}
			}
			if (errors.Length > 0)
			{
				MessageBox.Show(this, errors, Language.srBulkMove, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.m_lblItems = new System.Windows.Forms.Label();
			this.m_tvItems = new System.Windows.Forms.TreeView();
			this.m_lblDestination = new System.Windows.Forms.Label();
			this.m_tvDestination = new System.Windows.Forms.TreeView();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_lblItems
			// 
			this.m_lblItems.Location = new System.Drawing.Point(8, 8);
			this.m_lblItems.Size = new System.Drawing.Size(240, 16);
			this.m_lblItems.Text = Language.srCurrentLoction;
			// 
			// m_tvItems
			// 
			this.m_tvItems.CheckBoxes = true;
			this.m_tvItems.HideSelection = false;
			this.m_tvItems.Location = new System.Drawing.Point(8, 26);
			this.m_tvItems.Name = "m_tvItems";
			this.m_tvItems.Size = new System.Drawing.Size(240, 300);
			// 
			// m_lblDestination
			// 
			this.m_lblDestination.Location = new System.Drawing.Point(256, 8);
			this.m_lblDestination.Size = new System.Drawing.Size(240, 16);
			this.m_lblDestination.Text = "Destination";
			// 
			// m_tvDestination
			// 
			this.m_tvDestination.HideSelection = false;
			this.m_tvDestination.Location = new System.Drawing.Point(256, 26);
			this.m_tvDestination.Name = "m_tvDestination";
			this.m_tvDestination.Size = new System.Drawing.Size(240, 300);
			// 
			// m_btnOK
			// 
			this.m_btnOK.Location = new System.Drawing.Point(340, 334);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Size = new System.Drawing.Size(75, 23);
			this.m_btnOK.Text = "OK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(421, 334);
			this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.m_btnCancel.Text = "Cancel";
			// 
			// BulkMoveFrm
			// 
			this.AcceptButton = this.m_btnOK;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(504, 365);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.m_lblItems, this.m_tvItems,
				this.m_lblDestination, this.m_tvDestination, this.m_btnOK, this.m_btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = Language.srBulkMove;
			this.ResumeLayout(false);
		}
	}
}
