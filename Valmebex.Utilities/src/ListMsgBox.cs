using System.Windows.Forms;

namespace Valmebex.Utilities
{
	/// <summary>
	/// A window listing messages, newest last. One made to be kept (keepOnClose) hides when the
	/// user closes it and shows again with the next AddMsg. Its OK button closes it.
	/// </summary>
	public class ListMsgBox : Form
	{
		private ListBox m_List = new ListBox();
		private bool m_KeepOnClose;

		public ListMsgBox(bool keepOnClose, string caption)
		{
			m_KeepOnClose = keepOnClose;
			Text = caption;
			Width = 500;
			Height = 300;
			m_List.Dock = DockStyle.Fill;
			m_List.HorizontalScrollbar = true;
			Controls.Add(m_List);
			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.DialogResult = DialogResult.OK;
			ok.Click += delegate { Close(); };
			Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = ok;
		}

		public ListMsgBox(string[] lines, string caption) : this(false, caption)
		{
			m_List.Items.AddRange(lines);
		}

		public void AddMsg(string message)
		{
			m_List.Items.Add(message);
			m_List.SelectedIndex = m_List.Items.Count - 1;
			if (!Visible)
				Show();
			BringToFront();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (m_KeepOnClose && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				m_List.Items.Clear();
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}
