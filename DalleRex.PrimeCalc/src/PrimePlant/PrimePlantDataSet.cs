/*
 * Keeps a plant model as three linked tables: plants, reservoir tanks under each plant, and
 * surface levels under each tank, joined by the relations Tanks and Levels. Save writes copies of
 * the tables to an XML file with their schema. Read loads such a file back into the existing
 * tables by column position, then rebuilds the relations. The Add methods create rows with
 * generated unique names or computed areas and return the new ID, or -1 on failure; the Remove
 * methods delete children before their parents. SetArea and SetDimensions convert between a
 * level's surface area and the dimensions of its shape.
 */
using System;
using System.Data;

namespace DalleRex.PrimePlant
{
	public class PrimePlantDataSet : System.Data.DataSet
	{
		/// <summary>
		/// plantGroup and plantList are neither created nor added to Tables in this class; they
		/// hold whatever is assigned through their properties and are null otherwise.
		/// </summary>
		private PrimePlantDataTable plantGroup;
		private PrimePlantListDataTable plantList;
		private PrimePlantDataTable plant;		//"Plant"
		private ReservoirTankDataTable reservoirTank;  //"ReservoirTank"
		private ReservoirLevelDataTable reservoirLevel; //"ReservoirLevel"
		
		public PrimePlantDataSet()
		{
			plant = new PrimePlantDataTable("Plant");
			reservoirLevel = new ReservoirLevelDataTable("ReservoirLevel");
			reservoirTank = new ReservoirTankDataTable("ReservoirTank");
			
			// Tables join the DataSet before the relations are added, because a relation needs
			// both of its columns in the same DataSet. The constraints the relations create by
			// default mean a tank needs an existing PlantID and a level an existing TankID.
			Tables.Add(plant);
			Tables.Add(reservoirLevel);
			Tables.Add(reservoirTank);
			//** Establish relations
			//Levels - ReservoirTank/ReservoirLevel (many levels for one tank)
			Relations.Add("Levels", reservoirTank.Columns["TankID"], reservoirLevel.Columns["TankID"]);
			//Tanks - Plant/ReservoirTank (many tanks for one plant)
			Relations.Add("Tanks", plant.Columns["PlantID"], reservoirTank.Columns["PlantID"]);
		}

