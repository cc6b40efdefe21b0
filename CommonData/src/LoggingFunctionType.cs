namespace DalleRex.CommonData
{
	/// <summary>
	/// What a logging function measures. The parts spell some values several ways; those are
	/// equal members of the value they stand for, the first declared name being the one shown.
	/// </summary>
	public enum LoggingFunctionEnum
	{
		None = 0,
		Flow = 1,
		Pressure = 2,
		Level = 3,
		Depth = 4,
		Rainfall = 5,
		TEMPERATURE = 6,
		ANALOGUE = 7,
		DigitalInput = 8,
		FlowRate = 9,
		HighResFlow = 10,
		Power = 11,
		EnergyReverseFlow = 12,
		PumpRunTime = 13,
		Volts_Pos = 14,
		Volts_Neg = 15,
		Events = 16,
		Calculated = 17,
		Compound = 18,
		Cumulative = 19,
		Instantaneous = 20,
		Maximum = 21,
		CorrosionPotential = 22,
		CorrosionRateLinear = 23,
		DefectAssessment = 24,
		DerivedFlow = 25,
		DerivedReservoirFlow = 26,
		FlowAccumulatingKs = 27,
		HeadLoss = 28,
		AverageAndCreepTrackedPeak = 29,
		AverageAndPeak = 30,
		PulseWidth = 31,
		VoltageOnModifiedChannel = 32,
		InputLoggedEventData = 33,
		StackLoggedEventData = 34,
		Rainfall_Hmm = 35,
		CHLORINE = 36,
		COLOUR = 37,
		CONDUCTIVITY = 38,
		DISSOLVEDOXYGEN = 39,
		OXIDISATIONREDUCTIONPOTENTIAL = 40,
		PH = 41,
		TURBIDITY = 42,
		VOLUME = 43,
		LoggedDataTypeDefault = 44,
		daily = 45,
		pulse = 46,
		enLogFuncStream = 47,

		NoFunction = None,
		LOGGINGFUNCTION_NOTSET = None,
		Unknown = None,
		FLOW = Flow,
		FlowType = Flow,
		enLogFuncFlow = Flow,
		PRESSURE = Pressure,
		PressureType = Pressure,
		LEVEL = Level,
		DEPTH = Depth,
		RAINFALL = Rainfall,
		RainGauge = Rainfall,
		Deg_C = TEMPERATURE,
		AnalogueInput = ANALOGUE
	}

	/// <summary>A LoggingFunctionEnum value with its description and default units.</summary>
	public class LoggingFunctionType
	{
		private LoggingFunctionEnum m_Value;

		public LoggingFunctionType(LoggingFunctionEnum value)
		{
			m_Value = value;
		}

		public LoggingFunctionEnum LoggingFunctionEnum { get { return m_Value; } }
		public string Description { get { return EnumText.Describe(m_Value); } }

		public DataUnitsEnum GetDefaultUnits()
		{
			return DataUnitsType.GetDefaultUnits(m_Value);
		}

		public override string ToString()
		{
			return Description;
		}

		/// <summary>The name that Parse reads back when invariant, else the description.</summary>
		public string ToString(bool a_blnInvariant)
		{
			return a_blnInvariant ? EnumText.Name(m_Value) : Description;
		}

		/// <summary>The value named or described by the text; None if none matches.</summary>
		public static LoggingFunctionEnum Parse(string text)
		{
			LoggingFunctionEnum value;
			EnumText.TryParse(text, out value);
			return value;
		}

		public static implicit operator LoggingFunctionEnum(LoggingFunctionType type)
		{
			return type == null ? LoggingFunctionEnum.None : type.m_Value;
		}

		public static implicit operator LoggingFunctionType(LoggingFunctionEnum value)
		{
			return new LoggingFunctionType(value);
		}
	}
}
