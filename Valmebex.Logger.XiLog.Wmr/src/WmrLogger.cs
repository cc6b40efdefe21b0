using System;
using System.Globalization;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.Wmr.DB;

namespace Valmebex.Logger.XiLog.Wmr
{
	/// <summary>
	/// A WMR water meter reader: a XiLog logger reading one or two water meters (channels A and
	/// B), over the cable (serial port) or by SMS (GSM modem or Internet SMS) to
	/// LoggerPhoneNumber. It reads and writes the reader's settings (site names and numbers,
	/// channel configuration, flow alarms, report times, flow indexes, network setup, alarm
	/// details), reads its logged data over the cable and asks for its reports by SMS. Over the
	/// cable each reading is returned; over SMS a command is only sent, and the reader's replies,
	/// reports and alarms raise the events when they arrive.
	/// </summary>
	public class WmrLogger : XiLogBaseLogger, ILogger, ITextLogger
	{
		/// <summary>The reply kinds of the reader's own commands (after the XiLog base's).</summary>
		[Flags]
		public enum WmrCommandFlags : ulong
		{
			BasicOperatingParameters = 0x10000,
			ChannelConfigurationDigital = 0x20000,
			EventTriggerDigital = 0x40000,
			MessageTransmitTime = 0x80000,
			FlowIndex = 0x100000,
			NetworkSetup = 0x200000,
			AlarmDetails = 0x400000,
			LoggedDataRange = 0x800000,
			DailyData = 0x1000000,
			Alarm = 0x2000000
		}

		public WmrLogger(CommsType eCommsType) : base(eCommsType)
		{
		}

		public WmrLogger(CommsType eCommsType, bool a_blnConnectServer) : base(eCommsType, a_blnConnectServer)
		{
		}

		/// <summary>The channel index of a channel letter: 1 for B, 0 for A.</summary>
		public static int ChannelIndex(string channel)
		{
			return channel.Trim().ToUpper() == "B" ? 1 : 0;
		}

		#region ILogger, ITextLogger

		public string LoggerDescription { get { return "WMR"; } }
		public string LoggerFamilyName { get { return "WMR"; } }
		public string SiteDesc { get { return LoggerPhoneNumber.Length > 0 ? LoggerPhoneNumber : LoggerFamilyName; } }

		public LoggerResponse[] LoggerResponses
		{
			get
			{
				string p = ((ITextLogger)this).LoggerResponsePrefix;
				return new LoggerResponse[]
				{
					Response(p + WmrLoggerCommandBuilder.LC_BASIC_OPERATING_PARAMETERS, WmrCommandFlags.BasicOperatingParameters, "Basic Operating Parameters", typeof(BasicOperatingParametersResponseEventArgs)),
					Response(p + WmrLoggerCommandBuilder.LC_CHANNEL_CONFIGURATION, WmrCommandFlags.ChannelConfigurationDigital, "Channel Configuration", typeof(ChannelConfigurationDigitalResponseEventArgs)),
					Response(p + XiLogBaseLoggerCommandBuilder.LC_DIGITAL_EVENT_TRIGGER, WmrCommandFlags.EventTriggerDigital, "Event Triggers", typeof(EventTriggerDigitalResponseEventArgs)),
					Response(p + XiLogBaseLoggerCommandBuilder.LC_MESSAGE_TRANSMIT_TIME, WmrCommandFlags.MessageTransmitTime, "Message Transmit Time", typeof(MessageTransmitTimeResponseEventArgs)),
					Response(p + WmrLoggerCommandBuilder.LC_FLOW_INDEX, WmrCommandFlags.FlowIndex, "Flow Index", typeof(FlowIndexResponseEventArgs)),
					Response(p + WmrLoggerCommandBuilder.LC_NETWORK_SETUP, WmrCommandFlags.NetworkSetup, "Network Setup", typeof(NetworkSetupResponseEventArgs)),
					Response(p + WmrLoggerCommandBuilder.LC_ALARM_DETAILS, WmrCommandFlags.AlarmDetails, "Alarm Details", typeof(AlarmDetailsResponseEventArgs)),
					Response(p + WmrLoggerCommandBuilder.LC_LOGGED_DATA_RANGE, WmrCommandFlags.LoggedDataRange, "Logged Data Range", typeof(StringResponseEventArgs)),
					Response(p + WmrLoggerCommandBuilder.LC_DAILY_DATA, WmrCommandFlags.DailyData, "Daily Data", typeof(DailyDataResponseEventArgs)),
					Response(p + WmrLoggerCommandBuilder.LC_ALARM, WmrCommandFlags.Alarm, "Alarm", typeof(AlarmResponseEventArgs)),
					// Taken in place of the XiLog base's 10-bit report, which the reader's reports replace.
					new BinaryReportResponse(BinaryReportResponse.MessageTypeEnum._10BitreportMessage, (SMS.SMSLogger.SMSLoggerCommandFlags)XiLogBaseCommandFlags._10BitReportMessage, "10 bit WMR report message", typeof(_10BitWMRMessageResponseEventArgs)),
				};
			}
		}

