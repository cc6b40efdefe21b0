using System;
using System.Collections.Generic;
using System.Globalization;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>
	/// The logger's intervals, shortest first (so they compare by length). The logger's own
	/// names, the interval table's names and the screen names are all kept: names of the same
	/// length are one value.
	/// </summary>
	public enum TimeInterval
	{
		None = 0, NoInterval = None, NotSet = None, Never = None, Interval_0 = None,
		FiveTimesASecond = 1,
		FourTimesASecond = 2,
		ThreeTimesASecond = 3,
		TwiceASecond = 4,
		OnceASecond = 5, OneSec = OnceASecond, Second1 = OnceASecond, Second = OnceASecond,
		TwoSecs = 6, Second2 = TwoSecs,
		ThreeSecs = 7, Second3 = ThreeSecs,
		FourSecs = 8, Second4 = FourSecs,
		FiveSecs = 9, Second5 = FiveSecs,
		EverySixSeconds = 10, Second6 = EverySixSeconds,
		SevenSecs = 11,
		EightSecs = 12,
		OncePerTenSeconds = 13, TenSecs = OncePerTenSeconds, Second10 = OncePerTenSeconds,
		ElevenSecs = 14,
		OncePerTwelveSeconds = 15, TwelveSecs = OncePerTwelveSeconds,
		FourteenSecs = 16,
		EveryFifteenSeconds = 17, FifteenSeconds = EveryFifteenSeconds, Second15 = EveryFifteenSeconds,
		OncePerTwentySecs = 18, Second20 = OncePerTwentySecs,
		OncePerThirtySecs = 19, Second30 = OncePerThirtySecs,
		EveryFortySecs = 20,
		EveryMinute = 21, Every1Minute = EveryMinute, Minute1 = EveryMinute,
		EveryTwoMinutes = 22, Minute2 = EveryTwoMinutes,
		EveryThreeMinutes = 23, Minute3 = EveryThreeMinutes,
		EveryFourMinutes = 24, Minute4 = EveryFourMinutes,
		EveryFiveMinutes = 25, Every5Minutes = EveryFiveMinutes, Minute5 = EveryFiveMinutes,
		Minute6 = 26,
		Minute7 = 27,
		Minute8 = 28,
		EveryTenMinutes = 29, Every10Minutes = EveryTenMinutes, Minute10 = EveryTenMinutes,
		EveryFifteenMinutes = 30, Every15Minutes = EveryFifteenMinutes, Minute15 = EveryFifteenMinutes, Minutes15 = EveryFifteenMinutes, Interval_15 = EveryFifteenMinutes,
		Minute20 = 31,
		EveryThirtyMinutes = 32, Every30Minutes = EveryThirtyMinutes, Minute30 = EveryThirtyMinutes,
		EveryHour = 33, Every1Hour = EveryHour, Hour1 = EveryHour, Hours1 = EveryHour,
		EveryTwoHours = 34, Every2Hours = EveryTwoHours, Hour2 = EveryTwoHours,
		Every3Hours = 35,
		EveryFourHours = 36,
		Every6Hours = 37,
		Every8Hours = 38,
		EveryTwelveHours = 39, Every12Hours = EveryTwelveHours,
		EveryDay = 40,
		/// <summary>All the time (a modem window that is always open).</summary>
		Always = 255
	}

	/// <summary>The length of the logger's intervals.</summary>
	public static class TimeIntervalClass
	{
		private static readonly Dictionary<TimeInterval, TimeSpan> s_Lengths = new Dictionary<TimeInterval, TimeSpan>
		{
			{ TimeInterval.None, TimeSpan.Zero },
			{ TimeInterval.FiveTimesASecond, TimeSpan.FromMilliseconds(200) },
			{ TimeInterval.FourTimesASecond, TimeSpan.FromMilliseconds(250) },
			{ TimeInterval.ThreeTimesASecond, TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 3) },
			{ TimeInterval.TwiceASecond, TimeSpan.FromMilliseconds(500) },
			{ TimeInterval.OnceASecond, TimeSpan.FromSeconds(1) },
			{ TimeInterval.TwoSecs, TimeSpan.FromSeconds(2) },
			{ TimeInterval.ThreeSecs, TimeSpan.FromSeconds(3) },
			{ TimeInterval.FourSecs, TimeSpan.FromSeconds(4) },
			{ TimeInterval.FiveSecs, TimeSpan.FromSeconds(5) },
			{ TimeInterval.EverySixSeconds, TimeSpan.FromSeconds(6) },
			{ TimeInterval.SevenSecs, TimeSpan.FromSeconds(7) },
			{ TimeInterval.EightSecs, TimeSpan.FromSeconds(8) },
			{ TimeInterval.OncePerTenSeconds, TimeSpan.FromSeconds(10) },
			{ TimeInterval.ElevenSecs, TimeSpan.FromSeconds(11) },
			{ TimeInterval.OncePerTwelveSeconds, TimeSpan.FromSeconds(12) },
			{ TimeInterval.FourteenSecs, TimeSpan.FromSeconds(14) },
			{ TimeInterval.EveryFifteenSeconds, TimeSpan.FromSeconds(15) },
			{ TimeInterval.OncePerTwentySecs, TimeSpan.FromSeconds(20) },
			{ TimeInterval.OncePerThirtySecs, TimeSpan.FromSeconds(30) },
			{ TimeInterval.EveryFortySecs, TimeSpan.FromSeconds(40) },
			{ TimeInterval.EveryMinute, TimeSpan.FromMinutes(1) },
			{ TimeInterval.EveryTwoMinutes, TimeSpan.FromMinutes(2) },
			{ TimeInterval.EveryThreeMinutes, TimeSpan.FromMinutes(3) },
			{ TimeInterval.EveryFourMinutes, TimeSpan.FromMinutes(4) },
			{ TimeInterval.EveryFiveMinutes, TimeSpan.FromMinutes(5) },
			{ TimeInterval.Minute6, TimeSpan.FromMinutes(6) },
			{ TimeInterval.Minute7, TimeSpan.FromMinutes(7) },
			{ TimeInterval.Minute8, TimeSpan.FromMinutes(8) },
			{ TimeInterval.EveryTenMinutes, TimeSpan.FromMinutes(10) },
			{ TimeInterval.EveryFifteenMinutes, TimeSpan.FromMinutes(15) },
			{ TimeInterval.Minute20, TimeSpan.FromMinutes(20) },
			{ TimeInterval.EveryThirtyMinutes, TimeSpan.FromMinutes(30) },
			{ TimeInterval.EveryHour, TimeSpan.FromHours(1) },
			{ TimeInterval.EveryTwoHours, TimeSpan.FromHours(2) },
			{ TimeInterval.Every3Hours, TimeSpan.FromHours(3) },
			{ TimeInterval.EveryFourHours, TimeSpan.FromHours(4) },
			{ TimeInterval.Every6Hours, TimeSpan.FromHours(6) },
			{ TimeInterval.Every8Hours, TimeSpan.FromHours(8) },
			{ TimeInterval.EveryTwelveHours, TimeSpan.FromHours(12) },
			{ TimeInterval.EveryDay, TimeSpan.FromDays(1) },
			{ TimeInterval.Always, TimeSpan.Zero }
		};

		/// <summary>The interval's length; zero for none and for always.</summary>
		public static TimeSpan ToTimeSpan(TimeInterval interval)
		{
			TimeSpan length;
			return s_Lengths.TryGetValue(interval, out length) ? length : TimeSpan.Zero;
		}

		/// <summary>The interval of that length; None when the logger has none.</summary>
		public static TimeInterval FromTimeSpan(TimeSpan length)
		{
			foreach (KeyValuePair<TimeInterval, TimeSpan> entry in s_Lengths)
				if (entry.Value == length && entry.Key != TimeInterval.Always)
					return entry.Key;
			return TimeInterval.None;
		}
	}

	/// <summary>
	/// How the PC reaches a logger: over its local (USB) cable, by a modem call (SMS) or through
	/// the FTP server. The screens' several names for each are one value.
	/// </summary>
	public enum CommunicationMethod
	{
		Local = 0, Usb = Local,
		ModemCall = 1, Modem = ModemCall, SMS = ModemCall, Telephone = ModemCall,
		FtpCall = 2, Ftp = FtpCall, FTP = FtpCall, Internet = FtpCall
	}

	/// <summary>The kind of a channel.</summary>
	public enum ChannelType
	{
		NA,
		Digital,
		Analogue
	}

	/// <summary>The pulse input of a digital channel (A or B); an analogue channel's one input is A.</summary>
	public enum SubChannel
	{
		NA = 0, SingleSubChannel = NA,
		A = 1, ChannelA = A,
		B = 2, ChannelB = B
	}

	/// <summary>How the pulse inputs of a digital channel are used.</summary>
	public enum DigitalChannelLayout
	{
		UnProgrammed,
		Generic,
		a,
		AB,
		Contact,
		ContactCyble,
		ContactMixed
	}

	/// <summary>The sensor on a digital channel's inputs.</summary>
	public enum DigitalSensorType
	{
		Unknown = 0,
		Event = 1,
		HallPositive = 2,
		Reed = 3,
		MagflowPositive45Hz = 4,
		MagflowRemainsPositive = 5,
		LogarithmicDual = 6
	}

	/// <summary>Which inputs of a digital channel log events (input A or B, event EvA or EvB).</summary>
	[Flags]
	public enum DigitalEventType
	{
		None = 0,
		A_Event_EvA = 1,
		A_Event_EvB = 2,
		B_Event_EvA = 4,
		B_Event_EvB = 8
	}

	/// <summary>Whether a digital channel logs the average rate over the interval or the rate at its end.</summary>
	public enum RateLoggingEnum
	{
		Average,
		Instantaneous
	}

	/// <summary>The sensor types of an analogue channel.</summary>
	public enum AnalogueSensorTypes
	{
		Internal_Battery = 0,
		Current4to20mADC = 1,
		BoostedCurrent4to20mA = 2,
		Voltage0To2_5000mVdc = 3,
		Voltage0to5_5000mVdc = 4,
		Voltage0to10_15000mVdc = 5,
		FiveVoltage_2ma = 6,
		FiveVoltage_5ma = 7,
		FiveVoltage_10ma = 8
	}

	/// <summary>What an analogue channel's input can measure.</summary>
	public enum AnalogueChannelCapability
	{
		None,
		BoostedCurrent,
		InternalBattery,
		MilliVolts,
		Voltage
	}

	/// <summary>What an extended event channel counts.</summary>
	public enum ExtendedEventSensorType
	{
		Unknown,
		Flow,
		PumpRunTimeWithCalibration,
		PumpRunTimeWithCalibration_CombinedPulse
	}

	/// <summary>The state of the logger's GSM network or signal test.</summary>
	public enum SignalStatus
	{
		Idle = 0,
		Busy = 1,
		Good = 2,
		AccessDenied = 3,
		Unrecognised = 4
	}

	/// <summary>Whether the link to a logger is in use.</summary>
	public enum CommsStatus
	{
		Idle,
		Active
	}

	/// <summary>
	/// A logger channel: digital channels have inputs A and B, analogue ones input A alone. Written D1a,
	/// D1b, A1 (a shadow channel, the fast-logging partner of a channel, has a trailing "s").
	/// </summary>
	public class ChannelIndex : IEquatable<ChannelIndex>
	{
		public ChannelIndex(int channelNumber, ChannelType channelType, SubChannel subChannel)
			: this(channelNumber, channelType, subChannel, false)
		{
		}

		public ChannelIndex(int channelNumber, ChannelType channelType, SubChannel subChannel, bool isShadow)
		{
			ChannelNumber = channelNumber;
			ChannelType = channelType;
			SubChannel = channelType == ChannelType.Analogue ? SubChannel.A : subChannel;
			IsShadow = isShadow;
		}

		public int ChannelNumber { get; private set; }
		public ChannelType ChannelType { get; private set; }
		public SubChannel SubChannel { get; private set; }
		public bool IsShadow { get; private set; }

		/// <summary>Reads "D1a", "D2b", "A1" (also "1a", "1b" for digital and "1" for analogue, and a trailing "s" for a shadow channel).</summary>
		public static ChannelIndex FromString(string text)
		{
			text = (text ?? string.Empty).Trim();
			bool shadow = false;
			if (text.EndsWith("s", StringComparison.Ordinal))
			{
				shadow = true;
				text = text.Substring(0, text.Length - 1);
			}
			ChannelType type = ChannelType.NA;
			if (text.StartsWith("D", StringComparison.OrdinalIgnoreCase))
				type = ChannelType.Digital;
			else if (text.StartsWith("A", StringComparison.OrdinalIgnoreCase))
				type = ChannelType.Analogue;
			if (type != ChannelType.NA)
				text = text.Substring(1);
			SubChannel sub = SubChannel.NA;
			if (text.EndsWith("a", StringComparison.OrdinalIgnoreCase))
				sub = SubChannel.A;
			else if (text.EndsWith("b", StringComparison.OrdinalIgnoreCase))
				sub = SubChannel.B;
			if (sub != SubChannel.NA)
			{
				text = text.Substring(0, text.Length - 1);
				if (type == ChannelType.NA)
					type = ChannelType.Digital;
			}
			else if (type == ChannelType.NA)
				type = ChannelType.Analogue;
			return new ChannelIndex(int.Parse(text, CultureInfo.InvariantCulture), type, sub, shadow);
		}

		/// <summary>
		/// The channel of the byte the logger uses in its files and SMS: bit 7 analogue, bit 6
		/// input B, bit 5 input A, bit 4 shadow, bits 0-3 the channel number.
		/// </summary>
		public static ChannelIndex FromByte(byte value)
		{
			ChannelType type = (value & 0x80) != 0 ? ChannelType.Analogue : ChannelType.Digital;
			SubChannel sub = (value & 0x40) != 0 ? SubChannel.B : (value & 0x20) != 0 ? SubChannel.A : SubChannel.NA;
			return new ChannelIndex(value & 0x0F, type, sub, (value & 0x10) != 0);
		}

		/// <summary>The byte FromByte reads.</summary>
		public byte ToByte()
		{
			int value = ChannelNumber & 0x0F;
			if (ChannelType == ChannelType.Analogue)
				value |= 0x80;
			else if (SubChannel == SubChannel.A)
				value |= 0x20;
			else if (SubChannel == SubChannel.B)
				value |= 0x40;
			if (IsShadow)
				value |= 0x10;
			return (byte)value;
		}

		public bool Equals(ChannelIndex other)
		{
			return !ReferenceEquals(other, null) && ChannelNumber == other.ChannelNumber && ChannelType == other.ChannelType && SubChannel == other.SubChannel && IsShadow == other.IsShadow;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ChannelIndex);
		}

		public override int GetHashCode()
		{
			return ToByte();
		}

		public static bool operator ==(ChannelIndex a, ChannelIndex b)
		{
			return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
		}

		public static bool operator !=(ChannelIndex a, ChannelIndex b)
		{
			return !(a == b);
		}

		public override string ToString()
		{
			string text = (ChannelType == ChannelType.Analogue ? "A" : ChannelType == ChannelType.Digital ? "D" : string.Empty) + ChannelNumber.ToString(CultureInfo.InvariantCulture);
			if (ChannelType != ChannelType.Analogue && SubChannel == SubChannel.A)
				text += "a";
			else if (SubChannel == SubChannel.B)
				text += "b";
			return IsShadow ? text + "s" : text;
		}
	}

	/// <summary>A list of on/off/don't-care flags: equal when every flag both lists care about is the same.</summary>
	public class NullableBoolList : List<bool?>
	{
		public override bool Equals(object obj)
		{
			NullableBoolList other = obj as NullableBoolList;
			if (other == null || other.Count != Count)
				return false;
			for (int i = 0; i < Count; i++)
				if (this[i] != null && other[i] != null && this[i] != other[i])
					return false;
			return true;
		}

		public override int GetHashCode()
		{
			return Count;
		}
	}

	/// <summary>Comparisons of values.</summary>
	public static class ComparableExtensions
	{
		/// <summary>The smaller of the value and the limit, e.g. hours.Min(uint.MaxValue).</summary>
		public static T Min<T>(this T value, T limit) where T : IComparable<T>
		{
			return value.CompareTo(limit) <= 0 ? value : limit;
		}
	}
}
