using System;
using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
	/// <summary>
	/// A modal progress window for a transfer that runs on a worker thread: a title, the latest
	/// step's text, a bar of MaxItems steps and a Cancel button. Increment and CloseEx may be
	/// called from any thread; a close asked for before the window is shown closes it as soon as
	/// it appears.
	/// </summary>
	public class ProgressForm : Form
	{
		public delegate void Cancel();

		/// <summary>The user pressed Cancel (or closed the window while cancelling was allowed).</summary>
		public event Cancel evtCancel;

		private Label m_lblTitle = new Label();
		private Label m_lblMessage = new Label();
		private ProgressBar m_Progress = new ProgressBar();
		private Button m_btnCancel = new Button();
		private bool m_CloseRequested;
		private bool m_Closing;

		public ProgressForm() : this(100)
		{
		}

		public ProgressForm(int max)
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			ControlBox = MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 130);
			m_lblTitle.SetBounds(10, 8, 340, 20);
			m_lblTitle.Font = new Font(Font, FontStyle.Bold);
			m_lblMessage.SetBounds(10, 32, 340, 34);
			m_Progress.SetBounds(10, 70, 340, 18);
			m_Progress.Maximum = Math.Max(1, max);
			m_btnCancel.Text = "Cancel";
			m_btnCancel.SetBounds(275, 97, 75, 25);
			m_btnCancel.Click += new EventHandler(m_btnCancel_Click);
			Controls.AddRange(new Control[] { m_lblTitle, m_lblMessage, m_Progress, m_btnCancel });
		}

		public string Title
		{
			get { return m_lblTitle.Text; }
			set { m_lblTitle.Text = value; Text = value; }
		}

		/// <summary>Shows the line under the title that tells the current step.</summary>
		public bool SubTitleOnOff
		{
			set { m_lblMessage.Visible = value || m_lblMessage.Text.Length > 0; }
		}

		public bool AllowCancel
		{
			set { Invoke(delegate { m_btnCancel.Enabled = value; }); }
		}

		/// <summary>The number of steps the bar counts.</summary>
		public int MaxItems
		{
			set { Invoke(delegate { m_Progress.Maximum = Math.Max(1, value); m_Progress.Value = Math.Min(m_Progress.Value, m_Progress.Maximum); }); }
		}

		/// <summary>The position of the bar, in steps.</summary>
		public int NoOfItems
		{
			set { Invoke(delegate { m_Progress.Value = Math.Max(0, Math.Min(value, m_Progress.Maximum)); }); }
		}

		/// <summary>The line under the title that tells the current step (or the item worked on).</summary>
		public string Message
		{
			get { return m_lblMessage.Text; }
			set { Invoke(delegate { m_lblMessage.Text = value ?? ""; m_lblMessage.Visible = true; }); }
		}

		/// <summary>Whether the user may close the window (its control box).</summary>
		public bool AllowClose
		{
			set { Invoke(delegate { ControlBox = value; }); }
		}

		public int ProgressBarMaximum
		{
			set { MaxItems = value; }
		}

		/// <summary>One step done; message tells what.</summary>
		public void Increment(string message)
		{
			Increment();
			Message = message;
		}

		/// <summary>One step done.</summary>
		public void Increment()
		{
			Invoke(delegate
			{
				if (m_Progress.Value < m_Progress.Maximum)
					m_Progress.Value++;
			});
		}

		/// <summary>Names the item (file, logger) being worked on, on the line under the title.</summary>
		public void UpdateNameOfFile(string name)
		{
			Message = name;
		}

		/// <summary>Shows the task as the title; with fitWidth the window widens so the whole text shows.</summary>
		public void SetTextAndLength(string text, bool fitWidth)
		{
			m_lblTitle.Text = text;
			int width = TextRenderer.MeasureText(text, m_lblTitle.Font).Width + 20;
			if (fitWidth && width > m_lblTitle.Width)
			{
				ClientSize = new Size(ClientSize.Width + width - m_lblTitle.Width, ClientSize.Height);
				m_lblTitle.Width = m_lblMessage.Width = m_Progress.Width = width;
				m_btnCancel.Left = ClientSize.Width - m_btnCancel.Width - 10;
			}
		}

		/// <summary>Makes the bar run without a count, for a task of unknown length.</summary>
		public void ShowMarquee()
		{
			Invoke(delegate { m_Progress.Style = ProgressBarStyle.Marquee; });
		}

		/// <summary>Closes the window from any thread, also before it has been shown.</summary>
		public void CloseEx()
		{
			m_CloseRequested = true;
			Invoke(delegate
			{
				if (Visible && !m_Closing)
				{
					m_Closing = true;
					Close();
				}
			});
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (m_CloseRequested)
				BeginInvoke(new MethodInvoker(Close));
		}

		private void m_btnCancel_Click(object sender, EventArgs e)
		{
			if (evtCancel != null)
				evtCancel();
			else
				CloseEx();
		}

		/// <summary>Runs the action on the window's thread when called from another one (once it has a window handle).</summary>
		private void Invoke(MethodInvoker action)
		{
			if (IsDisposed)
				return;
			if (InvokeRequired && IsHandleCreated)
				base.Invoke(action);
			else
				action();
		}
	}
}
