using System;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// What a file format is asked to do with its file: a plain export, the first (Initial),
	/// enabling, disabling or added-data file of a point, and whether to append to or overwrite
	/// an existing file (flags that may be combined).
	/// </summary>
	[Flags]
	public enum FileAction
	{
		None = 0,
		Export = 0x1,
		Initial = 0x2,
		Enable = 0x4,
		Disable = 0x8,
		AddData = 0x10,
		Append = 0x20,
		Overwrite = 0x40
	}
}
