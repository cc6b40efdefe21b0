using System;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.Shared
{
	/// <summary>
	/// One channel of a WINS export over a period: the interval readings (Average), the period's
	/// total and daily minimum and maximum where the logger gives them, the label ("D1", "A2"), the
	/// measure and, where asked, the channel's calibration. DetailedTime writes each reading with its time.
	/// </summary>
	public class XiLogExportChannelData
	{
		private DateTime m_Start;
		private DateTime m_End;

		public XiLogExportChannelData(DateTime start, DateTime end)
		{
			m_Start = start;
			m_End = end;
		}

		public DateTime Start { get { return m_Start; } }
		public DateTime End { get { return m_End; } }
		public LoggingFunction Average;
		public LoggingFunction Total;
		public LoggingFunction Minimum;
		public LoggingFunction Maximum;
		public LoggingFunctionType Type = new LoggingFunctionType(LoggingFunctionEnum.None);
		public bool DetailedTime;
		public string Channel = "";
		/// <summary>A name for the measure in place of Type's (DeltaSeries channels named by the user).</summary>
		public string CustomDataTypeString = "";
		public bool OutputCalibration;
		public double Calibration;
	}
}
