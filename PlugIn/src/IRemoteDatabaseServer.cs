using System.Xml;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A database held by another program (the remote database server), handed to the logger
	/// plug-ins with "remotedatabase". They save sites, logged data and events there instead of in
	/// the local database, send their SMS through it, and register so that it can ask them to
	/// program or read back a logger.
	/// </summary>
	public interface IRemoteDatabaseServer
	{
		void Register(IRemoteDatabaseClient client);
		/// <summary>Stores a site's configuration (a LoggerConfig document); false if it was not taken.</summary>
		bool SaveSite(XmlDocument config);
		bool SiteExists(string siteName);
		void SaveLogData(string siteName, LoggingFunction function);
		bool SaveEventData(string siteName, EventData data);
		void SendSMS(string message, string phoneNumber);
	}
}
