namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// A command that only tells the logger to do something and carries no values, such as
	/// Factory_Reset or Set_Clear_Logging_Memory.
	/// </summary>
	public class CmdAction : Command
	{
		public CmdAction(CommandByte action) : base(CommandByte.No_Command, action)
		{
		}
	}
}
