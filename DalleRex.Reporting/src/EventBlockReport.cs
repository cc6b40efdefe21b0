using System;
using System.Reflection;
using System.Windows.Forms;
using Valmebex.Utilities;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	/// <summary>
	/// What the pump and overflow report plug-ins share, after RainGaugeReport: each reports
	/// the events of one kind of block (BlockType) of the event nodes (Reference) selected, one
	/// form per node's channel, over the node's selected dates.
	/// </summary>
	public abstract class EventBlockReport : IPlugBI, IPlugInReport
	{
		/// <summary>One report: the node, the event data of its site and the channel reported.</summary>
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

		protected static ResourceManagerEx resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", Assembly.GetExecutingAssembly());
		private IHostBI m_objHost;
		private DataBase m_objDatabase;
		private int m_iReportCount;

		protected abstract EventDataBlockTypes BlockType { get; }
		protected abstract string PlugID { get; }
		protected abstract string FormatID { get; }
		/// <summary>The Language key of the name shown in the report window.</summary>
		protected abstract string DisplayNameKey { get; }
		protected abstract IPlugInForm CreateReportForm(ReportInfo reportInfo);

		string IPlugBI.PlugID { get { return PlugID; } }
		string IPlugBI.Name { get { return resourceManager.GetString(DisplayNameKey) + " Format"; } }
		string IPlugBI.Version { get { return "1.0.0.0"; } }
		IHostBI IPlugBI.Host { get { return m_objHost; } set { m_objHost = value; } }

		bool IPlugBI.Exec(PlugCmd objPlugCommand)
		{
			if (objPlugCommand.Cmd != "reportdata")
				return false;
			ReportData((ReportNativeArg)objPlugCommand.ArgIn);
			return true;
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
			ReportInfo reportInfo = objData as ReportInfo;
			return iPlugInFormID >= 0 && reportInfo != null ? CreateReportForm(reportInfo) : null;
		}

		void IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		PWStatusBarPanel[] IPlugBI.StatusBarPanels { get { return null; } }
		PWToolBar[] IPlugBI.ToolBars { get { return null; } }
		PWMenuItem[] IPlugBI.MenuItems { get { return null; } }
		PWTabPage[] IPlugBI.PropertyPages { get { return null; } }

		PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerName, PWObject objPWObject)
		{
			return null;
		}

		string IPlugInReport.FormatID { get { return FormatID; } }
		string IPlugInReport.DisplayName { get { return resourceManager.GetString(DisplayNameKey); } }
		ObjectType IPlugInReport.DefaultTypes { get { return ObjectType.Reference; } }

		bool IPlugInReport.ContainsData(BasePWObject a_objPWObject)
		{
			if (a_objPWObject is PWObject)
				return m_objDatabase.RecurseObjects(new RecurseObjectsHandler(HasData), (PWObject)a_objPWObject, null) != null;
			return a_objPWObject is RemotePWObject && ((RemotePWObject)a_objPWObject).ContainsData(DataTypes.DataEvent);
		}

		/// <summary>The node's channel's non-empty block of BlockType; null for any other node.</summary>
		private EventDataBlock GetBlock(PWObject a_objPWObject, out EventData eventData)
		{
			eventData = null;
			if (a_objPWObject.DataObjectType != ObjectType.Reference || !a_objPWObject.CustomValues.ContainsKey("EventDataType")
				|| (EventDataBlockTypes)a_objPWObject.CustomValues["EventDataType"] != BlockType)
				return null;
			eventData = m_objDatabase.GetEventData(a_objPWObject, BlockType);
			string channel = a_objPWObject.CustomValues.ContainsKey("Channel") ? a_objPWObject.CustomValues["Channel"].ToString() : "";
			EventDataBlock block = eventData == null ? null : eventData.GetEventDataBlock(BlockType, channel);
			return block != null && block.EventDataEntries.Count > 0 ? block : null;
		}

		private PWObject HasData(PWObject a_objPWObject, object a_objNotUsed, bool bPWObjectStart)
		{
			EventData eventData;
			return GetBlock(a_objPWObject, out eventData) != null ? a_objPWObject : null;
		}

		/// <summary>Opens a report of the node's block when its events and the selected dates overlap; null keeps the recursion going.</summary>
		private PWObject AddReport(PWObject a_objPWObject, object a_objNotUsed, bool bPWObjectStart)
		{
			EventData eventData;
			EventDataBlock block = GetBlock(a_objPWObject, out eventData);
			if (block != null && InRange(eventData, a_objPWObject))
				OpenReport(new ReportInfo(a_objPWObject, eventData, block.Channel), a_objPWObject);
			return null;
		}

		private static bool InRange(EventData eventData, BasePWObject range)
		{
			return eventData.StartDate <= range.SelectedDataEnd && eventData.EndDate >= range.SelectedDataStart;
		}

		private void OpenReport(ReportInfo reportInfo, BasePWObject range)
		{
			reportInfo.SetSiteName(range, m_objDatabase);
			m_objHost.CreatePlugInForm(this, m_iReportCount++, reportInfo, PlugInFormFlags.None);
		}

		/// <summary>Opens a report of each channel of the selection with events of BlockType in its dates; says so when there is none.</summary>
		private void ReportData(ReportNativeArg nativeArg)
		{
			Cursor cursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			if (nativeArg.FileSelectInfoFormat == FormatID && nativeArg.Ranges.Count > 0)
			{
				int iReportCount = m_iReportCount;
				foreach (BasePWObject pwObject in nativeArg.Ranges)
				{
					if (pwObject is PWObject)
					{
						m_objDatabase.RecurseObjects(new RecurseObjectsHandler(AddReport), (PWObject)pwObject, null);
						continue;
					}
					EventData eventData = ((RemotePWObject)pwObject).Data(DataTypes.DataEvent) as EventData;
					if (eventData == null || !InRange(eventData, pwObject))
						continue;
					foreach (string channel in eventData.Channels)
					{
						EventDataBlock block = eventData.GetEventDataBlock(BlockType, channel);
						if (block != null && block.EventDataEntries.Count > 0)
							OpenReport(new ReportInfo(pwObject, eventData, channel), pwObject);
					}
				}
				if (m_iReportCount == iReportCount)
					ModelessMessageBox.Show(resourceManager.GetString("srNoDataFound"), "DalleRex");
			}
			Cursor.Current = cursor;
		}
	}
}
