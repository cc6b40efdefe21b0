using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using CommonLib;
using Valmebex.Measure;
using Valmebex.SerialComms;

namespace Valmebex.Logger.PrimeProbe2
{
	/// <summary>
	/// A PrimeProbe 2 or PrimeMag sensor on a serial line (or a serial device server, host:port).
	/// Each setting is a text line: "Name?" reads it, "Name=value" writes it; the sensor answers
	/// with the value, "OK" or "ER".
	/// </summary>
	public class PrimeProbe2Logger
	{
		public enum ReadBackResult
		{
			Success, Failed, SNUnmatch,
			// The spellings the 018 forms use for the same results.
			Ok = Success, ReadBackOK = Success, WrongSensor = SNUnmatch
		}

		/// <summary>The sensor's model and firmware version, as it reports them.</summary>
		public class SensorVersion
		{
			public string LoggerType = string.Empty;
			public double Version;
		}

		/// <summary>A setting's write result; CheckReturn records a failed write under the step's name.</summary>
		public class SetResult
		{
			private PrimeProbe2Logger m_Logger;
			private bool m_blnOK;

			public SetResult(PrimeProbe2Logger a_Logger, bool a_blnOK)
			{
				m_Logger = a_Logger;
				m_blnOK = a_blnOK;
			}

			public bool CheckReturn(string a_strStep)
			{
				if (!m_blnOK)
					m_Logger.ErrorMessages.Add(a_strStep);
				return m_blnOK;
			}
		}

		public event ProgressUpdateEvent UpdateProgress;

		private SerialPort m_SerialPort = new SerialPort();
		private PP2Properties m_Properties = new PP2Properties();
		private SensorVersion m_Version = new SensorVersion();
		private string m_strSerialNumber = string.Empty;
		private List<string> m_ErrorMessages = new List<string>();

		public PrimeProbe2Logger(SerialPortSettings a_Settings)
		{
			m_SerialPort.Settings = a_Settings;
			m_SerialPort.OutgoingStringTerminator = "\r";
			m_SerialPort.IncomingStringTerminator = "\r";
		}

		public SerialPort SerialPort { get { return m_SerialPort; } }
		public PP2Properties Properties { get { return m_Properties; } set { m_Properties = value; } }
		public SensorVersion Version { get { return m_Version; } }
		public string SerialNumber { get { return m_strSerialNumber; } }
		public List<string> ErrorMessages { get { return m_ErrorMessages; } }

		public bool IsVersion3_10orGreater() { return m_Version.Version >= 3.10; }
		public bool IsVersion3_31orGreater() { return m_Version.Version >= 3.31; }
		public bool IsVersion3_40orGreater() { return m_Version.Version >= 3.40; }

		#region Link

		public bool Connect(Form a_Owner, int a_intPort)
		{
			m_ErrorMessages.Clear();
			if (!m_SerialPort.IsOpen && !m_SerialPort.Connect(a_Owner, a_intPort))
			{
				m_ErrorMessages.Add("Cannot open the port to the sensor");
				return false;
			}
			m_strSerialNumber = Query(PrimeProbe2Commands.Commands.SerialNumber);
			string[] version = (Query(PrimeProbe2Commands.Commands.Version) ?? string.Empty).Split(' ');
			if (m_strSerialNumber == null || version.Length < 2)
			{
				m_ErrorMessages.Add("The sensor does not answer");
				Disconnect();
				return false;
			}
			m_Version.LoggerType = version[0];
			m_Version.Version = double.Parse(version[1], CultureInfo.InvariantCulture);
			return true;
		}

		public void Disconnect()
		{
			m_SerialPort.Disconnect();
		}

		private string Query(PrimeProbe2Commands.Commands a_Command)
		{
			return Exchange(a_Command + "?");
		}

		private bool Write(PrimeProbe2Commands.Commands a_Command, object a_Value)
		{
			string value = Convert.ToString(a_Value, CultureInfo.InvariantCulture);
			return Exchange(a_Command + "=" + value) == "OK";
		}

