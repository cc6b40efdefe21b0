using System;
using System.IO;
using DalleRex.CommonData;
using Valmebex.WINSFormat;

namespace Valmebex.Logger.XiLog.Shared
{
	/// <summary>
	/// Writes a site's logged data for WINS: each channel's readings from the start to the end of
	/// its period, with the total of the period (the reading that holds its end) and the minimum
	/// and maximum of its first day, appended to the file named after the site in the export folder.
	/// </summary>
	public static class XiLogHostExport
	{
		/// <summary>False when the file cannot be written (another export may have it open).</summary>
		public static bool ExportWINS(string source, XiLogExportSiteData data, string path)
		{
			WINSFile file = new WINSFile();
			file.Source = source;
			file.Site = data.Name;
			file.Notes = data.Notes;
			foreach (XiLogExportChannelData channel in data.Channels)
			{
				ChannelData export = new ChannelData();
				export.Channel = channel.Channel;
				export.Type = channel.CustomDataTypeString.Length > 0 ? channel.CustomDataTypeString : channel.Type.Description;
				if (channel.OutputCalibration)
					export.Calibration = channel.Calibration;
				export.DetailedTime = channel.DetailedTime;
				if (channel.Average != null)
				{
					export.Interval = channel.Average.DataInterval;
					export.Units = channel.Average.DataUnits;
					double value;
					DateTime time;
					bool more = channel.Average.GetFirstReading(out value, out time, channel.Start);
					export.Start = more ? time : channel.Start;
					for (; more && time <= channel.End; more = channel.Average.GetNextReading(out value, out time))
						export.Values.Add(value);
				}
				if (channel.Total != null && channel.Total.GetReadingContaining(channel.End, out export.Total))
					export.TotalUnits = channel.Total.DataUnits;
				// A day's minimum and maximum are stamped, as its total is, at the midnight that ends it.
				DateTime firstDayEnd = channel.Start.Date.AddDays(1);
				if (channel.Minimum != null && channel.Minimum.GetReadingContaining(firstDayEnd, out export.Min))
					export.MinUnits = channel.Minimum.DataUnits;
				if (channel.Maximum != null && channel.Maximum.GetReadingContaining(firstDayEnd, out export.Max))
					export.MaxUnits = channel.Maximum.DataUnits;
				file.Channels.Add(export);
			}
			try
			{
				Directory.CreateDirectory(path);
				file.Save(Path.Combine(path, FileName(data.Name) + ".wins"));
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>The site name with the characters a file name cannot hold replaced by '_'.</summary>
		private static string FileName(string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return name.Length > 0 ? name : "_";
		}
	}
}
