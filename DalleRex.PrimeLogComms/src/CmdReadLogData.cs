/*
 * Holds a start position and a count of values to read as two unchecked unsigned properties.
 */
namespace DalleRex.PrimeLogComms
{
    public class CmdReadLogData
    {
        public uint StartPos
        {
            get { return m_ulStartPos; }
            set { m_ulStartPos = value; }
        }
        public uint ValuesToRead
        {
            get { return m_ulValuesToRead; }
            set { m_ulValuesToRead = value; }
        }
        private uint m_ulStartPos;
        private uint m_ulValuesToRead;
    }
}
