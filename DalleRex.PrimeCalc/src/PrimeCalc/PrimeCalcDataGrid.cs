/*
 * Shows one of the shared PrimeCalcModule.PrimeCalcDataSet tables (selection, setup or output) and
 * turns mouse clicks on their "Select" tick columns into selection changes in that dataset.
 * SetTableStyle rebuilds the grid's table styles from whichever table is the DataSource, and from
 * SelectedTableStyle and OutputLoggingFunction. OnMouseDown flips a clicked boolean Select cell
 * and accepts the change, keeping the row in tickedRow. OnMouseUp reads that row back, checks the
 * tick against the output row's time range and against other ticked rows of the same type, and
 * then updates the dataset. Listeners are told through DataTypeSelected and DataSelected, and the
 * row filter is reapplied at the end.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using DalleRex.PrimeCalc;
using DalleRex.CommonData;
using PWDataTable = DalleRex.CommonData.DalleRexDataTable;
using DalleRex.CommonLib;
using Valmebex.Utilities;

namespace DalleRex.PrimeCalc
{
	/// <summary>
	/// Summary description for PrimeCalcDataGrid.
	/// </summary>
	public class PrimeCalcDataGrid : DalleRexDataGrid
	{

		/// <summary>
		/// Raised after an accepted tick once the setup table has been repopulated, and also after
		/// the output grid's selection has been cleared.
		/// </summary>
		public event DataSelectedEventHandler DataSelected;
		/// <summary>
		/// Raised when the output row is initialised from a ticked row, or when the selection is
		/// cleared.
		/// </summary>
		public event DataTypeSelectedEventHandler DataTypeSelected;
   
		public PrimeCalcDataTable SelectionDataTable
		{
			// Returns the shared dataset's selection table itself, so changes made through this
			// property are seen by every user of PrimeCalcModule.PrimeCalcDataSet.
			get{return((PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable));}
		}

		public PrimeCalcDataTable SetupDataTable
		{
			get
			{
				// Returns the shared dataset's setup table itself, not a table held by this grid.
				return(PrimeCalcModule.PrimeCalcDataSet.SetupDataTable);	
			}
		}

		/// <summary>
		/// Chooses between the "OutputData" and "OutputSettings" layouts when the output table is
		/// shown. Any other value, including the initial "", leaves that grid with no table style,
		/// because SetTableStyle clears the styles first.
		/// </summary>
		private string selectedTableStyle = "";
		public string SelectedTableStyle
		{
			get 
			{
				return(selectedTableStyle);
			}
			set
			{
				selectedTableStyle = value;
			}
		}

		/// <summary>
		/// The row OnMouseDown ticked, for OnMouseUp: the tick's AcceptChanges scrolls the grid
		/// back to its top, so the row under the pointer at mouse-up can be another.
		/// </summary>
		private int tickedRow = -1;

		private static ResourceManagerEx resourceManager = new ResourceManagerEx("PrimeCalc.Language", Assembly.GetExecutingAssembly()); 

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PrimeCalcDataGrid()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// txtPrimaryKey
			// 
			this.txtPrimaryKey.Location = new System.Drawing.Point(17, 17);
			this.txtPrimaryKey.Name = "txtPrimaryKey";
			// 
			// dataSet
			// 
			((System.ComponentModel.ISupportInitialize)(this.dataSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// Rebuilds TableStyles from scratch. DataSource is compared by reference with the
		/// dataset's tables, and a source that matches none of them is left with no styles at all.
		/// Column lookups such as GridColumnStyles["Gain"] go by mapping name, so they only work
		/// after that column style has been added.
		/// </summary>
		public override void SetTableStyle()
		{
			// An edit begun under the styles about to go ends with them, or Mono's grid leaves its
			// text box shown over the rows, also once they are gone.
			DataGridTableStyle currentStyle = this.DataSource is DataTable ? this.TableStyles[((DataTable)this.DataSource).TableName] : null;
			// The bounds check keeps the index inside the old style's columns. EndEdit is called
			// with abort set to false, so a pending edit is committed, not dropped.
			if(currentStyle != null && this.CurrentCell.ColumnNumber < currentStyle.GridColumnStyles.Count)
				this.EndEdit(currentStyle.GridColumnStyles[this.CurrentCell.ColumnNumber], this.CurrentCell.RowNumber, false);
			// Styles must be cleared before new ones are added, because a second style with the
			// same MappingName cannot coexist with the first.
			this.TableStyles.Clear();

			// The selection layout has seven columns, led by the Select tick box that OnMouseDown
			// and OnMouseUp act on.
			if(this.DataSource == PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable)
			{
				DataGridTableStyle pcdgsSelectStyle = new DataGridTableStyle();
				pcdgsSelectStyle.GridLineColor = SystemColors.ControlDark;
				pcdgsSelectStyle.MappingName = PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.TableName;
				// Adds the select data style
				pcdgsSelectStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleSelect);
				pcdgsSelectStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleGroup);
				pcdgsSelectStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleSubGroup);
				pcdgsSelectStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleSiteName);
				pcdgsSelectStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleFullDescription);
				pcdgsSelectStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleDataStart);
				pcdgsSelectStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleDataFinish);
				this.TableStyles.Add(pcdgsSelectStyle);
				this.CaptionText = resourceManager.GetString("srLoggedDataSelection");
			}
			else if(this.DataSource == PrimeCalcModule.PrimeCalcDataSet.SetupDataTable)
			{
				DataGridTableStyle pcdgsSetupStyle = new DataGridTableStyle();
				pcdgsSetupStyle.GridLineColor = SystemColors.ControlDark;
				pcdgsSetupStyle.MappingName = PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.TableName;
				pcdgsSetupStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleSiteName);
				pcdgsSetupStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleFullDescription);
				pcdgsSetupStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleDataUnits);
				pcdgsSetupStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleGain);
				pcdgsSetupStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleOffset);
				// The header becomes the multiplier text first; the corrosion potential and head
				// loss branch below can rename it again to "PCal".
				pcdgsSetupStyle.GridColumnStyles["Gain"].HeaderText = resourceManager.GetString("srMultiplier");

                // Both tests compare the same value, so the Function column and the Distance
                // column are never added together.
                if (PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction == LoggingFunctionEnum.CorrosionRateLinear)
                {
                    pcdgsSetupStyle.GridColumnStyles.Add(
                        PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleFunction);
                }
                if (PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction == LoggingFunctionEnum.CorrosionPotential
                    || PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction == LoggingFunctionEnum.HeadLoss)
                {
                    // Under corrosion potential and head loss, Gain and Offset take other
                    // meanings, and a distance column is appended after them.
                    pcdgsSetupStyle.GridColumnStyles["Gain"].HeaderText = "PCal";
                    pcdgsSetupStyle.GridColumnStyles["Offset"].HeaderText = resourceManager.GetString("srGroundOffset");
                    pcdgsSetupStyle.GridColumnStyles.Add(
                        PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleDistance);
                }
				this.TableStyles.Add(pcdgsSetupStyle);
				this.CaptionText = resourceManager.GetString("srInputData");

				// modifies the sizes
				this.SetDataGridWidth(pcdgsSetupStyle,  100);


				
				// A second style is added for the manual reading table. The grid uses it only
				// while it shows a list whose name matches that table's TableName.
				DataGridTableStyle pcdgsManualStyle = new DataGridTableStyle();
				pcdgsManualStyle.GridLineColor = SystemColors.ControlDark;
				pcdgsManualStyle.MappingName = PrimeCalcModule.PrimeCalcDataSet.ManualReading.TableName;
				pcdgsManualStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.ManualReading.ColumnStyleDate);
				pcdgsManualStyle.GridColumnStyles.Add(
					PrimeCalcModule.PrimeCalcDataSet.ManualReading.ColumnStyleReading);
				this.TableStyles.Add(pcdgsManualStyle);
			}
			else if(this.DataSource == PrimeCalcModule.PrimeCalcDataSet.OutputDataTable)
			{
				// An exact, case-sensitive match of the string is needed to choose this layout.
				if(selectedTableStyle == "OutputData")
				{				
					this.CaptionText = resourceManager.GetString("srOutputData");
					DataGridTableStyle pcdgsOutputDataStyle = new DataGridTableStyle();
					pcdgsOutputDataStyle.GridLineColor = SystemColors.ControlDark;
					pcdgsOutputDataStyle.MappingName = PrimeCalcModule.PrimeCalcDataSet.OutputDataTable.TableName;
					pcdgsOutputDataStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleSiteName);
					// The Site column is made editable here, 320 pixels wide and limited to 32
					// characters. Its keystrokes are filtered through SiteName_KeyPress.
					pcdgsOutputDataStyle.GridColumnStyles["Site"].ReadOnly = false;
					pcdgsOutputDataStyle.GridColumnStyles["Site"].Width = 320;
					((DataGridTextBoxColumn)pcdgsOutputDataStyle.GridColumnStyles["Site"]).TextBox.MaxLength = 32;
					((DataGridTextBoxColumn)pcdgsOutputDataStyle.GridColumnStyles["Site"]).TextBox.KeyPress += new KeyPressEventHandler(SiteName_KeyPress);
					pcdgsOutputDataStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.OutputDataTable.ColumnStyleDataInterval);
					pcdgsOutputDataStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.OutputDataTable.ColumnStyleType);
					pcdgsOutputDataStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.OutputDataTable.ColumnStyleReadingsType);
					if(PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction == LoggingFunctionEnum.CorrosionPotential
						|| PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction == LoggingFunctionEnum.HeadLoss)
					{
						// The Select column from the setup table is reused here as the head loss
						// analysis tick box, for corrosion potential and head loss output.
						pcdgsOutputDataStyle.GridColumnStyles.Add(
							PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleSelect);
						// This renamed Select column is the one the OutputDataTable branch of
						// OnMouseUp reacts to.
						pcdgsOutputDataStyle.GridColumnStyles["Select"].HeaderText = resourceManager.GetString("srHeadLossAnalysis");
						pcdgsOutputDataStyle.GridColumnStyles["Select"].Width = 110;
					}
					this.TableStyles.Add(pcdgsOutputDataStyle);
				
					// Hiding row headers is what makes OnPaint draw its own left border line for
					// this style.
					pcdgsOutputDataStyle.RowHeadersVisible = false;

					this.SetDataGridWidth(pcdgsOutputDataStyle, 100);
				}
	
				else if(selectedTableStyle == "OutputSettings")
				{
					// The settings layout takes its date pickers and units combo box from the
					// selection table, and its gain and offset from the setup table; no caption is
					// set here, so the previous one stays.
					DataGridTableStyle pcdgsOutputSettingStyle = new DataGridTableStyle();
					pcdgsOutputSettingStyle.GridLineColor = SystemColors.ControlDark;
					pcdgsOutputSettingStyle.MappingName = PrimeCalcModule.PrimeCalcDataSet.OutputDataTable.TableName;
					pcdgsOutputSettingStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleDateTimePickerDataStart);
					pcdgsOutputSettingStyle.GridColumnStyles["DataStart"].Width = 160;
					pcdgsOutputSettingStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleDateTimePickerDataFinish);
					pcdgsOutputSettingStyle.GridColumnStyles["DataFinish"].Width = 160;
					pcdgsOutputSettingStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.ColumnStyleComboBoxDataUnits);
					pcdgsOutputSettingStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleGain);
					pcdgsOutputSettingStyle.GridColumnStyles["Gain"].HeaderText = resourceManager.GetString("srMultiplier");
					pcdgsOutputSettingStyle.GridColumnStyles.Add(
						PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleOffset);
					if(PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction == LoggingFunctionEnum.CorrosionRateLinear)
					{
						pcdgsOutputSettingStyle.GridColumnStyles.Add(
							PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.ColumnStyleFunction);
					}
					else if(PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction == LoggingFunctionEnum.CorrosionPotential)
					{
						// Only corrosion potential renames Gain and Offset here, unlike the setup
						// layout, which also does so for head loss and adds a distance column.
						pcdgsOutputSettingStyle.GridColumnStyles["Gain"].HeaderText = "PCal";
						pcdgsOutputSettingStyle.GridColumnStyles["Offset"].HeaderText = resourceManager.GetString("srGroundOffset");
						
					}
					this.TableStyles.Add(pcdgsOutputSettingStyle);

					pcdgsOutputSettingStyle.RowHeadersVisible = false;

					this.SetDataGridWidth(pcdgsOutputSettingStyle, 100);
				}
			}
		}

		/// <summary>
		/// The primary key text is read before the dataset refilters, so that MoveToRow can put the
		/// grid back on the same record afterwards.
		/// </summary>
		private void SetRowFilter()
		{
			string primaryKeyValue = this.txtPrimaryKey.Text;
			PrimeCalcModule.PrimeCalcDataSet.SetRowFilter();
			this.MoveToRow(primaryKeyValue, (DataTable)this.DataSource);
		}

		/// <summary>
		/// When the current style hides row headers, draws a vertical line at x = 0 from y = 20
		/// down to 41 + 19 × VisibleRowCount. With 5 visible rows, for example, that is down to y =
		/// 136. Any failure is shown in a message box, not thrown.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			try
			{
				string mapName="";
				try
				{
					// A DataSource that is not a DataTable, or is null, throws here. The empty
					// catch then leaves mapName as "", so nothing is drawn.
					mapName = ((DataTable)this.DataSource).TableName;
				}
				catch
				{}
				if(this.TableStyles.Count > 0
					&& mapName != "" && this.TableStyles[mapName] != null
					&& this.TableStyles[mapName].RowHeadersVisible == false)
				{
					int gridHeight = 41;
					int count = 0;
					count = this.VisibleRowCount;                     
					gridHeight = gridHeight + (count * 19);

					e.Graphics.DrawLine(new Pen(SystemColors.ControlDark), 0, 20, 0, gridHeight);
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		
		}

		/// <summary>
		/// Clicks on the Select column header are withheld from the base grid. A left click on a
		/// boolean Select cell flips its value, accepts the change and also bypasses the base grid.
		/// Any exception on the way is swallowed, and the base handling then runs unless fireBase
		/// was already cleared.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			bool fireBase = true;

			try
			{
				HitTestInfo hitTestData = this.HitTest(e.X, e.Y);

				int row = hitTestData.Row;
				int col = hitTestData.Column;
	
				if(((hitTestData.Type == HitTestType.ColumnHeader)
					&& (this.TableStyles[((DataTable)this.DataSource).TableName].GridColumnStyles[col]
					.MappingName == "Select")))
				{
					fireBase = false;
				}
				// The cell value is read through the grid's indexer, so it must already be a
				// Boolean for the toggle branch to run.
				if(((hitTestData.Type == HitTestType.Cell) && (base[row,col] != null)
					&& (base[row,col].GetType() == typeof(System.Boolean))
					&& (this.DataSource != null)
					&& (e.Button == MouseButtons.Left)
					&& (this.TableStyles[((DataTable)this.DataSource).TableName].GridColumnStyles[col]
					.MappingName == "Select")
					&& (this.DataSource.GetType().IsSubclassOf(typeof(DataTable)))))
				{
					if((bool)base[row,col])
					{
						base[row,col] = false;
					}
					else
					{
						base[row,col] = true;
					}
					((DataTable)this.DataSource).AcceptChanges();
					// Kept for OnMouseUp, which reads it instead of its own hit-test row and then
					// resets it.
					tickedRow = row;
					fireBase = false;
				}
			}
			catch
			{}

			if(fireBase == true)
			{
				base.OnMouseDown (e);
			}
		}
		
		/// <summary>
		/// Runs after OnMouseDown has already flipped the tick, so the cell holds the new value.
		/// The column is still taken from the mouse-up hit test. Any exception is rethrown wrapped
		/// in a PrimeCalcException, and fireBase is never cleared here, so the base handler runs
		/// whenever no exception occurs.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			bool fireBase = true;

			HitTestInfo hitTestData = this.HitTest(e.X, e.Y);

			int row = tickedRow >= 0 ? tickedRow : hitTestData.Row;
			int col = hitTestData.Column;
			// Reset at once so that a later mouse-up without a tick falls back to the hit-test
			// row.
			tickedRow = -1;

			try
			{
				if(this.DataSource == PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable)
				{
					// TableStyles[0] is valid because the selection layout adds only one style.
					if((hitTestData.Type == HitTestType.Cell) && (base[row,col].GetType() == typeof(System.Boolean))
						&& (e.Button == MouseButtons.Left)
						&& (this.TableStyles[0].GridColumnStyles[col].MappingName == "Select"))
					{


						// The row ticked, by its place in the (filtered) view.
						DataRow dataRow = SelectionDataTable.DefaultView[row].Row;

						string siteName = dataRow["Site"].ToString();
						string readingsType = dataRow["ReadingsType"].ToString();
						string functionType = dataRow["Type"].ToString();

						// the start and finish times of the selected data must overlap
						// those of the output data.
						DialogResult messageBoxResult = DialogResult.OK;
						// The check runs only when both output times are set. Touching ranges
						// count as no overlap: for output data from 10:00 to 12:00, a data row
						// starting at 12:00 is rejected.
						if(PrimeCalcModule.PrimeCalcDataSet.OutputRow["DataFinish"] != DBNull.Value 
							&&
							PrimeCalcModule.PrimeCalcDataSet.OutputRow["DataStart"] != DBNull.Value
							&& messageBoxResult == DialogResult.OK)
						{

							if(((DateTime)dataRow["DataStart"] >= (DateTime)PrimeCalcModule.PrimeCalcDataSet.OutputRow["DataFinish"])
								|| ((DateTime)dataRow["DataFinish"] <= (DateTime)PrimeCalcModule.PrimeCalcDataSet.OutputRow["DataStart"]))
							{
								string inconsistentSddMaxesCaption = resourceManager.GetString("srIncompatibleStartFinishTimes");
								string inconsistentSddMaxes = resourceManager.GetString("srDataStartFinishTimesIncompatible");
								MessageBox.Show(
									null, 
									inconsistentSddMaxes, 
									inconsistentSddMaxesCaption, 
									MessageBoxButtons.OK, 
									MessageBoxIcon.Error);
								// The tick is undone, and Cancel skips every later step, including
								// the final dataset update.
								base[row,col] = false;
								messageBoxResult = DialogResult.Cancel;
							}
						}

						// testing rows with same function type selected
						if(messageBoxResult == DialogResult.OK
							&& dataRow["Type"].ToString() 
							!= new LoggingFunctionType(LoggingFunctionEnum.LoggedDataTypeDefault).ToString()
							)
						{
							// The count includes the row just ticked, so a value above 1 means
							// another row of the same type was already ticked.
							int selectedSiteCount = 0;
							ArrayList selectedFunctionTypes = new ArrayList();

							foreach(DataRow functionRow in PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.Rows)
							{
								// The Select value is cast straight to bool, so a DBNull there
								// throws and surfaces as the wrapped PrimeCalcException.
								if(((bool)functionRow["Select"] == true) && (functionRow["Type"].ToString() == functionType))
								{
									selectedSiteCount++;
									selectedFunctionTypes.Add(functionRow);
								}
							}
                            
							if(selectedSiteCount > 1)
							{
								string pFunctionType = "More than one site selected";
								// For corrosion potential, several ticks are allowed without a
								// question once the output row's Select is already true.
								// Otherwise, OK sets that flag and keeps the tick, and Cancel
								// removes it.
								if(functionType == new LoggingFunctionType(LoggingFunctionEnum.CorrosionPotential).ToString())
								{
									if((bool)PrimeCalcModule.PrimeCalcDataSet.OutputRow["Select"] != true)
									{
										string pCaption = string.Format(
											"{0} {1} {2}",
											resourceManager.GetString("srDataStartFinishTimesIncompatible"),
											functionType,
											resourceManager.GetString("srMultipleLoggedDataTwo"));
										messageBoxResult = MessageBox.Show(
											this,
											pCaption,
											pFunctionType,
											MessageBoxButtons.OKCancel,
											MessageBoxIcon.Warning);
										if(messageBoxResult == DialogResult.Cancel)
										{
											base[row,col] = false;
										}
										else
										{
											base[row,col] = true;
											PrimeCalcModule.PrimeCalcDataSet.OutputRow["Select"] = true;
										}
									}
								}
								else
								{
									string pCaption = string.Format(
										"{0} {1} {2}",
										resourceManager.GetString("srSingleLoggedData"),
										functionType,
										resourceManager.GetString("srSingleLoggedDataTwo"));
									messageBoxResult = MessageBox.Show(
										null,
										pCaption,
										pFunctionType,
										MessageBoxButtons.OKCancel,
										MessageBoxIcon.Warning);
									if(messageBoxResult == DialogResult.Cancel)
									{
										base[row,col] = false;
									}
									else
									{
										// The list also holds the clicked row, so it is unticked
										// here along with the others and then ticked again just
										// below, leaving it the only ticked row of its type.
										foreach(DataRow functionRow in selectedFunctionTypes)
										{
											functionRow["Select"] = false;
										}
										base[row,col] = true;
									}
								}
							}

						}

						// The final update runs only when no dialog was cancelled.
						if(messageBoxResult == DialogResult.OK)
						{
							int rowsSelected = 0;
							foreach(DataRow functionRow in PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.Rows)
							{
								if((bool)functionRow["Select"] == true)
								{
									rowsSelected++;
								}
							}
                            
							// For defect assessment, any remaining tick initialises the output row
							// from the clicked row, even when that click removed its tick. For
							// other functions, zero ticks clears the selection and exactly one
							// tick initialises the output row. Two or more ticks raise no
							// DataTypeSelected.
							if((PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction == LoggingFunctionEnum.DefectAssessment) 
								&& (rowsSelected > 0))
							{
								PrimeCalcModule.PrimeCalcDataSet.InitializeDataRow(dataRow);
								if(DataTypeSelected != null)
								{
									DataTypeSelected();	
								}
							}
							else if((PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction != LoggingFunctionEnum.DefectAssessment) 
								&& (rowsSelected == 0))
							{

								// The key is read before ClearSelection so that the grid can
								// return to the same record.
								string currentPrimaryKeyValue = this.txtPrimaryKey.Text;
								PrimeCalcModule.PrimeCalcDataSet.ClearSelection();
								this.MoveToRow(currentPrimaryKeyValue, (DataTable)this.DataSource);
								
								if(DataTypeSelected != null)
								{
									DataTypeSelected();
								}
							}
							else if((PrimeCalcModule.PrimeCalcDataSet.OutputLoggingFunction != LoggingFunctionEnum.DefectAssessment) 
								&& (rowsSelected == 1))
							{
								PrimeCalcModule.PrimeCalcDataSet.InitializeDataRow(dataRow);
								if(DataTypeSelected != null)
								{
									DataTypeSelected();
								}
							}

							// Setup rows are rebuilt on every accepted click, before DataSelected
							// is raised and before the filter is reapplied.
							PrimeCalcModule.PrimeCalcDataSet.PopulateSetupTable();

							if(this.DataSelected != null)
							{
								DataSelected();
							}
						
							SetRowFilter();
						}
					}
				}
				else if(this.DataSource == PrimeCalcModule.PrimeCalcDataSet.OutputDataTable)
				{
					if((hitTestData.Type == HitTestType.Cell) && (base[row,col].GetType() == typeof(System.Boolean))
						&& (e.Button == MouseButtons.Left)
						&& (this.TableStyles[((DataTable)this.DataSource).TableName].GridColumnStyles[col]
						.MappingName == "Select"))
					{
						// The flag already holds its new value from OnMouseDown, so "not true"
						// means the head loss tick was just removed. A confirmation is asked for
						// only when more than one setup row is visible.
						if(((bool)PrimeCalcModule.PrimeCalcDataSet.OutputRow["Select"] != true) &&
							(PrimeCalcModule.PrimeCalcDataSet.SetupDataTable.DefaultView.Count > 1))
						{
							string dataSelectionAbortedCaption = resourceManager.GetString("srAnalysisCancelled");
							string dataSelectionAborted = resourceManager.GetString("srActionWillDeselect");
							DialogResult messageBoxResult = MessageBox.Show(
								null, 
								dataSelectionAborted, 
								dataSelectionAbortedCaption, 
								MessageBoxButtons.YesNo, 
								MessageBoxIcon.Error);
							if(messageBoxResult == DialogResult.Yes)
							{
								// recorded information is deleted
								PrimeCalcModule.PrimeCalcDataSet.ClearSelection();

								if(DataTypeSelected != null)
								{
									DataTypeSelected();
								}

								if(this.DataSelected != null)
								{
									this.DataSelected();
								}
								// table styles reset to depict blank values
								this.SetTableStyle();
								// dataset filetered on new selectivity

								SetRowFilter();
							}
							else
							{
								// Answering No puts the head loss tick back and keeps the
								// selection.
								PrimeCalcModule.PrimeCalcDataSet.OutputRow["Select"] = true;
							}
						}
					}
				}
			}
			catch(Exception execp)
			{
				// Every exception in the click handling, including those thrown by event handlers,
				// leaves this method as a PrimeCalcException.
				throw new PrimeCalcException(
					"Data Selection Error",
					execp);
			}

			if(fireBase == true)
			{
				base.OnMouseUp(e);
			}

		}

		private void SiteName_KeyPress(object sender, KeyPressEventArgs e)
		{
			// A key press is marked as handled, which drops the character, whenever
			// PWKeyPress.ValidateFileName rejects it.
			e.Handled = PWKeyPress.ValidateFileName(e.KeyChar) ? false : true;		
		}
		
	}
}
