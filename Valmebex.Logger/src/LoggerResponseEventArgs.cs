/*
 * Carries one logger reply as event data: the site description, the raw response bytes, the time
 * it was received and a phone number, all read-only. Values come either from the four-value
 * constructor or from Init copying another instance, and Init is virtual so that subclasses can
 * copy their own fields as well.
 */
using System;

namespace Valmebex.Logger
{
	public class LoggerResponseEventArgs : EventArgs
	{
		private string m_strSiteDesc="";
		private byte[] m_bytResponse;
		private DateTime m_dtReceived=DateTime.MinValue;
		private DalleRex.CommonLib.PhoneNumber m_objPhoneNumber;

		public LoggerResponseEventArgs() : base() {}
		public LoggerResponseEventArgs(LoggerResponseEventArgs objLoggerResponseEventArgs) : base() {
			Init(objLoggerResponseEventArgs);
		}

		/// <summary>
		/// A null source leaves the defaults: empty site text, null response and phone number, and
		/// DateTime.MinValue. Otherwise the references are copied, so the response array is shared
		/// with the source.
		/// </summary>
		public virtual void Init(LoggerResponseEventArgs objLoggerResponseEventArgs) {
			if(objLoggerResponseEventArgs != null) {
				m_strSiteDesc = objLoggerResponseEventArgs.SiteDesc;
				m_bytResponse = objLoggerResponseEventArgs.Response;
				m_dtReceived = objLoggerResponseEventArgs.Received;
				m_objPhoneNumber = objLoggerResponseEventArgs.PhoneNumber;
			}
		}

		public LoggerResponseEventArgs(string strSiteDesc, DalleRex.CommonLib.PhoneNumber a_objPhoneNumber, byte[] arResponse, DateTime dtReceived) {
			m_strSiteDesc = strSiteDesc;
			m_bytResponse = arResponse;
			m_dtReceived = dtReceived;
			m_objPhoneNumber = a_objPhoneNumber;
		}

		public DalleRex.CommonLib.PhoneNumber PhoneNumber {
			get { 
				return m_objPhoneNumber;
			}
		}

		public DateTime Received {
			get {
				return m_dtReceived;
			}
		}

		public byte[] Response {
			get { 
				return m_bytResponse;
			}
		}

		public string SiteDesc {
			get { 
				return m_strSiteDesc;
			}
		}

		/// <summary>
		/// MemberwiseClone is shallow, so the clone shares the same response array and phone number
		/// object as the original.
		/// </summary>
		public LoggerResponseEventArgs Clone() {
			return (MemberwiseClone() as LoggerResponseEventArgs);
		}
	}
}
