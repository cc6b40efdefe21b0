using System;
namespace DalleRex.Graph
{
	/// <summary>
	/// Represents the GraphWindow control.
	/// </summary>
	public class GraphWindow:System.Windows.Forms.Control 
	{
		#region Class Data
		private const double ZOOM_FACTOR = 0.2;
		private const int MAX_TRACES_IN_LEGEND = 5;
		private const int TITLE_FONT_HEIGHT = 14;
		private const int AXIS_FONT_HEIGHT = 8;
		private const int ZOOM_CURSOR_OFFSET_X = 13;
		private const int ZOOM_CURSOR_OFFSET_Y = 14;
		private bool m_blnInitialising;
		private string m_GraphTitle = "";
		private System.Drawing.SolidBrush m_TitleBrush = new System.Drawing.SolidBrush( System.Drawing.Color.Black );
		private System.Drawing.Rectangle m_objLeftRect = new System.Drawing.Rectangle(0, 0, 0, 0);
		private System.Drawing.Rectangle m_objRightRect = new System.Drawing.Rectangle(0, 0, 0, 0);
		private System.Drawing.Rectangle m_objTopRect = new System.Drawing.Rectangle(0, 0, 0, 0);
		private System.Drawing.Rectangle m_objBottomRect = new System.Drawing.Rectangle(0, 0, 0, 0);
		public Valmebex.GDI.TrackerRect m_objTrackerRect = new Valmebex.GDI.TrackerRect(ZOOM_CURSOR_OFFSET_X, ZOOM_CURSOR_OFFSET_Y);
		private RectTracker m_rtLabelTracker;
		public System.Collections.ArrayList ResizeableTextControlList = new System.Collections.ArrayList();
		/// <summary>
		/// Contains all <see cref="GraphTrace"/>s associated with this instance.
		/// </summary>
		private System.Collections.ArrayList m_Traces = new System.Collections.ArrayList();
		/// <summary>
		/// Contains all <see cref="ScaleAxis"/> associated with this instance.
		/// </summary>
		private System.Collections.ArrayList m_ScaleAxis = new System.Collections.ArrayList();
		/// <summary>
		/// Contains all <see cref="TimeAxis"/> associated with this instance.
		/// </summary>
		private System.Collections.ArrayList m_TimeAxes = new System.Collections.ArrayList();
		/// <summary>
		/// Contains list of past zoom areas.
		/// </summary>
		private System.Collections.ArrayList m_ZoomOutList = new System.Collections.ArrayList();
		/// <summary>
		/// Specifies the colours to use, in order of appearance, in the legend 
		/// for all graphs associated with this instance.
		/// </summary>
		private System.Drawing.Color[] DefaultTraceColors = new System.Drawing.Color[] 
				{ System.Drawing.Color.Red,
				System.Drawing.Color.Blue,
				System.Drawing.Color.Green,
				System.Drawing.Color.Orange,
				System.Drawing.Color.Violet,
				System.Drawing.Color.Gold,
				System.Drawing.Color.Peru,
				System.Drawing.Color.DarkRed,
				System.Drawing.Color.Navy,
				System.Drawing.Color.LimeGreen,
				System.Drawing.Color.Coral,
				System.Drawing.Color.Purple,
				System.Drawing.Color.YellowGreen,
				System.Drawing.Color.SandyBrown,
				System.Drawing.Color.Crimson,
				System.Drawing.Color.Cyan,
				System.Drawing.Color.DarkGreen,
				System.Drawing.Color.DarkOrange,
				System.Drawing.Color.BlueViolet,
				System.Drawing.Color.Goldenrod,
				System.Drawing.Color.Tan,
				System.Drawing.Color.HotPink,
				System.Drawing.Color.DodgerBlue,
				System.Drawing.Color.Teal,
				System.Drawing.Color.Khaki,
				System.Drawing.Color.DarkGoldenrod,
				System.Drawing.Color.Tomato,
				System.Drawing.Color.LightBlue,
				System.Drawing.Color.Olive,
				System.Drawing.Color.DarkKhaki,
				System.Drawing.Color.Thistle,
				System.Drawing.Color.LightSlateGray };
		private int m_intCurrentTraceIndex = -1;
		private int m_intPreviousTraceIndex = -1;
		private bool m_blnZoomInMode;
		private PanDirection m_ePanDirection;
		private System.Drawing.Bitmap m_bmpGraphWindow;
		private System.Drawing.SolidBrush m_objLegendBrush = new System.Drawing.SolidBrush( System.Drawing.Color.Black );
		/// <summary>
		/// Raised when an object is dropped on the graph.
		/// </summary>
		public event System.Windows.Forms.DragEventHandler OnPublicDragDrop;
		/// <summary>
		/// Raised after a scale axis has been calculated.
		/// </summary>
		public event AxisCalcEventHandler OnPostAxisCalc;
		private System.Windows.Forms.Cursor m_objOldCursor;
		private System.Windows.Forms.Cursor m_objZoomCursor;
		private int m_intMarginOffset = 0;
		#endregion
		#region Construction/Destruction
		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <returns>Void.</returns>
		public GraphWindow()
		{
			//
			// Turn on double buffering.
			//
			SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			// Resizing does not trigger a repaint. Redrawing on resize is done by
			// GraphWindow_Resize once initialisation is over.
			SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, false);
			SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);

			//
			// Setting Initialising to true disables redrawing.
			//
			m_blnInitialising = true;

			//
			// Load the zoom cursor resource
			//
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
			try
			{
				// The zoom cursor comes from an embedded resource. If it is missing, construction
				// fails with a wrapped exception.
				System.IO.Stream objResourceStream = this.GetType().Assembly.GetManifestResourceStream("GraphControl.Zoom.cur");
				m_objZoomCursor = new System.Windows.Forms.Cursor(objResourceStream);
			}
			catch (Exception ex)
			{
				throw new Exception("Error reading the zoom.cur stream from the assembly manifest", ex);
			}
			m_objTrackerRect.TrackFinish += new Valmebex.GDI.TrackerRect.TrackFinishHandler(OnFinishTrackingRubberBand);

			InitializeComponent();

			//
			// Initialize the system resources.
			//
			m_fntTitleFont = new System.Drawing.Font(this.Font.Name, TITLE_FONT_HEIGHT, System.Drawing.FontStyle.Bold);
			Axis.AxisFont = new System.Drawing.Font(m_fntTitleFont.Name, AXIS_FONT_HEIGHT, System.Drawing.FontStyle.Regular);

			//
			// Create a time axis we can't live without one.
			//
			m_TimeAxes.Add(new TimeAxis());
			m_rtLabelTracker = new RectTracker();

			//
			//Default size the least we could get away with.
			//
			m_bmpGraphWindow = new System.Drawing.Bitmap(ClientRectangle.Width, ClientRectangle.Height);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <returns>Void.</returns>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Window Events
		private System.ComponentModel.Container components;
		private System.Drawing.Font m_fntTitleFont;
		private GraphRange m_eGraphRange;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		/// <returns>Void.</returns>
		private void InitializeComponent()
		{
			//
			// Define window attributes
			//
			this.AllowDrop = true;
			this.BackColor = System.Drawing.Color.White;
			this.Size = new System.Drawing.Size(720, 304);
			//
			//Define event handlers
			//
			this.DragEnter +=new System.Windows.Forms.DragEventHandler(this.GraphWindow_DragEnter);
			this.Resize +=new System.EventHandler(this.GraphWindow_Resize);
			this.DragDrop +=new System.Windows.Forms.DragEventHandler(this.GraphWindow_DragDrop);
			this.MouseMove +=new System.Windows.Forms.MouseEventHandler(this.GraphWindow_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GraphWindow_MouseDown);
		}

