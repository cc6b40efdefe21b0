using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using DalleRex.CommonData;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Additions
{
	/// <summary>
	/// A way of entering a digital channel's calibration: the data type it is for, the rate unit
	/// the calibration reads in (DataUnit), the amount one pulse stands for (PerPulseUnits), and
	/// whether the channel then logs the average or the instantaneous rate. Convert turns the
	/// entered figure into the amount per pulse the logger keeps; Inverse turns it back.
	/// </summary>
	public class CalibrationUnit
	{
		private readonly bool m_PulsesPerUnit;

		public CalibrationUnit(string name, LoggingFunctionEnum dataType, DataUnitsEnum dataUnit, DataUnitsEnum perPulseUnits, RateLoggingEnum rateOfLogging, bool pulsesPerUnit)
		{
			Name = name;
			DataType = dataType;
			DataUnit = dataUnit;
			PerPulseUnits = perPulseUnits;
			RateOfLogging = rateOfLogging;
			m_PulsesPerUnit = pulsesPerUnit;
		}

		public string Name { get; private set; }
		public LoggingFunctionEnum DataType { get; private set; }
		public DataUnitsEnum DataUnit { get; private set; }
		public DataUnitsEnum PerPulseUnits { get; private set; }
		public RateLoggingEnum RateOfLogging { get; private set; }

		/// <summary>The amount per pulse of an entered figure (pulses per unit are turned over).</summary>
		public decimal Convert(decimal value)
		{
			return m_PulsesPerUnit ? (value == 0 ? 0 : 1 / value) : value;
		}

		/// <summary>The entered figure of an amount per pulse.</summary>
		public decimal Inverse(decimal value)
		{
			return Convert(value);
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>The ways of entering a calibration the digital channels offer.</summary>
		public static readonly CalibrationUnit[] AvaliableUnits =
		{
			new CalibrationUnit("l/pulse", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, DataUnitsEnum.l, RateLoggingEnum.Average, false),
			new CalibrationUnit("pulses/l", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, DataUnitsEnum.l, RateLoggingEnum.Average, true),
			new CalibrationUnit("m3/pulse", LoggingFunctionEnum.Flow, DataUnitsEnum.m3PerHour, DataUnitsEnum.m3, RateLoggingEnum.Average, false),
			new CalibrationUnit("l/pulse (instantaneous)", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, DataUnitsEnum.l, RateLoggingEnum.Instantaneous, false),
			new CalibrationUnit("l/pulse", LoggingFunctionEnum.HighResFlow, DataUnitsEnum.lPerSecond, DataUnitsEnum.l, RateLoggingEnum.Average, false),
			new CalibrationUnit("Wh/pulse", LoggingFunctionEnum.Power, DataUnitsEnum.Watts, DataUnitsEnum.KilowattHours, RateLoggingEnum.Average, false),
			new CalibrationUnit("Wh/pulse", LoggingFunctionEnum.EnergyReverseFlow, DataUnitsEnum.Watts, DataUnitsEnum.KilowattHours, RateLoggingEnum.Average, false)
		};
	}

	/// <summary>A unit a digital channel's meter reading (totaliser) counts in, and the data types it suits.</summary>
	public class TotaliserUnit
	{
		public TotaliserUnit(byte code, DataUnitsEnum unit, params LoggingFunctionEnum[] dataTypes)
		{
			Code = code;
			Unit = new DataUnitsType(unit);
			DataTypes = dataTypes;
		}

		/// <summary>The number the logger keeps for the unit.</summary>
		public byte Code { get; private set; }
		public DataUnitsType Unit { get; private set; }
		public LoggingFunctionEnum[] DataTypes { get; private set; }

		public override bool Equals(object obj)
		{
			TotaliserUnit other = obj as TotaliserUnit;
			return other != null && other.Code == Code;
		}

		public override int GetHashCode()
		{
			return Code;
		}

		public override string ToString()
		{
			return Unit.ShortDescription;
		}
	}

	/// <summary>The units the loggers' totalisers count in.</summary>
	public static class TotaliserUnits
	{
		private static readonly TotaliserUnit[] s_Units =
		{
			new TotaliserUnit(0, DataUnitsEnum.l, LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow),
			new TotaliserUnit(1, DataUnitsEnum.m3, LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow),
			new TotaliserUnit(2, DataUnitsEnum.kLitres, LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow),
			new TotaliserUnit(3, DataUnitsEnum.usGal, LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow),
			new TotaliserUnit(4, DataUnitsEnum.ft3, LoggingFunctionEnum.Flow, LoggingFunctionEnum.HighResFlow),
			new TotaliserUnit(5, DataUnitsEnum.KilowattHours, LoggingFunctionEnum.Power, LoggingFunctionEnum.EnergyReverseFlow)
		};

		public static TotaliserUnit[] GetUnits()
		{
			return s_Units;
		}

		/// <summary>The unit of a code; litres for an unknown one.</summary>
		public static TotaliserUnit FromCode(byte code)
		{
			return s_Units.FirstOrDefault(u => u.Code == code) ?? s_Units[0];
		}
	}

	/// <summary>What a readback asks the logger for: which data (from when to when, which channels) and how.</summary>
	public class ReadbackOptions
	{
		/// <summary>Where the readback starts.</summary>
		public enum ReadbackType
		{
			StartOfLogging,
			LastModemCall,
			UserSpecified,
			FromDate
		}

		public ReadbackOptions(ReadbackType type, DateTime start, DateTime end)
		{
			Type = type;
			Start = start;
			End = end;
			SelectedChannels = new Channel[0];
			CommunicationMode = CommunicationMethod.Local;
		}

		public ReadbackType Type { get; private set; }
		public DateTime Start { get; private set; }
		public DateTime End { get; private set; }

		/// <summary>The channels to read; none means all.</summary>
		public Channel[] SelectedChannels { get; set; }

		/// <summary>Whether the logger also sends the data to its host by SMS.</summary>
		public bool SendSMSDataToHost { get; set; }

		public CommunicationMethod CommunicationMode { get; set; }
		public Uri FTPUri { get; set; }
		public NetworkCredential FTPCredentials { get; set; }
	}
}
