using System;

namespace Valmebex.SerialComms
{
	/// <summary>
	/// The settings a CommsSetupControl offers besides the port, which it always offers.
	/// </summary>
	[Flags]
	public enum ControlFlags
	{
		NoControls = 0,
		BaudRate = 0x1,
		DataBits = 0x2,

		None = NoControls
	}
}