		/// <summary>
		/// Copy takes each table's schema and rows. Clearing the copies' constraints lets them sit
		/// in a new DataSet with no relations, so the file holds the three tables without keys or
		/// links. Any exception, such as an unwritable path, returns false.
		/// </summary>
		public bool Save(string fileName)
		{
			try
			{
				DataSet plantList = new DataSet();
				DataTable plantTable = plant.Copy();
				plantTable.Constraints.Clear();
				plantList.Tables.Add(plantTable);

				DataTable tankTable = reservoirTank.Copy();
				tankTable.Constraints.Clear();
				plantList.Tables.Add(tankTable);

				DataTable tankLevelsTable = reservoirLevel.Copy();
				tankLevelsTable.Constraints.Clear();
				plantList.Tables.Add(tankLevelsTable);

				plantList.WriteXml(fileName,XmlWriteMode.WriteSchema);
				return true;
			}
			catch 
			{
				return false;
			}
		}
		public void Read(string fileName)
		{
			DataSet ds = new DataSet();   // Create a new DataSet object
			// Errors while reading the file are not caught here and reach the caller.
			ds.ReadXml(fileName,XmlReadMode.ReadSchema);  // Populate it with the contents of the XML file
			
			//** Some old prime files have a different column order so the following tidies up the old method of reading files
			reservoirLevel.Rows.Clear();
			// Levels are cleared first and plants last, because clearing a parent table while
			// child rows still refer to it fails under the foreign-key constraints.
			reservoirTank.Rows.Clear();
			plant.Rows.Clear();
			
			//Read the Plant Table from File
			foreach (DataRow sourceRow in ds.Tables[plant.TableName].Rows)
			{
				// Values are copied by position, so the file's table needs at least as many
				// columns as this one; any extra trailing columns are ignored. Plants load before
				// tanks and tanks before levels, so each child row finds its parent when added.
				DataRow tableRow = plant.NewRow();
				for(int i=0; i< plant.Columns.Count; i ++)
				{
					tableRow[i] = sourceRow[i];
				}
				plant.Rows.Add(tableRow);
			}

			//Read the Reservoir Tank table from file
			foreach (DataRow sourceRow in ds.Tables[reservoirTank.TableName].Rows)
			{
				DataRow tableRow = reservoirTank.NewRow();
				for(int i=0; i< reservoirTank.Columns.Count; i ++)
				{
					tableRow[i] = sourceRow[i];
				}
				reservoirTank.Rows.Add(tableRow);
			}

			//Read the Reservoir Level table from file
			foreach (DataRow sourceRow in ds.Tables[reservoirLevel.TableName].Rows)
			{
				DataRow tableRow = reservoirLevel.NewRow();
				for(int i=0; i< reservoirLevel.Columns.Count; i ++)
				{
					tableRow[i] = sourceRow[i];
				}
				reservoirLevel.Rows.Add(tableRow);
			}


			// The relations are rebuilt with the same names and columns the constructor uses.
			Relations.Clear();
			Relations.Add("Tanks", plant.Columns["PlantID"], reservoirTank.Columns["PlantID"]);
			Relations.Add("Levels", reservoirTank.Columns["TankID"], reservoirLevel.Columns["TankID"]);


		}
		/// <summary>
		/// Type is stored as the enum's integer value in text. The name is the type name plus a
		/// counter that starts one past the number of rows in the plant view. Example: with two
		/// plants visible and T3 taken for type name T, the plant is named T4. A failure while
		/// naming still adds the plant unnamed; a failure while adding returns -1.
		/// </summary>
		public int AddPlant(PlantType type)
		{
			int plantID = -1;
			try
			{
				DataRow newRowPlant = plant.NewRow();
				newRowPlant["Type"] = ((int)type).ToString();
				try
				{
					string strTypeName = type.ToString();
					int i =plant.DefaultView.Count + 1;
					string count = i.ToString();
					
					while (PlantExists(strTypeName + count))
					{
						i ++;
						count = i.ToString();
					}
					newRowPlant["Name"] = strTypeName + count;
				}
				catch
				{
				}
				plant.Rows.Add(newRowPlant);
				// PlantID is read back after the add, so the table has to fill it in itself.
				plantID = (int)newRowPlant["PlantID"];
			}
			catch
			{
			}
			return plantID;
		}
		public int AddReservoirTank(int plantID)
		{
			int tankID = -1;
			string prefix = "";
			try
			{
				DataRow newRowProduct = reservoirTank.NewRow();
				newRowProduct["PlantID"] = plantID;
				try
				{
					// AcceptChanges commits pending plant edits before the lookup. An unknown
					// plantID makes Find return null; the resulting exception is shown in a
					// modeless message box, and the tank is still added without a name.
					plant.AcceptChanges();
					prefix = (string)plant.Rows.Find(plantID)["Name"].ToString();
					if (prefix != "")
					{
						prefix = prefix + " ";
					}
					// Example: for plant Pump1 with three tanks in the whole tank view, the first
					// candidate is "Pump1 Tank 4"; an empty plant name gives "Tank 4". The counter
					// starts from all visible tanks, but only names under the same plant count as
					// taken.
					prefix =  prefix + "Tank ";
					int i = reservoirTank.DefaultView.Count + 1;
					string count = i.ToString();
					while (TankExists(plantID,prefix + count))
					{
						i ++;
						count = i.ToString();
					}
					newRowProduct["TankName"] = prefix + count;
				}
				catch (Exception ex)
				{
					DalleRex.CommonLib.ModelessMessageBox.Show(ex.Message );
				}
				
				reservoirTank.Rows.Add(newRowProduct);
				tankID = (int)newRowProduct["TankID"];
			}
			catch
			{
			}
			return tankID;
		}
		/// <summary>
		/// A level is built only when the tank has a Volume, a positive depth and a positive area,
		/// and no existing level of the tank lacks Depth or SurfaceArea. Otherwise, or on any
		/// exception such as an unknown tank, -1 is returned.
		/// </summary>
		public int AddReservoirLevel(int tankID)
		{
			int levelID = -1;
			try
			{
				bool bBuildLevel = true;
				double volume = 0;
				double depth = 0;
				double area = 0;
				if (reservoirTank.Rows.Find(tankID)["Volume"] == DBNull.Value || reservoirTank.Rows.Find(tankID)["Depth"] == null)
				{
					bBuildLevel = false;
				}
				if (bBuildLevel)
				{
					volume = (double)reservoirTank.Rows.Find(tankID)["Volume"];
					depth = (double)reservoirTank.Rows.Find(tankID)["Depth"];
					// Example: Volume 100 and Depth 4 give area 25, so the tank's first level gets
					// Depth 4, SurfaceArea 25 and SubtractArea 0.
					area = volume/depth;
					if (area <= 0 || depth <= 0)
					{
						bBuildLevel = false;
					}
				}
				if (bBuildLevel)
				{
					foreach (DataRow row in reservoirLevel.Rows)
					{
						if (row["TankID"] != DBNull.Value)
							if ((int)row["TankID"] == tankID)
								if (row["Depth"] == DBNull.Value ||  row["SurfaceArea"] == DBNull.Value)
								{
									bBuildLevel = false;
								}
					}
				}
				if (bBuildLevel)
				{
					DataRow newLevel = reservoirLevel.NewRow();
					newLevel["TankID"] = tankID;
					// Depth is filled only for the first level of this tank;
					// later levels get the area alone.
					if (reservoirTank.Rows.Find(tankID).GetChildRows("Levels").Length == 0) newLevel["Depth"] = depth;
					newLevel["SurfaceArea"] = area;
					newLevel["SubtractArea"] = 0;
					
					reservoirLevel.Rows.Add(newLevel);
					// LevelID is read back, so the table must assign it; AcceptChanges then
					// commits the level table.
					levelID = (int) newLevel["LevelID"];
					reservoirLevel.AcceptChanges();
				}

			}
			catch
			{
			}
			return levelID;
		}
		/// <summary>
		/// Rows.Remove takes the row out entirely instead of marking it deleted; an unknown ID is
		/// ignored.
		/// </summary>
		public void RemoveReservoirLevel(int levelID)
		{
			DataRow row = reservoirLevel.Rows.Find(levelID);
			if (row != null) reservoirLevel.Rows.Remove(row);
		}
		public void RemoveReservoirTank(int tankID)
		{
			if (tankID != -1)
			{
				DataRow row = reservoirTank.Rows.Find(tankID);
				if (row != null) 
				{
					RemoveAllChildLevels(tankID);
					reservoirTank.Rows.Remove(row);
				}
			}
		}
		/// <summary>
		/// IDs are gathered first and removed in a second loop, since removing rows while
		/// enumerating Rows would break the enumeration. Removing each tank also removes its
		/// levels, and -1 does nothing.
		/// </summary>
		public void RemoveAllChildTanks(int plantID)
		{
			System.Collections.ArrayList arTanks = new System.Collections.ArrayList();
			if (plantID != -1)
			{
				//Populate Array reference
				foreach(DataRow row in this.reservoirTank.Rows)
				{
					if (((int)row["PlantID"]) == plantID)
					{
						int _tankID = ((int)row["TankID"]);
						arTanks.Add(_tankID);
					}
				}
				//Decompose Array and delete each reference
                foreach (object item in arTanks)
				{
					int _tankID = (int)item;
					RemoveReservoirTank(_tankID);
				}
			}
		}
		/// <summary>
		/// Same two-pass approach as RemoveAllChildTanks, applied to the levels of one tank.
		/// </summary>
		public void RemoveAllChildLevels(int tankID)
		{
			System.Collections.ArrayList arLevels = new System.Collections.ArrayList();
			if (tankID != -1)
			{
				//Populate Array reference
				foreach(DataRow row in this.reservoirLevel.Rows)
				{
					if (((int)row["TankID"]) == tankID)
					{
						int _levelID = ((int)row["LevelID"]);
						arLevels.Add(_levelID);
					}
				}
				//Decompose Array and delete each reference
                foreach (object item in arLevels)
				{
					int _levelID = (int)item;
					RemoveReservoirLevel(_levelID);
				}
			}
		}
		/// <summary>
		/// Children go first: the plant's tanks with their levels, then the plant itself.
		/// </summary>
		public void RemovePlant(int plantID)
		{
			if (plantID != -1)
			{
				DataRow row = plant.Rows.Find(plantID);
				if (row != null) 
				{
					RemoveAllChildTanks(plantID);
					plant.Rows.Remove(row);
				}
			}
		}
				
