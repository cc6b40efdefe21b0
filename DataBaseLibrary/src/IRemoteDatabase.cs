using System.Xml;
using DalleRex.CommonData;

namespace DalleRex.DataBaseLibrary
{
	/// <summary>
	/// A remote database server (web application mode), handed to the plug-ins with the
	/// "remotedatabase" command: logger plug-ins register with it and save the data they read to it.
	/// </summary>
	public interface IRemoteDatabaseServer
	{
		void Register(IRemoteDatabaseClient client);
		bool SaveSite(XmlDocument config);
		void SaveLogData(string siteName, LoggingFunction function);
		bool SaveEventData(string siteName, EventData data);
	}

	/// <summary>A logger plug-in the remote database server can ask to program or read back a site.</summary>
	public interface IRemoteDatabaseClient
	{
		string LoggerFamily { get; }
		bool Program(XmlDocument config, bool programLocal);
		bool Readback(XmlDocument config, bool programLocal);
	}
}
