using System;

namespace DalleRex.CommonData
{
	/// <summary>The kind of a node of the database tree; a bit each, so masks can be formed.</summary>
	[Flags]
	public enum ObjectType
	{
		None = 0,
		Database = 0x1,
		ViewRoot = 0x2,
		View = 0x4,
		Group = 0x8,
		SubGroup = 0x10,
		Site = 0x20,
		LoggingFunction = 0x40,
		EventConfiguration = 0x80
	}
}
