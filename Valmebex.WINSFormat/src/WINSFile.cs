using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace Valmebex.WINSFormat
{
	/// <summary>
	/// A WINS export file: a site's logged data as sections of Name=Value lines, a [WINS] header
	/// (source program, site, notes, time of export) and one [Channel x] section per channel.
	/// Each export is appended to the site's file.
	/// </summary>
	public class WINSFile
	{
		public string Source = "";
		public string Site = "";
		public string Notes = "";
		/// <summary>The ChannelData of the export.</summary>
		public ArrayList Channels = new ArrayList();

		/// <summary>Appends the export to the file, which no one else may have open meanwhile (IOException if so).</summary>
		public void Save(string file)
		{
			using (FileStream stream = new FileStream(file, FileMode.Append, FileAccess.Write, FileShare.None))
			using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII))
			{
				writer.Write(ToString());
			}
		}

		public override string ToString()
		{
			CultureInfo c = CultureInfo.InvariantCulture;
			StringBuilder text = new StringBuilder();
			text.AppendLine("[WINS]");
			text.AppendLine("Source=" + Source);
			text.AppendLine("Site=" + Site);
			text.AppendLine("Notes=" + Notes.Replace("\r", " ").Replace("\n", " "));
			text.AppendLine("Exported=" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", c));
			foreach (ChannelData channel in Channels)
			{
				text.AppendLine("[Channel " + channel.Channel + "]");
				text.AppendLine("Type=" + channel.Type);
				text.AppendLine("Start=" + channel.Start.ToString("yyyy-MM-dd HH:mm:ss", c));
				text.AppendLine("Interval=" + ((int)channel.Interval.TotalSeconds).ToString(c));
				text.AppendLine("Units=" + channel.Units.ShortDescription);
				if (!double.IsNaN(channel.Calibration))
					text.AppendLine("Calibration=" + channel.Calibration.ToString(c));
				Append(text, "Total", channel.Total, channel.TotalUnits);
				Append(text, "Min", channel.Min, channel.MinUnits);
				Append(text, "Max", channel.Max, channel.MaxUnits);
				if (channel.DetailedTime)
				{
					for (int i = 0; i < channel.Values.Count; i++)
						text.AppendLine(channel.Start.AddTicks(channel.Interval.Ticks * i).ToString("yyyy-MM-dd HH:mm:ss", c) + "=" + channel.Values[i].ToString(c));
				}
				else
				{
					string[] values = new string[channel.Values.Count];
					for (int i = 0; i < values.Length; i++)
						values[i] = channel.Values[i].ToString(c);
					text.AppendLine("Values=" + string.Join(",", values));
				}
			}
			return text.ToString();
		}

		private static void Append(StringBuilder text, string name, double value, DalleRex.CommonData.DataUnitsType units)
		{
			if (!double.IsNaN(value))
				text.AppendLine(name + "=" + value.ToString(CultureInfo.InvariantCulture) + " " + units.ShortDescription);
		}
	}
}
