/*
 * Holds one row per object in a hierarchy of up to five names (Root, Group, SubGroup, Site and
 * Data), keyed by an integer ID, together with the object's data range. Rows come either from an
 * object, by walking its parent chain, or as ready-made rows; both paths skip a row whose Site and
 * Data text match an existing row. Lookups by site and data name return the matching ID or row.
 * Read-only text grid styles cover the five name columns, with headers read from the language
 * resources once per instance.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

namespace DalleRex.CommonData
{
	public class PWObjectDataTable : DalleRexDataTable
	{
		static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

		#region DataGrid String Resources
		/// <summary>
		/// Field initialisers run when an instance is created, before the constructor body, so
		/// these headers keep the UI culture of that moment even if it changes later.
		/// </summary>
		private string strRoot =  resourceManager.GetString("srRoot");
		private string strGroup = resourceManager.GetString("srGroup");
		private string strSubGroup = resourceManager.GetString("srSubGroup");
		private string strSite = resourceManager.GetString("srSite");
		private string strLoggedData = resourceManager.GetString("srLoggedData");
		#endregion

		public PWObjectDataTable()
		{
			InitialiseColumns();
		}
		public PWObjectDataTable(string tableName)
		{
			this.TableName = tableName;
			InitialiseColumns();
		}
		private void InitialiseColumns()
		{
			// ID is the key column; its name is passed to SetPrimaryKey below and to the base
			// AddDataRow in AddRow.
			this.Columns.Add("ID",			typeof(System.Int32));
			this.Columns.Add("Root",	typeof(System.String));
			this.Columns.Add("Group",	typeof(System.String));
			this.Columns.Add("SubGroup",	typeof(System.String));
			this.Columns.Add("Site",	typeof(System.String));
			this.Columns.Add("Data",	typeof(System.String));
			this.Columns.Add("RangeStart",	typeof(System.DateTime));
			this.Columns.Add("RangeEnd",	typeof(System.DateTime));
			this.SetPrimaryKey("ID");
		}
		/// <summary>
		/// ToString turns DBNull into an empty string, so a row with no Site matches another with
		/// no Site. The scan covers every row before deciding, and the row is added as given.
		/// </summary>
		public void AddDataRow(DataRow newRow)
		{
			bool exists = false;
			foreach (DataRow row in this.Rows)
			{
				if (row["Site"].ToString()== newRow["Site"].ToString() 
					&& (row["Data"].ToString() == newRow["Data"].ToString()))
				{
					exists = true;
				}
			}
			if (!exists) this.Rows.Add(newRow);
		}
		/// <summary>
		/// Fills the given row from the object, but does not check for duplicates or add the row to
		/// the table; the caller must do that, for instance through AddDataRow.
		/// </summary>
		public void AddRow(DalleRex.CommonData.PWObject objPW,DataRow dataRow)
		{
			PopulateDataRow(objPW, dataRow);

		}		
		/// <summary>
		/// The parent's name, or an empty string when there is no parent, stands for Site in the
		/// duplicate check, matching what PopulateDataRow writes. Returns the new row, or null when
		/// a match exists.
		/// </summary>
		public DataRow AddRow(DalleRex.CommonData.PWObject objPW)
		{
			bool exists = false;
			DataRow newRow = null;
			foreach (DataRow row in this.Rows)
			{
				if (row["Site"].ToString()== (objPW.Parent != null ? objPW.Parent.Name : "") 
					&& (row["Data"].ToString() == objPW.Name))
				{
					exists = true;
				}
			}
			if (!exists)
			{
				// The row comes from the base table's AddDataRow, given the key column name, and
				// is then filled.
				newRow = AddDataRow("ID");
				PopulateDataRow(objPW, newRow);
			}
			return newRow;
		}
		/// <summary>
		/// Walks up the parent chain one column per level and stops at the first missing ancestor;
		/// columns above that point keep their current values. Example: an object with only a
		/// parent and grandparent gets Data, Site and SubGroup, while Group and Root stay as they
		/// were.
		/// </summary>
		private void PopulateDataRow(DalleRex.CommonData.PWObject objPW,DataRow dataRow)
		{
			
			dataRow["Data"] = objPW.Name;
			if (objPW.Parent != null)
			{
				dataRow["Site"] = objPW.Parent.Name;
				if (objPW.Parent.Parent != null)
				{
					dataRow["SubGroup"] = objPW.Parent.Parent.Name;
					if (objPW.Parent.Parent.Parent != null)
					{
						dataRow["Group"] = objPW.Parent.Parent.Parent.Name;
						if (objPW.Parent.Parent.Parent.Parent != null)
						{
							dataRow["Root"] = objPW.Parent.Parent.Parent.Parent.Name;
						}
					}
				}
			}
			dataRow["RangeStart"] = objPW.DataStart;
			dataRow["RangeEnd"] = objPW.DataEnd;
		}
		/// <summary>
		/// The ID from GetRowID, -1 when nothing matches, is passed on to the base GetDataRow
		/// unchanged.
		/// </summary>
		public DataRow GetDataRow(string site, string data)
		{
			int ID = GetRowID(site, data);
			return GetDataRow(ID);
		}
		/// <summary>
		/// When several rows match, the last one's ID is kept; -1 means no match.
		/// </summary>
		public int GetRowID(string site, string data)
		{
			int ID = -1;
			foreach (DataRow row in this.Rows)
			{
				if (row["Site"].ToString()== site 
					&& (row["Data"].ToString() == data))
				{
					ID = (int)row["ID"];
				}
			}
			return ID;
		}
		/// <summary>
		/// Hierarchy columns are 70 wide, Site 125 and Data 170. The headers come from the fields
		/// cached at construction, not from a new lookup.
		/// </summary>
		public DataGridTextBoxColumn ColumnStyleRoot
		{
			get
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "Root";
				nextColumn.HeaderText =  this.strRoot;
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 70;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}
		public DataGridTextBoxColumn ColumnStyleGroup
		{
			get 
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "Group";	
				nextColumn.HeaderText = strGroup;
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 70;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}
		public DataGridTextBoxColumn ColumnStyleSubGroup
		{
			get
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "SubGroup";
				nextColumn.HeaderText = strSubGroup;
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 70;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}
		public DataGridTextBoxColumn ColumnStyleSiteName
		{
			get 
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "Site";	
				nextColumn.HeaderText = strSite;
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 125;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}
		public DataGridTextBoxColumn ColumnStyleData
		{
			get 
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "Data";	
				nextColumn.HeaderText = strLoggedData;
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 170;
				nextColumn.ReadOnly = true;
				return nextColumn;
			}
		}
	}
}
