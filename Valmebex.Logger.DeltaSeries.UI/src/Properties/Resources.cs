using System.Globalization;
using System.Resources;

namespace Valmebex.Logger.DeltaSeries.UI.Properties
{
    /// <summary>The texts of the alarm profile graph (Properties/Resources.resx).</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Valmebex.Logger.DeltaSeries.UI.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string String_AlarmProfile_Disabled { get { return ResourceManager.GetString("String_AlarmProfile_Disabled", Culture); } }
    }
}
