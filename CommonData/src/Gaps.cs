using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
	/// <summary>The periods with no readings of one logging function, which gap filling asks the logger for.</summary>
	public class Gaps
	{
		private string m_LoggingFunctionName;
		private TimeSpan m_LoggingInterval;
		private LoggingFunctionType m_Type;
		private List<DateRange> m_GapPeriods = new List<DateRange>();

		public Gaps(LoggingFunction function) : this(function.FullDescription, function.DataInterval, function.Type)
		{
		}

		public Gaps(string loggingFunctionName, TimeSpan loggingInterval, LoggingFunctionType type)
		{
			m_LoggingFunctionName = loggingFunctionName ?? "";
			m_LoggingInterval = loggingInterval;
			m_Type = type;
		}

		/// <summary>The FullDescription of the logging function.</summary>
		public string LoggingFunctionName { get { return m_LoggingFunctionName; } }
		public TimeSpan LoggingInterval { get { return m_LoggingInterval; } }
		public LoggingFunctionType Type { get { return m_Type; } }
		public List<DateRange> GapPeriods { get { return m_GapPeriods; } }

		/// <summary>The channel ID in the function's name: its last word that is one, e.g. "1a" of "Flow 1a Average".</summary>
		public string Channel
		{
			get
			{
				string[] words = m_LoggingFunctionName.Split(' ');
				for (int i = words.Length - 1; i >= 0; i--)
				{
					if (ChannelConfig.idToIndex(words[i]) >= 0)
						return words[i];
				}
				return "";
			}
		}

		public void AddGap(DateTime start, DateTime end)
		{
			m_GapPeriods.Add(new DateRange(start, end));
		}

		public void AddGap(DateTime start, TimeSpan length)
		{
			AddGap(start, start + length);
		}

		/// <summary>The gaps cut to the scope; those outside it are left out.</summary>
		public Gaps GetGapsInScope(DateRange scope)
		{
			Gaps inScope = new Gaps(m_LoggingFunctionName, m_LoggingInterval, m_Type);
			foreach (DateRange gap in m_GapPeriods)
			{
				DateTime start = gap.m_Start > scope.m_Start ? gap.m_Start : scope.m_Start;
				DateTime end = gap.m_End < scope.m_End ? gap.m_End : scope.m_End;
				if (start < end)
					inScope.AddGap(start, end);
			}
			return inScope;
		}

		public bool LogFunctionEquals(string loggingFunctionName)
		{
			return m_LoggingFunctionName == loggingFunctionName;
		}

		public bool LogFunctionEquals(Gaps other)
		{
			return LogFunctionEquals(other.m_LoggingFunctionName);
		}

		/// <summary>Each day a gap touches, once.</summary>
		public List<DateTime> GapDates
		{
			get
			{
				List<DateTime> dates = new List<DateTime>();
				foreach (DateRange gap in m_GapPeriods)
				{
					for (DateTime day = gap.m_Start.Date; day <= gap.m_End.Date; day = day.AddDays(1))
					{
						if (!dates.Contains(day))
							dates.Add(day);
					}
				}
				return dates;
			}
		}

		/// <summary>The start of each logging interval within the gaps.</summary>
		public List<DateTime> SplitToIntervals()
		{
			List<DateTime> times = new List<DateTime>();
			foreach (DateRange gap in m_GapPeriods)
			{
				for (DateTime time = gap.m_Start; time < gap.m_End && m_LoggingInterval > TimeSpan.Zero; time += m_LoggingInterval)
					times.Add(time);
			}
			return times;
		}
	}

	/// <summary>A request to fill gaps of a site: the argument of "fillgaps"; the logger plug-in fills in what it sent.</summary>
	public class GapsEventArgs : EventArgs
	{
		public PWObject sitePWObject;
		public List<Gaps> gapList;
		public int messagesSent;
		public bool allMessagesSent;

		public GapsEventArgs(PWObject site, List<Gaps> gaps)
		{
			sitePWObject = site;
			gapList = gaps;
		}
	}

	public delegate void GapsEventHandler(object sender, GapsEventArgs e);
}
