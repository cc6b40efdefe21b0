using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.DTDFormat;
using DalleRex.DalriVik;
using DalleRex.GeremiFormat;
using DalleRex.LASExport;
using DalleRex.PlugIn;
using DalleRex.SerckFormat;
using QuateNex;
using TelbeNo;
using Valmebex.Export;
using Valmebex.Export.SchneiderCitectFormat;
using Valmebex.SLI;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>
	/// Each file format driven by the export plug-in through the host, on a site with readings in
	/// a database on a temp folder; the written file is checked line by line.
	/// </summary>
	[Collection("Shell")]
	public class ExportTests : IDisposable
	{
		private static readonly DateTime T0 = new DateTime(2024, 1, 1);
		private string m_Folder = Path.Combine(Path.GetTempPath(), "ExportTests" + Guid.NewGuid().ToString("N"));
		private string m_Out;
		private string m_SettingsFile = Path.Combine(Valmebex.Utilities.ConfigFile.RoamingUserApplicationData, "ExportSettings.xml");
		private string m_Settings;
		private DataBase m_DataBase;
		private ExportPlugIn m_Export;

		/// <summary>The user's export settings are put back after each test.</summary>
		public ExportTests()
		{
			m_Out = Path.Combine(m_Folder, "out");
			m_Settings = File.Exists(m_SettingsFile) ? File.ReadAllText(m_SettingsFile) : null;
		}

		public void Dispose()
		{
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
			if (m_Settings != null)
				File.WriteAllText(m_SettingsFile, m_Settings);
			else
				File.Delete(m_SettingsFile);
		}

		/// <summary>Starts the host with a database, the export plug-in and the formats, each writing to the out folder.</summary>
		private void Start(params IPlugInFileFormat[] formats)
		{
			IHostBI host = Singleton.Instance.Host;
			Singleton.Instance.Plugs.Clear();
			Singleton.Instance.ImportExportPlugIns.Clear();
			host.Register((IPlugBI)host);
			m_DataBase = new DataBase(Path.Combine(m_Folder, "db")) { Host = host };
			m_Export = new ExportPlugIn { Host = host };
			host.Register(m_DataBase);
			host.Register(m_Export);
			foreach (IPlugInFileFormat format in formats)
				Singleton.Instance.ImportExportPlugIns.Add(new PlugItem { Instance = format });
			Singleton.Instance.Plugs.InitAll();
			foreach (IPlugInFileFormat format in formats)
				m_Export.SaveSettings(format, m_Out, false);
		}

		private LoggingFunction Add(string name, LoggingFunctionEnum type, ReadingsTypeEnum readings, DataUnitsEnum units, int minutes, DateTime start, params double[] values)
		{
			LoggingFunction lf = new LoggingFunction(name, "07012", type, readings, units, TimeSpan.FromMinutes(minutes));
			lf.AddLoggedDataBlock(start, values, units);
			m_DataBase.AddLoggingFunction(lf);
			return lf;
		}

		private PWObject Site { get { return m_DataBase.FindObject("07012", ObjectType.Site, null, false); } }

		private int Export(IPlugInFileFormat format, PWObject obj, DateTime start, DateTime end)
		{
			return m_Export.Export(format, obj, start, end, m_Out, false);
		}

		/// <summary>The lines of the one file whose path under the out folder matches (a '\' in a path read as '/').</summary>
		private string[] Output(string pattern)
		{
			string[] files = Directory.GetFiles(m_Out, "*", SearchOption.AllDirectories)
				.Where(f => Regex.IsMatch(f.Substring(m_Out.Length).Replace('\\', '/').TrimStart('/'), "^" + pattern + "$")).ToArray();
			Assert.Single(files);
			return File.ReadAllLines(files[0]);
		}

		[Fact]
		public void GalnozoWritesTheLastDaysOfFlowInTheSavedFlowUnit()
		{
			FormatPlugin first = new FormatPlugin();
			Start(first);
			XmlElement settings = new XmlDocument().CreateElement("Settings");
			settings.SetAttribute("FlowUnit", "l/min");
			first.GetSettings(settings);
			m_Export.SaveSettings(first, m_Out, false);

			FormatPlugin galnozo = new FormatPlugin();
			Start(galnozo);
			LoggingFunction lf = Add("Flow 1", LoggingFunctionEnum.FLOW, ReadingsTypeEnum.RAW, DataUnitsEnum.lPerSecond, 15, T0, 1.5, LoggingFunction.NO_VALUE, 2.25);
			Assert.Equal(1, Export(galnozo, Site, T0, T0.AddDays(1)));
			string hash = lf.FullDescription.GetHashCode().ToString();
			Assert.Equal(new[] { "Site,07012", "TimeStamp,01.01.2024 00:30:00", "ExtraInformation," + hash, "ID,1", "Name,Flow 1 15 minutes RawData",
				"Type,flow", "Unit,l/min", "01.01.2024 00:00:00,90", "01.01.2024 00:30:00,135" }, Output("07012_" + hash + "_20240101003000.CSV"));
		}

		[Fact]
		public void DtdWritesTheSelectedSpanOfAFunctionWithNoValueAsItIs()
		{
			IPlugInFileFormat dtd = new DTDFileExport();
			Start(dtd);
			Add("Pressure 1", LoggingFunctionEnum.Pressure, ReadingsTypeEnum.Average, DataUnitsEnum.metres, 15, T0, 1.5, LoggingFunction.NO_VALUE, 2.25, 3);
			PWObject lf = Site.Children[0];
			Assert.Equal(1, Export(dtd, lf, T0.AddMinutes(15), T0.AddMinutes(30)));
			Assert.Equal(new[] { "SITE ID: 1 - 07012", "DATE,TIME,METRES", "01/01/2024,00:15:00,-9999.99", "01/01/2024,00:30:00,2.25" }, Output("07012AveragePressure1.txt"));
		}

		[Fact]
		public void GeremiWritesFlowInLitresPerMinuteAndAppendsOnlyNewLines()
		{
			IPlugInFileFormat geremi = new GeremiExport();
			Start(geremi);
			Add("Flow 1", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Instantaneous, DataUnitsEnum.lPerSecond, 15, T0, 1.5, LoggingFunction.NO_VALUE, 2.25);
			Assert.Equal(1, Export(geremi, Site, T0, T0.AddDays(1)));
			Add("Flow 1", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Instantaneous, DataUnitsEnum.lPerSecond, 15, T0.AddMinutes(45), 3);
			Export(geremi, Site, T0, T0.AddDays(1));
			Assert.Equal(new[] { "Date - Heure\tM_DEBIT2", "01/01/2024 00:00:00\t90", "01/01/2024 00:30:00\t135", "01/01/2024 00:45:00\t180" }, Output("P07012_01_DEB.TXT"));
		}

		[Fact]
		public void LasIsOfferedOnceItsSiteListIsSetAndWritesOnlyListedSites()
		{
			IPlugInFileFormat las = new LASExport.LASExport();
			Start(las);
			LASFile.DataBaseFilePath = "";
			Assert.Empty(m_Export.GetFormats());
			string lasFolder = Path.Combine(m_Folder, "las");
			Directory.CreateDirectory(lasFolder);
			File.WriteAllText(Path.Combine(lasFolder, "meters.db"), "<Meters><Site Name=\"07012\"/></Meters>");
			LASFile.DataBaseFilePath = lasFolder + Path.DirectorySeparatorChar;
			Assert.Same(las, m_Export.GetFormats().Single());

			Add("Flow 1", LoggingFunctionEnum.FlowType, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, 15, T0, 1.5, LoggingFunction.NO_VALUE, 2.25);
			m_DataBase.AddLoggingFunction(new LoggingFunction("Flow 1", "07013", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, TimeSpan.FromMinutes(15)));
			Assert.Equal(1, Export(las, m_DataBase.RootPWObject, T0, T0.AddMinutes(30)));
			Assert.Equal(new[] { "Flow 1,01/01/2024 00:00:00,00:00:00,1.5", "Flow 1,01/01/2024 00:00:00,00:15:00,-9999.99", "Flow 1,01/01/2024 00:00:00,00:30:00,2.25" }, Output("GP2FLOW.TXT"));
			Assert.Equal(new[] { "Flow 1,01/01/2024 00:00:00" }, Output("GP2FLINS.TXT"));
			Assert.Empty(Output("GP2PRESS.TXT"));
		}

		[Fact]
		public void CitectWritesTrendReadingsWithoutNoValues()
		{
			IPlugInFileFormat citect = new SchneiderCitectFormatPlugin();
			Start(citect);
			Add("Flow 1", LoggingFunctionEnum.Flow, ReadingsTypeEnum.HourlyTrend, DataUnitsEnum.lPerSecond, 60, T0, 1.5, LoggingFunction.NO_VALUE, 2.25);
			Add("Flow 2", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, 60, T0, 7);
			Assert.Equal(1, Export(citect, Site, T0, T0.AddDays(1)));
			Assert.Equal(new[] { "[Data]", "\"Tagname(07012)\",TimeStamp, Value", "\"07012-flow\",01/01/2024 00:00, 1.5", "\"07012-flow\",01/01/2024 02:00, 2.25" },
				Output(@"07012 \d{8} \d{6}\.csv"));
		}

		[Fact]
		public void SyvaViaWritesReadingsAndAlarmsOfASiteWithASiteIDFromTheSelectedStart()
		{
			IPlugInFileFormat syvaVia = new SyvaViaExport();
			Start(syvaVia);
			m_DataBase.SetConfigData(new SLILoggerConfig { SiteName = "07012", LoggerFamily = "Test", SiteID = "1234" });
			m_DataBase.AddEventData(new EventData(new ArrayList { new ThresholdEventEntry(T0.AddMinutes(20), ThresholdEventState.HighTo, "D1a", 9, 8, true) }) { SiteName = "07012" });
			Add("Flow 1a", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, 15, T0, 1.5, LoggingFunction.NO_VALUE, 2.25);
			Assert.Equal(1, Export(syvaVia, Site, T0, T0.AddMinutes(30)));
			Assert.Equal(new[] { "\"TEXT\",\"Title:Flow 1a Average\"", "\"TEXT\",\"Signal Status:Initial\"", "\"TEXT\",\"Site Name:07012\"", "\"TEXT\",\"Device Type:PR\"",
				"\"TEXT\",\"Device Number:1234\"", "\"TEXT\",\"Power Window:NONE\"", "\"TEXT\",\"Point Number:0001\"", "\"TEXT\",\"Point Description:Flow 1a Average\"",
				"\"TEXT\",\"Point Type:A\"", "\"TIME\",\"Start Time:01/01/24,00:00:00\",\"TEXT\",\"Interval Type:Mins\",\"INT\",\"Interval:15\"", "1.5", "No Value", "2.25" },
				Output(@"SLI/PR1234-A0001-\d{8}-\d{6}\.sli"));
			Assert.Equal(new[] { "\"TEXT\",\"Alarm Status:Alarm\"", "\"TEXT\",\"Device Type:PR\"", "\"TEXT\",\"Device Number:1234\"", "\"TEXT\",\"Point Type:A\"",
				"\"TEXT\",\"Point Number:0001\"", "\"TEXT\",\"Description:D1a High To\"", "\"TEXT\",\"Alarm Time:01/01/24,00:20:00\"", "\"TEXT\",\"Priority:P3\"" },
				Output(@"SLA/PR1234-A0001-\d{8}-\d{6}\.sla"));

			// A disable file says so in its status and holds no readings.
			foreach (string file in Directory.GetFiles(m_Out, "*.sli", SearchOption.AllDirectories))
				File.Delete(file);
			syvaVia.FileActionProperty = FileAction.Disable;
			Export(syvaVia, Site, T0, T0.AddMinutes(30));
			string[] disable = Output(@"SLI/PR1234-A0001-\d{8}-\d{6}\.sli");
			Assert.Equal(new[] { "\"TEXT\",\"Signal Status:Disable\"", "\"TEXT\",\"Point Type:A\"" }, new[] { disable[1], disable.Last() });
		}

		[Fact]
		public void SyvaViaSkipsASiteWithoutASiteID()
		{
			IPlugInFileFormat syvaVia = new SyvaViaExport();
			Start(syvaVia);
			Add("Flow 1a", LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, 15, T0, 1.5);
			Assert.Equal(0, Export(syvaVia, Site, T0, T0.AddMinutes(30)));
			Assert.Empty(Directory.GetFiles(m_Out, "*", SearchOption.AllDirectories));
		}

		[Fact]
		public void SerckWritesEachInputChannelFromTheSelectedStartMarkingThresholdEvents()
		{
			IPlugInFileFormat serck = new SerckFileExport();
			Start(serck);
			m_DataBase.AddEventData(new EventData(new ArrayList { new ThresholdEventEntry(T0.AddMinutes(20), ThresholdEventState.Low, "A1", 0.5, 1, true) }) { SiteName = "07012" });
			Add("Analogue 1", LoggingFunctionEnum.AnalogueInput, ReadingsTypeEnum.Reading, DataUnitsEnum.Milliamps, 15, T0.AddMinutes(30), 4.5);
			Add("Digital 1", LoggingFunctionEnum.DigitalInput, ReadingsTypeEnum.Reading, DataUnitsEnum.Pulses, 15, T0, 1, LoggingFunction.NO_VALUE, 3);
			Assert.Equal(2, Export(serck, Site, T0, T0.AddDays(1)));
			Assert.Equal(new[] { "@07,012,33,01", "01-01-24 00:30:00,4.50,32" }, Output("07012_01.csv"));
			Assert.Equal(new[] { "@07,012,33,03", "01-01-24 00:00:00,1.00,32", "01-01-24 00:30:00,3.00,01" }, Output("07012_03.csv"));
		}

		[Fact]
		public void AutomaticExportWritesTheManualDateLayoutOnAThreadOfAnotherCulture()
		{
			IPlugInFileFormat dtd = new DTDFileExport();
			Start(dtd);
			m_Export.SaveSettings(dtd, m_Out, true);
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
			try
			{
				Add("Pressure 1", LoggingFunctionEnum.Pressure, ReadingsTypeEnum.Average, DataUnitsEnum.metres, 15, T0.AddDays(12), 2.5);
				Assert.Equal("13/01/2024,00:00:00,2.5", Output("07012AveragePressure1.txt")[2]);
				Assert.Equal("en-US", Thread.CurrentThread.CurrentCulture.Name);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
				m_Export.SaveSettings(dtd, m_Out, false);
			}
		}
	}
}
