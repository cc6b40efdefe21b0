using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.PrimeCalc;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl;
using DalleRex.PrimeLogUI;
using DalleRex.PrimeLogUI.Config;
using DalleRex.PrimePlant;
using DalleRex.Stubs;
using QuateNex;
using RxTx;
using Valmebex.Measure;
using Valmebex.ModemComms;
using Valmebex.SerialComms;
using Valmebex.Utilities;
using Xunit;
using AppFlowMeter = DalleRex.PrimeLogApplications.FlowMeter;

namespace DalleRex.Tests
{
	using Logger = DalleRex.PrimeLogControl.Logger;

	/// <summary>
	/// The PrimeLog parts in the shell's host with a database on a temporary folder, talking to a
	/// simulated PrimeLog logger (stubs/PrimeLogSimulator.cs) on 127.0.0.1, which the settings file
	/// gives as COM9 and as the stand-in modem's far end.
	/// </summary>
	[Collection("Shell")]
	public class PrimeLogTests : IDisposable
	{
		private const string NUMBER = "01515550101";
		private static readonly ResourceManager Language = new ResourceManager("PrimeLogUI.Language", typeof(CLPrimeLog).Assembly);
		private string m_Folder = Path.Combine(Path.GetTempPath(), "PrimeLogTests" + Guid.NewGuid().ToString("N"));
		private string m_SettingsFile = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private string m_Settings;
		private PrimeLogSimulator m_Simulator;
		private DataBase m_DataBase;
		private CLPrimeLog m_PrimeLog;
		private PWAutoDial m_AutoDial;
		private SerialPortSettings m_Serial = new SerialPortSettings(9, BaudRate.Baud19200, Valmebex.SerialComms.Parity.None, 8, Valmebex.SerialComms.StopBits.One, FlowControl.None);
		private ModemPortSettings m_Modem = new ModemPortSettings();

		public PrimeLogTests()
		{
			m_Settings = File.Exists(m_SettingsFile) ? File.ReadAllText(m_SettingsFile) : null;
			m_Simulator = new PrimeLogSimulator(0, 4242, 24);
			m_Simulator.Start();
			ConfigFile settings = new ConfigFile();
			settings.SetString("SerialComms", "COM9", "127.0.0.1:" + m_Simulator.Port);
			settings.SetString("ModemComms", "StandInAddress", "127.0.0.1:" + m_Simulator.Port);
			settings.SetString("PrimeLog", "CommPort", "9");
			settings.SetString("PrimeLog", "CommSettings", "Serial");
			m_Modem.DeviceName = ModemPort.STAND_IN_LINE;
			ActivityFile.Instance.FileName = Path.Combine(m_Folder, "ModemActivity.log");

			IHostBI host = Singleton.Instance.Host;
			Singleton.Instance.Plugs.Clear();
			host.Register((IPlugBI)host);
			m_DataBase = new DataBase(m_Folder) { Host = host };
			m_PrimeLog = new CLPrimeLog();
			m_AutoDial = new PWAutoDial();
			foreach (IPlugBI plug in new IPlugBI[] { m_DataBase, m_PrimeLog, m_AutoDial })
			{
				plug.Host = host;
				host.Register(plug);
			}
			PWMenuItem[] menus = ((IPlugBI)m_PrimeLog).MenuItems;
			Singleton.Instance.Plugs.InitAll();
		}

