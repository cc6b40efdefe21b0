using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Threading;

using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;

using System.Windows.Forms;
using System.Xml;

namespace DalleRex.GeremiFormat
{
	/// <summary>
	/// GeremiExport exports data files to GereMi format
	/// </summary>
	public class GeremiExport : IPlugInFileFormat
	{
        #region Declarations
        /// <summary>
        /// Creates a new ResourceManager instance for the specified type's assembly and the specified base name of the resource files embedded in that assembly.
        /// </summary>
        private static System.Resources.ResourceManager m_objResourceManager = new System.Resources.ResourceManager("GeremiFormat.Language", System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// File Action
        /// </summary>
        private FileAction m_enFileAction;
        /// <summary>
        /// Names of sites which have already been exported.
        /// </summary>
        ArrayList m_arlExportedSiteNames = new ArrayList();
        /// <summary>
        /// Text encoding information.
        /// </summary>
        Encoding IPlugInFileFormat.TextEncoding { get; set; }
        /// <summary>
        /// Path to save the GereMi measurement text file to
        /// </summary>
        private string m_strOutputPath = @"C:\DalleRex\Export";
        #endregion Declarations
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public GeremiExport()
        {
            ((IPlugInFileFormat)this).TextEncoding = Encoding.Default;
        }
        #endregion

        #region Methods for implimenting the IPlugInFileFormat interface
        /// <summary>
        /// A string to uniquely identify this file format within the PlugIn. An ID must consist of only alphanumeric characters.
        /// </summary>
        public string FormatID
        {
            get { return "Geremi"; }
        }
        /// <summary>
        /// The name to display in the programs interface.
        /// </summary>
        public string DisplayName
        {
            get { return m_objResourceManager.GetString("srGeremiFormat"); }
        }

        /// <summary>
        /// The file extensions that this file format recognizes. e.g. new String[] { ".csv", ".txt" } for ASCII files
        /// </summary>
        public string[] FileExtensions
        {
            get { return new string[] { GeremiFile.GEREMI_EXT }; }
        }

        /// <summary>
        /// The file type description for file logging functions
        /// </summary>
        public string FileTypeDescription
        {
            get { return m_objResourceManager.GetString("srGeremiFiles"); }
        }

        /// <summary>
        /// The types of object that this file format supports.
        /// </summary>
        public ObjectType SupportedObjectTypes
        {
            get { return ObjectType.LoggingFunction; }
        }

        /// <summary>
        /// Load setting from XML
        /// </summary>
        /// <param name="objXmlNode">Element to save settings to</param>
        public void GetSettings(XmlElement objXmlNode)
        {
            //No settings available.
        }

        /// <summary>
        /// Save setting to XML
        /// </summary>
        /// <param name="objXmlNode">Element to get setting from</param>
        public void SaveSettings(XmlElement objXmlNode)
        {
            //No settings available.
        }

        /// <summary>
        /// OutputPath for the GereMi measurement text file
        /// </summary>
        public string OutputPath
        {
            get { return m_strOutputPath; }
            set { m_strOutputPath = value; }
        }
        #region Import functionality
        /// <summary>
        /// Does this support importing of files.
        /// Used to display Import Options dialog with files list in tabbed pane
        /// </summary>
        /// <returns>false</returns>
        public bool ImportSupport
        {
            get { return false; }
        }

        /// <summary>
        /// Import the specified filename.
        /// </summary>
        /// <param name="strFilename">Filename (and path) of file to import.</param>
        /// <returns>Imported objects.</returns>
        public LoggingFunction[] ImportFile(string strFilename)
        {
            return null;
        }
        #endregion Import functionality
        #region Export
        /// <summary>
        ///  Reads and sets the configured date format and delimiter for the file
        /// </summary>
        public bool ExportSupport
        {
            // Each check of this property re-reads the config file and updates the shared static
            // format settings used by every GeremiFile.
            get { return GeremiFile.GetConfigParameters(); }
        }

        /// <summary>
        /// Does the file format support advanced options
        /// </summary>
        bool IPlugInFileFormat.EnableAdvancedExportOptions
        {
            get { return false; }
        }

        /// <summary>
        /// Does the file format support exporting of logging functions with reporting interval belonging to only a particular hour/minute
        /// </summary>
        bool IPlugInFileFormat.EnableMinuteOfDayExportOption
        {
            get { return false; }
        }
        /// <summary>
        /// Does the file format support exporting of only selected sites/retention
        /// </summary>
        /// <returns></returns>
        bool IPlugInFileFormat.EnableSelectedLocationExportOption
        {
            get { return true; }
        }

        /// <summary>
        /// Does the file format support exporting of logging functions with reporting interval belonging to a certain virtual frequency, this allows for exporting in 30minutes or 15minutes etc
        /// </summary>
        bool IPlugInFileFormat.EnableFrequencyExportOption
        {
            get { return false; }
        }

        /// <summary>
        /// Can the file format export all data, regardless of whether an object is selected before export. Typically true for automatic file transfer preotocols such as WSP or ODBC.
        /// </summary>
        bool IPlugInFileFormat.CanExportAll
        {
            get { return false; }
        }

        /// <summary>
        /// Export all data.
        /// </summary>
        /// <param name="a_PWRoot">Data to export.</param>
        /// <param name="objExportPlugIn">IPlugBI.</param>
        void IPlugInFileFormat.ExportAll(PWObject a_PWRoot, IPlugBI objExportPlugIn)
        {
        }

        /// <summary>
        /// Returns true if the file format can export the specified object, such as refusing to export event data to an ASCII file.
        /// </summary>
        /// <param name="a_PWObject">Object to export.</param>
        bool IPlugInFileFormat.CanExport(PWObject a_PWObject)
        {
            return true;
        }

        /// <summary>
        /// Gets or sets the File Action property. FileAction contains the action to be taken by File (other transfer types should always return None)
        /// </summary>
        FileAction IPlugInFileFormat.FileActionProperty
        {
            get { return m_enFileAction; }
            set { m_enFileAction = value; }
        }

        /// <summary>
        /// Show advanced options dialog.
        /// </summary>
        /// <param name="objOwner">IWin32Window owner.</param>
        /// <param name="bAutoExport">true if this is an automatic export.</param>
        public DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport)
        {
            return DialogResult.OK;
        }

