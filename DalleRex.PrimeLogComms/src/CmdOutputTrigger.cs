/*
 * Builds the read and set frames for one digital output's trigger settings and unpacks the read
 * reply, on top of the Command base class. ReadCommand and SetCommand both write the output number
 * at byte 4 through SetByte before the base builder finishes the frame, so DigOut must be set
 * first. SetCommand also writes the remaining settings after the output number. Decode lets the
 * base check the reply and unpacks fields only for a good read reply.
 */
using System;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Reads and sets the output alarm for one digital output.
	/// </summary>
	public class CmdOutputTrigger : Command
	{
		public byte DigOut
		{
			get
			{
				return m_bytDigOut;
			}
			set
			{
				m_bytDigOut = value;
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
		public uint VolumeThreshold
		{
			get
			{
				return m_untVolumeThreshold;
			}
			set
			{
				m_untVolumeThreshold = value;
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

		public CmdOutputTrigger() : base(CommandByte.Read_Output_Control_Trigger,CommandByte.Set_Output_Control_Trigger)
		{
			readcommandLength = 4;
			setcommandLength = 23;
			// The field initializer has already created the 4-byte array before this body runs.
			for (int i = 0;i<4;i++)m_bytReserved[i]=0;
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
					// Reply starts at byte 4. Thresholds come in high, high-return, low,
					// low-return order, then alarm, CVR, a 4-byte volume and 4 reserved bytes, 24
					// bytes in all.
					int intIndex = 4;
					// In the reply byte 4 is the trigger, whereas the set frame puts the output
					// number there and the trigger at byte 5.
					m_bytEventTrigger = receivebuffer[intIndex++];
					// BitConverter uses the machine's byte order; tracing the offsets, the high
					// threshold is bytes 5-6, its return 7-8, low 9-10, low return 11-12, alarm
					// 13, CVR 14 and volume 15-18.
					m_untHighThreshold = BitConverter.ToInt16(receivebuffer,intIndex);
					intIndex+=2;
					m_untHighReturn = BitConverter.ToInt16(receivebuffer,intIndex);
					intIndex+=2;
					m_untLowThreshold = BitConverter.ToInt16(receivebuffer,intIndex);
					intIndex+=2;
					m_untLowReturn = BitConverter.ToInt16(receivebuffer,intIndex);
					intIndex+=2;
					m_bytAlarm = receivebuffer[intIndex++];
					m_bytCVR = receivebuffer[intIndex++];
					m_untVolumeThreshold = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex+=4;

					// Reserved bytes start at offset 19, so a reply shorter than 23 bytes makes
					// Array.Copy throw.
					Array.Copy( receivebuffer, intIndex, m_bytReserved, 0, m_bytReserved.Length );
				}
			}
			return enuError;
		}
		internal override byte[] ReadCommand(CmdAddress commandAdd)
		{
			
			
			SetByte(4,m_bytDigOut);
			return (base.ReadCommand(commandAdd));
		}
		
		internal override byte[] SetCommand(CmdAddress commandAdd)
		{
			int intIndex=4;

			SetByte(intIndex++,m_bytDigOut);
			
			SetByte(intIndex++,m_bytEventTrigger);

			// Casting to ushort keeps the bit pattern, so -1 goes out as 0xFFFF; intIndex is
			// passed by ref so each value lands after the last, from high threshold at bytes 6-7
			// through low return at 12-13.
			UIntToByte(ref intIndex, (ushort)m_untHighThreshold);
			UIntToByte(ref intIndex, (ushort)m_untHighReturn);
			UIntToByte(ref intIndex, (ushort)m_untLowThreshold);
			UIntToByte(ref intIndex, (ushort)m_untLowReturn);
			
			SetByte(intIndex++,m_bytAlarm);
			SetByte(intIndex++,m_bytCVR);

			// The volume takes 4 bytes, as in the read frame.
			ULongToByte(ref intIndex, m_untVolumeThreshold);

			// Sends zeros for the reserved bytes whatever Reserved holds.
			for (int i=0;i<4;i++)
			{
				SetByte(intIndex++,0);
			}

			return (base.SetCommand(commandAdd));

		}

		/// <summary>
		/// Clears thresholds, volume and trigger, but not Alarm or Reserved.
		/// </summary>
		public void Init(int a_intCVR,int a_intDigOut)
		{
			// Convert.ToByte throws OverflowException outside 0-255, e.g. for 256; if only
			// a_intDigOut is out of range, CVR has already changed.
			CVR = Convert.ToByte(a_intCVR);
			DigOut = Convert.ToByte(a_intDigOut);
			HighThreshold =  LowThreshold = 0;
			LowReturn = HighReturn = 0;
			VolumeThreshold = 0;
			EventTrigger = 0;

		}

		#region assorted private variables
		private byte m_bytDigOut;
		private byte m_bytEventTrigger;
		private short m_untHighThreshold;
		private short m_untLowThreshold;
		private short m_untHighReturn;
		private short m_untLowReturn;
		private byte m_bytAlarm;
		private byte m_bytCVR;
		private uint m_untVolumeThreshold;
		private byte[] m_bytReserved = new byte[4];
		#endregion
	}
}
