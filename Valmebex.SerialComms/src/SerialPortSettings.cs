using System;
using System.IO;
using Valmebex.Utilities;

namespace Valmebex.SerialComms
{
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

		public SerialPortSettings()
		{
		}

		public SerialPortSettings(byte port)
		{
			PortNumber = port;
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
