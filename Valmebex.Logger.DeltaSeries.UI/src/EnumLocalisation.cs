using System.Globalization;
using System.Resources;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// The display texts of enum values (EnumLocalisation.resx), under "String_Enum_" + the enum's
    /// name + "_" + the value's name: time intervals, communication methods, data types, units,
    /// analogue sensor ranges and event kinds.
    /// </summary>
    internal class EnumLocalisation
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Valmebex.Logger.DeltaSeries.UI.EnumLocalisation", typeof(EnumLocalisation).Assembly);
                return resourceMan;
            }
        }

        internal static string String_Enum_AnalogueSensorType_Voltage0To10 { get { return ResourceManager.GetString("String_Enum_AnalogueSensorType_Voltage0To10", resourceCulture); } }
        internal static string String_Enum_AnalogueSensorType_Voltage0To2 { get { return ResourceManager.GetString("String_Enum_AnalogueSensorType_Voltage0To2", resourceCulture); } }
        internal static string String_Enum_AnalogueSensorType_Voltage0To5 { get { return ResourceManager.GetString("String_Enum_AnalogueSensorType_Voltage0To5", resourceCulture); } }
        internal static string String_Enum_AnalogueSensorType_Voltage1To5 { get { return ResourceManager.GetString("String_Enum_AnalogueSensorType_Voltage1To5", resourceCulture); } }
        internal static string String_Enum_AnalogueSensorType_Voltage2dot5To5 { get { return ResourceManager.GetString("String_Enum_AnalogueSensorType_Voltage2dot5To5", resourceCulture); } }
        internal static string String_Enum_EventDataBlockTypes_Pump { get { return ResourceManager.GetString("String_Enum_EventDataBlockTypes_Pump", resourceCulture); } }
        internal static string String_Enum_EventDataBlockTypes_RainGauge { get { return ResourceManager.GetString("String_Enum_EventDataBlockTypes_RainGauge", resourceCulture); } }
    }
}
