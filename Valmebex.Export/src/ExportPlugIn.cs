using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using Valmebex.Utilities;

namespace Valmebex.Export
{
	/// <summary>
	/// The export plug-in ("Export"): it drives the file format plug-ins the host lists for
	/// "getimportexportplugins". Export › Export (or Export in the browse tree's menu) opens the
	/// export dialog; Export › Import reads a file of a format that imports into the database.
	/// Each format's output folder, automatic export and own settings are kept in
	/// ExportSettings.xml; a format set to export automatically is given the logged and event
	/// data the database keeps.
	/// </summary>
	public class ExportPlugIn : IPlugBI
	{
		private const string SETTINGS_FILE = "ExportSettings.xml";
		private const string MENU_TITLE = "E&xport";

		private IHostBI m_Host;
		private XmlDocument m_Settings = new XmlDocument();
		private PWMenuItem[] m_MenuItems;

		public ExportPlugIn()
		{
			m_MenuItems = new PWMenuItem[] {
				new PWMenuItem("&Export...", MENU_TITLE, this, delegate { ShowExportForm(null); }),
				new PWMenuItem("&Import...", MENU_TITLE, this, delegate { ImportFile(); }) };
		}

		#region IPlugBI

		public string PlugID { get { return "Export"; } }
		public string Name { get { return "Export"; } }
		public string Version { get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } }
		public IHostBI Host { get { return m_Host; } set { m_Host = value; } }

		public bool Support(string strAction)
		{
			return false;
		}

		/// <summary>Gives each format its saved folder and settings, and follows the database's new data.</summary>
		public void Init()
		{
			string file = SettingsFile;
			if (File.Exists(file))
				m_Settings.Load(file);
			else
				m_Settings.AppendChild(m_Settings.CreateElement("ExportSettings"));
			DataBase database = (DataBase)m_Host.GetAppInfo().Database;
			database.OnSaveLoggedData += new OnAddLoggingFunctionDelegate(DataBase_OnSaveLoggedData);
			database.OnSaveEventData += new OnSaveEventDataDelegate(DataBase_OnSaveEventData);
			try
			{
				foreach (IPlugInFileFormat format in GetFormats())
				{
					XmlElement element = FormatElement(format, false);
					if (element == null)
						continue;
					format.OutputPath = FolderPath(element.GetAttribute("OutputPath"));
					format.GetSettings(element["Settings"]);
				}
			}
			catch (Exception ex)
			{
				// A format that fails to say whether it exports must not stop the program's start.
				m_Host.ErrorMessage(false, "Export: the file formats could not be listed: " + ex.Message);
			}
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
			return null;
		}

		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWMenuItem[] MenuItems { get { return m_MenuItems; } }
		public PWTabPage[] PropertyPages { get { return null; } }

