namespace Valmebex.Logger.XiLog.HW.Sensors
{
	/// <summary>What an analogue sensor gives: a pressure, a level, or a plain current or voltage signal.</summary>
	public class AnalogueSensorType
	{
		public enum AnalogueType
		{
			Pressure,
			Level,
			Current,
			Voltage
		}

		private AnalogueType m_Type;

		public AnalogueSensorType(AnalogueType type)
		{
			m_Type = type;
		}

		public AnalogueType SensorType { get { return m_Type; } }

		public override string ToString()
		{
			return XiLogRes.GetResourceString("sr" + m_Type);
		}
	}
}
