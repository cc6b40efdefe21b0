using System;
using DalleRex.PrimeLogComms;

namespace RxTx
{
	/// <summary>
	/// The result of a command sent to a PrimeLog logger. The commands were written against three
	/// names for success (dbNone, RESPONSE_NO_ERROR, NoError); they are one value.
	/// </summary>
	public enum LoggerResponse
	{
		NoError = 0,
		dbNone = NoError,
		RESPONSE_NO_ERROR = NoError,
		BadFrame = 1,
		ChecksumError = 2,
		WrongCommand = 3,
		LoggerError = 4,
		Timeout = 5
	}

	/// <summary>The byte link to a logger (a serial port or a modem call).</summary>
	public interface ICommsLink
	{
		void Send(byte[] frame);

		/// <summary>Reads exactly count bytes, or throws when they do not come.</summary>
		void Receive(byte[] buffer, int offset, int count);

		/// <summary>Drops bytes received and not read.</summary>
		void Flush();
	}

	/// <summary>
	/// Sends PrimeLog commands over a link and decodes the replies: a reply must be whole, carry
	/// the right checksum and echo the command byte of the request.
	/// </summary>
	public class Transceiver
	{
		private ICommsLink m_Link;
		private CmdAddress m_Address = new CmdAddress();
		private int m_Retries = 2;

		public Transceiver(ICommsLink link)
		{
			m_Link = link;
		}

		public CmdAddress Address { get { return m_Address; } }

		/// <summary>Reads the command's values from the logger.</summary>
		public LoggerResponse Read(Command command)
		{
			return Exchange(command.ReadCommand(m_Address), command, true);
		}

		/// <summary>Writes the command's values to the logger.</summary>
		public LoggerResponse Set(Command command)
		{
			return Exchange(command.SetCommand(m_Address), command, false);
		}

		/// <summary>Sends a frame a command built (Stop, ReadNext, HangUp) and decodes the reply with it.</summary>
		public LoggerResponse Exchange(byte[] request, Command command, bool read)
		{
			LoggerResponse result = LoggerResponse.Timeout;
			for (int attempt = 0; attempt <= m_Retries; attempt++)
			{
				byte[] reply;
				try
				{
					m_Link.Flush();
					m_Link.Send(request);
					reply = ReceiveFrame();
				}
				catch (Exception)
				{
					result = LoggerResponse.Timeout;
					continue;
				}
				if (reply[1] != request[3])
				{
					result = LoggerResponse.WrongCommand;
					continue;
				}
				result = command.Decode(reply, read);
				if (result != LoggerResponse.BadFrame && result != LoggerResponse.ChecksumError)
					break;
			}
			return result;
		}

		private byte[] ReceiveFrame()
		{
			byte[] length = new byte[1];
			m_Link.Receive(length, 0, 1);
			if (length[0] < Command.HEADER_LENGTH)
				throw new InvalidOperationException("Bad reply length");
			byte[] reply = new byte[length[0]];
			reply[0] = length[0];
			m_Link.Receive(reply, 1, reply.Length - 1);
			return reply;
		}
	}
}
