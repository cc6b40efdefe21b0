using System;
using System.Collections;
using System.Collections.Generic;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl.Sensors;
using RxTx;
using Valmebex.ModemComms;
using Valmebex.SerialComms;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// A PrimeLog logger as the program sees it: its site details, inputs (channels) with their
	/// sensors and logging functions, outputs and dial-out numbers, and the data and events read
	/// from it. ReadConfig reads the configuration over the serial port or a modem call, Program
	/// writes it, ReadBack reads the logged data and events (all, or between Start and End),
	/// ReadCurrentValues the live values, FactoryReset clears the logger. Every exchange is one of
	/// the PrimeLog commands of DalleRex.PrimeLogComms.
	/// </summary>
	public class Logger
	{
		public const float FLOAT_NO_VALUE = -9999f;
		public const int CHANNELS = 6;
		public const int OUTPUTS = 2;
		public const int PHONE_NUMBERS = 4;
		/// <summary>Values asked for in one Read_Logged_Data, and events in one Read_Event_Data.</summary>
		private const int VALUES_PER_READ = 30;
		private const int EVENTS_PER_READ = 15;
		/// <summary>The conversion table sections of an analogue input's use values: input * 8 + 0..7.</summary>
		private const int SECTIONS_PER_INPUT = 8;

		public delegate void IdleEventHandler(object sender);
		public delegate void ConnectEventHandler(object sender, ModemStatusEventArgs e);
		public delegate void DiallingEventHandler(object sender, ModemStatusEventArgs e);
		public delegate void DisconnectEventHandler(object sender);
		public delegate void SendReceiveEventHandler(object sender, ModemStatusEventArgs e);
		public delegate void LoggingFunctionReadHandler(object sender, LoggingFunction e);
		public delegate void ProgressBarUpdateEventHandler(object sender, ProgressBarUpdateEventArgs e);

		public event IdleEventHandler Idle;
		public event ConnectEventHandler Connected;
		public event DiallingEventHandler Dialling;
		public event DisconnectEventHandler Disconnected;
		public event SendReceiveEventHandler SendReceive;
		/// <summary>Raised by GetLogData for each logging function it makes from the readings read.</summary>
		public event LoggingFunctionReadHandler DataRead;
		public event ProgressBarUpdateEventHandler ProgressBarUpdate;

		private enCommsSettings m_enComms;
		private SerialPortSettings m_SerialSettings;
		private ModemPortSettings m_ModemSettings;
		private Valmebex.SerialComms.SerialPort m_Port;
		private ModemConnection m_Call;
		private Transceiver m_Transceiver;
		private enLoggerType m_enLoggerType;
		private JulianConversion m_Julian = new JulianConversion();

		public uint SerialNumber;
		public string SiteName = "";
		public string ThisPhoneNumber = "";
		public string Notes = "";
		public string TestName = "";
		public string Node = "";
		public string DMA = "";
		public string GridRefEast = "";
		public string GridRefNorth = "";
		/// <summary>True when the logger's configuration was written by this program.</summary>
		public bool NewConfig;
		public int Channels = CHANNELS;
		public Channel[] LoggChannel = new Channel[CHANNELS];
		public DigitalOutput[] DigOutput = new DigitalOutput[OUTPUTS];
		public string[] PhoneNumbersToDial = new string[PHONE_NUMBERS];
		public EventLog EventLog = new EventLog();
		/// <summary>The span ReadBack reads, in Julian seconds; 0 for no limit.</summary>
		public uint Start;
		public uint End;
		/// <summary>When the logger's data was last read back (Julian seconds), as the logger keeps it.</summary>
		public uint LastRead;
		public enDialType DialType = enDialType.PreConfigure;
		public bool ConfigValid;
		public bool AbortClicked;
		/// <summary>The raw A/D count of analogue input 1 from the last ReadCurrentValues.</summary>
		public uint AtoDCount;
		public enSync m_enUpdateClock = enSync.None;
		public bool m_bolAutoZero1;
		public bool m_bolAutoZero2;
		public int m_intTimeBandSecs;

		public Logger() : this(enCommsSettings.Serial, null, null)
		{
		}

		public Logger(SerialPortSettings serialSettings) : this(enCommsSettings.Serial, serialSettings, null)
		{
		}

		public Logger(ModemPortSettings modemSettings) : this(enCommsSettings.Modem, null, modemSettings)
		{
		}

		public Logger(enCommsSettings comms, SerialPortSettings serialSettings, ModemPortSettings modemSettings)
		{
			m_enComms = comms;
			m_SerialSettings = serialSettings;
			m_ModemSettings = modemSettings;
			for (int i = 0; i < CHANNELS; i++)
				LoggChannel[i] = new Channel(Channel.TypeOf(i), (enChanNum)i);
			for (int i = 0; i < OUTPUTS; i++)
				DigOutput[i] = new DigitalOutput();
			for (int i = 0; i < PHONE_NUMBERS; i++)
				PhoneNumbersToDial[i] = "";
			SetLoggerType(enLoggerType.Levellogger);
		}

		public enLoggerType LoggerType { get { return m_enLoggerType; } set { m_enLoggerType = value; } }

		/// <summary>Changes how the logger is reached (takes effect at the next connection).</summary>
		public void SetComms(enCommsSettings comms, SerialPortSettings serialSettings, ModemPortSettings modemSettings)
		{
			m_enComms = comms;
			m_SerialSettings = serialSettings;
			m_ModemSettings = modemSettings;
		}

		public bool IsConnected { get { return m_Transceiver != null; } }

		#region Logger models

		/// <summary>The inputs a model has, in the logger's channel order.</summary>
		public static bool[] ModelChannels(enLoggerType type)
		{
			switch (type)
			{
				case enLoggerType.Levellogger:
				case enLoggerType.FlowloggerOCM:
				case enLoggerType.FlowloggerPL2OCM:
					return new bool[] { false, false, true, false, false, false };
				case enLoggerType.Flowlogger2aOCM:
				case enLoggerType.Flowlogger2bOCM:
					return new bool[] { true, true, false, false, false, false };
				case enLoggerType.RainloggerOCM:
				case enLoggerType.RainloggerPLOCM:
				case enLoggerType.SinglePumploggerOCM:
				case enLoggerType.DualPumploggerOCM:
					return new bool[] { true, true, true, false, false, false };
			}
			return new bool[] { true, true, true, true, true, true };
		}

		/// <summary>
		/// Makes the logger the given model: its inputs become available or not, and each input
		/// gets the sensor and use the model is made for.
		/// </summary>
		public void SetLoggerType(enLoggerType type)
		{
			m_enLoggerType = type;
			bool[] available = ModelChannels(type);
			for (int i = 0; i < CHANNELS; i++)
			{
				Channel channel = LoggChannel[i];
				channel.ChannelAvailable = available[i];
				if (channel.DigSensor != null)
				{
					CmdHostDigitalInfo.enDigApp use = CmdHostDigitalInfo.enDigApp.FlowMeter;
					if ((type == enLoggerType.RainloggerOCM || type == enLoggerType.RainloggerPLOCM) && i == 0)
						use = CmdHostDigitalInfo.enDigApp.RainGauge;
					else if (type == enLoggerType.SinglePumploggerOCM || type == enLoggerType.DualPumploggerOCM)
						use = i == 0 || type == enLoggerType.DualPumploggerOCM ? CmdHostDigitalInfo.enDigApp.Pump : CmdHostDigitalInfo.enDigApp.On;
					channel.DigSensor.ApplicationInt = use;
					channel.DigSensor.Application = NewDigitalApplication(use);
				}
				else
				{
					channel.AnaSensor.SetSensor(enAnaSensType.SENSTYPE_TRANSDUCER);
					if (type == enLoggerType.Levellogger || type == enLoggerType.WaterLeveloggerPL2OCM)
					{
						channel.AnaSensor.SensorIndex = 2;
						channel.AnaSensor.ApplicationInt = enAnaApp.NoApplication;
						channel.AnaSensor.Application = new AnalogueApplication();
					}
					else if (type == enLoggerType.FlowloggerOCM || type == enLoggerType.FlowloggerPL2OCM)
					{
						channel.AnaSensor.SensorIndex = 2;
						channel.AnaSensor.ApplicationInt = enAnaApp.RectangularWeir;
						channel.AnaSensor.Application = new RectangularWeir();
					}
					else
					{
						channel.AnaSensor.SensorIndex = i == 2 ? 0 : 1;
						channel.AnaSensor.ApplicationInt = enAnaApp.NoApplication;
						channel.AnaSensor.Application = new PressureApplication();
					}
				}
				channel.UpdateMeasurement();
			}
		}

		/// <summary>A new settings object of a digital input's use.</summary>
		public static DigitalApplication NewDigitalApplication(CmdHostDigitalInfo.enDigApp use)
		{
			switch (use)
			{
				case CmdHostDigitalInfo.enDigApp.FlowMeter:
					return new FlowMeter(0, PLUtility.Instance.FlowMeter[0].DefaultFCAL);
				case CmdHostDigitalInfo.enDigApp.RainGauge:
					return new RainGauge(0.2f);
				case CmdHostDigitalInfo.enDigApp.Pump:
					return new Pump();
				case CmdHostDigitalInfo.enDigApp.OverflowSensor:
					return new OverflowSensor();
			}
			return new DigitalApplication();
		}

		/// <summary>A new settings object of an analogue input's use.</summary>
		public static AnalogueApplication NewAnalogueApplication(enAnaApp use)
		{
			switch (use)
			{
				case enAnaApp.RectangularWeir:
					return new RectangularWeir();
				case enAnaApp.ConstrictedRectangularWeir:
					return new ConstrictedRectangularWeir();
				case enAnaApp.VNotchWeir:
					return new VNotchWeir();
				case enAnaApp.VenturiChannel:
					return new VenturiChannel();
				case enAnaApp.LookupTable:
					return new LookupTable();
				case enAnaApp.PolynomialFormula:
					return new PolynomialFormula();
				case enAnaApp.Direct:
					return new PressureApplication();
			}
			return new AnalogueApplication();
		}

		#endregion

		#region Connection

		/// <summary>Opens the serial port or dials the logger's number; false when that fails.</summary>
		private bool Connect()
		{
			if (m_Transceiver != null)
				return true;
			ICommsLink link = null;
			if (m_enComms == enCommsSettings.Serial && m_SerialSettings != null)
			{
				m_Port = new Valmebex.SerialComms.SerialPort();
				m_Port.Settings = m_SerialSettings;
				try
				{
					m_Port.Connect(null, m_SerialSettings.PortNumber);
					link = new Link(delegate(byte[] frame) { m_Port.Send(frame); }, m_Port.Receive, m_Port.FlushPort);
				}
				catch (Exception)
				{
				}
			}
			else if (m_enComms == enCommsSettings.Modem && m_ModemSettings != null)
			{
				ModemStatusEventArgs call = new ModemStatusEventArgs(SiteName, ThisPhoneNumber);
				if (Dialling != null)
					Dialling(this, call);
				m_Call = ModemPort.Dial(m_ModemSettings, ThisPhoneNumber);
				if (m_Call != null)
				{
					link = new Link(m_Call.Send, m_Call.Receive, delegate { });
					if (Connected != null)
						Connected(this, call);
				}
			}
			if (link == null)
			{
				Disconnect(false);
				return false;
			}
			m_Transceiver = new Transceiver(link);
			return true;
		}

		public void Disconnect()
		{
			Disconnect(true);
		}

		/// <summary>Closes the port or ends the call (with a_blnHangUp, telling the logger to hang up its modem first).</summary>
		public void Disconnect(bool a_blnHangUp)
		{
			if (m_Call != null)
			{
				if (a_blnHangUp && m_Transceiver != null)
				{
					ModemHangupString hangUp = new ModemHangupString();
					m_Transceiver.Exchange(hangUp.HangUp(m_Transceiver.Address), hangUp, true);
				}
				ModemPort.HangUp(m_Call);
			}
			if (m_Port != null)
				m_Port.Disconnect();
			bool wasConnected = m_Transceiver != null || m_Call != null;
			m_Call = null;
			m_Port = null;
			m_Transceiver = null;
			if (wasConnected && Disconnected != null)
				Disconnected(this);
			if (Idle != null)
				Idle(this);
		}

		private bool Read(Command command)
		{
			return m_Transceiver.Read(command) == LoggerResponse.NoError;
		}

		private bool Set(Command command)
		{
			return m_Transceiver.Set(command) == LoggerResponse.NoError;
		}

		private void Progress(enProgressType type, object value)
		{
			if (ProgressBarUpdate != null)
				ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(type, Convert.ToString(value)));
		}

		#endregion

		#region Times

		/// <summary>The logger's packed time (day number &lt;&lt; 17 | seconds of the day) of a time.</summary>
		public uint PackTime(DateTime time)
		{
			uint seconds = m_Julian.DateTimeToJulSecs(time);
			return ((seconds / 86400) << 17) | (seconds % 86400);
		}

		public DateTime UnpackTime(uint packed)
		{
			return m_Julian.JulianToDateTime((long)(packed >> 17) * 86400 + (packed & 0x1FFFF));
		}

		private uint JulianToPacked(uint julian)
		{
			return julian == 0 ? 0 : PackTime(m_Julian.JulianToDateTime(julian));
		}

		private uint PackedToJulian(uint packed)
		{
			return packed == 0 ? 0 : m_Julian.DateTimeToJulSecs(UnpackTime(packed));
		}

		#endregion

		#region Configuration

		/// <summary>
		/// Reads the logger's configuration: who it is, its site details, inputs, logging functions,
		/// events, outputs and dial-out numbers. During an auto-dial of a pre-configured call, a
		/// logger not programmed by this program gives not_pre_configured.
		/// </summary>
		public enComms ReadConfig(bool a_blnDisconnect, bool a_blnAutoDialInProgress)
		{
			if (!Connect())
				return enComms.Comms_Failed;
			try
			{
				CmdLoggerInformation information = new CmdLoggerInformation();
				if (!Read(information))
					return enComms.Comms_Failed;
				SerialNumber = information.SerialNumber;
				SetLoggerType((enLoggerType)information.LoggerType);

				CmdHostSite site = new CmdHostSite();
				CmdHostNotes notes = new CmdHostNotes();
				CmdHostSurveyTest survey = new CmdHostSurveyTest();
				CmdHostSurveyLocation location = new CmdHostSurveyLocation();
				if (!Read(site) || !Read(notes) || !Read(survey) || !Read(location))
					return enComms.Comms_Failed;
				if (site.SiteName.Length > 0)
					SiteName = site.SiteName;
				if (site.PhoneNumber.Length > 0)
					ThisPhoneNumber = site.PhoneNumber;
				NewConfig = site.NewConfig;
				LastRead = site.LastRead;
				if (a_blnAutoDialInProgress && DialType == enDialType.PreConfigure && !NewConfig)
					return enComms.not_pre_configured;
				Notes = notes.Notes;
				TestName = survey.TestName;
				Node = survey.Node;
				DMA = location.DMA;
				GridRefEast = location.GridRefEast;
				GridRefNorth = location.GridRefNorth;

				for (int i = 0; i < CHANNELS; i++)
				{
					if (!LoggChannel[i].ChannelAvailable)
						continue;
					if (!(LoggChannel[i].DigSensor != null ? ReadDigitalInput(i) : ReadAnalogueInput(i)))
						return enComms.Comms_Failed;
					foreach (LoggerData data in LoggChannel[i].m_objLoggerData)
					{
						if (!ReadLoggingFunction(data))
							return enComms.Comms_Failed;
					}
				}
				for (int k = 0; k < OUTPUTS; k++)
				{
					if (!ReadOutput(k))
						return enComms.Comms_Failed;
				}
				for (int k = 0; k < PHONE_NUMBERS; k++)
				{
					CmdPhoneNumbers number = new CmdPhoneNumbers();
					number.NumberIndex = (byte)k;
					if (!Read(number))
						return enComms.Comms_Failed;
					PhoneNumbersToDial[k] = number.Number;
				}
				ConfigValid = true;
				return enComms.Comms_OK;
			}
			finally
			{
				if (a_blnDisconnect)
					Disconnect();
			}
		}

		/// <summary>Reads a digital input's host block into the channel; false on a comms failure.</summary>
		private bool ReadDigitalInput(int index)
		{
			Channel channel = LoggChannel[index];
			CmdHostDigitalInfo info = new CmdHostDigitalInfo(index);
			if (!Read(info))
				return false;
			if (!NewConfig)
				return true;
			channel.ChannelAvailable = info.Available;
			channel.SensorType = info.SensorType;
			DigitalSensor sensor = channel.DigSensor;
			sensor.SensorType = info.SensorType;
			sensor.SensorConfig = info.SensorConfig;
			sensor.ApplicationInt = info.Application;
			sensor.Application = NewDigitalApplication(info.Application);
			sensor.Application.m_usM1 = info.M1;
			sensor.Application.m_usC1 = info.C1;
			FlowMeter meter = sensor.Application as FlowMeter;
			if (meter != null)
			{
				meter.SensorNumber = info.SensorNumber;
				meter.FCAL = info.FCAL;
				meter.SamplePeriod = info.SamplePeriod;
				meter.FlowTotalIndex = info.FlowTotalIndex;
				meter.LowFlows = info.LowFlows;
				meter.SelectedFCALUnits = info.FCALUnits;
			}
			if (sensor.Application is RainGauge)
				((RainGauge)sensor.Application).HeightPerTip = info.HeightPerTip;
			if (sensor.Application is Pump)
				sensor.Application = new Pump(info.FlowRate, (DataUnitsEnum)info.FlowRateUnits, info.ActiveHigh);
			if (sensor.Application is OverflowSensor)
				((OverflowSensor)sensor.Application).ActiveHigh = info.ActiveHigh;
			channel.UpdateMeasurement();
			ReadUnits(channel, info.UnitsIndex);
			return true;
		}

		/// <summary>Reads an analogue input's host block and use values into the channel; false on a comms failure.</summary>
		private bool ReadAnalogueInput(int index)
		{
			Channel channel = LoggChannel[index];
			int input = index == 2 ? 0 : 1;
			CmdHostAnalogueChannel info = new CmdHostAnalogueChannel(input);
			if (!Read(info))
				return false;
			if (!NewConfig)
				return true;
			channel.ChannelAvailable = info.Available;
			AnalogueSensor sensor = channel.AnaSensor;
			sensor.Sensor = null;
			sensor.SetSensor((enAnaSensType)info.SensorType);
			sensor.SensorConfig = info.SensorConfig;
			sensor.SensorInternal = info.Internal;
			sensor.SensorIndex = info.SensorIndex;
			sensor.ApplicationInt = (enAnaApp)info.Application;
			sensor.Application = NewAnalogueApplication(sensor.ApplicationInt);
			sensor.Sensor.PCAL = info.PCAL;
			sensor.Sensor.Range = info.Range;
			sensor.Sensor.Offset = info.Offset;
			sensor.Sensor.GroundLevel = info.GroundLevel;
			sensor.Sensor.AmpGain = info.AmpGain;
			if (sensor.Sensor is TransducerSensor)
				((TransducerSensor)sensor.Sensor).NonLinear = info.NonLinear;
			CurrentSensor current = sensor.Sensor as CurrentSensor;
			if (current != null)
			{
				current.MinScale = info.MinScale;
				current.FullScale = info.FullScale;
				current.CurrentGain = info.InputGain;
				current.CurrentImpendence = info.InputImpedance;
				current.CurrentOffset = info.InputOffset;
			}
			VoltageSensor voltage = sensor.Sensor as VoltageSensor;
			if (voltage != null)
			{
				voltage.MinScale = info.MinScale;
				voltage.FullScale = info.FullScale;
				voltage.VoltGain = info.InputGain;
				voltage.VoltImpendance = info.InputImpedance;
				voltage.VoltOffset = info.InputOffset;
			}
			if (info.ApplicationValues > 0)
			{
				float[] values = new float[info.ApplicationValues];
				for (int section = 0; section * 16 < values.Length; section++)
				{
					CmdLookupTable table = new CmdLookupTable();
					table.Section = (uint)(input * SECTIONS_PER_INPUT + section);
					if (!Read(table))
						return false;
					for (int k = 0; k < 16 && section * 16 + k < values.Length; k++)
						values[section * 16 + k] = BitConverter.ToSingle(BitConverter.GetBytes(table.Lookup[2 * k] | (uint)table.Lookup[2 * k + 1] << 16), 0);
				}
				sensor.Application.Values = values;
			}
			channel.UpdateMeasurement();
			ReadUnits(channel, info.UnitsIndex);
			return true;
		}

		private static void ReadUnits(Channel channel, byte[] unitsIndex)
		{
			for (int slot = 0; slot < Channel.LOGGING_FUNCTIONS; slot++)
			{
				LoggerData data = channel.m_objLoggerData[slot];
				data.MeasurementUnits = DataUnitsType.FindPrimeLogDataUnit(data.MeasurementType, unitsIndex[slot]);
			}
		}

		/// <summary>Reads how a logging function logs and its threshold event; false on a comms failure.</summary>
		private bool ReadLoggingFunction(LoggerData data)
		{
			DataLogging logging = new DataLogging();
			logging.CVR = data.CVR;
			LoggerResponse response = m_Transceiver.Read(logging);
			if (response == LoggerResponse.LoggerError)
			{
				data.LoggingMode = enLogFuncMode.Off;
				return true;
			}
			if (response != LoggerResponse.NoError)
				return false;
			data.LoggingMode = (enLogFuncMode)(logging.LogParam & 0x7);
			data.MeasurementInterval = logging.MeasureInt;
			data.Start = PackedToJulian(logging.StartDateTime);
			data.End = PackedToJulian(logging.StopDateTime);
			data.PhantomLoggingMode = (enLogFuncMode)(logging.AltBandStatus & 0x7);
			data.PhantomMeasurementInterval = logging.AltMeasureInt;

			CmdEventTrigger trigger = new CmdEventTrigger();
			trigger.CVR = data.CVR;
			if (!Read(trigger))
				return false;
			Event threshold = data.mEvent[(int)enEventNum.Threshold];
			threshold.EventType = (enEventType)trigger.EventTrigger;
			threshold.HighThreshold = trigger.HighThreshold / 100f;
			threshold.LowThreshold = trigger.LowThreshold / 100f;
			threshold.DeadBand = (trigger.HighThreshold - trigger.HighReturn) / 100f;
			threshold.Alarm = trigger.Alarm;
			threshold.cvr = data.CVR;
			return true;
		}

		/// <summary>Reads a digital output and the event driving it; false on a comms failure.</summary>
		private bool ReadOutput(int output)
		{
			CmdOutputTrigger trigger = new CmdOutputTrigger();
			trigger.DigOut = (byte)output;
			if (!Read(trigger))
				return false;
			DigOutput[output].ActiveHigh = (trigger.EventTrigger & 0x80) != 0;
			DigOutput[output].VolumeThreshold = trigger.VolumeThreshold;
			if ((trigger.EventTrigger & 0x7F) == 0)
				return true;
			LoggerData data = FindFunction(trigger.CVR);
			if (data != null)
			{
				Event driving = data.mEvent[1 + output % 2];
				driving.EventType = (enEventType)(trigger.EventTrigger & 0x7F);
				driving.HighThreshold = trigger.HighThreshold / 100f;
				driving.LowThreshold = trigger.LowThreshold / 100f;
				driving.DeadBand = (trigger.HighThreshold - trigger.HighReturn) / 100f;
				driving.Alarm = trigger.Alarm;
				driving.Output = output;
				driving.VolumeThreshold = trigger.VolumeThreshold;
				driving.cvr = trigger.CVR;
			}
			return true;
		}

		private LoggerData FindFunction(int cvr)
		{
			int index = cvr / 8;
			int slot = cvr % 8;
			return index < CHANNELS && slot < Channel.LOGGING_FUNCTIONS ? LoggChannel[index].m_objLoggerData[slot] : null;
		}

		/// <summary>
		/// Writes the configuration to the logger: sets its clock, site details, inputs, logging
		/// functions (restarting their logging), events, outputs and dial-out numbers. The logger
		/// must be the one of SerialNumber, unless that is 0.
		/// </summary>
		public enComms Program()
		{
			if (!Connect())
				return enComms.Comms_Failed;
			try
			{
				CmdLoggerInformation information = new CmdLoggerInformation();
				if (!Read(information))
					return enComms.Comms_Failed;
				if (SerialNumber != 0 && information.SerialNumber != SerialNumber)
					return enComms.Comms_ConfigChanged;
				SerialNumber = information.SerialNumber;
				NewConfig = true;

				CmdDateTime clock = new CmdDateTime();
				clock.PC = PackTime(DateTime.Now);
				CmdHostSite site = new CmdHostSite();
				site.SiteName = SiteName;
				site.PhoneNumber = ThisPhoneNumber;
				site.NewConfig = true;
				site.LastRead = LastRead;
				CmdHostNotes notes = new CmdHostNotes();
				notes.Notes = Notes;
				CmdHostSurveyTest survey = new CmdHostSurveyTest();
				survey.TestName = TestName;
				survey.Node = Node;
				CmdHostSurveyLocation location = new CmdHostSurveyLocation();
				location.DMA = DMA;
				location.GridRefEast = GridRefEast;
				location.GridRefNorth = GridRefNorth;
				if (!Set(clock) || !Set(site) || !Set(notes) || !Set(survey) || !Set(location))
					return enComms.Comms_Failed;

				bool[] model = ModelChannels(m_enLoggerType);
				for (int i = 0; i < CHANNELS; i++)
				{
					if (!model[i])
						continue;
					Channel channel = LoggChannel[i];
					if (!(channel.DigSensor != null ? WriteDigitalInput(i) : WriteAnalogueInput(i)))
						return enComms.Comms_Failed;
					foreach (LoggerData data in channel.m_objLoggerData)
					{
						if (!WriteLoggingFunction(data, channel.ChannelAvailable))
							return enComms.Comms_Failed;
					}
				}
				for (int k = 0; k < OUTPUTS; k++)
				{
					if (!WriteOutput(k))
						return enComms.Comms_Failed;
				}
				for (int k = 0; k < PHONE_NUMBERS; k++)
				{
					CmdPhoneNumbers number = new CmdPhoneNumbers();
					number.NumberIndex = (byte)k;
					number.Number = PhoneNumbersToDial[k] ?? "";
					if (!Set(number))
						return enComms.Comms_Failed;
				}
				if (!Set(new CmdAction(CommandByte.Set_Clear_Logging_Memory)))
					return enComms.Comms_Failed;
				ConfigValid = true;
				return enComms.Comms_OK;
			}
			finally
			{
				Disconnect();
			}
		}

		private static byte[] UnitsIndex(Channel channel)
		{
			byte[] units = new byte[Channel.LOGGING_FUNCTIONS];
			for (int slot = 0; slot < units.Length; slot++)
			{
				LoggerData data = channel.m_objLoggerData[slot];
				units[slot] = (byte)data.MeasurementUnits.GetPrimeLogdataUnitIndex(data.MeasurementType);
			}
			return units;
		}

		private bool WriteDigitalInput(int index)
		{
			Channel channel = LoggChannel[index];
			DigitalSensor sensor = channel.DigSensor;
			CmdHostDigitalInfo info = new CmdHostDigitalInfo(index);
			info.Available = channel.ChannelAvailable;
			info.Application = sensor.ApplicationInt;
			info.SensorType = (byte)sensor.SensorType;
			info.SensorConfig = sensor.SensorConfig;
			info.M1 = sensor.Application.m_usM1;
			info.C1 = sensor.Application.m_usC1;
			FlowMeter meter = sensor.Application as FlowMeter;
			if (meter != null)
			{
				info.SensorNumber = (ushort)meter.SensorNumber;
				info.FCAL = meter.FCAL;
				info.SamplePeriod = meter.SamplePeriod;
				info.FlowTotalIndex = meter.FlowTotalIndex;
				info.LowFlows = meter.LowFlows;
				info.FCALUnits = (byte)meter.SelectedFCALUnits;
			}
			if (sensor.Application is RainGauge)
				info.HeightPerTip = ((RainGauge)sensor.Application).HeightPerTip;
			Pump pump = sensor.Application as Pump;
			if (pump != null)
			{
				info.FlowRate = pump.FlowRate;
				info.FlowRateUnits = (byte)pump.FlowRateUnits;
				info.ActiveHigh = pump.ActiveHigh;
			}
			if (sensor.Application is OverflowSensor)
				info.ActiveHigh = ((OverflowSensor)sensor.Application).ActiveHigh;
			info.MeasurementType = (byte)channel.MeasType;
			info.UnitsIndex = UnitsIndex(channel);
			return Set(info);
		}

		private bool WriteAnalogueInput(int index)
		{
			Channel channel = LoggChannel[index];
			AnalogueSensor sensor = channel.AnaSensor;
			int input = index == 2 ? 0 : 1;
			CmdHostAnalogueChannel info = new CmdHostAnalogueChannel(input);
			info.Available = channel.ChannelAvailable;
			info.SensorType = (byte)sensor.Sensor.enType;
			info.SensorConfig = sensor.SensorConfig;
			info.Application = (byte)sensor.ApplicationInt;
			info.Internal = sensor.SensorInternal;
			info.SensorIndex = (byte)sensor.SensorIndex;
			info.MeasurementType = (byte)channel.MeasType;
			info.UnitsIndex = UnitsIndex(channel);
			info.PCAL = sensor.Sensor.PCAL;
			info.Range = sensor.Sensor.Range;
			info.Offset = sensor.Sensor.Offset;
			info.GroundLevel = sensor.Sensor.GroundLevel;
			info.AmpGain = sensor.Sensor.AmpGain;
			if (sensor.Sensor is TransducerSensor)
				info.NonLinear = ((TransducerSensor)sensor.Sensor).NonLinear;
			CurrentSensor current = sensor.Sensor as CurrentSensor;
			if (current != null)
			{
				info.MinScale = current.MinScale;
				info.FullScale = current.FullScale;
				info.InputGain = (ushort)current.CurrentGain;
				info.InputImpedance = (ushort)current.CurrentImpendence;
				info.InputOffset = (ushort)current.CurrentOffset;
			}
			VoltageSensor voltage = sensor.Sensor as VoltageSensor;
			if (voltage != null)
			{
				info.MinScale = voltage.MinScale;
				info.FullScale = voltage.FullScale;
				info.InputGain = (ushort)voltage.VoltGain;
				info.InputImpedance = (ushort)voltage.VoltImpendance;
				info.InputOffset = (ushort)voltage.VoltOffset;
			}
			float[] values = sensor.Application == null ? new float[0] : sensor.Application.Values;
			info.ApplicationValues = (byte)values.Length;
			if (!Set(info))
				return false;
			for (int section = 0; section * 16 < values.Length; section++)
			{
				CmdLookupTable table = new CmdLookupTable();
				table.Section = (uint)(input * SECTIONS_PER_INPUT + section);
				for (int k = 0; k < 16 && section * 16 + k < values.Length; k++)
				{
					uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(values[section * 16 + k]), 0);
					table.Lookup[2 * k] = (ushort)(bits & 0xFFFF);
					table.Lookup[2 * k + 1] = (ushort)(bits >> 16);
				}
				if (!Set(table))
					return false;
			}
			return true;
		}

		/// <summary>Writes how a logging function logs (off on an input not in use) and its threshold event.</summary>
		private bool WriteLoggingFunction(LoggerData data, bool inputUsed)
		{
			DataLogging logging = new DataLogging();
			logging.Init(data.CVR);
			logging.MeasureInt = (byte)data.MeasurementInterval;
			logging.LogParam = (byte)(inputUsed ? (int)data.LoggingMode : 0);
			if (data.LoggingMode == enLogFuncMode.LMODE_DEFINED)
			{
				logging.StartDateTime = JulianToPacked(data.Start);
				logging.StopDateTime = JulianToPacked(data.End);
			}
			logging.AltBandStatus = (byte)data.PhantomLoggingMode;
			logging.AltMeasureInt = (byte)data.PhantomMeasurementInterval;
			if (!Set(logging))
				return false;

			Event threshold = data.mEvent[(int)enEventNum.Threshold];
			CmdEventTrigger trigger = new CmdEventTrigger();
			trigger.ResetObject(data.CVR);
			if (inputUsed && threshold.EventType != enEventType.NONE)
			{
				trigger.EventTrigger = (byte)threshold.EventType;
				trigger.HighThreshold = Scaled(threshold.HighThreshold);
				trigger.HighReturn = Scaled(threshold.HighThreshold - threshold.DeadBand);
				trigger.LowThreshold = Scaled(threshold.LowThreshold);
				trigger.LowReturn = Scaled(threshold.LowThreshold + threshold.DeadBand);
				trigger.Alarm = threshold.Alarm;
			}
			return Set(trigger);
		}

		/// <summary>Writes a digital output: its sense and volume, and the event (of any logging function) that drives it.</summary>
		private bool WriteOutput(int output)
		{
			CmdOutputTrigger trigger = new CmdOutputTrigger();
			trigger.Init(0, output);
			trigger.Alarm = 0;
			trigger.VolumeThreshold = DigOutput[output].VolumeThreshold;
			foreach (Channel channel in LoggChannel)
			{
				if (!channel.ChannelAvailable)
					continue;
				foreach (LoggerData data in channel.m_objLoggerData)
				{
					Event driving = data.mEvent[1 + output % 2];
					if (driving.EventType == enEventType.NONE || driving.Output != output)
						continue;
					trigger.CVR = data.CVR;
					trigger.EventTrigger = (byte)driving.EventType;
					trigger.HighThreshold = Scaled(driving.HighThreshold);
					trigger.HighReturn = Scaled(driving.HighThreshold - driving.DeadBand);
					trigger.LowThreshold = Scaled(driving.LowThreshold);
					trigger.LowReturn = Scaled(driving.LowThreshold + driving.DeadBand);
					trigger.Alarm = driving.Alarm;
					if (driving.VolumeThreshold != 0)
						trigger.VolumeThreshold = driving.VolumeThreshold;
				}
			}
			if (DigOutput[output].ActiveHigh)
				trigger.EventTrigger |= 0x80;
			return Set(trigger);
		}

		/// <summary>A threshold in hundredths, as the logger keeps it.</summary>
		private static short Scaled(float value)
		{
			return (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, Math.Round(value * 100)));
		}

		/// <summary>
		/// True when the logger on the line is the one of the serial number; connects first if
		/// needed and stays connected.
		/// </summary>
		public bool CheckSerialNumber(uint serialNumber)
		{
			if (!Connect())
				return false;
			CmdLoggerInformation information = new CmdLoggerInformation();
			return Read(information) && information.SerialNumber == serialNumber;
		}

		/// <summary>Measures the zero of an analogue input (0 or 1) and programs it as the transducer's offset.</summary>
		public enComms AutoCalibrate(int analogueInput, out float offset)
		{
			offset = 0;
			enComms result = ReadConfig(false, false);
			if (result != enComms.Comms_OK)
			{
				Disconnect();
				return result;
			}
			try
			{
				Channel channel = LoggChannel[analogueInput == 0 ? 2 : 5];
				CmdAnaloguePressure pressure = new CmdAnaloguePressure();
				pressure.Input = (byte)analogueInput;
				if (!channel.ChannelAvailable || !Read(pressure))
					return enComms.Comms_Failed;
				offset = (float)Millibar(channel, pressure.AtoDCount - pressure.ZeroCorrection);
				channel.AnaSensor.Sensor.Offset = offset;
				return WriteAnalogueInput(analogueInput == 0 ? 2 : 5) ? enComms.Comms_OK : enComms.Comms_Failed;
			}
			finally
			{
				Disconnect();
			}
		}

		/// <summary>Puts the logger back to its factory settings.</summary>
		public enComms FactoryReset()
		{
			if (!Connect())
				return enComms.Fail;
			try
			{
				return Set(new CmdAction(CommandByte.Factory_Reset)) ? enComms.success : enComms.Fail;
			}
			finally
			{
				Disconnect();
			}
		}

		#endregion

		#region Data

		/// <summary>
		/// Reads the logged data of every logging function that logs, and the events, between
		/// Start and End (0: no limit); with a_blnUpdateClock sets the logger's clock. A logger
		/// other than the one configured, or a logging function changed since ReadConfig, gives
		/// Comms_ConfigChanged. Cancelled (AbortClicked) gives Comms_Failed.
		/// </summary>
		public enComms ReadBack(bool a_blnDataInEEPROM, bool a_blnAutoDialInProgress, bool a_blnUpdateClock)
		{
			if (!Connect())
				return enComms.Comms_Failed;
			if (SendReceive != null)
				SendReceive(this, new ModemStatusEventArgs(SiteName, ThisPhoneNumber));
			CmdLoggerInformation information = new CmdLoggerInformation();
			if (!Read(information))
				return enComms.Comms_Failed;
			if (information.SerialNumber != SerialNumber)
				return enComms.Comms_ConfigChanged;
			DateTime from = Start == 0 ? DateTime.MinValue : m_Julian.JulianToDateTime(Start);
			DateTime to = End == 0 ? DateTime.MaxValue : m_Julian.JulianToDateTime(End);

			List<LoggerData> functions = new List<LoggerData>();
			foreach (Channel channel in LoggChannel)
			{
				foreach (LoggerData data in channel.m_objLoggerData)
				{
					data.ReadStart = DateTime.MinValue;
					data.ReadValues.Clear();
					if (channel.ChannelAvailable && data.LoggingMode != enLogFuncMode.Off && (a_blnDataInEEPROM || data.LoggingMode != enLogFuncMode.External))
						functions.Add(data);
				}
			}
			Progress(enProgressType.MaximumItems, functions.Count + 1);
			Progress(enProgressType.NumberOfItems, 0);
			foreach (LoggerData data in functions)
			{
				if (AbortClicked)
					return enComms.Comms_Failed;
				Progress(enProgressType.Progress, PLUtility.Instance.ChannelName[(int)data.ChannelNumber] + " " + data.LoggingFunctionType);
				enComms result = ReadLoggedData(data, from, to);
				if (result != enComms.Comms_OK)
					return result;
				Progress(enProgressType.Increment, "");
			}
			if (!ReadEvents(from, to))
				return enComms.Comms_Failed;
			Progress(enProgressType.Increment, "");

			DateTime now = DateTime.Now;
			if (a_blnUpdateClock)
			{
				CmdDateTime clock = new CmdDateTime();
				clock.PC = PackTime(now);
				if (!Set(clock))
					return enComms.Comms_Failed;
			}
			CmdHostSite site = new CmdHostSite();
			if (!Read(site))
				return enComms.Comms_Failed;
			site.LastRead = LastRead = m_Julian.DateTimeToJulSecs(now);
			return Set(site) ? enComms.Comms_OK : enComms.Comms_Failed;
		}

		/// <summary>Reads a logging function's readings between the times into ReadStart/ReadValues.</summary>
		private enComms ReadLoggedData(LoggerData data, DateTime from, DateTime to)
		{
			DataLogging logging = new DataLogging();
			logging.CVR = data.CVR;
			if (!Read(logging))
				return enComms.Comms_ConfigChanged;
			if (logging.MeasureInt != data.MeasurementInterval || (logging.LogParam & 0x7) != (int)data.LoggingMode)
				return enComms.Comms_ConfigChanged;
			uint interval = PLUtility.Instance.IndexToMeasInt(logging.MeasureInt);
			if (logging.CurPos == 0 || interval == 0)
				return enComms.Comms_OK;
			uint last = logging.CurPos - 1;
			DateTime lastTime = UnpackTime(logging.TimeOfValue(last));
			if (lastTime < from)
				return enComms.Comms_OK;
			uint position = logging.OldestPos;
			if (from > DateTime.MinValue)
			{
				double behind = Math.Floor((lastTime - from).TotalSeconds / interval);
				position = (uint)Math.Max(logging.OldestPos, last - Math.Min(behind, last));
			}
			CmdLogData read = logging.LoggedData;
			while (position <= last)
			{
				if (AbortClicked)
					return enComms.Comms_Failed;
				read.CVR = data.CVR;
				read.Position = position;
				read.NumValues = (byte)Math.Min(VALUES_PER_READ, last - position + 1);
				read.ValueSize = 2;
				if (!Read(read) || read.NumValues == 0)
					return enComms.Comms_Failed;
				DateTime time = UnpackTime((uint)read.DtTm);
				for (int k = 0; k < read.NumValues; k++, time = time.AddSeconds(interval))
				{
					if (time < from || time > to)
						continue;
					if (data.ReadValues.Count == 0)
						data.ReadStart = time;
					float value = BitConverter.ToSingle(read.Data, 4 * k);
					data.ReadValues.Add(value == FLOAT_NO_VALUE ? LoggingFunction.NO_VALUE : value);
				}
				position += read.NumValues;
			}
			return enComms.Comms_OK;
		}

		/// <summary>Reads the events of the logger's event store between the times into EventLog.</summary>
		private bool ReadEvents(DateTime from, DateTime to)
		{
			EventLog = new EventLog();
			CmdEventStatus status = new CmdEventStatus();
			if (!Read(status))
				return false;
			for (ulong position = status.OldestEvent; position < status.NextEvent; )
			{
				CmdEventData events = new CmdEventData();
				events.EventPosition = position;
				events.NumEvents = (byte)Math.Min(EVENTS_PER_READ, status.NextEvent - position);
				if (!Read(events) || events.NumEvents == 0)
					return false;
				for (int k = 0; k < events.NumEvents; k++)
				{
					byte[] record = new byte[8];
					Array.Copy(events.EventData, 8 * k, record, 0, 8);
					EventLogEntry entry = DecodeEvent(record);
					if (entry.m_dtDateTime >= from && entry.m_dtDateTime <= to)
						EventLog.EventLogEntries.Add(entry);
				}
				position += events.NumEvents;
			}
			return true;
		}

		/// <summary>An event record: [0..3] packed time, [4] kind &lt;&lt; 4 | state, [5] input (-1 for none: any number past the inputs), [6..7] value (hundredths; the CVR of a system event).</summary>
		public EventLogEntry DecodeEvent(byte[] record)
		{
			EventLogEntry entry = new EventLogEntry();
			entry.m_dtDateTime = UnpackTime(BitConverter.ToUInt32(record, 0));
			entry.EventType = (EventType)(record[4] >> 4);
			entry.EventState = record[4] & 0xF;
			entry.m_intChannel = record[5] < CHANNELS ? record[5] : -1;
			short value = BitConverter.ToInt16(record, 6);
			entry.m_dblValue = value / 100.0;
			entry.m_bytCVR = (byte)value;
			return entry;
		}

		/// <summary>
		/// The readings read back, one LoggingFunction per logging function, named after the
		/// input (an analogue one with the given name). The readings types name what each
		/// function logged: an analogue input's basic function is the depth/level, velocity, flow
		/// or surcharging of the types given, by its use; other functions are an average, a
		/// maximum or a flow total.
		/// </summary>
		public ArrayList GetLogData(ReadingsTypeEnum[] readingsTypes, string analogueName)
		{
			ArrayList functions = new ArrayList();
			for (int i = 0; i < CHANNELS; i++)
			{
				Channel channel = LoggChannel[i];
				string name = channel.AnaSensor != null ? analogueName + " " + (i == 2 ? "1" : "2") : PLUtility.Instance.ChannelName[i];
				foreach (LoggerData data in channel.m_objLoggerData)
				{
					if (data.ReadValues.Count == 0)
						continue;
					LoggingFunction function = new LoggingFunction(name, SiteName, channel.MeasType, ReadingsTypeOf(channel, data, readingsTypes),
						data.MeasurementUnits, TimeSpan.FromSeconds(PLUtility.Instance.IndexToMeasInt(data.MeasurementInterval)));
					function.AddLoggedDataBlock(data.ReadStart, data.ReadValues.ToArray(), DataUnitsType.GetPrimeLogBaseUnits(data.MeasurementType));
					functions.Add(function);
					if (DataRead != null)
						DataRead(this, function);
				}
			}
			return functions;
		}

		private static ReadingsTypeEnum ReadingsTypeOf(Channel channel, LoggerData data, ReadingsTypeEnum[] readingsTypes)
		{
			if (channel.AnaSensor != null && data.LoggingFunctionType == enLogFuncType.Avg && readingsTypes != null && readingsTypes.Length >= 4)
			{
				if (channel.AnaSensor.ApplicationInt == enAnaApp.Surcharging)
					return readingsTypes[3];
				if (channel.MeasType == LoggingFunctionEnum.Flow)
					return readingsTypes[2];
				if (channel.MeasType == LoggingFunctionEnum.ANALOGUE)
					return readingsTypes[1];
				if (channel.MeasType == LoggingFunctionEnum.Level)
					return readingsTypes[0];
			}
			switch (data.LoggingFunctionType)
			{
				case enLogFuncType.Ave:
					return ReadingsTypeEnum.Ave;
				case enLogFuncType.Max:
					return ReadingsTypeEnum.Max;
				case enLogFuncType.FlwT:
					return ReadingsTypeEnum.FlowTotal;
			}
			return ReadingsTypeEnum.Average;
		}

		/// <summary>Reads the current value registers into the inputs' CurrentValue and CurrentTotal (staying connected).</summary>
		public enComms ReadCurrentValues()
		{
			if (!Connect())
				return enComms.Comms_Failed;
			CmdCurrentValues values = new CmdCurrentValues();
			if (!Read(values))
				return enComms.Comms_Failed;
			for (int i = 0; i < CHANNELS; i++)
			{
				LoggChannel[i].CurrentValue = values.Values[i];
				LoggChannel[i].CurrentTotal = values.Totals[i];
			}
			AtoDCount = values.AtoDCounts[0];
			return enComms.Comms_OK;
		}

		/// <summary>The transducer value (head in metres above the sensor) of an analogue input's A/D count.</summary>
		public double CalibrateValue(Channel channel, int cvr, uint count)
		{
			return (Millibar(channel, (int)count) - channel.AnaSensor.Sensor.Offset) / 98.0665;
		}

		/// <summary>
		/// The millibar of a raw A/D count of an analogue input, whose zero is mid-scale (2048 of the
		/// 12 bits). CalAnalogueValue converts a count from 0 with PCAL in logger units (x100, as
		/// 016's channel report hands it), so the sensor's PCAL in mV gives a hundredth.
		/// </summary>
		private static double Millibar(Channel channel, int count)
		{
			count -= 2048;
			return Math.Sign(count) * channel.AnaSensor.CalAnalogueValue((uint)Math.Abs(count), false, false) / 100;
		}

		#endregion

		/// <summary>The logger's link over the serial port or a modem call: their send, receive and flush.</summary>
		private class Link : ICommsLink
		{
			private Action<byte[]> m_Send;
			private Action<byte[], int, int> m_Receive;
			private Action m_Flush;

			public Link(Action<byte[]> send, Action<byte[], int, int> receive, Action flush)
			{
				m_Send = send;
				m_Receive = receive;
				m_Flush = flush;
			}

			public void Send(byte[] frame)
			{
				m_Send(frame);
			}

			public void Receive(byte[] buffer, int offset, int count)
			{
				m_Receive(buffer, offset, count);
			}

			public void Flush()
			{
				m_Flush();
			}
		}
	}
}
