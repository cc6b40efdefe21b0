// Stand-in for a PrimeLog logger (the device at the other end of the COM port or the modem
// call). It listens on a TCP port of 127.0.0.1 and answers the PrimeLog wire protocol of
// DalleRex.PrimeLogComms: frames of [length, address, address, command, payload..., checksum],
// answered by [length, command, status, payload..., checksum]. It keeps what it is programmed
// with (host blocks, logging functions, triggers, phone numbers, conversion table, clock),
// answers reads with it, and serves logged data and events made up from those settings.
// A connection that starts with "ATD<number>\r" (the modem stand-in dialling) talks to the
// logger of that number; any other connection talks to the logger of the serial port.
//   mono bin/stubs/DalleRexStubs.exe primelog [tcp port, default 7014] [serial number, default 12345]
//                                   [hours of history a programmed function starts with, default 0]
// The settings file redirects a COM port to it (section SerialComms, COM1="127.0.0.1:7014") and
// gives it to the modem stand-in (section ModemComms, StandInAddress="127.0.0.1:7014").
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DalleRex.Stubs
{
	/// <summary>The state of one simulated PrimeLog logger and its answers to the wire commands.</summary>
	public class SimulatedPrimeLog
	{
		public static readonly DateTime Epoch = new DateTime(1990, 1, 1);
		private static readonly uint[] IntervalSeconds = { 0, 1, 2, 3, 4, 5, 10, 15, 20, 30, 60, 120, 180, 240, 300, 600, 900, 1200, 1800, 3600, 7200, 10800, 14400, 21600, 43200, 86400 };
		public const uint BufferSize = 20000;

		public uint SerialNumber;
		public byte LoggerType = 10;
		public TimeSpan ClockOffset = TimeSpan.Zero;
		public Dictionary<int, byte[]> HostBlocks = new Dictionary<int, byte[]>();
		/// <summary>The 32 configuration bytes of each logging function, by its CVR.</summary>
		public SortedDictionary<int, byte[]> Functions = new SortedDictionary<int, byte[]>();
		public Dictionary<int, DateTime> FunctionStart = new Dictionary<int, DateTime>();
		public Dictionary<int, byte[]> EventTriggers = new Dictionary<int, byte[]>();
		public Dictionary<int, byte[]> OutputTriggers = new Dictionary<int, byte[]>();
		public Dictionary<int, byte[]> PhoneNumbers = new Dictionary<int, byte[]>();
		public Dictionary<int, byte[]> ConversionTable = new Dictionary<int, byte[]>();
		public Dictionary<int, byte[]> Stored = new Dictionary<int, byte[]>();
		public DateTime Programmed = DateTime.MinValue;
		public int FactoryResets;
		/// <summary>Hours of history a newly programmed function has, as though it had been logging that long.</summary>
		public double HistoryHours;

		public SimulatedPrimeLog(uint serialNumber)
		{
			SerialNumber = serialNumber;
		}

		public DateTime Now { get { return DateTime.Now + ClockOffset; } }

		public static uint Pack(DateTime time)
		{
			uint seconds = time <= Epoch ? 0 : (uint)(time - Epoch).TotalSeconds;
			return ((seconds / 86400) << 17) | (seconds % 86400);
		}

		public static DateTime Unpack(uint packed)
		{
			return Epoch.AddDays(packed >> 17).AddSeconds(packed & 0x1FFFF);
		}

		/// <summary>The reply to a request frame (already checked), or null to stay silent.</summary>
		public byte[] Answer(byte[] request)
		{
			byte command = request[3];
			int last = request.Length - 2;
			byte[] payload = new byte[Math.Max(last - 3, 0)];
			Array.Copy(request, 4, payload, 0, payload.Length);
			lock (this)
			{
				switch (command)
				{
					case 0x04:
						return Reply(command, Concat(BitConverter.GetBytes(SerialNumber), new byte[] { LoggerType, 1, 0 }));
					case 0x05:
						ClockOffset = Unpack(BitConverter.ToUInt32(payload, 0)) - DateTime.Now;
						return Reply(command, null);
					case 0x06:
						return Reply(command, BitConverter.GetBytes(Pack(Now)));
					case 0x10:
						PhoneNumbers[payload[0]] = Slice(payload, 1, 20);
						return Reply(command, null);
					case 0x11:
						return Reply(command, Concat(new byte[] { payload[0] }, Get(PhoneNumbers, payload[0], 20)));
					case 0x22:
						return Reply(command, CurrentValues());
					case 0x24:
						// an open transducer reads a few counts above the input's zero, mid-scale 2048
						return Reply(command, Concat(new byte[] { payload[0] }, BitConverter.GetBytes((ushort)(2048 + 3 + payload[0])), BitConverter.GetBytes((short)0)));
					case 0x40:
						Functions[payload[0]] = Slice(payload, 0, 32);
						FunctionStart[payload[0]] = Now.AddHours(-HistoryHours);
						Programmed = Now.AddHours(-HistoryHours);
						return Reply(command, null);
					case 0x41:
						return Functions.ContainsKey(payload[0]) ? Reply(command, FunctionStatus(payload[0])) : Refuse(command);
					case 0x42:
						foreach (int cvr in Functions.Keys)
						{
							if (cvr > payload[0])
								return Reply(command, FunctionStatus(cvr));
						}
						return Refuse(command);
					case 0x44:
						if (Functions.ContainsKey(payload[0]))
							Functions[payload[0]][4] = (byte)(Functions[payload[0]][4] & 0xF8);
						return Reply(command, null);
					case 0x45:
						return Functions.ContainsKey(payload[0]) ? Reply(command, LoggedData(payload[0], BitConverter.ToUInt32(payload, 1), payload[5])) : Refuse(command);
					case 0x50:
						EventTriggers[payload[0]] = Slice(payload, 1, 18);
						return Reply(command, null);
					case 0x52:
						return Reply(command, Concat(new byte[] { payload[0] }, Get(EventTriggers, payload[0], 18)));
					case 0x51:
						OutputTriggers[payload[0]] = Slice(payload, 1, 19);
						return Reply(command, null);
					case 0x53:
						return Reply(command, Concat(new byte[] { payload[0] }, Get(OutputTriggers, payload[0], 19)));
					case 0x54:
						ConversionTable[payload[0]] = Slice(payload, 1, 64);
						return Reply(command, null);
					case 0x55:
						return Reply(command, Concat(new byte[] { payload[0] }, Get(ConversionTable, payload[0], 64)));
					case 0x58:
						int count = Events().Count;
						return Reply(command, Concat(BitConverter.GetBytes((uint)count), BitConverter.GetBytes(0u), BitConverter.GetBytes((uint)count), BitConverter.GetBytes((uint)count)));
					case 0x59:
						return Reply(command, EventRecords(BitConverter.ToUInt32(payload, 0), payload[4]));
					case 0x60:
						HostBlocks[BitConverter.ToUInt16(payload, 0)] = Slice(payload, 2, 60);
						return Reply(command, null);
					case 0x61:
						int block = BitConverter.ToUInt16(payload, 0);
						return Reply(command, Concat(BitConverter.GetBytes((ushort)block), Get(HostBlocks, block, 60)));
					case 0x6C:
						return Reply(command, Concat(BitConverter.GetBytes(1048576u), BitConverter.GetBytes(BufferSize * 4 * (uint)Functions.Count), BitConverter.GetBytes(65536u), BitConverter.GetBytes(600u)));
					case 0x6F:
						foreach (int cvr in new List<int>(Functions.Keys))
							FunctionStart[cvr] = Now.AddHours(-HistoryHours);
						Programmed = Now.AddHours(-HistoryHours);
						return Reply(command, null);
					case 0x7B:
						HostBlocks.Clear(); Functions.Clear(); FunctionStart.Clear(); EventTriggers.Clear();
						OutputTriggers.Clear(); PhoneNumbers.Clear(); ConversionTable.Clear(); Stored.Clear();
						Programmed = DateTime.MinValue;
						FactoryResets++;
						return Reply(command, null);
					case 0x12:
					case 0x23:
					case 0x25:
					case 0x5F:
					case 0x6E:
					case 0x7E:
						return Reply(command, null);
					case 0x13: case 0x16: case 0x17: case 0x18: case 0x19: case 0x1A: case 0x20: case 0x71: case 0x73: case 0x75:
						Stored[command] = payload;
						return Reply(command, null);
					case 0x14: case 0x1B: case 0x1C: case 0x1D: case 0x1E: case 0x1F: case 0x21:
						byte set = (byte)(command == 0x14 ? 0x13 : command == 0x21 ? 0x20 : command - 5);
						return Reply(command, Stored.ContainsKey(set) ? Stored[set] : new byte[1]);
				}
				return Refuse(command);
			}
		}

		private byte[] FunctionStatus(int cvr)
		{
			byte[] config = Functions[cvr];
			DateTime now = Now;
			uint count = Count(cvr, now);
			return Concat(config, new byte[] { config[3] }, BitConverter.GetBytes(0u), BitConverter.GetBytes(count), BitConverter.GetBytes(count), BitConverter.GetBytes(Pack(now)));
		}

		private static uint Interval(byte[] config)
		{
			return config[3] < IntervalSeconds.Length && config[3] > 0 ? IntervalSeconds[config[3]] : 900;
		}

		/// <summary>When the function's first reading was taken: its start, rounded up to its interval.</summary>
		private DateTime FirstReading(int cvr)
		{
			byte[] config = Functions[cvr];
			uint interval = Interval(config);
			DateTime start = (config[4] & 0x7) == 1 && BitConverter.ToUInt32(config, 9) != 0 ? Unpack(BitConverter.ToUInt32(config, 9)) : FunctionStart[cvr];
			uint seconds = (uint)(start - Epoch).TotalSeconds;
			seconds += (interval - seconds % interval) % interval;
			return Epoch.AddSeconds(seconds);
		}

		/// <summary>The number of readings taken by now (none while logging is off), at most the buffer size.</summary>
		private uint Count(int cvr, DateTime now)
		{
			byte[] config = Functions[cvr];
			if ((config[4] & 0x7) == 0)
				return 0;
			DateTime first = FirstReading(cvr);
			if ((config[4] & 0x7) == 1 && BitConverter.ToUInt32(config, 13) != 0 && Unpack(BitConverter.ToUInt32(config, 13)) <= now)
				now = Unpack(BitConverter.ToUInt32(config, 13)).AddSeconds(-1);
			if (now < first)
				return 0;
			return (uint)Math.Min(BufferSize, (now - first).TotalSeconds / Interval(config) + 1);
		}

		/// <summary>The reading of the function (CVR = channel * 8 + kind) at the time, in base units.</summary>
		public float Value(int cvr, DateTime time)
		{
			int channel = cvr / 8;
			int kind = cvr % 8;
			double wave = (channel + 1) * (10 + 5 * Math.Sin(2 * Math.PI * (time - Epoch).TotalSeconds / 86400));
			switch (kind)
			{
				case 1: return (float)(wave * 0.9);
				case 2: return (float)(wave + 1.5);
				case 3:
					DateTime start = FunctionStart.ContainsKey(cvr) ? FunctionStart[cvr] : Programmed;
					return (float)Math.Max(0, (time - start).TotalHours * (channel + 1) * 36);
				default: return (float)wave;
			}
		}

		private byte[] LoggedData(int cvr, uint position, byte wanted)
		{
			DateTime now = Now;
			uint count = Count(cvr, now);
			int number = (int)Math.Max(0, Math.Min(Math.Min((long)wanted, 30), (long)count - position));
			DateTime first = FirstReading(cvr);
			uint interval = Interval(Functions[cvr]);
			byte[] data = new byte[number * 4];
			for (int i = 0; i < number; i++)
				Array.Copy(BitConverter.GetBytes(Value(cvr, first.AddSeconds((position + i) * (double)interval))), 0, data, i * 4, 4);
			return Concat(new byte[] { (byte)cvr }, BitConverter.GetBytes(position), new byte[] { (byte)number }, data);
		}

		private byte[] CurrentValues()
		{
			DateTime now = Now;
			byte[] values = new byte[52];
			for (int channel = 0; channel < 6; channel++)
			{
				Array.Copy(BitConverter.GetBytes(Value(channel * 8, now)), 0, values, 8 * channel, 4);
				Array.Copy(BitConverter.GetBytes(Value(channel * 8 + 3, now)), 0, values, 8 * channel + 4, 4);
			}
			Array.Copy(BitConverter.GetBytes((ushort)(2048 + (int)(Value(16, now) * 10))), 0, values, 48, 2);
			Array.Copy(BitConverter.GetBytes((ushort)(2048 + (int)(Value(40, now) * 10))), 0, values, 50, 2);
			return values;
		}

		/// <summary>
		/// The events since programming, as 8-byte records [time(4), type&lt;&lt;4|state, channel, value(2)]:
		/// logging started (channel 0xFF: none), then for each digital input used as a pump, overflow
		/// or rain gauge an input change every hour (on at the hour, off 20 minutes later).
		/// </summary>
		public List<byte[]> Events()
		{
			List<byte[]> events = new List<byte[]>();
			if (Programmed == DateTime.MinValue)
				return events;
			events.Add(Record(Programmed, 1, 1, 0xFF, 0));
			DateTime now = Now;
			for (DateTime hour = Programmed.Date.AddHours(Programmed.Hour + 1); hour < now && events.Count < 400; hour = hour.AddHours(1))
			{
				foreach (int channel in new int[] { 0, 1, 3, 4 })
				{
					byte[] block;
					if (!HostBlocks.TryGetValue(4 + channel, out block) || block[0] < 2 || block[0] > 4)
						continue;
					events.Add(Record(hour, 3, 1, channel, 1));
					if (hour.AddMinutes(20) < now)
						events.Add(Record(hour.AddMinutes(20), 3, 0, channel, 0));
				}
			}
			return events;
		}

		private static byte[] Record(DateTime time, int type, int state, int channel, short value)
		{
			return Concat(BitConverter.GetBytes(Pack(time)), new byte[] { (byte)(type << 4 | state), (byte)channel }, BitConverter.GetBytes(value));
		}

		private byte[] EventRecords(uint position, byte wanted)
		{
			List<byte[]> events = Events();
			int number = (int)Math.Max(0, Math.Min(Math.Min((long)wanted, 15), events.Count - (long)position));
			byte[] reply = Concat(BitConverter.GetBytes(position), new byte[] { (byte)number });
			for (int i = 0; i < number; i++)
				reply = Concat(reply, events[(int)position + i]);
			return reply;
		}

		private static byte[] Get(Dictionary<int, byte[]> store, int key, int length)
		{
			byte[] value;
			return store.TryGetValue(key, out value) ? value : new byte[length];
		}

		private static byte[] Slice(byte[] bytes, int offset, int length)
		{
			byte[] slice = new byte[length];
			Array.Copy(bytes, offset, slice, 0, Math.Max(0, Math.Min(length, bytes.Length - offset)));
			return slice;
		}

		private static byte[] Concat(params byte[][] parts)
		{
			MemoryStream all = new MemoryStream();
			foreach (byte[] part in parts)
			{
				if (part != null)
					all.Write(part, 0, part.Length);
			}
			return all.ToArray();
		}

		private static byte[] Reply(byte command, byte[] payload)
		{
			return Frame(command, 0, payload);
		}

		private static byte[] Refuse(byte command)
		{
			return Frame(command, 1, null);
		}

		/// <summary>The answer to a request the logger cannot make sense of.</summary>
		public static byte[] Refusal(byte command)
		{
			return Refuse(command);
		}

		private static byte[] Frame(byte command, byte status, byte[] payload)
		{
			int length = 4 + (payload == null ? 0 : payload.Length);
			byte[] frame = new byte[length];
			frame[0] = (byte)length;
			frame[1] = command;
			frame[2] = status;
			if (payload != null)
				Array.Copy(payload, 0, frame, 3, payload.Length);
			int sum = 0;
			for (int i = 0; i < length - 1; i++)
				sum += frame[i];
			frame[length - 1] = (byte)(-sum & 0xFF);
			return frame;
		}
	}

	/// <summary>
	/// Serves simulated loggers on a TCP port: the logger of the serial port, and one per phone
	/// number dialled by the modem stand-in.
	/// </summary>
	public class PrimeLogSimulator
	{
		private TcpListener m_Listener;
		private SimulatedPrimeLog m_SerialLogger;
		private Dictionary<string, SimulatedPrimeLog> m_Dialled = new Dictionary<string, SimulatedPrimeLog>();

		private double m_HistoryHours;

		public PrimeLogSimulator(int port, uint serialNumber, double historyHours)
		{
			m_HistoryHours = historyHours;
			m_SerialLogger = new SimulatedPrimeLog(serialNumber);
			m_SerialLogger.HistoryHours = historyHours;
			m_Listener = new TcpListener(IPAddress.Loopback, port);
		}

		public SimulatedPrimeLog SerialLogger { get { return m_SerialLogger; } }
		public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

		/// <summary>The logger answering calls to the number (made when first called).</summary>
		public SimulatedPrimeLog Dialled(string number)
		{
			lock (m_Dialled)
			{
				SimulatedPrimeLog logger;
				if (!m_Dialled.TryGetValue(number, out logger))
				{
					uint serial = 50000;
					foreach (char c in number)
						serial = serial * 31 + c;
					logger = new SimulatedPrimeLog(serial % 900000 + 100000);
					logger.HistoryHours = m_HistoryHours;
					m_Dialled.Add(number, logger);
				}
				return logger;
			}
		}

		public void Start()
		{
			m_Listener.Start();
			Thread thread = new Thread(Accept);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			m_Listener.Stop();
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = m_Listener.AcceptTcpClient();
					Thread thread = new Thread(Serve);
					thread.IsBackground = true;
					thread.Start(client);
				}
			}
			catch (SocketException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Serve(object state)
		{
			TcpClient client = (TcpClient)state;
			SimulatedPrimeLog logger = m_SerialLogger;
			try
			{
				NetworkStream stream = client.GetStream();
				byte[] first = ReadExactly(stream, 3);
				if (Encoding.ASCII.GetString(first) == "ATD")
				{
					StringBuilder number = new StringBuilder();
					for (int b = stream.ReadByte(); b >= 0 && b != '\r'; b = stream.ReadByte())
						number.Append((char)b);
					logger = Dialled(number.ToString());
					first = null;
				}
				while (true)
				{
					byte[] frame;
					if (first != null)
					{
						frame = new byte[first[0]];
						Array.Copy(first, frame, 3);
						byte[] rest = ReadExactly(stream, frame.Length - 3);
						Array.Copy(rest, 0, frame, 3, rest.Length);
						first = null;
					}
					else
					{
						int length = stream.ReadByte();
						if (length < 5)
							break;
						frame = new byte[length];
						frame[0] = (byte)length;
						byte[] rest = ReadExactly(stream, length - 1);
						Array.Copy(rest, 0, frame, 1, rest.Length);
					}
					int sum = 0;
					foreach (byte b in frame)
						sum += b;
					if ((sum & 0xFF) != 0)
						continue;
					byte[] reply;
					try
					{
						reply = logger.Answer(frame);
					}
					catch (ArgumentException)
					{
						reply = SimulatedPrimeLog.Refusal(frame[3]);
					}
					stream.Write(reply, 0, reply.Length);
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				client.Close();
			}
		}

		private static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] bytes = new byte[count];
			for (int offset = 0; offset < count; )
			{
				int read = stream.Read(bytes, offset, count - offset);
				if (read <= 0)
					throw new IOException("Connection closed");
				offset += read;
			}
			return bytes;
		}
	}
}
