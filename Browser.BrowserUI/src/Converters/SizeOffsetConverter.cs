/*
 * Shifts a bound double by the numeric converter parameter, adding it on the way to the target and
 * subtracting it on the way back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Browser.BrowserUI.Converters

{
    public class SizeOffsetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //此为控件大小
            var current = (double)value;

            // The parameter is parsed from its text, so a XAML string such as "10" works; a null
            // parameter makes double.Parse throw.
            var target = double.Parse(parameter?.ToString());
            return current + target;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            //此为控件大小
            var current = (double)value;

            // Unlike Convert, this casts the parameter directly, so here it must be a boxed
            // double.
            var target = (double)parameter;
            return current - target;
        }

    }
}
