/*
 * Common base for the alarm profile tooltip adorners. Callers can show or hide either variant for
 * a profile handle through this one type, with the overlay as the adorned element.
 */
using System.Windows;
using System.Windows.Documents;

namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    internal abstract class BaseAlarmProfileTooltipAdorner : Adorner
    {
        public abstract void ShowTooltip(ProfileHandle highlightedHandle);
        public abstract void HideTooltip();

        protected BaseAlarmProfileTooltipAdorner(AlarmProfileGraphOverlay overlay)
            : base(overlay)
        {
            
        }
    }
}
