using System;

namespace TelbeNo
{
    /// <summary>
    /// A span from Start to End; nothing here checks that Start precedes End.
    /// </summary>
    public class DateRange
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
