/*
 * Carries the logger whose programming has just finished, for the LoggerProgrammed event.
 */
namespace Valmebex.Logger.DeltaSeries.UI
{
	using System;

	public class ProgrammedLoggedArgs : EventArgs
	{
		public DeltaLogger Logger { get; private set; }

		public ProgrammedLoggedArgs(DeltaLogger logger)
		{
			this.Logger = logger;
		}
	}
}
