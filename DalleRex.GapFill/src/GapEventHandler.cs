/*
 * Delegate signatures for events that pass a sender together with one settings entry, a settings
 * list or a boolean.
 */
namespace DalleRex.GapFill
{
    public delegate void AutoGapSettingsEventHandler(object obj, AutoGapSettingsEventArgs args);
    public delegate void AutoGapSettingsListEventHandler(object obj, AutoGapSettingsListEventArgs args);
    public delegate void BooleanEventHandler(object obj, BooleanEventArgs args);
}
