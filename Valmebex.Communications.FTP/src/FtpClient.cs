using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Valmebex.Communications.FTP.Storage;

namespace Valmebex.Communications.FTP
{
	/// <summary>
	/// An FTP client on .NET's FtpWebRequest. Each operation is one request with its own login,
	/// so "connected" means that the last login worked; the working directory is kept here,
	/// relative to the login directory. Every command, reply and error is passed to MessageLog.
	/// </summary>
	public class FtpClient
	{
		public enum MessageState
		{
			SEND,
			RECV,
			WRITE,
			ERROR
		}

		public delegate void MessageLogHandler(FtpClientSettings settings, MessageState state, DateTime dt, string message);
		public event MessageLogHandler MessageLog;

		/// <summary>How long a request may wait for the server, in milliseconds.</summary>
		internal static int Timeout = 30000;
		/// <summary>The pause between two connection attempts, in milliseconds.</summary>
		internal static int RetryDelay = 1000;

		private FtpClientSettings m_Settings;
		private string m_WorkingDirectory = "/";
		private bool m_IsConnected;
		private bool m_ReconnectOnDataConnectionFailure = true;
		private Exception m_LastException;

		public FtpClient(FtpClientSettings settings)
		{
			m_Settings = settings;
		}

		/// <summary>Whether a request that loses its connection is tried once more before giving up.</summary>
		public bool ReconnectOnDataConnectionFailure
		{
			get { return m_ReconnectOnDataConnectionFailure; }
			set { m_ReconnectOnDataConnectionFailure = value; }
		}

		public string WorkingDirectory
		{
			get { return m_WorkingDirectory; }
		}

		public bool IsConnected
		{
			get { return m_IsConnected; }
		}

		internal FtpClientSettings Settings
		{
			get { return m_Settings; }
		}

		/// <summary>The error of the last request that failed.</summary>
		internal Exception LastException
		{
			get { return m_LastException; }
		}

		/// <summary>Drops the connection and uses the given server from now on.</summary>
		public void ChangeSettings(FtpClientSettings settings)
		{
			Close();
			m_Settings = settings;
			m_WorkingDirectory = "/";
		}

		/// <summary>Logs in, trying again up to retries more times; the working directory goes back to the login directory.</summary>
		public bool Connect(int retries)
		{
			m_IsConnected = false;
			for (int attempt = 0; attempt <= retries && !m_IsConnected; attempt++)
			{
				if (attempt > 0)
				{
					Log(MessageState.WRITE, string.Format("Retry {0} of {1}", attempt, retries));
					Thread.Sleep(RetryDelay);
				}
				m_IsConnected = Request(WebRequestMethods.Ftp.PrintWorkingDirectory, "/", null, null, true);
			}
			if (m_IsConnected)
				m_WorkingDirectory = "/";
			return m_IsConnected;
		}

		public void Close()
		{
			if (m_IsConnected)
				Log(MessageState.WRITE, "Disconnected");
			m_IsConnected = false;
		}

		/// <summary>Moves to a folder (absolute, or relative to the working directory) if it can be listed.</summary>
		public bool ChangeWorkingDirectory(string path)
		{
			string folder = Resolve(path);
			if (!Request(WebRequestMethods.Ftp.ListDirectory, folder, null, new MemoryStream(), false))
				return false;
			m_WorkingDirectory = folder;
			return true;
		}

		public bool ListDirectory(out List<FtpStorage> list)
		{
			return ListDirectory<FtpStorage>(m_WorkingDirectory, out list);
		}

		public bool ListDirectory(string path, out List<FtpStorage> list)
		{
			return ListDirectory<FtpStorage>(path, out list);
		}

