using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.Shared
{
	/// <summary>One channel of a site for a WINS export: its readings between two times, with the logging functions they come from.</summary>
	public class XiLogExportChannelData
	{
		public XiLogExportChannelData(DateTime start, DateTime end)
		{
			Start = start;
			End = end;
			Channel = string.Empty;
			CustomDataTypeString = string.Empty;
		}

		public DateTime Start { get; private set; }
		public DateTime End { get; private set; }

		/// <summary>The channel's name, e.g. "D1a" or "A2".</summary>
		public string Channel { get; set; }

		public LoggingFunctionType Type { get; set; }
		public LoggingFunction Average { get; set; }
		public LoggingFunction Minimum { get; set; }
		public LoggingFunction Maximum { get; set; }
		public LoggingFunction Total { get; set; }

		/// <summary>True to write each reading's time to the second, false for date and minute.</summary>
		public bool DetailedTime { get; set; }

		/// <summary>Whether the calibration (units per pulse) is written.</summary>
		public bool OutputCalibration { get; set; }
		public double Calibration { get; set; }

		/// <summary>The user's name for the data type, written instead of the type's own when given.</summary>
		public string CustomDataTypeString { get; set; }
	}

	/// <summary>A site's data for a WINS export: its name, notes and channels.</summary>
	public class XiLogExportSiteData
	{
		public XiLogExportSiteData()
		{
			Name = string.Empty;
			Notes = string.Empty;
			Channels = new List<XiLogExportChannelData>();
		}

		public string Name { get; set; }
		public string Notes { get; set; }
		public List<XiLogExportChannelData> Channels { get; private set; }
	}

	/// <summary>
	/// Writes a site's data for WINS (the water company's telemetry system) to a text file in the
	/// export folder, one file per export named after the site and the time: a header of
	/// application, site and notes, then per channel its type, units, calibration, the daily
	/// minimum, maximum and total, and its readings as time,value lines.
	/// </summary>
	public static class XiLogHostExport
	{
		public static bool ExportWINS(string application, XiLogExportSiteData site, string path)
		{
			try
			{
				Directory.CreateDirectory(path);
				string file = Path.Combine(path, string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMddHHmmss}.wns", Safe(site.Name), DateTime.Now));
				for (int n = 1; File.Exists(file); n++)
					file = Path.Combine(path, string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMddHHmmss}_{2}.wns", Safe(site.Name), DateTime.Now, n));
				StringBuilder text = new StringBuilder();
				text.AppendLine("APPLICATION," + application);
				text.AppendLine("SITE," + site.Name);
				text.AppendLine("NOTES," + (site.Notes ?? string.Empty).Replace(Environment.NewLine, " "));
				foreach (XiLogExportChannelData channel in site.Channels)
					WriteChannel(text, channel);
				File.WriteAllText(file, text.ToString());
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

		private static void WriteChannel(StringBuilder text, XiLogExportChannelData channel)
		{
			string type = channel.CustomDataTypeString.Length > 0 ? channel.CustomDataTypeString : channel.Type == null ? string.Empty : channel.Type.Description;
			text.AppendLine(string.Format(CultureInfo.InvariantCulture, "CHANNEL,{0},{1},{2:s},{3:s}", channel.Channel, type, channel.Start, channel.End));
			if (channel.Average != null)
				text.AppendLine("UNITS," + channel.Average.DataUnits.ShortDescription);
			if (channel.OutputCalibration)
				text.AppendLine("CALIBRATION," + channel.Calibration.ToString(CultureInfo.InvariantCulture));
			WriteSummary(text, "MINIMUM", channel.Minimum);
			WriteSummary(text, "MAXIMUM", channel.Maximum);
			WriteSummary(text, "TOTAL", channel.Total);
			if (channel.Average == null)
				return;
			string format = channel.DetailedTime ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm";
			double value;
			DateTime time;
			for (bool more = channel.Average.GetFirstReading(out value, out time, channel.Start); more && time <= channel.End; more = channel.Average.GetNextReading(out value, out time))
			{
				if (value != LoggingFunction.NO_VALUE)
					text.AppendLine(time.ToString(format, CultureInfo.InvariantCulture) + "," + value.ToString(CultureInfo.InvariantCulture));
			}
		}

		private static void WriteSummary(StringBuilder text, string name, LoggingFunction function)
		{
			double value;
			DateTime time;
			if (function != null && function.GetFirstReading(out value, out time))
				text.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3:s}", name, value, function.DataUnits.ShortDescription, time));
		}

		private static string Safe(string name)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			return name;
		}
	}
}
