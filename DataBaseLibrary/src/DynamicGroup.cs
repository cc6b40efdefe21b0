using System.Collections.Generic;
using System.Text.RegularExpressions;
using DalleRex.CommonData;

namespace DalleRex.DataBaseLibrary.DynamicGroups
{
	/// <summary>
	/// A view: a named filter over the database's sites. A site matches when its name fits the
	/// filter, in which '*' stands for any text and '?' for any one character.
	/// </summary>
	public class DynamicGroup
	{
		private string m_Name;
		private string m_Filter;
		private bool m_IsExpanded;
		private List<PWObject> m_MatchingSites = new List<PWObject>();

		public DynamicGroup(string name, string filter)
		{
			m_Name = name ?? "";
			m_Filter = filter ?? "";
		}

		public string Name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public string Filter { get { return m_Filter; } set { m_Filter = value ?? ""; } }
		public bool IsExpanded { get { return m_IsExpanded; } set { m_IsExpanded = value; } }

		/// <summary>The sites that matched when the database last updated the view.</summary>
		public List<PWObject> MatchingSites { get { return m_MatchingSites; } }

		public bool Matches(PWObject site)
		{
			string pattern = "^" + Regex.Escape(m_Filter).Replace("\\*", ".*").Replace("\\?", ".") + "$";
			return Regex.IsMatch(site.Name, pattern, RegexOptions.IgnoreCase);
		}

		/// <summary>A copy with its own list of matching sites (the sites themselves are shared).</summary>
		public DynamicGroup DeepCopy()
		{
			DynamicGroup copy = new DynamicGroup(m_Name, m_Filter);
			copy.m_IsExpanded = m_IsExpanded;
			copy.m_MatchingSites.AddRange(m_MatchingSites);
			return copy;
		}
	}
}
