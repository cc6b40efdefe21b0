using System;
using System.Collections;

using DalleRex.CommonData;
using DalleRex.DataBase;


namespace DalleRex.Reporting
{
	/// <summary>
	/// This class handles the generation of daily statistic reports.
	/// </summary>
	public class DailyStatisticsReport
	{
		//variables
		double				m_dLastReading;
		DateTime			m_dtCurrentDay;
		DateTime			m_dtToday;
		/// <summary>
		/// Upper bound passed to GetNextReading when a reader is advanced past the current day.
		/// </summary>
		DateTime			m_dtEndDate;
		DalleRex.CommonData.DataUnitsType m_dtDataUnits;
		DailyStatistics		m_objCurrentDayInfo;
		ReportInfo			m_objReportInfo;
		RedmondCommPortType m_RedmondPortType; // supports the redmond port

		/// <summary>
		/// One report channel: a site, a description and the logging functions whose readings are
		/// combined into one row per day. Null entries in LoggingFunctions are skipped when readers
		/// are built.
		/// </summary>
		public class ChannelInfo
		{
			public readonly string SiteName;
			public readonly string ChannelDesc;

			public readonly ArrayList LoggingFunctions = new ArrayList();

			public ChannelInfo(string strSiteName, string strChannelDesc)
			{
				SiteName = strSiteName;
				ChannelDesc = strChannelDesc;
			}
		}

		/// <summary>
		/// Report window. Days run from midnight of StartDate for as long as the day start is not
		/// after EndDate, so EndDate's own day is included.
		/// </summary>
		public class ReportInfo
		{
			public readonly DateTime 	StartDate;
			public readonly DateTime	EndDate;

			public readonly ArrayList Channels = new ArrayList();

			public ReportInfo(DateTime dtStartDate, DateTime dtEndDate)
			{
				StartDate	= dtStartDate;
				EndDate		= dtEndDate;
			}
		}

		public DailyStatisticsReport()
		{
			// Starts as InvalidRedmondportType until a caller assigns a port type.
			RedmondPortType = RedmondCommPortType.InvalidRedmondportType;
		} 

		public RedmondCommPortType RedmondPortType
		{
			get { return m_RedmondPortType; }
			set	{ m_RedmondPortType = value; }
		}

		/// <summary>
		/// Returns the reading only when it is valid and dated within [dtCurrentDay, dtCurrentDay +
		/// 1 day); otherwise returns 0.0.
		/// </summary>
		double GetReadingValue(ReadingInfo objReadingInfo, DateTime dtCurrentDay)
		{
		  double dValue = 0.0;

		  //  compare the dates and get the appropriate reading
		  if(objReadingInfo.ReadingDate >= dtCurrentDay && objReadingInfo.ReadingDate < dtCurrentDay.AddDays(1.0))
		  {
			if(objReadingInfo.ValidReading)
			{
			  dValue = objReadingInfo.Reading;
			}
		  }

		  return dValue;
		}

		/// <summary>
		/// Returns the first reader whose logging function has the given readings type, or null. If
		/// two readers share a type, only the first is ever used.
		/// </summary>
		ReadingInfo GetReadingInfo(ArrayList a_arReadingInfo, ReadingsTypeEnum a_enReadingsTypeEnum)
		{
		  foreach (ReadingInfo objReadingInfo in a_arReadingInfo)
		  {
			if (objReadingInfo.CurrentLoggingFunction.ReadingsType.ReadingsTypeEnum == a_enReadingsTypeEnum)
			  return objReadingInfo;
		  }

		  return null;
		}

		/// <summary>
		/// A valid reading is converted to the function's default units and recorded with SetMax.
		/// The reader is then advanced only if that reading lies in the current day. An invalid
		/// reading returns false and leaves the reader where it is.
		/// </summary>
		bool CheckRecordedMinMax(DailyStatistics a_dsCurrent, DateTime dtCurrent, ReadingInfo objReadingInfo)
		{
			bool bRetValue = false;

			if(objReadingInfo.ValidReading)
			{
				DataUnitsEnum enDefaultUnits = DalleRex.CommonData.DataUnitsType.GetDefaultUnits(objReadingInfo.CurrentLoggingFunction);
				a_dsCurrent.SetMax(DalleRex.CommonData.DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.DataUnits.DataUnitsEnum, enDefaultUnits), objReadingInfo.ReadingDate);
				bRetValue = true;
			}

			if(bRetValue == true)
			{
				if(objReadingInfo.ReadingDate >= dtCurrent && objReadingInfo.ReadingDate < dtCurrent.AddDays(1.0))
				{
					//  if we are writing out days, then we need to check the reading start dates
					objReadingInfo.GetNextReading(m_dtEndDate);
				}
			}

			return bRetValue;
		}

