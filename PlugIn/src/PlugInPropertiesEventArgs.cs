using System;

namespace DalleRex.PlugIn
{
	public class PlugInPropertiesEventArgs : EventArgs
	{
		private PWTabPage m_Page;

		public PlugInPropertiesEventArgs(PWTabPage page)
		{
			m_Page = page;
		}

		public PWTabPage PWTabPageControl { get { return m_Page; } }
	}
}
