using System;
using System.Collections.Generic;
using Valmebex.Measure;
using Valmebex.Utilities;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>Where the probe's tip sits in the pipe.</summary>
	public class SensorInsertion
	{
		public enum Position { Centre, OneEighth }

		private Position m_Value;
		private string m_strName;

		private SensorInsertion(Position a_Value, string a_strName)
		{
			m_Value = a_Value;
			m_strName = a_strName;
		}

		public Position Value { get { return m_Value; } }
		public string Name { get { return m_strName; } }
		public override string ToString() { return m_strName; }

		private static SensorInsertion[] m_Positions = { new SensorInsertion(Position.Centre, "Centre line"), new SensorInsertion(Position.OneEighth, "1/8 of the diameter") };

		public static SensorInsertion[] GetPositions() { return (SensorInsertion[])m_Positions.Clone(); }
		public static SensorInsertion Get(int a_intValue) { return m_Positions[a_intValue]; }
	}

	/// <summary>How often the sensor measures: continuously (Normal) or, saving energy, at an interval.</summary>
	public class MeasureProfile
	{
		public enum Characteristic { Normal, Every15Seconds, Every60Seconds }

		private Characteristic m_Value;
		private string m_strName;

		private MeasureProfile(Characteristic a_Value, string a_strName)
		{
			m_Value = a_Value;
			m_strName = a_strName;
		}

		public Characteristic Value { get { return m_Value; } }
		public string Name { get { return m_strName; } }
		public override string ToString() { return m_strName; }

		private static MeasureProfile[] m_Profiles = { new MeasureProfile(Characteristic.Normal, "Normal"), new MeasureProfile(Characteristic.Every15Seconds, "Every 15 s"), new MeasureProfile(Characteristic.Every60Seconds, "Every 60 s") };

		public static MeasureProfile[] GetCharacteristics() { return (MeasureProfile[])m_Profiles.Clone(); }
		public static MeasureProfile Get(int a_intValue) { return m_Profiles[a_intValue]; }
	}

	/// <summary>What one of the sensor's two outputs gives; the pulse functions use a pulse channel.</summary>
	public class Outputs
	{
		public enum Function { Off, ForwardPulses, ReversePulses, FlowDirection, EmptyPipeAlarm }

		private Function m_Funct;
		private string m_strDescription;

		private Outputs(Function a_Funct, string a_strDescription)
		{
			m_Funct = a_Funct;
			m_strDescription = a_strDescription;
		}

		public Function Funct { get { return m_Funct; } }
		public string Description { get { return m_strDescription; } }
		public override string ToString() { return m_strDescription; }

		public bool IsChannelAvailable()
		{
			return m_Funct == Function.ForwardPulses || m_Funct == Function.ReversePulses;
		}

		private static Outputs[] m_Outputs = { new Outputs(Function.Off, "Off"), new Outputs(Function.ForwardPulses, "Forward flow pulses"),
			new Outputs(Function.ReversePulses, "Reverse flow pulses"), new Outputs(Function.FlowDirection, "Flow direction"), new Outputs(Function.EmptyPipeAlarm, "Empty pipe alarm") };

		/// <summary>
		/// The output functions of firmware 3.40: a new array each call (the items are shared), so two
		/// lists bound to it keep their own selection, as FlowUnit.GetUnits does.
		/// </summary>
		public static Outputs[] GetOutputs3_40() { return (Outputs[])m_Outputs.Clone(); }
		public static Outputs Get(int a_intFunct) { return m_Outputs[a_intFunct]; }
	}

	/// <summary>A kind of logger the pulse outputs feed, by the greatest pulse rate its input counts.</summary>
	public class LoggerInfo
	{
		public enum eType { LoggerType1Hz, LoggerType10Hz, LoggerType100Hz, LoggerTypeUser }

		private eType m_Type;
		private string m_strName;
		private double m_dblMaxFrequency;

		public LoggerInfo(eType a_Type, string a_strName, double a_dblMaxFrequency)
		{
			m_Type = a_Type;
			m_strName = a_strName;
			m_dblMaxFrequency = a_dblMaxFrequency;
		}

		public eType CurrentType { get { return m_Type; } }
		public string Name { get { return m_strName; } }
		/// <summary>Pulses per second at full scale; 0 for a user type, whose pulse value is typed in.</summary>
		public double MaxFrequency { get { return m_dblMaxFrequency; } }
		public override string ToString() { return m_strName; }
	}

	/// <summary>The maximum output frequency setting: which LoggerInfo the pulses are scaled for.</summary>
	public class LoggerType
	{
		public static LoggerInfo[] M_arLoggers =
		{
			new LoggerInfo(LoggerInfo.eType.LoggerType1Hz, "Logger, 1 Hz", 1),
			new LoggerInfo(LoggerInfo.eType.LoggerType10Hz, "Logger, 10 Hz", 10),
			new LoggerInfo(LoggerInfo.eType.LoggerType100Hz, "Logger, 100 Hz", 100),
			new LoggerInfo(LoggerInfo.eType.LoggerTypeUser, "User pulse value", 0)
		};

		private LoggerInfo m_CurrentLogger;

		public LoggerType(LoggerInfo.eType a_Type)
		{
			m_CurrentLogger = Array.Find(M_arLoggers, delegate (LoggerInfo info) { return info.CurrentType == a_Type; });
		}

		public LoggerInfo CurrentLogger { get { return m_CurrentLogger; } }
	}

	public class BatteryStatusEventArgs : EventArgs
	{
		/// <summary>Each battery's charge in percent.</summary>
		public List<int> Batteries = new List<int>();
	}

	/// <summary>The user's choice of serial port to the sensor, kept in the settings file.</summary>
	public class UserProperties
	{
		private const string SECTION = "PrimeProbe2";

		public byte Comport
		{
			get { return new ConfigFile().GetByte(SECTION, "Comport", 1); }
			set { new ConfigFile().SetByte(SECTION, "Comport", value); }
		}
	}
}

namespace CommonLib
{
	/// <summary>The lengths a pulse output's pulse can be set to.</summary>
	public class PulseDuration
	{
		public static readonly Duration[] Durations = { new Duration(0, 5, "ms"), new Duration(1, 10, "ms"), new Duration(2, 50, "ms"), new Duration(3, 100, "ms"), new Duration(4, 500, "ms") };

		public Duration[] GetUnits()
		{
			return Durations;
		}
	}
}
