using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Valmebex.Utilities;

namespace Valmebex.Communications.USB
{
	/// <summary>What a line of a USB device's traffic is.</summary>
	public enum OutputType
	{
		/// <summary>A line the PC sent.</summary>
		COMMAND_INPUT,
		/// <summary>A line the device sent.</summary>
		COMMAND_OUTPUT,
		COMMAND_DEVICE_ERROR,
		COMMAND_DEVICE_INFO,
		COMMAND_DEVICE_DEBUG,
		COMMAND_DEVICE_CONFIG,
		COMMAND_NON_BINARY_DATA
	}

	/// <summary>One line of a USB device's traffic, with when it passed.</summary>
	public class InputReceivedEventArgs : EventArgs
	{
		public InputReceivedEventArgs(string data, OutputType outputType)
		{
			TimeStamp = DateTime.Now;
			Data = data;
			OutputType = outputType;
		}

		public DateTime TimeStamp { get; private set; }
		public string Data { get; private set; }
		public OutputType OutputType { get; private set; }
	}

	/// <summary>
	/// A logger on a USB cable: the cable's virtual serial link carries text lines ending in CR LF.
	/// The link is reached as a stream on host:port (a serial device server); the devices the PC
	/// has are listed in the [USB] Devices setting, separated by ';'. Every line sent and received
	/// is reported through Activity.
	/// </summary>
	public class USBDevice : IDisposable
	{
		public delegate void ActivityHandler(USBDevice sender, InputReceivedEventArgs e);

		private const string SECTION = "USB";
		private const string DEVICES = "Devices";

		private readonly object m_Lock = new object();
		private TcpClient m_Client;
		private StreamWriter m_Writer;
		private Queue<string> m_Received = new Queue<string>();

		public USBDevice(string address)
		{
			Address = address;
		}

		/// <summary>The device's link, host:port.</summary>
		public string Address { get; private set; }

		/// <summary>Every line sent to and received from the device, and link errors.</summary>
		public event ActivityHandler Activity;

		/// <summary>Raised once when the device goes away (cable pulled).</summary>
		public event EventHandler Disconnected;

		public bool IsOpen
		{
			get { return m_Client != null; }
		}

		/// <summary>The links of the USB devices this PC has.</summary>
		public static string[] GetDeviceAddresses()
		{
			return new ConfigFile().GetString(SECTION, DEVICES, string.Empty).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).ToArray();
		}

		/// <summary>Opens the link; false when no device answers on it.</summary>
		public bool Open()
		{
			int colon = Address.LastIndexOf(':');
			int port;
			if (colon < 0 || !int.TryParse(Address.Substring(colon + 1), out port))
				return false;
			try
			{
				TcpClient client = new TcpClient(Address.Substring(0, colon), port);
				m_Writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
				m_Client = client;
			}
			catch (SocketException)
			{
				return false;
			}
			Thread reader = new Thread(ReadProc) { IsBackground = true, Name = "USB " + Address };
			reader.Start(m_Client);
			OnActivity(Address, OutputType.COMMAND_DEVICE_INFO);
			return true;
		}

		public void Close()
		{
			TcpClient client = m_Client;
			m_Client = null;
			if (client != null)
				client.Close();
		}

		public void Dispose()
		{
			Close();
		}

		/// <summary>Sends a line without waiting for an answer (the console).</summary>
		public void SendAsync(string line)
		{
			try
			{
				Write(line);
			}
			catch (Exception e)
			{
				OnActivity(e.Message, OutputType.COMMAND_DEVICE_ERROR);
			}
		}

		/// <summary>
		/// Sends a line and waits for the device's answer, the first line isReply accepts (lines
		/// before it are dropped); null when none comes within the timeout or the link fails.
		/// </summary>
		public string SendAndReceive(string line, Func<string, bool> isReply, TimeSpan timeout)
		{
			lock (m_Lock)
			{
				m_Received.Clear();
			}
			try
			{
				Write(line);
			}
			catch (Exception e)
			{
				OnActivity(e.Message, OutputType.COMMAND_DEVICE_ERROR);
				return null;
			}
			DateTime end = DateTime.Now + timeout;
			lock (m_Lock)
			{
				while (IsOpen)
				{
					while (m_Received.Count > 0)
					{
						string reply = m_Received.Dequeue();
						if (isReply(reply))
							return reply;
					}
					TimeSpan left = end - DateTime.Now;
					if (left <= TimeSpan.Zero)
						break;
					Monitor.Wait(m_Lock, left);
				}
			}
			OnActivity("No answer to " + line, OutputType.COMMAND_DEVICE_ERROR);
			return null;
		}

		private void Write(string line)
		{
			StreamWriter writer = m_Writer;
			if (!IsOpen)
				throw new IOException("The device is not connected.");
			writer.WriteLine(line);
			OnActivity(line, OutputType.COMMAND_INPUT);
		}

		private void ReadProc(object state)
		{
			TcpClient client = (TcpClient)state;
			try
			{
				StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					lock (m_Lock)
					{
						m_Received.Enqueue(line);
						Monitor.PulseAll(m_Lock);
					}
					OnActivity(line, OutputType.COMMAND_OUTPUT);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			// Those listening hear of the loss before those waiting for an answer are let go.
			bool wasOpen = m_Client == client;
			m_Client = null;
			client.Close();
			if (wasOpen)
			{
				OnActivity(Address, OutputType.COMMAND_DEVICE_INFO);
				EventHandler handler = Disconnected;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
			lock (m_Lock)
			{
				Monitor.PulseAll(m_Lock);
			}
		}

		private void OnActivity(string data, OutputType type)
		{
			ActivityHandler handler = Activity;
			if (handler != null)
				handler(this, new InputReceivedEventArgs(data, type));
		}
	}
}
