/*
 * Plugs the PrimeLog logger family into a host application: it answers host commands, builds the
 * PrimeLog menu, context menu and settings tab, and creates the Program, Readback, AutoCal and
 * site-selection forms when the host asks. Serial, modem, comms-mode and alarm-receive settings
 * are read from the config file when the object is built, pushed to the PWAutoDial plug-in in Init
 * and again whenever the property page is applied, then saved back. The menu handlers ask the host
 * for one form and close the others, passing the form being closed to the new form's SetLogger. A
 * factory reset runs on a worker thread behind a modal progress form and reports back through
 * private events that are marshalled onto the host's main form. Static fields hold the host, the
 * remote database server and the menu items, so every instance shares them.
 */
#region Using Directives

using System;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Threading;

using Valmebex.Utilities;
using Valmebex.SerialComms;
using Valmebex.ModemComms;

using DalleRex.CommonLib;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;

using DalleRex.PrimeLogUI.Config;

using DalleRex.PrimeLogControl;

#endregion

namespace DalleRex.PrimeLogUI
{
    /// <summary>
    /// Plug-in providing the PrimeLog menus, forms and communication settings.
    /// </summary>
    public class CLPrimeLog : IPlugBI , IRemoteDatabaseClient
    {
        #region Class Declarations ======================================

        /// <summary>
        /// Shared lookup for the localized menu, dialog and message strings, using the base name
        /// "PrimeLogUI.Language" in this assembly; every GetString call in the class goes through
        /// it.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("PrimeLogUI.Language", Assembly.GetExecutingAssembly());


        private static int m_intNumberOfDevices = 0;

        /// <summary>
        /// Config-file section for the chlorine calibration defaults; ReadConfigParams writes
        /// spanV, defaultOffsetV, defaultOffsetMgL and gain here when they are absent.
        /// </summary>
        public const string CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION = "ChlorineCalibrationSettings";

        #region public

        /// <summary>
        /// Form identifiers passed as int to the host's CreatePlugInForm and GetPlugInForm and
        /// switched on in CreateForm; the values start at Program = 0, so Readback = 1, AutoCal = 2
        /// and ReadSite = 3.
        /// </summary>
        public enum FormID
        {
            Program = 0,
            Readback,
            AutoCal,
            ReadSite
        }

        /// <summary>
        /// Records which of Program or Readback was opened last; set by the context-menu Program
        /// path and by the Readback menu handler, not by the plain Program menu or AutoCal.
        /// </summary>
        public static FormID LastFormCreated = FormID.Readback;

        /// <summary>
        /// Static menu items, reassigned each time the MenuItems getter runs; Init, ApplyProperties
        /// and the handlers toggle their Enabled flags, so the getter must have run before those
        /// do.
        /// </summary>
        public static PWMenuItem m_objProgram = null;
        public static PWMenuItem m_objReadback = null;
        public static PWMenuItem m_objAutoCal = null;
        public static PWMenuItem m_mniReset = null;


        #endregion public

        #region private

        /// <summary>
        /// Set by the "remotedatabase" command in Exec, which also registers this plug-in with the
        /// server as a client.
        /// </summary>
        private static IRemoteDatabaseServer m_RemoteDatabase = null;
        public static IRemoteDatabaseServer RemoteDatabase
        {
            get { return m_RemoteDatabase; }
        }
        /// <summary>
        /// True only when the application type is WebApp and a server has been handed over through
        /// Exec; any other application type returns false even with a server set.
        /// </summary>
        public static bool UsingRemoteDatabase()
        {
            return ((SystemSettings.Instance.Application == SystemSettings.AppType.WebApp) && (RemoteDatabase != null));
        }



        /// <summary>
        /// Static, so the host set through IPlugBI.Host is shared by every instance and is what the
        /// static LogError reports to.
        /// </summary>
        private static IHostBI m_objHost = null;
        /// <summary>
        /// Current comms settings: filled by ReadConfigParams, replaced in ApplyProperties, and
        /// passed by ref to the Program, Readback and AutoCal form constructors.
        /// </summary>
        private SerialPortSettings m_objSerialPortSettings;
        private ModemPortSettings  m_objModemPortSettings;
        private enCommsSettings    m_enCommsSetting;
        private bool               m_blnAlarmReceive = false;

        /// <summary>
        /// Defaults used when the config file has no CommPort or Modem entry.
        /// </summary>
        private byte m_bytCommPort = 1;
        private string m_strDeviceName = "";
        private DataBase m_objDataBase;


        public bool AlarmReceive
        {
            get 
            { 
                return m_blnAlarmReceive; 
            }
            set 
            { 
                m_blnAlarmReceive = value; 
            }
        }


