using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// Everything a XiLog logger is programmed with (its site, messaging, standby and event
	/// windows, alarms, clock and channels) and what it reports (versions, batteries, signal). It
	/// reads its settings from the logger (Upload) and sends them back, all or only the changed
	/// ones (DownloadAll, DownloadChanges): over the cable each command waits for the logger's
	/// answer, over SMS each is one message. Transfers run on a worker thread and report by events.
	/// </summary>
	public class XiLogProperties
	{
		/// <summary>The settings sent to the logger by a command of their own; a set flag marks one changed.</summary>
		[Flags]
		public enum Flags
		{
			flgNone = 0,
			flgName = 0x1,
			flgNotes = 0x2,
			flgHostNumber = 0x4,
			flgCommissioningMode = 0x8,
			flgAlarmNumber1 = 0x10,
			flgAlarmNumber2 = 0x20,
			flgAlarmStandby = 0x40,
			flgMTT = 0x80,
			flgMRT = 0x100,
			flgAll = 0x1FF
		}

		/// <summary>Which readings a display shows, as its flags: flow and pressure come with the current values, the flow total on its own.</summary>
		public enum FlowValues
		{
			Flow = 0x02,
			Pressure = 0x02,
			FlowTotal = 0x08
		}

		/// <summary>The most data report requests one SMS request may send.</summary>
		public const int MaxRequestDataReportSMS = 30;

		public event FailEvent evtFailed;
		public event MessageEvent evtUploadStep;
		public event UploadEvent evtUploadComplete;
		public event PropertyChanged evtPropertyChanged;

		private LoggerType m_LoggerType = LoggerType.LookUp("XiLog 1D1A");
		private string m_Name = "", m_PhoneNumber = "", m_Notes = "", m_SerialNumber = "", m_LoggerDescription = "";
		private string m_HostNumber1 = "", m_HostName = "", m_AlarmNumber1 = "", m_AlarmNumber2 = "";
		private double m_HardwareVersion, m_PressureRating;
		private SoftwareVersion m_SoftwareVersion = new SoftwareVersion();
		private int m_AlarmStandby;
		private bool m_Commissioning, m_FlagMTT, m_FlagMRT;
		private DateTime m_TimeMTT = new DateTime(DateTime.Now.Year, 1, 1, 9, 0, 0);
		private DateTime m_TimeMRT = new DateTime(DateTime.Now.Year, 1, 1, 8, 0, 0);
		private StartEndDays m_Standby = new StartEndDays(22, 6, "0000000");
		private StartEndDays m_EventWindow = new StartEndDays(0, 6, "1111111");
		private ClockProperties m_Clock = new ClockProperties();
		private DigitalChannelProperties[] m_DigitalChannels = new DigitalChannelProperties[0];
		private AnalogueChannelProperties[] m_AnalogueChannels = new AnalogueChannelProperties[0];
		private BoardProperties[] m_Boards = new BoardProperties[0];
		private Flags m_Dirty;
		private bool m_Cancel, m_DownloadPassed;

		public double MainBattery;
		public double AuxBattery;
		/// <summary>The signal strength (%) of the last current values.</summary>
		public int SignalStrength;
		/// <summary>The signal strength (%) read when the settings were read.</summary>
		public int SignalStrengthEx;

		public XiLogProperties()
		{
			LoadType(m_LoggerType.Name, false);
		}

		public XiLogProperties(string type)
		{
			LoadType(type, false);
		}

		#region Settings

		public string Name { get { return m_Name; } set { Set(ref m_Name, value ?? "", Flags.flgName); } }
		/// <summary>The logger's SIM number, by which SMS reach it.</summary>
		public string PhoneNumber { get { return m_PhoneNumber; } set { m_PhoneNumber = value ?? ""; } }
		public string Notes { get { return m_Notes; } set { Set(ref m_Notes, value ?? "", Flags.flgNotes); } }
		/// <summary>The number the logger sends its reports to.</summary>
		public string HostNumber1 { get { return m_HostNumber1; } set { Set(ref m_HostNumber1, value ?? "", Flags.flgHostNumber); } }
		/// <summary>The names of the networks whose number the host number is.</summary>
		public string HostName { get { return m_HostName; } set { m_HostName = value ?? ""; } }
		public string AlarmNumber1 { get { return m_AlarmNumber1; } set { Set(ref m_AlarmNumber1, value ?? "", Flags.flgAlarmNumber1); } }
		public string AlarmNumber2 { get { return m_AlarmNumber2; } set { Set(ref m_AlarmNumber2, value ?? "", Flags.flgAlarmNumber2); } }
		/// <summary>Minutes the logger waits after an alarm before it alarms again.</summary>
		public int AlarmStandby { get { return m_AlarmStandby; } set { Set(ref m_AlarmStandby, value, Flags.flgAlarmStandby); } }
		public bool Commissioning { get { return m_Commissioning; } set { Set(ref m_Commissioning, value, Flags.flgCommissioningMode); } }
		/// <summary>The daily message transmit time is on.</summary>
		public bool FlagMTT { get { return m_FlagMTT; } set { Set(ref m_FlagMTT, value, Flags.flgMTT); } }
		public DateTime TimeMTT { get { return m_TimeMTT; } set { Set(ref m_TimeMTT, value, Flags.flgMTT); } }
		/// <summary>The daily message receive time is on.</summary>
		public bool FlagMRT { get { return m_FlagMRT; } set { Set(ref m_FlagMRT, value, Flags.flgMRT); } }
		public DateTime TimeMRT { get { return m_TimeMRT; } set { Set(ref m_TimeMRT, value, Flags.flgMRT); } }
		public StartEndDays Standby { get { return m_Standby; } }
		public StartEndDays EventWindow { get { return m_EventWindow; } }
		public ClockProperties Clock { get { return m_Clock; } }

		public LoggerType LoggerType { get { return m_LoggerType; } }
		/// <summary>The model's name; setting another one lays out its boards and channels.</summary>
		public string LoggerTypeName { get { return m_LoggerType.Name; } set { LoadType(value, true); } }
		/// <summary>The model the logger says it is.</summary>
		public string LoggerDescription { get { return m_LoggerDescription; } }
		public string SerialNumber { get { return m_SerialNumber; } set { m_SerialNumber = value ?? ""; } }
		public double HardwareVersion { get { return m_HardwareVersion; } }
		public SoftwareVersion SoftwareVersion { get { return m_SoftwareVersion; } }
		public double PressureRating { get { return m_PressureRating; } set { m_PressureRating = value; } }
		/// <summary>The logger has a pressure sensor of its own (it reports its rating).</summary>
		public bool IsInternal { get { return m_PressureRating > 0; } }

		public DigitalChannelProperties[] DigitalChannels { get { return m_DigitalChannels; } }
		public AnalogueChannelProperties[] AnalogueChannels { get { return m_AnalogueChannels; } }
		public BoardProperties[] Boards { get { return m_Boards; } }

		/// <summary>The digital channels, then the analogue ones.</summary>
		public ChannelProperties[] Channels
		{
			get
			{
				List<ChannelProperties> channels = new List<ChannelProperties>(m_DigitalChannels);
				channels.AddRange(m_AnalogueChannels);
				return channels.ToArray();
			}
		}

		/// <summary>Set to stop a transfer that is running.</summary>
		public bool Cancel { get { return m_Cancel; } set { m_Cancel = value; } }
		/// <summary>The last sending of settings went through.</summary>
		public bool DownloadPassed { get { return m_DownloadPassed; } }

		private void Set<T>(ref T field, T value, Flags flag)
		{
			if (field.Equals(value))
				return;
			field = value;
			m_Dirty |= flag;
			if (evtPropertyChanged != null)
				evtPropertyChanged(false);
		}

		/// <summary>
		/// Lays out the boards and channels of the model of that name (a name not known keeps the
		/// model). With keepChannels, the same model keeps the channels it has.
		/// </summary>
		public void LoadType(string type, bool keepChannels)
		{
			LoggerType loggerType = LoggerType.LookUp(type);
			if (loggerType == null || (keepChannels && loggerType == m_LoggerType && m_Boards.Length > 0))
				return;
			m_LoggerType = loggerType;
			BoardProperties.BoardType[] boards = loggerType.Boards;
			m_Boards = new BoardProperties[boards.Length];
			for (int i = 0; i < boards.Length; i++)
				m_Boards[i] = new BoardProperties(boards[i]);
			m_DigitalChannels = new DigitalChannelProperties[loggerType.NumberDigitalChannels];
			for (int i = 0; i < m_DigitalChannels.Length; i++)
				m_DigitalChannels[i] = new DigitalChannelProperties(this, boards[i], i + 1);
			m_AnalogueChannels = new AnalogueChannelProperties[loggerType.NumberAnalogueChannels];
			for (int i = 0; i < m_AnalogueChannels.Length; i++)
				m_AnalogueChannels[i] = new AnalogueChannelProperties(this, boards[i], i + 1);
		}

		#endregion

		#region Changes

		/// <summary>Some setting has changed since it was read from or sent to the logger.</summary>
		public bool IsDirty { get { return TotalDirty > 0; } }

		/// <summary>How many commands (SMS messages, when remote) sending the changes takes.</summary>
		public int TotalDirty
		{
			get
			{
				int count = 0;
				for (Flags flag = Flags.flgName; flag < Flags.flgAll; flag = (Flags)((int)flag << 1))
					count += (m_Dirty & flag) != 0 ? 1 : 0;
				count += (m_Standby.IsDirty ? 1 : 0) + (m_EventWindow.IsDirty ? 1 : 0) + (m_Clock.IsDirty ? 1 : 0);
				foreach (ChannelProperties channel in Channels)
					count += channel.DirtyCount;
				return count;
			}
		}

		public void ClearDirtyFlags()
		{
			m_Dirty = Flags.flgNone;
			m_Standby.IsDirty = m_EventWindow.IsDirty = m_Clock.IsDirty = false;
			foreach (ChannelProperties channel in Channels)
				channel.ClearDirtyFlags();
		}

		public void ClearDirtyFlag(Flags flag)
		{
			m_Dirty &= ~flag;
		}

		#endregion

		#region Logger information

		/// <summary>Takes the logger's information reply: model, versions, serial number and pressure rating.</summary>
		public void SetLoggerInfo(LoggerInformationResponseEventArgs e)
		{
			m_LoggerDescription = e.LoggerDescription;
			LoadType(e.LoggerDescription, true);
			m_SerialNumber = e.SerialNumber;
			m_HardwareVersion = e.HardwareVersion;
			m_SoftwareVersion.Version = e.SoftwareVersion;
			m_PressureRating = e.PressureRating;
			if (evtPropertyChanged != null)
				evtPropertyChanged(true);
		}

		/// <summary>Asks the logger for its information (over SMS the reply comes later).</summary>
		public void GetLoggerInfo(XiLogLogger logger)
		{
			LoggerInformationResponseEventArgs e;
			logger.GetLoggerInformation(out e);
			if (e != null && logger.IsSerial)
				SetLoggerInfo(e);
		}

		/// <summary>Whether the logger is of the site's model; asks the logger for its information.</summary>
		public bool CheckLoggerType(XiLogLogger logger)
		{
			LoggerInformationResponseEventArgs e;
			logger.GetLoggerInformation(out e);
			return e != null && LoggerType.LookUp(e.LoggerDescription) == m_LoggerType;
		}

		/// <summary>Reads the logger's information and host number.</summary>
		public void UploadLoggerInfo(XiLogLogger logger)
		{
			GetLoggerInfo(logger);
			m_HostNumber1 = logger.GetHostNumber();
		}

		public void GetLoggerNotes(XiLogLogger logger)
		{
			m_Notes = logger.GetLoggerNotes();
		}

		/// <summary>Reads the configuration of every channel.</summary>
		public void UploadChannels(XiLogLogger logger)
		{
			foreach (ChannelProperties channel in Channels)
				channel.UploadConfig(logger);
		}

		/// <summary>Asks each board for its current values; over the cable takes them with the batteries and signal.</summary>
		public void GetCurrentValues(XiLogLogger logger)
		{
			foreach (BoardProperties board in m_Boards)
			{
				Args.LoggerCurrentValuesArgs e = logger.GetCurrentValues(board.Board);
				if (e == null)
					continue;
				board.CurrentValues = e;
				MainBattery = e.MainBattery;
				AuxBattery = e.AuxBattery;
				SignalStrength = e.SignalStrength;
			}
		}

		/// <summary>Asks each board for its flow total.</summary>
		public void GetFlowTotal(XiLogLogger logger)
		{
			foreach (BoardProperties board in m_Boards)
				board.FlowTotal = logger.GetFlowTotal(board.Board);
		}

		public void GetClockValues(XiLogLogger logger)
		{
			m_Clock.Upload(logger);
		}

		/// <summary>Forgets the values read from the logger.</summary>
		public void Reset()
		{
			foreach (BoardProperties board in m_Boards)
				board.Reset();
			MainBattery = AuxBattery = 0;
			SignalStrength = 0;
		}

		#endregion

		#region Transfers

		/// <summary>
		/// Reads all the settings from the logger: its information first (which gives the model
		/// and so the channels), then one step per setting, on a worker thread when threaded.
		/// steps is the number of steps.
		/// </summary>
		public void Upload(XiLogLogger logger, bool threaded, ref int steps)
		{
			Connect(logger);
			GetLoggerInfo(logger);
			List<TransferStep> list = new List<TransferStep>();
			list.Add(Step("srName", delegate { m_Name = logger.GetLoggerName(); }));
			list.Add(Step("srNotes", delegate { m_Notes = logger.GetLoggerNotes(); }));
			list.Add(Step("srHostNumber", delegate { m_HostNumber1 = logger.GetHostNumber(); }));
			list.Add(Step("srCommissioning", delegate { m_Commissioning = logger.GetCommissioningMode(); }));
			list.Add(Step("srStandby", delegate { m_Standby.Copy(logger.GetStartEndDays(XiLogLoggerCommandBuilder.LC_STANDBY)); }));
			list.Add(Step("srEventWindow", delegate { m_EventWindow.Copy(logger.GetStartEndDays(XiLogLoggerCommandBuilder.LC_EVENT_WINDOW)); }));
			list.Add(Step("srAlarmNumber1", delegate { m_AlarmNumber1 = logger.GetAlarmNumber(1); }));
			list.Add(Step("srAlarmNumber2", delegate { m_AlarmNumber2 = logger.GetAlarmNumber(2); }));
			list.Add(Step("srAlarmStandby", delegate { m_AlarmStandby = logger.GetAlarmStandby(); }));
			list.Add(Step("srMessageTransmitTime", delegate
			{
				TimeSpan time;
				logger.GetMessageTransmitTime(out time, out m_FlagMTT);
				m_TimeMTT = TimeOfDay(time);
			}));
			list.Add(Step("srMessageReceiveTime", delegate
			{
				TimeSpan time;
				logger.GetMessageReceiveTime(out time, out m_FlagMRT);
				m_TimeMRT = TimeOfDay(time);
			}));
			list.Add(Step("srClock", delegate { m_Clock.Upload(logger); }));
			list.Add(Step("srSignalStrength", delegate { SignalStrengthEx = logger.GetSignalStrength(); }));
			foreach (ChannelProperties channel in Channels)
				channel.AddUploadSteps(list, logger);
			steps = list.Count;
			Run(list, threaded, false);
		}

		/// <summary>Sends every setting to the logger; see DownloadChanges.</summary>
		public bool DownloadAll(XiLogLogger logger, ref int steps, bool threaded)
		{
			m_Dirty = Flags.flgAll;
			m_Standby.IsDirty = m_EventWindow.IsDirty = true;
			foreach (ChannelProperties channel in Channels)
				channel.SetDirty();
			return DownloadChanges(logger, ref steps, threaded);
		}

		/// <summary>
		/// Sends the changed settings to the logger, one command each (over SMS to the site's
		/// phone number); on a worker thread when threaded. steps is the number of commands;
		/// false when there was nothing to send.
		/// </summary>
		public bool DownloadChanges(XiLogLogger logger, ref int steps, bool threaded)
		{
			m_DownloadPassed = false;
			List<TransferStep> list = new List<TransferStep>();
			AddDownload(list, Flags.flgName, "srName", delegate { logger.SetLoggerName(m_Name); });
			AddDownload(list, Flags.flgNotes, "srNotes", delegate { logger.SetLoggerNotes(m_Notes); });
			AddDownload(list, Flags.flgHostNumber, "srHostNumber", delegate { logger.SetHostNumber(m_HostNumber1); });
			AddDownload(list, Flags.flgCommissioningMode, "srCommissioning", delegate { logger.SetCommissioningMode(m_Commissioning); });
			if (m_Standby.IsDirty)
				list.Add(Step("srStandby", delegate { logger.SetStartEndDays(XiLogLoggerCommandBuilder.LC_STANDBY, m_Standby); }));
			if (m_EventWindow.IsDirty)
				list.Add(Step("srEventWindow", delegate { logger.SetStartEndDays(XiLogLoggerCommandBuilder.LC_EVENT_WINDOW, m_EventWindow); }));
			AddDownload(list, Flags.flgAlarmNumber1, "srAlarmNumber1", delegate { logger.SetAlarmNumber(1, m_AlarmNumber1); });
			AddDownload(list, Flags.flgAlarmNumber2, "srAlarmNumber2", delegate { logger.SetAlarmNumber(2, m_AlarmNumber2); });
			AddDownload(list, Flags.flgAlarmStandby, "srAlarmStandby", delegate { logger.SetAlarmStandby(m_AlarmStandby); });
			AddDownload(list, Flags.flgMTT, "srMessageTransmitTime", delegate { logger.SetMessageTransmitTime(m_TimeMTT.TimeOfDay, m_FlagMTT); });
			AddDownload(list, Flags.flgMRT, "srMessageReceiveTime", delegate { logger.SetMessageReceiveTime(m_TimeMRT.TimeOfDay, m_FlagMRT); });
			if (m_Clock.IsDirty)
				list.Add(Step("srClock", delegate { m_Clock.Download(logger); }));
			foreach (ChannelProperties channel in Channels)
				channel.AddDownloadSteps(list, logger);
			steps = list.Count;
			if (list.Count == 0)
				return false;
			if (logger.IsSerial)
				Connect(logger);
			else
				logger.LoggerPhoneNumber = m_PhoneNumber;
			Run(list, threaded, true);
			return true;
		}

		private void AddDownload(List<TransferStep> list, Flags flag, string key, Action run)
		{
			if ((m_Dirty & flag) != 0)
				list.Add(Step(key, run));
		}

		private static TransferStep Step(string key, Action run)
		{
			return new TransferStep(XiLogRes.GetResourceString(key), run);
		}

		private static DateTime TimeOfDay(TimeSpan time)
		{
			return new DateTime(DateTime.Now.Year, 1, 1).Add(time == TimeSpan.MaxValue ? TimeSpan.Zero : time);
		}

		/// <summary>Opens the cable link unless it is open.</summary>
		private static void Connect(XiLogLogger logger)
		{
			if (logger.IsSerial && !logger.SerialPort.IsConnected && !logger.Connect())
				throw new LoggerException(XiLogRes.GetResourceString("srFailedToConnect"));
		}

		/// <summary>Runs the steps; a finished transfer leaves no change pending (a sending one counts as passed).</summary>
		private void Run(List<TransferStep> steps, bool threaded, bool download)
		{
			m_Cancel = false;
			ThreadStart run = delegate
			{
				try
				{
					foreach (TransferStep step in steps)
					{
						if (m_Cancel)
						{
							if (evtFailed != null)
								evtFailed(null);
							return;
						}
						step.Run();
						if (evtUploadStep != null)
							evtUploadStep(step.Message);
					}
					ClearDirtyFlags();
					m_DownloadPassed = download;
					if (evtUploadComplete != null)
						evtUploadComplete();
				}
				catch (Exception ex)
				{
					if (evtFailed != null)
						evtFailed(ex);
				}
			};
			Start(run, threaded, "XiLog transfer");
		}

		/// <summary>Runs the work at once, or on a named background thread when threaded.</summary>
		internal static void Start(ThreadStart run, bool threaded, string name)
		{
			if (!threaded)
			{
				run();
				return;
			}
			Thread thread = new Thread(run);
			thread.Name = name;
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Asks the logger by SMS for the daily reports of the channels on the dates (flow reports
		/// for digital channels, pressure reports for analogue ones); the count of requests sent,
		/// or -1 when the logger is on the cable.
		/// </summary>
		public int SendRDR(XiLogLogger logger, DateTime[] dates, ChannelProperties[] channels)
		{
			if (logger.IsSerial)
				return -1;
			logger.LoggerPhoneNumber = m_PhoneNumber;
			int count = 0;
			foreach (DateTime date in dates)
			{
				foreach (ChannelProperties channel in channels)
				{
					if (channel is DigitalChannelProperties)
						logger.GetRDRF(channel.Board, date);
					else
						logger.GetRDRP(channel.Board, date);
					count++;
				}
			}
			return count;
		}

		/// <summary>How many report requests the dates from one day to another, for the channels, take.</summary>
		public static int GetTotalReportSMS(DateTime from, DateTime to, ChannelProperties[] channels)
		{
			int days = (int)(to.Date - from.Date).TotalDays + 1;
			return Math.Max(0, days) * channels.Length;
		}

		#endregion

		#region Input checks

		/// <summary>A character a phone number may hold (a digit or '+'; editing keys pass).</summary>
		public static bool IsPhoneNumber(char c)
		{
			return char.IsDigit(c) || c == '+' || char.IsControl(c);
		}

		/// <summary>A phone number: digits, with a leading '+' allowed.</summary>
		public static bool IsPhoneNumber(string number)
		{
			for (int i = 0; i < number.Length; i++)
			{
				if (!char.IsDigit(number[i]) && !(i == 0 && number[i] == '+'))
					return false;
			}
			return number.Length > 0;
		}

		/// <summary>A character a number may hold (a digit or minus sign; editing keys pass).</summary>
		public static bool IsNumeric(char c)
		{
			return char.IsDigit(c) || c == '-' || char.IsControl(c);
		}

		#endregion

		#region XML and reports

		/// <summary>Writes the settings as attributes of the section, the windows as its children (the channels go in their own elements).</summary>
		public void SaveXml(XmlElement e, XmlDocument doc)
		{
			e.SetAttribute("LoggerType", m_LoggerType.Name);
			e.SetAttribute("Name", m_Name);
			e.SetAttribute("Notes", m_Notes);
			e.SetAttribute("HostNumber1", m_HostNumber1);
			e.SetAttribute("AlarmNumber1", m_AlarmNumber1);
			e.SetAttribute("AlarmNumber2", m_AlarmNumber2);
			e.SetAttribute("AlarmStandby", XmlConvert.ToString(m_AlarmStandby));
			e.SetAttribute("Commissioning", XmlConvert.ToString(m_Commissioning));
			e.SetAttribute("PressureRating", XmlConvert.ToString(m_PressureRating));
			e.SetAttribute("HardwareVersion", XmlConvert.ToString(m_HardwareVersion));
			e.SetAttribute("FlagMTT", XmlConvert.ToString(m_FlagMTT));
			e.SetAttribute("TimeMTT", m_TimeMTT.ToString("HH:mm"));
			e.SetAttribute("FlagMRT", XmlConvert.ToString(m_FlagMRT));
			e.SetAttribute("TimeMRT", m_TimeMRT.ToString("HH:mm"));
			SaveWindow((XmlElement)e.AppendChild(doc.CreateElement("Standby")), m_Standby);
			SaveWindow((XmlElement)e.AppendChild(doc.CreateElement("EventWindow")), m_EventWindow);
		}

		public void LoadXml(XmlElement e, XmlDocument doc)
		{
			if (e.HasAttribute("LoggerType"))
				LoadType(e.GetAttribute("LoggerType"), true);
			m_Name = e.GetAttribute("Name");
			m_Notes = e.GetAttribute("Notes");
			m_HostNumber1 = e.GetAttribute("HostNumber1");
			m_AlarmNumber1 = e.GetAttribute("AlarmNumber1");
			m_AlarmNumber2 = e.GetAttribute("AlarmNumber2");
			m_AlarmStandby = e.HasAttribute("AlarmStandby") ? XmlConvert.ToInt32(e.GetAttribute("AlarmStandby")) : 0;
			m_Commissioning = e.GetAttribute("Commissioning") == "true";
			m_PressureRating = e.HasAttribute("PressureRating") ? XmlConvert.ToDouble(e.GetAttribute("PressureRating")) : 0;
			m_HardwareVersion = e.HasAttribute("HardwareVersion") ? XmlConvert.ToDouble(e.GetAttribute("HardwareVersion")) : 0;
			m_FlagMTT = e.GetAttribute("FlagMTT") == "true";
			m_TimeMTT = Time(e.GetAttribute("TimeMTT"), m_TimeMTT);
			m_FlagMRT = e.GetAttribute("FlagMRT") == "true";
			m_TimeMRT = Time(e.GetAttribute("TimeMRT"), m_TimeMRT);
			LoadWindow(e["Standby"], m_Standby);
			LoadWindow(e["EventWindow"], m_EventWindow);
		}

		private static void SaveWindow(XmlElement e, StartEndDays window)
		{
			e.SetAttribute("Start", window.Start.ToString("HH:mm"));
			e.SetAttribute("End", window.End.ToString("HH:mm"));
			e.SetAttribute("Days", window.Days.Mask);
		}

		private static void LoadWindow(XmlElement e, StartEndDays window)
		{
			if (e == null)
				return;
			window.Start = Time(e.GetAttribute("Start"), window.Start);
			window.End = Time(e.GetAttribute("End"), window.End);
			window.Days.Mask = e.GetAttribute("Days");
		}

		/// <summary>A time of day written HH:mm, on 1 January of this year; the default when there is none.</summary>
		private static DateTime Time(string text, DateTime defaultTime)
		{
			DateTime time;
			if (!DateTime.TryParseExact(text, "HH:mm", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out time))
				return defaultTime;
			return new DateTime(DateTime.Now.Year, 1, 1, time.Hour, time.Minute, 0);
		}

		/// <summary>The site's details for reports, as label and value pairs.</summary>
		public void GetValues(ArrayList data)
		{
			data.Add(XiLogRes.GetResourceString("srLoggerType"));
			data.Add(m_LoggerType.Name);
			data.Add(XiLogRes.GetResourceString("srSerialNumber"));
			data.Add(m_SerialNumber);
			data.Add(XiLogRes.GetResourceString("srSoftwareVersion"));
			data.Add(m_SoftwareVersion.ToString());
			data.Add(XiLogRes.GetResourceString("srHostNumber"));
			data.Add(m_HostNumber1);
			data.Add(XiLogRes.GetResourceString("srAlarmNumber1"));
			data.Add(m_AlarmNumber1);
			data.Add(XiLogRes.GetResourceString("srAlarmNumber2"));
			data.Add(m_AlarmNumber2);
			data.Add(XiLogRes.GetResourceString("srStandby"));
			data.Add(string.Format("{0:HH:mm} - {1:HH:mm} {2}", m_Standby.Start, m_Standby.End, m_Standby.Days));
			data.Add(XiLogRes.GetResourceString("srMessageTransmitTime"));
			data.Add(m_FlagMTT ? m_TimeMTT.ToString("HH:mm") : "-");
		}

		#endregion
	}
}
