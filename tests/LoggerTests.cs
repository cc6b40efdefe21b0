using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.Stubs;
using QuateNex;
using Valmebex.Logger;
using Valmebex.Logger.SMS;
using Valmebex.Logger.SMS.Internet;
using Valmebex.Logger.SMS.SMSMobile;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>A text logger of the XiLog kind with the simulated logger's prefixes (the real ones are in the XiLog parts).</summary>
	public class TestTextLogger : XiLogBaseLogger, ILogger, ITextLogger
	{
		public TestTextLogger(CommsType type) : base(type) { LoggerPhoneNumber = "07700900001"; UseMultiThreadingForResponseEvents = false; }
		public string LoggerDescription { get { return "Test"; } }
		public string LoggerFamilyName { get { return "Test"; } }
		public string SiteDesc { get { return "Test site"; } }
		public LoggerResponse[] LoggerResponses { get { return new LoggerResponse[0]; } }
		public LoggerCommandBuilder CreateCommandBuilder() { return new XiLogBaseLoggerCommandBuilder(this); }
	}

	/// <summary>A plug-in that keeps the commands it is sent, with their arguments.</summary>
	public class RecordingPlug : FakePlug
	{
		public List<PlugCmd> Commands = new List<PlugCmd>();
		public override bool Exec(PlugCmd cmd) { Commands.Add(cmd); return false; }
	}

	/// <summary>The logger library (011) against the simulated logger and SMS gateway; the user's settings are put back after each test.</summary>
	[Collection("Shell")]
	public class LoggerTests : IDisposable
	{
		private string m_Settings = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private byte[] m_SavedSettings;
		private string m_Folder = Path.Combine(Path.GetTempPath(), "LoggerTests" + Guid.NewGuid().ToString("N"));

		public LoggerTests()
		{
			m_SavedSettings = File.Exists(m_Settings) ? File.ReadAllBytes(m_Settings) : null;
		}

		public void Dispose()
		{
			if (m_SavedSettings != null)
				File.WriteAllBytes(m_Settings, m_SavedSettings);
			else
				File.Delete(m_Settings);
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		private static void Register(params IPlugBI[] plugs)
		{
			Singleton.Instance.Plugs.Clear();
			Singleton.Instance.Host.Register((IPlugBI)Singleton.Instance.Host);
			foreach (IPlugBI plug in plugs)
			{
				plug.Host = Singleton.Instance.Host;
				Singleton.Instance.Host.Register(plug);
			}
		}

		internal static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 100 && !condition(); i++)
				Thread.Sleep(100);
			Assert.True(condition());
		}

		/// <summary>Starts the gateway and saves Internet SMS settings that point at it.</summary>
		internal static void UseGateway(InternetSMSGateway gateway)
		{
			SMSProperties props = new SMSProperties();
			props.EnableSMS = true;
			props.Connection = SMSProperties.ConnectionType.Internet;
			props.UserName = "user";
			props.Password = "secret";
			props.TargetURL = gateway.Start(FreePort());
			props.Save();
			InternetSMSInterface.Instance.LoadSettings();
		}

		internal static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		[Fact]
		public void TextLoggerOverTheSerialLinkIsProgrammedAndReadBack()
		{
			SimulatedTextLogger device = new SimulatedTextLogger();
			new ConfigFile().SetString("SerialComms", "COM91", "127.0.0.1:" + device.Listen(0));
			using (TestTextLogger logger = new TestTextLogger(CommsType.Serial))
			{
				logger.SerialPort.TimeoutPeriod = 2;
				logger.HardwareInactivityTimeout = TimeSpan.FromSeconds(30);
				Assert.True(logger.Connect(null, 91));
				LoggerInformationResponseEventArgs info;
				logger.GetLoggerInformation(out info);
				Assert.Equal("SIM00042", info.SerialNumber);
				Assert.Equal(3.04, info.SoftwareVersion);

				DateTime clock = new DateTime(2024, 3, 5, 14, 30, 0);
				Assert.True(logger.SetLoggerDateTime(clock));
				Assert.InRange(logger.GetLoggerDateTime() - clock, TimeSpan.Zero, TimeSpan.FromSeconds(5));
				byte[] text = Encoding.ASCII.GetBytes("CABLE CUT ALARM!");
				Assert.True(logger.WriteEEMemory(LoggerEEMemoryLocations.CableCutAlarmText, 16, text));
				Assert.Equal(text, logger.ReadEEMemory(LoggerEEMemoryLocations.CableCutAlarmText, 16));
				Assert.True(logger.WriteRAMMemory(0x100, 4, new byte[] { 1, 2, 3, 4 }, 2));
				Assert.Equal(new byte[] { 1, 2, 3, 4 }, logger.ReadRAMMemory(0x100, 4, 2));
				Assert.True(logger.SetCommissioningMode(true));
				Assert.True(logger.GetCommissioningMode());
				logger.SetLoggerName("NORTH-7");
				Assert.Equal("NORTH-7", logger.GetLoggerName());
				logger.SetLoggerNotes("Valve chamber");
				Assert.Equal("Valve chamber", logger.GetLoggerNotes());
				Assert.True(logger.SetMessageReceiveTime(new TimeSpan(6, 45, 0), true));
				TimeSpan receiveTime;
				bool enabled;
				logger.GetMessageReceiveTime(out receiveTime, out enabled);
				Assert.Equal(new TimeSpan(6, 45, 0), receiveTime);

				// Signal test of 4 samples (R22, -, R24, R22): the "-" sample has no reading.
				TimeSpan delay = TimeSpan.FromSeconds(10), interval = TimeSpan.FromSeconds(5), total = TimeSpan.Zero;
				int samples = 4;
				Assert.True(logger.SignalTest(ref delay, ref interval, ref samples, ref total));
				Assert.Equal(TimeSpan.FromSeconds(31), total);
				Assert.Equal(22, logger.RequestSignalTestResults());
				int resetSeconds;
				logger.ResetLogger(out resetSeconds);
				Assert.Equal(23, resetSeconds);

				Assert.Equal("NORTH-7", device.Name);
				Assert.True(device.CommissioningMode);
				Assert.Equal(1, device.Resets);

				// An error reply names the error; the factory EEPROM block does not take writes.
				Assert.Contains("Unable To Comply", Assert.Throws<LoggerException>(() => logger.ReadRAMMemory(0, 4, 40)).Message);
				Assert.Throws<LoggerEEReadWriteMismatchException>(() => logger.WriteEEMemory((LoggerEEMemoryLocations)0x3F8, 2, new byte[] { 0xAA, 0x55 }));
			}
			device.Stop();
		}

		[Fact]
		public void InternetSMSIsPolledBroadcastAndSentAndLoggerRepliesAndReportsAreDecoded()
		{
			InternetSMSGateway gateway = new InternetSMSGateway();
			SimulatedTextLogger device = new SimulatedTextLogger();
			gateway.Loggers["447700900001"] = device;
			UseGateway(gateway);

			InternetSMSPlugIn plugIn = new InternetSMSPlugIn();
			RecordingPlug other = new RecordingPlug();
			Register(plugIn, other);
			plugIn.Exec(new PlugCmd(null, "InternetSMSPlugIn", "PostInitAll", null));
			WaitFor(() => InternetSMSInterface.Instance.Controller == plugIn);
			ArrayList results;
			Singleton.Instance.Host.ExecuteReturn(new PlugCmd(null, "InternetSMSPlugIn", "isinternetsmsenabled", null), out results);
			Assert.Equal(true, ((PlugCmd)results[0]).ArgOut);

			using (TestTextLogger logger = new TestTextLogger(CommsType.InternetSMS))
			{
				LoggerInformationResponseEventArgs info = null;
				_11BitReportMessageResponseEventArgs report = null;
				logger.LoggerInformationResponseReceived += delegate(object sender, LoggerInformationResponseEventArgs e) { info = e; };
				logger._11BitReportMessageResponseReceived += delegate(object sender, _11BitReportMessageResponseEventArgs e) { report = e; };

				// Sent: the simulated logger answers the command by SMS.
				Singleton.Instance.Host.Execute(new PlugCmd(null, "InternetSMSPlugIn", "sendmessages",
					new List<SMSTextMessage> { new SMSTextMessage("07700 900001", "#LI") }));
				WaitFor(() => gateway.Inbox.Count == 1);
				Assert.Equal("447700900001", gateway.Outbox[0].Number);

				// Received (as the polling does): every message is broadcast, then a logger's goes to it.
				DateTime day = DateTime.Today.AddDays(-1);
				gateway.Receive("447700900001", device.DailyReport11Bit(day), DateTime.Now);
				gateway.Receive("447700900123", Encoding.ASCII.GetBytes("+44 says hello"), DateTime.Now);
				InternetSMSInterface.Instance.HandleResponse(InternetSMSInterface.Instance.CheckMessages());
				PlugCmd broadcast = other.Commands.FindLast(c => c.Cmd == "newinternetsmsmessage");
				Assert.Equal("+44 says hello", ((InternetMessage)broadcast.ArgIn).Message);
				Assert.Equal("SIM00042", info.SerialNumber);
				Assert.Equal(LoggingFunctionEnum.FLOW, report.LoggingFunction);
				Assert.Equal(DataUnitsEnum.lPerSecond, report.Units);
				Assert.Equal(day.AddHours(0), report.StartDateTime);
				for (int i = 0; i < 96; i++)
					Assert.Equal(device.LoggedValue(i), report.DataValues[i], 2);
			}
			plugIn.Term();
			gateway.Stop();
		}

		[Fact]
		public void SMSQueryIsAnsweredFromTheSitesLatestReadings()
		{
			DataBase db = new DataBase(m_Folder);
			db.Init();
			LoggingFunction lf = new LoggingFunction("Flow total", "RESERVOIR", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Cumulative, DataUnitsEnum.m3, TimeSpan.FromMinutes(15));
			lf.AddLoggedDataBlock(new DateTime(2024, 3, 5, 0, 0, 0), new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, DataUnitsEnum.m3);
			db.AddLoggingFunction(lf);
			SMSProperties props = new SMSProperties();
			props.EnableSMS = true;
			props.Connection = SMSProperties.ConnectionType.GSM;
			props.Save();

			SMSMobilePlugIn plugIn = new SMSMobilePlugIn();
			Register(plugIn, db);
			Singleton.Instance.Database = db;
			plugIn.Init();
			ArrayList results;
			Singleton.Instance.Host.ExecuteReturn(new PlugCmd(null, "", "atsmsserviceplugin", null), out results);
			IATSMSClient client = null;
			foreach (PlugCmd reply in results)
				client = client ?? reply.ArgOut as IATSMSClient;
			Assert.False(client.CanProcessSMSMessage("!LI=1,2"));
			List<SendMessageEventArgs.MessageDetail> replies = new List<SendMessageEventArgs.MessageDetail>();
			client.SendMessage += delegate(object sender, SendMessageEventArgs e) { lock (replies) replies.AddRange(e.Messages); };

			Assert.True(client.CanProcessSMSMessage("?TOT=RESERVOIR:FLOW"));
			client.ProcessSMSMessage("1", "+447700900123", Encoding.ASCII.GetBytes("?TOT=RESERVOIR:FLOW"), DateTime.Now);
			WaitFor(() => replies.Count > 0);
			Assert.Equal("+447700900123", replies[0].PhoneNumber);
			Assert.StartsWith("RESERVOIR,", replies[0].Message);
			Assert.EndsWith(",12.00,11.00,10.00,9.00,8.00,7.00,6.00,5.00,4.00,3.00", replies[0].Message);
		}

		[Fact]
		public void PhoneNumberFormReturnsAPickedLoggerOrATypedNumberToItsPlugIn()
		{
			RecordingPlug source = new RecordingPlug();
			Register(source);
			PWObject site = PWObject.Create(ObjectType.Site, "RESERVOIR", null);
			site.PhoneNumber = "07700900123";
			Type type = typeof(EnterPhoneNumberForm);
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			foreach (bool pick in new bool[] { true, false })
			{
				EnterPhoneNumberForm form = new EnterPhoneNumberForm(source, new ArrayList { site }, 7);
				System.Windows.Forms.TextBox number = (System.Windows.Forms.TextBox)type.GetField("m_txtPhoneNumber", flags).GetValue(form);
				if (pick)
					type.GetMethod("lsvAvailableLoggers_SelectedIndexChanged", flags).Invoke(form, new object[] { null, EventArgs.Empty });
				number.Text = pick ? "07700900123" : "07700900999";
				type.GetMethod("m_btnOK_Click", flags).Invoke(form, new object[] { null, EventArgs.Empty });
				PhoneNumberReturnObject returned = (PhoneNumberReturnObject)source.Commands.FindLast(c => c.Cmd == "executephonenumber").ArgIn;
				Assert.Equal(7, returned.ReturnFormID);
				Assert.Equal(pick ? "07700900123" : "07700900999", returned.PhoneNumber);
			}
		}

		[Fact]
		public void CommandsAreBuiltAndRepliesAndBinaryReportsParsedByTheProtocolRules()
		{
			using (TestTextLogger logger = new TestTextLogger(CommsType.NONE))
			{
				XiLogBaseLoggerCommandBuilder builder = new XiLogBaseLoggerCommandBuilder(logger);
				Assert.Equal("DT=05/03/24,14:30:00", builder.SetDateCommand(new DateTime(2024, 3, 5, 14, 30, 0)));
				Assert.Equal("RAMR=2,0x1A,16", builder.QueryRAMMemoryCommand(0x1A, 16, 2));
				Assert.Equal("EEW=0x1EA,2,0AFF", builder.SetEEMemoryCommand(LoggerEEMemoryLocations.CableCutSense, 2, new byte[] { 0x0A, 0xFF }));
				Assert.Equal("MRT=06:45,1", builder.SetMessageReceiveTimeCommand(new TimeSpan(6, 45, 0), true));

				// Two-digit year and no seconds; a quoted value keeps its comma.
				DateTime clock = DateTime.MinValue;
				logger.LoggerDateTimeResponseReceived += delegate(object sender, LoggerDateTimeResponseEventArgs e) { clock = e.LoggerDateTime; };
				logger.ProcessCommand("site", null, Valmebex.Logger.Logger.StringToArray("!DT=05/03/24,14:30"), DateTime.Now);
				Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), clock);
				string name = null;
				logger.NameResponseReceived += delegate(object sender, StringResponseEventArgs e) { name = e.Value; };
				logger.ProcessCommand("site", null, Valmebex.Logger.Logger.StringToArray("!NAME=\"NORTH, 2\",x"), DateTime.Now);
				Assert.Equal("NORTH, 2", name);

				// 10-bit daily flow report: flow total in bytes 8-10, start after the first interval,
				// flags (SIM changed, afternoon), codes 511 and 1023 (none) between 0 and 10.22.
				byte[] report = new byte[140];
				report[0] = 0xF1;
				BitConverter.GetBytes((ushort)3600).CopyTo(report, 2);
				BitConverter.GetBytes((uint)86400).CopyTo(report, 4);
				report[8] = 0x40; report[9] = 0xE2; report[10] = 0x01;
				report[11] = 0x05;
				BitConverter.GetBytes(10.22f).CopyTo(report, 12);
				report[20] = 0x7F; report[21] = 0xFF; report[22] = 0xF0;
				_10BitReportMessageResponseEventArgs e10 = null;
				logger._10BitReportMessageResponseReceived += delegate(object sender, _10BitReportMessageResponseEventArgs e) { e10 = e; };
				logger.ProcessCommand("site", null, report, DateTime.Now);
				Assert.Equal(123456, e10.FlowTotal);
				Assert.Equal(new DateTime(2000, 1, 2, 0, 15, 0), e10.StartDateTime);
				Assert.True(e10.SIMCardChanged);
				Assert.Equal(TimeSpan.FromHours(13), e10.MessageTimeStamp);
				Assert.Equal(5.11, e10.DataValues[0], 3);
				Assert.Equal(LoggingFunction.NO_VALUE, e10.DataValues[1]);
			}
		}
	}
}
