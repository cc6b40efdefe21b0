/*
 * Multi-binding converter that maps a pair of float bounds to an AnalogueSensorTypes value and
 * back. Convert reads the lower bound from values[1] and the upper from values[2], ignoring
 * values[0]; ConvertBack returns the sensor type in slot 0 and the bounds in slots 1 and 2.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Valmebex.Logger.DeltaSeries.UI
{
    public class VoltageSensorTypeConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        /// <summary>
        /// Converts the specified values.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values needs at least three entries; bounds boxed as int or double fail these checks
            // and fall through to null.
            if (values[1] is float && values[2] is float)
            {
                float min = (float)values[1];
                float max = (float)values[2];

                // Only a zero minimum matches: min 0 with max 5 gives FiveVoltage_5ma, while min 1
                // with max 5, or min 0 with max 3, gives null.
                if (min == 0)
                {

                    if (max == 2)
                        return AnalogueSensorTypes.FiveVoltage_2ma; //"+/- 2ma";
                    else if (max == 5)
                        return AnalogueSensorTypes.FiveVoltage_5ma; //"+/- 5ma";
                    else if (max == 10)
                        return AnalogueSensorTypes.FiveVoltage_10ma; //"+/- 10ma";
                }
            }

            return null;

        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value is AnalogueSensorTypes)
            {
                AnalogueSensorTypes type = (AnalogueSensorTypes)value;

                switch (type)
                {
                    case AnalogueSensorTypes.FiveVoltage_2ma:
                        // The bounds here are int literals, so the array holds boxed Int32 values.
                        return new object[] { value, 0, 2 };
                    case AnalogueSensorTypes.FiveVoltage_5ma:
                        return new object[] { value, 0, 5 };
                    case AnalogueSensorTypes.FiveVoltage_10ma:
                        return new object[] { value, 0, 10 };
                }
            }

            // Any value that is not an AnalogueSensorTypes, or a type outside the three cases,
            // returns null.
            return null;
        }
        #endregion
    }
}
