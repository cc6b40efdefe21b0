using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>A plug-in toolbar joined into the host's top tool strip panel.</summary>
	public class PWToolBar : ToolStrip
	{
		public PWToolBar()
		{
		}
	}
}
