/*
 * Decodes an 11-bit XiLog report message made of an 8-byte header followed by 96 packed 11-bit
 * samples. ParseResponse copies the header and reads report type, start time, channel, transmit
 * hour, SIM flag and a shared exponent and offset from it. It then fills quantity, units,
 * interval, flow total or pressure range according to the report type. Finally it unpacks and
 * scales the samples with the same exponent and offset. Clear resets every public field so an
 * instance can be reused.
 */
using System;
using DalleRex.CommonLib;
using DalleRex.CommonData;
using Valmebex.Utilities;

namespace Valmebex.Logger.XiLog
{
	public class _11BitReportMessageResponseEventArgs : LoggerResponseEventArgs, ILoggerResponseEventArgs
	{
		public enum LoggerChannelEnum : int
		{
			DigitalChannel1 = 0,
			AnalogueChannel1,
			DigitalChannel2,
			AnalogueChannel2,
			/// <summary>
			/// The same channels by number, as the serial readback files them.
			/// </summary>
			Channel0 = DigitalChannel1,
			Channel1 = AnalogueChannel1,
			Channel2 = DigitalChannel2,
			Channel3 = AnalogueChannel2
		}

		public enum _11BitMessageReportType : int
		{
			ProprietaryMessage = 0,     /** Messages in this format are for propietary use by specific users or vendors  */
			Channel1DailyMessage = 1,   /** Scheduled transmission of daily logger data. This is the standard message type for daily logging of environmental variables and binary values */
			ASCIITextMessage = 2,
			Channel1DailyFlowMessage = 3, /** As MessageType 2 but for flow or water meter data */
			Channel1DailyPressureMessage = 4,   /** As MessageType 2 but for pressure data*/
			Channel1FlowResponse = 5, /**A response to a logger command for Channel 1 ASCII flow meter data*/
			Channel1PressureResponse = 6, /**A response to a logger command for Channel 1 ASCII pressure data*/
			Channel1ResponseMessage = 7,    /**A response to a logger command for Channel 1 generic sensor data*/
			Channel2DailyMessage = 8,   /** THIS CONFLICTS WITH SMS101 */
			Channel2ResponseMessage = 9,    /**A response to a logger command for Channel 2 generic sensor data*/
			ASCIITextMessage2 = 10,
			Channel2DailyFlowMessage = 11,   /** As MessageType 2 but for flow or water meter data */
			Channel2DailyPressureMessage = 12,  /** As MessageType 2 but for pressure data*/
			Channel2FlowResponse = 13,   /**A response to a logger command for Channel 2 ASCII flow meter data*/
			Channel2PressureResponse = 14, /**A response to a logger command for Channel 2 ASCII pressure data*/
			ExtendedMessageCode = 15
		}

