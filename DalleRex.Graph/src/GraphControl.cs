/*
 * A Windows Forms plug-in window that plots logged-data traces in a GraphWindow. It keeps a legend
 * grid, time-range pickers, unit and interval pickers, and overlay and compare modes. Traces
 * arrive by drag-drop or GraphPWObject and go through GraphLoggedData, which adds a trace to the
 * graph window and a LegendItem to m_arLegendItems, the list bound to dgLegend. Selecting a legend
 * row drives everything tied to the current trace: the unit list, the thresholds, the interval
 * combo and the visibility of the other traces. Zoom, print and property commands from the toolbar
 * and context menu are not carried out here; they are raised through ContextMenuItemClicked. The
 * graph window's Initialising flag, m_bIgnoreDatePickerEvent and m_bUpdateIntervalCombo stop
 * handlers from reacting to changes the code makes itself.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Threading;
using Valmebex.GDI;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using Valmebex.Utilities;
using MenuItem=System.Windows.Forms.MenuItem;
using DalleRex.PlugIn;

namespace DalleRex.Graph {
	/// <summary>
	/// The plug-in host reaches this form through IPlugInForm, for its toolbar, status panels and
	/// property pages, and through IPlugInFormPrinting, for print and preview.
	/// </summary>
	public class GraphControl : Form, IPlugInForm, IPlugInFormPrinting {
		#region User Database

		/// <summary>
		/// Localised strings for menus, tooltips, status text and legend headers. The field is
		/// static, so every GraphControl shares one instance.
		/// </summary>
		private static ResourceManager resourceManager = new ResourceManager("GraphControl.Language", Assembly.GetExecutingAssembly());
		/// <summary>
		/// Strings from the assembly that holds LoggingFunction. Here it is used only for the text
		/// shown when a queried point has no value.
		/// </summary>
		private static ResourceManagerEx objCommonDataResourceManager = new ResourceManagerEx("DalleRex.CommonData.language", Assembly.GetAssembly(
			typeof(LoggingFunction)));

		#endregion
		private System.ComponentModel.IContainer components;


		private System.Windows.Forms.Label lblInterval1;
		private System.Windows.Forms.Label lblUnits1;


		/// <summary>
		/// Backing delegate for ContextMenuItemClicked. Most raisers check it for null and skip,
		/// but ToolStripButtonClick throws when nothing is subscribed.
		/// </summary>
		private ContextMenuItemClickEventHandler m_evContextMenuItemClicked;

		/// <summary>
		/// Both panels are replaced with new objects each time IPlugInForm.StatusBarPanels is read,
		/// so a caller must use the returned instances and not keep older ones.
		/// </summary>
		public PWStatusBarPanel TimeStatusBarPanel = new PWStatusBarPanel();
		public PWStatusBarPanel ValueStatusBarPanel = new PWStatusBarPanel();

		/// <summary>
		/// Created the first time the toolbar is built and attached to its ItemClicked event.
		/// </summary>
		public ToolStripItemClickedEventHandler m_objToolStripButtonClickEventHandler;
		/// <summary>
		/// GraphPWObject resets this to zero. GraphLoggedData then adds one for each logging
		/// function with data it receives, whether or not a trace ends up being added.
		/// </summary>
		public int m_iNewTracesAttempted;

		private System.Windows.Forms.ComboBox cmbUnits;
		private GraphWindow m_objGraphWindow;

		// The context menu
		private System.Windows.Forms.MenuItem m_mniZoomIn;
		private System.Windows.Forms.MenuItem m_mniZoomOut;
		private System.Windows.Forms.MenuItem m_mniZoomRestore;
		private System.Windows.Forms.MenuItem m_mniInsertText;
		private System.Windows.Forms.MenuItem m_mniPrint;
		private System.Windows.Forms.MenuItem m_mniPrintPreview;
		private System.Windows.Forms.MenuItem m_mniProperties;
		private System.Windows.Forms.ContextMenu m_objGraphContext;

		/// <summary>
		/// Raised by SetDateTimePickerValue, so that setting a picker from code does not re-enter
		/// DateTimePickerValueChanged.
		/// </summary>
		private bool m_bIgnoreDatePickerEvent = false;

		/// <summary>
		/// The screen mouse position captured when the graph context menu opens; it is sent with
		/// the menu click event.
		/// </summary>
		public Point m_ptContextMenuMouseClick = new Point(0, 0);
		/// <summary>
		/// dgLegend_SelectedIndexChanged clears this while it sets cboInterval's text. That keeps
		/// cboInterval_SelectedIndexChanged from rebuilding derived data for a change the user did
		/// not make.
		/// </summary>
		private bool m_bUpdateIntervalCombo = true;
		/// <summary>
		/// Last query point type reported by the graph window; Zoom selects the cursor-position
		/// label in the status text.
		/// </summary>
		private QueryPointType m_eQueryPointType = QueryPointType.Zoom;

		private Font m_fntLegendFont = new Font("Microsoft Sans Serif", 8.25F);
		public System.Windows.Forms.DateTimePicker dtpStart;
		private System.Windows.Forms.CheckBox chkShowExclusively;
		public System.Windows.Forms.DateTimePicker dtpEnd;
		private System.Windows.Forms.ComboBox cboTimeScale;
		/// <summary>
		/// The last query point event, kept so a unit change can reformat its value.
		/// cmbUnits1_SelectedIndexChanged overwrites its PointData with the converted value.
		/// </summary>
		private QueryPointEventArgs m_LastQueryPointEventArgs;
		private System.Windows.Forms.ComboBox cboInterval;
		private System.Windows.Forms.Button btnSaveData;
		private System.Windows.Forms.Panel pnlBack;
		private System.Windows.Forms.Button btnOverlay;
		private DataGridEx dgLegend;
		private DataGridColorTextColumn m_grdNameColumn;
		private DataGridColorTextColumn m_grdUnitsColumn;
		private DataGridColorTextColumn m_grdMinColumn;
		private DataGridColorTextColumn m_grdMaxColumn;
		private DataGridColorTextColumn m_grdAvgColumn;
		private DataGridColorTextColumn m_grdTotalColumn;
		/// <summary>
		/// One LegendItem per displayed trace, bound to dgLegend. A selected row index is used to
		/// index into this list to find its trace.
		/// </summary>
		private ArrayList m_arLegendItems = new ArrayList();
		private System.Windows.Forms.DataGridTableStyle grdStyle;
		private System.Windows.Forms.Splitter splGraph;
		private System.Windows.Forms.Panel pnlGraph;
		private System.Windows.Forms.ContextMenu mnuLegendContext;
		private System.Windows.Forms.MenuItem mniRemove;
		private System.Windows.Forms.MenuItem mniMin;
		private System.Windows.Forms.MenuItem mniMax;
		private System.Windows.Forms.MenuItem mniAvg;
		private System.Windows.Forms.Panel pnlDateTime;
		private System.Windows.Forms.Label lblShowExclusively;
		private System.Windows.Forms.Button btnCompare;
		private System.Windows.Forms.Label lblTimeScale;
		private System.Windows.Forms.Label lblEnd;
		private System.Windows.Forms.Label lblStart;
		private System.Windows.Forms.MenuItem mnisplit;
		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// The owning plug-in. It is also cast to GraphInterface to read UseTraceThickness.
		/// </summary>
		private IPlugBI m_objSourcePlugIn;
		/// <summary>
		/// Null until the printer settings are first read. That null state decides whether
		/// landscape is forced.
		/// </summary>
		private PageSettings m_objPageSettings;
	    public PWToolBar m_objToolBar;
	    private ToolStripButton m_btnZoomInButton;
	    private ToolStripButton m_btnZoomOutButton;
	    private ToolStripButton m_btnRestoreButton;
	    private ToolStripButton m_btnInsertText;
	    private ToolStripButton m_btnCopy;

 
		#region Public delegates

		/// <summary>
		/// Subscribers receive every zoom, restore, insert-text, print, properties and redraw
		/// request from the toolbar, context menu, rubber band and date pickers.
		/// </summary>
		public event ContextMenuItemClickEventHandler ContextMenuItemClicked{
			add {m_evContextMenuItemClicked += value;}
			remove {m_evContextMenuItemClicked -= value;}
		}

		#endregion
		#region Public properties

		public GraphWindow GraphWindow { get { return m_objGraphWindow; } }
		public DateTimePicker StartTime { get { return dtpStart; } }
		public DateTimePicker EndTime { get { return dtpEnd; } }


		/// <summary>
		/// Normal, Overlay or Compare. Only Normal mode accepts new traces, and only Normal mode
		/// allows a legend row to be removed.
		/// </summary>
		public GraphWindow.GraphMode CurrentGraphMode { get { return m_objGraphWindow.CurrentGraphMode; } }

		#endregion

		#region Public GraphControl code

		public GraphControl(IPlugBI objSourcePlugIn)
		{
			// Aligns the UI culture with the formatting culture, so resource lookups and number or
			// date formatting use the same culture.
			Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
			m_objSourcePlugIn = objSourcePlugIn;

			// User painting, painting only in WM_PAINT and double buffering together reduce
			// flicker when the form repaints.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Set up the toolbar images
			imageList1.ColorDepth = ColorDepth.Depth32Bit;
			// The order in which images are added sets their indexes. The toolbar buttons use
			// ImageIndex 1 to 5 (zoom in, zoom out, restore, text, copy), so inserting an image
			// here shifts them.
			imageList1.ImageSize = new System.Drawing.Size(16, 16);
			imageList1.Images.Add(Images.Graph);		// 0
			imageList1.Images.Add(Images.zoomIn);
			imageList1.Images.Add(Images.zoomOut);
			imageList1.Images.Add(Images.zoomRegion);
			imageList1.Images.Add(Images.Text);
			imageList1.Images.Add(Images.Copy);

			// Set up the grid
			SetupDataGrid();

			// Starts on the full data set. The second argument is true in any mode other than
			// Normal, which matches cboTimeScale_SelectedIndexChanged.
			if (m_objGraphWindow.CurrentGraphMode == GraphWindow.GraphMode.Normal)
			{
				m_objGraphWindow.SetGraphRange(GraphRange.grFullDataSet, false);
			}
			else
			{
				m_objGraphWindow.SetGraphRange(GraphRange.grFullDataSet, true);
			}

			// Hooks the graph window's callbacks. A finished rubber band asks for a redraw, axis
			// recalculation re-syncs the controls, and query points update the status bar.
			this.GraphWindow.m_objTrackerRect.TrackFinish += new Valmebex.GDI.TrackerRect.TrackFinishHandler(OnFinishTrackingRubberBand);
			this.GraphWindow.OnPostAxisCalc += new AxisCalcEventHandler(objGraphWindow_PostAxisCalc);
			this.GraphWindow.OnPublicDragDrop += new DragEventHandler(GraphControl_DragDrop);
			this.GraphWindow.OnQueryPointEventHandler += new QueryPointEventHandler(OnQueryPoint);
			this.GraphWindow.OnPostDrawEventHandler += new PostDrawEventHandler(OnPostDraw);

			// The time scale combo is filled before it is selected. Setting SelectedIndex raises
			// cboTimeScale_SelectedIndexChanged, which applies the range and syncs the pickers.
			cboInterval.Items.Clear();
			this.PopulateTimeScaleCombo();
			cboTimeScale.SelectedIndex = TimeScaleIndex();

			ReadingInterval defaultReadingInterval = null;
			// Only intervals above ThirtySeconds, in the order returned, become choices in
			// cboInterval.
			Array readingIntervals = ReadingInterval.GetAvailableReadingIntervals(ReadingIntervalEnum.OneWeek);

		    foreach (ReadingIntervalEnum interval in readingIntervals)
			{
				if (interval > ReadingIntervalEnum.ThirtySeconds)
				{
					int index = cboInterval.Items.Add(new ReadingInterval(interval));
                    if (defaultReadingInterval == null && interval == ReadingIntervalEnum.OneDay)
						defaultReadingInterval = cboInterval.Items[index] as ReadingInterval;
				}
			}
		}

		/// <summary>
		/// Releases the designer container's components, which include imageList1 and dgLegend,
		/// before the base Form cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GraphControl));
			this.btnSaveData = new System.Windows.Forms.Button();
			this.cboInterval = new System.Windows.Forms.ComboBox();
			this.lblInterval1 = new System.Windows.Forms.Label();
			this.cmbUnits = new System.Windows.Forms.ComboBox();
			this.lblUnits1 = new System.Windows.Forms.Label();
			this.chkShowExclusively = new System.Windows.Forms.CheckBox();
			this.btnOverlay = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.cboTimeScale = new System.Windows.Forms.ComboBox();
			this.lblTimeScale = new System.Windows.Forms.Label();
			this.dtpEnd = new System.Windows.Forms.DateTimePicker();
			this.lblEnd = new System.Windows.Forms.Label();
			this.dtpStart = new System.Windows.Forms.DateTimePicker();
			this.lblStart = new System.Windows.Forms.Label();
			this.m_objGraphContext = new System.Windows.Forms.ContextMenu();
			this.pnlBack = new System.Windows.Forms.Panel();
			this.btnCompare = new System.Windows.Forms.Button();
			this.lblShowExclusively = new System.Windows.Forms.Label();
			this.mnuLegendContext = new System.Windows.Forms.ContextMenu();
			this.mniMin = new System.Windows.Forms.MenuItem();
			this.mniMax = new System.Windows.Forms.MenuItem();
			this.mniAvg = new System.Windows.Forms.MenuItem();
			this.mnisplit = new System.Windows.Forms.MenuItem();
			this.mniRemove = new System.Windows.Forms.MenuItem();
			this.splGraph = new System.Windows.Forms.Splitter();
			this.pnlGraph = new System.Windows.Forms.Panel();
			this.m_objGraphWindow = new GraphWindow();
			this.pnlDateTime = new System.Windows.Forms.Panel();
			this.dgLegend = new DalleRex.Graph.DataGridEx(this.components);
			this.pnlBack.SuspendLayout();
			this.pnlGraph.SuspendLayout();
			this.pnlDateTime.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgLegend)).BeginInit();
			this.SuspendLayout();
			// 
			// btnSaveData
			// 
			this.btnSaveData.AccessibleDescription = null;
			this.btnSaveData.AccessibleName = null;
			resources.ApplyResources(this.btnSaveData, "btnSaveData");
			this.btnSaveData.BackgroundImage = null;
			this.btnSaveData.Font = null;
			this.btnSaveData.Name = "btnSaveData";
			this.btnSaveData.Click += new System.EventHandler(this.btnSaveData_Click);
			// 
			// cboInterval
			// 
			this.cboInterval.AccessibleDescription = null;
			this.cboInterval.AccessibleName = null;
			resources.ApplyResources(this.cboInterval, "cboInterval");
			this.cboInterval.BackgroundImage = null;
			this.cboInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboInterval.Font = null;
			this.cboInterval.Name = "cboInterval";
			this.cboInterval.SelectedIndexChanged += new System.EventHandler(this.cboInterval_SelectedIndexChanged);
			// 
			// lblInterval1
			// 
			this.lblInterval1.AccessibleDescription = null;
			this.lblInterval1.AccessibleName = null;
			resources.ApplyResources(this.lblInterval1, "lblInterval1");
			this.lblInterval1.BackColor = System.Drawing.Color.Transparent;
			this.lblInterval1.Font = null;
			this.lblInterval1.Name = "lblInterval1";
			// 
			// cmbUnits
			// 
			this.cmbUnits.AccessibleDescription = null;
			this.cmbUnits.AccessibleName = null;
			resources.ApplyResources(this.cmbUnits, "cmbUnits");
			this.cmbUnits.BackgroundImage = null;
			this.cmbUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbUnits.Font = null;
			this.cmbUnits.Name = "cmbUnits";
			this.cmbUnits.SelectedIndexChanged += new System.EventHandler(this.cmbUnits1_SelectedIndexChanged);
			// 
			// lblUnits1
			// 
			this.lblUnits1.AccessibleDescription = null;
			this.lblUnits1.AccessibleName = null;
			resources.ApplyResources(this.lblUnits1, "lblUnits1");
			this.lblUnits1.BackColor = System.Drawing.Color.Transparent;
			this.lblUnits1.Font = null;
			this.lblUnits1.Name = "lblUnits1";
			// 
			// chkShowExclusively
			// 
			this.chkShowExclusively.AccessibleDescription = null;
			this.chkShowExclusively.AccessibleName = null;
			resources.ApplyResources(this.chkShowExclusively, "chkShowExclusively");
			this.chkShowExclusively.BackColor = System.Drawing.Color.Transparent;
			this.chkShowExclusively.BackgroundImage = null;
			this.chkShowExclusively.Font = null;
			this.chkShowExclusively.Name = "chkShowExclusively";
			this.chkShowExclusively.UseVisualStyleBackColor = false;
			this.chkShowExclusively.CheckedChanged += new System.EventHandler(this.chkShowExclusively_CheckedChanged);
			// 
			// btnOverlay
			// 
			this.btnOverlay.AccessibleDescription = null;
			this.btnOverlay.AccessibleName = null;
			resources.ApplyResources(this.btnOverlay, "btnOverlay");
			this.btnOverlay.BackColor = System.Drawing.SystemColors.Control;
			this.btnOverlay.BackgroundImage = null;
			this.btnOverlay.Font = null;
			this.btnOverlay.Name = "btnOverlay";
			this.btnOverlay.UseVisualStyleBackColor = false;
			this.btnOverlay.Click += new System.EventHandler(this.btnOverlay_Click);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageList1, "imageList1");
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// cboTimeScale
			// 
			this.cboTimeScale.AccessibleDescription = null;
			this.cboTimeScale.AccessibleName = null;
			resources.ApplyResources(this.cboTimeScale, "cboTimeScale");
			this.cboTimeScale.BackgroundImage = null;
			this.cboTimeScale.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTimeScale.Font = null;
			this.cboTimeScale.Name = "cboTimeScale";
			this.cboTimeScale.SelectedIndexChanged += new System.EventHandler(this.cboTimeScale_SelectedIndexChanged);
			// 
			// lblTimeScale
			// 
			this.lblTimeScale.AccessibleDescription = null;
			this.lblTimeScale.AccessibleName = null;
			resources.ApplyResources(this.lblTimeScale, "lblTimeScale");
			this.lblTimeScale.BackColor = System.Drawing.Color.Transparent;
			this.lblTimeScale.Name = "lblTimeScale";
			// 
			// dtpEnd
			// 
			this.dtpEnd.AccessibleDescription = null;
			this.dtpEnd.AccessibleName = null;
			resources.ApplyResources(this.dtpEnd, "dtpEnd");
			this.dtpEnd.BackgroundImage = null;
			this.dtpEnd.CalendarFont = null;
			this.dtpEnd.Font = null;
			this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpEnd.Name = "dtpEnd";
			this.dtpEnd.ValueChanged += new System.EventHandler(this.DateTimePickerValueChanged);
			this.dtpEnd.Enter += new System.EventHandler(this.dtpStartEnd_Enter);
			// 
			// lblEnd
			// 
			this.lblEnd.AccessibleDescription = null;
			this.lblEnd.AccessibleName = null;
			resources.ApplyResources(this.lblEnd, "lblEnd");
			this.lblEnd.BackColor = System.Drawing.Color.Transparent;
			this.lblEnd.Name = "lblEnd";
			// 
			// dtpStart
			// 
			this.dtpStart.AccessibleDescription = null;
			this.dtpStart.AccessibleName = null;
			resources.ApplyResources(this.dtpStart, "dtpStart");
			this.dtpStart.BackgroundImage = null;
			this.dtpStart.CalendarFont = null;
			this.dtpStart.Font = null;
			this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpStart.Name = "dtpStart";
			this.dtpStart.ValueChanged += new System.EventHandler(this.DateTimePickerValueChanged);
			this.dtpStart.Enter += new System.EventHandler(this.dtpStartEnd_Enter);
			// 
			// lblStart
			// 
			this.lblStart.AccessibleDescription = null;
			this.lblStart.AccessibleName = null;
			resources.ApplyResources(this.lblStart, "lblStart");
			this.lblStart.BackColor = System.Drawing.Color.Transparent;
			this.lblStart.Name = "lblStart";
			// 
			// m_objGraphContext
			// 
			resources.ApplyResources(this.m_objGraphContext, "m_objGraphContext");
			this.m_objGraphContext.Popup += new System.EventHandler(this.m_objContextMenu_Popup);
			// 
			// pnlBack
			// 
			this.pnlBack.AccessibleDescription = null;
			this.pnlBack.AccessibleName = null;
			resources.ApplyResources(this.pnlBack, "pnlBack");
			this.pnlBack.BackColor = System.Drawing.Color.White;
			this.pnlBack.Controls.Add(this.btnSaveData);
			this.pnlBack.Controls.Add(this.chkShowExclusively);
			this.pnlBack.Controls.Add(this.btnOverlay);
			this.pnlBack.Controls.Add(this.cmbUnits);
			this.pnlBack.Controls.Add(this.cboInterval);
			this.pnlBack.Controls.Add(this.btnCompare);
			this.pnlBack.Controls.Add(this.lblShowExclusively);
			this.pnlBack.Controls.Add(this.lblInterval1);
			this.pnlBack.Controls.Add(this.lblUnits1);
			this.pnlBack.Font = null;
			this.pnlBack.Name = "pnlBack";
			// 
			// btnCompare
			// 
			this.btnCompare.AccessibleDescription = null;
			this.btnCompare.AccessibleName = null;
			resources.ApplyResources(this.btnCompare, "btnCompare");
			this.btnCompare.BackgroundImage = null;
			this.btnCompare.Font = null;
			this.btnCompare.Name = "btnCompare";
			this.btnCompare.Click += new System.EventHandler(this.btnCompare_Click);
			// 
			// lblShowExclusively
			// 
			this.lblShowExclusively.AccessibleDescription = null;
			this.lblShowExclusively.AccessibleName = null;
			resources.ApplyResources(this.lblShowExclusively, "lblShowExclusively");
			this.lblShowExclusively.BackColor = System.Drawing.Color.Transparent;
			this.lblShowExclusively.Font = null;
			this.lblShowExclusively.Name = "lblShowExclusively";
			// 
			// mnuLegendContext
			// 
			this.mnuLegendContext.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mniMin,
            this.mniMax,
            this.mniAvg,
            this.mnisplit,
            this.mniRemove});
			resources.ApplyResources(this.mnuLegendContext, "mnuLegendContext");
			// 
			// mniMin
			// 
			resources.ApplyResources(this.mniMin, "mniMin");
			this.mniMin.Index = 0;
			this.mniMin.Click += new System.EventHandler(this.mniMin_Click);
			// 
			// mniMax
			// 
			resources.ApplyResources(this.mniMax, "mniMax");
			this.mniMax.Index = 1;
			this.mniMax.Click += new System.EventHandler(this.mniMax_Click);
			// 
			// mniAvg
			// 
			resources.ApplyResources(this.mniAvg, "mniAvg");
			this.mniAvg.Index = 2;
			this.mniAvg.Click += new System.EventHandler(this.mniAvg_Click);
			// 
			// mnisplit
			// 
			resources.ApplyResources(this.mnisplit, "mnisplit");
			this.mnisplit.Index = 3;
			// 
			// mniRemove
			// 
			resources.ApplyResources(this.mniRemove, "mniRemove");
			this.mniRemove.Index = 4;
			this.mniRemove.Click += new System.EventHandler(this.mniRemove_Click);
			// 
			// splGraph
			// 
			this.splGraph.AccessibleDescription = null;
			this.splGraph.AccessibleName = null;
			resources.ApplyResources(this.splGraph, "splGraph");
			this.splGraph.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.splGraph.BackgroundImage = null;
			this.splGraph.Font = null;
			this.splGraph.Name = "splGraph";
			this.splGraph.TabStop = false;
			this.splGraph.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splGraph_SplitterMoved);
			// 
			// pnlGraph
			// 
			this.pnlGraph.AccessibleDescription = null;
			this.pnlGraph.AccessibleName = null;
			resources.ApplyResources(this.pnlGraph, "pnlGraph");
			this.pnlGraph.BackgroundImage = null;
			this.pnlGraph.Controls.Add(this.m_objGraphWindow);
			this.pnlGraph.Font = null;
			this.pnlGraph.Name = "pnlGraph";
			// 
			// m_objGraphWindow
			// 
			this.m_objGraphWindow.AccessibleDescription = null;
			this.m_objGraphWindow.AccessibleName = null;
			this.m_objGraphWindow.AllowDrop = true;
			resources.ApplyResources(this.m_objGraphWindow, "m_objGraphWindow");
			this.m_objGraphWindow.BackColor = System.Drawing.Color.White;
			this.m_objGraphWindow.BackgroundImage = null;
			this.m_objGraphWindow.BottomRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.m_objGraphWindow.ContextMenu = this.m_objGraphContext;
			this.m_objGraphWindow.CurrentGraphMode = DalleRex.Graph.GraphWindow.GraphMode.Normal;
			this.m_objGraphWindow.CurrentTraceIndex = -1;
			this.m_objGraphWindow.Font = null;
			this.m_objGraphWindow.Initialising = true;
			this.m_objGraphWindow.LeftRectangle = new System.Drawing.Rectangle(0, 60, 60, 208);
			this.m_objGraphWindow.MarginOffset = 0;
			this.m_objGraphWindow.Name = "m_objGraphWindow";
			this.m_objGraphWindow.Orientation = DalleRex.Graph.GraphOrientation.Portrait;
			this.m_objGraphWindow.Pan = DalleRex.Graph.PanDirection.pdNone;
			this.m_objGraphWindow.PreviousTraceIndex = -1;
			this.m_objGraphWindow.RightRectangle = new System.Drawing.Rectangle(692, 60, 60, 208);
			this.m_objGraphWindow.ScaleAxes = ((System.Collections.ArrayList)(resources.GetObject("m_objGraphWindow.ScaleAxes")));
			this.m_objGraphWindow.Title = "";
			this.m_objGraphWindow.TopRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.m_objGraphWindow.ZoomInMode = false;
			this.m_objGraphWindow.ZoomOutList = ((System.Collections.ArrayList)(resources.GetObject("m_objGraphWindow.ZoomOutList")));
			this.m_objGraphWindow.MouseUp += new System.Windows.Forms.MouseEventHandler(this.m_objGraphWindow_MouseUp);
			// 
			// pnlDateTime
			// 
			this.pnlDateTime.AccessibleDescription = null;
			this.pnlDateTime.AccessibleName = null;
			resources.ApplyResources(this.pnlDateTime, "pnlDateTime");
			this.pnlDateTime.BackColor = System.Drawing.Color.LightSteelBlue;
			this.pnlDateTime.Controls.Add(this.dtpEnd);
			this.pnlDateTime.Controls.Add(this.dtpStart);
			this.pnlDateTime.Controls.Add(this.cboTimeScale);
			this.pnlDateTime.Controls.Add(this.lblTimeScale);
			this.pnlDateTime.Controls.Add(this.lblEnd);
			this.pnlDateTime.Controls.Add(this.lblStart);
			this.pnlDateTime.Font = null;
			this.pnlDateTime.Name = "pnlDateTime";
			// 
			// dgLegend
			// 
			this.dgLegend.AccessibleDescription = null;
			this.dgLegend.AccessibleName = null;
			this.dgLegend.AllowSorting = false;
			resources.ApplyResources(this.dgLegend, "dgLegend");
			this.dgLegend.BackgroundColor = System.Drawing.Color.White;
			this.dgLegend.BackgroundImage = null;
			this.dgLegend.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dgLegend.CaptionBackColor = System.Drawing.Color.White;
			this.dgLegend.CaptionFont = null;
			this.dgLegend.CaptionForeColor = System.Drawing.Color.Black;
			this.dgLegend.CaptionVisible = false;
			this.dgLegend.DataMember = "";
			this.dgLegend.Font = null;
			this.dgLegend.GridLineColor = System.Drawing.Color.Black;
			this.dgLegend.HeaderBackColor = System.Drawing.Color.White;
			this.dgLegend.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgLegend.Name = "dgLegend";
			this.dgLegend.ReadOnly = true;
			this.dgLegend.RowHeadersVisible = false;
			this.dgLegend.SelectedIndex = -1;
			this.dgLegend.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dgLegend_MouseDown);
			this.dgLegend.Click += new System.EventHandler(this.dgLegend_Click);
			// 
			// GraphControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.BackgroundImage = null;
			this.Controls.Add(this.pnlGraph);
			this.Controls.Add(this.splGraph);
			this.Controls.Add(this.dgLegend);
			this.Controls.Add(this.pnlBack);
			this.Controls.Add(this.pnlDateTime);
			this.Name = "GraphControl";
			this.Load += new System.EventHandler(this.GraphControl_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.GraphControl_Closing);
			this.Resize += new System.EventHandler(this.GraphControl_Resize);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GraphControl_KeyDown);
			this.pnlBack.ResumeLayout(false);
			this.pnlGraph.ResumeLayout(false);
			this.pnlDateTime.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgLegend)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		#region Interface methods

		/// <summary>
		/// The host gets back the plug-in that created this form.
		/// </summary>
		IPlugBI IPlugInForm.SourcePlugIn { get { return m_objSourcePlugIn; } }
		/// <summary>
		/// The form stays open after creation.
		/// </summary>
		bool IPlugInForm.CloseAfterCreate {get { return false; }}

		/// <summary>
		/// Builds new right-aligned panels and carries their current text over. Each width is
		/// measured with a temporary StatusBar's font: the time panel fits the "srTimeExtended"
		/// string, and the value panel fits the cursor label, the no-value marker and a units
		/// suffix. The value panel comes first in the returned array.
		/// </summary>
		PWStatusBarPanel[] IPlugInForm.StatusBarPanels
		{
			get
			{
				// This StatusBar exists only to supply a Graphics object and the default status
				// bar font for MeasureString.
				StatusBar objTempStatusBar = new StatusBar();
				Graphics g = objTempStatusBar.CreateGraphics();
				string strText = TimeStatusBarPanel.Text;
				this.TimeStatusBarPanel = new PWStatusBarPanel();
				this.TimeStatusBarPanel.AutoSize = StatusBarPanelAutoSize.Contents;
				this.TimeStatusBarPanel.Alignment = HorizontalAlignment.Right;
				this.TimeStatusBarPanel.Text = strText;
				this.TimeStatusBarPanel.Width = (int)g.MeasureString(
					resourceManager.GetString("srTimeExtended"), objTempStatusBar.Font).Width;

				strText = ValueStatusBarPanel.Text;
				this.ValueStatusBarPanel = new PWStatusBarPanel();
				this.ValueStatusBarPanel.Text = strText;
				this.ValueStatusBarPanel.AutoSize = StatusBarPanelAutoSize.Contents;
				this.ValueStatusBarPanel.Alignment = HorizontalAlignment.Right;
				this.ValueStatusBarPanel.Width = (int)g.MeasureString(String.Format(" {0} {1} ",
					resourceManager.GetString("srCurrentCursorPosition") + ": ",
					LoggingFunction.NO_VALUE) + "  litres" ,objTempStatusBar.Font).Width;

				return new PWStatusBarPanel[] {ValueStatusBarPanel, TimeStatusBarPanel};
			}
		}
		/// <summary>
		/// Builds the toolbar once, on the first read, and returns the same instance afterwards.
		/// The order of the buttons matters: ToolStripButtonClick casts a button's index to
		/// GraphToolStripButton. Zoom out starts disabled until UpdateControls sees that the graph
		/// can zoom out.
		/// </summary>
		PWToolBar[] IPlugInForm.ToolBars
		{
			get
			{
				if (m_objToolBar == null)
				{
					// Create the toolbar
					m_objToolBar = new PWToolBar();
					this.m_btnZoomInButton = new ToolStripButton();
					this.m_btnZoomOutButton = new ToolStripButton();
					this.m_btnRestoreButton = new ToolStripButton();
					this.m_btnInsertText = new ToolStripButton();
					this.m_btnCopy = new ToolStripButton();
					new System.ComponentModel.Container();

					m_objToolBar.Items.AddRange(new ToolStripButton[] {
																m_btnZoomInButton,
																m_btnZoomOutButton,
																m_btnRestoreButton,
																m_btnInsertText,
																m_btnCopy
															  });
					m_objToolBar.Dock = DockStyle.Top;
					m_objToolBar.Font = new System.Drawing.Font("Tahoma", 9F, 
						System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 
						((System.Byte)(0)));
					m_objToolBar.ImageList = imageList1;
					m_objToolBar.Location = new System.Drawing.Point(0, 0);
					m_objToolBar.Name = "tlbrGraph";
					m_objToolBar.Size = new System.Drawing.Size(0, 30);
					m_objToolBar.TabIndex = 0;

					this.m_objToolStripButtonClickEventHandler = new System.Windows.Forms.ToolStripItemClickedEventHandler(this.ToolStripButtonClick);
					m_objToolBar.ItemClicked += this.m_objToolStripButtonClickEventHandler;

					// Each ImageIndex points into imageList1 as filled in the constructor; index 0
					// is not used by any button.
					this.m_btnZoomInButton.ImageIndex = 1;
					this.m_btnZoomInButton.ToolTipText = resourceManager.GetString("srZoomIn");
					this.m_btnZoomOutButton.ImageIndex = 2;
					this.m_btnZoomOutButton.ToolTipText = resourceManager.GetString("srZoomOut");
					this.m_btnZoomOutButton.Enabled = false;
					this.m_btnRestoreButton.ImageIndex = 3;
					this.m_btnRestoreButton.ToolTipText = resourceManager.GetString("srRestoreGraph");
					this.m_btnInsertText.ImageIndex = 4;
					this.m_btnInsertText.ToolTipText = resourceManager.GetString("srInsertText");
					this.m_btnCopy.ImageIndex = 5;
					this.m_btnCopy.ToolTipText = resourceManager.GetString("srCopy");

					

					new System.Resources.ResourceManager(typeof(GraphControl));
					this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
				}

				return new PWToolBar[] { m_objToolBar };
			}
		}
		/// <summary>
		/// Calls UpdateControls, then returns null when there are no traces. Otherwise it returns
		/// one AxisControl page for the current trace's axis and one for the previous trace's axis,
		/// when each has a scale axis. A page title is the readings type (left out for
		/// TotalCumulative), then the function type, then " Axis".
		/// </summary>
		PWTabPage[] IPlugInForm.PropertyPages
		{
			get
			{
				PWTabPage[] objPWTabPages = null;
				
				UpdateControls();
				if (this.GraphWindow.GraphTraces.Count > 0)
				{
					PWTabPage ptabPWTabPage1 = null;
					PWTabPage ptabPWTabPage2 = null;
					
					ScaleAxis currentScaleAxis = this.GraphWindow.FindScaleAxis(this.GraphWindow.CurrentTrace);
					if(currentScaleAxis != null)
					{
						AxisControl axisControl1 = new AxisControl(currentScaleAxis, m_objGraphWindow);
						ptabPWTabPage1 = new PWTabPage(
							(this.GraphWindow.CurrentTrace.LoggingFunction.ReadingsType != ReadingsTypeEnum.TotalCumulative ? this.GraphWindow.CurrentTrace.LoggingFunction.ReadingsType.ToString() + " ": "") +
							this.GraphWindow.CurrentTrace.LoggingFunction.Type.ToString(false) + " Axis", ((IPlugInForm)this).SourcePlugIn, this, axisControl1);
					}
					
					currentScaleAxis = this.GraphWindow.FindScaleAxis(this.GraphWindow.PreviousTrace);
					if(currentScaleAxis != null)
					{
						AxisControl axisControl2 = new AxisControl(currentScaleAxis, m_objGraphWindow);
						ptabPWTabPage2 = new PWTabPage(
							(this.GraphWindow.PreviousTrace.LoggingFunction.ReadingsType != ReadingsTypeEnum.TotalCumulative ? this.GraphWindow.PreviousTrace.LoggingFunction.ReadingsType.ToString() + " ": "") +
							this.GraphWindow.PreviousTrace.LoggingFunction.Type.ToString(false) + " Axis", ((IPlugInForm)this).SourcePlugIn, this, axisControl2);
					}

					if(ptabPWTabPage2 != null)
					{
						objPWTabPages = new PWTabPage[] {ptabPWTabPage1, ptabPWTabPage2};
					}
					else
					{
						objPWTabPages = new PWTabPage[] {ptabPWTabPage1};
					}
				}
				return objPWTabPages;
			}
		}

		/// <summary>
		/// Commits the page's edits. If the page edits the current or previous trace's axis and the
		/// scale mode is not Manual, the restore limits are reset from that trace's data range,
		/// with the minimum pinned to 0 for FixedZero. For example, FixedZero with RangeMin 3 and
		/// RangeMax 50 gives restore limits 0 to 50. The live scale takes these limits only when
		/// ScaleChanged is set.
		/// </summary>
		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
			AxisControl axisControl = (AxisControl)e.PWTabPageControl.PropertyPageControl;
			axisControl.ApplyChanges();

			if (axisControl.ScaleAxis == this.GraphWindow.FindScaleAxis(this.GraphWindow.CurrentTraceIndex))
			{
				if (axisControl.ScaleAxis.AxisScale != AxisScale.Manual)
				{
					axisControl.ScaleAxis.RestoreScaleMax = this.GraphWindow.CurrentTrace.LoggingFunction.RangeMax;
				}
				if (axisControl.ScaleAxis.AxisScale != AxisScale.Manual)
				{
					axisControl.ScaleAxis.RestoreScaleMin = axisControl.ScaleAxis.AxisScale != AxisScale.FixedZero ? this.GraphWindow.CurrentTrace.LoggingFunction.RangeMin : 0;
				}
			}
			else if (axisControl.ScaleAxis == this.GraphWindow.FindScaleAxis(this.GraphWindow.PreviousTraceIndex))
			{
				if (axisControl.ScaleAxis.AxisScale != AxisScale.Manual)
				{
					axisControl.ScaleAxis.RestoreScaleMax = this.GraphWindow.PreviousTrace.LoggingFunction.RangeMax;
				}
				if (axisControl.ScaleAxis.AxisScale != AxisScale.Manual)
				{
					axisControl.ScaleAxis.RestoreScaleMin = axisControl.ScaleAxis.AxisScale != AxisScale.FixedZero ? this.GraphWindow.PreviousTrace.LoggingFunction.RangeMin : 0;
				}
			}
			
			// Update the chart axis scaling if necessary
			if (axisControl.ScaleChanged)
			{
				axisControl.ScaleAxis.ScaleMin = axisControl.ScaleAxis.RestoreScaleMin;
				axisControl.ScaleAxis.ScaleMax = axisControl.ScaleAxis.RestoreScaleMax;
			}
			
			m_objGraphWindow.UpdateGraph();
		}

		/// <summary>
		/// Both print and print preview are always offered; the two calls below differ only in the
		/// flag passed to PrintGraph.
		/// </summary>
		bool IPlugInFormPrinting.EnableFilePrint { get { return true; } }
		bool IPlugInFormPrinting.EnableFilePrintPreview { get { return true; } }

		void IPlugInFormPrinting.Print()
		{
			this.GraphWindow.PrintGraph(false);
		}

		void IPlugInFormPrinting.PrintPreview()
		{
			this.GraphWindow.PrintGraph(true);
		}

		/// <summary>
		/// The stored "Graph" configuration is loaded on every read. Landscape is forced only when
		/// no settings object existed before that load, so it becomes the default without
		/// overriding a later choice. The setter saves at once under the same key.
		/// </summary>
		PageSettings IPlugInFormPrinting.PrinterSettings
		{
			get 
			{
				bool blnCreateNew = m_objPageSettings == null;
				PrintHelpers.LoadPrinterConfig("Graph", ref m_objPageSettings);
				if (blnCreateNew) 
				{
					m_objPageSettings.Landscape = true;
				}

				return m_objPageSettings; 
			}
			set
			{
				m_objPageSettings = value;
				PrintHelpers.SavePrinterConfig("Graph", ref m_objPageSettings);
			}
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Turns a toolbar click into a GraphMenuItem, using the button's position in the toolbar.
		/// Copy puts the graph image on the clipboard and still raises the event, but with mniNull.
		/// Throws when no handler is subscribed.
		/// </summary>
		private void ToolStripButtonClick(System.Object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
		{
			if (m_evContextMenuItemClicked != null)
			{				
				GraphMenuItem gmiMenuItem = GraphMenuItem.mniNull;

				switch ((GraphToolStripButton)m_objToolBar.Items.IndexOf(e.ClickedItem))
				{
					case GraphToolStripButton.ZoomIn:
						gmiMenuItem = GraphMenuItem.mniZoomIn;
						break;
					case GraphToolStripButton.ZoomOut:
						gmiMenuItem = GraphMenuItem.mniZoomOut;
						break;
					case GraphToolStripButton.Restore:
						gmiMenuItem = GraphMenuItem.mniZoomRestore;
						break;
					case GraphToolStripButton.InsertText:
						gmiMenuItem = GraphMenuItem.mniInsertText;
						break;
					case GraphToolStripButton.Copy:
						// Copy the image
                        Clipboard.SetDataObject(this.GraphWindow.CopyImage());
						break;
				}
				m_evContextMenuItemClicked.Invoke(this, new ContextMenuItemClickEventArgs(gmiMenuItem));
			}
			else
			{
				throw new Exception("No ContextMenuItemClicked event set up in GraphInterface");
			}
		}

		/// <summary>
		/// Formats a queried point for the status bar. It uses the current axis's decimal places
		/// plus 2, or 2 when there is no axis; for example, 1 decimal place gives the format
		/// "0.000". The no-value marker is shown as localised text. The panels are only updated
		/// while this form is the active MDI child.
		/// </summary>
		private void OnQueryPoint(object sender, QueryPointEventArgs e)
		{
			m_LastQueryPointEventArgs = e;
			string strPointType = resourceManager.GetString("srQueryPointValue");
			m_eQueryPointType = e.QueryPointType;
			
			if (m_eQueryPointType == QueryPointType.Zoom)
			{
				strPointType = resourceManager.GetString("srCurrentCursorPosition");
			}

			ScaleAxis objScaleAxis = this.GraphWindow.FindScaleAxis(this.GraphWindow.CurrentTraceIndex);
			int iDecPlaces = objScaleAxis != null ? objScaleAxis.CurrentAutoScaleTableItem.DecimalPlaces + 2 : 2;

			string strFormat = "0";
			if (iDecPlaces > 0)
			{
				strFormat += ".";
			}

			for (int iPlace = 0; iPlace < iDecPlaces; iPlace++)
			{
				strFormat += "0";
			}

			string strTime = e.PointTime.ToString();
			string strPointData = e.PointData == LoggingFunction.NO_VALUE ? objCommonDataResourceManager.GetString("srNoValue") : 
				e.PointData.ToString(strFormat);
			DataUnitsType objUnit = cmbUnits.SelectedItem as DataUnitsType;
			string strUnitType = "";
			
			if (objUnit != null)
				strUnitType = objUnit.ToString();

			if (MdiParent.ActiveMdiChild == this)
			{
				TimeStatusBarPanel.Text = strTime;
				ValueStatusBarPanel.Text = String.Format(" {0}: {1} {2}", strPointType, strPointData, strUnitType);
			}
		}

		private void OnPostDraw(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// At the end of a rubber-band drag, asks subscribers to redraw.
		/// </summary>
		private void OnFinishTrackingRubberBand(object sender, Valmebex.GDI.TrackerRect.TrackRectEventArgs e)
		{
			if(m_evContextMenuItemClicked != null) 
			{
				m_evContextMenuItemClicked.Invoke(this, new ContextMenuItemClickEventArgs(GraphMenuItem.mniRedraw));
			}
		}

		/// <summary>
		/// Both formats are checked independently, so a drop carrying both is handled twice. A
		/// RemotePWObject whose own data is not a LoggingFunction is searched down through its
		/// children, and each logging function found is graphed against the dropped object.
		/// </summary>
		private void GraphControl_DragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(PWObject)))
			{
				// Apply notification of object selection
				this.Focus();
				PWObject objRemotePWObject = (PWObject)e.Data.GetData(typeof(PWObject));
				
				// Graph the object or objects

				GraphPWObject(objRemotePWObject);
			}

			if (e.Data.GetDataPresent(typeof(RemotePWObject)))
			{
				// Apply notification of object selection
				this.Focus();
				RemotePWObject objRemotePWObject = (RemotePWObject)e.Data.GetData(typeof(RemotePWObject));

				// Legend not being populated when a whole site is graphed (Logged data object was being held within a PWGroup)
				if (objRemotePWObject != null)
				{
					object objData = objRemotePWObject.Data(DataTypes.LoggingFunction);
					if (objData is LoggingFunction)
					{
						GraphLoggedData((LoggingFunction)objData, objRemotePWObject);
					}
					else
					{
						foreach (LoggingFunction objLoggingFunction in containedLoggingFunctions(objRemotePWObject))
						{
							GraphLoggedData(objLoggingFunction, objRemotePWObject);
						}
					}
				}
			}
		}

		/// <summary>
		/// Depth-first walk. A child whose data is a LoggingFunction is collected and its children
		/// are not visited; any other child is searched recursively. Functions come back in child
		/// order.
		/// </summary>
		private List<LoggingFunction> containedLoggingFunctions(RemotePWObject rpw)
		{
			List<LoggingFunction> loggingFunctions = new List<LoggingFunction>();

			foreach (RemotePWObject child in rpw.Children)
			{
				object oData = child.Data(DataTypes.LoggingFunction);
				if (oData is LoggingFunction)
				{
					loggingFunctions.Add((LoggingFunction)oData);
				}
				else
				{
					loggingFunctions.AddRange(containedLoggingFunctions(child));
				}
			}
			return loggingFunctions;
		}

		/// <summary>
		/// After the graph recalculates its axes, re-syncs the zoom buttons and, when they are
		/// disabled, the date pickers.
		/// </summary>
		private void objGraphWindow_PostAxisCalc(object sender, AxisCalcEventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// Converts the last queried value from the current trace's unit to the newly selected
		/// unit, and shows it again. While Initialising is set, the target unit is the trace's own
		/// unit, so no conversion happens. The conversion reads the current trace's unit before
		/// ChangeTraceUnits changes the unit of the selected legend row's trace.
		/// </summary>
		private void cmbUnits1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_LastQueryPointEventArgs != null && m_objGraphWindow.CurrentTrace != null) 
			{
				ScaleAxis objScaleAxis = this.GraphWindow.FindScaleAxis(this.GraphWindow.CurrentTraceIndex);
				int iDecPlaces = objScaleAxis != null ? objScaleAxis.CurrentAutoScaleTableItem.DecimalPlaces + 2 : 2;

				string strFormat = "0";
				if (iDecPlaces > 0)
				{
					strFormat += ".";
				}
				
				for (int iPlace = 0; iPlace < iDecPlaces; iPlace++)
				{
					strFormat += "0";
				}

				m_LastQueryPointEventArgs.PointData = DataUnitsType.ConvertUnits(m_LastQueryPointEventArgs.PointData, 
					(DataUnitsEnum)this.GraphWindow.CurrentTrace.DataUnitType,
					(DataUnitsEnum)(m_objGraphWindow.Initialising ? this.GraphWindow.CurrentTrace.DataUnitType : (DataUnitsType)cmbUnits.SelectedItem));

				string strPointData = m_LastQueryPointEventArgs.PointData.ToString(strFormat);
				DataUnitsType objUnit = cmbUnits.SelectedItem as DataUnitsType;
				string strUnitType = objUnit.ToString();

				this.ValueStatusBarPanel.Text = String.Format(" {0}: {1} {2}", 
					resourceManager.GetString(m_LastQueryPointEventArgs.QueryPointType == QueryPointType.Zoom ? "srCurrentCursorPosition" : "srQueryPointValue"),
					strPointData, strUnitType);
			}

			this.GraphWindow.ChangeTraceUnits(((LegendItem)m_arLegendItems[dgLegend.SelectedIndex]).Trace, 
				(DataUnitsEnum)((DataUnitsType)cmbUnits.SelectedItem));
			dgLegend.Invalidate();
		}

		/// <summary>
		/// If SaveLabels returns true, each trace that is not a cumulative total, not a difference
		/// and not derived, and whose TagPW is a PWObject, is sent to the database plug-in. Sites
		/// marked VirtualSite save through "savevirtualloggeddata" with the function and the
		/// "MainSite" string. A site with the key set to false is not saved. The graph, axes and
		/// legend are cleared whatever the outcome.
		/// </summary>
		private void GraphControl_Closing(object sender, CancelEventArgs e)
		{
			if (m_objGraphWindow.SaveLabels())
			{
				foreach (GraphTrace objGraphTrace in m_objGraphWindow.GraphTraces)
				{
					if (objGraphTrace.LoggingFunction.ReadingsType.ReadingsTypeEnum != ReadingsTypeEnum.TotalCumulative &&
					    objGraphTrace.LoggingFunction.ReadingsType.ReadingsTypeEnum != ReadingsTypeEnum.Difference &&
					    !objGraphTrace.LoggingFunction.IsDerived &&
					    objGraphTrace.TagPW != null &&
					    objGraphTrace.TagPW is PWObject)
					{
						if ((objGraphTrace.TagPW as PWObject).CustomValues.ContainsKey("VirtualSite"))
						{
							if ((bool)(objGraphTrace.TagPW as PWObject).CustomValues["VirtualSite"] == true)
							{
								ArrayList objArrayList = new ArrayList();
								objArrayList.Add(objGraphTrace.LoggingFunction);
								objArrayList.Add((objGraphTrace.TagPW as PWObject).CustomValues["MainSite"] as string);

								PlugCmd objSaveDataCommand = 
									new PlugCmd(((IPlugInForm)this).SourcePlugIn, "DataBase", "savevirtualloggeddata", 
										objArrayList);
								((IPlugInForm)this).SourcePlugIn.Host.Execute(objSaveDataCommand);
							}
						}
						else
						{
							PlugCmd objSaveDataCommand = 
								new PlugCmd(((IPlugInForm)this).SourcePlugIn, "DataBase", "saveloggeddata", objGraphTrace.LoggingFunction);
							((IPlugInForm)this).SourcePlugIn.Host.Execute(objSaveDataCommand);
						}
					}
				}
			}

			m_objGraphWindow.Clear();
			this.GraphWindow.ScaleAxes.Clear();
			m_arLegendItems.Clear();
		}

		/// <summary>
		/// The current trace is always shown; every other trace is hidden while the box is checked.
		/// The graph is not redrawn during initialisation.
		/// </summary>
		private void chkShowExclusively_CheckedChanged(object sender, EventArgs e)
		{
			foreach (GraphTrace objGraphTrace in m_objGraphWindow.GraphTraces)
			{
				objGraphTrace.ShowTrace = objGraphTrace == m_objGraphWindow.CurrentTrace ? true : !chkShowExclusively.Checked;
			}

			if(!m_objGraphWindow.Initialising)
			{
				m_objGraphWindow.UpdateGraph();
			}
		}

		private void GraphControl_Resize(object sender, System.EventArgs e)
		{
			// Redraw any text on the screen
			m_objGraphWindow.Invalidate();
		}

		/// <summary>
		/// If start is after end, both are moved apart by 1% of the current trace's data span,
		/// truncated to whole seconds, or by one day with no trace. For example, a 100-day span
		/// gives 1 day, and a span under 100 seconds gives zero. The loop then applies the range
		/// and redraws. If the graph's axis does not cover the requested start or end, that side is
		/// widened by one Round step and the loop tries again. Each pass pushes a ZoomOutList
		/// entry. With no trace, the loop runs once.
		/// </summary>
		private void DateTimePickerValueChanged(object sender, EventArgs e)
		{
			if (!m_bIgnoreDatePickerEvent)
			{
				if (this.dtpStart.Value > this.dtpEnd.Value)
				{
					TimeSpan tsMinDuration = this.GraphWindow.CurrentTrace != null ?
						new TimeSpan(0, 0, 0, (int)((this.GraphWindow.CurrentTrace.LoggingFunction.DataFinish - this.GraphWindow.CurrentTrace.LoggingFunction.DataStart).TotalSeconds * 0.01)) :
						TimeSpan.Zero;
					TimeSpan tsDefaultDuration = new TimeSpan(1, 0, 0, 0);
					TimeSpan tsDuration = this.GraphWindow.CurrentTrace != null ? tsMinDuration : tsDefaultDuration;
					SetDateTimePickerValue(dtpStart, this.dtpEnd.Value - tsDuration);
					SetDateTimePickerValue(dtpEnd, this.dtpStart.Value + tsDuration);
				}

				bool blnFitsDataSet = true;
				DateTime dtOriginalStart, dtOriginalEnd, dtCurrentStart, dtCurrentEnd;

				dtCurrentStart = dtpStart.Value;
				dtCurrentEnd = dtpEnd.Value;
				dtOriginalStart = dtpStart.Value;
				dtOriginalEnd = dtpEnd.Value;
				do
				{
					blnFitsDataSet = true;
					this.GraphWindow.TimeAxis.StartTime = dtCurrentStart;
					this.GraphWindow.TimeAxis.FinishTime = dtCurrentEnd;

					if (this.GraphWindow.CurrentTrace != null)
					{
						ScaleAxis objScaleAxis = this.GraphWindow.FindScaleAxis(this.GraphWindow.CurrentTrace);
						this.GraphWindow.ZoomOutList.Insert(0, new ZoomObject(
							this.GraphWindow.TimeAxis.StartTime, 
							this.GraphWindow.TimeAxis.FinishTime,
							objScaleAxis.ScaleMax, 
							objScaleAxis.ScaleMin));

						if(this.m_evContextMenuItemClicked != null) 
						{
							m_evContextMenuItemClicked.Invoke(this, new ContextMenuItemClickEventArgs(GraphMenuItem.mniRedraw));
						}

						this.GraphWindow.Refresh();

						if (dtOriginalStart < this.GraphWindow.TimeAxis.StartTime)
						{
							dtCurrentStart -= TimeSpan.FromSeconds((int)this.GraphWindow.TimeAxis.CurrentAutoScaleTableItem.Round);
							blnFitsDataSet = false;
						}

						if (this.GraphWindow.TimeAxis.FinishTime < dtOriginalEnd)
						{
							dtCurrentEnd += TimeSpan.FromSeconds((int)this.GraphWindow.TimeAxis.CurrentAutoScaleTableItem.Round);
							blnFitsDataSet = false;
						}
					}
				} while (!blnFitsDataSet);

				m_objGraphWindow.UpdateGraph();
				dgLegend.Invalidate();
			}
		}

		/// <summary>
		/// When the user enters either picker, its bounds are set so that start and end stay at
		/// least one minute apart.
		/// </summary>
		private void dtpStartEnd_Enter(object sender, EventArgs e)
		{
			this.dtpStart.MaxDate = this.dtpEnd.Value.AddMinutes(-1);
			this.dtpEnd.MinDate = this.dtpStart.Value.AddMinutes(1);
		}

		/// <summary>
		/// Wires KeyDown on every child control, so Delete reaches GraphControl_KeyDown wherever
		/// focus is. The form is widened on screens over 800 pixels wide and made shorter
		/// otherwise. Initialising is cleared last; the designer set it true.
		/// </summary>
		private void GraphControl_Load(object sender, EventArgs e)
		{
			FormUtilities.RecursiveEventAssign(this, "KeyDown", new KeyEventHandler(this.GraphControl_KeyDown));
			
			// Screen does not adjust size to better suite screen resolution
			if (Screen.PrimaryScreen.Bounds.Width > 800)
			{
				this.Width += 100;
			}
			else
			{
				this.Height -= 100;
			}

			this.GraphWindow.PanEvent += new PanEventHandler(GraphWindow_PanEvent);
			m_objGraphWindow.Initialising = false;
		}

		/// <summary>
		/// Delete removes the focused resizeable text box from the graph's list and disposes it.
		/// Nothing happens if none has focus.
		/// </summary>
		private void GraphControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				if (ResizeableControl.FocusedResizeableControl != null)
				{
					ResizeableControl objResizeableControl = ResizeableControl.FocusedResizeableControl;
					this.GraphWindow.ResizeableTextControlList.Remove(objResizeableControl);
					objResizeableControl.Dispose();
				}
			}
		}

		/// <summary>
		/// The pickers are editable only when the last item is chosen; PopulateTimeScaleCombo
		/// always adds User defined last. The pickers are set from the axis through
		/// SetDateTimePickerValue, so DateTimePickerValueChanged ignores these changes. ZoomRestore
		/// also calls this handler, with null arguments.
		/// </summary>
		private void cboTimeScale_SelectedIndexChanged(object sender, EventArgs e)
		{
            m_objGraphWindow.SetGraphRange(((RangeObject)cboTimeScale.SelectedItem).Range,
                (m_objGraphWindow.CurrentGraphMode != GraphWindow.GraphMode.Normal));
			dtpStart.Enabled = cboTimeScale.SelectedIndex == cboTimeScale.Items.Count - 1;
			dtpEnd.Enabled = dtpStart.Enabled;

			SetDateTimePickerValue(dtpStart, m_objGraphWindow.TimeAxis.StartTime);
			SetDateTimePickerValue(dtpEnd, m_objGraphWindow.TimeAxis.FinishTime);

			dgLegend.Invalidate();
			this.GraphWindow.UpdateGraph();
		}

		/// <summary>
		/// Shifts the picker limits by the pan amount, except when they sit at or beyond the 2099
		/// and 1900 sentinels. In Compare mode, a left or right pan rebuilds the difference trace
		/// for the new window.
		/// </summary>
		private void GraphWindow_PanEvent(object sender, PanEventArgs e)
		{
			if (dtpStart.MaxDate < new DateTime(2099, 1, 1))
			{
				dtpStart.MaxDate = dtpStart.MaxDate + e.DeltaTime;
			}
			
			if (dtpEnd.MinDate > new DateTime(1900, 1, 1))
			{
				dtpEnd.MinDate = dtpEnd.MinDate + e.DeltaTime;
			}

			if (e.PanDirection == PanDirection.pdLeft || e.PanDirection == PanDirection.pdRight)
			{
				if (m_objGraphWindow.CurrentGraphMode == GraphWindow.GraphMode.Compare)
				{
					CreateCompareTrace();
				}
			}
		}

		/// <summary>
		/// Acts only for a derived current trace and only when the change came from the user. For
		/// an EventData origin, the channel is the last word of FullDescription that contains a
		/// digit. For example, "Channel 2 Avg" gives "2". Setting i to -1 ends the outer scan. For
		/// any other origin, the trace plotting that origin is rebuilt, with a channel taken from
		/// its name.
		/// </summary>
		private void cboInterval_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.GraphWindow.CurrentTrace.LoggingFunction.IsDerived && m_bUpdateIntervalCombo)
			{
				TimeSpan tsInterval = (cboInterval.SelectedItem as ReadingInterval).GetTimeSpan();

				if (this.GraphWindow.CurrentTrace.LoggingFunction.DerivedDataOrigin is EventData)
				{
					string[] strPartNames = this.GraphWindow.CurrentTrace.LoggingFunction.FullDescription.Split(new char[] {' '});
					string strChannel = "";
					for(int i = strPartNames.Length - 1;i >= 0;i--)
					{
						string strPart = strPartNames[i];
						for (int j = 0;j < strPart.Length;j++)
						{
							char ch = strPart[j];
							if (Char.IsDigit(ch))
							{
								strChannel = strPartNames[i];
								i = - 1;
								break;
							}
						}
					}
					ChangeIntervalForDerivedAverageData(this.GraphWindow.CurrentTrace, tsInterval, strChannel);
				}
				else if (this.GraphWindow.CurrentTrace.LoggingFunction.DerivedDataOrigin != null)
				{
					foreach (GraphTrace objGraphTrace in this.GraphWindow.GraphTraces)
					{
						if (objGraphTrace.LoggingFunction == this.GraphWindow.CurrentTrace.LoggingFunction.DerivedDataOrigin)
						{
							string strChannelNo = DataBase.GetChannelNumberFromDescription(objGraphTrace.LoggingFunction.Name);
							ChangeIntervalForDerivedAverageData(objGraphTrace, tsInterval, strChannelNo);
						}
					}
				}
			}
		}

		/// <summary>
		/// Saves the current trace's data. The button is enabled only for derived traces that have
		/// an origin.
		/// </summary>
		private void btnSaveData_Click(object sender, EventArgs e)
		{
			((IPlugInForm)this).SourcePlugIn.Host.Execute(new PlugCmd(((IPlugInForm)this).SourcePlugIn, 
				"DataBase", "saveloggeddata", this.GraphWindow.CurrentTrace.LoggingFunction));
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Works only in Normal mode, and ignores a null function or one whose DataStart is
		/// MinValue. A function whose long description matches an existing trace is not added
		/// again. With trace thickness on, no more than four traces are allowed, and the warning
		/// appears only while the count is exactly 4. The legend is unbound and Initialising is set
		/// while the trace is added. The time scale combo is rebuilt, because the new data can
		/// change the scale range.
		/// </summary>
		public void GraphLoggedData(LoggingFunction objLoggingFunction, BasePWObject pw)
		{
			if (m_objGraphWindow.CurrentGraphMode != GraphWindow.GraphMode.Normal)
			{
				return;
			}

			if (objLoggingFunction != null && objLoggingFunction.DataStart != DateTime.MinValue)
			{
				GraphTrace objExistingTrace = null;

				m_iNewTracesAttempted++;

				// Do not create a new trace if this site is already graphed
				foreach(GraphTrace objThisTrace in m_objGraphWindow.GraphTraces)
				{
					if (objThisTrace.LongTraceDescription == GraphTrace.CreateTraceDescription(objLoggingFunction, true))
					{
						objExistingTrace = objThisTrace;
						break;
					}
				}

				if (objExistingTrace == null)
				{
					if ((m_objSourcePlugIn as GraphInterface).UseTraceThickness && m_objGraphWindow.GraphTraces.Count >= 4)
					{
						if (m_objGraphWindow.GraphTraces.Count == 4)
                            MessageBox.Show(resourceManager.GetString("srThicknessWarning"));
					}
					else
					{
						this.dgLegend.SetDataBinding(null, string.Empty);
						m_objGraphWindow.Initialising = true;
						GraphTrace objGraphTrace = m_objGraphWindow.AddTrace(objLoggingFunction, (m_objSourcePlugIn as GraphInterface).UseTraceThickness);
						objGraphTrace.TagPW = pw.GetAssociatedSite();
						LegendItem objLegendItem = new LegendItem(objGraphTrace);
						PopulateTimeScaleCombo();
						this.cboTimeScale.SelectedIndex = TimeScaleIndex();
						this.m_arLegendItems.Add(objLegendItem);
						m_objGraphWindow.Initialising = false;
						this.dgLegend.SetDataBinding(this.m_arLegendItems, string.Empty);
						this.dgLegend.SelectedIndex = this.m_arLegendItems.Count - 1;
					}
				}
				// Overlay needs exactly one trace.
				btnOverlay.Enabled = m_objGraphWindow.GraphTraces.Count == 1;
			}
		}

		/// <summary>
		/// The recursion feeds logged data back into this form through the host. Afterwards the
		/// exclusive view is switched off and the legend is rebuilt from the graph's traces.
		/// </summary>
		public void GraphPWObject(PWObject a_objPWObject)
		{
			m_iNewTracesAttempted = 0;

			// First time through, we need to raise logged data events for all logged data contained within the object
			DataBase.RecurseLoggedData(((IPlugInForm)this).SourcePlugIn.Host, a_objPWObject, "Graph", GraphWindow.GetEventType(a_objPWObject));

			chkShowExclusively.Checked = false;
			this.FillLegend();
			this.GraphWindow.Invalidate();
		}

		/// <summary>
		/// The grid is unbound before the list is cleared and bound again afterwards, so it picks
		/// up the now empty list.
		/// </summary>
		public void ClearLegend()
		{
			this.dgLegend.SetDataBinding(null, string.Empty);
			this.m_arLegendItems.Clear();
			this.dgLegend.SetDataBinding(this.m_arLegendItems, string.Empty);
			dgLegend.Invalidate();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Rebuilds the legend in the order of GraphTraces, so row i holds GraphTraces[i] right
		/// after this call.
		/// </summary>
		internal void FillLegend()
		{
			this.dgLegend.SetDataBinding(null, string.Empty);
			this.m_arLegendItems.Clear();
			
			foreach (GraphTrace objGraphTrace in m_objGraphWindow.GraphTraces)
			{
				this.m_arLegendItems.Add(new LegendItem(objGraphTrace));
			}
			
			this.dgLegend.SetDataBinding(this.m_arLegendItems, string.Empty);
		}

		/// <summary>
		/// Every legend column calls this to colour its row text with the trace colour. A row past
		/// the end of the list, or any exception, gives black.
		/// </summary>
		private Color GetRowColor(int row)
		{
			try
			{
				if (this.m_arLegendItems.Count > row)
				{
					return ((LegendItem)this.m_arLegendItems[row]).GetTraceColor();
				}
				else
				{
					return Color.Black;
				}
			}
			catch
			{
				return Color.Black;
			}
		}

		/// <summary>
		/// The MappingName "ArrayList" makes the style apply when the grid is bound to an
		/// ArrayList, as m_arLegendItems is. Each column's MappingName names a LegendItem property.
		/// The Total column is added only when ADSUtilities.IsADSVersion returns false; otherwise
		/// it is configured but never shown.
		/// </summary>
		private void SetupDataGrid()
		{
			this.dgLegend.SelectedIndexChanged += new EventHandler(this.dgLegend_SelectedIndexChanged);

			// Set up the column style
			this.grdStyle = new System.Windows.Forms.DataGridTableStyle();

			this.grdStyle.GridColumnStyles.Clear();
			this.grdStyle.ReadOnly = true;
			this.grdStyle.RowHeadersVisible = false;
			this.grdStyle.HeaderBackColor = Color.White;
			this.grdStyle.GridLineColor = Color.Black;
			this.grdStyle.MappingName = "ArrayList";

			m_grdNameColumn = new DataGridColorTextColumn(new delGetRowColor(this.GetRowColor), true); 
			m_grdUnitsColumn = new DataGridColorTextColumn(new delGetRowColor(this.GetRowColor), false);
			m_grdMinColumn = new DataGridColorTextColumn(new delGetRowColor(this.GetRowColor), false);
			m_grdMaxColumn = new DataGridColorTextColumn(new delGetRowColor(this.GetRowColor), false);
			m_grdAvgColumn = new DataGridColorTextColumn(new delGetRowColor(this.GetRowColor), false);				
			m_grdTotalColumn = new DataGridColorTextColumn(new delGetRowColor(this.GetRowColor), false);				

			((System.ComponentModel.ISupportInitialize)(this.dgLegend)).BeginInit();
			this.SuspendLayout();

			this.dgLegend.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																			   this.grdStyle});
			this.grdStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																									// Name
																									// Units
																									// Min
																									// Max
																									// Avg
																									this.m_grdNameColumn,
																									this.m_grdUnitsColumn,					
																									this.m_grdMinColumn,						
																									this.m_grdMaxColumn,						
																									this.m_grdAvgColumn});
			if (!ADSUtilities.IsADSVersion())
			{
				this.grdStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																									this.m_grdTotalColumn});
			}
			this.grdStyle.DataGrid = this.dgLegend;

			this.m_grdNameColumn.MappingName = "Name";
			this.m_grdNameColumn.HeaderText = resourceManager.GetString("srLegend");
			this.m_grdNameColumn.Width = 300;
			this.m_grdUnitsColumn.MappingName = "Units";
			this.m_grdUnitsColumn.HeaderText = resourceManager.GetString("srUnits");
			this.m_grdUnitsColumn.Width = 60;
			this.m_grdMinColumn.MappingName = "Min";
			this.m_grdMinColumn.HeaderText = resourceManager.GetString("srMin");
			this.m_grdMinColumn.Width = 60;
			this.m_grdMaxColumn.MappingName = "Max";
			this.m_grdMaxColumn.HeaderText = resourceManager.GetString("srMax");
			this.m_grdMaxColumn.Width = 60;
			this.m_grdAvgColumn.MappingName = "Average";
			this.m_grdAvgColumn.HeaderText = resourceManager.GetString("srAverage");
			this.m_grdAvgColumn.Width = 60;
			this.m_grdTotalColumn.MappingName = "Total";
			this.m_grdTotalColumn.HeaderText = resourceManager.GetString("srTotal");
			this.m_grdTotalColumn.Width = 100;
			((System.ComponentModel.ISupportInitialize)(this.dgLegend)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Rebuilds the menu every time it opens, with localised text and three separators. It
		/// records the click position first so ContextMenu_Click can send it. Zoom in is checked in
		/// zoom-in mode, and zoom out is enabled only when the graph can zoom out.
		/// </summary>
		private void m_objContextMenu_Popup(object sender, EventArgs e)
		{
			m_ptContextMenuMouseClick = Control.MousePosition;
			
			int count = 0;
			m_objGraphContext.MenuItems.Clear();
			
			// The context menu is created on the fly to make it easier to modify on international versions
			m_objGraphContext.MenuItems.Add(count++, m_mniZoomIn = new MenuItem(resourceManager.GetString("srZoomIn"), 
				new EventHandler(this.ContextMenu_Click)));
			m_objGraphContext.MenuItems.Add(count++, m_mniZoomOut = new MenuItem(resourceManager.GetString("srZoomOut"), 
				new EventHandler(this.ContextMenu_Click)));
			m_objGraphContext.MenuItems.Add(count++, m_mniZoomRestore = new MenuItem(resourceManager.GetString("srRestore"), 
				new EventHandler(this.ContextMenu_Click)));
			m_objGraphContext.MenuItems.Add(count++, new MenuItem("-"));
			m_objGraphContext.MenuItems.Add(count++, m_mniInsertText = new MenuItem(resourceManager.GetString("srInsertText"), 
				new EventHandler(this.ContextMenu_Click)));
			m_objGraphContext.MenuItems.Add(count++, new MenuItem("-"));
			m_objGraphContext.MenuItems.Add(count++, m_mniPrint = new MenuItem(resourceManager.GetString("srPrint"),
				new EventHandler(this.ContextMenu_Click)));
			m_objGraphContext.MenuItems.Add(count++, m_mniPrintPreview = new MenuItem(resourceManager.GetString("srPrintPreview"), 
				new EventHandler(this.ContextMenu_Click)));
			m_objGraphContext.MenuItems.Add(count++, new MenuItem("-"));
			m_objGraphContext.MenuItems.Add(count++, m_mniProperties = new MenuItem(resourceManager.GetString("srProperties"),
				new EventHandler(this.ContextMenu_Click)));

			m_mniZoomIn.Checked = m_objGraphWindow.ZoomInMode;
			m_mniZoomOut.Enabled = m_objGraphWindow.CanZoomOut;
		}

		/// <summary>
		/// Finds the clicked item by comparing references with the items built in the last popup.
		/// Unlike toolbar clicks, having no subscriber is silently ignored.
		/// </summary>
		private void ContextMenu_Click(object sender, EventArgs e)
		{
			GraphMenuItem gmiMenuItem = GraphMenuItem.mniNull;
			
			// Work out what was clicked
			if (sender == m_mniZoomIn) gmiMenuItem = GraphMenuItem.mniZoomIn;
			else if (sender == m_mniZoomOut) gmiMenuItem = GraphMenuItem.mniZoomOut;
			else if (sender == m_mniZoomRestore) gmiMenuItem = GraphMenuItem.mniZoomRestore;
			else if (sender == m_mniInsertText) gmiMenuItem = GraphMenuItem.mniInsertText;
			else if (sender == m_mniPrint) gmiMenuItem = GraphMenuItem.mniPrint;
			else if (sender == m_mniPrintPreview) gmiMenuItem = GraphMenuItem.mniPrintPreview;
			else if (sender == m_mniProperties) gmiMenuItem = GraphMenuItem.mniFileProperties;

			if (m_evContextMenuItemClicked != null)
			{
				m_evContextMenuItemClicked.Invoke(this, new ContextMenuItemClickEventArgs(gmiMenuItem, m_ptContextMenuMouseClick));
			}
		}

		/// <summary>
		/// Maps the trace's function type to an event block type; any other type throws. It
		/// rebuilds the function from its EventData origin at the new interval. Traces derived from
		/// the old function are collected before it is replaced, because they are found by
		/// comparing against that old function. Each of them becomes a cumulative total of the new
		/// function in its own units, linked back to the new function, and has its axis refitted.
		/// </summary>
		private void ChangeIntervalForDerivedAverageData(GraphTrace objGraphTrace, TimeSpan tsInterval, string strChannel)
		{
			EventDataBlockTypes dbtBlockType = 0;
			
			switch(objGraphTrace.LoggingFunction.Type.LoggingFunctionEnum)
			{
				case LoggingFunctionEnum.StackLoggedEventData:
					dbtBlockType = EventDataBlockTypes.CMF3000;
					break;
				case LoggingFunctionEnum.InputLoggedEventData:
					dbtBlockType = EventDataBlockTypes.CMFInput;
					break;
				default:
					throw new Exception("Unknown derived type");
			}

			DataBase objDatabase = ((IPlugInForm)this).SourcePlugIn.Host.GetAppInfo().Database as DataBase;
			objDatabase.FindObject(objGraphTrace.LoggingFunction.SiteName, ObjectType.LoggingFunction, null, false);
			LoggingFunction objLoggingFunction = (objGraphTrace.LoggingFunction.DerivedDataOrigin as EventData).CreateDerivedLoggingFunction(tsInterval, dbtBlockType, strChannel);

			ArrayList arAttachedTraces = new ArrayList();
			foreach (GraphTrace objChildTrace in this.GraphWindow.GraphTraces)
			{
				if (objChildTrace.LoggingFunction.DerivedDataOrigin == objGraphTrace.LoggingFunction)
				{
					arAttachedTraces.Add(objChildTrace);
				}
			}

			objGraphTrace.LoggingFunction = objLoggingFunction;
			foreach (GraphTrace objChildTrace in arAttachedTraces)
			{
				objChildTrace.LoggingFunction = objLoggingFunction.CreateDerivedCumulativeTotalLoggingFunction(objLoggingFunction.DataInterval, 
					(DataUnitsEnum)objChildTrace.LoggingFunction.DataUnits);
				objChildTrace.LoggingFunction.DerivedDataOrigin = objLoggingFunction;
				this.GraphWindow.AdjustAxisToFitTrace(objChildTrace, false);
			}
			
			this.GraphWindow.AdjustAxisToFitTrace(objGraphTrace, true);
		}

		/// <summary>
		/// After the graph restores, the time scale handler re-applies the selected range and
		/// re-syncs the pickers and legend.
		/// </summary>
		public void ZoomRestore()
		{
			m_objGraphWindow.RestoreGraph();
			cboTimeScale_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// Full data set and last 24 hours are always offered. Last 7 days appears when the scale
		/// range is over a day, and last month when it is over seven days. User defined always
		/// comes last. For example, a 3-day range gives four items, with User defined at index 3.
		/// </summary>
		private void PopulateTimeScaleCombo()
		{
			cboTimeScale.Items.Clear();
			cboTimeScale.ValueMember = "GraphRange";
			cboTimeScale.Items.Add(new RangeObject(GraphRange.grFullDataSet, resourceManager.GetString("srFullDataSet")));
			cboTimeScale.Items.Add(new RangeObject(GraphRange.gr24Hours, resourceManager.GetString("srLast24Hours")));
			if (TimeSpan.FromSeconds((int)m_objGraphWindow.TimeAxis.ScaleRange) > TimeSpan.FromDays(1))
			{
				cboTimeScale.Items.Add(new RangeObject(GraphRange.gr7Days, resourceManager.GetString("srLast7Days")));
			}
			if (TimeSpan.FromSeconds((int)m_objGraphWindow.TimeAxis.ScaleRange) > TimeSpan.FromDays(7))
			{
				cboTimeScale.Items.Add(new RangeObject(GraphRange.gr1Month, resourceManager.GetString("srLastMonth")));
			}
			cboTimeScale.Items.Add(new RangeObject(GraphRange.grUserDefined, resourceManager.GetString("srUserDefined")));
		}

		/// <summary>
		/// The position in cboTimeScale of the graph's range: the 7-day and month items are only
		/// there for longer data, so it is looked up. The first item when the range is not there.
		/// </summary>
		private int TimeScaleIndex()
		{
			for (int i = 0; i < cboTimeScale.Items.Count; i++)
			{
				if (((RangeObject)cboTimeScale.Items[i]).Range == m_objGraphWindow.GraphRange)
					return i;
			}
			return 0;
		}

		/// <summary>
		/// The bounds are widened for a moment so a value outside the limits set by
		/// dtpStartEnd_Enter can be assigned without the picker rejecting it. The old limits are
		/// then put back. The flag keeps DateTimePickerValueChanged from reacting.
		/// </summary>
		private void SetDateTimePickerValue(DateTimePicker dtpControl, DateTime dtValue)
		{
			m_bIgnoreDatePickerEvent = true;
			DateTime dtMinDate = dtpControl.MinDate;
			DateTime dtMaxDate = dtpControl.MaxDate;
			dtpControl.MaxDate = DateTimePicker.MaxDateTime;
			dtpControl.MinDate = DateTimePicker.MinDateTime;
			dtpControl.Value = dtValue;
			dtpControl.MinDate = dtMinDate;
			dtpControl.MaxDate = dtMaxDate;
			m_bIgnoreDatePickerEvent = false;
		}

		/// <summary>
		/// The toolbar buttons stay null until the host first reads ToolBars. The pickers are
		/// copied from the axis only while disabled, so a range the user is typing in User defined
		/// mode is not overwritten.
		/// </summary>
		public void UpdateControls()
		{
			if (m_btnZoomInButton != null) m_btnZoomInButton.Checked = this.GraphWindow.ZoomInMode;
			if (m_btnZoomOutButton != null) m_btnZoomOutButton.Enabled = this.GraphWindow.CanZoomOut;
			if (!dtpStart.Enabled)
			{
				SetDateTimePickerValue(dtpStart, this.GraphWindow.TimeAxis.StartTime);
				SetDateTimePickerValue(dtpEnd, this.GraphWindow.TimeAxis.FinishTime);
			}

			dgLegend.Invalidate();
		}

		/// <summary>
		/// Works only with a single trace. It switches to Overlay mode and adds a second time axis
		/// coloured like the first trace. It then plots the same logging function again against
		/// time axis 1, adds a legend row and selects it. The time scale is set back to the graph's
		/// current range, or to the first item, and Compare is enabled. Exceptions are caught and
		/// dropped.
		/// </summary>
		private void btnOverlay_Click(object sender, EventArgs e)
		{
			try
			{
				// First, copy the only displayed trace.  
				m_objGraphWindow.Invalidate();
				if (m_objGraphWindow.GraphTraces.Count == 1)
				{
					m_objGraphWindow.CurrentGraphMode = GraphWindow.GraphMode.Overlay;

					// Add a new trace the same as the first
					GraphTrace ctCopied = (GraphTrace)(this.GraphWindow.GraphTraces[0] as GraphTrace).Clone();
					m_objGraphWindow.AddTimeAxis(ctCopied.TracePen.Color);
					ctCopied = this.GraphWindow.AddTrace(ctCopied.LoggingFunction, 1, false, (m_objSourcePlugIn as GraphInterface).UseTraceThickness);

					dgLegend.SetDataBinding(null, string.Empty);
					m_arLegendItems.Add(new LegendItem(ctCopied));
					dgLegend.SetDataBinding(m_arLegendItems, string.Empty);
					PopulateTimeScaleCombo();
					if (m_arLegendItems.Count > 0)
					{
						dgLegend.SelectedIndex = m_arLegendItems.Count - 1;
					}
					RangeObject objCurrentRange = null;
					foreach (RangeObject objRange in cboTimeScale.Items)
					{
						if (objRange.Range == m_objGraphWindow.GraphRange)
						{
							objCurrentRange = objRange;
						}
					}

					if (objCurrentRange != null)
					{
						cboTimeScale.SelectedItem = objCurrentRange;
					}
					else
					{
						cboTimeScale.SelectedIndex = 0;						
					}

					btnCompare.Enabled = true;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// A right-click on a data row opens the legend menu. Remove is enabled only in Normal
		/// mode.
		/// </summary>
		private void dgLegend_MouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				DataGrid.HitTestInfo hti = dgLegend.HitTest(new Point(e.X, e.Y));
				if (e.Button == MouseButtons.Right && hti.Row >= 0)
				{
					mniRemove.Enabled = m_objGraphWindow.CurrentGraphMode == GraphWindow.GraphMode.Normal;
					mnuLegendContext.Show(dgLegend, new Point(e.X, e.Y));
				}
			}
			catch
			{
			}
		}

		private void dgLegend_Click(object sender, EventArgs e)
		{
		}

		private void splGraph_SplitterMoved(object sender, SplitterEventArgs e)
		{
			m_objGraphWindow.Invalidate();
		}

		/// <summary>
		/// Removes the selected legend row, then the graph's current trace. This relies on the
		/// selection handler having made that row's trace the current one. If SaveLabels returns
		/// true, that trace's data is saved first. Afterwards the selection follows the graph's
		/// current trace index, or is cleared, with the controls re-synced, when no rows remain.
		/// </summary>
		private void mniRemove_Click(object sender, EventArgs e)
		{
			int iCurrentIndex = dgLegend.SelectedIndex;
			dgLegend.SetDataBinding(null, string.Empty);
			m_arLegendItems.RemoveAt(iCurrentIndex);

			if (m_objGraphWindow.SaveLabels())
			{
				PlugCmd objSaveDataCommand = 
					new PlugCmd(((IPlugInForm)this).SourcePlugIn, "DataBase", "saveloggeddata", m_objGraphWindow.CurrentTrace.LoggingFunction);
				((IPlugInForm)this).SourcePlugIn.Host.Execute(objSaveDataCommand);
			}

			m_objGraphWindow.RemoveCurrentTrace();
			dgLegend.SetDataBinding(this.m_arLegendItems, string.Empty);
			if (m_arLegendItems.Count > 0)
			{
				dgLegend.SelectedIndex = m_objGraphWindow.CurrentTraceIndex;
			}
			else
			{
				dgLegend.SelectedIndex = -1;
				UpdateControls();
			}
			m_objGraphWindow.Invalidate();
		}

		/// <summary>
		/// Toggles the checkmark and shows or hides the minimum threshold line; the two handlers
		/// below do the same for maximum and average.
		/// </summary>
		private void mniMin_Click(object sender, EventArgs e)
		{
			mniMin.Checked = !mniMin.Checked;
			this.GraphWindow.SetThresholdValue(ThresholdType.Min, mniMin.Checked);
		}

		private void mniMax_Click(object sender, EventArgs e)
		{
			mniMax.Checked = !mniMax.Checked;
			this.GraphWindow.SetThresholdValue(ThresholdType.Max, mniMax.Checked);
		}

		private void mniAvg_Click(object sender, EventArgs e)
		{
			mniAvg.Checked = !mniAvg.Checked;
			this.GraphWindow.SetThresholdValue(ThresholdType.Average, mniAvg.Checked);
		}

		/// <summary>
		/// Hides every axis's thresholds, then makes the selected row's trace current. With an
		/// empty list, the current trace is used. The interval combo is set under
		/// m_bUpdateIntervalCombo, and the unit list under Initialising, so neither change handler
		/// acts on them. Accumulative readings widen the unit choices by treating the type as
		/// rainfall. The current trace's threshold values and visibility are then restored and
		/// copied to the menu checks.
		/// </summary>
		private void dgLegend_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (dgLegend.SelectedIndex >= 0)
			{
				ScaleAxis objScaleAxis = null;

				foreach (ScaleAxis scale in this.GraphWindow.ScaleAxes)
				{
					scale.AverageThreshold.Visible = false;
					scale.MinThreshold.Visible = false;
					scale.MaxThreshold.Visible = false;
				}

				GraphTrace objGraphTrace = null;
				if (this.m_arLegendItems.Count < 1)
				{
					// This scenario is when the user clicks on an already selected trace in the legend
					objGraphTrace = this.m_objGraphWindow.CurrentTrace;
				}
				else
				{
				objGraphTrace = ((LegendItem)this.m_arLegendItems[dgLegend.SelectedIndex]).Trace;
				}

				if (objGraphTrace != null)
				{
					m_objGraphWindow.SelectTrace(objGraphTrace);
					m_bUpdateIntervalCombo = false;
					cboInterval.Text = (new ReadingInterval(objGraphTrace.LoggingFunction.DataInterval)).ToString();
					cboInterval.Enabled = objGraphTrace.LoggingFunction.IsDerived && 
										   objGraphTrace.LoggingFunction.DerivedDataOrigin != null;
					btnSaveData.Enabled = cboInterval.Enabled;
					m_bUpdateIntervalCombo = true;
					objScaleAxis = m_objGraphWindow.FindScaleAxis(m_objGraphWindow.CurrentTraceIndex);

					
					DataUnitsEnum eDataUnits = DataUnitsEnum.Unknown;
					eDataUnits = objGraphTrace.DataUnitType.DataUnitsEnum;

					// Add as many valid conversion routes as we can.  Rainfall logging functions can be converted to and from accumulated flow units.
					LoggingFunctionEnum lfType = (LoggingFunctionEnum)objGraphTrace.LoggingFunction.Type;
					if (objGraphTrace.LoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Accumulative)
					{
						switch (objGraphTrace.LoggingFunction.Type.LoggingFunctionEnum)
						{
							// Rainfall if you can!
							case LoggingFunctionEnum.InputLoggedEventData:
								lfType = LoggingFunctionEnum.Rainfall;
								break;
							case LoggingFunctionEnum.StackLoggedEventData:
							case LoggingFunctionEnum.RainGauge:
								lfType = LoggingFunctionEnum.Rainfall_Hmm;
								break;
						}
					}

					DataUnitsType[] dutUnits = objGraphTrace.DataUnitType.GetConvertableUnits(lfType);
					
					this.m_objGraphWindow.Initialising = true;

					// Format the conversion units pulldown to work correctly
					this.cmbUnits.DataSource = dutUnits;
					this.cmbUnits.DisplayMember = "ShortDescription";
					this.cmbUnits.ValueMember = "DataUnitsEnum";
					this.cmbUnits.SelectedValue = eDataUnits;

					this.m_objGraphWindow.Initialising = false;
				}

				objScaleAxis.AverageThreshold.Value = this.GraphWindow.CurrentTrace.SelectedRangeAverage;
				objScaleAxis.MinThreshold.Value = this.GraphWindow.CurrentTrace.SelectedRangeMin;
				objScaleAxis.MaxThreshold.Value = this.GraphWindow.CurrentTrace.SelectedRangeMax;
				objScaleAxis.AverageThreshold.Visible = this.GraphWindow.CurrentTrace.ShowAverageThreshold;
				objScaleAxis.MinThreshold.Visible = this.GraphWindow.CurrentTrace.ShowMinThreshold;
				objScaleAxis.MaxThreshold.Visible = this.GraphWindow.CurrentTrace.ShowMaxThreshold;
				mniMax.Checked = (objGraphTrace != null && objScaleAxis != null) ? objScaleAxis.MaxThreshold.Visible : false;
				mniMin.Checked = (objGraphTrace != null && objScaleAxis != null) ? objScaleAxis.MinThreshold.Visible : false;
				mniAvg.Checked = (objGraphTrace != null && objScaleAxis != null) ? objScaleAxis.AverageThreshold.Visible : false;

				pnlDateTime.Enabled = objGraphTrace != null;
				pnlBack.Enabled = objGraphTrace != null;

				//If user has more then one selected trace, time scale
				//will read user defined
				if (m_objGraphWindow.GraphRange == GraphRange.grUserDefined)
				{
					cboTimeScale.SelectedIndex = TimeScaleIndex();
				}
				// Applies the exclusive-view rule again, because the current trace has changed.
				this.chkShowExclusively_CheckedChanged(null, null);
			}
		}

		/// <summary>
		/// Compare is reachable only from Overlay. The button is then disabled, and nothing here
		/// turns it back on.
		/// </summary>
		private void btnCompare_Click(object sender, EventArgs e)
		{
			if (m_objGraphWindow.CurrentGraphMode == GraphWindow.GraphMode.Overlay)
			{
				m_objGraphWindow.CurrentGraphMode = GraphWindow.GraphMode.Compare;
				CreateCompareTrace();
				btnCompare.Enabled = false;
			}
		}

		/// <summary>
		/// Drops any existing Difference trace and its legend row, then rebuilds it from
		/// GraphTraces[0] minus GraphTraces[1]. Each trace starts at its own time axis start and
		/// advances by its own interval. A sample is NO_VALUE when either reading is. The do-while
		/// loop takes at least one sample, and stops once either time passes its axis finish. For
		/// example, 00:00 to 02:00 at one hour gives three values.
		/// </summary>
		private void CreateCompareTrace()
		{
			GraphTrace objCompareTrace = null;
			LegendItem objLegendItem = null;
			
			foreach (GraphTrace objGraphTrace in m_objGraphWindow.GraphTraces)
			{
				if (objGraphTrace.LoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Difference)
				{
					objCompareTrace = objGraphTrace;
					break;
				}
			}

			// Remove any existing trace with the same flags
			if (objCompareTrace != null)
			{
				foreach (LegendItem objListLegendItem in m_arLegendItems)
				{
					if (objListLegendItem.Trace == objCompareTrace)
					{
						objLegendItem = objListLegendItem;
						break;
					}
				}
			    m_objGraphWindow.GraphTraces.Remove(objCompareTrace);
			}
			
			// Remove the trace from the legend
			if (objLegendItem != null)
			{
				m_arLegendItems.Remove(objLegendItem);
			}
			
			ArrayList arYMinusVals = new ArrayList();
			GraphTrace objFirstTrace = (GraphTrace)m_objGraphWindow.GraphTraces[0];
			GraphTrace objSecondTrace = (GraphTrace)m_objGraphWindow.GraphTraces[1];
			
			double dXval = 0;
			double dYval = 0;

			DateTime dtXAxisTime = ((TimeAxis)m_objGraphWindow.TimeAxes[objFirstTrace.TimeAxis]).StartTime;
			DateTime dtYAxisTime = ((TimeAxis)m_objGraphWindow.TimeAxes[objSecondTrace.TimeAxis]).StartTime;
			DateTime dtXAxisFinish = ((TimeAxis)m_objGraphWindow.TimeAxes[objFirstTrace.TimeAxis]).FinishTime;
			DateTime dtYAxisFinish = ((TimeAxis)m_objGraphWindow.TimeAxes[objSecondTrace.TimeAxis]).FinishTime;
			do
			{
				// The time is passed by ref, so GetReading can move it before the interval is
				// added.
				dXval = objFirstTrace.LoggingFunction.GetReading(ref dtXAxisTime, false, (DataUnitsEnum)objFirstTrace.LoggingFunction.DataUnits);
				dYval = objSecondTrace.LoggingFunction.GetReading(ref dtYAxisTime, false, (DataUnitsEnum)objSecondTrace.LoggingFunction.DataUnits);
				double dResult = 0;

				if (dXval == LoggingFunction.NO_VALUE || dYval == LoggingFunction.NO_VALUE)
				{
					dResult = LoggingFunction.NO_VALUE;
				}
				else
				{
					dResult = (dXval - dYval);
				}
				arYMinusVals.Add(dResult);
				dtXAxisTime = dtXAxisTime.Add(objFirstTrace.LoggingFunction.DataInterval);
				dtYAxisTime = dtYAxisTime.Add(objSecondTrace.LoggingFunction.DataInterval);
			} while (dtXAxisTime <= dtXAxisFinish && dtYAxisTime <= dtYAxisFinish);

			LoggingFunction objCompareFunction = 
				new LoggingFunction(objFirstTrace.LoggingFunction.Name, objFirstTrace.LoggingFunction.SiteName, 
				objFirstTrace.LoggingFunction.Type.LoggingFunctionEnum, ReadingsTypeEnum.Difference, 
				objFirstTrace.LoggingFunction.DataUnits.DataUnitsEnum, 
				objFirstTrace.LoggingFunction.DataInterval);

			// The difference block starts at the first trace's axis start and takes its units and
			// interval.
			objCompareFunction.AddLoggedDataBlock(((TimeAxis)m_objGraphWindow.TimeAxes[objFirstTrace.TimeAxis]).StartTime, 
				arYMinusVals, objFirstTrace.LoggingFunction.DataUnits.DataUnitsEnum, new bool[0] {});
			GraphTrace objCompareGraphTrace = 
				new GraphTrace(objCompareFunction, new Pen(new SolidBrush(Color.Green), 1), 0);
			m_objGraphWindow.GraphTraces.Add(objCompareGraphTrace);
			m_objGraphWindow.AdjustAxisToFitTrace(objCompareGraphTrace);
			dgLegend.SetDataBinding(null, string.Empty);
			
			LegendItem objNewLegendItem = new LegendItem(objCompareGraphTrace);
			m_arLegendItems.Add(objNewLegendItem);

			dgLegend.SetDataBinding(this.m_arLegendItems, string.Empty);
			m_objGraphWindow.Invalidate();
			dgLegend.SelectedIndex = m_arLegendItems.IndexOf(objNewLegendItem);
			dgLegend.Invalidate();
		}

		/// <summary>
		/// Repaints the legend after any mouse release on the graph, so its values follow zoom and
		/// selection.
		/// </summary>
		private void m_objGraphWindow_MouseUp(object sender, MouseEventArgs e)
		{
			dgLegend.Invalidate();
		}

		#endregion

	}
}
