using System;
using DalleRex.CommonData;

namespace DalleRex.PlugIn
{
	public delegate void PWContextMenuClickedEventHandler(object sender, PWContextMenuClickedEventArgs e);

	public class PWContextMenuClickedEventArgs : EventArgs
	{
		private PWObject m_Object;

		public PWContextMenuClickedEventArgs(PWObject obj)
		{
			m_Object = obj;
		}

		public PWObject PWObject { get { return m_Object; } }
	}

	/// <summary>
	/// A browse-tree context menu item of a plug-in, offered for the object types in ObjectType.
	/// Click is a plain delegate that the browser calls with the selected object; without one
	/// (OldStyleTrigger) the browser sends "sentpwobject" to the source plug-in.
	/// </summary>
	public class PWContextMenuItem : PWMenuItem
	{
		private ObjectType m_Types;
		public new PWContextMenuClickedEventHandler Click;

		public PWContextMenuItem(string text, ObjectType types, IPlugBI source) : this(text, types, source, null)
		{
		}

		public PWContextMenuItem(string text, ObjectType types, IPlugBI source, PWContextMenuClickedEventHandler click) : base(text, null, source)
		{
			m_Types = types;
			Click = click;
		}

		public ObjectType ObjectType { get { return m_Types; } }
		public bool OldStyleTrigger { get { return Click == null; } }
	}
}
