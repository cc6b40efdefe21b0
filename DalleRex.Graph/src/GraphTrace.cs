using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DalleRex.CommonData;

namespace DalleRex.Graph
{
	/// <summary>
	/// One logging function drawn on a graph: its pen, the time axis it is drawn against, the
	/// units it is shown in (its scale axis's units) and the object it came from. Its selected
	/// range is the time span last drawn (all of its data until it is drawn); the statistics of
	/// the readings in that span, in the shown units, feed the legend and the threshold lines.
	/// Traces of the same logging function type and readings type share a scale axis.
	/// </summary>
	public class GraphTrace : ICloneable
	{
		private LoggingFunction m_LoggingFunction;
		private Pen m_TracePen;
		private float m_UnselectedTraceWidth;
		private int m_TimeAxis;
		private DataUnitsType m_DataUnitType;
		private BasePWObject m_TagPW;
		private DateTime m_SelectedStart = DateTime.MinValue;
		private DateTime m_SelectedEnd = DateTime.MaxValue;

		public bool ShowTrace = true;
		public bool ShowMinThreshold;
		public bool ShowMaxThreshold;
		public bool ShowAverageThreshold;

		public GraphTrace(LoggingFunction a_objLoggingFunction, Pen a_objPen, int a_intTimeAxis)
		{
			m_LoggingFunction = a_objLoggingFunction;
			m_TracePen = a_objPen;
			m_UnselectedTraceWidth = a_objPen.Width;
			m_TimeAxis = a_intTimeAxis;
			m_DataUnitType = new DataUnitsType(a_objLoggingFunction.DataUnits);
		}

		public LoggingFunction LoggingFunction { get { return m_LoggingFunction; } set { m_LoggingFunction = value; } }
		public Pen TracePen { get { return m_TracePen; } set { m_TracePen = value; } }
		/// <summary>The pen width while the trace is not the selected one (the selected one is drawn 2 wide).</summary>
		public float UnselectedTraceWidth { get { return m_UnselectedTraceWidth; } set { m_UnselectedTraceWidth = value; } }
		/// <summary>The index of the graph's time axis the trace is drawn against.</summary>
		public int TimeAxis { get { return m_TimeAxis; } set { m_TimeAxis = value; } }
		/// <summary>The units the readings are shown in.</summary>
		public DataUnitsType DataUnitType { get { return m_DataUnitType; } set { m_DataUnitType = value; } }
		/// <summary>The site (or remote object) the data came from.</summary>
		public BasePWObject TagPW { get { return m_TagPW; } set { m_TagPW = value; } }

		/// <summary>The site and the function, e.g. "Main Street - Flow 1 Average".</summary>
		public string TraceDescription { get { return CreateTraceDescription(m_LoggingFunction, false); } }
		/// <summary>The description with the reading interval: a trace of the same data has the same one.</summary>
		public string LongTraceDescription { get { return CreateTraceDescription(m_LoggingFunction, true); } }

		public static string CreateTraceDescription(LoggingFunction a_objLoggingFunction, bool a_blnLong)
		{
			string strDescription = string.Format("{0} - {1}", a_objLoggingFunction.SiteName, a_objLoggingFunction.FullDescription);
			if (a_blnLong)
				strDescription += string.Format(" ({0})", new ReadingInterval(a_objLoggingFunction.DataInterval));
			return strDescription;
		}

		/// <summary>True when the two kinds of data are shown on the same scale axis.</summary>
		public static bool DoesDataEquate(LoggingFunctionEnum a_eLoggingFunction1, ReadingsTypeEnum a_eReadingsType1, LoggingFunctionEnum a_eLoggingFunction2, ReadingsTypeEnum a_eReadingsType2)
		{
			return a_eLoggingFunction1 == a_eLoggingFunction2 && a_eReadingsType1 == a_eReadingsType2;
		}

		public bool DoesTraceEquate(GraphTrace a_objGraphTrace)
		{
			return a_objGraphTrace != null && DoesDataEquate(m_LoggingFunction.Type, m_LoggingFunction.ReadingsType, a_objGraphTrace.LoggingFunction.Type, a_objGraphTrace.LoggingFunction.ReadingsType);
		}

