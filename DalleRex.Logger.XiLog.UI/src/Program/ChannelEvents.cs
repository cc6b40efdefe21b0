/*
 * Lets the user edit one channel's daily and windowed event settings: a high and a low threshold,
 * a shared deadband and debounce, and alarm and alarm-clear flags for each. The constructor stores
 * the settings object and calls Reload, which copies every stored value into the controls while
 * blnInit is set. On Load, ChannelEvents_Load shows debounce as whole numbers and runs the four
 * enable handlers to grey out the controls of unchecked thresholds. From then on, each control's
 * change handler writes its value straight back into DailyEvents or WindowedEvents, and editing a
 * threshold also ticks its alarm box.
 */
using System;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.Logger.XiLog.UI.Custom;
using DalleRex.Logger.XiLog.UI.Interfaces;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using ConnectionMode = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode;

namespace DalleRex.Logger.XiLog.UI.Program
{
    public class ChannelEvents : System.Windows.Forms.UserControl, IProgram, IManageDevice
    {
        /// <summary>
        /// The settings being edited. Reload reads from its DailyEvents and WindowedEvents, and
        /// each change handler writes one of their members back.
        /// </summary>
        private ChannelEventsProperties m_Events;
        private GroupBox groupBox1;
        private CheckBox m_cbDailyLow;
        private CheckBox m_cbDailyHigh;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private CheckBox m_cbDailyLowAlarmClear;
        private CheckBox m_cbDailyLowAlarm;
        private CheckBox m_cbDailyHighAlarmClear;
        private CheckBox m_cbDailyHighAlarm;
        private NumberCtrlShort m_udDailyDebounce;
        private NumberCtrlFloat m_udDailyLow;
        private NumberCtrlFloat m_udDailyHigh;
        private Label m_lbl2;
        private Label m_lbl3;
        private Label m_lblMinutes;
        private GroupBox groupBox2;
        private Label label5;
        private CheckBox m_cbWindowedLowAlarmClear;
        private CheckBox m_cbWindowedHighAlarmClear;
        private NumberCtrlShort m_udWindowedDebounce;
        private Label label9;
        private NumberCtrlFloat m_udWindowedDeadband;
        private NumberCtrlFloat m_udDailyDeadband;
        private Label label10;
        private NumberCtrlFloat m_udWindowedLow;
        private Label label11;
        private NumberCtrlFloat m_udWindowedHigh;
        private Label label12;
        private CheckBox m_cbWindowedHigh;
        private CheckBox m_cbWindowedLow;
        private CheckBox m_cbWindowedHighAlarm;
        private CheckBox m_cbWindowedLowAlarm;
        private Label m_lbl1;
        private Label m_lbl4;
        private Label m_lbl6;
        private Label m_lbl5;
        /// <summary>
        /// Guard flag. It is true only while Reload or ChannelEvents_Load sets controls in code,
        /// and every handler that saves to m_Events checks it first.
        /// </summary>
        private bool blnInit;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Binds the panel to one channel's event settings. Every edit below is written straight
        /// into m_Events, so there is no separate apply or cancel step.
        /// </summary>
        public ChannelEvents(ChannelEventsProperties events)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // This must come before Reload, which reads m_Events at once. A null events argument
            // would make Reload throw a NullReferenceException when it reads Channel.
            m_Events = events;
            // The panel title comes from the "srEvents" resource string, not from the class
            // resources applied in InitializeComponent.
            this.Text = XiLogRes.GetResourceString("srEvents");

            // Fills the controls before the Load event runs. ChannelEvents_Load then sets the
            // enabled states from the check boxes filled here.
            Reload();
        }

