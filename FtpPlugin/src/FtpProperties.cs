using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using Valmebex.Communications.FTP;

namespace FtpPlugin
{
	/// <summary>
	/// The FTP property page: download on or off, the minutes between checks, and the servers
	/// with their logins and folders. The servers are edited as copies; CurrentFtpSettings gives
	/// what the page shows, for ApplyProperties to save.
	/// </summary>
	public class FtpProperties : UserControl
	{
		private FtpSettings m_FtpSettings;
		private FtpManager m_FtpManager;
		private FtpPlugin m_PlugIn;
		private List<FtpClientSettings> m_Servers;
		private bool m_Loading;
		private int m_Row;

		private CheckBox chkEnabled = new CheckBox();
		private NumericUpDown numInterval = new NumericUpDown();
		private ListBox lstServers = new ListBox();
		private Button btnAdd = new Button();
		private Button btnRemove = new Button();
		private TextBox txtServer = new TextBox();
		private TextBox txtUser = new TextBox();
		private TextBox txtPassword = new TextBox();
		private TextBox txtRemoteDirectory = new TextBox();
		private TextBox txtLocalDirectory = new TextBox();

		public FtpProperties(FtpSettings settings, FtpManager manager, FtpPlugin plugIn)
		{
			m_FtpSettings = settings;
			m_FtpManager = manager;
			m_PlugIn = plugIn;
			InitializeComponent();

			chkEnabled.Checked = settings.IsEnabled;
			numInterval.Value = Math.Max(numInterval.Minimum, Math.Min(numInterval.Maximum, settings.Interval));
			m_Servers = settings.ClientSettings.ConvertAll(delegate(FtpClientSettings server) { return server.Clone(); });
			foreach (FtpClientSettings server in m_Servers)
				lstServers.Items.Add(server);
			if (lstServers.Items.Count > 0)
				lstServers.SelectedIndex = 0;
			ShowServer();
		}

		/// <summary>New settings holding what the page shows.</summary>
		public FtpSettings CurrentFtpSettings
		{
			get
			{
				FtpSettings settings = new FtpSettings();
				settings.IsEnabled = chkEnabled.Checked;
				settings.Interval = (int)numInterval.Value;
				settings.ClientSettings.Clear();
				settings.ClientSettings.AddRange(m_Servers.ConvertAll(delegate(FtpClientSettings server) { return server.Clone(); }));
				return settings;
			}
		}

		private FtpClientSettings SelectedServer
		{
			get { return lstServers.SelectedItem as FtpClientSettings; }
		}

		private void ShowServer()
		{
			m_Loading = true;
			FtpClientSettings server = SelectedServer;
			foreach (TextBox box in new TextBox[] { txtServer, txtUser, txtPassword, txtRemoteDirectory, txtLocalDirectory })
				box.Enabled = server != null;
			btnRemove.Enabled = server != null;
			txtServer.Text = server == null ? "" : server.ServerName;
			txtUser.Text = server == null ? "" : server.Credentials.UserName;
			txtPassword.Text = server == null ? "" : server.Credentials.Password;
			txtRemoteDirectory.Text = server == null ? "" : server.RemoteDirectory;
			txtLocalDirectory.Text = server == null ? "" : server.LocalDirectory;
			m_Loading = false;
		}

		private void Field_TextChanged(object sender, EventArgs e)
		{
			FtpClientSettings server = SelectedServer;
			if (m_Loading || server == null)
				return;
			server.ServerName = txtServer.Text;
			server.Credentials = new NetworkCredential(txtUser.Text, txtPassword.Text);
			server.RemoteDirectory = txtRemoteDirectory.Text;
			server.LocalDirectory = txtLocalDirectory.Text;
			if (sender == txtServer)
				lstServers.Items[lstServers.SelectedIndex] = server;
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			FtpClientSettings server = new FtpClientSettings(Language.srNewServer, new NetworkCredential("", ""));
			m_Servers.Add(server);
			lstServers.SelectedIndex = lstServers.Items.Add(server);
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			FtpClientSettings server = SelectedServer;
			if (server != null)
			{
				m_Servers.Remove(server);
				lstServers.Items.Remove(server);
				if (lstServers.Items.Count > 0)
					lstServers.SelectedIndex = 0;
				ShowServer();
			}
		}

		private void InitializeComponent()
		{
			TableLayoutPanel layout = new TableLayoutPanel();
			layout.Dock = DockStyle.Top;
			layout.AutoSize = true;
			layout.ColumnCount = 2;
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));

			chkEnabled.Text = Language.srEnabled;
			chkEnabled.AutoSize = true;
			layout.Controls.Add(chkEnabled, 0, m_Row++);
			layout.SetColumnSpan(chkEnabled, 2);

			numInterval.Minimum = 1;
			numInterval.Maximum = 1440;
			AddRow(layout, Language.srInterval, numInterval);

			lstServers.Dock = DockStyle.Fill;
			lstServers.Height = 80;
			lstServers.SelectedIndexChanged += delegate(object sender, EventArgs e) { ShowServer(); };
			AddRow(layout, Language.srServers, lstServers);

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			btnAdd.Text = Language.srAdd;
			btnAdd.Click += new EventHandler(btnAdd_Click);
			btnRemove.Text = Language.srRemove;
			btnRemove.Click += new EventHandler(btnRemove_Click);
			buttons.Controls.Add(btnAdd);
			buttons.Controls.Add(btnRemove);
			layout.Controls.Add(buttons, 1, m_Row++);

			txtPassword.PasswordChar = '*';
			AddRow(layout, Language.srServer, txtServer);
			AddRow(layout, Language.srUserName, txtUser);
			AddRow(layout, Language.srPassword, txtPassword);
			AddRow(layout, Language.srRemoteDirectory, txtRemoteDirectory);
			AddRow(layout, Language.srLocalDirectory, txtLocalDirectory);
			foreach (TextBox box in new TextBox[] { txtServer, txtUser, txtPassword, txtRemoteDirectory, txtLocalDirectory })
				box.TextChanged += new EventHandler(Field_TextChanged);

			Controls.Add(layout);
			Name = "FtpProperties";
			Size = new System.Drawing.Size(420, 320);
		}

		private void AddRow(TableLayoutPanel layout, string caption, Control control)
		{
			Label label = new Label();
			label.Text = caption;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			int row = m_Row++;
			layout.Controls.Add(label, 0, row);
			if (!(control is ListBox))
				control.Dock = DockStyle.Fill;
			layout.Controls.Add(control, 1, row);
		}
	}
}
