using System;
using System.Globalization;
using System.Xml;

namespace DalleRex.CommonData
{
	/// <summary>The kind of an event entry.</summary>
	public enum EventType
	{
		None = 0,
		DataLogging = 1,
		Threshold = 2,
		ChangeOfState = 3,
		System = 4,
		Functional = 5,
		NA = 6,
		Log = 7,
		EventState = 8,
		InformationEvent = 9,
		WarningEvent = 10
	}

	public enum SystemEventState
	{
		Alarm = 0,
		AlarmRelease = 1,
		MiscEventOccurred = 2,
		SignalStrength = 3,
		ChangeOfDigitalContaminant = 4,
		ChangeOfState = 5,
		EventClearedMF = 6,
		EventOccuredMF = 7,
		EventOccuredRV = 8,
		EventOccuredT5 = 9,
		EventOccuredTMV = 10,
		EventOccuredTP = 11,
		RemoteOutputOff = 12,
		RemoteOutputOn = 13
	}

	public enum ThresholdEventState
	{
		High = 0,
		Low = 1,
		HighTo = 2,
		Informational = 3,
		FlowAboveMaximum = 4,
		FlowAboveMaximumCleared = 5,
		FlowBelowMinimum = 6
	}

	public enum ChangeOfStateEventState
	{
		None = 0,
		InitialState = 1,
		kEvent = 2
	}

	public enum DataLoggingEventState
	{
		None = 0,
		Started = 1,
		Stopped = 2
	}

	/// <summary>
	/// One event of a site's event data. The subclasses add what their kind of event carries;
	/// each writes itself to XML so the database can keep it.
	/// </summary>
	public class EventEntry
	{
		private DateTime m_EventTime;
		private EventType m_EventType;

		public EventEntry()
		{
		}

		protected EventEntry(DateTime eventTime, EventType eventType)
		{
			m_EventTime = eventTime;
			m_EventType = eventType;
		}

		public DateTime EventTime { get { return m_EventTime; } set { m_EventTime = value; } }
		public EventType EventType { get { return m_EventType; } set { m_EventType = value; } }

		public virtual string Description { get { return EnumText.Describe(m_EventType); } }

		/// <summary>Writes the entry's class, time and type, then what the subclass adds.</summary>
		public virtual void WriteXml(XmlElement element)
		{
			element.SetAttribute("Class", GetType().Name);
			element.SetAttribute("Time", XmlConvert.ToString(m_EventTime, XmlDateTimeSerializationMode.RoundtripKind));
			element.SetAttribute("EventType", m_EventType.ToString());
		}

		public virtual void ReadXml(XmlElement element)
		{
			m_EventTime = XmlConvert.ToDateTime(element.GetAttribute("Time"), XmlDateTimeSerializationMode.RoundtripKind);
			m_EventType = (EventType)Enum.Parse(typeof(EventType), element.GetAttribute("EventType"));
		}

		/// <summary>An entry as WriteXml wrote it, of the class named there.</summary>
		public static EventEntry FromXml(XmlElement element)
		{
			Type type = typeof(EventEntry).Assembly.GetType(typeof(EventEntry).Namespace + "." + element.GetAttribute("Class")) ?? typeof(EventEntry);
			EventEntry entry = (EventEntry)Activator.CreateInstance(type);
			entry.ReadXml(element);
			return entry;
		}

		protected static T ParseEnum<T>(XmlElement element, string name)
		{
			return (T)Enum.Parse(typeof(T), element.GetAttribute(name));
		}
	}

	public class SystemEventEntry : EventEntry
	{
		private SystemEventState m_EventState;
		private int m_OutputIndex = -1;
		private string m_AlarmMsg = "";

		public SystemEventEntry() : base(DateTime.MinValue, EventType.System)
		{
		}

		public SystemEventEntry(DateTime eventTime, SystemEventState state) : base(eventTime, EventType.System)
		{
			m_EventState = state;
		}

		public SystemEventEntry(DateTime eventTime, SystemEventState state, string alarmMsg) : this(eventTime, state)
		{
			m_AlarmMsg = alarmMsg ?? "";
		}

		public SystemEventState EventState { get { return m_EventState; } set { m_EventState = value; } }
		public int OutputIndex { get { return m_OutputIndex; } set { m_OutputIndex = value; } }
		public string AlarmMsg { get { return m_AlarmMsg; } set { m_AlarmMsg = value ?? ""; } }

		public override string Description
		{
			get { return m_AlarmMsg.Length > 0 ? m_AlarmMsg : EnumText.Describe(m_EventState); }
		}

		public override void WriteXml(XmlElement element)
		{
			base.WriteXml(element);
			element.SetAttribute("State", m_EventState.ToString());
			element.SetAttribute("OutputIndex", m_OutputIndex.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("AlarmMsg", m_AlarmMsg);
		}

		public override void ReadXml(XmlElement element)
		{
			base.ReadXml(element);
			m_EventState = ParseEnum<SystemEventState>(element, "State");
			m_OutputIndex = int.Parse(element.GetAttribute("OutputIndex"), CultureInfo.InvariantCulture);
			m_AlarmMsg = element.GetAttribute("AlarmMsg");
		}
	}

