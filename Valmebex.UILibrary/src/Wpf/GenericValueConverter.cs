using System;
using System.Globalization;
using System.Windows.Data;

namespace Valmebex.UILibrary.Wpf
{
	/// <summary>
	/// A value converter typed on both sides: subclasses convert a TFrom to a TTo and back.
	/// </summary>
	public abstract class GenericValueConverter<TFrom, TTo> : IValueConverter
	{
		public abstract TTo OnConvert(TFrom value, Type targetType, object parameter, CultureInfo culture);

		public abstract TFrom OnConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture);

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return OnConvert(value is TFrom ? (TFrom)value : default(TFrom), targetType, parameter, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return OnConvertBack(value is TTo ? (TTo)value : default(TTo), targetType, parameter, culture);
		}
	}
}
