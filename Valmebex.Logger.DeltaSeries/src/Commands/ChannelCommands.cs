using System;
using System.Globalization;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
	/// <summary>
	/// What every logging channel's configuration command holds: on/off, what it logs (data type
	/// and units), how often it samples, logs and sends its data by SMS.
	/// </summary>
	public abstract class ChannelConfiguration : DeltaCommand
	{
		protected ChannelConfiguration(string commandPrefix, string transmitPrefix, string receivePrefix)
			: base(commandPrefix, transmitPrefix, receivePrefix)
		{
			Enabled = Add(new Field<bool?>("Enabled", false));
			ChannelDescriptionEnum = Add(new FieldEnum<LoggingFunctionEnum>("ChannelDescriptionEnum", LoggingFunctionEnum.None));
			UnitsEnum = Add(new FieldEnum<DataUnitsEnum>("UnitsEnum", DataUnitsEnum.None));
			LogInterval = Add(new Field<TimeInterval>("LogInterval", TimeInterval.EveryFifteenMinutes));
			SampleInterval = Add(new Field<TimeInterval>("SampleInterval", TimeInterval.EveryFifteenSeconds));
			MinMaxSampleInterval = Add(new Field<TimeInterval>("MinMaxSampleInterval", TimeInterval.EveryFifteenSeconds));
			SMSDataInterval = Add(new Field<TimeInterval>("SMSDataInterval", TimeInterval.NoInterval));
			MessagingEnabled = Add(new Field<bool?>("MessagingEnabled", false));
		}

		public Field<bool?> Enabled { get; private set; }
		public FieldEnum<LoggingFunctionEnum> ChannelDescriptionEnum { get; private set; }
		public FieldEnum<DataUnitsEnum> UnitsEnum { get; private set; }
		public Field<TimeInterval> LogInterval { get; private set; }
		public Field<TimeInterval> SampleInterval { get; private set; }
		public Field<TimeInterval> MinMaxSampleInterval { get; private set; }
		public Field<TimeInterval> SMSDataInterval { get; private set; }
		public Field<bool?> MessagingEnabled { get; private set; }
	}

	/// <summary>
	/// The sensor byte of a digital channel: the sensor type in the low nibble, the inputs that
	/// log events (DigitalEventType) in the high nibble.
	/// </summary>
	public class DigitalSensorTypeField : Field<object>
	{
		public DigitalSensorTypeField(string name)
			: base(name, (byte)0)
		{
		}

		private byte Byte
		{
			get { return Value == null ? (byte)0 : Convert.ToByte(Value, CultureInfo.InvariantCulture); }
			set { Value = value; }
		}

		public DigitalSensorType DigitalSensorType
		{
			get { return (DigitalSensorType)(Byte & 0x0F); }
			set { Byte = (byte)((Byte & 0xF0) | ((int)value & 0x0F)); }
		}

		public DigitalEventType DigitalEvents
		{
			get { return (DigitalEventType)(Byte >> 4); }
			set { Byte = (byte)((Byte & 0x0F) | (((int)value & 0x0F) << 4)); }
		}

		/// <summary>How input A logs events: Log (event A), EventState (event B) or None.</summary>
		public EventType DigitalEventsA
		{
			get { return ToEventType(DigitalEvents, DigitalEventType.A_Event_EvA, DigitalEventType.A_Event_EvB); }
			set { DigitalEvents = FromEventType(DigitalEvents, value, DigitalEventType.A_Event_EvA, DigitalEventType.A_Event_EvB); }
		}

		/// <summary>How input B logs events: Log (event A), EventState (event B) or None.</summary>
		public EventType DigitalEventsB
		{
			get { return ToEventType(DigitalEvents, DigitalEventType.B_Event_EvA, DigitalEventType.B_Event_EvB); }
			set { DigitalEvents = FromEventType(DigitalEvents, value, DigitalEventType.B_Event_EvA, DigitalEventType.B_Event_EvB); }
		}

		private static EventType ToEventType(DigitalEventType events, DigitalEventType log, DigitalEventType state)
		{
			if ((events & log) == log)
				return EventType.Log;
			return (events & state) == state ? EventType.EventState : EventType.None;
		}

		private static DigitalEventType FromEventType(DigitalEventType events, EventType type, DigitalEventType log, DigitalEventType state)
		{
			events &= ~(log | state);
			if (type == EventType.Log)
				events |= log;
			else if (type == EventType.EventState)
				events |= state;
			return events;
		}

		protected override string Format(object value)
		{
			return Convert.ToByte(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		protected override object ParseText(string text)
		{
			return byte.Parse(text, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>How a digital channel logs its rate: average or instantaneous, and whether it may log volume instead.</summary>
	public class RateLoggingField : Field<byte>
	{
		public RateLoggingField(string name)
			: base(name)
		{
		}

		public RateLoggingEnum RateOfLogging
		{
			get { return (RateLoggingEnum)(Value & 0x01); }
			set { Value = (byte)((Value & 0xFE) | (int)value); }
		}

		public bool AllowVolumeLogging
		{
			get { return (Value & 0x02) != 0; }
			set { Value = (byte)(value ? Value | 0x02 : Value & 0xFD); }
		}
	}

	/// <summary>A totaliser unit kept by its code.</summary>
	public class TotaliserUnitField : Field<TotaliserUnit>
	{
		public TotaliserUnitField(string name)
			: base(name, TotaliserUnits.GetUnits()[0])
		{
		}

		protected override string Format(TotaliserUnit value)
		{
			return value.Code.ToString(CultureInfo.InvariantCulture);
		}

		protected override TotaliserUnit ParseText(string text)
		{
			return TotaliserUnits.FromCode(byte.Parse(text, CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// DCn: a digital (pulse) channel: the sensor on its inputs, its calibration (FCAL: units
	/// per pulse of input A and B) and how it logs.
	/// </summary>
	public class DigitalChannelConfiguration : ChannelConfiguration
	{
		public DigitalChannelConfiguration(int channelNumber) : this(channelNumber, "#", "d") { }

		public DigitalChannelConfiguration(int channelNumber, string transmitPrefix, string receivePrefix)
			: base("DC" + channelNumber.ToString(CultureInfo.InvariantCulture), transmitPrefix, receivePrefix)
		{
			SensorType = Add(new DigitalSensorTypeField("SensorType"));
			SensorIndex = Add(new Field<byte>("SensorIndex"));
			FCALA = Add(new Field<float>("FCALA", 1));
			FCALB = Add(new Field<float>("FCALB", 1));
			ContinuousPower = Add(new FieldFlag("ContinuousPower"));
			VoltageDoubler = Add(new FieldFlag("VoltageDoubler"));
			CombinePulseCounts = Add(new FieldFlag("CombinePulseCounts"));
			RateLoggingEnum = Add(new RateLoggingField("RateLoggingEnum"));
			EventLogMinimumPeriod = Add(new Field<TimeInterval>("EventLogMinimumPeriod", TimeInterval.NoInterval));
		}

		/// <summary>The enabled flag with its untyped change event, for listeners of any field.</summary>
		public new FieldBase Enabled
		{
			get { return base.Enabled; }
		}

		public DigitalSensorTypeField SensorType { get; private set; }
		public Field<byte> SensorIndex { get; private set; }
		public Field<float> FCALA { get; private set; }
		public Field<float> FCALB { get; private set; }
		public FieldFlag ContinuousPower { get; private set; }
		public FieldFlag VoltageDoubler { get; private set; }
		public FieldFlag CombinePulseCounts { get; private set; }
		public RateLoggingField RateLoggingEnum { get; private set; }
		public Field<TimeInterval> EventLogMinimumPeriod { get; private set; }
	}

	/// <summary>
	/// ACn: an analogue channel: its sensor, the electrical range (E0..E1) that maps to the
	/// physical range (P0..P1), sensor power and the user's zero offset.
	/// </summary>
	public class AnalogueChannelConfiguration : ChannelConfiguration
	{
		public AnalogueChannelConfiguration(int channelNumber) : this(channelNumber, "#", "d") { }

		public AnalogueChannelConfiguration(int channelNumber, string transmitPrefix, string receivePrefix)
			: base("AC" + channelNumber.ToString(CultureInfo.InvariantCulture), transmitPrefix, receivePrefix)
		{
			SensorType = Add(new Field<AnalogueSensorTypes>("SensorType", AnalogueSensorTypes.Current4to20mADC));
			SensorIndex = Add(new Field<byte>("SensorIndex"));
			ParameterE0 = Add(new Field<float>("ParameterE0"));
			ParameterE1 = Add(new Field<float>("ParameterE1"));
			ParameterP0 = Add(new Field<float>("ParameterP0"));
			ParameterP1 = Add(new Field<float>("ParameterP1"));
			SupplyPower = Add(new Field<bool?>("SupplyPower", false));
			UserOffset = Add(new Field<float>("UserOffset"));
		}

		public Field<AnalogueSensorTypes> SensorType { get; private set; }
		public Field<byte> SensorIndex { get; private set; }
		public Field<float> ParameterE0 { get; private set; }
		public Field<float> ParameterE1 { get; private set; }
		public Field<float> ParameterP0 { get; private set; }
		public Field<float> ParameterP1 { get; private set; }
		public Field<bool?> SupplyPower { get; private set; }
		public Field<float> UserOffset { get; private set; }
	}

	/// <summary>
	/// TOTn: the meter readings (totalisers) of a digital channel's inputs: whole and fractional
	/// part, the units and the amount per pulse (TCAL).
	/// </summary>
	public class Totaliser : DeltaCommand
	{
		public Totaliser(int channelNumber) : this(channelNumber, "#", "d") { }

		public Totaliser(int channelNumber, string transmitPrefix, string receivePrefix)
			: base("TOT" + channelNumber.ToString(CultureInfo.InvariantCulture), transmitPrefix, receivePrefix)
		{
			Number = channelNumber;
			CurrentValueA = Add(new Field<long>("CurrentValueA"));
			FractionalA = Add(new Field<float>("FractionalA"));
			VolumeUnitsA = Add(new TotaliserUnitField("VolumeUnitsA"));
			TCALA = Add(new Field<float>("TCALA", 1));
			CurrentValueB = Add(new Field<long>("CurrentValueB"));
			FractionalB = Add(new Field<float>("FractionalB"));
			VolumeUnitsB = Add(new TotaliserUnitField("VolumeUnitsB"));
			TCALB = Add(new Field<float>("TCALB", 1));
		}

		/// <summary>The number of the channel (its code's number: plus 10 for a shadow channel).</summary>
		public int Number { get; private set; }

		public Field<long> CurrentValueA { get; private set; }
		public Field<float> FractionalA { get; private set; }
		public TotaliserUnitField VolumeUnitsA { get; private set; }
		public Field<float> TCALA { get; private set; }
		public Field<long> CurrentValueB { get; private set; }
		public Field<float> FractionalB { get; private set; }
		public TotaliserUnitField VolumeUnitsB { get; private set; }
		public Field<float> TCALB { get; private set; }
	}

	/// <summary>
	/// ALF: a channel's alarm: on/off, when the high and low alarm are raised and cleared (and sent
	/// by SMS or FTP), the levels (NaN when off) and how often the alarm samples.
	/// </summary>
	public class AlarmFunction : DeltaCommand
	{
		private static readonly string[] Mask = { "Alarm", "SMS", "FTP" };

		public AlarmFunction(ChannelIndex channel) : this(channel, "#", "d") { }

		public AlarmFunction(ChannelIndex channel, string transmitPrefix, string receivePrefix)
			: base("ALF" + channel, transmitPrefix, receivePrefix)
		{
			Enabled = Add(new Field<bool?>("Enabled", false));
			HighAlarmEnableMask = Add(new FieldMultiFlag("HighAlarmEnableMask", Mask));
			HighAlarmClearMask = Add(new FieldMultiFlag("HighAlarmClearMask", Mask));
			LowAlarmEnableMask = Add(new FieldMultiFlag("LowAlarmEnableMask", Mask));
			LowAlarmClearMask = Add(new FieldMultiFlag("LowAlarmClearMask", Mask));
			HighLevel = Add(new FieldNullableFloat21("HighLevel"));
			LowLevel = Add(new FieldNullableFloat21("LowLevel"));
			SampleInterval = Add(new Field<TimeInterval>("SampleInterval", TimeInterval.EveryFifteenSeconds));
		}

		public Field<bool?> Enabled { get; private set; }
		public FieldMultiFlag HighAlarmEnableMask { get; private set; }
		public FieldMultiFlag HighAlarmClearMask { get; private set; }
		public FieldMultiFlag LowAlarmEnableMask { get; private set; }
		public FieldMultiFlag LowAlarmClearMask { get; private set; }
		public FieldNullableFloat21 HighLevel { get; private set; }
		public FieldNullableFloat21 LowLevel { get; private set; }
		public Field<TimeInterval> SampleInterval { get; private set; }
	}

	/// <summary>ALD: the texts a channel's alarm SMS carries: the channel's description and its high and low state.</summary>
	public class AlarmDescriptions : DeltaCommand
	{
		private Field<string> m_Channel, m_High, m_Low;

		public AlarmDescriptions(ChannelIndex channel) : this(channel, "#", "d") { }

		public AlarmDescriptions(ChannelIndex channel, string transmitPrefix, string receivePrefix)
			: base("ALD" + channel, transmitPrefix, receivePrefix)
		{
			m_Channel = Add(new Field<string>("ChannelDescription", string.Empty));
			m_High = Add(new Field<string>("HighStateDescription", string.Empty));
			m_Low = Add(new Field<string>("LowStateDescription", string.Empty));
		}

		public string ChannelDescription
		{
			get { return m_Channel.Value; }
			set { m_Channel.Value = value; }
		}

		public string HighStateDescription
		{
			get { return m_High.Value; }
			set { m_High.Value = value; }
		}

		public string LowStateDescription
		{
			get { return m_Low.Value; }
			set { m_Low.Value = value; }
		}
	}

	/// <summary>EVC: how one input of a digital channel logs events: what kind, active high or low, and the value per event.</summary>
	public class EventConfiguration : DeltaCommand
	{
		public EventConfiguration(ChannelIndex channel) : this(channel, "#", "d") { }

		public EventConfiguration(ChannelIndex channel, string transmitPrefix, string receivePrefix)
			: base("EVC" + channel, transmitPrefix, receivePrefix)
		{
			EventType = Add(new Field<EventDataBlockTypes>("EventType", EventDataBlockTypes.None));
			IsActiveOnHigh = Add(new Field<bool?>("IsActiveOnHigh", true));
			EventValue = Add(new Field<float>("EventValue"));
		}

		public Field<EventDataBlockTypes> EventType { get; private set; }
		public Field<bool?> IsActiveOnHigh { get; private set; }
		public Field<float> EventValue { get; private set; }
	}

	/// <summary>
	/// EXC: extended event logging of one input of a digital channel: it counts events (pump
	/// runs, flow pulses) and logs them as data at its own interval.
	/// </summary>
	public class ConfigureEventChannel : DeltaCommand
	{
		public ConfigureEventChannel(ChannelIndex channel) : this(channel, "#", "d") { }

		public ConfigureEventChannel(ChannelIndex channel, string transmitPrefix, string receivePrefix)
			: base("EXC" + channel, transmitPrefix, receivePrefix)
		{
			Enabled = Add(new Field<bool?>("Enabled", false));
			SensorType = Add(new Field<ExtendedEventSensorType>("SensorType", ExtendedEventSensorType.Unknown));
			SensorIndex = Add(new Field<byte>("SensorIndex"));
			DataType = Add(new FieldEnum<LoggingFunctionEnum>("DataType", LoggingFunctionEnum.None));
			LoggingUnits = Add(new FieldEnum<DataUnitsEnum>("LoggingUnits", DataUnitsEnum.None));
			PerEventUnits = Add(new FieldEnum<DataUnitsEnum>("PerEventUnits", DataUnitsEnum.None));
			CalibrationFactor = Add(new Field<float>("CalibrationFactor", 1));
			RateLoggingEnumerator = Add(new RateLoggingField("RateLoggingEnumerator"));
			LoggingInterval = Add(new Field<TimeInterval>("LoggingInterval", TimeInterval.NoInterval));
			MinMaxSampleInterval = Add(new Field<TimeInterval>("MinMaxSampleInterval", TimeInterval.NoInterval));
			SMSDataInterval = Add(new Field<TimeInterval>("SMSDataInterval", TimeInterval.NoInterval));
			SMSMessageType = Add(new Field<MessageTypeCode>("SMSMessageType", MessageTypeCode.None));
			MessagingEnabledFlag = Add(new Field<bool?>("MessagingEnabledFlag", false));
		}

		public Field<bool?> Enabled { get; private set; }
		public Field<ExtendedEventSensorType> SensorType { get; private set; }
		public Field<byte> SensorIndex { get; private set; }
		public FieldEnum<LoggingFunctionEnum> DataType { get; private set; }
		public FieldEnum<DataUnitsEnum> LoggingUnits { get; private set; }
		public FieldEnum<DataUnitsEnum> PerEventUnits { get; private set; }
		public Field<float> CalibrationFactor { get; private set; }
		public RateLoggingField RateLoggingEnumerator { get; private set; }
		public Field<TimeInterval> LoggingInterval { get; private set; }
		public Field<TimeInterval> MinMaxSampleInterval { get; private set; }
		public Field<TimeInterval> SMSDataInterval { get; private set; }
		public Field<MessageTypeCode> SMSMessageType { get; private set; }
		public Field<bool?> MessagingEnabledFlag { get; private set; }
	}
}
