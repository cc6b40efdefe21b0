using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
	/// <summary>A text to send by SMS to a number (kept beside PhoneNumber in the CommonLib assembly).</summary>
	public class SMSTextMessage
	{
		private PhoneNumber m_PhoneNumber;
		private string m_Content;

		public SMSTextMessage(string phoneNumber, string content)
		{
			m_PhoneNumber = new PhoneNumber(phoneNumber);
			m_Content = content;
		}

		public PhoneNumber PhoneNumber { get { return m_PhoneNumber; } }
		public string Content { get { return m_Content; } }
	}
}
