using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl;
using DalleRex.PrimeLogUI.Config;
using DalleRex.Reporting;
using QuateNex;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>A logger family for the site configuration report: answers "getloggerconfig" for family "Test".</summary>
	public class ReportLoggerPlug : FakePlug
	{
		public override string PlugID { get { return "TestLogger"; } }

		public override bool Exec(PlugCmd cmd)
		{
			if (cmd.Cmd == "getloggerconfig" && (string)cmd.ArgIn == "Test")
				cmd.ArgOut = new ReportConfig();
			return cmd.ArgOut != null;
		}
	}

	public class ReportConfig : LoggerConfig
	{
		public ReportConfig()
		{
			LoggerFamily = "Test";
		}

		public override bool GetCustomLoggerInfo(string message, ref ArrayList data)
		{
			data.AddRange(new[] { "Firmware", "2.1" });
			return message == "getreportsitedetails";
		}
	}

	/// <summary>The report window and each report, made by the report plug-ins from a database on a temp folder, joined by the shell's host.</summary>
	[Collection("Shell")]
	public class ReportTests : IDisposable
	{
		private static readonly DateTime Day = new DateTime(2024, 3, 1);
		private string m_Folder = Path.Combine(Path.GetTempPath(), "ReportTests" + Guid.NewGuid().ToString("N"));
		private DataBase m_Db;
		private IPlugBI[] m_Reports = { new ReportInterface(), new DailyStatisticsReport(), new EventsReport(), new LoggedDataReport(),
			new RainGaugeReport(), new SiteConfigReport(), new PumpReport(), new OverflowReport() };

		public ReportTests()
		{
			DataBase db = new DataBase(m_Folder);
			db.Init();
			db.MovePWObject(db.AddPWObject("Reservoir", ObjectType.Site, null), db.AddPWObject("North", ObjectType.Group, null), true);
			AddReadings(db, "Reservoir", "Flow 1", ReadingsTypeEnum.Minimum, TimeSpan.FromDays(1), Day.AddHours(4), 2, 2.5, 3);
			AddReadings(db, "Reservoir", "Flow 1", ReadingsTypeEnum.Maximum, TimeSpan.FromDays(1), Day.AddHours(18), 9, 9.5, 10);
			AddReadings(db, "Reservoir", "Flow 1", ReadingsTypeEnum.MeterReading, TimeSpan.FromDays(1), Day, 1000, 1012.5, 1030);
			AddReadings(db, "Reservoir", "Flow 2", ReadingsTypeEnum.Average, TimeSpan.FromMinutes(15), Day, 5, 6, 7, 8, 9);
			AddReadings(db, "Tank", "Level 1", ReadingsTypeEnum.Average, TimeSpan.FromMinutes(15), Day.AddHours(2), 1, 2, 3, 4, 5);
			AddEvents(db, EventDataBlockTypes.User, "", new ThresholdEventEntry(Day.AddHours(6), ThresholdEventState.High, "A1", 12.5, 12, true),
				new SystemEventEntry(Day.AddDays(1), SystemEventState.RemoteOutputOn) { OutputIndex = 1 });
			AddEvents(db, EventDataBlockTypes.Rain, "D1a", Switch(Day.AddHours(2), 30, "D1a"), Switch(Day.AddHours(7), 45, "D1a"))
				.AddParameter("HeightPerTip", "0.2");
			AddEvents(db, EventDataBlockTypes.Pump, "D1b", Switch(Day.AddHours(2), 30, "D1b"), Switch(Day.AddHours(7), 45, "D1b"));
			AddEvents(db, EventDataBlockTypes.OFR, "D2a", Switch(Day.AddHours(3), 20, "D2a"));
			ReportConfig config = new ReportConfig { SiteName = "Reservoir", SerialNumber = "SN-1" };
			ChannelConfig channel = new ChannelConfig(config) { ID = "A1", Description = "Flow" };
			LoggingFunctionConfig function = new LoggingFunctionConfig(channel) { DataInterval = TimeSpan.FromMinutes(15) };
			function.Events.Add(new EventConfig(function) { EventType = EventType.Threshold, HighThreshold = 12 });
			channel.LoggingFunctions.Add(function);
			config.Channels.Add(channel);
			db.SetConfigData(config);
			db.Save();

			m_Db = new DataBase(m_Folder);
			Singleton.Instance.Plugs.Clear();
			Singleton.Instance.ReportPlugIns.Clear();
			Singleton.Instance.Host.Register((IPlugBI)Singleton.Instance.Host);
			foreach (IPlugBI plug in new IPlugBI[] { m_Db, new ReportLoggerPlug() }.Concat(m_Reports))
			{
				plug.Host = Singleton.Instance.Host;
				Singleton.Instance.Host.Register(plug);
				if (plug is IPlugInReport)
					Singleton.Instance.ReportPlugIns.Add(new PlugItem { Instance = plug });
			}
			Singleton.Instance.Plugs.InitAll();
			Singleton.Instance.FormTop.SetupPlugInResources();
			Singleton.Instance.FormTop.Show();
		}

		public void Dispose()
		{
			foreach (Form form in Singleton.Instance.FormTop.MdiChildren)
				form.Close();
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		private static void AddReadings(DataBase db, string site, string name, ReadingsTypeEnum type, TimeSpan interval, DateTime start, params double[] values)
		{
			LoggingFunction lf = new LoggingFunction(name, site, LoggingFunctionEnum.Flow, type, type == ReadingsTypeEnum.MeterReading ? DataUnitsEnum.m3 : DataUnitsEnum.lPerSecond, interval);
			lf.AddLoggedDataBlock(start, values, lf.DataUnits);
			db.AddLoggingFunction(lf);
		}

		private static EventDataBlock AddEvents(DataBase db, EventDataBlockTypes type, string channel, params object[] entries)
		{
			ArrayList list = new ArrayList();
			foreach (object entry in entries)
				list.AddRange(entry as EventEntry[] ?? new[] { (EventEntry)entry });
			EventData data = new EventData(list, type, channel) { SiteName = "Reservoir" };
			db.AddEventData(data);
			return db.GetEventData(db.FindObject("Reservoir", ObjectType.Site, null, true), type).GetEventDataBlock(type, channel);
		}

		/// <summary>An input switched on (a tip, a pump start, an overflow) and off again minutes later.</summary>
		private static EventEntry[] Switch(DateTime on, int minutes, string channel)
		{
			return new EventEntry[] { new ChangeOfStateEventEntry(on, ChangeOfStateEventState.InitialState, channel, true),
				new ChangeOfStateEventEntry(on.AddMinutes(minutes), ChangeOfStateEventState.None, channel, false) };
		}

		private PWObject Node(string name)
		{
			return m_Db.FindObject(name, ObjectType.Site | ObjectType.LoggingFunction, null, true);
		}

		/// <summary>Puts the objects in a report window's grid (which selects all their data), generates the plug-in's report from them and gives its form.</summary>
		private Form Report(IPlugBI plug, params PWObject[] ranges)
		{
			ReportForm window = new ReportForm(m_Reports[0]);
			foreach (PWObject range in ranges)
				window.AddItem(range);
			Assert.True(window.DoOperation((IPlugInReport)plug, new ArrayList(ranges)));
			window.Dispose();
			Application.DoEvents();
			return (Form)Singleton.Instance.Host.GetPlugInForm(plug, 0);
		}

		private Form Report(IPlugBI plug, string range)
		{
			return Report(plug, Node(range));
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		private static string[] Row(ListView list, int index)
		{
			return list.Items[index].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		[Fact]
		public void ReportWindowListsTheReportsWithDataForTheObjectsSentToIt()
		{
			m_Reports[0].Exec(new PlugCmd(null, "Report", "sentpwobject", Node("Tank")));
			ReportForm window = (ReportForm)Singleton.Instance.Host.GetPlugInForm(m_Reports[0], 0);
			Func<string[]> listed = () => ((IPlugInReport[])Find<ComboBox>(window, "cmbFormat").DataSource).Select(r => r.FormatID).ToArray();
			Assert.Equal(new[] { "DailyStatistics", "LoggedData" }, listed());

			m_Reports[0].Exec(new PlugCmd(null, "Report", "sentpwobject", Node("Reservoir")));
			Assert.Equal(new[] { "DailyStatistics", "Events", "LoggedData", "RainGauge", "SiteConfig", "Pump", "Overflow" }, listed());
			Assert.Equal(Day, Node("Reservoir").SelectedDataStart);
			Assert.Equal(Day.AddDays(2).AddHours(18), Node("Reservoir").SelectedDataEnd);
		}

		[Fact]
		public void DailyStatisticsGiveEachDaysMinimumMaximumMeterReadingAndVolumeSinceTheDayBefore()
		{
			ListView list = Find<ListView>(Report(m_Reports[1], "Reservoir"), "lsvReport");
			Assert.Equal(3, list.Items.Count);
			Assert.Equal(new[] { "Reservoir", Day.AddDays(2).ToShortDateString(), "Flow 1", "", "3.00", Day.AddHours(4).ToShortTimeString(),
				"10.00", Day.AddHours(18).ToShortTimeString(), "1030.00", "17.50" }, Row(list, 0));
			Assert.Equal("12.50", Row(list, 1)[9]);
			Assert.Equal("", Row(list, 2)[9]);
		}

		[Fact]
		public void EventsAreListedAndFilteredByKind()
		{
			Form form = Report(m_Reports[2], "Reservoir");
			ListView list = Find<ListView>(form, "lsvReport");
			Assert.Equal(12, list.Items.Count);
			Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.SubItems[2].Text == "A1 High" && i.SubItems[4].Text == "12.00");
			Assert.Contains(list.Items.Cast<ListViewItem>(), i => i.SubItems[3].Text == "Output 1");
			Find<CheckBox>(form, "chkThresholdEvents").Checked = false;
			Assert.Equal(11, list.Items.Count);
			Find<CheckBox>(form, "chkThresholdEvents").Checked = true;
		}

		[Fact]
		public void LoggedDataTableCoversEverySelectedRangeAtTheShortestInterval()
		{
			Form form = Report(m_Reports[3], Node("Flow 2 Average"), Node("Level 1 Average"));
			DataGridView grid = Find<DataGridView>(form, "dgReport");
			Assert.Equal(13, grid.Rows.Count);
			Assert.Equal("5.000", grid.Rows[0].Cells[1].Value);
			Assert.Equal("5.000", grid.Rows[12].Cells[2].Value);
			Assert.Equal(new[] { "Reservoir", "Average Flow 2 (l/s)", "5.000", "9.000", "7.000" }, Row(Find<ListView>(form, "lsvReportLegend"), 0));
		}

		[Fact]
		public void LoggedDataRowsStartAtTheFirstReadingNotAtTheSitesFirstEvent()
		{
			m_Db.AddEventData(new EventData(new ArrayList { new DataLoggingEventEntry { EventTime = Day.AddHours(1).AddSeconds(-134) } }, EventDataBlockTypes.Sensor, "") { SiteName = "Tank" });
			DataGridView grid = Find<DataGridView>(Report(m_Reports[3], "Tank"), "dgReport");
			Assert.Equal(new object[] { Day.AddHours(2), "1.000" }, new[] { grid.Rows[0].Cells[0].Value, grid.Rows[0].Cells[1].Value });
		}

		[Fact]
		public void PrimeLogOverflowCountsEachTimeTheInputComesOn()
		{
			DalleRex.PrimeLogControl.Logger logger = new DalleRex.PrimeLogControl.Logger();
			logger.SetLoggerType(enLoggerType.PressureFlowloggerPL2OCM);
			logger.LoggChannel[4].DigSensor.ApplicationInt = CmdHostDigitalInfo.enDigApp.OverflowSensor;
			logger.LoggChannel[4].DigSensor.Application = new OverflowSensor(true);
			EventLog log = new EventLog();
			foreach (int state in new[] { 1, 0 })
				log.EventLogEntries.Add(new EventLogEntry { EventType = EventType.ChangeOfState, EventState = state, m_intChannel = 4, m_dtDateTime = Day.AddMinutes(20 - 20 * state) });
			EventData data = (EventData)PrimeLogEventConfig.GetEventData(log, logger)[0];
			double reading;
			DateTime time;
			Assert.True(data.CreateDerivedLoggingFunction(TimeSpan.FromHours(1), EventDataBlockTypes.OFR, "D2b").GetFirstReading(out reading, out time, Day));
			Assert.Equal(4294967296.0 + 1200, reading);
		}

		[Fact]
		public void RainGaugeCountsTipsTimesTheHeightPerTip()
		{
			Form form = Report(m_Reports[4], "Reservoir");
			TextBox total = Find<TextBox>(form, "txtTotalRainfall");
			for (int i = 0; i < 200 && (!total.Text.StartsWith("0.40") || Find<ListView>(form, "lsvReport").Items.Count < 3); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.Equal("0.40 mm", total.Text);
			Assert.Equal(new[] { Day.ToString(), "0.40", "0.40", "2" }, Row(Find<ListView>(form, "lsvReport"), 2));
		}

		[Fact]
		public void SiteConfigurationShowsTheSiteItsLoggerAndChannelsFromTheLoggersConfiguration()
		{
			Form form = Report(m_Reports[5], "Reservoir");
			PropertiesControl pages = Find<PropertiesControl>(form, "propertiesControl1");
			Assert.Equal(new[] { "General", "A1 Flow" }, pages.GetCategories().Cast<string>());
			SiteDetailsControl site = (SiteDetailsControl)pages.Pages[0];
			Assert.Equal(new[] { "Reservoir", "North", "SN-1" }, new[] { site.txtSiteName.Text, site.txtGroup.Text, site.txtSerialNumber.Text });
			Assert.Equal("2.1", ((TextBox)((LoggerInformation)pages.Pages[1]).m_arCustomTextBoxes[0]).Text);
			Assert.Equal(new[] { typeof(ChannelDetailsControl), typeof(LoggingFunctionDetailsControl), typeof(EventDetailsControl) },
				pages.GetCategoryPages("A1 Flow").Cast<Control>().Select(c => c.GetType()));

			// The events of a channel's second logging function, two each, add to its printed height.
			int[] heights = new int[2];
			for (int functions = 1; functions <= 2; functions++)
			{
				ReportConfig config = new ReportConfig { SiteName = "Reservoir" };
				ChannelConfig channel = new ChannelConfig(config) { ID = "A1", Description = "Flow" };
				for (int i = 0; i < functions; i++)
				{
					LoggingFunctionConfig function = new LoggingFunctionConfig(channel) { DataInterval = TimeSpan.FromMinutes(15) };
					function.Events.AddRange(new[] { new EventConfig(function), new EventConfig(function) });
					channel.LoggingFunctions.Add(function);
				}
				config.Channels.Add(channel);
				m_Db.SetConfigData(config);
				form.Close();
				Report(m_Reports[5], "Reservoir");
				form = Singleton.Instance.FormTop.MdiChildren.OfType<SiteConfigForm>().Single();
				using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(1, 1))
					heights[functions - 1] = (int)form.GetType().GetMethod("DrawChannelDetails", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(form, new object[] { System.Drawing.Graphics.FromImage(bitmap), new System.Drawing.Rectangle(0, 0, 800, 1000), 0, "A1 Flow", true });
			}
			Assert.True(heights[1] > heights[0]);
		}

		[Fact]
		public void PumpRunTimeIsTheTimeTheInputWasOnEvenWithoutAFlowRate()
		{
			Form form = Report(m_Reports[6], "Reservoir");
			Assert.Equal("01:15:00", Find<TextBox>(form, "txtTotalRunTime").Text);
			Assert.Equal("01:15:00", Row(Find<ListView>(form, "lsvReport"), 0)[1]);
		}

		[Fact]
		public void PumpSetActiveLowRunsWhileTheInputIsOff()
		{
			Form form = Report(m_Reports[6], "Reservoir");
			Find<ComboBox>(form, "cboActive").SelectedIndex = 1;
			Assert.Equal("04:30:00", Find<TextBox>(form, "txtTotalRunTime").Text);
		}

		[Fact]
		public void PumpColumnsNameTheUnitsTheirValuesAreIn()
		{
			m_Db.GetEventData(Node("Reservoir"), EventDataBlockTypes.Pump).GetEventDataBlock(EventDataBlockTypes.Pump, "D1b").AddParameter("FlowRate", "72");
			Form form = Report(m_Reports[6], "Reservoir");
			ListView list = Find<ListView>(form, "lsvReport");
			// 72 m3/h for 1:15 is 90 m3, which averages 3.75 m3/h (1.04 l/s) over the day.
			Assert.Equal(new[] { "Average flow (l/s)", "Volume (kl)", "1.04", "90.00" }, new[] { list.Columns[3].Text, list.Columns[4].Text, Row(list, 0)[3], Row(list, 0)[4] });
			Find<ComboBox>(form, "cboAverageUnits").SelectedIndex = 0;
			Assert.Equal(new[] { "Average flow (m3/h)", "3.75" }, new[] { list.Columns[3].Text, Row(list, 0)[3] });
			Assert.Equal("90.00 kl", Find<TextBox>(form, "txtTotalVolume").Text);
		}

		[Fact]
		public void OverflowGivesEachIntervalsOverflowTimeAndCount()
		{
			Form form = Report(m_Reports[7], "Reservoir");
			string[] row = Row(Find<ListView>(form, "lsvReport"), 0);
			Assert.Equal(new[] { "00:20:00", "1" }, new[] { row[1], row[3] });
		}

		[Fact]
		public void PrintPreviewLaysOutEveryRowOfTheReport()
		{
			Form form = Report(m_Reports[1], "Reservoir");
			Timer close = new Timer { Interval = 1500 };
			close.Tick += delegate { foreach (Form open in Application.OpenForms.Cast<Form>().ToArray()) if (open is PrintPreviewDialog) open.Close(); };
			close.Start();
			((IPlugInFormPrinting)form).PrintPreview();
			close.Stop();
			PrintHelpers printing = (PrintHelpers)form.GetType().GetField("m_objPrintHelpers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			Assert.Equal(3, printing.StartItemIndex);
			Assert.Equal(1, printing.CurrentPage);
		}
	}
}
