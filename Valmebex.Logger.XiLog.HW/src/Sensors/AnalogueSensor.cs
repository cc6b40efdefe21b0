using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.HW.Sensors
{
	/// <summary>A transducer for an analogue channel, and the kind of signal it gives.</summary>
	public class AnalogueSensor : Sensor
	{
		private AnalogueSensorType m_Type;

		public AnalogueSensor(int index, string name, LoggingFunctionEnum function, AnalogueSensorType.AnalogueType type)
			: base(index, name, function)
		{
			m_Type = new AnalogueSensorType(type);
		}

		public new AnalogueSensorType SensorType { get { return m_Type; } }
		protected override object GetSensorType() { return m_Type; }
	}
}
