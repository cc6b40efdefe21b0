using System;
using System.IO;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary.DynamicGroups;

namespace DalleRex.DataBaseLibrary
{
	/// <summary>Called for each node DataBase.RecurseObjects visits (isStart for the first); a non-null result ends the walk.</summary>
	public delegate PWObject RecurseObjectsHandler(PWObject obj, object userData, bool isStart);

	public delegate void AddPWObjectEventHandler(object sender, PWObjectEventArgs e);
	public delegate void RemovePWObjectEventHandler(object sender, PWObjectEventArgs e);
	public delegate void RenamePWObjectEventHandler(object sender, RenamePWObjectEventArgs e);
	public delegate void OnMoveDelegate(object sender, PWObject obj, PWObject newParent);
	public delegate void OnAddLoggingFunctionDelegate(object sender, PWObject obj, LoggingFunction loggingFunction);
	public delegate void OnPreUpdateLoggingFunctionDelegate(object sender, PWObject obj);
	/// <summary>Raised once new event data of a site was kept: the site and the data that came in.</summary>
	public delegate void OnSaveEventDataDelegate(object sender, PWObject site, EventData data);
	public delegate void OnSetConfigEventHandler(object sender, PWObjectEventArgs e);
	public delegate void BuildDatabaseStartEventHandler(object sender, DataBaseBuildEventArgs e);
	public delegate void BuildDatabaseFinishEventHandler(object sender, DataBaseBuildEventArgs e);
	public delegate void ViewAddedHandler(object sender, ViewEventArgs e);
	public delegate void ViewRemovedHandler(object sender, ViewEventArgs e);
	public delegate void ViewNameChangedHandler(object sender, RenamedEventArgs e);
	public delegate void ViewMatchUpdateHandler(object sender, PWObjectEventArgs e);

	/// <summary>The argument of the rename event: the node, already renamed, and its old name.</summary>
	public class RenamePWObjectEventArgs : PWObjectEventArgs
	{
		private string m_OldName;

		public RenamePWObjectEventArgs(PWObject obj, string oldName) : base(obj)
		{
			m_OldName = oldName;
		}

		public string OldName { get { return m_OldName; } }
	}

	/// <summary>The argument of the build start and finish events: the database's location.</summary>
	public class DataBaseBuildEventArgs : EventArgs
	{
		private string m_Location;

		public DataBaseBuildEventArgs(string location)
		{
			m_Location = location;
		}

		public string Location { get { return m_Location; } }
	}

	/// <summary>The argument of the view added and removed events.</summary>
	public class ViewEventArgs : EventArgs
	{
		private DynamicGroup m_View;

		public ViewEventArgs(DynamicGroup view)
		{
			m_View = view;
		}

		public DynamicGroup View { get { return m_View; } }
	}

	/// <summary>The argument of the site ID mask change event.</summary>
	public class SiteIDMaskChangedEventArgs : EventArgs
	{
		private string m_Mask;

		public SiteIDMaskChangedEventArgs(string mask)
		{
			m_Mask = mask;
		}

		public string Mask { get { return m_Mask; } }
	}
}
