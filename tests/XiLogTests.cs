using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.Logger.XiLog.DB;
using DalleRex.Logger.XiLog.UI;
using DalleRex.PlugIn;
using DalleRex.Stubs;
using QuateNex;
using Valmebex.Logger;
using Valmebex.Logger.SMS.Internet;
using Valmebex.Logger.XiLog;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>The XiLog parts (HW library, 028, 029) against the simulated logger and a database made in the test; the user's settings are put back after each test.</summary>
	[Collection("Shell")]
	public class XiLogTests : IDisposable
	{
		private const string PHONE = "07700900001";
		private string m_Settings = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private byte[] m_SavedSettings;
		private string m_Folder = Path.Combine(Path.GetTempPath(), "XiLogTests" + Guid.NewGuid().ToString("N"));
		private DataBase m_DataBase;
		private SimulatedTextLogger m_Device = new SimulatedTextLogger();
		private XiLogLoggerPlugIn m_PlugIn = new XiLogLoggerPlugIn();

		public XiLogTests()
		{
			m_SavedSettings = File.Exists(m_Settings) ? File.ReadAllBytes(m_Settings) : null;
			m_DataBase = new DataBase(Path.Combine(m_Folder, "db"));
			new ConfigFile().SetString("SerialComms", "COM92", "127.0.0.1:" + m_Device.Listen(0));
			Singleton.Instance.Plugs.Clear();
			foreach (IPlugBI plug in new IPlugBI[] { (IPlugBI)Singleton.Instance.Host, m_DataBase, m_PlugIn })
			{
				plug.Host = Singleton.Instance.Host;
				Singleton.Instance.Host.Register(plug);
			}
			typeof(XiLogLoggerPlugIn).GetField("m_Database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m_DataBase);
		}

		public void Dispose()
		{
			((IPlugBI)m_PlugIn).Term();
			Singleton.Instance.Plugs.Clear();
			m_Device.Stop();
			if (m_SavedSettings != null)
				File.WriteAllBytes(m_Settings, m_SavedSettings);
			else
				File.Delete(m_Settings);
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		private static XiLogLogger Cable()
		{
			XiLogLogger logger = new XiLogLogger(CommsType.Serial, 92);
			logger.SerialPort.TimeoutPeriod = 2;
			logger.UseMultiThreadingForResponseEvents = false;
			return logger;
		}

		/// <summary>A site of the simulated logger saved in the database, as read from it over the cable.</summary>
		private XiLogProperties StoredSite(string name)
		{
			XiLogProperties props = new XiLogProperties();
			using (XiLogLogger logger = Cable())
			{
				int steps = 0;
				props.Upload(logger, false, ref steps);
			}
			props.Name = name;
			props.PhoneNumber = PHONE;
			XiLogConfig.Save(props, m_DataBase);
			return props;
		}

		private XiLogProperties Load(string name)
		{
			XiLogProperties props = new XiLogProperties();
			XiLogConfig.Load(props, m_DataBase, m_DataBase.FindObject(name, ObjectType.Site, null, false));
			return props;
		}

		/// <summary>A listener with a logger of its own that handles replies at once, as the plug-in's does.</summary>
		private static XiLogLogger Listener(CommsType comms)
		{
			XiLogLogger logger = new XiLogLogger(comms);
			logger.UseMultiThreadingForResponseEvents = false;
			new SMSListener().Logger = logger;
			return logger;
		}

		private static void Receive(XiLogLogger logger, byte[] message)
		{
			logger.ProcessCommand(PHONE, new PhoneNumber("+447700900001"), message, DateTime.Now);
		}

		[Fact]
		public void ProgramLocalReadsTheLoggerSendsTheChangesAndSavesTheSite()
		{
			using (XiLogLogger logger = Cable())
			{
				XiLogProperties props = new XiLogProperties();
				int steps = 0;
				props.Upload(logger, false, ref steps);
				Assert.Equal("XiLog 2D2A", props.LoggerType.Name);
				Assert.Equal(4, props.Channels.Length);
				Assert.Equal(23, props.SignalStrengthEx);
				Assert.False(props.IsDirty);

				props.Name = "NORTH7";
				props.HostNumber1 = "447700900100";
				props.DigitalChannels[1].FCAL_A = 100;
				props.AnalogueChannels[0].Events.DailyEvents.HighThreshold = 60;
				Assert.Equal(4, props.TotalDirty);
				Assert.True(props.DownloadChanges(logger, ref steps, false));
				Assert.True(props.DownloadPassed);
				Assert.Equal("NORTH7", m_Device.Name);
				Assert.Equal("447700900100", m_Device.Settings["HN1"]);
				Assert.StartsWith("2,1,1,1,1,9,100,", m_Device.Settings["CCD=2"]);
				Assert.Equal("1,A,0,60,0,0,0,0,0,0,0,0", m_Device.Settings["DET=1,A"]);

				XiLogConfig.Save(props, m_DataBase);
				XiLogProperties stored = Load("NORTH7");
				Assert.Equal("XiLog 2D2A", stored.LoggerTypeName);
				Assert.Equal("447700900100", stored.HostNumber1);
				Assert.Equal(100, stored.DigitalChannels[1].FCAL_A);
				Assert.Equal(60, stored.AnalogueChannels[0].Events.DailyEvents.HighThreshold);
			}
		}

		[Fact]
		public void TheProgramFormsGeneralPageShowsTheLoggerAndANewNameAndPhoneAreProgrammed()
		{
			XiLogProperties props = new XiLogProperties();
			using (XiLogLogger logger = Cable())
			using (XiLogLoggerSiteProgram form = new XiLogLoggerSiteProgram(m_PlugIn, XiLogLoggerPlugIn.ConnectionMode.Local, logger, props))
			{
				int steps = 0;
				props.Upload(logger, false, ref steps);
				form.Show();
				form.LoadPages();
				TextBox name = (TextBox)form.Controls.Find("m_tbName", true).Single();
				Assert.Equal("SIMULATED", name.Text);
				name.Text = "RIVER2";
				Control phone = form.Controls.Find("m_tbPhoneNumber", true).Single();
				phone.Text = PHONE;
				name.DataBindings[0].WriteValue();
				phone.DataBindings[0].WriteValue();
				Assert.True(props.DownloadChanges(logger, ref steps, false));
			}
			Assert.Equal("RIVER2", m_Device.Name);
			XiLogConfig.Save(props, m_DataBase);
			Assert.Equal(PHONE, Load("RIVER2").PhoneNumber);
		}

		[Fact]
		public void ProgramRemoteSendsOneSMSPerChangeAndTheLoggersRepliesUpdateTheSite()
		{
			InternetSMSGateway gateway = new InternetSMSGateway();
			gateway.Loggers["447700900001"] = m_Device;
			LoggerTests.UseGateway(gateway);
			InternetSMSPlugIn controller = new InternetSMSPlugIn();
			((IPlugBI)controller).Host = Singleton.Instance.Host;
			Singleton.Instance.Host.Register(controller);
			((IPlugBI)controller).Exec(new PlugCmd(null, "InternetSMSPlugIn", "PostInitAll", null));
			LoggerTests.WaitFor(() => InternetSMSInterface.Instance.Controller == controller);
			XiLogProperties props = StoredSite("SOUTH3");
			XiLogLogger logger = Listener(CommsType.Internet);
			try
			{
				props.ClearDirtyFlags();
				props.Notes = "Valve 12";
				props.AlarmNumber2 = "447700900300";
				int steps = 0;
				Assert.True(props.DownloadChanges(logger, ref steps, false));
				Assert.Equal(2, steps);
				LoggerTests.WaitFor(() => gateway.Inbox.Count == 2);
				Assert.Equal(new[] { "#NOTES=\"Valve 12\"", "#AN2=447700900300" }, gateway.Outbox.Select(m => Encoding.ASCII.GetString(m.Bytes)).ToArray());

				// The replies come back by SMS (as the polling finds them) and are saved to the site.
				InternetSMSInterface.Instance.HandleResponse(InternetSMSInterface.Instance.CheckMessages());
				Assert.Equal("Valve 12", Load("SOUTH3").Notes);
				Assert.Equal("447700900300", Load("SOUTH3").AlarmNumber2);
			}
			finally
			{
				logger.Dispose();
				((IPlugBI)controller).Term();
				gateway.Stop();
			}
		}

		[Fact]
		public void StatusReadsCurrentValuesAndSavesTheLoggedDataOfTheChosenDays()
		{
			XiLogProperties props = StoredSite("EAST1");
			using (XiLogLogger logger = Cable())
			{
				Assert.True(logger.Connect());
				props.GetCurrentValues(logger);
				props.GetFlowTotal(logger);
				props.GetClockValues(logger);
				Assert.Equal(m_Device.PressureValue((int)(DateTime.Now.TimeOfDay.TotalMinutes / 15)), props.Boards[0].Pressure);
				Assert.Equal(3.6, props.MainBattery);
				Assert.Equal(1000, props.Boards[1].FlowTotal);
				Assert.InRange(props.Clock.Time - DateTime.Now, TimeSpan.FromSeconds(-5), TimeSpan.FromSeconds(5));
				Assert.True(logger.SetCommissioningMode(true));
				Assert.True(m_Device.CommissioningMode);

				SerialLogDataProperties data = new SerialLogDataProperties();
				data.Init(logger);
				Assert.Equal(DateTime.Today.AddDays(-30), data.Start);
				int steps = 0;
				DateTime day = DateTime.Today.AddDays(-1);
				props.AnalogueChannels[0].LoggingFunction = LoggingFunctionEnum.Level;
				data.Upload(new[] { day }, new ChannelProperties[] { props.DigitalChannels[0], props.AnalogueChannels[0] }, ref steps, false);
				Assert.Equal(1, steps);

				// The day of board 1 gives the flow (15 min and daily total) and the level (15 min, daily min and max).
				ArrayList functions = new SerialLoggingData(data).GetLoggingFunctions();
				LoggingFunction flow = functions.Cast<LoggingFunction>().Single(f => f.Type.LoggingFunctionEnum == LoggingFunctionEnum.Flow && f.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.General);
				Assert.Equal(day.AddMinutes(15), flow.DataStart);
				Assert.Equal(m_Device.LoggedValue(4), flow.GetDataBlocks()[0].Values[4]);
				LoggingFunction max = functions.Cast<LoggingFunction>().Single(f => f.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Maximum);
				Assert.Equal(m_Device.PressureBase + m_Device.PressureAmplitude, max.GetDataBlocks()[0].Values[0]);
				Assert.Equal(5, functions.Count);
				foreach (LoggingFunction function in functions)
					m_DataBase.AddLoggingFunction(function);
				Assert.Equal(5, m_DataBase.FindObject("EAST1", ObjectType.Site, null, false).Select(o => o.IsLoggingFunction(), true).Count);
			}
		}


		[Fact]
		public void ModemPowerDownBlanksTheLoggerAfterSavingItAndReloadSendsItBack()
		{
			m_Device.Settings["HN1"] = "447700900100";
			XiLogProperties site = StoredSite("WEST9");
			using (XiLogLogger logger = Cable())
			{
				Assert.True(logger.Connect());
				Assert.True(logger.BlankLogger());
			}
			Assert.Equal("", m_Device.Settings["HN1"]);
			Assert.Equal("", m_Device.Name);

			using (XiLogLogger logger = Cable())
			{
				XiLogProperties stored = Load("WEST9");
				int steps = 0;
				Assert.True(stored.DownloadAll(logger, ref steps, false));
				Assert.Equal(9 + 2 + 4 * 3, steps);
			}
			Assert.Equal("447700900100", m_Device.Settings["HN1"]);
			Assert.Equal("WEST9", m_Device.Name);
		}

		[Fact]
		public void ImportPSSMakesASiteOfTheFileNamedByItsPhoneNumber()
		{
			Directory.CreateDirectory(m_Folder);
			string file = Path.Combine(m_Folder, "07700900002.pss");
			File.WriteAllLines(file, new[] { "[General]", "LoggerType=XiLog 1D1A", "SiteName=HILL/TOP", "SiteNotes=From PSS",
				"[Standby]", "StandbyModeOnTime=23:00", "StandbyModeOffTime=05:00", "StandbyModeDays=1111100",
				"[Alarms]", "AlarmPhoneNumber1=447700900200", "AlarmStandbyModeDuration=30",
				"[ChannelD1]", "LoggingEnabled=1", "ChannelDescription=Flow", "UnitsDescription=l/s", "SensorIndex=2", "SensorFCAL1Value=100",
				"DailyEventsHighThresholdEnabled=1", "DailyEventsHighThreshold=25.5" });
			XiLogHostImporter importer = new XiLogHostImporter();
			Assert.True(importer.Import(file));
			XiLogConfig.Save(importer.Properties, m_DataBase);

			XiLogProperties site = Load("HILL TOP");
			Assert.Equal("07700900002", site.PhoneNumber);
			Assert.Equal("XiLog 1D1A", site.LoggerTypeName);
			Assert.Equal("1111100", site.Standby.Days.Mask);
			Assert.Equal(23, site.Standby.Start.Hour);
			Assert.Equal(30, site.AlarmStandby);
			Assert.Equal(2, site.DigitalChannels[0].Sensor.Index);
			Assert.Equal(100, site.DigitalChannels[0].FCAL_A);
			Assert.Equal(25.5f, site.DigitalChannels[0].Events.DailyEvents.HighThreshold);
		}

		[Fact]
		public void IncomingAlarmsReportsAndRepliesAreSavedToTheSiteAndExported()
		{
			StoredSite("NORTH7");
			XiLogSettings settings = new XiLogSettings();
			settings.WINSExportEnabled = settings.ExportAlarms = true;
			settings.WINSExportPath = Path.Combine(m_Folder, "wins");
			settings.AlarmsExportLocation = Path.Combine(m_Folder, "alarms");
			settings.Save();
			using (XiLogLogger logger = Listener(CommsType.SMS))
			{
				// An alarm sent on 31 December, received on 1 January afternoon: an event of its own year, and a file named in 24-hour time.
				logger.ProcessCommand(PHONE, new PhoneNumber("+447700900001"), Encoding.ASCII.GetBytes("!ALARM: \"NORTH7\" D1 31/12/25 23:50 HIGH 25.5"), new DateTime(2026, 1, 1, 14, 5, 0));
				Assert.Equal(new DateTime(2025, 12, 31, 23, 50, 0), m_DataBase.GetEventData(m_DataBase.FindObject("NORTH7", ObjectType.Site, null, false)).StartDate);
				Assert.True(File.Exists(Path.Combine(settings.AlarmsExportLocation, "NORTH7_01012026_140500.txt")));

				// A flow report of the simulated logger: its 15 min readings and the daily total; exported for WINS.
				DateTime day = DateTime.Today.AddDays(-1);
				Receive(logger, m_Device.DailyReport11Bit(day, 5));
				PWObject site = m_DataBase.FindObject("NORTH7", ObjectType.Site, null, false);
				Assert.Equal(2, site.Select(o => o.IsLoggingFunction(), true).Count);
				string wins = File.ReadAllText(Path.Combine(settings.WINSExportPath, "NORTH7.wins"));
				Assert.Contains("[Channel D1]", wins);
				Assert.Contains("Values=" + m_Device.LoggedValue(0).ToString(System.Globalization.CultureInfo.InvariantCulture) + ",", wins);

				// A configuration reply updates the site.
				Receive(logger, Encoding.ASCII.GetBytes("!HN1=447700900999"));
				Assert.Equal("447700900999", Load("NORTH7").HostNumber1);
			}
		}

		[Fact]
		public void RepliesHandledTogetherAreAllKeptInTheSitesSetup()
		{
			StoredSite("EAST5");
			using (XiLogLogger logger = new XiLogLogger(CommsType.SMS))
			{
				// Each reply is handled on a thread of its own, as in the program.
				new SMSListener().Logger = logger;
				foreach (string reply in new[] { "!AN2=447700900222", "!ASD=30", "!AN1=447700900111", "!NOTES=\"Hydrant 4\"", "!MTT=10:30,1,1" })
					Receive(logger, Encoding.ASCII.GetBytes(reply));
				LoggerTests.WaitFor(delegate
				{
					XiLogProperties site = Load("EAST5");
					return site.AlarmNumber1 == "447700900111" && site.AlarmNumber2 == "447700900222" && site.AlarmStandby == 30 && site.Notes == "Hydrant 4" && site.TimeMTT.Hour == 10;
				});
			}
		}

		[Fact]
		public void TheXiLogMenuMergedIntoAMaximisedWindowKeepsItsTitleSourceAndRemoteItems()
		{
			new SMSProperties { EnableSMS = false }.Save();
			PWMenuItem program = ((IPlugBI)m_PlugIn).MenuItems[0];
			PWMenuItem merged = (PWMenuItem)program.CloneMenu();
			Assert.Equal(program.Title, merged.Title);
			Assert.Same(m_PlugIn, merged.SourcePlugIn);
			typeof(MenuItem).GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(merged, new object[] { EventArgs.Empty });
			Assert.Equal(new[] { true, true, false }, merged.MenuItems.Cast<MenuItem>().Select(m => m.Enabled).ToArray());
		}

		[Fact]
		public void AnSMSOfAXiLogSiteReachesTheXiLogListenerThoughAWmrReaderIsRegisteredFirst()
		{
			InternetSMSGateway gateway = new InternetSMSGateway();
			LoggerTests.UseGateway(gateway);
			InternetSMSPlugIn controller = new InternetSMSPlugIn();
			((IPlugBI)controller).Host = Singleton.Instance.Host;
			((IPlugBI)controller).Exec(new PlugCmd(null, "InternetSMSPlugIn", "PostInitAll", null));
			LoggerTests.WaitFor(() => InternetSMSInterface.Instance.Controller == controller);
			StoredSite("NORTH7");
			using (Valmebex.Logger.XiLog.Wmr.WmrLogger wmr = new Valmebex.Logger.XiLog.Wmr.WmrLogger(CommsType.Internet) { Database = m_DataBase })
			using (XiLogLogger logger = Listener(CommsType.Internet))
			{
				gateway.Receive("447700900001", Encoding.ASCII.GetBytes("!ALARM: \"NORTH7\" D1 31/12/25 23:50 HIGH 25.5"), DateTime.Now);
				InternetSMSInterface.Instance.HandleResponse(InternetSMSInterface.Instance.CheckMessages());
				Assert.Equal(new DateTime(2025, 12, 31, 23, 50, 0), m_DataBase.GetEventData(m_DataBase.FindObject("NORTH7", ObjectType.Site, null, false)).StartDate);
			}
			((IPlugBI)controller).Term();
			gateway.Stop();
		}

		[Fact]
		public void AskingForTheLoggerInformationBySMSOnlySendsTheCommand()
		{
			List<string> sent = new List<string>();
			using (XiLogLogger logger = new XiLogLogger(CommsType.SMS) { LoggerPhoneNumber = PHONE })
			{
				logger.OnSendSMS += delegate(string message, string number) { sent.Add(message); };
				new XiLogProperties().GetLoggerInfo(logger);
			}
			Assert.Equal(new[] { "#LI" }, sent);
		}

		[Fact]
		public void ThePlugInAnswersItsCommandsAndTheRemoteDatabaseOpensItsForms()
		{
			XiLogProperties props = StoredSite("MILL5");
			PWObject site = m_DataBase.FindObject("MILL5", ObjectType.Site, null, false);
			IPlugBI plugIn = m_PlugIn;
			Assert.Equal(4, plugIn.MenuItems.Length);
			PlugCmd cmd = new PlugCmd(null, "XiLog", "getloggerconfig", "XiLog");
			Assert.True(plugIn.Exec(cmd));
			Assert.IsType<XiLogConfig>(cmd.ArgOut);
			cmd = new PlugCmd(null, "XiLog", "getstandbytimes", site);
			Assert.True(plugIn.Exec(cmd));
			Assert.Equal(props.Standby.Start.TimeOfDay, ((DateTime)((ArrayList)cmd.ArgOut)[0]).TimeOfDay);
			foreach (string command in new[] { "gapfillallowed", "newsiteavailable" })
			{
				cmd = new PlugCmd(null, "XiLog", command, null);
				Assert.True(plugIn.Exec(cmd));
				Assert.Equal("XiLog", cmd.ArgOut);
			}

			// Gaps of a GSM site are asked for by SMS, through the SMS service's client.
			SMSProperties sms = new SMSProperties();
			sms.EnableSMS = true;
			sms.Connection = SMSProperties.ConnectionType.GSM;
			sms.Save();
			plugIn.Init();
			cmd = new PlugCmd(null, "XiLog", "atsmsserviceplugin", null);
			Assert.True(plugIn.Exec(cmd));
			List<string> sent = new List<string>();
			((IATSMSClient)cmd.ArgOut).SendMessage += delegate(object sender, SendMessageEventArgs e) { foreach (SendMessageEventArgs.MessageDetail m in e.Messages) sent.Add(m.PhoneNumber + " " + m.Message); };
			Gaps gap = new Gaps("FLOW 1", TimeSpan.FromMinutes(15), LoggingFunctionEnum.pulse);
			gap.AddGap(new DateTime(2026, 3, 5, 10, 0, 0), TimeSpan.FromHours(1));
			cmd = new PlugCmd(null, "XiLog", "fillgaps", new ArrayList { new GapsEventArgs(site, new List<Gaps> { gap }) });
			Assert.True(plugIn.Exec(cmd));
			Assert.Equal(new[] { PHONE + " #RDRP=1,05/03/26" }, sent.ToArray());

			// The remote database server: the plug-in registers; a site it sends is read back and programmed, each in a form of its own.
			Singleton.Instance.FormTop.SetupPlugInResources();
			RemoteDatabaseServer server = new RemoteDatabaseServer();
			Assert.True(plugIn.Exec(new PlugCmd(null, "XiLog", "remotedatabase", server)));
			Assert.Contains((IRemoteDatabaseClient)m_PlugIn, server.Clients);
			Assert.True(server.SaveSite(new XiLogConfig().CreateXmlDoc(props)));
			Assert.True(server.Program("MILL5", false, true));
			Assert.True(server.Program("MILL5", false, false));
			List<Form> forms = Singleton.Instance.FormTop.MdiChildren.Where(f => f is XiLogLoggerSiteStatus || f is XiLogLoggerSiteProgram).ToList();
			Assert.Equal("MILL5", forms.OfType<XiLogLoggerSiteStatus>().Single().Properties.Name);
			XiLogLoggerSiteProgram program = forms.OfType<XiLogLoggerSiteProgram>().Single();
			Assert.Equal("MILL5", program.Properties.Name);
			Assert.Equal(6 + 4, ((ArrayList)typeof(XiLogLoggerSiteProgram).GetField("m_arlPages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(program)).Count);
			forms.ForEach(f => f.Close());
		}

		[Fact]
		public void ChangesAreCountedOncePerCommandThatSendsThem()
		{
			XiLogProperties props = new XiLogProperties("XiLog 1D1A");
			props.ClearDirtyFlags();
			props.Name = "";
			props.Standby.Start = props.Standby.Start.AddDays(3);
			Assert.False(props.IsDirty);
			props.FlagMTT = true;
			props.TimeMTT = props.TimeMTT.AddHours(1);
			props.Standby.Days.Sunday = true;
			props.DigitalChannels[0].FCAL_B = 5;
			props.DigitalChannels[0].Enabled = true;
			props.DigitalChannels[0].Events.WindowedEvents.Debounce = 3;
			props.DigitalChannels[0].FlowTotal = 12;
			props.Commissioning = true;
			Assert.Equal(6, props.TotalDirty);
			props.ClearDirtyFlag(XiLogProperties.Flags.flgCommissioningMode);
			Assert.Equal(5, props.TotalDirty);
			props.ClearDirtyFlags();
			Assert.False(props.IsDirty);
		}

		[Fact]
		public void ReportsDecodeIntoReadingsAndDailyExtremesOnlyWhereTheyHaveThem()
		{
			XiLogLogger logger = new XiLogLogger(CommsType.NONE);
			logger.UseMultiThreadingForResponseEvents = false;
			_11BitReportMessageResponseEventArgs report = null;
			logger._11BitReportMessageResponseReceived += delegate(object sender, _11BitReportMessageResponseEventArgs e) { report = e; };
			DateTime day = DateTime.Today.AddDays(-2);
			logger.ProcessCommand(PHONE, null, m_Device.DailyReport11Bit(day, 14), DateTime.Now);
			SMSLoggingData data = new SMSLoggingData(new XiLogProperties());
			data.Save(report);
			ArrayList functions = new ArrayList();
			data.AddLoggingFunctions(functions);
			LoggingFunction[] all = functions.Cast<LoggingFunction>().ToArray();
			Assert.Equal(new[] { ReadingsTypeEnum.Minimum, ReadingsTypeEnum.Maximum, ReadingsTypeEnum.General }, all.Select(f => f.ReadingsType.ReadingsTypeEnum).ToArray());
			// In kPa, to a quarter.
			Assert.Equal(Math.Round((m_Device.PressureBase - m_Device.PressureAmplitude) * 9.80665 * 4) / 4, all[0].GetDataBlocks()[0].Values[0]);
			Assert.Equal(day.AddMinutes(15), all[2].DataStart);
			Assert.Equal(Math.Round(m_Device.PressureValue(10) * 9.80665 * 4) / 4, all[2].GetDataBlocks()[0].Values[10]);

			// A level report without a daily minimum and maximum (NaN) gives only its readings.
			_11BitReportMessageResponseEventArgs level = new _11BitReportMessageResponseEventArgs();
			level.LoggerChannel = _11BitReportMessageResponseEventArgs.LoggerChannelEnum.AnalogueChannel1;
			level.LoggingFunction = LoggingFunctionEnum.Level;
			level.StartDateTime = day;
			level.DataValues = new double[96];
			data = new SMSLoggingData(new XiLogProperties());
			data.Save(level);
			functions.Clear();
			data.AddLoggingFunctions(functions);
			Assert.Single(functions);
		}

		[Fact]
		public void APressureReportInKPaIsStoredInTheSitesFunctionInMetres()
		{
			StoredSite("WEST2");
			DateTime day = DateTime.Today.AddDays(-1);
			LoggingFunction metres = new LoggingFunction("Pressure 2", "WEST2", LoggingFunctionEnum.Pressure, ReadingsTypeEnum.General, DataUnitsEnum.metres, TimeSpan.FromMinutes(15));
			metres.AddLoggedDataBlock(day.AddMinutes(15), new double[] { m_Device.PressureValue(0) }, DataUnitsEnum.metres);
			m_DataBase.AddLoggingFunction(metres);
			using (XiLogLogger logger = Listener(CommsType.SMS))
				Receive(logger, m_Device.DailyReport11Bit(day, 14));
			LoggingFunction stored = m_DataBase.GetLoggedData(m_DataBase.FindObject(metres.FullDescription, ObjectType.LoggingFunction, null, true));
			Assert.Equal(DataUnitsEnum.metres, stored.DataUnits.DataUnitsEnum);
			// The report's resolution is a quarter kPa: 0.025 m.
			Assert.Equal(m_Device.PressureValue(10), stored.GetDataBlocks()[0].Values[10], 0.013);
		}

		[Fact]
		public void AlarmTextsGiveTheEventsTimeAndKindAndFallBackToTheSendersNumber()
		{
			EventData cleared = new AlarmData(PHONE, "!ALARM CLEARED: \"NORTH7\" A1 05/03/24 14:30 LOW 12.0", null).Get();
			SystemEventEntry entry = (SystemEventEntry)((EventDataBlock)cleared.EventDataBlocks[0]).EventDataEntries[0];
			Assert.Equal("NORTH7", cleared.SiteName);
			Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), entry.EventTime);
			Assert.Equal("Alarm cleared: LOW 12.0 ", entry.AlarmMsg);
			Assert.Equal(PHONE, new AlarmData(PHONE, "!ALARM: battery low", null).Get().SiteName);
		}
	}
}
