/*
 * Represents one SMS waiting in a queue: the recipient, the text, an optional byte payload, its
 * status, and a list of reply prefixes it waits for. It can also raise a one-shot timeout event.
 * Every public constructor passes its arguments to the six-argument one, which builds the byte
 * payload from the text when none is given. The expiry timer exists only while a timeout handler
 * is subscribed. StartExpiry arms that timer, and when it fires the timer is disposed before the
 * handlers run. Custom serialization stores each field under a named key and leaves out the timer;
 * the protected constructor reads the same keys back.
 */
using System;
using System.Data;
using System.Collections;
using System.Resources;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;

namespace Valmebex.SMSMessaging
{
	/// <summary>
	/// Message instance used in the SMSQueue.
	/// </summary>
	[Serializable]
	public class SMSMessage : ISerializable
	{
		#region constants

		private const string DEFAULT_SMSTYPE = "Undefined";

		#endregion

		/// <summary>
		/// Supplies localized strings: the fallback SMS type used when an empty type is given, and
		/// the format string for ToString.
		/// </summary>
		ResourceManager rm = new ResourceManager("Valmebex.SMSMessaging.Language", Assembly.GetExecutingAssembly()); 
		#region variables

		private DateTime _datestamp = DateTime.MinValue;
		private string _message = String.Empty;
		private byte[] _binarymessage;
		private string _smstype = DEFAULT_SMSTYPE;
		private string _phoneNumber = "";
		private string _encryptedPhoneNumber = "";
		private bool _blnIsBinary;
		/// <summary>
		/// Held as an object so that null can mean "never expires"; when set, it holds a boxed
		/// TimeSpan.
		/// </summary>
		private object _expirationPeriod;
		private string m_strSiteName = "";
		private eStatus m_enmStatus = eStatus.Unknown;
		private System.Threading.Timer m_objTimer;
		/// <summary>
		/// Holds strings that IsReplyExpected compares as prefixes against incoming replies.
		/// </summary>
		private ArrayList m_objExpectedReplies;
		private dlgSMSMessageTimeout m_dlgSMSMessageTimeout;

		#endregion

		#region events

		public event dlgSMSMessageTimeout SMSMessageTimeout
		{
			// Creates the timer lazily, and only when no timer exists and the handler is non-null.
			// The timer starts disabled (due time -1), so nothing fires until StartExpiry arms it.
			// Any exception raised while subscribing is swallowed.
			add
			{
				try
				{
					if (m_objTimer == null && value != null)
					{
						TimerCallback objTimerCallback = new TimerCallback(OnSMSMessageTimeout);
						m_objTimer = new Timer(objTimerCallback, this, -1, -1);
					}

					m_dlgSMSMessageTimeout += value;
				}
				catch (Exception)
				{
				}
			}
			remove
			{
				m_dlgSMSMessageTimeout -= value;
				// Once the last handler is removed, the timer is disposed, so a later StartExpiry
				// returns false until a handler is added again.
				if (m_dlgSMSMessageTimeout == null && m_objTimer != null)
				{
					m_objTimer.Dispose();
					m_objTimer = null;
				}
			}
		}

		#endregion

		#region properties

		public DateTime DateStamp
		{
			get { return _datestamp; }
		}

		public byte[] BinaryMessage	{ get { return _binarymessage; } }
		public bool IsBinary { get { return _blnIsBinary; } }
		public string Message { get { return _message; } set { _message = value; } }
		public eStatus State { get { return m_enmStatus; } set { m_enmStatus = value; } }
		public string SiteName { get { return m_strSiteName; } set { m_strSiteName = value; } }

		public string SMSType
		{
			get { return _smstype; }
			set { _smstype = value; }
		}
		
		public string PhoneNumber
		{
			get { return _phoneNumber; }

			set { _phoneNumber = value; }
		}

		public string InternationalPhoneNumber
		{
			get { return _encryptedPhoneNumber; }
			set { _encryptedPhoneNumber = value; }
		}

