using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// The properties dialog: one tab per PWTabPage. OK and Apply hand each page to the
	/// ApplyProperties of the form or plug-in that gave it.
	/// </summary>
	public class PropertiesForm : Form
	{
		private IHostBI m_Host;
		private TabControl m_Tabs = new TabControl();
		private List<PWTabPage> m_Pages = new List<PWTabPage>();

		public PropertiesForm() : this(null)
		{
		}

		public PropertiesForm(IHostBI host)
		{
			m_Host = host;
			Text = "Properties";
			Width = 640;
			Height = 520;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Height = 36;
			Button apply = new Button();
			apply.Text = "Apply";
			apply.Click += delegate { ApplyAll(); };
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			Button ok = new Button();
			ok.Text = "OK";
			ok.Click += delegate { ApplyAll(); DialogResult = DialogResult.OK; };
			buttons.Controls.AddRange(new Control[] { cancel, ok, apply });
			AcceptButton = ok;
			CancelButton = cancel;

			m_Tabs.Dock = DockStyle.Fill;
			Controls.Add(m_Tabs);
			Controls.Add(buttons);
		}

		public void AddTabPage(PWTabPage page)
		{
			m_Pages.Add(page);
			TabPage tab = new TabPage(page.Title);
			page.PropertyPageControl.Dock = DockStyle.Fill;
			tab.Controls.Add(page.PropertyPageControl);
			m_Tabs.TabPages.Add(tab);
		}

		private void ApplyAll()
		{
			foreach (PWTabPage page in m_Pages)
			{
				PlugInPropertiesEventArgs args = new PlugInPropertiesEventArgs(page);
				if (page.SourceForm != null)
					page.SourceForm.ApplyProperties(this, args);
				else if (page.SourcePlugIn != null)
					page.SourcePlugIn.ApplyProperties(this, args);
			}
		}
	}
}
