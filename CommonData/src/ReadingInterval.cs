using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A reading interval in seconds. The report and graph forms spell the same intervals in
	/// several ways; those are equal members.
	/// </summary>
	public enum ReadingIntervalEnum
	{
		ThirtySeconds = 30,
		OneMinute = 60,
		FiveMinutes = 300,
		FifteenMinutes = 900,
		ThirtyMinutes = 1800,
		OneHour = 3600,
		OneDay = 86400,
		OneWeek = 604800,

		THIRTYSECONDS = ThirtySeconds,
		seconds_30 = ThirtySeconds,
		ReadingInterval30Secs = ThirtySeconds,
		DAILY = OneDay,
		daily = OneDay,
		ReadingInterval1day = OneDay
	}

	/// <summary>A reading interval offered for display (graph and report interval lists).</summary>
	public class ReadingInterval
	{
		private TimeSpan m_Interval;

		public ReadingInterval(ReadingIntervalEnum interval)
		{
			m_Interval = TimeSpan.FromSeconds((int)interval);
		}

		public ReadingInterval(TimeSpan interval)
		{
			m_Interval = interval;
		}

		public TimeSpan GetTimeSpan()
		{
			return m_Interval;
		}

		public override string ToString()
		{
			return LoggingFunction.GetMostAppropriateTimeUnits(m_Interval) + " " + LoggingFunction.GetMostAppropriateTimeUnitsDesc(m_Interval);
		}

		/// <summary>The intervals of the list up to and including max, shortest first.</summary>
		public static Array GetAvailableReadingIntervals(ReadingIntervalEnum max)
		{
			List<ReadingIntervalEnum> list = new List<ReadingIntervalEnum>();
			foreach (ReadingIntervalEnum interval in Enum.GetValues(typeof(ReadingIntervalEnum)))
			{
				if (interval <= max && !list.Contains(interval))
					list.Add(interval);
			}
			list.Sort();
			return list.ToArray();
		}

		public static explicit operator ReadingIntervalEnum(ReadingInterval interval)
		{
			return (ReadingIntervalEnum)(int)interval.m_Interval.TotalSeconds;
		}

		public static explicit operator ReadingInterval(ReadingIntervalEnum interval)
		{
			return new ReadingInterval(interval);
		}
	}
}
