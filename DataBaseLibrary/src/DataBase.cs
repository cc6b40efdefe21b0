using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary.DynamicGroups;
using DalleRex.PlugIn;
using Valmebex.Utilities;

namespace DalleRex.DataBaseLibrary
{
	/// <summary>
	/// The site database, and the plug-in ("DataBase", "$Database") that hands it to the others.
	/// It keeps the tree of groups, sub groups and sites with their logging functions and event
	/// data, the logger configuration of each site, and the views, as plain XML files in the
	/// DataBaseLocation folder: DataBase.xml holds the tree and views, and each site has a folder
	/// of its name with LoggedData.xml, EventData.xml and its configuration (name.setup.xml, or
	/// name.virtual.setup.xml for a logger reporting to a second, virtual site too). The tree is
	/// written when it changes; logged and event data when "savedatabase" arrives (on exit) or
	/// the tree next changes.
	/// </summary>
	public class DataBase : IDatabase
	{
		/// <summary>How the browse tree orders its nodes.</summary>
		public enum NodeSortType
		{
			Name,
			Type
		}

		private const string SETTINGS_SECTION = "DataBase";
		private const string TREE_FILE = "DataBase.xml";
		private const string LOGGED_DATA_FILE = "LoggedData.xml";
		private const string EVENT_DATA_FILE = "EventData.xml";
		internal const string SETUP_EXTENSION = ".setup.xml";
		private const string VIRTUAL_SETUP_EXTENSION = ".virtual.setup.xml";

		private static bool m_Initialising;

		private IHostBI m_Host;
		private string m_Location;
		private bool m_Loaded;
		private PWObject m_Root;
		private DataBaseManager m_Manager;
		private Dictionary<PWObject, LoggingFunction> m_LoggedData = new Dictionary<PWObject, LoggingFunction>();
		private Dictionary<PWObject, EventData> m_EventData = new Dictionary<PWObject, EventData>();
		private HashSet<PWObject> m_Unsaved = new HashSet<PWObject>();
		private List<DynamicGroup> m_Views = new List<DynamicGroup>();
		private object m_Lock = new object();

		public event AddPWObjectEventHandler OnAddPWObjectEventHandler;
		public event RemovePWObjectEventHandler OnRemovePWObjectEventHandler;
		public event RenamePWObjectEventHandler OnRenamePWObjectEventHandler;
		public event OnMoveDelegate OnMove;
		public event OnAddLoggingFunctionDelegate OnAddLoggingFunction;
		public event OnPreUpdateLoggingFunctionDelegate OnPreUpdateLoggingFunction;
		/// <summary>Raised once new readings were kept: their logging function node and the function they came in (for automatic export).</summary>
		public event OnAddLoggingFunctionDelegate OnSaveLoggedData;
		public event OnSaveEventDataDelegate OnSaveEventData;
		public event OnSetConfigEventHandler OnSetConfigEventHandler;
		public event BuildDatabaseStartEventHandler OnBuildDatabaseStartEventHandler;
		public event BuildDatabaseFinishEventHandler OnBuildDatabaseFinishEventHandler;
		public event ViewAddedHandler OnViewAdded;
		public event ViewRemovedHandler OnViewRemoved;
		public event ViewNameChangedHandler OnViewNameChanged;
		public event ViewMatchUpdateHandler OnViewUpdateEventHandler;
		public event EventHandler OnSiteIDEnabledChanged;
		public event EventHandler<SiteIDMaskChangedEventArgs> OnSiteIDMaskChanged;

		/// <summary>The database at the location in the settings (the plug-in the host loads).</summary>
		public DataBase() : this("")
		{
		}

		/// <summary>The database in the folder; "" for the location in the settings.</summary>
		public DataBase(string location)
		{
			m_Location = string.IsNullOrEmpty(location) ? SettingsLocation() : location;
			m_Manager = new DataBaseManager(this);
			m_Root = new PWObject(ObjectType.Database, "Database", null);
		}

		/// <summary>The folder in the settings, by default DataBase under the user's application data.</summary>
		private static string SettingsLocation()
		{
			return new ConfigFile().GetString(SETTINGS_SECTION, "Location", Path.Combine(ConfigFile.RoamingUserApplicationData, "DataBase"));
		}

		#region State

		public string DataBaseLocation { get { return m_Location; } }
		public PWObject RootPWObject { get { return m_Root; } }
		public DataBaseManager Manager { get { return m_Manager; } }
		public List<DynamicGroup> Views { get { return m_Views; } }

		/// <summary>True while a browser is (re)building its tree from the database.</summary>
		public static bool Initialising { get { return m_Initialising; } set { m_Initialising = value; } }

