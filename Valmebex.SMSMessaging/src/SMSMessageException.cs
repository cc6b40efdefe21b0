using System;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// SMSMessageException class
	/// </summary>
	[Serializable]
	public class SMSMessageException : ApplicationException
	{
		#region variables
		/// <summary>
		/// The message the failure relates to; the constructors accept null without checking.
		/// </summary>
		public SMSMessage m_objSMSMessage;
		#endregion

		#region constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sms"></param>
		public SMSMessageException(SMSMessage sms) : base()
		{
			m_objSMSMessage = sms;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sms"></param>
		/// <param name="a_strMessage"></param>
		public SMSMessageException(SMSMessage sms, string a_strMessage) : base(a_strMessage)
		{
			m_objSMSMessage = sms;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sms"></param>
		/// <param name="a_strMessage"></param>
		/// <param name="ex"></param>
		public SMSMessageException(SMSMessage sms, string a_strMessage, Exception ex) : base(a_strMessage, ex)
		{
			m_objSMSMessage = sms;
		}
		#endregion
	}
}
