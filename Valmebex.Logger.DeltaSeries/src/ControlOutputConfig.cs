using System.Collections.Generic;
using Valmebex.Logger.DeltaSeries.Commands;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>A control output of the logger (a relay it switches): its setup and its regular and automatic schedules.</summary>
	public class ControlOutputConfig
	{
		public ControlOutputConfig(int index)
		{
			Index = index;
			SetupCommand = new ControlOutputSetup(index);
			RegularOutput = new RegularControlOutput(index);
			AutomaticOutput = new AutomaticControlOutput(index);
		}

		public int Index { get; private set; }
		public ControlOutputSetup SetupCommand { get; private set; }
		public RegularControlOutput RegularOutput { get; private set; }
		public AutomaticControlOutput AutomaticOutput { get; private set; }

		public IEnumerable<DeltaCommand> GetCommands()
		{
			return new DeltaCommand[] { SetupCommand, RegularOutput, AutomaticOutput };
		}
	}
}
