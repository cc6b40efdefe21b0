using System.Drawing;
using System.Windows.Forms;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;

namespace DalleRex.Logger.XiLog.UI.Program
{
	/// <summary>Asks which model of XiLog logger a new site has.</summary>
	public class LoggerTypesFrm : Form
	{
		private ListBox m_lbTypes = new ListBox();
		private Button m_btnOK = new Button();
		private Button m_btnCancel = new Button();

		public LoggerTypesFrm()
		{
			Text = XiLogRes.GetResourceString("srLoggerType");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(260, 220);
			m_lbTypes.SetBounds(8, 8, 244, 170);
			m_lbTypes.Items.AddRange(Valmebex.Logger.XiLog.HW.Properties.LoggerType.Types);
			m_lbTypes.SelectedIndex = 0;
			m_lbTypes.DoubleClick += delegate { DialogResult = DialogResult.OK; };
			m_btnOK.Text = "OK";
			m_btnOK.SetBounds(96, 186, 75, 25);
			m_btnOK.DialogResult = DialogResult.OK;
			m_btnCancel.Text = "Cancel";
			m_btnCancel.SetBounds(177, 186, 75, 25);
			m_btnCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = m_btnOK;
			CancelButton = m_btnCancel;
			Controls.AddRange(new Control[] { m_lbTypes, m_btnOK, m_btnCancel });
		}

		/// <summary>The name of the chosen model.</summary>
		public string LoggerType
		{
			get { return m_lbTypes.SelectedItem.ToString(); }
		}
	}
}
