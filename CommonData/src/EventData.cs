using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Xml;

namespace DalleRex.CommonData
{
	/// <summary>
	/// The kind of an event data block. Other spellings used by the parts are equal members of
	/// the kind they stand for.
	/// </summary>
	public enum EventDataBlockTypes
	{
		None = 0,
		ChangeOfState = 1,
		OnOff = 2,
		OpenClose = 3,
		Standard = 4,
		Threshold = 5,
		SystemEvent = 6,
		Alarm = 7,
		Log = 8,
		Sensor = 9,
		Pump = 10,
		Overflow = 11,
		Rain = 12,
		User = 13,
		PumpMonitoring = 14,
		Occurrences = 15,
		Logging_LevelAlarm = 16,
		Logging_LevelPresent = 17,
		Logging_Pulse = 18,
		DeviceMalfunctionEvent = 19,
		DeviceRestartEvent = 20,
		PowerControlEvent = 21,
		CMF3000 = 22,
		CMFInput = 23,
		InboundSummons = 24,
		OutboundSummons = 25,
		RemoteSite = 26,
		TimeMaster = 27,
		TimeSlave = 28,

		Unknown = None,
		edtUnknown = None,
		ChangedOfState = Rain,
		ChangeOfStateEventData = Pump,
		ChangeOfStateEvents = Rain,
		OFR = Overflow
	}

	/// <summary>The events of one kind on one channel, with the parameters needed to read them.</summary>
	public class EventDataBlock
	{
		private EventDataBlockTypes m_Type;
		private string m_Channel;
		private ArrayList m_Entries = new ArrayList();
		private StringDictionary m_ExtraParameters = new StringDictionary();

		public EventDataBlock(EventDataBlockTypes type)
		{
			m_Type = type;
		}

		public EventDataBlockTypes Type { get { return m_Type; } }
		public ArrayList EventDataEntries { get { return m_Entries; } }
		/// <summary>The block's parameters as text, by name in any case ("HeightPerTip", "FlowRate", "activeHigh", "Channel").</summary>
		public StringDictionary ExtraParameters { get { return m_ExtraParameters; } }

		/// <summary>The channel given, else the "Channel" parameter, else "".</summary>
		public string Channel
		{
			get
			{
				if (m_Channel != null)
					return m_Channel;
				return m_ExtraParameters["Channel"] ?? "";
			}
			set { m_Channel = value; }
		}

		public void AddEvent(EventEntry entry)
		{
			m_Entries.Add(entry);
		}

		public void AddParameter(string name, object value)
		{
			m_ExtraParameters[name] = Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>The block type named by the text; None if none matches.</summary>
		public static EventDataBlockTypes Parse(string text)
		{
			EventDataBlockTypes type;
			EnumText.TryParse(text, out type);
			return type;
		}
	}

	/// <summary>
	/// The event data of a site: blocks of events, one per kind and channel. Derived logging
	/// functions turn a block into readings per interval for graphs and reports.
	/// </summary>
	public class EventData
	{
		private string m_SiteName = "";
		private ArrayList m_Blocks = new ArrayList();

		public EventData()
		{
		}

		/// <summary>Entries sorted into blocks by their kind and channel.</summary>
		public EventData(ArrayList entries)
		{
			foreach (EventEntry entry in entries)
			{
				EventDataBlockTypes type = EventDataBlockTypes.SystemEvent;
				string channel = "";
				if (entry is ThresholdEventEntry)
				{
					type = EventDataBlockTypes.Threshold;
					channel = ((ThresholdEventEntry)entry).Channel;
				}
				else if (entry is ChangeOfStateEventEntry)
				{
					type = ((ChangeOfStateEventEntry)entry).DataBlockType;
					channel = ((ChangeOfStateEventEntry)entry).Channel;
				}
				else if (entry is DataLoggingEventEntry)
				{
					type = EventDataBlockTypes.Log;
				}
				Block(type, channel).AddEvent(entry);
			}
		}

		/// <summary>All the entries in one block of the given kind and channel.</summary>
		public EventData(ArrayList entries, EventDataBlockTypes type, string channel)
		{
			foreach (EventEntry entry in entries)
				Block(type, channel).AddEvent(entry);
		}

		public string SiteName { get { return m_SiteName; } set { m_SiteName = value; } }
		public ArrayList EventDataBlocks { get { return m_Blocks; } }

		public bool IsEmpty
		{
			get
			{
				foreach (EventDataBlock block in m_Blocks)
				{
					if (block.EventDataEntries.Count > 0)
						return false;
				}
				return true;
			}
		}

		public DateTime StartDate { get { return Bound(-1); } }
		public DateTime EndDate { get { return Bound(1); } }

		/// <summary>The earliest (sign -1) or latest (sign 1) event time; MinValue without events.</summary>
		private DateTime Bound(int sign)
		{
			DateTime bound = DateTime.MinValue;
			foreach (EventDataBlock block in m_Blocks)
			{
				foreach (EventEntry entry in block.EventDataEntries)
				{
					if (bound == DateTime.MinValue || entry.EventTime.CompareTo(bound) == sign)
						bound = entry.EventTime;
				}
			}
			return bound;
		}

