using System;
using System.Drawing;

namespace DalleRex.Graph
{
	/// <summary>
	/// The graph menu item (context menu or toolbar) that was chosen and, for the context menu,
	/// the mouse position (screen coordinates) where the menu was opened; (-1, -1) when there is
	/// no position.
	/// </summary>
	public class ContextMenuItemClickEventArgs : EventArgs
	{
		private GraphMenuItem m_GraphMenuItem;
		private Point m_MousePosition;

		public ContextMenuItemClickEventArgs(GraphMenuItem a_GraphMenuItem) : this(a_GraphMenuItem, new Point(-1, -1))
		{
		}

		public ContextMenuItemClickEventArgs(GraphMenuItem a_GraphMenuItem, Point a_ptMousePosition)
		{
			m_GraphMenuItem = a_GraphMenuItem;
			m_MousePosition = a_ptMousePosition;
		}

		public GraphMenuItem GraphMenuItem { get { return m_GraphMenuItem; } }
		public Point MousePosition { get { return m_MousePosition; } }
	}
}
