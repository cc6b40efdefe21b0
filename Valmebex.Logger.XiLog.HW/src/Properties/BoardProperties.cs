using Valmebex.Logger.XiLog.HW.Args;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// One board of a logger (each has up to one digital and one analogue channel) and the values
	/// last read from it: flow, pressure (or depth) and the flow total.
	/// </summary>
	public class BoardProperties
	{
		/// <summary>
		/// The logger's boards by their number in the protocol: the board with the modem holds
		/// channels 1, a second board channels 2.
		/// </summary>
		public enum BoardType
		{
			CommsExpansionBoard = 1,
			Slave = 2,
			Master = 3
		}

		private BoardType m_Board;
		private LoggerCurrentValuesArgs m_CurrentValues;

		public BoardProperties(BoardType board)
		{
			m_Board = board;
			Reset();
		}

		public BoardType Board { get { return m_Board; } }
		public double FlowTotal;
		public double Flow;
		public double Pressure;
		public string FlowDataUnit;
		public string PressureDataUnit;
		/// <summary>"Pressure" or "Depth": what the analogue sensor measures.</summary>
		public string PressureDepthDescription;

		/// <summary>The board's last current values reply; setting it takes its values.</summary>
		public LoggerCurrentValuesArgs CurrentValues
		{
			get { return m_CurrentValues; }
			set
			{
				m_CurrentValues = value;
				Flow = value.Flow;
				FlowDataUnit = value.FlowUnits;
				Pressure = value.Pressure;
				PressureDataUnit = value.PressureUnits;
				PressureDepthDescription = value.PressureDepthDescription;
			}
		}

		public void Reset()
		{
			m_CurrentValues = null;
			FlowTotal = Flow = Pressure = 0;
			FlowDataUnit = PressureDataUnit = "";
			PressureDepthDescription = "Pressure";
		}
	}
}
