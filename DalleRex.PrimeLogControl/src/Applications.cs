using DalleRex.CommonData;

namespace DalleRex.PrimeLogControl
{
	/// <summary>What a digital input is used for, with the input's M1 and C1 scaling.</summary>
	public class DigitalApplication
	{
		public ushort m_usM1;
		public ushort m_usC1;

		/// <summary>True when the use works out that logging function from the input, so it is kept even when it is not logged.</summary>
		public virtual bool Derived(enLogFuncType type)
		{
			return false;
		}
	}

	/// <summary>A flow meter on a digital input: its model, pulses per litre (FCAL) and flow total index.</summary>
	public class FlowMeter : DigitalApplication
	{
		public int SensorNumber { get; set; }
		public float FCAL { get; set; }
		public uint SamplePeriod { get; set; }
		public double FlowTotalIndex { get; set; }
		public DataUnitsType FlowTotalIndexUnits { get; set; } = new DataUnitsType(DataUnitsEnum.m3);
		public bool LowFlows { get; set; }
		public int SelectedFCALUnits { get; set; }

		public FlowMeter()
		{
		}

		/// <summary>The meter at that index of PLUtility's list, with its FCAL.</summary>
		public FlowMeter(int meterIndex, float fcal)
		{
			if (meterIndex >= 0 && meterIndex < PLUtility.Instance.FlowMeter.Length)
				SensorNumber = PLUtility.Instance.FlowMeter[meterIndex].SensorNumber;
			FCAL = fcal;
		}

		/// <summary>The flow total is worked out from the pulses.</summary>
		public override bool Derived(enLogFuncType type)
		{
			return type == enLogFuncType.FlwT;
		}
	}

	/// <summary>A tipping bucket rain gauge: the rain of each tip.</summary>
	public class RainGauge : DigitalApplication
	{
		public float HeightPerTip { get; set; }

		public RainGauge()
		{
		}

		public RainGauge(float heightPerTip)
		{
			HeightPerTip = heightPerTip;
		}
	}

	/// <summary>A pump whose running shows on the input: its flow (m3/s), the units it is shown in, and the input's sense.</summary>
	public class Pump : DigitalApplication
	{
		public float FlowRate { get; set; }
		public DataUnitsEnum FlowRateUnits { get; set; } = DataUnitsEnum.CubicMetresPerSec;
		public bool ActiveHigh { get; set; }

		public Pump()
		{
		}

		public Pump(float flowRate, DataUnitsEnum flowRateUnits, bool activeHigh)
		{
			FlowRate = flowRate;
			FlowRateUnits = flowRateUnits;
			ActiveHigh = activeHigh;
		}

		public string ActiveHighText { get { return ActiveHigh ? "Active high" : "Active low"; } }
	}

	/// <summary>An overflow sensor: the input's sense.</summary>
	public class OverflowSensor : DigitalApplication
	{
		public bool ActiveHigh { get; set; }

		public OverflowSensor()
		{
		}

		public OverflowSensor(bool activeHigh)
		{
			ActiveHigh = activeHigh;
		}
	}

	/// <summary>What an analogue input is used for; the values of the use are kept by the logger as a list (see Values).</summary>
	public class AnalogueApplication
	{
		/// <summary>The use's values in a fixed order, as sent to the logger.</summary>
		[System.ComponentModel.Browsable(false)]
		public virtual float[] Values { get { return new float[0]; } set { } }
	}

	/// <summary>A pressure measured straight from the transducer.</summary>
	public class PressureApplication : AnalogueApplication
	{
	}

	/// <summary>A rectangular weir: flow from the head over its crest.</summary>
	public class RectangularWeir : AnalogueApplication
	{
		public float Width { get; set; }
		public float CrestHeight { get; set; }
		public float MaxHead { get; set; }
		public float MinHead { get; set; }

		public RectangularWeir()
		{
		}

		public RectangularWeir(float width, float crestHeight, float maxHead, float minHead)
		{
			Width = width;
			CrestHeight = crestHeight;
			MaxHead = maxHead;
			MinHead = minHead;
		}

		[System.ComponentModel.Browsable(false)]
		public override float[] Values
		{
			get { return new float[] { Width, CrestHeight, MaxHead, MinHead }; }
			set { Width = value[0]; CrestHeight = value[1]; MaxHead = value[2]; MinHead = value[3]; }
		}
	}

	/// <summary>A rectangular weir with a notch narrower than its channel.</summary>
	public class ConstrictedRectangularWeir : AnalogueApplication
	{
		public float ChannelWidth { get; set; }
		public float NotchWidth { get; set; }
		public float CrestHeight { get; set; }
		public float MaxHead { get; set; }
		public float MinHead { get; set; }

		public ConstrictedRectangularWeir()
		{
		}

