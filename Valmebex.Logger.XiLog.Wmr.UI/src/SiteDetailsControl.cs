using System;
using System.Windows.Forms;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.Wmr.DB;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>
	/// The Site details page of the WMR program form: the meters (sensor type, flash fire, units)
	/// and, for channels A and B, the site name, meter number, litres per pulse, meter flow index
	/// and high and low flow alarms. Site B is a site of its own only for independent meters.
	/// </summary>
	public class SiteDetailsControl : WmrPage
	{
		private static readonly DataUnitsEnum[] RATE_UNITS = { DataUnitsEnum.lPerSecond, DataUnitsEnum.lPerMinute, DataUnitsEnum.lPerHour, DataUnitsEnum.m3PerHour, DataUnitsEnum.m3PerDay };
		private static readonly DataUnitsEnum[] TOTAL_UNITS = { DataUnitsEnum.l, DataUnitsEnum.m3 };

		private ComboBox m_cmbSensorType, m_cmbRateUnits, m_cmbTotalUnits;
		private CheckBox m_chkFlashFire;
		private TextBox[] m_txtSiteName = new TextBox[2], m_txtMeterNumber = new TextBox[2], m_txtLitresPerPulse = new TextBox[2], m_txtHigh = new TextBox[2], m_txtLow = new TextBox[2];
		private NumericUpDown[] m_numFlowIndex = new NumericUpDown[2];
		private CheckBox[] m_chkHigh = new CheckBox[2], m_chkLow = new CheckBox[2];

		public SiteDetailsControl(XiLogWMRLoggerConfig a_objConfig)
		{
			Text = "Site";
			m_cmbSensorType = Add("Sensor type", new ComboBox());
			m_cmbSensorType.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cmbSensorType.Items.AddRange(WmrSensorType.GetUnits());
			m_cmbSensorType.SelectedIndexChanged += delegate { m_txtSiteName[1].Enabled = IsIndependent; };
			m_chkFlashFire = Add("Flash fire", new CheckBox());
			m_cmbRateUnits = Add("Flow rate units", Units(RATE_UNITS));
			m_cmbTotalUnits = Add("Flow total units", Units(TOTAL_UNITS));
			for (int i = 0; i < 2; i++)
			{
				string channel = i == 0 ? " A" : " B";
				m_txtSiteName[i] = Add("Site name" + channel, new TextBox());
				m_txtMeterNumber[i] = Add("Meter number" + channel, new TextBox());
				m_txtLitresPerPulse[i] = Add("Litres per pulse" + channel, new TextBox());
				m_numFlowIndex[i] = Add("Meter flow index" + channel, Number(0, int.MaxValue));
				m_chkHigh[i] = Add("High flow alarm" + channel, new CheckBox());
				m_txtHigh[i] = Add("High flow" + channel, new TextBox());
				m_chkLow[i] = Add("Low flow alarm" + channel, new CheckBox());
				m_txtLow[i] = Add("Low flow" + channel, new TextBox());
			}
			PopulateVisual(a_objConfig);
		}

		private static ComboBox Units(DataUnitsEnum[] a_arUnits)
		{
			ComboBox units = new ComboBox();
			units.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (DataUnitsEnum unit in a_arUnits)
				units.Items.Add(new DataUnitsType(unit));
			return units;
		}

		private static void Select(ComboBox a_objUnits, int a_intUnits)
		{
			a_objUnits.SelectedIndex = 0;
			foreach (DataUnitsType unit in a_objUnits.Items)
			{
				if ((int)unit.DataUnitsEnum == a_intUnits)
					a_objUnits.SelectedItem = unit;
			}
		}

		private WmrSensorType.SensorEnum Sensor
		{
			get { return ((WmrSensorType)m_cmbSensorType.SelectedItem).enSensor; }
		}

		private bool IsIndependent
		{
			get { return Sensor == WmrSensorType.SensorEnum.Independant; }
		}

		private DataUnitsEnum RateUnits
		{
			get { return ((DataUnitsType)m_cmbRateUnits.SelectedItem).DataUnitsEnum; }
		}

		/// <summary>Shows the configuration's settings (a new site's defaults without one).</summary>
		public void PopulateVisual(XiLogWMRLoggerConfig a_objConfig)
		{
			XiLogWMRLoggerConfig cfg = a_objConfig;
			if (cfg == null)
				WmrDataManager.CreatWMRLoggerConfig(ref cfg);
			m_cmbSensorType.SelectedIndex = 1;
			foreach (WmrSensorType sensor in m_cmbSensorType.Items)
			{
				if ((int)sensor.enSensor == cfg.SensorType)
					m_cmbSensorType.SelectedItem = sensor;
			}
			Select(m_cmbRateUnits, cfg.FlowRateUnits);
			Select(m_cmbTotalUnits, cfg.FlowTotalUnits);
			XiLogWMRChannelConfig a = (XiLogWMRChannelConfig)cfg.Channels[0], b = (XiLogWMRChannelConfig)cfg.Channels[1];
			m_chkFlashFire.Checked = XiLogWmrCalculations.GetFlashFire(Sensor, a.FlashFire, b.FlashFire);
			string[] names = { cfg.SiteName, cfg.VirtualSiteName }, meters = { cfg.MeterNumberA, cfg.MeterNumberB };
			bool[] high = { cfg.EnableHighAlarmA, cfg.EnableHighAlarmB }, low = { cfg.EnableLowAlarmA, cfg.EnableLowAlarmB };
			float[] highs = { cfg.HighAlarmA, cfg.HighAlarmB }, lows = { cfg.LowAlarmA, cfg.LowAlarmB };
			for (int i = 0; i < 2; i++)
			{
				XiLogWMRChannelConfig channel = (XiLogWMRChannelConfig)cfg.Channels[i];
				m_txtSiteName[i].Text = names[i];
				m_txtMeterNumber[i].Text = meters[i];
				m_txtLitresPerPulse[i].Text = ToText(Math.Round(XiLogWmrCalculations.GetFCal(channel.FRM, (DataUnitsEnum)cfg.FlowRateUnits), 6));
				m_numFlowIndex[i].Value = Math.Max(0, Math.Min(int.MaxValue, channel.MeterFlowIndex));
				m_chkHigh[i].Checked = high[i];
				m_txtHigh[i].Text = ToText(highs[i]);
				m_chkLow[i].Checked = low[i];
				m_txtLow[i].Text = ToText(lows[i]);
			}
			m_txtSiteName[1].Enabled = IsIndependent;
		}

		/// <summary>
		/// Puts the page's settings into the configuration: a channel's litres per pulse become its
		/// FRM (in the flow rate units) and PIR (pulses per flow total unit).
		/// </summary>
		public void PopulateLoggerConfig(ref XiLogWMRLoggerConfig a_objConfig)
		{
			a_objConfig.SensorType = (int)Sensor;
			a_objConfig.HasVirtualSite = IsIndependent;
			a_objConfig.FlowRateUnits = (int)RateUnits;
			a_objConfig.FlowTotalUnits = (int)((DataUnitsType)m_cmbTotalUnits.SelectedItem).DataUnitsEnum;
			a_objConfig.SiteName = m_txtSiteName[0].Text.Trim();
			a_objConfig.VirtualSiteName = IsIndependent ? m_txtSiteName[1].Text.Trim() : "";
			a_objConfig.MeterNumberA = m_txtMeterNumber[0].Text.Trim();
			a_objConfig.MeterNumberB = m_txtMeterNumber[1].Text.Trim();
			a_objConfig.EnableHighAlarmA = m_chkHigh[0].Checked;
			a_objConfig.HighAlarmA = (float)ToNumber(m_txtHigh[0]);
			a_objConfig.EnableLowAlarmA = m_chkLow[0].Checked;
			a_objConfig.LowAlarmA = (float)ToNumber(m_txtLow[0]);
			a_objConfig.EnableHighAlarmB = m_chkHigh[1].Checked;
			a_objConfig.HighAlarmB = (float)ToNumber(m_txtHigh[1]);
			a_objConfig.EnableLowAlarmB = m_chkLow[1].Checked;
			a_objConfig.LowAlarmB = (float)ToNumber(m_txtLow[1]);
			for (int i = 0; i < 2; i++)
			{
				XiLogWMRChannelConfig channel = (XiLogWMRChannelConfig)a_objConfig.Channels[i];
				channel.FCAL = (float)ToNumber(m_txtLitresPerPulse[i]);
				channel.FRM = XiLogWmrCalculations.CalculateFRMvalue(RateUnits, channel.FCAL);
				channel.PIR = XiLogWmrCalculations.CalculatePIRvalue((DataUnitsEnum)a_objConfig.FlowTotalUnits, channel.FCAL);
				channel.MeterFlowIndex = (long)m_numFlowIndex[i].Value;
				channel.SensorName = Sensor.ToString();
			}
			XiLogWmrCalculations.SetFlashFire(ref a_objConfig, m_chkFlashFire.Checked);
		}

		/// <summary>True when the site names are valid (B only for independent meters) and the numbers are numbers; what is not is marked.</summary>
		public bool VerifyInputControls()
		{
			bool ok = true;
			for (int i = 0; i < 2; i++)
			{
				bool name = (i == 1 && !IsIndependent) || Logger.IsValidSiteName(m_txtSiteName[i].Text.Trim());
				if (m_txtSiteName[i].Enabled)
					m_txtSiteName[i].BackColor = name ? System.Drawing.SystemColors.Window : System.Drawing.Color.MistyRose;
				ok &= name;
				ok &= IsNumber(m_txtLitresPerPulse[i]);
				ok &= IsNumber(m_txtHigh[i]);
				ok &= IsNumber(m_txtLow[i]);
			}
			return ok;
		}
	}
}
