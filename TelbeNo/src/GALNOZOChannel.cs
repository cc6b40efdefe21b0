using System;
using System.Collections.Generic;

namespace TelbeNo
{
    /// <summary>
    /// One channel of a GALNOZO file: its name, its type ("flow" or "pressure"), its 1-based ID
    /// in the file and its readings by time.
    /// </summary>
    public class GALNOZOChannel
    {
        private IDictionary<DateTime, double> m_Values = new SortedDictionary<DateTime, double>();

        public string Name { get; set; }

        public string Type { get; set; }

        public int ID { get; set; }

        public IDictionary<DateTime, double> Values { get { return m_Values; } }
    }
}
