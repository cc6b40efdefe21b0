using System;
using System.Globalization;

namespace Valmebex.Logger.XiLog.Wmr
{
	/// <summary>
	/// Builds the commands of the WMR meter reader's own settings and readings. A query is the
	/// bare code (or the code with the channel A or B it is about); a set command adds the values.
	/// Dates are dd/MM/yy, times HH:mm, numbers with a '.' point, flags 0 or 1, names and texts in quotes.
	/// </summary>
	public class WmrLoggerCommandBuilder : XiLogBaseLoggerCommandBuilder
	{
		/// <summary>Site names A and B, host number, meter numbers A and B, alarm (mobile) number, credit.</summary>
		public const string LC_BASIC_OPERATING_PARAMETERS = "BOP";
		/// <summary>Sensor type, report type, SMS report flag, minimum flow window, flow rate and total units, then flash fire, PIR and FRM of A and of B.</summary>
		public const string LC_CHANNEL_CONFIGURATION = "CCW";
		/// <summary>A channel's meter flow index (its register): FI=A|B[,volume].</summary>
		public const string LC_FLOW_INDEX = "FI";
		/// <summary>Synchronise to GSM time, GMT offset (hours), XMS, network.</summary>
		public const string LC_NETWORK_SETUP = "NET";
		/// <summary>Cable cut trigger and the cable cut, door and commissioning mode alarm texts (firmware 2.11 on).</summary>
		public const string LC_ALARM_DETAILS = "ALT";
		/// <summary>Asks for a channel's report of a date to be sent now: RIT[=A|B,dd/MM/yy].</summary>
		public const string LC_IMMEDIATE_TRANSMISSION = "RIT";
		public const string LC_LOGGED_DATA_RANGE = "LDR";
		/// <summary>A channel's data of a day over the cable: WDR=A|B,dd/MM/yy.</summary>
		public const string LC_DAILY_DATA = "WDR";
		public const string LC_ALARM = "ALARM";

		public WmrLoggerCommandBuilder(WmrLogger logger) : base(logger)
		{
		}

		public string Set(string code, params object[] values)
		{
			string[] texts = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
				texts[i] = Text(values[i]);
			return code + "=" + string.Join(",", texts);
		}

		/// <summary>A value as the logger reads it: numbers with a '.' point, flags 0 or 1, times HH:mm.</summary>
		private string Text(object value)
		{
			if (value is bool)
				return TextLoggerParameter((bool)value);
			if (value is DateTime)
				return TextLoggerParameter((DateTime)value, "HH:mm");
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>A name or text in quotes, so that it may hold commas.</summary>
		public static string Quote(string text)
		{
			return "\"" + text + "\"";
		}

		public static string Channel(int channel)
		{
			return channel == 1 ? "B" : "A";
		}
	}
}
