using System;

namespace Valmebex.SerialComms
{
	/// <summary>Nothing (or not all) of a reply arrived within the port's timeout.</summary>
	public class SCTimeoutException : Exception
	{
		public SCTimeoutException() : base("Timed out waiting for the device")
		{
		}
	}
}
