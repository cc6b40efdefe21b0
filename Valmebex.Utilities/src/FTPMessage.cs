using System.Collections.Generic;
using System.Text;

namespace Valmebex.Utilities
{
	/// <summary>
	/// A file from or for a logger over FTP, as the FTP plug-in and the logger plug-ins pass it
	/// between them: whose it is, what kind of data, and its content as bytes and as text.
	/// </summary>
	public class FTPMessage
	{
		/// <summary>
		/// The kind of data. The FTP plug-in names log data and alarm files LogData and Alarm,
		/// the logger plug-ins read them as RawData and Alarms: both spellings are one value.
		/// </summary>
		public enum FtpDataType
		{
			None,
			RawData,
			Alarms,
			AlarmClear,
			Command,
			ControlOutput,
			Signal,
			LogData = RawData,
			Alarm = Alarms
		}

		private string m_SerialNumber;
		private byte[] m_ByteContent;
		private string m_Content;
		private string m_LoggerType;
		private FtpDataType m_DataType;
		private string m_Source;
		private string m_Destination;
		private string m_AlarmPrefix;
		private List<string> m_Details = new List<string>();

		/// <summary>A file received: its data, the server path it came from and its local copy.</summary>
		public FTPMessage(string serialNumber, byte[] data, string loggerType, FtpDataType dataType, string source, string destination, string alarmPrefix)
		{
			m_SerialNumber = serialNumber;
			m_ByteContent = data;
			m_Content = Encoding.Default.GetString(data);
			m_LoggerType = loggerType;
			m_DataType = dataType;
			m_Source = source;
			m_Destination = destination;
			m_AlarmPrefix = alarmPrefix;
		}

		/// <summary>A command to send to a logger.</summary>
		public FTPMessage(string serialNumber, string content, string loggerType)
		{
			m_SerialNumber = serialNumber;
			m_Content = content;
			m_ByteContent = Encoding.Default.GetBytes(content);
			m_LoggerType = loggerType;
			m_DataType = FtpDataType.Command;
		}

		public string SerialNumber { get { return m_SerialNumber; } }
		public byte[] ByteContent { get { return m_ByteContent; } }
		public string Content { get { return m_Content; } }
		public int Size { get { return m_ByteContent.Length; } }
		public string LoggerType { get { return m_LoggerType; } }
		public string Source { get { return m_Source; } }
		public string Destination { get { return m_Destination; } }
		public string AlarmPrefix { get { return m_AlarmPrefix; } }

		public FtpDataType DataType
		{
			get { return m_DataType; }
			set { m_DataType = value; }
		}

		/// <summary>The lines of the logger's details file (site name, site ID), if it has one.</summary>
		public List<string> Details
		{
			get { return m_Details; }
			set { m_Details = value; }
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2}", m_LoggerType, m_SerialNumber, m_Source);
		}
	}
}
