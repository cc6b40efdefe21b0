using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Valmebex.SerialComms
{
	/// <summary>
	/// A serial link to a device: opens the port of its settings (a COM port, or a serial device
	/// server at host:port), sends bytes, characters and terminated strings, and reads replies
	/// line by line within a timeout. Text can be translated through a character set table (the
	/// GSM alphabet of logger modems) and the traffic is listed in a diagnostics window.
	/// </summary>
	public class SerialPort : IDisposable
	{
		private SerialPortSettings m_Settings = new SerialPortSettings();
		private System.IO.Ports.SerialPort m_Port;
		private TcpClient m_Client;
		private Stream m_Stream;
		private Queue<byte> m_Received = new Queue<byte>();
		private byte[] m_CharSetLookupTable;
		private byte[] m_ReverseLookupTable;
		private DiagnosticsForm m_DiagnosticsForm;
		private int m_TimeoutPeriod = 5;
		private int m_ReceiveDelay = 50;
		private bool m_Cancelled;
		private bool m_OutputConsoleText = true;
		private bool m_BinaryData = true;
		private bool m_DeviceHasDuplexResponse;
		private string m_OutgoingStringTerminator = "";
		private string m_IncomingStringTerminator = "\n";

		private static byte[] m_GSMCharSetLookupTable;

		static SerialPort()
		{
			// ISO 8859-1 characters whose code differs in the GSM 03.38 alphabet.
			string pc = "@\u00a3$\u00a5\u00e8\u00e9\u00f9\u00ec\u00f2\u00c7\u00d8\u00f8\u00c5\u00e5_\u00c6\u00e6\u00df\u00c9\u00a4\u00a1\u00c4\u00d6\u00d1\u00dc\u00a7\u00bf\u00e4\u00f6\u00f1\u00fc\u00e0";
			byte[] gsm = { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0B, 0x0C, 0x0E, 0x0F, 0x11, 0x1C, 0x1D, 0x1E, 0x1F, 0x24, 0x40, 0x5B, 0x5C, 0x5D, 0x5E, 0x5F, 0x60, 0x7B, 0x7C, 0x7D, 0x7E, 0x7F };
			m_GSMCharSetLookupTable = new byte[256];
			for (int i = 0; i < 256; i++)
				m_GSMCharSetLookupTable[i] = (byte)i;
			for (int i = 0; i < pc.Length; i++)
				m_GSMCharSetLookupTable[pc[i]] = gsm[i];
		}

		/// <summary>Maps each PC character code (the index) to the GSM alphabet code.</summary>
		public static byte[] GSMCharSetLookupTable { get { return m_GSMCharSetLookupTable; } }

		public SerialPortSettings Settings { get { return m_Settings; } set { m_Settings = value; } }

		/// <summary>How long (seconds) to wait for a reply.</summary>
		public int TimeoutPeriod { get { return m_TimeoutPeriod; } set { m_TimeoutPeriod = value; } }

		/// <summary>Pause (ms) after sending before the reply is read.</summary>
		public int ReceiveDelay { get { return m_ReceiveDelay; } set { m_ReceiveDelay = value; } }

		/// <summary>Set to give up waiting for the device.</summary>
		public bool Cancelled { get { return m_Cancelled; } set { m_Cancelled = value; } }

		/// <summary>List the traffic as text (else as hex) in the diagnostics.</summary>
		public bool OutputConsoleText { get { return m_OutputConsoleText; } set { m_OutputConsoleText = value; } }

		/// <summary>Bytes are sent as given; when false, each Send is text and ends with the outgoing terminator.</summary>
		public bool BinaryData { get { return m_BinaryData; } set { m_BinaryData = value; } }

		/// <summary>The device echoes what it is sent; the echo is read and dropped.</summary>
		public bool DeviceHasDuplexResponse { get { return m_DeviceHasDuplexResponse; } set { m_DeviceHasDuplexResponse = value; } }

		public string OutgoingStringTerminator { get { return m_OutgoingStringTerminator; } set { m_OutgoingStringTerminator = value; } }
		public string IncomingStringTerminator { get { return m_IncomingStringTerminator; } set { m_IncomingStringTerminator = value; } }

		/// <summary>Translation of sent character codes (index) to the device's; null for none. Replies are translated back.</summary>
		public byte[] CharSetLookupTable
		{
			get { return m_CharSetLookupTable; }
			set
			{
				m_CharSetLookupTable = value;
				m_ReverseLookupTable = null;
				if (value == null)
					return;
				m_ReverseLookupTable = new byte[256];
				for (int i = 255; i >= 0; i--)
					if (value[i] != i || m_ReverseLookupTable[value[i]] == 0)
						m_ReverseLookupTable[value[i]] = (byte)i;
			}
		}

		public DiagnosticsForm DiagnosticsForm
		{
			get
			{
				if (m_DiagnosticsForm == null)
					m_DiagnosticsForm = new DiagnosticsForm();
				return m_DiagnosticsForm;
			}
		}

		public bool IsOpen { get { return m_Stream != null; } }

		public bool IsConnected { get { return IsOpen; } }

		/// <summary>Opens port number portNo (see SerialPortSettings for the device it names).</summary>
		public bool Connect(IWin32Window owner, int portNo)
		{
			Disconnect();
			m_Settings.PortNumber = portNo;
			m_Cancelled = false;
			string name = m_Settings.PortName;
			int colon = name.LastIndexOf(':');
			int tcpPort;
			if (colon > 0 && int.TryParse(name.Substring(colon + 1), out tcpPort))
			{
				m_Client = new TcpClient(name.Substring(0, colon), tcpPort);
				m_Client.NoDelay = true;
				m_Stream = m_Client.GetStream();
			}
			else
			{
				m_Port = new System.IO.Ports.SerialPort(name, (int)m_Settings.BaudRate, m_Settings.Parity, m_Settings.DataBits, m_Settings.StopBits);
				m_Port.ReadTimeout = 200;
				m_Port.Open();
				m_Stream = m_Port.BaseStream;
			}
			Thread reader = new Thread(ReadProc);
			reader.IsBackground = true;
			reader.Name = "Serial port " + name;
			reader.Start(m_Stream);
			return true;
		}

		public void Disconnect()
		{
			Stream stream = m_Stream;
			m_Stream = null;
			if (stream != null)
				stream.Close();
			if (m_Port != null)
				m_Port.Close();
			if (m_Client != null)
				m_Client.Close();
			m_Port = null;
			m_Client = null;
		}

		public void Dispose()
		{
			Disconnect();
			if (m_DiagnosticsForm != null)
				m_DiagnosticsForm.Dispose();
		}

		/// <summary>Collects what the device sends until the port is closed.</summary>
		private void ReadProc(object state)
		{
			Stream stream = (Stream)state;
			byte[] buffer = new byte[256];
			while (m_Stream == stream)
			{
				int count;
				try
				{
					count = stream.Read(buffer, 0, buffer.Length);
				}
				catch (TimeoutException)
				{
					continue;
				}
				catch (Exception)
				{
					break;
				}
				if (count <= 0)
					break;
				lock (m_Received)
				{
					for (int i = 0; i < count; i++)
						m_Received.Enqueue(m_ReverseLookupTable != null ? m_ReverseLookupTable[buffer[i]] : buffer[i]);
					Monitor.PulseAll(m_Received);
				}
			}
		}

		public bool Send(byte[] data)
		{
			if (!m_BinaryData)
			{
				byte[] terminated = new byte[data.Length + m_OutgoingStringTerminator.Length];
				data.CopyTo(terminated, 0);
				for (int i = 0; i < m_OutgoingStringTerminator.Length; i++)
					terminated[data.Length + i] = (byte)m_OutgoingStringTerminator[i];
				data = terminated;
			}
			return Write(data);
		}

		public bool SendChar(char c)
		{
			return Write(new byte[] { (byte)c });
		}

		/// <summary>Sends the text and the outgoing terminator.</summary>
		public bool SendString(string text)
		{
			return Write(ToBytes(text + m_OutgoingStringTerminator));
		}

		private bool Write(byte[] data)
		{
			Stream stream = m_Stream;
			if (stream == null)
				return false;
			OutputDiagnostics(data, CommsEventType.Transmit);
			byte[] sent = data;
			if (m_CharSetLookupTable != null)
			{
				sent = new byte[data.Length];
				for (int i = 0; i < data.Length; i++)
					sent[i] = m_CharSetLookupTable[data[i]];
			}
			stream.Write(sent, 0, sent.Length);
			stream.Flush();
			if (m_DeviceHasDuplexResponse)
				for (int i = 0; i < data.Length; i++)
					ReadByte(new TimeoutFlag(m_TimeoutPeriod * 1000));
			return true;
		}

		/// <summary>The next byte from the device; SCTimeoutException when none comes in time.</summary>
		private byte ReadByte(TimeoutFlag timeout)
		{
			lock (m_Received)
			{
				while (m_Received.Count == 0)
				{
					if (m_Cancelled || timeout.TimeoutReached)
						throw new SCTimeoutException();
					Monitor.Wait(m_Received, Math.Max(1, timeout.Remaining));
				}
				return m_Received.Dequeue();
			}
		}

		/// <summary>Reads exactly count bytes of a binary reply; SCTimeoutException when they do not come in time.</summary>
		public void Receive(byte[] buffer, int offset, int count)
		{
			TimeoutFlag timeout = new TimeoutFlag(m_TimeoutPeriod * 1000);
			for (int i = 0; i < count; i++)
				buffer[offset + i] = ReadByte(timeout);
		}

		/// <summary>The next line from the device, without its terminator (nor a trailing CR).</summary>
		public string ReadString()
		{
			TimeoutFlag timeout = new TimeoutFlag(m_TimeoutPeriod * 1000);
			StringBuilder line = new StringBuilder();
			while (!EndsWith(line, m_IncomingStringTerminator))
				line.Append((char)ReadByte(timeout));
			return Received(line, m_IncomingStringTerminator.Length);
		}

		/// <summary>
		/// What the device sends until it has been quiet for quietPeriodMs (or, when asked, up to
		/// a terminator), for replies of unknown length; SCTimeoutException if nothing comes.
		/// </summary>
		public string ReadString(int quietPeriodMs, bool stopAtTerminator)
		{
			TimeoutFlag timeout = new TimeoutFlag(m_TimeoutPeriod * 1000);
			StringBuilder text = new StringBuilder();
			text.Append((char)ReadByte(timeout));
			try
			{
				while (!(stopAtTerminator && EndsWith(text, m_IncomingStringTerminator)) && !timeout.TimeoutReached)
					text.Append((char)ReadByte(new TimeoutFlag(Math.Min(quietPeriodMs, timeout.Remaining))));
			}
			catch (SCTimeoutException)
			{
			}
			return Received(text, 0).TrimEnd('\r', '\n');
		}

		/// <summary>Drops whatever the device has sent and is not read yet.</summary>
		public void FlushPort()
		{
			lock (m_Received)
				m_Received.Clear();
		}

		public void OutputDiagnostics(byte[] data, CommsEventType type)
		{
			string text;
			if (m_OutputConsoleText || type == CommsEventType.CommandSeparator)
				text = Encoding.GetEncoding(28591).GetString(data);
			else
				text = BitConverter.ToString(data).Replace('-', ' ') + "\r";
			DiagnosticsForm.Output(text, type);
		}

		private string Received(StringBuilder text, int terminatorLength)
		{
			string received = text.ToString(0, text.Length - terminatorLength);
			OutputDiagnostics(ToBytes(text.ToString()), CommsEventType.Receive);
			return received.TrimEnd('\r');
		}

		private static bool EndsWith(StringBuilder text, string end)
		{
			if (end.Length == 0 || text.Length < end.Length)
				return end.Length == 0 && text.Length > 0;
			return text.ToString(text.Length - end.Length, end.Length) == end;
		}

		private static byte[] ToBytes(string text)
		{
			byte[] bytes = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
				bytes[i] = (byte)text[i];
			return bytes;
		}
	}
}