		/// <summary>
		/// levelID must exist, since Find returns null otherwise and the next line throws. Missing
		/// numeric values are read as 0 through the empty catches.
		/// </summary>
		public void SetArea(int levelID)
		{
			DataRow row = ReservoirLevel.Rows.Find(levelID);
			string shape =  row["Shape"].ToString();
			double oldsubarea = 0;
			try
			{
				oldsubarea = (double)row["SubtractArea"];
			}
			catch {}
			double area = 0;
			try
			{
				// This net area, SurfaceArea minus SubtractArea, is what the dimensions are
				// checked against below.
				area = (double)row["SurfaceArea"] - oldsubarea;
			}
			catch {}
			double dim1 = 0;
			double dim2 = 0;
			try
			{
				dim1 =  (double)row["Dimension1"];
			}
			catch {}
			try
			{
				dim2 =  (double)row["Dimension2"];
			}
			catch {}
			
			double newArea = 0;

			// Example: 5 by 4 with SurfaceArea 10 and SubtractArea 2 gives a net area of 8, which
			// differs from 20, so newArea is 20 - 2 = 18.
			if (dim1 > 0 && dim2 > 0 && shape == ReservoirSurfaceArea.Rectangular.ToString()
				&& dim1 * dim2 != area)
			{
				newArea = dim1 * dim2 - oldsubarea;
			}
			if (dim1 > 0)
			{
				if(shape == ReservoirSurfaceArea.Circular.ToString() || shape == ReservoirSurfaceArea.Conical.ToString())
				{
					//** Ensure only one dimension (Diameter) is input for circular and conical
					row["Dimension2"] = System.DBNull.Value;
					// Example: a diameter of 2 gives pi, about 3.14; with nothing subtracted and a
					// stored area of 1, the new area is about 3.14.
					if (Math.PI* Math.Pow(dim1/2,2)!= area)
					{
						newArea = Math.PI* Math.Pow(dim1/2,2) - oldsubarea;
					}
				}
			}
			// User-defined shapes keep their area and lose both dimensions.
			if (shape == ReservoirSurfaceArea.User_Defined.ToString())
			{
				row["Dimension1"] = System.DBNull.Value;
				row["Dimension2"] = System.DBNull.Value;
			}
			// The area is written only when positive, so a shape without usable dimensions keeps
			// its old value.
			if (newArea > 0)
			{
				row["SurfaceArea"] = newArea;
			}

		}
		/// <summary>
		/// Inverse of SetArea: derives dimensions from the net area plus the subtracted area. A rectangle becomes a square
		/// of side sqrt(area), e.g. area 16 gives 4 x 4. A circle or cone gets diameter 2 *
		/// sqrt(area / pi). Other shapes get both dimensions cleared. Nothing changes when the area
		/// is 0 or less.
		/// </summary>
		public void SetDimensions(int levelID)
		{
			// As in SetArea, levelID must exist, and missing values count as 0.
			DataRow row = ReservoirLevel.Rows.Find(levelID);
			string shape =  row["Shape"].ToString();
			double oldsubarea = 0;
			try
			{
				oldsubarea = (double)row["SubtractArea"];
			}
			catch {}

			double area = 0;
			try
			{
				area = (double)row["SurfaceArea"] + oldsubarea;
			}
			catch {}

			double dim1 = 0;
			double dim2 = 0;
			try
			{
				dim1 =  (double)row["Dimension1"];
			}
			catch {}
			try
			{
				dim2 =  (double)row["Dimension2"];
			}
			catch {}

			if (area > 0)
			{
				if (shape == ReservoirSurfaceArea.Rectangular.ToString())
				{
					// Dimensions are replaced only when they do not already reproduce the gross
					// area, so matching input is kept.
					if (dim1 * dim2 != area)
					{
						row["Dimension1"] = Math.Sqrt(area);
						row["Dimension2"] = Math.Sqrt(area);
						return;
					}
				}
				else if(shape == ReservoirSurfaceArea.Circular.ToString()|| shape == ReservoirSurfaceArea.Conical.ToString())
				{
					if(Math.PI* Math.Pow(dim1/2,2)!= area)
					{
						row["Dimension1"] = 2 * Math.Sqrt(area/Math.PI);
						row["Dimension2"]= System.DBNull.Value;
						return;
					}
				}
				else
				{
				row["Dimension1"] = System.DBNull.Value;
				row["Dimension2"] = System.DBNull.Value;
				}
			}
		}
		/// <summary>
		/// Compares exactly, case-sensitively, against each plant's Name; an exception during the
		/// scan returns whatever was found so far.
		/// </summary>
		public bool PlantExists(string name)
		{
			bool bNameExists = false;
			try
			{
				foreach(DataRow row in plant.Rows)
				{
					if (row["Name"].ToString() == name)
					{
						bNameExists = true;
					}
				}
			}
			catch{}
			return bNameExists;
		}
		/// <summary>
		/// Only tanks of the given plant count. A row whose casts fail ends the scan, and the
		/// result found so far is returned.
		/// </summary>
		public bool TankExists(int plantID, string tankName)
		{
			bool bNameExists = false;
			try
			{
				foreach(DataRow row in reservoirTank.Rows)
				{
					if ((int)row["PlantID"] == plantID)
						if(row["TankName"].ToString() == tankName)
						{
							bNameExists = true;
						}
				}
			}
			catch{}
			return bNameExists;
		}
		/// <summary>
		/// Depth is compared as an exact double. Rows with a missing TankID or Depth end the scan
		/// early, as in TankExists.
		/// </summary>
		public bool LevelExists(int tankID, double level)
		{
			bool bLevelExists = false;
			try
			{
				foreach(DataRow row in reservoirLevel.Rows)
				{
					if ((int)row["TankID"] == tankID)
						if((double)row["Depth"] == level)
						{
							bLevelExists = true;
						}
				}
			}
			catch{}
			return bLevelExists;
		}

		public PrimePlantDataTable PlantGroup
		{
			get{return this.plantGroup;}
			set{plantGroup = value;}
		}
		public PrimePlantListDataTable PlantList
		{
			get{return this.plantList;}
			set{plantList = value;}
		}
		/// <summary>
		/// The setters replace only the field; Tables and Relations still hold the tables added in
		/// the constructor.
		/// </summary>
		public PrimePlantDataTable Plant
		{
			get{return this.plant;}
			set{plant = value;}
		}
		public ReservoirTankDataTable ReservoirTank
		{
			get{return this.reservoirTank;}
			set{reservoirTank = value;}
		}
		public ReservoirLevelDataTable ReservoirLevel
		{
			get{return this.reservoirLevel;}
			set{reservoirLevel = value;}
		}

	}
}
