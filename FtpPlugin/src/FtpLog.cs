using System;
using System.Collections.Generic;
using Valmebex.Communications.FTP;

namespace FtpPlugin
{
	/// <summary>
	/// The log of the FTP sessions: the lines of each server and kind of work, the latest
	/// MaxItems of each. A session's first line raises NewLogCreated, every later one
	/// NewLogItemAdded.
	/// </summary>
	public class FtpLog
	{
		public delegate void LogItemEventHandler(object sender, LogKey key, FtpLogItem item);

		public event LogItemEventHandler NewLogItemAdded;
		public event LogItemEventHandler NewLogCreated;

		private const int MaxItems = 500;
		private Dictionary<LogKey, List<FtpLogItem>> m_Logs = new Dictionary<LogKey, List<FtpLogItem>>();

		public void Add(FtpClientSettings settings, ValmebexFtp.MessageLogSession session, FtpClient.MessageState state, DateTime dt, string message)
		{
			LogKey key = new LogKey(settings, session);
			FtpLogItem item = new FtpLogItem(state, dt, message);
			bool created;

			lock (m_Logs)
			{
				List<FtpLogItem> items;
				created = !m_Logs.TryGetValue(key, out items);
				if (created)
				{
					items = new List<FtpLogItem>();
					m_Logs.Add(key, items);
				}
				items.Add(item);
				if (items.Count > MaxItems)
					items.RemoveAt(0);
			}

			LogItemEventHandler handler = created ? NewLogCreated : NewLogItemAdded;
			if (handler != null)
				handler(this, key, item);
		}

		public List<LogKey> GetKeys()
		{
			lock (m_Logs)
				return new List<LogKey>(m_Logs.Keys);
		}

		public List<FtpLogItem> GetItems(LogKey key)
		{
			lock (m_Logs)
				return new List<FtpLogItem>(m_Logs[key]);
		}
	}
}
