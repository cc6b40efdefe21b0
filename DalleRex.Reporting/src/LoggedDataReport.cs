/*
 * Builds a logged-data report as a host plug-in. The host assigns Host and calls Init, which takes
 * the database that later calls use. Exec with the "reportdata" command hands the selected ranges
 * to ReportData. ReportData walks each local object tree or reads each remote object, and loads
 * every logging function it finds into one shared ReportInfo through LoadLogData. That ReportInfo
 * collects the functions, the widest date span and a reading interval, and is passed to the host
 * to create the report form, which CreateForm builds from a ReportInfo. ContainsData lets the host
 * ask whether a selection holds any logging function at all.
 */
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

using Valmebex.Utilities;

using DalleRex.CommonLib;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	public class LoggedDataReport : IPlugBI, IPlugInReport
	{
		#region IPlugBI

		#region members

        string IPlugBI.PlugID   
		{
			get { return "LoggedDataReport"; }
		}

        string IPlugBI.Name 
		{
			get { return "Logged Data Report Format"; }
		}

        string IPlugBI.Version        
		{
			get { return "1.0.0.0"; }
		}

		/// <summary>
		/// Set by the host. Init reads the database from it, so it must be assigned before Init
		/// runs.
		/// </summary>
		private IHostBI m_objHost;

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
        /// Only the "reportdata" command is handled. Any other command returns false, so the host
        /// can tell it was not executed.
        /// </summary>
        bool IPlugBI.Exec(PlugCmd objPlugCommand)
		{
			bool bExecuted = false;

			switch(objPlugCommand.Cmd)
			{
				case "reportdata":
                    ReportData(ref objPlugCommand);
					bExecuted = true;		
					break;

				default:
					bExecuted = false;
					break;
			}

			return bExecuted;
		}
        
		/// <summary>
		/// Always answers false, whatever the action string.
		/// </summary>
		bool IPlugBI.Support(string strAction)
		{
			return false;
		}

        void IPlugBI.Init()
		{
			// The as cast leaves m_objDatabase null when the host's database is not a DataBase.
			// ContainsData and ReportData both use it, so Init must run before either of them.
			m_objDatabase = m_objHost.GetAppInfo().Database as DataBase;
		}

        void IPlugBI.Term()
		{
		}

        /// <summary>
        /// Builds the form only for a non-negative form ID whose data is a ReportInfo; any other
        /// input returns null. ReportData passes IDs counting up from zero, so its requests pass
        /// the check.
        /// </summary>
        IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
        {
            IPlugInForm form = null;

            if (iPlugInFormID >= 0)
            {
                ReportInfo info = objData as ReportInfo;
                if (info != null)
                {
                    form = new LoggedDataReportForm(info.SiteName, this, info);
                }
            }
            return form;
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
        
        #endregion

		#region methods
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

		#endregion
        #endregion

        #region IPlugInReport

        #region members
        string IPlugInReport.FormatID
         {
             get { return "LoggedData"; }
         }

         string IPlugInReport.DisplayName
         {
             get { return resourceManager.GetString("srLoggedDataReport"); }
         }

        ObjectType IPlugInReport.DefaultTypes
        {
            get { return ObjectType.LoggingFunction;  }
        }
        #endregion

        #region methods
        /// <summary>
        /// Local objects are walked with HasData as the handler, and a non-null result counts as
        /// data present. Remote objects are asked directly, but only when they are a single logging
        /// function or a collection of them; every other case returns false.
        /// </summary>
        bool IPlugInReport.ContainsData(BasePWObject a_objPWObject)
        {
            if (a_objPWObject is PWObject)
            {
                PWObject objHasData = m_objDatabase.RecurseObjects(new RecurseObjectsHandler(this.HasData), (PWObject)a_objPWObject, null) as PWObject;

                return (objHasData != null);

            }
            else if (a_objPWObject is RemotePWObject)
            {
                if (((RemotePWObject)a_objPWObject).DataObjectType == ObjectType.LoggingFunction
                    || ((RemotePWObject)a_objPWObject).DataObjectType == ObjectType.LoggingFunctions)
                    return ((RemotePWObject)a_objPWObject).ContainsData(DataTypes.LoggingFunction);
            }
            return false;
        }
        #endregion
        #endregion

        #region private member functions
        /// <summary>
        /// Walk handler for ContainsData. It returns the node itself when the node is a logging
        /// function and null otherwise, and ignores its other two arguments.
        /// </summary>
        private PWObject HasData(PWObject a_objPWObject, object a_objNotUsed, bool bPWObjectStart)
        {
            if (a_objPWObject.DataObjectType != ObjectType.LoggingFunction) return null;

            return a_objPWObject;
        }

		/// <summary>
		/// Walk handler for ReportData. On each logging-function node it fetches that function's
		/// logged data and merges it into the ReportInfo, using the node's selected span. It
		/// returns null in every case and does nothing when the passed state is not a ReportInfo.
		/// </summary>
		private PWObject InitLoggingFunction(PWObject pw, object objReportInfo, bool bPWObjectStart)
		{
            ReportInfo repInfo = objReportInfo as ReportInfo;
            if (repInfo == null) return null;
            if (pw.DataObjectType == ObjectType.LoggingFunction)
            {                
                LoggingFunction lf = null;
                lf = m_objDatabase.GetLoggedData(pw);
                LoadLogData(lf, repInfo, pw.SelectedDataStart, pw.SelectedDataEnd);
             }
			return null;
		}

        /// <summary>
        /// Merges one logging function into the shared ReportInfo; a null function is ignored. Here
        /// the reading interval only grows, and MinDate and MaxDate only widen outward.
        /// </summary>
        private void LoadLogData(LoggingFunction lf, ReportInfo repInfo, DateTime start, DateTime end)
        {
            if (lf != null)
            {
                repInfo.LoggingFunctions.Add(lf);
                TimeSpan logFunInterval = lf.DataInterval;
                // Example: a function that logs every 900 seconds, measured against a smaller
                // current interval, makes the interval the enum value 900, which is its interval
                // in whole seconds.
                if (logFunInterval.TotalMilliseconds > repInfo.ReadingInterval.GetTimeSpan().TotalMilliseconds)
                {
                    // Reset reporting interval to largest interval in logging function.
                    repInfo.ReadingInterval = (ReadingInterval)(ReadingIntervalEnum)(int)lf.DataInterval.TotalSeconds;
                }

                // The report covers the earliest start and latest end of the series loaded, from
                // their first reading (a site's selected span also holds its events).
                if (lf.DataStart > start)
                    start = lf.DataStart;
                // MinDate starts at DateTime.MaxValue and MaxDate at DateTime.MinValue, so the
                // first function loaded always sets both.
                if (start < repInfo.MinDate)
                    repInfo.MinDate = start;
                if (end > repInfo.MaxDate)
                    repInfo.MaxDate = end;
            }
        }


        /// <summary>
        /// Returns the first loaded function whose site name matches the object's parent name, with
        /// both upper-cased before comparing, or null when none matches.
        /// </summary>
        private LoggingFunction FindLoggingFunction(BasePWObject a_objLoggingFunctionPWObject, ReportInfo objReportInfo)
        {
            LoggingFunction objLoggingFunction = null;
            foreach (LoggingFunction lf in objReportInfo.LoggingFunctions)
            {
                if (lf.SiteName.ToUpper() == a_objLoggingFunctionPWObject.Parent.Name.ToUpper())
                {
                    objLoggingFunction = lf;
                    break;
                }
            }			
            return objLoggingFunction;
        }

		/// <summary>
		/// The wait cursor is restored in the finally block even when loading throws. Nothing
		/// happens unless the argument's format is "LoggedData" and at least one range is selected.
		/// </summary>
		private void ReportData(ref PlugCmd objPlugCommand)
		{
            Cursor csrsOld = Cursor.Current;

            Cursor.Current = Cursors.WaitCursor;
			
			try
			{								
				// Get the list of logging functions that are specified in the file select dialog
				ReportNativeArg objReportArg = (ReportNativeArg)objPlugCommand.ArgIn;

                if (objReportArg.FileSelectInfoFormat == "LoggedData")
                {
                    if (objReportArg.Ranges.Count > 0)
                    {
                        ReportInfo repInfo = new ReportInfo();
                        repInfo.Ranges = objReportArg.Ranges;
                        // The first available interval becomes the starting reading interval,
                        // which LoadLogData then raises to the largest interval among the loaded
                        // functions.
                        Array aReadingIntervals = ReadingInterval.GetAvailableReadingIntervals((ReadingIntervalEnum)604800);
                        repInfo.ReadingInterval = new ReadingInterval((ReadingIntervalEnum)aReadingIntervals.GetValue(0));

                        foreach (BasePWObject objItem in objReportArg.Ranges)
                        {
                            if (objItem is PWObject)
                            {
                                // For a local object the site name is taken first. Then every node
                                // beneath it is visited by InitLoggingFunction, with repInfo as
                                // the state.
                                repInfo.SetSiteName((PWObject)objItem, m_objDatabase);
                                m_objDatabase.RecurseObjects(new RecurseObjectsHandler(this.InitLoggingFunction), (PWObject)objItem, repInfo);
                            }
                            else if (objItem is RemotePWObject)
                            {
                                RemotePWObject objRemote = (RemotePWObject)objItem;
                                ArrayList arObjs = null;
                                // A single remote function is wrapped in a one-item list so both
                                // remote cases share the loading loop below. A remote collection
                                // is used as returned, and any other remote type loads nothing.
                                if (objRemote.DataObjectType == ObjectType.LoggingFunction)
                                {
                                    if (objRemote.Parent != null)
                                    {
                                        repInfo.SiteName = objRemote.Parent.Name;
                                    }
                                    LoggingFunction lf = objRemote.Data(DataTypes.LoggingFunction) as LoggingFunction;
                                    if (lf != null)
                                    {
                                        arObjs = new ArrayList();
                                        arObjs.Add(lf);
                                    }
                                }
                                else if (objRemote.DataObjectType == ObjectType.LoggingFunctions)
                                {
                                    arObjs = objRemote.DataCollection(DataTypes.LoggingFunction);
                                }

                                if (arObjs != null)
                                {
                                    foreach (LoggingFunction lf in arObjs)
                                    {
                                        // Each remote function is loaded with the remote object's
                                        // selected span.
                                        LoadLogData(lf, repInfo, objRemote.SelectedDataStart, objRemote.SelectedDataEnd);
                                    }
                                }
                            }
                        }

                        // find the index in the array of the found reading interval
                        int iIndex;
                        for (iIndex = 0; iIndex < aReadingIntervals.Length; iIndex++)
                        {
                            if ((ReadingIntervalEnum)aReadingIntervals.GetValue(iIndex) == (ReadingIntervalEnum)repInfo.ReadingInterval)
                            {
                                break;
                            }
                        }

                        // Set min reading interval.
                        foreach (LoggingFunction lf in repInfo.LoggingFunctions)
                        {
                            // After loading, the interval can only fall. Each function with a
                            // shorter interval replaces the current one, so the final value is the
                            // shortest function interval unless none is shorter than the current
                            // one.
                            if (lf.DataInterval < repInfo.ReadingInterval.GetTimeSpan())
                            {
                                repInfo.ReadingInterval = new ReadingInterval(lf.DataInterval);
                            }
                        }
                        if (repInfo.LoggingFunctions.Count > 0)
                        {
                            // The count is post-incremented, so each report form gets a new ID
                            // starting at zero.
                            m_objHost.CreatePlugInForm(this, m_iReportCount++, repInfo, PlugInFormFlags.None);
                        }
                        else
                        {
                            // No logging function was loaded from any range, so the user gets a
                            // message in place of a form.
                            ModelessMessageBox.Show(resourceManager.GetString("srNoDataFound"), "DalleRex");
                        }
                    }
                }
			}
			finally
			{
				Cursor.Current = csrsOld;
			}
		}
		#endregion

        #region members
        /// <summary>
        /// State shared by ReportData, the walk handlers and the report form.
        /// </summary>
        public class ReportInfo : BaseReportInfo
        {
            public ReadingInterval ReadingInterval = new ReadingInterval((ReadingIntervalEnum)(-1));
            /// <summary>
            /// Sentinels: the first loaded function replaces both dates.
            /// </summary>
            public DateTime MinDate = DateTime.MaxValue;
            public DateTime MaxDate = DateTime.MinValue;
            public ArrayList LoggingFunctions = new ArrayList();
            public ArrayList Ranges = new ArrayList();
        }
		/// <summary>
		/// Localized strings for the display name and the no-data message.
		/// </summary>
		private static ResourceManagerEx resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", System.Reflection.Assembly.GetExecutingAssembly());
		#endregion

		enum FormID
		{
			LoggedDataReport,
		}

		private DataBase m_objDatabase;
		/// <summary>
		/// Next form ID. It starts at zero and grows by one for each report form opened.
		/// </summary>
		private int m_iReportCount;
	}
}
