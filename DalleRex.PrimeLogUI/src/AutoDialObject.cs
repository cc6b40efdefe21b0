using System;
using DalleRex.CommonData;

namespace DalleRex.PrimeLogUI
{
	/// <summary>
	/// A site of the auto-dial list: its name and kind, and how its dial went in the current round
	/// (retries, completed). The list sorts by name.
	/// </summary>
	public class AutoDialObject : IComparable
	{
		public ObjectType m_objObjectType;
		public int Retries;
		public bool Completed;
		public bool StartedCommunications;
		private string m_Name;

		public AutoDialObject(string name, ObjectType type)
		{
			m_Name = name;
			m_objObjectType = type;
		}

		public string Name { get { return m_Name; } set { m_Name = value; } }

		public int CompareTo(object other)
		{
			return string.Compare(m_Name, ((AutoDialObject)other).m_Name, StringComparison.OrdinalIgnoreCase);
		}

		public override string ToString()
		{
			return m_Name;
		}
	}
}
