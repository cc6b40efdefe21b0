using System;
using System.Data;
using System.Windows.Forms;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Class inherits from DataGridTextBoxColumn
	/// </summary>
	public class ComboBoxColumn : DataGridTextBoxColumn
    {
        /// <summary>
        /// Combo box control.
        /// </summary>
        private ComboBox comboBox;
        /// <summary>
        /// Bound to the grid's data source table and set only once the column is attached to a
        /// grid.
        /// </summary>
        private CurrencyManager source;

        /// <summary>
        /// Combo box database table column constructor.
        /// </summary>
        public ComboBoxColumn():base()
		{        
            // Override combo text box.
            comboBox = new ComboBox();
			// The combo box lives inside the cell text box and must follow its size.
			this.TextBox.Resize += new EventHandler(TextBox_Resize);
            this.TextBox.Controls.Add(comboBox);
            
            // Add combo box event handlers.
			comboBox.SelectedValueChanged += new EventHandler(comboBox_SelectedValueChanged);            
			comboBox.Cursor = Cursors.Arrow;            
			// The combo box is 6 px wider and offset by 4 px so it covers the text box border.
			comboBox.Width = TextBox.Width+6;            
			comboBox.Top = TextBox.Top-4;            
            comboBox.Left = TextBox.Left-4;
            
			// DropDownList allows only listed items, so typed text cannot reach the Shape cell.
			this.ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;                        

			// The grid is reachable only after the column is attached to a style, which raises
			// this event.
			this.PropertyDescriptorChanged += 
				new EventHandler(this.ComboBoxColumn_PropertyDescriptorChanged);
		}

		private void ComboBoxColumn_PropertyDescriptorChanged(
			object sender, EventArgs e)
		{
			// Both checks are needed because the column may be attached to a style that has no
			// grid yet.
			if (this.DataGridTableStyle != null && 
				this.DataGridTableStyle.DataGrid != null)
			{
				DataGrid dataGrid = 
					this.DataGridTableStyle.DataGrid;

				// The cast requires the grid's DataSource to be a DataTable; any other source
				// throws here.
				source = (CurrencyManager)dataGrid.BindingContext[(DataTable)dataGrid.DataSource];
				
				this.source.PositionChanged += 
					new EventHandler(source_CurrentChanged);
				// A new binding context yields a new CurrencyManager, so the position handler must
				// be attached again.
				this.DataGridTableStyle.DataGrid.BindingContextChanged +=  
					new EventHandler(DataGrid_BindingContextChanged);
			}

		}

		private void DataGrid_BindingContextChanged(
			object sender, EventArgs e)
		{
			DataGrid dataGrid = (DataGrid)sender;
			
			source = (CurrencyManager)dataGrid.BindingContext[(DataTable)dataGrid.DataSource];
			
            // The previous manager's handler is not removed, so each context change adds another
            // subscription.
            this.source.PositionChanged += 
					new EventHandler(source_CurrentChanged);
		}

		private void source_CurrentChanged(object sender, EventArgs e)
		{
			// Only a non-null cell value is pushed to the combo box, so a null cell keeps the
			// previous selection.
			if (this.GetColumnValueAtRow(source, source.Position) != null)
			{
				comboBox.SelectedItem = 
					this.GetColumnValueAtRow(source, source.Position);
			}
		}

        /// <summary>
        /// Resize the cell textbox.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The event sender arguments.</param>
		private void TextBox_Resize(object sender, EventArgs e)
		{
			// Only the width follows resizes; the position is set once in the constructor.
			comboBox.Width = TextBox.Width+6;
		}
        
        /// <summary>
        /// Combo box selection is changed.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The event sender arguments.</param>
        private void comboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Update the combobox value in the table
                DataGrid dataGrid = this.DataGridTableStyle.DataGrid;
                // Writes happen only while the grid is visible, so selections made while it is
                // hidden never reach the table; a combo box whose items do not hold the cell's
                // value has no selection and leaves the cell as it is.
                if (dataGrid.Visible == true && comboBox.SelectedItem != null)
                {
                    // source is null until the column is attached to a grid; the catch hides that
                    // case.
                    this.SetColumnValueAtRow(source, source.Position, comboBox.SelectedItem);
                    ((DataTable)dataGrid.DataSource).AcceptChanges();
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Gets the combo box associated with the table cells.
        /// </summary>
        public ComboBox ComboBox
        {
            // Callers fill the drop-down items through this property, because the column adds none
            // itself.
            get { return comboBox; }
        }
        
    }
}
