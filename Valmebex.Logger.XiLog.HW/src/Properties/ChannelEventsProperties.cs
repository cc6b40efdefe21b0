namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>A channel's alarm triggers: those checked all day and those checked in the event window.</summary>
	public class ChannelEventsProperties
	{
		private ChannelProperties m_Channel;
		private EventTriggers m_DailyEvents = new EventTriggers();
		private EventTriggers m_WindowedEvents = new EventTriggers();

		public ChannelEventsProperties(ChannelProperties channel)
		{
			m_Channel = channel;
		}

		public ChannelProperties Channel { get { return m_Channel; } }
		public EventTriggers DailyEvents { get { return m_DailyEvents; } }
		public EventTriggers WindowedEvents { get { return m_WindowedEvents; } }
	}
}
