using Valmebex.Communications.FTP;

namespace FtpPlugin
{
	/// <summary>Names one logged session: the server and the kind of work; equal keys are one session.</summary>
	public class LogKey
	{
		private FtpClientSettings m_Settings;
		private ValmebexFtp.MessageLogSession m_Session;

		public LogKey(FtpClientSettings settings, ValmebexFtp.MessageLogSession session)
		{
			m_Settings = settings;
			m_Session = session;
		}

		public FtpClientSettings Settings
		{
			get { return m_Settings; }
		}

		public ValmebexFtp.MessageLogSession Session
		{
			get { return m_Session; }
		}

		public override bool Equals(object obj)
		{
			LogKey other = obj as LogKey;
			return other != null && Equals(other.m_Settings, m_Settings) && other.m_Session == m_Session;
		}

		public override int GetHashCode()
		{
			return (m_Settings == null ? 0 : m_Settings.GetHashCode()) ^ m_Session.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("{0} {1}", m_Settings, m_Session);
		}
	}
}
