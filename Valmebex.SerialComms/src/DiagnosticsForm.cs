using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Valmebex.SerialComms
{
	/// <summary>A window listing the traffic on a port: what was sent, what came back, and the command headings.</summary>
	public class DiagnosticsForm : Form
	{
		private TextBox m_txtTraffic = new TextBox();
		private StringBuilder m_Traffic = new StringBuilder();

		/// <summary>Show each lone carriage return as a line break.</summary>
		public bool CR2CRLF;

		public DiagnosticsForm()
		{
			Text = "Comms diagnostics";
			Size = new Size(600, 400);
			m_txtTraffic.Multiline = true;
			m_txtTraffic.ReadOnly = true;
			m_txtTraffic.ScrollBars = ScrollBars.Both;
			m_txtTraffic.Font = new Font(FontFamily.GenericMonospace, 9);
			m_txtTraffic.Dock = DockStyle.Fill;
			Controls.Add(m_txtTraffic);
			Load += delegate { m_txtTraffic.Text = m_Traffic.ToString(); };
			Closing += delegate(object sender, System.ComponentModel.CancelEventArgs e) { e.Cancel = true; Hide(); };
		}

		public void Output(string text, CommsEventType type)
		{
			if (CR2CRLF)
				text = text.Replace("\r\n", "\r").Replace("\r", "\r\n");
			if (type == CommsEventType.Transmit)
				text = "TX: " + text;
			else if (type == CommsEventType.Receive)
				text = "RX: " + text;
			lock (m_Traffic)
				m_Traffic.Append(text);
			if (IsHandleCreated)
				BeginInvoke((MethodInvoker)delegate { m_txtTraffic.AppendText(text); });
		}
	}
}
