using System;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>One exchange of a transfer with the logger, and the text shown when it is done.</summary>
	internal class TransferStep
	{
		public string Message;
		public Action Run;

		public TransferStep(string message, Action run)
		{
			Message = message;
			Run = run;
		}
	}
}
