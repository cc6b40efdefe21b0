/*
 * Keeps a copy of a logging function's description, data interval, data start and data end, taken
 * once at construction, so alarm code can list the available data without holding the
 * LoggingFunction.
 */
using System;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    public class LogFuncLite
    {
        public TimeSpan Interval { get; private set; }
        public DateTime DataStart { get; private set; }
        public DateTime DataEnd { get; private set; }
        public string Name { get; private set; }

        public LogFuncLite(LoggingFunction loggingFunction)
        {
            this.Name = loggingFunction.FullDescription;
            this.Interval = loggingFunction.DataInterval;
            this.DataStart = loggingFunction.DataStart;
            this.DataEnd = loggingFunction.DataFinish;
        }
    }
}
