using DalleRex.CommonData;

namespace Valmebex.SLI
{
	/// <summary>
	/// A site's logger configuration read for SLI (SyvaVia) files: its common details, whatever
	/// the logger family, of which the site ID numbers the site's device in the files.
	/// </summary>
	public class SLILoggerConfig : LoggerConfig
	{
		public SLILoggerConfig()
		{
		}

		public SLILoggerConfig(PWObject site) : base(site.Name)
		{
		}
	}
}
