using System;
using System.IO;
using Valmebex.Utilities;

namespace Valmebex.SerialComms
{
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
		public BaudRate BaudRate = BaudRate.Baud9600;
		public int DataBits = 8;
		public System.IO.Ports.Parity Parity = System.IO.Ports.Parity.None;
		public System.IO.Ports.StopBits StopBits = System.IO.Ports.StopBits.One;
		public FlowControl FlowControl = FlowControl.None;

		public SerialPortSettings()
		{
		}

		public SerialPortSettings(byte port)
		{
			PortNumber = port;
		}

		public SerialPortSettings(byte port, BaudRate baudRate, Parity parity, int dataBits, StopBits stopBits, FlowControl flowControl)
		{
			PortNumber = port;
			BaudRate = baudRate;
			Parity = (System.IO.Ports.Parity)parity;
			DataBits = dataBits;
			StopBits = (System.IO.Ports.StopBits)stopBits;
			FlowControl = flowControl;
		}

		/// <summary>The port number as the setup pages keep it.</summary>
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
