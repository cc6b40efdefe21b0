using System;                           // Library found in assembly mscorlib.dll
using System.Data;                      // Library found in assembly System.Data.dll
using System.Globalization;             // Library found in assembly mscorlib.dll
using System.Resources;                 // Library found in assembly mscorlib.dll
using System.Reflection;                // Library found in assembly mscorlib.dll
using System.Threading;                 // Library found in assembly mscorlib.dll
using System.Windows.Forms;             // Library found in assembly System.Windows.Forms.dll
using DalleRex.CommonData;

namespace DalleRex.PrimePlant
{
    /// <summary>
    /// Contains a dimensioned column for entering reservoir level values.
    /// </summary>
    public class ReservoirLevelDataTable : DalleRexDataTable
    {
        
        /// <summary>
        /// The resources are looked up in the executing assembly, so the named resource must be
        /// embedded in it.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Constructor with default table name
        /// </summary>
        public ReservoirLevelDataTable() : base()
        {
            // Only the parameterless constructor aligns the UI culture with the current culture,
            // so headers from the named constructor follow whatever UI culture the thread already
            // has.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;

            InitialiseColumns();
        }

        /// <summary>
        /// Constructor with named table
        /// </summary>
        /// <param name="tableName">Table name</param>
        public ReservoirLevelDataTable(String tableName) : base()
        {
            TableName = tableName;
            InitialiseColumns();
        }

        /// <summary>
        /// Initialises the columns and sets the primary key.
        /// </summary>
        private void InitialiseColumns()
        {
            // Column LevelID
            Columns.Add("LevelID", typeof(int));
            // The key is not read-only here, unlike LossID, so the key can be edited.
            Columns["LevelID"].AutoIncrement = true;
            // Column TankID
            Columns.Add("TankID", typeof(int));
            // Column Depth
            Columns.Add("Depth", typeof(double));
            // Column SurfaceArea
            Columns.Add("SurfaceArea", typeof(double));
            // Column SubtractArea
            Columns.Add("SubtractArea", typeof(double));

            // Column Interpolate
            Columns.Add("Interpolate", typeof(bool));
            // Interpolate can never hold null, so bool casts on it are always valid.
            Columns["Interpolate"].AllowDBNull = false;
            Columns["Interpolate"].DefaultValue = false;

            // Column Shape
            Columns.Add("Shape", typeof(string));
            Columns["Shape"].ReadOnly = false;
            // New rows start with the User_Defined shape as text, and ColumnStyleShape edits the
            // same string form.
            Columns["Shape"].DefaultValue = ReservoirSurfaceArea.User_Defined.ToString();

            // Column Dimension1
            Columns.Add("Dimension1", typeof(double));
            // Column Dimension2
            Columns.Add("Dimension2", typeof(double));           

            // Set primary key from the ID column
            SetPrimaryKey("LevelID");
        }

        /// <summary>
        /// Adds a level to the reservoir.
        /// </summary>
        public void AddLevel()
        {
            // The new key comes from AddDataRow, which uses the largest existing LevelID plus one.
            AddDataRow("LevelID");
        }

        /// <summary>
        /// Gets the 'depth' table style column.
        /// </summary>
        public DataGridTextBoxColumn ColumnStyleDepth
        {
            get
            {
                // Each get builds a new style object, so two reads never return the same column.
                DataGridTextBoxColumn columnStyle = new DataGridTextBoxColumn();
                columnStyle.MappingName = "Depth";
                // GetString returns null when the key is missing, which leaves the header empty.
                columnStyle.HeaderText = resourceManager.GetString("srDepth");
                columnStyle.NullText = "";
                columnStyle.Alignment = HorizontalAlignment.Center;
                columnStyle.Width = 85;
                columnStyle.ReadOnly = false;
                // The format shows up to three decimals, so 2.5 displays as "2.5" and 2.12345 as
                // "2.123".
                columnStyle.Format = "0.0##";
                return columnStyle;
            }
        }

