using DalleRex.CommonData;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	/// <summary>
	/// Report plug-in for pumps: from the change-of-state events of a pump's input, each
	/// interval's run and stop time, average flow, volume and alarm count (PumpReportForm).
	/// </summary>
	public class PumpReport : EventBlockReport
	{
		protected override EventDataBlockTypes BlockType { get { return EventDataBlockTypes.ChangeOfStateEventData; } }
		protected override string PlugID { get { return "PumpReport"; } }
		protected override string FormatID { get { return "Pump"; } }
		protected override string DisplayNameKey { get { return "srPumpReport"; } }

		protected override IPlugInForm CreateReportForm(ReportInfo reportInfo)
		{
			return new PumpReportForm(reportInfo.SiteName, this, reportInfo);
		}
	}
}
