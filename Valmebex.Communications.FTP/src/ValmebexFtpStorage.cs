using System;
using System.Collections.Generic;
using System.IO;
using Valmebex.Communications.FTP.Storage;

namespace Valmebex.Communications.FTP
{
	/// <summary>
	/// A file or folder in the logger layout of a server ("LoggerType/SerialNumber/file"), with
	/// the data read from it, where its copy is kept locally and what went wrong in reading it.
	/// </summary>
	public class ValmebexFtpStorage : FtpStorage
	{
		private MemoryStream m_Cache = new MemoryStream();
		private Exception m_Error;
		private string m_RootDirectory = "";
		private string m_DestinationFullPath;
		private List<string> m_Details = new List<string>();

		/// <summary>The data retrieved from the server.</summary>
		public MemoryStream Cache { get { return m_Cache; } }

		/// <summary>Why the file could not be read; null when it was.</summary>
		public Exception Error
		{
			get { return m_Error; }
			set { m_Error = value; }
		}

		/// <summary>The first folder under the server's download directory: the logger type.</summary>
		public string LoggerTypeFolder
		{
			get { return Folder(0); }
		}

		/// <summary>
		/// The second folder: the serial number. A file of a shared system folder
		/// ("Delta/global_outbox/Delta_1234_CONFIG_NV.txt") carries the serial number in its name.
		/// </summary>
		public string SerialNumberFolder
		{
			get
			{
				string folder = Folder(1);
				if (FtpManager.FtpSystemFolders.Contains(folder) && !IsDirectory)
				{
					string[] parts = Name.Split('_');
					if (parts.Length > 2)
						return parts[1];
				}
				return folder;
			}
		}

		/// <summary>The local copy of the file.</summary>
		public string DestinationFullPath
		{
			get { return m_DestinationFullPath; }
			set { m_DestinationFullPath = value; }
		}

		/// <summary>The lines of the logger's "config/details.txt" (site name, site ID), if it has one.</summary>
		public List<string> Details
		{
			get { return m_Details; }
			set { m_Details = value; }
		}

		/// <summary>The download directory that LoggerTypeFolder and SerialNumberFolder count from.</summary>
		internal string RootDirectory
		{
			get { return m_RootDirectory; }
			set { m_RootDirectory = value ?? ""; }
		}

		public byte[] GetData()
		{
			return m_Cache.ToArray();
		}

		/// <summary>The folder at a depth under the download directory; empty when there is none.</summary>
		internal string Folder(int index)
		{
			string relative = Path.Trim('/');
			string root = m_RootDirectory.Trim('/');
			if (root.Length > 0 && (relative == root || relative.StartsWith(root + "/")))
				relative = relative.Substring(root.Length).Trim('/');
			string[] folders = relative.Length == 0 ? new string[0] : relative.Split('/');
			return index < folders.Length ? folders[index] : "";
		}
	}
}
