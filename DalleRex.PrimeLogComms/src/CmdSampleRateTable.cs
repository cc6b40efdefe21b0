/*
 * Sends a flow sample-rate table made of three parallel eight-entry lists: the rates, which can be
 * replaced through SampleRate, and two fixed companion lists.
 */
using System;

namespace DalleRex.PrimeLogComms
{
    public class CmdSampleRateTable : Command
    {
        private uint[] m_untRate = {64, 128, 256, 512, 768, 1024, 2048, 4096};
	    private uint[] m_untMaxf = {8,16,32,64,128,256,32767,32767};
	    private uint[] m_untMinf = {0,7,15,31,62,125,250,32767};

        public uint[] SampleRate
        {
            get { return m_untRate; }
            set { m_untRate = value; }
        }

        public CmdSampleRateTable() : base(CommandByte.Read_Flow_Sample_Rate_Table, CommandByte.Set_Flow_Sample_Rate_Table)
        {
            setcommandLength = 51;
        }

        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            int intCount;
            int intStartIndex;
            intStartIndex = 4;
            for (intCount = 0; intCount < 8; intCount++)
            {
                // All 24 values go out as 16-bit numbers from offset 4: the rates first, then
                // m_untMaxf, then m_untMinf. Each loop takes exactly eight entries, so SampleRate
                // needs at least eight, and Convert.ToUInt16 throws for any value above 65535.
                UIntToByte(ref intStartIndex, Convert.ToUInt16(m_untRate[intCount]));
            }
	        for (intCount=0;intCount<8;intCount++)
	        {
                UIntToByte(ref intStartIndex, Convert.ToUInt16(m_untMaxf[intCount]));
	        }
	        for (intCount=0;intCount<8;intCount++)
	        {
                UIntToByte(ref intStartIndex, Convert.ToUInt16(m_untMinf[intCount]));
	        }
	        
	        return base.SetCommand(commandAdd);
        }
     }
}
