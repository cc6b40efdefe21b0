using System;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Args
{
	/// <summary>
	/// A board's logged data of one day read over the cable: !DR=board,dd/MM/yy,min pressure,max
	/// pressure,flow total, then the day's 96 flow readings and its 96 pressure readings (15 min).
	/// </summary>
	public class DailyReportArgs : XiLogArgs
	{
		public const int READINGS = 96;

		public BoardProperties Board;
		public DateTime Date;
		public double Min;
		public double Max;
		public int FlowTotal;
		public double[] Flow = new double[READINGS];
		public double[] Pressure = new double[READINGS];

		public DailyReportArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 5 + 2 * READINGS; } }

		protected override void Parse(string[] p)
		{
			Board = new BoardProperties(ToBoard(p[0]));
			Date = ToDate(p[1]);
			Min = ToDouble(p[2]);
			Max = ToDouble(p[3]);
			FlowTotal = (int)ToDouble(p[4]);
			for (int i = 0; i < READINGS; i++)
			{
				Flow[i] = ToDouble(p[5 + i]);
				Pressure[i] = ToDouble(p[5 + READINGS + i]);
			}
		}
	}
}
