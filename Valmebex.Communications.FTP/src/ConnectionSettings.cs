namespace Valmebex.Communications.FTP
{
	/// <summary>
	/// The server that a client connects to: a host name or address, optionally followed by
	/// ":port". It is shown by its server name in lists.
	/// </summary>
	public class ConnectionSettings
	{
		private string m_ServerName;

		public ConnectionSettings(string serverName)
		{
			m_ServerName = serverName;
		}

		public string ServerName
		{
			get { return m_ServerName; }
			set { m_ServerName = value; }
		}

		public override string ToString()
		{
			return m_ServerName;
		}
	}
}
