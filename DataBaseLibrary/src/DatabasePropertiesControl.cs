using System;
using System.Windows.Forms;

namespace DalleRex.DataBaseLibrary
{
	/// <summary>
	/// The database's property page (File › Properties, always the first page): the folder the
	/// database is kept in, and the site ID mask. Apply makes the changes.
	/// </summary>
	public class DatabasePropertiesControl : UserControl
	{
		private DataBase m_DataBase;
		private TextBox m_txtLocation = new TextBox();
		private CheckBox m_chkSiteIDMask = new CheckBox();
		private TextBox m_txtSiteIDMask = new TextBox();

		public DatabasePropertiesControl(DataBase dataBase)
		{
			m_DataBase = dataBase;
			// The layout is made at this size; the anchors keep it when the page is docked.
			Size = new System.Drawing.Size(492, 120);
			Label lblLocation = new Label();
			lblLocation.Text = "Database location:";
			lblLocation.SetBounds(12, 16, 400, 20);
			m_txtLocation.SetBounds(12, 40, 380, 22);
			m_txtLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			m_txtLocation.Text = dataBase.DataBaseLocation;
			Button btnBrowse = new Button();
			btnBrowse.Text = "Browse...";
			btnBrowse.SetBounds(400, 39, 80, 24);
			btnBrowse.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnBrowse.Click += new EventHandler(Browse_Click);
			m_chkSiteIDMask.Text = "Site IDs must fit the mask:";
			m_chkSiteIDMask.SetBounds(12, 80, 200, 22);
			m_chkSiteIDMask.Checked = dataBase.IsSiteIDMaskEnabled;
			m_txtSiteIDMask.SetBounds(220, 80, 172, 22);
			m_txtSiteIDMask.Text = dataBase.SiteIDMask;
			Controls.AddRange(new Control[] { lblLocation, m_txtLocation, btnBrowse, m_chkSiteIDMask, m_txtSiteIDMask });
		}

		private void Browse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = m_txtLocation.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					m_txtLocation.Text = dialog.SelectedPath;
			}
		}

		/// <summary>Moves the database to the folder shown if it changed, and keeps the mask settings.</summary>
		public void Apply()
		{
			if (m_chkSiteIDMask.Checked != m_DataBase.IsSiteIDMaskEnabled)
				m_DataBase.IsSiteIDMaskEnabled = m_chkSiteIDMask.Checked;
			if (m_txtSiteIDMask.Text != m_DataBase.SiteIDMask)
				m_DataBase.SiteIDMask = m_txtSiteIDMask.Text;
			string location = m_txtLocation.Text.Trim();
			if (location.Length > 0 && location != m_DataBase.DataBaseLocation)
				m_DataBase.ChangeLocation(location);
		}
	}
}
