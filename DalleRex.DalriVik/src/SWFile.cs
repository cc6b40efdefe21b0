/*
 * Base for the SLA and SLI writers. It holds the device type, device number, point type and point
 * number used in both header lines and file names. GetFileName makes sure the per-extension output
 * folder exists. It then fills the device number from the site's SLI logger config and the point
 * type and number from the logging function or event data, but only while they are still empty, so
 * a reused instance keeps its first values. HeaderInformation formats each quoted TEXT line, and a
 * static ResourceManager supplies the localized labels.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Resources;
using System.Reflection;

using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;

using Valmebex.ActiveDataLogger;
using Valmebex.SLI;

namespace DalleRex.DalriVik
{
	public class SWFile
	{
		#region constants

		private const string DEVICE_TYPE = "PR";

		public const string TEXT = "\"TEXT\"";
		public const int ONE_SECOND = 1000;

		#endregion constants

		#region protected member variables

		/// <summary>
		/// Stays A until SetPointTypeAndNumber runs; only cumulative readings switch it to C.
		/// </summary>
		protected PointType m_enPointType = PointType.A;

		protected string m_strDateTime = "";
		protected string m_strDeviceNumber = "";
		protected string m_strPointNumber = "";
		protected string m_strDeviceType = "";

		#endregion protected member variables

		#region public properties

		public Encoding TextEncoding { get; set; }

		#endregion public properties

		#region constructors

		public SWFile(Encoding textEncoding)
		{
			TextEncoding = textEncoding;
			m_strDeviceType = DEVICE_TYPE;
		}

		#endregion constructors

		#region static member variables
		/// <summary>
		/// Shared by every instance and by the subclasses for all labels, read from the executing
		/// assembly's DalriVik.Language resources.
		/// </summary>
		public static ResourceManager m_objResourceManager = new ResourceManager("DalriVik.Language", Assembly.GetExecutingAssembly());
		#endregion static member variables

		#region protected functions
		/// <summary>
		/// The event path: it loads config, then builds a logging function from the object's
		/// EventDataType custom value and from the channel number parsed from its name. Nothing
		/// happens when ExportInfo has no database.
		/// </summary>
		protected void SetPointTypeAndNumber(ExportInfo a_objExportInfo, PWObject a_objPWObject, EventData a_objEventData)
		{
			if (a_objExportInfo.Database != null)
			{
				a_objExportInfo.Database.GetConfigData(a_objPWObject, true);

				LoggingFunction objLoggingFunction = a_objEventData.CreateNonDerivedLoggingFunction((EventDataBlockTypes)a_objPWObject.CustomValues["EventDataType"], DataBase.GetChannelNumberFromDescription(a_objPWObject.Name));

				SetPointTypeAndNumber(objLoggingFunction, true);
			}
		}
		/// <summary>
		/// Maps name suffixes to fixed point numbers: 1a and D1a give 0001, 1b and D1b give 0002, 1
		/// and A1 give 0003, and the 2-series gives 0004 to 0006. An unlisted name leaves the
		/// number unchanged, so it stays empty and GetFileName tries again on the next call.
		/// </summary>
		protected void SetPointTypeAndNumber(LoggingFunction a_objLoggingFunction, bool a_blnDerivedData)
		{
			m_enPointType = a_objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Cumulative ? PointType.C : PointType.A;

			switch (a_objLoggingFunction.SplitName(a_blnDerivedData))
			{
				case "1a":
				case "D1a": m_strPointNumber = "0001"; break;

				case "1b":
				case "D1b": m_strPointNumber = "0002"; break;

				case "1":
				case "A1": m_strPointNumber = "0003"; break;

				case "2a":
				case "D2a": m_strPointNumber = "0004"; break;

				case "2b":
				case "D2b": m_strPointNumber = "0005"; break;

				case "2":
				case "A2": m_strPointNumber = "0006"; break;
			}
		}

		public void SetDeviceNumber(string a_strDeviceNumber)
		{
			m_strDeviceNumber = a_strDeviceNumber;
		}

		protected string HeaderInformation(string a_strTitle, string a_strInformation)
		{
			// For example, title Site and value North give "TEXT","Site:North".
			return String.Format("{0},\"{1}:{2}\"", SWFile.TEXT, a_strTitle, a_strInformation);
		}
		protected string GetFileName(IPlugInFileFormat a_objIPlugInFileFormat, ExportInfo a_objExportInfo, LoggingFunction a_objLoggingFunction, EventData a_objEventData, PWObject a_objPWObject, string a_strExtention)
		{
			// The folder is the output path plus the extension in upper case without its dot, such
			// as SLA or SLI, and it is created if missing.
			string strPath = string.Format(@"{0}\{1}", a_objIPlugInFileFormat.OutputPath, a_strExtention.Replace(".", "").ToUpper());

			if (!Directory.Exists(strPath))
			{
				Directory.CreateDirectory(strPath);
			}

			//
			// SiteID is retrieved this point in case the extract is first called before configuration has occured.
			//
			if (a_objPWObject != null)
			{
				PWObject objSite = DataBase.GetAssociatedSite(a_objPWObject);

				if (objSite != null)
				{
					SLILoggerConfig objConfig = a_objExportInfo.Database.GetConfigData(objSite, typeof(SLILoggerConfig)) as SLILoggerConfig;

					// Set only while empty, so a number already given through SetDeviceNumber is
					// kept.
					if ((objConfig != null) && (m_strDeviceNumber == ""))
					{
						SetDeviceNumber(objConfig.SiteID);
					}
				}
			}

			if (m_strPointNumber == "")
			{
				if (a_objLoggingFunction != null)
				{
					SetPointTypeAndNumber(a_objLoggingFunction, false);
				}
				else if (a_objEventData != null)
				{
					SetPointTypeAndNumber(a_objExportInfo, a_objPWObject, a_objEventData);
				}
			}

			// Produces PR<device>-<A or C><point>-yyyyMMdd-HHmmss<ext> in that folder. The prefix
			// comes from the constant, not from m_strDeviceType.
			return String.Format(@"{0}\{1}{2}-{3}{4}-{5}{6}", strPath, SWFile.DEVICE_TYPE, m_strDeviceNumber, m_enPointType.ToString(), m_strPointNumber, DateTime.Now.ToString("yyyyMMdd-HHmmss"), a_strExtention);
		}
		/// <summary>
		/// Mark, Variance and any unlisted type give an empty string.
		/// </summary>
		private string ReturnReadingsTypeString(ReadingsType a_enReadingsType)
		{
			string strReadingsTypeString = "";

			switch (a_enReadingsType.ReadingsTypeEnum)
			{
				case ReadingsTypeEnum.Average: { strReadingsTypeString = "Av"; break; }
				case ReadingsTypeEnum.Max: { strReadingsTypeString = "Mx"; break; }
				case ReadingsTypeEnum.Min: { strReadingsTypeString = "Mn"; break; }
				case ReadingsTypeEnum.Total: { strReadingsTypeString = "Tt"; break; }
				case ReadingsTypeEnum.Cumulative: { strReadingsTypeString = "Ct"; break; }
				case ReadingsTypeEnum.Mark: { break; }
				case ReadingsTypeEnum.Variance: { break; }
			}

			return strReadingsTypeString;
		}
		#endregion protected functions
	}
}
