using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.Logger.XiLog.DB;
using DalleRex.Logger.XiLog.UI.Program;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Utilities;
using DalleRex.Logger.XiLog.UI.Interfaces;
using System.Xml;
using Valmebex.Logger.SMS;
using Valmebex.Logger;
using System.IO;
using System.Globalization;
using System.Threading;


namespace DalleRex.Logger.XiLog.UI
{
	public class XiLogLoggerPlugIn : IPlugBI, IRemoteDatabaseClient
	{
		/// <summary>
		/// Default Constructor
		/// </summary>
		public XiLogLoggerPlugIn()
		{
            // The UI culture is copied from the regional culture so resource strings fetched
            // through XiLogRes follow the user's locale settings.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;
		}

		#region Members

        public enum ConnectionMode
        {
            Local,
            Remote,
            // The same modes by link: the cable, or the SMS network.
            Serial = Local,
            SMSNetwork = Remote
        }

        private static SMSListener						m_SMSListener = null;
		private XiLogFileProperties						m_FileProperties;
		private XiLogLoggerSiteProgram					m_SiteProgramFrm;
        static private XiLogSettings                    m_objSettings = new XiLogSettings();
        private static IRemoteDatabaseServer            m_RemoteDatabase = null;
        public static IRemoteDatabaseServer RemoteDatabase { get { return m_RemoteDatabase; } }
        public static PWMenuItem                        m_mnuStatus = null;
        public static PWMenuItem                        m_mnuSiteProgram = null;
        static private DataBase                         m_Database = null;
        ConnectionMode                                  m_currentConnectionMode;
        private bool m_blnProcessRemoteSMS = true;
        public bool ProcessRemoteSMS { get { return m_blnProcessRemoteSMS; } set { m_blnProcessRemoteSMS = value; } }

        static private IHostBI                              m_objHost = null;
        public IHostBI Host { get { return m_objHost; } }

        /// <summary>
        /// Built on first use with an empty argument and populated then, unless Init has already
        /// taken the host's database; later calls return the same instance.
        /// </summary>
        public static DataBase Database
        {
            get
            {
                if (m_Database == null)
                {
                    m_Database = new DataBase("");
                    m_Database.PopulateData(true);
                }
                return m_Database;
            }
        }

        private enum FormID
        {
            XiLogLoggerSiteProgram,
            XiLogLoggerSiteStatusm,
            XiLogModemPower
        }

        #endregion

        #region IRemoteDatabaseClient Interface

        string IRemoteDatabaseClient.LoggerFamily { get { return XiLogConfig.XILOG_LOGGER_FAMILY; } }

        bool IRemoteDatabaseClient.Program(XmlDocument doc, bool programLocal)
        {
            if (programLocal)
            {
                DisplayProgramForm(doc,XiLogLoggerPlugIn.ConnectionMode.Local,true,true);
            }
            else
            {
                // A remote form has no logger to read, so its pages are loaded from the document.
                DisplayProgramForm(doc, XiLogLoggerPlugIn.ConnectionMode.Remote, false, true);
            }
            return true;
        }
        
        bool IRemoteDatabaseClient.Readback(XmlDocument doc,bool programLocal)
        {
            if (programLocal)
            {
                DisplayStatusForm(ConnectionMode.Local, 
                                  XiLogConfig.Load(doc), 
                                  false);
            }
            else
            {
                DisplayStatusForm(ConnectionMode.Remote,
                                  XiLogConfig.Load(doc), 
                                  false);
            }

            return true;
        }

        #endregion

        #region Local Members Defined used for both Remote and local database

        /// <summary>
        /// A remote database counts only when the application runs as the remote server and a
        /// server has been registered through the "remotedatabase" command.
        /// </summary>
        static public bool UsingRemoteDatabase()
        {
            return SystemSettings.Instance.Application == SystemSettings.AppType.RemoteServer && RemoteDatabase != null;
        }

        #endregion
	    	    
		#region IPlugBI Members

		string IPlugBI.PlugID
		{
			get
			{
				return XiLogConfig.XILOG_LOGGER_FAMILY;
			}
		}

		string IPlugBI.Name
		{
			get
			{
                return "DalleRex (DalleRex XiLog Logger Plug-in)";
			}
		}

