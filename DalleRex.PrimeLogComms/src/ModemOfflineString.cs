/*
 * Ties the modem offline string to its read and set command bytes on ModemBaseCommand.
 */
namespace DalleRex.PrimeLogComms
{
	public class ModemOfflineString : ModemBaseCommand
	{
		public ModemOfflineString() : base(CommandByte.Read_Modem_Offline_String,CommandByte.Set_Modem_Offline_String)
		{
		}
	}
}
