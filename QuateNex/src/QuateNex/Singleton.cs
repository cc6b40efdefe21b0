using System.Reflection;
using DalleRex.PlugIn;

namespace QuateNex
{
	/// <summary>
	/// The application's one host, main window and plug-in lists. The main window is made on
	/// first use, after Instance exists, since its constructor asks Instance for the version.
	/// </summary>
	public class Singleton
	{
		private static Singleton m_Instance;
		private frmTop m_FormTop;
		private IHostBI m_Host = new PlugHost();

		public PlugList Plugs = new PlugList();
		public PlugList ReportPlugIns = new PlugList();
		public PlugList ImportExportPlugIns = new PlugList();
		public IPlugBI Database;

		private Singleton()
		{
		}

		public static Singleton Instance
		{
			get
			{
				if (m_Instance == null)
					m_Instance = new Singleton();
				return m_Instance;
			}
		}

		public frmTop FormTop
		{
			get
			{
				if (m_FormTop == null)
					m_FormTop = new frmTop();
				return m_FormTop;
			}
		}

		public IHostBI Host { get { return m_Host; } }

		/// <summary>The given caption followed by the program's version, e.g. "Version 1.0.0.0".</summary>
		public string GetVersion(string caption)
		{
			return caption + " " + Assembly.GetExecutingAssembly().GetName().Version;
		}
	}
}
