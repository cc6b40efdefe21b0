/*
 * Appends one block of quoted TEXT header lines describing a single event entry to an .sla file,
 * named through the base class's GetFileName. WriteFile formats the entry time, takes the alarm
 * status from the threshold state and the priority from the event type, then writes each field
 * through HeaderInformation. Device number, point type and point number come from the shared base
 * fields that GetFileName fills while they are still empty, so an instance reused across entries
 * keeps its first values. Any exception makes WriteFile return false, and the writer is closed in
 * finally.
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
	public class SLAFile : SWFile
	{
		#region constants

		public const string SLA_EXT = ".sla";

		#endregion constants

		#region private member variables

		/// <summary>
		/// Kept between WriteFile calls; it is reset on every call from the event type.
		/// </summary>
		private AlarmPriority m_enAlarmPriority = AlarmPriority.P3;
		/// <summary>
		/// Kept between calls, so a threshold state that no case below lists leaves the status from
		/// the previous entry, or Cleared on the first.
		/// </summary>
		private AlarmStatus m_enAlarmStatus = AlarmStatus.Cleared;
		private string m_strAlarmTime = "";
		private string m_strDescription = "";

		#endregion private member variables

        #region constructors
        public SLAFile(Encoding textEncoding)
            : base(textEncoding)
        {
        }
        #endregion constructors

		#region public functions

		public bool WriteFile(IPlugInFileFormat a_objIPlugInFileFormat, PWObject a_objPWObject, ExportInfo a_objExportInfo, EventData a_objEventData, EventEntry a_objEventEntry)
		{
			bool blnReturn = true;
			// Called before the writer opens, so device and point fields are filled before the
			// header lines use them.
			string strFileName = GetFileName(a_objIPlugInFileFormat, a_objExportInfo, null, a_objEventData, a_objPWObject, SLA_EXT);
			StreamWriter objStreamWriter = null;

			try
			{
				// The name carries a timestamp to the second, and append mode lets entries written
				// within the same second share one file.
				objStreamWriter = new StreamWriter(strFileName, true, this.TextEncoding);
				
				PopulateObject(a_objEventEntry.EventTime);

				m_strDescription = a_objEventEntry.Description;

				// The type must match exactly, so a subclass of ThresholdEventEntry takes the else
				// branch and is treated as an alarm.
				if (a_objEventEntry.GetType() == typeof(DalleRex.CommonData.ThresholdEventEntry))
				{
					switch (((DalleRex.CommonData.ThresholdEventEntry)a_objEventEntry).EventState)
					{
						case ThresholdEventState.HighTo:
						case ThresholdEventState.Low:
						{
							m_enAlarmStatus = AlarmStatus.Alarm;
							break;
						}

						case ThresholdEventState.High:
						{
							m_enAlarmStatus = AlarmStatus.Cleared;
							break;
						}
					}
				}
				else
				{
					// was passed so assume incoming alarm
					m_enAlarmStatus = AlarmStatus.Alarm;
				}

				// The header order is fixed: status, device type, device number, point type, point
				// number, description, time, then priority.
				objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srAlarmStatus"), m_enAlarmStatus.ToString()));

				objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDeviceType"), m_strDeviceType));

				objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDeviceNumber"), m_strDeviceNumber));

				objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointType"), this.m_enPointType.ToString()));

				objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPointNumber"), this.m_strPointNumber));

				objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srDescription"), this.m_strDescription));

				objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srAlarmTime"), this.m_strAlarmTime));

				// Priority is worked out after the other lines because it is written last.
				switch (a_objEventEntry.EventType)
				{
					case EventType.Functional:
						{
							m_enAlarmPriority = AlarmPriority.P1;
							break;
						}
					default:
						{
							m_enAlarmPriority = AlarmPriority.P3;
							break;
						}
				}

				objStreamWriter.WriteLine(HeaderInformation(m_objResourceManager.GetString("srPriority"), m_enAlarmPriority.ToString()));						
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
		/// <summary>
		/// Formats the time as two-digit day, two-digit month, two-digit year, a comma, then
		/// 24-hour time with seconds. The invariant culture keeps the separators fixed whatever the
		/// thread culture is.
		/// </summary>
		private void PopulateObject(DateTime a_objEntryTime)
		{
			m_strAlarmTime = a_objEntryTime.ToString("dd/MM/yy,HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}
		#endregion private functions
	}
}
