using System.Collections;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.HW.Sensors
{
	/// <summary>The transducers an analogue channel can have, by their number in the protocol.</summary>
	public class AnalogueSensors : IEnumerable
	{
		private static AnalogueSensors m_Instance = new AnalogueSensors();

		private AnalogueSensor[] m_Sensors = new AnalogueSensor[]
		{
			new AnalogueSensor(0, "Custom", LoggingFunctionEnum.ANALOGUE, AnalogueSensorType.AnalogueType.Voltage),
			new AnalogueSensor(1, "Pressure transducer 10 bar", LoggingFunctionEnum.Pressure, AnalogueSensorType.AnalogueType.Pressure),
			new AnalogueSensor(2, "Pressure transducer 20 bar", LoggingFunctionEnum.Pressure, AnalogueSensorType.AnalogueType.Pressure),
			new AnalogueSensor(3, "Level transducer 5 m", LoggingFunctionEnum.Level, AnalogueSensorType.AnalogueType.Level),
			new AnalogueSensor(4, "4-20 mA input", LoggingFunctionEnum.ANALOGUE, AnalogueSensorType.AnalogueType.Current),
		};

		public static AnalogueSensors Instance { get { return m_Instance; } }

		/// <summary>The sensor of the number; the custom sensor for a number not known.</summary>
		public AnalogueSensor LookUp(int index)
		{
			foreach (AnalogueSensor sensor in m_Sensors)
			{
				if (sensor.Index == index)
					return sensor;
			}
			return m_Sensors[0];
		}

		public IEnumerator GetEnumerator()
		{
			return m_Sensors.GetEnumerator();
		}
	}
}
