using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace DalleRex.PrimeCalc
{
	/// <summary>
	/// Chooses the time of the head loss analysis to export: the data set holds one table of
	/// readings per time (named by the time) beside the table of sites.
	/// </summary>
	public class frmHeadLossAnalysisTimeSelection : Form
	{
		private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

		private ComboBox comboTime = new ComboBox();
		private Button btnOk = new Button();

		public frmHeadLossAnalysisTimeSelection(DataSet a_objHeadLoss)
		{
			Text = resourceManager.GetString("srHeadLossAnalysis");
			ClientSize = new Size(300, 90);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Label label = new Label();
			label.Text = resourceManager.GetString("srDateTime");
			label.SetBounds(10, 13, 80, 20);
			comboTime.SetBounds(95, 10, 195, 22);
			comboTime.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (DataTable table in a_objHeadLoss.Tables)
			{
				if (table is HeadLossDataTable)
					comboTime.Items.Add(table.TableName);
			}
			if (comboTime.Items.Count > 0)
				comboTime.SelectedIndex = 0;
			btnOk.Text = "OK";
			btnOk.SetBounds(215, 52, 75, 26);
			btnOk.DialogResult = DialogResult.OK;
			AcceptButton = btnOk;
			Controls.AddRange(new Control[] { label, comboTime, btnOk });
		}

		/// <summary>The time chosen: the name of its table.</summary>
		public string HeadLossComboDescription { get { return comboTime.SelectedItem as string ?? ""; } }
	}
}
