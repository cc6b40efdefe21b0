/*
 * Base for commands that carry a modem text string of up to 80 bytes, kept NUL-terminated in
 * textbuffer. A set sends the text up to and including its terminator, and a successful read
 * copies the string from the reply back into the buffer.
 */
using System;
using System.Collections.Generic;
using RxTx;
namespace DalleRex.PrimeLogComms
{
    public class ModemBaseCommand : Command  
    {
        internal const int m_intCmdModemStringMax = 80;
        internal byte[] textbuffer = new byte[m_intCmdModemStringMax];
        public byte[] Text
        {
            get { return this.textbuffer; }
        }

        public ModemBaseCommand(CommandByte read, CommandByte set)
            : base(read, set)
        {
            for (int i = 0; i < m_intCmdModemStringMax; i++)
            {
                textbuffer[i] = 0;
            }
        }

        internal override byte[] SetCommand(CmdAddress commandAdd)
        {
            int intStartIndex;
            intStartIndex = 4;
            int i = 0;
            // The scan leaves i one past the first zero, so the terminator is sent too. For "ATH",
            // i is 4 and the frame length becomes 8. With no zero in the buffer, all 80 bytes go
            // and the length is 84.
            while (i < textbuffer.Length && textbuffer[i++] != 0)
            {
                ;
            }

            byte[] strLabel = new byte[i];
            Array.Copy(textbuffer, strLabel, i);
            this.CopyTo(strLabel, intStartIndex);
            setcommandLength = intStartIndex + strLabel.Length;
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
                    int intCount;
                    intCount = 3;
                    int i = 0;
                    // The text starts at offset 3 and stops at a NUL, at the end of the reply, or
                    // after 79 bytes, which leaves room for the terminator written next.
                    while (i < textbuffer.Length - 1 && intCount < receivebuffer.Length && receivebuffer[intCount] != 0)
                    {
                        textbuffer[i++] = receivebuffer[intCount++];
                    }
                    textbuffer[i] = 0;
                }
            }
            return decoderesult;
        }

    }
}