		public void Dispose()
		{
			m_Simulator.Stop();
			((IPlugBI)m_AutoDial).Term();
			if (m_Settings != null)
				File.WriteAllText(m_SettingsFile, m_Settings);
			else
				File.Delete(m_SettingsFile);
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		/// <summary>A pressure and flow logger at the site: flow meter on 1a (average and total), pump on 2a, transducer on A1 with a high alarm.</summary>
		private Logger Configure(Logger logger, string site)
		{
			logger.SetLoggerType(enLoggerType.PressureFlowloggerPL2OCM);
			logger.SiteName = site;
			logger.LoggChannel[0].m_objLoggerData[(int)enLogFuncType.Avg].LoggingMode = enLogFuncMode.CONTINUOUS;
			logger.LoggChannel[0].m_objLoggerData[(int)enLogFuncType.FlwT].LoggingMode = enLogFuncMode.CONTINUOUS;
			((DalleRex.PrimeLogControl.FlowMeter)logger.LoggChannel[0].DigSensor.Application).FCAL = 2.5f;
			logger.LoggChannel[3].DigSensor.ApplicationInt = CmdHostDigitalInfo.enDigApp.Pump;
			logger.LoggChannel[3].DigSensor.Application = new Pump(0.01f, DataUnitsEnum.CubicMetresPerSec, true);
			LoggerData pressure = logger.LoggChannel[2].m_objLoggerData[(int)enLogFuncType.Avg];
			pressure.LoggingMode = enLogFuncMode.CONTINUOUS;
			pressure.mEvent[0].EventType = enEventType.THRESHOLD;
			pressure.mEvent[0].HighThreshold = 40;
			logger.LoggChannel[2].AnaSensor.Sensor.PCAL = 250;
			logger.LoggChannel[2].AnaSensor.Sensor.Range = 10;
			return logger;
		}

		private PWObject Node(string site, string name)
		{
			return m_DataBase.FindObject(name, ObjectType.LoggingFunction, m_DataBase.FindObject(site, ObjectType.Site, null, true), false);
		}

		[Fact]
		public void ProgramThenReadbackKeepsTheSiteItsDataAndEventsInTheDatabase()
		{
			Assert.Equal(enComms.Comms_OK, Configure(new Logger(m_Serial), "North").Program());
			Assert.True(ProgramForm.SaveConfig(null, Configure(new Logger(m_Serial), "North"), Language, m_DataBase, false, false));

			Logger read = new Logger(m_Serial);
			Assert.Equal(enComms.Comms_OK, read.ReadConfig(false, false));
			Assert.Equal(4242u, read.SerialNumber);
			Assert.Equal(2.5f, ((DalleRex.PrimeLogControl.FlowMeter)read.LoggChannel[0].DigSensor.Application).FCAL);
			Assert.Equal(40f, read.LoggChannel[2].m_objLoggerData[0].mEvent[0].HighThreshold);
			Assert.Equal(enComms.Comms_OK, read.ReadBack(false, false, true));
			read.Disconnect();
			Assert.True(ReadbackForm.SaveLoggedData(ReadbackForm.SetUpReadingsEnum(), read, m_PrimeLog, Singleton.Instance.Host, false));
			Assert.True(ReadbackForm.SaveEventData(read.EventLog, read, m_PrimeLog, Singleton.Instance.Host, false));

			PWObject site = m_DataBase.FindObject("North", ObjectType.Site, null, true);
			Assert.Equal(PrimeLogConfig.LOGGER_FAMILY, site.LoggerFamily);
			LoggingFunction flow = m_DataBase.GetLoggedData(Node("North", "Digital 1a Average"));
			Assert.Equal(96, flow.NumPoints);
			Assert.Equal(DataUnitsEnum.lPerSecond, flow.DataUnits.DataUnitsEnum);
			Assert.True(DateTime.Now - flow.DataFinish < TimeSpan.FromMinutes(15) && flow.DataFinish <= DateTime.Now);
			Assert.NotNull(m_DataBase.GetLoggedData(Node("North", "Digital 1a Flow Total")));
			Assert.NotEmpty(m_DataBase.GetEventData(site, EventDataBlockTypes.Pump).EventDataBlocks);

			// The site's configuration, as the program form loads it, gives the logger back.
			PrimeLogConfig config = (PrimeLogConfig)m_DataBase.GetConfigData(site, false);
			Logger loaded = new Logger();
			loaded.SetLoggerType(config.LoggerObject.LoggerType);
			Assert.True(config.GetSettings(ref loaded));
			Assert.Equal(enLogFuncMode.CONTINUOUS, loaded.LoggChannel[0].m_objLoggerData[(int)enLogFuncType.FlwT].LoggingMode);
			Assert.Equal(PLUtility.Instance.MeasIntToIndex(900), loaded.LoggChannel[0].m_objLoggerData[0].MeasurementInterval);
			PrimeLogChannelConfig a1 = (PrimeLogChannelConfig)config.Channels[2];
			Assert.Equal(TimeSpan.FromMinutes(15), ((LoggingFunctionConfig)a1.LoggingFunctions[0]).DataInterval);
			ArrayList report = new ArrayList();
			a1.GetCustomChannelInfo("getreportcontrols", ref report);
			a1.GetCustomChannelInfo("getreportcontrols", ref report);
			Assert.Equal(2.5f, a1.objAnalogueSensor.Sensor.PCAL);

			// Saved again as it was loaded, the configuration keeps its one event.
			Assert.True(m_DataBase.SetConfigData(config));
			config = (PrimeLogConfig)m_DataBase.GetConfigData(site, false);
			Assert.Single(((LoggingFunctionConfig)((PrimeLogChannelConfig)config.Channels[2]).LoggingFunctions[0]).Events);
		}

		[Fact]
		public void ASavedConfigurationKeepsItsLookupTableAndPumpFlowThroughLoadAndSave()
		{
			Logger logger = Configure(new Logger(m_Serial), "Weir");
			logger.LoggChannel[2].AnaSensor.ApplicationInt = enAnaApp.LookupTable;
			LookupTable table = new LookupTable { Entries = 2 };
			table.Height[0] = 0.1f; table.Flow[0] = 5;
			table.Height[1] = 0.4f; table.Flow[1] = 30;
			logger.LoggChannel[2].AnaSensor.Application = table;
			Assert.True(ProgramForm.SaveConfig(null, logger, Language, m_DataBase, false, false));
			// The pump's flow as a file of litres per second gives it: 10 l/s.
			string file = Path.Combine(m_Folder, "Weir", "Weir.setup.xml");
			System.Xml.XmlDocument setup = new System.Xml.XmlDocument();
			setup.Load(file);
			System.Xml.XmlElement pump = (System.Xml.XmlElement)setup.SelectSingleNode("//Pump");
			pump.SetAttribute("FlowRate", "10");
			pump.SetAttribute("FlowRateUnits", DataUnitsEnum.LitresPerSec.ToString());
			setup.Save(file);

			PWObject site = m_DataBase.FindObject("Weir", ObjectType.Site, null, true);
			for (int save = 0; save < 2; save++)
			{
				PrimeLogConfig config = (PrimeLogConfig)m_DataBase.GetConfigData(site, false);
				Logger loaded = new Logger();
				loaded.SetLoggerType(config.LoggerObject.LoggerType);
				Assert.True(config.GetSettings(ref loaded));
				LookupTable read = (LookupTable)loaded.LoggChannel[2].AnaSensor.Application;
				Assert.Equal(2, read.Entries);
				Assert.Equal(new[] { 0.1f, 0.4f }, read.Height.Take(2).ToArray());
				Assert.Equal(new[] { 5f, 30f }, read.Flow.Take(2).ToArray());
				Assert.Equal(0.01f, ((Pump)loaded.LoggChannel[3].DigSensor.Application).FlowRate, 5);
				Assert.True(m_DataBase.SetConfigData(config));
			}
		}

		[Fact]
		public void ARainGaugeOnDigital1aGetsItsOwnEventBlockBesideTheLoggingStartedEvent()
		{
			Logger logger = Configure(new Logger(m_Serial), "West");
			logger.LoggChannel[0].DigSensor.ApplicationInt = CmdHostDigitalInfo.enDigApp.RainGauge;
			logger.LoggChannel[0].DigSensor.Application = new RainGauge(0.2f);
			Assert.Equal(enComms.Comms_OK, logger.Program());
			Assert.Equal(enComms.Comms_OK, logger.ReadBack(false, false, true));
			EventData data = (EventData)PrimeLogEventConfig.GetEventData(logger.EventLog, logger)[0];
			Assert.All(data.GetEventDataBlock(EventDataBlockTypes.Rain, "D1a").EventDataEntries.Cast<EventEntry>(), e => Assert.IsType<ChangeOfStateEventEntry>(e));
			Assert.IsType<DataLoggingEventEntry>(data.GetEventDataBlock(EventDataBlockTypes.Sensor, "").EventDataEntries[0]);
		}

		[Fact]
		public void APumpsFlowRateReachesItsEventBlockInCubicMetresPerHour()
		{
			Logger logger = Configure(new Logger(m_Serial), "West");
			logger.LoggChannel[0].DigSensor.ApplicationInt = CmdHostDigitalInfo.enDigApp.Pump;
			logger.LoggChannel[0].DigSensor.Application = new Pump(0.02f, DataUnitsEnum.CubicMetresPerSec, true);
			Assert.Equal(enComms.Comms_OK, logger.Program());
			Assert.Equal(enComms.Comms_OK, logger.ReadBack(false, false, true));
			EventData data = (EventData)PrimeLogEventConfig.GetEventData(logger.EventLog, logger)[0];
			Assert.Equal("72.00", data.GetEventDataBlock(EventDataBlockTypes.Pump, "D1a").ExtraParameters["FlowRate"]);
		}

		[Fact]
		public void AutoDialReadsBackEachSiteOverTheModemAndDropsOneNoLongerInTheDatabase()
		{
			Logger logger = Configure(new Logger(m_Modem), "South");
			logger.ThisPhoneNumber = NUMBER;
			Assert.Equal(enComms.Comms_OK, logger.Program());
			Assert.True(ProgramForm.SaveConfig(null, logger, Language, m_DataBase, false, false));
			m_AutoDial.Objects.Add(new AutoDialObject("South", ObjectType.Site));
			m_AutoDial.Objects.Add(new AutoDialObject("Gone", ObjectType.Site));
			// A site without a phone number ends the round unread, in its failure report.
			Assert.True(ProgramForm.SaveConfig(null, Configure(new Logger(m_Modem), "East"), Language, m_DataBase, false, false));
			m_AutoDial.Objects.Add(new AutoDialObject("East", ObjectType.Site));
			// A logger this program never programmed is not dialled again on the pass after "Gone" is dropped.
			Logger dam = Configure(new Logger(m_Modem), "Dam");
			dam.ThisPhoneNumber = "01515550199";
			Assert.True(ProgramForm.SaveConfig(null, dam, Language, m_DataBase, false, false));
			m_AutoDial.Objects.Add(new AutoDialObject("Dam", ObjectType.Site));
			// The schedule's start is days past: the next one is the first still to come.
			m_AutoDial.StartTime = DateTime.Now.AddDays(-3).AddMinutes(5);
			string[] failed = null;
			Timer close = new Timer { Interval = 200 };
			close.Tick += delegate
			{
				foreach (ListMsgBox box in Application.OpenForms.OfType<ListMsgBox>().ToArray())
				{
					failed = box.Controls.OfType<ListBox>().Single().Items.Cast<string>().ToArray();
					box.Close();
				}
			};
			close.Start();

			typeof(PWAutoDial).GetMethod("RunAutoDial", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_AutoDial, new object[] { null });
			close.Stop();

			Assert.Equal(96, m_DataBase.GetLoggedData(Node("South", "Digital 1a Average")).NumPoints);
			Assert.Equal(new[] { "Dam", "East" }, failed.Skip(failed.Length - 2).ToArray());
			Assert.Equal(new string[] { "Dam", "East", "South" }, Array.ConvertAll(m_AutoDial.Objects.ToArray(), o => o.ToString()));
			Assert.Single(ActivityFile.Instance.ReadLog(), line => line[2] == "Dam" && line[1] == "Error");
			Assert.InRange(m_AutoDial.StartTime - DateTime.Now, TimeSpan.Zero, TimeSpan.FromMinutes(6));
			Assert.Contains(ActivityFile.Instance.ReadLog(), line => line[1] == "TransferComplete" && line[2] == "South" && line[3] == NUMBER);
		}

		[Fact]
		public void AutoCalibrationProgramsTheTransducerZeroAndResetClearsTheLogger()
		{
			Assert.Equal(enComms.Comms_OK, Configure(new Logger(m_Serial), "East").Program());
			float offset;
			Assert.Equal(enComms.Comms_OK, new Logger(m_Serial).AutoCalibrate(0, out offset));
			// The open transducer reads 3 counts above its mid-scale zero: 3 x 10 V / 4096 of 250 mV at 10 bar.
			Assert.Equal(3 * 10000.0 / 4096 / 250 * 10 * 1000, offset, 1);
			Logger read = new Logger(m_Serial);
			Assert.Equal(enComms.Comms_OK, read.ReadConfig(true, false));
			Assert.Equal(offset, read.LoggChannel[2].AnaSensor.Sensor.Offset);

			Assert.Equal(enComms.success, new Logger(m_Serial).FactoryReset());
			Assert.Equal(1, m_Simulator.SerialLogger.FactoryResets);
			Assert.Empty(m_Simulator.SerialLogger.Functions);
		}

		/// <summary>A 15-minute function of the site from T0 on.</summary>
		private void Add(string site, string name, LoggingFunctionEnum type, DataUnitsEnum units, params double[] values)
		{
			LoggingFunction lf = new LoggingFunction(name, site, type, ReadingsTypeEnum.Average, units, TimeSpan.FromMinutes(15));
			lf.AddLoggedDataBlock(new DateTime(2024, 1, 1), values, units);
			m_DataBase.AddLoggingFunction(lf);
		}

		/// <summary>Runs PrimeCalc on the functions ticked (by site), as its window does, with the output type given.</summary>
		private LoggingFunction Calculate(LoggingFunctionEnum type, string outputSite, params string[] sites)
		{
			PrimeCalcModule.PrimeCalcDataSet = new PrimeCalcDataSet();
			PrimeCalcForm.FillSelection(PrimeCalcModule.PrimeCalcDataSet, m_DataBase);
			DataRow first = null;
			foreach (DataRow row in PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.Rows)
			{
				row["Select"] = Array.IndexOf(sites, row["Site"]) >= 0;
				if ((bool)row["Select"] && first == null)
					first = row;
			}
			PrimeCalcModule.PrimeCalcDataSet.PopulateSetupTable();
			PrimeCalcModule.PrimeCalcDataSet.InitializeDataRow(first);
			PrimeCalcModule.PrimeCalcDataSet.OutputRow["Type"] = new LoggingFunctionType(type).ToString();
			PrimeCalcModule.PrimeCalcDataSet.OutputRow["Site"] = outputSite;
			foreach (DataRow row in PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.Rows)
				row["Gain"] = row["Site"].ToString() == "B" ? 2.0 : 1.0;
			PrimeCalcModule.Overwrite = true;
			new PrimeCalcModule(delegate(string site, string data) { return PrimeCalcForm.GetLoggedData(m_DataBase, site, data); },
				delegate(LoggingFunction function) { m_DataBase.AddLoggingFunction(function); }).Calculate();
			PWObject output = Node(outputSite, new LoggingFunctionType(type).ToString() + " " + new ReadingsType(ReadingsTypeEnum.Average));
			return output == null ? null : m_DataBase.GetLoggedData(output);
		}

		[Fact]
		public void PrimeCalcSumsFlowsAndTurnsReservoirDepthsIntoVolumes()
		{
			Add("A", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 1, 2, 3, 4, 5);
			Add("B", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 10, 20, 30, 40, 50);
			LoggingFunction derived = Calculate(LoggingFunctionEnum.DerivedFlow, "A", "A", "B");
			double value;
			DateTime time;
			Assert.True(derived.GetFirstReading(out value, out time));
			Assert.Equal(21, value, 6);

			// A tank with levels at 0, 2 and 4 m of 10, 20 and 30 m2 holds 2*10 + 1*20 m3 at 3 m.
			PrimePlantDataSet plant = new PrimePlantDataSet();
			DataRow reservoir = plant.Plant.Rows.Find(plant.AddPlant(PlantType.Reservoir));
			reservoir["Site"] = "R";
			int tank = plant.AddReservoirTank((int)reservoir["PlantID"]);
			plant.ReservoirTank.Rows.Find(tank)["InService"] = true;
			double[,] levels = { { 0, 10 }, { 2, 20 }, { 4, 30 } };
			for (int i = 0; i < 3; i++)
				plant.ReservoirLevel.Rows.Add(new object[] { i, tank, levels[i, 0], levels[i, 1], 0.0 });
			PrimeCalcModule.PrimePlantDataSet = plant;
			Add("R", "Depth 1", LoggingFunctionEnum.Depth, DataUnitsEnum.metres, 3, 3, 3);
			LoggingFunction volume = Calculate(LoggingFunctionEnum.DerivedReservoirFlow, "R", "R");
			Assert.True(volume.GetFirstReading(out value, out time));
			Assert.Equal(40, value, 6);
		}

		[Fact]
		public void PrimeCalcDerivedFlowReachesTheLastReading()
		{
			Add("A", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 1, 2, 3, 4);
			LoggingFunction derived = Calculate(LoggingFunctionEnum.DerivedFlow, "A", "A");
			DateTime last = new DateTime(2024, 1, 1, 0, 45, 0);
			Assert.Equal(4, derived.NumPoints);
			Assert.Equal(4, derived.GetReading(ref last), 6);

			// With no output site nothing is stored, and the window says why instead of "saved".
			Calculate(LoggingFunctionEnum.DerivedFlow, "", "A");
			DalleRex.CommonLib.ModelessMessageBox[] boxes = Application.OpenForms.OfType<DalleRex.CommonLib.ModelessMessageBox>().ToArray();
			Assert.Equal("PrimeCalc", boxes.Last().Text);
			foreach (Form box in boxes)
				box.Close();
		}

		/// <summary>A left click on the grid's cell (row, column 0 = Select), as the mouse gives it.</summary>
		private static void Click(PrimeCalcDataGrid grid, int row)
		{
			Rectangle cell = grid.GetCellBounds(0, 0);
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2 + row * cell.Height, 0);
			foreach (string handler in new string[] { "OnMouseDown", "OnMouseUp" })
				typeof(PrimeCalcDataGrid).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { click });
		}

