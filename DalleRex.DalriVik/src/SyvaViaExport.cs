/*
 * Plug-in export format that turns tree objects, event data and logging functions into SLI files
 * for logged averages and SLA files for events. The public ExportObject fetches stand-by times
 * from the host, switches the thread culture to en-GB, and fills an ExportInfo with the database
 * and selected range. It then walks the tree and returns how many SLI files were counted. Channel
 * and Event objects are written only after CheckConfig finds a site ID. A missing ID reports an
 * error and skips that object's children. The explicit interface ExportObject overloads write
 * straight from supplied data, with no tree walk or culture switch.
 */
using System;
using System.Xml;
using System.Data;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;

using Valmebex.ActiveDataLogger;
using Valmebex.SLI;

namespace DalleRex.DalriVik
{
	/// <summary>
	/// The handler fills the device number by ref for the given logging function.
	/// </summary>
	public delegate void GetSiteID(ref string a_strDeviceNumber, LoggingFunction a_objLoggingFunction);

	public class SyvaViaExport : IPlugInFileFormat
	{
		public event GetSiteID OnGetSiteID;

		#region private member variables

		private IPlugBI m_exportPlugIn;
		private ArrayList m_arlExportedSiteNames	= new ArrayList();
		private string m_strOutputPath			= @"C:\DalleRex\Export";
		/// <summary>
		/// Passed into every SLIFile, where it controls the signal status and whether readings are
		/// written.
		/// </summary>
		private FileAction m_enFileAction = FileAction.Initial;

		private static ResourceManager m_objResourceManager = new ResourceManager("DalriVik.Language", Assembly.GetExecutingAssembly());

		#endregion private member variables

		#region constructors
		/// <summary>
		/// The platform default encoding is handed to every file writer this class creates.
		/// </summary>
		public SyvaViaExport()
		{
			((IPlugInFileFormat)this).TextEncoding = Encoding.Default;
		}
		#endregion constructors

		#region IPlugInFileFormat properties

		Encoding IPlugInFileFormat.TextEncoding { get; set; }

		public string FormatID
		{
			get { return "SyvaVia"; }
		}
		public string DisplayName
		{
			get { return m_objResourceManager.GetString("srSWFileFormat"); }
		}
		public string[] FileExtensions
		{
			get { return new string[] { SLIFile.SLI_EXT, SLAFile.SLA_EXT }; }
		}
		public string FileTypeDescription
		{
			get { return m_objResourceManager.GetString("srSWFiles"); }
		}
		public DalleRex.CommonData.ObjectType SupportedObjectTypes
		{
			get { return ObjectType.None; }
		}
		public void GetSettings(XmlElement objXmlNode)
		{
		}
		public void SaveSettings(XmlElement objXmlNode)
		{
		}
		public string OutputPath
		{
			get { return this.m_strOutputPath; }
			set { this.m_strOutputPath = value; }
		}
		public bool ImportSupport
		{
			get { return false; }
		}
		public LoggingFunction[] ImportFile(string strFilename)
		{
			return null;
		}
		public bool ExportSupport
		{
			get { return true; }
		}
		bool IPlugInFileFormat.EnableAdvancedExportOptions
		{
			get { return false; }
		}

		bool IPlugInFileFormat.EnableMinuteOfDayExportOption
		{
			get { return false; }
		}
		bool IPlugInFileFormat.EnableSelectedLocationExportOption
		{
			get { return false; }
		}
		bool IPlugInFileFormat.EnableFrequencyExportOption
		{
			get { return false; }
		}
		bool IPlugInFileFormat.CanExportAll
		{
			get { return true; }
		}
		/// <summary>
		/// The returned export count is discarded here.
		/// </summary>
		void IPlugInFileFormat.ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
		{
			ExportObject(a_PWRoot, objExportPlugIn);
		}
		bool IPlugInFileFormat.CanExport(PWObject a_PWObject)
		{
			return true;
		}
		DalleRex.PlugIn.FileAction IPlugInFileFormat.FileActionProperty
		{
			get { return m_enFileAction; }
			set { m_enFileAction = value; }
		}