		/// <summary>The channels of the blocks, each once.</summary>
		public List<string> Channels
		{
			get
			{
				List<string> channels = new List<string>();
				foreach (EventDataBlock block in m_Blocks)
				{
					if (!channels.Contains(block.Channel))
						channels.Add(block.Channel);
				}
				return channels;
			}
		}

		public EventDataBlock GetEventDataBlock(EventDataBlockTypes type, string channel)
		{
			foreach (EventDataBlock block in m_Blocks)
			{
				if (block.Type == type && block.Channel == (channel ?? ""))
					return block;
			}
			return null;
		}

		/// <summary>Puts the block in place of the one of its kind and channel, or adds it.</summary>
		public void SetEventDataBlock(EventDataBlock block)
		{
			EventDataBlock old = GetEventDataBlock(block.Type, block.Channel);
			if (old != null)
				m_Blocks[m_Blocks.IndexOf(old)] = block;
			else
				m_Blocks.Add(block);
		}

		private EventDataBlock Block(EventDataBlockTypes type, string channel)
		{
			EventDataBlock block = GetEventDataBlock(type, channel);
			if (block == null)
			{
				block = new EventDataBlock(type);
				block.Channel = channel ?? "";
				m_Blocks.Add(block);
			}
			return block;
		}

		/// <summary>
		/// Adds the other data's events to the blocks of their kind and channel (leaving out those
		/// already there: same class, time and description), and its parameters.
		/// </summary>
		public void Merge(EventData other)
		{
			foreach (EventDataBlock block in other.m_Blocks)
			{
				EventDataBlock own = Block(block.Type, block.Channel);
				HashSet<string> held = new HashSet<string>();
				foreach (EventEntry entry in own.EventDataEntries)
					held.Add(Key(entry));
				foreach (EventEntry entry in block.EventDataEntries)
				{
					if (held.Add(Key(entry)))
						own.AddEvent(entry);
				}
				foreach (DictionaryEntry parameter in block.ExtraParameters)
					own.ExtraParameters[(string)parameter.Key] = (string)parameter.Value;
			}
		}

		private static string Key(EventEntry entry)
		{
			return entry.GetType().Name + entry.EventTime.Ticks + entry.Description;
		}

		/// <summary>The number of entries of the block in the given state from 'from' up to (not including) 'to'.</summary>
		public int GetEventCountForInterval(EventDataBlockTypes type, ChangeOfStateEventState state, DateTime from, DateTime to, string channel)
		{
			int count = 0;
			EventDataBlock block = GetEventDataBlock(type, channel);
			if (block != null)
			{
				foreach (EventEntry entry in block.EventDataEntries)
				{
					ChangeOfStateEventEntry change = entry as ChangeOfStateEventEntry;
					if (change != null && change.EventState == state && entry.EventTime >= from && entry.EventTime < to)
						count++;
				}
			}
			return count;
		}

		/// <summary>
		/// One reading per interval from the block's events, from the interval holding the first
		/// event to the one holding the last: for an overflow block the number of times the input
		/// came on times 2^32 plus the seconds it was on; for a pump block the pump's "FlowRate"
		/// times the share of the interval it ran; for a rain block the tips times "HeightPerTip";
		/// otherwise the number of events. The input is on while its events are Active, or while
		/// they are not when the block's "activeHigh" is False. LoggingStartTime/LoggingEndTime
		/// hold the events' span.
		/// </summary>
		public LoggingFunction CreateDerivedLoggingFunction(TimeSpan interval, EventDataBlockTypes type, string channel)
		{
			LoggingFunction function = new LoggingFunction(EnumText.Describe(type) + " " + channel, m_SiteName, LoggingFunctionEnum.InputLoggedEventData, ReadingsTypeEnum.Total, DataUnitsEnum.None, interval);
			function.m_IsDerived = true;
			function.DerivedDataOrigin = this;
			function.CustomValues["LoggingStartTime"] = StartDate;
			function.CustomValues["LoggingEndTime"] = EndDate;
			EventDataBlock block = GetEventDataBlock(type, channel);
			if (block == null || block.EventDataEntries.Count == 0 || interval <= TimeSpan.Zero)
				return function;

			List<EventEntry> entries = new List<EventEntry>();
			foreach (EventEntry entry in block.EventDataEntries)
				entries.Add(entry);
			entries.Sort(delegate(EventEntry a, EventEntry b) { return a.EventTime.CompareTo(b.EventTime); });
			DateTime start = new DateTime(entries[0].EventTime.Ticks - entries[0].EventTime.Ticks % interval.Ticks);
			int steps = (int)((entries[entries.Count - 1].EventTime - start).Ticks / interval.Ticks) + 1;
			double[] counts = new double[steps];
			double[] onSeconds = new double[steps];
			DateTime onSince = DateTime.MinValue;
			bool activeHigh = block.ExtraParameters["activeHigh"] == null || bool.Parse(block.ExtraParameters["activeHigh"]);
			foreach (EventEntry entry in entries)
			{
				int step = (int)((entry.EventTime - start).Ticks / interval.Ticks);
				ChangeOfStateEventEntry change = entry as ChangeOfStateEventEntry;
				bool active = change == null || change.Active == activeHigh;
				if (active && onSince == DateTime.MinValue)
				{
					counts[step]++;
					onSince = entry.EventTime;
				}
				else if (!active && onSince != DateTime.MinValue)
				{
					AddOnTime(onSeconds, start, interval, onSince, entry.EventTime);
					onSince = DateTime.MinValue;
				}
				if (change == null)
					onSince = DateTime.MinValue;
			}

			double[] readings = new double[steps];
			for (int i = 0; i < steps; i++)
			{
				switch (type)
				{
					case EventDataBlockTypes.Overflow:
						readings[i] = counts[i] * 4294967296.0 + Math.Round(onSeconds[i]);
						break;
					case EventDataBlockTypes.ChangeOfState:
					case EventDataBlockTypes.Pump:
						readings[i] = Parameter(block, "FlowRate") * onSeconds[i] / interval.TotalSeconds;
						break;
					case EventDataBlockTypes.Rain:
						readings[i] = counts[i] * Parameter(block, "HeightPerTip");
						break;
					default:
						readings[i] = counts[i];
						break;
				}
			}
			function.AddLoggedDataBlock(start, readings, DataUnitsEnum.None);
			return function;
		}

