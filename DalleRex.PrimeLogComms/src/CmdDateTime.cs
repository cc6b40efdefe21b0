/*
 * Carries logger time as raw 32-bit values. A set sends the PC value, and a successful read fills
 * Logger from the reply.
 */
using System;

namespace DalleRex.PrimeLogComms
{
    public class CmdDateTime : Command
    {
        private uint m_untPCTime;
        private uint m_untLoggerTime;

        public uint PC
        {
            get { return m_untPCTime; }
            set { m_untPCTime = value; }
        }

        public uint Logger
        {
            get { return m_untLoggerTime; }
            set { m_untLoggerTime = value; }
        }

        public CmdDateTime()
            : base(CommandByte.Read_Time_And_Date, CommandByte.Set_Time_And_Date)
        { }


        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            int intCount;
            intCount = 4;
            // ULongToByte is handed offset 4 and the PC time before base.SetCommand builds the
            // frame, so PC must be assigned before a set.
            ULongToByte(ref intCount, m_untPCTime);
            return base.SetCommand(commandAdd);
        }

        public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
        {
            RxTx.LoggerResponse decoderesult;
            decoderesult = base.Decode(receivebuffer, blnRead);
            if (decoderesult == RxTx.LoggerResponse.dbNone)
            {
                if (blnRead == true)
                {
                    int intCount = 3;
                    // The logger time is four bytes starting at offset 3 of the reply, read in the
                    // platform's byte order by BitConverter, so the reply needs at least 7 bytes.
                    m_untLoggerTime = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                }

            }
            return decoderesult;
        }


    }
}
