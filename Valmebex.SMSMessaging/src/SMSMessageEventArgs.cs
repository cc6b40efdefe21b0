/*
 * Wraps one SMSMessage as event data, kept in a public field set by the constructor.
 */
using System;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// EventArgs for SMSMessage
	/// </summary>
	public class SMSMessageEventArgs : EventArgs
	{
		public SMSMessage m_objSMSMessage;

		public SMSMessageEventArgs(SMSMessage a_objSMSMessage) : base()
		{
			m_objSMSMessage = a_objSMSMessage;
		}
	}
}
