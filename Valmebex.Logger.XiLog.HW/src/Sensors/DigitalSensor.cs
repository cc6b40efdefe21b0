using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.HW.Sensors
{
	/// <summary>
	/// A pulse sensor for a digital channel: its contact, the calibration factors (units per
	/// pulse) it comes in, and whether it needs the logger's aux power or voltage doubler. A
	/// combination meter has two pulse lines, each with its own factor.
	/// </summary>
	public class DigitalSensor : Sensor
	{
		private DigitalSensorType m_Type;
		private bool m_IsCombinationMeter, m_AuxPower, m_VoltageDoubler;
		private float[] m_FCals;

		public DigitalSensor(int index, string name, LoggingFunctionEnum function, DigitalSensorType.DigitalType type, bool combination, bool auxPower, bool doubler, params float[] fcals)
			: base(index, name, function)
		{
			m_Type = new DigitalSensorType(type);
			m_IsCombinationMeter = combination;
			m_AuxPower = auxPower;
			m_VoltageDoubler = doubler;
			m_FCals = fcals;
		}

		public new DigitalSensorType SensorType { get { return m_Type; } }
		protected override object GetSensorType() { return m_Type; }
		public bool IsCombinationMeter { get { return m_IsCombinationMeter; } }
		public bool AuxPower { get { return m_AuxPower; } }
		public bool VoltageDoubler { get { return m_VoltageDoubler; } }
		public float[] FCals { get { return m_FCals; } }
		/// <summary>The factor a channel gets when the sensor is chosen: the first one offered.</summary>
		public float DefaultFCal { get { return m_FCals[0]; } }
	}
}
