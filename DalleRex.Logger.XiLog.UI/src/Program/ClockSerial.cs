/*
 * Shows a logger's clock and prepares one of four changes to it: sync to the PC clock, set an
 * explicit date and time, advance by minutes, or retard by minutes. On load, the Minutes, Date and
 * Time properties are bound to the input controls. SetLoggerProperties later reads them and passes
 * the chosen change to Properties.Clock, but only while the edit box is ticked. RefreshClock
 * connects, uploads the clock from the logger into Properties.Clock and redraws the analog clock.
 * The connection mode is fixed at construction; in Remote mode only advance and retard are
 * offered. Properties must be set before the control loads, because Load reads Properties.Clock.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;

namespace DalleRex.Logger.XiLog.UI.Program
{
    public class ClockSerial : UserControl, Interfaces.IProgram, Interfaces.IManageDevice, Interfaces.IUpdate
    {
        private int m_intMinutes = 0;
        /// <summary>
        /// Only the date part of m_objDate and the time-of-day part of m_objTime are used;
        /// SetLoggerProperties combines them into one DateTime.
        /// </summary>
        private DateTime m_objDate = DateTime.Now;
        private DateTime m_objTime = DateTime.Now;

        private System.Windows.Forms.RadioButton m_rbPCClock;
        private System.Windows.Forms.DateTimePicker m_dtSetTime;
        private System.Windows.Forms.RadioButton m_rbSetTime;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button m_btnRefreshClock;
        private System.Windows.Forms.DateTimePicker m_dtSetDate;
        private System.Windows.Forms.Panel m_pnlSetTime;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton m_rbAdvance;
        private System.Windows.Forms.Panel m_pnlAdvanceRetard;
        private DalleRex.Logger.XiLog.UI.Custom.NumberCtrl m_udMinutes;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox m_grpSetup;
        private System.Windows.Forms.RadioButton m_rbRetard;
        private System.Windows.Forms.CheckBox m_cbEdit;
        private CommonLib.AnalogClockPW m_xiLogAnalogClock;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public int Minutes
        {
            get { return m_intMinutes; }
            set { m_intMinutes = value; }
        }

        public DateTime Date
        {
            get { return m_objDate; }
            set { m_objDate = value; }
        }

        public DateTime Time
        {
            get { return m_objTime; }
            set { m_objTime = value; }
        }

        private XiLogLogger m_objLogger;
        private XiLogProperties m_objProperties;

        XiLogLoggerPlugIn.ConnectionMode m_enConnectionMode;

        public ClockSerial(XiLogLoggerPlugIn.ConnectionMode a_ConnectionMode)
        {
            // The mode is stored before any control exists, and Clock_Load and
            // m_cbEdit_CheckedChanged read it to decide which radio buttons may be enabled.
            m_enConnectionMode = a_ConnectionMode;

            InitializeComponent();

            // This must run after InitializeComponent, because it adds the analog clock to
            // groupBox2, and Clock_Load redraws that clock through SetCurrentTime.
            InitialiseControls();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClockSerial));
            this.m_rbPCClock = new System.Windows.Forms.RadioButton();
            this.m_grpSetup = new System.Windows.Forms.GroupBox();
            this.m_pnlSetTime = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_dtSetDate = new System.Windows.Forms.DateTimePicker();
            this.m_dtSetTime = new System.Windows.Forms.DateTimePicker();
            this.m_cbEdit = new System.Windows.Forms.CheckBox();
            this.m_pnlAdvanceRetard = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.m_udMinutes = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrl();
            this.m_rbRetard = new System.Windows.Forms.RadioButton();
            this.m_rbAdvance = new System.Windows.Forms.RadioButton();
            this.m_rbSetTime = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_btnRefreshClock = new System.Windows.Forms.Button();
            this.m_grpSetup.SuspendLayout();
            this.m_pnlSetTime.SuspendLayout();
            this.m_pnlAdvanceRetard.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_udMinutes)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_rbPCClock
            // 
            this.m_rbPCClock.AccessibleDescription = null;
            this.m_rbPCClock.AccessibleName = null;
            resources.ApplyResources(this.m_rbPCClock, "m_rbPCClock");
            this.m_rbPCClock.BackgroundImage = null;
            this.m_rbPCClock.Checked = true;
            this.m_rbPCClock.Font = null;
            this.m_rbPCClock.Name = "m_rbPCClock";
            this.m_rbPCClock.TabStop = true;
            this.m_rbPCClock.CheckedChanged += new System.EventHandler(this.m_rbPCClock_CheckedChanged);
            // 
            // m_grpSetup
            // 
            this.m_grpSetup.AccessibleDescription = null;
            this.m_grpSetup.AccessibleName = null;
            resources.ApplyResources(this.m_grpSetup, "m_grpSetup");
            this.m_grpSetup.BackgroundImage = null;
            this.m_grpSetup.Controls.Add(this.m_pnlSetTime);
            this.m_grpSetup.Controls.Add(this.m_cbEdit);
            this.m_grpSetup.Controls.Add(this.m_pnlAdvanceRetard);
            this.m_grpSetup.Controls.Add(this.m_rbRetard);
            this.m_grpSetup.Controls.Add(this.m_rbAdvance);
            this.m_grpSetup.Controls.Add(this.m_rbSetTime);
            this.m_grpSetup.Controls.Add(this.m_rbPCClock);
            this.m_grpSetup.Font = null;
            this.m_grpSetup.Name = "m_grpSetup";
            this.m_grpSetup.TabStop = false;
            // 
            // m_pnlSetTime
            // 
            this.m_pnlSetTime.AccessibleDescription = null;
            this.m_pnlSetTime.AccessibleName = null;
            resources.ApplyResources(this.m_pnlSetTime, "m_pnlSetTime");
            this.m_pnlSetTime.BackgroundImage = null;
            this.m_pnlSetTime.Controls.Add(this.label2);
            this.m_pnlSetTime.Controls.Add(this.label1);
            this.m_pnlSetTime.Controls.Add(this.m_dtSetDate);
            this.m_pnlSetTime.Controls.Add(this.m_dtSetTime);
            this.m_pnlSetTime.Font = null;
            this.m_pnlSetTime.Name = "m_pnlSetTime";
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            // 
            // m_dtSetDate
            // 
            this.m_dtSetDate.AccessibleDescription = null;
            this.m_dtSetDate.AccessibleName = null;
            resources.ApplyResources(this.m_dtSetDate, "m_dtSetDate");
            this.m_dtSetDate.BackgroundImage = null;
            this.m_dtSetDate.CalendarFont = null;
            this.m_dtSetDate.CustomFormat = null;
            this.m_dtSetDate.Font = null;
            this.m_dtSetDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.m_dtSetDate.Name = "m_dtSetDate";
            this.m_dtSetDate.ValueChanged += new System.EventHandler(this.m_dtSetDate_ValueChanged);
            // 
            // m_dtSetTime
            // 
            this.m_dtSetTime.AccessibleDescription = null;
            this.m_dtSetTime.AccessibleName = null;
            resources.ApplyResources(this.m_dtSetTime, "m_dtSetTime");
            this.m_dtSetTime.BackgroundImage = null;
            this.m_dtSetTime.CalendarFont = null;
            this.m_dtSetTime.CustomFormat = null;
            this.m_dtSetTime.Font = null;
            this.m_dtSetTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.m_dtSetTime.Name = "m_dtSetTime";
            this.m_dtSetTime.ShowUpDown = true;
            // 
            // m_cbEdit
            // 
            this.m_cbEdit.AccessibleDescription = null;
            this.m_cbEdit.AccessibleName = null;
            resources.ApplyResources(this.m_cbEdit, "m_cbEdit");
            this.m_cbEdit.BackgroundImage = null;
            this.m_cbEdit.Font = null;
            this.m_cbEdit.Name = "m_cbEdit";
            this.m_cbEdit.CheckedChanged += new System.EventHandler(this.m_cbEdit_CheckedChanged);
            // 
            // m_pnlAdvanceRetard
            // 
            this.m_pnlAdvanceRetard.AccessibleDescription = null;
            this.m_pnlAdvanceRetard.AccessibleName = null;
            resources.ApplyResources(this.m_pnlAdvanceRetard, "m_pnlAdvanceRetard");
            this.m_pnlAdvanceRetard.BackgroundImage = null;
            this.m_pnlAdvanceRetard.Controls.Add(this.label3);
            this.m_pnlAdvanceRetard.Controls.Add(this.m_udMinutes);
            this.m_pnlAdvanceRetard.Font = null;
            this.m_pnlAdvanceRetard.Name = "m_pnlAdvanceRetard";
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // m_udMinutes
            // 
            this.m_udMinutes.AccessibleDescription = null;
            this.m_udMinutes.AccessibleName = null;
            resources.ApplyResources(this.m_udMinutes, "m_udMinutes");
            this.m_udMinutes.Font = null;
            this.m_udMinutes.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.m_udMinutes.Name = "m_udMinutes";
            // 
            // m_rbRetard
            // 
            this.m_rbRetard.AccessibleDescription = null;
            this.m_rbRetard.AccessibleName = null;
            resources.ApplyResources(this.m_rbRetard, "m_rbRetard");
            this.m_rbRetard.BackgroundImage = null;
            this.m_rbRetard.Font = null;
            this.m_rbRetard.Name = "m_rbRetard";
            this.m_rbRetard.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // m_rbAdvance
            // 
            this.m_rbAdvance.AccessibleDescription = null;
            this.m_rbAdvance.AccessibleName = null;
            resources.ApplyResources(this.m_rbAdvance, "m_rbAdvance");
            this.m_rbAdvance.BackgroundImage = null;
            this.m_rbAdvance.Font = null;
            this.m_rbAdvance.Name = "m_rbAdvance";
            this.m_rbAdvance.CheckedChanged += new System.EventHandler(this.m_rbAdvance_CheckedChanged);
            // 
            // m_rbSetTime
            // 
            this.m_rbSetTime.AccessibleDescription = null;
            this.m_rbSetTime.AccessibleName = null;
            resources.ApplyResources(this.m_rbSetTime, "m_rbSetTime");
            this.m_rbSetTime.BackgroundImage = null;
            this.m_rbSetTime.Font = null;
            this.m_rbSetTime.Name = "m_rbSetTime";
            this.m_rbSetTime.CheckedChanged += new System.EventHandler(this.m_rbSetTime_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.m_btnRefreshClock);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // m_btnRefreshClock
            // 
            this.m_btnRefreshClock.AccessibleDescription = null;
            this.m_btnRefreshClock.AccessibleName = null;
            resources.ApplyResources(this.m_btnRefreshClock, "m_btnRefreshClock");
            this.m_btnRefreshClock.BackgroundImage = null;
            this.m_btnRefreshClock.Font = null;
            this.m_btnRefreshClock.Name = "m_btnRefreshClock";
            this.m_btnRefreshClock.Click += new System.EventHandler(this.m_btnRefreshClock_Click);
            // 
            // ClockSerial
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.m_grpSetup);
            this.Font = null;
            this.Name = "ClockSerial";
            this.Load += new System.EventHandler(this.Clock_Load);
            this.m_grpSetup.ResumeLayout(false);
            this.m_pnlSetTime.ResumeLayout(false);
            this.m_pnlAdvanceRetard.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_udMinutes)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// This handler, like the other three radio handlers, runs on both check and uncheck and
        /// never tests Checked, so the visible panels reflect whichever handler ran last.
        /// </summary>
        private void m_rbPCClock_CheckedChanged(object sender, EventArgs e)
        {
            m_pnlSetTime.Visible = false;
            m_pnlAdvanceRetard.Visible = false;
        }

        private void m_rbSetTime_CheckedChanged(object sender, EventArgs e)
        {
            m_pnlSetTime.Visible = true;
            m_pnlAdvanceRetard.Visible = false;
        }

        private void m_rbAdvance_CheckedChanged(object sender, EventArgs e)
        {
            m_pnlAdvanceRetard.Visible = true;
            // One panel serves both Advance and Retard, so it is moved level with whichever button
            // triggered the handler.
            m_pnlAdvanceRetard.Top = m_rbAdvance.Top;
            m_pnlSetTime.Visible = false;
        }

        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            m_pnlAdvanceRetard.Visible = true;
            m_pnlAdvanceRetard.Top = m_rbRetard.Top;
            m_pnlSetTime.Visible = false;
        }
        private void Clock_Load(object sender, EventArgs e)
        {
            m_pnlSetTime.Top = m_rbSetTime.Top;
            m_pnlAdvanceRetard.Top = m_rbAdvance.Top;
            
            // The minutes box binds through Text rather than Value, and SetLoggerProperties
            // re-parses that Text. Each Count check prevents a duplicate binding when Load fires
            // again.
            if (m_udMinutes.DataBindings.Count == 0) m_udMinutes.DataBindings.Add("Text", this, "Minutes");
            // The pickers' Value is bound (Mono's DateTimePicker cannot take a date and time as its Text).
            if (m_dtSetDate.DataBindings.Count == 0) m_dtSetDate.DataBindings.Add("Value", this, "Date");
            if (m_dtSetTime.DataBindings.Count == 0) m_dtSetTime.DataBindings.Add("Value", this, "Time");

            // This reads Properties.Clock.Time, so Properties and its Clock must be set before the
            // control loads.
            SetCurrentTime();

            if (m_enConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Remote)
            { 
                m_rbPCClock.Enabled = m_rbSetTime.Enabled = false;
                // Checking Advance runs m_rbAdvance_CheckedChanged, which shows the minutes panel.
                // Remote mode therefore opens with an offset ready to enter.
                m_rbAdvance.Checked = true;
            }
            else
            {
                m_rbPCClock.Enabled = m_rbSetTime.Enabled = this.m_cbEdit.Checked;
            }

            // All options start disabled until the edit box is ticked, which then runs
            // m_cbEdit_CheckedChanged.
            m_rbAdvance.Enabled = m_rbRetard.Enabled = this.m_cbEdit.Checked;
        }

        #region Private Methods

        private void RefreshClock()
        {
            try
            { 
                // Connect reports success as a bool; the upload and redraw happen only when it
                // returns true.
                if (XiLogLoggerPlugIn.Connect(m_objLogger, this))
                {
                    Properties.Clock.Upload(m_objLogger);
                    SetCurrentTime(); 
                }
            }
            catch(Exception e)
            {
                // Exceptions are logged and not rethrown, so a failed refresh leaves the last
                // uploaded time on the dial.
                XiLogLoggerPlugIn.LogError(this, e);
            }
            finally
            {
                // Disconnect runs on every path, including when Connect returns false or throws.
                XiLogLoggerPlugIn.Disconnect(m_objLogger);
            }
        }
        #endregion

        private void m_btnRefreshClock_Click(object sender, EventArgs e)
        {
            RefreshClock();
        }
        #region IProgram Members

        public XiLogLogger Logger
        {
            get { return m_objLogger; }
            set { m_objLogger = value; }
        }

        public Valmebex.Logger.XiLog.HW.Properties.XiLogProperties Properties
        {
            get { return m_objProperties; }
            set { m_objProperties = value; }
        }

        #endregion

        private void m_cbEdit_CheckedChanged(object sender, EventArgs e)
        {
            bool bIsChecked = false;
            if (m_cbEdit.Checked == true) bIsChecked = true;

            if (m_enConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Remote)
            { 
                m_rbPCClock.Enabled = m_rbSetTime.Enabled = false;
            }
            else
            { 
                m_rbPCClock.Enabled = m_rbSetTime.Enabled = bIsChecked;
            }

            m_rbAdvance.Enabled = m_rbRetard.Enabled = bIsChecked;

            // The clock is marked dirty on every toggle, including the untick that
            // SetLoggerProperties performs.
            Properties.Clock.IsDirty = true;
        }

        private void m_dtSetDate_ValueChanged(object sender, EventArgs e)
        {

        }
        
        /// <summary>
        /// Set time to the set time in the control
        /// </summary>
        private void SetCurrentTime()
        {
            // The dial shows the time held in Properties.Clock as last uploaded, not the PC's
            // current time.
            m_xiLogAnalogClock.Time = Properties.Clock.Time;
            m_xiLogAnalogClock.RefreshDisplay();
        }

        private void m_dtSetTime_ValueChanged(object sender, EventArgs e)
        {

        }

        
        public void SetLoggerProperties()
        {
            // With the edit box clear, nothing is sent to Properties.Clock and m_intMinutes keeps
            // its old value.
            if (m_cbEdit.Checked == false) 
                return;

            m_intMinutes = 0;

            // Empty text gives 0 minutes; non-numeric text makes Convert.ToInt32 throw a
            // FormatException. For example, text "90" passes 90 to SetAdvance or SetRetard.
            if (m_udMinutes.Text.Length > 0)
                m_intMinutes = Convert.ToInt32(m_udMinutes.Text);

            if (m_rbPCClock.Checked)
            {
                Properties.Clock.SetPC();
            }
            else if (m_rbSetTime.Checked)
            {
                // The year, month and day come from the date picker, and the hour, minute and
                // second from the time picker; milliseconds are forced to 0.
                DateTime newDate = new DateTime(m_objDate.Year, m_objDate.Month, m_objDate.Day, m_objTime.Hour, m_objTime.Minute, m_objTime.Second, 0);
                Properties.Clock.SetTime(newDate);
            }
            else if (m_rbAdvance.Checked)
            {
                Properties.Clock.SetAdvance(m_intMinutes);
            }
            else if (m_rbRetard.Checked)
            {
                Properties.Clock.SetRetard(m_intMinutes);
            }
            
            // Unticking raises m_cbEdit_CheckedChanged, which disables the options again and
            // re-marks the clock dirty. A second call then returns early at the first check.
            m_cbEdit.Checked = false;
        }

		#region IUpdate Members

		public void UpdateData()
		{
            // The refresh handler ignores its arguments, so passing nulls is harmless; the call
            // reconnects and re-uploads the clock.
            this.m_btnRefreshClock_Click(null, null);
        }

        public void ResetData()
        {
        }

		#endregion

		public bool IsSerialOnly
		{
			get { return false; }
		}

        object m_objParentObject;
		#region IManageDevice Members

		public object ParentObject
		{
			get	{ return m_objParentObject;	}
			set	{ m_objParentObject = value; }
		}

		#endregion

		#region IProgram Members


        /// <summary>
        /// Connection mode of the HMI when downloading the channel properties
        /// </summary>
        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode
        {
            get { return m_enConnectionMode; }
            set { m_enConnectionMode = value; }
        }

        #endregion

        #region Initialise Controls

        private void InitialiseControls()
        { 
           
            this.Text = XiLogRes.GetResourceString("srClock");

            // The analog clock is created in code rather than in the designer: it is placed at
            // 15,15 inside groupBox2, sized 140 by 140, and given this control's font.
            m_xiLogAnalogClock = new CommonLib.AnalogClockPW();
            this.groupBox2.Controls.Add(this.m_xiLogAnalogClock);
            this.m_xiLogAnalogClock.Font = this.Font;
            this.m_xiLogAnalogClock.Location = new System.Drawing.Point(15, 15);
            this.m_xiLogAnalogClock.Name = "m_xiLogAnalogClock";
            this.m_xiLogAnalogClock.ShowBorder = true;
            this.m_xiLogAnalogClock.Size = new System.Drawing.Size(140, 140);
            this.m_xiLogAnalogClock.Visible = true;
        }

        #endregion
    }
}
