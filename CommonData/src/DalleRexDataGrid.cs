using System;
using System.Data;
using System.Windows.Forms;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A data grid over DalleRexDataTables: it keeps the primary key of the current row in a hidden
	/// text box (txtPrimaryKey), can move back to a row by that key after the view is filtered or
	/// rebuilt, and sizes itself to its columns. Subclasses build their column styles in
	/// SetTableStyle.
	/// </summary>
	public class DalleRexDataGrid : DataGrid
	{
		protected TextBox txtPrimaryKey = new TextBox();
		protected DataSet dataSet = new DataSet();

		public DalleRexDataGrid()
		{
			txtPrimaryKey.Visible = false;
			Controls.Add(txtPrimaryKey);
		}

		/// <summary>Builds the table styles for the bound table; the base grid has none.</summary>
		public virtual void SetTableStyle()
		{
		}

		/// <summary>The bound table's row at the current position, or null.</summary>
		private DataRow CurrentDataRow
		{
			get
			{
				if (DataSource == null || BindingContext == null)
					return null;
				CurrencyManager manager = (CurrencyManager)BindingContext[DataSource];
				DataRowView view = manager.Count > 0 && manager.Position >= 0 ? manager.Current as DataRowView : null;
				return view == null ? null : view.Row;
			}
		}

		/// <summary>The primary key of the current row (a number, as the tables' keys are), or -1 without one.</summary>
		public int CurrentDataRowIndex
		{
			get
			{
				DataRow row = CurrentDataRow;
				if (row == null || row.Table.PrimaryKey.Length == 0 || row[row.Table.PrimaryKey[0]] == DBNull.Value)
					return -1;
				return Convert.ToInt32(row[row.Table.PrimaryKey[0]]);
			}
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			int key = CurrentDataRowIndex;
			txtPrimaryKey.Text = key < 0 ? "" : key.ToString();
			base.OnCurrentCellChanged(e);
		}

		/// <summary>Makes the row of the table whose primary key is the given text current, if it is in view.</summary>
		public void MoveToRow(string primaryKey, DataTable table)
		{
			if (string.IsNullOrEmpty(primaryKey) || table == null || table.PrimaryKey.Length == 0)
				return;
			DataView view = table.DefaultView;
			for (int i = 0; i < view.Count; i++)
			{
				if (Convert.ToString(view[i][table.PrimaryKey[0].ColumnName]) == primaryKey)
				{
					CurrentRowIndex = i;
					return;
				}
			}
		}

		/// <summary>Widens every column to at least the given width and sizes the grid to show them all.</summary>
		public void SetDataGridWidth(DataGridTableStyle style, int minimumColumnWidth)
		{
			int width = style.RowHeadersVisible ? style.RowHeaderWidth : 2;
			foreach (DataGridColumnStyle column in style.GridColumnStyles)
			{
				if (column.Width < minimumColumnWidth)
					column.Width = minimumColumnWidth;
				width += column.Width;
			}
			Width = width + SystemInformation.VerticalScrollBarWidth + 4;
		}
	}

	/// <summary>Raised by a PrimeCalc grid when the selected input data changes.</summary>
	public delegate void DataSelectedEventHandler();

	/// <summary>Raised by a PrimeCalc grid when the type of the selected data changes.</summary>
	public delegate void DataTypeSelectedEventHandler();

	/// <summary>Gives PrimeCalc the logged data of a site's function, by site name and function description.</summary>
	public delegate LoggingFunction delegateGetLoggedData(string siteName, string loggingFunction);

	/// <summary>Keeps a logged data series PrimeCalc worked out.</summary>
	public delegate void delegateSaveLoggedData(LoggingFunction loggingFunction);
}
