/*
 * Pairs the Read_IO and Set_IO command bytes with a private 120-byte buffer that the constructor
 * zeroes.
 */
namespace DalleRex.PrimeLogComms
{
    public class CmdIO : Command
    {
        private byte[] m_bytData = new byte[120];

        public CmdIO() : base(CommandByte.Read_IO, CommandByte.Set_IO)
        {
            for (int i = 0 ; i < this.m_bytData.Length ; i++)
            {
                m_bytData[i] = 0;
            }
        }
    }
}
