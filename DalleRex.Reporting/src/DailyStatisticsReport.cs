/*
 * Builds the daily statistics report. It collects logged data for each site and channel across the
 * selected ranges and opens one report form for each request. A "reportdata" command reaches
 * ReportData through Exec. ReportData works out the overall date window and walks each range:
 * local objects go through the database's RecurseObjects with the AddLoggingFunction callback, and
 * remote objects through their history collection. Each logging function is grouped into a
 * ChannelInfo slot keyed by its readings type. Init must run after Host is set, because it takes
 * the database from the host.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Text;
using System.Data;

using Valmebex.Utilities;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;
using DalleRex.CommonLib;

namespace DalleRex.Reporting
{
	public class DailyStatisticsReport : IPlugBI, IPlugInReport
	{
		/// <summary>
		/// Groups the logging functions of one site and channel, with one slot for each readings
		/// type.
		/// </summary>
		public class ChannelInfo
		{
			public readonly string			SiteName		= "";
			public readonly string			ChannelDesc		= "";
			public LoggingFunction[]		LoggingFunctions;

			public ChannelInfo(string strSiteName, string strChannelDesc)
			{
				SiteName		= strSiteName;
				ChannelDesc		= strChannelDesc;

				// The array gets one element for each ReportsTypeEnum value, and every element
				// starts as null until AddLoggingFunction fills it.
				Array arrValues					= Enum.GetValues(typeof(ReadingsTypeEnum));
				LoggingFunctions				= new LoggingFunction[arrValues.Length];
			}

			public bool DoesChannelMatch(LoggingFunction objLoggingFunction)
			{
				// Compares site name and channel name without regard to case, by upper-casing both
				// sides.
				return	(
						(objLoggingFunction.SiteName.ToUpper() == this.SiteName.ToUpper())
						&&
						(objLoggingFunction.Name.ToUpper() == this.ChannelDesc.ToUpper())
						);
			}
		}

		public class ReportInfo : BaseReportInfo
		{
			public ArrayList		Ranges					= new ArrayList();
			public DateTime			StartDate				= DateTime.MinValue;
			public DateTime			EndDate					= DateTime.MinValue;
			public ArrayList		Channels				= new ArrayList();
		}


		private enum FormID {DailyStatisticsReport};

		int						m_iReportCount						= 0;
		DataBase				m_objDatabase						= null;
		IHostBI					m_objHost							= null;
		static ResourceManagerEx resourceManager					= 
									 new ResourceManagerEx("DalleRex.Reporting.Language",
															System.Reflection.Assembly.GetExecutingAssembly());
	
		string IPlugBI.PlugID
		{
			get { return "DailyStatisticsReport"; }
		}

		string IPlugBI.Name
		{
			get { return "Daily Statistics Report Format"; }
		}

		string IPlugBI.Version
		{
			get { return "1.0.0.0"; }
		}

		IHostBI IPlugBI.Host
		{
			get { return m_objHost; }
			set { m_objHost = value; }
		}

		bool IPlugBI.Exec(PlugCmd objPlugCommand)
		{
			bool bRetVal			= false;
			switch (objPlugCommand.Cmd)
			{
				case "reportdata":
				{
					ReportData(ref objPlugCommand);

					bRetVal			= true;
					break;
				}
			}
			return bRetVal;
		}

		bool IPlugBI.Support(string strAction)
		{
			return false;
		}

		void IPlugBI.Init()
		{
			m_objDatabase			= m_objHost.GetAppInfo().Database as DataBase;
		}

		void IPlugBI.Term()
		{}

		IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm objPlugInForm = null;
			// Any non-negative form ID gives a new form, so each report number from ReportData
			// opens its own window. objData must be a ReportInfo or the cast throws.
			if (iPlugInFormID >= 0)
			{
				objPlugInForm = new DailyStatisticsReportForm(this, (ReportInfo)objData);
			}
			return objPlugInForm;
		}

		void IPlugBI.ApplyProperties (object sender, PlugInPropertiesEventArgs e)
		{}

		PWStatusBarPanel[] IPlugBI.StatusBarPanels
		{
			get { return null;}
		}

		PWToolBar[] IPlugBI.ToolBars
		{
			get { return null;}
		}

		PWMenuItem[] IPlugBI.MenuItems
		{
			get { return null; }
		}

		PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerName, PWObject objPWObject)
		{
			return null;
		}

		PWTabPage[] IPlugBI.PropertyPages
		{
			get { return null; }
		}

		string IPlugInReport.FormatID
		{
			get { return "DailyStatistics"; }
		}

		string IPlugInReport.DisplayName
		{
			get { return resourceManager.GetString("srDailyStatisticsReport"); }
		}

		ObjectType IPlugInReport.DefaultTypes
		{
			get { return ObjectType.MemberPWObject; }
		}

		bool IPlugInReport.ContainsData(BasePWObject a_objPWObject)
		{
			if (a_objPWObject is PWObject) 
			{
				// A local object counts as having data when the recursion yields a non-null
				// object. HasData supplies the node itself for a graph that has at least one
				// member child.
				return m_objDatabase.RecurseObjects(
					new RecurseObjectsHandler(this.HasData), a_objPWObject as PWObject, null) != null;
			}
			else if (a_objPWObject is RemotePWObject)
			{
				RemotePWObject objRPW = (RemotePWObject) a_objPWObject;
				return objRPW.ContainsData(DataTypes.Statistics);
			}
			return false;
		}

		private PWObject HasData(
			PWObject							a_objPWObject, 
			object								a_objNotUsed, 
			bool								bPWObjectStart)
		{
			bool				boolFound						= false;
			// Only graph objects can qualify, and only through their direct children.
			if (a_objPWObject.DataObjectType == ObjectType.GraphPWObject)  
			{
				foreach (PWObject objChild in a_objPWObject.Children)
				{
					if (objChild.DataObjectType == ObjectType.MemberPWObject)
					{
						boolFound								= true;
					}
				}

			}
			if (boolFound)
			{
				return a_objPWObject;
			}
			return null;
		}

        private void AddLoggingFunction(RemotePWObject rpw, ReportInfo repInfo)
		{
			// History is the data type read for remote objects, and every item is handled as a
			// LoggingFunction.
			ArrayList alstLines		= rpw.DataCollection(DataTypes.History);
			foreach (LoggingFunction lf in alstLines)
			{
				AddLoggingFunction(lf, repInfo);
			}
		}

		private PWObject AddLoggingFunction(
			PWObject							pw, 
			object								objRepInfo, 
			bool								bPWObjectStart)
		{
			// Serves as the RecurseObjects callback. It returns null in every case and only adds
			// to the ReportInfo passed as the state argument.
			if (pw.DataObjectType == ObjectType.MemberPWObject) 
			{
				LoggingFunction lf		= m_objDatabase.GetLoggedData(pw);
				if (lf != null)
				{
					AddLoggingFunction(lf, objRepInfo as ReportInfo);
				}
			} 
			return null;
		}

		private void AddLoggingFunction(LoggingFunction lf, ReportInfo repInfo)
		{
			// A null report info is ignored, which covers a state object of another type after the
			// "as" cast.
			if (repInfo == null)
			{
				return;
			}

			// A function is kept when the report end is on or after its data start. It is also
			// kept when the report start is on or after that data start and the window is not
			// reversed. For example, data starting on day 5 with a report from day 3 to day 7
			// passes the second clause.
			if (
				(repInfo.StartDate >= lf.DataStart && repInfo.StartDate <= repInfo.EndDate) || 
				(repInfo.EndDate >= lf.DataStart)
				)
			{
				ChannelInfo objChannelInfo	= null;
				// Finds the existing channel for this site and name so that functions of different
				// readings types share one ChannelInfo.
				foreach (ChannelInfo objCI in repInfo.Channels)
				{
					if (objCI.DoesChannelMatch(lf))
					{
						objChannelInfo		= objCI;
						break;
					}
				}
				if (objChannelInfo == null)
				{
					objChannelInfo			= new ChannelInfo(lf.SiteName, lf.Name);
					repInfo.Channels.Add(objChannelInfo);
				}

				// A later function of the same readings type on the same channel replaces the
				// earlier one.
				objChannelInfo.LoggingFunctions[(int)lf.ReadingsType] = lf;
			}
		}

		private void ReportData(ref PlugCmd objPlugCommand)
		{
			// The previous cursor is saved here and restored at the end of the method, on every
			// path through it.
			Cursor curCur						= Cursor.Current;
			Cursor.Current						= Cursors.WaitCursor;

			ReportNativeArg objReportNatArg		= (ReportNativeArg)objPlugCommand.ArgIn;
			ReportInfo objReportInfo			= new ReportInfo();
			objReportInfo.Ranges				= objReportNatArg.Ranges;
			// The window starts reversed so that the first range replaces both ends. Ranges of
			// days 3–5 and days 1–4 give days 1–5.
			objReportInfo.StartDate				= DateTime.MaxValue;
			objReportInfo.EndDate				= DateTime.MinValue;
			bool bValidRanges					= true;

			foreach (BasePWObject objBPWObject in objReportNatArg.Ranges)
			{
				if (objBPWObject.SelectedDataStart < objReportInfo.StartDate)
				{
					objReportInfo.StartDate		= objBPWObject.SelectedDataStart;
				}
				if (objBPWObject.SelectedDataEnd > objReportInfo.EndDate)
				{
					objReportInfo.EndDate		= objBPWObject.SelectedDataEnd;
				}
				// A range whose object type compares above GraphPWObject in the enum makes the
				// whole request invalid, and only a warning is shown.
				if (objBPWObject.DataObjectType > ObjectType.GraphPWObject)
				{
					bValidRanges				= false;
				}
			}

			if (bValidRanges)
			{
				// Nothing is shown when the format ID differs or no ranges were given.
				if (objReportNatArg.FileSelectInfoFormat == "DailyStatistics" && objReportNatArg.Ranges.Count > 0)
				{
					foreach (BasePWObject objBPWObject in objReportNatArg.Ranges)
					{
						if (objBPWObject is PWObject)
						{
							m_objDatabase.RecurseObjects(
								new RecurseObjectsHandler(AddLoggingFunction),
								objBPWObject as PWObject, objReportInfo);
						}
						else
						{	
							AddLoggingFunction((RemotePWObject)objBPWObject, objReportInfo);
						}
					}

					// Walks backwards so that RemoveAt does not shift entries that have not been
					// checked yet.
					for (int iIndex = objReportInfo.Channels.Count-1; iIndex >= 0;  iIndex--)
					{
						if ((objReportInfo.Channels[iIndex] as ChannelInfo).LoggingFunctions == null)
						{
							objReportInfo.Channels.RemoveAt(iIndex);
						}
					}

					// The post-increment of m_iReportCount gives each report a distinct form ID,
					// which CreateForm accepts because it is non-negative.
					if (objReportInfo.Channels.Count > 0)
					{
						((IPlugBI)this).Host.CreatePlugInForm(this, m_iReportCount++, objReportInfo, 
							PlugInFormFlags.None);
					}
					else
					{
						ModelessMessageBox.Show(resourceManager.GetString("srNoDataFound"), "DalleRex");
					}
				}
			}
			else
			{
				ModelessMessageBox.Show(resourceManager.GetString("srUnableToPerformDailyStatsReportOnLoggingFunctions"), 
					resourceManager.GetString("srError"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			Cursor.Current						= curCur;
		}
    }
}
