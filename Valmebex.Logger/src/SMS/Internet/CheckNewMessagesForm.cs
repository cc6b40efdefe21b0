using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonLib;
using DalleRex.PlugIn;

namespace Valmebex.Logger.SMS.Internet
{
	/// <summary>
	/// Fetches the gateway's messages of a chosen period and processes them as the polling does,
	/// with the polling held off meanwhile; shows the progress and can be stopped.
	/// </summary>
	public class CheckNewMessagesForm : Form, IPlugInForm
	{
		private InternetSMSPlugIn m_PlugIn;
		private InternetSMSInterface m_Internet = InternetSMSInterface.Instance;
		private Thread m_Thread;
		private DalleRexHeader m_Header = new DalleRexHeader();
		private Label m_lblFrom = new Label();
		private Label m_lblTo = new Label();
		private DateTimePicker m_dtpFrom = new DateTimePicker();
		private DateTimePicker m_dtpTo = new DateTimePicker();
		private Label m_lblStatus = new Label();
		private ProgressBar m_prgProgress = new ProgressBar();
		private Button m_btnCheck = new Button();
		private Button m_btnClose = new Button();

		public CheckNewMessagesForm(InternetSMSPlugIn a_objPlugIn)
		{
			m_PlugIn = a_objPlugIn;
			Text = ResMan.GetString("srCheckMessages");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(360, 190);
			m_Header.LabelText = ResMan.GetString("srCheckMessages");
			m_Header.Dock = DockStyle.Top;
			m_Header.Height = 20;
			m_lblFrom.Text = ResMan.GetString("srFrom");
			m_lblFrom.SetBounds(12, 34, 60, 20);
			m_dtpFrom.Format = DateTimePickerFormat.Custom;
			m_dtpFrom.CustomFormat = "dd/MM/yyyy HH:mm";
			m_dtpFrom.Value = DateTime.Today.AddDays(-1);
			m_dtpFrom.SetBounds(80, 32, 160, 20);
			m_lblTo.Text = ResMan.GetString("srTo");
			m_lblTo.SetBounds(12, 62, 60, 20);
			m_dtpTo.Format = DateTimePickerFormat.Custom;
			m_dtpTo.CustomFormat = "dd/MM/yyyy HH:mm";
			m_dtpTo.Value = DateTime.Today.AddDays(1);
			m_dtpTo.SetBounds(80, 60, 160, 20);
			m_lblStatus.SetBounds(12, 92, 336, 34);
			m_prgProgress.SetBounds(12, 128, 336, 18);
			m_btnCheck.Text = ResMan.GetString("srCheck");
			m_btnCheck.SetBounds(192, 156, 75, 25);
			m_btnCheck.Click += new EventHandler(m_btnCheck_Click);
			m_btnClose.Text = ResMan.GetString("srClose");
			m_btnClose.SetBounds(273, 156, 75, 25);
			m_btnClose.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { m_Header, m_lblFrom, m_dtpFrom, m_lblTo, m_dtpTo, m_lblStatus, m_prgProgress, m_btnCheck, m_btnClose });
			m_Internet.ProgressBarUpdate += new InternetSMSInterface.ProgressBarUpdateEventHandler(m_Internet_ProgressBarUpdate);
			Closing += new System.ComponentModel.CancelEventHandler(CheckNewMessagesForm_Closing);
		}

		private void m_btnCheck_Click(object sender, EventArgs e)
		{
			DateTime dtFrom = m_dtpFrom.Value;
			DateTime dtTo = m_dtpTo.Value;
			m_btnCheck.Enabled = false;
			m_Thread = new Thread(delegate() { CheckMessages(dtFrom, dtTo); });
			m_Thread.IsBackground = true;
			m_Thread.Start();
		}

		/// <summary>Fetches and processes the period's messages; the polling waits until it is done.</summary>
		private void CheckMessages(DateTime dtFrom, DateTime dtTo)
		{
			string strResult;
			m_Internet.ManualDownloadProcessing = true;
			m_Internet.StopProcessing = false;
			try
			{
				int iHandled = m_Internet.HandleResponse(m_Internet.CheckMessages(dtFrom, dtTo));
				strResult = string.Format(ResMan.GetString("srMessagesProcessed"), Math.Max(0, iHandled));
			}
			catch (Exception ex)
			{
				strResult = ex.Message;
			}
			finally
			{
				m_Internet.ManualDownloadProcessing = false;
			}
			if (IsHandleCreated)
				BeginInvoke((MethodInvoker)delegate
				{
					m_lblStatus.Text = strResult;
					m_btnCheck.Enabled = true;
				});
		}

		private void m_Internet_ProgressBarUpdate(object sender, ProgressBarUpdateEventArgs e)
		{
			if (!IsHandleCreated)
				return;
			BeginInvoke((MethodInvoker)delegate
			{
				switch (e.ProgressType)
				{
					case enProgressType.PROGRESS_SETTEXT:
						m_lblStatus.Text = e.ProgressValue;
						break;
					case enProgressType.PROGRESS_SETMAX:
						m_prgProgress.Maximum = Math.Max(1, int.Parse(e.ProgressValue));
						m_prgProgress.Value = 0;
						break;
					case enProgressType.PROGRESS_SETVALUE:
						m_prgProgress.Value = Math.Min(m_prgProgress.Maximum, int.Parse(e.ProgressValue));
						break;
					case enProgressType.PROGRESS_PERFORMSTEP:
						m_prgProgress.Value = Math.Min(m_prgProgress.Maximum, m_prgProgress.Value + 1);
						break;
					case enProgressType.PROGRESS_CLEAR:
						m_prgProgress.Value = 0;
						break;
				}
			});
		}

		/// <summary>Closing stops a check that is still running.</summary>
		private void CheckNewMessagesForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_Thread != null && m_Thread.IsAlive)
				m_Internet.StopProcessing = true;
			m_Internet.ProgressBarUpdate -= new InternetSMSInterface.ProgressBarUpdateEventHandler(m_Internet_ProgressBarUpdate);
		}

		#region IPlugInForm Members
		public IPlugBI SourcePlugIn { get { return m_PlugIn; } }
		public bool CloseAfterCreate { get { return false; } }
		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWTabPage[] PropertyPages { get { return null; } }
		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e) { }
		#endregion
	}
}
