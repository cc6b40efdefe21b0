namespace DalleRex.PrimeLogComms
{
    public class ModemHangupString : ModemBaseCommand
    {
        public ModemHangupString()
            : base(CommandByte.Read_Modem_Hangup_String, CommandByte.Set_Modem_Hangup_String)
        {
        }
        /// <summary>
        /// Builds the hang-up request by sending the hang-up command byte through the read path,
        /// then restores the read command so later reads still read the hang-up string.
        /// </summary>
        public byte[] HangUp(CmdAddress commandAdd)
        {
            m_ReadCommand = CommandByte.Modem_HangUp;
            byte[] data = base.ReadCommand(commandAdd);
            m_ReadCommand = CommandByte.Read_Modem_Hangup_String;
            return data; 
        }
    }
}