		[Fact]
		public void PrimeCalcTicksTheRowClickedAndTheNewRowPlaceIsNoRow()
		{
			Add("A", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 1, 2);
			Add("B", "Depth 1", LoggingFunctionEnum.Depth, DataUnitsEnum.metres, 3, 3);
			using (PrimeCalcForm form = new PrimeCalcForm(m_PrimeLog, m_DataBase))
			{
				form.Show();
				PrimeCalcDataGrid selection = form.Controls.OfType<PrimeCalcDataGrid>().First();
				Click(selection, 1);
				Assert.Equal("B", PrimeCalcModule.PrimeCalcDataSet.OutputRow["Site"]);
				// Input data, filled while it shows no new row, still moves to its Multiplier cell.
				PrimeCalcDataGrid setup = form.Controls.OfType<PrimeCalcDataGrid>().ElementAt(1);
				setup.CurrentCell = new DataGridCell(0, 3);
				Assert.Equal(3, setup.CurrentCell.ColumnNumber);
				// B alone is left in view; below it, where the grid's new (*) row was, nothing is ticked.
				Click(selection, 1);
				Assert.Equal(2, PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.Rows.Count);
				Assert.Equal("B", PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.Rows.Cast<DataRow>().Single()["Site"]);
			}
		}

		[Fact]
		public void FlowMeterControlChangesTheMeterAndItsFcal()
		{
			DalleRex.PrimeLogControl.FlowMeter meter = new DalleRex.PrimeLogControl.FlowMeter(0, 1f);
			AppFlowMeter control = new AppFlowMeter();
			DalleRex.PrimeLogApplications.MeterChangeEventArgs changed = null;
			control.MeterChangeEventHandler += delegate(object sender, DalleRex.PrimeLogApplications.MeterChangeEventArgs e) { changed = e; };
			control.PopulateControl(meter, false);
			ComboBox meters = (ComboBox)control.Controls["comboMeterType"];
			meters.SelectedIndex = meters.FindString("Pulse meter 10 L/pulse");
			Assert.Same(meter, changed.Meter);
			Assert.Equal(2, meter.SensorNumber);
			Assert.Equal("0.10", control.Controls["comboFCal"].Text);
		}

