using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DalleRex.DataBaseLibrary
{
	/// <summary>
	/// Lets the user choose one of the sites of a logger family kept in a database folder (the
	/// sites whose setup file names that family) to load its configuration.
	/// </summary>
	public class LoadSiteFrm : Form
	{
		private string m_Family;
		private ListBox m_lbSites = new ListBox();
		private Button m_btnOK = new Button();
		private Button m_btnCancel = new Button();

		public LoadSiteFrm(string family)
		{
			m_Family = family;
			Text = "Load site";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(300, 300);
			m_lbSites.SetBounds(8, 8, 284, 250);
			m_lbSites.Sorted = true;
			m_lbSites.DoubleClick += delegate { if (m_lbSites.SelectedItem != null) DialogResult = DialogResult.OK; };
			m_btnOK.Text = "OK";
			m_btnOK.SetBounds(136, 266, 75, 25);
			m_btnOK.DialogResult = DialogResult.OK;
			m_btnCancel.Text = "Cancel";
			m_btnCancel.SetBounds(217, 266, 75, 25);
			m_btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = m_btnOK;
			CancelButton = m_btnCancel;
			Controls.AddRange(new Control[] { m_lbSites, m_btnOK, m_btnCancel });
		}

		/// <summary>Lists the family's sites in the database folder; true with the chosen site's name.</summary>
		public bool GetSite(ref string site, string location)
		{
			m_lbSites.Items.Clear();
			if (Directory.Exists(location))
			{
				foreach (string file in Directory.GetFiles(location, "*" + DataBase.SETUP_EXTENSION, SearchOption.AllDirectories))
				{
					string name = Path.GetFileName(file);
					name = name.Substring(0, name.Length - DataBase.SETUP_EXTENSION.Length);
					if (!name.EndsWith(".virtual") && Family(file) == m_Family)
						m_lbSites.Items.Add(name);
				}
			}
			if (ShowDialog() != DialogResult.OK || m_lbSites.SelectedItem == null)
				return false;
			site = (string)m_lbSites.SelectedItem;
			return true;
		}

		/// <summary>The logger family a setup file names; "" if it cannot be read.</summary>
		private static string Family(string file)
		{
			try
			{
				XmlDocument document = new XmlDocument();
				document.Load(file);
				XmlElement common = document.DocumentElement["Common"];
				return common == null ? "" : common.GetAttribute("LoggerFamily");
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}
