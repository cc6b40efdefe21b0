/*
 * Vertical value axis for readings: it supplies the auto-scale table, accepts the first row whose
 * bracket holds ScaleRange, formats tick labels with that row's decimal places and maps readings
 * to pixel positions and back with ScaleMax at Start. Assigning DataUnits after the first time
 * converts the unrounded scale limits, the restore limits and every threshold value from the old
 * units to the new ones. CalculateLabelLimits sizes the title and tick label bands from measured
 * text, setting the Width the base Draw lays out with.
 */
using System.Drawing;
using System.Collections;

namespace DalleRex.Graph
{
	public class ScaleAxis : Axis
	{
		static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("GraphControl.Language", System.Reflection.Assembly.GetExecutingAssembly());
		
		private DalleRex.CommonData.LoggingFunctionEnum m_eLoggingFunction;
		private DalleRex.CommonData.ReadingsType m_eReadingsType;
		private DalleRex.CommonData.DataUnitsType m_objDataUnits;
	
		/// <summary>
		/// Brackets ascend and each step is a tenth of its row's upper bound, so a range at the top
		/// of a bracket gives 11 ticks and one just above its bottom gives about 3 to 6; ranges
		/// above the last bracket match no row and take the last one.
		/// </summary>
		AutoScaleTableItem[] AutoScaleScaleAxisTable = new AutoScaleTableItem[]
		{
			new AutoScaleTableItem(0		, 0.001		, 0.0001	, 4),
			new AutoScaleTableItem(0.001	, 0.005		, 0.0005	, 4),
			new AutoScaleTableItem(0.005	, 0.01		, 0.001	  , 3),
			new AutoScaleTableItem(0.01		, 0.05		, 0.005	  , 3),
			new AutoScaleTableItem(0.05		, 0.1		, 0.01	  , 2),
			new AutoScaleTableItem(0.1		, 0.5		, 0.05	  , 2),
			new AutoScaleTableItem(0.5		, 1			, 0.1		, 1),
			new AutoScaleTableItem(1			, 5			, 0.5		, 1),
			new AutoScaleTableItem(5			, 10		, 1			,	0),
			new AutoScaleTableItem(10		, 50		, 5			,	0),
			new AutoScaleTableItem(50		, 100		, 10		, 0),
			new AutoScaleTableItem(100	, 500		, 50		, 0),
			new AutoScaleTableItem(500	, 1000	, 100		, 0),
			new AutoScaleTableItem(1000	, 5000	, 500		, 0),
			new AutoScaleTableItem(5000	, 10000	, 1000	, 0),
			new AutoScaleTableItem(10000	, 50000	, 5000	, 0),
			new AutoScaleTableItem(50000	, 100000, 10000	, 0),
			new AutoScaleTableItem(100000	, 500000, 50000	, 0),
			new AutoScaleTableItem(500000	, 1E6		, 100000	, 0),
			new AutoScaleTableItem(1E6		, 5E6		, 500000	, 0),
			new AutoScaleTableItem(5E6		, 1E7		, 1E6			, 0),
			new AutoScaleTableItem(1E7		, 5E7		, 5E6			, 0)
		};

		private double m_dScaleMinFormDataType = 1.7976931348623157E+308;
		private double m_dScaleMaxFormDataType = -1.7976931348623157E+308;
		
		private double m_dRestoreScaleMinFormDataType = 1.7976931348623157E+308;
		private double m_dRestoreScaleMaxFormDataType = -1.7976931348623157E+308;

		/// <summary>
		/// Replaced by UpdateTickFormat after every scale calculation.
		/// </summary>
		private string TickFormat = "{0,3:F2}";

		public ScaleAxis(DalleRex.CommonData.LoggingFunctionEnum eLoggingFunction, DalleRex.CommonData.ReadingsType eReadingsType)
		{
			m_eLoggingFunction = eLoggingFunction;
			m_eReadingsType = eReadingsType;
			// Always vertical; the base class places it by Position, Start and Length.
			Orientation = AxisOrientation.Vertical;
		}

		public DalleRex.CommonData.LoggingFunctionEnum LoggingFunction
		{
			get
			{
				return m_eLoggingFunction;
			}
		}

		public DalleRex.CommonData.ReadingsTypeEnum ReadingsType
		{
			get
			{
				return (DalleRex.CommonData.ReadingsTypeEnum)m_eReadingsType;
			}
		}

