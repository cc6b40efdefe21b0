using DalleRex.CommonData;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Args
{
	/// <summary>
	/// A channel's configuration; the first six parameters are common: board,enabled,daily
	/// reports,sensor index,logging function,units (both as the database numbers them).
	/// </summary>
	public abstract class ChannelArgs : XiLogArgs
	{
		public BoardProperties.BoardType Board;
		public bool Enabled;
		public bool DailyReports;
		public int SensorIndex;
		public LoggingFunctionEnum LoggingFunction;
		public DataUnitsEnum Units;

		protected ChannelArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override void Parse(string[] p)
		{
			Board = ToBoard(p[0]);
			Enabled = ToBool(p[1]);
			DailyReports = ToBool(p[2]);
			SensorIndex = int.Parse(p[3].Trim());
			LoggingFunction = (LoggingFunctionEnum)int.Parse(p[4].Trim());
			Units = (DataUnitsEnum)int.Parse(p[5].Trim());
		}
	}

	/// <summary>A digital channel: !CCD=common,FCAL A,FCAL B,contact type,aux power,voltage doubler.</summary>
	public class DigitalChannelArgs : ChannelArgs
	{
		public float FCAL_A;
		public float FCAL_B;
		public int SensorType;
		public bool AuxPower;
		public bool VoltageDoubler;

		public DigitalChannelArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 11; } }

		protected override void Parse(string[] p)
		{
			base.Parse(p);
			FCAL_A = (float)ToDouble(p[6]);
			FCAL_B = (float)ToDouble(p[7]);
			SensorType = int.Parse(p[8].Trim());
			AuxPower = ToBool(p[9]);
			VoltageDoubler = ToBool(p[10]);
		}
	}

	/// <summary>An analogue channel: !CCA=common,base value,zero offset,sensitivity,span.</summary>
	public class AnalogueChannelArgs : ChannelArgs
	{
		public float BaseValue;
		public float ZeroOffset;
		public float Sensitivity;
		public float Span;

		public AnalogueChannelArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 10; } }

		protected override void Parse(string[] p)
		{
			base.Parse(p);
			BaseValue = (float)ToDouble(p[6]);
			ZeroOffset = (float)ToDouble(p[7]);
			Sensitivity = (float)ToDouble(p[8]);
			Span = (float)ToDouble(p[9]);
		}
	}
}
