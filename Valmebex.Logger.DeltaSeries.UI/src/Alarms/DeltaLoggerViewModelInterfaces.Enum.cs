/*
 * Two plain enums: which parts are edited (profile, envelope or both) and which handle kind.
 */
using System.Diagnostics.CodeAnalysis;


namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    public enum ProfileEditMode
    {
        ProfileOnly,
        EnvelopeOnly,
        Both
    }

    public enum HandleType
    {
        Profile,
        EnvelopeHigh,
        EnvelopeLow
    }
}
