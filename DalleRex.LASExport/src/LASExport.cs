/*
 * Exports logging functions to LAS text files and offers no import. The host passes a tree node to
 * the public ExportObject, which switches the thread culture to en-GB and builds an ExportInfo
 * with the database and the selected time range. It then walks the tree with the private handler,
 * which loads each logging function's data and hands it to the interface ExportObject. That method
 * passes 15-minute series to a new LASFile. Reading ExportSupport loads the permissible site list,
 * so it must come before an export for any site to be written.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;

namespace DalleRex.LASExport
{
	public class LASExport:IPlugInFileFormat
	{
		/// <summary>
		/// Only DisplayName guards its lookup through this manager against exceptions.
		/// </summary>
		static ResourceManager m_objResourceManager = new ResourceManager("LASFormat.Language", Assembly.GetAssembly(typeof(LASExport)));
		private FileAction m_enFileAction;
		private ArrayList m_arlExportedSiteNames = new ArrayList();
		/// <summary>
		/// LASFile appends file names straight onto this path, so the value needs a trailing
		/// separator for the files to land inside the folder.
		/// </summary>
		private string m_strOutputPath = @"C:\DalleRex\Export";
		
		/// <summary>
		/// Gives the auto-property a value so that LASFile never receives a null encoding, which
		/// StreamWriter would reject.
		/// </summary>
		public LASExport()
		{
			((IPlugInFileFormat)this).TextEncoding = Encoding.Default;
		}

		#region "IPlugInFileFormat Members"

		Encoding IPlugInFileFormat.TextEncoding
		{
			get;
			set;

		}

		public string FormatID
		{
			get
			{
				return "LAS";
			}
		}

		public string DisplayName
		{
			get
			{
				// The fallback text is used only when the resource lookup throws, for example when
				// the resource set cannot be found.
				try
				{
					string strDisplayName = m_objResourceManager.GetString("srLASFormat");
					return strDisplayName;
				}
				catch(Exception)
				{
				}
				return "LAS Format";
			}
		}

		public string[] FileExtensions
		{
			get
			{
				string[] strArray = new string[1];
				strArray[0] = LASFile.LAS_EXT;
				return strArray;
			}
		}

		public string FileTypeDescription
		{
			get
			{
				return m_objResourceManager.GetString("srLASFiles");
			}
		}

		public ObjectType SupportedObjectTypes
		{
			get
			{
				return ObjectType.LoggingFunction;
			}
		}

		public void GetSettings(XmlElement objXmlNode)
		{
        }

		public void SaveSettings(XmlElement objXmlNode)
		{
        }

		public string OutputPath
		{
			get { return m_strOutputPath; }
			set { this.m_strOutputPath = value; }
		}

		/// <summary>
		/// Import is off, and ImportFile below returns null instead of data.
		/// </summary>
		public bool ImportSupport
		{
			get
			{
				return false;
			}
		}

		public DalleRex.CommonData.LoggingFunction[] ImportFile(string strFilename)
		{
			return null;
		}

		/// <summary>
		/// Reading this reloads the permissible site list from meters.db when a database path is
		/// configured; without that list every site is refused. An empty path gives false, and a
		/// missing or malformed file lets its exception escape.
		/// </summary>
		public bool ExportSupport
		{
			get
			{
				return LASFile.GetConfigParameters();
			}
		}

		#region IPlugInFileFormat Members - Unused LASExport functions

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
			get { return true; }
		}

		bool IPlugInFileFormat.EnableFrequencyExportOption
		{
			get { return false; }
		}
		
		bool IPlugInFileFormat.CanExportAll
		{
			get { return false; }
		}


		void IPlugInFileFormat.ExportAll(PWObject a_PWRoot,IPlugBI objExportPlugIn)
		{
			//not used, but need to implement.
		}

		bool IPlugInFileFormat.CanExport(PWObject a_PWObject)
		{
			return true;
		}

		#endregion

		#region IPlugInFileFormat Members - Used LASExport functions

		#region Export related functionality

		FileAction IPlugInFileFormat.FileActionProperty
		{
			get { return m_enFileAction; }
			set { m_enFileAction = value; }
		}

		public DialogResult ShowAdvancedExportOptions(IWin32Window objOwner, bool bAutoExport)
		{
			//return OK to close any dialogs the owner may want to have
            return DialogResult.OK;
		}

		/// <summary>
		/// Returns how many series LASFile wrote during this call, read from SuccessfulExportCount
		/// after the walk. Series that were skipped or failed are not counted.
		/// </summary>
		public int ExportObject(PWObject objPWObject, IPlugBI objExportPlugIn)
		{
			int nObjectsExported = 0;
			System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
			try {
				// en-GB fixes how LASFile prints dates, times and numbers, for example
				// day/month/year dates and a point as the decimal separator. The finally block
				// restores the caller's culture even when the walk throws.
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
				ExportInfo objExportInfo = new ExportInfo();
                objExportInfo.Database = objExportPlugIn.Host.GetAppInfo().Database as DataBase;
                objExportInfo.StartTime = objPWObject.SelectedDataStart;
                objExportInfo.FinishTime = objPWObject.SelectedDataEnd;
				objExportInfo.SuccessfulExportCount = 0;
				//call the RecurseObjects function.  This will go through our LoggingFunction objects and call ExportObject(LoggingFunction, paramater),
				//which we implement to actually create and write our LAS files.
				objPWObject.RecurseObjects(new PWObject.RecurseObjectsHandler(ExportObject), objExportInfo);
				// LASFile counts each series it writes in SuccessfulExportCount.
				nObjectsExported += objExportInfo.SuccessfulExportCount;
			} finally {
				System.Threading.Thread.CurrentThread.CurrentCulture = ci;
			}
			return nObjectsExported;
		}

        /// <summary>
        /// Prefers the new data over the existing data. Without an ExportInfo, it builds one
        /// spanning the series' own DataStart to DataFinish. This path keeps whatever culture the
        /// caller set, and the result of WriteFile is dropped.
        /// </summary>
        void IPlugInFileFormat.ExportObject(LoggingFunction lfexistingdata, LoggingFunction lfnewdata, object data)
        {
            LoggingFunction loggingFunction = null == lfnewdata ? lfexistingdata : lfnewdata;
            ExportInfo exportInfo = data as ExportInfo;
            if (null == exportInfo) {
                ExportInfo tmpeexportInfo = new ExportInfo();
                tmpeexportInfo.StartTime = loggingFunction.DataStart;
                tmpeexportInfo.FinishTime = loggingFunction.DataFinish;
                exportInfo = tmpeexportInfo;
            }
            // Only series logged every 15 minutes are written; any other interval is skipped
            // without notice or count.
            if (loggingFunction.DataInterval == new System.TimeSpan(0, 15, 0))
            {
                LASFile data_file = new LASFile(((IPlugInFileFormat)this).TextEncoding);
                data_file.WriteFile(this, exportInfo, loggingFunction);
            }
        }

        void IPlugInFileFormat.ExportObject(EventData evt, object data)
        {
        }

		public void CheckAutoExportDates(DateTime a_dtOriginal, PWObject a_objPWObject)
		{
        }
		
		#endregion

		//our implementation of the RecurseObjects handler function.
		private PWObject ExportObject(PWObject a_objPWObject, object a_objExportInfo)
		{
			//always return null.  We don't care about creating a new tree of PWObjects.
			PWObject objNewParent = null;

			//object was passed in as a parameter to RecurseObjects.
			ExportInfo objExportInfo = a_objExportInfo as ExportInfo;

			#region calling ExportObject
			
			//if the object a Virtual Loggefunction,
			if(a_objPWObject.DataObjectType == ObjectType.LoggingFunction)
			{
				//then call ExportObject(LoggingFunction, parameter), which we implement to actually create and write our data files
				LoggingFunction loggingFunction = objExportInfo.Database.GetLoggedData(a_objPWObject);
				// Nodes for which GetLoggedData returns no data are skipped, and the walk carries
				// on.
				if(loggingFunction != null)
				{
                    ((IPlugInFileFormat)this).ExportObject(null, loggingFunction, objExportInfo);
				}
			}
			#endregion

			return objNewParent;
		}

		#endregion

		#endregion
	}
}
