using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.Graph;
using DalleRex.PlugIn;
using QuateNex;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>
	/// The graph plug-in in the shell's host with a database on a temporary folder, driven as the
	/// browse panel and a user drive it.
	/// </summary>
	[Collection("Shell")]
	public class GraphTests : IDisposable
	{
		private static readonly DateTime START = new DateTime(2026, 11, 20);
		private string m_Folder = Path.Combine(Path.GetTempPath(), "GraphTests" + Guid.NewGuid().ToString("N"));
		private DataBase m_DataBase;
		private GraphInterface m_Graph = new GraphInterface();

		public GraphTests()
		{
			m_DataBase = new DataBase(m_Folder);
			Singleton.Instance.Plugs.Clear();
			Singleton.Instance.Host.Register((IPlugBI)Singleton.Instance.Host);
			Singleton.Instance.Host.Register(m_DataBase);
			Singleton.Instance.Host.Register(m_Graph);
			m_DataBase.Host = Singleton.Instance.Host;
			((IPlugBI)m_Graph).Host = Singleton.Instance.Host;
			Singleton.Instance.Plugs.InitAll();
			Singleton.Instance.FormTop.SetupPlugInResources();
		}

		public void Dispose()
		{
			GraphControl form = Form();
			if (form != null)
				form.Close();
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		/// <summary>A function of the site with a daily wave from START on, 15-minutely for the days.</summary>
		private PWObject AddFunction(string site, string name, LoggingFunctionEnum type, DataUnitsEnum units, double mean, int days)
		{
			LoggingFunction lf = new LoggingFunction(name, site, type, ReadingsTypeEnum.Average, units, TimeSpan.FromMinutes(15));
			double[] values = new double[96 * days];
			for (int i = 0; i < values.Length; i++)
				values[i] = mean + 5 * Math.Sin(i * Math.PI / 48);
			lf.AddLoggedDataBlock(START, values, units);
			m_DataBase.AddLoggingFunction(lf);
			return m_DataBase.FindObject(site, ObjectType.Site, null, true);
		}

		private void Send(string cmd, object arg)
		{
			Singleton.Instance.Host.Execute(new PlugCmd(null, "Graph", cmd, arg));
		}

		private GraphControl Form()
		{
			return Singleton.Instance.Host.GetPlugInForm(m_Graph, 0) as GraphControl;
		}

		private static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		/// <summary>Clicks the form's button as the user would (the main window is not shown in tests).</summary>
		private static void Click(Control form, string name)
		{
			typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Find<Button>(form, name), new object[] { EventArgs.Empty });
		}

		/// <summary>
		/// Runs the action on a thread of its own (the shell's earlier exit leaves a quit message
		/// in this thread's queue, which ends modal loops at once), closing the first modal window
		/// it opens; gives that window.
		/// </summary>
		private static Form CloseModal(Action action)
		{
			Form shown = null;
			Exception error = null;
			System.Threading.Thread thread = new System.Threading.Thread(delegate()
			{
				Timer timer = new Timer();
				timer.Interval = 1500;
				timer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms)
					{
						if (open.Modal)
						{
							shown = open;
							timer.Stop();
							open.Close();
							return;
						}
					}
				};
				timer.Start();
				try
				{
					action();
				}
				catch (Exception ex)
				{
					error = ex;
				}
				timer.Stop();
			});
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
				throw error;
			return shown;
		}

		[Fact]
		public void GraphingASiteDrawsEachFunctionOverItsDataWithItsOwnAxisAndLegendRow()
		{
			PWObject site = AddFunction("Main Street", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 12, 3);
			AddFunction("Main Street", "Pressure 2", LoggingFunctionEnum.Pressure, DataUnitsEnum.metres, 45, 3);
			Send("sentpwobject", site);

			GraphWindow window = Form().GraphWindow;
			Assert.Equal(2, window.GraphTraces.Count);
			Assert.Equal("Main Street", window.Title);
			GraphTrace flow = (GraphTrace)window.GraphTraces[0];
			Assert.Equal("Main Street - Flow 1 Average", flow.TraceDescription);
			Assert.True(window.TimeAxis.StartTime <= START && window.TimeAxis.FinishTime >= flow.LoggingFunction.DataFinish);
			ScaleAxis flowAxis = window.FindScaleAxis(flow);
			Assert.NotSame(flowAxis, window.FindScaleAxis((GraphTrace)window.GraphTraces[1]));
			Assert.True(flowAxis.ScaleMin <= 7 && flowAxis.ScaleMax >= 17);
			IList legend = (IList)Find<DataGridEx>(Form(), "dgLegend").DataSource;
			Assert.Equal("7.00", ((LegendItem)legend[0]).Min);
			Assert.Equal("l/s", ((LegendItem)legend[0]).Units);

			Bitmap image = (Bitmap)window.CopyImage();
			bool red = false;
			for (int x = 0; x < image.Width && !red; x++)
				for (int y = 0; y < image.Height && !red; y++)
					red = image.GetPixel(x, y).ToArgb() == flow.TracePen.Color.ToArgb();
			Assert.True(red);
		}

		[Fact]
		public void ASiteWithoutDataOpensNoGraph()
		{
			PWObject site = m_DataBase.AddPWObject("Empty", ObjectType.Site, null);
			Send("sentpwobject", site);
			Assert.Null(Form());
		}

		[Fact]
		public void ZoomPanAndTimeRangeMoveTheTimeAxisAndZoomOutReturns()
		{
			Send("sentpwobject", AddFunction("Main Street", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 12, 10));
			GraphWindow window = Form().GraphWindow;
			TimeAxis axis = window.TimeAxis;
			DateTime fullStart = axis.StartTime;
			DateTime fullFinish = axis.FinishTime;
			ScaleAxis scale = window.FindScaleAxis(window.CurrentTrace);

			window.ZoomIn(new Rectangle(axis.Start + axis.Length / 4, scale.Start + 5, axis.Length / 4, scale.Length - 10), false);
			Assert.True(axis.StartTime > fullStart && axis.FinishTime < fullFinish && window.CanZoomOut);
			DateTime zoomStart = axis.StartTime;

			window.UpdateMouseCursor(new Point(window.LeftRectangle.X + 1, window.LeftRectangle.Y + 1));
			Assert.Equal(PanDirection.pdLeft, window.Pan);
			window.UpdateMouseClick(new MouseEventArgs(MouseButtons.Left, 1, window.LeftRectangle.X + 1, window.LeftRectangle.Y + 1, 0));
			Assert.True(axis.StartTime < zoomStart);

			window.ZoomOut(false);
			Assert.Equal(fullStart, axis.StartTime);
			Assert.Equal(fullFinish, axis.FinishTime);

			// Laid out in landscape, the bands left and right of the scale axes pan the scale.
			window.Orientation = GraphOrientation.Landscape;
			using (Graphics g = window.CreateGraphics())
				window.UpdateGraphRectangle(g, window.ClientRectangle, false);
			window.UpdateMouseCursor(new Point(window.TopRectangle.X + 1, window.TopRectangle.Y + 1));
			Assert.Equal(PanDirection.pdTop, window.Pan);
			window.UpdateMouseCursor(new Point(window.BottomRectangle.X + 1, window.BottomRectangle.Bottom - 1));
			Assert.Equal(PanDirection.pdBottom, window.Pan);
			window.Orientation = GraphOrientation.Portrait;

			ComboBox range = Find<ComboBox>(Form(), "cboTimeScale");
			Assert.Equal(5, range.Items.Count);
			range.SelectedIndex = 2;
			Assert.Equal(GraphRange.gr7Days, window.GraphRange);
			Assert.InRange((window.CurrentTrace.LoggingFunction.DataFinish - axis.StartTime).TotalDays, 6.5, 7.5);
		}

		[Fact]
		public void QueryGivesTheReadingUnderTheMouseAndOverlayThenCompareGraphTheDifference()
		{
			Send("sentpwobject", AddFunction("Main Street", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 12, 2));
			GraphControl form = Form();
			GraphWindow window = form.GraphWindow;
			QueryPointEventArgs query = null;
			window.OnQueryPointEventHandler += delegate(object sender, QueryPointEventArgs e) { query = e; };
			window.UpdateQueryPoint(new Point(window.TimeAxis.Start + window.TimeAxis.Length / 2, 50));
			DateTime time = query.PointTime;
			Assert.Equal(QueryPointType.QueryPoint, query.QueryPointType);
			Assert.Equal(window.CurrentTrace.LoggingFunction.GetReading(ref time), query.PointData);

			Click(form, "btnOverlay");
			Assert.Equal(GraphWindow.GraphMode.Overlay, window.CurrentGraphMode);
			Assert.Equal(2, window.TimeAxes.Count);
			Assert.Equal(1, ((GraphTrace)window.GraphTraces[1]).TimeAxis);

			Click(form, "btnCompare");
			GraphTrace difference = (GraphTrace)window.GraphTraces[2];
			Assert.Equal(ReadingsTypeEnum.Difference, difference.LoggingFunction.ReadingsType.ReadingsTypeEnum);
			Assert.Equal(0, difference.LoggingFunction.RangeMin);
			Assert.Equal(0, difference.LoggingFunction.RangeMax);
		}

		[Fact]
		public void EventDataReaveragedToAnotherIntervalIsSavedBackToTheDatabase()
		{
			EventData events = new EventData();
			events.SiteName = "Pump Station";
			EventDataBlock block = new EventDataBlock(EventDataBlockTypes.CMFInput);
			block.ExtraParameters["Channel"] = "1";
			for (int hour = 0; hour < 48; hour += 3)
				block.AddEvent(new ChangeOfStateEventEntry(START.AddHours(hour), ChangeOfStateEventState.None, "1", true));
			events.SetEventDataBlock(block);
			m_DataBase.AddEventData(events);
			PWObject site = m_DataBase.FindObject("Pump Station", ObjectType.Site, null, true);
			PWObject eventNode = site.Children.Find(delegate(PWObject child) { return child.DataObjectType == ObjectType.EventConfiguration; });

			Send("sentpwobject", eventNode);
			GraphControl form = Form();
			Assert.True(form.GraphWindow.CurrentTrace.LoggingFunction.IsDerived);
			ComboBox interval = Find<ComboBox>(form, "cboInterval");
			foreach (ReadingInterval item in interval.Items)
			{
				if (item.GetTimeSpan() == TimeSpan.FromDays(1))
					interval.SelectedItem = item;
			}
			Assert.Equal(TimeSpan.FromDays(1), form.GraphWindow.CurrentTrace.LoggingFunction.DataInterval);
			Click(form, "btnSaveData");

			PWObject saved = m_DataBase.FindObject("CMFInput 1 Total", ObjectType.LoggingFunction, site, false);
			LoggingFunction daily = m_DataBase.GetLoggedData(saved);
			Assert.Equal(TimeSpan.FromDays(1), daily.DataInterval);
			Assert.Equal(2, daily.NumPoints);
		}

		[Fact]
		public void ClosingSavesTheLabelsAndAVirtualSiteSavesThroughItsMainSite()
		{
			Send("sentpwobject", AddFunction("Main Street", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 12, 2));
			PWObject virtualSite = AddFunction("Main Street V", "Level 3", LoggingFunctionEnum.Level, DataUnitsEnum.metres, 3, 2);
			virtualSite.CustomValues["VirtualSite"] = true;
			virtualSite.CustomValues["MainSite"] = "Main Street";
			Send("sentpwobject", virtualSite);
			GraphControl form = Form();
			foreach (GraphTrace trace in form.GraphWindow.GraphTraces)
			{
				form.GraphWindow.SelectTrace(trace);
				form.GraphWindow.CreateNewLabel(new Point(-1, -1));
				((ResizeableTextControl)form.GraphWindow.ResizeableTextControlList[form.GraphWindow.ResizeableTextControlList.Count - 1]).LabelText = "peak " + trace.LoggingFunction.Name;
			}
			form.Close();

			PWObject flow = m_DataBase.FindObject("Flow 1 Average", ObjectType.LoggingFunction, m_DataBase.FindObject("Main Street", ObjectType.Site, null, true), false);
			Assert.Equal("peak Flow 1", m_DataBase.GetLoggedData(flow).DataLabels[0].Text);
			PWObject level = m_DataBase.FindObject("Level 3 Average", ObjectType.LoggingFunction, virtualSite, false);
			Assert.Equal("peak Level 3", m_DataBase.GetLoggedData(level).DataLabels[0].Text);
		}

		[Fact]
		public void PropertyPagesApplyTitleGridAndManualScaleToTheOpenGraph()
		{
			Send("sentpwobject", AddFunction("Main Street", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 12, 2));
			GraphControl form = Form();
			bool grid = Axis.ShowGrid;
			try
			{
				PWTabPage page = ((IPlugBI)m_Graph).PropertyPages[0];
				Find<TextBox>(page.PropertyPageControl, "txtGraphTitle").Text = "Night flow";
				Find<CheckBox>(page.PropertyPageControl, "chkShowGrid").Checked = !grid;
				((IPlugBI)m_Graph).ApplyProperties(this, new PlugInPropertiesEventArgs(page));
				Assert.Equal("Night flow", form.GraphWindow.Title);
				Assert.Equal(!grid, new ConfigFile().GetBoolean("Graph", "showGrid", grid));

				PWTabPage axisPage = ((IPlugInForm)form).PropertyPages[0];
				Find<RadioButton>(axisPage.PropertyPageControl, "rbtnManualScaling").Checked = true;
				Find<TextBox>(axisPage.PropertyPageControl, "txtMin").Text = "0";
				Find<TextBox>(axisPage.PropertyPageControl, "txtMax").Text = "100";
				((IPlugInForm)form).ApplyProperties(this, new PlugInPropertiesEventArgs(axisPage));
				ScaleAxis scale = form.GraphWindow.FindScaleAxis(form.GraphWindow.CurrentTrace);
				Assert.Equal(AxisScale.Manual, scale.AxisScale);
				Assert.Equal(0, scale.ScaleMin);
				Assert.Equal(100, scale.ScaleMax);
			}
			finally
			{
				Axis.ShowGrid = grid;
				new ConfigFile().SetBoolean("Graph", "showGrid", grid);
			}
		}

		[Fact]
		public void PrintPreviewShowsTheGraphPageInLandscapeAndKeepsChangedSettings()
		{
			Send("sentpwobject", AddFunction("Main Street", "Flow 1", LoggingFunctionEnum.Flow, DataUnitsEnum.lPerSecond, 12, 2));
			IPlugInFormPrinting printing = Form();
			Assert.True(printing.PrinterSettings.Landscape);
			Assert.IsType<PrintPreviewDialog>(CloseModal(printing.PrintPreview));

			PageSettings settings = printing.PrinterSettings;
			settings.Margins = new Margins(40, 40, 60, 60);
			printing.PrinterSettings = settings;
			PageSettings loaded = null;
			PrintHelpers.LoadPrinterConfig("Graph", ref loaded);
			Assert.Equal(60, loaded.Margins.Top);
		}

		[Fact]
		public void PrintHelpersLaysOutOnceThenGivesEachPageItsAreaBelowTheTitle()
		{
			PrintHelpers helpers = new PrintHelpers("Report\r\nMain Street");
			ArrayList pages = new ArrayList();
			Rectangle area = Rectangle.Empty;
			int setups = 0;
			helpers.PageSetupEvent += delegate(object sender, ref PrintHelpers.PageSetupEventArgs e)
			{
				setups++;
				e.Bounds.Inflate(-10, 0);
				area = e.Bounds;
				e.NumPages = 3;
			};
			helpers.PrintReportEvent += delegate(object sender, PrintHelpers.PrintReportEventArgs e)
			{
				Assert.Equal(area, e.Bounds);
				pages.Add(helpers.CurrentPage + ":" + helpers.StartItemIndex);
				helpers.StartItemIndex += 10;
			};
			CloseModal(delegate { helpers.PrintReport(null, true, null); });

			Assert.Equal(1, setups);
			Assert.Equal(new object[] { "1:0", "2:10", "3:20" }, pages.ToArray());
			Assert.True(area.Top > helpers.PrintBounds.Top - 1 && helpers.PrintBounds.Top > 0);
		}
	}
}
