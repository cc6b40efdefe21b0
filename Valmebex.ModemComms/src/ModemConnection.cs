using System;
using System.IO;
using Valmebex.SerialComms;

namespace Valmebex.ModemComms
{
	/// <summary>A dial-up call in progress: the bytes sent to and received from the far end.</summary>
	public class ModemConnection
	{
		private Stream m_Stream;
		private IDisposable m_Owner;
		private int m_TimeoutPeriod = 20;

		public ModemConnection(Stream stream, IDisposable owner)
		{
			m_Stream = stream;
			m_Owner = owner;
		}

		/// <summary>Seconds to wait for the far end's bytes.</summary>
		public int TimeoutPeriod { get { return m_TimeoutPeriod; } set { m_TimeoutPeriod = value; } }

		public void Send(byte[] data)
		{
			m_Stream.Write(data, 0, data.Length);
			m_Stream.Flush();
		}

		/// <summary>Reads exactly count bytes; SCTimeoutException when they do not come in time.</summary>
		public void Receive(byte[] buffer, int offset, int count)
		{
			m_Stream.ReadTimeout = m_TimeoutPeriod * 1000;
			while (count > 0)
			{
				int read;
				try
				{
					read = m_Stream.Read(buffer, offset, count);
				}
				catch (Exception)
				{
					throw new SCTimeoutException();
				}
				if (read <= 0)
					throw new SCTimeoutException();
				offset += read;
				count -= read;
			}
		}

		public void Close()
		{
			m_Stream.Close();
			if (m_Owner != null)
				m_Owner.Dispose();
		}
	}
}