		/// <summary>The readings (with a value) of the selected range, in the shown units.</summary>
		private List<double> SelectedReadings()
		{
			List<double> arValues = new List<double>();
			double dValue;
			DateTime dtTime;
			DataUnitsEnum eUnits = m_DataUnitType;
			for (bool bMore = m_LoggingFunction.GetFirstReading(out dValue, out dtTime, m_SelectedStart, eUnits); bMore && dtTime <= m_SelectedEnd; bMore = m_LoggingFunction.GetNextReading(out dValue, out dtTime))
			{
				if (!LoggingFunction.IsNoValueReading(dValue))
					arValues.Add(dValue);
			}
			return arValues;
		}

		public double SelectedRangeMin { get { return Selected(delegate(List<double> v) { return v.Min(); }); } }
		public double SelectedRangeMax { get { return Selected(delegate(List<double> v) { return v.Max(); }); } }
		public double SelectedRangeTotal { get { return Selected(delegate(List<double> v) { return v.Sum(); }); } }
		public double SelectedRangeAverage { get { return Selected(delegate(List<double> v) { return v.Average(); }); } }

		/// <summary>The statistic of the selected range's readings; NO_VALUE when it has none.</summary>
		private double Selected(Func<List<double>, double> statistic)
		{
			List<double> arValues = SelectedReadings();
			return arValues.Count == 0 ? LoggingFunction.NO_VALUE : statistic(arValues);
		}

		/// <summary>
		/// Draws the readings from start to end (and the one either side, so the line runs to the
		/// edges) as a line in the shown units, clipped to the axes; a missing reading breaks the
		/// line. The span becomes the selected range.
		/// </summary>
		public void Draw(Graphics gfx, TimeAxis a_objTimeAxis, ScaleAxis a_objScaleAxis, DateTime a_dtStart, DateTime a_dtEnd, bool a_blnPrinting)
		{
			m_SelectedStart = a_dtStart;
			m_SelectedEnd = a_dtEnd;
			if (!ShowTrace || a_objScaleAxis == null)
				return;
			Region objOldClip = gfx.Clip;
			gfx.SetClip(new Rectangle(a_objTimeAxis.Start, a_objScaleAxis.Start, a_objTimeAxis.Length + 1, a_objScaleAxis.Length + 1));
			List<Point> arLine = new List<Point>();
			double dValue;
			DateTime dtTime;
			DateTime dtFrom = a_dtStart - m_LoggingFunction.DataInterval;
			DateTime dtTo = a_dtEnd + m_LoggingFunction.DataInterval;
			for (bool bMore = m_LoggingFunction.GetFirstReading(out dValue, out dtTime, dtFrom, (DataUnitsEnum)m_DataUnitType); bMore && dtTime <= dtTo; bMore = m_LoggingFunction.GetNextReading(out dValue, out dtTime))
			{
				if (LoggingFunction.IsNoValueReading(dValue))
				{
					DrawLine(gfx, arLine);
					continue;
				}
				arLine.Add(new Point(a_objTimeAxis.InterpolateTime(dtTime), a_objScaleAxis.InterpolateReading(dValue)));
			}
			DrawLine(gfx, arLine);
			gfx.Clip = objOldClip;
		}

		/// <summary>Draws the points as one line (a lone point as a dot) and empties the list.</summary>
		private void DrawLine(Graphics gfx, List<Point> arLine)
		{
			if (arLine.Count == 1)
				gfx.FillRectangle(new SolidBrush(m_TracePen.Color), arLine[0].X - 1, arLine[0].Y - 1, 3, 3);
			else if (arLine.Count > 1)
				gfx.DrawLines(m_TracePen, arLine.ToArray());
			arLine.Clear();
		}

		/// <summary>A copy with its own pen, for the same logging function.</summary>
		public object Clone()
		{
			GraphTrace objClone = (GraphTrace)MemberwiseClone();
			objClone.m_TracePen = (Pen)m_TracePen.Clone();
			return objClone;
		}
	}
}
