using System;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.PlugIn;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>
	/// A message about a meter reader's signal test, asking Yes or No; Yes raises YesClickedEvent
	/// with the reader's phone number (to ask it for the results, or to end commissioning).
	/// </summary>
	public class SignalMsgBox : Form
	{
		public delegate void YesClicked(string a_strPhoneNumber);

		public event YesClicked YesClickedEvent;

		private string m_strPhoneNumber;

		public SignalMsgBox(IPlugBI a_objPlugIn, string a_strMessage, string a_strTitle, string a_strPhoneNumber)
		{
			m_strPhoneNumber = a_strPhoneNumber;
			Text = a_strTitle;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			ClientSize = new Size(340, 150);
			Label message = new Label();
			message.Text = a_strMessage;
			message.SetBounds(12, 12, 316, 96);
			Button yes = new Button();
			yes.Text = "Yes";
			yes.SetBounds(172, 116, 75, 25);
			yes.Click += delegate
			{
				if (YesClickedEvent != null)
					YesClickedEvent(m_strPhoneNumber);
				Close();
			};
			Button no = new Button();
			no.Text = "No";
			no.SetBounds(253, 116, 75, 25);
			no.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { message, yes, no });
		}
	}
}
