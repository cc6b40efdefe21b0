using System;
using System.Globalization;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Args
{
	/// <summary>
	/// The base of the XiLog replies that carry values: reads the reply's parameters (numbers
	/// with a '.' point, dates dd/MM/yy, times HH:mm), rejecting a reply with too few.
	/// </summary>
	public abstract class XiLogArgs : TextLoggerResponseEventArgs, ILoggerResponseEventArgs
	{
		protected XiLogArgs()
		{
		}

		protected XiLogArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		/// <summary>How many parameters the reply must have.</summary>
		protected abstract int ParameterCount { get; }

		/// <summary>Reads the values from the parameters.</summary>
		protected abstract void Parse(string[] p);

		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
		{
			string[] p = Parameters;
			if (p == null || p.Length < ParameterCount)
				throw new TextLoggerException(SiteDesc, Logger.ResourceManager.GetString("srIncorrectCommandFormat"), TextResponse);
			Parse(p);
			return true;
		}

		void ILoggerResponseEventArgs.Clear()
		{
		}

		public static double ToDouble(string text)
		{
			return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
		}

		public static bool ToBool(string text)
		{
			return text.Trim() == "1";
		}

		public static DateTime ToDate(string text)
		{
			return DateTime.ParseExact(text.Trim(), "dd/MM/yy", CultureInfo.InvariantCulture);
		}

		/// <summary>A time of day, on 1 January of this year as the settings keep times.</summary>
		public static DateTime ToTime(string text)
		{
			DateTime time = DateTime.ParseExact(text.Trim(), "HH:mm", CultureInfo.InvariantCulture);
			return new DateTime(DateTime.Now.Year, 1, 1, time.Hour, time.Minute, 0);
		}

		public static BoardProperties.BoardType ToBoard(string text)
		{
			return (BoardProperties.BoardType)int.Parse(text.Trim());
		}
	}
}
