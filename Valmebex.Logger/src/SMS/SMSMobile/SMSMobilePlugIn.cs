using System;
using DalleRex.CommonLib;
using Valmebex.Logger;
using Valmebex.Logger.XiLog;
using XiLog = Valmebex.Logger.XiLog;
using System.Windows.Forms;
using DalleRex;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Valmebex.Logger.SMS.SMSMobile
{
	public class SMSMobilePlugIn : IPlugBI
	{
		#region Member Variables

		/// <summary>
		/// Static so the static LogError and LogMessage helpers can reach the host; setting Host on
		/// any instance changes it for all.
		/// </summary>
		private static IHostBI m_Host = null;
		private DalleRex.DataBaseLibrary.DataBase m_Database = null;
		private SMSMobileLogger m_Logger = null;

		#endregion
		#region Constructors

		public SMSMobilePlugIn()
        {
		}

		#endregion
		#region Properties

		#region IPlugBI Members

		public string PlugID
		{
			get { return "SMSMobile"; }
		}
		public string Name
		{
			get { return "SMSMobile"; }
		}

		public string Version
		{
			get { return "1"; }
		}

		public IHostBI Host
		{
			get { return SMSMobilePlugIn.m_Host; }
			set { SMSMobilePlugIn.m_Host = value; }
		}

		#endregion

		#endregion
		#region Methods

		public void Init()
		{
			// Only the first Init with a host fills the database; later calls keep it.
			if (m_Database == null && Host != null)
				m_Database = Host.GetAppInfo().Database as DataBase;

			// Builds a logger only when SMS and GSM are both switched on; otherwise m_Logger stays
			// null.
			CreateLogger();
		}

		public void Term()
		{
		}

		public bool Support(string Action)
		{
			return false;
		}

		public bool Exec(PlugCmd Cmd)
		{
			// The SMS service asks each plug-in for its SMS handler: the query logger, while SMS
			// over GSM is on.
			if (Cmd.Cmd == "atsmsserviceplugin" && m_Logger != null)
			{
				Cmd.ArgOut = m_Logger;
				return true;
			}
			return false;
		}

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
			// Rebuilds the logger so changed SMS settings take effect.
			CreateLogger();
		}

		public IPlugInForm CreateForm(int iPlugInFormID, object objData)
		{
			return null;
		}

		public PWTabPage[] PropertyPages
		{
			get { return null; }
		}

		public PWStatusBarPanel[] StatusBarPanels
		{
			get { return null; }
		}

		public PWToolBar[] ToolBars
		{
			get { return null; }
		}

		public PWMenuItem[] MenuItems
		{
			get { return null; }
		}

		public PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, PWObject objPWObject)
		{
			return null;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Create a logger.
		/// </summary>
		private void CreateLogger()
		{
			// Cleared first so a disabled setting leaves no logger running.
			m_Logger = null;

			// Reads the current SMS settings each time it is called.
			SMSProperties objSMSProperties = new SMSProperties();

			if (objSMSProperties.EnableSMS && objSMSProperties.GSM)
			{
				m_Logger = new SMSMobileLogger();
				m_Logger.OnSMSMsgReceived += new SMSMobileLogger.SMSMMsgReceived(m_Logger_OnSMSMsgReived);
			}

		}

		private void m_Logger_OnSMSMsgReived(string phoneNumber, string message)
		{
			try
			{
				// The processor does its work when constructed; the instance itself is not kept.
				SMSMessageProcessor objSMSMessageProcessor = new SMSMessageProcessor(phoneNumber, message, m_Database, m_Logger);
			}
			catch (Exception objException)
			{
				// Any processing failure goes to the host rather than up the modem event.
				LogError(this, objException);
			}
		}

		/// <summary>
		/// Log an error.
		/// </summary>
		public static void LogError(object parent, Exception ex)
		{
			string message = ex.Message;

			if (parent == null)
				LogError(null, message);
			else
				LogError(parent, message);
		}

		/// <summary>
		/// Log an error.
		/// </summary>
		public static void LogError(object parent, string ex)
		{
			string message = ex;

			// Without a host the error is dropped silently.
			if (m_Host != null)
				m_Host.ErrorMessage(true, message);
		}

		/// <summary>
		/// Log a message.
		/// </summary>
		/// <param name="message"></param>
		public static void LogMessage(string message)
		{
			// Without a host the message is dropped silently.
			if (m_Host != null)
				m_Host.Message(message);
		}

		#endregion
	}
}
