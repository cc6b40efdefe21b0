// Stand-in for a text-protocol data logger (the device at the far end of the serial cable or of
// an SMS link). It answers the text protocol that Valmebex.Logger's TextLogger and command
// builders speak, keeps what it is programmed with (clock, EEPROM, RAM, commissioning mode, name,
// notes, modem echo, message receive/transmit times, and a XiLog's host and alarm numbers,
// standby and event windows, channels of two boards with their alarm triggers and flow totals)
// and makes its logged data from its settings: current values, daily reports over the cable and
// 11-bit daily report SMS. Made as a WMR (water meter reader) it also keeps a WMR's settings (site
// names and numbers, meter channels, flow alarms, flow indexes, network, alarm texts) and reports
// its meters' flows: days over the cable and 10-bit reports by SMS. Over a cable it is reached as
// a serial device server on 127.0.0.1 (the [SerialComms] COMn setting names host:port).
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
		public string Description = "XiLog 2D2A", SerialNumber = "SIM00042";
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
		/// <summary>What it logs: every interval, the daily curve of its input (a channel's readings are made from it by the channel's settings).</summary>
		public int IntervalMinutes = 15;
		public double BaseValue = 10, Amplitude = 4;
		public int Resets;
		/// <summary>The XiLog settings by command (and board or board and kind): what a query answers and a set command changes.</summary>
		public Dictionary<string, string> Settings = new Dictionary<string, string>();
		/// <summary>The flow totals of the boards (m3).</summary>
		public Dictionary<string, double> FlowTotals = new Dictionary<string, double>();
		/// <summary>When a WMR's meter indexes were set (FI), by the PC's clock (not the logger's): from then on they grow with the flow.</summary>
		public Dictionary<string, DateTime> IndexSet = new Dictionary<string, DateTime>();
		/// <summary>Pressure readings of the daily curve: around PressureBase (m).</summary>
		public double PressureBase = 40, PressureAmplitude = 5;
		public double MainBattery = 3.6, AuxBattery = 3.4;
		public int LoggedDays = 30;
		public bool Blanked;

		public SimulatedTextLogger()
		{
			SetDefaults();
		}

		/// <summary>A WMR water meter reader (firmware 2.11), or a XiLog logger.</summary>
		public SimulatedTextLogger(bool wmr) : this()
		{
			if (wmr)
			{
				Description = "XiLog WMR";
				SoftwareVersion = 2.11;
			}
		}

		/// <summary>The XiLog settings a new (or blanked) logger has.</summary>
		private void SetDefaults()
		{
			Settings.Clear();
			Settings["HN1"] = "";
			Settings["SBY"] = "22:00,06:00,0000000";
			Settings["EVW"] = "00:00,06:00,1111111";
			Settings["AN1"] = Settings["AN2"] = "";
			Settings["ASD"] = "60";
			foreach (string board in new string[] { "1", "2" })
			{
				Settings["CCD=" + board] = board + ",1,1,1,1,9,10,10,0,0,0";
				Settings["CCA=" + board] = board + ",1,1,1,2,31,0,0,1,100";
				foreach (string kind in new string[] { "D", "A" })
					Settings["DET=" + board + "," + kind] = Settings["WET=" + board + "," + kind] = board + "," + kind + ",0,0,0,0,0,0,0,0,0,0";
				FlowTotals[board] = 1000;
			}
			Settings["BOP"] = "\"SIMULATED\",\"\",447700900100,\"M1001\",\"M1002\",447700900200,100";
			Settings["CCW"] = "1,1,1,02:00,9,4,1,1,1,1,1,1";
			Settings["ETD"] = "0,0,0,0,0,0,0,0";
			Settings["NET"] = "0,0,0,0";
			Settings["ALT"] = "1,\"Cable cut\",\"Door open\",\"Commissioning mode\"";
			Settings["FI=A"] = "A,1000";
			Settings["FI=B"] = "B,2000";
			IndexSet["A"] = IndexSet["B"] = DateTime.Now;
		}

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
					case "BOP":
					case "CCW":
					case "ETD":
					case "NET":
					case "ALT":
					case "HN1":
					case "SBY":
					case "EVW":
					case "AN1":
					case "AN2":
					case "ASD":
						return Setting(name, name, args);
					case "CCD":
					case "CCA":
						return Setting(name, name + "=" + p[0], p.Length > 1 ? args : null);
					case "FI":
						if (p.Length > 1)
							IndexSet[p[0]] = DateTime.Now;
						Setting(name, name + "=" + p[0], p.Length > 1 ? args : null);
						return Reply("FI", p[0] + "," + MeterIndex(p[0], DateTime.Now));
					case "WDR":
						return Reply("WDR", WmrDailyData(p[0], DateTime.ParseExact(p[1], "dd/MM/yy", CultureInfo.InvariantCulture)));
					case "RIT":
						// The report of the day asked for, as gap fill asks for its gaps' days (without a date, yesterday's).
						DateTime dated = p.Length > 1 ? DateTime.ParseExact(p[1], "dd/MM/yy", CultureInfo.InvariantCulture) : Now.Date.AddDays(-1);
						return Encoding.GetEncoding(28591).GetString(WmrReport10Bit(p.Length > 0 ? p[0] : "A", dated));
					case "DET":
					case "WET":
						return Setting(name, name + "=" + p[0] + "," + p[1], p.Length > 2 ? args : null);
					case "FT":
						if (p.Length > 1)
							FlowTotals[p[0]] = double.Parse(p[1], CultureInfo.InvariantCulture);
						return Reply("FT", p[0] + "," + FlowTotals[p[0]].ToString(CultureInfo.InvariantCulture));
					case "CV":
						return Reply("CV", string.Format(CultureInfo.InvariantCulture, "{0},\"{1}\",{2},l/s,{3},m,Pressure,{4},{5},{6}", p[0], Name, Flow(p[0], Quarter), Pressure(p[0], Quarter), MainBattery, AuxBattery, SignalStrength));
					case "SS":
						return Reply("SS", SignalStrength.ToString());
					case "CADJ":
						ClockOffset += TimeSpan.FromMinutes(int.Parse(args));
						return Reply("CADJ", args);
					case "BLANK":
						SetDefaults();
						Name = Notes = "";
						Blanked = true;
						return Reply("BLANK", "1");
					case "ACAL":
						// The offset measured (the transducer in open air): its input's reading above the base value.
						return Reply("ACAL", ((int)Math.Round(Pressure(p[0], Quarter) - Numbers("CCA=" + p[0])[6])).ToString());
					case "LDR":
						return Reply("LDR", Now.Date.AddDays(-LoggedDays).ToString("dd/MM/yy", CultureInfo.InvariantCulture) + "," + Now.ToString("dd/MM/yy", CultureInfo.InvariantCulture));
					case "DR":
						return Reply("DR", DailyReport(p[0], DateTime.ParseExact(p[1], "dd/MM/yy", CultureInfo.InvariantCulture)));
					case "RDRF":
					case "RDRP":
						int board = int.Parse(p[0]);
						int type = name == "RDRF" ? (board == 1 ? 5 : 13) : (board == 1 ? 6 : 14);
						return Encoding.GetEncoding(28591).GetString(DailyReport11Bit(DateTime.ParseExact(p[1], "dd/MM/yy", CultureInfo.InvariantCulture), type));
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

		/// <summary>Answers a setting's query (values null) or set command with what it holds under key.</summary>
		private string Setting(string command, string key, string values)
		{
			if (values != null)
				Settings[key] = values;
			return Reply(command, Settings[key]);
		}

		/// <summary>The pressure of the day's reading index: the daily curve of the settings, in quarters.</summary>
		public double PressureValue(int index)
		{
			return Math.Round((PressureBase + PressureAmplitude * Math.Cos(index * 2 * Math.PI / 96)) * 4) / 4;
		}

		/// <summary>The reading index of the time of day now.</summary>
		private int Quarter { get { return (int)(Now.TimeOfDay.TotalMinutes / 15); } }

		/// <summary>A setting's numbers.</summary>
		private double[] Numbers(string key)
		{
			return Array.ConvertAll(WmrSetting(key), delegate(string text) { return double.Parse(text, CultureInfo.InvariantCulture); });
		}

		/// <summary>A board's flow reading (CCD): its meter's pulses (the flow curve at 10 litres a pulse) times its FCAL A; 0 with the channel off.</summary>
		public double Flow(string board, int index)
		{
			double[] ccd = Numbers("CCD=" + board);
			return ccd[1] == 1 ? LoggedValue(index) * ccd[6] / 10 : 0;
		}

		/// <summary>A board's pressure reading (CCA): the base value plus its input (the pressure curve) less the zero offset, times the sensitivity and the span (per 100); 0 with the channel off.</summary>
		public double Pressure(string board, int index)
		{
			double[] cca = Numbers("CCA=" + board);
			return cca[1] == 1 ? cca[6] + (PressureValue(index) - cca[7]) * cca[8] * cca[9] / 100 : 0;
		}

		/// <summary>A board's day as the cable reads it: board,date,min pressure,max pressure,flow total, 96 flows, 96 pressures.</summary>
		private string DailyReport(string board, DateTime day)
		{
			StringBuilder flows = new StringBuilder(), pressures = new StringBuilder();
			double min = double.MaxValue, max = double.MinValue;
			for (int i = 0; i < 96; i++)
			{
				flows.Append(",").Append(Flow(board, i).ToString(CultureInfo.InvariantCulture));
				pressures.Append(",").Append(Pressure(board, i).ToString(CultureInfo.InvariantCulture));
				min = Math.Min(min, Pressure(board, i));
				max = Math.Max(max, Pressure(board, i));
			}
			return string.Format(CultureInfo.InvariantCulture, "{0},{1:dd/MM/yy},{2},{3},{4}{5}{6}", board, day, min, max, DailyTotal(delegate(int i) { return Flow(board, i); }), flows, pressures);
		}

		/// <summary>The day's flow total (m3) of the flows (l/s over 15 minutes).</summary>
		private static int DailyTotal(Func<int, double> flow)
		{
			double total = 0;
			for (int i = 0; i < 96; i++)
				total += flow(i) * 900 / 1000;
			return (int)Math.Round(total);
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
			return DailyReport11Bit(day, 1);
		}

		/// <summary>
		/// The day's report of the type: 1 (a daily message, as above: the flows of board 1, with
		/// its digital channel's function and units), a flow report (3, 5, 11, 13: the board's
		/// flows, with the day's total in m3 in bytes 5-7) or a pressure report (4, 6, 12, 14: the
		/// board's pressures in kPa, 9.80665 to a metre, with their minimum and maximum in bytes 5-7,
		/// 12 bits each); types from 8 on are of board 2.
		/// </summary>
		public byte[] DailyReport11Bit(DateTime day, int type)
		{
			bool pressure = type == 4 || type == 6 || type == 12 || type == 14;
			string board = type < 8 ? "1" : "2";
			Func<int, double> reading = delegate(int i) { return pressure ? Pressure(board, i) * 9.80665 : Flow(board, i); };
			byte[] report = new byte[140];
			report[0] = (byte)((type << 4) | day.Month);
			report[1] = (byte)((day.Day & 0x07) << 5);
			report[2] = (byte)(day.Day >> 3);
			report[3] = 0x1E;
			report[5] = (byte)Numbers("CCD=" + board)[4];
			report[6] = (byte)Numbers("CCD=" + board)[5];
			report[7] = (byte)IntervalMinutes;
			if (type != 1 && !pressure)
			{
				int total = DailyTotal(reading);
				report[5] = (byte)total;
				report[6] = (byte)(total >> 8);
				report[7] = (byte)(total >> 16);
			}
			if (pressure)
			{
				int min = int.MaxValue, max = 0;
				for (int i = 0; i < 96; i++)
				{
					min = Math.Min(min, (int)Math.Round(reading(i) * 4));
					max = Math.Max(max, (int)Math.Round(reading(i) * 4));
				}
				report[5] = (byte)(min >> 4);
				report[6] = (byte)(((min & 0x0F) << 4) | (max >> 8));
				report[7] = (byte)max;
			}
			Pack(report, 64, 11, delegate(int i) { return (int)Math.Round(reading(i) * 4); });
			return report;
		}

		/// <summary>Writes the 96 readings' codes of the bits each, highest bit first, from the bit on.</summary>
		private static void Pack(byte[] report, int bit, int bits, Func<int, int> code)
		{
			for (int i = 0; i < 96; i++)
			{
				int raw = code(i);
				for (int b = bits - 1; b >= 0; b--, bit++)
					if ((raw & (1 << b)) != 0)
						report[bit / 8] |= (byte)(0x80 >> (bit % 8));
			}
		}

		/// <summary>A setting's values (a setting holds its values as sent, comma separated).</summary>
		private string[] WmrSetting(string key)
		{
			return Settings[key].Split(',');
		}

		/// <summary>
		/// A WMR channel's (A or B) day as the cable reads it: channel,date,end time,meter index,
		/// daily flow total (m3),minimum flow of 02:00-04:00,lowest flow, then the 96 flows.
		/// </summary>
		private string WmrDailyData(string channel, DateTime day)
		{
			StringBuilder flows = new StringBuilder();
			double night = double.MaxValue, lowest = double.MaxValue;
			for (int i = 0; i < 96; i++)
			{
				flows.Append(",").Append(WmrFlow(channel, i).ToString(CultureInfo.InvariantCulture));
				lowest = Math.Min(lowest, WmrFlow(channel, i));
				if (i >= 8 && i < 16)
					night = Math.Min(night, WmrFlow(channel, i));
			}
			return string.Format(CultureInfo.InvariantCulture, "{0},{1:dd/MM/yy},00:00,{2},{3},{4},{5}{6}", channel, day, MeterIndex(channel, day.AddDays(1)), DailyTotal(delegate(int i) { return WmrFlow(channel, i); }), night, lowest, flows);
		}

		/// <summary>A WMR channel's (A or B) flow: its meter's pulses (the flow curve at FRM 1) times its FRM (CCW; 0 taken as 1, as XiLogWmrCalculations.GetFCal does).</summary>
		public double WmrFlow(string channel, int index)
		{
			double frm = double.Parse(WmrSetting("CCW")[channel == "B" ? 11 : 8], CultureInfo.InvariantCulture);
			return LoggedValue(index) * (frm == 0 ? 1 : frm);
		}

		/// <summary>A WMR channel's meter index (m3) at the time: the index set (FI) and the volume its flow gave since.</summary>
		public long MeterIndex(string channel, DateTime time)
		{
			double days = Math.Max(0, (time - IndexSet[channel]).TotalDays);
			return long.Parse(WmrSetting("FI=" + channel)[1]) + (long)Math.Round(DailyTotal(delegate(int i) { return WmrFlow(channel, i); }) * days);
		}

		/// <summary>
		/// A WMR channel's day as it reports it by SMS, a 10-bit report (140 bytes): 0xF0, the
		/// channel (0 A, 1 B), the message format, the flow rate units, the day's start (seconds
		/// since 2000), the flow total units, the meter index (3 bytes), the range 0 to 255.5 and
		/// the 96 flows of 10 bits (in quarters), highest bit first.
		/// </summary>
		public byte[] WmrReport10Bit(string channel, DateTime day)
		{
			string[] channels = WmrSetting("CCW");
			long index = MeterIndex(channel, day.AddDays(1));
			byte[] report = new byte[140];
			report[0] = 0xF0;
			report[1] = (byte)(channel == "B" ? 1 : 0);
			report[2] = byte.Parse(channels[1]);
			report[3] = byte.Parse(channels[4]);
			BitConverter.GetBytes((uint)(day - new DateTime(2000, 1, 1)).TotalSeconds).CopyTo(report, 4);
			report[8] = byte.Parse(channels[5]);
			report[9] = (byte)index;
			report[10] = (byte)(index >> 8);
			report[11] = (byte)(index >> 16);
			BitConverter.GetBytes(255.5f).CopyTo(report, 16);
			Pack(report, 160, 10, delegate(int i) { return (int)Math.Round(WmrFlow(channel, i) * 4); });
			return report;
		}

		private static byte[] Latin1(string text)
		{
			return Encoding.GetEncoding(28591).GetBytes(text);
		}
	}
}
