/*
 * A time axis on top of Axis. Scale values are seconds after StartTime, with ScaleMin fixed at 0
 * and ScaleMax holding the span. It converts between times and pixel positions through
 * Interpolate, and picks a tick step from a table keyed by span in seconds. After scaling it snaps
 * the start time to that step and labels each tick with a time and a date.
 */
using System;
using System.Text;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using DalleRex.CommonData;


namespace DalleRex.Graph
{
	public class TimeAxis : Axis
	{
		private static ResourceManager resourceManager = new ResourceManager("GraphControl.Language",Assembly.GetExecutingAssembly());

		#region Autoscale Table
		/// <summary>
		/// Each row holds a minimum span, a maximum span and a tick step Round, all in seconds. A
		/// 3000 s span fits the 900–3600 row and gets 5-minute ticks.
		/// </summary>
		private AutoScaleTableItem[] AutoScaleTimeAxisTable  = new AutoScaleTableItem[]
			{
				new AutoScaleTableItem(1, 120, 10, 0),
				new AutoScaleTableItem(120, 900, 1 * 60, 0),
				new AutoScaleTableItem(900, 3600, 5 * 60, 0),
				new AutoScaleTableItem(3600, 14400, 15 * 60, 0),
				new AutoScaleTableItem(14400, 28800, 30 * 60, 0),
				new AutoScaleTableItem(28800, 43200, 60 * 60, 0),
				new AutoScaleTableItem(43200, 24 * 3600, 2 * 60 * 60, 0),
				new AutoScaleTableItem(24 * 3600, 3 * 24 * 3600, 4 * 60 * 60, 0),
				new AutoScaleTableItem(2 * 24 * 3600, 6 * 24 * 3600, 12 * 60 * 60, 0),
				new AutoScaleTableItem(6 * 24 * 3600, 31 * 24 * 3600, 1 * 24 * 3600, 0),
				new AutoScaleTableItem(31 * 24 * 3600, 365 * 24 * 3600 / 2, 2 * 24 * 3600, 0),
				new AutoScaleTableItem(365 * 24 * 3600 / 2, 3 * 365 * 24 * 3600 / 2, 31 * 24 * 3600, 0),
				new AutoScaleTableItem(3 * 365 * 24 * 3600 / 2, 5 * 365 * 24 * 3600, 365 * 24 * 3600, 0)
			};
		#endregion

		/// <summary>
		/// Stays at DateTime(0) until the constructor sets the start.
		/// </summary>
		private System.DateTime m_dtStart=new DateTime(0);

		public TimeAxis()
		{
			// Start is set before finish, so ScaleMax is measured from the new start.
			// The default span is the past month.
			DateTime dtNow=DateTime.Now;
			StartTime=dtNow.AddMonths(-1);
			FinishTime=dtNow;
			Label=resourceManager.GetString("srTime");
		}

		public System.DateTime StartTime
		{
			get{return m_dtStart;}
			set
			{
				m_dtStart=value;
				// Setting the start resets ScaleMin to 0 but keeps ScaleMax, so the finish moves
				// with it. With a 7200 s span, moving the start an hour later also moves the
				// finish an hour later.
				ScaleMin=0;
			}
		}

		public System.DateTime FinishTime
		{
			get{return StartTime.AddSeconds(ScaleMax);}
			// For example, a start at 10:00 and a finish of 12:00 store ScaleMax as 7200.
			set{ScaleMax=(value-m_dtStart).TotalSeconds;}
		}

		public int InterpolateTime(DateTime dtRangeMid)
		{
			// The value is the seconds left until FinishTime, mapped from the range
			// ScaleMax..ScaleMin onto Start..Start+Length. FinishTime itself gives 0 seconds,
			// which pairs with the ScaleMin end.
			return(
				Interpolate((FinishTime-dtRangeMid).TotalSeconds,
				ScaleMax,ScaleMin,
				Start,Start+Length)
				);
		}

