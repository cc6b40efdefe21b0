using System.Drawing;
using System.Windows.Forms;

namespace SamRange
{
	/// <summary>
	/// A text column with a small button at the right of each cell. The grid's mouse down and up
	/// are handed to HandleMouseDown/HandleMouseUp; a press and release on the same cell's button
	/// raise CellButtonClicked with the cell.
	/// </summary>
	public class DataGridTextButtonColumn : DataGridTextBoxColumn
	{
		private const int BUTTON_WIDTH = 16;

		private int m_ColumnIndex;
		private int m_PressedRow = -1;

		public event DataGridCellButtonClickEventHandler CellButtonClicked;

		/// <param name="columnIndex">The index of this column in its table style.</param>
		public DataGridTextButtonColumn(int columnIndex)
		{
			m_ColumnIndex = columnIndex;
		}

		public void HandleMouseDown(object sender, MouseEventArgs e)
		{
			m_PressedRow = ButtonRowAt((DataGrid)sender, e);
			if (m_PressedRow >= 0)
				((DataGrid)sender).Invalidate(ButtonBounds((DataGrid)sender, m_PressedRow));
		}

		public void HandleMouseUp(object sender, MouseEventArgs e)
		{
			int row = m_PressedRow;
			m_PressedRow = -1;
			if (row < 0)
				return;
			((DataGrid)sender).Invalidate(ButtonBounds((DataGrid)sender, row));
			if (ButtonRowAt((DataGrid)sender, e) == row && CellButtonClicked != null)
				CellButtonClicked(this, new DataGridCellButtonClickEventArgs(row, m_ColumnIndex));
		}

		/// <summary>The row whose button of this column is under the mouse; -1 when none is.</summary>
		private int ButtonRowAt(DataGrid grid, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return -1;
			DataGrid.HitTestInfo hit = grid.HitTest(e.X, e.Y);
			if (hit.Type != DataGrid.HitTestType.Cell || hit.Column != m_ColumnIndex)
				return -1;
			return ButtonBounds(grid, hit.Row).Contains(e.X, e.Y) ? hit.Row : -1;
		}

		private Rectangle ButtonBounds(DataGrid grid, int row)
		{
			Rectangle cell = grid.GetCellBounds(row, m_ColumnIndex);
			return new Rectangle(cell.Right - BUTTON_WIDTH, cell.Top, BUTTON_WIDTH, cell.Height);
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			base.Paint(g, new Rectangle(bounds.X, bounds.Y, bounds.Width - BUTTON_WIDTH, bounds.Height), source, rowNum, backBrush, foreBrush, alignToRight);
			Rectangle button = new Rectangle(bounds.Right - BUTTON_WIDTH, bounds.Y, BUTTON_WIDTH, bounds.Height);
			ControlPaint.DrawButton(g, button, rowNum == m_PressedRow ? ButtonState.Pushed : ButtonState.Normal);
			StringFormat centre = new StringFormat();
			centre.Alignment = StringAlignment.Center;
			centre.LineAlignment = StringAlignment.Center;
			g.DrawString("...", DataGridTableStyle.DataGrid.Font, SystemBrushes.ControlText, button, centre);
		}
	}
}
