namespace DalleRex.PlugIn
{
	/// <summary>An import/export file format plug-in.</summary>
	public interface IPlugInFileFormat
	{
		bool ExportSupport { get; }
	}
}
