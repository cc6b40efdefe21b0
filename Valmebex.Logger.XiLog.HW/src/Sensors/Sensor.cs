using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW.Utilities;

namespace Valmebex.Logger.XiLog.HW.Sensors
{
	/// <summary>A sensor a channel can have: its number in the protocol (0 is a custom sensor), its name, kind and what it measures.</summary>
	public abstract class Sensor
	{
		private int m_Index;
		private string m_Name;
		private LoggingFunctionEnum m_DefLoggingFunction;

		protected Sensor(int index, string name, LoggingFunctionEnum defLoggingFunction)
		{
			m_Index = index;
			m_Name = name;
			m_DefLoggingFunction = defLoggingFunction;
		}

		public int Index { get { return m_Index; } }
		public string Name { get { return m_Name; } }
		public bool IsCustom { get { return m_Index == 0; } }
		/// <summary>What the sensor measures unless the user chooses otherwise.</summary>
		public LoggingFunctionEnum DefLoggingFunction { get { return m_DefLoggingFunction; } }
		/// <summary>The sensor's kind (DigitalSensorType or AnalogueSensorType).</summary>
		public object SensorType { get { return GetSensorType(); } }

		protected abstract object GetSensorType();

		public DataUnit[] GetDataUnits()
		{
			return DataUnits.ForFunction(m_DefLoggingFunction);
		}

		public override string ToString()
		{
			return m_Name;
		}
	}
}
