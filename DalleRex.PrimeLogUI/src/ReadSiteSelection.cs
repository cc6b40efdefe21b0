using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.PrimeLogUI.Config;

namespace DalleRex.PrimeLogUI
{
	/// <summary>
	/// Chooses the PrimeLog site to call when loggers are reached over the modem: the sites of
	/// the database with their numbers. The chosen site is read back (the readback form opens
	/// with its name and number) or, made with a_blnProgram, opened in the program form.
	/// </summary>
	public class ReadSiteSelection : Form, IPlugInForm
	{
		private static ResourceManager resourceManager = new ResourceManager("PrimeLogUI.Language", Assembly.GetExecutingAssembly());

		private CLPrimeLog m_objPlugIn;
		private DataBase m_objDataBase;
		private bool m_blnProgram;
		private ListView listSites = new ListView();
		private Button btnOk = new Button();
		private Button btnCancel = new Button();

		public ReadSiteSelection(CLPrimeLog a_objPlugIn, DataBase a_objDataBase, bool a_blnProgram)
		{
			m_objPlugIn = a_objPlugIn;
			m_objDataBase = a_objDataBase;
			m_blnProgram = a_blnProgram;
			Text = resourceManager.GetString("srSelectSite");
			ClientSize = new Size(420, 300);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			listSites.View = View.Details;
			listSites.FullRowSelect = true;
			listSites.MultiSelect = false;
			listSites.SetBounds(8, 8, 404, 250);
			listSites.Columns.Add(resourceManager.GetString("srSite"), 220);
			listSites.Columns.Add(resourceManager.GetString("srPhoneNumber"), 170);
			listSites.DoubleClick += new EventHandler(btnOk_Click);
			btnOk.Text = resourceManager.GetString(m_blnProgram ? "srProgram" : "srReadback");
			btnOk.SetBounds(256, 266, 75, 26);
			btnOk.Click += new EventHandler(btnOk_Click);
			btnCancel.Text = resourceManager.GetString("srCancel");
			btnCancel.SetBounds(337, 266, 75, 26);
			btnCancel.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { listSites, btnOk, btnCancel });
			if (m_objDataBase != null)
			{
				foreach (PWObject site in m_objDataBase.Manager.LookUpFamilySites(PrimeLogConfig.LOGGER_FAMILY))
				{
					ListViewItem item = new ListViewItem(new string[] { site.Name, site.PhoneNumber });
					item.Tag = site;
					listSites.Items.Add(item);
				}
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (listSites.SelectedItems.Count == 0)
				return;
			PWObject site = (PWObject)listSites.SelectedItems[0].Tag;
			IHostBI host = ((IPlugBI)m_objPlugIn).Host;
			Close();
			if (m_blnProgram)
			{
				ProgramForm program = host.CreatePlugInForm(m_objPlugIn, (int)CLPrimeLog.FormID.Program) as ProgramForm;
				if (program != null)
					program.LoadConfig(site);
				return;
			}
			ReadbackForm readback = host.CreatePlugInForm(m_objPlugIn, (int)CLPrimeLog.FormID.Readback) as ReadbackForm;
			if (readback != null)
			{
				readback.NameOfSite = site.Name;
				readback.PhoneNumber = site.PhoneNumber;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (m_blnProgram || ((IPlugBI)m_objPlugIn).Host.GetPlugInForm(m_objPlugIn, (int)CLPrimeLog.FormID.Readback) == null)
				CLPrimeLog.m_objProgram.Enabled = true;
			base.OnFormClosed(e);
		}

		IPlugBI IPlugInForm.SourcePlugIn { get { return m_objPlugIn; } }
		bool IPlugInForm.CloseAfterCreate { get { return false; } }
		PWStatusBarPanel[] IPlugInForm.StatusBarPanels { get { return null; } }
		PWToolBar[] IPlugInForm.ToolBars { get { return null; } }
		PWTabPage[] IPlugInForm.PropertyPages { get { return null; } }

		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}
	}
}