        /// <summary>
        /// Gets the 'surface area' table style column.
        /// </summary>
        public DataGridTextBoxColumn ColumnStyleSurfaceArea
        {
            get
            {
                DataGridTextBoxColumn columnStyle = new DataGridTextBoxColumn();
                columnStyle.MappingName = "SurfaceArea";
                columnStyle.HeaderText = resourceManager.GetString("srSurfaceArea");
                columnStyle.NullText = "";
                columnStyle.Alignment = HorizontalAlignment.Center;
                columnStyle.Width = 85;
                columnStyle.ReadOnly = false;
                // Areas show at most two decimals, so 12.345 displays as "12.35".
                columnStyle.Format = "0.0#";
                return columnStyle;
            }
        }

        /// <summary>
        /// Gets the 'subtract' table style column.
        /// </summary>
        public DataGridTextBoxColumn ColumnStyleSubtractArea
        {
            get
            {
                DataGridTextBoxColumn columnStyle = new DataGridTextBoxColumn();
                columnStyle.MappingName = "SubtractArea";
                columnStyle.HeaderText = resourceManager.GetString("srSubtract");
                columnStyle.NullText = "";
                columnStyle.Alignment = HorizontalAlignment.Center;
                columnStyle.Width = 85;
                columnStyle.ReadOnly = false;
                columnStyle.Format = "0.0#";
                return columnStyle;
            }
        }

        /// <summary>
        /// Gets the 'interpolate' table style column.
        /// </summary>
        public DataGridBoolColumn ColumnStyleInterpolate
        {
            get
            {
                DataGridBoolColumn columnStyle = new DataGridBoolColumn();
                columnStyle.MappingName = "Interpolate";
                columnStyle.HeaderText = resourceManager.GetString("srInterpolate");
                // AllowNull is false here to match the non-null Interpolate column, so the check
                // box has no indeterminate state.
                columnStyle.AllowNull = false;
                columnStyle.Alignment = HorizontalAlignment.Center;
                columnStyle.Width = 85;
                columnStyle.ReadOnly = false;
                return columnStyle;
            }
        }

        /// <summary>
        /// Gets the 'pond shape' table style column.
        /// </summary>
        public ComboBoxColumn ColumnStyleShape
        {
            get
            {
                // The combo box starts empty; its items must be added through ComboBox before use.
                ComboBoxColumn columnStyle = new ComboBoxColumn();
                columnStyle.MappingName = "Shape";
                columnStyle.HeaderText = resourceManager.GetString("srShape");
                columnStyle.NullText = "";
                columnStyle.Alignment = HorizontalAlignment.Center;
                columnStyle.Width = 85;
                columnStyle.ReadOnly = false;
                return columnStyle;
            }
        }

        /// <summary>
        /// Gets the 'dimension 1' table style column.
        /// </summary>
        public DataGridTextBoxColumn ColumnStyleDimension1
        {
            get
            {
                DataGridTextBoxColumn columnStyle = new DataGridTextBoxColumn();
                columnStyle.MappingName = "Dimension1";
                // These headers are fixed text in metres and are not localized.
                columnStyle.HeaderText = "a (m)";
                columnStyle.NullText = "";
                columnStyle.Alignment = HorizontalAlignment.Center;
                columnStyle.Width = 85;
                columnStyle.ReadOnly = false;
                columnStyle.Format = "0.0##";
                return columnStyle;
            }
        }

        /// <summary>
        /// Gets the 'dimension 2' table style column.
        /// </summary>
        public DataGridTextBoxColumn ColumnStyleDimension2
        {
            get
            {
                DataGridTextBoxColumn columnStyle = new DataGridTextBoxColumn();
                columnStyle.MappingName = "Dimension2";
                columnStyle.HeaderText = "b (m)";
                columnStyle.NullText = "";
                columnStyle.Alignment = HorizontalAlignment.Center;
                columnStyle.Width = 85;
                columnStyle.ReadOnly = false;
                columnStyle.Format = "0.0##";
                return columnStyle;
            }
        }
    }
}
