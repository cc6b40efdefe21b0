using System.Windows.Forms;

namespace Valmebex.Mapping
{
	/// <summary>The map window (an MDI child of the main window).</summary>
	public class MapForm : Form
	{
		/// <summary>Called by the main window when its browse panel is resized.</summary>
		public void OnResise()
		{
			PerformLayout();
			Invalidate(true);
		}
	}
}
