using System;
using System.IO;
using Valmebex.Utilities;

namespace Valmebex.SerialComms
{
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

	/// <summary>Line settings as the PrimeLog parts name them; the values are System.IO.Ports'.</summary>
	public enum Parity { None, Odd, Even, Mark, Space }

	public enum StopBits { One = 1, Two = 2, OnePointFive = 3 }

	public enum FlowControl { None, XOnXOff, RtsCts }

	/// <summary>
	/// Which port to open and how. Port n is the device named in the settings under [SerialComms]
	/// "COMn"; by default COMn on Windows and /dev/ttySn-1 elsewhere. A name of the form
	/// host:port is a serial device server reached over TCP.
	/// </summary>
	public class SerialPortSettings
	{
		public int PortNumber = 1;
		public int BaudRate = 9600;
		public int DataBits = 8;
		public System.IO.Ports.Parity Parity = System.IO.Ports.Parity.None;
		public System.IO.Ports.StopBits StopBits = System.IO.Ports.StopBits.One;
		public FlowControl FlowControl = FlowControl.None;

		public SerialPortSettings()
		{
		}

		public SerialPortSettings(byte port, BaudRate baudRate, Parity parity, int dataBits, StopBits stopBits, FlowControl flowControl)
		{
			PortNumber = port;
			BaudRate = (int)baudRate;
			Parity = (System.IO.Ports.Parity)parity;
			DataBits = dataBits;
			StopBits = (System.IO.Ports.StopBits)stopBits;
			FlowControl = flowControl;
		}

		/// <summary>The port number as a byte, as the PrimeLog parts keep it.</summary>
		public byte Port { get { return (byte)PortNumber; } set { PortNumber = value; } }

		public string PortName
		{
			get
			{
				string device = Path.DirectorySeparatorChar == '\\' ? "COM" + PortNumber : "/dev/ttyS" + (PortNumber - 1);
				return new ConfigFile().GetString("SerialComms", "COM" + PortNumber, device);
			}
		}
	}
}
