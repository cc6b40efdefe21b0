/*
 * Decodes a 10-bit XiLog report message from a response byte buffer into public fields: report
 * type, channel, measured quantity, units, logging interval, start time, status flags, transmit
 * time and data values. ParseResponse fills the fields from the bytes, and Clear returns most of
 * them to their defaults so one instance can be reused for the next message. Both methods are
 * reachable only through an ILoggerResponseEventArgs reference.
 */
using System;
using DalleRex.CommonLib;
using DalleRex.CommonData;
using Valmebex.Utilities;

namespace Valmebex.Logger.XiLog
{
	public class _10BitReportMessageResponseEventArgs: LoggerResponseEventArgs, ILoggerResponseEventArgs
	{
		public enum _10BitMessageReportType : int
		{
			GenericDataReportMessage = 0xF0, /* 240 */
			DailyFlowDataReportMessage = 0xF1 /* 241 */
		}

		private enum _10BitChannelDescription : int
		{
			Flow = 1,
			Pressure,
			Depth,
			Volume,
			Chlorine,
			Colour,
			Turbidity,
			Temperature,
			Rainfall,
			Conductivity,
			REDOX,
			pH,
			DissolvedOxygen
		}

		public int LoggerChannel;
		public _10BitMessageReportType ReportType;
		public DateTime StartDateTime	=	DateTime.MinValue;
		public TimeSpan Interval = TimeSpan.FromMinutes(15);
		public bool SIMCardChanged;
		public double[] DataValues;
		/// <summary>
		/// Int32.MinValue marks that no flow total has been decoded.
		/// </summary>
		public int FlowTotal = Int32.MinValue;
		public LoggingFunctionEnum LoggingFunction	= LoggingFunctionEnum.LOGGINGFUNCTION_NOTSET;
		public DataUnitsEnum Units = DataUnitsEnum.NG;
		public DataUnitsEnum FlowTotalUnits = DataUnitsEnum.NG;
		public bool RequestResponse;
		public TimeSpan MessageTimeStamp = TimeSpan.FromSeconds(0);  // when the message was transmitted.

		public _10BitReportMessageResponseEventArgs()
		{
		}

		public _10BitReportMessageResponseEventArgs( LoggerResponseEventArgs objLoggerResponseEventArgs )
		{
			Init( objLoggerResponseEventArgs );
		}

		#region ILoggerResponseEventArgs Members


