using System;
using System.IO;
using System.Net;
using Valmebex.Utilities;

namespace Valmebex.Communications.FTP
{
	/// <summary>
	/// One FTP server as the user set it up: address, login, the folder on the server that holds
	/// the logger-type folders and the local folder that downloaded files are copied to.
	/// </summary>
	public class FtpClientSettings : ConnectionSettings
	{
		private NetworkCredential m_Credentials;
		private string m_RemoteDirectory = "";
		private string m_LocalDirectory;

		public FtpClientSettings(string server, NetworkCredential credentials) : base(server)
		{
			m_Credentials = credentials;
		}

		public NetworkCredential Credentials
		{
			get { return m_Credentials; }
			set { m_Credentials = value; }
		}

		/// <summary>The download directory on the server; empty for the login directory.</summary>
		public string RemoteDirectory
		{
			get { return m_RemoteDirectory; }
			set { m_RemoteDirectory = value ?? ""; }
		}

		/// <summary>Where the downloaded files are kept; empty for the default folder (see LocalFolder).</summary>
		public string LocalDirectory
		{
			get { return m_LocalDirectory ?? ""; }
			set { m_LocalDirectory = value; }
		}

		/// <summary>The local folder in use: LocalDirectory, else a folder named after the server under the user's application data.</summary>
		internal string LocalFolder
		{
			get
			{
				if (string.IsNullOrEmpty(m_LocalDirectory))
					return Path.Combine(Path.Combine(ConfigFile.RoamingUserApplicationData, "FTP"), ServerName.Replace(':', '_'));
				return m_LocalDirectory;
			}
		}

		/// <summary>The address of a path on the server; the server name may start with "ftp://".</summary>
		internal Uri GetUri(string path)
		{
			string server = ServerName.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase) ? ServerName.Substring(6) : ServerName;
			return new Uri("ftp://" + server.TrimEnd('/') + "/" + (path ?? "").TrimStart('/'));
		}

		/// <summary>A copy, so that edits on a property page leave the settings in use alone.</summary>
		public FtpClientSettings Clone()
		{
			FtpClientSettings copy = new FtpClientSettings(ServerName, new NetworkCredential(m_Credentials.UserName, m_Credentials.Password));
			copy.m_RemoteDirectory = m_RemoteDirectory;
			copy.m_LocalDirectory = m_LocalDirectory;
			return copy;
		}
	}
}
