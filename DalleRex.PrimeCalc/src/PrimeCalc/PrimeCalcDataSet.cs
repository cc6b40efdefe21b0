/*
 * Holds the four tables of a prime calculation (selection, setup saved as LoggedData, output and
 * manual readings) and moves rows between them. PopulateSetupTable copies the ticked selection
 * rows into the setup table and narrows the output row's dates and interval to fit them. The
 * output table keeps three fixed rows keyed 0, 1 and 2, reached through OutputRow, MasterSiteRow
 * and ManualReadingRow, and its view shows one of them at a time. Save writes the whole set as XML
 * with its schema, and Read loads it back table by table.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using DalleRex.CommonData;
using DalleRex.CommonLib;

namespace DalleRex.PrimeCalc
{
	/// <summary>
	/// Summary description for PrimeCalcDataSet.
	/// </summary>
	public class PrimeCalcDataSet : System.Data.DataSet
	{
		private PrimeCalcDataTable selectionDataTable, setupDataTable, outputDataTable;
		private ManualReadingDataTable manualReadings;
		/// <summary>
		/// Shared by all instances; each key used below must exist in these resources, since
		/// GetString returns null for a missing key.
		/// </summary>
		private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language",Assembly.GetExecutingAssembly());
		public PrimeCalcDataSet()
		{
			selectionDataTable = new PrimeCalcDataTable();
			selectionDataTable.TableName = "SelectionDataTable";

			setupDataTable = new PrimeCalcDataTable();
			// Setup rows keep the ID copied from their selection row, so a Find by selection ID
			// and the ID-to-PlantID relation built in Read both match the same values.
			setupDataTable.Columns["ID"].AutoIncrement	= false;
			setupDataTable.TableName					= "LoggedData";

			// initially fill ouput table	have to have id 0,1 and 2
			outputDataTable = new PrimeCalcDataTable();
			outputDataTable.TableName = "OutputDataTable";
			// Row 0 is the editable output, row 1 the master copy that ResetOutputDataSettings
			// restores from, and row 2 the manual reading row; the properties below find them by
			// key and return null if one is missing.
			DataRow outputID = outputDataTable.NewRow();
			outputID["ID"] = 0;
			outputDataTable.Rows.Add(outputID);
			DataRow masterSiteID = outputDataTable.NewRow();
			masterSiteID["ID"] = 1;
			outputDataTable.Rows.Add(masterSiteID);
			DataRow manualReadingID = outputDataTable.NewRow();
			manualReadingID["ID"] = 2;
			outputDataTable.Rows.Add(manualReadingID);

			manualReadings = new ManualReadingDataTable();
			manualReadings.TableName = "ManualReading";

			// Read locates tables by these TableName values, so a saved file's table names must
			// match them.
			Tables.Add(selectionDataTable);
			Tables.Add(setupDataTable);
			Tables.Add(outputDataTable);
			Tables.Add(manualReadings);
			// The selection lists the database's data, and the setup rows come only from its ticks:
			// neither grid's new row is a data row.
			selectionDataTable.DefaultView.AllowNew = false;
			setupDataTable.DefaultView.AllowNew = false;
			// Mono's grid over a view with no new row and no rows fails on the first row added and
			// then keeps its current cell for good (no typing in Multiplier or Offset): the view
			// offers its new row only while a row is being added.
			setupDataTable.RowChanging += delegate(object sender, DataRowChangeEventArgs e) { if (e.Action == DataRowAction.Add) setupDataTable.DefaultView.AllowNew = true; };
			setupDataTable.RowChanged += delegate { setupDataTable.DefaultView.AllowNew = false; };
		}
		/// <summary>
		/// Commits pending edits, then writes the data set only if the output row has a site;
		/// otherwise it just shows a prompt.
		/// </summary>
		public void Save()
		{
			AcceptChanges();
			outputDataTable.AcceptChanges();
			setupDataTable.AcceptChanges();
			selectionDataTable.AcceptChanges();
			AcceptChanges();
			outputDataTable.AcceptChanges();
			setupDataTable.AcceptChanges();
			selectionDataTable.AcceptChanges();
			
			// A DBNull Site also converts to "", so an empty site and a missing site both take the
			// else branch.
			if (OutputRow["Site"].ToString() != "")
			{
				string databaseDirectory		= PrimeCalcModule.GetDatabaseDirectory();
				DirectoryInfo parentDir = new DirectoryInfo(databaseDirectory).Parent;
				string savedFilesDirectory	= parentDir.FullName + "\\PrimeCalc\\";
				string serialNo	= savedFilesDirectory + OutputRow["Site"].ToString() + "\\";

				// see if directory exists and if not, make it
				DirectoryInfo directoryInfo = new DirectoryInfo(serialNo);
				if (!directoryInfo.Exists)
				{
					directoryInfo.Create();
				}

				string calcType				= OutputRow["Type"].ToString(); 
				string readingsType				= OutputRow["ReadingsType"].ToString(); 
				// A ReadingsType of "Flow" and a Type of "Net Flow" give
				// "FlowNetFlow.primecalc.xml" once spaces are stripped; saving the same site and
				// types again overwrites that file.
				string fileName = readingsType + calcType + ".primecalc.xml";
				fileName = fileName.Replace(" ","");
				fileName = serialNo + fileName;
				// write setup system as this contains all required information
				WriteXml(fileName,XmlWriteMode.WriteSchema);
				string message = resourceManager.GetString("srCalculationSaved");
				string caption = resourceManager.GetString("srInformation");
				ModelessMessageBox.Show(null,message,caption,MessageBoxButtons.OK,MessageBoxIcon.Asterisk);
			}
			else
			{
				string msg = resourceManager.GetString("srAnOutputSiteName");
				string cap = resourceManager.GetString("srNoOutput");
				ModelessMessageBox.Show(null, msg, cap, MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			
		}
		/// <summary>
		/// Reads the file with its schema into a scratch DataSet, empties all four tables, then
		/// copies rows back by column position. Each saved table must therefore exist under the
		/// same name, with at least as many columns in the same order.
		/// </summary>
		public void Read(string fileName)
		{
			DataSet readingsSystem = new DataSet();
			readingsSystem.ReadXml(fileName,XmlReadMode.ReadSchema);

			// clear existing tables
			selectionDataTable.Rows.Clear();
			outputDataTable.Rows.Clear();
			manualReadings.Rows.Clear();
			setupDataTable.Rows.Clear();
			
			// fill selection table
			foreach (DataRow selectionRow in readingsSystem.Tables[selectionDataTable.TableName].Rows)
			{
				DataRow newRow = selectionDataTable.NewRow();
				for (int i=0;i<selectionDataTable.Columns.Count;i++)
				{
					newRow[i] = selectionRow[i];			
				}
				selectionDataTable.Rows.Add(newRow);
			}
			// fill output table
			foreach (DataRow outputRow in readingsSystem.Tables[outputDataTable.TableName].Rows)
			{
				DataRow newRow = outputDataTable.NewRow();
				for (int i=0;i<outputDataTable.Columns.Count;i++)
				{
					newRow[i] = outputRow[i];			
				}
				outputDataTable.Rows.Add(newRow);
			}
			// fill setup table
			foreach (DataRow setupRow in readingsSystem.Tables[setupDataTable.TableName].Rows)
			{
				DataRow newRow = setupDataTable.NewRow();
				for (int i=0;i<setupDataTable.Columns.Count;i++)
				{
					newRow[i] = setupRow[i];			
				}
				setupDataTable.Rows.Add(newRow);
			}
			// fill manual readings table
			foreach (DataRow manualReadingRow in readingsSystem.Tables[manualReadings.TableName].Rows)
			{
				DataRow newRow = manualReadings.NewRow();
				for (int i=0;i<manualReadings.Columns.Count;i++)
				{
					newRow[i] = manualReadingRow[i];			
				}
				manualReadings.Rows.Add(newRow);
			}
			

			// finally set setup and manual readings relation
			Relations.Clear();
			// The relation is rebuilt after the tables are filled and takes its name from the
			// resources; it ties each manual reading's PlantID to a setup row's ID.
			Relations.Add(resourceManager.GetString("srManualReadings"),setupDataTable.Columns["ID"],manualReadings.Columns["PlantID"]);

			// tables have been populated externally so have to force acceptchanges
			try
			{
				selectionDataTable.AcceptChanges();
				outputDataTable.AcceptChanges();
				setupDataTable.AcceptChanges();
				manualReadings.AcceptChanges();
			}
			catch
			{}
		}
		/// <summary>
		/// Rebuilds the setup table from the ticked selection rows. The output's date range becomes
		/// the overlap of their ranges: spans of day 1–10 and day 3–12 leave a start of day 3 and a
		/// finish of day 10.
		/// </summary>
		public void PopulateSetupTable()
		{
			OutputRow["DataStart"]	= System.DBNull.Value;
			OutputRow["DataFinish"] = System.DBNull.Value;
			// The readings are copied before both tables are cleared, so they can be put back once
			// the setup rows are rebuilt.
			DataTable savedReadings = manualReadings.Copy();
			manualReadings.Rows.Clear();
			setupDataTable.Rows.Clear();

			foreach (DataRow selectedRow in SelectionDataTable.Rows)
			{
				// This cast needs a true or false Select value on every selection row.
				if ((bool)selectedRow["Select"])
				{
					DataRow newRow = setupDataTable.NewRow();
					// copy rows from selection table
					for (int i=0;i<SelectionDataTable.Columns.Count;i++)
					{
						newRow[i] = selectedRow[i];
					}
					setupDataTable.AddDataRow(newRow);
					// check if datastart is null
					if (OutputRow["DataStart"] == System.DBNull.Value && OutputRow["DataFinish"] == System.DBNull.Value)
					{
						OutputRow["DataStart"] = (DateTime)newRow["DataStart"];
						OutputRow["DataFinish"] = (DateTime)newRow["DataFinish"];
					}
					else
					{
						if ((DateTime)newRow["DataStart"] > (DateTime)OutputRow["DataStart"])
							OutputRow["DataStart"] = (DateTime)newRow["DataStart"];
						if ((DateTime)newRow["DataFinish"] < (DateTime)OutputRow["DataFinish"])
							OutputRow["DataFinish"] = (DateTime)newRow["DataFinish"];
					}
					// Only a ticked row that has both the accumulating-Ks logging function and
					// flow readings changes the output's ReadingsType; otherwise the value is left
					// as it is.
					if (newRow["Type"].ToString() == new LoggingFunctionType(LoggingFunctionEnum.FlowAccumulatingKs).ToString() &&
						newRow["ReadingsType"].ToString() == new ReadingsType(ReadingsTypeEnum.Flow).ToString())
						OutputRow["ReadingsType"] = newRow["ReadingsType"];

					// The output interval rises to the longest interval among the ticked rows. If
					// either text fails to parse as a TimeSpan, including an empty output
					// interval, the catch leaves the interval unchanged.
					if (newRow["DataInterval"] != System.DBNull.Value)
					{
						try
						{
							// find greatest DataInterval
							if (TimeSpan.Parse(newRow["DataInterval"].ToString()) > TimeSpan.Parse(OutputRow["DataInterval"].ToString()))
								OutputRow["DataInterval"] = newRow["DataInterval"];
						}
						catch
						{}
					}
				}
				else
				{
					// remove row
					DataRow rowToRemove = setupDataTable.Rows.Find((int)selectedRow["ID"]);
					// Find returns null for an ID that is not in the setup table, so unticked rows
					// that were never added are skipped.
					if (rowToRemove != null)
						setupDataTable.RemoveRow(rowToRemove);
				}
			}
			// put back the manual readings whose setup row is still present
			foreach (DataRow savedReading in savedReadings.Rows)
			{
				// A reading comes back only if its PlantID matches a rebuilt setup row, so
				// readings for unticked plants are dropped.
				if (savedReading.RowState != DataRowState.Deleted
					&& savedReading["PlantID"] != System.DBNull.Value && setupDataTable.Rows.Find(savedReading["PlantID"]) != null)
					manualReadings.ImportRow(savedReading);
			}
		}
		/// <summary>
		/// Fills the three fixed rows from the chosen row. Output and master get the same values so
		/// the master can later restore the output, while the manual reading row leaves interval
		/// and dates empty. A null row changes nothing but still shows row 0.
		/// </summary>
		public void InitializeDataRow(DataRow dataRow)
		{
			// initialise the properties in the output table
			if (dataRow != null && OutputRow != null)
			{
				DataRow outputRow = OutputRow;
				outputRow["Select"] = false;
				outputRow["Site"] = dataRow["Site"];
				outputRow["FullDescription"] = dataRow["FullDescription"];
				outputRow["DataInterval"] = dataRow["DataInterval"];
				outputRow["DataStart"]= dataRow["DataStart"];
				outputRow["DataFinish"] = dataRow["DataFinish"];
				outputRow["DataUnits"] = dataRow["DataUnits"];
				outputRow["Type"] = dataRow["Type"];
				outputRow["ReadingsType"] = dataRow["ReadingsType"];
			}
			if (dataRow != null && MasterSiteRow != null)
			{
				DataRow masterSiteRow = MasterSiteRow;
				masterSiteRow["Select"] = false;
				masterSiteRow["Site"] = dataRow["Site"];
				masterSiteRow["FullDescription"] = dataRow["FullDescription"];
				masterSiteRow["DataInterval"] = dataRow["DataInterval"];
				masterSiteRow["DataStart"]= dataRow["DataStart"];
				masterSiteRow["DataFinish"] = dataRow["DataFinish"];
				masterSiteRow["DataUnits"] = dataRow["DataUnits"];
				masterSiteRow["Type"] = dataRow["Type"];
				masterSiteRow["ReadingsType"] = dataRow["ReadingsType"];
			}
			if (dataRow != null && ManualReadingRow != null)
			{
				DataRow manualReadingRow = ManualReadingRow;
				manualReadingRow["Select"] = false;
				manualReadingRow["Site"] = dataRow["Site"];
				manualReadingRow["FullDescription"] = dataRow["FullDescription"];
				manualReadingRow["DataInterval"] = System.DBNull.Value;
				manualReadingRow["DataStart"]= System.DBNull.Value;
				manualReadingRow["DataFinish"] = System.DBNull.Value;
				manualReadingRow["DataUnits"] = dataRow["DataUnits"];
				manualReadingRow["Type"] = dataRow["Type"];
				manualReadingRow["ReadingsType"] = dataRow["ReadingsType"];
			}
			ShowOutputRow();
		}
		/// <summary>
		/// Each cleared row is accepted, so its cleared values are not left as pending edits; only
		/// the output row also clears Gain and Offset.
		/// </summary>
		public void ClearOutputRow()
		{
			// clear the properties in the output table
			if (OutputRow != null)
			{
				OutputRow["Select"] = false;
				OutputRow["Site"] = null;
				OutputRow["FullDescription"] = null;
				OutputRow["DataInterval"] = System.DBNull.Value;
				OutputRow["DataStart"]= System.DBNull.Value;
				OutputRow["DataFinish"] = System.DBNull.Value;
				OutputRow["DataUnits"] = null;
				OutputRow["Type"] = null;
				OutputRow["ReadingsType"] = null;
				OutputRow["Gain"] = System.DBNull.Value;
				OutputRow["Offset"] = System.DBNull.Value;
				OutputRow.AcceptChanges();
			}
			if (MasterSiteRow != null)
			{
				MasterSiteRow["Select"] = false;
				MasterSiteRow["Site"] = null;
				MasterSiteRow["FullDescription"] = null;
				MasterSiteRow["DataInterval"] = System.DBNull.Value;
				MasterSiteRow["DataStart"]= System.DBNull.Value;
				MasterSiteRow["DataFinish"] = System.DBNull.Value;
				MasterSiteRow["DataUnits"] = null;
				MasterSiteRow["Type"] = null;
				MasterSiteRow["ReadingsType"] = null;
				MasterSiteRow.AcceptChanges();
			}
			if (ManualReadingRow != null)
			{
				ManualReadingRow["Select"] = false;
				ManualReadingRow["Site"] = null;
				ManualReadingRow["FullDescription"] = null;
				ManualReadingRow["DataInterval"] = System.DBNull.Value;
				ManualReadingRow["DataStart"]= System.DBNull.Value;
				ManualReadingRow["DataFinish"] = System.DBNull.Value;
				ManualReadingRow["DataUnits"] = null;
				ManualReadingRow["Type"] = null;
				ManualReadingRow["ReadingsType"] = null;
				ManualReadingRow.AcceptChanges();
			}
		}

		/// <summary>
		/// Copies the master's fields back over the output row, undoing edits made since
		/// InitializeDataRow; Gain and Offset are not touched.
		/// </summary>
		public void ResetOutputDataSettings()
		{
			// reset output data display to original
			if (OutputRow != null && MasterSiteRow != null)
			{
				DataRow outputRow = OutputRow;
				outputRow["Select"] = false;
				DataRow masterSiteRow = MasterSiteRow;
				outputRow["Site"] = masterSiteRow["Site"];
				outputRow["FullDescription"] = masterSiteRow["FullDescription"];
				outputRow["DataInterval"] = masterSiteRow["DataInterval"];
				outputRow["DataStart"]= masterSiteRow["DataStart"];
				outputRow["DataFinish"] = masterSiteRow["DataFinish"];
				outputRow["DataUnits"] = masterSiteRow["DataUnits"];
				outputRow["Type"] = masterSiteRow["Type"];
				outputRow["ReadingsType"] = masterSiteRow["ReadingsType"];
			}
		}

		/// <summary>
		/// The check covers only the output and master rows, so the manual reading row must exist
		/// as well.
		/// </summary>
		public void ResetSiteDetails()
		{
			// reset output data display to original
			if (OutputRow != null && MasterSiteRow != null)
			{
				OutputRow["Site"] = MasterSiteRow["Site"];
				ManualReadingRow["Site"] = MasterSiteRow["Site"];
			}
		}
		/// <summary>
		/// Unticks the rows of the selection table held by PrimeCalcModule.PrimeCalcDataSet, which
		/// is this instance only if the module holds it. It then empties the manual readings and
		/// setup tables, removes the selection filter and clears the fixed rows.
		/// </summary>
		public void ClearSelection()
		{
			foreach (DataRow dataRow in PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable.Rows)
			{
				dataRow["Select"] = false;
			}
			manualReadings.Rows.Clear();
			selectionDataTable.DefaultView.RowFilter="";
			setupDataTable.Rows.Clear();
			ClearOutputRow();
		}
		/// <summary>
		/// After ClearSelection the selection rows are removed too, while the three fixed output
		/// rows stay in place, cleared.
		/// </summary>
		public void ClearPrimeCalcDataSet()
		{
			ClearSelection();
			// clear calculation table
			selectionDataTable.Rows.Clear();
		}
		/// <summary>
		/// The output grid shows one fixed row through the view's filter; the master row (ID 1) is
		/// never shown by these methods.
		/// </summary>
		public void ShowOutputRow()
		{
			// filter outputrow
			// ID = 0 is output row
			outputDataTable.DefaultView.RowFilter="ID = 0";
		}
		public void ShowManualReadingsRow()
		{
			// filter outputrow
			// ID = 2 is manual reading row
			outputDataTable.DefaultView.RowFilter="ID = 2";
		}
		/// <summary>
		/// Limits the selection view to rows whose Type text equals the output's logging function;
		/// when that is Unknown, the filter is removed and every row shows.
		/// </summary>
		public void SetRowFilter()
		{
			string rf = "";
			if (OutputLoggingFunction != LoggingFunctionEnum.Unknown)
				rf = "Type = '" + new LoggingFunctionType(OutputLoggingFunction).ToString() + "'";
			
			selectionDataTable.DefaultView.RowFilter = rf;
		}
		public PrimeCalcDataTable SelectionDataTable
		{
			get { return selectionDataTable; }
			set { selectionDataTable = value; }
		}
		public PrimeCalcDataTable SetupDataTable
		{
			get { return setupDataTable; }
			set { setupDataTable = value; }
		}
		public PrimeCalcDataTable OutputDataTable
		{
			get { return outputDataTable; }
			set { outputDataTable = value; }
		}
		public ManualReadingDataTable ManualReading
		{
			get { return manualReadings; }
			set { manualReadings = value; }
		}
		/// <summary>
		/// The row is found by primary key on each call, so the result follows Read and the clears.
		/// </summary>
		public DataRow OutputRow
		{
			get	{ return outputDataTable.Rows.Find(0); }
		}
		public DataRow MasterSiteRow
		{
			get	{ return outputDataTable.Rows.Find(1); }
		}
		public DataRow ManualReadingRow
		{
			get	{ return outputDataTable.Rows.Find(2); }
		}
		/// <summary>
		/// Returns "Unknown" if row 0 is missing (the exception is swallowed); a DBNull Type passes
		/// the null test and yields an empty string.
		/// </summary>
		public string OutputApplicationType
		{
			get { 
				string applicationType = "Unknown";
				try
				{
					if (outputDataTable.Rows.Find(0)["Type"] != null)
					{
						applicationType = outputDataTable.Rows.Find(0)["Type"].ToString();
					}
				}
				catch
				{}
				return applicationType; 
			}
		}
		/// <summary>
		/// Unknown unless the output row exists and has a non-empty Type that
		/// LoggingFunctionType.Parse accepts; an exception from Parse also gives Unknown.
		/// </summary>
		public LoggingFunctionEnum OutputLoggingFunction
		{
			get { 
				LoggingFunctionEnum loggingFunction = LoggingFunctionEnum.Unknown;
				try
				{
					if (OutputRow != null)
					{
						if (OutputRow["Type"] != System.DBNull.Value)
						{
							if (OutputRow["Type"] != null)
							{
								if (OutputRow["Type"].ToString() != "")
								{
									loggingFunction = LoggingFunctionType.Parse(OutputRow["Type"].ToString());
								}
							}
						}
					}
				}
				catch
				{}
				return loggingFunction; 
			}
		}
	}
}
