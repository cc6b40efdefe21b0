// Stand-in for a text-protocol data logger (the device at the far end of the serial cable or of
// an SMS link). It answers the text protocol that Valmebex.Logger's TextLogger and command
// builders speak, keeps what it is programmed with (clock, EEPROM, RAM, commissioning mode, name,
// notes, modem echo, message receive/transmit times) and makes its logged data (an 11-bit daily
// report SMS) from its settings. Over a cable it is reached as a serial device server on
// 127.0.0.1 (the [SerialComms] COMn setting names host:port).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DalleRex.Stubs
{
	public class SimulatedTextLogger
	{
		public string TransmitPrefix = "#", ResponsePrefix = "!", ErrorPrefix = "!ERR";
		public string Description = "Simulated XiLog", SerialNumber = "SIM00042";
		public double PressureRating = 16, HardwareVersion = 2.1, SoftwareVersion = 3.04;
		public TimeSpan ClockOffset = TimeSpan.Zero;
		public byte[] EEPROM = new byte[1024];
		/// <summary>EEPROM from here on is the factory block: writes to it are ignored.</summary>
		public int FactoryBlockStart = 0x3F0;
		public Dictionary<int, byte[]> RAM = new Dictionary<int, byte[]>();
		public int RAMSize = 0x80000, RAMPageSize = 0x4000;
		public bool CommissioningMode, EchoModemResponses = true, Asleep;
		public string Name = "SIMULATED", Notes = "";
		public string ReceiveTime = "08:00", ReceiveEnabled = "1", TransmitTime = "09:00,1,1";
		/// <summary>Registered signal strength (%) the signal test measures.</summary>
		public int SignalStrength = 23;
		public int SignalSamples;
		public DateTime SignalTestStart = DateTime.MinValue;
		/// <summary>What it logs: function (CommonData number, FLOW = 1), units (l/s = 9), interval, and a daily curve.</summary>
		public int LoggingFunction = 1, Units = 9, IntervalMinutes = 15;
		public double BaseValue = 10, Amplitude = 4;
		public int Resets;

		private TcpListener m_Listener;

		public DateTime Now { get { return DateTime.Now + ClockOffset; } }

		/// <summary>Serves the protocol on 127.0.0.1:port (0 picks a free port); returns the port.</summary>
		public int Listen(int port)
		{
			m_Listener = new TcpListener(IPAddress.Loopback, port);
			m_Listener.Start();
			Thread thread = new Thread(AcceptProc);
			thread.IsBackground = true;
			thread.Start();
			return ((IPEndPoint)m_Listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			m_Listener.Stop();
		}

		private void AcceptProc()
		{
			try
			{
				while (true)
				{
					TcpClient client = m_Listener.AcceptTcpClient();
					Thread thread = new Thread(delegate() { Serve(client); });
					thread.IsBackground = true;
					thread.Start();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Reads commands ending with CR (or LF) and writes each reply line ending with CR LF.</summary>
		private void Serve(TcpClient client)
		{
			using (client)
			{
				Stream stream = client.GetStream();
				StringBuilder line = new StringBuilder();
				int b;
				try
				{
					while ((b = stream.ReadByte()) >= 0)
					{
						if (b != '\r' && b != '\n')
						{
							line.Append((char)b);
							continue;
						}
						string reply = Answer(line.ToString());
						line.Length = 0;
						if (reply == null)
							continue;
						byte[] bytes = Latin1(reply + "\r\n");
						stream.Write(bytes, 0, bytes.Length);
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>The reply to one command line; null when nothing is answered.</summary>
		public string Answer(string line)
		{
			if (line.Length == 0)
				return null;
			Asleep = false;
			if (!line.StartsWith(TransmitPrefix))
				return ErrorPrefix + "1";
			string command = line.Substring(TransmitPrefix.Length);
			string name = command, args = null;
			int equals = command.IndexOf('=');
			if (equals >= 0)
			{
				name = command.Substring(0, equals);
				args = command.Substring(equals + 1);
			}
			string[] p = args == null ? new string[0] : args.Split(',');
			try
			{
				switch (name)
				{
					case "LI":
						return Reply("LI", string.Format(CultureInfo.InvariantCulture, "\"{0}\",{1},{2},{3},{4}", Description, PressureRating, HardwareVersion, SoftwareVersion, SerialNumber));
					case "DT":
						if (args != null)
							ClockOffset = DateTime.ParseExact(args, "dd/MM/yy,HH:mm:ss", CultureInfo.InvariantCulture) - DateTime.Now;
						return Reply("DT", Now.ToString("dd/MM/yy,HH:mm:ss", CultureInfo.InvariantCulture));
					case "EER":
					case "EEW":
						return Memory("EER", EEPROM, -1, p, name == "EEW");
					case "RAMR":
					case "RAMW":
						int page = int.Parse(p[0]);
						if ((page + 1) * RAMPageSize > RAMSize)
							return ErrorPrefix + "4";
						if (!RAM.ContainsKey(page))
							RAM[page] = new byte[RAMPageSize];
						return Memory("RAMR", RAM[page], page, new string[] { p[1], p[2], p.Length > 3 ? p[3] : "" }, name == "RAMW");
					case "CM":
					case "CMON":
					case "CMOFF":
						if (name != "CM")
							CommissioningMode = name == "CMON";
						return Reply("CM", CommissioningMode ? "ON" : "OFF");
					case "RESET":
						Resets++;
						return null;
					case "SIGTST":
						SignalTestStart = Now;
						SignalSamples = int.Parse(p[2]);
						return Reply("SIGTST", args);
					case "SIGRES":
						StringBuilder results = new StringBuilder(SignalTestStart.ToString("dd/MM/yy,HH:mm:ss", CultureInfo.InvariantCulture));
						for (int i = 0; i < SignalSamples; i++)
							results.Append(i == 1 ? ",-" : ",R" + (SignalStrength + (i % 3) - 1));
						return Reply("SIGRES", results.ToString());
					case "SLEEP":
						Asleep = true;
						return ResponsePrefix + "SLEEP";
					case "ECHO":
						if (args != null)
							EchoModemResponses = args == "1";
						return Reply("ECHO", EchoModemResponses ? "1" : "0");
					case "NAME":
						if (args != null)
							Name = args.Trim('"');
						return Reply("NAME", "\"" + Name + "\"");
					case "NOTES":
						if (args != null)
							Notes = args.Trim('"');
						return Reply("NOTES", "\"" + Notes + "\"");
					case "MRT":
						if (args != null)
						{
							ReceiveTime = p[0];
							ReceiveEnabled = p[1];
						}
						return Reply("MRT", ReceiveTime + "," + ReceiveEnabled);
					case "MTT":
						if (args != null)
							TransmitTime = args;
						return Reply("MTT", TransmitTime);
					case "QRS":
						return Reply("QRS", RAMSize.ToString());
				}
			}
			catch (Exception)
			{
				return ErrorPrefix + "3";
			}
			return ErrorPrefix + "1";
		}

		private string Reply(string command, string parameters)
		{
			return ResponsePrefix + command + "=" + parameters;
		}

		/// <summary>Reads (or writes, then reads back) len bytes at the hex address.</summary>
		private string Memory(string reply, byte[] memory, int page, string[] p, bool write)
		{
			int address = Convert.ToInt32(p[0].Substring(2), 16);
			int length = int.Parse(p[1]);
			if (address + length > memory.Length)
				return ErrorPrefix + "4";
			if (write)
				for (int i = 0; i < length; i++)
					if (memory != EEPROM || address + i < FactoryBlockStart)
						memory[address + i] = Convert.ToByte(p[2].Substring(i * 2, 2), 16);
			StringBuilder hex = new StringBuilder();
			for (int i = 0; i < length; i++)
				hex.Append(memory[address + i].ToString("X2"));
			return Reply(reply, (page >= 0 ? page + "," : "") + p[0] + "," + length + "," + hex);
		}

		/// <summary>The logged value of the day's reading index: the daily curve of the settings, in quarters.</summary>
		public double LoggedValue(int index)
		{
			return Math.Round((BaseValue + Amplitude * Math.Sin(index * 2 * Math.PI / 96)) * 4) / 4;
		}

		/// <summary>
		/// The day's logged data as the logger reports it by SMS: an 11-bit daily report (140
		/// bytes). Header: type 1 and month, start hour and day, exponent -2 and offset 0, then
		/// function, units and interval; then 96 readings of 11 bits (in quarters), highest bit first.
		/// </summary>
		public byte[] DailyReport11Bit(DateTime day)
		{
			byte[] report = new byte[140];
			report[0] = (byte)(0x10 | day.Month);
			report[1] = (byte)((day.Day & 0x07) << 5);
			report[2] = (byte)(day.Day >> 3);
			report[3] = 0x1E;
			report[5] = (byte)LoggingFunction;
			report[6] = (byte)Units;
			report[7] = (byte)IntervalMinutes;
			int bit = 64;
			for (int i = 0; i < 96; i++)
			{
				int raw = (int)Math.Round(LoggedValue(i) * 4);
				for (int b = 10; b >= 0; b--, bit++)
					if ((raw & (1 << b)) != 0)
						report[bit / 8] |= (byte)(0x80 >> (bit % 8));
			}
			return report;
		}

		private static byte[] Latin1(string text)
		{
			return Encoding.GetEncoding(28591).GetBytes(text);
		}
	}
}
