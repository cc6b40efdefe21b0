/*
 * Defines a data table for logged-data series. It extends the site-and-data hierarchy table with
 * one column per descriptive and statistical property of a logging function, and it offers
 * ready-made grid column styles that show those columns read-only. Rows are created through the
 * inherited AddRow, which refuses a site and data pair that is already present, and are then
 * filled from the logging function. Each column-style property builds a new style object on every
 * read. The style's header text is looked up in the language resources at that moment, and its
 * mapping name matches a column added here.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Collections;

namespace DalleRex.CommonData
{
	public class LoggingFunctionDataTable : PWObjectDataTable
	{
		/// <summary>
		/// Shared by all instances. GetString resolves a key for the thread's current UI culture on
		/// each call, so each header follows the culture in force when its style is read.
		/// </summary>
		static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

		private ArrayList al;

		/// <summary>
		/// The base constructor runs first and adds the hierarchy columns and key, so this table
		/// has those eight columns followed by the fifteen added here.
		/// </summary>
		public LoggingFunctionDataTable()
		{
			InitialiseColumns();
		}
		/// <summary>
		/// The base default constructor runs here too, not a named one, so the table name is set
		/// only afterwards, in this body.
		/// </summary>
		public LoggingFunctionDataTable(string tableName)
		{
			al = new ArrayList();
			al.Add("a");
			al.Add("b");

			this.TableName = tableName;
			InitialiseColumns();
		}
		/// <summary>
		/// These names must match both the keys written in AddRow and the MappingName of each style
		/// below; indexing a row by a name that is not a column throws.
		/// </summary>
		private void InitialiseColumns()
		{
			this.Columns.Add("Name",			typeof(System.String));
			this.Columns.Add("FullDescription",	typeof(System.String));
			this.Columns.Add("Type",	typeof(System.String));
			this.Columns.Add("ReadingsType",	typeof(System.String));
			this.Columns.Add("ShortDescription",	typeof(System.String));
			this.Columns.Add("DataUnits",	typeof(System.String));
			this.Columns.Add("DataStart",	typeof(System.DateTime));
			this.Columns.Add("DataFinish",	typeof(System.DateTime));
			this.Columns.Add("DataInterval",typeof(System.TimeSpan));
			this.Columns.Add("MostAppropriateDataIntervalUnits",typeof(System.Double));
			this.Columns.Add("MostAppropriateDataIntervalUnitsDesc",typeof(System.String));
			this.Columns.Add("NumPoints",typeof(System.Int32));
			this.Columns.Add("RangeAverage",typeof(System.Double));
			this.Columns.Add("RangeMax",typeof(System.Double));
			this.Columns.Add("RangeMin",typeof(System.Double));
		}
		/// <summary>
		/// Gets its row from the base AddRow, which returns null when a row already has the
		/// object's parent name as Site and its own name as Data. In that case nothing is written
		/// and null goes back to the caller. Otherwise the row already holds the hierarchy columns
		/// and is filled here.
		/// </summary>
		public virtual DataRow AddRow(DalleRex.CommonData.PWObject objPW, LoggingFunction objLoggedData)
		{
			DataRow newRow = this.AddRow(objPW);
			if (newRow != null)
			{
				newRow["Name"] = objLoggedData.Name;
				newRow["FullDescription"] = objLoggedData.FullDescription;
				newRow["Type"] = objLoggedData.Type;
				newRow["ReadingsType"] = objLoggedData.ReadingsType;
				newRow["ShortDescription"] = objLoggedData.ShortDescription;
				newRow["DataUnits"] = objLoggedData.DataUnits;
				// Each value must be convertible to the type given for its column in
				// InitialiseColumns, or the assignment throws.
				newRow["DataStart"] = objLoggedData.DataStart;
				newRow["DataFinish"] = objLoggedData.DataFinish;
				newRow["DataInterval"] = objLoggedData.DataInterval;
				newRow["MostAppropriateDataIntervalUnits"] = objLoggedData.MostAppropriateDataIntervalUnits;
				newRow["MostAppropriateDataIntervalUnitsDesc"] = objLoggedData.MostAppropriateDataIntervalUnitsDesc;
				newRow["NumPoints"] = objLoggedData.NumPoints;
				newRow["RangeAverage"] = objLoggedData.RangeAverage;
				newRow["RangeMax"] = objLoggedData.RangeMax;
				newRow["RangeMin"] = objLoggedData.RangeMin;
			}
			return newRow;
		}

		/// <summary>
		/// NullText "" shows DBNull cells as blank instead of the grid's default null text.
		/// </summary>
		public DataGridTextBoxColumn ColumnStyleFullDescription
		{
			get
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "FullDescription";
				nextColumn.HeaderText = resourceManager.GetString("strLoggedData");
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 160;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}
		/// <summary>
		/// DataInterval, Type and ReadingsType get ComboBoxColumn styles with the same settings a
		/// text column gets; no list items are given to them here.
		/// </summary>
		public ComboBoxColumn ColumnStyleDataInterval
		{
			get
			{
				ComboBoxColumn nextColumn = new ComboBoxColumn();
				nextColumn.MappingName = "DataInterval";
				nextColumn.HeaderText = resourceManager.GetString("strInterval");
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 110;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}
		public ComboBoxColumn ColumnStyleType
		{
			get
			{
				ComboBoxColumn nextColumn = new ComboBoxColumn();
				nextColumn.MappingName = "Type";
				nextColumn.HeaderText = resourceManager.GetString("strType");
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 110;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}
		public ComboBoxColumn ColumnStyleReadingsType
		{
			get
			{
				ComboBoxColumn nextColumn = new ComboBoxColumn();
				nextColumn.MappingName = "ReadingsType";
				nextColumn.HeaderText = resourceManager.GetString("strReadings");
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 110;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}

		/// <summary>
		/// DataUnits has two styles, this text one and the combo one below, both with the same
		/// mapping, header and width, so a caller picks one of them.
		/// </summary>
		public DataGridTextBoxColumn ColumnStyleDataUnits
		{
			get 
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "DataUnits";	
				nextColumn.HeaderText = resourceManager.GetString("strUnits");
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 110;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}

		public ComboBoxColumn ColumnStyleComboBoxDataUnits
		{
			get 
			{
				ComboBoxColumn nextColumn = new ComboBoxColumn();
				nextColumn.MappingName = "DataUnits";	
				nextColumn.HeaderText = resourceManager.GetString("strUnits");
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 110;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}


		/// <summary>
		/// The format shows day, month, four-digit year and 24-hour time. The text style and the
		/// DateTimePickerColumn style share mapping, header, width and format, so either can stand
		/// in for the other.
		/// </summary>
		public DataGridTextBoxColumn ColumnStyleDataStart
		{
			get 
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "DataStart";	
				nextColumn.HeaderText = resourceManager.GetString("strStart");
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 115;
				nextColumn.ReadOnly = true;
				nextColumn.NullText = "";
				nextColumn.Format = "dd/MM/yyyy HH:mm";
				return nextColumn;
			}
		}
		public DateTimePickerColumn ColumnStyleDateTimePickerDataStart
		{
			get 
			{
				DateTimePickerColumn nextColumn = new DateTimePickerColumn();
				nextColumn.MappingName = "DataStart";	
				nextColumn.HeaderText = resourceManager.GetString("strStart");
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 115;
				nextColumn.ReadOnly = true;
				nextColumn.NullText = "";
				nextColumn.Format = "dd/MM/yyyy HH:mm";
				return nextColumn;
			}
		}
		/// <summary>
		/// Mirrors the DataStart pair for DataFinish, with the strEnd header.
		/// </summary>
		public DataGridTextBoxColumn ColumnStyleDataFinish
		{
			get 
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "DataFinish";	
				nextColumn.HeaderText = resourceManager.GetString("strEnd");
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 115;
				nextColumn.ReadOnly = true;
				nextColumn.NullText = "";
				nextColumn.Format = "dd/MM/yyyy HH:mm";

				return nextColumn;
			}
		}
		public DateTimePickerColumn ColumnStyleDateTimePickerDataFinish
		{
			get 
			{
				DateTimePickerColumn nextColumn = new DateTimePickerColumn();
				nextColumn.MappingName = "DataFinish";	
				nextColumn.HeaderText = resourceManager.GetString("strEnd");
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 115;
				nextColumn.ReadOnly = true;
				nextColumn.NullText = "";
				nextColumn.Format = "dd/MM/yyyy HH:mm";

				return nextColumn;
			}
		}

	}
}
