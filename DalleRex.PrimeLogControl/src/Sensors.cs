using System;

namespace DalleRex.PrimeLogControl.Sensors
{
	/// <summary>A flow meter model: its name, sensor number, meter type and the FCAL it usually has.</summary>
	public class sFlowMeter
	{
		private string m_Description;
		private int m_SensorNumber;
		private int m_MeterType;
		private float m_DefaultFCAL;

		public sFlowMeter(string description, int sensorNumber, int meterType, float defaultFCAL)
		{
			m_Description = description;
			m_SensorNumber = sensorNumber;
			m_MeterType = meterType;
			m_DefaultFCAL = defaultFCAL;
		}

		public string SensorDescription { get { return m_Description; } }
		public int SensorNumber { get { return m_SensorNumber; } }
		public int MeterType { get { return m_MeterType; } }
		public float DefaultFCAL { get { return m_DefaultFCAL; } }
	}

	/// <summary>The sensor on a digital input and what the input is used for (with the use's settings).</summary>
	public class DigitalSensor
	{
		public int SensorType { get; set; }
		public byte SensorConfig;
		public DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp ApplicationInt;
		public DigitalApplication Application = new DigitalApplication();
	}

	/// <summary>
	/// The sensor on an analogue input: its type with calibration (Sensor), whether it is the
	/// logger's internal transducer, which sensor of the list it is, and what the input is used for.
	/// </summary>
	public class AnalogueSensor
	{
		public byte SensorConfig;
		public bool SensorInternal { get; set; }
		public int SensorIndex { get; set; }
		public enAnaApp ApplicationInt;
		public AnalogueApplication Application = new AnalogueApplication();
		public AnalogueSensorType Sensor = new AnalogueSensorType();

		/// <summary>The sensor number of the sensor at SensorIndex.</summary>
		public int SensorNumber { get { return PLUtility.Instance.SensorIndexToNumber(SensorIndex); } }

		/// <summary>Puts a sensor of the type in place of the current one, keeping its calibration.</summary>
		public void SetSensor(enAnaSensType type)
		{
			AnalogueSensorType sensor;
			switch (type)
			{
				case enAnaSensType.SENSTYPE_TRANSDUCER:
					sensor = new TransducerSensor();
					break;
				case enAnaSensType.SENSTYPE_CURRENT:
					sensor = new CurrentSensor();
					break;
				case enAnaSensType.SENSTYPE_VOLTAGE:
					sensor = new VoltageSensor();
					break;
				default:
					sensor = new AnalogueSensorType();
					break;
			}
			if (Sensor != null)
			{
				sensor.PCAL = Sensor.PCAL;
				sensor.Range = Sensor.Range;
				sensor.Offset = Sensor.Offset;
				sensor.GroundLevel = Sensor.GroundLevel;
				sensor.AmpGain = Sensor.AmpGain;
			}
			Sensor = sensor;
		}

		/// <summary>
		/// The pressure in millibar of an A/D count of the input (12 bits over 10 V, after the
		/// amplifier): PCAL is the sensor's output in hundredths of a mV at its full Range (bar).
		/// With a_blnOffset the sensor's zero offset (mbar) is taken off; with a_blnGround its
		/// ground level (m) is added.
		/// </summary>
		public double CalAnalogueValue(uint count, bool a_blnOffset, bool a_blnGround)
		{
			double millivolts = count * (10000.0 / 4096.0) / (Sensor.AmpGain == 0 ? 1 : Sensor.AmpGain);
			double millibar = Sensor.PCAL == 0 ? 0 : millivolts / (Sensor.PCAL / 100.0) * Sensor.Range * 1000.0;
			if (a_blnOffset)
				millibar -= Sensor.Offset;
			if (a_blnGround)
				millibar += Sensor.GroundLevel * 98.0665;
			return millibar;
		}
	}

	/// <summary>An analogue sensor's type and calibration.</summary>
	public class AnalogueSensorType
	{
		public float PCAL { get; set; }
		public float Range { get; set; }
		public float Offset { get; set; }
		public float GroundLevel { get; set; }
		public float AmpGain { get; set; } = 1;

		public virtual enAnaSensType enType { get { return enAnaSensType.SENSTYPE_NONE; } }
	}

	/// <summary>A pressure transducer.</summary>
	public class TransducerSensor : AnalogueSensorType
	{
		public float NonLinear { get; set; }

		public TransducerSensor()
		{
		}

		public TransducerSensor(float pcal, float offset, float groundLevel, float ampGain, float range)
		{
			PCAL = pcal;
			Offset = offset;
			GroundLevel = groundLevel;
			AmpGain = ampGain;
			Range = range;
		}

		public override enAnaSensType enType { get { return enAnaSensType.SENSTYPE_TRANSDUCER; } }
	}

	/// <summary>A sensor giving a current (4-20 mA) between its minimum and full scale.</summary>
	public class CurrentSensor : AnalogueSensorType
	{
		public uint CurrentGain { get; set; }
		public uint CurrentImpendence { get; set; }
		public uint CurrentOffset { get; set; }
		public float MinScale { get; set; }
		public float FullScale { get; set; }

		public CurrentSensor()
		{
		}

		public CurrentSensor(float range, float offset, float ampGain)
		{
			Range = range;
			Offset = offset;
			AmpGain = ampGain;
		}

		public override enAnaSensType enType { get { return enAnaSensType.SENSTYPE_CURRENT; } }
	}

	/// <summary>A sensor giving a voltage between its minimum and full scale.</summary>
	public class VoltageSensor : AnalogueSensorType
	{
		public uint VoltGain { get; set; }
		public uint VoltImpendance { get; set; }
		public uint VoltOffset { get; set; }
		public float MinScale { get; set; }
		public float FullScale { get; set; }

		public VoltageSensor()
		{
		}

		public VoltageSensor(float range, float offset, float ampGain)
		{
			Range = range;
			Offset = offset;
			AmpGain = ampGain;
		}

		public override enAnaSensType enType { get { return enAnaSensType.SENSTYPE_VOLTAGE; } }
	}
}
