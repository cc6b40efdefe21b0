/*
 * Exports flow and pressure logging data to CSV files, one file per time window per site.
 * ExportObject walks a tree of objects, fetches each logging function's data from the host
 * database and hands it to ExportData, which cuts the data into day windows set by the settings.
 * Each window gets a fresh file whose channel is filled by AddValuesToChannel and saved to the
 * output folder. One settings object serves every export of an instance and is read and written
 * through GetSettings, SaveSettings and the options dialog. Import is not supported and returns no
 * functions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using DalleRex.CommonData;
using DalleRex.PlugIn;

using DalleRex.DataBaseLibrary;

namespace TelbeNo
{
    /// <summary>
    /// When built, all listed plugins are built into a DLL.
    /// The DLL is then placed in the Prime Plugins folder so Prime knows where it is.
    /// Prime Plugins folder is in C:\ProgramData\DalleRex (Windows 7)  or C:\Documents and Settings\All Users\Application Data on XP.
    /// </summary>
    public class FormatPlugin : IPlugInFileFormat
    {
        private static Encoding DEFAULT_ENCODING = null;
        private static object fileExportLock = new object();

        /// <summary>
        /// Runs before the first instance is built, so DEFAULT_ENCODING (code page 1252) is already
        /// set when the m_Encoding field initializer reads it.
        /// </summary>
        static FormatPlugin()
        {
            DEFAULT_ENCODING = Encoding.GetEncoding(1252);
        }

        public Encoding TextEncoding { get { return m_Encoding; } set { m_Encoding = value; } }

        #region IPlugInFileFormat Properties

        public string FormatID { get { return "cwcdatatimeformat"; } }

        public string DisplayName { get { return Language.String_DisplayName; } }

        public string[] FileExtensions { get { return new string[] { "CSV" }; } }

        public string FileTypeDescription { get { return Language.String_FormatDescription; } }

        public string OutputPath { get { return m_OutputPath; } set { m_OutputPath = value; } }

        public ObjectType SupportedObjectTypes { get { return ObjectType.LOGGING_FUNCTION; } }

        /// <summary>
        /// importing is not supported by this format.
        /// </summary>
        public bool ImportSupport { get { return false; } }

        /// <summary>
        /// exporting is supported, which groups logger-data for each site into a separate file. 
        /// This currently defaults to one user defined file format...
        /// </summary>
        public bool ExportSupport { get { return true; } }

        /// <summary>
        /// the advanced export options such as channel unit. this plugin supports selection of the 
        /// flow- and pressure-exportunit. sample rates can not be modified or will be converted. 
        /// </summary>
        public bool EnableAdvancedExportOptions { get { return true; } }

        public bool EnableMinuteOfDayExportOption { get { return true; } }

        /// <summary>
        /// the export of file plugins has to be reduced to the selected nodes/channels
        /// </summary>
        public bool EnableSelectedLocationExportOption { get { return true; } }

        public bool EnableFrequencyExportOption { get { return true; } }





        public FileAction FileActionProperty { get { return m_FileAction; } set { m_FileAction = value; } }

        
        #endregion


        public bool CanExportAll { get { return false; } }

        /// <summary>
        /// exporting everything at once is not supported.
        /// </summary>
        /// <param name="a_PWRoot"></param>
        /// <param name="objExportPlugIn"></param>
        public void ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// every single object type up to and including the logging function can be exported.
        /// </summary>
        /// <param name="a_PWObject"></param>
        /// <returns></returns>
        public bool CanExport(PWObject a_PWObject)
        {
            ObjectType type = a_PWObject.DataObjectType;

            // Accepts only a type with exactly one bit set, from 1 up to LOGGING_FUNCTION: type &
            // (type - 1) clears the lowest set bit, so 4 gives 4 & 3 = 0 and passes, while 6 gives
            // 6 & 5 = 4 and fails.
            return type > 0 && type <= ObjectType.LOGGING_FUNCTION && (type & (type - 1)) == 0;
        }

       public DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport)
        {
            // m_Settings is created with the plugin, so the dialog is normally shown with that
            // object; OK is returned when there are no settings.
            if (m_Settings != null)
            {
                GALNOZOOptionsForm objOptionsForm = new GALNOZOOptionsForm(m_Settings);
                return objOptionsForm.ShowDialog();
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// restore settings from the standard key-xmlvalue enumeration
        /// </summary>
        /// <param name="objXmlNode"></param>
        public void GetSettings(XmlElement objXmlNode)
        {
            // Each attribute is read on its own, so a missing or unreadable one keeps the current
            // value; DaysCount uses TryParse, the rest rely on empty catch blocks, which also
            // absorb the NullReferenceException from a missing attribute.
            int number = 0;
            if (objXmlNode.HasAttribute("DaysCount") && int.TryParse(objXmlNode.Attributes["DaysCount"].InnerText, out number))
            {
                m_Settings.DayCount = number;
            }

            try
            {
                m_Settings.FlowUnit = (DataUnitsType)DalleRex.CommonData.DataUnitsType.Parse(objXmlNode.Attributes["FlowUnit"].InnerText);
            }
            catch { }

            try
            {
                m_Settings.PressureUnit = (DataUnitsType)DalleRex.CommonData.DataUnitsType.Parse(objXmlNode.Attributes["PressureUnit"].InnerText);
            }
            catch { }

            try
            {
                m_Settings.IsFilenameTimestamp = bool.Parse(objXmlNode.Attributes["TimestampFilename"].InnerText);
            }
            catch { }
        }

        /// <summary>
        /// store settings in the standard key-xmlvalue enumeration
        /// </summary>
        /// <param name="objXmlNode"></param>
        public void SaveSettings(XmlElement objXmlNode)
        {
            // Writes the same four attribute names that GetSettings reads back.
            objXmlNode.SetAttribute("DaysCount", m_Settings.DayCount.ToString());
            objXmlNode.SetAttribute("FlowUnit", m_Settings.FlowUnit.ToString());
            objXmlNode.SetAttribute("PressureUnit", m_Settings.PressureUnit.ToString());
            objXmlNode.SetAttribute("TimestampFilename", m_Settings.IsFilenameTimestamp.ToString());
        }

        public LoggingFunction[] ImportFile(string strFilename)
        {
            // Import is not supported, so an empty array is returned rather than null.
            LoggingFunction[] loggingFunctions = new LoggingFunction[0];
            return loggingFunctions;
        }

        public int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn)
        {
            // Counts the files written for every logging function beneath objPWObject.
            int exportCount = 0;
            object database = objExportPlugIn.Host.GetAppInfo().Database as DataBase;

            if (CanExport(objPWObject))
            {
                // The callback returns null for every object; it is used only for its effect on
                // exportCount.
                objPWObject.RecurseObjects((obj, data) =>
                    {
                        if (obj.DataObjectType == ObjectType.LOGGING_FUNCTION)
                        {
                            // A function with no logged data is skipped before the switch reads it.
                            LoggingFunction lf_tobeexported = (database as DataBase).GetLoggedData(obj);
                            if (lf_tobeexported == null)
                            {
                                return null;
                            }
                            // Only raw, calibrated and embedded-header readings are exported; any
                            // other readings type is passed over.
                            switch (lf_tobeexported.ReadingsType.ReadingsTypeEnum)
                            {
                                case ReadingsTypeEnum.RAW:
                                case ReadingsTypeEnum.CALIBRATED:
                                case ReadingsTypeEnum.EMBEDDED_HEADER:
                                    if (lf_tobeexported != null)
                                    {
                                        exportCount += ExportData(lf_tobeexported);    
                                    }
                                    break; 
                                default:
                                    break;
                            }
                        }

                        return null;
                    }, null);
            }

            return exportCount;
        }

        public void CheckAutoExportDates(DateTime a_dtOriginalStartTime, PWObject a_objPWObject)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// only concern are loggingfunctions
        /// </summary>
        /// <param name="lfexisting"></param>
        /// <param name="lfnew"></param>
        /// <param name="data"></param>
        public void ExportObject(LoggingFunction lfexisting, LoggingFunction lfnew, Object data)
        {
            // Only flow and pressure functions go on; the file count from ExportData is not
            // returned to the caller.
            if (CanExport(lfnew) )
            {
                if(lfexisting != null)
                {
                    // The new blocks are added to a clone of the existing function, so the export
                    // covers old and new data together while lfexisting receives no AddDataBlock
                    // call.
                    LoggingFunction clone = lfexisting.Clone();
                    foreach (LoggedDataBlock db in lfnew.GetDataBlocks())
                    {
                        clone.AddDataBlock(db);
                    }
                    ExportData(clone);                    
                }
                else
                {
                    ExportData(lfnew);
                }
            }   
        }

        public void ExportObject(EventData evt, Object data)
        {
        }

        public bool CanExport(LoggingFunction loggedData)
        {
            if (loggedData.Type == LoggingFunctionEnum.FLOW || loggedData.Type == LoggingFunctionEnum.PRESSURE)
            {
                return true;
            }

            return false;
        }

        /// <param name="loggedData"></param>
        /// <returns>number of files exported</returns>
        private int ExportData(LoggingFunction loggedData)
        {
            // Passed by ref to every window of this call; GetFile never sets it, so it stays
            // false.
            bool file_exists = false;
            int return_val = 0;

            if (m_Settings.ExportAllData)
            {
                List<DateRange> dateRanges = new List<DateRange>();
                // The first window covers the last DayCount days up to DataFinish; each older
                // window ends where the next one starts, so neighbours share a boundary instant.
                DateTime start = loggedData.DataFinish.AddDays(-m_Settings.DayCount);
                DateTime end = loggedData.DataFinish;

                dateRanges.Add(new DateRange() { Start = start, End = end });
                // The check uses the previous window's end, so another window is added while that
                // end is at or after DataStart: with DayCount 7, DataStart day 1 and DataFinish
                // day 30 the windows end at 30, 23, 16, 9, 2 and -5. A DayCount of 0 skips the
                // loop, leaving one window of zero length.
                while (m_Settings.DayCount > 0 && end >= loggedData.DataStart)
                {
                    start = start.AddDays(-m_Settings.DayCount);
                    end = end.AddDays(-m_Settings.DayCount);
                    dateRanges.Add(new DateRange() { Start = start, End = end });
                }

                // make it chronological
                dateRanges.Reverse();

                // After the reverse the oldest window is exported first, and each window that is
                // saved adds one to the count.
                foreach (DateRange range in dateRanges)
                {
                    if (ExportData(loggedData, range.Start, range.End, ref file_exists)) {
                        return_val++;
                    }
                }
            }
            else
            {
                // Without ExportAllData only the last DayCount days are exported: with DayCount 7
                // and a finish at day 30 that is day 23 to day 30.
                if (ExportData(loggedData, loggedData.DataFinish.AddDays(-m_Settings.DayCount), loggedData.DataFinish, ref file_exists))
                    return_val++;
            }

            return return_val;
        }

        private bool ExportData(LoggingFunction loggedData, DateTime dataStart, DateTime dataEnd, ref bool fileExists)
        {
            // Each window gets its own file stamped with dataEnd, so no two windows share a file.
            GALNOZOFile galnozoFile = GetFile(dataEnd, loggedData.SiteName, ref fileExists);
            galnozoFile.ExtraInformation = loggedData.FullDescription.GetHashCode().ToString();
            // The name joins function name, interval units, their description and readings type,
            // so functions that differ in any of these get separate channels.
            string chanName = string.Format("{0} {1} {2} {3}", loggedData.Name, loggedData.MostAppropriateDataIntervalUnits, loggedData.MostAppropriateDataIntervalUnitsDesc, loggedData.ReadingsType.ToString(true));
            GALNOZOChannel yearChannel = galnozoFile.Channels.FirstOrDefault(c => c.Name == chanName);
            // A channel with the same name is taken out and emptied, then refilled and added back
            // at the end of the list, so its ID follows its new position.
            if (yearChannel != null)
            {
                galnozoFile.Channels.Remove(yearChannel);
                yearChannel.Values.Clear();
            }
            else
            {
                yearChannel = new GALNOZOChannel();
                yearChannel.Name = chanName;
                // Anything that is not flow is labelled pressure.
                yearChannel.Type = (loggedData.Type.LoggingFunctionEnum == LoggingFunctionEnum.FLOW) ? "flow" : "pressure";
            }
            AddValuesToChannel(loggedData, dataStart, dataEnd, yearChannel);
            // A channel with no readings in the window is not added, so an empty window can leave
            // the file with no channels.
            if (yearChannel.Values.Count > 0)
            {
                galnozoFile.Channels.Add(yearChannel);
                // IDs are 1-based list positions: a channel added after two others gets ID 3.
                yearChannel.ID = galnozoFile.Channels.IndexOf(yearChannel) + 1;
            }

            // Nothing is written when the file has no channels and fileExists is false, or when
            // the output folder does not exist; the window is then not counted.
            if (galnozoFile.Channels.Count > 0 || fileExists)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(m_OutputPath);
                if (directoryInfo.Exists)
                {
                    galnozoFile.Save(directoryInfo, m_Settings);

                    // Counts the window only when the file was not flagged as existing; fileExists
                    // is false from ExportData(LoggingFunction), so each save there counts one.
                    return !fileExists;
                }
            }

            return false;
        }

        private GALNOZOFile GetFile(DateTime fileTime, string siteName, ref bool isExistingFile)
        {
            GALNOZOFile galnozoFile = null;
            // The file is stamped with the end of its window, so the windows of one export get
            // files of their own; it is always new, and isExistingFile is left as it was.
            galnozoFile = new GALNOZOFile() { TimeStamp = fileTime, SiteName = siteName };

            return galnozoFile;
        }

        private void AddValuesToChannel(LoggingFunction loggedData, DateTime start, DateTime end, GALNOZOChannel channel)
        {
            double value = 0;
            DateTime time = start;
            // Values are converted to the settings' flow unit for flow and to the pressure unit
            // for everything else.
            DataUnitsType exportUnit = (loggedData.Type.LoggingFunctionEnum == LoggingFunctionEnum.FLOW) ? m_Settings.FlowUnit : m_Settings.PressureUnit;
            // Reading starts at start in the export unit; the loop then visits every later
            // reading, keeping only times up to end, so readings past the window are read but not
            // stored.
            if (loggedData.GetFirstReading(out value, out time, start, exportUnit, true))
            {
                do
                {
                    // Readings equal to NO_VALUE are dropped.
                    if (time <= end && value != LoggingFunction.NO_VALUE)
                    {
                        // A repeated timestamp overwrites the earlier value, so the channel holds
                        // one value per time.
                        if (!channel.Values.ContainsKey(time))
                        {
                            channel.Values.Add(time, value);
                        }
                        else
                        {
                            channel.Values[time] = value;
                        }
                    }
                }
                while (loggedData.GetNextReading(out value, out time));
            }
        }

        #region Properties

        private Encoding m_Encoding = DEFAULT_ENCODING;
        /// <summary>
        /// Used as the export folder until OutputPath is set; if it does not exist nothing is
        /// saved.
        /// </summary>
        private string m_OutputPath = "C:\\DalleRex\\Export";
        private FileAction m_FileAction = FileAction.Export;
        /// <summary>
        /// Shared by all exports of this instance; its defaults come from the settings constructor.
        /// </summary>
        GALNOZOFormatPluginSettings m_Settings = new GALNOZOFormatPluginSettings();

        #endregion
    }
}
