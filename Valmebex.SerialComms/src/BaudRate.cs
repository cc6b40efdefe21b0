namespace Valmebex.SerialComms
{
	/// <summary>
	/// The line speeds a port can be set to; each value is the speed in bits per second.
	/// </summary>
	public enum BaudRate
	{
		Baud1200 = 1200,
		Baud2400 = 2400,
		Baud4800 = 4800,
		Baud9600 = 9600,
		Baud19200 = 19200,
		Baud38400 = 38400,
		Baud57600 = 57600,
		Baud115200 = 115200
	}
}
