using System;
using System.Collections.Generic;
using System.Globalization;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// The sensor's settings commands; each is a two-letter code on the wire (see PrimeProbe2Logger).
	/// </summary>
	public class PrimeProbe2Commands
	{
		public enum Commands
		{
			PipeDiameter, FlowUnits, FullScale, Velocity, Channel1Pulses, Channel2Pulses, Channel1PulseTime,
			CutOffThreshold, SkipThreshold, TimeConstant, EnergySaving, EmptyPipeDetection, AutomaticFactors,
			ProfileFactor, InsertionFactor, InsertionPosition, MaximumOutputFrequency, MeasureProfileType,
			Output1, Output2, SensorModel, SerialNumber, Version, Batteries, WakeUp, Sleep, Shipping, ZeroEmptyPipe
		}
	}

	/// <summary>Which sensor a readback expects.</summary>
	public enum SensorModel
	{
		NONE, pp2, PRIMAIR
	}

	/// <summary>One setting that differs between what was programmed and what was read back.</summary>
	public class ChangeInfo
	{
		public PrimeProbe2Commands.Commands Command;
		public string Message;

		public ChangeInfo(PrimeProbe2Commands.Commands a_Command, string a_strMessage)
		{
			Command = a_Command;
			Message = a_strMessage;
		}
	}

	/// <summary>
	/// A setting's allowed range. CheckLimit returns the error text for the page's error provider
	/// (empty when the value is inside) and clears the flag when it is not.
	/// </summary>
	public class Limit
	{
		private double m_dblMin;
		private double m_dblMax;

		public Limit(double a_dblMin, double a_dblMax)
		{
			m_dblMin = a_dblMin;
			m_dblMax = a_dblMax;
		}

		public string CheckLimit(double a_dblValue, ref bool a_blnInLimits)
		{
			if (a_dblValue >= m_dblMin && a_dblValue <= m_dblMax)
				return string.Empty;
			a_blnInLimits = false;
			return string.Format("Value must be between {0} and {1}", m_dblMin, m_dblMax);
		}

		public string CheckLimit(string a_strValue, ref bool a_blnInLimits)
		{
			double value;
			if (!double.TryParse(a_strValue, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
			{
				a_blnInLimits = false;
				return string.Format("Value must be between {0} and {1}", m_dblMin, m_dblMax);
			}
			return CheckLimit(value, ref a_blnInLimits);
		}
	}

	/// <summary>
	/// The settings of one PrimeProbe 2 / PrimeMag sensor, as read back or as about to be programmed.
	/// </summary>
	public class PP2Properties
	{
		public int PipeDiameter = 100;
		public Unit FlowUnits = FlowUnit.GetUnit(FlowUnit.Units.L_S);
		public double FullScale;
		public double Velocity;
		public double Channel1Pulses;
		public double Channel2Pulses;
		public double CutOffThreshold;
		public double SkipThreshold;
		public double TimeConstant;
		public bool EnergySaving;
		public bool EmptyPipeDetection;
		public bool AutomaticFactors = true;
		public double ProfileFactor = 1.0;
		public double InsertionFactor = 1.0;
		public bool ResetTotalisers;
		public bool ResetVelocity;
		public int[] Batteries = new int[0];

		public Limit limitPipeDiameter = new Limit(10, 5000);
		public Limit limitProfilingFactor = new Limit(0.1, 2.0);
		public Limit limitTimeConstant = new Limit(1, 60);
		public Limit limit331TimeConstant = new Limit(0, 999);
		public Limit limitSkipThreshold = new Limit(0, 100);

		/// <summary>The full scale flow may not exceed the flow at the probe's greatest velocity (5 m/s) in this pipe.</summary>
		public Limit FullScaleLimit
		{
			get { return new Limit(0, FlowUnit.GetUnit(FlowUnit.Units.L_S).ConvertTo(PrimeProbe2Logger.FlowAt(PipeDiameter, 5.0), FlowUnits)); }
		}

		public PP2Properties Clone()
		{
			PP2Properties copy = (PP2Properties)MemberwiseClone();
			copy.Batteries = (int[])Batteries.Clone();
			return copy;
		}

		/// <summary>The settings that differ from a_Other (what was programmed against what was read back).</summary>
		public List<ChangeInfo> EqualTo(PP2Properties a_Other)
		{
			List<ChangeInfo> changes = new List<ChangeInfo>();
			Compare(changes, PrimeProbe2Commands.Commands.PipeDiameter, PipeDiameter, a_Other.PipeDiameter);
			Compare(changes, PrimeProbe2Commands.Commands.FlowUnits, FlowUnits.Abreviation, a_Other.FlowUnits.Abreviation);
			Compare(changes, PrimeProbe2Commands.Commands.FullScale, FullScale, a_Other.FullScale);
			Compare(changes, PrimeProbe2Commands.Commands.Channel1Pulses, Channel1Pulses, a_Other.Channel1Pulses);
			Compare(changes, PrimeProbe2Commands.Commands.Channel2Pulses, Channel2Pulses, a_Other.Channel2Pulses);
			Compare(changes, PrimeProbe2Commands.Commands.CutOffThreshold, CutOffThreshold, a_Other.CutOffThreshold);
			Compare(changes, PrimeProbe2Commands.Commands.SkipThreshold, SkipThreshold, a_Other.SkipThreshold);
			Compare(changes, PrimeProbe2Commands.Commands.TimeConstant, TimeConstant, a_Other.TimeConstant);
			Compare(changes, PrimeProbe2Commands.Commands.EnergySaving, EnergySaving, a_Other.EnergySaving);
			Compare(changes, PrimeProbe2Commands.Commands.EmptyPipeDetection, EmptyPipeDetection, a_Other.EmptyPipeDetection);
			return changes;
		}

		private static void Compare(List<ChangeInfo> a_Changes, PrimeProbe2Commands.Commands a_Command, object a_Expected, object a_Actual)
		{
			if (!a_Expected.Equals(a_Actual))
				a_Changes.Add(new ChangeInfo(a_Command, string.Format("{0}: programmed {1}, read back {2}", a_Command, a_Expected, a_Actual)));
		}
	}
}
