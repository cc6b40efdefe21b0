/*
 * Lays out and draws one graph axis: it turns a data range into a rounded scale with evenly spaced
 * ticks, then paints the axis line, tick marks, tick labels, optional grid lines, threshold lines
 * and the axis title. Draw calls CalculateLabelLimits, which first runs CalclateScaleDivisor to
 * pick a row from the subclass's auto-scale table, round ScaleMin down and ScaleMax up and set
 * m_iNumTicks, then measures the end tick labels so the subclass can size the bands that make up
 * Width. The scale setters and CalclateScaleDivisor share the m_bResetBeforeRoundValues flag, so
 * the pre-rounding limits keep the caller's values while rounding runs. The static settings are
 * shared by every axis instance.
 */
using System;
using System.Drawing;
using System.Collections;

namespace DalleRex.Graph
{
	public abstract class Axis
	{
		/// <summary>
		/// These statics are shared by all axes, so changing one affects every axis drawn
		/// afterwards; TickLength is how far each tick mark reaches on each side of the axis line.
		/// </summary>
		public static int TickLength = 5;
		public static Font AxisFont = new Font("Arial",12,FontStyle.Regular);
		public static bool ShowGrid = false;
		public static GraphOrientation GraphOrientation = DalleRex.Graph.GraphOrientation.Portrait;

		/// <summary>
		/// Band sizes across the axis: m_iLabelWidth holds the title and m_iTickLabelWidth the tick
		/// labels; subclasses reset both in CalculateLabelLimits, and Width is their sum.
		/// </summary>
		protected int m_iLabelWidth = 10;
		protected int m_iTickLabelWidth = 5;
		protected const double LABEL_WIDTH_EXTRA = 1.5;
		protected const double LABEL_HEIGHT_EXTRA = 2;

		/// <summary>
		/// Tick count including both ends, set by CalclateTickCount; drawing divides Length into
		/// m_iNumTicks-1 equal gaps.
		/// </summary>
		protected int m_iNumTicks = 10;

		/// <summary>
		/// Position is the axis line's coordinate across the plot (x for a vertical axis, y for a
		/// horizontal one); the axis runs from Start to Start+Length along the other coordinate.
		/// </summary>
		public int Position;
		public int Start;
		public int Length;

		/// <summary>
		/// The limits start inverted at the largest and smallest doubles, so until real limits are
		/// set ScaleRange overflows to negative infinity and CalclateScaleDivisor falls back to a 0
		/// to 0.1 scale.
		/// </summary>
		private double m_dScaleMin = 1.7976931348623157E+308;
		private double m_dScaleMax = -1.7976931348623157E+308;
		/// <summary>
		/// Limits as last set from outside CalclateScaleDivisor, before any rounding; NaN until a
		/// limit is first set.
		/// </summary>
		protected double m_dScaleMinBeforeRounding = double.NaN;
		protected double m_dScaleMaxBeforeRounding = double.NaN;
		/// <summary>
		/// While false, the ScaleMin and ScaleMax setters leave the pre-rounding copies untouched.
		/// </summary>
		private bool m_bResetBeforeRoundValues = true;
		
		private double m_dRestoreScaleMin = 1.7976931348623157E+308;
		private double m_dRestoreScaleMax = -1.7976931348623157E+308;
		/// <summary>
		/// When set, CalclateScaleDivisor rounds ScaleMax down rather than up, so the top limit
		/// never ends above the value it was given.
		/// </summary>
		private bool m_bFixedScaleRange;
		
		public AxisScale AxisScale;

		static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("GraphControl.Language", System.Reflection.Assembly.GetExecutingAssembly());
		
		//brush used to draw the axis
		protected SolidBrush		m_objAxisBrush = new SolidBrush(Color.Black);
		protected Pen				m_objAxisPen = new Pen(Color.Black);

		public AxisOrientation Orientation;

		public string Label="";
		
		public Threshold ValueThreshold = new Threshold(ThresholdType.Value,Color.Black);
		public Threshold MinThreshold = new Threshold(ThresholdType.Min,Color.Red);
		public Threshold MaxThreshold = new Threshold(ThresholdType.Max,Color.Green);
		public Threshold AverageThreshold = new Threshold(ThresholdType.Average,Color.Orange);