		public bool IsSiteIDMaskEnabled
		{
			get { return new ConfigFile().GetBoolean(SETTINGS_SECTION, "SiteIDMaskEnabled", false); }
			set
			{
				new ConfigFile().SetBoolean(SETTINGS_SECTION, "SiteIDMaskEnabled", value);
				if (OnSiteIDEnabledChanged != null)
					OnSiteIDEnabledChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>The mask (as for a MaskedTextProvider) new site IDs must fit while enabled.</summary>
		public string SiteIDMask
		{
			get { return new ConfigFile().GetString(SETTINGS_SECTION, "SiteIDMask", ""); }
			set
			{
				new ConfigFile().SetString(SETTINGS_SECTION, "SiteIDMask", value ?? "");
				if (OnSiteIDMaskChanged != null)
					OnSiteIDMaskChanged(this, new SiteIDMaskChangedEventArgs(value));
			}
		}

		/// <summary>
		/// Reads the database from its location if that has not been done yet, then, when asked,
		/// raises the build start and finish events around it for browsers to rebuild their trees.
		/// </summary>
		public void PopulateData(bool a_blnRaiseEvents)
		{
			if (a_blnRaiseEvents && OnBuildDatabaseStartEventHandler != null)
				OnBuildDatabaseStartEventHandler(this, new DataBaseBuildEventArgs(m_Location));
			lock (m_Lock)
			{
				if (!m_Loaded)
					Load();
			}
			if (a_blnRaiseEvents && OnBuildDatabaseFinishEventHandler != null)
				OnBuildDatabaseFinishEventHandler(this, new DataBaseBuildEventArgs(m_Location));
			m_Initialising = false;
		}

		/// <summary>Saves this database, keeps the new location in the settings and reads the database there.</summary>
		public void ChangeLocation(string location)
		{
			Save();
			new ConfigFile().SetString(SETTINGS_SECTION, "Location", location);
			lock (m_Lock)
			{
				m_Location = location;
				m_Loaded = false;
			}
			PopulateData(true);
		}

		#endregion

		#region IPlugBI

		public string PlugID { get { return "DataBase"; } }
		public string Name { get { return "DataBase"; } }
		public string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }
		public IHostBI Host { get { return m_Host; } set { m_Host = value; } }

		public bool Support(string strAction)
		{
			return string.Equals(strAction, "$Database", StringComparison.OrdinalIgnoreCase);
		}

		public void Init()
		{
			PopulateData(false);
		}

		public void Term()
		{
		}

		public bool Exec(PlugCmd cmd)
		{
			switch (cmd.Cmd)
			{
				case "saveloggeddata":
					AddLoggingFunction((LoggingFunction)cmd.ArgIn);
					return true;
				case "savevirtualloggeddata":
					ArrayList virtualData = (ArrayList)cmd.ArgIn;
					AddLoggingFunction((LoggingFunction)virtualData[0], (string)virtualData[1]);
					return true;
				case "saveeventdata":
					AddEventData((EventData)cmd.ArgIn, false);
					return true;
				case "saveeventparameters":
					AddEventData((EventData)cmd.ArgIn, true);
					return true;
				case "getdatabase":
					cmd.ArgOut = this;
					return true;
				case "savedatabase":
					Save();
					return true;
			}
			return false;
		}

		public IPlugInForm CreateForm(int formID, object data)
		{
			return null;
		}

		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWMenuItem[] MenuItems { get { return null; } }

		/// <summary>The database page of File › Properties, made afresh each time.</summary>
		public PWTabPage[] PropertyPages
		{
			get { return new PWTabPage[] { new PWTabPage("Database", this, new DatabasePropertiesControl(this)) }; }
		}

		public PWContextMenuItem[] ContextMenuItems(string loggerFamily, PWObject obj)
		{
			return null;
		}

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
			DatabasePropertiesControl page = e.PWTabPageControl.PropertyPageControl as DatabasePropertiesControl;
			if (page != null)
				page.Apply();
		}

		#endregion

		#region Tree

		public PWObject FindObject(string name, ObjectType type, PWObject start, bool recurse)
		{
			return m_Manager.FindObject(name, type, start, recurse);
		}

		/// <summary>The node's site: itself or the site above it; null above sites.</summary>
		public static PWObject GetAssociatedSite(PWObject obj)
		{
			return obj == null ? null : obj.GetAssociatedSite();
		}

		/// <summary>The channel part of a logging function's name: its last word.</summary>
		public static string GetChannelNumberFromDescription(string description)
		{
			string text = (description ?? "").Trim();
			return text.Substring(text.LastIndexOf(' ') + 1);
		}

		/// <summary>Trims the name; false when it is empty or holds a character a folder name cannot.</summary>
		public static bool IsLegalPWObjectName(ref string name)
		{
			name = (name ?? "").Trim();
			return name.Length > 0 && name.IndexOfAny("<>:\"/\\|?*".ToCharArray()) < 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
		}

		/// <summary>The folder of a site's files.</summary>
		public string GetSitePath(PWObject site)
		{
			return Path.Combine(m_Location, site.Name);
		}

		public PWObject AddPWObject(string name, ObjectType type, PWObject parent)
		{
			return AddPWObject(name, type, parent, false);
		}

		/// <summary>
		/// Adds a node under the parent (the root without one) and raises the add event. A site's
		/// name is unique in the database: asking for an existing one gives that site. An illegal
		/// name throws.
		/// </summary>
		public PWObject AddPWObject(string name, ObjectType type, PWObject parent, bool a_blnExpanded)
		{
			PWObject obj;
			if (!IsLegalPWObjectName(ref name))
				throw new ArgumentException("Not a legal name: '" + name + "'");
			lock (m_Lock)
			{
				parent = parent ?? m_Root;
				obj = FindObject(name, type, type == ObjectType.Site ? null : parent, false);
				if (obj != null)
					return obj;
				obj = Attach(type, name, parent);
				obj.IsExpanded = a_blnExpanded;
				Save();
			}
			RaiseAdded(obj);
			return obj;
		}

