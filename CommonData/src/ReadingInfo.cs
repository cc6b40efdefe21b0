using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Steps through the readings of a logging function one at a time, for reports that walk
	/// several functions side by side. It keeps its own place (the readings from the first one
	/// asked for on), so other reads of the same function do not move it.
	/// </summary>
	public class ReadingInfo
	{
		private LoggingFunction m_Function;
		private List<DateTime> m_Times = new List<DateTime>();
		private List<double> m_Values = new List<double>();
		private int m_Index;
		private double m_Reading = LoggingFunction.NO_VALUE;
		private DateTime m_ReadingDate = DateTime.MinValue;
		private bool m_ValidReading;

		public ReadingInfo(LoggingFunction function)
		{
			m_Function = function;
		}

		public LoggingFunction CurrentLoggingFunction { get { return m_Function; } }
		/// <summary>The units of Reading: the function's own.</summary>
		public DataUnitsType DataUnits { get { return m_Function.DataUnits; } }
		public double Reading { get { return m_Reading; } }
		/// <summary>The time of Reading; MinValue once the readings have run out.</summary>
		public DateTime ReadingDate { get { return m_ReadingDate; } }
		/// <summary>True when Reading holds a value and was within the limit it was read up to.</summary>
		public bool ValidReading { get { return m_ValidReading; } }

		/// <summary>Goes to the first reading at or after the time; false when there is none.</summary>
		public bool GetFirstReading(DateTime from)
		{
			m_Times.Clear();
			m_Values.Clear();
			double value;
			DateTime time;
			for (bool more = m_Function.GetFirstReading(out value, out time, from); more; more = m_Function.GetNextReading(out value, out time))
			{
				m_Times.Add(time);
				m_Values.Add(value);
			}
			return MoveTo(0, DateTime.MaxValue);
		}

		/// <summary>Goes to the next reading; it is valid only up to the time 'to'. False when there is none or it is not valid.</summary>
		public bool GetNextReading(DateTime to)
		{
			return MoveTo(m_Index + 1, to);
		}

		private bool MoveTo(int index, DateTime to)
		{
			m_Index = Math.Min(index, m_Times.Count);
			if (m_Index == m_Times.Count)
			{
				m_Reading = LoggingFunction.NO_VALUE;
				m_ReadingDate = DateTime.MinValue;
				m_ValidReading = false;
				return false;
			}
			m_Reading = m_Values[m_Index];
			m_ReadingDate = m_Times[m_Index];
			m_ValidReading = m_ReadingDate <= to && !LoggingFunction.IsNoValueReading(m_Reading);
			return m_ValidReading;
		}
	}
}
