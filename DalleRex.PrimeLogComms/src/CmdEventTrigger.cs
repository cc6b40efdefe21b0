/*
 * Reads and sets the event-trigger settings for one CVR. ReadCommand sends only the CVR at offset
 * 4. SetCommand writes the CVR, the trigger byte, four 16-bit limits, the alarm byte and the eight
 * reserved bytes from offset 4 before Command builds the frame. Decode fills the same fields from
 * a successful read reply. ResetObject selects a CVR and zeroes the settings between uses.
 */
using System;

namespace DalleRex.PrimeLogComms {
	public class CmdEventTrigger : Command
	{
		public byte CVR
		{
			get
			{
				return m_bytCVR;
			}
			set
			{
				m_bytCVR = value;
			}
		}
		public byte EventTrigger
		{
			get
			{
				return m_bytEventTrigger;
			}
			set
			{
				m_bytEventTrigger = value;
			}
		}
		public short HighThreshold
		{
			get
			{
				return m_untHighThreshold;
			}
			set
			{
				m_untHighThreshold = value;
			}
		}
		public short LowThreshold
		{
			get
			{
				return m_untLowThreshold;
			}
			set
			{
				m_untLowThreshold = value;
			}
		}
		public short HighReturn
		{
			get
			{
				return m_untHighReturn;
			}
			set
			{
				m_untHighReturn = value;
			}
		}
		public short LowReturn
		{
			get
			{
				return m_untLowReturn;
			}
			set
			{
				m_untLowReturn = value;
			}
		}
		public byte Alarm
		{
			get
			{
				return m_bytAlarm;
			}
			set
			{
				m_bytAlarm = value;
			}
		}

		public byte[] Reserved
		{
			get
			{
				return m_bytReserved;
			}
			set
			{
				m_bytReserved = value;
			}

		}

		public CmdEventTrigger() : base(CommandByte.Read_Event_Trigger,CommandByte.Set_Event_Trigger)
		{
			readcommandLength = 4;
			setcommandLength = 22;
			// The reserved array is already zero after construction; this loop just sets it
			// explicitly.
			for (int i = 0;i<8;i++)m_bytReserved[i]=0;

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
					// Unlike the other commands, parsing starts at offset 4. The trigger byte is
					// at 4, the limits at 5–12, the alarm at 13 and the reserved bytes at 14–21. A
					// reply shorter than 22 bytes therefore makes BitConverter or Array.Copy
					// throw.
					int intIndex = 4;

					m_bytEventTrigger = receivebuffer[intIndex++];
					m_untHighThreshold = BitConverter.ToInt16(receivebuffer,intIndex);
					intIndex+=2;
					m_untHighReturn = BitConverter.ToInt16(receivebuffer,intIndex);
					intIndex+=2;
					m_untLowThreshold = BitConverter.ToInt16(receivebuffer,intIndex);
					intIndex+=2;
					m_untLowReturn = BitConverter.ToInt16(receivebuffer,intIndex);
					intIndex+=2;
					m_bytAlarm = receivebuffer[intIndex++];
					Array.Copy( receivebuffer, intIndex, m_bytReserved, 0, m_bytReserved.Length );

				}
			}

			return enuError;
		}

		internal override byte[] ReadCommand(CmdAddress commandAdd)
		{
			
			
			// A read request carries only the CVR.
			SetByte(4,m_bytCVR);
			return (base.ReadCommand(commandAdd));
		}
		
		internal override byte[] SetCommand(CmdAddress commandAdd)
		{
			int intIndex=4;

			SetByte(intIndex++,m_bytCVR);
			
			SetByte(intIndex++,m_bytEventTrigger);

			// The signed limits are cast to ushort, so negative values keep their two's-complement
			// bits. The order High, HighReturn, Low, LowReturn matches the order Decode reads them
			// in.
			UIntToByte(ref intIndex, (ushort)m_untHighThreshold);
			UIntToByte(ref intIndex, (ushort)m_untHighReturn);
			UIntToByte(ref intIndex, (ushort)m_untLowThreshold);
			UIntToByte(ref intIndex, (ushort)m_untLowReturn);
			
			SetByte(intIndex++,m_bytAlarm);

			// All eight reserved bytes are sent as held, whether they came from a read or from the
			// Reserved setter.
			for (int i=0;i<m_bytReserved.Length;i++)
			{
				SetByte(intIndex++,m_bytReserved[i]);
			}

			return (base.SetCommand(commandAdd));

		}
		/// <summary>
		/// Clears the thresholds, alarm and trigger, and sets the CVR. The reserved bytes keep
		/// their values.
		/// </summary>
		public void ResetObject(byte a_bytValue)
		{
			m_bytCVR = a_bytValue;
			m_untHighThreshold = m_untLowThreshold = 0;
			m_untHighReturn = m_untLowReturn = 0;
			m_bytAlarm = 0;
			m_bytEventTrigger = 0;
		}
		private byte m_bytCVR;
		private byte m_bytEventTrigger;
		private short m_untHighThreshold;
		private short m_untLowThreshold;
		private short m_untHighReturn;
		private short m_untLowReturn;
		private byte m_bytAlarm;
		private byte[] m_bytReserved = new byte[8];

	}
}
