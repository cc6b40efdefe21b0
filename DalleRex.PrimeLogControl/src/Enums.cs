using DalleRex.CommonData;

namespace DalleRex.PrimeLogControl
{
	/// <summary>The PrimeLog models; the value is the type number the logger reports.</summary>
	public enum enLoggerType
	{
		Levellogger = 0,
		FlowloggerOCM = 1,
		FlowloggerPL2OCM = 2,
		Flowlogger2aOCM = 3,
		Flowlogger2bOCM = 4,
		RainloggerOCM = 5,
		RainloggerPLOCM = 6,
		SinglePumploggerOCM = 7,
		DualPumploggerOCM = 8,
		PressureFlowloggerOCM = 9,
		PressureFlowloggerPL2OCM = 10,
		WaterLeveloggerPL2OCM = 11
	}

	public enum enChanType { NONE, Digital, Analogue }

	/// <summary>The logger's inputs in its channel order: digital 1a, 1b, analogue 1, digital 2a, 2b, analogue 2.</summary>
	public enum enChanNum { One = 0, Two = 1, Three = 2, Four = 3, Five = 4, Six = 5 }

	/// <summary>
	/// The logging functions of an input. The first four are the slots of Channel.m_objLoggerData;
	/// the others name the registers read for current values.
	/// </summary>
	public enum enLogFuncType
	{
		Avg = 0,
		Ave = 1,
		Max = 2,
		FlwT = 3,
		TransducerValue = 4,
		Usage = 5,
		UnitTime = 6,
		Input1 = 7,
		Input2 = 8,
		Pulse = 9,
		NONE = 10,

		BasicLogging = Avg
	}

	/// <summary>How a logging function logs; the value is its mode in the logger's LogParam bits.</summary>
	public enum enLogFuncMode
	{
		Off = 0,
		LMODE_DEFINED = 1,
		CONTINUOUS = 2,
		External = 3
	}

	/// <summary>The result of talking to a logger. Other spellings are equal members.</summary>
	public enum enComms
	{
		Comms_OK = 0,
		Comms_Failed = 1,
		Comms_ConfigChanged = 2,
		not_pre_configured = 3,

		success = Comms_OK,
		Fail = Comms_Failed
	}

	/// <summary>How the program reaches the logger: over the serial port, or remotely, dialling its modem.</summary>
	public enum enCommsSettings
	{
		Serial,
		Modem,

		Remote = Modem
	}

	/// <summary>Static: the user dials (or is on the line); PreConfigure: the logger's number is dialled.</summary>
	public enum enDialType { Static, PreConfigure }

	/// <summary>Whether the logger's clock is set from the computer's.</summary>
	public enum enSync { None, Sync }

	public enum enProgressType { Progress, NumberOfItems, MaximumItems, Increment }

	/// <summary>The kind of event a logging function raises; the values are those of CommonData's EventType.</summary>
	public enum enEventType
	{
		NONE = EventType.None,
		DATALOGGING = EventType.DataLogging,
		THRESHOLD = EventType.Threshold,
		CHANGE_OF_STATE = EventType.ChangeOfState,
		SYSTEM = EventType.System
	}

	/// <summary>The event slots of a logging function: its threshold event, and the events driving outputs of the first and second set.</summary>
	public enum enEventNum { Threshold = 0, OutputSet1 = 1, OutputSet2 = 2 }

	/// <summary>The analogue sensor types; the first names are the ones written in configurations.</summary>
	public enum enAnaSensType
	{
		SENSTYPE_NONE = 0,
		SENSTYPE_TRANSDUCER = 1,
		SENSTYPE_CURRENT = 2,
		SENSTYPE_VOLTAGE = 3,

		None = SENSTYPE_NONE,
		Transducer = SENSTYPE_TRANSDUCER,
		Current = SENSTYPE_CURRENT,
		Voltage = SENSTYPE_VOLTAGE,
		enAnaSensType_Transducer = SENSTYPE_TRANSDUCER,
		enAnaSensType_Current = SENSTYPE_CURRENT,
		enAnaSensType_Voltage = SENSTYPE_VOLTAGE
	}

	/// <summary>What an analogue input is used for. Stream (open channel) applications have other spellings as equal members.</summary>
	public enum enAnaApp
	{
		NoApplication = 0,
		Direct = 1,
		LinearAverage = 2,
		Surcharging = 3,
		RectangularWeir = 4,
		ConstrictedRectangularWeir = 5,
		VNotchWeir = 6,
		VenturiChannel = 7,
		LookupTable = 8,
		PolynomialFormula = 9,

		enAnaApp_Stream_RectangularWeir = RectangularWeir,
		enAnaApp_Stream_ConstrictedRectangularWeir = ConstrictedRectangularWeir,
		enAnaApp_Stream_VNotchWeir = VNotchWeir,
		enAnaApp_Stream_VenturiChannel = VenturiChannel,
		enAnaApp_Stream_LookupTable = LookupTable,
		enAnaApp_Stream_PolynomialFormula = PolynomialFormula
	}

	/// <summary>The group of measurements an analogue sensor belongs to.</summary>
	public struct sAppGroup
	{
		public enum enAppGroup { Pressure, Level, Flow, Velocity }
	}
}
