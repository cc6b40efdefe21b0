/*
 * A settings panel for XiLog exports: it shows the serial port, the WINS export folder and its
 * enabled flag, and the alarm export flag and folder, all held in one XiLogSettings object. The
 * controls are filled from that object at construction and again whenever Settings is assigned.
 * SaveCfg reverses the flow, copying every control back into the object and saving it. The two
 * browse buttons change the folders only through folder dialogs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.CommonStuff;
using Valmebex.SerialComms;
using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW;

namespace DalleRex.Logger.XiLog.UI
{
	/// <summary>
	/// Summary description for XiLogFileProperties.
	/// </summary>
	public class XiLogFileProperties : System.Windows.Forms.UserControl
	{
		private Valmebex.SerialComms.CommsSetupControl commsSetupControl2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonBrowse;
		private Valmebex.CommonStuff.ValmebexLabel valmebexLabelPath;
        private System.Windows.Forms.CheckBox checkBoxEnabled;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox chkAlarms;
        private System.Windows.Forms.Label label_AlarmLocation;
        private System.Windows.Forms.Button btnAlarmBrowse;
        private System.Windows.Forms.TextBox textBox_AlarmLocation;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The panel starts on a freshly constructed settings object, so it shows that object's
		/// values until a caller assigns Settings.
		/// </summary>
		private XiLogSettings m_Settings = new XiLogSettings();

		/// <summary>
		/// AddComms must run after InitializeComponent so commsSetupControl2 exists. It replaces
		/// the designer's default of port 1 with the stored port.
		/// </summary>
		public XiLogFileProperties()
		{
			InitializeComponent();
			AddComms();
			// The controls are filled from the settings object held at construction. Assigning
			// Settings later reloads them from the new object.
			valmebexLabelPath.Text = m_Settings.WINSExportPath;
            checkBoxEnabled.Checked = m_Settings.WINSExportEnabled;
            chkAlarms.Checked = m_Settings.ExportAlarms;
            textBox_AlarmLocation.Text = m_Settings.AlarmsExportLocation;
		}

		private void AddComms()
		{
			// Only the stored port is passed in. The comms control is re-initialised from this new
			// object each time AddComms runs.
			SerialPortSettings	settings = new SerialPortSettings(m_Settings.Port);
			commsSetupControl2.Initialise(settings, ControlFlags.NoControls, ControlFlags.NoControls);
		}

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

		/// <summary>
		/// Every control value is copied into m_Settings before Save, so the saved settings match
		/// the panel. They go to whatever object Settings holds at that moment.
		/// </summary>
		public void SaveCfg()
		{
			// The port is read back from the comms control rather than from the object built in
			// AddComms, so a port chosen on the panel is what gets saved.
			m_Settings.Port = commsSetupControl2.Port;
			m_Settings.WINSExportPath = valmebexLabelPath.Text;
			m_Settings.WINSExportEnabled = checkBoxEnabled.Checked;
            m_Settings.ExportAlarms = chkAlarms.Checked;
            m_Settings.AlarmsExportLocation = textBox_AlarmLocation.Text;
			m_Settings.Save();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XiLogFileProperties));
            Valmebex.SerialComms.SerialPortSettings serialPortSettings26 = new Valmebex.SerialComms.SerialPortSettings();
            this.commsSetupControl2 = new Valmebex.SerialComms.CommsSetupControl();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.checkBoxEnabled = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.valmebexLabelPath = new Valmebex.CommonStuff.ValmebexLabel();
            this.chkAlarms = new System.Windows.Forms.CheckBox();
            this.label_AlarmLocation = new System.Windows.Forms.Label();
            this.btnAlarmBrowse = new System.Windows.Forms.Button();
            this.textBox_AlarmLocation = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // commsSetupControl2
            // 
            resources.ApplyResources(this.commsSetupControl2, "commsSetupControl2");
            this.commsSetupControl2.Name = "commsSetupControl2";
            this.commsSetupControl2.Port = ((byte)(1));
            serialPortSettings26.BaudRate = Valmebex.SerialComms.BaudRate.Baud9600;
            serialPortSettings26.Port = ((byte)(1));
            this.commsSetupControl2.SerialPortSettings = serialPortSettings26;
            this.commsSetupControl2.ValidControlFlags = ((Valmebex.SerialComms.ControlFlags)(0x0003));
            this.commsSetupControl2.VisibleControlFlags = ((Valmebex.SerialComms.ControlFlags)(0x0003));
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.tableLayoutPanel1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.buttonBrowse, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxEnabled, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.valmebexLabelPath, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkAlarms, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnAlarmBrowse, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.textBox_AlarmLocation, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.label_AlarmLocation, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // buttonBrowse
            // 
            resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // checkBoxEnabled
            // 
            resources.ApplyResources(this.checkBoxEnabled, "checkBoxEnabled");
            this.checkBoxEnabled.Name = "checkBoxEnabled";
            this.checkBoxEnabled.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // valmebexLabelPath
            // 
            resources.ApplyResources(this.valmebexLabelPath, "valmebexLabelPath");
            this.valmebexLabelPath.AutoEllipsis = true;
            this.valmebexLabelPath.Name = "valmebexLabelPath";
            // 
            // chkAlarms
            // 
            resources.ApplyResources(this.chkAlarms, "chkAlarms");
            this.chkAlarms.Name = "chkAlarms";
            this.chkAlarms.UseVisualStyleBackColor = true;
            // 
            // label_AlarmLocation
            // 
            resources.ApplyResources(this.label_AlarmLocation, "label_AlarmLocation");
            this.label_AlarmLocation.Name = "label_AlarmLocation";
            // 
            // btnAlarmBrowse
            // 
            resources.ApplyResources(this.btnAlarmBrowse, "btnAlarmBrowse");
            this.btnAlarmBrowse.Name = "btnAlarmBrowse";
            this.btnAlarmBrowse.UseVisualStyleBackColor = true;
            this.btnAlarmBrowse.Click += new System.EventHandler(this.btnAlarmBrowse_Click);
            // 
            // textBox_AlarmLocation
            // 
            resources.ApplyResources(this.textBox_AlarmLocation, "textBox_AlarmLocation");
            this.textBox_AlarmLocation.Name = "textBox_AlarmLocation";
            this.textBox_AlarmLocation.ReadOnly = true;
            // 
            // XiLogFileProperties
            // 
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.commsSetupControl2);
            this.Name = "XiLogFileProperties";
            resources.ApplyResources(this, "$this");
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
		}
		#endregion

        public XiLogSettings Settings
        {
            set
            {
                m_Settings = value;
                // AddComms reruns so the comms control shows the new object's port. The four loads
                // below mirror the constructor, so a new setting needs adding here, there and in
                // SaveCfg.
                AddComms();
                valmebexLabelPath.Text = m_Settings.WINSExportPath;
                checkBoxEnabled.Checked = m_Settings.WINSExportEnabled;
                chkAlarms.Checked = m_Settings.ExportAlarms;
                textBox_AlarmLocation.Text = m_Settings.AlarmsExportLocation;
            }
            // This returns the live object, but panel edits reach it only when SaveCfg copies them
            // in.
            get { return m_Settings; }
        }

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog	dialog = new FolderBrowserDialog();
			// The dialog opens at the current export folder. Cancel leaves the path unchanged.
			dialog.SelectedPath = valmebexLabelPath.Text;

			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// The label's text is exactly what SaveCfg stores as the WINS export path.
				valmebexLabelPath.Text = dialog.SelectedPath;
			}
		}

        private void btnAlarmBrowse_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            // The alarm location box is read-only, so this dialog is the only way to change it on
            // this panel.
            dialog.SelectedPath = textBox_AlarmLocation.Text;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                textBox_AlarmLocation.Text = dialog.SelectedPath;
            }
        }
	}
}
