using System.Collections.Generic;
using System.Net;
using Valmebex.Utilities;

namespace Valmebex.Communications.FTP
{
	/// <summary>
	/// The user's FTP settings, kept in the "FTP" section of the program's settings file: whether
	/// the download is on, the minutes between checks for new files, and the servers.
	/// </summary>
	public class FtpSettings
	{
		private const string Section = "FTP";

		private bool m_IsEnabled;
		private int m_Interval = 15;
		private List<FtpClientSettings> m_ClientSettings = new List<FtpClientSettings>();

		public FtpSettings()
		{
			Load();
		}

		public bool IsEnabled
		{
			get { return m_IsEnabled; }
			set { m_IsEnabled = value; }
		}

		/// <summary>Minutes between two checks for new files.</summary>
		public int Interval
		{
			get { return m_Interval; }
			set { m_Interval = value; }
		}

		public List<FtpClientSettings> ClientSettings
		{
			get { return m_ClientSettings; }
		}

		/// <summary>Reads the settings back; the server list is refilled in place, as forms may show it.</summary>
		public void Load()
		{
			ConfigFile config = new ConfigFile();
			m_IsEnabled = config.GetBoolean(Section, "Enabled", false);
			m_Interval = config.GetInteger(Section, "Interval", 15);
			m_ClientSettings.Clear();
			int count = config.GetInteger(Section, "ServerCount", 0);
			for (int i = 0; i < count; i++)
			{
				FtpClientSettings server = new FtpClientSettings(config.GetString(Section, "Server" + i, ""),
					new NetworkCredential(config.GetString(Section, "User" + i, ""), config.GetString(Section, "Password" + i, "")));
				server.RemoteDirectory = config.GetString(Section, "RemoteDirectory" + i, "");
				server.LocalDirectory = config.GetString(Section, "LocalDirectory" + i, "");
				m_ClientSettings.Add(server);
			}
		}

		public void Save()
		{
			ConfigFile config = new ConfigFile();
			config.SetBoolean(Section, "Enabled", m_IsEnabled);
			config.SetInteger(Section, "Interval", m_Interval);
			config.SetInteger(Section, "ServerCount", m_ClientSettings.Count);
			for (int i = 0; i < m_ClientSettings.Count; i++)
			{
				FtpClientSettings server = m_ClientSettings[i];
				config.SetString(Section, "Server" + i, server.ServerName);
				config.SetString(Section, "User" + i, server.Credentials.UserName);
				config.SetString(Section, "Password" + i, server.Credentials.Password);
				config.SetString(Section, "RemoteDirectory" + i, server.RemoteDirectory);
				config.SetString(Section, "LocalDirectory" + i, server.LocalDirectory);
			}
		}
	}
}