		string IPlugBI.Version
		{
			get
			{
				return "1.0.0.0";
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
        /// Returning true tells the host the command was handled and ArgOut, if set, is filled;
        /// commands that match but fail their checks fall through to false.
        /// </summary>
        bool IPlugBI.Exec(PlugCmd a_objPlugCommand)
		{
            switch (a_objPlugCommand.Cmd)
            {
                case "atsmsserviceplugin":
                    // Unlike the other cases this dereferences the listener without a null check,
                    // so it relies on Init having run CreateSMSListener first.
                    if (m_SMSListener.Logger != null)
                    {
                        a_objPlugCommand.ArgOut = m_SMSListener.Logger;
                        return true;
                    }
                    break;
                case "getstandbytimes":
                    {
                        ArrayList standbyTimes = new ArrayList();
                        PWObject siteObj = (a_objPlugCommand.ArgIn as PWObject);
                        // The site's configuration is read from its associated site, and times are
                        // returned only when that site is of this logger family; the list holds
                        // start then end.
                        PWObject associatedSite = (PWObject)siteObj.GetAssociatedSite();
                        if (associatedSite.LoggerFamily == XiLogConfig.XILOG_LOGGER_FAMILY)
                        {
                            XiLogConfig xiLogCFG = (XiLogConfig)m_Database.GetConfigData(associatedSite, typeof(XiLogConfig));
                            standbyTimes.Add(xiLogCFG.LoggerProps.Standby.Start);
                            standbyTimes.Add(xiLogCFG.LoggerProps.Standby.End);

                            a_objPlugCommand.ArgOut = standbyTimes;
                            return true;

                        }
                    }
                    break;
                case "initialisedatabasefinished":
                    // Listening starts only once the host reports the database initialised,
                    // because incoming messages need site lookups.
                    if (m_SMSListener != null)
                    {
                        m_SMSListener.StartListening();
                    }
                    return true;
                case "getloggerconfig":
                    {
                        string loggerFamily = (a_objPlugCommand.ArgIn as string);
                        if (loggerFamily != null && loggerFamily == XiLogConfig.XILOG_LOGGER_FAMILY)
                        {
                            a_objPlugCommand.ArgOut = new XiLogConfig();
                            return true;
                        }
                    }
                    break;
                case "remotedatabase":
                    {
                        IRemoteDatabaseServer RDS = (a_objPlugCommand.ArgIn as IRemoteDatabaseServer);
                        if (RDS != null)
                        {
                            m_RemoteDatabase = RDS;
                            // Registering lets the remote server call back into Program and
                            // Readback through IRemoteDatabaseClient.
                            m_RemoteDatabase.Register(this);
                            return true;
                        }
                    }
                    break;
                case "gapfillallowed":
                    a_objPlugCommand.ArgOut = XiLogConfig.XILOG_LOGGER_FAMILY;
                    return true;
                case "fillgaps":
                    {
                        ArrayList gapsArgs = (a_objPlugCommand.ArgIn as ArrayList);
                        if (gapsArgs != null)
                        {
                            // Only the first element is used; the same list object is handed back
                            // in ArgOut with its first entry updated in place.
                            GapsEventArgs args = (gapsArgs[0] as GapsEventArgs);
                            if (args.sitePWObject != null && args.sitePWObject.LoggerFamily.Equals(XiLogConfig.XILOG_LOGGER_FAMILY))
                            {
                                args.allMessagesSent = SendFillGapsMessages(args.sitePWObject, args.gapList, out args.messagesSent);
                                a_objPlugCommand.ArgOut = gapsArgs;
                                return true;
                            }
                        }
                    }
                    break;
                case "newsiteavailable":
                    a_objPlugCommand.ArgOut = XiLogConfig.XILOG_LOGGER_FAMILY;
                    return true;
                case "createnewsite":
                    {
                        ArrayList lst = (a_objPlugCommand.ArgIn as ArrayList);
                        if (lst != null)
                        {
                            string lcFamily = lst[0].ToString();
                            if (lcFamily.Equals(XiLogConfig.XILOG_LOGGER_FAMILY))
                            {
                                Host.CreatePlugInForm(this, 0);
                            }
                        }
                    }
                    break;
            }                      
			

			return false;
		}

		bool IPlugBI.Support(string strAction)
		{
			return false;
		}

		void IPlugBI.Init()
		{
            // Init keeps a database that was already created through the Database property rather
            // than replacing it with the host's.
            if (m_Database == null)
            {
                m_Database = m_objHost.GetAppInfo().Database as DataBase;
            }
            
            CreateSMSListener();           
		}

		/// <summary>
		/// The send handler is detached before the listener is stopped and dropped, so the stopped
		/// logger no longer routes outgoing SMS through this plug-in.
		/// </summary>
		void IPlugBI.Term()
		{
			if (m_SMSListener != null)
			{
                if(m_SMSListener.Logger != null)
                {
                    ((SMSLogger)m_SMSListener.Logger).OnSendSMS -= new Valmebex.Logger.SMS.SMSLogger.SendSMSMessage(SendSMS);
                }
                m_SMSListener.StopListening();
                m_SMSListener = null;
			}

		}

        /// <summary>
        /// With no data supplied a fresh local program form is created and uploaded; otherwise the
        /// supplied object is passed back as the form.
        /// </summary>
        IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
        {
            if (objData == null)
            {
               objData = DisplayProgramForm(ConnectionMode.Local, null, "", "", true);                
            }

            return objData as IPlugInForm;
        }
		
		#endregion

		#region Upload

        /// <summary>
        /// For a local connection with prompting, declining the read shows the pages without
        /// reading the logger; accepting reads it and then checks commissioning mode. Remote forms
        /// only upload, leaving page loading to the form.
        /// </summary>
        private void Upload(IXiLogForm a_objXilogForm, bool a_blnShowMessage)
        {
            if (a_objXilogForm == null)
            {
                return;
            }

            try
            {
                if (a_objXilogForm.ConnectionMode == ConnectionMode.Local)
                {
                    if (a_blnShowMessage)
                    {
                        if (MessageBox.Show(XiLogRes.GetResourceString("srDoYouWantToRead"), XiLogRes.GetTitle(), MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            if (a_objXilogForm.Upload())
                            {
                                CheckCMMode(a_objXilogForm.Properties, a_objXilogForm.Logger, a_objXilogForm.ConnectionMode);
                            }
                        }
                        else
                        {
                            a_objXilogForm.LoadPages();
                        }
                    }
                    else
                    {
                        a_objXilogForm.Upload();
                        a_objXilogForm.LoadPages();
                    }
                }
                else
                {
                    a_objXilogForm.Upload();
                }
            }
            catch (Exception ex)
            {
                LogError(this, ex);
            }
        }
		#endregion

        #region Menus And Toolbars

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
                // Each read of this property rebuilds the menus and replaces the static Status and
                // Program references used to disable one menu while the other form is open.
                m_mnuStatus = new PWMenuItem(XiLogRes.GetResourceString("srStatusReadback"), XiLogRes.GetResourceString("srXiLogLogger"), this);
                m_mnuStatus.Popup += new EventHandler(CheckMenus_OnPopup);
                MenuItem mnuStatusLocal = new PWMenuItem(XiLogRes.GetResourceString("srStatusLocal"), XiLogRes.GetResourceString("srSiteStatus"), this);                
                MenuItem mnuStatusRemote = new PWMenuItem(XiLogRes.GetResourceString("srStatusRemote"), XiLogRes.GetResourceString("srSiteStatus"), this);
                // The name contains "Remote" so CheckSMSMenus can find it and disable it when SMS
                // is off.
                mnuStatusRemote.Name = "Status Remote";
                m_mnuStatus.MenuItems.Add(mnuStatusLocal);
                m_mnuStatus.MenuItems.Add(mnuStatusRemote);
                mnuStatusLocal.Click += new EventHandler(mnuLocalStatus_Click);
                mnuStatusRemote.Click += new EventHandler(mnuStatusRemote_Click);

                m_mnuSiteProgram = new PWMenuItem(XiLogRes.GetResourceString("srProgam"), XiLogRes.GetResourceString("srXiLogLogger"), this);
                m_mnuSiteProgram.Popup += new EventHandler(CheckMenus_OnPopup);
                MenuItem mnuSiteNew = new PWMenuItem(XiLogRes.GetResourceString("srNew"), XiLogRes.GetResourceString("srProgam"), this);
                MenuItem mnuProgramLocal = new PWMenuItem(XiLogRes.GetResourceString("srProgramLocal"), XiLogRes.GetResourceString("srProgam"), this);
                MenuItem mnuProgramRemote = new PWMenuItem(XiLogRes.GetResourceString("srProgramRemote"), XiLogRes.GetResourceString("srProgam"), this);
                mnuProgramRemote.Name = "Program Remote";
                m_mnuSiteProgram.MenuItems.Add(mnuSiteNew);
                m_mnuSiteProgram.MenuItems.Add(mnuProgramLocal);
                m_mnuSiteProgram.MenuItems.Add(mnuProgramRemote);                
                mnuProgramLocal.Click += new EventHandler(mnuLocalProgram_Click);
                mnuSiteNew.Click += new EventHandler(mnuLocalNew_Click);
                mnuProgramRemote.Click += new EventHandler(mnuRemoteProgram_Click);

                PWMenuItem mnuImport = new PWMenuItem(XiLogRes.GetResourceString("srImportPSS"), XiLogRes.GetResourceString("srXiLogLogger"), this);
                mnuImport.Click += new EventHandler(mnuImport_Click);

                PWMenuItem mnuPowerModem = new PWMenuItem(XiLogRes.GetResourceString("srModemPower"), XiLogRes.GetResourceString("srXiLogLogger"), this);
                mnuPowerModem.Click += new EventHandler(mnuPowerModem_Click);
               
				return new PWMenuItem[]{m_mnuSiteProgram,m_mnuStatus,mnuImport,mnuPowerModem};
			}
		}

        private void CheckMenus_OnPopup(object sender, EventArgs e)
        {
            CheckSMSMenus(sender as PWMenuItem);
        }

        /// <summary>
        /// checks the menus to see if the SMS service sets to start with app.
        /// If not menu item that relies on remote comms are disabled
        /// </summary>
        /// <param name="a_Menu">The top level menu that contain sub items</param>
        private void CheckSMSMenus(PWMenuItem a_Menu)
        {                        
            // Read each time a menu pops up, so SMS setting changes take effect without
            // restarting.
            bool isSMS = new SMSProperties().EnableSMS ;
            foreach (PWMenuItem mnu in a_Menu.MenuItems)
            {
                // Items without a set name are matched on their Name as it stands; only names
                // containing "Remote" are switched.
                if (mnu.Name.Contains("Remote"))
                {
                    mnu.Enabled = isSMS;
                }
            }
        }

        PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerName, PWObject objPWObject)
        {  
            return CreateContextMenu(a_strLoggerName); 
        }

