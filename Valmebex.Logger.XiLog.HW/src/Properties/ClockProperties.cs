using System;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// The logger's clock: the time last read from it, and how it is to be set when the settings
	/// are sent: to the PC's time (at the moment of sending), to a given time, or moved by minutes.
	/// </summary>
	public class ClockProperties
	{
		private enum SetMode { PC, Time, Adjust }

		private DateTime m_Time = DateTime.Now;
		private bool m_Dirty;
		private SetMode m_Mode;
		private DateTime m_SetTime;
		private int m_Minutes;

		public DateTime Time { get { return m_Time; } set { m_Time = value; } }

		/// <summary>The clock is to be set when the settings are sent.</summary>
		public bool IsDirty { get { return m_Dirty; } set { m_Dirty = value; } }

		/// <summary>Reads the logger's time.</summary>
		public void Upload(XiLogLogger logger)
		{
			m_Time = logger.GetLoggerDateTime();
		}

		public void SetPC()
		{
			Set(SetMode.PC, DateTime.MinValue, 0);
		}

		public void SetTime(DateTime time)
		{
			Set(SetMode.Time, time, 0);
		}

		public void SetAdvance(int minutes)
		{
			Set(SetMode.Adjust, DateTime.MinValue, minutes);
		}

		public void SetRetard(int minutes)
		{
			Set(SetMode.Adjust, DateTime.MinValue, -minutes);
		}

		private void Set(SetMode mode, DateTime time, int minutes)
		{
			m_Mode = mode;
			m_SetTime = time;
			m_Minutes = minutes;
			m_Dirty = true;
		}

		/// <summary>Sets the logger's clock as asked; true when the logger took it.</summary>
		public bool Download(XiLogLogger logger)
		{
			switch (m_Mode)
			{
				case SetMode.PC:
					return logger.SetLoggerDateTime(DateTime.Now);
				case SetMode.Time:
					return logger.SetLoggerDateTime(m_SetTime);
				default:
					return logger.AdjustClock(m_Minutes);
			}
		}
	}
}
