/*
 * Displays one of three PrimePlantDataSet tables (Plant, ReservoirTank or ReservoirLevel) and
 * picks column styles by which table object is the DataSource. Edits are committed with
 * AcceptChanges when the current cell changes, a navigation key is pressed, the grid loses focus
 * or a click lands outside a cell. For tanks, a commit that leaves the level view empty asks the
 * data set to add a level for the current row and raises ReservoirLevelAdded; level commits raise
 * ReservoirLevelChanged. PrimePlantDataSet must be assigned before the grid receives events.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using DalleRex.CommonLib;
using DalleRex.CommonData;

namespace DalleRex.PrimePlant
{
	/// <summary>
	/// Summary description for PrimePlantDataGrid.
	/// </summary>
	public class PrimePlantDataGrid : DalleRexDataGrid
	{
		/// <summary>
		/// Raised only after AddReservoirLevel returns something other than -1; it carries no
		/// arguments, so handlers read the data set themselves.
		/// </summary>
		public delegate void ReservoirLevelAddedEventHandler();
		public event ReservoirLevelAddedEventHandler ReservoirLevelAdded;
		public delegate void ReservoirLevelChangedEventHandler();
		public event ReservoirLevelChangedEventHandler ReservoirLevelChanged;
		private PrimePlantDataSet primePlantDataSet;
		private System.ComponentModel.Container components;

		public PrimePlantDataGrid()
		{
			InitializeComponent();
			txtPrimaryKey.TextChanged += new EventHandler(this.txtPrimaryKey_TextChanged);
		}
  
		/// <summary>
		/// Disposes the container made by InitializeComponent before the base grid is disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) 
				components.Dispose();
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		/// <summary>
		/// DataSource is compared by reference, so binding a view or any other table builds no
		/// style. Each call adds 20 to whatever width SetDataGridWidth left.
		/// </summary>
		public override void SetTableStyle()
		{
			if (primePlantDataSet != null)
			{
				// clear grid table styles
				TableStyles.Clear();

				if (DataSource == primePlantDataSet.Plant)
				{
					DataGridTableStyle dataGridPlantTableStyle =  new System.Windows.Forms.DataGridTableStyle();
					dataGridPlantTableStyle.GridLineColor = System.Drawing.SystemColors.ControlDark;	
					dataGridPlantTableStyle.MappingName = primePlantDataSet.Plant.TableName;
					dataGridPlantTableStyle.GridColumnStyles.Add(primePlantDataSet.Plant.ColumnStyleName);
					dataGridPlantTableStyle.GridColumnStyles.Add(primePlantDataSet.Plant.ColumnStyleSite);
					dataGridPlantTableStyle.GridColumnStyles.Add(primePlantDataSet.Plant.ColumnStyleDescription);
					TableStyles.Add(dataGridPlantTableStyle);
					SetDataGridWidth(dataGridPlantTableStyle,100);
					this.Width = this.Width + 20;
				}
				else if (DataSource == primePlantDataSet.ReservoirTank)
				{
					DataGridTableStyle reservoirStyle =  new System.Windows.Forms.DataGridTableStyle();
					reservoirStyle.GridLineColor = System.Drawing.SystemColors.ControlDark;	
					reservoirStyle.MappingName = primePlantDataSet.ReservoirTank.TableName;
					reservoirStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirTank.ColumnStyleTankName);
					reservoirStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirTank.ColumnStyleInService);
					reservoirStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirTank.ColumnStyleVolume);
					reservoirStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirTank.ColumnStyleDepth);
					TableStyles.Add(reservoirStyle);
					SetDataGridWidth(reservoirStyle,100);
					this.Width = this.Width + 20;
				}
				else if (DataSource == primePlantDataSet.ReservoirLevel)
				{
					DataGridTableStyle reservoirLevelStyle = new System.Windows.Forms.DataGridTableStyle();
					reservoirLevelStyle.GridLineColor = System.Drawing.SystemColors.ControlDark;	
					reservoirLevelStyle.MappingName = primePlantDataSet.ReservoirLevel.TableName;
					reservoirLevelStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirLevel.ColumnStyleDepth);
					reservoirLevelStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirLevel.ColumnStyleSurfaceArea);
					reservoirLevelStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirLevel.ColumnStyleSubtractArea);
					reservoirLevelStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirLevel.ColumnStyleShape);
					reservoirLevelStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirLevel.ColumnStyleDimension1);
					reservoirLevelStyle.GridColumnStyles.Add(primePlantDataSet.ReservoirLevel.ColumnStyleDimension2);
					TableStyles.Add(reservoirLevelStyle);
					SetDataGridWidth(reservoirLevelStyle,100);
					this.Width = this.Width + 20;
				}
			}
		}
		/// <summary>
		/// Plant edits are not committed here, only in ProcessCmdKey.
		/// </summary>
		protected override void OnCurrentCellChanged(EventArgs e)
		{
			base.OnCurrentCellChanged (e);
			if (DataSource == primePlantDataSet.ReservoirTank)
			{
				ReservoirTankAcceptChanges();
			}
			else if (DataSource == primePlantDataSet.ReservoirLevel)
			{
				ReservoirLevelAcceptChanges();
			}
		}
		/// <summary>
		/// keyData is compared for equality, so a key held with a modifier, such as Shift+Tab, does
		/// not commit. The key is always passed on to the base afterwards.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Enter || keyData == Keys.Tab || keyData == Keys.Back ||
				keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right)
			{
				if (DataSource == primePlantDataSet.Plant)
				{
					primePlantDataSet.Plant.AcceptChanges();
				}
				else if (DataSource == primePlantDataSet.ReservoirTank)
				{
					ReservoirTankAcceptChanges();
				}
				else if (DataSource == primePlantDataSet.ReservoirLevel)
				{
					ReservoirLevelAcceptChanges();
				}
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			if (DataSource == primePlantDataSet.ReservoirTank)
			{
				ReservoirTankAcceptChanges();
			}
			else if (DataSource == primePlantDataSet.ReservoirLevel)
			{
				ReservoirLevelAcceptChanges();
			}
		}

		/// <summary>
		/// Clicks on headers, captions or empty space commit here; a click on a cell relies on
		/// OnCurrentCellChanged instead.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// when col header is selected by mouse we need to
			// update the table
			base.OnMouseDown (e);
			DataGrid.HitTestInfo hInfo;
			hInfo = this.HitTest (e.X, e.Y);
			int row = hInfo.Row;
			int column = hInfo.Column;
			if (hInfo.Type != DataGrid.HitTestType.Cell)
			{
				if (DataSource == primePlantDataSet.ReservoirTank)
				{
					ReservoirTankAcceptChanges();
				}
				else if (DataSource == primePlantDataSet.ReservoirLevel)
				{
					ReservoirLevelAcceptChanges();
				}
			}
		}

		private void txtPrimaryKey_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void ReservoirTankAcceptChanges()
		{
			// accept changes. this is done because when datagrid.CurrentCell changes
			// it does not have time to accept changes before moving to the new position
			primePlantDataSet.ReservoirTank.AcceptChanges();
			// if a new reservoirtank has been selected and there are 
			// no depths stored for this reservoir,
			// store results are counted in ReservoirLevelAdd
			if (primePlantDataSet.ReservoirLevel.DefaultView.Count == 0)
			{			
				// Count counts rows through the level table's default view, so any filter on it
				// applies. CurrentDataRowIndex is the tank grid's current row, and a result of -1
				// means no level was added, so no event is raised.
				if (primePlantDataSet.AddReservoirLevel(CurrentDataRowIndex) != -1)
				{
					if (ReservoirLevelAdded != null)
					{	
						ReservoirLevelAdded();
					}
				}
			}
		}

		/// <summary>
		/// ReservoirLevelChanged is raised whenever a handler is attached, whether or not anything
		/// changed.
		/// </summary>
		private void ReservoirLevelAcceptChanges()
		{
			primePlantDataSet.ReservoirLevel.AcceptChanges();
			if (ReservoirLevelChanged != null)
			{
				ReservoirLevelChanged();
			}
		}

		/// <summary>
		/// The setter only stores the reference; SetTableStyle must be called afterwards for styles
		/// to be built.
		/// </summary>
		public PrimePlantDataSet PrimePlantDataSet
		{
			get { return primePlantDataSet; }
			set { primePlantDataSet = value; }
		}
		/// <summary>
		/// The current row index is used as the key for Plant.Rows.Find. The result is "" when
		/// there is no current row, no row with that key, or any exception.
		/// </summary>
		public string PlantName
		{
			get	{ string name = "";
				  try
				  {	
						if (CurrentDataRowIndex != -1)
							name = primePlantDataSet.Plant.Rows.Find(CurrentDataRowIndex)["Name"].ToString();
					}
					catch
				  {}
				  return name;
				 }
		}
	}
}
