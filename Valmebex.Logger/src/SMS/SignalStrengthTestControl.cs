using System;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.SerialComms;

namespace Valmebex.Logger.SMS
{
	/// <summary>
	/// Runs a logger's signal test (SIGTST) and shows its result (SIGRES): the registered signal
	/// strength in percent and what it means. Over a serial link the results are asked for once
	/// the test has had its time; over SMS they come back later by message.
	/// </summary>
	public class SignalStrengthTestControl : UserControl
	{
		public delegate void TestComplete(bool a_blnGetResults);
		public delegate void CanStart(bool IsOK);

		/// <summary>The test has run (serial: ask for the results now) or was sent (SMS).</summary>
		public event TestComplete evtTestComplete;
		/// <summary>Whether a test can be started now.</summary>
		public event CanStart evtCanStart;

		private const int INITIAL_DELAY_SECONDS = 10;
		private const int SAMPLE_INTERVAL_SECONDS = 5;
		private const int SAMPLES = 6;

		private SMSLogger m_Logger;
		private SerialPortSettings m_SerialPortSettings;
		private string m_PhoneNumber = "";
		private int m_SignalStrength;
		private Label m_lblStatus = new Label();
		private ProgressBar m_prgSignal = new ProgressBar();
		private Label m_lblSignal = new Label();
		private Timer m_tmrTest = new Timer();

		public SignalStrengthTestControl()
		{
			m_lblStatus.SetBounds(0, 0, 300, 40);
			m_lblStatus.Dock = DockStyle.Top;
			m_prgSignal.SetBounds(0, 44, 300, 20);
			m_prgSignal.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			m_lblSignal.SetBounds(0, 70, 300, 40);
			m_lblSignal.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(m_lblSignal);
			Controls.Add(m_prgSignal);
			Controls.Add(m_lblStatus);
			m_tmrTest.Tick += new EventHandler(m_tmrTest_Tick);
		}

		/// <summary>The last signal strength shown (percent).</summary>
		public int SignalStrength { get { return m_SignalStrength; } }

		/// <summary>The logger to test, its port settings (serial links only, else null) and its phone number.</summary>
		public void Init(SMSLogger a_objLogger, SerialPortSettings a_objSerialPortSettings, string a_strPhoneNumber)
		{
			m_Logger = a_objLogger;
			m_SerialPortSettings = a_objSerialPortSettings;
			m_PhoneNumber = a_strPhoneNumber ?? "";
			m_lblStatus.Text = ResMan.GetString("srSignalTestReady");
			RaiseCanStart(m_Logger != null && (m_Logger.IsSerial || m_PhoneNumber.Length > 0));
		}

		/// <summary>Sends the signal test; false (with the reason shown) if the logger did not take it.</summary>
		public bool Start()
		{
			try
			{
				if (m_Logger.IsSerial)
				{
					if (m_SerialPortSettings != null && !m_Logger.SerialPort.IsOpen)
						m_Logger.Connect(FindForm(), m_SerialPortSettings.PortNumber);
				}
				else
				{
					m_Logger.LoggerPhoneNumber = m_PhoneNumber;
				}
				TimeSpan tsInitialDelay = TimeSpan.FromSeconds(INITIAL_DELAY_SECONDS);
				TimeSpan tsSampleInterval = TimeSpan.FromSeconds(SAMPLE_INTERVAL_SECONDS);
				TimeSpan tsTotal = TimeSpan.Zero;
				int iSamples = SAMPLES;
				if (!m_Logger.SignalTest(ref tsInitialDelay, ref tsSampleInterval, ref iSamples, ref tsTotal))
				{
					m_lblStatus.Text = ResMan.GetString("srFailedToSend");
					return false;
				}
				if (m_Logger.IsSerial)
				{
					RaiseCanStart(false);
					m_lblStatus.Text = string.Format(ResMan.GetString("srSignalTestRunning"), (int)tsTotal.TotalSeconds + GetResultsDelayMs() / 1000);
					m_tmrTest.Interval = Math.Max(1, (int)tsTotal.TotalMilliseconds + GetResultsDelayMs());
					m_tmrTest.Start();
				}
				else
				{
					m_lblStatus.Text = ResMan.GetString("srSignalTestSent");
					if (evtTestComplete != null)
						evtTestComplete(false);
				}
				return true;
			}
			catch (Exception ex)
			{
				m_lblStatus.Text = ex.Message;
				return false;
			}
		}

		/// <summary>How long (ms) after the test's own time the results are asked for.</summary>
		protected virtual int GetResultsDelayMs()
		{
			return 2000;
		}

		private void m_tmrTest_Tick(object sender, EventArgs e)
		{
			m_tmrTest.Stop();
			RaiseCanStart(true);
			if (evtTestComplete != null)
				evtTestComplete(true);
		}

		/// <summary>
		/// Asks the logger for the results of its last test. A serial reply is shown at once; over
		/// SMS the results come back by message (see SetSignalStrength). A failure is shown in the
		/// panel, and in a message box too when asked.
		/// </summary>
		public void SendGetResultCommand(bool a_blnShowErrors)
		{
			try
			{
				int iRegisteredAverage = m_Logger.RequestSignalTestResults();
				if (m_Logger.IsSerial)
					SetSignalStrength(iRegisteredAverage);
				else
					m_lblStatus.Text = ResMan.GetString("srSignalResultsRequested");
			}
			catch (Exception ex)
			{
				m_lblStatus.Text = ex.Message;
				if (a_blnShowErrors)
					MessageBox.Show(this, ex.Message, ResMan.GetString("srSignalStrength"));
			}
		}

		public void SetSignalStrength(int a_intSignalStrengthPercentage)
		{
			m_SignalStrength = a_intSignalStrengthPercentage;
			m_prgSignal.Value = Math.Max(m_prgSignal.Minimum, Math.Min(m_prgSignal.Maximum, a_intSignalStrengthPercentage));
			m_lblSignal.Text = string.Format("{0}: {1}%\r\n{2}", ResMan.GetString("srSignalStrength"), a_intSignalStrengthPercentage, GetSignalStrengthMessage(a_intSignalStrengthPercentage));
			m_lblStatus.Text = ResMan.GetString("srSignalTestReady");
		}

		/// <summary>The panel waits for the user to ask for the results (SMS links).</summary>
		public void GetResultPanelMode()
		{
			m_lblStatus.Text = ResMan.GetString("srRequestSignalResults");
		}

		/// <summary>What a registered signal strength (percent) means: none, poor (under 20), good (under 25) or excellent.</summary>
		public static string GetSignalStrengthMessage(int a_intSignalStrengthPercentage)
		{
			if (a_intSignalStrengthPercentage <= 0)
				return ResMan.GetString("srNoSignalStrength");
			if (a_intSignalStrengthPercentage < 20)
				return ResMan.GetString("srSignalPoor");
			if (a_intSignalStrengthPercentage < 25)
				return ResMan.GetString("srSignalGood");
			return ResMan.GetString("srSignalExcellent");
		}

		private void RaiseCanStart(bool bOK)
		{
			if (evtCanStart != null)
				evtCanStart(bOK);
		}
	}
}
