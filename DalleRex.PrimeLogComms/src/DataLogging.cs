/*
 * Reads, sets, stops and steps through the logger's logging function for one CVR, and converts
 * buffer positions into timestamps. SetCommand writes every setting from offset 4. ReadCommand and
 * ReadNext send only the CVR. Stop and ReadNext briefly swap the command byte and then restore it.
 * Decode parses the settings, then the buffer positions and the logger's current time. TimeOfValue
 * depends on those decoded values, and the owned CmdLogData calls it through its UpdateTime event
 * to stamp DtTm.
 */
using System;

namespace DalleRex.PrimeLogComms
{
	public class DataLogging : Command
	{
		public CmdLogData LoggedData
		{
			get
			{
				return loggedData;
			}
		}
		
		public const int MAX_SAMPLE_INDEX = 27;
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
		public byte SamplePeriod
		{
			get
			{
				return m_bytSamplePeriod;
			}
			set
			{
				m_bytSamplePeriod = value;
			}
		}
		public byte SettlingTime
		{
			get
			{
				return m_bytSettlingTime;
			}
			set
			{
				m_bytSettlingTime = value;
			}
		}
		
		public byte MeasureInt
		{
			get
			{
				return m_bytMeasureInt;
			}
			set
			{
				m_bytMeasureInt = value;
			}
		}
		public byte LogParam
		{
			get
			{
				return m_bytLogParam;
			}
			set
			{
				m_bytLogParam = value;
			}
		}

		public short OverRange
		{
			get
			{
				return m_untOverRange;
			}
			set
			{
				m_untOverRange = value;
			}
		}
		public short UnderRange
		{
			get
			{
				return m_untUnderRange;
			}
			set
			{
				m_untUnderRange = value;
			}
		}

		public uint StartDateTime
		{
			get
			{
				return m_untStartDateTime;
			}
			set
			{
				m_untStartDateTime = value;
			}
		}
		public uint StopDateTime
		{
			get
			{
				return m_untStopDateTime;
			}
			set
			{
				m_untStopDateTime = value;
			}
		}
		public uint ValueCount
		{
			get
			{
				return m_untValueCount;
			}
			set
			{
				m_untValueCount = value;
			}
		}

		public byte AltBandStatus
		{
			get
			{
				return m_bytAltBandStatus;
			}

			set
			{
				m_bytAltBandStatus = value;
			}
		}
		
