using System.Collections.Generic;

namespace Valmebex.Logger.XiLog.Shared
{
	/// <summary>What a WINS export holds of one site: its name, notes and the channels' data.</summary>
	public class XiLogExportSiteData
	{
		public string Name = "";
		public string Notes = "";
		public List<XiLogExportChannelData> Channels = new List<XiLogExportChannelData>();
	}
}
