/*
 * Defines a data table whose rows hold a Select flag, numeric Gain, Offset, PCal, FCal and
 * Distance values, a Function string that defaults to "+", and plant columns. Getters build
 * DataGrid column styles that bind to those columns by mapping name. Header captions come from the
 * PrimeCalc.Language resources through one static ResourceManager. Rows are made by the inherited
 * AddRow, and the override here re-applies the Select and Function defaults after the base class
 * fills the row.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Reflection; 
using System.Resources;
using System.Windows.Forms;

using DalleRex.CommonData; 

namespace DalleRex.PrimeCalc
{
	public class PrimeCalcDataTable : LoggingFunctionDataTable
	{
		/// <summary>
		/// Static, so one manager is created for the type and shared by every instance and every
		/// column style getter.
		/// </summary>
		private static ResourceManager resLanManager = new ResourceManager("PrimeCalc.Language",Assembly.GetExecutingAssembly());

		public PrimeCalcDataTable()
		{
			InitialiseColumns();
		}

		/// <summary>
		/// The table name is set before the columns are added, and both constructors end in the
		/// same column setup.
		/// </summary>
		public PrimeCalcDataTable(string tableName)
		{
			TableName = tableName;
			InitialiseColumns();
		}

		private void InitialiseColumns()
		{
			// Any exception from adding a column is swallowed, so if one add fails, the columns
			// added before it stay and the rest are skipped without notice.
			try
			{
				Columns.Add("Select", typeof(System.Boolean));
				// DefaultValue only fills cells of rows created after it is set.
				Columns["Select"].DefaultValue = false;
				
				Columns.Add("Gain", typeof(double));
				
				Columns.Add("Offset", typeof(double));
				
				Columns.Add("PCal", typeof(double));
				
				Columns.Add("FCal", typeof(double));
				
				Columns.Add("Function", typeof(string));
				Columns["Function"].DefaultValue = "+";
				
				Columns.Add("Distance", typeof(double));

				Columns.Add("PlantDB", typeof(System.String));

				// No getter below builds a style for PlantID.
				Columns.Add("PlantID", typeof(System.Int32));
			}
			catch{}
		}

		/// <summary>
		/// Each get builds a new style object, so changes made to one returned instance do not
		/// carry over to the next; the style is passed through NotEditing before it is returned.
		/// </summary>
		public DataGridBoolColumn ColumnStyleSelect
		{
			get
			{
				DataGridBoolColumn columnSelect = new DataGridBoolColumn();
				columnSelect.MappingName = "Select";
				columnSelect.HeaderText = resLanManager.GetString("srSelect");
				columnSelect.Alignment = HorizontalAlignment.Center;
				columnSelect.Width = 50; 
				columnSelect.ReadOnly = false;
				columnSelect.NullText = "";
				return NotEditing(columnSelect);
			}
		}

		public DataGridTextBoxColumn ColumnStyleGain
		{
			get
			{
				// Gain, Offset, FCal, PCal and Distance share one layout through PopulateColumn:
				// centred, 110 pixels wide and editable.
				return PopulateColumn("Gain", resLanManager.GetString("Gain"), HorizontalAlignment.Center, 110, false);
			}
		}
		
		public DataGridTextBoxColumn ColumnStyleOffset
		{
			get
			{
				return PopulateColumn("Offset", resLanManager.GetString("Offset"), HorizontalAlignment.Center, 110, false);
			}
		}
		
		public DataGridTextBoxColumn ColumnStyleFCal
		{
			get
			{
				return PopulateColumn("FCal", resLanManager.GetString("FCal"), HorizontalAlignment.Center, 110, false);
			}
		}

		public DataGridTextBoxColumn ColumnStylePCal
		{
			get
			{
				return PopulateColumn("PCal", resLanManager.GetString("PCal"), HorizontalAlignment.Center, 110, false);
			}
		}

		public DataGridTextBoxColumn ColumnStyleDistance
		{
			get
			{
				return PopulateColumn("Distance", resLanManager.GetString("Distance"), HorizontalAlignment.Center, 110, false);
			}
		}

		public DataGridTextBoxColumn ColumnStylePlantDB
		{
			get
			{
				// The resource key "Plant DB" has a space, while the mapping name "PlantDB" has
				// none; the two strings are used separately.
				return PopulateColumn("PlantDB", resLanManager.GetString("Plant DB"), HorizontalAlignment.Left, 100, false);
			}
		}

		public ComboBoxColumn ColumnStyleFunction
		{
			get
			{
				ComboBoxColumn columnStyleFunction = new ComboBoxColumn();
				columnStyleFunction.MappingName = "Function";
				columnStyleFunction.HeaderText = resLanManager.GetString("Function");
				columnStyleFunction.Alignment = HorizontalAlignment.Center;
				columnStyleFunction.Width = 55;
				// Marked read-only, unlike the text columns, which are all built with ReadOnly
				// false.
				columnStyleFunction.ReadOnly = true;
				columnStyleFunction.NullText = "";
				return columnStyleFunction;
			}
		}

		private DataGridTextBoxColumn PopulateColumn(string a_strMappingName, string a_strHeaderText, HorizontalAlignment a_objHorizontalAlignment, int a_intWidth, bool a_blnReadOnly)
		{
			DataGridTextBoxColumn column = new DataGridTextBoxColumn();
			column.MappingName = a_strMappingName;
			column.HeaderText = a_strHeaderText;
			column.Alignment = a_objHorizontalAlignment;
			column.Width = a_intWidth;
			column.ReadOnly = a_blnReadOnly;
			// An empty NullText shows DBNull cells as blank instead of the grid's default null
			// text.
			column.NullText = "";
			return column;
		}

		public override DataRow AddRow(PWObject objPW, LoggingFunction objLoggedData)
		{
			// The base class may return null, and in that case null is handed back to the caller
			// unchanged.
			DataRow objRow = base.AddRow(objPW, objLoggedData);

			if(objRow != null)
			{
				// These are set explicitly so the row holds false and "+" whatever the base AddRow
				// wrote into these columns.
				objRow["Select"] = false;
				objRow["Function"] = "+";
			}

			return objRow;
		}
	}
}
