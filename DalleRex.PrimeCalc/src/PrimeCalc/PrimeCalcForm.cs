using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.PrimePlant;

namespace DalleRex.PrimeCalc
{
	/// <summary>
	/// The PrimeCalc window: the database's logged data to choose inputs from, the chosen inputs
	/// with their gain and offset, the output (its type, site, time span, units, gain and offset)
	/// and Calculate, which runs PrimeCalcModule and saves its result to the database.
	/// </summary>
	public class PrimeCalcForm : Form, IPlugInForm
	{
		private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

		private IPlugBI m_objSourcePlugIn;
		private DataBase m_objDataBase;
		private PrimeCalcDataGrid gridSelection = new PrimeCalcDataGrid();
		private PrimeCalcDataGrid gridSetup = new PrimeCalcDataGrid();
		private PrimeCalcDataGrid gridOutput = new PrimeCalcDataGrid();
		private PrimeCalcDataGrid gridSettings = new PrimeCalcDataGrid();
		private ComboBox comboType = new ComboBox();
		private CheckBox chkSaveSetup = new CheckBox();
		private CheckBox chkOverwrite = new CheckBox();
		private Button btnOpen = new Button();
		private Button btnCalculate = new Button();

		public PrimeCalcForm(IPlugBI a_objSourcePlugIn, DataBase a_objDataBase)
		{
			m_objSourcePlugIn = a_objSourcePlugIn;
			m_objDataBase = a_objDataBase;
			Text = resourceManager.GetString("srPrimeCalc");
			ClientSize = new Size(760, 500);

			PrimeCalcModule.PrimeCalcDataSet = new PrimeCalcDataSet();
			PrimeCalcModule.PrimePlantDataSet = PrimePlantForm.Load(a_objDataBase);
			FillSelection(PrimeCalcModule.PrimeCalcDataSet, a_objDataBase);

			Place(gridSelection, PrimeCalcModule.PrimeCalcDataSet.SelectionDataTable, "", 10, 10, 740, 160);
			Place(gridSetup, PrimeCalcModule.PrimeCalcDataSet.SetupDataTable, "", 10, 175, 740, 110);
			Place(gridOutput, PrimeCalcModule.PrimeCalcDataSet.OutputDataTable, "OutputData", 10, 290, 740, 70);
			Place(gridSettings, PrimeCalcModule.PrimeCalcDataSet.OutputDataTable, "OutputSettings", 10, 365, 740, 70);
			gridSelection.DataSelected += new DataSelectedEventHandler(RefreshGrids);
			gridSelection.DataTypeSelected += new DataTypeSelectedEventHandler(RefreshGrids);

			Label label = new Label();
			label.Text = resourceManager.GetString("strType");
			label.SetBounds(10, 446, 60, 20);
			comboType.SetBounds(75, 443, 200, 22);
			comboType.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (LoggingFunctionEnum type in new LoggingFunctionEnum[] { LoggingFunctionEnum.DerivedFlow, LoggingFunctionEnum.DerivedReservoirFlow, LoggingFunctionEnum.HeadLoss })
				comboType.Items.Add(new LoggingFunctionType(type));
			comboType.SelectedIndexChanged += new EventHandler(comboType_SelectedIndexChanged);
			chkSaveSetup.Text = resourceManager.GetString("srSaveSetup");
			chkSaveSetup.SetBounds(290, 443, 160, 22);
			chkOverwrite.Text = resourceManager.GetString("srOverwrite");
			chkOverwrite.SetBounds(455, 443, 200, 22);
			btnOpen.Text = resourceManager.GetString("srOpenSetup");
			btnOpen.SetBounds(540, 466, 100, 28);
			btnOpen.Click += new EventHandler(btnOpen_Click);
			btnCalculate.Text = resourceManager.GetString("srCalculate");
			btnCalculate.SetBounds(650, 466, 100, 28);
			btnCalculate.Click += new EventHandler(btnCalculate_Click);
			Controls.AddRange(new Control[] { label, comboType, chkSaveSetup, chkOverwrite, btnOpen, btnCalculate });
		}

		/// <summary>Puts every logging function of the database with readings into the selection table.</summary>
		public static void FillSelection(PrimeCalcDataSet a_objDataSet, DataBase a_objDataBase)
		{
			foreach (PWObject site in a_objDataBase.Manager.Sites)
			{
				foreach (PWObject node in site.Children)
				{
					LoggingFunction function = node.IsLoggingFunction() ? a_objDataBase.GetLoggedData(node) : null;
					if (function != null && function.NumPoints > 0)
						a_objDataSet.SelectionDataTable.AddRow(node, function);
				}
			}
		}

