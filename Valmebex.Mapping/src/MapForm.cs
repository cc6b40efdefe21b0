using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Valmebex.Mapping
{
	/// <summary>The map window (an MDI child of the main window).</summary>
	public class MapForm : Form
	{
		private static MapForm m_Instance;

		/// <summary>
		/// Shows the one map window (made when none is open) for the object, as an MDI child of
		/// the host's main window.
		/// </summary>
		public static void ShowInstance(DataBase db, PWObject pw, IHostBI host, Control browser)
		{
			if (m_Instance == null || m_Instance.IsDisposed)
			{
				m_Instance = new MapForm();
				m_Instance.MdiParent = host.MainForm;
			}
			m_Instance.Text = "Map - " + pw.Name;
			m_Instance.Show();
			m_Instance.Activate();
		}

		/// <summary>Called by the main window when its browse panel is resized.</summary>
		public void OnResise()
		{
			PerformLayout();
			Invalidate(true);
		}
	}
}
