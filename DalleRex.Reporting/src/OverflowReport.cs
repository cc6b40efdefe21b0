using DalleRex.CommonData;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	/// <summary>
	/// Report plug-in for overflows: from the events of an overflow (OFR) input, each
	/// interval's overflow time, level-high time and overflow count (OverflowReportForm).
	/// </summary>
	public class OverflowReport : EventBlockReport
	{
		protected override EventDataBlockTypes BlockType { get { return EventDataBlockTypes.OFR; } }
		protected override string PlugID { get { return "OverflowReport"; } }
		protected override string FormatID { get { return "Overflow"; } }
		protected override string DisplayNameKey { get { return "srOverflowReport"; } }

		protected override IPlugInForm CreateReportForm(ReportInfo reportInfo)
		{
			return new OverflowReportForm(reportInfo.SiteName, this, reportInfo);
		}
	}
}
