using System;
using System.IO;
using System.Threading;

namespace DalleRex.CommonLib
{
	/// <summary>The application's message log folder and the lock that guards its files.</summary>
	public class ApplicationLog
	{
		private static readonly ApplicationLog m_Instance = new ApplicationLog();
		public static readonly ReaderWriterLock LogFileLock = new ReaderWriterLock();
		private string m_Location;

		public static ApplicationLog Instance { get { return m_Instance; } }

		/// <summary>The log folder; it is created when set.</summary>
		public string Location
		{
			get { return m_Location; }
			set
			{
				m_Location = value;
				Directory.CreateDirectory(value);
			}
		}

		/// <summary>Adds an error line to today's message log, in the form the message window reads back.</summary>
		public void Error(string message)
		{
			Message(DateTime.Now, "Error", message);
		}

		public void Error(Exception error)
		{
			Error(error.Message);
		}

		/// <summary>
		/// Adds a message to today's message log ("dd MMMM yyyy.log" in Location), as the host's
		/// message window writes and reads it: date, type (Information, Warning, Error...) and text.
		/// </summary>
		public void Message(DateTime date, string type, string text)
		{
			if (m_Location == null)
				return;
			LogFileLock.AcquireWriterLock(10000);
			try
			{
				File.AppendAllText(Path.Combine(m_Location, DateTime.Today.ToString(@"dd MMMM yyyy") + ".log"),
					string.Format("{0}\t{1}\t{2}{3}", date, type, text.Replace(Environment.NewLine, " "), Environment.NewLine));
			}
			finally
			{
				LogFileLock.ReleaseWriterLock();
			}
		}
	}
}
