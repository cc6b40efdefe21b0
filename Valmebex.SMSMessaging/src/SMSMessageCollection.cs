using System;
using System.Collections;

namespace Valmebex.SMSMessaging
{
	/// <summary>SMS messages to be sent together (SMSInterface.SendSMS).</summary>
	[Serializable()]
	public class SMSMessageCollection : CollectionBase
	{
		public int Add(SMSMessage value)
		{
			return(List.Add(value));
		}
	}
}
