using System.Windows.Forms;

namespace Valmebex.ATSMSServicePlugIn
{
	/// <summary>
	/// Plug-In service settings screen
	/// </summary>
	public partial class ServiceSettingsFrm : Form
	{		
		/// <summary>
		/// Creates the settings screen with the current values.
		/// </summary>
		public ServiceSettingsFrm(bool connected, string serverName, string serverPort, string modemPort, string[] ports)
		{
			InitializeComponent();
            // Without a connection the list gets no data source and stays disabled, so ModemPort
            // then reads as an empty string.
            m_cmbPorts.Enabled = connected;
            if (connected)
            {
                m_cmbPorts.DataSource = ports;
                // Must follow DataSource, since the item is matched against the bound list.
                m_cmbPorts.SelectedItem = modemPort;
            }
			m_tbPort.Text = serverPort;
			m_tbServer.Text = serverName;
		}

        /// <summary>
        /// Gets the selected Modem Port
        /// </summary>
        public string ModemPort
        {
            // Never null; empty when nothing is bound or selected.
            get { return m_cmbPorts.SelectedValue != null ? m_cmbPorts.SelectedValue.ToString() : ""; }
        }
        /// <summary>
        /// Gets the Server name
        /// </summary>
        public string Server
        {
            get { return m_tbServer.Text; }
        }
        /// <summary>
        /// Gets the Port name
        /// </summary>
        public string Port
        {
            get { return m_tbPort.Text; }
        }
	}
}
