using System.Drawing;
using System.Windows.Forms;

namespace Valmebex.CommonStuff
{
	/// <summary>A menu line showing a level as a bar with its text beside it (a battery's charge).</summary>
	public class ProgressMenuItem : UserControl
	{
		private ProgressBar m_ProgressBar = new ProgressBar();
		private Label m_Label = new Label();

		public ProgressMenuItem()
		{
			Size = new Size(160, 22);
			m_ProgressBar.SetBounds(2, 3, 100, 16);
			m_Label.SetBounds(106, 4, 54, 16);
			Controls.Add(m_ProgressBar);
			Controls.Add(m_Label);
		}

		public ProgressBar ProgressBar { get { return m_ProgressBar; } }

		public override string Text
		{
			get { return m_Label.Text; }
			set { m_Label.Text = value; }
		}
	}

	/// <summary>Hosts a ProgressMenuItem in a ContextMenuStrip.</summary>
	public class ProgressMenuItemContainer : ToolStripControlHost
	{
		public ProgressMenuItemContainer() : base(new ProgressMenuItem())
		{
		}
	}
}