		/// <summary>
		/// Reads the buffer of the passed argument, not this instance's own, and needs at least 12
		/// bytes or indexing throws IndexOutOfRangeException. Byte 0 gives the report type and byte
		/// 1 the channel. A report type outside the two known values skips the switch and leaves
		/// quantity, units and interval as they were.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
		{
			bool retVal = true;

			ReportType = (_10BitMessageReportType)objLoggerResponseEventArgs.Response[0];

			LoggerChannel = objLoggerResponseEventArgs.Response[1];

			// Decode the Report Type depending upon overall Message Type.
			_10BitChannelDescription eChannelDescription;
			int iTypeVal;
			switch (ReportType)
			{
				case _10BitMessageReportType.GenericDataReportMessage:
					// Channel description codes outside 1 to 13 match no case and leave
					// LoggingFunction unchanged.
					eChannelDescription = (_10BitChannelDescription)objLoggerResponseEventArgs.Response[8];
					switch (eChannelDescription)
					{
						case _10BitChannelDescription.Flow:
							LoggingFunction = LoggingFunctionEnum.FLOW;
							break;
						case _10BitChannelDescription.Pressure:
							LoggingFunction = LoggingFunctionEnum.PRESSURE;
							break;
						case _10BitChannelDescription.Depth:
							LoggingFunction = LoggingFunctionEnum.DEPTH;
							break;
						case _10BitChannelDescription.Volume:
							LoggingFunction = LoggingFunctionEnum.VOLUME;
							break;
						case _10BitChannelDescription.Chlorine:
							LoggingFunction = LoggingFunctionEnum.CHLORINE;
							break;
						case _10BitChannelDescription.Colour:
							LoggingFunction = LoggingFunctionEnum.COLOUR;
							break;
						case _10BitChannelDescription.Turbidity:
							LoggingFunction = LoggingFunctionEnum.TURBIDITY;
							break;
						case _10BitChannelDescription.Temperature:
							LoggingFunction = LoggingFunctionEnum.TEMPERATURE;
							break;
						case _10BitChannelDescription.Rainfall:
							LoggingFunction = LoggingFunctionEnum.RAINFALL;
							break;
						case _10BitChannelDescription.Conductivity:
							LoggingFunction = LoggingFunctionEnum.CONDUCTIVITY;
							break;
						case _10BitChannelDescription.REDOX:
							LoggingFunction = LoggingFunctionEnum.OXIDISATIONREDUCTIONPOTENTIAL;
							break;
						case _10BitChannelDescription.pH:
							LoggingFunction = LoggingFunctionEnum.PH;
							break;
						case _10BitChannelDescription.DissolvedOxygen:
							LoggingFunction = LoggingFunctionEnum.DISSOLVEDOXYGEN;
							break;
					}
					Units = (DataUnitsEnum)objLoggerResponseEventArgs.Response[9];

					iTypeVal = objLoggerResponseEventArgs.Response[10];
					// Byte 10 encodes the interval in bands checked from the highest down: 224
					// gives 1 day, 178 gives 30 minutes, 60 gives 30 seconds, 1 to 59 give that
					// many seconds, and 0 falls back to 15 minutes.
					if (iTypeVal >= 0xe0)
					{
						Interval = TimeSpan.FromDays(iTypeVal - 223);
					}
					else if (iTypeVal >= 0xb2)
					{
						Interval = TimeSpan.FromMinutes((iTypeVal - 177) * 30);
					}
					else if (iTypeVal >= 0x3c)
					{
						Interval = TimeSpan.FromSeconds((iTypeVal - 59) * 30);
					}
					else if (iTypeVal >= 0x01)
					{
						Interval = TimeSpan.FromSeconds(iTypeVal);
					}
					else
					{
						Interval = TimeSpan.FromMinutes(15);
					}
					break;

				case _10BitMessageReportType.DailyFlowDataReportMessage:

					int iVal = BitConverterEx.GetBitField(objLoggerResponseEventArgs.Response, 0, 24, false, 8);
					// A value of 0xffffff leaves FlowTotal at its previous value, which is
					// Int32.MinValue after construction or Clear.
					if (iVal != 0xffffff)
					{
						FlowTotal = iVal;
					}
					FlowTotalUnits = DataUnitsEnum.METRESCUBED;
					Units = DataUnitsEnum.LITRESPERSECOND;
					Interval = TimeSpan.FromMinutes(15);
					break;

			}

			DateTime startOfXi101Logging = new DateTime(2000, 1, 1, 0, 0, 0);
			// Bytes 4 to 7 hold a count of seconds from the base time, read in the platform's byte
			// order. One interval is then added, so a count of 0 with a 15-minute interval gives
			// the base time plus 15 minutes.
			StartDateTime = startOfXi101Logging.AddSeconds(BitConverter.ToUInt32(objLoggerResponseEventArgs.Response, 4)).Add(this.Interval);

			int iData = objLoggerResponseEventArgs.Response[11];

			SIMCardChanged = (iData & 0x01) == 0x01;
			RequestResponse = (iData & 0x02) == 0x02;

			// Bytes 2 and 3 give seconds, and flag bit 2 of byte 11 adds 12 hours; e.g. 3600 with
			// that bit set gives 13:00.
			MessageTimeStamp = TimeSpan.FromSeconds(BitConverter.ToUInt16(objLoggerResponseEventArgs.Response, 2)).Add(TimeSpan.FromHours((iData & 0x04) == 0x04 ? 12 : 00));
			
			DataValues = XiLogBaseLogger.DecodeData(objLoggerResponseEventArgs.Response);

			return retVal;
		}

		void ILoggerResponseEventArgs.Clear()
		{
			ReportType = (_10BitMessageReportType)0;
			StartDateTime = DateTime.MinValue;
			DataValues = null;
			FlowTotal = Int32.MinValue;
			LoggingFunction = LoggingFunctionEnum.LOGGINGFUNCTION_NOTSET;
			Units = DataUnitsEnum.NG;
			FlowTotalUnits = DataUnitsEnum.NG;
			SIMCardChanged = false;
			MessageTimeStamp = TimeSpan.FromSeconds(0);
			Interval = TimeSpan.FromMinutes(15);
		}

		#endregion
	}
}
