/*
 * Lets the user choose which readings to request from a logger (logger information, current
 * values, total flow and clock) and shows the replies in a separate values window. On load it
 * gives the window to the hosting form, attaches four reply handlers to the logger once, and
 * resets Properties. Run connects, sends a request for each checked box, disables that box until
 * its reply, records which sections to show, and disconnects. Each reply handler moves onto the
 * control's thread, stores the data in Properties, refreshes the window, re-enables its box and
 * calls ShowResult. Dispose detaches the handlers.
 */
using System;
using DalleRex.Logger.XiLog.UI.Interfaces;
using XiLogLoggerPlugIn = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.Text;

using DalleRex.Logger.XiLog.UI.Program;
namespace DalleRex.Logger.XiLog.UI.Status
{
    public class CurrentValues : System.Windows.Forms.UserControl, IStatus, IManageDevice
    {
        //* CONSTRUCTOR _____________________________________
		public CurrentValues()
		{
			///
            /// REQUIRED FOR WINDOWS.FORMS DESIGNER SUPPORT
            ///
            InitializeComponent();
            this.Text = Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srCurrentValues");
        }

        #region class data

        /// <summary>
        /// One values window is created with the control and reused for every request; ShowResult
        /// shows it and the reply handlers refresh it.
        /// </summary>
        private CurrentValuesFrm m_ValuesForm   = new CurrentValuesFrm();
        /// <summary>
        /// Set once SetupEvents has attached the four reply handlers, so later loads do not attach
        /// them again.
        /// </summary>
        private bool m_EventsSetup              = false;

        private System.Windows.Forms.CheckBox m_cbLoggerInfo;
        private System.Windows.Forms.CheckBox m_cbCurrentValues;
        private System.Windows.Forms.CheckBox m_cbClock;
        private System.Windows.Forms.CheckBox m_cbTotalFlow;
        private System.Windows.Forms.Panel m_pnlValues;

		///
		/// REQUIRED FOR DESIGNER SUPPORT
		///
		private System.ComponentModel.Container components;
        private bool m_SaveRemote               = false;
        private Valmebex.Logger.XiLog.HW.XiLogLogger m_Logger;
        private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_Properties;
        private object m_parentObject;
        private Button m_btnReset;
        private XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;

        /// <summary>
        /// The handler delegates are kept so UnSetupEvents can remove the same instances that
        /// SetupEvents added.
        /// </summary>
        private Valmebex.Logger.Text.LoggerInformationResponseReceivedHandler m_hLI;
        private Valmebex.Logger.Text.LoggerDateTimeResponseReceivedHandler m_hDT;
        private Valmebex.Logger.XiLog.HW.Args.LoggerCurrentValuesResponseReceivedHandler m_hCV;
        private Valmebex.Logger.XiLog.HW.Args.FlowTotalResponseReceivedHandler m_hFT;
        #endregion

		///
		/// CLEAN UP ANY RESOURCES BEING USED.
		///
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
                // Reply handlers are detached before the components are disposed, so the logger no
                // longer holds this control's handlers.
                UnSetupEvents();
                if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Use only by SMS

        public bool SaveRemote
        {
            get { return m_SaveRemote; }
            set { m_SaveRemote = value; }
        }
		#endregion

		#region Interface Implentation

        public XiLogLogger Logger
        {
            get
            {
                return m_Logger;
            }
            set
            {
                m_Logger = value;
            }
        }

        public Valmebex.Logger.XiLog.HW.Properties.XiLogProperties Properties
        {
            get
            {
                return m_Properties;
            }
            set
            {
                m_Properties = value;
            }
        }
        public bool IsSerialOnly
        {
            get
            {
                return false;
            }

        }
        public object ParentObject
        {
            get
            {
                return m_parentObject;
            }
            set
            {
                m_parentObject = value;
            }
        }

        public void PostInit()
        {
        }

        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode
        {
            get
            {
                return m_ConnectionMode;
            }
            set
            {
                m_ConnectionMode = value;
            }

        }

		#endregion Interface Implentation
		#region IManageDevice Implementation

		public void Upload()
        {
        }

        public void AddChannels()
        {
        }