		/// <summary>
		/// Applies the Minimum, Maximum, MeterReading and TotalizedVolumeCalculated readers in that
		/// order. Returns true when any of these reader types exists, even if its reading was
		/// invalid or dated outside the day. Each reader is advanced only when its reading lies in
		/// dtCurrent's day, so a reading dated later stays for that later day.
		/// </summary>
		bool CheckRecordedValues(DailyStatistics a_dsCurrent, DateTime dtCurrent, ArrayList arReadingInfo, double a_dLastMeterReading)
		{
			bool	blnRet = false;	//	returns true if one or more readings were found

			ReadingInfo objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.Minimum);
			if(objReadingInfo != null)
			{
				DataUnitsEnum enDefaultUnits = DalleRex.CommonData.DataUnitsType.GetDefaultUnits(objReadingInfo.CurrentLoggingFunction);

				if(objReadingInfo.ValidReading)
				{
					a_dsCurrent.SetMin(DalleRex.CommonData.DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.DataUnits.DataUnitsEnum, enDefaultUnits), objReadingInfo.ReadingDate);
				}
				
				if(objReadingInfo.ReadingDate >= dtCurrent && objReadingInfo.ReadingDate < dtCurrent.AddDays(1.0))
				{
					objReadingInfo.GetNextReading(m_dtEndDate);
				}

