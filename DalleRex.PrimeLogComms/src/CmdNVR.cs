/*
 * Reads a span of non-volatile memory from the logger. Callers set Address and Length, ReadCommand
 * sends them, and Decode copies that many bytes of the reply into Data. The read frame length is
 * fixed at 6.
 */
using System;

namespace DalleRex.PrimeLogComms
{
    public class CmdNVR : Command
    {
        public CmdNVR()
            : base(CommandByte.Read_NVR, CommandByte.Set_NVR)
        {
            readcommandLength = 6;
            Clear();
        }

        private byte[] m_bytData = new byte[120];
        public byte[] Data
        {
            get { return m_bytData; }
            set { m_bytData = value; }
        }

        private ulong m_ulAddress;
        public ulong Address
        {
            get { return m_ulAddress; }
            set { m_ulAddress = value; }
        }


        private byte m_bytLen;
        public byte Length
        {
            get { return m_bytLen; }
            set { m_bytLen = value; }
        }

        public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
        {
            RxTx.LoggerResponse decoderesult;
            decoderesult = base.Decode(receivebuffer, blnRead);
            if (decoderesult == RxTx.LoggerResponse.dbNone)
            {
                if (blnRead == true)
                {
                    int intCount;
                    intCount = 6;
                    for (int i = 0; i < m_bytLen; i++)
                    {
                        // Data starts at offset 6 of the reply. Length must still match the
                        // request when the reply is decoded, and it must not exceed the size of
                        // the Data array, which is 120 by default.
                        m_bytData[i] = receivebuffer[intCount++];
                    }
                }
            }
            return decoderesult;
        }

        internal override byte[] ReadCommand(CmdAddress commandAdd)
        {
            int intCount;
            intCount = 4;
            // Convert.ToUInt16 throws OverflowException for addresses above 65535. The length byte
            // goes at whatever offset the helper leaves in intCount.
            UIntToByte(ref intCount, Convert.ToUInt16(m_ulAddress));
            SetByte(intCount++, m_bytLen);
            return base.ReadCommand(commandAdd);
        }


        public void Clear()
        {
            // Clears a fixed 120 entries, so if Data has been set to a shorter array, Clear
            // throws.
            for (int i = 0 ; i < 120 ; i++)
            {
                m_bytData[i] = 0;
            }
        }

        public const int VOLTAGE_GAIN = 428;
        public const int VOLTAGE_IMP = 430;
        public const int VOLTAGE_OFFSET = 432;
        public const int CURRENT_GAIN = 434;
        public const int CURRENT_IMP = 436;
        public const int CURRENT_OFFSET = 438;
        public const int INT_NONLIN_ADD = 452;
        public const int INT_PCAL_ADD = 444;
        public const int INT_TRANS_INDEX = 443;
        public const int LOGGER_BATTLOW = 412;
        public const int PRESK0_ADD = 426;

    }
}
