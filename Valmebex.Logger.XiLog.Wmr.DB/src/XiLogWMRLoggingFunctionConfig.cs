/*
 * Builds the base logging function config from a WMR channel config and turns on
 * AllowZeroInterval.
 */
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.Wmr.DB
{
	/// <summary>
	/// Summary description for XiLogWMRLoggingFunctionConfig.
	/// </summary>
	public class XiLogWMRLoggingFunctionConfig : LoggingFunctionConfig
	{
		public XiLogWMRLoggingFunctionConfig(XiLogWMRChannelConfig a_objWMRChannelConfig) : base(a_objWMRChannelConfig)
		{
			this.AllowZeroInterval = true;
		}
	}
}