		public DalleRex.CommonData.DataUnitsType DataUnits
		{
			get
			{
				return m_objDataUnits;
			}
			set
			{
				// The first assignment only records the current limits as a baseline; nothing is
				// converted because there are no previous units.
				if(m_objDataUnits == null)
				{
					//first time
					m_dScaleMinFormDataType = ScaleMin;
					m_dScaleMaxFormDataType = ScaleMax;
					m_dRestoreScaleMinFormDataType = RestoreScaleMin;
					m_dRestoreScaleMaxFormDataType = RestoreScaleMax;
					m_objDataUnits = (value != null)?new DalleRex.CommonData.DataUnitsType((DalleRex.CommonData.DataUnitsEnum)value):null;
					return;
				}
				else
				{
					// Converting the pre-rounding limits means the new scale comes from the
					// caller's values rather than from limits already rounded in the old units;
					// CalclateScaleDivisor rounds them again later.
					if(value != null)
					{
						ScaleMin = DalleRex.CommonData.DataUnitsType.ConvertUnits(m_dScaleMinBeforeRounding,(DalleRex.CommonData.DataUnitsEnum)m_objDataUnits,(DalleRex.CommonData.DataUnitsEnum)value);
						ScaleMax = DalleRex.CommonData.DataUnitsType.ConvertUnits(m_dScaleMaxBeforeRounding,(DalleRex.CommonData.DataUnitsEnum)m_objDataUnits,(DalleRex.CommonData.DataUnitsEnum)value);
						ValueThreshold.Value = DalleRex.CommonData.DataUnitsType.ConvertUnits(ValueThreshold.Value,(DalleRex.CommonData.DataUnitsEnum)m_objDataUnits,(DalleRex.CommonData.DataUnitsEnum)value);
						MinThreshold.Value = DalleRex.CommonData.DataUnitsType.ConvertUnits(MinThreshold.Value,(DalleRex.CommonData.DataUnitsEnum)m_objDataUnits,(DalleRex.CommonData.DataUnitsEnum)value);
						MaxThreshold.Value = DalleRex.CommonData.DataUnitsType.ConvertUnits(MaxThreshold.Value,(DalleRex.CommonData.DataUnitsEnum)m_objDataUnits,(DalleRex.CommonData.DataUnitsEnum)value);
						AverageThreshold.Value = DalleRex.CommonData.DataUnitsType.ConvertUnits(AverageThreshold.Value,(DalleRex.CommonData.DataUnitsEnum)m_objDataUnits,(DalleRex.CommonData.DataUnitsEnum)value);
						RestoreScaleMin = DalleRex.CommonData.DataUnitsType.ConvertUnits(m_dRestoreScaleMinFormDataType,(DalleRex.CommonData.DataUnitsEnum)m_objDataUnits,(DalleRex.CommonData.DataUnitsEnum)value);
						RestoreScaleMax = DalleRex.CommonData.DataUnitsType.ConvertUnits(m_dRestoreScaleMaxFormDataType,(DalleRex.CommonData.DataUnitsEnum)m_objDataUnits,(DalleRex.CommonData.DataUnitsEnum)value);
						m_dScaleMinFormDataType = ScaleMin;
						m_dScaleMaxFormDataType = ScaleMax;
						// The restore limits are reset to the converted restore limits.
						m_dRestoreScaleMinFormDataType = RestoreScaleMin;
						m_dRestoreScaleMaxFormDataType = RestoreScaleMax;
					}
				}
				// Assigning null after the first time converts nothing, and the next non-null
				// assignment takes the first-time path again.
				m_objDataUnits = value;
			}
		}

		//interpolate a reading
		public int InterpolateReading(double dReading)
		{
			// Reading to y position, with ScaleMax at Start: for a 0 to 100 scale, Start 10 and
			// Length 200, reading 25 maps to 160.
			return Interpolate(dReading,ScaleMin,ScaleMax,Start+Length,Start);
		}

		//interpolate a height
		public double GetReading(int iYPos)
		{
			// Inverse of InterpolateReading: y 160 on that same axis gives back 25.
			return Interpolate(iYPos,Start,Start+Length,ScaleMax,ScaleMin);		
		}
		
		//gets a label 
		public override string GetTickLabelValue(int iTickIndex, double dScaleMin, double dScaleMax)
		{
			// Tick 0 shows ScaleMax and the last tick ScaleMin, matching top-down positions.
			string sTicklabel = string.Format(TickFormat, Interpolate(iTickIndex,0,m_iNumTicks-1,dScaleMax,dScaleMin));
			return sTicklabel;
		}

		protected override AutoScaleTableItem[] GetAutoScaleTableItems()
		{
			return AutoScaleScaleAxisTable;
		}

		protected override void UpdateTickFormat()
		{
			// Doubled braces survive as literal braces, so 1 decimal place yields the format
			// {0,1:F1}.
			TickFormat = string.Format("{{0,1:F{0}}}", CurrentAutoScaleTableItem.DecimalPlaces);
		}

		protected override bool SuitableAutoScaleTableItem(AutoScaleTableItem objAutoScaleTableItem)
		{
			// Bracket is exclusive at Min and inclusive at Max, so a range of exactly 5 takes the
			// 1 to 5 row with step 0.5.
			return ((ScaleRange > objAutoScaleTableItem.Min) && (ScaleRange <= objAutoScaleTableItem.Max));
		}
		
		public override void CalculateLabelLimits(System.Drawing.Graphics objGraphics, SizeF sfTickLabelLimits, ArrayList arTraces)
		{
			SizeF sfLabelLimits = objGraphics.MeasureString(Label,AxisFont);
			// When the axis runs vertically on the page, the title band is twice the title's text
			// height and the tick band 1.5 times the widest tick label; otherwise the title band
			// is 1.5 times the title's width and the tick band twice the tick label height.
			if(((Orientation == AxisOrientation.Vertical) && (GraphOrientation == DalleRex.Graph.GraphOrientation.Portrait)) ||
				((Orientation == AxisOrientation.Horizontal) && (GraphOrientation == DalleRex.Graph.GraphOrientation.Landscape)))
			{	
				m_iLabelWidth = (int)(sfLabelLimits.Height*2);
				m_iTickLabelWidth = (int)(sfTickLabelLimits.Width*LABEL_WIDTH_EXTRA);
			}
			else
			{
				m_iLabelWidth = (int)(sfLabelLimits.Width*LABEL_WIDTH_EXTRA);
				m_iTickLabelWidth = (int)(sfTickLabelLimits.Height*2);
			}
		}
	}
}
