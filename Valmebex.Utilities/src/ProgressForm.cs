using System;
using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
	/// <summary>
	/// A small window showing the progress of a long task: a title, a sub title naming the item
	/// being worked on, a message, a progress bar (counted or marquee), a turning busy sign and a
	/// Cancel button that raises evtCancel. CloseEx may be called from any thread.
	/// </summary>
	public class ProgressForm : Form
	{
		public delegate void Cancel();

		/// <summary>Raised when the user presses Cancel.</summary>
		public event Cancel evtCancel;

		private Label m_Title = new Label();
		private Label m_SubTitle = new Label();
		private Label m_Message = new Label();
		private Label m_Busy = new Label();
		private ProgressBar m_Bar = new ProgressBar();
		private Button m_Cancel = new Button();
		private Timer m_BusyTimer = new Timer();
		private int m_BusyStep;

		public ProgressForm()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 150);
			m_Title.SetBounds(10, 8, 310, 20);
			m_Title.Font = new Font(Font, FontStyle.Bold);
			m_Busy.SetBounds(330, 8, 20, 20);
			m_SubTitle.SetBounds(10, 30, 340, 20);
			m_Message.SetBounds(10, 52, 340, 20);
			m_Bar.SetBounds(10, 78, 340, 20);
			m_Cancel.SetBounds(275, 112, 75, 25);
			m_Cancel.Text = "Cancel";
			m_Cancel.Enabled = false;
			m_Cancel.Click += new EventHandler(Cancel_Click);
			Controls.AddRange(new Control[] { m_Title, m_Busy, m_SubTitle, m_Message, m_Bar, m_Cancel });
			m_BusyTimer.Interval = 250;
			m_BusyTimer.Tick += new EventHandler(BusyTimer_Tick);
			m_BusyTimer.Start();
		}

		public string Title { get { return m_Title.Text; } set { m_Title.Text = value; } }
		public string Message { get { return m_Message.Text; } set { m_Message.Text = value; } }
		public bool SubTitleOnOff { set { m_SubTitle.Visible = value; } }
		public bool AllowCancel { set { m_Cancel.Enabled = value; } }
		public int MaxItems { set { m_Bar.Style = ProgressBarStyle.Blocks; m_Bar.Maximum = Math.Max(value, 1); } }
		public int NoOfItems { set { m_Bar.Value = Math.Max(m_Bar.Minimum, Math.Min(value, m_Bar.Maximum)); } }

		/// <summary>Shows the task's text; with a_blnFitWidth the window widens so the whole text shows.</summary>
		public void SetTextAndLength(string text, bool a_blnFitWidth)
		{
			m_Title.Text = text;
			if (a_blnFitWidth)
			{
				int width = TextRenderer.MeasureText(text, m_Title.Font).Width + 60;
				if (width > ClientSize.Width)
					ClientSize = new Size(width, ClientSize.Height);
			}
		}

		/// <summary>Names the item (file, logger) being worked on in the sub title.</summary>
		public void UpdateNameOfFile(string name)
		{
			m_SubTitle.Text = name;
		}

		public void HideAnimation()
		{
			m_BusyTimer.Stop();
			m_Busy.Visible = false;
		}

		/// <summary>Makes the bar run without a count, for a task of unknown length.</summary>
		public void ShowMarquee()
		{
			m_Bar.Style = ProgressBarStyle.Marquee;
		}

		public void Increment()
		{
			if (m_Bar.Value < m_Bar.Maximum)
				m_Bar.Value++;
		}

		/// <summary>Closes the window, from the thread that made it.</summary>
		public void CloseEx()
		{
			if (IsDisposed)
				return;
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(Close));
			else
				Close();
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			Cancel handler = evtCancel;
			if (handler != null)
				handler();
		}

		private void BusyTimer_Tick(object sender, EventArgs e)
		{
			m_Busy.Text = "|/-\\".Substring(m_BusyStep++ % 4, 1);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				m_BusyTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
