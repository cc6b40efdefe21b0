using System;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Args
{
	/// <summary>
	/// A daily window of the logger (standby, events): !SBY=on,off,days or !EVW=on,off,days, the
	/// times HH:mm and the days a mask of seven 0/1 from Monday.
	/// </summary>
	public class StartEndDaysArgs : XiLogArgs
	{
		public DateTime Start;
		public DateTime End;
		public DaysOfWeek Days = new DaysOfWeek();

		public StartEndDaysArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 3; } }

		protected override void Parse(string[] p)
		{
			Start = ToTime(p[0]);
			End = ToTime(p[1]);
			Days.Mask = p[2].Trim();
		}

		/// <summary>The window as the log shows it, such as "22:00 - 06:00 Mon Tue".</summary>
		public string DisplayString()
		{
			return string.Format("{0} {1:HH:mm} - {2:HH:mm} {3}", Command, Start, End, Days);
		}
	}
}
