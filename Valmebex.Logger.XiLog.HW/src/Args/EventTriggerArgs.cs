using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Args
{
	/// <summary>
	/// The alarm triggers of one channel: !DET (daily) or !WET (windowed) = board,A|D,high on,
	/// high,low on,low,alarm high,alarm low,clear high,clear low,deadband,debounce.
	/// </summary>
	public abstract class EventTriggerArgs : XiLogArgs
	{
		public BoardProperties.BoardType Board;
		public bool IsAnalogue;
		public EventTriggers Triggers = new EventTriggers();

		protected EventTriggerArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 12; } }

		protected override void Parse(string[] p)
		{
			Board = ToBoard(p[0]);
			IsAnalogue = p[1].Trim() == "A";
			Triggers.HighEnabled = ToBool(p[2]);
			Triggers.HighThreshold = (float)ToDouble(p[3]);
			Triggers.LowEnabled = ToBool(p[4]);
			Triggers.LowThreshold = (float)ToDouble(p[5]);
			Triggers.SendAlarmHigh = ToBool(p[6]);
			Triggers.SendAlarmLow = ToBool(p[7]);
			Triggers.SendAlarmClearHigh = ToBool(p[8]);
			Triggers.SendAlarmClearLow = ToBool(p[9]);
			Triggers.Deadband = (float)ToDouble(p[10]);
			Triggers.Debounce = short.Parse(p[11].Trim());
		}
	}

	/// <summary>The triggers checked during the event window (!WET).</summary>
	public class WindowedEventArgs : EventTriggerArgs
	{
		public WindowedEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}
	}

	/// <summary>The triggers checked all day (!DET).</summary>
	public class DailyEventArgs : EventTriggerArgs
	{
		public DailyEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}
	}
}
