/*
 * Two WPF helpers for channel and event display. A style selector picks one of two assigned styles
 * for each Channel item based on its IsShadowChannel flag. A multi-value converter passes an
 * EventDataBlockTypes value through and, when converting back, pairs it with an EventType.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using DalleRex.CommonData;
namespace Valmebex.Logger.DeltaSeries.UI
{
    // Allows for bar channels and line channels to have different styles on the graph
    public class ShadowChannelSelector:StyleSelector
    {
        public Style ChannelStyle { get; set; }
        public Style ShadowChannelStyle { get; set; }
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is Channel)
            {
                if((item as Channel).IsShadowChannel)
                {
                    return ShadowChannelStyle;
                }
                return ChannelStyle;
            }
            // Items that are not Channel objects get StyleSelector's default result.
            return base.SelectStyle(item, container);
        }
    }
    // Picks the datablock that has the event
    public class DigitalEventTypeMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the first bound value is checked and returned. Any further values are ignored,
            // and a first value of another type gives null.
            if (values[0] is EventDataBlockTypes)
            {
                return values[0];
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The target types must be ordered EventDataBlockTypes then EventType, or the result
            // is null.
            if (value is EventDataBlockTypes && targetTypes[0] == typeof(EventDataBlockTypes) && targetTypes[1] == typeof(EventType))
            {
                var convInput = new object[2];
                convInput[0] = value;
                // Assume that the events can only be digital
                switch ((EventDataBlockTypes)value)
                {
                    case EventDataBlockTypes.DeviceRestartEvent:
                        convInput[1] = EventType.InformationEvent;
                        break;
                    case EventDataBlockTypes.PowerControlEvent:
                    case EventDataBlockTypes.DeviceMalfunctionEvent:
                        convInput[1] = EventType.WarningEvent;
                        break;
                    // Other event kinds leave convInput[1] null, so the EventType source receives
                    // null. For example, DeviceRestartEvent yields [DeviceRestartEvent,
                    // InformationEvent].
                    default:
                        break;
                }
                return convInput;
            }
            return null;
        }

        /// <summary>
        /// Builds a NotImplementedException whose Source is this converter's runtime type name.
        /// </summary>
        private NotImplementedException GetException(string text)
        {
            return new NotImplementedException(text) { Source = GetType().ToString() };
        }
    }
}
