/*
 * Reads and sets a logger's commissioning mode through two radio buttons and a Set button. Loading
 * the control attaches a reply handler when not on the SMS network and wires the Set button to
 * Run. Run either connects over serial or, for other links, asks the user to confirm. It then
 * sends On or Off from the radio state and disconnects in a finally block. Replies, and GetMode
 * over SMS, update the radios through SetCommisioningMode.
 */
using System;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using XiLogLoggerPlugIn = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn;
using DalleRex.Logger.XiLog.UI.Interfaces;
using System.ComponentModel;
using System.Windows.Forms;

using DalleRex.Logger.XiLog.UI.Program;
namespace DalleRex.Logger.XiLog.UI.Status
{
    public class Commissioning : System.Windows.Forms.UserControl
    {
        #region class variables
        /// <summary>
        /// Set once the reply handler is attached, so a repeated Load does not attach it a second
        /// time.
        /// </summary>
        private bool m_EventsSetup              = false;
        private RadioButton m_cbOn;
        private RadioButton m_cbOff;
        private Valmebex.Logger.XiLog.HW.XiLogLogger m_Logger;
        private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_Properties;
        private object m_parentObject;
        private Button m_btnSet;
        private XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;
        private System.ComponentModel.Container components;
        #endregion

        public Commissioning()
        {
			///
			/// REQUIRED FOR WINDOWS.FORMS DESIGNER SUPPORT
			///
			InitializeComponent();
            this.Text = Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srCommissioning");
        }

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
        public void Run()
        {
            bool bRet = false;
            try
            {
                // A serial connection must succeed before any command is sent; if Connect returns
                // false, bRet stays false and the method only disconnects.
                if (Logger.IsSerial)
                {
                    if (XiLogLoggerPlugIn.Connect(Logger, this))
                        bRet = true;
                }
                else
                {
                    {
                        // The confirmation text is the total-SMS label followed by a literal 1,
                        // then the continue question after a blank line.
                        string sMessage =
                        string.Format("{0} 1\r\n\r\n{1}",
                            Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srTotalSMSMessages"),
                            Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srDoYouWantToContinue"));

                        // Answering No returns without sending anything, yet the finally block
                        // still calls Disconnect.
                        if (MessageBox.Show(this,
                            sMessage,
                            Valmebex.Logger.XiLog.HW.XiLogRes.GetTitle(),
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1) == DialogResult.No)
                            return;
                        bRet = true;
                    }
                }
                if (bRet)
                {
                    // The On radio decides the mode; when neither radio is checked the Off command
                    // is sent.
                    if (m_cbOn.Checked == true)
                    {
                        Logger.SetCommissioningMode(true);
                        Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srCommissioningModeOn");
                    }
                    else
                    {
                        Logger.SetCommissioningMode(false);
                        Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srCommissioningModeOff");
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from connecting or sending are logged here and not rethrown.
                XiLogLoggerPlugIn.LogError(this, e);
            }
            finally
            {
                XiLogLoggerPlugIn.Disconnect(Logger);
            }
        }
		#endregion IManageDevice Implementation

        #region Component Designer generated code
		///
		/// CLEAN UP ANY RESOURCES BEING USED.
		///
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
		
		///
		/// REQUIRED METHOD FOR DESIGNER SUPPORT - DO NOT MODIFY
		/// THE CONTENTS OF THIS METHOD WITH THE CODE EDITOR.
		///
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Commissioning));
			this.m_cbOn = new System.Windows.Forms.RadioButton();
			this.m_cbOff = new System.Windows.Forms.RadioButton();
			this.m_btnSet = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// m_cbOn
			// 
			resources.ApplyResources(this.m_cbOn, "m_cbOn");
			this.m_cbOn.Name = "m_cbOn";
			// 
			// m_cbOff
			// 
			resources.ApplyResources(this.m_cbOff, "m_cbOff");
			this.m_cbOff.Name = "m_cbOff";
			// 
			// m_btnSet
			// 
			resources.ApplyResources(this.m_btnSet, "m_btnSet");
			this.m_btnSet.Name = "m_btnSet";
			// 
			// Commissioning
			// 
			this.Controls.Add(this.m_btnSet);
			this.Controls.Add(this.m_cbOn);
			this.Controls.Add(this.m_cbOff);
			this.Name = "Commissioning";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.Commissioning_Load);
			this.ResumeLayout(false);

        }
		#endregion



        /// <summary>
        /// Clears both radios, then reads the mode from the logger. Only over the SMS network is
        /// the read value applied, through Invoke on the control's thread, and returned; in every
        /// other mode, and after a logged error, the method returns false.
        /// </summary>
        public bool GetMode()
        {
            try
            {
                m_cbOn.Checked = false;
                m_cbOff.Checked = false;
                bool bSet = Logger.GetCommissioningMode();
                if (ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.SMSNetwork)
                {
                    delSetCM d = new delSetCM(SetCommisioningMode);
                    Invoke(d, new object[] { bSet });
                    return bSet;
                }
            }
            catch (Exception e)
            {
                XiLogLoggerPlugIn.LogError(this, e);
            }
            return false;

        }

        private delegate void delSetCM(bool v);

        /// <summary>
        /// Always leaves exactly one radio checked and the other cleared.
        /// </summary>
        private void SetCommisioningMode(bool bSet)
        {
            if (bSet == true)
            {
                m_cbOn.Checked = true;
                m_cbOff.Checked = false;
            }
            else
            {
                m_cbOn.Checked = false;
                m_cbOff.Checked = true;
            }

        }
        /// <summary>
        /// The reply handler is attached only when not on the SMS network, and at most once because
        /// of m_EventsSetup; the Set button's click handler is attached here rather than in
        /// InitializeComponent.
        /// </summary>
        private void Commissioning_Load(object sender, System.EventArgs e)
        {
            try
            {
                if (ConnectionMode != XiLogLoggerPlugIn.ConnectionMode.SMSNetwork)
                {
                    if (!m_EventsSetup)
                        Logger.CommissioningModeResponseReceived += new Valmebex.Logger.Text.CommissioningModeResponseReceivedHandler(Logger_CommissioningModeResponseReceived);
                    m_EventsSetup = true;
                }
            }
            catch (Exception E)
            {
                XiLogLoggerPlugIn.LogError(this, E);
            }
            m_btnSet.Click += new EventHandler(m_btnSet_Click);

        }

        /// <summary>
        /// A commissioning-mode reply from the logger sets the radios to the reported state.
        /// </summary>
        private void Logger_CommissioningModeResponseReceived(object sender, Valmebex.Logger.Text.BooleanResponseEventArgs e)
        {
            SetCommisioningMode(e.Value);
        }

        private void m_btnSet_Click(object sender, EventArgs e)
        {
            Run();
        }
	
	}
}
