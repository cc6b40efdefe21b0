using System;
using DalleRex.DataBaseLibrary;
using DalleRex.CommonData;
using DalleRex;

namespace Valmebex.Logger.Text
{
	public enum LoggerResponseError
	{
		/// <summary>
		/// Zero means success; the other values name why the logger refused a command.
		/// </summary>
		OK =0,
		CommandNotSupported =1,
		SlaveLoggerFault =2,
		GarbledParameter = 3,
		UnableToComply = 4,
		SensorFault = 5,
		AuxSupplyFault = 6,	
		ChannelNotLogging = 7,
		NoChannel = 8,
		InvalidTime = 9,
		NotImplemented = 10,
		InvalidTransmissionTime = 11,
		InvalidHostNumber = 12,
		DoublerNotAllowedWithAuxillarySupply = 13,
		AnalogueGroundLevel = 14,
		AnalogueNonLinearity = 15,
		AnalogueSpan = 16,
		AnalogueTransducerSensitivity = 17,
		AnalogueZeroOffset = 18,
		QueueFull = 19,
		NoLoggedData = 20,
		CreditRequestFailed = 21
	}

	/// <summary>
	/// Each command is one bit, so several can be combined in one value.
	/// </summary>
	[Flags]
	public enum TextLoggerCommandFlags : ulong
	{
		LoggerInformation			= 1,
		EERead						= 2,
		RAMRead						= 4,
		LoggerDateTime				= 8,
		CommissioningMode			= 16,
		SignalTestResults			= 32,
		SignalTest					= 64,
		Sleep						= 128,
		/// <summary>
		/// Bits from 256 upward are left for commands added by derived loggers.
		/// </summary>
		InheritedCommandsStart		= 256,
	}

	/// <summary>
	/// The memory locations in the logger.
	/// </summary>
	public enum LoggerEEMemoryLocations
	{
		/// <summary>
		/// Values are EE memory locations in the logger; None (0) marks no location.
		/// </summary>
		None						= 0,
		CableCutSense				= 490,
		CableCutAlarmText			= 358,
		DoorAlarmText				= 374,
		CommisionModeAlarmText		= 422
	}

	#region Delegates

	/// <summary>
	/// Handles handling the Text Logger responses
	/// </summary>
	public delegate bool TextLoggerResponseReceivedHandler(object sender, TextLoggerResponseEventArgs e);

	/// <summary>
	/// Handles handling the Boolean Logger responses
	/// </summary>
	public delegate void CommissioningModeResponseReceivedHandler(object sender, BooleanResponseEventArgs e);

	/// <summary>
	/// Handles handling the LoggerDateTimeResponse responses.
	/// </summary>
	public delegate void LoggerDateTimeResponseReceivedHandler(object sender, LoggerDateTimeResponseEventArgs e);

	/// <summary>
	/// Handles handling the Logger Information responses.
	/// </summary>
	public delegate void LoggerInformationResponseReceivedHandler(object sender, LoggerInformationResponseEventArgs e);

	/// <summary>
	/// Handles handling the Mem Read responses.
	/// </summary>
	public delegate void MemReadResponseReceivedHandler(object sender, MemReadResponseEventArgs e);

	/// <summary>
	/// Handles SignalTest responses.
	/// </summary>
	public delegate void SignalTestResponseReceivedHandler(object sender, SignalTestResponseEventArgs e);

	/// <summary>
	/// Handles SignalTestResults responses.
	/// </summary>
	public delegate void SignalTestResultsResponseReceivedHandler(object sender, SignalTestResultsResponseEventArgs e);

	/// <summary>
	/// Handles Sleep responses.
	/// </summary>
	public delegate void SleepReceivedHandler(object sender, SleepResponseEventArgs e);

	#endregion
}
