/*
 * Event data that carries one AutoGapSettings entry to handlers of AutoGapSettingsEventHandler.
 */
using System;

namespace DalleRex.GapFill
{
    public class AutoGapSettingsEventArgs : EventArgs
    {
        public AutoGapSettings Settings;

        public AutoGapSettingsEventArgs(AutoGapSettings a_Settings)
        {
            Settings = a_Settings;
        }
    }
}
