using System;
using System.Globalization;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
	/// <summary>
	/// The event gate of a control output: the number of the digital input whose events allow
	/// the output (bits 0-6, 0 for none) and whether it allows it on high (bit 7).
	/// </summary>
	public class EventGateField : Field<byte>
	{
		public EventGateField(string name)
			: base(name)
		{
		}

		public int EventChannel
		{
			get { return Value & 0x7F; }
			set { Value = (byte)((Value & 0x80) | (value & 0x7F)); }
		}

		public bool TriggerState
		{
			get { return (Value & 0x80) != 0; }
			set { Value = (byte)(value ? Value | 0x80 : Value & 0x7F); }
		}
	}

	/// <summary>COSn: control output n: on/off, changeover or pulse train, its state now, its pulses and whether switching is reported (bit 1 SMS, bit 2 FTP).</summary>
	public class ControlOutputSetup : DeltaCommand
	{
		public ControlOutputSetup(int number)
			: base("COS" + number.ToString(CultureInfo.InvariantCulture), "#", "d")
		{
			Enabled = Add(new Field<bool?>("Enabled", false));
			OutputType = Add(new Field<bool?>("OutputType", true));
			CurrentState = Add(new Field<bool?>("CurrentState", false));
			PulseWidth = Add(new Field<ushort>("PulseWidth"));
			PulseInterval = Add(new Field<ushort>("PulseInterval"));
			PulseCount = Add(new Field<byte>("PulseCount"));
			ReportEnableMask = Add(new FieldMultiFlag("ReportEnableMask", "Report", "SMS", "FTP"));
		}

		public Field<bool?> Enabled { get; private set; }

		/// <summary>True for a changeover output, false for a pulse train.</summary>
		public Field<bool?> OutputType { get; private set; }
		public Field<bool?> CurrentState { get; private set; }
		public Field<ushort> PulseWidth { get; private set; }
		public Field<ushort> PulseInterval { get; private set; }
		public Field<byte> PulseCount { get; private set; }
		public FieldMultiFlag ReportEnableMask { get; private set; }
	}

	/// <summary>What both schedules of a control output hold: its number, on/off, the daily window and the event gate.</summary>
	public abstract class ControlOutputSchedule : DeltaCommand
	{
		protected ControlOutputSchedule(string code, int number)
			: base(code + number.ToString(CultureInfo.InvariantCulture), "#", "d")
		{
			Number = number;
			Enabled = Add(new Field<bool?>("Enabled", false));
			WindowStart = Add(new Field<DateTime>("WindowStart", DateTime.Today, "HH:mm"));
			WindowEnd = Add(new Field<DateTime>("WindowEnd", DateTime.Today, "HH:mm"));
			EventGate = Add(new EventGateField("EventGate"));
		}

		public int Number { get; private set; }
		public Field<bool?> Enabled { get; private set; }
		public Field<DateTime> WindowStart { get; private set; }
		public Field<DateTime> WindowEnd { get; private set; }
		public EventGateField EventGate { get; private set; }
	}

	/// <summary>CORn: switches control output n at a regular interval within its window.</summary>
	public class RegularControlOutput : ControlOutputSchedule
	{
		public RegularControlOutput(int number)
			: base("COR", number)
		{
			RepeatInterval = Add(new Field<TimeInterval>("RepeatInterval", TimeInterval.EveryHour));
		}

		public Field<TimeInterval> RepeatInterval { get; private set; }
	}

	/// <summary>
	/// COAn: switches control output n when a channel's reading crosses its thresholds: the
	/// channel (its index byte), the thresholds, dead band, debounce delay and how often it samples.
	/// </summary>
	public class AutomaticControlOutput : ControlOutputSchedule
	{
		public AutomaticControlOutput(int number)
			: base("COA", number)
		{
			TriggerChannelID = Add(new Field<int>("TriggerChannelID"));
			HighThreshold = Add(new Field<float>("HighThreshold"));
			LowThreshold = Add(new Field<float>("LowThreshold"));
			Deadband = Add(new Field<float>("Deadband"));
			DebounceDelay = Add(new Field<TimeInterval>("DebounceDelay", TimeInterval.NoInterval));
			SampleInterval = Add(new Field<TimeInterval>("SampleInterval", TimeInterval.EveryFifteenSeconds));
			ThresholdTriggerMask = Add(new FieldMultiFlag("ThresholdTriggerMask", "AboveHigh", "BelowLow"));
		}

		public Field<int> TriggerChannelID { get; private set; }
		public Field<float> HighThreshold { get; private set; }
		public Field<float> LowThreshold { get; private set; }
		public Field<float> Deadband { get; private set; }
		public Field<TimeInterval> DebounceDelay { get; private set; }
		public Field<TimeInterval> SampleInterval { get; private set; }
		public FieldMultiFlag ThresholdTriggerMask { get; private set; }
	}
}