		public ConstrictedRectangularWeir(float channelWidth, float notchWidth, float crestHeight, float maxHead, float minHead)
		{
			ChannelWidth = channelWidth;
			NotchWidth = notchWidth;
			CrestHeight = crestHeight;
			MaxHead = maxHead;
			MinHead = minHead;
		}

		[System.ComponentModel.Browsable(false)]
		public override float[] Values
		{
			get { return new float[] { ChannelWidth, NotchWidth, CrestHeight, MaxHead, MinHead }; }
			set { ChannelWidth = value[0]; NotchWidth = value[1]; CrestHeight = value[2]; MaxHead = value[3]; MinHead = value[4]; }
		}
	}

	/// <summary>A V-notch weir.</summary>
	public class VNotchWeir : AnalogueApplication
	{
		public float ChannelWidth { get; set; }
		public float NotchAngle { get; set; }
		public float CrestHeight { get; set; }
		public float MaxHead { get; set; }
		public float MinHead { get; set; }

		public VNotchWeir()
		{
		}

		public VNotchWeir(float channelWidth, float notchAngle, float crestHeight, float maxHead, float minHead)
		{
			ChannelWidth = channelWidth;
			NotchAngle = notchAngle;
			CrestHeight = crestHeight;
			MaxHead = maxHead;
			MinHead = minHead;
		}

		[System.ComponentModel.Browsable(false)]
		public override float[] Values
		{
			get { return new float[] { ChannelWidth, NotchAngle, CrestHeight, MaxHead, MinHead }; }
			set { ChannelWidth = value[0]; NotchAngle = value[1]; CrestHeight = value[2]; MaxHead = value[3]; MinHead = value[4]; }
		}
	}

	/// <summary>A Venturi flume.</summary>
	public class VenturiChannel : AnalogueApplication
	{
		public float ChannelWidth { get; set; }
		public float CoeffInVel { get; set; }
		public float CoeffWallFric { get; set; }
		public float MaxHead { get; set; }
		public float MinHead { get; set; }

		public VenturiChannel()
		{
		}

		public VenturiChannel(float channelWidth, float coeffInVel, float coeffWallFric, float maxHead, float minHead)
		{
			ChannelWidth = channelWidth;
			CoeffInVel = coeffInVel;
			CoeffWallFric = coeffWallFric;
			MaxHead = maxHead;
			MinHead = minHead;
		}

		[System.ComponentModel.Browsable(false)]
		public override float[] Values
		{
			get { return new float[] { ChannelWidth, CoeffInVel, CoeffWallFric, MaxHead, MinHead }; }
			set { ChannelWidth = value[0]; CoeffInVel = value[1]; CoeffWallFric = value[2]; MaxHead = value[3]; MinHead = value[4]; }
		}
	}

	/// <summary>Flow from head by a table of heights and flows.</summary>
	public class LookupTable : AnalogueApplication
	{
		public const int MAX_ENTRIES = 24;

		public int Entries { get; set; }
		public DataUnitsType HeightUnits { get; set; } = new DataUnitsType(DataUnitsEnum.metres);
		public DataUnitsType FlowUnits { get; set; } = new DataUnitsType(DataUnitsEnum.lPerSecond);
		public float[] Height = new float[MAX_ENTRIES];
		public float[] Flow = new float[MAX_ENTRIES];

		/// <summary>The number of entries, then each height and flow.</summary>
		[System.ComponentModel.Browsable(false)]
		public override float[] Values
		{
			get
			{
				float[] values = new float[1 + 2 * Entries];
				values[0] = Entries;
				for (int i = 0; i < Entries; i++)
				{
					values[1 + 2 * i] = Height[i];
					values[2 + 2 * i] = Flow[i];
				}
				return values;
			}
			set
			{
				Entries = System.Math.Min((int)value[0], MAX_ENTRIES);
				for (int i = 0; i < Entries && 2 + 2 * i < value.Length; i++)
				{
					Height[i] = value[1 + 2 * i];
					Flow[i] = value[2 + 2 * i];
				}
			}
		}
	}

	/// <summary>Flow from head by A + B h + C h^2 + D h^N.</summary>
	public class PolynomialFormula : AnalogueApplication
	{
		public float A { get; set; }
		public float B { get; set; }
		public float C { get; set; }
		public float D { get; set; }
		public float N { get; set; }
		public float MaxHead { get; set; }
		public float MinHead { get; set; }

		public PolynomialFormula()
		{
		}

		public PolynomialFormula(float a, float b, float c, float d, float n, float maxHead, float minHead)
		{
			A = a;
			B = b;
			C = c;
			D = d;
			N = n;
			MaxHead = maxHead;
			MinHead = minHead;
		}

		[System.ComponentModel.Browsable(false)]
		public override float[] Values
		{
			get { return new float[] { A, B, C, D, N, MaxHead, MinHead }; }
			set { A = value[0]; B = value[1]; C = value[2]; D = value[3]; N = value[4]; MaxHead = value[5]; MinHead = value[6]; }
		}
	}
}
