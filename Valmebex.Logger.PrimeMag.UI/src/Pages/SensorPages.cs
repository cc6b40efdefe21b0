using System;
using System.Drawing;
using System.Windows.Forms;
using CommonLib;
using DalleRex.CommonData;
using Valmebex.Logger.PrimeProbe2;
using Valmebex.Measure;

namespace Valmebex.Logger.PrimeMag.UI
{
	/// <summary>The pipe and where the sensor sits in it.</summary>
	public class Sensor : AdvPage
	{
		public Sensor(PrimeProbe2Logger a_PP2Logger) : base(a_PP2Logger, "srSensor")
		{
			AddNumber(resourceManager.GetString("srPipeDiameter"), PrimeProbe2Commands.Commands.PipeDiameter, "F0", p => p.PipeDiameter, (p, v) => p.PipeDiameter = (int)v, p => p.limitPipeDiameter);
			AddChoice(resourceManager.GetString("srSensorInsertion"), PrimeProbe2Commands.Commands.InsertionPosition, SensorInsertion.GetPositions(), p => p.InsertionPosition, (p, v) => p.InsertionPosition = (SensorInsertion)v);
		}
	}

	/// <summary>The flow units, the full scale flow and the velocity it is reached at.</summary>
	public class Scales : AdvPage
	{
		public Scales(PrimeProbe2Logger a_PP2Logger) : base(a_PP2Logger, "srScales")
		{
			FlowUnit[] units = FlowUnit.GetUnits();
			AddChoice(resourceManager.GetString("srFlowUnits"), PrimeProbe2Commands.Commands.FlowUnits, units, p => Array.Find(units, u => u.Name == p.FlowUnits.Name), (p, v) => p.FlowUnits = (Unit)v);
			AddNumber(resourceManager.GetString("srFullScale"), PrimeProbe2Commands.Commands.FullScale, "G", p => p.FullScale, (p, v) => p.FullScale = v, p => p.FullScaleLimit);
			AddNumber(resourceManager.GetString("srVelocity"), PrimeProbe2Commands.Commands.Velocity, "F3", p => p.Velocity, (p, v) => p.Velocity = v, p => new Limit(0, 5));
		}
	}

	/// <summary>How the sensor measures: damping, spike filter, low-flow cut-off and measuring interval.</summary>
	public class Measure : AdvPage
	{
		public Measure(PrimeProbe2Logger a_PP2Logger) : base(a_PP2Logger, "srMeasure")
		{
			AddNumber(resourceManager.GetString("srTimeConstant"), PrimeProbe2Commands.Commands.TimeConstant, "G", p => p.TimeConstant, (p, v) => p.TimeConstant = v,
				p => m_PP2Logger.IsVersion3_31orGreater() ? p.limit331TimeConstant : p.limitTimeConstant);
			AddNumber(resourceManager.GetString("srSkipThreshold"), PrimeProbe2Commands.Commands.SkipThreshold, "G", p => p.SkipThreshold, (p, v) => p.SkipThreshold = v, p => p.limitSkipThreshold);
			AddNumber(resourceManager.GetString("srCutOff"), PrimeProbe2Commands.Commands.CutOffThreshold, "G", p => p.CutOffThreshold, (p, v) => p.CutOffThreshold = v, p => p.limitCutOffThreshold);
			AddChoice(resourceManager.GetString("srMeasureProfile"), PrimeProbe2Commands.Commands.MeasureProfileType, MeasureProfile.GetCharacteristics(), p => p.MeasureProfile, (p, v) => p.MeasureProfile = (MeasureProfile)v);
			AddCheck(resourceManager.GetString("srEnergySaving"), PrimeProbe2Commands.Commands.EnergySaving, p => p.EnergySaving, (p, v) => p.EnergySaving = v);
			AddCheck(resourceManager.GetString("srEmptyPipeDetection"), PrimeProbe2Commands.Commands.EmptyPipeDetection, p => p.EmptyPipeDetection, (p, v) => p.EmptyPipeDetection = v);
		}
	}

	/// <summary>What the two outputs give and how the pulses are scaled.</summary>
	public class OutputsCtrl : AdvPage
	{
		public OutputsCtrl(PrimeProbe2Logger a_PP2Logger) : base(a_PP2Logger, "srOutputs")
		{
			AddChoice(resourceManager.GetString("srOutput1"), PrimeProbe2Commands.Commands.Output1, Outputs.GetOutputs3_40(), p => p.Output1, (p, v) => p.Output1 = (Outputs)v);
			AddChoice(resourceManager.GetString("srOutput2"), PrimeProbe2Commands.Commands.Output2, Outputs.GetOutputs3_40(), p => p.Output2, (p, v) => p.Output2 = (Outputs)v);
			AddNumber(resourceManager.GetString("srChannel1Pulses"), PrimeProbe2Commands.Commands.Channel1Pulses, "G", p => p.Channel1Pulses, (p, v) => p.Channel1Pulses = v, p => p.limitPulseValue);
			AddNumber(resourceManager.GetString("srChannel2Pulses"), PrimeProbe2Commands.Commands.Channel2Pulses, "G", p => p.Channel2Pulses, (p, v) => p.Channel2Pulses = v, p => p.limitPulseValue);
			AddChoice(resourceManager.GetString("srPulseDuration"), PrimeProbe2Commands.Commands.Channel1PulseTime, PulseDuration.Durations, p => p.Channel1PulseTime, (p, v) => p.Channel1PulseTime = p.Channel2PulseTime = (Duration)v);
			AddChoice(resourceManager.GetString("srMaxFrequency"), PrimeProbe2Commands.Commands.MaximumOutputFrequency, LoggerType.M_arLoggers, p => p.MaximumOutputFrequency.CurrentLogger, (p, v) => p.MaximumOutputFrequency = new LoggerType(((LoggerInfo)v).CurrentType));
		}
	}

