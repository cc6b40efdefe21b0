using Valmebex.Logger.Text;

namespace Valmebex.Logger.XiLog.HW.Args
{
	/// <summary>
	/// An alarm (or alarm cleared) message a logger sends by SMS, such as
	/// !ALARM: "SITE1" D1 05/03/24 14:30 HIGH 12.5; the text is read by the database's AlarmData.
	/// </summary>
	public class AlarmResponseEventArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
	{
		public AlarmResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
		{
			return true;
		}

		void ILoggerResponseEventArgs.Clear()
		{
		}
	}
}
