using System;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Reads who the logger is: reply [3..6] serial number, [7] logger type, [8..9] firmware
	/// version (major, minor).
	/// </summary>
	public class CmdLoggerInformation : Command
	{
		public uint SerialNumber;
		public byte LoggerType;
		public byte VersionMajor;
		public byte VersionMinor;

		public CmdLoggerInformation() : base(CommandByte.Read_Logger_Information, CommandByte.No_Command)
		{
		}

		public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
		{
			RxTx.LoggerResponse result = base.Decode(receivebuffer, blnRead);
			if (result == RxTx.LoggerResponse.NoError && blnRead)
			{
				SerialNumber = BitConverter.ToUInt32(receivebuffer, 3);
				LoggerType = receivebuffer[7];
				VersionMajor = receivebuffer[8];
				VersionMinor = receivebuffer[9];
			}
			return result;
		}
	}
}