	public class ThresholdEventEntry : EventEntry
	{
		private ThresholdEventState m_EventState;
		private string m_Channel = "";
		private double m_Value;
		private double m_ThresholdValue;
		private bool m_Alarmed;

		public ThresholdEventEntry() : base(DateTime.MinValue, EventType.Threshold)
		{
		}

		public ThresholdEventEntry(DateTime eventTime, ThresholdEventState state, string channel, double value, double thresholdValue, bool alarmed) : base(eventTime, EventType.Threshold)
		{
			m_EventState = state;
			m_Channel = channel ?? "";
			m_Value = value;
			m_ThresholdValue = thresholdValue;
			m_Alarmed = alarmed;
		}

		public ThresholdEventState EventState { get { return m_EventState; } set { m_EventState = value; } }
		public string Channel { get { return m_Channel; } set { m_Channel = value ?? ""; } }
		public double Value { get { return m_Value; } set { m_Value = value; } }
		public double ThresholdValue { get { return m_ThresholdValue; } set { m_ThresholdValue = value; } }
		public bool Alarmed { get { return m_Alarmed; } set { m_Alarmed = value; } }

		public override string Description
		{
			get { return string.Format("{0} {1}", m_Channel, EnumText.Describe(m_EventState)).Trim(); }
		}

		public override void WriteXml(XmlElement element)
		{
			base.WriteXml(element);
			element.SetAttribute("State", m_EventState.ToString());
			element.SetAttribute("Channel", m_Channel);
			element.SetAttribute("Value", m_Value.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("Threshold", m_ThresholdValue.ToString("R", CultureInfo.InvariantCulture));
			element.SetAttribute("Alarmed", m_Alarmed.ToString());
		}

		public override void ReadXml(XmlElement element)
		{
			base.ReadXml(element);
			m_EventState = ParseEnum<ThresholdEventState>(element, "State");
			m_Channel = element.GetAttribute("Channel");
			m_Value = double.Parse(element.GetAttribute("Value"), CultureInfo.InvariantCulture);
			m_ThresholdValue = double.Parse(element.GetAttribute("Threshold"), CultureInfo.InvariantCulture);
			m_Alarmed = bool.Parse(element.GetAttribute("Alarmed"));
		}
	}

	/// <summary>A change of a digital input; Active tells whether the input is on after it.</summary>
	public class ChangeOfStateEventEntry : EventEntry
	{
		private ChangeOfStateEventState m_EventState;
		private string m_Channel = "";
		private bool m_Active;
		private EventDataBlockTypes m_DataBlockType = EventDataBlockTypes.ChangeOfState;

		public ChangeOfStateEventEntry() : base(DateTime.MinValue, EventType.ChangeOfState)
		{
		}

		public ChangeOfStateEventEntry(DateTime eventTime, ChangeOfStateEventState state, string channel, bool active) : base(eventTime, EventType.ChangeOfState)
		{
			m_EventState = state;
			m_Channel = channel ?? "";
			m_Active = active;
		}

		public ChangeOfStateEventState EventState { get { return m_EventState; } set { m_EventState = value; } }
		public string Channel { get { return m_Channel; } set { m_Channel = value ?? ""; } }
		public string ChannelDescription { get { return m_Channel; } }
		public bool Active { get { return m_Active; } set { m_Active = value; } }
		public EventDataBlockTypes DataBlockType { get { return m_DataBlockType; } set { m_DataBlockType = value; } }

		public override string Description
		{
			get { return string.Format("{0} {1}", m_Channel, EnumText.Describe(m_EventState)).Trim(); }
		}

		public override void WriteXml(XmlElement element)
		{
			base.WriteXml(element);
			element.SetAttribute("State", m_EventState.ToString());
			element.SetAttribute("Channel", m_Channel);
			element.SetAttribute("Active", m_Active.ToString());
			element.SetAttribute("DataBlockType", EnumText.Name(m_DataBlockType));
		}

		public override void ReadXml(XmlElement element)
		{
			base.ReadXml(element);
			m_EventState = ParseEnum<ChangeOfStateEventState>(element, "State");
			m_Channel = element.GetAttribute("Channel");
			m_Active = bool.Parse(element.GetAttribute("Active"));
			m_DataBlockType = ParseEnum<EventDataBlockTypes>(element, "DataBlockType");
		}
	}

	public class DataLoggingEventEntry : EventEntry
	{
		private DataLoggingEventState m_EventState;

		public DataLoggingEventEntry() : base(DateTime.MinValue, EventType.DataLogging)
		{
		}

		public DataLoggingEventState EventState { get { return m_EventState; } set { m_EventState = value; } }

		public override string Description { get { return EnumText.Describe(m_EventState); } }

		public override void WriteXml(XmlElement element)
		{
			base.WriteXml(element);
			element.SetAttribute("State", m_EventState.ToString());
		}

		public override void ReadXml(XmlElement element)
		{
			base.ReadXml(element);
			m_EventState = ParseEnum<DataLoggingEventState>(element, "State");
		}
	}
}
