using System;
using System.Windows.Forms;

namespace FtpPlugin
{
	/// <summary>Asks the user to confirm a manual download: the logger type, the serial numbers and the dates, or all data.</summary>
	public class FtpDownloadDialog : Form
	{
		public FtpDownloadDialog(string loggerType, ListView.SelectedListViewItemCollection items, DateTime start, DateTime end)
			: this(loggerType, items, string.Format("{0:d} - {1:d}", start, end))
		{
		}

		public FtpDownloadDialog(string loggerType, ListView.SelectedListViewItemCollection items, bool readAll)
			: this(loggerType, items, readAll ? Language.srAllData : string.Empty)
		{
		}

		private FtpDownloadDialog(string loggerType, ListView.SelectedListViewItemCollection items, string dates)
		{
			Text = Language.srDownload;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			TableLayoutPanel layout = new TableLayoutPanel();
			layout.AutoSize = true;
			layout.ColumnCount = 2;
			layout.Padding = new Padding(6);
			layout.Controls.Add(NewLabel(Language.srLoggerType), 0, 0);
			layout.Controls.Add(NewLabel(loggerType), 1, 0);
			layout.Controls.Add(NewLabel(Language.srSerialNumbers), 0, 1);
			ListBox serialNumbers = new ListBox();
			serialNumbers.Height = 80;
			foreach (ListViewItem item in items)
				serialNumbers.Items.Add(item.Text);
			layout.Controls.Add(serialNumbers, 1, 1);
			layout.Controls.Add(NewLabel(Language.srDateRange), 0, 2);
			layout.Controls.Add(NewLabel(dates), 1, 2);

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.AutoSize = true;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Dock = DockStyle.Fill;
			Button cancel = new Button();
			cancel.Text = Language.srCancel;
			cancel.DialogResult = DialogResult.Cancel;
			Button ok = new Button();
			ok.Text = Language.srOK;
			ok.DialogResult = DialogResult.OK;
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			layout.Controls.Add(buttons, 0, 3);
			layout.SetColumnSpan(buttons, 2);

			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(layout);
		}

		private static Label NewLabel(string text)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			return label;
		}
	}
}
