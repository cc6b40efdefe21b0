using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

namespace DalleRex.GeremiFormat
{
    /// <summary>
    /// The GereMi file format
    /// </summary>
    public class GeremiFile
    {
        #region Declarations
        /// <summary>
        /// Creates a new ResourceManager instance for the specified type's assembly and the specified base name of the resource files embedded in that assembly.
        /// </summary>
        private static System.Resources.ResourceManager m_objResourceManager = new System.Resources.ResourceManager("GeremiFormat.Language", System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// String representation of average pressure formatted text as defined in the config file
        /// </summary>
        private const string AVG_PRESSURE = "M_PRESSION";
        /// <summary>
        /// String representation of average flow formatted text as defined in the config file
        /// </summary>
        private const string AVG_FLOW = "M_DEBIT";
        /// <summary>
        /// String representation of total flow formatted text as defined in the config file
        /// </summary>
        private const string TOTAL_FLOW = "V_INDEX";
        /// <summary>
        /// String representation of date format formatted text as defined in the config file
        /// </summary>
        private const string FORMAT_DATE = "format date";
        /// <summary>
        /// String representation of name date formatted text as defined in the config file
        /// </summary>
        private const string NAME_DATE = "nom date";
        /// <summary>
        /// String representation of separator formatted text as defined in the config file
        /// </summary>
        private const string SEPARATOR = "separateur";
        /// <summary>
        /// Prefix for the file name which is GereMi measurement text file
        /// </summary>
        private const string VALMEBEX_LOGGER = "P";
        /// <summary>
        /// String representation of file extension of GereMi measurement text file
        /// </summary>
        public const string GEREMI_EXT = ".TXT";
        /// <summary>
        /// String representation of file extension of GereMi configuration text file (Updates date and time format and delimiter for measurement file )
        /// </summary>
        public const string GEREMI_CONFIG_FILE = @"C:\Valmebex\Geremi File\kerwin32.cfg";
        /// <summary>
        /// Type of functionality GereMi format is saving
        /// </summary>
        private FunctionType m_enFunctionType;
        /// <summary>
        /// Configured delimiter between fields of GereMi measurement text file
        /// </summary>
        public static SeparatorType SeparatorType = SeparatorType.Tab;
        /// <summary>
        /// Configured header string of date column of GereMi measurement text file
        /// </summary>
        public static string DateTimeHeader = "Date - Heure";
        /// <summary>
        /// Configured format of dates of GereMi measurement text file
        /// </summary>
        public static string DateFormat = "dd/MM/yyyy HH:mm:ss";
        /// <summary>
        /// Configured delimiter between fields converted to string representation
        /// </summary>
        public static string SeparatorString = "\t";
        /// <summary>
        /// Channel Number formatted with two digits
        /// </summary>
        private string m_strChannelNumber = "";
        /// <summary>
        /// Matching string value for one of the function definitions
        /// </summary>
        private string m_strChannelDescription = "";
        /// <summary>
        /// Text encoding information.
        /// </summary>
        private Encoding m_TextEncoding = Encoding.Default;

        #endregion Declarations

        #region Constructors
        public GeremiFile(Encoding textEncoding)
        {
            // The encoding is used only when appending to a measurement file; existing lines are
            // read back with the StreamReader default, so the duplicate check compares text
            // decoded that way.
            m_TextEncoding = textEncoding;
        }
        #endregion Constructors
        #region Methods
        /// <summary>
        /// Writes the given PWObject to file
        /// </summary>
        /// <param name="a_objIPlugInFileFormat">parent plugin object</param>
        /// <param name="a_objPWObject">object data should be written for</param>
        /// <param name="a_objExportInfo">database info etc</param>
        /// <returns>true if sucessfully written, false otherwise</returns>
        public bool WriteFile(PlugIn.IPlugInFileFormat a_objIPlugInFileFormat, PWObject a_objPWObject, ExportInfo a_objExportInfo)
        {
            bool blnReturn = true;

            // Loading the logged data sits outside the try, so a database failure here propagates
            // to the caller instead of returning false.
            LoggingFunction objLoggingFunction = a_objExportInfo.Database.GetLoggedData(a_objPWObject);
            try
            {
                // Any exception from the overload is already caught there, so this catch only sees
                // failures the overload does not trap.
                return WriteFile(a_objIPlugInFileFormat, objLoggingFunction, a_objExportInfo);
            }
            catch
            {
                blnReturn = false;
            }

            return blnReturn;
        }

        /// <summary>
        /// Writes the given logging function to file
        /// </summary>
        /// <param name="a_objIPlugInFileFormat">parent plugin object</param>
        /// <param name="objLoggingFunction">loggingfunction object data should be written for</param>
        /// <param name="a_objExportInfo">database info etc</param>
        /// <returns>true if sucessfully written, false otherwise</returns>
        public bool WriteFile(PlugIn.IPlugInFileFormat a_objIPlugInFileFormat, LoggingFunction objLoggingFunction, ExportInfo a_objExportInfo)
        {
            bool blnReturn = true;

            double dblValue;
            DateTime dteValueTime;
            // Readings before the export start time are skipped; the finish time bounds the loop
            // below.
            DateTime dteStartingTime = a_objExportInfo.StartTime;
            StreamWriter swrOldFile = null;
            StreamReader srrOldFile = null;

            // Every existing line is kept so that re-exporting an overlapping period appends only
            // lines not already in the file.
            List<string> lstOldFile = new List<string>();

            try
            {
                // This must run before GetFileName, because the file name uses the channel number
                // and function type it sets.
                if (this.SetChannelDescriptions(objLoggingFunction))
                {
                    // Only instantaneous and average channels are exported; any other readings
                    // type returns false and writes nothing.
                    if (objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Instantaneous ||
                        objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Average)
                    {
                        string strFile = this.GetFileName(a_objIPlugInFileFormat.OutputPath, objLoggingFunction.SiteName);

                        bool fileExists = File.Exists(strFile);
                        if (fileExists)
                        {
                            srrOldFile = new StreamReader(strFile);
                            while (!srrOldFile.EndOfStream)
                            {
                                lstOldFile.Add(srrOldFile.ReadLine());
                            }
                            srrOldFile.Close();

                        }
                        // The reader is closed before the writer opens, because the same path
                        // cannot be held open for reading and appending at once.
                        swrOldFile = new StreamWriter(strFile, true, m_TextEncoding);

                        // The units are forced per function type, so the numbers written do not
                        // depend on the units the logger stored.
                        DataUnitsEnum enDataUnits = objLoggingFunction.DataUnits.DataUnitsEnum;
                        switch (objLoggingFunction.Type.LoggingFunctionEnum)
                        {
                            case LoggingFunctionEnum.Flow:
                                if (objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Instantaneous)
                                {
                                    enDataUnits = DataUnitsEnum.litresPerMinute;
                                }
                                if (objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Average)
                                {
                                    enDataUnits = DataUnitsEnum.litres;
                                }
                                break;
                            case LoggingFunctionEnum.Pressure:
                                enDataUnits = DataUnitsEnum.metres;
                                break;
                        }
                        // The header is written only when the file is new, so appending never adds
                        // a second header row.
                        if (!fileExists)
                        {
                            // For example, with the default settings this gives "Date - Heure", a
                            // tab, then "M_DEBIT2" for channel 1 flow.
                            swrOldFile.WriteLine(string.Format("{0}{1}{2}", DateTimeHeader, SeparatorString, m_strChannelDescription));
                        }

                        if (objLoggingFunction.GetFirstReading(out dblValue, out dteValueTime, dteStartingTime, enDataUnits))
                        {
                            // GetNextReading updates this flag, and a reading is written only
                            // while it stays true.
                            bool isAdded = true;

                            do
                            {

                                string str = FormatValueLine(dblValue, dteValueTime);
                                // The duplicate test matches whole lines, so a changed date format
                                // or separator makes old readings look new and they are written
                                // again.
                                if (isAdded && dblValue != LoggingFunction.NO_VALUE && !lstOldFile.Contains(str))
                                {
                                    swrOldFile.WriteLine(str);
                                }
                            }
                            while (objLoggingFunction.GetNextReading(out dblValue, out dteValueTime, a_objExportInfo.FinishTime, ref isAdded));
                        }
                        // The export is counted as successful even when no reading falls inside
                        // the range.
                        a_objExportInfo.SuccessfulExportCount++;
                    }
                    else
                    {
                        blnReturn = false;
                    }
                }
                else
                {
                    blnReturn = false;
                }

            }
            catch
            {
                blnReturn = false;
            }
            finally
            {
                // The writer is closed on every path, which also flushes the lines written so far.
                if (swrOldFile != null)
                    swrOldFile.Close();
            }

            return blnReturn;
        }

        /// <summary>
        ///  Generates the file path for the given logging function
        /// </summary>
        /// <param name="a_strOutputPath">file path</param>
        /// <param name="a_strName">name of logging function</param>
        /// <returns></returns>
        private string GetFileName(string a_strOutputPath, string a_strName)
        {
            // For example, site "ABC" on channel "01" with flow readings gives
            // "<output>\PABC_01_DEB.TXT".
            return string.Format("{0}\\{1}{2}_{3}_{4}{5}", a_strOutputPath, VALMEBEX_LOGGER, a_strName, m_strChannelNumber, m_enFunctionType.ToString(), GEREMI_EXT);
        }

        /// <summary>
        /// Sets the function type of logging function based on its unit and type
        /// </summary>
        /// <param name="a_objLoggingFunction">the logging funciton object</param>
        /// <returns>true if set otherwise false</returns>
        private bool SetChannelDescriptions(LoggingFunction a_objLoggingFunction)
        {
            bool blnReturn = true;

            switch (a_objLoggingFunction.Type.LoggingFunctionEnum)
            {
                case LoggingFunctionEnum.Flow:
                    if (a_objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Average)
                    {
                        m_enFunctionType = FunctionType.INX;
                        m_strChannelDescription = TOTAL_FLOW;
                    }
                    else
                    {
                        m_enFunctionType = FunctionType.DEB;
                        m_strChannelDescription = AVG_FLOW;
                    }
                    break;
                case LoggingFunctionEnum.Pressure:
                    m_strChannelDescription = AVG_PRESSURE;
                    m_enFunctionType = FunctionType.PRE;
                    break;
                default:
                    blnReturn = false;
                    break;
            }

            // The id picks the channel number and the suffix on the description; "1" and "A1"
            // share a channel, and so do "1a" and "D1a", and "1b" and "D1b".
            string strID = a_objLoggingFunction.SplitName();

            switch (strID)
            {

                case "1":
                case "A1":

                    // On channel 01 only flow gets the "2" suffix, so pressure there stays as
                    // plain "M_PRESSION".
                    if (a_objLoggingFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.Flow)
                    {
                        m_strChannelDescription += "2";
                    }
                    m_strChannelNumber = "01";
                    break;
                case "1a":
                case "D1a":
                    m_strChannelNumber = "02";
                    m_strChannelDescription += "2";

                    break;
                case "1b":
                case "D1b":
                    m_strChannelNumber = "03";
                    m_strChannelDescription += "3";
                    break;
                default:
                    blnReturn = false;
                    break;
            }

            return blnReturn;
        }

        /// <summary>
        /// Formats the given value and datetime values to return the text representation of that value and/or datetime using the delimiter and date format configured
        /// </summary>
        /// <param name="a_dblvalue">value</param>
        /// <param name="a_objValueTime">Datetime</param>
        /// <returns></returns>
        private string FormatValueLine(double a_dblvalue, DateTime a_objValueTime)
        {
            // The value uses the current culture, which ExportObject sets to en-GB, so decimals
            // are written with a point.
            return string.Format("{0}{1}{2}", a_objValueTime.ToString(DateFormat), SeparatorString, a_dblvalue);
        }

        /// <summary>
        /// Sets the string representation of the delimiter between fields
        /// </summary>
        /// <param name="a_enSeparatorType">The delimiter enumeration</param>
        private static void SetSeperatorString(SeparatorType a_enSeparatorType)
        {
            SeparatorType = a_enSeparatorType;
            // An unlisted type leaves the previous separator string in place.
            switch (SeparatorType)
            {
                case SeparatorType.Tab:
                    SeparatorString = "\t";
                    break;
                case SeparatorType.Space:
                    SeparatorString = " ";
                    break;
                case SeparatorType.Comma:
                    SeparatorString = ",";
                    break;
            }

        }

        /// <summary>
        /// Reads and sets the configured date format and delimiter for the file
        /// </summary>
        /// <returns></returns>
        public static bool GetConfigParameters()
        {
            bool blnReturn = true;
            bool blnFound = false;
            StreamReader srr = null;
            try
            {
                // A missing config file still returns true, and the built-in defaults stay in use.
                if (File.Exists(GEREMI_CONFIG_FILE))
                {
                    string strLine = "";
                    srr = new StreamReader(GEREMI_CONFIG_FILE);
                    // Reading stops after the separator line only when the date format and header
                    // are already non-empty, so keys after it may be skipped.
                    while ((strLine = srr.ReadLine()) != null && !blnFound)
                    {
                        // Matching ignores case, but Replace only removes the exact lowercase
                        // "key=" text, so a line in another case keeps its key in the value.
                        if (strLine.ToLower().StartsWith(FORMAT_DATE))
                        {
                            strLine = strLine.Replace("format date=", "");
                            DateFormat = strLine;
                        }

                        else if (strLine.ToLower().StartsWith(NAME_DATE))
                        {
                            strLine = strLine.Replace("nom date=", "");
                            DateTimeHeader = strLine;
                        }

                        else if (strLine.ToLower().StartsWith(SEPARATOR))
                        {
                            strLine = strLine.Replace("separateur=", "");

                            switch (strLine.ToLower())
                            {
                                case "tab":
                                    GeremiFile.SetSeperatorString(SeparatorType.Tab);
                                    break;
                                case "space":
                                    GeremiFile.SetSeperatorString(SeparatorType.Space);
                                    break;
                                case "comma":
                                    GeremiFile.SetSeperatorString(SeparatorType.Comma);
                                    break;
                            }

                            // The defaults are non-empty, so reaching the separator line normally
                            // ends the scan.
                            if (DateFormat != "" && DateTimeHeader != "")
                                blnFound = true;

                        }
                    }
                }

            }
            catch
            {
                blnReturn = false;
            }
            finally
            {
                if (srr != null)
                    srr.Close();
            }

            return blnReturn;

        }
        #endregion Methods
    }

}
