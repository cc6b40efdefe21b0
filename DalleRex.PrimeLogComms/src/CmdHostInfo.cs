/*
 * Base for commands that read and write one numbered host data block of 60 bytes. Subclasses pick
 * the block through Index and fill or parse m_bytData. This class frames the block index and the
 * data: ReadCommand sends just the index, SetCommand sends the index plus all 60 bytes, and Decode
 * copies the index and data back from a reply. The string helpers convert between NUL-terminated
 * text and a slice of that buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RxTx;
namespace DalleRex.PrimeLogComms
{
    public abstract class CmdHostInfo : Command
    {
        private const int m_intCmdHostDatMax = 60;
        public enum enHostBlock
        {
            HOST_SITE = 0x00,
            HOST_NOTES = 0x01,
            HOST_SURVEYTEST_NODE = 0x02,
            HOST_SURVEYLOCATION = 0x03,
            HOST_DIGITAL1A = 0x04,
            HOST_DIGITAL1B = 0x05,
            HOST_ANALOGUE1 = 0x06,
            HOST_DIGITAL2A = 0x07,
            HOST_DIGITAL2B = 0x08,
            HOST_ANALOGUE2 = 0x09,
            MAX_HOST_BLOCK = 0x0a,
        }
        /// <summary>
        /// Fixed groupings of block ids: four digital blocks and two analogue blocks.
        /// </summary>
        static public List<enHostBlock> DigitalChannelIndices = new List<enHostBlock>(new enHostBlock[] { enHostBlock.HOST_DIGITAL1A, enHostBlock.HOST_DIGITAL1B, enHostBlock.HOST_DIGITAL2A, enHostBlock.HOST_DIGITAL2B });
        static public List<enHostBlock> AnalogueChannelIndices = new List<enHostBlock>(new enHostBlock[] { enHostBlock.HOST_ANALOGUE1, enHostBlock.HOST_ANALOGUE2 });

        private enHostBlock blockIndex;

        public enHostBlock Index
        {
            set { this.blockIndex = value; }
            get { return blockIndex; }
        }

        /// <summary>
        /// Every loop here uses this array's length, so the encoder, the decoder and the reset stay
        /// in step at 60 bytes.
        /// </summary>
        internal byte[] m_bytData = new byte[CmdHostInfo.m_intCmdHostDatMax];

        private int m_intHostInfoSize;

        public int HostInfoSize
        {
            get { return m_intHostInfoSize; }
            set { m_intHostInfoSize = value; }
        }

        public CmdHostInfo() : base(CommandByte.Read_Host_Data_Block, CommandByte.Set_Host_Data_Block)
        {
            // Clears the data before first use, which StringToByteArray relies on.
            ResetObject();
            readcommandLength = 5;

        }


        // decode read command
        public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
        {
            RxTx.LoggerResponse decoderesult;
            decoderesult = base.Decode(receivebuffer, blnRead);
            if (decoderesult == RxTx.LoggerResponse.dbNone)
            {
                if (blnRead == true)
                {
                    int intCount;
                    intCount = 3;
                    // Reply layout: byte 3 is the block index, offset 4 is skipped, and 60 data
                    // bytes follow from offset 5, so the reply must hold at least 65 bytes.
                    blockIndex = (enHostBlock)receivebuffer[intCount];
                    intCount += 2;
                    int i = 0;
                    for(int intIndex = intCount ; intIndex < intCount + m_bytData.Length ; intIndex++)
                    {
                        m_bytData[i++] = receivebuffer[intIndex];
                    }
                }

            }
            return decoderesult;
        }

        internal override byte[] ReadCommand(CmdAddress commandAdd)
        {
            int intCount;
            intCount = 4;
            // The block index goes to the helper as a 16-bit value at offset 4.
            UIntToByte(ref intCount, System.Convert.ToUInt16(blockIndex));
            return base.ReadCommand(commandAdd);
        }

        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            int intCount;
            int intStartIndex;
            intStartIndex = 4;
            // GetBytes on a UInt16 yields two bytes in platform order, written at offsets 4 and 5.
            // The 60 data bytes then fill offsets 6 to 65.
            byte[] buffer = BitConverter.GetBytes((UInt16)blockIndex);
            for (intCount = 0; intCount < buffer.Length; intCount++)
            {
                SetByte(intStartIndex++, buffer[intCount]);
            }
            for (intCount = 0; intCount < m_bytData.Length; intCount++)
            {
                SetByte(intStartIndex++, m_bytData[intCount]);
            }
            // The set frame length is assigned here, after the data is placed, as 60 + 5 = 65.
            setcommandLength = m_bytData.Length + 5;
            return base.SetCommand(commandAdd);
        }

        public void ResetObject()
        {
            for (int index = 0; index < m_intCmdHostDatMax; index++)
            {
                m_bytData[index] = 0;
            }
            // HostInfoSize returns to the full buffer length, 60.
            m_intHostInfoSize = m_bytData.Length;
        }

        internal string ByteArrayToString(int a_intStartIndex, int a_intEndIndex)
        {
            int intCount;
            String stringResult = "";

            // Reads characters from the start index up to but not including the end index and
            // stops at the first NUL. For the range 0 to 59 that gives at most 59 characters.
            char[] c = new char[a_intEndIndex - a_intStartIndex];

            for (intCount = 0; intCount < c.Length; intCount++)
            {
                c[intCount] = Convert.ToChar(m_bytData[intCount + a_intStartIndex]);
            }

            for (intCount = 0; intCount < c.Length; intCount++)
            {
                if (c[intCount] == '\0') break;
                stringResult += c[intCount].ToString();
            }

            return stringResult;
        }


        internal void StringToByteArray(string a_strSource, int a_intStartIndex, int a_intEndIndex)
        {
            // precondition is that the destination contains all zero characters

            char[] sourceArray;
            sourceArray = a_strSource.ToCharArray();
            int i;

            // Copies at most end minus start characters, then writes a NUL right after the last
            // one copied. With end 59 on the 60-byte buffer, the NUL falls at index 59 at most.
            // Convert.ToByte throws OverflowException for characters above 255.
            for (i = 0; i < sourceArray.Length && i + a_intStartIndex < a_intEndIndex; i++)
            {
                m_bytData[i + a_intStartIndex] = Convert.ToByte(sourceArray[i]);
            }
            m_bytData[i + a_intStartIndex] = Convert.ToByte('\0');
        }


    }
}
