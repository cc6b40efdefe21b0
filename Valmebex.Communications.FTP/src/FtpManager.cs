using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Valmebex.Utilities;

namespace Valmebex.Communications.FTP
{
	/// <summary>
	/// Runs the FTP work of the program: every Interval minutes it reads the new files of each
	/// server (those without a local copy of the same size) and passes each on through
	/// NewFileReceived; it passes on the files of a manual download from their queue, and uploads
	/// messages for the loggers. Each server's work is logged through MessageLog by session.
	/// </summary>
	public class FtpManager
	{
		/// <summary>
		/// The shared folders beside the serial-number folders of a logger type: global_outbox
		/// holds files from the loggers named "Type_Serial_...", global_inbox the messages for them.
		/// </summary>
		public static List<string> FtpSystemFolders = new List<string>(new string[] { "global_inbox", "global_outbox" });

		internal const string InboxFolder = "global_inbox";
		internal static int ConnectRetries = 2;
		internal static int FileRetries = 2;

		public event ValmebexFtp.MessageLog MessageLog;
		public event ValmebexFtp.FileReceivedEventHandler NewFileReceived;
		public event ValmebexFtp.ErrorOccurredEventHandler ErrorOccurred;

		private int m_Interval;
		private List<FtpClientSettings> m_ClientSettings;
		private FtpDownload m_FtpDownload;
		private ThreadMessageQueue<ValmebexFtpStorage> m_ManualQueue = new ThreadMessageQueue<ValmebexFtpStorage>();
		private Thread m_ManualThread;
		private Timer m_Timer;
		private List<FtpClientSettings> m_Checking = new List<FtpClientSettings>();

		public FtpManager(int interval, List<FtpClientSettings> clientSettings)
		{
			m_Interval = interval;
			m_ClientSettings = clientSettings;
			m_FtpDownload = new FtpDownload(this, m_ManualQueue);
			StartManualQueue();
		}

		public FtpDownload FtpDownload
		{
			get { return m_FtpDownload; }
		}

		public event ValmebexFtp.ManualDownloadFileReceivedEventHandler ManualDownloadFileReceived
		{
			add { m_FtpDownload.ManualDownloadFileReceived += value; }
			remove { m_FtpDownload.ManualDownloadFileReceived -= value; }
		}

		public event FtpDownload.FilesToDownloadEventHandler FilesToDownload
		{
			add { m_FtpDownload.FilesToDownload += value; }
			remove { m_FtpDownload.FilesToDownload -= value; }
		}

		/// <summary>Checks every server for new files now and then every Interval minutes.</summary>
		public void StartAll()
		{
			if (m_Timer != null)
				m_Timer.Dispose();
			m_Timer = new Timer(delegate(object state)
			{
				foreach (FtpClientSettings settings in m_ClientSettings.ToArray())
					ThreadPool.QueueUserWorkItem(delegate(object p) { CheckServer(settings, null); });
			}, null, 0, Math.Max(1, m_Interval) * 60000);
		}

		/// <summary>Stops the checks and the manual download, and drops its files not passed on yet.</summary>
		public void Shutdown()
		{
			if (m_Timer != null)
				m_Timer.Dispose();
			m_Timer = null;
			m_FtpDownload.CloseManualDownload();
			ClearManualDownloadQueue();
		}

		/// <summary>Goes on with new settings, checking again only if they are enabled.</summary>
		public void Restart(FtpSettings settings)
		{
			Shutdown();
			m_Interval = settings.Interval;
			m_ClientSettings = settings.ClientSettings;
			if (settings.IsEnabled)
				StartAll();
		}

		/// <summary>Drops the manually read files that have not been passed on yet.</summary>
		public void ClearManualDownloadQueue()
		{
			m_ManualQueue.Clear();
		}

		/// <summary>
		/// Starts a check of one server for new files now. False when it cannot be reached;
		/// isDownloading tells that a check of that server was running already.
		/// </summary>
		public bool ForceNewDataCheck(FtpClientSettings settings, out bool isDownloading)
		{
			lock (m_Checking)
				isDownloading = m_Checking.Contains(settings);
			if (isDownloading)
				return true;

			FtpClient client = CreateClient(settings, ValmebexFtp.MessageLogSession.NewData);
			if (!client.Connect(ConnectRetries))
				return false;
			ThreadPool.QueueUserWorkItem(delegate(object p) { CheckServer(settings, client); });
			return true;
		}

