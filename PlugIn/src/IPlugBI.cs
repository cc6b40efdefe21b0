using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A plug-in of the host: it is found by PlugList in the Plugins folder, receives the host and
	/// takes part in command routing through Exec.
	/// </summary>
	public interface IPlugBI
	{
		string PlugID { get; }
		string Name { get; }
		string Version { get; }
		IHostBI Host { get; set; }

		bool Support(string strAction);
		void Init();
		void Term();
		bool Exec(PlugCmd cmd);
		IPlugInForm CreateForm(int formID, object data);

		PWStatusBarPanel[] StatusBarPanels { get; }
		PWToolBar[] ToolBars { get; }
		PWMenuItem[] MenuItems { get; }
		PWTabPage[] PropertyPages { get; }
		PWContextMenuItem[] ContextMenuItems(string loggerFamily, PWObject obj);
		void ApplyProperties(object sender, PlugInPropertiesEventArgs e);
	}
}
