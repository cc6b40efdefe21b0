using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.DataBaseLibrary.DynamicGroups;

namespace DalleRex.BrowseControl
{
	/// <summary>
	/// The Views dialog: adds, removes, renames and edits the filters of the views (dynamic
	/// groups). It works on the list it is given; the caller applies Views after OK. Two views
	/// may not share a name.
	/// </summary>
	public class CreateViews : System.Windows.Forms.Form
	{
		private List<DynamicGroup> m_Views;
		private bool m_bShowing;

		private System.Windows.Forms.ListBox m_lstViews;
		private System.Windows.Forms.Label m_lblName;
		private System.Windows.Forms.TextBox m_txtName;
		private System.Windows.Forms.Label m_lblFilter;
		private System.Windows.Forms.TextBox m_txtFilter;
		private System.Windows.Forms.Button m_btnAdd;
		private System.Windows.Forms.Button m_btnRemove;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;

		public CreateViews(List<DynamicGroup> views)
		{
			InitializeComponent();
			m_Views = views;
			foreach (DynamicGroup view in m_Views)
			{
				m_lstViews.Items.Add(view.Name);
			}
			if (m_lstViews.Items.Count > 0)
			{
				m_lstViews.SelectedIndex = 0;
			}
			ShowSelected();
		}

		/// <summary>The views as edited.</summary>
		public List<DynamicGroup> Views { get { return m_Views; } }

		private DynamicGroup Selected
		{
			get { return m_lstViews.SelectedIndex >= 0 ? m_Views[m_lstViews.SelectedIndex] : null; }
		}

		private void ShowSelected()
		{
			m_bShowing = true;
			m_txtName.Text = Selected != null ? Selected.Name : "";
			m_txtFilter.Text = Selected != null ? Selected.Filter : "";
			m_txtName.Enabled = m_txtFilter.Enabled = m_btnRemove.Enabled = Selected != null;
			m_bShowing = false;
		}

		private void m_lstViews_SelectedIndexChanged(object sender, EventArgs e)
		{
			ShowSelected();
		}

		private void m_txtName_TextChanged(object sender, EventArgs e)
		{
			if (!m_bShowing && Selected != null)
			{
				Selected.Name = m_txtName.Text;
				m_lstViews.Items[m_lstViews.SelectedIndex] = m_txtName.Text;
			}
		}

		private void m_txtFilter_TextChanged(object sender, EventArgs e)
		{
			if (!m_bShowing && Selected != null)
			{
				Selected.Filter = m_txtFilter.Text;
			}
		}

		private void m_btnAdd_Click(object sender, EventArgs e)
		{
			int i = 1;
			while (m_Views.Exists(delegate(DynamicGroup view) { return view.Name == Language.srView + i; }))
			{
				i++;
			}
			m_Views.Add(new DynamicGroup(Language.srView + i, "*"));
			m_lstViews.Items.Add(Language.srView + i);
			m_lstViews.SelectedIndex = m_lstViews.Items.Count - 1;
		}

		private void m_btnRemove_Click(object sender, EventArgs e)
		{
			int index = m_lstViews.SelectedIndex;
			if (index >= 0)
			{
				m_Views.RemoveAt(index);
				m_lstViews.Items.RemoveAt(index);
				m_lstViews.SelectedIndex = Math.Min(index, m_lstViews.Items.Count - 1);
				ShowSelected();
			}
		}

		private void m_btnOK_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < m_Views.Count; i++)
			{
				string name = m_Views[i].Name;
				if (!DalleRex.DataBaseLibrary.DataBase.IsLegalPWObjectName(ref name))
				{
					MessageBox.Show(this, Language.srNameContainsIllegalCharacters, Language.srEditViews);
					return;
				}
				for (int j = 0; j < i; j++)
				{
					if (string.Equals(m_Views[j].Name, name, StringComparison.OrdinalIgnoreCase))
					{
						MessageBox.Show(this, Language.srDuplicateViewNames + " (" + name + ")", Language.srDuplicateView);
						return;
					}
				}
				m_Views[i].Name = name;
			}
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.m_lstViews = new System.Windows.Forms.ListBox();
			this.m_lblName = new System.Windows.Forms.Label();
			this.m_txtName = new System.Windows.Forms.TextBox();
			this.m_lblFilter = new System.Windows.Forms.Label();
			this.m_txtFilter = new System.Windows.Forms.TextBox();
			this.m_btnAdd = new System.Windows.Forms.Button();
			this.m_btnRemove = new System.Windows.Forms.Button();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_lstViews
			// 
			this.m_lstViews.Location = new System.Drawing.Point(8, 8);
			this.m_lstViews.Name = "m_lstViews";
			this.m_lstViews.Size = new System.Drawing.Size(160, 186);
			this.m_lstViews.SelectedIndexChanged += new System.EventHandler(this.m_lstViews_SelectedIndexChanged);
			// 
			// m_lblName
			// 
			this.m_lblName.Location = new System.Drawing.Point(176, 8);
			this.m_lblName.Size = new System.Drawing.Size(200, 16);
			this.m_lblName.Text = "Name";
			// 
			// m_txtName
			// 
			this.m_txtName.Location = new System.Drawing.Point(176, 26);
			this.m_txtName.Name = "m_txtName";
			this.m_txtName.Size = new System.Drawing.Size(200, 20);
			this.m_txtName.TextChanged += new System.EventHandler(this.m_txtName_TextChanged);
			// 
			// m_lblFilter
			// 
			this.m_lblFilter.Location = new System.Drawing.Point(176, 56);
			this.m_lblFilter.Size = new System.Drawing.Size(200, 16);
			this.m_lblFilter.Text = "Site names like (* and ? wildcards)";
			// 
			// m_txtFilter
			// 
			this.m_txtFilter.Location = new System.Drawing.Point(176, 74);
			this.m_txtFilter.Name = "m_txtFilter";
			this.m_txtFilter.Size = new System.Drawing.Size(200, 20);
			this.m_txtFilter.TextChanged += new System.EventHandler(this.m_txtFilter_TextChanged);
			// 
			// m_btnAdd
			// 
			this.m_btnAdd.Location = new System.Drawing.Point(8, 200);
			this.m_btnAdd.Name = "m_btnAdd";
			this.m_btnAdd.Size = new System.Drawing.Size(75, 23);
			this.m_btnAdd.Text = "Add";
			this.m_btnAdd.Click += new System.EventHandler(this.m_btnAdd_Click);
			// 
			// m_btnRemove
			// 
			this.m_btnRemove.Location = new System.Drawing.Point(93, 200);
			this.m_btnRemove.Name = "m_btnRemove";
			this.m_btnRemove.Size = new System.Drawing.Size(75, 23);
			this.m_btnRemove.Text = "Remove";
			this.m_btnRemove.Click += new System.EventHandler(this.m_btnRemove_Click);
			// 
			// m_btnOK
			// 
			this.m_btnOK.Location = new System.Drawing.Point(220, 200);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Size = new System.Drawing.Size(75, 23);
			this.m_btnOK.Text = "OK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(301, 200);
			this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.m_btnCancel.Text = "Cancel";
			// 
			// CreateViews
			// 
			this.AcceptButton = this.m_btnOK;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 231);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.m_lstViews, this.m_lblName, this.m_txtName,
				this.m_lblFilter, this.m_txtFilter, this.m_btnAdd, this.m_btnRemove, this.m_btnOK, this.m_btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = Language.srEditViews;
			this.ResumeLayout(false);
		}
	}
}
