using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>A property page of a plug-in (or of one of its forms) shown in the PropertiesForm.</summary>
	public class PWTabPage
	{
		private string m_Title;
		private IPlugBI m_Source;
		private IPlugInForm m_Form;
		private Control m_Page;

		public PWTabPage(string title, IPlugBI source, Control page) : this(title, source, null, page)
		{
		}

		public PWTabPage(string title, IPlugBI source, IPlugInForm form, Control page)
		{
			m_Title = title;
			m_Source = source;
			m_Form = form;
			m_Page = page;
		}

		public string Title { get { return m_Title; } }
		public IPlugBI SourcePlugIn { get { return m_Source; } }
		public IPlugInForm SourceForm { get { return m_Form; } }
		public Control PropertyPageControl { get { return m_Page; } }
	}
}
