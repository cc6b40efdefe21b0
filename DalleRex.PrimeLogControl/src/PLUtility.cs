using System;
using DalleRex.PrimeLogControl.Sensors;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// The PrimeLog tables: input names, logger models, analogue sensors, flow meters and their
	/// calibrations, and the logger's measurement intervals.
	/// </summary>
	public class PLUtility
	{
		private static readonly PLUtility m_Instance = new PLUtility();

		/// <summary>The logger's inputs, in its channel order; the last word is the input's old-style ID.</summary>
		public readonly string[] ChannelName = { "Digital 1a", "Digital 1b", "Analogue 1", "Digital 2a", "Digital 2b", "Analogue 2" };

		/// <summary>The names of the models of enLoggerType, by its value.</summary>
		private readonly string[] m_LoggerNames =
		{
			"Level Logger", "Flow Logger OCM", "Flow Logger PL2 OCM", "Flow Logger 2a OCM", "Flow Logger 2b OCM",
			"Rain Logger OCM", "Rain Logger PL OCM", "Single Pump Logger OCM", "Dual Pump Logger OCM",
			"Pressure Flow Logger OCM", "Pressure Flow Logger PL2 OCM", "Water Level Logger PL2 OCM"
		};

		/// <summary>The analogue sensors: description, sensor number and measurement group.</summary>
		private readonly string[] m_SensorNames =
		{
			"Internal pressure transducer", "External pressure transducer", "Level transducer",
			"Ultrasonic level sensor", "4-20 mA flow input", "Velocity sensor"
		};
		private readonly int[] m_SensorNumbers = { 1, 2, 3, 4, 5, 6 };
		private readonly sAppGroup.enAppGroup[] m_SensorGroups =
		{
			sAppGroup.enAppGroup.Pressure, sAppGroup.enAppGroup.Pressure, sAppGroup.enAppGroup.Level,
			sAppGroup.enAppGroup.Level, sAppGroup.enAppGroup.Flow, sAppGroup.enAppGroup.Velocity
		};

		/// <summary>The flow meters; type 1 meters give one pulse train and may be used on a channel B input.</summary>
		public readonly sFlowMeter[] FlowMeter =
		{
			new sFlowMeter("Generic pulse meter", 1, 1, 1.0f),
			new sFlowMeter("Pulse meter 10 L/pulse", 2, 1, 0.1f),
			new sFlowMeter("Pulse meter 100 L/pulse", 3, 1, 0.01f),
			new sFlowMeter("Reed switch meter 1 pulse/L", 4, 1, 1.0f),
			new sFlowMeter("Socam OPTO", 5, 2, 100.0f),
			new sFlowMeter("Meinecke OPTO", 6, 2, 100.0f),
			new sFlowMeter("Bidirectional meter", 7, 2, 1.0f)
		};

		/// <summary>The FCAL values (pulses per litre) offered for the meters.</summary>
		public readonly float[] LoggerMeterFCal = { 0.001f, 0.01f, 0.1f, 0.25f, 0.5f, 1f, 2.5f, 5f, 10f, 25f, 100f, 250f, 1000f };

		/// <summary>The seconds of each measurement interval index.</summary>
		private readonly uint[] m_MeasureIntervals =
		{
			0, 1, 2, 3, 4, 5, 10, 15, 20, 30, 60, 120, 180, 240, 300, 600, 900, 1200, 1800, 3600,
			7200, 10800, 14400, 21600, 43200, 86400
		};

		private PLUtility()
		{
		}

		public static PLUtility Instance { get { return m_Instance; } }

		public string IndexToLoggerString(int index)
		{
			return index >= 0 && index < m_LoggerNames.Length ? m_LoggerNames[index] : "";
		}

		/// <summary>The logger model names, by enLoggerType value.</summary>
		public string[] LoggerNames { get { return (string[])m_LoggerNames.Clone(); } }

		/// <summary>The index of a logger model, flow meter or analogue sensor of that name; -1 for none.</summary>
		public int SensorNameToIndex(string name)
		{
			int index = Array.IndexOf(m_LoggerNames, name);
			if (index < 0)
				index = Array.FindIndex(FlowMeter, delegate(sFlowMeter meter) { return meter.SensorDescription == name; });
			if (index < 0)
				index = Array.IndexOf(m_SensorNames, name);
			return index;
		}

		public string[] SensorDescriptions { get { return (string[])m_SensorNames.Clone(); } }

		public string IndexToSensorDeascription(int index)
		{
			return index >= 0 && index < m_SensorNames.Length ? m_SensorNames[index] : "";
		}

		/// <summary>The list index of an analogue sensor (a_blnAnalogue) or flow meter of that sensor number; 0 when unknown.</summary>
		public int SensorNumberToIndex(int sensorNumber, bool a_blnAnalogue)
		{
			int index = a_blnAnalogue
				? Array.IndexOf(m_SensorNumbers, sensorNumber)
				: Array.FindIndex(FlowMeter, delegate(sFlowMeter meter) { return meter.SensorNumber == sensorNumber; });
			return Math.Max(index, 0);
		}

		/// <summary>The sensor number of the analogue sensor at the index.</summary>
		public int SensorIndexToNumber(int index)
		{
			return index >= 0 && index < m_SensorNumbers.Length ? m_SensorNumbers[index] : 0;
		}

		public sAppGroup.enAppGroup SensorIndexToAppGroup(int index)
		{
			return index >= 0 && index < m_SensorGroups.Length ? m_SensorGroups[index] : sAppGroup.enAppGroup.Pressure;
		}

		public sFlowMeter FlowMeterUsingSensorNumber(int sensorNumber)
		{
			return Array.Find(FlowMeter, delegate(sFlowMeter meter) { return meter.SensorNumber == sensorNumber; });
		}

		public string FlowMeterName(int sensorNumber)
		{
			sFlowMeter meter = FlowMeterUsingSensorNumber(sensorNumber);
			return meter == null ? "" : meter.SensorDescription;
		}

		public int FlowMeterNameToSensorNumber(string name)
		{
			sFlowMeter meter = Array.Find(FlowMeter, delegate(sFlowMeter m) { return m.SensorDescription == name; });
			return meter == null ? 0 : meter.SensorNumber;
		}

		public int IndexToMeterType(int index)
		{
			return index >= 0 && index < FlowMeter.Length ? FlowMeter[index].MeterType : 0;
		}

		/// <summary>True for the optical Socam and Meinecke meters, which cannot be read on a channel B input.</summary>
		public bool SocamMeineckeOPTOSensor(string description)
		{
			return description.IndexOf("OPTO", StringComparison.OrdinalIgnoreCase) >= 0
				&& (description.StartsWith("Socam", StringComparison.OrdinalIgnoreCase) || description.StartsWith("Meinecke", StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The seconds of the measurement interval index.</summary>
		public uint IndexToMeasInt(int index)
		{
			return index >= 0 && index < m_MeasureIntervals.Length ? m_MeasureIntervals[index] : 0;
		}

		/// <summary>The index of the interval of that many seconds; the nearest longer one when there is none equal.</summary>
		public int MeasIntToIndex(long seconds)
		{
			for (int i = 0; i < m_MeasureIntervals.Length; i++)
			{
				if (m_MeasureIntervals[i] >= seconds)
					return i;
			}
			return m_MeasureIntervals.Length - 1;
		}

		/// <summary>The measurement interval indexes offered for logging (one second up).</summary>
		public int MeasureIntervalCount { get { return m_MeasureIntervals.Length; } }
	}
}