				blnRet = true;
			}

			objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.Maximum);
			if(objReadingInfo != null)
			{
				DataUnitsEnum enDefaultUnits = DalleRex.CommonData.DataUnitsType.GetDefaultUnits(objReadingInfo.CurrentLoggingFunction);

				if(objReadingInfo.ValidReading)
				{
					a_dsCurrent.SetMax(DalleRex.CommonData.DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.DataUnits.DataUnitsEnum, enDefaultUnits), objReadingInfo.ReadingDate);
				}
				
				if(objReadingInfo.ReadingDate >= dtCurrent && objReadingInfo.ReadingDate < dtCurrent.AddDays(1.0))
				{
					objReadingInfo.GetNextReading(m_dtEndDate);
				}

				blnRet = true;
			}

			objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.MeterReading);
			if(objReadingInfo != null)
			{
				if(objReadingInfo.ValidReading)
				{
					// Meter readings are kept in cubic meters so that day-to-day differences give
					// a volume in the report's units.
					a_dsCurrent.MeterReading = DalleRex.CommonData.DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.CurrentLoggingFunction.DataUnits, DataUnitsEnum.CubicMeters);
				}

				// Volume is today's meter reading less the previous one, e.g. 1262.5 - 1250.0 =
				// 12.5. Both must be real values; otherwise Volume is left as it was.
				if(LoggingFunction.IsNoValueReading(a_dLastMeterReading) == false && LoggingFunction.IsNoValueReading(a_dsCurrent.MeterReading) == false)
				{
					a_dsCurrent.Volume = a_dsCurrent.MeterReading - a_dLastMeterReading;
				}

				if(objReadingInfo.ReadingDate >= dtCurrent && objReadingInfo.ReadingDate < dtCurrent.AddDays(1.0))
				{
					objReadingInfo.GetNextReading(m_dtEndDate);
				}

				blnRet = true;
			}

			// This runs after the meter reading step, so a valid calculated volume replaces the
			// volume derived from meter readings. It is set only when the function's units are
			// among those convertible to cubic meters.
			objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.TotalizedVolumeCalculated);
			if(objReadingInfo != null)
			{
				if(objReadingInfo.ValidReading)
				{
					DataUnitsType[] arUnits = DalleRex.CommonData.DataUnitsType.GetConvertableUnits(objReadingInfo.CurrentLoggingFunction.Type.LoggingFunctionEnum, DataUnitsEnum.CubicMeters);
					foreach(DataUnitsType dutValue in arUnits)
					{
						if(dutValue.DataUnitsEnum == objReadingInfo.CurrentLoggingFunction.DataUnits.DataUnitsEnum)
						{
							a_dsCurrent.Volume = DalleRex.CommonData.DataUnitsType.ConvertUnits(objReadingInfo.Reading, objReadingInfo.CurrentLoggingFunction.DataUnits.DataUnitsEnum, DataUnitsEnum.CubicMeters);
							break;
						}
					}
				}

				if(objReadingInfo.ReadingDate >= dtCurrent && objReadingInfo.ReadingDate < dtCurrent.AddDays(1.0))
				{
					objReadingInfo.GetNextReading(m_dtEndDate);
				}

				blnRet = true;
			}

			return blnRet;
		}

		/// <summary>
		/// Fills fields still at NO_VALUE from the logging function's own statistics for the day.
		/// Only NO_VALUE fields are touched, so values set by CheckRecordedValues take precedence.
		/// </summary>
		void CheckMissingValues(DailyStatistics a_dsCurrent, DateTime dtCurrent, ArrayList arReadingInfo, double dLastMeterReading, bool a_blnRecordedFound)
		{
		  ReadingInfo objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.Totalized);
		  if(objReadingInfo != null)
		  {
			LoggingFunction objLoggingFunction = objReadingInfo.CurrentLoggingFunction;
			DailyStatistics a_dsTemp = new DailyStatistics(dtCurrent, DataUnitsEnum.CubicMeters);
			a_dsTemp.GetLoggingFunctionStatistics(objLoggingFunction);

			if (objLoggingFunction.Type == LoggingFunctionEnum.Cumulative && a_dsCurrent.Average == LoggingFunction.NO_VALUE)
			{ // Also added for cumulative functions
				a_dsCurrent.Average = a_dsTemp.Average;
			}

			// Added June 14, 2002 to handle the case when there were no recorded min/max or totalized values
			// but we have the minimum or maximum value in the function and it falls within the reporting window
			if(a_dsTemp.MinDate >= dtCurrent && a_dsTemp.MinDate < dtCurrent.AddDays(1.0))
			{
			  if (objLoggingFunction.Type == LoggingFunctionEnum.Cumulative && a_dsCurrent.Volume == LoggingFunction.NO_VALUE)
			  {
				  a_dsCurrent.Volume = a_dsTemp.Volume;
			  }			

			  if(a_dsCurrent.Min == LoggingFunction.NO_VALUE)
			  {
				a_dsCurrent.SetMin(a_dsTemp.Min, a_dsTemp.MinDate);
			  }
			  if(a_dsCurrent.Max == LoggingFunction.NO_VALUE)
			  {
				a_dsCurrent.SetMax(a_dsTemp.Max, a_dsTemp.MaxDate);
			  }
			}
		  
			// When nothing was recorded for the day, the totalized reader moves on from its own
			// reading date plus one day, not from the report end date.
			if(a_blnRecordedFound == false)
			{
			  //  better move to the next totalized reading
			  objReadingInfo.GetNextReading(objReadingInfo.ReadingDate.AddDays(1.0));
			}
		  }
		  else
		  {
			// We can use the date from totalized values
			objReadingInfo = GetReadingInfo(arReadingInfo, ReadingsTypeEnum.TotalizedVolumeCalculated);
			if(objReadingInfo != null)
			{
			  LoggingFunction objLoggingFunction = objReadingInfo.CurrentLoggingFunction;
			  if(objLoggingFunction != null)
			  {
				// Let's assume that there is no min and max
				DailyStatistics a_dsTemp = new DailyStatistics(dtCurrent, DataUnitsEnum.CubicMeters);
				a_dsTemp.GetLoggingFunctionStatistics(objLoggingFunction);

				if (objLoggingFunction.Type == LoggingFunctionEnum.Cumulative && a_dsCurrent.Average == LoggingFunction.NO_VALUE)
				{ // Also added for cumulative functions
					a_dsCurrent.Average = a_dsTemp.Average;
				}
			  }
			}
			if(a_blnRecordedFound == false && objReadingInfo != null)
			{
			  //  better move to the next totalized reading
			  objReadingInfo.GetNextReading(objReadingInfo.ReadingDate.AddDays(1.0));
			}
		  }

		  // Where there are Totalized Volumes
		  // but there are no min & max values (and no meter readings), we should include the Totalized Volume  
		  // in the Meter Reading table.
		  //
		  // What happens here is that we hijack the variables vaguely related to the min and max logging functions
		  // if one is available. We use those to display the data in the report.
		  //

		  bool bContainsMinMax = false;

		  // Any Instantaneous logging function turns on the derivation below.
		  foreach (ReadingInfo dummy in arReadingInfo)
		  {
			if (dummy.CurrentLoggingFunction.Type.LoggingFunctionEnum == LoggingFunctionEnum.Instantaneous)
			{
			  bContainsMinMax = true;
			  break;
			}
		  }

		  if (bContainsMinMax)
		  {
			// Derives the meter reading from the previous one plus the day's volume, e.g. 1250.0 +
			// 12.5 = 1262.5. When this fires, Volume is already set, so the next step cannot also
			// fire; at most one of the two values is derived.
			if (a_dsCurrent.MeterReading == LoggingFunction.NO_VALUE && a_dsCurrent.Volume != LoggingFunction.NO_VALUE && LoggingFunction.IsNoValueReading(dLastMeterReading) == false)
			{ 
			  a_dsCurrent.MeterReading = dLastMeterReading + a_dsCurrent.Volume;
			}

			if (a_dsCurrent.Volume == LoggingFunction.NO_VALUE && a_dsCurrent.MeterReading != LoggingFunction.NO_VALUE && LoggingFunction.IsNoValueReading(dLastMeterReading) == false) // 08/24/2002. Added meter reading to the formula.
			{
			  a_dsCurrent.Volume = a_dsCurrent.MeterReading - dLastMeterReading;
			}
		  }
		}

		/// <summary>
		/// The count covers whole calendar days only when both dates are midnights: the 1st 00:00
		/// to the 3rd 00:00 gives 2 + 1 = 3. TimeSpan.Days truncates, so the 1st 18:00 to the 3rd
		/// 12:00 (1 day 18 h) gives 2.
		/// </summary>
		int GetNumDays()
		{
		  TimeSpan	objTimeSpan;

		  objTimeSpan = m_objReportInfo.EndDate - m_objReportInfo.StartDate;
		  return objTimeSpan.Days + 1;
		}
	}
}
