using System.Collections.Generic;

namespace DalleRex.Reporting
{
	/// <summary>The report requests (ReportNativeArg) a report window has made.</summary>
	public class NativeList : List<ReportNativeArg>
	{
	}
}
