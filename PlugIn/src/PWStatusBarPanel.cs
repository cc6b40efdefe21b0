using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A plug-in status bar panel. An owner-drawn panel gives the handler that the host hooks to
	/// the status bar's DrawItem event.
	/// </summary>
	public class PWStatusBarPanel : StatusBarPanel
	{
		internal StatusBarDrawItemEventHandler m_DrawItem;

		public PWStatusBarPanel()
		{
		}

		public virtual StatusBarDrawItemEventHandler OnStatusBarDrawItemEventHandler
		{
			get { return m_DrawItem; }
		}
	}
}
