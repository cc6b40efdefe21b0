using System.Collections;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.HW.Sensors
{
	/// <summary>The pulse sensors a digital channel can have, by their number in the protocol.</summary>
	public class DigitalSensors : IEnumerable
	{
		private static DigitalSensors m_Instance = new DigitalSensors();

		private DigitalSensor[] m_Sensors = new DigitalSensor[]
		{
			new DigitalSensor(0, "Custom", LoggingFunctionEnum.Flow, DigitalSensorType.DigitalType.SPST, false, false, false, 1f, 0.1f, 10f, 100f, 1000f),
			new DigitalSensor(1, "Reed switch meter", LoggingFunctionEnum.Flow, DigitalSensorType.DigitalType.SPST, false, false, false, 10f, 1f, 100f, 1000f),
			new DigitalSensor(2, "Combination meter", LoggingFunctionEnum.Flow, DigitalSensorType.DigitalType.SPDT, true, false, false, 10f, 1f, 100f),
			new DigitalSensor(3, "Open collector meter", LoggingFunctionEnum.Flow, DigitalSensorType.DigitalType.OpenCollector, false, true, false, 1f, 0.1f, 10f),
			new DigitalSensor(4, "Tipping bucket rain gauge", LoggingFunctionEnum.Rainfall, DigitalSensorType.DigitalType.SPST, false, false, true, 0.2f, 0.5f, 1f),
		};

		public static DigitalSensors Instance { get { return m_Instance; } }

		/// <summary>The sensor of the number; the custom sensor for a number not known.</summary>
		public DigitalSensor LookUp(int index)
		{
			foreach (DigitalSensor sensor in m_Sensors)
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
