/*
 * Builds a callout outline: a box with corners of radius 6 and a small triangle rising from its
 * top edge, sized from two bound doubles.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Browser.BrowserUI.Converters
{
    public class MultiBindingConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The inputs are padded by 40 and 32. The box spans x 0 to X and y 0 to Y-10, and the
            // triangle peaks at (33,-10) between x 28 and 38. For example, inputs 100 and 50 give
            // a box 140 wide and 72 high.
            double X = (double)values[0] + 40, Y = (double)values[1] + 32;


            //下边图标路径
            return Geometry.Parse(string.Format("M{0},{1} A6,6 0 0 0 {2},{3} V6 A6,6 0 0 0 {4},0 H38 " +
                                                        "L33,-10 L28,0 H6 A6,6 0 0 0 0,6 V{5} A6,6 0 0 0 6,{6}z",
                X - 6, Y - 10, X, Y - 10 - 6, X - 6, Y - 10 - 6, Y - 10));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
