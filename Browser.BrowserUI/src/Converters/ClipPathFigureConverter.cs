/*
 * Builds a clip geometry for the active main window's content. It combines a rectangle covering
 * the whole canvas with a rounded rectangle of the bound width and height, placed where the Window
 * passed as the parameter sits. Corner radii come from the bound CornerRadius. Any failure, such
 * as a parameter that is not a Window, yields an empty string instead of a geometry.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Browser.BrowserUI.Converters

{
    public class ClipPathFigureConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var width = (double)values[0];          //路径包含框架的W
                var height = (double)values[1];         //路径包含框架的H
                var radius = (CornerRadius)values[2];   //圆角曲率

                var window = parameter as Window;
                var canvas = BrowserData.ActiveMainWindow.Content as WindowContent;


                // This is the window origin in canvas coordinates. From it, left becomes the
                // horizontal middle of the shape and top its bottom edge. For example, origin
                // (100,50) with width 200 and height 80 gives left 200 and top 130, so the shape
                // spans x 100 to 300 and y 50 to 130.
                Point center = window.TranslatePoint(new Point(0, 0), canvas);
                double left = center.X + width / 2, top = center.Y + height;
                // When the main window is maximized, the shape is moved 8 units up and 8 units
                // left.
                if (BrowserData.ActiveMainWindow.WindowState == WindowState.Maximized)
                {
                    left -= 8; top -= 8;
                }
                // The path starts at the bottom middle and runs right, up, left along the top,
                // down and back to the start. Each corner is rounded by an arc with sweep flag 0.
                string pathString = string.Format("M{0},{1} " +  //起点 左下角
                                                "H{2} " +       //左下角向右至倒角处
                                                "A{3} ,{4} 0 0 0  {5},{6} " +       //倒角结束点
                                                "V{7} " +       //升至左上角倒角处
                                                "A{8},{9} 0 0 0 {10},{11} " +   //倒角结束点
                                                "H{12} " +      //右上角倒角向右至右上角倒角处
                                                "A{13},{14} 0 0 0 {15},{16} " + //倒角结束点
                                                "V{17} " +      //降至右下角
                                                "A{18},{19} 0 0 0 {20},{21} "+  //倒角结束点
                                                "H{22}Z",      //回到起点闭合
                                                left, top, //M
                                                left + width / 2 - radius.BottomRight, radius.BottomRight, radius.BottomRight, //BC
                                                left + width / 2, top - radius.BottomRight, //D
                                                top - height + radius.TopRight, radius.TopRight, radius.TopRight, //FE
                                                left + width / 2 - radius.TopRight, top - height, //G
                                                left - width / 2 + radius.TopLeft, radius.TopLeft, radius.TopLeft,//IH
                                                left - width / 2, top - height + radius.TopLeft,//J
                                                top - radius.BottomRight, radius.BottomRight, radius.BottomRight,//LK
                                                left - width / 2 + radius.BottomRight, top,//M
                                                left //OP
                                                );

                RectangleGeometry outer = new RectangleGeometry(new Rect(0, 0, canvas.ActualWidth, canvas.ActualHeight));
                PathGeometry curPath = PathGeometry.CreateFromGeometry(Geometry.Parse(pathString));
                GeometryGroup group = new GeometryGroup();
                // The rounded path runs the opposite way round from the rectangle's corners, so
                // under Nonzero their windings cancel inside the path and leave it as a hole in
                // the canvas-sized area.
                group.FillRule = FillRule.Nonzero;
                group.Children.Add(outer);
                group.Children.Add(curPath);

                return group;
            }
            catch (Exception)
            {
                // Reached on any exception, including a null window or canvas or an input of the
                // wrong type.
                return "";
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }


    }
}
