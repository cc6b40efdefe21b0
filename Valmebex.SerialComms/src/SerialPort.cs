using System;
using System.IO;
using System.Net.Sockets;
using Valmebex.Utilities;
using Ports = System.IO.Ports;

namespace Valmebex.SerialComms
{
	/// <summary>Thrown when a device does not answer within the port's time-out.</summary>
	public class SCTimeoutException : Exception
	{
		public SCTimeoutException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A connection to a device on a COM port, sending and receiving bytes. The settings file may
	/// redirect a port: section "SerialComms", key "COM{n}" = "host:port" connects to that TCP
	/// address instead (a device reached over the network, or a stand-in).
	/// </summary>
	public class SerialPort : IDisposable
	{
		private Ports.SerialPort m_Port;
		private TcpClient m_Client;
		private Stream m_Stream;
		private int m_TimeoutPeriod = 5;

		/// <summary>Seconds to wait for the device's bytes.</summary>
		public int TimeoutPeriod { get { return m_TimeoutPeriod; } set { m_TimeoutPeriod = value; } }
		public bool IsConnected { get { return m_Stream != null; } }

		/// <summary>The TCP address the settings give for the COM port, or null.</summary>
		public static string RedirectedAddress(byte port)
		{
			string address = new ConfigFile().GetString("SerialComms", "COM" + port, "");
			return address.Length > 0 ? address : null;
		}

		/// <summary>Opens the port (or its redirection) with the settings; false when it cannot be opened.</summary>
		public bool Connect(SerialPortSettings settings)
		{
			Disconnect();
			try
			{
				string address = RedirectedAddress(settings.Port);
				if (address != null)
				{
					string[] parts = address.Split(':');
					m_Client = new TcpClient();
					m_Client.Connect(parts[0], int.Parse(parts[1]));
					m_Client.NoDelay = true;
					m_Stream = m_Client.GetStream();
				}
				else
				{
					m_Port = new Ports.SerialPort("COM" + settings.Port, (int)settings.BaudRate, (Ports.Parity)settings.Parity, settings.DataBits, (Ports.StopBits)(settings.StopBits == StopBits.One ? 1 : settings.StopBits == StopBits.Two ? 2 : 3));
					m_Port.Handshake = settings.FlowControl == FlowControl.RtsCts ? Ports.Handshake.RequestToSend : settings.FlowControl == FlowControl.XOnXOff ? Ports.Handshake.XOnXOff : Ports.Handshake.None;
					m_Port.Open();
					m_Stream = m_Port.BaseStream;
				}
				return true;
			}
			catch (Exception)
			{
				Disconnect();
				return false;
			}
		}

		public bool Send(byte[] data)
		{
			m_Stream.Write(data, 0, data.Length);
			m_Stream.Flush();
			return true;
		}

		/// <summary>Reads exactly count bytes; SCTimeoutException when they do not come in time.</summary>
		public void Receive(byte[] buffer, int offset, int count)
		{
			Receive(m_Stream, m_TimeoutPeriod, buffer, offset, count);
		}

		/// <summary>Reads exactly count bytes from the stream; SCTimeoutException when they do not come within the seconds given.</summary>
		public static void Receive(Stream stream, int timeoutSeconds, byte[] buffer, int offset, int count)
		{
			stream.ReadTimeout = timeoutSeconds * 1000;
			while (count > 0)
			{
				int read;
				try
				{
					read = stream.Read(buffer, offset, count);
				}
				catch (IOException)
				{
					throw new SCTimeoutException("No answer from the device");
				}
				catch (TimeoutException)
				{
					throw new SCTimeoutException("No answer from the device");
				}
				if (read <= 0)
					throw new SCTimeoutException("The device closed the connection");
				offset += read;
				count -= read;
			}
		}

		/// <summary>Drops bytes already received and not read.</summary>
		public void FlushPort()
		{
			if (m_Port != null)
				m_Port.DiscardInBuffer();
			else if (m_Client != null)
			{
				NetworkStream stream = m_Client.GetStream();
				byte[] junk = new byte[256];
				while (stream.DataAvailable)
					stream.Read(junk, 0, junk.Length);
			}
		}

		public void Disconnect()
		{
			if (m_Port != null)
				m_Port.Close();
			if (m_Client != null)
				m_Client.Close();
			m_Port = null;
			m_Client = null;
			m_Stream = null;
		}

		public void Dispose()
		{
			Disconnect();
		}
	}
}