        #endregion private


        #region Forms


        /// <summary>
        /// Each form property asks the host for the live form with that ID on every read; the as
        /// cast gives null when the host returns no form or one of another type, which the null
        /// checks elsewhere rely on.
        /// </summary>
        public ProgramForm frmProgram
        {
            get
            {
                return Host.GetPlugInForm(this, (int)FormID.Program) as ProgramForm;
            }
        }

        public ReadbackForm frmReadback
        {
            get
            {
                return Host.GetPlugInForm(this, (int)FormID.Readback) as ReadbackForm;
            }
        }

        public AutoCalForm frmAutoCal
        {
            get
            {
                return Host.GetPlugInForm(this, (int)FormID.AutoCal) as AutoCalForm;
            }
        }

        public ReadSiteSelection frmReadSite
        {
            get
            {
                return Host.GetPlugInForm(this, (int)FormID.ReadSite) as ReadSiteSelection;
            }
        }

        /// <summary>
        /// Reads the explicit interface property, which returns the static host field.
        /// </summary>
        private IHostBI Host
        {
            get
            {
                return ((IPlugBI)this).Host;
            }
        }
        #endregion Forms


        #endregion Class Declarations


        #region Constructor/Dispose ===================================================

        /// <summary>
        /// Loads the settings first so Init, the property page and the forms start from config
        /// values; a failure is only reported through LogError, leaving the fields as far as
        /// loading had got.
        /// </summary>
        public CLPrimeLog()
        {
            try
            {
                ReadConfigParams();
            }
            catch (Exception exception)
            {
                LogError(this, exception);
            }
        }


        #endregion Constructor


        #region IPlugBI Interface Members ======================================================

        #region Identity

        /// <summary>
        /// Well-known name of this plug-in.
        /// </summary>
        string IPlugBI.PlugID
        {
            get 
            { 
                return PrimeLogConfig.LOGGER_FAMILY;
            }
        }

        /// <summary>
        /// Friendly name of this plug-in.
        /// </summary>
        string IPlugBI.Name
        {
            get 
            { 
                return PrimeLogConfig.LOGGER_FAMILY;
            }
        }

        /// <summary>
        /// Friendly version number of this plug-in.
        /// </summary>
        string IPlugBI.Version
        {
            get 
            { 
                return "1.00.00";
            }
        }

        #endregion


        #region Properties

        /// <summary>
        /// Invokes the host application for standard host services.
        /// </summary>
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

        #endregion Properties

        #region Methods =====================================================

        /// <summary>
        /// Answers false for every action string.
        /// </summary>
        bool IPlugBI.Support(string strAction)
        {
            return false;
        }

        /// <summary>
        /// Dispatches host commands by name; a case returns true only when it handled the command
        /// for this family, and every other path ends at the final return false.
        /// </summary>
        bool IPlugBI.Exec(PlugCmd a_objPlugCommand)
        {
            PWObject pw;
            string strLoggerName;

            switch (a_objPlugCommand.Cmd)
            {
                case "getstandbytimes":

                    // check we are returning the standby times for a site of this logger family
                    pw = a_objPlugCommand.ArgIn as PWObject;

                    // The associated site is cast to PWObject; for a PrimeLog site ArgOut is set
                    // to null and true is returned, while other families fall through to false.
                    PWObject dl = (PWObject)pw.GetAssociatedSite();
                    if (dl.LoggerFamily == PrimeLogConfig.LOGGER_FAMILY)
                    {
                        a_objPlugCommand.ArgOut = null;
                        return true;

                    }
                    break;

                case "getloggerconfig":

                    // check the logger family type - if it is this logger family
                    // then return an instance of its config object
                    strLoggerName = a_objPlugCommand.ArgIn as string;
                    // A null or non-string argument, or another family name, leaves ArgOut
                    // untouched and returns false; a match hands back a new PrimeLogConfig each
                    // time.
                    if (strLoggerName != null) 
                    {
                        if (strLoggerName == PrimeLogConfig.LOGGER_FAMILY)
                        {
                            PrimeLogConfig objConfig = new PrimeLogConfig();

                            a_objPlugCommand.ArgOut = objConfig;
                            return true;
                        }
                    }

                    break;

				case "remotedatabase":
					// Keeps the server in the static field and registers this object, whose
					// IRemoteDatabaseClient members are at the end of the class.
					IRemoteDatabaseServer rds = a_objPlugCommand.ArgIn as IRemoteDatabaseServer;
					if(rds != null)
					{
						m_RemoteDatabase = rds;
						m_RemoteDatabase.Register(this);
						return true;
					}
					break;

				case "newsiteavailable":
					// Reports the family name unconditionally, so this command is always answered
					// with true.
					a_objPlugCommand.ArgOut = PrimeLogConfig.LOGGER_FAMILY;
					return true;

				case "createnewsite":
					// Only the first list element is read, as the family name; on a match the
					// Program form is created, and the case then breaks to the final return false.
					ArrayList args = a_objPlugCommand.ArgIn as ArrayList;
					if(args != null)
					{
						string loggerFamily = args[0].ToString();
						if(loggerFamily.Equals(PrimeLogConfig.LOGGER_FAMILY))
						{
							m_objHost.CreatePlugInForm(this,(int)FormID.Program);
						}
					}
					break;
            }
            return false;
        }