		/// <summary>
		/// Read IsExpirable first, because unboxing a null _expirationPeriod to TimeSpan throws.
		/// Setting a new period disarms a running timer, so StartExpiry must be called again to
		/// apply it.
		/// </summary>
		public TimeSpan ExpirationPeriod
		{
			get { return (TimeSpan)_expirationPeriod; }
			set { _expirationPeriod = value; if (m_objTimer != null) m_objTimer.Change(Timeout.Infinite, Timeout.Infinite); }
		}

		public bool IsExpirable
		{
			get { return (_expirationPeriod == null ? false : true); }
		}

		#endregion

		#region constructors

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="number"></param>
		/// <param name="message"></param>
		public SMSMessage(string number, string message)
			: this(String.Empty, number, message, null, DateTime.Now, false)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="number"></param>
		/// <param name="message"></param>
		/// <param name="datestamp"></param>
		/// <param name="IsBinary"></param>
		public SMSMessage(string number, string message, DateTime datestamp, bool IsBinary) 
			: this (String.Empty, number, message, null, datestamp, IsBinary)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="number"></param>
		/// <param name="message"></param>
		/// <param name="binaryMessage"></param>
		/// <param name="datestamp"></param>
		/// <param name="IsBinary"></param>
		public SMSMessage(string number, string message, byte[] binaryMessage, DateTime datestamp, bool IsBinary) 
			: this (String.Empty, number, message, binaryMessage, datestamp, IsBinary)
		{
		}
		

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="number"></param>
		/// <param name="message"></param>
		/// <param name="binaryMessage"></param>
		public SMSMessage(string number, string message, byte[] binaryMessage)
			: this(String.Empty, number, message, binaryMessage, DateTime.Now, false)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="smstype"></param>
		/// <param name="number"></param>
		/// <param name="message"></param>
		/// <param name="IsBinary"></param>
		public SMSMessage(string smstype, string number, string message, bool IsBinary)
			: this (smstype, number, message, null, DateTime.Now, IsBinary)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="smstype"></param>
		/// <param name="number"></param>
		/// <param name="message"></param>
		/// <param name="datestamp"></param>
		public SMSMessage(string smstype, string number, string message, DateTime datestamp)
			: this (smstype, number, message, null, datestamp, false)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="number"></param>
		/// <param name="message"></param>
		/// <param name="binaryMessage"></param>
		public SMSMessage(string smstype, string number, string message, byte[] binaryMessage)
			: this(smstype, number, message, binaryMessage, DateTime.Now, false)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="smstype"></param>
		/// <param name="number"></param>
		/// <param name="message"></param>
		/// <param name="binaryMessage"></param>
		/// <param name="datestamp">Datestamp when the message will be sent, normal value would be DateTime.Now, but can be changed for future sending</param>
		public SMSMessage(string smstype, string number, string message, byte[] binaryMessage, DateTime datestamp, bool a_blnIsBinary)
		{
			// An empty type is replaced by the localized "srUndefined" string, not by
			// DEFAULT_SMSTYPE.
			_smstype = ((smstype.Length > 0) ? smstype : rm.GetString("srUndefined"));
			PhoneNumber = number;
			
			_message = message;

			_blnIsBinary = a_blnIsBinary;
			// With no payload given, binary messages decode the text as hex pairs, so "0A1F"
			// becomes { 0x0A, 0x1F }. Non-binary messages copy each character into one byte, so
			// "Hi" becomes { 0x48, 0x69 }.
			_binarymessage = (binaryMessage == null
				? ((_blnIsBinary)
					? PDUStringToArray(message)
					: StringToArray(message))
				: binaryMessage);
				
			_datestamp = (datestamp == DateTime.MinValue
				? DateTime.MinValue
				: datestamp);

			// Every constructor path creates this list, so AddExpectedReply and IsReplyExpected
			// can assume it is non-null.
			m_objExpectedReplies = new ArrayList();
		}

		#endregion

		#region ISerializable Members and special constructor for deserialization

