using System;

namespace Valmebex.Logger
{
    /// <summary>
    /// Summary description for LoggerCommandFlags.
    /// </summary>
    [Flags]
    public enum LoggerCommandFlags: ulong
    {
        None							= 0,

        /// <summary>
        /// Derived logger command sets start their own bits from here.
        /// </summary>
        InheritedCommandsStart			= 1,
        /// <summary>
        /// Every bit of the low 32 except bit 0; 0xFFFFFFFF - 1 = 0xFFFFFFFE.
        /// </summary>
        AnyResponse		 				= 0xFFFFFFFF - 1,
        /// <summary>
        /// All of the low 32 bits set, matching any command in that range.
        /// </summary>
        Any								= 0xFFFFFFFF,
    }
}
