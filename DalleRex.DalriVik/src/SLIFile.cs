/*
 * Writes an .sli file for one logging function of average readings. The file holds a block of TEXT
 * header lines and, for Initial, Enable or AddData actions, a time and interval line followed by
 * one value per line. The first WriteFile overload loads the logged data for a tree object and
 * hands it to the second. The second returns false and writes nothing when the function is null or
 * not average-type. Otherwise it fills site, title and start time, names the file through the base
 * GetFileName, and increments the ExportInfo success count.
 */
using System;
using System.IO;
using System.Text;

using DalleRex.CommonData;
using DalleRex.PlugIn;
using DalleRex.DataBaseLibrary;

using Valmebex.ActiveDataLogger;
using Valmebex.SLI;

namespace DalleRex.DalriVik
{
	public class SLIFile : SWFile
	{
		#region constants

		public const string SLI_EXT = ".sli";

		private const string TIME = "\"TIME\"";
		private const string INT = "\"INT\"";
		/// <summary>
		/// Turns a day interval into hours in LoggedDataInformation.
		/// </summary>
		private const double TWENTY_FOUR_MULTIPLIER = 24;

		#endregion constants

		#region private member variables

		/// <summary>
		/// Set at construction. It is written as the signal status and decides whether readings
		/// follow the header.
		/// </summary>
		private FileAction m_enFileAction = FileAction.Initial;

		private string m_strOperationalArea = "";
		private string m_strSubOperationalArea = "";
		private string m_strSiteName = "";
		private string m_strPointDescription = "";
		private string m_strTitle = "";

		#endregion private member variables

		#region constructors

		public SLIFile(FileAction a_enFileAction, Encoding textEncoding) : base(textEncoding) 
		{
			m_enFileAction	 = a_enFileAction;
		}

		#endregion constructors

		#region public functions
		public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, PWObject a_objPWObject, ExportInfo a_objExportInfo)
		{
			bool blnReturn = true;

			try
			{
				LoggingFunction objLoggingFunction = a_objExportInfo.Database.GetLoggedData(a_objPWObject);

				// The inner result is returned directly; blnReturn only changes when the lookup or
				// the call throws. The tree object is passed on so GetFileName can look up the
				// site ID.
				return WriteFile(a_objIPlugInFileFormat, objLoggingFunction, a_objExportInfo, a_objPWObject);
			}
			catch
			{
				blnReturn = false;
			}

			return blnReturn;
		}

