using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Valmebex.Communications.FTP.Storage
{
	/// <summary>
	/// A file or folder on the server, as read from one line of a LIST reply (Unix "ls -l" or
	/// DOS style).
	/// </summary>
	public class FtpStorage
	{
		private static readonly Regex UnixLine = new Regex(@"^(?<type>[-dl])\S*\s+\d+\s+\S+\s+\S+\s+(?<size>\d+)\s+(?<month>\w{3})\s+(?<day>\d{1,2})\s+(?<timeyear>\d{1,2}:\d{2}|\d{4})\s(?<name>.+)$");
		private static readonly Regex DosLine = new Regex(@"^(?<date>\d{2}-\d{2}-\d{2,4})\s+(?<time>\d{1,2}:\d{2}[AP]M)\s+(?<size><DIR>|\d+)\s+(?<name>.+)$", RegexOptions.IgnoreCase);

		private string m_Name;
		private string m_Path;
		private bool m_IsDirectory;
		private long m_Size;
		private DateTime m_Modified;

		public string Name { get { return m_Name; } }

		/// <summary>The folder on the server that holds this entry.</summary>
		public string Path { get { return m_Path; } }

		public string FullPath { get { return FtpClient.PathCombine(m_Path, m_Name); } }
		public bool IsDirectory { get { return m_IsDirectory; } }
		public long Size { get { return m_Size; } }

		/// <summary>The time the server lists for the entry, to the minute (or the day, for older files).</summary>
		public DateTime Modified { get { return m_Modified; } }

		/// <summary>Reads one LIST line of the folder path; false for a line of another kind ("total 8").</summary>
		internal bool Parse(string path, string line, DateTime now)
		{
			m_Path = path;
			Match unix = UnixLine.Match(line);
			if (unix.Success)
			{
				m_IsDirectory = unix.Groups["type"].Value == "d";
				m_Size = long.Parse(unix.Groups["size"].Value);
				m_Name = unix.Groups["name"].Value;
				if (unix.Groups["type"].Value == "l" && m_Name.Contains(" -> "))
					m_Name = m_Name.Substring(0, m_Name.IndexOf(" -> "));

				// A time instead of a year means within the last six months, so a date that would
				// lie ahead belongs to last year.
				string timeYear = unix.Groups["timeyear"].Value;
				bool hasTime = timeYear.Contains(":");
				string text = string.Format("{0} {1} {2}", unix.Groups["month"].Value, unix.Groups["day"].Value, hasTime ? now.Year.ToString() : timeYear);
				DateTime date = DateTime.ParseExact(text, "MMM d yyyy", CultureInfo.InvariantCulture);
				if (hasTime)
				{
					date = date.Add(TimeSpan.Parse(timeYear));
					if (date > now.AddDays(1))
						date = date.AddYears(-1);
				}
				m_Modified = date;
				return true;
			}

			Match dos = DosLine.Match(line);
			if (dos.Success)
			{
				m_IsDirectory = dos.Groups["size"].Value.ToUpper() == "<DIR>";
				m_Size = m_IsDirectory ? 0 : long.Parse(dos.Groups["size"].Value);
				m_Name = dos.Groups["name"].Value;
				m_Modified = DateTime.ParseExact(dos.Groups["date"].Value + " " + dos.Groups["time"].Value.ToUpper(),
					new string[] { "MM-dd-yy h:mmtt", "MM-dd-yyyy h:mmtt" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
				return true;
			}
			return false;
		}

		/// <summary>Names a file whose place is known without listing it.</summary>
		internal void SetFile(string path, string name)
		{
			m_Path = path;
			m_Name = name;
			m_IsDirectory = false;
		}

		public override string ToString()
		{
			return FullPath;
		}
	}
}