        private PWContextMenuItem[] CreateContextMenu(string a_strLoggerFamily)
        {            
            // Other families get no context menu; remote entries are added only while SMS is
            // enabled.
            if (a_strLoggerFamily == XiLogConfig.XILOG_LOGGER_FAMILY)
            {
                SMSProperties smsProperties = new SMSProperties();
                PWContextMenuItem menuLocalProgram = new PWContextMenuItem(XiLogRes.GetResourceString("srProgam"), ObjectType.PWsite, this);
                PWContextMenuItem subMenu = new PWContextMenuItem(XiLogRes.GetResourceString("srProgramLocal"), ObjectType.PWsite, this, new PWContextMenuClickedEventHandler(ProgramContextLocal_Click));
                subMenu.Name = "Program Local";
                menuLocalProgram.MenuItems.Add(subMenu);
                if (smsProperties.EnableSMS)
                {
                    subMenu = new PWContextMenuItem(XiLogRes.GetResourceString("srProgramRemote"), ObjectType.PWsite, this, new PWContextMenuClickedEventHandler(ProgramContextRemoteI_Click));
                    subMenu.Name = "Program Remote";
                    menuLocalProgram.MenuItems.Add(subMenu);
                }

                PWContextMenuItem menuStatus = new PWContextMenuItem(XiLogRes.GetResourceString("srStatus"), ObjectType.PWsite, this);
                subMenu = new PWContextMenuItem(XiLogRes.GetResourceString("srStatusLocal"), ObjectType.PWsite, this, new PWContextMenuClickedEventHandler(StatusContextLocal_Click));
                subMenu.Name = "Status Local";
                menuStatus.MenuItems.Add(subMenu);
                if (smsProperties.EnableSMS)
                {
                    subMenu = new PWContextMenuItem(XiLogRes.GetResourceString("srStatusRemote"), ObjectType.PWsite, this, new PWContextMenuClickedEventHandler(StatusContextRemoteI_Click));
                    subMenu.Name = "Status Remote";
                    menuStatus.MenuItems.Add(subMenu);
                }

                return new PWContextMenuItem[] { menuLocalProgram, menuStatus };                  
            }

            return null;
        }
        
