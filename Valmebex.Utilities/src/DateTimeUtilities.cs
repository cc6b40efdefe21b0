using System;

namespace Valmebex.Utilities
{
	/// <summary>Helpers for dates and times.</summary>
	public class DateTimeUtilities
	{
		/// <summary>The start of the interval holding the time, intervals being counted from midnight of 1 January 0001 (so days start at midnight, hours on the hour).</summary>
		public static DateTime RoundDateTimeDown(DateTime time, TimeSpan interval)
		{
			return new DateTime(time.Ticks - time.Ticks % interval.Ticks, time.Kind);
		}
	}
}
