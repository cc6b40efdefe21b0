using System;
using DalleRex.CommonData;
using Valmebex.Logger.XiLog.Wmr.DB;

namespace Valmebex.Logger.XiLog.Wmr
{
	/// <summary>
	/// A meter reader's report by SMS, in the 10-bit format (140 bytes): 0xF0, the channel (0 A,
	/// 1 B), the message format, the flow rate units, the start (seconds since 1 January 2000,
	/// 4 bytes), the flow total units, the meter's index at the end (3 bytes, 0xFFFFFF when not
	/// known), then the range and the day's 96 flows of 15 minutes as XiLog reports carry them.
	/// </summary>
	public class _10BitWMRMessageResponseEventArgs : LoggerResponseEventArgs, ILoggerResponseEventArgs
	{
		public static readonly TimeSpan Interval = TimeSpan.FromMinutes(15);

		public int Channel;
		public DateTime StartDateTime, EndDateTime;
		public DataUnitsEnum Units, FlowTotalUnits;
		public MessageFormat.MessageFormatEnum enMessageType;
		public double[] DataValues;
		/// <summary>The meter's reading (its index) at the end of the report; "" when not known.</summary>
		public string MeterNumber = "";

		public _10BitWMRMessageResponseEventArgs(LoggerResponseEventArgs e)
		{
			Init(e);
		}

		bool ILoggerResponseEventArgs.ParseResponse(LoggerResponseEventArgs e, Logger logger)
		{
			byte[] r = e.Response;
			Channel = r[1];
			enMessageType = (MessageFormat.MessageFormatEnum)r[2];
			Units = (DataUnitsEnum)r[3];
			StartDateTime = new DateTime(2000, 1, 1).AddSeconds(BitConverter.ToUInt32(r, 4));
			FlowTotalUnits = (DataUnitsEnum)r[8];
			int index = r[9] | (r[10] << 8) | (r[11] << 16);
			MeterNumber = index == 0xFFFFFF ? "" : index.ToString();
			DataValues = XiLogBaseLogger.DecodeData(r);
			EndDateTime = StartDateTime.AddTicks(Interval.Ticks * DataValues.Length);
			return true;
		}

		void ILoggerResponseEventArgs.Clear()
		{
		}
	}
}