        /// <summary>
        /// Pushes the loaded settings to PWAutoDial in the order modem, serial, alarm receive,
        /// comms mode, sets AutoCal's menu state, then takes the host database used by the Readback
        /// and site-selection forms.
        /// </summary>
        void IPlugBI.Init()
        {
            try
            {
                PlugCmd objPlugCommand = new PlugCmd(this, "PWAutoDial", "setmodemportsettings" , m_objModemPortSettings);
                m_objHost.Execute(objPlugCommand);

                objPlugCommand = new PlugCmd(this, "PWAutoDial", "setserialportsettings", m_objSerialPortSettings);
                m_objHost.Execute(objPlugCommand);
            
                // AutoCal is enabled only for serial comms; m_objAutoCal is created by the
                // MenuItems getter, so if the host has not read the menus yet this throws into the
                // catch below.
                if (m_enCommsSetting == enCommsSettings.Modem)
                {
                    m_objAutoCal.Enabled = false;
                }
                else
                {
                    m_objAutoCal.Enabled = true;
                }

                objPlugCommand = new PlugCmd(this, "PWAutoDial", "setalarmreceive", m_blnAlarmReceive);
                m_objHost.Execute(objPlugCommand);

                objPlugCommand = new PlugCmd(this, "PWAutoDial", "setcommssettings", m_enCommsSetting);
                m_objHost.Execute(objPlugCommand);

                HostAppInfo objHAppInfo = m_objHost.GetAppInfo();
                // Null when the host's database is not a DataBase; CreateForm and the Readback
                // handler pass this value on.
                m_objDataBase = objHAppInfo.Database as DataBase;

            }
            catch (Exception exception)
            {
                // Shows whether the host was set and the stack trace, not the exception message.
                MessageBox.Show(string.Format("Init Error!\r\nHost = {0}\r\nError = {1}",
                                                        m_objHost == null ? "null" : "not null", 
                                                        exception.StackTrace));
            }
        }

        void IPlugBI.Term()
        {
        }

        /// <summary>
        /// Called back by the host for a FormID value; any other ID returns null.
        /// </summary>
        IPlugInForm IPlugBI.CreateForm(int iPlugInFormID, object objData)
        {
            IPlugInForm pif = null;

            switch (iPlugInFormID)
            {
                case (int)FormID.Program:
                    // The settings fields are passed by ref, so the form constructor can assign
                    // them.
                    pif = new ProgramForm(this , ref m_objSerialPortSettings, ref m_objModemPortSettings, m_enCommsSetting );
                    ProgramForm frmProgram = pif as ProgramForm;
                    frmProgram.Initialise(this, m_objHost)	;
                    break;

                case (int)FormID.Readback:
                    pif = new ReadbackForm(this , ref m_objSerialPortSettings, ref m_objModemPortSettings, m_enCommsSetting);
                    ReadbackForm frmReadback = pif as ReadbackForm;
                    frmReadback.Initialise(this, m_objHost, m_objDataBase)	;
                    break;

                case (int)FormID.AutoCal:
                    // AutoCal receives only the serial settings and the comms mode.
                    pif = new AutoCalForm(this , ref m_objSerialPortSettings, m_enCommsSetting);
                    break;

                case (int)FormID.ReadSite:
                    // objData is the DataBase passed by the Readback handler in modem mode;
                    // anything else reaches the form as null.
                    pif = new ReadSiteSelection(this, objData as DataBase, false);
                    break;

            }

            return pif;
        }


        #endregion Methods


        #region Panels


        /// <summary>
        /// No status bar panels or toolbars are contributed.
        /// </summary>
        PWStatusBarPanel[] IPlugBI.StatusBarPanels
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Toolbars
        PWToolBar[] IPlugBI.ToolBars
        {
            get 
            { 
                return null;
            }
        }
        #endregion ToolBars

