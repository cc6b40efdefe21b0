/*
 * Appends one logging function's readings to fixed flow or pressure text files in the output
 * folder. Each write is gated by a static list of permissible site names, which
 * GetConfigParameters loads from meters.db and so must run first. WriteFile checks the site and
 * makes sure the folder and all four files exist. It then picks a data file and an insert file by
 * the function's type. The insert file gets the site and the date of the first reading, and the
 * data file gets one line per written reading, both built by FormatLine.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using DalleRex.CommonData;
using System.Reflection;
using System.Resources;
using System.Text;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using System.Xml;
using Valmebex.Utilities;

namespace DalleRex.LASExport
{
	/// <summary>
	/// File generating class.  
	/// </summary>
	public class LASFile
	{
        public const string LAS_EXT = ".TXT";

        const string LAS_DATABASE_FILE = "meters.db";
        const string FLOW_DATA_FILE = "GP2FLOW.TXT";
        const string PRESSURE_DATA_FILE = "GP2PRESS.TXT";
        const string FLOW_INSERT_FILE = "GP2FLINS.TXT";
        const string PRESSURE_INSERT_FILE = "GP2PRINS.TXT";

        #region Member variable definition
        /// <summary>
        /// Used as the first field of every line. It is set from the logging function's Name, while
        /// approval is checked against its SiteName.
        /// </summary>
        private string m_strSiteName = "";
		private Encoding m_textEncoding = Encoding.Default;
		static ResourceManager m_objResourceManager = new ResourceManager("LASFormat.Language", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Shared by all instances and filled only by LoadSiteNamesFromLASDatabase. Until then it
        /// is empty, which refuses every site.
        /// </summary>
        public static ArrayList m_arlPermissibleSites = new ArrayList();
        #endregion

        /// <summary>The folder of meters.db (ending with a separator), from the settings; "" until set there.</summary>
        public static string DataBaseFilePath = new ConfigFile().GetString("LASExport", "DataBaseFilePath", "");

        public LASFile(Encoding textEncoding)
		{
			m_textEncoding = textEncoding;
        }
		
		#region The main implementation of our LAS export functionality - WriteFile

		/// <summary>
		/// Implementation of our LAS export functionality.
		/// </summary>
		/// <param name="a_objIPlugInFileFormat">A reference to the self data, namely the use of the OutputPath property.</param>
		/// <param name="objLoggingFunction">The LoggingFunction object we wish to export.</param>
		public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, ExportInfo a_objExportInfo, LoggingFunction objLoggingFunction)
        {
            // Becomes false when the files cannot be prepared, when the type is neither flow nor
            // pressure, or when any step throws.
            bool bWriteSuccessful = true;

            double dDatum;
            DateTime dtTime;

			DateTime dtStartTime = a_objExportInfo.StartTime;
			DateTime dtFinishTime = a_objExportInfo.FinishTime;

			// Despite the names, the first writer takes the data file and the second the insert
			// file for either type. The finally block closes both even when writing throws.
			StreamWriter swFlowData = null, swPressureData = null;

			try
			{
                // Both the site approval and the output files must pass before anything is opened;
                // an unapproved site still returns true.
                if (CheckPermissibleSite(objLoggingFunction.SiteName) && (bWriteSuccessful = CheckExportFiles(a_objIPlugInFileFormat)))
				{
					m_strSiteName = objLoggingFunction.Name;

					// Writers open in append mode, so each export adds to the lines left by
					// earlier ones.
					if (objLoggingFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.FlowType)
					{
						//flow data file
						swFlowData = new StreamWriter(a_objIPlugInFileFormat.OutputPath + FLOW_DATA_FILE,true,this.m_textEncoding);

						//flow insert file
						swPressureData = new StreamWriter(a_objIPlugInFileFormat.OutputPath + FLOW_INSERT_FILE,true,this.m_textEncoding);
					} 
					else if (objLoggingFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.PressureType)
					{
						//pressure data file
						swFlowData = new StreamWriter(a_objIPlugInFileFormat.OutputPath + PRESSURE_DATA_FILE,true,this.m_textEncoding);

						//pressure insert file
						swPressureData = new StreamWriter(a_objIPlugInFileFormat.OutputPath + PRESSURE_INSERT_FILE,true,this.m_textEncoding);
					}

					if(null != swFlowData && null != swPressureData)
					{
						// When GetFirstReading finds nothing from the start time, no lines are
						// written, but the series is still counted below.
						if(objLoggingFunction.GetFirstReading(out dDatum,out dtTime,dtStartTime))
						{
							swPressureData.WriteLine(FormatLine(dtTime));
							
							bool bFirst = true;
							do{

								// A reading is written only while bFirst is true at the top of the
								// loop. GetNextReading takes bFirst by reference, can change it,
								// and bounds the walk by the finish time.
								if(bFirst)
								{
									swFlowData.WriteLine(FormatLine(dtTime, dDatum));
								}

							}while(objLoggingFunction.GetNextReading(out dDatum,out dtTime,dtFinishTime,ref bFirst));
						}
						a_objExportInfo.SuccessfulExportCount++;
					} else {
						bWriteSuccessful = false;
					}
				}
			}
			catch
            {
                bWriteSuccessful = false;
			}
			finally
			{
				if (swFlowData != null) swFlowData.Close();
				if (swPressureData != null) swPressureData.Close();
			}

			return bWriteSuccessful;
        }
        #endregion

        /// <summary>Reads the permissible sites, the Name of each Site element of meters.db.</summary>
        private static void LoadSiteNamesFromLASDatabase()
        {
            // The path is joined to the file name directly, so it needs its trailing separator.
            // File.OpenRead throws if meters.db is missing.
            using (FileStream xmlStream = File.OpenRead(DataBaseFilePath + LAS_DATABASE_FILE))
            {
                XmlDocument document = new XmlDocument();
                document.Load(xmlStream);
                // Cleared first so that repeated loads replace the list instead of adding
                // duplicates.
                m_arlPermissibleSites.Clear();
                foreach (XmlElement site in document.GetElementsByTagName("Site"))
                    m_arlPermissibleSites.Add(site.GetAttribute("Name"));
            }
        }

        private string FormatLine(DateTime a_objDateTime)
        {
			return FormatLine(a_objDateTime, 0d, true);
		}

		private string FormatLine(DateTime a_objDateTime, double a_dblValue)
		{
			return FormatLine(a_objDateTime, a_dblValue, false);
		}

		/// <summary>
		/// Example under LASExport's en-GB culture: site S1 with a reading of 12.5 at 06:15 gives
		/// "S1,&lt;date&gt; 00:00:00,06:15:00,12.5". Date keeps a midnight time of day, and
		/// TimeOfDay prints as hh:mm:ss. An insert line stops after the date.
		/// </summary>
		private string FormatLine(DateTime a_objDateTime, double a_dblValue, bool a_blnInsert)
		{
			string a_strLine = "";

			if(a_blnInsert)
			{
				a_strLine = string.Format("{0},{1}",
					m_strSiteName,
					a_objDateTime.Date);
			}
			else
			{
				a_strLine = string.Format("{0},{1},{2},{3}",
					m_strSiteName,
					a_objDateTime.Date,
					a_objDateTime.TimeOfDay,
					a_dblValue);
			}
	
			return a_strLine;
		}

		/// <summary>
		/// Uses case-sensitive string equality; an empty list or a null name gives false.
		/// </summary>
		public bool CheckPermissibleSite(string a_strSiteName)
		{
			bool bPermissibleSiteFound = false;
			
			foreach (string objDBSiteName in m_arlPermissibleSites)
			{
				if (a_strSiteName == objDBSiteName)
				{
					bPermissibleSiteFound = true;
					break;
				}
			}
			return bPermissibleSiteFound;
        }

		public static bool GetConfigParameters()
		{
            bool retVal = false;
            // An empty setting reports export as unsupported and leaves the list as it was.
            if (DataBaseFilePath != "")
            {
                LoadSiteNamesFromLASDatabase();
                retVal = true;
            }
            return retVal;
        }

		/// <summary>
		/// Creates the folder and all four files when missing, whatever type is being exported.
		/// File.Create's stream is closed at once so the StreamWriters can open the file later. Any
		/// failure gives false instead of throwing.
		/// </summary>
		private bool CheckExportFiles(IPlugInFileFormat a_objIPlugInFileFormat)
		{
			bool bSuccess = true;
            try
            {
                if(!Directory.Exists(a_objIPlugInFileFormat.OutputPath))
                {
                    Directory.CreateDirectory(a_objIPlugInFileFormat.OutputPath);
                }
                if(!File.Exists(a_objIPlugInFileFormat.OutputPath + FLOW_DATA_FILE))
                {
                    File.Create(a_objIPlugInFileFormat.OutputPath + FLOW_DATA_FILE).Close();
                }
                if(!File.Exists(a_objIPlugInFileFormat.OutputPath + PRESSURE_DATA_FILE))
                {
                    File.Create(a_objIPlugInFileFormat.OutputPath + PRESSURE_DATA_FILE).Close();
                }
                if(!File.Exists(a_objIPlugInFileFormat.OutputPath + FLOW_INSERT_FILE))
                {
                    File.Create(a_objIPlugInFileFormat.OutputPath + FLOW_INSERT_FILE).Close();
                }
                if(!File.Exists(a_objIPlugInFileFormat.OutputPath + PRESSURE_INSERT_FILE))
                {
                    File.Create(a_objIPlugInFileFormat.OutputPath + PRESSURE_INSERT_FILE).Close();
                }
            }
            catch 
            {
				bSuccess = false;
            }
			return bSuccess;
		}
	}
}