		PWTabPage[] IPlugBI.PropertyPages
		{
			get
			{
				if (m_FileProperties == null)
				{
					m_FileProperties = new XiLogFileProperties();
                    m_FileProperties.Settings = m_objSettings;
				}

				return new PWTabPage[]{new PWTabPage("XiLog", this, m_FileProperties)};
			}
		}
        
        /// <summary>
        /// The listener is rebuilt so changed SMS settings apply at once, and an open program form
        /// gets the newly saved serial port.
        /// </summary>
        void IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
            m_FileProperties.SaveCfg();
            CreateSMSListener();
            if (m_SiteProgramFrm != null)
            {
                m_SiteProgramFrm.Logger.Port = (int)m_FileProperties.Settings.Port;
            }			
        }

        /// <summary>
        /// Used for remote database requests: properties come from the supplied document instead of
        /// a stored site.
        /// </summary>
        private void DisplayProgramForm(XmlDocument doc ,XiLogLoggerPlugIn.ConnectionMode a_enConnectionMode,bool a_blnUpload,bool remoteDB)
        {
            try
            {
                XiLogProperties objProps = XiLogConfig.Load(doc);
                XiLogLogger objLogger = CreateLogger(a_enConnectionMode);

                m_SiteProgramFrm = new XiLogLoggerSiteProgram(this, a_enConnectionMode, objLogger, objProps);
                if (m_objHost.CreatePlugInForm(this, 0, m_SiteProgramFrm) != null)
                {
                    if (a_blnUpload)
                    {
                        Upload(m_SiteProgramFrm, true);
                    }
                    else
                    {
                        m_SiteProgramFrm.LoadPages();
                    }
                }
            }
            catch (Exception ex)
            {
                LogError(this, ex);
            }
        }

        private Form DisplayProgramForm(ConnectionMode a_enConnectionMode,PWObject a_objPWObject, string a_strLoggerType,string a_strPhoneNumber, bool a_blnUpload)
		{
			try
			{
                m_currentConnectionMode = a_enConnectionMode;
                // The status menu is disabled while a program form is in use; DisplayStatusForm
                // does the reverse with the program menu.
                m_mnuStatus.Enabled = false;
				XiLogProperties objProps = new XiLogProperties();
                XiLogLogger objLogger = CreateLogger(a_enConnectionMode);

                // An empty type string leaves default properties; the site load and phone number
                // are applied only after the host accepts the form.
                if (a_strLoggerType.Length > 0)
                {
                    objProps.LoadType(a_strLoggerType,false);
                }

				m_SiteProgramFrm = new XiLogLoggerSiteProgram(this, a_enConnectionMode, objLogger,objProps);
                if (m_objHost.CreatePlugInForm(this, 0, m_SiteProgramFrm)!=null)
                {
                    if (a_objPWObject != null)
                    {
                        XiLogConfig.Load(objProps, Database, a_objPWObject);
                    }

                    if (a_strPhoneNumber.Length > 0)
                    {
                        objProps.PhoneNumber = a_strPhoneNumber;
                    }

                    if (a_blnUpload)
                    {
                        Upload(m_SiteProgramFrm, true);
                    }
                    else
                    {
                        m_SiteProgramFrm.LoadPages();
                    }
                }
                // Called even when the host refused the form, so m_SiteProgramFrm must already be
                // set by the line above.
                m_SiteProgramFrm.DatabaseLoaded();
                return m_SiteProgramFrm;
			}
			catch(Exception ex)
			{
				LogError(this, ex);
			}

            return null;
		}

