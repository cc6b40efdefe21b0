// Stand-in for the remote database server, the program that keeps a shared database for DalleRex
// clients and hands itself to the logger plug-ins with "remotedatabase" (IRemoteDatabaseServer).
// In process: it keeps the sites, logged data and events it is sent and the SMS it is asked to
// send, and asks a registered logger plug-in to program or read back a site's logger.
using System.Collections.Generic;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.PlugIn;

namespace DalleRex.Stubs
{
	public class RemoteDatabaseServer : IRemoteDatabaseServer
	{
		public List<IRemoteDatabaseClient> Clients = new List<IRemoteDatabaseClient>();
		/// <summary>The site configurations by site name.</summary>
		public Dictionary<string, XmlDocument> Sites = new Dictionary<string, XmlDocument>();
		public List<KeyValuePair<string, LoggingFunction>> LogData = new List<KeyValuePair<string, LoggingFunction>>();
		public List<KeyValuePair<string, EventData>> Events = new List<KeyValuePair<string, EventData>>();
		/// <summary>The SMS it was asked to send: phone number and text.</summary>
		public List<KeyValuePair<string, string>> SentSMS = new List<KeyValuePair<string, string>>();

		public void Register(IRemoteDatabaseClient client)
		{
			if (!Clients.Contains(client))
				Clients.Add(client);
		}

		public bool SaveSite(XmlDocument config)
		{
			XmlElement common = config.DocumentElement["Common"];
			if (common == null || common.GetAttribute("SiteName").Length == 0)
				return false;
			Sites[common.GetAttribute("SiteName")] = config;
			return true;
		}

		public bool SiteExists(string siteName)
		{
			return Sites.ContainsKey(siteName);
		}

		public void SaveLogData(string siteName, LoggingFunction function)
		{
			LogData.Add(new KeyValuePair<string, LoggingFunction>(siteName, function));
		}

		public bool SaveEventData(string siteName, EventData data)
		{
			Events.Add(new KeyValuePair<string, EventData>(siteName, data));
			return true;
		}

		public void SendSMS(string message, string phoneNumber)
		{
			SentSMS.Add(new KeyValuePair<string, string>(phoneNumber, message));
		}

		/// <summary>Asks the plug-in of the site's logger family to program (or read back) its logger.</summary>
		public bool Program(string siteName, bool local, bool readback)
		{
			XmlDocument config = Sites[siteName];
			string family = config.DocumentElement["Common"].GetAttribute("LoggerFamily");
			foreach (IRemoteDatabaseClient client in Clients)
			{
				if (client.LoggerFamily == family)
					return readback ? client.Readback(config, local) : client.Program(config, local);
			}
			return false;
		}
	}
}