		/// <summary>The logged data of a site's logging function node (by its name), for PrimeCalcModule.</summary>
		public static LoggingFunction GetLoggedData(DataBase a_objDataBase, string site, string data)
		{
			PWObject siteNode = a_objDataBase.FindObject(site, ObjectType.Site, null, true);
			PWObject node = siteNode == null ? null : a_objDataBase.FindObject(data, ObjectType.LoggingFunction, siteNode, false);
			return node == null ? null : a_objDataBase.GetLoggedData(node);
		}

		private void Place(PrimeCalcDataGrid grid, DataTable table, string style, int x, int y, int width, int height)
		{
			grid.SelectedTableStyle = style;
			grid.DataSource = table;
			grid.SetTableStyle();
			FillCombos(grid);
			grid.SetBounds(x, y, width, height);
			Controls.Add(grid);
		}

		/// <summary>Offers the choices of the combo box columns of the grid's style.</summary>
		private static void FillCombos(PrimeCalcDataGrid grid)
		{
			foreach (DataGridTableStyle style in grid.TableStyles)
			{
				foreach (DataGridColumnStyle column in style.GridColumnStyles)
				{
					ComboBoxColumn combo = column as ComboBoxColumn;
					if (combo == null || combo.MappingName != "DataUnits")
						continue;
					combo.ComboBox.Items.Clear();
					DataRow output = PrimeCalcModule.PrimeCalcDataSet.OutputRow;
					DataUnitsEnum units = output == null ? DataUnitsEnum.None : DataUnitsType.Parse(output["DataUnits"].ToString());
					foreach (DataUnitsType choice in DataUnitsType.GetConvertableUnits(LoggingFunctionEnum.None, units))
						combo.ComboBox.Items.Add(choice.ToString());
				}
			}
		}

		private void RefreshGrids()
		{
			// A tick sets the output's type from the data ticked, and Open setup... from the file.
			comboType.SelectedIndex = comboType.FindStringExact(PrimeCalcModule.PrimeCalcDataSet.OutputRow["Type"].ToString());
			foreach (PrimeCalcDataGrid grid in new PrimeCalcDataGrid[] { gridSetup, gridOutput, gridSettings })
			{
				grid.SetTableStyle();
				FillCombos(grid);
				grid.Refresh();
			}
		}

		private void comboType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboType.SelectedIndex < 0)
				return;
			PrimeCalcModule.PrimeCalcDataSet.OutputRow["Type"] = comboType.SelectedItem.ToString();
			RefreshGrids();
		}

		/// <summary>Reloads a setup that Calculate saved (Save the setup), from the PrimeCalc folder beside the database.</summary>
		private void btnOpen_Click(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "PrimeCalc (*.primecalc.xml)|*.primecalc.xml";
			dialog.InitialDirectory = Path.Combine(new DirectoryInfo(PrimeCalcModule.GetDatabaseDirectory()).Parent.FullName, "PrimeCalc");
			if (dialog.ShowDialog(this) != DialogResult.OK)
				return;
			PrimeCalcModule.PrimeCalcDataSet.Read(dialog.FileName);
			PrimeCalcModule.PrimeCalcDataSet.ShowOutputRow();
			RefreshGrids();
		}

		private void btnCalculate_Click(object sender, EventArgs e)
		{
			PrimeCalcModule.SaveSetup = chkSaveSetup.Checked;
			PrimeCalcModule.Overwrite = chkOverwrite.Checked;
			Cursor = Cursors.WaitCursor;
			try
			{
				new PrimeCalcModule(
					delegate(string site, string data) { return GetLoggedData(m_objDataBase, site, data); },
					delegate(LoggingFunction function) { m_objDataBase.AddLoggingFunction(function); }).Calculate();
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		IPlugBI IPlugInForm.SourcePlugIn { get { return m_objSourcePlugIn; } }
		bool IPlugInForm.CloseAfterCreate { get { return false; } }
		PWStatusBarPanel[] IPlugInForm.StatusBarPanels { get { return null; } }
		PWToolBar[] IPlugInForm.ToolBars { get { return null; } }
		PWTabPage[] IPlugInForm.PropertyPages { get { return null; } }

		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}
	}
}
