using System;
using System.IO;

namespace Valmebex.Utilities
{
	/// <summary>
	/// The error log: ErrorLog.txt in the user's settings folder. Each line is written with its
	/// time; lines written while it is closed are kept too.
	/// </summary>
	public static class ErrorLogger
	{
		private static readonly object m_Lock = new object();
		private static string m_FileName;

		private static string FileName
		{
			get { return m_FileName ?? Path.Combine(ConfigFile.RoamingUserApplicationData, "ErrorLog.txt"); }
		}

		public static void Open()
		{
			m_FileName = FileName;
			WriteLine("Log opened");
		}

		public static void Close()
		{
			WriteLine("Log closed");
		}

		public static void LogError(string text)
		{
			WriteLine(text);
		}

		public static void WriteLine(string text)
		{
			lock (m_Lock)
			{
				File.AppendAllText(FileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + text + Environment.NewLine);
			}
		}
	}
}
