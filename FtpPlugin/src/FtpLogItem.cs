using System;
using Valmebex.Communications.FTP;

namespace FtpPlugin
{
	/// <summary>One logged line of an FTP session: what kind of line, when, and the text.</summary>
	public class FtpLogItem
	{
		private FtpClient.MessageState m_State;
		private DateTime m_Time;
		private string m_Message;

		public FtpLogItem(FtpClient.MessageState state, DateTime dt, string message)
		{
			m_State = state;
			m_Time = dt;
			m_Message = message;
		}

		public FtpClient.MessageState State
		{
			get { return m_State; }
		}

		/// <summary>"time state text" and a line end, so that items can be joined as they are.</summary>
		public override string ToString()
		{
			return string.Format("{0:HH:mm:ss} {1} {2}\r\n", m_Time, m_State, m_Message);
		}
	}
}
