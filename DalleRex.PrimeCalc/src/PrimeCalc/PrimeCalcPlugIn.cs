using System;
using System.Reflection;
using System.Resources;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.PrimePlant;

namespace DalleRex.PrimeCalc
{
	/// <summary>
	/// Starts PrimeCalc and PrimePlant from the PrimeLog menu: PrimeCalc works out derived data
	/// (derived flow, reservoir flow, head loss) from the database's logged data, using the
	/// reservoirs PrimePlant keeps. It publishes the database location in the registry value
	/// PrimeCalc reads (Software\Valmebex\DalleRex\Database, Location).
	/// </summary>
	public class PrimeCalcPlugIn : IPlugBI
	{
		private enum FormID
		{
			PrimeCalc = 0,
			PrimePlant = 1
		}

		private static ResourceManager resourceManager = new ResourceManager("PrimeCalc.Language", Assembly.GetExecutingAssembly());

		private IHostBI m_objHost;

		public string PlugID { get { return "PrimeCalc"; } }
		public string Name { get { return "PrimeCalc"; } }
		public string Version { get { return "1.0.0.0"; } }
		public IHostBI Host { get { return m_objHost; } set { m_objHost = value; } }

		private DataBase Database { get { return m_objHost.GetAppInfo().Database as DataBase; } }

		public bool Support(string strAction)
		{
			return false;
		}

		public void Init()
		{
			PublishDatabaseLocation(Database);
		}

		/// <summary>Writes the database location where PrimeCalcModule.GetDatabaseDirectory reads it.</summary>
		public static void PublishDatabaseLocation(DataBase a_objDataBase)
		{
			if (a_objDataBase == null)
				return;
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Valmebex\DalleRex\Database"))
				key.SetValue("Location", a_objDataBase.DataBaseLocation);
		}

		public void Term()
		{
		}

		public bool Exec(PlugCmd cmd)
		{
			return false;
		}

		public IPlugInForm CreateForm(int formID, object data)
		{
			PublishDatabaseLocation(Database);
			switch ((FormID)formID)
			{
				case FormID.PrimeCalc:
					return new PrimeCalcForm(this, Database);
				case FormID.PrimePlant:
					return new PrimePlantForm(this, Database);
			}
			return null;
		}

		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWTabPage[] PropertyPages { get { return null; } }

		public PWMenuItem[] MenuItems
		{
			get
			{
				string group = resourceManager.GetString("srPrimeLog");
				PWMenuItem calc = new PWMenuItem(resourceManager.GetString("srPrimeCalc") + "...", group, this);
				calc.Click += delegate { m_objHost.CreatePlugInForm(this, (int)FormID.PrimeCalc); };
				PWMenuItem plant = new PWMenuItem(resourceManager.GetString("srPrimePlant") + "...", group, this);
				plant.Click += delegate { m_objHost.CreatePlugInForm(this, (int)FormID.PrimePlant); };
				return new PWMenuItem[] { new PWMenuItem("-", group, this), calc, plant };
			}
		}

		public PWContextMenuItem[] ContextMenuItems(string loggerFamily, PWObject obj)
		{
			return null;
		}

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}
	}
}
