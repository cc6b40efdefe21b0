using System;
using System.Collections.Generic;
using DalleRex.CommonData;

namespace Valmebex.WINSFormat
{
	/// <summary>
	/// One channel of a WINS file: its label and measure, its interval readings from Start in
	/// Units, and the period's total, minimum and maximum, each in its own units (NaN when the
	/// logger gave none).
	/// </summary>
	public class ChannelData
	{
		public string Channel = "";
		public string Type = "";
		public DateTime Start;
		public TimeSpan Interval;
		public DataUnitsType Units = new DataUnitsType(DataUnitsEnum.None);
		public List<double> Values = new List<double>();
		/// <summary>Write each reading on its own line with its time.</summary>
		public bool DetailedTime;
		public double Calibration = double.NaN;
		public double Total = double.NaN;
		public DataUnitsType TotalUnits = new DataUnitsType(DataUnitsEnum.None);
		public double Min = double.NaN;
		public DataUnitsType MinUnits = new DataUnitsType(DataUnitsEnum.None);
		public double Max = double.NaN;
		public DataUnitsType MaxUnits = new DataUnitsType(DataUnitsEnum.None);
	}
}