		public byte AltMeasureInt
		{
			get
			{
				return m_bytAltMeasureInt;
			}

			set
			{
				m_bytAltMeasureInt = value;
			}
		}
		public byte TrigAlt
		{
			get
			{
				return m_bytTrigAlt;
			}

			set
			{
				m_bytTrigAlt = value;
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
		public byte CurrentMeasureInterval
		{
			get
			{
				return m_bytCurrentMeasureint;
			}
			set
			{
				m_bytCurrentMeasureint = value;
			}
		}
		public uint OldestPos
		{
			get
			{
				return m_untOPos;
			}
			set
			{
				m_untOPos = value;
			}
		}
		public uint NextPos
		{
			get
			{
				return m_untNxtPos;
			}
			set
			{
				m_untNxtPos = value;
			}
		}
		public uint CurPos
		{
			get
			{
				return m_untCurPos;
			}
			set
			{
				m_untCurPos = value;
			}
		}
		public uint CurDateTime
		{
			get
			{
				return m_untCurrentDateTime;
			}
			set
			{
				m_untCurrentDateTime = value;
			}
		}

		public DataLogging() : base(CommandByte.Read_Specific_Logging_Function,CommandByte.Set_Logging_Function)
		{
			// Every UpdateTime raised by loggedData gets its DtTm from TimeOfValue, using whatever
			// settings this object last decoded.
			loggedData.UpdateTime +=new CmdLogData.GetTime(loggedData_UpdateTime);
			readcommandLength = 4;
		}

		/// <summary>
		/// Runs on each UpdateTime raised by loggedData and writes the converted time back into
		/// that same object.
		/// </summary>
		private void loggedData_UpdateTime(uint position)
		{
			loggedData.DtTm = TimeOfValue(position);
		}

		/// <summary>
		/// Sets defaults for a new CVR, with over- and under-range at ±32000 and everything else
		/// zero. Convert.ToByte throws OverflowException for a CVR outside 0–255.
		/// </summary>
		public void Init(int a_intCVR)
		{
			m_bytCVR = Convert.ToByte(a_intCVR);
			m_bytSamplePeriod = 0;
			m_bytSettlingTime = 0;
			m_bytMeasureInt = 0;
			m_bytLogParam = 0;
			m_untOverRange = 32000;
			m_untUnderRange = -32000;
			m_untStartDateTime = 0;
			m_untStopDateTime = 0;
			m_untValueCount = 0;
			m_bytAltBandStatus=0;
			m_bytAltMeasureInt=0;
			m_bytTrigAlt= 0;
			m_untHighThreshold = 0;
			m_untLowThreshold = 0;
			m_untHighReturn = 0;
			m_untLowReturn = 0;
		}
		
		/// <summary>
		/// Places only the parameter byte at offset 4 and calls base.SetCommand directly, so the
		/// settings layout of the override is not written. The set command byte is restored
		/// afterwards, so later SetCommand calls send Set_Logging_Function again.
		/// </summary>
		public byte[] Stop(byte a_bytParam, CmdAddress commandAdd)
		{
			m_SetCommand = CommandByte.Stop_Logging_Function;
			SetByte(4,a_bytParam);
			byte[] rBytT = base.SetCommand (commandAdd);
			m_SetCommand = CommandByte.Set_Logging_Function;
			return rBytT;
		}
		internal override byte[] SetCommand(CmdAddress commandAdd) 
		{
			int intIndex = 4;

		
			
			// Fields are written in the same order UpdateLogFunction reads them: five bytes, over
			// and under range, start, stop and count, three alternate-band bytes, then
			// HighThreshold, LowThreshold, HighReturn and LowReturn.
			setcommandLength = 35;
			
			SetByte(intIndex++,m_bytCVR);
			SetByte(intIndex++,m_bytSamplePeriod);
			SetByte(intIndex++,m_bytSettlingTime);
			SetByte(intIndex++,m_bytMeasureInt);
			SetByte(intIndex++,m_bytLogParam);

			// Signed values are cast to ushort, so a negative range keeps its two's-complement
			// bits.
			UIntToByte(ref intIndex,(ushort)m_untOverRange);
			UIntToByte(ref intIndex,(ushort)m_untUnderRange);

			ULongToByte(ref intIndex,m_untStartDateTime);
			ULongToByte(ref intIndex,m_untStopDateTime);
			ULongToByte(ref intIndex,m_untValueCount);

			SetByte(intIndex++,m_bytAltBandStatus);
			SetByte(intIndex++,m_bytAltMeasureInt);
			SetByte(intIndex++,m_bytTrigAlt);

			UIntToByte(ref intIndex, (ushort)m_untHighThreshold);
			UIntToByte(ref intIndex, (ushort)m_untLowThreshold);
			UIntToByte(ref intIndex, (ushort)m_untHighReturn);
			UIntToByte(ref intIndex, (ushort)m_untLowReturn);
			return base.SetCommand(commandAdd);
		}
		internal override byte[] ReadCommand(CmdAddress commandAdd)
		{
			
			// Read requests reset the shared buffer first and then place only the CVR at offset 4.
			ResetBuffer();
			SetByte(4,m_bytCVR);
			return (base.ReadCommand(commandAdd));
		}
		/// <summary>
		/// Builds the same frame as ReadCommand but with the Read_Next command byte. The byte is
		/// then put back, so a later ReadCommand sends Read_Specific again.
		/// </summary>
		public byte[] ReadNext(CmdAddress commandAdd)
		{
			ResetBuffer();						
			m_ReadCommand = CommandByte.Read_Next_Logging_Function;
			SetByte(4,m_bytCVR);
			byte[] rBytT = base.ReadCommand(commandAdd);
			
			m_ReadCommand = CommandByte.Read_Specific_Logging_Function;
			return rBytT;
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
					// The settings occupy bytes 3–34. They are followed by the current measure
					// interval at 35, the oldest, next and current positions at 36–47, and the
					// current time at 48–51. A reply therefore needs at least 52 bytes.
					int intIndex = 3;

					UpdateLogFunction(ref intIndex, receivebuffer);

					m_bytCurrentMeasureint = receivebuffer[intIndex++];

					m_untOPos = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex+=4;
					m_untNxtPos = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex+=4;
					m_untCurPos = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex+=4;
					m_untCurrentDateTime = BitConverter.ToUInt32(receivebuffer,intIndex);
					intIndex+=4;

				}
			}

			return enuError;
		}
		/// <summary>
		/// Reads the 32 bytes of settings (5 single bytes, 2 shorts, 3 uints, 3 bytes and 4 shorts)
		/// and advances the caller's index past them.
		/// </summary>
		private void UpdateLogFunction(ref int a_intRxIndex,byte [] receivebuffer)
		{
			m_bytCVR = receivebuffer[a_intRxIndex++];
			m_bytSamplePeriod = receivebuffer[a_intRxIndex++];
			m_bytSettlingTime = receivebuffer[a_intRxIndex++];
			m_bytMeasureInt = receivebuffer[a_intRxIndex++];
			m_bytLogParam = receivebuffer[a_intRxIndex++];
			m_untOverRange = BitConverter.ToInt16(receivebuffer,a_intRxIndex);
			a_intRxIndex += 2;
			m_untUnderRange = BitConverter.ToInt16(receivebuffer,a_intRxIndex);
			a_intRxIndex += 2;
			m_untStartDateTime = BitConverter.ToUInt32(receivebuffer, a_intRxIndex);
			a_intRxIndex += 4;
			m_untStopDateTime  = BitConverter.ToUInt32(receivebuffer, a_intRxIndex);
			a_intRxIndex += 4;
			m_untValueCount    = BitConverter.ToUInt32(receivebuffer, a_intRxIndex);
			a_intRxIndex += 4;
			m_bytAltBandStatus = receivebuffer[a_intRxIndex++];
			m_bytAltMeasureInt = receivebuffer[a_intRxIndex++];
			m_bytTrigAlt = receivebuffer[a_intRxIndex++];
			m_untHighThreshold = BitConverter.ToInt16(receivebuffer, a_intRxIndex);
			a_intRxIndex += 2;
			m_untLowThreshold = BitConverter.ToInt16(receivebuffer, a_intRxIndex);
			a_intRxIndex += 2;
			m_untHighReturn = BitConverter.ToInt16(receivebuffer, a_intRxIndex);
			a_intRxIndex += 2;
			m_untLowReturn = BitConverter.ToInt16(receivebuffer, a_intRxIndex);
			a_intRxIndex += 2;
		}

