namespace DalleRex.CommonData
{
	/// <summary>
	/// How the readings of a logging function were formed (average, minimum, total...). Other
	/// spellings of a value are equal members of it.
	/// </summary>
	public enum ReadingsTypeEnum
	{
		None = 0,
		Average = 1,
		Minimum = 2,
		Maximum = 3,
		Total = 4,
		TotalCumulative = 5,
		Instantaneous = 6,
		RawData = 7,
		Ave = 8,
		AverageFlow = 9,
		Totalized = 10,
		TotalizedVolumeCalculated = 11,
		Difference = 12,
		Sum = 13,
		CALIBRATED = 14,
		EMBEDDED_HEADER = 15,
		rtNormal = 16,
		Computed = 17,
		Period = 18,
		DailyTrend = 19,
		HourlyTrend = 20,
		Timestamp = 21,
		Flow = 22,
		FlowTotal = 23,
		General = 24,
		Mark = 25,
		Variance = 26,
		MeterReading = 27,
		Reading = 28,
		Clock = 29,
		Depth_Level = 30,
		DigitalIn1 = 31,
		DigitalIn2 = 32,
		OnBoardDigOut = 33,
		PulseIn1 = 34,
		PulseIn2 = 35,
		Surcharging = 36,
		Velocity = 37,

		Min = Minimum,
		Max = Maximum,
		Cumulative = TotalCumulative,
		CumulativeFlow = TotalCumulative,
		Accumulative = TotalCumulative,
		Instant = Instantaneous,
		RAW = RawData,
		RawValues = RawData,
		rtStandard = rtNormal
	}

	/// <summary>A ReadingsTypeEnum value with its description.</summary>
	public class ReadingsType
	{
		private ReadingsTypeEnum m_Value;

		public ReadingsType(ReadingsTypeEnum value)
		{
			m_Value = value;
		}

		public ReadingsTypeEnum ReadingsTypeEnum { get { return m_Value; } }

		public override string ToString()
		{
			return EnumText.Describe(m_Value);
		}

		/// <summary>The name that Parse reads back when invariant, else the description.</summary>
		public string ToString(bool a_blnInvariant)
		{
			return a_blnInvariant ? EnumText.Name(m_Value) : ToString();
		}

		/// <summary>The value named or described by the text; None if none matches.</summary>
		public static ReadingsTypeEnum Parse(string text)
		{
			ReadingsTypeEnum value;
			EnumText.TryParse(text, out value);
			return value;
		}

		public static implicit operator ReadingsTypeEnum(ReadingsType type)
		{
			return type == null ? ReadingsTypeEnum.None : type.m_Value;
		}

		public static explicit operator int(ReadingsType type)
		{
			return (int)(ReadingsTypeEnum)type;
		}

		public static implicit operator ReadingsType(ReadingsTypeEnum value)
		{
			return new ReadingsType(value);
		}
	}
}
