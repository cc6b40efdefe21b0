using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DataBaseLibrary")]

namespace DalleRex.CommonData
{
	/// <summary>
	/// What local (PWObject) and remote (RemotePWObject) tree nodes share: name, kind, place in
	/// their tree, the span of their data and the span selected for a report or export.
	/// </summary>
	public abstract class BasePWObject
	{
		private string m_Name;
		private ObjectType m_Type;
		private BasePWObject m_Parent;
		private List<PWObject> m_Children = new List<PWObject>();
		private DateTime m_DataStart = DateTime.MinValue;
		private DateTime m_DataEnd = DateTime.MinValue;
		private DateTime m_SelectedDataStart = DateTime.MinValue;
		private DateTime m_SelectedDataEnd = DateTime.MinValue;

		protected BasePWObject(ObjectType type, string name, BasePWObject parent)
		{
			m_Type = type;
			m_Name = name ?? "";
			m_Parent = parent;
		}

		public string Name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public ObjectType DataObjectType { get { return m_Type; } }
		/// <summary>The local parent node; null for a remote node (see RemotePWObject.Parent).</summary>
		public PWObject Parent { get { return m_Parent as PWObject; } }
		/// <summary>The local child nodes; empty for a remote node (see RemotePWObject.Children).</summary>
		public List<PWObject> Children { get { return m_Children; } }

		public DateTime DataStart { get { return m_DataStart; } set { m_DataStart = value; } }
		public DateTime DataEnd { get { return m_DataEnd; } set { m_DataEnd = value; } }
		public DateTime SelectedDataStart { get { return m_SelectedDataStart; } set { m_SelectedDataStart = value; } }
		public DateTime SelectedDataEnd { get { return m_SelectedDataEnd; } set { m_SelectedDataEnd = value; } }

		/// <summary>The names from the top of the tree down to this node, joined by '\'.</summary>
		public string FullName
		{
			get { return m_Parent == null || m_Parent.m_Parent == null ? m_Name : m_Parent.FullName + "\\" + m_Name; }
		}

		/// <summary>The full name, for messages and lists.</summary>
		public string LongName { get { return FullName; } }

		internal BasePWObject ParentObject { get { return m_Parent; } }

		/// <summary>The site this node is or belongs to; null above sites.</summary>
		public BasePWObject GetAssociatedSite()
		{
			BasePWObject node = this;
			while (node != null && node.m_Type != ObjectType.Site)
				node = node.m_Parent;
			return node;
		}

		internal void SetParent(BasePWObject parent)
		{
			m_Parent = parent;
		}

		public override string ToString()
		{
			return m_Name;
		}
	}
}
