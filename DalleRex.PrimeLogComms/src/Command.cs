using System;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Base of the PrimeLog commands. A request frame is
	///   [0] frame length, [1..2] address word, [3] command byte, [4..] payload, then a checksum
	/// byte that makes all the frame's bytes sum to 0 (mod 256). The payload's last index is
	/// readcommandLength, or for a set frame setcommandLength or the last index written if that
	/// is further. A reply frame is
	///   [0] frame length, [1] the command echoed, [2] status (0 = done), [3..] payload, checksum.
	/// Subclasses write their payload with SetByte/UIntToByte/ULongToByte (little-endian) before
	/// calling the base SetCommand/ReadCommand, and read replies in Decode after the base checks.
	/// </summary>
	public abstract class Command
	{
		public const int HEADER_LENGTH = 4;
		public const int MAX_FRAME = 255;

		protected internal CommandByte m_ReadCommand;
		protected internal CommandByte m_SetCommand;
		protected internal int readcommandLength = HEADER_LENGTH - 1;
		protected internal int setcommandLength = HEADER_LENGTH - 1;
		private byte[] m_Buffer = new byte[MAX_FRAME];
		private int m_intLastWritten = HEADER_LENGTH - 1;

		protected Command(CommandByte read, CommandByte set)
		{
			m_ReadCommand = read;
			m_SetCommand = set;
		}

		public CommandByte ReadCommandByte { get { return m_ReadCommand; } }
		public CommandByte SetCommandByte { get { return m_SetCommand; } }

		internal virtual byte[] SetCommand(CmdAddress commandAdd)
		{
			return Frame(m_SetCommand, Math.Max(setcommandLength, m_intLastWritten), commandAdd);
		}

		internal virtual byte[] ReadCommand(CmdAddress commandAdd)
		{
			return Frame(m_ReadCommand, readcommandLength, commandAdd);
		}

		/// <summary>The request frame: header, payload up to lastIndex, checksum.</summary>
		private byte[] Frame(CommandByte command, int lastIndex, CmdAddress commandAdd)
		{
			commandAdd.UpdateWordByte();
			byte[] frame = new byte[lastIndex + 2];
			Array.Copy(m_Buffer, frame, lastIndex + 1);
			frame[0] = (byte)frame.Length;
			frame[1] = (byte)(commandAdd.Word & 0xFF);
			frame[2] = (byte)(commandAdd.Word >> 8);
			frame[3] = (byte)command;
			frame[frame.Length - 1] = Checksum(frame, frame.Length - 1);
			return frame;
		}

		/// <summary>The byte that makes the first count bytes and itself sum to 0 (mod 256).</summary>
		public static byte Checksum(byte[] frame, int count)
		{
			int sum = 0;
			for (int i = 0; i < count; i++)
				sum += frame[i];
			return (byte)(-sum & 0xFF);
		}

		/// <summary>Checks a reply to this command (read or set): its length, checksum and status.</summary>
		public virtual RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
		{
			if (receivebuffer == null || receivebuffer.Length < HEADER_LENGTH || receivebuffer[0] != receivebuffer.Length)
				return RxTx.LoggerResponse.BadFrame;
			if (Checksum(receivebuffer, receivebuffer.Length - 1) != receivebuffer[receivebuffer.Length - 1])
				return RxTx.LoggerResponse.ChecksumError;
			return receivebuffer[2] == 0 ? RxTx.LoggerResponse.NoError : RxTx.LoggerResponse.LoggerError;
		}

		protected void SetByte(int index, byte value)
		{
			m_Buffer[index] = value;
			m_intLastWritten = Math.Max(m_intLastWritten, index);
		}

		protected void UIntToByte(ref int index, ushort value)
		{
			SetByte(index++, (byte)(value & 0xFF));
			SetByte(index++, (byte)(value >> 8));
		}

		protected void ULongToByte(ref int index, uint value)
		{
			for (int i = 0; i < 4; i++)
				SetByte(index++, (byte)(value >> (8 * i)));
		}

		/// <summary>Copies the bytes into the request from the index on.</summary>
		protected void CopyTo(byte[] source, int index)
		{
			for (int i = 0; i < source.Length; i++)
				SetByte(index + i, source[i]);
		}

		/// <summary>Clears the payload written for an earlier request.</summary>
		protected void ResetBuffer()
		{
			Array.Clear(m_Buffer, 0, m_Buffer.Length);
			m_intLastWritten = HEADER_LENGTH - 1;
		}
	}
}
