using System.Drawing;
using System.Windows.Forms;

namespace SamRange
{
	/// <summary>Gives the index in the column's image list of the icon for a row.</summary>
	public delegate int delegateGetIconIndexForRow(int row);

	/// <summary>A text column that draws an icon, chosen per row, before each cell's text.</summary>
	public class DataGridIconTextColumn : DataGridTextBoxColumn
	{
		private ImageList m_Icons;
		private delegateGetIconIndexForRow m_GetIconIndex;

		public DataGridIconTextColumn(ImageList icons, delegateGetIconIndexForRow getIconIndex)
		{
			m_Icons = icons;
			m_GetIconIndex = getIconIndex;
		}

		/// <summary>The room taken by the icon, with a pixel either side.</summary>
		public int IconWidth
		{
			get { return m_Icons.ImageSize.Width + 2; }
		}

		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			g.FillRectangle(backBrush, bounds.X, bounds.Y, IconWidth, bounds.Height);
			int index = m_GetIconIndex(rowNum);
			if (index >= 0 && index < m_Icons.Images.Count)
				g.DrawImage(m_Icons.Images[index], bounds.X + 1, bounds.Y + (bounds.Height - m_Icons.ImageSize.Height) / 2);
			base.Paint(g, new Rectangle(bounds.X + IconWidth, bounds.Y, bounds.Width - IconWidth, bounds.Height), source, rowNum, backBrush, foreBrush, alignToRight);
		}
	}
}