		/// <summary>
		/// The site of the name; a new one is made at the root and listed in added (its nodes are
		/// announced with it). An illegal name throws.
		/// </summary>
		private PWObject FindOrAddSite(string name, List<PWObject> added)
		{
			if (!IsLegalPWObjectName(ref name))
				throw new ArgumentException("Not a legal site name: '" + name + "'");
			PWObject site = FindObject(name, ObjectType.Site, null, false);
			if (site == null)
			{
				site = Attach(ObjectType.Site, name, m_Root);
				added.Add(site);
			}
			return site;
		}

		private PWObject Attach(ObjectType type, string name, PWObject parent)
		{
			PWObject obj = new PWObject(type, name, parent);
			parent.Children.Add(obj);
			return obj;
		}

		private void RaiseAdded(PWObject obj)
		{
			if (OnAddPWObjectEventHandler != null)
				OnAddPWObjectEventHandler(this, new PWObjectEventArgs(obj));
			if (obj.IsSite())
				UpdateViewMatches(obj);
		}

		/// <summary>Renames the node (and a site's folder); false when the name is illegal or taken.</summary>
		public bool RenamePWObject(PWObject obj, string newName)
		{
			string oldName = obj.Name;
			lock (m_Lock)
			{
				if (!IsLegalPWObjectName(ref newName) || obj == m_Root)
					return false;
				PWObject clash = FindObject(newName, obj.DataObjectType, obj.IsSite() ? null : obj.Parent, false);
				if (clash != null && clash != obj)
					return false;
				if (obj.IsSite())
				{
					Save();
					string oldPath = GetSitePath(obj);
					obj.Name = newName;
					if (Directory.Exists(oldPath) && oldPath != GetSitePath(obj))
						Directory.Move(oldPath, GetSitePath(obj));
					RenameSiteFiles(obj, oldName);
				}
				else
				{
					obj.Name = newName;
				}
				Save();
			}
			if (OnRenamePWObjectEventHandler != null)
				OnRenamePWObjectEventHandler(this, new RenamePWObjectEventArgs(obj, oldName));
			if (obj.IsSite())
				UpdateViewMatches(obj);
			return true;
		}

		/// <summary>After a site's rename: its configuration files, logging functions and event data take the new name.</summary>
		private void RenameSiteFiles(PWObject site, string oldName)
		{
			foreach (string extension in new string[] { SETUP_EXTENSION, VIRTUAL_SETUP_EXTENSION })
			{
				string oldFile = Path.Combine(GetSitePath(site), oldName + extension);
				if (File.Exists(oldFile))
					File.Move(oldFile, Path.Combine(GetSitePath(site), site.Name + extension));
			}
			foreach (PWObject child in site.Children)
			{
				if (m_LoggedData.ContainsKey(child))
					m_LoggedData[child].SiteName = site.Name;
			}
			if (m_EventData.ContainsKey(site))
				m_EventData[site].SiteName = site.Name;
			m_Unsaved.Add(site);
		}

		/// <summary>
		/// Removes the node and all below it with their data (a site's folder too), then raises
		/// the remove event.
		/// </summary>
		public void RemovePWObject(PWObject obj)
		{
			lock (m_Lock)
			{
				if (obj == m_Root || obj.Parent == null || !obj.Parent.Children.Remove(obj))
					return;
				PWObject site = obj.GetAssociatedSite();
				if (obj.IsLoggingFunction())
					m_LoggedData.Remove(obj);
				else if (obj.DataObjectType == ObjectType.EventConfiguration && m_EventData.ContainsKey(site))
					m_EventData[site].EventDataBlocks.Remove(m_EventData[site].GetEventDataBlock((EventDataBlockTypes)obj.CustomValues["EventDataType"], (string)obj.CustomValues["Channel"]));
				if (site != null && site != obj)
					m_Unsaved.Add(site);
				foreach (PWObject removedSite in Nodes(obj, ObjectType.Site))
				{
					Forget(removedSite);
					if (Directory.Exists(GetSitePath(removedSite)))
						Directory.Delete(GetSitePath(removedSite), true);
				}
				Save();
			}
			if (OnRemovePWObjectEventHandler != null)
				OnRemovePWObjectEventHandler(this, new PWObjectEventArgs(obj));
			if (obj.IsSite())
				UpdateViewMatches(obj);
		}

		/// <summary>Drops what the database holds of a site that left the tree.</summary>
		private void Forget(PWObject site)
		{
			foreach (PWObject child in site.Children)
				m_LoggedData.Remove(child);
			m_EventData.Remove(site);
			m_Unsaved.Remove(site);
		}

		/// <summary>
		/// Groups go under the database, sub groups under groups, sites under any of those;
		/// nothing goes under itself or below itself, and logging functions and events stay with
		/// their site.
		/// </summary>
		public bool CanMoveObject(PWObject obj, PWObject newParent)
		{
			if (obj == null || newParent == null || obj == m_Root || obj.Parent == newParent)
				return false;
			for (PWObject above = newParent; above != null; above = above.Parent)
			{
				if (above == obj)
					return false;
			}
			switch (obj.DataObjectType)
			{
				case ObjectType.Group:
					return newParent.DataObjectType == ObjectType.Database;
				case ObjectType.SubGroup:
					return newParent.DataObjectType == ObjectType.Group;
				case ObjectType.Site:
					return newParent.DataObjectType == ObjectType.Database || newParent.DataObjectType == ObjectType.Group || newParent.DataObjectType == ObjectType.SubGroup;
			}
			return false;
		}