        /// <summary>
        /// Copies the stored settings into the controls. It can be called again to refresh the
        /// panel after m_Events has changed elsewhere.
        /// </summary>
        public void Reload()
        {
            // Setting the controls below raises their ValueChanged and CheckedChanged handlers.
            // While blnInit is true, those handlers skip writing back to m_Events, so loading the
            // panel does not change the settings.
            blnInit = true;

            // All six unit labels show the same short unit text, taken from the channel's units.
            // m_lblMinutes is not among them and keeps the text it gets from resources.
            string szUnits = ((DataUnitsType)m_Events.Channel.Units).ShortDescription;
            m_lbl1.Text = szUnits;
            m_lbl2.Text = szUnits;
            m_lbl3.Text = szUnits;
            m_lbl4.Text = szUnits;
            m_lbl5.Text = szUnits;
            m_lbl6.Text = szUnits;

            // NumericUpDown.Value throws ArgumentOutOfRangeException if a value falls outside
            // Minimum or Maximum. A stored value outside a control's range fails here rather than
            // being clamped.
            m_udDailyHigh.Value = Convert.ToDecimal(m_Events.DailyEvents.HighThreshold);
            // Nothing here or in the handlers checks that the low threshold is below the high one.
            // Each value is loaded and saved on its own.
            m_udDailyLow.Value = Convert.ToDecimal(m_Events.DailyEvents.LowThreshold);
            // Deadband has no designer Minimum. Its range is 0 up to the decimal maximum, so a
            // negative stored deadband cannot be shown.
            m_udDailyDeadband.Minimum = 0;
            m_udDailyDeadband.Value = Convert.ToDecimal(m_Events.DailyEvents.Deadband);
            // The debounce controls only accept 0 to 255. Stored debounce values must stay in that
            // range.
            m_udDailyDebounce.Value = m_Events.DailyEvents.Debounce;
            // CheckedChanged fires only when Checked actually changes. For example, a stored
            // HighEnabled of false leaves a new, unchecked box unchanged, so m_udDailyHigh would
            // stay enabled until ChannelEvents_Load calls the handler directly.
            m_cbDailyHigh.Checked = m_Events.DailyEvents.HighEnabled;
            m_cbDailyLow.Checked = m_Events.DailyEvents.LowEnabled;
            // These alarm flags must be set after the thresholds. A threshold change above forces
            // its alarm box on, and these lines then restore the stored flags.
            m_cbDailyHighAlarm.Checked = m_Events.DailyEvents.SendAlarmHigh;
            m_cbDailyHighAlarmClear.Checked = m_Events.DailyEvents.SendAlarmClearHigh;
            m_cbDailyLowAlarm.Checked = m_Events.DailyEvents.SendAlarmLow;
            m_cbDailyLowAlarmClear.Checked = m_Events.DailyEvents.SendAlarmClearLow;

            // The windowed thresholds come before their alarm flags for the same reason as the
            // daily ones.
            m_udWindowedHigh.Value = Convert.ToDecimal(m_Events.WindowedEvents.HighThreshold);
            m_udWindowedLow.Value = Convert.ToDecimal(m_Events.WindowedEvents.LowThreshold);
            m_udWindowedDeadband.Value = Convert.ToDecimal(m_Events.WindowedEvents.Deadband);
            m_udWindowedDebounce.Value = m_Events.WindowedEvents.Debounce;
            m_cbWindowedHigh.Checked = m_Events.WindowedEvents.HighEnabled;
            m_cbWindowedLow.Checked = m_Events.WindowedEvents.LowEnabled;
            m_cbWindowedHighAlarm.Checked = m_Events.WindowedEvents.SendAlarmHigh;
            m_cbWindowedHighAlarmClear.Checked = m_Events.WindowedEvents.SendAlarmClearHigh;
            m_cbWindowedLowAlarm.Checked = m_Events.WindowedEvents.SendAlarmLow;
            m_cbWindowedLowAlarmClear.Checked = m_Events.WindowedEvents.SendAlarmClearLow;

            // From here on, handler calls come from the user or from code outside Reload, and they
            // are saved to m_Events.
            blnInit = false;
        }

        /// <summary>
        /// Logger, Properties, ParentObject and ConnectionMode are plain stored values. Nothing in
        /// this class sets or reads them except through these accessors.
        /// </summary>
        private XiLogLogger m_Logger;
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

        private XiLogProperties m_Properties;
        public XiLogProperties Properties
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

        /// <summary>
        /// This page also works when the connection is not serial-only.
        /// </summary>
        public bool IsSerialOnly
        {
            get { return false; }
        }

        private object m_parentObject;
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

