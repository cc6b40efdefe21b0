using System;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Reads an analogue input's raw pressure count and zero correction: request [4] analogue
	/// input (0 or 1); reply [3] input, [4..5] A/D count, [6..7] zero correction.
	/// </summary>
	public class CmdAnaloguePressure : Command
	{
		public byte Input;
		public ushort AtoDCount;
		public short ZeroCorrection;

		public CmdAnaloguePressure() : base(CommandByte.Read_Analogue_Pressure_And_Zero_Correction, CommandByte.No_Command)
		{
			readcommandLength = 4;
		}

		internal override byte[] ReadCommand(CmdAddress commandAdd)
		{
			SetByte(4, Input);
			return base.ReadCommand(commandAdd);
		}

		public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
		{
			RxTx.LoggerResponse result = base.Decode(receivebuffer, blnRead);
			if (result == RxTx.LoggerResponse.NoError && blnRead)
			{
				Input = receivebuffer[3];
				AtoDCount = BitConverter.ToUInt16(receivebuffer, 4);
				ZeroCorrection = BitConverter.ToInt16(receivebuffer, 6);
			}
			return result;
		}
	}
}
