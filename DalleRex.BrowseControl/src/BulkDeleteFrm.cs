/*
 * Shows a checkable copy of a source tree so the user can tick branches, then removes the ticked
 * stored objects from the database passed to the constructor. AddRoot copies the source nodes,
 * keeping each node's Tag and image but leaving out shadow nodes and everything under them. The
 * check handlers keep all descendants of a checked node checked, and the select-all box applies
 * one state to every node. OK asks a Yes/No question; Yes runs the deletion walk and closes the
 * dialog with OK, while No leaves it open.
 */
using DalleRex.CommonData;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.BrowseControl
{
	public class BulkDeleteFrm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.TreeView m_tvItems;
		private System.Windows.Forms.CheckBox m_cbSelectAll;
		/// <summary>
		/// Database supplied by the constructor and used by DeleteSelected when the user confirms.
		/// </summary>
		private DalleRex.DataBaseLibrary.DataBase	m_DB;
		private System.Windows.Forms.ImageList imglstDatabase;
		private System.ComponentModel.IContainer components;

		public BulkDeleteFrm(DalleRex.DataBaseLibrary.DataBase db)
		{
			InitializeComponent();
			m_DB = db;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BulkDeleteFrm));
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_tvItems = new System.Windows.Forms.TreeView();
			this.imglstDatabase = new System.Windows.Forms.ImageList(this.components);
			this.m_cbSelectAll = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_btnCancel
			// 
			resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Name = "m_btnCancel";
			// 
			// m_btnOK
			// 
			resources.ApplyResources(this.m_btnOK, "m_btnOK");
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_tvItems
			// 
			resources.ApplyResources(this.m_tvItems, "m_tvItems");
			this.m_tvItems.CheckBoxes = true;
			this.m_tvItems.ImageList = this.imglstDatabase;
			this.m_tvItems.ItemHeight = 16;
			this.m_tvItems.Name = "m_tvItems";
			this.m_tvItems.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_tvItems_BeforeCheck);
			this.m_tvItems.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_tvItems_AfterCheck);
			// 
			// imglstDatabase
			// 
			this.imglstDatabase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstDatabase.ImageStream")));
			this.imglstDatabase.TransparentColor = System.Drawing.Color.Transparent;
			this.imglstDatabase.Images.SetKeyName(0, "");
			this.imglstDatabase.Images.SetKeyName(1, "");
			this.imglstDatabase.Images.SetKeyName(2, "");
			this.imglstDatabase.Images.SetKeyName(3, "");
			this.imglstDatabase.Images.SetKeyName(4, "");
			this.imglstDatabase.Images.SetKeyName(5, "");
			this.imglstDatabase.Images.SetKeyName(6, "");
			this.imglstDatabase.Images.SetKeyName(7, "");
			this.imglstDatabase.Images.SetKeyName(8, "");
			// 
			// m_cbSelectAll
			// 
			resources.ApplyResources(this.m_cbSelectAll, "m_cbSelectAll");
			this.m_cbSelectAll.Name = "m_cbSelectAll";
			this.m_cbSelectAll.CheckedChanged += new System.EventHandler(this.m_cbSelectAll_CheckedChanged);
			// 
			// BulkDeleteFrm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_cbSelectAll);
			this.Controls.Add(this.m_tvItems);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Name = "BulkDeleteFrm";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Creates a node under parent, or at the tree's top level when parent is null, and uses
		/// the same image for the normal and selected states.
		/// </summary>
		private TreeNode	Add(TreeNode parent, string name, object tag, int intImgIndex)
		{
			TreeNode node = null;
			if( null == parent )
			{
				node = m_tvItems.Nodes.Add(name);
				node.Tag = tag;
				node.ImageIndex = intImgIndex;
				node.SelectedImageIndex = intImgIndex;
				
				return node;
			}
			node = parent.Nodes.Add(name);
			node.Tag = tag;
			node.ImageIndex = intImgIndex;
			node.SelectedImageIndex = intImgIndex;
				
			return	node;

		}
		
		/// <summary>
		/// The root is copied through Add directly, so the shadow-node check in AddChildren applies
		/// only to its descendants, never to the root itself.
		/// </summary>
		public void AddRoot(TreeNode nodeSrc)
		{
			m_tvItems.ImageList = imglstDatabase;
			m_tvItems.Invalidate();
			TreeNode node = Add(null, nodeSrc.Text, nodeSrc.Tag, nodeSrc.ImageIndex);

			foreach( TreeNode child in nodeSrc.Nodes )
			{
				AddChildren(node, child);
			}
		}

		private void AddChildren(TreeNode nodeParent, TreeNode nodeSrc)
		{
			// Shadow nodes (images 10 to 12) carry a site that stands elsewhere, so they are not offered.
			if (nodeSrc.ImageIndex >= 10 && nodeSrc.ImageIndex <= 12)
			{
				return;
			}
			nodeParent = Add(nodeParent, nodeSrc.Text,  nodeSrc.Tag, nodeSrc.ImageIndex);
			
			foreach( TreeNode nodeChild in nodeSrc.Nodes)
			{
				AddChildren(nodeParent, nodeChild);
			}
		}

		
		/// <summary>
		/// Collects the Tag of every checked node that has a non-null Tag; unlike Delete, it also
		/// includes checked nodes below a checked node.
		/// </summary>
		public ArrayList Selected()
		{
			ArrayList arList = new ArrayList();

			foreach( TreeNode node in m_tvItems.Nodes )
			{
				GetSelected(arList, node);
			}

			return arList;

		}

		/// <summary>
		/// Children are visited before the node itself, so within one branch the deeper tags come
		/// first in the list.
		/// </summary>
		public void GetSelected(ArrayList arList, TreeNode nodeParent)
		{
			foreach( TreeNode node in nodeParent.Nodes )
			{
				GetSelected(arList, node);
			}
			if( null != nodeParent.Tag ) 
			{
				if( true == nodeParent.Checked )
				{
					arList.Add( nodeParent.Tag );
				}
			}

		}

		private void m_cbSelectAll_CheckedChanged(object sender, System.EventArgs e)
		{
			foreach( TreeNode node in m_tvItems.Nodes )
			{
				SelectAll(node, m_cbSelectAll.Checked);
			}
		
		}


		private void SelectAll(TreeNode parent, bool newState)
		{
			// Setting Checked raises BeforeCheck and AfterCheck on each node, so the tree's check
			// handlers also run during this walk.
			parent.Checked = newState;
			foreach( TreeNode child in parent.Nodes )
			{
				SelectAll(child, newState);
			}
		}
		
		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			// Only a Yes answer deletes and sets DialogResult.OK, which closes the modal form.
			if( DialogResult.Yes == MessageBox.Show( Language.srBulkDeleteMsg, Language.srBulkDelete,
				MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1 ) )
			{
				// DeleteSelected catches its own errors, so the dialog still closes with OK after
				// a failed deletion.
				DeleteSelected();
				DialogResult = DialogResult.OK;
			}

		}

		private void DeleteSelected()
		{

			try
			{
				Cursor.Current = Cursors.WaitCursor;
				// An exception from any RemovePWObject call ends the whole walk, so nodes after it
				// are left in place and only the message is shown.
				foreach( TreeNode node in m_tvItems.Nodes )
				{
					Delete(node, m_DB);
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}

		}
		/// <summary>
		/// Only the topmost checked node of each branch that holds a stored object goes to the
		/// database; its subtree is not visited.
		/// </summary>
		private void Delete(TreeNode node, DalleRex.DataBaseLibrary.DataBase db)
		{
			if( false == node.Checked )
			{
				foreach( TreeNode child in node.Nodes )
				{
					Delete(child, db);
				}
			}
			else
			{
				PWObject obj = node.Tag as PWObject;
				if( null != obj )
				{
					db.RemovePWObject(obj);
				}
				else
				{
					// A checked node whose Tag is not a PWObject passes the deletion down to its
					// children instead.
					foreach( TreeNode child in node.Nodes )
					{
						Delete(child, db);
					}
				}
			}
		}

		

		private void m_tvItems_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Pushes the node's new state onto every descendant, so checking or unchecking a
			// parent does the same to its whole subtree.
			foreach( TreeNode node in e.Node.Nodes )
			{
				SelectAll(node, e.Node.Checked);
			}
		}

		private void m_tvItems_BeforeCheck(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			// Blocks unchecking a node while its parent is checked, so a checked parent's subtree
			// stays fully checked; top-level nodes are never blocked.
			if( null != e.Node.Parent )
			{
				if(true == e.Node.Checked && e.Node.Parent.Checked == true)
				{
					e.Cancel = true;
				}else
				{
					e.Cancel = false;
				}
			}

		}
	}
}
