/*
 * Builds rain gauge reports for a plug-in host. When the host sends the "reportdata" command for
 * the "RainGauge" format, each selected range is scanned: a local object is walked through its
 * children, and a remote object's event data is read directly. Each distinct change-of-state
 * channel whose event data overlaps the selected dates gets its own form request to the host. The
 * host then calls CreateForm with the same ReportInfo. The host must be assigned before Init runs,
 * and Init must run before any report or data check, because these all use the database that Init
 * fetches from the host.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Valmebex.Utilities;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;
using DalleRex.CommonData;
using System.Reflection;
using Microsoft.Win32;
using DalleRex.CommonLib;
using DalleRex.Reporting;
using System.ComponentModel;

namespace DalleRex.Reporting
{
	public class RainGaugeReport : IPlugBI, IPlugInReport
	{
		/// <summary>
		/// Shared by all instances; supplies the display name and the message shown when nothing is
		/// found.
		/// </summary>
		static ResourceManagerEx resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", Assembly.GetExecutingAssembly());

		private enum FormID
		{
			RainGaugeReport
		};

		/// <summary>
		/// Carries one object, its event data and one channel name to CreateForm, so each form
		/// shows a single channel.
		/// </summary>
		public class ReportInfo : BaseReportInfo
		{
			public readonly EventData EventData;
			public readonly string Channel = "";

			public ReportInfo(BasePWObject objPWObject, EventData objEventData, string a_strChannel)
			{
				PWObj = objPWObject;
				EventData = objEventData;
				Channel = a_strChannel;
			}
		}
		/// <summary>
		/// Grows by one for every form requested, serves as that form's ID, and lets ReportData
		/// tell whether any report was made.
		/// </summary>
		private int m_iReportCount;
		/// <summary>
		/// Stays null until Init runs; every data check and report path dereferences it.
		/// </summary>
		private DataBase m_objDatabase;

		#region IPlugBI Members

		string IPlugBI.PlugID
		{
			get
			{
				return "RainGaugeReport";
			}
		}

		string IPlugBI.Name
		{
			get
			{
				return "Rain Gauge Report Format";
			}
		}

		string IPlugBI.Version
		{
			get
			{
				return "1.0.0.0";
			}
		}

		/// <summary>
		/// Assigned through the Host property, and read by Init and whenever a form is requested.
		/// </summary>
		IHostBI m_objHost;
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

		bool IPlugBI.Exec(PlugCmd objPlugCommand)
		{
//			return false to indcate that this module doesn't have the required
//			command.

			bool bExec = false;
			switch(objPlugCommand.Cmd)
			{
				case "reportdata":
					this.ReportData(ref objPlugCommand);
					bExec = true;
					break;
				default:
					break;
			}
			return (bExec);
		}

		bool IPlugBI.Support(string strAction)
		{
			return false;
		}

		void IPlugBI.Init()
		{
			// The as cast leaves the field null if the host's database is not a DataBase.
			m_objDatabase = m_objHost.GetAppInfo().Database as DataBase;
		}

		void IPlugBI.Term()
		{
		}

		IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm objPlugInForm = null;

			// Any non-negative ID is accepted, since IDs come from m_iReportCount; data that is
			// not a ReportInfo yields no form.
			if (iPlugInFormID >= 0)
			{
				ReportInfo reportInfo = objData as ReportInfo;
				if (reportInfo != null)
					objPlugInForm = new RainGaugeReportForm(reportInfo.SiteName, this, reportInfo);
			}

			return (objPlugInForm);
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
				return "RainGauge";
			}
		}

		string IPlugInReport.DisplayName
		{
			get
			{
				return resourceManager.GetString("srRainGaugeReport");
			}
		}

		ObjectType IPlugInReport.DefaultTypes
		{
			get
			{
				return ObjectType.Reference;
			}
		}

        /// <summary>
        /// For a local object, a non-null result from RecurseObjects with HasData means some
        /// visited object qualified. A remote object answers for itself. Any other type counts as
        /// having no data.
        /// </summary>
        bool IPlugInReport.ContainsData(BasePWObject a_objPWObject)
        {
//          Care the Changed Of State.
            if (a_objPWObject is PWObject)
                return m_objDatabase.RecurseObjects(new RecurseObjectsHandler(HasData),
					(PWObject)a_objPWObject, null) != null;
            else
                return a_objPWObject is RemotePWObject &&
                    ((RemotePWObject)a_objPWObject).ContainsData(DataTypes.DataEvent);
        }

        /// <summary>
        /// Returns the visited object only when it is a Reference whose EventDataType custom value
        /// is ChangedOfState and whose block for its Channel custom value has at least one entry;
        /// otherwise it returns null.
        /// </summary>
        private PWObject HasData(PWObject a_objPWObject, object a_objNotUsed, bool bPWObjectStart)
        {
//          Careful the Changed Of State.
            PWObject pwobj = null;
            // A missing key maps to None, which fails the test below; a present value is cast
            // straight to EventDataBlockTypes.
            EventDataBlockTypes types = (a_objPWObject.CustomValues.ContainsKey("EventDataType")) ? (EventDataBlockTypes)a_objPWObject.CustomValues["EventDataType"] : EventDataBlockTypes.None;
            if (types == EventDataBlockTypes.ChangedOfState && a_objPWObject.DataObjectType == ObjectType.Reference)
            {
//              Checks if the Event Data have Chaned Of State.
                EventData eventData = m_objDatabase.GetEventData(a_objPWObject, EventDataBlockTypes.ChangedOfState);
                if (eventData != null)
                {
                    string channel = (a_objPWObject.CustomValues.ContainsKey("Channel")) ? a_objPWObject.CustomValues["Channel"].ToString() : "";
                    EventDataBlock eventDataBlock = eventData.GetEventDataBlock(EventDataBlockTypes.ChangedOfState, channel);
                    if (eventDataBlock != null && eventDataBlock.EventDataEntries.Count > 0)
                        pwobj = a_objPWObject;
                }
            }
            return pwobj;
        }

		/// <summary>
		/// Goes through each child object
		/// </summary>
		private PWObject AddEvents(PWObject a_objPWObject, object a_objNull)
		{
			// Unlike HasData, this path does not check the EventDataType custom value; having
			// change-of-state event data is enough.
			if (a_objPWObject.DataObjectType == ObjectType.Reference)
			{
//				Checks if the event data have Changed of State.
				EventData eventData = m_objDatabase.GetEventData(a_objPWObject, EventDataBlockTypes.ChangedOfState);
				if (eventData != null)
				{
					string channel = (a_objPWObject.CustomValues.ContainsKey("Channel")) ? a_objPWObject.CustomValues["Channel"].ToString() : "";
					EventDataBlock eventDataBlock = eventData.GetEventDataBlock(EventDataBlockTypes.ChangedOfState, channel);
					if (eventDataBlock != null && eventDataBlock.EventDataEntries.Count > 0)
					{
						// The events count as in range when their span and the selected dates
						// overlap.
						if (eventData.StartDate <= a_objPWObject.SelectedDataEnd && eventData.EndDate >= a_objPWObject.SelectedDataStart)
						{
							// Collects distinct channel names without regard to case, keeping the
							// first spelling: entries for "Rain1", "RAIN1" and "Rain2" give two
							// reports, "Rain1" and "Rain2". bExist is reset after each entry so
							// the next one is tested afresh.
							bool bExist = false;
							ArrayList arr = new ArrayList();
							foreach (EventEntry entry in eventDataBlock.EventDataEntries)
								if (entry.EventType == EventType.ChangeOfState)
								{
									// Assumes every entry whose type is ChangeOfState is a
									// ChangeOfStateEventEntry.
									string strChannel = ((ChangeOfStateEventEntry)(entry as ChangeOfStateEventEntry)).Channel;
									foreach (string strValue in arr)
										if (strValue.ToUpper() == strChannel.ToUpper())
										{
											bExist = true;
											break;
										}
									if (!bExist)
										arr.Add(strChannel);
									bExist = false;
								}

							// Each channel takes the next m_iReportCount as its form ID.
							if (arr.Count > 0)
							{
								foreach (string strValue in arr)
								{
									ReportInfo reportInfo = new ReportInfo(a_objPWObject, eventData, strValue);
									reportInfo.SetSiteName(a_objPWObject, m_objDatabase);
									m_objHost.CreatePlugInForm(this, m_iReportCount++, reportInfo, PlugInFormFlags.None);
								}
							}
						}
					}
				}
			}

			// Null is returned whether or not forms were created.
			return null;
		}

		private void AddEvents(RemotePWObject rpw)
		{
			// A remote object without event data produces no reports.
			EventData eventData = rpw.Data(DataTypes.DataEvent) as EventData;
			if (eventData == null)
				return;

			// Build the list of Rain Gauges
			ArrayList arr = new ArrayList();
			// arr is shared across all channels, so a channel name found in several blocks still
			// yields one report. The date test does not depend on the channel, so it gives the
			// same answer on every pass.
			foreach (string channel in eventData.Channels)
			{
				EventDataBlock eventDataBlock = eventData.GetEventDataBlock(EventDataBlockTypes.ChangedOfState, channel);
				if (eventDataBlock != null && eventDataBlock.EventDataEntries.Count > 0)
				{
					// Uses the same overlap test as the local path, applied once per channel of the
					// remote event data.
					if (eventData.StartDate <= rpw.SelectedDataEnd && eventData.EndDate >= rpw.SelectedDataStart)
					{
						bool bExist = false;
						foreach (EventEntry entry in eventDataBlock.EventDataEntries)
							if (entry.EventType == EventType.ChangeOfState)
							{
								string strChannel = ((ChangeOfStateEventEntry)(entry as ChangeOfStateEventEntry)).Channel;
								foreach (string strValue in arr)
									if (strValue.ToUpper() == strChannel.ToUpper())
									{
										bExist = true;
										break;
									}
								if (!bExist)
									arr.Add(strChannel);
								bExist = false;
							}
					}
				}
			}

			// Create the reports
			if (arr.Count > 0)
			{
				foreach (string strValue in arr)
				{
					ReportInfo reportInfo = new ReportInfo(rpw, eventData, strValue);
					reportInfo.SetSiteName(rpw, m_objDatabase);
					m_objHost.CreatePlugInForm(this, m_iReportCount++, reportInfo, PlugInFormFlags.None);
				}
			}
		}

		#endregion IPlugInReport Members

		/// <summary>
		/// Shows a wait cursor while scanning and restores the saved cursor at the end.
		/// </summary>
		void ReportData(ref PlugCmd objPlugCommand)
		{
			Cursor cursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			ReportNativeArg nativeArg = (ReportNativeArg)objPlugCommand.ArgIn;
			// Other formats and empty range lists are ignored, apart from the cursor change.
			if (nativeArg.FileSelectInfoFormat == "RainGauge" && nativeArg.Ranges.Count > 0)
			{
				// Snapshot of the counter: if it is 5 before the loop and still 5 after, no form
				// was requested and the no-data message is shown.
				int iReportCount = m_iReportCount;
		
				foreach (BasePWObject pwObject in nativeArg.Ranges)
				{
					// Child dates are updated before the recursion, whose overlap test in
					// AddEvents reads each child's SelectedDataStart and SelectedDataEnd.
					if (pwObject is PWObject)
					{
						((PWObject)pwObject).UpdateSelectedChildDates();
						((PWObject)pwObject).RecurseObjects(new PWObject.RecurseObjectsHandler(AddEvents), null);
					}
					else if (pwObject is RemotePWObject)
					{
						AddEvents((RemotePWObject)pwObject);
					}
				}

				if (m_iReportCount == iReportCount)
					ModelessMessageBox.Show(resourceManager.GetString("srNoDataFound"), "DalleRex");
			}
			Cursor.Current = cursor;
		}
	}
}