		/// <summary>
		/// Returns 0 when bit 0x10 of LogParam is set or when the measure interval is 0 seconds.
		/// Otherwise it counts Num positions back from CurPos and takes the reference time: the
		/// current time, or the stop time minus one interval for a finished single run. It rounds
		/// that down to the interval and steps back (Num-1) intervals. Example: CurPos 10, pos 8
		/// gives Num 2. With a 60 s interval and a current time of 1000 s, that is rounded to 960
		/// and then 960 - 60 = 900.
		/// </summary>
		public uint TimeOfValue(uint pos)
		{
			uint CurJul;
			
			if (Convert.ToBoolean((m_bytLogParam & 0x10)))
			{
				return 0;
			}
			else
			{
				
				uint TmJul;
				uint Num;
				
				// count back from the current position all the way round the buffer
				if (pos > m_untCurPos)
				{
					// Handles wrap-around in the circular buffer. Example: ValueCount 100, CurPos
					// 5 and pos 98 give Num = 105 - 98 = 7.
					Num = (m_untValueCount + m_untCurPos) - pos;
				}
				else
				{
					Num = m_untCurPos - pos;
				}
				uint MesIntSecs;
				// An interval index past the table uses entry 0, which is 0 seconds. Index 0
				// itself does the same, and no time can be worked out, so 0 is returned.
				if (m_bytMeasureInt >= m_ulMesIntSeconds.Length) 
					MesIntSecs = m_ulMesIntSeconds[0];
				else
					MesIntSecs = m_ulMesIntSeconds[m_bytMeasureInt];
				if (MesIntSecs == 0)
					return 0;
				
				
				// Both times are converted to plain seconds so they can be compared and the
				// interval arithmetic can be applied.
				CurJul = ConvertDtToJul(m_untStopDateTime);

				TmJul = ConvertDtToJul(m_untCurrentDateTime);

				//find next measurement and 
				//check to see if function is ongoing

				if (((m_bytLogParam & 0x7)==1) && (TmJul>CurJul)) //only if on /single/ and complete
				{
					// This applies when the low three bits of LogParam equal 1 and the current
					// time is past the stop time. The stop time minus one interval then replaces
					// the current time as the reference.
					TmJul = CurJul - MesIntSecs;
				}
				// get the rounding right for the interval

				TmJul = TmJul - TmJul % MesIntSecs; //round down to measure interval

				// The modulo step on the line above aligns the reference to a whole interval, for
				// example 1000 s to 960 s at 60 s. From there, position CurPos-1 maps to that
				// value and each earlier position is one interval back.
				TmJul = TmJul - ((Num-1) * MesIntSecs);// count back to the specified position
				
				return ConvertJulToDt(TmJul);
			}
		}