		private string Exchange(string a_strRequest)
		{
			try
			{
				m_SerialPort.FlushPort();
				m_SerialPort.SendString(a_strRequest);
				string answer = m_SerialPort.ReadString();
				return answer == null ? null : answer.Trim();
			}
			catch (Exception e)
			{
				m_ErrorMessages.Add(e.Message);
				return null;
			}
		}

		private double QueryDouble(PrimeProbe2Commands.Commands a_Command)
		{
			double value;
			double.TryParse(Query(a_Command), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			return value;
		}

		#endregion

		#region Single settings

		public int GetPipeDiameter() { return (int)QueryDouble(PrimeProbe2Commands.Commands.PipeDiameter); }
		public SetResult SetPipeDiameter(int a_intDiameter) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.PipeDiameter, a_intDiameter)); }
		public int GetSensorModel() { return (int)QueryDouble(PrimeProbe2Commands.Commands.SensorModel); }
		public Unit GetFlowUnits() { return FlowUnit.GetUnit((FlowUnit.Units)(int)QueryDouble(PrimeProbe2Commands.Commands.FlowUnits)); }
		public SetResult SetFlowUnits(Unit a_Unit) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.FlowUnits, Convert.ToInt32(a_Unit.GetUnit()))); }
		public bool GetEnergySaving() { return QueryDouble(PrimeProbe2Commands.Commands.EnergySaving) != 0; }
		public SetResult SetEnergySaving(bool a_blnOn) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.EnergySaving, a_blnOn ? 1 : 0)); }
		public SetResult SetFlowRateFullScale1(double a_dblFlow) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.FullScale, a_dblFlow)); }
		public SetResult SetChannel1PulseValue(double a_dblFcal) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.Channel1Pulses, a_dblFcal)); }
		public SetResult SetChannel2PulseValue(double a_dblFcal) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.Channel2Pulses, a_dblFcal)); }
		public SetResult SetCutOffThreshold(double a_dblValue) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.CutOffThreshold, a_dblValue)); }
		public SetResult SetSkipThreshold(double a_dblValue) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.SkipThreshold, a_dblValue)); }
		public SetResult SetTimeConstant(double a_dblValue) { return new SetResult(this, Write(PrimeProbe2Commands.Commands.TimeConstant, a_dblValue)); }

		/// <summary>Wake up, sleep, shipping mode and zero empty-pipe calibration: one command each.</summary>
		public bool Send(PrimeProbe2Commands.Commands a_Command)
		{
			return Write(a_Command, 1);
		}

		#endregion

		#region Whole sensor

		/// <summary>Reads every setting into Properties; a_Model is the sensor the form is for.</summary>
		public ReadBackResult ReadAll(Form a_Owner, SensorModel a_Model)
		{
			ProgressUpdate.SetMax(UpdateProgress, this, 12);
			ProgressUpdate.SetText(UpdateProgress, this, "Reading");
			if (!Connect(a_Owner, m_SerialPort.Settings.PortNumber))
				return ReadBackResult.Failed;
			try
			{
				if (a_Model != SensorModel.NONE && (SensorModel)GetSensorModelCode() != a_Model)
					return ReadBackResult.SNUnmatch;
				PP2Properties p = new PP2Properties();
				p.PipeDiameter = GetPipeDiameter();
				p.FlowUnits = GetFlowUnits();
				p.FullScale = QueryDouble(PrimeProbe2Commands.Commands.FullScale);
				p.Channel1Pulses = QueryDouble(PrimeProbe2Commands.Commands.Channel1Pulses);
				p.Channel2Pulses = QueryDouble(PrimeProbe2Commands.Commands.Channel2Pulses);
				p.CutOffThreshold = QueryDouble(PrimeProbe2Commands.Commands.CutOffThreshold);
				p.SkipThreshold = QueryDouble(PrimeProbe2Commands.Commands.SkipThreshold);
				p.TimeConstant = QueryDouble(PrimeProbe2Commands.Commands.TimeConstant);
				p.EnergySaving = GetEnergySaving();
				p.EmptyPipeDetection = QueryDouble(PrimeProbe2Commands.Commands.EmptyPipeDetection) != 0;
				p.Velocity = CalculateVelocity(p.PipeDiameter, p.FlowUnits.ConvertTo(p.FullScale, FlowUnit.GetUnit(FlowUnit.Units.L_S)));
				m_Properties = p;
				ProgressUpdate.SetValue(UpdateProgress, this, 12);
				return m_ErrorMessages.Count == 0 ? ReadBackResult.Success : ReadBackResult.Failed;
			}
			finally
			{
				Disconnect();
			}
		}

		private int GetSensorModelCode()
		{
			return GetSensorModel() == 16 ? (int)SensorModel.pp2 : (int)SensorModel.PRIMAIR;
		}

		/// <summary>Writes Properties to the sensor, only if it is still the one with serial number a_strSerial.</summary>
		public bool ProgramAll(Form a_Owner, string a_strSerial)
		{
			ProgressUpdate.SetMax(UpdateProgress, this, 10);
			ProgressUpdate.SetText(UpdateProgress, this, "Programming");
			if (!Connect(a_Owner, m_SerialPort.Settings.PortNumber))
				return false;
			try
			{
				if (m_strSerialNumber != a_strSerial)
				{
					m_ErrorMessages.Add("This is not the sensor that was read back");
					return false;
				}
				PP2Properties p = m_Properties;
				bool ok = SetPipeDiameter(p.PipeDiameter).CheckReturn("Pipe diameter")
					& SetFlowUnits(p.FlowUnits).CheckReturn("Flow units")
					& SetFlowRateFullScale1(p.FullScale).CheckReturn("Full scale")
					& SetChannel1PulseValue(p.Channel1Pulses).CheckReturn("Channel 1 pulse value")
					& SetChannel2PulseValue(p.Channel2Pulses).CheckReturn("Channel 2 pulse value")
					& SetCutOffThreshold(p.CutOffThreshold).CheckReturn("Cut off threshold")
					& SetSkipThreshold(p.SkipThreshold).CheckReturn("Skip threshold")
					& SetTimeConstant(p.TimeConstant).CheckReturn("Time constant")
					& SetEnergySaving(p.EnergySaving).CheckReturn("Energy saving")
					& new SetResult(this, Write(PrimeProbe2Commands.Commands.EmptyPipeDetection, p.EmptyPipeDetection ? 1 : 0)).CheckReturn("Empty pipe detection");
				ProgressUpdate.SetValue(UpdateProgress, this, 10);
				return ok;
			}
			finally
			{
				Disconnect();
			}
		}

		#endregion

		#region Calculations

		/// <summary>Flow in l/s through a pipe of a_dblDiameter mm at a_dblVelocity m/s.</summary>
		public static double FlowAt(double a_dblDiameter, double a_dblVelocity)
		{
			double radius = a_dblDiameter / 2000.0;
			return Math.PI * radius * radius * a_dblVelocity * 1000.0;
		}

		public double CalculateFlow(double a_dblDiameter, double a_dblVelocity)
		{
			return FlowAt(a_dblDiameter, a_dblVelocity);
		}

		/// <summary>Velocity in m/s for a_dblFlow l/s through a pipe of a_dblDiameter mm.</summary>
		public double CalculateVelocity(double a_dblDiameter, double a_dblFlow)
		{
			double perVelocity = FlowAt(a_dblDiameter, 1.0);
			return perVelocity == 0 ? 0 : a_dblFlow / perVelocity;
		}

		/// <summary>Litres per pulse so that a_dblFlow l/s gives a_dblFrequency pulses per second.</summary>
		public double CalculateFcal(double a_dblFlow, double a_dblFrequency)
		{
			return a_dblFrequency == 0 ? 0 : a_dblFlow / a_dblFrequency;
		}

		#endregion
	}
}
