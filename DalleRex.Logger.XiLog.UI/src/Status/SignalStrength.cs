/*
 * Wraps the SMS signal-strength test control as a site-status page. Run configures the base test
 * once, passing the logger, the serial settings when connected by serial, and the site phone
 * number, then starts it. When the base raises its completion event, the page optionally requests
 * results and disconnects the logger. It then hands the measured strength to the hosting
 * site-status form. m_TestComplete gates ShowResult so that results are requested only between
 * tests.
 */
using System;
using Valmebex.Logger;
using Valmebex.Logger.SMS;
using Valmebex.SerialComms;
using Valmebex.Utilities;
using PlugInDev=DalleRex.Logger.XiLog.UI;
using DalleRex.Logger.XiLog.UI;
using DalleRex.Logger.XiLog.UI.Interfaces;
using System.Windows.Forms;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;

namespace DalleRex.Logger.XiLog.UI.Status {
    public class SignalStrength : Valmebex.Logger.SMS.SignalStrengthTestControl, IStatus, IManageDevice {

        private bool m_SaveRemote;
        private XiLogLogger m_Logger;
        private XiLogProperties m_Properties;
        private object  m_parentObject;
        private XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;
        private System.ComponentModel.Container components = null;
        private bool m_Init;
        /// <summary>
        /// Starts true so ShowResult works before any Run; Run clears it, and only the completion
        /// handler sets it back.
        /// </summary>
        private bool m_TestComplete = true;

        public SignalStrength()
        {
            InitializeComponent();
            this.Text = XiLogRes.GetResourceString("srSignalStrength");
            evtTestComplete += new TestComplete(SignalStrength_evtTestComplete);
        }

        /// <summary>
        /// Gives the base test 10000 ms, that is ten seconds.
        /// </summary>
        protected override int GetResultsDelayMs(){
            return 10000;
        }

        #region "Public Properties"
        
        public bool SaveRemote{
            get{ return m_SaveRemote;}
            set{m_SaveRemote = value;}
        }
        
        public XiLogLogger Logger{
            get{ return m_Logger; }
            set{ m_Logger = value; }
        }
        public XiLogProperties Properties{
            get{ return m_Properties; }
            set{ m_Properties = value; }
        }
        public bool IsSerialOnly{
            get{ return false; }
        }

        public object ParentObject {
            get { return m_parentObject; }
            set { m_parentObject = value; }
        }
        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode {
            get { return m_ConnectionMode; }
            set { m_ConnectionMode = value; }
        }

        #endregion

        #region "Get Site Status ManageDevice Events"
        public void Upload(){}
        public void PostInit() { }
        /// <summary>
        /// If Init or Start throws, the error is logged and m_TestComplete stays false, so
        /// ShowResult does nothing until a later test completes.
        /// </summary>
        public void Run(){
            try{
                m_TestComplete = false;
                Init();
                base.Start();
            }catch(Exception ex){
                XiLogLoggerPlugIn.LogError(this, ex);
            }
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalStrength));
            this.SuspendLayout();
            // 
            // SignalStrength
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Font = null;
            this.Name = "SignalStrength";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Configures the base only on the first call; later changes to Logger, ConnectionMode or
        /// PhoneNumber are not passed on. Outside serial mode the base receives null serial
        /// settings.
        /// </summary>
        private void Init(){
            if(!m_Init){
                SerialPortSettings spSettings = null;
                if (ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Serial) {
                    spSettings = this.Logger.SerialPort.Settings;
                }
                base.Init(this.Logger, spSettings, Properties.PhoneNumber);
                m_Init = true;
            }    
        }

        public void ShowResult() {
            if (m_TestComplete) {
                Init();
                base.SendGetResultCommand(false);
            }
        }

        /// <summary>
        /// The logger is disconnected in every case. m_TestComplete returns to true only when
        /// ParentObject is set and ParentForm is an XiLogLoggerSiteStatus; otherwise ShowResult
        /// stays blocked.
        /// </summary>
        private void SignalStrength_evtTestComplete(bool a_blnGetResults){
            if(a_blnGetResults){
                base.SendGetResultCommand(true);
            }
            XiLogLoggerPlugIn.Disconnect(this.Logger);
            if (ParentObject != null) {
                XiLogLoggerSiteStatus frm = base.ParentForm as XiLogLoggerSiteStatus;
                if (frm != null) {
                    frm.SignalStrength = this.SignalStrength;
                    m_TestComplete = true;
                }
            }
        }
    }
}
