/*
 * Ties the modem initialisation string to its read and set command bytes on ModemBaseCommand.
 */
namespace DalleRex.PrimeLogComms
{
	public class ModemInitialisationString : ModemBaseCommand
	{
		public ModemInitialisationString() : base(CommandByte.Read_Modem_Initialisation_String,CommandByte.Set_Modem_Initialisation_String)
		{
		}
	}
}
