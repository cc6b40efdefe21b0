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

namespace DalleRex.PrimePlant
{
	/// <summary>
	/// Edits the PrimePlant reservoirs: the plants (each of a site), their tanks and each tank's
	/// depth levels with their surface areas, drawn by a ReservoirProfile. The plants are kept
	/// in PrimePlant.xml in the database folder, where PrimeCalc reads them.
	/// </summary>
	public class PrimePlantForm : Form, IPlugInForm
	{
		public const string PLANT_FILE = "PrimePlant.xml";

		private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

		private IPlugBI m_objSourcePlugIn;
		private string m_FileName;
		private PrimePlantDataSet m_objPlant;
		private PrimePlantDataGrid gridPlant = new PrimePlantDataGrid();
		private PrimePlantDataGrid gridTank = new PrimePlantDataGrid();
		private PrimePlantDataGrid gridLevel = new PrimePlantDataGrid();
		private ReservoirProfile profile = new ReservoirProfile();

		public PrimePlantForm(IPlugBI a_objSourcePlugIn, DataBase a_objDataBase)
		{
			m_objSourcePlugIn = a_objSourcePlugIn;
			m_FileName = Path.Combine(a_objDataBase.DataBaseLocation, PLANT_FILE);
			m_objPlant = Load(a_objDataBase);
			Text = resourceManager.GetString("srPrimePlant");
			ClientSize = new Size(760, 520);

			Button addPlant = Button(resourceManager.GetString("srAddReservoir"), 10, 10);
			Button addTank = Button(resourceManager.GetString("srAddTank"), 140, 10);
			Button addLevel = Button(resourceManager.GetString("srAddLevel"), 270, 10);
			Button remove = Button(resourceManager.GetString("srRemove"), 400, 10);
			Button save = Button(resourceManager.GetString("srSave"), 620, 10);
			addPlant.Click += delegate { m_objPlant.AddPlant(PlantType.Reservoir); ShowTanks(); };
			addTank.Click += delegate { if (gridPlant.CurrentDataRowIndex >= 0) m_objPlant.AddReservoirTank(gridPlant.CurrentDataRowIndex); ShowTanks(); };
			addLevel.Click += new EventHandler(addLevel_Click);
			remove.Click += new EventHandler(remove_Click);
			save.Click += delegate { m_objPlant.Save(m_FileName); };

			Grid(gridPlant, m_objPlant.Plant, 10, 45, 740, 130);
			Grid(gridTank, m_objPlant.ReservoirTank, 10, 180, 740, 130);
			Grid(gridLevel, m_objPlant.ReservoirLevel, 10, 315, 500, 195);
			profile.SetBounds(520, 315, 230, 195);
			Controls.Add(profile);
			gridPlant.CurrentCellChanged += delegate { ShowTanks(); };
			gridTank.CurrentCellChanged += delegate { ShowLevels(); };
			gridLevel.CurrentCellChanged += delegate { ShowProfile(); };
			gridLevel.ReservoirLevelChanged += new PrimePlantDataGrid.ReservoirLevelChangedEventHandler(gridLevel_ReservoirLevelChanged);
			gridTank.ReservoirLevelAdded += delegate { ShowLevels(); };
			gridPlant.AllowDrop = true;
			gridPlant.DragEnter += delegate(object sender, DragEventArgs e) { e.Effect = e.Data.GetDataPresent(typeof(PWObject)) ? DragDropEffects.Copy : DragDropEffects.None; };
			gridPlant.DragDrop += new DragEventHandler(gridPlant_DragDrop);
			ShowTanks();
		}

		/// <summary>A site dragged from the database tree becomes the site of the reservoir it is dropped on (read only in the grid), the one PrimeCalc matches with its output site.</summary>
		private void gridPlant_DragDrop(object sender, DragEventArgs e)
		{
			PWObject site = (PWObject)e.Data.GetData(typeof(PWObject));
			int row = gridPlant.HitTest(gridPlant.PointToClient(new Point(e.X, e.Y))).Row;
			if (row >= 0 && row < m_objPlant.Plant.DefaultView.Count && site.IsSite())
				m_objPlant.Plant.DefaultView[row].Row["Site"] = site.Name;
		}

		/// <summary>The plants kept in the database folder (none when there is no file yet).</summary>
		public static PrimePlantDataSet Load(DataBase a_objDataBase)
		{
			PrimePlantDataSet plant = new PrimePlantDataSet();
			string file = Path.Combine(a_objDataBase.DataBaseLocation, PLANT_FILE);
			if (File.Exists(file))
				plant.Read(file);
			return plant;
		}

		private Button Button(string text, int x, int y)
		{
			Button button = new Button();
			button.Text = text;
			button.SetBounds(x, y, 125, 26);
			Controls.Add(button);
			return button;
		}

		private void Grid(PrimePlantDataGrid grid, DataTable table, int x, int y, int width, int height)
		{
			grid.PrimePlantDataSet = m_objPlant;
			grid.DataSource = table;
			grid.SetTableStyle();
			grid.SetBounds(x, y, width, height);
			grid.CaptionText = table.TableName;
			Controls.Add(grid);
		}

		private void ShowTanks()
		{
			m_objPlant.ReservoirTank.DefaultView.RowFilter = "PlantID = " + gridPlant.CurrentDataRowIndex;
			ShowLevels();
		}

		private void ShowLevels()
		{
			m_objPlant.ReservoirLevel.DefaultView.RowFilter = "TankID = " + (m_objPlant.ReservoirTank.DefaultView.Count > 0 ? gridTank.CurrentDataRowIndex : -1);
			ShowProfile();
		}

		private void ShowProfile()
		{
			DataRow level = gridLevel.CurrentDataRowIndex < 0 ? null : m_objPlant.ReservoirLevel.Rows.Find(gridLevel.CurrentDataRowIndex);
			if (level == null)
				return;
			profile.Shape = level["Shape"].ToString();
			if (level["Dimension1"] != DBNull.Value)
				profile.Dimension1 = (double)level["Dimension1"];
			if (level["Dimension2"] != DBNull.Value)
				profile.Dimension2 = (double)level["Dimension2"];
		}

		private void gridLevel_ReservoirLevelChanged()
		{
			if (gridLevel.CurrentDataRowIndex >= 0)
			{
				m_objPlant.SetArea(gridLevel.CurrentDataRowIndex);
				m_objPlant.SetDimensions(gridLevel.CurrentDataRowIndex);
			}
			ShowProfile();
		}

		private void addLevel_Click(object sender, EventArgs e)
		{
			int tank = gridTank.CurrentDataRowIndex;
			if (tank < 0)
				return;
			DataRow level = m_objPlant.ReservoirLevel.NewRow();
			level["TankID"] = tank;
			level["SubtractArea"] = 0;
			m_objPlant.ReservoirLevel.Rows.Add(level);
			ShowLevels();
		}

		private void remove_Click(object sender, EventArgs e)
		{
			if (gridLevel.Focused && gridLevel.CurrentDataRowIndex >= 0)
				m_objPlant.RemoveReservoirLevel(gridLevel.CurrentDataRowIndex);
			else if (gridTank.Focused && gridTank.CurrentDataRowIndex >= 0)
				m_objPlant.RemoveReservoirTank(gridTank.CurrentDataRowIndex);
			else if (gridPlant.CurrentDataRowIndex >= 0)
				m_objPlant.RemovePlant(gridPlant.CurrentDataRowIndex);
			ShowTanks();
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