		public LoggerCommandBuilder CreateCommandBuilder()
		{
			return new WmrLoggerCommandBuilder(this);
		}

		public override string SMSListenerDescription { get { return LoggerFamilyName; } }

		private static TextLoggerResponse Response(string prefix, WmrCommandFlags flag, string description, Type args)
		{
			return new TextLoggerResponse(prefix, (TextLoggerCommandFlags)flag, description, args);
		}

		#endregion

		#region Events

		public event AlarmResponseReceivedHandler AlarmResponseReceived { add { Add(WmrCommandFlags.Alarm, value); } remove { Remove(WmrCommandFlags.Alarm, value); } }
		public event _10BitWMRMessageResponseReceivedHandler _10BitWMRMessageResponseReceived { add { Add((WmrCommandFlags)XiLogBaseCommandFlags._10BitReportMessage, value); } remove { Remove((WmrCommandFlags)XiLogBaseCommandFlags._10BitReportMessage, value); } }
		public event BasicOperatingParametersResponseReceivedHandler BasicOperatingParametersResponseReceived { add { Add(WmrCommandFlags.BasicOperatingParameters, value); } remove { Remove(WmrCommandFlags.BasicOperatingParameters, value); } }
		public event ChannelConfigurationDigitalResponseReceivedHandler ChannelConfigurationDigitalResponseReceived { add { Add(WmrCommandFlags.ChannelConfigurationDigital, value); } remove { Remove(WmrCommandFlags.ChannelConfigurationDigital, value); } }
		public event FlowIndexResponseReceivedHandler FlowIndexResponseReceived { add { Add(WmrCommandFlags.FlowIndex, value); } remove { Remove(WmrCommandFlags.FlowIndex, value); } }
		public event MessageTransmitTimeResponseReceivedHandler MessageTransmitTimeResponseReceived { add { Add(WmrCommandFlags.MessageTransmitTime, value); } remove { Remove(WmrCommandFlags.MessageTransmitTime, value); } }

		private void Add(WmrCommandFlags flag, Delegate handler)
		{
			AddResponseHandler((LoggerCommandFlags)flag, handler);
		}

		private void Remove(WmrCommandFlags flag, Delegate handler)
		{
			RemoveResponseHandler((LoggerCommandFlags)flag, handler);
		}

		#endregion

		#region Commands

		private WmrLoggerCommandBuilder Builder { get { return (WmrLoggerCommandBuilder)m_objLoggerCommandBuilder; } }

		private T Ask<T>(string command, WmrCommandFlags flag) where T : LoggerResponseEventArgs
		{
			return Ask<T>(command, (LoggerCommandFlags)flag);
		}

