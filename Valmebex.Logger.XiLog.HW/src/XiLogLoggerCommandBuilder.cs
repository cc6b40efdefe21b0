using System;
using System.Globalization;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW
{
	/// <summary>
	/// Builds the commands of the XiLog logger's own settings and readings. A query is the bare
	/// code (or the code with the board and kind it is about); a set command adds the values.
	/// Dates are dd/MM/yy, times HH:mm, numbers with a '.' point, flags 0 or 1.
	/// </summary>
	public class XiLogLoggerCommandBuilder : Valmebex.Logger.XiLog.XiLogBaseLoggerCommandBuilder
	{
		public const string LC_HOST_NUMBER = "HN1";
		public const string LC_STANDBY = "SBY";
		public const string LC_EVENT_WINDOW = "EVW";
		public const string LC_ALARM_NUMBER = "AN";
		public const string LC_ALARM_STANDBY = "ASD";
		public const string LC_CHANNEL_DIGITAL = "CCD";
		public const string LC_CHANNEL_ANALOGUE = "CCA";
		public const string LC_DAILY_EVENTS = "DET";
		public const string LC_WINDOWED_EVENTS = "WET";
		public const string LC_FLOW_TOTAL = "FT";
		public const string LC_CURRENT_VALUES = "CV";
		public const string LC_SIGNAL_STRENGTH = "SS";
		public const string LC_CLOCK_ADJUST = "CADJ";
		public const string LC_BLANK = "BLANK";
		public const string LC_AUTO_CALIBRATION = "ACAL";
		public const string LC_LOGGED_DATA_RANGE = "LDR";
		public const string LC_DAILY_REPORT = "DR";
		public const string LC_REQUEST_FLOW_REPORT = "RDRF";
		public const string LC_REQUEST_PRESSURE_REPORT = "RDRP";
		public const string LC_ALARM = "ALARM";

		public XiLogLoggerCommandBuilder(XiLogLogger logger) : base(logger)
		{
		}

		public string Query(string code)
		{
			return code;
		}

		public string Set(string code, string values)
		{
			return code + "=" + values;
		}

		public string Board(string code, BoardProperties.BoardType board)
		{
			return Set(code, ((int)board).ToString());
		}

		/// <summary>A command about one kind of channel of a board: code=board,A|D[,values].</summary>
		public string Channel(string code, BoardProperties.BoardType board, bool analogue, string values)
		{
			return Set(code, string.Format("{0},{1}{2}", (int)board, analogue ? "A" : "D", values.Length > 0 ? "," + values : ""));
		}

		public string BoardDate(string code, BoardProperties.BoardType board, DateTime date)
		{
			return Set(code, string.Format("{0},{1}", (int)board, Date(date)));
		}

		public string StartEndDays(string code, StartEndDays window)
		{
			return Set(code, string.Format("{0},{1},{2}", Time(window.Start), Time(window.End), window.Days.Mask));
		}

		/// <summary>The triggers' values: high on,high,low on,low,alarm high,alarm low,clear high,clear low,deadband,debounce.</summary>
		public string Triggers(EventTriggers t)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
				Flag(t.HighEnabled), t.HighThreshold, Flag(t.LowEnabled), t.LowThreshold, Flag(t.SendAlarmHigh), Flag(t.SendAlarmLow),
				Flag(t.SendAlarmClearHigh), Flag(t.SendAlarmClearLow), t.Deadband, t.Debounce);
		}

		public static string Number(double value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		public static string Date(DateTime date)
		{
			return date.ToString("dd/MM/yy", CultureInfo.InvariantCulture);
		}

		public static string Time(DateTime time)
		{
			return time.ToString("HH:mm", CultureInfo.InvariantCulture);
		}

		private static string Flag(bool value)
		{
			return value ? "1" : "0";
		}
	}
}
