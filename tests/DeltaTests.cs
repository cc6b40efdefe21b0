using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.Stubs;
using QuateNex;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.UI;
using Valmebex.Logger.DeltaSeries.UI.ViewModels;
using Valmebex.MVVM.Threading;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>
	/// The DeltaSeries plug-in (004) beside the database, and its library against the simulated
	/// logger on the USB cable. Its panel is WPF, which Mono has not, so the plug-in's methods that
	/// touch the panel are not run here; the user's settings are put back after each test.
	/// </summary>
	[Collection("Shell")]
	public class DeltaTests : IDisposable
	{
		private static readonly DateTime Day = DateTime.Today.AddDays(-1);
		private string m_Folder = Path.Combine(Path.GetTempPath(), "DeltaTests" + Guid.NewGuid().ToString("N"));
		private string m_Settings = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private byte[] m_SavedSettings;
		private DataBase m_DataBase;
		private Plugin m_PlugIn = new Plugin();
		private List<string> m_Saved = new List<string>();

		public DeltaTests()
		{
			m_SavedSettings = File.Exists(m_Settings) ? File.ReadAllBytes(m_Settings) : null;
			m_DataBase = new DataBase(m_Folder);
			m_DataBase.OnSaveLoggedData += (sender, node, function) => m_Saved.Add(function.FullDescription);
			Singleton.Instance.Plugs.Clear();
			foreach (IPlugBI plug in new IPlugBI[] { m_DataBase, m_PlugIn })
			{
				Singleton.Instance.Host.Register(plug);
				plug.Host = Singleton.Instance.Host;
			}
			// Each is started by itself: the plug-ins' PostInitAll would reach the plug-in's Exec,
			// which Mono cannot compile (see above).
			Singleton.Instance.Database = m_DataBase;
			m_DataBase.Init();
			m_PlugIn.Init();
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

		private static void WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 300 && !condition(); i++)
				Thread.Sleep(100);
			Assert.True(condition());
		}

		private PWObject Site(string name)
		{
			return m_DataBase.RootPWObject.Children.Cast<PWObject>().Single(o => o.Name == name);
		}

		[Fact]
		public void BinaryDataSmsIsSavedToTheSenderSiteWithItsMinimumAndMaximumOnceAndExportedForWins()
		{
			DeltaSettings settings = (DeltaSettings)typeof(Plugin).GetField("m_Settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_PlugIn);
			settings.IsExportEnabled = true;
			settings.ExportLocation = Path.Combine(m_Folder, "wins");
			SimulatedDeltaLogger device = new SimulatedDeltaLogger();
			DateTime start = Day.AddHours(6);
			Assert.True(m_PlugIn.ProcessSMSMessage("1", "07700900123", device.MakeDataSMS(1, start, 8), DateTime.Now));

			// The site made for the unknown number keeps the number.
			Assert.Equal("07700900123", Site("07700900123").PhoneNumber);
			PWObject flow = m_DataBase.FindObject("Flow D1a Average", ObjectType.LoggingFunction, Site("07700900123"), false);
			LoggingFunction stored = m_DataBase.GetLoggedData(flow);
			double value;
			DateTime time;
			Assert.True(stored.GetFirstReading(out value, out time));
			Assert.Equal(start, time);
			Assert.Equal(device.Reading(1, start), value, 2);
			Assert.Equal(TimeSpan.FromMinutes(15), stored.DataInterval);
			Assert.Equal(1, m_Saved.Count(name => name.Contains("Minimum")));
			Assert.Equal(1, m_Saved.Count(name => name.Contains("Maximum")));
			string wins = File.ReadAllText(Path.Combine(settings.ExportLocation, "07700900123.wins"));
			Assert.Contains("Min=" + ((double)(float)stored.RangeMin).ToString(CultureInfo.InvariantCulture) + " ", wins);
			Assert.Contains("Max=" + ((double)(float)stored.RangeMax).ToString(CultureInfo.InvariantCulture) + " ", wins);
		}

		[Fact]
		public void FtpAlarmFileNamesItsSiteAndIsSavedAsASystemEvent()
		{
			byte[] content = Encoding.ASCII.GetBytes("05/03/24 14:30:00 D1a High flow\r\n05/03/24 14:45:00 D1a Flow normal\r\n");
			FTPMessage message = new FTPMessage("123456", content, "Delta", FTPMessage.FtpDataType.Alarms, "Delta/123456/ALARM_1.txt", Path.Combine(m_Folder, "ALARM_1.txt"), "ALARM");
			message.Details = new List<string> { "Reservoir", "RES1" };
			// The plug-in's Exec names the WPF panel (for "createnewsite"), which Mono cannot
			// compile, so its handler of "newftpfile" is called as Exec calls it.
			typeof(Plugin).GetMethod("GotNewFtpFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_PlugIn, new object[] { message });

			PWObject site = Site("Reservoir");
			Assert.Equal("123456", site.SerialNumber);
			Assert.Equal("RES1", site.SiteID);
			List<SystemEventEntry> alarms = m_DataBase.GetEventData(site).EventDataBlocks.Cast<EventDataBlock>().SelectMany(b => b.EventDataEntries.OfType<SystemEventEntry>()).ToList();
			Assert.Equal(new[] { "D1a High flow", "D1a Flow normal" }, alarms.Select(a => a.AlarmMsg).ToArray());
			Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 0), alarms[0].EventTime);
		}

		[Fact]
		public void FillGapsAsksForEachMissingIntervalBySms()
		{
			List<string> sent = new List<string>();
			m_PlugIn.SendMessage += (sender, e) =>
			{
				sent.AddRange(e.Messages.Select(m => m.PhoneNumber + " " + m.Message));
				e.Success = true;
			};
			Gaps gaps = new Gaps("Flow D1a", TimeSpan.FromMinutes(15), LoggingFunctionEnum.Flow);
			gaps.AddGap(Day.AddHours(1), TimeSpan.FromMinutes(30));
			PWObject site = m_DataBase.AddPWObject("Reservoir", ObjectType.Logger, m_DataBase.RootPWObject);
			site.PhoneNumber = "07700900123";
			object[] args = { site, new List<Gaps> { gaps }, 0 };
			Assert.True((bool)typeof(Plugin).GetMethod("SendFillGapsMessages", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_PlugIn, args));

			Assert.Equal(2, args[2]);
			string date = Day.ToString("dd/MM/yyyy");
			Assert.Equal(new[] { "07700900123 #RSDD1a=" + date + ",01:00", "07700900123 #RSDD1a=" + date + ",01:15" }, sent.ToArray());
		}

		[Fact]
		public void LoggerOnTheCableIsReadProgrammedAndReadBack()
		{
			SimulatedDeltaLogger device = new SimulatedDeltaLogger { ControlOutputs = 2 };
			new ConfigFile().SetString("USB", "Devices", "127.0.0.1:" + device.Listen(0));
			DeltaManager manager = new DeltaManager(new DeltaProperties(), false);
			DeltaLogger logger = null;
			manager.LocalLoggerDetected += (sender, e) => logger = e.ChangedLogger;
			ReadLogDataFile data = null;
			ControlOutputDataFile outputs = null;
			manager.LoggedDataRecieved += (sender, e) => { data = e.DataFile; outputs = e.ControlOutputData; };
			Assert.Equal(DeltaManagerStartResult.Success, manager.Start());
			try
			{
				WaitFor(() => logger != null);
				Assert.Equal("123456", logger.Config.SerialNumber);
				Assert.Equal(2, logger.Config.DigitalChannels.Count());

				logger.Config.DigitalChannels.First().DigitalCommand.LogInterval.Value = TimeInterval.EveryFiveMinutes;
				ProgramCompletedEventArgs programmed = null;
				logger.ProgramCompleted += (sender, e) => programmed = e;
				logger.Program(new ProgramArgs(false, false, false));
				WaitFor(() => programmed != null);
				Assert.Empty(programmed.ErrorReports);
				Assert.Equal(((int)TimeInterval.EveryFiveMinutes).ToString(), device.Value("DC1", 3, ""));

				List<EventReport> reports = new List<EventReport>();
				Assert.True(logger.ReadBack(new ReadbackOptions(ReadbackOptions.ReadbackType.UserSpecified, Day, Day.AddHours(1)), reports));
				DeltaDataBlock flow = data.Datablocks.Single(b => b.Channel.ChannelType == ChannelType.Digital);
				Assert.Equal(TimeInterval.EveryFiveMinutes, flow.Header.Interval);
				Assert.Equal(13, flow.Values.Count);
				Assert.Equal(device.Reading(1, Day.AddMinutes(5)), flow.Values[1], 3);
				// Every control output's switching is kept.
				Assert.Contains(outputs.Data, o => o.Description.Contains("output 1 "));
				Assert.Contains(outputs.Data, o => o.Description.Contains("output 2 "));
			}
			finally
			{
				manager.Stop();
				device.Stop();
			}
		}

		[Fact]
		public void LoggerUnpluggedWhileMultiProgrammingIsProgrammedWhenPluggedInAgain()
		{
			SimulatedDeltaLogger source = new SimulatedDeltaLogger(), target = new SimulatedDeltaLogger { SerialNumber = "654321" };
			source.Commands["DC1"][3] = ((int)TimeInterval.EveryTenMinutes).ToString();
			int targetPort = target.Listen(0);
			new ConfigFile().SetString("USB", "Devices", "127.0.0.1:" + source.Listen(0) + ";127.0.0.1:" + targetPort);
			DeltaManager manager = new DeltaManager(new DeltaProperties(), false);
			manager.Start();
			try
			{
				WaitFor(() => manager.AttachedLoggers.Count == 2);
				MultiProgramController multi = new MultiProgramController(manager, new SynchronousContext());
				multi.SetSource(manager.AttachedLoggers.Single(l => l.Config.SerialNumber == "123456"));
				multi.Enabled = true;
				MultiProgramLoggerViewModel vm = multi.ViewModel.Loggers.Single();

				target.ReplyDelay = TimeSpan.FromMilliseconds(30);
				vm.ProgramCommand.Execute(vm.Logger);
				WaitFor(() => vm.State == ProgramState.Working);
				// Unplugged while the logger is waiting for an answer (not between two commands).
				target.ReplyDelay = TimeSpan.FromSeconds(5);
				Thread.Sleep(200);
				target.Stop();
				WaitFor(() => vm.State == ProgramState.Failed);
				Assert.True(vm.DisconnectedWhileProgramming);

				target.ReplyDelay = TimeSpan.Zero;
				target.Listen(targetPort);
				WaitFor(() => vm.State == ProgramState.Success);
				Assert.Equal(((int)TimeInterval.EveryTenMinutes).ToString(), target.Value("DC1", 3, ""));
			}
			finally
			{
				manager.Stop();
				source.Stop();
				target.Stop();
			}
		}

		[Fact]
		public void PhoneNumberTypedInTheInformationTrayIsSavedWithTheSite()
		{
			LoggerInformationTray tray = new LoggerInformationTray(new DeltaLogger(), new SynchronousContext());
			tray.Name = "East Reservoir";
			tray.PhoneNumber = "07700900999";
			// As the plug-in saves a configuration the manager hands it (SaveConfig).
			typeof(Plugin).GetMethod("SaveLoggerConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_PlugIn, new object[] { tray.Logger.Config });

			Assert.Equal("07700900999", Site("East Reservoir").PhoneNumber);

			// A name with a comma is refused and the one before it kept.
			tray.Name = "East, Reservoir";
			Assert.Equal("East Reservoir", tray.Logger.Config.SiteName);
		}

		[Fact]
		public void AutoZeroIsOfferedForTheAnalogueChannelsOfTheLoggerOnTheCable()
		{
			SimulatedDeltaLogger device = new SimulatedDeltaLogger { AnalogueChannels = 1 };
			new ConfigFile().SetString("USB", "Devices", "127.0.0.1:" + device.Listen(0));
			DeltaManager manager = new DeltaManager(new DeltaProperties(), false);
			DeltaLogger logger = null;
			manager.LocalLoggerDetected += (sender, e) => logger = e.ChangedLogger;
			manager.Start();
			try
			{
				WaitFor(() => logger != null);
				InstallationTray tray = new InstallationTray(logger, null, null, new SynchronousContext());
				tray.IsReadingCurrentValues = true;
				WaitFor(() => tray.ChannelValues.Any(c => c.CanAutoCal));
				tray.IsReadingCurrentValues = false;

				Assert.Equal(new[] { "A1" }, tray.ChannelValues.Where(c => c.CanAutoCal).Select(c => c.Index.ToString()).ToArray());
			}
			finally
			{
				manager.Stop();
				device.Stop();
			}
		}

		[Fact]
		public void TestFtpWithAWrongPasswordTellsTheLoginFailed()
		{
			using (FtpServer server = new FtpServer())
			{
				DeltaControlPanelViewModel panel = new DeltaControlPanelViewModel(new SynchronousContext());
				ReadbackViewModel readback = new DeltaLoggerViewModel(new DeltaLogger(), panel, new SynchronousContext()).ReadbackViewModel;
				FTPDetailsViewModel details = readback.FtpDetails;
				details.FtpAddress = "127.0.0.1:" + server.Port;
				details.FtpUsername = "user";
				details.FtpPassword = "wrong";
				details.TestFTPCommand.Execute(null);
				WaitFor(() => panel.Dialogs.Count == 1);

				Assert.StartsWith("Could not log in to 127.0.0.1:" + server.Port + ". 530 ", (string)panel.Dialogs[0].Content);
				// A readback by FTP is sent to the same address.
				readback.SelectedCommsMethod = CommunicationMethod.FtpCall;
				Assert.Equal(new Uri("ftp://127.0.0.1:" + server.Port), readback.GetReadBackOptions().FTPUri);
			}
		}

		[Fact]
		public void StartImmediatelyTickedAgainAfterAnUntickGivesBackTheSameStart()
		{
			LoggerInformationTray tray = new LoggerInformationTray(new DeltaLogger(), new SynchronousContext());
			DateTime start = DateTime.Today.AddDays(3).AddHours(15);
			tray.LoggingStartDate = start.Date;
			tray.LoggingStartTime = start;
			foreach (bool tick in new[] { true, false, true, false })
				tray.StartImmediatly = tick;
			Assert.Equal(start, tray.LoggingStartDate.Date + tray.LoggingStartTime.TimeOfDay);
		}

		[Fact]
		public void SiteIdTypedUnderAMaskIsStoredMasked()
		{
			LoggerInformationTray tray = new LoggerInformationTray(new DeltaLogger(), new SynchronousContext());
			tray.SiteIDMask = "LL-000";
			tray.SiteID = "AB123";
			Assert.Equal("AB-123", tray.Logger.Config.SiteID);

			tray.SiteID = "AB12";
			Assert.Equal("AB-123", tray.Logger.Config.SiteID);
			Assert.False(tray.IsValid());
		}
	}
}
