using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>A caption bar: a label on a shaded strip.</summary>
	public class DalleRexHeader : UserControl
	{
		private Label m_Label = new Label();

		public DalleRexHeader()
		{
			Height = 20;
			m_Label.Dock = DockStyle.Fill;
			m_Label.BackColor = SystemColors.InactiveCaption;
			m_Label.ForeColor = SystemColors.InactiveCaptionText;
			m_Label.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
			Controls.Add(m_Label);
		}

		public string LabelText
		{
			get { return m_Label.Text; }
			set { m_Label.Text = value; }
		}

		public ContentAlignment TextAlign
		{
			get { return m_Label.TextAlign; }
			set { m_Label.TextAlign = value; }
		}
	}
}