		/// <summary>Moves the node under the new parent if CanMoveObject allows; raises OnMove unless told not to.</summary>
		public void MovePWObject(PWObject obj, PWObject newParent, bool a_blnNoEvent)
		{
			lock (m_Lock)
			{
				if (!CanMoveObject(obj, newParent))
					return;
				obj.Parent.Children.Remove(obj);
				newParent.Children.Add(obj);
				obj.SetParent(newParent);
				Save();
			}
			if (!a_blnNoEvent && OnMove != null)
				OnMove(this, obj, newParent);
		}

		/// <summary>
		/// Calls the handler for start (the root without one) and every node below it, depth
		/// first; returns the first non-null result.
		/// </summary>
		public PWObject RecurseObjects(RecurseObjectsHandler handler, PWObject start, object userData)
		{
			return Recurse(handler, start ?? m_Root, userData, true);
		}

		public PWObject RecurseObjects(RecurseObjectsHandler handler)
		{
			return RecurseObjects(handler, null, null);
		}

		private static PWObject Recurse(RecurseObjectsHandler handler, PWObject obj, object userData, bool isStart)
		{
			PWObject result = handler(obj, userData, isStart);
			foreach (PWObject child in obj.Children.ToArray())
			{
				if (result != null)
					break;
				result = Recurse(handler, child, userData, false);
			}
			return result;
		}

		#endregion

		#region Logged and event data

		/// <summary>The logged data of a logging function node; null for any other node.</summary>
		public LoggingFunction GetLoggedData(PWObject obj)
		{
			LoggingFunction function;
			lock (m_Lock)
				return obj != null && m_LoggedData.TryGetValue(obj, out function) ? function : null;
		}

		public void AddLoggingFunction(LoggingFunction function)
		{
			AddLoggingFunction(function, null);
		}

		/// <summary>
		/// Keeps the function under the site of its SiteName (a new site goes to the root; with
		/// mainSite it is that site's virtual companion). The site's function of the same full
		/// description takes in the readings (and labels), after OnPreUpdateLoggingFunction; a
		/// function new to the site becomes a node of it, and the add events are raised; then
		/// OnSaveLoggedData.
		/// </summary>
		private void AddLoggingFunction(LoggingFunction function, string mainSite)
		{
			List<PWObject> added = new List<PWObject>();
			PWObject node;
			LoggingFunction stored;
			lock (m_Lock)
			{
				PWObject site = FindOrAddSite(function.SiteName, added);
				if (added.Count > 0 && mainSite != null)
					MakeVirtual(site, mainSite);
				node = FindObject(function.FullDescription, ObjectType.LoggingFunction, site, false);
				if (node == null)
				{
					node = Attach(ObjectType.LoggingFunction, function.FullDescription, site);
					stored = function.Clone();
					m_LoggedData[node] = stored;
					if (added.Count == 0)
						added.Add(node);
				}
				else
				{
					stored = m_LoggedData[node];
					if (OnPreUpdateLoggingFunction != null)
						OnPreUpdateLoggingFunction(this, node);
					if (!ReferenceEquals(stored, function))
					{
						foreach (LoggedDataBlock block in function.GetDataBlocks())
							stored.AddLoggedDataBlock(block.DataStart, block.Values, function.DataUnits);
						if (function.DataLabels.Count > 0)
						{
							stored.DataLabels.Clear();
							stored.DataLabels.AddRange(function.DataLabels);
						}
					}
				}
				m_Unsaved.Add(site);
				if (added.Count > 0 && added[0].IsSite())
					Save();
			}
			added.ForEach(RaiseAdded);
			if (added.Count > 0 && OnAddLoggingFunction != null)
				OnAddLoggingFunction(this, node, stored);
			if (OnSaveLoggedData != null)
				OnSaveLoggedData(this, node, function);
		}

		/// <summary>All the event data of the node's site; null when it has none.</summary>
		public EventData GetEventData(PWObject obj)
		{
			EventData data;
			PWObject site = GetAssociatedSite(obj);
			lock (m_Lock)
				return site != null && m_EventData.TryGetValue(site, out data) ? data : null;
		}

		/// <summary>The event data of the node's site with only the blocks of the kind (the same block objects); null when there are none.</summary>
		public EventData GetEventData(PWObject obj, EventDataBlockTypes type)
		{
			EventData all = GetEventData(obj);
			if (all == null)
				return null;
			EventData some = new EventData();
			some.SiteName = all.SiteName;
			foreach (EventDataBlock block in all.EventDataBlocks)
			{
				if (block.Type == type)
					some.SetEventDataBlock(block);
			}
			return some.EventDataBlocks.Count > 0 ? some : null;
		}

		public void AddEventData(EventData data)
		{
			AddEventData(data, false);
		}

