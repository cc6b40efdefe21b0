/*
 * One-way WPF binding converter that turns a sequence of TimeInterval values into EnumUIObject
 * items, taking display text from the enum localisation resources under keys that begin with
 * String_Enum_TimeInterval_.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Valmebex.Logger.DeltaSeries.UI
{
    public class TimeIntervalsToEnumUIObjectConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null input yields null; any non-null value that is not a TimeInterval sequence
            // throws.
            if (value != null)
            {
                if (value is IEnumerable<TimeInterval>)
                {
                    IEnumerable<Valmebex.UILibrary.EnumUIObject> ret = TimeIntervalExtensions.GetIntervalsAsUIObject(EnumLocalisation.ResourceManager, "String_Enum_TimeInterval_", (IEnumerable<TimeInterval>)value);
                    return ret;
                }
                else
                    throw new NotImplementedException("Expected IEnumerable<TimeInterval>");
            }

            return null;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Back conversion always throws, so bindings using this converter have to be one-way.
            throw new NotImplementedException();
        }

        #endregion
    }
}
