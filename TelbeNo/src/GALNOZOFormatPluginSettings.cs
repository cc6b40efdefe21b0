/*
 * Holds the export options that FormatPlugin reads on every export: units for flow and pressure,
 * window length in days, whether all data is cut into windows, and whether file names carry a
 * timestamp.
 */
using DalleRex.CommonData;

namespace TelbeNo
{
    public class GALNOZOFormatPluginSettings
    {
        #region Properties

        public DataUnitsType FlowUnit { get; set; }

        public DataUnitsType PressureUnit { get; set; }

        public bool ExportAllData { get; set; }

        public bool ExportNewDataOnly { get; set; }

        public int DayCount { get; set; }

        public bool IsFilenameTimestamp { get; set; }

        #endregion

        /// <summary>
        /// Defaults give LPS flow, METER pressure, 7-day windows and timestamped names;
        /// ExportAllData starts false, so only the latest window is exported.
        /// </summary>
        public GALNOZOFormatPluginSettings()
        {
            FlowUnit = new DataUnitsType(DataUnitsType.GetDefaultUnits(LoggingFunctionEnum.FLOW, DataUnitsEnum.LPS));
            PressureUnit = new DataUnitsType(DataUnitsType.GetDefaultUnits(LoggingFunctionEnum.PRESSURE, DataUnitsEnum.METER));
            DayCount = 7;
            IsFilenameTimestamp = true;
        }
    }
}
