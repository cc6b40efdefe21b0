/*
 * A table of manual readings, each a value at a date and time tagged with a plant ID. It is keyed
 * by an auto-incremented, read-only ReadingID, and it provides editable grid styles for the date
 * and reading columns.
 */
using System;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Resources;
using DalleRex.CommonData;
using DalleRex.CommonLib;



namespace DalleRex.PrimeCalc
{
	public class ManualReadingDataTable : DalleRexDataTable
	{
		static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

		public ManualReadingDataTable()
		{
			// Only the default constructor sets the thread's UI culture to its regional culture,
			// so resource lookups on this thread follow regional settings from then on. That
			// includes the headers below. The named constructor leaves the culture as it is.
			System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;
			InitialiseColumns();
		}
		public ManualReadingDataTable(string tableName)
		{
			this.TableName = tableName;
			InitialiseColumns();
		}
		private void InitialiseColumns()
		{
			// The table fills ReadingID on each new row and the column cannot be edited, which
			// lets it serve as the primary key.
			this.Columns.Add("ReadingID",	typeof(System.Int32));
			this.Columns["ReadingID"].AutoIncrement = true;
			this.Columns["ReadingID"].ReadOnly = true;
			this.Columns.Add("PlantID",	typeof(System.Int32));
			this.Columns.Add("DateTime",	typeof(System.DateTime));
			this.Columns.Add("Reading",		typeof(System.Double));
			SetPrimaryKey("ReadingID");
		}
		/// <summary>
		/// Unlike the other styles, these two are editable. The picker shows day/month/year with
		/// 24-hour time, and the reading below is right-aligned.
		/// </summary>
		public DateTimePickerColumn ColumnStyleDate
		{
			get 
			{
				DateTimePickerColumn nextColumn = new DateTimePickerColumn();
				nextColumn.MappingName = "DateTime";	
				nextColumn.HeaderText = resourceManager.GetString("srDateTime");
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
				nextColumn.Width = 160;
				nextColumn.ReadOnly = false;
				nextColumn.Format = "dd/MM/yyyy HH:mm";
				return nextColumn;
			}
		}
		public System.Windows.Forms.DataGridTextBoxColumn  ColumnStyleReading
		{
			get 
			{
				System.Windows.Forms.DataGridTextBoxColumn nextColumn = new System.Windows.Forms.DataGridTextBoxColumn();
				nextColumn.MappingName = "Reading";	
				nextColumn.HeaderText = resourceManager.GetString("srReading");
				nextColumn.NullText = "";
				nextColumn.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
				nextColumn.Width = 160;
				nextColumn.ReadOnly = false;
				return nextColumn;
			}
		}
	}
}
