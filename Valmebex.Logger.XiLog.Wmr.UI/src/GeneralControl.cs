using System;
using System.Windows.Forms;
using Valmebex.Logger.XiLog.Wmr.DB;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>
	/// The General page of the WMR program form: the reader's phone number, its host and alarm
	/// numbers and credit, the report's format and times, the minimum night flow window, and the
	/// network and clock (GMT offset) setup.
	/// </summary>
	public class GeneralControl : WmrPage
	{
		private TextBox m_txtPhoneNumber, m_txtHostNumber, m_txtAlarmNumber;
		private NumericUpDown m_numCredit, m_numPeriod, m_numDay, m_numGMTOffset, m_numNetwork;
		private ComboBox m_cmbMessageFormat;
		private CheckBox m_chkSMSReport, m_chkSMSReceipt, m_chkSyncGSM, m_chkXMS;
		private DateTimePicker m_dtpTransmitTime, m_dtpReceiveTime, m_dtpMinFlowWindow;

		public GeneralControl()
		{
			Text = "General";
			m_txtPhoneNumber = Add("Logger phone number", new TextBox());
			m_txtHostNumber = Add("Host number", new TextBox());
			m_txtAlarmNumber = Add("Alarm number", new TextBox());
			m_numCredit = Add("Credit", Number(0, 100000));
			m_cmbMessageFormat = Add("Message format", new ComboBox());
			m_cmbMessageFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cmbMessageFormat.Items.AddRange(MessageFormat.GetUnits());
			m_chkSMSReport = Add("Send SMS reports", new CheckBox());
			m_dtpTransmitTime = Add("SMS transmit time", TimePicker());
			m_numPeriod = Add("SMS transmit period (days)", Number(1, 31));
			m_numDay = Add("SMS transmit start day", Number(1, 31));
			m_chkSMSReceipt = Add("SMS receipt", new CheckBox());
			m_dtpReceiveTime = Add("SMS receipt time", TimePicker());
			m_dtpMinFlowWindow = Add("Minimum night flow window", TimePicker());
			m_chkSyncGSM = Add("Sync to GSM time", new CheckBox());
			m_chkXMS = Add("XMS", new CheckBox());
			m_numNetwork = Add("Network", Number(0, 99));
			m_numGMTOffset = Add("GMT offset (hours)", Number(-12, 14));
			PopulateVisual(null);
		}

		public string LoggerPhoneNumber
		{
			get { return m_txtPhoneNumber.Text.Trim(); }
			set { m_txtPhoneNumber.Text = value; }
		}

		public int GMToffset
		{
			get { return (int)m_numGMTOffset.Value; }
		}

		/// <summary>The clock is set only over the cable.</summary>
		public bool EnableTimeSetup
		{
			set { m_numGMTOffset.Enabled = value; }
		}

		public void UseNetworkSelection(bool a_blnUse)
		{
			m_numNetwork.Enabled = a_blnUse;
		}

		/// <summary>Shows the configuration's settings (a new site's defaults without one).</summary>
		public void PopulateVisual(XiLogWMRLoggerConfig a_objConfig)
		{
			XiLogWMRLoggerConfig cfg = a_objConfig;
			if (cfg == null)
				WmrDataManager.CreatWMRLoggerConfig(ref cfg);
			else
				m_txtPhoneNumber.Text = cfg.PhoneNumber;
			m_txtHostNumber.Text = cfg.HostNumber;
			m_txtAlarmNumber.Text = cfg.AlarmNumber;
			m_numCredit.Value = cfg.Credit;
			m_cmbMessageFormat.SelectedIndex = Math.Max(0, Math.Min(4, cfg.ReportType - 1));
			m_chkSMSReport.Checked = cfg.SMSReportFlag != 0;
			m_dtpTransmitTime.Value = DateTime.Today.Add(cfg.MessageTransmitTime.TimeOfDay);
			m_numPeriod.Value = Math.Max(1, Math.Min(31, cfg.Period));
			m_numDay.Value = Math.Max(1, Math.Min(31, cfg.Day));
			m_chkSMSReceipt.Checked = cfg.EnableSMSReceipt;
			m_dtpReceiveTime.Value = DateTime.Today.Add(cfg.MessageReceiveTime.TimeOfDay);
			m_dtpMinFlowWindow.Value = DateTime.Today.Add(cfg.MinFlowRateWindow.TimeOfDay);
			m_chkSyncGSM.Checked = cfg.SyncGSM;
			m_chkXMS.Checked = cfg.useXMS;
			int network;
			m_numNetwork.Value = int.TryParse(cfg.Network, out network) ? Math.Max(0, Math.Min(99, network)) : 0;
			m_numGMTOffset.Value = Math.Max(-12, Math.Min(14, cfg.GMTOffset));
		}

		/// <summary>Puts the page's settings into the configuration.</summary>
		public void PopulateLoggerConfig(ref XiLogWMRLoggerConfig a_objConfig)
		{
			a_objConfig.PhoneNumber = LoggerPhoneNumber;
			a_objConfig.HostNumber = m_txtHostNumber.Text.Trim();
			a_objConfig.AlarmNumber = m_txtAlarmNumber.Text.Trim();
			a_objConfig.Credit = (int)m_numCredit.Value;
			a_objConfig.ReportType = (int)((MessageFormat)m_cmbMessageFormat.SelectedItem).enMessageFormat;
			a_objConfig.SMSReportFlag = m_chkSMSReport.Checked ? 1 : 0;
			a_objConfig.MessageTransmitTime = Time(a_objConfig.MessageTransmitTime, m_dtpTransmitTime);
			a_objConfig.Period = (int)m_numPeriod.Value;
			a_objConfig.Day = (int)m_numDay.Value;
			a_objConfig.EnableSMSReceipt = m_chkSMSReceipt.Checked;
			a_objConfig.MessageReceiveTime = Time(a_objConfig.MessageReceiveTime, m_dtpReceiveTime);
			a_objConfig.MinFlowRateWindow = Time(a_objConfig.MinFlowRateWindow, m_dtpMinFlowWindow);
			a_objConfig.SyncGSM = m_chkSyncGSM.Checked;
			a_objConfig.useXMS = m_chkXMS.Checked;
			a_objConfig.Network = ((int)m_numNetwork.Value).ToString();
			a_objConfig.GMTOffset = GMToffset;
		}

		/// <summary>The time of the picker on the date the setting has, so that an unchanged time is not taken as a change.</summary>
		private static DateTime Time(DateTime a_dtSetting, DateTimePicker a_objPicker)
		{
			return a_dtSetting.Date.Add(a_objPicker.Value.TimeOfDay);
		}

		/// <summary>True when the phone numbers are numbers; those that are not are marked.</summary>
		public bool VerifyInputControls()
		{
			bool ok = IsPhoneNumber(m_txtPhoneNumber);
			ok &= IsPhoneNumber(m_txtHostNumber);
			ok &= IsPhoneNumber(m_txtAlarmNumber);
			return ok;
		}
	}
}