		/// <summary>
		/// Handles mouse down on the window.
		/// </summary>
		/// <param name="sender">Origin of event</param>
		/// <param name="e">see <see cref="System.Windows.Forms.MouseEventArgs"/></param>
		/// <returns>Void.</returns>
		private void GraphWindow_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			UpdateMouseClick(e);
		}

		/// <summary>
		/// Handles finish tracking the rubber band on the graph.
		/// </summary>
		/// <param name="sender">Origin of event</param>
		/// <param name="e">see <see cref="Valmebex.GDI.TrackerRect.TrackRectEventArgs"/></param>
		/// <returns>Void.</returns>
		void OnFinishTrackingRubberBand(object sender, Valmebex.GDI.TrackerRect.TrackRectEventArgs e)
		{
			#region Implementation
			// Handle the event
			Valmebex.GDI.TrackerRect objTrackRect = (Valmebex.GDI.TrackerRect)sender;
			// Overlay zoom is chosen whenever a second time axis exists, so all traces zoom
			// together in compare layouts.
			ZoomIn(objTrackRect.Selection, m_TimeAxes.Count == 2);
			// The rubber band is cancelled after zooming so its outline is not left on the redrawn
			// graph.
			objTrackRect.CancelRubberBand();
			#endregion
		}
		/// <summary>
		/// Handles dropping a <see cref="CommonData.PWObject"/>/<see cref="CommonData.RemotePWObject"/> on the graph.
		/// </summary>
		/// <param name="sender">Origin of event.</param>
		/// <param name="e">see <see cref="System.Windows.Forms.DragEventArgs"/></param>
		/// <returns>Void.</returns>
		private void GraphWindow_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			#region Implementation
			if (OnPublicDragDrop != null)
			{
				OnPublicDragDrop(sender, e);
			}
			#endregion
		}
		/// <summary>
		/// Handles dragging a <see cref="CommonData.PWObject"/>/<see cref="CommonData.RemotePWObject"/> over the Control.
		/// </summary>
		/// <param name="sender">Origin of event.</param>
		/// <param name="e">see <see cref="System.Windows.Forms.DragEventArgs"/></param>
		/// <returns>Void.</returns>
		private void GraphWindow_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			#region Implementation
			if (e.Data.GetDataPresent(typeof(DalleRex.CommonData.PWObject)) || e.Data.GetDataPresent(typeof(DalleRex.CommonData.RemotePWObject)))
			{
				e.Effect = System.Windows.Forms.DragDropEffects.Copy;
			}
			else
			{
				e.Effect = System.Windows.Forms.DragDropEffects.None;
			}
			#endregion
		}
		/// <summary>
		/// Handles moving the mouse over the Control.
		/// </summary>
		/// <param name="a_objsender">Origin of event.</param>
		/// <param name="e">see <see cref="System.Windows.Forms.MouseEventArgs"/></param>
		/// <returns>Void.</returns>
		private void GraphWindow_MouseMove(object a_objsender, System.Windows.Forms.MouseEventArgs e)
		{
			#region Implementation
			System.Drawing.Point objMousePosition = new System.Drawing.Point(e.X, e.Y);
			UpdateQueryPoint(objMousePosition);
			UpdateMouseCursor(objMousePosition);
			#endregion
		}
		/// <summary>
		/// Handles post axis calculation.
		/// </summary>
		/// <param name="sender">Origin of event.</param>
		/// <param name="e">see <see cref="AxisCalcEventArgs"/></param>
		/// <returns>Void.</returns>
		private void PostAxisCalc(object sender, AxisCalcEventArgs e)
		{
			#region Implementation
			if (OnPostAxisCalc != null)
			{
				OnPostAxisCalc(sender, e);
			}
			#endregion
		}
		/// <summary>
		/// Paints the buffered graph image, the label arrows and notifies any post draw listeners.
		/// </summary>
		/// <param name="pE">see <see cref="System.Windows.Forms.PaintEventArgs"/></param>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pE)
		{
			#region Implementation
			pE.Graphics.DrawImage(m_bmpGraphWindow, 0, 0);
			pE.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			DrawAttatchArrows(pE.Graphics);
			if (OnPostDrawEventHandler != null)
			{
				OnPostDrawEventHandler(this, new EventArgs());
			}
			#endregion
		}
		#endregion

		#region Initialisation properties
		/// <summary>
		/// Gets or sets a value indicating whether the window is being initialised.
		/// When true graphical updates are prohibited.
		/// The initial setting for this value is true and must be reset on application to false.
		/// </summary>
		public bool Initialising
		{
			#region Implementation
			get
			{
				return m_blnInitialising;
			}
			set
			{
				m_blnInitialising = value;
			}
			#endregion
		}
		#endregion

		#region Region: Properties

		/// <summary>
		/// Determines the current mode of the graph.
		/// </summary>
		public enum GraphMode { Normal, Overlay, Compare };
		private GraphMode m_enGraphMode;
		/// <summary>
		/// Cursors shown over the panning areas.
		/// </summary>
		private enum PanCursors
		{
			PanNorth = 1,
			PanEast = 2,
			PanSouth = 3,
			PanWest = 4
		}
		/// <summary>
		/// Determines the current mode of the graph.
		/// </summary>
		public GraphMode CurrentGraphMode
		{
			#region Implementation
			get
			{
				return m_enGraphMode;
			}
			set
			{
				m_enGraphMode = value;
			}
			#endregion
		}
		/// <summary>
		/// Determines whether its possible to Zoom out 
		/// (there is a list of past zoom areas).
		/// </summary>
		public bool CanZoomOut
		{
			#region Implementation
			get
			{
				return m_ZoomOutList.Count > 0;
			}
			#endregion
		}
		/// <summary>
		/// Gets the current value of Graph Range.
		/// </summary>
		/// <seealso cref="GraphRange"/>
		/// <seealso cref="SetGraphRange">SetGraphRange</seealso>
		public GraphRange GraphRange
		{
			#region Implementation
			get
			{
				return m_eGraphRange;
			}
			#endregion
		}
		/// <summary>
		/// Gets or sets the offset taken off the title area.
		/// </summary>
		public int MarginOffset
		{
			get
			{
				#region Implementation
				return m_intMarginOffset;
				#endregion
			}
			set
			{
				#region Implementation
				m_intMarginOffset = value;
				#endregion
			}
		}

		/// <summary>
		/// Gets or Sets the current trace index. 
		/// </summary>
		public int CurrentTraceIndex // The index of the current trace in the m_Traces arraylist
		{
			#region Implementation
			get 
			{
				return m_intCurrentTraceIndex;
			}
			set
			{
				#region Set all traces thickness to unselected thickness
				// Every trace is reset to its unselected width first, so only the trace selected
				// below is drawn 2 px wide.
				foreach (GraphTrace objGraphTrace in GraphTraces)
				{
					objGraphTrace.TracePen.Width = objGraphTrace.UnselectedTraceWidth;
				}
				#endregion
				#region Only bother to redefine if the new value will affect the scale axis drawing
				// Selecting a different trace of an equivalent kind leaves PreviousTraceIndex
				// unchanged, so the second scale axis keeps showing a different quantity.
				if (value != CurrentTraceIndex)
				{
					#region update the PreviousTraceIndex if we are selecting a new trace whilst still selecting the old one
					if (CurrentTraceIndex >= 0 && value >= 0 && value < GraphTraces.Count)
					{
						if (CurrentTraceIndex < GraphTraces.Count)
						{
							if (!CurrentTrace.DoesTraceEquate(GraphTraces[value] as GraphTrace))
							{
								PreviousTraceIndex = CurrentTraceIndex;
								ScaleAxis objPreviousScaleAxis = FindScaleAxis(PreviousTraceIndex);
								if (objPreviousScaleAxis != null)
								{
									objPreviousScaleAxis.Alignment = AxisAlignment.After;
								}
							}
						}
						else
						{
							// An out-of-range current index clears the previous selection.
							PreviousTraceIndex = -1;
						}
					}
					#endregion
					m_intCurrentTraceIndex = value;
				}
				#endregion
				#region Update the current scale axis
				ScaleAxis objScaleAxis = FindScaleAxis(CurrentTraceIndex);
				if (objScaleAxis != null)
				{
					objScaleAxis.Alignment = AxisAlignment.Before;
				}
				#endregion
				if (CurrentTrace != null)
				{
					CurrentTrace.TracePen.Width = 2f;
				}

			}
			#endregion
		}
		
		/// <summary>
		/// Gets or Sets the previous trace index
		/// </summary>
		public int PreviousTraceIndex // The index of the previous trace in the m_Traces arraylist
		{
			#region Implementation
			get 
			{
				return m_intPreviousTraceIndex;
			}
			set
			{
				m_intPreviousTraceIndex = value;
			}
			#endregion
		}

		/// <summary>
		/// Gets the current trace, or <see langword="null"/> if the index is invalid
		/// </summary>
		public GraphTrace CurrentTrace
		{
			#region Implementation
			get 
			{
				GraphTrace objGraphTrace = null;
				if (CurrentTraceIndex >= 0 && CurrentTraceIndex < GraphTraces.Count)
				{
					objGraphTrace = (GraphTrace)GraphTraces[CurrentTraceIndex];
				}
				return objGraphTrace;
			}
			#endregion
		}
		/// <summary>
		/// Gets the previous trace, or <see langword="null"/> if the index is invalid
		/// </summary>
		public GraphTrace PreviousTrace
		{
			#region Implementation
			get 
			{
				GraphTrace objGraphTrace = null;
				if (PreviousTraceIndex >= 0 && PreviousTraceIndex < GraphTraces.Count)
				{
					objGraphTrace = (GraphTrace)GraphTraces[PreviousTraceIndex];
				}
				return objGraphTrace;
			}
			#endregion
		}

		/// <summary>
		/// Sets or Gets the left panning rectangle
		/// </summary>
		public System.Drawing.Rectangle LeftRectangle
		{
			#region Implementation
			set 
			{
				m_objLeftRect = value;
			}
			get
			{
				return m_objLeftRect;
			}
			#endregion
		}

		/// <summary>
		/// Sets or Gets the right panning rectangle
		/// </summary>
		public System.Drawing.Rectangle RightRectangle
		{
			#region Implementation
			set 
			{
				m_objRightRect = value;
			}
			get
			{
				return m_objRightRect;
			}
			#endregion
		}

		/// <summary>
		/// Sets or Gets the top panning rectangle
		/// </summary>
		public System.Drawing.Rectangle TopRectangle
		{
			#region Implementation
			set 
			{
				m_objTopRect = value;
			}
			get
			{
				return m_objTopRect;
			}
			#endregion
		}

		/// <summary>
		/// Sets or Gets the bottom panning rectangle
		/// </summary>
		public System.Drawing.Rectangle BottomRectangle
		{
			#region Implementation
			set 
			{
				m_objBottomRect = value;
			}
			get
			{
				return m_objBottomRect;
			}
			#endregion
		}

		/// <summary>
		/// Gets the <see cref="TimeAxis"/> for the current trace, or the first time axis if there is none
		/// </summary>
		public TimeAxis TimeAxis
		{
			#region Implementation
			get
			{
				return FindTimeAxis(CurrentTrace);
			}
			#endregion
		}

		/// <summary>
		/// Gets the collection of time axis
		/// </summary>
		public System.Collections.ArrayList TimeAxes
		{
			#region Implementation
			get 
			{
				return m_TimeAxes;
			}
			#endregion
		}

		/// <summary>
		/// Gets or Sets the collection of scale axis
		/// </summary>
		public System.Collections.ArrayList ScaleAxes
		{
			#region Implementation
			get 
			{
				return m_ScaleAxis;
			}
			set 
			{
				m_ScaleAxis = value;
			}
			#endregion
		}

		/// <summary>
		/// Gets the collection of graph traces
		/// </summary>
		public System.Collections.ArrayList GraphTraces
		{
			#region Implementation
			get 
			{
				return m_Traces;
			}
			#endregion
		}

		/// <summary>
		/// Gets or Sets the graph title brush
		/// </summary>
		public System.Drawing.SolidBrush TitleBrush 
		{
			#region Implementation
			get 
			{
				return m_TitleBrush; 
			}
			set 
			{
				m_TitleBrush = value;
			}
			#endregion
		}
		/// <summary>
		/// Gets or sets whether the graph is in zoom in mode
		/// </summary>
		public bool ZoomInMode
		{
			#region Implementation
			get
			{
				return m_blnZoomInMode;
			}
			set
			{
				m_blnZoomInMode = value;
				ScaleAxis objScaleAxis = FindScaleAxis(CurrentTraceIndex);
				if (objScaleAxis != null)
				{
					// Switching zoom mode swaps FixedZero and FixedZeroZoom in both directions, so
					// leaving zoom mode returns the axis to its fixed-zero scaling.
					if (m_blnZoomInMode && objScaleAxis.AxisScale == AxisScale.FixedZero)
					{
						objScaleAxis.AxisScale = AxisScale.FixedZeroZoom;
					}
					else if (!m_blnZoomInMode && objScaleAxis.AxisScale == AxisScale.FixedZeroZoom)
					{
						objScaleAxis.AxisScale = AxisScale.FixedZero;
					}
				}
			}
			#endregion
		}
		/// <summary>
		/// Raised when the graph has been panned
		/// </summary>
		public event PanEventHandler PanEvent;
		/// <summary>
		/// Gets or sets the current panning direction
		/// </summary>
		public PanDirection Pan
		{
			#region Implementation
			get
			{
				return m_ePanDirection;
			}
			set
			{
				m_ePanDirection = value;
			}
			#endregion
		}
		/// <summary>
		/// Gets or sets the title for the graph window.
		/// </summary>
		public string Title
		{
			#region Implementation
			get { return m_GraphTitle; }
			set { m_GraphTitle = value; }
			#endregion
		}
		/// <summary>
		/// Gets or sets the orientation for the graph window.
		/// </summary>
		public GraphOrientation Orientation
		{
			#region Implementation
			get
			{
				return Axis.GraphOrientation;
			}
			set
			{
				Axis.GraphOrientation = value;
			}
			#endregion
		}
		/// <summary>
		/// Gets or sets the list of past zoom areas.
		/// </summary>
		public System.Collections.ArrayList ZoomOutList
		{
			#region Implementation
			get { return m_ZoomOutList; }
			set { m_ZoomOutList = value; }
			#endregion
		}
		#endregion

		#region Region: Events
		/// <summary>
		/// Raised when the mouse queries a point on the current trace
		/// </summary>
		public event QueryPointEventHandler OnQueryPointEventHandler;
		/// <summary>
		/// Raised after the graph has been painted
		/// </summary>
		public event PostDrawEventHandler OnPostDrawEventHandler;
		#endregion

		#region GraphWindow Methods
		/// <summary>
		/// Draws the arrows of attatched labels, hiding labels whose point is outside the graph area
		/// </summary>
		/// <param name="gfx">the graphics to draw on</param>
		private void DrawAttatchArrows(System.Drawing.Graphics gfx)
		{
			#region Implementation
			foreach (ResizeableTextControl objRTC in ResizeableTextControlList)
			{
				if (objRTC.CurrentState == ResizeableTextControl.LabelState.Attatched)
				{
					// An attached label is shown only while its point lies inside the plot area
					// bounded by the four pan rectangles. Otherwise it is hidden instead of drawn
					// over the axes.
					if (objRTC.AttatchPoint.X >= LeftRectangle.Right && objRTC.AttatchPoint.Y >= TopRectangle.Bottom
						&& objRTC.AttatchPoint.X <= RightRectangle.Left && objRTC.AttatchPoint.Y <= BottomRectangle.Top)
					{
						objRTC.Visible = true;
						objRTC.DrawArrow(gfx);
					}
					else
					{
						objRTC.Visible = false;
					}
				}
			}
			#endregion
		}
		/// <summary>
		/// Stores the labels of each trace in its logging function
		/// </summary>
		/// <returns>true if any label was stored</returns>
		public bool SaveLabels()
		{
			#region Implementation
			bool blnLabelsSaved = false;
			foreach (GraphTrace objGraphTrace in GraphTraces)
			{
				int intLeft = 50;
				int intTop = 50;
				if (CurrentGraphMode == GraphMode.Normal)
				{
					// Saving replaces each trace's stored labels. It happens only in Normal mode;
					// in other modes nothing is saved and false is returned.
					objGraphTrace.LoggingFunction.DataLabels.Clear();
					foreach (ResizeableTextControl objRTC in ResizeableTextControlList)
					{
						if (objGraphTrace.LoggingFunction == objRTC.LabelTrace.LoggingFunction)
						{
							// Move hidden labels back into view before storing them
							if (!objRTC.Visible)
							{
								// Hidden labels are stacked from position (50, 50), each 15 px
								// right of the last, so they reappear on screen when loaded. The
								// offset restarts for every trace.
								objRTC.Bounds = new System.Drawing.Rectangle(intLeft, intTop, objRTC.Bounds.Width, objRTC.Bounds.Height);
								intLeft += 15;
							}
							objGraphTrace.LoggingFunction.DataLabels.Add(new CommonData.LoggingFunction.DataLabel(
								new CommonData.LoggingFunction.DataLabel.SerialRect(objRTC.Bounds.X, objRTC.Bounds.Y, objRTC.Bounds.Width, objRTC.Bounds.Height),
								objRTC.PointDateTime, objRTC.LabelText));
							blnLabelsSaved = true;
						}
					}
				}
			}
			return blnLabelsSaved;
			#endregion
		}
		/// <summary>
		/// Moves the attatched labels to their points on the redrawn graph
		/// </summary>
		private void UpdateLabels()
		{
			#region Implementation
			foreach (ResizeableTextControl objRTC in ResizeableTextControlList)
			{
				AttatchData objAttatchData = GetAttatchPoint(objRTC.PointDateTime, objRTC.LabelTrace);
				// Only labels that already have an attach point are moved. A label with
				// Point.Empty is still free-floating.
				if (objAttatchData != null && objRTC.AttatchPoint != System.Drawing.Point.Empty)
				{
					objRTC.SetAttatchPoint(objAttatchData.AttatchPoint, objRTC.Bounds);
					objRTC.PointDateTime = objAttatchData.AttatchTime;
				}
			}
			#endregion
		}
		/// <summary>
		/// Pans the graph or starts a zoom rubber band on a left mouse click
		/// </summary>
		/// <param name="e">see <see cref="System.Windows.Forms.MouseEventArgs"/></param>
		public void UpdateMouseClick(System.Windows.Forms.MouseEventArgs e)
		{
			#region Implementation
			if (e.Button == System.Windows.Forms.MouseButtons.Left && CurrentTrace != null)
			{
				TimeAxis objTimeAxis = FindTimeAxis(CurrentTrace);
				if (m_ePanDirection != PanDirection.pdNone)
				{
					System.DateTime dtOldStart = objTimeAxis.StartTime;
					switch (m_ePanDirection)
					{
						case PanDirection.pdLeft:
							// Left and right panning move the start time by one rounding step of
							// the current auto-scale entry. Up and down panning shift every scale
							// axis by one step, with the direction inverted in landscape.
							objTimeAxis.StartTime = objTimeAxis.StartTime.AddSeconds(-objTimeAxis.CurrentAutoScaleTableItem.Round);
							break;
						case PanDirection.pdRight:
							objTimeAxis.StartTime = objTimeAxis.StartTime.AddSeconds(objTimeAxis.CurrentAutoScaleTableItem.Round);
							break;
						case PanDirection.pdTop:
							foreach (GraphTrace objGraphTrace in GraphTraces)
							{
								ScaleAxis objScaleAxis = FindScaleAxis(objGraphTrace);
								if (Axis.GraphOrientation == GraphOrientation.Portrait)
								{
									objScaleAxis.ScaleMin += objScaleAxis.CurrentAutoScaleTableItem.Round;
									objScaleAxis.ScaleMax += objScaleAxis.CurrentAutoScaleTableItem.Round;
								}
								else
								{
									objScaleAxis.ScaleMin -= objScaleAxis.CurrentAutoScaleTableItem.Round;
									objScaleAxis.ScaleMax -= objScaleAxis.CurrentAutoScaleTableItem.Round;
								}
							}
							break;
						case PanDirection.pdBottom:
							foreach (GraphTrace objGraphTrace in GraphTraces)
							{
								ScaleAxis objScaleAxis = FindScaleAxis(objGraphTrace);
								if (Axis.GraphOrientation == GraphOrientation.Portrait)
								{
									objScaleAxis.ScaleMin -= objScaleAxis.CurrentAutoScaleTableItem.Round;
									objScaleAxis.ScaleMax -= objScaleAxis.CurrentAutoScaleTableItem.Round;
								}
								else
								{
									objScaleAxis.ScaleMin += objScaleAxis.CurrentAutoScaleTableItem.Round;
									objScaleAxis.ScaleMax += objScaleAxis.CurrentAutoScaleTableItem.Round;
								}
							}
							break;
					}
					if (PanEvent != null)
					{
						// The pan event reports the change in start time, which is zero for
						// vertical pans.
						PanEvent(this, new PanEventArgs(m_ePanDirection, objTimeAxis.StartTime - dtOldStart));
					}
				}
				else if (ZoomInMode)
				{
					// In zoom mode a left click begins a rubber band. The zoom itself happens when
					// tracking finishes.
					m_objTrackerRect.TrackRubberBand(this, e.X, e.Y);
				}
				UpdateGraph();
			}
			#endregion
		}
		/// <summary>
		/// Redraws the graph and repositions the labels
		/// </summary>
		public void UpdateGraph()
		{
			#region Implementation
			// The graph is first rendered into the buffer bitmap. Labels are then moved to the new
			// axis positions and the control repaints from the buffer.
			Draw(CreateGraphics());
			UpdateLabels();
			Invalidate(true);
			#endregion
		}
		/// <summary>
		/// Raises the query point event for the given client position
		/// </summary>
		/// <param name="ptClient">the mouse position in client coordinates</param>
		public void UpdateQueryPoint(System.Drawing.Point ptClient)
		{
			#region Implementation
			TimeAxis objTimeAxis = FindTimeAxis(CurrentTrace);
			// update the query point for the bottom time & reading if the 
			// mouse cursor is over the current trace scale axis
			if (ZoomInMode)
			{
				// In zoom mode the hotspot is shifted by the zoom cursor offset. Queries then
				// refer to the point the custom cursor marks, not to the raw mouse position.
				ptClient.X += ZOOM_CURSOR_OFFSET_X;
				ptClient.Y += ZOOM_CURSOR_OFFSET_Y;
			}
			// The query is skipped when the time axis has no length yet, that is, before the first
			// layout.
			if (OnQueryPointEventHandler != null && CurrentTrace != null && objTimeAxis.Length > 0)
			{
				DateTime objDT; objDT = new System.DateTime();
				double dblReading = CommonData.LoggingFunction.NO_VALUE;
				QueryPointType objType;
				if (ZoomInMode)
				{
					// In zoom mode the reading is taken from the axis position under the cursor.
					// Otherwise it comes from the logged data at that time, and GetReading may
					// move objDT to the sample actually used.
					objDT = objTimeAxis.GetTime(ptClient.X);
					dblReading = FindScaleAxis(CurrentTrace).GetReading(ptClient.Y);
					objType = QueryPointType.Zoom;
				}
				else
				{
					objDT = objTimeAxis.GetTime(ptClient.X);
					dblReading = CurrentTrace.LoggingFunction.GetReading(ref objDT, (CommonData.DataUnitsEnum)CurrentTrace.DataUnitType);
					objType = QueryPointType.QueryPoint;
				}
				OnQueryPointEventHandler(this, new QueryPointEventArgs(objType, objDT, dblReading));
			}
			#endregion
		}
		/// <summary>
		/// Sets the mouse cursor and the panning direction for the given client position
		/// </summary>
		/// <param name="ptClient">the mouse position in client coordinates</param>
		public void UpdateMouseCursor(System.Drawing.Point ptClient)
		{
			#region Implementation
			// update the mouse cursor image and set the Pan member variable if the 
			// mouse cursor is over a scroll area
			System.Drawing.Rectangle objRect = LeftRectangle;
			if (objRect.Contains(ptClient.X, ptClient.Y))
			{
				m_ePanDirection = PanDirection.pdLeft;
				// In landscape the axes are rotated, so each pan area shows the arrow for its
				// on-screen direction, not for its time or value direction.
				SetCursor(Axis.GraphOrientation == GraphOrientation.Landscape ? PanCursors.PanNorth : PanCursors.PanWest);
				return;
			}
			objRect = RightRectangle;
			if (objRect.Contains(ptClient.X, ptClient.Y))
			{
				m_ePanDirection = PanDirection.pdRight;
				SetCursor(Axis.GraphOrientation == GraphOrientation.Landscape ? PanCursors.PanSouth : PanCursors.PanEast);
				return;
			}
			objRect = TopRectangle;
			if (objRect.Contains(ptClient.X, ptClient.Y))
			{
				m_ePanDirection = PanDirection.pdTop;
				SetCursor(Axis.GraphOrientation == GraphOrientation.Landscape ? PanCursors.PanEast : PanCursors.PanNorth);
				return;
			}
			objRect = BottomRectangle;
			if (objRect.Contains(ptClient.X, ptClient.Y))
			{
				m_ePanDirection = PanDirection.pdBottom;
				SetCursor(Axis.GraphOrientation == GraphOrientation.Landscape ? PanCursors.PanWest : PanCursors.PanSouth);
				return;
			}
			m_ePanDirection = PanDirection.pdNone;
			//Set the default cursor, if there is one
			SetCursor(ZoomInMode ? m_objZoomCursor : m_objOldCursor);
			#endregion
		}
		/// <summary>
		/// Creates a new label control, and adds it to the window
		/// </summary>
		public void CreateNewLabel(System.Drawing.Point a_ptMousePos)
		{
			#region Implementation
			int intLeft = 25;
			int intTop = 25;
			//Create the new RTC, overriding location if given a mouse position
			if (a_ptMousePos.X >= 0 || a_ptMousePos.Y >= 0)
			{
				System.Drawing.Point objClientPoint = PointToClient(a_ptMousePos);
				intLeft = objClientPoint.X;
				intTop = objClientPoint.Y;
			}
			ResizeableTextControl objRTC = new ResizeableTextControl (CurrentTrace, this, ref m_rtLabelTracker, new System.Drawing.Rectangle(intLeft, intTop, 50, 50), "Text 1");

			//Put it at a specified location, and add to control and list
			ResizeableTextControlList.Add(objRTC);
			this.Controls.Add(objRTC);
			#endregion
		}
		/// <summary>
		/// adds a saved label to the graph
		/// </summary>
		private void CreateSavedLabel()
		{
			#region Implementation
			// The graph is drawn first so the axes have positions before the saved label times are
			// turned into points.
			UpdateGraph();
			foreach (CommonData.LoggingFunction.DataLabel objLabelData in CurrentTrace.LoggingFunction.DataLabels)
			{
				ResizeableTextControl objRTC = new ResizeableTextControl (CurrentTrace, this, ref m_rtLabelTracker, 
					new System.Drawing.Rectangle((int)objLabelData.LabelRectangle.X, (int)objLabelData.LabelRectangle.Y, (int)objLabelData.LabelRectangle.Width, (int)objLabelData.LabelRectangle.Height), objLabelData.Text);

				AttatchData objAttatchData = GetAttatchPoint(objLabelData.LabelDateTime, CurrentTrace);
				// A label whose time could not be resolved stays unattached.
				if (objAttatchData.AttatchTime != DateTime.MinValue)
				{
					objRTC.UpdateAttatchedState(objAttatchData.AttatchPoint, objAttatchData.AttatchTime);
				}
				ResizeableTextControlList.Add(objRTC);
				this.Controls.Add(objRTC);
			}
			#endregion
		}

		/// <summary>
		/// Validates and sets the specified value of GraphRange.
		/// </summary>
		/// <param name="a_Trace">Currently selected trace</param>
		/// <returns>Void.</returns>
		private void SetGraphRange(GraphTrace a_Trace)
		{
			#region Validate
			// A user-defined range is never overwritten here, because the user's own dates are
			// kept.
			if (a_Trace == null || m_eGraphRange == GraphRange.grUserDefined)
			{
				return;
			}
			#endregion

			#region Implementation
			TimeAxis objTimeAxis = FindTimeAxis(a_Trace);
			switch (m_eGraphRange)
			{
				case DalleRex.Graph.GraphRange.gr24Hours:
					//1 day back from the last log time
					objTimeAxis.StartTime = a_Trace.LoggingFunction.DataFinish.AddDays(-1);
					break;
				case DalleRex.Graph.GraphRange.gr7Days:
					objTimeAxis.StartTime = a_Trace.LoggingFunction.DataFinish.AddDays(-7);
					break;
				case DalleRex.Graph.GraphRange.gr1Month:
					// AddMonths keeps calendar months, so the span varies from 28 to 31 days
					// depending on the finish date.
					objTimeAxis.StartTime = a_Trace.LoggingFunction.DataFinish.AddMonths(-1);
					break;
				case DalleRex.Graph.GraphRange.grFullDataSet:
					objTimeAxis = FullTimeAxis(objTimeAxis, false);
					break;
				default: 
					objTimeAxis.StartTime = a_Trace.LoggingFunction.DataStart;
					break;
			}
			// Only the full-data-set range lets the time axis rescale freely. Every preset range
			// keeps a fixed span.
			objTimeAxis.FixedScaleRange = m_eGraphRange != DalleRex.Graph.GraphRange.grFullDataSet;
			// The axis span is set only when the range is not the enum's default value. It covers
			// from the new start time to the last log time, in seconds. For example, gr7Days gives
			// 7 × 86400 = 604800 seconds.
			if (m_eGraphRange != default(GraphRange))
			{
				objTimeAxis.ScaleMax = (a_Trace.LoggingFunction.DataFinish - objTimeAxis.StartTime).TotalSeconds;
			}
			Invalidate();
			#endregion
		}
		private System.DateTime GetTimeAxesStart()
		{
			System.DateTime dtStart = System.DateTime.MaxValue;
			foreach(TimeAxis objTimeAxis in m_TimeAxes)
			{
				if(objTimeAxis.StartTime < dtStart)
				{
					dtStart = objTimeAxis.StartTime;
				}
			}
			return dtStart; 
		}
		private System.DateTime GetTimeAxesEnd()
		{
			System.DateTime dtEnd = System.DateTime.MinValue;
			foreach(TimeAxis objTimeAxis in m_TimeAxes)
			{
				if(objTimeAxis.FinishTime > dtEnd)
				{
					dtEnd = objTimeAxis.FinishTime;
				}
			}
			return dtEnd; 
		}
		public void SetGraphRange(GraphRange a_graphRange, bool a_blnOverlayMode)
		{
			#region Implementation
			m_eGraphRange = a_graphRange;
			if (!a_blnOverlayMode)
			{
				SetGraphRange(CurrentTrace);
			}
			else
			{
				foreach (GraphTrace objGraphTrace in m_Traces)
				{
					SetGraphRange(objGraphTrace);
				}
			}
			if (!Initialising)
			{
				UpdateGraph();
			}
			#endregion
		}

		/// <summary>
		/// Copies the image 
		/// </summary>
		/// <returns>the graph with its legend</returns>
		public System.Drawing.Image CopyImage()
		{
			#region Implementation

			#region Create the gfx object
			// The legend height from GetLegendSize is added below the graph bitmap, so the copied
			// image has room for the legend under the plot.
			int intLegendHeight = GetLegendSize(CreateGraphics());
			System.Drawing.Bitmap bmpImage = new System.Drawing.Bitmap(m_bmpGraphWindow.Width, m_bmpGraphWindow.Height + intLegendHeight);
			System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(bmpImage);
			gfx.FillRectangle(System.Drawing.Brushes.White, 0, 0, bmpImage.Width, bmpImage.Height);
			#endregion
			
			#region Draw the legend and graph in white
			Draw(gfx, true);
			DrawLegend(gfx, new System.Drawing.Rectangle(0, bmpImage.Height - intLegendHeight, bmpImage.Width, intLegendHeight));
			#endregion
			return bmpImage;
			#endregion
		}
		/// <summary>
		/// Clear all of the traces in a graph.
		/// </summary>
		public void Clear()
		{
			#region Implementation
			Title = "";
			GraphTraces.Clear();
			CurrentTraceIndex = -1;
			PreviousTraceIndex = -1;
			#endregion
		}
		private void SetCursor(PanCursors eCursor)
		{
			#region Implementation
			System.Windows.Forms.Cursor newCursor = null;
			switch (eCursor)
			{
				case PanCursors.PanNorth:
					newCursor = System.Windows.Forms.Cursors.PanNorth;
					break;
				case PanCursors.PanEast:
					newCursor = System.Windows.Forms.Cursors.PanEast;
					break;
				case PanCursors.PanSouth:
					newCursor = System.Windows.Forms.Cursors.PanSouth;
					break;
				case PanCursors.PanWest:
					newCursor = System.Windows.Forms.Cursors.PanWest;
					break;
			}
			SetCursor(newCursor);
			#endregion
		}
		private void SetCursor(System.Windows.Forms.Cursor objCursor)
		{
			#region Validate
			if (objCursor == null)
			{
				objCursor = System.Windows.Forms.Cursors.Default;
			}
			#endregion

			#region Implementation
			this.Cursor = objCursor;
			// The first cursor set is remembered as the default. Returning to that cursor clears
			// the record, so the next cursor set is remembered in its place.
			if (m_objOldCursor != null)
			{
				if (Cursor == m_objOldCursor)
				{
					//Unset the old cursor when we have returned to default
					m_objOldCursor = null;
				}
			}
			else
			{
				m_objOldCursor = this.Cursor;
			} 
			#endregion
		}
		public static void DrawFarAlignedString(System.Drawing.Graphics objGraphics, string strValue, System.Drawing.Font objFont, System.Drawing.Brush objBrush, System.Drawing.RectangleF rcLayout)
		{
			#region Implementation
			System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
			strFormat.Alignment = System.Drawing.StringAlignment.Far;
			strFormat.LineAlignment = System.Drawing.StringAlignment.Far;
			objGraphics.DrawString(strValue, objFont, objBrush, rcLayout, strFormat);
			#endregion
		}
		public static void DrawNearAlignedString(System.Drawing.Graphics objGraphics, string a_strValue, System.Drawing.Font objFont, System.Drawing.Brush objBrush, System.Drawing.RectangleF rcLayout)
		{
			#region Implementation
			System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
			// Despite its name, this method centres the text both ways, exactly as
			// DrawCenteredString does.
			strFormat.Alignment = System.Drawing.StringAlignment.Center;
			strFormat.LineAlignment = System.Drawing.StringAlignment.Center;
			objGraphics.DrawString(a_strValue, objFont, objBrush, rcLayout, strFormat);
			#endregion
		}
		public static void DrawCenteredString(System.Drawing.Graphics objGraphics, string a_strValue, System.Drawing.Font objFont, System.Drawing.Brush objBrush, System.Drawing.RectangleF rcLayout)
		{
			#region Implementation
			System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat();
			strFormat.Alignment = System.Drawing.StringAlignment.Center;
			strFormat.LineAlignment = System.Drawing.StringAlignment.Center;
			objGraphics.DrawString(a_strValue, objFont, objBrush, rcLayout, strFormat);
			#endregion
		}
		public static void DrawCenteredVerticalString(System.Drawing.Graphics objGraphics, string strValue, System.Drawing.Font objFont, System.Drawing.Brush objBrush, System.Drawing.RectangleF rcLayout)
		{
			#region Implementation
			System.Drawing.StringFormat strFormat = new System.Drawing.StringFormat(System.Drawing.StringFormatFlags.DirectionVertical);
			strFormat.Alignment = System.Drawing.StringAlignment.Center;
			strFormat.LineAlignment = System.Drawing.StringAlignment.Center;
			objGraphics.DrawString(strValue, objFont, objBrush, rcLayout, strFormat);
			#endregion
		}

		private void ZoomTrace(GraphTrace a_gtTrace, System.Drawing.Rectangle a_objRectangle)
		{
			#region Implementation
			ScaleAxis objScaleAxis = FindScaleAxis(a_gtTrace);
			TimeAxis objTimeAxis = FindTimeAxis(a_gtTrace);

			if (objScaleAxis != null)
			{
				System.Drawing.Rectangle rcBounds = a_objRectangle;

				double dblNewScaleMin = objScaleAxis.GetReading(rcBounds.Y + rcBounds.Height);
				double dblNewScaleMax = objScaleAxis.GetReading(rcBounds.Y);
				// The time window is widened by one data interval on each side, so the samples
				// either side of the rubber band are still drawn and the trace runs to the edges.
				DateTime dtStart = objTimeAxis.GetTime(rcBounds.X).Add(-a_gtTrace.LoggingFunction.DataInterval);
				DateTime dtFinish = objTimeAxis.GetTime(rcBounds.X + rcBounds.Width).Add(a_gtTrace.LoggingFunction.DataInterval);
				// Zoom is accepted only when the selected reading span is more than 0.0001 of the
				// trace's full range. For example, with a range of 0 to 100 the selection must
				// span more than 0.01. Smaller spans show the zoom error box and leave the axes
				// unchanged. If RangeMax equals RangeMin the division gives infinity or NaN, so
				// the outcome then depends on the sign of the selection.
				if ((dblNewScaleMax - dblNewScaleMin) / (a_gtTrace.LoggingFunction.RangeMax - a_gtTrace.LoggingFunction.RangeMin) > 0.0001f)
				{
					objTimeAxis.StartTime = dtStart;
					objTimeAxis.FinishTime = dtFinish;
					objTimeAxis.FixedScaleRange = false;
					objScaleAxis.ScaleMin = dblNewScaleMin;
					objScaleAxis.ScaleMax = dblNewScaleMax;
					DalleRex.CommonData.DataUnitsEnum eUnits = (DalleRex.CommonData.DataUnitsEnum)objScaleAxis.DataUnits;
					// DataUnits is set to null before the new value is assigned, so the axis sees
					// a change even when the units are the same and recalculates its labels for
					// the new range.
					objScaleAxis.DataUnits = null;
					objScaleAxis.DataUnits = new CommonData.DataUnitsType(eUnits);
					ZoomObject objZoom = new ZoomObject(objTimeAxis.StartTime, objTimeAxis.FinishTime, objScaleAxis.ScaleMax, objScaleAxis.ScaleMin);
					// The newest zoom goes to index 0. ZoomOutTrace removes index 0 and then
					// restores whatever entry is now at index 0, which is the level before it.
					ZoomOutList.Insert(0, objZoom);
					UpdateGraph();
				}
				else
				{
					DalleRex.CommonLib.ModelessMessageBox.Show(this, resourceManager.GetString("srZoomErrorText"), resourceManager.GetString("srZoomError"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
				}
			}
			#endregion
		}
		/// <summary>
		/// Zooms in on to a rectangular area in the graph
		/// </summary>
		/// <param name="a_objRectangle">Area to zoom into</param>
		/// <param name="a_blnOverlay">Whether the graph is in overlay mode</param>
		/// <returns>Void</returns>
		public void ZoomIn(System.Drawing.Rectangle a_objRectangle, bool a_blnOverlay) 
		{
			#region Implementation
			if (a_blnOverlay)
			{
				foreach (GraphTrace objGraphTrace in m_Traces)
				{
					ZoomTrace(objGraphTrace, a_objRectangle);
				}
			}
			else
			{	
				ZoomTrace(CurrentTrace, a_objRectangle);
			}
			#endregion
		}

		private void ZoomOutTrace(GraphTrace a_grTrace)
		{
			#region Implementation
			// The current level is dropped first. With only one entry left, the list becomes empty
			// and the graph falls back to RestoreGraph, the full data range.
			ZoomOutList.RemoveAt(0);
			if (ZoomOutList.Count > 0) // if there are more zoomouts.
			{
				TimeAxis objTimeAxis = FindTimeAxis(a_grTrace);
				objTimeAxis.StartTime = ((ZoomObject)ZoomOutList[0]).Start;
				objTimeAxis.FinishTime = ((ZoomObject)ZoomOutList[0]).Finish;
				ScaleAxis objScaleAxis = FindScaleAxis(a_grTrace);
				if (objScaleAxis != null)
				{
					objScaleAxis.ScaleMin = ((ZoomObject)ZoomOutList[0]).ScaleMin;
					objScaleAxis.ScaleMax = ((ZoomObject)ZoomOutList[0]).ScaleMax;
				}
				// This line runs even when FindScaleAxis returned null. The null-then-assign pair
				// forces the axis to redraw its units.
				objScaleAxis.DataUnits = null;
				objScaleAxis.DataUnits = a_grTrace.DataUnitType; // Redraw the scale axis with the right units since (0,0) is still cached
				UpdateGraph();
			}
			else
			{
				RestoreGraph();
			}
			#endregion
		}
		/// <summary>
		/// Zooms out one zoom level to the previous zoom point.
		/// </summary>
		/// <param name="a_blnOverlay">Whether the graph is in overlay mode</param>
		/// <returns>Void</returns>
		public void ZoomOut(bool a_blnOverlay)
		{
			#region Implementation
			try
			{
				if (ZoomOutList.Count > 0)
				{
					if (a_blnOverlay)
					{
						foreach (GraphTrace objGraphTrace in m_Traces)
						{
							// In overlay mode each trace removes its own entry from the shared
							// list. With N traces one click therefore pops N levels, and the code
							// relies on the list holding enough entries for that.
							ZoomOutTrace(objGraphTrace);
						}
					}
					else
					{
						ZoomOutTrace(CurrentTrace);
					}
				}
				else
				{
					RestoreGraph();
				}
			}
			catch { }
			#endregion
		}
		
		/// <summary>
		/// Interpolates an attatch point for the label
		/// </summary>
		/// <param name="a_ptAttatch">Point the arrow is attatched to</param>
		/// <param name="a_gtLabel">Graph trace the label is aggreggated to</param>
		/// <returns>The attatch point</returns>
		public AttatchData GetAttatchPoint(System.Drawing.Point a_ptAttatch, GraphTrace a_gtLabel)
		{
			#region Implementation

			//First find a reading for the attatchment
			TimeAxis objTimeAxis = FindTimeAxis(a_gtLabel);
			DateTime dtQueryTime = objTimeAxis.GetTime(a_ptAttatch.X);
			//remember we are only caring for the X coordinate
			double dblAttatchReading = a_gtLabel.LoggingFunction.GetReading(ref dtQueryTime, true, a_gtLabel.DataUnitType.DataUnitsEnum);
			int intAttatchXPoint = objTimeAxis.InterpolateTime(dtQueryTime);
			
			//Now get the Y coordinate
			ScaleAxis objScaleAxis = FindScaleAxis(a_gtLabel);
			int intAttatchYPoint = objScaleAxis.InterpolateReading(dblAttatchReading);

			return new AttatchData(new System.Drawing.Point(intAttatchXPoint, intAttatchYPoint), dtQueryTime);
			#endregion
		}

		/// <summary>
		/// Interpolates an attatch point for the label
		/// </summary>
		/// <param name="dtPoint">Time the arrow is attatched to</param>
		/// <param name="a_gtLabel">Graph trace the label is aggreggated to</param>
		/// <returns>The attatch point</returns>
		public AttatchData GetAttatchPoint(System.DateTime dtPoint, GraphTrace a_gtLabel)
		{
			#region Implementation
			if (CurrentTrace != null)
			{
				//First find a reading for the attatchment
				TimeAxis objTimeAxis = FindTimeAxis(a_gtLabel);
				//remember we are only caring for the X coordinate
				double dblAttatchReading = a_gtLabel.LoggingFunction.GetReading(ref dtPoint, a_gtLabel.DataUnitType.DataUnitsEnum);
				int intAttatchXPoint = objTimeAxis.InterpolateTime(dtPoint);
			
				//Now get the Y coordinate
				ScaleAxis objScaleAxis = FindScaleAxis(a_gtLabel);
				int intAttatchYPoint = objScaleAxis.InterpolateReading(dblAttatchReading);

				return new AttatchData(new System.Drawing.Point(intAttatchXPoint, intAttatchYPoint), dtPoint);
			}
			return null;
			#endregion
		}

		/// <summary>
		/// Updates the current graph rectangle
		/// </summary>
		/// <param name="gfx">the graphics to measure and draw on</param>
		/// <param name="rcBounds">the area of the graph</param>
		/// <param name="a_blnIsPrinting">whether the graph is being printed</param>
		public void UpdateGraphRectangle(System.Drawing.Graphics gfx, System.Drawing.Rectangle rcBounds, bool a_blnIsPrinting)
		{
			#region Implementation
			foreach (ScaleAxis objScaleAxis in ScaleAxes)
			{
				GraphOrientation eOrientation = Orientation;
				if (eOrientation == GraphOrientation.Landscape)
				{
					objScaleAxis.Orientation = AxisOrientation.Horizontal;
				}
				else
				{ // GraphOrientation.Upright
					objScaleAxis.Orientation = AxisOrientation.Vertical;
				}
				objScaleAxis.CalculateLabelLimits(gfx, GraphTraces);
			}
			// Calculate the size of the graph area, removing the legend if it exists
			System.Drawing.Rectangle rcGraph = new System.Drawing.Rectangle(rcBounds.Left, rcBounds.Top, rcBounds.Width, rcBounds.Height);
			if (ShowLegend && CurrentTrace != null)
			{
				System.Drawing.SizeF sizeF = gfx.MeasureString( LegendItem.GetLegendColumnText(0, CurrentTrace), Axis.AxisFont);
				// The reserved legend height is one text row for each trace, up to 5 rows, plus 2
				// rows of padding. For example, 3 traces at 13 px per row reserve (3 + 2) × 13 =
				// 65 px.
				rcGraph.Height -= (int)(Math.Min(MAX_TRACES_IN_LEGEND, GraphTraces.Count) * sizeF.Height) + (int)(sizeF.Height * 2);
			}
			// Set up the axis for drawing
			ScaleAxis objScaleAxisPrimary = FindScaleAxis(CurrentTrace);
			if (objScaleAxisPrimary != null)
			{
				ScaleAxis objScaleAxisSecondary = FindScaleAxis(PreviousTrace);
				if (objScaleAxisSecondary != null)
				{
					// the before and after axis scales are the same, so we do need two scales
					if (objScaleAxisPrimary == objScaleAxisSecondary)
					{
						// find the first alternate scale
						foreach (ScaleAxis objScaleAxis in ScaleAxes)
						{
							if (objScaleAxis != objScaleAxisPrimary)
							{
								objScaleAxisSecondary = objScaleAxis;
								break;
							}
						}
					}
				}
				
				if (Orientation == GraphOrientation.Landscape)
				{
					foreach (TimeAxis objTimeAxis in m_TimeAxes)
					{
						objTimeAxis.Orientation = AxisOrientation.Vertical;
						objTimeAxis.Alignment = AxisAlignment.Before;
						objTimeAxis.CalculateLabelLimits(gfx, GraphTraces);
						objTimeAxis.Position = rcGraph.Left + objTimeAxis.Width;
						objTimeAxis.Start = objScaleAxisPrimary.Width;
						objTimeAxis.Length = rcGraph.Height - objScaleAxisPrimary.Width;
						// The time axis is shortened by the secondary axis width, or by the
						// primary width when there is no secondary, so a matching margin is kept
						// on the far side.
						objTimeAxis.Length -= objScaleAxisSecondary != null?objScaleAxisSecondary.Width:objScaleAxisPrimary.Width;
					}

					System.Drawing.SizeF sizeF = gfx.MeasureString(Title, m_fntTitleFont);
					foreach (ScaleAxis objScaleAxis in ScaleAxes)
					{
						// In landscape the scale axes start at the last time axis position and
						// leave twice the title height free at the right for the vertical title.
						objScaleAxis.Start = (m_TimeAxes[m_TimeAxes.Count-1] as TimeAxis).Position;
						objScaleAxis.Length = rcGraph.Right - objScaleAxis.Start - (int)(sizeF.Height * 2);
					}

					objScaleAxisPrimary.Position = (m_TimeAxes[0] as TimeAxis).Start;
					objScaleAxisPrimary.Alignment = AxisAlignment.Before;
					if (objScaleAxisSecondary != null)
					{
						objScaleAxisSecondary.Alignment = AxisAlignment.After;
						objScaleAxisSecondary.Position = (m_TimeAxes[0] as TimeAxis).Start + (m_TimeAxes[0] as TimeAxis).Length;
					}

					// Left is the band above the scale axes (shown as north), Right the band below
					// them (south).
					LeftRectangle = new System.Drawing.Rectangle(objScaleAxisPrimary.Start, rcGraph.Top, objScaleAxisPrimary.Length, objScaleAxisPrimary.Position);
					RightRectangle = new System.Drawing.Rectangle((m_TimeAxes[0] as TimeAxis).Position, (m_TimeAxes[0] as TimeAxis).Start + (m_TimeAxes[0] as TimeAxis).Length, objScaleAxisPrimary.Length, rcGraph.Height - (m_TimeAxes[0] as TimeAxis).Start - (m_TimeAxes[0] as TimeAxis).Length);
					// Top and bottom are the bands beside the time range: right of the scale axes
					// (shown as east) and left of them (shown as west).
					TopRectangle = new System.Drawing.Rectangle(objScaleAxisPrimary.Start + objScaleAxisPrimary.Length, objScaleAxisPrimary.Position, Width - objScaleAxisPrimary.Start - objScaleAxisPrimary.Length, (m_TimeAxes[0] as TimeAxis).Length);
					BottomRectangle = new System.Drawing.Rectangle(0, objScaleAxisPrimary.Position, objScaleAxisPrimary.Start, (m_TimeAxes[0] as TimeAxis).Length);
				}
				else
				{ // GraphOrientation.Upright
					for (int intCount = 0; intCount < m_TimeAxes.Count; intCount++)
					{
						((TimeAxis)m_TimeAxes[intCount]).Orientation = AxisOrientation.Horizontal;
						((TimeAxis)m_TimeAxes[intCount]).Alignment = AxisAlignment.After;
						((TimeAxis)m_TimeAxes[intCount]).CalculateLabelLimits(gfx, GraphTraces);
						((TimeAxis)m_TimeAxes[intCount]).Position = rcGraph.Bottom - ((TimeAxis)m_TimeAxes[intCount]).Width;
						// 2 time axes, same Y position?
						if (intCount == 1)
							((TimeAxis)m_TimeAxes[intCount]).Position -= ((TimeAxis)m_TimeAxes[intCount]).Width;
						((TimeAxis)m_TimeAxes[intCount]).Start = rcGraph.Left + objScaleAxisPrimary.Width;
						((TimeAxis)m_TimeAxes[intCount]).Length = rcGraph.Width - objScaleAxisPrimary.Width;
						((TimeAxis)m_TimeAxes[intCount]).Length -= objScaleAxisSecondary != null?objScaleAxisSecondary.Width:objScaleAxisPrimary.Width;
					}
					System.Drawing.SizeF sizeF = gfx.MeasureString(Title, m_fntTitleFont);
					foreach (ScaleAxis objScaleAxis in ScaleAxes)
					{
						// In upright layout the scale axes start below a band twice the title
						// height, which DrawTitle fills. They end at the position of the last time
						// axis.
						objScaleAxis.Start = rcGraph.Top + (int)(sizeF.Height * 2);
						objScaleAxis.Length = ((TimeAxis)m_TimeAxes[m_TimeAxes.Count - 1]).Position - objScaleAxis.Start;
					}

					// Left/Right belong to the left rect, top/bottom to the top rect
					objScaleAxisPrimary.Position = (m_TimeAxes[0] as TimeAxis).Start;
					objScaleAxisPrimary.Alignment = AxisAlignment.Before;
					if (objScaleAxisSecondary != null)
					{
						objScaleAxisSecondary.Alignment = AxisAlignment.After;
						objScaleAxisSecondary.Position = (m_TimeAxes[m_TimeAxes.Count - 1] as TimeAxis).Start + (m_TimeAxes[m_TimeAxes.Count - 1] as TimeAxis).Length;
					}

					LeftRectangle = new System.Drawing.Rectangle(rcGraph.Left, objScaleAxisPrimary.Start, objScaleAxisPrimary.Position, objScaleAxisPrimary.Length);
					RightRectangle = new System.Drawing.Rectangle((m_TimeAxes[m_TimeAxes.Count - 1] as TimeAxis).Start + (m_TimeAxes[m_TimeAxes.Count - 1] as TimeAxis).Length, objScaleAxisPrimary.Start, rcGraph.Width - ((m_TimeAxes[m_TimeAxes.Count - 1] as TimeAxis).Start + (m_TimeAxes[m_TimeAxes.Count - 1] as TimeAxis).Length), objScaleAxisPrimary.Length);
					TopRectangle = new System.Drawing.Rectangle(0, rcGraph.Top, Width, objScaleAxisPrimary.Start);
					BottomRectangle = new System.Drawing.Rectangle(0, objScaleAxisPrimary.Start + objScaleAxisPrimary.Length, Width, rcGraph.Height - objScaleAxisPrimary.Length - objScaleAxisPrimary.Start);
				}
			}
			if (!a_blnIsPrinting)
			{
				//Paint graph background, not when printing because otherwise it covers the rest of the page with coloured bpns
				System.Drawing.Rectangle rcGraphWindow = new System.Drawing.Rectangle(-1, -1, this.Bounds.Width+1, this.Bounds.Height+1);
				gfx.FillRectangle(new System.Drawing.Drawing2D.LinearGradientBrush(rcGraphWindow, System.Drawing.Color.LightSteelBlue, System.Drawing.Color.White, 90, true), rcGraphWindow);
			}
			#endregion
		}
		/// <summary>
		/// Finds the time axis for the trace given
		/// </summary>
		/// <param name="a_objTrace">the trace, or null for the first time axis</param>
		/// <returns>the time axis of the trace</returns>
		private TimeAxis FindTimeAxis(GraphTrace a_objTrace)
		{
			#region Implementation
			if (a_objTrace != null)
			{
				if (a_objTrace.TimeAxis < m_TimeAxes.Count)
				{
					// A trace whose time axis index is out of range falls back to axis 0, as does
					// a null trace. This relies on m_TimeAxes never being empty; the constructor
					// adds the first axis.
					return m_TimeAxes[a_objTrace.TimeAxis] as TimeAxis;
				}
				else
				{
					return m_TimeAxes[0] as TimeAxis;
				}
			}
			else
			{
				return m_TimeAxes[0] as TimeAxis;
			}
			#endregion
		}
		/// <summary>
		/// Finds an appropriate axis for the data provided.
		/// </summary>
		public ScaleAxis FindScaleAxis(CommonData.LoggingFunction objLoggingFunction)
		{
			#region Implementation
			if (objLoggingFunction == null)
			{
				return null;
			}
			return FindScaleAxis((CommonData.LoggingFunctionEnum)objLoggingFunction.Type, (CommonData.ReadingsTypeEnum)objLoggingFunction.ReadingsType);
			#endregion
		}
		/// <summary>
		/// Finds an appropriate axis for the trace provided.
		/// </summary>
		public ScaleAxis FindScaleAxis(GraphTrace objTrace)
		{
			#region Implementation
			if (objTrace == null)
			{
				return null;
			}
			return FindScaleAxis((CommonData.LoggingFunctionEnum)objTrace.LoggingFunction.Type, (CommonData.ReadingsTypeEnum)objTrace.LoggingFunction.ReadingsType);
			#endregion
		}
		/// <summary>
		/// Finds an appropriate axis for the trace at the index provided.
		/// </summary>
		public ScaleAxis FindScaleAxis(int iTraceIndex)
		{
			#region Implementation
			if (iTraceIndex < 0 || iTraceIndex >= GraphTraces.Count)
			{
				return null;
			}
			return FindScaleAxis((GraphTrace)GraphTraces[iTraceIndex]);
			#endregion
		}
		/// <summary>
		/// Finds an appropriate axis for the logging and reading type provided.
		/// </summary>
		public ScaleAxis FindScaleAxis(CommonData.LoggingFunctionEnum eLoggingFunction, CommonData.ReadingsTypeEnum eReadingsType)
		{
			#region Implementation
			ScaleAxis objScaleAxis = null;
			foreach (ScaleAxis obj in ScaleAxes)
			{
				if (GraphTrace.DoesDataEquate(obj.LoggingFunction, obj.ReadingsType, eLoggingFunction, eReadingsType))
				{
					objScaleAxis = obj;
					break;
				}
			}
			if (objScaleAxis == null)
			{
				// A scale axis is created on demand whenever no existing axis matches the logging
				// function and readings type. Callers therefore always get an axis back, and the
				// ScaleAxes list grows as a side effect.
				objScaleAxis = ScaleAxes[ScaleAxes.Add(new ScaleAxis( eLoggingFunction, (CommonData.ReadingsType)eReadingsType ))] as ScaleAxis;
			}
			return objScaleAxis;
			#endregion
		}
		/// <summary>
		/// Draws the time axes for each trace
		/// </summary>
		private void DrawTimeAxes(System.Drawing.Graphics gfx, int axisLength)
		{
			#region Implementation
			for (int intCount = 0; intCount < m_TimeAxes.Count; intCount++)
			{
				//Sychronise the 2 axes when in matching mode
				if (intCount > 0 || CurrentGraphMode == GraphMode.Normal)
				{
					(m_TimeAxes[intCount] as TimeAxis).Draw(gfx, axisLength, GraphTraces);
				}
				else
				{
					((TimeAxis)TimeAxes[1]).CurrentAutoScaleTableItem = ((TimeAxis)TimeAxes[0]).CurrentAutoScaleTableItem;
					((TimeAxis)m_TimeAxes[intCount]).FixedScaleRange = true;
					bool blnShowGrid = Axis.ShowGrid;
					Axis.ShowGrid = false;
					(m_TimeAxes[intCount] as TimeAxis).Draw(gfx, axisLength, GraphTraces);
					// The global grid setting is restored after the draw, because Axis.ShowGrid is
					// static and is shared by every axis.
					Axis.ShowGrid = blnShowGrid;
				}
			}
			#endregion
		}
		/// <summary>
		/// Draws the scale axes for each trace
		/// </summary>
		private void DrawScaleAxes(System.Drawing.Graphics gfx, ScaleAxis sAxisPrimary, ScaleAxis sAxisSecondary)
		{
			#region Implementation
			sAxisPrimary.Draw(gfx, (m_TimeAxes[0] as TimeAxis).Length, GraphTraces, false);
			if (sAxisSecondary != null)
			{
				// the before and after axis scales are the same, so we do need two scales
				if (sAxisPrimary == sAxisSecondary)
				{
					// find the first alternate scale
					foreach (ScaleAxis objScaleAxis in ScaleAxes)
					{
						if (objScaleAxis != sAxisPrimary)
						{
							sAxisSecondary = objScaleAxis;
							break;
						}
					}
				}
				sAxisSecondary.Draw(gfx, (m_TimeAxes[0] as TimeAxis).Length, GraphTraces, false);
			}
			#endregion
		}
		/// <summary>
		/// Draws all traces, the current one on top, and the thresholds
		/// </summary>
		/// <param name="gfx">the graphics to draw on</param>
		private void DrawTraces(System.Drawing.Graphics gfx, ScaleAxis sAxisPrimary, ScaleAxis sAxisSecondary, bool bIsPrinting)
		{
			#region Implementation

			System.DateTime dtGraphStart = GetTimeAxesStart();
			System.DateTime dtGraphEnd = GetTimeAxesEnd();
			// For a user-defined range the trace clipping window comes from the date pickers on
			// the grandparent GraphControl rather than from the axes. This expects the control to
			// be hosted two levels below a GraphControl.
			if (GraphRange == GraphRange.grUserDefined)
			{
				GraphControl objGraphControl = Parent.Parent as GraphControl;
				dtGraphStart = objGraphControl.dtpStart.Value;
				dtGraphEnd = objGraphControl.dtpEnd.Value;
			}
			foreach (GraphTrace objGraphTrace in GraphTraces)
			{
				// Every other trace is drawn first and the current trace last, so the selected
				// trace is painted on top.
				if (objGraphTrace != CurrentTrace)
				{
					objGraphTrace.Draw(
						gfx,
						FindTimeAxis(objGraphTrace),
						FindScaleAxis(objGraphTrace),
						dtGraphStart,
						dtGraphEnd,
						bIsPrinting);
				}
			}
			// put the currently selected trace on top of the other traces in the z order
			if (CurrentTrace != null)
			{
				CurrentTrace.Draw(
					gfx,
					FindTimeAxis(CurrentTrace),
					FindScaleAxis(CurrentTrace),
					dtGraphStart,
					dtGraphEnd,
					bIsPrinting);
			}
			// Handle thresholds
			if (CurrentTrace != null)
			{
				// Threshold lines on the primary axis always follow the current trace's selected
				// range before they are drawn.
				sAxisPrimary.MinThreshold.Value			= CurrentTrace.SelectedRangeMin;
				sAxisPrimary.MaxThreshold.Value			= CurrentTrace.SelectedRangeMax;
				sAxisPrimary.AverageThreshold.Value		= CurrentTrace.SelectedRangeAverage;
			}
			sAxisPrimary.DrawThresolds(gfx, (m_TimeAxes[0] as TimeAxis).Length);
			if (sAxisSecondary != null)
			{
				sAxisSecondary.DrawThresolds(gfx, (m_TimeAxes[0] as TimeAxis).Length);
			}
			#endregion
		}
		private void Draw(System.Drawing.Graphics a_gfx, bool a_blnPrinting)
		{
			#region Implementation
			// Nothing is drawn while the control has no parent, and the previous bitmap is kept.
			if (Parent != null)
			{
				//Don't draw if the window doesn't fit (these are exceptions for if the window is too small)
				//so it doesn't fit only when minimised or exiting
				m_bmpGraphWindow = ClientRectangle.Width < 1 || ClientRectangle.Height < 1?new System.Drawing.Bitmap(1, 1):new System.Drawing.Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(m_bmpGraphWindow);
				gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				Draw(gfx, ClientRectangle, a_blnPrinting);
				a_gfx.DrawImage(m_bmpGraphWindow, 0, 0);
			}
			#endregion
		}
		private void Draw(System.Drawing.Graphics a_gfx)
		{
			#region Implementation
			Draw(a_gfx, false);
			#endregion
		}

		public void Draw(System.Drawing.Graphics gfx, System.Drawing.Rectangle rcBounds)
		{	
			#region Implementation
			Draw(gfx, rcBounds, false);
			#endregion
		}

		public void Draw(System.Drawing.Graphics gfx, System.Drawing.Rectangle rcBounds, bool bIsPrinting)
		{	
			#region Implementation
			// Calculate orientations etc.
			UpdateGraphRectangle(gfx, rcBounds, bIsPrinting);
			// Draw the Title
			DrawTitle(gfx, rcBounds);
			ScaleAxis objScaleAxisPrimary = FindScaleAxis(CurrentTraceIndex);
			ScaleAxis objScaleAxisSecondary = FindScaleAxis(PreviousTraceIndex);
			if (objScaleAxisPrimary != null)
			{
				DrawTimeAxes(gfx, objScaleAxisPrimary.Length);
				DrawScaleAxes(gfx, objScaleAxisPrimary, objScaleAxisSecondary);
				DrawTraces(gfx, objScaleAxisPrimary, objScaleAxisSecondary, bIsPrinting);
			}
			if (ShowLegend)
			{
				DrawLegend(gfx, rcBounds);
			}
			#endregion
		}
		public void DrawTitle(System.Drawing.Graphics objGraphics, System.Drawing.Rectangle rcBounds)
		{
			#region Implementation
			ScaleAxis objScaleAxisPrimary = FindScaleAxis(CurrentTraceIndex);
			if (objScaleAxisPrimary != null)
			{
				if (Orientation == GraphOrientation.Landscape)
				{
					int intRight = objScaleAxisPrimary.Start + objScaleAxisPrimary.Length;
					System.Drawing.Rectangle rcTitle = new System.Drawing.Rectangle(intRight, rcBounds.Top, rcBounds.Right - intRight, rcBounds.Bottom);
					DrawCenteredVerticalString(objGraphics, Title, m_fntTitleFont, m_TitleBrush, rcTitle);
				}
				else // Orientation == Axis.Upright
				{
					System.Drawing.Rectangle rcTitle = new System.Drawing.Rectangle(rcBounds.Left, rcBounds.Top, rcBounds.Width, objScaleAxisPrimary.Start - MarginOffset);
					DrawCenteredString(objGraphics, Title, m_fntTitleFont, m_TitleBrush, rcTitle);
				}
			}
			#endregion
		}
		private int GetLegendSize(System.Drawing.Graphics gfx)
		{
			#region Implementation
			// Find the size of the legend box
			if (CurrentTrace != null)
			{
				System.Drawing.SizeF sizeF = gfx.MeasureString( LegendItem.GetLegendColumnText(1, CurrentTrace), Axis.AxisFont );
				int intItemHeight = (int)sizeF.Height;

				// Unlike the on-screen reserve, this height counts every trace with no cap of 5,
				// plus 2 rows. For example, 7 traces at 13 px give 117 px. It returns -1 when
				// there is no current trace.
				return (intItemHeight * GraphTraces.Count) + (intItemHeight * 2);
			}
			return -1; //No legend height
			#endregion
		}
		public void DrawLegend(System.Drawing.Graphics objGraphics, System.Drawing.Rectangle rcBounds)
		{
			#region Implementation
			if (CurrentTrace != null)
			{
				TimeAxis objTimeAxis = FindTimeAxis(CurrentTrace);
				System.Drawing.SizeF sizeF = objGraphics.MeasureString( LegendItem.GetLegendColumnText(1, CurrentTrace), Axis.AxisFont );
				int intCornerOffset = (int)(sizeF.Height / 2);

				// Calculate the shard X space
				System.Drawing.SizeF sizeFSpace = objGraphics.MeasureString( "W", Axis.AxisFont );
				int intSharedSpaceX = (int)sizeFSpace.Width;

				int[] intColumnSizes = new int[8] { 0, 0, 0, 0, 0, 0, 0, 0};
				// The legend lists at most 5 traces. Column 0 keeps width 0, and column i + 1
				// holds the widest text for legend column i.
				for (int intGraph = 0; intGraph < Math.Min(MAX_TRACES_IN_LEGEND, GraphTraces.Count); intGraph++)
				{
					for (int intCount = 0; intCount < intColumnSizes.Length - 1; intCount++)
					{
						intColumnSizes[intCount+1] = Math.Max( intColumnSizes[intCount+1], 
							(int)objGraphics.MeasureString(LegendItem.GetLegendColumnText(intCount, (GraphTrace)GraphTraces[intGraph]), Axis.AxisFont).Width);
					}
				}

				int intr = 0;
				for (int intCount = 0; intCount < intColumnSizes.Length; intCount++)
				{
					intr += intColumnSizes[intCount];
					if (intCount > 0)
					{
						intr += intSharedSpaceX;
					}
				}

				System.Drawing.Rectangle rcDraw = new System.Drawing.Rectangle(rcBounds.Left, rcBounds.Top, intr + intCornerOffset*2, rcBounds.Height);
				// The box is centred horizontally and placed just below the first time axis. It is
				// then inset by half a text row on each side.
				rcDraw.X += (rcBounds.Width - intr)/2;
				rcDraw.Y = objTimeAxis.Position + objTimeAxis.Width;
				rcDraw.Height = rcBounds.Bottom - rcDraw.Y;
				rcDraw.Inflate(-intCornerOffset, -intCornerOffset);
				
				objGraphics.DrawRectangle(new System.Drawing.Pen(System.Drawing.Color.Black), rcDraw);

				intCornerOffset = (int)sizeF.Height;

				for (int intGraph = 0; intGraph < Math.Min(MAX_TRACES_IN_LEGEND, GraphTraces.Count); intGraph++)
				{
					int intLeftPosition = rcDraw.Left + (int)sizeF.Height;
					for (int intCount = 0; intCount < intColumnSizes.Length-1; intCount ++)
					{
						GraphTrace objGraphTrace = (GraphTrace)GraphTraces[intGraph];
						System.Drawing.SolidBrush objTraceBrush = new System.Drawing.SolidBrush( objGraphTrace.TracePen.Color );
						// Row i starts half a row below the box top. For example, with 13 px rows,
						// row 2 sits at top + 32.
						System.Drawing.Rectangle rcDrawItem = new System.Drawing.Rectangle(intLeftPosition, rcDraw.Top + (int)(sizeF.Height * (intGraph + 0.5)), intColumnSizes[intCount+1] + intCornerOffset, (int)sizeF.Height);
						objGraphics.DrawString( LegendItem.GetLegendColumnText(intCount, objGraphTrace), Axis.AxisFont, objTraceBrush, rcDrawItem);
						intLeftPosition += intColumnSizes[intCount+1] + intSharedSpaceX;
					}
				}
			}
			#endregion
		}
		/// <summary>
		/// Retrives the legend text items for a certain trace
		/// </summary>
		/// <param name="a_objGraphTrace">the trace in question</param>
		/// <returns>Array of 6 columns of text</returns>
		public string[] GetLegendText(GraphTrace a_objGraphTrace)
		{
			#region Implementation
			string[] rv = new string[6];
			// The six legend columns are returned as plain text. The false argument selects that
			// plain form of each column.
			for (int i = 0 ; i <= 5 ; i++)
			{
				rv[i] = LegendItem.GetLegendColumnText(i, a_objGraphTrace, false);
			}
			return rv;
			#endregion
		}
		/// <summary>
		/// Changes the units of one of the trace objects
		/// </summary>
		/// <param name="a_objGraphTrace">the trace who's scales need updating</param>
		/// <param name="eDataUnits">the new units to use</param>
		public void ChangeTraceUnits(GraphTrace a_objGraphTrace, CommonData.DataUnitsEnum eDataUnits)
		{
			#region Implementation
			if (a_objGraphTrace != null)
			{
				CommonData.DataUnitsEnum eOldDataUnits = (CommonData.DataUnitsEnum)a_objGraphTrace.DataUnitType;
				ScaleAxis objScaleAxis = FindScaleAxis(a_objGraphTrace);
				if (objScaleAxis != null)
				{
					objScaleAxis.DataUnits = (CommonData.DataUnitsType)eDataUnits;
					// Update all restore zoom points!
					int intCount = 0;
					// Every saved zoom level is converted to the new units too, so zooming out
					// after a unit change restores the same view.
					for (intCount = 0 ; intCount < ZoomOutList.Count ; intCount++)
					{
						((ZoomObject)ZoomOutList[intCount]).ScaleMin = CommonData.DataUnitsType.ConvertUnits(((ZoomObject)ZoomOutList[intCount]).ScaleMin, eOldDataUnits, eDataUnits);
						((ZoomObject)ZoomOutList[intCount]).ScaleMax = CommonData.DataUnitsType.ConvertUnits(((ZoomObject)ZoomOutList[intCount]).ScaleMax, eOldDataUnits, eDataUnits);
					}

					// Update the scale axis label
					string strUnits = new CommonData.DataUnitsType(eDataUnits).ToString(true, false);
					objScaleAxis.Label = string.Format("{0}{1} ({2})", 
						((CommonData.ReadingsTypeEnum)a_objGraphTrace.LoggingFunction.ReadingsType == CommonData.ReadingsTypeEnum.rtNormal ? "" : ((object)a_objGraphTrace.LoggingFunction.ReadingsType).ToString() + " "),
						((object)a_objGraphTrace.LoggingFunction.Type).ToString(), strUnits);
				}
				
				// And change all the graph traces data units so the right trace gets identified below
				foreach (GraphTrace objGraphTrace in GraphTraces)
				{
					// All equivalent traces share the scale axis, so they take the new units as
					// well. Otherwise FindScaleAxis and the equivalence checks would no longer
					// treat them as a group.
					if (a_objGraphTrace.DoesTraceEquate(objGraphTrace))
					{
						objGraphTrace.DataUnitType = (DalleRex.CommonData.DataUnitsType)eDataUnits;
					}
				}
				// And finally the trace being affected
				a_objGraphTrace.DataUnitType = (DalleRex.CommonData.DataUnitsType)eDataUnits;
				// Can also be used for initialisation where it can be slow, so just ignore it in
				// that case. They will call UpdateGraph etc anyway.
				if (!Initialising)
				{
					UpdateGraph();
				}
			}
			#endregion
		}
		private System.Drawing.Color GetNextAvailableTraceColour()
		{
			#region Implementation
			// If all 32 default colours are already used, the first colour, red, is reused.
			System.Drawing.Color nextColor = DefaultTraceColors[0];

			foreach (System.Drawing.Color currentColor in DefaultTraceColors)
			{
				bool colorInUse = false;
				foreach (GraphTrace objGraphTrace in GraphTraces)
				{
					if (objGraphTrace.TracePen.Color == currentColor)
					{
						colorInUse = true;
						break;
					}
				}

				if (!colorInUse)
				{
					nextColor = currentColor;
					break;
				}
			}
			return nextColor;
			#endregion
		}
		/// <summary>
		/// Gets the PWObject event type
		/// </summary>
		/// <param name="a_objPWObject">the object to search for event type</param>
		/// <returns>the event type as defined in the custom eventdatatype properties (empty if none defined)</returns>
		public static string GetEventType(CommonData.PWObject a_objPWObject)
		{
			return GetEventType(a_objPWObject, a_objPWObject.DataObjectType);
		}
		public static string GetEventType(CommonData.PWObject a_objPWObject,  CommonData.ObjectType eObjectType)
		{
			#region Implementation
			string strRV = "";
			if (eObjectType == CommonData.ObjectType.EventObjectType)
			{
				// The EventDataType custom value is read only for event objects. Unparsed types
				// give an empty string.
				CommonData.EventDataBlockTypes eventType = CommonData.EventDataBlock.Parse(a_objPWObject.CustomValues["EventDataType"].ToString());
				if (eventType != CommonData.EventDataBlockTypes.edtUnknown)
				{
					strRV = eventType.ToString();
				}
			}
			return strRV;
			#endregion
		}
		/// <summary>
		/// Expands the current axis to match the limits of the trace
		/// </summary>
		/// <param name="objGraphTrace">Trace to expand to</param>
		/// <param name="bRedrawGraph">Whether to update the changes visibly</param>
		public void AdjustAxisToFitTrace(GraphTrace objGraphTrace, bool bRedrawGraph)
		{
			#region Implementation
			ScaleAxis objCurrentAxis = FindScaleAxis(objGraphTrace);
			objCurrentAxis = FullDataRange(objCurrentAxis, objGraphTrace); // Ensures true data range and new restore points
			if ((DalleRex.CommonData.DataUnitsEnum)objGraphTrace.LoggingFunction.DataUnits == CommonData.DataUnitsEnum.Enumerated)
			{
					// Enumerated data is restored to a span from -0.1 to 1.1, so values of 0 and 1
					// sit just inside the axis instead of on its edges.
					objCurrentAxis.RestoreScaleMin = -0.1;
					objCurrentAxis.RestoreScaleMax = 1.1;
			}
			objGraphTrace.ShowAverageThreshold = objCurrentAxis.AverageThreshold.Visible; // Ensure thresholds match the current values
			objGraphTrace.ShowMinThreshold = objCurrentAxis.MinThreshold.Visible;
			objGraphTrace.ShowMaxThreshold = objCurrentAxis.MaxThreshold.Visible;

			if (bRedrawGraph)
			{
				RestoreGraph();
			}
			#endregion
		}
		/// <summary>
		/// Expands the current axis to match the limits of the trace
		/// </summary>
		/// <param name="objGraphTrace">Trace to expand to</param>
		public void AdjustAxisToFitTrace(GraphTrace objGraphTrace)
		{
			#region Implementation
			ScaleAxis objCurrentAxis = FindScaleAxis(objGraphTrace);
			objCurrentAxis.DataUnits = objGraphTrace.LoggingFunction.DataUnits;
			objCurrentAxis = FullDataRange(objCurrentAxis, objGraphTrace); // Ensures true data range and new restore points
			#endregion
		}
		/// <summary>
		/// Adds a new time axis and sets the colour of the first time axis
		/// </summary>
		/// <param name="clrText">the colour for the first time axis</param>
		public void AddTimeAxis(System.Drawing.Color clrText)
		{
			#region Implementation
			TimeAxis objTimeAxis = new TimeAxis();
			objTimeAxis.AxisColour = GetNextAvailableTraceColour();
			// The label is two spaces so the second axis adds no visible caption.
			objTimeAxis.Label = "  ";

			m_TimeAxes.Add(objTimeAxis);

			(m_TimeAxes[0] as TimeAxis).AxisColour = clrText;
			#endregion
		}
		/// <summary>
		/// Adds a new trace for a new data source.
		/// </summary>
		/// <param name="objLoggingFunction">the data source</param>
		/// <param name="blnUseThickness">whether the pen gets thicker with each trace</param>
		/// <returns>the new trace</returns>
		public GraphTrace AddTrace(CommonData.LoggingFunction objLoggingFunction, bool blnUseThickness)
		{
			#region Implementation
			return AddTrace(objLoggingFunction, 0, true, blnUseThickness);
			#endregion
		}
		/// <summary>
		/// Adds a new trace for a new data source.
		/// </summary>
		/// <param name="objLoggingFunction">the data source</param>
		/// <param name="a_intTimeAxis">the index of the time axis to use</param>
		/// <param name="a_blnAdjustAxis">whether to fit the scale axis to the trace</param>
		/// <param name="blnUseThickness">whether the pen gets thicker with each trace</param>
		/// <returns>the new trace</returns>
		public GraphTrace AddTrace(CommonData.LoggingFunction objLoggingFunction, int a_intTimeAxis, bool a_blnAdjustAxis, bool blnUseThickness)
		{
			#region Implementation
			if (GraphTraces.Count == 0)
			{
				// When the first trace holds more than 28 days of data, the view starts at the
				// one-month preset instead of the full set.
				if (objLoggingFunction.DataFinish - objLoggingFunction.DataStart > new System.TimeSpan(28, 0, 0, 0))
				{
					SetGraphRange(GraphRange.gr1Month, a_intTimeAxis != 0);
				}
				Title = objLoggingFunction.SiteName;
			}
			if (blnUseThickness)
			{
				// With thickness enabled the pen width is the trace count plus 1, so the first
				// trace is 1 px, the second 2 px, and so on.
				CurrentTraceIndex = GraphTraces.Add(new GraphTrace(objLoggingFunction, new System.Drawing.Pen(GetNextAvailableTraceColour(), GraphTraces.Count + 1), a_intTimeAxis));
			}
			else
			{
				CurrentTraceIndex = GraphTraces.Add(new GraphTrace(objLoggingFunction, new System.Drawing.Pen(GetNextAvailableTraceColour()), a_intTimeAxis));
			}
			if (a_blnAdjustAxis)
			{
				// The new trace becomes current before the axis is fitted, because the fit and the
				// saved labels both act on CurrentTrace.
				AdjustAxisToFitTrace(CurrentTrace, true);
			}
			if (CurrentGraphMode == GraphMode.Normal)
			{
				CreateSavedLabel(); // add any saved labels when creating the trace from DB
			}
			
			UpdateGraph();
			return CurrentTrace;
			#endregion
		}
		/// <summary>
		/// Obtains the full time axis for specific trace objects
		/// </summary>
		/// <param name="objTimeAxis">the axis you want to indentify the limits of</param>
		/// <returns>the adjusted time axis</returns>
		private TimeAxis FullTimeAxis(TimeAxis objTimeAxis)
		{
			#region Implementation
			return FullTimeAxis(objTimeAxis, true);
			#endregion
		}
		/// <summary>
		/// Obtains the full time axis for specific time axis
		/// </summary>
		/// <param name="objTimeAxis">the axis you want to indentify the limits of</param>
		/// <param name="bLoggingFunctionsMustEquate">whether to skip over data from traces with different logging functions</param>
		/// <returns>the adjusted time axis</returns>
		private TimeAxis FullTimeAxis(TimeAxis objTimeAxis, bool bLoggingFunctionsMustEquate)
		{
			#region Implementation
			// This expects a current trace. The full span is the union of the data ranges of all
			// traces on the current trace's time axis.
			System.DateTime dtStart = CurrentTrace.LoggingFunction.DataStart;
			System.DateTime dtEnd = CurrentTrace.LoggingFunction.DataFinish;
			foreach (GraphTrace objGraphTrace in GraphTraces)
			{
				if (objGraphTrace.TimeAxis == CurrentTrace.TimeAxis)
				{
					if (!bLoggingFunctionsMustEquate || (bLoggingFunctionsMustEquate && CurrentTrace.DoesTraceEquate(objGraphTrace)))
					{
						System.DateTime dtGraphStart = objGraphTrace.LoggingFunction.DataStart;
						System.DateTime dtGraphEnd = objGraphTrace.LoggingFunction.DataFinish;
						if (dtGraphStart < dtStart)
						{
							dtStart = dtGraphStart;
						}
						if (dtGraphEnd > dtEnd)
						{
							dtEnd = dtGraphEnd;
						}
					}
				}
			}
			objTimeAxis.StartTime = dtStart;
			objTimeAxis.FinishTime = dtEnd;
			return objTimeAxis;
			#endregion
		}
		private ScaleAxis FullDataRange(ScaleAxis a_objScaleAxis)
		{
			return FullDataRange(a_objScaleAxis, CurrentTrace);
		}
		/// <summary>
		/// Sets the scaleaxis \'raw\' data limits eg, the full zoomed out data set!
		/// </summary>
		/// <param name="a_objScaleAxis"> current scaling axis</param>
		/// <param name="objGraphTrace">the trace whose data limits are used</param>
		/// <returns> the scaleaxis</returns>
		private ScaleAxis FullDataRange(ScaleAxis a_objScaleAxis, GraphTrace objGraphTrace)
		{
			#region Implementation
			// The axis units take precedence over the trace's own units. The trace is then
			// switched to match, so both use the same units for the range calculation.
			DalleRex.CommonData.DataUnitsEnum eDataUnits = (DalleRex.CommonData.DataUnitsEnum)(a_objScaleAxis.DataUnits != null?a_objScaleAxis.DataUnits:objGraphTrace.DataUnitType);
			objGraphTrace.DataUnitType = (DalleRex.CommonData.DataUnitsType)eDataUnits;
			TimeAxis objTimeAxis = FindTimeAxis(objGraphTrace);
			// Mainly for scale text
			a_objScaleAxis.OnPostAxisCalc += new AxisCalcEventHandler(this.PostAxisCalc);
			// A manual axis scale keeps its limits, and the time axis is also left alone.
			if (a_objScaleAxis.AxisScale != AxisScale.Manual)
			{
				System.DateTime dtStart = objGraphTrace.LoggingFunction.DataStart;
				System.DateTime dtEnd = objGraphTrace.LoggingFunction.DataFinish;
				double dblDataMin = objGraphTrace.SelectedRangeMin;
				double dblDataMax = objGraphTrace.SelectedRangeMax;

				foreach (GraphTrace obj in GraphTraces)
				{
					if (objGraphTrace.DoesTraceEquate(obj))
					{
						// Every equivalent trace's raw range is converted from the data units of
						// objGraphTrace's logging function into the axis units before the ranges
						// are combined.
						double dblTraceMin = DalleRex.CommonData.DataUnitsType.ConvertUnits( obj.LoggingFunction.RangeMin, (DalleRex.CommonData.DataUnitsEnum)objGraphTrace.LoggingFunction.DataUnits, eDataUnits); 
						double dblTraceMax = DalleRex.CommonData.DataUnitsType.ConvertUnits( obj.LoggingFunction.RangeMax, (DalleRex.CommonData.DataUnitsEnum)objGraphTrace.LoggingFunction.DataUnits, eDataUnits); 
						dblDataMin = Math.Min(dblTraceMin, dblDataMin);
						dblDataMax = Math.Max(dblTraceMax, dblDataMax);
						System.DateTime dtGraphStart = obj.LoggingFunction.DataStart;
						System.DateTime dtGraphEnd = obj.LoggingFunction.DataFinish;
						if (dtGraphStart < dtStart)
						{
							dtStart = dtGraphStart;
						}
						if (dtGraphEnd > dtEnd)
						{
							dtEnd = dtGraphEnd;
						}
					}
				}
				a_objScaleAxis.ScaleMin = dblDataMin;
				a_objScaleAxis.ScaleMax = dblDataMax;
				a_objScaleAxis.RestoreScaleMin = dblDataMin;
				a_objScaleAxis.RestoreScaleMax = dblDataMax;
				objTimeAxis.StartTime = dtStart;
				objTimeAxis.FinishTime = dtEnd;
			}
			return a_objScaleAxis;
			#endregion
		}
		/// <summary>
		/// Restore the graph trace to it's full data level
		/// </summary>
		/// <param name="a_gtTrace">the trace to restore</param>
		private void RestoreGraphTrace(GraphTrace a_gtTrace)
		{
			#region Implementation
			if (a_gtTrace != null)
			{
				ScaleAxis objScaleAxis = FindScaleAxis(a_gtTrace);
				TimeAxis objTimeAxis = FindTimeAxis(a_gtTrace);

				DateTime dtStart = a_gtTrace.LoggingFunction.DataStart;
				DateTime dtEnd = a_gtTrace.LoggingFunction.DataFinish;

				// Find the biggest start/end on this data
				foreach (GraphTrace objGraphTrace in GraphTraces)
				{
					if (objGraphTrace.LoggingFunction.DataStart < dtStart)
					{
						dtStart = objGraphTrace.LoggingFunction.DataStart;
					}
					if (objGraphTrace.LoggingFunction.DataFinish > dtEnd)
					{
						dtEnd = objGraphTrace.LoggingFunction.DataFinish;
					}
				}
				switch (GraphRange)
				{
					case GraphRange.gr24Hours:
						objTimeAxis.StartTime = dtEnd.AddDays(-1);
						break;
					case GraphRange.gr7Days:
						objTimeAxis.StartTime = dtEnd.AddDays(-7);
						break;
					case GraphRange.gr1Month:
						objTimeAxis.StartTime = dtEnd.AddMonths(-1);
						break;
					// The user-defined range keeps both of its dates, so the finish assignment
					// below is skipped as well.
					case GraphRange.grUserDefined: // cancel the end date assignment below.
						break;
					default:
						objTimeAxis.StartTime = dtStart;
						break;
				}
				if (GraphRange != GraphRange.grUserDefined)
				{
					objTimeAxis.FinishTime = dtEnd;
				}
				// The restored scale is the union of the trace range and the stored restore
				// limits. This keeps the -0.1 to 1.1 padding set for enumerated data.
				objScaleAxis.ScaleMin = Math.Min(a_gtTrace.LoggingFunction.RangeMin, objScaleAxis.RestoreScaleMin);
				objScaleAxis.ScaleMax = Math.Max(a_gtTrace.LoggingFunction.RangeMax, objScaleAxis.RestoreScaleMax);
				// Clear zoom history
				m_ZoomOutList.Clear();
				objScaleAxis.DataUnits = null;
				objScaleAxis.DataUnits = a_gtTrace.DataUnitType;
				// This reapplies the current preset range to every trace as overlay mode does.
				// That call can redraw the graph once per trace while the control is not
				// initialising.
				SetGraphRange(m_eGraphRange, true);
			}
			#endregion
		}
		/// <summary>
		/// Restores the graph to it's true data range
		/// </summary>
		public void RestoreGraph()
		{
			#region Implementation
			foreach (GraphTrace objGraphTrace in m_Traces)
			{
				RestoreGraphTrace(objGraphTrace);
			}
			if (!Initialising)
			{
				UpdateGraph();
			}
			#endregion
		}
		/// <summary>
		/// Removes the current trace from the graph
		/// </summary>
		public void RemoveCurrentTrace()
		{
			#region Implementation
			bool bSiteRemoved = true; // specifies if the site name is still selected, as also determines if the scale axis should be removed
									  // i.e if the site name is selected on the graph, and there's no more traces of a certain type left
									  // remove the scale axis
			// Remove any dependant labels first
			if (CurrentTrace != null)
			{
				System.Collections.ArrayList arrDependantLabels = new System.Collections.ArrayList ();
				// Labels are collected first and deleted afterwards, because Delete may change
				// ResizeableTextControlList while it is being enumerated.
				foreach (ResizeableTextControl objRTC in ResizeableTextControlList)
				{
					if (objRTC.LabelTrace == CurrentTrace)
					{
						arrDependantLabels.Add(objRTC);
					}
				}

				foreach (ResizeableTextControl objRTC in arrDependantLabels)
				{
					objRTC.Delete();
				}
				arrDependantLabels.Clear();


				ScaleAxis objRemoveScaleAxis = null;
				int intScaleAxisMatches = 0;
				if (Title == CurrentTrace.LoggingFunction.SiteName)
				{
					foreach (GraphTrace objGraphTrace in GraphTraces)
					{
						if (objGraphTrace.LoggingFunction.SiteName == Title && objGraphTrace != CurrentTrace)
						{
							bSiteRemoved = false;
							break;
						}
						else
						{
							foreach (ScaleAxis objScaleAxis in ScaleAxes)
							{
								if (objScaleAxis.ReadingsType == CurrentTrace.LoggingFunction.ReadingsType.ReadingsTypeEnum && objScaleAxis.ReadingsType == objGraphTrace.LoggingFunction.ReadingsType.ReadingsTypeEnum)
								{
									intScaleAxisMatches++;
									objRemoveScaleAxis = objScaleAxis;
								}
							}
							// The matching axis is removed only when exactly one scale axis
							// matches the readings type. The count keeps growing across the traces
							// in the loop.
							if (intScaleAxisMatches == 1)
							{
								ScaleAxes.Remove(objRemoveScaleAxis);
							}
						}
					}
				}
				// After removal, the previous trace becomes current if its index is still valid.
				// Otherwise the last trace does. Indices can shift when the removed trace came
				// before them.
				GraphTraces.Remove(CurrentTrace);
				if (PreviousTraceIndex >= 0 && PreviousTraceIndex < GraphTraces.Count)
				{
					CurrentTraceIndex = PreviousTraceIndex;
				}
				else 
				{
					CurrentTraceIndex = GraphTraces.Count - 1;
				}
				if (CurrentTrace != null)
				{
					// the previous trace is the first one of a different type to the current trace
					for (int intTrace = 0; intTrace < GraphTraces.Count; intTrace++)
					{
						// The new previous trace is the first one whose logging function type or
						// readings type differs, which gives the second scale axis a different
						// quantity to show.
						if ((DalleRex.CommonData.LoggingFunctionEnum)((GraphTrace)GraphTraces[intTrace]).LoggingFunction.Type != (DalleRex.CommonData.LoggingFunctionEnum)CurrentTrace.LoggingFunction.Type
							|| (DalleRex.CommonData.ReadingsTypeEnum)((GraphTrace)GraphTraces[intTrace]).LoggingFunction.ReadingsType != (DalleRex.CommonData.ReadingsTypeEnum)CurrentTrace.LoggingFunction.ReadingsType)
						{
							PreviousTraceIndex = intTrace;
							break;
						}
					}
					if (bSiteRemoved)
					{
						Title = CurrentTrace.LoggingFunction.SiteName;
					}
				}
				RestoreGraph();
			}
			#endregion
		}
		/// <summary>
		/// Selects a specific trace by refrence
		/// </summary>
		/// <param name="a_gtTrace">the trace you want to select</param>
		public void SelectTrace(GraphTrace a_gtTrace)
		{
			#region Implementation
			foreach (GraphTrace objGraphTrace in m_Traces)
			{
				// A trace matches by description, pen instance and logging function instance
				// together. A copy of a trace with a new pen will not be found.
				if (objGraphTrace.TraceDescription == a_gtTrace.TraceDescription
					&& objGraphTrace.TracePen == a_gtTrace.TracePen
					&& objGraphTrace.LoggingFunction == a_gtTrace.LoggingFunction)
				{
					CurrentTraceIndex = m_Traces.IndexOf(objGraphTrace);
					break;
				}
			}
			#endregion
		}
		/// <summary>
		/// Sets the threshold values for the current trace
		/// </summary>
		/// <param name="eThresholdType">the type of threshold</param>
		/// <param name="bEnabled">whether the threshold is shown</param>
		public void SetThresholdValue(ThresholdType eThresholdType, bool bEnabled)
		{
			#region Implementation
			Axis.Threshold objThreshold = null;
			double dValue = 0;
			ScaleAxis objScaleAxis = FindScaleAxis(CurrentTrace);
			if (objScaleAxis != null)
			{
				switch (eThresholdType)
				{
					case ThresholdType.Min:
						objThreshold = objScaleAxis.MinThreshold;
						dValue = CurrentTrace.LoggingFunction.RangeMin;
						break;
					case ThresholdType.Average:
						objThreshold = objScaleAxis.AverageThreshold;
						dValue = CurrentTrace.LoggingFunction.RangeAverage;
						break;
					case ThresholdType.Max:
						objThreshold = objScaleAxis.MaxThreshold;
						dValue = CurrentTrace.LoggingFunction.RangeMax;
						break;
				}
			}
			SetThresholdValue(objThreshold, bEnabled, dValue);
			#endregion
		}
		/// <summary>
		/// Sets the threshold values for the specificied threshold on the current trace
		/// </summary>
		/// <param name="objThreshold">the threshold</param>
		/// <param name="bEnabled">whether the threshold is shown</param>
		/// <param name="dValue">the threshold value</param>
		public void SetThresholdValue(Axis.Threshold objThreshold, bool bEnabled, double dValue)
		{
			#region Implementation
			if (objThreshold != null)
			{
				objThreshold.Value = dValue;
				objThreshold.Visible = bEnabled;
				switch (objThreshold.ThresholdType)
				{
					// Showing a threshold on the current trace hides the same kind of threshold on
					// the previous trace's axis, so each type of threshold line is drawn for only
					// one trace at a time.
					case ThresholdType.Min:
						CurrentTrace.ShowMinThreshold = bEnabled;
						break;
					case ThresholdType.Average:
						CurrentTrace.ShowAverageThreshold = bEnabled;
						break;
					case ThresholdType.Max:
						CurrentTrace.ShowMaxThreshold = bEnabled;
						break;
				}
				if (PreviousTrace != null)
				{
					ScaleAxis objScaleAxis = FindScaleAxis(PreviousTrace);
					switch (objThreshold.ThresholdType)
					{
						case ThresholdType.Min:
							objScaleAxis.MinThreshold.Visible = false;
							break;
						case ThresholdType.Average:
							objScaleAxis.AverageThreshold.Visible = false;
							break;
						case ThresholdType.Max:
							objScaleAxis.MaxThreshold.Visible = false;
							break;
					}
				}
				UpdateGraph();
			}
			#endregion
		}

		#endregion

		#region Printing

		/// <summary>
		/// Print a graph
		/// </summary>
		/// <returns>Void.</returns>
		public void PrintGraph(bool bPreview)
		{
			#region Implementation
			try
			{
				System.Drawing.Printing.PrintDocument docPrint = new System.Drawing.Printing.PrintDocument();
				docPrint.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintPageEventHandler);
				// The page settings come from the grandparent form, which must implement
				// IPlugInFormPrinting. Any failure here is reported in a message box instead of
				// being thrown.
				docPrint.DefaultPageSettings = (Parent.Parent as DalleRex.PlugIn.IPlugInFormPrinting).PrinterSettings;
				docPrint.PrinterSettings.PrinterName = docPrint.DefaultPageSettings.PrinterSettings.PrinterName;
				if (bPreview)
				{
					System.Windows.Forms.PrintPreviewDialog objPPD = new System.Windows.Forms.PrintPreviewDialog();
					objPPD.Icon = ((GraphControl)this.Parent.Parent).Icon;
					objPPD.Document = docPrint;
					objPPD.WindowState = System.Windows.Forms.FormWindowState.Maximized;
					objPPD.Text = objPPD.Text + " - Graph";
					objPPD.ShowDialog();
				}
				else
				{
					System.Windows.Forms.PrintDialog objPD = new System.Windows.Forms.PrintDialog();
					objPD.Document = docPrint;
					if (objPD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						docPrint.Print();
					}
				}
				// Printing drew into the printer's page bounds, so the on-screen layout is
				// recalculated afterwards.
				Draw(CreateGraphics());
				Invalidate(true);
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message, "DalleRex", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
			#endregion
		}
		/// <summary>
		/// Draw the label controls on the printer!
		/// </summary>
		private void DrawTextControls(System.Drawing.Graphics objGraphics, System.Drawing.Rectangle rcBounds)
		{
			#region Implementation
			System.Drawing.Rectangle rcRTC;
			foreach (ResizeableTextControl objRTC in ResizeableTextControlList)
			{
				rcRTC = objRTC.Bounds;
				// Label bounds are scaled from the control's size to the page margin bounds, so
				// labels keep their relative positions on paper.
				rcRTC.X = Axis.Interpolate((double)rcRTC.X, 0, Width, rcBounds.X, rcBounds.Right);
				rcRTC.Y = Axis.Interpolate((double)rcRTC.Y, 0, Height, rcBounds.Y, rcBounds.Bottom);
				objGraphics.DrawRectangle(System.Drawing.Pens.Black, rcRTC);
				DrawCenteredString(objGraphics, objRTC.LabelText, Axis.AxisFont, System.Drawing.Brushes.Black, rcRTC);
				if (objRTC.CurrentState == ResizeableTextControl.LabelState.Attatched)
				{
					objRTC.DrawPrintArrow(objGraphics, rcBounds, Width, Height);
				}
			}
			#endregion
		}
		protected void PrintPageEventHandler(object Sender, System.Drawing.Printing.PrintPageEventArgs e)
		{
			#region Implementation
			// Display units make printed coordinates match screen pixels closely enough for the
			// layout code.
			e.Graphics.PageUnit = System.Drawing.GraphicsUnit.Display;
			// Margin offset and legend are switched on only for this page. They are reset
			// afterwards so the screen drawing is unchanged.
			MarginOffset = (Parent.Parent as DalleRex.PlugIn.IPlugInFormPrinting).PrinterSettings.Margins.Top;
			ShowLegend = true;
			Draw(e.Graphics, e.MarginBounds, true);
			DrawTextControls(e.Graphics, e.MarginBounds);
			ShowLegend = false;
			MarginOffset = 0;
			#endregion
		}
		#endregion

		#region GraphWindow class members
		/// <summary>
		/// Specifies whether to show the legend on the printed/drawn graph
		/// </summary>
		public bool ShowLegend = false;
		/// <summary>
		/// Specifies whether to zoom out
		/// </summary>
		public bool ZoomOutMode = false;
		/// <summary>
		/// Redraws the graph when the window has changed size.
		/// </summary>
		private void GraphWindow_Resize(object sender, System.EventArgs e)
		{
			#region Implementation
			// Resizes are ignored while Initialising is true. That flag starts as true and the
			// owner has to clear it.
			if (m_blnInitialising == false)
			{
				this.UpdateGraph();
			}
			#endregion
		}
		#endregion

		#region Class Resources
		private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("GraphControl.Language", System.Reflection.Assembly.GetExecutingAssembly());
		private static Valmebex.Utilities.ResourceManagerEx objCommonDataResourceManager = new Valmebex.Utilities.ResourceManagerEx("DalleRex.CommonData.Language", System.Reflection.Assembly.GetAssembly(typeof(DalleRex.CommonData.LoggingFunction)));
		#endregion
	}
}
