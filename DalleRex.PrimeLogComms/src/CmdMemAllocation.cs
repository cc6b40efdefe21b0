/*
 * Reads the logger's memory split as four 32-bit counts and derives the unallocated remainder from
 * them. The set frame length is fixed at 3.
 */
using System;

namespace DalleRex.PrimeLogComms
{
    public class CmdMemAllocation : Command
    {
        uint m_ulTotalMem;
        uint m_ulLoggingMem;
        uint m_ulEventMem;
        uint m_ulHostInfo;

        public uint TotalMem
        {
            get { return m_ulTotalMem; }
            set { m_ulTotalMem = value; }
        }

        public uint LoggingMem
        {
            get { return m_ulLoggingMem; }
            set { m_ulLoggingMem = value; }
        }

        public uint EventMem
        {
            get { return m_ulEventMem; }
            set { m_ulEventMem = value; }
        }

        public uint HostInfo
        {
            get { return m_ulHostInfo; }
            set { m_ulHostInfo = value; }
        }

        public CmdMemAllocation()
            : base(CommandByte.Read_Current_Memory_Allocation, CommandByte.Set_Dial_Out_Condition)
        {
            setcommandLength = 3;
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
                    // Four consecutive uint values in platform byte order sit at offsets 3, 7, 11
                    // and 15, so the reply needs at least 19 bytes.
                    m_ulTotalMem = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                    m_ulLoggingMem = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                    m_ulEventMem = BitConverter.ToUInt32(receivebuffer, intCount);
                    intCount += 4;
                    m_ulHostInfo = BitConverter.ToUInt32(receivebuffer, intCount);
                }

            }
            return decoderesult;
        }
        public uint Availablememory()
        {
            // Example: a total of 1000 with logging 600, events 200 and host info 100 leaves 100.
            // The arithmetic is unsigned, so by default the result wraps to a large value instead
            // of going negative if the three parts exceed the total.
            return (TotalMem - (EventMem + HostInfo + LoggingMem));

        }
    }
}
