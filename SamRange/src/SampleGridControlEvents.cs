using System;
using DalleRex.CommonData;

namespace SamRange
{
	public delegate void SampleGridControlListCountChangeEventHandler(object sender, SampleGridControlListCountChangeEventArgs e);

	/// <summary>Raised when rows are added to or removed from the grid; Count is the number of rows before the change.</summary>
	public class SampleGridControlListCountChangeEventArgs : EventArgs
	{
		private int m_Count;

		public SampleGridControlListCountChangeEventArgs(int count)
		{
			m_Count = count;
		}

		public int Count { get { return m_Count; } }
	}

	public delegate void AddingSampleRangeItemHandler(object sender, AddingSampleRangeItemEventArgs e);

	/// <summary>Raised before an object is added to the grid; setting Cancel keeps it out.</summary>
	public class AddingSampleRangeItemEventArgs : EventArgs
	{
		private BasePWObject m_Item;
		private bool m_Cancel;

		public AddingSampleRangeItemEventArgs(BasePWObject item)
		{
			m_Item = item;
		}

		public BasePWObject Item { get { return m_Item; } }
		public bool Cancel { get { return m_Cancel; } set { m_Cancel = value; } }
	}

	public delegate void DataGridCellButtonClickEventHandler(object sender, DataGridCellButtonClickEventArgs e);

	/// <summary>The cell whose button was clicked.</summary>
	public class DataGridCellButtonClickEventArgs : EventArgs
	{
		private int m_RowIndex;
		private int m_ColIndex;

		public DataGridCellButtonClickEventArgs(int rowIndex, int colIndex)
		{
			m_RowIndex = rowIndex;
			m_ColIndex = colIndex;
		}

		public int RowIndex { get { return m_RowIndex; } }
		public int ColIndex { get { return m_ColIndex; } }
	}
}
