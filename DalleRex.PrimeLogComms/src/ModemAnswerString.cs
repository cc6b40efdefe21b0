/*
 * Ties the modem answer string to its read and set command bytes on ModemBaseCommand.
 */
namespace DalleRex.PrimeLogComms
{
	public class ModemAnswerString : ModemBaseCommand
	{
		public ModemAnswerString() : base(CommandByte.Read_Modem_Answer_String,CommandByte.Set_Modem_Answer_String)
		{
		}
	}
}