        #region Menus
        /// <summary>
        /// Builds a new set of items on every read, each under the srPrimeLog parent text, and
        /// overwrites the static fields so later Enabled changes hit the newest set; the "-" item
        /// is a separator with no handler.
        /// </summary>
        PWMenuItem[] IPlugBI.MenuItems
        {
            get
            {
                // create the program menu item
                m_objProgram = new PWMenuItem(resourceManager.GetString("srProgram"), resourceManager.GetString("srPrimeLog") , this );
                m_objProgram.Click += new EventHandler(mnuPrimeLogProgram);

                // create the readback menu item
                m_objReadback = new PWMenuItem(resourceManager.GetString("srReadback"), resourceManager.GetString("srPrimeLog") , this );
                m_objReadback.Click += new EventHandler(mnuPrimeLogReadback);

                // create the autocal menu item
                m_objAutoCal = new PWMenuItem(resourceManager.GetString("srPresAutocal") + "...", resourceManager.GetString("srPrimeLog") , this );
                m_objAutoCal.Click += new EventHandler(mnuPrimeLogAutocal);

                //create seperator
                PWMenuItem frm3 = new PWMenuItem("-", resourceManager.GetString("srPrimeLog") , this );

                // create the restore to factory settings
                m_mniReset = new PWMenuItem(resourceManager.GetString("srReset"), resourceManager.GetString("srPrimeLog") , this );
                m_mniReset.Click += new EventHandler(m_mniReset_Click);

                return new PWMenuItem[] {m_objProgram, m_objReadback, m_objAutoCal, frm3, m_mniReset};
            }
        }
        #endregion Menus

        #region ContextMenus

        PWContextMenuItem[] IPlugBI.ContextMenuItems(string a_strLoggerName, PWObject objPWObject)
        {

            // Only PrimeLog sites get a context menu: one Program item for Site objects, whose
            // handler loads that site into the Program form; any other family gets null.
            if (a_strLoggerName == PrimeLogConfig.LOGGER_FAMILY)
            {
                PWContextMenuItem[] ipcmi = new PWContextMenuItem[1];

                /****************************/
                /* Begin ContextMenu Item   */
                /****************************/
				ipcmi[0] = new PWContextMenuItem(resourceManager.GetString("srProgram"), ObjectType.Site, this, new PWContextMenuClickedEventHandler(ProgramContextLocal_Click));

                /**************************/
                /* End ContextMenu Item   */
                /**************************/

                return ipcmi;
            }

            return null;

        }
        #endregion ContextMenus

        #region Property Pages

        PWTabPage[] IPlugBI.PropertyPages
        {
            get
            {
                // Reloads the settings from the config file each time the tab is requested, so it
                // shows saved values; Enum.Parse throws if the stored CommSettings text matches no
                // enCommsSettings name.
                ConfigFile objConfigFile = new ConfigFile();
                m_bytCommPort = objConfigFile.GetByte(PrimeLogConfig.LOGGER_FAMILY, "CommPort", m_bytCommPort);
                m_strDeviceName = objConfigFile.GetString(PrimeLogConfig.LOGGER_FAMILY, "Modem", m_strDeviceName);
                m_enCommsSetting = (enCommsSettings)Enum.Parse(typeof(enCommsSettings), objConfigFile.GetString(PrimeLogConfig.LOGGER_FAMILY, "CommSettings", m_enCommsSetting.ToString()));
                m_blnAlarmReceive = objConfigFile.GetBoolean("PrimeLog" , "AlarmReceive", m_blnAlarmReceive);

                // Only the port number is copied into the existing serial settings; the modem
                // settings object is used as it stands.
                m_objSerialPortSettings.Port = m_bytCommPort;

                return new PWTabPage[]
                {
                    new PWTabPage(resourceManager.GetString("srPrimeLog"), this, new ModemSetupControl(m_blnAlarmReceive, m_enCommsSetting, m_objModemPortSettings, m_objSerialPortSettings))
                };
            }
        }

        /// <summary>
        /// Applies the tab: takes new settings from the control, sets AutoCal's menu state, sends
        /// the settings to PWAutoDial and asks it to initialise, saves them to the config file,
        /// then updates any open Program or Readback form.
        /// </summary>
        void IPlugBI.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
            bool blnOldAlarmReceive = m_blnAlarmReceive;
            PlugCmd objPlugCommand = null;

            ConfigFile m_objConfigFile = new ConfigFile();

            // The cast throws if the tab's control is not the ModemSetupControl built in
            // PropertyPages.
            ModemSetupControl objModemControl = (ModemSetupControl)e.PWTabPageControl.PropertyPageControl;

            // Get the serial settings
            m_objSerialPortSettings = objModemControl.GetNewSerialSettings();
            m_objModemPortSettings  = objModemControl.GetNewModemSettings();

