using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Utilities;

namespace DalleRex.Reporting
{
	/// <summary>
	/// A page of the site configuration report: rows of a label and a read-only text box, one
	/// under the other. The rows a logger adds of its own (label, value pairs) are kept in
	/// m_arCustomLabels and m_arCustomTextBoxes, which the report prints.
	/// </summary>
	public class DetailsControl : UserControl
	{
		private const int ROW_HEIGHT = 24;
		private const int LABEL_WIDTH = 130;
		private const int TEXT_WIDTH = 230;

		protected static ResourceManagerEx resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", System.Reflection.Assembly.GetExecutingAssembly());

		public ArrayList m_arCustomLabels = new ArrayList();
		public ArrayList m_arCustomTextBoxes = new ArrayList();

		protected DetailsControl(string title)
		{
			Text = title;
			Size = new Size(LABEL_WIDTH + TEXT_WIDTH + 24, 8);
		}

		/// <summary>Adds a row under the others; returns its text box and gives its label.</summary>
		protected TextBox AddRow(string label, string value, out Label lblRow)
		{
			lblRow = new Label();
			lblRow.Text = label;
			lblRow.SetBounds(8, Height + 3, LABEL_WIDTH, ROW_HEIGHT - 6);
			TextBox txtRow = new TextBox();
			txtRow.Text = value;
			txtRow.ReadOnly = true;
			txtRow.SetBounds(LABEL_WIDTH + 12, Height, TEXT_WIDTH, ROW_HEIGHT - 4);
			txtRow.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(lblRow);
			Controls.Add(txtRow);
			Height += ROW_HEIGHT;
			return txtRow;
		}

		/// <summary>Adds a custom row for each label, value pair of the list.</summary>
		protected void AddCustomRows(ArrayList pairs)
		{
			for (int i = 0; i + 1 < pairs.Count; i += 2)
			{
				Label lblRow;
				m_arCustomTextBoxes.Add(AddRow((string)pairs[i], (string)pairs[i + 1], out lblRow));
				m_arCustomLabels.Add(lblRow);
			}
		}
	}
}
