/*
 * Decodes the survey/test node host block into four analogue channel records, a multipoint byte
 * and two short character fields. A read goes through CmdHostInfo.Decode, which copies the 60 data
 * bytes of the reply into m_bytData. Only when the base reports dbNone on a read does Decode parse
 * that buffer with Update. Update walks one running index through the buffer, and the small
 * converter helpers advance it past each value they read.
 */
using System;
using RxTx;

namespace DalleRex.PrimeLogComms
{
    public class CmdHostAnalogueInfo : CmdHostInfo
    {
        public const int ANALOGUE_INFO_OLD = 2;

        public CmdHostAnalogueInfo() 
        {
            // The base constructor has already cleared the data buffer. Field initializers run
            // before this body, so the array already has four slots, and each one gets a fresh
            // AnaChannel so Update can assign into all four.
            this.Index = enHostBlock.HOST_SURVEYTEST_NODE;

            for (int intCount = 0; intCount < m_objAnalogue.Length; intCount++)
            {
                m_objAnalogue[intCount] = new AnaChannel();
            }

        }



        private AnaChannel[] m_objAnalogue = new AnaChannel[4];

        public AnaChannel[] Analogue
        {
            set { m_objAnalogue = value; }
            get { return m_objAnalogue; }
        }

        private byte m_bytMultiPoint;

        public byte MultiPoint
        {
            set { m_bytMultiPoint = value; }
            get { return m_bytMultiPoint; }
        }

        private char[] m_chrScaled = new char[4];

        public char[] Scaled
        {
            set { m_chrScaled = value; }
            get { return m_chrScaled; }
        }

        private char[] m_chrSpare = new char[3];

        public char[] Spare
        {
            set { m_chrSpare = value; }
            get { return m_chrSpare; }
        }

        private int m_intBlockNumber;

        public int BlockNumber
        {
            set { m_intBlockNumber = value; }
            get { return m_intBlockNumber; }
        }

        public byte[] Data
        {
            get { return m_bytData; }
        }

        // decode old analogue data
        public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
        {
            RxTx.LoggerResponse decoderesult;
            decoderesult = base.Decode(receivebuffer, blnRead);
            if (decoderesult == RxTx.LoggerResponse.dbNone)
            {
                if (blnRead == true)
                {
                    Update(m_bytData);
                }

            }
            return decoderesult;
        }

        private void Update(byte[] data)
        {
            try
            {
                // Each channel takes 13 bytes: a sensor byte, a 4-byte float range and four 2-byte
                // shorts. Channels therefore start at 0, 13, 26 and 39, the multipoint byte lands
                // at 52, and the index reaches 53 for the character fields.
                int index = 0;
                m_objAnalogue[0].Sensor = data[index++];
                m_objAnalogue[0].Range = ByteArrayToFloat(data, ref index);
                m_objAnalogue[0].Calib = ByteArrayToShort(data, ref index);
                m_objAnalogue[0].ZeroReading = ByteArrayToShort(data, ref index);
                m_objAnalogue[0].NonLinear = ByteArrayToShort(data, ref index);
                m_objAnalogue[0].GroundLevel = ByteArrayToShort(data, ref index);


                m_objAnalogue[1].Sensor = data[index++];
                m_objAnalogue[1].Range = ByteArrayToFloat(data, ref index);
                m_objAnalogue[1].Calib = ByteArrayToShort(data, ref index);
                m_objAnalogue[1].ZeroReading = ByteArrayToShort(data, ref index);
                m_objAnalogue[1].NonLinear = ByteArrayToShort(data, ref index);
                m_objAnalogue[1].GroundLevel = ByteArrayToShort(data, ref index);


                m_objAnalogue[2].Sensor = data[index++];
                m_objAnalogue[2].Range = ByteArrayToFloat(data, ref index);
                m_objAnalogue[2].Calib = ByteArrayToShort(data, ref index);
                m_objAnalogue[2].ZeroReading = ByteArrayToShort(data, ref index);
                m_objAnalogue[2].NonLinear = ByteArrayToShort(data, ref index);
                m_objAnalogue[2].GroundLevel = ByteArrayToShort(data, ref index);

                m_objAnalogue[3].Sensor = data[index++];
                m_objAnalogue[3].Range = ByteArrayToFloat(data, ref index);
                m_objAnalogue[3].Calib = ByteArrayToShort(data, ref index);
                m_objAnalogue[3].ZeroReading = ByteArrayToShort(data, ref index);
                m_objAnalogue[3].NonLinear = ByteArrayToShort(data, ref index);
                m_objAnalogue[3].GroundLevel = ByteArrayToShort(data, ref index);

                m_bytMultiPoint = data[index++];

                int Count = 0;
                // Scaled chars come from offsets 53 to 56.
                while (index < 53 + m_chrScaled.Length)
                {
                    // Convert.ToChar maps each byte to the character with the same code.
                    m_chrScaled[Count++] = Convert.ToChar(data[index++]);
                }

                Count = 0;
                // Spare chars come from offsets 57 to 59.
                while (index < 57 + m_chrSpare.Length)
                {
                    m_chrSpare[Count++] = Convert.ToChar(data[index++]);
                }
            }
            catch (Exception e)
            {
                // Any exception is written to the console and swallowed. Fields parsed before the
                // failure keep their new values, the rest keep their old ones, and Decode still
                // returns the base result.
                Console.WriteLine("Error trying to convert old analogue data! :");
                Console.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// Reads two bytes in the platform's byte order at the index and moves the index on by two,
        /// so consecutive calls walk the buffer.
        /// </summary>
        private short ByteArrayToShort(byte[] a_bytSource, ref int a_intStartIndex)
        {
            short aShort = BitConverter.ToInt16(a_bytSource, a_intStartIndex);
            a_intStartIndex = a_intStartIndex + 2;
            return aShort;
        }

        /// <summary>
        /// Same pattern for a 4-byte single-precision float, advancing the index by four.
        /// </summary>
        private float ByteArrayToFloat(byte[] a_bytSource, ref int a_intStartIndex)
        {
            float aFloat = BitConverter.ToSingle(a_bytSource, a_intStartIndex);
            a_intStartIndex = a_intStartIndex + 4;
            return aFloat;
        }

    }
}