		/// <summary>The entries of a folder; lines that are not entries are left out.</summary>
		public bool ListDirectory<T>(string path, out List<T> list) where T : FtpStorage, new()
		{
			list = new List<T>();
			string folder = Resolve(path);
			MemoryStream reply = new MemoryStream();
			if (!Request(WebRequestMethods.Ftp.ListDirectoryDetails, folder, null, reply, false))
				return false;

			DateTime now = DateTime.Now;
			foreach (string line in Encoding.UTF8.GetString(reply.ToArray()).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
			{
				T entry = new T();
				if (entry.Parse(folder, line, now) && entry.Name != "." && entry.Name != "..")
					list.Add(entry);
			}
			return true;
		}

		/// <summary>
		/// Sends a command typed by the user. FtpWebRequest knows only its own set of commands, so
		/// the others are refused and logged as errors.
		/// </summary>
		public bool SendCommand(string command)
		{
			string[] parts = command.Trim().Split(new char[] { ' ' }, 2);
			string verb = parts[0].ToUpper();
			string argument = parts.Length > 1 ? parts[1].Trim() : "";
			List<FtpStorage> list;

			switch (verb)
			{
				case "CWD":
					return ChangeWorkingDirectory(argument);
				case "CDUP":
					return ChangeWorkingDirectory("..");
				case "PWD":
					Log(MessageState.WRITE, string.Format("\"{0}\"", m_WorkingDirectory));
					return true;
				case "LIST":
				case "NLST":
					if (!ListDirectory(argument.Length > 0 ? argument : m_WorkingDirectory, out list))
						return false;
					foreach (FtpStorage entry in list)
						Log(MessageState.WRITE, (entry.IsDirectory ? "<DIR> " : entry.Size + " ") + entry.Name);
					return true;
				case "RETR":
					return Request(WebRequestMethods.Ftp.DownloadFile, Resolve(argument), null, new MemoryStream(), false);
				case "MKD":
					return Request(WebRequestMethods.Ftp.MakeDirectory, Resolve(argument), null, null, false);
				case "RMD":
					return Request(WebRequestMethods.Ftp.RemoveDirectory, Resolve(argument), null, null, false);
				case "DELE":
					return Request(WebRequestMethods.Ftp.DeleteFile, Resolve(argument), null, null, false);
				case "SIZE":
					return Request(WebRequestMethods.Ftp.GetFileSize, Resolve(argument), null, null, false);
				case "MDTM":
					return Request(WebRequestMethods.Ftp.GetDateTimestamp, Resolve(argument), null, null, false);
				default:
					Log(MessageState.ERROR, "Command not supported: " + command);
					return false;
			}
		}

		/// <summary>Uploads data under a name (absolute, or in the working directory) and closes the data stream.</summary>
		public bool Store(string name, Stream data)
		{
			try
			{
				return Request(WebRequestMethods.Ftp.UploadFile, Resolve(name), data, null, false);
			}
			finally
			{
				data.Close();
			}
		}

		/// <summary>Downloads a file; the data goes to the file's Cache when it has one.</summary>
		public bool Retrieve(FtpStorage file)
		{
			ValmebexFtpStorage cached = file as ValmebexFtpStorage;
			Stream target = cached != null ? cached.Cache : new MemoryStream();
			target.SetLength(0);
			return Request(WebRequestMethods.Ftp.DownloadFile, file.FullPath, null, target, false);
		}

		/// <summary>Joins a server folder and a name with one '/'; a name starting with '/' stands alone.</summary>
		public static string PathCombine(string path, string name)
		{
			if (string.IsNullOrEmpty(name))
				return string.IsNullOrEmpty(path) ? "/" : path;
			if (name.StartsWith("/"))
				return name;
			return (path ?? "").TrimEnd('/') + "/" + name;
		}

		/// <summary>An absolute folder from one relative to the working directory, with "." and ".." worked out.</summary>
		private string Resolve(string path)
		{
			List<string> folders = new List<string>();
			foreach (string folder in PathCombine(m_WorkingDirectory, path).Split('/'))
			{
				if (folder == "..")
				{
					if (folders.Count > 0)
						folders.RemoveAt(folders.Count - 1);
				}
				else if (folder.Length > 0 && folder != ".")
					folders.Add(folder);
			}
			return "/" + string.Join("/", folders.ToArray());
		}

		/// <summary>
		/// One request. A lost connection is tried once more when ReconnectOnDataConnectionFailure
		/// is set; a refused login, or a lost connection that is not tried again, ends the
		/// connection. A server's refusal of the command itself (e.g. 550) leaves it open.
		/// </summary>
		private bool Request(string method, string path, Stream upload, Stream download, bool connecting)
		{
			if (!connecting && !m_IsConnected)
			{
				m_LastException = new InvalidOperationException("Not connected");
				Log(MessageState.ERROR, m_LastException.Message);
				return false;
			}

			for (int attempt = 0; ; attempt++)
			{
				try
				{
					FtpWebRequest request = (FtpWebRequest)WebRequest.Create(m_Settings.GetUri(path));
					request.Method = method;
					request.Credentials = m_Settings.Credentials;
					request.UsePassive = true;
					request.KeepAlive = false;
					request.Timeout = Timeout;
					Log(MessageState.SEND, method + " " + path);

					if (upload != null)
					{
						if (upload.CanSeek)
							upload.Position = 0;
						using (Stream stream = request.GetRequestStream())
							upload.CopyTo(stream);
					}

					using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
					{
						if (connecting)
						{
							Log(MessageState.RECV, response.BannerMessage);
							Log(MessageState.RECV, response.WelcomeMessage);
						}
						if (download != null)
						{
							using (Stream stream = response.GetResponseStream())
								stream.CopyTo(download);
							Log(MessageState.WRITE, string.Format("{0} bytes received", download.Length));
						}
						Log(MessageState.RECV, response.StatusDescription);
					}
					return true;
				}
				catch (WebException ex)
				{
					m_LastException = ex;
					FtpWebResponse response = ex.Response as FtpWebResponse;
					Log(MessageState.ERROR, response != null ? response.StatusDescription : ex.Message);
					if (ex.Status == WebExceptionStatus.ProtocolError && response != null && response.StatusCode != FtpStatusCode.NotLoggedIn)
						return false;
					if (ex.Status != WebExceptionStatus.ProtocolError && m_ReconnectOnDataConnectionFailure && attempt == 0 && !connecting)
					{
						Log(MessageState.WRITE, "Reconnecting");
						if (download != null)
							download.SetLength(0);
						continue;
					}
					m_IsConnected = false;
					return false;
				}
				catch (Exception ex)
				{
					m_LastException = ex;
					Log(MessageState.ERROR, ex.Message);
					m_IsConnected = false;
					return false;
				}
			}
		}

		private void Log(MessageState state, string message)
		{
			MessageLogHandler handler = MessageLog;
			if (handler == null || string.IsNullOrEmpty(message))
				return;
			try
			{
				handler(m_Settings, state, DateTime.Now, message.TrimEnd('\r', '\n'));
			}
			catch (Exception)
			{
				// The log only looks on: a failing listener must not fail the transfer.
			}
		}
	}
}