		public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, LoggingFunction objLoggingFunction, ExportInfo a_objExportInfo, PWObject a_objPWObject)
		{
			StreamWriter objStreamWriter = null;
			bool blnReturn = true;
			// Readings start from here; the loop stops at FinishTime.
			DateTime dtExportStart = a_objExportInfo.StartTime;

			try
			{
				if (objLoggingFunction != null)
				{
                    if (objLoggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Average)
					{
						// GetFileName runs before the header lines because it fills the device
						// number and point type and number that those lines print.
						string strFileName = GetFileName(a_objIPlugInFileFormat, a_objExportInfo, objLoggingFunction, null, a_objPWObject, SLI_EXT);

						PopulateObject(a_objPWObject, a_objExportInfo, objLoggingFunction);

						// Append mode: a write within the same second as an earlier one lands in
						// the same timestamped file.
						objStreamWriter = new StreamWriter(strFileName, true, this.TextEncoding);

						objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srTitle"), m_strTitle));

						objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srSignalStatus"), m_enFileAction.ToString()));

						objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srSiteName"), m_strSiteName));

						objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDeviceType"), m_strDeviceType));

						objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDeviceNumber"), m_strDeviceNumber));

						// The window is printed only when neither bound is at its sentinel. For
						// example, 22:00 and 06:00 give "22:00-06:00"; otherwise the value is
						// NONE.
						if (a_objExportInfo.StandByStart != DateTime.MinValue && a_objExportInfo.StandByEnd != DateTime.MaxValue)
						{
							objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPowerWindow"), String.Format("{0:HH:mm}-{1:HH:mm}", a_objExportInfo.StandByStart, a_objExportInfo.StandByEnd)));
						}
						else
						{
							objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPowerWindow"), "NONE"));
						}

						objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointNumber"), m_strPointNumber));

						objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointDescription"), m_strPointDescription));

						objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointType"), m_enPointType.ToString()));

						// Any other action writes only the header block.
						if (m_enFileAction == FileAction.Initial || m_enFileAction == FileAction.Enable || m_enFileAction == FileAction.AddData)
						{
							// The time and interval line comes before the first value.
							objStreamWriter.WriteLine(LoggedDataInformation(objLoggingFunction));

							double dbValue = 0;
							DateTime dtTime = DateTime.Now;

							// When no first reading exists, no value lines are written and the
							// file still counts as a success.
							if (objLoggingFunction.GetFirstReading(out dbValue, out dtTime, dtExportStart))
							{
								// Passed by ref so GetNextReading can carry it between calls.
								bool useTime = true;

								do
								{
									if (LoggingFunction.IsNoValueReading(dbValue))
									{
										// A gap is written as the localized no-value text rather
										// than a number.
										objStreamWriter.WriteLine(m_objResourceManager.GetString("srNoValue"));
									}
									else
									{
										// This uses the thread culture, which the public
										// ExportObject sets to en-GB, so decimals use a point.
										objStreamWriter.WriteLine(dbValue.ToString());
									}

								} while (objLoggingFunction.GetNextReading(out dbValue, out dtTime, a_objExportInfo.FinishTime, ref useTime));
							}
						}

						// Reached only for average-type functions, whether or not any readings
						// were written.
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
				if (objStreamWriter != null)
				{
					objStreamWriter.Close();
				}
			}

			return blnReturn;
		}

		#endregion public functions

		#region private functions
		private void PopulateObject(PWObject a_objPWObject, ExportInfo a_objExportInfo, LoggingFunction a_objLoggingFunction)
		{
			m_strSiteName = a_objLoggingFunction.SiteName;
			// The title and the point description both take the full description.
			m_strTitle = m_strPointDescription = a_objLoggingFunction.FullDescription;
			// Used as the start time in LoggedDataInformation. It is the export start, not the
			// first reading's time.
			m_strDateTime = a_objExportInfo.StartTime.ToString("dd/MM/yy,HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

			if (a_objPWObject != null)
			{
				GetOperationSubOperationalData(a_objPWObject);
			}
		}

		/// <summary>
		/// Walks up two levels. If the grandparent is a site group, its name becomes the sub-area
		/// and a System great-grandparent gives the area. If the grandparent is a System, its name
		/// is the area. A missing ancestor throws, and WriteFile turns that into false.
		/// </summary>
		private void GetOperationSubOperationalData(PWObject a_objPWObject)
		{
			if (a_objPWObject == null)
			{
				return;
			}

			bool blnStationObject = false;

            if (a_objPWObject.Parent.Parent.DataObjectType == DalleRex.CommonData.ObjectType.SiteGroup)
			{
				m_strSubOperationalArea = a_objPWObject.Parent.Parent.Name;
				blnStationObject = true;
			}
            else if (a_objPWObject.Parent.Parent.DataObjectType == DalleRex.CommonData.ObjectType.System)
			{
				m_strOperationalArea = a_objPWObject.Parent.Parent.Name;
			}

            if (blnStationObject && (a_objPWObject.Parent.Parent.Parent.DataObjectType == DalleRex.CommonData.ObjectType.System))
			{
				m_strOperationalArea = a_objPWObject.Parent.Parent.Parent.Name;
			}
		}

		/// <summary>
		/// Builds one line: "TIME", then "&lt;start label&gt;:&lt;time&gt;", then "TEXT", then
		/// "&lt;interval type label&gt;:&lt;units&gt;", then "INT", then "&lt;interval
		/// label&gt;:&lt;n&gt;". A minute unit is relabelled with the short minutes text. A day
		/// unit becomes hours with the value times 24, so 1 day is written as 24. Other units pass
		/// through unchanged.
		/// </summary>
		private string LoggedDataInformation(LoggingFunction a_objLoggingFunction)
		{
			string strTimeInformation = String.Format("\"{0}:{1}\"", m_objResourceManager.GetString("srStartTime"), m_strDateTime);
			string strUnitsDescription = a_objLoggingFunction.MostAppropriateDataIntervalUnitsDesc;
			double dbInterval = a_objLoggingFunction.MostAppropriateDataIntervalUnits;

			if (strUnitsDescription == m_objResourceManager.GetString("srMinute"))
			{
				strUnitsDescription	= m_objResourceManager.GetString("srMins");
			}
			else if (strUnitsDescription == m_objResourceManager.GetString("srDay"))
			{
				strUnitsDescription	= m_objResourceManager.GetString("srHour");
				dbInterval				*= TWENTY_FOUR_MULTIPLIER;
			}

			string strIntervalInformation = String.Format("\"{0}:{1}\",{2},\"{3}:{4}\"", m_objResourceManager.GetString("srIntervalType"), strUnitsDescription, INT, m_objResourceManager.GetString("srInterval"), dbInterval);

			return String.Format("{0},{1},{2},{3}", TIME, strTimeInformation, TEXT, strIntervalInformation);
		}
		#endregion private functions
	}
}