            // The control reports a flag: true selects Modem, false selects Serial.
            m_enCommsSetting = objModemControl.GetModemSettings() ? enCommsSettings.Modem : enCommsSettings.Serial;

            if (m_enCommsSetting == enCommsSettings.Modem)
            {
                m_objAutoCal.Enabled = false;
            }
            else
            {
                m_objAutoCal.Enabled = true;
            }

            m_blnAlarmReceive = objModemControl.AlarmReceive;

            // Alarm receive is only resent when it changed, while the other settings and
            // initialiseautodial are sent on every apply.
            if (blnOldAlarmReceive != m_blnAlarmReceive)
            {
                objPlugCommand = new PlugCmd(this, "PWAutoDial", "setalarmreceive", m_blnAlarmReceive);
                m_objHost.Execute(objPlugCommand);
            }

            // send the modem settings to autodial
            objPlugCommand = new PlugCmd(this, "PWAutoDial", "setmodemportsettings", m_objModemPortSettings );
            m_objHost.Execute(objPlugCommand);

            // send the serial settings to autodial
            objPlugCommand = new PlugCmd(this, "PWAutoDial", "setserialportsettings", m_objSerialPortSettings);
            m_objHost.Execute(objPlugCommand);

            objPlugCommand = new PlugCmd(this, "PWAutoDial", "setcommssettings", m_enCommsSetting);
            m_objHost.Execute(objPlugCommand);

            // initialise autodial
            objPlugCommand = new PlugCmd(this, "PWAutoDial", "initialiseautodial", m_blnAlarmReceive );
            m_objHost.Execute(objPlugCommand);
            

            // save the settings
            m_objConfigFile.SetByte(PrimeLogConfig.LOGGER_FAMILY, "CommPort", m_objSerialPortSettings.Port);
            m_objConfigFile.SetString(PrimeLogConfig.LOGGER_FAMILY, "Modem", m_objModemPortSettings.DeviceName);
            m_objConfigFile.SetString(PrimeLogConfig.LOGGER_FAMILY, "CommSettings", m_enCommsSetting.ToString());
            m_objConfigFile.SetBoolean(PrimeLogConfig.LOGGER_FAMILY, "AlarmReceive", m_blnAlarmReceive);

            // if the forms are open then we need to update them
            if( frmProgram != null )
            {
				frmProgram.UpdateCommsSettings( m_objSerialPortSettings, m_objModemPortSettings );
            }

            if (frmReadback != null)
            {
                frmReadback.UpdateCommsSettings( m_objSerialPortSettings, m_objModemPortSettings );
            }
        }

        #endregion Property Pages

        #endregion IPlugBI Interface Members


        #region Private methods

        private void Program()
        {
            CreateProgramFrm();
        }

        /// <summary>
        /// Used by the remote database path: opens the Program form, then fills a new
        /// PrimeLogConfig from the XML and loads it only if the form exists.
        /// </summary>
        private void Program(XmlDocument xmlDoc)
        {
            CreateProgramFrm();


            // if the program form was opened then load the config
            if (frmProgram != null)
            {
                PrimeLogConfig lc = new PrimeLogConfig();
                lc.LoadXMLData(xmlDoc);
                frmProgram.LoadConfig(lc);
            }
        }

        /// <summary>
        /// Context-menu path; a null site does nothing, otherwise the Readback and AutoCal menus
        /// are disabled before the form is created and loaded from the site.
        /// </summary>
        private void Program(PWObject pw )
        {
            if (pw != null)
            {
                m_objReadback.Enabled = false;
                m_objAutoCal.Enabled = false;

                LastFormCreated = FormID.Program;

                CreateProgramFrm();

                // if the program form was opened then load the config
                if (frmProgram != null)
                {
                    frmProgram.LoadConfig(pw);
                }
            }
        }


        /// <summary>
        /// Asks the host for the Program form; only when it exists is an open Readback form passed
        /// to SetLogger and closed, and an open AutoCal form closed, so the Program form ends up
        /// alone.
        /// </summary>
        private void CreateProgramFrm()
        {
            m_objHost.CreatePlugInForm(this, (int) FormID.Program);

            // if the program form was opened then close the readback form
            if (frmProgram != null)
            {
                if (frmReadback != null)
                {
                    frmProgram.SetLogger(frmReadback);
                    frmReadback.Close();
                }

                if (frmAutoCal != null)
                {
                    frmAutoCal.Close();
                }
            }
        }


