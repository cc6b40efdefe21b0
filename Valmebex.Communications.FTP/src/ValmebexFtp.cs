using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Valmebex.Communications.FTP.Storage;

namespace Valmebex.Communications.FTP
{
	/// <summary>
	/// The logger layout of a server and the event types of the classes that work on it. Under
	/// the server's download directory each logger type has a folder ("Delta"), holding a folder
	/// per serial number ("Delta/1234") with the files the logger sent, and the shared system
	/// folders of FtpManager.FtpSystemFolders. A logger's "config/details.txt" names its site.
	/// </summary>
	public static class ValmebexFtp
	{
		/// <summary>The kind of work a logged line belongs to; the log keeps one session per server and kind.</summary>
		public enum MessageLogSession
		{
			NewData,
			ManualDownload,
			Upload
		}

		public delegate void MessageLog(MessageLogSession session, FtpClientSettings settings, FtpClient.MessageState state, DateTime dt, string message);
		public delegate void FileReceivedEventHandler(object sender, ValmebexFtpStorage file);
		public delegate void ErrorOccurredEventHandler(object sender, FtpMessage error);
		public delegate void ManualDownloadFileReceivedEventHandler(object sender, ValmebexFtpStorage file);

		internal const string DetailsFolder = "config";
		internal const string DetailsFile = "details.txt";

		/// <summary>The entries of a folder (absolute, or under the download directory), each knowing its local copy.</summary>
		internal static List<ValmebexFtpStorage> ListFolder(FtpClient client, string folder)
		{
			List<ValmebexFtpStorage> list;
			string root = FtpClient.PathCombine("/", client.Settings.RemoteDirectory);
			string path = string.IsNullOrEmpty(folder) ? root : (folder.StartsWith("/") ? folder : FtpClient.PathCombine(root, folder));
			if (!client.ListDirectory<ValmebexFtpStorage>(path, out list))
				return new List<ValmebexFtpStorage>();

			foreach (ValmebexFtpStorage entry in list)
			{
				entry.RootDirectory = root;
				if (!entry.IsDirectory)
					entry.DestinationFullPath = Path.Combine(Path.Combine(Path.Combine(client.Settings.LocalFolder, entry.LoggerTypeFolder), entry.Folder(1)), entry.Name);
			}
			return list;
		}

		/// <summary>The files of a serial-number (or system) folder, each with the logger's details.</summary>
		internal static List<ValmebexFtpStorage> ListLoggerFiles(FtpClient client, string folder)
		{
			List<ValmebexFtpStorage> entries = ListFolder(client, folder);
			List<ValmebexFtpStorage> files = entries.FindAll(delegate(ValmebexFtpStorage entry) { return !entry.IsDirectory; });
			if (files.Count > 0 && entries.Exists(delegate(ValmebexFtpStorage entry) { return entry.IsDirectory && entry.Name == DetailsFolder; }))
			{
				ValmebexFtpStorage details = new ValmebexFtpStorage();
				details.SetFile(FtpClient.PathCombine(files[0].Path, DetailsFolder), DetailsFile);
				if (client.Retrieve(details))
				{
					List<string> lines = new List<string>(Encoding.Default.GetString(details.GetData()).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
					foreach (ValmebexFtpStorage file in files)
						file.Details = new List<string>(lines);
				}
			}
			return files;
		}

		/// <summary>A file is new while it has no local copy of the size the server lists.</summary>
		internal static bool IsNew(ValmebexFtpStorage file)
		{
			FileInfo copy = new FileInfo(file.DestinationFullPath);
			return !copy.Exists || copy.Length != file.Size;
		}

		/// <summary>Reads a file, trying again up to retries more times, and keeps the local copy; Error tells of a failure.</summary>
		internal static bool ReadFile(FtpClient client, ValmebexFtpStorage file, int retries)
		{
			file.Error = null;
			bool read = false;
			for (int attempt = 0; attempt <= retries && !read; attempt++)
			{
				if (attempt > 0 && !client.IsConnected)
					client.Connect(0);
				read = client.Retrieve(file);
			}
			if (!read)
			{
				file.Error = client.LastException;
				return false;
			}

			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file.DestinationFullPath));
				File.WriteAllBytes(file.DestinationFullPath, file.GetData());
			}
			catch (Exception ex)
			{
				file.Error = ex;
			}
			return true;
		}
	}
}
