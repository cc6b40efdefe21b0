using System.Windows;
using System.Windows.Media;

namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    /// <summary>
    /// Primitive Drawing object to draw the Profile if some sort
    /// </summary>
    public class ProfilePrimitive : DrawingVisual
    {
        public ProfilePrimitive()
        {

        }
    }

}
