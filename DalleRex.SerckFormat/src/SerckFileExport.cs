/*
 * Export plug-in that turns logged channel data into this CSV format; import and export-all are
 * not offered. CanExport searches the tree for an object whose site name begins with a valid
 * address. A tree export sets the en-GB culture, builds one ExportInfo shared by every object, and
 * recurses. Each logging function is loaded with its event data and passed to the public
 * ExportObject, which checks the address, works out the channel, resumes after any earlier file,
 * gathers readings and hands them to SerckFile.WriteFile.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;
using System.Text;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using DalleRex.CommonLib;

namespace DalleRex.SerckFormat
{
	public class SerckFileExport : IPlugInFileFormat
	{
		private FileAction m_enFileAction;
		// used to prevent the export of the same site more than once, as it can occur
		// if the site is present more than once in the tree view selection.
		private ArrayList m_arExportedSiteNames = new ArrayList();

		/// <summary>
		/// Holds the UTC choice; filled by GetSettings, written by SaveSettings, and handed to the
		/// advanced options dialog.
		/// </summary>
		private SerckFileSettings m_Settings = new SerckFileSettings();

		static ResourceManager resourceManager = new ResourceManager("SerckFormat.Language", Assembly.GetExecutingAssembly());
		private string m_strOutputPath = @"C:\DalleRex\Export";

		/// <summary>
		/// Encoding.Default is the encoding used to read an earlier export back when resuming;
		/// WriteFile itself writes UTF-8.
		/// </summary>
		public SerckFileExport()
		{
			((IPlugInFileFormat)this).TextEncoding = Encoding.Default;
		}

		#region IPlugInFileFormat Members

		Encoding IPlugInFileFormat.TextEncoding { get; set; }

		string IPlugInFileFormat.FormatID
		{
			get
			{
				return "Serck";
			}
		}

		string IPlugInFileFormat.DisplayName
		{
			get
			{
				return resourceManager.GetString("srSERCKFileFormat");
			}
		}

		string[] IPlugInFileFormat.FileExtensions
		{
			get
			{
				return new string[] {SerckFile.Extension};
			}
		}

		string IPlugInFileFormat.FileTypeDescription
		{
			get
			{
				return resourceManager.GetString("srSERCKFiles");
			}
		}

		ObjectType IPlugInFileFormat.SupportedObjectTypes
		{
			get
			{
				return ObjectType.LoggingFunction;
			}
		}

		void IPlugInFileFormat.GetSettings(XmlElement a_xmlElement)
		{
			m_Settings.LoadSettings(a_xmlElement);
		}

		void IPlugInFileFormat.SaveSettings(XmlElement a_xmlElement)
		{
			m_Settings.SaveSettings(a_xmlElement); ;
		}

		string IPlugInFileFormat.OutputPath
		{
			get
			{
				return m_strOutputPath;
			}
			set
			{
				m_strOutputPath = value;
			}
		}

		bool IPlugInFileFormat.ImportSupport
		{
			get
			{
				return false;
			}
		}

		LoggingFunction[] IPlugInFileFormat.ImportFile(string strFilename)
		{
			return null;
		}

		bool IPlugInFileFormat.ExportSupport
		{
			get
			{
				return true;
			}
		}

		bool IPlugInFileFormat.EnableAdvancedExportOptions
		{
			get
			{
				return true;
			}
		}

		bool IPlugInFileFormat.EnableMinuteOfDayExportOption
		{
			get
			{
				return true;
			}
		}

		bool IPlugInFileFormat.EnableSelectedLocationExportOption
		{
			get
			{
				return true;
			}
		}

		bool IPlugInFileFormat.EnableFrequencyExportOption
		{
			get
			{
				return true;
			}
		}

		bool IPlugInFileFormat.CanExportAll
		{
			get
			{
				return false;
			}
		}

		void IPlugInFileFormat.ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
		{
		}

		bool IPlugInFileFormat.CanExport(PWObject a_PWObject)
		{
			return FindSites(a_PWObject);
		}

		/// <summary>
		/// Containers below Site level are searched depth-first, stopping at the first child that
		/// succeeds; objects at Site level or beyond are judged by their associated site's name.
		/// E.g. "07012" passes (station 7, well field 12), while "00012" (station 0) and "07300"
		/// (well field 300) fail.
		/// </summary>
		private bool FindSites(PWObject a_objPWObject)
		{
			if (a_objPWObject.DataObjectType < ObjectType.Site)
			{
				foreach (PWObject objSite in a_objPWObject.Children)
				{
					if (FindSites(objSite))
					{
						return true;
					}
				}
			}
			else if (a_objPWObject.DataObjectType >= ObjectType.Site)
			{
				PWObject objTest = DataBase.GetAssociatedSite(a_objPWObject);
				bool bValidAddress=false;
				// Names under five characters fail, and a non-numeric prefix throws in int.Parse
				// and is caught, leaving the result false.
				if (objTest.Name.Length >= 5)
				{
					try 
					{
						int intStationAddress = int.Parse(objTest.Name.Substring(0, 2));
						int intWellFieldAddress = int.Parse(objTest.Name.Substring(2, 3));
						bValidAddress = ((intStationAddress >= 1) && (intStationAddress <= 99) && (intWellFieldAddress >= 1)
							&& (intWellFieldAddress <= 255));
							;
					}
					catch 
					{
					}
				}
				return bValidAddress;

			}
			return false;
		}

		FileAction IPlugInFileFormat.FileActionProperty
		{
			get
			{
				return m_enFileAction;
			}
			set
			{
				m_enFileAction = value;
			}
		}

		DialogResult IPlugInFileFormat.ShowAdvancedExportOptions(IWin32Window a_objOwner, bool bAutoExport)
		{
			SerckSettingsFrm frmSerckSettings = new SerckSettingsFrm(m_Settings);
			return frmSerckSettings.ShowDialog(a_objOwner);
		}

		/// <summary>
		/// Exports the selected object and everything under it, returning how many channel files
		/// were written successfully.
		/// </summary>
		int IPlugInFileFormat.ExportObject(PWObject a_objPWObject, IPlugBI a_objExportPlugIn)
		{
			int nTotal = 0;

			CultureInfo oldCultureInfo = Thread.CurrentThread.CurrentCulture;
			try
			{
				// en-GB makes the two-decimal values use a point and lets DateTime.Parse read the
				// resumed dd/MM/yy time day first.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");

				ExportInfo objExportInfo	= new ExportInfo();
				objExportInfo.Database				= a_objExportPlugIn.Host.GetAppInfo().Database as DataBase;
				objExportInfo.StartTime				= a_objPWObject.SelectedDataStart;
				objExportInfo.FinishTime			= a_objPWObject.SelectedDataEnd;
				objExportInfo.SuccessfulExportCount = 0;

				m_arExportedSiteNames.Clear();


				// export a_objPWObject and all of its children
				a_objPWObject.RecurseObjects(new PWObject.RecurseObjectsHandler(ExportObject), objExportInfo);

				nTotal += objExportInfo.SuccessfulExportCount;
			}
			finally
			{
				// The caller's culture is restored even when an export throws.
				Thread.CurrentThread.CurrentCulture = oldCultureInfo;
			}

			return nTotal;
		}

		/// <summary>
		/// Exports one logging function given directly, preferring the new data over the existing
		/// data. Without an ExportInfo, the range is the function's whole data span with the saved
		/// UTC choice; events are passed as null, so every line gets code 32.
		/// </summary>
		void IPlugInFileFormat.ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data)
		{
			LoggingFunction objLoggedFunction = lfnewdata == null ? lfexistingdata : lfnewdata;
			ExportInfo objExportInfo = data as ExportInfo;
			if (objExportInfo == null)
			{
				objExportInfo			 = new ExportInfo();
				objExportInfo.StartTime  = objLoggedFunction.DataStart;
				objExportInfo.FinishTime = objLoggedFunction.DataFinish;
				objExportInfo.UTC        = m_Settings.UTC;
			}

			// export objPWObject	
			ExportObject(objLoggedFunction, null, objExportInfo);
		}

		void IPlugInFileFormat.ExportObject(EventData evt, object data)
		{
		}

		void IPlugInFileFormat.CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject)
		{
			return;
		}

		#endregion

		/// <summary>
		/// Callback for RecurseObjects: only logging functions are exported, each with its own
		/// readings and events from the database; it always returns null.
		/// </summary>
		private PWObject ExportObject(PWObject a_objPWObject, object a_objExportInfo)
		{
			PWObject	objResult = null;
			if (a_objPWObject.DataObjectType == ObjectType.LoggingFunction)
			{
				ExportInfo	objExportInfo		= a_objExportInfo as ExportInfo;
				objExportInfo.UTC = m_Settings.UTC;
				LoggingFunction objLoggedFunction = objExportInfo.Database.GetLoggedData(a_objPWObject);
				EventData		objEventData      = objExportInfo.Database.GetEventData(a_objPWObject);
				ExportObject(objLoggedFunction, objEventData, objExportInfo);
			}
			return objResult;
		}

		#region Object Export Method

		/// <summary>
		/// Only reading-type analogue or digital inputs whose site name starts with a valid address
		/// are written to a file.
		/// </summary>
		public void ExportObject(LoggingFunction objLoggedFunction, EventData objEventData, ExportInfo objExportInfo)
		{
			bool bDiagnostics = false;
			if (objLoggedFunction != null)
			{
				if (objLoggedFunction.ReadingsType.ToString() == ReadingsTypeEnum.Reading.ToString())
				{
					if ((objLoggedFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.AnalogueInput) ||
						(objLoggedFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.DigitalInput))
					{
                        // Analogue inputs take the "D…a" channel ids and have their values
                        // converted to milliamps.
                        bDiagnostics = objLoggedFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.AnalogueInput;

                        int nStationAddress    = 0;
                        int nWellFieldAddress  = 0;
                        int nChannelNumber     = 0;
                        bool bValidAddress = true;
                        bool bSiteNameError = true;
                        try
                        {
                            // The first two characters are the station and the next three the well
                            // field, e.g. "07012…" gives 7 and 12; a short or non-numeric name
                            // throws and is caught as invalid.
                            nStationAddress = Convert.ToInt32(objLoggedFunction.SiteName.Substring(0, 2));
                            nWellFieldAddress = Convert.ToInt32(objLoggedFunction.SiteName.Substring(2, 3));
                            bValidAddress = ((nStationAddress >= 1) && (nStationAddress <= 99) && (nWellFieldAddress >= 1)
                                             && (nWellFieldAddress <= 255));
                        }
                        catch
                        {
                            bValidAddress = false;
                        }
                        // Case-insensitive match: bSiteNameError stays true only for a site not
                        // yet seen in this run.
                        foreach (string strName in m_arExportedSiteNames)
                        {
                            if (strName.ToUpper() == objLoggedFunction.SiteName.ToUpper())
                            {
                                bSiteNameError = false;
                                // we have already exported this one
                                break;
                            }
                        }
                        if (bSiteNameError)
                        {
                            // add it to our list of exported sites for future reference
                            m_arExportedSiteNames.Add(objLoggedFunction.SiteName);
                        }
                        if (bValidAddress)
                        {
							string strAddress = objLoggedFunction.Name;
							// Splits on spaces into at most 100 parts; e.g. a name ending " 2"
							// yields "2".
							string[] arWords = strAddress.Split(new char[] {' '}, 100);
							
							// Last word should be the channel number (1 or 2)
							strAddress = arWords[arWords.Length - 1];
							if (strAddress == "1" || strAddress == "2")
							{
								if (bDiagnostics)
								{
									// Channel numbers are the channel table index plus one: an
									// analogue "2" looks up "D2a", a digital "1" looks up "A1".
									nChannelNumber = ChannelConfig.idToIndex("D" + strAddress + "a") + 1;
								}
								else
								{
									nChannelNumber = ChannelConfig.idToIndex("A" + strAddress) + 1;
								}
							}
							else
							{
								// Any other last word is looked up as an older style id.
								nChannelNumber = ChannelConfig.OldStyleIDToIndex(strAddress) + 1;
							}
							

						    // The ExportInfo is shared by the whole selection, so its start time is given back after this channel.
						    DateTime dtSelectedStart = objExportInfo.StartTime;
						    SerckFile objSerckFile	    = new SerckFile(nStationAddress, nWellFieldAddress, nChannelNumber);
						    string    strFilename		= objSerckFile.GetFileName(this);
						    // check the end time of a previous export if it exists
						    if (File.Exists(strFilename))
						    {
						        // An earlier file exists, so the export resumes after its last
						        // written reading.
						        StreamReader reader = new StreamReader(strFilename, ((IPlugInFileFormat)this).TextEncoding);
						        string strData	= reader.ReadToEnd();
						        // Searching back from Length - 2 skips the newline ending the last
						        // line, so the match is the newline before it; the first 17
						        // characters of that line, with '-' turned to '/', are the
						        // "dd/MM/yy HH:mm:ss" stamp.
						        int nLastLine	= strData.LastIndexOf('\n', strData.Length - 2);
						        string strTime	= strData.Substring(nLastLine + 1, strData.Length - nLastLine - 1).Replace("-", "/").Substring(0,17);

						        // Starting one DataInterval past the last stamp keeps that reading
						        // from being written twice.
						        objExportInfo.StartTime = DateTime.Parse(strTime).AddSeconds(objLoggedFunction.DataInterval.TotalSeconds);

						        reader.Close();
						    }

						    ArrayList arReadings = new ArrayList();
						    double rValue;
						    DateTime dtTime;
						    // The start is moved to the first reading actually found, since
						    // WriteFile rebuilds every time from it.
						    bool bFirstReading = objLoggedFunction.GetFirstReading(out rValue, out dtTime, objExportInfo.StartTime);
                            if (bFirstReading)
                            {
                                objExportInfo.StartTime = dtTime;
                            }
						    // Only the values are kept; readings are taken up to FinishTime.
						    while (bFirstReading)
						    {
						        if (bDiagnostics)
						        {
						            // required by Serck to be in mA.
						            rValue = DataUnitsType.ConvertUnits(rValue, (DataUnitsEnum) objLoggedFunction.DataUnits, DataUnitsEnum.Milliamps);
						        }
						        arReadings.Add(rValue);

						        bFirstReading = objLoggedFunction.GetNextReading(out rValue, out dtTime, objExportInfo.FinishTime);
						    }
						    if (arReadings.Count > 0)
						    {
						        if (objSerckFile.WriteFile(this, objExportInfo, objLoggedFunction, arReadings, objEventData))
						        {
						            objExportInfo.SuccessfulExportCount ++;
						        }
						    }
						    objExportInfo.StartTime = dtSelectedStart;
						} 
						else
						{
                            // A bad address throws only for a site not met earlier in this run;
                            // later functions of the same site are skipped silently.
                            if (bSiteNameError)
							{
								throw new Exception(string.Format("{0}\n{1}", objLoggedFunction.SiteName, resourceManager.GetString("srSerckFileNameError")));
							}
						}
					}
				}
			}
		}

		#endregion
	}
}
