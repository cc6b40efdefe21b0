using System;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Reads the current value registers: reply [3..50] value and total (floats) of each of the
	/// six inputs in the logger's channel order, [51..54] the raw A/D counts of the two analogue
	/// inputs.
	/// </summary>
	public class CmdCurrentValues : Command
	{
		public const int CHANNELS = 6;

		public float[] Values = new float[CHANNELS];
		public float[] Totals = new float[CHANNELS];
		public ushort[] AtoDCounts = new ushort[2];

		public CmdCurrentValues() : base(CommandByte.Read_Current_Value_Registers, CommandByte.Set_Current_Value_Registers)
		{
		}

		public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
		{
			RxTx.LoggerResponse result = base.Decode(receivebuffer, blnRead);
			if (result == RxTx.LoggerResponse.NoError && blnRead)
			{
				for (int i = 0; i < CHANNELS; i++)
				{
					Values[i] = BitConverter.ToSingle(receivebuffer, 3 + 8 * i);
					Totals[i] = BitConverter.ToSingle(receivebuffer, 7 + 8 * i);
				}
				AtoDCounts[0] = BitConverter.ToUInt16(receivebuffer, 51);
				AtoDCounts[1] = BitConverter.ToUInt16(receivebuffer, 53);
			}
			return result;
		}
	}
}
