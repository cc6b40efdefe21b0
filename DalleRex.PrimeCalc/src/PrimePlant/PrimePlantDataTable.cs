/*
 * Defines a plant table with ten columns keyed on an auto-increment integer PlantID. It also
 * defines properties that each build a grid column style bound by mapping name to one of those
 * columns, with a header read from the PrimeCalc.Language resources. Both constructors add the
 * columns through InitialiseColumns. Only the constructor without parameters also sets the
 * thread's UI culture.
 */
using System;
using System.ComponentModel;
using System.Data;
using CommonData=DalleRex.CommonData;
using System.Threading;
using System.Globalization;
using PWDataTable = DalleRex.CommonData.DalleRexDataTable;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

namespace DalleRex.PrimePlant
{
	/// <summary>
	/// Summary description for PrimePlantDataTable.
	/// </summary>
	public class PrimePlantDataTable : PWDataTable
	{
		public PrimePlantDataTable()
		{
			// The UI culture is set to the formatting culture, which is the culture
			// ResourceManager.GetString uses when none is passed. The named constructor leaves the
			// culture as it is.
			Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;

			InitialiseColumns();
		}

		public PrimePlantDataTable(string tableName)
		{
			this.TableName = tableName;
			
			InitialiseColumns();
		}

		private void InitialiseColumns()
		{
			// PlantID is filled in by the table on each new row, starting at DataColumn's default
			// seed of 0 with a step of 1.
			this.Columns.Add("PlantID", typeof(System.Int32));
			this.Columns["PlantID"].AutoIncrement = true;
			// The Type column stores PlantType values, not strings.
			this.Columns.Add("Type", typeof(PlantType));
			this.Columns.Add("Site", typeof(System.String));
			this.Columns.Add("LoggedData", typeof(System.String));
			this.Columns.Add("Name", typeof(System.String));
			this.Columns.Add("Description", typeof(System.String));
			this.Columns.Add("Location", typeof(System.String));
			// Easting and Northing hold whole numbers, and OD holds a double.
			this.Columns.Add("Easting", typeof(System.Int32));
			this.Columns.Add("Northing", typeof(System.Int32));
			this.Columns.Add("OD", typeof(System.Double));

			// The key is set only after every column exists, through the base class's helper.
			base.SetPrimaryKey("PlantID");
		}

		private void InitializeComponent()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}


		// column styles
		#region Data Grid Column Styles

		private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());


		/// <summary>
		/// Each getter builds a new style on every access. Changing one returned instance, for
		/// example its width, does not affect later ones, and each instance must be added to a
		/// table style to have any effect.
		/// </summary>
		public DataGridTextBoxColumn ColumnStyleName
		{
			get
			{
				DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName = "Name";
				colStyle.HeaderText = resourceManager.GetString("srName");
				colStyle.Alignment = HorizontalAlignment.Left;
				colStyle.Width = 170;
				colStyle.ReadOnly = false;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		/// <summary>
		/// The Type column uses the ComboBoxColumn type from CommonData, not a plain text box
		/// column.
		/// </summary>
		public CommonData.ComboBoxColumn ColumnStyleType
		{
			get
			{
				CommonData.ComboBoxColumn colStyle = new CommonData.ComboBoxColumn();
				colStyle.MappingName = "Type";
				colStyle.HeaderText = resourceManager.GetString("srType");
				colStyle.Alignment = HorizontalAlignment.Left;
				colStyle.Width = 170;
				colStyle.NullText = "";
				colStyle.ReadOnly = false;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		/// <summary>
		/// Site and LoggedData are the only read-only columns here; all the other column styles
		/// allow editing.
		/// </summary>
		public DataGridTextBoxColumn ColumnStyleSite
		{
			get
			{
				DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName = "Site";
				colStyle.HeaderText = resourceManager.GetString("srSite");
				colStyle.Alignment = HorizontalAlignment.Left;
				colStyle.Width = 170;
				colStyle.ReadOnly = true;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		public DataGridTextBoxColumn ColumnStyleLoggedData
		{
			get
			{
				DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName = "LoggedData";
				colStyle.HeaderText = resourceManager.GetString("srLoggedData");
				colStyle.Alignment = HorizontalAlignment.Left;
				colStyle.Width = 170;
				colStyle.ReadOnly = true;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		public DataGridTextBoxColumn ColumnStyleDescription
		{
			get
			{
				DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName = "Description";
				colStyle.HeaderText = resourceManager.GetString("srDescription");
				colStyle.Alignment = HorizontalAlignment.Left;
				colStyle.Width = 170;
				colStyle.ReadOnly = false;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		public DataGridTextBoxColumn ColumnStyleLocation
		{
			get
			{
				DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName = "Location";
				colStyle.HeaderText = resourceManager.GetString("srLocation");
				colStyle.Alignment = HorizontalAlignment.Left;
				colStyle.Width = 100;
				colStyle.ReadOnly = false;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		/// <summary>
		/// The numeric columns are right-aligned and narrower than the 170-pixel text columns.
		/// </summary>
		public DataGridTextBoxColumn ColumnStyleEasting
		{
			get
			{
				DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName = "Easting";
				colStyle.HeaderText = resourceManager.GetString("srEasting");
				colStyle.Alignment = HorizontalAlignment.Right;
				colStyle.Width = 60;
				colStyle.ReadOnly = false;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		public DataGridTextBoxColumn ColumnStyleNorthing
		{
			get
			{
				DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName = "Northing";
				colStyle.HeaderText = resourceManager.GetString("srNorthing");
				colStyle.Alignment = HorizontalAlignment.Right;
				colStyle.Width = 60;
				colStyle.ReadOnly = false;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		public DataGridTextBoxColumn ColumnStyleOD
		{
			get
			{
				DataGridTextBoxColumn colStyle = new DataGridTextBoxColumn();
				colStyle.MappingName = "OD";
				colStyle.HeaderText = resourceManager.GetString("srOD");
				colStyle.Alignment = HorizontalAlignment.Right;
				colStyle.Width = 50;
				colStyle.ReadOnly = false;
				colStyle.NullText = "";
				return(colStyle);

			}
		}

		#endregion
		
	}
}
