/*
 * Builds the event report from the event data of the selected stage objects and opens one form for
 * each request. A "reportdata" command with the "Events" format reaches ReportData. ReportData
 * walks each range: local objects go through the database's RecurseObjects with the AddEvent
 * callback, and remote objects give their event data directly. Each match is stored as an
 * EventInfo in the ReportInfo. Init must run after Host is set, because it reads the database from
 * the host. ContainsData uses HasData to test for user event data.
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
	public class EventsReport : IPlugBI, IPlugInReport
	{
		private enum FormID
		{
			EventsReport			= 0
		}

		/// <summary>
		/// Pairs event data with the time window it is reported over.
		/// </summary>
		public class EventInfo
		{
			public readonly EventData	EventData;
			public readonly DateTime	StartDate	= DateTime.MinValue;
			public readonly DateTime	EndDate		= DateTime.MinValue;

			public EventInfo (EventData objEventData, DateTime dtStart, DateTime dtEnd)
			{
				EventData	= objEventData;
				StartDate	= dtStart;
				EndDate		= dtEnd;
			}
		}

		public class ReportInfo : BaseReportInfo
		{
			public ArrayList	Ranges = new ArrayList();
			public ArrayList	Events = new ArrayList();

			internal void AddEvents(EventData evtData)
			{
				// Null event data is ignored. The window used here is the data's own start and
				// end, not a selected range.
				if (evtData == null) return;

				EventInfo evtInfo = new EventInfo(evtData, evtData.StartDate, evtData.EndDate);
				Events.Add(evtInfo);
			}
		}
		
		int						m_iReportCount		= 0;
		DataBase				m_objDatabase		= null;
		IHostBI					m_objHost			= null;
		static ResourceManagerEx resMan				= 
					  new ResourceManagerEx("DalleRex.Reporting.Language",
												System.Reflection.Assembly.GetExecutingAssembly());
	
		string IPlugBI.PlugID
		{
			get { return "EventReport"; }
		}

		string IPlugBI.Name
		{
			get { return "Event Report Format"; }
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
			bool bRetVal = false;
			switch (objPlugCommand.Cmd)
			{
			case "reportdata":
				ReportData(ref objPlugCommand);
				bRetVal = true;
				break;
			}

			return bRetVal;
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
		{}

		IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm objPlugInForm = null;
			if (iPlugInFormID >= 0)
			{
				// Objects other than ReportInfo give no form. The form also receives the site name
				// that ReportData set through SetSiteName.
				ReportInfo RptInfo		= objData as ReportInfo;
				if (RptInfo != null)
				{
					objPlugInForm		= new EventsReportForm(RptInfo.SiteName, this, RptInfo);
				}
			}
			return objPlugInForm;
		}

		void IPlugBI.ApplyProperties (object sender, PlugInPropertiesEventArgs e)
		{}

		PWStatusBarPanel[] IPlugBI.StatusBarPanels
		{
			get { return null; }
		}

		PWToolBar[] IPlugBI.ToolBars
		{
			get { return null; }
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
			get { return "Events"; }
		}

		string IPlugInReport.DisplayName
		{
			get { return resMan.GetString("srEventReport"); }
		}

		ObjectType IPlugInReport.DefaultTypes
		{
			get { return ObjectType.StagePWObject; }
		}

		bool IPlugInReport.ContainsData(BasePWObject a_objPWObject)
		{
			if (a_objPWObject is PWObject) 
			{
				return m_objDatabase.RecurseObjects(
					new RecurseObjectsHandler(HasData), a_objPWObject as PWObject, null) != null;
			} 
			else if (a_objPWObject is RemotePWObject)
			{
				// Remote objects are only checked when they are graph or stage objects, and then
				// for event data.
				if ((a_objPWObject.DataObjectType == ObjectType.GraphPWObject)
					||
					(a_objPWObject.DataObjectType == ObjectType.StagePWObject))
				{
					RemotePWObject objRPW = (RemotePWObject)a_objPWObject;
					return objRPW.ContainsData(DataTypes.Events);
				}
			}
			return false;
		}

		private PWObject HasData(
			PWObject		a_objPWObject,
			object			a_objNotUsed,
			bool			bPWObjectStart)
		{
			// A local object qualifies only when it is a stage and the database returns user event
			// data for it.
			if (a_objPWObject.DataObjectType != ObjectType.StagePWObject
				||
				m_objDatabase.GetEventData(
					a_objPWObject, EventDataBlockTypes.User) == null) 
			{ 
				return null;
			}
			return a_objPWObject;
		}

		private PWObject AddEvent(
			PWObject		a_objPWObject,
			object			a_objReportInfo,
			bool			bPWObjectStart)
		{
			if (a_objPWObject.DataObjectType == ObjectType.StagePWObject)
			{   
				ReportInfo objReportInfo = (ReportInfo)a_objReportInfo;
				
				// The block type asked for comes from the object's "EventDataType" custom value,
				// not from a fixed type.
				EventData objEventData = m_objDatabase.GetEventData(
					a_objPWObject, (EventDataBlockTypes)a_objPWObject.CustomValues["EventDataType"]);
				if (objEventData != null && objEventData.IsEmpty == false)
				{
					// The range is skipped when it lies entirely after the data's end or entirely
					// before its start.
					if (!((a_objPWObject.SelectedDataStart > objEventData.EndDate) ||
						(a_objPWObject.SelectedDataEnd < objEventData.StartDate)))
					{
						// Drops non-user blocks whose "Channel" parameter is set but is not,
						// ignoring case, the end of the object's name. For example, the object
						// "Stage Ch2" keeps a block for "ch2" and drops one for "Ch3". The index--
						// after RemoveAt keeps the loop from skipping the next block. The removal
						// changes the EventDataBlocks list of the object the database returned.
						for (int index = 0; index < objEventData.EventDataBlocks.Count; index++)
						{
							EventDataBlock objEventDataBlock = (EventDataBlock)objEventData.EventDataBlocks[index];
							if (objEventDataBlock != null)
							{
								string strChannel = (objEventDataBlock.ExtraParameters.ContainsKey("Channel")) ? (string)objEventDataBlock.ExtraParameters["Channel"] : "";
								if ((objEventDataBlock.Type != EventDataBlockTypes.User) && (strChannel != "") && (!a_objPWObject.Name.ToLower().EndsWith(strChannel.ToLower())))
								{
									objEventData.EventDataBlocks.RemoveAt(index--);
								}
							}
						}
				
						// The stored window is the selection on the object, not the data's own
						// dates.
						objReportInfo.Events.Add(new EventInfo(objEventData, a_objPWObject.SelectedDataStart, a_objPWObject.SelectedDataEnd));
					}
				}
			}

			return null;
		}

		private void ReportData(ref PlugCmd objPlugCommand)
		{
			Cursor curCur					= Cursor.Current;
			Cursor.Current					= Cursors.WaitCursor;

			ReportNativeArg objReportNatArg = (ReportNativeArg)objPlugCommand.ArgIn;
			if (objReportNatArg.FileSelectInfoFormat == "Events" && objReportNatArg.Ranges.Count > 0)
			{
				ReportInfo objReportInfo	= new ReportInfo();
				objReportInfo.Ranges		= objReportNatArg.Ranges;

				foreach (BasePWObject objBPWObject in objReportNatArg.Ranges)
				{
					// Local ranges set the site name with the database, and remote ranges set it
					// without one.
					if (objBPWObject is PWObject)
					{
						objReportInfo.SetSiteName(objBPWObject, m_objDatabase);

						m_objDatabase.RecurseObjects(
													new RecurseObjectsHandler(AddEvent),
													objBPWObject as PWObject, objReportInfo);
					}
					else if (objBPWObject is RemotePWObject)
					{
						RemotePWObject objRemotePWObject = (RemotePWObject) objBPWObject;
						objReportInfo.SetSiteName(objBPWObject, null);
						objReportInfo.AddEvents(objRemotePWObject.Data(DataTypes.Events) as EventData);
					}
				}

				// A form opens only if at least one range gave events. Otherwise a no-data message
				// is shown.
				if (objReportInfo.Events.Count > 0) 
				{
					((IPlugBI)this).Host.CreatePlugInForm(this, m_iReportCount++, objReportInfo,
						PlugInFormFlags.None);
				} 
				else 
				{
					ModelessMessageBox.Show(resMan.GetString("srNoDataFound"), "DalleRex");
				}
			}
			Cursor.Current					= curCur;
		}
	}
}
