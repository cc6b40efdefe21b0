/*
 * Writes monitoring-well logged data to plain text files, one file per logged series, each holding
 * a site line, a date/time/units header and one comma-separated reading per line. The tree-level
 * ExportObject switches the thread culture to en-GB and builds an ExportInfo with the database and
 * the object's selected time window. It then hands that ExportInfo to RecurseObjects with the
 * private ExportObject as callback. The callback picks out MonitoringWell nodes, fetches their
 * logged data and passes it to the LoggingFunction overload, which writes the file and increments
 * the shared success count. Import, event export, export-all and settings persistence have empty
 * bodies here.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Globalization;

using System.Threading;
using System.Resources;
using System.Reflection;

using System.Windows.Forms;
using System.Data;

using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;

namespace DalleRex.DTDFormat
{
    public class DTDFileExport : DalleRex.PlugIn.IPlugInFileFormat
    {
        private FileAction    m_enFileAction;
        /// <summary>
        /// Appended to every output file name; it is held separately from the FileExtensions array,
        /// though both currently give ".txt".
        /// </summary>
        private string m_strExtension = ".txt";
        /// <summary>
        /// Default target folder until OutputPath is set; each file is placed directly in it via
        /// Path.Combine.
        /// </summary>
        private string m_strOutputPath = @"C:\DalleRex\Export";

        /// <summary>
        /// GetString looks labels up by the current UI culture, so the en-GB switch during export
        /// does not change the header wording.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DalleRex.DTDFormat.Language", Assembly.GetExecutingAssembly());

        public DTDFileExport()
        {
            ((DalleRex.PlugIn.IPlugInFileFormat)this).TextEncoding = Encoding.Default;
        }

        Encoding DalleRex.PlugIn.IPlugInFileFormat.TextEncoding { get; set; }
        string DalleRex.PlugIn.IPlugInFileFormat.FormatID
        {
            get
            {
                return "DTD";
            }
        }
        string DalleRex.PlugIn.IPlugInFileFormat.DisplayName
        {
            get
            {
                return resourceManager.GetString("srDateTimeDataFileFormat");
            }
        }

        string[] DalleRex.PlugIn.IPlugInFileFormat.FileExtensions
        {
            get { return new string[] { ".txt" }; }
        }

        string DalleRex.PlugIn.IPlugInFileFormat.FileTypeDescription
        {
            get
            {
                return "";
            }
        }
        DalleRex.CommonData.ObjectType DalleRex.PlugIn.IPlugInFileFormat.SupportedObjectTypes
        {
            get
            {
                return CommonData.ObjectType.MonitoringWell;
            }
        }

        void DalleRex.PlugIn.IPlugInFileFormat.GetSettings(System.Xml.XmlElement objXmlElement)
        {

        }

        void DalleRex.PlugIn.IPlugInFileFormat.SaveSettings(System.Xml.XmlElement objXmlNode)
        {
        }

        string DalleRex.PlugIn.IPlugInFileFormat.OutputPath
        {
            get { return m_strOutputPath; }
            set { m_strOutputPath = value; }
        }


        bool DalleRex.PlugIn.IPlugInFileFormat.ImportSupport
        {
            get { return false; }
        }

        LoggingFunction[] DalleRex.PlugIn.IPlugInFileFormat.ImportFile(string strFilename)
        {
            return null;
        }

        bool DalleRex.PlugIn.IPlugInFileFormat.ExportSupport
        {
            get { return true; }
        }

        bool DalleRex.PlugIn.IPlugInFileFormat.EnableAdvancedExportOptions
        {
            get { return false; }
        }

        bool DalleRex.PlugIn.IPlugInFileFormat.EnableMinuteOfDayExportOption
        {
            get { return true; }
        }

        bool DalleRex.PlugIn.IPlugInFileFormat.EnableSelectedLocationExportOption
        {
            get { return true; }
        }

        bool DalleRex.PlugIn.IPlugInFileFormat.EnableFrequencyExportOption
        {
            get { return true; }
        }

        bool DalleRex.PlugIn.IPlugInFileFormat.CanExportAll
        {
            get { return false; }
        }

        void DalleRex.PlugIn.IPlugInFileFormat.ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
        {
        }

        /// <summary>
        /// Accepts any object; only MonitoringWell nodes are actually written, and that filtering
        /// happens in the private callback.
        /// </summary>
        bool DalleRex.PlugIn.IPlugInFileFormat.CanExport(PWObject a_PWObject)
        {
            return true;
        }

        DalleRex.PlugIn.FileAction DalleRex.PlugIn.IPlugInFileFormat.FileActionProperty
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

        System.Windows.Forms.DialogResult DalleRex.PlugIn.IPlugInFileFormat.ShowAdvancedExportOptions(System.Windows.Forms.IWin32Window objOwner, bool bAutoExport)
        {
            // Returns OK without showing anything, matching EnableAdvancedExportOptions being
            // false.
            return DialogResult.OK;
        }

        int DalleRex.PlugIn.IPlugInFileFormat.ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn)
        {
            int iSuccessfulExportCount = 0;

            // Saved so the finally block restores the caller's culture even if the export throws.
            CultureInfo objCurCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // en-GB gives day-first short dates, 24-hour long times and a '.' decimal
                // separator, so a reading such as 1.25 never adds an extra comma to a row.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                ExportInfo objExportInfo = new ExportInfo();
                objExportInfo.Database = objExportPlugIn.Host.GetAppInfo().Database as DataBase;
                objExportInfo.StartTime = objPWObject.SelectedDataStart;
                objExportInfo.FinishTime = objPWObject.SelectedDataEnd;

                // The count starts at zero; each file fully written by the LoggingFunction
                // overload adds one, and the sum is returned.
                objExportInfo.SuccessfulExportCount = 0;
                objPWObject.RecurseObjects(new PWObject.RecurseObjectsHandler(ExportObject), objExportInfo);
                iSuccessfulExportCount += objExportInfo.SuccessfulExportCount;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objCurCulture;
            }

            return (iSuccessfulExportCount);
        }

        void DalleRex.PlugIn.IPlugInFileFormat.ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data)
        {
            // New data wins when both are supplied; if both are null, the property reads below
            // throw before the try block.
            LoggingFunction l = (lfnewdata == null) ? lfexistingdata : lfnewdata;
            ExportInfo objEI = data as ExportInfo;
            // When called outside the tree walk, data is not an ExportInfo, so the series' own
            // full range is used and the success count lands on a throwaway object.
            if (objEI == null)
            {
                objEI = new ExportInfo();
                objEI.StartTime = l.DataStart;
                objEI.FinishTime = l.DataFinish;
            }
            double dbl;
            DateTime dt;
            string strName;
            // For example, site "Well A", readings type "Level" and name "Logger 1" give
            // "WellALevelLogger1.txt"; two series producing the same name overwrite each other.
            strName = string.Format("{0}{1}{2}", l.SiteName, l.ReadingsType, l.Name).Replace(" ", "");
            StreamWriter objStreamWriter = null;
            try
            {
                // The false argument truncates any existing file rather than appending to it.
                objStreamWriter = new StreamWriter(Path.Combine(((IPlugInFileFormat)this).OutputPath, strName + m_strExtension), false, ((IPlugInFileFormat)this).TextEncoding);
                objStreamWriter.WriteLine(string.Format("{0}1 - {1}", resourceManager.GetString("srSITEID"), l.SiteName));
                objStreamWriter.WriteLine("{0},{1},{2}", resourceManager.GetString("srDATE"), resourceManager.GetString("srTIME"), l.DataUnits.Description.ToUpper());
                // Reading starts from StartTime, and GetNextReading is bounded by FinishTime; the
                // loop stops as soon as either call returns false.
                bool bGetRecord = l.GetFirstReading(out dbl, out dt, objEI.StartTime);
                while (bGetRecord)
                {
                    objStreamWriter.WriteLine(string.Format("{0},{1},{2}", dt.ToShortDateString(), dt.ToLongTimeString(), dbl));
                    bGetRecord = l.GetNextReading(out dbl, out dt, objEI.FinishTime);
                }
                // Counted only when the whole file was written; any exception skips this and is
                // swallowed, leaving whatever was already written on disk.
                objEI.SuccessfulExportCount++;
            }
            catch
            {
            }
            finally
            {
                // The writer is still null if the constructor itself threw, for example on a
                // missing output folder.
                if (objStreamWriter != null)
                {
                    objStreamWriter.Close();
                }
            }
        }

        void DalleRex.PlugIn.IPlugInFileFormat.ExportObject(EventData evt, object data)
        {
        }

        void DalleRex.PlugIn.IPlugInFileFormat.CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject)
        {
        }

        private PWObject ExportObject(PWObject a_objPWObject, object a_objExportInfo)
        {
            PWObject objParent = null;
            // Other object types pass through untouched, so the recursion simply continues past
            // them.
            if (a_objPWObject.DataObjectType == ObjectType.MonitoringWell)
            {
                ExportInfo objExportInfo = (ExportInfo)a_objExportInfo;
                LoggingFunction objLoggedData = objExportInfo.Database.GetLoggedData(a_objPWObject);
                if (objLoggedData != null)
                {
                    ((IPlugInFileFormat)this).ExportObject(null, objLoggedData, objExportInfo);
                }
            }
            // objParent is never assigned, so this returns null for every node.
            return (objParent);
        }

    }
}
