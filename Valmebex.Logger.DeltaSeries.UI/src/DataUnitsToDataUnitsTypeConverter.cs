/*
 * Converts in both directions between a DataUnitsEnum value and a DataUnitsType wrapper for WPF
 * bindings. The direction is chosen by the runtime type of the value together with the requested
 * target type, so Convert and ConvertBack behave the same.
 */
using Valmebex.Logger.DeltaSeries;
using DalleRex.CommonData;
using System;
using System.Windows.Data;

namespace Valmebex.Logger.DeltaSeries.UI
{
    public class DataUnitsToDataUnitsTypeConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The target type must match exactly, so a binding whose target is typed as object or
            // as a nullable enum falls through to null.
            if (value is DataUnitsEnum && targetType == typeof(DataUnitsType))
            {
                return new DataUnitsType((DataUnitsEnum)value);
            }
            if (value is DataUnitsType && targetType == typeof(DataUnitsEnum))
            {
                return ((DataUnitsType)value).DataUnitsEnum;
            }
            // Any other combination returns null and does not pass the value through, including a
            // null value.
            return null;
        }

        /// <summary>
        /// This mirrors Convert exactly, so either binding direction works for either pair of
        /// types.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DataUnitsEnum && targetType == typeof(DataUnitsType))
            {
                return new DataUnitsType((DataUnitsEnum)value);
            }
            if (value is DataUnitsType && targetType == typeof(DataUnitsEnum))
            {
                return ((DataUnitsType)value).DataUnitsEnum;
            }
            return null;
        }

        #endregion
    }
}
