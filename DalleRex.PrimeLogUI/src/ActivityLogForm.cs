using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.PlugIn;

namespace DalleRex.PrimeLogUI
{
	/// <summary>The modem activity log of auto-dial (ActivityFile), newest last, kept up to date while open.</summary>
	public class ActivityLogForm : Form, IPlugInForm
	{
		private static ResourceManager resourceManager = new ResourceManager("PrimeLogUI.Language", Assembly.GetExecutingAssembly());

		private PWAutoDial m_objAutoDial;
		private ListView listLog = new ListView();
		private Button btnClear = new Button();
		private Button btnClose = new Button();

		public ActivityLogForm(PWAutoDial a_objAutoDial)
		{
			m_objAutoDial = a_objAutoDial;
			Text = resourceManager.GetString("srModemLog");
			ClientSize = new Size(620, 360);
			listLog.View = View.Details;
			listLog.FullRowSelect = true;
			listLog.SetBounds(8, 8, 604, 310);
			listLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			foreach (string column in new string[] { "srTime", "srMessageType", "srSite", "srPhoneNumber", "srMessage" })
				listLog.Columns.Add(resourceManager.GetString(column), column == "srMessage" ? 220 : 95);
			btnClear.Text = resourceManager.GetString("srClear");
			btnClear.SetBounds(456, 326, 75, 26);
			btnClear.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnClear.Click += new EventHandler(btnClear_Click);
			btnClose.Text = resourceManager.GetString("srClose");
			btnClose.SetBounds(537, 326, 75, 26);
			btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnClose.Click += delegate { Close(); };
			Controls.AddRange(new Control[] { listLog, btnClear, btnClose });
			ActivityFile.Instance.LogChanged += new EventHandler(ActivityFile_LogChanged);
			FillLog();
		}

		private void FillLog()
		{
			listLog.BeginUpdate();
			listLog.Items.Clear();
			foreach (string[] entry in ActivityFile.Instance.ReadLog())
				listLog.Items.Add(new ListViewItem(entry));
			listLog.EndUpdate();
			if (listLog.Items.Count > 0)
				listLog.EnsureVisible(listLog.Items.Count - 1);
		}

		private void ActivityFile_LogChanged(object sender, EventArgs e)
		{
			if (IsHandleCreated)
				BeginInvoke(new MethodInvoker(FillLog));
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			ActivityFile.Instance.Clear();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			ActivityFile.Instance.LogChanged -= new EventHandler(ActivityFile_LogChanged);
			base.OnFormClosed(e);
		}

		IPlugBI IPlugInForm.SourcePlugIn { get { return m_objAutoDial; } }
		bool IPlugInForm.CloseAfterCreate { get { return false; } }
		PWStatusBarPanel[] IPlugInForm.StatusBarPanels { get { return null; } }
		PWToolBar[] IPlugInForm.ToolBars { get { return null; } }
		PWTabPage[] IPlugInForm.PropertyPages { get { return null; } }

		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}
	}
}
