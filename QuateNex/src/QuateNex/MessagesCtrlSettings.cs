/*
 * Serializable settings for a messages list: the window placement from Settings plus the widths of
 * its date, type and message columns, which stay zero until set.
 */
using System;
using System.Windows.Forms;

namespace QuateNex
{
	[Serializable]
	class MessagesCtrlSettings : Settings
	{
		#region Pass info

		private int m_ColumnHeaderDateWidth;
		private int m_ColumnHeaderTypeWidth;
		private int m_ColumnHeaderMessageWidth;

		public int ColumnHeaderDateWidth
		{
			set { m_ColumnHeaderDateWidth = value; }
			get { return m_ColumnHeaderDateWidth; }
		}

		public int ColumnHeaderTypeWidth
		{
			set { m_ColumnHeaderTypeWidth = value; }
			get { return m_ColumnHeaderTypeWidth; }
		}

		public int ColumnHeaderMessageWidth
		{
			set { m_ColumnHeaderMessageWidth = value; }
			get { return m_ColumnHeaderMessageWidth; }
		}

		#endregion
	}
}