        /// <summary>
        /// Factory reset: after Yes, a marquee progress form is shown modally over the main form
        /// while ResetThread talks to the logger; ShowDialog blocks until a callback closes the
        /// form, which is disposed afterwards.
        /// </summary>
        private void m_mniReset_Click(object sender, EventArgs e)
        {
            DialogResult drslt = MessageBox.Show(resourceManager.GetString("srResetMessage"),
                                                    resourceManager.GetString("srPrimeLog"),
                                                    MessageBoxButtons.YesNo,
                                                    MessageBoxIcon.Warning);

            if (drslt == DialogResult.Yes)
            {

                ProgressForm frm = new ProgressForm();

                frm.Text = resourceManager.GetString("srPrimeLog");
                frm.SetTextAndLength(resourceManager.GetString("srReset"), true);
                frm.UpdateNameOfFile(resourceManager.GetString("srPrimeLog"));
                frm.ShowMarquee() ;

                // These handlers are added on every confirmed reset. The callback that runs removes
                // both on the UI thread.
                ResetComplete += new ResetCompleteCallback( CLPrimeLog_ResetComplete );
                ResetFailed += new ResetFailedCallback( CLPrimeLog_ResetFailed );


                // The progress form is the thread argument so the callbacks can close it.
                Thread thrd = new Thread(new ParameterizedThreadStart(ResetThread));


                thrd.Start(frm); //start the thread

                frm.ShowDialog(m_objHost.MainForm);
                frm.Dispose();


            }
       }

        private void CLPrimeLog_ResetFailed(string message, ProgressForm frm)
        {
            // Runs first on the worker thread; BeginInvoke requeues the same method on the main
            // form's thread, where InvokeRequired is false and the second branch runs.
            if (m_objHost.MainForm.InvokeRequired)
            {
                m_objHost.MainForm.BeginInvoke(new ResetFailedCallback(CLPrimeLog_ResetFailed), new object[] { message, frm });
            }
            else
            {
                // Both handlers are removed here, so the next confirmed reset starts with a single
                // pair again.
                ResetFailed -= new ResetFailedCallback(CLPrimeLog_ResetFailed);
                ResetComplete -= new ResetCompleteCallback(CLPrimeLog_ResetComplete);
                // close progress form, also when it is not shown yet
                frm.CloseEx();

                MessageBox.Show(m_objHost.MainForm, message);
            }

        }

        private void CLPrimeLog_ResetComplete(ProgressForm frm)
        {
            if (m_objHost.MainForm.InvokeRequired)
            {
                m_objHost.MainForm.BeginInvoke(new ResetCompleteCallback(CLPrimeLog_ResetComplete), new object[] { frm });
            }
            else
            {
                ResetComplete -= new ResetCompleteCallback(CLPrimeLog_ResetComplete);
                ResetFailed -= new ResetFailedCallback(CLPrimeLog_ResetFailed);
                // close progress form, also when it is not shown yet
                frm.CloseEx();
            }

        }

        
        /// <summary>
        /// Private events raised only by ResetThread, on the worker thread, which is why their
        /// handlers marshal to the UI thread.
        /// </summary>
        private delegate void ResetFailedCallback(string message, ProgressForm frm);

        private event ResetFailedCallback ResetFailed;

        private delegate void ResetCompleteCallback(ProgressForm frm);

        private event ResetCompleteCallback ResetComplete;


        /// <summary>
        /// Worker-thread body; frm is the progress form passed to Start.
        /// </summary>
        private void ResetThread(object frm)
        {
            try
            {
                Logger objLogger = null;
                // Serial mode uses the serial settings; any other mode uses the modem settings.
                if (m_enCommsSetting == enCommsSettings.Serial )
                {
                    objLogger = new Logger(m_objSerialPortSettings);
                }
                else
                {
                    objLogger = new Logger(m_objModemPortSettings);
                }

                enComms enRslt = objLogger.FactoryReset();

                if (enRslt == enComms.Fail)
                {
                    ResetFailed(resourceManager.GetString("srResetFailed"), frm as ProgressForm);
                }
                else
                {
                    // For any result other than Fail, waits 5000 ms before reporting success,
                    // keeping the progress form up at least that long after the reset call
                    // returns.
                    Thread.Sleep(5000);
                    ResetComplete(frm as ProgressForm);
                }


            }
            catch(Exception exception )
            {
                // Any exception, including one from building the Logger, is logged with its inner
                // exception and then reported as the same failure message.
                ApplicationLog.Instance.Message(DateTime.Now, "Warning", exception.Message);
                if (exception.InnerException != null)
                {
                    ApplicationLog.Instance.Message(DateTime.Now, "Warning", exception.InnerException.ToString());
                }

                ResetFailed(resourceManager.GetString("srResetFailed"), frm as ProgressForm);
            }
        }