		/// <summary>
		/// The packed date-time keeps a day count in the upper 15 bits and the seconds of the day
		/// in the low 17 bits. The method returns days*86400 + seconds. Example: (2&lt;&lt;17)|3600
		/// gives 2*86400 + 3600 = 176400. Even the largest day count, 32767, times 86400 still fits
		/// in a uint.
		/// </summary>
		private uint ConvertDtToJul(uint a_untDateTime)
		{
			uint i;
			uint untDay;
			untDay = (a_untDateTime & 0xFFFE0000)>>17;
			i = untDay*86400;

			i = i + (a_untDateTime & 0x0001FFFF);
			return i;
		}
		/// <summary>
		/// This is the inverse of ConvertDtToJul. For example, 176400 / 86400 = 2 days with 3600
		/// seconds left over, which repacks as (2&lt;&lt;17)|3600.
		/// </summary>
		private uint ConvertJulToDt(uint a_untDateTime)
		{
			uint i;
			uint k;
			i = (a_untDateTime / 86400);
			k = a_untDateTime - (i * 86400);
			i = ((i << 17) | k) ;
			return i;
		}
		#region Assorted Variables
		private byte m_bytCVR;
		private byte m_bytSamplePeriod;
		private byte m_bytSettlingTime;
		private byte m_bytMeasureInt;
		private byte m_bytLogParam;
		private short m_untOverRange;
		private short m_untUnderRange;
		private uint m_untStartDateTime;
		private uint m_untStopDateTime;
		private uint m_untValueCount;
		private byte m_bytAltBandStatus;
		private byte m_bytAltMeasureInt;
		private byte m_bytTrigAlt;
		private short m_untHighThreshold;
		private short m_untLowThreshold;
		private short m_untHighReturn;
		private short m_untLowReturn;
		private byte m_bytCurrentMeasureint ;
		private uint m_untOPos;
		private uint m_untNxtPos;
		private uint m_untCurPos;
		private uint m_untCurrentDateTime;
		/// <summary>
		/// Seconds for each measure-interval code, indexed by MeasureInt for codes 0–25. Entry 0 is
		/// 0, which TimeOfValue treats as having no time.
		/// </summary>
		private uint[] m_ulMesIntSeconds = new uint [] 
		{0,		1,		2,	    3,	     4,
			 5,	    10, 	15,		 20,	  30,
			 60,	120,	180,	240,	 300,
			 600,	900,	1200,	1800,	 3600,
			 7200,	10800,	14400,	 21600,	  43200,
			 86400							};
		#endregion
		/// <summary>
		/// This object is owned by this instance. The constructor wires its UpdateTime event, so
		/// DtTm reflects this object's decoded state.
		/// </summary>
		private CmdLogData loggedData = new CmdLogData();
	}
}
