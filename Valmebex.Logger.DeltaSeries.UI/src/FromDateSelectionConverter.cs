using System;
using System.Windows.Data;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using Valmebex.Logger.DeltaSeries.Additions;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// Defines logic for fields based on Logger, Comms Mode, and Readback
    /// </summary>
    public class FromDateSelectionConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Expects values in the order logger, communication method, readback type. Unresolved
        /// bindings or wrong types give false, and fewer than three values throws.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            //some comms modes can always update the readback range; a direct connection
            //can only update it when the readback is set to From Date.
            bool CanUpdateReadbackRange = false;
            if (values[0] is DeltaLogger && values[1] is CommunicationMethod && values[2] is ReadbackOptions.ReadbackType)
            {
                var Logger = values[0] as DeltaLogger;
                var CommMode = (CommunicationMethod)values[1];
                ReadbackOptions.ReadbackType RangeOption = (ReadbackOptions.ReadbackType)values[2];

                // The requested mode is resolved through the logger first. FTP and modem always
                // allow the change, USB only with FromDate, and any other mode gives false.
                switch (Logger.DetermineCommsMode(CommMode))
                {
                    case CommunicationMethod.Ftp:
                    case CommunicationMethod.Modem:
                        {
                            CanUpdateReadbackRange = true;
                        }
                        break;
                    case CommunicationMethod.Usb:
                       
                        if (RangeOption == ReadbackOptions.ReadbackType.FromDate)
                            CanUpdateReadbackRange = true;
                        break;
                }
            }

            return CanUpdateReadbackRange;
        }

        /// <summary>
        /// One-way converter; a binding that writes back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
