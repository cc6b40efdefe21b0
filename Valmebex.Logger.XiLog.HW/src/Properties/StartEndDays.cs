using System;
using Valmebex.Logger.XiLog.HW.Args;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// A daily window of the logger, from Start to End (times of day) on the chosen Days: its
	/// standby period or its event window. Any change marks it to be sent to the logger.
	/// </summary>
	public class StartEndDays
	{
		private DateTime m_Start;
		private DateTime m_End;
		private DaysOfWeek m_Days = new DaysOfWeek();
		private bool m_Dirty;

		public StartEndDays(int startHour, int endHour, string days)
		{
			m_Start = new DateTime(DateTime.Now.Year, 1, 1, startHour, 0, 0);
			m_End = new DateTime(DateTime.Now.Year, 1, 1, endHour, 0, 0);
			m_Days.Mask = days;
			m_Days.Changed += delegate { m_Dirty = true; };
		}

		public DateTime Start
		{
			get { return m_Start; }
			set { if (value.TimeOfDay != m_Start.TimeOfDay) m_Dirty = true; m_Start = value; }
		}

		public DateTime End
		{
			get { return m_End; }
			set { if (value.TimeOfDay != m_End.TimeOfDay) m_Dirty = true; m_End = value; }
		}

		public DaysOfWeek Days { get { return m_Days; } }

		/// <summary>Changed since it was last read from or sent to the logger.</summary>
		public bool IsDirty { get { return m_Dirty; } set { m_Dirty = value; } }

		/// <summary>Takes the window a logger reported.</summary>
		public void Copy(StartEndDaysArgs e)
		{
			Start = e.Start;
			End = e.End;
			m_Days.Mask = e.Days.Mask;
		}
	}
}