		/// <summary>
		/// Keeps the events under the site of their SiteName (a new site goes to the root): merged
		/// into the site's blocks, or with a_blnReplaceBlocks each block taking the place of the
		/// site's block of its kind and channel (to keep changed parameters). Each block has an
		/// event node under the site. Merged events raise OnSaveEventData.
		/// </summary>
		public void AddEventData(EventData data, bool a_blnReplaceBlocks)
		{
			List<PWObject> added = new List<PWObject>();
			PWObject site;
			lock (m_Lock)
			{
				site = FindOrAddSite(data.SiteName, added);
				bool newSite = added.Count > 0;
				EventData stored;
				if (!m_EventData.TryGetValue(site, out stored))
				{
					stored = new EventData();
					stored.SiteName = site.Name;
					m_EventData[site] = stored;
				}
				if (a_blnReplaceBlocks)
				{
					foreach (EventDataBlock block in data.EventDataBlocks)
						stored.SetEventDataBlock(block);
				}
				else if (stored != data)
				{
					stored.Merge(data);
				}
				List<PWObject> nodes = AddEventNodes(site, stored);
				if (!newSite)
					added = nodes;
				m_Unsaved.Add(site);
				if (newSite)
					Save();
			}
			added.ForEach(RaiseAdded);
			if (!a_blnReplaceBlocks && OnSaveEventData != null)
				OnSaveEventData(this, site, data);
		}

		/// <summary>Makes the event node of each block the site lacks; returns the new nodes.</summary>
		private List<PWObject> AddEventNodes(PWObject site, EventData data)
		{
			List<PWObject> added = new List<PWObject>();
			foreach (EventDataBlock block in data.EventDataBlocks)
			{
				string name = (EnumText.Describe(block.Type) + " " + block.Channel).Trim();
				if (FindObject(name, ObjectType.EventConfiguration, site, false) != null)
					continue;
				PWObject node = Attach(ObjectType.EventConfiguration, name, site);
				node.CustomValues["EventDataType"] = block.Type;
				node.CustomValues["Channel"] = block.Channel;
				added.Add(node);
			}
			return added;
		}

		#endregion

		#region Configuration

		/// <summary>The site's configuration file: its virtual setup where that exists and is allowed, else its setup; a virtual site's are its main site's.</summary>
		private string SetupFile(PWObject site, bool a_blnVirtual)
		{
			string name = site.CustomValues.ContainsKey("MainSite") && site.CustomValues.ContainsKey("VirtualSite") ? (string)site.CustomValues["MainSite"] : site.Name;
			string folder = Path.Combine(m_Location, name);
			string virtualFile = Path.Combine(folder, name + VIRTUAL_SETUP_EXTENSION);
			return a_blnVirtual && File.Exists(virtualFile) ? virtualFile : Path.Combine(folder, name + SETUP_EXTENSION);
		}

		/// <summary>
		/// Loads the configuration from the file into config; null when the file or the
		/// configuration's section is missing. Read under the lock SetConfigData writes it under, as
		/// SMS replies are handled on threads of their own.
		/// </summary>
		private LoggerConfig Load(LoggerConfig config, string file)
		{
			if (config == null || !File.Exists(file))
				return null;
			XmlDocument document = new XmlDocument();
			lock (m_Lock)
				document.Load(file);
			if (!config.LoadXMLData(document))
				return null;
			config.FileName = file;
			return config;
		}

		/// <summary>The configuration of the given type of the node's site; null when it has none.</summary>
		public LoggerConfig GetConfigData(PWObject obj, Type configType)
		{
			PWObject site = GetAssociatedSite(obj);
			return site == null ? null : Load((LoggerConfig)Activator.CreateInstance(configType), SetupFile(site, true));
		}

		/// <summary>The configuration of the site of that name; null when there is none.</summary>
		public LoggerConfig GetConfigData(string siteName, Type configType, PWObject start)
		{
			return GetConfigData(FindObject(siteName, ObjectType.Site, start, true), configType);
		}

		/// <summary>Loads the node's site's configuration into config; null when it has none.</summary>
		public LoggerConfig GetConfigData(PWObject obj, LoggerConfig config)
		{
			PWObject site = GetAssociatedSite(obj);
			return site == null ? null : Load(config, SetupFile(site, true));
		}

		/// <summary>Loads the configuration file, or the configuration of the site of that name, into config.</summary>
		public LoggerConfig GetConfigData(string fileOrSite, LoggerConfig config)
		{
			return File.Exists(fileOrSite) ? Load(config, fileOrSite) : GetConfigData(FindObject(fileOrSite, ObjectType.Site, null, true), config);
		}

		/// <summary>
		/// The configuration of the node's site, of the class its logger family's plug-in gives
		/// for "getloggerconfig"; a_blnVirtual allows a virtual setup. Null without one.
		/// </summary>
		public LoggerConfig GetConfigData(PWObject obj, bool a_blnVirtual)
		{
			PWObject site = GetAssociatedSite(obj);
			if (site == null || m_Host == null)
				return null;
			string file = SetupFile(site, a_blnVirtual);
			string family = site.LoggerFamily;
			if (File.Exists(file))
			{
				XmlDocument document = new XmlDocument();
				document.Load(file);
				XmlElement common = document.DocumentElement["Common"];
				if (common != null && common.GetAttribute("LoggerFamily").Length > 0)
					family = common.GetAttribute("LoggerFamily");
			}
			ArrayList results;
			m_Host.ExecuteReturn(new PlugCmd(this, "", "getloggerconfig", family), out results);
			foreach (PlugCmd result in results)
			{
				if (result.ArgOut is LoggerConfig)
					return Load((LoggerConfig)result.ArgOut, file);
			}
			return null;
		}

