using System;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;

namespace DalleRex.Logger.XiLog.UI.Util
{
	/// <summary>
	/// Estimates how long the logger's battery lasts with its settings: the logging of its enabled
	/// channels, its modem kept on except in the standby window, and its daily report messages.
	/// </summary>
	public class BatteryEstimator : UserControl
	{
		/// <summary>Battery capacity (mAh) and the average currents (mA) and charge (mAh) used.</summary>
		private const double CAPACITY = 26000, SLEEP = 0.05, CHANNEL = 0.02, MODEM = 0.9, REPORT = 0.5;

		private Label m_lblStandby = new Label();
		private Label m_lblLife = new Label();

		public BatteryEstimator()
		{
			m_lblStandby.SetBounds(0, 0, 300, 18);
			m_lblLife.SetBounds(0, 20, 300, 18);
			m_lblLife.Font = new Font(Font, FontStyle.Bold);
			Controls.Add(m_lblStandby);
			Controls.Add(m_lblLife);
			Size = new Size(300, 40);
		}

		/// <summary>Shows the modem's weekly standby hours and the battery life the settings give.</summary>
		public void Calculate(XiLogProperties properties)
		{
			double standbyHours = StandbyHoursPerDay(properties.Standby) * DaysOn(properties.Standby.Days);
			int channels = 0, reports = 0;
			foreach (ChannelProperties channel in properties.Channels)
			{
				if (channel.Enabled)
					channels++;
				if (channel.Enabled && channel.DailyReports && properties.FlagMTT)
					reports++;
			}
			double perWeek = 168 * (SLEEP + channels * CHANNEL) + (168 - standbyHours) * MODEM + 7 * reports * REPORT;
			double years = CAPACITY / perWeek / 52.18;
			m_lblStandby.Text = string.Format("{0}: {1:0.#} h / 7 d", XiLogRes.GetResourceString("srStandby"), standbyHours);
			m_lblLife.Text = string.Format("{0}: {1:0.0} y", XiLogRes.GetResourceString("srBatteryLife"), years);
		}

		/// <summary>The hours from the window's start to its end, through midnight when it ends earlier.</summary>
		private static double StandbyHoursPerDay(StartEndDays window)
		{
			double hours = (window.End.TimeOfDay - window.Start.TimeOfDay).TotalHours;
			return hours < 0 ? hours + 24 : hours;
		}

		private static int DaysOn(DaysOfWeek days)
		{
			int count = 0;
			foreach (char c in days.Mask)
				count += c == '1' ? 1 : 0;
			return count;
		}
	}
}