		[Fact]
		public void VolumeUnitsConvertCubicMetresToFeetAndGallons()
		{
			VolumeUnit cubicMetres = new VolumeUnit(VolumeUnit.Units.m3);
			Assert.Equal(35.3147, cubicMetres.ConvertTo(1, new VolumeUnit(VolumeUnit.Units.ft3)), 4);
			Assert.Equal(264.1721, cubicMetres.ConvertTo(1, new VolumeUnit(VolumeUnit.Units.USgal)), 4);
			// Flow and time units follow the same rule.
			Assert.Equal(86.4, new FlowUnit(new DataUnitsType(DataUnitsEnum.m3PerDay)).ConvertTo(86.4, new FlowUnit(FlowUnit.Units.m3perday)), 6);
			Assert.Equal(3600, new TimeUnit(TimeUnit.eType.hours).ConvertTo(1, new TimeUnit(TimeUnit.eType.seconds)), 6);
		}

		/// <summary>The link of a test straight to the simulated logger.</summary>
		private class TcpLink : ICommsLink
		{
			private NetworkStream m_Stream;

			public TcpLink(int port)
			{
				TcpClient client = new TcpClient("127.0.0.1", port);
				m_Stream = client.GetStream();
				m_Stream.ReadTimeout = 5000;
			}

