/*
 * Holds the logger's GSM standby and schedule configuration and converts it to and from the byte
 * layouts of the read and set GSM configuration commands. Decode lets the base Command check the
 * reply first, then unpacks fields from a read reply starting at offset 3. SetCommand packs the
 * same fields from offset 4 through SetByte, records the length and hands off to the base.
 * Multi-byte values go through BitConverter, so their byte order is that of the running machine.
 */
using System;
using System.Text;

namespace DalleRex.PrimeLogComms
{
    /// <summary>
    /// GSM standby and schedule settings; reads and writes use the same field order: mode, standby
    /// start, window count, duration, interval, sequence, schedule start, schedule interval.
    /// </summary>
    public class CmdGSM : Command
    {
        
        private byte m_bytMode;

        public byte Mode
        {
            set { m_bytMode = value; }
            get { return m_bytMode;}
        }
       
        /// <summary>
        /// Held as ulong, but only the low 32 bits survive a write; for example 0x100000005 is sent
        /// as 5.
        /// </summary>
        private ulong m_ulStandbyStartDateTime;

        public ulong StandbyStartDateTime
        {
            set { m_ulStandbyStartDateTime = value; }
            get { return m_ulStandbyStartDateTime; }
        }

        private byte m_bytNoStandbyWindows;

        public byte NoStandbyWindows
        {
            set { m_bytNoStandbyWindows = value; }
            get { return m_bytNoStandbyWindows; }
        }
        private uint m_untStandbyDuration;

        public uint StandbyDuration
        {
            set { m_untStandbyDuration = value; }
            get { return m_untStandbyDuration; }
        }

        private uint m_untStandbyInterval;

        public uint StandbyInterval
        {
            set { m_untStandbyInterval = value; }
            get { return m_untStandbyInterval; }
        }

        private uint m_untStandbySequence;

        public uint StandbySequence
        {
            set { m_untStandbySequence = value; }
            get { return m_untStandbySequence; }
        }
        private ulong m_ulScheduleStartDateTime;

        public ulong ScheduleStartDateTime
        {
            set { m_ulScheduleStartDateTime = value; }
            get { return m_ulScheduleStartDateTime; }
        }

        private uint m_untScheduleModeInterval;

        public uint ScheduleModeInterval
        {
            set { m_untScheduleModeInterval = value; }
            get { return m_untScheduleModeInterval; }
        }



        private byte[] m_bytSpare = new byte[8];

        /// <summary>
        /// Passes the read and set GSM configuration command bytes to the base Command.
        /// </summary>
        public CmdGSM() : base(CommandByte.Read_GSM_Configuration, CommandByte.Set_GSM_Configuration)
        {
            for(int i = 0 ; i < this.m_bytSpare.Length ; i++)
            {
                m_bytSpare[i] = 0;
            }
        }

        /// <summary>
        /// Fields change only when the base decode returns dbNone and blnRead is true; a set reply
        /// or a failed reply leaves every property as it was.
        /// </summary>
        public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
        {
            RxTx.LoggerResponse decoderesult;
            decoderesult = base.Decode(receivebuffer, blnRead);
            if (decoderesult == RxTx.LoggerResponse.dbNone)
            {
                if (blnRead == true)
                {
                    // Read offsets: mode at 3, standby start 4 to 7, window count 8, duration 9 to
                    // 12, interval 13 to 16, sequence 17 to 20, schedule start 21 to 24, schedule
                    // interval 25 to 28.
                    int intCount = 3;
                    m_bytMode = receivebuffer[intCount++];
                    // Date-times are four-byte values on the wire even though they are held as
                    // ulong.
                    m_ulStandbyStartDateTime = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                    m_bytNoStandbyWindows = receivebuffer[intCount++];
                    m_untStandbyDuration = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                    m_untStandbyInterval = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                    m_untStandbySequence = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                    // The reply must hold at least 30 bytes for the last four-byte field at offset
                    // 26.
                    m_ulScheduleStartDateTime = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                    m_untScheduleModeInterval = BitConverter.ToUInt32(receivebuffer, intCount);
                }
            }
            return decoderesult;
        }

        /// <summary>
        /// Fills the request buffer field by field, then lets the base command build the request
        /// from it.
        /// </summary>
        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            int intCount;


            int intStartIndex;
            // Writing starts one byte later than Decode's reading, giving mode at 4, standby start
            // 5 to 8, window count 9, duration 10 to 13, interval 14 to 17, sequence 18 to 21,
            // schedule start 22 to 25 and schedule interval 26 to 29.
            intStartIndex = 4;
            SetByte(intStartIndex++, m_bytMode);
            // Cast keeps the standby start to four bytes, matching the read layout.
            byte[] buffer = BitConverter.GetBytes((uint)m_ulStandbyStartDateTime);
            for (intCount = 0; intCount < buffer.Length; intCount++)
            {
                SetByte(intStartIndex++, buffer[intCount]);
            }
            SetByte(intStartIndex++, m_bytNoStandbyWindows);
            // Same BitConverter byte order as Decode, so a value written and read back on one
            // machine comes back unchanged.
            buffer = BitConverter.GetBytes(m_untStandbyDuration);
            for (intCount = 0; intCount < buffer.Length; intCount++)
            {
                SetByte(intStartIndex++, buffer[intCount]);
            }
            buffer = BitConverter.GetBytes(m_untStandbyInterval);
            for (intCount = 0; intCount < buffer.Length; intCount++)
            {
                SetByte(intStartIndex++, buffer[intCount]);
            }
            buffer = BitConverter.GetBytes(m_untStandbySequence);
            for (intCount = 0; intCount < buffer.Length; intCount++)
            {
                SetByte(intStartIndex++, buffer[intCount]);
            }
            // Cast to four bytes, as Decode reads it.
            buffer = BitConverter.GetBytes((uint)m_ulScheduleStartDateTime);
            for (intCount = 0; intCount < buffer.Length; intCount++)
            {
                SetByte(intStartIndex++, buffer[intCount]);
            }
            buffer = BitConverter.GetBytes(m_untScheduleModeInterval);
            for (intCount = 0; intCount < buffer.Length; intCount++)
            {
                SetByte(intStartIndex++, buffer[intCount]);
            }
            // Fields start at offset 4, so this is the end offset less one: 29.
            setcommandLength = intStartIndex - 1;
            return base.SetCommand(commandAdd);
        }
    }
}
