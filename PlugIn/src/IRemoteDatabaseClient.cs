using System.Xml;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A logger family's plug-in as the remote database server sees it: it programs or reads back
	/// the logger of a site configuration the server sends, locally (cable) or remotely (SMS).
	/// </summary>
	public interface IRemoteDatabaseClient
	{
		string LoggerFamily { get; }
		bool Program(XmlDocument config, bool programLocal);
		bool Readback(XmlDocument config, bool programLocal);
	}
}
