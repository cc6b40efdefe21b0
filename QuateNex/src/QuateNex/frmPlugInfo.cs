using System.Windows.Forms;
using DalleRex.PlugIn;

namespace QuateNex
{
	/// <summary>Help › Plug-in Info: the loaded plug-ins.</summary>
	public class frmPlugInfo : Form
	{
		public frmPlugInfo()
		{
			Text = frmTop.resourceManager.GetString("srLoadedPlugins");
			Width = 640;
			Height = 320;
			ListView list = new ListView();
			list.View = View.Details;
			list.FullRowSelect = true;
			list.Dock = DockStyle.Fill;
			foreach (string key in new string[] { "srName", "srPlugID", "srVersion", "srAssembly", "srIsUserControl" })
				list.Columns.Add(frmTop.resourceManager.GetString(key), 120);
			foreach (PlugItem plug in Singleton.Instance.Plugs)
			{
				IPlugBI plugIn = plug.Instance as IPlugBI;
				if (plugIn == null)
					continue;
				list.Items.Add(new ListViewItem(new string[] { plugIn.Name, plugIn.PlugID, plugIn.Version,
					plug.Ass == null ? "" : plug.Ass.AssemName, plug.IsUserControl.ToString() }));
			}
			Controls.Add(list);
		}
	}
}
