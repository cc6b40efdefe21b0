using System.Collections.Generic;
using DalleRex.CommonData;
using DalleRex.PrimeLogControl.Sensors;

namespace DalleRex.PrimeLogControl
{
	/// <summary>
	/// One input of the logger: its sensor (a digital one on digital inputs, an analogue one on
	/// analogue inputs), what it measures, its four logging functions and its current values.
	/// </summary>
	public class Channel
	{
		public const int LOGGING_FUNCTIONS = 4;

		private enChanType m_Type;
		private enChanNum m_Number;

		public bool ChannelAvailable;
		/// <summary>The index of the input's name in PLUtility.ChannelName.</summary>
		public int ChannelNum;
		public int SensorType;
		public LoggingFunctionEnum MeasType = LoggingFunctionEnum.None;
		public double CurrentValue = Logger.FLOAT_NO_VALUE;
		public double CurrentTotal = Logger.FLOAT_NO_VALUE;
		public DigitalSensor DigSensor;
		public AnalogueSensor AnaSensor;
		public LoggerData[] m_objLoggerData = new LoggerData[LOGGING_FUNCTIONS];

		public Channel(enChanType type, enChanNum number)
		{
			m_Type = type;
			m_Number = number;
			ChannelNum = (int)number;
			if (type == enChanType.Digital)
				DigSensor = new DigitalSensor();
			else if (type == enChanType.Analogue)
				AnaSensor = new AnalogueSensor();
			for (int i = 0; i < LOGGING_FUNCTIONS; i++)
				m_objLoggerData[i] = new LoggerData((enLogFuncType)i, number, 0);
		}

		public enChanType ChannelType { get { return m_Type; } set { m_Type = value; } }
		public enChanNum Number { get { return m_Number; } }

		/// <summary>The input's inputs are digital 1a, 1b, 2a, 2b (channel order 0, 1, 3, 4); analogue 1 and 2 are 2 and 5.</summary>
		public static enChanType TypeOf(int index)
		{
			return index == 2 || index == 5 ? enChanType.Analogue : enChanType.Digital;
		}

		/// <summary>What a digital input measures for its use.</summary>
		public static LoggingFunctionEnum DigitalMeasurement(PrimeLogComms.CmdHostDigitalInfo.enDigApp application)
		{
			switch (application)
			{
				case PrimeLogComms.CmdHostDigitalInfo.enDigApp.FlowMeter:
					return LoggingFunctionEnum.Flow;
				case PrimeLogComms.CmdHostDigitalInfo.enDigApp.RainGauge:
					return LoggingFunctionEnum.Rainfall;
			}
			return LoggingFunctionEnum.DigitalInput;
		}

		/// <summary>What an analogue input measures: a flow for stream uses, else what its sensor's group measures.</summary>
		public static LoggingFunctionEnum AnalogueMeasurement(enAnaApp application, int sensorIndex)
		{
			if (application >= enAnaApp.RectangularWeir)
				return LoggingFunctionEnum.Flow;
			if (application == enAnaApp.Surcharging)
				return LoggingFunctionEnum.Level;
			switch (PLUtility.Instance.SensorIndexToAppGroup(sensorIndex))
			{
				case sAppGroup.enAppGroup.Level:
					return LoggingFunctionEnum.Level;
				case sAppGroup.enAppGroup.Flow:
					return LoggingFunctionEnum.Flow;
				case sAppGroup.enAppGroup.Velocity:
					return LoggingFunctionEnum.ANALOGUE;
			}
			return LoggingFunctionEnum.Pressure;
		}

		/// <summary>Makes what the input and its functions measure follow the input's sensor and use.</summary>
		public void UpdateMeasurement()
		{
			MeasType = DigSensor != null ? DigitalMeasurement(DigSensor.ApplicationInt) : AnalogueMeasurement(AnaSensor.ApplicationInt, AnaSensor.SensorIndex);
			foreach (LoggerData data in m_objLoggerData)
			{
				DataUnitsType units = data.MeasurementUnits;
				LoggingFunctionEnum old = data.MeasurementType;
				data.SetMeasurement(MeasType);
				if (old == data.MeasurementType)
					data.MeasurementUnits = units;
			}
		}

		/// <summary>The current value register of a logging function of this input: the input's number times 8 plus the function.</summary>
		public int GetLoggingFuncCVR(int logFuncType)
		{
			return (int)m_Number * 8 + logFuncType;
		}
	}

