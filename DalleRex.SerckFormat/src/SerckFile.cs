/*
 * Writes one channel's readings to a comma-separated file named from the zero-padded station
 * address, well field address and channel number, appending when the file already exists.
 * GetFileName places that name under the plug-in's OutputPath. WriteFile adds a header line
 * "@SS,WWW,33,CC" only when it creates the file, then one line per reading. Times are not stored
 * with the values: each is rebuilt from the export start time plus one DataInterval per reading.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.SerckFormat
{
	internal class SerckFile 
	{
		public static string Extension = ".csv";
		const string SFP_AT = "@";
		private string m_strLoggerSetAddress;
		private string m_strLoggerID;
		private int m_intChannelNumber;

        const string VRC_REPORT_NORMAL = "32";
        const string VRC_REPORT_LOW = "34";
        const string VRC_REPORT_HIGH = "35";
        const string VRC_CURRENT_LOW = "02";
        const string VRC_CURRENT_HIGH = "03";

		public SerckFile(int a_intLoggerSetAddress, int a_intLoggerID, int a_intChannelNumber)
		{
			m_strLoggerSetAddress	= a_intLoggerSetAddress.ToString("D2");
			m_strLoggerID			= a_intLoggerID.ToString("D3");
			m_intChannelNumber		= a_intChannelNumber;
		}

		public string GetFileName(IPlugInFileFormat a_objPlugInFileFormat)
		{
			string strPath = a_objPlugInFileFormat.OutputPath;
			// Station 7, well field 12, channel 3 gives "07012_03.csv"; numbers too big for their
			// width keep all their digits.
			return Path.Combine(strPath, string.Format("{0}{1}_{2}{3}", m_strLoggerSetAddress, m_strLoggerID, m_intChannelNumber.ToString("D2"), Extension));
		}

		public bool WriteFile(IPlugInFileFormat a_objPlugInFileFormat, ExportInfo a_objExportInfo, LoggingFunction a_objLoggedFunction, ArrayList a_arReadings, EventData a_objEventData)
		{
			bool bResult = true;
			string strFileName = GetFileName(a_objPlugInFileFormat);
			bool bAppend = File.Exists(strFileName);
			DateTime dtPrevTime = a_objExportInfo.StartTime;
			DateTime dtReadTime = dtPrevTime;
			StreamWriter swFile = null;
			try
			{
				swFile = new StreamWriter(strFileName, bAppend, Encoding.UTF8);
				string strChannel = m_intChannelNumber.ToString("D2");
				if (strChannel.Length < 2)
				{
					strChannel = "0" + strChannel;
				}
			    if (!bAppend)
			    {
                    swFile.WriteLine(string.Format("{0}{1},{2},33,{3}", SFP_AT, m_strLoggerSetAddress, m_strLoggerID, strChannel));
			    }
				foreach (double dValue in a_arReadings)
				{
					// A no-value reading writes no line, yet the time step at the end of the loop
					// still runs, so later readings keep their own time slots.
					if (!LoggingFunction.IsNoValueReading(dValue)) 
					{
					    SerckEventType serckEventType = SerckEventType.ReportTimeLog;

					    if (a_objEventData != null)
					    {
					        foreach (EventDataBlock eventDataBlock in a_objEventData.EventDataBlocks)
					        {
					            foreach (EventEntry eventEntry in eventDataBlock.EventDataEntries)
					            {
					                // Only a threshold event after the previous slot's time and at
					                // or before this reading's time counts; for the first reading
					                // both times equal the start, so no event can match.
					                if (eventEntry.EventTime > dtReadTime && eventEntry.EventTime <= dtPrevTime && (eventEntry.EventType == EventType.Threshold))
					                {
					                    ThresholdEventEntry thresholdEventEntry = eventEntry as ThresholdEventEntry;
					                    switch (thresholdEventEntry.EventState)
					                    {
					                        case ThresholdEventState.High:
					                            serckEventType = SerckEventType.AboveThreshold;
					                            break;
					                        case ThresholdEventState.Low:
					                            serckEventType = SerckEventType.BelowThreshold;
					                            break;
					                    }
					                    // This break leaves only the entry loop, so a match in a
					                    // later event block can still replace the code.
					                    break;
					                }
					            }
					        }
					    }

                        DateTime exportDate = dtPrevTime;
                        if (a_objExportInfo.UTC)
                        {
                            exportDate = dtPrevTime.ToUniversalTime();
                        }

					    // Each line is the time as dd-MM-yy HH:mm:ss, the value with two decimals
					    // in the current culture, and the event code as two digits, e.g. 3.456
					    // below threshold gives ",3.46,01".
					    swFile.WriteLine(string.Format("{0},{1:F2},{2}", exportDate.ToString("dd-MM-yy HH:mm:ss"), dValue, ((int)serckEventType).ToString("00")));
					}
					dtReadTime = dtPrevTime;
					dtPrevTime = dtPrevTime.Add(a_objLoggedFunction.DataInterval);
				}
			}
			catch
			{
				// Any exception makes the result false; lines written before it stay in the file
				// once it is closed.
				bResult = false;
			}
			finally
			{
				if (swFile != null)
				{
					swFile.Close();
				}
			}
			return bResult;
		}
	}
}
