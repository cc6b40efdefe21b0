using System;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.Logger.XiLog.HW.Utilities;

namespace DalleRex.Logger.XiLog.UI.Program
{
	/// <summary>
	/// The configuration tab of an analogue channel: whether it logs and sends daily reports, its
	/// transducer, what it measures and in which units, and the transducer's calibration (base
	/// value, zero offset, sensitivity and span). Every change goes straight into the channel.
	/// </summary>
	public class AnalogueChannelCfg : UserControl
	{
		private AnalogueChannelProperties m_Channel;
		private XiLogLoggerSiteProgram m_Parent;
		private CheckBox m_cbEnabled = new CheckBox();
		private CheckBox m_cbDailyReports = new CheckBox();
		private Panel m_pnlControls = new Panel();
		private ComboBox m_cmbSensor = new ComboBox();
		private ComboBox m_cmbDescription = new ComboBox();
		private ComboBox m_cmbUnits = new ComboBox();
		private NumericUpDown m_udBaseValue = new NumericUpDown();
		private NumericUpDown m_udZeroOffset = new NumericUpDown();
		private NumericUpDown m_udSensitivity = new NumericUpDown();
		private NumericUpDown m_udSpan = new NumericUpDown();
		private bool m_Loading;
		private bool m_Hooked;

		public AnalogueChannelCfg(XiLogLoggerSiteProgram parent, AnalogueChannelProperties channel)
		{
			m_Parent = parent;
			m_Channel = channel;
			Text = XiLogRes.GetResourceString("srConfig");
			Size = new Size(380, 260);
			m_cbEnabled.Text = XiLogRes.GetResourceString("srEnabled");
			m_cbEnabled.SetBounds(8, 8, 160, 20);
			m_pnlControls.SetBounds(0, 32, 380, 228);
			m_cbDailyReports.Text = XiLogRes.GetResourceString("srDailyReports");
			m_cbDailyReports.SetBounds(8, 0, 200, 20);
			AddRow("srSensor", m_cmbSensor, 26);
			AddRow("srDescription", m_cmbDescription, 52);
			AddRow("srUnits", m_cmbUnits, 78);
			AddRow("srBaseValue", m_udBaseValue, 112);
			AddRow("srZeroOffset", m_udZeroOffset, 138);
			AddRow("srSensitivity", m_udSensitivity, 164);
			AddRow("srSpan", m_udSpan, 190);
			m_pnlControls.Controls.Add(m_cbDailyReports);
			Controls.Add(m_cbEnabled);
			Controls.Add(m_pnlControls);
			Load += new EventHandler(AnalogueChannelCfg_Load);
		}

		public XiLogLogger Logger
		{
			get { return m_Parent != null ? m_Parent.Logger : null; }
		}

		private void AddRow(string label, Control control, int top)
		{
			Label caption = new Label();
			caption.Text = XiLogRes.GetResourceString(label);
			caption.SetBounds(8, top + 3, 120, 20);
			control.SetBounds(130, top, 200, 21);
			if (control is ComboBox)
				((ComboBox)control).DropDownStyle = ComboBoxStyle.DropDownList;
			if (control is NumericUpDown)
			{
				NumericUpDown number = (NumericUpDown)control;
				number.DecimalPlaces = 3;
				number.Minimum = -100000;
				number.Maximum = 100000;
			}
			m_pnlControls.Controls.Add(caption);
			m_pnlControls.Controls.Add(control);
		}

