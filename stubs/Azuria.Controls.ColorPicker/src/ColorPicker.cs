// Stand-in for the third-party Azuria ColorPicker control (no package serves it): only what the graph uses.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Azuria.Controls.ColorPicker
{
	/// <summary>
	/// A drop-down list of colours, each drawn as a swatch with its name. Items takes the colours
	/// to offer; SelectedColor selects one by value, adding it to the list when it is not there.
	/// </summary>
	public class ColorPicker : ComboBox
	{
		private KnownColorCollection m_Colors;

		public ColorPicker()
		{
			DrawMode = DrawMode.OwnerDrawFixed;
			DropDownStyle = ComboBoxStyle.DropDownList;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new KnownColorCollection Items
		{
			get { return m_Colors; }
			set
			{
				m_Colors = value;
				base.Items.Clear();
				if (value != null)
				{
					foreach (Color color in value)
						base.Items.Add(color);
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color SelectedColor
		{
			get { return SelectedItem is Color ? (Color)SelectedItem : Color.Empty; }
			set
			{
				for (int i = 0; i < base.Items.Count; i++)
				{
					if (((Color)base.Items[i]).ToArgb() == value.ToArgb())
					{
						SelectedIndex = i;
						return;
					}
				}
				SelectedIndex = base.Items.Add(value);
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				Color color = (Color)base.Items[e.Index];
				Rectangle swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 20, e.Bounds.Height - 4);
				using (SolidBrush brush = new SolidBrush(color))
					e.Graphics.FillRectangle(brush, swatch);
				e.Graphics.DrawRectangle(SystemPens.WindowText, swatch);
				using (SolidBrush text = new SolidBrush(e.ForeColor))
					e.Graphics.DrawString(color.IsNamedColor ? color.Name : "#" + (color.ToArgb() & 0xFFFFFF).ToString("X6"), e.Font, text, swatch.Right + 4, e.Bounds.Top + 1);
			}
			e.DrawFocusRectangle();
			base.OnDrawItem(e);
		}
	}
}
