using System.IO;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
	/// <summary>
	/// The ADS edition is the one shipped with the ADS logo (ADSLogo.png) beside the program.
	/// </summary>
	public static class ADSUtilities
	{
		public static bool IsADSVersion()
		{
			string file;
			return IsADSVersion(out file);
		}

		public static bool IsADSVersion(out string logoFile)
		{
			logoFile = Path.Combine(Application.StartupPath, "ADSLogo.png");
			return File.Exists(logoFile);
		}
	}
}
