using System.Windows.Forms;

namespace QuateNex
{
	/// <summary>The error window: the full text and, below it, one row per inner exception.</summary>
	public class frmErrorView : Form
	{
		public TextBox txtErr = new TextBox();
		public ListView lstErr = new ListView();

		public frmErrorView()
		{
			Width = 640;
			Height = 480;
			StartPosition = FormStartPosition.CenterScreen;
			txtErr.Multiline = true;
			txtErr.ReadOnly = true;
			txtErr.ScrollBars = ScrollBars.Both;
			txtErr.Dock = DockStyle.Fill;
			lstErr.View = View.Details;
			lstErr.FullRowSelect = true;
			lstErr.Dock = DockStyle.Bottom;
			lstErr.Height = 140;
			foreach (string column in new string[] { "Message", "Method", "Source", "Type" })
				lstErr.Columns.Add(column, 150);
			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.DialogResult = DialogResult.OK;
			AcceptButton = ok;
			Controls.Add(txtErr);
			Controls.Add(lstErr);
			Controls.Add(ok);
		}
	}
}
