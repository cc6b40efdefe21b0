using System;

namespace Valmebex.SerialComms
{
	/// <summary>A deadline: TimeoutReached turns true once the period (ms) since the last Start has passed.</summary>
	public class TimeoutFlag
	{
		private DateTime m_Deadline;

		public TimeoutFlag(int periodMs)
		{
			Start(periodMs);
		}

		public void Start(int periodMs)
		{
			m_Deadline = DateTime.Now.AddMilliseconds(periodMs);
		}

		public bool TimeoutReached { get { return DateTime.Now >= m_Deadline; } }

		/// <summary>Milliseconds left before the deadline (0 once it has passed).</summary>
		public int Remaining { get { return Math.Max(0, (int)(m_Deadline - DateTime.Now).TotalMilliseconds); } }
	}
}