	/// <summary>
	/// A logging function of an input: how and how often it logs, what it measures in which units,
	/// its events, and the readings read back from the logger.
	/// </summary>
	public class LoggerData
	{
		private enChanNum m_Channel;

		public enLogFuncType LoggingFunctionType;
		public enLogFuncMode LoggingMode = enLogFuncMode.Off;
		public enLogFuncMode PhantomLoggingMode = enLogFuncMode.Off;
		/// <summary>The measurement interval index (see PLUtility.IndexToMeasInt).</summary>
		public int MeasurementInterval = 16;
		public int PhantomMeasurementInterval;
		public LoggingFunctionEnum MeasurementType = LoggingFunctionEnum.None;
		public DataUnitsType MeasurementUnits = new DataUnitsType(DataUnitsEnum.None);
		/// <summary>Start and end of a defined logging span, in Julian seconds.</summary>
		public uint Start;
		public uint End;
		public Event[] mEvent = new Event[3];

		/// <summary>The readings read back: the time of the first and the values in base units at the interval.</summary>
		public System.DateTime ReadStart = System.DateTime.MinValue;
		public List<double> ReadValues = new List<double>();

		public LoggerData(enLogFuncType type, enChanNum channel, int application)
		{
			LoggingFunctionType = type;
			m_Channel = channel;
			for (int i = 0; i < mEvent.Length; i++)
				mEvent[i] = new Event();
			SetMeasurement(Channel.TypeOf((int)channel) == enChanType.Digital
				? Channel.DigitalMeasurement((PrimeLogComms.CmdHostDigitalInfo.enDigApp)application)
				: Channel.AnalogueMeasurement((enAnaApp)application, 0));
		}

		public enChanNum ChannelNumber { get { return m_Channel; } set { m_Channel = value; } }

		/// <summary>The current value register of this function.</summary>
		public byte CVR { get { return (byte)((int)m_Channel * 8 + (int)LoggingFunctionType); } }

		/// <summary>Sets what the function measures from what its input measures, with that measurement's base units.</summary>
		public void SetMeasurement(LoggingFunctionEnum inputMeasurement)
		{
			MeasurementType = LoggingFunctionType == enLogFuncType.FlwT ? LoggingFunctionEnum.VOLUME : inputMeasurement;
			MeasurementUnits = new DataUnitsType(DataUnitsType.GetPrimeLogBaseUnits(MeasurementType));
		}

		public string LoggingModeDescription
		{
			get
			{
				switch (LoggingMode)
				{
					case enLogFuncMode.CONTINUOUS:
						return "Continuous";
					case enLogFuncMode.LMODE_DEFINED:
						return "Defined start and stop";
					case enLogFuncMode.External:
						return "External memory";
				}
				return "Off";
			}
		}
	}

	/// <summary>An event a logging function raises: its kind, thresholds, alarm and the output it drives.</summary>
	public class Event
	{
		public enEventType EventType = enEventType.NONE;
		public float HighThreshold;
		public float LowThreshold;
		public float DeadBand;
		public byte Alarm;
		/// <summary>The digital output driven (0-based), or -1.</summary>
		public int Output = -1;
		public uint VolumeThreshold;
		public byte cvr;
	}

	/// <summary>One of the logger's digital outputs.</summary>
	public class DigitalOutput
	{
		public bool OutputAvailable = true;
		public bool ActiveHigh;
		public uint VolumeThreshold;
	}

	/// <summary>The events read back from the logger.</summary>
	public class EventLog
	{
		private System.Collections.ArrayList m_Entries = new System.Collections.ArrayList();

		public System.Collections.ArrayList EventLogEntries { get { return m_Entries; } }
	}

	/// <summary>One event of the logger's event store.</summary>
	public class EventLogEntry
	{
		public EventType EventType;
		/// <summary>The state number of the event kind (see CommonData's *EventState enums).</summary>
		public int EventState;
		public int m_intChannel;
		public byte m_bytCVR;
		public double m_dblValue;
		public System.DateTime m_dtDateTime;
	}

	/// <summary>Progress of a read: a message, a count, a maximum or one more item done.</summary>
	public class ProgressBarUpdateEventArgs : System.EventArgs
	{
		private enProgressType m_Type;
		private string m_Value;

		public ProgressBarUpdateEventArgs(enProgressType type, string value)
		{
			m_Type = type;
			m_Value = value;
		}

		public enProgressType ProgressType { get { return m_Type; } }
		public string ProgressValue { get { return m_Value; } }
	}
}
