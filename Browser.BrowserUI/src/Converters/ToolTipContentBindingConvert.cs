/*
 * Builds a new wrapping TextBlock for a tooltip from the text of a TextBlock passed as the
 * converter parameter. The first bound value caps its height. Any failure in the conversion yields
 * an empty string instead of a TextBlock.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Browser.BrowserUI.Converters
{
    /// <summary>
    /// 多值转换器
    /// </summary>
    public class ToolTipContentBindingConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The parameter must be a TextBlock. Otherwise textBlock is null, and reading its
                // Text below throws, so the catch returns "".
                TextBlock textBlock = parameter as TextBlock;
                TextBlock textBlock1 = new TextBlock
                {
                    FontSize = 12,
                    Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(34, 34, 34)),
                    TextWrapping = TextWrapping.Wrap,
                    MaxWidth = 672,
                    LineHeight = 22,
                };
                // values[0] must be a boxed double, because unboxing any other type throws and the
                // converter returns "".
                double height = (double)values[0];
                if (height == 0)
                {
                    textBlock1.MaxHeight = 0;
                }
                else
                {
                    // Example: a bound height of 100 gives a MaxHeight of 95. A height of 0 is
                    // special-cased to keep MaxHeight at 0 instead of subtracting.
                    textBlock1.MaxHeight = height - 5;
                }

                textBlock1.Text = textBlock.Text;
                return textBlock1;
            }
            catch (Exception)
            {
                return "";
            }

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