		protected SMSMessage(SerializationInfo info, StreamingContext context)
		{
			_smstype = info.GetString("_smstype");
			_phoneNumber = info.GetString("_phoneNumber");
			_message = info.GetString("_message");
			_blnIsBinary = info.GetBoolean("_blnIsBinary");
			// The payload was stored as Base64 text by GetObjectData and is decoded back into
			// bytes here.
			_binarymessage = Convert.FromBase64String(info.GetString("_binarymessage"));
			_datestamp = info.GetDateTime("_datestamp");
			_encryptedPhoneNumber = info.GetString("_encryptedPhoneNumber");
			_expirationPeriod = info.GetValue("_expirationPeriod", typeof(System.TimeSpan));
			// A deserialized message starts with no timer. Expiry only works again after a timeout
			// handler is subscribed.
			CancelExpiry();
			m_strSiteName = info.GetString("m_strSiteName");
			m_enmStatus = (eStatus)info.GetValue("m_enmStatus", typeof(eStatus));

			// Replies were flattened into a count plus keys "m_objExpectedReplies.0", ".1" and so
			// on. These key names must stay in step with GetObjectData.
			int expectedReplyCount = info.GetInt32("m_objExpectedReplies.Count");
			m_objExpectedReplies = new ArrayList();
			for (int i = 0; i < expectedReplyCount; i++)
			{
				m_objExpectedReplies.Add(info.GetString(String.Format("m_objExpectedReplies.{0}", i)));
			}
		}

		#endregion ISerializable Members and special constructor for deserialization

		#region enums

		public enum eStatus
		{
			Pending,
			Sending,
			Sent,
			PendingReply,
			Timeout,
			Substituted,
			RepliedTo,
			Unknown
		}

		#endregion

		#region methods

		/// <summary>
		/// Override implemented to make debugging and diagnostics friendlier
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return String.Format(rm.GetString("srSMSMessageSentBy"), _phoneNumber, _message);
		}

		/// <summary>
		/// Routine to add a match for a reply coming back
		/// </summary>
		/// <param name="a_strExpectedReply"></param>
		public void AddExpectedReply(string a_strExpectedReply)
		{
			m_objExpectedReplies.Add(a_strExpectedReply);
		}

		public bool IsReplyExpected(string a_strReply)
		{
			bool blnItExists = false;
			foreach (string item in m_objExpectedReplies)
			{
				// The first character of the reply is skipped before the prefix test. For example,
				// a reply "#YES please" matches the expected entry "YES". The reply must therefore
				// be at least one character long.
				if (a_strReply.Substring(1).StartsWith(item))
				{
					blnItExists = true;
					break;
				}
			}

			return blnItExists;
		}

		/// <summary>
		/// Arms the timer to fire once after the expiration period. It returns false without arming
		/// when the message has no period or no subscribed handler, so handlers must be added
		/// first.
		/// </summary>
		public bool StartExpiry()
		{
			bool blnOk = false;
			if (_expirationPeriod != null && m_objTimer != null)
			{
				blnOk = m_objTimer.Change((TimeSpan)_expirationPeriod, new TimeSpan(-1));
			}
			return blnOk;
		}

		/// <summary>
		/// Also used as the timer's first step on firing. This makes each StartExpiry produce at
		/// most one timeout event.
		/// </summary>
		public void CancelExpiry()
		{
			if (m_objTimer != null)
			{
				m_objTimer.Dispose();
			}
			m_objTimer = null;
		}