		/// <summary>
		/// Needs a Response of at least 140 bytes: 8 for the header and 132 for 96 samples of 11
		/// bits each; a shorter buffer throws from Array.Copy or from indexing. Report types that
		/// match no case below (proprietary, text and extended codes) leave LoggingFunction, Units
		/// and Interval as they were.
		/// </summary>
		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs objLoggerResponseEventArgs, Logger objLogger)
		{
			bool retVal = true;
			byte[] arHeaderBuffer	=	GetHeaderBytes( objLoggerResponseEventArgs.Response );
			ReportType	=	(_11BitMessageReportType)BitConverterEx.GetBitField(arHeaderBuffer, 4, 4, false, 0);
			StartDateTime	=	DecodeDateTime( arHeaderBuffer );
			LoggerChannel = LookupChannelNumber(ReportType);
			
			// The transmit hour field becomes a TimeSpan of that many hours.
			MessageTimeStamp = TimeSpan.FromHours(BitConverterEx.GetBitField(arHeaderBuffer, 10, 5, false, 1));
			
			SIMCardChanged	=	BitConverterEx.GetBitField( arHeaderBuffer, 15, 1, false, 1 ) == 1;

			// The exponent and offset are read for every report type and applied both to the
			// samples and to pressure min and max. The offset field is doubled, so a field of 5
			// gives 10.
			int iAlternateExponent = BitConverterEx.GetBitField(arHeaderBuffer, 0, 5, true, 3);
			int iAlternateOffset = BitConverterEx.GetBitField(arHeaderBuffer, 5, 11, true, 3) * 2;

			switch (ReportType)
			{
				case _11BitMessageReportType.Channel1DailyMessage:
				case _11BitMessageReportType.Channel1ResponseMessage:
				case _11BitMessageReportType.Channel2DailyMessage:
				case _11BitMessageReportType.Channel2ResponseMessage:

					LoggingFunction = (LoggingFunctionEnum)BitConverterEx.GetBitField(arHeaderBuffer, 0, 8, false, 5);
					Units = (DataUnitsEnum)BitConverterEx.GetBitField(arHeaderBuffer, 0, 8, false, 6);

					int iVPR = BitConverterEx.GetBitField(arHeaderBuffer, 0, 8, false, 7);
					// A zero minutes-per-sample field falls back to 15 minutes; otherwise, e.g.,
					// 60 gives one hour.
					if (iVPR == 0)
					{
						Interval = TimeSpan.FromMinutes(15);
					}
					else
					{
						Interval = TimeSpan.FromMinutes(iVPR);
					}

					// Generic reports set no pressure range, and NaN marks both bounds as absent.
					this.PressureMin = double.NaN;
					this.PressureMax = double.NaN;

					break;
				// Flow and pressure reports leave Interval as it was, which is 15 minutes after
				// construction or Clear.
				case _11BitMessageReportType.Channel1DailyFlowMessage:
				case _11BitMessageReportType.Channel1FlowResponse:
				case _11BitMessageReportType.Channel2DailyFlowMessage:
				case _11BitMessageReportType.Channel2FlowResponse:

					LoggingFunction = DalleRex.CommonData.LoggingFunctionEnum.FLOW;
					Units = DalleRex.CommonData.DataUnitsEnum.LITRESPERSECOND;
					this.FlowTotal = BitConverterEx.GetBitField(arHeaderBuffer, 0, 24, false, 5);
					this.FlowTotalUnits = DalleRex.CommonData.DataUnitsEnum.METRESCUBED;

					break;

				case _11BitMessageReportType.Channel1DailyPressureMessage:
				case _11BitMessageReportType.Channel1PressureResponse:
				case _11BitMessageReportType.Channel2DailyPressureMessage:
				case _11BitMessageReportType.Channel2PressureResponse:

					this.LoggingFunction = LoggingFunctionEnum.PRESSURE;
					this.Units = DataUnitsEnum.KPA;

					this.PressureMin = this.GetMinPressure(arHeaderBuffer, iAlternateExponent, iAlternateOffset);
					this.PressureMax = this.GetMaxPressure(arHeaderBuffer, iAlternateExponent, iAlternateOffset);
					this.MinMaxPressureUnits = DataUnitsEnum.KPA;

					break;

			}
			
			ushort[] arUShortBuffer	=	GetDataBytes( objLoggerResponseEventArgs.Response, arHeaderBuffer );
			DataValues	=	CalculateDailyReportValues( arUShortBuffer, iAlternateExponent, iAlternateOffset );
			
			// A SECOND unit code is replaced with the enum's zero value after the samples have
			// been scaled.
			if (this.Units == DataUnitsEnum.SECOND)
			{
				this.Units = default(DataUnitsEnum);
			}
			return retVal;
		}

		void ILoggerResponseEventArgs.Clear()
		{
			ReportType		=	_11BitMessageReportType.ProprietaryMessage;
			LoggerChannel = LoggerChannelEnum.DigitalChannel1;
			StartDateTime	=	DateTime.MinValue;
			DataValues		=	null;
			FlowTotal		=	int.MinValue;
			this.PressureMin = this.PressureMax = double.NaN;
			LoggingFunction = LoggingFunctionEnum.LOGGINGFUNCTION_NOTSET;
			Units			=	DataUnitsEnum.NG;
			SIMCardChanged	=	false;
			MessageTimeStamp = TimeSpan.FromSeconds(0);
			Interval = TimeSpan.FromMinutes(15);
			FlowTotalUnits = DataUnitsEnum.NG;
			MinMaxPressureUnits = DataUnitsEnum.Unspecified;
		}

		public _11BitReportMessageResponseEventArgs()
		{
		}

		public _11BitReportMessageResponseEventArgs( LoggerResponseEventArgs objLoggerResponseEventArgs )
		{
			Init( objLoggerResponseEventArgs );
		}

