using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;

namespace DalleRex.CommonData
{
    /// <summary>
    /// DataTable inheritor for PrimeCalc classes.
    /// </summary>
    public class DalleRexDataTable : DataTable
	{
        /// <summary>
        /// Constructor for the DalleRexDataTable class.
        /// </summary>
		public DalleRexDataTable()
		{
		}
		
        /// <summary>
        /// Sets the primary key for the table given the data member string.
        /// </summary>
        /// <param name="dataMember">Table member to set as primary key.</param>
		protected void SetPrimaryKey(string dataMember)
		{
            // This is to improve the identifiability of DataRows because
            // table and column names are conserved in the encoded output of 
            // the datatable. Without this, all datatables have primary keys
            // with the same name.
            string reduced = dataMember.Replace("ID", "");
            // Lower-case "id" is stripped as well, so "LossID" reduces to "Loss" and the
            // constraint is named "PK_Loss".
            reduced = reduced.Replace("id", "");
            
            // Add primary key to datatable columns and table.
            DataColumn[] cols = new DataColumn[1];
			// Columns[dataMember] returns null when the column does not exist, so the column must
			// be added before this is called.
			cols[0] = Columns[dataMember];
			// Adding a second constraint with the same name throws, so this must run only once per
			// table.
			Constraints.Add(new UniqueConstraint("PK_" + reduced, cols[0]));
			PrimaryKey = cols;
		}

        /// <summary>
        /// Adds an DataRow to the DataTable.
        /// </summary>
        /// <param name="primaryKey">The primary key name of the table.</param>
        /// <returns>Added DataRow else null.</returns>
        public DataRow AddDataRow(string primaryKey)
        {
            DataRow dataRow = null;
            int Count = -1;
            foreach (DataRow row in this.Rows)
            {
                // The cast throws on a DBNull key, so every existing row must carry an integer
                // key.
                if ((int)row[primaryKey] > Count)
                {
                    Count = (int)row[primaryKey];
                }
            }
            dataRow = this.NewRow();
            // The new key is one more than the largest existing key, so an empty table starts at
            // 0. With keys 0, 3 and 7 the new row gets 8, and gaps are never reused.
            dataRow[primaryKey] = ++Count;
            // This assignment overrides any AutoIncrement value the column would otherwise supply.
            // Rows.Add throws if the key is already taken or a constraint fails.
            Rows.Add(dataRow);
            return dataRow;
        }
        
        /// <summary>
        /// The bool column style, drawing its first row from the data: Mono's starts as if it
        /// were editing row 0 with no state, and draws that row unticked.
        /// </summary>
        protected static DataGridBoolColumn NotEditing(DataGridBoolColumn column)
        {
            typeof(DataGridBoolColumn).GetField("editing_row", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(column, -1);
            return column;
        }

        /// <summary>
        /// Gets the DataRow with the given ID number.
        /// </summary>
        /// <param name="rowID">ID of the requested row.</param>
        /// <returns>DataRow if found else null.</returns>
        public DataRow GetDataRow(int rowID)
        {
            DataRow dataRow = null;
            try
            {
                // Find needs a primary key; without one it throws, and the exception is swallowed
                // so the method returns null.
                dataRow = this.Rows.Find(rowID);
            }
            catch {}
            return dataRow;
        }
        
        /// <summary>
        /// Removes the DataRow from the DataTable.
        /// </summary>
        /// <param name="dataRow">DataRow to be removed.</param>
        public void RemoveRow(DataRow dataRow)
        {
            try
            {
                if (dataRow != null)
                {
                    // Any exception from Remove is swallowed, and the caller cannot tell whether
                    // the row was removed.
                    this.Rows.Remove(dataRow);
                }
            }
            catch{}
        }
        

        /// <summary>
        /// Removes the DataRow from the DataTable.
        /// </summary>
        /// <param name="ID">ID of the row to be removed.</param>
        public void RemoveRow(int ID)
        {
            try
            {
                // An unknown ID gives null, so nothing is removed and no error is raised.
                DataRow dataRow = this.GetDataRow(ID);
                if (dataRow != null)
                {
                    this.Rows.Remove(dataRow);
                }                
            }
            catch{}
        }
    }
}
