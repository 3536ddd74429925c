/*
 * Rebuilds the WrapPanel passed as the converter parameter as a side effect. The bound string is
 * cut into rows of TextBlocks sized at 14 px per character. The panel's previous last child, if it
 * is a Grid, is put back after them. Both return paths give an empty string, so the visible text
 * comes only from the panel's new children, not from the binding target. ConvertBack is not
 * supported.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace SwEnvTestTool.Converters
{
    public class ContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var _value = value as string;
            WrapPanel _parameter = parameter as WrapPanel;
            // If the value is not a string or the parameter is not a WrapPanel, the panel is left
            // untouched.
            if (_parameter != null && _value != null)
            {
                // The last child is read before Clear so that a trailing Grid survives the
                // rebuild; a last child that is not a Grid is dropped.
                var grid = _parameter.Children[_parameter.Children.Count - 1] as Grid;
                _parameter.Children.Clear();
                try
                {
                    // Pixel budget per row, at 14 px per character.
                    var maxWidth = 358;
                    // Row count follows the per-row capacity used below (first row indented 16 px),
                    // e.g. 50 chars gives 1 + ceil(26/25) = 3 rows.
                    var rows = 1 + Math.Max(0, (int)Math.Ceiling((_value.Length - Math.Floor((maxWidth - 16) / 14.0)) / Math.Floor(maxWidth / 14.0)));
                    int seek = 0;
                    for (int i = 0; i < rows; i++)
                    {
                        var tb = new TextBlock()
                        {
                            FontSize = 14,
                            Height = 20,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top
                        };
                        if (i == 0)
                        {
                            // The first row is indented by 16 px, so it holds floor(342 / 14) = 24
                            // characters.
                            var seekL = (int)Math.Floor((maxWidth - 16) / 14.0);
                            var _s = _value.ToArray().Skip(seek).Take(seekL);
                            seek += _s.Count();
                            // Width is the exact character count times 14, so a short final row is
                            // narrower than full rows.
                            tb.Width = 14 * _s.Count();
                            tb.Text = String.Join("", _s);
                        }
                        else
                        {
                            // Later rows hold floor(358 / 14) = 25 characters.
                            var seekL = (int)Math.Floor(maxWidth / 14.0);
                            var _s = _value.ToArray().Skip(seek).Take(seekL);
                            seek += _s.Count();
                            tb.Width = 14 * _s.Count();
                            tb.Text = String.Join("", _s);
                        }
                        _parameter.Children.Add(tb);
                    }
                    if (grid != null)
                    {
                        _parameter.Children.Add(grid);
                    }
                } catch (Exception)
                {
                    // An exception here can leave the panel with only some of its rows.
                    return "";
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
