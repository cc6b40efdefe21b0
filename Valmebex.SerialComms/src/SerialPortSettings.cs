namespace Valmebex.SerialComms
{
	public enum BaudRate
	{
		Baud1200 = 1200,
		Baud2400 = 2400,
		Baud4800 = 4800,
		Baud9600 = 9600,
		Baud19200 = 19200,
		Baud38400 = 38400,
		Baud57600 = 57600,
		Baud115200 = 115200
	}

	public enum Parity { None, Odd, Even, Mark, Space }

	public enum StopBits { One, OnePointFive, Two }

	public enum FlowControl { None, XOnXOff, RtsCts }

	/// <summary>The settings of a serial (COM) port: its number and line settings.</summary>
	public class SerialPortSettings
	{
		private byte m_Port;
		private BaudRate m_BaudRate;
		private Parity m_Parity;
		private int m_DataBits;
		private StopBits m_StopBits;
		private FlowControl m_FlowControl;

		public SerialPortSettings(byte port, BaudRate baudRate, Parity parity, int dataBits, StopBits stopBits, FlowControl flowControl)
		{
			m_Port = port;
			m_BaudRate = baudRate;
			m_Parity = parity;
			m_DataBits = dataBits;
			m_StopBits = stopBits;
			m_FlowControl = flowControl;
		}

		/// <summary>The COM port number (1 for COM1).</summary>
		public byte Port { get { return m_Port; } set { m_Port = value; } }
		public BaudRate BaudRate { get { return m_BaudRate; } }
		public Parity Parity { get { return m_Parity; } }
		public int DataBits { get { return m_DataBits; } }
		public StopBits StopBits { get { return m_StopBits; } }
		public FlowControl FlowControl { get { return m_FlowControl; } }
	}
}
