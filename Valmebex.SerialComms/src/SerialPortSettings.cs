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
		public int BaudRate = 9600;
		public int DataBits = 8;
		public System.IO.Ports.Parity Parity = System.IO.Ports.Parity.None;
		public System.IO.Ports.StopBits StopBits = System.IO.Ports.StopBits.One;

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