		/// <summary>
		/// Converts a hex PDU string into a byte array
		/// </summary>
		public static byte[] PDUStringToArray(string strPDUData)
		{
			int intEndJunkCount;

			// Counts trailing newline characters so they are left out of the byte count. For
			// "0A1F\n" the count is 1.
			for (intEndJunkCount = 0; (strPDUData.Length > 0 && strPDUData[strPDUData.Length - 1 - intEndJunkCount] == '\n'); intEndJunkCount++);

			byte b = 0;
			// Each byte takes two hex characters, so "0A1F\n" gives (5 - 1) / 2 = 2 bytes. An odd
			// last character is dropped: "ABC" yields only 0xAB.
			byte[] buffer = new byte[(strPDUData.Length - intEndJunkCount) / 2];
			Array.Clear(buffer, 0, buffer.Length);

			int i;
			int j;

			for (i = 0, j = 0; i < strPDUData.Length && j < buffer.Length; i++) 
			{
				// An even index sets the high nibble and an odd index ORs in the low nibble and
				// stores the byte. For "1F", '1' gives 0x10, then 'F' adds 0x0F, storing 0x1F.
				if (i%2 == 1) 
				{
					b |= HexChar(strPDUData[i]);
					buffer[j++] = b;
				} 
				else 
				{
					b = Convert.ToByte(HexChar(strPDUData[i]) << 4);
				}
			}

			return(buffer);
		}


		private static byte HexChar(char ch) 
		{
			// Uppercasing lets 'f' and 'F' both map to 15 through ch - 'A' + 10.
			ch = char.ToUpper(ch);
			if (ch >= '0' && ch <= '9') 
			{
				ch = (char)(ch - '0');
			} 
			else 
			{
				ch = Convert.ToChar(ch - 'A' + 10);
			}
			return(Convert.ToByte(ch));
		}


		/// <summary>
		/// Converts a string into a byte array, one byte per character
		/// </summary>
		public static byte[] StringToArray(string strBuffer)
		{
			byte[] result = new byte[strBuffer.Length];
			for (int i = 0; i < result.Length; ++i)
			{
				// Only the low 8 bits of each character are kept. 'é' (U+00E9) becomes 0xE9, and
				// characters above U+00FF lose their high byte.
				result[i] = (byte)strBuffer[i];
			}
			return(result);
		}


		/// <summary>
		/// Gets the default SMS type for this message
		/// </summary>
		/// <returns></returns>
		public string GetDefaultSMSType()
		{
			return DEFAULT_SMSTYPE;
		}

		#endregion methods

		#region ISerializable custom methods

		/// <summary>
		/// The state passed to the timer is this message, so sender is the same object as this. The
		/// timer is disposed before handlers are invoked, which means a handler may resubscribe or
		/// call StartExpiry again.
		/// </summary>
		private void OnSMSMessageTimeout(object sender)
		{
			(sender as SMSMessage).CancelExpiry();
			if (m_dlgSMSMessageTimeout != null)
			{
				SMSMessageEventArgs objEventArgs = new SMSMessageEventArgs(this);
				m_dlgSMSMessageTimeout(this, objEventArgs);
			}
		}

		/// <summary>
		/// Must write exactly the keys the protected constructor reads. The expected-reply list is
		/// written as a count followed by one indexed entry per item, so it can be rebuilt in the
		/// same order.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Do not serialize the timer object else you might land up in serializing the entire threading stack!
			info.AddValue("_smstype", _smstype);
			info.AddValue("_phoneNumber", _phoneNumber);
			info.AddValue("_encryptedPhoneNumber", _encryptedPhoneNumber);
			info.AddValue("_message", _message);
			info.AddValue("_blnIsBinary", _blnIsBinary);
			// The payload is stored as Base64 text and decoded again on deserialization.
			info.AddValue("_binarymessage", Convert.ToBase64String(_binarymessage));
			info.AddValue("_datestamp", _datestamp);
			info.AddValue("_expirationPeriod", _expirationPeriod);

			info.AddValue("m_strSiteName", m_strSiteName);
			info.AddValue("m_enmStatus", m_enmStatus);

			info.AddValue("m_objExpectedReplies.Count", m_objExpectedReplies.Count);
			for (int i = 0; i < m_objExpectedReplies.Count; i++)
			{
				info.AddValue(String.Format("m_objExpectedReplies.{0}", i), m_objExpectedReplies[i]);
			}
		}


		#endregion ISerializable Custom Methods
	}
}
