using System;
using System.Linq;

namespace Valmebex.Utilities
{
	/// <summary>The modes the program is started in by its command line switches.</summary>
	public static class ModeSwitches
	{
		/// <summary>True when started with -DEV: developer mode, with more detail in error messages and logs.</summary>
		public static bool IsDeveloperMode
		{
			get { return Environment.GetCommandLineArgs().Any(a => a.Equals("-DEV", StringComparison.OrdinalIgnoreCase)); }
		}
	}
}