        /// <summary>
        /// Re-enables and unchecks all four request boxes, for instance when a reply never arrived
        /// and a box stayed disabled.
        /// </summary>
        private void m_btnReset_Click(object sender, EventArgs e)
        {
            m_cbCurrentValues.Enabled   = true;
            m_cbLoggerInfo.Enabled      = true;
            m_cbTotalFlow.Enabled       = true;
            m_cbClock.Enabled           = true;

            m_cbCurrentValues.Checked   = false;
            m_cbLoggerInfo.Checked      = false;
            m_cbTotalFlow.Checked       = false;
            m_cbClock.Checked           = false;
        }
        /// <summary>
        /// Sends one request per checked box and builds the mask of window sections to show. A
        /// checked but disabled box has a request still pending, so it is not resent, but its
        /// section is still shown. For example, clicking Run twice with only logger info checked,
        /// before any reply, sends one info request and sets ShowLoggerInfo both times.
        /// </summary>
        public void Run()
        {
            int nShow = 0;
            
            try
            {
                m_ValuesForm.ResetData();
                // The Reset button becomes usable from the first run, giving a way back for boxes
                // left disabled.
                m_btnReset.Enabled = true;
                if (XiLogLoggerPlugIn.Connect(Logger, this))
                {
                    //Logger Info
                    if (m_cbLoggerInfo.Checked)
                    {
                        if (m_cbLoggerInfo.Enabled)
                        {
                            m_cbLoggerInfo.Enabled = false;
                            Properties.GetLoggerInfo(Logger);
                        }
                        nShow |= CurrentValuesFrm.ShowLoggerInfo;
                    }

                    //Current Values
                    if (m_cbCurrentValues.Checked)
                    {
                        if (m_cbCurrentValues.Enabled)
                        {
                            m_cbCurrentValues.Enabled = false;
                            Properties.GetCurrentValues(Logger);
                        }
                        nShow |= CurrentValuesFrm.ShowCurrentValues;
                    }

                    //Total Flow
                    if (m_cbTotalFlow.Checked)
                    {
                        // Unlike the other boxes, total flow has no pending check, so each run
                        // sends the request again.
                        m_cbTotalFlow.Enabled = false;
                        Properties.GetFlowTotal(Logger);
                        nShow |= CurrentValuesFrm.ShowTotalFlow;
                    }

                    // Over SMS, the site status form gets the signal strength currently held in
                    // Properties; ParentForm, not ParentObject, is the form cast, and nothing is
                    // set if it is not a site status form.
                    if (ParentObject != null)
                    {
                        if (ConnectionMode == DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode.SMSNetwork)
                        {
                            DalleRex.Logger.XiLog.UI.XiLogLoggerSiteStatus  f = ParentForm as DalleRex.Logger.XiLog.UI.XiLogLoggerSiteStatus;
                            if (f != null)
                            {
                                f.SignalStrength = Properties.SignalStrength;
                            }
                        }
                    }
                    //Clock
                    if (m_cbClock.Checked)
                    {
                        if (m_cbClock.Enabled)
                        {
                            m_cbClock.Enabled = false;
                            Properties.GetClockValues(Logger);
                        }
                        nShow |= CurrentValuesFrm.ShowClock;
                    }
                    // With logger info and clock checked, nShow is ShowLoggerInfo | ShowClock and
                    // the window shows just those sections; when Connect fails the mask is not
                    // assigned.
                    m_ValuesForm.ShowValues = nShow;
                }
            }
            finally
            {
                // Disconnect runs even when Connect failed or a request threw; exceptions are not
                // caught here and reach the caller.
                XiLogLoggerPlugIn.Disconnect(Logger);
            }
        }

