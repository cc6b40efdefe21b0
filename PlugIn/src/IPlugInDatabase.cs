using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A plug-in that offers databases of its own to the browse panel: it answers the broadcast
	/// "getplugindatabase" with itself, and each control it gives gets a tab of the panel.
	/// </summary>
	public interface IPlugInDatabase
	{
		string Name { get; }
		Control[] GetDatabases();
	}
}
