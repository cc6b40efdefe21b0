/*
 * Shows two daily times, each paired with an on/off check box, and keeps all four controls in step
 * with the host's properties object through Windows Forms data binding instead of handlers that
 * copy values. The host assigns Properties, and optionally Logger, ParentObject and
 * ConnectionMode, through the interface members. Of these, only Properties is read by this
 * control's own code. It has to be set before Load, because the bindings capture the object held
 * at that moment. The two CheckedChanged handlers then make each time picker editable only while
 * its check box is ticked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DalleRex.Logger.XiLog.UI.Interfaces;
using Valmebex.Logger.XiLog.HW;
namespace DalleRex.Logger.XiLog.UI.Program
{
	/// <summary>
	/// Panel for two daily message times, each with an on/off flag. All four controls are
	/// data-bound to Properties by member name.
	/// </summary>
	public class Messages :  System.Windows.Forms.UserControl, IProgram, IManageDevice
	{
        /// <summary>
        /// Bound to FlagMTT on first load; each change of its Checked state, whether by click or by
        /// binding, enables or disables m_dtMTT.
        /// </summary>
        private System.Windows.Forms.CheckBox m_cbMTT;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox m_cbMRT;
        /// <summary>
        /// Shows hours and minutes only, through the HH:mm custom format with up-down arrows, and
        /// is bound to TimeMTT; the date part of the bound value is not displayed.
        /// </summary>
        private System.Windows.Forms.DateTimePicker m_dtMTT;
        private System.Windows.Forms.DateTimePicker m_dtMRT;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Logger, parent object and connection mode are only stored and returned here; Properties
        /// is the one this control reads, in Messages_Load.
        /// </summary>
        private XiLogLogger m_Logger;
        private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_Properties;
        private object m_parentObject;
        private XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;

		public Messages()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            this.Text = XiLogRes.GetResourceString("srMessages");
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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Messages));
            this.m_cbMTT = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_dtMTT = new System.Windows.Forms.DateTimePicker();
            this.m_dtMRT = new System.Windows.Forms.DateTimePicker();
            this.m_cbMRT = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cbMTT
            // 
            this.m_cbMTT.AccessibleDescription = resources.GetString("m_cbMTT.AccessibleDescription");
            this.m_cbMTT.AccessibleName = resources.GetString("m_cbMTT.AccessibleName");
            this.m_cbMTT.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_cbMTT.Anchor")));
            this.m_cbMTT.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_cbMTT.Appearance")));
            this.m_cbMTT.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_cbMTT.BackgroundImage")));
            this.m_cbMTT.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbMTT.CheckAlign")));
            this.m_cbMTT.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_cbMTT.Dock")));
            this.m_cbMTT.Enabled = ((bool)(resources.GetObject("m_cbMTT.Enabled")));
            this.m_cbMTT.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_cbMTT.FlatStyle")));
            this.m_cbMTT.Font = ((System.Drawing.Font)(resources.GetObject("m_cbMTT.Font")));
            this.m_cbMTT.Image = ((System.Drawing.Image)(resources.GetObject("m_cbMTT.Image")));
            this.m_cbMTT.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbMTT.ImageAlign")));
            this.m_cbMTT.ImageIndex = ((int)(resources.GetObject("m_cbMTT.ImageIndex")));
            this.m_cbMTT.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_cbMTT.ImeMode")));
            this.m_cbMTT.Location = ((System.Drawing.Point)(resources.GetObject("m_cbMTT.Location")));
            this.m_cbMTT.Name = "m_cbMTT";
            this.m_cbMTT.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_cbMTT.RightToLeft")));
            this.m_cbMTT.Size = ((System.Drawing.Size)(resources.GetObject("m_cbMTT.Size")));
            this.m_cbMTT.TabIndex = ((int)(resources.GetObject("m_cbMTT.TabIndex")));
            this.m_cbMTT.Text = resources.GetString("m_cbMTT.Text");
            this.m_cbMTT.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbMTT.TextAlign")));
            this.m_cbMTT.Visible = ((bool)(resources.GetObject("m_cbMTT.Visible")));
            this.m_cbMTT.CheckedChanged += new System.EventHandler(this.m_cbMTT_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = resources.GetString("groupBox1.AccessibleDescription");
            this.groupBox1.AccessibleName = resources.GetString("groupBox1.AccessibleName");
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox1.Anchor")));
            this.groupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox1.BackgroundImage")));
            this.groupBox1.Controls.Add(this.m_dtMTT);
            this.groupBox1.Controls.Add(this.m_dtMRT);
            this.groupBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox1.Dock")));
            this.groupBox1.Enabled = ((bool)(resources.GetObject("groupBox1.Enabled")));
            this.groupBox1.Font = ((System.Drawing.Font)(resources.GetObject("groupBox1.Font")));
            this.groupBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox1.ImeMode")));
            this.groupBox1.Location = ((System.Drawing.Point)(resources.GetObject("groupBox1.Location")));
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox1.RightToLeft")));
            this.groupBox1.Size = ((System.Drawing.Size)(resources.GetObject("groupBox1.Size")));
            this.groupBox1.TabIndex = ((int)(resources.GetObject("groupBox1.TabIndex")));
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = resources.GetString("groupBox1.Text");
            this.groupBox1.Visible = ((bool)(resources.GetObject("groupBox1.Visible")));
            // 
            // m_dtMTT
            // 
            this.m_dtMTT.AccessibleDescription = resources.GetString("m_dtMTT.AccessibleDescription");
            this.m_dtMTT.AccessibleName = resources.GetString("m_dtMTT.AccessibleName");
            this.m_dtMTT.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_dtMTT.Anchor")));
            this.m_dtMTT.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_dtMTT.BackgroundImage")));
            this.m_dtMTT.CalendarFont = ((System.Drawing.Font)(resources.GetObject("m_dtMTT.CalendarFont")));
            this.m_dtMTT.CustomFormat = "HH:mm";
            this.m_dtMTT.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_dtMTT.Dock")));
            this.m_dtMTT.DropDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("m_dtMTT.DropDownAlign")));
            this.m_dtMTT.Enabled = ((bool)(resources.GetObject("m_dtMTT.Enabled")));
            this.m_dtMTT.Font = ((System.Drawing.Font)(resources.GetObject("m_dtMTT.Font")));
            this.m_dtMTT.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_dtMTT.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_dtMTT.ImeMode")));
            this.m_dtMTT.Location = ((System.Drawing.Point)(resources.GetObject("m_dtMTT.Location")));
            this.m_dtMTT.Name = "m_dtMTT";
            this.m_dtMTT.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_dtMTT.RightToLeft")));
            this.m_dtMTT.ShowUpDown = true;
            this.m_dtMTT.Size = ((System.Drawing.Size)(resources.GetObject("m_dtMTT.Size")));
            this.m_dtMTT.TabIndex = ((int)(resources.GetObject("m_dtMTT.TabIndex")));
            this.m_dtMTT.Value = new System.DateTime(2006, 10, 3, 7, 0, 0, 0);
            this.m_dtMTT.Visible = ((bool)(resources.GetObject("m_dtMTT.Visible")));
            // 
            // m_dtMRT
            // 
            this.m_dtMRT.AccessibleDescription = resources.GetString("m_dtMRT.AccessibleDescription");
            this.m_dtMRT.AccessibleName = resources.GetString("m_dtMRT.AccessibleName");
            this.m_dtMRT.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_dtMRT.Anchor")));
            this.m_dtMRT.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_dtMRT.BackgroundImage")));
            this.m_dtMRT.CalendarFont = ((System.Drawing.Font)(resources.GetObject("m_dtMRT.CalendarFont")));
            this.m_dtMRT.CustomFormat = "HH:mm";
            this.m_dtMRT.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_dtMRT.Dock")));
            this.m_dtMRT.DropDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("m_dtMRT.DropDownAlign")));
            this.m_dtMRT.Enabled = ((bool)(resources.GetObject("m_dtMRT.Enabled")));
            this.m_dtMRT.Font = ((System.Drawing.Font)(resources.GetObject("m_dtMRT.Font")));
            this.m_dtMRT.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_dtMRT.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_dtMRT.ImeMode")));
            this.m_dtMRT.Location = ((System.Drawing.Point)(resources.GetObject("m_dtMRT.Location")));
            this.m_dtMRT.Name = "m_dtMRT";
            this.m_dtMRT.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_dtMRT.RightToLeft")));
            this.m_dtMRT.ShowUpDown = true;
            this.m_dtMRT.Size = ((System.Drawing.Size)(resources.GetObject("m_dtMRT.Size")));
            this.m_dtMRT.TabIndex = ((int)(resources.GetObject("m_dtMRT.TabIndex")));
            this.m_dtMRT.Value = new System.DateTime(2006, 10, 3, 15, 0, 0, 0);
            this.m_dtMRT.Visible = ((bool)(resources.GetObject("m_dtMRT.Visible")));
            // 
            // m_cbMRT
            // 
            this.m_cbMRT.AccessibleDescription = resources.GetString("m_cbMRT.AccessibleDescription");
            this.m_cbMRT.AccessibleName = resources.GetString("m_cbMRT.AccessibleName");
            this.m_cbMRT.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_cbMRT.Anchor")));
            this.m_cbMRT.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("m_cbMRT.Appearance")));
            this.m_cbMRT.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_cbMRT.BackgroundImage")));
            this.m_cbMRT.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbMRT.CheckAlign")));
            this.m_cbMRT.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_cbMRT.Dock")));
            this.m_cbMRT.Enabled = ((bool)(resources.GetObject("m_cbMRT.Enabled")));
            this.m_cbMRT.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("m_cbMRT.FlatStyle")));
            this.m_cbMRT.Font = ((System.Drawing.Font)(resources.GetObject("m_cbMRT.Font")));
            this.m_cbMRT.Image = ((System.Drawing.Image)(resources.GetObject("m_cbMRT.Image")));
            this.m_cbMRT.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbMRT.ImageAlign")));
            this.m_cbMRT.ImageIndex = ((int)(resources.GetObject("m_cbMRT.ImageIndex")));
            this.m_cbMRT.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_cbMRT.ImeMode")));
            this.m_cbMRT.Location = ((System.Drawing.Point)(resources.GetObject("m_cbMRT.Location")));
            this.m_cbMRT.Name = "m_cbMRT";
            this.m_cbMRT.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_cbMRT.RightToLeft")));
            this.m_cbMRT.Size = ((System.Drawing.Size)(resources.GetObject("m_cbMRT.Size")));
            this.m_cbMRT.TabIndex = ((int)(resources.GetObject("m_cbMRT.TabIndex")));
            this.m_cbMRT.Text = resources.GetString("m_cbMRT.Text");
            this.m_cbMRT.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("m_cbMRT.TextAlign")));
            this.m_cbMRT.Visible = ((bool)(resources.GetObject("m_cbMRT.Visible")));
            this.m_cbMRT.CheckedChanged += new System.EventHandler(this.m_cbMRT_CheckedChanged);
            // 
            // Messages
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.m_cbMRT);
            this.Controls.Add(this.m_cbMTT);
            this.Controls.Add(this.groupBox1);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "Messages";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.Load += new System.EventHandler(this.Messages_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Load can run more than once for the same control. Adding a second binding for the same
        /// control property throws, so a binding is added only when none exists. The bindings keep
        /// pointing at the Properties object present at first load, and the bound values replace
        /// the designer's default times.
        /// </summary>
        private void Messages_Load(object sender, System.EventArgs e)
        {
            if (m_cbMTT.DataBindings.Count==0)
            {
                // The member names are resolved by reflection when the binding is added. Renaming
                // FlagMTT, FlagMRT, TimeMTT or TimeMRT breaks binding at runtime, not at compile
                // time.
                m_cbMTT.DataBindings.Add("Checked",Properties,"FlagMTT");
            }
            // Each control is checked on its own, since bindings belong to each control and the
            // m_cbMTT count says nothing about the other three.
            if (m_cbMRT.DataBindings.Count==0) m_cbMRT.DataBindings.Add("Checked",Properties,"FlagMRT");
            if (m_dtMTT.DataBindings.Count==0) m_dtMTT.DataBindings.Add("Value",Properties,"TimeMTT");
            if (m_dtMRT.DataBindings.Count==0) m_dtMRT.DataBindings.Add("Value",Properties,"TimeMRT");
        }

        /// <summary>
        /// A time can be edited only while its flag is set. If the bound value leaves Checked
        /// unchanged, no event fires and the picker keeps its designer Enabled state.
        /// </summary>
        private void m_cbMTT_CheckedChanged(object sender, System.EventArgs e)
        {
            m_dtMTT.Enabled = m_cbMTT.Checked;
        }

        private void m_cbMRT_CheckedChanged(object sender, System.EventArgs e)
        {
            // Mirrors the MTT handler for the second flag and picker pair.
            m_dtMRT.Enabled = m_cbMRT.Checked;
        }
	}
}
