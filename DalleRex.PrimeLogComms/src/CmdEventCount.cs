/*
 * Sends an event count with the Set_Event_Memory_Allocation byte. There is no read command, and
 * the set frame length is fixed at 7.
 */
namespace DalleRex.PrimeLogComms
{
    public class CmdEventCount : Command
    {
        private uint m_untCount;

        public uint Count
        {
            get { return m_untCount; }
            set { m_untCount = value; }
        }

        public CmdEventCount()
            : base(CommandByte.No_Command, CommandByte.Set_Event_Memory_Allocation)
        {
            setcommandLength = 7;
        }

        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            int intCount;
            intCount = 4;
            // Count goes to the helper at offset 4 before the base builds the frame.
            ULongToByte(ref intCount, m_untCount);
            return base.SetCommand(commandAdd);
        }
    }
}
