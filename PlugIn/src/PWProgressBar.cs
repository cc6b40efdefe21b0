using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>A progress bar a plug-in shows for a long operation it was asked to do.</summary>
	public class PWProgressBar : ProgressBar
	{
		public PWProgressBar()
		{
		}
	}
}
