using System.Threading;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>A message box that does not hold up its caller: it is shown on a thread of its own.</summary>
	public class ModelessMessageBox
	{
		public static void Show(string text)
		{
			Thread thread = new Thread(delegate() { MessageBox.Show(text); });
			thread.IsBackground = true;
			thread.Start();
		}
	}
}
