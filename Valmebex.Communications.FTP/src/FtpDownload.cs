using System;
using System.Collections.Generic;
using System.Threading;

namespace Valmebex.Communications.FTP
{
	/// <summary>
	/// The download that the user runs by hand: one connection to the chosen server for
	/// browsing the logger-type and serial-number folders, and a download of the chosen loggers'
	/// files over a range of dates on a thread of its own. Each file read is reported and put in
	/// the manager's queue, from which the manager passes it on as a new file.
	/// </summary>
	public class FtpDownload
	{
		public delegate void FilesToDownloadEventHandler(object sender, int fileCount);

		public event FilesToDownloadEventHandler FilesToDownload;
		public event ValmebexFtp.ManualDownloadFileReceivedEventHandler ManualDownloadFileReceived;

		private FtpManager m_Manager;
		private ThreadMessageQueue<ValmebexFtpStorage> m_Queue;
		private FtpClient m_Client;
		private FtpClientSettings m_Settings;
		private Thread m_DownloadThread;
		private volatile bool m_Cancel;
		private Exception m_LastException;
		private object m_Lock = new object();

		internal FtpDownload(FtpManager manager, ThreadMessageQueue<ValmebexFtpStorage> queue)
		{
			m_Manager = manager;
			m_Queue = queue;
		}

		public bool IsManualConnected
		{
			get { FtpClient client = m_Client; return client != null && client.IsConnected; }
		}

		/// <summary>Connects to the server for browsing and download, closing an earlier connection.</summary>
		public bool ConnectForManualDownload(FtpClientSettings settings)
		{
			lock (m_Lock)
			{
				CloseManualDownload();
				m_Settings = settings;
				m_Client = m_Manager.CreateClient(settings, ValmebexFtp.MessageLogSession.ManualDownload);
				if (!m_Client.Connect(FtpManager.ConnectRetries))
					m_LastException = m_Client.LastException;
				return m_Client.IsConnected;
			}
		}

		/// <summary>The entries of a folder: empty for the download directory, else a path from an earlier listing.</summary>
		public List<ValmebexFtpStorage> ListDownloadDirectory(string folder)
		{
			FtpClient client = m_Client;
			if (client == null || !client.IsConnected)
				return new List<ValmebexFtpStorage>();

			List<ValmebexFtpStorage> list = ValmebexFtp.ListFolder(client, folder);
			if (!client.IsConnected)
				m_LastException = client.LastException;
			return list;
		}

		/// <summary>The server of the last manual connection.</summary>
		internal FtpClientSettings Settings
		{
			get { return m_Settings; }
		}

		/// <summary>Why the manual connection failed or was lost.</summary>
		public Exception GetLastException()
		{
			return m_LastException ?? new InvalidOperationException("Not connected");
		}

		/// <summary>
		/// Starts reading the files of the loggers of one type whose server time lies between
		/// start and end. FilesToDownload tells how many there are, then ManualDownloadFileReceived
		/// comes once for each, read or failed.
		/// </summary>
		public void ManualDownload(string loggerType, List<string> serialNumbers, DateTime start, DateTime end)
		{
			FtpClient client = m_Client;
			m_Cancel = false;
			m_DownloadThread = new Thread(delegate()
			{
				List<ValmebexFtpStorage> files = new List<ValmebexFtpStorage>();
				foreach (string serialNumber in serialNumbers)
				{
					if (m_Cancel || client == null)
						break;
					files.AddRange(ValmebexFtp.ListLoggerFiles(client, FtpClient.PathCombine(loggerType, serialNumber)).FindAll(
						delegate(ValmebexFtpStorage file) { return file.Modified >= start && file.Modified <= end; }));
				}

				FilesToDownloadEventHandler count = FilesToDownload;
				if (count != null)
					count(this, m_Cancel ? 0 : files.Count);

				foreach (ValmebexFtpStorage file in files)
				{
					if (m_Cancel)
						break;
					if (ValmebexFtp.ReadFile(client, file, FtpManager.FileRetries))
						m_Queue.Put(file);

					ValmebexFtp.ManualDownloadFileReceivedEventHandler received = ManualDownloadFileReceived;
					if (received != null)
						received(this, file);
				}
			});
			m_DownloadThread.Name = "FTP manual download";
			m_DownloadThread.IsBackground = true;
			m_DownloadThread.Start();
		}

		/// <summary>Stops the download after the file being read.</summary>
		public void CancelManualDownload()
		{
			m_Cancel = true;
		}

		public void CloseManualDownload()
		{
			CancelManualDownload();
			FtpClient client = m_Client;
			m_Client = null;
			if (client != null)
				client.Close();
		}
	}
}
