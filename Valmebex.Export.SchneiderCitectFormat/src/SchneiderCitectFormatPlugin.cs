/*
 * Provides a CSV export format through the host's file-format plugin interface. Import, advanced
 * options and export-all are switched off, and only export does any work. ExportObject walks an
 * exportable object's tree and keeps logging functions whose readings are hourly trend, daily
 * trend or timestamp. It groups them by site name and has SchneiderCitectFile write one file per
 * site into the output directory. The two-function overload exports only the new logging function
 * the same way. No settings are read from or written to XML, so encoding and output path change
 * only through their properties.
 */
using System.Collections.Generic;
using DalleRex.CommonData;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DalleRex.PlugIn;
using System;
using DalleRex.DataBaseLibrary;
using System.IO;
using System.Linq;

namespace Valmebex.Export.SchneiderCitectFormat
{
    public class SchneiderCitectFormatPlugin : IPlugInFileFormat
    {
        /// <summary>
        /// Windows code page 1252; this is passed to each SchneiderCitectFile created in ExportData
        /// unless TextEncoding is changed first.
        /// </summary>
        private static Encoding DEFAULT_ENCODING = Encoding.GetEncoding(1252);

        Encoding m_Encoding = DEFAULT_ENCODING;

        public Encoding TextEncoding
        {
            get { return m_Encoding; }
            set { m_Encoding = value; }
        }

        public string FormatID
        {
            get { return "vtnfileformat"; }
        }

        public string DisplayName
        {
            get { return "Schneider Citect Format"; }
        }

        public string[] FileExtensions
        {
            get { return new string[] { "CSV" }; }
        }

        public string FileTypeDescription
        {
            get { return string.Empty; }
        }

        string m_OutputPath = @"C:\DalleRex\Export";
        public string OutputPath
        {
            get { return m_OutputPath; }
            set { m_OutputPath = value; }
        }

        public ObjectType SupportedObjectTypes
        {
            get { return ObjectType.ObjStation; }
        }

        public void GetSettings(XmlElement objXmlNode)
        {

        }

        public void SaveSettings(XmlElement objXmlNode)
        {

        }

        public bool ImportSupport
        {
            get { return false; }
        }

        public LoggingFunction[] ImportFile(string strFilename)
        {
            throw new NotSupportedException();
        }

        public bool ExportSupport
        {
            get { return true; }
        }

        public bool EnableAdvancedExportOptions
        {
            get { return false; }
        }

        public bool EnableMinuteOfDayExportOption
        {
            get { return false; }
        }

        public bool EnableSelectedLocationExportOption
        {
            get { return false; }
        }

        public bool EnableFrequencyExportOption
        {
            get { return false; }
        }

        /// <summary>
        /// Both flags are combined here; this class stores and returns the value but does not read
        /// it itself.
        /// </summary>
        FileAction m_FileAction = FileAction.Append | FileAction.Overwrite;
        public FileAction FileActionProperty
        {
            get { return m_FileAction; }
            set { m_FileAction = value; }
        }

        public DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport)
        {
            return DialogResult.None;
        }

        /// <summary>
        /// Returns the number of site groups written. It returns 0 when CanExport rejects the
        /// object or when no logging function of a kept readings type is found.
        /// </summary>
        public int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn)
        {
            var forExport = new List<LoggingFunction>();
            var database = objExportPlugIn.Host.GetAppInfo().Database as DataBase;
            if (CanExport(objPWObject))
            {
                objPWObject.RecurseObjects((obj, data) =>
                    {
                        if (obj.DataObjectType == ObjectType.ObjLoggingFn)
                        {
                            // Logging functions with no logged data are skipped. Readings types
                            // not listed in the switch fall through without being added.
                            var lf = database.GetLoggedData(obj);
                            if (lf == null)
                                return null;
                            switch (lf.ReadingsType.ReadingsTypeEnum)
                            {
                                case ReadingsTypeEnum.HourlyTrend:
                                case ReadingsTypeEnum.DailyTrend:
                                case ReadingsTypeEnum.Timestamp:
                                    forExport.Add(lf);
                                    break;
                            }
                        }
                        return null;
                    }, null);
            }
            // OutputPath may name either a file or a directory. If it names an existing file, the
            // file's containing directory is used instead.
            var filename = OutputPath;
            if (File.Exists(OutputPath))
                filename = Path.GetDirectoryName(filename);

            var result =
                from p in forExport
                group p by p.SiteName into siteGroupings
                select siteGroupings;
            foreach (var siteGrouping in result)
            {
                ExportData(siteGrouping, new DirectoryInfo(filename));
            }
            // result is a deferred query, so Count groups the in-memory list again. The list has
            // not changed since the loop, so the count matches the files written.
            return result.Count();
        }

        public void CheckAutoExportDates(DateTime a_dtOriginalStartTime, PWObject a_objPWObject)
        {
            throw new NotSupportedException();
        }

        public void ExportObject(LoggingFunction lfexisting, LoggingFunction lfnew, object data)
        {
            // Resolves the directory the same way as the tree export above, then writes a file
            // holding only lfnew's readings.
            var filename = OutputPath;
            if (File.Exists(OutputPath))
                filename = Path.GetDirectoryName(filename);
            ExportData(new LoggingFunction[] { lfnew }, new DirectoryInfo(filename));
        }

        public void ExportObject(EventData evt, object data)
        {

        }

        public bool CanExportAll
        {
            get { return false; }
        }

        public void ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
        {

        }

        /// <summary>
        /// Accepts the hierarchy levels from system down to logging function. Any other object type
        /// makes ExportObject collect nothing and return 0.
        /// </summary>
        public bool CanExport(PWObject a_PWObject)
        {
            var type = a_PWObject.DataObjectType;
            switch (type)
            {
                case ObjectType.ObjSystem:
                case ObjectType.ObjNetwork:
                case ObjectType.ObjSubnet:
                case ObjectType.ObjSerialNet:
                case ObjectType.ObjDevice:
                case ObjectType.ObjStation:
                case ObjectType.ObjLoggingFn:
                    return true;
                default:
                    return false;
            }
        }

        public void ExportData(IEnumerable<LoggingFunction> loggingfunctions, DirectoryInfo dir)
        {
            var fileHandler = new SchneiderCitectFile(TextEncoding);
            // The file is named after the first logging function's site. With a site grouping,
            // that site matches every member. First throws on an empty sequence, but each caller
            // here passes at least one item.
            var path = Path.Combine(dir.FullName, SchneiderCitectFile.GetFileName(loggingfunctions.First().SiteName));
            fileHandler.Export(new FileInfo(path), loggingfunctions);
        }
    }
}
