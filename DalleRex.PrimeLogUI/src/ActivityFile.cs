using System;
using System.IO;
using Valmebex.Utilities;

namespace DalleRex.PrimeLogUI
{
	/// <summary>The kind of a line of the modem activity log.</summary>
	public enum enActivityMessage
	{
		Information,
		AutodialStart,
		AutodialFinish,
		Error,
		NoPhoneNumber,
		TransferComplete
	}

	/// <summary>
	/// The modem activity log: one line per step of an auto-dial (time, kind, site, number and
	/// message), kept in ModemActivity.log in the user's settings folder and shown by
	/// ActivityLogForm.
	/// </summary>
	public class ActivityFile
	{
		private static readonly ActivityFile m_Instance = new ActivityFile();
		private string m_FileName = Path.Combine(ConfigFile.RoamingUserApplicationData, "ModemActivity.log");

		public static ActivityFile Instance { get { return m_Instance; } }

		/// <summary>Raised after each line is written.</summary>
		public event EventHandler LogChanged;

		public string FileName { get { return m_FileName; } set { m_FileName = value; } }

		public void SaveLog(string siteName, string phoneNumber, string message)
		{
			SaveLog(siteName, phoneNumber, message, enActivityMessage.Information);
		}

		public void SaveLog(string siteName, string phoneNumber, enActivityMessage kind)
		{
			SaveLog(siteName, phoneNumber, kind == enActivityMessage.NoPhoneNumber ? "The site has no phone number." : "", kind);
		}

		public void SaveLog(string siteName, string phoneNumber, string message, enActivityMessage kind)
		{
			lock (this)
			{
				File.AppendAllText(m_FileName, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}\t{4}{5}",
					DateTime.Now, kind, siteName, phoneNumber, message.Trim(), Environment.NewLine));
			}
			if (LogChanged != null)
				LogChanged(this, EventArgs.Empty);
		}

		/// <summary>The lines of the log, oldest first: time, kind, site, number, message.</summary>
		public string[][] ReadLog()
		{
			lock (this)
			{
				if (!File.Exists(m_FileName))
					return new string[0][];
				string[] lines = File.ReadAllLines(m_FileName);
				string[][] entries = new string[lines.Length][];
				for (int i = 0; i < lines.Length; i++)
					entries[i] = lines[i].Split('\t');
				return entries;
			}
		}

		public void Clear()
		{
			lock (this)
				File.Delete(m_FileName);
			if (LogChanged != null)
				LogChanged(this, EventArgs.Empty);
		}
	}
}