        /// <summary>
        /// With a site the stored config is loaded and the form opens only if that load succeeded;
        /// with only a type a new logger of that type is shown. A null phone number would throw
        /// here, so callers pass "".
        /// </summary>
        private void DisplayStatusForm(ConnectionMode a_enMode, PWObject a_objPWObject, string a_strLoggerType, string a_strPhoneNumber)
        {
            bool isNew = true;
            XiLogProperties objProps = new XiLogProperties();
            bool bLoaded = true;
            if (a_objPWObject != null)
            {
                isNew = false;
                bLoaded = XiLogConfig.Load(objProps, Database, a_objPWObject); ;
            }
            else if (a_strLoggerType != null && a_strLoggerType.Length > 0)
                objProps.LoadType(a_strLoggerType, true);

            if (bLoaded)
            {
                if (a_strPhoneNumber.Length > 0)
                {
                    objProps.PhoneNumber = a_strPhoneNumber;
                }

                DisplayStatusForm(a_enMode, objProps, isNew);
            }
        }

        private void DisplayStatusForm(ConnectionMode a_enMode,XiLogProperties objXiLogProperties,bool bNew)
		{
			try
			{
                m_mnuSiteProgram.Enabled = false;
				XiLogLogger objLogger = CreateLogger(a_enMode);
                
				XiLogLoggerSiteStatus objSiteStatus = new XiLogLoggerSiteStatus(this,a_enMode,objLogger,objXiLogProperties,bNew);
				if (m_objHost.CreatePlugInForm(this, (int)FormID.XiLogLoggerSiteStatusm, objSiteStatus)!=null)
				{
					// The phone number is set after the form is accepted and before upload, as
					// remote readback needs it.
					objLogger.LoggerPhoneNumber = objXiLogProperties.PhoneNumber;
					Upload(objSiteStatus,false);
				}
			}
            catch (Exception ex)
            {
                LogError(this, ex);
			}
		}

		private void DisplayModemPowerForm()
		{
			XiLogLogger objLogger = CreateLogger(ConnectionMode.Local);

			ModemPower objiModem = new ModemPower(this, objLogger);
			m_objHost.CreatePlugInForm(this, 2, objiModem);
		}
		#endregion

		#region Methods

		/// <summary>
		/// Check Commissioning Mode in XiLog
		/// </summary>
		/// <param name="props"></param>
		/// <param name="logger"></param>
		/// <param name="mode"></param>
		static private void CheckCMMode(XiLogProperties props, XiLogLogger logger, ConnectionMode mode)
		{
			try
			{
				// Only local serial connections are asked; the dirty flag is cleared because the
				// value was just read from the logger, not edited. The finally disconnects even if
				// connecting failed.
				if (mode == ConnectionMode.Local && Connect(logger,null))
				{
					props.Commissioning = logger.GetCommissioningMode();
					props.ClearDirtyFlag(XiLogProperties.Flags.flgCommissioningMode);
					if (props.Commissioning) 
					{
						LogWarning(XiLogRes.GetResourceString("srCommissioningModeOn"));
					}
				}
			}
			finally
			{
				Disconnect(logger);
			}
		}

		/// <summary>
		/// Create a new Logger
		/// </summary>
		static public XiLogLogger CreateLogger(ConnectionMode mode)
		{
			// Settings are reloaded every time so the port and comms choice reflect the latest
			// saved values.
			m_objSettings.Load();

			XiLogLogger logger = null;
			switch (mode)
			{
				case ConnectionMode.Local:					
					logger = new XiLogLogger(CommsType.Serial, (int)m_objSettings.Port);
					break;

				case ConnectionMode.Remote:
                    // Remote loggers share the listener's logger when a listener exists; that
                    // logger may be null when SMS is disabled.
                    if (m_SMSListener != null)
                    {
                        logger = m_SMSListener.Logger;
                    }
                    else
                    {
                        logger = new XiLogLogger(m_objSettings.GetGSMOrInternetCommunications());
                    }
					break;
			}
			return logger;
		}

