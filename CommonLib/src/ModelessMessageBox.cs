using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// A message box that does not hold up its caller. A message with only an OK button is shown
	/// in a window of its own, on top, and Show returns OK at once; a message that asks a
	/// question (other buttons) waits for the answer like MessageBox.
	/// </summary>
	public class ModelessMessageBox : Form
	{
		private ModelessMessageBox(string text, string caption, MessageBoxIcon icon)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			TopMost = true;
			StartPosition = FormStartPosition.CenterScreen;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(12);

			TableLayoutPanel layout = new TableLayoutPanel();
			layout.AutoSize = true;
			layout.ColumnCount = 2;
			Icon symbol = SymbolOf(icon);
			if (symbol != null)
			{
				PictureBox picture = new PictureBox();
				picture.Image = symbol.ToBitmap();
				picture.SizeMode = PictureBoxSizeMode.AutoSize;
				layout.Controls.Add(picture, 0, 0);
			}
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.MaximumSize = new Size(480, 0);
			label.Margin = new Padding(8, 8, 8, 16);
			layout.Controls.Add(label, 1, 0);
			Button ok = new Button();
			ok.Text = "OK";
			ok.Anchor = AnchorStyles.None;
			ok.Click += delegate { Close(); };
			layout.Controls.Add(ok, 1, 1);
			Controls.Add(layout);
			AcceptButton = ok;
			CancelButton = ok;
		}

		private static Icon SymbolOf(MessageBoxIcon icon)
		{
			switch (icon)
			{
				case MessageBoxIcon.Hand:
					return SystemIcons.Error;
				case MessageBoxIcon.Exclamation:
					return SystemIcons.Warning;
				case MessageBoxIcon.Asterisk:
					return SystemIcons.Information;
				case MessageBoxIcon.Question:
					return SystemIcons.Question;
			}
			return null;
		}

		public static DialogResult Show(string text)
		{
			return Show(null, text, "", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, string caption)
		{
			return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(null, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return Show(null, text, caption, buttons, icon, defaultButton);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption)
		{
			return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
		{
			return Show(owner, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		/// <summary>Shows the message; OK-only messages return OK without waiting.</summary>
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			if (buttons != MessageBoxButtons.OK)
				return owner == null ? MessageBox.Show(text, caption, buttons, icon, defaultButton) : MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
			new ModelessMessageBox(text, caption, icon).Show();
			return DialogResult.OK;
		}
	}
}
