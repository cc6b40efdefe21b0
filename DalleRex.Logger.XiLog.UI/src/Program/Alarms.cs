/*
 * Shows and edits a logger's alarm settings: a standby time in minutes, which the designer caps at
 * 999999, and two phone numbers. When the control loads, each of these controls is bound to a
 * named property of the XiLogProperties object held in Properties. Edits therefore go into that
 * object, and this control has no save step of its own. Properties must be assigned before the
 * control first loads. Logger, ParentObject and ConnectionMode are only stored here for the
 * hosting code.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;

namespace DalleRex.Logger.XiLog.UI.Program
{
    public class Alarms : UserControl, DalleRex.Logger.XiLog.UI.Interfaces.IProgram, DalleRex.Logger.XiLog.UI.Interfaces.IManageDevice
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private DalleRex.Logger.XiLog.UI.Custom.NumberCtrl m_udMinutes;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private DalleRex.Logger.XiLog.UI.Custom.PhoneNumberCtrl m_tbNumber1;
        private DalleRex.Logger.XiLog.UI.Custom.PhoneNumberCtrl m_tbNumber2;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Alarms()
        {
            InitializeComponent();

            // The title comes from the resource table; a TabPageEx built around this control
            // copies it as its tab caption.
            this.Text = XiLogRes.GetResourceString("srAlarms");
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Alarms));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.m_udMinutes = new DalleRex.Logger.XiLog.UI.Custom.NumberCtrl();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_tbNumber2 = new DalleRex.Logger.XiLog.UI.Custom.PhoneNumberCtrl();
            this.m_tbNumber1 = new DalleRex.Logger.XiLog.UI.Custom.PhoneNumberCtrl();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_udMinutes)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.m_udMinutes);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_udMinutes
            // 
            resources.ApplyResources(this.m_udMinutes, "m_udMinutes");
            this.m_udMinutes.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.m_udMinutes.Name = "m_udMinutes";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.m_tbNumber2);
            this.groupBox2.Controls.Add(this.m_tbNumber1);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.label4);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // m_tbNumber2
            // 
            resources.ApplyResources(this.m_tbNumber2, "m_tbNumber2");
            this.m_tbNumber2.Name = "m_tbNumber2";
            // 
            // m_tbNumber1
            // 
            resources.ApplyResources(this.m_tbNumber1, "m_tbNumber1");
            this.m_tbNumber1.Name = "m_tbNumber1";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // Alarms
            // 
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox1);
            this.Name = "Alarms";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.Alarms_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_udMinutes)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Event Handlers
        private void Alarms_Load(object sender, EventArgs e)
        {
            // Each Count check stops a repeated Load from adding a second binding to the same
            // property, which WinForms rejects with an exception. Because of the check, a binding
            // keeps the Properties object it found at first load, even if Properties is replaced
            // later.
            if (m_udMinutes.DataBindings.Count == 0) m_udMinutes.DataBindings.Add("Value", Properties, "AlarmStandby");

            if (m_tbNumber1.DataBindings.Count == 0) m_tbNumber1.DataBindings.Add("Text", Properties, "AlarmNumber1");
            if (m_tbNumber2.DataBindings.Count == 0) m_tbNumber2.DataBindings.Add("Text", Properties, "AlarmNumber2");
        }
        #endregion

        #region IProgram Members
        
        XiLogLogger m_Logger = null;
        public XiLogLogger Logger
        {
            get { return m_Logger; }
            set { m_Logger = value; }
        }

        XiLogProperties m_Properties = null;
        public Valmebex.Logger.XiLog.HW.Properties.XiLogProperties Properties
        {
            get { return m_Properties; }
            set { m_Properties = value; }
        }

		#endregion

		/// <summary>
		/// This page returns a constant false, whatever ConnectionMode holds.
		/// </summary>
		public bool IsSerialOnly
		{
			get { return false; }
		}

        object m_parentObject;
		#region IManageDevice Members

		public object ParentObject
		{
			get	{ return m_parentObject; }
			set	{ m_parentObject = value; }
		}

		#endregion

        #region IProgram Members

        XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;

        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode
        {
            get { return m_ConnectionMode; }
            set { m_ConnectionMode = value; }
        }

        #endregion
    }
}
