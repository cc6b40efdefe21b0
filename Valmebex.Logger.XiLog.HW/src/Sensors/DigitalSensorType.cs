using System.Collections;

namespace Valmebex.Logger.XiLog.HW.Sensors
{
	/// <summary>The contact a digital (pulse) sensor has: a single pole switch, a changeover switch (two pulse lines) or an open collector.</summary>
	public class DigitalSensorType
	{
		public enum DigitalType
		{
			SPST = 0,
			SPDT = 1,
			OpenCollector = 2
		}

		private DigitalType m_Type;

		public DigitalSensorType(DigitalType type)
		{
			m_Type = type;
		}

		public DigitalType SensorType { get { return m_Type; } }

		/// <summary>The type's number in the protocol.</summary>
		public int Value()
		{
			return (int)m_Type;
		}

		public void Copy(DigitalSensorType other)
		{
			m_Type = other.m_Type;
		}

		public override string ToString()
		{
			return XiLogRes.GetResourceString("sr" + m_Type);
		}
	}

	/// <summary>The contact types a digital channel offers.</summary>
	public class DigitalSensorTypes : IEnumerable
	{
		private DigitalSensorType[] m_Types = new DigitalSensorType[]
		{
			new DigitalSensorType(DigitalSensorType.DigitalType.SPST),
			new DigitalSensorType(DigitalSensorType.DigitalType.SPDT),
			new DigitalSensorType(DigitalSensorType.DigitalType.OpenCollector)
		};

		public IEnumerator GetEnumerator()
		{
			return m_Types.GetEnumerator();
		}
	}
}