        /// <summary>
        /// Export a single PWObject.
        /// </summary>
        /// <param name="objPWObject">PWObject to export.</param>
        /// <param name="objExportPlugIn">IPlugIn called to export data to the database.</param>
        /// <returns>Number of objects succesfully exported.</returns>
        public int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn)
        {
            int intReturn = 0;
            CultureInfo MyCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // en-GB is forced while exporting so that number formatting in the files does not
                // change with the user's locale; the caller's culture is restored in finally.
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
                ExportInfo objExportInfo = new ExportInfo();
                objExportInfo.Database = objExportPlugIn.Host.GetAppInfo().Database as DataBase;
                objExportInfo.StartTime = objPWObject.SelectedDataStart;
                objExportInfo.FinishTime = objPWObject.SelectedDataEnd;
                // The recursion adds to this count for each logging function exported
                // successfully.
                objExportInfo.SuccessfulExportCount = 0;

                // Every child object is visited, and only logging functions are written; see the
                // private ExportObject.
                objPWObject.RecurseObjects(new PWObject.RecurseObjectsHandler(this.ExportObject), objExportInfo);

                intReturn += objExportInfo.SuccessfulExportCount;
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = MyCulture;
            }
            return intReturn;
        }

        /// <summary>
        /// Export a single LoggingFunction (or other) and data.
        /// </summary>
        /// <param name="lfexistingdata">LoggingFunction original data.</param>
        /// <param name="lfnewdata">LoggingFunction with new (additional) import data. Can be null if method not used.</param>
        /// <param name="data">Data param passed from host export code.</param>
        /// <remarks>lfnewdata is exported when given, otherwise lfexistingdata. This call is from delegate passed by host export object.</remarks>
        void IPlugInFileFormat.ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data)
        {
            // Data supplied by the host takes priority, falling back to the existing data when
            // none is given.
            LoggingFunction objLoggingFunctionData = lfnewdata == null ? lfexistingdata : lfnewdata;
            // Without ExportInfo from the host, the logging function's own full data range is
            // exported.
            ExportInfo objExportInfo = data as ExportInfo ?? new ExportInfo() { StartTime = objLoggingFunctionData.DataStart, FinishTime = objLoggingFunctionData.DataFinish };
            // A new GeremiFile is made per call because channel fields are set on the instance for
            // each logging function.
            GeremiFile objGeremiFile = new GeremiFile(((IPlugInFileFormat)this).TextEncoding);
            objGeremiFile.WriteFile(this, objLoggingFunctionData, objExportInfo);
        }

        /// <summary>
        /// Export a single EventData.
        /// </summary>
        /// <param name="evt">EventData original data.</param>
        void IPlugInFileFormat.ExportObject(EventData evt, object data)
        {
        }

        /// <summary>
        /// Check if selected AutoExport time is appropriate for this exporter to execute at. Note that this does not export the data, simply chacks that it is a valid time to start an export running.
        /// </summary>
        /// <param name="a_dtTime">DateTime to check.</param>
        /// <param name="a_objPWObject">Selected PWObject.</param>
        public void CheckAutoExportDates(DateTime a_dtTime, PWObject a_objPWObject)
        {
        }

        /// <summary>
        /// Export a single logging function met while recursing the selected objects.
        /// </summary>
        /// <param name="objPWObject">objPWObject to export.</param>
        /// <param name="objExportInfo">objExportInfo to export.</param>
        private PWObject ExportObject(PWObject objPWObject, object objExportInfo)
        {
            PWObject objReturn = null;

            ExportInfo objEInfo = objExportInfo as ExportInfo;

            if (objPWObject.DataObjectType == ObjectType.LoggingFunction)
            {
                GeremiFile objGeremiFile = new GeremiFile(((IPlugInFileFormat)this).TextEncoding);
                objGeremiFile.WriteFile(this, objPWObject, objEInfo);
            }

            // This always returns null, whatever was exported.
            return objReturn;
        }
        #endregion
        #endregion Methods for implimenting the IPlugInFileFormat interface
    }
}