        #region Event Handlers


        /// <summary>
        /// Load the program form
        /// </summary>
        private void mnuPrimeLogProgram(object sender, EventArgs e)
        {
            // The form is only opened when the sender is a PWMenuItem.
            PWMenuItem mnuProgram = sender as PWMenuItem;

            if (mnuProgram != null)
            {
                Program();
            }
        }

        private void ProgramContextLocal_Click(object sender, PWContextMenuClickedEventArgs e)
        {
            Program(e.PWObject);
        }

        /// <summary>
        /// Load the readback form
        /// </summary>
        /// 
        private void mnuPrimeLogReadback(object sender, EventArgs e)
        {
            // Program and AutoCal menus are disabled before the sender is checked, so they end up
            // disabled even when nothing opens.
            m_objProgram.Enabled = false;
            m_objAutoCal.Enabled = false;

            LastFormCreated = FormID.Readback;

            PWMenuItem mnuReadback = sender as PWMenuItem;

            if (mnuReadback != null)
            {
                // In modem mode the site-selection form opens with the host database instead of
                // the Readback form, and any open Program or AutoCal form stays open.
                if (m_enCommsSetting == enCommsSettings.Modem)
                {
                    m_objHost.CreatePlugInForm(this, (int)FormID.ReadSite, m_objDataBase );
                }
                else
                {
                    m_objHost.CreatePlugInForm(this, (int)FormID.Readback);

                    if (frmProgram != null)
                    {
                        // The open Program form is passed to the new Readback form's SetLogger
                        // before it is closed.
                        frmReadback.SetLogger(frmProgram);
                        frmProgram.Close();
                    }

                    if (frmAutoCal != null)
                    {
                        frmAutoCal.Close();
                    }
                }

            }
        }

        /// <summary>
        /// Load the autocal form
        /// </summary>
        private void mnuPrimeLogAutocal(object sender, EventArgs e)
        {
            // Disables the Program and Readback menus, opens AutoCal and closes the other two
            // forms, with no SetLogger hand-over.
            m_objProgram.Enabled = false;
            m_objReadback.Enabled = false;

            PWMenuItem mnuAutoCal = sender as PWMenuItem;

            if (mnuAutoCal != null)
            {
                m_objHost.CreatePlugInForm(this, (int) FormID.AutoCal);

                if (frmProgram != null)
                {
                    frmProgram.Close();
                }

                if (frmReadback != null)
                {
                    frmReadback.Close();
                }
            }
        }

        #endregion




        /// <summary>
        /// convert a double to a string with at least 1 decimal place. This overcomes an issue with locales not displaying
        /// round numbers with decimal.
        /// </summary>
        /// <param name="dValue"></param>
        /// <returns></returns>
        private string ConvertDoubleWithAtLeast1DecimalPlace(double dValue)
        {
            // Example: 2.0 formats as "2", which has no separator, so "F1" gives "2.0" ("2,0"
            // under a comma culture); 0.3 formats as "0.3" and is kept as is.
            string strValue = dValue.ToString();

                        //Get the decimal separator for the current locale.
            char chrDecimalSeparator = (char)Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];

            // The separator searched for is the first character of the current culture's currency
            // decimal separator.
            if (strValue.IndexOf(chrDecimalSeparator) < 0)
            {
                strValue = dValue.ToString("F1");
            }

