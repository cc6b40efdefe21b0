using System;
using System.Windows.Forms;

namespace Valmebex.SerialComms
{
	/// <summary>
	/// Setup panel for a serial link: the port number (COM1 to COM16, each naming the device its
	/// [SerialComms] setting gives) and, where the flags ask for them, the line speed and data bits.
	/// </summary>
	public class CommsSetupControl : UserControl
	{
		private const int MAX_PORTS = 16;

		private Label m_lblPort = new Label();
		private ComboBox m_cmbPort = new ComboBox();
		private Label m_lblBaudRate = new Label();
		private ComboBox m_cmbBaudRate = new ComboBox();
		private Label m_lblDataBits = new Label();
		private ComboBox m_cmbDataBits = new ComboBox();
		private SerialPortSettings m_SerialPortSettings = new SerialPortSettings();
		private ControlFlags m_ValidControlFlags;
		private ControlFlags m_VisibleControlFlags;

		public delegate void SettingsChanged();

		/// <summary>The user chose another port, baud rate or number of data bits.</summary>
		public event SettingsChanged OnSettingsChanged;

		public CommsSetupControl()
		{
			m_lblPort.Text = "Port";
			m_lblPort.SetBounds(8, 10, 70, 20);
			m_cmbPort.SetBounds(80, 8, 200, 21);
			m_cmbPort.DropDownStyle = ComboBoxStyle.DropDownList;
			for (int i = 1; i <= MAX_PORTS; i++)
				m_cmbPort.Items.Add("COM" + i + " (" + new SerialPortSettings((byte)i).PortName + ")");
			m_lblBaudRate.Text = "Baud rate";
			m_lblBaudRate.SetBounds(8, 36, 70, 20);
			m_cmbBaudRate.SetBounds(80, 34, 200, 21);
			m_cmbBaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (BaudRate rate in Enum.GetValues(typeof(BaudRate)))
				m_cmbBaudRate.Items.Add(rate);
			m_lblDataBits.Text = "Data bits";
			m_lblDataBits.SetBounds(8, 62, 70, 20);
			m_cmbDataBits.SetBounds(80, 60, 200, 21);
			m_cmbDataBits.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cmbDataBits.Items.AddRange(new object[] { 7, 8 });
			Controls.AddRange(new Control[] { m_lblPort, m_cmbPort, m_lblBaudRate, m_cmbBaudRate, m_lblDataBits, m_cmbDataBits });
			foreach (ComboBox setting in new ComboBox[] { m_cmbPort, m_cmbBaudRate, m_cmbDataBits })
				setting.SelectedIndexChanged += delegate { if (OnSettingsChanged != null) OnSettingsChanged(); };
			Size = new System.Drawing.Size(290, 90);
			ShowControls();
		}

		public CommsSetupControl(SerialPortSettings settings, ControlFlags valid, ControlFlags visible) : this()
		{
			Initialise(settings, valid, visible);
		}

		/// <summary>Shows the settings and offers the extra controls the flags name.</summary>
		public void Initialise(SerialPortSettings settings, ControlFlags valid, ControlFlags visible)
		{
			m_ValidControlFlags = valid;
			m_VisibleControlFlags = visible;
			SerialPortSettings = settings;
		}

		/// <summary>The chosen port number (1 for COM1).</summary>
		public byte Port
		{
			get { return (byte)(m_cmbPort.SelectedIndex + 1); }
			set { m_cmbPort.SelectedIndex = Math.Max(1, Math.Min(MAX_PORTS, (int)value)) - 1; }
		}

		public SerialPortSettings SerialPortSettings
		{
			get
			{
				m_SerialPortSettings.Port = Port;
				if (m_cmbBaudRate.SelectedItem != null)
					m_SerialPortSettings.BaudRate = (BaudRate)m_cmbBaudRate.SelectedItem;
				if (m_cmbDataBits.SelectedItem != null)
					m_SerialPortSettings.DataBits = (int)m_cmbDataBits.SelectedItem;
				return m_SerialPortSettings;
			}
			set
			{
				m_SerialPortSettings = value ?? new SerialPortSettings();
				Port = m_SerialPortSettings.Port;
				m_cmbBaudRate.SelectedItem = m_SerialPortSettings.BaudRate;
				m_cmbDataBits.SelectedItem = m_SerialPortSettings.DataBits;
				ShowControls();
			}
		}

		public ControlFlags ValidControlFlags
		{
			get { return m_ValidControlFlags; }
			set { m_ValidControlFlags = value; ShowControls(); }
		}

		public ControlFlags VisibleControlFlags
		{
			get { return m_VisibleControlFlags; }
			set { m_VisibleControlFlags = value; ShowControls(); }
		}

		private void ShowControls()
		{
			m_lblBaudRate.Visible = m_cmbBaudRate.Visible = (m_VisibleControlFlags & ControlFlags.BaudRate) != 0;
			m_cmbBaudRate.Enabled = (m_ValidControlFlags & ControlFlags.BaudRate) != 0;
			m_lblDataBits.Visible = m_cmbDataBits.Visible = (m_VisibleControlFlags & ControlFlags.DataBits) != 0;
			m_cmbDataBits.Enabled = (m_ValidControlFlags & ControlFlags.DataBits) != 0;
		}
	}
}
