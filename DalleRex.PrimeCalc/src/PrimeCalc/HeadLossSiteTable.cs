/*
 * Builds a site table with an auto-numbered, read-only SiteID key and Site, GroundLevel and
 * Distance columns, then fills it with one row per row of a PrimeCalcDataTable.
 */
using System.Data;

namespace DalleRex.PrimeCalc
{
	/// <summary>
	/// Summary description for HeadLossSiteTable.
	/// </summary>
	 public class HeadLossSiteTable : DalleRex.CommonData.DalleRexDataTable
	{
		public HeadLossSiteTable()
		{
			InitialiseColumns();
		}

		public HeadLossSiteTable(string tableName)
		{
			// store tablename as tablename is set when SelectionDataTable constructor called
			this.TableName = tableName;
	
			InitialiseColumns();
		}

		private void InitialiseColumns()
		{
			// primary key
			Columns.Add("SiteID",typeof(int));
			Columns["SiteID"].AutoIncrement = true;
			Columns["SiteID"].ReadOnly = true;

			Columns.Add("Site" , typeof(string));
			Columns.Add("GroundLevel" , typeof(double));
			Columns.Add("Distance" , typeof(double));

			SetPrimaryKey("SiteID");
		}
		public void PopulateWithRowData(PrimeCalcDataTable a_objPrimeCalcDataTable)
		{
			foreach (DataRow dataRow in a_objPrimeCalcDataTable.Rows)
			{
				// SiteID is left to AutoIncrement, so the copied rows are numbered in source
				// order.
				DataRow row = NewRow();
				row["Site"] = dataRow["Site"];
				// GroundLevel is taken from the source row's Offset column, not from a column of
				// the same name.
				row["GroundLevel"] = dataRow["Offset"];
				row["Distance"] = dataRow["Distance"];
				Rows.Add(row);
			}
		}
	}
}
