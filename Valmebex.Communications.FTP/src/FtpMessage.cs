using System;

namespace Valmebex.Communications.FTP
{
	/// <summary>An error, warning or note from the FTP classes, with the server it concerns.</summary>
	public class FtpMessage
	{
		public enum FtpErrorType
		{
			Error,
			Warning,
			Message
		}

		private FtpErrorType m_ErrorType;
		private FtpClientSettings m_FtpClientInfo;
		private string m_Message;
		private Exception m_Exception;

		public FtpMessage(FtpErrorType errorType, FtpClientSettings clientInfo, string message, Exception exception)
		{
			m_ErrorType = errorType;
			m_FtpClientInfo = clientInfo;
			m_Message = message;
			m_Exception = exception;
		}

		public FtpErrorType ErrorType { get { return m_ErrorType; } }
		public FtpClientSettings FtpClientInfo { get { return m_FtpClientInfo; } }
		public string Message { get { return m_Message; } }
		public Exception Exception { get { return m_Exception; } }
	}
}
