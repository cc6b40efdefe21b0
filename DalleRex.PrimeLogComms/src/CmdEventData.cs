/*
 * Fetches a block of 8-byte event records from the logger. ReadCommand writes the start position
 * and the requested count from offset 4 and lets Command build the frame. After a successful read
 * reply, Decode parses the position, the count and the records from byte 3 on.
 */
using System;

namespace DalleRex.PrimeLogComms
{
	public class CmdEventData : Command
	{
		private ulong m_ulPos;
		private byte m_bytNumEvents;
		/// <summary>
		/// Holds at most 15 records of 8 bytes each.
		/// </summary>
		private byte[] m_bytData = new byte[8*15];

		public ulong EventPosition
		{
			get
			{
				return m_ulPos;
			}

			set
			{
				m_ulPos= value;
			}
		}
		public byte NumEvents
		{
			get
			{
				return m_bytNumEvents;
			}

			set
			{
				m_bytNumEvents = value;
			}
		}
		public byte[] EventData
		{
			get
			{
				return m_bytData;
			}

			set
			{
				m_bytData = value;
			}
		}
		public CmdEventData() : base(CommandByte.Read_Event_Data,CommandByte.No_Command)
		{
			for (int i = 0; i < (8*15);i++ )m_bytData[i]=0;
			readcommandLength = 8;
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
					int intIndex = 3;

					// The position is read as a 32-bit value at bytes 3–6, and the count is at
					// byte 7.
					m_ulPos = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex+=4;
					m_bytNumEvents=receivebuffer[intIndex++];
					// The count is clamped to what both the buffer and the reply can hold.
					// Example: a 40-byte reply with data starting at index 8 allows (40-8)/8 = 4
					// records, even if the logger reports 10.
					int intMaxEvents = Math.Min(m_bytData.Length / 8, (receivebuffer.Length - intIndex) / 8);
					if (m_bytNumEvents > intMaxEvents)
					{
						m_bytNumEvents = (byte)intMaxEvents;
					}
					for (int i=0; i<m_bytNumEvents; i++)
					{
						for (int j=0;j<8;j++)
						{
							m_bytData[i*8+j] = receivebuffer[intIndex++];
						}
					}
				}
			}

			return enuError;
		}

		internal override byte[] ReadCommand(CmdAddress commandAdd)
		{
			
			
			int intIndex = 4;

			// The position is cast to uint, so only its low 32 bits are sent.
			ULongToByte(ref intIndex, (uint)m_ulPos);
			SetByte(intIndex++,m_bytNumEvents);
			
			return (base.ReadCommand (commandAdd));
		}
	}
}