		#endregion IManageDevice Implementation
		#region Component Designer generated code
		///
		/// REQUIRED METHOD FOR DESIGNER SUPPORT - DO NOT MODIFY
		/// THE CONTENTS OF THIS METHOD WITH THE CODE EDITOR.
		///
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurrentValues));
            this.m_cbLoggerInfo = new System.Windows.Forms.CheckBox();
            this.m_cbCurrentValues = new System.Windows.Forms.CheckBox();
            this.m_cbClock = new System.Windows.Forms.CheckBox();
            this.m_cbTotalFlow = new System.Windows.Forms.CheckBox();
            this.m_pnlValues = new System.Windows.Forms.Panel();
            this.m_btnReset = new System.Windows.Forms.Button();
            this.m_pnlValues.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cbLoggerInfo
            // 
            this.m_cbLoggerInfo.AccessibleDescription = null;
            this.m_cbLoggerInfo.AccessibleName = null;
            resources.ApplyResources(this.m_cbLoggerInfo, "m_cbLoggerInfo");
            this.m_cbLoggerInfo.BackgroundImage = null;
            this.m_cbLoggerInfo.Font = null;
            this.m_cbLoggerInfo.Name = "m_cbLoggerInfo";
            // 
            // m_cbCurrentValues
            // 
            this.m_cbCurrentValues.AccessibleDescription = null;
            this.m_cbCurrentValues.AccessibleName = null;
            resources.ApplyResources(this.m_cbCurrentValues, "m_cbCurrentValues");
            this.m_cbCurrentValues.BackgroundImage = null;
            this.m_cbCurrentValues.Font = null;
            this.m_cbCurrentValues.Name = "m_cbCurrentValues";
            // 
            // m_cbClock
            // 
            this.m_cbClock.AccessibleDescription = null;
            this.m_cbClock.AccessibleName = null;
            resources.ApplyResources(this.m_cbClock, "m_cbClock");
            this.m_cbClock.BackgroundImage = null;
            this.m_cbClock.Font = null;
            this.m_cbClock.Name = "m_cbClock";
            // 
            // m_cbTotalFlow
            // 
            this.m_cbTotalFlow.AccessibleDescription = null;
            this.m_cbTotalFlow.AccessibleName = null;
            resources.ApplyResources(this.m_cbTotalFlow, "m_cbTotalFlow");
            this.m_cbTotalFlow.BackgroundImage = null;
            this.m_cbTotalFlow.Font = null;
            this.m_cbTotalFlow.Name = "m_cbTotalFlow";
            // 
            // m_pnlValues
            // 
            this.m_pnlValues.AccessibleDescription = null;
            this.m_pnlValues.AccessibleName = null;
            resources.ApplyResources(this.m_pnlValues, "m_pnlValues");
            this.m_pnlValues.BackgroundImage = null;
            this.m_pnlValues.Controls.Add(this.m_btnReset);
            this.m_pnlValues.Controls.Add(this.m_cbTotalFlow);
            this.m_pnlValues.Controls.Add(this.m_cbClock);
            this.m_pnlValues.Font = null;
            this.m_pnlValues.Name = "m_pnlValues";
            // 
            // m_btnReset
            // 
            this.m_btnReset.AccessibleDescription = null;
            this.m_btnReset.AccessibleName = null;
            resources.ApplyResources(this.m_btnReset, "m_btnReset");
            this.m_btnReset.BackgroundImage = null;
            this.m_btnReset.Font = null;
            this.m_btnReset.Name = "m_btnReset";
            this.m_btnReset.Click += new System.EventHandler(this.m_btnReset_Click);
            // 
            // CurrentValues
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.m_cbCurrentValues);
            this.Controls.Add(this.m_cbLoggerInfo);
            this.Controls.Add(this.m_pnlValues);
            this.Font = null;
            this.Name = "CurrentValues";
            this.Load += new System.EventHandler(this.CurrentValues_Load);
            this.m_pnlValues.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// The values window is owned by the hosting form, and the reply handlers are attached
		/// before Properties is reset.
		/// </summary>
		private void CurrentValues_Load(object sender, System.EventArgs e)
		{
            m_ValuesForm.Owner = ParentForm;
			SetupEvents();
            Properties.Reset();
        }

        /// <summary>
        /// Over SMS all boxes are re-enabled here, as a reply may never come.
        /// </summary>
        public void ShowResult()
        {
            // Once the window is visible the method returns early, so Init runs only when the
            // window is opened; later replies refresh it through UpdateData instead.
            if (ConnectionMode == DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode.SMSNetwork)
            {
                m_cbCurrentValues.Enabled = true;
                m_cbLoggerInfo.Enabled = true;
                m_cbTotalFlow.Enabled = true;
                m_cbClock.Enabled = true;
            }
            if (m_ValuesForm.Visible)
                return;
            m_ValuesForm.Init(m_Properties);
            m_ValuesForm.Show();
        }

        /// <summary>
        /// No handlers are attached when there is no logger; over SMS the replies fill the values
        /// window as they arrive.
        /// </summary>
        private void SetupEvents()
        {
            if (m_EventsSetup)
                return;
            // With no logger the flag stays false, so a later load with a logger set still
            // attaches the handlers.
            if (Logger == null)
                return;
            m_EventsSetup = true;
            m_hLI = new LoggerInformationResponseReceivedHandler(Logger_LoggerInformationResponseReceived);
            m_hDT = new LoggerDateTimeResponseReceivedHandler(Logger_LoggerDateTimeResponseReceived);
            m_hCV = new LoggerCurrentValuesResponseReceivedHandler(Logger_LoggerCurrentValuesResponseReceived);
            m_hFT = new FlowTotalResponseReceivedHandler(Logger_FlowTotalResponseReceived);
            Logger.LoggerInformationResponseReceived += m_hLI;
            Logger.LoggerDateTimeResponseReceived += m_hDT;
            Logger.LoggerCurrentValuesResponseReceived += m_hCV;
            Logger.FlowTotalResponseReceived += m_hFT;
        }
        /// <summary>
        /// Removes the delegates stored by SetupEvents and leaves m_EventsSetup set.
        /// </summary>
        private void UnSetupEvents()
        {
            if (Logger == null)
                return;
            Logger.LoggerInformationResponseReceived -= m_hLI;
            Logger.LoggerDateTimeResponseReceived -= m_hDT;
            Logger.LoggerCurrentValuesResponseReceived -= m_hCV;
            Logger.FlowTotalResponseReceived -= m_hFT;
        }

        #region Events
        private void Logger_LoggerInformationResponseReceived(object sender, Valmebex.Logger.Text.LoggerInformationResponseEventArgs e)
        {
            // Replies may come on another thread: the handler re-posts itself with BeginInvoke
            // onto the control's thread and returns, and the posted call then does the work.
            if (InvokeRequired)
            {
                object[] o = new object[2] { sender, e };
                BeginInvoke(new Logger_LoggerInformationResponseReceivedDelegate(this.Logger_LoggerInformationResponseReceived), o);
                return;
            }
            m_Properties.SetLoggerInfo(e);
            // The logger's type may give new boards: the window takes their tabs.
            m_ValuesForm.Init(m_Properties);
            m_cbLoggerInfo.Enabled = true;
            this.ShowResult();
        }


        private void Logger_LoggerDateTimeResponseReceived(object sender, LoggerDateTimeResponseEventArgs e)
        {
            if (InvokeRequired)
            {
                object[] o = new object[2] { sender, e };
                BeginInvoke(new Logger_LoggerDateTimeResponseReceivedDelegate(this.Logger_LoggerDateTimeResponseReceived), o);
                return;
            }
            // The clock reply stores only the logger time; the window then redraws from
            // Properties.
            Properties.Clock.Time = e.LoggerDateTime;
            m_ValuesForm.UpdateData();
            m_cbClock.Enabled = true;
            this.ShowResult();
        }

        private void Logger_LoggerCurrentValuesResponseReceived(object sender, LoggerCurrentValuesArgs e)
        {
            if (InvokeRequired)
            {
                object[] o = new object[2] { sender, e };
                BeginInvoke(new Logger_LoggerCurrentValuesResponseReceivedDelegate(this.Logger_LoggerCurrentValuesResponseReceived), o);
                return;
            }
            // Only the first board whose number matches the reply is updated; if none matches, the
            // window is still refreshed and the box re-enabled. Name, batteries and signal
            // strength are logger-wide, so the latest board reply overwrites them.
            foreach (BoardProperties B in m_Properties.Boards)
            {
                if (B.Board == e.Board)
                {
                    // The board stays locked while its values and the logger-wide fields are
                    // written.
                    lock (B)
                    {
                        B.CurrentValues = e;
                        m_Properties.Name = e.Name;
                        m_Properties.MainBattery = e.MainBattery;
                        m_Properties.AuxBattery = e.AuxBattery;
                        m_Properties.SignalStrength = e.SignalStrength;
                    }

                    break;
                }
            }
            m_ValuesForm.UpdateData();
            m_cbCurrentValues.Enabled = true;
            this.ShowResult();
        }

        private void Logger_FlowTotalResponseReceived(object sender, Valmebex.Logger.XiLog.HW.Args.FlowTotalResponseEventArgs e)
        {

            if (InvokeRequired)
            {
                object[] o = new object[2] { sender, e };
                BeginInvoke(new Logger_FlowTotalResponseReceivedDelegate(this.Logger_FlowTotalResponseReceived), o);
                return;
            }
            // Matches the board the same way as the current-values reply, but writes the flow
            // total without locking the board.
            foreach (BoardProperties B in m_Properties.Boards)
            {
                if (B.Board == e.Board)
                {
                    B.FlowTotal = e.FlowTotal;
                    break;
                }
            }
            m_ValuesForm.UpdateData();
            m_cbTotalFlow.Enabled = true;
            this.ShowResult();
        }

        #endregion Events

        private delegate void ShowResultsDel();
        /// <summary>
        /// These delegates match the handlers' signatures so BeginInvoke can post each handler with
        /// its sender and event arguments.
        /// </summary>
        private delegate void Logger_LoggerInformationResponseReceivedDelegate(object sender, LoggerInformationResponseEventArgs e);
        private delegate void Logger_LoggerDateTimeResponseReceivedDelegate(object sender, LoggerDateTimeResponseEventArgs e);
        private delegate void Logger_LoggerCurrentValuesResponseReceivedDelegate(object sender, LoggerCurrentValuesArgs e);
        private delegate void Logger_FlowTotalResponseReceivedDelegate(object sender, Valmebex.Logger.XiLog.HW.Args.FlowTotalResponseEventArgs e);
    }
}
