using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A run of readings at the function's interval from DataStart on. The blocks of a function
	/// are kept in time order and never hold two readings for one time.
	/// </summary>
	public class LoggedDataBlock
	{
		private LoggingFunction m_Function;
		private DateTime m_Start;
		private List<double> m_Values = new List<double>();

		public LoggedDataBlock(LoggingFunction function)
		{
			m_Function = function;
		}

		internal LoggedDataBlock(LoggingFunction function, DateTime start) : this(function)
		{
			m_Start = start;
		}

		public DateTime DataStart { get { return m_Start; } }
		public DateTime DataFinish { get { return TimeOf(m_Values.Count - 1); } }
		public double[] Values { get { return m_Values.ToArray(); } }

		internal List<double> List { get { return m_Values; } }

		/// <summary>The units of the function the readings are of.</summary>
		internal DataUnitsEnum Units { get { return m_Function.DataUnits; } }

		internal DateTime TimeOf(int index)
		{
			return m_Start + new TimeSpan(m_Function.DataInterval.Ticks * Math.Max(index, 0));
		}

		/// <summary>The index of the reading at the time, or -1 when the time is not one of this block's.</summary>
		internal int IndexOf(DateTime time)
		{
			long interval = m_Function.DataInterval.Ticks;
			long offset = (time - m_Start).Ticks;
			if (offset < 0 || m_Values.Count == 0)
				return -1;
			if (interval == 0)
				return offset == 0 ? 0 : -1;
			return offset % interval == 0 && offset / interval < m_Values.Count ? (int)(offset / interval) : -1;
		}

		/// <summary>The index of the last reading at or before the time; -1 when the time is outside the block.</summary>
		internal int IndexContaining(DateTime time)
		{
			long interval = Math.Max(m_Function.DataInterval.Ticks, 1);
			if (time < m_Start || m_Values.Count == 0 || time >= DataFinish + new TimeSpan(interval))
				return -1;
			return (int)Math.Min((time - m_Start).Ticks / interval, m_Values.Count - 1);
		}
	}

	/// <summary>
	/// A logged data series of a site: what it measures, how its readings were formed, their
	/// units and interval, and the readings themselves in data blocks. A missing reading holds
	/// NO_VALUE. The readings are read in time order with GetFirstReading/GetNextReading, or
	/// one at a time with GetReading. Functions sort by the start of their readings.
	/// </summary>
	public class LoggingFunction : IComparable
	{
		/// <summary>The reading stored where the logger had no value.</summary>
		public const double NO_VALUE = -9999.99;

		private string m_Name = "";
		private string m_SiteName = "";
		private LoggingFunctionType m_Type = new LoggingFunctionType(LoggingFunctionEnum.None);
		private ReadingsType m_ReadingsType = new ReadingsType(ReadingsTypeEnum.None);
		private DataUnitsType m_DataUnits = new DataUnitsType(DataUnitsEnum.None);
		private TimeSpan m_DataInterval;
		private List<LoggedDataBlock> m_Blocks = new List<LoggedDataBlock>();
		private Dictionary<string, object> m_CustomValues = new Dictionary<string, object>();
		private List<DataLabel> m_DataLabels = new List<DataLabel>();
		private object m_DerivedDataOrigin;
		internal bool m_IsDerived;

		// Where GetNextReading goes on from, and the units GetFirstReading was asked for.
		private int m_CursorBlock;
		private int m_CursorIndex = -1;
		private DataUnitsEnum m_CursorUnits;

		/// <summary>A text label a user placed on a graph of this function, kept with it.</summary>
		public class DataLabel
		{
			/// <summary>The label's place on the graph.</summary>
			public class SerialRect
			{
				public float X;
				public float Y;
				public float Width;
				public float Height;

				public SerialRect(float x, float y, float width, float height)
				{
					X = x;
					Y = y;
					Width = width;
					Height = height;
				}
			}

			private SerialRect m_Rectangle;
			private DateTime m_LabelDateTime;
			private string m_Text;

			public DataLabel(SerialRect rectangle, DateTime labelDateTime, string text)
			{
				m_Rectangle = rectangle;
				m_LabelDateTime = labelDateTime;
				m_Text = text;
			}

			public SerialRect LabelRectangle { get { return m_Rectangle; } }
			public DateTime LabelDateTime { get { return m_LabelDateTime; } }
			public string Text { get { return m_Text; } }
		}

		public LoggingFunction()
		{
		}

		public LoggingFunction(string name, string siteName, LoggingFunctionEnum type, ReadingsTypeEnum readingsType, DataUnitsEnum units, TimeSpan interval)
		{
			m_Name = name;
			m_SiteName = siteName;
			Type = type;
			ReadingsType = readingsType;
			DataUnits = units;
			m_DataInterval = interval;
		}

		#region Identity

		public string Name { get { return m_Name; } set { m_Name = value; } }
		public string SiteName { get { return m_SiteName; } set { m_SiteName = value; } }
		public LoggingFunctionType Type { get { return m_Type; } set { m_Type = value ?? new LoggingFunctionType(LoggingFunctionEnum.None); } }
		public ReadingsType ReadingsType { get { return m_ReadingsType; } set { m_ReadingsType = value ?? new ReadingsType(ReadingsTypeEnum.None); } }
		public DataUnitsType DataUnits { get { return m_DataUnits; } set { m_DataUnits = value ?? new DataUnitsType(DataUnitsEnum.None); } }
		public TimeSpan DataInterval { get { return m_DataInterval; } set { m_DataInterval = value; } }
		public Dictionary<string, object> CustomValues { get { return m_CustomValues; } }
		public List<DataLabel> DataLabels { get { return m_DataLabels; } }

		/// <summary>The name and how the readings were formed, e.g. "Flow 1 Average": unique within a site.</summary>
		public string FullDescription
		{
			get { return m_ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.None ? m_Name : m_Name + " " + m_ReadingsType; }
		}

		public string ShortDescription { get { return m_Name; } }

		/// <summary>The channel part of the name: its last word, e.g. "1a" of "Flow 1a".</summary>
		public string SplitName()
		{
			string name = m_Name.Trim();
			return name.Substring(name.LastIndexOf(' ') + 1);
		}

		public string SplitName(bool a_blnDerived)
		{
			return SplitName();
		}

		public bool IsCumulative()
		{
			return m_ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.TotalCumulative || m_Type.LoggingFunctionEnum == LoggingFunctionEnum.Cumulative;
		}

		/// <summary>True for a function made from other data (event data or another function) rather than logged.</summary>
		public bool IsDerived { get { return m_IsDerived; } }

		/// <summary>The EventData or LoggingFunction a derived function was made from.</summary>
		public object DerivedDataOrigin { get { return m_DerivedDataOrigin; } set { m_DerivedDataOrigin = value; } }

		#endregion

		#region Range

		public DateTime DataStart { get { return m_Blocks.Count > 0 ? m_Blocks[0].DataStart : DateTime.MinValue; } }
		public DateTime DataFinish { get { return m_Blocks.Count > 0 ? m_Blocks[m_Blocks.Count - 1].DataFinish : DateTime.MinValue; } }

		public int NumPoints
		{
			get
			{
				int count = 0;
				foreach (LoggedDataBlock block in m_Blocks)
					count += block.List.Count;
				return count;
			}
		}

		public double RangeMin { get { return Statistic(Math.Min); } }
		public double RangeMax { get { return Statistic(Math.Max); } }

		public double RangeAverage
		{
			get
			{
				int count = 0;
				double sum = 0;
				foreach (double value in AllValues())
				{
					sum += value;
					count++;
				}
				return count == 0 ? NO_VALUE : sum / count;
			}
		}

		private double Statistic(Func<double, double, double> pick)
		{
			double result = NO_VALUE;
			foreach (double value in AllValues())
				result = IsNoValueReading(result) ? value : pick(result, value);
			return result;
		}

		/// <summary>Every reading that holds a value.</summary>
		private IEnumerable<double> AllValues()
		{
			foreach (LoggedDataBlock block in m_Blocks)
			{
				foreach (double value in block.List)
				{
					if (!IsNoValueReading(value))
						yield return value;
				}
			}
		}

		public double MostAppropriateDataIntervalUnits { get { return GetMostAppropriateTimeUnits(m_DataInterval); } }
		public string MostAppropriateDataIntervalUnitsDesc { get { return GetMostAppropriateTimeUnitsDesc(m_DataInterval); } }

		/// <summary>The interval counted in the largest whole unit it fills: 15 for 15 minutes, 1 for a day.</summary>
		public static double GetMostAppropriateTimeUnits(TimeSpan interval)
		{
			if (interval.TotalDays >= 7 && interval.TotalDays % 7 == 0)
				return interval.TotalDays / 7;
			if (interval.TotalDays >= 1)
				return interval.TotalDays;
			if (interval.TotalHours >= 1)
				return interval.TotalHours;
			if (interval.TotalMinutes >= 1)
				return interval.TotalMinutes;
			return interval.TotalSeconds;
		}

		public static string GetMostAppropriateTimeUnitsDesc(TimeSpan interval)
		{
			if (interval.TotalDays >= 7 && interval.TotalDays % 7 == 0)
				return "weeks";
			if (interval.TotalDays >= 1)
				return "days";
			if (interval.TotalHours >= 1)
				return "hours";
			if (interval.TotalMinutes >= 1)
				return "minutes";
			return "seconds";
		}

		#endregion

		#region Building

		/// <summary>True for NO_VALUE, also after it has passed through a float.</summary>
		public static bool IsNoValueReading(double value)
		{
			return Math.Abs(value - NO_VALUE) < 0.005;
		}

		/// <summary>
		/// Adds readings at this function's interval from start on. They are converted from the
		/// given units to this function's units (a function without units takes them); a reading
		/// at a time already held replaces the one there, and readings just after a block join it.
		/// </summary>
		public void AddLoggedDataBlock(DateTime start, double[] values, DataUnitsEnum units)
		{
			if (m_DataUnits.DataUnitsEnum == DataUnitsEnum.None)
				DataUnits = units;
			LoggedDataBlock run = null;
			for (int i = 0; i < values.Length; i++)
			{
				DateTime time = start + new TimeSpan(m_DataInterval.Ticks * i);
				double value = DataUnitsType.ConvertUnits(values[i], units, m_DataUnits);
				if (SetExisting(time, value))
				{
					run = null;
					continue;
				}
				if (run == null)
					run = m_Blocks.Find(delegate(LoggedDataBlock block) { return m_DataInterval > TimeSpan.Zero && block.TimeOf(block.List.Count) == time; });
				if (run == null)
				{
					run = new LoggedDataBlock(this, time);
					m_Blocks.Add(run);
				}
				run.List.Add(value);
			}
			m_Blocks.Sort(delegate(LoggedDataBlock a, LoggedDataBlock b) { return a.DataStart.CompareTo(b.DataStart); });
		}

		public void AddLoggedDataBlock(DateTime start, ArrayList values, DataUnitsEnum units)
		{
			double[] array = new double[values.Count];
			for (int i = 0; i < array.Length; i++)
				array[i] = Convert.ToDouble(values[i]);
			AddLoggedDataBlock(start, array, units);
		}

		/// <summary>As AddLoggedDataBlock; which readings were filled in is not kept.</summary>
		public void AddLoggedDataBlock(DateTime start, double[] values, DataUnitsEnum units, bool[] filled)
		{
			AddLoggedDataBlock(start, values, units);
		}

		public void AddLoggedDataBlock(DateTime start, ArrayList values, DataUnitsEnum units, bool[] filled)
		{
			AddLoggedDataBlock(start, values, units);
		}

		/// <summary>Adds the readings of a block of any function, converted from that function's units.</summary>
		public void AddDataBlock(LoggedDataBlock block)
		{
			AddLoggedDataBlock(block.DataStart, block.Values, block.Units);
		}

		public LoggedDataBlock[] GetDataBlocks()
		{
			return m_Blocks.ToArray();
		}

		private bool SetExisting(DateTime time, double value)
		{
			foreach (LoggedDataBlock block in m_Blocks)
			{
				int index = block.IndexOf(time);
				if (index >= 0)
				{
					block.List[index] = value;
					return true;
				}
			}
			return false;
		}

		/// <summary>A copy with its own readings, custom values and labels.</summary>
		public LoggingFunction Clone()
		{
			LoggingFunction clone = (LoggingFunction)MemberwiseClone();
			clone.m_Blocks = new List<LoggedDataBlock>();
			foreach (LoggedDataBlock block in m_Blocks)
				clone.AddDataBlock(block);
			clone.m_CustomValues = new Dictionary<string, object>(m_CustomValues);
			clone.m_DataLabels = new List<DataLabel>(m_DataLabels);
			return clone;
		}

		/// <summary>
		/// The running total of the readings from DataStart on, one reading each interval, in
		/// the given units. A flow is summed as the volume passed in each reading's interval.
		/// </summary>
		public LoggingFunction CreateDerivedCumulativeTotalLoggingFunction(TimeSpan interval, DataUnitsEnum units)
		{
			LoggingFunction total = new LoggingFunction(m_Name, m_SiteName, m_Type, ReadingsTypeEnum.TotalCumulative, units, interval);
			total.m_IsDerived = true;
			total.m_DerivedDataOrigin = this;
			bool flow = DataUnitsType.CanConvert(m_DataUnits, DataUnitsEnum.lPerSecond);
			List<double> totals = new List<double>();
			double sum = 0;
			DateTime stepEnd = DataStart + interval;
			double value;
			DateTime time;
			for (bool more = GetFirstReading(out value, out time); more; more = GetNextReading(out value, out time))
			{
				while (interval > TimeSpan.Zero && time >= stepEnd)
				{
					totals.Add(sum);
					stepEnd += interval;
				}
				if (!IsNoValueReading(value))
				{
					sum += flow
						? DataUnitsType.ConvertUnits(DataUnitsType.ConvertUnits(value, m_DataUnits, DataUnitsEnum.lPerSecond) * m_DataInterval.TotalSeconds, DataUnitsEnum.l, units)
						: DataUnitsType.ConvertUnits(value, m_DataUnits, units);
				}
			}
			if (NumPoints > 0)
			{
				totals.Add(sum);
				total.AddLoggedDataBlock(DataStart, totals.ToArray(), units);
			}
			return total;
		}

		#endregion

		#region Reading

		/// <summary>
		/// The first reading at or after 'from', converted to 'units'; GetNextReading goes on from
		/// it in the same units. False when there is none.
		/// </summary>
		public bool GetFirstReading(out double value, out DateTime time, DateTime from, DataUnitsEnum units)
		{
			m_CursorUnits = units;
			for (m_CursorBlock = 0; m_CursorBlock < m_Blocks.Count; m_CursorBlock++)
			{
				LoggedDataBlock block = m_Blocks[m_CursorBlock];
				if (block.DataFinish < from)
					continue;
				m_CursorIndex = Math.Max(0, block.IndexContaining(from));
				if (block.TimeOf(m_CursorIndex) < from)
					m_CursorIndex++;
				return Current(out value, out time);
			}
			m_CursorIndex = -1;
			return NoReading(out value, out time);
		}

		public bool GetFirstReading(out double value, out DateTime time)
		{
			return GetFirstReading(out value, out time, DateTime.MinValue, m_DataUnits);
		}

		public bool GetFirstReading(out double value, out DateTime time, DateTime from)
		{
			return GetFirstReading(out value, out time, from, m_DataUnits);
		}

		/// <summary>As GetFirstReading; the flag is kept for the callers and changes nothing.</summary>
		public bool GetFirstReading(out double value, out DateTime time, bool a_blnFlag)
		{
			return GetFirstReading(out value, out time);
		}

		public bool GetFirstReading(out double value, out DateTime time, DateTime from, bool a_blnFlag)
		{
			return GetFirstReading(out value, out time, from);
		}

		public bool GetFirstReading(out double value, out DateTime time, DateTime from, DataUnitsEnum units, bool a_blnFlag)
		{
			return GetFirstReading(out value, out time, from, units);
		}

		public bool GetFirstReading(out double value, out DateTime time, DateTime from, DataUnitsEnum units, bool a_blnFlag1, bool a_blnFlag2)
		{
			return GetFirstReading(out value, out time, from, units);
		}

		/// <summary>As GetFirstReading; filled readings are not marked, so filled is false.</summary>
		public bool GetFirstReading(out double value, out DateTime time, DateTime from, DataUnitsEnum units, bool a_blnFlag1, bool a_blnFlag2, out bool filled)
		{
			filled = false;
			return GetFirstReading(out value, out time, from, units);
		}

		/// <summary>The reading after the last one read, across blocks; false at the end.</summary>
		public bool GetNextReading(out double value, out DateTime time)
		{
			if (m_CursorIndex < 0 || m_CursorBlock >= m_Blocks.Count)
				return NoReading(out value, out time);
			m_CursorIndex++;
			if (m_CursorIndex >= m_Blocks[m_CursorBlock].List.Count)
			{
				m_CursorBlock++;
				m_CursorIndex = 0;
			}
			return Current(out value, out time);
		}

		/// <summary>As GetNextReading, but false once the reading would be after 'to'.</summary>
		public bool GetNextReading(out double value, out DateTime time, DateTime to)
		{
			return GetNextReading(out value, out time) && time <= to;
		}

		/// <summary>As GetNextReading up to 'to'; the flag tells whether a reading was returned.</summary>
		public bool GetNextReading(out double value, out DateTime time, DateTime to, ref bool a_blnValid)
		{
			a_blnValid = GetNextReading(out value, out time, to);
			return a_blnValid;
		}

		/// <summary>As GetNextReading up to 'to'; filled readings are not marked, so filled is false.</summary>
		public bool GetNextReading(out double value, out DateTime time, DateTime to, ref bool a_blnValid, out bool filled)
		{
			filled = false;
			return GetNextReading(out value, out time, to, ref a_blnValid);
		}

		private bool Current(out double value, out DateTime time)
		{
			while (m_CursorBlock < m_Blocks.Count && m_CursorIndex >= m_Blocks[m_CursorBlock].List.Count)
			{
				m_CursorBlock++;
				m_CursorIndex = 0;
			}
			if (m_CursorBlock >= m_Blocks.Count)
			{
				m_CursorIndex = -1;
				return NoReading(out value, out time);
			}
			LoggedDataBlock block = m_Blocks[m_CursorBlock];
			time = block.TimeOf(m_CursorIndex);
			value = DataUnitsType.ConvertUnits(block.List[m_CursorIndex], m_DataUnits, m_CursorUnits);
			return true;
		}

		private static bool NoReading(out double value, out DateTime time)
		{
			value = NO_VALUE;
			time = DateTime.MinValue;
			return false;
		}

		/// <summary>
		/// The reading at the time, in the given units. Between two readings it is interpolated
		/// when asked, else the earlier reading is given and the time moved to it. NO_VALUE when
		/// no block holds the time.
		/// </summary>
		public double GetReading(ref DateTime time, bool interpolate, DataUnitsEnum units)
		{
			foreach (LoggedDataBlock block in m_Blocks)
			{
				int index = block.IndexContaining(time);
				if (index < 0)
					continue;
				double value = block.List[index];
				DateTime readingTime = block.TimeOf(index);
				if (interpolate && readingTime < time && index + 1 < block.List.Count)
				{
					double next = block.List[index + 1];
					if (IsNoValueReading(value) || IsNoValueReading(next))
						return NO_VALUE;
					value += (next - value) * (time - readingTime).Ticks / m_DataInterval.Ticks;
				}
				else
				{
					time = readingTime;
				}
				return DataUnitsType.ConvertUnits(value, m_DataUnits, units);
			}
			return NO_VALUE;
		}

		public double GetReading(ref DateTime time)
		{
			return GetReading(ref time, false, m_DataUnits);
		}

		public double GetReading(ref DateTime time, bool interpolate)
		{
			return GetReading(ref time, interpolate, m_DataUnits);
		}

		public double GetReading(ref DateTime time, DataUnitsEnum units)
		{
			return GetReading(ref time, false, units);
		}

		/// <summary>The reading whose interval holds the time; false when there is none.</summary>
		public bool GetReadingContaining(DateTime time, out double value)
		{
			value = GetReading(ref time);
			return !IsNoValueReading(value);
		}

		#endregion

		#region XML

		/// <summary>Writes the function, its readings and labels as attributes and children of the element.</summary>
		public void WriteXml(XmlElement element)
		{
			element.SetAttribute("Name", m_Name);
			element.SetAttribute("SiteName", m_SiteName);
			element.SetAttribute("Type", m_Type.ToString(true));
			element.SetAttribute("ReadingsType", EnumText.Name(m_ReadingsType.ReadingsTypeEnum));
			element.SetAttribute("DataUnits", EnumText.Name(m_DataUnits.DataUnitsEnum));
			element.SetAttribute("DataInterval", m_DataInterval.ToString());
			foreach (LoggedDataBlock block in m_Blocks)
			{
				XmlElement blockElement = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement("Block"));
				blockElement.SetAttribute("Start", XmlConvert.ToString(block.DataStart, XmlDateTimeSerializationMode.RoundtripKind));
				string[] values = new string[block.List.Count];
				for (int i = 0; i < values.Length; i++)
					values[i] = block.List[i].ToString("R", CultureInfo.InvariantCulture);
				blockElement.InnerText = string.Join(" ", values);
			}
			foreach (DataLabel label in m_DataLabels)
			{
				XmlElement labelElement = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement("Label"));
				labelElement.SetAttribute("Rectangle", string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", label.LabelRectangle.X, label.LabelRectangle.Y, label.LabelRectangle.Width, label.LabelRectangle.Height));
				labelElement.SetAttribute("Time", XmlConvert.ToString(label.LabelDateTime, XmlDateTimeSerializationMode.RoundtripKind));
				labelElement.SetAttribute("Text", label.Text);
			}
		}

		/// <summary>A function as WriteXml wrote it.</summary>
		public static LoggingFunction ReadXml(XmlElement element)
		{
			LoggingFunction function = new LoggingFunction(element.GetAttribute("Name"), element.GetAttribute("SiteName"),
				LoggingFunctionType.Parse(element.GetAttribute("Type")), ReadingsType.Parse(element.GetAttribute("ReadingsType")),
				DataUnitsType.Parse(element.GetAttribute("DataUnits")), TimeSpan.Parse(element.GetAttribute("DataInterval")));
			foreach (XmlElement blockElement in element.GetElementsByTagName("Block"))
			{
				string[] texts = blockElement.InnerText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				double[] values = new double[texts.Length];
				for (int i = 0; i < texts.Length; i++)
					values[i] = double.Parse(texts[i], CultureInfo.InvariantCulture);
				function.AddLoggedDataBlock(XmlConvert.ToDateTime(blockElement.GetAttribute("Start"), XmlDateTimeSerializationMode.RoundtripKind), values, function.DataUnits);
			}
			foreach (XmlElement labelElement in element.GetElementsByTagName("Label"))
			{
				string[] r = labelElement.GetAttribute("Rectangle").Split(' ');
				function.m_DataLabels.Add(new DataLabel(
					new DataLabel.SerialRect(float.Parse(r[0], CultureInfo.InvariantCulture), float.Parse(r[1], CultureInfo.InvariantCulture), float.Parse(r[2], CultureInfo.InvariantCulture), float.Parse(r[3], CultureInfo.InvariantCulture)),
					XmlConvert.ToDateTime(labelElement.GetAttribute("Time"), XmlDateTimeSerializationMode.RoundtripKind), labelElement.GetAttribute("Text")));
			}
			return function;
		}

		#endregion

		public override string ToString()
		{
			return FullDescription;
		}

		public int CompareTo(object other)
		{
			LoggingFunction function = other as LoggingFunction;
			return function == null ? 1 : DataStart.CompareTo(function.DataStart);
		}
	}
}
