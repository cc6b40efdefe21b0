/*
 * Defines a table of reservoir tanks with an auto-incrementing TankID key, a PlantID, a name, an
 * in-service flag, and TWL, Depth and Volume numbers. Getters build DataGrid column styles for the
 * name, the flag and the three numeric columns, taking their headers from the PrimeCalc.Language
 * resources. The volume header also carries the current volume unit text.
 */
using System;
using System.Data;
using System.Globalization; 
using System.Resources;
using System.Threading; 
using System.Reflection; 
using System.Windows.Forms; 

using DalleRex.CommonData; 

namespace DalleRex.PrimePlant
{
	public class ReservoirTankDataTable : DalleRexDataTable
	{
		/// <summary>
		/// Static, so one manager is shared by every instance and every column style getter.
		/// </summary>
		private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

		public ReservoirTankDataTable()
		{
			// Only this constructor sets the thread's UI culture. A table made with a name keeps
			// whatever culture the thread already has, and that culture decides which texts the
			// column style getters load.
			System.Threading.Thread.CurrentThread.CurrentUICulture =CultureInfo.CurrentCulture; 		
			InitialiseColumns();
		}

		public ReservoirTankDataTable(string tableName)
		{
			TableName = tableName;
			InitialiseColumns();
		}

		private void InitialiseColumns()
		{
			Columns.Add("TankID", typeof(System.Int32));
			// New rows are numbered using the DataColumn defaults of seed 0 and step 1.
			Columns["TankID"].AutoIncrement = true;

			Columns.Add("PlantID", typeof(System.Int32));

			Columns.Add("TankName", typeof(System.String));

			Columns.Add("InService", typeof(System.Boolean));
			// With AllowDBNull false and a default of true, a new row is in service unless set
			// otherwise, and storing DBNull in this column throws.
			Columns["InService"].AllowDBNull = false;
			Columns["InService"].DefaultValue = true;

			Columns.Add("TWL", typeof(System.Double));

			Columns.Add("Depth", typeof(System.Double));

			Columns.Add("Volume", typeof(System.Double));

			// This runs after every column is added, including TankID, which it names.
			SetPrimaryKey("TankID");
		}

		public DataGridTextBoxColumn ColumnStyleTankName
		{
			get
			{
				DataGridTextBoxColumn columnStyleTankName = new DataGridTextBoxColumn();
				columnStyleTankName.MappingName = "TankName";
				columnStyleTankName.HeaderText = resourceManager.GetString("srTankName");
				columnStyleTankName.NullText = "";
				columnStyleTankName.Alignment = HorizontalAlignment.Left;
				// The column widths are fixed per column: 170 here, 85 for the flag and TWL, 127
				// for depth and 128 for volume.
				columnStyleTankName.Width = 170;
				columnStyleTankName.ReadOnly = false;
				return columnStyleTankName;
			}
		}

		public DataGridBoolColumn ColumnStyleInService
		{
			get
			{
				DataGridBoolColumn columnInService = new DataGridBoolColumn();
				columnInService.MappingName = "InService";
				columnInService.HeaderText = resourceManager.GetString("srInService");
				columnInService.NullText = "";
				columnInService.Alignment = HorizontalAlignment.Center;
				columnInService.Width = 85;
				columnInService.ReadOnly = false;
				return NotEditing(columnInService);
			}
		}

		public DataGridTextBoxColumn ColumnStyleTWL
		{
			get
			{
				DataGridTextBoxColumn columnStyleTWL = new DataGridTextBoxColumn();
				columnStyleTWL.MappingName = "TWL";
				columnStyleTWL.HeaderText = resourceManager.GetString("srTWL");
				columnStyleTWL.NullText = "";
				columnStyleTWL.Alignment = HorizontalAlignment.Center;
				columnStyleTWL.Width = 85;
				columnStyleTWL.ReadOnly = false;
				// The "0.0###" pattern shows one to four decimals, so 3 appears as 3.0, 12.5 as
				// 12.5, and 1.234567 rounds to 1.2346.
				columnStyleTWL.Format = "0.0###";
				return columnStyleTWL;
			}
		}

		public DataGridTextBoxColumn ColumnStyleDepth
		{
			get
			{
				DataGridTextBoxColumn columnStyleDepth = new DataGridTextBoxColumn();
				columnStyleDepth.MappingName = "Depth";
				columnStyleDepth.HeaderText = resourceManager.GetString("srDepth");
				columnStyleDepth.NullText = "";
				columnStyleDepth.Alignment = HorizontalAlignment.Center;
				columnStyleDepth.Width = 127;
				columnStyleDepth.ReadOnly = false;
				columnStyleDepth.Format = "0.0###";
				return columnStyleDepth;
			}
		}

		public DataGridTextBoxColumn ColumnStyleVolume
		{
			get
			{
				DataGridTextBoxColumn columnStyleVolume = new DataGridTextBoxColumn();
				columnStyleVolume.MappingName = "Volume";
				DataUnitsType dataUnitVolume = new DataUnitsType(DataUnitsEnum.Volume);
				// The srVolume resource text is used as a format string, so a {0} placeholder in
				// it receives the unit text; a text without a placeholder shows no unit.
				columnStyleVolume.HeaderText = string.Format(resourceManager.GetString("srVolume"), dataUnitVolume.ToString(true, false));
				columnStyleVolume.NullText = "";
				columnStyleVolume.Alignment = HorizontalAlignment.Center; 
				columnStyleVolume.Width = 128; 
				columnStyleVolume.ReadOnly = false;
				columnStyleVolume.Format = "0.0###";
				return columnStyleVolume;
			}
		}
	}
}