		public bool SetConfigData(LoggerConfig config)
		{
			return SetConfigData(config, false);
		}

		/// <summary>
		/// Writes the configuration to its site's setup file (with a_blnVirtual, for a site with a
		/// virtual site, the virtual setup, making the virtual site it names; a configuration of no
		/// family to the file it is read from), keeping the sections other configurations wrote
		/// there. A new site goes to the root; the site takes the family, phone and serial number.
		/// </summary>
		public bool SetConfigData(LoggerConfig config, bool a_blnVirtual)
		{
			PWObject site;
			List<PWObject> added = new List<PWObject>();
			lock (m_Lock)
			{
				site = FindOrAddSite(config.SiteName, added);
				string file = config.LoggerFamily.Length == 0 ? SetupFile(site, true) : Path.Combine(GetSitePath(site), site.Name + (a_blnVirtual && config.HasVirtualSite ? VIRTUAL_SETUP_EXTENSION : SETUP_EXTENSION));
				XmlDocument document = config.CreateXmlDoc();
				if (File.Exists(file))
				{
					XmlDocument old = new XmlDocument();
					old.Load(file);
					foreach (XmlElement section in old.DocumentElement.SelectNodes("*"))
					{
						if (document.DocumentElement[section.Name] == null)
							document.DocumentElement.AppendChild(document.ImportNode(section, true));
					}
				}
				Directory.CreateDirectory(GetSitePath(site));
				document.Save(file);
				config.FileName = file;
				if (config.LoggerFamily.Length > 0)
				{
					site.LoggerFamily = config.LoggerFamily;
					site.PhoneNumber = config.PhoneNumber;
					site.SerialNumber = config.SerialNumber;
					site.SiteID = config.SiteID;
				}
				if (a_blnVirtual && config.HasVirtualSite)
					AddVirtualSite(config.VirtualSiteName, site, added);
				Save();
			}
			added.ForEach(RaiseAdded);
			if (OnSetConfigEventHandler != null)
				OnSetConfigEventHandler(this, new PWObjectEventArgs(site));
			return true;
		}

		/// <summary>Makes the virtual site a configuration at the path names, if it is missing.</summary>
		public void CheckForVirtualConfig(PWObject site, string path)
		{
			List<PWObject> added = new List<PWObject>();
			lock (m_Lock)
			{
				if (!File.Exists(path))
					return;
				XmlDocument document = new XmlDocument();
				document.Load(path);
				XmlElement common = document.DocumentElement["Common"];
				if (common != null && common.GetAttribute("VirtualSiteName").Length > 0)
					AddVirtualSite(common.GetAttribute("VirtualSiteName"), site, added);
				Save();
			}
			added.ForEach(RaiseAdded);
		}

		/// <summary>The virtual site of the name, made at the root if missing (listed in added), marked as the main site's and reached on its phone number.</summary>
		private void AddVirtualSite(string name, PWObject mainSite, List<PWObject> added)
		{
			PWObject site = FindOrAddSite(name, added);
			MakeVirtual(site, mainSite.Name);
			site.LoggerFamily = mainSite.LoggerFamily;
			site.PhoneNumber = mainSite.PhoneNumber;
		}

		private static void MakeVirtual(PWObject site, string mainSite)
		{
			site.CustomValues["VirtualSite"] = true;
			site.CustomValues["MainSite"] = mainSite;
		}

		#endregion

		#region Queries for plug-ins

		private static DataBase Of(IHostBI host)
		{
			return host.GetAppInfo().Database as DataBase;
		}

		/// <summary>The node itself if of the kind, and every node of the kind below it.</summary>
		private static List<PWObject> Nodes(PWObject obj, ObjectType type)
		{
			List<PWObject> nodes = obj.Select(delegate(PWObject o) { return o.DataObjectType == type; }, true);
			if (obj.DataObjectType == type)
				nodes.Insert(0, obj);
			return nodes;
		}

		public static bool ContainsLoggingFunctions(PWObject obj, IHostBI host)
		{
			return Nodes(obj, ObjectType.LoggingFunction).Count > 0;
		}

		public static bool ContainsEvents(PWObject obj, IHostBI host)
		{
			return Nodes(obj, ObjectType.EventConfiguration).Count > 0;
		}

		public static bool ContainsSites(PWObject obj, IHostBI host)
		{
			return Nodes(obj, ObjectType.Site).Count > 0;
		}

		/// <summary>True when a site at or below the node has a configuration file.</summary>
		public static bool ContainsConfig(PWObject obj, IHostBI host)
		{
			DataBase db = Of(host);
			return Nodes(obj, ObjectType.Site).Exists(delegate(PWObject site) { return File.Exists(db.SetupFile(site, true)); });
		}

