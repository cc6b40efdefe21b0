using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.PlugIn;

namespace DalleRex.BrowseControl
{
	/// <summary>
	/// The Add Site dialog: it lists the kinds of site the plug-ins can create (each plug-in
	/// answering the broadcast "newsiteavailable" gives its text, e.g. its logger family) and
	/// hands the chosen one to the plug-in that gave it with "createnewsite" (ArgIn: an
	/// ArrayList whose first item is that text).
	/// </summary>
	public class NewSite : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_lblSiteType;
		private System.Windows.Forms.ListBox m_lstSiteTypes;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private ArrayList m_arAnswers = new ArrayList();

		private NewSite(ArrayList answers)
		{
			InitializeComponent();
			foreach (PlugCmd answer in answers)
			{
				if (answer.ArgOut is string)
				{
					m_arAnswers.Add(answer);
					m_lstSiteTypes.Items.Add(answer.ArgOut);
				}
			}
			if (m_lstSiteTypes.Items.Count > 0)
			{
				m_lstSiteTypes.SelectedIndex = 0;
			}
		}

		/// <summary>Asks the plug-ins, lets the user choose and passes the choice on.</summary>
		public static void Show(IHostBI host)
		{
			ArrayList answers;
			host.ExecuteReturn(new PlugCmd(null, "", "newsiteavailable", null), out answers);
			NewSite dialog = new NewSite(answers);
			if (dialog.ShowDialog(host.MainForm) == DialogResult.OK && dialog.m_lstSiteTypes.SelectedIndex >= 0)
			{
				PlugCmd chosen = (PlugCmd)dialog.m_arAnswers[dialog.m_lstSiteTypes.SelectedIndex];
				host.Execute(new PlugCmd(null, chosen.DestPlug.PlugID, "createnewsite", new ArrayList(new object[] { chosen.ArgOut })));
			}
			dialog.Dispose();
		}

		private void m_lstSiteTypes_DoubleClick(object sender, EventArgs e)
		{
			if (m_lstSiteTypes.SelectedIndex >= 0)
			{
				DialogResult = DialogResult.OK;
			}
		}

		private void InitializeComponent()
		{
			this.m_lblSiteType = new System.Windows.Forms.Label();
			this.m_lstSiteTypes = new System.Windows.Forms.ListBox();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_lblSiteType
			// 
			this.m_lblSiteType.Location = new System.Drawing.Point(8, 8);
			this.m_lblSiteType.Size = new System.Drawing.Size(264, 16);
			this.m_lblSiteType.Text = "Type of site";
			// 
			// m_lstSiteTypes
			// 
			this.m_lstSiteTypes.Location = new System.Drawing.Point(8, 28);
			this.m_lstSiteTypes.Name = "m_lstSiteTypes";
			this.m_lstSiteTypes.Size = new System.Drawing.Size(264, 134);
			this.m_lstSiteTypes.DoubleClick += new System.EventHandler(this.m_lstSiteTypes_DoubleClick);
			// 
			// m_btnOK
			// 
			this.m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_btnOK.Location = new System.Drawing.Point(116, 170);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Size = new System.Drawing.Size(75, 23);
			this.m_btnOK.Text = "OK";
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.Location = new System.Drawing.Point(197, 170);
			this.m_btnCancel.Size = new System.Drawing.Size(75, 23);
			this.m_btnCancel.Text = "Cancel";
			// 
			// NewSite
			// 
			this.AcceptButton = this.m_btnOK;
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(280, 201);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.m_lblSiteType, this.m_lstSiteTypes, this.m_btnOK, this.m_btnCancel });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = Language.srAddSite;
			this.ResumeLayout(false);
		}
	}
}
