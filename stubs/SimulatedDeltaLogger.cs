// Stand-in for a DeltaSeries (XiLog+ / PrimeLog+) data logger at the far end of its USB cable.
// The cable's virtual serial link is a serial device server on 127.0.0.1 (the [USB] Devices
// setting names host:port; Valmebex.Communications.USB connects to it). It answers the Delta text
// protocol: "#CODE" asks for a command's values, "#CODE=v1,v2,..." writes them (an empty value
// keeps the one held), and each is answered "dCODE=v1,v2,..." with all the values it holds. It
// keeps what it is programmed with, keeps its clock, and makes its logged data (a log file of data
// blocks, a binary SMS) from its channel settings: a daily curve at each enabled channel's logging
// interval. The positions of the values it reads are those of the library's commands: INF
// (serial, model, firmware, modem, digital, analogue, control outputs), DCn/ACn (enabled, data
// type, units, log interval, ...), DAT (date, time), RLD (start, end, channels, file), SST (delay,
// samples, interval).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DalleRex.Stubs
{
	/// <summary>A simulated Delta logger on its USB cable (see the file's head).</summary>
	public class SimulatedDeltaLogger
	{
		public string SerialNumber = "123456", Model = "XiLog+ Remote 2", Firmware = "3.20";
		public bool HasModem = true;
		public int DigitalChannels = 2, AnalogueChannels = 2, ControlOutputs = 1;
		public TimeSpan ClockOffset = TimeSpan.Zero;
		/// <summary>What the logger holds, by command code: the values as written.</summary>
		public Dictionary<string, string[]> Commands = new Dictionary<string, string[]>();
		/// <summary>The lines it was sent, in order.</summary>
		public List<string> Received = new List<string>();
		/// <summary>Signal strength on the modem's 0-31 scale, and the network it is registered on.</summary>
		public int Signal = 24;
		public string Network = "SimNet";
		public double BaseValue = 10, Amplitude = 4;
		/// <summary>How long it takes to answer a line (a slow link).</summary>
		public TimeSpan ReplyDelay = TimeSpan.Zero;

		private TcpListener m_Listener;
		private List<TcpClient> m_Clients = new List<TcpClient>();
		/// <summary>When the last signal test (SST) took its first sample.</summary>
		private DateTime m_TestStart;

		public SimulatedDeltaLogger()
		{
			// A new logger logs flow on D1 (l/s, 15 minutes) and pressure on A1 (m, 15 minutes).
			Commands["DC1"] = new[] { "1", "1", "9", "30" };
			Commands["AC1"] = new[] { "1", "2", "31", "30" };
		}

		public DateTime Now { get { return DateTime.Now + ClockOffset; } }

		/// <summary>Serves the cable on 127.0.0.1:port (0 picks a free port); returns the port.</summary>
		public int Listen(int port)
		{
			m_Listener = new TcpListener(IPAddress.Loopback, port);
			m_Listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			m_Listener.Start();
			Thread thread = new Thread(AcceptProc) { IsBackground = true };
			thread.Start();
			return ((IPEndPoint)m_Listener.LocalEndpoint).Port;
		}

		/// <summary>Stops listening (the logger is unplugged: its cable link closes).</summary>
		public void Stop()
		{
			m_Listener.Stop();
			lock (m_Clients)
			{
				m_Clients.ForEach(c => c.Close());
				m_Clients.Clear();
			}
		}

		private void AcceptProc()
		{
			try
			{
				while (true)
				{
					TcpClient client = m_Listener.AcceptTcpClient();
					lock (m_Clients)
						m_Clients.Add(client);
					Thread thread = new Thread(delegate() { Serve(client); }) { IsBackground = true };
					thread.Start();
				}
			}
			catch (Exception)
			{
			}
		}

		private void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
					StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string reply = Answer(line.Trim());
						Thread.Sleep(ReplyDelay);
						if (reply != null)
							writer.WriteLine(reply);
					}
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		/// <summary>The reply to one line; null for an empty line.</summary>
		public string Answer(string line)
		{
			if (line.Length == 0)
				return null;
			lock (Received)
				Received.Add(line);
			if (!line.StartsWith("#"))
				return "dERR=" + line;
			int equals = line.IndexOf('=');
			string code = equals < 0 ? line.Substring(1) : line.Substring(1, equals - 1);
			string[] values = equals < 0 ? null : line.Substring(equals + 1).Split(',');
			try
			{
				switch (code)
				{
					case "INF":
						return Reply(code, SerialNumber, Model, Firmware, HasModem ? "1" : "0", Number(DigitalChannels), Number(AnalogueChannels), Number(ControlOutputs));
					case "DAT":
						if (values != null && values.Length > 1 && values[0].Length > 0)
							ClockOffset = DateTime.ParseExact(values[0] + " " + values[1], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) - DateTime.Now;
						return Reply(code, Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
					case "RLD":
						DateTime start = Time(values[0]), end = Time(values[1]);
						return Reply(code, values[0], values[1], values[2], Hex(MakeLogFile(start, end, values[2])));
					case "IMV":
					case "DRV":
						return Reply(code, LiveValues(code == "DRV").ToArray());
					case "SST":
						if (values != null)
							m_TestStart = Now.AddSeconds(values[0].Length > 0 ? int.Parse(values[0]) : 0);
						return Reply(code, Store(code, values));
					case "SSR":
						return Reply(code, m_TestStart.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), m_TestStart.ToString("HH:mm:ss", CultureInfo.InvariantCulture), "2", Value("SST", 1, "0"), Number(Signal), Network);
					case "NTR":
						return Reply(code, "2", Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture), Network, Number(Signal * 100 / 31), "1");
				}
				if (code.StartsWith("RCO"))
					return Reply(code, values[0], values[1], Hex(MakeSwitchingFile(Time(values[0]))));
				return Reply(code, Store(code, values));
			}
			catch (Exception)
			{
				return "d" + code + "=ERR";
			}
		}

		/// <summary>Takes the written values into those held (an empty value keeps the held one) and gives back what is held.</summary>
		private string[] Store(string code, string[] values)
		{
			lock (Commands)
			{
				string[] held;
				Commands.TryGetValue(code, out held);
				held = held ?? new string[0];
				if (values == null)
					return held;
				string[] merged = new string[Math.Max(held.Length, values.Length)];
				for (int i = 0; i < merged.Length; i++)
					merged[i] = i < values.Length && values[i].Length > 0 ? values[i] : i < held.Length ? held[i] : string.Empty;
				Commands[code] = merged;
				return merged;
			}
		}

		/// <summary>A held value of a command; the default when it has none.</summary>
		public string Value(string code, int index, string defaultValue)
		{
			string[] held;
			lock (Commands)
				Commands.TryGetValue(code, out held);
			return held != null && index < held.Length && held[index].Length > 0 ? held[index] : defaultValue;
		}

		private static string Reply(string code, params string[] values)
		{
			return "d" + code + "=" + string.Join(",", values);
		}

		private static string Number(double value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		private static DateTime Time(string text)
		{
			return DateTime.ParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		public static string Hex(IEnumerable<byte> bytes)
		{
			return string.Concat(bytes.Select(b => b.ToString("X2")).ToArray());
		}

		/// <summary>The seconds of the logger's interval codes (the library's TimeInterval numbers).</summary>
		public static double IntervalSeconds(int code)
		{
			double[] seconds = { 0, 0.2, 0.25, 1.0 / 3, 0.5, 1, 2, 3, 4, 5, 6, 7, 8, 10, 11, 12, 14, 15, 20, 30, 40, 60, 120, 180, 240, 300, 360, 420, 480, 600, 900, 1200, 1800, 3600, 7200, 10800, 14400, 21600, 28800, 43200, 86400 };
			return code >= 0 && code < seconds.Length ? seconds[code] : 0;
		}

		/// <summary>The reading of a channel at a time: the daily curve (lowest at 04:00), channel n shifted by n.</summary>
		public double Reading(int channel, DateTime time)
		{
			return BaseValue + channel + Amplitude * Math.Sin((time.TimeOfDay.TotalHours - 10) / 24 * 2 * Math.PI);
		}

		/// <summary>
		/// The log file from start to end: a data block for each enabled channel (DCn and ACn: enabled,
		/// data type, units, interval) of those listed (names separated by ';', none for all), with
		/// the block's minimum and maximum (and for a digital channel its meter reading) in the footer.
		/// </summary>
		public byte[] MakeLogFile(DateTime start, DateTime end, string channels)
		{
			string[] asked = channels.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.TrimEnd('a', 'b', 's')).ToArray();
			List<byte> file = new List<byte>();
			for (int n = 1; n <= DigitalChannels + AnalogueChannels; n++)
			{
				bool digital = n <= DigitalChannels;
				int number = digital ? n : n - DigitalChannels;
				string code = (digital ? "DC" : "AC") + number;
				if (Value(code, 0, "0") != "1" || asked.Length > 0 && !asked.Contains(code.Substring(0, 1) + number))
					continue;
				int interval = int.Parse(Value(code, 3, "30"));
				double seconds = IntervalSeconds(interval);
				if (seconds <= 0)
					continue;
				DateTime first = start.Date.AddSeconds(Math.Ceiling((start - start.Date).TotalSeconds / seconds) * seconds);
				List<float> values = new List<float>();
				for (DateTime t = first; t <= end && values.Count < 65535; t = t.AddSeconds(seconds))
					values.Add((float)Reading(n, t));
				if (values.Count == 0)
					continue;
				file.Add((byte)'D');
				file.Add((byte)((digital ? 0x20 : 0x80) | number));
				file.Add(byte.Parse(Value(code, 1, "1")));
				file.Add(byte.Parse(Value(code, 2, "9")));
				file.Add((byte)interval);
				AddTime(file, first);
				file.AddRange(BitConverter.GetBytes((ushort)values.Count));
				foreach (float value in values)
					file.AddRange(BitConverter.GetBytes(value));
				file.Add(1);
				file.AddRange(BitConverter.GetBytes(values.Min()));
				file.AddRange(BitConverter.GetBytes(values.Max()));
				file.AddRange(BitConverter.GetBytes(digital ? (long)(values.Sum(v => v) * seconds) : 0L));
				file.Add(2);
			}
			return file.ToArray();
		}

		/// <summary>Control output switching since a time: on at 06:00 and off at 18:00 each day.</summary>
		public byte[] MakeSwitchingFile(DateTime start)
		{
			List<byte> file = new List<byte>();
			for (DateTime day = start.Date; day <= Now; day = day.AddDays(1))
			{
				foreach (int hour in new[] { 6, 18 })
				{
					DateTime time = day.AddHours(hour);
					if (time >= start && time <= Now)
					{
						AddTime(file, time);
						file.Add((byte)(hour == 6 ? 1 : 0));
					}
				}
			}
			return file.ToArray();
		}

		/// <summary>
		/// A binary data SMS of a channel's readings from a time (the logger's 10-bit form): code 243
		/// with the meter reading, channel byte, data type, units, interval, time, count, base and
		/// step, the readings packed 10 bits each, the meter reading and its units.
		/// </summary>
		public byte[] MakeDataSMS(int digitalChannel, DateTime start, int count)
		{
			string code = "DC" + digitalChannel;
			int interval = int.Parse(Value(code, 3, "30"));
			double seconds = IntervalSeconds(interval);
			List<byte> sms = new List<byte> { 243, (byte)(0x20 | digitalChannel), byte.Parse(Value(code, 1, "1")), byte.Parse(Value(code, 2, "9")), (byte)interval };
			AddTime(sms, start);
			sms.Add((byte)count);
			float baseValue = (float)(BaseValue - Amplitude), step = (float)(2 * Amplitude / 1000);
			sms.AddRange(BitConverter.GetBytes(baseValue));
			sms.AddRange(BitConverter.GetBytes(step));
			byte[] bits = new byte[(count * 10 + 7) / 8];
			for (int i = 0; i < count; i++)
			{
				int raw = (int)Math.Round((Reading(digitalChannel, start.AddSeconds(i * seconds)) - baseValue) / step);
				for (int b = 0; b < 10; b++)
					if ((raw >> (9 - b) & 1) != 0)
						bits[(i * 10 + b) / 8] |= (byte)(0x80 >> ((i * 10 + b) % 8));
			}
			sms.AddRange(bits);
			sms.AddRange(BitConverter.GetBytes(123456L));
			sms.Add(2);
			return sms.ToArray();
		}

		private List<string> LiveValues(bool derived)
		{
			List<string> values = new List<string> { "3.6", "12.1", Number(Signal) };
			for (int n = 1; n <= DigitalChannels; n++)
				values.AddRange(new[] { "D" + n, "1", Number(Math.Round(Reading(n, Now), 2)), "9", "0", "0", "9" });
			if (!derived)
				for (int n = 1; n <= AnalogueChannels; n++)
					values.AddRange(new[] { "A" + n, Number(Math.Round(Reading(DigitalChannels + n, Now), 2)), "31" });
			return values;
		}

		private static void AddTime(List<byte> bytes, DateTime time)
		{
			bytes.AddRange(new[] { (byte)(time.Year - 2000), (byte)time.Month, (byte)time.Day, (byte)time.Hour, (byte)time.Minute, (byte)time.Second });
		}
	}
}
