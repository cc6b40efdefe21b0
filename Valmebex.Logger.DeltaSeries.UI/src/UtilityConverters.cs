/*
 * Two WPF binding converters for the logger UI. One turns a numeric fraction into a whole-percent
 * label for display only. The other passes the first bound value to the target and, on the way
 * back, splits a chosen TimeInterval into three source values: the chosen one plus a smaller
 * paired interval, written to both the second and third sources.
 */
#region Using Directives

using System;
using System.Windows.Data;

#endregion

namespace Valmebex.Logger.DeltaSeries.UI {
	/// <summary>
	/// One-way only: ConvertBack refuses, so bind it in OneWay or OneTime mode.
	/// </summary>
	public class FloatToPercentageConverter : IValueConverter {


		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			double olvalue;

			// Parses the value's text form with the thread's current culture, not the culture
			// argument; text that does not parse yields null, so the target shows nothing.
			if (Double.TryParse(value.ToString(), out olvalue)) {
				// Multiplies by 100 and floors, so 0.256 becomes 25.6 and then "25%". Floor rounds
				// toward negative infinity, so -0.251 gives -25.1 and then "-26%".
				return Math.Floor(olvalue * 100) + "%";
			} 
			else {
				return null;
			}
	    }

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Convert forwards only values[0], so the other bindings matter only as targets for
    /// ConvertBack.
    /// </summary>
    public class AnalogSampleIntervalMulticonverter : IMultiValueConverter {

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return values[0];
        }

		/// <summary>
		/// Always returns three entries, so the MultiBinding should hold three bindings in this
		/// order. Slot 0 is the chosen interval and slots 1 and 2 get its pair from the table. For
		/// example, Minute3 yields { Minute3, Second30, Second30 } and Minute10 yields { Minute10,
		/// Minute4, Minute4 }. A value that matches no case leaves slots 1 and 2 null.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            if (value is TimeInterval) {
                object[] values = new object[3] { (TimeInterval)value, null, null };
                switch ((TimeInterval)values[0]) {
                    case TimeInterval.None:
                        values[1] = TimeInterval.None;
                        break;
                    case TimeInterval.Second1:
                        values[1] = TimeInterval.Second1;
                        break;
                    case TimeInterval.Second2:
                        values[1] = TimeInterval.Second1;
                        break;
                    case TimeInterval.Second3:
                        values[1] = TimeInterval.Second1;
                        break;
                    case TimeInterval.Second4:
                        values[1] = TimeInterval.Second1;
                        break;
                    case TimeInterval.Second5:
                        values[1] = TimeInterval.Second2;
                        break;
                    case TimeInterval.Second6:
                        values[1] = TimeInterval.Second3;
                        break;
                    case TimeInterval.Second10:
                        values[1] = TimeInterval.Second4;
                        break;
                    case TimeInterval.Second15:
                        values[1] = TimeInterval.Second4;
                        break;
                    case TimeInterval.Second20:
                        values[1] = TimeInterval.Second5;
                        break;
                    case TimeInterval.Second30:
                        values[1] = TimeInterval.Second10;
                        break;
                    case TimeInterval.Minute1:
                        values[1] = TimeInterval.Second15;
                        break;
                    case TimeInterval.Minute2:
                        values[1] = TimeInterval.Second15;
                        break;
                    case TimeInterval.Minute3:
                        values[1] = TimeInterval.Second30;
                        break;
                    case TimeInterval.Minute4:
                        values[1] = TimeInterval.Minute1;
                        break;
                    case TimeInterval.Minute5:
                    case TimeInterval.Minute6:
                    case TimeInterval.Minute7:
                    case TimeInterval.Minute8:
                        values[1] = TimeInterval.Minute2;
                        break;
                    case TimeInterval.Minute10:
                    case TimeInterval.Minute15:
                    case TimeInterval.Minute20:
                    case TimeInterval.Minute30:
                        values[1] = TimeInterval.Minute4;
                        break;
                    // Hour1 and Hour2 get the same pair as the Minute10 to Minute30 group.
                    case TimeInterval.Hour1:
                    case TimeInterval.Hour2:
                        values[1] = TimeInterval.Minute4;
                        break;
                }
                // The third source always receives the same paired interval as the second.
                values[2] = values[1];

                return values;
            }
            else {
                // Anything that is not a TimeInterval, including null, is rejected rather than
                // passed back.
                throw new NotSupportedException("Value is not a TimeInterval.");
            }
        }

    }

}
