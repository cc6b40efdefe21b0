using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.Stubs;
using QuateNex;
using Valmebex.Logger;
using Valmebex.Logger.SMS;
using Valmebex.Logger.XiLog.Wmr;
using Valmebex.Logger.XiLog.Wmr.DB;
using Valmebex.Logger.XiLog.Wmr.UI;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>The WMR meter readers (026, 027 and their comms library) against the simulated reader and a database made in the test; the user's settings are put back after each test.</summary>
	[Collection("Shell")]
	public class WmrTests : IDisposable
	{
		private const string PHONE = "07700900002";
		private static readonly DateTime Day = DateTime.Today.AddDays(-1);
		private string m_Settings = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private byte[] m_SavedSettings;
		private string m_Folder = Path.Combine(Path.GetTempPath(), "WmrTests" + Guid.NewGuid().ToString("N"));
		private IPlugBI m_SavedDatabase = Singleton.Instance.Database;
		private DataBase m_DataBase;
		private SimulatedTextLogger m_Device = new SimulatedTextLogger(true);
		private WmrPlugIn m_PlugIn;
		private IHostBI m_Host = Singleton.Instance.Host;

		public WmrTests()
		{
			m_SavedSettings = File.Exists(m_Settings) ? File.ReadAllBytes(m_Settings) : null;
			m_DataBase = new DataBase(Path.Combine(m_Folder, "db"));
			new ConfigFile().SetString("SerialComms", "COM93", "127.0.0.1:" + m_Device.Listen(0));
			new ConfigFile().SetInteger("Wmr", "Port", 93);
			m_PlugIn = new WmrPlugIn();
			Singleton.Instance.Plugs.Clear();
			Singleton.Instance.Database = m_DataBase;
			foreach (IPlugBI plug in new IPlugBI[] { (IPlugBI)m_Host, m_DataBase, m_PlugIn })
			{
				plug.Host = m_Host;
				m_Host.Register(plug);
			}
			((IPlugBI)m_PlugIn).Init();
			Singleton.Instance.FormTop.SetupPlugInResources();
		}

		public void Dispose()
		{
			foreach (Form form in Singleton.Instance.FormTop.MdiChildren.Concat(Application.OpenForms.OfType<ModelessMessageBox>()).ToList())
				form.Close();
			typeof(WmrPlugIn).GetField("m_RemoteDatabase", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			SystemSettings.Instance.Application = SystemSettings.AppType.DalleRex;
			Singleton.Instance.Plugs.Clear();
			Singleton.Instance.Database = m_SavedDatabase;
			m_Device.Stop();
			if (m_SavedSettings != null)
				File.WriteAllBytes(m_Settings, m_SavedSettings);
			else
				File.Delete(m_Settings);
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		private static WmrLogger Cable()
		{
			WmrLogger logger = new WmrLogger(CommsType.Serial);
			logger.SerialPort.Settings.Port = 93;
			logger.SerialPort.TimeoutPeriod = 2;
			logger.UseMultiThreadingForResponseEvents = false;
			return logger;
		}

		/// <summary>A reader on SMS whose messages are kept in the list.</summary>
		private static WmrLogger Sms(List<string> sent)
		{
			WmrLogger logger = new WmrLogger(CommsType.SMS);
			logger.LoggerPhoneNumber = PHONE;
			logger.OnSendSMS += delegate(string message, string number) { sent.Add(message); };
			return logger;
		}

		/// <summary>The plug-in's SMS reader, handling replies at once; what it sends through the SMS service goes to the list.</summary>
		private WmrLogger PlugInSms(List<string> sent)
		{
			PlugCmd cmd = new PlugCmd(null, "WMR", "atsmsserviceplugin", null);
			Assert.True(((IPlugBI)m_PlugIn).Exec(cmd));
			WmrLogger logger = (WmrLogger)cmd.ArgOut;
			logger.UseMultiThreadingForResponseEvents = false;
			logger.SendMessage += delegate(object sender, SendMessageEventArgs e) { foreach (SendMessageEventArgs.MessageDetail m in e.Messages) sent.Add(m.PhoneNumber + " " + m.Message); };
			return logger;
		}

		private static void Receive(WmrLogger logger, byte[] message)
		{
			logger.ProcessCommand(PHONE, new PhoneNumber("+447700900002"), message, DateTime.Now);
		}

		private static void Receive(WmrLogger logger, string message)
		{
			Receive(logger, Encoding.ASCII.GetBytes(message));
		}

		/// <summary>An independent two-meter site, MILL LANE with MILL LANE B, as the program form would make it.</summary>
		private static XiLogWMRLoggerConfig Site()
		{
			XiLogWMRLoggerConfig cfg = null;
			WmrDataManager.CreatWMRLoggerConfig(ref cfg);
			cfg.SiteName = "MILL LANE";
			cfg.VirtualSiteName = "MILL LANE B";
			cfg.HasVirtualSite = true;
			cfg.PhoneNumber = PHONE;
			cfg.SensorType = (int)WmrSensorType.SensorEnum.Independant;
			cfg.HostNumber = "447700900100";
			cfg.MeterNumberA = "M1";
			cfg.MeterNumberB = "M2";
			cfg.Credit = 50;
			cfg.FlowRateUnits = (int)DataUnitsEnum.lPerSecond;
			cfg.FlowTotalUnits = (int)DataUnitsEnum.m3;
			cfg.EnableHighAlarmA = true;
			cfg.HighAlarmA = 12.5f;
			cfg.MessageTransmitTime = DateTime.Today.AddHours(6.5);
			cfg.Period = 7;
			((XiLogWMRChannelConfig)cfg.Channels[1]).MeterFlowIndex = 4321;
			((XiLogWMRChannelConfig)cfg.Channels[0]).FRM = 1000;
			return cfg;
		}

		private WmrDataManager Manager()
		{
			return new WmrDataManager(m_PlugIn, m_Host, m_DataBase);
		}

		/// <summary>The site's logging function of the name and kind of readings.</summary>
		private LoggingFunction Function(string site, string name, ReadingsTypeEnum type)
		{
			return m_DataBase.FindObject(site, ObjectType.Site, null, true).Select(o => o.IsLoggingFunction(), true).Select(m_DataBase.GetLoggedData)
				.Single(f => f.Name == name && f.ReadingsType.ReadingsTypeEnum == type);
		}

		[Fact]
		public void ProgramLocalSendsTheSiteReadsItBackAndTheSiteSavesAndLoads()
		{
			XiLogWMRLoggerConfig cfg = Site();
			XiLogWMRLoggerConfig read;
			using (WmrLogger logger = Cable())
			{
				Assert.True(Manager().ProgramWmr(null, logger, ref cfg, 1));
				Assert.Equal("\"MILL LANE\",\"MILL LANE B\",447700900100,\"M1\",\"M2\",,50", m_Device.Settings["BOP"]);
				Assert.Equal("B,4321", m_Device.Settings["FI=B"]);
				Assert.Equal("06:30,7,5", m_Device.TransmitTime);
				Assert.InRange((m_Device.Now - DateTime.UtcNow.AddHours(1)).TotalSeconds, -10, 10);
				Assert.Equal("SIM00042", cfg.SerialNumber);
				read = Manager().ReadWMRConfig(null, logger, true);
			}
			Assert.Equal(new object[] { "MILL LANE", "MILL LANE B", 12, true, 12.5f, 7, "Cable cut" },
				new object[] { read.SiteName, read.VirtualSiteName, read.SensorType, read.HasVirtualSite, read.HighAlarmA, read.Period, read.CableCutAlarmText });
			Assert.Equal(6.5, read.MessageTransmitTime.TimeOfDay.TotalHours);
			Assert.Equal(4321, ((XiLogWMRChannelConfig)read.Channels[1]).MeterFlowIndex);

			// Saved as the program form saves (with each channel's logging functions), and loaded back.
			foreach (XiLogWMRChannelConfig channel in read.Channels)
				Manager().PopulateLoggingFunctionConfiguration(new XiLogWMRLoggingFunctionConfig[3], channel, read);
			Assert.True(m_DataBase.SetConfigData(read, true));
			XiLogWMRLoggerConfig loaded = (XiLogWMRLoggerConfig)m_DataBase.GetConfigData("MILL LANE", typeof(XiLogWMRLoggerConfig), null);
			Assert.Equal(new object[] { "MILL LANE B", "M2", 50, 12.5f, 6.5, 2.11f },
				new object[] { loaded.VirtualSiteName, loaded.MeterNumberB, loaded.Credit, loaded.HighAlarmA, loaded.MessageTransmitTime.TimeOfDay.TotalHours, Convert.ToSingle(loaded.SoftwareVersion) });
			Assert.Equal(1000, ((XiLogWMRChannelConfig)loaded.Channels[0]).FRM);
			Assert.Equal(new[] { TimeSpan.FromMinutes(15), TimeSpan.FromDays(1), TimeSpan.Zero },
				((XiLogWMRChannelConfig)loaded.Channels[1]).LoggingFunctions.Cast<LoggingFunctionConfig>().Select(f => f.DataInterval));
			Assert.NotNull(m_DataBase.FindObject("MILL LANE B", ObjectType.Site, null, true));
		}

		[Fact]
		public void ProgramRemoteSendsOneSMSPerGroupOfChangedSettings()
		{
			XiLogWMRLoggerConfig cfg = Site();
			cfg.AcceptChanges();
			foreach (XiLogWMRChannelConfig channel in cfg.Channels)
				channel.AcceptChanges();
			Assert.Equal(0, Manager().CheckRemoteMessagesToSend(cfg));
			cfg.MeterNumberA = "M9";
			cfg.Credit = 60;
			cfg.Day = 9;
			cfg.useXMS = true;
			((XiLogWMRChannelConfig)cfg.Channels[0]).FRM = 500;
			((XiLogWMRChannelConfig)cfg.Channels[1]).MeterFlowIndex = 77;
			Assert.Equal(4, Manager().CheckRemoteMessagesToSend(cfg));

			List<string> sent = new List<string>();
			using (WmrLogger logger = Sms(sent))
				Assert.True(Manager().ProgramWmr(null, logger, ref cfg, 0));
			Assert.Equal(new[] { "#BOP=\"MILL LANE\",\"MILL LANE B\",447700900100,\"M9\",\"M2\",,60", "#CCW=12,1,1,02:00,9,4,1,0,500,1,0,0", "#MTT=06:30,7,9", "#FI=B,77" }, sent.ToArray());
		}

		[Fact]
		public void ReadbackLocalSavesTheDaysToTheReadersSitesAndRemoteAsksForReportsBySMS()
		{
			m_Device.Settings["BOP"] = "\"MILL LANE\",\"MILL LANE B\",447700900100,\"M1\",\"M2\",,50";
			m_Device.Settings["CCW"] = "12,1,1,02:00,9,4,1,1,1,1,1,1";
			using (WmrLogger logger = Cable())
				Manager().ReadBackWMRLocal(null, logger, false, Day.AddDays(-1), Day);
			LoggedDataBlock flows = Function("MILL LANE B", "Flow D1b", ReadingsTypeEnum.General).GetDataBlocks().Single();
			Assert.Equal(Day.AddDays(-1).AddMinutes(15), flows.DataStart);
			Assert.Equal(m_Device.LoggedValue(4), flows.Values[96 + 4]);
			double m3 = Enumerable.Range(0, 96).Sum(i => m_Device.LoggedValue(i)) * 900 / 1000;
			Assert.Equal(m3, Function("MILL LANE B", "Flow D1b", ReadingsTypeEnum.Totalized).GetDataBlocks()[0].Values[1], 6);
			Assert.Equal(1000, Function("MILL LANE", "Flow D1a", ReadingsTypeEnum.MeterReading).GetDataBlocks()[0].Values[0]);

			List<string> sent = new List<string>();
			using (WmrLogger logger = Sms(sent))
			{
				Assert.True(Manager().ReabackWmrImmediate(logger, "B"));
				Assert.True(Manager().ReabackWmrRemote(logger, "B", new DateTime(2026, 3, 5), new DateTime(2026, 3, 6)));
			}
			Assert.Equal(new[] { "#RIT=B", "#RIT=B,05/03/26" }, sent.ToArray());

			// Site B chosen by its phone number (the main site's) opens the readback form on channel B, and shows B chosen.
			m_DataBase.SetConfigData(Site(), true);
			PWObject siteB = m_DataBase.FindObject("MILL LANE B", ObjectType.Site, null, false);
			Assert.Equal(PHONE, siteB.PhoneNumber);
			Assert.True(((IPlugBI)m_PlugIn).Exec(new PlugCmd(null, "WMR", "executephonenumber", new PhoneNumberReturnObject((int)WmrPlugIn.FormID.Readback, siteB))));
			ReadbackForm form = Singleton.Instance.FormTop.MdiChildren.OfType<ReadbackForm>().Single();
			Assert.True(((RadioButton)form.Controls.Find("radioChannelB", true)[0]).Checked);

			// Cancel on the form's progress dialog stops a readback over the cable after the day it is reading.
			WmrDataManager manager = (WmrDataManager)typeof(ReadbackForm).GetField("m_objWmrDataManger", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			List<string> read = new List<string>();
			manager.ProgressBarUpdate += delegate(object sender, Valmebex.Logger.SMS.Internet.ProgressBarUpdateEventArgs e)
			{
				if (e.ProgressType == Valmebex.Logger.SMS.Internet.enProgressType.Text)
				{
					read.Add(e.ProgressValue);
					typeof(ReadbackForm).GetMethod("m_frmProgress_evtCancel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
				}
			};
			using (WmrLogger logger = Cable())
				manager.ReadBackWMRLocal(null, logger, false, Day.AddDays(-3), Day.AddDays(-2));
			Assert.Equal(new[] { "MILL LANE", "MILL LANE B" }, read.Select(r => r.Substring(0, r.LastIndexOf(' '))));
		}

		[Fact]
		public void CommissionModeGoesOnAndOffOverTheCableAndASignalTestReplyOffersToEndItBySMS()
		{
			MethodInfo on = typeof(WmrPlugIn).GetMethod("m_mniCommissioningModeOn_Click", BindingFlags.NonPublic | BindingFlags.Instance);
			MethodInfo off = typeof(WmrPlugIn).GetMethod("m_mniCommissioningModeOff_Click", BindingFlags.NonPublic | BindingFlags.Instance);
			on.Invoke(m_PlugIn, new object[] { null, EventArgs.Empty });
			Assert.True(m_Device.CommissioningMode);
			off.Invoke(m_PlugIn, new object[] { null, EventArgs.Empty });
			Assert.False(m_Device.CommissioningMode);

			List<string> sent = new List<string>();
			WmrLogger sms = PlugInSms(sent);
			m_Device.Answer("#SIGTST=0,60,3");
			Receive(sms, m_Device.Answer("#SIGRES"));
			SignalMsgBox box = Singleton.Instance.FormTop.MdiChildren.OfType<SignalMsgBox>().Single();
			Assert.Contains("Signal strength: 23%", box.Controls.OfType<Label>().Single().Text);
			typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box.Controls.OfType<Button>().Single(b => b.Text == "Yes"), new object[] { EventArgs.Empty });
			Assert.Equal(new[] { PHONE + " #CMOFF" }, sent.ToArray());
		}

		[Fact]
		public void IncomingAlarmsReportsAndRepliesAreSavedToTheSiteOrTheRemoteDatabase()
		{
			m_DataBase.SetConfigData(Site(), true);
			WmrLogger sms = PlugInSms(new List<string>());
			Receive(sms, "!ALARM=\"Door alarm\",05/03/26,14:30,1,0");
			Receive(sms, "!ALARM=\"High flow B\",05/03/26,15:00,20.5,18");
			EventData events = m_DataBase.GetEventData(m_DataBase.FindObject("MILL LANE", ObjectType.Site, null, false));
			EventEntry[] entries = events.EventDataBlocks.Cast<EventDataBlock>().SelectMany(b => b.EventDataEntries.Cast<EventEntry>()).ToArray();
			Assert.Equal("Door alarm", entries.OfType<SystemEventEntry>().Single().AlarmMsg);
			ThresholdEventEntry high = entries.OfType<ThresholdEventEntry>().Single();
			Assert.Equal(new object[] { new DateTime(2026, 3, 5, 15, 0, 0), "D1b", 20.5 }, new object[] { high.EventTime, high.Channel, high.Value });

			// Channel B's report goes to the independent meter's own site.
			Receive(sms, m_Device.WmrReport10Bit("B", Day));
			LoggingFunction flows = Function("MILL LANE B", "Flow D1b", ReadingsTypeEnum.General);
			Assert.Equal(m_Device.LoggedValue(7), flows.GetDataBlocks()[0].Values[7]);
			Assert.Equal(2000, Function("MILL LANE B", "Flow D1b", ReadingsTypeEnum.MeterReading).GetDataBlocks()[0].Values[0]);

			Receive(sms, "!BOP=\"MILL LANE\",\"MILL LANE B\",447700900100,\"M7\",\"M2\",447700900200,50");
			XiLogWMRLoggerConfig cfg = (XiLogWMRLoggerConfig)m_DataBase.GetConfigData("MILL LANE", typeof(XiLogWMRLoggerConfig), null);
			Assert.Equal(new[] { "M7", "447700900200" }, new[] { cfg.MeterNumberA, cfg.AlarmNumber });

			// In the client, configuration replies go to the remote database server.
			RemoteDatabaseServer server = new RemoteDatabaseServer();
			Assert.True(((IPlugBI)m_PlugIn).Exec(new PlugCmd(null, "WMR", "remotedatabase", server)));
			SystemSettings.Instance.Application = SystemSettings.AppType.Client;
			Receive(sms, "!MTT=08:15,2,3");
			XiLogWMRLoggerConfig remote = new XiLogWMRLoggerConfig();
			remote.LoadXMLData(server.Sites["MILL LANE"]);
			Assert.Equal(new object[] { 8.25, 2, 3 }, new object[] { remote.MessageTransmitTime.TimeOfDay.TotalHours, remote.Period, remote.Day });
		}

		[Fact]
		public void ThePlugInAnswersItsCommandsAndKeepsItsPropertyPage()
		{
			IPlugBI plugIn = m_PlugIn;
			PlugCmd cmd = new PlugCmd(null, "WMR", "getloggerconfig", "WMR");
			Assert.True(plugIn.Exec(cmd));
			Assert.IsType<XiLogWMRLoggerConfig>(cmd.ArgOut);
			foreach (string command in new[] { "gapfillallowed", "newsiteavailable" })
			{
				cmd = new PlugCmd(null, "WMR", command, null);
				Assert.True(plugIn.Exec(cmd));
				Assert.Equal("WMR", cmd.ArgOut);
			}

			// Gaps of a site are asked for by SMS, through the SMS service's client.
			m_DataBase.SetConfigData(Site(), true);
			PWObject site = m_DataBase.FindObject("MILL LANE", ObjectType.Site, null, false);
			List<string> sent = new List<string>();
			PlugInSms(sent);
			Gaps gap = new Gaps("Flow D1b General", TimeSpan.FromMinutes(15), LoggingFunctionEnum.Flow);
			gap.AddGap(new DateTime(2026, 3, 5, 10, 0, 0), TimeSpan.FromHours(1));
			Assert.True(plugIn.Exec(new PlugCmd(null, "WMR", "fillgaps", new ArrayList { new GapsEventArgs(site, new List<Gaps> { gap }) })));
			Assert.Equal(new[] { PHONE + " #RIT=B,05/03/26" }, sent.ToArray());

			// A site chosen by phone number opens the program form on its configuration.
			Assert.True(plugIn.Exec(new PlugCmd(null, "WMR", "executephonenumber", new PhoneNumberReturnObject((int)WmrPlugIn.FormID.Program, site, PHONE))));
			ProgramForm program = Singleton.Instance.FormTop.MdiChildren.OfType<ProgramForm>().Single();
			Assert.Equal("M1", ((XiLogWMRLoggerConfig)typeof(ProgramForm).GetField("m_objWmrLoggerConfig", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(program)).MeterNumberA);

			// The property page's port is kept in the settings and used by the cable.
			Control page = plugIn.PropertyPages[0].PropertyPageControl;
			page.Controls.Find("commsSetupControl", true)[0].Controls.OfType<ComboBox>().First().SelectedIndex = 2;
			plugIn.ApplyProperties(null, null);
			Assert.Equal(3, new ConfigFile().GetInteger("Wmr", "Port", 0));
		}

		[Fact]
		public void TheSiteConfigurationReportGetsTheReadersRows()
		{
			m_DataBase.SetConfigData(Site(), true);
			LoggerConfig config = m_DataBase.GetConfigData(m_DataBase.FindObject("MILL LANE", ObjectType.Site, null, false), true);
			ArrayList rows = new ArrayList();
			Assert.True(config.GetCustomLoggerInfo("getreportsitedetails", ref rows));
			string[] pairs = rows.Cast<string>().ToArray();
			Assert.Equal(0, pairs.Length % 2);
			Assert.Contains("MILL LANE B", pairs);
			Assert.Equal("12.50", pairs[Array.IndexOf(pairs, "High alarm") + 1]);
			Assert.Equal("Independent", pairs[Array.IndexOf(pairs, "Sensor type") + 1]);
			rows.Clear();
			Assert.True(((ChannelConfig)config.Channels[0]).GetCustomChannelInfo("getreportcontrols", ref rows));
			Assert.Equal(new[] { "Flash fire", "True", "PIR", "1.00 litres/pulse", "Meter flow index", "0" }, rows.Cast<string>().ToArray());
		}

		[Fact]
		public void PulseValuesFlashFireAndPIRFollowTheSensorAndUnits()
		{
			Assert.Equal(1.0, XiLogWmrCalculations.GetFCal(0, DataUnitsEnum.lPerSecond));
			Assert.Equal(1.0, XiLogWmrCalculations.GetFCal(250, DataUnitsEnum.Unknown));
			Assert.Equal(2.5, XiLogWmrCalculations.GetFCal(XiLogWmrCalculations.CalculateFRMvalue(DataUnitsEnum.m3PerHour, 2.5), DataUnitsEnum.m3PerHour), 6);
			Assert.Equal(250, XiLogWmrCalculations.CalculatePIRvalue(DataUnitsEnum.CubicMetres, 4));
			Assert.True(XiLogWmrCalculations.GetFlashFire(WmrSensorType.SensorEnum.SingleChannel, 1, 0));
			Assert.False(XiLogWmrCalculations.GetFlashFire(WmrSensorType.SensorEnum.Independant, 1, 0));
			XiLogWMRLoggerConfig cfg = Site();
			cfg.SensorType = (int)WmrSensorType.SensorEnum.SingleChannel;
			XiLogWmrCalculations.SetFlashFire(ref cfg, true);
			Assert.Equal(new[] { 1, 0 }, cfg.Channels.Cast<XiLogWMRChannelConfig>().Select(c => c.FlashFire));
		}
	}
}
