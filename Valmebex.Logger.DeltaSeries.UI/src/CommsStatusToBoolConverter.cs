/*
 * One-way WPF converter from a communications status to a bool, where the presence of a converter
 * parameter flips which status counts as true.
 */
using System;
using System.Windows.Data;

namespace Valmebex.Logger.DeltaSeries.UI
{
   [ValueConversion(typeof(CommsStatus), typeof(Boolean))]
    class CommsStatusToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // value must be a boxed CommsStatus; anything else makes this cast throw.
            CommsStatus status = (CommsStatus)value;
           
            // Idle gives true only when a parameter is given, and Active gives true only when none
            // is given. Any other status gives false. So a binding with no parameter is true while
            // Active, and a binding with any parameter, even an empty string, is true while Idle.
            switch (status)
            {
                case CommsStatus.Idle:
                    if (parameter != null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }


                case CommsStatus.Active:
                    if (parameter == null)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }

            }

            return false;
        }

        /// <summary>
        /// Binding back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
