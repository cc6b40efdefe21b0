using System;
using Valmebex.Utilities;

namespace DalleRex.CommonData
{
	/// <summary>
	/// The statistics of one channel of a site for one day: average, minimum and maximum with
	/// their times, meter reading and volume (in the volume units given). A value not known
	/// holds LoggingFunction.NO_VALUE and is shown as an empty column.
	/// </summary>
	public class DailyStatistics
	{
		private string m_SiteName = "";
		private string m_Channel = "";
		private DateTime m_Date;
		private DataUnitsEnum m_VolumeUnits;
		private double m_Average = LoggingFunction.NO_VALUE;
		private double m_Min = LoggingFunction.NO_VALUE;
		private double m_Max = LoggingFunction.NO_VALUE;
		private DateTime m_MinDate = DateTime.MinValue;
		private DateTime m_MaxDate = DateTime.MinValue;
		private double m_MeterReading = LoggingFunction.NO_VALUE;
		private double m_Volume = LoggingFunction.NO_VALUE;

		public DailyStatistics(DateTime date, DataUnitsEnum volumeUnits)
		{
			m_Date = date.Date;
			m_VolumeUnits = volumeUnits;
		}

		public DailyStatistics(string siteName, string channel, DateTime date, DataUnitsEnum volumeUnits) : this(date, volumeUnits)
		{
			m_SiteName = siteName ?? "";
			m_Channel = channel ?? "";
		}

		public double Average { get { return m_Average; } set { m_Average = value; } }
		public double Min { get { return m_Min; } }
		public double Max { get { return m_Max; } }
		public DateTime MinDate { get { return m_MinDate; } }
		public DateTime MaxDate { get { return m_MaxDate; } }
		public double MeterReading { get { return m_MeterReading; } set { m_MeterReading = value; } }
		public double Volume { get { return m_Volume; } set { m_Volume = value; } }

		/// <summary>Takes the value as the minimum if it is lower than the one held (or none is).</summary>
		public void SetMin(double value, DateTime time)
		{
			if (LoggingFunction.IsNoValueReading(m_Min) || value < m_Min)
			{
				m_Min = value;
				m_MinDate = time;
			}
		}

		/// <summary>Takes the value as the maximum if it is higher than the one held (or none is).</summary>
		public void SetMax(double value, DateTime time)
		{
			if (LoggingFunction.IsNoValueReading(m_Max) || value > m_Max)
			{
				m_Max = value;
				m_MaxDate = time;
			}
		}

		/// <summary>
		/// Takes the day's average, minimum and maximum (with their times) from the function's
		/// readings that day, and for a cumulative function the volume: its rise over the day in
		/// the volume units. The settings hold nothing these statistics need.
		/// </summary>
		public void GetLoggingFunctionStatistics(LoggingFunction function, ConfigFile settings)
		{
			DateTime end = m_Date.AddDays(1);
			double sum = 0;
			int count = 0;
			double first = LoggingFunction.NO_VALUE;
			double last = LoggingFunction.NO_VALUE;
			double value;
			DateTime time;
			for (bool more = function.GetFirstReading(out value, out time, m_Date); more && time < end; more = function.GetNextReading(out value, out time))
			{
				if (LoggingFunction.IsNoValueReading(value))
					continue;
				sum += value;
				count++;
				SetMin(value, time);
				SetMax(value, time);
				if (count == 1)
					first = value;
				last = value;
			}
			if (count == 0)
				return;
			m_Average = sum / count;
			if (function.IsCumulative())
				m_Volume = DataUnitsType.ConvertUnits(last - first, function.DataUnits, m_VolumeUnits);
		}

		public string SiteName { get { return m_SiteName; } }
		public string Channel { get { return m_Channel; } }
		/// <summary>The day, as a short date in the user's culture (the report sorts and copies it by parsing it back).</summary>
		public string Date { get { return m_Date.ToShortDateString(); } }
		public string AverageValue { get { return Text(m_Average); } }
		public string MinValue { get { return Text(m_Min); } }
		public string MaxValue { get { return Text(m_Max); } }
		public string MinDateValue { get { return LoggingFunction.IsNoValueReading(m_Min) ? "" : m_MinDate.ToShortTimeString(); } }
		public string MaxDateValue { get { return LoggingFunction.IsNoValueReading(m_Max) ? "" : m_MaxDate.ToShortTimeString(); } }
		public string MeterValue { get { return Text(m_MeterReading); } }
		public string VolumeValue { get { return Text(m_Volume); } }

		/// <summary>The text of a report column, in the order of the report's ColumnID: site, date, channel, average, minimum and its time, maximum and its time, meter reading, volume.</summary>
		public string GetColumnValue(int column)
		{
			string[] columns = { SiteName, Date, Channel, AverageValue, MinValue, MinDateValue, MaxValue, MaxDateValue, MeterValue, VolumeValue };
			return columns[column];
		}

		private static string Text(double value)
		{
			return LoggingFunction.IsNoValueReading(value) ? "" : value.ToString("F2");
		}
	}
}
