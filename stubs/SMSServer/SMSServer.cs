// Stand-in for the SMS server program (SMSServer.exe), the outside host of 025's remoting hub:
// it hosts SMSRemote on 127.0.0.1:8086 (SMSServer.config.xml in its working directory) with a
// simulated modem that keeps every SMS the clients send ("sent <number> <text>" on stdout), and
// delivers each line "<number> <text>" read from stdin to the clients as an incoming SMS.
using System;
using System.Collections.Generic;
using System.Threading;
using Valmebex.SMSMessaging;
using Valmebex.SMSMessaging.Server;

namespace SMSServerStandIn
{
	/// <summary>The simulated modem behind the server: it keeps what the clients send.</summary>
	public class Modem : ISMSServerCallback
	{
		public List<SMSMessage> Sent = new List<SMSMessage>();

		public void HandleSMSFromClient(SMSMessage sms)
		{
			Sent.Add(sms);
			Console.WriteLine("sent {0} {1}", sms.PhoneNumber, sms.Message);
		}

		public void HandleListenerAdded(ISMSInterface listener) { Console.WriteLine("listener " + listener.SMSType); }
		public void HandleListenerRemoved(string listener) { }
		public void SendNewMessagesToClients(ISMSInterface listener) { }
		public void SendWaitingMessagesToClients(ISMSInterface listener) { }
	}

	/// <summary>Runs the server until the process is ended.</summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			SMSServer server = new SMSServer(new Modem());
			Console.WriteLine("ready");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				int space = line.IndexOf(' ');
				if (space > 0)
					Console.WriteLine("delivered to {0}", server.SubmitSMS(new SMSMessage(line.Substring(0, space), line.Substring(space + 1))));
			}
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
