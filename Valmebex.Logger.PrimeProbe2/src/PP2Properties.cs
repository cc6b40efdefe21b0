using System;
using System.Collections.Generic;
using System.Globalization;
using CommonLib;
using DalleRex.CommonData;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// The sensor's settings commands; each is a setting name on the wire (see PrimeProbe2Logger).
	/// </summary>
	public class PrimeProbe2Commands
	{
		public enum Commands
		{
			PipeDiameter, FlowUnits, FullScale, Velocity, Channel1Pulses, Channel2Pulses, Channel1PulseTime,
			CutOffThreshold, SkipThreshold, TimeConstant, EnergySaving, EmptyPipeDetection, AutomaticFactors,
			ProfileFactor, InsertionFactor, InsertionPosition, MaximumOutputFrequency, MeasureProfileType,
			Output1, Output2, DisplayUnits, ResetTotalisers, SensorModel, SerialNumber, Version, Batteries,
			CurrentFlow, CurrentTotal, WakeUp, Sleep, Shipping, ZeroEmptyPipe
		}
	}

	/// <summary>Which sensor a readback expects (NONE: whichever answers).</summary>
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
	/// (empty when the value is inside) and sets the flag to whether it is.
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
			a_blnInLimits = a_dblValue >= m_dblMin && a_dblValue <= m_dblMax;
			return a_blnInLimits ? string.Empty : string.Format("Value must be between {0} and {1}", m_dblMin, Math.Round(m_dblMax, 3));
		}

		public string CheckLimit(string a_strValue, ref bool a_blnInLimits)
		{
			double value;
			if (!double.TryParse(a_strValue, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
				value = double.NaN;
			return CheckLimit(value, ref a_blnInLimits);
		}
	}

	/// <summary>
	/// The settings of one PrimeProbe 2 / PrimeMag sensor, as read back or as about to be programmed.
	/// With AutomaticFactors the profile and insertion factors follow the pipe and the insertion
	/// position; otherwise they are the values set.
	/// </summary>
	public class PP2Properties
	{
		/// <summary>The probe's rod diameter in mm, which blocks part of the pipe it is inserted in.</summary>
		public const double PROBE_DIAMETER = 16.0;

		public int PipeDiameter = 100;
		public Unit FlowUnits = FlowUnit.GetUnit(FlowUnit.Units.L_S);
		public DataUnitsType PipeDiameterDisplayUnits;
		public double FullScale;
		public double Velocity;
		public double Channel1Pulses;
		public double Channel2Pulses;
		public Duration Channel1PulseTime = PulseDuration.Durations[0];
		public Duration Channel2PulseTime = PulseDuration.Durations[0];
		public double CutOffThreshold;
		public double SkipThreshold;
		public double TimeConstant;
		public bool EnergySaving;
		public bool EmptyPipeDetection;
		public bool AutomaticFactors = true;
		public SensorInsertion InsertionPosition = SensorInsertion.GetPositions()[0];
		public MeasureProfile MeasureProfile = MeasureProfile.GetCharacteristics()[0];
		public LoggerType MaximumOutputFrequency = new LoggerType(LoggerInfo.eType.LoggerType1Hz);
		public Outputs Output1 = Outputs.GetOutputs3_40()[1];
		public Outputs Output2 = Outputs.GetOutputs3_40()[0];
		public bool ResetTotalisers;
		public List<int> Batteries = new List<int>();

		private double m_dblProfileFactor = 1.0;
		private double m_dblInsertionFactor = 1.0;

		public Limit limitPipeDiameter = new Limit(10, 5000);
		public Limit limitProfilingFactor = new Limit(0.1, 2.0);
		public Limit limitTimeConstant = new Limit(1, 60);
		public Limit limit331TimeConstant = new Limit(0, 999);
		public Limit limitSkipThreshold = new Limit(0, 999);
		public Limit limitCutOffThreshold = new Limit(0, 10);
		public Limit limitPulseValue = new Limit(0.001, 100000);

		/// <summary>The full scale flow may not exceed the flow at the probe's greatest velocity (5 m/s) in this pipe.</summary>
		public Limit FullScaleLimit
		{
			get { return new Limit(0, FlowUnit.GetUnit(FlowUnit.Units.L_S).ConvertTo(PrimeProbe2Logger.FlowAt(PipeDiameter, 5.0), FlowUnits)); }
		}

		/// <summary>Mean over measured velocity: about 0.9 on the centre line, 1.0 at an eighth of the diameter.</summary>
		public double ProfileFactor
		{
			get { return AutomaticFactors ? (InsertionPosition.Value == SensorInsertion.Position.Centre ? 0.9 : 1.0) : m_dblProfileFactor; }
			set { m_dblProfileFactor = value; }
		}

		/// <summary>Corrects for the part of the pipe the inserted rod blocks (rod diameter times insertion depth).</summary>
		public double InsertionFactor
		{
			get
			{
				if (!AutomaticFactors)
					return m_dblInsertionFactor;
				if (PipeDiameter <= 0)
					return 1.0;
				double depth = InsertionPosition.Value == SensorInsertion.Position.Centre ? PipeDiameter / 2.0 : PipeDiameter / 8.0;
				double blocked = PROBE_DIAMETER * depth / (Math.PI * PipeDiameter * PipeDiameter / 4.0);
				return Math.Round(1.0 - blocked, 4);
			}
			set { m_dblInsertionFactor = value; }
		}

		public void ResetVelocity()
		{
			Velocity = 0;
		}

		public PP2Properties Clone()
		{
			PP2Properties copy = (PP2Properties)MemberwiseClone();
			copy.Batteries = new List<int>(Batteries);
			return copy;
		}

		/// <summary>The settings that differ from a_Other (what was programmed against what was read back).</summary>
		public List<ChangeInfo> EqualTo(PP2Properties a_Other)
		{
			List<ChangeInfo> changes = new List<ChangeInfo>();
			Compare(changes, PrimeProbe2Commands.Commands.PipeDiameter, PipeDiameter, a_Other.PipeDiameter);
			Compare(changes, PrimeProbe2Commands.Commands.FlowUnits, FlowUnits.Name, a_Other.FlowUnits.Name);
			Compare(changes, PrimeProbe2Commands.Commands.FullScale, FullScale, a_Other.FullScale);
			Compare(changes, PrimeProbe2Commands.Commands.Channel1Pulses, Channel1Pulses, a_Other.Channel1Pulses);
			Compare(changes, PrimeProbe2Commands.Commands.Channel2Pulses, Channel2Pulses, a_Other.Channel2Pulses);
			Compare(changes, PrimeProbe2Commands.Commands.Channel1PulseTime, Channel1PulseTime.Info, a_Other.Channel1PulseTime.Info);
			Compare(changes, PrimeProbe2Commands.Commands.CutOffThreshold, CutOffThreshold, a_Other.CutOffThreshold);
			Compare(changes, PrimeProbe2Commands.Commands.SkipThreshold, SkipThreshold, a_Other.SkipThreshold);
			Compare(changes, PrimeProbe2Commands.Commands.TimeConstant, TimeConstant, a_Other.TimeConstant);
			Compare(changes, PrimeProbe2Commands.Commands.EnergySaving, EnergySaving, a_Other.EnergySaving);
			Compare(changes, PrimeProbe2Commands.Commands.EmptyPipeDetection, EmptyPipeDetection, a_Other.EmptyPipeDetection);
			Compare(changes, PrimeProbe2Commands.Commands.AutomaticFactors, AutomaticFactors, a_Other.AutomaticFactors);
			Compare(changes, PrimeProbe2Commands.Commands.ProfileFactor, ProfileFactor, a_Other.ProfileFactor);
			Compare(changes, PrimeProbe2Commands.Commands.InsertionFactor, InsertionFactor, a_Other.InsertionFactor);
			Compare(changes, PrimeProbe2Commands.Commands.InsertionPosition, InsertionPosition.Name, a_Other.InsertionPosition.Name);
			Compare(changes, PrimeProbe2Commands.Commands.MeasureProfileType, MeasureProfile.Name, a_Other.MeasureProfile.Name);
			Compare(changes, PrimeProbe2Commands.Commands.MaximumOutputFrequency, MaximumOutputFrequency.CurrentLogger.Name, a_Other.MaximumOutputFrequency.CurrentLogger.Name);
			Compare(changes, PrimeProbe2Commands.Commands.Output1, Output1.Description, a_Other.Output1.Description);
			Compare(changes, PrimeProbe2Commands.Commands.Output2, Output2.Description, a_Other.Output2.Description);
			return changes;
		}

		private static void Compare(List<ChangeInfo> a_Changes, PrimeProbe2Commands.Commands a_Command, object a_Expected, object a_Actual)
		{
			bool equal = a_Expected is double ? Math.Abs((double)a_Expected - (double)a_Actual) <= 1e-9 * Math.Max(1.0, Math.Abs((double)a_Expected)) : a_Expected.Equals(a_Actual);
			if (!equal)
				a_Changes.Add(new ChangeInfo(a_Command, string.Format("{0}: programmed {1}, read back {2}", a_Command, a_Expected, a_Actual)));
		}
	}
}