		/// <summary>
		/// The span of the logged data (type LoggingFunction or DataSeries) or of the events (type
		/// EventConfiguration) at or below the node; false when there is none.
		/// </summary>
		public static bool GetDateRange(PWObject obj, ObjectType type, ref DateTime start, ref DateTime end, IHostBI host)
		{
			DataBase db = Of(host);
			if (type == ObjectType.DataSeries)
				type = ObjectType.LoggingFunction;
			bool found = false;
			foreach (PWObject node in Nodes(obj, type))
			{
				DateTime first = DateTime.MinValue;
				DateTime last = DateTime.MinValue;
				LoggingFunction function = db.GetLoggedData(node);
				if (type == ObjectType.LoggingFunction && function != null && function.NumPoints > 0)
				{
					first = function.DataStart;
					last = function.DataFinish;
				}
				else if (type == ObjectType.EventConfiguration)
				{
					EventData data = db.GetEventData(node, (EventDataBlockTypes)node.CustomValues["EventDataType"]);
					if (data == null || data.IsEmpty)
						continue;
					first = data.StartDate;
					last = data.EndDate;
				}
				else
				{
					continue;
				}
				start = found && start < first ? start : first;
				end = found && end > last ? end : last;
				found = true;
			}
			return found;
		}

		/// <summary>
		/// Sends "sentloggeddata" [function, node] to the target plug-in for each logging function
		/// at or below the node, and, for an event type, a function derived hourly from each
		/// event node of that type.
		/// </summary>
		public static void RecurseLoggedData(IHostBI host, PWObject obj, string target, string eventType)
		{
			DataBase db = Of(host);
			foreach (PWObject node in Nodes(obj, ObjectType.LoggingFunction))
				host.Execute(new PlugCmd(db, target, "sentloggeddata", new ArrayList(new object[] { db.GetLoggedData(node), node })));
			if (string.IsNullOrEmpty(eventType))
				return;
			EventDataBlockTypes type = EventDataBlock.Parse(eventType);
			foreach (PWObject node in Nodes(obj, ObjectType.EventConfiguration))
			{
				EventData data = db.GetEventData(node);
				if (data != null && (EventDataBlockTypes)node.CustomValues["EventDataType"] == type)
				{
					LoggingFunction derived = data.CreateDerivedLoggingFunction(TimeSpan.FromHours(1), type, (string)node.CustomValues["Channel"]);
					host.Execute(new PlugCmd(db, target, "sentloggeddata", new ArrayList(new object[] { derived, node })));
				}
			}
		}

		#endregion

		#region Views and the PDA

		/// <summary>
		/// Takes the views the user edited and fills each with its sites. A view whose name is
		/// gone raises the removed event; a new name in the place of a gone one the name changed
		/// event; any other new name the added event.
		/// </summary>
		public void UpdateViews(List<DynamicGroup> views)
		{
			List<DynamicGroup> old = m_Views;
			m_Views = views;
			Predicate<DynamicGroup> kept = delegate(DynamicGroup view) { return views.Exists(delegate(DynamicGroup v) { return v.Name == view.Name; }); };
			foreach (DynamicGroup view in old.FindAll(delegate(DynamicGroup v) { return !kept(v); }))
			{
				if (OnViewRemoved != null)
					OnViewRemoved(this, new ViewEventArgs(view));
			}
			for (int i = 0; i < views.Count; i++)
			{
				MatchSites(views[i]);
				if (old.Exists(delegate(DynamicGroup v) { return v.Name == views[i].Name; }))
					continue;
				if (i < old.Count && !kept(old[i]))
				{
					if (OnViewNameChanged != null)
						OnViewNameChanged(this, new RenamedEventArgs(WatcherChangeTypes.Renamed, m_Location, views[i].Name, old[i].Name));
				}
				else if (OnViewAdded != null)
				{
					OnViewAdded(this, new ViewEventArgs(views[i]));
				}
			}
			Save();
		}

		private void MatchSites(DynamicGroup view)
		{
			view.MatchingSites.Clear();
			view.MatchingSites.AddRange(m_Manager.Sites.FindAll(view.Matches));
		}

		/// <summary>Refills the views after a site was added, renamed or removed, and raises the view update event for it.</summary>
		private void UpdateViewMatches(PWObject site)
		{
			if (m_Views.Count == 0)
				return;
			m_Views.ForEach(MatchSites);
			if (OnViewUpdateEventHandler != null)
				OnViewUpdateEventHandler(this, new PWObjectEventArgs(site));
		}

		/// <summary>
		/// A PDA node dragged onto the tree brings no readings with it, so nothing is copied
		/// (a_blnCopied false) and the caller adds its structure; true.
		/// </summary>
		public bool CopyCEData(PDAPWObject pdaObject, ref bool a_blnCopied)
		{
			a_blnCopied = false;
			return pdaObject != null;
		}

		/// <summary>Writes the tree (the PDA reads the structure from the database's files).</summary>
		public void SaveCEFileStructure()
		{
			Save();
		}

		#endregion

		#region Files

		/// <summary>Reads the tree, views and each site's data from the location; a new location gives an empty database.</summary>
		private void Load()
		{
			m_Root = new PWObject(ObjectType.Database, "Database", null);
			m_LoggedData.Clear();
			m_EventData.Clear();
			m_Unsaved.Clear();
			m_Views = new List<DynamicGroup>();
			m_Loaded = true;
			string treeFile = Path.Combine(m_Location, TREE_FILE);
			if (!File.Exists(treeFile))
				return;
			XmlDocument document = new XmlDocument();
			document.Load(treeFile);
			LoadNodes(document.DocumentElement, m_Root);
			foreach (XmlElement element in document.DocumentElement.SelectNodes("Views/View"))
			{
				DynamicGroup view = new DynamicGroup(element.GetAttribute("Name"), element.GetAttribute("Filter"));
				view.IsExpanded = element.GetAttribute("Expanded") == bool.TrueString;
				MatchSites(view);
				m_Views.Add(view);
			}
		}