	/// <summary>The units the sensor's display shows, its current flow and total, and resetting the totalisers.</summary>
	public class Display : AdvPage
	{
		private Label lblCurrent = new Label();

		public Display(PrimeProbe2Logger a_PP2Logger) : base(a_PP2Logger, "srDisplay")
		{
			DataUnitsType[] units = { new DataUnitsType(DataUnitsEnum.mm), new DataUnitsType(DataUnitsEnum.inches) };
			AddChoice(resourceManager.GetString("srDisplayUnits"), PrimeProbe2Commands.Commands.DisplayUnits, units,
				p => Array.Find(units, u => p.PipeDiameterDisplayUnits != null && u.DataUnitsEnum == p.PipeDiameterDisplayUnits.DataUnitsEnum), (p, v) => p.PipeDiameterDisplayUnits = (DataUnitsType)v);
			AddReset(resourceManager.GetString("srResetTotalisers"), (p, v) => p.ResetTotalisers |= v);
			Button btnCurrent = new Button();
			btnCurrent.Text = resourceManager.GetString("srCurrentValues");
			btnCurrent.SetBounds(8, m_intTop, 170, 24);
			btnCurrent.Click += delegate { ShowCurrentValues(); };
			lblCurrent.SetBounds(184, m_intTop + 4, 240, 40);
			Controls.Add(btnCurrent);
			Controls.Add(lblCurrent);
		}

		private void ShowCurrentValues()
		{
			double total;
			double flow = m_PP2Logger.ReadCurrentFlow(FindForm(), out total);
			lblCurrent.Text = double.IsNaN(flow) ? string.Join("\r\n", m_PP2Logger.ErrorMessages.ToArray())
				: string.Format("{0}: {1:F3} {2}\r\n{3}: {4:F1}", resourceManager.GetString("srCurrentFlow"), flow, m_PP2Logger.Properties.FlowUnits.Abreviation, resourceManager.GetString("srCurrentTotals"), total);
		}
	}

	/// <summary>
	/// The profile and insertion factors (automatic from the pipe and insertion, or typed in) and the
	/// flow profile: while Profile is ticked the current flow is read every second and drawn, so the
	/// flow can be watched as the probe is moved across the pipe.
	/// </summary>
	public class ProfileFactors : AdvPage
	{
		private ProfileGraph graph = new ProfileGraph();
		private Timer timer = new Timer();
		private TextBox txtProfileFactor;
		private TextBox txtInsertionFactor;

		public ProfileFactors(PrimeProbe2Logger a_PP2Logger) : base(a_PP2Logger, "srProfileFactors")
		{
			CheckBox chkAutomatic = AddCheck(resourceManager.GetString("srAutomaticFactors"), PrimeProbe2Commands.Commands.AutomaticFactors, p => p.AutomaticFactors, (p, v) => p.AutomaticFactors = v);
			txtProfileFactor = AddNumber(resourceManager.GetString("srProfileFactor"), PrimeProbe2Commands.Commands.ProfileFactor, "F4", p => p.ProfileFactor, (p, v) => p.ProfileFactor = v, p => p.limitProfilingFactor);
			txtInsertionFactor = AddNumber(resourceManager.GetString("srInsertionFactor"), PrimeProbe2Commands.Commands.InsertionFactor, "F4", p => p.InsertionFactor, (p, v) => p.InsertionFactor = v, p => p.limitProfilingFactor);
			chkAutomatic.CheckedChanged += delegate { txtProfileFactor.Enabled = txtInsertionFactor.Enabled = !chkAutomatic.Checked; };
			CheckBox chkProfile = new CheckBox();
			chkProfile.Text = resourceManager.GetString("srProfile");
			chkProfile.SetBounds(8, m_intTop, 170, 22);
			chkProfile.CheckedChanged += delegate { timer.Enabled = chkProfile.Checked; };
			graph.SetBounds(8, m_intTop + 26, 420, 160);
			graph.Values = new double[60];
			graph.ClearGraph();
			timer.Interval = 1000;
			timer.Tick += delegate { AddCurrentFlow(); };
			Controls.Add(chkProfile);
			Controls.Add(graph);
		}

		private void AddCurrentFlow()
		{
			double total;
			double flow = m_PP2Logger.ReadCurrentFlow(FindForm(), out total);
			if (double.IsNaN(flow))
				return;
			if (flow > graph.Max)
				graph.Max = Math.Ceiling(flow);
			graph.AddValue(flow);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				timer.Dispose();
			base.Dispose(disposing);
		}
	}
}
