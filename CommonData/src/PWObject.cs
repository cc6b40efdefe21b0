using System.Collections.Generic;

namespace DalleRex.CommonData
{
	/// <summary>A node of the database tree.</summary>
	public class PWObject
	{
		private string m_Name;
		private ObjectType m_Type;
		private PWObject m_Parent;
		private List<PWObject> m_Children = new List<PWObject>();

		public PWObject(ObjectType type, string name, PWObject parent)
		{
			m_Type = type;
			m_Name = name;
			m_Parent = parent;
			if (parent != null)
				parent.m_Children.Add(this);
		}

		public string Name { get { return m_Name; } set { m_Name = value; } }
		public PWObject Parent { get { return m_Parent; } }
		public List<PWObject> Children { get { return m_Children; } }
		public ObjectType DataObjectType { get { return m_Type; } }
	}
}
