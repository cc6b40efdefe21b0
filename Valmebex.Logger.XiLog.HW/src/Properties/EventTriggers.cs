namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// A channel's alarm triggers for one period (all day, or the event window): high and low
	/// thresholds, whether crossing or leaving each sends an alarm SMS, the deadband and the
	/// debounce count. Any change marks them to be sent to the logger.
	/// </summary>
	public class EventTriggers
	{
		private bool m_HighEnabled, m_LowEnabled, m_SendAlarmHigh, m_SendAlarmLow, m_SendAlarmClearHigh, m_SendAlarmClearLow;
		private float m_HighThreshold, m_LowThreshold, m_Deadband;
		private short m_Debounce;
		private bool m_Dirty;

		public bool HighEnabled { get { return m_HighEnabled; } set { Set(ref m_HighEnabled, value); } }
		public bool LowEnabled { get { return m_LowEnabled; } set { Set(ref m_LowEnabled, value); } }
		public float HighThreshold { get { return m_HighThreshold; } set { Set(ref m_HighThreshold, value); } }
		public float LowThreshold { get { return m_LowThreshold; } set { Set(ref m_LowThreshold, value); } }
		public bool SendAlarmHigh { get { return m_SendAlarmHigh; } set { Set(ref m_SendAlarmHigh, value); } }
		public bool SendAlarmLow { get { return m_SendAlarmLow; } set { Set(ref m_SendAlarmLow, value); } }
		public bool SendAlarmClearHigh { get { return m_SendAlarmClearHigh; } set { Set(ref m_SendAlarmClearHigh, value); } }
		public bool SendAlarmClearLow { get { return m_SendAlarmClearLow; } set { Set(ref m_SendAlarmClearLow, value); } }
		public float Deadband { get { return m_Deadband; } set { Set(ref m_Deadband, value); } }
		public short Debounce { get { return m_Debounce; } set { Set(ref m_Debounce, value); } }

		/// <summary>Changed since they were last read from or sent to the logger.</summary>
		public bool IsDirty { get { return m_Dirty; } set { m_Dirty = value; } }

		public void Copy(EventTriggers other)
		{
			HighEnabled = other.HighEnabled;
			LowEnabled = other.LowEnabled;
			HighThreshold = other.HighThreshold;
			LowThreshold = other.LowThreshold;
			SendAlarmHigh = other.SendAlarmHigh;
			SendAlarmLow = other.SendAlarmLow;
			SendAlarmClearHigh = other.SendAlarmClearHigh;
			SendAlarmClearLow = other.SendAlarmClearLow;
			Deadband = other.Deadband;
			Debounce = other.Debounce;
		}

		private void Set<T>(ref T field, T value)
		{
			if (!field.Equals(value))
			{
				field = value;
				m_Dirty = true;
			}
		}
	}
}