        static public void SendSMS(string msg, string phoneNumber)
        {
            try
            {
                // Outgoing SMS is handed to the remote database only when running as its server;
                // otherwise the message is dropped. Failures are logged, not thrown.
                if (UsingRemoteDatabase() && RemoteDatabase != null)
                {
                    RemoteDatabase.SendSMS(msg, phoneNumber);
                }
              
            }
            catch (Exception ex)
            {
                LogError(null, ex);
            }

        }

        /// <summary>
        /// An unknown number creates and saves a new site named after the number; with several
        /// matching sites the first one is used.
        /// </summary>
        static public XiLogProperties GetXiLogProperties(PhoneNumber phone)
        {
            XiLogProperties objProps = null;
            ArrayList sites = Database.Manager.LookUpPhoneNumberSites(phone.LocalNumber);
            if (sites.Count == 0)
            {
                objProps = new XiLogProperties();
                objProps.PhoneNumber = phone.LocalNumber;
                objProps.Name = phone.LocalNumber;
                XiLogConfig.Save(objProps, Database);
                return objProps;
            }
            objProps = new XiLogProperties();
            XiLogConfig.Load(objProps, Database, sites[0] as PWObject);
            return objProps;
        }

		#region Logging

		static public void LogMessage(string message)
		{
            
            m_objHost.Message(message);
           
            
		}

		static public void LogWarning(string message)
		{
            m_objHost.WarningMessage(message);
		}

		/// <summary>
		/// bShowMessages is not used; this behaves as the single-argument overload.
		/// </summary>
		static public void LogWarning(string message, bool bShowMessages)
		{
            m_objHost.WarningMessage(message);
		}

        static public void LogError(object parent, Exception ex)
        {
            string msg = ex.Message;
            if (parent == null)
            {
                LogError(null, msg);
                return;


            }
            LogError(parent, msg);
        }

        static public void LogError(object parent, String ex)
        {
            string msg = ex;
            m_objHost.ErrorMessage(true, msg);

        }
		#endregion

		#region BaseLogger Specific

		/// <summary>
		/// Connect to a serial port if using Serial Communications
		/// </summary>
		static public bool Connect(XiLogLogger logger, Control owner)
		{
			bool ok = true;
			if (logger.IsSerial)
			{
				ok = logger.Connect(owner);
			}
			return ok;
		}

        /// <summary>
        /// Disconnect from Serial Port
        /// </summary>
        static public void Disconnect(XiLogLogger logger)
        {
            if (logger.IsSerial && logger.SerialPort.IsConnected)
            {
                logger.Disconnect();
            }
        }
		#endregion

		#endregion
        
		#region Private Methods

        /// <summary>
        /// The logger is null when SMS is disabled or neither internet nor GSM is selected; the
        /// existing listener is reused so a running listener only swaps its logger.
        /// </summary>
        private void CreateSMSListener()
        {
            XiLogLogger logger = null;
            SMSProperties smsProperties = new SMSProperties();
            if (smsProperties.EnableSMS)
            {
                if (smsProperties.Internet)
                {
                    logger = new XiLogLogger(CommsType.Internet);
                }
                else if (smsProperties.GSM)
                {
                    logger = new XiLogLogger(CommsType.GSM);
                }
            }

            if (m_SMSListener == null)
            {
                m_SMSListener = new SMSListener();
            }

            m_SMSListener.Logger = logger;
        }

        #region Menus

        private void mnuRemoteProgram_Click(object sender, EventArgs e)
        {
            string lccLoggerName = "";
            string lccPhoneNumber = "";
            PWObject objSelected = null;

            if (GetLoggerInformation(ref lccLoggerName, ref lccPhoneNumber, ref objSelected))
            {
                DisplayProgramForm(ConnectionMode.Remote, objSelected, lccLoggerName, lccPhoneNumber, false);
           }
        }

        private void mnuLocalProgram_Click(object sender, EventArgs e)
        {
            DisplayProgramForm(ConnectionMode.Local, null, "", "", true);
        }

        private void mnuLocalStatus_Click(object sender, EventArgs e)
        {
            // Any open status form is closed first so only one local status form exists at a time.
            Form[] forms = m_objHost.MainForm.MdiChildren;
            if (forms.Length > 0)
            {
                foreach (Form f in forms)
                {
                    if (f is XiLogLoggerSiteStatus)
                        f.Close();
                }
            }
            DisplayStatusForm(ConnectionMode.Local, null, null, "");
         }

        private void mnuLocalNew_Click(object sender, EventArgs e)
        {
            string lccLoggerName = "";
            string lccPhoneNumber = "";
            PWObject objSelected = null;

            if (GetLoggerInformation(ref lccLoggerName, ref lccPhoneNumber, ref objSelected))
            {
                DisplayProgramForm(ConnectionMode.Local, objSelected, lccLoggerName, lccPhoneNumber, false);
            }
        }


        private void mnuStatusRemote_Click(object sender, EventArgs e)
        {
            string lccLoggerName = "";
            string lccPhoneNumber = "";
            PWObject objSelected = null;

            if (GetLoggerInformation(ref lccLoggerName, ref lccPhoneNumber, ref objSelected))
            {
                DisplayStatusForm(ConnectionMode.Remote, objSelected, lccLoggerName, lccPhoneNumber);
            }
        }