		public DateTime GetTime(int iXPosition)
		{
			DateTime dt=StartTime;
			// The reverse mapping turns a pixel in Start..Start+Length into seconds in
			// ScaleMin..ScaleMax, then adds them to StartTime.
			return(dt.AddSeconds(TimeSpan.FromSeconds(Interpolate(iXPosition,Start,Start+Length,ScaleMin,ScaleMax)).TotalSeconds));
		
		}

		public override string GetTickLabelValue(int iTickIndex, double dScaleMin, double dScaleMax)
		{
			// Tick i falls i*Round seconds after StartTime, so tick 4 with a 300 s step is 20
			// minutes in. The dScaleMin and dScaleMax arguments are not used.
			double dSeconds=iTickIndex*CurrentAutoScaleTableItem.Round;
			DateTime dtTime=StartTime.AddSeconds(dSeconds);
			
			// Spans shorter than the first row's maximum (120 s) use the long time format; longer
			// spans use the short one.
			string strTime=(ScaleRange<AutoScaleTimeAxisTable[0].Max)?dtTime.ToLongTimeString():dtTime.ToShortTimeString();

			string strDate = dtTime.ToShortDateString() ;
			return strTime+"\n"+strDate;
		}

		protected override void PostScaleAdjustment()
		{
			System.DateTime dtPreviousStartTime;
			dtPreviousStartTime=StartTime;
			// Seconds are counted from a fixed reference of 1 January 2000, so the rounding lands
			// on step boundaries counted from that point.
			double dv=(StartTime-new DateTime(2000,1,1,0,0,0)).TotalSeconds;
			double r=RoundValue(dv,CurrentAutoScaleTableItem.Round,true);
			// The start moves by the rounding difference, and the finish moves with it because
			// ScaleMax is kept.
			StartTime=StartTime.AddSeconds((r-dv));			
			if (!FixedScaleRange)
			{
				// When the range is not fixed, the finish is saved and the start is rounded again
				// from its previous value with the other RoundValue mode. Restoring the finish
				// afterwards makes the span change instead of the end moving.
				DateTime dtp=FinishTime;
				double r1=RoundValue(dv,CurrentAutoScaleTableItem.Round,false);
				StartTime=dtPreviousStartTime.AddSeconds(r1-dv);
				FinishTime=dtp;
			}
		}
		
		protected override AutoScaleTableItem[] GetAutoScaleTableItems()
		{
			return AutoScaleTimeAxisTable;
		}

		public override void CalculateLabelLimits(System.Drawing.Graphics objGraphics, System.Drawing.SizeF sfTickLabelLimits, System.Collections.ArrayList arTraces)
		{
			SizeF objsf_Label = objGraphics.MeasureString(this.Label, AxisFont);
			// The axis label area is twice the label text height.
			m_iLabelWidth = (int)(objsf_Label.Height * 2);
			
			if((this.Orientation == AxisOrientation.Vertical && Axis.GraphOrientation == GraphOrientation.Portrait) ||
				(this.Orientation == AxisOrientation.Horizontal && Axis.GraphOrientation == GraphOrientation.Landscape))
			{
				// When tick labels run along this axis, their width plus LABEL_WIDTH_EXTRA is
				// used; otherwise their height is used.
				m_iTickLabelWidth = (int)(sfTickLabelLimits.Width * LABEL_WIDTH_EXTRA);
			}
			else
			{
				m_iTickLabelWidth = (int)sfTickLabelLimits.Height;
			}
			// Ticks are 10% of the tick label size, so 60 gives 6.
			TickLength = (int)(m_iTickLabelWidth*0.1);

		}

		protected override bool SuitableAutoScaleTableItem(AutoScaleTableItem objAutoScaleTableItem)
		{
			// The minimum is inclusive and the maximum exclusive, so a 120 s span picks the second
			// row, not the first.
			return (
				ScaleRange>= objAutoScaleTableItem.Min &&
				ScaleRange< objAutoScaleTableItem.Max);
		}

		public void Draw(Graphics objGraphics, int iLength, ArrayList arTraces)
		{
			// Forwards to the base Draw with false as the fourth argument.
			Draw(objGraphics,iLength, arTraces, false);
		}


	}
}
