using System.Windows.Forms;

namespace QuateNex
{
	/// <summary>Where a plug-in form of one type was last closed, to reopen it there.</summary>
	public class PlugInFormPosition
	{
		public PlugInFormPosition(string name, int left, int top, int width, int height, FormWindowState windowState)
		{
			Name = name;
			Left = left;
			Top = top;
			Width = width;
			Height = height;
			WindowState = windowState;
		}

		public string Name { get; private set; }
		public int Left { get; set; }
		public int Top { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public FormWindowState WindowState { get; set; }
	}
}
