using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.PrimeLogControl;
using Valmebex.ModemComms;
using Valmebex.SerialComms;

namespace DalleRex.PrimeLogUI
{
	/// <summary>
	/// The PrimeLog page of File › Properties: whether loggers are reached over the serial port or
	/// a modem, the COM port, the modem line, and whether alarm calls from loggers are answered.
	/// </summary>
	public class ModemSetupControl : UserControl
	{
		private static ResourceManager resourceManager = new ResourceManager("PrimeLogUI.Language", Assembly.GetExecutingAssembly());

		private RadioButton radioSerial = new RadioButton();
		private RadioButton radioModem = new RadioButton();
		private Label lblPort = new Label();
		private NumericUpDown numPort = new NumericUpDown();
		private Label lblModem = new Label();
		private ComboBox comboModem = new ComboBox();
		private CheckBox chkAlarmReceive = new CheckBox();
		private SerialPortSettings m_objSerialPortSettings;

		public ModemSetupControl(bool a_blnAlarmReceive, enCommsSettings a_enCommsSettings, ModemPortSettings a_objModemPortSettings, SerialPortSettings a_objSerialPortSettings)
		{
			m_objSerialPortSettings = a_objSerialPortSettings;
			radioSerial.Text = resourceManager.GetString("srSerial");
			radioSerial.SetBounds(10, 10, 200, 22);
			lblPort.Text = resourceManager.GetString("srCommPort");
			lblPort.SetBounds(30, 38, 110, 20);
			numPort.SetBounds(150, 36, 60, 22);
			numPort.Minimum = 1;
			numPort.Maximum = 255;
			numPort.Value = Math.Max((byte)1, a_objSerialPortSettings.Port);
			radioModem.Text = resourceManager.GetString("srModem");
			radioModem.SetBounds(10, 70, 200, 22);
			lblModem.Text = resourceManager.GetString("srModemLine");
			lblModem.SetBounds(30, 98, 110, 20);
			comboModem.SetBounds(150, 96, 220, 22);
			comboModem.DropDownStyle = ComboBoxStyle.DropDownList;
			ModemPort.NumberOfDevices();
			foreach (Line line in ModemPort.Lines)
			{
				if (line.LineValid)
					comboModem.Items.Add(line.LineName);
			}
			comboModem.SelectedItem = a_objModemPortSettings.DeviceName;
			if (comboModem.SelectedIndex < 0 && comboModem.Items.Count > 0)
				comboModem.SelectedIndex = 0;
			chkAlarmReceive.Text = resourceManager.GetString("srAlarmReceive");
			chkAlarmReceive.SetBounds(10, 134, 300, 22);
			chkAlarmReceive.Checked = a_blnAlarmReceive;
			radioSerial.Checked = a_enCommsSettings != enCommsSettings.Modem;
			radioModem.Checked = a_enCommsSettings == enCommsSettings.Modem;
			radioSerial.CheckedChanged += new EventHandler(Comms_CheckedChanged);
			Controls.AddRange(new Control[] { radioSerial, lblPort, numPort, radioModem, lblModem, comboModem, chkAlarmReceive });
			Comms_CheckedChanged(this, EventArgs.Empty);
		}

		public bool AlarmReceive { get { return chkAlarmReceive.Checked; } }

		/// <summary>True when loggers are to be reached over the modem.</summary>
		public bool GetModemSettings()
		{
			return radioModem.Checked;
		}

		public SerialPortSettings GetNewSerialSettings()
		{
			SerialPortSettings settings = m_objSerialPortSettings;
			return new SerialPortSettings((byte)numPort.Value, settings.BaudRate, (Parity)settings.Parity, settings.DataBits, (StopBits)settings.StopBits, settings.FlowControl);
		}

		public ModemPortSettings GetNewModemSettings()
		{
			ModemPortSettings settings = new ModemPortSettings();
			settings.DeviceName = comboModem.SelectedItem as string;
			settings.CurrentLine = ModemPort.FindLine(settings.DeviceName);
			return settings;
		}

		private void Comms_CheckedChanged(object sender, EventArgs e)
		{
			numPort.Enabled = radioSerial.Checked;
			comboModem.Enabled = chkAlarmReceive.Enabled = radioModem.Checked;
		}
	}
}