        private ConnectionMode m_ConnectionMode;
        public ConnectionMode ConnectionMode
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

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // When disposing is true, the components container is released first. base.Dispose
            // then disposes the group boxes and, through them, every control they hold.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		#region Component Designer generated code
        /// <summary>
        /// Builds every control, applies its layout and text from the class resources, and attaches
        /// all change handlers, so those handlers already fire when Reload sets values. Thresholds
        /// accept the full decimal range, deadbands get only a maximum here, and debounce controls
        /// get a maximum of 255 and two decimal places, which ChannelEvents_Load later sets to 0.
        /// BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the setup so that ranges and
        /// layout are applied together.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelEvents));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_cbDailyLowAlarmClear = new System.Windows.Forms.CheckBox();
            this.m_cbDailyHighAlarmClear = new System.Windows.Forms.CheckBox();
            this.m_cbDailyLow = new System.Windows.Forms.CheckBox();
            this.m_cbDailyLowAlarm = new System.Windows.Forms.CheckBox();
            this.m_cbDailyHighAlarm = new System.Windows.Forms.CheckBox();
            this.m_lbl1 = new System.Windows.Forms.Label();
            this.m_lblMinutes = new System.Windows.Forms.Label();
            this.m_lbl3 = new System.Windows.Forms.Label();
            this.m_lbl2 = new System.Windows.Forms.Label();
            this.m_udDailyDebounce = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrlShort();
            this.label4 = new System.Windows.Forms.Label();
            this.m_udDailyDeadband = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrlFloat();
            this.label3 = new System.Windows.Forms.Label();
            this.m_udDailyLow = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrlFloat();
            this.label2 = new System.Windows.Forms.Label();
            this.m_udDailyHigh = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrlFloat();
            this.label1 = new System.Windows.Forms.Label();
            this.m_cbDailyHigh = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_cbWindowedLowAlarmClear = new System.Windows.Forms.CheckBox();
            this.m_cbWindowedHighAlarmClear = new System.Windows.Forms.CheckBox();
            this.m_cbWindowedLow = new System.Windows.Forms.CheckBox();
            this.m_cbWindowedLowAlarm = new System.Windows.Forms.CheckBox();
            this.m_cbWindowedHighAlarm = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.m_lbl6 = new System.Windows.Forms.Label();
            this.m_lbl5 = new System.Windows.Forms.Label();
            this.m_lbl4 = new System.Windows.Forms.Label();
            this.m_udWindowedDebounce = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrlShort();
            this.label9 = new System.Windows.Forms.Label();
            this.m_udWindowedDeadband = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrlFloat();
            this.label10 = new System.Windows.Forms.Label();
            this.m_udWindowedLow = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrlFloat();
            this.label11 = new System.Windows.Forms.Label();
            this.m_udWindowedHigh = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrlFloat();
            this.label12 = new System.Windows.Forms.Label();
            this.m_cbWindowedHigh = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_udDailyDebounce)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udDailyDeadband)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udDailyLow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udDailyHigh)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_udWindowedDebounce)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udWindowedDeadband)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udWindowedLow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udWindowedHigh)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_cbDailyLowAlarmClear);
            this.groupBox1.Controls.Add(this.m_cbDailyHighAlarmClear);
            this.groupBox1.Controls.Add(this.m_cbDailyLow);
            this.groupBox1.Controls.Add(this.m_cbDailyLowAlarm);
            this.groupBox1.Controls.Add(this.m_cbDailyHighAlarm);
            this.groupBox1.Controls.Add(this.m_lbl1);
            this.groupBox1.Controls.Add(this.m_lblMinutes);
            this.groupBox1.Controls.Add(this.m_lbl3);
            this.groupBox1.Controls.Add(this.m_lbl2);
            this.groupBox1.Controls.Add(this.m_udDailyDebounce);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.m_udDailyDeadband);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.m_udDailyLow);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.m_udDailyHigh);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.m_cbDailyHigh);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_cbDailyLowAlarmClear
            // 
            resources.ApplyResources(this.m_cbDailyLowAlarmClear, "m_cbDailyLowAlarmClear");
            this.m_cbDailyLowAlarmClear.Name = "m_cbDailyLowAlarmClear";
            this.m_cbDailyLowAlarmClear.CheckedChanged += new System.EventHandler(this.m_cbDailyLowAlarmClear_CheckedChanged);
            // 
            // m_cbDailyHighAlarmClear
            // 
            resources.ApplyResources(this.m_cbDailyHighAlarmClear, "m_cbDailyHighAlarmClear");
            this.m_cbDailyHighAlarmClear.Name = "m_cbDailyHighAlarmClear";
            this.m_cbDailyHighAlarmClear.CheckedChanged += new System.EventHandler(this.m_cbDailyHighAlarmClear_CheckedChanged);
            // 
            // m_cbDailyLow
            // 
            resources.ApplyResources(this.m_cbDailyLow, "m_cbDailyLow");
            this.m_cbDailyLow.Name = "m_cbDailyLow";
            this.m_cbDailyLow.CheckedChanged += new System.EventHandler(this.m_cbDailyLow_CheckedChanged);
            // 
            // m_cbDailyLowAlarm
            // 
            resources.ApplyResources(this.m_cbDailyLowAlarm, "m_cbDailyLowAlarm");
            this.m_cbDailyLowAlarm.Name = "m_cbDailyLowAlarm";
            this.m_cbDailyLowAlarm.CheckedChanged += new System.EventHandler(this.m_cbDailyLowAlarm_CheckedChanged);
            // 
            // m_cbDailyHighAlarm
            // 
            resources.ApplyResources(this.m_cbDailyHighAlarm, "m_cbDailyHighAlarm");
            this.m_cbDailyHighAlarm.Name = "m_cbDailyHighAlarm";
            this.m_cbDailyHighAlarm.CheckedChanged += new System.EventHandler(this.m_cbDailyHighAlarm_CheckedChanged);
            // 
            // m_lbl1
            // 
            resources.ApplyResources(this.m_lbl1, "m_lbl1");
            this.m_lbl1.Name = "m_lbl1";
            // 
            // m_lblMinutes
            // 
            resources.ApplyResources(this.m_lblMinutes, "m_lblMinutes");
            this.m_lblMinutes.Name = "m_lblMinutes";
            // 
            // m_lbl3
            // 
            resources.ApplyResources(this.m_lbl3, "m_lbl3");
            this.m_lbl3.Name = "m_lbl3";
            // 
            // m_lbl2
            // 
            resources.ApplyResources(this.m_lbl2, "m_lbl2");
            this.m_lbl2.Name = "m_lbl2";
            // 
            // m_udDailyDebounce
            // 
            this.m_udDailyDebounce.DecimalPlaces = 2;
            resources.ApplyResources(this.m_udDailyDebounce, "m_udDailyDebounce");
            this.m_udDailyDebounce.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.m_udDailyDebounce.Name = "m_udDailyDebounce";
            this.m_udDailyDebounce.ValueChanged += new System.EventHandler(this.m_udDailyDebounce_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_udDailyDeadband
            // 
            this.m_udDailyDeadband.DecimalPlaces = 2;
            resources.ApplyResources(this.m_udDailyDeadband, "m_udDailyDeadband");
            this.m_udDailyDeadband.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.m_udDailyDeadband.Name = "m_udDailyDeadband";
            this.m_udDailyDeadband.ValueChanged += new System.EventHandler(this.m_udDailyDeadband_ValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_udDailyLow
            // 
            this.m_udDailyLow.DecimalPlaces = 2;
            resources.ApplyResources(this.m_udDailyLow, "m_udDailyLow");
            this.m_udDailyLow.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.m_udDailyLow.Minimum = new decimal(new int[] {
            -1,
            -1,
            -1,
            -2147483648});
            this.m_udDailyLow.Name = "m_udDailyLow";
            this.m_udDailyLow.ValueChanged += new System.EventHandler(this.m_udDailyLow_ValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_udDailyHigh
            // 
            this.m_udDailyHigh.DecimalPlaces = 2;
            resources.ApplyResources(this.m_udDailyHigh, "m_udDailyHigh");
            this.m_udDailyHigh.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.m_udDailyHigh.Minimum = new decimal(new int[] {
            -1,
            -1,
            -1,
            -2147483648});
            this.m_udDailyHigh.Name = "m_udDailyHigh";
            this.m_udDailyHigh.ValueChanged += new System.EventHandler(this.m_udDailyHigh_ValueChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_cbDailyHigh
            // 
            resources.ApplyResources(this.m_cbDailyHigh, "m_cbDailyHigh");
            this.m_cbDailyHigh.Name = "m_cbDailyHigh";
            this.m_cbDailyHigh.CheckedChanged += new System.EventHandler(this.m_cbDailyHigh_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.m_cbWindowedLowAlarmClear);
            this.groupBox2.Controls.Add(this.m_cbWindowedHighAlarmClear);
            this.groupBox2.Controls.Add(this.m_cbWindowedLow);
            this.groupBox2.Controls.Add(this.m_cbWindowedLowAlarm);
            this.groupBox2.Controls.Add(this.m_cbWindowedHighAlarm);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.m_lbl6);
            this.groupBox2.Controls.Add(this.m_lbl5);
            this.groupBox2.Controls.Add(this.m_lbl4);
            this.groupBox2.Controls.Add(this.m_udWindowedDebounce);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.m_udWindowedDeadband);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.m_udWindowedLow);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.m_udWindowedHigh);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.m_cbWindowedHigh);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // m_cbWindowedLowAlarmClear
            // 
            resources.ApplyResources(this.m_cbWindowedLowAlarmClear, "m_cbWindowedLowAlarmClear");
            this.m_cbWindowedLowAlarmClear.Name = "m_cbWindowedLowAlarmClear";
            this.m_cbWindowedLowAlarmClear.CheckedChanged += new System.EventHandler(this.m_cbWindowedLowAlarmClear_CheckedChanged);
            // 
            // m_cbWindowedHighAlarmClear
            // 
            resources.ApplyResources(this.m_cbWindowedHighAlarmClear, "m_cbWindowedHighAlarmClear");
            this.m_cbWindowedHighAlarmClear.Name = "m_cbWindowedHighAlarmClear";
            this.m_cbWindowedHighAlarmClear.CheckedChanged += new System.EventHandler(this.m_cbWindowedHighAlarmClear_CheckedChanged);
            // 
            // m_cbWindowedLow
            // 
            resources.ApplyResources(this.m_cbWindowedLow, "m_cbWindowedLow");
            this.m_cbWindowedLow.Name = "m_cbWindowedLow";
            this.m_cbWindowedLow.CheckedChanged += new System.EventHandler(this.m_cbWindowedLow_CheckedChanged);
            // 
            // m_cbWindowedLowAlarm
            // 
            resources.ApplyResources(this.m_cbWindowedLowAlarm, "m_cbWindowedLowAlarm");
            this.m_cbWindowedLowAlarm.Name = "m_cbWindowedLowAlarm";
            this.m_cbWindowedLowAlarm.CheckedChanged += new System.EventHandler(this.m_cbWindowedLowAlarm_CheckedChanged);
            // 
            // m_cbWindowedHighAlarm
            // 
            resources.ApplyResources(this.m_cbWindowedHighAlarm, "m_cbWindowedHighAlarm");
            this.m_cbWindowedHighAlarm.Name = "m_cbWindowedHighAlarm";
            this.m_cbWindowedHighAlarm.CheckedChanged += new System.EventHandler(this.m_cbWindowedHighAlarm_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_lbl6
            // 
            resources.ApplyResources(this.m_lbl6, "m_lbl6");
            this.m_lbl6.Name = "m_lbl6";
            // 
            // m_lbl5
            // 
            resources.ApplyResources(this.m_lbl5, "m_lbl5");
            this.m_lbl5.Name = "m_lbl5";
            // 
            // m_lbl4
            // 
            resources.ApplyResources(this.m_lbl4, "m_lbl4");
            this.m_lbl4.Name = "m_lbl4";
            // 
            // m_udWindowedDebounce
            // 
            this.m_udWindowedDebounce.DecimalPlaces = 2;
            resources.ApplyResources(this.m_udWindowedDebounce, "m_udWindowedDebounce");
            this.m_udWindowedDebounce.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.m_udWindowedDebounce.Name = "m_udWindowedDebounce";
            this.m_udWindowedDebounce.ValueChanged += new System.EventHandler(this.m_udWindowedDebounce_ValueChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // m_udWindowedDeadband
            // 
            this.m_udWindowedDeadband.DecimalPlaces = 2;
            resources.ApplyResources(this.m_udWindowedDeadband, "m_udWindowedDeadband");
            this.m_udWindowedDeadband.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.m_udWindowedDeadband.Name = "m_udWindowedDeadband";
            this.m_udWindowedDeadband.ValueChanged += new System.EventHandler(this.m_udWindowedDeadband_ValueChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // m_udWindowedLow
            // 
            this.m_udWindowedLow.DecimalPlaces = 2;
            resources.ApplyResources(this.m_udWindowedLow, "m_udWindowedLow");
            this.m_udWindowedLow.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.m_udWindowedLow.Minimum = new decimal(new int[] {
            -1,
            -1,
            -1,
            -2147483648});
            this.m_udWindowedLow.Name = "m_udWindowedLow";
            this.m_udWindowedLow.ValueChanged += new System.EventHandler(this.m_udWindowedLow_ValueChanged);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // m_udWindowedHigh
            // 
            this.m_udWindowedHigh.DecimalPlaces = 2;
            resources.ApplyResources(this.m_udWindowedHigh, "m_udWindowedHigh");
            this.m_udWindowedHigh.Maximum = new decimal(new int[] {
            -1,
            -1,
            -1,
            0});
            this.m_udWindowedHigh.Minimum = new decimal(new int[] {
            -1,
            -1,
            -1,
            -2147483648});
            this.m_udWindowedHigh.Name = "m_udWindowedHigh";
            this.m_udWindowedHigh.ValueChanged += new System.EventHandler(this.m_udWindowedHigh_ValueChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // m_cbWindowedHigh
            // 
            resources.ApplyResources(this.m_cbWindowedHigh, "m_cbWindowedHigh");
            this.m_cbWindowedHigh.Name = "m_cbWindowedHigh";
            this.m_cbWindowedHigh.CheckedChanged += new System.EventHandler(this.m_cbWindowedHigh_CheckedChanged);
            // 
            // ChannelEvents
            // 
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "ChannelEvents";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.ChannelEvents_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_udDailyDebounce)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udDailyDeadband)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udDailyLow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udDailyHigh)).EndInit();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_udWindowedDebounce)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udWindowedDeadband)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udWindowedLow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_udWindowedHigh)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// Runs when the control is loaded, after the constructor's Reload, so the check boxes it
        /// reads already hold the stored states.
        /// </summary>
        private void ChannelEvents_Load(object sender, System.EventArgs e)
        {
            // The handlers are called by hand to set the enabled states only. blnInit stops them
            // from writing the unchanged check box states back.
            blnInit = true;
            // The designer gives debounce two decimal places. Setting it to 0 here shows whole
            // counts.
            this.m_udWindowedDebounce.DecimalPlaces = 0;
            this.m_udDailyDebounce.DecimalPlaces = 0;

            // The order of these calls does not matter, because each handler recomputes the shared
            // deadband and debounce state from both boxes. For example, with high checked and low
            // unchecked, m_udDailyDeadband is enabled after the first call and stays enabled after
            // the second, since high || low is still true.
            m_cbDailyHigh_CheckedChanged(this, null);
            m_cbDailyLow_CheckedChanged(this, null);
            m_cbWindowedHigh_CheckedChanged(this, null);
            m_cbWindowedLow_CheckedChanged(this, null);

            blnInit = false;
        }

        /// <summary>
        /// The high threshold and its two alarm boxes are enabled only while the high box is
        /// checked. Unchecking saves HighEnabled as false but leaves the threshold and alarm flags
        /// as they were, only greyed out.
        /// </summary>
        private void m_cbDailyHigh_CheckedChanged(object sender, System.EventArgs e)
        {
            m_udDailyHigh.Enabled = m_cbDailyHigh.Checked;
            m_cbDailyHighAlarm.Enabled = m_cbDailyHigh.Checked;
            m_cbDailyHighAlarmClear.Enabled = m_cbDailyHigh.Checked;
            // Deadband and debounce are shared by the high and low thresholds. They stay enabled
            // while either one is checked.
            m_udDailyDeadband.Enabled = m_cbDailyHigh.Checked || m_cbDailyLow.Checked;
            m_udDailyDebounce.Enabled = m_cbDailyHigh.Checked || m_cbDailyLow.Checked;
            // Only user changes after loading reach the settings. The same guard appears in every
            // handler below.
            if (!blnInit) m_Events.DailyEvents.HighEnabled = m_cbDailyHigh.Checked;
        }

        /// <summary>
        /// This mirrors the daily high handler for the low threshold and its alarm boxes, and it
        /// saves LowEnabled.
        /// </summary>
        private void m_cbDailyLow_CheckedChanged(object sender, System.EventArgs e)
        {
            m_udDailyLow.Enabled = m_cbDailyLow.Checked;
            m_cbDailyLowAlarm.Enabled = m_cbDailyLow.Checked;
            m_cbDailyLowAlarmClear.Enabled = m_cbDailyLow.Checked;
            m_udDailyDeadband.Enabled = m_cbDailyHigh.Checked || m_cbDailyLow.Checked;
            m_udDailyDebounce.Enabled = m_cbDailyHigh.Checked || m_cbDailyLow.Checked;
            if (!blnInit) m_Events.DailyEvents.LowEnabled = m_cbDailyLow.Checked;
        }

        /// <summary>
        /// This works like the daily high handler, but for the windowed group and
        /// WindowedEvents.HighEnabled.
        /// </summary>
        private void m_cbWindowedHigh_CheckedChanged(object sender, System.EventArgs e)
        {
            m_udWindowedHigh.Enabled = m_cbWindowedHigh.Checked;
            m_cbWindowedHighAlarm.Enabled = m_cbWindowedHigh.Checked;
            m_cbWindowedHighAlarmClear.Enabled = m_cbWindowedHigh.Checked;
            // The windowed deadband and debounce follow the same either-threshold rule as the
            // daily ones.
            m_udWindowedDeadband.Enabled = m_cbWindowedHigh.Checked || m_cbWindowedLow.Checked;
            m_udWindowedDebounce.Enabled = m_cbWindowedHigh.Checked || m_cbWindowedLow.Checked;
            if (!blnInit) m_Events.WindowedEvents.HighEnabled = m_cbWindowedHigh.Checked;
        }

        /// <summary>
        /// This is the windowed low counterpart. It saves WindowedEvents.LowEnabled and refreshes
        /// the shared windowed deadband and debounce state.
        /// </summary>
        private void m_cbWindowedLow_CheckedChanged(object sender, System.EventArgs e)
        {
            m_udWindowedLow.Enabled = m_cbWindowedLow.Checked;
            m_cbWindowedLowAlarm.Enabled = m_cbWindowedLow.Checked;
            m_cbWindowedLowAlarmClear.Enabled = m_cbWindowedLow.Checked;
            m_udWindowedDeadband.Enabled = m_cbWindowedHigh.Checked || m_cbWindowedLow.Checked;
            m_udWindowedDebounce.Enabled = m_cbWindowedHigh.Checked || m_cbWindowedLow.Checked;
            if (!blnInit) m_Events.WindowedEvents.LowEnabled = m_cbWindowedLow.Checked;
        }

        private void m_udDailyHigh_ValueChanged(object sender, System.EventArgs e)
        {
            // Any change to a threshold turns its alarm on. When blnInit is false, that also
            // raises the alarm handler, which saves SendAlarmHigh = true even if the user had
            // cleared it.
            m_cbDailyHighAlarm.Checked = true;
            // The value saved below is read after TruncateValue, so whatever that call does to the
            // control's value is what reaches the settings.
            m_udDailyHigh.TruncateValue();
            // The decimal is cast to float, so about 7 significant digits are kept. For example,
            // 1234.567891 is stored as roughly 1234.568.
            if (!blnInit) m_Events.DailyEvents.HighThreshold = (float)m_udDailyHigh.Value;
        }

        private void m_udDailyLow_ValueChanged(object sender, System.EventArgs e)
        {
            // This is the same rule as the daily high: editing the low threshold forces its alarm
            // on and saves that flag.
            m_cbDailyLowAlarm.Checked = true;
            // As with the high threshold, the stored value is read only after TruncateValue has
            // run on the control.
            m_udDailyLow.TruncateValue();
            if (!blnInit) m_Events.DailyEvents.LowThreshold = (float)m_udDailyLow.Value;
        }

        private void m_udWindowedHigh_ValueChanged(object sender, System.EventArgs e)
        {
            // Editing the windowed high threshold forces its alarm on and saves that flag.
            m_cbWindowedHighAlarm.Checked = true;
            // Windowed thresholds go through TruncateValue and the float cast in the same way as
            // the daily ones.
            m_udWindowedHigh.TruncateValue();
            if (!blnInit) m_Events.WindowedEvents.HighThreshold = (float)m_udWindowedHigh.Value;
        }

        private void m_udWindowedLow_ValueChanged(object sender, System.EventArgs e)
        {
            // Editing the windowed low threshold forces its alarm on and saves that flag.
            m_cbWindowedLowAlarm.Checked = true;
            // Same order as the other thresholds: first the forced alarm, then TruncateValue, then
            // the guarded save.
            m_udWindowedLow.TruncateValue();
            if (!blnInit) m_Events.WindowedEvents.LowThreshold = (float)m_udWindowedLow.Value;
        }

        private void m_udDailyDebounce_ValueChanged(object sender, System.EventArgs e)
        {
            // Convert.ToInt16 rounds a decimal to the nearest whole number, with ties going to the
            // even number, so 2.5 becomes 2. With DecimalPlaces set to 0, the value is normally
            // already whole. The 255 maximum keeps it well inside the short range.
            if (!blnInit) m_Events.DailyEvents.Debounce = Convert.ToInt16(m_udDailyDebounce.Value);
        }

        private void m_udWindowedDebounce_ValueChanged(object sender, System.EventArgs e)
        {
            // This converts the windowed debounce to a short with the same rounding and range as
            // the daily one.
            if (!blnInit) m_Events.WindowedEvents.Debounce = Convert.ToInt16(m_udWindowedDebounce.Value);
        }

        private void m_udWindowedDeadband_ValueChanged(object sender, System.EventArgs e)
        {
            // As with the thresholds, the value passes through TruncateValue before it is read and
            // saved.
            m_udWindowedDeadband.TruncateValue();
            // The deadband is stored as a float, with the same precision limit as the thresholds.
            if (!blnInit) m_Events.WindowedEvents.Deadband = (float)m_udWindowedDeadband.Value;
        }

        private void m_udDailyDeadband_ValueChanged(object sender, System.EventArgs e)
        {
            // This is the daily counterpart of the windowed deadband handler, and it writes
            // DailyEvents.Deadband.
            m_udDailyDeadband.TruncateValue();
            if (!blnInit) m_Events.DailyEvents.Deadband = (float)m_udDailyDeadband.Value;
        }

        private void m_cbDailyLowAlarm_CheckedChanged(object sender, System.EventArgs e)
        {
            // Alarm boxes are disabled while their threshold is off, but their checked state and
            // stored flag are kept.
            if (!blnInit) m_Events.DailyEvents.SendAlarmLow = m_cbDailyLowAlarm.Checked;
        }

        /// <summary>
        /// This flag is also saved indirectly. Editing the daily high threshold ticks this box, and
        /// if the box was unchecked, this handler then stores true.
        /// </summary>
        private void m_cbDailyHighAlarm_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!blnInit) m_Events.DailyEvents.SendAlarmHigh = m_cbDailyHighAlarm.Checked;
        }

        /// <summary>
        /// The windowed high alarm flag is set the same indirect way by
        /// m_udWindowedHigh_ValueChanged.
        /// </summary>
        private void m_cbWindowedHighAlarm_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!blnInit) m_Events.WindowedEvents.SendAlarmHigh = m_cbWindowedHighAlarm.Checked;
        }

        /// <summary>
        /// The windowed low alarm flag is also ticked whenever the windowed low threshold is
        /// edited.
        /// </summary>
        private void m_cbWindowedLowAlarm_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!blnInit) m_Events.WindowedEvents.SendAlarmLow = m_cbWindowedLowAlarm.Checked;
        }

        /// <summary>
        /// Alarm-clear flags stand alone. No handler ties them to the alarm flags, so a clear can
        /// stay set while its alarm is off.
        /// </summary>
        private void m_cbDailyHighAlarmClear_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!blnInit) m_Events.DailyEvents.SendAlarmClearHigh = m_cbDailyHighAlarmClear.Checked;
        }

        private void m_cbDailyLowAlarmClear_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!blnInit) m_Events.DailyEvents.SendAlarmClearLow = m_cbDailyLowAlarmClear.Checked;
        }

        private void m_cbWindowedHighAlarmClear_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!blnInit) m_Events.WindowedEvents.SendAlarmClearHigh = m_cbWindowedHighAlarmClear.Checked;
        }

        /// <summary>
        /// This is the last of the eight flag handlers. Like the others, it only saves its check
        /// box state, with no enable or range logic.
        /// </summary>
        private void m_cbWindowedLowAlarmClear_CheckedChanged(object sender, System.EventArgs e)
        {
            if (!blnInit) m_Events.WindowedEvents.SendAlarmClearLow = m_cbWindowedLowAlarmClear.Checked;
        }
    }
}
