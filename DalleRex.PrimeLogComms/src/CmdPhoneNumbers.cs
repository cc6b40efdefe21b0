using System.Text;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// One of the numbers the logger dials out to: set [4] index, [5..24] the number (zero
	/// terminated); read request [4] index, reply [3] index, [4..23] the number.
	/// </summary>
	public class CmdPhoneNumbers : Command
	{
		public const int MAX_LENGTH = 19;

		public byte NumberIndex;
		public string Number = "";

		public CmdPhoneNumbers() : base(CommandByte.Read_Phone_Numbers, CommandByte.Set_Phone_Numbers)
		{
			readcommandLength = 4;
			setcommandLength = 24;
		}

		internal override byte[] SetCommand(CmdAddress commandAdd)
		{
			ResetBuffer();
			SetByte(4, NumberIndex);
			byte[] text = Encoding.ASCII.GetBytes(Number.Length > MAX_LENGTH ? Number.Substring(0, MAX_LENGTH) : Number);
			CopyTo(text, 5);
			return base.SetCommand(commandAdd);
		}

		internal override byte[] ReadCommand(CmdAddress commandAdd)
		{
			ResetBuffer();
			SetByte(4, NumberIndex);
			return base.ReadCommand(commandAdd);
		}

		public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
		{
			RxTx.LoggerResponse result = base.Decode(receivebuffer, blnRead);
			if (result == RxTx.LoggerResponse.NoError && blnRead)
			{
				NumberIndex = receivebuffer[3];
				int end = 4;
				while (end < 4 + MAX_LENGTH + 1 && end < receivebuffer.Length - 1 && receivebuffer[end] != 0)
					end++;
				Number = Encoding.ASCII.GetString(receivebuffer, 4, end - 4);
			}
			return result;
		}
	}
}
