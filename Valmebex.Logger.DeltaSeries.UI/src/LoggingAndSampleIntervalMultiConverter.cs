/*
 * Pairs one value with a multi-binding: Convert passes the first bound value through, and
 * ConvertBack splits one value into two targets.
 */
using System;

namespace Valmebex.Logger.DeltaSeries.UI
{
	public class LoggingAndSampleIntervalMultiConverter : System.Windows.Data.IMultiValueConverter
	{
		#region Methods

		#region Convert()
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return values[0];
		}
		#endregion //Convert()

		#region ConvertBack()
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			// A TimeInterval below TimeInterval.Second fills both targets; anything else,
			// including non-TimeInterval values, is paired with TimeInterval.Second.
			if (value is TimeInterval) 
			{
				if ((TimeInterval)value < TimeInterval.Second)
					return new object[] { value, value };
			}
			return new object[] { value, TimeInterval.Second };
		}
		#endregion //ConvertBack()

		#endregion //Methods



	}
}
