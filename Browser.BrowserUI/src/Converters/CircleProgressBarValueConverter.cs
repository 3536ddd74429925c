/*
 * Turns a percentage into the arc geometry of a circular progress ring. Frame width, frame height,
 * percent and stroke width arrive through a multi-binding. The arc starts at the top centre and
 * sweeps clockwise by value/100 of a full turn, and the resulting path text is parsed into a
 * Geometry.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Browser.BrowserUI.Converters
{

    //进度条路线生成器
    internal class CircleProgressBarValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var width = (double)values[0];     //路径包含框架的W
            var height = (double)values[1];     //路径包含框架的H
            var value = (double)values[2];      //百分比
            var pathWidth = (double)values[3];    //路径宽度

            // A stroke wider than the frame cannot fit, so an empty string is returned instead of
            // a geometry.
            if (width < pathWidth || height < pathWidth)
                return "";

            double PI2 = Math.PI * 2;

            double halfWidth = width / 2, halfHeight = height / 2;
            // The radius reaches the middle of the stroke and is taken from the width only; width
            // 100 and pathWidth 10 give 45.
            double outlineRadias = (width - pathWidth) / 2;
            // The angle is measured clockwise from twelve o'clock, with sine giving x and minus
            // cosine giving y because y grows downward. With the numbers above, value 25 gives
            // π/2, so the arc runs from top (50,5) to arcEnd (95,50).
            double ang = (value / 100) * PI2;
            var sinNum0 = Math.Sin(0);
            var cosNum0 = Math.Cos(0);
            var sinNum = Math.Sin(ang);
            var cosNum = Math.Cos(ang);

            Point top = new Point(halfWidth + sinNum0 * outlineRadias, halfHeight - cosNum0 * outlineRadias);
            Point arcEnd = new Point(halfWidth + sinNum * outlineRadias, halfHeight - cosNum * outlineRadias);


            string path;

            if (value == 0)
            {
                path = string.Empty;
            }
            else
            if (value > 0 && value < 50)
            {
                // Large-arc flag 0 picks the short arc, which is correct below half a turn; sweep
                // flag 1 draws it clockwise.
                path = string.Format("M{0},{1} A{2},{3},0,0,1 {4},{5}",
                    top.X,
                    top.Y,
                    outlineRadias,
                    outlineRadias,
                    arcEnd.X,
                    arcEnd.Y);
            }
            else if (value >= 50 && value < 100)
            {
                // From half a turn on, the large-arc flag must be 1, or the shorter arc on the
                // wrong side would be drawn.
                path = string.Format("M{0},{1} A{2},{3},0,1,1 {4},{5}",
                    top.X,
                    top.Y,
                    outlineRadias,
                    outlineRadias,
                    arcEnd.X,
                    arcEnd.Y);
            }
            else//当两点重合时（实际是闭合），就需要增加“终结点复制”动作
            {
                // At 100 or more, the start and end points coincide, and an arc between identical
                // points draws nothing. The end is therefore nudged 0.0001 to the left, which
                // gives a near-full circle.
                path = string.Format("M{0},{1} A{2},{3},0,1,1 {4},{5} Z",
                    top.X,
                    top.Y,
                    outlineRadias,
                    outlineRadias,
                    arcEnd.X - 0.0001,
                    arcEnd.Y);
            }

            return TypeDescriptor.GetConverter(typeof(Geometry)).ConvertFrom(path);


        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