		#endregion IPlugInFileFormat properties

		#region IPlugInFileFormat functions

		public DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport)
		{
			return DialogResult.OK;
		}

		/// <summary>
		/// Station groups and the database root skip the stand-by lookup. The culture is switched to en-GB for the export
		/// and set back in finally, even when an exception occurs.
		/// </summary>
		public int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn)
		{
			int exportCount = 0;

			m_exportPlugIn = objExportPlugIn;

			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;

			try
			{
				ArrayList arlOut = new ArrayList();
				ExportInfo objExportInfo = new ExportInfo();

				if (objPWObject.DataObjectType != ObjectType.StationGroup && objPWObject.DataObjectType != ObjectType.Database)
				{
					PlugCmd cmd = new PlugCmd(m_exportPlugIn, "", "getstandbytimes", objPWObject);

					// On success the first result is read as the command, and its ArgOut as a
					// two-item list holding the stand-by start and end.
					if (m_exportPlugIn.Host.ExecuteReturn(cmd, out arlOut))
					{
						PlugCmd tempCmd = (PlugCmd)arlOut[0];
						if (tempCmd.ArgOut != null)
						{
							ArrayList standbytimes = (ArrayList)tempCmd.ArgOut;

							objExportInfo.StandByStart = (DateTime)standbytimes[0];
							objExportInfo.StandByEnd = (DateTime)standbytimes[1];
						}
					}
				}

				// Set after the host lookup, so the command runs under the caller's culture.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");

				objExportInfo.Database = m_exportPlugIn.Host.GetAppInfo().Database as DataBase;
				objExportInfo.StartTime = objPWObject.SelectedDataStart;
				objExportInfo.FinishTime = objPWObject.SelectedDataEnd;
				objExportInfo.SuccessfulExportCount = 0;

				// Resolves to the private recursive overload, whose second parameter is object.
				this.ExportObject(objPWObject, objExportInfo);

				exportCount += objExportInfo.SuccessfulExportCount;
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = currentCulture;
			}

			return exportCount;
		}

		/// <summary>
		/// Every entry is written with no time filter; StartTime moves to each entry's time.
		/// </summary>
		void IPlugInFileFormat.ExportObject(EventData evt, object data)
		{
			ExportInfo objExportInfo = data as ExportInfo;

			if (objExportInfo == null)
			{
				objExportInfo = new ExportInfo();
				objExportInfo.StartTime = evt.StartDate;
				objExportInfo.FinishTime = evt.EndDate;
			}

			// One writer serves every entry, so device and point values found for the first entry
			// are reused for all of them.
			var sla = new SLAFile(((IPlugInFileFormat)this).TextEncoding);

			// export event entries
			foreach (EventDataBlock block in evt.EventDataBlocks)
			{
				foreach (EventEntry entry in block.EventDataEntries)
				{
					// With no tree object, GetFileName skips the site lookup for the device
					// number.
					sla.WriteFile((IPlugInFileFormat) this, null, objExportInfo, evt, entry);
					objExportInfo.StartTime = entry.EventTime;
				}
			}
		}

		void IPlugInFileFormat.ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data)
		{
			// New data wins. If both are null and data is not an ExportInfo, reading DataStart
			// throws.
			LoggingFunction lf = lfnewdata ?? lfexistingdata;

			ExportInfo objExportInfo = data as ExportInfo;

			if (objExportInfo == null)
			{
				objExportInfo = new ExportInfo();
				objExportInfo.StartTime = lf.DataStart;
				objExportInfo.FinishTime = lf.DataFinish;
			}

			SLIFile objSLIFile = new SLIFile(m_enFileAction, ((IPlugInFileFormat)this).TextEncoding);

			// With no tree object passed to WriteFile, this handler is the only source of the
			// device number; without it the number stays empty.
			if (OnGetSiteID != null)
			{
				String deviceNumber = "";
				OnGetSiteID(ref deviceNumber, lf);

				objSLIFile.SetDeviceNumber(deviceNumber);
			}

			objSLIFile.WriteFile((IPlugInFileFormat)this, lf, objExportInfo, null);
		}

		public void CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject)
		{
		}
		#endregion IPlugInFileFormat functions

		#region private functions
		/// <summary>
		/// Only Station, Channel and Event objects are checked for a site ID; every other type goes
		/// straight on to its children.
		/// </summary>
		private void ExportObject(PWObject a_objPWObject, object a_objExportInfo)
		{
			bool blnContinue = true;
			ExportInfo objExportInfo = a_objExportInfo as ExportInfo;

			switch (a_objPWObject.DataObjectType)
				{
					case ObjectType.Station:
					case ObjectType.Channel:
					case ObjectType.Event:
					{
						blnContinue = CheckConfig(a_objPWObject, a_objExportInfo);
						break;
					}
				}

			// When the check fails, neither the object nor any of its children is exported.
			if (blnContinue)
			{
				switch (a_objPWObject.DataObjectType)
				{
					case ObjectType.Channel:
						{
							// A new writer for each channel, so point values never carry over
							// between channels.
							var sli = new SLIFile(m_enFileAction, ((IPlugInFileFormat)this).TextEncoding);
							sli.WriteFile((IPlugInFileFormat) this, a_objPWObject, objExportInfo);
							break;
						}
					case ObjectType.Event:
						{
							// An event object with no event data writes nothing but still
							// recurses.
							EventData objEventData = objExportInfo.Database.GetEventData(a_objPWObject);

							if (objEventData != null)
							{
								// One writer for each event object, shared by all its entries.
								var sla = new SLAFile(((IPlugInFileFormat)this).TextEncoding);

								// export event entries
								foreach (EventDataBlock block in objEventData.EventDataBlocks)
								{
									foreach (EventEntry entry in block.EventDataEntries)
									{
										// Entries before the selected start time are skipped.
										if (entry.EventTime >= objExportInfo.StartTime)
										{
											sla.WriteFile((IPlugInFileFormat)this, a_objPWObject, objExportInfo, objEventData, entry);
										}
									}
								}
							}

							break;
						}
				}

			    // Recurses with the same ExportInfo.
			    foreach (PWObject objPWObject in a_objPWObject.Children)
			    {
			        ExportObject(objPWObject, objExportInfo);
			    }
			}
			else 
			{
				string errMsg = String.Format("{0}: {1} {2}. {3}.", a_objPWObject.LongName, m_objResourceManager.GetString("srSWFileFormat"), m_objResourceManager.GetString("srExportError"), m_objResourceManager.GetString("srSiteIDMissing"));
				this.m_exportPlugIn.Host.ErrorMessage(false, errMsg);
			}

		}

		/// <summary>
		/// Returns true for a station group, for an object with no associated site, or when the
		/// site's logger config has a non-empty SiteID. It returns false when the config is missing
		/// or its SiteID is empty.
		/// </summary>
		private bool CheckConfig(PWObject a_objPWObject, object a_objExportInfo)
		{
			PWObject lastIncompleteObject = null;

			if (a_objPWObject.DataObjectType != ObjectType.StationGroup)
			{
				PWObject objSite = DataBase.GetAssociatedSite(a_objPWObject);

				if (objSite != null)
				{
					ExportInfo objExportInfo = (ExportInfo)a_objExportInfo;
                    string siteID = "";

					SLILoggerConfig objConfig = objExportInfo.Database.GetConfigData(objSite, typeof(SLILoggerConfig)) as SLILoggerConfig;

					if (objConfig == null)
					{
						objConfig = new SLILoggerConfig(objSite);
					}
					else
					{
						siteID = objConfig.SiteID;
					}

					if (siteID.Length == 0)
					{
						lastIncompleteObject = a_objPWObject;
					}
				}
			}

			return lastIncompleteObject == null;
		}
		#endregion private functions
	}
}