		public LoggerChannelEnum LoggerChannel;
		public _11BitMessageReportType ReportType;
		public DateTime StartDateTime	=	DateTime.MinValue;
		public TimeSpan Interval = TimeSpan.FromMinutes(15);
		public bool SIMCardChanged;
		public double[] DataValues;
		/// <summary>
		/// Int32.MinValue marks that no flow total has been decoded.
		/// </summary>
		public int FlowTotal = Int32.MinValue;
		/// <summary>
		/// NaN marks a pressure bound that was not decoded, while NO_VALUE marks an all-ones field
		/// in a pressure report.
		/// </summary>
		public double PressureMin = double.NaN, PressureMax = double.NaN;
		public LoggingFunctionEnum LoggingFunction	= LoggingFunctionEnum.LOGGINGFUNCTION_NOTSET;
		public DataUnitsEnum Units = DataUnitsEnum.NG;
		public DataUnitsEnum FlowTotalUnits = DataUnitsEnum.NG;
		/// <summary>Unspecified while the report carries no daily minimum and maximum.</summary>
		public DataUnitsEnum MinMaxPressureUnits = DataUnitsEnum.Unspecified;
		public TimeSpan MessageTimeStamp = TimeSpan.FromSeconds(0);  // when the message was transmitted.

		#region Private Helper Functions

		/// <summary>
		/// Copies the first 8 bytes as the header; Array.Copy throws if the buffer is null or
		/// shorter than 8 bytes.
		/// </summary>
		private byte[] GetHeaderBytes( byte[] arBuffer )
		{
			byte[] arHeaderBytes	=	new byte[8];
			Array.Copy( arBuffer, 0, arHeaderBytes, 0, arHeaderBytes.Length );
			return arHeaderBytes;
		}

		/// <summary>
		/// Unpacks 96 samples of 11 bits each from the bytes after the header, reading each byte
		/// from its most significant bit down. A null or empty buffer gives 96 zeros.
		/// </summary>
		private ushort[] GetDataBytes( byte[] arBuffer, byte[] arHeaderBuffer )
		{
			//This algorithm is taken from the XiLog 101 and 501 documentation.
			int iBitShift				=	7;
			// Counting down from 10 to 0 gives 11 bits per sample before the pointer moves on;
			// e.g. bits 1,0,0,0,0,0,0,0,0,0,1 give 0x401.
			int iNumberOfBitsProcessed	=	10;
			int iBitCount				=	0;
			ushort[] arUShortBlocks		=	new ushort[96];
			int iUshortBlockPointer		=	0;
			int iStartBytePointer		=	arHeaderBuffer.Length;
			arUShortBlocks[iUshortBlockPointer]	=	0;
			if ( arBuffer != null && arBuffer.Length > 0 )
			{
				for ( int i = 0; i < arUShortBlocks.Length * 11; i++ )
				{
					arUShortBlocks[iUshortBlockPointer]	=	(ushort)( ( arUShortBlocks[iUshortBlockPointer] << 1 ) | ( ( arBuffer[iStartBytePointer] & ( 1 << iBitShift ) ) == 0 ? 0 : 1 ) );
					if ( iNumberOfBitsProcessed == 0 )
					{
						iNumberOfBitsProcessed	=	10;
						iUshortBlockPointer++;
						// The last sample moves the pointer to 96, so this guard stops a write
						// past the array.
						if ( iUshortBlockPointer < arUShortBlocks.Length )
						{
							arUShortBlocks[iUshortBlockPointer]	=	0;
						}
						iBitCount++;
					}
					else
					{
						iNumberOfBitsProcessed--;
					}
					if ( iBitShift == 0 )
					{
						iBitShift	=	7;
						iStartBytePointer++;
					}
					else
					{
						iBitShift--;
					}
				}
			}

			return arUShortBlocks;
		}

		/// <summary>
		/// Builds the report start from header fields: a 5-bit day made of two upper and three
		/// lower bits, the month from the low nibble of byte 0 and the hour from the low 5 bits of
		/// byte 1, with minutes set to zero. The year comes from the local clock, and a month later
		/// than the current month is taken as last year's; e.g. month 11 read in February gives
		/// last November. A month of 0 or above 12, a day of 0 or too large, or an hour above 23
		/// makes the DateTime constructor throw.
		/// </summary>
		private DateTime DecodeDateTime( byte[] arHeaderBuffer )
		{
			DateTime dtThisMonth	=	DateTime.Now;
			ushort iDayUpper		=	(ushort)( BitConverterEx.GetBitField( arHeaderBuffer, 0, 2, false, 2 ) << 3);
			ushort iDayLower		=	(ushort)BitConverterEx.GetBitField( arHeaderBuffer, 5, 3, false, 1 );
			ushort iDay				=	(ushort)( iDayUpper | iDayLower );
			ushort iMonth			=	(ushort)( arHeaderBuffer[0] & 0x0F );
			int iYear				=	iMonth > (ushort)dtThisMonth.Month ? dtThisMonth.Year - 1  :  dtThisMonth.Year;
			ushort iHour			=	(ushort)( arHeaderBuffer[1] & 0x1F );
			return new DateTime( iYear, iMonth, iDay, iHour, 0, 0 );
		}

