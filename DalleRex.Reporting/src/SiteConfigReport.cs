/*
 * Provides a report plug-in that turns each selected site into its own configuration form. Init
 * reads the database through Host, so Host must be set first. A "reportdata" command walks each
 * selected object tree with AddSite, collecting the configuration of every logger-root node. It
 * then asks the host to create one form per configuration, and CreateForm builds each of those
 * forms. ContainsData walks the tree in the same way with HasData to decide whether a selection
 * has event children.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using Valmebex.Utilities;
using System.Drawing.Design;


using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	/// <summary>
	/// Report format that shows the configuration of each selected site.
	/// </summary>
	public class SiteConfigReport : IPlugBI, IPlugInReport
	{
		private static Valmebex.Utilities.ResourceManagerEx		resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", System.Reflection.Assembly.GetExecutingAssembly());
		private DataBase			m_objDatabase;
		/// <summary>
		/// This is a running form number, increased once per requested form, so each form from this
		/// instance gets its own ID.
		/// </summary>
		private int					m_iReportCount;
		private IHostBI m_objHost = null;

		#region Constructors
		public SiteConfigReport()
		{
		}
		#endregion

		#region IPlugBI Members
		const string SITECONFIGREPORT_ID		= "SiteConfigReport";
		const string SITECONFIGREPORT_NAME		= "Site Configuration Report Format";
		const string SITECONFIGREPORT_VERSION	= "1.0.0.0";

		/// <summary>
		/// The unique identifier for this plug-in.
		/// </summary>
		string IPlugBI.PlugID 
		{ 
			get 
			{
				return SITECONFIGREPORT_ID;
			}
		}
		/// <summary>
		/// The unique identifier for this plug-in.
		/// </summary>
		string IPlugBI.Name 
		{
			get
			{
				return SITECONFIGREPORT_NAME;
			}
		}
		/// <summary>
		/// Plug-In version.
		/// </summary>
		string IPlugBI.Version 
		{
			get
			{
				return SITECONFIGREPORT_VERSION;
			}
		}
		IHostBI IPlugBI.Host 
		{
			get
			{
				return m_objHost;
			}
			set
			{
				m_objHost = value;
			}
		}
		/// <summary>
		/// Only "reportdata" is handled; any other command returns false.
		/// </summary>
		bool IPlugBI.Exec(PlugCmd objPlugCommand)
		{
			bool bStatus = false;
			switch (objPlugCommand.Cmd)
			{
				case "reportdata":
					ReportData(ref objPlugCommand);
					bStatus = true;
					break;
			}
			return bStatus;
		}
		bool IPlugBI.Support(string strAction)
		{
			return false;
		}
		void IPlugBI.Init()
		{
			m_objDatabase = m_objHost.GetAppInfo().Database as DataBase;
		}
		void IPlugBI.Term()
		{
		}
		IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm objForm = null;
			// Any non-negative ID creates a form. objData is cast to LoggerConfig, so any other
			// object type throws InvalidCastException.
			if (iPlugInFormID >= 0)
			{
				objForm = new SiteConfigForm(this, (LoggerConfig)objData);
			}
			return objForm;
		}
		void IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}
		PWStatusBarPanel[] IPlugBI.StatusBarPanels
		{
			get
			{
				return null;
			}
		}
		PWToolBar[] IPlugBI.ToolBars
		{
			get
			{
				return null;
			}
		}
		PWMenuItem[] IPlugBI.MenuItems
		{
			get
			{
				return null;
			}
		}
		PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerName, PWObject objPWObject)
		{
			return null;
		}
		PWTabPage[] IPlugBI.PropertyPages
		{
			get
			{
				return null;
			}
		}
		#endregion IPlugBI Members

		#region IPlugInReport Members
		string IPlugInReport.FormatID
		{
			get
			{
				return "SiteConfig";
			}
		}
		string IPlugInReport.DisplayName
		{
			get
			{
				return resourceManager.GetString("srSiteConfigReport");
			}
		}
		ObjectType IPlugInReport.DefaultTypes
		{
			get
			{
				return ObjectType.LoggerRoot;
			}
		}
		bool IPlugInReport.ContainsData(BasePWObject a_objPWObject)
		{
			if (a_objPWObject is PWObject)
			{
				// The selection counts as having data when the walk's result is non-null. HasData
				// gives non-null only for a logger root that has an event child.
				return (m_objDatabase.RecurseObjects(new RecurseObjectsHandler(HasData), a_objPWObject as PWObject, null) != null);
			}
			else
			{
				// Other objects qualify only when they are remote logger roots that report event
				// data.
				return (
					a_objPWObject is RemotePWObject
					&& a_objPWObject.DataObjectType == ObjectType.LoggerRoot
					&& ((RemotePWObject)a_objPWObject).ContainsData(DataTypes.Events));
			}
		}
		#endregion

		/// <summary>
		/// This callback for the tree walk returns the site if it has a direct Event child, and
		/// null otherwise. For a virtual site, it checks and returns the real site instead.
		/// </summary>
		PWObject HasData(PWObject a_objPWObject, object a_objNotUsed, bool bPWObjectStart)
		{
			if (a_objPWObject.DataObjectType == ObjectType.LoggerRoot)
			{
				// A site flagged as virtual is swapped for the site named by "MainSite" under the
				// same parent. If that lookup fails, the virtual site itself is checked.
				if (a_objPWObject.CustomValues.ContainsKey("VirtualSite") && (bool) a_objPWObject.CustomValues["VirtualSite"])
				{
					// replace virtual site with real site:
					PWObject objSite = m_objDatabase.Manager.FindObject(
						(string)a_objPWObject.CustomValues["MainSite"], ObjectType.LoggerRoot, a_objPWObject.Parent as PWObject, false);
					if (objSite != null)
						a_objPWObject = objSite;
				}
				foreach (PWObject objChild in a_objPWObject.Children)
				{
					if (objChild.DataObjectType == ObjectType.Event)
						return a_objPWObject;
				}
			}
			return null;
		}

		/// <summary>
		/// This callback for the tree walk adds the LoggerConfig of each logger root to the
		/// ReportInfo in Sites. It always returns null, and roots without configuration data are
		/// skipped.
		/// </summary>
		PWObject AddSite(PWObject a_objPWObject, object a_objReportInfo, bool bPWObjectStart)
		{
			if (a_objPWObject.DataObjectType == ObjectType.LoggerRoot)
			{
				ReportInfo objReportInfo = (ReportInfo)a_objReportInfo;
				LoggerConfig objLoggerConfig = m_objDatabase.GetConfigData(a_objPWObject, true);
				if (objLoggerConfig != null)
					objReportInfo.Sites.Add(objLoggerConfig);
			}
			return null;
		}

		#region Data
		/// <summary>
		/// Used as the state object for the walk. Sites holds LoggerConfig entries in the order the
		/// walk adds them.
		/// </summary>
		public class ReportInfo : BaseReportInfo
		{
			public ArrayList Sites = new ArrayList();

			public ReportInfo()
			{
			}
		}

		private enum FormID
		{
			SiteConfigReport,
		}

		#endregion Data

		#region Commands
		private void ReportData(ref PlugCmd objPlugCommand)
		{
			Cursor objOldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			ReportNativeArg objReportNativeArg = objPlugCommand.ArgIn as ReportNativeArg;
			// A command for any other format changes nothing except the cursor, which is switched
			// and then restored.
			if (objReportNativeArg.FileSelectInfoFormat == "SiteConfig")
			{
				if (objReportNativeArg.Ranges.Count > 0)
				{
					ReportInfo objReportInfo = new ReportInfo();
					foreach (BasePWObject objPWObject in objReportNativeArg.Ranges) // iterate over ranges
					{
						// Ranges that are not PWObject are skipped, so remote objects never
						// produce site forms here.
						if (objPWObject is PWObject)
							m_objDatabase.RecurseObjects(new RecurseObjectsHandler(AddSite), (PWObject)objPWObject, objReportInfo);
					}
					if (objReportInfo.Sites.Count > 0) // at least one site
					{
						// create report for each site:
						foreach (LoggerConfig objLoggerConfig in objReportInfo.Sites)
							((IPlugBI)this).Host.CreatePlugInForm(this, m_iReportCount++, objLoggerConfig, PlugInFormFlags.Nothing);
					}
					else
						ModelessMessageBox.Show(resourceManager.GetString("srNoDataFound"), "DalleRex");
				}
			}
			Cursor.Current = objOldCursor;
		}
		#endregion Commands
	}
}
