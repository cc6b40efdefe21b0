namespace DalleRex.CommonLib
{
	/// <summary>Which application the shared libraries are running in; set once at start.</summary>
	public class SystemSettings
	{
		public enum AppType { DalleRex, Infield, RemoteServer, Client, CabinetCommunicator, WebApp }

		private static readonly SystemSettings m_Instance = new SystemSettings();
		private AppType m_Application = AppType.DalleRex;

		private SystemSettings()
		{
		}

		public static SystemSettings Instance { get { return m_Instance; } }

		public AppType Application
		{
			get { return m_Application; }
			set { m_Application = value; }
		}
	}
}
