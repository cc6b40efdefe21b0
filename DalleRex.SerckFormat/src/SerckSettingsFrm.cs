using System;
using System.Windows.Forms;

namespace DalleRex.SerckFormat
{
	/// <summary>
	/// The advanced export options of the Serck format: whether reading times are written as
	/// UTC. OK writes the choice into the settings.
	/// </summary>
	public class SerckSettingsFrm : Form
	{
		private SerckFileSettings m_Settings;
		private CheckBox m_chkUTC = new CheckBox();

		public SerckSettingsFrm(SerckFileSettings settings)
		{
			m_Settings = settings;
			Text = "Serck Settings";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(280, 90);
			m_chkUTC.Text = "Write reading times as UTC";
			m_chkUTC.SetBounds(12, 12, 250, 22);
			m_chkUTC.Checked = settings.UTC;
			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.SetBounds(108, 52, 75, 26);
			btnOK.Click += new EventHandler(OK_Click);
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.SetBounds(192, 52, 75, 26);
			btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { m_chkUTC, btnOK, btnCancel });
		}

		private void OK_Click(object sender, EventArgs e)
		{
			m_Settings.UTC = m_chkUTC.Checked;
			DialogResult = DialogResult.OK;
		}
	}
}
