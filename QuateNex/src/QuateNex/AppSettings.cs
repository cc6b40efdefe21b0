using System;
using System.Windows.Forms;

namespace QuateNex
{
	/// <summary>
	/// Main window settings with the browse splitter position added.
	/// </summary>
	[Serializable]
	class AppSettings : Settings
	{
		public AppSettings()
		{
		}

		#region Data

		private int m_BrowsePos;

		#endregion

		#region Proerties

		/// <summary>
		/// This is the position of the browse tabbed dialog.
		/// </summary>
		public int SplitterBrowsePos
		{
			set { m_BrowsePos = value; }
			get { return m_BrowsePos; }
		}

		#endregion
	}
}
