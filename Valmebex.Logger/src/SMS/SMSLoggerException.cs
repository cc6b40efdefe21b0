namespace Valmebex.Logger.SMS
{
	/// <summary>An SMS logger cannot do what was asked (for example it has no phone number to send to).</summary>
	public class SMSLoggerException : LoggerException
	{
		public SMSLoggerException(string strMessage) : base(strMessage)
		{
		}
	}
}
