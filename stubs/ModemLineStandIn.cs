// Stand-in for the Windows telephony (TAPI) modem and its dial-up call, compiled into
// Valmebex.ModemComms. It offers one modem line, "Stand-in modem", and "dials" a number by
// connecting over TCP to the address in the settings file (section "ModemComms", key
// "StandInAddress", e.g. "127.0.0.1:7016"), where a simulated logger answers
// (stubs/PrimeLogSimulator.cs). The number dialled is sent first, as one text line, so that
// the simulator knows which of its loggers is called.
using System;
using System.Net.Sockets;
using System.Text;
using Valmebex.Utilities;

namespace Valmebex.ModemComms
{
	public partial class ModemPort
	{
		public const string STAND_IN_LINE = "Stand-in modem";

		private static Line[] FindLines()
		{
			return new Line[] { new Line(STAND_IN_LINE, true) };
		}

		private static ModemConnection PlaceCall(ModemPortSettings settings, string phoneNumber)
		{
			string address = new ConfigFile().GetString("ModemComms", "StandInAddress", "");
			if (address.Length == 0 || settings == null || string.IsNullOrEmpty(phoneNumber))
				return null;
			try
			{
				string[] parts = address.Split(':');
				TcpClient client = new TcpClient();
				client.Connect(parts[0], int.Parse(parts[1]));
				client.NoDelay = true;
				byte[] dialled = Encoding.ASCII.GetBytes("ATD" + phoneNumber + "\r");
				client.GetStream().Write(dialled, 0, dialled.Length);
				return new ModemConnection(client.GetStream(), client);
			}
			catch (SocketException)
			{
				return null;
			}
		}
	}
}
