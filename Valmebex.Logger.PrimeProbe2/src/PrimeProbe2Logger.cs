using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using CommonLib;
using DalleRex.CommonData;
using DalleRex.CommonLib;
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
			Success, Failed, WrongSensor,
			// The spellings the 018 forms use for the same results.
			Ok = Success, ReadBackOK = Success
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
		public bool IsVersion3_20orGreater() { return m_Version.Version >= 3.20; }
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

		/// <summary>Connects, runs a_Work on the open link and disconnects; a_Failed when the sensor cannot be reached.</summary>
		private T OnLink<T>(Form a_Owner, T a_Failed, Func<T> a_Work)
		{
			if (!Connect(a_Owner, m_SerialPort.Settings.PortNumber))
				return a_Failed;
			try
			{
				return a_Work();
			}
			finally
			{
				Disconnect();
			}
		}

		private string Query(PrimeProbe2Commands.Commands a_Command)
		{
			return Exchange(a_Command + "?");
		}

		private bool Write(PrimeProbe2Commands.Commands a_Command, object a_Value)
		{
			string value = a_Value is double ? ((double)a_Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(a_Value, CultureInfo.InvariantCulture);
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

		private int QueryInt(PrimeProbe2Commands.Commands a_Command) { return (int)QueryDouble(a_Command); }
		private SetResult Set(PrimeProbe2Commands.Commands a_Command, object a_Value) { return new SetResult(this, Write(a_Command, a_Value)); }

		public int GetPipeDiameter() { return QueryInt(PrimeProbe2Commands.Commands.PipeDiameter); }
		public SetResult SetPipeDiameter(int a_intDiameter) { return Set(PrimeProbe2Commands.Commands.PipeDiameter, a_intDiameter); }
		/// <summary>16 for a PrimeProbe 2, 32 for a PrimeMag.</summary>
		public int GetSensorModel() { return QueryInt(PrimeProbe2Commands.Commands.SensorModel); }
		public SensorInsertion GetSensorInsertionPosition() { return SensorInsertion.Get(QueryInt(PrimeProbe2Commands.Commands.InsertionPosition)); }
		public SetResult SetSensorInsertionPosition(SensorInsertion.Position a_Position) { return Set(PrimeProbe2Commands.Commands.InsertionPosition, (int)a_Position); }
		public Unit GetFlowUnits() { return FlowUnit.GetUnit((FlowUnit.Units)QueryInt(PrimeProbe2Commands.Commands.FlowUnits)); }
		public SetResult SetFlowUnits(Unit a_Unit) { return Set(PrimeProbe2Commands.Commands.FlowUnits, Convert.ToInt32(a_Unit.GetUnit())); }
		public bool GetEnergySaving() { return QueryInt(PrimeProbe2Commands.Commands.EnergySaving) != 0; }
		public SetResult SetEnergySaving(bool a_blnOn) { return Set(PrimeProbe2Commands.Commands.EnergySaving, a_blnOn ? 1 : 0); }
		public SetResult SetFlowRateFullScale1(double a_dblFlow) { return Set(PrimeProbe2Commands.Commands.FullScale, a_dblFlow); }
		public SetResult SetChannel1PulseValue(double a_dblFcal) { return Set(PrimeProbe2Commands.Commands.Channel1Pulses, a_dblFcal); }
		public SetResult SetChannel2PulseValue(double a_dblFcal) { return Set(PrimeProbe2Commands.Commands.Channel2Pulses, a_dblFcal); }
		public SetResult SetCutOffThreshold(double a_dblValue) { return Set(PrimeProbe2Commands.Commands.CutOffThreshold, a_dblValue); }
		public SetResult SetSkipThreshold(double a_dblValue) { return Set(PrimeProbe2Commands.Commands.SkipThreshold, a_dblValue); }
		public SetResult SetTimeConstant(double a_dblValue) { return Set(PrimeProbe2Commands.Commands.TimeConstant, a_dblValue); }

		public BatteryStatusEventArgs GetBatteryStatus()
		{
			BatteryStatusEventArgs status = new BatteryStatusEventArgs();
			foreach (string level in (Query(PrimeProbe2Commands.Commands.Batteries) ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
				status.Batteries.Add(int.Parse(level, CultureInfo.InvariantCulture));
			return status;
		}

		/// <summary>The flow now, in the sensor's flow units (connects and disconnects).</summary>
		public double ReadCurrentFlow(Form a_Owner, out double a_dblTotal)
		{
			double total = 0;
			double flow = OnLink(a_Owner, double.NaN, delegate
			{
				total = QueryDouble(PrimeProbe2Commands.Commands.CurrentTotal);
				return QueryDouble(PrimeProbe2Commands.Commands.CurrentFlow);
			});
			a_dblTotal = total;
			return flow;
		}

		/// <summary>Wake up, sleep, shipping mode and zero empty-pipe calibration: one command each (connects and disconnects).</summary>
		public bool Send(Form a_Owner, PrimeProbe2Commands.Commands a_Command)
		{
			return OnLink(a_Owner, false, delegate
			{
				return Set(a_Command, 1).CheckReturn(a_Command.ToString());
			});
		}

		#endregion

		#region Whole sensor

		/// <summary>Reads every setting into Properties; a_Model is the sensor the form is for (NONE: any).</summary>
		public ReadBackResult ReadAll(Form a_Owner, SensorModel a_Model)
		{
			ProgressUpdate.SetMax(UpdateProgress, this, 8);
			ProgressUpdate.SetText(UpdateProgress, this, "Reading");
			return OnLink(a_Owner, ReadBackResult.Failed, delegate
			{
				int model = GetSensorModel();
				if (a_Model != SensorModel.NONE && (model == 16 ? SensorModel.pp2 : SensorModel.PRIMAIR) != a_Model)
					return ReadBackResult.WrongSensor;
				PP2Properties p = new PP2Properties();
				p.PipeDiameter = GetPipeDiameter();
				p.InsertionPosition = GetSensorInsertionPosition();
				p.FlowUnits = GetFlowUnits();
				p.FullScale = QueryDouble(PrimeProbe2Commands.Commands.FullScale);
				p.Velocity = QueryDouble(PrimeProbe2Commands.Commands.Velocity);
				ProgressUpdate.Step(UpdateProgress, this);
				p.Channel1Pulses = QueryDouble(PrimeProbe2Commands.Commands.Channel1Pulses);
				p.Channel2Pulses = QueryDouble(PrimeProbe2Commands.Commands.Channel2Pulses);
				p.Channel1PulseTime = p.Channel2PulseTime = PulseDuration.Durations[QueryInt(PrimeProbe2Commands.Commands.Channel1PulseTime)];
				p.Output1 = Outputs.Get(QueryInt(PrimeProbe2Commands.Commands.Output1));
				p.Output2 = Outputs.Get(QueryInt(PrimeProbe2Commands.Commands.Output2));
				ProgressUpdate.Step(UpdateProgress, this);
				p.CutOffThreshold = QueryDouble(PrimeProbe2Commands.Commands.CutOffThreshold);
				p.SkipThreshold = QueryDouble(PrimeProbe2Commands.Commands.SkipThreshold);
				p.TimeConstant = QueryDouble(PrimeProbe2Commands.Commands.TimeConstant);
				p.EnergySaving = GetEnergySaving();
				ProgressUpdate.Step(UpdateProgress, this);
				if (IsVersion3_10orGreater())
				{
					p.AutomaticFactors = QueryInt(PrimeProbe2Commands.Commands.AutomaticFactors) != 0;
					p.ProfileFactor = QueryDouble(PrimeProbe2Commands.Commands.ProfileFactor);
					p.InsertionFactor = QueryDouble(PrimeProbe2Commands.Commands.InsertionFactor);
				}
				ProgressUpdate.Step(UpdateProgress, this);
				if (IsVersion3_31orGreater())
					p.EmptyPipeDetection = QueryInt(PrimeProbe2Commands.Commands.EmptyPipeDetection) != 0;
				if (IsVersion3_40orGreater())
				{
					p.PipeDiameterDisplayUnits = new DataUnitsType((DataUnitsEnum)QueryInt(PrimeProbe2Commands.Commands.DisplayUnits));
					p.MeasureProfile = MeasureProfile.Get(QueryInt(PrimeProbe2Commands.Commands.MeasureProfileType));
					p.MaximumOutputFrequency = new LoggerType((LoggerInfo.eType)QueryInt(PrimeProbe2Commands.Commands.MaximumOutputFrequency));
				}
				ProgressUpdate.Step(UpdateProgress, this);
				p.Batteries = GetBatteryStatus().Batteries;
				m_Properties = p;
				ProgressUpdate.SetValue(UpdateProgress, this, 8);
				return m_ErrorMessages.Count == 0 ? ReadBackResult.Success : ReadBackResult.Failed;
			});
		}

		/// <summary>Writes Properties to the sensor, only if it is still the one with serial number a_strSerial.</summary>
		public bool ProgramAll(Form a_Owner, string a_strSerial)
		{
			ProgressUpdate.SetMax(UpdateProgress, this, 4);
			ProgressUpdate.SetText(UpdateProgress, this, "Programming");
			return OnLink(a_Owner, false, delegate
			{
				if (m_strSerialNumber != a_strSerial)
				{
					m_ErrorMessages.Add("This is not the sensor that was read back");
					return false;
				}
				PP2Properties p = m_Properties;
				bool ok = SetPipeDiameter(p.PipeDiameter).CheckReturn("Pipe diameter")
					& SetSensorInsertionPosition(p.InsertionPosition.Value).CheckReturn("Sensor insertion")
					& SetFlowUnits(p.FlowUnits).CheckReturn("Flow units")
					& SetFlowRateFullScale1(p.FullScale).CheckReturn("Full scale")
					& Set(PrimeProbe2Commands.Commands.Velocity, p.Velocity).CheckReturn("Velocity");
				ProgressUpdate.Step(UpdateProgress, this);
				ok &= SetChannel1PulseValue(p.Channel1Pulses).CheckReturn("Channel 1 pulse value")
					& SetChannel2PulseValue(p.Channel2Pulses).CheckReturn("Channel 2 pulse value")
					& Set(PrimeProbe2Commands.Commands.Channel1PulseTime, p.Channel1PulseTime.Index).CheckReturn("Pulse duration")
					& Set(PrimeProbe2Commands.Commands.Output1, (int)p.Output1.Funct).CheckReturn("Output 1")
					& Set(PrimeProbe2Commands.Commands.Output2, (int)p.Output2.Funct).CheckReturn("Output 2");
				ProgressUpdate.Step(UpdateProgress, this);
				ok &= SetCutOffThreshold(p.CutOffThreshold).CheckReturn("Cut off threshold")
					& SetSkipThreshold(p.SkipThreshold).CheckReturn("Skip threshold")
					& SetTimeConstant(p.TimeConstant).CheckReturn("Time constant")
					& SetEnergySaving(p.EnergySaving).CheckReturn("Energy saving");
				if (p.ResetTotalisers)
					ok &= Set(PrimeProbe2Commands.Commands.ResetTotalisers, 1).CheckReturn("Reset totalisers");
				ProgressUpdate.Step(UpdateProgress, this);
				if (IsVersion3_10orGreater())
					ok &= Set(PrimeProbe2Commands.Commands.AutomaticFactors, p.AutomaticFactors ? 1 : 0).CheckReturn("Automatic factors")
						& Set(PrimeProbe2Commands.Commands.ProfileFactor, p.ProfileFactor).CheckReturn("Profile factor")
						& Set(PrimeProbe2Commands.Commands.InsertionFactor, p.InsertionFactor).CheckReturn("Insertion factor");
				if (IsVersion3_31orGreater())
					ok &= Set(PrimeProbe2Commands.Commands.EmptyPipeDetection, p.EmptyPipeDetection ? 1 : 0).CheckReturn("Empty pipe detection");
				if (IsVersion3_40orGreater())
					ok &= Set(PrimeProbe2Commands.Commands.DisplayUnits, (int)(p.PipeDiameterDisplayUnits == null ? DataUnitsEnum.mm : p.PipeDiameterDisplayUnits.DataUnitsEnum)).CheckReturn("Display units")
						& Set(PrimeProbe2Commands.Commands.MeasureProfileType, (int)p.MeasureProfile.Value).CheckReturn("Measure profile")
						& Set(PrimeProbe2Commands.Commands.MaximumOutputFrequency, (int)p.MaximumOutputFrequency.CurrentLogger.CurrentType).CheckReturn("Maximum output frequency");
				ProgressUpdate.SetValue(UpdateProgress, this, 4);
				return ok;
			});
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

		/// <summary>Litres per pulse so that a_dblFlow l/s gives the logger's greatest pulse rate.</summary>
		public double CalculateFcal(double a_dblFlow, LoggerInfo a_Logger)
		{
			return a_Logger.MaxFrequency == 0 ? 0 : a_dblFlow / a_Logger.MaxFrequency;
		}

		/// <summary>The sensor keeps the low-flow cut-off as a percentage of its 5 m/s range; a_dblMmPerSecond in mm/s.</summary>
		public double CalculateCutOffThreshold(double a_dblMmPerSecond)
		{
			return a_dblMmPerSecond / 50.0;
		}

		public double UnCalculateCutOffThreshold(double a_dblPercent)
		{
			return a_dblPercent * 50.0;
		}

		#endregion
	}
}