		/// <summary>Export... for the database, groups, sites, logging functions and events.</summary>
		public PWContextMenuItem[] ContextMenuItems(string loggerFamily, PWObject obj)
		{
			ObjectType types = ObjectType.Database | ObjectType.Group | ObjectType.SubGroup | ObjectType.Site | ObjectType.LoggingFunction | ObjectType.EventConfiguration;
			return new PWContextMenuItem[] { new PWContextMenuItem("Export...", types, this, delegate(object sender, PWContextMenuClickedEventArgs e) { ShowExportForm(e.PWObject); }) };
		}

		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}

		#endregion

		#region Formats and their settings

		private static string SettingsFile { get { return Path.Combine(ConfigFile.RoamingUserApplicationData, SETTINGS_FILE); } }

		/// <summary>The format plug-ins that export, as the host lists them.</summary>
		public List<IPlugInFileFormat> GetFormats()
		{
			ArrayList results;
			List<IPlugInFileFormat> formats = new List<IPlugInFileFormat>();
			m_Host.ExecuteReturn(new PlugCmd(this, "Host", "getimportexportplugins", null), out results);
			foreach (PlugCmd result in results)
			{
				foreach (IPlugInFileFormat format in (ArrayList)result.ArgOut)
					formats.Add(format);
			}
			return formats;
		}

		/// <summary>The formats that can export the object; one that fails to tell is left out.</summary>
		public List<IPlugInFileFormat> GetFormats(PWObject obj)
		{
			return GetFormats().FindAll(delegate(IPlugInFileFormat format)
			{
				try
				{
					return format.CanExport(obj);
				}
				catch (Exception)
				{
					return false;
				}
			});
		}

		private XmlElement FormatElement(IPlugInFileFormat format, bool create)
		{
			foreach (XmlElement element in m_Settings.DocumentElement.SelectNodes("Format"))
			{
				if (element.GetAttribute("ID") == format.FormatID)
					return element;
			}
			if (!create)
				return null;
			XmlElement created = (XmlElement)m_Settings.DocumentElement.AppendChild(m_Settings.CreateElement("Format"));
			created.SetAttribute("ID", format.FormatID);
			created.AppendChild(m_Settings.CreateElement("Settings"));
			return created;
		}

		/// <summary>The folder the format writes to.</summary>
		public string GetOutputFolder(IPlugInFileFormat format)
		{
			XmlElement element = FormatElement(format, false);
			return element != null ? element.GetAttribute("OutputPath") : format.OutputPath;
		}

		public bool GetAutoExport(IPlugInFileFormat format)
		{
			XmlElement element = FormatElement(format, false);
			return element != null && element.GetAttribute("AutoExport") == bool.TrueString;
		}

		/// <summary>Keeps the format's folder (made if missing), automatic export and own settings, and gives it the folder.</summary>
		public void SaveSettings(IPlugInFileFormat format, string folder, bool autoExport)
		{
			Directory.CreateDirectory(folder);
			XmlElement element = FormatElement(format, true);
			element.SetAttribute("OutputPath", folder);
			element.SetAttribute("AutoExport", autoExport.ToString());
			XmlElement settings = m_Settings.CreateElement("Settings");
			format.SaveSettings(settings);
			element.ReplaceChild(settings, element["Settings"]);
			m_Settings.Save(SettingsFile);
			format.OutputPath = FolderPath(folder);
		}

		/// <summary>The folder with a separator at its end, as formats that add file names to it need.</summary>
		private static string FolderPath(string folder)
		{
			return folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
		}

		#endregion

		#region Export and import

		/// <summary>
		/// Exports the object and all below it from start to end into the folder in the format,
		/// keeping the folder and automatic export for it; returns the count the format gives.
		/// </summary>
		public int Export(IPlugInFileFormat format, PWObject obj, DateTime start, DateTime end, string folder, bool autoExport)
		{
			SaveSettings(format, folder, autoExport);
			obj.SelectedDataStart = start;
			obj.SelectedDataEnd = end;
			obj.UpdateSelectedChildDates();
			int count = format.ExportObject(obj, this);
			m_Host.Message(string.Format("{0}: {1} exported from {2} to {3}", format.DisplayName, count, obj.LongName, folder));
			return count;
		}

		public void ShowExportForm(PWObject obj)
		{
			using (ExportForm form = new ExportForm(this, (DataBase)m_Host.GetAppInfo().Database, obj))
				form.ShowDialog(m_Host.MainForm);
		}

		/// <summary>Reads the file with the format and gives its logging functions to the database; returns how many.</summary>
		public int Import(IPlugInFileFormat format, string file)
		{
			LoggingFunction[] functions = format.ImportFile(file) ?? new LoggingFunction[0];
			foreach (LoggingFunction function in functions)
				m_Host.Execute(new PlugCmd(this, "DataBase", "saveloggeddata", function));
			m_Host.Message(string.Format("{0}: {1} imported from {2}", format.DisplayName, functions.Length, file));
			return functions.Length;
		}

		/// <summary>Asks for a file of one of the formats that import, and imports it.</summary>
		private void ImportFile()
		{
			List<IPlugInFileFormat> formats = GetFormats().FindAll(delegate(IPlugInFileFormat format) { return format.ImportSupport; });
			if (formats.Count == 0)
			{
				MessageBox.Show(m_Host.MainForm, "None of the file formats imports files.", "Import");
				return;
			}
			List<string> filters = new List<string>();
			foreach (IPlugInFileFormat format in formats)
			{
				string[] patterns = Array.ConvertAll(format.FileExtensions, delegate(string extension) { return "*." + extension.TrimStart('.'); });
				filters.Add(string.Format("{0} ({1})|{1}", format.DisplayName, string.Join(";", patterns)));
			}
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = string.Join("|", filters.ToArray());
				if (dialog.ShowDialog(m_Host.MainForm) == DialogResult.OK)
					Import(formats[dialog.FilterIndex - 1], dialog.FileName);
			}
		}

		#endregion

		#region Automatic export

		/// <summary>The formats set to export automatically that can export the object, ready to add data.</summary>
		private List<IPlugInFileFormat> AutoExportFormats(PWObject obj)
		{
			List<IPlugInFileFormat> formats = GetFormats(obj).FindAll(GetAutoExport);
			foreach (IPlugInFileFormat format in formats)
				format.FileActionProperty = FileAction.AddData;
			return formats;
		}

		/// <summary>
		/// New data is exported under en-GB, the culture the formats set for an export by hand, so
		/// both write the same date layout.
		/// </summary>
		private void DataBase_OnSaveLoggedData(object sender, PWObject obj, LoggingFunction newData)
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
			try
			{
				foreach (IPlugInFileFormat format in AutoExportFormats(obj))
				{
					try
					{
						format.ExportObject(((DataBase)sender).GetLoggedData(obj), newData, null);
					}
					catch (Exception ex)
					{
						m_Host.ErrorMessage(false, string.Format("{0}: {1} was not exported: {2}", format.DisplayName, newData.FullDescription, ex.Message));
					}
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		private void DataBase_OnSaveEventData(object sender, PWObject site, EventData newData)
		{
			foreach (IPlugInFileFormat format in AutoExportFormats(site))
			{
				try
				{
					format.ExportObject(newData, null);
				}
				catch (Exception ex)
				{
					m_Host.ErrorMessage(false, string.Format("{0}: the events of {1} were not exported: {2}", format.DisplayName, site.Name, ex.Message));
				}
			}
		}

		#endregion
	}
}