		/// <summary>
		/// Stores each message as a file "Type_Serial_CMD_time_n.txt" in the global_inbox of the
		/// logger type (postURI) on the server; true when all were stored.
		/// </summary>
		public bool Upload(FtpClientSettings settings, List<FTPMessage> messages, string postURI)
		{
			FtpClient client = CreateClient(settings, ValmebexFtp.MessageLogSession.Upload);
			if (!client.Connect(ConnectRetries))
			{
				Report(FtpMessage.FtpErrorType.Warning, settings, string.Format("{0}: {1}", settings.ServerName, client.LastException.Message), client.LastException);
				return false;
			}

			try
			{
				string typeFolder = FtpClient.PathCombine(FtpClient.PathCombine("/", settings.RemoteDirectory), postURI);
				string inbox = FtpClient.PathCombine(typeFolder, InboxFolder);
				List<ValmebexFtpStorage> list;
				if (!client.ListDirectory<ValmebexFtpStorage>(inbox, out list))
				{
					client.SendCommand("MKD " + typeFolder);
					if (!client.SendCommand("MKD " + inbox))
						return false;
				}

				bool stored = true;
				string time = DateTime.Now.ToString("yyyyMMddHHmmssfff");
				for (int i = 0; i < messages.Count && stored; i++)
				{
					string name = string.Format("{0}_{1}_CMD_{2}_{3}.txt", postURI, messages[i].SerialNumber, time, i);
					stored = client.Store(FtpClient.PathCombine(inbox, name), new MemoryStream(messages[i].ByteContent));
				}
				if (!stored)
					Report(FtpMessage.FtpErrorType.Warning, settings, string.Format("{0}: {1}", settings.ServerName, client.LastException.Message), client.LastException);
				return stored;
			}
			finally
			{
				client.Close();
			}
		}

		/// <summary>
		/// The configured server at the address with the user name; else new settings made from
		/// them, its download directory being the address's path.
		/// </summary>
		public static ConnectionSettings FindServer(Uri serverUri, NetworkCredential credential, List<FtpClientSettings> list)
		{
			foreach (FtpClientSettings settings in list)
			{
				Uri address = settings.GetUri("/");
				if (string.Equals(address.Host, serverUri.Host, StringComparison.OrdinalIgnoreCase) && address.Port == serverUri.Port
					&& (credential == null || credential.UserName == settings.Credentials.UserName))
					return settings;
			}

			FtpClientSettings found = new FtpClientSettings(serverUri.Authority, credential ?? new NetworkCredential("anonymous", ""));
			found.RemoteDirectory = serverUri.AbsolutePath.Trim('/');
			return found;
		}

		/// <summary>A client whose lines go to MessageLog under the session.</summary>
		internal FtpClient CreateClient(FtpClientSettings settings, ValmebexFtp.MessageLogSession session)
		{
			FtpClient client = new FtpClient(settings);
			client.MessageLog += delegate(FtpClientSettings s, FtpClient.MessageState state, DateTime dt, string message)
			{
				ValmebexFtp.MessageLog log = MessageLog;
				if (log != null)
					log(session, s, state, dt, message);
			};
			return client;
		}

		/// <summary>
		/// Reads the new files of every logger folder and system folder of every logger type
		/// (global_inbox holds our own messages and is left alone) and passes each on, read or
		/// not; one that failed is still new at the next check. One check per server at a time.
		/// </summary>
		private void CheckServer(FtpClientSettings settings, FtpClient client)
		{
			lock (m_Checking)
			{
				if (m_Checking.Contains(settings))
					return;
				m_Checking.Add(settings);
			}

			try
			{
				if (client == null)
				{
					client = CreateClient(settings, ValmebexFtp.MessageLogSession.NewData);
					if (!client.Connect(ConnectRetries))
					{
						Report(FtpMessage.FtpErrorType.Warning, settings, string.Format("{0}: {1}", settings.ServerName, client.LastException.Message), client.LastException);
						return;
					}
				}

				foreach (ValmebexFtpStorage type in ValmebexFtp.ListFolder(client, ""))
				{
					if (!type.IsDirectory)
						continue;
					foreach (ValmebexFtpStorage logger in ValmebexFtp.ListFolder(client, type.FullPath))
					{
						if (!logger.IsDirectory || logger.Name == InboxFolder)
							continue;
						foreach (ValmebexFtpStorage file in ValmebexFtp.ListLoggerFiles(client, logger.FullPath))
						{
							if (!ValmebexFtp.IsNew(file))
								continue;
							ValmebexFtp.ReadFile(client, file, FileRetries);
							ValmebexFtp.FileReceivedEventHandler received = NewFileReceived;
							if (received != null)
								received(this, file);
						}
					}
				}
				if (!client.IsConnected)
					Report(FtpMessage.FtpErrorType.Warning, settings, string.Format("{0}: {1}", settings.ServerName, client.LastException.Message), client.LastException);
			}
			catch (Exception ex)
			{
				Report(FtpMessage.FtpErrorType.Error, settings, ex.Message, ex);
			}
			finally
			{
				client.Close();
				lock (m_Checking)
					m_Checking.Remove(settings);
			}
		}

		/// <summary>Passes the manually read files on, one after another, for as long as the program runs.</summary>
		private void StartManualQueue()
		{
			m_ManualThread = new Thread(delegate()
			{
				while (true)
				{
					ValmebexFtpStorage file = m_ManualQueue.Get(true);
					ValmebexFtp.FileReceivedEventHandler received = NewFileReceived;
					try
					{
						if (received != null)
							received(this, file);
					}
					catch (Exception ex)
					{
						Report(FtpMessage.FtpErrorType.Error, m_FtpDownload.Settings, ex.Message, ex);
					}
				}
			});
			m_ManualThread.Name = "FTP manual files";
			m_ManualThread.IsBackground = true;
			m_ManualThread.Start();
		}

		private void Report(FtpMessage.FtpErrorType type, FtpClientSettings settings, string message, Exception exception)
		{
			ValmebexFtp.ErrorOccurredEventHandler handler = ErrorOccurred;
			if (handler != null)
				handler(this, new FtpMessage(type, settings, message, exception));
		}
	}
}
