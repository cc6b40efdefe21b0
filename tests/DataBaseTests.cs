using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using Xunit;

namespace DalleRex.Tests
{
	public class DataBaseTests : IDisposable
	{
		private string m_Folder = Path.Combine(Path.GetTempPath(), "DataBaseTests" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		private DataBase Open()
		{
			DataBase db = new DataBase(m_Folder);
			db.Init();
			return db;
		}

		private static LoggingFunction Flow(string site, DateTime start, params double[] values)
		{
			LoggingFunction lf = new LoggingFunction("Flow 1a", site, LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, TimeSpan.FromMinutes(15));
			lf.AddLoggedDataBlock(start, values, DataUnitsEnum.lPerSecond);
			return lf;
		}

		private static List<double> Readings(LoggingFunction lf)
		{
			List<double> values = new List<double>();
			double value;
			DateTime time;
			for (bool more = lf.GetFirstReading(out value, out time); more; more = lf.GetNextReading(out value, out time))
				values.Add(value);
			return values;
		}

		/// <summary>A test logger family: its section keeps one value, its channels the base settings.</summary>
		public class TestConfig : LoggerConfig
		{
			public string Modem = "";

			public TestConfig()
			{
				LoggerFamily = "Test";
			}

			protected override void SaveXMLLoggerConfigSection(XmlElement section)
			{
				section.SetAttribute("Modem", Modem);
			}

			protected override void LoadXMLLoggerConfigSection(XmlElement section)
			{
				Modem = GetXMLAttributeString(section, "Modem", "");
			}
		}

		[Fact]
		public void SavedDatabaseIsReadBackFromItsLocation()
		{
			DataBase db = Open();
			Assert.Empty(db.RootPWObject.Children);
			PWObject group = db.AddPWObject("North", ObjectType.Group, null);
			db.MovePWObject(db.AddPWObject("Reservoir", ObjectType.Site, null), group, false);
			Assert.True(db.Exec(new PlugCmd(null, "DataBase", "SaveLoggedData", Flow("Reservoir", new DateTime(2024, 1, 1), 1.5, LoggingFunction.NO_VALUE, 2.25))));
			db.AddEventData(new EventData(new ArrayList { new ThresholdEventEntry(new DateTime(2024, 1, 2), ThresholdEventState.High, "D1a", 9, 8, true) }) { SiteName = "Reservoir" });
			db.Exec(new PlugCmd(null, "DataBase", "savedatabase", null));

			DataBase reopened = Open();
			PWObject site = reopened.FindObject("Reservoir", ObjectType.Site, null, false);
			Assert.Equal("North", site.Parent.Name);
			LoggingFunction lf = reopened.GetLoggedData(reopened.FindObject("Flow 1a Average", ObjectType.LoggingFunction, site, false));
			Assert.Equal(new double[] { 1.5, LoggingFunction.NO_VALUE, 2.25 }, Readings(lf));
			Assert.Equal(DataUnitsEnum.lPerSecond, (DataUnitsEnum)lf.DataUnits);
			ThresholdEventEntry entry = (ThresholdEventEntry)reopened.GetEventData(site, EventDataBlockTypes.Threshold).GetEventDataBlock(EventDataBlockTypes.Threshold, "D1a").EventDataEntries[0];
			Assert.Equal(new DateTime(2024, 1, 2), entry.EventTime);
			Assert.True(entry.Alarmed);
			Assert.NotNull(reopened.FindObject("Threshold D1a", ObjectType.EventConfiguration, site, false));
		}

		[Fact]
		public void TreeChangesRaiseTheBrowserEventsAndAreKept()
		{
			DataBase db = Open();
			List<string> raised = new List<string>();
			db.OnAddPWObjectEventHandler += delegate(object s, PWObjectEventArgs e) { raised.Add("add " + e.PWObject.Name); };
			db.OnRenamePWObjectEventHandler += delegate(object s, RenamePWObjectEventArgs e) { raised.Add("rename " + e.OldName + " " + e.PWObject.Name); };
			db.OnMove += delegate(object s, PWObject obj, PWObject parent) { raised.Add("move " + obj.Name + " " + parent.Name); };
			db.OnRemovePWObjectEventHandler += delegate(object s, PWObjectEventArgs e) { raised.Add("remove " + e.PWObject.Name); };
			PWObject group = db.AddPWObject("A", ObjectType.Group, null);
			PWObject site = db.AddPWObject("S1", ObjectType.Site, null);
			db.AddPWObject("S2", ObjectType.Site, null);
			Assert.True(db.RenamePWObject(site, "S3"));
			Assert.False(db.RenamePWObject(site, "S2"));
			db.MovePWObject(site, group, false);
			db.RemovePWObject(db.FindObject("S2", ObjectType.Site, null, false));
			Assert.Equal(new[] { "add A", "add S1", "add S2", "rename S1 S3", "move S3 A", "remove S2" }, raised);

			DataBase reopened = Open();
			Assert.Equal("A", reopened.FindObject("S3", ObjectType.Site, null, false).Parent.Name);
			Assert.Null(reopened.FindObject("S2", ObjectType.Site, null, false));
		}

		[Fact]
		public void SavedReadingsJoinTheSitesFunctionAndConfigurationsShareTheSetupFile()
		{
			DataBase db = Open();
			List<string> raised = new List<string>();
			db.OnAddLoggingFunction += delegate(object s, PWObject obj, LoggingFunction lf) { raised.Add("new " + obj.Name); };
			db.OnPreUpdateLoggingFunction += delegate(object s, PWObject obj) { raised.Add("update " + obj.Name); };
			db.AddLoggingFunction(Flow("S", new DateTime(2024, 1, 1), 1, 2));
			db.AddLoggingFunction(Flow("S", new DateTime(2024, 1, 1, 0, 15, 0), 5, 6));
			PWObject node = db.FindObject("Flow 1a Average", ObjectType.LoggingFunction, null, false);
			Assert.Equal(new double[] { 1, 5, 6 }, Readings(db.GetLoggedData(node)));
			Assert.Equal(new[] { "new Flow 1a Average", "update Flow 1a Average" }, raised);

			TestConfig config = new TestConfig { SiteName = "S", PhoneNumber = "07700 900123", Modem = "GSM" };
			config.Channels.Add(new ChannelConfig(config) { ID = "D1a", LoggingFunction = LoggingFunctionEnum.Flow });
			Assert.True(db.SetConfigData(config));
			GapsConfig gaps = new GapsConfig { SiteName = "S", Note = "checked" };
			db.SetConfigData(gaps);
			TestConfig read = (TestConfig)db.GetConfigData(node, typeof(TestConfig));
			Assert.Equal("GSM", read.Modem);
			Assert.Equal("D1a", ((ChannelConfig)read.Channels[0]).ID);
			Assert.Equal("checked", ((GapsConfig)db.GetConfigData(node, typeof(GapsConfig))).Note);
			Assert.Equal("S", ((PWObject)db.Manager.LookUpPhoneNumberSites("+44 7700 900123")[0]).Name);
		}

		/// <summary>A configuration of no logger family: only its own section is written.</summary>
		public class GapsConfig : LoggerConfig
		{
			public string Note = "";

			public override string GetCustomSectionName()
			{
				return "Gaps";
			}

			protected override void SaveXMLLoggerConfigSection(XmlElement section)
			{
				section.SetAttribute("Note", Note);
			}

			protected override void LoadXMLLoggerConfigSection(XmlElement section)
			{
				Note = section.GetAttribute("Note");
			}
		}

		[Fact]
		public void NoValueSurvivesFloatsAndIsLeftOutOfRangesAndConversions()
		{
			Assert.True(LoggingFunction.IsNoValueReading((float)LoggingFunction.NO_VALUE));
			LoggingFunction lf = Flow("S", DateTime.Today, 4, LoggingFunction.NO_VALUE, 2);
			Assert.Equal(2, lf.RangeMin);
			Assert.Equal(3, lf.RangeAverage);
			Assert.Equal(LoggingFunction.NO_VALUE, DataUnitsType.ConvertUnits(LoggingFunction.NO_VALUE, DataUnitsEnum.lPerSecond, DataUnitsEnum.m3PerHour));
		}

		[Fact]
		public void UnitsConvertWithinTheirKindOnly()
		{
			Assert.Equal(3.6, DataUnitsType.ConvertUnits(1, DataUnitsEnum.LitresPerSecond, DataUnitsEnum.CubicMetresPerHour), 9);
			Assert.Equal(212, DataUnitsType.ConvertUnits(100, DataUnitsEnum.Deg_C, DataUnitsEnum.DegreesFahrenheit), 9);
			Assert.Equal(7, DataUnitsType.ConvertUnits(7, DataUnitsEnum.mm, DataUnitsEnum.lPerSecond));
		}

		[Fact]
		public void ReadingsAreReadInTimeOrderAcrossBlocks()
		{
			DateTime day = new DateTime(2024, 3, 1);
			LoggingFunction lf = Flow("S", day.AddHours(1), 3, 4);
			lf.AddLoggedDataBlock(day, new double[] { 1, 2 }, DataUnitsEnum.m3PerHour);
			double value;
			DateTime time;
			Assert.True(lf.GetFirstReading(out value, out time, day.AddMinutes(10)));
			Assert.Equal(day.AddMinutes(15), time);
			Assert.Equal(2 / 3.6, value, 9);
			Assert.True(lf.GetNextReading(out value, out time, day.AddHours(1)));
			Assert.Equal(3, value);
			Assert.False(lf.GetNextReading(out value, out time, day.AddHours(1)));
			DateTime between = day.AddMinutes(70);
			Assert.Equal(3 + 10.0 / 15, lf.GetReading(ref between, true), 9);
		}
	}
}
