/*
 * Reads logged samples from the logger. ReadCommand packs CVR, the start position and the
 * requested count into the request. Decode unpacks the reply into the same fields and a data
 * buffer. Callers set CVR, Position, NumValues and ValueSize before sending. ValueSize is never
 * sent; it only tells Decode how many bytes each sample takes. UpdateTime subscribers receive the
 * reply's position before any samples are copied.
 */
using System;
using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogComms
{
    public class CmdLogData : Command
    {
        #region Variables

        byte m_bytCVR;
        uint m_untPosition;
        byte m_bytNumValues;
        byte m_bytValueSize;
        ulong m_untDateTime;
        /// <summary>
        /// Starts at 120 bytes. Decode swaps in a bigger array when a reply carries more sample
        /// bytes, so the length can exceed the bytes actually filled.
        /// </summary>
        byte[] m_bytData = new byte[15*8];
        public delegate void GetTime(uint position);

        #endregion

        #region Properties

        public byte CVR
        {
            get { return m_bytCVR; }
            set { m_bytCVR = value; }
        }
        public uint Position
        {
            get { return m_untPosition; }
            set { m_untPosition = value; }
        }

        public byte NumValues
        {
            get { return m_bytNumValues; }
            set { m_bytNumValues = value; }
        }

        public byte ValueSize
        {
            get { return m_bytValueSize; }
            set { m_bytValueSize = value; }
        }

        public ulong DtTm
        {
            get { return m_untDateTime; }
            set { m_untDateTime = value; }
        }

        public byte[] Data
        {
            get { return m_bytData; }
            set { m_bytData = value; }
        }

        #endregion

        #region Constructor

        public CmdLogData()
            : base(CommandByte.Read_Logged_Data, CommandByte.No_Command)
        {
            for (int x = 0; x < 15*8; x++)
            {
                m_bytData[x] = 0x00;
            }
            readcommandLength = 9;
        }
        #endregion

        #region Methods

        internal override byte[] ReadCommand(CmdAddress commandAdd)
        {
            Int32 i = 4;
            SetByte(i, m_bytCVR);
            i++;
            // i is passed by reference so the count byte lands right after whatever bytes the
            // position takes.
            ULongToByte(ref i, m_untPosition);
            SetByte(i, m_bytNumValues);

            return base.ReadCommand(commandAdd);
        }

        public event GetTime UpdateTime;
        
        public override RxTx.LoggerResponse Decode( byte[] receivebuffer, bool blnRead )
        {
            RxTx.LoggerResponse intResult;
            intResult = base.Decode(receivebuffer, blnRead);
            if (intResult == RxTx.LoggerResponse.NoError)
            {
                // Reply layout from offset 3: CVR at 3, a 32-bit position at 4–7 read in machine
                // byte order, the count at 8, then the samples.
                Int32 intByteCount = 3;
                if (blnRead)
                {
                    int intSize;
                    m_bytCVR = receivebuffer[intByteCount++];
                    m_untPosition = BitConverter.ToUInt32(receivebuffer, intByteCount);
                    intByteCount += 4;
                    if (UpdateTime != null) UpdateTime(m_untPosition);
                    // Count and samples are read only if a nonzero count was requested; otherwise
                    // NumValues stays zero and Data keeps its old contents.
                    if (m_bytNumValues > 0)
                    {
                        m_bytNumValues = receivebuffer[intByteCount++];
                        // Example: 10 values with ValueSize 2 give 40 bytes, with ValueSize 1 give
                        // 20, and with any other size give 10.
                        switch (m_bytValueSize)
                        {
                            case 1: intSize = m_bytNumValues * 2; break;
                            case 2: intSize = m_bytNumValues * 4; break;
                            default: intSize = m_bytNumValues; break;
                        }
                        int intAvailable = receivebuffer.Length - intByteCount;
                        // Trims the copy to what the reply holds so the loop cannot run past its
                        // end; 40 expected with 30 left copies 30.
                        if (intSize > intAvailable)
                        {
                            intSize = Math.Max(intAvailable, 0);
                        }
                        if (m_bytData.Length < intSize)
                        {
                            m_bytData = new byte[intSize];
                        }
                        for (int x = 0; x < intSize; x++)
                        {
                            m_bytData[x] = receivebuffer[intByteCount++];
                        }
                    }
                }
            }
            return intResult;
        }
        #endregion
    }
}