		private static void AddOnTime(double[] onSeconds, DateTime start, TimeSpan interval, DateTime from, DateTime to)
		{
			for (DateTime time = from; time < to; )
			{
				int step = (int)((time - start).Ticks / interval.Ticks);
				DateTime stepEnd = start + new TimeSpan(interval.Ticks * (step + 1));
				DateTime end = to < stepEnd ? to : stepEnd;
				onSeconds[step] += (end - time).TotalSeconds;
				time = end;
			}
		}

		private static double Parameter(EventDataBlock block, string name)
		{
			string value = block.ExtraParameters[name];
			return value != null ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 1;
		}

		/// <summary>One reading per event of the block, at the event's time: a threshold event's value, else its state number.</summary>
		public LoggingFunction CreateNonDerivedLoggingFunction(EventDataBlockTypes type, string channel)
		{
			LoggingFunction function = new LoggingFunction(EnumText.Describe(type) + " " + channel, m_SiteName, LoggingFunctionEnum.Events, ReadingsTypeEnum.None, DataUnitsEnum.None, TimeSpan.Zero);
			EventDataBlock block = GetEventDataBlock(type, channel);
			if (block != null)
			{
				foreach (EventEntry entry in block.EventDataEntries)
				{
					double value = 0;
					if (entry is ThresholdEventEntry)
						value = ((ThresholdEventEntry)entry).Value;
					else if (entry is ChangeOfStateEventEntry)
						value = (int)((ChangeOfStateEventEntry)entry).EventState;
					else if (entry is SystemEventEntry)
						value = (int)((SystemEventEntry)entry).EventState;
					function.AddLoggedDataBlock(entry.EventTime, new double[] { value }, DataUnitsEnum.None);
				}
			}
			return function;
		}

		#region XML

		/// <summary>Writes the blocks, their parameters and entries as children of the element.</summary>
		public void WriteXml(XmlElement element)
		{
			element.SetAttribute("SiteName", m_SiteName);
			foreach (EventDataBlock block in m_Blocks)
			{
				XmlElement blockElement = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement("Block"));
				blockElement.SetAttribute("Type", EnumText.Name(block.Type));
				blockElement.SetAttribute("Channel", block.Channel);
				foreach (DictionaryEntry parameter in block.ExtraParameters)
				{
					XmlElement parameterElement = (XmlElement)blockElement.AppendChild(element.OwnerDocument.CreateElement("Parameter"));
					parameterElement.SetAttribute("Name", (string)parameter.Key);
					parameterElement.SetAttribute("Value", (string)parameter.Value);
				}
				foreach (EventEntry entry in block.EventDataEntries)
					entry.WriteXml((XmlElement)blockElement.AppendChild(element.OwnerDocument.CreateElement("Event")));
			}
		}

		/// <summary>Event data as WriteXml wrote it.</summary>
		public static EventData ReadXml(XmlElement element)
		{
			EventData data = new EventData();
			data.m_SiteName = element.GetAttribute("SiteName");
			foreach (XmlElement blockElement in element.SelectNodes("Block"))
			{
				EventDataBlock block = data.Block(EventDataBlock.Parse(blockElement.GetAttribute("Type")), blockElement.GetAttribute("Channel"));
				foreach (XmlElement parameterElement in blockElement.SelectNodes("Parameter"))
					block.ExtraParameters[parameterElement.GetAttribute("Name")] = parameterElement.GetAttribute("Value");
				foreach (XmlElement entryElement in blockElement.SelectNodes("Event"))
					block.AddEvent(EventEntry.FromXml(entryElement));
			}
			return data;
		}

		#endregion
	}
}
