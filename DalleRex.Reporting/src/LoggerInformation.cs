using System.Collections;

namespace DalleRex.Reporting
{
	/// <summary>The page of the site configuration report with the details a logger gives of itself (label, value pairs).</summary>
	public class LoggerInformation : DetailsControl
	{
		public LoggerInformation(ArrayList arFields) : base(resourceManager.GetString("srLoggerInfo"))
		{
			AddCustomRows(arFields);
		}
	}
}
