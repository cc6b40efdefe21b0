using System.Windows.Forms;

namespace QuateNex
{
	/// <summary>One message of the message window, in full.</summary>
	public class frmMessageDetails : Form
	{
		public frmMessageDetails(PWMessage message)
		{
			Text = frmTop.resourceManager.GetString("srMessage");
			Width = 480;
			Height = 300;
			StartPosition = FormStartPosition.CenterParent;
			TextBox text = new TextBox();
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Vertical;
			text.Dock = DockStyle.Fill;
			if (message != null)
				text.Text = string.Format("{0}: {1}\r\n{2}: {3}\r\n\r\n{4}",
					frmTop.resourceManager.GetString("srTime"), message.Date,
					frmTop.resourceManager.GetString("srType"), MessageType.GetDescription(message.Type), message.Message);
			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.DialogResult = DialogResult.OK;
			AcceptButton = ok;
			Controls.Add(text);
			Controls.Add(ok);
		}
	}
}
