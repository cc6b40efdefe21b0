using System;
using System.Windows.Forms;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW
{
	/// <summary>
	/// A XiLog logger, over the cable (serial port Port) or by SMS (GSM modem or Internet SMS,
	/// to LoggerPhoneNumber). It reads and writes the XiLog settings (host and alarm numbers,
	/// standby and event windows, message transmit time, channels and their alarm triggers, flow
	/// totals, clock), reads current values, signal strength and logged data, calibrates pressure
	/// sensors and blanks the logger. Over the cable each reading is returned; over SMS a command
	/// is only sent, and the logger's replies (and its alarms) raise the events when they arrive.
	/// </summary>
	public class XiLogLogger : XiLogBaseLogger, ILogger, ITextLogger
	{
		/// <summary>The reply kinds of the XiLog logger's own commands (after the XiLog base's).</summary>
		[Flags]
		public enum XiLogCommandFlags : ulong
		{
			HostNumber = 0x10000,
			Standby = 0x20000,
			EventWindow = 0x40000,
			AlarmNumber = 0x80000,
			AlarmStandby = 0x100000,
			MessageTransmitTime = 0x200000,
			ChannelDigital = 0x400000,
			ChannelAnalogue = 0x800000,
			DailyEvents = 0x1000000,
			WindowedEvents = 0x2000000,
			FlowTotal = 0x4000000,
			CurrentValues = 0x8000000,
			SignalStrength = 0x10000000,
			ClockAdjust = 0x20000000,
			Blank = 0x40000000,
			AutoCalibration = 0x100000000,
			LoggedDataRange = 0x200000000,
			DailyReport = 0x400000000,
			Alarm = 0x800000000
		}

		public delegate void HN1Resp(object sender, StringResponseEventArgs e);
		public delegate void StandbyResp(object sender, StartEndDaysArgs e);
		public delegate void EventWindowResp(object sender, StartEndDaysArgs e);
		public delegate void AlarmNumberResp(object sender, StringResponseEventArgs e);
		public delegate void AlarmStandyDurResp(object sender, StringResponseEventArgs e);
		public delegate void WETResp(object sender, WindowedEventArgs e);
		public delegate void DETResp(object sender, DailyEventArgs e);

		private int m_Port = 1;

		public XiLogLogger(CommsType eCommsType) : base(eCommsType)
		{
		}

		public XiLogLogger(CommsType eCommsType, int port) : base(eCommsType)
		{
			m_Port = port;
		}

		/// <summary>The serial port (COM number) the cable is on.</summary>
		public int Port { get { return m_Port; } set { m_Port = value; } }

		public static string GetResourceString(string key)
		{
			return XiLogRes.GetResourceString(key);
		}

		#region ILogger, ITextLogger

		public string LoggerDescription { get { return "XiLog"; } }
		public string LoggerFamilyName { get { return "XiLog"; } }
		public string SiteDesc { get { return LoggerPhoneNumber.Length > 0 ? LoggerPhoneNumber : LoggerFamilyName; } }

		public LoggerResponse[] LoggerResponses
		{
			get
			{
				string p = ((ITextLogger)this).LoggerResponsePrefix;
				return new LoggerResponse[]
				{
					Response(p + XiLogLoggerCommandBuilder.LC_HOST_NUMBER, XiLogCommandFlags.HostNumber, "Host Number", typeof(StringResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_STANDBY, XiLogCommandFlags.Standby, "Standby", typeof(StartEndDaysArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_EVENT_WINDOW, XiLogCommandFlags.EventWindow, "Event Window", typeof(StartEndDaysArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_ALARM_NUMBER, XiLogCommandFlags.AlarmNumber, "Alarm Number", typeof(StringResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_ALARM_STANDBY, XiLogCommandFlags.AlarmStandby, "Alarm Standby Duration", typeof(StringResponseEventArgs)),
					Response(p + XiLogBaseLoggerCommandBuilder.LC_MESSAGE_TRANSMIT_TIME, XiLogCommandFlags.MessageTransmitTime, "Message Transmit Time", typeof(MessageReceiveTimeResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_CHANNEL_DIGITAL, XiLogCommandFlags.ChannelDigital, "Digital Channel", typeof(DigitalChannelArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_CHANNEL_ANALOGUE, XiLogCommandFlags.ChannelAnalogue, "Analogue Channel", typeof(AnalogueChannelArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_DAILY_EVENTS, XiLogCommandFlags.DailyEvents, "Daily Event Triggers", typeof(DailyEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_WINDOWED_EVENTS, XiLogCommandFlags.WindowedEvents, "Windowed Event Triggers", typeof(WindowedEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_FLOW_TOTAL, XiLogCommandFlags.FlowTotal, "Flow Total", typeof(FlowTotalResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_CURRENT_VALUES, XiLogCommandFlags.CurrentValues, "Current Values", typeof(LoggerCurrentValuesArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_SIGNAL_STRENGTH, XiLogCommandFlags.SignalStrength, "Signal Strength", typeof(IntegerResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_CLOCK_ADJUST, XiLogCommandFlags.ClockAdjust, "Clock Adjust", typeof(IntegerResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_BLANK, XiLogCommandFlags.Blank, "Blank", typeof(BooleanResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_AUTO_CALIBRATION, XiLogCommandFlags.AutoCalibration, "Auto Calibration", typeof(IntegerResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_LOGGED_DATA_RANGE, XiLogCommandFlags.LoggedDataRange, "Logged Data Range", typeof(StringResponseEventArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_DAILY_REPORT, XiLogCommandFlags.DailyReport, "Daily Report", typeof(DailyReportArgs)),
					Response(p + XiLogLoggerCommandBuilder.LC_ALARM, XiLogCommandFlags.Alarm, "Alarm", typeof(AlarmResponseEventArgs)),
				};
			}
		}

		public LoggerCommandBuilder CreateCommandBuilder()
		{
			return new XiLogLoggerCommandBuilder(this);
		}

		public override string SMSListenerDescription { get { return LoggerFamilyName; } }

		private static TextLoggerResponse Response(string prefix, XiLogCommandFlags flag, string description, Type args)
		{
			return new TextLoggerResponse(prefix, (TextLoggerCommandFlags)flag, description, args);
		}

		#endregion

		#region Events

		public event HN1Resp HN1RespReceived { add { Add(XiLogCommandFlags.HostNumber, value); } remove { Remove(XiLogCommandFlags.HostNumber, value); } }
		public event StandbyResp StandbyRespReceived { add { Add(XiLogCommandFlags.Standby, value); } remove { Remove(XiLogCommandFlags.Standby, value); } }
		public event EventWindowResp EventWindowRespReceived { add { Add(XiLogCommandFlags.EventWindow, value); } remove { Remove(XiLogCommandFlags.EventWindow, value); } }
		public event AlarmNumberResp AlarmNumberRespReceived { add { Add(XiLogCommandFlags.AlarmNumber, value); } remove { Remove(XiLogCommandFlags.AlarmNumber, value); } }
		public event AlarmStandyDurResp AlarmStandyDurRespReceived { add { Add(XiLogCommandFlags.AlarmStandby, value); } remove { Remove(XiLogCommandFlags.AlarmStandby, value); } }
		public event MessageReceiveTimeResponseReceivedHandler MessageTransmitTimeResponseReceived { add { Add(XiLogCommandFlags.MessageTransmitTime, value); } remove { Remove(XiLogCommandFlags.MessageTransmitTime, value); } }
		public event DigitalChannelReceivedHandler CCDResponseReceived { add { Add(XiLogCommandFlags.ChannelDigital, value); } remove { Remove(XiLogCommandFlags.ChannelDigital, value); } }
		public event AnalogueChannelArgsReceivedHandler CCAResponseReceived { add { Add(XiLogCommandFlags.ChannelAnalogue, value); } remove { Remove(XiLogCommandFlags.ChannelAnalogue, value); } }
		public event DETResp DailyEventTriggerRespReceived { add { Add(XiLogCommandFlags.DailyEvents, value); } remove { Remove(XiLogCommandFlags.DailyEvents, value); } }
		public event WETResp WindowedEventTriggerRespReceived { add { Add(XiLogCommandFlags.WindowedEvents, value); } remove { Remove(XiLogCommandFlags.WindowedEvents, value); } }
		public event FlowTotalResponseReceivedHandler FlowTotalResponseReceived { add { Add(XiLogCommandFlags.FlowTotal, value); } remove { Remove(XiLogCommandFlags.FlowTotal, value); } }
		public event LoggerCurrentValuesResponseReceivedHandler LoggerCurrentValuesResponseReceived { add { Add(XiLogCommandFlags.CurrentValues, value); } remove { Remove(XiLogCommandFlags.CurrentValues, value); } }
		public event AlarmResponseReceivedHandler AlarmResponseReceived { add { Add(XiLogCommandFlags.Alarm, value); } remove { Remove(XiLogCommandFlags.Alarm, value); } }

		private void Add(XiLogCommandFlags flag, Delegate handler)
		{
			AddResponseHandler((LoggerCommandFlags)flag, handler);
		}

		private void Remove(XiLogCommandFlags flag, Delegate handler)
		{
			RemoveResponseHandler((LoggerCommandFlags)flag, handler);
		}

		#endregion

		#region Connection

		/// <summary>Opens the cable link on Port; true when the logger answers.</summary>
		public bool Connect()
		{
			return Connect(null);
		}

		public bool Connect(Control owner)
		{
			return base.Connect(owner, m_Port);
		}

		#endregion

		#region Commands

		private XiLogLoggerCommandBuilder Builder { get { return (XiLogLoggerCommandBuilder)m_objLoggerCommandBuilder; } }

		private T Ask<T>(string command, XiLogCommandFlags flag) where T : LoggerResponseEventArgs
		{
			return Ask<T>(command, (LoggerCommandFlags)flag);
		}

		private bool Tell(string command, string description, XiLogCommandFlags flag)
		{
			return SendCommand(command, "TX: " + description, (TextLoggerCommandFlags)flag);
		}

		private static string Value(StringResponseEventArgs e)
		{
			return e == null ? "" : e.Value;
		}

		public string GetHostNumber()
		{
			return Value(Ask<StringResponseEventArgs>(Builder.Query(XiLogLoggerCommandBuilder.LC_HOST_NUMBER), XiLogCommandFlags.HostNumber));
		}

		public bool SetHostNumber(string number)
		{
			return Tell(Builder.Set(XiLogLoggerCommandBuilder.LC_HOST_NUMBER, number), "Setting host number", XiLogCommandFlags.HostNumber);
		}

		/// <summary>The standby (SBY) or event (EVW) window; null when remote.</summary>
		public StartEndDaysArgs GetStartEndDays(string code)
		{
			return Ask<StartEndDaysArgs>(Builder.Query(code), code == XiLogLoggerCommandBuilder.LC_STANDBY ? XiLogCommandFlags.Standby : XiLogCommandFlags.EventWindow);
		}

		public bool SetStartEndDays(string code, StartEndDays window)
		{
			return Tell(Builder.StartEndDays(code, window), "Setting " + code, code == XiLogLoggerCommandBuilder.LC_STANDBY ? XiLogCommandFlags.Standby : XiLogCommandFlags.EventWindow);
		}

		/// <summary>Alarm number 1 or 2.</summary>
		public string GetAlarmNumber(int number)
		{
			return Value(Ask<StringResponseEventArgs>(Builder.Query(XiLogLoggerCommandBuilder.LC_ALARM_NUMBER + number), XiLogCommandFlags.AlarmNumber));
		}

		public bool SetAlarmNumber(int number, string phoneNumber)
		{
			return Tell(Builder.Set(XiLogLoggerCommandBuilder.LC_ALARM_NUMBER + number, phoneNumber), "Setting alarm number", XiLogCommandFlags.AlarmNumber);
		}

		/// <summary>Minutes between alarms.</summary>
		public int GetAlarmStandby()
		{
			string value = Value(Ask<StringResponseEventArgs>(Builder.Query(XiLogLoggerCommandBuilder.LC_ALARM_STANDBY), XiLogCommandFlags.AlarmStandby));
			return value.Length > 0 ? int.Parse(value) : 0;
		}

		public bool SetAlarmStandby(int minutes)
		{
			return Tell(Builder.Set(XiLogLoggerCommandBuilder.LC_ALARM_STANDBY, minutes.ToString()), "Setting alarm standby", XiLogCommandFlags.AlarmStandby);
		}

		public void GetMessageTransmitTime(out TimeSpan time, out bool enabled)
		{
			MessageReceiveTimeResponseEventArgs e = Ask<MessageReceiveTimeResponseEventArgs>(Builder.QueryMessageTransmitTimeCommand(), XiLogCommandFlags.MessageTransmitTime);
			time = e == null ? TimeSpan.MaxValue : e.ReceiveTime;
			enabled = e != null && e.Enabled;
		}

		public bool SetMessageTransmitTime(TimeSpan time, bool enabled)
		{
			return Tell(Builder.SetMessageTransmitTimeCommand(time, enabled), "Setting message transmit time", XiLogCommandFlags.MessageTransmitTime);
		}

		public DigitalChannelArgs GetDigitalChannel(BoardProperties.BoardType board)
		{
			return Ask<DigitalChannelArgs>(Builder.Board(XiLogLoggerCommandBuilder.LC_CHANNEL_DIGITAL, board), XiLogCommandFlags.ChannelDigital);
		}

		public AnalogueChannelArgs GetAnalogueChannel(BoardProperties.BoardType board)
		{
			return Ask<AnalogueChannelArgs>(Builder.Board(XiLogLoggerCommandBuilder.LC_CHANNEL_ANALOGUE, board), XiLogCommandFlags.ChannelAnalogue);
		}

		/// <summary>Sends a channel's configuration (CCD or CCA with its values).</summary>
		public bool SetChannelConfig(string code, string values)
		{
			return Tell(Builder.Set(code, values), "Setting channel", code == XiLogLoggerCommandBuilder.LC_CHANNEL_DIGITAL ? XiLogCommandFlags.ChannelDigital : XiLogCommandFlags.ChannelAnalogue);
		}

		/// <summary>The alarm triggers of a board's channel of the kind, windowed or all day; null when remote.</summary>
		public EventTriggerArgs GetEventTriggers(BoardProperties.BoardType board, bool analogue, bool windowed)
		{
			if (windowed)
				return Ask<WindowedEventArgs>(Builder.Channel(XiLogLoggerCommandBuilder.LC_WINDOWED_EVENTS, board, analogue, ""), XiLogCommandFlags.WindowedEvents);
			return Ask<DailyEventArgs>(Builder.Channel(XiLogLoggerCommandBuilder.LC_DAILY_EVENTS, board, analogue, ""), XiLogCommandFlags.DailyEvents);
		}

		public bool SetEventTriggers(BoardProperties.BoardType board, bool analogue, bool windowed, EventTriggers triggers)
		{
			string code = windowed ? XiLogLoggerCommandBuilder.LC_WINDOWED_EVENTS : XiLogLoggerCommandBuilder.LC_DAILY_EVENTS;
			return Tell(Builder.Channel(code, board, analogue, Builder.Triggers(triggers)), "Setting event triggers", windowed ? XiLogCommandFlags.WindowedEvents : XiLogCommandFlags.DailyEvents);
		}

		public double GetFlowTotal(BoardProperties.BoardType board)
		{
			FlowTotalResponseEventArgs e = Ask<FlowTotalResponseEventArgs>(Builder.Board(XiLogLoggerCommandBuilder.LC_FLOW_TOTAL, board), XiLogCommandFlags.FlowTotal);
			return e == null ? 0 : e.FlowTotal;
		}

		public bool SetFlowTotal(BoardProperties.BoardType board, double total)
		{
			return Tell(Builder.Set(XiLogLoggerCommandBuilder.LC_FLOW_TOTAL, (int)board + "," + XiLogLoggerCommandBuilder.Number(total)), "Setting flow total", XiLogCommandFlags.FlowTotal);
		}

		public LoggerCurrentValuesArgs GetCurrentValues(BoardProperties.BoardType board)
		{
			return Ask<LoggerCurrentValuesArgs>(Builder.Board(XiLogLoggerCommandBuilder.LC_CURRENT_VALUES, board), XiLogCommandFlags.CurrentValues);
		}

		/// <summary>The modem's signal strength now (%); 0 when remote.</summary>
		public int GetSignalStrength()
		{
			IntegerResponseEventArgs e = Ask<IntegerResponseEventArgs>(Builder.Query(XiLogLoggerCommandBuilder.LC_SIGNAL_STRENGTH), XiLogCommandFlags.SignalStrength);
			return e == null ? 0 : e.Value;
		}

		/// <summary>Moves the logger's clock on (or back, negative) by the minutes.</summary>
		public bool AdjustClock(int minutes)
		{
			return Tell(Builder.Set(XiLogLoggerCommandBuilder.LC_CLOCK_ADJUST, minutes.ToString()), "Adjusting clock", XiLogCommandFlags.ClockAdjust);
		}

		/// <summary>Clears the logger's settings and powers its modem down; true when it confirms.</summary>
		public bool BlankLogger()
		{
			BooleanResponseEventArgs e = Ask<BooleanResponseEventArgs>(Builder.Query(XiLogLoggerCommandBuilder.LC_BLANK), XiLogCommandFlags.Blank);
			return e != null && e.Value;
		}

		/// <summary>Zeroes the pressure sensor of the board in open air; the offset the logger found.</summary>
		public int SetAutoCalibration(BoardProperties.BoardType board)
		{
			IntegerResponseEventArgs e = Ask<IntegerResponseEventArgs>(Builder.Board(XiLogLoggerCommandBuilder.LC_AUTO_CALIBRATION, board), XiLogCommandFlags.AutoCalibration);
			return e == null ? 0 : e.Value;
		}

		/// <summary>The first and last day the logger holds data for (today for both when it does not say).</summary>
		public void GetLoggedDataRange(out DateTime start, out DateTime end)
		{
			StringResponseEventArgs e = Ask<StringResponseEventArgs>(Builder.Query(XiLogLoggerCommandBuilder.LC_LOGGED_DATA_RANGE), XiLogCommandFlags.LoggedDataRange);
			start = end = DateTime.Today;
			if (e != null && e.Parameters.Length >= 2)
			{
				start = XiLogArgs.ToDate(e.Parameters[0]);
				end = XiLogArgs.ToDate(e.Parameters[1]);
			}
		}

		/// <summary>A board's logged data of the day, over the cable.</summary>
		public DailyReportArgs GetDailyReport(BoardProperties.BoardType board, DateTime date)
		{
			return Ask<DailyReportArgs>(Builder.BoardDate(XiLogLoggerCommandBuilder.LC_DAILY_REPORT, board, date), XiLogCommandFlags.DailyReport);
		}

		/// <summary>Asks by SMS for the board's flow report of the day; it comes back as an 11-bit report.</summary>
		public bool GetRDRF(BoardProperties.BoardType board, DateTime date)
		{
			return SendCommand(Builder.BoardDate(XiLogLoggerCommandBuilder.LC_REQUEST_FLOW_REPORT, board, date), "TX: Requesting flow report", (TextLoggerCommandFlags)0);
		}

		/// <summary>Asks by SMS for the board's pressure report of the day.</summary>
		public bool GetRDRP(BoardProperties.BoardType board, DateTime date)
		{
			return SendCommand(Builder.BoardDate(XiLogLoggerCommandBuilder.LC_REQUEST_PRESSURE_REPORT, board, date), "TX: Requesting pressure report", (TextLoggerCommandFlags)0);
		}

		#endregion
	}
}