			public void Send(byte[] frame)
			{
				m_Stream.Write(frame, 0, frame.Length);
			}

			public void Receive(byte[] buffer, int offset, int count)
			{
				while (count > 0)
				{
					int read = m_Stream.Read(buffer, offset, count);
					offset += read;
					count -= read;
				}
			}

			public void Flush()
			{
			}
		}

		[Fact]
		public void SetFramesCarryWhatTheReadFramesDecode()
		{
			Transceiver transceiver = new Transceiver(new TcpLink(m_Simulator.Port));
			CmdGSM gsm = new CmdGSM { Mode = 2, ScheduleStartDateTime = 123456, ScheduleModeInterval = 3600 };
			CmdOutputTrigger output = new CmdOutputTrigger();
			output.Init(8, 1);
			output.VolumeThreshold = 100000;
			CmdLookupTable table = new CmdLookupTable { Section = 3 };
			table.Lookup[0] = 7;
			table.Lookup[31] = 9;
			Assert.Equal(LoggerResponse.NoError, transceiver.Set(gsm));
			Assert.Equal(LoggerResponse.NoError, transceiver.Set(output));
			Assert.Equal(LoggerResponse.NoError, transceiver.Set(table));

			CmdGSM gsmRead = new CmdGSM();
			CmdOutputTrigger outputRead = new CmdOutputTrigger { DigOut = 1 };
			CmdLookupTable tableRead = new CmdLookupTable { Section = 3 };
			Assert.Equal(LoggerResponse.NoError, transceiver.Read(gsmRead));
			Assert.Equal(LoggerResponse.NoError, transceiver.Read(outputRead));
			Assert.Equal(LoggerResponse.NoError, transceiver.Read(tableRead));
			Assert.Equal(123456ul, gsmRead.ScheduleStartDateTime);
			Assert.Equal(3600u, gsmRead.ScheduleModeInterval);
			Assert.Equal(100000u, outputRead.VolumeThreshold);
			Assert.Equal(8, outputRead.CVR);
			Assert.Equal(new ushort[] { 7, 9 }, new ushort[] { tableRead.Lookup[0], tableRead.Lookup[31] });
		}
	}
}
