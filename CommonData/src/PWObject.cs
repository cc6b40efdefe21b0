using System;
using System.Collections;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
	/// <summary>The argument of the database events about one node.</summary>
	public class PWObjectEventArgs : EventArgs
	{
		private PWObject m_Object;

		public PWObjectEventArgs(PWObject obj)
		{
			m_Object = obj;
		}

		public PWObject PWObject { get { return m_Object; } }
	}

	/// <summary>
	/// A node of the database tree: the database, a group, sub group, site, logging function,
	/// event configuration or view. A site carries its logger's family, phone and serial number.
	/// Only the DataBase links nodes into its tree; Create gives a node outside it.
	/// </summary>
	public class PWObject : BasePWObject
	{
		public delegate PWObject RecurseObjectsHandler(PWObject obj, object userData);

		/// <summary>Raised by CallOnDragStart when a node starts being dragged.</summary>
		public static event EventHandler DragStart;

		private List<PWObject> m_ReferencedChildren = new List<PWObject>();
		private Dictionary<string, object> m_CustomValues = new Dictionary<string, object>();
		private bool m_IsExpanded;
		private string m_LoggerFamily = "";
		private string m_PhoneNumber = "";
		private string m_SerialNumber = "";
		private string m_SiteID = "";

		/// <summary>The derived sites made from this site, and the sites this derived site is made from.</summary>
		public List<PWObject> m_ForwardDerivedSites = new List<PWObject>();
		public List<PWObject> m_BackwardDerivedSites = new List<PWObject>();

		/// <summary>The LoggerFamily of derived sites.</summary>
		public const string DERIVED_SITE_FAMILY = "DerivedSite";

		public PWObject(ObjectType type, string name, PWObject parent) : base(type, name, parent)
		{
		}

		public static PWObject Create(ObjectType type, string name, PWObject parent)
		{
			return new PWObject(type, name, parent);
		}

		public static PWObject Create(ObjectType type, string name, PWObject parent, bool isExpanded)
		{
			PWObject obj = new PWObject(type, name, parent);
			obj.m_IsExpanded = isExpanded;
			return obj;
		}


		/// <summary>Nodes shown under this one without belonging to it (a view's matching sites).</summary>
		public List<PWObject> ReferencedChildren { get { return m_ReferencedChildren; } }
		public Dictionary<string, object> CustomValues { get { return m_CustomValues; } }
		public bool IsExpanded { get { return m_IsExpanded; } set { m_IsExpanded = value; } }
		public string DataObjectTypeDesc { get { return EnumText.Describe(DataObjectType); } }

		public string LoggerFamily { get { return m_LoggerFamily; } set { m_LoggerFamily = value ?? ""; } }
		public string PhoneNumber { get { return m_PhoneNumber; } set { m_PhoneNumber = value ?? ""; } }
		public string SerialNumber { get { return m_SerialNumber; } set { m_SerialNumber = value ?? ""; } }
		public string SiteID { get { return m_SiteID; } set { m_SiteID = value ?? ""; } }

		/// <summary>The full name, and for a site its logger family, phone and serial number where known.</summary>
		public string ToolTipText
		{
			get
			{
				string text = FullName;
				if (IsSite())
				{
					foreach (string detail in new string[] { m_LoggerFamily, m_PhoneNumber, m_SerialNumber })
					{
						if (detail.Length > 0)
							text += Environment.NewLine + detail;
					}
				}
				return text;
			}
		}

		public bool IsSite()
		{
			return DataObjectType == ObjectType.Site;
		}

		public bool IsLoggingFunction()
		{
			return DataObjectType == ObjectType.LoggingFunction;
		}

		public bool IsDerivedSite { get { return IsSite() && m_LoggerFamily == DERIVED_SITE_FAMILY; } }

		/// <summary>Sites can be shown on the map.</summary>
		public bool CanMap()
		{
			return IsSite();
		}

		public new PWObject GetAssociatedSite()
		{
			return (PWObject)base.GetAssociatedSite();
		}

		/// <summary>Gives the children (and theirs) this node's selected span.</summary>
		public void UpdateSelectedChildDates()
		{
			foreach (PWObject child in Children)
			{
				child.SelectedDataStart = SelectedDataStart;
				child.SelectedDataEnd = SelectedDataEnd;
				child.UpdateSelectedChildDates();
			}
		}

		/// <summary>Calls the handler for this node and each below it, depth first; returns the first non-null result.</summary>
		public PWObject RecurseObjects(RecurseObjectsHandler handler, object userData)
		{
			PWObject result = handler(this, userData);
			for (int i = 0; result == null && i < Children.Count; i++)
				result = Children[i].RecurseObjects(handler, userData);
			return result;
		}

		/// <summary>The children (with recursive, every node below) that match.</summary>
		public List<PWObject> Select(Predicate<PWObject> match, bool recursive)
		{
			List<PWObject> found = new List<PWObject>();
			foreach (PWObject child in Children)
			{
				if (match(child))
					found.Add(child);
				if (recursive)
					found.AddRange(child.Select(match, true));
			}
			return found;
		}

		public static void CallOnDragStart(PWObject obj)
		{
			EventHandler handler = DragStart;
			if (handler != null)
				handler(obj, EventArgs.Empty);
		}
	}

	/// <summary>Orders browse tree nodes by the kind of their node, then by text.</summary>
	public class PWObjectNodeSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			System.Windows.Forms.TreeNode a = (System.Windows.Forms.TreeNode)x;
			System.Windows.Forms.TreeNode b = (System.Windows.Forms.TreeNode)y;
			PWObject pa = a.Tag as PWObject;
			PWObject pb = b.Tag as PWObject;
			if (pa != null && pb != null && pa.DataObjectType != pb.DataObjectType)
				return pa.DataObjectType.CompareTo(pb.DataObjectType);
			return string.Compare(a.Text, b.Text, StringComparison.CurrentCultureIgnoreCase);
		}
	}

	/// <summary>A node of a PDA's tree, dragged onto the browse tree to copy it into the database.</summary>
	public class PDAPWObject
	{
		private string m_Name;
		private ObjectType m_Type;
		private List<PDAPWObject> m_Children = new List<PDAPWObject>();

		public PDAPWObject(ObjectType type, string name)
		{
			m_Type = type;
			m_Name = name;
		}

		public string Name { get { return m_Name; } }
		public ObjectType DataObjectType { get { return m_Type; } }
		public List<PDAPWObject> Children { get { return m_Children; } }
	}
}
