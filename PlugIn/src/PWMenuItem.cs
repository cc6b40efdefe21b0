using System;
using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A menu item of a plug-in; Title is the text of the host's top-level menu it is filed under.
	/// Its Name is "" until set (as in .NET; Mono's MenuItem gives null).
	/// </summary>
	public class PWMenuItem : MenuItem
	{
		private string m_Title;
		private IPlugBI m_Source;

		public PWMenuItem(string text, string title, IPlugBI source) : base(text)
		{
			Name = "";
			m_Title = title;
			m_Source = source;
		}

		public PWMenuItem(string text, string title, IPlugBI source, EventHandler click) : base(text, click)
		{
			Name = "";
			m_Title = title;
			m_Source = source;
		}

		public string Title { get { return m_Title; } }
		public IPlugBI SourcePlugIn { get { return m_Source; } }

		/// <summary>A copy of this item and its sub-items (as an MDI child's merged menus are made), keeping its name, title and source.</summary>
		public override MenuItem CloneMenu()
		{
			PWMenuItem clone = new PWMenuItem(Text, m_Title, m_Source);
			clone.CloneMenu(this);
			clone.Name = Name;
			return clone;
		}
	}
}