        private void ProgramContextLocal_Click(object sender, PWContextMenuClickedEventArgs e)
        {
            DisplayProgramForm(ConnectionMode.Local, e.PWObject, "", "",true);
        }

        private void ProgramContextRemoteI_Click(object sender, PWContextMenuClickedEventArgs e)
        {
            DisplayProgramForm(ConnectionMode.Remote, e.PWObject, "", "",false);
        }

        private void LocalContextRemote_Click(object sender, PWContextMenuClickedEventArgs e)
        {
            DisplayStatusForm(ConnectionMode.Local, e.PWObject, null, "");
        }

        private void StatusContextLocal_Click(object sender, PWContextMenuClickedEventArgs e)
        {
            DisplayStatusForm(ConnectionMode.Local, e.PWObject, null, "");
        }

        private void StatusContextRemoteI_Click(object sender, PWContextMenuClickedEventArgs e)
        {
            DisplayStatusForm(ConnectionMode.Remote, e.PWObject, null, "");
        }

        private void mnuPowerModem_Click(object sender, EventArgs e)
        {
            DisplayModemPowerForm();
        }

        private void mnuImport_Click(object sender, EventArgs e)
		{
            XiLogSettings objSettings = new XiLogSettings();
            ArrayList     lstSuceeded = new ArrayList();
            ArrayList     lstFailed = new ArrayList();
            ArrayList     lstRejected = new ArrayList();

			OpenFileDialog odlg = new OpenFileDialog();
			odlg.InitialDirectory = objSettings.ImportPSSDir;
			odlg.Filter = XiLogRes.GetResourceString("srPSSImport");
			odlg.FilterIndex = 1;
			odlg.Multiselect = true;
			if (odlg.ShowDialog() == DialogResult.OK)
			{
                // The folder of the first chosen file is remembered for the next import.
                if (odlg.FileNames.Length > 0)
                {
                    objSettings.ImportPSSDir = Path.GetDirectoryName(odlg.FileNames[0]);
                    objSettings.Save();
                }
				foreach(string file in odlg.FileNames)
				{
					try
					{
                        DalleRex.Logger.XiLog.DB.XiLogHostImporter objImport = new DalleRex.Logger.XiLog.DB.XiLogHostImporter();
                        if (objImport.Import(file) == false)
						{
                            lstFailed.Add(file);
                            continue;
						}

						// Import succeeding but yielding no properties still counts as a failure.
						if (objImport.Properties != null)
						{
                            // A site is listed as succeeded before the overwrite question, so a
                            // declined site appears both as succeeded and as not saved.
                            string siteimport = string.Format("{0} {1} ({2})", objImport.Properties.Name, objImport.Properties.LoggerTypeName, objImport.Properties.PhoneNumber);
                            lstSuceeded.Add(siteimport);


                            bool importSite = true;
                            // Saving an existing name replaces that site, hence the confirmation.
                            if (Database.Manager.ObjectExists( objImport.Properties.Name, ObjectType.PWsite, null))
                            {
                                string MsgInx = string.Format(XiLogRes.GetResourceString("srSiteExists"), objImport.Properties.Name);
                                if (MessageBox.Show(MsgInx, XiLogRes.GetResourceString("srImportPSS"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                                {
                                   importSite = false;
                                   lstRejected.Add(objImport.Properties.Name);
                                }
                            }
                            if (importSite)
                            {
                                XiLogConfig.Save(objImport.Properties, Database);
                            }
						}
                        else
                        lstFailed.Add(file);
                      
                    }
                    catch (Exception ex)
                    {
                        LogError(this,ex);
                        lstFailed.Add(file);
					}
				}

                // Log failed and succeeded in log viewer
                string strInfoMessages = "";
                if (lstSuceeded.Count > 0)
                {
                    strInfoMessages += XiLogRes.GetResourceString("srImportSucceeded");
                    strInfoMessages += "\n\n";
                    foreach (string s in lstSuceeded)
                    {
                        strInfoMessages += "\t";
                        strInfoMessages += s;
                        strInfoMessages += "\n";
                    }
                    strInfoMessages += "\n";
                }

                if (lstFailed.Count > 0)
                {
                    strInfoMessages += XiLogRes.GetResourceString("srImportFailed");
                    strInfoMessages += "\n\n";
                    foreach (string s in lstFailed)
                    {
                        strInfoMessages += "\t";
                        strInfoMessages += s;
                        strInfoMessages += "\n";
                    }
                    strInfoMessages += "\n";
                }

                if (lstRejected.Count > 0)
                {
                    strInfoMessages += XiLogRes.GetResourceString("srNotSaved");
                    strInfoMessages += "\n\n";

                    foreach (string s in lstRejected)
                    {
                        strInfoMessages += "\t";
                        strInfoMessages += s;
                        strInfoMessages += "\n";
                    }

                }

                // The text is split on newlines so each line, including the blank separators,
                // becomes one list entry.
                ListMsgBox lmb = new ListMsgBox(strInfoMessages.Split('\n'),XiLogRes.GetResourceString("srImportPSS"));
                lmb.ShowDialog();

            }
		}
        #endregion


        /// <summary>
        /// Returns false when either dialog is cancelled or an existing logger is chosen without a
        /// site object; the ref values are set only on success paths.
        /// </summary>
        private bool GetLoggerInformation(ref string a_strLoggerType, ref string a_strPhoneNumber, ref PWObject selected)
        {
            bool blnOk = true;

            EnterPhoneNumberForm objForm = new EnterPhoneNumberForm(this, Database.Manager.LookUpFamilySites(XiLogConfig.XILOG_LOGGER_FAMILY), 0 );
            if (objForm.ShowDialog() == DialogResult.OK)
            {
                a_strPhoneNumber = objForm.PhoneNumber;
                if (objForm.ExistingLogger)
                {
                    if (objForm.Selected.PWobject != null)
                    {
                        XiLogProperties props = new XiLogProperties();
                        XiLogConfig.Load(props, m_Database, objForm.Selected.PWobject);
                        a_strLoggerType = props.LoggerType.Name;
                        selected = objForm.Selected.PWobject;
                    }
                    else
                    {
                        blnOk = false;
                    }
                }
                else
                {
                    DalleRex.Logger.XiLog.UI.Program.LoggerTypesFrm objLG = new LoggerTypesFrm();
                    if (objLG.ShowDialog() == DialogResult.OK)
                    {
                        a_strLoggerType = objLG.LoggerType;
                    }
                    else
                    {
                        blnOk = false;
                    }
                }
            }
            else
            {
                blnOk = false;
            }
            return blnOk;
        }

        /// <summary>
        /// Sends one readback request per gap date, but only when the listener logger uses GSM; for
        /// any other comms type, or with no listener logger, nothing is sent and false is returned.
        /// iMessagesSent counts requests issued, so with two gaps of three dates each it ends at 6
        /// even if one later gap fails.
        /// </summary>
        private bool SendFillGapsMessages(PWObject selectedSite, List<Gaps> selectedGaps, out int iMessagesSent)
        {
            bool sentOk = false;
            iMessagesSent = 0;
            if (m_SMSListener.Logger != null)
            {
                if (m_SMSListener.Logger.CommsType == CommsType.GSM || m_SMSListener.Logger.CommsType == CommsType.Internet)
                {
                    // The shared listener logger is pointed at the gap site's number for the
                    // duration of the requests; the previous number is saved here and put back
                    // after the loop so later SMS traffic goes to its earlier target.
                    string tmpPhoneNumber = ((SMSLogger)m_SMSListener.Logger).LoggerPhoneNumber;
                    ((SMSLogger)m_SMSListener.Logger).LoggerPhoneNumber = selectedSite.PhoneNumber;

                    sentOk = true;
                    foreach (Gaps gap in selectedGaps)
                    {
                        try
                        {
                            // The gap's channel text is parsed as a number and cast straight to a
                            // board type, so channel "2" requests board type value 2. A channel
                            // that does not parse throws, which the catch below turns into sentOk
                            // = false while the remaining gaps are still sent.
                            short schannelNumber = Int16.Parse(gap.Channel);

                            Valmebex.Logger.XiLog.HW.Properties.BoardProperties.BoardType enumBoardType = (Valmebex.Logger.XiLog.HW.Properties.BoardProperties.BoardType)schannelNumber;

                            // Daily and flow gaps (a digital channel's) are asked for by flow
                            // report, pulse and the analogue channels' by pressure report; gaps of
                            // any other logging function are skipped silently and still leave
                            // sentOk true.
                            if (gap.Type.LoggingFunctionEnum == LoggingFunctionEnum.daily || gap.Type.LoggingFunctionEnum == LoggingFunctionEnum.Flow)
                            {

                                foreach (DateTime dtDate in gap.GapDates)
                                {
                                    m_SMSListener.Logger.GetRDRF(enumBoardType, dtDate);
                                    iMessagesSent++;
                                }
                            }
                            else if (gap.Type.LoggingFunctionEnum == LoggingFunctionEnum.pulse || gap.Type.LoggingFunctionEnum == LoggingFunctionEnum.Pressure || gap.Type.LoggingFunctionEnum == LoggingFunctionEnum.Level || gap.Type.LoggingFunctionEnum == LoggingFunctionEnum.ANALOGUE)
                            {
                                foreach (DateTime dtDate in gap.GapDates)
                                {
                                    m_SMSListener.Logger.GetRDRP((Valmebex.Logger.XiLog.HW.Properties.BoardProperties.BoardType)schannelNumber, dtDate);
                                    iMessagesSent++;
                                }
                            }
                        }
                        catch
                        {
                            sentOk = false;
                        }
                    }
                    ((SMSLogger)m_SMSListener.Logger).LoggerPhoneNumber = tmpPhoneNumber;
                }
            }
            return sentOk;
        }
		#endregion
    }
}