		private void AnalogueChannelCfg_Load(object sender, EventArgs e)
		{
			m_Loading = true;
			try
			{
				m_cbEnabled.Checked = m_Channel.Enabled;
				m_pnlControls.Enabled = m_Channel.Enabled;
				m_cbDailyReports.Checked = m_Channel.DailyReports;
				m_cmbSensor.Items.Clear();
				foreach (AnalogueSensor sensor in AnalogueSensors.Instance)
				{
					m_cmbSensor.Items.Add(sensor);
					if (sensor.Index == m_Channel.Sensor.Index)
						m_cmbSensor.SelectedItem = sensor;
				}
				FillDescriptions();
				m_udBaseValue.Value = (decimal)m_Channel.BaseValue;
				m_udZeroOffset.Value = (decimal)m_Channel.ZeroOffset;
				m_udSensitivity.Value = (decimal)m_Channel.Sensitivity;
				m_udSpan.Value = (decimal)m_Channel.Span;
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
			m_Loading = false;
			// Load can run more than once: the handlers are attached the first time only.
			if (m_Hooked)
			{
				m_Channel.ClearDirtyFlags();
				return;
			}
			m_Hooked = true;
			m_cbEnabled.CheckedChanged += delegate { m_pnlControls.Enabled = m_Channel.Enabled = m_cbEnabled.Checked; };
			m_cbDailyReports.CheckedChanged += delegate { m_Channel.DailyReports = m_cbDailyReports.Checked; };
			m_cmbSensor.SelectedIndexChanged += new EventHandler(m_cmbSensor_SelectedIndexChanged);
			m_cmbDescription.SelectedIndexChanged += new EventHandler(m_cmbDescription_SelectedIndexChanged);
			m_cmbUnits.SelectedIndexChanged += delegate { if (!m_Loading && m_cmbUnits.SelectedItem != null) m_Channel.Units = (DataUnit)m_cmbUnits.SelectedItem; };
			m_udBaseValue.ValueChanged += delegate { m_Channel.BaseValue = (float)m_udBaseValue.Value; };
			m_udZeroOffset.ValueChanged += delegate { m_Channel.ZeroOffset = (float)m_udZeroOffset.Value; };
			m_udSensitivity.ValueChanged += delegate { m_Channel.Sensitivity = (float)m_udSensitivity.Value; };
			m_udSpan.ValueChanged += delegate { m_Channel.Span = (float)m_udSpan.Value; };
			m_Channel.ClearDirtyFlags();
		}

		/// <summary>Lists what the transducer can measure, with the channel's choice selected, and its units.</summary>
		private void FillDescriptions()
		{
			m_cmbDescription.Items.Clear();
			foreach (LoggingFunctionType function in m_Channel.GetLoggingFunctions(((AnalogueSensor)m_Channel.Sensor).SensorType))
			{
				m_cmbDescription.Items.Add(function);
				if (function.LoggingFunctionEnum == m_Channel.LoggingFunction)
					m_cmbDescription.SelectedItem = function;
			}
			if (m_cmbDescription.SelectedItem == null && m_cmbDescription.Items.Count > 0)
				m_cmbDescription.SelectedIndex = 0;
			FillUnits();
		}

		private void FillUnits()
		{
			m_cmbUnits.Items.Clear();
			foreach (DataUnit unit in m_Channel.GetDataUnits(m_Channel.LoggingFunction))
			{
				m_cmbUnits.Items.Add(unit);
				if (unit.Index == m_Channel.Units.Index)
					m_cmbUnits.SelectedItem = unit;
			}
			if (m_cmbUnits.SelectedItem == null && m_cmbUnits.Items.Count > 0)
				m_cmbUnits.SelectedIndex = 0;
		}

		private void m_cmbSensor_SelectedIndexChanged(object sender, EventArgs e)
		{
			AnalogueSensor sensor = m_cmbSensor.SelectedItem as AnalogueSensor;
			if (sensor == null || m_Loading)
				return;
			m_Channel.Sensor = sensor;
			m_Channel.LoggingFunction = sensor.DefLoggingFunction;
			m_Loading = true;
			FillDescriptions();
			m_Loading = false;
			m_Channel.Units = (DataUnit)m_cmbUnits.SelectedItem;
		}

		private void m_cmbDescription_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoggingFunctionType function = m_cmbDescription.SelectedItem as LoggingFunctionType;
			if (m_Loading || function == null)
				return;
			m_Channel.LoggingFunction = function.LoggingFunctionEnum;
			m_Loading = true;
			FillUnits();
			m_Loading = false;
			m_Channel.Units = (DataUnit)m_cmbUnits.SelectedItem;
		}
	}
}
