namespace Valmebex.SerialComms
{
	/// <summary>What a line in the comms diagnostics is: bytes sent, bytes received, or a heading between commands.</summary>
	public enum CommsEventType
	{
		Transmit,
		Receive,
		CommandSeparator,
	}
}
