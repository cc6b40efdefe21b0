using System;
using System.Collections.Generic;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// Messages an SMS handler asks the SMS service to send; the service sets Success once they
	/// have gone out.
	/// </summary>
	public class SendMessageEventArgs : EventArgs
	{
		/// <summary>One message and the number it goes to.</summary>
		public class MessageDetail
		{
			public string PhoneNumber { get; set; }
			public string Message { get; set; }
		}

		private List<MessageDetail> m_Messages;
		private string m_LoggerType;

		public SendMessageEventArgs(List<MessageDetail> messages, string loggerType)
		{
			m_Messages = messages;
			m_LoggerType = loggerType;
		}

		public List<MessageDetail> Messages { get { return m_Messages; } }
		public string LoggerType { get { return m_LoggerType; } }
		public bool Success { get; set; }
	}
}
