using System.Globalization;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>The logger's firmware version (such as 3.04); compared with numbers to tell what it supports.</summary>
	public class SoftwareVersion
	{
		public double Version;

		public override string ToString()
		{
			return Version.ToString("0.00", CultureInfo.CurrentCulture);
		}

		public static bool operator <=(SoftwareVersion version, double value)
		{
			return version.Version <= value;
		}

		public static bool operator >=(SoftwareVersion version, double value)
		{
			return version.Version >= value;
		}
	}
}
