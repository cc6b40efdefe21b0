/*
 * Holds the argument type that the report plug-ins read from a "reportdata" command's ArgIn, and
 * the generic report plug-in. ReportNativeArg carries the requested format ID, the selected ranges
 * and a new progress bar. ReportInterface adds a main menu item and a context menu item and keeps
 * a single ReportForm. It finds or creates that form on demand. Each "sentpwobject" command adds
 * the object it carries to that form.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using Valmebex.Utilities;

namespace DalleRex.Reporting
{
	public class ReportNativeArg
	{
		public PWProgressBar	ProgressBar;
		public string			FileSelectInfoFormat	= "";
		public ArrayList		Ranges					= new ArrayList();

		/// <summary>
		/// Stores the caller's list itself, so later changes to that list show through Ranges.
		/// </summary>
		public ReportNativeArg(string astrFileSelectInfoFormat, ArrayList alstRanges)
		{
			this.FileSelectInfoFormat	= astrFileSelectInfoFormat;
			this.Ranges					= alstRanges;
			this.ProgressBar			= new PWProgressBar();
		}
	}

	public class ReportInterface : IPlugBI
	{
		private enum FormID
		{
			Report					= 0
		}

		static ResourceManagerEx 
			resourceManager	= 
			new ResourceManagerEx("DalleRex.Reporting.Language",
			Assembly.GetExecutingAssembly());

		string IPlugBI.PlugID
		{
			get { return "Report"; }
		}

		string IPlugBI.Name
		{
			get { return "Report (Generic)"; }
		}

		string IPlugBI.Version
		{
			get { return "1.0.0.0"; }
		}

		private IHostBI m_objHost;
		IHostBI IPlugBI.Host
		{
			get { return m_objHost; }
			set { m_objHost = value; }
		}

		bool IPlugBI.Support(string a_strAction)
		{
			return false;
		}

		void IPlugBI.Init()
		{}

		void IPlugBI.Term()
		{}

		IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
		{
			IPlugInForm objPlugInForm = null;
			// Only ID 0 maps to FormID.Report, and every other ID gives no form.
			FormID iFormID = (FormID)iPlugInFormID;
			if (iFormID == FormID.Report)
			{
				objPlugInForm = new ReportForm(this);
			}
			return objPlugInForm;
		}

		void IPlugBI.ApplyProperties (object sender, PlugInPropertiesEventArgs e)
		{}

		bool IPlugBI.Exec(PlugCmd a_objPlugCommand)
		{
			bool bRetVal = false;
			switch (a_objPlugCommand.Cmd)
			{
				case "sentpwobject":
					// Arguments that are not a BasePWObject leave the command reported as not
					// handled.
					BasePWObject objBPWObject = a_objPlugCommand.ArgIn as BasePWObject;
					if (objBPWObject != null)
					{
						ReportFrm.AddItem(objBPWObject);			
						bRetVal = true;
					}
					break;
			}

			return bRetVal;
		}

		private ReportForm ReportFrm
		{
			get
			{
				// Reuses the open report form when the host has one under FormID.Report and
				// creates it only when none exists, so all sent objects go to one form.
				ReportForm objReportForm
					= ((IPlugBI)this).Host.GetPlugInForm(this, (int)FormID.Report) as ReportForm;
				if (objReportForm == null)
				{
					objReportForm = m_objHost.CreatePlugInForm(this, 
						(int)FormID.Report, 
						null,
						PlugInFormFlags.None) as ReportForm; 
				}
				return objReportForm;
			}
		}

		public static string GetDateTimeFormat()
		{
			// Appends a 24-hour time to the culture's short date. For example, "M/d/yyyy" becomes
			// "M/d/yyyy HH:mm:ss". A fixed pattern is used when the culture's pattern is empty.
			string strDateFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			if (strDateFormat.Length > 0)
				strDateFormat += " HH:mm:ss";
			else
				strDateFormat = "dd/MM/yy HH:mm:ss";
			return strDateFormat;
		}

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
			get
			{
				PWMenuItem mnuReporting			= new PWMenuItem(
												  resourceManager.GetString("srReporting"),
												  resourceManager.GetString("srReport"),
												  this);
				mnuReporting.Click				+= new EventHandler(mnuReport_Click);
				PWMenuItem[] mnuItems = {mnuReporting};
				return mnuItems;
			}
		}

		PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerFamily, PWObject a_PWObject)
		{
			// The flags are combined so the item appears for logger, graph, member, stage and
			// plain objects.
			PWContextMenuItem pwCtxMnu	= new PWContextMenuItem(
										  resourceManager.GetString("srReport"),
										  ObjectType.LoggerPWObject | ObjectType.GraphPWObject |
										  ObjectType.MemberPWObject |
										  ObjectType.StagePWObject | ObjectType.PWObject,
										  this);
			PWContextMenuItem[] mnuCtx	= {pwCtxMnu};
			return mnuCtx;
		}

		PWTabPage[] IPlugBI.PropertyPages
		{
			get { return null; }
		}

		private void mnuReport_Click(object sender, EventArgs e)
		{
			// Reading ReportFrm brings up the report form and creates it when it is missing.
			ReportForm objForm = ReportFrm;
		}
	}
}
