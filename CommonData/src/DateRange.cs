using System;

namespace DalleRex.CommonData
{
    /// <summary>
    /// A span from Start to End; nothing here checks that Start precedes End. Gap filling reads
    /// the ends as the fields m_Start and m_End.
    /// </summary>
    public class DateRange
    {
        public DateTime m_Start;
        public DateTime m_End;

        public DateRange()
        {
        }

        public DateRange(DateTime start, DateTime end)
        {
            m_Start = start;
            m_End = end;
        }

        public DateTime Start { get { return m_Start; } set { m_Start = value; } }
        public DateTime End { get { return m_End; } set { m_End = value; } }

        /// <summary>True for a time from Start to End, both ends included.</summary>
        public bool Includes(DateTime time)
        {
            return time >= m_Start && time <= m_End;
        }
    }
}