		private bool Tell(string command, string description, WmrCommandFlags flag)
		{
			return SendCommand(command, "TX: " + description, (TextLoggerCommandFlags)flag);
		}

		public BasicOperatingParametersResponseEventArgs GetBasicOperatingParameters()
		{
			return Ask<BasicOperatingParametersResponseEventArgs>(WmrLoggerCommandBuilder.LC_BASIC_OPERATING_PARAMETERS, WmrCommandFlags.BasicOperatingParameters);
		}

		public bool SetBasicOperatingParameters(string siteNameA, string siteNameB, string hostNumber, string meterNumberA, string meterNumberB, string mobileNumber, int credit)
		{
			return Tell(Builder.Set(WmrLoggerCommandBuilder.LC_BASIC_OPERATING_PARAMETERS, WmrLoggerCommandBuilder.Quote(siteNameA), WmrLoggerCommandBuilder.Quote(siteNameB), hostNumber,
				WmrLoggerCommandBuilder.Quote(meterNumberA), WmrLoggerCommandBuilder.Quote(meterNumberB), mobileNumber, credit), "Setting basic operating parameters", WmrCommandFlags.BasicOperatingParameters);
		}

		public ChannelConfigurationDigitalResponseEventArgs GetChannelConfigurationDigital()
		{
			return Ask<ChannelConfigurationDigitalResponseEventArgs>(WmrLoggerCommandBuilder.LC_CHANNEL_CONFIGURATION, WmrCommandFlags.ChannelConfigurationDigital);
		}

		/// <summary>Sends the channels' settings: sensor, report and its SMS flag, the minimum flow window, the units, then flash fire, PIR and FRM of A and B.</summary>
		public bool SetChannelConfigurationDigital(int sensorType, int reportType, int smsReportFlag, DateTime minFlowRateWindow, int flowRateUnits, int flowTotalUnits,
			int flashFireA, double pirA, float frmA, int flashFireB, double pirB, float frmB)
		{
			return Tell(Builder.Set(WmrLoggerCommandBuilder.LC_CHANNEL_CONFIGURATION, sensorType, reportType, smsReportFlag, minFlowRateWindow, flowRateUnits, flowTotalUnits,
				flashFireA, pirA, frmA, flashFireB, pirB, frmB), "Setting channel configuration", WmrCommandFlags.ChannelConfigurationDigital);
		}

		public EventTriggerDigitalResponseEventArgs GetEventTriggerDigital()
		{
			return Ask<EventTriggerDigitalResponseEventArgs>(Builder.QueryDigitalEventTriggerCommand(), WmrCommandFlags.EventTriggerDigital);
		}

		public bool SetEventTriggerDigital(double highA, bool highAEnabled, double lowA, bool lowAEnabled, double highB, bool highBEnabled, double lowB, bool lowBEnabled)
		{
			return Tell(Builder.SetDigitalEventTriggerCommand(highA, highAEnabled, lowA, lowAEnabled, highB, highBEnabled, lowB, lowBEnabled), "Setting event triggers", WmrCommandFlags.EventTriggerDigital);
		}

		public MessageTransmitTimeResponseEventArgs GetMessageTransmitTime()
		{
			return Ask<MessageTransmitTimeResponseEventArgs>(Builder.QueryMessageTransmitTimeCommand(), WmrCommandFlags.MessageTransmitTime);
		}

		public bool SetMessageTransmitTime(DateTime time, int period, int day)
		{
			return Tell(Builder.Set(XiLogBaseLoggerCommandBuilder.LC_MESSAGE_TRANSMIT_TIME, time, period, day), "Setting message transmit time", WmrCommandFlags.MessageTransmitTime);
		}

		/// <summary>The channel's (0 A, 1 B) meter flow index; -1 when remote.</summary>
		public long GetFlowIndex(int channel)
		{
			FlowIndexResponseEventArgs e = Ask<FlowIndexResponseEventArgs>(Builder.Set(WmrLoggerCommandBuilder.LC_FLOW_INDEX, WmrLoggerCommandBuilder.Channel(channel)), WmrCommandFlags.FlowIndex);
			return e == null ? -1 : e.TotalVolume;
		}

