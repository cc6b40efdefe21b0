// Starts the stand-ins as a program for trying DalleRex by hand (the tests start them in process):
//   mono DalleRexStubs.exe gateway [port]   the Internet SMS gateway on 127.0.0.1 (default 8090),
//                                           with simulated loggers answering SMS on 447700900001
//                                           (XiLog) and 447700900002 (WMR water meter reader)
//   mono DalleRexStubs.exe logger [port] [wmr]  a simulated text logger (with wmr a WMR water meter
//                                           reader) as a serial device server on 127.0.0.1 (default
//                                           5010)
//   mono DalleRexStubs.exe delta [port]     a simulated DeltaSeries logger on its USB cable's
//                                           serial device server on 127.0.0.1 (default 5020)
//   mono DalleRexStubs.exe primelog [port] [serial number] [hours of history]
//                                           a simulated PrimeLog logger on 127.0.0.1 (default 7014),
//                                           also answering the modem stand-in's calls
//   mono DalleRexStubs.exe primeprobe [port] [serial number] [mag]
//                                           a simulated PrimeProbe 2 sensor (PrimeMag with "mag") as a
//                                           serial device server on 127.0.0.1 (default 7018)
using System;
using System.Threading;

namespace DalleRex.Stubs
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string what = args.Length > 0 ? args[0] : "gateway";
			int port = args.Length > 1 ? int.Parse(args[1]) : what == "logger" ? 5010 : what == "delta" ? 5020 : what == "primelog" ? 7014 : what == "primeprobe" ? 7018 : 8090;
			if (what == "primeprobe")
			{
				SimulatedPrimeProbe2 sensor = new SimulatedPrimeProbe2(port, args.Length > 2 ? args[2] : "PP2-0001", args.Length > 3 && args[3] == "mag");
				sensor.Start();
				Console.WriteLine("Simulated PrimeProbe 2 sensor on 127.0.0.1:{0}", sensor.Port);
			}
			else if (what == "primelog")
			{
				uint serial = args.Length > 2 ? uint.Parse(args[2]) : 12345;
				double history = args.Length > 3 ? double.Parse(args[3], System.Globalization.CultureInfo.InvariantCulture) : 0;
				PrimeLogSimulator simulator = new PrimeLogSimulator(port, serial, history);
				simulator.Start();
				Console.WriteLine("Simulated PrimeLog logger {0} on 127.0.0.1:{1}", serial, simulator.Port);
			}
			else if (what == "delta")
			{
				Console.WriteLine("Simulated DeltaSeries logger on 127.0.0.1:{0}", new SimulatedDeltaLogger().Listen(port));
			}
			else if (what == "logger")
			{
				Console.WriteLine("Simulated text logger on 127.0.0.1:{0}", new SimulatedTextLogger(args.Length > 2 && args[2] == "wmr").Listen(port));
			}
			else
			{
				InternetSMSGateway gateway = new InternetSMSGateway();
				gateway.Loggers["447700900001"] = new SimulatedTextLogger();
				gateway.Loggers["447700900002"] = new SimulatedTextLogger(true);
				Console.WriteLine("Internet SMS gateway at {0} (user {1})", gateway.Start(port), gateway.UserName);
			}
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
