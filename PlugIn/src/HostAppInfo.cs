using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>What the host tells a plug-in about the application: its main form and database.</summary>
	public class HostAppInfo
	{
		private Form m_FormTop;
		private IDatabase m_Database;

		public HostAppInfo(Form formTop, IPlugBI database)
		{
			m_FormTop = formTop;
			m_Database = database as IDatabase;
		}

		public Form FormTop { get { return m_FormTop; } }
		public IDatabase Database { get { return m_Database; } }

		/// <summary>The title of the host's menu the logger plug-ins put their device items under.</summary>
		public string DevicesHeader { get { return "Devices"; } }
	}
}
