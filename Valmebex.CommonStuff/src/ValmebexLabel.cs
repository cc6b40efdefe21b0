using System;
using System.Windows.Forms;

namespace Valmebex.CommonStuff
{
	/// <summary>
	/// A sunken label for a value such as a folder path; the whole text is also its tooltip, so a
	/// text cut short with an ellipsis can still be read.
	/// </summary>
	public class ValmebexLabel : Label
	{
		private ToolTip m_ToolTip = new ToolTip();

		public ValmebexLabel()
		{
			BorderStyle = BorderStyle.Fixed3D;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			m_ToolTip.SetToolTip(this, Text);
		}
	}
}
