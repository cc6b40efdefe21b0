using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Args
{
	/// <summary>
	/// A board's current values: !CV=board,"name",flow,flow units,pressure,pressure units,
	/// Pressure|Depth,main battery (V),aux battery (V),signal strength (%).
	/// </summary>
	public class LoggerCurrentValuesArgs : XiLogArgs
	{
		public BoardProperties.BoardType Board;
		public string Name = "";
		public double Flow;
		public string FlowUnits = "";
		public double Pressure;
		public string PressureUnits = "";
		public string PressureDepthDescription = "Pressure";
		public double MainBattery;
		public double AuxBattery;
		public int SignalStrength;

		public LoggerCurrentValuesArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 10; } }

		protected override void Parse(string[] p)
		{
			Board = ToBoard(p[0]);
			Name = p[1];
			Flow = ToDouble(p[2]);
			FlowUnits = p[3];
			Pressure = ToDouble(p[4]);
			PressureUnits = p[5];
			PressureDepthDescription = p[6];
			MainBattery = ToDouble(p[7]);
			AuxBattery = ToDouble(p[8]);
			SignalStrength = (int)ToDouble(p[9]);
		}
	}
}
