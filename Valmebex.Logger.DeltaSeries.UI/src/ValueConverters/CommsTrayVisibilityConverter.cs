using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Valmebex.UILibrary.Wpf;

namespace Valmebex.Logger.DeltaSeries.UI.ValueConverters
{
    /// <summary>
    /// Value converter used to convert comms visibility based on whether the datalogger has a modem.
    /// </summary>
    [ValueConversion( typeof( DeltaLogger ), typeof( Visibility ) )]
    public class CommsTrayVisibilityConverter : GenericValueConverter<DeltaLogger,Visibility>
    {
        #region public override Visibility OnConvert(DeltaLogger value, Type targetType, object parameter,      System.Globalization.CultureInfo culture)

        /// <summary>
        /// The tray collapses only when the logger has no modem and is not connected. With no
        /// logger it stays visible. Throws if HasModem holds no value.
        /// </summary>
        public override Visibility OnConvert(DeltaLogger value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                //Never show if no Modem. If it has no modem, 
                //we need to check if the logger is actually connected.
                if (!value.Config.LoggerInformation.HasModem.Value.Value)
                {
                    if (!value.IsConnected)
                    {
                        return Visibility.Collapsed;
                    }
                }
                //always show if connected or has a modem
                return Visibility.Visible;
            }
            //default to visible if we don't have a logger yet
            return Visibility.Visible;
        }

        #endregion

        #region public override DeltaLogger OnConvertBack(Visibility value, Type targetType, object parameter,      System.Globalization.CultureInfo culture)

        /// <summary>
        /// One-way converter; a binding that writes back throws.
        /// </summary>
        public override DeltaLogger OnConvertBack(Visibility value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
