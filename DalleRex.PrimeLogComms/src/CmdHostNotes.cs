/*
 * Reads and writes the notes host block as a NUL-terminated string of up to 59 characters in the
 * shared 60-byte buffer.
 */
using System;
using RxTx;

namespace DalleRex.PrimeLogComms
{
    public class CmdHostNotes : CmdHostInfo
    {
        private string m_strNotes="";

        public String Notes
        {
            set { m_strNotes = value; }
            get { return m_strNotes; }
        }

        public CmdHostNotes() 
        {
            this.Index = enHostBlock.HOST_NOTES;
        }

        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            // Longer notes are cut to 59 characters so the terminator fits at index 59.
            this.StringToByteArray(m_strNotes, 0, m_bytData.Length - 1);
            return base.SetCommand(commandAdd);
        }


        // decode read command
        public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
        {
            RxTx.LoggerResponse decoderesult;
            decoderesult = base.Decode(receivebuffer, blnRead);
            if (decoderesult == LoggerResponse.dbNone)
            {
                if (blnRead == true)
                {
                    // The text ends at the first NUL or after 59 characters.
                    m_strNotes = this.ByteArrayToString(0, m_bytData.Length - 1);
                }
            }
            return decoderesult;
        }
    }
}