		private void LoadNodes(XmlElement parentElement, PWObject parent)
		{
			foreach (XmlElement element in parentElement.SelectNodes("Group|SubGroup|Site"))
			{
				PWObject obj = Attach((ObjectType)Enum.Parse(typeof(ObjectType), element.Name), element.GetAttribute("Name"), parent);
				obj.IsExpanded = element.GetAttribute("Expanded") == bool.TrueString;
				if (!obj.IsSite())
				{
					LoadNodes(element, obj);
					continue;
				}
				obj.LoggerFamily = element.GetAttribute("LoggerFamily");
				obj.PhoneNumber = element.GetAttribute("PhoneNumber");
				obj.SerialNumber = element.GetAttribute("SerialNumber");
				obj.SiteID = element.GetAttribute("SiteID");
				if (element.HasAttribute("MainSite"))
					MakeVirtual(obj, element.GetAttribute("MainSite"));
				string loggedFile = Path.Combine(GetSitePath(obj), LOGGED_DATA_FILE);
				if (File.Exists(loggedFile))
				{
					XmlDocument logged = new XmlDocument();
					logged.Load(loggedFile);
					foreach (XmlElement functionElement in logged.DocumentElement.SelectNodes("LoggingFunction"))
					{
						LoggingFunction function = LoggingFunction.ReadXml(functionElement);
						m_LoggedData[Attach(ObjectType.LoggingFunction, function.FullDescription, obj)] = function;
					}
				}
				string eventFile = Path.Combine(GetSitePath(obj), EVENT_DATA_FILE);
				if (File.Exists(eventFile))
				{
					XmlDocument events = new XmlDocument();
					events.Load(eventFile);
					m_EventData[obj] = EventData.ReadXml(events.DocumentElement);
					AddEventNodes(obj, m_EventData[obj]);
				}
			}
		}

		/// <summary>Writes the tree and views, and the logged and event data of each site changed since the last save.</summary>
		public void Save()
		{
			lock (m_Lock)
			{
				if (!m_Loaded)
					return;
				Directory.CreateDirectory(m_Location);
				XmlDocument document = new XmlDocument();
				XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("DataBase"));
				SaveNodes(root, m_Root);
				XmlElement views = (XmlElement)root.AppendChild(document.CreateElement("Views"));
				foreach (DynamicGroup view in m_Views)
				{
					XmlElement element = (XmlElement)views.AppendChild(document.CreateElement("View"));
					element.SetAttribute("Name", view.Name);
					element.SetAttribute("Filter", view.Filter);
					element.SetAttribute("Expanded", view.IsExpanded.ToString());
				}
				document.Save(Path.Combine(m_Location, TREE_FILE));
				foreach (PWObject site in m_Unsaved)
					SaveSiteData(site);
				m_Unsaved.Clear();
			}
		}

		private void SaveNodes(XmlElement parentElement, PWObject parent)
		{
			foreach (PWObject obj in parent.Children)
			{
				if (obj.DataObjectType != ObjectType.Group && obj.DataObjectType != ObjectType.SubGroup && !obj.IsSite())
					continue;
				XmlElement element = (XmlElement)parentElement.AppendChild(parentElement.OwnerDocument.CreateElement(EnumText.Name(obj.DataObjectType)));
				element.SetAttribute("Name", obj.Name);
				element.SetAttribute("Expanded", obj.IsExpanded.ToString());
				if (!obj.IsSite())
				{
					SaveNodes(element, obj);
					continue;
				}
				element.SetAttribute("LoggerFamily", obj.LoggerFamily);
				element.SetAttribute("PhoneNumber", obj.PhoneNumber);
				element.SetAttribute("SerialNumber", obj.SerialNumber);
				element.SetAttribute("SiteID", obj.SiteID);
				if (obj.CustomValues.ContainsKey("VirtualSite") && obj.CustomValues.ContainsKey("MainSite"))
					element.SetAttribute("MainSite", (string)obj.CustomValues["MainSite"]);
			}
		}

		private void SaveSiteData(PWObject site)
		{
			Directory.CreateDirectory(GetSitePath(site));
			XmlDocument logged = new XmlDocument();
			XmlElement root = (XmlElement)logged.AppendChild(logged.CreateElement("LoggedData"));
			foreach (PWObject node in site.Children)
			{
				if (m_LoggedData.ContainsKey(node))
					m_LoggedData[node].WriteXml((XmlElement)root.AppendChild(logged.CreateElement("LoggingFunction")));
			}
			logged.Save(Path.Combine(GetSitePath(site), LOGGED_DATA_FILE));
			EventData data;
			if (m_EventData.TryGetValue(site, out data))
			{
				XmlDocument events = new XmlDocument();
				data.WriteXml((XmlElement)events.AppendChild(events.CreateElement("EventData")));
				events.Save(Path.Combine(GetSitePath(site), EVENT_DATA_FILE));
			}
		}

		#endregion
	}
}
