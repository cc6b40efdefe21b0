using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace Valmebex.Export
{
	/// <summary>
	/// The export dialog: the database tree to pick what to export, the formats that can export
	/// it, the span (the data's own span to begin with), the output folder, the format's advanced
	/// options and whether it exports new data automatically. Export hands them to the export
	/// plug-in and shows how many the format exported.
	/// </summary>
	public class ExportForm : Form
	{
		private ExportPlugIn m_PlugIn;
		private DataBase m_DataBase;
		private List<IPlugInFileFormat> m_Formats = new List<IPlugInFileFormat>();
		private TreeView m_tvwObjects = new TreeView();
		private ComboBox m_cboFormat = new ComboBox();
		private Button m_btnAdvanced = new Button();
		private DateTimePicker m_dtpStart = new DateTimePicker();
		private DateTimePicker m_dtpEnd = new DateTimePicker();
		private TextBox m_txtFolder = new TextBox();
		private CheckBox m_chkAutoExport = new CheckBox();
		private Button m_btnExport = new Button();
		private Label m_lblResult = new Label();

		public ExportForm(ExportPlugIn plugIn, DataBase dataBase, PWObject selected)
		{
			m_PlugIn = plugIn;
			m_DataBase = dataBase;
			Text = "Export";
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			ClientSize = new System.Drawing.Size(640, 330);
			m_tvwObjects.SetBounds(12, 12, 250, 306);
			m_tvwObjects.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			m_tvwObjects.HideSelection = false;
			m_tvwObjects.AfterSelect += new TreeViewEventHandler(Objects_AfterSelect);
			AddRow("Format:", m_cboFormat, 12, 270);
			m_cboFormat.DropDownStyle = ComboBoxStyle.DropDownList;
			m_cboFormat.SelectedIndexChanged += new EventHandler(Format_SelectedIndexChanged);
			m_btnAdvanced.Text = "Advanced...";
			m_btnAdvanced.SetBounds(536, 44, 92, 26);
			m_btnAdvanced.Click += new EventHandler(Advanced_Click);
			AddRow("From:", m_dtpStart, 84, 160);
			AddRow("To:", m_dtpEnd, 116, 160);
			foreach (DateTimePicker picker in new DateTimePicker[] { m_dtpStart, m_dtpEnd })
			{
				picker.Format = DateTimePickerFormat.Custom;
				picker.CustomFormat = "dd/MM/yyyy HH:mm";
			}
			AddRow("Output folder:", m_txtFolder, 148, 190);
			Button btnBrowse = new Button();
			btnBrowse.Text = "Browse...";
			btnBrowse.SetBounds(548, 147, 80, 26);
			btnBrowse.Click += new EventHandler(Browse_Click);
			m_chkAutoExport.Text = "Export new data automatically";
			m_chkAutoExport.SetBounds(358, 182, 270, 22);
			m_lblResult.SetBounds(276, 216, 352, 60);
			m_btnExport.Text = "Export";
			m_btnExport.SetBounds(462, 292, 80, 26);
			m_btnExport.Click += new EventHandler(Export_Click);
			Button btnClose = new Button();
			btnClose.Text = "Close";
			btnClose.SetBounds(548, 292, 80, 26);
			btnClose.DialogResult = DialogResult.Cancel;
			CancelButton = btnClose;
			Controls.AddRange(new Control[] { m_tvwObjects, m_btnAdvanced, btnBrowse, m_chkAutoExport, m_lblResult, m_btnExport, btnClose });

			TreeNode root = AddNode(m_tvwObjects.Nodes, dataBase.RootPWObject);
			root.Expand();
			m_tvwObjects.SelectedNode = Find(root, selected) ?? root;
		}

		private void AddRow(string text, Control control, int top, int width)
		{
			Label label = new Label();
			label.Text = text;
			label.SetBounds(276, top + 3, 80, 20);
			control.SetBounds(358, top, width, 22);
			Controls.Add(label);
			Controls.Add(control);
		}

		private static TreeNode AddNode(TreeNodeCollection nodes, PWObject obj)
		{
			TreeNode node = nodes.Add(obj.Name);
			node.Tag = obj;
			foreach (PWObject child in obj.Children)
				AddNode(node.Nodes, child);
			return node;
		}

		private static TreeNode Find(TreeNode node, PWObject obj)
		{
			if (node.Tag == obj)
				return node;
			foreach (TreeNode child in node.Nodes)
			{
				TreeNode found = Find(child, obj);
				if (found != null)
					return found;
			}
			return null;
		}

		private PWObject Selected { get { return (PWObject)m_tvwObjects.SelectedNode.Tag; } }
		private IPlugInFileFormat Format { get { return m_cboFormat.SelectedIndex < 0 ? null : m_Formats[m_cboFormat.SelectedIndex]; } }

		/// <summary>Lists the formats that can export the object and shows the span of its data (of its events without logged data).</summary>
		private void Objects_AfterSelect(object sender, TreeViewEventArgs e)
		{
			m_Formats = m_PlugIn.GetFormats(Selected);
			m_cboFormat.Items.Clear();
			foreach (IPlugInFileFormat format in m_Formats)
				m_cboFormat.Items.Add(format.DisplayName);
			if (m_Formats.Count > 0)
				m_cboFormat.SelectedIndex = 0;
			Format_SelectedIndexChanged(null, EventArgs.Empty);
			DateTime start = DateTime.Today;
			DateTime end = DateTime.Today;
			if (DataBase.GetDateRange(Selected, ObjectType.LoggingFunction, ref start, ref end, m_PlugIn.Host) || DataBase.GetDateRange(Selected, ObjectType.EventConfiguration, ref start, ref end, m_PlugIn.Host))
				m_lblResult.Text = string.Format("Data from {0:dd/MM/yyyy HH:mm} to {1:dd/MM/yyyy HH:mm}", start, end);
			else
				m_lblResult.Text = "No data";
			m_dtpStart.Value = start;
			m_dtpEnd.Value = end;
		}

		private void Format_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_btnAdvanced.Enabled = Format != null && Format.EnableAdvancedExportOptions;
			m_btnExport.Enabled = Format != null;
			if (Format == null)
				return;
			m_txtFolder.Text = m_PlugIn.GetOutputFolder(Format);
			m_chkAutoExport.Checked = m_PlugIn.GetAutoExport(Format);
		}

		private void Advanced_Click(object sender, EventArgs e)
		{
			if (Format.ShowAdvancedExportOptions(this, m_chkAutoExport.Checked) == DialogResult.OK)
				m_PlugIn.SaveSettings(Format, m_txtFolder.Text, m_chkAutoExport.Checked);
		}

		private void Browse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = m_txtFolder.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					m_txtFolder.Text = dialog.SelectedPath;
			}
		}

		private void Export_Click(object sender, EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				int count = m_PlugIn.Export(Format, Selected, m_dtpStart.Value, m_dtpEnd.Value, m_txtFolder.Text.Trim(), m_chkAutoExport.Checked);
				m_lblResult.Text = string.Format("{0}: {1} exported to {2}", Format.DisplayName, count, m_txtFolder.Text.Trim());
			}
			catch (Exception ex)
			{
				m_lblResult.Text = ex.Message;
				m_PlugIn.Host.ErrorMessage(false, string.Format("{0}: {1}", Format.DisplayName, ex.Message));
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}
	}
}
