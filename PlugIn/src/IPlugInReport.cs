using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
	/// <summary>A report plug-in listed by the host's "getreportplugins" command.</summary>
	public interface IPlugInReport
	{
		/// <summary>The format named in the "reportdata" request (ReportNativeArg) this plug-in acts on.</summary>
		string FormatID { get; }
		/// <summary>The name shown in the report window's list of formats.</summary>
		string DisplayName { get; }
		/// <summary>The kinds of object the report is made from.</summary>
		ObjectType DefaultTypes { get; }
		/// <summary>True when the object (or one below it) holds data this report can show.</summary>
		bool ContainsData(BasePWObject obj);
	}
}
