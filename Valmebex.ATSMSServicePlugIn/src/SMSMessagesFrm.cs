/*
 * Hosts an SMS message viewer beside a status strip that shows operator, modem state and signal
 * strength, and a toolbar whose buttons only raise events for the owner to handle. The form
 * restores its size from a config file when built. It saves the size on closing only when built
 * with a source plug-in, because only that constructor hooks FormClosing. The public Set methods
 * can be called from any thread: off the UI thread they queue themselves with BeginInvoke and
 * return at once, so the labels change later. Most IPlugInForm members return null or false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DalleRex.PlugIn;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using Valmebex.ATSMS.Remote;

namespace Valmebex.ATSMSServicePlugIn
{
	/// <summary>
	/// SMS messages form.
	/// </summary>
	public partial class SMSMessagesFrm : Form, IPlugInForm
	{
        /// <summary>
        /// Set only by the two-argument constructor and returned by SourcePlugIn; it stays null for
        /// a form built from pages alone.
        /// </summary>
        private IPlugBI m_Source;

        /// <summary>
        /// Raised when the settings are requested or the modem should be stopped or started.
        /// </summary>
        public event EventHandler SettingsRequested, StopModem, StartModem;

        /// <summary>
        /// Creates the SMS messages form.
        /// </summary>
        /// <param name="pages">Pages shown by the message viewer.</param>
		public SMSMessagesFrm(List<PageInfo> pages)
		{
			InitializeComponent();
            // This must follow InitializeComponent, because smsMessagesCtrl is created there.
            this.smsMessagesCtrl.Init(pages);

            // Any failure reading the file is logged, and the form keeps its designer size.
            try
            {
                ConfigFile file = new ConfigFile();
                this.Size = new System.Drawing.Size(file.GetInteger("SMSMessagesFrm", "Width", this.Size.Width), file.GetInteger("SMSMessagesFrm", "Height", this.Size.Height));
            }
            catch (Exception error)
            {
                ApplicationLog.Instance.Error(error);
            }

		}

        /// <summary>
        /// Creates the SMS messages form.
        /// </summary>
        /// <param name="source">Source plug-in.</param>
        /// <param name="pages">Pages shown by the message viewer.</param>
		public SMSMessagesFrm(IPlugBI source, List<PageInfo> pages)
            : this(pages)
		{
            m_Source = source;
            // Only this constructor subscribes, so a form made with the one-argument constructor
            // never writes its size back.
            this.FormClosing += SMSMessagesFrm_FormClosing;
		}

        /// <summary>
        /// Return the message viewer control
        /// </summary>
        public ATSMS.Remote.Common.SMSMessagesCtrl MessageViewer
        {
            get { return smsMessagesCtrl; }
        }

        /// <summary>
        /// Writes the same section and keys the constructor reads, so the next form opens at this
        /// size; errors are logged and closing goes on.
        /// </summary>
        void SMSMessagesFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                ConfigFile file = new ConfigFile();
                file.SetInteger("SMSMessagesFrm", "Width", this.Size.Width);
                file.SetInteger("SMSMessagesFrm", "Height", this.Size.Height);
            }
            catch (Exception error)
            {
                ApplicationLog.Instance.Error(error);
            }
        }

		#region IPlugInForm Members

		/// <summary>
		/// Gets the source plug-in.
		/// </summary>
        public IPlugBI SourcePlugIn
		{
			get
			{
				return m_Source;
			}
		}

		/// <summary>
		/// Gets whether the form is closed after it is created.
		/// </summary>
        public bool CloseAfterCreate
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the status bar panels.
		/// </summary>
        public PWStatusBarPanel[] StatusBarPanels
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the tool bars.
		/// </summary>
        public PWToolBar[] ToolBars
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Gets the property pages.
		/// </summary>
        public DalleRex.PlugIn.PWTabPage[] PropertyPages
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Applies the properties.
		/// </summary>
        public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		#endregion

        /// <summary>
        /// Takes any message control out of the form's Controls before the base closing runs, so
        /// disposing the form no longer reaches that control.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            foreach (Control ctrl in this.Controls)
            {
                if (ctrl is ATSMS.Remote.Common.SMSMessagesCtrl)
                    this.Controls.Remove(ctrl);
                
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// The button is passed on as sender; with no subscriber the click does nothing.
        /// </summary>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            if (this.SettingsRequested != null)
                this.SettingsRequested(sender, e);
        }

        /// <summary>
        /// Label updates from other threads are applied later on the UI thread; the same pattern is
        /// used by the three setters below.
        /// </summary>
        public void SetOperatorName(string name)
        {
            if (this.InvokeRequired)
            {
                NetworOperatorChangedHandler method = delegate(string value)
                {
                    this.SetOperatorName(value);
                };
                this.BeginInvoke(method, name);
                return;
            }

            this.m_Network2.Text = name;
        }

        public void SetModemState(string state)
        {
            if (this.InvokeRequired)
            {
                ModemStatusChangedHandler method = delegate(string value)
                {
                    this.SetModemState(value);
                };
                this.BeginInvoke(method, state);
                return;
            }

            // Matches the localized state text: Connected disables Start and enables Stop,
            // Connecting only disables Start and leaves Stop as it was, and any other text enables
            // Start and disables Stop.
            if (state == Language.srConnected)
            {
                this.btnStart.Enabled = false;
                this.btnStop.Enabled = true;
            }
            else if (state == Language.srConnecting)
            {
                this.btnStart.Enabled = false;
            }
            else
            {
                this.btnStart.Enabled = true;
                this.btnStop.Enabled = false;
            }

            this.m_RegStatus2.Text = state;
        }

        public void SetRegistrationStatus(string status, bool isRegistered)
        {
            if (this.InvokeRequired)
            {
                RegistrationStatusChangedHandler method = delegate(string value, bool flag)
                {
                    this.SetRegistrationStatus(value, flag);
                };
                this.BeginInvoke(method, status, isRegistered);
                return;
            }

            // One colour is applied to all three value labels, replacing the red they get in the
            // designer.
            System.Drawing.Color value2 = isRegistered ? System.Drawing.Color.DarkGreen : System.Drawing.Color.DarkRed;
            this.m_SignalStrength2.ForeColor = value2;
            this.m_Network2.ForeColor = value2;
            this.m_RegStatus2.ForeColor = value2;
        }

        public void SetSignalStrength(float strength)
        {
            if (this.InvokeRequired)
            {
                SignalStrengthChangedHandler method = delegate(float value)
                {
                    this.SetSignalStrength(value);
                };
                this.BeginInvoke(method, strength);
                return;
            }

            // Math.Round on the float rounds halves to even, so 67.5 shows "68%" and 66.5 shows
            // "66%"; F0 keeps any decimals out of the text.
            this.m_SignalStrength2.Text = string.Format("{0}%", Math.Round(strength).ToString("F0"));
        }

        /// <summary>
        /// The buttons' enabled state is not changed here; it follows later SetModemState calls.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            if (this.StartModem != null)
                this.StartModem(sender, e);
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            if (this.StopModem != null)
                this.StopModem(sender, e);
        }
	}
}
