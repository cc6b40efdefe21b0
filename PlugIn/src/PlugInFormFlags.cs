using System;

namespace DalleRex.PlugIn
{
	[Flags]
	public enum PlugInFormFlags
	{
		None = 0,
		Nothing = 0,
		DONT_DISPLAY_FORM = 1,
		PropertiesOnly = 2
	}
}