		/// <summary>
		/// Each sample becomes (raw + offset) times 2 to the exponent, and the all-ones code 0x7ff
		/// maps to NO_VALUE; e.g. raw 100, offset 20 and exponent -2 give 30.
		/// </summary>
		private double[] CalculateDailyReportValues( ushort[] arDataBuffer, int iBlockExponent, int iBlockOffset )
		{
			double[] arValues	=	new double[arDataBuffer.Length];
			for ( int i = 0; i < arDataBuffer.Length; i++ )
			{
				if ( arDataBuffer[i] == 0x7ff )
				{
					arValues[i]	=	DalleRex.CommonData.LoggingFunction.NO_VALUE;
				}
				else
				{
					arValues[i]	=	(float)( arDataBuffer[i] + iBlockOffset ) * Math.Pow( 2, iBlockExponent );
				}
			}

			return arValues;
		}

		/// <summary>
		/// Takes 12 bits from byte 5 and the high nibble of byte 6 and sign-extends them when bit
		/// 11 is set; e.g. 0xffe becomes -2, which with offset 10 and exponent 1 gives 16. All-ones
		/// 0xfff means no value.
		/// </summary>
		private double GetMinPressure( byte[] arHeaderBuffer, int iBlockExponent, int iBlockOffset )
		{
			ushort usMinPressure = (ushort)( ( arHeaderBuffer[5] << 4 ) | ( arHeaderBuffer[6] >> 4 ) );
			int iMinPressure = usMinPressure & 0x7ff;
			if ( ( usMinPressure & ( 1 << 11 ) ) == ( 1 << 11 ) )
			{
				usMinPressure = (ushort)( iMinPressure | 0xf800 );
			}

			if ( ( usMinPressure & 0xfff ) != 0xfff )
			{
				return (float)( ( (Int16)usMinPressure + iBlockOffset ) * Math.Pow( 2, iBlockExponent ) );
			}

			return DalleRex.CommonData.LoggingFunction.NO_VALUE;
		}

		/// <summary>
		/// Takes 12 unsigned bits from the low nibble of byte 6 and from byte 7. A value of 0xfff
		/// means no value; otherwise, e.g., 0x100 with offset 0 and exponent 0 gives 256.
		/// </summary>
		private double GetMaxPressure( byte[] arHeaderBuffer, int iBlockExponent, int iBlockOffset )
		{
			ushort usMaxPressure = (ushort)( ( ( arHeaderBuffer[6] & 0x0f ) << 8 ) | arHeaderBuffer[7] );
			if ( usMaxPressure != 0xfff )
			{
				return (float)( ( usMaxPressure + iBlockOffset ) * Math.Pow( 2, iBlockExponent ) );
			}
			
			return DalleRex.CommonData.LoggingFunction.NO_VALUE;
		}

		/// <summary>
		/// Flow reports map to the digital channel, and generic or pressure reports to the analogue
		/// channel, of channel 1 or 2. Any other type falls back to DigitalChannel1.
		/// </summary>
		private LoggerChannelEnum LookupChannelNumber(_11BitMessageReportType eReportType)
		{
			LoggerChannelEnum retVal;
			switch (eReportType)
			{
				case _11BitMessageReportType.Channel1DailyFlowMessage:
				case _11BitMessageReportType.Channel1FlowResponse:
					retVal = LoggerChannelEnum.DigitalChannel1;
					break;
				case _11BitMessageReportType.Channel1DailyMessage:
				case _11BitMessageReportType.Channel1DailyPressureMessage:
				case _11BitMessageReportType.Channel1PressureResponse:
				case _11BitMessageReportType.Channel1ResponseMessage:
					retVal = LoggerChannelEnum.AnalogueChannel1;
					break;
				case _11BitMessageReportType.Channel2DailyFlowMessage:
				case _11BitMessageReportType.Channel2FlowResponse:
					retVal = LoggerChannelEnum.DigitalChannel2;
					break;
				case _11BitMessageReportType.Channel2DailyMessage:
				case _11BitMessageReportType.Channel2ResponseMessage:
				case _11BitMessageReportType.Channel2DailyPressureMessage:
				case _11BitMessageReportType.Channel2PressureResponse:
					retVal = LoggerChannelEnum.AnalogueChannel2;
					break;
				default:
					retVal = LoggerChannelEnum.DigitalChannel1;
					break;
			}
			return retVal;
		}

		#endregion

	}
}