            return strValue;
        }

        /// <summary>
        /// Read the configuration settings from the configuration file
        /// </summary>
        private void ReadConfigParams()
        {
            // Reads port, modem name, comms mode and alarm receive, each falling back to the
            // current field value when the entry is missing.
            ConfigFile objConfigFile = new ConfigFile();
            m_bytCommPort = objConfigFile.GetByte(PrimeLogConfig.LOGGER_FAMILY, "CommPort", m_bytCommPort);
            m_strDeviceName = objConfigFile.GetString(PrimeLogConfig.LOGGER_FAMILY , "Modem", m_strDeviceName);
            // Enum.Parse throws on unknown text; the constructor catches it and reports through
            // LogError.
            m_enCommsSetting = (enCommsSettings)Enum.Parse(typeof(enCommsSettings), objConfigFile.GetString(PrimeLogConfig.LOGGER_FAMILY, "CommSettings", m_enCommsSetting.ToString()));
            m_blnAlarmReceive = objConfigFile.GetBoolean(PrimeLogConfig.LOGGER_FAMILY, "AlarmReceive", m_blnAlarmReceive);
            // Serial settings are fixed at 19200 baud, no parity, 8 data bits, one stop bit and no
            // flow control; only the port comes from config.
            m_objSerialPortSettings = new SerialPortSettings(m_bytCommPort, BaudRate.Baud19200, Parity.None, 8, StopBits.One, FlowControl.None);

            m_objModemPortSettings = new ModemPortSettings();
            m_objModemPortSettings.DeviceName = m_strDeviceName;

            ModemPort m_objModemPort = new ModemPort();
            // The static ModemPort.Lines collection is scanned after this call; the first valid
            // line named like the configured device becomes CurrentLine, and none matching leaves
            // CurrentLine as it was.
            ModemPort.NumberOfDevices();

            foreach( Line line in ModemPort.Lines )
            {
                if (line.LineValid && line.LineName == m_strDeviceName)
                {
                    m_objModemPortSettings.CurrentLine = line;
                    break;
                }
            }

            // read the chlorine settings from the config file. If they don't exist then write the default values into the collection.
            if (objConfigFile.AttributeExists(CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION, "spanV") == false)
            {
                // Each default is written only when its attribute is absent, so values already in
                // the file are kept; they are stored as text with at least one decimal place.
                objConfigFile.SetString(CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION, "spanV", ConvertDoubleWithAtLeast1DecimalPlace(0.3));
            }

            if (objConfigFile.AttributeExists(CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION, "defaultOffsetV") == false)
            {
                objConfigFile.SetString(CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION, "defaultOffsetV", ConvertDoubleWithAtLeast1DecimalPlace(0.045));
            }

            if (objConfigFile.AttributeExists(CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION, "defaultOffsetMgL") == false)
            {
                objConfigFile.SetString(CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION, "defaultOffsetMgL", ConvertDoubleWithAtLeast1DecimalPlace(0.15));
            }

            if (objConfigFile.AttributeExists(CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION, "gain") == false)
            {
                objConfigFile.SetString(CHLORINE_CALIBRATION_SETTINGS_CONFIG_SECTION, "gain", ConvertDoubleWithAtLeast1DecimalPlace(2.0));
            }
        }

        #endregion Private methods


        #region Public methods

        /// <summary>
        /// Static so any code can report without an instance; builds one message from the parent's
        /// ToString, the exception message, the throwing type and method, the source and the
        /// exception type.
        /// </summary>
        public static void LogError(object parent, Exception ex)
        {
            try
            {
                string strMessage = "";
                string strStackTrace = ex.StackTrace;

                if (parent != null)
                {
                    strMessage = parent.ToString() + ": " + ex.Message;
                }
                else
                {
                    strMessage = ex.Message;
                }

                strMessage += " " + ex.TargetSite.ReflectedType.Name + "." + ex.TargetSite.Name + "; ";

                strMessage += ex.Source + " ";
                strMessage += ex.GetType().ToString() + " ";

                // Walks the chain: each inner message goes on a new line and each stack trace is
                // appended to the combined trace, which follows the message after a blank line.
                while (ex.InnerException != null)
                {
                    ex = ex.InnerException;

                    strMessage += "\r\n" + ex.Message;
                    strStackTrace += ex.StackTrace;
                }

                if (m_objHost != null)
                {
                    m_objHost.ErrorMessage(true, strMessage + "\r\n\r\n" + strStackTrace);
                }
                else
                {
                    // Without a host, only a fixed warning reaches the application log; the
                    // exception text is not recorded.
                    ApplicationLog.Instance.Message(DateTime.Now, "Warning", "Host application has not initialised");
                }
            }
            catch (Exception e)
            {
                // Any failure while building or sending the report shows a message box with both
                // stack traces; by then ex may already point at an inner exception.
                MessageBox.Show(string.Format("PrimeLog Log Error!\r\n m_objhost = {0}\r\n Parent = {1}\r\n original exception = {2}\r\n this exception = {3}",
                                                        m_objHost == null ? "null" : "not null",
                                                        parent == null ? "null" : "not null",
                                                        ex.StackTrace,
                                                        e.StackTrace));

            }
        }

        #endregion Public methods


              #region IRemoteDatabaseClient Members

		/// <summary>
		/// Family name this client reports to the remote database server.
		/// </summary>
		public string LoggerFamily
		{
			get
			{
				return PrimeLogConfig.LOGGER_FAMILY;
			}
		}

		/// <summary>
		/// programLocal is not read; the document goes through the XML Program overload and true is
		/// returned whether or not the form opened.
		/// </summary>
		public bool Program(XmlDocument doc, bool programLocal)
		{
			Program(doc);
            return true;
		}

        public bool Readback(XmlDocument doc, bool programLocal)
        {
            CommonLib.ModelessMessageBox.Show("Not implemented");
            return false;
        }

		#endregion

    }
}
