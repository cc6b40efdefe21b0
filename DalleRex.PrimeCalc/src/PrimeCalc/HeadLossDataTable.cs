using System;
using System.Collections;          // Library found in assembly mscorlib.dll
using System.ComponentModel;       // Library found in assembly System.dll
using System.Data.Common;          // Library found in assembly System.Data.dll
using System.Data.SqlClient;       // Library found in assembly System.Data.dll
using DalleRex.CommonData;

namespace DalleRex.PrimeCalc
{
    /// <summary>
    /// Contains a dimensioned column for entering head loss values.
    /// </summary>
    public class HeadLossDataTable : DalleRexDataTable
    {
        /// <summary>
        /// Constructor with default table name
        /// </summary>
        public HeadLossDataTable() : base()
        {
            // The columns must exist before SetPrimaryKey, which looks up LossID by name.
            InitialiseColumns();
        }

        /// <summary>
        /// Constructor with named table
        /// </summary>
        /// <param name="tableName">Table name</param>
        public HeadLossDataTable(String tableName) : base()
        {
            TableName = tableName;
            InitialiseColumns();
        }

        /// <summary>
        /// Initialises the columns and sets the primary key.
        /// </summary>
        private void InitialiseColumns()
        {

            // Column LossID
            Columns.Add("LossID", typeof(int));
            // AddDataRow assigns keys itself, so the auto-increment seed only matters for rows
            // added through NewRow and Rows.Add.
            Columns["LossID"].AutoIncrement = true;
            // ReadOnly only blocks changes to rows that are already in the table, so AddDataRow
            // can still set the key on its new row before adding it.
            Columns["LossID"].ReadOnly = true;
            // Column SiteID
            Columns.Add("SiteID", typeof(int));
            // Column Data
            Columns.Add("Data", typeof(double));

            // Set primary key from the ID column
            SetPrimaryKey("LossID");
        }
    }
}
