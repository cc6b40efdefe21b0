using System;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
    /// <summary>
    /// One display row of a channel: a numeric value with units, or a preformatted string when
    /// UseCustomValueString is true.
    /// </summary>
    public class ChannelValue
    {
        #region Properties

        /// <summary>
        /// Gets or sets the display name for the channel value.
        /// </summary>
        public String DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the units that this value are measured in.
        /// </summary>
        public DataUnitsType Units { get; set; }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public Double Value { get; set; }

        /// <summary>
        /// When true, CustomValueString is shown in place of Value and Units, as with pump run
        /// times.
        /// </summary>
        public Boolean UseCustomValueString { get; set; }

        public String CustomValueString { get; set; }

        #endregion
    }
}
