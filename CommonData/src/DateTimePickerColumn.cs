using System;
using System.Windows.Forms;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A data grid column of dates shown in its Format; an editable cell is edited with a date
	/// picker placed over the cell's text box, which writes the picked time back to the row.
	/// </summary>
	public class DateTimePickerColumn : DataGridTextBoxColumn
	{
		private DateTimePicker m_Picker = new DateTimePicker();
		private CurrencyManager m_Source;
		private int m_Row = -1;

		public DateTimePickerColumn()
		{
			m_Picker.Format = DateTimePickerFormat.Custom;
			m_Picker.Dock = DockStyle.Fill;
			m_Picker.ValueChanged += new EventHandler(Picker_ValueChanged);
			TextBox.Controls.Add(m_Picker);
		}

		/// <summary>The date format of the cells and of the picker.</summary>
		public new string Format
		{
			get { return base.Format; }
			set
			{
				base.Format = value;
				m_Picker.CustomFormat = value;
			}
		}

		protected override void Edit(CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			m_Source = null;
			object value = GetColumnValueAtRow(source, rowNum);
			m_Picker.Value = value is DateTime ? (DateTime)value : DateTime.Now;
			m_Picker.Enabled = !ReadOnly && !readOnly;
			m_Source = source;
			m_Row = rowNum;
		}

		private void Picker_ValueChanged(object sender, EventArgs e)
		{
			if (m_Source != null && m_Row >= 0 && !ReadOnly)
				SetColumnValueAtRow(m_Source, m_Row, m_Picker.Value);
		}
	}
}
