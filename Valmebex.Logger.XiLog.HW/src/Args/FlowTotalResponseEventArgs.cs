using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Properties;

namespace Valmebex.Logger.XiLog.HW.Args
{
	/// <summary>A board's flow totaliser: !FT=board,total.</summary>
	public class FlowTotalResponseEventArgs : XiLogArgs
	{
		public BoardProperties.BoardType Board;
		public double FlowTotal;

		public FlowTotalResponseEventArgs(TextLoggerResponseEventArgs e) : base(e)
		{
		}

		protected override int ParameterCount { get { return 2; } }

		protected override void Parse(string[] p)
		{
			Board = ToBoard(p[0]);
			FlowTotal = ToDouble(p[1]);
		}
	}
}