		public bool SetFlowIndex(int channel, long volume)
		{
			return Tell(Builder.Set(WmrLoggerCommandBuilder.LC_FLOW_INDEX, WmrLoggerCommandBuilder.Channel(channel), volume), "Setting flow index", WmrCommandFlags.FlowIndex);
		}

		public NetworkSetupResponseEventArgs GetNetworkSetup()
		{
			return Ask<NetworkSetupResponseEventArgs>(WmrLoggerCommandBuilder.LC_NETWORK_SETUP, WmrCommandFlags.NetworkSetup);
		}

		public bool SetNetworkSetup(bool syncGSM, int gmtOffset, bool xms, string network)
		{
			return Tell(Builder.Set(WmrLoggerCommandBuilder.LC_NETWORK_SETUP, syncGSM, gmtOffset, xms, network), "Setting network", WmrCommandFlags.NetworkSetup);
		}

		public AlarmDetailsResponseEventArgs GetAlarmDetails()
		{
			return Ask<AlarmDetailsResponseEventArgs>(WmrLoggerCommandBuilder.LC_ALARM_DETAILS, WmrCommandFlags.AlarmDetails);
		}

		public bool SetAlarmDetails(byte cableCutTrigger, string cableCutText, string doorText, string commissionModeText)
		{
			return Tell(Builder.Set(WmrLoggerCommandBuilder.LC_ALARM_DETAILS, cableCutTrigger, WmrLoggerCommandBuilder.Quote(cableCutText), WmrLoggerCommandBuilder.Quote(doorText),
				WmrLoggerCommandBuilder.Quote(commissionModeText)), "Setting alarm details", WmrCommandFlags.AlarmDetails);
		}

		/// <summary>Asks the reader to send the channel's (A or B) latest report now.</summary>
		public bool RequestImmediateTransmission(string channel)
		{
			return SendCommand(Builder.Set(WmrLoggerCommandBuilder.LC_IMMEDIATE_TRANSMISSION, channel), "TX: Requesting report", (TextLoggerCommandFlags)0);
		}

		/// <summary>Asks the reader to send the report of the channel (A or B) dated as given (dd/MM/yy): the day up to that date.</summary>
		public bool RequestImmediateTransmission(string channel, string date)
		{
			return SendCommand(Builder.Set(WmrLoggerCommandBuilder.LC_IMMEDIATE_TRANSMISSION, channel, date), "TX: Requesting report", (TextLoggerCommandFlags)0);
		}

		/// <summary>The first and last day the reader holds data for (today for both when it does not say).</summary>
		public void GetLoggedDataRange(out DateTime start, out DateTime end)
		{
			StringResponseEventArgs e = Ask<StringResponseEventArgs>(WmrLoggerCommandBuilder.LC_LOGGED_DATA_RANGE, WmrCommandFlags.LoggedDataRange);
			start = end = DateTime.Today;
			if (e != null && e.Parameters.Length >= 2)
			{
				start = XiLogArgs.ToDate(e.Parameters[0]);
				end = XiLogArgs.ToDate(e.Parameters[1]);
			}
		}

		/// <summary>A channel's (0 A, 1 B) data of the day, over the cable; null when not answered.</summary>
		public WMR_DataBlock GetDailyData(int channel, DateTime day)
		{
			DailyDataResponseEventArgs e = Ask<DailyDataResponseEventArgs>(Builder.Set(WmrLoggerCommandBuilder.LC_DAILY_DATA, WmrLoggerCommandBuilder.Channel(channel),
				day.ToString("dd/MM/yy", CultureInfo.InvariantCulture)), WmrCommandFlags.DailyData);
			return e == null ? null : e.DataBlock;
		}

		#endregion
	}
}
