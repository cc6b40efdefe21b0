/*
 * A settings page for a logger that shows and edits its general properties: name, phone number,
 * notes, commissioning flag and host number, plus read-only type, serial number, software version
 * and host name. When the control loads, each control is bound to the Properties object, so
 * Properties should be assigned before the page is shown. Editing the host number writes
 * Properties.HostNumber1 and recomputes the host name from the network configuration. The network
 * button toggles a list of configured networks, and choosing one copies its phone number into the
 * host number box, which triggers that same update. The notes box blocks control characters except
 * backspace, Ctrl+C and Ctrl+V.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW;
using DalleRex.CommonLib;
using ConnectionMode = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode;

namespace DalleRex.Logger.XiLog.UI.Program
{
	public class General : System.Windows.Forms.UserControl, 
        DalleRex.Logger.XiLog.UI.Interfaces.IProgram,DalleRex.Logger.XiLog.UI.Interfaces.IManageDevice
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox m_tbName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox m_tbNotes;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button m_btnNetwork;
        private System.Windows.Forms.ListBox m_lbNetworks;
        private DalleRex.Logger.XiLog.UI.Custom.PhoneNumberCtrl m_tbHostNumber;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox m_tbType;
        private System.Windows.Forms.TextBox m_tbSerialNumber;
        private System.Windows.Forms.TextBox m_tbHostName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox m_cbCommissioning;
        private System.Windows.Forms.Label label7;
        private DalleRex.Logger.XiLog.UI.Custom.PhoneNumberCtrl m_tbPhoneNumber;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox m_tbSoftwareVersion;
        private System.Windows.Forms.Label label9;

        /// <summary>
        /// Set by the notes KeyDown handler for Ctrl+C or Ctrl+V, then cleared by the next
        /// KeyPress, so that one key character is let through unfiltered.
        /// </summary>
        private bool controlPressed;

		private System.ComponentModel.Container components = null;

        private Valmebex.Logger.XiLog.HW.XiLogLogger m_Logger;
        private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_Properties;
        /// <summary>
        /// Created once per control and shared by SetHostName, which searches it by number, and the
        /// network button, which lists its entries.
        /// </summary>
        private NetworkConfig m_NetworkCfg = new NetworkConfig();
        private object m_parentObject;
        private ConnectionMode m_ConnectionMode;

		public General()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            this.Text = Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srGeneral");

            // to kill button background
            m_lbNetworks.BringToFront();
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

        public Valmebex.Logger.XiLog.HW.XiLogLogger Logger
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

        /// <summary>
        /// Always false for this page.
        /// </summary>
        public bool IsSerialOnly{ get{ return false; } }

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

        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode
        {
            get { return m_ConnectionMode; }
            set { m_ConnectionMode = value; }
        }

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(General));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_tbName = new System.Windows.Forms.TextBox();
            this.m_tbSerialNumber = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_tbNotes = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.m_tbHostNumber = new DalleRex.Logger.XiLog.UI.Custom.PhoneNumberCtrl();
            this.m_btnNetwork = new System.Windows.Forms.Button();
            this.m_lbNetworks = new System.Windows.Forms.ListBox();
            this.label5 = new System.Windows.Forms.Label();
            this.m_tbType = new System.Windows.Forms.TextBox();
            this.m_tbHostName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.m_cbCommissioning = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.m_tbPhoneNumber = new DalleRex.Logger.XiLog.UI.Custom.PhoneNumberCtrl();
            this.label8 = new System.Windows.Forms.Label();
            this.m_tbSoftwareVersion = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            // m_tbName
            // 
            resources.ApplyResources(this.m_tbName, "m_tbName");
            this.m_tbName.Name = "m_tbName";
            // 
            // m_tbSerialNumber
            // 
            resources.ApplyResources(this.m_tbSerialNumber, "m_tbSerialNumber");
            this.m_tbSerialNumber.Name = "m_tbSerialNumber";
            this.m_tbSerialNumber.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_tbNotes
            // 
            resources.ApplyResources(this.m_tbNotes, "m_tbNotes");
            this.m_tbNotes.Name = "m_tbNotes";
            this.m_tbNotes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_tbNotes_KeyDown);
            this.m_tbNotes.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_tbNotes_KeyPress);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_tbHostNumber
            // 
            resources.ApplyResources(this.m_tbHostNumber, "m_tbHostNumber");
            this.m_tbHostNumber.Name = "m_tbHostNumber";
            this.m_tbHostNumber.TextChanged += new System.EventHandler(this.m_tbHostNumber_TextChanged);
            // 
            // m_btnNetwork
            // 
            resources.ApplyResources(this.m_btnNetwork, "m_btnNetwork");
            this.m_btnNetwork.Name = "m_btnNetwork";
            this.m_btnNetwork.Click += new System.EventHandler(this.m_btnNetwork_Click);
            // 
            // m_lbNetworks
            // 
            resources.ApplyResources(this.m_lbNetworks, "m_lbNetworks");
            this.m_lbNetworks.Name = "m_lbNetworks";
            this.m_lbNetworks.SelectedIndexChanged += new System.EventHandler(this.m_lbNetworks_SelectedIndexChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_tbType
            // 
            resources.ApplyResources(this.m_tbType, "m_tbType");
            this.m_tbType.Name = "m_tbType";
            this.m_tbType.ReadOnly = true;
            // 
            // m_tbHostName
            // 
            resources.ApplyResources(this.m_tbHostName, "m_tbHostName");
            this.m_tbHostName.Name = "m_tbHostName";
            this.m_tbHostName.ReadOnly = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // m_cbCommissioning
            // 
            resources.ApplyResources(this.m_cbCommissioning, "m_cbCommissioning");
            this.m_cbCommissioning.Name = "m_cbCommissioning";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // m_tbPhoneNumber
            // 
            resources.ApplyResources(this.m_tbPhoneNumber, "m_tbPhoneNumber");
            this.m_tbPhoneNumber.Name = "m_tbPhoneNumber";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // m_tbSoftwareVersion
            // 
            resources.ApplyResources(this.m_tbSoftwareVersion, "m_tbSoftwareVersion");
            this.m_tbSoftwareVersion.Name = "m_tbSoftwareVersion";
            this.m_tbSoftwareVersion.ReadOnly = true;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // General
            // 
            this.Controls.Add(this.m_tbSoftwareVersion);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.m_tbPhoneNumber);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.m_tbHostName);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.m_tbType);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.m_btnNetwork);
            this.Controls.Add(this.m_tbHostNumber);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.m_tbNotes);
            this.Controls.Add(this.m_tbSerialNumber);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.m_tbName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_cbCommissioning);
            this.Controls.Add(this.m_lbNetworks);
            this.Name = "General";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.SetupGeneral_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private void SetHostName()
        {
            // Resolves the host name from whatever the host number box currently holds.
            SetHostName(m_tbHostNumber.Text);
        }

        /// <summary>
        /// Joins the names of every network whose number matches, separated by ", ". For example,
        /// networks "A" and "B" give "A, B", and no match gives an empty string. The result is
        /// written to both Properties.HostName and the read-only host name box.
        /// </summary>
        private void SetHostName(string number)
        {
            NetworkConfig.Network[] nf1 = m_NetworkCfg.FindByNumber(number);

            string names = "";
            bool bFirstDone = false;
            foreach (NetworkConfig.Network nf in nf1)
            {
                if (!bFirstDone)
                {
                    names = nf.Name;
                    bFirstDone = true;
                }
                else
                {
                    names += ", ";
                    names += nf.Name;
                }
            }
            Properties.HostName = names;
            m_tbHostName.Text = names;
        }

		private void SetupGeneral_Load(object sender, System.EventArgs e)
		{
			try
			{
                SMSProperties sms = new SMSProperties();
                // The host number cannot be edited when SMS is enabled over the internet and the
                // application type is CabinetCommunicator.
                if (sms.EnableSMS && sms.Internet && SystemSettings.Instance.Application == SystemSettings.AppType.CabinetCommunicator)
                {
                    m_tbHostNumber.ReadOnly = true;
                }

                // Each binding is added only if the control has none, so a repeated Load adds no
                // duplicate binding; WinForms rejects a second binding for the same property.
                if(m_tbName.DataBindings.Count == 0)
                {
                    m_tbName.DataBindings.Add("Text",Properties,"Name");
                }

                if(m_tbPhoneNumber.DataBindings.Count == 0)
                {
                    m_tbPhoneNumber.DataBindings.Add("Text",Properties,"PhoneNumber");
                }

                if (m_tbHostName.DataBindings.Count == 0)
                {
                    m_tbHostName.DataBindings.Add("Text", Properties, "HostName");
                }

                if(m_tbType.DataBindings.Count == 0)
                {
                    m_tbType.DataBindings.Add("Text",Properties,"LoggerType");
                }

                if(m_tbSerialNumber.DataBindings.Count == 0)
                {
                    m_tbSerialNumber.DataBindings.Add("Text",Properties,"SerialNumber");
                }

                if (m_tbSoftwareVersion.DataBindings.Count == 0)
                {
                    m_tbSoftwareVersion.DataBindings.Add("Text", Properties, "SoftwareVersion");
                }

                if(m_tbNotes.DataBindings.Count == 0)
                {
                    m_tbNotes.DataBindings.Add("Text",Properties,"Notes");
                }

                if (m_tbHostNumber.DataBindings.Count == 0)
                {
                    m_tbHostNumber.DataBindings.Add("Text", Properties, "HostNumber1");
                }
                // Runs after HostNumber1 is bound, so the host name matches the stored host number
                // and overwrites the stored HostName.
                SetHostName();

                if (m_cbCommissioning.DataBindings.Count == 0)
                {
                    m_cbCommissioning.DataBindings.Add("Checked", Properties, "Commissioning");
                }
			}
            catch (Exception ex)
            {
				// Any failure is logged instead of thrown, and the bindings after the failing step
				// are not added.
				XiLogLoggerPlugIn.LogError(this,ex);
			}
		}

        private void m_btnNetwork_Click(object sender, System.EventArgs e)
        {
            // The handler is detached while the list is cleared, because a selection change fired
            // by Clear would reach the handler with no item, blank HostNumber1 and hide the list.
            m_lbNetworks.SelectedIndexChanged -= new System.EventHandler(this.m_lbNetworks_SelectedIndexChanged);
            m_lbNetworks.Items.Clear();
            m_lbNetworks.SelectedIndexChanged += new System.EventHandler(this.m_lbNetworks_SelectedIndexChanged);
            SMSProperties sms = new SMSProperties();
            // The list is refilled from the configuration on every click, even when the click is
            // closing it.
            foreach (NetworkConfig.Network net in m_NetworkCfg)
                m_lbNetworks.Items.Add(net);
            // Opening sets the button to "X" and closing sets it to ">>".
            m_lbNetworks.Visible = !m_lbNetworks.Visible;
            if (m_lbNetworks.Visible)
                m_btnNetwork.Text = "X";
            else
                m_btnNetwork.Text = ">>";
        }

        /// <summary>
        /// A chosen network's phone number goes into the host number box, whose TextChanged handler
        /// then updates HostNumber1 and the host name. With no selection, HostNumber1 is cleared
        /// directly and the box text is left as it is. Either way the list closes.
        /// </summary>
        private void m_lbNetworks_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            NetworkConfig.Network net = m_lbNetworks.SelectedItem as NetworkConfig.Network;
            if (net != null)
            {
                m_tbHostNumber.Text = net.PhoneNumber;
            }
            else
            {
                Properties.HostNumber1 = "";
            }

            m_lbNetworks.Visible = false;
            m_btnNetwork.Text = ">>";
        }

        /// <summary>
        /// The flag is consumed first, so the character produced by Ctrl+C or Ctrl+V is not
        /// suppressed. Otherwise every control character except backspace (char 8), such as Enter's
        /// carriage return, is discarded.
        /// </summary>
        private void m_tbNotes_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (controlPressed)
            {
                controlPressed = false;
                return;
            }

            if (Char.IsControl(e.KeyChar) && e.KeyChar != (char)8)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Each edit, whether typed, bound or set from the network list, stores the number and
        /// refreshes the host name.
        /// </summary>
        private void m_tbHostNumber_TextChanged(object sender, System.EventArgs e)
        {
            Properties.HostNumber1 = m_tbHostNumber.Text;
            SetHostName(m_tbHostNumber.Text);
        }

        /// <summary>
        /// Only Ctrl+C and Ctrl+V set the flag, so other Ctrl combinations still have their
        /// characters filtered in KeyPress.
        /// </summary>
        private void m_tbNotes_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.C || e.KeyCode == Keys.V)
                {
                    e.Handled = false;
                    controlPressed = true;
                }
            }
        }
	}
}
