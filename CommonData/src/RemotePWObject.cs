using System.Collections;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
	/// <summary>The kinds of data a remote node can carry.</summary>
	public enum DataTypes
	{
		LoggingFunction,
		PWObject,
		Events,
		DataEvent,
		History,
		Statistics
	}

	/// <summary>
	/// A node of a remote database's tree: it carries its data with it (logging functions,
	/// event data, statistics...) instead of a local database holding them.
	/// </summary>
	public class RemotePWObject : BasePWObject
	{
		private List<RemotePWObject> m_Children = new List<RemotePWObject>();
		private Dictionary<DataTypes, ArrayList> m_Data = new Dictionary<DataTypes, ArrayList>();
		private EventDataBlockTypes m_EventDataBlockType;

		public RemotePWObject(ObjectType type, string name, RemotePWObject parent) : base(type, name, parent)
		{
			if (parent != null)
				parent.m_Children.Add(this);
		}

		public new RemotePWObject Parent { get { return (RemotePWObject)ParentObject; } }
		public new List<RemotePWObject> Children { get { return m_Children; } }
		public EventDataBlockTypes EventDataBlockType { get { return m_EventDataBlockType; } set { m_EventDataBlockType = value; } }

		/// <summary>The data of the kind (add to it to give the node data).</summary>
		public ArrayList DataCollection(DataTypes type)
		{
			ArrayList data;
			if (!m_Data.TryGetValue(type, out data))
			{
				data = new ArrayList();
				m_Data.Add(type, data);
			}
			return data;
		}

		/// <summary>The first item of the kind, or null.</summary>
		public object Data(DataTypes type)
		{
			ArrayList data = DataCollection(type);
			return data.Count > 0 ? data[0] : null;
		}

		public bool ContainsData(DataTypes type)
		{
			return DataCollection(type).Count > 0;
		}
	}
}
