/*
 * Reads the logger's event-log status. When base.Decode reports no error on a read, Decode takes
 * four consecutive 32-bit values from byte 3 on: the event count, the oldest event, the next event
 * and the current event. No request fields are added beyond what Command builds.
 */
using System;

namespace DalleRex.PrimeLogComms
{
	public class CmdEventStatus : Command
	{
		public CmdEventStatus() : base(CommandByte.Read_Event_Status,CommandByte.No_Command)
		{
		}

		public ulong EventCount
		{
			get
			{
				return m_ulEventCount;
			}
			set
			{
				m_ulEventCount = value;
			}
		}
		public ulong OldestEvent
		{
			get
			{
				return m_ulOldestEvent;
			}
			set
			{
				m_ulOldestEvent = value;
			}
		}
		public ulong NextEvent
		{
			get
			{
				return m_ulNextEvent;
			}
			set
			{
				m_ulNextEvent = value;
			}
		}
		public ulong CurrentEvent
		{
			get
			{
				return m_ulCurrentEvent;
			}
			set
			{
				m_ulCurrentEvent = value;
			}
		}
		public override RxTx.LoggerResponse Decode(byte [] receivebuffer,bool blnRead)
		{
			RxTx.LoggerResponse enuError;
			
			enuError = base.Decode(receivebuffer,blnRead);
			// check for good response
			if (enuError == RxTx.LoggerResponse.RESPONSE_NO_ERROR)
			{
				// make sure was a read command
				if (blnRead)
				{
					// The values sit at bytes 3, 7, 11 and 15. Each is read with BitConverter in
					// the machine's byte order and widened to ulong, so the reply needs at least
					// 19 bytes.
					int intIndex = 3;

					m_ulEventCount = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex += 4;
					m_ulOldestEvent = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex += 4;
					m_ulNextEvent = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex += 4;
					m_ulCurrentEvent = BitConverter.ToUInt32(receivebuffer,intIndex);

				}
			}

			return enuError;
		}
		
		private ulong m_ulEventCount;
		private ulong m_ulOldestEvent;
		private ulong m_ulNextEvent;
		private ulong m_ulCurrentEvent;
	}
}
