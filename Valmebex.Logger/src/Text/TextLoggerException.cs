/*
 * Defines the exceptions raised while talking to text-protocol loggers. The base type offers the
 * same constructor set as LoggerException and builds one message from a logger name and text
 * through the shared resource format. Each derived type fixes its message to one resource entry,
 * so callers pass only the logger name, a response text or an inner exception.
 */
using System;

namespace Valmebex.Logger.Text
{
	public class TextLoggerException : LoggerException
	{
		/// <summary>
		/// Chains into the three-string form with an empty response text, and that form builds the
		/// message.
		/// </summary>
		public TextLoggerException(string strLoggerName, string strMessage) : this (strLoggerName, strMessage, "") {}
		public TextLoggerException(string strLoggerName, string strMessage, Exception innerException) : this (strLoggerName, strMessage, null, innerException) {}
		/// <summary>
		/// The logger name and the message fill srLoggerErrorFormat as its first and second format
		/// arguments.
		/// </summary>
		public TextLoggerException(string strLoggerName, string strMessage, string strResponse) : this (String.Format(Logger.ResourceManager.GetString("srLoggerErrorFormat"), strLoggerName, strMessage)) {}
		public TextLoggerException(string strLoggerName, string strMessage, string strResponse, Exception innerException) : this (String.Format(Logger.ResourceManager.GetString("srLoggerErrorFormat"), strLoggerName, strMessage), innerException) {}

		public TextLoggerException(string strMessage) : base(strMessage) {}
		public TextLoggerException(string strMessage, Exception innerException) : base(String.Format("{0}\n{1}", Logger.ResourceManager.GetString("srLoggerError"), strMessage), innerException) {}
	}

	public class LoggerRAMReadWriteMismatchException : TextLoggerException
	{
		/// <summary>
		/// The mismatch and not-responding types pass the logger name and their fixed resource text
		/// to the two-string base constructor, so their messages follow srLoggerErrorFormat.
		/// </summary>
		public LoggerRAMReadWriteMismatchException(string strLoggerName) : base(strLoggerName, Logger.ResourceManager.GetString("srLoggerRAMReadWriteMismatch"))
		{
		}
		public LoggerRAMReadWriteMismatchException(string strLoggerName, Exception innerException) : base(strLoggerName, Logger.ResourceManager.GetString("srLoggerRAMReadWriteMismatch"), innerException)
		{
		}
	}

	public class LoggerEEReadWriteMismatchException : TextLoggerException
	{
		public LoggerEEReadWriteMismatchException(string strLoggerName) : base(strLoggerName, Logger.ResourceManager.GetString("srLoggerEEReadWriteMismatch"))
		{
		}
		public LoggerEEReadWriteMismatchException(string strLoggerName, Exception innerException) : base(strLoggerName, Logger.ResourceManager.GetString("srLoggerEEReadWriteMismatch"), innerException)
		{
		}
	}

	public class LoggerNotRespondingException : TextLoggerException
	{
		public LoggerNotRespondingException(string strLoggerName) : base(strLoggerName, Logger.ResourceManager.GetString("srLoggerNotResponding"))
		{
		}
		public LoggerNotRespondingException(string strLoggerName, Exception innerException) : base(strLoggerName, Logger.ResourceManager.GetString("srLoggerNotResponding"), innerException)
		{
		}
	}

	public class LoggerInvalidDateTimeFormatException : TextLoggerException
	{
		/// <summary>
		/// The response text goes to the three-string base constructor together with the invalid
		/// date-time resource text.
		/// </summary>
		public LoggerInvalidDateTimeFormatException(string strLoggerName, string strResponse) : base(strLoggerName, Logger.ResourceManager.GetString("srInvalidDateTimeFormat"), strResponse)
		{
		}
		public LoggerInvalidDateTimeFormatException(string strLoggerName, string strResponse, Exception innerException) : base(strLoggerName, Logger.ResourceManager.GetString("srInvalidDateTimeFormat"), strResponse, innerException)
		{
		}
	}

	public class LoggerDataNotYetRetrievedException : TextLoggerException
	{
		/// <summary>
		/// Uses the single-message base constructor, so no logger name appears, and without an
		/// inner exception the message is the resource text alone.
		/// </summary>
		public LoggerDataNotYetRetrievedException() : base(Logger.ResourceManager.GetString("srDataNotReadBack"))
		{
		}
		public LoggerDataNotYetRetrievedException(Exception innerException) : base(Logger.ResourceManager.GetString("srDataNotReadBack"), innerException)
		{
		}
	}
}
