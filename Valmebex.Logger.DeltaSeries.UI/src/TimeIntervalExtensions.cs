using System.Collections.Generic;
using System.Linq;
using System.Resources;
using Valmebex.UILibrary;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>Time intervals for the screen.</summary>
    public static class TimeIntervalExtensions
    {
        /// <summary>The intervals with their texts (key: prefix + interval name), in the order given.</summary>
        public static IEnumerable<EnumUIObject> GetIntervalsAsUIObject(ResourceManager resources, string prefix, IEnumerable<TimeInterval> intervals)
        {
            return intervals.Select(i => new EnumUIObject(i, resources, prefix)).ToList();
        }
    }
}
