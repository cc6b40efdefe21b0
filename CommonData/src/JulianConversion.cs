using System;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Converts between DateTime and the loggers' Julian seconds: whole seconds since midnight at
	/// the start of 1 January 1990. A PrimeLog logger counts its clock and its stored times so.
	/// </summary>
	public class JulianConversion
	{
		/// <summary>The time the Julian seconds count from.</summary>
		public static readonly DateTime Epoch = new DateTime(1990, 1, 1);

		/// <summary>The seconds from the epoch to the time (0 for times before it).</summary>
		public uint DateTimeToJulSecs(DateTime time)
		{
			return time <= Epoch ? 0 : (uint)(time - Epoch).TotalSeconds;
		}

		public DateTime JulianToDateTime(long julianSeconds)
		{
			return Epoch.AddSeconds(julianSeconds);
		}
	}
}
