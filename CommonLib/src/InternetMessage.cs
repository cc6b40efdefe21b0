using System;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
	/// <summary>
	/// One SMS that went through the Internet SMS gateway: its number, text, time, raw bytes and
	/// the gateway's answer. Kept in the CommonLib assembly, beside the PhoneNumber it carries
	/// (CommonLib already builds on CommonData, so CommonData cannot hold it).
	/// </summary>
	public class InternetMessage
	{
		private PhoneNumber m_PhoneNumber;
		private string m_Message;
		private DateTime m_Time;
		private byte[] m_ReceiveRawMessage;
		private string m_Response = "";

		public InternetMessage(string phoneNumber, string message) : this(DateTime.Now, phoneNumber, message)
		{
		}

		public InternetMessage(DateTime time, string phoneNumber, string message)
		{
			m_Time = time;
			m_PhoneNumber = new PhoneNumber(phoneNumber);
			m_Message = message;
			m_ReceiveRawMessage = new byte[message.Length];
			for (int i = 0; i < message.Length; i++)
				m_ReceiveRawMessage[i] = (byte)message[i];
		}

		public PhoneNumber PhoneNumber { get { return m_PhoneNumber; } }
		public string InternationalPhoneNumber { get { return m_PhoneNumber.InternationalNumber; } }
		public string LocalPhoneNumber { get { return m_PhoneNumber.LocalNumber; } }
		public string Message { get { return m_Message; } }
		public DateTime Time { get { return m_Time; } }

		/// <summary>The message's bytes as received (binary reports included); by default the text's characters.</summary>
		public byte[] ReceiveRawMessage
		{
			get { return m_ReceiveRawMessage; }
			set { m_ReceiveRawMessage = value; }
		}

		/// <summary>The gateway's reply to sending the message.</summary>
		public string Response
		{
			get { return m_Response; }
			set { m_Response = value; }
		}

		/// <summary>The number as the gateway takes it: international digits without "+" ("447700900123").</summary>
		public static string GetPremtextPhoneNumber(string phoneNumber)
		{
			return new PhoneNumber(phoneNumber).InternationalNumber.Substring(1);
		}
	}
}
