/*
 * Event data that carries a list of AutoGapSettings entries to AutoGapSettingsListEventHandler
 * handlers; the list is stored as given, not copied.
 */
using System;
using System.Collections.Generic;

namespace DalleRex.GapFill
{
    public class AutoGapSettingsListEventArgs : EventArgs
    {
        public List<AutoGapSettings> Settings;

        public AutoGapSettingsListEventArgs(List<AutoGapSettings> a_Settings)
        {
            Settings = a_Settings;
        }
    }
}
