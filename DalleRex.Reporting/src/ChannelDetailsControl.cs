using System.Collections;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	/// <summary>The page of a channel in the site configuration report: its description and the details its logger adds.</summary>
	public class ChannelDetailsControl : DetailsControl
	{
		public Label lblDescription;
		public TextBox txtDescription;

		public ChannelDetailsControl(IPlugBI objSourcePlugIn, ChannelConfig objChannelConfig) : base(resourceManager.GetString("srChannelDetails"))
		{
			txtDescription = AddRow(resourceManager.GetString("srDescription"), objChannelConfig.Description, out lblDescription);
			ArrayList arCustomArgs = new ArrayList();
			if (objChannelConfig.GetCustomChannelInfo("getreportcontrols", ref arCustomArgs))
				AddCustomRows(arCustomArgs);
		}
	}
}
