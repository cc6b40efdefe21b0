/*
 * Edits a weekly standby window held in Properties.Standby: a start time, an end time and seven
 * day flags, shown next to a battery estimate. Standby_Load copies the stored values into the
 * controls while m_Loading is true, then runs a single estimate. After that, each change handler
 * writes its one value back into Properties.Standby and calls batteryEstimator1.Calculate with the
 * whole Properties object. Values move only through these explicit assignments, with no data
 * binding, so Properties has to be set before the control loads and stays the one object every
 * handler changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DalleRex.Logger.XiLog.UI.Interfaces;
using Valmebex.Logger.XiLog.HW.Properties;
using DalleRex.Logger.XiLog.UI.Util;
using Valmebex.Logger.XiLog.HW;

namespace DalleRex.Logger.XiLog.UI.Program
{
	/// <summary>
	/// Panel for the weekly standby schedule. Every edit is written straight into
	/// Properties.Standby, and the battery estimate is then recalculated from the whole Properties
	/// object.
	/// </summary>
	public class Standby : System.Windows.Forms.UserControl, IProgram, IManageDevice
	{
        /// <summary>
        /// Holds the seven day check boxes and sits inside groupBox2 together with the two pickers
        /// and their labels.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Set to Custom format in code, while ApplyResources supplies its remaining settings; its
        /// ValueChanged handler writes Properties.Standby.Start.
        /// </summary>
        private System.Windows.Forms.DateTimePicker m_dtOnTime;
        private System.Windows.Forms.DateTimePicker m_dtOffTime;
        private System.Windows.Forms.CheckBox m_cbMonday;
        private System.Windows.Forms.CheckBox m_cbTuesday;
        private System.Windows.Forms.CheckBox m_cbWednesday;
        private System.Windows.Forms.CheckBox m_cbThursday;
        private System.Windows.Forms.CheckBox m_cbFriday;
        private System.Windows.Forms.CheckBox m_cbSaturday;
        private System.Windows.Forms.CheckBox m_cbSunday;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Calculate is called on it once after load and again after every edit the handlers
        /// accept, each time with the whole Properties object rather than only the standby part.
        /// </summary>
        private BatteryEstimator batteryEstimator1;

        private System.ComponentModel.Container components = null;
        /// <summary>
        /// True while Standby_Load fills the controls. Setting Value or Checked in code raises the
        /// change handlers, and without this guard each one would write back and recalculate once
        /// per control.
        /// </summary>
        private bool m_Loading = false;

        /// <summary>
        /// Logger, parent object and connection mode are only stored and returned; Properties is
        /// the object every handler reads and writes.
        /// </summary>
        private XiLogLogger m_Logger;
        private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_Properties;
        private object m_parentObject;
        private XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;

		public Standby()
		{
            InitializeComponent();
            this.Text = XiLogRes.GetResourceString("srStandby");
		}
        #region IProgram Members

        public XiLogLogger Logger
        {
            get { return m_Logger;}
            set { m_Logger = value; }
        }

        public Valmebex.Logger.XiLog.HW.Properties.XiLogProperties Properties
        {
            get { return m_Properties; }
            set { m_Properties = value; }
        }

        public bool IsSerialOnly
        {
            get { return false; }
        }
        public object ParentObject
        {
            get { return m_parentObject; }
            set { m_parentObject = value; }
        }

        #endregion

        #region IManageDevice Members

        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode
        {
            get { return m_ConnectionMode; }
            set { m_ConnectionMode = value; }
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Standby));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_cbTuesday = new System.Windows.Forms.CheckBox();
            this.m_cbMonday = new System.Windows.Forms.CheckBox();
            this.m_cbWednesday = new System.Windows.Forms.CheckBox();
            this.m_cbSunday = new System.Windows.Forms.CheckBox();
            this.m_cbFriday = new System.Windows.Forms.CheckBox();
            this.m_cbThursday = new System.Windows.Forms.CheckBox();
            this.m_cbSaturday = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_dtOnTime = new System.Windows.Forms.DateTimePicker();
            this.m_dtOffTime = new System.Windows.Forms.DateTimePicker();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.batteryEstimator1 = new BatteryEstimator();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_cbTuesday);
            this.groupBox1.Controls.Add(this.m_cbMonday);
            this.groupBox1.Controls.Add(this.m_cbWednesday);
            this.groupBox1.Controls.Add(this.m_cbSunday);
            this.groupBox1.Controls.Add(this.m_cbFriday);
            this.groupBox1.Controls.Add(this.m_cbThursday);
            this.groupBox1.Controls.Add(this.m_cbSaturday);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_cbTuesday
            // 
            resources.ApplyResources(this.m_cbTuesday, "m_cbTuesday");
            this.m_cbTuesday.Name = "m_cbTuesday";
            this.m_cbTuesday.CheckedChanged += new System.EventHandler(this.m_cbTuesday_CheckedChanged);
            // 
            // m_cbMonday
            // 
            resources.ApplyResources(this.m_cbMonday, "m_cbMonday");
            this.m_cbMonday.Name = "m_cbMonday";
            this.m_cbMonday.CheckedChanged += new System.EventHandler(this.m_cbMonday_CheckedChanged);
            // 
            // m_cbWednesday
            // 
            resources.ApplyResources(this.m_cbWednesday, "m_cbWednesday");
            this.m_cbWednesday.Name = "m_cbWednesday";
            this.m_cbWednesday.CheckedChanged += new System.EventHandler(this.m_cbWednesday_CheckedChanged);
            // 
            // m_cbSunday
            // 
            resources.ApplyResources(this.m_cbSunday, "m_cbSunday");
            this.m_cbSunday.Name = "m_cbSunday";
            this.m_cbSunday.CheckedChanged += new System.EventHandler(this.m_cbSunday_CheckedChanged);
            // 
            // m_cbFriday
            // 
            resources.ApplyResources(this.m_cbFriday, "m_cbFriday");
            this.m_cbFriday.Name = "m_cbFriday";
            this.m_cbFriday.CheckedChanged += new System.EventHandler(this.m_cbFriday_CheckedChanged);
            // 
            // m_cbThursday
            // 
            resources.ApplyResources(this.m_cbThursday, "m_cbThursday");
            this.m_cbThursday.Name = "m_cbThursday";
            this.m_cbThursday.CheckedChanged += new System.EventHandler(this.m_cbThursday_CheckedChanged);
            // 
            // m_cbSaturday
            // 
            resources.ApplyResources(this.m_cbSaturday, "m_cbSaturday");
            this.m_cbSaturday.Name = "m_cbSaturday";
            this.m_cbSaturday.CheckedChanged += new System.EventHandler(this.m_cbSaturday_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_dtOnTime
            // 
            resources.ApplyResources(this.m_dtOnTime, "m_dtOnTime");
            this.m_dtOnTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_dtOnTime.Name = "m_dtOnTime";
            this.m_dtOnTime.ShowUpDown = true;
            this.m_dtOnTime.ValueChanged += new System.EventHandler(this.m_dtOnTime_ValueChanged);
            // 
            // m_dtOffTime
            // 
            resources.ApplyResources(this.m_dtOffTime, "m_dtOffTime");
            this.m_dtOffTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_dtOffTime.Name = "m_dtOffTime";
            this.m_dtOffTime.ShowUpDown = true;
            this.m_dtOffTime.ValueChanged += new System.EventHandler(this.m_dtOffTime_ValueChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.m_dtOnTime);
            this.groupBox2.Controls.Add(this.groupBox1);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.m_dtOffTime);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // batteryEstimator1
            // 
            resources.ApplyResources(this.batteryEstimator1, "batteryEstimator1");
            this.batteryEstimator1.Name = "batteryEstimator1";
            // 
            // Standby
            // 
            this.Controls.Add(this.batteryEstimator1);
            this.Controls.Add(this.groupBox2);
            this.Name = "Standby";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.Standby_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        /// <summary>
        /// Properties must be assigned before the control loads. A null Properties, or a stored
        /// time outside the picker's MinDate and MaxDate, throws here. The error is logged, not
        /// rethrown, and controls after the failing line keep their designer values.
        /// </summary>
        private void Standby_Load(object sender, System.EventArgs e)
        {
            // Set before the first assignment, because assigning Value below can raise
            // m_dtOnTime_ValueChanged at once.
            m_Loading=true;
            try
            {
                // Both pickers take the full stored DateTime, date part included, not just the
                // time of day.
                m_dtOnTime.Value = Properties.Standby.Start;
                // A change event fires only when the new value differs from the current one, so
                // some handlers may not run at all; the guard covers either case.
                m_dtOffTime.Value = Properties.Standby.End;
        
                // Each box copies its own flag from Days, so the seven boxes show the stored
                // weekday pattern, such as Monday to Friday ticked and the weekend clear.
                m_cbMonday.Checked = Properties.Standby.Days.Monday;
                m_cbTuesday.Checked = Properties.Standby.Days.Tuesday;
                m_cbWednesday.Checked = Properties.Standby.Days.Wednesday;
                m_cbThursday.Checked = Properties.Standby.Days.Thursday;
                m_cbFriday.Checked = Properties.Standby.Days.Friday;
                m_cbSaturday.Checked = Properties.Standby.Days.Saturday;
                m_cbSunday.Checked = Properties.Standby.Days.Sunday;
                // One estimate after every value is in place, since the guarded handlers skipped
                // theirs.
                batteryEstimator1.Calculate(Properties);
            }
            catch(System.Exception exp)
            {
                // The control itself is passed as the source of the logged error.
                XiLogLoggerPlugIn.LogError(this,exp);
            }
			// Reset after the catch, so the handlers work again even when loading failed partway.
			m_Loading=false;

        }

        /// <summary>
        /// Each day box updates only its own day flag, then recalculates. Nothing happens while
        /// loading.
        /// </summary>
        private void m_cbMonday_CheckedChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            // Only Monday's flag is written; the other six days and both times in
            // Properties.Standby stay as they are.
            Properties.Standby.Days.Monday = m_cbMonday.Checked;
            // Runs once per change, so ticking Monday and then Tuesday gives two recalculations,
            // each seeing every value written so far.
            batteryEstimator1.Calculate(Properties);
        }

        private void m_cbTuesday_CheckedChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            Properties.Standby.Days.Tuesday = m_cbTuesday.Checked;
            batteryEstimator1.Calculate(Properties);
        }

        private void m_cbWednesday_CheckedChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            Properties.Standby.Days.Wednesday = m_cbWednesday.Checked;
            batteryEstimator1.Calculate(Properties);
        }

        private void m_cbThursday_CheckedChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            Properties.Standby.Days.Thursday = m_cbThursday.Checked;
            batteryEstimator1.Calculate(Properties);
        }

        private void m_cbFriday_CheckedChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            Properties.Standby.Days.Friday = m_cbFriday.Checked;
            batteryEstimator1.Calculate(Properties);
        }

        private void m_cbSaturday_CheckedChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            Properties.Standby.Days.Saturday = m_cbSaturday.Checked;
            batteryEstimator1.Calculate(Properties);
        }

        private void m_cbSunday_CheckedChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            Properties.Standby.Days.Sunday = m_cbSunday.Checked;
            batteryEstimator1.Calculate(Properties);
        }

        /// <summary>
        /// The picker's whole DateTime becomes the start, so any date part it carries is stored
        /// too.
        /// </summary>
        private void m_dtOnTime_ValueChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            // Start is overwritten with each step of the up-down arrows, so every step triggers
            // its own recalculation.
            Properties.Standby.Start = m_dtOnTime.Value;
            batteryEstimator1.Calculate(Properties);
        }

        /// <summary>
        /// Neither handler checks how the off time relates to the on time. Any pair is stored as
        /// picked.
        /// </summary>
        private void m_dtOffTime_ValueChanged(object sender, System.EventArgs e)
        {
			if (m_Loading) return;
            // Writes only End, then recalculates from the full Properties object, so the estimate
            // combines this new end with the current start.
            Properties.Standby.End = m_dtOffTime.Value;
            batteryEstimator1.Calculate(Properties);
        }
	}
}
