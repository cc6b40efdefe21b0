using System.Xml;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A logger plug-in that the remote database server hands sites to: it says which logger family
	/// it serves and programs or reads back a site given as its configuration document.
	/// </summary>
	public interface IRemoteDatabaseClient
	{
		string LoggerFamily { get; }

		bool Program(XmlDocument doc, bool programLocal);

		bool Readback(XmlDocument doc, bool programLocal);
	}

	/// <summary>
	/// The remote database server (sent to the plug-ins as "remotedatabase"): the logger plug-ins
	/// register with it and save sites, logged data and events to it, and send SMS through it.
	/// </summary>
	public interface IRemoteDatabaseServer
	{
		void Register(IRemoteDatabaseClient client);

		bool SaveSite(XmlDocument doc);

		bool SiteExists(string siteName);

		bool SaveLogData(string siteName, LoggingFunction function);

		bool SaveEventData(string siteName, EventData data);

		bool SendSMS(string message, string phoneNumber);
	}
}
