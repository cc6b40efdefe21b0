/*
 * Defines the base logger exception, whose constructors pass a logger name and message through the
 * shared resource manager's format strings to build one ApplicationException message.
 */
using System;

namespace Valmebex.Logger
{
	public class LoggerException : ApplicationException
	{
		public LoggerException(string strLoggerName, string strMessage) : this (strLoggerName, strMessage, new byte[0]) {}
		public LoggerException(string strLoggerName, string strMessage, Exception innerException) : this (strLoggerName, strMessage, null, innerException) {}
		public LoggerException(string strLoggerName, string strMessage, byte[] arResponse) : this (String.Format(Logger.ResourceManager.GetString("srLoggerErrorFormat"), strLoggerName, strMessage)) {}
		public LoggerException(string strLoggerName, string strMessage, byte[] arResponse, Exception innerException) : this (String.Format(Logger.ResourceManager.GetString("srLoggerErrorFormat"), strLoggerName, strMessage), innerException) {}

		public LoggerException(string strMessage) : base(strMessage) {}
		/// <summary>
		/// With an inner exception the message goes on a new line under the general srLoggerError
		/// text, while the one-argument form above keeps the message unchanged.
		/// </summary>
		public LoggerException(string strMessage, Exception innerException) : base(String.Format("{0}\n{1}", Logger.ResourceManager.GetString("srLoggerError"), strMessage), innerException) {}
	}
}
