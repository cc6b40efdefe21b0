using System.Resources;

namespace Valmebex.ATSMSServicePlugIn
{
	/// <summary>The plug-in's texts, from Valmebex.ATSMSServicePlugIn.Language.</summary>
	internal class Language
	{
		private static ResourceManager m_ResourceManager = new ResourceManager("Valmebex.ATSMSServicePlugIn.Language", typeof(Language).Assembly);

		internal static string srConnected { get { return m_ResourceManager.GetString("srConnected"); } }
		internal static string srConnecting { get { return m_ResourceManager.GetString("srConnecting"); } }
		internal static string srDisconnected { get { return m_ResourceManager.GetString("srDisconnected"); } }
		internal static string srServiceDisconnected { get { return m_ResourceManager.GetString("srServiceDisconnected"); } }
		internal static string srSettings { get { return m_ResourceManager.GetString("srSettings"); } }
		internal static string srValmebexDataManager { get { return m_ResourceManager.GetString("srValmebexDataManager"); } }
		internal static string srSMSServivePlugin { get { return m_ResourceManager.GetString("srSMSServivePlugin"); } }
		internal static string srOneOrMoreMessagesNotSentCaption { get { return m_ResourceManager.GetString("srOneOrMoreMessagesNotSentCaption"); } }
	}
}