		/// <summary>
		/// One row of an auto-scale table: a bracket of scale ranges from Min to Max, the Round
		/// step used both to round the limits and to space the ticks, and the decimal places for
		/// tick labels.
		/// </summary>
		public struct AutoScaleTableItem
		{
			public AutoScaleTableItem(double dMin, double dMax, double dRound, int iDecimalPlaces)
			{
				Min = dMin;
				Max = dMax;
				Round = dRound;
				DecimalPlaces = iDecimalPlaces;
			}
			public readonly double Min;
			public readonly double Max;
			public readonly double Round;
			public readonly int DecimalPlaces;
		}

		/// <summary>
		/// Row chosen by the last CalclateScaleDivisor run; its Round step decides the tick count.
		/// </summary>
		public AutoScaleTableItem CurrentAutoScaleTableItem = new AutoScaleTableItem(0,0,0,0);
		
		public AxisAlignment Alignment;

		/// <summary>
		/// Runs Length along the axis from Start and Width across it from Position; Length and
		/// Width are passed as width and height whatever the orientation.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				return new Rectangle(Start,Position,Length,Width);
			}
		}

		public bool FixedScaleRange
		{
			get
			{
				return m_bFixedScaleRange;
			}
			set
			{	
				m_bFixedScaleRange = value;
			}
		}

		public Color AxisColour
		{
			get
			{
				// Only the tick label brush follows this colour; the axis line, ticks, grid and
				// title use the colour of m_objAxisPen.
				return m_objAxisBrush.Color;
			}
			set
			{
				m_objAxisBrush.Color = value;
			}
		}

		//the min value on the scale
		public double ScaleMin
		{
			get
			{
				return m_dScaleMin;
			}
			set
			{
				// Under AxisScale.FixedZero the minimum is pinned to 0 whatever value is given;
				// outside CalclateScaleDivisor the stored value is also kept as the pre-rounding
				// minimum.
				m_dScaleMin = (this.AxisScale != DalleRex.Graph.AxisScale.FixedZero) ? value : 0;
				if(m_bResetBeforeRoundValues)
				{
					m_dScaleMinBeforeRounding = m_dScaleMin;
				}
			}
		}

		//the max value on the scale
		public double ScaleMax
		{
			get
			{
				return m_dScaleMax;
			}
			set
			{
				m_dScaleMax = value;
				if(m_bResetBeforeRoundValues)
				{
					m_dScaleMaxBeforeRounding = m_dScaleMax;
				}
			}
		}

		//the min value on the scale
		public double RestoreScaleMin
		{
			get
			{
				return m_dRestoreScaleMin;
			}
			set
			{
				// FixedZero pins the restore minimum to 0 as well, matching ScaleMin.
				m_dRestoreScaleMin = (this.AxisScale != DalleRex.Graph.AxisScale.FixedZero) ? value : 0;
			}
		}

		//the max value on the scale
		public double RestoreScaleMax
		{
			get
			{
				return m_dRestoreScaleMax;
			}
			set
			{
				m_dRestoreScaleMax = value;
			}
		}

		public double ScaleRange
		{
			get
			{
				// Negative infinity while both limits still hold their initial extremes, and
				// negative whenever ScaleMin exceeds ScaleMax.
				return ScaleMax-ScaleMin;
			}
		}

		//event fired when the Axis has been recalculated
		public event AxisCalcEventHandler OnPostAxisCalc;

		public int Width
		{
			get
			{
				// Thickness of the axis band across its line, used for Bounds and for placing the
				// title.
				return m_iLabelWidth+m_iTickLabelWidth;
			}
		}
				
		public abstract string GetTickLabelValue(int iTickIndex, double dScaleMin, double dScaleMax);

		public static double Interpolate(double dSourceValue, double dMinSourceValue, double dMaxSourceValue, double dMinTargetValue, double dMaxTargetValue)
		{
			// Linear map between ranges; the target may run backwards, e.g. Interpolate(25, 0,
			// 100, 210.0, 10.0) gives 210 - 200*25/100 = 160. Equal source limits give an infinite
			// or NaN result.
			return dMinTargetValue+(((dMaxTargetValue-dMinTargetValue)*(dSourceValue-dMinSourceValue))/(dMaxSourceValue-dMinSourceValue));
		}

		public static int Interpolate(double dSourceValue, double dMinSourceValue, double dMaxSourceValue, int iMinTargetValue, int iMaxTargetValue)
		{
			// Pixel overload; Math.Round sends halves to the even integer.
			return (int)Math.Round(Interpolate(dSourceValue,  dMinSourceValue,  dMaxSourceValue,  (double)iMinTargetValue, (double)iMaxTargetValue));
		}

		public abstract void CalculateLabelLimits(System.Drawing.Graphics objGraphics, SizeF sfTickLabelLimits, System.Collections.ArrayList arTraces);

		protected abstract AutoScaleTableItem[] GetAutoScaleTableItems();
		protected virtual void UpdateTickFormat() {;}

		protected abstract bool SuitableAutoScaleTableItem(AutoScaleTableItem objAutoScaleTableItem);
		
		protected virtual void PostScaleAdjustment() {;}

		public virtual void CalculateLabelLimits(System.Drawing.Graphics objGraphics, System.Collections.ArrayList arTraces)
		{
			// The scale must be recalculated first, because the tick labels measured next depend
			// on the rounded limits and on m_iNumTicks; the larger width and height of the first
			// and last labels stand in for every tick label's size.
			CalclateScaleDivisor();
			SizeF sfMin = objGraphics.MeasureString(GetTickLabelValue(0,ScaleMin,ScaleMax),AxisFont);
			SizeF sfMax = objGraphics.MeasureString(GetTickLabelValue(m_iNumTicks-1,ScaleMin,ScaleMax),AxisFont);
			SizeF sfTickLabelSize = new SizeF(Math.Max(sfMin.Width,sfMax.Width),Math.Max(sfMin.Height,sfMax.Height));
			CalculateLabelLimits(objGraphics,sfTickLabelSize,arTraces);
		}	

		public static bool IsZeroValue(double dValue)
		{
			// Uses four decimal places, the same precision RoundValue tests multiples at.
			return IsZeroValue(dValue, 4);
		}

		public static bool IsZeroValue(double dValue, int iDecimalPlaces)
		{
			// Scales by 10^iDecimalPlaces and rounds with Convert.ToInt64, so at 4 places 0.00004
			// counts as zero and 0.00006 does not; the infinity test comes first because
			// Convert.ToInt64 throws OverflowException on infinity.
			return(!double.IsInfinity(dValue) && Convert.ToInt64(dValue*Math.Pow(10,iDecimalPlaces)) == 0);
		}

		protected double RoundValue(double dValue, double dRound, bool bUp)
		{
			// Values that are zero at four decimals come back as exactly 0, so tiny residues never
			// produce a limit like 0.00001.
			if(!IsZeroValue(dValue))
			{
				if(bUp)
				{
					// Multiples are tested in fixed point at four decimals, so dRound must be at
					// least 0.0001 or the modulo divisor becomes 0. Rounding up, 7.3 with step 5
					// gives (long)(12.3/5) = 2, so 10; an exact multiple such as 10 is left alone.
					if(((long)(dValue*10000))%((long)(dRound*10000)) != 0)
					{
						dValue = ((long)((dValue+dRound)/dRound))*dRound;
					}
				}
				else
				{
					if(((long)(dValue*10000))%((long)(dRound*10000)) != 0)
					{
						// The long cast truncates toward zero, so negatives subtract one step
						// first: -7.3 with step 5 gives (long)(-12.3/5) = -2, so -10; positives
						// truncate directly, 7.3 giving 5.
						if(dValue < 0)
						{
							dValue = ((long)((dValue-dRound)/dRound))*dRound;
						}
						else
						{
							dValue = ((long)((dValue)/dRound))*dRound;
						}
					}
				}
			}
			else
			{
				dValue = 0;
			}
			return dValue;
		}

		protected int CalclateTickCount()
		{
			// Gaps between the rounded limits plus one: limits 2 and 8 with step 1 give 6 gaps and
			// 7 ticks.
			int iRange = Convert.ToInt32(Math.Round(ScaleRange/CurrentAutoScaleTableItem.Round));
			return iRange+1;
		}
		
		/// <summary>
		/// Picks the table row for the current range, rounds the limits to its step and recounts
		/// ticks. Example with the ScaleAxis table: limits 2.3 and 7.8 give range 5.5, which
		/// selects the row with step 1 and no decimals, so the scale becomes 2 to 8 with 7 ticks.
		/// </summary>
		protected void CalclateScaleDivisor()
		{
			// Rounding writes ScaleMin and ScaleMax through their setters; clearing the flag keeps
			// the unrounded limits the caller set.
			m_bResetBeforeRoundValues = false;

			try
			{				
				if(!double.IsInfinity(ScaleRange))
				{
					// A zero range has no usable table row, so it is widened to 0.2 around the
					// value, or under FixedZero the maximum becomes 1 over a 0 minimum.
					if(IsZeroValue(ScaleRange))
					{
						if(this.AxisScale != DalleRex.Graph.AxisScale.FixedZero)
						{
							ScaleMax += 0.1;
							ScaleMin -= 0.1;
						}
						else
						{
							ScaleMax = 1;
						}					
					}
					
                    int iItem;
					AutoScaleTableItem[] AutoScaleTable = GetAutoScaleTableItems();
					// Rows are tried in order and the first the subclass accepts wins.
					for(iItem=0; iItem<AutoScaleTable.Length; iItem++)
					{
						if(SuitableAutoScaleTableItem(AutoScaleTable[iItem]))
						{
							break;	
						}
					}
					
					// When no row matches, iItem moves to the last row, which the assignment below
					// then selects; the tick count is recomputed after rounding in every case.
					if(iItem >= AutoScaleTable.Length)
					{
						CurrentAutoScaleTableItem = new AutoScaleTableItem(ScaleMin,ScaleMax,ScaleMin+((ScaleMax-ScaleMin)/2),2);
						iItem = AutoScaleTable.Length-1;
						m_iNumTicks = 3;
					}
					
					CurrentAutoScaleTableItem = AutoScaleTable[iItem];
					// Under FixedZero the minimum is already 0 and stays there.
					if(this.AxisScale != DalleRex.Graph.AxisScale.FixedZero)
					{
						ScaleMin = RoundValue(ScaleMin,CurrentAutoScaleTableItem.Round,false);
					}
					ScaleMax = RoundValue(ScaleMax,CurrentAutoScaleTableItem.Round,!FixedScaleRange);
					m_iNumTicks = CalclateTickCount();

					// Subclass hooks run after the limits and tick count are final, and before
					// listeners are told of the new scale.
					PostScaleAdjustment();
					UpdateTickFormat();

					if(OnPostAxisCalc != null)
					{
						OnPostAxisCalc(this,new AxisCalcEventArgs(this));
					}
				}
				else
				{
					// An infinite range, including the initial unset state, becomes a fixed 0 to
					// 0.1 scale without any table lookup.
					ScaleMax = 0.1;
					ScaleMin = 0;
				}
			}
			finally
			{
				// Restored even if a hook or listener throws, so later outside sets of the limits
				// are recorded as pre-rounding values again.
				m_bResetBeforeRoundValues = true;
			}
		}

		//draw the axis
		public void Draw(System.Drawing.Graphics objGraphics, int iLength, System.Collections.ArrayList arTraces, bool bShowThresholds)
		{
			// Recalculating on every draw keeps the ticks matched to the current ScaleMin and
			// ScaleMax.
			CalculateLabelLimits(objGraphics,arTraces);
			SizeF sfMin = objGraphics.MeasureString(GetTickLabelValue(0,ScaleMin,ScaleMax),AxisFont);
			SizeF sfMax = objGraphics.MeasureString(GetTickLabelValue(m_iNumTicks-1,ScaleMin,ScaleMax),AxisFont);
			SizeF sfTickLabelSize = new SizeF(Math.Max(sfMin.Width,sfMax.Width),Math.Max(sfMin.Height,sfMax.Height));

			//identify the start and end positions of the offset (Start and Start+Length) using the interpolate
			int iOffset = Convert.ToInt32(objGraphics.MeasureString(GetTickLabelValue(0,ScaleMin,ScaleMax),AxisFont).Width)/2+1;
			// iSkip counts how many ticks to leave unlabelled between labels so half-label widths
			// don't overlap. Example: Start 0, Length 100, 11 ticks 10 apart, first label 30 wide
			// gives iOffset 16; ticks 1 to 3 minus 16 stay below 16 but tick 4 gives 24, so iSkip
			// is 3 and ticks 0, 4 and 8 get labels.
			int iInterpolateReading = Start+iOffset;
			int iSkip;
			for(iSkip=0; iInterpolateReading>(Interpolate(iSkip+1,0,m_iNumTicks-1,Start,Start+Length)-iOffset) && (iSkip<m_iNumTicks); iSkip++)
			{;}

			Brush TitleBrush = new SolidBrush(m_objAxisPen.Color);
			StringFormat DisplayFormat;
			// In landscape the tick label text runs vertically.
			if(GraphOrientation == DalleRex.Graph.GraphOrientation.Landscape)
			{
				DisplayFormat = new StringFormat(StringFormatFlags.DirectionVertical);
			}
			else
			{
				DisplayFormat = new StringFormat();
			}
			DisplayFormat.Trimming = StringTrimming.None;
			
            int iPosition;
            int iPerpendicularStart;
            int iPerpendicularEnd;
            int iLabelHeight;
            int iTickIndex;
            int iLabelTickIndex;
            int iTickPosition;
            Rectangle TickLabelDrawPos;
            Rectangle DrawPos;

            // The vertical axis line is drawn at x = Position from Start to Start+Length; ticks,
            // labels, grid, thresholds and title follow in that order.
            if (Orientation == AxisOrientation.Vertical)
			{
				//draw the vertical axis line at the mid point across the extreme left of the control
				objGraphics.DrawLine(m_objAxisPen,Position,Start,Position,Start+Length);
				
				//calculate the start and end pos of the grid lines
				iPerpendicularStart = 0;
				iPerpendicularEnd = 0;
				// After puts the tick labels to the right of the line and the grid span to its
				// left; Before does the opposite.
				if(Alignment == AxisAlignment.After)
				{
					iPerpendicularStart = Position - iLength;
					iPerpendicularEnd = Position;
					DisplayFormat.Alignment = StringAlignment.Near;
				}
				else
				{
					iPerpendicularStart = Position;
					iPerpendicularEnd = Position + iLength;
					DisplayFormat.Alignment = StringAlignment.Far;
				}
				if(GraphOrientation == DalleRex.Graph.GraphOrientation.Landscape)
				{
					DisplayFormat.Alignment = StringAlignment.Center;
				}
				DisplayFormat.LineAlignment = StringAlignment.Center;

				// Half the tick spacing times the labelled stride, so each label box is centred on
				// its tick and as tall as the space it covers.
				iLabelHeight = (int)((double)Length/(m_iNumTicks-1)/2)*(iSkip+1);
				
				//draw the tick marks
				iLabelTickIndex = 0;
				for(iTickIndex=0; iTickIndex<m_iNumTicks; iTickIndex++)
				{
					// Tick 0 is at Start and the last tick at Start+Length.
					iTickPosition = Interpolate(iTickIndex,0,m_iNumTicks-1,Start,Start+Length);

					//draw the ticks
					objGraphics.DrawLine(m_objAxisPen,Position - TickLength,iTickPosition,Position + TickLength,iTickPosition);

					//calculate the postion to display the tick label
					if(Alignment == AxisAlignment.After)
					{
						TickLabelDrawPos = new Rectangle(Position + TickLength ,iTickPosition-iLabelHeight,m_iTickLabelWidth,iLabelHeight*2);
					}
					else
					{
						TickLabelDrawPos = new Rectangle(Position - TickLength - m_iTickLabelWidth ,iTickPosition-iLabelHeight,m_iTickLabelWidth,iLabelHeight*2);
					}

					//draw the tick label
					if(iLabelTickIndex == 0)
					{
						// Labels go only on ticks where the skip counter has cycled back to 0.
						objGraphics.DrawString(GetTickLabelValue(iTickIndex,ScaleMin,ScaleMax),AxisFont,m_objAxisBrush,TickLabelDrawPos,DisplayFormat);
					}

					//draw the grid
					if(ShowGrid && (((Orientation == AxisOrientation.Horizontal) && (Alignment == AxisAlignment.After)) ||
						((Orientation == AxisOrientation.Vertical) && (GraphOrientation == DalleRex.Graph.GraphOrientation.Portrait) && (Alignment == AxisAlignment.Before)) ||
						((Orientation == AxisOrientation.Vertical) && (GraphOrientation == DalleRex.Graph.GraphOrientation.Landscape) && (Alignment == AxisAlignment.After))))
					{
						// Grid lines are drawn from just one alignment per graph orientation, so
						// two vertical axes on either side don't both draw the same lines.
						objGraphics.DrawLine(m_objAxisPen,iPerpendicularStart,iTickPosition,iPerpendicularEnd,iTickPosition);
					}
					
					// The counter cycles 0 to iSkip, labelling every (iSkip+1)th tick.
					if(iLabelTickIndex < iSkip)
					{
						iLabelTickIndex++;
					}
					else
					{
						iLabelTickIndex = 0;
					}
				}
				
				if(bShowThresholds)
				{
					DrawThresolds(objGraphics, iLength);
				}

				if(Alignment == AxisAlignment.After)
				{
					// The title band lies beyond the tick label band, on the same side of the line
					// as the tick labels.
					DrawPos = new Rectangle(Position + m_iTickLabelWidth,Start,Width-m_iTickLabelWidth,Length);
				}
				else
				{
					DrawPos = new Rectangle(Position-Width,Start,Width-m_iTickLabelWidth,Length);
				}

				GraphWindow.DrawCenteredVerticalString(objGraphics,Label,AxisFont,TitleBrush,DrawPos);
			}
			else
			{
				//draw the horizontal axis line at the mid point across the extreme top/bottom the control
				objGraphics.DrawLine(m_objAxisPen,Start,Position,Start+Length,Position);

				// After puts labels below the line and the grid above it, spanning up to
				// Position-iLength; Before reverses both.
				int Top = 0;
				int Bottom = 0;
				if(Alignment == AxisAlignment.After)
				{
					Top = Position;
					Bottom = Position-iLength;
					DisplayFormat.LineAlignment = StringAlignment.Near;
				}
				else
				{
					Top = Position-iLength;
					Bottom = Position;
					DisplayFormat.LineAlignment = StringAlignment.Far;
				}
				DisplayFormat.Alignment = StringAlignment.Center;

				int LabelWidth = (int)((double)Length/(m_iNumTicks-1)/2);
				// The measured width of this sample text is the common width of every tick label
				// box, each centred on its tick.
				SizeF sfMaxTickLabelWidth = objGraphics.MeasureString("WW/WW/WWWW",AxisFont);

				//draw the tick marks
				iLabelTickIndex = 0;
				for(iTickIndex=0; iTickIndex<m_iNumTicks; iTickIndex++)
				{
					iTickPosition = Interpolate(iTickIndex,0,m_iNumTicks-1,Start,Start+Length);

					//draw the ticks
					objGraphics.DrawLine(m_objAxisPen,iTickPosition,Position - TickLength,iTickPosition,Position + TickLength);

					//calculate the postion to display the tick label
					if(Alignment == AxisAlignment.After)
					{
						TickLabelDrawPos = new Rectangle(iTickPosition-(int)(sfMaxTickLabelWidth.Width/2),Position + TickLength ,(int)sfMaxTickLabelWidth.Width,m_iTickLabelWidth);
					}
					else
					{						
						TickLabelDrawPos = new Rectangle(iTickPosition-(int)(sfMaxTickLabelWidth.Width/2),Position - TickLength - m_iTickLabelWidth,(int)sfMaxTickLabelWidth.Width,m_iTickLabelWidth);
					}
					
					//draw the tick label
					if(iLabelTickIndex == 0)
					{
						objGraphics.DrawString(GetTickLabelValue(iTickIndex,ScaleMin,ScaleMax),AxisFont,m_objAxisBrush,TickLabelDrawPos,DisplayFormat);
					}

					//draw the grid
					if(ShowGrid)
					{
						// Unlike the vertical axis, a horizontal axis draws grid lines whenever
						// ShowGrid is set, whatever its alignment.
						objGraphics.DrawLine(m_objAxisPen,iTickPosition,Top,iTickPosition,Bottom);
					}

					if(iLabelTickIndex < iSkip)
					{
						iLabelTickIndex++;
					}
					else
					{
						iLabelTickIndex = 0;
					}
				}

				if(bShowThresholds)
				{
					DrawThresolds(objGraphics, iLength);
				}

				if(Alignment == AxisAlignment.After)
				{
					// The title band sits beyond the tick marks and tick labels, on the side the
					// labels are on.
					DrawPos = new Rectangle(Start,Position+m_iTickLabelWidth+TickLength,Length,m_iLabelWidth);
				}
				else
				{
					DrawPos = new Rectangle(Start,Position-m_iTickLabelWidth-TickLength-m_iLabelWidth,Length,m_iLabelWidth);
				}
				GraphWindow.DrawCenteredString(objGraphics,Label,AxisFont,TitleBrush,DrawPos);
			}
		}

		//draw the thresholds
		public void DrawThresolds(System.Drawing.Graphics objGraphics, int iLength)
		{					
			ValueThreshold.Draw(objGraphics,this, iLength);
			MinThreshold.Draw(objGraphics,this, iLength);
			MaxThreshold.Draw(objGraphics,this, iLength);
			AverageThreshold.Draw(objGraphics,this, iLength);
		}
	
		/// <summary>
		/// A horizontal or vertical dashed line at a given scale value, drawn across the plot only
		/// when Visible is set.
		/// </summary>
		public class Threshold
		{
			public bool Visible = false;
			public Color Color = Color.Black;
			public double Value = 0;
			
			/// <summary>
			/// Two units wide and dashed; its colour is taken from the constructor argument.
			/// </summary>
			private Pen m_objThresholdPen = new Pen(Color.Black,2);
			public readonly ThresholdType ThresholdType;

			public Threshold(ThresholdType eThresholdType, Color crColor)
			{
				m_objThresholdPen.Color = crColor;
				ThresholdType = eThresholdType;
				m_objThresholdPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			}

			public void Draw(System.Drawing.Graphics objGraphics, Axis objAxis, int iLength)
			{
				if(Visible)
				{
					int Top = 0;
					int Bottom = 0;
					// The line spans iLength from the axis: toward lower x for a vertical After
					// axis, toward higher x for other vertical axes, and toward lower y for
					// horizontal axes.
					if((objAxis.Alignment == AxisAlignment.After) && (objAxis.Orientation == AxisOrientation.Vertical))
					{
						Top = objAxis.Position - iLength;
						Bottom = objAxis.Position;
					}
					else
					{
						Top = objAxis.Position;
						if(objAxis.Orientation == AxisOrientation.Vertical)
						{
							Bottom = objAxis.Position + iLength;
						}
						else
						{
							Bottom = objAxis.Position - iLength;
						}
					}

					// Maps ScaleMax to Start and ScaleMin to Start+Length, the same direction
					// ScaleAxis uses for readings and tick labels.
					int iThresholdPosition = Axis.Interpolate((double)Value,objAxis.ScaleMax,objAxis.ScaleMin,objAxis.Start,objAxis.Start+objAxis.Length);
					if(objAxis.Orientation == AxisOrientation.Vertical)
					{
						objGraphics.DrawLine(m_objThresholdPen, Top, iThresholdPosition, Bottom, iThresholdPosition);
					}
					else
					{
						objGraphics.DrawLine(m_objThresholdPen, iThresholdPosition, Top, iThresholdPosition, Bottom);
					}
				}
			}
		}
	}
}
