using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using Valmebex.Logger.SMS.Internet;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.XiLog.Wmr.DB;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>The outcome of a piece of work with a meter reader.</summary>
	public enum WMRProcessResponse
	{
		Success,
		Failed
	}

	/// <summary>
	/// The WMR plug-in's work with a meter reader and the database: programs a reader with a
	/// site's configuration (over the cable all of it, by SMS the groups of settings changed),
	/// reads a reader's configuration, reads its logged data over the cable or asks for its
	/// reports by SMS, and saves the reported flows as the sites' logged data (through the host's
	/// database or the remote database server).
	/// </summary>
	public class WmrDataManager
	{
		/// <summary>The plug-in's ID and the logger family of WMR sites.</summary>
		public const string WMR_ID = "WMR";
		public const string WMR_NAME = "WMR";

		public delegate void ProgressBarUpdateEventHandler(object sender, ProgressBarUpdateEventArgs e);

		public event ProgressBarUpdateEventHandler ProgressBarUpdate;

		/// <summary>Set (from any thread) to stop a readback over the cable.</summary>
		public volatile bool Cancel;

		private static ResourceManager resourceManager = new ResourceManager("XiLog.Wmr.UI.Languages.Language", Assembly.GetExecutingAssembly());
		private static readonly TimeSpan INTERVAL = _10BitWMRMessageResponseEventArgs.Interval;

		private IPlugBI m_objPlugIn;
		private IHostBI m_objHost;
		/// <summary>Where logged data goes: the remote database server, or the host's database.</summary>
		private object m_objDataBase;

		public WmrDataManager(IPlugBI a_objPlugIn, IHostBI a_objHost, object a_objDataBase)
		{
			m_objPlugIn = a_objPlugIn;
			m_objHost = a_objHost;
			m_objDataBase = a_objDataBase;
		}

		/// <summary>A new WMR site configuration with its two channels, A and B.</summary>
		public static void CreatWMRLoggerConfig(ref XiLogWMRLoggerConfig a_objConfig)
		{
			a_objConfig = new XiLogWMRLoggerConfig();
			a_objConfig.LoggerFamily = WMR_NAME;
			for (int i = 0; i < 2; i++)
			{
				XiLogWMRChannelConfig channel = new XiLogWMRChannelConfig(a_objConfig);
				channel.ID = ChannelConfig.IndexToID(i);
				channel.LoggingFunction = LoggingFunctionEnum.Flow;
				a_objConfig.Channels.Add(channel);
			}
		}

		private void Progress(enProgressType a_enType, object a_objValue)
		{
			if (ProgressBarUpdate != null)
				ProgressBarUpdate(this, new ProgressBarUpdateEventArgs(a_enType, Convert.ToString(a_objValue)));
		}

		private static void Connect(Form a_objOwner, WmrLogger a_objLogger)
		{
			if (!a_objLogger.Connect(a_objOwner, a_objLogger.SerialPort.Settings.Port))
				throw new Exception(resourceManager.GetString("srConnectionFailed"));
		}

		#region Program

		/// <summary>
		/// The commands that program the reader with the configuration, each with what it sets:
		/// over the cable all of them (with the network and the clock, set to GMT plus the offset
		/// in hours), by SMS those of the groups of settings changed since the configuration was
		/// taken (AcceptChanges). The alarm details go only to firmware 2.11 on, when asked for.
		/// </summary>
		private static List<KeyValuePair<string, Func<bool>>> ProgramSteps(WmrLogger a_objLogger, XiLogWMRLoggerConfig cfg, int a_intGMTOffset, bool a_blnAll)
		{
			List<KeyValuePair<string, Func<bool>>> steps = new List<KeyValuePair<string, Func<bool>>>();
			XiLogWMRChannelConfig a = (XiLogWMRChannelConfig)cfg.Channels[0], b = (XiLogWMRChannelConfig)cfg.Channels[1];
			string[] modified = cfg.GetModifiedProperties(), modifiedA = a.GetModifiedProperties(), modifiedB = b.GetModifiedProperties();
			if (a_blnAll || XiLogWmrPropertyChecker.SendBasicOperatingParameters(modified))
				steps.Add(Step("Site details", () => a_objLogger.SetBasicOperatingParameters(cfg.SiteName, cfg.VirtualSiteName, cfg.HostNumber, cfg.MeterNumberA, cfg.MeterNumberB, cfg.AlarmNumber, cfg.Credit)));
			if (a_blnAll || XiLogWmrPropertyChecker.SendChannelConfigurationDigital(modified, modifiedA, modifiedB))
				steps.Add(Step("Channels", () => a_objLogger.SetChannelConfigurationDigital(cfg.SensorType, cfg.ReportType, cfg.SMSReportFlag, cfg.MinFlowRateWindow, cfg.FlowRateUnits, cfg.FlowTotalUnits,
					a.FlashFire, a.PIR, a.FRM, b.FlashFire, b.PIR, b.FRM)));
			if (a_blnAll || XiLogWmrPropertyChecker.SendEventTriggerDigital(modified))
				steps.Add(Step("Flow alarms", () => a_objLogger.SetEventTriggerDigital(cfg.HighAlarmA, cfg.EnableHighAlarmA, cfg.LowAlarmA, cfg.EnableLowAlarmA, cfg.HighAlarmB, cfg.EnableHighAlarmB, cfg.LowAlarmB, cfg.EnableLowAlarmB)));
			if (a_blnAll || XiLogWmrPropertyChecker.SendMessageTransmitTime(modified))
				steps.Add(Step("Message transmit time", () => a_objLogger.SetMessageTransmitTime(cfg.MessageTransmitTime, cfg.Period, cfg.Day)));
			if (a_blnAll || XiLogWmrPropertyChecker.SendMessageReceiveTime(modified))
				steps.Add(Step("Message receive time", () => a_objLogger.SetMessageReceiveTime(cfg.MessageReceiveTime.TimeOfDay, cfg.EnableSMSReceipt)));
			if (a_blnAll || XiLogWmrPropertyChecker.SendFlowIndex(modifiedA))
				steps.Add(Step("Flow index A", () => a_objLogger.SetFlowIndex(0, a.MeterFlowIndex)));
			if (a_blnAll || XiLogWmrPropertyChecker.SendFlowIndex(modifiedB))
				steps.Add(Step("Flow index B", () => a_objLogger.SetFlowIndex(1, b.MeterFlowIndex)));
			if (a_blnAll)
			{
				steps.Add(Step("Network", () => a_objLogger.SetNetworkSetup(cfg.SyncGSM, a_intGMTOffset, cfg.useXMS, cfg.Network)));
				steps.Add(Step("Clock", () => a_objLogger.SetLoggerDateTime(DateTime.UtcNow.AddHours(a_intGMTOffset))));
			}
			if (cfg.ChangeAlarmValue && cfg.IsVersion2_11orGreater())
				steps.Add(Step("Alarm details", () => a_objLogger.SetAlarmDetails(cfg.CableCutAlarmTrigger, cfg.CableCutAlarmText, cfg.DoorAlarmText, cfg.CommisionModeAlarmText)));
			return steps;
		}

		private static KeyValuePair<string, Func<bool>> Step(string a_strText, Func<bool> a_objSend)
		{
			return new KeyValuePair<string, Func<bool>>(a_strText, a_objSend);
		}

		/// <summary>How many SMS programming the reader remotely with the configuration sends.</summary>
		public int CheckRemoteMessagesToSend(XiLogWMRLoggerConfig a_objConfig)
		{
			return ProgramSteps(null, a_objConfig, a_objConfig.GMTOffset, false).Count;
		}

		/// <summary>
		/// Programs the reader with the configuration: over the cable (connecting; the caller
		/// disconnects) all of it, after which the configuration takes the reader's serial number
		/// and versions; by SMS the settings changed. True when every command went.
		/// </summary>
		public bool ProgramWmr(Form a_objOwner, WmrLogger a_objLogger, ref XiLogWMRLoggerConfig a_objConfig, int a_intGMTOffset)
		{
			bool serial = a_objLogger.CommsType == CommsType.Serial;
			List<KeyValuePair<string, Func<bool>>> steps = ProgramSteps(a_objLogger, a_objConfig, a_intGMTOffset, serial);
			if (serial)
				Connect(a_objOwner, a_objLogger);
			Progress(enProgressType.Max, steps.Count);
			bool sent = true;
			foreach (KeyValuePair<string, Func<bool>> step in steps)
			{
				Progress(enProgressType.Text, step.Key);
				sent &= step.Value();
				Progress(enProgressType.Increment, 1);
			}
			if (serial)
			{
				LoggerInformationResponseEventArgs info;
				a_objLogger.GetLoggerInformation(out info);
				SetLoggerInformation(a_objConfig, info);
			}
			return sent;
		}

		private static void SetLoggerInformation(XiLogWMRLoggerConfig a_objConfig, LoggerInformationResponseEventArgs a_objInfo)
		{
			if (a_objInfo == null)
				return;
			a_objConfig.SerialNumber = a_objInfo.SerialNumber;
			a_objConfig.LoggerDescription = a_objInfo.LoggerDescription;
			a_objConfig.HardwareVersion = a_objInfo.HardwareVersion.ToString("F2");
			a_objConfig.SoftwareVersion = a_objInfo.SoftwareVersion.ToString("F2");
		}

		/// <summary>
		/// Reads the configuration of the reader on the cable (connecting, and disconnecting after
		/// when asked to).
		/// </summary>
		public XiLogWMRLoggerConfig ReadWMRConfig(Form a_objOwner, WmrLogger a_objLogger, bool a_blnDisconnect)
		{
			Connect(a_objOwner, a_objLogger);
			try
			{
				XiLogWMRLoggerConfig cfg = null;
				CreatWMRLoggerConfig(ref cfg);
				XiLogWMRChannelConfig a = (XiLogWMRChannelConfig)cfg.Channels[0], b = (XiLogWMRChannelConfig)cfg.Channels[1];
				Progress(enProgressType.Max, 9);
				Progress(enProgressType.Text, "Logger information");
				LoggerInformationResponseEventArgs info;
				a_objLogger.GetLoggerInformation(out info);
				SetLoggerInformation(cfg, info);
				Progress(enProgressType.Increment, 1);

				BasicOperatingParametersResponseEventArgs bop = a_objLogger.GetBasicOperatingParameters();
				cfg.SiteName = bop.SiteNameA;
				cfg.VirtualSiteName = bop.SiteNameB;
				cfg.HostNumber = bop.HostNumber;
				cfg.MeterNumberA = bop.MeterNumberA;
				cfg.MeterNumberB = bop.MeterNumberB;
				cfg.AlarmNumber = bop.MobileNumber;
				cfg.Credit = bop.Credit;
				Progress(enProgressType.Increment, 1);

				ChannelConfigurationDigitalResponseEventArgs channels = a_objLogger.GetChannelConfigurationDigital();
				cfg.SensorType = channels.SensorType;
				cfg.HasVirtualSite = channels.SensorType == (int)WmrSensorType.SensorEnum.Independant;
				cfg.ReportType = channels.ReportType;
				cfg.SMSReportFlag = channels.SMSReportFlag;
				cfg.MinFlowRateWindow = XiLogArgs.ToTime(channels.MinFlowRateWindow);
				cfg.FlowRateUnits = channels.FlowRateUnits;
				cfg.FlowTotalUnits = channels.FlowTotalUnits;
				a.FlashFire = channels.FlashFire_A;
				a.PIR = channels.PIR_A;
				a.FRM = channels.FRM_A;
				b.FlashFire = channels.FlashFire_B;
				b.PIR = channels.PIR_B;
				b.FRM = channels.FRM_B;
				Progress(enProgressType.Increment, 1);

				EventTriggerDigitalResponseEventArgs alarms = a_objLogger.GetEventTriggerDigital();
				cfg.HighAlarmA = alarms.HighA;
				cfg.EnableHighAlarmA = alarms.EnableHighA;
				cfg.LowAlarmA = alarms.LowA;
				cfg.EnableLowAlarmA = alarms.EnableLowA;
				cfg.HighAlarmB = alarms.HighB;
				cfg.EnableHighAlarmB = alarms.EnableHighB;
				cfg.LowAlarmB = alarms.LowB;
				cfg.EnableLowAlarmB = alarms.EnableLowB;
				Progress(enProgressType.Increment, 1);

				MessageTransmitTimeResponseEventArgs transmit = a_objLogger.GetMessageTransmitTime();
				cfg.MessageTransmitTime = XiLogArgs.ToTime(transmit.Time);
				cfg.Period = int.Parse(transmit.Period);
				cfg.Day = int.Parse(transmit.Day);
				TimeSpan receiveTime;
				bool receive;
				a_objLogger.GetMessageReceiveTime(out receiveTime, out receive);
				cfg.MessageReceiveTime = DateTime.Today.Add(receiveTime);
				cfg.EnableSMSReceipt = receive;
				Progress(enProgressType.Increment, 1);

				a.MeterFlowIndex = a_objLogger.GetFlowIndex(0);
				b.MeterFlowIndex = a_objLogger.GetFlowIndex(1);
				Progress(enProgressType.Increment, 1);

				NetworkSetupResponseEventArgs network = a_objLogger.GetNetworkSetup();
				cfg.SyncGSM = network.SyncGSM;
				cfg.GMTOffset = network.GMTOffset;
				cfg.useXMS = network.XMS;
				cfg.Network = network.Network;
				Progress(enProgressType.Increment, 1);

				cfg.Notes = a_objLogger.GetLoggerNotes();
				Progress(enProgressType.Increment, 1);

				if (cfg.IsVersion2_11orGreater())
				{
					AlarmDetailsResponseEventArgs details = a_objLogger.GetAlarmDetails();
					cfg.CableCutAlarmTrigger = details.CableCutAlarmTrigger;
					cfg.CableCutAlarmText = details.CableCutAlarmText;
					cfg.DoorAlarmText = details.DoorAlarmText;
					cfg.CommisionModeAlarmText = details.CommisionModeAlarmText;
				}
				Progress(enProgressType.Increment, 1);
				return cfg;
			}
			finally
			{
				if (a_blnDisconnect)
					a_objLogger.Disconnect();
			}
		}

		/// <summary>
		/// The logging functions a channel of the configuration keeps: its flows every 15 minutes,
		/// its daily volume and its meter's readings (which come at no fixed interval), put into
		/// the array (three) and the channel.
		/// </summary>
		public void PopulateLoggingFunctionConfiguration(XiLogWMRLoggingFunctionConfig[] a_arConfigs, XiLogWMRChannelConfig a_objChannel, XiLogWMRLoggerConfig a_objConfig)
		{
			ReadingsTypeEnum[] types = { ReadingsTypeEnum.General, ReadingsTypeEnum.Totalized, ReadingsTypeEnum.MeterReading };
			TimeSpan[] intervals = { INTERVAL, TimeSpan.FromDays(1), TimeSpan.Zero };
			a_objChannel.LoggingFunctions.Clear();
			for (int i = 0; i < a_arConfigs.Length; i++)
			{
				a_arConfigs[i] = new XiLogWMRLoggingFunctionConfig(a_objChannel);
				a_arConfigs[i].ReadingsType = types[i];
				a_arConfigs[i].DataInterval = intervals[i];
				a_arConfigs[i].DataUnits = new DataUnitsType((DataUnitsEnum)(i == 0 ? a_objConfig.FlowRateUnits : a_objConfig.FlowTotalUnits));
				a_objChannel.LoggingFunctions.Add(a_arConfigs[i]);
			}
		}

		#endregion

		#region Readback

		/// <summary>
		/// Reads the logged data of the reader on the cable, of every day it holds or of the days
		/// from the start to the end, and saves it to the sites the reader names: channel A's (and
		/// B's of a bi-directional meter) to site A, B's of independent meters to site B. Cancel
		/// stops it after the day it is reading.
		/// </summary>
		public void ReadBackWMRLocal(Form a_objOwner, WmrLogger a_objLogger, bool a_blnReadAll, DateTime a_dtStart, DateTime a_dtEnd)
		{
			Cancel = false;
			Connect(a_objOwner, a_objLogger);
			try
			{
				BasicOperatingParametersResponseEventArgs bop = a_objLogger.GetBasicOperatingParameters();
				ChannelConfigurationDigitalResponseEventArgs channels = a_objLogger.GetChannelConfigurationDigital();
				WmrSensorType.SensorEnum sensor = (WmrSensorType.SensorEnum)channels.SensorType;
				int count = sensor == WmrSensorType.SensorEnum.BiDirectional || sensor == WmrSensorType.SensorEnum.Independant ? 2 : 1;
				if (a_blnReadAll)
				{
					a_objLogger.GetLoggedDataRange(out a_dtStart, out a_dtEnd);
					// The last day is today's, not complete yet.
					a_dtEnd = a_dtEnd.AddDays(-1);
				}
				Progress(enProgressType.Max, ((a_dtEnd.Date - a_dtStart.Date).Days + 1) * count);
				int saved = 0;
				for (DateTime day = a_dtStart.Date; day <= a_dtEnd.Date && !Cancel; day = day.AddDays(1))
				{
					for (int channel = 0; channel < count; channel++)
					{
						string site = channel == 1 && sensor == WmrSensorType.SensorEnum.Independant ? bop.SiteNameB : bop.SiteNameA;
						Progress(enProgressType.Text, string.Format("{0} {1}", site, day.ToShortDateString()));
						WMR_DataBlock block = a_objLogger.GetDailyData(channel, day);
						if (block != null && block.AverageFlows.Count > 0)
						{
							double[] values = new double[block.AverageFlows.Count];
							for (int i = 0; i < values.Length; i++)
								values[i] = XiLogArgs.ToDouble((string)block.AverageFlows[i]);
							if (SaveLoggedData(m_objDataBase, m_objPlugIn, m_objHost, channel, site, bop.SiteNameA, day, (DataUnitsEnum)channels.FlowRateUnits, (DataUnitsEnum)channels.FlowTotalUnits, values, block.MeterIndex))
								saved++;
						}
						Progress(enProgressType.Increment, 1);
					}
				}
				if (saved == 0)
					throw new Exception(resourceManager.GetString("srNoLoggedData"));
				// A site first read here takes the reader's configuration: its family and setup file.
				DataBase database = m_objDataBase as DataBase;
				if (database != null && database.GetConfigData(database.FindObject(bop.SiteNameA, ObjectType.Site, null, false), typeof(XiLogWMRLoggerConfig)) == null)
					database.SetConfigData(ReadWMRConfig(a_objOwner, a_objLogger, false), true);
			}
			finally
			{
				a_objLogger.Disconnect();
			}
		}

		/// <summary>Asks the remote reader by SMS for the channel's (A or B) latest report.</summary>
		public bool ReabackWmrImmediate(WmrLogger a_objLogger, string a_strChannel)
		{
			return a_objLogger.RequestImmediateTransmission(a_strChannel);
		}

		/// <summary>Asks the remote reader by SMS for the channel's (A or B) reports dated from the start up to the end, which is exclusive, one SMS each.</summary>
		public bool ReabackWmrRemote(WmrLogger a_objLogger, string a_strChannel, DateTime a_dtStart, DateTime a_dtEnd)
		{
			bool sent = true;
			for (DateTime day = a_dtStart.Date; day < a_dtEnd.Date; day = day.AddDays(1))
				sent &= a_objLogger.RequestImmediateTransmission(a_strChannel, day.ToString("dd/MM/yy", CultureInfo.InvariantCulture));
			return sent;
		}

		#endregion

		#region Logged data

		/// <summary>Saves a reader's report (see SaveLoggedData) through the plug-in's database: the remote database server when in use.</summary>
		public static bool SaveSMSLoggedData(int a_intChannel, string a_strSiteName, string a_strMainSiteName, DateTime a_dtStart, DataUnitsEnum a_enUnits, DataUnitsEnum a_enFlowTotalUnits,
			MessageFormat.MessageFormatEnum a_enMessageFormat, double[] a_arValues, IPlugBI a_objPlugIn, IHostBI a_objHost, string a_strMeterNumber)
		{
			return SaveLoggedData(WmrPlugIn.GetDatabase(a_objPlugIn, true), a_objPlugIn, a_objHost, a_intChannel, a_strSiteName, a_strMainSiteName, a_dtStart, a_enUnits, a_enFlowTotalUnits, a_arValues, a_strMeterNumber);
		}

		/// <summary>
		/// Saves a channel's (0 A, 1 B) day of flows to the site (a virtual site of the main site
		/// when they differ): the flows every 15 minutes from the start, the day's volume (in the
		/// flow total units) and the meter's reading at its end when known. False when there is
		/// nothing to save.
		/// </summary>
		private static bool SaveLoggedData(object a_objDataBase, IPlugBI a_objPlugIn, IHostBI a_objHost, int a_intChannel, string a_strSiteName, string a_strMainSiteName, DateTime a_dtStart,
			DataUnitsEnum a_enUnits, DataUnitsEnum a_enFlowTotalUnits, double[] a_arValues, string a_strMeterNumber)
		{
			if (a_arValues == null || a_arValues.Length == 0 || a_strSiteName.Length == 0)
				return false;
			string name = "Flow " + ChannelConfig.IndexToID(a_intChannel);
			DateTime end = a_dtStart.AddTicks(INTERVAL.Ticks * a_arValues.Length);
			List<LoggingFunction> functions = new List<LoggingFunction>();
			LoggingFunction flows = new LoggingFunction(name, a_strSiteName, LoggingFunctionEnum.Flow, ReadingsTypeEnum.General, a_enUnits, INTERVAL);
			flows.AddLoggedDataBlock(a_dtStart.Add(INTERVAL), a_arValues, a_enUnits);
			functions.Add(flows);
			double litres = 0;
			foreach (double value in a_arValues)
			{
				if (!LoggingFunction.IsNoValueReading(value))
					litres += DataUnitsType.ConvertUnits(value, a_enUnits, DataUnitsEnum.lPerSecond) * INTERVAL.TotalSeconds;
			}
			LoggingFunction volume = new LoggingFunction(name, a_strSiteName, LoggingFunctionEnum.Flow, ReadingsTypeEnum.Totalized, a_enFlowTotalUnits, TimeSpan.FromDays(1));
			volume.AddLoggedDataBlock(end, new double[] { DataUnitsType.ConvertUnits(litres, DataUnitsEnum.l, a_enFlowTotalUnits) }, a_enFlowTotalUnits);
			functions.Add(volume);
			double index;
			if (double.TryParse(a_strMeterNumber, NumberStyles.Float, CultureInfo.InvariantCulture, out index))
			{
				LoggingFunction reading = new LoggingFunction(name, a_strSiteName, LoggingFunctionEnum.Flow, ReadingsTypeEnum.MeterReading, a_enFlowTotalUnits, TimeSpan.FromDays(1));
				reading.AddLoggedDataBlock(end, new double[] { index }, a_enFlowTotalUnits);
				functions.Add(reading);
			}
			IRemoteDatabaseServer remote = a_objDataBase as IRemoteDatabaseServer;
			foreach (LoggingFunction function in functions)
			{
				if (remote != null)
					remote.SaveLogData(a_strSiteName, function);
				else if (a_strSiteName != a_strMainSiteName)
					a_objHost.Execute(new PlugCmd(a_objPlugIn, "DataBase", "savevirtualloggeddata", new ArrayList { function, a_strMainSiteName }));
				else
					a_objHost.Execute(new PlugCmd(a_objPlugIn, "DataBase", "saveloggeddata", function));
			}
			return true;
		}

		#endregion
	}
}
