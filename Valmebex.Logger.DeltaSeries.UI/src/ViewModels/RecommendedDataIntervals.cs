/*
 * Plain container grouping four recommended time intervals, with no checks on the values.
 */
namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    public class RecommendedDataIntervals
    {
        public TimeInterval LoggingInterval { get; set; }

        public TimeInterval SMSDataInterval { get; set; }

        public TimeInterval SampleInterval { get; set; }

        public TimeInterval MinMaxInterval { get; set; }
    }
}
