namespace DalleRex.PlugIn
{
	/// <summary>The database plug-in, as the host hands it on in HostAppInfo.Database.</summary>
	public interface IDatabase : IPlugBI
	{
	}
}
