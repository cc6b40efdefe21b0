using System;

namespace DalleRex.DataBaseLibrary
{
	/// <summary>What an export plug-in is given and reports back: the database, the span to export and how many exports succeeded.</summary>
	public class ExportInfo
	{
		public DataBase Database { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime FinishTime { get; set; }
		public int SuccessfulExportCount { get; set; }
		/// <summary>The span the logger was on standby; MinValue/MaxValue when unset.</summary>
		public DateTime StandByStart { get; set; } = DateTime.MinValue;
		public DateTime StandByEnd { get; set; } = DateTime.MaxValue;
		/// <summary>Whether times are written as UTC.</summary>
		public bool UTC { get; set; }
	}
}
