using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.GapFill;
using DalleRex.Logger.XiLog.DB;
using DalleRex.Logger.XiLog.UI;
using DalleRex.PlugIn;
using DalleRex.Stubs;
using QuateNex;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>A logger plug-in of family "Test": allows gap fill and takes the requests for its sites, one message per gap.</summary>
	public class GapLoggerPlug : FakePlug
	{
		public List<GapsEventArgs> Requests = new List<GapsEventArgs>();
		public override string PlugID { get { return "TestLogger"; } }

		public override bool Exec(PlugCmd cmd)
		{
			if (cmd.Cmd == "gapfillallowed")
			{
				cmd.ArgOut = "Test";
				return true;
			}
			if (cmd.Cmd != "fillgaps")
				return false;
			GapsEventArgs args = (GapsEventArgs)((ArrayList)cmd.ArgIn)[0];
			if (args.sitePWObject.LoggerFamily != "Test")
				return false;
			Requests.Add(args);
			args.messagesSent = args.gapList.Sum(delegate(Gaps g) { return g.GapPeriods.Count; });
			args.allMessagesSent = true;
			return true;
		}
	}

	/// <summary>Gap fill (007): its plug-in started by the shell beside the database and a logger plug-in.</summary>
	[Collection("Shell")]
	public class GapFillTests : IDisposable
	{
		private static readonly TimeSpan Quarter = TimeSpan.FromMinutes(15);
		// Two days back: inside the default three-day scope and before its end, 96 intervals ago.
		private static readonly DateTime Day = DateTime.Today.AddDays(-2);

		private string m_Folder = Path.Combine(Path.GetTempPath(), "GapFillTests" + Guid.NewGuid().ToString("N"));
		private DataBase m_DataBase;
		private GapFillPlugIn m_PlugIn = new GapFillPlugIn();
		private GapLoggerPlug m_Logger = new GapLoggerPlug();

		public GapFillTests()
		{
			m_DataBase = new DataBase(m_Folder);
			Singleton.Instance.Plugs.Clear();
			foreach (IPlugBI plug in new IPlugBI[] { m_DataBase, m_PlugIn, m_Logger })
			{
				Singleton.Instance.Host.Register(plug);
				plug.Host = Singleton.Instance.Host;
			}
			Singleton.Instance.Plugs.InitAll();
			// Site "Reservoir" of family Test with a phone; its 15 min flow misses 00:15 and
			// 00:30 (NO_VALUE) and jumps from 00:30 to 01:00.
			m_DataBase.SetConfigData(new DataBaseTests.TestConfig { SiteName = "Reservoir", PhoneNumber = "0123" });
			AddReadings("Flow 1a", Quarter, Day, 1, LoggingFunction.NO_VALUE, LoggingFunction.NO_VALUE);
			AddReadings("Flow 1a", Quarter, Day.AddHours(1), 2, 3);
		}

		public void Dispose()
		{
			Singleton.Instance.Plugs.Clear();
			Directory.Delete(m_Folder, true);
		}

		private void AddReadings(string name, TimeSpan interval, DateTime start, params double[] values)
		{
			LoggingFunction lf = new LoggingFunction(name, "Reservoir", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, interval);
			lf.AddLoggedDataBlock(start, values, DataUnitsEnum.lPerSecond);
			Singleton.Instance.Host.Execute(new PlugCmd(null, "DataBase", "saveloggeddata", lf));
		}

		private void Click(int item)
		{
			m_PlugIn.MenuItems[item].PerformClick();
		}

		private PWObject Site { get { return m_DataBase.FindObject("Reservoir", ObjectType.Site, null, false); } }

		private List<Gaps> StoredGaps()
		{
			GapFillConfig config = (GapFillConfig)m_DataBase.GetConfigData(Site, typeof(GapFillConfig));
			return config == null ? new List<Gaps>() : config.GapList;
		}

		private static string[] Periods(Gaps gaps)
		{
			return gaps.GapPeriods.Select(delegate(DateRange r) { return r.Start.ToString("HH:mm") + "-" + r.End.ToString("HH:mm"); }).ToArray();
		}

		private static List<string> Messages()
		{
			IList messages = (IList)typeof(frmTop).GetField("m_LogMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton.Instance.FormTop);
			return messages.Cast<object>().Select(delegate(object m) { return m.ToString(); }).ToList();
		}

		[Fact]
		public void CheckGapsStoresTheMissingReadingsAndTimeJumpsInTheSitesConfig()
		{
			Click(0);

			Gaps gaps = StoredGaps().Single();
			Assert.Equal("Flow 1a Average", gaps.LoggingFunctionName);
			Assert.Equal(new string[] { "00:15-00:30", "00:30-00:45", "00:45-01:00" }, Periods(gaps));
			// The logger's own section of the setup file is kept beside the gap section.
			Assert.Equal("0123", ((DataBaseTests.TestConfig)m_DataBase.GetConfigData(Site, typeof(DataBaseTests.TestConfig))).PhoneNumber);

			// A derived site's flow is made from its sources: it is not checked.
			m_DataBase.SetConfigData(new Valmebex.DerivedSite.DerivedSiteConfig { SiteName = "Sum" });
			LoggingFunction sum = new LoggingFunction("Sum Flow", "Sum", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, Quarter);
			sum.AddLoggedDataBlock(Day, new double[] { 1, LoggingFunction.NO_VALUE, 2 }, DataUnitsEnum.lPerSecond);
			m_DataBase.AddLoggingFunction(sum);
			Click(0);
			PWObject derived = m_DataBase.FindObject("Sum", ObjectType.Site, null, false);
			Assert.True(derived.IsDerivedSite);
			Assert.Null(m_DataBase.GetConfigData(derived, typeof(GapFillConfig)));
		}

		[Fact]
		public void FillGapsSendsTheGapsInScopeToTheLoggerPlugInOfTheSitesFamily()
		{
			Assert.Contains(Messages(), delegate(string m) { return m.Contains("Gap fill allowed for: Test"); });
			Click(1);

			GapsEventArgs request = m_Logger.Requests.Single();
			Assert.Same(Site, request.sitePWObject);
			Gaps gaps = request.gapList.Single();
			// The three gaps, then from the last reading on to the scope's end (96 intervals ago).
			Assert.Equal(new string[] { "00:15-00:30", "00:30-00:45", "00:45-01:00" }, Periods(gaps).Take(3));
			Assert.Equal(Day.AddMinutes(75), gaps.GapPeriods[3].Start);
			Assert.InRange(gaps.GapPeriods[3].End, DateTime.Now.AddDays(-1).AddMinutes(-1), DateTime.Now.AddDays(-1));
			Assert.Contains(Messages(), delegate(string m) { return m.Contains("Fill gaps request for Reservoir taken by TestLogger, 4 messages sent; Flow 1a Average: 4 gaps"); });
			Assert.Equal(4, ((GapFillConfig)m_DataBase.GetConfigData(Site, typeof(GapFillConfig))).GapStatistics[DateTime.Today]);
		}

		[Fact]
		public void OnlyOneToFifteenMinuteIntervalsAreCheckedAndFilledGapsAreDropped()
		{
			AddReadings("Level 1", TimeSpan.FromMinutes(1), Day, 1, LoggingFunction.NO_VALUE, 2);
			AddReadings("Level 2", TimeSpan.FromMinutes(16), Day, 1, LoggingFunction.NO_VALUE, 2);
			AddReadings("Level 3", TimeSpan.FromSeconds(30), Day, 1, LoggingFunction.NO_VALUE, 2);
			Click(0);
			Assert.Equal(new string[] { "Flow 1a Average", "Level 1 Average" }, StoredGaps().Select(delegate(Gaps g) { return g.LoggingFunctionName; }).OrderBy(n => n).ToArray());

			// The logger resent the missing readings: a new check drops the function's gaps.
			AddReadings("Flow 1a", Quarter, Day, 1, 1.5, 1.75, 1.8);
			Click(0);
			Assert.Equal(new string[] { "Level 1 Average" }, StoredGaps().Select(delegate(Gaps g) { return g.LoggingFunctionName; }).ToArray());
		}

		[Fact]
		public void FillGapsAsksAXiLogSiteForItsFlowGapByInternetSmsAndKeepsItsChannels()
		{
			string settings = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
			byte[] saved = File.Exists(settings) ? File.ReadAllBytes(settings) : null;
			InternetSMSGateway gateway = new InternetSMSGateway();
			gateway.Loggers["447700900001"] = new SimulatedTextLogger();
			IPlugBI xiLog = new XiLogLoggerPlugIn();
			try
			{
				LoggerTests.UseGateway(gateway);
				xiLog.Host = Singleton.Instance.Host;
				Singleton.Instance.Host.Register(xiLog);
				Singleton.Instance.Plugs.InitAll();
				XiLogConfig.Save(new XiLogProperties("XiLog 1D1A") { Name = "MILL5", PhoneNumber = "07700900001" }, m_DataBase);
				LoggingFunction lf = new LoggingFunction("Flow 1", "MILL5", LoggingFunctionEnum.Flow, ReadingsTypeEnum.General, DataUnitsEnum.lPerSecond, Quarter);
				lf.AddLoggedDataBlock(Day, new double[] { 1, LoggingFunction.NO_VALUE, 2 }, DataUnitsEnum.lPerSecond);
				m_DataBase.AddLoggingFunction(lf);
				Click(1);

				// The simulated logger answers the request with its flow report of the gap's day.
				LoggerTests.WaitFor(() => gateway.Inbox.Count == 1);
				Assert.Equal("#RDRF=1," + Day.ToString("dd/MM/yy"), Encoding.ASCII.GetString(gateway.Outbox.Single().Bytes));
				// The gap list is saved beside the XiLog configuration, which keeps its channels.
				XmlDocument setup = new XmlDocument();
				setup.Load(Path.Combine(m_Folder, "MILL5", "MILL5.setup.xml"));
				Assert.NotNull(setup.SelectSingleNode("//GapInfo/Gaps[@LoggingFunction='Flow 1 General']"));
				Assert.NotNull(setup.SelectSingleNode("//Channels/Channel[@id='D1']"));
			}
			finally
			{
				xiLog.Term();
				gateway.Stop();
				if (saved != null)
					File.WriteAllBytes(settings, saved);
				else
					File.Delete(settings);
			}
		}

		[Fact]
		public void AMainSiteAndItsVirtualSiteEachListTheirOwnGapOnceAndBothAreAsked()
		{
			m_DataBase.SetConfigData(new DataBaseTests.TestConfig { SiteName = "Tower", PhoneNumber = "0456", HasVirtualSite = true, VirtualSiteName = "Tower B" }, true);
			foreach (string site in new[] { "Tower", "Tower B" })
			{
				LoggingFunction lf = new LoggingFunction(site == "Tower" ? "Flow D1a" : "Flow D1b", site, LoggingFunctionEnum.Flow, ReadingsTypeEnum.General, DataUnitsEnum.lPerSecond, Quarter);
				lf.AddLoggedDataBlock(Day, new double[] { 1, LoggingFunction.NO_VALUE, 2 }, DataUnitsEnum.lPerSecond);
				m_DataBase.AddLoggingFunction(lf);
			}
			int before = Messages().Count;
			Click(0);

			// Reservoir's 3, and one each.
			List<string> listed = Messages().Skip(before).Where(m => m.Contains("Gaps in Tower")).ToList();
			Assert.Equal(2, listed.Count);
			Assert.Contains("Gaps in Tower, Flow D1a General", listed[0]);
			Assert.Contains("Gaps in Tower B, Flow D1b General", listed[1]);
			Assert.Contains(Messages().Skip(before), m => m.Contains("Check gaps: 5 gaps found"));
			Click(1);
			Assert.Equal(new[] { "Tower Flow D1a General", "Tower B Flow D1b General" }, m_Logger.Requests.Where(r => r.sitePWObject.Name != "Reservoir")
				.Select(r => r.sitePWObject.Name + " " + r.gapList.Single().LoggingFunctionName).ToArray());
		}

		[Fact]
		public void TheThreadPoolCallbackRunsTwiceOnOneThread()
		{
			GapFillCore core = new GapFillCore(m_DataBase);
			AutoGapSettings settings = new AutoGapSettings();
			settings.PwSettingsObject = Site;
			for (int i = 0; i < 2; i++)
			{
				ManualResetEvent done = new ManualResetEvent(false);
				core.FillGapsRequest(new GapFillCallback(settings, done));
				Assert.True(done.WaitOne(0));
			}
		}
	}
}
