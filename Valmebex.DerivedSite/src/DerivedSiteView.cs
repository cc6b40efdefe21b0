using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Valmebex.DerivedSite
{
	/// <summary>
	/// The window that creates a derived site under a group (or the database), or shows and
	/// changes the flows an existing derived site adds up. Flows are added with + (inflow) or
	/// - (outflow); OK saves the site and works out its data. One window is open at a time.
	/// </summary>
	public class DerivedSiteView : Form
	{
		private static DerivedSiteView m_Instance;

		private DataBase m_DataBase;
		private PWObject m_PWObject;
		private bool m_Create;

		private Label m_lblName;
		private TextBox m_txtName;
		private Label m_lblAvailable;
		private ListBox m_lstAvailable;
		private Label m_lblSources;
		private ListBox m_lstSources;
		private Button m_btnAdd;
		private Button m_btnSubtract;
		private Button m_btnRemove;
		private Button m_btnOK;
		private Button m_btnCancel;

		/// <summary>A logging function offered as a source.</summary>
		private class Choice
		{
			public PWObject m_LoggingFunction;

			public Choice(PWObject loggingFunction)
			{
				m_LoggingFunction = loggingFunction;
			}

			public override string ToString()
			{
				return m_LoggingFunction.Parent.Name + "\\" + m_LoggingFunction.Name;
			}
		}

		/// <summary>
		/// Shows the window, closing one already open: with a_blnCreate for a new derived site
		/// under pw, else for the derived site pw.
		/// </summary>
		public static void ShowInstance(DataBase db, PWObject pw, IHostBI host, bool a_blnCreate)
		{
			if (m_Instance != null && !m_Instance.IsDisposed)
			{
				m_Instance.Close();
			}
			m_Instance = new DerivedSiteView(db, pw, a_blnCreate);
			m_Instance.Show(host.MainForm);
		}

		private DerivedSiteView(DataBase db, PWObject pw, bool a_blnCreate)
		{
			m_DataBase = db;
			m_PWObject = pw;
			m_Create = a_blnCreate;
			InitializeComponent();

			DerivedSiteSkeleton skeleton = new DerivedSiteSkeleton(db, pw, a_blnCreate);
			if (a_blnCreate)
			{
				Text = "Create derived site";
				int i = 1;
				while (db.Manager.ObjectExists("Derived site" + i, ObjectType.Site, db.Manager.Root))
				{
					i++;
				}
				m_txtName.Text = "Derived site" + i;
			}
			else
			{
				Text = "Derived site " + pw.Name;
				m_txtName.Text = pw.Name;
				m_txtName.ReadOnly = true;
				foreach (LoggingFunctionSkeleton source in skeleton.Sources)
				{
					m_lstSources.Items.Add(source);
				}
			}
			// A site cannot be made from itself, nor from the derived sites made from it.
			List<PWObject> excluded = new List<PWObject>();
			if (!a_blnCreate)
			{
				Downstream(pw, excluded);
			}
			foreach (PWObject site in db.Manager.Sites)
			{
				if (excluded.Contains(site))
				{
					continue;
				}
				foreach (PWObject loggingFunction in site.Select(delegate(PWObject obj) { return obj.IsLoggingFunction(); }, false))
				{
					LoggingFunction data = db.GetLoggedData(loggingFunction);
					if (data != null && DataUnitsType.CanConvert(data.DataUnits, DataUnitsEnum.lPerSecond))
					{
						m_lstAvailable.Items.Add(new Choice(loggingFunction));
					}
				}
			}
		}

		private static void Downstream(PWObject site, List<PWObject> found)
		{
			if (found.Contains(site))
			{
				return;
			}
			found.Add(site);
			foreach (PWObject derived in site.m_ForwardDerivedSites)
			{
				Downstream(derived, found);
			}
		}

		private void AddSource(double factor)
		{
			Choice choice = m_lstAvailable.SelectedItem as Choice;
			if (choice != null)
			{
				m_lstSources.Items.Add(new LoggingFunctionSkeleton(choice.m_LoggingFunction.Parent.Name, choice.m_LoggingFunction.Name, factor));
			}
		}

		private void m_btnAdd_Click(object sender, EventArgs e)
		{
			AddSource(1);
		}

		private void m_btnSubtract_Click(object sender, EventArgs e)
		{
			AddSource(-1);
		}

		private void m_btnRemove_Click(object sender, EventArgs e)
		{
			if (m_lstSources.SelectedIndex >= 0)
			{
				m_lstSources.Items.RemoveAt(m_lstSources.SelectedIndex);
			}
		}

		private void m_btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				if (m_lstSources.Items.Count == 0)
				{
					MessageBox.Show(this, "Add at least one flow to the derived site.", Text);
					return;
				}
				PWObject site = m_PWObject;
				if (m_Create)
				{
					string name = m_txtName.Text;
					if (!DataBase.IsLegalPWObjectName(ref name) || m_DataBase.Manager.ObjectExists(name, ObjectType.Site, m_DataBase.Manager.Root))
					{
						MessageBox.Show(this, "The name '" + name + "' cannot be used for a new site.", Text);
						return;
					}
					site = m_DataBase.AddPWObject(name, ObjectType.Site, m_PWObject);
				}
				DerivedSite derivedSite = new DerivedSite(m_DataBase, site, true);
				foreach (LoggingFunctionSkeleton source in m_lstSources.Items)
				{
					derivedSite.Sources.Add(new LoggingFunctionSkeleton(source.m_SiteName, source.m_LoggingFunctionName, source.m_Factor));
					derivedSite.Sources[derivedSite.Sources.Count - 1].m_PWObject = m_DataBase.FindObject(source.m_SiteName, ObjectType.Site, null, false);
				}
				derivedSite.Save();
				Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text);
			}
		}

		private void m_btnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void InitializeComponent()
		{
			m_lblName = new Label();
			m_txtName = new TextBox();
			m_lblAvailable = new Label();
			m_lstAvailable = new ListBox();
			m_lblSources = new Label();
			m_lstSources = new ListBox();
			m_btnAdd = new Button();
			m_btnSubtract = new Button();
			m_btnRemove = new Button();
			m_btnOK = new Button();
			m_btnCancel = new Button();
			SuspendLayout();

			m_lblName.Text = "Name";
			m_lblName.Location = new Point(8, 11);
			m_lblName.Size = new Size(60, 20);
			m_txtName.Name = "m_txtName";
			m_txtName.Location = new Point(72, 8);
			m_txtName.Size = new Size(200, 20);

			m_lblAvailable.Text = "Flows";
			m_lblAvailable.Location = new Point(8, 40);
			m_lblAvailable.Size = new Size(200, 16);
			m_lstAvailable.Name = "m_lstAvailable";
			m_lstAvailable.Location = new Point(8, 58);
			m_lstAvailable.Size = new Size(220, 220);

			m_btnAdd.Name = "m_btnAdd";
			m_btnAdd.Text = "+ >";
			m_btnAdd.Location = new Point(236, 100);
			m_btnAdd.Size = new Size(48, 23);
			m_btnAdd.Click += new EventHandler(m_btnAdd_Click);
			m_btnSubtract.Name = "m_btnSubtract";
			m_btnSubtract.Text = "- >";
			m_btnSubtract.Location = new Point(236, 130);
			m_btnSubtract.Size = new Size(48, 23);
			m_btnSubtract.Click += new EventHandler(m_btnSubtract_Click);
			m_btnRemove.Name = "m_btnRemove";
			m_btnRemove.Text = "<";
			m_btnRemove.Location = new Point(236, 160);
			m_btnRemove.Size = new Size(48, 23);
			m_btnRemove.Click += new EventHandler(m_btnRemove_Click);

			m_lblSources.Text = "Derived flow";
			m_lblSources.Location = new Point(292, 40);
			m_lblSources.Size = new Size(200, 16);
			m_lstSources.Name = "m_lstSources";
			m_lstSources.Location = new Point(292, 58);
			m_lstSources.Size = new Size(220, 220);

			m_btnOK.Name = "m_btnOK";
			m_btnOK.Text = "OK";
			m_btnOK.Location = new Point(356, 288);
			m_btnOK.Size = new Size(75, 23);
			m_btnOK.Click += new EventHandler(m_btnOK_Click);
			m_btnCancel.Text = "Cancel";
			m_btnCancel.Location = new Point(437, 288);
			m_btnCancel.Size = new Size(75, 23);
			m_btnCancel.Click += new EventHandler(m_btnCancel_Click);

			AcceptButton = m_btnOK;
			CancelButton = m_btnCancel;
			ClientSize = new Size(520, 320);
			Controls.AddRange(new Control[] { m_lblName, m_txtName, m_lblAvailable, m_lstAvailable, m_btnAdd, m_btnSubtract,
				m_btnRemove, m_lblSources, m_lstSources, m_btnOK, m_btnCancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}
	}
}
