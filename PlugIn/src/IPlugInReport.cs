namespace DalleRex.PlugIn
{
	/// <summary>A report plug-in listed by the host's "getreportplugins" command.</summary>
	public interface IPlugInReport
	{
	}
}
